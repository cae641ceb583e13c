/*
 * Two content kinds, Text with ordinal 0 and Bitmap with ordinal 1.
 */
namespace FendaTec.Enums
{
    public enum DriveModelTypeEnums
    {
        Text,
        Bitmap
    }
}
