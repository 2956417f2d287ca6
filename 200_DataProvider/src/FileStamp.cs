namespace DataProvider
{
  internal sealed class FileStamp
  {
    public string Title;

    public long StartTime;

    public long EndTime;

    public long Duration;

    public long Sequence;

    public byte[] stamp;

    public string Comment = "";

    public string Description = "";

    public bool IsEnabled = false;

    public bool IsHidden = false;

    public FileStamp()
    {
      this.stamp = new byte[8];
      byte[] mode = new byte[3];
      mode[0] = (byte) 54;
      mode[1] = (byte) 52;
      mode[2] = (byte) 52;
      this.SetStamp(mode);
    }

    internal void SetStamp(byte[] mode)
    {
      TarHeader.FillModeField(mode, this.stamp);
    }

    internal void NormalizeStamp()
    {
      bool flag = this.stamp[4] - 48 <= 0;
      if (!flag)
      {
        this.stamp[4] = (byte) (48 + (this.stamp[4] - 48 | 1));
      }
      flag = this.stamp[5] - 48 <= 0;
      if (!flag)
      {
        this.stamp[5] = (byte) (48 + (this.stamp[5] - 48 | 1));
      }
      flag = this.stamp[6] - 48 <= 0;
      if (!flag)
      {
        this.stamp[6] = (byte) (48 + (this.stamp[6] - 48 | 1));
      }
    }
  }
}
