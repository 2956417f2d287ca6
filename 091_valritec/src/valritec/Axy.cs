/*
 * Performs one HTTP exchange for its base class and exposes the result as text, bytes, status
 * line, and collected headers and cookies. DO either replays a scripted exchange from a
 * __httptestfile through H, or configures a Vy client from base-class settings, builds the
 * method-specific body, sends it and decodes the reply by its charset. H checks the submitted body
 * with CompareXml, CompareJson or a plain text compare. Vy reports back through the VD methods
 * here, which forward to eventSink when one is set and record the status, cookies, messages and
 * certificate data that the getters later read. Multipart bodies need CreateBoundary to have set P
 * and B before BuildFormData, wT or the upload branch use them.
 */
using System;
using System.IO;
using System.Net;

namespace valritec {
  /// <summary>
  /// Passing this instance to the Vy constructor in DO lets the VD callbacks below receive that
  /// client's events during the request.
  /// </summary>
  internal class Axy : AxD, VD {

    /// <summary>
    /// This string is returned by s() and sent as the UserAgent. Because it is declared here, it
    /// hides the base-class member L; base.L is a different object, used for setting lookups such
    /// as Vf.
    /// </summary>
    protected internal string L = "EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip";

    /// <summary>
    /// Set by the certificate callback P to the last certificate passed to it.
    /// </summary>
    private byte[] serverCertificate = null;

    /// <summary>
    /// Collects every message passed to ff, in arrival order.
    /// </summary>
    private AhD messages = new AhD();
    
    /// <summary>
    /// The description, code and version fields feed gM, gf and gw. They are set by K, Xh and,
    /// conditionally, Xq. Before any response they read as "1.1", 0 and empty.
    /// </summary>
    private string statusDescription = "";
    
    private int statusCode = 0;
    
    private string httpVersion = "1.1";
    
    /// <summary>
    /// When null, every VD callback skips forwarding and only updates local state.
    /// </summary>
    private VD eventSink = null;
    
    /// <summary>
    /// Static, so it is shared by all instances. It counts how many nextdata steps H has already
    /// consumed, so successive test runs walk further along the chain of option lines.
    /// </summary>
    private static int testStep = 0;
    
    public Axy() {
    }

    #region Public Methods
    /// <summary>
    /// The boundary embeds the current tick count, so a boundary made in a later call differs. B
    /// holds "--" plus that boundary, converted to bytes with FF, and is the delimiter copied into
    /// multipart bodies.
    /// </summary>
    private void CreateBoundary() {
      base.P = "####MelmeTro.IHttpService." + System.Convert.ToString(System.DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
      B = Any.kJ("--" + base.P, this.FF);
    }
    
    /// <summary>
    /// Replays a scripted exchange. Option lines choose which file lines form the expected request,
    /// the response headers and the response body. The submitted body in base.k is compared with
    /// the expected request, and the chosen response is then stored as if it had been received.
    /// </summary>
    public void H() {
      string testData = Any.a(base.L.Vf("__httptestfile"));
      string newLine = "\r\n";

      // The newline style is detected by checking "\r\n" first, because a Windows file also
      // contains bare "\n". With no newline at all, newLine is empty and the option parsing below
      // is skipped, so every range stays -1 and the stored response is empty.
      if (testData.IndexOf("\r\n") > -1) {
        // Test file uses windows newlines
      } else if (testData.IndexOf("\n") > -1) {
        // Test file uses unix/linux newlines
        newLine = "\n";
      } else {
        // Clear the newline character if we can't find any newline chars.
        newLine = "";
      }

      string validationType = "xml";
      
      int headersStart = -1, headersEnd = -1, requestStart = -1, requestEnd = -1, responseStart = -1, responseEnd = -1;
      
      bool caseSensitive = true;
      
      // lines is indexed from 0, while every range in the options is 1-based and inclusive.
      string[] lines = Any.km(testData, newLine);

      if (newLine.Length > 0) {
        int line = 0, step = 0;
        while (true) {
          if (line >= lines.Length) {
            // Reached when a nextdata value points past the end of the file, or when the first
            // line is missing.
            throw new Anj("The working line: " + line + " is greater than file lines.");
          }

          int nextData = -1;
          // Options seen on earlier lines of the chain stay in effect unless a later line sets
          // them again, because the range variables are not reset per line.
          string[] options = Any.kR(lines[line], '|');

          for (int n = 0; n < options.Length; n++) {
            options[n] = options[n].Trim();

            if (options[n].ToLower().StartsWith("requestlines=")) {
              // CURSOR where we specify the lines of the request we want to check.
              options[n] = options[n].Substring(13);

              // The range is read only when a comma follows at least one character, as in
              // "RequestLines=3,5". Otherwise the option is silently ignored and the range stays
              // -1.
              if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length) {
                requestStart = Any.RE(options[n].Substring(0, options[n].IndexOf(",")));
                requestEnd = Any.RE(options[n].Substring(options[n].IndexOf(",") + 1));
              }
            } else if (options[n].ToLower().StartsWith("responselines=")) {
              options[n] = options[n].Substring(14);

              if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length) {
                responseStart = Any.RE(options[n].Substring(0, options[n].IndexOf(",")));
                responseEnd = Any.RE(options[n].Substring(options[n].IndexOf(",") + 1));
              }
            } else if (options[n].ToLower().StartsWith("responseheaders=")) {
              options[n] = options[n].Substring(16);

              if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length) {
                headersStart = Any.RE(options[n].Substring(0, options[n].IndexOf(",")));
                headersEnd = Any.RE(options[n].Substring(options[n].IndexOf(",") + 1));
              }
            } else if (options[n].ToLower().StartsWith("validaterequest=")) {
              // CURSOR where we specify how to validate the entire request.

              validationType = options[n].Substring(16);
            } else if (options[n].ToLower().Equals("caseinsensitive")) {
              caseSensitive = false;
            } else if (options[n].ToLower().StartsWith("nextdata=")) {
              nextData = Any.RE(options[n].Substring(9));
            } else if (options[n].ToLower().StartsWith("validateurl=")) {
              string expectedUrl = options[n].Substring(12);
              // The URL check runs on every line visited in the chain, not only on the line
              // finally selected.
              if (!expectedUrl.Equals(base.H)) {
                throw new Anj("The submitted url does not match the expected url.\r\nSubmitted " + base.H + ".\r\nExpected " + expectedUrl);
              }
            } else if (options[n].ToLower().StartsWith("validatehttpmethod=")) {
              string expectedMethod = options[n].Substring(19);
              // The method check uses AUB.m against i, the same comparison the request branches in
              // DO use for method names.
              if (!AUB.m(expectedMethod, i)) {
                throw new Anj("The submitted method does not match the expected method. Submitted " + i + ". Expected " + expectedMethod + ".");
              }
            }
          }

          if (nextData == -1) {
            // we are ready to process the inputted data.
            break;
          }

          // A line is selected when its step number equals the shared testStep. testStep is
          // advanced so that the next run skips past it.
          if (step == testStep) {
            testStep++;
            break;
          }

          step++;
          // nextdata is 1-based, so nextdata=20 moves to lines[19].
          line = nextData - 1;
        }
      }

      string expectedRequest = "", response = "";
      bool validateRequest = false;
      
      if (requestEnd > -1 || requestStart > -1) {
        validateRequest = true;

        // The range must satisfy start >= 1, end >= start and end <= line count. Example:
        // RequestLines=3,5 gathers lines[2] through lines[4], each ending in "\r\n". A range with
        // only one of its ends set fails here.
        if (requestEnd > (requestStart - 1) && (requestStart - 1) > -1 && requestEnd <= lines.Length) {
          // CURSOR where we set request to validate
          for (int n = requestStart - 1; n < requestEnd; n++) {
            expectedRequest = expectedRequest + lines[n] + "\r\n";
          }
        } else {
          throw new Anj("There is a problem with the test. Please make sure the RequestLines are set properly.");
        }
      }

      // Each header line is split at its first ": ". The name is lowercased before it goes into
      // cjz, matching the "content-type" lookup in gN.
      if (headersEnd > -1 || headersStart > -1) {
        // Set up the headers
        if (headersEnd > (headersStart - 1) && (headersStart - 1) > -1 && headersEnd <= lines.Length) {
          for (int n = headersStart - 1; n < headersEnd; n++) {
            string headerLine = lines[n];
            try {
              string headerName = AUB.k(headerLine, 0, headerLine.IndexOf(": "));
              string headerValue = AUB.v(headerLine, headerLine.IndexOf(": ") + 2);
              
              cjz.G(headerName.ToLower(), headerValue);
            } catch (System.Exception) {
              // A header line without ": " makes the index -1, and the resulting failure is
              // reported as a test-definition problem.
              throw new Anj("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
            }
          }
        } else {
          throw new Anj("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
        }
      }

      if (responseEnd > -1 || responseStart > -1) {
        // CURSOR where we set the response we will send back
        if (responseEnd > (responseStart - 1) && (responseStart - 1) > -1 && responseEnd <= lines.Length) {
          for (int n = responseStart - 1; n < responseEnd; n++) {
            // The response lines are rejoined with "\r\n" whatever newline style the file used.
            response = response + lines[n] + "\r\n";
          }
        } else {
          throw new Anj("There is a problem with the test. Please make sure the ResponseLines are set properly.");
        }
      }

      if (validateRequest) {
        // Compare the requests.
        if (Any.Rx(base.k)) {
          throw new Anj("Component failed to submit postdata when postdata was expected.");
        }

        // The validation type is matched case-insensitively: "xml", "json" or "text". The parsers
        // start at the document root so that the recursive compares walk both trees in step.
        if (validationType.ToLower().Equals("xml")) {
          Vk actual = new Vk();
          Vk expected = new Vk();
          // ResolveXPathOnSet=false is set on both parsers before parsing, so each is configured
          // the same way before kb loads text into it.
          actual.kG("ResolveXPathOnSet=false");
          expected.kG("ResolveXPathOnSet=false");
          actual.kb(base.k);
          expected.kb(expectedRequest);
          
          actual.kk("/[1]");
          expected.kk("/[1]");

          CompareXml(actual, expected, caseSensitive);
        } else if (validationType.ToLower().Equals("json")) {
          Vh actual = new Vh();
          Vh expected = new Vh();
          actual.l(base.k);
          expected.l(expectedRequest);

          actual.v("/");
          expected.v("/");

          CompareJson(actual, expected, caseSensitive);
        } else if (validationType.ToLower().Equals("text")) {
          // Just doing a plain text compare.
          if (!expectedRequest.Trim().Equals(base.k.Trim())) {
            throw new Anj("The submitted request text does not match the expected request text.");
          }
        } else {
          throw new Anj("Unable to validate a request of type " + validationType + ". Only XML, JSON, and TEXT are currently supported.");
        }
      }

      // g and V are both filled even when no response range was given, in which case both hold the
      // empty result.
      this.g = response;
      this.V = Any.Qx(response);
      
      if (eventSink != null) {
        int start = 0, end = 0;

        // The response bytes are reported to the sink in 1024-byte chunks, with the final chunk
        // smaller. Example: 2500 bytes give chunks 0–1024, 1024–2048 and 2048–2500 (452 bytes).
        // The third argument is always 10.
        for (; end < this.V.Length; ) {
          start = end;
          end += end + 1024 < this.V.Length ? 1024 : this.V.Length - end;
          byte[] chunk = new byte[end - start];
          for (int n = 0; n < chunk.Length; n++) {
            chunk[n] = this.V[start + n];
          }
          eventSink.b(1, end - start, 10, chunk);
        }
      }
    }
    
    /// <summary>
    /// Recursively compares the current nodes of two XML parsers. It checks name, prefix, child
    /// count, attribute count, each attribute's name, prefix and value, and the element value, then
    /// descends into each child by position. The first difference throws an Anj naming the element.
    /// </summary>
    private void CompareXml(Vk actual, Vk expected, bool caseSensitive) {
      int index;
      // The expression reduces to an exact compare when caseSensitive is true and to a lowercase
      // compare when it is false, because each half is forced true in the other mode.
      bool matches = (caseSensitive || expected.Y().ToLower().Equals(actual.Y().ToLower())) && (!caseSensitive || expected.Y().Equals(actual.Y()));

      if (!matches) {
        throw new Anj("Element names do not match. Expected " + expected.Y() + " but found " + actual.Y());
      }

      matches = (caseSensitive || expected.I().ToLower().Equals(actual.I().ToLower())) && (!caseSensitive || expected.I().Equals(actual.I()));
      
      string[] parts;
      if (!matches) {
        parts = new string[6];
        parts[0] = "Prefixes do not match. For element ";
        parts[1] = expected.Y();
        parts[2] = " expected prefix ";
        parts[3] = expected.I();
        parts[4] = " but found ";
        parts[5] = actual.I();
        
        throw new Anj(string.Concat(parts));
      }

      matches = expected.B() == actual.B();

      if (!matches) {
        throw new Anj("Children count does not match for element " + expected.Y() + ".");
      }

      matches = expected.c() == actual.c();

      if (!matches) {
        throw new Anj("Attribute count does not match for element " + expected.Y() + ".");
      }

      for (index = 0; index < expected.c(); index++) {
        matches = (!caseSensitive || expected.d(index).Equals(actual.d(index))) && (caseSensitive || expected.d(index).ToLower().Equals(actual.d(index).ToLower()));
        if (!matches) {
          parts = new string[7];
          parts[0] = "Attributes do not match for element ";
          parts[1] = expected.Y();
          parts[2] = ". Expected attribute named ";
          parts[3] = expected.d(index);
          parts[4] = " but instead found ";
          parts[5] = actual.d(index);
          parts[6] = ".";
          throw new Anj(string.Concat(parts));
        }

        matches = (!caseSensitive || expected.v(index).Equals(actual.v(index))) && (caseSensitive || expected.v(index).ToLower().Equals(actual.v(index).ToLower()));
        if (!matches) {
          parts = new string[9];
          parts[0] = "Attribute prefixes do not match for element ";
          parts[1] = expected.Y();
          parts[2] = " attribute ";
          parts[3] = expected.d(index);
          parts[4] = ". Expected prefix ";
          parts[5] = expected.v(index);
          parts[6] = " but instead found ";
          parts[7] = actual.v(index);
          parts[8] = ".";
          throw new Anj(string.Concat(parts));
        }

        // Attribute values are compared exactly even in case-insensitive mode; only names and
        // prefixes follow the flag.
        matches = expected.Y(index).Equals(actual.Y(index));

        if (!matches) {
          parts = new string[9];
          parts[0] = "Attribute values do not match for element ";
          parts[1] = expected.Y();
          parts[2] = " attribute ";
          parts[3] = expected.d(index);
          parts[4] = ". Expected value ";
          parts[5] = expected.Y(index);
          parts[6] = " but instead found ";
          parts[7] = actual.Y(index);
          parts[8] = ".";
          throw new Anj(string.Concat(parts));
        }
      }

      // An expected element value of "*" accepts any actual value. The reference comparison with
      // "*" works in .NET because literal strings are interned.
      matches = expected.n() == "*" || expected.n().Equals(actual.n());

      if (!matches) {
        parts = new string[7];
        parts[0] = "Element values do not match. Expected element ";
        parts[1] = expected.Y();
        parts[2] = " to have value ";
        parts[3] = expected.n();
        parts[4] = ", but instead found ";
        parts[5] = actual.n();
        parts[6] = ".";
        throw new Anj(string.Concat(parts));
      }

      // The current path is saved before descending and restored after each child, so both parsers
      // return to this element before the next sibling index is built. Child positions are
      // 1-based, as in "/[1]".
      for (index = 0; index < expected.B(); index++) {
        string path = expected.t();
        expected.kk(path + "/[" + (index + 1) + "]");
        actual.kk(path + "/[" + (index + 1) + "]");
        this.CompareXml(actual, expected, caseSensitive);
        expected.kk(path);
        actual.kk(path);
      }
    }
    
    /// <summary>
    /// Compares JSON trees the same way as the XML compare: name, child count and value, then each
    /// child by 1-based position. Only the name comparison follows the case flag; values are
    /// compared exactly.
    /// </summary>
    private void CompareJson(Vh actual, Vh expected, bool caseSensitive) {
      int index;
      bool matches = (caseSensitive || expected.s().ToLower().Equals(actual.s().ToLower())) && (!caseSensitive || expected.s().Equals(actual.s()));

      if (!matches) {
        throw new Anj("Element names do not match. Expected " + expected.s() + " but found " + actual.s());
      }

      matches = expected.o() == actual.o();

      if (!matches) {
        throw new Anj("Children count does not match for element " + expected.s() + ".");
      }

      matches = expected.Y().Equals(actual.Y());
      string[] parts;

      if (!matches) {
        parts = new string[7];
        parts[0] = "Element values do not match. Expected element ";
        parts[1] = expected.s();
        parts[2] = " to have value ";
        parts[3] = expected.Y();
        parts[4] = ", but instead found ";
        parts[5] = actual.Y();
        parts[6] = ".";
        throw new Anj(string.Concat(parts));
      }

      for (index = 0; index < expected.o(); index++) {
        string path = expected.v();
        expected.v(path + "/[" + (index + 1) + "]");
        actual.v(path + "/[" + (index + 1) + "]");
        CompareJson(actual, expected, caseSensitive);
        expected.v(path);
        actual.v(path);
      }
    }
    
    /// <summary>
    /// When Any.Rx is false for the __httptestfile setting, the exchange is replayed by H and no
    /// network client is created. Otherwise a Vy client is configured step by step, sent, read
    /// back, and disposed in the finally block.
    /// </summary>
    protected internal override void DO() {
      if (!Any.Rx(base.L.Vf("__httptestfile"))) {
        H();
      } else {
        Vy http = new Vy(this);
        // Configuration strings use "Name=value" form. RecordToFile, Authorization and KerberosSPN
        // values are wrapped in double quotes; the others are passed bare.
        http.ky("OutBufferSize=0x10100");
        http.ky("InBufferSize=0x10100");

        http.ky("SynchronizeEvents=false");

        http.ky("SSLIncludeCertChain=True");

        bool usePlatformHttp = Any.kg(base.L.Vf("UsePlatformHTTP"), false);

        if (usePlatformHttp) {
          http.ky("UsePlatformHTTPClient=true");
        }

        if (base.t) {
          http.ky("UseManagedSecurityAPI=true");
        }

        http.U(true);
        http.ky("UserAgent=" + s());
        
        if (!Any.Rx(FH)) {
          http.ky("RecordToFile=\"" + FH + "\"");
        }

        if (!Any.Rx(this.Fo)) {
          http.ky("Authorization=\"" + this.Fo + "\"");
        }

        // Entries in A are passed to ky unchanged, after the built-in settings, so they can
        // override them.
        if (A != null && A.Length > 0) {
          for (int n = 0; n < A.Length; n++) {
            http.ky(A[n]);
          }
        }

        // Text, headers and cookies are reset, so nothing from an earlier request on this instance
        // carries over.
        this.g = null;
        cjy = new Ahn();
        cjz = new Ahn();
	
        http.kH(base.H);
        
        // The scheme names in E map to codes: basic 0, digest 1, none 3, ntlm 4, negotiate 5.
        // Names are compared through AUB.m, and an unknown name sets nothing.
        if (!Any.Rx(E)) {
          if (AUB.m(E, "basic")) {
            http.t(0);
          } else if (AUB.m(E, "digest")) {
            http.t(1);
          } else if (AUB.m(E, "none")) {
            http.t(3);
          } else if (AUB.m(E, "ntlm")) {
            http.t(4);
          } else if (AUB.m(E, "negotiate")) {
            http.t(5);
          }
        }
        
        if (!Any.Rx(base.x)) {
          http.ky("KerberosSPN=\"" + base.x + "\"");
        }

        // A post with z of "querystring" is turned into a get before any body is built. The form
        // fields from ckc are appended to the URL after "?".
        if (AUB.m(i, "post") && !Any.Rx(z) && AUB.m(z, "querystring")) {
          i = "get";
          http.kH(base.H + "?" + this.U(ckc));
        }

        http.ky("HTTPVersion=" + this.c);

        if (FM != null) {
          System.IO.Stream requestStream = null;

          try {
            requestStream = Any.k(base.L, FM);
          } catch (System.Exception ex) {
            throw new Anj(ex.Message);
          }

          http.kX(requestStream);
        }

        // The flag a chooses the argument to kk here, and also decides in XS whether the client
        // accepts.
        if (a) {
          http.kk(1);
        } else {
          http.kk(0);
        }
        
        // Set Custom Headers
        if (this.m != null && this.m.I() > 0) {
          for (AhU iterator = this.m.j(); iterator.VE(); ) {
            string name = (string) iterator.Nz();
            http.t(name, (string) this.m.t(name));
          }
        }

        // Set Other Headers
        if (this.F != null && this.F.I() > 0) {

          // Other headers are joined as "name: value" lines separated by "\r\n". A value for which
          // Any.Rx holds is written as two double-quote characters.
          AUm otherHeaders = new AUm();

          for (AhU iterator = this.F.j(); iterator.VE(); ) {
            string name = (string) iterator.Nz();
            string value = (string) this.F.t(name);
            otherHeaders.gE(name);
            otherHeaders.gE(": ");
            if (Any.Rx(value)) {
              otherHeaders.gE("\"\"");
            } else {
              otherHeaders.gE(value);
            }
            otherHeaders.gE("\r\n");
          }
          
          // Taking otherHeaders.I() as the built length, the Substring drops the final "\r\n" so
          // the header block does not end in an empty line.
          http.kt(otherHeaders.ToString().Substring(0, otherHeaders.I() - 2));
        }
	
        if (!Any.Rx(v)) {
          http.kE(v);
        }
        
        http.kb(cjx);
        
        if (!Any.Rx(this.FA)) {
          http.kD(this.FA);
        }
        
        if (!Any.Rx(cjt)) {
          http.kf(cjt);
        }
        
        if (!Any.Rx(cju)) {
          http.kN(cju);
        }
	
        // When o is exactly "true", the proxy settings below are skipped entirely, even if a proxy
        // host is set.
        if (o.Equals("true")) {
          http.ky("RaiseProxyReadErrors=false");
          http.kq(true);
        }

        if (!Any.Rx(cjv) && !o.Equals("true")) {
          http.s(cjv, I);

          string proxyAuthScheme = gC();
          if (!Any.Rx(proxyAuthScheme)) {
            // Proxy auth names map to basic 0, digest 1, proprietary 2, none 3, ntlm 4, negotiate
            // 5. The proxy SSL names further down map to auto 0, always 1, never 2, tunnel 3.
            if (AUB.m(proxyAuthScheme, "basic")) {
              http.km(0);
            } else if (AUB.m(proxyAuthScheme, "digest")) {
              http.km(1);
            } else if (AUB.m(proxyAuthScheme, "proprietary")) {
              http.km(2);
            } else if (AUB.m(proxyAuthScheme, "none")) {
              http.km(3);
            } else if (AUB.m(proxyAuthScheme, "ntlm")) {
              http.km(4);
            } else if (AUB.m(proxyAuthScheme, "negotiate")) {
              http.km(5);
            }
          }

          if (!Any.Rx(cjw)) {
            http.kL(cjw);
          }

          if (!Any.Rx(J)) {
            http.kR(J);
          }
          
          string proxyAuthorization = gz();
          if (!Any.Rx(proxyAuthorization)) {
            http.ky("ProxyAuthorization=" + proxyAuthorization);
          }

          string proxySsl = DE();
          if (AUB.m(proxySsl, "auto")) {
            http.kA(0);
          } else if (AUB.m(proxySsl, "always")) {
            http.kA(1);
          } else if (AUB.m(proxySsl, "never")) {
            http.kA(2);
          } else if (AUB.m(proxySsl, "tunnel")) {
            http.kA(3);
          }
        }
        
        // Firewall settings apply whenever a firewall host is given, independent of the proxy.
        // Type names map to none 0, tunnel 1, socks4 2, socks5 3.
        string firewallHost = DX();
        if (!Any.Rx(firewallHost)) {
          http.I();
          http.H(DX());
          http.s(DJ());
          
          string firewallUser = DM();
          if (!Any.Rx(firewallUser)) {
            http.kw(firewallUser);
            http.o(Dw());
          }

          string firewallType = Df();
          if (AUB.m(firewallType, "none")) {
            http.I(0);
          } else if (AUB.m(firewallType, "tunnel")) {
            http.I(1);
          } else if (AUB.m(firewallType, "socks4")) {
            http.I(2);
          } else if (AUB.m(firewallType, "socks5")) {
            http.I(3);
          }
        }
	
        // body is the request text from base.k converted with FF. It is used directly by patch and
        // put, and by post only when it is non-empty.
        byte[] body = Any.kJ(base.k, this.FF);
        if (AUB.m(i, "patch")) {
          http.kg("PATCH");
          http.R(T);
          http.kV(body);
        } else if (AUB.m(i, "put")) {
          http.kg("PUT");
          http.R(T);
          http.kV(body);
        } else if (AUB.m(i, "post")) {
          http.R(T);

          if (AUB.m(z, "querystring")) {
            http.kH(base.H + "?" + this.U(ckc));
            http.kg("GET");
          } else if (AUB.m(z, "multipartformdata")) {
            if (Any.Rx(base.P)) {
              CreateBoundary();
            }

            http.kg("POST");
            http.R("multipart/form-data; boundary=\"" + base.P + "\"");
            
            // The post multipart body starts with byte 10, then B, then byte 10, followed by the
            // form parts, each of which already ends with B and '\n'.
            byte[] data = new byte[1];
            data[0] = 10;
            int offset = data.Length;
            data = t(data, (data.Length + B.Length) + 1);
            this.k(B, data, offset);
            data[data.Length - 1] = 10;
            byte[] formData = Any.kJ(BuildFormData(ckc), this.FF);
            offset = data.Length;
            data = t(data, data.Length + formData.Length);
            this.k(formData, data, offset);
            // The array grows by two bytes and its old final byte is overwritten. The body
            // therefore ends with 45, 45, 10 in place of the last byte of the final boundary line.
            int last = data.Length;
            data = t(data, last + 2);
            data[last - 1] = 45;
            data[last] = 45;
            data[last + 1] = 10;

            http.kV(data);
          } else {
            http.kg("POST");
            
            // An empty explicit body falls back to URL-encoded form fields, and a content type is
            // added if none was set, or over the multipart type left by an earlier upload or post.
            if (body == null || body.Length == 0) {
              body = Any.kJ(this.U(ckc), this.FF);
            }
            
            string contentType = http.d();
            if (Any.Rx(contentType)
                || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
              http.R("application/x-www-form-urlencoded");
            }

            http.kV(body);
          }
        } else if (AUB.m(i, "get")) {
          http.kg("GET");
        } else if (AUB.m(i, "delete")) {
          http.kg("DELETE");
        } else if (AUB.m(i, "upload")) {
          // The upload body starts with B and byte 10. Form fields from ckc are added when ckb is
          // non-empty. Then come the file parts gathered in cka by wT, each already closed by its
          // own boundary.
          if (Any.Rx(base.P)) {
            CreateBoundary();
          }
          
          http.kg("POST");

          http.R("multipart/form-data; boundary=\"" + base.P + "\"");
          
          byte[] data = new byte[0];
          data = t(data, B.Length + 1);
          this.k(B, data, 0);
          data[B.Length] = 10;
          
          if (ckb != null && ckb.Length > 0) {
            int offset = data.Length;
            byte[] formData = Any.kJ(BuildFormData(ckc), this.FF);
            data = t(data, data.Length + formData.Length);
            this.k(formData, data, offset);
          }

          if (cka != null && cka.Length > 0) {
            int offset = data.Length;
            data = t(data, data.Length + cka.Length);
            this.k(cka, data, offset);
          }
          int last = data.Length;
          data = t(data, last + 2);
          data[last - 1] = 45;
          data[last] = 45;
          data[last + 1] = 10;

          http.kV(data);
        }

        try {
          http.kI(0L);
		  
          if (!Any.Rx(Fw)) {
            Ack.m(Fw).c(2, "[Request] {0} {1}", new string[]{i.ToUpper(), http.Q()});
          }

          // Methods other than get, head and put all go through ks. For those, the verb set
          // earlier with kg tells patch, delete, upload and post apart.
          if (AUB.m(i, "get")) {
            http.kJ(http.Q());
          } else if (AUB.m(i, "head")) {
            http.ko(http.Q());
          } else if (AUB.m(i, "put")) {
            http.kC(http.Q());
          } else {
            http.ks(http.Q());
          }
            
          this.V = http.p();

          // Set-Cookie lines are left out of cjz; cookies reach cjy through the f callback
          // instead. A name repeated in the headers goes to cjz.G once for each occurrence.
          string[] responseHeaders = Any.km(http.j(), "\r\n");
          for (int n = 0; n < responseHeaders.Length; n++) {
            string headerLine = responseHeaders[n];
            if (headerLine.IndexOf(": ") > -1) {
              string headerValue = AUB.v(headerLine, headerLine.IndexOf(": ") + 2);
              headerLine = AUB.k(headerLine, 0, headerLine.IndexOf(": "));

              if (!AUB.m(headerLine, "Set-Cookie")) {
                cjz.G(headerLine.ToLower(), headerValue);
              }
            }
          }

          // The charset comes from the stored content-type header. If decoding with it throws, or
          // no charset is found, FF is used instead.
          string charset = this.k(gN());
          if (!Any.Rx(charset)) {
            try {
              this.g = Any.ko(this.V, charset);
            } catch (System.Exception) {
                this.g = Any.ko(this.V, this.FF);
            }
          } else {
            this.g = Any.ko(this.V, this.FF);
          }
        } catch (System.Exception ex) {
          // On failure, whatever bytes the client holds are still decoded into g before the Anj
          // wrapping the original error is thrown.
          this.g = Any.ko(http.p(), this.FF);
          throw new Anj(ex);
        } finally {
          // Logging runs only when a logger name Fw is set. It writes a one-line summary, then a
          // request block and a response block at the level passed as 3.
          if (!Any.Rx(Fw)) {
            Ack.m(Fw).c(2, "[Response] {0}", new string[]{http.F()});

            AUm log = new AUm();
            
            if (!Any.Rx(FL)) {
              log.gE("\t[Connection: ").gE(FL).gE("]\t");
            }
            
            log.gE("[Request]\r\n[HTTP Headers]\r\n");
            log.gE("HTTP Auth Scheme: ").gE(http.G());
            log.gE("\r\nUser: ").gE(http.t());
            log.gE("\r\nPassword: ").gE(Any.s(http.v(), ".", "*")).gE("\r\n");

            // 4 is the same value that "ntlm" maps to above. The note about the credential cache
            // is added only when both user and password fail the Any.Rx check.
            if (http.G() == 4 && Any.Rx(http.t()) && Any.Rx(http.v())) {
              log.gE("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
              if (statusCode == 401) {
                log.gE("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
              }
            }
            
            // Sent headers are passed through MaskAuthorizationHeaders before logging.
            log.gE(MaskAuthorizationHeaders(http.ky("SentHeaders")));
            // Raw body bytes are logged only when ckd is set or ckf is at least 4.
            if (ckd || ckf >= 4) {
              byte[] sentData = http.a();
              if (sentData != null) {
                log.gE(Any.QO(sentData));
              }
            }
            log.gE("\r\n");
            Ack.m(Fw).I(3, log.ToString());
            // The same buffer is reused for the response block after being reset with G(0).
            log.G(0);
			
            if (!Any.Rx(FL)) {
              log.gE("\t[Connection: " + FL + "]\t");
            }
            log.gE("[Response]\r\n[HTTP Headers]\r\n").gE(http.F()).gE("\r\n").gE(http.j());
            if (ckd || ckf >= 4) {
              byte[] receivedData = http.p();
              if (receivedData != null) {
                log.gE(Any.QO(receivedData));
              }
            }
            Ack.m(Fw).I(3, log.ToString());
          }
          http.Dispose();
        }
      }
    }

    /// <summary>
    /// Replaces the value of each Authorization or Proxy-Authorization line with " ****", matching
    /// names case-insensitively after trimming. For example, "Authorization: Basic abc" becomes
    /// "Authorization: ****". Lines whose colon is missing or comes first are kept unchanged.
    /// </summary>
    private static string MaskAuthorizationHeaders(string headers) {
      if (string.IsNullOrEmpty(headers)) {
        return headers;
      }

      string[] lines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);
      for (int n = 0; n < lines.Length; n++) {
        int colon = lines[n].IndexOf(':');
        if (colon > 0) {
          string name = lines[n].Substring(0, colon).Trim();
          if (name.Equals("Authorization", StringComparison.OrdinalIgnoreCase) || name.Equals("Proxy-Authorization", StringComparison.OrdinalIgnoreCase)) {
            lines[n] = lines[n].Substring(0, colon + 1) + " ****";
          }
        }
      }

      return string.Join("\r\n", lines);
    }
    
    /// <summary>
    /// Returns the first part starting with "charset" that splits into exactly two pieces around
    /// "=". For example, "text/html; charset=utf-8" gives "utf-8". The result is "" for null, empty
    /// or charset-free input.
    /// </summary>
    public string k(string contentType) {
      string charset = "";
      
      if (contentType != null && contentType != "") {
        string[] parts = AUB.I(contentType, ";");
        for (int n = 0; n < parts.Length; n++) {
          string part = parts[n].Trim();
          if (part.ToLower().StartsWith("charset")) {
            string[] pair = AUB.I(part, "=");
            if (pair.Length == 2) {
              charset = pair[1].Trim();
              break;
            }
          }
        }
      }

      string result = charset;
      return result;
    }
    
    /// <summary>
    /// Builds "HTTP/&lt;version&gt; &lt;code&gt; &lt;description&gt;", for example "HTTP/1.1 200
    /// OK". Before any status callback it gives "HTTP/1.1 0 " with a trailing space. The initial
    /// 999 is always overwritten.
    /// </summary>
    public override string gM() {
      int code = 999;
      AUm status = new AUm();
      status.gE("HTTP/");
      status.gE(httpVersion);
      status.gE(" ");
      code = statusCode;
      status.gE(code);
      status.gE(" ");
      status.gE(statusDescription);
      
      string result = status.ToString();
      return result;
    }
    
    public override string gf() {
      int code = 999;
      AUm status = new AUm();
      status.gE("HTTP/");
      status.gE(httpVersion);
      status.gE(" ");
      code = statusCode;
      status.gE(code);
      status.gE(" ");
      status.gE(statusDescription);
      
      string result = status.ToString();
      return result;
    }
    
    public override int gw() {
      int code = statusCode;
      return code;
    }
    
    /// <summary>
    /// Works only after the response headers have been stored in cjz under lowercase names. Any
    /// value that is not a string, such as a missing entry, yields null.
    /// </summary>
    public override string gN() {
      object value = cjz.t("content-type");
      string contentType;
      
      if (value is string) {
        contentType = (string) value;
      } else {
        contentType = null;
      }

      return contentType;
    }
    
    public override string gV() {
      string text = this.g;
      return text;
    }
    
    public override byte[] gg() {
      byte[] data = this.V;
      return data;
    }
    
    /// <summary>
    /// The stream is built from the decoded text converted back with FF, so its bytes can differ
    /// from the raw bytes in V when another charset was used to decode.
    /// </summary>
    public override System.IO.Stream gD() {
      System.IO.Stream stream;
      
      if (this.g != null) {
        stream = new MemoryStream(Any.kJ(this.g, this.FF));
      } else {
        stream = null;
      }
      
      return stream;
    }
    
    /// <summary>
    /// The boundary is created lazily inside the loop, only when at least one field exists and P
    /// fails the Any.Rx check. This happens before the first use of B.
    /// </summary>
    private string BuildFormData(Ahn fields) {
      AUm form = new AUm();
      AhU iterator = fields.j();

      for (; iterator.VE(); ) {
        string name = (string) iterator.Nz();
        // Form parts use bare line feeds, with a blank line between headers and value. Each part
        // is followed by the boundary.
        string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
        if (Any.Rx(base.P)) {
          CreateBoundary();
        }

        form.gE(disposition);
        // Each value is passed through Any.RO before being appended.
        form.gE(Any.RO((string) fields.t(name)));
        form.gE('\n');
        form.gE(Any.ko(B, this.FF));
        form.gE('\n');
      }
      
      string result = form.ToString();
      return result;
    }
    
    /// <summary>
    /// Appends one file part to cka: a disposition header naming the field and file with an
    /// octet-stream type, the file bytes, then byte 10, B and byte 10. Example: with cka at 100
    /// bytes and a 40-byte header, the header occupies bytes 100 to 139 and the content starts at
    /// 140.
    /// </summary>
    public override void wT(string name, string fileName) {
      string file = fileName;
      string field = name;
      string disposition = "Content-Disposition: form-data; name=\"" + field + "\"; filename=\"" +
          file + "\"\nContent-Type: application/octet-stream\n\n";
          
      // offset records cka's length before this part, so a failed read can truncate back to it.
      int offset = cka.Length;
      
      if (Any.Rx(base.P)) {
        CreateBoundary();
      }

      byte[] header = Any.kJ(disposition, this.FF);
      cka = t(cka, cka.Length + header.Length);
      this.k(header, cka, offset);
      
      byte[] content = new byte[0];
      try {
        // A file that cannot be read removes its part again and fails the upload.
        content = Any.m(base.L, file);
      } catch (System.Exception ex) {
        cka = t(cka, offset);
        throw new Anj(ex);
      }
      offset = cka.Length;
      cka = t(cka, cka.Length + content.Length);
      this.k(content, cka, offset);

      offset = cka.Length;
      cka = t(cka, (cka.Length + B.Length) + 2);
      cka[offset] = 10;
      this.k(B, cka, offset + 1);
      cka[B.Length + offset + 1] = 10;
    }
    
    /// <summary>
    /// This and the other VD callbacks forward to eventSink first, so the sink sees each event
    /// before local state changes.
    /// </summary>
    public void Xh(int code, string description) {
      if (eventSink != null) {
        eventSink.Xh(code, description);
      }
      statusCode = code;
      statusDescription = description;
    }
    
    public void q(string text, int code, string description) {
      if (eventSink != null) {
        eventSink.q(text, code, description);
      }
    }
    
    public void Xi(int code, string description) {
      if (eventSink != null) {
        eventSink.Xi(code, description);
      }
    }
    
    public void fw(int value) {
      if (eventSink != null) {
        eventSink.fw(value);
      }
    }
    
    public void Xq(int code, string description) {
      if (eventSink != null) {
        eventSink.Xq(code, description);
      }

      // The status from this callback is recorded only when Any.Q() is false. K and Xh always
      // record it.
      if (!Any.Q()) {
        statusCode = code;
        statusDescription = description;
      }
    }
    
    public void XK(string name, string value) {
      if (eventSink != null) {
        eventSink.XK(name, value);
      }
    }
    
    public void XS(string location, bool[] accept) {
      if (eventSink != null) {
        eventSink.XS(location, accept);
      }

      // When a is set, the client is told to accept, and the headers and cookies gathered so far
      // are cleared. Only those from the final response remain.
      if (a) {
        accept[0] = true;
        cjz.Clear();
        cjy.Clear();
      }
    }
    
    /// <summary>
    /// Builds a cookie string such as "abc; path=/; secure", adding the expires, domain and path
    /// attributes only when each passes the Any.Rx check. A name seen once maps to a string; a
    /// repeated name switches to an AhD list holding every value in order.
    /// </summary>
    public void f(string name, string value, string expires, string domain, string path, bool secure) {
      if (eventSink != null) {
        eventSink.f(name, value, expires, domain, path, secure);
      }

      string cookie = value;
      if (!Any.Rx(expires)) {
        cookie = cookie + "; expires=" + expires;
      }

      if (!Any.Rx(domain)) {
        cookie = cookie + "; domain=" + domain;
      }

      if (!Any.Rx(path)) {
        cookie = cookie + "; path=" + path;
      }

      if (secure) {
        cookie = cookie + "; secure";
      }

      if (cjy.ContainsKey(name)) {
        if (cjy.t(name) is AhD) {
          ((AhD)cjy.t(name)).Add(cookie);
        } else {
          AhD values = new AhD();
          values.Add(cjy.t(name));
          values.Add(cookie);
          // The single string entry is removed before the list is stored under the same name, so
          // the key holds only the list.
          cjy.B(name);
          cjy.G(name, values);
        }
      } else {
        cjy.G(name, cookie);
      }
    }
    
    public void K(string version, int code, string description) {
      if (eventSink != null) {
        eventSink.K(version, code, description);
      }
      
      httpVersion = version;
      statusCode = code;
      statusDescription = description;
    }
    
    public void fN(int value) {
      if (eventSink != null) {
        eventSink.fN(value);
      }
    }
    
    public void b(int direction, long bytesTransferred, int percentDone, byte[] data) {
      if (eventSink != null) {
        eventSink.b(direction, bytesTransferred, percentDone, data);
      }
    }
    
    public void ff(string message) {
      if (eventSink != null) {
        eventSink.ff(message);
      }

      this.messages.Add(message);
    }
    
    /// <summary>
    /// AxU.G decides acceptance from the current accept[0]. If it throws, the earlier value stands.
    /// The sink can still change accept[0] afterwards, and the issuer and subject are stored in FE
    /// and Fx.
    /// </summary>
    public void P(byte[] certificate, string subject, string issuer, string status, bool[] accept) {
      try {
        accept[0] = AxU.G(base.L, certificate, accept[0]);
      } catch (System.Exception) {
      }

      if (eventSink != null) {
        eventSink.P(certificate, subject, issuer, status, accept);
      }

      serverCertificate = certificate;
      FE = issuer;
      this.Fx = subject;
    }

    /// <summary>
    /// Returns a new array of the given length holding a copy of source. Extra space is zero-filled
    /// and a shorter length truncates. Callers always reassign the result, since the source array
    /// is not changed.
    /// </summary>
    public byte[] t(byte[] source, int length) {
      byte[] resized = new byte[length];
      int count = length < source.Length ? length : source.Length;

      for (int n = 0; n < count; n++) {
        resized[n] = source[n];
      }
      
      byte[] result;
      result = resized;
      return result;
    }
    
    /// <summary>
    /// Copies source into target at offset, stopping at target's end. A target sized too small
    /// therefore silently loses the tail instead of throwing.
    /// </summary>
    public void k(byte[] source, byte[] target, int offset) {
      int count = target.Length - offset;
      count = count < source.Length ? count : source.Length;
      for (int n = 0; n < count; n++) {
        target[offset + n] = source[n];
      }
    }

    /// <summary>
    /// Returns this class's L string, not base.L, which is why the UserAgent setting in DO uses it.
    /// </summary>
    public string s() {
      string userAgent = L;
      return userAgent;
    }

    #endregion

  }

}
