/*
 * Holds a single sequence number. The constructor sets e to 0x19, and ReadPayload obtains the
 * number from u. WritePayload passes 0x19 to t and then the number to N, and ToString prints it.
 */
namespace QueryRewriting
{
  using static HexFormatter;

  /// <summary>
  /// Retire Connection ID Frame
  /// </summary>
  internal sealed class RetireConnectionIdFrame : Frame
  {
    public long SequenceNumber; // Sequence No.

    /// <summary>
    /// Constructor
    /// </summary>
    public RetireConnectionIdFrame()
    {
      this.e = 0x19;
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      this.SequenceNumber = br.u();
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x19);
      endianBitConverter.N(this.SequenceNumber);
    }

    /// <summary>
    /// Returns string representation of the frame
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // The value shown under the PkNum label is SequenceNumber.
      return "RETIRE_CONN_ID: (PkNum: " + this.SequenceNumber + ")";
    }
  } // end of class RetireConnectionIdFrame

}
