/*
 * Lists each body byte in ToString as CryptoUtil.NV text, the conversion HashInfoPacket also
 * applies to its hash algorithm.
 */
namespace QueryRewriting{
internal sealed class HashAlgorithmListPacket:TypedValuePacket
{
  public HashAlgorithmListPacket()
  {
    InitializeWithFlag(21, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] buffer = GetBytes();
    for (int i = 0; i < GetBytesLength(); i++)
    {
      M.B(", ");
      M.B(CryptoUtil.NV(buffer[i]));
    }
    return M.L();
  }
}

}
