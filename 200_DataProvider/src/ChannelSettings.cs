namespace DataProvider {
  // Settings of a remote command channel
  internal sealed class ChannelSettings {

    // Public variables
    public bool IsEnabled = true;
    public long ByteCount = 0L;
    public StreamWrapper Stream = null;
    public string Name = "";
    public string Label = "";
    public string Description = "";
    public string Value = "";
    public bool Flag = false;
  }
}
