/*
 * Accesses DutyEntity rows through the inherited Db client. The parameterless constructor creates
 * the table on first use. The rest covers finding rows whose status is "cached" or "failed",
 * looking up one row by its exact JSON and status, and inserting or updating one or many rows.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Manager;
using log4net;
using System.Data;
using System.Data.SQLite;

namespace FendaTec.Dao
{
    public class DutyEntityManager : DbContext<DutyEntity>
    {
        UserEntity _UserEntity;
        public DutyEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(DutyEntity).Name))
            {
                Db.CodeFirst.InitTables<DutyEntity>();
            }
        }
        public DutyEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }

        
        /// <summary>
        /// 查询未上传
        /// </summary>
        /// <returns></returns>
        public List<DutyEntity> GetFailedOrCachedDutyList()
        {
            // Matches only the two exact status strings "cached" and "failed". Other values such
            // as null are left out.
            return Db.Queryable<DutyEntity>().Where(it=>it.status=="cached"||it.status=="failed").ToList();
        }

        public DutyEntity GetDutyEntityByParams(string dutyjson, string status)
        {
            // Compares the whole dutyjson text, so the same data serialized differently will not
            // match.
            DutyEntity d = Db.Queryable<DutyEntity>().Where(i => i.status == status && i.dutyjson == dutyjson).First();
            return d;
        }

        /// <summary>
        /// 编辑方法
        /// </summary>
        public int EditDutyEntity(DutyEntity d)
        {
            // Saveable decides between insert and update by the entity's primary key.
            return Db.Saveable<DutyEntity>(d).ExecuteCommand();
        }

        /// <summary>
        /// 编辑方法
        /// </summary>
        public int EditDutyEntity(List<DutyEntity> lst)
        {
            return Db.Saveable<DutyEntity>(lst).ExecuteCommand();
        }
    }
}
