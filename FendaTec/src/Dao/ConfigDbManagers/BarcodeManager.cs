/*
 * Stores barcode format rows in the config database, scoped to a store through rangecode. Reads
 * and deletes filter on rangecode. Single-row saves stamp the logged-in user's branchcode before
 * an insert-or-update keyed on the primary key, while the list save writes its rows as given. The
 * constructor creates the table when none named after the entity type exists.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;

namespace FendaTec.Dao.ConfigDbManagers
{
    class BarcodeManager : DbContext<BarcodeStyleEntity>
    {
        public BarcodeManager()
        {
            //v4.6.4增加其他库版本生成时需要新增
            if (!ConfigDb.DbMaintenance.IsAnyTable(typeof(BarcodeStyleEntity).Name))
            {
                ConfigDb.CodeFirst.InitTables<BarcodeStyleEntity>();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="shopcode"></param>
        /// <param name="branchcode"></param>
        /// <returns></returns>
        public int DeleteBarcodeStyle(string barcode, string shopcode, string branchcode)
        {
            String[] codes = { barcode };
            // Deletes rows whose rangecode equals shopcode and whose style equals barcode; the
            // one-element array feeds an IN clause. Returns the number of rows removed, which is 0
            // when nothing matched.
            return ConfigDb.Deleteable<BarcodeStyleEntity>().Where(it => it.rangecode == shopcode).In(it => it.style, codes).ExecuteCommand();

        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int SaveBarcodeStyle(BarcodeStyleEntity entity)
        {
            // Overwrites any branchcode the caller set with the logged-in user's, so the stored
            // value never comes from the caller.
            entity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
            return ConfigDb.Saveable<BarcodeStyleEntity>(entity).ExecuteCommand();
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="shopcode"></param>
        /// <returns></returns>
        public List<BarcodeStyleEntity> GetBarcodeStyles(String shopcode)
        {
            // Oldest formats come first because of the ascending sort on createtime.
            return ConfigDb.Queryable<BarcodeStyleEntity>().Where(i => i.rangecode == shopcode).OrderBy(i => i.createtime, OrderByType.Asc).ToList() ?? new List<BarcodeStyleEntity>();
         }
        public List<BarcodeStyleEntity> GetBarcodeStyles(string shopcode,string branchcode)
        {
            return ConfigDb.Queryable<BarcodeStyleEntity>().Where(i => i.rangecode == shopcode).OrderBy(i => i.createtime, OrderByType.Asc).ToList() ?? new List<BarcodeStyleEntity>();
        }
        #region ai 接口新增
        /// <summary>
        /// 新增单条条码格式
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int InsertBarcodeStyleEntity(BarcodeStyleEntity entity)
        {
            entity.branchcode = LoginUserManager.Instance.UserEntity.branchcode;
            return ConfigDb.Saveable<BarcodeStyleEntity>(entity).ExecuteCommand();
        }
        /// <summary>
        /// 增加或修改条码格式
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int InsertBarcodeStyleEntityList(List<BarcodeStyleEntity> entity)
        {

            // Unlike the single-row methods, branchcode is not stamped here, so each row keeps
            // whatever the caller filled in.
            return ConfigDb.Saveable<BarcodeStyleEntity>(entity).ExecuteCommand();
        }
        #endregion
    }
}
