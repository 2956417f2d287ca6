/*
 * Executes one HTTP request through an IL that calls back into this object. Type 1 body chunks are
 * decoded by a qF decoder whose charset follows the Content-Type header, and the characters go to
 * the reader. Raw bytes are kept from the start of the body up to about a kilobyte. Send and
 * decode errors go to an IKN listener when one is set and are thrown otherwise.
 */
namespace ixberia {
  using System;

  internal class IKM : WA, Wj, dU {
    protected internal IL n;
    protected internal IF eai;
    protected internal System.Exception U = null;
    protected internal Rd s;
    protected internal qs K = new qs();
    protected internal IKN eaj;
    private qF decoder;
    private string decoderOption;
    private int maxCapturedBytes = 1024;

    public IKM(IF request, Rd reader) : this(request, reader, null)  {
    }

    public IKM(IF request, Rd reader, string option) {
      s = reader;
      eai = request;
      n = new IL(request);
      n.S(this);
      decoderOption = option;
      decoder = new qF(4096, request.o(), decoderOption, this);
    }

    public void j() {
      G("GET");
    }

    public void d() {
      G("POST");
    }

    public void a() {
      G("DELETE");
    }

    public void L() {
      G("PATCH");
    }

    /// <summary>
    /// n.p() runs even when sending fails. A send error is reported at once; otherwise the decode
    /// error saved in U, or null, goes to HandleError.
    /// </summary>
    public virtual void G(string method) {
      try {
        n.i(method);
      } catch (Exception e) {
        HandleError(e);
        return;
      } finally {
        n.p();
      }
      HandleError(U);
    }

    /// <summary>
    /// With a listener, the status from n.S(), the captured bytes and the converted error are
    /// reported instead of thrown; without one, a null error means success.
    /// </summary>
    private void HandleError(Exception error) {
      if (eaj != null) eaj.wk(n.S(), K.W(), error != null ? ToException(error) : null); 
      else if (error != null) throw ToException(error);
    }

    private YT ToException(Exception error) {
      YT result;
      // qq is returned, but YN and GIE are thrown directly, so they reach the caller even when a
      // listener is set.
      if (error is qq) return (qq)error;
      if (error is YN) throw (YN)error;
      if (error is GIE) throw (GIE)error;
      if (error is YT) {
        string message = OG.kX(error);
        // A YT whose message matches Connection reset becomes qq, and one matching the 401
        // protocol error becomes YN with code 401. Other non-YT errors become qR with their
        // message, or with OG.kJ's text when the message is empty.
        if (OG.i(message, "Connection reset", true)) {
          result = new qq("", message);
        } else if (OG.i(message, "HTTP protocol error. 401", true)) {
          result = new YN("401", OG.kX(error));
        } else {
          result = (YT)error;
        }
      } else {
        result = new qR(!OG.BU(OG.kX(error)) ? OG.kX(error) : OG.kJ(error));
      }
      return result;
    }

    public void o(string body) {
      n.p(body);
    }

    public void c(IKN listener) {
      eaj = listener;
    }

    public void Rs(int code, string text) {
    }

    public void T(string text, int code, string detail) {
    }

    public void RR(int code, string text) {
    }

    public void Y(int code) {
    }

    public void Rg(int code, string text) {
    }

    public virtual void Rh(string name, string value) {
      if (OG.YI(name, "Content-Type")) {
        if (eaj != null) eaj.UU(value);
        if (value.ToLower().Contains("charset")) {
          // Adding 8 skips "charset=": for "text/html; charset=utf-8; q" the match is at 11, the
          // value starts at 19, and it is cut at ';' to utf-8. windows-31j maps to shift_jis, and
          // if the new decoder can't be built the previous one stays.
          string charset = IVR.K(value, value.ToLower().IndexOf("charset") + 8);
          if (charset.Contains(";")) charset = IVR.G(charset, 0, charset.IndexOf(";"));
          if (OG.YI(charset, "windows-31j")) charset = "shift_jis";
          try {
            decoder = new qF(4096, charset, decoderOption, this);
          } catch (Exception) {
          }
        }
      }
    }

    public void N(int code, string text, string detail) {
    }

    public virtual void RB(string text, bool[] flags) {
    }

    public void g(string first, string second, string third, string fourth, string fifth, bool flag) {
    }

    public virtual void A(string text, int code, string detail) {
    }

    public virtual void B(int type, long position, int length, byte[] data) {
      if (type == 1) {
        try {
          // The size check runs before the append, so a whole chunk is kept and the capture can
          // pass 1024 bytes. After the first decode error, saved in U, later chunks are still
          // captured but no longer decoded.
          if (K.d() < maxCapturedBytes) K.W(data);
          if (U == null) decoder.G(data, 0, data.Length);
        } catch (Exception e) {
          U = e;
        }
      }
    }

    public void Rs(int code) {
    }

    public void Z(string text) {
    }

    public void B(byte[] data, string first, string second, string third, bool[] flags) {
    }

    public virtual void q(char[] buffer, int offset, int count) {
      if (s != null) s.M(buffer, offset, count);
    }
  }
}
