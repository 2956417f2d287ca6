/*
 * Holds the state shared by a wrap token in the 16-byte header form with token id 0x504: the
 * header R, the body dxa and its length T, the checksum c, and the key usage O used for
 * checksumming and sealing. The building constructor only records context values, and j then
 * creates the header and checksum. The parsing constructor reads the header, which fills Y and
 * dxb, then reads T body bytes, undoes the rotation given by dxb, and for unsealed tokens splits
 * off the trailing checksum.
 */
using System;

namespace frp240r
{
 internal class YOE
 {
  private const int Aes128EncryptionType = 17;

  private const int Aes256EncryptionType = 18;

  public int J;

  public byte[] dxa;

  public int T;

  public int dwz;

  public byte[] c;

  public int O = 0;

  public int Y = 0;

  public int dxb = 0;

  public YOV d = null;

  public YOu l;

  public YOX r;

  protected YOr R = null;

  public YOE(int tokenId, YOu context, YOV messageProp)
  {
   this.dwz = tokenId;
   this.l = context;
   this.d = messageProp;
   this.r = context.B();
   this.J = context.c();
  }

  public YOE(byte[] token, YOu context, YOV messageProp)
  {
   this.l = context;
   this.d = messageProp;
   this.r = context.B();
   ONF reader = new ONF(token);
   this.R = new YOr(reader, this);
   this.dwz = this.R.X;
   // Only token id 0x504 is accepted. Received tokens use key usage 22, while built tokens set 24
   // in j.
   if (this.dwz == 0x504)
   {
    this.O = 22;
   }
   else
   {
    throw new ArgumentException("Unsupported Token (" + this.dwz + ").");
   }
   this.T = reader.vK();
   this.dxa = reader.HC(this.T);
   // Rotation has to be undone before the checksum is split off, because the checksum is taken
   // from the last bytes of dxa.
   this.RotateData();
   if (!d.W())
   {
    int checksumLength = YOX.d(context.h());
    if (checksumLength > this.T)
    {
     throw new ArgumentException(YOu.f(this.dwz) + " : Invalid token length!");
    }
    this.c = new byte[checksumLength];
    OHr.a(this.dxa, this.T - checksumLength, this.c, 0, checksumLength);
    // Y was read from header bytes 4–5, so a token whose declared extra count differs from this
    // etype's checksum size is rejected.
    if (checksumLength != this.Y)
    {
     throw new ArgumentException(YOu.f(this.dwz) + " : EC incorrect!");
    }
   }
  }

  /// <summary>
  /// Moves bytes dxb..T-1 to the front and 0..dxb-1 to the end. For example, with T = 10 and dxb =
  /// 3, the result is old bytes 3–9 followed by 0–2. A dxb of zero or a multiple of T leaves dxa
  /// untouched, and dxb is first reduced modulo T.
  /// </summary>
  private void RotateData()
  {
   if (this.T > 0 && this.dxb % this.T != 0)
   {
    this.dxb %= this.T;
    byte[] rotated = new byte[this.T];
    OHr.a(this.dxa, this.dxb, rotated, 0, this.T - this.dxb);
    OHr.a(this.dxa, 0, rotated, this.T - this.dxb, this.dxb);
    this.dxa = rotated;
   }
  }

  /// <summary>
  /// Recomputes the checksum with the current header and usage and compares it with c through
  /// YOX.I.
  /// </summary>
  protected bool j(byte[] data, int offset, int length)
  {
   byte[] checksum = CalculateChecksum(data, offset, length);
   if (YOX.I(checksum, c))
   {
    return true;
   }
   else
   {
    return false;
   }
  }

  protected void j(byte[] data, int offset, int length, YOV messageProp)
  {
   d.x(0);
   // The header flag follows messageProp.W(), so it must be decided before this call. YOA's
   // constructor adjusts it first.
   R = new YOr(dwz, messageProp.W(), this);
   O = 24;
   if (!messageProp.W())
   {
    // The checksum is computed while bytes 4–7 are still zero. Only afterwards is its length
    // stored big-endian in bytes 4–5; for example, a 12-byte checksum gives A[4] = 0 and A[5] =
    // 12.
    c = CalculateChecksum(data, offset, length);
    R.A[4] = (byte) (c.Length >> 8);
    R.A[5] = (byte) c.Length;
   }
  }

  private byte[] CalculateChecksum(byte[] data, int offset, int length)
  {
   // For unsealed 0x504 tokens, bytes 4–7 of the shared header are zeroed in place before hashing.
   // On the receive path, this alters R.A after parsing.
   int sealedFlag = R.A[2] & 2;
   if (sealedFlag == 0 && dwz == 0x504)
   {
    R.A[4] = 0;
    R.A[5] = 0;
    R.A[6] = 0;
    R.A[7] = 0;
   }
   byte[] checksum = CalculateChecksum(R.A, data, offset, length, O);
   return checksum;
  }

  private byte[] CalculateChecksum(byte[] header, byte[] data, int offset, int length, int usage)
  {
   // The checksum input is the data followed by the header, not the header first.
   int totalLength = (header != null ? header.Length : 0) + length;
   byte[] input = new byte[totalLength];
   OHr.a(data, offset, input, 0, length);
   if (header != null)
   {
    OHr.a(header, 0, input, length, header.Length);
   }
   // Only etypes 17 and 18 are handled; any other etype throws.
   switch (this.l.h())
   {
    case Aes128EncryptionType:
    case Aes256EncryptionType:
    {
     return r.O(this.l.L(), usage, input, 0, totalLength);
    }

    default:
    {
     throw new ArgumentException("Unsupported etype: " + this.l.h());
    }

   }
  }
 }
}
