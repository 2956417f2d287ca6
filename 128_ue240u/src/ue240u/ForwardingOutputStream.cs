/*
 * Adapts an output stream to channel: writes pass byte ranges to P with a false flag, and ZG sends
 * a zero-length P call with a true flag, wrapping failures in kFl, then optionally calls yt.
 */
using System;

namespace ue240u
{
  internal sealed class ForwardingOutputStream : oqr
  {
    private kHD channel;
    private bool releaseOnClose = false;
    public ForwardingOutputStream(kHD targetChannel, bool releaseChannelOnClose)
    {
      channel = targetChannel;
      releaseOnClose = releaseChannelOnClose;
    }
    public override void ik(int value)
    {
      // Only the low eight bits survive the cast, so 0x1FF is sent as 0xFF.
      byte[] buffer = new byte[1];
      buffer[0] = (byte) value;
      YQ(buffer, 0, 1);
    }
    public override void YQ(byte[] buffer, int offset, int count)
    {
      channel.P(buffer, offset, count, false);
    }
    public override void ZG()
    {
      try
      {
        try
        {
          channel.P(oCl.dyt, 0, 0, true);
        }
        catch (Exception ex)
        {
          throw new kFl(ex);
        }
      }
      finally
      {
        // Sits in finally, so yt still runs when the final P call throws.
        if (releaseOnClose)
        {
          channel.yt();
        }
      }
    }
  }
}
