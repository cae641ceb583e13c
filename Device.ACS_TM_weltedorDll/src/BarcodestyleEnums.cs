/*
 * Barcode styles accepted by SetBarcodestyle; each value is the number sent natively.
 */
namespace Device.ACS_TM_weltedorDll
{
    public enum BarcodeStyleEnums
    {
        W500E520C100 = 2,
        W500N530C100 = 7,
        W500N530E520C100 = 46,
    }
}
