/*
 * Barcode layouts whose numeric value is written on each PLU line as its format code.
 */
namespace Device.ACS_TM_TaihangDll
{
    public enum BarcodeStyleEnums
    {
        W500E520C100 = 1,
        W500N530C100 = 2,
        W500E520N530C100 = 11,
        W500N530E520C100 = 12,
    }
}
