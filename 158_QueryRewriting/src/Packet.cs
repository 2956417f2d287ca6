/*
 * Base for all packets. It keeps the header flags, packet number, frame list and encoded length,
 * dispatches parsing by the first byte and the version, and implements the payload protection the
 * subclasses share. On read, a subclass reads its header, and then ReadProtectedPayload (or
 * ReadPacketNumber followed by DecryptPayload) removes header protection, expands the truncated
 * packet number, builds the nonce and decrypts into frames. On write, WriteProtectedPacket or
 * WriteProtectedPayload encodes the frames and writes the packet number at the smallest width. It
 * then protects the payload, with the header bytes as input, and masks the header last.
 * DecodePacketNumber changes HeaderFlags in place, so unmasking must happen exactly once per
 * packet object.
 */
namespace QueryRewriting
{
  using System;
  using System.Text;

/// <summary>
/// This class represents a QUIC packet. It specifies the packet header
/// and the packet payload
/// </summary>
  internal class Packet
  {
    /// <summary>The header flags</summary>
    protected internal int HeaderFlags = 0x80; // Initialize it to long header

    /// <summary>Package number</summary>
    protected internal long PacketNumber = 0L; // No packet num is available initially

    /// <summary>The packet payload</summary>
    protected internal AssertionList Frames = null;
    
    /// <summary>The offset at which this packet ends within the base packet</summary>
    protected internal int EncodedLength = -1;
    
    /// <summary>
    /// Returns the packet header flags
    /// </summary>
    /// <returns>The packet header flags</returns>
    public int GetFlags()
    {
      return this.HeaderFlags;
    }
    
    /// <summary>
    /// Returns the packet number of this packet
    /// </summary>
    /// <returns></returns>
    public long GetPacketNumber()
    {
      return this.PacketNumber;
    }
    
    /// <summary>
    /// Sets the packet number of this packet
    /// </summary>
    /// <param name="p"></param>
    public void SetPacketNumber(long p)
    {
      this.PacketNumber = p;
    }
    
    /// <summary>
    /// Returns the number of frames contained in this packet
    /// </summary>
    /// <returns>The number of frames in this packet, or 0 if the packet has not been processed.</returns>
    public int GetFrameCount()
    {
      return this.Frames == null ? 0 : this.Frames.Count;
    }
    
    /// <summary>
    /// Returns the offset at which this packet ended
    /// </summary>
    /// <returns></returns>
    public int GetEncodedLength()
    {
      return this.EncodedLength;
    }
    
    /// <summary>
    /// Returns the list of packet frames.
    /// </summary>
    /// <returns>A list of packet frames or null if the packet has not been processed.</returns>
    public AssertionList GetFrames()
    {
      return this.Frames;
    }
    
    /// <summary>
    /// Returns true if this is a long header packet; false otherwise
    /// </summary>
    /// <returns></returns>
    public bool IsLongHeader()
    {
      // Only bit 0x80 decides. ShortHeaderPacket starts from 0x40, so it reports false.
      return (this.HeaderFlags & 0x80) == 0x80;
    }
    
    /// <summary>
    /// Adds the given packet frame to this packet
    /// </summary>
    /// <param name="frame"></param>
    public void AddFrame(Frame frame)
    {
      // The list is created lazily, so packets that never get frames keep Frames null.
      if (this.Frames == null)
      {
        this.Frames = new AssertionList();
      }
      this.Frames.Add(frame);
    }
    
    /// <summary>
    /// Returns the code identifying the type of this packet
    /// </summary>
    /// <returns></returns>
    public virtual int GetPacketTypeCode()
    {
      // -1 for packet kinds with no code of their own. The subclasses here return 0, 1 or 2.
      return -1;
    }
    
    /// <summary>
    /// Returns true if one or more packet frames are ack-eliciting;
    /// false otherwise
    /// </summary>
    /// <returns></returns>
    public bool HasAckElicitingFrame()
    {
      // Stops at the first ack-eliciting frame. A null or empty list gives false.
      for (int i = 0; this.Frames != null && i < this.Frames.Count; i++)
      {
        if (((Frame)this.Frames[i]).IsAckEliciting())
        {
          return true;
        }
      }
      return false;
    }
    
    /// <summary>
    /// True as soon as any frame is neither an AckFrame nor a ConnectionCloseFrame. A packet
    /// holding only those two kinds, or no frames, gives false.
    /// </summary>
    public virtual bool HasControlFrames()
    {
      for (int i = 0; this.Frames != null && i < this.Frames.Count; i++)
      {
        Frame frame = (Frame)this.Frames[i];
        if (!(frame is AckFrame || frame is ConnectionCloseFrame))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the packet type given the buffer containing packet data
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <returns></returns>
    /// <throws>QuicProtocolException</throws>
    public static int PeekHeaderType(PacketBuffer eBitConverter)
    {
      int pos = eBitConverter.G();
      int flags = eBitConverter.F(pos) & 0xff;
      // The first byte decides long versus short header. Only long headers have a version at pos+1
      // to inspect.
      if ((flags & 0x80) == 0x80)
      {
        int version = eBitConverter.r(pos + 1);
        // Version zero is tested before the type bits, so it maps to 0x80 whatever the other flag
        // bits are.
        if (version == 0)
        {
          return (0x80); // Version Negotiation
        }
        else if ((flags & 0xf0) == 0xc0)
        {
          return (0xc0); // Initial Packet
        }
        else if ((flags & 0xf0) == 0xd0)
        {
          return (0xd0); // Retry Packet
        }
        else if ((flags & 0xf0) == 0xe0)
        {
          return (0xe0); // Handshake Packet
        }
        else if ((flags & 0xf0) == 0xf0)
        {
          return (0xf0); // 0-RTT Packet
        }
      }
      else
      {
        // Any first byte without 0x80 counts as a short header, with no further check.
        return (0x40); // Short Header Packet
      }
      // Reached only for long headers with a non-zero version whose top four bits are 0x80, 0x90,
      // 0xa0 or 0xb0.
      return -1;
    }

    /// <summary>
    /// Parses the given buffer and returns the packet object
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <returns></returns>
    /// <throws>QuicProtocolException</throws>
    public static Packet ParsePacket(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
      int pos = eBitConverter.G();
      int flags = eBitConverter.F(pos) & 0xff;
      if ((flags & 0x80) == 0x80)
      {
        int version = eBitConverter.r(pos + 1);
        if (version == 0)
        {
          // Version Negotiation
          VersionNegotiationPacket cpkg = new VersionNegotiationPacket();
          cpkg.ReadFrom(eBitConverter, ctx);
          return cpkg;
        }
        else
        {
          LongHeaderPacket lpkg = null;
          // Version 1 maps type bits 0xc0, 0xd0, 0xe0 and 0xf0 to Initial, 0-RTT, Handshake and
          // Retry. Each of those constructors sets the same bits from the same version.
          if (version == 0x00000001L)
          {
            if ((flags & 0xf0) == 0xc0)
            {
              lpkg = new InitialPacket(version); // Initial Packet
            }
            else if ((flags & 0xf0) == 0xd0)
            {
              lpkg = new ZeroRttPacket(version); // 0-RTT Packet
            }
            else if ((flags & 0xf0) == 0xe0)
            {
              lpkg = new HandshakePacket(version); // Handshake Packet
            }
            else if ((flags & 0xf0) == 0xf0)
            {
              lpkg = new RetryPacket(version); // Retry Packet
            }
            // Type bits outside the four values leave lpkg null, and the exception is raised
            // before anything else is read.
            if (lpkg == null)
            {
              throw new As4Exception("Invalid packet type: " + flags);
            }
            lpkg.ReadFrom(eBitConverter, ctx);
            return lpkg;
          }
          else if (version == 0x6B3343CFL)
          {
            // Version 0x6B3343CF uses a rotated mapping: 0xd0 Initial, 0xe0 0-RTT, 0xf0 Handshake,
            // 0xc0 Retry. This matches what those constructors set for this version.
            if ((flags & 0xf0) == 0xd0)
            {
              lpkg = new InitialPacket(version); // Initial Packet
            }
            else if ((flags & 0xf0) == 0xe0)
            {
              lpkg = new ZeroRttPacket(version); // 0-RTT Packet
            }
            else if ((flags & 0xf0) == 0xf0)
            {
              lpkg = new HandshakePacket(version); // Handshake Packet
            }
            else if ((flags & 0xf0) == 0xc0)
            {
              lpkg = new RetryPacket(version); // Retry Packet
            }
            if (lpkg == null)
            {
              throw new As4Exception("Invalid packet type: " + flags);
            }
            lpkg.ReadFrom(eBitConverter, ctx);
            return lpkg;
          }

          // Any other non-zero version ends here with code 1001.
          throw new As4Exception(1001, "Unsupported QUIC Version: " + version);
        }
      }
      else
      {
        // Short headers carry no version, so no version test applies.
        ShortHeaderPacket spkg = new ShortHeaderPacket();
        spkg.ReadFrom(eBitConverter, ctx);
        return spkg;
      }
    }

    /// <summary>
    /// Reads and populates this object with data from the given buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public virtual void ReadFrom(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
    }

    /// <summary>
    /// Writes the non-encrypted packet header to the given buffer.
    /// The QUIC packet contains one or more frames
    /// </summary>
    /// <param name="eBitConverter">The buffer to which to write the packet header</param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    public virtual void WriteTo(PacketBuffer eBitConverter, CryptoContext2 ctx)
    {
    }


    /// <summary>
    /// Reads the header fields and the packet payload from the given buffer,
    /// decrypts the encrypted payload using the decoded packet number
    /// and extracts the list of packet frames
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void ReadProtectedPayload(PacketBuffer eBitConverter, int pos, CryptoContext ctx)
    {
      long payloadLength = eBitConverter.u();
      // Bounded by h() before the int cast, so a negative or oversized length never reaches the
      // decrypt step. For example, 2000 with h() at 1200 throws As4Exception.
      if (payloadLength < 0 || payloadLength > eBitConverter.h())
      {
        throw new As4Exception("Invalid payload length: " + payloadLength);
      }
      int payloadLen = (int)payloadLength;
      try
      {
        // Any failure during unmasking, number expansion or decryption is rewrapped into one
        // As4Exception carrying As4Exception.t of the cause.
        this.ReadAndDecryptPayload(eBitConverter, pos, payloadLen, ctx);
      }
      catch(System.Exception e)
      {
        throw new As4Exception("Failed to parse payload: " + As4Exception.t(e));
      }
    }

    /// <summary>
    /// Reads the header fields and the packet payload from the given buffer
    /// to extract the packet number
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void ReadPacketNumber(PacketBuffer eBitConverter, int pos, CryptoContext ctx)
    {
        // Only header unmasking and number expansion happen here. ShortHeaderPacket calls this
        // before choosing its keys and then DecryptPayload. Because DecodePacketNumber XORs the
        // flags and number bytes in place, it must not run twice on the same packet.
        this.PacketNumber = this.DecodePacketNumber(eBitConverter, pos, ctx);
    }

    /// <summary>
    /// Reads the header fields and the packet payload from the given buffer,
    /// decrypts the encrypted payload using the decoded packet number
    /// and extracts the list of packet frames
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="payloadLength"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void DecryptPayload(PacketBuffer eBitConverter, int pos, int payloadLength, CryptoContext ctx)
    {
      // The low two bits hold the field width minus one and are already unmasked by
      // ReadPacketNumber, so this method must run after it. Flags ending in 01 give 2.
      int pktNumLength = (this.HeaderFlags & 0x3) + 1;
      // The span from pos to G() covers the whole header including the packet-number field, and is
      // passed to ctx.v with the ciphertext, nonce and tag.
      byte[] header = eBitConverter.B(pos, eBitConverter.G() - pos);
      byte[] nonce = this.BuildNonce(ctx.e, PacketNumber);
      // payloadLength also counts the packet number and the 16-byte tag, so both are subtracted.
      // For example, 100 with a 2-byte number leaves 82 ciphertext bytes.
      byte[] encPayload = eBitConverter.qO(payloadLength - pktNumLength - 0x10);
      byte[] mac = eBitConverter.qO(0x10);
      byte[] plainText = ctx.v(encPayload, header, nonce, mac);
      // Frame.B builds the frame list from the plaintext, replacing any frames already held.
      this.Frames = Frame.B(plainText);
    }

    /// <summary>
    /// Writes the header fields and the packet payload to the given buffer;
    /// previously encrypted the packet payload using the key derived from the
    /// contex
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void WriteProtectedPacket(PacketBuffer eBitConverter, int pos, CryptoContext ctx)
    {
      // Frames are encoded first because the length written next must already account for them.
      byte[] payload = this.EncodeFrames();
      // Counts frames, packet number and a 16-byte tag: 50 frame bytes with a 2-byte number give
      // 68. EncryptAndWritePayload calls GetPacketNumberLength again with the same inputs, so both
      // widths agree.
      int payloadLength = payload.Length + this.GetPacketNumberLength(this.PacketNumber, ctx) + 0x10;
      // Written before the packet number, so the length comes ahead of the bytes it measures.
      eBitConverter.N(payloadLength);
      try
      {
        this.EncryptAndWritePayload(eBitConverter, pos, payload, ctx);
      }
      catch (System.Exception e)
      {
        throw new As4Exception(e);
      }
    }

    /// <summary>
    /// Writes the header fields and the packet payload to the given buffer;
    /// header is protected as per section 5.5 of the QUIC specification
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    protected internal void WriteProtectedPayload(PacketBuffer eBitConverter, int pos, CryptoContext ctx)
    {
      // Same steps as WriteProtectedPacket but with no length field, as ShortHeaderPacket needs.
      byte[] payload = this.EncodeFrames();
      try
      {
        this.EncryptAndWritePayload(eBitConverter, pos, payload, ctx);
      }
      catch (System.Exception e)
      {
        throw new As4Exception(e);
      }
    }

    /// <summary>
    /// Writes the packet information to the log
    /// </summary>
    /// <param name="builder"></param>
    protected internal void AppendFrameDescriptions(StringBuilder builder)
    {
      // Each frame's text is preceded by a space. A null or empty list adds nothing.
      if (this.Frames != null && this.Frames.Count > 0)
      {
        for (int i = 0; i < this.Frames.Count; i++)
        {
          Frame frame = (Frame)this.Frames[i];
          builder.Append(" " + frame.ToString());
        }
      }
    }

    /// <summary>
    /// Reads the header fields and the packet payload from the given buffer;
    /// decrypts the encrypted payload using the decoded packet number and
    /// extracts the list of packet frames
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="payloadLength"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    private void ReadAndDecryptPayload(PacketBuffer eBitConverter, int pos, int payloadLength, CryptoContext ctx)
    {
      // Combines the unmasking of ReadPacketNumber with the steps of DecryptPayload, for
      // long-header packets reached through ReadProtectedPayload.
      this.PacketNumber = this.DecodePacketNumber(eBitConverter, pos, ctx);

      int pktNumLength = (this.HeaderFlags & 0x3) + 1;
      byte[] header = eBitConverter.B(pos, eBitConverter.G() - pos);
      byte[] nonce = this.BuildNonce(ctx.e, PacketNumber);
      byte[] encPayload = eBitConverter.qO(payloadLength - pktNumLength - 0x10);
      byte[] mac = eBitConverter.qO(0x10);
      byte[] plainText = ctx.v(encPayload, header, nonce, mac);
      this.Frames = Frame.B(plainText);
    }

    /// <summary>
    /// Writes the header fields and the packet payload to the given buffer
    /// using the key derived using the given context
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="encPayload"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    private void EncryptAndWritePayload(PacketBuffer eBitConverter, int pos, byte[] encPayload, CryptoContext ctx)
    {
      // oldEnd is where the packet-number field begins. ProtectHeader later takes its sample
      // relative to it.
      int oldEnd = eBitConverter.G();
      int packetNumLen = GetPacketNumberLength(this.PacketNumber, ctx);
      // The number is cut to the chosen width: 0x1234 at width 1 goes out as 0x34. The reader
      // restores the high bits in ExpandPacketNumber.
      if (packetNumLen == 1)
      {
        ((FrameBuffer)eBitConverter).t((int)(this.PacketNumber & 0xff));
      }
      else if (packetNumLen == 2)
      {
        eBitConverter.qV((int)(this.PacketNumber & 0xffff));
      }
      else if (packetNumLen == 3)
      {
        eBitConverter.qn((int)(this.PacketNumber & 0x00ffffff));
      }
      else if (packetNumLen == 4)
      {
        eBitConverter.qb(this.PacketNumber);
      }

      // The low two flag bits store the width minus one (width 2 sets 01), and HeaderFlags itself
      // is left unchanged. This byte must be in place before the header span below is copied,
      // since that copy is passed to ctx.N.
      int flags = this.HeaderFlags | (packetNumLen - 1);
      eBitConverter.L(pos, (byte)(flags & 0xff));

      byte[] header = eBitConverter.B(pos, eBitConverter.G() - pos);
      byte[] nonce = this.BuildNonce(ctx.e, PacketNumber);
      byte[] finalPayload = ctx.N(encPayload, header, nonce);

      // The output of ctx.N follows the packet-number field directly.
      eBitConverter.E(finalPayload);

      // Header masking runs last because its sample is taken from the protected output, 4 bytes
      // past the start of the packet-number field.
      this.ProtectHeader(eBitConverter, pos, oldEnd, ctx);
    }

    /// <summary>
    /// Reads and decodes the packet number from the given buffer
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="ctx"></param>
    /// <returns>The decoded/decrypted packet number</returns>
    /// <throws>QuicProtocolException</throws>
    private long DecodePacketNumber(PacketBuffer eBitConverter, int pos, CryptoContext ctx)
    {
      // The sample is always the 16 bytes starting 4 past the packet-number field, whatever the
      // actual width, because the width is still masked at this point.
      int oldEnd = eBitConverter.G();
      byte[] sample = eBitConverter.B(oldEnd + 4, 16);
      byte[] mask = ctx.E(sample);
      // Long headers mask only the low 4 flag bits and short headers the low 5, so the upper bits
      // used for dispatch are never changed.
      if (this.IsLongHeader())
      {
        this.HeaderFlags ^= mask[0] & 0x0F;
      }
      else
      {
        this.HeaderFlags ^= mask[0] & 0x1F;
      }
      // The unmasked flags are passed to L for offset pos before any header span is copied, so the
      // later copy from pos holds the unmasked byte.
      eBitConverter.L(pos, (byte)(this.HeaderFlags & 0xff));

      // This is the width minus one (0..3), hence the <= in the loop. A value of 1 unmasks two
      // bytes with mask[1] and mask[2].
      int pktNumLength = this.HeaderFlags & 0x3;
      oldEnd = eBitConverter.G();
      for (int i = 0; i <= pktNumLength; i++)
      {
        eBitConverter.L(oldEnd + i, (byte)((eBitConverter.F(oldEnd + i) ^ mask[1 + i]) & 0xff));
      }

      long pktNum = 0;
      // The branch taken follows pktNumLength 0 through 3, one per field width, and each masks to
      // the matching size.
      if (pktNumLength == 0)
      {
        pktNum = eBitConverter.D() & 0xff;
      }
      else if (pktNumLength == 1)
      {
        pktNum = eBitConverter.i() & 0xffff;
      }
      else if (pktNumLength == 2)
      {
        pktNum = eBitConverter.B();
      }
      else if (pktNumLength == 3)
      {
        pktNum = eBitConverter.s();
      }
      // Only the truncated value was sent, so it is widened around ctx.V + 1 in
      // ExpandPacketNumber.
      long lowPktNum = this.ExpandPacketNumber(pktNum, pktNumLength + 1, ctx);
      return lowPktNum;
    }

    /// <summary>
    /// Protects the encoded packet number for sending
    /// </summary>
    /// <param name="eBitConverter"></param>
    /// <param name="pos"></param>
    /// <param name="sampleOffset"></param>
    /// <param name="ctx"></param>
    /// <throws>QuicProtocolException</throws>
    private void ProtectHeader(PacketBuffer eBitConverter, int pos, int sampleOffset, CryptoContext ctx)
    {
      // Reads back the flag byte with the width bits already set, so the loop covers exactly the
      // bytes that EncryptAndWritePayload wrote.
      int flags = eBitConverter.F(pos);
      int pktNumLength = flags & 0x3;
      byte[] sample = eBitConverter.B(sampleOffset + 4, 16);
      byte[] mask = ctx.E(sample);
      // Uses the same bit masks and mask indices as DecodePacketNumber, so the reader's XOR
      // cancels this one.
      if (this.IsLongHeader())
      {
        flags ^= mask[0] & 0x0F;
      }
      else
      {
        flags ^= mask[0] & 0x1F;
      }
      eBitConverter.L(pos, (byte)(flags & 0xff));
      for (int i = 0; i <= pktNumLength; i++)
      {
        eBitConverter.L(sampleOffset + i, (byte)((eBitConverter.F(sampleOffset + i) ^ mask[1 + i]) & 0xff));
      }
    }

    /// <summary>
    /// Calculates the minimum payload length as required by the QUIC
    /// for packet number encoding
    /// </summary>
    /// <param name="packetNum"></param>
    /// <param name="ctx"></param>
    /// <returns>the minimum length of the packet number field</returns>
    private int GetPacketNumberLength(long packetNum, CryptoContext ctx)
    {
      // A negative ctx.V uses packetNum + 1 instead of the distance. The loop counts the bit
      // length of minNum, and (shift + 7) / 8 rounds that up to bytes. For packetNum 300 and ctx.V
      // 10, minNum is 290, which has 9 bits, giving 2 bytes. A minNum of 1 or less gives 1 byte.
      long minNum = (ctx.V >= 0L ? packetNum - ctx.V : packetNum + 1L);
      int shift = 1;
      while (minNum > 1L)
      {
        minNum >>= 1;
        ++shift;
      }
      int minLen = (shift + 7) / 8;
      return minLen;
    }

    /// <summary>
    /// Computes the full packet number from the truncated one as per the
    /// QUIC specification section 17.1
    /// </summary>
    /// <param name="truncPktNum"></param>
    /// <param name="packetNumLen"></param>
    /// <param name="ctx"></param>
    /// <returns></returns>
    private long ExpandPacketNumber(long truncPktNum, int packetNumLen, CryptoContext ctx)
    {
      // With a 1-byte field, count is 256, half 128 and mask 255. If ctx.V is 499 (expected 500)
      // and the truncated value is 2, the candidate is 258, which is at or below 500 − 128, so 256
      // is added → 514. If ctx.V is 298 and the value is 5, the candidate 261 lies inside the
      // window and is kept.
      int pktNumBits = packetNumLen * 8;
      long expPktNum = ctx.V + 1;
      long pktNumCount = 1L << pktNumBits;
      long halfWindow = pktNumCount / 2;
      long mask = pktNumCount - 1;
      long candPktNum = (expPktNum & ~mask) | truncPktNum;
      long actualPktNum;
      // The second test stops an upward shift that would reach 0x4000000000000000 or beyond.
      if (candPktNum <= (expPktNum - halfWindow) && (candPktNum < (0x4000000000000000L - (pktNumCount))))
      {
        actualPktNum = (candPktNum + pktNumCount);
      }
      else if (candPktNum > (expPktNum + halfWindow))
      {
        actualPktNum = candPktNum - pktNumCount;
      }
      else
      {
        actualPktNum = candPktNum;
      }
      return actualPktNum;
    }

    /// <summary>
    /// Returns the nonce which will be required for payload encryption
    /// </summary>
    /// <param name="iv"></param>
    /// <param name="packetNum"></param>
    /// <returns></returns>
    private byte[] BuildNonce(byte[] iv, long packetNum)
    {
      // The nonce is as long as iv, and iv must hold at least 8 bytes for the offset below.
      // StringHelper.E receives the packet number and the last 8 positions, and the whole array is
      // then XORed with iv, so under one iv each packet number yields its own nonce.
      byte[] nonce = new byte[iv.Length];
      StringHelper.E(packetNum, nonce, nonce.Length - 8, 8);
      for (int i = 0; i < nonce.Length; i++)
      {
        nonce[i] ^= iv[i];
      }
      return nonce;
    }

    /// <summary>
    /// Returns the minimum length of the packet number required for encoding
    /// the packet number
    /// </summary>
    /// <returns></returns>
    private int GetMinPacketNumberLength()
    {
      int minLen;
      if (this.PacketNumber <= 0xff)
      {
        minLen = 1;
      }
      else if (this.PacketNumber <= 0xffff)
      {
        minLen = 2;
      }
      else if (this.PacketNumber <= 0xffffff)
      {
        minLen = 3;
      }
      else if (this.PacketNumber <= 0xffffffff)
      {
        minLen = 4;
      }
      else
      {
        minLen = -1;
      }
      return minLen;
    }

    /// <summary>
    /// Returns the buffer containing all the encoded packet frames
    /// </summary>
    /// <returns></returns>
    private byte[] EncodeFrames()
    {
      // A fresh PacketBuffer per call, filled in list order, so the bytes follow the frame order.
      // Frames must not be null here.
      PacketBuffer eBitConverter = new PacketBuffer();
      for (int i = 0; i < this.Frames.Count; i++)
      {
        Frame frame = (Frame)this.Frames[i];
        frame.WritePayload(eBitConverter);
      }
      byte[] payload = eBitConverter.A();
      return payload;
    }
  } // end of class Packet

}
