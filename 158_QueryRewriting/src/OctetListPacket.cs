/*
 * Lists each body byte in ToString as ", " followed by its CryptoUtil.NK text.
 */
namespace QueryRewriting{
internal sealed class OctetListPacket:TypedValuePacket
{
  public OctetListPacket()
  {
    InitializeWithFlag(11, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] buffer=GetBytes();
    for(int i=0;i<GetBytesLength();i++)
    {
      M.B(", ");
      M.B(CryptoUtil.NK(buffer[i]));
    }
    return M.L();
  }
}

}
