/*
 * Reads one reply packet from a Teg stream, builds the message object chosen by its type byte and
 * has it parse the body.
 */
using System;
using System.Data.CData.Client;

namespace frp230P
{
  internal abstract class Tev : TqS
  {
    public static Tev I(TvR tvr, Teg stm, string label)
    {
      Tdo reply = stm.F();
      if (reply == null)
      {
        throw new Exception("Failed to read server response");
      }

      try
      {
        byte[] head = reply.T();

        // A one-byte packet, queued by Teg's single-byte mode, becomes a TeZ built from that byte
        // alone.
        if (reply.o() == 1 )
        {
          TeZ ready = new TeZ(head[0]);
          return ready;
        }

        int len = TqS.Y(head, 1);
        // The length field counts its own 4 bytes, so a value of 10 copies 6 body bytes starting
        // at offset 5.
        byte[] bytes = new byte[len - 4];
        TIN.S(head, 5, bytes, 0, bytes.Length);

        Tev answ = h(head[0]);
        // A Tpf.C reply makes the stream treat the read as system, resetting its pool and tuner
        // totals.
        stm.l(len, answ.sO().V(Tpf.C));

        bool parsed = false;
        try
        {
          if (answ != null)
          {
            answ.o(bytes, tvr);
            parsed = true;
          }
        }
        finally
        {
          if (Tvg.b)
          {
            // Logging runs whether or not parsing succeeded. Tpf.G replies are logged only when
            // Tvg.K is set.
            if (Tvg.K || !answ.sO().V(Tpf.G))
            {

              int level = 6;
              TSN conn = tvr.h();
              string format = "Server (" + (parsed ? "Ok) :" : "Failed) :") + " {0}";
              object[] args = new object[1] { String.Concat("connection(", tvr.h().h(), ") [", label, "]", answ) };
              Tvg.w(level, conn, format, args);
            }
          }
        }

        return answ;
      }
      finally
      {
        // reply.Q() runs on every exit, including failures.
        reply.Q();
      }
    }

    private static Tev h(byte sig)
    {
      Tev message = null;

      // Tpf.s and Tpf.e share Tef; a byte matching none of the checks throws.
      if (Tpf.s.w(sig) || Tpf.e.w(sig))
        message = new Tef();
      else if (Tpf.y.w(sig))
        message = new TJy();
      else if (Tpf.t.w(sig))
        message = new TJx();
      else if (Tpf.l.w(sig))
        message = new TJa();
      else if (Tpf.J.w(sig))
        message = new TJK();
      else if (Tpf.G.w(sig))
        message = new TJN();

      else if (Tpf.Q.w(sig))
        message = new TJo();

      else if (Tpf.f.w(sig))
        message = new TeL();
      else if (Tpf.D.w(sig))
        message = new TJT();
      else if (Tpf.C.w(sig))
        message = new TJI();
      else if (Tpf.w.w(sig))
        message = new TJB();

      else if (Tpf.b.w(sig))
        message = new TJW();

      else if (Tpf.P.w(sig))
      {
        message = new TJc();
      }
      else if (Tpf.I.w(sig))
      {
        message = new TJd();
      }
      else if (Tpf.V.w(sig))
      {
        message = new TJM();
      }
      else if (Tpf.o.w(sig))
      {
        message = new TJR();
      }
      else if (Tpf.r.w(sig))
      {
        message = new TJu(true);
      }

      if (message == null)
        throw new Exception(string.Format("Unknown packet {0}", sig));

      return message;
    }

    protected internal override string Lj(TvR tvr)
    {
      string text = tvr.X();
      return text;
    }

    protected internal int r(byte[] buff, int pos)
    {
      // Scans from the byte after pos to the next zero and returns the index just past it. With
      // pos 0 over 'a','b',0 the result is 3.
      int end = pos;
      do
      {
      } while (buff[++end] != 0 && end < buff.Length);
      if (end >= buff.Length)
      {
        throw new Exception("Broken server packet");
      }
      pos = end + 1;

      int next = pos;
      return next;
    }
  }
}
