using System;

namespace ZXing
{
  /// <summary>
  /// Enumerates barcode formats known to this package.
  /// </summary>
  [Flags]
  public enum BarcodeFormat
  {
    /// <summary>
    /// Aztec 2D barcode format. Aztec == 1.
    /// </summary>
    AZTEC = 1 << 0,

    /// <summary>
    /// CODABAR 1D format. CODABAR == 2.
    /// </summary>
    CODABAR = 1 << 1,

    /// <summary>
    /// Code 39 1D format. CODE_39 == 4.
    /// </summary>
    CODE_39 = 1 << 2,

    /// <summary>
    /// Code 93 1D format. CODE_93 == 8.
    /// </summary>
    CODE_93 = 1 << 3,

    /// <summary>
    /// Code 128 1D format. CODE_128 == 16.
    /// </summary>
    CODE_128 = 1 << 4,

    /// <summary>
    /// Data Matrix 2D barcode format. DATA_MATRIX == 32.
    /// </summary>
    DATA_MATRIX = 1 << 5,

    /// <summary>
    /// EAN-8 1D format. EAN_8 == 64.
    /// </summary>
    EAN_8 = 1 << 6,

    /// <summary>
    /// EAN-13 1D format. EAN_13 == 128.
    /// </summary>
    EAN_13 = 1 << 7,

    /// <summary>
    /// ITF (Interleaved Two of Five) 1D format. ITF == 256.
    /// </summary>
    ITF = 1 << 8,

    /// <summary>
    /// MaxiCode 2D barcode format. MAXICODE == 512.
    /// </summary>
    MAXICODE = 1 << 9,

    /// <summary>
    /// PDF417 format.
    /// </summary>
    PDF_417 = 1 << 10,

    /// <summary>
    /// QR Code 2D barcode format. QR_CODE == 2048.
    /// </summary>
    QR_CODE = 1 << 11,

    /// <summary>
    /// RSS 14
    /// </summary>
    RSS_14 = 1 << 12,

    /// <summary>
    /// RSS EXPANDED
    /// </summary>
    RSS_EXPANDED = 1 << 13,

    /// <summary>
    /// UPC-A 1D format. UPC_A = 16384;
    /// </summary>
    UPC_A = 1 << 14,

    /// <summary>
    /// UPC-E 1D format. UPC_E == 32768.
    /// </summary>
    UPC_E = 1 << 15,

    /// <summary>
    /// UPC/EAN extension format. Not a stand-alone format. = 65536.
    /// </summary>
    UPC_EAN_EXTENSION = 1 << 16,

    /// <summary>
    /// MSI 1D format. MSI = 131072.
    /// </summary>
    MSI = 1 << 17,

    /// <summary>
    /// PLESSEY 1D format. PLESSEY = 262144.
    /// </summary>
    PLESSEY = 1 << 18,

    /// <summary>
    /// IMB ONE CODE (ISO 24978 Intelligent Mail Barcode / USPS OneCode) 1D format. IMB = 524288.
    /// </summary>
    IMB = 1 << 19,

    /// <summary>
    /// PharmaCode 1D format. PHARMA_CODE = 1048576.
    /// </summary>
    PHARMA_CODE = 1 << 20,

    /// <summary>
    /// All the 1D formats.
    /// </summary>
    All_1D =
      CODABAR | CODE_39 | CODE_93 | CODE_128 | EAN_8 | EAN_13 | ITF | RSS_14 | RSS_EXPANDED | UPC_A | UPC_E
  }
}
