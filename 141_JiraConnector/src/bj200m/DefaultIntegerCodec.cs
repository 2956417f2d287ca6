/*
 * Provides the codec that DefaultCodecBlock uses, forwarding writes to AXR.v and reads to AXR.Pk
 * with buffer, offset and count passed through.
 */
namespace bj200m{
#pragma warning disable 1591
internal sealed class DefaultIntegerCodec : IntegerByteCodec {
  #region Constructors
  public DefaultIntegerCodec() {
  }
  #endregion
  public override void WriteInteger(long value, byte[] buffer, int offset, int count){
    AXR.v(value, buffer, offset, count);
  }
  
  public override long ReadInteger(byte[] buffer, int offset, int count){
    long result = AXR.Pk(buffer, offset, count);
    return result;
  }
}
#pragma warning restore 1591
}
