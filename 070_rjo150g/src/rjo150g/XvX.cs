/*
 * Sends an HTTP request on behalf of its base class or, when the text from `D.iA("")` calls for
 * it, replays a scripted test exchange instead. `tG` does the live path: it configures a `BX`
 * connection from base-class settings, builds the body for the chosen method (multipart bodies are
 * assembled with `O`, `a` and the `cdx` delimiter from `CreateBoundary`), and sends it. It then
 * stores the reply bytes in `r`, the decoded text in `base.d` and lower-cased headers in `cdw`.
 * `f` instead reads a test file, checks the submitted URL, method and body against it, and serves
 * configured lines as the reply. The `Bk` callbacks forward to `listener` when one is set and
 * record status, cookies and messages that the `p*` overrides read back.
 */
using rjo150g;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace rjo150g {
  // http status codes
  // http://www.w3schools.com/tags/ref_httpmessages.asp

  // chunking, keepalive, connection names, http versions
  // http://stackoverflow.com/questions/1236660/http-1-0-vs-1-1/1236728#1236728
  internal class XvX : Xvk, Bk {
    /// <summary>
    /// Returned by `g()` and sent as the `UserAgent` option in `tG`.
    /// </summary>
    protected internal string E = "EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip";
    // http general
    private static int nextDataIndex = 0;
    /// <summary>
    /// Holds the line bytes most recently passed to `k`.
    /// </summary>
    private byte[] lastLine = null;
    /// <summary>
    /// Collects every message passed to `Wr`, in arrival order.
    /// </summary>
    private Xms messages = new Xms();
    /// <summary>
    /// `statusText`, `statusCode` and `httpVersion` are written by `YM`, `YG` and `N` and read by
    /// `px`, `pQ` and `pi`. `statusCode` stays 0 until one of those callbacks runs.
    /// </summary>
    private string statusText = "";
    private int statusCode = 0;
    private string httpVersion = "1.1";
    /// <summary>
    /// Null unless assigned; every callback below forwards to it first when it is not null.
    /// </summary>
    private Bk listener = null;


    // constructors
    public XvX() {
    }

    /// <summary>
    /// The tick count makes the boundary vary between calls made at different times. `cdx` is
    /// `"--"` plus the boundary, encoded with `LL`, and it is the exact byte run written between
    /// and after multipart parts.
    /// </summary>
    private void CreateBoundary() {
      Q = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
      cdx = Xor.Al("--" + Q, LL);
    }

    /// <summary>
    /// Test-mode request. It locates one directive line in the test file, reads line ranges and
    /// checks from it, validates what the component submitted, then uses the configured response
    /// lines as the reply without any network traffic.
    /// </summary>
    public void f() {
      string result;
      string nl;
      string requestType;
      int requestStart;
      int requestEnd;
      int headerStart;
      int headerEnd;
      int replyLineStart;
      int replyLineEnd;
      bool caseSensitive;
      string[] lines;
      int i;
      int currentData;
      string[] tmpLine;
      int j;
      string b;
      string replyHeaders = "";
      Be a;
      Be a0;
      Bs json;
      Bs json0;
      int nextTest;

      result = Xor.P(D.iA(""));

      // parse the testfile
      if (result.IndexOf("\r\n") > -1) {
        nl = "\r\n";
      } else if (result.IndexOf("\n") > -1) {
        nl = "\n";
      } else {
        nl = "";
      }

      // Defaults apply when the directive line omits a setting: XML body validation,
      // case-sensitive names, and no request, header or reply ranges.
      requestType = "xml";
      requestStart = -1;
      requestEnd = -1;
      headerStart = -1;
      headerEnd = -1;
      replyLineStart = -1;
      replyLineEnd = -1;
      nextTest = -1;
      caseSensitive = true;

      // find occurrences of request=
      // walk to end of line or end of doc
      lines = Xor.AM(result, nl);
      if (nl.Length > 0) {
        i = 0;
        currentData = 0;
        for (; ; ) {
          // Stops a `nextdata` value that points past the last line from reading outside the
          // array.
          if (i >= lines.Length)
            throw new Xoa("The working line: " + i + " is greater than file lines.");

          nextTest = -1;
          tmpLine = Xor.Ap(lines[i], '|');
          for (j = 0; j < tmpLine.Length; j++) {
            tmpLine[j] = tmpLine[j].Trim();
            // The 13-character key is stripped, leaving `"start,end"`. These are 1-based inclusive
            // line numbers. If there is no comma after the first character, the range is left
            // unchanged.
            if (tmpLine[j].ToLower().StartsWith("requestlines=")) {
              tmpLine[j] = tmpLine[j].Substring(13);
              if (tmpLine[j].IndexOf(",") > 0 && tmpLine[j].IndexOf(",") < tmpLine[j].Length) {
                 requestStart = Xor.XN(tmpLine[j].Substring(0, tmpLine[j].IndexOf(",")));
                 requestEnd = Xor.XN(tmpLine[j].Substring(tmpLine[j].IndexOf(",") + 1));
              }
            } else if (tmpLine[j].ToLower().StartsWith("responselines=")) {
              tmpLine[j] = tmpLine[j].Substring(14);
              if (tmpLine[j].IndexOf(",") > 0 && tmpLine[j].IndexOf(",") < tmpLine[j].Length) {
                replyLineStart = Xor.XN(tmpLine[j].Substring(0, tmpLine[j].IndexOf(",")));
                replyLineEnd = Xor.XN(tmpLine[j].Substring(tmpLine[j].IndexOf(",") + 1));
              }
            } else if (tmpLine[j].ToLower().StartsWith("responseheaders=")) {
              tmpLine[j] = tmpLine[j].Substring(16);
              if (tmpLine[j].IndexOf(",") > 0 && tmpLine[j].IndexOf(",") < tmpLine[j].Length) {
                headerStart = Xor.XN(tmpLine[j].Substring(0, tmpLine[j].IndexOf(",")));
                headerEnd = Xor.XN(tmpLine[j].Substring(tmpLine[j].IndexOf(",") + 1));
              }
            } else if (tmpLine[j].ToLower().StartsWith("validaterequest=")) {
              // Expected value is `xml`, `json` or `text`; it is lower-cased when compared below,
              // and any other value throws.
              requestType = tmpLine[j].Substring(16);
            } else if (tmpLine[j].ToLower().Equals("caseinsensitive")) {
              caseSensitive = false;
            } else if (tmpLine[j].ToLower().StartsWith("nextdata=")) {
              // 1-based number of the next directive line in the chain; `i` is set from it at the
              // bottom of the loop.
              nextTest = Xor.XN(tmpLine[j].Substring(9));
            } else if (tmpLine[j].ToLower().StartsWith("validateurl=")) {
              b = tmpLine[j].Substring(12);
              // Exact, case-sensitive comparison with `base.N`, the same URL `tG` hands to
              // `con.OO`.
              if (!b.Equals(base.N))
                throw new Xoa("The submitted url does not match the expected url.\r\nSubmitted " + base.N + ".\r\nExpected " + b);
            } else if (tmpLine[j].ToLower().StartsWith("validatehttpmethod=")) {
              b = tmpLine[j].Substring(19);
              if (!Xry.K(b, cdt))
                throw new Xoa("The submitted method does not match the expected method. Submitted " + cdt + ". Expected " + b + ".");
            }
          }

          // A line without `nextdata` always ends the walk and supplies the settings.
          if (nextTest == -1)
            break;
          if (currentData == nextDataIndex) {
            nextDataIndex++;
            break;
          }
          currentData++;
          // Converts the 1-based `nextdata` value to a 0-based array index for the next pass.
          i = nextTest - 1; // set i to the line number.
        }
      }

      string replyDataActual = "";
      bool hasRequestData = false;
      if (requestEnd > -1 || requestStart > -1) {
        hasRequestData = true;
        // The range must start at 1 or later, end at or after its start, and end within the file.
        // Example: `RequestLines=5,7` copies `lines[4]` to `lines[6]`, each followed by CRLF.
        // Setting only one bound leaves the other at -1 and fails this check.
        if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length) {
          for (i = requestStart - 1; i < requestEnd; i++)
            replyDataActual += lines[i] + "\r\n";
        } else
          throw new Xoa("There is a problem with the test. Please make sure the RequestLines are set properly.");
      }
      if (headerEnd > -1 || headerStart > -1) {
        if (headerEnd > headerStart - 1 && headerStart - 1 > -1 && headerEnd <= lines.Length) {
          for (i = headerStart - 1; i < headerEnd; i++) {
            string headerLine = lines[i];
            // Each header line is split at its first `": "`. The name is lower-cased before it
            // goes into `cdw`, which is where `pp` later reads `content-type`. Any exception while
            // splitting is reported as a ResponseHeaders problem.
            try {
              string headerName = Xry.P(headerLine, 0, headerLine.IndexOf(": "));
              string headerVal = Xry.a(headerLine, headerLine.IndexOf(": ") + 2);
              cdw.g(headerName.ToLower(), headerVal);
            } catch (Exception) {
              throw new Xoa("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
            }
          }
        } else
          throw new Xoa("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
      }
      if (replyLineEnd > -1 || replyLineStart > -1) {
        // These lines, CRLF-terminated, become the reply body returned through `pt` and `pJ`.
        if (replyLineEnd > replyLineStart - 1 && replyLineStart - 1 > -1 && replyLineEnd <= lines.Length) {
          for (i = replyLineStart - 1; i < replyLineEnd; i++) {
            replyHeaders = replyHeaders + lines[i] + "\r\n";
          }
        } else
          throw new Xoa("There is a problem with the test. Please make sure the ResponseLines are set properly.");
      }


      if (hasRequestData) {
        // When `Xor.Xk(G)` holds, the submitted body `G` counts as missing and the test fails
        // before any comparison.
        if (Xor.Xk(G)) {
          throw new Xoa("Component failed to submit postdata when postdata was expected.");
        } else {
          // `G` is the tested document and the file lines are the expected one. Both are parsed
          // with `ResolveXPathOnSet=false` and moved to their first root element before the
          // recursive comparison starts.
          if (requestType.ToLower().Equals("xml")) {
            a = new Be();
            a0 = new Be();
            a.s("ResolveXPathOnSet=false");
            a0.s("ResolveXPathOnSet=false");
            a.X(G);
            a0.X(replyDataActual);
            a.E("/[1]");
            a0.E("/[1]");

            CompareXml(a, a0, caseSensitive);
          } else if (requestType.ToLower().Equals("json")) {
            json = new Bs();
            json0 = new Bs();
            json.O(G);
            json0.O(replyDataActual);
            json.E("/");
            json0.E("/");
            CompareJson(json, json0, caseSensitive);
          } else if (requestType.ToLower().Equals("text")) {
              // Text bodies are compared exactly after trimming; the `caseinsensitive` directive
              // has no effect here.
              if (!replyDataActual.Trim().Equals(G.Trim()))
                throw new Xoa("The submitted request text does not match the expected request text.");
          } else
            throw new Xoa("Unable to validate a request of type " + requestType + ". Only XML, JSON, and TEXT are currently supported.");
        }
      }

      // The reply text and its bytes in `r` are set even when no response lines were configured;
      // in that case both come from an empty string.
      base.d = replyHeaders;

      this.r = Xor.El(replyHeaders);

      if (this.listener != null) {
        int pos;
        pos = 0;
        // Feeds `r` to the listener in slices of at most 1024 bytes. Example: 2500 bytes give
        // slices of 1024, 1024 and 452, each passed with event id 1 and its own length.
        for (i = 0; i < this.r.Length; ) {
          pos = i;
          i += (i + 1024) < this.r.Length ? 1024 : this.r.Length - i;
          byte[] tmp = new byte[i - pos];
          for (j = 0; j < tmp.Length; j++) {
            tmp[j] = this.r[pos + j];
          }
          this.listener.o(1, i - pos, 10, tmp);
        }
      }
    }

    // match a specified file to an expected values. In this case, it matches 
    // an XML return file.
    private void CompareXml(Be tester, Be expected, bool matchStringCase) {
      int i;
      string resolved;

      if ((matchStringCase == false && !expected.a().ToLower().Equals(tester.a().ToLower())) ||
        (matchStringCase == true && !expected.a().Equals(tester.a())))
        throw new Xoa("Element names do not match. Expected " + expected.a() + " but found " + tester.a());
      if ((matchStringCase == false && !expected.H().ToLower().Equals(tester.H().ToLower())) ||
        (matchStringCase == true && !expected.H().Equals(tester.H())))
        throw new Xoa("Prefixes do not match. For element " + expected.a() + " expected prefix " + expected.H() + " but found " + tester.H());
      if (!expected.q().Equals(tester.q()))
        throw new Xoa("Children count does not match for element " + expected.a() + ".");
      if (!expected.y().Equals(tester.y()))
        throw new Xoa("Attribute count does not match for element " + expected.a() + ".");
      for (i = 0; i < expected.y(); i++) {
        if ((matchStringCase == true && !expected.v(i).Equals(tester.v(i))) ||
          (matchStringCase == false && !expected.v(i).ToLower().Equals(tester.v(i).ToLower())))
          throw new Xoa("Attributes do not match for element " + expected.a() + ". Expected attribute named " + expected.v(i) + " but instead found " + tester.v(i) + ".");
        if ((matchStringCase == true && !expected.f(i).Equals(tester.f(i))) ||
          (matchStringCase == false && !expected.f(i).ToLower().Equals(tester.f(i).ToLower())))
          throw new Xoa("Attribute prefixes do not match for element " + expected.a() + " attribute " + expected.v(i) + ". Expected prefix " + expected.f(i) + " but instead found " + tester.f(i) + ".");
        if (!expected.K(i).Equals(tester.K(i)))
          throw new Xoa("Attribute values do not match for element " + expected.a() + " attribute " + expected.v(i) + ". Expected value " + expected.K(i) + " but instead found " + tester.K(i) + ".");
      }
      // An expected value of `"*"` accepts any element value; all other values must match exactly,
      // whatever the case flag says.
      if (expected.I() != "*" && !expected.I().Equals(tester.I()))
        throw new Xoa("Element values do not match. Expected element " + expected.a() + " to have value " + expected.I() + ", but instead found " + tester.I() + ".");

      for (i = 0; i < expected.q(); i++) {
        // The path is taken from `expected` and applied to both cursors. Both are restored after
        // the recursive call, because the recursion leaves them positioned on the child.
        resolved = expected.s();
        expected.E(resolved + "/[" + (i + 1) + "]");
        tester.E(resolved + "/[" + (i + 1) + "]");
        CompareXml(tester, expected, matchStringCase);
        expected.E(resolved);
        tester.E(resolved);
      }
    }

    // match a specified file to an expected values. In this case, it matches 
    // an JSON return file.
    private void CompareJson(Bs tester, Bs expected, bool matchStringCase) {
      if ((matchStringCase == true && !expected.q().Equals(tester.q())) ||
        (matchStringCase == false && !expected.q().ToLower().Equals(tester.q().ToLower())))
        throw new Xoa("Element names do not match. Expected " + expected.q() + " but found " + tester.q());

      if (expected.g() != tester.g())
        throw new Xoa("Children count does not match for element " + expected.q() + ".");
      if (!expected.K().Equals(tester.K()))
        throw new Xoa("Element values do not match. Expected element " + expected.q() + " to have value " + expected.K() + ", but instead found " + tester.K() + ".");

      for (int i = 0; i < expected.g(); i++) {
        string resolved = expected.a();
        expected.E(resolved + "/[" + (i + 1) + "]");
        tester.E(resolved + "/[" + (i + 1) + "]");
        CompareJson(tester, expected, matchStringCase);
        expected.E(resolved);
        tester.E(resolved);
      }
    }


    /// <summary>
    /// Live request path, unless the first check hands control to the test-mode `f`. Connection
    /// options are applied in a fixed order, then the body is built, the request is sent, and the
    /// reply, headers and log records are captured. The connection is disposed at the end in every
    /// case.
    /// </summary>
    protected internal override void tG() {

      if (!Xor.Xk(D.iA(""))) {
        f();
        return;
      }

      BX con = new BX(this);
      con.Oy("OutBufferSize=0x10100");
      con.Oy("InBufferSize=0x10100");
      con.Oy("SynchronizeEvents=false");
      con.Oy("SSLIncludeCertChain=True");

      // `UsePlatformHTTP` is read from `D` with `false` as the fallback value.
      bool useplatform = Xor.Ak(D.iA("UsePlatformHTTP"), false);
      if (useplatform)
        con.Oy("UsePlatformHTTPClient=true");
      if (cec)
        con.Oy("UseManagedSecurityAPI=true");

      con.O(true);
      con.Oy("UserAgent=" + g());

      if (!Xor.Xk(LN)) {
        con.Oy("RecordToFile=\"" + LN + "\"");
      }

      if (!Xor.Xk(Lb)) {
        con.Oy("Authorization=\"" + Lb + "\"");
      }

      // Raw option strings from `base.j` are applied in order after the defaults above and before
      // the request-specific settings below.
      if (base.j != null && base.j.Length > 0) {
        for (int idx = 0; idx < base.j.Length; idx++) {
          con.Oy(base.j[idx]);
        }
      }

      // HTTP data associated
      base.d = null;
      cdv = new Xmn();
      cdw = new Xmn();


      con.OO(base.N);

      // Scheme names are matched through `Xry.K` and mapped to the numeric codes `con.y` takes. An
      // unrecognised name leaves the connection's own default in place.
      if (!Xor.Xk(X)) {
        if (Xry.K(X, "basic")) {
          con.y(0);
        } else if (Xry.K(X, "digest")) {
          con.y(1);
        } else if (Xry.K(X, "none")) {
          con.y(3);
        } else if (Xry.K(X, "ntlm")) {
          con.y(4);
        } else if (Xry.K(X, "negotiate")) {
          con.y(5);
        }
      }

      if (!Xor.Xk(base.k)) {
        con.Oy("KerberosSPN=\"" + base.k + "\"");
      }

      // A POST whose `z` is `querystring` is turned into a GET, with `M` encoded by `O(M)` after
      // `?`. Because `cdt` is now `get`, the method switch further down takes the GET branch.
      if (Xry.K(cdt, "post")) {
        if (Xor.Xk(z) || !Xry.K(z, "querystring")) {
          // It's a post. Just post it.
        } else {
          cdt = "get";
          con.OO(base.N + "?" + O(M));
        }
      }

      con.Oy("HTTPVersion=" + cdy);

      // If the stream for `Lo` cannot be obtained, the request is aborted with only the original
      // exception's message.
      if (Lo != null) {
        System.IO.Stream tmpStream = null;
        try {
          tmpStream = Xor.X(D, Lo);
        } catch (Exception ex) {
          throw new Xoa(ex.Message);
        }
        con.Of(tmpStream);
      }

      if (cdu) {
        con.WO(1);
      } else {
        con.WO(0);
      }


      // Each entry of `Y` is passed to the connection as a key/value pair through `con.n`.
      if (Y != null && Y.d() > 0) {
        for (Xmr it = Y.m(); it.QB(); ) {

          string key;
          key = (string)it.Qh();
          con.n(key, (string)Y.g(key));
        }
      }


      // Headers from `e` are joined as `"Key: value"` lines separated by CRLF, with an empty value
      // written as two quote characters. The trailing CRLF is removed before handing the text
      // over, e.g. `A=1, B=""` gives `A: 1\r\nB: ""`.
      if (this.e != null && this.e.d() > 0) {
        StringBuilder headerBuilder = new StringBuilder();
        for (Xmr it = this.e.m(); it.QB();) {

          string a, key;
          key = (string)it.Qh();
          a = (string)this.e.g(key);
          headerBuilder.Append(key);
          headerBuilder.Append(": ");
          if (Xor.Xk(a)) {
            headerBuilder.Append("\"\"");
          } else {
            headerBuilder.Append(a);
          }
          headerBuilder.Append("\r\n");
        }
        con.Wf(headerBuilder.ToString().Substring(0, headerBuilder.Length - 2));
      }

      if (!Xor.Xk(this.u)) {
        con.WV(this.u);
      }

      con.OE(cds);

      if (!Xor.Xk(Lp)) {
        con.Wz(Lp);
      }

      if (!Xor.Xk(L)) {
        con.OG(L);
      }

      if (!Xor.Xk(p)) {
        con.Wn(p);
      }

      // When `b` is `"true"`, the explicit proxy block below is skipped, even if `i` is set.
      if (b.Equals("true")) {
        con.Oy("RaiseProxyReadErrors=false");
        con.Wa(true);
      }

      // Proxy host `i` and port `cdq` are set, then the authentication scheme from `te()` and the
      // mode from `tL()` are mapped by name to numeric codes. Unknown names leave those settings
      // untouched.
      if (!Xor.Xk(i) && !b.Equals("true")) {
        con.K(i, cdq);

        // set proxy method and proxy auth here, if applicable

        string tmp = te();
        if (!Xor.Xk(tmp)) {
          if (Xry.K(tmp, "basic")) {
            con.WB(0);
          } else if (Xry.K(tmp, "digest")) {
            con.WB(1);
          } else if (Xry.K(tmp, "proprietary")) {
            con.WB(2);
          } else if (Xry.K(tmp, "none")) {
            con.WB(3);
          } else if (Xry.K(tmp, "ntlm")) {
            con.WB(4);
          } else if (Xry.K(tmp, "negotiate")) {
            con.WB(5);
          }
        }

        if (!Xor.Xk(v)) {
          con.Wl(v);
        }

        if (!Xor.Xk(F)) {
          con.Wh(F);
        }

        tmp = tY();
        if (!Xor.Xk(tmp)) {
          con.Oy("ProxyAuthorization=" + tmp);
        }

        tmp = tL();
        if (Xry.K(tmp, "auto")) {
          con.Wd(0);
        } else if (Xry.K(tmp, "always")) {
          con.Wd(1);
        } else if (Xry.K(tmp, "never")) {
          con.Wd(2);
        } else if (Xry.K(tmp, "tunnel")) {
          con.Wd(3);
        }
      }

      // set socks host, user, pass and port here, if applicable
      if (!Xor.Xk(tD())) {
        con.I();
        con.a(tD());
        con.l(tW());
        string socksUser = tx();
        // The SOCKS password from `ti()` is applied only together with a SOCKS user name.
        if (!Xor.Xk(socksUser)) {
          con.WE(socksUser);
          con.d(ti());
        }

        string socksMethod = tQ();
        if (Xry.K(socksMethod, "none")) {
          con.s(0);
        } else if (Xry.K(socksMethod, "tunnel")) {
          con.s(1);
        } else if (Xry.K(socksMethod, "socks4")) {
          con.s(2);
        } else if (Xry.K(socksMethod, "socks5")) {
          con.s(3);
        }
      }

      int linesCounted;
      // code to implement HTTP transports
      byte[] linesOut;
      // `G` encoded with `LL` is the default body for PUT, PATCH and a plain POST.
      byte[] linesOut1 = Xor.Al(G, LL);
      if (Xry.K(cdt, "patch")) {
        con.Wy("PATCH");
        con.n(t);
        con.Ws(linesOut1);
      } else if (Xry.K(cdt, "put")) {
        con.Wy("PUT");
        con.n(t);
        con.Ws(linesOut1);
      } else if (Xry.K(cdt, "post")) {
        con.n(t);
        if (Xry.K(z, "querystring")) {
          con.OO(base.N + "?" + O(M));
          con.Wy("GET");
        } else if (Xry.K(z, "multipartformdata")) {
          if (Xor.Xk(this.Q)) {
            CreateBoundary();
          }
          con.Wy("POST");
          con.n("multipart/form-data; boundary=\"" + this.Q + "\"");
          linesOut1 = new byte[1];
          linesOut1[0] = 10; // newline
          linesCounted = linesOut1.Length;
          linesOut1 = O(linesOut1, linesOut1.Length + cdx.Length + 1);
          a(cdx, linesOut1, linesCounted);
          linesOut1[linesOut1.Length - 1] = 10;

          byte[] linesOut2 = Xor.Al(BuildFormData(M), LL);
          linesCounted = linesOut1.Length;
          linesOut1 = O(linesOut1, linesOut1.Length + linesOut2.Length);
          a(linesOut2, linesOut1, linesCounted);
          int last = linesOut1.Length;
          linesOut1 = O(linesOut1, last + 2);
          linesOut1[last - 1] = 45;
          linesOut1[last] = 45;
          linesOut1[last + 1] = 10;
          con.Ws(linesOut1);
        } else {
          con.Wy("POST");
          // With no body in `G`, the fields in `M` are sent URL-encoded instead.
          if (linesOut1 == null || linesOut1.Length == 0) {
            // No output,  post the key, value pairs.
            linesOut1 = Xor.Al(O(M), LL);
          }
          string contentType;
          contentType = con.T();
          // The form content type is used when none is set, or when the current one still carries
          // a boundary of the form `CreateBoundary` produces.
          if (Xor.Xk(contentType)
              || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
            con.n("application/x-www-form-urlencoded");
          }
          con.Ws(linesOut1);
        }
      } else if (Xry.K(cdt, "get")) {
        con.Wy("GET");
      } else if (Xry.K(cdt, "delete")) {
        con.Wy("DELETE");
      } else if (Xry.K(cdt, "upload")) {
        if (Xor.Xk(this.Q)) {
          CreateBoundary();
        }
        con.Wy("POST");
        con.n("multipart/form-data; boundary=\"" + this.Q + "\"");
        linesOut = new byte[0];
        linesOut = O(linesOut, cdx.Length + 1);
        a(cdx, linesOut, 0);
        linesOut[cdx.Length] = 10;
        if (base.m != null && base.m.Length > 0) {
          linesCounted = linesOut.Length;
          byte[] tmp2 = Xor.Al(BuildFormData(M), LL);
          linesOut = O(linesOut, linesOut.Length + tmp2.Length);
          a(tmp2, linesOut, linesCounted);
        }
        if (base.n != null && base.n.Length > 0) {
          linesCounted = linesOut.Length;
          linesOut = O(linesOut, linesOut.Length + base.n.Length);
          a(base.n, linesOut, linesCounted);
        }
        int last = linesOut.Length;
        linesOut = O(linesOut, last + 2);
        linesOut[last - 1] = 45;
        linesOut[last] = 45;
        linesOut[last + 1] = 10;
        con.Ws(linesOut);
      }

      try {
        con.OW(0);
        // write the request before actioning the request.
        if (!Xor.Xk(Le)) {
          XFn.T(Le).I(2, "[Request] {0} {1}", new string[] { cdt.ToUpper(), con.d() });
        }
        // GET, HEAD and PUT have dedicated calls; every other method, including POST, PATCH,
        // DELETE and upload, goes through `con.OM`, using the method chosen earlier by `con.Wy`.
        if (Xry.K(cdt, "get")) {
          con.OJ(con.d());
        } else if (Xry.K(cdt, "head")) {
          con.OV(con.d());
        } else if (Xry.K(cdt, "put")) {
          con.Oc(con.d());
        } else {
          con.OM(con.d());
        }
        this.r = con.X();
        // construct header from headertable
        string[] headerLines = Xor.AM(con.C(), "\r\n");
        for (int idx = 0; idx < headerLines.Length; idx++) {
          string key, val;
          key = headerLines[idx];
          if (key.IndexOf(": ") > -1) {
            val = Xry.a(key, key.IndexOf(": ") + 2);
            key = Xry.P(key, 0, key.IndexOf(": "));
            if (!(Xry.K(key, "Set-Cookie")))
              cdw.g(key.ToLower(), val);
          }
        }
        string contentType;
        // The charset taken from the reply content type decodes `r`. If that charset makes
        // decoding throw, or none is given, `LL` is used instead.
        contentType = j(pp());
        if (!Xor.Xk(contentType)) {
          try {
            base.d = Xor.AQ(this.r, contentType);
          } catch (Exception) {
            base.d = Xor.AQ(this.r, LL);
          }
        } else {
          base.d = Xor.AQ(this.r, LL);
        }
      } catch (Exception exHttp) {
        // On failure, whatever bytes the connection holds are decoded with `LL` into `base.d`
        // before rethrowing, so partial reply text stays readable.
        base.d = Xor.AQ(con.X(), LL);
        throw new Xoa(exHttp);
      } finally {
        // When `Le` is set, two level-3 records are written: one for the request and one for the
        // response. Body bytes are included only when `cdz` is set or `ceb` is at least 4.
        if (!Xor.Xk(Le)) {
          XFn.T(Le).I(2, "[Response] {0}", new string[] { con.w() });
          Xra logRecord = new Xra();
          if (!Xor.Xk(Li)) {
            logRecord.pW("\t[Connection: ").pW(Li).pW("]\t");
          }
          logRecord.pW("[Request]\r\n[HTTP Headers]\r\n");
          logRecord.pW("HTTP Auth Scheme: ").pW(con.s());
          logRecord.pW("\r\nUser: ").pW(con.a());
          logRecord.pW("\r\nPassword: ").pW(
            Xor.I(con.j(), ".", "*")
          ).pW("\r\n");
          if (con.s() == 4
              && Xor.Xk(con.a()) && Xor.Xk(con.j())) {
            logRecord.pW("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");

            if (statusCode == 401) {
              logRecord.pW("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
            }
          }
          logRecord.pW(con.Oy("SentHeaders"));
          if (cdz || ceb >= 4) {
            byte[] temp;
            temp = con.f();
            if (temp != null) {
              logRecord.pW(Xor.Er(temp));
            }
          }
          logRecord.pW("\r\n");
          XFn.T(Le).C(3, logRecord.ToString());
          // The same builder is reused for the response record after `X(0)`.
          logRecord.X(0);
          if (!Xor.Xk(Li)) {
            logRecord.pW("\t[Connection: " + Li + "]\t");
          }
          logRecord.pW("[Response]\r\n[HTTP Headers]\r\n").pW(con.w()).pW("\r\n").pW(con.C());
          if (cdz || ceb >= 4) {
            byte[] out0;
            out0 = con.X();
            if (out0 != null) {
              logRecord.pW(Xor.Er(out0));
            }
          }
          XFn.T(Le).C(3, logRecord.ToString());
        }
        con.Dispose();
      }
    }


    /// <summary>
    /// Extracts the charset parameter from a content type. Example: `"text/html; charset=utf-8"`
    /// gives `"utf-8"`. A null or empty input, a missing parameter, or a token that does not split
    /// into exactly two parts on `"="` gives `""`.
    /// </summary>
    public string j(string contentType) {
      string charSet;
      charSet = "";
      string[] types;
      string[] idType;

      if (contentType != null && contentType != "") {
        types = Xry.g(contentType, ";");
        for (int i = 0; i < types.Length; i++) {
          string tST;
          tST = types[i].Trim();
          if (tST.ToLower().StartsWith("charset")) {
            // found it.
            idType = Xry.g(tST, "=");
            if (idType.Length == 2) {
              charSet = idType[1].Trim();
              break;
            }
          }
        }
      }
      return charSet;
    }

    /// <summary>
    /// Builds a status line such as `"HTTP/1.1 200 OK"` from the recorded version, code and text;
    /// before any status callback it reads `"HTTP/1.1 0 "`.
    /// </summary>
    public override string px() {
      int tmp = 999;
      Xra respLine = new Xra();
      respLine.pW("HTTP/");
      respLine.pW(httpVersion);
      respLine.pW(" ");
      tmp = statusCode;
      respLine.pW(tmp);
      respLine.pW(" ");
      respLine.pW(statusText);
      string ret = respLine.ToString();
      return (ret);
    }

    /// <summary>
    /// Builds the same status line as `px`, from the same fields.
    /// </summary>
    public override string pQ() {
      int tmp = 999;
      Xra respLine = new Xra();
      respLine.pW("HTTP/");
      respLine.pW(httpVersion);
      respLine.pW(" ");
      tmp = statusCode;
      respLine.pW(tmp);
      respLine.pW(" ");
      respLine.pW(statusText);
      string ret = respLine.ToString();
      return (ret);
    }

    /// <summary>
    /// Returns the last recorded status code, or 0 before any status callback.
    /// </summary>
    public override int pi() {
      int ret = 999;
      ret = statusCode;
      return ret;
    }

    /// <summary>
    /// Reads the `content-type` entry stored lower-cased in `cdw`, returning null when the stored
    /// value is not a string.
    /// </summary>
    public override string pp() {
      object ret1 = cdw.g("content-type");
      string ret;
      if (ret1 is String) {
        ret = (string)ret1 ;
      } else {
        ret = null ;
      }
      return ret;
    }

    public override string pt() {
      string ret = base.d;
      return ret;
    }

    public override byte[] pJ() {
      byte[] ret = this.r;
      return ret;
    }

    /// <summary>
    /// Each call creates a new stream over `base.d` encoded with `LL`; it returns null when there
    /// is no reply text.
    /// </summary>
    public override System.IO.Stream pk() {
      System.IO.Stream ret;
      if (base.d != null) {
        ret = new System.IO.MemoryStream(Xor.Al(base.d, LL));
      } else {
        ret = null ;
      }
      return ret;
    }

    /// <summary>
    /// Each entry of `m` becomes a part: its header, a blank line, the value passed through
    /// `Xor.XP`, `"\n"`, `cdx` and `"\n"`. Keys go into the name attribute unchanged. The boundary
    /// is created here if needed, so `cdx` exists before it is written.
    /// </summary>
    private string BuildFormData(Xmn m) {
      Xra sb = new Xra();
      for (Xmr it = m.m(); it.QB(); ) {
        String key = (String)it.Qh();
        String Head = "Content-Disposition: form-data; name=\"" + key + "\"\n\n";
        if (Xor.Xk(this.Q)) {
          CreateBoundary();
        }
        sb.pW(Head);
        sb.pW(Xor.XP((String)m.g(key)));
        sb.pW('\n');
        sb.pW(Xor.AQ(cdx, LL));
        sb.pW('\n');
      }
      string ret = sb.ToString();
      return ret;
  }

    /// <summary>
    /// Appends one file part to `base.n`: a header naming the field and file, the file bytes read
    /// through `Xor.y`, then `"\n"`, `cdx`, `"\n"`. `base.n` must already be non-null. If reading
    /// fails, `base.n` is cut back to its length before the header, so no partial part remains.
    /// </summary>
    public override void Wh(string key, string fileName) {
      string form_field_name, file_name, header;
      byte[] headerOut, fileData;
      int linesCounted;
      form_field_name = key;
      file_name = fileName;
      header = "Content-Disposition: form-data; name=\"" + form_field_name + "\"; filename=\"" + file_name + "\"\nContent-Type: application/octet-stream\n\n";
      linesCounted = base.n.Length;
      if (Xor.Xk(this.Q)) {
        CreateBoundary();
      }
      headerOut = Xor.Al(header, LL);
      base.n = O(base.n, base.n.Length + headerOut.Length);
      a(headerOut, base.n, linesCounted);

      fileData = new byte[0];
      try {
        fileData = Xor.y(D, file_name);
      } catch (Exception ex) {
        base.n = O(base.n, linesCounted);
        throw new Xoa(ex);
      }
      linesCounted = base.n.Length;
      base.n = O(base.n, base.n.Length + fileData.Length);
      a(fileData, base.n, linesCounted);

      linesCounted = base.n.Length;
      // Example: with `base.n` at length L, byte L becomes `'\n'`, `cdx` fills from L+1, and the
      // final byte at L+1+`cdx.Length` becomes `'\n'`.
      base.n = O(base.n, base.n.Length + cdx.Length + 2);
      base.n[linesCounted] = 10;
      a(cdx, base.n, linesCounted + 1);
      base.n[cdx.Length + linesCounted + 1] = 10;
    }

    /// <summary>
    /// Forwards the status first, then records code and text for `px`, `pQ` and `pi`.
    /// </summary>
    public void YM(int code, string msg) {
      if (this.listener != null)  {
        this.listener.YM(code, msg);
      }
      this.statusCode = code;
      this.statusText = msg;
    }

    public void B(string versionString, int code, string msg) {
      if (this.listener != null)
        this.listener.B(versionString, code, msg);
    }

    public void Yu(int type, string id) {
      if (this.listener != null)
        this.listener.Yu(type, id);
    }

    public void WG(int code) {
      if (this.listener != null)
        this.listener.WG(code);
    }

    public void YG(int code, string msg) {
      if (this.listener != null)
        this.listener.YG(code, msg);

      // When `Xor.E()` is true the status is forwarded but not recorded.
      if (Xor.E()) {
        return;
      }

      this.statusCode = code;
      this.statusText = msg;
    }

    public void Yr(string url, string method) {
      if (this.listener != null) {
        this.listener.Yr(url, method);
      }
    }

    public void YA(string url, bool[] skip) {
      if (this.listener != null)  {
        this.listener.YA(url, skip);
      }
      // With `cdu` set, `skip[0]` is set and both the header and cookie maps are cleared.
      if (this.cdu) {
        skip[0] = true;
        this.cdw.Clear();
        this.cdv.Clear();
      }
    }

    /// <summary>
    /// Builds the stored cookie text by appending the attributes that are present, e.g. `"a=1"`
    /// with path `"/"` and secure gives `"a=1; path=/; secure"`. The first cookie for a name is
    /// stored as a string; a second one turns the entry into an `Xms` holding both, and later ones
    /// are appended to it.
    /// </summary>
    public void x(string name, string cookieVal, string expires, string domain, string path, bool secure) {
      string modifiedCookie;
      if (this.listener != null) {
        this.listener.x(name, cookieVal, expires, domain, path, secure);
      }
      modifiedCookie = cookieVal;
      if (!Xor.Xk(expires)) {
        modifiedCookie = modifiedCookie + "; expires=" + expires;
      }
      if (!Xor.Xk(domain)) {
        modifiedCookie = modifiedCookie + "; domain=" + domain;
      }
      if (!Xor.Xk(path)) {
        modifiedCookie = modifiedCookie + "; path=" + path;
      }
      if (secure) {
        modifiedCookie += "; secure";
      }
      if (!this.cdv.ContainsKey(name)) {
        // add a new cookieSet
        this.cdv.g(name, modifiedCookie);
      } else {
        if (this.cdv.g(name) is Xms) {
          ((Xms)this.cdv.g(name)).Add(modifiedCookie);
        } else {
          Xms tmpIV = new Xms();
          tmpIV.Add((string)this.cdv.g(name));
          tmpIV.Add(modifiedCookie);
          this.cdv.f(name);
          this.cdv.g(name, tmpIV);
        }
      }
    }

    /// <summary>
    /// Records version, code and text; `httpVersion` here is what the status lines built by `px`
    /// and `pQ` show.
    /// </summary>
    public void N( string version, int code, string msg ) {
      if (this.listener != null) {
        this.listener.N(version, code, msg);
      }
      httpVersion = version;
      statusCode = code;
      statusText = msg;
    }

    public void WA(int cEnum) {
      if (this.listener != null)  {
        this.listener.WA(cEnum);
      }
    }

    public void o(int eventID, long bytesTotal, int bytesDone, byte[] bytes) {
      if (this.listener != null) {
        this.listener.o(eventID, bytesTotal, bytesDone, bytes);
      }
    }

    public void Wr(String msg) {
      if (this.listener != null) {
        this.listener.Wr(msg);
      }
      this.messages.Add(msg);
    }

    public void k(byte[] lineVal, String type, String msg, String cookieVal, bool[] skip) {
      try {
        // `skip[0]` is recomputed by `XWk.O`; if that throws, the value is left unchanged. The
        // listener then sees it and may change it too.
        skip[0] = XWk.O(D, lineVal, skip[0]);
      } catch (Exception) {

      }
      if (this.listener != null) {
        this.listener.k(lineVal, type, msg, cookieVal, skip);
      }
      this.lastLine = lineVal;
      this.LX = msg;
      this.Lk = type;
    }

    /// <summary>
    /// Returns a new array of length `size`, copying `min(size, buf.Length)` bytes. Growing pads
    /// with zeros and shrinking truncates, e.g. 3 bytes to size 5 gives the 3 bytes followed by two
    /// zeros.
    /// </summary>
    public byte[] O(byte[] buf, int size) {
      byte[] tmp = new byte[size];
      int wSize;
      wSize = (size < buf.Length) ? size : buf.Length;
      for (int i = 0; i < wSize; i++) {
        tmp[i] = buf[i];
      }
      byte[] ret = tmp;
      return ret;
    }

    /// <summary>
    /// Copies `src` into `newBytes` starting at `p`, clipped to the space left. Example: `newBytes`
    /// of length 10, `p` 8 and 5 source bytes copy only 2.
    /// </summary>
    public void a(byte[] src, byte[] newBytes, int p) {
      int sz;
      sz = newBytes.Length - p;
      sz = (sz < src.Length) ? sz : src.Length;
      for (int i = 0; i < sz; i++) {
        newBytes[p + i] = src[i];
      }
    }

    /// <summary>
    /// Returns the user-agent text held in `E`.
    /// </summary>
    public string g() {
      string ret = E;
      return ret;
    }
  }
}
