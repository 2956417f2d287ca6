/*
 * Base for packets with a long header. It holds the version and both connection IDs, reads and
 * writes them in a fixed order (flags, version, destination ID length and bytes, source ID length
 * and bytes), and formats them for logs. Subclasses call ReadLongHeader or WriteLongHeader first
 * and then handle the rest of their packet. Two accessors hide Packet's methods with new, so which
 * member runs depends on the static type of the reference.
 */
namespace QueryRewriting
{
  using System;
  using System.Text;
  using static HexFormatter;
  using static ArrayCopier;

  /// <summary>
  /// This class is a base class for public (unencrypted) packet payloads
  /// for initial and retry packets
  /// </summary>
  internal class LongHeaderPacket : Packet
  {
    /// <summary>The version number in the packet header</summary>
    protected internal long Version = 0L; // No version set initially

    /// <summary>Establishes identity of proceeding encrypted packets</summary>
    protected internal byte[] DestinationConnectionId = EmptyArrays.edg; // Empty connection ID

    /// <summary>Establishes identity of response packets</summary>
    protected internal byte[] SourceConnectionId = EmptyArrays.edg; // Empty connection ID

    /// <summary>The source connection Id</summary>
    public new byte[] GetPacketNumber()
    {
      // Returns SourceConnectionId. Since this hides Packet.GetPacketNumber with new, a call
      // through a Packet-typed reference still returns PacketNumber.
      return this.SourceConnectionId;
    }

    /// <summary>The destination connection Id</summary>
    public byte[] GetDestinationConnectionId()
    {
      return this.DestinationConnectionId;
    }

    /// <summary>
    /// Sets the version of this packet to the given value
    /// </summary>
    /// <param name="version"></param>
    public new void SetPacketNumber(long version)
    {
      // Stores into Version. Every subclass constructor calls this, while a call through a
      // Packet-typed reference reaches Packet.SetPacketNumber and sets PacketNumber instead.
      this.Version = version;
    }

    /// <summary>
    /// Sets the source connection Id to the given value
    /// </summary>
    /// <param name="scid"></param>
    public void SetSourceConnectionId(byte[] scid)
    {
      this.SourceConnectionId = scid;
    }

    /// <summary>
    /// Sets the destination connection Id to the given value
    /// </summary>
    /// <param name="dcid"></param>
    public void SetDestinationConnectionId(byte[] dcid)
    {
      this.DestinationConnectionId = dcid;
    }

    /// <summary>
    /// Parses and populates this object with data from the buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void ReadLongHeader(PacketBuffer eBitConverter)
    {
      // The 0xff mask keeps the flags in 0..255, and the ID lengths below are masked the same way.
      this.HeaderFlags = eBitConverter.D() & 0xff;
      // The 0xffffffff mask keeps Version in the unsigned 32-bit range, so a version with the top
      // bit set stays positive.
      this.Version = eBitConverter.s() & 0xffffffff;
      int dcidLength = eBitConverter.D() & 0xff;
      // A zero length takes the shared empty array instead of calling qO.
      if (dcidLength == 0)
      {
        this.DestinationConnectionId = EmptyArrays.edg;
      }
      else
      {
        this.DestinationConnectionId = eBitConverter.qO(dcidLength);
      }
      // dcidLength is reused here for the source ID length.
      dcidLength = eBitConverter.D() & 0xff;
      if (dcidLength == 0)
      {
        this.SourceConnectionId = EmptyArrays.edg;
      }
      else
      {
        this.SourceConnectionId = eBitConverter.qO(dcidLength);
      }
    }

    /// <summary>
    /// Writes the packet header to the buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void WriteLongHeader(PacketBuffer eBitConverter)
    {
      ((FrameBuffer)eBitConverter).t(this.HeaderFlags);
      eBitConverter.qb(this.Version);
      ((FrameBuffer)eBitConverter).t(this.DestinationConnectionId.Length);
      // Fields go out in exactly the order ReadLongHeader reads them, each ID preceded by its
      // length, so a written header parses back to the same values.
      eBitConverter.E(this.DestinationConnectionId);
      ((FrameBuffer)eBitConverter).t(this.SourceConnectionId.Length);
      eBitConverter.E(this.SourceConnectionId);
    }

    /// <summary>
    /// Writes the public packet information to the log
    /// </summary>
    /// <param name="builder"></param>
    protected internal void AppendHeaderDescription(StringBuilder builder)
    {
      // The version goes through StringHelper.SL with 4, and both IDs through HexFormatter.h.
      builder.Append("Ver(0x" + StringHelper.SL(this.Version, 4) + "), Src(" + HexFormatter.h(this.SourceConnectionId) + "), Dest(" + HexFormatter.h(this.DestinationConnectionId) + ")");
    }
  } // end of class LongHeaderPacket

}
