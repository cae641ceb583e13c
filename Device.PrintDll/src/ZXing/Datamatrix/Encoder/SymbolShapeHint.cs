namespace ZXing.Datamatrix.Encoder
{
  /// <summary>
  /// Enumeration for datamatrix symbol shape hint
  /// </summary>
  public enum SymbolShapeHint
  {
    ///<summary>Uses no symbol shape hint</summary>
    FORCE_NONE,

    ///<summary>Makes the encoder choose square symbols</summary>
    FORCE_SQUARE,

    ///<summary>Makes the encoder choose rectangle symbols</summary>
    FORCE_RECTANGLE
  }
}
