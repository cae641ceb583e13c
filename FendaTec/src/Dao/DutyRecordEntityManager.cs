/*
 * Accesses DutyRecordEntity rows through the inherited Db client. The parameterless constructor
 * creates the table when it is missing. The methods find the newest record and insert or update
 * records.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;
using SqlSugar;
using FendaTec.Manager;

namespace FendaTec.Dao
{
    public class DutyRecordEntityManager : DbContext<DutyRecordEntity>
    {
        UserEntity _UserEntity;
        public DutyRecordEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(DutyRecordEntity).Name))
            {
                Db.CodeFirst.InitTables<DutyRecordEntity>();
            }
        }
        public DutyRecordEntityManager(UserEntity userEntity)
        {
            _UserEntity = userEntity;
        }


        /// <summary>
        /// 返回最近一条交班记录
        /// </summary>
        public DutyRecordEntity GetLastDutyRecord()
        {
         
            // Sorts every record by creattime, newest first, and takes the top one.
            return Db.Queryable<DutyRecordEntity>().OrderBy(i => i.creattime, OrderByType.Desc).First();
        }

        /// <summary>
        /// 编辑方法
        /// </summary>
        public int EditDutyRecord(DutyRecordEntity d)
        {
            // Inserts or updates by primary key, so calling it twice with one record updates that
            // row.
            return Db.Saveable<DutyRecordEntity>(d).ExecuteCommand();
        }

        /// <summary>
        /// 编辑方法
        /// </summary>
        public int EditDutyRecord(List<DutyRecordEntity> lst)
        {
            return Db.Saveable<DutyRecordEntity>(lst).ExecuteCommand();
        }


        
    }
}
