/*
 * The packet with a short header: one flag byte, a connection ID, then a protected payload with no
 * length field. WriteTo ORs in the key-phase bit from ctx.Y(), calls ctx.xO() and protects the
 * frames with ctx.W(). ReadFrom reads the flags and an 8-byte connection ID, calls ctx.xO() and
 * unmasks the header with ctx.i(). It then picks which context decrypts the payload from the
 * key-phase bit and ctx's state before calling DecryptPayload.
 */
namespace QueryRewriting
{
  using System;
  using System.Text;

  /// <summary>
  /// This class represents a short header packet with 1RTT keys
  /// </summary>
  internal sealed class ShortHeaderPacket : Packet
  {
    /// <summary>
    /// ReadFrom always reads 8 bytes into this, whatever length was set with SetConnectionId.
    /// </summary>
    protected internal byte[] ConnectionId = EmptyArrays.edg;

    /// <summary>
    /// Constructor
    /// </summary>
    public ShortHeaderPacket()
    {
      // Only bit 0x40 is set, so IsLongHeader is false.
      this.HeaderFlags = 0x40; // 01000000
    }

    /// <summary>
    /// Returns the code identifying the type of this packet
    /// </summary>
    /// <returns></returns>
    public override int GetPacketTypeCode()
    {
      return 2;
    }

    /// <summary>
    /// Sets the destination connection ID to the given value
    /// </summary>
    /// <param name="dcid"></param>
    public void SetConnectionId(byte[] dcid)
    {
      this.ConnectionId = dcid;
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
      // ctx.Y() lands in bit 0x04, the bit ReadFrom compares. Because it is ORed, a bit set by an
      // earlier WriteTo on the same object stays set.
      this.HeaderFlags |= (ctx.Y() << 2); // update key phase if required
      ((FrameBuffer)eBitConverter).t(this.HeaderFlags);
      eBitConverter.E(this.ConnectionId);
      try
      {
        ctx.xO();
      }
      catch (System.Exception e)
      {
        throw new As4Exception("Failed to compute app keys: " + As4Exception.t(e));
      }
      this.WriteProtectedPayload(eBitConverter, pos, ctx.W());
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

      this.HeaderFlags = eBitConverter.D() & 0xff;
      // Fixed at 8 bytes because this header has no connection-ID length field.
      this.ConnectionId = eBitConverter.qO(8);
      try
      {
        ctx.xO();
      }
      catch (System.Exception e)
      {
        throw new As4Exception("Failed to compute app keys: " + As4Exception.t(e));
      }

      // Header protection is removed with this context before the key-phase bit is read. useCtx
      // may be replaced below.
      CryptoContext useCtx = ctx.i();
      // Taken before the packet number is read, so payloadLen includes the packet-number bytes, as
      // DecryptPayload subtracts them.
      int payloadLen = eBitConverter.h();
      try
      {
        this.ReadPacketNumber(eBitConverter, pos, useCtx);

        // Check whether key update was initiated by the peer which is
        // identified by differing packet number values and mismatching 
        // key phase bits
        if (ctx.v())
        {
          // When ctx.v() is true, a value of ArrayCopier.r() at or past ctx.xj() leads to
          // ctx.xU(). Otherwise, packets numbered below ctx.G() use ctx.z() and the others keep
          // useCtx.
          if (ArrayCopier.r() >= ctx.xj())
          {
            // Consider peer initiated Key Update
            ctx.xU();
          }
          else
          {
            // With ctx.G() at 40, packet 35 decrypts with ctx.z() and packet 45 with useCtx.
            useCtx = (this.PacketNumber < ctx.G() ? ctx.z() : useCtx);
          }
        }
        else if (((this.HeaderFlags & 0x04) >> 2) != ctx.Y())
        {
          // A new set of keys was used and the same
          // is to be used from now onwards
          ctx.xB();
          // A key-phase bit that differs from ctx.Y() triggers ctx.xB. The packet number and the
          // new bit then go to ctx.t, and useCtx is fetched again so this packet already decrypts
          // with the new context.
          ctx.t(this.PacketNumber, (this.HeaderFlags & 0x04) >> 2);
          useCtx = ctx.i();
        }
        // Depends on the flags and number already unmasked by ReadPacketNumber above.
        this.DecryptPayload(eBitConverter, pos, payloadLen, useCtx);
      }
      catch (System.Exception e)
      {
        throw new As4Exception(e);
      }

      this.EncodedLength = eBitConverter.G() - pos;
    }

    /// <summary>
    /// Returns a string representation of this object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("[APP        ] ");
      builder.Append("PkNum(" + this.PacketNumber + ") ");
      // Bit 0x04 shifted down gives 0 or 1.
      builder.Append("KeyPhaseBit(" + ((this.HeaderFlags & 0x04) >> 2) + ")");
      this.AppendFrameDescriptions(builder);

      string s = builder.ToString();
      return s;
    }
  } // end of class ShortHeaderPacket

}
