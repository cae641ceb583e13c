/*
 * Stores per-product remarks scoped by shopcode and branchcode, working on Db rather than the
 * ConfigDb used by the other managers here. Every method other than the constructor catches any
 * exception and logs it through LogHelper. After a failure, writes return silently and reads
 * return null, so callers cannot tell a failed save from a successful one and must handle a null
 * list. The constructor creates the table when none named after the entity type exists.
 */
using System.Collections.Generic;
using SqlSugar;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils; 

namespace FendaTec.Dao.ConfigDbManagers
{
    /// <summary>
    /// 单品备注管理
    /// </summary>
    public class RemarkManager : DbContext<SkuRemarkEntity>
    {
        public RemarkManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!Db.DbMaintenance.IsAnyTable(typeof(SkuRemarkEntity).Name))
            {
                Db.CodeFirst.InitTables<SkuRemarkEntity>();
            }
        }
        /// <summary>
        /// 保存修改备注数据
        /// </summary>
        /// <param name="entity"></param>
        public void SaveChanges(SkuRemarkEntity entity)
        {
            try
            {
                // Insert-or-update keyed on the primary key.
                Db.Saveable<SkuRemarkEntity>(entity).ExecuteCommand();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkManager err", e);
            }
        }
        public List<SkuRemarkEntity> RemarkLoad(string shopcode, string branchcode)
        {
            try
            {
                List<SkuRemarkEntity> SkuRemarks = new List<SkuRemarkEntity>();
                UserEntity userEntity = LoginUserManager.Instance.UserEntity;

                // The shop filter uses the logged-in user's shopcode, while the branch filter uses
                // the branchcode argument.
                return Db.Queryable<SkuRemarkEntity>().Where(it => it.shopcode == userEntity.shopcode && it.branchcode == branchcode).ToList() ?? new List<SkuRemarkEntity>();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkLoad err", e);
            }
            // Reached only when the query threw; a successful query returns a list, possibly
            // empty.
            return null;
        }
        /// <summary>
        /// 获取单品备注
        /// </summary>
        /// <returns></returns>
        public List<SkuRemarkEntity> LoadRemarkInfo()
        {
            try
            {
                List<SkuRemarkEntity> skuRemarks = new List<SkuRemarkEntity>();
                // No filter: remarks of every shop and branch are returned.
                return Db.Queryable<SkuRemarkEntity>().ToList(); ;
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkLoad err", e);
            }
            return null;
        }
        /// <summary>
        /// 获取单品备注
        /// </summary>
        /// <returns></returns>
        public List<SkuRemarkEntity> NewLoadRemarkInfo(string shopcode, string branchcode)
        {
            try
            {
                List<SkuRemarkEntity> skuRemarks = new List<SkuRemarkEntity>();
                UserEntity userEntity = LoginUserManager.Instance.UserEntity;
                // Same filter as RemarkLoad; on failure, null is returned after the catch below.
                return Db.Queryable<SkuRemarkEntity>().Where(it => it.shopcode == userEntity.shopcode && it.branchcode == branchcode).ToList();

            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkLoad err", e);
            }
            return null;
        }
   
        /// <summary>
        /// 批量修改 消息中心用
        /// </summary>
        /// <param name="entity"></param>
        public void SaveChangeList(List<SkuRemarkEntity> entity)
        {
            try
            {
                // Insert-or-update for each row, keyed on the primary key.
                Db.Saveable<SkuRemarkEntity>(entity).ExecuteCommand();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkManager err", e);
            }
        }
        /// <summary>
        ///  消息中心用
        /// </summary>
        /// <param name="guid"></param>
        public void DelSkuRemarkEntity(string guid)
        {
            try
            {
                // Removes every remark with this guid, whatever its shop or branch.
                Db.Deleteable<SkuRemarkEntity>().Where(i => i.guid == guid).ExecuteCommand();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkManager err", e);
            }
        }
        /// <summary>
        /// 消息中心用
        /// </summary>
        /// <param name="entity"></param>
        public void InsertableChangeList(List<SkuRemarkEntity> entity)
        {
            try
            {
                // Always inserts and never updates, unlike SaveChangeList; a failure is only
                // logged.
                Db.Insertable<SkuRemarkEntity>(entity).ExecuteCommand();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkManager err", e);
            }
        }
        /// <summary>
        /// 消息中心删除
        /// </summary>
        public void DelSkuRemark()
        {
            try
            {
                UserEntity userEntity = LoginUserManager.Instance.UserEntity;
                // Clears all remarks for the logged-in user's shop and branch.
                Db.Deleteable<SkuRemarkEntity>().Where(it => it.shopcode == userEntity.shopcode && it.branchcode == userEntity.branchcode).ExecuteCommand();
            }
            catch (System.Exception e)
            {
                LogHelper.Error("RemarkManager err", e);
            }
        }
    }
}
