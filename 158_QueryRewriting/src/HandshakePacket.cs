/*
 * A long-header packet that picks its flag bits by version and uses the contexts from
 * CryptoContext2 for protection. WriteTo lays down the long header and then the length-prefixed
 * protected frames using ctx.t(). ReadFrom parses the header, calls ctx.xt(), then reads and
 * decrypts the payload with ctx.B(). Both measure EncodedLength from the position where the packet
 * starts.
 */
namespace QueryRewriting
{
  using System;
  using System.Text;

  /// <summary>
  /// Handshake Packet class
  /// </summary>
  internal sealed class HandshakePacket : LongHeaderPacket
  {
    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="version"></param>
    public HandshakePacket(long version)
    {
      // Version 0x6B3343CF uses 0xf0 and every other version 0xe0, the same mapping ParsePacket
      // uses to choose this class.
      this.HeaderFlags = (version == 0x6B3343CF ? 0xf0 : 0xe0);
      // Resolves to LongHeaderPacket.SetPacketNumber, which stores the value in Version.
      // PacketNumber stays 0 until a read decodes it.
      this.SetPacketNumber(version);
    }

    /// <summary>
    /// Code 1. InitialPacket returns 0, and ShortHeaderPacket and ZeroRttPacket both return 2.
    /// </summary>
    public override int GetPacketTypeCode()
    {
      return 1;
    }

    /// <summary>
    /// Writes the packet contained in this object to the given output stream
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void WriteTo(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      // pos marks the packet start. It is handed to WriteProtectedPacket so the header bytes from
      // there feed the protection step, and it is used again for EncodedLength.
      int pos = eBitConverter.G();
      this.WriteLongHeader(eBitConverter);
      this.WriteProtectedPacket(eBitConverter, pos, ctx.t());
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
      try
      {
        // A failure in xt is rewrapped as As4Exception with As4Exception.t of the cause. The
        // header has already been read by then.
        ctx.xt();
      }
      catch (System.Exception e)
      {
        throw new As4Exception("Failed to compute handshake keys: " + As4Exception.t(e));
      }
      this.ReadProtectedPayload(eBitConverter, pos, ctx.B());
      this.EncodedLength = eBitConverter.G() - pos;
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[HANDSHAKE  ] ");
      this.AppendHeaderDescription(builder);
      builder.Append(", PkNum(" + this.PacketNumber + ")");
      this.AppendFrameDescriptions(builder);

      string s = builder.ToString();
      return s;
    }
  } // end of class HandshakePacket

}
