/*
 * Packet whose ToString adds, after the base output, ", " and the CryptoUtil.NH text for each body
 * byte in order.
 */
namespace QueryRewriting{
internal sealed class AlgorithmListPacket:TypedValuePacket
{
  public AlgorithmListPacket()
  {
    InitializeWithFlag(22, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] buffer = GetBytes();
    for (int i = 0; i < GetBytesLength(); i++)
    {
      M.B(", ");
      M.B(CryptoUtil.NH(buffer[i]));
    }
    return M.L();
  }
}

}
