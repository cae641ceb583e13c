/*
 * Same first four ordinals as DriveModelEnums, with Table added at 4.
 */
namespace FendaTec.Enums
{
    public enum ModelTypeEnums
    {
        Text,
        Barcode,
        QrCode,
        Logo,
        Table,
    }
}
