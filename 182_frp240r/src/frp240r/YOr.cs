/*
 * Holds the 16-byte header A of a wrap or related token and its token id X. One constructor builds
 * A from a token id, the confidentiality choice and the token's J. The other reads A from a
 * stream, checks it, and copies its flags and fields into the owning YOE, while x writes A
 * unchanged.
 */
using System;

namespace frp240r
{
 internal class YOr
 {
  public int X;

  public byte[] A;

  public YOr(int tokenId, bool confidential, YOE token)
  {
   this.X = tokenId;
   this.A = new byte[16];
   ONS.M(this.A, 0, this.X);
   // Bit 2 of byte 2 marks a sealed token, and byte 3 is always 0xFF.
   int flags = confidential ? 2 : 0;
   this.A[2] = (byte) flags;
   this.A[3] = (byte) 0xFF;
   int index;
   // For id 0x504, bytes 4–7 start at zero and j later fills bytes 4–5. For id 0x404, they are all
   // 0xFF.
   if (X == 0x504)
   {
    this.A[4] = 0;
    this.A[5] = 0;
    this.A[6] = 0;
    this.A[7] = 0;
   }
   else if (X == 0x404)
   {
    for (index = 4; index < 8; index++)
    {
     this.A[index] = (byte) 0xFF;
    }
   }
   ONS.V(this.A, 12, token.J);
  }

  public YOr(ONF reader, YOE token)
  {
   this.A = reader.HC(0x10);
   this.X = ONb.u(this.A, 0);
   int expectedAcceptorFlag = 1;
   // Tokens without bit 1 set in byte 2 are rejected.
   int acceptorFlag = this.A[2] & 1;
   if (acceptorFlag != expectedAcceptorFlag)
   {
    throw new ArgumentException("GSS Wrap Token Acceptor Flag Error!");
   }
   int sealedFlag = this.A[2] & 2;
   // The sealed choice is pushed into the message properties, and it is set only for id 0x504 with
   // bit 2 set.
   if (sealedFlag == 2 && X == 0x504)
   {
    token.d.j(true);
   }
   else
   {
    token.d.j(false);
   }
   if (X == 0x504)
   {
    if ((this.A[3] & 0xFF) != 0xFF)
    {
     throw new ArgumentException("GSS Wrap Token Defective Token Filler!");
    }
    // Y is taken from offset 4 and dxb from offset 6. The parsing YOE constructor later checks Y
    // against the checksum size and uses dxb to undo rotation.
    token.Y = ONb.u(this.A, 4);
    token.dxb = ONb.u(this.A, 6);
   }
   token.d.x(0);
   token.J = ONb.I(this.A, 12);
  }

  public void x(ONz writer)
  {
   writer.Hb(this.A);
  }
 }
}
