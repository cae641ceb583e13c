using System.Text;
using System.Drawing;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
  /// <summary>
  /// Represents a barcode writer object, which is capable of creating a barcode
  /// and rendering it into a Bitmap.
  /// </summary>
  public interface IBarcodeWriter
  {
    /// <summary>
    /// Gets or sets the writer used to encode the barcode.
    /// </summary>
    Writer Encoder { get; set; }

    /// <summary>
    /// Gets or sets the format to generate.
    /// </summary>
    BarcodeFormat Format { get; set; }

    /// <summary>
    /// Gets or sets the options.
    /// </summary>
    EncodingOptions Options { get; set; }

    /// <summary>
    /// Encodes the specified contents.
    /// </summary>
    /// <param name="contents">The contents.</param>
    /// <returns></returns>
    BitMatrix Encode(string contents);

    /// <summary>
    /// Writes the specified contents.
    /// </summary>
    /// <param name="contents">The contents.</param>
    /// <returns></returns>
    Bitmap Write(string contents);

    /// <summary>
    /// Writes the specified matrix.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <returns></returns>
    Bitmap Write(BitMatrix matrix);
  }

  /// <summary>
  /// Encodes to a BitMatrix only. Rendering to an image is left to the other writer interfaces.
  /// </summary>
  public interface IBarcodeWriterGeneric
  {
    BarcodeFormat Format { get; set; }

    EncodingOptions Options { get; set; }

    Writer Encoder { get; set; }

    BitMatrix Encode(string contents);
  }

  /// <summary>
  /// Same inputs as IBarcodeWriter, but the output is an SVG image instead of a Bitmap.
  /// </summary>
  public interface IBarcodeWriterSvg
  {
    ZXing.Rendering.SvgRenderer.SvgImage Write(string contents);

    ZXing.Rendering.SvgRenderer.SvgImage Write(BitMatrix matrix);
  }

  /// <summary>
  /// Same inputs, but the output is raw pixel data rather than a Bitmap.
  /// </summary>
  public interface IBarcodeWriterPixelData
  {
    ZXing.Rendering.PixelData Write(string contents);

    ZXing.Rendering.PixelData Write(BitMatrix matrix);
  }

  /// <summary>
  /// out makes TOutput covariant, so a writer of a derived output type can be used where a base
  /// output type is expected.
  /// </summary>
  public interface IBarcodeWriter<out TOutput>
  {
    TOutput Write(string contents);

    TOutput Write(BitMatrix matrix);
  }
}
