using FendaTec.Actions;
using log4net;

namespace FendaTec.Core
{
    /// <summary>
    /// 页面绑定对象的基类
    /// </summary>
    public class BasicModule : RootFac
    {
        protected static ILog logger = LogManager.GetLogger(typeof(BasicModule));

        public IAction Actions { get; set; }
    }
}
