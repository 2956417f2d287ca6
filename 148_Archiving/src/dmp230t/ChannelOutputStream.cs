/*
 * Adapts the channel to the stream base type: single bytes and byte ranges go to the channel's w
 * with a false flag, and tNQ ends with a zero-length w flagged true.
 */
namespace dmp230t {

internal sealed class ChannelOutputStream : QRp {
  private sxc channel;
  
  private bool closeChannel = false;

  public ChannelOutputStream(sxc channel, bool closeChannel) {
    this.channel = channel; 
    this.closeChannel = closeChannel;
  }

  public override void bX(int value) {
    ChannelOutputStream stream = this; 
    // The cast keeps the low eight bits, so 0x1FF is written as 0xFF.
    byte[] buffer = new byte[1] { (byte)value };
    stream.kN(buffer, 0, 1);
  }
  
  
  public override void kN(byte[] buffer, int offset, int count) {
	  channel.w(buffer, offset, count, false);
  }

  public override void tNQ() {
    try {
		channel.w(NKR.h, 0, 0, true);
    }
    catch(System.Exception     exception) {
      throw new sQE(exception);
    }
    finally {
      // Runs even when the final write fails and is rethrown as sQE.
      if(this.closeChannel) {
		channel.Gq();
      }
    }
  }
}
}
