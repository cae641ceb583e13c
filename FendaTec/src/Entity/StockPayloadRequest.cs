/*
 * Carries skucode, salenums, unitlevel and unitcode, all held as strings.
 */
namespace FendaTec.Entity
{
    public class StockPayloadRequest
    {
        public string skucode { get; set; }
        public string salenums { get; set; }
        public string unitlevel { get; set; }
        public string unitcode { get; set; }
    }
}
