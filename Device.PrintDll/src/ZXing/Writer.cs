using System;
using System.Collections.Generic;
using ZXing.Common;

namespace ZXing
{
  /// <summary>
  /// The interface for all objects which encode/generate a barcode image.
  /// </summary>
  public interface Writer
  {
    /// <summary>
    /// Encode a barcode using the default settings.
    /// </summary>
    /// <param name="contents">The contents to encode in the barcode</param>
    /// <param name="format">The barcode format to generate</param>
    /// <param name="width">The preferred width in pixels</param>
    /// <param name="height">The preferred height in pixels</param>
    /// <returns></returns>
    BitMatrix encode(string contents,
                     BarcodeFormat format,
                     int width,
                     int height);

    /// <summary>
    /// Encode a barcode using the default settings.
    /// </summary>
    /// <param name="contents">The contents to encode in the barcode</param>
    /// <param name="format">The barcode format to generate</param>
    /// <param name="width">The preferred width in pixels</param>
    /// <param name="height">The preferred height in pixels</param>
    /// <param name="hints">Additional parameters to supply to the encoder</param>
    /// <returns></returns>
    BitMatrix encode(string contents,
                     BarcodeFormat format,
                     int width,
                     int height,
                     IDictionary<EncodeHintType, Object> hints);
  }
}
