using System;

namespace dbo230h
{
  /// <summary>
  /// Buffer object (Used for FlatBuffer representation of the Arrow data, decoding the data).
  /// </summary>
  internal class KtC : KtE
  {
    public KtC(int headerOffset, byte[] buffer, int minorVersion) : base(headerOffset, buffer, minorVersion)
    {
    }

    public long A()
    {
      long rp;
      // Only version 1 stores the offset and length as int32 (8 bytes per entry); other versions
      // use int64 values.
      if (D != 1)
      {
        rp = KCR.c(q, base.A);
      }
      else
      {
        rp = KCR.T(q, base.A);
      }
      return rp;
    }

    public long N()
    {
      long rp;
      if (D != 1)
      {
        rp = KCR.c(q, base.A + 8);
      }
      else
      {
        rp = KCR.T(q, base.A + 4);
      }
      return rp;
    }
  }
}
