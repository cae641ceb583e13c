/*
 * Returns the barcode styles stored for one rangecode, and creates the BarcodeStyleEntity table on
 * construction if it is missing.
 */
using SqlSugar;
using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    public class BarcodeStyleManager : DbContext<BarcodeStyleEntity>
    {
        public BarcodeStyleManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!Db.DbMaintenance.IsAnyTable(typeof(BarcodeStyleEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                Db.CodeFirst.InitTables<BarcodeStyleEntity>();
            }
        }

        public List<BarcodeStyleEntity> GetBarcodeStyles(string rangecode)
        {
            // Sorted by createtime ascending, oldest first. A rangecode with no rows yields an
            // empty list.
            return Db.Queryable<BarcodeStyleEntity>().Where(i => i.rangecode == rangecode).OrderBy(i=>i.createtime).ToList()?? new List<BarcodeStyleEntity>();
        }

    }
}
