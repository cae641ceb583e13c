/*
 * Answers "querypackfeemanageinfo" with the packing fee record from PackFeemanageManager. A found
 * record is returned as data with IsSuccess true and errorCode "1". A null result gives IsSuccess
 * false, errorCode "0" and a no-matching-record message. Here "1" marks success, unlike the
 * SysError number used by the commodity services.
 */
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "querypackfeemanageinfo")]
    public class PackFeemanageService : ServiceSupplyLogic
    {
        private PackFeemanageManager packFeemanageManager = new PackFeemanageManager();
        [ServiceMethodExecuter]
        public ServiceResult QueryPackFeemanageInfo(dynamic dyc)
        { 
             ServiceResult result = new ServiceResult();
             var packFeemanageEntity = packFeemanageManager.QueryPackFeemanage();
             if (packFeemanageEntity!=null)
             {
                 result.Data = packFeemanageEntity;
                 result.IsSuccess = true;
                 result.errorCode = "1";
                 result.ErrorMessge = "查询成功";
                 return result;
             }
             else
             {
                 result.errorCode = "0";
                 result.ErrorMessge = "未获取到符合条件的记录";
                 result.IsSuccess = false;
                 return result;
             }
             
        }
    }
}
