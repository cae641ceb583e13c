using ZXing.Common;

namespace ZXing.Rendering
{
  /// <summary>
  /// Defines a renderer for BitMatrix objects
  /// used to convert a ZXing barcode to external images like Bitmaps and SVGs
  /// </summary>
  /// <typeparam name="TOutput">the output type</typeparam>
  public interface IBarcodeRenderer<out TOutput>
  {
    /// <summary>
    /// Renders the specified matrix of the specified format.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <param name="format">The format.</param>
    /// <param name="content">The content.</param>
    /// <returns></returns>
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content);

    /// <summary>
    /// Renders the specified matrix of the specified format.
    /// </summary>
    /// <param name="matrix">The matrix.</param>
    /// <param name="format">The format.</param>
    /// <param name="content">The content.</param>
    /// <param name="options">The options.</param>
    /// <returns></returns>
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options);
  }
}
