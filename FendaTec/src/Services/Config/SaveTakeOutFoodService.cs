/*
 * Saves a takeout food text value under the "SaveTakeOutFood" mapping. It reads key and value from
 * the dynamic param and rejects an empty value. It then looks up an existing entry using the key
 * as the sku code and writes either a new entity or the updated existing one through
 * TakeOutFoodManager. Success is reported when the manager returns a positive count.
 */
using System;
using FendaTec.Actions;
using FendaTec.Config;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.Config
{
    [ServiceMapper(Mapper = "SaveTakeOutFood")]
    public class SaveTakeOutFoodService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult SaveTakeOutFood(dynamic param)
        {
            var service = new ServiceResult();
            try
            {
                // A null param or a missing key falls back to 0 as the sku code.
                int skucode = param?.key ?? 0;
                string value = param?.value ?? "";
                // A null or missing value becomes "" and is rejected here, before any database
                // access.
                if (value == "")
                {
                    service.IsSuccess = false;
                    service.ErrorMessge = "拒绝内容为空";
                    service.errorCode = ((int)ErrorCode.DbError).ToString();
                    return service;
                }

                var managerDao = new TakeOutFoodManager();
                //判断
                TakeOutFoodEntity takeOut = managerDao.GetTakeOutFoodEntityBySkuCode(skucode);
                int result = 0;
                if (takeOut == null)
                {
                    var takemodel = new TakeOutFoodEntity()
                    {
                        value = value
                    };
                    // Both branches call InsertTakeOutFoodEntity; the new entity carries only the
                    // value.
                    result = managerDao.InsertTakeOutFoodEntity(takemodel);
                }
                else
                {
                    takeOut.value = value;
                    // The existing entity is passed back with only its value replaced.
                    result = managerDao.InsertTakeOutFoodEntity(takeOut);

                }

                // A result of 0 or less reports failure with the save-failed message.
                service.IsSuccess = result > 0;
                service.ErrorMessge = result > 0 ? "保存成功" : "保存失败";
                return service;
            }
            catch (Exception ex)
            {
                service.IsSuccess = false;
                service.errorCode = ((int)ErrorCode.DbError).ToString();
                service.ErrorMessge = ex.Message;
                return service;
            }
        }
    }
}
