/*
 * Holds two shapes. BarcodeStyleEntity is a SqlSugar row describing a barcode layout by name,
 * department number, style, length and a regex, tied to a branch and a range code. BarcodeEntity
 * carries a barcode string alongside amount, count, weight and unit price. The amountdev,
 * unitpricedev, weightdev and countdev columns line up by name with those four BarcodeEntity
 * fields. Every value, including length and createtime, is a string.
 */
using SqlSugar;

namespace FendaTec.Models
{
    public class BarcodeStyleEntity
    {
        [SugarColumn(IsNullable = false, IsPrimaryKey = true, IsIdentity = true)]
        public int uid { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string name { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string departmentnum { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string style { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string length { get; set; }
        
        /// <summary>
        /// The pattern is stored as plain text and is not validated anywhere in this class.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string regex { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string amountdev { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string unitpricedev { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string weightdev { get; set; }
        
        [SugarColumn(IsNullable = true)]
        public string countdev { get; set; }

        /// <summary>
        /// rangecode is the only property of this class without a SugarColumn attribute, so it
        /// falls back to the ORM's default column settings rather than the explicit nullable flag.
        /// </summary>
        public string rangecode { get; set; }

        /// <summary>
        /// createtime is a string here, unlike the DateTime timestamps of most other entities in
        /// this namespace, so its format is whatever the writer stores.
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string createtime { get; set; }

        /// <summary>
        /// 关联明细数量
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string linkcount { get; set; }

        /// <summary>
        /// 分店编码
        /// </summary>
        [SugarColumn(IsNullable = true)]
        public string branchcode { get; set; }
    }

    /// <summary>
    /// BarcodeEntity has no SugarColumn attributes and no key property; it only groups five
    /// strings.
    /// </summary>
    public class BarcodeEntity
    {
        public string barcode { get; set; }
        public string amount { get; set; }
        public string count { get; set; }
        public string weight { get; set; }
        public string unitprice { get; set; }
    }
}
