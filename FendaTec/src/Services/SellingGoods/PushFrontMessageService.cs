using FendaTec.Actions;
using FendaTec.Core;

namespace FendaTec.Services.SellingGoods
{
    /// <summary>
    /// 推送消息到前台页面(msgCallback)
    /// </summary>
    public class PushFrontMessageService : ServiceSupplyLogic
    {
        [MicroMethod]
        public void Func(object obj)
        {
            CefCoreServices.Engine.Callback("msgCallback", "", obj);
        }
    }
}
