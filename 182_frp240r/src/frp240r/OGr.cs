/*
 * Base for server messages. R takes one raw packet, preferring a pending one from the connection
 * over a fresh read. It checks the length field and copies out the body. It then picks a handler,
 * first from the connection's DQ and then from the built-in code table, and decodes the body with
 * f. The raw buffer is released whatever the outcome. j finds the end of a zero-terminated field
 * inside a body.
 */
using System;

#nullable disable
namespace frp240r
{
  internal abstract class OGr : OGc
  {
    public static OGr R(
      YJS connection,
      Ydr reader,
      string tag)
    {
      OPu pending = connection.em();
      OPu opu = pending != null ? pending : reader.B();
      if (opu == null)
        throw new Exception("Failed to read server response");
      try
      {
        byte[] localBuffer = opu.x();
        // A one-byte packet has no length field and becomes a YdN holding just that byte.
        if (opu.P() == 1)
          return (OGr) new YdN(localBuffer[0]);
        int num = OGc.t(localBuffer, 1);
        // The length counts its own four bytes but not the type byte. For a 9-byte packet with
        // length 8, the body is the 4 bytes at indexes 5 to 8.
        if (num < 4 || num > opu.P() - 1)
          throw new Exception("Broken server packet");
        byte[] Dest = new byte[num - 4];
        OHr.a(localBuffer, 5, Dest, 0, Dest.Length);
        byte code = localBuffer[0];
        OGr oGr = connection.n().DQ(code);
        if (oGr == null)
          oGr = OGr.CreatePacket(code);
        // Only a freshly read packet is reported to the reader, along with whether its type is
        // BackendMessageType.b.
        if (pending == null)
          reader.d(num, oGr.AK().W(BackendMessageType.b));
        bool isSuccessfulPacketInterpreted = false;
        try
        {
          if (oGr != null)
          {
            oGr.f(Dest, connection);
            isSuccessfulPacketInterpreted = true;
          }
        }
        finally
        {
          // Logging runs in finally, so failed decodes are reported as Failed before the exception
          // propagates.
          if (YTc.K && (YTc.r || !oGr.AK().W(BackendMessageType.X)))
            YTc.t(6, connection.n(), "Server (" + (isSuccessfulPacketInterpreted ? "Ok) :" : "Failed) :") + " {0}", (object) ("connection(" + (object) connection.n().AJ() + ") [" + tag + "]" + (object) oGr));
        }
        return oGr;
      }
      finally
      {
        // The raw buffer is released even when validation or decoding throws.
        opu.Y();
      }
    }

    private static OGr CreatePacket(byte code)
    {
      OGr ap = (OGr) null;
      if (BackendMessageType.X.f(code))
        ap = (OGr) new YJJ();
      else if (BackendMessageType.y.f(code))
        ap = (OGr) new Ydb();
      else if (BackendMessageType.T.f(code))
        ap = (OGr) new YdG();
      else if (BackendMessageType.b.f(code))
        ap = (OGr) new Ydl();
      else if (BackendMessageType.C.f(code))
        ap = (OGr) new YJT();
      else if (BackendMessageType.m.f(code))
        ap = (OGr) new YJO();
      else if (BackendMessageType.G.f(code))
        ap = (OGr) new YdW();
      else if (BackendMessageType.i.f(code))
        ap = (OGr) new YJd();
      else if (BackendMessageType.r.f(code) || BackendMessageType.w.f(code))
        ap = (OGr) new Ydq();
      else if (BackendMessageType.l.f(code))
        ap = (OGr) new YdP();
      else if (BackendMessageType.J.f(code))
        ap = (OGr) new YdF();
      else if (BackendMessageType.K.f(code))
        ap = (OGr) new Ydi();
      else if (BackendMessageType.U.f(code))
        ap = (OGr) new YJY();
      else if (BackendMessageType.o.f(code))
        ap = (OGr) new YJu();
      else if (BackendMessageType.S.f(code))
        ap = (OGr) new YJV();
      else if (BackendMessageType.F.f(code))
        ap = (OGr) new YdS();
      else if (BackendMessageType.Q.f(code))
        ap = (OGr) new Ydz(true);
      // Any code not in the table throws, with the code in the message.
      if (ap == null)
        throw new Exception(string.Format("Unknown packet {0}", (object) code));
      return ap;
    }

    protected internal override string Dy(YJS connection) => connection.q();

    /// <summary>
    /// Scanning starts at offset + 1 and stops at the first zero byte; the index after it is
    /// returned. For example, 41 42 00 43 from offset 0 returns 3. Reaching the end throws.
    /// </summary>
    protected internal int j(byte[] data, int offset)
    {
      int index = offset;
      bool more;
      do
      {
        ++index;
        more = data[index] != (byte) 0 && index < data.Length;
      }
      while (more);
      if (index >= data.Length)
        throw new Exception("Broken server packet");
      offset = index + 1;
      return offset;
    }
  }
}
