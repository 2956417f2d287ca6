/*
 * A long-header packet whose body is a list of versions. ReadFrom reads the header and then one
 * value per four units of h(), each masked to unsigned 32 bits. WriteTo writes the header followed
 * by each version through qb. GetFlags returns the list and hides Packet.GetFlags.
 */
namespace QueryRewriting
{
  using System;
  using System.Text;
  using static ArrayCopier;

  /// <summary>
  /// Version Negotiation Packet class
  /// </summary>
  internal sealed class VersionNegotiationPacket : LongHeaderPacket
  {
    /// <summary>
    /// Starts empty, so WriteTo emits only the header until ReadFrom fills the list.
    /// </summary>
    private long[] supportedVersions = new long[0]; // List of supported QUIC Versions

    /// <summary>
    /// Returns the list of supported QUIC Version in this packet
    /// </summary>
    /// <returns></returns>
    public new long[] GetFlags()
    {
      // The array itself is returned, so changes by the caller alter what WriteTo writes.
      return this.supportedVersions; // List of supportd QUIC Versions
    }

    /// <summary>
    /// Writes the packet contained in this object to the given output stream
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public override void WriteTo(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      this.WriteLongHeader(eBitConverter);
      for (int i = 0; i < this.supportedVersions.Length; i++)
      {
        eBitConverter.qb(this.supportedVersions[i]);
      }
      // EncodedLength is G() after writing, not measured from a start position.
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
      this.ReadLongHeader(eBitConverter);

      // Integer division drops a remainder: h() at 10 gives 2 versions.
      this.supportedVersions = new long[eBitConverter.h() / 4];
      for (int i = 0; i < this.supportedVersions.Length; i++)
      {
        // The mask keeps versions with the top bit set positive.
        this.supportedVersions[i] = eBitConverter.s() & 0xffffffff;
      }
      this.EncodedLength = eBitConverter.G();
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[VERSION_NEG] ");
      this.AppendHeaderDescription(builder);
      builder.Append(", SupportedVers(");
      for (int i = 0; i < this.supportedVersions.Length; i++)
      {
        // Entries are separated by ", ", with none before the first.
        builder.Append((i > 0 ? ", " : "") + StringHelper.SL(this.supportedVersions[i], 4));
      }
      builder.Append(")");

      string s = builder.ToString();
      return s;
    }
  } // end of class VersionNegotiationPacket

}
