/*
 * Runs HTTP requests for one session. Each public action sets the URL through dv and then runs dl,
 * which loops over four steps until no redirect or authentication retry is left: build the
 * authorization headers, send with H, read the reply, and decide whether to try again. H either
 * writes the request to the base socket and lets ReadResponse drive the m callback through the
 * status line, the headers and a chunked, length-framed or close-framed body with optional gzip or
 * deflate decoding, or hands the request to HttpWebRequest in SendWithPlatformClient. Both paths
 * pass every response header to ProcessHeader, which stores headers and cookies, captures Location
 * and challenge values and picks the body framing. CheckStatus then raises the error codes that dl
 * reads through aei to choose between a redirect, an auth retry or closing the connection. The
 * fields currentAction, responseState, transferMode and readMode carry this state across
 * callbacks, so calls must follow that order.
 */
namespace CertificateHelpers {
  /// <summary>
  /// Also uses protected state held by TransferBase: base.K is the upload stream, ahk an attached
  /// file name, ahl the file path read by GetAppendOffset, aft decides whether the upload stream is
  /// closed after sending, and ahm is the server auth scheme value.
  /// </summary>
  internal class HttpSession : TransferBase {
    /// <summary>
    /// Action running in dl: 1 GET, 2 POST, 3 HEAD, 4 reset, 5 PUT, 6 DELETE, and 0 when idle.
    /// While it is non-zero, dl refuses another action with error 143. CheckStatus sets it to 1
    /// when a 303 turns the request into a GET.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Progress through one reply, shared by m and ReadResponse: 0 waiting for a status line, 1
    /// reading headers, 2 reading the body, 3 finished.
    /// </summary>
    protected internal int responseState = 0;
    /// <summary>
    /// Body framing taken from the headers: 0 none seen, so the body runs until the connection
    /// ends; 1 Content-Length; 2 expecting a chunk size line; 3 inside a chunk; 4 reading the
    /// chunked trailer.
    /// </summary>
    private int transferMode = 0;
    /// <summary>
    /// Where body bytes go: 1 into transferredData, 2 through q to the output file, and 0 after a
    /// file write has failed, so later bytes are only counted.
    /// </summary>
    protected internal int readMode = 0;
    /// <summary>
    /// Bytes still expected for the current Content-Length body or the current chunk. The body
    /// branch of m decrements it, and UpdateReceiveState changes mode when it reaches zero.
    /// </summary>
    private long contentRemaining = 0;
    /// <summary>
    /// Raw body bytes received in this attempt, which is the compressed size while decoding. It is
    /// reported in progress events and compared against transferredDataLimit.
    /// </summary>
    private long bytesTransferred = 0;
    private bool keepAlive = false;
    /// <summary>
    /// Set for auth schemes 4 and 5 and whenever a challenge is parsed. It keeps f from adding
    /// 'Connection: close', so a handshake can continue on the same connection.
    /// </summary>
    private bool keepConnectionForAuth = false;
    private bool allowCompression = true;
    private bool useChunkedEncoding = false;
    private string url = "";
    private string urlScheme = "";
    private string urlServer = "";
    private string urlPath = "";
    private UrlEncoder urlEncoder = null;
    /// <summary>
    /// encodeUrl applies to URLs given through dv, encodeRedirectLocation to Location values, and
    /// encodeQueryString to the query part of either; see the end of ParseUrl.
    /// </summary>
    private bool encodeUrl = false;
    private bool encodeQueryString = true;
    private bool encodeRedirectLocation = false;
    private bool getOn302Redirect = false;
    /// <summary>
    /// 0 never follows a Location, 1 always follows it, 2 follows only when the new URL keeps the
    /// same scheme (see HandleRedirect).
    /// </summary>
    private int followRedirects = 0;
    /// <summary>
    /// Location captured from a 3xx reply. While it is non-empty, body bytes are counted but
    /// discarded, and the start and end events for receiving are skipped.
    /// </summary>
    private string redirectLocation = "";
    private string user = "";
    private string password = "";
    private string authorization = "";
    private string acceptTypes = "";
    private string acceptEncoding = "gzip, deflate";
    private string fromAddress = "";
    private string ifModifiedSince = "";
    private string referer = "";
    private string pragma = "";
    private string otherHeaders = "";
    private string statusLine = "";
    private string httpVersion = "1.1";
    private string userAgent = "/n software IPWorks HTTP/S Component - www.nsoftware.com";
    private bool usePlatformClient = false;
    private bool aborted = false;
    private bool authChallenged = false;
    private bool fireProxyTransfer = true;
    private bool appendToFile = false;
    /// <summary>
    /// Number of auth retries in the current action. Digest retries only when it is 0, and
    /// ShouldSendBody holds a Digest body back until it is positive.
    /// </summary>
    private int authAttempts = 0;
    private string wwwAuthenticate = "";
    private string proxyAuthenticate = "";
    private string challengeScheme = "NTLM";
    /// <summary>
    /// Token that follows the scheme name in the last NTLM or Negotiate challenge. It is empty
    /// before the first challenge and when the challenge carries no token.
    /// </summary>
    private string challengeData = "";
    /// <summary>
    /// When true, NTLM and Negotiate headers are built only after a WWW-Authenticate challenge
    /// arrives; when false, the first request already carries one.
    /// </summary>
    private bool authenticateAfterHeader = true;
    /// <summary>
    /// When true, the socket path holds the request body back until the auth handshake has
    /// progressed; see ShouldSendBody.
    /// </summary>
    private bool postDataAfterNegotiate = true;
    private bool keepCookiesOnUrlChange = false;
    private bool proxyAuthenticateAfterHeader = true;
    private DigestAuthenticator digestAuth = new DigestAuthenticator();
    private DigestAuthenticator proxyDigestAuth = new DigestAuthenticator();
    private int urlPort = 80;
    private int defaultPort = 80;
    protected internal string defaultScheme = "http";
    /// <summary>
    /// Request body. ResetState resets it to StreamBase.m, and so does a 303 that turns the action
    /// into GET.
    /// </summary>
    private byte[] postData = StreamBase.m;
    private string range = "";
    private string contentType = "";
    private string returnedContentType = "";
    private string firewallScheme = "";
    private string methodOverride = "";
    private string currentMethod = "";
    /// <summary>
    /// Maximum number of body bytes kept in transferredData; 0 means no limit. Bytes past the limit
    /// are still counted in bytesTransferred.
    /// </summary>
    private long transferredDataLimit = 0;
    /// <summary>
    /// Last request head as bytes, produced by n. It is written to the socket and read back by the
    /// SentHeaders setting.
    /// </summary>
    protected internal byte[] sentData = null;
    /// <summary>
    /// Non-null only while TransferredRequest is on. o and the platform upload loops append
    /// outgoing bytes to it, and w clears it at every attempt.
    /// </summary>
    protected internal ByteBuffer requestLog = null;
    private HeaderList cookies = new HeaderList();
    /// <summary>
    /// One-shot Cookie value from the HttpCookies setting. f sends it in place of the stored
    /// cookies and then empties it.
    /// </summary>
    private string cookieHeader = "";
    private ByteBuffer transferredHeaders = new ByteBuffer();
    private ByteBuffer transferredData = new ByteBuffer();
    protected internal ProxySettings proxy = new ProxySettings();
    private HttpEvents events = null;
    /// <summary>
    /// -1 means no limit on stored cookies; see bw.
    /// </summary>
    private int maxCookies = -1;
    /// <summary>
    /// -1 means no limit on stored headers; see I(name, value).
    /// </summary>
    private int maxHeaders = -1;
    private bool headerDropped = false;
    protected internal HeaderList headers = new HeaderList();
    private GzipDecompressor decompressor = null;
    /// <summary>
    /// -1 until a Content-Encoding header names gzip (ie.d) or deflate (ie.k).
    /// </summary>
    private int compressionType = -1;
    private ByteAccumulator decompressedData = null;
    private byte[] decompressBuffer = StreamBase.m;
    private bool gzipHeaderParsed = false;
    /// <summary>
    /// Collects the bytes of a gzip member header across reads until the whole header is present.
    /// It is cleared once the header has been parsed.
    /// </summary>
    private ByteBuffer gzipHeaderBuffer = new ByteBuffer();
    /// <summary>
    /// When true, f puts the whole url string in the request line and leaves out the generated Host
    /// header.
    /// </summary>
    private bool absoluteUri = false;
    /// <summary>
    /// With the default of 20, dl follows 20 redirects, and HandleRedirect reports error 310 on the
    /// 21st.
    /// </summary>
    private int maxRedirectAttempts = 20;
    /// <summary>
    /// Buffer size, and so the maximum chunk length, used by UploadData in chunked mode. A value of
    /// 0 or less falls back to 8192.
    /// </summary>
    private int chunkSize = 16384;
    protected internal string httpScheme = "HTTP";
    protected internal string httpsScheme = "HTTPS";
    private bool allowIdenticalRedirectUrl = false;
    /// <summary>
    /// Set by BuildAuthorization when the Negotiate token is judged final. ShouldSendBody then lets
    /// the body go out.
    /// </summary>
    private bool negotiateComplete = false;
    /// <summary>
    /// Comma-separated header names whose values are masked when SentHeaders is read.
    /// </summary>
    private string secureHeaderFields = "";
    /// <summary>
    /// The property is looked up once per process and cached in these two fields. Looking it up by
    /// name lets the code run where HttpWebRequest has no ServerCertificateValidationCallback.
    /// </summary>
    private static bool certificateCallbackChecked = false;
    private static System.Reflection.PropertyInfo certificateCallbackProperty = null;

    /// <summary>
    /// The event sink is taken from owner only when owner implements HttpEvents; otherwise every
    /// event method below does nothing. ResetState runs after the field defaults are in place,
    /// because it copies defaultPort and defaultScheme.
    /// </summary>
    public HttpSession(object owner, object context) : base(owner, context) {
      if (owner is HttpEvents) {
        events = (HttpEvents)owner;
      }

      // Shared encoder used by v. v switches its '/' and '=' settings on every call.
      urlEncoder = new UrlEncoder(null, context);
      urlEncoder.u(3);
      urlEncoder.A('&', true);
      this.ti(false);
      base.h = 80;
      this.ResetState();
      Et(262144);
      EE(262144);
    }

    /// <summary>
    /// Disposes the URL encoder before handing over to the base dispose.
    /// </summary>
    public override void t(bool disposing) {
      if (urlEncoder != null) {
        urlEncoder.Dispose();
      }

      base.t(disposing);
    }

    /// <summary>
    /// Turning keep-alive off while Sk() is true calls z() at once instead of waiting for the next
    /// request.
    /// </summary>
    public void b(bool value) {
      keepAlive = value;
      if (!value && Sk()) {
        ((SocketBase)this).z();
      }
    }

    public bool M() {
      return keepAlive;
    }

    /// <summary>
    /// Byte range text without the 'bytes=' prefix, such as '0-499'. f sends it only for HTTP 1.1,
    /// and CheckStatus then requires a 206 reply; null is stored as empty.
    /// </summary>
    public void A(string value) {
      range = value != null ? value : "";
    }

    /// <summary>
    /// Each of these action methods sets the URL through dv and then runs dR with an action code.
    /// This one issues DELETE (6).
    /// </summary>
    public virtual void H(string address) {
      dv(address);
      this.dR(6);
    }

    /// <summary>
    /// Issues GET (action 1).
    /// </summary>
    public virtual void CY(string address) {
      dv(address);
      this.dR(1);
    }

    /// <summary>
    /// Issues HEAD (action 3). ReadResponse stops once the headers are complete, without waiting
    /// for a body.
    /// </summary>
    public void I(string address) {
      dv(address);
      this.dR(3);
    }

    /// <summary>
    /// Sets aborted before the base abort, so that CheckAbort in the platform-client loops also
    /// aborts the HttpWebRequest.
    /// </summary>
    public override void Cq() {
      aborted = true;
      base.Cq();
    }

    /// <summary>
    /// Issues POST (action 2). The body is sent even when it is empty, with Content-Length 0.
    /// </summary>
    public virtual void Ca(string address) {
      dv(address);
      this.dR(2);
    }

    /// <summary>
    /// Issues PUT (action 5), sending the body the same way as POST.
    /// </summary>
    public virtual void Ch(string address) {
      dv(address);
      this.dR(5);
    }

    /// <summary>
    /// Searches linearly with Cookie.Equals and returns -1 when no stored cookie matches. bw uses
    /// the result to choose between replacing and appending.
    /// </summary>
    public int w(Cookie cookie) {
      for (int index = 0; index < cookies.j(); index++) {
        if (cookie.Equals(cookies.M(index))) {
          return index;
        }
      }

      return -1;
    }

    /// <summary>
    /// Runs when dv moves to another server or port. Unless DontClearCookiesOnUrlChange is set,
    /// only cookies for which b() is true are kept.
    /// </summary>
    public void L() {
      if (keepCookiesOnUrlChange || cookies.j() == 0) {
        return;
      }

      HeaderList kept = new HeaderList();
      for (int index = 0; index < cookies.j(); index++) {
        Cookie cookie = (Cookie)cookies.D(index);
        if (cookie.b()) {
          kept.O(cookie);
        }
      }

      cookies = kept;
    }

    /// <summary>
    /// A non-null stream clears ahk, so an attached file name set earlier is not used for the
    /// upload.
    /// </summary>
    public void R(InputStream stream) {
      this.P(stream);
      if (stream != null) {
        ahk = "";
      }
    }

    private void ConfigureFirewall(string scheme) {
      if (firewallScheme.Length != 0 && scheme.Length == 0) {
        this.V();
      }

      firewallScheme = scheme;
      if (((TcpClientBase)this).I == null) {
        ((TcpClientBase)this).I = new ProxyOptions();
      }

      ((TcpClientBase)this).I.G(GetFirewallHost(scheme));
      ((TcpClientBase)this).I.x(GetFirewallPort(scheme));
      string host = ((TcpClientBase)this).I.G();
      int port = ((TcpClientBase)this).I.e();
      if (host.Length == 0 || port == 0) {
        ((TcpClientBase)this).I.A(0);
      } else if (scheme.Equals("http")) {
        ((TcpClientBase)this).I.A(7);
      } else if (scheme.Equals("https")) {
        ((TcpClientBase)this).I.A(1);
      } else if (scheme.Equals("socks")) {
        ((TcpClientBase)this).I.A(3);
      } else {
        ((TcpClientBase)this).I.A(0);
      }
    }

    /// <summary>
    /// Reads ';'-separated entries from ProxySettings.s(ahc), and the first match wins. A bare
    /// 'host:port' entry serves every scheme except socks, and 'scheme=host:port' serves only that
    /// scheme. For example, with 'http=gw:8080;socks=sk:1080', scheme 'socks' gives 'sk'.
    /// </summary>
    private string GetFirewallHost(string scheme) {
      if (!ProxySettings.n(ahc)) {
        return "";
      }

      StringTokenizer tokenizer = new StringTokenizer(ProxySettings.s(ahc), ";");
      while (tokenizer.D()) {
        string entry = tokenizer.F();
        int equalsIndex = entry.IndexOf("=");
        int colonIndex = entry.IndexOf(":");
        if (equalsIndex < 0 && colonIndex > -1 && !scheme.Equals("socks")) {
          return StringUtil.a(entry, 0, colonIndex);
        }

        if (colonIndex > -1 && entry.StartsWith(scheme + "=")) {
          return StringUtil.a(entry, equalsIndex + 1, colonIndex);
        }
      }

      return "";
    }

    /// <summary>
    /// Uses the same matching rules as GetFirewallHost but returns the number after the colon, so
    /// with that example 'http' gives 8080. A non-numeric port makes int.Parse throw.
    /// </summary>
    private int GetFirewallPort(string scheme) {
      if (!ProxySettings.n(ahc)) {
        return 0;
      }

      StringTokenizer tokenizer = new StringTokenizer(ProxySettings.s(ahc), ";");
      while (tokenizer.D()) {
        string entry = tokenizer.F();
        int equalsIndex = entry.IndexOf("=");
        int colonIndex = entry.IndexOf(":");
        if (colonIndex > -1 && ((equalsIndex < 0 && !scheme.Equals("socks")) || entry.StartsWith(scheme + "="))) {
          return int.Parse(StringUtil.k(entry, colonIndex + 1));
        }
      }

      return 0;
    }

    /// <summary>
    /// Tries the given scheme first and falls back to socks when no firewall type came out of it.
    /// For http, the host and port are moved into the proxy settings and the firewall type is set
    /// to 0, so the request goes out in proxy form with an absolute request line.
    /// </summary>
    public void P(string scheme) {
      this.ConfigureFirewall(scheme);
      if (((TcpClientBase)this).I.L() == 0) {
        this.ConfigureFirewall("socks");
      } else if (scheme.Equals("http")) {
        proxy.D(((TcpClientBase)this).I.G());
        proxy.O(((TcpClientBase)this).I.e());
        ((TcpClientBase)this).I.A(0);
      }
    }

    /// <summary>
    /// Checks the URL and decides where the socket connects: to the proxy itself, to the origin
    /// server, or to the origin through a tunnelling firewall. It throws 152 when there is no
    /// server, and 153 for a scheme other than HTTP or HTTPS, or for HTTPS when ahb is false.
    /// </summary>
    private void PrepareConnection() {
      if (urlServer.Length == 0) {
        throw new HttpException(152, "No server specified in URL.");
      }

      if (!StringUtil.l(urlScheme, httpScheme)) {
        if (!StringUtil.l(urlScheme, httpsScheme)) {
          throw new HttpException(153, "Specified URLScheme (" + urlScheme + ") is invalid.");
        }

        if (!ahb) {
          throw new HttpException(153, "Specified URLScheme (" + urlScheme + ") is invalid: this edition does not support SSL URLs.");
        }
      }

      if (proxy.D()) {
        this.P(urlScheme);
      }

      // In every proxy mode except 3, a configured proxy is the connection target and the firewall
      // type is set to 0. Mode 3 connects to the origin and tunnels through the firewall set up
      // further down.
      if (proxy.P().Length > 0 && proxy.L(StringUtil.l(urlScheme, httpsScheme)) != 3) {
        ((TcpClientBase)this).I.A(0);
        this.tl(proxy.P());
        tQ(proxy.c());
      } else {
        this.tl(urlServer);
        tQ(urlPort);
      }

      if (!StringUtil.Uv(userAgent)) {
        ((TcpClientBase)this).I.z(userAgent);
      }

      // to(3) is used for plain HTTP and to(1) for HTTPS; proxy modes 1 and 2 below override this
      // choice.
      if (StringUtil.l(urlScheme, httpScheme)) {
        to(3);
      } else if (ahb && StringUtil.l(urlScheme, httpsScheme)) {
        to(1);
      } else {
        throw new HttpException(153, "Specified URLScheme is invalid.");
      }

      if (proxy.P().Length > 0) {
        switch (proxy.L(StringUtil.l(urlScheme, httpsScheme))) {
          case 1:
            to(1);
            break;
          case 2:
            to(3);
            break;
          // Mode 3 maps the proxy auth scheme onto a firewall type: 0 and 3 give 1, 1 gives 8 with
          // the URL path from z(), 4 gives 4 and 5 gives 5. Any other scheme leaves the type as it
          // was. The proxy host, port, user and password are then copied in every case.
          case 3:
            switch (proxy.e()) {
              case 0:
              case 3:
                ((TcpClientBase)this).I.A(1);
                break;
              case 1:
                ((TcpClientBase)this).I.A(8);
                ((TcpClientBase)this).I.n(z());
                break;
              case 4:
                ((TcpClientBase)this).I.A(4);
                break;
              case 5:
                ((TcpClientBase)this).I.A(5);
                break;
            }
            ((TcpClientBase)this).I.G(proxy.P());
            ((TcpClientBase)this).I.x(proxy.c());
            ((TcpClientBase)this).I.c(proxy.M());
            ((TcpClientBase)this).I.H(proxy.T());
            break;
        }
      }
    }

    /// <summary>
    /// Builds the full request head, request line included, as the socket path sends it through n.
    /// </summary>
    public string T(string method) {
      return f(method, true);
    }

    /// <summary>
    /// Builds the request head as CRLF-terminated lines and stores method in currentMethod for the
    /// Digest calculation. For example, GET with urlServer 'host', port 8080 and no proxy gives
    /// 'GET /path HTTP/1.1' followed by 'Host: host:8080'.
    /// </summary>
    public string f(string method, bool includeRequestLine) {
      currentMethod = method;
      // The port counts as default when it is 80, or 443 once Sj() is not 3. A default port is
      // left out of the Host header and of the proxy request line.
      bool defaultPortUsed = urlPort == 80;
      if (Sj() != 3) {
        defaultPortUsed = urlPort == 443;
      }

      StringBuilderEx request = new StringBuilderEx();
      if (includeRequestLine) {
        request.dS(method + " ");
        if (proxy.P().Length > 0) {
          request.dS(urlScheme + "://" + urlServer);
          if (!defaultPortUsed) {
            request.dS(":" + urlPort);
          }
        }

        // absoluteUri writes the whole url string here instead of urlPath.
        if (absoluteUri) {
          request.dS(url);
        } else {
          request.dS(urlPath);
        }

        request.dS(" HTTP/" + httpVersion + "\r\n");
      }

      // A Host header in otherHeaders is detected only when otherHeaders begins with it, by
      // comparing its first five characters with 'host:'. In that case the generated Host line is
      // skipped.
      string prefix = otherHeaders.Length > 4 ? StringUtil.a(otherHeaders, 0, 5) : "";
      bool hostGiven = StringUtil.l(prefix, "host:");
      if (!hostGiven && !absoluteUri) {
        request.dS("Host: " + urlServer);
        if (!defaultPortUsed) {
          request.dS(":" + urlPort);
        }

        request.dS("\r\n");
      }

      if (authorization.Length > 0) {
        request.dS("Authorization: " + authorization + "\r\n");
      }

      if (proxy.x().Length > 0) {
        request.dS("Proxy-Authorization: " + proxy.x() + "\r\n");
      }

      if (acceptTypes.Length > 0) {
        request.dS("Accept: " + acceptTypes + "\r\n");
      }

      if (allowCompression && acceptEncoding.Length > 0) {
        request.dS("Accept-Encoding: " + acceptEncoding + "\r\n");
      }

      if (fromAddress.Length > 0) {
        request.dS("From: " + fromAddress + "\r\n");
      }

      if (userAgent.Length > 0) {
        request.dS("User-Agent: " + userAgent + "\r\n");
      }

      if (ifModifiedSince.Length > 0) {
        request.dS("If-Modified-Since: " + ifModifiedSince + "\r\n");
      }

      if (referer.Length > 0) {
        request.dS("Referer: " + referer + "\r\n");
      }

      if (pragma.Length > 0) {
        request.dS("Pragma: " + pragma + "\r\n");
      }

      // Range is sent only for HTTP 1.1. 'Connection: close' is added unless keep-alive, an auth
      // handshake or a proxy needs the connection; for 1.0 keep-alive has to be asked for
      // explicitly.
      if (httpVersion.Equals("1.1")) {
        if (range.Length > 0) {
          request.dS("Range: bytes=" + range + "\r\n");
        }

        if (!keepAlive && !keepConnectionForAuth && proxy.P().Length == 0) {
          request.dS("Connection: close\r\n");
        }
      } else {
        if (httpVersion.Equals("1.0")) {
          if (keepAlive) {
            request.dS("Connection: Keep-Alive\r\n");
          }
        }
      }

      // The one-shot cookieHeader takes the place of the stored cookies and is cleared once used.
      // The next request then falls back to the stored list joined with '; '.
      if (cookieHeader.Length > 0) {
        request.dS("Cookie: ").dS(cookieHeader).dS("\r\n");
        cookieHeader = "";
      } else {
        if (cookies.j() > 0) {
          request.dS("Cookie: ").dS(this.bH(0).ToString());
          int count = cookies.j();
          for (int index = 1; index < count; index++) {
            request.dS("; ").dS(this.bH(index).ToString());
          }

          request.dS("\r\n");
        }
      }

      // y is a subclass hook that can add lines before the body headers.
      y(request);
      // A request has a body when there is post data, an upload stream or an attached file, or
      // when the action is POST or PUT; those two therefore always send a length header.
      bool noBody = (postData == null || postData.Length <= 0) && base.K == null && (ahk == null || ahk.Length <= 0) && currentAction != 2 && currentAction != 5;
      if (!noBody) {
        // While the auth handshake is still underway the body is held back and 'Content-Length: 0'
        // is sent instead; see ShouldSendBody.
        if (!ShouldSendBody()) {
          request.dS("Content-Length: 0\r\n");
        } else {
          if (contentType.Length > 0) {
            request.dS("Content-Type: " + contentType + "\r\n");
          }

          if (useChunkedEncoding) {
            request.dS("Transfer-Encoding: chunked\r\n");
          } else {
            // The length is the post data plus I(). For example, 100 bytes of post data and an I()
            // of 2048 give 'Content-Length: 2148'.
            long length = postData.Length + I();
            request.dS("Content-Length: " + length + "\r\n");
          }
        }
      }

      // otherHeaders is appended verbatim, so it must already end with CRLF; the final CRLF then
      // closes the head.
      if (otherHeaders.Length > 0) {
        request.dS(otherHeaders);
      }

      request.dS("\r\n");
      return request.w();
    }

    /// <summary>
    /// Decides whether the body goes out on this attempt. When postDataAfterNegotiate is on and the
    /// socket path is used, scheme 1 waits until an attempt has been challenged (authAttempts &gt;
    /// 0), schemes 4 and 5 wait for challenge data, and scheme 5 also sends once negotiateComplete
    /// is set. Every other scheme always sends.
    /// </summary>
    private bool ShouldSendBody() {
      if (!postDataAfterNegotiate) {
        return true;
      }

      if (usePlatformClient) {
        return true;
      }

      switch (ahm) {
        case 1:
          return authAttempts > 0;
        case 4:
        case 5:
          if (ahm == 5 && negotiateComplete) {
            return true;
          }

          return challengeData != null && challengeData.Length > 0;
        default:
          return true;
      }
    }

    /// <summary>
    /// Masks the values of the headers named in the comma-separated fieldList with '******', for
    /// the SentHeaders setting. A leading request line is kept when its line break comes before the
    /// first colon. The text is returned unchanged when nothing matched or any step throws.
    /// Otherwise it is rebuilt from the parsed headers, so its layout follows header.F() and
    /// header.Q(). Example: the field 'Authorization' turns 'Authorization: Basic xyz' into
    /// 'Authorization: ******'.
    /// </summary>
    private string MaskHeaders(string headerText, string fieldList) {
      if (StringUtil.Uv(fieldList)) {
        return headerText;
      }

      try {
        string[] fields = StringUtil.c(fieldList, ",", true);
        if (fields.Length == 0) {
          return headerText;
        }

        int lineEnd = headerText.IndexOf("\r\n");
        int colon = headerText.IndexOf(":");
        string firstLine = "";
        string headerBlock = headerText;
        if (lineEnd < colon) {
          firstLine = StringUtil.a(headerText, 0, lineEnd + "\r\n".Length);
          headerBlock = StringUtil.k(headerText, lineEnd + "\r\n".Length);
        }

        HeaderList parsed = new HeaderList();
        HeaderParser.R(parsed, headerBlock);
        bool masked = false;
        for (int index = 0; index < parsed.j(); index++) {
          HttpHeader header = (HttpHeader)parsed.D(index);
          for (int field = 0; field < fields.Length; field++) {
            if (header.u(fields[field])) {
              header.H("******");
              masked = true;
              break;
            }
          }
        }

        if (!masked) {
          return headerText;
        }

        StringBuilderEx result = new StringBuilderEx();
        result.dS(firstLine);
        for (int index = 0; index < parsed.j(); index++) {
          HttpHeader header = (HttpHeader)parsed.D(index);
          result.dS(header.F());
          result.dS(": ");
          result.dS(header.Q());
          result.dS("\r\n");
        }

        result.dS("\r\n");
        return result.w();
      }
      catch (System.Exception) {
        return headerText;
      }
    }

    /// <summary>
    /// Converts the request head to bytes with Base64Codec.H. H stores the result in sentData,
    /// which is both sent and shown by SentHeaders.
    /// </summary>
    protected internal byte[] n(string method) {
      return Base64Codec.H(T(method));
    }

    /// <summary>
    /// Empty hook that f calls before the body headers are appended, so subclasses can add lines to
    /// the request.
    /// </summary>
    protected internal virtual void y(StringBuilderEx request) {
    }

    /// <summary>
    /// Sends the request through HttpWebRequest instead of the socket. Settings, headers,
    /// credentials and proxy are mapped onto the request; the body is written, the response is
    /// read, and its status, headers and body go through the same events, ProcessHeader and
    /// CheckStatus as the socket path. Both network waits poll so that Cq can abort them.
    /// </summary>
    private void SendWithPlatformClient(string method, bool sendBody) {
      // A timeout of 0 becomes -1 on the request, which HttpWebRequest treats as no timeout.
      int timeout = this.s() * base.d;
      int protocols = 0;
      int configured = Co();
      int ssl3 = (int)System.Net.SecurityProtocolType.Ssl3;
      int tls10 = (int)System.Net.SecurityProtocolType.Tls;
      int tls11 = (int)System.Net.SecurityProtocolType.Tls11;
      int tls12 = (int)System.Net.SecurityProtocolType.Tls12;
      // Enables only protocols that are both set in Co() and defined by the running framework;
      // Tls11 and Tls12 are checked with Enum.IsDefined. ServicePointManager.SecurityProtocol is
      // process-wide, so the change affects other requests in the process. When nothing matches it
      // is left unchanged.
      if ((configured & ssl3) == ssl3) {
        protocols |= ssl3;
      }

      if ((configured & tls10) == tls10) {
        protocols |= tls10;
      }

      if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), tls11)) {
        if ((configured & tls11) == tls11) {
          protocols |= tls11;
        }
      }

      if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), tls12)) {
        if ((configured & tls12) == tls12) {
          protocols |= tls12;
        }
      }

      if (protocols != 0) {
        System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)protocols;
      }

      string requestUrl = urlScheme + "://" + urlServer + ":" + urlPort + urlPath;
      System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(requestUrl));
      request.Method = method;
      bool sendAuthorizationHeader = false;
      // Scheme 2 sends the preset authorization string as it is. With no user, schemes 4 and 5 use
      // the process default credentials, and any user name gives a NetworkCredential with base.T
      // as the domain. Only when none of these applies is the Authorization header built by f
      // copied, through sendAuthorizationHeader.
      if (ahm == 2) {
        request.Headers["Authorization"] = authorization;
      }

      if ((user == null || user.Length == 0) && (ahm == 4 || ahm == 5)) {
        request.Credentials = System.Net.CredentialCache.DefaultCredentials;
      }
      else if ((user != null) && (user.Length != 0)) {
        request.Credentials = new System.Net.NetworkCredential(user, password, base.T);
      }
      else if (ahm != 2) {
        sendAuthorizationHeader = true;
      }

      // AllowAutoRedirect is only on or off, so followRedirects 2 acts like 1 on this path.
      request.AllowAutoRedirect = !(followRedirects == 0);
      request.SendChunked = useChunkedEncoding;
      request.KeepAlive = keepAlive;
      // PreAuthenticate is on only when AuthenticateAfterHeader is off.
      request.PreAuthenticate = !authenticateAfterHeader;
      if (allowCompression) {
        request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
      }

      request.Timeout = timeout == 0 ? -1 : timeout;
      request.ReadWriteTimeout = timeout == 0 ? -1 : timeout;
      this.AttachCertificateCallback(request);
      if (contentType != null && contentType.Length > 0) {
        request.ContentType = contentType;
      }

      // With write buffering off, HttpWebRequest needs ContentLength or SendChunked set before the
      // body is written. SendChunked is set above, and ContentLength comes from the header copy
      // below.
      request.AllowWriteStreamBuffering = false;
      // n calls f, which empties cookieHeader. Saving and restoring it lets the later f(method,
      // false) include the same one-shot Cookie header.
      string pendingCookies = cookieHeader;
      sentData = n(method);
      cookieHeader = pendingCookies;
      HeaderList requestHeaders = new HeaderList();
      // The head without the request line is parsed back into a header list and mapped onto the
      // request.
      HeaderParser.R(requestHeaders, f(method, false));

      // Restricted headers are set through HttpWebRequest properties, because setting them through
      // Headers throws. Host, Connection, Transfer-Encoding and Proxy-Authorization are left to
      // the framework, and Authorization is copied only when sendAuthorizationHeader is set. Every
      // other header goes into Headers.
      foreach (HttpHeader header in requestHeaders) {
        switch (header.F()) {
          case "Authorization":
            if (sendAuthorizationHeader) {
              break;
            }

            continue;
          case "Connection":
          case "Host":
          case "Proxy-Authorization":
          case "Transfer-Encoding":
            continue;
          case "Accept":
            request.Accept = header.Q();
            continue;
          case "Content-Type":
            request.ContentType = header.Q();
            continue;
          case "Content-Length":
            request.ContentLength = long.Parse(header.Q());
            continue;
          case "If-Modified-Since":
            request.IfModifiedSince = System.DateTime.Parse(header.Q());
            continue;
          case "Referer":
            request.Referer = header.Q();
            continue;
          case "User-Agent":
            request.UserAgent = header.Q();
            continue;
          case "Range":
            ApplyRange(request, range);
            continue;
        }

        request.Headers[header.F()] = header.Q();
      }

      // When I.F() is true the system default proxy is used. Firewall types 1, 4 and 5 become a
      // WebProxy with the firewall user, or with the process defaults when there is none. Type 0
      // falls through to the proxy settings, and any other type throws 118.
      bool proxySet = false;
      if (((TcpClientBase)this).I.F()) {
        request.Proxy = System.Net.WebProxy.GetDefaultProxy();
        proxySet = true;
      } else {
        switch (((TcpClientBase)this).I.L()) {
          case 1:
          case 4:
          case 5:
            request.Proxy = new System.Net.WebProxy(((TcpClientBase)this).I.G(), ((TcpClientBase)this).I.e());
            proxySet = true;
            if (((TcpClientBase)this).I.A() != null && ((TcpClientBase)this).I.A().Length > 0) {
              request.Proxy.Credentials = new System.Net.NetworkCredential(((TcpClientBase)this).I.A(), ((TcpClientBase)this).I.x());
            } else {
              request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }

            break;
          case 0:
            break;
          default:
            throw new HttpException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
        }
      }

      // Without a firewall proxy, proxy.D() selects the default proxy; otherwise a named proxy
      // server is used with its user, or with the default credentials when no user is set.
      if (!proxySet) {
        if (proxy.D()) {
          request.Proxy = System.Net.WebProxy.GetDefaultProxy();
        }
        else if (!StringUtil.Uv(proxy.P())) {
          request.Proxy = new System.Net.WebProxy(proxy.P(), proxy.c());
          if (!StringUtil.Uv(proxy.M())) {
            request.Proxy.Credentials = new System.Net.NetworkCredential(proxy.M(), proxy.T());
          } else {
            request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
          }
        }
      }

      // Each phase starts an async call and then polls: OnAsyncComplete sets state.O, and the loop
      // calls CheckAbort and te() until it does. state.O is reset before the response phase
      // because the same AsyncState is used again.
      System.IAsyncResult asyncResult = null;
      AsyncState state = new AsyncState();
      if (sendBody) {
        System.IO.Stream requestStream = null;
        try {
          asyncResult = request.BeginGetRequestStream(new System.AsyncCallback(this.OnAsyncComplete), state);
          while (!state.O) {
            this.CheckAbort(request);
            this.te();
          }

          requestStream = request.EndGetRequestStream(asyncResult);
        }
        catch (System.Net.WebException ex) {
          throw new HttpException(ex, 151, "Cannot get HTTP request stream: " + HttpException.A(ex));
        }

        // Upload order is the post data first, then the upload stream, or the attached file when
        // no stream is set. base.j[0].y receives the combined length, so progress percentages
        // cover the whole body.
        using (requestStream) {
          System.IO.Stream uploadStream = (System.IO.Stream)base.K;
          bool closeUpload = aft;
          string sourceName = "UploadStream";
          // An attached file opened here is always closed after the upload; a caller's stream is
          // closed only when aft is set.
          if ((uploadStream == null) && (ahk != null) && (ahk.Length > 0)) {
            try {
              uploadStream = new System.IO.FileStream(ahk, System.IO.FileMode.Open, System.IO.FileAccess.Read);
              sourceName = "AttachedFile";
              closeUpload = true;
            }
            catch (System.IO.IOException ex) {
              throw new HttpException(ex, 151, "Cannot open AttachedFile: " + HttpException.A(ex));
            }
          }

          base.r = 0;
          base.j[0].y = 0;
          if (postData != null) {
            base.j[0].y += postData.Length;
          }

          if (uploadStream != null) {
            base.j[0].y += uploadStream.Length;
          }

          // Post data is written in 4096-byte slices; 10000 bytes go out as 4096, 4096 and 1808.
          // Each slice is followed by an abort check, a log append and a progress event from C.
          if (postData != null) {
            try {
              int remaining = postData.Length;
              int offset = 0;
              int count = System.Math.Min(remaining, 4096);
              while (count > 0) {
                this.CheckAbort(request);
                requestStream.Write(postData, offset, count);
                if (requestLog != null) {
                  requestLog.D(postData, offset, count);
                }

                base.r += count;
                C(0, base.r, postData);
                remaining -= count;
                offset += count;
                count = System.Math.Min(remaining, 4096);
              }
            }
            catch (System.IO.IOException ex) {
              throw new HttpException(ex, 151, "Cannot upload data: " + HttpException.A(ex));
            }
          }

          if (uploadStream != null) {
            try {
              int read = 0;
              byte[] buffer = new byte[4096];
              while ((read = uploadStream.Read(buffer, 0, buffer.Length)) > 0) {
                this.CheckAbort(request);
                requestStream.Write(buffer, 0, read);
                if (requestLog != null) {
                  requestLog.D(buffer, 0, read);
                }

                base.r += read;
                t(0, base.r, buffer, 0, read);
              }
            }
            catch (System.IO.IOException ex) {
              throw new HttpException(ex, 151, "Cannot upload " + sourceName + ": " + HttpException.A(ex));
            } finally {
              if (closeUpload) {
                uploadStream.Close();
              }
            }
          }
        }
      }

      state.O = false;
      System.Net.HttpWebResponse response = null;
      try {
        asyncResult = request.BeginGetResponse(new System.AsyncCallback(this.OnAsyncComplete), state);
        while (!state.O) {
          this.CheckAbort(request);
          this.te();
        }

        response = (System.Net.HttpWebResponse)request.EndGetResponse(asyncResult);
      }
      catch (System.Net.WebException ex) {
        // An error status such as 404 arrives as a WebException that carries a Response. That
        // response is used, so the status and headers are still reported and CheckStatus raises
        // the error. Without a response the failure becomes error 151.
        if (ex.Response != null) {
          response = (System.Net.HttpWebResponse)ex.Response;
        } else {
          throw new HttpException(ex, 151, "Cannot retrieve HTTP response: " + HttpException.A(ex));
        }
      }
      catch (HttpException) {
        // An HttpException is rethrown as it is, so the general handler below does not wrap it
        // again.
        throw;
      }
      catch (System.Exception ex) {
        throw new HttpException(ex, 151, "Cannot retrieve HTTP response: " + HttpException.A(ex));
      }

      // The status line is rebuilt from the configured version, because HttpWebResponse only gives
      // the code and the description, as in 'HTTP/1.1 404 Not Found'.
      using (response) {
        int statusCode = (int)response.StatusCode;
        string statusDescription = response.StatusDescription;
        W(UY(), statusCode, statusDescription);
        this.statusLine = "HTTP/" + UY() + " " + statusCode + " " + statusDescription;
        requestHeaders.Clear();
        transferredHeaders.V();

        // A header with several values is split into one line per value; each line is appended to
        // transferredHeaders and passed to ProcessHeader, as on the socket path.
        foreach (string name in response.Headers.Keys) {
          foreach (string value in response.Headers.GetValues(name)) {
            transferredHeaders.H(StringUtil.RR(name + ": " + value + "\r\n", Base64Codec.I()));
            ProcessHeader(name, value);
          }
        }

        try {
          try {
            using (System.IO.Stream responseStream = response.GetResponseStream()) {
              base.R();
              transferredData.V();
              // base.V() chooses file output (readMode 2), with the append offset from
              // GetAppendOffset passed to O when ahl is set. Otherwise the body is kept in
              // transferredData.
              if (base.V()) {
                readMode = 2;
                if (ahl != null && ahl.Length > 0) {
                  O(GetAppendOffset());
                }
              }
              else {
                readMode = 1;
              }

              int read = 0;
              byte[] buffer = new byte[4096];
              while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
                this.CheckAbort(request);
                long previouslyTransferred = bytesTransferred;
                bytesTransferred += read;
                if (readMode == 1) {
                  int count = read;
                  // transferredDataLimit caps what is stored but not what is counted. With a limit
                  // of 10000, 8192 bytes already received and a 4096-byte read, only 1808 bytes
                  // are kept, and later reads keep none.
                  if (transferredDataLimit > 0) {
                    count = (int)System.Math.Max(0L, System.Math.Min((long)count, transferredDataLimit - previouslyTransferred));
                  }

                  if (count > 0) {
                    transferredData.D(buffer, 0, count);
                  }

                  C(1, bytesTransferred, StringUtil.H(buffer, 0, count));
                } else if (readMode == 2) {
                  try {
                    q(buffer, 0, read, StreamBase.m);
                    C(1, bytesTransferred, StreamBase.m);
                  }
                  catch (HttpException ex) {
                    // A failed file write sets readMode to 0, so later bytes are only counted, and
                    // the error goes to e and L.
                    readMode = 0;
                    this.e(ex);
                    L(ex);
                  }
                }
              }
            }
          }
          catch (System.Exception ex) {
            throw new HttpException(ex, 151, "HTTP protocol error. Cannot read reply: " + HttpException.A(ex));
          }
        } finally {
          // CheckStatus runs even when reading failed, so a non-success status is still raised.
          CheckStatus();
        }
      }
    }

    /// <summary>
    /// Sets ServerCertificateValidationCallback through reflection when the property exists, so the
    /// SSLServerAuthentication event can be raised. The outcome is logged through Cp on every
    /// request.
    /// </summary>
    private void AttachCertificateCallback(System.Net.HttpWebRequest request) {
      if (!certificateCallbackChecked) {
        certificateCallbackChecked = true;
        certificateCallbackProperty = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
      }

      if (certificateCallbackProperty != null) {
        certificateCallbackProperty.SetValue(request, new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate), null);
        Cp(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
      }
      else {
        Cp(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
      }
    }

    /// <summary>
    /// accepted starts true only when errors is SslPolicyErrors.None, and it is passed to m, which
    /// may change it. The lock on aek serialises the handler, since HttpWebRequest can call it on
    /// another thread.
    /// </summary>
    private bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
      bool[] accepted = new bool[1] {errors == System.Net.Security.SslPolicyErrors.None};
      lock (aek) {
        m(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accepted);
      }

      return accepted[0];
    }

    /// <summary>
    /// Turns the Range text into one AddRange call per comma-separated part: '-200' gives
    /// AddRange(-200), the last 200 bytes; '500-' gives AddRange(500); and '0-99' gives AddRange(0,
    /// 99).
    /// </summary>
    private static void ApplyRange(System.Net.HttpWebRequest request, string value) {
      foreach (string part in value.Split(',')) {
        int dash = part.IndexOf('-');
        string from = part.Substring(0, dash).Trim();
        string to = part.Substring(dash + 1).Trim();
        if (from.Length == 0) {
          request.AddRange(-long.Parse(to));
        }
        else if (to.Length == 0) {
          request.AddRange(long.Parse(from));
        }
        else {
          request.AddRange(long.Parse(from), long.Parse(to));
        }
      }
    }

    /// <summary>
    /// Runs when either async call completes. It only sets state.O and leaves the End call to the
    /// polling loop.
    /// </summary>
    private void OnAsyncComplete(System.IAsyncResult result) {
      AsyncState state = result.AsyncState as AsyncState;
      state.O = true;
    }

    /// <summary>
    /// Called between polls and writes. Once Cq has set aborted, it aborts the web request and
    /// calls s().
    /// </summary>
    private void CheckAbort(System.Net.HttpWebRequest request) {
      if (aborted) {
        request.Abort();
        ((StreamBase)this).s();
      }
    }

    /// <summary>
    /// Sends one request and reads its reply. It first clears the status, challenge and header
    /// state, connects through PrepareConnection only when Sk() is false, and lets methodOverride
    /// replace the verb. On the socket path any send failure is held until ReadResponse has run,
    /// because the server may already have answered; the failure is then rethrown wrapped in
    /// HttpException.
    /// </summary>
    protected internal void H(string method, bool sendBody) {
      // Clears the expected receive length; ProcessHeader sets it again from Content-Length.
      base.j[1].y = 0;
      statusLine = "";
      wwwAuthenticate = "";
      proxyAuthenticate = "";
      headers.Clear();
      transferredHeaders.V();
      if (!Sk()) {
        PrepareConnection();
      }

      if (methodOverride.Length > 0) {
        method = methodOverride;
      }

      if (usePlatformClient) {
        aborted = false;
        SendWithPlatformClient(method, sendBody);
      }
      else {
        if (!Sk()) {
          this.b();
        }

        sentData = n(method);
        System.Exception error = null;
        try {
          N(sentData, 1);
          if (useChunkedEncoding) {
            tg(true);
          }

          long length = 0;
          // The body length is the post data plus I(), and it is counted only when the method
          // carries a body and ShouldSendBody allows it. Otherwise the length stays 0 and nothing
          // is uploaded, unless chunked encoding is on and an upload stream is set.
          if (sendBody && ShouldSendBody()) {
            length = I() + postData.Length;
          }

          if (length > 0 || (useChunkedEncoding && (base.K != null))) {
            base.j[0].y = length;
            base.r = 0;
            // Ci(0) and CE(0) bracket the upload, except while a redirect is being followed.
            if (redirectLocation.Length == 0) {
              this.Ci(0);
            }

            if (postData.Length != 0) {
              UploadData(new ByteStream(postData), "PostData", true);
            }

            // An upload stream takes precedence over an attached file. When aft is set, UploadData
            // closes the stream and base.K is cleared so the stream is not used again.
            if (base.K != null) {
              UploadData(base.K, "UploadStream", aft);
              if (aft) {
                base.K = null;
              }
            } else {
              if (ahk != null && (ahk.Length > 0)) {
                try {
                  UploadData((InputStream)(System.IO.Stream)new ChunkedStream((System.IO.Stream)(InputStream)new FileSource(ahk)), "AttachedFile", true);
                }
                catch (System.IO.IOException ex) {
                  throw new HttpException(ex, 151, "Cannot open AttachedFile: " + HttpException.A(ex));
                }
              }
            }

            // A chunked body ends with a zero-size chunk and an empty trailer.
            if (useChunkedEncoding) {
              this.G("0\r\n\r\n", 1);
            }

            if (redirectLocation.Length == 0) {
              CE(0);
            }
          }
        } catch (System.Exception ex) {
          error = ex;
        } finally {
          ReadResponse(error);
          tg(false);
        }

        if (error != null) {
          throw new HttpException(error);
        }
      }
    }

    /// <summary>
    /// Copies source to the connection in buffer-sized reads, using chunkSize bytes per chunk when
    /// chunked and chunkSize is positive, and 8192 otherwise. In chunked mode each read is framed
    /// by a size line from StringUtil.US and a trailing StreamBase.E. Any failure becomes error 151
    /// naming sourceName. When closeSource is set the source is closed in every case, and an
    /// IOException on close is ignored.
    /// </summary>
    private void UploadData(InputStream source, string sourceName, bool closeSource) {
      try {
        int read = 0;
        byte[] buffer = null;
        if (useChunkedEncoding && (chunkSize > 0)) {
          buffer = new byte[chunkSize];
        } else {
          buffer = new byte[8192];
        }

        while ((read = source.S(buffer, 0, buffer.Length)) > 0) {
          if (useChunkedEncoding) {
            this.G(StringUtil.US(read) + "\r\n", 1);
          }

          ((TcpClientBase)this).q(buffer, 0, read, 2);
          if (useChunkedEncoding) {
            N(StreamBase.E, 1);
          }
        }
      }
      catch (System.Exception ex) {
        string message = "Cannot upload " + sourceName + ": " + HttpException.A(ex);
        throw new HttpException(ex, 151, message);
      } finally {
        if (closeSource) {
          try {
            source.Ct();
          } catch (System.IO.IOException) {
          }
        }
      }
    }

    /// <summary>
    /// Returns the second whitespace-separated token of a status line, which is the status code:
    /// 'HTTP/1.1 404 Not Found' gives '404'. A null line or one with fewer tokens throws error 151
    /// that quotes the line.
    /// </summary>
    protected internal string dq(string line) {
      try {
        StringTokenizer tokenizer = new StringTokenizer(line);
        tokenizer.F();
        return tokenizer.F();
      }
      catch (System.Exception) {
        string message = "Http protocol error. Cannot parse status line";
        if (line != null) {
          message = message + " \"" + line + "\"";
        }

        message += ".";
        throw new HttpException(151, message);
      }
    }

    /// <summary>
    /// Returns the text after the status code and one separator, so 'HTTP/1.1 404 Not Found' gives
    /// 'Not Found'. Any failure gives an empty string.
    /// </summary>
    protected internal string dA(string line) {
      try {
        StringTokenizer tokenizer = new StringTokenizer(line);
        tokenizer.F();
        string code = tokenizer.F();
        return StringUtil.k(line, line.IndexOf(code) + code.Length + 1);
      }
      catch (System.Exception) {
        return "";
      }
    }

    /// <summary>
    /// Reads the reply after the request has gone out. Each pass reads a status line, raises the
    /// status event and waits in responseState 1 while m takes the headers. m drops back to 0 for a
    /// 1xx reply other than 101, so a '100 Continue' is skipped and the next status line is read.
    /// The method then waits for responseState 3, or only 2 for HEAD, and CheckStatus turns error
    /// statuses into exceptions.
    /// </summary>
    private void ReadResponse(System.Exception sendError) {
      try {
        afb.Wi(true);
        responseState = 0;
        this.R(true, 0);
        while (Sk() && responseState == 0) {
          this.statusLine = this.H(0, this.P());
          try {
            string code = this.dq(this.statusLine);
            string description = dA(this.statusLine);
            // A non-numeric code makes int.Parse throw FormatException, which is reported as error
            // 151.
            W(UY(), int.Parse(code), description);
          } catch (System.FormatException) {
            string message = "Http protocol error. Cannot parse response code in \"" + this.agy + "\".";
            throw new HttpException(151, message);
          }

          this.statusLine = this.agy;
          transferredHeaders.V();
          headers.Clear();
          responseState = 1;
          this.ti(true);
          while (Sk() && (responseState == 1)) {
            this.te();
          }
        }

        // aei is thrown here only when sending succeeded; after a send failure, the send error is
        // handled below instead.
        if (sendError == null && this.aei != null) {
          throw this.aei;
        }

        while (Sk()) {
          if (responseState == 3) {
            break;
          }

          // A HEAD reply has no body, so finishing the headers (state 2) is enough.
          if (currentAction == 3 && responseState == 2) {
            break;
          }

          this.te();
        }

        // The send failure is rethrown only when no status line arrived. If the server answered,
        // its status decides the outcome through CheckStatus.
        if (sendError != null && StringUtil.Uv(statusLine)) {
          throw new HttpException(sendError);
        }

        this.CheckStatus();
      }
      finally {
        this.ti(false);
        afb.Wi(false);
      }

      // CE(1) marks the end of receiving, and is skipped while a redirect is pending.
      if (redirectLocation.Length == 0) {
        CE(1);
      }
    }

    /// <summary>
    /// Raises the errors that dl reacts to. It throws 160 when the server or the proxy challenged
    /// while the matching scheme is 3 (authNone, per the message), and 155 when a range was
    /// requested but the reply is not 206. Any status that is neither 2xx nor 101 throws 151.
    /// Before that, 304 and 305 on GET or HEAD drop the redirect. A 303, or a 302 with
    /// getOn302Redirect, turns the action into GET and drops the post data and upload stream, so
    /// the redirect retry is a GET without a body.
    /// </summary>
    private void CheckStatus() {
      string code = this.dq(statusLine);
      if (!(wwwAuthenticate.Length <= 0 || ahm != 3)) {
        throw new HttpException(160, "Server requires authentication and AuthScheme was set to authNone.");
      }

      if (!(proxyAuthenticate.Length <= 0 || proxy.e() != 3)) {
        throw new HttpException(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
      }

      if (!(range.Length <= 0 || code.Equals("206"))) {
        string message = "Range operation is not supported by server. Set range to empty to retrieve the entire page.";
        throw new HttpException(155, message);
      }

      if (!(code.StartsWith("2") || code.Equals("101"))) {
        if ((currentAction == 1 || currentAction == 3) && (code.Equals("304") || code.Equals("305"))) {
          this.redirectLocation = "";
        }

        if (code.Equals("303") || (code.Equals("302") && getOn302Redirect)) {
          this.currentAction = 1;
          this.postData = StreamBase.m;
          if (this.aft && base.K != null) {
            try {
              base.K.Ct();
            }
            catch (System.IO.IOException) {
            }
          }

          base.K = null;
        }

        // The message uses the status line after its first space, for example 'HTTP protocol
        // error. 302 Found.'
        string message = "HTTP protocol error. " + StringUtil.k(statusLine, statusLine.IndexOf(' ') + 1) + ".";
        throw new HttpException(151, message);
      }
    }

    /// <summary>
    /// Parses a Content-Length in base 10 or a chunk size in another base; '1a' in base 16 gives
    /// 26. Negative values and parse failures both become error 151 naming the value.
    /// </summary>
    private long ParseNumber(string value, int numberBase) {
      try {
        long number = numberBase != 10 ? System.Convert.ToInt64(value, numberBase) : long.Parse(value);
        if (number >= 0) {
          return number;
        }
      } catch (System.Exception) {
      }

      string message = "HTTP protocol error. Value " + value + " not valid.";
      throw new HttpException(151, message);
    }

    /// <summary>
    /// Any non-empty challenge keeps the connection for the handshake. For NTLM and Negotiate, the
    /// first token becomes challengeScheme and the second, if present, challengeData: 'Negotiate
    /// abc' gives 'Negotiate' and 'abc', while a bare 'NTLM' leaves challengeData empty.
    /// </summary>
    private void ParseAuthChallenge(string challenge) {
      if (challenge.Length == 0) {
        return;
      }

      this.keepConnectionForAuth = true;
      string lower = challenge.ToLower();
      if (lower.StartsWith("ntlm") || lower.StartsWith("negotiate")) {
        StringTokenizer tokenizer = new StringTokenizer(challenge);
        this.challengeScheme = tokenizer.F();
        if (tokenizer.D()) {
          this.challengeData = tokenizer.F();
        } else {
          this.challengeData = "";
        }
      }
    }

    /// <summary>
    /// Handles one response header from either transport after recording it through I. Names are
    /// compared in lower case by prefix, and only the first matching branch runs.
    /// </summary>
    private void ProcessHeader(string name, string value) {
      I(name, value);
      name = name.ToLower();
      // Location is kept only when redirects are enabled and the status line is a 3xx; a status
      // line that dq cannot parse is ignored here.
      if (name.StartsWith("location") && (this.followRedirects != 0)) {
        try {
          if (this.dq(statusLine).StartsWith("3")) {
            this.redirectLocation = value;
          }
        } catch (HttpException) {
        }
      }
      else if (name.StartsWith("www-authenticate")) {
        // A WWW-Authenticate value is used when it names the configured scheme. Scheme 7 accepts
        // any of Basic, Digest, NTLM or Negotiate, tested in that order. Digest challenges go to
        // digestAuth and the others to ParseAuthChallenge. A later matching header overwrites an
        // earlier one.
        string lower = value.ToLower();
        if ((ahm == 7 || ahm == 0) && (lower.IndexOf("basic") > -1)) {
          this.wwwAuthenticate = value;
          this.ParseAuthChallenge(wwwAuthenticate);
        }
        else if ((ahm == 7 || ahm == 1) && (lower.IndexOf("digest") > -1)) {
          this.wwwAuthenticate = value;
          digestAuth.Q(this.wwwAuthenticate);
        }
        else if ((ahm == 7 || ahm == 4) && (lower.IndexOf("ntlm") > -1)) {
          this.wwwAuthenticate = value;
          this.ParseAuthChallenge(this.wwwAuthenticate);
        }
        else if ((ahm == 7 || ahm == 5) && (lower.IndexOf("negotiate") > -1)) {
          this.wwwAuthenticate = value;
          this.ParseAuthChallenge(this.wwwAuthenticate);
        }
      }
      else if (name.StartsWith("proxy-authenticate")) {
        // Proxy challenges follow the same pattern using proxy.e(): 6 accepts any of them, and 4
        // covers both NTLM and Negotiate.
        int scheme = proxy.e();
        string lower = value.ToLower();
        if ((scheme == 6 || scheme == 0) && (lower.IndexOf("basic") > -1)) {
          this.proxyAuthenticate = value;
          this.ParseAuthChallenge(this.proxyAuthenticate);
        }
        else if ((scheme == 6 || scheme == 1) && (lower.IndexOf("digest") > -1)) {
          this.proxyAuthenticate = value;
          this.proxyDigestAuth.Q(this.proxyAuthenticate);
        }
        else if ((scheme == 6 || scheme == 4) && ((lower.IndexOf("ntlm") > -1) || (lower.IndexOf("negotiate") > -1))) {
          this.proxyAuthenticate = value;
          this.ParseAuthChallenge(proxyAuthenticate);
        }
      }
      else if (allowCompression && name.StartsWith("content-encoding")) {
        // Decoding is set up only when AllowHTTPCompression is on. Each header that names a known
        // encoding creates a new decompressor and 64 KiB output buffer in place of any earlier
        // ones.
        if (value.IndexOf("gzip") > -1) {
          compressionType = ie.d;
        }
        else if (value.IndexOf("deflate") > -1) {
          compressionType = ie.k;
        }

        if (compressionType != -1) {
          decompressor = new GzipDecompressor();
          decompressedData = new ByteAccumulator();
          decompressBuffer = new byte[65536];
          gzipHeaderParsed = false;
        }
      }
      else if (name.StartsWith("content-length") && (transferMode == 0)) {
        // Only the first Content-Length applies, because transferMode must still be 0; a chunked
        // Transfer-Encoding header still switches the mode to 2 afterwards. An invalid length is
        // passed to L and e, after tD(false).
        try {
          this.contentRemaining = ParseNumber(value.Trim(), 10);
          base.j[1].y = this.contentRemaining;
          this.transferMode = 1;
        } catch (HttpException ex) {
          L(ex);
          try {
            tD(false);
          } catch (HttpException) {}
          this.e(ex);
        }
      }
      else if (name.StartsWith("transfer-encoding")) {
        if (StringUtil.l(value.Trim(), "chunked")) {
          this.transferMode = 2;
        }
      }
      else if (name.StartsWith("content-type")) {
        // Parameters after ';' are removed, so 'text/html; charset=utf-8' is stored as
        // 'text/html'.
        int end = value.IndexOf(";");
        if (end == -1) {
          end = value.Length;
        }

        returnedContentType = StringUtil.a(value, 0, end);
      }
      else if (name.StartsWith("set-cookie")) {
        // A value that Cookie.e cannot parse, giving null, is ignored.
        Cookie cookie = Cookie.e(value);
        if (cookie != null) {
          this.bw(cookie);
        }
      }
    }

    /// <summary>
    /// Callback for each received line or block, chosen by responseState. In state 1 each line is a
    /// header, and an empty line ends the header block. In state 2 the data is a chunk size line, a
    /// trailer line or body bytes, depending on transferMode.
    /// </summary>
    public override void m(byte[] data, bool lineComplete) {
      switch (responseState) {
        case 1:
          if (data.Length > 0) {
            transferredHeaders.H(data).L(StreamBase.E);
            string line = StringUtil.UK(data);
            string name = HeaderParser.y(line);
            string value = HeaderParser.w(line);
            this.ProcessHeader(name, value);
          }
          else {
            try {
              // While informational replies are being read (an empty status line, or a 1xx other
              // than 101), ReadResponse is sent back to reading a status line and the framing is
              // reset.
              if (!(statusLine.Length != 0 && (!this.dq(statusLine).StartsWith("1") || this.dq(statusLine).StartsWith("101")))) {
                this.transferMode = 0;
                responseState = 0;
                this.ti(false);
                return;
              }
            }
            catch (HttpException ex) {
              L(ex);
            }

            int status = int.Parse(this.dq(statusLine));
            // 401 and 407 bodies are still read, but their progress events are suppressed unless
            // FireProxyTransfer is set.
            authChallenged = status == 401 || status == 407;
            // No body follows a Content-Length of 0 or a 204, 304 or 101 status, so the reply is
            // complete at once.
            if ((transferMode == 1 && this.contentRemaining == 0) || status == 204 || status == 304 || status == 101) {
              responseState = 3;
              this.R(true, 0);
            }
            else {
              responseState = 2;
              // A redirect body is read only to drain the connection. Otherwise bytes go to the
              // file only for 200 or 206, or when a range was requested; any other status keeps
              // its body in memory, so an error page never overwrites the file.
              if (redirectLocation.Length == 0) {
                bool toFile = base.V();
                bool storable;
                switch (status) {
                  case 200:
                    storable = true;
                    break;
                  case 206:
                    storable = true;
                    break;
                  default:
                    storable = (range.Length != 0);
                    break;
                }

                if (!storable) {
                  toFile = false;
                }

                if (toFile) {
                  this.readMode = 2;
                  if (this.ahl.Length != 0) {
                    try {
                      O(this.GetAppendOffset());
                    }
                    catch (HttpException ex) {
                      this.e(ex);
                      this.L(ex);
                    }
                  }
                }
                else {
                  this.readMode = 1;
                }

                this.Ci(1);
              }

              // Unless the body is chunked, the next read asks for the smaller of contentRemaining
              // and SU(). With no length known, SU() bytes are read at a time until the connection
              // ends. Chunked bodies stay in line mode to read the first size line.
              if (transferMode != 2) {
                if (transferMode == 1 && (this.contentRemaining < SU())) {
                  this.R(false, this.contentRemaining);
                }
                else {
                  this.R(false, SU());
                }
              }
            }
          }
          break;
        case 2:
          // Chunk size line: extensions after ';' are removed, so '1a;x=y' gives 26. A size of 0
          // switches to trailer mode 4, and any other size reads exactly that many bytes in mode
          // 3. The empty line after each chunk's data is skipped by the length check.
          if ((transferMode == 2) && lineComplete) {
            if (data.Length > 0) {
              try {
                string sizeLine = StringUtil.UK(data).Trim();
                int semicolon = sizeLine.IndexOf(";");
                if (semicolon > 0) {
                  sizeLine = StringUtil.a(sizeLine, 0, semicolon);
                }

                this.contentRemaining = ParseNumber(sizeLine, 16);
                if (this.contentRemaining == 0) {
                  transferMode = 4;
                }
                else {
                  transferMode = 3;
                  this.R(false, this.contentRemaining);
                }
              }
              catch (HttpException ex) {
                try {
                  B(false, false);
                } catch (HttpException) {}
                this.e(ex);
              }
            }
          }
          else if (transferMode == 4) {
            // Trailer lines after the last chunk are added to transferredHeaders and, unless a
            // redirect is pending, recorded as headers; the empty line ends the reply.
            if (data.Length > 0) {
              transferredHeaders.H(data).L(StreamBase.E);
              string line = StringUtil.UK(data);
              string name = HeaderParser.y(line);
              string value = HeaderParser.w(line);
              if (redirectLocation.Length == 0) {
                I(name, value);
              }
            }
            else {
              responseState = 3;
            }
          }
          else {
            if (redirectLocation.Length == 0) {
              // The count is clamped to the remaining length, so data past the body or chunk is
              // not taken: with 100 bytes left and a 4096-byte block, count is 100.
              int count = data.Length;
              if ((transferMode == 3) || transferMode == 1) {
                count = (int)System.Math.Min(count, this.contentRemaining);
                this.contentRemaining -= count;
              }

              // received keeps the raw count for bytesTransferred, because count becomes the
              // decompressed length below.
              int received = count;
              if (decompressor != null) {
                // The gzip member header is parsed before the decompressor sees any data. Incoming
                // bytes build up in gzipHeaderBuffer, and while the header is incomplete the
                // method returns after UpdateReceiveState and waits for more, so a header split
                // over several reads still works.
                if ((compressionType == ie.d) && (!gzipHeaderParsed)) {
                  this.gzipHeaderBuffer.L(data);
                  int position = 0;
                  byte[] header = gzipHeaderBuffer.T();
                  if (position + 3 > header.Length) {
                    UpdateReceiveState(data.Length);
                    return;
                  }

                  // The first three bytes must be the gzip ID bytes 31 and 139 followed by
                  // compression method 8.
                  if (!((header[position++] == 31) && (header[position++] == 139) && (header[position++] == 8))) {
                    throw new HttpException(102, "The GZIP header is invalid.");
                  }

                  if (position + 7 > header.Length) {
                    UpdateReceiveState(data.Length);
                    return;
                  }

                  // Next comes the flags byte; after it, 4 bytes of modification time and 2 bytes
                  // of extra flags and OS are skipped.
                  int flags = header[position++];
                  if ((flags & 208) != 0) {
                    throw new HttpException(102, "The GZIP header is invalid.");
                  }

                  position += 4;
                  position += 2;
                  // Flag 4 adds an extra field: a little-endian two-byte length and then that many
                  // bytes. Bytes 10 and 1, for example, give 10 + 256 = 266.
                  if ((flags & 4) != 0) {
                    if (position + 2 > header.Length) {
                      UpdateReceiveState(data.Length);
                      return;
                    }

                    int low = header[position++];
                    int high = header[position++];
                    int extraLength = low + (high << 8);
                    if (position + extraLength > header.Length) {
                      UpdateReceiveState(data.Length);
                      return;
                    }

                    position += extraLength;
                  }

                  // Flag 8 adds a zero-terminated file name, which is skipped.
                  if ((flags & 8) != 0) {
                    while (position < header.Length && header[position++] != 0) {
                    }

                    if (position >= header.Length) {
                      UpdateReceiveState(data.Length);
                      return;
                    }
                  }

                  if ((flags & 16) != 0) {
                    while (position < header.Length && header[position++] != 0) {
                    }

                    if (position >= header.Length) {
                      UpdateReceiveState(data.Length);
                      return;
                    }
                  }

                  // Flag 2 adds a two-byte header checksum, which is skipped.
                  if ((flags & 2) != 0) {
                    if (position + 2 > header.Length) {
                      UpdateReceiveState(data.Length);
                      return;
                    }

                    position += 2;
                  }

                  // The bytes after the header become the first input to the decompressor, and the
                  // buffer is cleared so the header is not parsed again.
                  gzipHeaderParsed = true;
                  data = StringUtil.H(header, position, header.Length - position);
                  count = data.Length;
                  gzipHeaderBuffer.V();
                }

                // Output is taken in decompressBuffer-sized pieces while decompressor.k() stays
                // positive, then passed on as a single array.
                decompressor.R(data, 0, count);
                int produced = 0;
                do {
                  produced = decompressor.G(decompressBuffer, 0, decompressBuffer.Length);
                  decompressedData.d(decompressBuffer, 0, produced);
                } while (decompressor.k() > 0);

                data = decompressedData.V();
                count = data.Length;
                decompressedData.H();
              }

              // For in-memory bodies the stored count is capped at transferredDataLimit minus the
              // bytes already received. At or past the limit the result is zero or negative, and
              // nothing is stored.
              if ((readMode == 1) && (this.transferredDataLimit > 0)) {
                count = System.Math.Min(count, (int)(transferredDataLimit - bytesTransferred));
              }

              bytesTransferred += received;
              if (readMode == 1) {
                if (count > 0) {
                  this.transferredData.D(data, 0, count);
                }

                if (!authChallenged || fireProxyTransfer) {
                  C(1, bytesTransferred, data);
                }
              }
              else if (readMode == 2) {
                try {
                  this.q(data, 0, count, StreamBase.m);
                  if (!this.authChallenged || this.fireProxyTransfer) {
                    C(1, bytesTransferred, StreamBase.m);
                  }
                }
                catch (HttpException ex) {
                  readMode = 0;
                  this.e(ex);
                  this.L(ex);
                }
              }
            }
            else {
              // A redirect body is only counted.
              bytesTransferred += data.Length;
            }

            UpdateReceiveState(data.Length);
          }
          break;
      }
    }

    /// <summary>
    /// Sets up the next read after body data. In chunk mode 3 a finished chunk returns to line mode
    /// for the next size line; in Content-Length mode 1 a finished body completes the reply. In
    /// both modes a remainder smaller than SU() becomes the next read length, so the read stops
    /// exactly at the boundary.
    /// </summary>
    private void UpdateReceiveState(int length) {
      switch (transferMode) {
        case 3:
          if (this.contentRemaining == 0) {
            transferMode = 2;
            this.R(true, 0);
          }
          else if (contentRemaining < SU()) {
            this.R(false, this.contentRemaining);
          }

          break;
        case 1:
          if (contentRemaining == 0) {
            responseState = 3;
            R(true, 0);
          }
          else if (contentRemaining < SU()) {
            this.R(false, this.contentRemaining);
          }

          if ((this.redirectLocation.Length > 0) && (bytesTransferred >= this.contentRemaining)) {
            this.responseState = 3;
          }
          break;
      }
    }

    /// <summary>
    /// Switches between line reads and fixed-length reads. s and tA get the mode and its terminator
    /// (StreamBase.E for lines, StreamBase.m otherwise), and afb.Wo gets the length. ti(false) is
    /// called before the change, and the state So() reported beforehand is restored afterwards.
    /// </summary>
    protected internal void R(bool lineMode, long length) {
      bool wasReading = So();
      this.ti(false);
      this.s(lineMode);
      tA(lineMode ? StreamBase.E : StreamBase.m);
      afb.Wo((int)length);
      this.ti(wasReading);
    }

    /// <summary>
    /// Action 4 in dl runs this reset; subclasses can extend it.
    /// </summary>
    protected internal virtual void V() {
      this.ResetState();
    }

    /// <summary>
    /// With Append on, the length LengthReader reports for ahl becomes the write offset, so new
    /// bytes follow the existing content. It is 0 when Append is off, when the reader's b() is
    /// false, or when anything throws.
    /// </summary>
    private long GetAppendOffset() {
      long offset;
      if (appendToFile) {
        try {
          LengthReader reader = new LengthReader(ahl);
          offset = reader.b() ? reader.G() : 0;
        }
        catch (System.Exception) {
          offset = 0;
        }
      }
      else {
        offset = 0;
      }

      return offset;
    }

    /// <summary>
    /// Puts the session back to its defaults: URL parts, request settings, credentials, cookies,
    /// headers, both digest states and decompression. ahm itself is kept, so keepConnectionForAuth
    /// is recomputed from it.
    /// </summary>
    private void ResetState() {
      this.urlPort = this.defaultPort;
      this.urlScheme = this.defaultScheme;
      this.postData = StreamBase.m;
      this.url = this.urlServer = this.urlPath = this.contentType = this.returnedContentType = this.acceptTypes = this.fromAddress = this.ifModifiedSince = this.referer = this.pragma = this.otherHeaders = this.statusLine = this.ahk = this.ahl = this.methodOverride = this.redirectLocation = this.range = this.currentMethod = "";
      digestAuth.I();
      proxyDigestAuth.I();
      keepConnectionForAuth = (ahm == 4 || ahm == 5);
      challengeData = wwwAuthenticate = proxyAuthenticate = "";
      authAttempts = 0;
      proxy.R("");
      proxy.Q("");
      proxy.aqn = "";
      user = password = authorization = "";
      cookies.Clear();
      headers.Clear();
      this.ResetDecompression();
    }

    /// <summary>
    /// Drops decoder state; dl calls this before each attempt and again in its finally block.
    /// </summary>
    private void ResetDecompression() {
      this.decompressor = null;
      this.compressionType = -1;
      this.decompressedData = null;
      this.decompressBuffer = StreamBase.m;
      this.gzipHeaderParsed = false;
      this.gzipHeaderBuffer.V();
    }

    /// <summary>
    /// Clears the per-attempt counters, including the request log, at the start of each pass
    /// through dl's loop.
    /// </summary>
    internal void w() {
      base.M();
      this.contentRemaining = 0;
      this.bytesTransferred = 0;
      this.transferMode = 0;
      this.readMode = 0;
      if (this.requestLog != null) {
        this.requestLog.V();
      }
    }

    /// <summary>
    /// Returns true when dl should retry at the captured redirect location.
    /// </summary>
    private bool HandleRedirect(int redirectsLeft) {
      if (redirectLocation.Length == 0) {
        return false;
      }

      bool follow;
      switch (followRedirects) {
        case 1:
          follow = true;
          break;
        case 2: {
          // Mode 2 parses the Location into copies so the current URL fields stay as they are,
          // then follows only when the scheme matches, so a move from http to https is refused.
          string[] scheme = new string[1] {urlScheme};
          string[] server = new string[1] {urlServer};
          int[] port = new int[1] {urlPort};
          string[] path = new string[1] {urlPath};
          string[] redirectUser = new string[1] {user};
          string[] redirectPassword = new string[1] {password};
          ParseUrl(redirectLocation, scheme, server, path, redirectUser, redirectPassword, port, true);
          follow = StringUtil.l(urlScheme, scheme[0]);
          break;
        }
        default:
          follow = false;
          break;
      }

      if (!follow) {
        return false;
      }

      // Y raises the redirect event, which can refuse through allowRedirect[0]. When allowed,
      // e(null) is called and SetUrl resolves the location against the current URL.
      if (redirectsLeft > 0) {
        bool[] allowRedirect = new bool[1] {true};
        Y(redirectLocation, allowRedirect);
        if (allowRedirect[0]) {
          this.e(null);
          SetUrl(redirectLocation, true);
        }

        return allowRedirect[0];
      }

      // When no attempts are left, e(null) is called and error 310 is passed to e.
      this.e(null);
      this.e(new HttpException(310, "There were too many redirects."));
      return false;
    }

    /// <summary>
    /// Decides whether a 401 or 407 reply leads to another attempt, and a server challenge takes
    /// precedence over a proxy challenge. Digest calls e(null) only on the first attempt, so it
    /// retries once. For NTLM and Negotiate, e(null) is skipped only when an authorization was
    /// already sent and no challenge data came back. The result is true only when aei is null after
    /// these steps.
    /// </summary>
    private bool HandleAuthChallenge(bool[] closeConnection) {
      if (!(wwwAuthenticate.Length == 0 && proxyAuthenticate.Length == 0)) {
        bool isProxy = wwwAuthenticate.Length == 0;
        string challenge = (isProxy ? proxyAuthenticate : wwwAuthenticate).ToLower();
        int scheme = isProxy ? proxy.e() : ahm;
        switch (scheme) {
          case 1:
            if (challenge.StartsWith("digest")) {
              if (authAttempts == 0) {
                this.e(null);
              }
            }
            break;
          case 4:
          case 5:
            if (challenge.StartsWith("ntlm") || challenge.StartsWith("negotiate")) {
              if (isProxy) {
                if (!((proxy.aqn.Length != 0) && (challengeData.Length == 0))) {
                  this.e(null);
                }

                // A proxy handshake honours 'Proxy-Connection: close'. For a server handshake that
                // continues, closeConnection is set to false so the next attempt stays on the same
                // connection.
                HttpHeader connection = HeaderParser.w(headers, "Proxy-Connection");
                closeConnection[0] = (connection != null && StringUtil.l(connection.Q(), "close"));
              }
              else {
                if (!((authorization.Length != 0) && (challengeData.Length == 0))) {
                  this.e(null);
                  closeConnection[0] = false;
                }
              }
            }

            break;
        }
      }

      return aei == null;
    }

    /// <summary>
    /// Runs an action and then resets authAttempts, whether the action succeeds or throws.
    /// </summary>
    public void dR(int action) {
      try {
        dl(action);
      } finally {
        this.authAttempts = 0;
      }
    }

    /// <summary>
    /// Runs one action to completion, redirects and auth retries included. Action 0 only calls z();
    /// any other action is refused with 143 while another is running. Each pass resets per-attempt
    /// state, builds the auth headers, reports missing credentials as 160 and sends with H. It then
    /// uses aei to decide whether to retry, close the connection or wait for it to close. The
    /// finally block clears the action, the redirect and the challenges in every case.
    /// </summary>
    public void dl(int action) {
      if (action == 0) {
        ((SocketBase)this).z();
        return;
      }

      if (currentAction != 0) {
        throw new HttpException(143, "Busy performing other action.");
      }

      currentAction = action;
      int redirectsLeft = this.maxRedirectAttempts;
      try {
        bool retry;
        do {
          this.w();
          this.headers.Clear();
          ResetDecompression();
          this.statusLine = "";
          this.redirectLocation = "";
          this.returnedContentType = "";
          this.responseState = 0;
          this.transferredHeaders.V();
          this.transferredData.V();
          try {
            // Authorization headers are rebuilt on every pass, so a retry uses the challenge data
            // from the previous reply.
            if (currentAction != 4) {
              this.BuildAuthorization();
              this.BuildProxyAuthorization();
            }

            // A server or proxy challenge with no credentials to answer it gives error 160 instead
            // of another request; code 160 triggers no retry, so the loop ends.
            if (!(this.currentAction == 4 || this.wwwAuthenticate.Length <= 0 || this.authorization.Length != 0)) {
              string message = "Server requires authentication but valid authorization credentials could not be found.";
              this.e(new HttpException(160, message));
            }
            else if (!(this.currentAction == 4 || this.proxyAuthenticate.Length <= 0 || this.proxy.aqn.Length != 0)) {
              string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
              this.e(new HttpException(160, message));
            }
            else {
              switch (this.currentAction) {
                case 1:
                  H("GET", false);
                  break;
                case 2:
                  H("POST", true);
                  break;
                case 3:
                  H("HEAD", false);
                  break;
                case 4:
                  V();
                  return;
                case 5:
                  H("PUT", true);
                  break;
                case 6:
                  H("DELETE", false);
                  break;
              }
            }
          }
          catch (HttpException ex) {
            // HttpExceptions from sending are wrapped and passed to e; the retry decision below
            // reads aei.
            this.e(new HttpException((System.Exception)ex));
          }

          // The connection is reused only when keep-alive is on and the server did not reply with
          // 'Connection: close'.
          bool reuseConnection = this.keepAlive;
          if (reuseConnection) {
            HttpHeader connection = HeaderParser.w(this.headers, "Connection");
            reuseConnection = connection != null ? !StringUtil.l(connection.Q(), "close") : true;
          }

          bool[] closeConnection = new bool[1] {!reuseConnection};
          retry = false;
          bool authRetry = false;
          // Codes 151 and 32000 can mean a redirect or an auth challenge. Redirects are checked
          // first and reset authAttempts. Code 201 forces the connection closed.
          if (this.aei != null) {
            switch (this.aei.s()) {
              case 151:
              case 32000:
                if (this.HandleRedirect(redirectsLeft)) {
                  redirectsLeft--;
                  this.authAttempts = 0;
                  retry = true;
                }
                else if (this.HandleAuthChallenge(closeConnection)) {
                  this.authAttempts++;
                  retry = true;
                  authRetry = true;
                }

                break;
              case 201:
                closeConnection[0] = true;
                break;
            }
          }

          // Unless the connection is being reused or is needed for the auth retry, the loop waits
          // while Sk() is true or the firewall's I.y() is true. Forcing a close with B(false,
          // false) also waits.
          bool waitForClose = !reuseConnection && !closeConnection[0] && !authRetry;
          if (closeConnection[0]) {
            B(false, false);
            waitForClose = true;
          }

          if (waitForClose) {
            while (this.Sk() || (((TcpClientBase)this).I != null && ((TcpClientBase)this).I.y())) {
              this.te();
            }
          }
        } while (retry);
      }
      finally {
        currentAction = 0;
        k();
        this.redirectLocation = "";
        this.wwwAuthenticate = this.proxyAuthenticate = "";
        this.ResetDecompression();
        base.R();
      }

      ((StreamBase)this).s();
    }

    public string F() {
      return url;
    }

    /// <summary>
    /// Public URL setter; redirects go through SetUrl with isRedirect set to true.
    /// </summary>
    public void dv(string address) {
      SetUrl(address, false);
    }

    /// <summary>
    /// Stores a new URL or a redirect target and updates the connection, credentials, cookies and
    /// authorization to match.
    /// </summary>
    private void SetUrl(string newUrl, bool isRedirect) {
      int[] port = new int[1];
      string[] scheme = new string[1] {""};
      string[] server = new string[1] {""};
      string[] path = new string[1] {""};
      string[] newUser = new string[1] {""};
      string[] newPassword = new string[1] {""};
      string previousServer = urlServer;
      int previousPort = urlPort;
      // An empty URL resets the scheme, port, server, path and credentials to their defaults.
      if (newUrl.Length == 0) {
        this.url = "";
        urlScheme = defaultScheme;
        urlServer = "";
        urlPort = defaultPort;
        urlPath = "";
        user = "";
        password = "";
      } else {
        // A redirect is resolved against the current URL parts. A redirect to exactly the current
        // URL calls B(false, false) and is refused with 151, unless AllowIdenticalRedirectURL is
        // set.
        if (isRedirect) {
          if (allowIdenticalRedirectUrl || !newUrl.Equals(this.url)) {
            scheme[0] = urlScheme;
            server[0] = urlServer;
            port[0] = urlPort;
            path[0] = urlPath;
          } else {
            B(false, false);
            string message = "Attempting to redirect to identical URL.  Aborting connection.";
            throw new HttpException(151, message);
          }
        } else {
          string upper = newUrl.ToUpper();
          if (upper.StartsWith(httpScheme + ":")) {
            defaultPort = 80;
          }
          else if (upper.StartsWith(httpsScheme + ":")) {
            defaultPort = 443;
          }

          port[0] = defaultPort;
          scheme[0] = defaultScheme;
        }

        this.url = newUrl;
        this.ParseUrl(newUrl, scheme, server, path, newUser, newPassword, port, isRedirect);
        urlPath = path[0];
        // A change of scheme, server or port calls B(false, false) before the new values are
        // stored.
        if (!(StringUtil.l(urlScheme, scheme[0]) && StringUtil.l(urlServer, server[0]) && urlPort == port[0])) {
          B(false, false);
        }

        digestAuth.I();
        proxyDigestAuth.I();
        urlScheme = scheme[0];
        urlServer = server[0];
        urlPort = port[0];
        // Credentials in the URL replace user and password. On a redirect with followRedirects
        // other than 1 they are replaced even when empty, so a same-scheme redirect without
        // credentials clears them.
        if ((isRedirect && (followRedirects != 1)) || newUser[0].Length > 0 || newPassword[0].Length > 0) {
          user = newUser[0];
          password = newPassword[0];
        }

        // L prunes cookies only when a new URL, not a redirect, moves to another server or port.
        if (!isRedirect) {
          if (!(urlPort == previousPort && StringUtil.l(urlServer, previousServer))) {
            L();
          }
        }

        BuildAuthorization();
        authAttempts = 0;
      }
    }

    /// <summary>
    /// Splits value into scheme, server, port, path with query, and credentials, writing each into
    /// its one-element array. Slots that value does not fill keep what the caller put there.
    /// </summary>
    private void ParseUrl(string value, string[] scheme, string[] server, string[] path, string[] urlUser, string[] urlPassword, int[] port, bool isRelativeAllowed) {
      string query = "";
      string bracketedHost = null;
      int index = value.IndexOf("[");
      if (index > -1) {
        string before = StringUtil.a(value, 0, index).Trim();
        if (before.EndsWith("://") || before.Length == 0) {
          int end = value.IndexOf("]", index);
          bracketedHost = StringUtil.a(value, index, end + 1);
          value = StringUtil.a(value, 0, index) + StringUtil.k(value, end + 1);
        }
      }

      // The query is split off first, so any '/', ':' or '@' inside it cannot disturb the later
      // steps.
      index = value.IndexOf("?");
      if (index > -1) {
        query = StringUtil.k(value, index + 1);
        value = StringUtil.a(value, 0, index);
      }

      index = value.IndexOf("://");
      if (index > -1) {
        // A scheme resets the port to 80 or 443 before any explicit port is read, and clears the
        // path.
        string parsedScheme = scheme[0] = StringUtil.a(value, 0, index);
        if (StringUtil.l(parsedScheme, httpScheme)) {
          port[0] = 80;
        }
        else if (StringUtil.l(parsedScheme, httpsScheme)) {
          port[0] = 443;
        }

        value = StringUtil.k(value, index + 3);
        path[0] = "";
      }

      // Relative redirect targets: a leading '/' replaces the whole path. Otherwise a leading './'
      // is removed and the value replaces everything after the last '/' of the current path, so
      // 'img.png' against '/docs/index.html' gives '/docs/img.png'. With no '/' in the path it
      // gives '/img.png'.
      if ((index < 0) && isRelativeAllowed) {
        if (value[0] == '/') {
          path[0] = value;
        }
        else {
          if (value[0] == '.' && value[1] == '/') {
            value = StringUtil.k(value, 2);
          }

          int end;
          for (end = path[0].Length; (end > 0) && (path[0][end - 1] != '/'); end--) {}

          if (end == 0) {
            path[0] = "/" + value;
          }
          else {
            path[0] = path[0].Substring(0, end) + value;
          }
        }
      }
      else {
        // Authority: the path starts at the first '/'. In 'user:pw@host:8080' the first ':' has an
        // '@' after it, so the port is taken from the next ':', giving 8080. The '@' then
        // separates user 'user' and password 'pw' from server 'host'.
        index = value.IndexOf("/");
        if (index > -1) {
          path[0] = StringUtil.k(value, index);
          value = StringUtil.a(value, 0, index);
        }

        index = value.IndexOf(":");
        if (index > -1) {
          if (value.IndexOf("@", index) > -1) {
            index = value.IndexOf(":", index + 1);
          }
        }

        if (index > -1) {
          port[0] = int.Parse(StringUtil.k(value, index + 1));
          value = StringUtil.a(value, 0, index);
        }

        server[0] = value;
        index = value.IndexOf("@");
        if (index > -1) {
          server[0] = StringUtil.k(value, index + 1);
          value = StringUtil.a(value, 0, index);
          index = value.IndexOf(":");
          if (index > -1) {
            urlPassword[0] = StringUtil.k(value, index + 1);
            value = StringUtil.a(value, 0, index);
          }

          urlUser[0] = value;
        }
      }

      if (bracketedHost != null) {
        server[0] = bracketedHost;
        A(true);
      }

      // Redirect locations follow EncodeRedirectLocation and other URLs follow EncodeURL; the
      // query is encoded only when EncodeQueryString is also on. An empty path becomes '/'.
      bool encode = isRelativeAllowed ? encodeRedirectLocation : encodeUrl;
      if (path[0].Length == 0) {
        path[0] = "/";
      }

      if (encode) {
        if (path[0].Length > 0) {
          path[0] = v(path[0], false);
        }

        if (query.Length > 0) {
          if (encodeQueryString) {
            query = v(query, true);
          }
        }
      }

      if (query.Length > 0) {
        path[0] = path[0] + "?" + query;
      }
    }

    /// <summary>
    /// Encodes a path or a query with the shared encoder. Each call sets the '/' setting to
    /// !isQuery and the '=' setting to isQuery, so state left by the previous call does not carry
    /// over.
    /// </summary>
    protected internal string v(string value, bool isQuery) {
      urlEncoder.A('/', !isQuery);
      urlEncoder.A('=', isQuery);
      urlEncoder.y(StringUtil.Ub(value));
      urlEncoder.P();
      return StringUtil.UU(urlEncoder.A());
    }

    /// <summary>
    /// Returns the path including any query, as written in the request line.
    /// </summary>
    public string z() {
      return urlPath;
    }

    public ProxySettings UM() {
      return proxy;
    }

    public void ds(ProxySettings value) {
      proxy = value;
    }

    public byte[] UU() {
      return postData;
    }

    public void dJ(byte[] value) {
      postData = StringUtil.F(value);
    }

    public string UE() {
      return contentType;
    }

    public void dC(string value) {
      contentType = value != null ? value : "";
    }

    public string Ud() {
      return returnedContentType;
    }

    /// <summary>
    /// Turning the log on starts a new empty buffer each time; turning it off discards the buffer.
    /// </summary>
    public void dE(bool enabled) {
      if (enabled) {
        requestLog = new ByteBuffer();
      } else {
        requestLog = null;
      }
    }

    /// <summary>
    /// Returns the logged bytes as text through StringUtil.UU, or empty when logging is off.
    /// </summary>
    public string UL() {
      if (requestLog == null) {
        return "";
      }

      return StringUtil.UU(requestLog.T());
    }

    public bool Ux() {
      return allowCompression;
    }

    public void dF(bool value) {
      allowCompression = value;
    }

    public bool UA() {
      return useChunkedEncoding;
    }

    public void dg(bool value) {
      useChunkedEncoding = value;
    }

    /// <summary>
    /// Rebuilds authorization from the current scheme and credentials before returning it, so it
    /// reflects any change to user or password.
    /// </summary>
    public string UN() {
      BuildAuthorization();
      return authorization;
    }

    /// <summary>
    /// Sets proxy.aqn, which dl checks when a proxy challenges, from proxy.e(). 0 gives 'Basic '
    /// plus StringUtil.Q(1, user:password) when either part is set. 1 answers a proxy Digest
    /// challenge that has arrived, for currentMethod, the path and the post data. 4 gives
    /// challengeScheme plus the result of G, held back until a challenge arrives while
    /// ProxyAuthenticateAfterHeader is on. Other schemes leave aqn as it was.
    /// </summary>
    private void BuildProxyAuthorization() {
      switch (proxy.e()) {
        case 0:
          proxy.aqn = "";
          if (!(proxy.M().Length == 0 && proxy.T().Length == 0)) {
            proxy.aqn = "Basic " + StringUtil.Q(1, proxy.M() + ":" + proxy.T());
          }

          break;
        case 1:
          proxy.aqn = "";
          if (!(proxy.M().Length == 0 && proxy.T().Length == 0 || !(proxyAuthenticate.Length > 0))) {
            this.proxyDigestAuth.L(proxy.M(), proxy.T());
            this.proxyDigestAuth.D(currentMethod, z(), UU());
            proxy.aqn = this.proxyDigestAuth.e();
          }

          break;
        case 4:
          proxy.aqn = "";
          if (!(proxyAuthenticateAfterHeader && proxyAuthenticate.Length == 0)) {
            proxy.aqn = challengeScheme + " " + this.G(challengeScheme, proxy.M(), proxy.T(), urlServer, challengeData);
          }

          break;
      }
    }

    /// <summary>
    /// Sets authorization, which f sends as the Authorization header, from ahm: 0 gives Basic from
    /// user and password when either is set; 1 gives Digest, only after a challenge; 4 gives
    /// challengeScheme plus the answer from G; 5 gives 'Negotiate ' plus a token from G for target
    /// SS(), or 'HTTP/server' when SS() is empty. Schemes 4 and 5 wait for a challenge unless
    /// AuthenticateAfterHeader is off, and other values leave authorization as it was.
    /// </summary>
    private void BuildAuthorization() {
      negotiateComplete = false;
      switch (ahm) {
        case 0:
          authorization = "";
          if (!(user.Length == 0 && password.Length == 0)) {
            authorization = "Basic " + StringUtil.Q(1, user + ":" + password);
          }

          break;
        case 1:
          authorization = "";
          if (!(user.Length == 0 && password.Length == 0 || !(wwwAuthenticate.Length > 0))) {
            digestAuth.L(user, password);
            digestAuth.D(currentMethod, z(), UU());
            authorization = digestAuth.e();
          }

          break;
        case 4:
          authorization = "";
          if (!(authenticateAfterHeader && !(wwwAuthenticate.Length > 0))) {
            authorization = challengeScheme + " " + this.G(challengeScheme, user, password, urlServer, challengeData);
          }

          break;
        case 5:
          authorization = "";
          if (!(authenticateAfterHeader && !(wwwAuthenticate.Length > 0))) {
            string target = SS();
            if (target == null || target.Length == 0) {
              target = "HTTP/" + urlServer;
            }

            authorization = this.G("Negotiate", user, password, target, challengeData);
            // negotiateComplete is judged on the bare token, before the 'Negotiate ' prefix is
            // added, and lets ShouldSendBody release the body.
            negotiateComplete = NtlmMessageBuilder.e(authorization);
            authorization = "Negotiate " + authorization;
          }

          break;
      }
    }

    public string Uc() {
      return user;
    }

    public void @do(string value) {
      user = StringUtil.e(value);
    }

    public string UV() {
      return password;
    }

    public void du(string value) {
      password = StringUtil.e(value);
    }

    /// <summary>
    /// Setting an explicit authorization switches the scheme to 2 unless it is already 2 or 6, so
    /// BuildAuthorization leaves the value alone.
    /// </summary>
    public void dP(string value) {
      authorization = StringUtil.e(value);
      if (!(ahm == 2 || ahm == 6)) {
        ahm = 2;
      }
    }

    public int UO() {
      return ahm;
    }

    /// <summary>
    /// Changing the scheme clears user, password and authorization so that credentials meant for
    /// one scheme are not sent with another; keepConnectionForAuth is recomputed either way.
    /// </summary>
    public void dT(int scheme) {
      if (ahm != scheme) {
        ahm = scheme;
        user = password = authorization = "";
      }

      keepConnectionForAuth = (ahm == 4 || ahm == 5);
    }

    public void dn(string value) {
      acceptTypes = value != null ? value : "";
    }

    public string Uh() {
      return userAgent;
    }

    public void dy(string value) {
      userAgent = value != null ? value : "";
    }

    public string UR() {
      return ifModifiedSince;
    }

    public void dZ(string value) {
      ifModifiedSince = value != null ? value : "";
    }

    public void bK(string value) {
      referer = value != null ? value : "";
    }

    public string UG() {
      return otherHeaders;
    }

    /// <summary>
    /// Normalised through TransferBase.D; f appends the result exactly as stored.
    /// </summary>
    public void bd(string value) {
      otherHeaders = TransferBase.D(value);
    }

    public string Uw() {
      return statusLine;
    }

    public bool Up() {
      return usePlatformClient;
    }

    public void bb(bool value) {
      usePlatformClient = value;
    }

    public string UY() {
      return httpVersion;
    }

    public void bq(string value) {
      httpVersion = value != null ? value : "";
    }

    public int Ui() {
      return followRedirects;
    }

    public void bA(int value) {
      followRedirects = value;
    }

    /// <summary>
    /// A negative limit becomes 0, which means no limit.
    /// </summary>
    public void bX(long value) {
      transferredDataLimit = value >= 0 ? value : 0;
    }

    public HeaderList UK() {
      return cookies;
    }

    /// <summary>
    /// bI checks the index, throwing 156 when it is out of range, and fills an empty slot with a
    /// new Cookie, so the result is not null.
    /// </summary>
    public Cookie bH(int index) {
      bI(index);
      return (Cookie)cookies.M(index);
    }

    internal void bI(int index) {
      if (!(index >= 0 && index < cookies.j())) {
        throw new HttpException(156, "Invalid cookie index.");
      }

      if (cookies.M(index) == null) {
        cookies.g(new Cookie(), index);
      }
    }

    public void bm(string value) {
      methodOverride = StringUtil.e(value);
    }

    public byte[] UJ() {
      return transferredData.T();
    }

    public string UF() {
      return transferredHeaders.F();
    }

    /// <summary>
    /// Runs a two-step WS-Trust SPNEGO exchange as two POSTs to the current URL, carrying NTLM
    /// tokens from ntlm.I, and returns values from the final reply joined with ';'. dJ replaces
    /// postData and dR(2) runs the full action for each step, so the previous post data is lost and
    /// every event fires as for a normal POST.
    /// </summary>
    private string GetSpnegoSecurityData() {
      NtlmMessageBuilder ntlm = new NtlmMessageBuilder(false, false, false);
      ntlm.n(base.A());
      ntlm.u(true);
      XmlSoapClient xml = new XmlSoapClient(null, aek);
      xml.P(true);
      string negotiateToken = StringUtil.D(ntlm.I("NTLM", user, "", password, "", StreamBase.m, null));
      string messageId = StringUtil.b();
      string contextId = StringUtil.b();
      // The first envelope is a WS-Trust Issue request that carries the first token, built with no
      // challenge bytes. Its To element is the current URL from F(), and contextId is reused in
      // the second envelope so both requests belong to one exchange.
      string firstRequest = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">" + F() + "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>      <t:KeySize>256</t:KeySize>      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + negotiateToken + "</t:BinaryExchange>    </t:RequestSecurityToken>  </s:Body></s:Envelope>";
      dJ(Base64Codec.H(firstRequest));
      // dR(2) POSTs the envelope set by dJ, and the reply body is read back through UJ().
      dR(2);
      string firstResponse = Base64Codec.b(UJ());
      xml.H(firstResponse);
      xml.yn("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
      byte[] challenge = StringUtil.G(xml.tG());
      // The second token is built from the challenge bytes taken out of the first reply.
      string authenticateToken = StringUtil.D(ntlm.I("NTLM", user, "", password, "", challenge, null));
      messageId = StringUtil.b();
      string secondRequest = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">" + F() + "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + authenticateToken + "</t:BinaryExchange>    </t:RequestSecurityTokenResponse>  </s:Body></s:Envelope>";
      dJ(Base64Codec.H(secondRequest));
      dR(2);
      string secondResponse = Base64Codec.b(UJ());
      xml.tY();
      xml.H(secondResponse);
      // The result joins five values with ';': the ntlm.w output for the encrypted key, which is
      // told whether the URL is HTTPS; the security context token element; its identifier; its
      // expiry; and the whole response element.
      bool[] secure = new bool[1] {StringUtil.l(urlScheme, httpsScheme)};
      xml.yn("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
      byte[] encryptedKey = StringUtil.G(xml.tG());
      string result = StringUtil.D(ntlm.w(encryptedKey, 0, secure));
      xml.yn("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
      result = result + ";" + ((XmlNode)xml.b().D(0)).s();
      xml.yn("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
      result = result + ";" + xml.tG();
      xml.yn("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
      result = result + ";" + xml.tG();
      xml.yn("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
      result = result + ";" + ((XmlNode)xml.b().D(0)).s();
      return result;
    }

    /// <summary>
    /// Handles named settings. item.k matches the name and item.P() marks a read. Reads return the
    /// value as text, writes apply it and return an empty string, and unknown names go to base.l. A
    /// write to a read-only name such as TransferredData or StatusLine matches no branch and also
    /// reaches base.l.
    /// </summary>
    protected internal override string l(ConfigItem item) {
      if (item.k("UsePlatformHTTPClient")) {
        if (item.P()) {
          return this.Up() + "";
        }

        this.bb(item.G());
      }
      else if (item.k("HttpVersion")) {
        if (item.P()) {
          return this.UY();
        }

        this.bq(item.R());
      }
      else if (item.k("UseChunkedEncoding")) {
        if (item.P()) {
          return this.UA() + "";
        }

        this.dg(item.G());
      }
      else if (item.k("IgnoreInvalidChunkHeaders")) {
      }
      else if (item.k("AllowHTTPCompression")) {
        if (item.P()) {
          return this.Ux() + "";
        }

        this.dF(item.G());
      }
      else if (item.k("UserAgent")) {
        if (item.P()) {
          return this.Uh();
        }

        this.dy(item.R());
      }
      else if (item.k("Authorization")) {
        if (item.P()) {
          return this.UN();
        }

        this.dP(item.R());
      }
      else if (item.k("TransferredDataLimit") || item.k("MaxTransferredData")) {
        if (item.P()) {
          return transferredDataLimit + "";
        }

        transferredDataLimit = item.D();
      }
      else if (item.k("TransferredData") && item.P()) {
        return StringUtil.UU(this.UJ());
      }
      else if (item.k("TransferredHeaders") && item.P()) {
        return this.UF();
      }
      else if (item.k("StatusLine") && item.P()) {
        return this.Uw();
      }
      else if (item.k("TransferredRequest")) {
        if (item.P()) {
          return (this.UL() != null) ? this.UL() : "";
        }

        // Any value other than 'On', as compared by StringUtil.l, turns the request log off.
        this.dE(StringUtil.l(item.j(), "On"));
      }
      else if (item.k("SentHeaders") && item.P()) {
        // Shows the last request head, with the fields named in SecureHeaderFields masked.
        return (this.sentData == null) ? "" : this.MaskHeaders(StringUtil.UU(this.sentData), this.secureHeaderFields);
      }
      else if (item.k("SecureHeaderFields")) {
        if (item.P()) {
          return secureHeaderFields;
        }

        secureHeaderFields = item.j();
      }
      else if (item.k("ReturnedContentType") && item.P()) {
        return this.Ud();
      }
      else if (item.k("KeepAlive")) {
        if (item.P()) {
          return this.M() + "";
        }

        this.b(item.G());
      }
      else if (item.k("ProxyAuthScheme")) {
        if (item.P()) {
          return proxy.e() + "";
        }

        proxy.T(item.u());
      }
      else if (item.k("ProxyAuthorization")) {
        if (item.P()) {
          return proxy.x();
        }

        proxy.j(item.R());
      }
      else if (item.k("ProxyPassword")) {
        if (item.P()) {
          return proxy.T();
        }

        proxy.Q(item.R());
      }
      else if (item.k("ProxyUser")) {
        if (item.P()) {
          return proxy.M();
        }

        proxy.R(item.R());
      }
      else if (item.k("ProxyServer")) {
        if (item.P()) {
          return proxy.P();
        }

        proxy.D(item.R());
      }
      else if (item.k("ProxyPort")) {
        if (item.P()) {
          return proxy.c() + "";
        }

        proxy.O(item.u());
      }
      else if (item.k("ProxySSL") && ahb) {
        if (item.P()) {
          return proxy.O() + "";
        }

        proxy.H(item.u());
      }
      else if (item.k("IfModifiedSince")) {
        if (item.P()) {
          return this.UR();
        }

        dZ(item.j());
      }
      else if (item.k("LocalFile")) {
        if (item.P()) {
          return this.Q();
        }

        base.H(item.j());
      }
      else if (item.k("MaxHTTPCookies")) {
        if (item.P()) {
          return this.maxCookies + "";
        }

        this.maxCookies = item.u();
      }
      else if (item.k("MaxHeaders")) {
        if (item.P()) {
          return this.maxHeaders + "";
        }

        this.maxHeaders = item.u();
      }
      else if (item.k("AcceptEncoding")) {
        if (item.P()) {
          return (acceptEncoding != null) ? acceptEncoding : "";
        }

        acceptEncoding = item.R();
      }
      else if (item.k("EncodeURL")) {
        if (item.P()) {
          return encodeUrl + "";
        }

        encodeUrl = item.G();
      }
      else if (item.k("EncodeQueryString")) {
        if (item.P()) {
          return encodeQueryString + "";
        }

        encodeQueryString = item.G();
      }
      else if (item.k("EncodeRedirectLocation")) {
        if (item.P()) {
          return this.encodeRedirectLocation + "";
        }

        this.encodeRedirectLocation = item.G();
      }
      else if (item.k("GetOn302Redirect")) {
        if (item.P()) {
          return this.getOn302Redirect + "";
        }

        this.getOn302Redirect = item.G();
      }
      else if (item.k("AbsoluteURI")) {
        if (item.P()) {
          return absoluteUri + "";
        }

        absoluteUri = item.G();
      }
      else if (item.k("AuthenticateAfterHeader")) {
        if (item.P()) {
          return authenticateAfterHeader.ToString() + "";
        }

        authenticateAfterHeader = item.G();
      }
      else if (item.k("FireProxyTransfer")) {
        if (item.P()) {
          return fireProxyTransfer + "";
        }

        fireProxyTransfer = item.G();
      }
      else if (item.k("Append")) {
        if (item.P()) {
          return this.appendToFile + "";
        }

        this.appendToFile = item.G();
      }
      else if (item.k("PostDataAfterNegotiate")) {
        if (item.P()) {
          return (this.postDataAfterNegotiate) + "";
        }

        this.postDataAfterNegotiate = item.G();
      }
      else if (item.k("DontClearCookiesOnUrlChange")) {
        if (item.P()) {
          return (keepCookiesOnUrlChange) + "";
        }

        keepCookiesOnUrlChange = item.G();
      }
      else if (item.k("FollowRedirects")) {
        if (item.P()) {
          return this.Ui() + "";
        }

        this.bA(item.u());
      }
      else if (item.k("MaxRedirectAttempts")) {
        if (item.P()) {
          return maxRedirectAttempts + "";
        }

        maxRedirectAttempts = item.u();
      }
      else if (item.k("HttpCookies")) {
        if (item.P()) {
          return (cookieHeader != null) ? cookieHeader : "";
        }

        this.cookieHeader = item.R();
      }
      else if (item.k("BytesTransferred") && item.P()) {
        return this.bytesTransferred + "";
      }
      else if (item.k("ChunkSize")) {
        if (item.P()) {
          return chunkSize + "";
        }

        chunkSize = item.u();
      }
      else if (item.k("AllowIdenticalRedirectURL")) {
        if (item.P()) {
          return (allowIdenticalRedirectUrl) + "";
        }

        allowIdenticalRedirectUrl = item.G();
      }
      else if (item.k("ProxyAuthenticateAfterHeader")) {
        if (item.P()) {
          return (proxyAuthenticateAfterHeader) + "";
        }

        proxyAuthenticateAfterHeader = item.G();
      }
      else if (item.k("SpnegoSecurityData") && item.P()) {
        return GetSpnegoSecurityData();
      }
      else if (item.k("OtherHeaders")) {
        if (item.P()) {
          return (UG() != null) ? UG() : "";
        }

        this.bd(item.R());
      }
      else if (item.k("KerberosToken") && !item.P()) {
        dT(2);
        this.dP("Negotiate " + item.j());
      }
      else {
        return base.l(item);
      }

      return "";
    }

    /// <summary>
    /// This and the event methods that follow forward to events and do nothing when the owner does
    /// not implement HttpEvents.
    /// </summary>
    public override void p(int code, string message) {
      if (this.events != null) {
        this.events.Z(code, message);
      }
    }

    public override void C(string name, int code, string text, string detail) {
      if (this.events != null) {
        this.events.Y(name, code, text);
      }
    }

    public override void i(int code, string message) {
      if (this.events != null) {
        this.events.CK(code, message);
      }
    }

    public override void Ci(int direction) {
      if (this.events != null) {
        this.events.Sl(direction);
      }
    }

    /// <summary>
    /// The progress percentage comes from base.j[direction].k for the byte count.
    /// </summary>
    public override void C(int direction, long bytes, byte[] data) {
      E(direction, bytes, base.j[direction].k(bytes), data);
    }

    public virtual void E(int direction, long bytes, int percent, byte[] data) {
      if (this.events != null) {
        this.events.i(direction, bytes, percent, data);
      }
    }

    /// <summary>
    /// Outgoing data is copied into the request log before the base handles it.
    /// </summary>
    public override void o(int direction, byte[] data) {
      if (this.requestLog != null) {
        this.requestLog.D(data, 0, data.Length);
      }

      base.o(direction, data);
    }

    public override void CE(int direction) {
      if (this.events != null) {
        this.events.Sf(direction);
      }
    }

    public override void q(int code, string message) {
      if (this.events != null) {
        this.events.CC(code, message);
      }
    }

    /// <summary>
    /// Stores a header within maxHeaders, where -1 means no limit. An empty name is a continuation
    /// line and is appended to the last stored header, unless the header it belongs to was dropped.
    /// With maxHeaders 2, the third header is dropped, and headerDropped keeps its continuation
    /// lines from landing on the second. The header event fires in every case.
    /// </summary>
    public void I(string name, string value) {
      if ((name.Length == 0) && (maxHeaders == -1 || (headers.j() <= maxHeaders && !headerDropped))) {
        ((HttpHeader)headers.y()).L(value);
      }
      else if ((maxHeaders == -1) || (headers.j() < maxHeaders)) {
        headers.O(new HttpHeader(name, value));
        headerDropped = false;
      }
      else {
        headerDropped = true;
      }

      E(name, value);
    }

    /// <summary>
    /// Header events are suppressed while aei is set.
    /// </summary>
    public virtual void E(string name, string value) {
      if (this.events != null && this.aei == null) {
        this.events.CW(name, value);
      }
    }

    public virtual void W(string version, int code, string description) {
      if (this.events != null) {
        this.events.a(version, code, description);
      }
    }

    /// <summary>
    /// A cookie equal to a stored one replaces it in place; a new cookie is appended only while the
    /// count is below maxCookies, where -1 means no limit. The cookie event fires even when the
    /// cookie was not stored.
    /// </summary>
    public void bw(Cookie cookie) {
      int index = w(cookie);
      if (index != -1) {
        cookies.g(cookie, index);
      }
      else if ((maxCookies == -1) || (cookies.j() < maxCookies)) {
        cookies.O(cookie);
      }

      C(cookie.n(), cookie.y(), cookie.w(), cookie.c(), cookie.G(), cookie.O());
    }

    /// <summary>
    /// Cookie events are suppressed while aei is set.
    /// </summary>
    public virtual void C(string name, string value, string expires, string domain, string path, bool secure) {
      if (this.events != null && this.aei == null) {
        this.events.W(name, value, expires, domain, path, secure);
      }
    }

    /// <summary>
    /// accept[0] arrives as true, and the handler can set it to false to refuse the redirect.
    /// </summary>
    public virtual void Y(string location, bool[] accept) {
      if (this.events != null) {
        this.events.CS(location, accept);
      }
    }
  }
}
