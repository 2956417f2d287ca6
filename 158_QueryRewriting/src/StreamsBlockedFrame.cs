/*
 * Holds a stream limit. The constructor sets e to 0x16, and ReadPayload obtains MaximumStreams
 * from u. WritePayload passes 0x16 to t and then the value to N, and ToString prints it with a
 * Bidirectional flag.
 */
namespace QueryRewriting
{
  using static HexFormatter;

  /// <summary>
  /// Streams Blocked Frame
  /// </summary>
  internal sealed class StreamsBlockedFrame : Frame
  {
    public long MaximumStreams; // Max Streams Allowed

    /// <summary>
    /// Constructor
    /// </summary>
    public StreamsBlockedFrame()
    {
      this.e = 0x16;
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      this.MaximumStreams = br.u();
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x16);
      // No separate form is chosen here: WritePayload always uses 0x16.
      endianBitConverter.N(this.MaximumStreams);
    }

    /// <summary>
    /// Returns string representation of the frame
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Bidirectional shows e == 0x16, the value the constructor sets.
      return "STREAMS_BLOCKED: (MaxStreams: " + this.MaximumStreams +
        ", Bidirectional: " + (this.e == 0x16) + ")";
    }
  } // end of class StreamsBlockedFrame

}
