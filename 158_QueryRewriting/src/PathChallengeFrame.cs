/*
 * Carries 8 bytes of challenge data. The constructor sets e to 0x1a, and ReadPayload takes exactly
 * 8 bytes with no length before them. WritePayload passes 0x1a to t and then the bytes, and
 * ToString shows them in hex.
 */
namespace QueryRewriting
{
  using static HexFormatter;

  /// <summary>
  /// Path Challenge Frame
  /// </summary>
  internal sealed class PathChallengeFrame : Frame
  {
    public byte[] ChallengeData; // Data

    /// <summary>
    /// Constructor
    /// </summary>
    public PathChallengeFrame()
    {
      this.e = 0x1a;
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      this.ChallengeData = br.qO(0x8);
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x1a);
      // ChallengeData goes out without a length, so it must hold exactly 8 bytes for ReadPayload
      // to take back the same data.
      endianBitConverter.E(this.ChallengeData);
    }

    /// <summary>
    /// Returns string representation of the frame
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "PATH_CHALLENGE: (Data: " + HexFormatter.h(this.ChallengeData) + ")";
    }
  } // end of class PathChallengeFrame

}
