/*
 * Holds a code and a reason string, and both setters call Y() only when the value changes. Encode
 * writes no length before the reason, so Decode reads the code with F(1) and then passes -1 to C,
 * where NotationDataPacket passes stored lengths.
 */
namespace QueryRewriting{
internal sealed class RevocationReasonPacket:PacketBase
{
  private int code=0;
  private TextBuffer reason = new TextBuffer();
  public RevocationReasonPacket()
  {
    h(29,false);
    code=0;
  }
  public int GetCode()
  {
    k();return code;
  }
  public void SetCode(int value)
  {
    if(code!=value)
    {
      code=value;
      Y();
    }
  }
  public string GetReason()
  {
    k();return reason.L();
  }
  public void SetReason(string value)
  {
    if(!reason.z(value))
    {
      reason.k(value);
      Y();
    }
  }
  protected internal override void Encode(TextBuffer buffer)
  {
    PacketBase.v(buffer,code,1);
    PacketBase.u(buffer,reason.L());
  }
  protected internal override void Decode()
  {
    code=F(1);
    reason.v();
    C(reason,-1);
  }
  public override string ToString()
  {
    base.ToString();
    M.B("\r\n\t\t\tCode: ");
    M.N(GetCode());
    M.B("\r\n\t\t\tReason: ");
    M.B(GetReason());
    return M.L();
  }
}

}
