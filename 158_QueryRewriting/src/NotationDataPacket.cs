/*
 * Holds a flags value, a name and a value string. The setters call Y() only when z reports that
 * the new input differs from what is stored. Encode lays out the flags, both lengths, then the
 * name and value bytes, and Decode reads the same layout.
 */
namespace QueryRewriting{
internal sealed class NotationDataPacket:PacketBase
{
  private int flags=0;
  private TextBuffer nameData = new TextBuffer();
  private TextBuffer valueData = new TextBuffer();
  public NotationDataPacket()
  {
    h(20,false);
    flags = 0;
  }
  public int GetFlags()
  {
    k();return flags;
  }
  public void SetFlags(int flags)
  {
    if (this.flags != flags)
    {
      this.flags = flags;
      Y();
    }
  }
  public string GetName()
  {
    k();return nameData.L();
  }
  public void SetName(string value)
  {
    if(!nameData.z(value))
    {
      nameData.k(value);
      Y();
    }
  }
  public string GetValue()
  {
    k();return valueData.L();
  }
  public void SetValue(string value)
  {
    if(!valueData.z(value))
    {
      valueData.k(value);
      Y();
    }
  }
  /// <summary>
  /// The lengths come from the buffers that PacketBase.u filled, not from the strings. The flags
  /// are passed with 4 and each length with 2.
  /// </summary>
  protected internal override void Encode(TextBuffer buffer)
  {
    TextBuffer buf_data_name = new TextBuffer();
    TextBuffer buf_data_value = new TextBuffer();
    PacketBase.u(buf_data_name,nameData.L());
    PacketBase.u(buf_data_value,valueData.L());
    PacketBase.v(buffer,flags,4);
    PacketBase.v(buffer,buf_data_name.q(),2);
    PacketBase.v(buffer,buf_data_value.q(),2);
    buffer.F(buf_data_name.M(),buf_data_name.q());
    buffer.F(buf_data_value.M(),buf_data_value.q());
  }
  /// <summary>
  /// Both lengths must be read before either string, since the layout puts both counts ahead of the
  /// name bytes.
  /// </summary>
  protected internal override void Decode()
  {
    flags=F(4);
    int buf_name_len=F(2);
    int buf_value_len=F(2);
    nameData.v();
    C(nameData,buf_name_len);
    valueData.v();
    C(valueData,buf_value_len);
  }
  public override string ToString()
  {
    base.ToString();
    M.B("\r\n\t\t\tFlags: ");
    M.F(GetFlags());
    M.B("\r\n\t\t\tName: ");
    M.B(GetName());
    M.B("\r\n\t\t\tValue: ");
    M.B(GetValue());
    return M.L();
  }
}

}
