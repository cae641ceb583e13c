using System;
using System.Drawing;

using ZXing.Common;

namespace ZXing
{
  /// <summary>
  /// An object which can decode barcodes.
  /// </summary>
  public interface IBarcodeReader
  {
    /// <summary>
    /// Locates and decodes a barcode in a bitmap.
    /// </summary>
    /// <param name="barcodeBitmap">The barcode bitmap.</param>
    /// <returns>The decoding results.</returns>
    Result Decode(Bitmap barcodeBitmap);

    /// <summary>
    /// Locates and decodes a barcode in a bitmap.
    /// </summary>
    /// <param name="barcodeBitmap">The barcode bitmap.</param>
    /// <returns>The decoding results.</returns>
    Result[] DecodeMultiple(Bitmap barcodeBitmap);

    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="rawRGB">the byte array to decode</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="format">The byte layout of the input.</param>
    /// <returns>The decoding results.</returns>
    Result Decode(byte[] rawRGB, int width, int height, RGBLuminanceSource.BitmapFormat format);

    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="rawRGB">the byte array to decode</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="format">The byte layout of the input.</param>
    /// <returns>The decoding results.</returns>
    Result[] DecodeMultiple(byte[] rawRGB, int width, int height, RGBLuminanceSource.BitmapFormat format);

    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="luminanceSource">the <code>LuminanceSource</code> object</param>
    /// <returns>The decoding results.</returns>
    Result Decode(LuminanceSource luminanceSource);

    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="luminanceSource">the <code>LuminanceSource</code> object</param>
    /// <returns>The decoding results.</returns>
    Result[] DecodeMultiple(LuminanceSource luminanceSource);

    /// <summary>
    /// The decoding options.
    /// </summary>
    DecodingOptions Options { get; set; }

    /// <summary>
    /// Custom callback to get ResultPoints already in the ISO/IEC 15434 coordinate system.
    /// </summary>
    event Action<ResultPoint> ResultPointFound;

    /// <summary>
    /// Custom callback to get the Result too.
    /// </summary>
    event Action<Result> ResultFound;
  }

  /// <summary>
  /// An object which can decode barcodes. IBarcodeReader based on custom types like UIImage or NS[U]IImage
  /// </summary>
  public interface IBarcodeReaderGeneric
  {
    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="rawRGB">the byte array to decode</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    /// <param name="format">The byte layout of the input.</param>
    /// <returns>The decoding results.</returns>
    Result Decode(byte[] rawRGB, int width, int height, RGBLuminanceSource.BitmapFormat format);

    /// <summary>
    /// Locates and decodes a barcode in a byte array (RGB)
    /// </summary>
    /// <param name="luminanceSource">the <code>LuminanceSource</code> object</param>
    /// <returns>The decoding results.</returns>
    Result Decode(LuminanceSource luminanceSource);

    /// <summary>
    /// The decoding options.
    /// </summary>
    DecodingOptions Options { get; set; }

    /// <summary>
    /// Custom callback to get ResultPoints already in the ISO/IEC 15434 coordinate system.
    /// </summary>
    event Action<ResultPoint> ResultPointFound;

    /// <summary>
    /// Custom callback to get the Result too.
    /// </summary>
    event Action<Result> ResultFound;
  }

  /// <summary>
  /// An object which can decode barcodes based on a generic bitmap type.
  /// </summary>
  /// <typeparam name="T">The bitmap Type of different platforms</typeparam>
  public interface IBarcodeReader<T>
  {
    /// <summary>
    /// Locates and decodes a barcode in a bitmap.
    /// </summary>
    /// <param name="barcodeBitmap">The barcode bitmap.</param>
    /// <returns>The decoding results.</returns>
    Result Decode(T barcodeBitmap);

    /// <summary>
    /// Locates and decodes a barcode in a bitmap.
    /// </summary>
    /// <param name="barcodeBitmap">The barcode bitmap.</param>
    /// <returns>The decoding results.</returns>
    Result[] DecodeMultiple(T barcodeBitmap);
  }
}
