/*
 * Holds a version and a fingerprint; the constructor's flag goes straight to InitializeWithFlag.
 * Encode writes the version, then the fingerprint bytes, and Decode reads them in that same order.
 */
namespace QueryRewriting{
internal sealed class IntendedRecipientPacket:TypedValuePacket
{
  private int version=4;
  private TextBuffer fingerprint = new TextBuffer();
  public IntendedRecipientPacket(bool value)
  {
    InitializeWithFlag(35, 4, value);
    version=4;
    indentLevel=3;
  }
  public byte[] GetFingerprint(){((PacketBase)this).k();return fingerprint.M();}
  public int GetFingerprintLength(){((PacketBase)this).k();return fingerprint.q();}
  protected internal override void Encode(TextBuffer buffer)
  {
    // Only the low 8 bits of version are written, so 260 would come out as 4.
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
    base.M.N(version);
    base.M.B("\r\n\t\t\tIntended Recipient Fingerprint: ");CryptoUtil.iS(GetFingerprint(),GetFingerprintLength(),base.M);
    return base.M.L();
  }
}

}
