/*
 * Answers the "GetCodeFreeCommodity" call by returning SPUManager's code-free commodity list as
 * result data. Any exception is logged and reported as the SysError code, with IsSuccess left
 * unset.
 */
using System;
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
    /// <summary>
    /// 查询免编码商品
    /// </summary>
    [ServiceMapper(Mapper = "GetCodeFreeCommodity")]
    public class GetCodeFreeCommodity
    {
        [ServiceMethodExecuter]
        public ServiceResult Action(dynamic param)
        {
            ServiceResult result = new ServiceResult();
            try
            {
                // A new manager is built on each call, so it receives whichever user entity is
                // current at that moment.
                var sPUManager = new SPUManager(LoginUserManager.Instance.UserEntity);
                result.Data =sPUManager.GetCodeFreeCommodity();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetCodeFreeCommodity err", ex);
                result.errorCode = ErrorCode.SysError.GetHashCode().ToString();
            }
            return result;
        }
    }
}
