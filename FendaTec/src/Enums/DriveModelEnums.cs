/*
 * Four content kinds, Text through Logo, with ordinals 0 to 3.
 */
namespace FendaTec.Enums
{
    public enum DriveModelEnums
    {
        Text,
        Barcode,
        QrCode,
        Logo
    }
}
