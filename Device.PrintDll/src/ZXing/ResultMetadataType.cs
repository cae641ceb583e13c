namespace ZXing
{
  /// <summary>
  /// Represents some type of metadata about the result of the decoding that the decoder
  /// wishes to communicate back to the caller.
  /// </summary>
  public enum ResultMetadataType
  {
    /// <summary>
    /// Unspecified, application-specific metadata. Maps to an unspecified <see cref="object"/>.
    /// </summary>
    OTHER,

    /// <summary>
    /// Denotes the likely approximate orientation of the barcode in the image. This value
    /// is given as degrees rotated clockwise from the normal, upright orientation.
    /// For example a 1D barcode which was found by reading top-to-bottom would be
    /// said to have orientation "90". This key maps to an <see cref="int"/> whose
    /// value is in the range [0,360).
    /// </summary>
    ORIENTATION,

    /// <summary>
    /// <para>2D barcode formats typically encode text, but allow for a sort of 'byte mode'
    /// which is sometimes used to encode binary data. While <see cref="Result"/> makes available
    /// the complete raw bytes in the barcode for these formats, it does not offer the bytes
    /// from the byte segments alone.</para>
    /// <para>This maps to a list of byte arrays giving the byte segments encoded in the barcode,
    /// in the order they were appended. So for example, if the barcode contained 'text1', then
    /// binary data represented by the bytes {5,4,3,2,1}, then 'txt2', then the value for
    /// <see cref="BYTE_SEGMENTS"/> would be a list of three byte arrays whose first element
    /// would be the characters of "text1" in ASCII, whose next element would be {5,4,3,2,1}
    /// and whose final element would be the characters of "txt2" in ASCII.</para>
    /// <para>Each array is not necessarily a perfect
    /// reflection of the byte array in the barcode in cases where segments were encoded using
    /// multiple different encoding modes.</para>
    /// </summary>
    BYTE_SEGMENTS,

    /// <summary>
    /// Error correction level used, if applicable. The value type depends on the
    /// format, but is typically a String.
    /// </summary>
    ERROR_CORRECTION_LEVEL,

    /// <summary>
    /// For some periodicals, indicates the issue number as an <see cref="string"/>.
    /// </summary>
    ISSUE_NUMBER,

    /// <summary>
    /// For some products, indicates the suggested retail price in the barcode (a <see cref="string"/>.
    /// </summary>
    SUGGESTED_PRICE,

    /// <summary>
    /// For some products, the possible country of manufacture as a <see cref="string"/>.
    /// </summary>
    POSSIBLE_COUNTRY,

    /// <summary>
    /// For non-linear products, an <see cref="string"/> containing the current UPC/EAN extension("2-5 value").
    /// </summary>
    UPC_EAN_EXTENSION,

    /// <summary>
    /// PDF417-specific metadata
    /// </summary>
    STRUCTURED_APPEND_SEQUENCE,

    /// <summary>
    /// PDF417-specific metadata, `int`
    /// </summary>
    STRUCTURED_APPEND_PARITY,

    /// <summary>
    /// PDF417-specific metadata 
    /// </summary>
    PDF417_EXTRA_METADATA,

    /// <summary>
    /// AZTEC-specific metadata indicating the language used (in some code extensions).
    /// </summary>
    AZTEC_EXTRA_METADATA
  }
}
