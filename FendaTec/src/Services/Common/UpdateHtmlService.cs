/*
 * Runs a WebUpdater for the requested update type and passes each value its callback emits to
 * Report.
 */
using System;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 升级html
    /// </summary>
    [FendaTec.Actions.ServiceMapper(Mapper = "UpdateWeb")]
    class UpdateHtmlService : FendaTec.Actions.ServiceSupplyLogic
    {
        [FendaTec.Actions.ServiceMethodExecuter(Report = true,ReportRegistrationOption = Actions.ReportRegistrationOption.Once)]
        public void UpdateHtml(dynamic obj)
        {
            try
            {
                string type = obj.type;
                FendaTec.Update.WebUpdater wu = new FendaTec.Update.WebUpdater();
                wu.Update(type, (s) => { Report(s); });
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed. Because the method is void, the caller gets no
                // failure result.
                LogHelper.Error("UpdateHtml err", e);
            }
        }
    }
}
