/*
 * Stores SyncBarcodeScaleEntity rows by device code and uid. Every query is limited to the shop
 * and branch of the UserEntity passed to the constructor, not the logged-in user. Lookups filter
 * by a uid list, Delete clears one device's rows, and BulkAdd inserts new ones.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class SyncBarcodeScaleManger : DbContext<SyncBarcodeScaleEntity>
    {
        private UserEntity _UserEntity;
        public SyncBarcodeScaleManger(UserEntity userEntity)
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(SyncBarcodeScaleEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<SyncBarcodeScaleEntity>();
            }
            _UserEntity = userEntity;
        }

        public List<SyncBarcodeScaleEntity> GetListByDeviceCode(string deviceCode, List<string> uidList)
        {
            // uidList.Contains becomes an SQL IN over the list's values.
            return Db.Queryable<SyncBarcodeScaleEntity>().Where(t => t.shopCode == _UserEntity.shopcode && t.branchCode == _UserEntity.branchcode && t.deviceCode == deviceCode && uidList.Contains(t.uid)).ToList();
        }

        public List<SyncBarcodeScaleEntity> GetListByUids(List<string> uidList)
        {
            return Db.Queryable<SyncBarcodeScaleEntity>().Where(t => t.shopCode == _UserEntity.shopcode && t.branchCode == _UserEntity.branchcode && uidList.Contains(t.uid)).ToList();
        }

        public bool Delete(string deviceCode)
        {
            // True when at least one row was removed. False when the device had none.
            return Db.Deleteable<SyncBarcodeScaleEntity>().Where(t => t.shopCode == _UserEntity.shopcode && t.branchCode == _UserEntity.branchcode && t.deviceCode == deviceCode).ExecuteCommand() > 0;
        }

        public bool BulkAdd(List<SyncBarcodeScaleEntity> list)
        {
            // True when at least one row was inserted.
            return Db.Insertable(list).ExecuteCommand() > 0;
        }

    }
}
