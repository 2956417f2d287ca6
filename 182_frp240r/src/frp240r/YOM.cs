/*
 * Computes and checks the checksum and protected sequence number of a wrap token in the older
 * header form, where the header dwt is followed by an 8-byte field U and a checksum V. When
 * building, rQ sets up dwt, computes V over header, confounder, data and padding, and derives U
 * from V and the sequence number. M then writes these fields, with the size taken from q plus the
 * subclass body length from pr. When reading, the constructor parses the fields, rF recomputes and
 * compares the checksum and recovers dwv from U, and W reads the sequence number from dwv.
 */
using System;

namespace frp240r
{
 internal abstract class YOM
 {
  public YOu dwu;
  public YOH x = null;
  public YOK dwt = null;
  public YOV w = null;
  public int I = 0;
  protected int dww;
  public byte[] V = null;
  public byte[] U = null;
  public byte[] dwv = null;

  protected YOX L;
  private bool confidential = true;

  public static byte[] t = new byte[8];

  protected YOM(int tokenId, YOu context, YOV messageProp)
  {
   I = tokenId;
   w = messageProp;
   dwu = context;
   confidential = context.P();
   L = context.B();
   dww = context.c();
  }

  protected YOM(byte[] token, YOu context, YOV messageProp)
  {
   w = messageProp;
   dwu = context;
   L = context.B();
   ONF reader = new ONF(token);
   x = new YOH(reader);
   if (!confidential)
   {
    messageProp.j(false);
   }
   dwt = new YOK(reader, messageProp);
   U = reader.HC(8);
   // U is always 8 bytes, but the size of V depends on the context's etype through YOX.d.
   V = reader.HC(YOX.d(context.h()));
  }

  public void M(ONz writer)
  {
   // The outer header length is the fixed part from q plus the body length from the subclass. dwt
   // is then rebuilt with token id 513 from the current message properties before it is written.
   YOH header = new YOH(this.q() + this.pr());
   dwt = new YOK(513, w, L);
   header.h(writer);
   dwt.k(writer);
   writer.Hb(U);
   writer.Hb(V);
  }

  protected abstract int pr();

  /// <summary>
  /// The result is 0x10 bytes plus the checksum size for the context's etype.
  /// </summary>
  protected int q()
  {
   int length = 0x10 + YOX.d(dwu.h());
   return length;
  }

  /// <summary>
  /// Uses the reader that matches the writer chosen in rQ: ONb.I for etype 23 and ONb.M otherwise.
  /// dwv must already be set by rF or rQ.
  /// </summary>
  public int W()
  {
   int value = 0;
   int sequenceNumber;
   if (dwu.h() == 23)
   {
    value = ONb.I(dwv, 0);
   }
   else
   {
    value = ONb.M(dwv, 0);
   }
   sequenceNumber = value;
   return sequenceNumber;
  }

  /// <summary>
  /// Throws when the recomputed checksum differs from V. Otherwise it derives dwv from the checksum
  /// and U through L.O, and returns true only if bytes 4–7 of dwv are all 0xFF.
  /// </summary>
  protected bool rF(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
  {
   byte[] checksum = ComputeChecksum(confounder, data, offset, length, padding);
   if (!YOX.I(checksum, V))
   {
    throw new ArgumentException("GSS Checksum verify failed.");
   }
   dwv = L.O(checksum, U, 0, 8);
   byte filler = 0xFF;
   if (dwv[4] == filler && dwv[5] == filler && dwv[6] == filler && dwv[7] == filler)
   {
    return true;
   }
   else
   {
    return false;
   }
  }

  /// <summary>
  /// The order matters here: dwt must exist before ComputeChecksum reads its fields, and V must
  /// exist before U is derived from it.
  /// </summary>
  protected void rQ(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
  {
   w.x(0);
   if (!confidential)
   {
    w.j(false);
   }
   dwt = new YOK(513, w, L);
   V = ComputeChecksum(confounder, data, offset, length, padding);
   dwv = new byte[8];
   // The sequence number dww is written into the first part of dwv with a writer chosen by etype,
   // matching the readers in W.
   if (dwu.h() == 23)
   {
    ONS.V(dwv, 0, dww);
   }
   else
   {
    ONS.d(dwv, 0, dww);
   }
   // U is produced from V and dwv through L.d, and rF later reverses this with L.O using the same
   // checksum.
   U = L.d(V, dwv, 0, 8);
  }

  /// <summary>
  /// When a confounder is given, it is appended after the header bytes, so the checksum covers the
  /// header, then the confounder, then the data, then the padding.
  /// </summary>
  private byte[] ComputeChecksum(byte[] confounder, byte[] data, int offset, int length, byte[] padding)
  {
   byte[] tokenHeader = dwt.n;
   byte[] header = tokenHeader;
   if (confounder != null)
   {
    header = new byte[tokenHeader.Length + confounder.Length];
    OHr.a(tokenHeader, 0, header, 0, tokenHeader.Length);
    OHr.a(confounder, 0, header, tokenHeader.Length, confounder.Length);
   }
   byte[] checksum = CalculateChecksum(dwt.H, header, padding, data, offset, length, dwt.t);
   return checksum;
  }

  private byte[] CalculateChecksum(int algorithm, byte[] header, byte[] trailer, byte[] data, int offset, int length, int sealAlgorithm)
  {
   byte[] checksum;
   switch (algorithm)
   {
    // Algorithm 0 is an unkeyed MD5 over the header, data and optional trailer.
    case 0:
    {
     ONz buffer = new ONz();
     buffer.Hb(header);
     buffer.Fi(data, offset, length);
     if (trailer != null)
     {
      buffer.Hb(trailer);
     }
     checksum = cA.s("MD5", buffer.vG());
     break;
    }
    case 0x1100:
    {
     byte[] input;
     int inputLength;
     int inputOffset;
     if (header == null && trailer == null)
     {
      input = data;
      inputLength = length;
      inputOffset = offset;
     }
     else
     {
      // The pieces are joined in the order header, data, trailer; a missing header or trailer
      // contributes zero bytes.
      inputLength = (header != null ? header.Length : 0) + length + (trailer != null ? trailer.Length : 0);
      input = new byte[inputLength];
      int position = 0;
      if (header != null)
      {
       OHr.a(header, 0, input, 0, header.Length);
       position = header.Length;
      }
      OHr.a(data, offset, input, position, length);
      position += length;
      if (trailer != null)
      {
       OHr.a(trailer, 0, input, position, trailer.Length);
      }
      inputOffset = 0;
     }
     // The key usage is 23 by default and becomes 15 when the seal algorithm value is 257.
     // MapKeyUsage later turns 23 into 13.
     int usage = 23;
     if (sealAlgorithm == 257)
     {
      usage = 15;
     }
     byte[] hmac = this.CalculateRc4HmacChecksum(dwu.L(), usage, input, inputOffset, inputLength);
     // Only the first 8 bytes of the 16-byte HMAC result are kept as the checksum.
     byte[] truncated = new byte[8];
     OHr.a(hmac, 0, truncated, 0, truncated.Length);
     checksum = truncated;
     break;
    }

    // Algorithms 512 and 1024 are rejected, with the algorithm's written bytes shown in the
    // message.
    case 512:
    case 1024:
    {
     ONz algorithmBytes = new ONz();
     algorithmBytes.HF(algorithm);
     throw new ArgumentException("Deprecate encrypt type. (SGN ALG [" + cJ.vI(algorithmBytes.vG()) + "])");
    }

    default:
    {
     // Any other algorithm is not supported.
     throw new ArgumentException("Unsupported signing algorithm: " + algorithm);
    }

   }
   return checksum;
  }

  /// <summary>
  /// Derives a signing key as HMAC-MD5 of the context key over "signaturekey" followed by one zero
  /// byte. It then takes MD5 of the 4-byte usage followed by the data, and returns HMAC-MD5 of that
  /// digest under the signing key.
  /// </summary>
  private byte[] CalculateRc4HmacChecksum(byte[] key, int usage, byte[] data, int offset, int length)
  {
   byte[] signatureKey = null;
   try
   {
    byte[] label = cJ.Xs("signaturekey");
    byte[] terminatedLabel = new byte[label.Length + 1];
    OHr.a(label, 0, terminatedLabel, 0, label.Length);
    signatureKey = lz.O("HMACMD5", key, terminatedLabel);
   }
   catch (Exception ex)
   {
    ArgumentException error = new ArgumentException("Calculate rc4hmac Checkum Failed!", ex);
    throw error;
   }

   byte[] usageBytes = this.GetUsageBytes(usage);
   ONz buffer = new ONz();
   buffer.Hb(usageBytes);
   buffer.Fi(data, offset, length);
   byte[] content = buffer.vG();
   byte[] digest = cA.s("MD5", content);
   byte[] checksum = lz.O("HMACMD5", signatureKey, digest);
   // A result longer than 16 bytes is cut to 16; a shorter one throws.
   if (checksum.Length == 0x10)
   {
    return checksum;
   }
   if (checksum.Length > 0x10)
   {
    byte[] truncated = new byte[0x10];
    OHr.a(checksum, 0, truncated, 0, truncated.Length);
    return truncated;
   }
   throw new ArgumentException("rc4hmac: checksum size too short: " + checksum.Length + "; expecting : 16");
  }

  /// <summary>
  /// Writes the mapped usage least significant byte first. For example, usage 23 maps to 13 and
  /// gives {13, 0, 0, 0}.
  /// </summary>
  private byte[] GetUsageBytes(int usage)
  {
   int mappedUsage = this.MapKeyUsage(usage);
   byte[] bytes = new byte[4];
   bytes[0] = (byte)(mappedUsage & 0xFF);
   bytes[1] = (byte)(mappedUsage >> 8 & 0xFF);
   bytes[2] = (byte)(mappedUsage >> 0x10 & 0xFF);
   bytes[3] = (byte)(mappedUsage >> 0x18 & 0xFF);
   byte[] result = bytes;
   return result;
  }

  /// <summary>
  /// Usages 3 and 9 both become 8, 0x17 becomes 13, and any other value is passed through
  /// unchanged.
  /// </summary>
  private int MapKeyUsage(int usage)
  {
   int mappedUsage;
   switch (usage)
   {
    case 3:
    {
     mappedUsage = 8;
     break;
    }

    case 9:
    {
     mappedUsage = 8;
     break;
    }

    case 0x17:
    {
     mappedUsage = 13;
     break;
    }

    default:
    {
     mappedUsage = usage;
     break;
    }

   }
   return mappedUsage;
  }
 }
}
