/*
 * Reports whether device configuration settings exist by returning a hasSettings flag of "1" or
 * "0" in the result data. The flag can be "1" only when NetworkStatus is "1" and the configuration
 * list has entries. Being offline, having an empty list, or hitting an exception all give "0".
 */
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    [ServiceMapper(Mapper = "checkconfig")]
    public class CheckConfigService
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(dynamic obj)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                // Any NetworkStatus other than "1" skips the list check entirely, but the call is
                // still marked successful, just with no data.
                if (RuntimeContext.Instance.NetworkStatus == "1") { 
                    List<ConfigDataItem> list = new List<Services.Common.ConfigDataItem>();

                // The null check and the count check together mean a missing list and an empty
                // list are both answered as "no settings".
                if (list != null && list.Count > 0)
                {
                    serviceResult.Data = new
                    {
                        hasSettings = "1"
                    };
                    serviceResult.IsSuccess = true;
                    serviceResult.ErrorMessge = "查询成功";
                }
                else
                {
                    serviceResult.Data = new
                    {
                        hasSettings = "0"
                    };
                    serviceResult.IsSuccess = true;
                    serviceResult.ErrorMessge = "暂无数据";
                }
                }
                else { 
                     serviceResult.Data = new
                    {
                        hasSettings = "0"
                    };
                    serviceResult.IsSuccess = true;
                    serviceResult.ErrorMessge = "暂无数据";
                }
            }
            catch (Exception ex)
            {
                // This is the only path that sets IsSuccess to false, yet hasSettings is still
                // filled with "0" so the caller can read the flag the same way on every path.
                Utils.LogHelper.Error("CheckConfigService err", ex);
                serviceResult.Data = new
                {
                    hasSettings = "0"
                };
                serviceResult.IsSuccess = false;
                serviceResult.ErrorMessge = "暂无数据";
            }

            return serviceResult;

        }

    }
}
