/*
 * Encodes and decodes one entry whose kind is the low four bits of its tag. JV writes kinds 1, 2
 * and 6 from the text S, and writes kind 7 as four bytes parsed from a dotted string. It throws
 * for any other kind. PJ peeks the tag and picks a decoder: YEC for kind 0, WQv for kinds 1, 2 and
 * 6, and WQH for kind 7. After decoding, it turns the result back into text in S.
 */
using System;

namespace ruo200u
{
  internal sealed class YES : WQW
  {

    /// <summary>
    /// The entry's value as text. Its format depends on the kind stored in K.
    /// </summary>
    internal string S = "";
    /// <summary>
    /// The kind, meaning the low four bits of the tag, from the last JV or PJ call.
    /// </summary>
    internal int K = 0;

    public YES() :

      base()
    {
      this.ebw = 160;
    }

    public override void JV(WQM output)
    {
      WQM content = new WQM();

      content.v(this.ebw);
      // For example, an ebw of 130 gives 130 & 15 = 2, so S is written through YKd.Hi.
      this.K = (this.ebw & 15);

      switch (this.ebw & 15)
      {
        case 1:
        case 2:
        case 6:
          content.H(YKd.Hi(this.S));
          break;
        case 7:
          string[] parts = YKd.nG(this.S, ".");

          // Only a string with exactly four dot-separated parts is accepted. Any other count
          // throws YKM.
          if (parts.Length != 4)
            throw new YKM(this.S + " not supported");

          byte[] address = new byte[4];

          // Each part is masked with 255, so "300" becomes 44. A part that is not numeric makes
          // int.Parse throw FormatException.
          address[0] = (byte)(int.Parse(parts[0]) & 255);
          address[1] = (byte)(int.Parse(parts[1]) & 255);
          address[2] = (byte)(int.Parse(parts[2]) & 255);
          address[3] = (byte)(int.Parse(parts[3]) & 255);

          content.H(address);
          break;
        default:
          throw new YKM("SubjectAltName:" + this.ebw + " not supported.");
      }

      output.O(content.HR());
    }

    public override int PJ(byte[] data, int offset)
    {
      // When offset is at or past the end of data, nothing is read and offset is returned
      // unchanged.
      if (offset >= data.Length)
        return offset;

      int start;
      WQW entry;

      int tag;

      start = offset;
      entry = null;

      // For example, a peeked 130 gives kind 2 and a WQv decoder, and a peeked 135 gives kind 7
      // and a WQH decoder.
      this.K = tag = this.p(data, offset) & 15;

      switch (tag)
      {
        case 0:
          entry = new YEC();
          break;
        case 1:
          entry = new WQv();
          break;
        case 2:
          entry = new WQv();
          break;
        case 6:
          entry = new WQv();
          break;
        case 7:
          entry = new WQH();
          break;
        // An unlisted kind is not decoded, so the starting offset is returned.
        default:
          return start;
      }

      // The stored tag is the kind with bit 128 set, so a peeked 167 gives kind 7 and is stored as
      // 135.
      this.ebw = tag | 128;

      entry.M(this.p(data, offset));
      offset = entry.PJ(data, offset);

      // When the entry's y flag is false, S keeps its earlier value and start is returned.
      if (!entry.y)
        return start;

      if (tag == 0 && ((YEC)entry).K.S.Equals("1.3.6.1.4.1.311.20.2.3"))
      {
        byte[] name = ((YEC)entry).fek.r.ebx;
        int length;

        length = 0;

        // The name ends at the first zero byte. If there is no zero byte, the whole array is used.
        while ((length) < name.Length)
        {
          if (name[length] == 0)
            break;
          ++length;
        }

        this.S = YKd.Z(name, 0, length);
      }
      else if (tag == 7)
      {
        // Kind 7 must decode to exactly four bytes. Any other length throws YKM 446.
        if (entry.ebx.Length != 4)
          throw new YKM(446, "Error decoding.");

        this.S = (entry.ebx[0] & 255) + "." + (entry.ebx[1] & 255) + "." + (entry.ebx[2] & 255) + "." + (entry.ebx[3] & 255);
      }
      else
      {
        this.S = YKd.HW(entry.ebx);
      }

      // ebz and ecb are copied from the decoded entry before base.K runs.
      this.ebz = entry.ebz;
      this.ecb = entry.ecb;

      offset = base.K(data, offset);
      return offset;
    }
  }
}
