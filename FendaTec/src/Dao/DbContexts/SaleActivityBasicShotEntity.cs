/*
 * Keeps a local copy of sale activity records per shop and branch, each row holding an activity id
 * and the activity data as one string, in a table created on first construction. Reads, the bulk
 * delete and the id-based delete are all scoped to the logged-in user's shop and branch, while the
 * insert writes the given rows exactly as passed in.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SqlSugar;
using FendaTec.Manager;


namespace FendaTec.Dao.DbContexts
{
    public class SaleActivityBasicShotEntity
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }
        public string actid { get; set; }
        public string shopcode { get; set; }
        public string branchcode { get; set; }
        public string saleactivitybasicshot { get; set; }
        public DateTime createtime { get; set; }
        public DateTime updatetime { get; set; }
    }
    public class SaleActivityBasicShotContext : DbContext<SaleActivityBasicShotEntity>
    {
        public SaleActivityBasicShotContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SaleActivityBasicShotEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SaleActivityBasicShotEntity>();
            }
        }

        public List<SaleActivityBasicShotEntity> GetSaleActivityBasicShot()
        {
            var user = LoginUserManager.Instance.UserEntity;
            var dalist = Db.Queryable<SaleActivityBasicShotEntity>()
                .Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode && i.actid != "")
                ?.ToList() ?? new List<SaleActivityBasicShotEntity>(); 
            return dalist; 
        }

        public int SaveSaleActivityBasicShot(List<SaleActivityBasicShotEntity> activityList)
        {
            // Inserts every row of the list as a new row without checking for existing actids, and
            // returns the number of rows written.
            return Db.Insertable(activityList).ExecuteCommand();            
        }

        public int DeleteActivity()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Removes all activity rows of the current shop and branch and returns how many went.
            return Db.Deleteable<SaleActivityBasicShotEntity>().Where(p => p.shopcode == user.shopcode && p.branchcode == user.branchcode).ExecuteCommand();
        }

        /// <summary>
        /// 获取本地促销活动数据
        /// </summary>
        /// <returns></returns>
        public List<SaleActivityBasicShotEntity> GetSaleActivityBasicShotList()
        {
            var user = LoginUserManager.Instance.UserEntity;
            var dalist = Db.Queryable<SaleActivityBasicShotEntity>()
                .Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList(); 
            return dalist; 
        }
        /// <summary>
        /// 删除活动
        /// </summary>
        /// <param name="exceptIds"></param>
        /// <returns></returns>
        public int DeleteActivityById(List<string> exceptIds) 
        {
            var user = LoginUserManager.Instance.UserEntity;

            // Deletes the rows whose actid appears in the list, limited to the current shop and
            // branch, and returns how many were removed.
            return Db.Deleteable<SaleActivityBasicShotEntity>().In(t => t.actid, exceptIds).Where(t => t.shopcode == user.shopcode && t.branchcode == user.branchcode).ExecuteCommand(); 
        }
    }
}
