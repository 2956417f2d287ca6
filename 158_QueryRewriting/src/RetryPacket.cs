/*
 * A long-header packet with no protected payload: after the header come a token and an integrity
 * tag. ReadFrom treats everything except the final 16 bytes as the token and keeps a copy of all
 * bytes before the tag, available through GetRetryHeader. It then takes the remaining bytes as the
 * tag. WriteTo writes header, token and tag back with no length fields.
 */
namespace QueryRewriting
{
  using System.Text;
  using static HexFormatter;

  /// <summary>
  /// Retry Packet class
  /// </summary>
  internal sealed class RetryPacket : LongHeaderPacket
  {
    private byte[] retryHeader = EmptyArrays.edg;
    private byte[] retryToken = EmptyArrays.edg;
    private byte[] integrityTag = EmptyArrays.edg;

    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="version"></param>
    public RetryPacket(long version)
    {
      // Version 0x6B3343CF uses 0xc0 and others 0xf0, matching ParsePacket.
      this.HeaderFlags = (version == 0x6B3343CF ? 0xc0 : 0xf0);
      this.SetPacketNumber(version);
    }

    /// <summary>
    /// Returns the packet bytes preceding the retry integrity tag
    /// </summary>
    /// <returns></returns>
    public byte[] GetRetryHeader()
    {
      return this.retryHeader;
    }

    /// <summary>
    /// Returns the retry token
    /// </summary>
    /// <returns></returns>
    public byte[] GetRetryToken()
    {
      return this.retryToken;
    }

    /// <summary>
    /// Returns the retry integrity tag
    /// </summary>
    /// <returns></returns>
    public new byte[] GetEncodedLength()
    {
      // Returns the tag bytes. A Packet-typed reference still reaches Packet.GetEncodedLength and
      // its integer.
      return this.integrityTag;
    }

    /// <summary>
    /// Writes the packet contained in this object to the given output stream
    /// </summary>
    /// <param name="eBitConverter">The buffer to which to write the packet header</param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void WriteTo(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      this.WriteLongHeader(eBitConverter);
      eBitConverter.E(this.retryToken);
      eBitConverter.E(this.integrityTag);
      // Unlike most other subclasses, EncodedLength is G() after writing, not the distance from a
      // start position.
      this.EncodedLength = eBitConverter.G();
    }

    /// <summary>
    /// Reads and populates this object with data from the buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void ReadFrom(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      int oldPos = eBitConverter.G();
      this.ReadLongHeader(eBitConverter);

      // No token length is read; everything but the last 16 bytes becomes the token. With h() at
      // 60, the token is 44 bytes.
      this.retryToken = eBitConverter.qO(eBitConverter.h() - 0x10);
      // Spans from the packet start through the token, so the 16 tag bytes are not included.
      this.retryHeader = eBitConverter.B(oldPos, eBitConverter.G() - oldPos);

      this.integrityTag = eBitConverter.W();
      this.EncodedLength = eBitConverter.G() - oldPos;
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[RETRY      ] ");
      this.AppendHeaderDescription(builder);
      builder.Append(", Token(" + HexFormatter.h(this.retryToken) + ")");

      string s = builder.ToString();
      return s;
    }
  } // end of class RetryPacket

}
