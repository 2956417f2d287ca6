/*
 * A frame with no fields: the constructor sets e to 0x1e, WritePayload passes only that same value
 * to t, and ToString returns a fixed label. No ReadPayload override is defined here.
 */
namespace QueryRewriting
{
  /// <summary>
  /// Handshake Done
  /// </summary>
  internal sealed class HandshakeDoneFrame : Frame
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    public HandshakeDoneFrame()
    {
      this.e = 0x1e;
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x1e);
    }

    /// <summary>
    /// Returns a string representation of the object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "HANDSHAKE_DONE: ";
    }
  }

}
