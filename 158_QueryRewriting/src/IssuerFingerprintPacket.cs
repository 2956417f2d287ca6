/*
 * Holds a version, 4 unless set or decoded, and issuer fingerprint bytes. Encode writes the
 * version's low byte, then the fingerprint, and Decode reads them back in that order.
 */
namespace QueryRewriting{
internal sealed class IssuerFingerprintPacket:TypedValuePacket
{
  private int version=4;
  private TextBuffer fingerprint = new TextBuffer();
  public IssuerFingerprintPacket()
  {
    InitializeWithFlag(33,4,false);
    version=4;
    indentLevel=3;
  }
  public int GetVersion()
  {
    ((PacketBase)this).k();return version;
  }
  /// <summary>
  /// Unlike KeyFingerprintPacket's setters, SetVersion and SetFingerprint store their value without
  /// calling Y().
  /// </summary>
  public void SetVersion(int version)
  {
    this.version=version;
  }
  public byte[] GetFingerprint(){((PacketBase)this).k();return fingerprint.M();}
  /// <summary>
  /// Returns the fingerprint's length, which ToString pairs with GetFingerprint.
  /// </summary>
  public int GetBool(){((PacketBase)this).k();return fingerprint.q();}
  public void SetFingerprint(byte[] value,int size)
  {
    fingerprint.k(value,size);
  }
  protected internal override void Encode(TextBuffer buffer)
  {
    buffer.D((char)(version&0xff));
    buffer.F(fingerprint.M(),fingerprint.q());
  }
  protected internal override void Decode()
  {
    version = ((PacketBase)this).F(1);
    fingerprint.v();
    s(fingerprint,-1);
  }
  public override string ToString()
  {
    base.ToString();
    base.M.B("\r\n\t\t\tVersion: ");
    base.M.N(GetVersion());
    base.M.B("\r\n\t\t\tIssuer Fingerprint: ");CryptoUtil.iS(GetFingerprint(),GetBool(),base.M);
    return base.M.L();
  }
}

}
