/*
 * Carries a new connection ID along with its sequence number, retire-prior-to value and a 16-byte
 * stateless reset token. ReadPayload reads the two numbers, an ID length masked to 0..255, the ID
 * and then exactly 16 token bytes. WritePayload emits the same fields in the same order after
 * passing 0x18 to t.
 */
namespace QueryRewriting
{
  using System.Security;
  using static HexFormatter;

  /// <summary>
  /// New Connection ID Frame
  /// </summary>
  internal sealed class NewConnectionIdFrame : Frame
  {
    public long SequenceNumber; // Sequence Number
    public long RetirePriorTo; // Retire Prior To
    public byte[] ConnectionId; // Connection ID
    public byte[] StatelessResetToken; // Stateless Reset Token

    /// <summary>
    /// Constructor
    /// </summary>
    public NewConnectionIdFrame()
    {
      base.e = 0x18;
    }

    /// <summary>
    /// Reads the frame
    /// </summary>
    /// <param name="br"></param>
    public override void ReadPayload(PacketBuffer br)
    {
      this.SequenceNumber = br.u();
      this.RetirePriorTo = br.u();
      // The 0xff mask limits the length to 0..255.
      int connIdLength = br.D() & 0xff;
      this.ConnectionId = br.qO(connIdLength);
      // The token has no length before it and is always taken as 16 bytes, so StatelessResetToken
      // must hold 16 bytes for WritePayload's output to read back the same way.
      this.StatelessResetToken = br.qO(16);
    }

    /// <summary>
    /// Writes the frame
    /// </summary>
    /// <param name="endianBitConverter"></param>
    public override void WritePayload(PacketBuffer endianBitConverter)
    {
      ((FrameBuffer)endianBitConverter).t(0x18);
      endianBitConverter.N(this.SequenceNumber);
      endianBitConverter.N(this.RetirePriorTo);
      ((FrameBuffer)endianBitConverter).t(this.ConnectionId.Length);
      endianBitConverter.E(this.ConnectionId);
      endianBitConverter.E(this.StatelessResetToken);
    }

    /// <summary>
    /// Returns string representation of the frame
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // StatelessResetToken is left out of the text.
      return "NEW_CONN_ID: (SeqNum: " + this.SequenceNumber + ", RetirePriorTo: " +
        this.RetirePriorTo + ", ConnId: " + HexFormatter.h(this.ConnectionId) + ")";
    }
  } // end of class NewConnectionIdFrame

}
