/*
 * Plain data holder with no behaviour: lists of count, payment and SKU details plus cash figures;
 * it carries no JSON attributes, so serialised property names match the declared names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace FendaTec.Models
{
    public class ChangeDutyModel
    {
        public List<countdetail> countdetail { get; set; }
        public List<PaydetailCountNew> paydetail { get; set; }
        public List<commoditySelectFileds> skulst { get; set; }
        /// <summary>
        /// Amounts are strings, so callers parse them before any arithmetic.
        /// </summary>
        public string cash { get; set; }
        public string receipts { get; set; }
        /// <summary>
        /// 备用金
        /// </summary>
        public string standbycash { get; set; }

        public string salebilldiscountsum { get; set; }
        /// <summary>
        /// 现金兑换
        /// </summary>
        public string cashconversion { get; set; }
        /// <summary>
        /// 上次结存上交
        /// </summary>
        public string lastretention { get; set; }
    }
}
