/*
 * Sends one HTTP request through an fL transport and routes the response to a handler. The
 * constructor registers this object as the transport callback and makes a decoder from the
 * request's encoding; U, R, D and E pick GET, POST, DELETE or PATCH and all go through L. Body
 * bytes of kind 1 are decoded and the resulting characters go to cts, while a Content-Type header
 * with a charset swaps the decoder. Errors from the send or from decoding reach HandleError, and
 * ctq.l() runs in every case.
 */
namespace rfo200D {
  using tem00C1;
  using tem001E;
  using tem026D;
  using tem0018;
  using tem002B;
  using tem02AB;
  using System;
  class WSS : fU, fD, gz {
    protected internal fL ctq;
    protected internal WX ctr;
    protected internal Wj cts;
    protected internal WYq ctt;
    protected internal System.Exception ctu = null;
    protected internal DA r = new DA();
    private DM decoder;

    /// <summary>
    /// Bytes are appended to r only while it holds fewer than 1024, so the last appended chunk can
    /// take it past that size.
    /// </summary>
    private int maxCapturedBytes = 1024;

    public WSS(WX request, Wj handler) {
      this.ctr = request;
      this.ctq = new fL(this.ctr);
      this.ctq.v(this);
      this.decoder = new DM(request.A(), (gz)this);
      this.cts = handler;
    }
    public void U() {
      this.L("GET");
    }
    public void R() {
      this.L("POST");
    }
    public void D() {
      this.L("DELETE");
    }
    public void E() {
      this.L("PATCH");
    }
    /// <summary>
    /// A send exception is handled in the catch; only after a successful send is ctu, an error
    /// captured in the body callback, passed on, so one error at most reaches HandleError.
    /// </summary>
    public void L(string method) {
      bool failed = false;
      try {
        this.ctq.J(method);
      }
      catch (Exception e) {
        failed = true;
        this.HandleError(e);
      } finally {
        if (!failed) this.HandleError(ctu);
        this.ctq.l();
      }
    }
    /// <summary>
    /// Wraps any exception that is not a gS under ExecuteRequest; without ctt, a null error does
    /// nothing and others are thrown.
    /// </summary>
    private void HandleError(Exception e) {
      tem01EA.tem001B.gS e2 = null;
      if (e != null) {
        if (e is tem01EA.tem001B.gS) {
          e2 = (tem01EA.tem001B.gS)e;
        }
        else {
          e2 = WSz.E("ExecuteRequest", Dz.GY(e));
        }
      }
      if (this.ctt != null) {
        // The status handler, if one is configured, will throw
        // an exception when there is an error. Otherwise, simply
        // execute the callback.
        this.ctt.F(this.ctq.K(), this.r.g(), e2);
      }
      else if (e2 != null) {
        throw e2;
      }
    }
    public void A(string s) {
      this.ctq.n(s);
    }
    public void o(Wj BJ) {
      this.cts = BJ;
    }
    public void y(int i1, string s1) {
    }
    public void S(string s1, int i1, string s2) {
    }
    public void e(int i1, string s1) {
    }
    public void e(int i) {
    }
    public void d(int i1, string s1) {
    }
    public virtual void u(string s1, string s2) {
      if (Dz.ly(s1, "Content-Type")) {
        if (ctt != null) {
          ctt.r(s2);
        }
        if (s2.ToLower().Contains("charset")) {
          // Takes the text after "charset=" up to the next ";", so "text/csv; charset=UTF-8; x=1"
          // yields "UTF-8".
          string encoding = s2.Substring(
              s2.IndexOf("charset") + 8);
          if (encoding.Contains(";")) {
            encoding = encoding.Substring(0, encoding.IndexOf(";"));
          }
          if (Dz.ly(encoding, "windows-31j")) {
            encoding = "shift_jis";
          }
          // If DM rejects the encoding, the previous decoder stays in use.
          try {
            decoder = new DM(encoding, this);
          }
          catch (System.Exception) {}
        }
      }
    }
    public void j(int i1, string s1, string s2) {
    }
    public void l(string s1, bool[] b1) {
    }
    public void q(string s1, string s2, string s3, string s4,
        string s5, bool b1) {
    }
    public void x(string s1, int i1, string s2) {
    }
    public void a(int i1, long l1, int i2, byte[] b) {
      if (i1 == 1) {
        try {
          if (r.B() < maxCapturedBytes) {
            r.J(b);
          }
          // After a decode error is captured, later chunks are no longer decoded but are still
          // captured up to the limit.
          if (ctu == null) {
            decoder.F(b, 0, b.Length);
          }
        }
        catch  (System.Exception e) {
          ctu = e;
        }
      }
    }
    public void u(int i) {
    }
    public void d(string s1) {
    }
    public void a(byte[] b, string s1, string s2, string s3, bool[] b1) {
    }
    public void P(char[] c, int i1, int i2) {
      if (cts != null) {
        cts.c(c, i1, i2);
      }
    }
    public void T() {
      ctq.l();
    }
  }
}
