/*
 * Adds one prepackaged SKU record from a dynamic request. The request is converted through JSON
 * into the nested model, and skucode and qrcode are checked. The fields are then copied into an
 * entity stamped with the current time and inserted through the manager. The insert count sets the
 * result's message and success flag, and any exception becomes a generic failure result.
 */
using System;
using System.Web;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;
using FendaTec.Dao.DbManagers;

namespace FendaTec.Services.Bill
{
    /// <summary>
    /// 预包装
    /// </summary>
    [ServiceMapper(Mapper = "addprepackagedsku")]
    public class PrepackagedSKUService : ServiceSupplyLogic
    {
        /// <summary>
        /// Performs the insert in AddPrepackagedSKU; the row count it returns decides success.
        /// </summary>
        PrepackagedSKUManager _PrepackagedSKUManager;
        /// <summary>
        /// 新增预包装
        /// </summary>
        /// <param name="dyc"></param>
        /// <returns></returns>
        [ServiceMethodExecuter()]
        public ServiceResult AddPrepackagedSKU(dynamic dyc)
        {
            ServiceResult serviceResult = new ServiceResult();
            try
            {
                LogHelper.Info(string.Format("请求参数:{0}", JsonConvert.SerializeObject(dyc)), "AddPrepackagedSKU");
                // Serializing the dynamic and deserializing it again maps request properties onto
                // the model by name; properties missing from the request stay null.
                var model = JsonConvert.DeserializeObject<PrepackagedSKUModel>(JsonConvert.SerializeObject(dyc));
                // Checks stop at the first failure, so when both skucode and qrcode are empty only
                // the skucode error is reported; null and empty string are treated alike.
                if (string.IsNullOrEmpty(model.skucode))
                {
                    serviceResult.ErrorMessge = "skucode为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Info("skucode为空", "AddPrepackagedSKU");
                    return serviceResult;
                }
                if (string.IsNullOrEmpty(model.qrcode))
                {
                    serviceResult.ErrorMessge = "二维码为空";
                    serviceResult.IsSuccess = false;
                    LogHelper.Info("二维码为空", "AddPrepackagedSKU");
                    return serviceResult;
                }
                // Only skucode and qrcode are checked; the other copied fields may be null.
                PrepackagedSKUEntity entity = new PrepackagedSKUEntity();
                entity.skucode = model.skucode;
                entity.commodityname = model.commodityname;
                entity.unitcount = model.unitcount;
                entity.unitprice = model.unitprice;
                entity.qrcode = model.qrcode;
                entity.unit = model.unit;
                entity.barcode = model.barcode;
                entity.extbarcodes = model.extbarcodes;
                entity.createtime = DateTime.Now;
                int i = _PrepackagedSKUManager.InsertPrepackagedSKU(entity);
                // A count of 1 gives "预包装添加成功" with IsSuccess true, and 0 gives "预包装添加失败" with
                // IsSuccess false; ErrorMessge is filled on success as well.
                string msg = i > 0 ? "成功" : "失败";
                serviceResult.ErrorMessge = "预包装添加" + msg;
                serviceResult.IsSuccess = i > 0;
                LogHelper.Info("AddPrepackagedSKU添加" + msg, "AddPrepackagedSKU");
                return serviceResult;
            }
            catch (Exception ex)
            {

                // Failures in deserializing or inserting end here; the details are logged but
                // callers get only a generic message.
                LogHelper.Error(string.Format("AddPrepackagedSKU:异常"), ex, "");
                serviceResult.ErrorMessge = "预包装添加异常";
                serviceResult.IsSuccess = false;
                return serviceResult;
            }

        }
        /// <summary>
        /// Every field is a string, including unitcount and unitprice, and each is passed to the
        /// entity unchanged.
        /// </summary>
        public class PrepackagedSKUModel
        {
            public string skucode { get; set; }
            public string commodityname { get; set; }
            public string unitcount { get; set; }
            public string unitprice { get; set; }
            public string qrcode { get; set; }
            public string unit { get; set; }
            public string barcode { get; set; }
            public string extbarcodes { get; set; }
        }
    }
}
