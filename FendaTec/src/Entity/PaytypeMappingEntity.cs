/*
 * Pairs paytypecode and paytypename with suppaytypecode and suppaytypename; all four are strings.
 */
namespace FendaTec.Entity
{
    public class PaytypeMappingEntity
    {
        public string paytypecode { get; set; }


        public string suppaytypecode { get; set; }


        public string suppaytypename { get; set; }


        public string paytypename { get; set; }
    }
}
