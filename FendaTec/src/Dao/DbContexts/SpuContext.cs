/*
 * Reads SPUEntity rows for the logged-in shop and branch, creating the table when it is missing.
 * Lookups take either one spucode or a list of them. The prepackaged query also attaches the
 * matching SKUEntity rows to each SPU. The last method returns no rows, only whether any listed
 * uid has a row created at or after a given time.
 */
using System.Collections.Generic;
using System.Linq;
using FendaTec.Manager;
using FendaTec.Models;
using SqlSugar;
using System;



namespace FendaTec.Dao.DbContexts
{
    /// <summary>
    /// SPU数据容器
    /// </summary>
    public class SpuContext : DbContext<SPUEntity>
    {
        /// <summary>
        /// SPU数据容器
        /// </summary>
        public SpuContext()
        {
            if (!Db.DbMaintenance.IsAnyTable(typeof(SPUEntity).Name, false))
            {
                Db.CodeFirst.InitTables<SPUEntity>();
            }
        }
        /// <summary>
        /// 查询商品集合
        /// </summary>
        /// <param name="spucodes"></param>
        /// <returns></returns>
        public SPUEntity[] QuerySpusBySpuCodes(string[] spucodes)
        {
            var user = LoginUserManager.Instance.UserEntity;

            // spucodes.Contains is sent to the database as an IN list, so codes without a row
            // simply drop out of the result.
            return Db.Queryable<SPUEntity>()
                .Where(i => spucodes.Contains(i.spucode) && i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToArray();
        }

        public SPUEntity[] QuerySpusBySpuCode(string spucode)
        {
            var user = LoginUserManager.Instance.UserEntity;

            return Db.Queryable<SPUEntity>().Where(i => i.spucode == spucode && i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToArray();
        }

        /// <summary>
        /// 查询条码称商品
        /// </summary>
        /// <param name="spucodes"></param>
        /// <returns></returns>
        public SPUEntity[] QueryPrepackagedSpusBySpuCodes(string[] spucodes)
        {
            var user = LoginUserManager.Instance.UserEntity;
            return Db.Queryable<SPUEntity>()
                .Where(i => spucodes.Contains(i.spucode) && (i.pricing == "1" || i.pricing == "2")
                && i.shopcode == user.shopcode && i.branchcode == user.branchcode)
                .Mapper((p, c) =>
                {
                    // SqlSugar's Mapper runs this inner query once for the whole result, loading
                    // the SKUs of all returned spucodes in one query rather than one query per
                    // SPU.
                    List<SKUEntity> skus = c.Get<List<SKUEntity>>(it =>
                     {
                         var spucodelist = it.Select(spu => spu.spucode).ToList();
                         return Db.Queryable<SKUEntity>()
                             .Where(sku =>
                                 spucodelist.Contains(sku.spucode)).ToList();

                     });
                    // The loaded SKUs are split per SPU in memory, and the shop and branch check
                    // is made here because the inner SKU query does not apply it.
                    p.recskulist = skus.Where(sku => 
                        sku.spucode == p.spucode && sku.shopcode == user.shopcode && sku.branchcode == user.branchcode).ToList();

                }).ToArray();
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public List<SPUEntity> GetSPUEList()
        {
            var user = LoginUserManager.Instance.UserEntity;

            return Db.Queryable<SPUEntity>()
                .Where(i => i.shopcode == user.shopcode && i.branchcode == user.branchcode).ToList();
        }

        /// <summary>
        /// 查询商品集合
        /// </summary>
        /// <param name="uidList"></param>
        /// <param name="requesttime"></param>
        /// <returns></returns>
        public bool GetSPUEListByUidsForAi(List<string> uidList,DateTime requesttime)
        {
            var user = LoginUserManager.Instance.UserEntity;
            // Counts rows of the user's shop and branch whose uid is in uidList and whose
            // createtime, converted to a date in the query, is at or after requesttime; any count
            // above zero gives true, for example a single listed uid created one second after
            // requesttime.
            var ismsg = Db.Queryable<SPUEntity>()
                .Count(i => i.shopcode == user.shopcode && 
                            i.branchcode == user.branchcode && 
                            uidList.Contains(i.uid) && 
                            Convert.ToDateTime(i.createtime)>= requesttime) > 0;
            return ismsg;
        }
    }
}
