/*
 * A long-header packet that adds a token between the connection IDs and the protected payload. The
 * constructor picks the flag bits by version. WriteTo writes the header, the token and the
 * protected frames using ctx.N(). ReadFrom reads the header, a length-checked token and the
 * protected payload using ctx.q(). SetToken can replace the token before writing.
 */
namespace QueryRewriting
{
  using System.Text;

  /// <summary>
  /// Initial Packet class
  /// </summary>
  internal sealed class InitialPacket : LongHeaderPacket
  {
    /// <summary>
    /// Default until SetToken or ReadFrom replaces it. ToString formats whatever is held.
    /// </summary>
    private byte[] token = EmptyArrays.edg; // Empty token

    /// <summary>
    /// Sets the token of this packet
    /// </summary>
    /// <param name="token"></param>
    public void SetToken(byte[] token)
    {
      // The array is kept by reference, so later changes by the caller show up in what WriteTo
      // writes.
      this.token = token;
    }

    /// <summary>
    /// Default Constructor
    /// </summary>
    /// <param name="version"></param>
    public InitialPacket(long version)
    {
      // Version 0x6B3343CF uses 0xd0 and others 0xc0, matching ParsePacket.
      this.HeaderFlags = (version == 0x6B3343CF ? 0xd0 : 0xc0);
      this.SetPacketNumber(version);
    }

    /// <summary>
    /// Returns the code identifying the type of this packet
    /// </summary>
    /// <returns></returns>
    public override int GetPacketTypeCode()
    {
      return 0;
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
      // The token sits after the connection IDs and before the length field, where ReadFrom
      // expects it.
      eBitConverter.Y(token);
      this.WriteProtectedPacket(eBitConverter, pos, ctx.N());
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

      long tokenLength = eBitConverter.u();
      // The bound against h() comes before the int cast, so a negative or oversized length from
      // the wire never reaches qO. For example, 300 with h() at 120 throws As4Exception.
      if (tokenLength < 0 || tokenLength > eBitConverter.h())
      {
        throw new As4Exception("Invalid token length: " + tokenLength);
      }
      token = eBitConverter.qO((int)tokenLength);

      // Because pos is still the packet start, the token bytes are part of the header span that
      // ReadAndDecryptPayload passes to the decryption, and they count toward EncodedLength.
      this.ReadProtectedPayload(eBitConverter, pos, ctx.q());
      this.EncodedLength = eBitConverter.G() - pos;
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[INITIAL    ] ");
      this.AppendHeaderDescription(builder);
      builder.Append(", Token(" + HexFormatter.h(this.token) + ")");
      builder.Append(", PkNum(" + this.PacketNumber + ")");
      this.AppendFrameDescriptions(builder);

      string s = builder.ToString();
      return s;
    }
  } // end of class InitialPacket

}
