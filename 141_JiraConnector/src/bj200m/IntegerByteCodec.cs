/*
 * Declares the two codec operations: write a long into count bytes of a buffer starting at offset,
 * and read one back.
 */
namespace bj200m{
#pragma warning disable 1591
internal abstract class IntegerByteCodec {
  #region Constructors
  protected IntegerByteCodec() {
  }
  #endregion

  #region Methods
  public abstract void WriteInteger(long value, byte[] buffer, int offset, int count);
  public abstract long ReadInteger(byte[] buffer, int offset, int count);
  #endregion
}
#pragma warning restore 1591
}
