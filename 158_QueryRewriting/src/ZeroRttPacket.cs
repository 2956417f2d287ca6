/*
 * A long-header packet with a length-prefixed protected payload. WriteTo writes the long header
 * and the protected frames using ctx.x(), and ReadFrom reads the header and decrypts with ctx.F().
 * EncodedLength is the span from the packet start in both directions.
 */
namespace QueryRewriting
{
  using System.Text;

  /// <summary>
  /// 0-RTT Packet class
  /// </summary>
  internal sealed class ZeroRttPacket : LongHeaderPacket
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="version"></param>
    public ZeroRttPacket(long version)
    {
      // Version 0x6B3343CF uses 0xe0 and others 0xd0, the mapping ParsePacket uses for this class.
      this.HeaderFlags = (version == 0x6B3343CF ? 0xe0 : 0xd0);
      // Stores the version through LongHeaderPacket.SetPacketNumber, leaving PacketNumber at 0
      // until a read decodes it.
      this.SetPacketNumber(version);
    }

    /// <summary>
    /// Returns 2, the same code as ShortHeaderPacket, so this code alone does not tell the two
    /// apart.
    /// </summary>
    public override int GetPacketTypeCode()
    {
      return 2;
    }

    /// <summary>
    /// Writes the packet contained in this object to the given output stream
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void WriteTo(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      int pos = eBitConverter.G();
      this.WriteLongHeader(eBitConverter);
      // The header bytes from pos, written just above, feed the protection step.
      this.WriteProtectedPacket(eBitConverter, pos, ctx.x());
      this.EncodedLength = eBitConverter.G() - pos;
    }

    /// <summary>
    /// Reads and populates this object with data from the buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void ReadFrom(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      int pos = eBitConverter.G();
      this.ReadLongHeader(eBitConverter);
      this.ReadProtectedPayload(eBitConverter, pos, ctx.F());
      this.EncodedLength = eBitConverter.G() - pos;
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[0-RTT      ] ");
      this.AppendHeaderDescription(builder);
      builder.Append(", PkNum(" + this.PacketNumber + ")");
      this.AppendFrameDescriptions(builder);

      string s = builder.ToString();
      return s;
    }
  } // end of class ZeroRttPacket

}
