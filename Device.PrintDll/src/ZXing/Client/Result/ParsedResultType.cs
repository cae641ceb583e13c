/*
 * Kinds of parsed barcode content; ADDRESSBOOK is the default zero value.
 */
namespace ZXing.Client.Result
{
  public enum ParsedResultType
  {
    ADDRESSBOOK,
    EMAIL_ADDRESS,
    PRODUCT,
    URI,
    TEXT,
    GEO,
    TEL,
    SMS,
    CALENDAR,
    WIFI,
    ISBN,
    VIN
  }
}
