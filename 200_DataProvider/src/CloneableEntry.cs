namespace DataProvider
{
  internal sealed class CloneableEntry : TarHeader
  {
    public CloneableEntry()
    {
    }

    public override object Clone()
    {
      object o = this.MemberwiseClone();
      return o;
    }
  }
}
