/*
 * Stores per-line commission and service data as a SqlSugar table. Each row has an identity key
 * and the ticketcode and detailcode strings. It then holds ratios, money amounts, the
 * assistantcodelist, several flags and season data, all as strings, plus creation and update
 * times. Apart from the identity key and the two timestamps, its column names match CommoditysDTO
 * properties name for name.
 */
using System;
using SqlSugar;

namespace FendaTec.Models
{
  public  class CommissionEntity
    {
        /// <summary>
        /// Identity key, so the database assigns the value on insert and callers leave it unset.
        /// </summary>
        [SugarColumn(IsNullable = true, IsPrimaryKey = true, IsIdentity = true)]
        public int id { get; set; }

        [SugarColumn(IsNullable = true)]        
        public string ticketcode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string detailcode { get; set; }

        /// <summary>
        /// Ratios and money amounts are strings, so any arithmetic needs parsing first, and the
        /// reader must handle null or empty values.
        /// </summary>
        [SugarColumn(IsNullable = true)]
         public string membercommissionratio { get; set; }

        [SugarColumn(IsNullable = true)]
        public string membercommissionmoney { get; set; }

        [SugarColumn(IsNullable = true)]
        public string isneedservice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servicetype { get; set; }

        [SugarColumn(IsNullable = true)]
        public string memberservicerate { get; set; }

        [SugarColumn(IsNullable = true)]
        public string guestservicerate { get; set; }

        [SugarColumn(IsNullable = true)]
        public string memberservicemoney { get; set; }

        [SugarColumn(IsNullable = true)]
        public string guestservicemoney { get; set; }

        /// <summary>
        /// The list is held as one string; the same-named CommoditysDTO property documents it as an
        /// array of assistantcode and assistantname objects.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string assistantcodelist { get; set; }

        [SugarColumn(IsNullable = true)]
        public string originalprice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servicecommission { get; set; }

        [SugarColumn(IsNullable = true)]
        public string servicecommissionrate { get; set; }

        [SugarColumn(IsNullable = true)]
        public string seasoncode { get; set; }

        [SugarColumn(IsNullable = true)]
        public string seasonname { get; set; }

        /// <summary>
        /// Both timestamps are non-nullable DateTime, so an unset value is DateTime.MinValue
        /// despite the nullable column.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public DateTime createtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public DateTime updatetime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string increaseprice { get; set; }

        [SugarColumn(IsNullable = true)]
        public string validtime { get; set; }

        [SugarColumn(IsNullable = true)]
        public string subgood { get; set; }

        [SugarColumn(IsNullable = true)]
        public string storagemanage { get; set; }

        [SugarColumn(IsNullable = true)]
        public string statisticsflag { get; set; }

        [SugarColumn(IsNullable = true)]
        public string activitygoods { get; set; }

        [SugarColumn(IsNullable = true)]
        public string combineexptype { get; set; }
    }
}
