/*
 * Returns the stored private-room data for the getPrivateRoomInfo mapping. It reads one
 * PrivateRoomEntity from PrivateRoomManager and parses its privateroomjson text into a dynamic
 * object.
 */
using Newtonsoft.Json;
using FendaTec.Actions;
using FendaTec.Entity;
using FendaTec.Dao.DbManagers;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Services.Restaurant
{
    /// <summary>
    /// 获取包房信息
    /// </summary>
    [ServiceMapper(Mapper = "getPrivateRoomInfo")]
    public class GetPrivateRoomInfoService : ServiceSupplyLogic
    {

        #region 获取包房信息

        [ServiceMethodExecuter()]
        public ServiceResult QueryPrivateRoom(dynamic dyc)
        {
            ServiceResult result = new ServiceResult();
            PrivateRoomEntity entity = new PrivateRoomManager().QueryPrivateRoom();
            if (entity!=null)
            {
                dynamic proomJson = JsonConvert.DeserializeObject(entity.privateroomjson);
                result.Data = proomJson;
                result.IsSuccess = true;
                result.errorCode = "1";
                result.ErrorMessge = "查询成功";
                return result;
            }
            // This point is reached only when no entity was found, so it gives errorCode "0" and
            // IsSuccess false, while a found record gives "1". There is no try/catch, so invalid
            // privateroomjson throws out of this method.
            result.errorCode = "0";
            result.ErrorMessge = "未获取到符合条件的记录";
            result.IsSuccess = false;
            return result;
        }

       
        #endregion
    }
}
