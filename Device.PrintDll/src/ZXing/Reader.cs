using System;
using System.Collections.Generic;
using ZXing.Common;

namespace ZXing
{
  /// <summary>
  /// Implementations of this interface can decode an image of a barcode in some format into
  /// the String it encodes.
  /// </summary>
  public interface Reader
  {
    /// <summary>
    /// Locates and decodes a barcode in some format within an image.
    /// </summary>
    /// <param name="image">Image of a barcode.</param>
    /// <returns>
    /// The contents of the decoded barcode
    /// </returns>
    Result decode(BinaryBitmap image);

    /// <summary>
    /// Locates and decodes a barcode in some format within an image. This method also accepts
    /// hints, each possibly associated to some data, which may help the implementation decode.
    /// </summary>
    /// <param name="image">Image of a barcode.</param>
    /// <param name="hints">Passed as a <see cref="IDictionary{TKey,TValue}"/> from <see cref="DecodeHintType"/>
    /// to arbitrary data. The
    /// meaning of the data depends upon the hint type. The implementation may or may not do
    /// anything with these hints.</param>
    /// <returns>
    /// The contents of the decoded barcode
    /// </returns>
    Result decode(BinaryBitmap image, IDictionary<DecodeHintType, Object> hints);

    /// <summary>
    /// Resets any internal state the implementation has after a decode, to prepare it 
    /// for reuse. 
    /// </summary>
    void reset();
  }
}
