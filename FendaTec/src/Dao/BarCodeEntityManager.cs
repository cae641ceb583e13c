/*
 * Reads and writes barcode rows through the inherited Db client, limited to one shop when built
 * with a user. The parameterless constructor creates the table if it is missing. The user
 * constructor skips that check and stores the user whose shopcode filters lookups.
 */
using SqlSugar;
using FendaTec.Models;
using System.Collections.Generic;
using System.Linq;
using System;

namespace FendaTec.Dao
{
    public class BarCodeEntityManager : DbContext<BarCodeEntity>
    {
        /// <summary>
        /// Stays null unless the user constructor ran; GetBarcodeListBySPUCode reads its shopcode,
        /// so that method needs a manager built with a user.
        /// </summary>
        private UserEntity _UserEntity = null;

        public BarCodeEntityManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(BarCodeEntity).Name, false))
                Db.CodeFirst.InitTables<BarCodeEntity>();
        }

        public BarCodeEntityManager(UserEntity userEntity)
        {
            this._UserEntity = userEntity;
        }

        /// <summary>
        /// 根据SPU编码获取条码列表
        /// </summary>
        /// <returns></returns>
        public List<BarCodeEntity> GetBarcodeListBySPUCode(string spucode)
        {
            return Db.Queryable<BarCodeEntity>().Where(i => i.shopcode == _UserEntity.shopcode && i.spucode == spucode).ToList();
        }
        public int SaveOrUpdateBarCode(List< BarCodeEntity> list)
        {
            // Saveable inserts rows whose primary key is new and updates the others; the return is
            // the affected row count.
            return Db.Saveable<BarCodeEntity>(list).ExecuteCommand();
        }

       /// <summary>
       /// Deletes every row whose uid is in uids before inserting lst, so a row in lst whose uid is
       /// listed replaces the stored one.
       /// </summary>
       public void DeleteAndInsertByUids(List<BarCodeEntity>lst,List<string>uids)
        {
           Db.Deleteable<BarCodeEntity>().Where(t => uids.Contains(t.uid)).ExecuteCommand();
            Db.Insertable(lst).ExecuteCommand();
        }
    }
}
