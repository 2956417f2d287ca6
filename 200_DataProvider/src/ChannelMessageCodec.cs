/*
 * Holds a static table mapping "request:field" keys to format strings, plus static helpers. The
 * table is filled once in the static constructor. Two helpers pass strings and byte arrays through
 * StringHelper calls, and a third builds a PacketBuffer that holds one byte after a fixed zero
 * prefix.
 */
namespace DataProvider {
  // Channel request formats and message encoding helpers
  internal sealed class ChannelMessageCodec : EnvironmentInfo {

    // Private variables
    private static System.Collections.Hashtable requestFormats;

    /// <summary>
    /// The runtime runs this once, before the class is first used, so the table is complete before
    /// any static member of the class is used.
    /// </summary>
    static ChannelMessageCodec ()
    {
      ChannelMessageCodec.requestFormats = new System.Collections.Hashtable();

      // Within each request, every key's format repeats the previous key's format and adds one
      // letter. A key's format therefore lists all fields up to and including that one:
      // terminalheightrows is the third pty-req key and has three entries, "%s,i,i".
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminaltype","%s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminalwidthcharacters","%s,i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminalheightrows","%s,i,i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminalwidthpixels","%s,i,i,i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminalheightpixels","%s,i,i,i,i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"pty-req:terminalmodes","%s,i,i,i,i,s");
      // The x11-req, env and exit-signal keys follow the same growing pattern. Requests with a
      // single key, such as exec or subsystem, have one letter after the percent sign.
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"x11-req:singleconnection","%f");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"x11-req:x11authprotocol","%f,s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"x11-req:x11authcookie","%f,s,s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"x11-req:x11screennumber","%f,s,s,i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"env:variablename","%s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"env:variablevalue","%s,s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exec:command","%s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exit-status:status","%i");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exit-signal:signalName","%s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exit-signal:coreDumped","%s,f");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exit-signal:errorMessage","%s,f,s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"exit-signal:language","%s,f,s,s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"subsystem:subsystem","%s");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"xon-xoff:clientcando","%f");
      SystemUtils.SyncSet(ChannelMessageCodec.requestFormats,"signal:signalname","%s");
    }

    public static string DecodeUtf8 (byte[] a)
    {
      // The bytes go through StringHelper.q with 8 and then StringHelper.rG; the string that comes
      // back is returned unchanged.
      string c = StringHelper.rG(StringHelper.q(8,a));
      return c;
    }

    public static byte[] EncodeUtf8 (string a)
    {
      byte[] c = StringHelper.T(8,StringHelper.wr(a));
      return c;
    }

    /// <summary>
    /// Every buffer returned here starts with a zero from WriteInt32 and then a zero from
    /// WriteByteValue, and only then the given byte.
    /// </summary>
    public static PacketBuffer CreateByteMessage (byte a)
    {
      PacketBuffer c = new PacketBuffer();
      c.WriteInt32(0);
      c.WriteByteValue(0);
      c.WriteByte(a);
      PacketBuffer d = c;
      return d;
    }
  }
}
