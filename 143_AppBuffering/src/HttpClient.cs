/*
 * Runs HTTP and HTTPS requests for a TransferSession. Each verb method stores the URL and calls
 * Execute, whose ExecuteAction loop builds authorization, sends the request and repeats it while a
 * redirect or an authentication challenge can be answered. A request goes out either over the
 * session's own connection (BuildRequestText, SendStream, then ReadResponse, with OnDataReceived
 * parsing the reply) or through HttpWebRequest in ExecutePlatformRequest. Both paths pass response
 * headers to ProcessHeader, which fills the redirect, challenge, compression, length and cookie
 * fields that CheckStatus, TryRedirect and TryAuthenticate read later. Only one action runs at a
 * time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Reflection;

namespace App.Buffering {
    internal class HttpClient : TransferSession {

		/// <summary>
		/// Action code of the running request, as mapped by the switch in ExecuteAction: 1 GET, 2
		/// POST, 3 HEAD, 4 GetInfo, 5 PUT, 6 DELETE. A nonzero value means busy, so a second call
		/// is rejected until ExecuteAction's finally block puts it back to 0.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Receive progress on the connection path: 0 waiting for a status line, 1 reading header
		/// lines, 2 reading the body, 3 finished. ReadResponse polls it and OnDataReceived and
		/// AdvanceBody move it forward.
		/// </summary>
		protected internal int ResponseState = 0;
		/// <summary>
		/// How the body length is known: 0 not yet, 1 from Content-Length, 2 chunked and expecting
		/// a size line, 3 inside a chunk, 4 reading trailer lines after the zero-size chunk.
		/// </summary>
		private int bodyMode = 0;
		/// <summary>
		/// Destination of body bytes: 1 appends to transferredData, 2 hands them to WriteData, 0
		/// drops them. A WriteData failure falls back to 0, and Finish resets it.
		/// </summary>
		protected internal int DataSink = 0;
		/// <summary>
		/// Bytes still expected for the current Content-Length body or the current chunk.
		/// OnDataReceived lowers it and AdvanceBody acts when it reaches 0.
		/// </summary>
		private long remainingLength = 0;
		private long bytesTransferred = 0;
		private bool keepAlive = false;
		private bool persistentAuth = false;
		private bool allowCompression = true;
		private bool useChunked = false;
		private string url = "";
		private string urlScheme = "";
		private string urlServer = "";
		private string urlPath = "";
		private xB urlEncoder = null;
		private bool encodeUrl = false;
		private bool encodeQueryString = true;
		private bool encodeRedirectLocation = false;
		private bool getOn302Redirect = false;
		/// <summary>
		/// 0 leaves redirects to the caller, 1 follows any redirect, 2 follows only when the scheme
		/// stays the same (see TryRedirect). ProcessHeader records a Location header only when this
		/// is nonzero.
		/// </summary>
		private int followRedirects = 0;
		/// <summary>
		/// Location of a pending 3xx reply. While it is non-empty, body bytes are counted but not
		/// delivered, and the progress and code events are skipped.
		/// </summary>
		private string redirectLocation = "";
		private string user = "";
		private string password = "";
		private string authorization = "";
		private string accept = "";
		private string acceptEncoding = "gzip, deflate";
		private string fromHeader = "";
		private string ifModifiedSince = "";
		private string referer = "";
		private string pragma = "";
		private string otherHeaders = "";
		private string statusLine = "";
		private string httpVersion = "1.1";
		private string userAgent = "HTTP/S Component - www.component.example";
		private bool usePlatformClient = false;
		private bool canceled = false;
		private bool authChallenge = false;
		private bool fireProxyTransfer = true;
		private bool append = false;
		/// <summary>
		/// Rounds in which a challenge was answered. ShouldSendBody uses it for digest, and Execute
		/// and ApplyUrl reset it.
		/// </summary>
		private int authAttempts = 0;
		private string wwwAuthenticate = "";
		private string proxyAuthenticate = "";
		/// <summary>
		/// Scheme word and token taken from the last NTLM or Negotiate challenge by
		/// ParseAuthChallenge. They feed the next Authorization or Proxy-Authorization value.
		/// </summary>
		private string authTokenScheme = "NTLM";
		private string authToken = "";
		/// <summary>
		/// When true, NTLM and Negotiate headers are built only after a challenge has arrived. When
		/// false, BuildAuthorization sends them with the first request.
		/// </summary>
		private bool authenticateAfterHeader = true;
		/// <summary>
		/// When true, ShouldSendBody withholds the request body (sending Content-Length: 0) until
		/// the handshake has reached the stage that carries credentials.
		/// </summary>
		private bool postDataAfterNegotiate = true;
		private bool keepCookiesOnUrlChange = false;
		private bool proxyAuthenticateAfterHeader = true;
		private CH digest = new CH();
		private CH proxyDigest = new CH();
		private int urlPort = 80;
		/// <summary>
		/// Set to 80 or 443 from the scheme prefix of the URL last given to SetUrl. ResetState and
		/// an empty URL copy it back into urlPort.
		/// </summary>
		private int defaultPort = 80;
		protected internal string DefaultScheme = "http";
		private byte[] postData = IBaseSession.d;
		private string range = "";
		private string contentType = "";
		private string receivedContentType = "";
		private string firewallProtocol = "";
		private string overrideMethod = "";
		private string currentMethod = "";
		/// <summary>
		/// Cap on the bytes kept in transferredData when DataSink is 1. Zero means no cap, and
		/// SetTransferredDataLimit turns negative values into 0.
		/// </summary>
		private long transferredDataLimit = 0;
		protected internal byte[] SentRequestBytes = null;
		/// <summary>
		/// When non-null, collects uploaded body bytes and every block passed to OnBlockReceived,
		/// for GetTransferredRequest. EnableRequestCapture creates or drops it.
		/// </summary>
		protected internal ByteBuffer RequestCapture = null;
		private ObjectList cookies = new ObjectList();
		/// <summary>
		/// Raw Cookie header value that replaces the cookie list for exactly one request.
		/// BuildRequestText clears it after writing it.
		/// </summary>
		private string httpCookies = "";
		private ByteBuffer transferredHeaders = new ByteBuffer();
		private ByteBuffer transferredData = new ByteBuffer();
		protected internal xU proxySettings = new xU();
		private NI events = null;
		private int maxCookies = -1;
		/// <summary>
		/// -1 means no limit for maxCookies and maxHeaders.
		/// </summary>
		private int maxHeaders = -1;
		/// <summary>
		/// Records that AddHeader refused the last header, so that its continuation lines are
		/// refused too instead of being joined to an earlier header.
		/// </summary>
		private bool headerDropped = false;
		/// <summary>
		/// Holds the response headers collected by AddHeader. ExecuteAction and TryAuthenticate
		/// look up Connection and Proxy-Connection in it.
		/// </summary>
		protected internal ObjectList requestHeaders = new ObjectList();
		/// <summary>
		/// Decompression state. ProcessHeader creates it when a gzip or deflate Content-Encoding
		/// arrives, and ResetDecompression drops it before each round.
		/// </summary>
		private sq inflater = null;
		private int compressionType = -1;
		private Id decompressed = null;
		private byte[] inflateBuffer = IBaseSession.d;
		private bool gzipHeaderRead = false;
		private ByteBuffer gzipHeader = new ByteBuffer();
		/// <summary>
		/// When true, the request line and Host handling use the full url rather than urlPath, and
		/// no Host header is generated.
		/// </summary>
		private bool absoluteUri = false;
		/// <summary>
		/// Number of redirects ExecuteAction will follow for one action before failing with code
		/// 310.
		/// </summary>
		private int maxRedirectAttempts = 20;
		/// <summary>
		/// Block size for chunked uploads in SendStream. A value of 0 or less falls back to 8192.
		/// </summary>
		private int chunkSize = 16384;
		protected internal string HttpScheme = "HTTP";
		protected internal string HttpsScheme = "HTTPS";
		/// <summary>
		/// When false, ApplyUrl refuses a redirect whose Location equals the current url and aborts
		/// the connection.
		/// </summary>
		private bool allowIdenticalRedirect = false;
		/// <summary>
		/// Set by BuildAuthorization from xC.b on the Negotiate token. ShouldSendBody sends the
		/// body once it is true.
		/// </summary>
		private bool negotiateComplete = false;
		/// <summary>
		/// Comma-separated header names whose values MaskHeaders replaces with asterisks when
		/// SentHeaders is read through ProcessConfiguration.
		/// </summary>
		private string secureHeaderFields = "";
		/// <summary>
		/// Reflection lookup shared by all instances and done at most once, guarded by
		/// certCallbackChecked.
		/// </summary>
		private static PropertyInfo certCallbackProperty = null;

        /// <summary>
        /// When the owner object is an NI, it becomes the target of every Fire and On method below.
        /// Otherwise events stays null and those methods do nothing. The URL encoder created here
        /// is reused by each EncodeUrlPath call.
        /// </summary>
        public HttpClient(object ac, object ag) : base(ac, ag) {
			if (ac is NI) {
				events = (NI)(ac);
			}
			
			urlEncoder = new xB(null, ag);
			urlEncoder.M(3);
			urlEncoder.L('&', true);
			WX(false);
			base.expectedCode = 80;
			ResetState();
			Wh(262144);
			WV(262144);
		}

		public override void Dispose2(bool n0) {
			if (urlEncoder != null) urlEncoder.Dispose();
			base.Dispose2(n0);
		}

		/// <summary>
		/// Turning keep-alive off while TH() is true also calls the IReceiver M member at once, not
		/// only on the next request.
		/// </summary>
		public void SetKeepAlive(bool Value) {
			keepAlive = Value;
			if (!(Value || !TH())) ((IReceiver)this).M();
		}

		/// <summary>
		/// Returns the keep-alive flag, not a stream result. ProcessConfiguration reports KeepAlive
		/// through it.
		/// </summary>
		public bool CloseStreams() {
			bool markerResult = keepAlive;
			return markerResult;
		}

		public void SetRange(string Value) {
			range = (Value == null) ? "" : Value;
		}

		public virtual void Delete(string CommandArg) {
			SetUrl(CommandArg);
			Execute(6);
		}

		/// <summary>
		/// Each verb method stores the URL through SetUrl and runs Execute with its action code.
		/// The call returns after the whole exchange, including followed redirects and answered
		/// challenges.
		/// </summary>
		public virtual void Get(string CommandArg) {
			SetUrl(CommandArg);
			Execute(1);
		}

		public void Head(string CommandArg) {
			SetUrl(CommandArg);
			Execute(3);
		}

		/// <summary>
		/// The canceled flag is read only by CheckCanceled on the platform client path, and
		/// ExecuteRequest clears it before each platform request.
		/// </summary>
		public override void Cancel() {
			canceled = true;
			base.Cancel();
		}

		public virtual void Post(string CommandArg) {
			SetUrl(CommandArg);
			Execute(2);
		}

		public virtual void Put(string CommandArg) {
			SetUrl(CommandArg);
			Execute(5);
		}

		/// <summary>
		/// Linear search using CO.Equals. AddCookie relies on it to replace an equal cookie in
		/// place rather than add a duplicate.
		/// </summary>
		public int IndexOfCookie(CO po) {
			for (int j = 0; j < cookies.I(); j++) {
				if (po.Equals(cookies.g(j))) {
					return j;
				}
			}
			return -1;
		}

		/// <summary>
		/// Keeps only the cookies whose M() is true and replaces the list with them. Nothing is
		/// done when keepCookiesOnUrlChange is set or the list is empty. ApplyUrl calls this when
		/// the host or port changes; base.HasPendingData, used by the receive code, is a different
		/// member.
		/// </summary>
		public void HasPendingData() {
			if (keepCookiesOnUrlChange || cookies.I() == 0) return;
			ObjectList uL = new ObjectList();
			for (int j = 0; j < cookies.I(); j++) {
				CO yZ = (CO) (cookies.p(j));
				if (yZ.M()) uL.U(yZ);
			}
			cookies = uL;
		}

		/// <summary>
		/// Clearing sourcePath when a stream is given stops a leftover file path from being sent as
		/// well.
		/// </summary>
		public void SetUploadStream(DataStream stm) {
			SetSourceStream(stm);
			if (stm != null) {
				sourcePath = "";
			}
		}

		/// <summary>
		/// Chooses the host and port for one protocol from the firewall list and sets the yj type:
		/// 7 for http, 1 for https, 3 for socks, and 0 when the host or port is missing or the
		/// protocol is unknown.
		/// </summary>
		private void SetupFirewall(string Protocol) {
			// Reset runs only when a firewall protocol was set before and the new one is empty.
			if (!(firewallProtocol.Length == 0 || Protocol.Length != 0)) Reset();
			firewallProtocol = Protocol;
			if (yj == null) yj = new Ck();
			yj.W(GetFirewallHost(Protocol));
			yj.p(GetFirewallPort(Protocol));
			string yV = yj.U();
			int yS = yj.s();
			if (yV.Length == 0 || yS == 0) {
				yj.X(0);
			} else if (Protocol.Equals("http")) {
				yj.X(7);
			} else if (Protocol.Equals("https")) {
				yj.X(1);
			} else if (Protocol.Equals("socks")) {
				yj.X(3);
			} else {
				yj.X(0);
			}
		}

		/// <summary>
		/// Segments are split on ';'. A segment like "name=host:port" matches when it starts with
		/// the protocol and '='; a bare "host:port" segment matches any protocol except socks. For
		/// "http=h1:81;socks=h2:1080" and protocol http, the first segment gives "h1".
		/// </summary>
		private string GetFirewallHost(string protocol) {
			if (!xU.EC(aao)) return "";

			// parse out the firewall=(host:port);(host:port) string
			PathSegments st = new PathSegments(xU.EE(aao), ";");
			string s;
			while (st.s()) {
				s = st.p();
				// strip the '=' or ':'
				int qT = s.IndexOf("=");
				int qA = s.IndexOf(":");
				if (qT < 0 && qA > -1 && !protocol.Equals("socks")) {
					return StringUtil.u(s, 0, qA);
				} else if (qA > -1 && s.StartsWith(protocol + "=")) {
					return StringUtil.u(s, qT + 1, qA);
				}
			}

			return "";
		}

		/// <summary>
		/// Uses the same matching as GetFirewallHost and parses the text after the colon, so the
		/// same example gives 81. No match, or xU.EC(aao) being false, gives 0. A non-numeric port
		/// makes int.Parse throw.
		/// </summary>
		private int GetFirewallPort(string protocol) {
			if (!xU.EC(aao)) return 0;
			// parse out the firewall=(host:port);(host:port) string
			PathSegments st = new PathSegments(xU.EE(aao), ";");
			string s;
			while (st.s()) {
				s = st.p();
				// strip the '=' or ':'
				int qT = s.IndexOf("=");
				int qA = s.IndexOf(":");
				if (qA > -1 && !((qT >= 0 || protocol.Equals("socks")) && !s.StartsWith(protocol + "="))) {
					return int.Parse(StringUtil.Vt(s, qA + 1));
				} 
			}

			return 0;
		}

		/// <summary>
		/// When no firewall entry exists for the protocol (yj.M() is 0), the socks entry is tried.
		/// An http entry is moved into proxySettings and the yj type is set back to 0, so plain
		/// HTTP goes through the proxy settings instead.
		/// </summary>
		public void ConfigureProxy(string Protocol) {
			SetupFirewall(Protocol);
			if (yj.M() == 0) {
				SetupFirewall("socks");
			} else if (Protocol.Equals("http")) {
				proxySettings.V(yj.U());
				proxySettings.F(yj.s());
				yj.X(0);
			}
		}

		/// <summary>
		/// Checks the URL and decides where to connect. It rejects a missing server (152), and a
		/// scheme other than HTTP or HTTPS or HTTPS when aan is false (153). It then sets the
		/// connect host and port and the o(...) mode for the scheme, and for proxy mode 3 fills yj
		/// from proxySettings.
		/// </summary>
		private void PrepareConnection() {
			if (urlServer.Length == 0) throw new ConnectionException2(152, "No server specified in URL.");
			if (!StringUtil.VV(urlScheme, HttpScheme)) {
				if (!StringUtil.VV(urlScheme, HttpsScheme)) throw new ConnectionException2(153, "Specified URLScheme (" + urlScheme + ") is invalid.");
				if (!aan) throw new ConnectionException2(153, "Specified URLScheme (" + urlScheme + ") is invalid: this edition does not support SSL URLs.");
			}
			// When proxySettings.p() is true, ConfigureProxy runs first, so a firewall entry can
			// fill proxySettings before the checks below read it.
			if (proxySettings.p()) ConfigureProxy(urlScheme);
			// With a proxy server set, the connection goes to the proxy unless proxySettings.C
			// reports 3 for this scheme. In that case the URL server is the target and the proxy
			// is given to yj further down.
			if (proxySettings.T().Length > 0 && proxySettings.C(StringUtil.VV(urlScheme, HttpsScheme)) != 3) {
				yj.X(0);
				Wc(proxySettings.T());
				WT(proxySettings.b());
			} else {
				Wc(urlServer);
				WT(urlPort);
			}
			if (!StringUtil.Gy(userAgent)) yj.o(userAgent);
			if (StringUtil.VV(urlScheme, HttpScheme)) {
				o(3);
			} else if (aan && StringUtil.VV(urlScheme, HttpsScheme)) {
				o(1);
			} else {
				throw new ConnectionException2(153, "Specified URLScheme is invalid.");
			}
			// The proxy mode overrides the scheme's choice: 1 and 2 select o(1) and o(3). Mode 3
			// sets the yj type from the proxy auth scheme (0 or 3 give 1, digest 8, 4 gives 4, 5
			// gives 5) and copies the proxy host, port, user and password.
			if (proxySettings.T().Length > 0)
				switch (proxySettings.C(StringUtil.VV(urlScheme, HttpsScheme))) {
				case 1:
					o(1);
					break;
				case 2:
					o(3);
					break;
				case 3:
					switch (proxySettings.I()) {
					case 0: // basic
					case 3: // none
						yj.X(1);
						break;
					case 1: //digest
						yj.X(8);
						yj.e(GetContentLength());
						break;
					case 4: //ntlm
						yj.X(4);
						break;
					case 5: 
						yj.X(5);
						break;
					}
					yj.W(proxySettings.T());
					yj.p(proxySettings.b());
					yj.g(proxySettings.j());
					yj.T(proxySettings.C());
					break;
				}
			
		}

		public string BuildRequest(string Method) {
			string markerResult = BuildRequestText(Method, true);
			return markerResult;
		}

		public string BuildRequestText(string Method, bool specifyURI) {
			currentMethod = Method;
			// A port counts as default, and is left out of the Host and proxy request target, only
			// if it is 80 when TT() is 3, or 443 when TT() is anything else.
			bool bt = (urlPort == 80);
			if (TT() != 3) {
				bt = (urlPort == 443);
			}
			IY sT = new IY();
			if (specifyURI) {
				sT.vZ(Method + " ");
				if (proxySettings.T().Length > 0) {
					sT.vZ(urlScheme + "://" + urlServer);
					if (!bt) {
						sT.vZ(":" + System.Convert.ToString(urlPort));
					}
				}
				if (absoluteUri) {
					sT.vZ(url);
				} else {
					sT.vZ(urlPath);
				}
				sT.vZ(" HTTP/" + httpVersion + "\r\n");
			}
			string iN = "";
			bool xX;
			// Only a Host header at the very start of otherHeaders replaces the generated one. In
			// absoluteUri mode no Host header is generated at all.
			if (otherHeaders.Length > 4) iN = StringUtil.u(otherHeaders, 0, 5); else iN = "";
			xX = StringUtil.VV(iN, "host:");
			if (!xX && !absoluteUri) {
				sT.vZ("Host: " + urlServer);
				if (!bt) {
					sT.vZ(":" + System.Convert.ToString(urlPort));
				}
				sT.vZ("\r\n");
			}
			if (authorization.Length > 0) {
				sT.vZ("Authorization: " + authorization + "\r\n");
			}
			if (proxySettings.Q().Length > 0) {
				sT.vZ("Proxy-Authorization: " + proxySettings.Q() + "\r\n");
			}
			if (accept.Length > 0) {
				sT.vZ("Accept: " + accept + "\r\n");
			}
			if (allowCompression && acceptEncoding.Length > 0) {
				sT.vZ("Accept-Encoding: " + acceptEncoding + "\r\n");
			}
			if (fromHeader.Length > 0) {
				sT.vZ("From: " + fromHeader + "\r\n");
			}
			if (userAgent.Length > 0) {
				sT.vZ("User-Agent: " + userAgent + "\r\n");
			}
			if (ifModifiedSince.Length > 0) {
				sT.vZ("If-Modified-Since: " + ifModifiedSince + "\r\n");
			}
			if (referer.Length > 0) {
				sT.vZ("Referer: " + referer + "\r\n");
			}
			if (pragma.Length > 0) {
				sT.vZ("Pragma: " + pragma + "\r\n");
			}
			// HTTP/1.1 adds Range as "bytes=" plus the range, and Connection: close unless
			// keep-alive, persistent NTLM or Negotiate auth, or a proxy needs the connection kept.
			// HTTP/1.0 adds Keep-Alive only when asked for.
			if (httpVersion.Equals("1.1")) {
				if (range.Length > 0) {
					sT.vZ("Range: bytes=" + range + "\r\n");
				}
				if (!(keepAlive || persistentAuth || proxySettings.T().Length != 0)) {
					sT.vZ("Connection: close\r\n");
				}
			} else if (httpVersion.Equals("1.0")) {
				if (keepAlive) {
					sT.vZ("Connection: Keep-Alive\r\n");
				}
			}
			// The one-shot httpCookies value wins over the cookie list and is cleared here.
			// ExecutePlatformRequest saves and restores it around its first build for this reason.
			if (this.httpCookies != null && this.httpCookies.Length > 0)
			{
				sT.vZ("Cookie: ").vZ(this.httpCookies).vZ("\r\n");
				this.httpCookies = "";			
			}
			else if (cookies.I() > 0)
			{
				sT.vZ("Cookie: ").vZ(GetCookie(0).ToString());
				int num = cookies.I();
				for (int j = 1; j < num; j++)
				{
					sT.vZ("; ").vZ(GetCookie(j).ToString());
				}
				sT.vZ("\r\n");
			}
			OnBuildHeaders(sT);
			// Body headers appear when there is post data, an upload stream or a file path, or the
			// action is POST or PUT even with an empty body. If ShouldSendBody holds the body
			// back, only Content-Length: 0 is written.
			if (!((postData == null || postData.Length <= 0) && (base.sourceStream == null) && (sourcePath == null || sourcePath.Length <= 0) && (currentAction != 2) && !(currentAction == 5)))
			{
				if (!ShouldSendBody())
				{
					sT.vZ("Content-Length: 0\r\n");
				}
				else
				{
					if (contentType.Length > 0)
					{
						sT.vZ("Content-Type: " + contentType + "\r\n");
					}
					if (useChunked)
					{
						sT.vZ("Transfer-Encoding: chunked\r\n");
					}
					else
					{
						// Length is the post data plus the source length from
						// base.GetContentLength. Example: 10 bytes of post data and a 90-byte file
						// give Content-Length: 100.
						long num2 = postData.Length + base.GetContentLength();
						sT.vZ("Content-Length: " + System.Convert.ToInt64(num2) + "\r\n");
					}
				}
			}
			// otherHeaders are written last, after every generated header, and the final CRLF ends
			// the head.
			if (otherHeaders.Length > 0)
			{
				sT.vZ(otherHeaders);
			}
			sT.vZ("\r\n");
			string markerResult = sT.s();
			return markerResult;
		}

		/// <summary>
		/// Decides whether this round may carry the body. It is always true when
		/// postDataAfterNegotiate is off or the platform client is used. Digest waits until one
		/// challenge has been answered; NTLM and Negotiate wait for a server token or a completed
		/// Negotiate exchange.
		/// </summary>
		private bool ShouldSendBody() {
			if (!postDataAfterNegotiate || usePlatformClient) return true;
			switch (pendingCode) {
			case 1: // digest
				return authAttempts > 0;
			case 4: // ntlm;
			case 5: // negotiate
				if (pendingCode == 5 && negotiateComplete) return true;
				return (authToken != null && authToken.Length > 0);
			default:
				return true;
			}
		}

		/// <summary>
		/// Returns str with the values of the listed headers replaced by "******". If the first
		/// CRLF comes before the first colon, that first line is kept as the request line. With
		/// nothing to mask, or on any exception, the original text comes back unchanged.
		/// </summary>
		private string MaskHeaders(string str, string ITgt) {
			if (StringUtil.Gy(ITgt)) {
				return str;
			}
			try {
				string[] toRem = StringUtil.P(ITgt, ",", true);
				if (0 == toRem.Length) {
					return str;
				}
				int num = str.IndexOf("\r\n");
				int num2 = str.IndexOf(":");
				string st = "";
				string s = str;
				// Example: for "GET / HTTP/1.1\r\nHost: h\r\n" the CRLF comes before the first
				// colon, so the request line is split off and only the rest is parsed as headers.
				if (num < num2) {
					st = StringUtil.u(str, 0, num + "\r\n".Length);
					s = StringUtil.Vt(str, num + "\r\n".Length);
				}
				ObjectList uL = new ObjectList();
				xZ.m(uL, s);
				bool flag = false;
				for (int j = 0; j < uL.I(); j++) {
					CT di = (CT) (uL.p(j));
					for (int k = 0; k < toRem.Length; k++) {
						if (di.d(toRem[k])) {
							di.h("******");
							flag = true;
							break;
						}
					}
				}
				// Rebuilding is skipped when no header matched, so the caller gets the exact
				// original bytes.
				if (!flag) {
					return str;
				}
				IY iy = new IY();
				iy.vZ(st);
				for (int j = 0; j < uL.I(); j++) {
					CT di = (CT) (uL.p(j));
					iy.vZ(di.M());
					iy.vZ(": ");
					iy.vZ(di.b());
					iy.vZ("\r\n");
				}
				iy.vZ("\r\n");
				return iy.s();
			} catch (System.Exception) {
				return str;
			}
		}

		protected internal byte[] GetRequestBytes(string Method) {
			byte[] markerResult = TextEncoder.T(this.BuildRequest(Method));
			return markerResult;
		}

		protected internal virtual void OnBuildHeaders(IY sD) {

		}

		/// <summary>
		/// Sends the request through HttpWebRequest instead of the session's own connection. It
		/// copies the built headers, proxy and credentials onto the request, uploads the body when
		/// bx is true, then reads the status, headers and body through the same ProcessHeader and
		/// sinks as the connection path. It ends with CheckStatus.
		/// </summary>
		private void ExecutePlatformRequest(string Method, bool bx) {			
			// Zero means no timeout, which HttpWebRequest expresses as -1 below.
			int timeout = ((IReceiver)this).b() * wg;
			int exceptions = 0;
			// Copies each bit group of iu() that is a full SecurityProtocolType value (Ssl3 48,
			// Tls 192, Tls11 768, Tls12 3072). ServicePointManager.SecurityProtocol is
			// process-wide, so it is set only when at least one group matched. The later two are
			// checked with Enum.IsDefined because older frameworks lack them.
			int exceptionFlags = iu();
			if ((exceptionFlags & 48) == 48)
			{
				exceptions |= 48;
			}
			if ((exceptionFlags & 192) == 192)
			{
				exceptions |= 192;
			}
			if (Enum.IsDefined(typeof(SecurityProtocolType), (object)768) && (exceptionFlags & 768) == 768)
			{
				exceptions |= 768;
			}
			if (Enum.IsDefined(typeof(SecurityProtocolType), (object)3072) && (exceptionFlags & 3072) == 3072)
			{
				exceptions |= 3072;
			}
			if (exceptions != 0)
			{
				ServicePointManager.SecurityProtocol = (SecurityProtocolType)exceptions;
			}

			// The port is always written into the URL, even a default one.
			string requestUrl = urlScheme + "://" + urlServer + ":" + urlPort + urlPath;
			HttpWebRequest req = (HttpWebRequest) WebRequest.Create(new Uri(requestUrl));
			req.Method = Method;

			// isCustomAuth means no credential object is set, so the Authorization header built by
			// BuildAuthorization is copied in the header loop below instead.
			bool isCustomAuth = false;

			// a custom Authorization header is sent as is
			if (pendingCode == 2) {
				req.Headers["Authorization"] = authorization;
			}

			// if no user is provided and negotiate or ntlm 
			// authentication is desired, the current credentials are used
			if ((user == null || user.Length == 0) && (pendingCode == 4 || pendingCode == 5)) {
				req.Credentials = CredentialCache.DefaultCredentials;
			} else if (user != null && user.Length > 0) {
				req.Credentials = new NetworkCredential(user, password, yb);
			} else if (pendingCode != 2) {
				// the built Authorization header is sent instead
				isCustomAuth = true;
			}

			// AllowAutoRedirect lets HttpWebRequest follow redirects itself whenever
			// followRedirects is nonzero, so TryRedirect's scheme rule does not apply on this
			// path.
			req.AllowAutoRedirect = (followRedirects != 0);
			req.SendChunked = useChunked;
			req.KeepAlive = keepAlive;
			req.PreAuthenticate = !authenticateAfterHeader;
			if (allowCompression) {
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}

			req.Timeout = (timeout == 0 ? -1 : timeout);
			req.ReadWriteTimeout = (timeout == 0 ? -1 : timeout);

			AttachCertificateValidation(req);

			if (contentType != null && contentType.Length > 0) {
				req.ContentType = contentType;
			}

			// With write buffering off, HttpWebRequest needs ContentLength or SendChunked before
			// the body is written; both come from the built headers below.
			req.AllowWriteStreamBuffering = false;

			// GetRequestBytes clears the one-shot httpCookies. Restoring it lets the second,
			// header-only build below still include the Cookie header.
			string pendingCookies = this.httpCookies;
			SentRequestBytes = GetRequestBytes(Method);
			this.httpCookies = pendingCookies;
			ObjectList toRem = new ObjectList();
			xZ.m(toRem, BuildRequestText(Method, false));

			// HttpWebRequest rejects several standard headers in its Headers collection, so those
			// are set through properties. Connection, Host, Proxy-Authorization and
			// Transfer-Encoding are skipped because KeepAlive, the URI, the proxy and SendChunked
			// cover them. A bad Content-Length or If-Modified-Since value makes the parse throw.
			foreach (CT di in toRem) {
				switch (di.M()) {
					case "Authorization": {
						if (isCustomAuth) {
							req.Headers[di.M()] = di.b();
						}
						continue;
					}
					case "Connection":
					case "Host":
					case "Proxy-Authorization":
					case "Transfer-Encoding":
					{
						continue;
					}
					case "Accept": {
						req.Accept = di.b();
						continue;
					}
					case "Content-Type": {
						req.ContentType = di.b();
						continue;
					}
					case "Content-Length": {
						req.ContentLength = long.Parse(di.b());
						continue;
					}
					case "If-Modified-Since": {
						req.IfModifiedSince = DateTime.Parse(di.b());
						continue;
					}
					case "Referer": {
						req.Referer = di.b();
						continue;
					}
					case "User-Agent": {
						req.UserAgent = di.b();
						continue;
					}
					case "Range": {
						ApplyRange(req, range);
						continue;
					}
					default: {
						req.Headers[di.M()] = di.b();
						continue;
					}
				}
			}

			// yj.j() selects the system default proxy. Otherwise yj types 1, 4 and 5 become a
			// WebProxy, and any other nonzero type fails with 118. Missing proxy credentials fall
			// back to the default credentials.
			bool proxySet = false;
			if (yj.j()) {
				req.Proxy = WebProxy.GetDefaultProxy();
				proxySet = true;
			} else {
			switch (yj.M()) {
			case 1: // HTTP
				req.Proxy = new WebProxy(yj.U(), yj.s());
				proxySet = true;
				if (yj.T() != null && yj.T().Length > 0) {
					req.Proxy.Credentials = new NetworkCredential(yj.T(), yj.d());
				} else {
					req.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}
				break;
			case 4:
			case 5:
				req.Proxy = new WebProxy(yj.U(), yj.s());
				proxySet = true;
				if (yj.T() != null && yj.T().Length > 0) {
					req.Proxy.Credentials = new NetworkCredential(yj.T(), yj.d());
				} else {
					req.Proxy.Credentials = CredentialCache.DefaultCredentials;
				}
				break;
			case 0: //no proxy
				break;
			default:
				throw new ConnectionException2(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
			}
			}
			// Only when yj set no proxy are proxySettings used, in the same way.
			if (!proxySet) {
				if (proxySettings.p()) {
					req.Proxy = WebProxy.GetDefaultProxy();
				} else if (!StringUtil.Gy(proxySettings.T())) {
					req.Proxy = new WebProxy(proxySettings.T(), proxySettings.b());
					if (!StringUtil.Gy(proxySettings.j())) {
						req.Proxy.Credentials = new NetworkCredential(proxySettings.j(), proxySettings.C());
					} else {
						req.Proxy.Credentials = CredentialCache.DefaultCredentials;
					}
				}
			}

			// The Begin/End pair is driven by polling: OnAsyncComplete sets up.U on the callback
			// thread, and this thread keeps calling CheckCanceled and the IReceiver e member until
			// it flips.
			IAsyncResult res = null;
			Cs up = new Cs();
			if (bx) {
				Stream upStm = null;
				try {
					res = req.BeginGetRequestStream(new AsyncCallback(OnAsyncComplete), up);
					while (!up.U) {
						// wait for callback thread
						CheckCanceled(req);
						((IReceiver) (this)).e();
					}
					upStm = req.EndGetRequestStream(res);
				} catch (WebException we) {
					throw new ConnectionException2(we, 151, "Cannot get HTTP request stream: " + ConnectionException2.e(we));
				}
				try {
					Stream upStream = (Stream) (base.sourceStream);
					bool purgeStream = zf;
					string upSource = "UploadStream";
					if (upStream == null && sourcePath != null && sourcePath.Length > 0) {
						try {
							upStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
							upSource = "AttachedFile";
							purgeStream = true;
						} catch (IOException ie) {
							throw new ConnectionException2(ie, 151, "Cannot open AttachedFile: " + ConnectionException2.e(ie));
						}
					}
					// bytesReceived is reused here as the upload counter, and channels[0].J is set
					// to the total upload size.
					bytesReceived = 0;
					channels[0].J = 0;
					if (postData != null) {
						channels[0].J += postData.Length;
					}
					if (upStream != null) {
						channels[0].J += upStream.Length;
					}
					// Post data is written in blocks of at most 4096 bytes. Example: 10000 bytes
					// go as 4096, 4096 and 1808, and each block is captured and reported through
					// OnBlockData.
					if (postData != null) {
						try {
							int sentSoFar = postData.Length;
							int cnt = 0;
							int bufsize = Math.Min(sentSoFar, 0x1000);
							while (bufsize > 0) {
								CheckCanceled(req);
								upStm.Write(postData, cnt, bufsize);
								if (RequestCapture != null) {
									RequestCapture.f(postData, cnt, bufsize);
								}
								bytesReceived += bufsize;
								OnBlockData(0, bytesReceived, postData);
								sentSoFar -= bufsize;
								cnt += bufsize;
								bufsize = Math.Min(sentSoFar, 0x1000);
							}
						} catch (IOException ie) {
							throw new ConnectionException2(ie, 151, "Cannot upload data: " + ConnectionException2.e(ie));
						}
					}
					// A stream opened here from sourcePath is always closed afterwards. A caller's
					// UploadStream is closed only when zf is true.
					if (upStream != null) {
						try {
							try {
								int rd;
								byte[] upStdBuf = new byte[4096];
								while ((rd = upStream.Read(upStdBuf, 0, upStdBuf.Length)) > 0) {
									CheckCanceled(req);
									upStm.Write(upStdBuf, 0, rd);
									if (RequestCapture != null) {
										RequestCapture.f(upStdBuf, 0, rd);
									}
									bytesReceived += rd;
									OnChunk(0, bytesReceived, upStdBuf, 0, rd);
								}
							} catch (IOException ie) {
								throw new ConnectionException2(ie, 151, "Cannot upload " + upSource + ": " + ConnectionException2.e(ie));
							}
						} finally {
							if (purgeStream)
								upStream.Close();
						}
					}
				} finally {
					if (upStm != null) //close the request stream
						upStm.Dispose();
				}
			}
			// A WebException that carries a response, such as a 401, is treated as a normal reply,
			// so its status and headers can drive the authentication retry in ExecuteAction.
			int httpCode = 0;
			string httpMsg = "";
			up.U = false;
			HttpWebResponse resp = null;
			try {
				res = req.BeginGetResponse(new AsyncCallback(OnAsyncComplete), up);
				while (!up.U) {
					// wait for callback thread
					CheckCanceled(req);
					((IReceiver) (this)).e();
				}
				resp = (HttpWebResponse) req.EndGetResponse(res);
			} catch (WebException wex) {
				if ((wex.Response) != null) {// in case of authentication/authorization error
					resp = (HttpWebResponse)wex.Response;
				} else {
					throw new ConnectionException2(wex, 151, "Cannot retrieve HTTP response: " + ConnectionException2.e(wex));
				}
			} catch (ConnectionException2 ibe) {
				throw ibe;
			} catch (System.Exception exr) {
				throw new ConnectionException2(exr, 151, "Cannot retrieve HTTP response: " + ConnectionException2.e(exr));
			}
			using (resp)
			{
				try {
					httpCode = (int) resp.StatusCode;
					httpMsg = resp.StatusDescription;
					FireStatus(GetHttpVersion(), httpCode, httpMsg);
					statusLine = "HTTP/" + GetHttpVersion() + " " + httpCode + " " + httpMsg;

					toRem.Clear();
					transferredHeaders.C();
					// Each value of a repeated header goes through ProcessHeader separately, and
					// transferredHeaders gets one "name: value" line per value.
					foreach(string header in resp.Headers.Keys) {
						foreach ( string value in resp.Headers.GetValues(header)) {
							transferredHeaders.T(StringUtil.VN(header + ": " + value + "\r\n", TextEncoder.s()));
							ProcessHeader(header, value);
						}
					}

					try {
						using (Stream dnStm = resp.GetResponseStream())
						{
							base.CloseStreams();
							transferredData.C();

							// The body is passed to WriteData when base.HasPendingData is true
							// (preparing the target file first when a path is set); otherwise it
							// is kept in transferredData.
							if (base.HasPendingData()) {
								DataSink = 2;
								if (base.targetPath != null && base.targetPath.Length > 0) {
									PrepareTargetFile(this.GetAppendOffset());
								}
							} else {
								DataSink = 1;
							}
							int rd;
							byte[] dnStdBuf = new byte[4096];
							while ((rd = dnStm.Read(dnStdBuf, 0, dnStdBuf.Length)) > 0) {
								CheckCanceled(req);
								bytesTransferred += rd;
								if (DataSink == 1) {
									if (transferredDataLimit > 0) {
										// Example: with a limit of 5000, 1904 bytes already
										// counted and a 4096-byte read, only 5000 - 1904 = 3096
										// bytes are kept. Once the limit is passed, rd becomes 0
										// and nothing more is stored.
										rd = (int)Math.Max(0, Math.Min(rd, transferredDataLimit - (bytesTransferred - rd)));
									}
									if (rd > 0) {
										transferredData.f(dnStdBuf, 0, rd);
									}
									OnBlockData(1, bytesTransferred, StringUtil.T(dnStdBuf, 0, rd));
								} else if (DataSink == 2) {
									try {
										WriteData(dnStdBuf, 0, rd, IBaseSession.d);
										OnBlockData(1, bytesTransferred, IBaseSession.d);
									} catch (ConnectionException2 exd) {
										DataSink = 0;
										o(exd);
										this.T(exd);
									}
								}
							}
						}
					} catch (System.Exception exr) {
						throw new ConnectionException2(exr, 151, "HTTP protocol error. Cannot read reply: " + ConnectionException2.e(exr));
					} finally {
						// CheckStatus runs even when reading fails, so a non-success status still
						// raises its 151 error for ExecuteAction.
						CheckStatus();
					}
				} finally {
					if (resp != null) ((IDisposable) resp).Dispose();
				}
			}
		}

		/// <summary>
		/// The ServerCertificateValidationCallback property is looked up by reflection, so the same
		/// code runs where that property does not exist; in that case the certificate event is
		/// never raised.
		/// </summary>
		private void AttachCertificateValidation(HttpWebRequest req) {
			if (!certCallbackChecked){
				certCallbackChecked = true;
				certCallbackProperty = typeof(HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
			}
			if (certCallbackProperty != null) {
				// .NET 4.5 or higher available
				certCallbackProperty.SetValue(req, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
				iS(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
			} else {
				iS(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
			}
		}

		/// <summary>
		/// The default answer is to accept only when there are no policy errors. The one-element
		/// array is handed to J, and the decision is read back from it after the call. The lock on
		/// vz serializes these callbacks.
		/// </summary>
		private bool ValidateServerCertificate(object sender, X509Certificate en, X509Chain cr, SslPolicyErrors et) {
			bool[] accept = new bool[] { et == SslPolicyErrors.None };
			lock (vz) {
				J(en.GetRawCertData(), en.Subject, en.Issuer, "SslPolicyErrors." + et.ToString(), accept);
			}
			bool markerResult = accept[0];
			return markerResult;
		}

		/// <summary>
		/// Converts a Range value into AddRange calls. Example: "0-99,-500,1000-" gives AddRange(0,
		/// 99), AddRange(-500) for the last 500 bytes, and AddRange(1000) for everything from 1000
		/// on.
		/// </summary>
		private static void ApplyRange(HttpWebRequest req, string value) {
			foreach (string part in value.Split(',')) {
				int dash = part.IndexOf('-');
				string from = part.Substring(0, dash).Trim();
				string to = part.Substring(dash + 1).Trim();
				if (from.Length == 0) {
					req.AddRange(-long.Parse(to));
				} else if (to.Length == 0) {
					req.AddRange(long.Parse(from));
				} else {
					req.AddRange(long.Parse(from), long.Parse(to));
				}
			}
		}

		//callback thread
		private void OnAsyncComplete(IAsyncResult es) {
			// Only sets the flag that the waiting loops in ExecutePlatformRequest poll.
			Cs td = (Cs) (es.AsyncState);
			td.U = true;
		}

		/// <summary>
		/// Aborts the HttpWebRequest and calls IBaseSession.T once Cancel has set the flag.
		/// </summary>
		private void CheckCanceled(HttpWebRequest hwr) {
			if (canceled) {
				hwr.Abort();
				((IBaseSession) (this)).T();
			}
		}

		/// <summary>
		/// Sends one request and reads its reply. It resets the per-request fields and prepares the
		/// connection only when TH() is false. It then either hands off to the platform client or
		/// writes the head and body itself. ReadResponse runs in a finally block so that the reply
		/// is read even when sending failed.
		/// </summary>
		protected internal void ExecuteRequest(string Method, bool bx) {
			channels[1].J = 0;
			statusLine = "";
			wwwAuthenticate = "";
			proxyAuthenticate = "";
			requestHeaders.Clear();
			transferredHeaders.C();

			// PrepareConnection and Disconnect run only when TH() is false; otherwise the existing
			// state is reused for this round.
			if (!TH()) {
				PrepareConnection();
			}
			if (overrideMethod.Length > 0) Method = overrideMethod;
			if (usePlatformClient) {
				canceled = false;
				ExecutePlatformRequest(Method, bx);
			} else {
				if (!TH()) {
					Disconnect();
				}
				// SentRequestBytes keeps the exact head sent, for the SentHeaders query.
				SentRequestBytes = GetRequestBytes(Method);
				Exception xf = null;
				long p_bps;
				try {
					W(SentRequestBytes, 1);
					if (useChunked) {
						Wq(true);
					}
					p_bps = 0;
					// The body length is counted only for body-carrying actions whose body is not
					// being withheld by ShouldSendBody.
					if (bx && ShouldSendBody()) {
						p_bps = base.GetContentLength() + postData.Length;
					}
					// The upload runs when there is a positive length, or in chunked mode with an
					// upload stream whose length may be unknown.
					if (!(p_bps <= 0 && (!useChunked || base.sourceStream == null))) {
						channels[0].J = p_bps;
						bytesReceived = 0;

						if (redirectLocation.Length == 0) {
							OnCodeReceived(0);
						}
						// Post data goes first, then either the upload stream or the file at
						// sourcePath, never both.
						if (postData.Length != 0) {
							SendStream(new Iv(postData), "PostData", true);
						}
						if (base.sourceStream != null) {
							SendStream(base.sourceStream, "UploadStream", zf);
							if (zf) {
								base.sourceStream = null;
							}
						} else if (sourcePath != null && sourcePath.Length > 0) {
							try {
								SendStream((DataStream) (new JH((DataStream) (new IW(sourcePath)))), "AttachedFile", true);
							} catch (IOException ie) {
								throw new ConnectionException2(ie, 151, "Cannot open AttachedFile: " + ConnectionException2.e(ie));
							}
						}
						// The zero-size chunk ends a chunked body.
						if (useChunked) {
							SendText("0\r\n\r\n", 1);
						}
						if (redirectLocation.Length == 0) {
							OnProgress(0);
						}
					}
				} catch (System.Exception xf2) {
					xf = xf2;
				} finally {
					ReadResponse(xf);
					Wq(false);
				}
				if (xf != null) {
					throw new ConnectionException2(xf);
				}
			}
		}

		/// <summary>
		/// Copies a stream to the connection in blocks. In chunked mode each block is preceded by a
		/// size line from StringUtil.GV and followed by IBaseSession.w. Any failure becomes error
		/// 151 naming the source. When t is true the stream's im() is called at the end, and an
		/// IOException from it is ignored.
		/// </summary>
		private void SendStream(DataStream ptr, string source, bool t) {
			int bytes;
			byte[] buf = null;
			string msg;
			try {
				bytes = 0;
				buf = null;
				if (useChunked && (chunkSize > 0)) {
					buf = new byte[chunkSize];
				} else {
					buf = new byte[8192];
				}
				while ((bytes = ptr.v(buf, 0, buf.Length)) > 0) {
					if (useChunked) {
						SendText(StringUtil.GV(bytes) + "\r\n", 1);
					}
					b(buf, 0, bytes, 2);
					if (useChunked) {
						W(IBaseSession.w, 1);
					}
				}
			} catch (System.Exception exr) {
				msg = "Cannot upload " + source + ": " + ConnectionException2.e(exr);
				throw new ConnectionException2(exr, 151, msg);
			} finally {
				if (t) {
					try {
						ptr.im();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Returns the second token of the status line, e.g. "404" from "HTTP/1.1 404 Not Found".
		/// Any failure becomes error 151 quoting the line.
		/// </summary>
		protected internal string ParseStatusCode(string line) {
			try {
				PathSegments st = new PathSegments(line);
				st.p();
				return st.p();
			} catch (System.Exception) {
				string msg = "Http protocol error. Cannot parse status line";
				if (line != null) msg += " \"" + line + "\"";
				msg += ".";
				throw new ConnectionException2(151, msg);
			}
		}

		/// <summary>
		/// Returns the text after the code and one separator, e.g. "Not Found" from the same line.
		/// On any failure it returns an empty string instead of throwing.
		/// </summary>
		protected internal string ParseStatusText(string line) {
			try {
				PathSegments st = new PathSegments(line);
				st.p();
				string str = st.p();
				return StringUtil.Vt(line, line.IndexOf(str) + str.Length + 1);
			} catch (System.Exception) {
				return "";
			}
		}

		/// <summary>
		/// Reads status lines in a loop because OnDataReceived sends ResponseState back to 0 after
		/// an interim 1xx reply (other than 101), so the next status line is read. It then pumps
		/// events until the body is done, or until the headers are done for HEAD. pu is the
		/// exception from sending, if any.
		/// </summary>
		private void ReadResponse(Exception pu) {
			try {
				ya.GS(true);
				ResponseState = 0;
				PrepareReceive(true, 0);
				// Each pass reads one status line, raises FireStatus, and pumps the IReceiver e
				// member until OnDataReceived leaves state 1.
				while (TH() && ResponseState == 0) {
					statusLine = this.q(0, ((SessionBase) (this)).N());
					try {
						string st = this.ParseStatusCode(statusLine);
						string msg2 = ParseStatusText(statusLine);
						FireStatus(GetHttpVersion(), int.Parse(st), msg2);
					}  catch (FormatException) {
						string msg3 = "Http protocol error. Cannot parse response code in \"" + aak + "\".";
						throw new ConnectionException2(151, msg3);
					}
					statusLine = aak;
					transferredHeaders.C();
					requestHeaders.Clear();

					ResponseState = 1;
					WX(true);
					while (TH() && ResponseState == 1) {
						((IReceiver) (this)).e();
					}
				}

				if (pu == null && vo != null) {
					//the exception has already been set
					throw vo;
				}
				// HEAD stops after the headers, since state 2 means the body would start.
				while (TH() && ResponseState != 3 && (currentAction != 3 || ResponseState != 2)) {
					((IReceiver) (this)).e();
				}
				// A send failure is rethrown only when no status line arrived; with a reply, the
				// server's status decides through CheckStatus.
				if (pu != null && StringUtil.Gy(statusLine)) {
					throw new ConnectionException2(pu);
				}

				CheckStatus();
			} finally {
				WX(false);
				ya.GS(false);
			}
			if (redirectLocation.Length == 0) OnProgress(1);
		}

		/// <summary>
		/// Turns the status line into errors in a fixed order: a challenge with the scheme set to 3
		/// (server) or proxy scheme 3, then a Range request not answered with 206 (155), then any
		/// status other than 2xx or 101 (151). ExecuteAction treats the 151 error as the cue to try
		/// a redirect or authentication.
		/// </summary>
		private void CheckStatus() {
			string st = ParseStatusCode(statusLine);
			string msg;
			if (wwwAuthenticate.Length > 0 && pendingCode == 3) {
				throw new ConnectionException2(160, "Server requires authentication and AuthScheme was set to authNone.");
			}
			if (proxyAuthenticate.Length > 0 && proxySettings.I() == 3) {
				throw new ConnectionException2(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
			}
			if (range.Length > 0 && !st.Equals("206")) {
				msg = "Range operation is not supported by server. Set range to empty to retrieve the entire page.";
				throw new ConnectionException2(155, msg);
			}
			// 304 and 305 on GET or HEAD clear the redirect, so they are reported but never
			// followed.
			if (!(st.StartsWith("2") || st.Equals("101"))) {
				if ((currentAction == 1 || currentAction == 3) && (st.Equals("304") || st.Equals("305"))) {
					redirectLocation = "";
				}
				// A 303, or a 302 when getOn302Redirect is set, turns the next round into a GET
				// without a body, and an owned upload stream is closed.
				if (st.Equals("303") || (st.Equals("302") && getOn302Redirect)) {
					currentAction = 1; // GET
					postData = IBaseSession.d;
					if (zf && (base.sourceStream != null)) {
						try {
							base.sourceStream.im();
						} catch (System.IO.IOException) {
						}
					}
					base.sourceStream = null;
				}
				msg = "HTTP protocol error. " + StringUtil.Vt(statusLine, statusLine.IndexOf(' ') + 1) + ".";
				throw new ConnectionException2(151, msg);
			}
		}

		/// <summary>
		/// Parses a length in base ag: 10 uses long.Parse, other bases use Convert.ToInt64.
		/// Example: "1a" in base 16 gives 26. Negative or unparsable values raise error 151.
		/// </summary>
		private long ParseLength(string ac, int ag) {
			try {
				long value = ag != 10 ? System.Convert.ToInt64(ac, ag) : long.Parse(ac);
				if (value >= 0) {
					return value;
				}
			} catch (System.Exception) {
			}
			string s = "HTTP protocol error. Value " + ac + " not valid.";
			throw new ConnectionException2(151, s);
		}

		/// <summary>
		/// Any challenge sets persistentAuth, which keeps BuildRequestText from sending Connection:
		/// close. For NTLM and Negotiate the scheme word and token are kept. Example: "Negotiate
		/// abc=" gives scheme "Negotiate" and token "abc="; "NTLM" alone gives an empty token.
		/// </summary>
		private void ParseAuthChallenge(string inVal) {
			if (inVal.Length == 0) {
				return;
			}
			persistentAuth = true;
			string lower = inVal.ToLower();
			if (lower.StartsWith("ntlm") || lower.StartsWith("negotiate")) {
				PathSegments st = new PathSegments(inVal);
				authTokenScheme = st.p();
				if (st.s()) {
					authToken = st.p();
				}
				else {
					authToken = "";
				}
			}
		}

		/// <summary>
		/// Records every header through AddHeader, then matches the lower-cased name by prefix.
		/// Each challenge scheme is accepted only when the configured scheme is that one or 7 (6
		/// for proxies).
		/// </summary>
		private void ProcessHeader(string rH, string sC) {
			AddHeader(rH, sC);
			rH = rH.ToLower();
			// Location is kept only for a 3xx status line. Parse errors on that line are ignored
			// here.
			if (rH.StartsWith("location") && followRedirects != 0) {
				try {
					if (ParseStatusCode(statusLine).StartsWith("3")) {
						redirectLocation = sC;
					}
				} catch (ConnectionException2) {
				}
			} else if (rH.StartsWith("www-authenticate")) {
				// A digest challenge is handed to the digest object rather than
				// ParseAuthChallenge, so it does not set persistentAuth.
				string str = sC.ToLower();
				if ((pendingCode == 7 || pendingCode == 0) && str.IndexOf("basic") > -1) {
					wwwAuthenticate = sC;
					ParseAuthChallenge(wwwAuthenticate);
				} else if ((pendingCode == 7 || pendingCode == 1) && str.IndexOf("digest") > -1) {
					wwwAuthenticate = sC;
					digest.C(wwwAuthenticate);
				} else if ((pendingCode == 7 || pendingCode == 4) && str.IndexOf("ntlm") > -1) {
					wwwAuthenticate = sC;
					ParseAuthChallenge(wwwAuthenticate);
				} else if ((pendingCode == 7 || pendingCode == 5) && str.IndexOf("negotiate") > -1) {
					wwwAuthenticate = sC;
					ParseAuthChallenge(wwwAuthenticate);
				}
			} else if (rH.StartsWith("proxy-authenticate")) {
				// The proxy NTLM branch accepts both NTLM and Negotiate challenges under the same
				// scheme value 4.
				int num = proxySettings.I();
				string str = sC.ToLower();
				if ((num == 6 || num == 0) && str.IndexOf("basic") > -1) {
					proxyAuthenticate = sC;
					ParseAuthChallenge(proxyAuthenticate);
				} else if ((num == 6 || num == 1) && str.IndexOf("digest") > -1) {
					proxyAuthenticate = sC;
					proxyDigest.C(proxyAuthenticate);
				} else if ((num == 6 || num == 4) && (str.IndexOf("ntlm") > -1 || str.IndexOf("negotiate") > -1)) {
					proxyAuthenticate = sC;
					ParseAuthChallenge(proxyAuthenticate);
				}
			} else if (allowCompression && rH.StartsWith("content-encoding")) {
				// The inflater and its 64 KB output buffer are created per response;
				// gzipHeaderRead false means the gzip header still has to be stripped.
				if (sC.IndexOf("gzip") > -1) {
					compressionType = IZ.b;
				} else if (sC.IndexOf("deflate") > -1) {
					compressionType = IZ.T;
				}
				if (compressionType != -1) {
					inflater = new sq();
					decompressed = new Id();
					inflateBuffer = new byte[65536];
					gzipHeaderRead = false;
				}
			} else if (rH.StartsWith("content-length") && bodyMode == 0) {
				// Content-Length is used only while bodyMode is still 0. A later
				// Transfer-Encoding: chunked still switches to mode 2, and a Content-Length after
				// chunked is ignored.
				try {
					remainingLength = ParseLength(sC.Trim(), 10);
					channels[1].J = remainingLength;
					bodyMode = 1;
				} catch (ConnectionException2 oe2) {
					this.T(oe2);
					try {
						Wp(false);
					} catch (ConnectionException2) {
					}
					o(oe2);
				}
			} else if (rH.StartsWith("transfer-encoding")) {
				// Only an exact "chunked" value (after trimming) switches bodyMode.
				if (StringUtil.VV(sC.Trim(), "chunked")) {
					bodyMode = 2;
				}
			} else if (rH.StartsWith("content-type")) {
				// Keeps the media type before any parameters, e.g. "text/html; charset=utf-8"
				// gives "text/html".
				int num = sC.IndexOf(";");
				if (num == -1) {
					num = sC.Length;
				}
				receivedContentType = StringUtil.u(sC, 0, num);
			} else if (rH.StartsWith("set-cookie")) {
				// A Set-Cookie value that CO.L cannot turn into a cookie (null) is dropped.
				CO yF = CO.L(sC);
				if (yF != null) {
					AddCookie(yF);
				}
			}
		}

		/// <summary>
		/// Handles each piece the receiver delivers. In state 1 a piece is one header line, and an
		/// empty piece ends the headers. In state 2 it is either a chunk size line, a trailer line
		/// or body data, depending on bodyMode. term marks the piece as a complete delimited line.
		/// </summary>
		public override void OnDataReceived(byte[] ptr, bool term) {
			switch (ResponseState) {
			// The header line is saved raw in transferredHeaders, followed by IBaseSession.w, and
			// split into name and value by xZ.
			case 1:
				if (ptr.Length > 0) {
					transferredHeaders.T(ptr).C(IBaseSession.w);
					string st = StringUtil.Gp(ptr);
					string text = xZ.vw(st);
					string text2 = xZ.vP(st);
					ProcessHeader(text, text2);
					break;
				}
				// At the end of the headers, an interim reply (a 1xx other than 101, or no status
				// line) sends the state back to 0, so ReadResponse reads the next status line.
				try {
					if (!(statusLine.Length != 0 && (!ParseStatusCode(statusLine).StartsWith("1") || ParseStatusCode(statusLine).StartsWith("101")))) {
						bodyMode = 0;
						ResponseState = 0;
						WX(false);
						break;
					}
				} catch (ConnectionException2 oe2) {
					this.T(oe2);
				}
				// authChallenge lets OnBlockData events for 401 and 407 bodies be suppressed when
				// fireProxyTransfer is false.
				int code = int.Parse(ParseStatusCode(statusLine));
				authChallenge = (code == 401 || code == 407);
				// Replies that cannot have a body (Content-Length 0, 204, 304, 101) finish at
				// once.
				if ((bodyMode == 1 && remainingLength == 0) || code == 204 || code == 304 || code == 101) {
					ResponseState = 3;
					PrepareReceive(true, 0);
					break;
				}
				ResponseState = 2;
				if (redirectLocation.Length == 0) {
					bool flag = base.HasPendingData();
					// Only 200, 206 or a range request send the body to WriteData when
					// base.HasPendingData is true; error bodies go to transferredData instead.
					if (flag && (code == 200 || code == 206 || range.Length != 0)) {
						DataSink = 2;
						if (base.targetPath.Length != 0) {
							try {
								PrepareTargetFile(this.GetAppendOffset());
							} catch (ConnectionException2 oe2) {
								o(oe2);
								this.T(oe2);
							}
						}
					} else {
						DataSink = 1;
					}
					OnCodeReceived(1);
				}
				// For a known length the receiver is asked for at most remainingLength bytes, or
				// TI() when that is smaller. Chunked bodies keep reading lines for the size.
				if (bodyMode != 2) {
					if (bodyMode == 1 && remainingLength < TI()) {
						PrepareReceive(false, remainingLength);
					} else {
						PrepareReceive(false, TI());
					}
				}
				break;
			case 2:
				// A size line can carry extensions after ';'. Example: "1a;x=y" gives 26 bytes and
				// bodyMode 3; a size of 0 moves on to the trailer lines. An empty line, such as
				// the one after each chunk's data, is skipped by the length check.
				if (bodyMode == 2 && term) {
					if (ptr.Length > 0) {
						try {
							string str = StringUtil.Gp(ptr).Trim();
							int num = str.IndexOf(";");
							if (num > 0) {
								str = StringUtil.u(str, 0, num);
							}
							// A bad size line calls Y(false, false) and stores the error through
							// o.
							remainingLength = ParseLength(str, 16);
							if (remainingLength == 0) {
								bodyMode = 4;
							} else {
								bodyMode = 3;
								PrepareReceive(false, remainingLength);
							}
						} catch (ConnectionException2 oe2) {
							try {
								Y(false, false);
							} catch (ConnectionException2) {
							}
							o(oe2);
						}
					}
				} else if (bodyMode == 4) {
					// Trailer lines are recorded like headers, and the empty line after them
					// finishes the response.
					if (ptr.Length > 0) {
						// get headers
						transferredHeaders.T(ptr).C(IBaseSession.w);
						string line = StringUtil.Gp(ptr);
						string name = xZ.vw(line);
						string value = xZ.vP(line);
						if (redirectLocation.Length == 0) {
							AddHeader(name, value);
						}
					} else {
						ResponseState = 3;
					}
				} else {
					if (redirectLocation.Length == 0) {
						int numberOfBytes = ptr.Length;
						// Data is cut to what remains of the body or chunk. count keeps the raw
						// length, so bytesTransferred counts bytes received before decompression.
						if (bodyMode == 3 || bodyMode == 1) {
							numberOfBytes = (int)Math.Min(numberOfBytes, remainingLength);
							remainingLength -= numberOfBytes;
						}
						int count = numberOfBytes;
						if (inflater != null) {
							// The gzip header is collected across pieces in gzipHeader. Whenever
							// it is still incomplete, the piece is only counted through
							// AdvanceBody and parsing starts over from the collected bytes on the
							// next piece.
							if (compressionType == IZ.b && !gzipHeaderRead) {
								gzipHeader.C(ptr);
								int pos = 0;
								byte[] bytes = gzipHeader.I();
								if (pos + 3 > bytes.Length)
								{
									this.AdvanceBody(ptr.Length);
									break;
								}
								// The first three bytes must be the gzip magic pair and the
								// deflate method, as set by the gzip format; otherwise error 102.
								if (bytes[pos++] != 31 || bytes[pos++] != 139 || bytes[pos++] != 8)
								{
									 throw new ConnectionException2(102, "The GZIP header is invalid.");
								}
								if (pos + 7 > bytes.Length)
								{
									this.AdvanceBody(ptr.Length);
									break;
								}
								int flags = bytes[pos++];
								if ((flags & 0xD0) != 0) {
									throw new ConnectionException2(102, "The GZIP header is invalid.");
								}
								// Skips the fixed header fields after the flags: four bytes of
								// modification time, then one extra-flags byte and one OS byte.
								pos += 4;
								pos++;
								pos++;
								// The extra field's length is little-endian. Example: bytes 0x10
								// and 0x01 give 16 + 256 = 272 bytes to skip.
								if ((flags & 4) != 0)
								{
									if (pos + 2 > bytes.Length)
									{
										this.AdvanceBody(ptr.Length);
										break;
									}
									int low = bytes[pos++];
									int high = bytes[pos++];
									int extraLength = low + (high << 8);
									if (pos + extraLength > bytes.Length)
									{
										this.AdvanceBody(ptr.Length);
										break;
									}
									for (int i = 0; i < extraLength; i++)
									{
										pos++;
									}
								}
								// The file name and the comment fields each end at a zero byte.
								if ((flags & 8) != 0)
								{
									while (pos < bytes.Length && bytes[pos++] != 0) {
									}
									if (pos >= bytes.Length)
									{
										this.AdvanceBody(ptr.Length);
										break;
									}
								}
								if ((flags & 0x10) != 0)
								{
									while (pos < bytes.Length && bytes[pos++] != 0) {
									}
									if (pos >= bytes.Length)
									{
										this.AdvanceBody(ptr.Length);
										break;
									}
								}
								// The header CRC is two bytes and is skipped without checking.
								if ((flags & 2) != 0)
								{
									if (pos + 2 > bytes.Length)
									{
										this.AdvanceBody(ptr.Length);
										break;
									}
									pos++;
									pos++;
								}
								// Whatever follows the header in the collected bytes becomes the
								// first compressed input.
								gzipHeaderRead = true;
								ptr = new byte[bytes.Length - pos];
								Array.Copy(bytes, pos, ptr, 0, ptr.Length);
								numberOfBytes = ptr.Length;
								gzipHeader.C();
							}
							// Inflates this piece and keeps draining into decompressed while
							// inflater.W() is above zero. The decompressed bytes then replace ptr
							// for the sinks below.
							inflater.q(ptr, 0, numberOfBytes);
							int r10;
							do
							{
								r10 = inflater.k(inflateBuffer, 0, inflateBuffer.Length);
								decompressed.O(inflateBuffer, 0, r10);
							}
							while (inflater.W() > 0);
							ptr = decompressed.vm();
							numberOfBytes = ptr.Length;
							decompressed.vH();
						}
						// The limit is applied to the decompressed size, measured against
						// bytesTransferred before this piece is added.
						if (DataSink == 1 && transferredDataLimit > 0)
						{
							numberOfBytes = Math.Min(numberOfBytes, (int)(transferredDataLimit - bytesTransferred));
						}
						bytesTransferred += count;
						if (DataSink == 1)
						{
							if (numberOfBytes > 0)
							{
								transferredData.f(ptr, 0, numberOfBytes);
							}
							if (!(authChallenge && !fireProxyTransfer)) {
								OnBlockData(1, bytesTransferred, ptr);
							}
						}
						else if (DataSink == 2)
						{
							try
							{
								WriteData(ptr, 0, numberOfBytes, IBaseSession.d);
								if (!(authChallenge && !fireProxyTransfer)) {
									OnBlockData(1, bytesTransferred, IBaseSession.d);
								}
							}
							catch (ConnectionException2 oe2)
							{
								DataSink = 0;
								o(oe2);
								this.T(oe2);
							}
						}
					}
					else
					{
						// During a redirect the body is only counted and then discarded.
						bytesTransferred += ptr.Length;
					}
					this.AdvanceBody(ptr.Length);
				}
				break;
			}
		}

		/// <summary>
		/// Updates the framing after a piece. When a chunk is used up, the receiver goes back to
		/// reading a size line. When a Content-Length body is used up, the response is done. A
		/// remainder smaller than TI() makes the next read request exactly that many bytes.
		/// </summary>
		private void AdvanceBody(int d) {
			switch (bodyMode) {
			case 3:
				if (remainingLength == 0) {
					bodyMode = 2;
					PrepareReceive(true, 0);
				} else {
					if (remainingLength < this.TI()) {
						PrepareReceive(false, remainingLength);
					}
				}
				break;
			case 1:
				if (remainingLength == 0) {
					ResponseState = 3;
					PrepareReceive(true, 0);
				} else if (remainingLength < this.TI()) {
					PrepareReceive(false, remainingLength);
				}
				// While redirecting, the response also counts as done once bytesTransferred
				// reaches remainingLength.
				if (redirectLocation.Length > 0 && bytesTransferred >= remainingLength) {
					ResponseState = 3;
				}
				break;
			}
		}

		/// <summary>
		/// Changes the receive setup with WX turned off, restoring the earlier TG() value
		/// afterwards. true passes IBaseSession.w to Wg (the mode used for status, header and size
		/// lines); false passes IBaseSession.d and gives bg to ya.GO (the mode used for body
		/// bytes).
		/// </summary>
		protected internal void PrepareReceive(bool who, long bg) {
			bool sw = TG();
			WX(false);
			X(who);
			Wg(who ? IBaseSession.w : IBaseSession.d);
			ya.GO((int) bg);
			WX(sw);
		}

		protected internal virtual void Reset() {
			ResetState();
		}

		/// <summary>
		/// In append mode, returns st.T() when st.I() is true, so the download continues after the
		/// existing bytes. It returns 0 when append is off, when st.I() is false, or on any
		/// exception.
		/// </summary>
		private long GetAppendOffset() {
			if (append) {
				try {
					FileHandle st = new FileHandle(base.targetPath);
					return st.I() ? st.T() : 0;
				} catch (System.Exception) {
					return 0;
				}
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Returns the session to its starting state: default port and scheme, empty URL parts,
		/// headers, body, credentials, proxy credentials, cookies and decompression.
		/// </summary>
		private void ResetState() {
			urlPort = defaultPort;
			urlScheme = DefaultScheme;
			postData = IBaseSession.d;
			url = urlServer = urlPath = contentType = receivedContentType = accept = fromHeader = ifModifiedSince = referer = pragma = otherHeaders = statusLine = sourcePath = base.targetPath = overrideMethod = redirectLocation = range = currentMethod = "";
			digest.g();
			proxyDigest.g();
			// NTLM and Negotiate (4 and 5) keep the connection open across the handshake, so
			// persistentAuth starts true for them.
			persistentAuth = (pendingCode == 4 || pendingCode == 5);
			authToken = wwwAuthenticate = proxyAuthenticate = "";
			authAttempts = 0;
			proxySettings.o("");
			proxySettings.s("");
			proxySettings.ake = "";
			user = password = authorization = "";
			cookies.Clear();
			requestHeaders.Clear();
			ResetDecompression();
		}

		private void ResetDecompression() {
			inflater = null;
			compressionType = -1;
			decompressed = null;
			inflateBuffer = IBaseSession.d;
			gzipHeaderRead = false;
			gzipHeader.C();
		}

		/// <summary>
		/// Clears the per-round counters and sinks at the start of every ExecuteAction round.
		/// </summary>
		internal void Finish() {
			base.Finish();
			remainingLength = 0;
			bytesTransferred = 0;
			bodyMode = 0;
			DataSink = 0;
			if (RequestCapture != null) {
				RequestCapture.C();
			}
		}

		/// <summary>
		/// Follows redirectLocation when followRedirects allows it. iRec is the remaining budget:
		/// with the default of 20, twenty redirects are followed and the next one fails with 310.
		/// FireSslServerAuthentication receives the target and can veto the redirect by setting
		/// follow[0] to false.
		/// </summary>
		private bool TryRedirect(int iRec) {
			if (!(redirectLocation.Length == 0)) {
				bool flag = false;
				switch (followRedirects) {
				case 1: // httpAutoFollow
					flag = true;
					break;
				case 2: //httpSafeFollow
					// Safe mode parses the Location into copies seeded with the current URL parts,
					// and follows only if the scheme matches; an HTTP-to-HTTPS redirect is
					// therefore not followed.
					string[] dWS = new string[] { urlScheme };
					string[] dWT = new string[] { urlServer };
					int[] array = new int[] { urlPort };
					string[] dWU = new string[] { urlPath };
					string[] dWV = new string[] { user };
					string[] dWW = new string[] { password };
					this.ParseUrl(redirectLocation, dWS, dWT, dWU, dWV, dWW, array, true);
					flag = StringUtil.VV(urlScheme, dWS[0]);
					break;
				default: //httpManualFollow
					flag = false;
					break;
				}
				if (flag) {
					// Before ApplyUrl switches to the new URL, o(null) is called.
					if (iRec > 0) {
						bool[] follow = new bool[]{ true };
						FireSslServerAuthentication(redirectLocation, follow);
						if (follow[0]) {
							o(null);
							ApplyUrl(redirectLocation, true);
						}
						return follow[0];
					} else {
						o(null);
						o(new ConnectionException2(310, "There were too many redirects."));
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Works from the challenge that arrived; a server challenge takes precedence over a proxy
		/// one. It returns whether vo is null after the calls below, and o(null) is the only call
		/// made here. cfd[0] tells ExecuteAction whether the connection must be closed before
		/// retrying.
		/// </summary>
		private bool TryAuthenticate(bool[] cfd) {
			if (!(wwwAuthenticate.Length == 0 && proxyAuthenticate.Length == 0)) {
				bool flag = wwwAuthenticate.Length == 0;
				string str = flag ? proxyAuthenticate.ToLower() : wwwAuthenticate.ToLower();
				int num = flag ? proxySettings.I() : pendingCode;
				switch (num) {
				case 7:
				case 0:
				case 2:
				case 6:
					//nothing to do here
					break;
				// Digest is retried only once: o(null) runs only before the first answered
				// challenge, so a second 401 keeps the error and ends the loop.
				case 1:
					if (str.StartsWith("digest") && authAttempts == 0) {
						o(null);
					}
					break;
				case 4:
				case 5:
					if (str.StartsWith("ntlm") || 
						str.StartsWith("negotiate")) 
					{
						// For a proxy, o(null) is skipped only when a proxy header was already
						// sent and no new token came back, which ends the handshake. The
						// connection is closed only if the proxy said Proxy-Connection: close.
						if (flag) {
							if (!(proxySettings.ake.Length != 0 && authToken.Length == 0)) {
								o(null);
							}
							CT di = xZ.H(requestHeaders, "Proxy-Connection");
							cfd[0] = (di != null && StringUtil.VV(di.b(), "close"));
						}
						else {
							// For the server, the same test uses the Authorization value, and the
							// connection is always kept for the next leg.
							if (!(authorization.Length != 0 && authToken.Length == 0)) {
								o(null);
								cfd[0] = false;
							}
						}
					}
					break;
				}
			}
			return vo == null;
		}

		/// <summary>
		/// authAttempts is reset even when the action throws, so the next action starts a fresh
		/// handshake.
		/// </summary>
		public void Execute(int Method) {
			try {
				ExecuteAction(Method);
			} finally {
				authAttempts = 0;
			}
		}

		/// <summary>
		/// Runs one action to completion. Method 0 only calls the IReceiver M member. Each loop
		/// round resets per-round state, builds credentials, sends the request, and then decides
		/// from vo whether to repeat for a redirect or a challenge. Between rounds the connection
		/// is closed or kept according to keep-alive and the server's Connection header.
		/// </summary>
		public void ExecuteAction(int Method) {
			if (Method == 0) {
				((IReceiver) (this)).M();
				return;
			}
			// Guards against re-entry, for example from an event handler starting another request.
			if (currentAction != 0) {
				throw new ConnectionException2(143, "Busy performing other action.");
			}
			currentAction = Method;
			// Redirect budget for this action; it is lowered each time TryRedirect succeeds.
			int iRec = maxRedirectAttempts;
			try {
				bool flag2;
				do {
					Finish();
					requestHeaders.Clear();
					ResetDecompression();
					statusLine = "";
					redirectLocation = "";
					receivedContentType = "";

					ResponseState = 0;
					transferredHeaders.C();
					transferredData.C();

					try {
						// GetInfo (4) skips credential building and only resets the session.
						if (currentAction != 4) // not GetInfo
						{
							BuildAuthorization();
							BuildProxyAuthorization();
						}

						// A challenge with no credentials to answer it fails at once with 160
						// instead of sending another request.
						if (currentAction != 4 && wwwAuthenticate.Length > 0 && authorization.Length == 0) {
							string str = "Server requires authentication but valid authorization credentials could not be found.";
							o(new ConnectionException2(160, str));
						} else if (currentAction != 4 && proxyAuthenticate.Length > 0 && proxySettings.ake.Length == 0) {
							string str = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
							o(new ConnectionException2(160, str));
						} else {
							switch (currentAction) {
							case 1: //GET
								ExecuteRequest("GET", false);
								break;
							case 2: //POST
								ExecuteRequest("POST", true);
								break;
							case 3: //HEAD
								ExecuteRequest("HEAD", false);
								break;
							case 4: //GetInfo
								Reset();
								return;
							case 5: //PUT
								ExecuteRequest("PUT", true);
								break;
							case 6: //DELETE
								ExecuteRequest("DELETE", false);
								break;
							}
						}
					} catch (ConnectionException2 oe2) {
						// we also service exceptions thrown on another thread or during property setting (i.e. re-entrant action calls)
						o(new ConnectionException2(oe2));
					}

					// Keep-alive holds only if the server did not reply Connection: close.
					bool flag = keepAlive;
					if (flag)
					{
						CT warHdr = xZ.H(requestHeaders, "Connection");
						flag = (warHdr == null || !StringUtil.VV(warHdr.b(), "close"));
					}

					// array[0] starts as "close the connection", and TryAuthenticate may change
					// it.
					bool[] array = new bool[] { !flag };
					flag2 = false;
					bool flag3 = false;
					// Only error codes 151 and 32000 lead to a retry, and a redirect is tried
					// before authentication. An error of 201 forces the connection closed.
					if (vo != null)
					{
						switch (vo.C())
						{
						case 151:
						case 32000:
							{
								bool flag4 = TryRedirect(iRec);
								if (flag4)
								{
									iRec--;
									authAttempts = 0;
									flag2 = true;
								}
								else
								{
									flag4 = TryAuthenticate(array);
									if (flag4)
									{
										authAttempts++;
										flag2 = true;
										flag3 = true;
									}
								}
								break;
							}
						case 201:
							array[0] = true;
							break;
						}
					}
					// Without keep-alive, and outside an auth retry, events are pumped until TH()
					// and yj.N() are both false, so the next round starts on a clean state.
					bool wait = !flag && !array[0] && !flag3;
					if (array[0])
					{
						Y(false, false);
						wait = true;
					}
					if (wait)
					{
						while (TH() ||
						    (yj != null && yj.N())) {
							((IReceiver) (this)).e();
						}
					}
				}
				while (flag2);
			} 
			finally 
			{
				// The cleanup always runs. IBaseSession.T below it runs only when no exception
				// escaped.
				currentAction = 0;
				e();
				redirectLocation = "";
				wwwAuthenticate = "";
				proxyAuthenticate = "";
				ResetDecompression();
				base.CloseStreams();
			}
			((IBaseSession) (this)).T();
		}

		/// <summary>
		/// Returns the full URL last applied. GetSpnegoSecurityData uses it as the SOAP To address.
		/// </summary>
		public string GetTargetPath() {
			string markerResult = url;
			return markerResult;
		}

		public void SetUrl(string SmVal) {
			ApplyUrl(SmVal, false);
		}

		/// <summary>
		/// Applies a URL. z is true for a redirect, in which case a relative Location resolves
		/// against the current scheme, host, port and path. Changing the scheme, host or port calls
		/// Y(false, false). The digest state is reset and the Authorization value is rebuilt for
		/// the new target.
		/// </summary>
		private void ApplyUrl(string sm, bool z) {
			int[] port = new int[]{ 80 };
			string[] scheme = new string[]{ "" };
			string[] host = new string[]{ "" };
			string[] path = new string[]{ "" };
			string[] urlUser = new string[]{ "" };
			string[] urlPassword = new string[]{ "" };

			string oldHost = urlServer;
			int oldPort = urlPort;

			// An empty URL clears the target and credentials and restores the default scheme and
			// port.
			if (sm.Length == 0) {
				url = "";
				urlScheme = DefaultScheme;
				urlServer = "";
				urlPort = defaultPort;
				urlPath = "";
				user = "";
				password = "";
				return;
			}

			// Redirecting to exactly the current URL is refused with 151 unless
			// allowIdenticalRedirect is set.
			if (z) {
				if (!allowIdenticalRedirect && sm.Equals(url)) {
					Y(false, false);
					string temp = "Attempting to redirect to identical URL.  Aborting connection.";
					throw new ConnectionException2(151, temp);				
				}
				scheme[0] = urlScheme;
				host[0] = urlServer;
				port[0] = urlPort;
				path[0] = urlPath;
			} else {
				// look for "http://" or "https://" prefix
				string a = sm.ToUpper();
				// The prefix check is case-insensitive through ToUpper, and it also sets
				// defaultPort, which persists for later ResetState calls.
				if (a.StartsWith(HttpScheme + ":")) {
					// 80 is the default port if http is specified and no port is
					// specified in the uri
					defaultPort = 80;
				} else if (a.StartsWith(HttpsScheme + ":")) {
					// 443 is the default port if https is specified and no port is
					// specified in the uri
					defaultPort = 443;
				}
				port[0] = defaultPort;
				scheme[0] = DefaultScheme;
			}
			url = sm;

			this.ParseUrl(sm, scheme, host, path, urlUser, urlPassword, port, z);
			urlPath = path[0];

			if (!(StringUtil.VV(urlScheme, scheme[0]) && StringUtil.VV(urlServer, host[0]) && urlPort == port[0])) {
				Y(false, false);
			}

			if (scheme[0].Length > 0) {
				urlScheme = scheme[0];
			}
			if (host[0].Length > 0) {
				urlServer = host[0];
			}
			if (port[0] != 0) {
				urlPort = port[0];
			}

			digest.g();
			proxyDigest.g();

			urlScheme = scheme[0];
			urlServer = host[0];
			urlPort = port[0];

			// Credentials from the URL are applied when it carries any. On a redirect in modes
			// other than 1, the URL's values always replace the current ones, so credentials not
			// in the new URL are cleared.
			if (!((!z || followRedirects == 1) && urlUser[0].Length <= 0 && urlPassword[0].Length <= 0)) {
				user = urlUser[0];
				password = urlPassword[0];
			}
			// Cookies are pruned only for a new URL set directly, not for a redirect, and only
			// when the host or port changes.
			if (!(z || (urlPort == oldPort && StringUtil.VV(urlServer, oldHost)))) {
				HasPendingData();
			}
			BuildAuthorization();
			authAttempts = 0;
		}

		/// <summary>
		/// Splits a URL into scheme, host, port, path and query, plus user and password from a
		/// "user:pw@" prefix. Results go into the one-element arrays, whose incoming values act as
		/// defaults. For a redirect, a Location without a scheme is resolved as a path relative to
		/// newURI[0].
		/// </summary>
		private void ParseUrl(string uri, string[] newScheme, string[] newHost, string[] newURI, string[] un, string[] pw, int[] newPort, bool reDir) {
			string qs = "";
			string ipv = null;
			int bracket = uri.IndexOf("[");
			if (bracket > -1) {
			    string temp = StringUtil.u(uri, 0, bracket).Trim();
			    if (temp.EndsWith("://") || (temp.Length == 0)) {
			        int delimiter = uri.IndexOf("]", bracket);
			        ipv = StringUtil.u(uri, bracket, delimiter + 1);
			        uri = StringUtil.u(uri, 0, bracket) + StringUtil.Vt(uri, delimiter + 1);
			    }
			}
			// The query is split off before anything else is parsed, so '/', ':' or '@' inside it
			// cannot be mistaken for URL parts.
			int question = uri.IndexOf("?");
			if (question > -1) {
				qs = StringUtil.Vt(uri, question + 1);
				uri = StringUtil.u(uri, 0, question);
			}

			int a = uri.IndexOf("://");
			if (a > -1) {
				string src = newScheme[0] = StringUtil.u(uri, 0, a);
				if (StringUtil.VV(src, HttpScheme)) {
					// then 80 is default
					newPort[0] = 80;
				} else if (StringUtil.VV(src, HttpsScheme)) {
					// then 443 is default
					newPort[0] = 443;
				}

				uri = StringUtil.Vt(uri, a + 3);
				newURI[0] = "";
			}
			if (a < 0 && reDir) {
				// then no scheme or host is specified
				// thus, uri refers to local path
				if (uri[0] == '/') {
					newURI[0] = uri;
				} else {
					// Example: with the current path "/a/b/c.html", "d.html" or "./d.html" becomes
					// "/a/b/d.html". A path with no '/' becomes "/d.html".
					if (uri[0] == '.' && uri[1] == '/') {
						uri = StringUtil.Vt(uri, 2);
					}

					int toRem = newURI[0].Length;
					while (toRem > 0 && newURI[0][toRem - 1] != '/')
						toRem--;
					if (toRem == 0) {
						newURI[0] = "/" + uri;
					} else {
						newURI[0] = newURI[0].Substring(0, toRem) + uri;
					}
				}
			} else {
				a = uri.IndexOf("/");
				if (a > -1) {
					newURI[0] = StringUtil.Vt(uri, a);
					uri = StringUtil.u(uri, 0, a);
				}

				// When an '@' follows the first colon, that colon belongs to the user part and the
				// next colon marks the port. Example: "user:pw@host:8080" gives port 8080, host
				// "host", user "user" and password "pw".
				a = uri.IndexOf(":");
				if (a > -1) {
                    int n10 = uri.IndexOf("@", a);
				    if (n10 > -1) {
				        a = uri.IndexOf(":", a + 1);
				    }
				}
				if (a > -1) {
					newPort[0] = int.Parse(StringUtil.Vt(uri, a + 1));
					uri = StringUtil.u(uri, 0, a);
				}

				newHost[0] = uri;

				a = uri.IndexOf("@");
				if (a > -1) {
					newHost[0] = StringUtil.Vt(uri, a + 1);
					uri = StringUtil.u(uri, 0, a);
					a = uri.IndexOf(":");
					if (a > -1) {
						pw[0] = StringUtil.Vt(uri, a + 1);
						uri = StringUtil.u(uri, 0, a);
					}
					un[0] = uri;
				}
			}

			if (ipv != null) {
				newHost[0] = ipv;
				this.p(true);
			}

			// Redirect targets follow encodeRedirectLocation and directly set URLs follow
			// encodeUrl. The query is encoded only when encodeQueryString is also true.
			bool re = (reDir) ? encodeRedirectLocation : encodeUrl;

			if (newURI[0].Length == 0) {
				newURI[0] = "/";
			}

			if (re) {
				// only allow exceptional characters
				if (newURI[0].Length > 0) {
					newURI[0] = this.EncodeUrlPath(newURI[0], false);
				}
				if (qs.Length > 0) {
					if (encodeQueryString) qs = this.EncodeUrlPath(qs, true);
				}
			}

			if (qs.Length > 0) {
                string[] str = newURI;
				str[0] = str[0] + "?" + qs;
			}
		}
		
		/// <summary>
		/// Reuses the single encoder, setting the flags for '/' and '=' in opposite ways for a path
		/// (re false) and a query string (re true). The '&amp;' setting made in the constructor is
		/// left unchanged.
		/// </summary>
		protected internal string EncodeUrlPath(string st, bool re) {
			urlEncoder.L('/', !re);
			urlEncoder.L('=', re);
			urlEncoder.L(StringUtil.Ge(st));
			urlEncoder.I();
			string markerResult = StringUtil.Gs(urlEncoder.o());
			return markerResult;
		}

		/// <summary>
		/// Returns the URL path, not a length. The digest builders and the proxy code pass it on as
		/// the request URI.
		/// </summary>
		public string GetContentLength() {
			string markerResult = urlPath;
			return markerResult;
		}

		public xU GetProxySettings() {
			xU markerResult = proxySettings;
			return markerResult;
		}
		
		public void SetProxySettings(xU Value) {
			proxySettings = Value;
		}

		public byte[] GetPostData() {
			byte[] markerResult = postData;
			return markerResult;
		}
		
		public void SetPostData(byte[] Value) {
			postData = StringUtil.p(Value);
		}

		public string GetContentType() {
			string markerResult = contentType;
			return markerResult;
		}
		
		public void SetContentType(string Value) {
			contentType = (Value == null) ? "" : Value;
		}

		public string GetReceivedContentType() {
			string markerResult = receivedContentType;
			return markerResult;
		}

		/// <summary>
		/// Enabling always starts a new, empty capture buffer.
		/// </summary>
		public void EnableRequestCapture(bool Value) {
			if (Value) {
				RequestCapture = new ByteBuffer();
			} else {
				RequestCapture = null;
			}
		}

		public string GetTransferredRequest() {
			string markerResult;
			if (RequestCapture == null) {
				markerResult = "";
			} else {
				markerResult = StringUtil.Gs(RequestCapture.I());
			}
			return markerResult;
		}

		public bool GetAllowHttpCompression() {
			bool markerResult = allowCompression;
			return markerResult;
		}
		
		public void SetAllowHttpCompression(bool Value) {
			allowCompression = Value;
		}

		public bool GetUseChunkedEncoding() {
			bool markerResult = useChunked;
			return markerResult;
		}
		
		public void SetUseChunkedEncoding(bool Value) {
			useChunked = Value;
		}

		/// <summary>
		/// Rebuilds the value first, so a query reflects the current user, password and scheme.
		/// </summary>
		public string GetAuthorization() {
			BuildAuthorization();
			string markerResult = authorization;
			return markerResult;
		}

		/// <summary>
		/// Builds the Proxy-Authorization value into proxySettings.ake from the proxy scheme. Basic
		/// needs a user or password. Digest also needs a received proxy challenge. NTLM is built up
		/// front unless proxyAuthenticateAfterHeader asks to wait for a challenge. Other schemes
		/// leave ake as it was.
		/// </summary>
		private void BuildProxyAuthorization() {
			int proxyAuth = proxySettings.I();
			switch (proxyAuth) {
			case 0: //basic
				proxySettings.ake = "";
				if (!(proxySettings.j().Length == 0 && proxySettings.C().Length == 0)) {
					proxySettings.ake = "Basic " + StringUtil.b(1, proxySettings.j() + ":" + proxySettings.C());
				}
				break;
			case 1: //digest
				proxySettings.ake = "";
				if (!((proxySettings.j().Length == 0 && proxySettings.C().Length == 0) || !(proxyAuthenticate.Length > 0))) {
					proxyDigest.C(proxySettings.j(), proxySettings.C());
					proxyDigest.Y(currentMethod, this.GetContentLength(), this.GetPostData());
					proxySettings.ake = proxyDigest.X();
				}
				break;
			case 4: //ntlm
				proxySettings.ake = "";
				if (!proxyAuthenticateAfterHeader || proxyAuthenticate.Length != 0) {
					proxySettings.ake = authTokenScheme + " " + this.k(authTokenScheme, proxySettings.j(), proxySettings.C(), urlServer, authToken);
				}
				break;
			}
		}

		/// <summary>
		/// Builds the Authorization value for the configured scheme in the same way from user and
		/// password. Schemes not listed, such as a value set through SetAuthorization, keep the
		/// current text.
		/// </summary>
		private void BuildAuthorization() {
			negotiateComplete = false;
			switch (pendingCode) {
			case 0: //basic
				authorization = "";
				if (!(user.Length == 0 && password.Length == 0)) {
					authorization = "Basic " + StringUtil.b(1, user + ":" + password);
				}
				break;
			case 1: //digest
				authorization = "";
				if (!((user.Length == 0 && password.Length == 0) || !(wwwAuthenticate.Length > 0))) {
					digest.C(user, password);
					digest.Y(currentMethod, this.GetContentLength(), this.GetPostData());
					authorization = digest.X();
				}
				break;
			case 4: //ntlm
				authorization = "";
				if (!authenticateAfterHeader || wwwAuthenticate.Length != 0) {
					authorization = authTokenScheme + " " + this.k(authTokenScheme, user, password, urlServer, authToken);
				}
				break;
			case 5: //negotiate
				authorization = "";
				if (!authenticateAfterHeader || wwwAuthenticate.Length != 0) {
					// For Negotiate the target name comes from b(). When that is empty, "HTTP/"
					// plus the server name is used.
					string cN = b();
					if (cN == null || cN.Length == 0) {
						// use target name if user not in domain
						cN = "HTTP/" + urlServer;
					}
					authorization = k("Negotiate", user, password, cN, authToken);
					negotiateComplete = xC.b(authorization);
					authorization = "Negotiate " + authorization;
				}
				break;
			}
		}

		public string GetUser() {
			return user;
		}

		public void SetUser(string Value) {
			user = StringUtil.k(Value);
		}
		
		public string GetPassword() {
			return password;
		}
		
		public void SetPassword(string Value) {
			password = StringUtil.k(Value);
		}

		/// <summary>
		/// Storing a raw value switches the scheme to 2, unless it is already 2 or 6, so
		/// BuildAuthorization leaves the value alone.
		/// </summary>
		public void SetAuthorization(string Value) {
			authorization = StringUtil.k(Value);
			if (pendingCode != 2 && pendingCode != 6) {
				// authOther or authNone not currently set
				pendingCode = 2;
			}
		}

		public int GetAuthScheme() {
			int markerResult = pendingCode;
			return markerResult;
		}

		/// <summary>
		/// Changing the scheme clears the user, password and Authorization value; setting the same
		/// scheme keeps them.
		/// </summary>
		public void SetAuthScheme(int Value) {
			if (pendingCode != Value) {
				pendingCode = Value;
				user = password = authorization = "";
			}
			persistentAuth = (pendingCode == 4 || pendingCode == 5);
		}

		public void SetAccept(string Value) {
			accept = (Value == null) ? "" : Value;
		}

		public string GetUserAgent() {
			string markerResult = userAgent;
			return markerResult;
		}
		
		public void SetUserAgent(string Value) {
			userAgent = (Value == null) ? "" : Value;
		}

		public string GetIfModifiedSince() {
			string markerResult = ifModifiedSince;
			return markerResult;
		}
		
		public void SetIfModifiedSince(string Value) {
			ifModifiedSince = (Value == null) ? "" : Value;
		}

		public void SetReferer(string Value) {
			referer = (Value == null) ? "" : Value;
		}

		public string GetOtherHeaders() {
			string markerResult = otherHeaders;
			return markerResult;
		}
		
		public void SetOtherHeaders(string Value) {
			otherHeaders = TransferSession.ExtractHeaderBlock(Value);
		}

		public string GetStatusLine() {
			string markerResult = statusLine;
			return markerResult;
		}

		public bool GetUsePlatformClient() {
			bool markerResult = usePlatformClient;
			return markerResult;
		}
		
		public void SetUsePlatformClient(bool Value) {
			usePlatformClient = Value;
		}

		public string GetHttpVersion() {
			string markerResult = httpVersion;
			return markerResult;
		}
		
		public void SetHttpVersion(string Value) {
			httpVersion = (Value == null) ? "" : Value;
		}

		public int GetFollowRedirects() {
			int markerResult = followRedirects;
			return markerResult;
		}
		
		public void SetFollowRedirects(int Value) {
			followRedirects = Value;
		}

		public void SetTransferredDataLimit(long Value) {
			transferredDataLimit = (Value >= 0 ) ? Value : 0;
		}

		public ObjectList GetCookies() {
			ObjectList markerResult = cookies;
			return markerResult;
		}

		/// <summary>
		/// EnsureCookie rejects indexes outside the list with 156 and fills an empty slot with a
		/// new CO, so the result is never null.
		/// </summary>
		public CO GetCookie(int idx) {
			EnsureCookie(idx);
			CO markerResult = (CO)cookies.g(idx);
			return markerResult;
		}

		internal void EnsureCookie(int idx) {
			if (idx < 0 || idx >= cookies.I()) {
				throw new ConnectionException2(156, "Invalid cookie index.");
			}
			if (cookies.g(idx) == null) {
				cookies.C(new CO(), idx);
			}
		}

		/// <summary>
		/// Despite its name this sets the method override, which ExecuteRequest uses in place of
		/// the action's verb.
		/// </summary>
		public void SetOverrideUrl(string Value) {
			overrideMethod = StringUtil.k(Value);
		}

		public byte[] GetTransferredData() {
			return transferredData.I();
		}

		public string GetTransferredHeaders() {
			return transferredHeaders.r();
		}

		/// <summary>
		/// Runs two POST round trips that carry SOAP token requests with NTLM tokens from oBhw. The
		/// BinaryExchange value of the first reply feeds the second token. It overwrites postData
		/// and uses Execute, so it cannot run while another action is in progress.
		/// </summary>
		private string GetSpnegoSecurityData() {
			xC oBhw = new xC(false, false, false);
			oBhw.L(((SessionBase) (this)).M());
			oBhw.C(true);
			NR zpp = new NR(null, vz);
			zpp.N(true);
			string token = StringUtil.V(oBhw.C("NTLM", user, "", password, "", IBaseSession.d, null));
			string guid1 = StringUtil.k();
			string guid2 = StringUtil.k();
			string securityTokenRequest = 
			            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
			            "  <s:Header>" +
			            "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" +
			            "    <a:MessageID>urn:uuid:" + guid1 + "</a:MessageID>" +
			            "    <a:ReplyTo>" +
			            "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
			            "    </a:ReplyTo>" +
			            "    <a:To s:mustUnderstand=\"1\">" + GetTargetPath() + "</a:To>" +
			            "  </s:Header>" +
			            "  <s:Body>" +
			            "    <t:RequestSecurityToken Context=\"uuid-" + guid2 + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" +
			            "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" +
			            "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" +
			            "      <t:KeySize>256</t:KeySize>" +
			            "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>" +
			            "    </t:RequestSecurityToken>" +
			            "  </s:Body>" +
			            "</s:Envelope>";
			SetPostData(TextEncoder.T(securityTokenRequest));
			Execute(2);
			// The reply body is read from transferredData, so the reply must not be routed to
			// WriteData for this exchange.
			string serverResponse = TextEncoder.d(GetTransferredData());
			zpp.o(serverResponse);
			zpp.h("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
			string BEValue = zpp.gJ();
			byte[] decodedServerInfo = StringUtil.N(BEValue);
			token = StringUtil.V(oBhw.C("NTLM", user, "", password, "", decodedServerInfo, null));
			guid1 = StringUtil.k();
			securityTokenRequest =
			            "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
			            "  <s:Header>" +
			            "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" +
			            "    <a:MessageID>urn:uuid:" + guid1 + "</a:MessageID>" +
			            "    <a:ReplyTo>" +
			            "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
			            "    </a:ReplyTo>" +
			            "    <a:To s:mustUnderstand=\"1\">" + GetTargetPath() + "</a:To>" +
			            "  </s:Header>" +
			            "  <s:Body>" +
			            "    <t:RequestSecurityTokenResponse Context=\"uuid-" + guid2 + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" +
			            "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>" +
			            "    </t:RequestSecurityTokenResponse>" +
			            "  </s:Body>" +
			            "</s:Envelope>";
			SetPostData(TextEncoder.T(securityTokenRequest));
			Execute(2);
			string responseData = TextEncoder.d(GetTransferredData());
			zpp.gC();
			zpp.o(responseData);
			// The result joins five values with ';': the value oBhw.b returns for the decoded
			// CipherValue, then the L() of the SecurityContextToken element, its Identifier, the
			// Expires time, and the L() of the response element.
			bool[] fIP = new bool[]{ StringUtil.VV(urlScheme, HttpsScheme) };
			zpp.h("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
			byte[] dcdAsByte = StringUtil.N(zpp.gJ());

			string AU = StringUtil.V(oBhw.b(dcdAsByte, 0, fIP));
			zpp.h("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
			AU += ";" + ((Na) zpp.N().p(0)).L();
			zpp.h("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
			AU += ";" + zpp.gJ();
			zpp.h("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
			AU += ";" + zpp.gJ();
			zpp.h("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
			AU += ";" + ((Na) zpp.N().p(0)).L();
			return AU;
		}

		/// <summary>
		/// Handles the named settings of this class. When ji.T() is true the current value is
		/// returned as text; otherwise the value from ji is stored and an empty string is returned.
		/// Read-only names match only on a query, so a set request for them falls through to
		/// base.ProcessConfiguration, as do unknown names.
		/// </summary>
		protected internal override string ProcessConfiguration(ReadOptions ji) {
			if (ji.b("UsePlatformHTTPClient"))
			{
				if (ji.T())
				{
					return this.GetUsePlatformClient() + "";
				} 
				else {
					SetUsePlatformClient(ji.C());
					return "";
				}
			}

			if (ji.b("HttpVersion"))
			{
				if (ji.T())
				{
					return GetHttpVersion();
				} 
				else {
					SetHttpVersion(ji.e());
					return "";
				}
			}

			if (ji.b("UseChunkedEncoding"))
			{
				if (ji.T())
				{
					return this.GetUseChunkedEncoding() + "";
				} 
				else {
					SetUseChunkedEncoding(ji.C());
					return "";
				}
			}

			// This name is accepted and ignored, so it never reaches the base class.
			if (ji.b("IgnoreInvalidChunkHeaders"))
			{
				// ignored
			}
			else if (ji.b("AllowHTTPCompression"))
			{
				if (ji.T())
				{
					return this.GetAllowHttpCompression() + "";
				} 
				else {
					SetAllowHttpCompression(ji.C());
					return "";
				}
			}
			else if (ji.b("UserAgent"))
			{
				if (ji.T())
				{
					return GetUserAgent();
				} 
				else {
					SetUserAgent(ji.e());
					return "";
				}
			}
			else if (ji.b("Authorization"))
			{
				if (ji.T())
				{
					return GetAuthorization();
				} 
				else {
					SetAuthorization(ji.e());
					return "";
				}
			}

			else if (ji.b("TransferredDataLimit") || ji.b("MaxTransferredData")) {
				// TransferredDataLimit and MaxTransferredData are two names for the same field;
				// unlike SetTransferredDataLimit, a negative value is stored here as given.
				if (ji.T()) {
					return "" + transferredDataLimit;
				}
				else {
					transferredDataLimit = ji.g();
					return "";
				}
			}

			else if (ji.b("TransferredData") && ji.T())
			{
				return StringUtil.Gs(GetTransferredData());
			}

			else if (ji.b("TransferredHeaders") && ji.T())
			{
				return GetTransferredHeaders();
			}

			else if (ji.b("StatusLine") && ji.T())
			{
				return GetStatusLine();
			}

			else if (ji.b("TransferredRequest"))
			{
				// Setting "On" starts a new capture; any other value turns capture off.
				if (ji.T())
				{
					return GetTransferredRequest() + ""; // done to force non null
				} 
				else {
					EnableRequestCapture(StringUtil.VV(ji.b(), "On"));
					return "";
				}
			}

			else if (ji.b("SentHeaders") && ji.T())
			{ // retrieve the entire sent header portion
				// The sent head is returned with the values of the names in secureHeaderFields
				// masked.
				return (SentRequestBytes == null) ? "" : MaskHeaders(StringUtil.Gs(SentRequestBytes), secureHeaderFields);
			}

			else if (ji.b("SecureHeaderFields"))
			{
				if (ji.T())
				{
					return secureHeaderFields;
				} 
				else {
					secureHeaderFields = ji.b();
					return "";
				}
			}
			
			else if (ji.b("ReturnedContentType") && ji.T())
			{
				return GetReceivedContentType();
			}

			else if (ji.b("KeepAlive"))
			{
				if (ji.T())
				{
					return this.CloseStreams() + "";
				} 
				else {
					SetKeepAlive(ji.C());
					return "";
				}
			}

			else if (ji.b("ProxyAuthScheme"))
			{
				if (ji.T())
				{
					return proxySettings.I() + "";
				} 
				else {
					proxySettings.Q(ji.M());
					return "";
				}
			}

			else if (ji.b("ProxyAuthorization"))
			{
				if (ji.T())
				{
					return proxySettings.Q();
				} 
				else {
					proxySettings.L(ji.e());
					return "";
				}
			}

			else if (ji.b("ProxyPassword"))
			{
				if (ji.T())
				{
					return proxySettings.C();
				} 
				else {
					proxySettings.s(ji.e());
					return "";
				}
			}

			else if (ji.b("ProxyUser"))
			{
				if (ji.T())
				{
					return proxySettings.j();
				} 
				else {
					proxySettings.o(ji.e());
					return "";
				}
			}

			else if (ji.b("ProxyServer"))
			{
				if (ji.T())
				{
					return proxySettings.T();
				} 
				else {
					proxySettings.V(ji.e());
					return "";
				}
			}

			else if (ji.b("ProxyPort"))
			{
				if (ji.T())
				{
					return proxySettings.b() + "";
				} 
				else {
					proxySettings.F(ji.M());
					return "";
				}
			}

			else if (ji.b("ProxySSL") && aan) {
				// ProxySSL is handled only when aan is true; otherwise the name goes to the base
				// class.
				if (ji.T()) {
					return proxySettings.h() + "";
				} else {
					proxySettings.W(ji.M());
					return "";
				}
			}

			else if (ji.b("IfModifiedSince"))
			{
				if (ji.T())
				{
					return GetIfModifiedSince();
				} 
				else {
					SetIfModifiedSince(ji.b());
					return "";
				}
			}
			else if (ji.b("LocalFile"))
			{
				if (ji.T())
				{
					return base.GetTargetPath();
				} 
				else {
					SetTargetPath(ji.b());
					return "";
				}
			}

			else if (ji.b("MaxHTTPCookies"))
			{
				if (ji.T())
				{
					return maxCookies + "";
				} 
				else {
					maxCookies = ji.M();
					return "";
				}
			}

			else if (ji.b("MaxHeaders"))
			{
				if (ji.T())
				{
					return maxHeaders + "";
				} 
				else {
					maxHeaders = ji.M();
					return "";
				}
			}

			else if (ji.b("AcceptEncoding"))
			{
				if (ji.T())
				{
					return (acceptEncoding == null) ? "" : acceptEncoding;
				} 
				else {
					acceptEncoding = ji.e();
					return "";
				}
			}

			else if (ji.b("EncodeURL"))
			{
				if (ji.T())
				{
					return encodeUrl + "";
				} 
				else {
					encodeUrl = ji.C();
					return "";
				}
			}

			else if (ji.b("EncodeQueryString"))
			{
				if (ji.T())
				{
					return encodeQueryString + "";
				} 
				else {
					encodeQueryString = ji.C();
					return "";
				}
			}

			else if (ji.b("EncodeRedirectLocation"))
			{
				if (ji.T())
				{
					return encodeRedirectLocation + "";
				}
				else {
					encodeRedirectLocation = ji.C();
					return "";
				}
			}

			else if (ji.b("GetOn302Redirect"))
			{
				if (ji.T())
				{
					return getOn302Redirect + "";
				} 
				else {
					getOn302Redirect = ji.C();
					return "";
				}
			}

			else if (ji.b("AbsoluteURI"))
			{
				if (ji.T())
				{
					return absoluteUri + "";
				} 
				else {
					absoluteUri = ji.C();
					return "";
				}
			}
			
			else if (ji.b("AuthenticateAfterHeader"))
			{
				if (ji.T())
				{
					return authenticateAfterHeader + "";
				} 
				else {
					authenticateAfterHeader = ji.C();
					return "";
				}
			}
			
			else if (ji.b("FireProxyTransfer"))
			{
				if (ji.T())
				{
					return fireProxyTransfer + "";
				} 
				else {
					fireProxyTransfer = ji.C();
					return "";
				}
			}

			else if (ji.b("Append"))
			{
				if (ji.T())
				{
					return append + "";
				} 
				else {
					append = ji.C();
					return "";
				}
			}

			else if (ji.b("PostDataAfterNegotiate"))
			{
				if (ji.T())
				{
					return postDataAfterNegotiate + "";
				} 
				else {
					postDataAfterNegotiate = ji.C();
					return "";
				}
			}

			else if (ji.b("DontClearCookiesOnUrlChange"))
			{
				if (ji.T())
				{
					return keepCookiesOnUrlChange + "";
				} 
				else {
					keepCookiesOnUrlChange = ji.C();
					return "";
				}
			}
			
			else if (ji.b("FollowRedirects"))
			{
				if (ji.T())
				{
					return GetFollowRedirects() + "";
				} 
				else {
					SetFollowRedirects(ji.M());
					return "";
				}
			}
			
			else if (ji.b("MaxRedirectAttempts"))
			{
				if (ji.T())
				{
					return maxRedirectAttempts + "";
				} 
				else {
					maxRedirectAttempts = ji.M();
					return "";
				}
			}
			
			else if (ji.b("HttpCookies"))
			{
				if (ji.T())
				{
					return (this.httpCookies == null) ? "" : this.httpCookies;
				} 
				else {
					this.httpCookies = ji.e();
					return "";
				}
			}
			
			else if (ji.b("BytesTransferred") && ji.T())
			{
				return bytesTransferred + "";
			}
			
			else if (ji.b("ChunkSize"))
			{
				if (ji.T())
				{
					return chunkSize + "";
				} 
				else {
					chunkSize = ji.M();
					return "";
				}
			}
			
			else if (ji.b("AllowIdenticalRedirectURL"))
			{
				if (ji.T())
				{
					return allowIdenticalRedirect + "";
				} 
				else {
					allowIdenticalRedirect = ji.C();
					return "";
				}
			}

			else if (ji.b("ProxyAuthenticateAfterHeader"))
			{
				if (ji.T())
				{
					return proxyAuthenticateAfterHeader + "";
				} 
				else {
					proxyAuthenticateAfterHeader = ji.C();
					return "";
				}
			}

			else if (ji.b("SpnegoSecurityData") && ji.T())
			{
				return GetSpnegoSecurityData();
			}

			else if (ji.b("OtherHeaders"))
			{
				if (ji.T())
				{
					return this.GetOtherHeaders() + "";
				}
				else {
					SetOtherHeaders(ji.e());
					return "";
				}
			}
			else if (ji.b("KerberosToken") && !ji.T())
			{
				// A Kerberos token is sent as a raw "Negotiate" Authorization value under scheme
				// 2, so no handshake is built for it.
				SetAuthScheme(2);
				SetAuthorization("Negotiate " + ji.b());
			}
			else
			{
				return base.ProcessConfiguration(ji);
			}
			return "";
		}		

		/// <summary>
		/// Each Fire and On method below forwards to the NI owner when the constructor received one
		/// and does nothing otherwise.
		/// </summary>
		public override void FireError(int errCode, string errMsg) 
		{
			if (events != null) events.Z(errCode, errMsg);
		}
		
		public override void FireConnectionInfo(string remoteHost, int remotePort, string remoteIP, string abbrev) {
			if (events != null) events.K(remoteHost, remotePort, remoteIP);
		}
		
		public override void FireNotice(int ID, string remoteHost) {
			if (events != null) events.it(ID, remoteHost);
		}

		public override void OnCodeReceived(int ID) 
		{
			if (events != null) events.vD(ID); 
		}

		/// <summary>
		/// The length passed to the event comes from channels[dirVar].b for the running count.
		/// </summary>
		public override void OnBlockData(int dirVar, long cntVar, byte[] txVar) {
			FireTransferData(dirVar, cntVar, channels[dirVar].b(cntVar), txVar);
		}

		public virtual void FireTransferData(int dirVar, long cntVar, int lenVar, byte[] txVar) {
			if (events != null) events.K(dirVar, cntVar, lenVar, txVar);
		}

		/// <summary>
		/// With capture on, every received block is also copied into RequestCapture before the base
		/// handling.
		/// </summary>
		public override void OnBlockReceived(int dirVar, byte[] txVar) {
			if (RequestCapture != null) {
				RequestCapture.f(txVar, 0, txVar.Length);
			}
			base.OnBlockReceived(dirVar, txVar);
		}

		public override void OnProgress(int ID) 
		{
			if (events != null) events.vH(ID); 
		}
 
		public override void OnMessage(int ID, string fb) {
			if (events != null) events.ii(ID, fb);
		}

		/// <summary>
		/// An empty name marks a continuation line, whose value is handed to the header returned by
		/// requestHeaders.Q(). Example with maxHeaders 2: a third header is refused and sets
		/// headerDropped, so its continuation lines are refused as well. The event fires either
		/// way.
		/// </summary>
		public void AddHeader(string rH, string sc) {
			if (rH.Length == 0 && (maxHeaders == -1 || (requestHeaders.I() <= maxHeaders && !headerDropped))) {
				((CT) requestHeaders.Q()).U(sc);
			} else if (maxHeaders == -1 || requestHeaders.I() < maxHeaders) {
				requestHeaders.U(new CT(rH, sc));
				headerDropped = false;
			} else {
				headerDropped = true;
			}
			FireHeaderReceived(rH, sc);
		}

		public virtual void FireHeaderReceived(string rH, string sC) {
			if (events != null && vo == null) events.iG(rH, sC);
		}

		public virtual void FireStatus(string Version, int nStatusCode, string StatusDescription) {
			if (events != null) events.x(Version, nStatusCode, StatusDescription);
		}

		/// <summary>
		/// An equal cookie is replaced in place even at the limit, while a new one is added only
		/// under maxCookies. FireCookie runs even for a refused cookie.
		/// </summary>
		public void AddCookie(CO ye) {
			int num = IndexOfCookie(ye);
			if (num != -1) {
				cookies.C(ye, num);
			} else if (maxCookies == -1 || cookies.I() < maxCookies) {
				cookies.U(ye);
			}
			FireCookie(ye.U(), ye.j(), ye.N(), ye.F(), ye.d(), ye.o());
		}

		public virtual void FireCookie(string value, string domain, string expire, string path, string version, bool secure) {
			if (events != null && vo == null) {
				events.G(value, domain, expire, path, version, secure);
			}
		}

		public virtual void FireSslServerAuthentication(string name, bool[] result) {
			if (events != null) {
				events.iv(name, result);
			}
		}

		/// <summary>
		/// Set once the reflection lookup in AttachCertificateValidation has run, so later requests
		/// reuse certCallbackProperty.
		/// </summary>
		private static bool certCallbackChecked = false;
        
    }
    
}
