using System;

namespace rgo150m {
  /// <summary>
  /// Request layer over Xu; tracks a query string, a default target, headers and two JS handlers
  /// that are passed along with each send.
  /// </summary>
  internal class XS : Xu {
    public XS(object owner,
              object context)
        : base(owner, context) {
      // A failure while resetting is swallowed, so construction always succeeds even if a field is
      // left at an earlier value.
      try {
        Reset();
        useEntryId = false;
      }
      catch (Exception) {}
    }

    /// <summary>
    /// Puts every setting back to its starting value: M is -1, text and body encoding is utf-8, and
    /// the base state is cleared. Kr() also calls it.
    /// </summary>
    private void Reset() {
      primaryHandler = null;
      secondaryHandler = null;
      M = -1;
      x.a(0);
      age.I();
      headers.c();
      defaultTarget.I();
      p.I();
      Ph(0);
      ((XL) this).c.c("utf-8");
      ((XL) this).c.x("utf-8");
      base.y();
      nk();
      PQ(1);
      KJ(int.MinValue);
    }

    public string W() {
      string value = age.W();
      return value;
    }

    public virtual void Kh(string value) {
      age.y(value);
    }

    public void G(int value) {
      g(value, false);
    }

    public virtual void g(int value,
                          bool flag) {
      M = value;
    }

    public int b() {
      int value = x.j();
      return value;
    }

    /// <summary>
    /// Both dump methods throw YM 631 unless kg() reports TransferredRequest as On.
    /// </summary>
    public void N(Fu output) {
      bool enabled = kg();
      if (!enabled) {
        throw new YM(631, "You must set TransferredRequest to On first.");
      }
      output.F(Yp.yj(afg) + Yp.yj(afh.I()));
    }

    public void L(Fu output) {
      bool enabled = kg();
      if (!enabled) {
        throw new YM(631, "You must set TransferredRequest to On first.");
      }
      Fu target = output;
      string[] parts = new string[5];
      parts[0] = ky();
      parts[1] = "\r\n";
      parts[2] = nB();
      parts[3] = "\r\n";
      // The output is the request line, the headers and then the body, with the parts separated by
      // CRLF.
      parts[4] = Yp.yn(kZ());
      target.F(string.Concat(parts));
    }

    public virtual void Kr() {
      Reset();
    }

    public string G() {
      string value = p.W();
      return value;
    }

    public void D(string value) {
      p.y(value);
      Pu(value);
    }

    public void u(string value) {
      defaultTarget.y(value);
      eZ(value);
    }

    public void b(string value) {
      headers.T(value);
    }

    public void e(FI source) {
      headers.m(source);
    }

    /// <summary>
    /// Only TransferredHeaders is handled here; any other property goes to the base. Setting it is
    /// ignored and returns "".
    /// </summary>
    protected internal override string P(Ye property) {
      if (!property.W("TransferredHeaders")) {
        return base.P(property);
      }
      if (property.j()) {
        return nB();
      }
      return "";
    }

    public virtual void KM() {
    }

    /// <summary>
    /// Parameters whose "name=" already appears in the URL are skipped, so a name set explicitly in
    /// baseUrl takes priority over the list.
    /// </summary>
    protected internal void m(string baseUrl,
                              Fu url,
                              JM parameters) {
      url.y(baseUrl);
      url.Q();
      Fu query = new Fu();
      for (int index = 0; index < parameters.N(); index++) {
        LX parameter = (LX) parameters.s(index);
        string name = parameter.k();
        string value = parameter.T();
        Fu key = new Fu();
        key.F(name);
        key.F("=");
        if (url.kF(key.W()) != -1) {
          continue;
        }
        // When useEntryId is on, the entryID value is appended to the URL and the method returns
        // at once. Later parameters and the query string are then dropped.
        if (n(name,
              "entryID") == 0 && useEntryId) {
          url.y(value);
          return;
        }
        // Category values become path segments after "-/". A '/' only splits segments outside
        // braces, so "a/{b/c}" gives the two segments "a" and "{b/c}".
        if (r(name,
              "category") == 0) {
          if (!url.e("/")) {
            url.F("/");
          }
          url.F("-/");
          int depth = 0;
          Fu segment = new Fu();
          for (int position = 0; position < ((XL) this).o(value); position++) {
            char current = value[position];
            // depth <= 0 rather than == 0, so a stray '}' that drives depth negative does not stop
            // splitting.
            if (current == '/' && depth <= 0) {
              url.ko(segment.W());
              url.F("/");
              segment.I();
            }
            else {
              if (current == '{') {
                depth++;
              }
              else if (current == '}') {
                depth--;
              }
              segment.o(current);
            }
          }
          if (segment.o() > 0) {
            url.ko(segment.W());
          }
        }
        else {
          // The other parameters are joined as name=value with '&', then appended with '?' or, if
          // the URL already contains '?', with '&'.
          if (query.o() > 0) {
            query.F("&");
          }
          query.ko(name);
          query.F("=");
          query.ko(value);
        }
      }
      if (query.o() > 0) {
        if (url.kF("?") == -1) {
          url.F("?");
        }
        else {
          url.F("&");
        }
        url.F(query.W());
      }
    }

    protected internal void h(string url,
                              int kind,
                              int operation,
                              string body) {
      PrepareRequest(url,
                     kind);
      SetBody(body);
      SendRequest(kind,
                  operation,
                  true);
    }

    protected internal void G(string url,
                              int kind,
                              int operation,
                              byte[] body) {
      PrepareRequest(url,
                     kind);
      ed(body);
      Send(kind,
           operation);
    }

    protected internal void c(string url,
                              int kind,
                              int operation,
                              byte[] body,
                              int length) {
      e(url,
        kind,
        operation,
        body,
        length,
        true);
    }

    protected internal void e(string url,
                              int kind,
                              int operation,
                              byte[] body,
                              int length,
                              bool notify) {
      PrepareRequest(url,
                     kind);
      A(body,
        0,
        length);
      SendRequest(kind,
                  operation,
                  notify);
    }

    private void Send(int kind,
                      int operation) {
      SendRequest(kind,
                  operation,
                  true);
    }

    private void SendRequest(int kind,
                             int operation,
                             bool notify) {
      YM error = null;
      // PATCH is chosen only when kind and operation are both 5. The verb is set before the send
      // and cleared afterwards, so later requests do not inherit it.
      bool isPatch = kind == 5 && operation == 5;
      try {
        if (isPatch) {
          PW("PATCH");
        }
        if (headers.k() > 0) {
          ((Xv) this).a(headers.v());
        }
        else {
          ((Xv) this).a("");
        }
        N(secondaryHandler);
        H(primaryHandler);
        // A YM thrown while sending is caught and passed to i(), together with notify, after p has
        // been cleared. p is cleared whether or not the send fails.
        eS(operation);
      }
      catch (YM caught) {
        error = caught;
      }
      p.I();
      i(error,
        notify);
      if (isPatch) {
        PW("");
      }
    }

    protected internal virtual void KA(int kind) {
      eZ(defaultTarget.W());
    }

    protected internal virtual void i(YM error,
                                      bool notify) {
    }

    protected internal virtual void Kr(int kind) {
    }

    /// <summary>
    /// A leading 239,187,191 byte mark (agd) is cut off before decoding, so it does not end up in
    /// the decoded text.
    /// </summary>
    protected internal void c(Fu output) {
      byte[] data = kZ();
      if (ue.I(data,
               agd)) {
        output.y(((XL) this).c.H(data,
                                 agd.Length,
                                 data.Length - agd.Length));
      }
      else {
        output.y(((XL) this).c.o(data));
      }
    }

    /// <summary>
    /// KA runs first and sets the target from defaultTarget. The agf value and the URL are then
    /// applied to the request.
    /// </summary>
    private void PrepareRequest(string url,
                                int kind) {
      KA(kind);
      ea(agf.W());
      eo(url);
    }

    private void SetBody(string text) {
      byte[] data = ((XL) this).c.T(text);
      ed(data);
    }

    public void F(JS handler) {
      primaryHandler = handler;
    }

    public void s(JS handler) {
      secondaryHandler = handler;
    }

    protected internal Fu age = new Fu();
    protected internal Fw x = new Fw();
    protected internal Fu p = new Fu();
    protected internal Fu agf = new Fu();
    private Fu defaultTarget = new Fu();
    private FI headers = new FI();
    private JS primaryHandler = null;
    private JS secondaryHandler = null;
    protected internal int M;
    protected internal static byte[] agd = new byte[3] {239, 187, 191};
    private bool useEntryId;
  }

}
