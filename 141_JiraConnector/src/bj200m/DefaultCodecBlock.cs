/*
 * Builds an Ane block that uses DefaultIntegerCodec; the data constructors hand their byte range
 * to x.
 */
namespace bj200m{
#pragma warning disable 1591
internal sealed class DefaultCodecBlock : Ane {
  #region Constructors
  internal DefaultCodecBlock() {
  }
  
  internal DefaultCodecBlock(byte[] data, int offset, int length) : this() {
    x(data, offset, length);
  }
  
  /// <summary>
  /// Spans the whole array, so a null data throws while reading data.Length.
  /// </summary>
  internal DefaultCodecBlock(byte[] data) : this(data, 0, data.Length) {
  }
  #endregion
  protected internal override IntegerByteCodec Ti(){
    // A new codec is created on every call, so callers never share one.
    IntegerByteCodec codec = new DefaultIntegerCodec();
    return codec;
  }
}
#pragma warning restore 1591
}
