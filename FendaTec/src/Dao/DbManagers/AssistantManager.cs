/*
 * Holds two small per-shop stores, one for AssistantEntity and one for CutleryCommodityFeeEntity,
 * and each creates its table when it is missing. Both follow the same pattern. Save writes a row
 * through SqlSugar's Saveable. The query returns the first row for the logged-in shop and branch,
 * or a new empty entity. DelAllInfo removes that shop and branch's rows.
 */
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 外卖地址管理器
    /// </summary>
    public class AssistantManager : DbContext<AssistantEntity>
    {
        /// <summary>
        /// 外卖地址管理器
        /// </summary>
        public AssistantManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(AssistantEntity).Name, false))
            {
                Db.CodeFirst.InitTables<AssistantEntity>();
            }
        }
        public void Save(AssistantEntity obj)
        {
            // Saveable inserts the object when its primary key has no row yet and updates that row
            // otherwise.
            Db.Saveable(obj).ExecuteCommand();
        }
        /// <summary>
        /// 查询当前门店信息
        /// </summary>
        /// <returns></returns>
        public AssistantEntity GetInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // GetInfo never returns null: with no matching rows the ?? fallback yields a new
            // AssistantEntity, and with several rows which one comes first is left to the
            // database.
            var assistantlist= Db.Queryable<AssistantEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
            if (assistantlist != null)
            {
                var entity = assistantlist?.FirstOrDefault();
                entity = entity ?? new AssistantEntity();
                return entity;
            }
            else
            {
                return new AssistantEntity();
            }
        }

        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Removes every row of the current shop and branch, so GetInfo returns an empty entity
            // until Save runs again.
            Db.Deleteable<AssistantEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }


    /// <summary>
    /// 商品厅周转费管理器
    /// </summary>
    public  class CutleryCommodityFeeManager : DbContext<CutleryCommodityFeeEntity>
    {
        /// <summary>
        /// 商品厅周转费管理器
        /// </summary>
        public CutleryCommodityFeeManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(CutleryCommodityFeeEntity).Name, false))
            {
                Db.CodeFirst.InitTables<CutleryCommodityFeeEntity>();
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="obj"></param>
        public void Save(CutleryCommodityFeeEntity obj)
        {
            Db.Saveable(obj).ExecuteCommand();
        }
        /// <summary>
        /// 查询当前门店信息
        /// </summary>
        /// <returns></returns>
        public CutleryCommodityFeeEntity QueryCutleryCommodityFee()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Follows the same first-row-or-empty rule as GetInfo: no matching row gives a new
            // CutleryCommodityFeeEntity rather than null.
            var Feelist = Db.Queryable<CutleryCommodityFeeEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
            if (Feelist != null)
            {
                var entity = Feelist?.FirstOrDefault();
                entity = entity ?? new CutleryCommodityFeeEntity();
                return entity;
            }
            else
            {
                return new CutleryCommodityFeeEntity();
            }
        }

        public void DelAllInfo()
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Clears the fee rows of the current shop and branch only.
            Db.Deleteable<CutleryCommodityFeeEntity>().Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ExecuteCommand();
        }
    }
}
