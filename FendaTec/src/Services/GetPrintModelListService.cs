/*
 * Answers "getPrintModelList" requests for printer templates, putting a runtime cache in front of
 * PrinterModelController. The cache key combines the logged-in user's shop and branch codes, the
 * cache type name and the request text. A cached result is reused only if its data still yields a
 * non-empty list. Otherwise the list is queried again and the new result is cached. The time taken
 * is logged in both cases.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Device;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Manager;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Cache;

namespace FendaTec.Services
{
    [ServiceMapper(Mapper = "getPrintModelList")]
    class GetPrintModelListService
    {

        [ServiceMethodExecuter]
        public ServiceResult FuncWithCache(object obj)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start(); //  开始监视代码运行时间
            CacheTypeEnum cacheType = CacheTypeEnum.GetPrintModelListService;
            string typeName = cacheType.ToString();
            // For shop "S1", branch "B2" and request text R the key is
            // "S1B2GetPrintModelListService" followed by R. A null request adds nothing.
            string cacheKey = LoginUserManager.Instance.UserEntity.shopcode + LoginUserManager.Instance.UserEntity.branchcode + typeName + obj?.ToString();
            var result = RuntimeContext.Instance.Cacher.GetCache(cacheKey) as ServiceResult;
            List<PrinterModel> list = new List<PrinterModel>();
            if (result != null && result.Data != null)
            {
                // Data is an anonymous object, so it is round-tripped through JSON to reach its
                // list property.
                dynamic j = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(result.Data));
                list = JsonConvert.DeserializeObject<List<PrinterModel>>(JsonConvert.SerializeObject(j.list));
            }
            // An empty cached list is not reused, so such requests always re-query and overwrite
            // the entry.
            if (result != null && result.Data != null && list.Count > 0)
            {
                stopwatch.Stop();
                long endTime = stopwatch.ElapsedMilliseconds;
                LogHelper.Info($" -------------批量获取打印模板缓存： 耗时：{endTime},req：{JsonConvert.SerializeObject(obj)}");
                return result;
            }
            ServiceResult serviceResult = GetPrintModelList(obj);
            RuntimeContext.Instance.Cacher.SetCache(cacheKey, serviceResult);
            stopwatch.Stop();
            long endTime1 = stopwatch.ElapsedMilliseconds;
            LogHelper.Info($"批量获取打印模板：耗时：{endTime1},req：{JsonConvert.SerializeObject(obj)}");
            return serviceResult;
        }
        public ServiceResult GetPrintModelList(object obj)
        {
            // The request must be JSON text, and missing fields become empty strings.
            GetPrintModel jsonModel = JsonConvert.DeserializeObject<GetPrintModel>(obj.ToString());
            string modeltype = jsonModel.modeltype ?? "";
            string status = jsonModel.status ?? "";
            string drivertype = jsonModel.drivertype ?? "";

            // Both inputs are split on commas, with empty entries dropped: "1,,2" gives ["1","2"],
            // and "" gives no filter values.
            string[] arrmodeltype = modeltype.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] arrstatus = status.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string filterbycode = "";
            // When the product code is "13", the status filter is discarded and filterbycode "1"
            // is passed to the controller instead.
            if (FendaTec.Bizlogic.AppContext.Instance.Productcode == 13.ToString())
            {
                arrstatus = new string[] { };
                filterbycode = "1";
            }
            PrinterModelController controller = new PrinterModelController();
            List<PrinterModel> list = controller.GetPrinterModels(arrmodeltype, arrstatus, drivertype, filterbycode);
            var sr = new ServiceResult()
            {
                Data = new { list = list },
                IsSuccess = true
            };
            return sr;
        }
        public class GetPrintModel
        {
            public string modeltype { get; set; }
            public string status { get; set; }
            public string drivertype { get; set; }
        }
    }
}
