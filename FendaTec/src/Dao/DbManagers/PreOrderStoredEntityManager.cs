/*
 * Saves, pages, counts and deletes held orders (PreOrderStoredEntity) through Db.
 * HandupOrderContext repeats the first five methods over OrderDb. GetHangUpOrder,
 * DelPreOrderStoredEntity and DelPreOrderStored are limited to the logged-in user's shopcode and
 * branchcode. Del and the save methods act on the entity or uid alone.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao.DbManagers
{
    public class PreOrderStoredEntityManager : DbContext<PreOrderStoredEntity>
    {
        public PreOrderStoredEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PreOrderStoredEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PreOrderStoredEntity>();
            }
        }

        public int SaveOrUpdateEmployee(PreOrderStoredEntity e)
        {
            int k = Db.Saveable<PreOrderStoredEntity>(e).ExecuteCommand();
            return k;
        }

        public PreOrderStoredEntity SaveableReturnEntity(PreOrderStoredEntity entity)
        {
            // Inserts or updates by primary key and returns the entity as saved.
            return Db.Saveable<PreOrderStoredEntity>(entity).ExecuteReturnEntity();
        }

        public List<PreOrderStoredEntity> GetList(string orderstatus, string shopcode, string branchcode, int pageIndex, int pageSize, ref int totalCount)
        {
            // totalCount receives all matching rows. The page holds at most pageSize of them,
            // newest createtime first, with pageIndex starting at 1.
            List<PreOrderStoredEntity> e = Db.Queryable<PreOrderStoredEntity>().Where(m => m.orderstatus == orderstatus && m.shopcode == shopcode && m.branchcode == branchcode)
                .OrderBy(" createtime desc").ToPageList(pageIndex, pageSize, ref totalCount);
            return e;
        }

        public string GetHangUpCount(string shopcode, string branchcode)
        {
            // Counts rows whose orderstatus is "0". An empty shopcode or branchcode lifts that
            // filter. For example, 3 rows give "3".
            string pcounts = Db.Queryable<PreOrderStoredEntity>().Where(m => m.orderstatus == "0").WhereIF(!string.IsNullOrEmpty(shopcode), m => m.shopcode == shopcode)
                    .WhereIF(!string.IsNullOrEmpty(branchcode), m => m.branchcode == branchcode).OrderBy(it => it.uid, SqlSugar.OrderByType.Asc).Count().ToString();
            return pcounts;
        }

        public int Del(string uid)
        {
            // Deletes by primary key with no shop or branch scope.
            return Db.Deleteable<PreOrderStoredEntity>(uid).ExecuteCommand();
        }

        /// <summary>
        /// 获取挂单详情
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public PreOrderStoredEntity GetHangUpOrder(string uid)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
         // First yields null when the uid is not in the current shop and branch.
         return   Db.Queryable<PreOrderStoredEntity>()
                .Where(m => m.shopcode == user.shopcode && m.branchcode == user.branchcode && m.uid == uid).First();
        }


        /// <summary>
        /// 清楚本地挂单信息
        /// </summary>
        /// <returns></returns>
        public int DelPreOrderStoredEntity()
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Deletes only the row whose uid is "1" in the current shop and branch. Returns 0 if
            // there is none.
            return Db.Deleteable<PreOrderStoredEntity>().Where(i =>i.uid=="1" && i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }

        /// <summary>
        /// 清楚机构挂单信息
        /// </summary>
        /// <returns></returns>
        public int DelPreOrderStored(string preId)
        {
            UserEntity user = LoginUserManager.Instance.UserEntity;
            // Like Del, but a uid belonging to another shop or branch is left alone.
            return Db.Deleteable<PreOrderStoredEntity>().Where(i => i.uid ==preId && i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
