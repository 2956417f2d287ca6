/*
 * Holds a class code, a key algorithm and a fingerprint. Encode passes classCode and keyAlgorithm
 * to PacketBase.v with 1 each, then the fingerprint bytes. Decode assigns the same fields in that
 * order.
 */
namespace QueryRewriting{
internal sealed class KeyFingerprintPacket:PacketBase
{
  private int classCode=0;
  private int keyAlgorithm=0;
  private TextBuffer fingerprint = new TextBuffer();
  public KeyFingerprintPacket()
  {
    h(12,false);
    classCode=0;
    keyAlgorithm=0;
  }
  public int GetClassCode()
  {
    k();return classCode;
  }
  /// <summary>
  /// Y() runs only when the value differs, so setting the same class code twice calls it once.
  /// </summary>
  public void SetClassCode(int value)
  {
    if(classCode!=value)
    {
      classCode=value;
      Y();
    }
  }
  /// <summary>
  /// Passing true stores class 192 (128 with the sensitive bit 64) and false stores 128; no other
  /// class value comes out of this setter.
  /// </summary>
  public void SetPrivateKeyFlag(bool value)
  {
    SetClassCode((value?192:128));
  }
  public int GetKeyAlgorithm()
  {
    k();return keyAlgorithm;
  }
  public byte[] GetFingerprint(){k();return fingerprint.M();}
  public int GetFingerprintLength(){k();return fingerprint.q();}
  /// <summary>
  /// Unlike SetClassCode, this calls Y() even when the bytes are unchanged.
  /// </summary>
  public void SetFingerprint(byte[] value,int size)
  {
    fingerprint.k(value,size);
    Y();
  }
  protected internal override void Encode(TextBuffer buffer)
  {
    PacketBase.v(buffer,classCode,1);
    PacketBase.v(buffer,keyAlgorithm,1);
    buffer.F(fingerprint.M(),fingerprint.q());
  }
  /// <summary>
  /// The fingerprint is read with 20, where the other packets here pass -1. keyAlgorithm has no
  /// setter and changes only here.
  /// </summary>
  protected internal override void Decode()
  {
    classCode=F(1);
    keyAlgorithm=F(1);
    fingerprint.v();
    s(fingerprint,20);
  }
  public override string ToString()
  {
    base.ToString();
    base.M.B("\r\n\t\t\tClass: ");
    base.M.N(GetClassCode());
    base.M.B("\r\n\t\t\tPublic-key Algorithm: ");
    base.M.B(CryptoUtil.NG(GetKeyAlgorithm()));
    base.M.B("\r\n\t\t\tFingerprint: ");CryptoUtil.iS(GetFingerprint(),GetFingerprintLength(),base.M);
    return base.M.L();
  }
}

}
