using System;
using System.Collections.Generic;

namespace ZXing.Multi
{
  /// <summary>
  /// Implementation of this interface attempt to read several barcodes from one image.
  /// </summary>
  public interface MultipleBarcodeReader
  {
    /// <summary> 
    /// Decodes an image using default hints. Attempts to find and decode as many potential 
    /// barcodes as possible.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <returns></returns>
    Result[] decodeMultiple(BinaryBitmap image);

    /// <summary> 
    /// Decodes an image using the provided hints. Attempts to find and decode as many potential 
    /// barcodes as possible.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="hints">The hints.</param>
    /// <returns></returns>
    Result[] decodeMultiple(BinaryBitmap image, IDictionary<DecodeHintType, Object> hints);
  }
}
