/*
 * Holder for a name and a value string, with a copy constructor that skips copying for a null
 * source. Its setters store without any change marking, unlike NotationDataPacket.
 */
namespace QueryRewriting{
internal sealed class NotationEntry:AsnCodecBase
{
  private TextBuffer nameData = new TextBuffer();
  private TextBuffer valueData = new TextBuffer();
  public NotationEntry()
  {
  }
  public NotationEntry(NotationEntry source)
  {
    if(source!=null)
    {
      this.nameData.k(source.GetName());
      this.valueData.k(source.GetValue());
    }
  }
  public string GetName()
  { return (nameData.L());}
  public void SetName(string value)
  { nameData.k(value);}
  public string GetValue()
  { return (valueData.L());}
  public void SetValue(string value)
  { valueData.k(value);}
}

}
