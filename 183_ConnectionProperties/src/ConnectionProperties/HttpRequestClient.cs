namespace ConnectionProperties {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Net;
	using System.Net.Security;
	using System.Reflection;
	using System.Security.Cryptography.X509Certificates;
	using System.Text;

	/// <summary>
	/// Holds all request and response state for one client instance; only one action runs at a
	/// time, guarded by currentAction, so fields such as statusLine, headers and transferredData
	/// describe the latest attempt of the latest action.
	/// </summary>
	internal class HttpRequestClient : HttpClientBase {

		/// <summary>
		/// Action code of the running request, 0 when idle. performActionCore maps 1 to GET, 2 to
		/// POST, 3 to HEAD, 5 to PUT and 6 to DELETE, while 4 sends nothing and only calls
		/// reinitialize; a nonzero value makes a new action fail with error 143.
		/// </summary>
		private int currentAction = 0;
		/// <summary>
		/// Receive phase: 0 waits for a status line, 1 reads header lines, 2 reads the body, 3
		/// means the reply is complete, and 4, set by handleTunnelEvent, ends the waits in
		/// sendHttp2 and sendHttp3.
		/// </summary>
		protected internal int responseState = 0;
		/// <summary>
		/// Body framing found in the headers: 0 none known, 1 Content-Length, 2 chunked and
		/// expecting a size line, 3 inside chunk data, 4 reading trailers after the zero chunk, 5
		/// reading the two bytes that end a chunk.
		/// </summary>
		private int transferEncoding = 0;
		/// <summary>
		/// Where body bytes go: 1 keeps them in transferredData and passes them to data events, 2
		/// hands them to N and passes empty bytes to data events; a write failure in mode 2 drops
		/// it to 0, after which bytes are only counted.
		/// </summary>
		protected internal int dataMode = 0;
		/// <summary>
		/// Bytes still expected in the current Content-Length body or chunk; while transferEncoding
		/// is 5 it counts down from 2 for the chunk's closing CRLF.
		/// </summary>
		private long remainingBytes = 0L;
		/// <summary>
		/// Body bytes as they arrived, before decompression; getBytesTransferred and the
		/// BytesTransferred setting report this value.
		/// </summary>
		private long bytesReceived = 0L;
		/// <summary>
		/// Body bytes after decompression, plus every count reported through raiseBytesReceived;
		/// GetPullAgreementRef returns it.
		/// </summary>
		private long userBytesReceived = 0L;
		/// <summary>
		/// Whether the connection is kept after a reply; setKeepAlive refuses changes while
		/// connected, and performActionCore still closes when the reply carries Connection: close.
		/// </summary>
		private bool keepAlive = false;
		/// <summary>
		/// Set once a challenge has been parsed, or when authScheme is NTLM (4) or Negotiate (5);
		/// while true, HTTP/1.1 requests omit Connection: close so a handshake can continue on the
		/// same connection.
		/// </summary>
		private bool connectionOriented = false;
		/// <summary>
		/// When false, no Accept-Encoding header is sent, Content-Encoding replies are not decoded,
		/// and the platform client is not asked to decompress.
		/// </summary>
		private bool allowCompression = true;
		/// <summary>
		/// Sends the request body with Transfer-Encoding: chunked instead of a Content-Length;
		/// sendBodyStream frames each read and sendHttp1 writes the zero chunk at the end.
		/// </summary>
		private bool useChunkedEncoding = false;
		private bool useIdns = false;
		private bool preserveConnection = false;
		private bool alwaysFireStartTransfer = false;
		private bool fireTransferForProxyAuthErrors = false;
		/// <summary>
		/// When false, computeAuthorization and computeProxyAuthorization return at once, leaving
		/// authorization and the proxy header as the caller set them.
		/// </summary>
		private bool calculateAuthorization = true;
		private string url = "";
		private string urlScheme = "";
		private string urlServer = "";
		private string urlPath = "";
		/// <summary>
		/// Helper that parseUrl hands to StringUtil.A; GetPullRefToMessageId recreates it and
		/// dispose releases it.
		/// </summary>
		private AsnReader urlFormatter = null;
		private bool encodeUrl = false;
		private bool encodeQueryString = true;
		private bool encodeRedirectLocation = false;
		private bool getOn302Redirect = false;
		/// <summary>
		/// 0 never follows redirects, 1 follows any Location, 2 follows only when handleRedirect
		/// finds the new scheme matches the current one; with 0 processHeader does not even record
		/// the Location header.
		/// </summary>
		private int followRedirects = 0;
		private string redirectLocation = "";
		private string user = "";
		private string password = "";
		private string authorization = "";
		private string accept = "";
		/// <summary>
		/// Sent as Accept-Encoding only while allowCompression is true; an empty value also
		/// suppresses the header.
		/// </summary>
		private string acceptEncoding = "gzip, deflate";
		private string fromHeader = "";
		private string ifModifiedSince = "";
		private string referer = "";
		private string pragma = "";
		/// <summary>
		/// Raw header text appended after the generated headers, passed through HttpClientBase.D
		/// when set; if it begins with a host: line the generated Host header is skipped.
		/// </summary>
		private string otherHeaders = "";
		protected internal string statusLine = "";
		/// <summary>
		/// Requested protocol version; only 1.0, 1.1, 2.0 and 3.0 pass validateHttpVersion, and
		/// sendHttp chooses the send path from it.
		/// </summary>
		private string httpVersion = "1.1";
		private string userAgent = "IPWorks HTTP Component - www.httpcomponent.example";
		/// <summary>
		/// Version written in the HTTP/1.x request line; sendHttp copies httpVersion into it for
		/// each request, sendHttp2 lowers it to 1.1 when falling back, and receiveData passes bytes
		/// to http2 only while both this and httpVersion are 2.0.
		/// </summary>
		private string negotiatedHttpVersion = "";
		private bool usePlatformHttpClient = false;
		/// <summary>
		/// Set by CancelRequest and checked by checkInterrupt between platform-client reads and
		/// writes; sendHttp1 clears it before each platform send.
		/// </summary>
		private bool interruptRequested = false;
		/// <summary>
		/// True while a 401 or 407 reply is read and fireTransferForProxyAuthErrors is false, so
		/// challenge bodies raise no data events.
		/// </summary>
		private bool suppressDataEvents = false;
		/// <summary>
		/// When true, getLocalFileOffset asks a FilePath for the local file named by base.V for a
		/// starting offset; when false the offset is 0.
		/// </summary>
		private bool append = false;
		/// <summary>
		/// Authentication retries in the current action; digest retries only while it is 0, and
		/// performAction resets it when the action ends.
		/// </summary>
		private int authRetryCount = 0;
		private string serverAuthenticate = "";
		private string proxyAuthenticate = "";
		private string ntlmScheme = "NTLM";
		/// <summary>
		/// Token that followed the scheme name in the latest NTLM or Negotiate challenge;
		/// computeAuthorization clears it when not connected, and applyUrl clears it when host or
		/// port change.
		/// </summary>
		private string ntlmChallenge = "";
		/// <summary>
		/// Lets NTLM and Negotiate headers be built before any challenge arrives; the
		/// AuthenticateAfterHeader setting is stored as its inverse.
		/// </summary>
		private bool preAuthenticate = false;
		/// <summary>
		/// When true, shouldSendBody holds back the request body until the digest, NTLM or
		/// Negotiate exchange reaches its final step, and Content-Length: 0 is sent meanwhile.
		/// </summary>
		private bool postDataAfterNegotiate = true;
		/// <summary>
		/// When true, removeExpiredCookies does nothing, so host or port changes keep every cookie.
		/// </summary>
		private bool keepCookiesOnUrlChange = false;
		private bool proxyPreAuthenticate = false;
		/// <summary>
		/// Allows an existing digest session to be reused: applyUrl keeps it when the server is
		/// unchanged, computeAuthorization builds a digest header without a fresh challenge, and
		/// shouldSendBody sends the body at once when an Authorization exists.
		/// </summary>
		private bool reuseDigest = false;
		private DigestAuthenticator digest = new DigestAuthenticator();
		private DigestAuthenticator proxyDigest = new DigestAuthenticator();
		private Http2Session http2 = null;
		private Http3Connection http3 = null;
		/// <summary>
		/// Port of the current URL; defaultPort is what applyUrl falls back to, set to 80 or 443
		/// from the URL prefix.
		/// </summary>
		private int port = 80;
		private int defaultPort = 80;
		protected internal string defaultScheme = "http";
		/// <summary>
		/// Request body bytes, sent before any upload stream or attached file; a 303, or a 302 with
		/// getOn302Redirect, replaces it with an empty array.
		/// </summary>
		private byte[] postData = ConfigurableBase.EmptyBytes;
		private string range = "";
		private string contentType = "";
		private string returnedContentType = "";
		private string lastProxyScheme = "";
		/// <summary>
		/// When non-empty, replaces the method name sent on the wire after prepareConnection;
		/// checkStatus clears it on a 303, or a 302 with getOn302Redirect, unless it is GET.
		/// </summary>
		private string requestMethodOverride = "";
		/// <summary>
		/// Method passed to the last buildRequestMessage call, used for the digest calculations in
		/// computeAuthorization and computeProxyAuthorization.
		/// </summary>
		private string requestMethod = "";
		/// <summary>
		/// Caps how many body bytes transferredData keeps; 0 means no cap. Example: with 5000 and
		/// 4096 bytes already stored, a 4096-byte read stores only 904.
		/// </summary>
		private long transferredDataLimit = 0L;
		/// <summary>
		/// Encoded request headers of the last request; the SentHeaders setting returns them with
		/// secureHeaderFields masked.
		/// </summary>
		protected internal byte[] sentHeaders = null;
		/// <summary>
		/// Capture buffer for request body bytes and for bytes reported to raiseBytesReceived; null
		/// disables capture.
		/// </summary>
		protected internal ByteBuffer transferredRequest = null;
		/// <summary>
		/// Cookies taken from Set-Cookie replies and sent back in one Cookie header; addCookie
		/// replaces an equal cookie in place.
		/// </summary>
		private ObjectList cookies = new ObjectList();
		/// <summary>
		/// One-shot Cookie value set by the HttpCookies setting; when non-empty it replaces the
		/// cookie list in the next request, and buildRequestMessage clears it after writing it.
		/// </summary>
		private string cookieHeader = "";
		/// <summary>
		/// Raw response header lines, each followed by CRLF, returned by getTransferredHeaderText.
		/// </summary>
		private ByteBuffer transferredHeaders = new ByteBuffer();
		private ByteBuffer transferredData = new ByteBuffer();
		/// <summary>
		/// The two bytes read after each chunk's data, compared against CRLF by updateExpectedData.
		/// </summary>
		private byte[] chunkTerminator = new byte[2];
		protected internal ConnectionSettings proxy = new ConnectionSettings();
		private bool fallBackToHttpProxy = false;
		private EventSink eventSink = null;
		/// <summary>
		/// -1 means no limit; otherwise addCookie drops new cookies once the list holds this many.
		/// </summary>
		private int maxCookies = -1;
		/// <summary>
		/// -1 means no limit; otherwise addHeader stops adding headers once the list holds this
		/// many.
		/// </summary>
		private int maxHeaders = -1;
		protected internal ObjectList headers = new ObjectList();
		private GzipCodec compression = new GzipCodec();
		/// <summary>
		/// When true, the full URL goes in the request line and in :path, and no Host header is
		/// generated.
		/// </summary>
		private bool absoluteUri = false;
		/// <summary>
		/// Redirect budget; performActionCore counts a copy down on each followed redirect, and
		/// handleRedirect raises error 310 once no attempts remain.
		/// </summary>
		private int maxRedirectAttempts = 20;
		/// <summary>
		/// Buffer size for chunked uploads in sendBodyStream; the ChunkSize setting also passes it
		/// to http2.
		/// </summary>
		private int chunkSize = 16384;
		/// <summary>
		/// Scheme names compared with urlScheme through StringUtil.DP and used as upper-case URL
		/// prefixes in applyUrl.
		/// </summary>
		protected internal string httpScheme = "HTTP";
		protected internal string httpsScheme = "HTTPS";
		/// <summary>
		/// When false, a redirect to the URL already in use disconnects and throws error 151.
		/// </summary>
		private bool allowIdenticalRedirectUrl = false;
		/// <summary>
		/// Set by computeAuthorization from NtlmAuthenticator.s on the raw Negotiate token; when
		/// true, shouldSendBody lets the body go with that token.
		/// </summary>
		private bool negotiateFinal = false;
		/// <summary>
		/// Comma-separated header names whose values redactHeaders replaces with asterisks when
		/// SentHeaders is read.
		/// </summary>
		private string secureHeaderFields = "";

		/// <summary>
		/// Lets a Negotiate client accept an NTLM challenge and compute an NTLM header instead.
		/// </summary>
		private bool allowNtlmFallback = false;
		/// <summary>
		/// When false, sendHttp2 throws 161 instead of falling back to HTTP/1.1, and the
		/// retryErrorCodes handling in performActionCore is skipped.
		/// </summary>
		private bool allowHttpFallback = true;
		/// <summary>
		/// Lets sendHttp2 use HTTP/2 without an ALPN result, provided Gc() is false.
		/// </summary>
		private bool http2PriorKnowledge = false;
		/// <summary>
		/// Routes Negotiate through the kerberos object in computeAuthorization even when
		/// kerberos.U() is empty; the KerberosIncludePAC setting turns it on.
		/// </summary>
		private bool useInternalKerberos = false;

		/// <summary>
		/// Kerberos helper, replaced on each GetPullRefToMessageId and released by dispose.
		/// </summary>
		private KerberosAuthenticator kerberos = null;
		/// <summary>
		/// Status codes that trigger the NTLM retry in performActionCore; matched with
		/// String.Contains, so "401,503" matches a 401 reply.
		/// </summary>
		private string retryErrorCodes = "";
		/// <summary>
		/// Log threshold: logInfo and logMessage use level 1, logResponse level 2 and logRequest
		/// level 3, and log drops anything above this value; 3 or more also logs headers and
		/// bodies.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// Size of the last decoded body block, recorded only when base.tD is true.
		/// </summary>
		private int lastChunkSize = 0;
		/// <summary>
		/// Allows prepareConnection to ask ConnectionSettings.GetCredentialsFor for a per-URL
		/// proxy.
		/// </summary>
		private bool useProxyAutoConfigUrl = true;
		/// <summary>
		/// Caches the reflection lookup of ServerCertificateValidationCallback so it runs once per
		/// instance; the property stays null when the runtime lacks it.
		/// </summary>
		private bool certificateHookChecked = false;
		private PropertyInfo certificateCallbackProperty = null;

		public HttpRequestClient(object ah, object ao): base(ah, ao) {
			// ah becomes the event sink only when it is an EventSink; otherwise every raise method
			// finds eventSink null and drops its event, and GetPullRefToMessageId then sets every
			// default.
			bool aq = !(ah is EventSink);
			if (!aq) {
				this.eventSink = (EventSink) ah;
			}
			this.GetPullRefToMessageId();
		}

		// Functions shared between http classes for Initialize and Reset
		public void GetPullRefToMessageId() {
			// Restores settings and state to defaults. alwaysFireStartTransfer, allowHttpFallback,
			// allowNtlmFallback, http2PriorKnowledge, useInternalKerberos, retryErrorCodes,
			// fallBackToHttpProxy, calculateAuthorization and useProxyAutoConfigUrl are not
			// touched, so they keep their values across a reset.
			this.currentAction = 0;
			this.responseState = 0;
			this.transferEncoding = 0;
			this.dataMode = 0;
			this.remainingBytes = 0L;
			this.bytesReceived = 0L;
			this.userBytesReceived = 0L;
			this.keepAlive = false;
			this.connectionOriented = false;
			this.allowCompression = true;
			this.useChunkedEncoding = false;
			this.useIdns = false;
			this.preserveConnection = false;
			this.fireTransferForProxyAuthErrors = false;
			this.url = "";
			this.urlScheme = "";
			this.urlServer = "";
			this.urlPath = "";
			this.urlFormatter = null;
			this.encodeUrl = false;
			this.encodeQueryString = true;
			this.encodeRedirectLocation = false;
			this.getOn302Redirect = false;
			this.followRedirects = 0;
			this.redirectLocation = "";
			this.user = "";
			this.password = "";
			this.authorization = "";
			this.accept = "";
			this.acceptEncoding = "gzip, deflate";
			this.fromHeader = "";
			this.ifModifiedSince = "";
			this.referer = "";
			this.pragma = "";
			this.otherHeaders = "";
			this.statusLine = "";
			this.httpVersion = "1.1";
			this.userAgent = "IPWorks HTTP Component - www.httpcomponent.example";
			this.usePlatformHttpClient = false;
			this.interruptRequested = false;
			this.suppressDataEvents = false;
			this.append = false;
			this.authRetryCount = 0;
			this.serverAuthenticate = "";
			this.proxyAuthenticate = "";
			this.ntlmScheme = "NTLM";
			this.ntlmChallenge = "";
			this.preAuthenticate = false;
			this.postDataAfterNegotiate = true;
			this.keepCookiesOnUrlChange = false;
			this.proxyPreAuthenticate = false;
			this.reuseDigest = false;
			// Fresh digest objects drop any nonce kept from the previous server.
			this.digest = new DigestAuthenticator();
			this.proxyDigest = new DigestAuthenticator();
			this.port = 80;
			this.defaultPort = 80;
			this.defaultScheme = "http";
			this.postData = ConfigurableBase.EmptyBytes;
			this.range = "";
			this.contentType = "";
			this.returnedContentType = "";
			this.lastProxyScheme = "";
			this.requestMethodOverride = "";
			this.requestMethod = "";
			this.transferredDataLimit = 0L;
			this.sentHeaders = null;
			this.transferredRequest = null;
			this.cookies = new ObjectList();
			this.cookieHeader = "";
			this.transferredHeaders = new ByteBuffer();
			this.transferredData = new ByteBuffer();
			this.proxy = new ConnectionSettings();
			this.maxCookies = -1;
			this.maxHeaders = -1;
			this.headers = new ObjectList();
			this.compression.U();
			this.absoluteUri = false;
			this.maxRedirectAttempts = 20;
			this.chunkSize = 16384;
			this.wK(16384);
			this.httpScheme = "HTTP";
			this.httpsScheme = "HTTPS";
			this.allowIdenticalRedirectUrl = false;
			this.negotiateFinal = false;
			this.secureHeaderFields = "";

			// The URL helper must exist before any setUrl call, since parseUrl passes it to
			// StringUtil.A.
			this.urlFormatter = new AsnReader(null, SyncRoot);
			this.urlFormatter.j(3);
			this.urlFormatter.Q('&', true);

			// http2 is created once and kept across resets; it must exist before
			// resetRequestState, which calls http2.Z() when preserveConnection is false.
			if (this.http2 == null) {
				this.http2 = new Http2Session(this);
			}

			this.eh(false);
			this.etb = 80;
			// preAuthenticate was set to false above, so resetRequestState clears user and
			// password here; the new kerberos object is only created afterwards.
			this.resetRequestState();
			this.kerberos = new KerberosAuthenticator(this.eventSink, SyncRoot, this);
			this.logLevel = 1;
			this.lastChunkSize = 0;
		}

		// Initialize our control before we use it
		public override void reset() => this.GetPullRefToMessageId();

		/// <summary>
		/// Calls http2.ta() when http2.i() is true, then flushes http3 for version 3.0 or runs the
		/// base processing otherwise; with 3.0 http3 must exist, which setHttpVersion ensures.
		/// </summary>
		public override void processPending() {
			if (this.http2.i()) {
				this.http2.ta();
			}

			if (this.httpVersion.Equals("3.0")) {
				this.http3.Flush();
			}
			else {
				base.processPending();
			}
		}

		public override void dispose(bool ah) {
			// Releases the URL helper, Kerberos helper and protocol sessions before the base
			// disposes the connection; the null checks cover objects never created, such as http3
			// when 3.0 was never selected.
			if (this.urlFormatter != null) {
				this.urlFormatter.Dispose();
			}

			if (this.kerberos != null) {
				this.kerberos.H();
				this.kerberos.Dispose();
			}

			if (this.http2 != null) {
				this.http2.D();
			}

			if (this.http3 != null) {
				this.http3.Dispose();
			}
			base.dispose(ah);
		}

		public override void setKeepAlive(bool ah) {
			// Throws 143 while connected; otherwise the flag applies from the next request on.
			bool ao = !this.isConnected();
			if (!ao) {
				throw new PgpException(143, "KeepAlive cannot be set while connected.");
			}

			this.keepAlive = ah;
		}

		public override bool getKeepAlive() {
			bool ah = this.keepAlive;
			return ah;
		}

		public virtual void setRange(string ah) {
			// null becomes empty; a non-empty value is sent as Range: bytes=<value> for HTTP/1.1
			// and 2.0, and checkStatus then demands a 206 reply.
			this.range = ah != null ? ah : "";
		}

		public virtual string getRange() {
			string ah = this.range;
			return ah;
		}

		public string getAuthorizationString() {
			string ah = this.authorization;
			return ah;
		}

		public void SetPullServiceType(string ah) {
			// Stores the Authorization value as given without changing authScheme, unlike
			// setAuthorizationHeader, so computeAuthorization still overwrites it under schemes 0,
			// 1, 4 and 5.
			this.authorization = ah;
		}

		public void setPreAuthenticate(bool ah) {
			this.preAuthenticate = ah;
		}

		public void setAppend(bool ah) {
			this.append = ah;
		}

		public long GetPullAgreementRef() {
			long ah = this.userBytesReceived;
			return ah;
		}

		public virtual void SetTokenType(string ah) {
			// Sets the URL, then runs action 6, which performActionCore sends as DELETE.
			this.setUrl(ah);
			this.performAction(6);
		}

		public virtual void SetAction(string ah) {
			// Sets the URL, then runs action 1, which performActionCore sends as GET.
			this.setUrl(ah);
			this.performAction(1);
		}

		public virtual void SetAccessToken(string ah) {
			// Sets the URL, then runs action 3, which performActionCore sends as HEAD.
			this.setUrl(ah);
			this.performAction(3);
		}

		public override void CancelRequest() {
			// called at the end of the interrupt call
			this.interruptRequested = true;
			base.CancelRequest();
		}


		public virtual void SetSubprotocol(string ah) {
			// Sets the URL, then runs action 2, which performActionCore sends as POST with a body.
			this.setUrl(ah);
			this.performAction(2);
		}

		public virtual void delete(string ah) {
			// Sets the URL, then runs action 5, which performActionCore sends as PUT with a body.
			this.setUrl(ah);
			this.performAction(5);
		}

		public virtual void put() {
			// Runs action 4 on the current URL; performActionCore sends nothing for it and only
			// calls reinitialize.
			this.performAction(4);
		}

		public int indexOfCookie(Cookie ah) {
			// Linear search with Cookie.Equals against each stored cookie; returns -1 when none
			// matches.
			int ao = 0;
			while (ao < this.cookies.Count) {
				if (ah.Equals(this.cookies[ao])) {
					return ao;
				}

				ao++;
			}
			return -1;
		}

		// REMOVE ALL EXPIRED COOKIES
		public void removeExpiredCookies() {
			// Returns early when keepCookiesOnUrlChange is set or the list is empty; otherwise
			// keeps only cookies for which c() returns false, building a new list so indices do
			// not shift during the scan.
			if (this.keepCookiesOnUrlChange || this.cookies.Count == 0) {
				return;
			}

			ObjectList ah = new ObjectList();

			int ao = 0;
			while (ao < this.cookies.Count) {
				Cookie aq = (Cookie) this.cookies[ao];
				if (!aq.c()) {
					ah.Add(aq);
				}
				ao++;
			}
			this.cookies = ah;
		}

		// Sets the upload stream and clears the attached file
		public virtual void setUploadStream(BodyStream ah) {
			// A non-null stream clears base.I, the attached-file path, so only one body source is
			// kept; null leaves base.I as it was.
			this.K(ah);
			if (ah != null) {
				base.I = "";
			}
		}

		public virtual void setDownloadStream(BodyStream ah) {
			// A non-null stream clears base.V, the local file path that getLocalFileOffset reads.
			this.g(ah);
			if (ah != null) {
				base.V = "";
			}
		}

		//*****************************************************************************
		// Internal Utility Functions
		//

		private void configureFirewallForScheme(string ah) {
			// Configures base.o for the proxy that the system proxy settings give for scheme ah.
			// Clearing the scheme after one had been set first calls reinitialize, which also
			// resets request state.
			if (this.lastProxyScheme.Length != 0 && ah.Length == 0) {
				this.reinitialize();
			}

			this.lastProxyScheme = ah;

			// base.o is created on first use and then reused.
			if (base.o == null) {
				base.o = new ProxyState();
			}

			string ao = this.getProxyHostForScheme(ah);

			// force default scheme to http if proxy only has http address and https is the scheme
			if (this.fallBackToHttpProxy && StringUtil.qR(ao) && ah.Equals("https")) {
				ah = "http";
				ao = this.getProxyHostForScheme(ah);
			}

			base.o.D(ao);
			base.o.L(this.getProxyPortForScheme(ah));

			// On the Mono runtime, when BaseClient.DD() is true, a host and port that BaseClient.U
			// finds for this URL replace those from the proxy string, but only when both were
			// found.
			if (ConfigurableBase.IsMonoRuntime()) {
				if (BaseClient.DD()) {
					string aq = "";
					int at = -1;
					BaseClient.U(this.url, ref aq, ref at);
					if (aq.Length > 0 && at > -1) {
						base.o.D(aq);
						base.o.L(at);
					}
				}
			}

			// Mode passed to base.o.M: 0 when the host is empty or the port is 0, 7 for http, 1
			// for https, 3 for socks, and 0 for any other scheme; SetLogOptions retries with socks
			// when base.o.O() then returns 0.
			string az = base.o.N();
			int ba = base.o.y();
			if (az.Length == 0 || ba == 0) {
				base.o.M(0);
			}
			else if (ah.Equals("http")) {
				base.o.M(7);
			}
			else if (ah.Equals("https")) {
				base.o.M(1);
			}
			else if (ah.Equals("socks")) {
				base.o.M(3);
			}
			else {
				base.o.M(0);
			}
		}

		private string getProxyHostForScheme(string ah) {
			if (!ConnectionSettings.IsProxyEnabled(this.tq)) {
				return "";
			}

			HeaderParser ao = new HeaderParser(ConnectionSettings.GetProxyServer(this.tq), ";");
			while (ao.w()) {
				string aq = ao.c();

				int at = aq.IndexOf("=", StringComparison.Ordinal);
				if (at < 0) {
					at = aq.IndexOf("://", StringComparison.Ordinal); // allow using any existing scheme for hostname
					if (at >= 0) { // move pointer to start of host after scheme
						// Adding 2 leaves at on the last '/' of "://", so at + 1 is the first host
						// character, just as with '='.
						at += 2;
					}
				}

				int az = aq.LastIndexOf(":", StringComparison.Ordinal);
				// Example: "proxy:8080", with neither '=' nor "://", yields the text before the
				// last ':' for http or https.
				if (at < 0 && az > -1 && !ah.Equals("socks")) {
					return StringUtil.wt(aq, 0, az);
				}

				if (az > -1 && aq.StartsWith(ah + "=", StringComparison.Ordinal)) {
					return StringUtil.wt(aq, at + 1, az);
				}

				if (az > 0 && aq.StartsWith(ah + "://", StringComparison.Ordinal)) {
					return StringUtil.wt(aq, at + 1, az);
				}

			}
			return "";
		}

		private int getProxyPortForScheme(string ah) {
			if (!ConnectionSettings.IsProxyEnabled(this.tq)) {
				return 0;
			}

			HeaderParser ao = new HeaderParser(ConnectionSettings.GetProxyServer(this.tq), ";");
			int aq = 0;

			while (ao.w()) {
				string at = ao.c();

				int az = at.IndexOf("=", StringComparison.Ordinal);
				int ba = at.LastIndexOf(":", StringComparison.Ordinal);
				if (ba > -1 && az < 0 && !ah.Equals("socks")) {
					// Example: "https=secure:8443" for scheme https returns 8443.
					return int.Parse(StringUtil.DB(at, ba + 1).Trim());
				}

				if (ba > -1 && at.StartsWith(ah + "=", StringComparison.Ordinal)) {
					return int.Parse(StringUtil.DB(at, ba + 1).Trim());
				}

			}
			return aq;
		}

		/// <summary>
		/// Applies the system proxy for scheme ah and retries as socks when base.o.O() reports 0.
		/// For http and https the proxy host and port are copied into this.proxy and base.o's mode
		/// is reset to 0, so prepareConnection then routes through this.proxy instead of base.o.
		/// </summary>
		public void SetLogOptions(string ah) {
			// The URL must have been already specified
			this.configureFirewallForScheme(ah);

			if (base.o.O() == 0) { // if url scheme is not supported by any proxy, attempt to use socks

				this.configureFirewallForScheme("socks");

			}
			else if (ah.Equals("http") || ah.Equals("https")) {
				this.proxy.SetServer(base.o.N());
				this.proxy.SetPort(base.o.y());
				base.o.M(0);
			}
		}

		public int getLastChunkSize() {
			int ah = this.lastChunkSize;
			return ah;
		}


		/// <summary>
		/// Chooses the route before a new connection: checks the URL, resolves a proxy from an
		/// auto-config result, the system proxy or this.proxy, applies the bypass list, passes the
		/// target host and port to eI and wX, and logs one summary line. It runs only when not
		/// connected, so an open connection keeps its earlier routing.
		/// </summary>
		private void prepareConnection(string ah) {
			if (this.urlServer.Length == 0) {
				throw new PgpException(152, "No server specified in URL.");
			}

			// When GetLabel() matches the label string tested here, only the https scheme passes;
			// otherwise http and https both pass. Any other scheme throws 153.
			if (!(!StringUtil.DP(base.GetLabel(), "IPWorksSSL") && StringUtil.DP(this.urlScheme, this.httpScheme))) {
				if (!StringUtil.DP(this.urlScheme, this.httpsScheme)) {
					throw new PgpException(153, "Specified URLScheme (" + this.urlScheme + ") is invalid.");
				}
			}


			string ao = "Sending Request: " + ah + " (HTTP " + this.httpVersion + ") to " + this.getUrl();
			string aq = "";

			string at = "";
			// Auto-config lookup: lines collected in az are logged, and the first ';' entry of the
			// returned text sets base.o's host, port and mode. Example: "PROXY gate:8080" gives
			// host gate, port 8080 and mode 1, while "SOCKS" entries and entries with no known
			// prefix give mode 3.
			if ((this.proxy.UsesProxy() || base.o.E()) && this.useProxyAutoConfigUrl) {
				ByteBuffer2 az = new ByteBuffer2();
				at = ConnectionSettings.GetCredentialsFor(this.url, az);
				string[] ba = StringUtil.Dm(az.a(), "\r\n");
				for (int bb = 0; bb < ba.Length; bb++) {
					this.logResponse(ba[bb], "Info");
				}

				if (at.Length > 0) {
					string[] bd = StringUtil.Dm(at, ";");
					int be = bd[0].LastIndexOf(":", StringComparison.Ordinal);
					base.o.L(int.Parse(bd[0].Substring(be + 1)));
	   
					if (bd[0].StartsWith("https://", StringComparison.Ordinal)) {
						int bf = "https://".Length;
						base.o.D(bd[0].Substring(bf, be - bf));
						base.o.M(1);
					}
					else if (bd[0].StartsWith("PROXY ", StringComparison.Ordinal)) {
						int bf = "PROXY ".Length;
						base.o.D(bd[0].Substring(bf, be - bf));
						base.o.M(1);
					}
					else if (bd[0].StartsWith("SOCKS ", StringComparison.Ordinal)) {
						int bf = "SOCKS ".Length;
						base.o.D(bd[0].Substring(bf, be - bf));
						base.o.M(3);
					}
					else {
						base.o.D(bd[0].Substring(0, be));
						base.o.M(3);
					}
					base.o.x(true);
				}
			}

			// Without an auto-config result, the system proxy applies unless it lists this host,
			// port and scheme as bypassed; a bypassed host sets base.o's mode to 0 and clears any
			// proxy server copied earlier.
			if (at.Length == 0 && this.proxy.UsesProxy()) {
				if (!ConnectionSettings.IsProxyBypassed(this.urlServer, this.port, this.urlScheme)) {
					this.SetLogOptions(this.urlScheme);
				}
				else {
					if (base.o != null) {
						base.o.M(0);
					}

					if (this.proxy.GetServer().Length > 0) {
						this.proxy.SetServer("");
					}
				}
			}

			// bg is true for hosts on the GK() bypass list; !bg is passed to base.o.U and to
			// proxy.SetAllowFallback.
			bool bg = ConnectionSettings.MatchesBypassList(this.GK(), this.urlServer, this.port, this.urlScheme);
			if (base.o != null) {
				base.o.U(!bg);
			}

			if (this.proxy != null) {
				this.proxy.SetAllowFallback(!bg);
			}

			// A configured proxy whose proxy.U result is not 3 is passed to eI and wX in place of
			// the URL host and port unless the host is bypassed; otherwise the URL host and port
			// are passed, and with result 3 the switch below loads base.o with the proxy server
			// and credentials.
			if (this.proxy.GetServer().Length > 0 && this.proxy.U(StringUtil.DP(this.urlScheme, this.httpsScheme)) != 3 && !bg) {
				base.o.M(0);

				this.eI(this.proxy.GetServer());
				this.wX(this.proxy.c());

				aq = " via proxy server '" + this.proxy.GetServer() + ":" + this.proxy.c() + "' with credentials '" + this.proxy.GetUserName() + "\\" + this.maskPassword(this.proxy.GetPassword()) + "' (" + this.proxy.GetAuthMethodName() + ")";
			}
			else {
				this.eI(this.urlServer);
				this.wX(this.port);
			}

			if (!StringUtil.qR(this.userAgent)) {
				base.o.O(this.userAgent);
			}

			// qT receives 3 for http and 1 for https; a configured, non-bypassed proxy whose
			// proxy.U result is 1 or 2 then overrides that with 1 or 3.
			if (StringUtil.DP(this.urlScheme, this.httpScheme)) {
				this.qT(3);
			}
			else if (StringUtil.DP(this.urlScheme, this.httpsScheme)) {
				this.qT(1);
			}
			else {
				throw new PgpException(153, "Specified URLScheme is invalid.");
			}

			if (this.proxy.GetServer().Length > 0 && !bg) {
				switch (this.proxy.U(StringUtil.DP(this.urlScheme, this.httpsScheme))) {
					case 1:
						this.qT(1);
						break;
					case 2:
						this.qT(3);
						break;
					case 3:
						// Proxy auth method to base.o mode: 0 (basic) and 3 (none) give 1, 1
						// (digest) gives 8 plus the request path, 4 (NTLM) gives 4 and 5
						// (Negotiate) gives 5; other methods leave the mode unchanged.
						switch (this.proxy.GetAuthMethod()) {
							case 0:
							case 3:
								base.o.M(1);
								break;
							case 1:
								base.o.M(8);
								base.o.N(this.getPath());
								break;
							case 4:
								base.o.M(4);
								break;
							case 5:
								base.o.M(5);
								break;
						}

						base.o.D(this.proxy.GetServer());
						base.o.L(this.proxy.c());
						base.o.s(this.proxy.GetUserName());
						base.o.y(this.proxy.GetPassword());
						break;
				}
			}

			// When base.o's mode is nonzero the log names base.o's server instead; passwords pass
			// through maskPassword first.
			if (base.o.O() != 0 && !bg) {
				aq = " via proxy server '" + base.o.N() + ":" + base.o.y() + "' with credentials '" + base.o.F() + "\\" + this.maskPassword(base.o.Q()) + "' (" + this.proxy.GetAuthMethodName() + ")";
			}

			this.logInfo(ao + aq);
		}


		// ***************************************************************************
		// Actions
	 

		public virtual string buildHeaders(string ah) {
			// Builds the complete request head: request line, headers and blank line. Like
			// buildRequestMessage it sets requestMethod and consumes a one-shot cookieHeader.
			string ao = this.buildRequestMessage(ah, true);
			return ao;
		}


		/// <summary>
		/// Builds the request text; ao adds the request line, and without it only header lines are
		/// produced, which the HTTP/2 and platform paths parse. Headers are written in a fixed
		/// order, with otherHeaders last, just before the terminating blank line.
		/// </summary>
		public virtual string buildRequestMessage(string ah, bool ao) {
			this.requestMethod = ah;

			// aq means the port is the default and can be left out; it tests 80, or 443 when Gv()
			// returns 3.
			bool aq = (this.port == 80);
			if (this.Gv() == 3) {
				aq = (this.port == 443);
			}

			TextBuilder at = new TextBuilder();

			if (ao) {
				at.YIA(ah + " ");

				bool az = ConnectionSettings.MatchesBypassList(this.GK(), this.urlServer, this.port, this.urlScheme);

				if ((this.proxy.GetServer().Length > 0 && this.proxy.U(StringUtil.DP(this.urlScheme, this.httpsScheme)) != 3) && !az) {
					at.YIA(this.urlScheme + "://" + this.urlServer);

					// put the port in if the url needs it
					if (!aq) {
						at.YIA(":" + this.port);
					}
				}

				if (this.absoluteUri) {
					at.YIA(this.url);
				}
				else {
					at.YIA(this.urlPath);
				}
				// The version comes from negotiatedHttpVersion, or from httpVersion when
				// StringUtil.qR accepts the negotiated value.
				at.YIA(" HTTP/" + (StringUtil.qR(this.negotiatedHttpVersion) ? this.httpVersion : this.negotiatedHttpVersion) + "\r\n");
			}

			// determine whether host has been specified in header
			string ba = this.otherHeaders.Length > 4 ? StringUtil.wt(this.otherHeaders, 0, 5) : "";
			bool bb = StringUtil.DP(ba, "host:");

			// append the host header if not already specified
			if (!(bb || this.absoluteUri)) {
				at.YIA("Host: " + this.urlServer);

				// put the server's port in if the url was not using a default port, otherwise don't
				if (!aq) {
					at.YIA(":" + this.port);
				}
				at.YIA("\r\n");
			}

			if (this.authorization.Length > 0) {
				at.YIA("Authorization: " + this.authorization + "\r\n");
			}

			if (this.proxy.GetAuthorizationHeader().Length > 0) {
				at.YIA("Proxy-Authorization: " + this.proxy.GetAuthorizationHeader() + "\r\n");
			}

			if (this.accept.Length > 0) {
				at.YIA("Accept: " + this.accept + "\r\n");
			}

			if (this.allowCompression && this.acceptEncoding.Length > 0) {
				at.YIA("Accept-Encoding: " + this.acceptEncoding + "\r\n");
			}

			if (this.fromHeader.Length > 0) {
				at.YIA("From: " + this.fromHeader + "\r\n");
			}

			if (this.userAgent.Length > 0) {
				at.YIA("User-Agent: " + this.userAgent + "\r\n");
			}

			if (this.ifModifiedSince.Length > 0) {
				at.YIA("If-Modified-Since: " + this.ifModifiedSince + "\r\n");
			}

			// attach the referer header if specified
			if (this.referer.Length > 0) {
				at.YIA("Referer: " + this.referer + "\r\n");
			}

			// attach the pragma header if specified
			if (this.pragma.Length > 0) {
				at.YIA("Pragma: " + this.pragma + "\r\n");
			}

			// Range and Connection: close are written only for 1.1 and 2.0 and Keep-Alive only for
			// 1.0; 3.0 gets neither.
			if (this.httpVersion.Equals("1.1") || this.httpVersion.Equals("2.0")) {
				if (this.range.Length > 0) {
					at.YIA("Range: bytes=" + this.range + "\r\n");
				}

				// Connection: close is left out while keepAlive or connectionOriented is set or
				// any proxy server is configured.
				if (!(this.keepAlive || (this.connectionOriented || this.proxy.GetServer().Length != 0))) {
					at.YIA("Connection: close\r\n");
				}
			}
			else if (this.httpVersion.Equals("1.0")) {
				// keep any existing connection alive
				if (this.keepAlive) {
					at.YIA("Connection: Keep-Alive\r\n");
				}
			}

			// add the cookie header if cookies have been specified
			if (this.cookieHeader.Length > 0) {
				at.YIA("Cookie: ").YIA(this.cookieHeader).YIA("\r\n");
				this.cookieHeader = "";
			}
			else if (this.cookies.Count > 0) {
				at.YIA("Cookie: ").YIA(this.getCookie(0).ToString());

				for (int bd = 1, be = this.cookies.Count; bd < be; bd++) {
					at.YIA("; ").YIA(this.getCookie(bd).ToString());
				}
				at.YIA("\r\n");
			}

			this.appendCustomHeaders(at);

			// hasNoContent is true when there is no post data, no upload stream in esu, no
			// attached file in base.I, and the action is neither POST (2) nor PUT (5); POST and
			// PUT therefore get content headers even with an empty body.
			bool hasNoContent = (this.postData == null || this.postData.Length <= 0) && this.esu == null && (base.I == null || base.I.Length <= 0) && this.currentAction != 2 && this.currentAction != 5;
			if (!hasNoContent) {
				// add the content headers if this is not a GET, HEAD or DELETE
				if (!(this.currentAction == 1 || this.currentAction == 3 || this.currentAction == 6)) {
					// While shouldSendBody holds the body back for an authentication handshake,
					// Content-Length: 0 is sent in its place.
					if (!this.shouldSendBody()) {
						at.YIA("Content-Length: 0\r\n");
					}
					else {
						if (this.contentType.Length > 0) {
							at.YIA("Content-Type: " + this.contentType + "\r\n");
						}

						// With chunked encoding no length is sent; sendBodyStream frames the data.
						if (this.useChunkedEncoding) {
							if (this.compression.v()) {
								at.YIA("Content-encoding: gzip\r\n");
							}

							at.YIA("Transfer-Encoding: chunked\r\n");
						}
						else {
							// Without chunking the length is the compressed size when compressing,
							// or postData's length plus base.E() otherwise.
							if (this.compression.v()) {
								at.YIA("Content-encoding: gzip\r\n");
								at.YIA("Content-Length: " + this.getCompressedLength() + "\r\n");
							}
							else {
								at.YIA("Content-Length: " + (this.postData.Length + base.E()) + "\r\n");
							}
						}
					}
				}
			}

			// tack on any other headers the developer has specified
			if (this.otherHeaders.Length > 0) {
				at.YIA(this.otherHeaders);
			}

			// append empty line to signal the end of the header
			at.YIA("\r\n");

			string bf = at.g();
			return bf;
		}


		// This method determines whether or not a body should be sent to the server
		private bool shouldSendBody() {
			// Decides whether the request body goes with this attempt. It is held back only when
			// postDataAfterNegotiate is true, the platform client is off, and the scheme is digest
			// (1) before any retry unless reuseDigest already has an Authorization, or NTLM (4) or
			// Negotiate (5) before a challenge token arrives; Negotiate also sends it once
			// negotiateFinal is set. Every other case sends it.
			if (!this.postDataAfterNegotiate) {
				return true;
			}

			if (this.usePlatformHttpClient) {
				return true;
			}

			switch (this.authScheme) {
				case 1:
					return (this.authRetryCount > 0 || (this.reuseDigest && this.authorization.Length > 0));
				case 4:
				case 5:
					if (this.authScheme == 5 && this.negotiateFinal) {
						return true;
					}

					return (this.ntlmChallenge != null && this.ntlmChallenge.Length > 0);
			}

			return true;
		}


		// Redact those headers
		private string redactHeaders(string ah, string ao) {
			// Returns ah with the values of fields named in the comma list ao replaced by
			// "******". A first line ending before the first ':' is kept verbatim, e.g. "GET /a
			// HTTP/1.1"; the rest is parsed and rebuilt as "Name: value" lines plus a blank line.
			// When nothing matches, or parsing throws, the original text comes back unchanged.
			if (StringUtil.qR(ao)) {
				return ah;
			}

			try {
				string[] aq = StringUtil.g(ao, ",", true);

				if (aq.Length == 0) {
					return ah;
				}

				int at = ah.IndexOf("\r\n", StringComparison.Ordinal);
				int az = ah.IndexOf(":", StringComparison.Ordinal);
				string ba = "";
				string bb = ah;
				if (at < az) {
					ba = StringUtil.wt(ah, 0, at + "\r\n".Length);
					bb = StringUtil.DB(ah, at + "\r\n".Length);
				}

				ObjectList bd = new ObjectList();
				HeaderReader.ParseHeaders(bd, bb);

				bool be = false;
				for (int bf = 0, bg = bd.Count; bf < bg; bf++) {
					HeaderField bh = (HeaderField) bd[bf];

					for (int bi = 0; bi < aq.Length; bi++) {
						// The first matching name masks the field and stops the inner scan; be
						// records that a rebuild is needed.
						if (bh.D(aq[bi])) {
							bh.a("******");

							be = true;
							break;
						}
					}
				}

				if (!be) {
					return ah;
				}

				TextBuilder bk = new TextBuilder();
				bk.YIA(ba);
				for (int bf = 0, bg = bd.Count; bf < bg; bf++) {
					HeaderField bh = (HeaderField) bd[bf];

					bk.YIA(bh.O());
					bk.YIA(": ");
					bk.YIA(bh.g());
					bk.YIA("\r\n");
				}
				bk.YIA("\r\n");

				return bk.g();
			} catch (Exception) {

				return ah;
			}
		}

		/// <summary>
		/// Returns a flat list of alternating names and values: the :method, :scheme, :path and
		/// :authority pseudo-headers first, then every header line from buildRequestMessage without
		/// a request line. :authority gets the port for any port other than 80, so an https URL on
		/// 443 carries ":443". sentHeaders ends up holding the same list as Name: value text.
		/// </summary>
		private ObjectList buildHttp2Headers(string ah) {
			ObjectList ao = new ObjectList();

			ao.Add(":method");
			ao.Add(ah.ToUpper(CultureInfo.InvariantCulture));

			ao.Add(":scheme");
			ao.Add(this.urlScheme);

			ao.Add(":path");

			if (this.absoluteUri) {
				ao.Add(this.url);
			}
			else {
				ao.Add(this.urlPath);
			}

			ao.Add(":authority");

			if (this.port == 80) {
				ao.Add(this.urlServer);
			}
			else {
				ao.Add(this.urlServer + ":" + this.port);
			}

			this.sentHeaders = this.encodeHeaders(ah);

			// Lines without ':' are skipped, which drops the blank terminator; names and values
			// are trimmed.
			string[] aq = StringUtil.Dm(this.buildRequestMessage(ah, false), "\r\n");

			// Exclude Host header since headers are sorted automatically
			for (int at = 0; at < aq.Length; at++) {
				string az = aq[at];
				int ba = az.IndexOf(":", StringComparison.Ordinal);
				if (ba < 0) {
					continue;
				}

				string bb = StringUtil.wt(az, 0, ba).Trim();
				string bd = StringUtil.DB(az, ba + 1).Trim();

				if (!StringUtil.DP(bb, "Host")) {
					ao.Add(bb);
					ao.Add(bd);
				}
			}

			string be = "";
			for (int at = 0; at < ao.Count; at += 2) {
				be += (string) ao[at] + ": " + (string) ao[at + 1] + "\r\n";
			}

			// The earlier sentHeaders value is replaced with the text built from the final list.
			this.sentHeaders = base.Config.a(be);

			ObjectList bf = ao;
			return bf;
		}


		//get the first header string and convert to byte[]

		protected internal byte[] encodeHeaders(string ah) {
			// Encodes the full request head with base.Config.a; buildHeaders runs
			// buildRequestMessage, so this also sets requestMethod and clears a one-shot
			// cookieHeader.
			byte[] ao = base.Config.a(this.buildHeaders(ah));
			return ao;
		}


		/// <summary>
		/// Empty here; an override may append header lines to ah, each ending in CRLF, since
		/// buildRequestMessage writes them verbatim between the cookies and the content headers.
		/// </summary>
		protected internal virtual void appendCustomHeaders(TextBuilder ah) {
		}

		////************************************************************************
		//// Send Request using HttpWebRequest

		private void sendUsingPlatformClient(string ah, bool ao) {
			// Sends the request through HttpWebRequest and feeds the reply into the same status,
			// header, cookie and body handling as the socket path. Each asynchronous call is
			// waited on by polling the AsyncState flag while calling checkInterrupt and
			// processPending, so interrupts and pending events are served during the wait. A
			// timeout of 0 becomes -1, no limit, for both request timeouts.
			int aq = this.GetTimeout() * this.TickScale;
			int at = 0;
			int az = this.DG();

			// Flags from DG() map to SecurityProtocolType values: 48 Ssl3, 192 Tls, 768 Tls11 and
			// 3072 Tls12. Tls11 and Tls12 are added only where the runtime defines them, and the
			// process-wide ServicePointManager.SecurityProtocol changes only when at least one
			// flag is set.
			if ((48 & az) == 48) {
				at |= (int) SecurityProtocolType.Ssl3;
			}
			if ((192 & az) == 192) {
				at |= 192; //Tls 1.0
			}

			if (Enum.IsDefined(typeof(SecurityProtocolType), 768)) {
				if ((768 & az) == 768) {
					at |= (int) SecurityProtocolType.Tls11;
				}
			}
			if (Enum.IsDefined(typeof(SecurityProtocolType), 3072)) {
				if ((3072 & az) == 3072) {
					at |= (int) SecurityProtocolType.Tls12;
				}
			}

			if (at != 0) {
				ServicePointManager.SecurityProtocol = (SecurityProtocolType) at;
			}

			string ba = this.urlScheme + "://" + this.urlServer + ":" + this.port + this.urlPath;
			HttpWebRequest bb = (HttpWebRequest) WebRequest.Create(new Uri(ba));

			bb.Method = ah;

			bool bd = false;
			// Scheme 2 sends authorization as given. NTLM (4) or Negotiate (5) without a user use
			// the process's default credentials, a user gets a NetworkCredential, and otherwise bd
			// is set so an Authorization line from the built headers is passed through below.
			if (this.authScheme == 2) {
				bb.Headers["Authorization"] = this.authorization;
			}

			if ((this.user == null || this.user.Length == 0) && (this.authScheme == 4 || this.authScheme == 5)) {
				bb.Credentials = CredentialCache.DefaultCredentials;
			}
			else if (this.user != null && this.user.Length != 0) {
				bb.Credentials = new NetworkCredential(this.user, this.password, this.h);
			}
			else if (this.authScheme != 2) {
				bd = true;
			}
			
			bb.AllowAutoRedirect = (this.followRedirects != 0);
			bb.SendChunked = this.useChunkedEncoding;
			bb.KeepAlive = this.keepAlive;
			bb.PreAuthenticate = this.preAuthenticate;
			if (this.allowCompression) {
				bb.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			}

			bb.Timeout = (aq == 0 ? -1 : aq);
			bb.ReadWriteTimeout = (aq == 0 ? -1 : aq);

			this.attachCertificateValidation(bb); // attach event for cert validation for all https urls

			if (this.contentType != null && this.contentType.Length > 0) {
				bb.ContentType = this.contentType;
			}

			bb.AllowWriteStreamBuffering = false;

			//build headers by iterating through headers list
			string pendingCookies = this.cookieHeader;
			this.sentHeaders = this.encodeHeaders(ah);
			this.cookieHeader = pendingCookies;

			ObjectList be = new ObjectList();
			HeaderReader.ParseHeaders(be, this.buildRequestMessage(ah, false));

			// HttpWebRequest rejects restricted headers in its Headers collection, so those are
			// set through properties; Connection, Host, Proxy-Authorization and Transfer-Encoding
			// are dropped because the request object produces them from KeepAlive, the URI, Proxy
			// and SendChunked. Every other header is copied as is.
			foreach (HeaderField bf in be) {
				switch (bf.O()) {
					case "Authorization":
						// only if not handled by credentials
						if (!bd) {
							continue;
						}

						break;

					case "Connection":
					case "Host":
					case "Proxy-Authorization":
					case "Transfer-Encoding":
						continue;
					case "Accept":
						bb.Accept = bf.g();
						continue;
					case "Content-Type":
						bb.ContentType = bf.g();
						continue;
					case "Content-Length":
						bb.ContentLength = long.Parse(bf.g());
						continue;
					case "If-Modified-Since":
						bb.IfModifiedSince = DateTime.Parse(bf.g());
						continue;
					case "Referer":
						bb.Referer = bf.g();
						continue;
					case "User-Agent":
						bb.UserAgent = bf.g();
						continue;
					case "Range":
						applyRange(bb, this.range);
						continue;
					case "Date":
						bb.Date = DateTime.Parse(bf.g());
						continue;
				}
				bb.Headers[bf.O()] = bf.g();
			}

			// handle HTTPS proxies
			bool bg = false;
			// When base.o.E() is true the system default proxy is used; base.o modes 1, 4 and 5
			// become a WebProxy with its user or default credentials, mode 0 means none, and any
			// other mode throws 118. When neither applied, this.proxy decides: the default proxy
			// when UsesProxy() is true, or its own server and port.
			if (base.o.E()) {
				bb.Proxy = WebProxy.GetDefaultProxy();

				bg = true;
			}
			else {
				switch (base.o.O()) {
					case 1:
					case 4:
					case 5:
						bb.Proxy = new WebProxy(base.o.N(), base.o.y());
						bg = true;
						if (base.o.F() != null && base.o.F().Length > 0) {
							bb.Proxy.Credentials = new NetworkCredential(base.o.F(), base.o.Q());
						}
						else {
							bb.Proxy.Credentials = CredentialCache.DefaultCredentials;
						}
						break;

					case 0:
						break;

					default:
						throw new PgpException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
				}
			}

			if (!bg) {
				if (this.proxy.UsesProxy()) {
					bb.Proxy = WebProxy.GetDefaultProxy();
				}
				else if (!StringUtil.qR(this.proxy.GetServer())) {
					bb.Proxy = new WebProxy(this.proxy.GetServer(), this.proxy.c());
					if (!StringUtil.qR(this.proxy.GetUserName())) {
						bb.Proxy.Credentials = new NetworkCredential(this.proxy.GetUserName(), this.proxy.GetPassword());
					}
					else {
						bb.Proxy.Credentials = CredentialCache.DefaultCredentials;
					}
				}
			}

			IAsyncResult bh = null;
			AsyncState bi = new AsyncState();

			// For requests with a body the request stream is opened first; a WebException becomes
			// error 151 and is also handed to wF.
			if (ao) {
				Stream bj = null;
				try {
					bh = bb.BeginGetRequestStream(new AsyncCallback(this.onAsyncComplete), bi);
					while (!bi.h) {
						this.checkInterrupt(bb);
						this.processPending();
					}
					bj = bb.EndGetRequestStream(bh);

					this.wF(null);
				} catch (WebException bk) {
					PgpException bl = new PgpException(bk, 151, "Cannot get HTTP request stream: " + PgpException.c(bk));
					this.wF(bl);
					throw bl;
				}

				using (Stream cr = bj) {
					Stream bm = null;
					bool bo = false;
					string bq = "";
					// getCompressedStream passes postData and the upload source to compression.R
					// together, so postData is written separately only when not compressing; bo
					// records whether the body source is closed after use.
					if (this.compression.v()) {
						bm = (Stream) this.getCompressedStream();
						bo = true;
						bq = "DeflateStream";
					}
					else {
						bm = (Stream) this.esu;
						bo = this.eqq;
						bq = "UploadStream";

						if (bm == null && base.I != null && base.I.Length > 0) {
							try {
								bm = new FileStream(base.I, FileMode.Open, FileAccess.Read);
								bq = "AttachedFile";
								bo = true;
							} catch (IOException br) {
								throw new PgpException(br, 151, "Cannot open AttachedFile: " + PgpException.c(br));
							}
						}

						// The expected upload size in eta[0].h is postData's length plus the
						// upload source's length, and StartTransfer fires only for a nonzero size
						// unless alwaysFireStartTransfer is set.
						this.esz = 0L;
						this.eta[0].h = 0L;
						if (this.postData != null) {
							this.eta[0].h += this.postData.Length;
						}

						if (bm != null) {
							this.eta[0].h += bm.Length;
						}

						if (this.eta[0].h > 0L || this.alwaysFireStartTransfer) {
							this.raiseStartTransfer(0);
						}

						if (this.postData != null) {
							try {
								int bt = this.postData.Length;
								int bu = 0;
								// postData goes out in blocks of at most 4096 bytes, each with an
								// interrupt check and a data event; e.g. 10000 bytes are written
								// as 4096, 4096 and 1808.
								int bv = Math.Min(bt, 4096);
								while (bv > 0) {
									this.checkInterrupt(bb);
									bj.Write(this.postData, bu, bv);

									if (this.transferredRequest != null) {
										this.transferredRequest.PutRange(this.postData, bu, bv);
									}

									this.esz += bv;

									this.raiseTransferData(0, this.esz, this.postData);

									bt -= bv;
									bu += bv;
									bv = Math.Min(bt, 4096);
								}
							} catch (IOException br) {
								throw new PgpException(br, 151, "Cannot upload data: " + PgpException.c(br));
							}
						}
					}

					// Stream bodies are copied in 4096-byte reads; the source is closed in finally
					// only when bo is true, so a caller's upload stream with eqq false stays open.
					if (bm != null) {
						try {
							int bw;
							byte[] by = new byte[4096];
							while ((bw = bm.Read(by, 0, by.Length)) > 0) {
								this.checkInterrupt(bb);
								bj.Write(by, 0, bw);
								if (this.transferredRequest != null) {
									this.transferredRequest.PutRange(by, 0, bw);
								}
								
								this.esz += bw;
								
								this.c(0, this.esz, by, 0, bw);
							}
						} catch (IOException br) {
							throw new PgpException(br, 151, "Cannot upload " + bq + ": " + PgpException.c(br));
						} finally {
							if (bo) {
								bm.Close();
							}
						}
					}

					if (this.eta[0].h > 0L || this.alwaysFireStartTransfer) {
						this.raiseEndTransfer(0);
					}
				}

			}
			else if (this.alwaysFireStartTransfer) {
				// With no body, alwaysFireStartTransfer still produces a start and end pair for
				// the upload side.
				this.raiseStartTransfer(0);
				this.raiseEndTransfer(0);
			}

			int ca = 0; // status code
			string cb = ""; // status description

			// Clearing the flag lets the same AsyncState serve the response wait.
			bi.h = false;
			HttpWebResponse cc = null;
			PgpException cd = null;
			try {
				bh = bb.BeginGetResponse(new AsyncCallback(this.onAsyncComplete), bi);
				while (!bi.h) {
					this.checkInterrupt(bb);
					this.processPending();
				}
				cc = (HttpWebResponse) bb.EndGetResponse(bh);
			} catch (WebException bk) {
				if (bk.Response != null) {
					cc = (HttpWebResponse) bk.Response;
				}
				else {
					cd = new PgpException(bk, 151, "Cannot retrieve HTTP response: " + PgpException.c(bk));
				}
			} catch (PgpException ce) {
				cd = ce;
			} catch (Exception cf) {
				cd = new PgpException(cf, 151, "Cannot retrieve HTTP response: " + PgpException.c(cf));
			}

			// For bodiless requests wF receives the outcome of the response step instead of the
			// request-stream step.
			if (!ao) {
				this.wF(cd);
			}

			if (cd != null) {
				throw cd;
			}

			using (cc) {
				// The status line is built from httpVersion rather than the version the server
				// answered with.
				ca = (int) cc.StatusCode;
				cb = cc.StatusDescription;
				this.ForwardNamedValue(this.getHttpVersion(), ca, cb);
				this.statusLine = "HTTP/" + this.getHttpVersion() + " " + ca + " " + cb;
				be.Clear();
				this.transferredHeaders.Clear();
				// Each header value is saved raw in transferredHeaders and also run through
				// processHeader, so cookies, challenges and content details are handled as on the
				// socket path.
				foreach (string cg in cc.Headers.Keys) {
					string[] ct = cc.Headers.GetValues(cg);
					for (int cu = 0; cu < ct.Length; cu++) {
						string ci = ct[cu];
						this.transferredHeaders.Put(StringUtil.DQ(cg + ": " + ci + "\r\n", base.Config.a()));
						this.processHeader(cg, ci);
					}
				}

				try {
					try {
						using (Stream cj = cc.GetResponseStream()) {
							base.GetError();
							this.transferredData.Reset();
							// dataMode 2 applies when base.s() is true, with the position taken
							// from getLocalFileOffset when base.V names a local file; otherwise
							// the body is kept in memory.
							if (base.s()) {
								this.dataMode = 2;
								if (base.V != null && base.V.Length > 0) {
									this.w(this.getLocalFileOffset());
								}
							}
							else {
								this.dataMode = 1;
							}

							int bw = 0;
							byte[] by = new byte[4096];
							this.raiseStartTransfer(1);

							while ((bw = cj.Read(by, 0, by.Length)) > 0) {
								this.checkInterrupt(bb);
								this.bytesReceived += bw;
								this.userBytesReceived += bw;

								if (this.dataMode == 1) {
									// On this path the limit trims both the stored copy and the
									// bytes passed to the data event. Example: limit 5000 with
									// 4096 stored keeps 904 bytes of the next 4096-byte read.
									if (this.transferredDataLimit > 0L) {
										bw = Math.Min(bw, (int) (this.transferredDataLimit - this.transferredData.GetLength()));
									}

									if (bw > 0) {
										this.transferredData.PutRange(by, 0, bw);
									}

									this.raiseTransferData(1, this.bytesReceived, StringUtil.w(by, 0, bw));
								}
								else if (this.dataMode == 2) {
									try {
										this.N(by, 0, bw, ConfigurableBase.EmptyBytes);
										this.raiseTransferData(1, this.bytesReceived, ConfigurableBase.EmptyBytes);
									} catch (PgpException fh) {
										// A failure writing the body stops further writes by
										// setting dataMode 0, but the stream is still read to its
										// end.
										this.dataMode = 0;
										this.SetError(fh);
										this.ReportError(fh);
									}
								}
							}

							this.raiseEndTransfer(1);
						}

						this.wT(null);
					} catch (Exception fq) {
						PgpException bl = new PgpException(fq, 163, "HTTP protocol error. Cannot read reply: " + PgpException.c(fq));
						this.wT(bl);
						throw bl;
					}
				} finally {
					// checkStatus runs even when reading fails, so a status error such as 401 or a
					// redirect status still reaches performActionCore.
					this.checkStatus();
				}
			}
		}


		/// <summary>
		/// Installs validateServerCertificate on ah through the reflected
		/// ServerCertificateValidationCallback property; the lookup is cached in
		/// certificateCallbackProperty and the outcome is logged.
		/// </summary>
		private void attachCertificateValidation(HttpWebRequest ah) {
			// we use 4.5 specific property, so need to get the latest hook
			if (!this.certificateHookChecked) {
				this.certificateHookChecked = true;
				this.certificateCallbackProperty = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
			}

			if (this.certificateCallbackProperty != null) {
				this.certificateCallbackProperty.SetValue(ah, new RemoteCertificateValidationCallback(this.validateServerCertificate), null);

				this.G(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
			}
			else {
				this.G(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
			}
		}


		/// <summary>
		/// Passes the raw certificate, subject, issuer, the error name and a one-element array to m
		/// under SyncRoot, and returns whatever the array holds afterwards; it starts as true only
		/// when at is SslPolicyErrors.None.
		/// </summary>
		private bool validateServerCertificate(object ah, X509Certificate ao, X509Chain aq, SslPolicyErrors at) {
			bool[] az = new bool[] {at == SslPolicyErrors.None};

			lock (SyncRoot) {
				this.m(ao.GetRawCertData(), ao.Subject, ao.Issuer, "SslPolicyErrors." + at.ToString(), az);
			}

			bool ba = az[0];

			return ba;
		}

		/// <summary>
		/// Turns a Range value such as "0-99,500-,-200" into AddRange calls: "0-99" gives
		/// AddRange(0, 99), "500-" gives AddRange(500) for bytes from 500 on, and "-200" gives
		/// AddRange(-200) for the last 200 bytes.
		/// </summary>
		private static void applyRange(HttpWebRequest ah, string ao) {
			foreach (string part in ao.Split(',')) {
				int dash = part.IndexOf('-');
				string from = part.Substring(0, dash).Trim();
				string to = part.Substring(dash + 1).Trim();
				if (from.Length == 0) {
					ah.AddRange(-long.Parse(to));
				} else if (to.Length == 0) {
					ah.AddRange(long.Parse(from));
				} else {
					ah.AddRange(long.Parse(from), long.Parse(to));
				}
			}
		}


		/// <summary>
		/// On an interrupt the request is aborted so pending asynchronous calls complete, then
		/// ThrowPendingErrors is called to leave the wait loop with the stored error.
		/// </summary>
		private void checkInterrupt(HttpWebRequest ah) {
			if (this.interruptRequested) {
				ah.Abort();
				this.ThrowPendingErrors();
			}
		}


		/// <summary>
		/// May run on another thread and only sets the flag h that the wait loops poll; results are
		/// collected by the End calls on the waiting thread.
		/// </summary>
		private void onAsyncComplete(IAsyncResult ah) {
			AsyncState ao = ah.AsyncState as AsyncState;
			ao.h = true;
		}


		//*********************************************************************
		// Send/Receive Request using Internal Sockets


		// this method prepares what will be sent (both header/body)
		// and determines which protocol to use to send it
		protected internal void sendHttp(string ah, bool ao) {
			// Validates httpVersion (error 202 otherwise), resets negotiatedHttpVersion so the
			// reply is decoded with the requested version, calls c("") when not connected, and
			// hands off to sendHttp2, sendHttp3 or sendHttp1 by version.
			this.validateHttpVersion(this.httpVersion);

			this.logResponse("HTTP Method: " + ah, "Info");
			this.logResponse("HTTP Version: " + this.httpVersion, "Info");

			// reset the version to use for decoding the response version from the response status line
			this.negotiatedHttpVersion = this.httpVersion;

			if (!this.isConnected()) {
				this.c("");
			}

			this.logRequest("UsePlatformHTTPClient: " + this.usePlatformHttpClient, "Info");
			this.logRequest("UseInternalSecurityAPI: " + (this.httpVersion.Equals("3.0") || this.IsStateActive()), "Info");

			if (this.httpVersion.Equals("2.0")) {
				this.sendHttp2(ah, ao);
			}
			else if (this.httpVersion.Equals("3.0")) {
				this.sendHttp3(ah, ao);
			}
			else {
				this.sendHttp1(ah, ao);
			}
		}


		// http1.0 or http1.1
		protected internal void sendHttp1(string ah, bool ao) {
			// Per-request reset for HTTP/1.x: status, stored challenges, response headers and
			// eta[1].h, which processHeader later sets from Content-Length, are cleared before
			// sending; prepareConnection runs only for a new connection.
			this.eta[1].h = 0L;
			this.statusLine = "";
			this.serverAuthenticate = "";
			this.proxyAuthenticate = "";
			this.headers.Clear();
			this.transferredHeaders.Clear();

			if (!this.isConnected()) {
				this.prepareConnection(ah);
			}
			else {
				this.logInfo("Already Connected. Sending Request: " + ah + " (HTTP " + this.httpVersion + ") to " + this.getUrl());
			}

			if (this.requestMethodOverride.Length > 0) {
				// allow overriding the request action
				ah = this.requestMethodOverride;
			}

			// The platform client takes over from here, with any method override already applied
			// to ah.
			if (this.usePlatformHttpClient) {
				this.interruptRequested = false;
				this.sendUsingPlatformClient(ah, ao);
				return;
			}

			if (!this.isConnected()) {
				// Before a new connection the loop waits while DQ() is true, then Bh() is called
				// and the remote address is logged.
				while (this.DQ()) {
					this.logRequest("Waiting for disconnect operation to complete", "Info");
					this.processPending();
				}
				this.Bh();
				this.logRequest("Remote Host IP: " + this.DH(), "Info");
			}

			string aq = this.buildHeaders(ah);
			this.sentHeaders = base.Config.a(aq);

			this.logRequest("Sending Headers", "Info");
			if (this.logLevel >= 3) {
				aq = this.formatHeaders(aq);
				this.logRequest(aq, "RequestHeaders");
			}

			Exception at = null;
			try {
				// Headers go out first; with chunking, wq(true) is set until the finally block
				// passes false again.
				this.Ar(this.sentHeaders, 1);
				if (this.useChunkedEncoding) {
					this.wq(true); // we don't want to stop sending chunk regardless of interrupt
				}

				// Upload size az is 0 when the request has no body or shouldSendBody holds it
				// back, the compressed length when compressing without chunks (0 with chunks), and
				// otherwise postData's length plus base.E().
				long az = 0L;
				if (ao && this.shouldSendBody()) {
					if (this.compression.v()) {
						if (!this.useChunkedEncoding) {
							az = this.getCompressedLength();
						}
					}
					else {
						az = (base.E() + this.postData.Length);
					}
				}

				// The body is sent when its size is positive, or when chunking and the headers
				// just built announce Transfer-Encoding: chunked; a held-back chunked body has no
				// such header, since buildRequestMessage wrote Content-Length: 0 instead.
				if (az > 0L || (this.useChunkedEncoding && aq.Contains("Transfer-Encoding: chunked"))) {
					this.logResponse("Upload Size: " + az, "Info");
					this.eta[0].h = az;
					this.esz = 0L;

					// Upload StartTransfer and EndTransfer fire only while redirectLocation is
					// empty or alwaysFireStartTransfer is set.
					if (this.redirectLocation.Length == 0 || this.alwaysFireStartTransfer) {
						this.raiseStartTransfer(0);
					}

					// When compressing, the compressed stream replaces postData and the upload
					// source; bb closes it when there was no caller stream or eqq allows closing,
					// and esu is then dropped so it is not reused.
					if (this.compression.v()) {
						BodyStream ba = this.getCompressedStream();

						bool bb = (this.esu == null || this.eqq);
						this.sendBodyStream(ba, "DeflateStream", bb);

						if (bb) {
							this.esu = null;
						}
					}
					else {
						// Uncompressed bodies go out as postData first, then either the upload
						// stream in esu or the attached file named by base.I, never both.
						if (this.postData.Length > 0) {
							this.logResponse("Preparing PostData", "Info");
							this.sendBodyStream(new MemoryByteSource(this.postData), "PostData", true);
						}

						if (this.esu != null) {
							this.sendBodyStream(this.esu, "UploadStream", this.eqq);
							if (this.eqq) {
								// the source should not be re-used
								this.esu = null;
							}
						}
						else if (base.I != null && base.I.Length > 0) {
							try {
								this.sendBodyStream((BodyStream) (Stream) new StreamWrapper(new FileByteSource(base.I)), "AttachedFile", true);
							} catch (IOException bd) {
								throw new PgpException(bd, 151, "Cannot open AttachedFile: " + PgpException.c(bd));
							}
						}
					}

					if (this.useChunkedEncoding) {
						// send final chunk
						this.R("0\r\n\r\n", 1);
						this.logResponse("Sending Chunk: 0\r\n\r\n", "Info");
					}

					if (this.redirectLocation.Length == 0 || this.alwaysFireStartTransfer) {
						this.raiseEndTransfer(0);
					}
				}
				else if (this.alwaysFireStartTransfer) {
					this.raiseStartTransfer(0);
					this.raiseEndTransfer(0);
				}

				this.logResponse("Request Sent", "Info");
			} catch (Exception be) {
				at = be;
			} finally {
				// readResponse runs in finally even when sending failed and receives the
				// exception, so a reply the server sent early is still read; the send error is
				// rethrown afterwards wrapped in PgpException.
				this.readResponse(at);

				this.wq(false);
			}

			if (at != null) {
				throw new PgpException(at);
			}
		}


		//http/2
		protected internal void sendHttp2(string ah, bool ao) {
			// HTTP/2 path: connects if needed, confirms h2 through ALPN or prior knowledge, and
			// otherwise falls back to sendHttp1 with negotiatedHttpVersion 1.1 or throws 161.
			// Headers go out through http2.L and the body through sendHttp2BodyStream, then the
			// method polls processPending until handleTunnelEvent sets responseState 4.
			this.headers.Clear();
			this.transferredHeaders.Clear();

			if (!this.isConnected()) {
				this.prepareConnection(ah);
			}
			else {
				this.logInfo("Already Connected. Sending Request: " + ah + " (HTTP " + this.httpVersion + ") to " + this.getUrl());
			}

			if (this.requestMethodOverride.Length > 0) {
				// allow overriding the request action
				ah = this.requestMethodOverride;
			}

			if (!this.isConnected()) {
				// The value 4 in State is set around the connect only when llp.iih is false and
				// WF() is not 1, and is cleared in finally either way.
				if (!llp.iih && this.WF() != 1) {
					this.State |= 4;
				}

				try {
					this.Bh();
					this.logRequest("Remote Host IP: " + this.DH(), "Info");

					if (this.keepAlive) {
						this.http2.tE();
					}
				} finally {
					this.State &= ~4;
				}
			}

			// http2 with prior knowledge or fallback option with tls
			bool aq = false;
			// The ALPN result from base.D() is a comma list, and h2 anywhere in it selects HTTP/2;
			// without an ALPN result, HTTP/2 is used only with http2PriorKnowledge and Gc() false.
			if (base.D().Length > 0) {
				this.logResponse("Received ALPN: " + base.D(), "Info");

				string[] at = StringUtil.Dm(base.D(), ",");
				for (int az = 0; az < at.Length; az++) {
					if (at[az].Equals("h2")) {
						aq = true;
						break;
					}
				}
			}
			else if (this.http2PriorKnowledge && !this.Gc()) {
				aq = true;
			}

			// Without h2: allowHttpFallback false throws 161, Gc() false logs and falls back to
			// HTTP/1.1, and Gc() true throws 161 about plaintext URLs.
			if (!aq) {
				if (!this.allowHttpFallback) {
					throw new PgpException(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
				}
				else if (!this.Gc()) {
					this.G("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
				}
				else {
					throw new PgpException(161, "Plaintext URLs are not supported over HTTP/2.");
				}
				// fall back to http1.1
				this.negotiatedHttpVersion = "1.1";
				this.sendHttp1(ah, ao);
				return;
			}

			// Before HTTP/2 framing starts, abortConnection(false) and wr with empty bytes are
			// applied to the base connection, and http2.tL() runs when http2.i() is false.
			this.abortConnection(false);
			this.wr(ConfigurableBase.EmptyBytes);

			bool ba = false;
			try {
				if (!this.http2.i()) {
					this.http2.tL();
				}

				if (this.useChunkedEncoding) {
					this.wq(true); // we don't want to stop sending chunk regardless of interrupt
				}

				long bb = 0L;
				// The body size is postData's length plus base.E(), or 0 when bodiless or held
				// back; http2.L receives true when it is 0, and ba also admits a chunked upload
				// stream of unknown size.
				if (ao && this.shouldSendBody()) {
					bb = (base.E() + this.postData.Length);
				}

				ObjectList bd = this.buildHttp2Headers(ah);
				this.http2.L(bd, bb == 0);

				ba = (bb > 0L || (this.useChunkedEncoding && this.esu != null));

				if (ba) {
					this.logResponse("Upload Size: " + bb, "Info");
					this.eta[0].h = bb;
					this.esz = 0L;

					if (this.redirectLocation.Length == 0 || this.alwaysFireStartTransfer) {
						this.raiseStartTransfer(0);
					}

					if (this.postData.Length > 0) {
						this.logResponse("Preparing PostData", "Info");
						this.sendHttp2BodyStream(new MemoryByteSource(this.postData), "PostData", true);
					}

					if (this.esu != null) {
						this.sendHttp2BodyStream(this.esu, "UploadStream", this.eqq);

						if (this.eqq) {
							// the source should not be re-used
							this.esu = null;
						}
					}
					else if (base.I != null && base.I.Length > 0) {
						try {
							this.sendHttp2BodyStream((BodyStream) (Stream) new StreamWrapper(new FileByteSource(base.I)), "AttachedFile", true);
						} catch (IOException ex) {
							throw new PgpException(ex, 151, "Cannot open AttachedFile: " + PgpException.c(ex));
						}
					}

					this.http2.y(null, 0, 0, true); // mark as eos

				}
				else if (this.alwaysFireStartTransfer) {
					this.raiseStartTransfer(0);
				}

				this.logResponse("Request Sent", "Info");
				this.eh(true);

				// Waits for handleTunnelEvent event 3, which sets responseState 4, or for the
				// connection to drop.
				while (this.isConnected() && this.responseState != 4) {
					this.processPending();
				}
			} catch (Exception bg) {
				// On any failure http2.Z() is called before the error is rethrown as PgpException.
				this.http2.Z();
				throw (new PgpException(bg));
			}

			try {
				this.http2.tj();

				// leave the connection open if set
				if (!this.keepAlive) {
					this.http2.tE();
				}

				// checkStatus turns a non-success status into the error performActionCore
				// inspects; the upload EndTransfer in finally fires even then.
				this.checkStatus();
			} finally {
				// notify the transfer of the last chunk
				if (((ba && this.redirectLocation.Length == 0) || this.alwaysFireStartTransfer)) {
					this.raiseEndTransfer(0);
				}
			}
		}

		public override bool isConnected() {
			bool ah;
			// For 3.0 connection state comes from http3, otherwise from the base connection; http3
			// must exist for 3.0.
			if (this.httpVersion.Equals("3.0")) {
				ah = this.http3.IsConnected();
			}
			else {
				ah = base.isConnected();
			}
			return ah;
		}

		public override void setConnected(bool ah) {
			// Same split as isConnected: for 3.0 the flag goes to http3.SetRunning.
			if (this.httpVersion.Equals("3.0")) {
				this.http3.SetRunning(ah);
			}
			else {
				base.setConnected(ah);
			}
		}

		public void raiseDisplayMessage(string ah) {
			// Casts eventSink to EventListener, so a sink of another type makes the cast throw
			// InvalidCastException.
			if (this.eventSink != null) {
				((EventListener) this.eventSink).G(ah);
			}
		}

		// This method raises the SSLServerAuthentication event.
		public void raiseCertificateEvent(byte[] ah, string ao, string aq, string at, bool[] az) {
			// Same cast as raiseDisplayMessage; the handler answers through the array az.
			if (this.eventSink != null) {
				((EventListener) this.eventSink).m(ah, ao, aq, at, az);
			}
		}

		//http/3
		protected internal void sendHttp3(string ah, bool ao) {
			// HTTP/3 path: refuses when Gc() is false (error 166), starts http3 if not connected,
			// opens a request stream, sends the headers with end-of-stream when there is no body,
			// sends the body through http3.SendBody, and polls until responseState is 4. The
			// stream id stays -1 until opened, so ResetStream runs only for an opened stream.
			this.headers.Clear();
			this.transferredHeaders.Clear();

			if (!this.isConnected()) {
				this.prepareConnection(ah);
			}
			else {
				this.logInfo("Already Connected. Sending Request: " + ah + " (HTTP " + this.httpVersion + ") to " + this.getUrl());
			}

			if (this.requestMethodOverride.Length > 0) {
				// allow overriding the request action
				ah = this.requestMethodOverride;
			}

			if (!this.Gc()) {
				throw new PgpException(166, "Plaintext URLs are not supported over HTTP/3.");
			}

			if (!this.isConnected()) {
				this.http3.Start();
				this.logRequest("Remote Host IP: " + this.http3.GetPeerAddress(), "Info");
			}

			bool aq = false;
			long at = -1L;
			try {
				long az = 0L;
				if (ao && this.shouldSendBody()) {
					az = (base.E() + this.postData.Length);
				}

				ObjectList ba = this.http3.BuildRequestHeaders(this.urlScheme, ah, this.absoluteUri ? this.url : this.urlPath);
				at = this.http3.OpenRequestStream();
				// encodeHeaders sets sentHeaders first; it is then replaced with the Name: value
				// text of the HTTP/3 header list.
				this.sentHeaders = this.encodeHeaders(ah);

				string bb = "";
				for (int bd = 0; bd < ba.Count; bd += 2) {
					bb += (string) ba[bd] + ": " + (string) ba[bd + 1] + "\r\n";
				}
				this.sentHeaders = base.Config.a(bb);

				this.logRequest("Sending Headers", "Info");
				if (this.logLevel >= 3) {
					bb = this.formatHeaders(bb);
					this.logRequest(bb, "RequestHeaders");
				}

				aq = (az > 0L || (this.useChunkedEncoding && this.esu != null));
				this.http3.SendHeaders(at, ba, !aq);

				if (aq) {
					this.logResponse("Upload Size: " + az, "Info");
					this.eta[0].h = az;
					this.esz = 0L;

					if (this.redirectLocation.Length == 0 || this.alwaysFireStartTransfer) {
						this.raiseStartTransfer(0);
					}

					if (this.postData.Length > 0) {
						this.logResponse("Preparing PostData", "Info");
						this.http3.SendBody(at, new MemoryByteSource(this.postData), true);
					}

					if (this.esu != null) {
						this.http3.SendBody(at, this.esu, this.eqq);

						if (this.eqq) {
							// the source should not be re-used
							this.esu = null;
						}
					}
					else if (base.I != null && base.I.Length > 0) {
						try {
							this.http3.SendBody(at, (BodyStream) (Stream) new StreamWrapper(new FileByteSource(base.I)), true);
						} catch (IOException ex) {
							throw new PgpException(ex, 151, "Cannot open AttachedFile: " + PgpException.c(ex));
						}
					}
				}
				else if (this.alwaysFireStartTransfer) {
					this.raiseStartTransfer(0);
				}

				this.logResponse("Request Sent", "Info");
				this.eh(true);

				while (this.isConnected() && this.responseState != 4) {
					this.processPending();
				}

			} catch (Exception bg) {
				// Any failure calls http3.Initialize() before rethrowing as PgpException.
				this.http3.Initialize();
				throw (new PgpException(bg));
			}

			try {
				if (at >= 0L) {
					this.http3.ResetStream(at);
				}

				// leave the connection open if set
				if (!this.keepAlive) {
					// Without keepAlive, http3.Suspend() is called after each request.
					this.http3.Suspend();
				}

				this.checkStatus();
			} finally {
				// notify the transfer of the last chunk
				if (((aq && this.redirectLocation.Length == 0) || this.alwaysFireStartTransfer)) {
					this.raiseEndTransfer(0);
				}
			}
		}


		/// <summary>
		/// Copies a body source to the connection. Reads use chunkSize when chunking with a
		/// positive size, else 8192 bytes; with chunking each read is framed as the size line from
		/// StringUtil.nO, CRLF, the data and CRLF. Failures become error 151 naming ao, e.g.
		/// "Cannot upload PostData: ...", and aq closes the source in finally, ignoring
		/// IOException.
		/// </summary>
		private void sendBodyStream(BodyStream ah, string ao, bool aq) {
			int at;

			try {
				at = 0;
				byte[] az = null;

				if (this.useChunkedEncoding && this.chunkSize > 0) {
					az = new byte[this.chunkSize];
				}
				else {
					az = new byte[8192];
				}

				this.logResponse("Sending Body", "Info");
				while ((at = ah.pm(az, 0, az.Length)) > 0) {
					if (this.useChunkedEncoding) {
						if (this.logLevel >= 3) {
							this.logRequest(StringUtil.nO(at) + "\r\n", "RequestBody");
						}

						this.R(StringUtil.nO(at) + "\r\n", 1);
					}

					if (this.logLevel >= 3) {
						this.logRequest(StringUtil.wN(az, 0, at), "RequestBody");
					}

					this.P(az, 0, at, 2);

					if (this.useChunkedEncoding) {
						if (this.logLevel >= 3) {
							this.logRequest("\r\n", "RequestBody");
						}

						this.Ar(ConfigurableBase.CrLfBytes, 1);
					}
				}
			} catch (Exception ba) {
				string bb = "Cannot upload " + ao + ": " + PgpException.c(ba);
				throw new PgpException(ba, 151, bb);
			} finally {
				if (aq) {
					try {
						ah.Yml(); // close the file stream
					} catch (IOException) {
					}
				}
			}
		}


		/// <summary>
		/// HTTP/2 counterpart of sendBodyStream: reads are sized by http2.F() and each is passed to
		/// http2.y as not the last frame, leaving the end-of-stream mark to the caller; errors and
		/// closing work the same way.
		/// </summary>
		private void sendHttp2BodyStream(BodyStream ah, string ao, bool aq) {
			int at;

			try {
				this.logResponse("Sending Body", "Info");
				at = 0;
				byte[] az = null;

				az = new byte[this.http2.F()];
				while ((at = ah.pm(az, 0, az.Length)) > 0) {
					if (this.logLevel >= 3) {
						this.logRequest(StringUtil.ny(StringUtil.K(8, az, 0, at, true)), "RequestBody");
					}

					this.http2.y(az, 0, at, false);
				}
			} catch (Exception ba) {
				string bb = "Cannot upload " + ao + ": " + PgpException.c(ba);
				throw new PgpException(ba, 151, bb);
			} finally {
				if (aq) {
					try {
						ah.Yml(); // close the file stream
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Returns the result of the second ao.c() call on the status line; any failure throws 163
		/// with the line quoted, so callers that can face an empty status line catch it.
		/// </summary>
		protected internal string parseStatusCode(string ah) {
			try {
				HeaderParser ao = new HeaderParser(ah);
				ao.c();
				return ao.c();
			} catch (Exception) {
				string at = "Http protocol error. Cannot parse status line";
				if (ah != null) {
					at += " \"" + ah + "\"";
				}
				at += ".";
				throw new PgpException(163, at);
			}
		}


		/// <summary>
		/// Finds the code inside ah and returns the text after it and one more character. If the
		/// code is "404" in "HTTP/1.1 404 Not Found", the text starts at 9 + 3 + 1 = 13, giving
		/// "Not Found"; any failure gives an empty string.
		/// </summary>
		protected internal string parseStatusDescription(string ah) {
			try {
				HeaderParser ao = new HeaderParser(ah);
				ao.c();
				string at = ao.c();

				return StringUtil.DB(ah, ah.IndexOf(at, StringComparison.Ordinal) + at.Length + 1);
			} catch (Exception) {
				return "";
			}
		}


		protected internal int getResponseState() {
			int ah = this.responseState;
			return ah;
		}


		protected internal int getTransferState() {
			int ah = this.transferEncoding;
			return ah;
		}


		protected internal virtual string formatHeaders(string ah) {
			string ao = ah;
			return ao;
		}


		/// <summary>
		/// Reads one HTTP/1.x reply after the request was sent; ah is the send failure, if any. It
		/// loops over status lines so 1xx interim replies are skipped, waits for receiveData to
		/// move responseState to 3, checks that a Content-Length or chunked body arrived in full,
		/// and finishes with checkStatus.
		/// </summary>
		private void readResponse(Exception ah) {
			try {
				// eqa.Yfo gets true here and false in finally, so the two calls always pair up.
				this.eqa.Yfo(true);
				this.responseState = 0;
				this.configureTransfer(true, 0);

				while (this.isConnected() && this.responseState == 0) {
					this.logResponse("Response Received", "Info");
					// The status line is read through H(0, GH()); the while loop repeats when
					// receiveData resets responseState to 0 after a 1xx reply.
					this.statusLine = this.H(0, this.GH());
					try {
						string ao = this.parseStatusCode(this.statusLine);
						string aq = this.parseStatusDescription(this.statusLine);
						this.ForwardNamedValue(this.getHttpVersion(), int.Parse(ao.Trim()), aq);

						this.logResponse("Status Line: " + this.statusLine, "Info");
					} catch (Exception) {
						this.responseState = 2;
						this.dataMode = 1;
						this.abortConnection(false);
						this.receiveData(StringUtil.DQ(this.statusLine + "\r\n", this.GH()), false);
						this.wr(ConfigurableBase.EmptyBytes);
						this.eh(true);

						while (this.isConnected() && this.responseState == 2) {
							this.processPending();
						}
						throw new PgpException(163, "Http protocol error. Cannot parse response code in \"" + ((BaseClient) this).V + "\".");
					}

					this.statusLine = ((BaseClient) this).V;
					this.transferredHeaders.Clear();
					this.headers.Clear();
					// State 1 makes receiveData treat incoming lines as headers until the blank
					// line.
					this.responseState = 1;
					this.eh(true);

					while (this.isConnected() && this.responseState == 1) {
						this.processPending();
					}
				}

				// A pending error from header handling is thrown only when sending succeeded; a
				// send failure is handled below instead.
				if (ah == null && this.PendingError != null) {
					throw this.PendingError;
				}

				while (this.isConnected()) {
					// A HEAD reply (action 3) is complete once its headers are read, even with a
					// Content-Length, because no body follows.
					if (this.responseState == 3 || (this.currentAction == 3 && this.responseState == 2)) {
						break;
					}
					this.processPending();
				}

				// If the connection closed before state 3, an unfinished chunked body gives 164
				// and a Content-Length body with bytes left gives 165; a body with no length
				// simply ends with the connection.
				if (!(this.responseState == 3 || (this.currentAction == 3 && this.responseState == 2))) {
					if (this.transferEncoding == 3 || this.transferEncoding == 2) {
						throw new PgpException(164, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
					}
					else if (this.transferEncoding == 1 && this.remainingBytes > 0L) {
						throw new PgpException(165, "Connection was closed before all data was received. Http response data is incomplete.");
					}
				}

				this.logResponse("Transfer Complete", "Info");
				this.logInfo("Response: " + this.statusLine + ", " + this.bytesReceived + " Bytes Transferred");

				// A send failure is rethrown only when no status line arrived; otherwise the reply
				// counts and checkStatus judges it.
				if (ah != null && StringUtil.qR(this.statusLine)) {
					throw new PgpException(ah);
				}
				this.checkStatus();
			} finally {
				this.eh(false);
				this.eqa.Yfo(false);

				int az = -1; // 0 is a valid status code returned so set the default to -1
				try {
					az = int.Parse(this.parseStatusCode(this.statusLine).Trim());
				} catch (Exception) {
				}

				// checkStatus throws for 401 and 407, which skips the EndTransfer after this
				// block, so it is raised here for them; successful replies get it after the block.
				// Both require redirectLocation to be empty.
				if ((az == 401 || az == 407) && this.redirectLocation.Length == 0) {
					this.raiseEndTransfer(1); // always notify the transfer of the response complete
				}
			}

			if (this.redirectLocation.Length == 0) {
				this.raiseEndTransfer(1); // always notify the transfer of the response complete
			}
		}


		// Parses the status line, and handles redirect info
		private void checkStatus() {
			// Raises the status as an error for performActionCore: 160 when a challenge came under
			// scheme 3 (none), 151 when a Range was sent but the reply is not 206, and for
			// anything outside 2xx and 101, 157 for 407 or 151 otherwise, carrying the text after
			// the first space, e.g. "HTTP protocol error. 302 Found.".
			string ah = this.parseStatusCode(this.statusLine);

			if (this.serverAuthenticate.Length > 0 && this.authScheme == 3) {
				throw new PgpException(160, "Server requires authentication and AuthScheme was set to authNone.");
			}
			else if (this.proxyAuthenticate.Length > 0 && this.proxy.GetAuthMethod() == 3) {
				throw new PgpException(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
			}
			if (this.range.Length > 0 && !ah.Equals("206")) {
				string ao = "HTTP protocol error. " + ah + " " + this.parseStatusDescription(this.statusLine);
				throw new PgpException(151, ao);
			}
			if (!(ah.StartsWith("2", StringComparison.Ordinal) || ah.Equals("101"))) {
				// 304 and 305 on GET or HEAD are not followed, so a recorded Location is dropped.
				if ((this.currentAction == 1 || this.currentAction == 3) && (ah.Equals("304") || ah.Equals("305"))) {
					this.redirectLocation = "";
				}

				// 303, and 302 when getOn302Redirect is set, turn the next attempt into a GET: the
				// action becomes 1, postData is emptied, a non-GET override is cleared, and the
				// upload stream is closed when eqq allows and then dropped.
				if (ah.Equals("303") || (ah.Equals("302") && this.getOn302Redirect)) {
					this.currentAction = 1;
					this.postData = ConfigurableBase.EmptyBytes;

					if (this.requestMethodOverride.Length > 0 && !StringUtil.DP(this.requestMethodOverride, "GET")) {
						this.setRedirectMethod(""); // if we need to redirect with a GET
					}

					if (this.eqq && this.esu != null) {
						try {
							this.esu.Yml();
						} catch (IOException) {
						}
					}

					this.esu = null;
				}

				string at = "HTTP protocol error. " + StringUtil.DB(this.statusLine, this.statusLine.IndexOf(' ') + 1) + ".";
				if (ah.Equals("407")) {
					throw new PgpException(157, "Proxy error: " + at);
				}
				throw new PgpException(151, at);
			}
		}


		/// <summary>
		/// Parses ah in radix ao, base 10 through long.Parse and others through Convert.ToInt64;
		/// e.g. chunk size "1a" in radix 16 is 26. Negative results are rejected too, which catches
		/// "FFFFFFFFFFFFFFFF", read by Convert.ToInt64 as -1. Any failure throws 151.
		/// </summary>
		private long parseLength(string ah, int ao) {
			try {
				long aq = ao == 10 ? long.Parse(ah) : Convert.ToInt64(ah, ao);
				if (aq >= 0L) {
					return aq;
				}
			} catch (Exception) {
			}

			string at = "HTTP protocol error. Value " + ah + " not valid.";
			throw new PgpException(151, at);
		}


		/// <summary>
		/// Any non-empty challenge sets connectionOriented so the next request keeps the
		/// connection. For NTLM or Negotiate the first value from the parser becomes ntlmScheme and
		/// a second one, when aq.w() reports one, becomes ntlmChallenge; a bare "Negotiate" clears
		/// the challenge.
		/// </summary>
		private void parseAuthChallenge(string ah) {
			if (ah.Length == 0) {
				return;
			}

			this.connectionOriented = true;
			string ao = ah.ToLower(CultureInfo.InvariantCulture);
			if (ao.StartsWith("ntlm", StringComparison.Ordinal) || ao.StartsWith("negotiate", StringComparison.Ordinal)) {
				HeaderParser aq = new HeaderParser(ah);
				this.ntlmScheme = aq.c();
				if (aq.w()) {
					// set challenge message
					this.ntlmChallenge = aq.c();
				}
				else {
					this.ntlmChallenge = ""; // clear challenge message
				}
			}
		}


		private void processHeader(string ah, string ao) {
			// Every header is recorded through addHeader first; names are then lower-cased and
			// matched with StartsWith, so a longer name with the same prefix is handled the same
			// way.
			this.addHeader(ah, ao);

			ah = ah.ToLower(CultureInfo.InvariantCulture);

			// :status arrives in HTTP/2 and HTTP/3 header lists; it is turned into an HTTP/1-style
			// status line with text from StatusText.b so later parsing works unchanged.
			if (ah.Equals(":status")) {
				int aq = int.Parse(ao.Trim());
				string at = StatusText.b(aq);
				this.statusLine = "HTTP/" + this.getHttpVersion() + " " + ao + " " + at;
				this.ForwardNamedValue(this.getHttpVersion(), aq, at);
			}
			else if (ah.StartsWith("location", StringComparison.Ordinal) && this.followRedirects != 0) {
				try {
					if (this.parseStatusCode(this.statusLine).StartsWith("3", StringComparison.Ordinal)) {
						this.redirectLocation = ao;
					}
				} catch (PgpException) {
				}
			}

			else if (ah.StartsWith("www-authenticate", StringComparison.Ordinal)) {
				string ba = ao.ToLower(CultureInfo.InvariantCulture);

				// Scheme 7 accepts any challenge type; otherwise only the one for the configured
				// scheme is kept. With several WWW-Authenticate headers each match overwrites
				// serverAuthenticate, so the last wins, and digest challenges go to
				// digest.ParseChallenge instead of parseAuthChallenge.
				if ((this.authScheme == 7 || this.authScheme == 0) && ba.IndexOf("basic", StringComparison.Ordinal) > -1) {
					this.serverAuthenticate = ao;
					this.parseAuthChallenge(this.serverAuthenticate);
				}
				else if ((this.authScheme == 7 || this.authScheme == 1) && ba.IndexOf("digest", StringComparison.Ordinal) > -1) {
					this.serverAuthenticate = ao;
					this.digest.ParseChallenge(this.serverAuthenticate);
				}
				else if ((this.authScheme == 7 || this.authScheme == 4) && ba.IndexOf("ntlm", StringComparison.Ordinal) > -1) {
					this.serverAuthenticate = ao;
					this.parseAuthChallenge(this.serverAuthenticate);
				}
				else if ((this.authScheme == 7 || this.authScheme == 5) && ba.IndexOf("negotiate", StringComparison.Ordinal) > -1) {
					this.serverAuthenticate = ao;
					this.parseAuthChallenge(this.serverAuthenticate);
				}
				else if (this.allowNtlmFallback && this.authScheme == 5 && StringUtil.qR(this.serverAuthenticate) && ba.IndexOf("ntlm", StringComparison.Ordinal) > -1) {
					this.serverAuthenticate = ao;
					if (this.authorization.ToLower(CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal)) {
						// remove existing Kerberos authentication data
						this.authorization = "";
					}
					this.parseAuthChallenge(this.serverAuthenticate);
				}
			}
			else if (ah.StartsWith("proxy-authenticate", StringComparison.Ordinal)) {
				int bb = this.proxy.GetAuthMethod();
				string ba = ao.ToLower(CultureInfo.InvariantCulture);

				// Proxy method 6 accepts any type, and method 4 takes NTLM and Negotiate
				// challenges alike.
				if ((bb == 6 || bb == 0) && ba.IndexOf("basic", StringComparison.Ordinal) > -1) {
					this.proxyAuthenticate = ao;
					this.parseAuthChallenge(this.proxyAuthenticate);
				}
				else if ((bb == 6 || bb == 1) && ba.IndexOf("digest", StringComparison.Ordinal) > -1) {
					this.proxyAuthenticate = ao;
					this.proxyDigest.ParseChallenge(this.proxyAuthenticate);
				}
				else if ((bb == 6 || bb == 4) && (ba.IndexOf("ntlm", StringComparison.Ordinal) > -1 || ba.IndexOf("negotiate", StringComparison.Ordinal) > -1)) {
					this.proxyAuthenticate = ao;
					this.parseAuthChallenge(this.proxyAuthenticate);
				}
			}
			else if (this.allowCompression && ah.StartsWith("content-encoding", StringComparison.Ordinal)) {
				string ba = ao.ToLower(CultureInfo.InvariantCulture);
				if (ba.IndexOf("gzip", StringComparison.Ordinal) > -1) {
					this.compression.R("gzip");
				}
				else if (ba.IndexOf("deflate", StringComparison.Ordinal) > -1) {
					this.compression.R("deflate");
				}
			}
			else if (ah.StartsWith("content-length", StringComparison.Ordinal) && this.transferEncoding == 0) {
				try {
					this.remainingBytes = this.parseLength(ao.Trim(), 10);
					this.eta[1].h = this.remainingBytes;
					this.transferEncoding = 1;
				} catch (PgpException ca) {
					this.ReportError(ca);
					try {
						this.setConnected(false);
					} catch (PgpException) {
					}
					this.SetError(ca);
				}
			}
			else if (ah.StartsWith("transfer-encoding", StringComparison.Ordinal)) {
				// Only a value that StringUtil.DP matches with "chunked" as a whole selects
				// chunked mode.
				if (StringUtil.DP(ao.Trim(), "chunked")) {
					this.transferEncoding = 2;
				}
			}
			else if (ah.StartsWith("content-type", StringComparison.Ordinal)) {
				// Parameters are cut at the first ';', e.g. "text/html; charset=utf-8" is stored
				// as "text/html".
				int bd = ao.IndexOf(";", StringComparison.Ordinal);
				if (bd == -1) {
					// attributes may exist after content type
					bd = ao.Length;
				}
				this.returnedContentType = StringUtil.wt(ao, 0, bd); // store without attributes
			}

			else if (ah.StartsWith("set-cookie", StringComparison.Ordinal)) {
				// A null result from Cookie.x means the header is ignored.
				Cookie be = Cookie.x(ao);
				if (be != null) {
					this.addCookie(be);
				}
			}
		}


		/// <summary>
		/// Handles one HTTP/1.x unit from the connection according to responseState and
		/// transferEncoding: a header line, a chunk size line, trailer lines, chunk terminator
		/// bytes or body bytes. The unit length is esk when base.tD is true, else the array length,
		/// and ao gates the chunk-size branch. While HTTP/2 is in use every unit goes to http2
		/// instead.
		/// </summary>
		public override void receiveData(byte[] ah, bool ao) {
			int aq = base.tD ? this.esk : ah.Length;

			if (this.httpVersion.Equals("2.0") && this.negotiatedHttpVersion.Equals("2.0")) {
				this.http2.R(ah, aq, ao);
				return;
			}

			// In state 1 a non-empty unit is a header line, stored in transferredHeaders with CRLF
			// added and passed to processHeader; an empty unit ends the headers.
			if (this.responseState == 1) {
				if (aq > 0) {
					this.transferredHeaders.PutRange(ah, 0, aq).Append(ConfigurableBase.CrLfBytes); // store header in a buffer

					string ah_ = StringUtil.wM(ah, 0, aq);
					string at = HeaderReader.ExtractName(ah_);
					string az = HeaderReader.ExtractValue(ah_);
					this.logRequest(ah_, "ResponseHeaders");
					this.processHeader(at, az);
				}
				else {
					try {
						// An empty status line, or a 1xx reply other than 101, is interim: framing
						// and state go back to 0 so readResponse reads the next status line.
						if (!(this.statusLine.Length != 0 && (!this.parseStatusCode(this.statusLine).StartsWith("1", StringComparison.Ordinal) || this.parseStatusCode(this.statusLine).StartsWith("101", StringComparison.Ordinal)))) {
							// 1XX informational header: continue listening for the final response header
							this.transferEncoding = 0;
							this.responseState = 0;
							this.eh(false);

							return;
						}
					} catch (PgpException ba) {
						this.ReportError(ba);
					}

					int az = int.Parse(this.parseStatusCode(this.statusLine).Trim());
					// Bodies of 401 and 407 raise no data events unless
					// fireTransferForProxyAuthErrors is set.
					this.suppressDataEvents = (az == 401 || az == 407) && !this.fireTransferForProxyAuthErrors;
					// A body follows unless Content-Length is 0 or the status is 204, 304 or 101.
					if (!(this.transferEncoding == 1 && this.remainingBytes == 0L) && az != 204 && az != 304 && az != 101) {
						this.responseState = 2;
						// data coming after header
						if (this.redirectLocation.Length == 0) {
							bool bd = base.s();
							// dataMode 2 applies only for 200, 201 or 206, or when a Range was
							// requested; other statuses keep the body in transferredData.
							if (!(az == 200 || az == 201 || (az == 206 || this.range.Length != 0))) {
								bd = false;
							}

							if (bd) {
								this.dataMode = 2;
								if (base.V.Length > 0) {
									try {
										this.w(this.getLocalFileOffset());
									} catch (PgpException be) {
										this.SetError(be);
										this.ReportError(be);
									}
								}
							}
							else {
								this.dataMode = 1;
							}

							this.raiseStartTransfer(1);
						}

						// For non-chunked bodies the first read is sized to the smaller of
						// remainingBytes and Db(); chunked bodies keep the configureTransfer(true,
						// 0) setting from readResponse so the size line comes next.
						if (this.transferEncoding != 2) {
							if (this.transferEncoding == 1 && this.remainingBytes < this.Db()) {
								this.configureTransfer(false, this.remainingBytes);
							}
							else {
								this.configureTransfer(false, this.Db());
							}
						}
					}
					else {
						if (this.transferEncoding == 1 && this.remainingBytes == 0L && this.alwaysFireStartTransfer) {
							this.raiseStartTransfer(1);
						}

						this.responseState = 3; // no body

						this.configureTransfer(true, 0L);
					}
				}
			}
			else if (this.responseState == 2) {
				if (this.transferEncoding == 2 && ao) {
					if (aq > 0) {
						try {
							string be = StringUtil.wM(ah, 0, aq).Trim();
							this.logRequest(be, "ResponseBody");
							int bd = be.IndexOf(";", StringComparison.Ordinal);

							// make sure we ignore any chunk extensions
							if (bd > 0) {
								be = StringUtil.wt(be, 0, bd);
							}

							this.remainingBytes = this.parseLength(be, 16);
							if (this.remainingBytes == 0L) {
								this.transferEncoding = 4;
							}
							else {
								this.transferEncoding = 3;
								this.configureTransfer(false, this.remainingBytes);
							}
						} catch (PgpException bf) {
							try {
								this.N(false, false);
							} catch (PgpException) {
							}
							this.SetError(bf);
						}
					}
					else {
						PgpException bf = new PgpException(164, "Illegal or missing hexadecimal sequence in chunked-encoding.");

						this.raiseFailure(bf.w(), bf.N());
						this.SetError(bf);
					}
				}
				else if (this.transferEncoding == 4) {
					if (aq > 0) {
						this.transferredHeaders.PutRange(ah, 0, aq).Append(ConfigurableBase.CrLfBytes);

						string ah_ = StringUtil.wM(ah, 0, aq);
						string at = HeaderReader.ExtractName(ah_);
						string az = HeaderReader.ExtractValue(ah_);

						this.logRequest("Header: " + ah_, "ResponseHeaders");

						if (this.redirectLocation.Length == 0) {
							this.addHeader(at, az);
						}
					}
					else {
						this.responseState = 3;
					}
				}
				else if (this.transferEncoding == 5) {
					// expecting the CRLF that terminates a chunk
					this.remainingBytes -= ((int) Math.Min(aq, this.remainingBytes));

					if (aq == 1) {
						this.chunkTerminator[1 - ((int) this.remainingBytes)] = ah[0];
					}

					if (aq > 1) {
						this.chunkTerminator[0] = ah[0];
						this.chunkTerminator[1] = ah[1];
					}

					this.updateExpectedData();
				}
				else {
					if (this.redirectLocation.Length == 0) {
						int aq2 = aq;

						if (this.transferEncoding == 3 || this.transferEncoding == 1) {
							// no need to download more than you have to
							aq2 = ((int) Math.Min(aq2, this.remainingBytes));
							this.remainingBytes -= aq2;
						}

						int be = aq2;

						//handling of compressed data
						if (this.compression.y() != null) {
							bool bf = this.compression.U(ah, 0, aq);

							if (!bf) {
								this.updateExpectedData();
								return;
							}
							
							ah = this.compression.F();
							aq = this.compression.s();

							if (!base.tD) {
								if (ah.Length != aq) {
									ah = this.compression.L();
								}
							}
						}

						this.bytesReceived += be;
						this.userBytesReceived += ah.Length;

						if (this.logLevel >= 3) {
							this.logRequest(StringUtil.DT(ah, aq), "ResponseBody");
						}

						if (this.dataMode == 1) {
							be = aq;
							if (this.transferredDataLimit > 0L) {
								be = Math.Min(be, (int) (this.transferredDataLimit - this.transferredData.GetLength()));
							}
							if (be > 0) {
								this.transferredData.PutRange(ah, 0, be);
							}

							if (base.tD) {
								this.lastChunkSize = aq;
							}

							if (!this.suppressDataEvents && aq > 0) {
								// not an authentication request. send the data to the app
								this.raiseTransferData(1, this.bytesReceived, ah);
							}
						}
						else if (this.dataMode == 2) {
							try {
								this.N(ah, 0, aq, ConfigurableBase.EmptyBytes);

								if (!this.suppressDataEvents && aq > 0) {
									// not an authentication request. send the data to the app
									this.raiseTransferData(1, this.bytesReceived, ConfigurableBase.EmptyBytes);
								}
							} catch (PgpException fh) {
								this.dataMode = 0;
								this.SetError(fh);
								this.ReportError(fh);
							}
						}
					}
					else {
						if (this.transferEncoding == 3 || this.transferEncoding == 1) {
							// no need to download more than you have to
							this.remainingBytes -= ((int) Math.Min(aq, this.remainingBytes));
						}

						this.bytesReceived += aq;
						this.userBytesReceived += aq;

						if (this.logLevel >= 3) {
							this.logRequest(StringUtil.DT(ah, aq), "ResponseBody");
						}
					}

					this.updateExpectedData(); // re-evaluate
				}
			}
		}


		public void handleTunnelEvent(int ah, object ao) {
			if (ah == 0) {
				string aq = (string) ((ObjectList) ao)[0];
				string at = (string) ((ObjectList) ao)[1];
				byte[] az = StringUtil.nU(aq + ":" + at);
				this.transferredHeaders.Put(az).Append(ConfigurableBase.CrLfBytes);

				if (this.logLevel >= 3) {
					this.logRequest(StringUtil.ny(az), "ResponseHeaders");
				}
				this.processHeader(aq, at);
			}
			else if (ah == 1) {
				this.logResponse("Response: " + this.statusLine, "Info");

				int ba = int.Parse(this.parseStatusCode(this.statusLine).Trim());
				this.suppressDataEvents = (ba == 401 || ba == 407) && !this.fireTransferForProxyAuthErrors;

				if (!(!(this.transferEncoding == 1 && this.remainingBytes == 0L) && ba != 204 && ba != 304 && ba != 101)) {
					if (this.transferEncoding == 1 && this.remainingBytes == 0L && this.alwaysFireStartTransfer) {
						this.raiseStartTransfer(1);
					}
					this.responseState = 3; // no body
				}

				if (this.redirectLocation.Length == 0) {
					bool bb = base.s();
					switch (ba) {
						case 200:
						case 206:
							break;
						default:
							if (this.range.Length == 0) {
								bb = false;
							}
							break;
					}

					if (bb) {
						this.dataMode = 2;
						if (base.V.Length > 0) {
							try {
								this.w(this.getLocalFileOffset());
							} catch (PgpException be) {
								this.SetError(be);
								this.ReportError(be);
							}
						}
					}
					else {
						this.dataMode = 1;
					}

					this.raiseStartTransfer(1);
				}
			}
			else if (ah == 2) {
				byte[] be = (byte[]) ao;

				if (this.redirectLocation.Length == 0) {
					int bd = be.Length;
					int bf = be.Length;
					if (this.compression.y() != null) {
						// Only the data is gzipped or deflated
						this.compression.U(be, 0, be.Length);
						be = this.compression.F();
						bf = this.compression.s();

						if (!base.tD) {
							if (be.Length != bf) {
								be = this.compression.L();
							}
						}

					}

					if (this.logLevel >= 3) {
						this.logRequest(StringUtil.DT(be, bf), "ResponseBody");
					}

					this.bytesReceived += bd;
					this.userBytesReceived += (this.compression.y() != null && bf > 0) ? bf : bd;

					if (this.dataMode == 1) {
						int bg = bf;
						if (this.transferredDataLimit > 0L) {
							bg = Math.Min(bg, (int) (this.transferredDataLimit - this.transferredData.GetLength()));
						}
						if (bg > 0) {
							this.transferredData.PutRange(be, 0, bg);
						}

						if (base.tD) {
							this.lastChunkSize = bf;
						}

						if (!this.suppressDataEvents && bf > 0) {
							// not an authentication request. send the data to the app
							this.raiseTransferData(1, this.bytesReceived, be);
						}
					}
					else if (this.dataMode == 2) {
						try {
							this.N(be, 0, bf, ConfigurableBase.EmptyBytes);

							if (!this.suppressDataEvents && bf > 0) {
								// not an authentication request. send the data to the app
								this.raiseTransferData(1, this.bytesReceived, ConfigurableBase.EmptyBytes);
							}
						} catch (PgpException fh) {
							this.dataMode = 0;
							this.SetError(fh);
							this.ReportError(fh);
						}
					}
				}
				else {
					this.bytesReceived += be.Length;
					this.userBytesReceived += be.Length;
				}
			}
			else if (ah == 3) {
				this.responseState = 4; //Done

				this.logResponse("Response Received", "Info");

				this.logInfo("Response:" + this.statusLine + ", " + this.getTransferredData().Length + " Bytes Transferred");

				this.raiseEndTransfer(1); // always notify the transfer of the response complete
			}
		}


		// called when more data is expected
		private void updateExpectedData() {
			PgpException ah;
			int ao = this.transferEncoding;
			switch (ao) {
				case 3:
					if (this.remainingBytes != 0L) {
						if (this.remainingBytes < this.Db()) {
							this.configureTransfer(false, this.remainingBytes);
						}

						break;
					}
					this.transferEncoding = 5;
					this.remainingBytes = 2L;
					this.chunkTerminator = new byte[2];
					this.configureTransfer(false, 2L);
					break;
				
				case 1:
					if (this.remainingBytes != 0L) {
						if (this.remainingBytes < this.Db()) {
							this.configureTransfer(false, this.remainingBytes);
						}
						break;
					}
					//Done with reply
					this.responseState = 3;
					this.configureTransfer(true, 0L);
					break;
				
				case 5:
					if (this.remainingBytes == 0L) {
						if (!ByteBuffer.ContentEquals(this.chunkTerminator, ConfigurableBase.CrLfBytes)) {
							ah = new PgpException(164, "Malformed encoding found in chunked-encoding.");
							this.raiseFailure(ah.w(), ah.N());
							this.SetError(ah);
						}
						this.transferEncoding = 2;
						this.configureTransfer(true, 0L);
					}
					else {
						if (this.remainingBytes < this.Db()) {
							this.configureTransfer(false, this.remainingBytes);
						}
					}

					break;
			}
		}


		protected internal void configureTransfer(bool ah, long ao) {
			bool aq = this.DK();
			this.eh(false);
			this.abortConnection(ah);
			this.wr(ah ? ConfigurableBase.CrLfBytes : ConfigurableBase.EmptyBytes);
			this.eqa.YfS((int) ao);
			this.eh(aq);
		}


		//*************************************************************************
		// OTHER UTILITY METHODS


		protected internal virtual void reinitialize() {
			this.resetRequestState();
		}


		private long getLocalFileOffset() {
			if (this.append) {
				try {
					FilePath ah = new FilePath(base.V);
					return ah.L() ? ah.T() : 0L;
				} catch (Exception) {
					return 0L;
				}
			}
			return 0L;
		}

		// perform resetting
		private void resetRequestState() {
			if (!this.preserveConnection) {
				this.port = this.defaultPort;
				this.urlScheme = this.defaultScheme;
				this.urlServer = "";
			}

			//upload data and other options
			this.postData = ConfigurableBase.EmptyBytes;
			this.url = this.urlPath = this.contentType = this.returnedContentType = this.accept = this.fromHeader = this.ifModifiedSince = this.referer = this.pragma = this.otherHeaders = this.statusLine = base.I = base.V = this.requestMethodOverride = this.redirectLocation = this.range = this.requestMethod = "";

			// authentication
			this.digest.ResetAll();
			this.proxyDigest.ResetAll();
			this.connectionOriented = this.authScheme == 4 || this.authScheme == 5;
			
			this.ntlmChallenge = this.serverAuthenticate = this.proxyAuthenticate = "";
			this.authRetryCount = 0;
			this.proxy.SetUserName("");
			this.proxy.SetPassword("");
			this.proxy.authorizationHeader = "";

			if (!(this.kerberos != null && this.kerberos.ra() && this.preAuthenticate)) {
				this.user = this.password = "";
			}

			this.authorization = "";
			this.cookies.Clear();
			this.headers.Clear();

			if (!this.preserveConnection) {
				this.http2.Z();
				if (this.http3 != null) {
					this.http3.Initialize();
				}
			}

			this.compression.U();
		}



		private BodyStream getCompressedStream() {
			if (this.compression.K() == null) {
				try {
					BodyStream ah = this.esu;
					bool ao = this.eqq;

					if (ah == null && !StringUtil.qR(base.I)) {
						ah = (BodyStream) (Stream) new StreamWrapper(new FileByteSource(base.I));
						ao = true;
					}

					try {
						this.compression.R(this.postData, ah, this.useChunkedEncoding);
					} finally {
						if (ao && !this.useChunkedEncoding) { // if chunked, the stream is only used at the end
							try {
								ah.Yml();
							} catch (Exception) {
							}
						}
					}
				} catch (Exception at) {
					this.raiseFailure(305, "Faield to compress the post data: " + PgpException.c(at));
					return null;
				}
			}

			return this.compression.K();
		}


		private int getCompressedLength() {
			try {
				BodyStream ah = this.getCompressedStream();

				return ah == null ? 0 : ah.Ymn();
			} catch (Exception) {
				return 0;
			}
		}


		public virtual int getActionState() {
			int ah = this.currentAction;
			return ah;
		}


		internal override void resetTransfer() {
			base.resetTransfer();
			this.remainingBytes = 0L;
			this.bytesReceived = 0L;
			this.userBytesReceived = 0L;
			this.transferEncoding = 0;
			this.dataMode = 0;
			if (this.transferredRequest != null) {
				this.transferredRequest.Reset();
			}
		}



		public bool isIdle() {
			bool ah = this.currentAction == 0;
			return ah;
		}


		private bool handleRedirect(int ah) {
			if (this.redirectLocation.Length != 0) {
				bool ao = false;
				switch (this.followRedirects) {
					case 1:
						ao = true;
						break;
					case 2:
						string[] aq = new string[] {this.urlScheme};
						string[] at = new string[] {this.urlServer};
						int[] az = new int[] {this.port};
						string[] ba = new string[] {this.urlPath};
						string[] bb = new string[] {this.user};
						string[] bd = new string[] {this.password};
						this.parseUrl(this.redirectLocation, aq, at, ba, bb, bd, az, true);

						ao = StringUtil.DP(this.urlScheme, aq[0]);
						break;

					default:
						ao = false;
						break;
				}
				if (ao) {
					if (ah > 0) {
						bool[] be = new bool[] {true};
						this.raiseRedirectEvent(this.redirectLocation, be);
						if (be[0]) {
							this.SetError(null);
							this.applyUrl(this.redirectLocation, true);
							this.processPending();
						}

						return be[0];
					}
					this.SetError(null);
					this.SetError(new PgpException(310, "There were too many redirects."));

					return false;
				}
			}
			else {
				string bf = "";
				try {
					bf = this.parseStatusCode(this.statusLine);
				} catch (Exception) {
				}

				if (this.followRedirects != 0 && (this.currentAction == 1 || this.currentAction == 3 || this.currentAction == 2) && bf.StartsWith("3", StringComparison.Ordinal) && !bf.Equals("304") && !bf.Equals("305")) {
					this.SetError(null);
					this.SetError(new PgpException(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));

				}
			}
			return false;
		}

		private bool handleAuthChallenge(bool[] ah) {

			bool ao = false;

			if (!(this.serverAuthenticate.Length == 0 && this.proxyAuthenticate.Length == 0)) {
				bool aq = this.serverAuthenticate.Length == 0;
				string at = aq ? this.proxyAuthenticate.ToLower(CultureInfo.InvariantCulture) : this.serverAuthenticate.ToLower(CultureInfo.InvariantCulture);
				int az = aq ? this.proxy.GetAuthMethod() : this.authScheme;
				switch (az) {
					case 1:
						// digest - try everytime regardless of stale=false
						if (at.StartsWith("digest", StringComparison.Ordinal)) {
							if (this.authRetryCount == 0) {
								this.SetError(null);
								ao = true;
							}
						}

						break;

					case 4:
					case 5:
						if (at.StartsWith("ntlm", StringComparison.Ordinal) || at.StartsWith("negotiate", StringComparison.Ordinal)) {
							if (aq) {
								if (this.proxy.authorizationHeader.Length == 0 || this.ntlmChallenge.Length != 0) {
									this.SetError(null);
									ao = true;
								}

								HeaderField cs = HeaderReader.FindHeader(this.headers, "Proxy-Connection");
								ah[0] = (cs != null && StringUtil.DP(cs.g(), "close"));
							}
							else {
								if (this.authorization.Length == 0 || this.ntlmChallenge.Length != 0) {
									if (NtlmAuthenticator.L(this.authorization)) {
										break;
									}

									this.SetError(null);
									ao = true;
									ah[0] = false;
								}
							}
						}
						break;
				}
			}
			return ao;
		}


		// just a wrapper based off SendRequest (Interrupt and Timeout reside here)
		public virtual void performAction(int ah) {
			try {
				this.performActionCore(ah);
			} finally {
				this.authRetryCount = 0; // reset retry counter
			}
		}

		public void performActionCore(int ah) {
			if (ah == 0) {
				this.InterruptInternal();
				return;
			}

			if (this.currentAction != 0) {
				throw new PgpException(143, "Busy performing other action.");
			}

			this.logResponse("URL: " + this.getUrl(), "Info");
			this.logRequest("UseFIPSCompliantAPI: " + ConfigurableBase.UseFipsCompliant, "Info");

			this.currentAction = ah;

			int ao = this.maxRedirectAttempts;
			bool aq = false;

			try {
				while (true) {
					this.resetTransfer();
					this.headers.Clear();
					this.compression.U();

					this.statusLine = "";
					this.redirectLocation = "";
					this.returnedContentType = "";

					this.responseState = 0;
					this.transferredHeaders.Clear();
					this.resetTransferredData();

					try {
						if (this.currentAction != 4) {
							this.computeAuthorization(true);
							this.computeProxyAuthorization();
						}

						if (this.currentAction != 4 && this.serverAuthenticate.Length > 0 && this.authorization.Length == 0) {
							string bg = "Server requires authentication but valid authorization credentials could not be found.";
							this.SetError(new PgpException(160, bg));
						}
						else if (this.currentAction != 4 && this.proxyAuthenticate.Length > 0 && this.proxy.authorizationHeader.Length == 0) {
							string bg = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
							this.SetError(new PgpException(160, bg));
						}
						else {
							switch (this.currentAction) {
								case 1:
									this.sendHttp("GET", false);
									break;

								case 2:
									this.sendHttp("POST", true);
									break;

								case 3:
									this.sendHttp("HEAD", false);
									break;

								case 4:
									this.reinitialize();
									return;
								case 5:
									this.sendHttp("PUT", true);
									break;

								case 6:
									this.sendHttp("DELETE", false);
									break;
							}
						}

					} catch (PgpException az) {
						this.SetError(new PgpException(az));
					}

					if (this.retryErrorCodes.Length > 0 && this.retryErrorCodes.Contains(this.parseStatusCode(this.statusLine)) && this.allowHttpFallback) {
						if (this.getAuthScheme() == 5) {
							if (this.authorization.ToLower(CultureInfo.InvariantCulture).StartsWith("negotiate", StringComparison.Ordinal)) {
								// remove negotiate kerberos data
								this.authorization = "";
							}
							this.serverAuthenticate = "NTLM";
						}
					}

					bool ba = this.keepAlive;
					if (ba) {
						HeaderField bb = HeaderReader.FindHeader(this.headers, "Connection");
						ba = (bb == null) || !StringUtil.DP(bb.g(), "close");
					}

					bool[] bd = new bool[] { !ba };
					bool be = false;
					bool bf = false;
					if (this.PendingError != null) {
						switch (this.PendingError.w()) {
							case 151:
							case 157:
							case 32000:
								if (this.handleRedirect(ao)) {
									ao = ao - 1;
									this.authRetryCount = 0;
									be = true;
								}
								else {
									if (this.handleAuthChallenge(bd)) {
										this.authRetryCount++;
										be = true;
										bf = true;
									}
								}

								break;

							case 201:
								bd[0] = true;
								break;
						}
					}

					aq = !ba && !bd[0] && !bf;

					if (bd[0]) {
						this.N(false, false);
						aq = true;
					}

					if (aq) {
						while (this.isConnected() || (base.o != null && base.o.R())) {
							this.processPending();
						}
					}

					if (be) {
						continue;
					}

					break;
				}
			} finally {
				if (aq) {
					this.Gy();
				}
				this.currentAction = 0;
				this.RestoreMasterThread();
				this.redirectLocation = "";
				this.serverAuthenticate = "";
				this.proxyAuthenticate = "";
				this.compression.U();
				base.GetError();
			}

			this.ThrowPendingErrors();

		}




		public virtual string getUrl() {
			string ah = this.url;
			return ah;
		}


		public virtual void setUrl(string ah) {
			this.applyUrl(ah, false);
		}


		private void applyUrl(string ah, bool ao) {
			int[] aq = new int[] {0};
			string[] at = new string[] {""};
			string[] az = new string[] {""};
			string[] ba = new string[] {""};
			string[] bb = new string[] {""};
			string[] bd = new string[] {""};
			
			string be = this.urlServer;
			int bf = this.port;

			if (ah.Length == 0) {
				this.url = "";
				this.urlScheme = this.defaultScheme;
				this.urlServer = "";
				this.port = this.defaultPort;
				this.urlPath = "";
				this.user = "";
				this.password = "";
			}
			else {
				if (ao) {
					if (!this.allowIdenticalRedirectUrl && ah.Equals(this.url)) {
						this.N(false, false);
						string bg = "Attempting to redirect to identical URL.  Aborting connection.";
						throw new PgpException(151, bg);
					}

					at[0] = this.urlScheme;
					az[0] = this.urlServer;
					aq[0] = this.port;
					ba[0] = this.urlPath;
				}
				else {
					string bg = ah.ToUpper(CultureInfo.InvariantCulture);
					if (bg.StartsWith(this.httpScheme + ":", StringComparison.Ordinal)) {
						this.defaultPort = 80;
					}
					else if (bg.StartsWith(this.httpsScheme + ":", StringComparison.Ordinal)) {
						this.defaultPort = 443;
					}
					aq[0] = this.defaultPort;
					at[0] = this.defaultScheme;
				}

				this.url = ah;
				this.parseUrl(ah, at, az, ba, bb, bd, aq, ao);
				this.urlPath = ba[0];

				bool serverChanged = false;
				if (!(StringUtil.DP(this.urlScheme, at[0]) && StringUtil.DP(this.urlServer, az[0]) && this.port == aq[0])) {
					this.N(false, false);
					serverChanged = true;
				}

				if (at[0].Length > 0) {
					this.urlScheme = at[0];
				}

				if (az[0].Length > 0) {
					this.setUrlServer(az[0]);
				}

				if (aq[0] != 0) {
					this.port = aq[0];
				}

				if (!(!serverChanged && this.reuseDigest)) {
					// clear digest since we are not using old session nonce
					this.digest.ResetAll();
				}

				this.proxyDigest.ResetAll();

				this.urlScheme = at[0];
				this.setUrlServer(az[0]);
				this.port = aq[0];

				// set authentication
				if ((ao && this.followRedirects != 1) || bb[0].Length > 0 || bd[0].Length > 0) {
					this.user = bb[0];
					this.password = bd[0];
				}

				if (!ao) {
					if (!(this.port == bf && StringUtil.DP(this.urlServer, be))) {
						this.removeExpiredCookies();
					}
				}

				if (!(this.port == bf && StringUtil.DP(this.urlServer, be))) {
					this.ntlmChallenge = this.serverAuthenticate = this.proxyAuthenticate = "";
				}

				this.computeAuthorization(false); // reset the state of the authorization string
				this.authRetryCount = 0; // reset retry counter
			}
		}


		// Operates with parsed ah which must be already in the server url format
		private void parseUrl(string ah, string[] ao, string[] aq, string[] at, string[] az, string[] ba, int[] bb, bool bd) {
			bool[] be = new bool[1];
			string[] bf = new string[] {""};

			StringUtil.A(ah, ao, aq, at, bf, az, ba, bb, be, bd, this.encodeQueryString, this.encodeRedirectLocation, this.encodeUrl, this.httpScheme, 80, this.httpsScheme, 443, this.Jn(), this.urlFormatter);
			if (be[0]) {
				this.XE(true);
			}

			if (bf[0].Length > 0) {
				at[0] = at[0] + "?" + bf[0];
			}
		}


		public void setUrlScheme(string ah) {
			this.urlScheme = StringUtil.s(ah);
		}


		public string getHost() {
			string ah = this.urlServer;
			return ah;
		}


		public void setHost(string ah) {
			string ao = this.urlServer;
			this.setUrlServer(ah != null ? ah : "");
			if (!StringUtil.DP(ao, this.urlServer)) {
				this.removeExpiredCookies();
			}
		}

		private void setUrlServer(string ah) {
			if (this.useIdns && !StringUtil.qx(ah)) {
				this.urlServer = StringUtil.Gi(ah);
			}
			else {
				this.urlServer = ah;
			}
		}

		public int getPort() {
			int ah = this.port;
			return ah;
		}


		public void setPort(int ah) {
			if (this.port != ah) {
				this.port = ah;
				this.removeExpiredCookies();
			}
		}


		public string getPath() {
			string ah = this.urlPath;
			return ah;
		}


		public ConnectionSettings getProxy() {
			ConnectionSettings ah = this.proxy;
			return ah;
		}


		public void setProxy(ConnectionSettings ah) {
			this.proxy = ah;
		}


		public byte[] getPostData() {
			byte[] ah = this.postData;
			return ah;
		}


		public void setPostData(byte[] ah) {
			this.postData = StringUtil.T(ah);
		}


		public void setPostDataRange(byte[] ah, int ao, int aq) {
			this.postData = StringUtil.w(ah, ao, aq);
		}


		public virtual string getContentType() {
			string ah = this.contentType;
			return ah;
		}


		public virtual void setContentType(string ah) {
			this.contentType = ah != null ? ah : "";
		}


		public string getReturnedContentType() {
			string ah = this.returnedContentType;
			return ah;
		}


		public bool isTransferredDataEnabled() {
			bool ah = this.transferredRequest != null;
			return ah;
		}


		public void enableTransferredRequest(bool ah) {
			if (ah) {
				this.transferredRequest = new ByteBuffer();
			}
			else {
				this.transferredRequest = null;
			}
		}


		public string getTransferredRequest() {
			string ah;
			if (this.transferredRequest == null) {
				ah = "";
			}
			else {
				ah = StringUtil.nR(this.transferredRequest.ToArray());
			}

			return ah;
		}


		public bool getAllowCompression() {
			bool ah = this.allowCompression;
			return ah;
		}


		public void setAllowCompression(bool ah) {
			this.allowCompression = ah;
		}


		public bool getUseChunkedEncoding() {
			bool ah = this.useChunkedEncoding;
			return ah;
		}


		public void setUseChunkedEncoding(bool ah) {
			this.useChunkedEncoding = ah;
		}


		public virtual string getAuthorization() {
			this.computeAuthorization(false);
			string ah = this.authorization;
			return ah;
		}


		private string maskPassword(string ah) {
			ByteBuffer2 ao = new ByteBuffer2();
			ao.j(ah.Length, 'x');
			string aq = ao.a();
			return aq;
		}


		private void computeProxyAuthorization() {
			if (!this.calculateAuthorization) {
				return;
			}

			string ah = "";
			switch (this.proxy.GetAuthMethod()) {
				case 0:
					// basic
					this.proxy.authorizationHeader = "";
					if (!(this.proxy.GetUserName().Length == 0 && this.proxy.GetPassword().Length == 0)) {
						ah = this.proxy.GetAuthMethodName();
						this.logResponse("Proxy AuthScheme: " + ah, "Info");
						this.proxy.authorizationHeader = "Basic " + StringUtil.O(1, this.proxy.GetUserName() + ":" + this.proxy.GetPassword());
					}

					break;

				case 1:
					// digest
					this.proxy.authorizationHeader = "";
					if (!((this.proxy.GetUserName().Length == 0 && this.proxy.GetPassword().Length == 0) || !(this.proxyAuthenticate.Length > 0))) {
						ah = this.proxy.GetAuthMethodName();
						this.logResponse("Proxy AuthScheme: " + ah, "Info");
						this.proxyDigest.SetCredentials(this.proxy.GetUserName(), this.proxy.GetPassword());
						this.proxyDigest.SetRequest(this.requestMethod, this.getPath(), this.getPostData());
						this.proxy.authorizationHeader = this.proxyDigest.BuildHeader();
					}

					break;

				case 4:
					// NTLM
					this.proxy.authorizationHeader = "";
					if (!((!this.proxyPreAuthenticate || this.ntlmChallenge.Length != 0) && this.proxyAuthenticate.Length == 0)) {
						ah = this.proxy.GetAuthMethodName();
						this.logResponse("Proxy AuthScheme: " + ah, "Info");
						this.proxy.authorizationHeader = this.ntlmScheme + " " + this.O(this.ntlmScheme, this.proxy.GetUserName(), this.proxy.GetPassword(), this.urlServer, this.ntlmChallenge);

						this.logResponse(this.a(), "ProxyRequest");
					}

					break;

				case 5:
					// Negotiate
					this.proxy.authorizationHeader = "";
					if (!(!this.proxyPreAuthenticate && this.proxyAuthenticate.Length == 0)) {
						ah = this.proxy.GetAuthMethodName();
						this.logResponse("Proxy AuthScheme: " + ah, "Info");
						string aq = this.proxy.GetDomain();
						if (StringUtil.qR(aq)) {
							// if user did not specify service name, use HTTP/Target
							aq = "HTTP/" + this.urlServer;
						}

						this.proxy.authorizationHeader = "Negotiate " + this.O("Negotiate", this.proxy.GetUserName(), this.proxy.GetPassword(), aq, this.ntlmChallenge);

						this.logResponse(this.a(), "ProxyRequest");
					}

					break;
			}

			if (!StringUtil.qR(ah)) {
				this.logResponse("Proxy Authorization: " + this.maskPassword(this.proxy.authorizationHeader), "Info");
				string aq = "Authenticating to Proxy: Server '" + this.proxy.GetServer() + "' on port " + this.proxy.c() + " with AuthScheme " + ah + ". User:'" + this.proxy.GetUserName() + "', Password:'" + this.maskPassword(this.proxy.GetPassword()) + "'";
				this.logResponse(aq, "Info");
			}
		}


		private void computeAuthorization(bool ah) {
			if (!this.calculateAuthorization) {
				return;
			}

			this.negotiateFinal = false;
			int ao = this.authScheme;
			if (this.allowNtlmFallback && ao == 5 && this.serverAuthenticate.ToLower(CultureInfo.InvariantCulture).IndexOf("ntlm", StringComparison.Ordinal) > -1) {
				// fall back from Negotiate to NTLM
				ao = 4;
			}

			if (!this.isConnected()) {
				this.ntlmChallenge = "";
			}

			switch (ao) {
				case 0:
					// basic
					this.authorization = "";
					if (!(this.user.Length == 0 && this.password.Length == 0)) {
						if (ah) {
							this.logResponse("AuthScheme: Basic", "Info");
						}

						this.authorization = "Basic " + StringUtil.O(1, this.user + ":" + this.password);
					}

					break;

				case 1:
					// digest
					this.authorization = "";
					if (!((this.user.Length == 0 && this.password.Length == 0) || !(this.serverAuthenticate.Length > 0 || this.reuseDigest))) {
						if (ah) {
							this.logResponse("AuthScheme: Digest", "Info");
						}

						this.digest.SetCredentials(this.user, this.password);
						this.digest.SetRequest(this.requestMethod, this.getPath(), this.getPostData());
						this.authorization = this.digest.BuildHeader();
					}

					break;

				case 4:
					// NTLM
					this.authorization = "";
					if (!((!this.preAuthenticate || this.ntlmChallenge.Length != 0) && !(this.serverAuthenticate.Length > 0))) {
						if (ah) {
							this.logResponse("AuthScheme: NTLM", "Info");
						}

						this.authorization = this.ntlmScheme + " " + this.O(this.ntlmScheme, this.user, this.password, this.urlServer, this.ntlmChallenge);

						if (ah) {
							this.logResponse(this.a(), "Info");
						}
					}

					break;

				case 5:
					// Negotiate
					this.authorization = "";
					if (!(!this.preAuthenticate && !(this.serverAuthenticate.Length > 0))) {
						if (ah) {
							this.logResponse("AuthScheme: Negotiate", "Info");
						}

						string aq = this.JS();
						if (aq == null || aq.Length == 0) {
							// if user did not specify service name, use HTTP/Target
							aq = "HTTP/" + this.urlServer;
						}

						if (this.useInternalKerberos || !StringUtil.qR(this.kerberos.U())) {
							if (StringUtil.qR(this.kerberos.U()) && StringUtil.qR(this.kerberos.g())) {
								this.kerberos.x(this.password);
							}

							this.kerberos.Q(aq);
							this.kerberos.c(this.user);
							if (!StringUtil.qR(this.esl)) {
								this.kerberos.j(this.esl);
							}
							else {
								this.kerberos.j(this.urlServer);
							}

							this.kerberos.v(true);
							this.kerberos.rD();
							this.authorization = StringUtil.nM(this.kerberos.O());
						}
						else {
							this.authorization = this.O("Negotiate", this.user, this.password, aq, this.ntlmChallenge);
							if (ah) {
								this.logResponse(this.a(), "Info");
							}
						}

						this.negotiateFinal = NtlmAuthenticator.s(this.authorization);
						this.authorization = "Negotiate " + this.authorization;
					}

					break;
			}

			if (ah) {
				string aq = this.formatHeaders(this.authorization);
				this.logResponse("Authorization: " + aq, "Info");
			}
		}


		public bool getEncodeUrl() {
			bool ah = this.encodeUrl;
			return ah;
		}


		public void setEncodeUrl(bool ah) {
			this.encodeUrl = ah;
		}


		public virtual string getUser() {
			string ah = this.user;
			return ah;
		}


		public virtual void setUser(string ah) {
			this.user = StringUtil.s(ah);
		}


		public virtual string getPassword() {
			string ah = this.password;
			return ah;
		}


		public virtual void setPassword(string ah) {
			this.password = StringUtil.s(ah);
		}


		//This also handles Kerberos token using AuthSchemeOption
		public virtual void setAuthorizationHeader(string ah) {
			this.authorization = StringUtil.s(ah);
			if (!(this.authScheme == 2 || this.authScheme == 6)) {
				this.authScheme = 2;
			}
		}


		public int getAuthScheme() {
			int ah = this.authScheme;
			return ah;
		}


		public void setAuthScheme(int ah) {
			if (this.authScheme != ah) {
				this.authScheme = ah;
				this.user = this.password = this.authorization = "";
			}

			this.connectionOriented = this.authScheme == 4 || this.authScheme == 5;
		}


		public void setAccept(string ah) {
			this.accept = ah != null ? ah : "";
		}


		public virtual string getFrom() {
			string ah = this.fromHeader;
			return ah;
		}


		public virtual void setFrom(string ah) {
			this.fromHeader = ah != null ? ah : "";
		}


		public string getUserAgent() {
			string ah = this.userAgent;
			return ah;
		}


		public void setUserAgent(string ah) {
			this.userAgent = ah != null ? ah : "";
		}


		public string getIfModifiedSince() {
			string ah = this.ifModifiedSince;
			return ah;
		}


		public void setIfModifiedSince(string ah) {
			this.ifModifiedSince = ah != null ? ah : "";
		}


		public void setReferer(string ah) {
			this.referer = ah != null ? ah : "";
		}


		public void setPragma(string ah) {
			this.pragma = ah != null ? ah : "";
		}


		public virtual string getOtherHeaders() {
			string ah = this.otherHeaders;
			return ah;
		}


		public virtual void setOtherHeaders(string ah) {
			this.otherHeaders = HttpClientBase.D(ah);
		}


		public string getStatusLine() {
			string ah = this.statusLine;
			return ah;
		}


		public bool getUsePlatformHttpClient() {
			bool ah = this.usePlatformHttpClient;
			return ah;
		}


		public void setUsePlatformHttpClient(bool ah) {
			this.usePlatformHttpClient = ah;
		}


		public string getHttpVersion() {
			string ah = this.httpVersion;
			return ah;
		}


		public void validateHttpVersion(string ah) {
			if (!(!StringUtil.qR(ah) && ("1.0".Equals(ah) || "1.1".Equals(ah) || "2.0".Equals(ah) || "3.0".Equals(ah)))) {
				throw new PgpException(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0, 3.0).");
			}
		}


		public void setHttpVersion(string ah) {
			this.httpVersion = ah != null ? ah : "";

			this.validateHttpVersion(ah);

			// if using http2, by default set the preferred protocols as http2
			if (this.httpVersion.Equals("2.0")) {
				base.ApplyConfigText("ALPNExtension=h2");
			}

			if (this.httpVersion.Equals("3.0")) {
				if (this.http3 == null) {
					this.http3 = new Http3Connection(this);
				}
			}
		}


		public int getFollowRedirects() {
			int ah = this.followRedirects;
			return ah;
		}


		public void setFollowRedirects(int ah) {
			this.followRedirects = ah;
		}


		public void setTransferredDataLimit(long ah) {
			this.transferredDataLimit = ah >= 0L ? ah : 0L;
		}


		public ObjectList getCookies() {
			ObjectList ah = this.cookies;
			return ah;
		}


		public int getCookieCount() {
			int ah = this.cookies.Count;
			return ah;
		}


		public Cookie getCookie(int ah) {
			this.validateCookieIndex(ah);
			Cookie ao = (Cookie) this.cookies[ah];
			return ao;
		}


		internal void validateCookieIndex(int ah) {
			if (!(ah >= 0 && ah < this.cookies.Count)) {
				throw new PgpException(156, "Invalid cookie index.");
			}
			if (this.cookies[ah] == null) {
				this.cookies.R(new Cookie(), ah);
			}
		}


		public ObjectList getTransferredHeaders() {
			ObjectList ah = this.headers;
			return ah;
		}


		public string getRedirectMethod() {
			string ah = this.requestMethodOverride;
			return ah;
		}


		public void setRedirectMethod(string ah) {
			this.requestMethodOverride = StringUtil.s(ah);
		}


		public byte[] getTransferredData() {
			byte[] ah = this.transferredData.ToArray();
			return ah;
		}


		public string getTransferredHeaderText() {
			string ah = this.transferredHeaders.ToDefaultText();
			return ah;
		}


		public long getBytesTransferred() {
			long ah = this.bytesReceived;
			return ah;
		}


		public override int getLogLevel() {
			int ah = this.logLevel;
			return ah;
		}


		public override void setLogLevel(int ah) {
			this.logLevel = ah;
			if (this.logLevel >= 2) {
				this.kerberos.XX("LogKerberosPackets=true");
			}
			else {
				this.kerberos.XX("LogKerberosPackets=false");
			}
		}


		protected internal void resetTransferredData() {
			if (base.tD) {
				this.transferredData.Clear();
			}
			else {
				this.transferredData.Reset(); // just clear the buffer
			}
		}


		private byte[] extractSpnegoResponse(byte[] ah) {
			Asn1Stream ao = new Asn1Stream(ah);
			ao.cw();
			if (ao.Kq(0).Kq(0).Kq(0).v() != 0) {
				throw new PgpException(202, "The target dosen't accept the preferred security mechanism.");
			}

			Asn1Stream aq = ao.Kq(0).Kq(2).Kq(0).D();
			aq.cw();
			byte[] at = aq.Kq(2).T();

			return at;
		}


		private byte[] wrapSpnegoToken(byte[] ah) {
			Asn1Stream ao = new Asn1Stream();

			ao.Ks(96);
			ao.KC("1.3.6.1.5.5.2");
			ao.Ks(160);

			ao.cD();

			ao.Ks(160);
			ao.cD();

			ao.KC("1.2.840.113554.1.2.2");
			ao.cr();

			ao.cq();

			ao.Ks(162);
			ao.KY(ah);
			ao.cq();
			ao.cr();
			ao.cq();
			ao.cq();

			byte[] aq = ao.ce();

			return aq;
		}


		private string getKerberosSecurityData() {
			SoapDocument ah = new SoapDocument(null, SyncRoot);

			ah.sV(true);

			this.contentType = " application/soap+xml; charset=utf-8";

			SoapRequestBuilder ao = new SoapRequestBuilder(null, new object());
			string aq = this.JS();
			if (StringUtil.qR(aq)) {
				aq = "HTTP/" + this.urlServer;
			}

			ao.Q(aq);

			if (!StringUtil.qR(this.esl)) {
				ao.j(this.esl);
			}
			else {
				ao.j(this.urlServer);
			}

			ao.c(this.user);
			ao.x(this.password);

			if (!StringUtil.qR(this.kerberos.U())) {
				ao.a(this.kerberos.U());
			}
			if (!StringUtil.qR(this.kerberos.g())) {
				ao.E(this.kerberos.g());
			}
			if (!StringUtil.qR(this.kerberos.T())) {
				ao.P(this.kerberos.T());
			}
			if (this.kerberos.E() != 0) {
				ao.s(this.kerberos.E());
			}
			if (!StringUtil.qR(this.kerberos.v())) {
				ao.g(this.kerberos.v());
			}
			if (!StringUtil.qR(this.kerberos.XX("GSSChecksum"))) {
				ao.XX("GSSChecksum=" + this.kerberos.XX("GSSChecksum"));
			}

			// set target etypes that we will accept
			ao.XX("KerberosEncryptionTypes=" + this.kerberos.XX("KerberosEncryptionTypes"));

			ao.N(this.kerberos.y());

			ao.F(this.kerberos.M());

			byte[] at = new byte[0x18];
			StringUtil.R(0x10, at, 0, 4);
			int az = 0x2, ba = 0x4, bb = 0x8, bd = 0x10, be = 0x20;
			StringUtil.R(az + ba + bb + bd + be, at, 20, 4);

			ao.XX("GSSChecksum=" + StringUtil.ni(at));

			ao.rD();

			string bf = StringUtil.nR(StringUtil.D(this.wrapSpnegoToken(ao.O()), false));
			string bg = StringUtil.a();
			string bh = StringUtil.a();
			string bi = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
				"  <s:Header>" +
				"    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" +
				"    <a:MessageID>urn:uuid:" + bg + "</a:MessageID>" +
				"    <a:ReplyTo>" +
				"      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
				"    </a:ReplyTo>" +
				"    <a:To s:mustUnderstand=\"1\">" + this.getUrl() + "</a:To>" +
				"  </s:Header>" +
				"  <s:Body>" +
				"    <t:RequestSecurityToken Context=\"uuid-" + bh + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" +
				"      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" +
				"      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" +
				"      <t:KeySize>256</t:KeySize>" +
				"      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" +
				bf +
				"</t:BinaryExchange>" +
				"    </t:RequestSecurityToken>" +
				"  </s:Body>" +
				"</s:Envelope>";

			this.setPostData(base.Config.a(bi));
			this.performAction(2);
			string bj = base.Config.T(this.getTransferredData());

			ah.YmC(bj);

			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/BinaryExchange");

			byte[] bk = StringUtil.x(ah.Rw());
			ao.XX("ParseAPRep=" + StringUtil.nR(StringUtil.D(this.extractSpnegoResponse(bk), false)));

			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");

			string bl = ao.XX("DecryptIssuedKey=" + ah.Rw());

			// additional attributes
			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
			bl = bl + ";" + ((XmlAttribute2) ah.RU()[0]).GetValue();

			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
			bl = bl + ";" + ah.Rw();

			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
			bl = bl + ";" + ah.Rw();

			ah.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
			bl = bl + ";" + ((XmlAttribute2) ah.RU()[0]).GetValue();

			string bm = bl;

			return bm;
		}


		private string getNtlmSecurityData() {
			NtlmAuthenticator ah = new NtlmAuthenticator(false, false, false);
			ah.v(this.GD());
			ah.K(true);

			SoapDocument ao = new SoapDocument(null, SyncRoot);

			ao.sV(true);

			string aq = StringUtil.U(ah.U("NTLM", this.user, "", this.password, "", ConfigurableBase.EmptyBytes, null));

			string at = StringUtil.a();
			string az = StringUtil.a();

			string ba = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
				"  <s:Header>" +
				"    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" +
				"    <a:MessageID>urn:uuid:" + at + "</a:MessageID>" +
				"    <a:ReplyTo>" +
				"      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
				"    </a:ReplyTo>" +
				"    <a:To s:mustUnderstand=\"1\">" + this.getUrl() + "</a:To>" +
				"  </s:Header>" +
				"  <s:Body>" +
				"    <t:RequestSecurityToken Context=\"uuid-" + az + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" +
				"      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" +
				"      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" +
				"      <t:KeySize>256</t:KeySize>" +
				"      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + aq +
				"</t:BinaryExchange>" +
				"    </t:RequestSecurityToken>" +
				"  </s:Body>" +
				"</s:Envelope>";

			this.setPostData(base.Config.a(ba));
			this.performAction(2);
			string bb = base.Config.T(this.getTransferredData());

			ao.YmC(bb);

			ao.su("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");

			byte[] bd = StringUtil.x(ao.Rw());

			// ==== Process (final round trip) ====
			string be = StringUtil.U(ah.U("NTLM", this.user, "", this.password, "", bd, null));

			at = StringUtil.a();

			ba = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
				"  <s:Header>" +
				"    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" +
				"    <a:MessageID>urn:uuid:" + at + "</a:MessageID>" +
				"    <a:ReplyTo>" +
				"      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
				"    </a:ReplyTo>" +
				"    <a:To s:mustUnderstand=\"1\">" + this.getUrl() + "</a:To>" +
				"  </s:Header>" +
				"  <s:Body>" +
				"    <t:RequestSecurityTokenResponse Context=\"uuid-" + az + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" +
				"      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" +
				be +
				"</t:BinaryExchange>" +
				"    </t:RequestSecurityTokenResponse>" +
				"  </s:Body>" +
				"</s:Envelope>";

			this.setPostData(base.Config.a(ba));
			this.performAction(2);
			bb = base.Config.T(this.getTransferredData());

			ao.YfI();
			ao.YmC(bb);

			// ==== Unwrap the reply ====
			bool[] bm = new bool[] {StringUtil.DP(this.urlScheme, this.httpsScheme)};

			ao.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");

			byte[] bi = StringUtil.x(ao.Rw());

			string bj = StringUtil.U(ah.R(bi, 0, bm));

			// additional attributes
			ao.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
			bj = bj + ";" + ((XmlAttribute2) ao.RU()[0]).GetValue();

			ao.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
			bj = bj + ";" + ao.Rw();

			ao.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
			bj = bj + ";" + ao.Rw();

			ao.su("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
			bj = bj + ";" + ((XmlAttribute2) ao.RU()[0]).GetValue();

			string bk = bj;

			return bk;
		}


		//********************************************************************

		public void logInfo(string ah) {
			this.logMessage(ah, "Info");
		}


		public virtual void logMessage(string ah, string ao) {
			this.log(1, ah, ao);
		}


		public virtual void logRequest(string ah, string ao) {
			this.log(3, ah, ao);
		}


		public virtual void logResponse(string ah, string ao) {
			this.log(2, ah, ao);
		}


		public virtual void log(int ah, string ao, string aq) {
			if (ah > this.logLevel) {
				return;
			}

			this.raiseLogEvent(ah, ao, aq);
		}


		protected internal override void onFirewallResponse(byte[] ah) {
			base.onFirewallResponse(ah);
			try {
				if (this.logLevel >= 1) {
					this.logMessage(this.formatFirewallBytes(ah), "FirewallResponse");
				}
			} catch (Exception) {
				// logging failures are not critical
			}
		}


		protected internal override void onFirewallRequest(byte[] ah) {
			base.onFirewallRequest(ah);
			try {
				if (this.logLevel >= 1) {
					this.logMessage(this.formatFirewallBytes(ah), "FirewallRequest");
				}
			} catch (Exception) {
				// logging failures are not critical
			}
		}


		private string formatFirewallBytes(byte[] ah) {
			StringBuilder ao = new StringBuilder();

			int aq = 0;
			while (aq < ah.Length) {
				byte at = ah[aq];

				if (at < 32 && !(at == 13 || at == 10)) {
					// if it is a carriage return or linefeed don't change
					ao.Append("0x" + StringUtil.Dc(at, 1));
				}
				else {
					ao.Append(((char) at));
				}
				aq++;
			}

			string az = ao.ToString();

			return az;
		}


		protected internal override string processConfigOption(SettingEntry ah) {
			string ao = "";
			if (ah.MatchesKey("UsePlatformHTTPClient")) {
				if (ah.IsNameOnly()) {
					ao = this.getUsePlatformHttpClient().ToString();
				}
				else {
					this.setUsePlatformHttpClient(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("HttpVersion")) {
				if (ah.IsNameOnly()) {
					ao = this.getHttpVersion();
				}
				else {
					this.setHttpVersion(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("UseChunkedEncoding")) {
				if (ah.IsNameOnly()) {
					ao = this.getUseChunkedEncoding().ToString();
				}
				else {
					this.setUseChunkedEncoding(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("IgnoreInvalidChunkHeaders")) {
				// no-op
			}
			
			else if (ah.MatchesKey("AllowHTTPCompression")) {
				if (ah.IsNameOnly()) {
					ao = this.getAllowCompression().ToString();
				}
				else {
					this.setAllowCompression(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("UserAgent")) {
				if (ah.IsNameOnly()) {
					ao = this.getUserAgent();
				}
				else {
					this.setUserAgent(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("Authorization")) {
				if (ah.IsNameOnly()) {
					ao = this.getAuthorization();
				}
				else {
					this.setAuthorizationHeader(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("AuthorizationString")) {
				if (ah.IsNameOnly()) {
					ao = this.getAuthorizationString();
				}
				else {
					this.SetPullServiceType(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("TransferredDataLimit") || ah.MatchesKey("MaxTransferredData")) {
				if (ah.IsNameOnly()) {
					ao = this.transferredDataLimit + "";
				}
				else {
					this.transferredDataLimit = ah.GetLong();
				}
			}
			else if (ah.MatchesKey("TransferredData") && ah.IsNameOnly()) {
				ao = StringUtil.nR(this.getTransferredData());
			}
			else if (ah.MatchesKey("ResetTransferredData") && ah.IsNameOnly()) {
				this.resetTransferredData();
			}
			else if (ah.MatchesKey("TransferredHeaders") && ah.IsNameOnly()) {
				ao = this.getTransferredHeaderText();
			}
			else if (ah.MatchesKey("StatusLine") && ah.IsNameOnly()) {
				ao = this.getStatusLine();
			}
			else if (ah.MatchesKey("StatusCode") && ah.IsNameOnly()) {
				ao = this.getStatusLine();
				if (!StringUtil.qR(ao)) {
					ao = this.parseStatusCode(ao);
				}
			}
			else if (ah.MatchesKey("TransferredRequest")) {
				if (ah.IsNameOnly()) {
					ao = this.getTransferredRequest() ?? "";
				}
				else {
					this.enableTransferredRequest(StringUtil.DP(ah.GetValue(), "On"));
				}
			}
			else if (ah.MatchesKey("SentHeaders") && ah.IsNameOnly()) {
				ao = this.sentHeaders == null ? "" : this.redactHeaders(StringUtil.nR(this.sentHeaders), this.secureHeaderFields);
			}
			else if (ah.MatchesKey("SecureHeaderFields")) {
				if (ah.IsNameOnly()) {
					ao = this.secureHeaderFields;
				}
				else {
					this.secureHeaderFields = ah.GetValue();
				}
			}
			else if (ah.MatchesKey("ReturnedContentType") && ah.IsNameOnly()) {
				ao = this.getReturnedContentType();
			}
			else if (ah.MatchesKey("KeepAlive")) {
				if (ah.IsNameOnly()) {
					ao = this.getKeepAlive() + "";
				}
				else {
					this.setKeepAlive(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("ProxyAuthScheme")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetAuthMethod().ToString();
				}
				else {
					this.proxy.SetAuthMethod(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("ProxyAuthorization")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetAuthorizationHeader();
				}
				else {
					this.proxy.SetPreauthorization(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("ProxyPassword")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetPassword();
				}
				else {
					this.proxy.SetPassword(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("ProxyUser")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetUserName();
				}
				else {
					this.proxy.SetUserName(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("ProxyServer")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetServer();
				}
				else {
					this.proxy.SetServer(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("ProxyPort")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.c() + "";
				}
				else {
					this.proxy.SetPort(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("ProxySSL")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetMode() + "";
				}
				else {
					this.proxy.SetMode(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("ProxyKerberosSPN")) {
				if (ah.IsNameOnly()) {
					ao = this.proxy.GetDomain();
				}
				else {
					this.proxy.SetDomain(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("IfModifiedSince")) {
				if (ah.IsNameOnly()) {
					ao = this.getIfModifiedSince();
				}
				else {
					this.setIfModifiedSince(ah.GetValue());
				}
			}
			else if (ah.MatchesKey("LocalFile")) {
				if (ah.IsNameOnly()) {
					ao = this.BA();
				}
				else {
					this.eB(ah.GetValue());
				}
			}
			else if (ah.MatchesKey("MaxHTTPCookies")) {
				if (ah.IsNameOnly()) {
					ao = this.maxCookies + "";
				}
				else {
					this.maxCookies = ah.GetInteger();
				}
			}
			else if (ah.MatchesKey("MaxHeaders")) {
				if (ah.IsNameOnly()) {
					ao = this.maxHeaders + "";
				}
				else {
					this.maxHeaders = ah.GetInteger();
				}
			}
			else if (ah.MatchesKey("AcceptEncoding")) {
				if (ah.IsNameOnly()) {
					ao = this.acceptEncoding ?? "";
				}
				else {
					this.acceptEncoding = ah.GetValueAsString();
				}
			}
			else if (ah.MatchesKey("EncodeURL")) {
				if (ah.IsNameOnly()) {
					ao = this.getEncodeUrl() + "";
				}
				else {
					this.setEncodeUrl(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("EncodeQueryString")) {
				if (ah.IsNameOnly()) {
					ao = this.encodeQueryString + "";
				}
				else {
					this.encodeQueryString = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("EncodeRedirectLocation")) {
				if (ah.IsNameOnly()) {
					ao = this.encodeRedirectLocation + "";
				}
				else {
					this.encodeRedirectLocation = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("GetOn302Redirect")) {
				if (ah.IsNameOnly()) {
					ao = this.getOn302Redirect + "";
				}
				else {
					this.getOn302Redirect = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("AbsoluteURI")) {
				if (ah.IsNameOnly()) {
					ao = this.absoluteUri + "";
				}
				else {
					this.absoluteUri = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("AuthenticateAfterHeader")) {
				if (ah.IsNameOnly()) {
					ao = (!this.preAuthenticate) + "";
				}
				else {
					this.preAuthenticate = !ah.GetBool();
				}
			}
			else if (ah.MatchesKey("PreAuthenticate")) {
				if (ah.IsNameOnly()) {
					ao = this.preAuthenticate + "";
				}
				else {
					this.preAuthenticate = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("Append")) {
				if (ah.IsNameOnly()) {
					ao = this.append + "";
				}
				else {
					this.append = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("PostDataAfterNegotiate")) {
				if (ah.IsNameOnly()) {
					ao = this.postDataAfterNegotiate + "";
				}
				else {
					this.postDataAfterNegotiate = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("DontClearCookiesOnUrlChange")) {
				if (ah.IsNameOnly()) {
					ao = this.keepCookiesOnUrlChange + "";
				}
				else {
					this.keepCookiesOnUrlChange = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("FollowRedirects")) {
				if (ah.IsNameOnly()) {
					ao = this.getFollowRedirects() + "";
				}
				else {
					this.setFollowRedirects(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("MaxRedirectAttempts")) {
				if (ah.IsNameOnly()) {
					ao = this.maxRedirectAttempts + "";
				}
				else {
					this.maxRedirectAttempts = ah.GetInteger();
				}
			}
			else if (ah.MatchesKey("HttpCookies")) {
				if (ah.IsNameOnly()) {
					ao = this.cookieHeader ?? "";
				}
				else {
					this.cookieHeader = ah.GetValueAsString();
				}
			}
			else if (ah.MatchesKey("BytesTransferred") && ah.IsNameOnly()) {
				ao = this.bytesReceived + "";
			}
			else if (ah.MatchesKey("ChunkSize")) {
				if (ah.IsNameOnly()) {
					ao = this.chunkSize + "";
				}
				else {
					this.chunkSize = ah.GetInteger();
					this.http2.N(this.chunkSize);
				}
			}
			else if (ah.MatchesKey("AllowIdenticalRedirectURL")) {
				if (ah.IsNameOnly()) {
					ao = this.allowIdenticalRedirectUrl + "";
				}
				else {
					this.allowIdenticalRedirectUrl = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("ProxyAuthenticateAfterHeader")) {
				if (ah.IsNameOnly()) {
					ao = (!this.proxyPreAuthenticate) + "";
				}
				else {
					this.proxyPreAuthenticate = !ah.GetBool();
				}
			}
			else if (ah.MatchesKey("SpnegoSecurityData")) {
				if (!ah.IsNameOnly() && StringUtil.DP(ah.GetValueAsString(), "kerberos")) {
					ao = this.getKerberosSecurityData();
				}
				else {
					ao = this.getNtlmSecurityData();
				}
			}
			else if (ah.MatchesKey("OtherHeaders")) {
				if (ah.IsNameOnly()) {
					ao = this.getOtherHeaders() ?? "";
				}
				else {
					this.setOtherHeaders(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("KerberosToken") && !ah.IsNameOnly()) {
				this.setAuthScheme(2);
				this.setAuthorizationHeader("Negotiate " + ah.GetValue());
			}
			else if (ah.MatchesKey("NegotiatedHTTPVersion") && ah.IsNameOnly()) {
				ao = this.negotiatedHttpVersion;
			}
			else if (ah.MatchesKey("LogLevel")) {
				if (ah.IsNameOnly()) {
					ao = this.getLogLevel() + "";
				}
				else {
					this.setLogLevel(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("AllowNTLMFallback")) {
				if (ah.IsNameOnly()) {
					ao = this.allowNtlmFallback + "";
				}
				else {
					this.allowNtlmFallback = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("AllowHTTPFallback")) {
				if (ah.IsNameOnly()) {
					ao = this.allowHttpFallback + "";
				}
				else {
					this.allowHttpFallback = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("HTTP2HeadersWithoutIndexing")) {
				if (ah.IsNameOnly()) {
					ao = this.http2.U();
				}
				else {
					this.http2.w(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("UseInternalKerberos")) {
				if (ah.IsNameOnly()) {
					ao = this.useInternalKerberos + "";
				}
				else {
					this.useInternalKerberos = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("KerberosKeytabFile")) {
				ao = this.kerberos.XX(ah);
			}
			else if (ah.MatchesKey("KerberosEncryptionTypes")) {
				ao = this.kerberos.XX(ah);
			}
			else if (ah.MatchesKey("KerberosUseTCP")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.y() + "";
				}
				else {
					this.kerberos.N(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("KerberosCredentialsCacheFile")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.g();
				}
				else {
					this.kerberos.E(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.T();
				}
				else {
					this.kerberos.P(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.E() + "";
				}
				else {
					this.kerberos.s(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("KerberosTGSRealm") || ah.MatchesKey("KerberosServiceRealm")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.v();
				}
				else {
					this.kerberos.g(ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("KerberosKDCPort")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.M() + "";
				}
				else {
					this.kerberos.F(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("KerberosAutoRefreshToken")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.ra() + "";
				}
				else {
					this.kerberos.w(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("KerberosMaxAuthRetryCount")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.rM() + "";
				}
				else {
					this.kerberos.U(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("KerberosGSSChecksum")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("GSSChecksum");
				}
				else {
					this.kerberos.XX("GSSChecksum=" + ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("KerberosIncludePAC")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("IncludePAC");
				}
				else {
					this.useInternalKerberos = true;
					this.kerberos.N(true);
					this.kerberos.XX("IncludePAC=" + ah.GetBool());
				}
			}
			else if (ah.MatchesKey("KerberosIntermediateTGSCount")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("IntermediateTGSCount");
				}
				else {
					this.kerberos.XX("IntermediateTGSCount=" + ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("KerberosIntermediateTGSKDCHosts")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("IntermediateTGSKDCHosts");
				}
				else {
					this.kerberos.XX("IntermediateTGSKDCHosts=" + ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("KerberosIntermediateTGSKDCPorts")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("IntermediateTGSKDCPorts");
				}
				else {
					this.kerberos.XX("IntermediateTGSKDCPorts=" + ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("KerberosIntermediateTGSRealms")) {
				if (ah.IsNameOnly()) {
					ao = this.kerberos.XX("IntermediateTGSRealms");
				}
				else {
					this.kerberos.XX("IntermediateTGSRealms=" + ah.GetValueAsString());
				}
			}
			else if (ah.MatchesKey("RetryErrorCodes")) {
				if (ah.IsNameOnly()) {
					ao = this.retryErrorCodes ?? "";
				}
				else {
					this.retryErrorCodes = ah.GetValue();
				}
			}
			else if (ah.MatchesKey("UseIDNs")) {
				if (ah.IsNameOnly()) {
					ao = this.useIdns + "";
				}
				else {
					this.useIdns = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("PreserveConnection")) {
				if (ah.IsNameOnly()) {
					ao = this.preserveConnection + "";
				}
				else {
					this.preserveConnection = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("FireTransferForProxyAuthErrors")) {
				if (ah.IsNameOnly()) {
					ao = this.fireTransferForProxyAuthErrors + "";
				}
				else {
					this.fireTransferForProxyAuthErrors = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("AlwaysFireStartTransfer")) {
				if (ah.IsNameOnly()) {
					ao = this.alwaysFireStartTransfer + "";
				}
				else {
					this.alwaysFireStartTransfer = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("UsePlatformDeflate")) {
				if (ah.IsNameOnly()) {
					ao = this.compression.R() + "";
				}
				else {
					this.compression.U(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("CompressHTTPRequest")) {
				if (ah.IsNameOnly()) {
					ao = this.compression.v() + "";
				}
				else {
					this.compression.y(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("CalculateAuthorization")) {
				if (ah.IsNameOnly()) {
					ao = this.calculateAuthorization + "";
				}
				else {
					this.calculateAuthorization = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("InBufferSize")) {
				if (!ah.IsNameOnly()) {
					this.transferredData.SetCapacity(ah.GetInteger());
				}

				ao = base.processConfigOption(ah);
			}
			else if (ah.MatchesKey("HTTP2LocalWindowSize")) {
				if (ah.IsNameOnly()) {
					ao = this.http2.x() + "";
				}
				else {
					this.http2.Q(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("ReuseDigest")) {
				if (ah.IsNameOnly()) {
					ao = this.reuseDigest + "";
				}
				else {
					this.reuseDigest = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("HTTP2KeepaliveInterval")) {
				if (ah.IsNameOnly()) {
					ao = this.http2.M() + "";
				}
				else {
					this.http2.s(ah.GetInteger());
				}
			}
			else if (ah.MatchesKey("FallBackToHttpProxy")) {
				if (ah.IsNameOnly()) {
					ao = this.fallBackToHttpProxy + "";
				}
				else {
					this.fallBackToHttpProxy = ah.GetBool();
				}
			}
			else if (ah.MatchesKey("Http3EnableQUICLogs")) {
				if (this.http3 == null) {
					throw new PgpException(702, "Please set HTTPVersion to 3 before using the feature.");
				}

				if (ah.IsNameOnly()) {
					ao = this.http3.IsBufferingEnabled() + "";
				}
				else {
					this.http3.SetBufferingEnabled(ah.GetBool());
				}
			}
			else if (ah.MatchesKey("UseProxyAutoConfigURL")) {
				if (ah.IsNameOnly()) {
					ao = this.useProxyAutoConfigUrl + "";
				}
				else {
					this.useProxyAutoConfigUrl = ah.GetBool();
				}
			}
			else if (this.httpVersion.Equals("3.0") && (ah.MatchesKey("SSLNegotiatedVersion") || ah.MatchesKey("SSLNegotiatedCipher") || ah.MatchesKey("SSLNegotiatedCipherEncAlg") || ah.MatchesKey("SSLNegotiatedCipherSuite") || ah.MatchesKey("SSLNegotiatedKeySize") || ah.MatchesKey("SSLNegotiatedKeyExchange") || ah.MatchesKey("SSLNegotiatedKeyExchangeSize"))) {
				ao = this.http3.ConfigureSetting(ah);
			}
			else {
				ao = base.processConfigOption(ah);
			}

			return ao;
		}


		public override void raiseStatusEvent(int ah, string ao) {
			if (this.eventSink != null) {
				this.eventSink.p(ah, ao);
			}
		}


		public override void raiseHeaderEvent(string ah, int ao, string aq, string at) {
			if (this.eventSink != null) {
				this.eventSink.Y(ah, ao, aq);
			}
		}


		public override void raiseErrorEvent(int ah, string ao) {
			if (this.eventSink != null) {
				this.eventSink.G(ah, ao);
			}
		}


		public override void raiseStartTransfer(int ah) {
			if (this.eventSink != null) {
				this.eventSink.h(ah);
			}
		}


		public override void raiseTransferData(int ah, long ao, byte[] aq) {
			this.raiseTransferDataRange(ah, ao, this.eta[ah].g(ao), aq);
		}


		public virtual void raiseTransferDataRange(int ah, long ao, int aq, byte[] at) {
			if (this.eventSink != null) {
				this.eventSink.Y(ah, ao, aq, at);
			}
		}


		public override void raiseBytesReceived(int ah, byte[] ao) {
			if (this.transferredRequest != null) {
				this.transferredRequest.PutRange(ao, 0, ao.Length);
			}
   
			this.userBytesReceived += ah;

			base.raiseBytesReceived(ah, ao);
		}


		public override void raiseEndTransfer(int ah) {
			if (this.eventSink != null) {
				this.eventSink.A(ah);
			}
		}


		public override void raiseFailure(int ah, string ao) {
			if (this.eventSink != null) {
				this.eventSink.t(ah, ao);
			}
		}


		public void addHeader(string ah, string ao) {
			if (!(ah.Length != 0 || (this.maxHeaders != -1 && this.headers.Count > this.maxHeaders))) {
				// continuation line: append to the last header
				((HeaderField) ListHelper.a(this.headers)).M(ao);
			}
			else {
				if (!(this.maxHeaders != -1 && !(this.headers.Count < this.maxHeaders))) {
					this.headers.Add(new HeaderField(ah, ao));
				}
			}

			this.raiseHeaderLog(ah, ao);
		}


		public virtual void raiseHeaderLog(string ah, string ao) {
			if (!(this.eventSink == null || this.PendingError != null)) {
				this.eventSink.I(ah, ao);
			}
		}


		public virtual void ForwardNamedValue(string ah, int ao, string aq) {
			if (this.eventSink != null) {
				this.eventSink.n(ah, ao, aq);
			}
		}


		public override void raiseLogEvent(int ah, string ao, string aq) {
			if (this.eventSink != null) {
				this.eventSink.f(ah, ao, aq);
			}
		}


		public void addCookie(Cookie ah) {
			int ao = this.indexOfCookie(ah);
			if (ao != -1) {
				this.cookies.R(ah, ao);
			}
			else {
				if (!(this.maxCookies != -1 && !(this.cookies.Count < this.maxCookies))) {
					this.cookies.Add(ah);
				}
			}

			this.raiseCookieEvent(ah.j(), ah.x(), ah.s(), ah.a(), ah.T(), ah.R());
		}


		public virtual void raiseCookieEvent(string ah, string ao, string aq, string at, string az, bool ba) {
			if (!(this.eventSink == null || this.PendingError != null)) {
				this.eventSink.m(ah, ao, aq, at, az, ba);
			}
		}


		public virtual void raiseRedirectEvent(string ah, bool[] ao) {
			if (this.eventSink != null) {
				this.eventSink.A(ah, ao);
			}
		}


	}
	
}
