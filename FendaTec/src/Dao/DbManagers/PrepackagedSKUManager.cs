/*
 * Inserts PrepackagedSKUEntity rows and reads them back by qrcode or by a list of skucodes,
 * ordering results newest first by createtime. The parameterless constructor creates the table
 * when it is absent; the other constructor only keeps the given entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Models;

namespace FendaTec.Dao.DbManagers
{
    /// <summary>
    /// 已售预包装库存
    /// </summary>
    public class PrepackagedSKUManager : DbContext<PrepackagedSKUEntity>
    {
        private PrepackagedSKUEntity _PrepackagedSKUEntity;

        public PrepackagedSKUManager()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(PrepackagedSKUEntity).Name, false))
            {
                Db.CodeFirst.InitTables<PrepackagedSKUEntity>();
            }
        }

        public PrepackagedSKUManager(PrepackagedSKUEntity PrepackagedSKUEntity)
        {
            _PrepackagedSKUEntity = PrepackagedSKUEntity;
        }

        /// <summary>
        /// 获取已售预包装库存
        /// </summary>
        public PrepackagedSKUEntity GetPrepackagedSKUByQrcode(string qrcode)
        {
            // The descending sort means that when one QR code has several rows, the latest by
            // createtime is returned. No match returns null.
            var list = Db.Queryable<PrepackagedSKUEntity>().Where(p => p.qrcode == qrcode).OrderBy(p=>p.createtime, SqlSugar.OrderByType.Desc).ToList();
            if (list != null && list.Count>0)
            {
                return list.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// 获取已售预包装库存
        /// </summary>
        public List<PrepackagedSKUEntity> GetPrepackagedSKUBySkucode(List<string> skucodelist)
        {
           // Contains on the list becomes an IN filter over skucode, so several skus are fetched
           // in one query. Rows for all of them come back merged in one list, newest first.
           var rs = Db.Queryable<PrepackagedSKUEntity>().Where(p => skucodelist.Contains(p.skucode)).OrderBy(p => p.createtime, SqlSugar.OrderByType.Desc).ToList();
            return rs;
        }

        /// <summary>
        ///新增已售预包装库存
        /// </summary>
        /// <returns></returns>
        public int InsertPrepackagedSKU(PrepackagedSKUEntity account)
        {
            return Db.Insertable(account).ExecuteCommand();
        }
    }
}
