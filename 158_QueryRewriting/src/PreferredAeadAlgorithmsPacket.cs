/*
 * ToString renders the whole body at once through CryptoUtil.iH with 34, the number also given to
 * InitializeWithFlag.
 */
namespace QueryRewriting{
internal sealed class PreferredAeadAlgorithmsPacket:TypedValuePacket
{
  public PreferredAeadAlgorithmsPacket()
  {
    InitializeWithFlag(34, 4, false);
    indentLevel=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] buffer=GetBytes();
    M.B("\r\n\t\t\tPreferred AEAD algorithms: ");
    M.B(CryptoUtil.iH(34,buffer));
    return M.L();
  }
}

}
