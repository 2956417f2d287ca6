/*
 * ToString treats the body as pairs. An even length goes through CryptoUtil.iH with 39, while an
 * odd length, such as 5 bytes, is dumped as invalid data.
 */
namespace QueryRewriting{
internal sealed class PreferredAeadSuitesPacket:TypedValuePacket
{
  public PreferredAeadSuitesPacket()
  {
    InitializeWithFlag(39, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] buffer = GetBytes();
    int buffer_size = buffer.Length;
    if (buffer_size % 2 != 0)
    {
      M.B("\r\n\t\t\tInvalid data: ");
      CryptoUtil.iS(buffer, buffer_size, M);
    }
    else
    {
      M.B("\r\n\t\t\tPreferred AEAD cipher suites: ");
      M.B(CryptoUtil.iH(39, buffer));
    }
    return M.L();
  }
}

}
