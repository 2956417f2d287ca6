/*
 * Builds and opens a wrap token body for the older header form: an 8-byte confounder K, the
 * message, and padding l taken from the static table p. The building constructor picks K and the
 * padding, records where the message lies in S, and calls rQ from the base class. f and Ay then
 * write the base fields followed by the body, either in the clear or through L.s. The parsing
 * constructor keeps the raw token in X, and V locates the body, strips the confounder and padding,
 * checks it with rF and returns the message.
 */
using System;

namespace frp240r
{
 internal class YOc : YOM
 {
  /// <summary>
  /// Entry n holds n bytes each equal to n, for n from 1 to 8. Entry 0 stays null.
  /// </summary>
  public static byte[][] p;

  public byte[] X = null;
  public byte[] S = null;
  public byte[] K = null;
  public byte[] l = null;

  private int bodyLength = 0;
  private int dataOffset = 0;
  private int dataLength = 0;

  public YOc(int tokenId, byte[] data, int offset, int length, YOu context, YOV messageProp) : base(tokenId, context, messageProp)
  {
   this.K = cA.u(8);
   // The padding and K must exist before rQ, because the checksum covers both of them.
   this.l = GetPadding(length);
   // For example, a 13-byte message with a non-23 etype gets 3 padding bytes, giving a body of 8 +
   // 13 + 3 = 24.
   this.bodyLength = this.K.Length + length + this.l.Length;
   this.dataOffset = offset;
   this.dataLength = length;
   this.S = data;
   this.dwu = context;
   this.w = messageProp;
   this.rQ(this.K, this.S, offset, length, this.l);
  }

  public YOc(byte[] token, YOu context, YOV messageProp) : base(token, context, messageProp)
  {
   this.dwu = context;
   this.w = messageProp;
   this.X = token;
   // The body length is the outer header's declared length less the fixed part counted by q.
   this.bodyLength = x.c() - this.q();
  }

  public byte[] V()
  {
   int bodyOffset = x.q() + q();
   // The body must hold at least the 8-byte confounder and lie entirely inside X.
   if (this.bodyLength < 8 || bodyOffset < 0 || bodyOffset > this.X.Length - this.bodyLength)
   {
    throw new ArgumentException("Invalid length in Wrap token");
   }
   byte[] body = new byte[bodyLength];
   this.K = new byte[8];
   if (w.W())
   {
    L.m(this, this.X, bodyOffset, this.bodyLength, body, 0);
   }
   else
   {
    OHr.a(this.X, bodyOffset, this.K, 0, 8);
    // The padding length is read from the last body byte, since each padding byte holds that
    // length.
    int padLength = this.X[bodyOffset + this.bodyLength - 1];
    if (padLength < 0)
    {
     padLength = 0;
    }
    // Values above 8 are reduced modulo 8. For example, 11 becomes 3, while 16 becomes 0 and is
    // rejected below.
    if (padLength > 8)
    {
     padLength %= 8;
    }
    if (padLength == 0 || padLength > this.bodyLength - 8)
    {
     throw new ArgumentException("Invalid padding in Wrap token");
    }
    this.l = p[padLength];
    OHr.a(this.X, bodyOffset + 8, body, 0, this.bodyLength - 8 - padLength);
   }
   // On the sealed path, l is whatever remains after L.m, so it is checked here for both paths.
   if (this.l == null || this.bodyLength - this.K.Length - this.l.Length < 0)
   {
    throw new ArgumentException("Invalid padding in Wrap token");
   }
   // The checksum covers the confounder, the message bytes and the padding, which matches how rQ
   // computed it when building.
   if (!this.rF(this.K, body, 0, this.bodyLength - 8 - this.l.Length, this.l))
   {
    throw new ArgumentException("Corrupt checksum or sequence number in Wrap token");
   }
   byte[] message = new byte[this.bodyLength - this.K.Length - this.l.Length];
   OHr.a(body, 0, message, 0, message.Length);
   byte[] result = message;
   return result;
  }

  public byte[] f()
  {
   ONz writer = new ONz();
   Ay(writer);
   byte[] token = writer.vG();
   return token;
  }

  public void Ay(ONz writer)
  {
   M(writer);
   // In the clear form, the body is written as K, then the message slice of S, then the padding,
   // which is the layout V expects.
   if (!w.W())
   {
    writer.Hb(K);
    writer.Fi(this.S, this.dataOffset, this.dataLength);
    writer.Hb(this.l);
   }
   else
   {
    L.s(this, this.K, this.S, this.dataOffset, this.dataLength, this.l, writer);
   }
  }

  protected override int pr()
  {
   int length = this.bodyLength;
   return length;
  }

  private byte[] GetPadding(int length)
  {
   int padLength = 0;
   // Etype 23 always gets a single padding byte. Other etypes pad to a multiple of 8 and always
   // add at least 1 byte.
   if (dwu.h() == 23)
   {
    padLength = 1;
   }
   else
   {
    // A length that is already a multiple of 8 gets a full 8 bytes of padding; for example, 16
    // gives 16 % 8 = 0, so 8 bytes are added.
    padLength = length % 8;
    padLength = 8 - padLength;
   }
   byte[] padding = p[padLength];
   return padding;
  }

  static YOc()
  {
   byte[][] paddings = new byte[9][];
   paddings[1] = new byte[] {1};
   paddings[2] = new byte[] {2, 2};
   paddings[3] = new byte[] {3, 3, 3};
   paddings[4] = new byte[] {4, 4, 4, 4};
   paddings[5] = new byte[] {5, 5, 5, 5, 5};
   paddings[6] = new byte[] {6, 6, 6, 6, 6, 6};
   paddings[7] = new byte[] {7, 7, 7, 7, 7, 7, 7};
   paddings[8] = new byte[] {8, 8, 8, 8, 8, 8, 8, 8};

   p = paddings;
  }
 }
}
