/*
 * Builds and reads a wrap token whose payload is either sealed through r or sent as plain data
 * followed by a checksum. Building runs the base constructor, then j to fill the header and
 * checksum, and then fills dxa. q serializes the header and dxa, and t returns the recovered
 * message through ReadData.
 */
using System;

namespace frp240r
{
 internal class YOA : YOE
 {
  private byte[] confounder = null;

  public YOA(int tokenId, byte[] data, int offset, int length, YOu context, YOV messageProp) : base(tokenId, context, messageProp)
  {
   // The 16-byte confounder is passed to r.R only on the sealed path; the plain path never uses
   // it.
   this.confounder = cA.u(0x10);
   // Sealing is turned off first when the context is not confidential, so j builds the header and
   // checksum for the form that is sent.
   bool confidential = context.P();
   if (!confidential)
   {
    messageProp.j(false);
   }
   this.j(data, offset, length, messageProp);
   // On the plain path, dxa is the data followed by the checksum c that j computed, so T bytes on
   // the wire hold the message and then the checksum.
   if (messageProp.W())
   {
    this.dxa = this.r.R(this.confounder, this.R.A, data, offset, length, this.O);
   }
   else
   {
    this.dxa = new byte[length + this.c.Length];
    OHr.a(data, offset, this.dxa, 0, length);
    OHr.a(this.c, 0, this.dxa, length, this.c.Length);
   }
  }

  public YOA(byte[] token, YOu context, YOV messageProp) : base(token, context, messageProp) { }

  public byte[] t()
  {
   // The buffer is T bytes, which is larger than the recovered message, so only the first length
   // bytes are copied out.
   byte[] buffer = new byte[this.T];
   int length = this.ReadData(buffer, 0);
   byte[] message = new byte[length];
   OHr.a(buffer, 0, message, 0, length);
   byte[] result = message;
   return result;
  }

  public byte[] q()
  {
   ONz writer = new ONz();
   f(writer);
   byte[] token = writer.vG();
   return token;
  }

  private int ReadData(byte[] output, int outputOffset)
  {
   int length;
   if (this.d.W())
   {
    this.r.D(this, this.dxa, 0, this.dxa.Length, output, outputOffset, O);
    // The result is T less two 16-byte blocks (the size of the confounder and of the header passed
    // to r.R when building) and the checksum size. For example, T = 60 with a 12-byte checksum
    // leaves 16 message bytes.
    length = this.T - 16 - 16 - YOX.d(this.l.h());
   }
   else
   {
    // The trailing checksum size depends on the context's etype. The checksum is recomputed over
    // the copied bytes and compared with c, which the parsing constructor split off.
    int dataLength = this.T - YOX.d(this.l.h());
    OHr.a(this.dxa, 0, output, outputOffset, dataLength);
    if (!this.j(output, outputOffset, dataLength))
    {
     throw new ArgumentException("Corrupt checksum in Wrap token");
    }
    length = dataLength;
   }
   return length;
  }

  public void f(ONz writer)
  {
   // The 16-byte header is written before the body, which is the order the parsing constructor
   // reads back.
   this.R.x(writer);
   writer.Hb(this.dxa);
  }
 }
}
