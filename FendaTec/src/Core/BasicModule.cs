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

        /// <summary>
        /// The current line's address ("http://host:port"), read at each call; the callers append the path.
        /// </summary>
        public string GetEnvUrlHead()
        {
            return "http://" + Common.RuntimeContext.Instance.CurrentNetworkLine;
        }
    }
}
