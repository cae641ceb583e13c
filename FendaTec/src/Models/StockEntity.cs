/*
 * Maps a SqlSugar stock row per shop, branch, spu and sku with sellclearstorage and stockstatus
 * strings. The row also has an identity key, creation and update times, and a timestamp string.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
   public class StockEntity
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
        public string stockstatus { get; set; }


        public DateTime createtime { get; set; }


        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        /// <summary>
        /// timestamp is a string column, separate from the DateTime createtime and updatetime.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string timestamp { get; set; }
    }
}
