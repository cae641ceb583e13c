/*
 * Handles the "goBack" service call. It pops the last address that the goto service pushed onto
 * the shared UrlStack and loads it in the main browser, so each call steps back by one navigation.
 */
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "goBack")]
    internal class BrowserService2 : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult Exectuer()
        {
            var Browser = CefCoreServices.Engine.MainBrowser;
            var  oldurl = RuntimeContext.Instance.UrlStack.Pop();
            Browser.Load(oldurl);
            return new ServiceResult { Data = "url is back", IsSuccess = true };
        }
    }
}
