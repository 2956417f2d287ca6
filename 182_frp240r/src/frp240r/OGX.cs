/*
 * Rebuilds complete server messages from byte chunks of any size. Each message starts with a type
 * byte and a big-endian length, and is collected into a pooled OPu buffer. Finished messages go
 * into a FIFO queue, which B counts and a dequeues. The fields header, headerLength, currentPacket
 * and packetLength carry a partial message between calls. A packetLength of -1 means the next byte
 * starts a new header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace frp240r
{
  internal class OGX
  {
    private byte[] header;
    private int headerLength;
    private OPu currentPacket;
    private int packetLength;
    private OPT bufferPool = new OPT(1024, 8192, 65536);
    private Queue<OPu> packets = new Queue<OPu>();
    /// <summary>
    /// Exactly five bytes - one byte and an int.
    /// The byte has a message type code, and the int has the length of the next part of the
    /// message.
    /// </summary>
    public OGX()
    {
      this.header = new byte[5];
      this.headerLength = 0;
      this.packetLength = -1;
    }

    /// <summary>
    /// The total size is length + 1 because the type byte is not counted. For example, a header
    /// with length 8 gives a 9-byte message: 5 header bytes and 4 body bytes.
    /// </summary>
    private int GetPacketLength()
    {
      // Get the length of the message (if we've got it).
      if (this.headerLength < 5)
        return -1;
      int length = OGc.t(this.header, 1);
      // The length counts its own four bytes, so anything shorter cannot be a valid message.
      if (length < 4 || length == int.MaxValue)
        throw new Exception("Broken server packet");
      return length + 1;
    }

    private int FillHeader(byte[] data, int offset, int count)
    {
      // copy the header bytes (up to five bytes total)
      int num = Math.Min(this.header.Length - this.headerLength, count);
      OHr.a(data, offset, this.header, this.headerLength, num);
      this.headerLength += num;
      return num;
    }

    private void CompletePacket(bool singleByte) => this.DX(singleByte);

    protected internal virtual int DX(bool singleByte)
    {
      int num;
      if (singleByte)
      {
        this.packets.Enqueue(this.currentPacket.HS(1));
        num = 1;
      }
      else
      {
        this.packets.Enqueue(this.currentPacket);
        num = this.currentPacket.P();
      }
      // Resets to the waiting-for-header state so leftover bytes start a fresh message.
      this.packetLength = -1;
      this.header[0] = (byte) 0;
      this.header[1] = (byte) 0;
      this.header[2] = (byte) 0;
      this.header[3] = (byte) 0;
      this.header[4] = (byte) 0;
      this.headerLength = 0;
      this.currentPacket = (OPu) null;
      return num;
    }

    protected internal virtual void GA(byte[] data, int offset, int count, bool singleByte)
    {
      int remaining = count;
      if (this.packetLength == -1)
      {
        int toRead = singleByte ? 1 : (count < 5 ? count : 5);
        int read = this.FillHeader(data, offset, toRead);
        offset += read;
        remaining -= read;
        // If the header is still incomplete, the method returns and waits for the next chunk.
        if ((this.packetLength = singleByte ? 1 : this.GetPacketLength()) == -1)
          return;
        this.currentPacket = this.bufferPool.Ho(this.packetLength);
        // The buffer receives the header bytes first, so a queued message holds type, length and
        // body together.
        this.currentPacket.x(this.header, 0, this.headerLength);
      }
      int num = this.packetLength - this.currentPacket.P();
      if (remaining <= num)
      {
        this.currentPacket.x(data, offset, remaining);
        if (this.currentPacket.P() < this.packetLength)
          return;
        this.CompletePacket(singleByte);
      }
      else
      {
        // The chunk holds more than this message needs. Only the missing bytes are taken, and the
        // rest is parsed again as new messages. For example, 12 bytes arriving for a 9-byte
        // message leave 3 bytes, which begin the next header.
        if (num > 0)
          this.currentPacket.x(data, offset, num);
        this.CompletePacket(singleByte);
        remaining -= num;
        if (remaining <= 0)
          return;
        this.GA(data, offset + num, remaining, false);
      }
    }

    protected internal virtual void Ar()
    {
      this.packets.Clear();
      this.E();
    }

    protected internal int B() => this.packets.Count;

    protected internal OPu a() => this.packets.Count == 0 ? (OPu) null : this.packets.Dequeue();

    protected internal long k() => this.bufferPool.vJ();

    public void L(byte[] data, int offset, int count) => this.GA(data, offset, count, false);

    public void n() => this.Ar();

    public void E() => this.bufferPool.vF();
  }
}
