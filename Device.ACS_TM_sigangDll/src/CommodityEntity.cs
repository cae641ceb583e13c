/*
 * Holds one commodity's fields as strings that are later parsed or zero-padded into a packet;
 * indate and tare default to "0".
 */
namespace Device.ACS_TM_sigangDll
{
    public class CommodityEntity
    {
        public string plu { get; set; }
        public string barcode { get; set; }
        public string price { get; set; }
        public string type { get; set; }
        public string commodityName { get; set; }
        public string indate { get; set; } = "0";
        public string tare { get; set; } = "0";
    }

}
