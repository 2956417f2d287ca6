/*
 * Supplies an IntegerByteCodec that forwards each write and read unchanged to static AXR routines
 * and keeps no state of its own.
 */
namespace bj200m{
#pragma warning disable 1591
internal sealed class AlternateIntegerCodec : IntegerByteCodec {
  #region Constructors
  public AlternateIntegerCodec() {
  }
  #endregion
  public override void WriteInteger(long value, byte[] buffer, int offset, int count){
    AXR.W(value, buffer, offset, count);
  }
  
  public override long ReadInteger(byte[] buffer, int offset, int count){
    long result = AXR.PD(buffer, offset, count);
    return result;
  }
}
#pragma warning restore 1591
}
