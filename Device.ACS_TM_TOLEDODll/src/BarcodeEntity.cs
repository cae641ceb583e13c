/*
 * Holds BarcodeResolve's output: the letter pattern plus amount, weight and count values as
 * strings.
 */
namespace Device.ACS_TM_TOLEDODll
{
    public class BarcodeEntity
    {
        public string barcode { get; set; }

        public string amount { get; set; }

        public string weight { get; set; }

        public string count { get; set; }
    }
}
