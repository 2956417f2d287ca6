/*
 * Runs one HTTP request per Execute call over a connection taken from ConnectionPool. The request
 * goes either through a native request object configured from IRequestOptions or, when the
 * constructor created alternateClient, through that client. Prepare applies defaults, SSL,
 * authentication, logging, charset, proxy and firewall settings to the request. Send then builds
 * the body (raw, form, multipart or upload) and dispatches by method. During the transfer the
 * Notify* methods forward events to an optional trace or emitter, record status, headers and
 * cookies, feed body bytes to buffered logs and error parsing, and may set pendingError or
 * fatalError. Send throws the first recorded error, and Execute's finally ends the span, clears
 * the trace targets and returns or discards the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace ConnectionProperties {
/// <summary>
/// Per-call state such as status, headers, cookies, errors and log buffers is shared between Send
/// and the Notify callbacks. Send resets most of it at its start, so values read after a call
/// describe only that call.
/// </summary>
internal class HttpRequestEngine {
	/// <summary>
	/// The constructor creates at most one of kerberosAuthenticator and alternateClient. Kerberos
	/// is chosen when options.XK() is non-null, and the other is created only otherwise.
	/// </summary>
	private KerberosAuthenticator kerberosAuthenticator;
	private NtlmAuthenticator alternateClient;
	private string alternateContentType;
	private bool requestLogHex;
	private bool responseLogHex;
	private string errorText;
	private ErrorResponseBuilder errorBuilder;
	/// <summary>
	/// Set by OnTransferStart for direction 0. If it is still false when dispatch throws, Send's
	/// catch writes the request line itself so the failed request still appears in the log.
	/// </summary>
	private bool requestStarted;
	/// <summary>
	/// Guards CheckResponse so it runs once per response. It stays false for 301/302 and is
	/// re-armed for NTLM/negotiate retries.
	/// </summary>
	private bool responseHandled;
	/// <summary>
	/// Reset to false at every Execute. It becomes true on a ConnectionWrapperException, a timeout,
	/// or when options.hm() is set at response end, and it decides how ReleaseConnection hands the
	/// connection back to the pool.
	/// </summary>
	private bool discardConnection;
	private bool responseHeadersLogged;
	private TraceSpan span;
	private IPooledConnection connection = null;
	private INativeRequest request = null;
	private TimeoutTracker timeoutTracker = null;
	private IRequestTrace requestTrace = null;
	private IFieldEmitter fieldEmitter = null;
	private IContentDecoder contentDecoder = ContentDecoderFactory.J;
	private string charset = "utf-8";
	private string bodyText = null;
	private byte[] rawBody = null;
	private bool logRequestBody = false;
	private bool logResponseBody = false;
	/// <summary>
	/// The leading two dashes make this the delimiter line. The boundary parameter in the
	/// Content-Type that BuildFormBody and BuildUploadBody set is this same text without those
	/// dashes, as multipart framing expects.
	/// </summary>
	private static byte[] Boundary = Encoding.ASCII.GetBytes("--####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####");
	private byte[] uploadData = new byte[0];
	private IList<FormField> formFields = new ElementList<FormField>();
	private ValueFormatter requestFormatter = null;
	private ValueFormatter responseFormatter = null;
	/// <summary>
	/// Status-code strings that keep response bodies in the log even when suppressResponseLog is
	/// true (see OnData).
	/// </summary>
	private ElementList<string> logStatusCodes = null;
	private ILogSink2 logSink = null;
	private bool? suppressRequestLog = null;
	private bool? suppressResponseLog = null;
	private string requestId = null;
	private string logSource = null;
	private string logTarget = null;
	private ResponseBuffer requestBuffer = null;
	private ResponseBuffer responseBuffer = null;
	/// <summary>
	/// Shared by all instances and only touched under counterLock inside NextRequestId.
	/// </summary>
	private static int requestCounter = 0;
	private static object counterLock = new object();
	private bool pooled = false;
	private IRequestOptions options = null;
	private string statusText = "";
	private string httpVersion = "1.1";
	private int statusCode = 0;
	private ParameterSet cookies = new ParameterSet();
	/// <summary>
	/// Keys are lower-cased header names. Repeated headers are joined with commas by NotifyHeader,
	/// and Set-Cookie never lands here.
	/// </summary>
	private ParameterSet responseHeaders = new ParameterSet();
	/// <summary>
	/// Turned off by NotifyResponseStatus while early 401 challenges are being retried, so traces
	/// and emitters see only the final exchange.
	/// </summary>
	private bool forwardEvents = true;
	private byte[] lastCertificate = null;
	private string lastCertificateName = "";
	private string lastCertificateInfo = "";
	private static byte[] redactedNotice = null;
	private bool hasErrorBuilder = false;
	/// <summary>
	/// Holds the error chosen during the transfer, and Send throws it ahead of fatalError and the
	/// transport failure. Either one is cleared at the start of every Send.
	/// </summary>
	private ConfigRule pendingError = null;
	private KeyNotFoundException fatalError = null;
	/// <summary>
	/// Filled only on the alternateClient path, from headers whose names carry the HttpOfflineTest
	/// prefixes. These builders are read when the request reports no sent or received headers.
	/// </summary>
	private SqlBuilder offlineResponseHeaders = new SqlBuilder();
	private SqlBuilder offlineRequestHeaders = new SqlBuilder();
	/// <summary>
	/// Counts 401 responses in a row. NotifyStatus and NotifyLog set it back to 0, and it limits
	/// the NTLM/negotiate retry in Send and the event suppression in NotifyResponseStatus.
	/// </summary>
	private int authAttempts = 0;
	public HttpRequestEngine(IRequestOptions options) : this(options, options.hy()) {
	}
	/// <summary>
	/// Only stores settings and creates the authenticator. The request itself is not built until
	/// Prepare or EnsurePrepared runs inside Send. Each instance takes a new requestId, which tags
	/// its log entries.
	/// </summary>
	public HttpRequestEngine(IRequestOptions options, bool pooled) {
		timeoutTracker = new TimeoutTracker(this);
		this.options = options;
		this.pooled = pooled;
		requestId = NextRequestId();
		if (options.XK() != null) {
			kerberosAuthenticator = new KerberosAuthenticator(options.XK());
		}
		else if (!StringUtil2.Ak(options.Pv())) {
			alternateClient = new NtlmAuthenticator(options);
		}
		logSink = options.Xw();
	}
	/// <summary>
	/// Each of request, alternateClient and kerberosAuthenticator is released only if it exists, so
	/// this can be called before any request ran.
	/// </summary>
	public void ReleaseResources() {
		if (request != null) {
			request.tP();
		}
		if (alternateClient != null) {
			alternateClient.i();
		}
		if (kerberosAuthenticator != null) {
			kerberosAuthenticator.D();
		}
	}
	public void ExecuteMethod(string method) {
		Execute(method);
	}
	public string GetContentType() {
		object value = responseHeaders.V("content-type");
		return value is string ? (string)value : null;
	}
	/// <summary>
	/// A non-empty bodyText wins over form fields. With no form fields the raw bodyText is returned
	/// even when it is null or empty. For example, bodyText "" with fields a=1 and b=2 yields
	/// EncodeForm's "a=1&amp;b=2".
	/// </summary>
	public string BuildBodyText() {
		if (bodyText != null && !bodyText.Equals("") || !(formFields.Count > 0)) {
			return bodyText;
		}
		return EncodeForm(formFields);
	}
	public void SetRawBody(byte[] body) {
		rawBody = body;
	}
	/// <summary>
	/// The trace and the emitter are mutually exclusive: setting one clears the other. Execute
	/// clears both in its finally, so they apply to a single call.
	/// </summary>
	public void SetRequestTrace(IRequestTrace trace) {
		requestTrace = trace;
		fieldEmitter = null;
	}
	public void SetResponseTrace(IFieldEmitter emitter) {
		requestTrace = null;
		fieldEmitter = emitter;
	}
	/// <summary>
	/// Maps the textual auth scheme from options.h() onto the request, using scheme codes basic 0,
	/// digest 1, none 3, ntlm 4 and negotiate/kerberos 5. For the Kerberos codes it also resolves
	/// realm, KDCs, encryption types and credentials. SPN, token, cache and keytab settings are
	/// passed on whatever the scheme. User and password go last through ShouldSetUser and
	/// ShouldSetPassword.
	/// </summary>
	private void ConfigureAuth(IRequestOptions options) {
		bool hasServiceSpn = false;
		string user = options.hJ();
		// The value sent is the negation of options.PJ(), so PJ() returning false turns NTLMv2 on.
		request.Dh("UseNTLMv2=" + !options.PJ());
		if (!StringUtil2.Ak(options.h())) {
			if (StringUtil2.gM(options.h(), "basic")) {
				request.i(0);
			}
			else if (StringUtil2.gM(options.h(), "digest")) {
				request.i(1);
			}
			else if (StringUtil2.gM(options.h(), "none")) {
				request.i(3);
			}
			else if (StringUtil2.gM(options.h(), "ntlm")) {
				// On a connection where connection.R() holds and pre-authentication was requested,
				// any existing request.P() value is blanked and pre-authentication switched off
				// before the scheme is set to 4.
				if (connection.R() && options.G("PreAuthenticate=true")) {
					if (!StringUtil2.Ak(request.P())) {
						request.v("");
						request.Dh("PreAuthenticate=false");
					}
				}
				request.i(4);
			}
			else if (StringUtil2.gM(options.h(), "negotiate") || StringUtil2.gM(options.h(), "kerberos")) {
				request.i(5);
				if (!StringUtil2.Ak(options.Py())) {
					hasServiceSpn = true;
				}
				Krb5Config krb5 = new Krb5Config();
				// An explicit realm from options.Pm() wins. Otherwise the krb5 configuration's
				// default realm is used, and a parse failure is only logged, leaving realm null.
				string realm = null;
				if (!StringUtil2.Ak(options.Pm())) {
					realm = options.Pm();
				}
				else {
					try {
						realm = krb5.GetDefaultRealm();
					}
					catch (Exception ex) {
						if (logSink != null) {
							logSink.WriteLog(1, LogCategory.O.Jd(logSource).JP(logTarget), "Parse krb5conf Realm failed. Exception: {0}", new object[] { StringUtil2.IY(ex) });
						}
					}
				}
				// The realm is appended only when an SPN was given and the user has no '@'. For
				// example, user "svc" with realm "CORP" becomes "svc@CORP", while "svc@OTHER" is
				// left alone.
				if (!StringUtil2.Ak(realm)) {
					if (hasServiceSpn && !StringUtil2.Ak(user) && user.IndexOf('@') < 0) {
						user = user + "@" + realm;
					}
				}
				// An explicit KDC from options.Pn() wins. Otherwise the first KDC listed for the
				// realm in the krb5 configuration is used. If that lookup fails or finds none, kdc
				// stays null and no KDC settings are sent.
				string kdc = null;
				if (!StringUtil2.Ak(options.Pn())) {
					kdc = options.Pn();
				}
				else {
					ElementList<string> kdcs = new ElementList<string>();
					try {
						kdcs = krb5.GetKdcs(realm);
					}
					catch (Exception ex) {
						if (logSink != null) {
							logSink.WriteLog(1, LogCategory.O.Jd(logSource).JP(logTarget), "Parse krb5conf KDC failed. Exception: {0}", new object[] { StringUtil2.IY(ex) });
						}
					}
					if (kdcs.fs() > 0) {
						kdc = kdcs.Kf(0);
					}
				}
				if (!StringUtil2.Ak(kdc)) {
					if (logSink != null) {
						logSink.WriteLog(2, LogCategory.O.Jd(logSource).JP(logTarget), "KDC for Realm {0}: {1}", new object[] { realm, kdc });
					}
					// Port 88 is the standard Kerberos port and stays in force unless the value
					// splits into exactly two parts. For example, "kdc1:750" gives host kdc1 and
					// port 750, while "kdc1" keeps 88.
					int port = 88;
					string host;
					string[] parts = StringUtil2.oo(kdc, ":");
					if (parts.Length == 2) {
						host = parts[0].Trim();
						port = StringUtil2.gK(parts[1].Trim(), 88);
					}
					else {
						host = parts[0].Trim();
					}
					request.Dh("KerberosKDC=" + host);
					request.Dh("KerberosKDCPort=" + port);
				}
				if (!StringUtil2.Ak(options.PR())) {
					request.Dh("KerberosServiceRealm=" + options.PR());
				}
				if (!StringUtil2.Ak(options.PG())) {
					if (logSink != null) {
						logSink.WriteLog(2, LogCategory.O.Jd(logSource).JP(logTarget), "KDC for Realm {0}: {1}", new object[] { options.PR(), options.PG() });
					}
					// The TGS KDC from options.PG() is split the same way as the main KDC, with 88
					// again as the default port.
					string[] parts = StringUtil2.oo(options.PG(), ":");
					int port = 88;
					string host;
					if (parts.Length == 2) {
						host = parts[0].Trim();
						port = StringUtil2.gK(parts[1].Trim(), 88);
					}
					else {
						host = parts[0].Trim();
					}
					request.Dh("KerberosTGSKDCHost=" + host);
					request.Dh("KerberosTGSKDCPort=" + port);
				}
				// When no encryption types are configured, the krb5 defaults are written back into
				// options first, so the next check sends whichever list ends up there.
				if (StringUtil2.Ak(options.Xe())) {
					options.HS(krb5.GetDefaultEnctypes());
				}
				if (!StringUtil2.Ak(options.Xe())) {
					request.Dh("KerberosEncryptionTypes=" + options.Xe());
				}
				if (options.XP()) {
					request.Dh("KerberosUseTCP=True");
				}
				// Builds one diagnostic line describing the credential source. It is only built
				// when an SPN is set and level 2 is enabled for the Kerberos category.
				if (hasServiceSpn && logSink != null && logSink.IsEnabled(2, LogCategory.O)) {
					SqlBuilder log = new SqlBuilder();
					log.Av("[Kerberos Log] ");
					log.Av("KerberosUser: ").Av(user).Av(", ").Av("Kerberos AuthType: ");
					bool fromEnvironment = false;
					string cacheFile;
					try {
						cacheFile = Environment.GetEnvironmentVariable("KRB5CCNAME");
					}
					catch (Exception ex) {
						log.Av(StringUtil2.IY(ex));
						cacheFile = null;
					}
					// KRB5CCNAME is named as the source only when it agrees with the configured
					// ticket cache PC() and the file is present. Otherwise the check falls through
					// to the configured cache, then the keytab, then password.
					if (!StringUtil2.Ak(cacheFile) && StringUtil2.gM(cacheFile, options.PC())) {
						if (StringUtil2.j(cacheFile)) {
							log.Av("Credentials Cache File [").Av(cacheFile).Av("], ");
							fromEnvironment = true;
						}
						else {
							logSink.WriteLog(2, LogCategory.O.Jd(logSource).JP(logTarget), "The credentials cache file specified by the KRB5CCNAME environment variable does not exist.", new object[0]);
						}
					}
					if (!fromEnvironment) {
						bool fromProperty = false;
						if (!StringUtil2.Ak(options.PC())) {
							if (StringUtil2.j(options.PC())) {
								log.Av("Credentials Cache File [").Av(options.PC()).Av("], ");
								fromProperty = true;
							}
							else {
								logSink.WriteLog(2, LogCategory.O.Jd(logSource).JP(logTarget), "The credentials cache file specified by the KerberosTicketCache property does not exist.", new object[0]);
							}
						}
						if (!fromProperty && !StringUtil2.Ak(options.Pz())) {
							log.Av("Keytab File [").Av(options.Pz()).Av("], ");
						}
						else {
							log.Av("Password").Av(" ");
						}
					}
					// The SPN shown in the log uses the service realm when one is configured,
					// otherwise the resolved client realm.
					if (!StringUtil2.Ak(options.PR())) {
						log.Av("KerberosServiceSPN: ").Av(options.Py() + "@" + options.PR()).Av(", ");
					}
					else {
						log.Av("KerberosServiceSPN: ").Av(options.Py() + "@" + realm).Av(", ");
					}
					if (!StringUtil2.Ak(options.Xe())) {
						log.Av("Kerberos encryption types: " + options.Xe());
					}
					logSink.WriteLog(2, LogCategory.O.Jd(logSource).JP(logTarget), log.ToString(), new object[0]);
				}
				if (options.XX()) {
					SqlBuilder encoded = new SqlBuilder();
					byte[] checksum = new byte[24];
					StringUtil2.o(16L, checksum, 0, 4);
					StringUtil2.o(62L, checksum, 20, 4);
					encoded.Av(StringUtil2.ot(StringUtil2.oF(checksum, false), "utf-8"));
					request.Dh("KerberosGSSChecksum=" + encoded.ToString());
					request.Dh("KerberosAutoRefreshToken=true");
					request.Dh("useInternalKerberos=true");
				}
				request.Dh("PreAuthenticate=true");
				request.Dh("KerberosMaxAuthRetryCount=3");
			}
		}
		// Any realm suffix is cut off the SPN before it is sent. For example, "HTTP/web1@CORP"
		// becomes "HTTP/web1". A leading '@' (index 0) is not treated as a suffix.
		if (!StringUtil2.Ak(options.Py())) {
			string spn = options.Py();
			if (spn.IndexOf('@') > 0) {
				spn = StringSlicer.G(spn, 0, spn.IndexOf('@'));
			}
			request.Dh("KerberosSPN=\"" + spn + "\"");
		}
		if (!StringUtil2.Ak(options.PF())) {
			request.Dh("KerberosToken=\"" + options.PF() + "\"");
		}
		if (!StringUtil2.Ak(options.PC())) {
			request.Dh("KerberosCredentialsCacheFile=\"" + options.PC() + "\"");
		}
		if (!StringUtil2.Ak(options.Pz())) {
			request.Dh("KerberosKeytabFile=\"" + options.Pz() + "\"");
		}
		// Under scheme 5, a ticket cache or keytab supplies the credentials, so user and password
		// are withheld as ShouldSetUser and ShouldSetPassword decide.
		if (ShouldSetUser(user, request.t(), options)) {
			request.DT(user);
		}
		if (ShouldSetPassword(options.Xi(), request.t(), options)) {
			request.DD(options.Xi());
		}
	}
	/// <summary>
	/// An empty user is never set. Under scheme 5 the user is set only when no ticket cache PC() is
	/// configured, and under every other scheme it is always set.
	/// </summary>
	private bool ShouldSetUser(string user, int authScheme, IRequestOptions options) {
		if (StringUtil2.Ak(user)) {
			return false;
		}
		if (authScheme == 5) {
			return StringUtil2.Ak(options.PC());
		}
		return true;
	}
	/// <summary>
	/// An empty password is never set. Under scheme 5 it is set only when neither a ticket cache
	/// nor a keytab is configured, and under other schemes it is always set.
	/// </summary>
	private bool ShouldSetPassword(string password, int authScheme, IRequestOptions options) {
		if (StringUtil2.Ak(password)) {
			return false;
		}
		if (authScheme == 5) {
			return StringUtil2.Ak(options.PC()) && StringUtil2.Ak(options.Pz());
		}
		return true;
	}
	/// <summary>
	/// Builds request and response redaction formatters from the options in every case. The log
	/// source, target, level, suppression flags and byte buffers are set up only when the sink from
	/// options.Xw() is enabled at level 0 for LogCategory.f.
	/// </summary>
	private void ConfigureLogging(IRequestOptions options) {
		requestFormatter = new ValueFormatter();
		requestFormatter.Q(options.Xz());
		ElementList<string> requestPairs = options.hP();
		// The list is read as flat pairs, so elements 0 and 1 form the first pair, elements 2 and
		// 3 the second, and so on.
		for (int index = 0; index < requestPairs.fs(); index += 2) {
			requestFormatter.e(requestPairs.Kf(index), requestPairs.Kf(index + 1));
		}
		responseFormatter = new ValueFormatter();
		responseFormatter.Q(options.he());
		ElementList<string> responsePairs = options.hX();
		for (int index = 0; index < responsePairs.fs(); index += 2) {
			responseFormatter.e(responsePairs.Kf(index), responsePairs.Kf(index + 1));
		}
		logStatusCodes = options.hh();
		if (options.Xw() != null && options.Xw().IsEnabled(0, LogCategory.f)) {
			logSource = options.o();
			logTarget = options.D();
			// The sink's own level is converted with ToNativeLogLevel. For example, sink level 3
			// becomes native level 2.
			request.Dh("LogLevel=" + ToNativeLogLevel(logSink.GetLevel()));
			// Static and built once, so every instance shares the same bytes after the first
			// logging-enabled Prepare.
			if (redactedNotice == null) {
				redactedNotice = StringUtil2.IF("Request may contain sensitive data and has been redacted.");
			}
			suppressRequestLog = options.Pi();
			suppressResponseLog = options.PL();
			// Byte buffers exist only at level 3. Without them LogBytes and BufferLog return at
			// once and no bodies are logged.
			if (options.Xw().IsEnabled(3, LogCategory.f)) {
				requestBuffer = new ResponseBuffer();
				requestBuffer.Entry = LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId);
				responseBuffer = new ResponseBuffer();
				responseBuffer.Entry = LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId);
				// A compressed content encoding (from options.m() or the Content-encoding header)
				// or a content type that options.w rejects switches the request log to hex mode
				// (Mode 1). The first matching test decides.
				if (IsCompressed(options.m())) {
					requestBuffer.Mode = 1;
				}
				else if (IsCompressed(options.Hw("Content-encoding"))) {
					requestBuffer.Mode = 1;
				}
				else if (!options.w(options.R())) {
					requestBuffer.Mode = 1;
				}
				else if (!options.w(options.Hw("Content-Type"))) {
					requestBuffer.Mode = 1;
				}
				// The response buffer starts in text mode here. OnTransferStart may switch it to
				// hex once the response content type is known.
				requestLogHex = requestBuffer.Mode != 0;
				responseLogHex = responseBuffer.Mode != 0;
				responseHeadersLogged = false;
			}
		}
	}
	/// <summary>
	/// Forwards every extra option except the three platform and security flags, which
	/// ApplyPlatformOptions handles. A UsePlatformHTTPClient flag additionally turns keep-alive on.
	/// </summary>
	private void ConfigureSecurityOptions(IRequestOptions options) {
		bool usePlatformClient = false;
		if (options.B() != null) {
			foreach (string option in options.B()) {
				if (StringUtil2.gM(option, "UsePlatformHTTPClient=true")) {
					usePlatformClient = true;
				}
				else if (!StringUtil2.gM(option, "UseInternalSecurityAPI=true") && !StringUtil2.gM(option, "UseManagedSecurityAPI=true")) {
					request.Dh(option);
				}
			}
		}
		if (usePlatformClient) {
			request.Dh("KeepAlive=True");
		}
	}
	/// <summary>
	/// discardConnection picks which pool call takes the connection back. Nulling request and
	/// connection afterwards makes the next EnsurePrepared build a new request.
	/// </summary>
	private void ReleaseConnection() {
		if (connection != null) {
			ConnectionPool pool = ConnectionPool.G();
			if (discardConnection) {
				pool.k(connection);
			}
			else {
				pool.H(connection);
			}
			request = null;
			connection = null;
		}
	}
	/// <summary>
	/// Auto-detection is compared case-insensitively by lower-casing it, so "TRUE" counts, and an
	/// empty value counts as "false".
	/// </summary>
	private void ConfigureProxy(IRequestOptions options) {
		string autoDetect = options.XL();
		if (StringUtil2.Ak(autoDetect)) {
			autoDetect = "false";
		}
		else {
			autoDetect = autoDetect.ToLower();
		}
		// Explicit proxy host, auth scheme, credentials, SSL mode and exceptions apply only when
		// auto-detection is off. An unrecognised auth scheme or SSL mode string leaves that
		// setting untouched.
		if (!StringUtil2.Ak(options.XD()) && !autoDetect.Equals("true")) {
			request.b(options.XD(), options.XJ());
			if (!StringUtil2.Ak(options.Xv())) {
				if (StringUtil2.gM(options.Xv(), "basic")) {
					request.DK(0);
				}
				else if (StringUtil2.gM(options.Xv(), "digest")) {
					request.DK(1);
				}
				else if (StringUtil2.gM(options.Xv(), "proprietary")) {
					request.DK(2);
				}
				else if (StringUtil2.gM(options.Xv(), "none")) {
					request.DK(3);
				}
				else if (StringUtil2.gM(options.Xv(), "ntlm")) {
					request.DK(4);
				}
				else if (StringUtil2.gM(options.Xv(), "negotiate")) {
					request.DK(5);
				}
			}
			if (!StringUtil2.Ak(options.Xm())) {
				request.Dm(options.Xm());
			}
			if (!StringUtil2.Ak(options.XU())) {
				request.Di(options.XU());
			}
			if (!StringUtil2.Ak(options.XA())) {
				request.Dh("ProxyAuthorization=" + options.XA());
			}
			if (StringUtil2.gM(options.Xy(), "auto")) {
				request.DE(0);
			}
			else if (StringUtil2.gM(options.Xy(), "always")) {
				request.DE(1);
			}
			else if (StringUtil2.gM(options.Xy(), "never")) {
				request.DE(2);
			}
			else if (StringUtil2.gM(options.Xy(), "tunnel")) {
				request.DE(3);
			}
			if (!StringUtil2.Ak(options.Xo())) {
				request.Dh("ProxyExceptionsList=" + options.Xo());
			}
		}
		// With auto-detection on, proxy read errors are not raised and detection is enabled
		// instead of any explicit proxy.
		if (autoDetect.Equals("true")) {
			request.Dh("RaiseProxyReadErrors=false");
			request.Ds(true);
		}
	}
	/// <summary>
	/// Nothing is configured without a firewall host from options.PS(). Credentials are sent only
	/// when a user is given, and an unrecognised firewall type string leaves the type unset.
	/// </summary>
	private void ConfigureFirewall(IRequestOptions options) {
		if (!StringUtil2.Ak(options.PS())) {
			request.d();
			request.j(options.PS());
			request.T(options.Ph());
			if (!StringUtil2.Ak(options.Pt())) {
				request.h(options.Pt());
				request.C(options.PX());
			}
			if (StringUtil2.gM(options.Pq(), "none")) {
				request.Q(0);
			}
			else if (StringUtil2.gM(options.Pq(), "tunnel")) {
				request.Q(1);
			}
			else if (StringUtil2.gM(options.Pq(), "socks4")) {
				request.Q(2);
			}
			else if (StringUtil2.gM(options.Pq(), "socks5")) {
				request.Q(3);
			}
		}
	}
	/// <summary>
	/// alternateClient.G() runs before the charset is taken from options.t(), which later encodes
	/// bodyText and form fields.
	/// </summary>
	private void ConfigureCharset(IRequestOptions options) {
		if (alternateClient != null) {
			alternateClient.G();
		}
		charset = options.t();
	}
	/// <summary>
	/// The client certificate type comes from options.hK() unless that is -1. In that case it is
	/// derived from the type name, and a name that still yields -1 aborts with EngineException. A
	/// missing password becomes "" and a missing subject becomes "*".
	/// </summary>
	private void ConfigureSsl(IRequestOptions options) {
		if (options.Xt() != null) {
			request.N(options.Xt());
		}
		if (!StringUtil2.Ak(options.hq())) {
			int certType = options.hK() == -1 ? StringUtil2.Iz(options.hB()) : options.hK();
			string certStore = options.hq();
			string certPassword = StringUtil2.Ak(options.ht()) ? "" : options.ht();
			string certSubject = StringUtil2.Ak(options.hw()) ? "*" : options.hw();
			if (certType == -1) {
				throw new EngineException("The SSLClientCertType value '" + options.hB() + "' is invalid.");
			}
			request.U(certType, certStore, certPassword, certSubject);
		}
		if (!StringUtil2.Ak(options.hS())) {
			AuthConfigurator.p(request, options.hS(), logSink);
		}
		// The content decoder and the two body-logging switches are refreshed on every Prepare,
		// even though they sit in the SSL step.
		contentDecoder = options.XB();
		logRequestBody = options.F();
		logResponseBody = options.C();
	}
	/// <summary>
	/// The pool key combines URL, pool key, certificate store, subject and options.i(). A pooled
	/// request without a pool key fails with a 500 ProviderException before the pool is asked.
	/// </summary>
	private IPooledConnection AcquireConnection(IRequestOptions options) {
		string poolKey = options.y();
		string certStore = options.hq();
		string certSubject = options.hw();
		string key = ConnectionPool.v(options.ho(), poolKey, certStore, certSubject, options.i());
		if (pooled && StringUtil2.Ak(poolKey)) {
			throw new ProviderException("500", "Unable to retrieve a connection from the pool. The connection pool key is not set.");
		}
		// Pooled connections used with a field emitter get a separate key. ApplyDefaults sets
		// ReduceMemoryAllocation from the emitter's presence, so the two kinds are not shared.
		if (pooled && fieldEmitter != null) {
			key += "-en";
		}
		return ConnectionPool.G().i(key, pooled);
	}
	/// <summary>
	/// Baseline request settings. Prepare applies them before SSL, auth and logging, so later steps
	/// can override them. For example, the 60 passed to DQ here is replaced by options.hv() at the
	/// end of Prepare.
	/// </summary>
	private void ApplyDefaults(IRequestOptions options) {
		request.Dx(0L);
		request.Dh("FireTransferForProxyAuthErrors=true");
		request.Dh("SynchronizeEvents=false");
		request.Dh("InBufferSize=" + options.hL());
		request.Dh("SSLIncludeCertChain=True");
		if (StringUtil2.Ak(options.hD())) {
			request.Dh("UserAgent=EvdeFen Data Provider Engine - www.provider.example - gzip");
		}
		else {
			request.Dh("UserAgent=" + options.hD());
		}
		request.Dh("HTTPVersion=1.1");
		request.w(1);
		request.DQ(60);
		request.Dh("AllowNTLMFallback=True");
		request.Dh("ReduceMemoryAllocation=" + (fieldEmitter != null));
	}
	/// <summary>
	/// Runs before ApplyDefaults and only on connections where connection.l() is false. Just these
	/// three flags and HTTP2HeadersWithoutIndexing options are forwarded here.
	/// </summary>
	private void ApplyPlatformOptions(IRequestOptions options) {
		if (options.B() == null) {
			return;
		}
		foreach (string option in options.B()) {
			if (StringUtil2.gM(option, "UsePlatformHTTPClient=true")) {
				request.Dh("UsePlatformHTTPClient=true");
			}
			else if (StringUtil2.gM(option, "UseInternalSecurityAPI=true")) {
				request.Dh("UseInternalSecurityAPI=true");
			}
			else if (StringUtil2.gM(option, "UseManagedSecurityAPI=true")) {
				request.Dh("UseManagedSecurityAPI=true");
			}
			else if (StringUtil2.S(option, "HTTP2HeadersWithoutIndexing=", true)) {
				request.Dh(option);
			}
		}
	}
	/// <summary>
	/// Order matters: the request must exist before any configure step, and logging is set up after
	/// auth so auth logging uses the sink taken in the constructor. Any failure, including a null
	/// connection, is rethrown as EngineException carrying the message from StringUtil2.IY.
	/// </summary>
	private void Prepare(IRequestOptions options) {
		try {
			connection = AcquireConnection(options);
			if (connection == null) {
				throw new ConfigRule((Exception)ResourceStrings.j("EHttpRequest", ResourceStrings.w, new object[0]));
			}
			request = connection.B(timeoutTracker);
			// Proxy, firewall and extra options are applied only when connection.l() is false, on
			// both sides of the common steps.
			if (!connection.l()) {
				ApplyPlatformOptions(options);
			}
			ApplyDefaults(options);
			ConfigureSsl(options);
			ConfigureAuth(options);
			ConfigureLogging(options);
			ConfigureCharset(options);
			request.DQ(options.hv());
			if (!connection.l()) {
				ConfigureProxy(options);
				ConfigureFirewall(options);
				ConfigureSecurityOptions(options);
			}
		}
		catch (Exception ex) {
			throw new EngineException(StringUtil2.IY(ex));
		}
	}
	/// <summary>
	/// Prepares only when no request exists yet. ConfigureLogging copies the suppression flags only
	/// when logging is enabled, so copying them here applies them in every case. A configured
	/// charset is likewise re-applied after Prepare.
	/// </summary>
	private void EnsurePrepared() {
		if (request == null) {
			string charsetOverride = options.t();
			bool? suppressRequest = options.Pi();
			bool? suppressResponse = options.PL();
			Prepare(options);
			if (!StringUtil2.Ak(charsetOverride)) {
				charset = charsetOverride;
			}
			if (suppressRequest.HasValue) {
				suppressRequestLog = suppressRequest.Value;
			}
			if (suppressResponse.HasValue) {
				suppressResponseLog = suppressResponse.Value;
			}
		}
	}
	/// <summary>
	/// Opens a tracing span named after the lower-cased method and records method, URL and
	/// protocol. The span records any exception before it is rethrown unchanged.
	/// </summary>
	private void Execute(string method) {
		span = Tracer.s.j(SpanNames.T + ".http." + method.ToLower());
		span.p("http.method", method);
		span.p("url.full", vU.D(options.ho()));
		span.p("net.protocol.version", options.Po());
		try {
			span.D();
			long start = Clock.a();
			// Cleared on every call so that only failures from this call can make
			// ReleaseConnection discard the connection.
			discardConnection = false;
			Send(method);
			long end = Clock.a();
			if (logSink != null) {
				logSink.WriteLog(2, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), "Request completed in {0} ms.", new object[] { end - start });
			}
		}
		catch (Exception ex) {
			span.i(ex);
			throw;
		}
		finally {
			// Runs on success and failure alike, so the trace targets are never carried into the
			// next call and the connection is always handed back.
			span.j();
			requestTrace = null;
			fieldEmitter = null;
			ReleaseConnection();
		}
	}
	/// <summary>
	/// Clears the previous call's errors, then takes one of two paths: the alternateClient path,
	/// which prepares and sends through that client, or the native request path.
	/// </summary>
	private void Send(string method) {
		pendingError = null;
		fatalError = null;
		errorText = null;
		hasErrorBuilder = false;
		errorBuilder = null;
		if (alternateClient != null) {
			try {
				object body;
				// Prepare runs on every call here rather than through EnsurePrepared, so each send
				// rebuilds the request configuration.
				Prepare(options);
				request.Dj(options.ho());
				if (StringSlicer.C(method, "upload")) {
					method = options.G();
					SetRawBody(BuildUploadBody());
				}
				requestStarted = false;
				responseHandled = false;
				// Body choice: rawBody plus the bytes from options.X() when both exist, otherwise
				// the options.X() bytes alone, otherwise BuildBodyText replaced by rawBody when
				// that is set. A failure while joining leaves the combined bytes gathered so far.
				if (options.X() != null && rawBody != null) {
					ByteBuilder combined = new ByteBuilder();
					try {
						combined.UJ(rawBody);
						combined.UJ(StringUtil2.F(options.X()));
					}
					catch (Exception) {
					}
					body = combined.D();
				}
				else if (options.X() != null) {
					body = StringUtil2.F(options.X());
				}
				else {
					body = BuildBodyText();
					if (rawBody != null) {
						body = rawBody;
					}
				}
				if (!StringUtil2.Ak(options.R())) {
					alternateContentType = options.R();
				}
				alternateClient.G(timeoutTracker, method, body);
				if (pendingError != null) {
					throw pendingError;
				}
				if (fatalError != null) {
					throw fatalError;
				}
				// Without an error text, any status above 0 outside the 2xx range, other than 101,
				// is a protocol error. For example, status 404 gives 404/100 = 4, so errorText
				// becomes "HTTP protocol error. 404".
				if (StringUtil2.Ak(errorText)) {
					if (statusCode > 0 && statusCode / 100 != 2 && statusCode != 101) {
						// Under scheme 4 or 5 with fewer than two 401s counted, the request is
						// sent once more, and the error text is set only if that retry also fails.
						if ((request.t() == 4 || request.t() == 5) && authAttempts < 2) {
							alternateClient.G(timeoutTracker, method, body);
							if (StringUtil2.Ak(errorText) && statusCode > 0 && statusCode / 100 != 2
									&& statusCode != 101) {
								errorText = "HTTP protocol error. " + statusCode;
							}
						}
						else {
							errorText = "HTTP protocol error. " + statusCode;
						}
					}
				}
				if (!StringUtil2.Ak(errorText)) {
					RaiseError(new ProviderException("CoreException", errorText));
				}
			}
			finally {
				// Runs even when an error is thrown, so response logging, the Kerberos hook and
				// errorText from the error builder are always finished.
				OnTransferEnd(1);
			}
			return;
		}
		// The native path starts with empty cookie and header sets, so nothing from an earlier
		// call is merged into this response.
		cookies = new ParameterSet();
		responseHeaders = new ParameterSet();
		requestStarted = false;
		responseHandled = false;
		EnsurePrepared();
		SetHost(options.ho());
		request.Dj(options.ho());
		request.u(options.Po());
		request.Dx(options.hi());
		if (!StringUtil2.Ak(options.PU())) {
			request.p(options.PU());
		}
		if (options.X() != null) {
			request.DR((Stream)options.X());
		}
		if (options.hU()) {
			request.Dh("UseChunkedEncoding=true");
		}
		request.w(options.PK());
		if (!StringUtil2.Ak(options.S())) {
			request.v(options.S());
		}
		if (!StringUtil2.Ak(options.Xn())) {
			request.Df(options.Xn());
		}
		if (!StringUtil2.Ak(options.e())) {
			request.D(options.e());
		}
		if (!StringUtil2.Ak(options.R())) {
			request.m(options.R());
		}
		if (options.w() != null) {
			IBoxedSource names = options.w().k();
			while (names.HasValue()) {
				string name = (string)names.GetBoxed();
				request.T(name, options.w().t(name));
			}
		}
		// Each header from BuildExtraHeaders ends in CRLF, and the last two characters are cut.
		// For example, "A: 1\r\nB: \"\"\r\n" is sent as "A: 1\r\nB: \"\"". Without extra headers
		// the value is reset to "".
		if (options.Pw() != null && options.Pw().V() > 0) {
			string extraHeaders = BuildExtraHeaders();
			request.R(StringSlicer.G(extraHeaders, 0, extraHeaders.Length - 2));
		}
		else {
			request.R("");
		}
		// rawBody wins over bodyText, and bodyText is encoded with the current charset only when
		// no raw body was set.
		byte[] payload = rawBody;
		if (payload == null) {
			payload = StringUtil2.ol(bodyText, charset);
		}
		// PATCH, PUT and DELETE fall back to a form body when the payload is missing or empty. The
		// post type defaults to "URL", which gives EncodeForm output.
		if (StringUtil2.gM(method, "patch") || StringUtil2.gM(method, "put") || StringUtil2.gM(method, "delete")) {
			request.y(method.ToUpper());
			string postType = StringUtil2.gR(options.m(), "URL");
			if (payload == null || payload.Length == 0) {
				payload = BuildFormBody(postType);
			}
			request.Db(payload);
		}
		else if (StringUtil2.gM(method, "get")) {
			if (!StringUtil2.Ak(options.XS())) {
				request.a(options.XS());
			}
			if (options.Xq() != null) {
				request.DN((Stream)options.Xq());
			}
			request.y("GET");
			// When options.PD() is set and a payload exists, GET carries that body and the local
			// method changes to "POST", so the dispatch below takes the final branch.
			if (options.PD() && payload != null) {
				request.Db(payload);
				method = "POST";
			}
		}
		else if (StringSlicer.C(method, "post")) {
			string postType = StringUtil2.gR(options.m(), "URL");
			if (StringSlicer.C(postType, "querystring")) {
				string queryUrl = options.ho() + "?" + EncodeForm(formFields);
				options.kd(queryUrl);
				request.Dj(queryUrl);
				request.y("GET");
			}
			else {
				if (payload == null || payload.Length == 0) {
					payload = BuildFormBody(postType);
				}
				request.y("POST");
				request.Db(payload);
			}
		}
		else if (StringSlicer.C(method, "upload")) {
			payload = BuildUploadBody();
			request.y(options.G());
			request.Db(payload);
		}
		// Execute reports Clock.a() differences as milliseconds, so an hA() value of 30 puts the
		// deadline 30000 ms ahead. A value of 0 or less sets no deadline.
		if (options.hA() > 0) {
			long deadline = Clock.a() + options.hA() * 1000L;
			timeoutTracker.G(deadline);
		}
		Exception failure = null;
		try {
			// PATCH, POST and upload all reach the final branch. A DELETE goes through that branch
			// too when it has a payload or an options.X() body, after its verb is forced to
			// DELETE.
			if (StringSlicer.C(method, "get")) {
				request.Dy(request.Q());
			}
			else if (StringSlicer.C(method, "head")) {
				request.Du(request.Q());
			}
			else if (StringSlicer.C(method, "put")) {
				request.Da(request.Q());
			}
			else if (StringSlicer.C(method, "delete")) {
				if (payload != null && payload.Length != 0 || options.X() != null) {
					request.y("DELETE");
					request.Dp(request.Q());
				}
				else {
					request.Dw(request.Q());
				}
			}
			else {
				request.Dp(request.Q());
			}
		}
		catch (Exception ex) {
			// A ConnectionWrapperException or an expired deadline marks the connection for
			// discarding instead of reuse.
			if (ex is ConnectionWrapperException || timeoutTracker.m()) {
				discardConnection = true;
			}
			if (!requestStarted && logSink != null) {
				string redactedUrl = RedactRequest(request.Q());
				logSink.WriteLog(2, LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId), "{0} {1}. Error: {2}", new object[] { request.w().ToUpper(), redactedUrl, StringUtil2.IY(ex) });
			}
			failure = ex;
		}
		finally {
			// Errors are checked once even when no response event ran. The traces are closed for
			// direction 1 after a failure, and OnTransferEnd is skipped for 401 and 407.
			if (!responseHandled) {
				CheckResponse(failure);
			}
			if (failure != null) {
				if (requestTrace != null) {
					requestTrace.Skip(1);
				}
				else if (fieldEmitter != null) {
					fieldEmitter.Skip(1);
				}
				if (statusCode != 401 && statusCode != 407) {
					OnTransferEnd(1);
				}
			}
			// Precedence: a pendingError from CheckResponse or the error builder comes first, then
			// fatalError, and only then the raw transport failure through RaiseError.
			if (pendingError != null) {
				throw pendingError;
			}
			if (fatalError != null) {
				throw fatalError;
			}
			if (failure != null) {
				RaiseError(failure);
			}
		}
	}
	/// <summary>
	/// Uri parsing throws on a relative or malformed URL, which aborts Send before any request is
	/// made.
	/// </summary>
	private void SetHost(string url) {
		Uri uri = new Uri(url);
		request.DL(uri.Host);
		request.DC(uri.Scheme);
	}
	private string RedactRequest(string text) {
		return requestFormatter.t(text, null, ValueFormatter.Y);
	}
	/// <summary>
	/// Direction 0 uses the request formatter and request content type, direction 1 the response
	/// formatter and response Content-Type. With useContentType false, the content type is dropped
	/// and ValueFormatter.Y is passed as the patterns. Any other direction returns the text
	/// unchanged.
	/// </summary>
	private string Redact(int direction, string text, bool useContentType) {
		string contentType = "";
		ValueFormatter formatter = null;
		if (direction == 0) {
			formatter = requestFormatter;
			contentType = alternateClient != null ? alternateContentType : request.n();
		}
		else if (direction == 1) {
			formatter = responseFormatter;
			contentType = GetContentType();
		}
		if (formatter != null) {
			string[] patterns = null;
			if (!useContentType) {
				contentType = null;
				patterns = ValueFormatter.Y;
			}
			text = formatter.t(text, contentType, patterns);
		}
		return text;
	}
	/// <summary>
	/// Each field adds CRLF, a Content-Disposition header (with a base64 Content-Transfer-Encoding
	/// line for byte[] values), a blank line, the value, CRLF and the delimiter. For example, field
	/// a=1 adds "\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n" followed by the
	/// delimiter.
	/// </summary>
	private string BuildMultipartFields(IList<FormField> fields) {
		SqlBuilder builder = new SqlBuilder();
		foreach (FormField field in fields) {
			string header = string.Concat(new string[] {
				"Content-Disposition: form-data; name=\"",
				field.Name,
				"\"\r\n",
				field.Value is byte[] ? "Content-Transfer-Encoding: base64\r\n" : "",
				"\r\n"
			});
			builder.Av("\r\n");
			builder.Av(header);
			builder.Av(field.Value is byte[] ? StringUtil2.Ao((byte[])field.Value) : field.Value);
			builder.Av("\r\n");
			builder.Av(StringUtil2.ot(Boundary, charset));
		}
		return builder.ToString();
	}
	/// <summary>
	/// The multipart body is the delimiter, then the field parts, then two dashes that turn the
	/// last delimiter into the closing one. Choosing multipart also sets the Content-Type on both
	/// request and options. Any other post type gives EncodeForm text in the current charset.
	/// </summary>
	private byte[] BuildFormBody(string postType) {
		byte[] body;
		if (StringUtil2.gM(postType, "multipartformdata")) {
			body = new byte[0];
			int length = Boundary.Length;
			body = Resize(body, length);
			CopyInto(Boundary, body, 0);
			if (formFields != null && formFields.Count > 0) {
				byte[] fieldBytes = StringUtil2.ol(BuildMultipartFields(formFields), charset);
				length = body.Length;
				body = Resize(body, body.Length + fieldBytes.Length);
				CopyInto(fieldBytes, body, length);
			}
			length = body.Length;
			body = Resize(body, length + 2);
			CopyInto(new byte[] { 45, 45 }, body, length);
			SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
		}
		else {
			body = StringUtil2.ol(EncodeForm(formFields), charset);
		}
		return body;
	}
	/// <summary>
	/// Lays out the same multipart frame as BuildFormBody but appends uploadData after the field
	/// parts and before the closing dashes. It sets the multipart Content-Type unconditionally.
	/// </summary>
	private byte[] BuildUploadBody() {
		SetContentType("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
		byte[] body = new byte[0];
		int length = Boundary.Length;
		body = Resize(body, length);
		CopyInto(Boundary, body, 0);
		if (formFields != null && formFields.Count > 0) {
			byte[] fieldBytes = StringUtil2.ol(BuildMultipartFields(formFields), charset);
			length = body.Length;
			body = Resize(body, body.Length + fieldBytes.Length);
			CopyInto(fieldBytes, body, length);
		}
		if (uploadData != null && uploadData.Length > 0) {
			length = body.Length;
			body = Resize(body, body.Length + uploadData.Length);
			CopyInto(uploadData, body, length);
		}
		length = body.Length;
		body = Resize(body, length + 2);
		CopyInto(new byte[] { 45, 45 }, body, length);
		return body;
	}
	/// <summary>
	/// Writes the type to both the request and options, so later reads from either one agree.
	/// </summary>
	private void SetContentType(string contentType) {
		request.m(contentType);
		options.a(contentType);
	}
	/// <summary>
	/// Builds "Name: value\r\n" lines. An empty value is written as two double quotes, so the
	/// header line is never left without a value.
	/// </summary>
	private string BuildExtraHeaders() {
		SqlBuilder builder = new SqlBuilder();
		IBoxedSource names = options.Pw().w();
		while (names.HasValue()) {
			string name = (string)names.GetBoxed();
			string value = (string)options.Pw().V(name);
			builder.Av(name);
			builder.Av(": ");
			if (StringUtil2.Ak(value)) {
				builder.Av("\"\"");
			}
			else {
				builder.Av(value);
			}
			builder.Av("\r\n");
		}
		return builder.ToString();
	}
	/// <summary>
	/// A buffer in text mode (Mode 0) is always buffered, whatever the caller asked for. A null
	/// buffer (logging below level 3) makes this a no-op.
	/// </summary>
	private void LogBytes(ResponseBuffer buffer, byte[] data, bool buffered) {
		if (buffer == null) {
			return;
		}
		if (buffer.Mode == 0) {
			buffered = true;
		}
		BufferLog(buffer, data, 0, data.Length, buffered);
	}
	/// <summary>
	/// Bytes are appended while they fit and buffering is wanted. Otherwise pending bytes are
	/// flushed first and the buffer replaced. Unbuffered data is then written straight out as text,
	/// data smaller than the buffer starts the new buffer, and larger data is written straight out.
	/// For example, 500 bytes at Position 8000 of 8192 flush the 8000 and leave Position 500.
	/// </summary>
	private void BufferLog(ResponseBuffer buffer, byte[] data, int offset, int count, bool buffered) {
		if (buffer == null) {
			return;
		}
		int free = buffer.Data.Length - buffer.Position;
		bool fits = free < count ? false : buffered;
		if (!fits) {
			if (buffer.Position > 0) {
				buffer.FlushText(3, logSink);
			}
			buffer.Position = 0;
			buffer.Data = new byte[buffer.Data.Length];
			if (!buffered) {
				buffer.AppendBytes(3, logSink, data, offset, count);
			}
			else if (count < buffer.Data.Length) {
				Clock.j(data, offset, buffer.Data, 0, count);
				buffer.Position += count;
			}
			else {
				buffer.WriteBytes(3, logSink, data, offset, count);
			}
		}
		else {
			Clock.j(data, offset, buffer.Data, buffer.Position, count);
			buffer.Position += count;
		}
	}
	/// <summary>
	/// Direction 0 logs the redacted request line and, at level 3, connection reuse, auth details
	/// and sent headers. Direction 1 resets the response buffer and switches it to hex when
	/// options.w rejects the response Content-Type. In both directions the buffer Position is
	/// cleared so each transfer starts a fresh log.
	/// </summary>
	private void OnTransferStart(int direction) {
		if (logSink != null) {
			if (direction == 0) {
				if (requestBuffer != null) {
					requestBuffer.Position = 0;
				}
				string url = RedactRequest(request.Q());
				logSink.WriteLog(2, LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId), "{0} {1}", new object[] { request.w().ToUpper(), url });
			}
			else {
				if (responseBuffer != null) {
					responseBuffer.Position = 0;
					if (!options.w(GetContentType())) {
						responseBuffer.Mode = 1;
						responseLogHex = true;
					}
				}
				responseHeadersLogged = false;
			}
			if (direction == 0) {
				if (logSink.IsEnabled(3, LogCategory.C)) {
					SqlBuilder log = new SqlBuilder();
					log.Av("[");
					if (connection.y()) {
						log.Av("Reused");
					}
					else {
						log.Av("New");
					}
					log.Av("]\r\n[HTTP Headers]\r\n");
					log.Av("HTTP Auth Scheme: ").Av(request.t());
					log.Av("\r\nUser: ").Av(request.z());
					log.Av("\r\nPassword: ").Av(StringUtil2.gp(request.A(), ".", "*")).Av("\r\n");
					if (request.t() == 4 && StringUtil2.Ak(request.z()) && StringUtil2.Ak(request.A())) {
						log.Av("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
						if (statusCode == 401) {
							log.Av("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
						}
					}
					if (request.t() == 5) {
						log.Av("\r\nKerberos: ").Av(request.Dh("KerberosLog")).Av("\r\n");
					}
					string sentHeaders = request.Dh("SentHeaders");
					if (StringUtil2.Ak(sentHeaders)) {
						sentHeaders = offlineRequestHeaders.ToString();
					}
					log.Av(RedactRequest(StringUtil2.Ik(sentHeaders)));
					log.Av("\r\n");
					logSink.WriteLog(3, LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId), RedactRequest(log.ToString()), new object[0]);
				}
			}
			else {
				if (logSink.IsEnabled(3, LogCategory.j)) {
					SqlBuilder log = new SqlBuilder();
					log.Av("\r\n[HTTP Headers]");
					string receivedHeaders = request.r();
					if (StringUtil2.Ak(receivedHeaders)) {
						receivedHeaders = offlineResponseHeaders.ToString();
					}
					log.Av("\r\n").Av(request.m()).Av("\r\n").Av(Redact(1, StringUtil2.Ik(receivedHeaders), false));
					logSink.WriteLog(3, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), log.ToString(), new object[0]);
					responseHeadersLogged = true;
				}
			}
		}
		// After a first 401 under scheme 4 or 5, the handled flag is reset so the retried response
		// is checked again.
		if ((request.t() == 4 || request.t() == 5) && authAttempts >= 1) {
			responseHandled = false;
		}
		// Direction 0 only records that the request began. Direction 1 runs CheckResponse unless
		// it already ran for this response.
		if (direction == 1 && !responseHandled) {
			CheckResponse(null);
		}
		else if (direction == 0) {
			requestStarted = true;
		}
	}
	/// <summary>
	/// Converts the recorded status into errors. A missing response sets pendingError, and codes
	/// listed in options.XC() set a coded ConfigRule. Codes in options.Xh() set fatalError, and
	/// statuses of 400 or more create the error builder that reads the body. For 301 and 302 the
	/// handled flag stays false so the redirected response is checked too.
	/// </summary>
	private void CheckResponse(Exception error) {
		if (statusCode != 301 && statusCode != 302) {
			responseHandled = true;
		}
		// Status 0 with no status text means no response arrived. For example, a failure message
		// of "Connection refused" gives "Invalid HTTP response from <host>! Connection refused."
		// Messages about unknown hosts or interrupted threads, and a null error, set no
		// pendingError here.
		if (statusCode == 0 && StringUtil2.Ak(statusText)) {
			string message = null;
			if (error != null) {
				message = error.Message;
			}
			bool report;
			if (message != null) {
				report = !message.Contains("No such host is known") && !message.Contains("Thread was interrupted");
			}
			else {
				report = false;
			}
			if (report) {
				SqlBuilder text = new SqlBuilder();
				string host = UrlFormatter.w(options.ho());
				text.Av("Invalid HTTP response");
				if (!StringUtil2.Ak(host)) {
					text.Av(" from " + host);
				}
				text.Av("!");
				if (message != null) {
					text.Av(" ").Av(message).Av(".");
				}
				string errorMessage = text.ToString();
				if (error != null && logSink != null) {
					logSink.WriteLog(2, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), "Error: " + errorMessage + " Stack: {0}", new object[] { StringUtil2.Iv(error) });
				}
				pendingError = new ConfigRule("500", errorMessage);
				pendingError.y(0);
			}
		}
		// When the status appears in the XC list, a ConfigRule carrying the status code and text
		// replaces any pendingError set above.
		if (options.XC() != null && options.XC().Length > 0) {
			for (int index = 0; index < options.XC().Length; index++) {
				if (statusCode == options.XC()[index]) {
					SqlBuilder text = new SqlBuilder();
					text.Av("Code: ").Av(statusCode).Av(", Status: ").Av(statusText).Av(".");
					string errorMessage = text.ToString();
					if (error != null && logSink != null) {
						logSink.WriteLog(2, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), "Error: " + errorMessage + " Stack: {0}", new object[] { StringUtil2.Iv(error) });
					}
					pendingError = new ConfigRule(statusCode + "", errorMessage);
				}
			}
		}
		if (options.Xh() != null && options.Xh().Length > 0) {
			for (int index = 0; index < options.Xh().Length; index++) {
				if (statusCode == options.Xh()[index]) {
					fatalError = new KeyNotFoundException(statusCode + ": " + statusText);
				}
			}
		}
		// The error content type comes from options.Pe() when set, otherwise from the response
		// header. The builder's error is used only if nothing set pendingError first. A
		// ProviderException from building it is written to the response log and otherwise ignored.
		if (statusCode >= 400) {
			try {
				string errorContentType = null;
				if (!StringUtil2.Ak(options.Pe())) {
					errorContentType = options.Pe();
				}
				else {
					errorContentType = GetContentType();
				}
				errorBuilder = new ErrorResponseBuilder(errorContentType, options);
				hasErrorBuilder = true;
				if (pendingError == null) {
					pendingError = errorBuilder.r(statusCode);
				}
			}
			catch (ProviderException ex) {
				if (logSink != null) {
					LogBytes(responseBuffer, FormatLogError(ex), false);
				}
			}
		}
	}
	/// <summary>
	/// Direction 0 flushes the request body log, redacting it first when body logging is in text
	/// mode. Direction 1 logs response headers if OnTransferStart did not, flushes the body log and
	/// writes the byte count. In every case errorText is then taken from the error builder when one
	/// exists.
	/// </summary>
	private void OnTransferEnd(int direction) {
		if (kerberosAuthenticator != null) {
			kerberosAuthenticator.k(request, options, charset, direction, (string)responseHeaders.V("content-type"));
		}
		if (logSink != null) {
			if (direction == 0) {
				if (logSink.IsEnabled(3, null) && requestBuffer != null) {
					if (requestBuffer.Position > 0) {
						if (logRequestBody && !requestLogHex) {
							ReplaceLog(direction, StringUtil2.gO(requestBuffer.Data, 0, requestBuffer.Position));
						}
						requestBuffer.FlushText(3, logSink);
					}
				}
			}
			else if (direction == 1) {
				if (logSink.IsEnabled(3, LogCategory.j)) {
					if (!responseHeadersLogged) {
						string receivedHeaders = request.r();
						if (StringUtil2.Ak(receivedHeaders)) {
							receivedHeaders = offlineResponseHeaders.ToString();
						}
						SqlBuilder log = new SqlBuilder();
						log.Av("\r\n[HTTP Headers]");
						log.Av("\r\n").Av(request.m()).Av("\r\n").Av(Redact(1, StringUtil2.Ik(receivedHeaders), false));
						logSink.WriteLog(3, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), log.ToString(), new object[0]);
						responseHeadersLogged = true;
					}
					if (responseBuffer != null && responseBuffer.Position > 0) {
						if (logResponseBody && !responseLogHex) {
							ReplaceLog(direction, StringUtil2.gO(responseBuffer.Data, 0, responseBuffer.Position));
						}
						responseBuffer.FlushText(3, logSink);
					}
				}
				if (request != null) {
					logSink.WriteLog(2, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), "{0}, {1} Bytes Transferred", new object[] { request.m(), request.Dh("BytesTransferred") });
				}
			}
		}
		if (hasErrorBuilder) {
			errorText = errorBuilder.k();
		}
	}
	/// <summary>
	/// Clears the buffer and refills it with the redacted form of the whole logged text. If
	/// redaction throws, only the formatted error is logged.
	/// </summary>
	private void ReplaceLog(int direction, string text) {
		string redacted = Redact(direction, text, true);
		if (direction == 0) {
			if (requestBuffer != null) {
				requestBuffer.Position = 0;
				requestBuffer.Data = new byte[requestBuffer.Data.Length];
				try {
					LogBytes(requestBuffer, StringUtil2.IF(redacted), true);
				}
				catch (ProviderException ex) {
					LogBytes(requestBuffer, FormatLogError(ex), false);
				}
			}
		}
		else {
			if (responseBuffer != null) {
				responseBuffer.Position = 0;
				responseBuffer.Data = new byte[responseBuffer.Data.Length];
				try {
					LogBytes(responseBuffer, StringUtil2.IF(redacted), true);
				}
				catch (ProviderException ex) {
					LogBytes(responseBuffer, FormatLogError(ex), false);
				}
			}
		}
	}
	/// <summary>
	/// Empty chunks are ignored. Each chunk goes to the Kerberos hook, then to the request or
	/// response body log (redacted per chunk in text mode), and response chunks also feed the error
	/// builder.
	/// </summary>
	private void OnData(int direction, byte[] data, int offset, int count) {
		if (count == 0) {
			return;
		}
		if (kerberosAuthenticator != null) {
			kerberosAuthenticator.V(direction, data, offset, count);
		}
		if (logSink != null && logSink.IsEnabled(3, null)) {
			if (direction == 0 && !(suppressRequestLog.HasValue && suppressRequestLog.Value)) {
				if (logRequestBody && !requestLogHex) {
					try {
						data = StringUtil2.IF(Redact(direction, StringUtil2.gO(data, offset, count), true));
					}
					catch (ProviderException ex) {
						LogBytes(requestBuffer, FormatLogError(ex), false);
					}
					count = data.Length;
				}
				BufferLog(requestBuffer, data, offset, count, true);
			}
			else if (direction == 1 && !(suppressResponseLog.HasValue && suppressResponseLog.Value && !logStatusCodes.Contains(StringUtil2.MP(statusCode)))) {
				if (logResponseBody && !responseLogHex) {
					try {
						data = StringUtil2.IF(Redact(direction, StringUtil2.gO(data, offset, count), true));
					}
					catch (ProviderException ex) {
						LogBytes(responseBuffer, FormatLogError(ex), false);
					}
					count = data.Length;
				}
				BufferLog(responseBuffer, data, offset, count, true);
			}
		}
		// The builder is fed until it produces an error. The first non-null result sticks, and
		// later chunks are ignored once pendingError is set.
		if (direction == 1 && hasErrorBuilder) {
			if (pendingError == null) {
				pendingError = errorBuilder.m(data, offset, count);
			}
		}
	}
	/// <summary>
	/// Resets the header-logged flag and the request buffer so the next hop of a redirect is logged
	/// from the start.
	/// </summary>
	private void OnRedirect(string location, bool[] flags) {
		if (logSink != null && logSink.IsEnabled(2, LogCategory.C)) {
			logSink.WriteLog(2, LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId), "Redirecting to {0}", new object[] { location });
		}
		responseHeadersLogged = false;
		if (requestBuffer != null) {
			requestBuffer.Position = 0;
		}
	}
	/// <summary>
	/// Returns an empty array when level 2 is disabled for the request category or the text cannot
	/// be converted, so callers can log the result unconditionally.
	/// </summary>
	private byte[] FormatLogError(ProviderException error) {
		byte[] result = new byte[0];
		if (logSink != null && logSink.IsEnabled(2, LogCategory.C)) {
			StringBuilder text = new StringBuilder();
			LogCategory.C.Jd(logSource).JP(logTarget).JU(requestId).JT(text);
			text.Append("Exception: ").Append(StringUtil2.IY(error));
			try {
				result = StringUtil2.IF(text.ToString());
			}
			catch (ProviderException) {
			}
		}
		return result;
	}
	/// <summary>
	/// Builds the message through UrlFormatter, letting errorText take over when it is set, and
	/// logs it with the stack. A status from 100 to 600 becomes a ProviderException with that code
	/// (401 becomes UnauthorizedException). Any other status, including 0 when no response arrived,
	/// gives EngineException.
	/// </summary>
	private void RaiseError(Exception error) {
		string errorDetail = errorBuilder == null ? null : errorBuilder.k();
		string message = UrlFormatter.G(error, errorDetail, statusText, statusCode);
		UrlFormatter.G(error, message, options.ho(), statusCode, statusText, options.XR(), options.XF());
		message = StringUtil2.gR(errorText, message);
		if (logSink != null) {
			logSink.WriteLog(2, LogCategory.j.Jd(logSource).JP(logTarget).JU(requestId), "Error: {0} Stack: {1}", new object[] { message, StringUtil2.Iv(error) });
		}
		if (statusCode >= 100 && statusCode <= 600) {
			if (statusCode == 401) {
				throw new UnauthorizedException("401", StringUtil2.gR(message, "Error"));
			}
			throw new ProviderException(statusCode + "", StringUtil2.gR(message, "Error"));
		}
		throw new EngineException(StringUtil2.gR(message, "Error"));
	}
	/// <summary>
	/// Builds the cookie string from the value and its attributes. For example, value "x", path "/"
	/// and secure give "x; path=/; secure". A second cookie with the same name turns the stored
	/// string into a ColumnTypeMappings list holding both.
	/// </summary>
	private void AddCookie(string name, string value, string expires, string domain, string path, bool secure) {
		string cookie = value;
		if (!StringUtil2.Ak(expires)) {
			cookie += "; expires=" + expires;
		}
		if (!StringUtil2.Ak(domain)) {
			cookie += "; domain=" + domain;
		}
		if (!StringUtil2.Ak(path)) {
			cookie += "; path=" + path;
		}
		if (secure) {
			cookie += "; secure";
		}
		if (cookies.ContainsKey(name)) {
			if (cookies.V(name) is ColumnTypeMappings) {
				((ColumnTypeMappings)cookies.V(name)).Add(cookie);
			}
			else {
				ColumnTypeMappings values = new ColumnTypeMappings();
				values.Add((string)cookies.V(name));
				values.Add(cookie);
				cookies.Remove(name);
				cookies.V(name, values);
			}
		}
		else {
			cookies.V(name, cookie);
		}
	}
	/// <summary>
	/// Joins fields as name=value pairs separated by "&amp;". For example, a=1 and b=2 give
	/// "a=1&amp;b=2". If encoding a value throws EngineException, that field contributes only
	/// "name=".
	/// </summary>
	private static string EncodeForm(IList<FormField> fields) {
		SqlBuilder builder = new SqlBuilder();
		foreach (FormField field in fields) {
			if (builder.k() > 0) {
				builder.Av("&");
			}
			builder.Av(field.Name);
			builder.Av("=");
			try {
				builder.Av(field.Value is byte[] ? StringUtil2.Ao((byte[])field.Value) : StringUtil2.AM((string)field.Value));
			}
			catch (EngineException) {
			}
		}
		return builder.ToString();
	}
	/// <summary>
	/// Returns a new array of the requested length: shorter lengths truncate the copy and longer
	/// ones leave zeros at the end.
	/// </summary>
	private static byte[] Resize(byte[] source, int length) {
		byte[] result = new byte[length];
		int count = length < source.Length ? length : source.Length;
		for (int index = 0; index < count; index++) {
			result[index] = source[index];
		}
		return result;
	}
	/// <summary>
	/// Copies only as many bytes as fit after offset, so a source longer than the space left is cut
	/// off instead of throwing.
	/// </summary>
	private static void CopyInto(byte[] source, byte[] target, int offset) {
		int count = target.Length - offset;
		count = count < source.Length ? count : source.Length;
		for (int index = 0; index < count; index++) {
			target[offset + index] = source[index];
		}
	}
	/// <summary>
	/// Maps sink levels to native levels: 0 or 1 to 0, 2 to 1, 3 to 2, and anything higher to 3.
	/// </summary>
	private static int ToNativeLogLevel(int level) {
		if (level <= 1) {
			return 0;
		}
		if (level == 2) {
			return 1;
		}
		if (level == 3) {
			return 2;
		}
		return 3;
	}
	/// <summary>
	/// Maps native Kerberos levels to sink levels: 0 or below to 1, 1 to 2, 2 to 3, and anything
	/// higher to 4.
	/// </summary>
	private static int ToLogLevel(int level) {
		if (level <= 0) {
			return 1;
		}
		if (level == 1) {
			return 2;
		}
		if (level == 2) {
			return 3;
		}
		return 4;
	}
	/// <summary>
	/// Returns the counter's current value, then advances it. At 32767 the counter wraps to 0 and
	/// is then incremented, so the ids run 0, 1, ..., 32767, 1, 2, ..., and 0 is handed out only
	/// once.
	/// </summary>
	private static string NextRequestId() {
		lock (counterLock) {
			int id = requestCounter;
			if (requestCounter >= 32767) {
				requestCounter = 0;
			}
			requestCounter++;
			return id.ToString();
		}
	}
	/// <summary>
	/// True for gzip, compress or deflate encodings, which ConfigureLogging logs as hex.
	/// </summary>
	private static bool IsCompressed(string encoding) {
		return StringUtil2.gM(encoding, "gzip") || StringUtil2.gM(encoding, "compress") || StringUtil2.gM(encoding, "deflate");
	}
	/// <summary>
	/// Records the status and clears the 401 count, so the retry limits start over.
	/// </summary>
	internal void NotifyStatus(int code, string text) {
		if (forwardEvents) {
			if (requestTrace != null) {
				((IEventWriter)requestTrace).YO(code, text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.YO(code, text);
			}
		}
		statusCode = code;
		statusText = text;
		authAttempts = 0;
	}
	internal void NotifyMessage(string name, int code, string text) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.d(name, code, text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.d(name, code, text);
			}
		}
	}
	/// <summary>
	/// Also clears the 401 count after forwarding the log event.
	/// </summary>
	internal void NotifyLog(int code, string text) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteKey(code, text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteKey(code, text);
			}
		}
		authAttempts = 0;
	}
	/// <summary>
	/// Always adds a "[code] text" event to the span. The status is overwritten only when
	/// StringUtil2.Q() is false.
	/// </summary>
	internal void NotifyConnectionStatus(int code, string text) {
		if (span != null) {
			span.o("[" + code + "] " + text);
		}
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteName(code, text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteName(code, text);
			}
		}
		if (!StringUtil2.Q()) {
			statusCode = code;
			statusText = text;
		}
	}
	/// <summary>
	/// On the alternateClient path, headers with the offline test prefixes lose the prefix and are
	/// copied into the offline builders. Request headers are then kept out of responseHeaders.
	/// </summary>
	internal void NotifyHeader(string name, string value) {
		bool isResponseHeader = true;
		if (alternateClient != null) {
			if (name.StartsWith("HttpOfflineTestResponseHeaders:")) {
				name = StringSlicer.S(name, "HttpOfflineTestResponseHeaders:".Length);
				offlineResponseHeaders.Av(name).Av(": ").Av(value).Av("\r\n");
			}
			else if (name.StartsWith("HttpOfflineTestRequestHeaders:")) {
				isResponseHeader = false;
				name = StringSlicer.S(name, "HttpOfflineTestRequestHeaders:".Length);
				offlineRequestHeaders.Av(name).Av(": ").Av(value).Av("\r\n");
			}
		}
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteValue(name, value);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteValue(name, value);
			}
		}
		// Repeated headers are merged under the lower-cased name. For example, "Accept: a"
		// followed by "ACCEPT: b" stores "accept" as "a,b".
		if (!StringUtil2.gM(name, "Set-Cookie") && isResponseHeader) {
			if (responseHeaders.ContainsKey(name.ToLower())) {
				value = responseHeaders.V(name.ToLower()) + "," + value;
			}
			responseHeaders.V(name.ToLower(), value);
		}
	}
	/// <summary>
	/// When request.e() is 1, flags[0] is set and the collected headers and cookies are cleared, so
	/// the next response starts empty. options.hm() marks the connection for discarding.
	/// </summary>
	internal void NotifyResponseEnd(string location, bool[] flags) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteFlags(location, flags);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteFlags(location, flags);
			}
		}
		if (request.e() == 1) {
			flags[0] = true;
			responseHeaders.Clear();
			cookies.Clear();
		}
		OnRedirect(location, flags);
		if (options.hm()) {
			discardConnection = true;
		}
	}
	/// <summary>
	/// Cookies are forwarded to the trace targets and always stored, even while events are
	/// suppressed.
	/// </summary>
	internal void NotifyCookie(string name, string value, string expires, string domain, string path, bool secure) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.J(name, value, expires, domain, path, secure);
			}
			if (fieldEmitter != null) {
				fieldEmitter.J(name, value, expires, domain, path, secure);
			}
		}
		AddCookie(name, value, expires, domain, path, secure);
	}
	/// <summary>
	/// Counts 401s and hides early challenges from the traces: the first under scheme 1, the first
	/// two under scheme 4 or 5. For example, a second NTLM 401 gives authAttempts 2, so
	/// forwardEvents stays false. Any non-401 status turns forwarding back on.
	/// </summary>
	internal void NotifyResponseStatus(string version, int code, string text) {
		span.p("http.response.status_code", code + "");
		if (code == 401) {
			authAttempts++;
			if (request.t() == 1) {
				forwardEvents = authAttempts > 1;
			}
			else if (request.t() == 4 || request.t() == 5) {
				forwardEvents = authAttempts > 2;
			}
			else {
				forwardEvents = true;
			}
		}
		else {
			forwardEvents = true;
		}
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteHead(version, code, text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteHead(version, code, text);
			}
		}
		httpVersion = version;
		statusCode = code;
		statusText = text;
	}
	/// <summary>
	/// Forwards first, then runs OnTransferStart, so the trace sees the start before logging and
	/// error checks.
	/// </summary>
	internal void NotifyRequestStart(int direction) {
		if (forwardEvents) {
			if (requestTrace != null) {
				((IEventWriter)requestTrace).YO(direction);
			}
			if (fieldEmitter != null) {
				fieldEmitter.YO(direction);
			}
		}
		OnTransferStart(direction);
	}
	/// <summary>
	/// Forwards first, then runs OnTransferEnd, which flushes logs and takes the error text.
	/// </summary>
	internal void NotifyRequestEnd(int direction) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.Skip(direction);
			}
			if (fieldEmitter != null) {
				fieldEmitter.Skip(direction);
			}
		}
		OnTransferEnd(direction);
	}
	/// <summary>
	/// For response data sent to the emitter, the length comes from request.C(), falling back to
	/// bytesTransferred when that is 0 and options.Pv() is set. The same length is passed to
	/// OnData, so logging and error parsing cover the same bytes the emitter received.
	/// </summary>
	internal void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] data) {
		int length = data.Length;
		if (forwardEvents && data.Length > 0) {
			if (requestTrace != null) {
				((IEventWriter)requestTrace).q(direction, bytesTransferred, percentDone, data);
			}
			if (fieldEmitter != null) {
				if (direction == 1) {
					length = request.C();
					if (length == 0 && !StringUtil2.Ak(options.Pv())) {
						length = (int)bytesTransferred;
					}
				}
				fieldEmitter.q(direction, data, 0, length);
			}
		}
		OnData(direction, data, 0, length);
	}
	internal void NotifyResponseText(string text) {
		if (forwardEvents) {
			if (requestTrace != null) {
				requestTrace.WriteTail(text);
			}
			if (fieldEmitter != null) {
				fieldEmitter.WriteTail(text);
			}
		}
	}
	/// <summary>
	/// Runs the certificate through ResponseInterceptor and the content decoder before forwarding.
	/// It then stores the certificate, name and info as the last ones seen.
	/// </summary>
	internal void NotifyResponse(byte[] certificate, string certificateInfo, string certificateName, string certificateDetail, bool[] flags) {
		if (!contentDecoder.h() && !flags[0]) {
			try {
				flags[0] = ResponseInterceptor.g(options.o(), options.hS(), logSink, certificate, flags[0]);
			}
			catch (Exception) {
			}
		}
		else {
			ResponseInterceptor.K(options.o(), logSink, options.hS(), certificate, flags[0]);
		}
		contentDecoder.M(logSink, certificate, request, flags);
		if (forwardEvents) {
			if (requestTrace != null) {
				((IEventWriter)requestTrace).q(certificate, certificateInfo, certificateName, certificateDetail, flags);
			}
			if (fieldEmitter != null) {
				fieldEmitter.q(certificate, certificateInfo, certificateName, certificateDetail, flags);
			}
		}
		lastCertificate = certificate;
		lastCertificateName = certificateName;
		lastCertificateInfo = certificateInfo;
	}
	/// <summary>
	/// Only messages whose source passes StringSlicer.C against "Kerberos" are logged, with the
	/// level converted by ToLogLevel.
	/// </summary>
	internal void NotifyKerberos(int level, string message, string source) {
		if (logSink != null && source != null && StringSlicer.C(source, "Kerberos")) {
			logSink.WriteLog(ToLogLevel(level), LogCategory.O.Jd(logSource).JP(logTarget), message, new object[0]);
		}
	}
	/// <summary>
	/// An 8192-byte log buffer tied to one log entry. Mode 1 writes hex and Mode 0 writes text, and
	/// Position counts the bytes held.
	/// </summary>
	internal sealed class ResponseBuffer {
		public LogEntry Entry;
		public int Position = 0;
		public byte[] Data = new byte[8192];
		public int Mode = 0;
		/// <summary>
		/// Writes the first Position bytes as one log entry, in hex or text by Mode. It neither
		/// clears Data nor resets Position, which is left to callers.
		/// </summary>
		public void FlushText(int level, ILogSink2 sink) {
			if (sink == null || !sink.IsEnabled(level, Entry)) {
				return;
			}
			SqlBuilder text = new SqlBuilder();
			if (Mode == 1) {
				text.Av(ToHex(Data, 0, Position));
			}
			else {
				text.Av(StringUtil2.gO(Data, 0, Position));
			}
			sink.WriteLog(level, Entry, text.ToString(), new object[0]);
		}
		/// <summary>
		/// Writes the given range directly, formatted by Mode, without touching the buffered bytes.
		/// </summary>
		public void WriteBytes(int level, ILogSink2 sink, byte[] data, int offset, int count) {
			if (sink == null || !sink.IsEnabled(level, Entry)) {
				return;
			}
			SqlBuilder text = new SqlBuilder();
			if (Mode == 1) {
				text.Av(ToHex(data, offset, count));
			}
			else {
				text.Av(StringUtil2.gO(data, offset, count));
			}
			sink.WriteLog(level, Entry, text.ToString(), new object[0]);
		}
		/// <summary>
		/// Always writes the range as text, whatever Mode says.
		/// </summary>
		public void AppendBytes(int level, ILogSink2 sink, byte[] data, int offset, int count) {
			if (sink == null || !sink.IsEnabled(level, Entry)) {
				return;
			}
			SqlBuilder text = new SqlBuilder();
			text.Av(StringUtil2.gO(data, offset, count));
			sink.WriteLog(level, Entry, text.ToString(), new object[0]);
		}
		/// <summary>
		/// Starts with CRLF and prints two uppercase hex digits and a space per byte, breaking the
		/// line after every 16 bytes. For example, bytes 0x0A and 0xFF give "\r\n0A FF ".
		/// </summary>
		private string ToHex(byte[] data, int start, int end) {
			SqlBuilder text = new SqlBuilder("\r\n");
			int column = 0;
			for (int index = start; index < end; index++) {
				if (column >= 16) {
					text.Av("\r\n");
					column = 0;
				}
				text.Av(data[index].ToString("X02")).Av(" ");
				column++;
			}
			return text.ToString();
		}
	}
	/// <summary>
	/// One form or multipart field. A byte[] Value is written with a base64 transfer-encoding
	/// header in multipart bodies, and any other Value is cast to string when the form is encoded.
	/// </summary>
	internal sealed class FormField {
		public string Name;
		public object Value;
	}
}
}
