/*
 * Answers "queryprivateroominfo" with the record from a PrivateRoomManager created on each call.
 * Found data comes back with IsSuccess true and errorCode "1". A null result yields IsSuccess
 * false, errorCode "0" and a no-matching-record message, so callers read success from these values
 * rather than from a SysError code.
 */
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.BasicCommodityData
{
    [ServiceMapper(Mapper = "queryprivateroominfo")]
    public class PrivateRoomService : ServiceSupplyLogic
    {
        [ServiceMethodExecuter]
        public ServiceResult QueryPrivateRoom(dynamic dyc)
        { 
             ServiceResult result = new ServiceResult();
             var privateRoomEntity = new PrivateRoomManager().QueryPrivateRoom();
             if (privateRoomEntity!=null)
             {
                 result.Data = privateRoomEntity;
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
