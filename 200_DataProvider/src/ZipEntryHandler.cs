namespace DataProvider
{
  internal sealed class ZipEntryHandler : ArchiveComponentCore, IArchiveSink
  {
    public ZipEntryHandler(object owner, object parent) : base(parent)
    {
      bool flag = owner is ArchiveFile3;
      if ((flag))
      {
        this.Q = (ArchiveFile3) owner;
      }
    }

    public void ForwardBlock(byte[] data, int offset, int length)
    {
      byte[] slice = data;
      if (offset != 0)
      {
        slice = new byte[length];
        System.Array.Copy(data, offset, slice, 0, length);
      }
      this.x(slice, length, this.jid, this.O);
    }

    public void SetName(string value)
    {
      bool flag = this.u == 2;
      if ((flag))
      {
        this.o(125, "Component is busy.");
      }
      this.entryName = this.B(value);
    }

    protected internal override string ResolveProperty(ConfigEntry entry)
    {
      string result;
      bool flag = entry.KeyIs("writetoprogressevent");
      if ((flag))
      {
        flag = entry.IsBareKey();
        if ((flag))
        {
          result = string.Concat(this.bq());
          return result;
        }
        this.m(entry.GetBoolean());
        result = "";
        return result;
      }
      flag = entry.KeyIs("FileComment");
      if ((flag))
      {
        flag = entry.IsBareKey();
        if ((flag))
        {
          result = this.comment;
          return result;
        }
        this.comment = entry.GetRawValue();
        result = "";
      }
      else
      {
        result = base.ResolveProperty(entry);
      }
      return result;
    }

    protected internal override void OnFinished()
    {
    }

    private StreamWrapper output = null;

    private string comment = "";

    private string entryName = "";

    private byte[] key = ByteConstants.DefaultKey;
  }
}
