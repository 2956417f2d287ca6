/*
 * Sends HTTP requests and parses the replies for the owner, either over the inherited socket
 * client or through the platform HttpWebRequest. Each public verb stores the URL and calls
 * StartAction. RunAction then loops: it resets per-request state, builds authorization, runs
 * ExecuteRequest, and retries on redirects or authentication challenges until no retry is needed.
 * ExecuteRequest writes the head from BuildRequestHeaders and uploads the body. ReadResponse then
 * waits while the base class feeds lines and blocks to NotifyData. NotifyData is a state machine
 * over responseState and bodyMode; it parses headers through ProcessHeader, de-chunks and inflates
 * bodies, and routes data to memory or a file.
 */
using System;
using System.Reflection;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Text;
using System.Web;
using System.Threading;
namespace SapConnector
{
    /// Encapsulates the HTTP protocol.
    internal class HttpClient : SocketTransferClient
    {
        #region Private Variables
        /// <summary>
        /// Verb code of the running action, as dispatched in RunAction: 1 GET, 2 POST, 3 HEAD, 4
        /// calls GetCloseStreamAfterTransfer, 5 PUT, 6 DELETE. Zero means idle, and RunAction
        /// refuses to start a second action while this is nonzero.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Response phase that NotifyData and ReadResponse share: 0 waits for a status line, 1
        /// reads header lines, 2 reads the body, and 3 marks the reply complete.
        /// </summary>
        protected internal int responseState = 0;
        /// <summary>
        /// How the end of the body is found: 0 no length known yet, 1 a Content-Length counted down
        /// in remainingLength, 2 expecting a chunk-size line, 3 inside chunk data, 4 reading chunk
        /// trailers after the zero-size chunk.
        /// </summary>
        private int bodyMode = 0;
        /// <summary>
        /// Destination of body bytes: 1 appends them to transferredData, 2 writes them through
        /// WriteChunk, and 0 drops them after a write failure while the reply is still drained.
        /// </summary>
        protected internal int dataMode = 0;
        /// <summary>
        /// Bytes still expected for the current Content-Length body or the current chunk.
        /// NotifyData decrements it and UpdateReadState sizes reads from it.
        /// </summary>
        private long remainingLength = 0L;
        /// <summary>
        /// Raw body bytes received in this request, counted before decompression. It is compared
        /// with transferLimit and reported in transfer events.
        /// </summary>
        private long bytesTransferred = 0L;
        /// <summary>
        /// The caller's request to reuse the connection. It decides the Connection header and
        /// whether RunAction waits for the server to close.
        /// </summary>
        private bool keepAlive = false;
        /// <summary>
        /// When set, HTTP/1.1 requests omit "Connection: close". ParseAuthChallenge sets it for any
        /// challenge, and ResetState and SetAuthScheme set it for modes 4 and 5.
        /// </summary>
        private bool keepConnection = false;
        private bool allowCompression = true;
        private bool useChunkedEncoding = false;
        /// <summary>
        /// The last URL string exactly as given. ApplyUrl compares it with a redirect target, and
        /// the request line uses it when absoluteUri is on.
        /// </summary>
        private string url = "";
        private string urlScheme = "";
        private string urlServer = "";
        /// <summary>
        /// Path of the current URL, including any query string that ParseUrl re-attached after
        /// optional encoding.
        /// </summary>
        private string urlPath = "";
        private UrlEncoder urlEncoder = null;
        private bool encodeUrl = false;
        private bool encodeQueryString = true;
        private bool encodeRedirectLocation = false;
        private bool getOn302Redirect = false;
        /// <summary>
        /// Redirect policy read by TryRedirect: 0 does not follow, 1 follows any Location, 2
        /// follows only when the target keeps the current scheme.
        /// </summary>
        private int followRedirects = 0;
        /// <summary>
        /// Location of a 3xx reply while redirects are enabled. While it is nonempty, body bytes
        /// are discarded and start/end transfer events are suppressed.
        /// </summary>
        private string redirectLocation = "";
        private string user = "";
        private string password = "";
        /// <summary>
        /// Value sent in the Authorization header. UpdateAuthorization rebuilds it for modes 0, 1,
        /// 4 and 5; other modes keep what SetAuthorization stored.
        /// </summary>
        private string authorization = "";
        private string accept = "";
        private string acceptEncoding = "gzip, deflate";
        private string fromAddress = "";
        private string ifModifiedSince = "";
        private string referer = "";
        private string pragma = "";
        /// <summary>
        /// Raw extra header text, appended verbatim just before the blank line that ends the
        /// request head.
        /// </summary>
        private string otherHeaders = "";
        private string statusLine = "";
        private string httpVersion = "1.1";
        /// <summary>
        /// Default User-Agent value; an empty value omits the header.
        /// </summary>
        private string userAgent = "/n software IPWorks HTTP/S Component - www.nsoftware.com";
        /// <summary>
        /// When true, ExecuteRequest hands the request to ExecutePlatformRequest instead of writing
        /// it on the socket.
        /// </summary>
        private bool usePlatformClient = false;
        /// <summary>
        /// Set by Abort and checked only by CheckAbort, which the platform-client loops call
        /// between blocks.
        /// </summary>
        private bool abortRequested = false;
        /// <summary>
        /// True while the current reply is 401 or 407. With fireProxyTransfer off, transfer events
        /// for that reply's body are then skipped.
        /// </summary>
        private bool isAuthChallenge = false;
        private bool fireProxyTransfer = true;
        private bool appendToFile = false;
        /// <summary>
        /// Number of authentication retries in the current action. StartAction resets it, and
        /// ShouldSendBody reads it in digest mode.
        /// </summary>
        private int authAttempts = 0;
        /// <summary>
        /// Accepted WWW-Authenticate value for the current reply. It is cleared per request and
        /// drives TryAuthenticate and UpdateAuthorization.
        /// </summary>
        private string wwwAuthenticate = "";
        private string proxyAuthenticate = "";
        /// <summary>
        /// Scheme word and token taken from an NTLM or Negotiate challenge by ParseAuthChallenge,
        /// and passed back into ComputeProxyAuthorization on the next leg.
        /// </summary>
        private string authSchemeName = "NTLM";
        private string authChallenge = "";
        /// <summary>
        /// When true, NTLM and Negotiate authorization is only computed after a challenge has
        /// arrived. When false it is sent with the first request, and the platform client
        /// pre-authenticates.
        /// </summary>
        private bool authenticateAfterHeader = true;
        /// <summary>
        /// When true, ShouldSendBody holds the body back during an authentication handshake and
        /// sends Content-Length 0 instead.
        /// </summary>
        private bool postDataAfterNegotiate = true;
        /// <summary>
        /// When set, ApplyUrl keeps session cookies even when the host or port changes.
        /// </summary>
        private bool keepCookiesOnUrlChange = false;
        private bool proxyAuthenticateAfterHeader = true;
        private DigestAuthenticator digestAuth = new DigestAuthenticator();
        private DigestAuthenticator proxyDigestAuth = new DigestAuthenticator();
        /// <summary>
        /// Port of the current URL. defaultPort is switched between 80 and 443 by ApplyUrl
        /// according to the URL prefix, and it persists for later URLs that lack a scheme.
        /// </summary>
        private int urlPort = 80;
        private int defaultPort = 80;
        protected internal string defaultScheme = "http";
        /// <summary>
        /// Request body bytes. They are sent before any upload stream or attached file, and are
        /// counted into Content-Length.
        /// </summary>
        private byte[] postData = EmptyBuffers.Empty;
        private string range = "";
        private string contentType = "";
        private string responseContentType = "";
        private string firewallScheme = "";
        private string methodOverride = "";
        private string currentMethod = "";
        /// <summary>
        /// Maximum number of body bytes kept in memory; zero means no limit.
        /// </summary>
        private long transferLimit = 0L;
        /// <summary>
        /// Request head bytes last built, kept for the SentHeaders setting.
        /// </summary>
        protected internal byte[] sentBytes = null;
        /// <summary>
        /// When non-null, it records raw request and upload bytes for the TransferredRequest
        /// setting.
        /// </summary>
        protected internal ByteBuffer transferBuffer = null;
        /// <summary>
        /// Cookies kept between requests and sent as one Cookie header. httpCookies is a one-shot
        /// raw Cookie value that takes precedence and is cleared once sent.
        /// </summary>
        private ObjectList cookies = new ObjectList();
        private string httpCookies = "";
        /// <summary>
        /// Raw response header lines, and the in-memory response body, exposed by
        /// GetTransferredHeaders and GetTransferredData.
        /// </summary>
        private ByteBuffer transferredHeaders = new ByteBuffer();
        private ByteBuffer transferredData = new ByteBuffer();
        protected internal ProxySettings proxySettings = new ProxySettings();
        private HttpEventSink eventSink = null;
        /// <summary>
        /// Limits on stored cookies and response headers; -1 means unlimited.
        /// </summary>
        private int maxCookies = -1;
        private int maxHeaders = -1;
        /// <summary>
        /// Headers of the current response as added by AddHeader. RunAction and TryAuthenticate
        /// look up Connection and Proxy-Connection here.
        /// </summary>
        protected internal ObjectList requestHeaders = new ObjectList();
        /// <summary>
        /// Decompression state created when a gzip or deflate Content-Encoding is seen. gzipHeader
        /// buffers bytes until the whole gzip header is available.
        /// </summary>
        private Inflater inflater = null;
        private int compressionType = -1;
        private OutputBuffer inflateOutput = null;
        private byte[] inflateBuffer = EmptyBuffers.Empty;
        private bool gzipHeaderParsed = false;
        private ByteBuffer gzipHeader = new ByteBuffer();
        /// <summary>
        /// When true, the request line carries the full url and the automatic Host header is left
        /// out.
        /// </summary>
        private bool absoluteUri = false;
        /// <summary>
        /// Number of redirects RunAction may follow in one action before TryRedirect reports too
        /// many.
        /// </summary>
        private int maxRedirectAttempts = 20;
        /// <summary>
        /// Buffer size for chunked uploads; non-positive values fall back to 8192-byte reads.
        /// </summary>
        private int chunkSize = 16384;
        /// <summary>
        /// Scheme names compared case-insensitively against URLs; ApplyUrl also matches them
        /// against the uppercased URL prefix.
        /// </summary>
        protected internal string httpScheme = "HTTP";
        protected internal string httpsScheme = "HTTPS";
        private bool allowIdenticalRedirectUrl = false;
        /// <summary>
        /// Set by UpdateAuthorization in mode 5 when the produced token is a supported mechanism,
        /// which lets ShouldSendBody release the body.
        /// </summary>
        private bool negotiateComplete = false;
        /// <summary>
        /// Comma-separated header names whose values MaskSecureHeaders hides in the SentHeaders
        /// output.
        /// </summary>
        private string secureHeaderFields = "";
        /// <summary>
        /// Cached reflection handle for HttpWebRequest.ServerCertificateValidationCallback. It is
        /// looked up once per process, guarded by certificateCallbackChecked.
        /// </summary>
        private static PropertyInfo certificateCallbackProperty = null;
        #endregion
        #region Public Methods

        /// <summary>
        /// Uses the owner as event sink when it implements HttpEventSink. It then configures the
        /// URL encoder, starts with reading disabled, resets all request state, and sizes both
        /// buffers to 256 KiB.
        /// </summary>
        public HttpClient(object owner, object context) : base(owner, context)
        {
            if (owner is HttpEventSink)
            {
                eventSink = (HttpEventSink)owner;
            }
            urlEncoder = new UrlEncoder(null, context);
            // The encoder treats the ampersand as reserved for every URL; EncodeUrl toggles '/'
            // and '=' per call.
            urlEncoder.SetMode(3);
            urlEncoder.SetReserved('\u0026', true);
            // Reading stays off until ReadResponse enables it, so no data reaches NotifyData
            // before a request has been sent.
            SetReadEnabled(false);
            ExpectedReply = 80;
            ResetState();
            SetInBufferSize(262144);
            SetOutBufferSize(262144);
        }

        /// <summary>
        /// Releases the URL encoder before the base class disposes the socket resources.
        /// </summary>
        public override void Dispose2(bool disposing)
        {
            if (urlEncoder != null)
            {
                urlEncoder.Dispose();
            }
            base.Dispose2(disposing);
        }

        /// <summary>
        /// Turning keep-alive off while connected disconnects at once rather than waiting for the
        /// next request.
        /// </summary>
        public void SetKeepAlive(bool value)
        {
            keepAlive = value;
            if (!value && IsConnected())
            {
                ((IMessagePump)this).Disconnect();
            }
        }

        /// <summary>
        /// Returns the keepAlive flag; the KeepAlive setting reads it through this method.
        /// </summary>
        public bool GetProxyType()
        {
            return keepAlive;
        }

        /// <summary>
        /// The value is placed after "bytes=" in a Range header, and only for HTTP/1.1. While it is
        /// nonempty, CheckResponseStatus rejects any reply other than 206.
        /// </summary>
        public void SetRange(string value)
        {
            range = (value != null) ? value : "";
        }

        /// <summary>
        /// Stores the value in authenticateAfterHeader.
        /// </summary>
        public void SetNonBlocking(bool value)
        {
            authenticateAfterHeader = value;
        }

        /// <summary>
        /// Each verb method parses the URL first, because StartAction builds the request from the
        /// parsed parts. The action code passed selects the method string in RunAction.
        /// </summary>
        public virtual void Delete(string requestUrl)
        {
            SetUrl(requestUrl);
            StartAction(6);
        }

        public virtual void Get(string requestUrl)
        {
            SetUrl(requestUrl);
            StartAction(1);
        }

        public void Head(string requestUrl)
        {
            SetUrl(requestUrl);
            StartAction(3);
        }

        /// <summary>
        /// The flag only takes effect through CheckAbort on the platform-client path; the socket
        /// path relies on base.Abort.
        /// </summary>
        public override void Abort()
        {
            abortRequested = true;
            base.Abort();
        }

        public virtual void Post(string requestUrl)
        {
            SetUrl(requestUrl);
            StartAction(2);
        }

        public virtual void Put(string requestUrl)
        {
            SetUrl(requestUrl);
            StartAction(5);
        }

        /// <summary>
        /// Linear search using Cookie.Equals; it returns -1 when no stored cookie matches.
        /// AddCookie uses it to replace a cookie in place.
        /// </summary>
        public int IndexOfCookie(Cookie cookie)
        {
            for (int i = 0; i < cookies.GetCount(); i++)
            {
                if (cookie.Equals(cookies.Get(i)))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Keeps only persistent cookies and drops session ones, unless keepCookiesOnUrlChange is
        /// set or the list is empty. ApplyUrl calls it when the host or port changes.
        /// </summary>
        public void GetHttpErrorEncoding()
        {
            if (keepCookiesOnUrlChange || cookies.GetCount() == 0)
            {
                return;
            }
            ObjectList kept = new ObjectList();
            for (int i = 0; i < cookies.GetCount(); i++)
            {
                Cookie cookie = (Cookie)cookies.ItemAt(i);
                if (cookie.IsPersistent())
                {
                    kept.Add(cookie);
                }
            }
            cookies = kept;
        }

        /// <summary>
        /// A non-null stream clears the attached file path, so the two upload sources are not both
        /// set.
        /// </summary>
        public void SetUploadStream(ReadableSource stream)
        {
            SetSourceStream(stream);
            if (stream != null)
            {
                SourceFilePath = "";
            }
        }

        /// <summary>
        /// Fills firewallSettings from the system proxy list for the given scheme, and picks a
        /// firewall type from the scheme name. A missing host or port gives type 0.
        /// </summary>
        private void ConfigureFirewall(string scheme)
        {
            // Moving from a configured scheme to none runs GetCloseStreamAfterTransfer, which here
            // calls ResetState.
            if (firewallScheme.Length != 0 && scheme.Length == 0)
            {
                GetCloseStreamAfterTransfer();
            }
            firewallScheme = scheme;
            if (firewallSettings == null)
            {
                firewallSettings = new ProxyConfig();
            }
            firewallSettings.SetHost(GetFirewallHost(scheme));
            firewallSettings.SetPort(GetFirewallPort(scheme));
            string host = firewallSettings.GetHost();
            int port = firewallSettings.GetPort();
            // A proxy entry without both host and port cannot be used, so the firewall is turned
            // off.
            if (host.Length == 0 || port == 0)
            {
                firewallSettings.SetFirewallType(0);
            }
            else if (scheme.Equals("http"))
            {
                firewallSettings.SetFirewallType(7);
            }
            else if (scheme.Equals("https"))
            {
                firewallSettings.SetFirewallType(1);
            }
            else if (scheme.Equals("socks"))
            {
                firewallSettings.SetFirewallType(3);
            }
            else
            {
                firewallSettings.SetFirewallType(0);
            }
        }

        /// <summary>
        /// Proxy list entries are separated by ';'. A bare "host:port" entry applies to every
        /// scheme except socks, and a "scheme=host:port" entry applies only to its scheme; the
        /// first matching entry wins.
        /// </summary>
        private string GetFirewallHost(string scheme)
        {
            if (!ProxySettings.HasProxyList(RaiseProxyReadErrors))
            {
                return "";
            }
            PathTokenizer tokens = new PathTokenizer(ProxySettings.GetProxyList(RaiseProxyReadErrors), ";");
            string entry = "";
            while (tokens.HasMoreTokens())
            {
                entry = tokens.NextToken();
                int equalsIndex = entry.IndexOf("=");
                int colonIndex = entry.IndexOf(":");
                if (equalsIndex < 0 && colonIndex > -1 && !scheme.Equals("socks"))
                {
                    // For "proxy1:8080" this returns "proxy1".
                    return CertificateEncoder.Slice(entry, 0, colonIndex);
                }
                if (colonIndex > -1 && entry.StartsWith(scheme + "="))
                {
                    // For "http=proxy1:8080" with scheme "http", equalsIndex is 4 and colonIndex
                    // 10, so the host is the text between them: "proxy1".
                    return CertificateEncoder.Slice(entry, equalsIndex + 1, colonIndex);
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the same entry matching as GetFirewallHost, returning the number after the first
        /// colon. A non-numeric port makes int.Parse throw FormatException.
        /// </summary>
        private int GetFirewallPort(string scheme)
        {
            if (!ProxySettings.HasProxyList(RaiseProxyReadErrors))
            {
                return 0;
            }
            PathTokenizer tokens = new PathTokenizer(ProxySettings.GetProxyList(RaiseProxyReadErrors), ";");
            string entry = "";
            int equalsIndex = 0;
            while (tokens.HasMoreTokens())
            {
                entry = tokens.NextToken();
                equalsIndex = entry.IndexOf("=");
                int colonIndex = entry.IndexOf(":");
                if (colonIndex > -1 && ((equalsIndex < 0 && !scheme.Equals("socks")) || entry.StartsWith(scheme + "=")))
                {
                    return int.Parse(CertificateEncoder.SliceFrom(entry, colonIndex + 1));
                }
            }
            return 0;
        }

        /// <summary>
        /// Tries the proxy entry for the scheme first and falls back to a socks entry when none is
        /// usable. For http, the host and port move into proxySettings and the firewall is switched
        /// off, so requests are addressed to the proxy directly.
        /// </summary>
        public void ApplyProxyScheme(string scheme)
        {
            ConfigureFirewall(scheme);
            if (firewallSettings.GetFirewallType() == 0)
            {
                ConfigureFirewall("socks");
            }
            else if (scheme.Equals("http"))
            {
                proxySettings.SetServer(firewallSettings.GetHost());
                proxySettings.SetPort(firewallSettings.GetPort());
                firewallSettings.SetFirewallType(0);
            }
        }

        /// <summary>
        /// Checks the URL and picks the remote endpoint and transport type before a new connection.
        /// ExecuteRequest calls it only when not already connected, so an open keep-alive
        /// connection keeps its endpoint.
        /// </summary>
        private void PrepareConnection()
        {
            if (urlServer.Length == 0)
            {
                throw new RfcException2(152, "No server specified in URL.");
            }
            // HTTPS URLs are accepted only when IsEventSinkAware is true; any other scheme is
            // rejected with code 153.
            if (!CertificateEncoder.EqualsIgnoreCase(urlScheme, httpScheme))
            {
                if (!CertificateEncoder.EqualsIgnoreCase(urlScheme, httpsScheme))
                {
                    throw new RfcException2(153, "Specified URLScheme (" + urlScheme + ") is invalid.");
                }
                if (!IsEventSinkAware)
                {
                    throw new RfcException2(153, "Specified URLScheme (" + urlScheme + ") is invalid: this edition does not support SSL URLs.");
                }
            }
            if (proxySettings.IsAutoDetect())
            {
                ApplyProxyScheme(urlScheme);
            }
            // With a proxy server set and an SSL mode other than 3, the socket connects to the
            // proxy itself. Mode 3 keeps the origin host and routes through firewallSettings
            // configured below.
            if (proxySettings.GetServer().Length > 0 && proxySettings.GetSslMode(CertificateEncoder.EqualsIgnoreCase(urlScheme, httpsScheme)) != 3)
            {
                firewallSettings.SetFirewallType(0);
                SetRemoteHost(proxySettings.GetServer());
                SetRemotePort(proxySettings.GetPort());
            }
            else
            {
                SetRemoteHost(urlServer);
                SetRemotePort(urlPort);
            }
            if (!CertificateEncoder.IsEmpty(userAgent))
            {
                firewallSettings.SetUserAgent(userAgent);
            }
            // Base proxy type 3 is used for plain HTTP and 1 for HTTPS. BuildRequestHeaders reads
            // this type back to decide which port counts as default.
            if (CertificateEncoder.EqualsIgnoreCase(urlScheme, httpScheme))
            {
                SetProxyType(3);
            }
            else if (IsEventSinkAware && CertificateEncoder.EqualsIgnoreCase(urlScheme, httpsScheme))
            {
                SetProxyType(1);
            }
            else
            {
                throw new RfcException2(153, "Specified URLScheme is invalid.");
            }
            // The proxy's SSL mode can override the transport type. Mode 3 maps the proxy auth
            // scheme to a firewall type and copies the proxy credentials into firewallSettings.
            if (proxySettings.GetServer().Length > 0)
            {
                switch (proxySettings.GetSslMode(CertificateEncoder.EqualsIgnoreCase(urlScheme, httpsScheme)))
                {
                    case 1:
                        SetProxyType(1);
                        break;
                    case 2:
                        SetProxyType(3);
                        break;
                    case 3:
                        switch (proxySettings.GetAuthScheme())
                        {
                            case 0:
                            case 3:
                                firewallSettings.SetFirewallType(1);
                                break;
                            case 1:
                                firewallSettings.SetFirewallType(8);
                                // This firewall type also needs the request path, taken from
                                // urlPath.
                                firewallSettings.SetRequestPath(ClearEventTarget());
                                break;
                            case 4:
                                firewallSettings.SetFirewallType(4);
                                break;
                            case 5:
                                firewallSettings.SetFirewallType(5);
                                break;
                        }
                        firewallSettings.SetHost(proxySettings.GetServer());
                        firewallSettings.SetPort(proxySettings.GetPort());
                        firewallSettings.SetUser(proxySettings.GetUser());
                        firewallSettings.SetPassword(proxySettings.GetPassword());
                        break;
                }
            }
        }

        public string BuildRequest(string method)
        {
            string request = BuildRequestHeaders(method, true);
            return request;
        }

        /// <summary>
        /// Produces the request head as CRLF-terminated lines ending in a blank line. Without the
        /// request line, ExecutePlatformRequest parses the rest into HttpWebRequest properties.
        /// </summary>
        public string BuildRequestHeaders(string method, bool includeRequestLine)
        {
            // Kept so digest authorization can hash the same method on the next leg.
            currentMethod = method;
            // A port is omitted from Host and from the proxy request line when it equals the
            // transport's default: 80 for proxy type 3, otherwise 443. For example, https on 443
            // gives "Host: server" with no suffix.
            bool isDefaultPort = (urlPort == 80);
            if (base.GetProxyType() != 3)
            {
                isDefaultPort = (urlPort == 443);
            }
            TextBuilder headers = new TextBuilder();
            if (includeRequestLine)
            {
                headers.Append(method + " ");
                // Through a proxy, the request target is absolute: scheme, server and any
                // non-default port, followed by the path.
                if (proxySettings.GetServer().Length > 0)
                {
                    headers.Append(urlScheme + "://" + urlServer);
                    if (!isDefaultPort)
                    {
                        headers.Append(":" + urlPort);
                    }
                }
                if (absoluteUri)
                {
                    headers.Append(url);
                }
                else
                {
                    headers.Append(urlPath);
                }
                headers.Append(" HTTP/" + httpVersion + "\u000d\u000a");
            }
            // The automatic Host header is skipped when otherHeaders starts with "host:" in any
            // case. Only the first five characters are checked, so a Host line placed later in
            // otherHeaders does not suppress it.
            string prefix = (otherHeaders.Length > 4) ? CertificateEncoder.Slice(otherHeaders, 0, 5) : "";
            bool hasHost = CertificateEncoder.EqualsIgnoreCase(prefix, "host:");
            if (!hasHost && !absoluteUri)
            {
                headers.Append("Host: " + urlServer);
                if (!isDefaultPort)
                {
                    headers.Append(":" + urlPort);
                }
                headers.Append("\u000d\u000a");
            }
            if (authorization.Length > 0)
            {
                headers.Append("Authorization: " + authorization + "\u000d\u000a");
            }
            if (proxySettings.GetAuthorization().Length > 0)
            {
                headers.Append("Proxy-Authorization: " + proxySettings.GetAuthorization() + "\u000d\u000a");
            }
            if (accept.Length > 0)
            {
                headers.Append("Accept: " + accept + "\u000d\u000a");
            }
            if (allowCompression && acceptEncoding.Length > 0)
            {
                headers.Append("Accept-Encoding: " + acceptEncoding + "\u000d\u000a");
            }
            if (fromAddress.Length > 0)
            {
                headers.Append("From: " + fromAddress + "\u000d\u000a");
            }
            if (userAgent.Length > 0)
            {
                headers.Append("User-Agent: " + userAgent + "\u000d\u000a");
            }
            if (ifModifiedSince.Length > 0)
            {
                headers.Append("If-Modified-Since: " + ifModifiedSince + "\u000d\u000a");
            }
            if (referer.Length > 0)
            {
                headers.Append("Referer: " + referer + "\u000d\u000a");
            }
            if (pragma.Length > 0)
            {
                headers.Append("Pragma: " + pragma + "\u000d\u000a");
            }
            // Range and "Connection: close" are added only for HTTP/1.1; close is left out when
            // keepAlive, keepConnection or a proxy server is set. HTTP/1.0 gets an explicit
            // Keep-Alive instead, and other versions get neither.
            if (httpVersion.Equals("1.1"))
            {
                if (range.Length > 0)
                {
                    headers.Append("Range: bytes=" + range + "\u000d\u000a");
                }
                if (!keepAlive && !keepConnection && proxySettings.GetServer().Length == 0)
                {
                    headers.Append("Connection: close\u000d\u000a");
                }
            }
            else if (httpVersion.Equals("1.0"))
            {
                if (keepAlive)
                {
                    headers.Append("Connection: Keep-Alive\u000d\u000a");
                }
            }
            // The raw httpCookies value is used for one request and then cleared; otherwise all
            // stored cookies are joined with "; " into one header.
            if (httpCookies.Length > 0)
            {
                headers.Append("Cookie: ").Append(httpCookies).Append("\u000d\u000a");
                httpCookies = "";
            }
            else if (cookies.GetCount() > 0)
            {
                headers.Append("Cookie: ").Append(GetCookie(0).ToString());
                int count = cookies.GetCount();
                for (int i = 1; i < count; i++)
                {
                    headers.Append("; ").Append(GetCookie(i).ToString());
                }
                headers.Append("\u000d\u000a");
            }
            // Overridable hook that runs after the standard headers and before body headers and
            // otherHeaders.
            OnBuildHeaders(headers);
            // Body headers are needed when any body source exists, or when the verb is POST or PUT
            // even with nothing to send.
            if ((postData != null && postData.Length > 0) || SourceStream != null || !(SourceFilePath == null || SourceFilePath.Length == 0) || currentAction == 2 || currentAction == 5)
            {
                // While the body is held back for an authentication handshake, the request
                // advertises an empty body, matching what ExecuteRequest actually sends.
                if (!ShouldSendBody())
                {
                    headers.Append("Content-Length: 0\u000d\u000a");
                }
                else
                {
                    if (contentType.Length > 0)
                    {
                        headers.Append("Content-Type: " + contentType + "\u000d\u000a");
                    }
                    if (useChunkedEncoding)
                    {
                        headers.Append("Transfer-Encoding: chunked\u000d\u000a");
                    }
                    else
                    {
                        // The length is the post data plus the value from base.ReleaseAndNotify;
                        // ExecuteRequest uses the same sum to decide how much to upload.
                        long contentLength = postData.Length + base.ReleaseAndNotify();
                        headers.Append("Content-Length: " + contentLength + "\u000d\u000a");
                    }
                }
            }
            if (otherHeaders.Length > 0)
            {
                headers.Append(otherHeaders);
            }
            // The blank line ends the head; a caller must not add its own, because otherHeaders is
            // inserted before it.
            headers.Append("\u000d\u000a");
            string result = headers.GetText();
            return result;
        }

        /// <summary>
        /// Decides whether the body goes with this request or is held until the authentication
        /// handshake has progressed. The body is always sent when postDataAfterNegotiate is off or
        /// the platform client is used.
        /// </summary>
        private bool ShouldSendBody()
        {
            if (!postDataAfterNegotiate)
            {
                return true;
            }
            else if (usePlatformClient)
            {
                return true;
            }
            else
            {
                switch (Mode)
                {
                    case 1:
                        // Digest: the body waits for the first retry, after the server has
                        // supplied a challenge.
                        return authAttempts > 0;
                    case 4:
                    case 5:
                        // Mode 5 sends it once UpdateAuthorization marked the negotiation
                        // complete; modes 4 and 5 otherwise send it only after a challenge token
                        // has been received.
                        if (Mode == 5 && negotiateComplete)
                        {
                            return true;
                        }
                        return authChallenge != null && authChallenge.Length > 0;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the head text with the values of the listed header names replaced by asterisks.
        /// It is used for the SentHeaders setting, and on any parsing error it returns the text
        /// unchanged.
        /// </summary>
        private string MaskSecureHeaders(string headers, string fields)
        {
            if (CertificateEncoder.IsEmpty(fields))
            {
                return headers;
            }
            try
            {
                string[] names = CertificateEncoder.Split(fields, ",", true);
                if (names.Length == 0)
                {
                    return headers;
                }
                int lineEnd = headers.IndexOf("\u000d\u000a");
                int colon = headers.IndexOf(":");
                string requestLine = "";
                string headerText = headers;
                // When the first CRLF comes before the first colon, the first line is a request
                // line and is kept apart from header parsing. For example, "GET /a
                // HTTP/1.1\r\nHost: h\r\n" splits after the first CRLF.
                if (lineEnd < colon)
                {
                    requestLine = CertificateEncoder.Slice(headers, 0, lineEnd + "\u000d\u000a".Length);
                    headerText = CertificateEncoder.SliceFrom(headers, lineEnd + "\u000d\u000a".Length);
                }
                ObjectList parsed = new ObjectList();
                HeaderUtils.ParseHeaders(parsed, headerText);
                bool masked = false;
                for (int i = 0; i < parsed.GetCount(); i++)
                {
                    HttpHeader header = (HttpHeader)parsed.ItemAt(i);
                    for (int j = 0; j < names.Length; j++)
                    {
                        if (header.HasName(names[j]))
                        {
                            header.SetValue("******");
                            masked = true;
                            break;
                        }
                    }
                }
                // With nothing masked, the original text is returned, preserving its exact
                // formatting.
                if (!masked)
                {
                    return headers;
                }
                TextBuilder result = new TextBuilder();
                result.Append(requestLine);
                for (int i = 0; i < parsed.GetCount(); i++)
                {
                    HttpHeader header = (HttpHeader)parsed.ItemAt(i);
                    result.Append(header.GetName());
                    result.Append(": ");
                    result.Append(header.GetValue());
                    result.Append("\u000d\u000a");
                }
                result.Append("\u000d\u000a");
                return result.GetText();
            }
            catch (Exception)
            {
                return headers;
            }
        }

        /// <summary>
        /// Encodes the built head with TextCodec; building it consumes the one-shot httpCookies
        /// value.
        /// </summary>
        protected internal byte[] GetRequestBytes(string method)
        {
            byte[] request = TextCodec.GetBytes(BuildRequest(method));
            return request;
        }

        protected internal virtual void OnBuildHeaders(TextBuilder headers)
        {
        }

        /// <summary>
        /// Performs the whole request through HttpWebRequest, mapping this object's settings,
        /// headers, proxies and credentials onto it. It pumps events while waiting on asynchronous
        /// calls, then feeds the response headers and body into the same fields and events the
        /// socket path uses.
        /// </summary>
        private void ExecutePlatformRequest(string method, bool sendBody)
        {
            // A resulting zero means no timeout and becomes -1 for HttpWebRequest below.
            int timeout = GetTimeout() * TimeoutScale;
            int protocols = 0;
            int sslFlags = GetOffset();
            // Each protocol group from the offset value is copied only when all its bits are set.
            // The two larger values are also required to exist in SecurityProtocolType on this
            // runtime.
            if ((48 & sslFlags) == 48)
            {
                protocols = protocols | 48;
            }
            if ((192 & sslFlags) == 192)
            {
                protocols = protocols | 192;
            }
            if (Enum.IsDefined(typeof(SecurityProtocolType), 768) && (768 & sslFlags) == 768)
            {
                protocols = protocols | 768;
            }
            if (Enum.IsDefined(typeof(SecurityProtocolType), 3072) && (3072 & sslFlags) == 3072)
            {
                protocols = protocols | 3072;
            }
            if (protocols != 0)
            {
                // ServicePointManager.SecurityProtocol is process-wide, so this affects every
                // other HttpWebRequest in the process; it is left unchanged when no flag matched.
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)protocols;
            }
            // The URL is rebuilt with an explicit port; urlPath already contains the query.
            string requestUrl = urlScheme + "://" + urlServer + ":" + urlPort + urlPath;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(requestUrl));
            request.Method = method;
            bool sendAuthorizationHeader = false;
            // Mode 2 passes the caller-supplied authorization value as-is.
            if (Mode == 2)
            {
                request.Headers["Authorization"] = authorization;
            }
            // Modes 4 and 5 with no user fall back to the current process credentials. An explicit
            // user gets NetworkCredential with Domain. Otherwise, outside mode 2, the
            // Authorization header from BuildRequestHeaders is let through.
            if ((user == null || user.Length == 0) && (Mode == 4 || Mode == 5))
            {
                request.Credentials = CredentialCache.DefaultCredentials;
            }
            else if (user != null && user.Length > 0)
            {
                request.Credentials = new NetworkCredential(user, password, Domain);
            }
            else if (Mode != 2)
            {
                sendAuthorizationHeader = true;
            }
            request.AllowAutoRedirect = (followRedirects != 0);
            request.SendChunked = useChunkedEncoding;
            request.KeepAlive = keepAlive;
            // Pre-authentication follows the inverse of authenticateAfterHeader.
            request.PreAuthenticate = !authenticateAfterHeader;
            if (allowCompression)
            {
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            request.Timeout = (timeout == 0) ? -1 : timeout;
            request.ReadWriteTimeout = (timeout == 0) ? -1 : timeout;
            ConfigureCertificateValidation(request);
            if (contentType != null && contentType.Length > 0 && sendBody)
            {
                request.ContentType = contentType;
            }
            // Without write buffering, HttpWebRequest needs ContentLength or SendChunked set
            // before the body is written; the header loop below sets ContentLength from the built
            // head.
            request.AllowWriteStreamBuffering = false;
            // GetRequestBytes clears httpCookies while building the head, so the value is restored
            // and the second build below still includes the Cookie header.
            string pendingCookies = httpCookies;
            sentBytes = GetRequestBytes(method);
            httpCookies = pendingCookies;
            ObjectList headers = new ObjectList();
            HeaderUtils.ParseHeaders(headers, BuildRequestHeaders(method, false));
            // Headers that HttpWebRequest exposes as properties are assigned through them.
            // Connection, Host, Proxy-Authorization and Transfer-Encoding are skipped, and
            // everything else goes into request.Headers.
            foreach (HttpHeader header in headers)
            {
                switch (header.GetName())
                {
                    // An Authorization header is copied only when credentials were not assigned
                    // above; the break falls through to the generic assignment.
                    case "Authorization":
                        if (sendAuthorizationHeader)
                        {
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    case "Connection":
                    case "Host":
                    case "Proxy-Authorization":
                    case "Transfer-Encoding":
                        continue;
                    case "Accept":
                        request.Accept = header.GetValue();
                        continue;
                    case "Content-Type":
                        request.ContentType = header.GetValue();
                        continue;
                    case "Content-Length":
                        request.ContentLength = long.Parse(header.GetValue());
                        continue;
                    case "If-Modified-Since":
                        request.IfModifiedSince = DateTime.Parse(header.GetValue());
                        continue;
                    case "Referer":
                        request.Referer = header.GetValue();
                        continue;
                    case "User-Agent":
                        request.UserAgent = header.GetValue();
                        continue;
                    case "Range":
                        // The range is applied from the range field through AddRange instead of
                        // copying the header text.
                        ApplyRange(request, range);
                        continue;
                }
                request.Headers[header.GetName()] = header.GetValue();
            }
            bool proxyAssigned = false;
            // Firewall auto-detect uses the system default proxy. Types 1, 4 and 5 become a
            // WebProxy with either the configured or the default credentials, and any other
            // nonzero type is rejected.
            if (firewallSettings.IsAutoDetect())
            {
                request.Proxy = WebProxy.GetDefaultProxy();
                proxyAssigned = true;
            }
            else
            {
                switch (firewallSettings.GetFirewallType())
                {
                    case 1:
                    case 4:
                    case 5:
                        request.Proxy = new WebProxy(firewallSettings.GetHost(), firewallSettings.GetPort());
                        proxyAssigned = true;
                        if (firewallSettings.GetUser() != null && firewallSettings.GetUser().Length > 0)
                        {
                            request.Proxy.Credentials = new NetworkCredential(firewallSettings.GetUser(), firewallSettings.GetPassword());
                        }
                        else
                        {
                            request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                        }
                        break;
                    case 0:
                        break;
                    default:
                        throw new RfcException2(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
                }
            }
            // Without a firewall proxy, the plain proxySettings are used in the same way.
            if (!proxyAssigned)
            {
                if (proxySettings.IsAutoDetect())
                {
                    request.Proxy = WebProxy.GetDefaultProxy();
                }
                else if (!CertificateEncoder.IsEmpty(proxySettings.GetServer()))
                {
                    request.Proxy = new WebProxy(proxySettings.GetServer(), proxySettings.GetPort());
                    if (!CertificateEncoder.IsEmpty(proxySettings.GetUser()))
                    {
                        request.Proxy.Credentials = new NetworkCredential(proxySettings.GetUser(), proxySettings.GetPassword());
                    }
                    else
                    {
                        request.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                }
            }
            IAsyncResult asyncResult = null;
            AsyncState state = new AsyncState();
            // The request stream is obtained asynchronously, and the loop pumps events and checks
            // for abort until OnAsyncCompleted sets the flag.
            if (sendBody)
            {
                Stream requestStream = null;
                try
                {
                    asyncResult = request.BeginGetRequestStream(new AsyncCallback(OnAsyncCompleted), state);
                    while (!state.Completed)
                    {
                        CheckAbort(request);
                        ((IMessagePump)this).DoEvents();
                    }
                    requestStream = request.EndGetRequestStream(asyncResult);
                }
                catch (WebException ex)
                {
                    throw new RfcException2(ex, 151, "Cannot get HTTP request stream: " + RfcException2.GetMessage(ex));
                }
                try
                {
                    // An upload stream takes precedence over the attached file. A file opened here
                    // is always closed afterwards, while a caller's stream is closed only when
                    // CloseStreamAfterTransfer is set.
                    Stream source = (Stream)SourceStream;
                    bool closeSource = base.CloseStreamAfterTransfer;
                    string sourceName = "UploadStream";
                    if (source == null && SourceFilePath != null && SourceFilePath.Length > 0)
                    {
                        try
                        {
                            source = new FileStream(SourceFilePath, FileMode.Open, FileAccess.Read);
                            sourceName = "AttachedFile";
                            closeSource = true;
                        }
                        catch (IOException ex)
                        {
                            throw new RfcException2(ex, 151, "Cannot open AttachedFile: " + RfcException2.GetMessage(ex));
                        }
                    }
                    // The total upload size feeds the percentage in transfer events. It is post
                    // data plus source length.
                    ByteCount = 0L;
                    Chunks[0].Total = 0L;
                    if (postData != null)
                    {
                        Chunks[0].Total = Chunks[0].Total + postData.Length;
                    }
                    if (source != null)
                    {
                        Chunks[0].Total = Chunks[0].Total + source.Length;
                    }
                    if (postData != null)
                    {
                        try
                        {
                            // Post data is written in blocks of at most 4096 bytes; 10000 bytes go
                            // as 4096, 4096 and 1808, with a transfer event after each block.
                            int remaining = postData.Length;
                            int offset = 0;
                            int count = Math.Min(remaining, 4096);
                            while (count > 0)
                            {
                                CheckAbort(request);
                                requestStream.Write(postData, offset, count);
                                if (transferBuffer != null)
                                {
                                    transferBuffer.AppendOrAssignRange(postData, offset, count);
                                }
                                ByteCount = ByteCount + count;
                                OnBlockReceived(0, ByteCount, postData);
                                remaining = remaining - count;
                                offset = offset + count;
                                count = Math.Min(remaining, 4096);
                            }
                        }
                        catch (IOException ex)
                        {
                            throw new RfcException2(ex, 151, "Cannot upload data: " + RfcException2.GetMessage(ex));
                        }
                    }
                    if (source != null)
                    {
                        try
                        {
                            try
                            {
                                int read = 0;
                                byte[] buffer = new byte[4096];
                                // The upload source is copied in 4096-byte reads, checking for
                                // abort and reporting each block.
                                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    CheckAbort(request);
                                    requestStream.Write(buffer, 0, read);
                                    if (transferBuffer != null)
                                    {
                                        transferBuffer.AppendOrAssignRange(buffer, 0, read);
                                    }
                                    ByteCount = ByteCount + read;
                                    OnFileData(0, ByteCount, buffer, 0, read);
                                }
                            }
                            catch (IOException ex)
                            {
                                throw new RfcException2(ex, 151, "Cannot upload " + sourceName + ": " + RfcException2.GetMessage(ex));
                            }
                        }
                        finally
                        {
                            if (closeSource)
                            {
                                source.Close();
                            }
                        }
                    }
                }
                finally
                {
                    if (requestStream != null)
                    {
                        ((IDisposable)requestStream).Dispose();
                    }
                }
            }
            int statusCode = 0;
            string statusDescription = "";
            state.Completed = false;
            HttpWebResponse response = null;
            try
            {
                // The response is awaited with the same polling pattern as the request stream.
                asyncResult = request.BeginGetResponse(new AsyncCallback(OnAsyncCompleted), state);
                while (!state.Completed)
                {
                    CheckAbort(request);
                    ((IMessagePump)this).DoEvents();
                }
                response = (HttpWebResponse)request.EndGetResponse(asyncResult);
            }
            catch (WebException ex)
            {
                // HttpWebRequest throws WebException for error statuses while still carrying the
                // response. Using it lets status, headers and body reach the events before
                // CheckResponseStatus reports the error.
                if (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                else
                {
                    throw new RfcException2(ex, 151, "Cannot retrieve HTTP response: " + RfcException2.GetMessage(ex));
                }
            }
            catch (RfcException2 ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new RfcException2(ex, 151, "Cannot retrieve HTTP response: " + RfcException2.GetMessage(ex));
            }
            try
            {
                // The status line is rebuilt from the response and fired like a parsed line; the
                // version is this object's setting, not the server's.
                statusCode = (int)response.StatusCode;
                statusDescription = response.StatusDescription;
                FireStatusLine(GetHttpVersion(), statusCode, statusDescription);
                statusLine = "HTTP/" + GetHttpVersion() + " " + statusCode + " " + statusDescription;
                headers.Clear();
                transferredHeaders.Reset();
                // Each value of a repeated header becomes its own line, and ProcessHeader handles
                // cookies, challenges and redirects exactly as on the socket path.
                foreach (string name in response.Headers.Keys)
                {
                    string[] values = response.Headers.GetValues(name);
                    for (int i = 0; i < values.Length; i++)
                    {
                        string value = values[i];
                        transferredHeaders.AppendOrAssign(CertificateEncoder.Encode(name + ": " + value + "\u000d\u000a", TextCodec.GetEncoding()));
                        ProcessHeader(name, value);
                    }
                }
                try
                {
                    try
                    {
                        Stream responseStream = response.GetResponseStream();
                        try
                        {
                            base.GetCloseStreamAfterTransfer();
                            transferredData.Reset();
                            // When the base call returns true, the body goes to the target through
                            // WriteChunk, opening the target file at the resume offset if a path
                            // is set; otherwise it is kept in memory.
                            if (base.GetHttpErrorEncoding())
                            {
                                dataMode = 2;
                                if (base.TargetFilePath != null && base.TargetFilePath.Length > 0)
                                {
                                    OpenTargetFile(GetResumeOffset());
                                }
                            }
                            else
                            {
                                dataMode = 1;
                            }
                            int read = 0;
                            byte[] buffer = new byte[4096];
                            while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                CheckAbort(request);
                                bytesTransferred = bytesTransferred + read;
                                if (dataMode == 1)
                                {
                                    if (transferLimit > 0L)
                                    {
                                        // Keeps only the part of this block that fits under the
                                        // limit. With a limit of 5000 and two 4096-byte reads, the
                                        // second keeps 5000 - 4096 = 904 bytes and later blocks
                                        // keep 0, though transfer events still fire.
                                        read = Math.Max(0, Math.Min(read, (int)(transferLimit - (bytesTransferred - read))));
                                    }
                                    if (read > 0)
                                    {
                                        transferredData.AppendOrAssignRange(buffer, 0, read);
                                    }
                                    OnBlockReceived(1, bytesTransferred, CertificateEncoder.CopyBytes(buffer, 0, read));
                                }
                                else if (dataMode == 2)
                                {
                                    try
                                    {
                                        WriteChunk(buffer, 0, read, EmptyBuffers.Empty);
                                        OnBlockReceived(1, bytesTransferred, EmptyBuffers.Empty);
                                    }
                                    catch (RfcException2 ex)
                                    {
                                        // After a write failure the rest of the body is drained
                                        // without storing it, and the error is recorded instead of
                                        // thrown.
                                        dataMode = 0;
                                        SetError(ex);
                                        ReportException(ex);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (responseStream != null)
                            {
                                ((IDisposable)responseStream).Dispose();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new RfcException2(ex, 151, "HTTP protocol error. Cannot read reply: " + RfcException2.GetMessage(ex));
                    }
                }
                finally
                {
                    // Runs even if reading failed, so a non-success status is still turned into
                    // its protocol error.
                    CheckResponseStatus();
                }
            }
            finally
            {
                if (response != null)
                {
                    ((IDisposable)response).Dispose();
                }
            }
        }

        /// <summary>
        /// Installs the certificate callback through reflection when the property exists on this
        /// runtime, and reports through ReadText which case applies. The lookup happens once per
        /// process.
        /// </summary>
        private void ConfigureCertificateValidation(HttpWebRequest request)
        {
            if (!certificateCallbackChecked)
            {
                certificateCallbackChecked = true;
                certificateCallbackProperty = typeof(HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
            }
            if (certificateCallbackProperty != null)
            {
                certificateCallbackProperty.SetValue(request, new RemoteCertificateValidationCallback(this.ValidateServerCertificate), null);
                ReadText(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
            }
            else
            {
                ReadText(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
            }
        }

        /// <summary>
        /// Acceptance defaults to "no policy errors", and ReadFlags may change it through the
        /// shared array. The call is serialized on SyncRoot.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            bool[] accepted = new bool[] { errors == SslPolicyErrors.None };
            lock (SyncRoot)
            {
                ReadFlags(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accepted);
            }
            bool result = accepted[0];
            return result;
        }

        /// <summary>
        /// Translates each comma-separated range part into AddRange. "0-99" adds bytes 0 to 99,
        /// "500-" adds from 500 to the end, and "-200" adds the last 200 bytes through a negative
        /// start.
        /// </summary>
        private static void ApplyRange(HttpWebRequest request, string value)
        {
            foreach (string part in value.Split(','))
            {
                int dash = part.IndexOf('-');
                string from = part.Substring(0, dash).Trim();
                string to = part.Substring(dash + 1).Trim();
                if (from.Length == 0)
                {
                    request.AddRange(-long.Parse(to));
                }
                else if (to.Length == 0)
                {
                    request.AddRange(long.Parse(from));
                }
                else
                {
                    request.AddRange(long.Parse(from), long.Parse(to));
                }
            }
        }

        /// <summary>
        /// Asynchronous completion callback; it only sets the flag that the pump loops poll.
        /// </summary>
        private void OnAsyncCompleted(IAsyncResult result)
        {
            AsyncState state = result.AsyncState as AsyncState;
            state.Completed = true;
        }

        /// <summary>
        /// On a pending abort it cancels the platform request and then calls RaiseLastError.
        /// </summary>
        private void CheckAbort(HttpWebRequest request)
        {
            if (abortRequested)
            {
                request.Abort();
                RaiseLastError();
            }
        }

        /// <summary>
        /// Sends one request on the socket path, or delegates to the platform client, then reads
        /// the full reply. Send failures are held until the reply has been read, and ReadResponse
        /// is called even if sending failed.
        /// </summary>
        protected internal void ExecuteRequest(string method, bool sendBody)
        {
            // Clears per-reply state, because ProcessHeader fills these fields while headers
            // arrive.
            Chunks[1].Total = 0L;
            statusLine = "";
            wwwAuthenticate = "";
            proxyAuthenticate = "";
            requestHeaders.Clear();
            transferredHeaders.Reset();
            if (!IsConnected())
            {
                PrepareConnection();
            }
            // A method override replaces the verb in the request line, while currentAction still
            // controls body handling.
            if (methodOverride.Length > 0)
            {
                method = methodOverride;
            }
            if (usePlatformClient)
            {
                abortRequested = false;
                ExecutePlatformRequest(method, sendBody);
                return;
            }
            if (!IsConnected())
            {
                base.IsIPv6Enabled();
            }
            // The head goes out first; SendAll transmits it and then the body follows in separate
            // writes.
            sentBytes = GetRequestBytes(method);
            Exception sendError = null;
            try
            {
                SendAll(sentBytes, 1);
                if (useChunkedEncoding)
                {
                    SetPendingClose(true);
                }
                long contentLength = 0L;
                // Must match BuildRequestHeaders: when ShouldSendBody is false, the head
                // advertised length 0 and nothing is uploaded.
                if (sendBody && ShouldSendBody())
                {
                    contentLength = base.ReleaseAndNotify() + postData.Length;
                }
                // Chunked uploads from a stream proceed even when the computed length is zero.
                if (contentLength > 0L || (useChunkedEncoding && SourceStream != null))
                {
                    Chunks[0].Total = contentLength;
                    ByteCount = 0L;
                    // Progress events are suppressed while following a redirect, so only the final
                    // request reports them.
                    if (redirectLocation.Length == 0)
                    {
                        OnProgress(0);
                    }
                    if (postData.Length > 0)
                    {
                        // Post data is sent first, then the upload stream or, only if there is no
                        // stream, the attached file.
                        UploadSource(new ByteArrayStream(postData), "PostData", true);
                    }
                    if (SourceStream != null)
                    {
                        UploadSource(SourceStream, "UploadStream", base.CloseStreamAfterTransfer);
                        // A stream closed after transfer is also forgotten, so a retry does not
                        // try to read it again.
                        if (base.CloseStreamAfterTransfer)
                        {
                            SourceStream = null;
                        }
                    }
                    else if (SourceFilePath != null && SourceFilePath.Length > 0)
                    {
                        try
                        {
                            UploadSource(new ReadBufferStream(new FileSource(SourceFilePath)), "AttachedFile", true);
                        }
                        catch (IOException ex)
                        {
                            throw new RfcException2(ex, 151, "Cannot open AttachedFile: " + RfcException2.GetMessage(ex));
                        }
                    }
                    // The zero-size chunk and blank line end a chunked body.
                    if (useChunkedEncoding)
                    {
                        SendText("0\u000d\u000a\u000d\u000a", 1);
                    }
                    if (redirectLocation.Length == 0)
                    {
                        OnEnd(0);
                    }
                }
            }
            catch (Exception ex)
            {
                sendError = ex;
            }
            finally
            {
                ReadResponse(sendError);
                SetPendingClose(false);
            }
            if (sendError != null)
            {
                throw new RfcException2(sendError);
            }
        }

        /// <summary>
        /// Copies a source onto the socket. With chunked encoding each read is framed as a ToHex
        /// size line, the data, and a CRLF. The source is closed afterwards when closeSource is
        /// set, and errors while closing are ignored.
        /// </summary>
        private void UploadSource(ReadableSource source, string sourceName, bool closeSource)
        {
            int read = 0;
            byte[] buffer = null;
            try
            {
                // Chunked uploads use chunkSize buffers when it is positive, so each chunk has
                // that maximum size; otherwise reads are 8192 bytes.
                if (useChunkedEncoding && chunkSize > 0)
                {
                    buffer = new byte[chunkSize];
                }
                else
                {
                    buffer = new byte[8192];
                }
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (useChunkedEncoding)
                    {
                        SendText(CertificateEncoder.ToHex(read) + "\u000d\u000a", 1);
                    }
                    ForwardReceived(buffer, 0, read, 2);
                    if (useChunkedEncoding)
                    {
                        SendAll(EmptyBuffers.CrLf, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = "Cannot upload " + sourceName + ": " + RfcException2.GetMessage(ex);
                throw new RfcException2(ex, 151, message);
            }
            finally
            {
                if (closeSource)
                {
                    try
                    {
                        source.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the second token of a status line; for "HTTP/1.1 404 Not Found" that is "404".
        /// Any tokenizer failure becomes a code 151 error quoting the line.
        /// </summary>
        protected internal string ParseStatusCode(string line)
        {
            PathTokenizer tokens = null;
            try
            {
                tokens = new PathTokenizer(line);
                tokens.NextToken();
                return tokens.NextToken();
            }
            catch (Exception)
            {
                string message = "Http protocol error. Cannot parse status line";
                if (line != null)
                {
                    message = message + " \"" + line + "\"";
                }
                message += ".";
                throw new RfcException2(151, message);
            }
        }

        /// <summary>
        /// Returns the text after the status code and one separator; "HTTP/1.1 404 Not Found" gives
        /// "Not Found". Any failure returns an empty string instead of throwing.
        /// </summary>
        protected internal string GetStatusDescription(string line)
        {
            try
            {
                PathTokenizer tokens = new PathTokenizer(line);
                tokens.NextToken();
                string code = tokens.NextToken();
                return CertificateEncoder.SliceFrom(line, line.IndexOf(code) + code.Length + 1);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Blocks until the reply is complete, pumping events while the base class feeds
        /// NotifyData. The outer loop repeats for interim 1xx replies, because NotifyData sets
        /// responseState back to 0 for them.
        /// </summary>
        private void ReadResponse(Exception sendError)
        {
            try
            {
                // Reads are made blocking and line-oriented for the status line; the finally block
                // restores non-blocking, disabled reading for the next request.
                transport.SetBlocking(true);
                responseState = 0;
                SetChunkedMode(true, 0L);
                while (IsConnected() && responseState == 0)
                {
                    statusLine = SendCommand(0, ((ProxyClientSocket)this).GetHttpErrorEncoding());
                    try
                    {
                        string code = ParseStatusCode(statusLine);
                        string description = GetStatusDescription(statusLine);
                        // A non-numeric status code surfaces as FormatException from int.Parse and
                        // is turned into a protocol error.
                        FireStatusLine(GetHttpVersion(), int.Parse(code), description);
                    }
                    catch (FormatException)
                    {
                        string message = "Http protocol error. Cannot parse response code in \"" + ResponseText + "\".";
                        throw new RfcException2(151, message);
                    }
                    statusLine = ResponseText;
                    transferredHeaders.Reset();
                    requestHeaders.Clear();
                    // Switches NotifyData to header parsing and waits until the header block ends.
                    responseState = 1;
                    SetReadEnabled(true);
                    while (IsConnected() && responseState == 1)
                    {
                        ((IMessagePump)this).DoEvents();
                    }
                }
                // An error recorded while reading headers is thrown, unless a send error is
                // pending, which takes precedence.
                if (sendError == null && LastError != null)
                {
                    throw LastError;
                }
                // Waits for the body to finish; a HEAD reply counts as finished when the body
                // phase is reached, since none follows.
                while (responseState != 3 && (currentAction != 3 || responseState != 2) && IsConnected())
                {
                    ((IMessagePump)this).DoEvents();
                }
                // If sending failed and no status line ever arrived, the original send error is
                // reported.
                if (sendError != null && CertificateEncoder.IsEmpty(statusLine))
                {
                    throw new RfcException2(sendError);
                }
                CheckResponseStatus();
            }
            finally
            {
                SetReadEnabled(false);
                transport.SetBlocking(false);
            }
            // The end event is skipped while redirecting, matching the suppressed start event.
            if (redirectLocation.Length == 0)
            {
                OnEnd(1);
            }
        }

        /// <summary>
        /// Turns an unacceptable reply into an exception, checking in order: authentication refused
        /// by a none scheme (code 160), range not honoured (155), then any status other than 2xx or
        /// 101 (151).
        /// </summary>
        private void CheckResponseStatus()
        {
            string code = ParseStatusCode(statusLine);
            if (wwwAuthenticate.Length > 0 && Mode == 3)
            {
                throw new RfcException2(160, "Server requires authentication and AuthScheme was set to authNone.");
            }
            if (proxyAuthenticate.Length > 0 && proxySettings.GetAuthScheme() == 3)
            {
                throw new RfcException2(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
            }
            if (range.Length > 0 && !code.Equals("206"))
            {
                string message = "Range operation is not supported by server. Set range to empty to retrieve the entire page.";
                throw new RfcException2(155, message);
            }
            // The message is the status line after its first space, so "HTTP/1.1 404 Not Found"
            // gives "HTTP protocol error. 404 Not Found."
            if (!code.StartsWith("2") && !code.Equals("101"))
            {
                // A 304 or 305 reply to GET or HEAD cancels any pending redirect.
                if ((currentAction == 1 || currentAction == 3) && (code.Equals("304") || code.Equals("305")))
                {
                    redirectLocation = "";
                }
                // A 303, or a 302 when getOn302Redirect is set, turns the redirected request into
                // a GET without a body by dropping post data and the upload stream.
                if (code.Equals("303") || (code.Equals("302") && getOn302Redirect))
                {
                    currentAction = 1;
                    postData = EmptyBuffers.Empty;
                    if (base.CloseStreamAfterTransfer && SourceStream != null)
                    {
                        try
                        {
                            SourceStream.Close();
                        }
                        catch (IOException)
                        {
                        }
                    }
                    SourceStream = null;
                }
                string message = "HTTP protocol error. " + CertificateEncoder.SliceFrom(statusLine, statusLine.IndexOf(' ') + 1) + ".";
                throw new RfcException2(151, message);
            }
        }

        /// <summary>
        /// Parses a non-negative length in base 10, or another radix for chunk sizes; with radix
        /// 16, "1a" gives 26. Negative or unparsable values become a protocol error.
        /// </summary>
        private long ParseLength(string value, int radix)
        {
            try
            {
                long result = (radix != 10) ? Convert.ToInt64(value, radix) : long.Parse(value);
                if (result >= 0L)
                {
                    return result;
                }
            }
            catch (Exception)
            {
            }
            string message = "HTTP protocol error. Value " + value + " not valid.";
            throw new RfcException2(151, message);
        }

        /// <summary>
        /// Any nonempty challenge keeps the connection open for the next leg. For NTLM or Negotiate
        /// it splits off the scheme word and the optional token, so "Negotiate abc" stores
        /// "Negotiate" and "abc".
        /// </summary>
        private void ParseAuthChallenge(string challenge)
        {
            if (challenge.Length == 0)
            {
                return;
            }
            keepConnection = true;
            string lower = challenge.ToLower();
            if (lower.StartsWith("ntlm") || lower.StartsWith("negotiate"))
            {
                PathTokenizer tokens = new PathTokenizer(challenge);
                authSchemeName = tokens.NextToken();
                if (tokens.HasMoreTokens())
                {
                    authChallenge = tokens.NextToken();
                }
                else
                {
                    authChallenge = "";
                }
            }
        }

        /// <summary>
        /// Records every response header through AddHeader, then reacts to the ones that affect the
        /// exchange. Names are lowercased and matched by prefix.
        /// </summary>
        private void ProcessHeader(string name, string value)
        {
            AddHeader(name, value);
            name = name.ToLower();
            // Location is kept only when redirects are enabled and the status is 3xx; a status
            // line that cannot be parsed is ignored.
            if (name.StartsWith("location") && followRedirects != 0)
            {
                try
                {
                    if (ParseStatusCode(statusLine).StartsWith("3"))
                    {
                        redirectLocation = value;
                    }
                }
                catch (RfcException2)
                {
                }
            }
            else if (name.StartsWith("www-authenticate"))
            {
                // A challenge is accepted only for a scheme the current mode allows, with mode 7
                // allowing all. When several headers qualify, the last one wins.
                string lower = value.ToLower();
                if ((Mode == 7 || Mode == 0) && lower.IndexOf("basic") > -1)
                {
                    wwwAuthenticate = value;
                    ParseAuthChallenge(wwwAuthenticate);
                }
                else if ((Mode == 7 || Mode == 1) && lower.IndexOf("digest") > -1)
                {
                    wwwAuthenticate = value;
                    digestAuth.SetChallenge(wwwAuthenticate);
                }
                else if ((Mode == 7 || Mode == 4) && lower.IndexOf("ntlm") > -1)
                {
                    wwwAuthenticate = value;
                    ParseAuthChallenge(wwwAuthenticate);
                }
                else if ((Mode == 7 || Mode == 5) && lower.IndexOf("negotiate") > -1)
                {
                    wwwAuthenticate = value;
                    ParseAuthChallenge(wwwAuthenticate);
                }
            }
            else if (name.StartsWith("proxy-authenticate"))
            {
                // Proxy challenges follow the same rule with the proxy's auth scheme, where 6
                // allows all and 4 accepts either NTLM or Negotiate.
                int proxyScheme = proxySettings.GetAuthScheme();
                string lower = value.ToLower();
                if ((proxyScheme == 6 || proxyScheme == 0) && lower.IndexOf("basic") > -1)
                {
                    proxyAuthenticate = value;
                    ParseAuthChallenge(proxyAuthenticate);
                }
                else if ((proxyScheme == 6 || proxyScheme == 1) && lower.IndexOf("digest") > -1)
                {
                    proxyAuthenticate = value;
                    proxyDigestAuth.SetChallenge(proxyAuthenticate);
                }
                else if ((proxyScheme == 6 || proxyScheme == 4) && (lower.IndexOf("ntlm") > -1 || lower.IndexOf("negotiate") > -1))
                {
                    proxyAuthenticate = value;
                    ParseAuthChallenge(proxyAuthenticate);
                }
            }
            else if (allowCompression && name.StartsWith("content-encoding"))
            {
                // gzip is checked before deflate; either one creates a fresh inflater and a 64 KiB
                // output buffer and restarts gzip header parsing.
                if (value.IndexOf("gzip") > -1)
                {
                    compressionType = FieldTypeCodes.Gzip;
                }
                else if (value.IndexOf("deflate") > -1)
                {
                    compressionType = FieldTypeCodes.Deflate;
                }
                if (compressionType != -1)
                {
                    inflater = new Inflater();
                    inflateOutput = new OutputBuffer();
                    inflateBuffer = new byte[65536];
                    gzipHeaderParsed = false;
                }
            }
            else if (name.StartsWith("content-length") && bodyMode == 0)
            {
                try
                {
                    remainingLength = ParseLength(value.Trim(), 10);
                    Chunks[1].Total = remainingLength;
                    bodyMode = 1;
                }
                catch (RfcException2 ex)
                {
                    ReportException(ex);
                    try
                    {
                        ConnectCore(false);
                    }
                    catch (RfcException2)
                    {
                    }
                    SetError(ex);
                }
            }
            else if (name.StartsWith("transfer-encoding"))
            {
                if (CertificateEncoder.EqualsIgnoreCase(value.Trim(), "chunked"))
                {
                    bodyMode = 2;
                }
            }
            else if (name.StartsWith("content-type"))
            {
                // Parameters are stripped, so "text/html; charset=utf-8" yields "text/html".
                int end = value.IndexOf(";");
                if (end == -1)
                {
                    end = value.Length;
                }
                responseContentType = CertificateEncoder.Slice(value, 0, end);
            }
            else if (name.StartsWith("set-cookie"))
            {
                // Unparsable Set-Cookie values are ignored.
                Cookie cookie = Cookie.Parse(value);
                if (cookie != null)
                {
                    AddCookie(cookie);
                }
            }
        }

        /// <summary>
        /// Receives status, header and body data from the base class, with lineMode telling whether
        /// the data is a line without its CRLF or a raw block. responseState chooses header or body
        /// handling.
        /// </summary>
        public override void NotifyData(byte[] data, bool lineMode)
        {
            int state = responseState;
            switch (state)
            {
                case 1:
                {
                    if (data.Length > 0)
                    {
                        // Header lines are kept raw, with their CRLF restored, for
                        // GetTransferredHeaders.
                        transferredHeaders.AppendOrAssign(data).Append(EmptyBuffers.CrLf);
                        string line = CertificateEncoder.DecodeLine(data);
                        string name = HeaderUtils.GetName(line);
                        string value = HeaderUtils.GetValue(line);
                        ProcessHeader(name, value);
                    }
                    else
                    {
                        try
                        {
                            // An empty status, or a 1xx status other than 101, means an interim
                            // reply. Its headers end here, and ReadResponse waits for the next
                            // status line.
                            if (!(statusLine.Length != 0 && (!ParseStatusCode(statusLine).StartsWith("1") || ParseStatusCode(statusLine).StartsWith("101"))))
                            {
                                bodyMode = 0;
                                responseState = 0;
                                SetReadEnabled(false);
                                break;
                            }
                        }
                        catch (RfcException2 ex)
                        {
                            ReportException(ex);
                        }
                        int code = int.Parse(ParseStatusCode(statusLine));
                        isAuthChallenge = (code == 401 || code == 407);
                        // The reply is complete with no body when Content-Length is 0, or the
                        // status is 204, 304 or 101.
                        if (!((bodyMode != 1 || remainingLength != 0L) && code != 204 && code != 304 && code != 101))
                        {
                            responseState = 3;
                            SetChunkedMode(true, 0L);
                            break;
                        }
                        responseState = 2;
                        // While redirecting, no target file is opened and no progress event fires,
                        // since the body is discarded.
                        if (redirectLocation.Length == 0)
                        {
                            bool toFile = base.GetHttpErrorEncoding();
                            bool acceptBody;
                            // File output is used only for 200 and 206 replies, or for any status
                            // when a range was requested; other bodies stay in memory.
                            switch (code)
                            {
                                case 200:
                                    acceptBody = true;
                                    break;
                                case 206:
                                    acceptBody = true;
                                    break;
                                default:
                                    acceptBody = (range.Length != 0);
                                    break;
                            }
                            if (!acceptBody)
                            {
                                toFile = false;
                            }
                            if (toFile)
                            {
                                dataMode = 2;
                                // The target file is opened at the resume offset; a failure is
                                // recorded rather than thrown, so the reply is still drained.
                                if (base.TargetFilePath.Length != 0)
                                {
                                    try
                                    {
                                        OpenTargetFile(GetResumeOffset());
                                    }
                                    catch (RfcException2 ex)
                                    {
                                        SetError(ex);
                                        ReportException(ex);
                                    }
                                }
                            }
                            else
                            {
                                dataMode = 1;
                            }
                            OnProgress(1);
                        }
                        // Chunked bodies stay in line mode to read the size line. Otherwise reads
                        // are sized to the remaining length when it is below the maximum line
                        // length, so bytes of a following reply are not consumed.
                        if (bodyMode != 2)
                        {
                            if (bodyMode == 1 && remainingLength < GetMaxLineLength())
                            {
                                SetChunkedMode(false, remainingLength);
                            }
                            else
                            {
                                SetChunkedMode(false, GetMaxLineLength());
                            }
                        }
                    }
                    break;
                }
                case 2:
                {
                    // Chunk-size lines: an empty line, such as the CRLF after chunk data, is
                    // skipped, and chunk extensions after ';' are dropped. For "1a;x=y", 26 bytes
                    // are read next in fixed-size mode.
                    if (bodyMode == 2 && lineMode)
                    {
                        if (data.Length > 0)
                        {
                            try
                            {
                                string sizeLine = CertificateEncoder.DecodeLine(data).Trim();
                                int semicolon = sizeLine.IndexOf(";");
                                if (semicolon > 0)
                                {
                                    sizeLine = CertificateEncoder.Slice(sizeLine, 0, semicolon);
                                }
                                remainingLength = ParseLength(sizeLine, 16);
                                // A zero-size chunk starts the trailer section, read in line mode.
                                if (remainingLength == 0L)
                                {
                                    bodyMode = 4;
                                }
                                else
                                {
                                    bodyMode = 3;
                                    SetChunkedMode(false, remainingLength);
                                }
                            }
                            catch (RfcException2 ex)
                            {
                                // An invalid chunk size resets the connection, ignoring errors
                                // from that, and records the protocol error.
                                try
                                {
                                    StartConnection(false, false);
                                }
                                catch (RfcException2)
                                {
                                }
                                SetError(ex);
                            }
                        }
                    }
                    else if (bodyMode == 4)
                    {
                        // Trailer lines are recorded like headers, but without ProcessHeader; the
                        // empty line after them completes the reply.
                        if (data.Length > 0)
                        {
                            transferredHeaders.AppendOrAssign(data).Append(EmptyBuffers.CrLf);
                            string line = CertificateEncoder.DecodeLine(data);
                            string name = HeaderUtils.GetName(line);
                            string value = HeaderUtils.GetValue(line);
                            if (redirectLocation.Length == 0)
                            {
                                AddHeader(name, value);
                            }
                        }
                        else
                        {
                            responseState = 3;
                        }
                    }
                    else
                    {
                        // Body data: the Content-Length or chunk counter is reduced by the bytes
                        // consumed, and consumed keeps the raw count that bytesTransferred adds
                        // before decompression.
                        if (redirectLocation.Length == 0)
                        {
                            int count = data.Length;
                            if (bodyMode == 3 || bodyMode == 1)
                            {
                                count = (int)Math.Min((long)count, remainingLength);
                                remainingLength = remainingLength - count;
                            }
                            int consumed = count;
                            if (inflater != null)
                            {
                                // The gzip header is parsed from bytes buffered across calls.
                                // Whenever a field is incomplete, the method waits for the next
                                // block, and parsing resumes from the start of the buffer.
                                if (compressionType == FieldTypeCodes.Gzip && !gzipHeaderParsed)
                                {
                                    gzipHeader.Append(data);
                                    int pos = 0;
                                    byte[] header = gzipHeader.ToArray();
                                    if (pos + 3 > header.Length)
                                    {
                                        UpdateReadState(data.Length);
                                        break;
                                    }
                                    // The first three bytes must be the gzip identification bytes
                                    // and the deflate method; anything else is rejected.
                                    if (header[pos++] != 31 || header[pos++] != 139 || header[pos++] != 8)
                                    {
                                        throw new RfcException2(102, "The GZIP header is invalid.");
                                    }
                                    if (pos + 7 > header.Length)
                                    {
                                        UpdateReadState(data.Length);
                                        break;
                                    }
                                    int flags = header[pos++];
                                    // Reserved flag bits must be zero.
                                    if ((flags & 208) != 0)
                                    {
                                        throw new RfcException2(102, "The GZIP header is invalid.");
                                    }
                                    // Skips the four-byte modification time and the extra-flags
                                    // and OS bytes.
                                    pos += 4;
                                    pos++;
                                    pos++;
                                    // The extra field carries a little-endian length; low 6 and
                                    // high 0 skip 6 bytes.
                                    if ((flags & 4) != 0)
                                    {
                                        if (pos + 2 > header.Length)
                                        {
                                            UpdateReadState(data.Length);
                                            break;
                                        }
                                        int headerByte = header[pos++];
                                        int low = (byte)(headerByte & 255);
                                        headerByte = header[pos++];
                                        int high = (byte)(headerByte & 255);
                                        int extraLength = low + (high << 8);
                                        if (pos + extraLength > header.Length)
                                        {
                                            UpdateReadState(data.Length);
                                            break;
                                        }
                                        for (int i = 0; i < extraLength; i++)
                                        {
                                            pos++;
                                        }
                                    }
                                    // The optional file name and comment are zero-terminated
                                    // strings; a missing terminator means more data is needed.
                                    if ((flags & 8) != 0)
                                    {
                                        while (pos < header.Length && header[pos++] != 0)
                                        {
                                        }
                                        if (pos >= header.Length)
                                        {
                                            UpdateReadState(data.Length);
                                            break;
                                        }
                                    }
                                    if ((flags & 16) != 0)
                                    {
                                        while (pos < header.Length && header[pos++] != 0)
                                        {
                                        }
                                        if (pos >= header.Length)
                                        {
                                            UpdateReadState(data.Length);
                                            break;
                                        }
                                    }
                                    // The optional header CRC is two bytes and is skipped, not
                                    // checked.
                                    if ((flags & 2) != 0)
                                    {
                                        if (pos + 2 > header.Length)
                                        {
                                            UpdateReadState(data.Length);
                                            break;
                                        }
                                        pos++;
                                        pos++;
                                    }
                                    gzipHeaderParsed = true;
                                    // Bytes after the header are the start of the compressed
                                    // stream, and the header buffer is emptied for the next
                                    // response.
                                    data = CertificateEncoder.CopyBytes(header, pos, header.Length - pos);
                                    count = data.Length;
                                    gzipHeader.Reset();
                                }
                                inflater.SetInput(data, 0, count);
                                int inflated = 0;
                                // Inflates until the inflater reports no pending input, joining
                                // all output into one block.
                                do
                                {
                                    inflated = inflater.Inflate(inflateBuffer, 0, inflateBuffer.Length);
                                    inflateOutput.Write(inflateBuffer, 0, inflated);
                                } while (inflater.GetAvailable() > 0);
                                data = inflateOutput.ToArray();
                                count = data.Length;
                                inflateOutput.Reset();
                            }
                            // With a limit of 1000 and 800 bytes already counted, a 500-byte block
                            // keeps 200; a result of zero or less stores nothing.
                            if (dataMode == 1 && transferLimit > 0L)
                            {
                                count = Math.Min(count, (int)(transferLimit - bytesTransferred));
                            }
                            bytesTransferred = bytesTransferred + consumed;
                            if (dataMode == 1)
                            {
                                if (count > 0)
                                {
                                    transferredData.AppendOrAssignRange(data, 0, count);
                                }
                                // Transfer events are skipped for 401 and 407 bodies when
                                // fireProxyTransfer is off.
                                if (!isAuthChallenge || fireProxyTransfer)
                                {
                                    OnBlockReceived(1, bytesTransferred, data);
                                }
                            }
                            else if (dataMode == 2)
                            {
                                try
                                {
                                    WriteChunk(data, 0, count, EmptyBuffers.Empty);
                                    if (!isAuthChallenge || fireProxyTransfer)
                                    {
                                        OnBlockReceived(1, bytesTransferred, EmptyBuffers.Empty);
                                    }
                                }
                                catch (RfcException2 ex)
                                {
                                    dataMode = 0;
                                    SetError(ex);
                                    ReportException(ex);
                                }
                            }
                        }
                        else
                        {
                            // While redirecting, body bytes are only counted so UpdateReadState
                            // can tell when the discarded body ends.
                            bytesTransferred = bytesTransferred + data.Length;
                        }
                        UpdateReadState(data.Length);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Adjusts reading after each body block. A finished chunk returns to size-line mode, and a
        /// finished Content-Length body completes the reply; the read size shrinks as the remainder
        /// falls below the maximum line length.
        /// </summary>
        private void UpdateReadState(int length)
        {
            int mode = bodyMode;
            switch (mode)
            {
                case 3:
                    if (remainingLength == 0L)
                    {
                        bodyMode = 2;
                        SetChunkedMode(true, 0L);
                    }
                    else if (remainingLength < GetMaxLineLength())
                    {
                        SetChunkedMode(false, remainingLength);
                    }
                    break;
                case 1:
                    if (remainingLength == 0L)
                    {
                        responseState = 3;
                        SetChunkedMode(true, 0L);
                    }
                    else if (remainingLength < GetMaxLineLength())
                    {
                        SetChunkedMode(false, remainingLength);
                    }
                    // While redirecting, remainingLength is not decremented, so the running byte
                    // count reaching it marks the end of the discarded body.
                    if (redirectLocation.Length > 0 && bytesTransferred >= remainingLength)
                    {
                        responseState = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Switches between line reads ending at CRLF and fixed-size block reads. Reading is paused
        /// while the mode changes, and its previous state is restored afterwards.
        /// </summary>
        protected internal void SetChunkedMode(bool lineMode, long size)
        {
            bool readEnabled = IsReadEnabled();
            SetReadEnabled(false);
            SetSingleLineMode(lineMode);
            SetOutgoingBytes(lineMode ? EmptyBuffers.CrLf : EmptyBuffers.Empty);
            transport.SetReadSize((int)size);
            SetReadEnabled(readEnabled);
        }

        /// <summary>
        /// Overridable reset entry point; here it restores all request state through ResetState.
        /// </summary>
        protected internal virtual void GetCloseStreamAfterTransfer()
        {
            ResetState();
        }

        /// <summary>
        /// In append mode, the download resumes at the existing target file's length; otherwise, or
        /// if the file cannot be inspected, at 0.
        /// </summary>
        private long GetResumeOffset()
        {
            if (appendToFile)
            {
                try
                {
                    LengthParser file = new LengthParser(base.TargetFilePath);
                    return file.Exists() ? file.GetLength() : 0L;
                }
                catch (Exception)
                {
                    return 0L;
                }
            }
            else
            {
                return 0L;
            }
        }

        /// <summary>
        /// Restores URL, headers, body, credentials, proxy credentials, cookies and decompression
        /// state to their defaults. Settings such as httpVersion, userAgent and keepAlive are kept.
        /// </summary>
        private void ResetState()
        {
            urlPort = defaultPort;
            urlScheme = defaultScheme;
            postData = EmptyBuffers.Empty;
            url = urlServer = urlPath = contentType = responseContentType = accept = fromAddress = ifModifiedSince = referer = pragma = otherHeaders = statusLine = SourceFilePath = base.TargetFilePath = methodOverride = redirectLocation = range = currentMethod = "";
            digestAuth.Reset();
            proxyDigestAuth.Reset();
            // NTLM and Negotiate modes keep the connection by default.
            keepConnection = (Mode == 4 || Mode == 5);
            authChallenge = wwwAuthenticate = proxyAuthenticate = "";
            authAttempts = 0;
            proxySettings.SetUser("");
            proxySettings.SetPassword("");
            proxySettings.Authorization = "";
            user = password = authorization = "";
            cookies.Clear();
            requestHeaders.Clear();
            ResetDecompression();
        }

        private void ResetDecompression()
        {
            inflater = null;
            compressionType = -1;
            inflateOutput = null;
            inflateBuffer = EmptyBuffers.Empty;
            gzipHeaderParsed = false;
            gzipHeader.Reset();
        }

        /// <summary>
        /// Clears per-reply counters and modes before each request; RunAction calls it at the top
        /// of every retry.
        /// </summary>
        internal void ResetTransfer()
        {
            base.IsUseNtlmV2();
            remainingLength = 0L;
            bytesTransferred = 0L;
            bodyMode = 0;
            dataMode = 0;
            if (transferBuffer != null)
            {
                transferBuffer.Reset();
            }
        }

        /// <summary>
        /// Returns true when a recorded redirect should be followed, after applying the new URL.
        /// Mode 2 parses the target with the current URL parts as defaults, so a relative Location
        /// always counts as the same scheme.
        /// </summary>
        private bool TryRedirect(int attemptsLeft)
        {
            if (redirectLocation.Length > 0)
            {
                bool follow = false;
                switch (followRedirects)
                {
                    case 1:
                    {
                        follow = true;
                        break;
                    }
                    case 2:
                    {
                        string[] scheme = new string[] { urlScheme };
                        string[] server = new string[] { urlServer };
                        int[] port = new int[] { urlPort };
                        string[] path = new string[] { urlPath };
                        string[] redirectUser = new string[] { user };
                        string[] redirectPassword = new string[] { password };
                        ParseUrl(redirectLocation, scheme, server, path, redirectUser, redirectPassword, port, true);
                        follow = CertificateEncoder.EqualsIgnoreCase(urlScheme, scheme[0]);
                        break;
                    }
                    default:
                    {
                        follow = false;
                        break;
                    }
                }
                if (follow)
                {
                    // With no attempts left, the redirect error replaces the current one and the
                    // loop stops.
                    if (attemptsLeft > 0)
                    {
                        bool[] allowed = new bool[] { true };
                        // The redirect event handler can veto by setting the flag to false; when
                        // allowed, the error is cleared and the next pass requests the new URL.
                        FireRedirectEvent(redirectLocation, allowed);
                        if (allowed[0])
                        {
                            SetError(null);
                            ApplyUrl(redirectLocation, true);
                        }
                        return allowed[0];
                    }
                    SetError(null);
                    SetError(new RfcException2(310, "There were too many redirects."));
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether a challenge justifies another attempt, by clearing LastError when it
        /// does. It returns true only when no error is left. The proxy challenge is used only when
        /// the server sent none.
        /// </summary>
        private bool TryAuthenticate(bool[] closeConnection)
        {
            if (wwwAuthenticate.Length == 0 && proxyAuthenticate.Length == 0)
            {
                return LastError == null;
            }
            bool isProxy = (wwwAuthenticate.Length == 0);
            string challenge = isProxy ? proxyAuthenticate.ToLower() : wwwAuthenticate.ToLower();
            int scheme = isProxy ? proxySettings.GetAuthScheme() : Mode;
            switch (scheme)
            {
                // For these schemes nothing is cleared, so the error stands and no retry happens.
                case 2:
                case 6:
                case 0:
                case 7:
                {
                    break;
                }
                case 1:
                {
                    // Digest clears the error only on the first attempt, giving exactly one retry
                    // with the computed response.
                    if (challenge.StartsWith("digest"))
                    {
                        if (authAttempts == 0)
                        {
                            SetError(null);
                        }
                    }
                    break;
                }
                case 4:
                case 5:
                {
                    if (challenge.StartsWith("ntlm") || challenge.StartsWith("negotiate"))
                    {
                        // A proxy handshake continues unless an authorization was already sent and
                        // no new token came back. The connection is closed when the proxy sent
                        // "Proxy-Connection: close".
                        if (isProxy)
                        {
                            if (!(proxySettings.Authorization.Length != 0 && authChallenge.Length == 0))
                            {
                                SetError(null);
                            }
                            HttpHeader connection = HeaderUtils.FindHeader(requestHeaders, "Proxy-Connection");
                            closeConnection[0] = (connection != null && CertificateEncoder.EqualsIgnoreCase(connection.GetValue(), "close"));
                        }
                        else
                        {
                            // A server handshake continues on the same connection under the same
                            // condition.
                            if (!(authorization.Length != 0 && authChallenge.Length == 0))
                            {
                                SetError(null);
                                closeConnection[0] = false;
                            }
                        }
                    }
                    break;
                }
            }
            return LastError == null;
        }

        /// <summary>
        /// Runs an action and always resets the authentication attempt count afterwards, whether it
        /// succeeded or failed.
        /// </summary>
        public void StartAction(int action)
        {
            try
            {
                RunAction(action);
            }
            finally
            {
                authAttempts = 0;
            }
        }

        /// <summary>
        /// Runs one action to completion, repeating the request for redirects and authentication
        /// legs. Errors are recorded during the loop and raised only after cleanup. Action 0 just
        /// disconnects.
        /// </summary>
        public void RunAction(int action)
        {
            if (action == 0)
            {
                ((IMessagePump)this).Disconnect();
                return;
            }
            if (currentAction != 0)
            {
                throw new RfcException2(143, "Busy performing other action.");
            }
            currentAction = action;
            int redirectsLeft = maxRedirectAttempts;
            try
            {
                while (true)
                {
                    // Per-reply state is reset on every pass, while cookies, credentials and
                    // challenges carry over to the retry.
                    ResetTransfer();
                    requestHeaders.Clear();
                    ResetDecompression();
                    statusLine = "";
                    redirectLocation = "";
                    responseContentType = "";
                    responseState = 0;
                    transferredHeaders.Reset();
                    transferredData.Reset();
                    try
                    {
                        if (currentAction != 4)
                        {
                            // Authorization values are rebuilt before each pass, so a retry uses
                            // the challenge received on the previous one.
                            UpdateAuthorization();
                            UpdateProxyAuthorization();
                        }
                        // A pending challenge without usable credentials fails with code 160
                        // without sending another request.
                        if (currentAction != 4 && wwwAuthenticate.Length > 0 && authorization.Length == 0)
                        {
                            string message = "Server requires authentication but valid authorization credentials could not be found.";
                            SetError(new RfcException2(160, message));
                        }
                        else if (currentAction != 4 && proxyAuthenticate.Length > 0 && proxySettings.Authorization.Length == 0)
                        {
                            string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
                            SetError(new RfcException2(160, message));
                        }
                        else
                        {
                            switch (currentAction)
                            {
                                case 1:
                                    ExecuteRequest("GET", false);
                                    break;
                                case 2:
                                    ExecuteRequest("POST", true);
                                    break;
                                case 3:
                                    ExecuteRequest("HEAD", false);
                                    break;
                                case 4:
                                    // Action 4 resets state and returns; the finally block still
                                    // runs, but RaiseLastError below is skipped.
                                    GetCloseStreamAfterTransfer();
                                    return;
                                case 5:
                                    ExecuteRequest("PUT", true);
                                    break;
                                case 6:
                                    ExecuteRequest("DELETE", false);
                                    break;
                            }
                        }
                    }
                    catch (RfcException2 ex)
                    {
                        // Errors are recorded instead of thrown, so redirect and authentication
                        // handling can inspect the code.
                        SetError(new RfcException2((Exception)ex));
                    }
                    // The connection is reused only with keepAlive on and no "Connection: close"
                    // from the server.
                    bool reuseConnection = keepAlive;
                    if (reuseConnection)
                    {
                        HttpHeader connection = HeaderUtils.FindHeader(requestHeaders, "Connection");
                        if (connection != null)
                        {
                            reuseConnection = !CertificateEncoder.EqualsIgnoreCase(connection.GetValue(), "close");
                        }
                    }
                    bool[] closeConnection = new bool[] { !reuseConnection };
                    bool retry = false;
                    bool authRetry = false;
                    if (LastError != null)
                    {
                        // Protocol errors try a redirect first and then authentication; an
                        // authentication retry keeps the redirect budget. Code 201 forces the
                        // connection closed.
                        switch (LastError.GetCode())
                        {
                            case 151:
                            case 32000:
                                if (TryRedirect(redirectsLeft))
                                {
                                    redirectsLeft = redirectsLeft - 1;
                                    authAttempts = 0;
                                    retry = true;
                                }
                                else if (TryAuthenticate(closeConnection))
                                {
                                    authAttempts++;
                                    retry = true;
                                    authRetry = true;
                                }
                                break;
                            case 201:
                                closeConnection[0] = true;
                                break;
                        }
                    }
                    // When not reusing and not closing explicitly, the loop waits for the server
                    // to close the connection, except on an authentication retry, which goes on at
                    // once.
                    bool waitForClose = (!reuseConnection && !closeConnection[0]) ? !authRetry : false;
                    if (closeConnection[0])
                    {
                        // An explicit close is followed by waiting until the socket and any
                        // firewall negotiation are idle.
                        StartConnection(false, false);
                        waitForClose = true;
                    }
                    if (waitForClose)
                    {
                        while (IsConnected() || (firewallSettings != null && firewallSettings.IsBusy()))
                        {
                            ((IMessagePump)this).DoEvents();
                        }
                    }
                    if (retry)
                    {
                        continue;
                    }
                    break;
                }
            }
            finally
            {
                // Cleanup runs even on exceptions, so the object is idle again and challenge state
                // is cleared before RaiseLastError reports what remained.
                currentAction = 0;
                ((ProxyClientSocket)this).ReleaseAndNotify();
                redirectLocation = "";
                wwwAuthenticate = "";
                proxyAuthenticate = "";
                ResetDecompression();
                base.GetCloseStreamAfterTransfer();
            }
            RaiseLastError();
        }

        public string GetRequestUrl()
        {
            string result = url;
            return result;
        }

        public void SetUrl(string value)
        {
            ApplyUrl(value, false);
        }

        /// <summary>
        /// Parses a new URL, or a redirect target relative to the current one, into the url fields.
        /// It disconnects when scheme, host or port change, updates credentials and cookies, and
        /// rebuilds authorization. An empty URL just resets the parts.
        /// </summary>
        private void ApplyUrl(string newUrl, bool isRedirect)
        {
            int[] port = new int[] { 0 };
            string[] scheme = new string[] { "" };
            string[] server = new string[] { "" };
            string[] path = new string[] { "" };
            string[] newUser = new string[] { "" };
            string[] newPassword = new string[] { "" };
            string previousServer = urlServer;
            int previousPort = urlPort;
            if (newUrl.Length == 0)
            {
                url = "";
                urlScheme = defaultScheme;
                urlServer = "";
                urlPort = defaultPort;
                urlPath = "";
                user = "";
                password = "";
                return;
            }
            if (isRedirect)
            {
                // Redirecting to the same URL is refused unless allowed, and the connection is
                // closed first.
                if (!allowIdenticalRedirectUrl && newUrl.Equals(url))
                {
                    StartConnection(false, false);
                    throw new RfcException2(151, "Attempting to redirect to identical URL.  Aborting connection.");
                }
                // For redirects, the current parts are the defaults, so a Location with only a
                // path keeps scheme, host and port.
                scheme[0] = urlScheme;
                server[0] = urlServer;
                port[0] = urlPort;
                path[0] = urlPath;
            }
            else
            {
                // Outside redirects, the default port follows the URL prefix: "http:" gives 80 and
                // "https:" gives 443, while an unprefixed URL keeps the previous default.
                string upper = newUrl.ToUpper();
                if (upper.StartsWith(httpScheme + ":"))
                {
                    defaultPort = 80;
                }
                else if (upper.StartsWith(httpsScheme + ":"))
                {
                    defaultPort = 443;
                }
                port[0] = defaultPort;
                scheme[0] = defaultScheme;
            }
            url = newUrl;
            ParseUrl(newUrl, scheme, server, path, newUser, newPassword, port, isRedirect);
            urlPath = path[0];
            if (!(CertificateEncoder.EqualsIgnoreCase(urlScheme, scheme[0]) && CertificateEncoder.EqualsIgnoreCase(urlServer, server[0]) && urlPort == port[0]))
            {
                StartConnection(false, false);
            }
            if (scheme[0].Length > 0)
            {
                urlScheme = scheme[0];
            }
            if (server[0].Length > 0)
            {
                urlServer = server[0];
            }
            if (port[0] != 0)
            {
                urlPort = port[0];
            }
            digestAuth.Reset();
            proxyDigestAuth.Reset();
            urlScheme = scheme[0];
            urlServer = server[0];
            urlPort = port[0];
            // For a plain URL, or a redirect under mode 1, stored credentials change only when the
            // URL carries a user or password. A redirect under any other mode takes the URL's
            // credentials, empty ones included.
            if (!((!isRedirect || followRedirects == 1) && newUser[0].Length <= 0 && !(newPassword[0].Length > 0)))
            {
                user = newUser[0];
                password = newPassword[0];
            }
            // Changing host or port drops session cookies through GetHttpErrorEncoding.
            if (!isRedirect)
            {
                if (!(urlPort == previousPort && CertificateEncoder.EqualsIgnoreCase(urlServer, previousServer)))
                {
                    GetHttpErrorEncoding();
                }
            }
            UpdateAuthorization();
            authAttempts = 0;
        }

        private void ParseUrl(string value, string[] scheme, string[] server, string[] path, string[] urlUser, string[] urlPassword, int[] port, bool isRedirect)
        {
            string query = "";
            string ipv6Host = null;
            int index = value.IndexOf("[");
            // A bracketed IPv6 host is taken out first, but only at the start or right after
            // "://", so its colons are not read as a port.
            if (index > -1)
            {
                string prefix = CertificateEncoder.Slice(value, 0, index).Trim();
                if (prefix.EndsWith("://") || prefix.Length == 0)
                {
                    int end = value.IndexOf("]", index);
                    ipv6Host = CertificateEncoder.Slice(value, index, end + 1);
                    value = CertificateEncoder.Slice(value, 0, index) + CertificateEncoder.SliceFrom(value, end + 1);
                }
            }
            index = value.IndexOf("?");
            if (index > -1)
            {
                query = CertificateEncoder.SliceFrom(value, index + 1);
                value = CertificateEncoder.Slice(value, 0, index);
            }
            // A recognized scheme sets its default port, which an explicit port later overrides.
            index = value.IndexOf("://");
            if (index > -1)
            {
                string parsedScheme = scheme[0] = CertificateEncoder.Slice(value, 0, index);
                if (CertificateEncoder.EqualsIgnoreCase(parsedScheme, httpScheme))
                {
                    port[0] = 80;
                }
                else if (CertificateEncoder.EqualsIgnoreCase(parsedScheme, httpsScheme))
                {
                    port[0] = 443;
                }
                value = CertificateEncoder.SliceFrom(value, index + 3);
                path[0] = "";
            }
            // A redirect without a scheme is resolved against the current path. "/x" replaces it,
            // while "b" or "./b" replaces the last segment, so "/a/c" becomes "/a/b".
            if (index < 0 && isRedirect)
            {
                if (value[0] == '/')
                {
                    path[0] = value;
                }
                else
                {
                    if (value[0] == '.' && value[1] == '/')
                    {
                        value = CertificateEncoder.SliceFrom(value, 2);
                    }
                    int length = path[0].Length;
                    while (length > 0 && path[0][length - 1] != '/')
                    {
                        length--;
                    }
                    if (length == 0)
                    {
                        path[0] = "/" + value;
                    }
                    else
                    {
                        path[0] = path[0].Substring(0, length) + value;
                    }
                }
            }
            else
            {
                index = value.IndexOf("/");
                if (index > -1)
                {
                    path[0] = CertificateEncoder.SliceFrom(value, index);
                    value = CertificateEncoder.Slice(value, 0, index);
                }
                // When an '@' follows the first colon, that colon belongs to user info, so the
                // port colon is searched after it.
                index = value.IndexOf(":");
                if (index > -1)
                {
                    if (value.IndexOf("@", index) > -1)
                    {
                        index = value.IndexOf(":", index + 1);
                    }
                }
                if (index > -1)
                {
                    port[0] = int.Parse(CertificateEncoder.SliceFrom(value, index + 1));
                    value = CertificateEncoder.Slice(value, 0, index);
                }
                server[0] = value;
                index = value.IndexOf("@");
                if (index > -1)
                {
                    server[0] = CertificateEncoder.SliceFrom(value, index + 1);
                    value = CertificateEncoder.Slice(value, 0, index);
                    index = value.IndexOf(":");
                    if (index > -1)
                    {
                        urlPassword[0] = CertificateEncoder.SliceFrom(value, index + 1);
                        value = CertificateEncoder.Slice(value, 0, index);
                    }
                    urlUser[0] = value;
                }
            }
            // The bracketed IPv6 host replaces the parsed server, and IPv6 is enabled for the
            // connection.
            if (ipv6Host != null)
            {
                server[0] = ipv6Host;
                SetIPv6Enabled(true);
            }
            // Redirect targets and direct URLs have separate encoding switches; the query is
            // encoded only when encodeQueryString is also set.
            bool encode = isRedirect ? encodeRedirectLocation : encodeUrl;
            if (path[0].Length == 0)
            {
                path[0] = "/";
            }
            if (encode)
            {
                if (path[0].Length > 0)
                {
                    path[0] = EncodeUrl(path[0], false);
                }
                if (query.Length > 0 && encodeQueryString)
                {
                    query = EncodeUrl(query, true);
                }
            }
            if (query.Length > 0)
            {
                path[0] = path[0] + "?" + query;
            }
        }

        /// <summary>
        /// Runs a path or query through the shared encoder, flipping which of '/' and '=' is marked
        /// reserved for the two cases.
        /// </summary>
        protected internal string EncodeUrl(string value, bool isQuery)
        {
            urlEncoder.SetReserved('/', !isQuery);
            urlEncoder.SetReserved('=', isQuery);
            urlEncoder.SetInput(CertificateEncoder.ToBytes(value));
            urlEncoder.Encode();
            string encoded = CertificateEncoder.ToText(urlEncoder.GetOutput());
            return encoded;
        }

        /// <summary>
        /// Returns urlPath; digest authorization and the firewall request path use it as the
        /// request URI.
        /// </summary>
        public string ClearEventTarget()
        {
            string result = urlPath;
            return result;
        }

        /// <summary>
        /// Returns the proxy settings object.
        /// </summary>
        public ProxySettings IsIPv6Enabled()
        {
            ProxySettings result = proxySettings;
            return result;
        }

        public void SetProxySettings(ProxySettings value)
        {
            proxySettings = value;
        }

        /// <summary>
        /// Returns the post data; digest preparation receives it as the request body.
        /// </summary>
        public byte[] IsUseNtlmV2()
        {
            return postData;
        }

        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not affect the request.
        /// </summary>
        public void SetPostData(byte[] value)
        {
            postData = CertificateEncoder.Clone(value);
        }

        public string GetContentType()
        {
            string result = contentType;
            return result;
        }

        public void SetContentType(string value)
        {
            contentType = (value != null) ? value : "";
        }

        public string GetResponseContentType()
        {
            string result = responseContentType;
            return result;
        }

        /// <summary>
        /// Enabling starts a new empty buffer, discarding anything recorded before.
        /// </summary>
        public void SetTransferBuffering(bool value)
        {
            if (value)
            {
                transferBuffer = new ByteBuffer();
            }
            else
            {
                transferBuffer = null;
            }
        }

        public string GetTransferredRequest()
        {
            if (transferBuffer == null)
            {
                return "";
            }
            string result = CertificateEncoder.ToText(transferBuffer.ToArray());
            return result;
        }

        public bool GetAllowCompression()
        {
            bool result = allowCompression;
            return result;
        }

        public void SetAllowCompression(bool value)
        {
            allowCompression = value;
        }

        public bool GetUseChunkedEncoding()
        {
            bool result = useChunkedEncoding;
            return result;
        }

        public void SetUseChunkedEncoding(bool value)
        {
            useChunkedEncoding = value;
        }

        /// <summary>
        /// Recomputes the value from current credentials and challenge before returning it.
        /// </summary>
        public string GetAuthorization()
        {
            UpdateAuthorization();
            string result = authorization;
            return result;
        }

        /// <summary>
        /// Rebuilds the proxy authorization for the proxy auth scheme. 0 builds Basic from user and
        /// password, 1 builds Digest only after a challenge, and 4 runs the NTLM-style computation,
        /// early when proxyAuthenticateAfterHeader is off. Other schemes keep the stored value.
        /// </summary>
        private void UpdateProxyAuthorization()
        {
            switch (proxySettings.GetAuthScheme())
            {
                case 0:
                    proxySettings.Authorization = "";
                    if (proxySettings.GetUser().Length != 0 || proxySettings.GetPassword().Length != 0)
                    {
                        proxySettings.Authorization = "Basic " + CertificateEncoder.EncodeBase64(1, proxySettings.GetUser() + ":" + proxySettings.GetPassword());
                    }
                    break;
                case 1:
                    proxySettings.Authorization = "";
                    if ((proxySettings.GetUser().Length != 0 || proxySettings.GetPassword().Length != 0) && proxyAuthenticate.Length > 0)
                    {
                        proxyDigestAuth.SetCredentials(proxySettings.GetUser(), proxySettings.GetPassword());
                        proxyDigestAuth.Prepare(currentMethod, ClearEventTarget(), IsUseNtlmV2());
                        proxySettings.Authorization = proxyDigestAuth.GetAuthorization();
                    }
                    break;
                case 4:
                    proxySettings.Authorization = "";
                    if (!proxyAuthenticateAfterHeader || proxyAuthenticate.Length > 0)
                    {
                        proxySettings.Authorization = authSchemeName + " " + this.ComputeProxyAuthorization(authSchemeName, proxySettings.GetUser(), proxySettings.GetPassword(), urlServer, authChallenge);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the server authorization for the current mode in the same way as the proxy
        /// version. Mode 5 adds a Kerberos SPN and marks completion; modes not listed keep whatever
        /// authorization already holds.
        /// </summary>
        private void UpdateAuthorization()
        {
            negotiateComplete = false;
            switch (Mode)
            {
                case 0:
                    authorization = "";
                    if (user.Length != 0 || password.Length != 0)
                    {
                        authorization = "Basic " + CertificateEncoder.EncodeBase64(1, user + ":" + password);
                    }
                    break;
                case 1:
                    authorization = "";
                    if ((user.Length != 0 || password.Length != 0) && wwwAuthenticate.Length > 0)
                    {
                        digestAuth.SetCredentials(user, password);
                        digestAuth.Prepare(currentMethod, ClearEventTarget(), IsUseNtlmV2());
                        authorization = digestAuth.GetAuthorization();
                    }
                    break;
                case 4:
                    authorization = "";
                    if (!authenticateAfterHeader || wwwAuthenticate.Length > 0)
                    {
                        authorization = authSchemeName + " " + this.ComputeProxyAuthorization(authSchemeName, user, password, urlServer, authChallenge);
                    }
                    break;
                case 5:
                    authorization = "";
                    if (!authenticateAfterHeader || wwwAuthenticate.Length > 0)
                    {
                        // The SPN defaults to "HTTP/" plus the server name when none is
                        // configured.
                        string spn = ((ProxyClientSocket)this).GetKerberosSpn();
                        if (spn == null || spn.Length == 0)
                        {
                            spn = "HTTP/" + urlServer;
                        }
                        authorization = this.ComputeProxyAuthorization("Negotiate", user, password, spn, authChallenge);
                        negotiateComplete = NtlmAuthenticator.IsSupportedMechanism(authorization);
                        authorization = "Negotiate " + authorization;
                    }
                    break;
            }
        }

        public string GetAuthUser()
        {
            string result = user;
            return result;
        }

        public void SetAuthUser(string value)
        {
            user = CertificateEncoder.NullToEmpty(value);
        }

        public string GetAuthPassword()
        {
            string result = password;
            return result;
        }

        public void SetAuthPassword(string value)
        {
            password = CertificateEncoder.NullToEmpty(value);
        }

        /// <summary>
        /// Setting a raw authorization switches to mode 2 unless the mode is already 2 or 6, so
        /// UpdateAuthorization will not overwrite it.
        /// </summary>
        public void SetAuthorization(string value)
        {
            authorization = CertificateEncoder.NullToEmpty(value);
            if (Mode != 2 && Mode != 6)
            {
                Mode = 2;
            }
        }

        public int GetAuthScheme()
        {
            int result = Mode;
            return result;
        }

        /// <summary>
        /// Changing the scheme clears user, password and authorization; the NTLM and Negotiate
        /// modes also keep the connection.
        /// </summary>
        public void SetAuthScheme(int value)
        {
            if (Mode != value)
            {
                Mode = value;
                user = password = authorization = "";
            }
            keepConnection = (Mode == 4 || Mode == 5);
        }

        public void SetAcceptTypes(string value)
        {
            accept = (value != null) ? value : "";
        }

        public string GetUserAgent()
        {
            string result = userAgent;
            return result;
        }

        public void SetUserAgent(string value)
        {
            userAgent = (value != null) ? value : "";
        }

        public string GetIfModifiedSince()
        {
            string result = ifModifiedSince;
            return result;
        }

        public void SetIfModifiedSince(string value)
        {
            ifModifiedSince = (value != null) ? value : "";
        }

        public void SetReferer(string value)
        {
            referer = (value != null) ? value : "";
        }

        public string GetOtherHeaders()
        {
            string result = otherHeaders;
            return result;
        }

        /// <summary>
        /// Stores the value returned by SocketTransferClient.SetSslAlgorithmList.
        /// </summary>
        public void SetOtherHeaders(string value)
        {
            otherHeaders = SocketTransferClient.SetSslAlgorithmList(value);
        }

        public string GetStatusLine()
        {
            string result = statusLine;
            return result;
        }

        public bool GetUsePlatformClient()
        {
            bool result = usePlatformClient;
            return result;
        }

        public void SetUsePlatformClient(bool value)
        {
            usePlatformClient = value;
        }

        public string GetHttpVersion()
        {
            string result = httpVersion;
            return result;
        }

        /// <summary>
        /// Only "1.1" and "1.0" get version-specific headers in BuildRequestHeaders.
        /// </summary>
        public void SetHttpVersion(string value)
        {
            httpVersion = (value != null) ? value : "";
        }

        public int GetMaxRedirects()
        {
            int result = followRedirects;
            return result;
        }

        /// <summary>
        /// Sets the redirect policy value used by TryRedirect, not a count; the count is
        /// maxRedirectAttempts.
        /// </summary>
        public void SetMaxRedirects(int value)
        {
            followRedirects = value;
        }

        /// <summary>
        /// Negative values become 0, which means unlimited.
        /// </summary>
        public void SetTransferLimit(long value)
        {
            transferLimit = (value >= 0L) ? value : 0L;
        }

        public ObjectList GetCookies()
        {
            return cookies;
        }

        public Cookie GetCookie(int index)
        {
            EnsureCookie(index);
            return (Cookie)cookies.Get(index);
        }

        /// <summary>
        /// Rejects indexes outside the list with code 156, and fills an empty slot with a new
        /// Cookie so callers never receive null.
        /// </summary>
        internal void EnsureCookie(int index)
        {
            if (index < 0 || index >= cookies.GetCount())
            {
                throw new RfcException2(156, "Invalid cookie index.");
            }
            if (cookies.Get(index) == null)
            {
                cookies.Set(new Cookie(), index);
            }
        }

        /// <summary>
        /// Stores the method override that ExecuteRequest uses in place of the verb.
        /// </summary>
        public void SetOverrideUrl(string value)
        {
            methodOverride = CertificateEncoder.NullToEmpty(value);
        }

        public byte[] GetTransferredData()
        {
            byte[] result = transferredData.ToArray();
            return result;
        }

        public string GetTransferredHeaders()
        {
            string result = transferredHeaders.GetString();
            return result;
        }

        /// <summary>
        /// Runs a two-step token exchange against the current URL, posting SOAP envelopes that
        /// carry NTLM messages. It overwrites post data and runs two POST actions, so no other
        /// action may be in progress. The result joins the unwrapped key, context token attribute,
        /// identifier, expiry and response attribute with ';'.
        /// </summary>
        private string GetSpnegoSecurityData()
        {
            NtlmAuthenticator ntlm = new NtlmAuthenticator(false, false, false);
            ntlm.SetNtlmV2Enabled(((ProxyClientSocket)this).IsUseNtlmV2());
            ntlm.SetKeyExchangeEnabled(true);
            XmlStreamParser parser = new XmlStreamParser(null, SyncRoot);
            parser.SetBuildDom(true);
            // The first NTLM message is produced with an empty challenge.
            string negotiateToken = CertificateEncoder.ToBase64(ntlm.Authenticate("NTLM", user, "", password, "", EmptyBuffers.Empty, null));
            // contextId is reused in the second envelope, while messageId is regenerated for it.
            string messageId = CertificateEncoder.NewGuid();
            string contextId = CertificateEncoder.NewGuid();
            string requestXml = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
              "  <s:Header>" +
              "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" +
              "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" +
              "    <a:ReplyTo>" +
              "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
              "    </a:ReplyTo>" +
              "    <a:To s:mustUnderstand=\"1\">" + GetRequestUrl() + "</a:To>" +
              "  </s:Header>" +
              "  <s:Body>" +
              "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" +
              "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" +
              "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" +
              "      <t:KeySize>256</t:KeySize>" +
              "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + negotiateToken + "</t:BinaryExchange>" +
              "    </t:RequestSecurityToken>" +
              "  </s:Body>" +
              "</s:Envelope>";
            SetPostData(TextCodec.GetBytes(requestXml));
            StartAction(2);
            // The reply body is read from transferredData, and the node selected by ValidateXPath
            // is read through GetNodeNamespace.
            string challengeResponse = TextCodec.GetString(GetTransferredData());
            parser.FeedChars(challengeResponse);
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
            byte[] challenge = CertificateEncoder.FromBase64(parser.GetNodeNamespace());
            string authenticateToken = CertificateEncoder.ToBase64(ntlm.Authenticate("NTLM", user, "", password, "", challenge, null));
            messageId = CertificateEncoder.NewGuid();
            string responseXml = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
              "  <s:Header>" +
              "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" +
              "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" +
              "    <a:ReplyTo>" +
              "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
              "    </a:ReplyTo>" +
              "    <a:To s:mustUnderstand=\"1\">" + GetRequestUrl() + "</a:To>" +
              "  </s:Header>" +
              "  <s:Body>" +
              "    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" +
              "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + authenticateToken + "</t:BinaryExchange>" +
              "    </t:RequestSecurityTokenResponse>" +
              "  </s:Body>" +
              "</s:Envelope>";
            SetPostData(TextCodec.GetBytes(responseXml));
            StartAction(2);
            string tokenResponse = TextCodec.GetString(GetTransferredData());
            parser.ResetParser();
            parser.FeedChars(tokenResponse);
            // Whether the URL uses HTTPS is passed to UnwrapMessage through a one-element array.
            bool[] secure = new bool[] { CertificateEncoder.EqualsIgnoreCase(urlScheme, httpsScheme) };
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
            byte[] encryptedKey = CertificateEncoder.FromBase64(parser.GetNodeNamespace());
            string result = CertificateEncoder.ToBase64(ntlm.UnwrapMessage(encryptedKey, 0, secure));
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
            result = result + ";" + ((SecurityToken)parser.GetAttributeList().ItemAt(0)).GetValue();
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
            result = result + ";" + parser.GetNodeNamespace();
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
            result = result + ";" + parser.GetNodeNamespace();
            parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
            result = result + ";" + ((SecurityToken)parser.GetAttributeList().ItemAt(0)).GetValue();
            return result;
        }

        /// <summary>
        /// Handles named settings: a get returns the value as text, and a set stores it and returns
        /// an empty string. Names handled nowhere here, and read-only names used for a set, go to
        /// the base class.
        /// </summary>
        protected internal override string ReadSetting(ColumnContext setting)
        {
            if (setting.IsName("UsePlatformHTTPClient"))
            {
                if (setting.IsGet())
                {
                    return GetUsePlatformClient() + "";
                }
                SetUsePlatformClient(setting.GetBool());
            }
            else if (setting.IsName("HttpVersion"))
            {
                if (setting.IsGet())
                {
                    return GetHttpVersion();
                }
                SetHttpVersion(setting.GetString());
            }
            else if (setting.IsName("UseChunkedEncoding"))
            {
                if (setting.IsGet())
                {
                    return GetUseChunkedEncoding() + "";
                }
                SetUseChunkedEncoding(setting.GetBool());
            }
            else if (setting.IsName("IgnoreInvalidChunkHeaders"))
            {
            }
            else if (setting.IsName("AllowHTTPCompression"))
            {
                if (setting.IsGet())
                {
                    return GetAllowCompression() + "";
                }
                SetAllowCompression(setting.GetBool());
            }
            else if (setting.IsName("UserAgent"))
            {
                if (setting.IsGet())
                {
                    return GetUserAgent();
                }
                SetUserAgent(setting.GetString());
            }
            else if (setting.IsName("Authorization"))
            {
                if (setting.IsGet())
                {
                    return GetAuthorization();
                }
                SetAuthorization(setting.GetString());
            }
            else if (setting.IsName("TransferredDataLimit") || setting.IsName("MaxTransferredData"))
            {
                if (setting.IsGet())
                {
                    return transferLimit + "";
                }
                // Both names store the limit directly, without the clamp that SetTransferLimit
                // applies.
                transferLimit = setting.GetLong();
            }
            else if (setting.IsName("TransferredData") && setting.IsGet())
            {
                return CertificateEncoder.ToText(GetTransferredData());
            }
            else if (setting.IsName("TransferredHeaders") && setting.IsGet())
            {
                return GetTransferredHeaders();
            }
            else if (setting.IsName("StatusLine") && setting.IsGet())
            {
                return GetStatusLine();
            }
            else if (setting.IsName("TransferredRequest"))
            {
                if (setting.IsGet())
                {
                    return GetTransferredRequest() + "";
                }
                // Only the text "On", in any case, enables recording; any other value disables it.
                SetTransferBuffering(CertificateEncoder.EqualsIgnoreCase(setting.GetText(), "On"));
            }
            else if (setting.IsName("SentHeaders") && setting.IsGet())
            {
                // The last head sent, with values of the listed secure fields masked.
                return (sentBytes == null) ? "" : MaskSecureHeaders(CertificateEncoder.ToText(sentBytes), secureHeaderFields);
            }
            else if (setting.IsName("SecureHeaderFields"))
            {
                if (setting.IsGet())
                {
                    return secureHeaderFields;
                }
                secureHeaderFields = setting.GetText();
            }
            else if (setting.IsName("ReturnedContentType") && setting.IsGet())
            {
                return GetResponseContentType();
            }
            else if (setting.IsName("KeepAlive"))
            {
                if (setting.IsGet())
                {
                    return GetProxyType() + "";
                }
                SetKeepAlive(setting.GetBool());
            }
            else if (setting.IsName("ProxyAuthScheme"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetAuthScheme() + "";
                }
                proxySettings.SetAuthScheme(setting.GetInt());
            }
            else if (setting.IsName("ProxyAuthorization"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetAuthorization();
                }
                proxySettings.SetAuthorization(setting.GetString());
            }
            else if (setting.IsName("ProxyPassword"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetPassword();
                }
                proxySettings.SetPassword(setting.GetString());
            }
            else if (setting.IsName("ProxyUser"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetUser();
                }
                proxySettings.SetUser(setting.GetString());
            }
            else if (setting.IsName("ProxyServer"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetServer();
                }
                proxySettings.SetServer(setting.GetString());
            }
            else if (setting.IsName("ProxyPort"))
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetPort() + "";
                }
                proxySettings.SetPort(setting.GetInt());
            }
            else if (setting.IsName("ProxySSL") && IsEventSinkAware)
            {
                if (setting.IsGet())
                {
                    return proxySettings.GetSsl() + "";
                }
                proxySettings.SetSsl(setting.GetInt());
            }
            else if (setting.IsName("IfModifiedSince"))
            {
                if (setting.IsGet())
                {
                    return GetIfModifiedSince();
                }
                SetIfModifiedSince(setting.GetText());
            }
            else if (setting.IsName("LocalFile"))
            {
                if (setting.IsGet())
                {
                    return base.ClearEventTarget();
                }
                SetTargetFilePath(setting.GetText());
            }
            else if (setting.IsName("MaxHTTPCookies"))
            {
                if (setting.IsGet())
                {
                    return maxCookies + "";
                }
                maxCookies = setting.GetInt();
            }
            else if (setting.IsName("MaxHeaders"))
            {
                if (setting.IsGet())
                {
                    return maxHeaders + "";
                }
                maxHeaders = setting.GetInt();
            }
            else if (setting.IsName("AcceptEncoding"))
            {
                if (setting.IsGet())
                {
                    return acceptEncoding + "";
                }
                acceptEncoding = setting.GetString();
            }
            else if (setting.IsName("EncodeURL"))
            {
                if (setting.IsGet())
                {
                    return encodeUrl + "";
                }
                encodeUrl = setting.GetBool();
            }
            else if (setting.IsName("EncodeQueryString"))
            {
                if (setting.IsGet())
                {
                    return encodeQueryString + "";
                }
                encodeQueryString = setting.GetBool();
            }
            else if (setting.IsName("EncodeRedirectLocation"))
            {
                if (setting.IsGet())
                {
                    return encodeRedirectLocation + "";
                }
                encodeRedirectLocation = setting.GetBool();
            }
            else if (setting.IsName("GetOn302Redirect"))
            {
                if (setting.IsGet())
                {
                    return getOn302Redirect + "";
                }
                getOn302Redirect = setting.GetBool();
            }
            else if (setting.IsName("AbsoluteURI"))
            {
                if (setting.IsGet())
                {
                    return absoluteUri + "";
                }
                absoluteUri = setting.GetBool();
            }
            else if (setting.IsName("AuthenticateAfterHeader"))
            {
                if (setting.IsGet())
                {
                    return authenticateAfterHeader + "";
                }
                authenticateAfterHeader = setting.GetBool();
            }
            else if (setting.IsName("FireProxyTransfer"))
            {
                if (setting.IsGet())
                {
                    return fireProxyTransfer + "";
                }
                fireProxyTransfer = setting.GetBool();
            }
            else if (setting.IsName("Append"))
            {
                if (setting.IsGet())
                {
                    return appendToFile + "";
                }
                appendToFile = setting.GetBool();
            }
            else if (setting.IsName("PostDataAfterNegotiate"))
            {
                if (setting.IsGet())
                {
                    return postDataAfterNegotiate + "";
                }
                postDataAfterNegotiate = setting.GetBool();
            }
            else if (setting.IsName("DontClearCookiesOnUrlChange"))
            {
                if (setting.IsGet())
                {
                    return keepCookiesOnUrlChange + "";
                }
                keepCookiesOnUrlChange = setting.GetBool();
            }
            else if (setting.IsName("FollowRedirects"))
            {
                if (setting.IsGet())
                {
                    return GetMaxRedirects() + "";
                }
                SetMaxRedirects(setting.GetInt());
            }
            else if (setting.IsName("MaxRedirectAttempts"))
            {
                if (setting.IsGet())
                {
                    return maxRedirectAttempts + "";
                }
                maxRedirectAttempts = setting.GetInt();
            }
            else if (setting.IsName("HttpCookies"))
            {
                if (setting.IsGet())
                {
                    return httpCookies ?? "";
                }
                httpCookies = setting.GetString();
            }
            else if (setting.IsName("BytesTransferred") && setting.IsGet())
            {
                return bytesTransferred + "";
            }
            else if (setting.IsName("ChunkSize"))
            {
                if (setting.IsGet())
                {
                    return chunkSize + "";
                }
                chunkSize = setting.GetInt();
            }
            else if (setting.IsName("AllowIdenticalRedirectURL"))
            {
                if (setting.IsGet())
                {
                    return allowIdenticalRedirectUrl + "";
                }
                allowIdenticalRedirectUrl = setting.GetBool();
            }
            else if (setting.IsName("ProxyAuthenticateAfterHeader"))
            {
                if (setting.IsGet())
                {
                    return proxyAuthenticateAfterHeader + "";
                }
                proxyAuthenticateAfterHeader = setting.GetBool();
            }
            else if (setting.IsName("SpnegoSecurityData") && setting.IsGet())
            {
                return GetSpnegoSecurityData();
            }
            else if (setting.IsName("OtherHeaders"))
            {
                if (setting.IsGet())
                {
                    return GetOtherHeaders() + "";
                }
                SetOtherHeaders(setting.GetString());
            }
            else if (setting.IsName("KerberosToken") && !setting.IsGet())
            {
                SetAuthScheme(2);
                SetAuthorization("Negotiate " + setting.GetText());
            }
            else
            {
                return base.ReadSetting(setting);
            }
            return "";
        }

        /// <summary>
        /// The event methods forward to the sink when one exists and do nothing otherwise.
        /// </summary>
        public override void NotifyCompletion(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.OnCompletion(code, description);
            }
        }

        /// <summary>
        /// The detail argument is not passed to the sink.
        /// </summary>
        public override void NotifyStatus(string host, int port, string message, string detail)
        {
            if (eventSink != null)
            {
                eventSink.OnStatus(host, port, message);
            }
        }

        public override void NotifyFailure(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.OnFailure(code, description);
            }
        }

        public override void OnProgress(int direction)
        {
            if (eventSink != null)
            {
                eventSink.OnStartTransfer(direction);
            }
        }

        /// <summary>
        /// The percentage comes from the progress totals for that direction.
        /// </summary>
        public override void OnBlockReceived(int direction, long bytes, byte[] data)
        {
            FireTransfer(direction, bytes, Chunks[direction].GetPercent(bytes), data);
        }

        public virtual void FireTransfer(int direction, long bytes, int percent, byte[] data)
        {
            if (eventSink != null)
            {
                eventSink.OnTransfer(direction, bytes, percent, data);
            }
        }

        /// <summary>
        /// With request recording on, raw outgoing data is also stored in transferBuffer before
        /// normal handling.
        /// </summary>
        public override void OnReceiveRaw(int direction, byte[] data)
        {
            if (transferBuffer != null)
            {
                transferBuffer.AppendOrAssignRange(data, 0, data.Length);
            }
            base.OnReceiveRaw(direction, data);
        }

        public override void OnEnd(int direction)
        {
            if (eventSink != null)
            {
                eventSink.OnEndTransfer(direction);
            }
        }

        public override void NotifyError(int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.OnError(code, description);
            }
        }

        /// <summary>
        /// An empty name marks a continuation line, whose value is appended to the last header. New
        /// headers are dropped once maxHeaders is reached, but the header event still fires.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            if (name.Length == 0 && !(maxHeaders != -1 && requestHeaders.GetCount() > maxHeaders))
            {
                ((HttpHeader)requestHeaders.GetLast()).AppendValue(value);
            }
            else if (maxHeaders == -1 || requestHeaders.GetCount() < maxHeaders)
            {
                requestHeaders.Add(new HttpHeader(name, value));
            }
            FireHeaderEvent(name, value);
        }

        /// <summary>
        /// Header events are suppressed once an error has been recorded.
        /// </summary>
        public virtual void FireHeaderEvent(string name, string value)
        {
            if (eventSink != null && LastError == null)
            {
                eventSink.OnHeader(name, value);
            }
        }

        public virtual void FireStatusLine(string version, int code, string description)
        {
            if (eventSink != null)
            {
                eventSink.OnStatusLine(version, code, description);
            }
        }

        /// <summary>
        /// A cookie equal to a stored one replaces it in place. New cookies are dropped once
        /// maxCookies is reached, and the event fires either way.
        /// </summary>
        public void AddCookie(Cookie cookie)
        {
            int index = this.IndexOfCookie(cookie);
            if (index != -1)
            {
                cookies.Set(cookie, index);
            }
            else if (maxCookies == -1 || cookies.GetCount() < maxCookies)
            {
                cookies.Add(cookie);
            }
            FireCookieEvent(cookie.GetName(), cookie.GetValue(), cookie.GetDomain(), cookie.GetPath(), cookie.GetExpires(), cookie.IsSecure());
        }

        public virtual void FireCookieEvent(string name, string value, string domain, string path, string expires, bool secure)
        {
            if (eventSink != null && LastError == null)
            {
                eventSink.OnSetCookie(name, value, domain, path, expires, secure);
            }
        }

        /// <summary>
        /// The handler may set accept[0] to false to stop the redirect.
        /// </summary>
        public virtual void FireRedirectEvent(string location, bool[] accept)
        {
            if (eventSink != null)
            {
                eventSink.OnRedirect(location, accept);
            }
        }

        /// <summary>
        /// Guards the one-time reflection lookup in ConfigureCertificateValidation.
        /// </summary>
        private static bool certificateCallbackChecked = false;
        #endregion
    }
}
