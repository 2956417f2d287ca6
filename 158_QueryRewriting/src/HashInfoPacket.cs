/*
 * Holds a public-key algorithm, a hash algorithm and hash bytes, each returned by a getter that
 * calls k() first, and ToString reads only through those getters. There are no setters, so values
 * come from Decode.
 */
namespace QueryRewriting{
internal sealed class HashInfoPacket:PacketBase
{
  private int publicKeyAlgorithm=0;
  private int hashAlgorithm=0;
  private TextBuffer hashData = new TextBuffer();
  public HashInfoPacket()
  {
    h(31,false);
    publicKeyAlgorithm=0;
    hashAlgorithm=0;
  }
  public int GetPublicKeyAlgorithm()
  {
    k();return publicKeyAlgorithm;
  }
  public int GetHashAlgorithm()
  {
    k();return hashAlgorithm;
  }
  public byte[] GetHash(){k();return hashData.M();}
  public int GetHashLength(){k();return hashData.q();}
  /// <summary>
  /// Encode passes the two algorithms, each with 1, then the hash bytes. Decode assigns the same
  /// fields in the same order, so both sides must change together.
  /// </summary>
  protected internal override void Encode(TextBuffer buffer)
  {
    PacketBase.v(buffer,publicKeyAlgorithm,1);
    PacketBase.v(buffer,hashAlgorithm,1);
    buffer.F(hashData.M(),hashData.q());
  }
  protected internal override void Decode()
  {
    publicKeyAlgorithm=F(1);
    hashAlgorithm=F(1);
    hashData.v();
    s(hashData,-1);
  }
  public override string ToString()
  {
    base.ToString();
    M.B("\r\n\t\t\tPublic-key Algorithm: ");
    M.B(CryptoUtil.NG(GetPublicKeyAlgorithm()));
    M.B("\r\n\t\t\tHash Algorithm: ");
    M.B(CryptoUtil.NV(GetHashAlgorithm()));
    M.B("\r\n\t\t\tHash: ");CryptoUtil.iS(GetHash(),GetHashLength(),M);
    return M.L();
  }
}

}
