/*
 * Maps a SqlSugar row with the same identity key and the same shop, branch, spu, sku and
 * sellclearstorage columns as StockEntity. It has usestatus in place of stockstatus and adds a
 * remarks string.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
   public class StockLogEntity
    {
        [SugarColumn(IsNullable = true, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }


        [SugarColumn(IsNullable = true)]
        public string shopcode { get; set; }


        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }


        [SugarColumn(IsNullable = true)]
        public string spucode { get; set; }


        [SugarColumn(IsNullable = true)]
        public string skucode { get; set; }


        [SugarColumn(IsNullable = true)]
        public string sellclearstorage { get; set; }


        [SugarColumn(IsNullable = true)]
        public string usestatus { get; set; }


        public DateTime createtime { get; set; }


        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        /// <summary>
        /// remarks, like createtime, has no SugarColumn attribute, so both take the ORM's default
        /// column settings.
        /// </summary>
        public string remarks { get; set; }
    }
}
