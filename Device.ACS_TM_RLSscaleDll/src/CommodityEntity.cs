/*
 * Carries one commodity as strings, which RLSscaleUtils.ExecTask parses; indate and tare default
 * to "0".
 */
namespace Device.ACS_TM_RLSscaleDll
{
    public class CommodityEntity
    {
        public string plu { get; set; }

        public string barcode { get; set; }

        public string price { get; set; }

        public string type { get; set; }

        public string commodityName { get; set;}

        public string indate { get; set; } = "0";

        public string tare { get; set; } = "0";
    }
}
