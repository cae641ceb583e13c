/*
 * A flat record of string properties around a paytypecode and shopcode. Values such as isshow,
 * fastflag and rechargeflag are strings, so checks against them are text comparisons, and an
 * absent value is null.
 */
namespace FendaTec.Entity
{
   public class PayTypeUserSetEntity
    {
        public string id { get; set; }
        public string isshow { get; set; }
        public string name { get; set; }
        public string paytypecode { get; set; }
        public string required { get; set; }
        public string shopcode { get; set; }
        public string createuser { get; set; }
        public string createtime { get; set; }
        public string updatetime { get; set; }
        public string updateuser { get; set; }
        public string isapproved { get; set; }
        public string type { get; set; }
        public string fastflag { get; set; }
        public string salecommodityswitch { get; set; }
        public string rechargeflag { get; set; }
        public string selfcashregister { get; set; }
    }
}
