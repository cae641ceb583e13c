/*
 * Reads OperationLogEntity rows through the inherited Db client. The parameterless constructor
 * creates the table when it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Manager;

namespace FendaTec.Dao
{
    public class OperationLogEntityManager : DbContext<OperationLogEntity>
    {
        UserEntity _UserEntity;
        public OperationLogEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(OperationLogEntity).Name))
            {
                Db.CodeFirst.InitTables<OperationLogEntity>();
            }
        }
        public OperationLogEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }


        /// <summary>
        /// 返回操作日志列表
        /// </summary>
        public List<OperationLogEntity> GetOperationLogList()
        {
            // Returns only rows whose isUpload is the string "0". Any other value, including null,
            // is left out.
            return Db.Queryable<OperationLogEntity>().Where(i => i.isUpload == "0").ToList();
        }
    }
}
