/*
 * Carries 8 bytes of response data. The constructor sets e to 0x1b, and ReadPayload takes exactly
 * 8 bytes with no length before them. WritePayload passes 0x1b to t and then the bytes, and
 * ToString shows them in hex.
 */
namespace QueryRewriting
{
  using static HexFormatter;

  /// <summary>
  /// Path Response Frame
  /// </summary>
  internal sealed class PathResponseFrame : Frame
  {
    public byte[] ResponseData; // Data

    /// <summary>
    /// Constructor
    /// </summary>
    public PathResponseFrame()
    {
      this.e = 0x1b;
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      // The same fixed 8-byte size PathChallengeFrame reads, with no length field.
      this.ResponseData = br.qO(8);
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x1b);
      // Written as is with no length, so ResponseData must hold 8 bytes to read back unchanged.
      endianBitConverter.E(this.ResponseData);
    }

    /// <summary>
    /// Returns string representation of the frame
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "PATH_RESPONSE: (Data: " + HexFormatter.h(this.ResponseData) + ")";
    }
  } // end of class PathResponseFrame

}
