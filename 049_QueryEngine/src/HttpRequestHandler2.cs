/*
 * Runs one HTTP exchange at a time for an HttpRequest. It works either over a channel taken from
 * ConnectionPoolManager or, when the request names an offline test source, through an
 * OfflineTestSession. Execute clears the previous call's error state and calls ExecuteCore.
 * ExecuteCore configures the channel from the request's settings, builds the body and picks the
 * send call. The channel's events come back through the internal On* methods, which forward them
 * to the one active listener and update the status, headers and cookies. They also feed the
 * request and response log buffers and the ResponseParser. Errors gathered in parseError,
 * authError and errorMessage are thrown only after the transfer ends. The finally block in Execute
 * always drops the listeners and returns or discards the pooled session.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QueryEngine
{
	/// <summary>
	/// Instances can be reused: Execute resets only the error and parser state, while the body
	/// text, body bytes and form parts set by callers stay in place for the next call.
	/// </summary>
	internal class HttpRequestHandler2
	{
		/// <summary>
		/// Set only when the request's at() is non-null. In that case offlineSession is never
		/// created, so at most one of the two exists.
		/// </summary>
		private RequestValidator validator = null;
		/// <summary>
		/// Attached to the pooled session. ReleaseConnection and Reset set it back to null, so
		/// EnsureConnection builds a new one on the next call.
		/// </summary>
		private SecureRequestChannel channel = null;
		/// <summary>
		/// Created only when at() is null and StringUtil.yv rejects cs(). When it is present,
		/// ExecuteCore takes the offline branch and OnHeader also captures the prefixed test
		/// headers.
		/// </summary>
		private OfflineTestSession offlineSession = null;
		private ConnectionSession session = null;
		/// <summary>
		/// Passed to every session the handler attaches and to the offline session; ExecuteCore
		/// also gives it the request deadline.
		/// </summary>
		private ThrottledWriter writer = null;
		/// <summary>
		/// SetPrimaryListener and SetSecondaryListener each clear the other field, so at most one
		/// listener is set through them. Execute clears both after every call, so a listener must
		/// be set again before each call.
		/// </summary>
		private IBodyFormatter primaryListener = null;
		private ConnectionListener secondaryListener = null;
		/// <summary>
		/// Replaced in ConfigureCharset and EnsureConnection. It is used to turn requestBody and
		/// the multipart text into bytes.
		/// </summary>
		private string charset = "utf-8";
		private string offlineContentType = null;
		/// <summary>
		/// On the online path, requestBytes is used when set; otherwise this text is encoded with
		/// charset.
		/// </summary>
		private string requestBody = null;
		private byte[] requestBytes = null;
		/// <summary>
		/// Copied from the request at the end of ConfigureSsl. They turn on pattern redaction of
		/// logged body text in HandleData and FinishTransfer.
		/// </summary>
		private bool redactRequestBody = false;
		private bool redactResponseBody = false;
		/// <summary>
		/// Starts empty, so by default BuildUploadBody writes only the boundary, the form parts and
		/// the terminator.
		/// </summary>
		private byte[] uploadData = new byte[0];
		private IList<FormPart> formParts = new TypedList<FormPart>();
		private TypedList<string> requestRedactions = null;
		private TypedList<string> responseRedactions = null;
		/// <summary>
		/// Null means unset. HandleData treats null the same as false and logs the body.
		/// </summary>
		private bool? hideRequestBody = null, hideResponseBody = null;
		private string requestId = null, queryId = null;
		/// <summary>
		/// Created only when the request's ju() is 3 or more. FinishTransfer and HandleData reach
		/// them only behind the same check.
		/// </summary>
		private LogBuffer requestLog = null, responseLog = null;
		/// <summary>
		/// Mirror the Mode of each log buffer. A value of true means hex dump mode, in which body
		/// redaction is skipped.
		/// </summary>
		private bool requestBinary = false;
		private bool responseBinary = false;
		private bool asyncMode = false;
		private HttpRequest request = null;
		private string errorMessage = null;
		private ResponseParser responseParser = null;
		/// <summary>
		/// Before any response arrives these defaults produce the status line "HTTP/1.1 0 ".
		/// </summary>
		private string statusText = "", httpVersion = "1.1";
		private int statusCode = 0;
		private HeaderCollection cookies = new HeaderCollection();
		private HeaderCollection responseHeaders = new HeaderCollection();
		/// <summary>
		/// Cleared by OnResponseCode while early 401 challenges of a multi-step handshake are
		/// hidden. Every On* method checks it before notifying listeners.
		/// </summary>
		private bool fireEvents = true;
		private byte[] serverCertificate = null;
		private string serverCertIssuer = "";
		private string serverCertSubject = "";
		/// <summary>
		/// requestLogged stops ExecuteCore from logging the request line twice. responseChecked
		/// keeps CheckResponse to one run per final response. discardConnection makes
		/// ReleaseConnection discard the session instead of returning it to the pool.
		/// </summary>
		private bool parseErrors = false, requestLogged = false, responseChecked = false, discardConnection = false;
		/// <summary>
		/// Both are filled during the transfer and thrown by ExecuteCore afterwards, with
		/// parseError taking precedence over authError.
		/// </summary>
		private ParseErrorInfo parseError = null;
		private KeyNotFoundError authError = null;
		/// <summary>
		/// Filled only in offline mode from the prefixed header events. The header dumps fall back
		/// to them when the channel reports no headers.
		/// </summary>
		private TextBuilder offlineResponseHeaders = new TextBuilder(), offlineRequestHeaders = new TextBuilder();
		/// <summary>
		/// Counts consecutive 401 responses. OnStatus and OnError reset it to 0.
		/// </summary>
		private int authAttempts = 0;

		/// <summary>
		/// Takes the async mode from the request's jP().
		/// </summary>
		public HttpRequestHandler2(HttpRequest httpRequest) : this(httpRequest, httpRequest.jP()) {
		}

		/// <summary>
		/// The writer is built first, so its handler reference exists before any session is
		/// attached. Each instance takes the next id from the shared counter.
		/// </summary>
		public HttpRequestHandler2(HttpRequest httpRequest, bool async) {
			writer = new ThrottledWriter(this);
			request = httpRequest;
			asyncMode = async;
			requestId = NextRequestId();
			// Only one of the validator and the offline session is created. If at() is null and
			// StringUtil.yv accepts cs(), neither exists and the handler works purely over the
			// pool.
			if (httpRequest.at() != null) {
				validator = new RequestValidator(httpRequest.at());
			}
			else if (!StringUtil.yv(httpRequest.cs()))
			{
				offlineSession = new OfflineTestSession(httpRequest);
			}
		}

		/// <summary>
		/// Interrupts whichever of the channel, offline session and validator currently exist,
		/// without releasing the pooled session.
		/// </summary>
		public void Close()
		{
			if (channel != null)
			{
				channel.jB();
			}
			if (offlineSession != null)
			{
				offlineSession.Interrupt();
			}
			if (validator != null)
			{
				validator.Interrupt();
			}
		}

		public void Get()
		{
			Execute("get");
		}

		public void Post()
		{
			Execute("post");
		}

		public void Send(string method)
		{
			Execute(method);
		}

		/// <summary>
		/// Drops the listeners and the channel. It then hands the session back through
		/// ReleaseConnection, which still applies the current discardConnection flag.
		/// </summary>
		public void Reset()
		{
			primaryListener = null;
			secondaryListener = null;
			channel = null;
			ReleaseConnection();
		}

		/// <summary>
		/// Returns the live collection, not a copy. The next online call replaces it and redirects
		/// clear it.
		/// </summary>
		public HeaderCollection GetResponseHeaders()
		{
			HeaderCollection headers = responseHeaders;
			return headers;
		}

		/// <summary>
		/// Header names are stored in lower case by OnHeader, so the lookup uses "content-type". A
		/// missing header or a value that is not a string yields null.
		/// </summary>
		public string GetContentType()
		{
			object value = responseHeaders.M("content-type");
			string contentType;
			if (value is string)
			{
				contentType = (string) value;
			}
			else
			{
				contentType = null;
			}
			return contentType;
		}

		/// <summary>
		/// Joins the version, code and text from the last response code event. For example, version
		/// "1.1", code 200 and text "OK" give "HTTP/1.1 200 OK".
		/// </summary>
		public string GetStatusLine()
		{
			int code = 999;
			TextBuilder line = new TextBuilder();
			line.NV("HTTP/");
			line.NV(this.httpVersion);
			line.NV(" ");
			code = statusCode;
			line.NV(code);
			line.NV(" ");
			line.NV(statusText);
			string result = line.ToString();
			return result;
		}

		public int GetStatusCode()
		{
			int code = statusCode;
			return code;
		}

		/// <summary>
		/// The body text wins when it is non-empty. When there are no form parts, requestBody is
		/// returned even if it is null or empty. Otherwise the form parts are URL-encoded, so a
		/// cleared body with two parts yields their name=value pairs joined by '&amp;'.
		/// </summary>
		public string GetBodyText()
		{
			string body;
			if ((requestBody != null && !requestBody.Equals("")) || (this.formParts.Count <= 0))
			{
				body = requestBody;
			}
			else
			{
				body = EncodeFormData(this.formParts);
			}
			return body;
		}

		public void SetRequestBody(string body)
		{
			requestBody = body;
			if (!StringUtil.yv(body) && body.StartsWith("file://"))
			{
				try
				{
					SetBodyBytes(StringUtil.u(new BufferedFileReader(StringUtil2.S(body, "file://".Length))));
				}
				catch (System.Exception ex)
				{
					throw new TimeParseException(ex);
				}
				finally
				{
					// This runs whether or not the read succeeded. A file body therefore never
					// stays in requestBody, so GetBodyText falls back to the form parts.
					requestBody = "";
				}
			}
		}

		public void SetBodyBytes(byte[] body)
		{
			requestBytes = body;
		}

		public void SetPrimaryListener(IBodyFormatter listener)
		{
			primaryListener = listener;
			secondaryListener = null;
		}

		public void SetSecondaryListener(ConnectionListener listener)
		{
			primaryListener = null;
			secondaryListener = listener;
		}

		public bool IsAsync()
		{
			bool async = asyncMode;
			return async;
		}

		/// <summary>
		/// Turns the request's authentication settings into channel calls. Scheme names are matched
		/// through StringUtil.Qn and mapped to channel.J values: basic 0, digest 1, none 3, ntlm 4,
		/// and negotiate or kerberos 5. Only the negotiate branch sends Kerberos settings. The SPN,
		/// token, cache, keytab, user and am() values are sent for every scheme.
		/// </summary>
		private void ConfigureAuthentication(HttpRequest req)
		{
			bool useSpn = false;
			string user = req.jD();
			// The UseNTLMv2 setting is always sent, and is the negation of the request's cR().
			bool useNtlmV2 = !req.cR();
			channel.qo("UseNTLMv2=" + useNtlmV2);
			if (!StringUtil.yv(req.B()))
			{
				if (StringUtil.Qn(req.B(), "basic"))
				{
					channel.J(0);
				}
				else if (StringUtil.Qn(req.B(), "digest"))
				{
					channel.J(1);
				}
				else if (StringUtil.Qn(req.B(), "none"))
				{
					channel.J(3);
				}
				else if (StringUtil.Qn(req.B(), "ntlm"))
				{
					channel.J(4);
				}
				else if (StringUtil.Qn(req.B(), "negotiate") || StringUtil.Qn(req.B(), "kerberos"))
				{
					channel.J(5);
					// An SPN from cN() marks Kerberos use. Then a user without '@' gets "@" plus
					// the cE() realm appended, so "svc" becomes "svc@" followed by the realm.
					if (!StringUtil.yv(req.cN()))
					{
						useSpn = true;
					}
					if (!StringUtil.yv(req.cE()))
					{
						if (useSpn && !StringUtil.yv(user) && user.IndexOf('@') < 0)
						{
							user = user + "@" + req.cE();
						}
					}
					if (!StringUtil.yv(req.cW()))
					{
						if (!StringUtil.yv(req.ax()))
						{
							LogSink.Find(req.ax()).WriteTagged(2, "[ |Q-Id]\t[HTTP|KERB] KDC for Realm " + req.cE() + ": " + req.cW(), "HTTP", "KERB");
						}
						// Parses host:port with 88, the standard Kerberos port, as the default.
						// "host:750" gives port 750, a bare "host" keeps 88, and a non-numeric
						// port falls back to 88 through StringUtil.Qj's default argument.
						string[] parts = StringUtil.Af(req.cW(), ":");
						string host = null;
						int port = 88;
						if (parts.Length == 2)
						{
							host = parts[0].Trim();
							port = StringUtil.Qj(parts[1].Trim(), 88);
						}
						else
						{
							host = parts[0].Trim();
						}
						channel.qo("KerberosKDC=" + host);
						channel.qo("KerberosKDCPort=" + port);
					}
					// The service realm from cf() is sent separately, and the second KDC entry
					// below is logged under that realm.
					if (!StringUtil.yv(req.cf()))
					{
						channel.qo("KerberosServiceRealm=" + req.cf());
					}
					if (!StringUtil.yv(req.cK()))
					{
						if (!StringUtil.yv(req.ax()))
						{
							LogSink.Find(req.ax()).WriteTagged(2, "[ |Q-Id]\t[HTTP|KERB] KDC for Realm " + req.cf() + ": " + req.cK(), "HTTP", "KERB");
						}
						string[] parts = StringUtil.Af(req.cK(), ":");
						string host = null;
						int port = 88;
						if (parts.Length == 2)
						{
							host = parts[0].Trim();
							port = StringUtil.Qj(parts[1].Trim(), 88);
						}
						else
						{
							host = parts[0].Trim();
						}
						channel.qo("KerberosTGSKDCHost=" + host);
						channel.qo("KerberosTGSKDCPort=" + port);
					}
					if (!StringUtil.yv(req.ac()))
					{
						channel.qo("KerberosEncryptionTypes=" + req.ac());
					}
					if (req.aa())
					{
						channel.qo("KerberosUseTCP=True");
					}
					// Written only when an SPN is set, a log id exists and ju() is at least 2. The
					// line records the user and the credential sources found by checking
					// KRB5CCNAME, then the cZ() cache file, then the ai() keytab. It then adds the
					// SPN with the service realm, or with the user realm if no service realm is
					// set.
					if (useSpn && !StringUtil.yv(req.ax()) && req.ju() >= 2)
					{
						TextBuilder log = new TextBuilder();
						log.NV("[Kerberos Log] ");
						log.NV("KerberosUser: ").NV(user).NV(", ").NV("Kerberos AuthType: ");
						bool cacheFound = false;
						string cacheFile = null;
						// A failure while reading the environment variable is written into the log
						// text, and the lookup continues without it.
						try
						{
							cacheFile = System.Environment.GetEnvironmentVariable("KRB5CCNAME");
						}
						catch (System.Exception ex)
						{
							log.NV(StringUtil.vb(ex));
							cacheFile = null;
						}
						if (!StringUtil.yv(cacheFile) && StringUtil.Qn(cacheFile, req.cZ()))
						{
							if (StringUtil.cc(cacheFile))
							{
								log.NV("Credentials Cache File [").NV(cacheFile).NV("], ");
								cacheFound = true;
							}
							else
							{
								LogSink.Find(req.ax()).WriteTagged(2, "[ |Q-Id]\t[HTTP|KERB] The credentials cache file specified by the KRB5CCNAME environment variable does not exist.", "HTTP", "KERB");
							}
						}
						if (!cacheFound)
						{
							bool ticketCacheFound = false;
							if (!StringUtil.yv(req.cZ()))
							{
								if (StringUtil.cc(req.cZ()))
								{
									log.NV("Credentials Cache File [").NV(req.cZ()).NV("], ");
									ticketCacheFound = true;
								}
								else
								{
									LogSink.Find(req.ax()).WriteTagged(2, "[ |Q-Id]\t[HTTP|KERB] The credentials cache file specified by the KerberosTicketCache property does not exist.", "HTTP", "KERB");
								}
							}
							if (!ticketCacheFound && !StringUtil.yv(req.ai()))
							{
								log.NV("Keytab File [").NV(req.ai()).NV("], ");
							}
							else
							{
								log.NV("Password").NV(" ");
							}
						}
						if (!StringUtil.yv(req.cf()))
						{
							log.NV("KerberosServiceSPN: ").NV(req.cN() + "@" + req.cf()).NV(", ");
						}
						else
						{
							log.NV("KerberosServiceSPN: ").NV(req.cN() + "@" + req.cE()).NV(", ");
						}
						if (!StringUtil.yv(req.ac()))
						{
							log.NV("Kerberos encryption types: " + req.ac());
						}
						LogSink.Find(req.ax()).WriteTagged(2, log.ToString(), "HTTP", "KERB");
					}
					// When aj() holds, a 24-byte buffer with two 4-byte fields written at offsets
					// 0 and 20 is encoded and sent as KerberosGSSChecksum, along with the
					// auto-refresh and internal-Kerberos settings.
					if (req.aj())
					{
						TextBuilder checksum = new TextBuilder();
						byte[] checksumBytes = new byte[24];
						StringUtil.DS(16, checksumBytes, 0, 4);
						StringUtil.DS(62, checksumBytes, 20, 4);
						checksum.NV(StringUtil.me(StringUtil.mH(checksumBytes, false), "utf-8"));
						channel.qo("KerberosGSSChecksum=" + checksum.ToString());
						channel.qo("KerberosAutoRefreshToken=true");
						channel.qo("useInternalKerberos=true");
					}
					// Every negotiate or kerberos request gets pre-authentication and a retry
					// count of 3.
					channel.qo("PreAuthenticate=true");
					channel.qo("KerberosMaxAuthRetryCount=3");
				}
			}
			if (!StringUtil.yv(req.cN()))
			{
				string spn = req.cN();
				string spnName = null;
				// An '@' at index 0 does not count, so that SPN is sent whole. For a later '@',
				// StringUtil2.C is given the span before it. Either way the result is sent in
				// quotes.
				if (spn.IndexOf('@') > 0)
				{
					spnName = StringUtil2.C(spn, 0, spn.IndexOf('@'));
				}
				else
				{
					spnName = spn;
				}
				spn = spnName;
				channel.qo("KerberosSPN=\"" + spn + "\"");
			}
			if (!StringUtil.yv(req.cQ()))
			{
				channel.qo("KerberosToken=\"" + req.cQ() + "\"");
			}
			if (!StringUtil.yv(req.cZ()))
			{
				channel.qo("KerberosCredentialsCacheFile=\"" + req.cZ() + "\"");
			}
			if (!StringUtil.yv(req.ai()))
			{
				channel.qo("KerberosKeytabFile=\"" + req.ai() + "\"");
			}
			if (!StringUtil.yv(user))
			{
				channel.qB(user);
			}
			if (!StringUtil.yv(req.am()))
			{
				channel.oD(req.am());
			}
		}

		/// <summary>
		/// Sets up logging only when ju() is greater than -1. The channel level comes from
		/// ToLogLevel, so 2 becomes 1 and 5 becomes 3. At 3 or more, both log buffers are created,
		/// along with prefixes that carry the query id and request id.
		/// </summary>
		private void ConfigureLogging(HttpRequest req)
		{
			requestRedactions = req.aZ();
			responseRedactions = req.ji();
			if (req.ju() > -1)
			{
				queryId = req.R();
				channel.qo("LogLevel=" + ToLogLevel(req.ju()));
				// RedactedNotice is static and built once, then shared by every handler.
				if (RedactedNotice == null)
				{
					RedactedNotice = StringUtil.vO("Request may contain sensitive data and has been redacted.");
				}
				hideRequestBody = req.cV();
				hideResponseBody = req.cD();
				if (req.ju() >= 3)
				{
					requestLog = new LogBuffer();
					responseLog = new LogBuffer();
					// The request log is put in hex mode (Mode 1) when the E() value or the
					// Content-encoding header names a compressed encoding, or when hR() rejects
					// either content type. The response buffer starts in text mode, and LogHeaders
					// decides its mode once the response type is known.
					if (IsCompressed(req.E()))
					{
						requestLog.Mode = 1;
					}
					else if (IsCompressed(req.hs("Content-encoding")))
					{
						requestLog.Mode = 1;
					}
					else if (!req.hR(req.W()))
					{
						requestLog.Mode = 1;
					}
					else if (!req.hR(req.hs("Content-Type")))
					{
						requestLog.Mode = 1;
					}
					this.requestBinary = (requestLog.Mode != 0);
					this.responseBinary = (responseLog.Mode != 0);
					TextBuilder prefix = new TextBuilder();
					if (!StringUtil.yv(queryId))
					{
						prefix.NV("[").NV(queryId).NV("|Q-Id]\t");
					}
					string queryPrefix = prefix.ToString();
					TextBuilder requestPrefix = new TextBuilder();
					requestPrefix.NV(queryPrefix).NV("[HTTP|Req: ").NV(requestId).NV("] ");
					requestLog.LogPrefix = StringUtil.vO(requestPrefix.ToString());
					TextBuilder responsePrefix = new TextBuilder();
					responsePrefix.NV(queryPrefix).NV("[HTTP|Res: ").NV(requestId).NV("] ");
					responseLog.LogPrefix = StringUtil.vO(responsePrefix.ToString());
				}
			}
		}

		/// <summary>
		/// Forwards each free-form setting from u() to the channel. "UsePlatformHTTPClient=true" is
		/// replaced by KeepAlive=True, and "UseInternalSecurityAPI=true" is skipped here because
		/// ApplyPlatformSettings sends both of them.
		/// </summary>
		private void ApplyOtherSettings(HttpRequest req)
		{
			bool keepAlive = false;
			if (req.u() != null)
			{
				foreach (string setting in req.u())
				{
					if (StringUtil.Qn(setting, "UsePlatformHTTPClient=true"))
					{
						keepAlive = true;
					}
					else if (!StringUtil.Qn(setting, "UseInternalSecurityAPI=true"))
					{
						channel.qo(setting);
					}
				}
			}
			if (keepAlive)
			{
				channel.qo("KeepAlive=True");
			}
		}

		/// <summary>
		/// Does nothing without a session. Otherwise it discards the session after a refused
		/// connection, a finished writer or a redirect that requires it, and returns it to the pool
		/// in every other case. Both the channel and the session are cleared, so the next call
		/// acquires a new one.
		/// </summary>
		private void ReleaseConnection()
		{
			if (session != null)
			{
				ConnectionPoolManager pool = ConnectionPoolManager.GetInstance();
				if (discardConnection)
				{
					pool.Discard(session);
				}
				else
				{
					pool.Release(session);
				}
				channel = null;
				session = null;
			}
		}

		/// <summary>
		/// Configures the proxy only when aR() is set and automatic detection is off. The aV()
		/// value is lowercased, so "TRUE" also counts as on. With detection on, the explicit proxy
		/// settings are skipped and oS(true) is set, with proxy read errors not raised.
		/// </summary>
		private void ConfigureProxy(HttpRequest req)
		{
			string autoDetect = req.aV();
			if (StringUtil.yv(autoDetect))
			{
				autoDetect = "false";
			}
			else
			{
				autoDetect = autoDetect.ToLower();
			}
			if (!StringUtil.yv(req.aR()) && !autoDetect.Equals("true"))
			{
				channel.q(req.aR(), req.au());
				if (!StringUtil.yv(req.aD()))
				{
					// Proxy scheme names map to oy values: basic 0, digest 1, proprietary 2, none
					// 3, ntlm 4 and negotiate 5. A name outside this list sends nothing.
					if (StringUtil.Qn(req.aD(), "basic"))
					{
						channel.oy(0);
					}
					else if (StringUtil.Qn(req.aD(), "digest"))
					{
						channel.oy(1);
					}
					else if (StringUtil.Qn(req.aD(), "proprietary"))
					{
						channel.oy(2);
					}
					else if (StringUtil.Qn(req.aD(), "none"))
					{
						channel.oy(3);
					}
					else if (StringUtil.Qn(req.aD(), "ntlm"))
					{
						channel.oy(4);
					}
					else if (StringUtil.Qn(req.aD(), "negotiate"))
					{
						channel.oy(5);
					}
				}
				if (!StringUtil.yv(req.aN()))
				{
					channel.oG(req.aN());
				}
				if (!StringUtil.yv(req.ah()))
				{
					channel.oU(req.ah());
				}
				if (!StringUtil.yv(req.@as()))
				{
					channel.qo("ProxyAuthorization=" + req.@as());
				}
				// The aO() mode maps to oK values: auto 0, always 1, never 2 and tunnel 3.
				if (StringUtil.Qn(req.aO(), "auto"))
				{
					channel.oK(0);
				}
				else if (StringUtil.Qn(req.aO(), "always"))
				{
					channel.oK(1);
				}
				else if (StringUtil.Qn(req.aO(), "never"))
				{
					channel.oK(2);
				}
				else if (StringUtil.Qn(req.aO(), "tunnel"))
				{
					channel.oK(3);
				}
				if (!StringUtil.yv(req.aP()))
				{
					channel.qo("ProxyExceptionsList=" + req.aP());
				}
			}
			if (autoDetect.Equals("true"))
			{
				channel.qo("RaiseProxyReadErrors=false");
				channel.oS(true);
			}
		}

		/// <summary>
		/// Used only when cB() is set. cG() adds the second pair of values, and cL() picks the i()
		/// value: none 0, tunnel 1, socks4 2 and socks5 3.
		/// </summary>
		private void ConfigureFirewall(HttpRequest req)
		{
			bool unset = StringUtil.yv(req.cB());
			if (!unset)
			{
				channel.v();
				channel.E(req.cB());
				channel.oB(req.cy());
				unset = StringUtil.yv(req.cG());
				if (!unset)
				{
					channel.oo(req.cG());
					channel.C(req.cj());
				}
				// unset becomes false exactly when cL() matches "none". The first branch therefore
				// handles "none", and the others test the remaining names in turn.
				unset = !StringUtil.Qn(req.cL(), "none");
				if (!unset)
				{
					channel.i(0);
				}
				else if (StringUtil.Qn(req.cL(), "tunnel"))
				{
					channel.i(1);
				}
				else if (StringUtil.Qn(req.cL(), "socks4"))
				{
					channel.i(2);
				}
				else if (StringUtil.Qn(req.cL(), "socks5"))
				{
					channel.i(3);
				}
			}
		}

		private void ConfigureCharset(HttpRequest req)
		{
			// An offline session is reset through ResetIfFileChanged before the charset is taken
			// from the request.
			bool online = offlineSession == null;
			if (!online)
			{
				offlineSession.ResetIfFileChanged();
			}
			charset = req.t();
		}

		/// <summary>
		/// Applies aG() if present and a client certificate when ja() names a store. An unknown
		/// cert type, for which StringUtil.vJ returns -1, throws. The password defaults to "" and
		/// the subject to "*".
		/// </summary>
		private void ConfigureSsl(HttpRequest req)
		{
			bool skip = req.aG() == null;
			if (!skip)
			{
				channel.@or(req.aG());
			}
			skip = StringUtil.yv(req.ja());
			if (!skip)
			{
				int certType = StringUtil.vJ(req.jB());
				string certStore = req.ja();
				string password = StringUtil.yv(req.jj()) ? "" : req.jj();
				string subject = StringUtil.yv(req.jy()) ? "*" : req.jy();
				skip = certType != -1;
				if (!skip)
				{
					throw new TimeParseException("The SSLClientCertType value '" + req.jB() + "' is invalid.");
				}
				channel.v(certType, certStore, password, subject);
			}
			skip = StringUtil.yv(req.jc());
			if (!skip)
			{
				// Server certificate failures are only logged at level 4 with the query prefix,
				// and never abort the request.
				string queryPrefix = StringUtil.Qs(req.R(), " ");
				bool loaded = false;
				string serverCert = req.jc();
				// The oi() load is attempted only when the value is not "*" and StringUtil.cc
				// accepts it. If that is skipped or fails, the value is passed to channel.q with
				// type 9. The SSLServerCACerts setting is tried in every case.
				skip = StringUtil.Qn("*", serverCert) || !StringUtil.cc(serverCert);
				if (!skip)
				{
					try
					{
						channel.oi(serverCert);
						loaded = true;
					}
					catch (System.Exception ex)
					{
						skip = StringUtil.yv(request.ax());
						if (!skip)
						{
							LogSink.Find(request.ax()).WriteTagged(4, "[" + queryPrefix + "|Q-Id]\t[SSL |Certif] SSLServerCert File: " + StringUtil.vb(ex), "SSL ", "Certif");
						}
					}
				}
				skip = loaded;
				if (!skip)
				{
					try
					{
						channel.q(9, StringUtil.QQ(serverCert, false), "", "*");
					}
					catch (System.Exception ex)
					{
						skip = "*".Equals(serverCert) || StringUtil.yv(request.ax());
						if (!skip)
						{
							LogSink.Find(request.ax()).WriteTagged(4, "[" + queryPrefix + "|Q-Id]\t[SSL |Certif] SSLServerCert Encoded: " + StringUtil.vb(ex), "SSL ", "Certif");
						}
					}
				}
				try
				{
					channel.qo("SSLServerCACerts=" + StringUtil.QQ(serverCert, false));
				}
				catch (System.Exception ex)
				{
					skip = StringUtil.yv(request.ax());
					if (!skip)
					{
						LogSink.Find(request.ax()).WriteTagged(4, "[" + queryPrefix + "|Q-Id]\t[SSL |Certif] SSLServerCACert: " + StringUtil.vb(ex), "SSL ", "Certif");
					}
				}
			}
			// These flags are copied even when no SSL setting is present.
			redactRequestBody = req.f();
			redactResponseBody = req.Z();
		}

		/// <summary>
		/// Builds the pool key from the URL, the pool key and the client certificate store and
		/// subject, so requests with different certificates use separate sessions. Async mode
		/// without a pool key throws a "500" SinkException. An async call with a secondary listener
		/// appends "-en", which keeps those sessions apart from the others.
		/// </summary>
		private ConnectionSession AcquireConnection(HttpRequest req)
		{
			string poolKey = req.O();
			string certStore = req.ja();
			string certSubject = req.jy();
			string cacheKey = ConnectionPoolManager.BuildCacheKey(req.jm(), poolKey, certStore, certSubject);
			bool valid = !asyncMode || !StringUtil.yv(poolKey);
			if (!valid)
			{
				throw new SinkException("500", "Unable to retrieve a connection from the pool. The connection pool key is not set.");
			}
			valid = !asyncMode || secondaryListener == null;
			if (!valid)
			{
				cacheKey += "-en";
			}
			ConnectionSession result = ConnectionPoolManager.GetInstance().Acquire(cacheKey, asyncMode);
			return result;
		}

		/// <summary>
		/// Baseline settings sent on every connection, pooled or new. A user agent from js()
		/// replaces the built-in one, and ReduceMemoryAllocation is turned on whenever a secondary
		/// listener is set.
		/// </summary>
		private void ApplyDefaults(HttpRequest req)
		{
			channel.ow(0);
			channel.qo("FireTransferForProxyAuthErrors=true");
			channel.qo("SynchronizeEvents=false");
			channel.qo("InBufferSize=" + req.jG());
			channel.qo("SSLIncludeCertChain=True");
			if (StringUtil.yv(req.js()))
			{
				channel.qo("UserAgent=EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip");
			}
			else
			{
				channel.qo("UserAgent=" + req.js());
			}
			channel.qo("HTTPVersion=1.1");
			channel.oq(1);
			channel.oH(60);
			channel.qo("AllowNTLMFallback=True");
			channel.qo("ReduceMemoryAllocation=" + !(secondaryListener == null));
		}

		/// <summary>
		/// Sent only to sessions that are not yet ready, as InitializeConnection checks IsReady.
		/// Only the two switches and HTTP2HeadersWithoutIndexing entries are forwarded here.
		/// </summary>
		private void ApplyPlatformSettings(HttpRequest req)
		{
			foreach (string setting in req.u())
			{
				if (StringUtil.Qn(setting, "UsePlatformHTTPClient=true"))
				{
					channel.qo("UsePlatformHTTPClient=true");
				}
				else if (StringUtil.Qn(setting, "UseInternalSecurityAPI=true"))
				{
					channel.qo("UseInternalSecurityAPI=true");
				}
				else if (StringUtil.FS(setting, "HTTP2HeadersWithoutIndexing=", true))
				{
					channel.qo(setting);
				}
			}
		}

		/// <summary>
		/// The order matters. The writer is attached before any setting is applied, and oH is
		/// called again with jx() after ApplyDefaults has sent 60. The proxy, firewall and
		/// free-form settings go only to sessions that are not ready yet. Any exception is rethrown
		/// as TimeParseException carrying its StringUtil.vb text.
		/// </summary>
		private void InitializeConnection(HttpRequest req)
		{
			try
			{
				session = AcquireConnection(req);
				channel = session.Attach(writer);
				if (!session.IsReady())
				{
					ApplyPlatformSettings(req);
				}
				ApplyDefaults(req);
				ConfigureSsl(req);
				this.ConfigureAuthentication(req);
				ConfigureLogging(req);
				ConfigureCharset(req);
				channel.oH(req.jx());
				if (!session.IsReady())
				{
					ConfigureProxy(req);
					ConfigureFirewall(req);
					this.ApplyOtherSettings(req);
				}
			}
			catch (System.Exception ex)
			{
				throw new TimeParseException(StringUtil.vb(ex));
			}
		}

		/// <summary>
		/// Builds a connection only when none is attached. The charset and hide flags are read
		/// before InitializeConnection and applied again afterwards. A non-empty charset and a hide
		/// flag that has a value therefore take precedence over what the configure steps set.
		/// </summary>
		private void EnsureConnection()
		{
			if (channel == null)
			{
				string configuredCharset = request.t();
				bool? hideRequest = request.cV();
				bool? hideResponse = request.cD();
				InitializeConnection(request);
				if (!StringUtil.yv(configuredCharset))
				{
					charset = configuredCharset;
				}
				if (hideRequest.HasValue)
				{
					hideRequestBody = hideRequest.Value;
				}
				if (hideResponse.HasValue)
				{
					hideResponseBody = hideResponse.Value;
				}
			}
		}

		private void Execute(string method)
		{
			try
			{
				// The difference between this Clock.O reading and the one after ExecuteCore is
				// logged at level 2 as the completion time, tagged with the query id when there is
				// one.
				long start = Clock.O();
				// The discard flag and the previous call's error and parser state are cleared for
				// each call, and the listeners and connection are always released afterwards, even
				// when ExecuteCore throws.
				discardConnection = false;
				parseError = null;
				authError = null;
				parseErrors = false;
				responseParser = null;
				errorMessage = null;
				ExecuteCore(method);
				long end = Clock.O();
				if (!StringUtil.yv(request.ax()))
				{
					if (!StringUtil.yv(queryId))
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{0}|Q-Id]\t[{3}|{4}: {1}] Request completed in {2} ms.", new string[] {
							queryId,
							requestId,
							"" + (end - start),
							"HTTP",
							"Res"
						}, "HTTP", "Res");
					}
					else
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[ |Q-Id]\t[{2}|{3}: {0}] Request completed in {1} ms.", new string[] {
							requestId,
							"" + (end - start),
							"HTTP",
							"Res"
						}, "HTTP", "Res");
					}
				}
			}
			finally
			{
				primaryListener = null;
				secondaryListener = null;
				ReleaseConnection();
			}
		}

		/// <summary>
		/// The offline branch replays the exchange through OfflineTestSession and then returns. The
		/// online branch configures the attached channel, builds the body for the method and sends
		/// it. It then turns the gathered status into exceptions in a fixed order: parseError, then
		/// authError, then the original failure.
		/// </summary>
		private void ExecuteCore(string method)
		{
			if (offlineSession != null)
			{
				try
				{
					// The offline path calls InitializeConnection on every call, not
					// EnsureConnection, so a session is acquired every time.
					InitializeConnection(request);
					if (StringUtil2.k(method, "upload"))
					{
						method = "POST";
						SetBodyBytes(BuildUploadBody());
					}
					requestLogged = false;
					responseChecked = false;
					object offlineBody;
					// The body comes from a() when set. Otherwise it is the GetBodyText result,
					// replaced by requestBytes when those are present.
					if (request.a() != null)
					{
						offlineBody = StringUtil.u(request.a());
					}
					else
					{
						offlineBody = this.GetBodyText();
						if (requestBytes != null)
						{
							offlineBody = requestBytes;
						}
					}
					if (!StringUtil.yv(request.W()))
					{
						offlineContentType = request.W();
					}
					offlineSession.Execute(writer, method, offlineBody);
					if (parseError != null)
					{
						throw parseError;
					}
					if (authError != null)
					{
						throw authError;
					}
					if (StringUtil.yv(errorMessage))
					{
						// Without a parser message, any status that is set and is not 2xx or 101
						// becomes an error: 404 gives "HTTP protocol error. 404", while 204 and 0
						// give none.
						if (statusCode > 0 && !(statusCode / 100 == 2) && !(statusCode == 101))
						{
							errorMessage = "HTTP protocol error. " + statusCode;
						}
					}
					if (!StringUtil.yv(errorMessage))
					{
						ThrowError(new SinkException("CoreException", errorMessage));
					}
				}
				finally
				{
					// Always runs, so the validator and the response log see the end of an offline
					// transfer even when it fails.
					FinishTransfer(1);
				}
				return;
			}
			// Headers and cookies start fresh for every online call, while the status fields keep
			// the last values until new events arrive.
			cookies = new HeaderCollection();
			responseHeaders = new HeaderCollection();
			requestLogged = false;
			responseChecked = false;
			EnsureConnection();
			// SetTargetHost parses jm() with System.Uri, so a URL that is not absolute throws
			// UriFormatException before anything is sent.
			SetTargetHost(request.jm());
			channel.oE(request.jm());
			channel.oV(request.ch());
			channel.ow(request.jL());
			if (!StringUtil.yv(request.cu()))
			{
				channel.on(request.cu());
			}
			if (request.a() != null)
			{
				channel.qF(request.a());
			}
			if (request.jV())
			{
				channel.qo("UseChunkedEncoding=true");
			}
			if (request.cm())
			{
				channel.oq(1);
			}
			else
			{
				channel.oq(0);
			}
			if (!StringUtil.yv(request.L()))
			{
				channel.n(request.L());
			}
			if (!StringUtil.yv(request.aE()))
			{
				channel.oA(request.aE());
			}
			if (!StringUtil.yv(request.i()))
			{
				channel.q(request.i());
			}
			if (!StringUtil.yv(request.W()))
			{
				channel.S(request.W());
			}
			if (request.h() != null)
			{
				AttributeEnumerator names = request.h().u();
				while (names.UK())
				{
					string name = (string) names.UH();
					channel.B(name, request.h().i(name));
				}
			}
			// BuildCustomHeaders ends every line with "\r\n". The length minus 2 passed to
			// StringUtil2.C matches that final pair. With no custom headers, an empty string is
			// sent.
			if (request.cx() != null && request.cx().M() > 0)
			{
				string headers = BuildCustomHeaders();
				channel.oF(StringUtil2.C(headers, 0, headers.Length - 2));
			}
			else
			{
				channel.oF("");
			}
			// The body is already prepared here. The bytes set by SetBodyBytes win, and otherwise
			// requestBody is encoded with the current charset.
			byte[] body = requestBytes;
			if (body == null)
			{
				body = StringUtil.mn(requestBody, charset);
			}
			// PATCH, PUT and DELETE carry the prepared body. When it is null or empty it is
			// rebuilt from the form parts using the E() encoding.
			if (StringUtil.Qn(method, "patch") || StringUtil.Qn(method, "put") || StringUtil.Qn(method, "delete"))
			{
				channel.oP(method.ToUpper());
				string postEncoding = StringUtil.Qs(request.E(), "URL");
				if (body == null || body.Length == 0)
				{
					body = BuildPostBody(postEncoding);
				}
				channel.ol(body);
			}
			else if (StringUtil.Qn(method, "get"))
			{
				if (!StringUtil.yv(request.aB()))
				{
					channel.oJ(request.aB());
				}
				if (request.aL() != null)
				{
					channel.qr(request.aL());
				}
				channel.oP("GET");
				// When cO() holds and a body exists, a GET sends it and method becomes "POST", so
				// the send step below uses qn instead of qP.
				if (request.cO() && body != null)
				{
					channel.ol(body);
					method = "POST";
				}
			}
			else if (StringUtil2.k(method, "post"))
			{
				string postEncoding = StringUtil.Qs(request.E(), "URL");
				// With the "querystring" encoding, the form data is appended to the URL after '?',
				// the request's URL is updated through BF, and the call is sent as GET. Since jm()
				// now includes the query, a second call appends another one.
				if (StringUtil2.k(postEncoding, "querystring"))
				{
					string url = request.jm() + "?" + EncodeFormData(this.formParts);
					request.BF(url);
					channel.oE(url);
					channel.oP("GET");
				}
				else
				{
					if (body == null || body.Length == 0)
					{
						body = BuildPostBody(postEncoding);
					}
					channel.oP("POST");
					channel.ol(body);
				}
			}
			else if (StringUtil2.k(method, "upload"))
			{
				body = this.BuildUploadBody();
				channel.oP("POST");
				channel.ol(body);
			}
			// A positive jt() sets a deadline on the writer. For example, 30 adds 30000 to the
			// Clock.O reading.
			if (request.jt() > 0)
			{
				long deadline = Clock.O() + request.jt() * 1000L;
				writer.SetTimeout(deadline);
			}
			System.Exception failure = null;
			try
			{
				// Picks the send call: get uses qP, head qV and put qJ. A delete without a body
				// uses qq, and a delete with a body goes through qn with the DELETE verb.
				// Everything else, including post, patch, upload and a GET changed to POST, uses
				// qn.
				if (StringUtil2.k(method, "get"))
				{
					channel.qP(channel.jM());
				}
				else if (StringUtil2.k(method, "head"))
				{
					channel.qV(channel.jM());
				}
				else if (StringUtil2.k(method, "put"))
				{
					channel.qJ(channel.jM());
				}
				else if (StringUtil2.k(method, "delete"))
				{
					if (body == null || body.Length == 0)
					{
						channel.qq(channel.jM());
					}
					else
					{
						channel.oP("DELETE");
						channel.qn(channel.jM());
					}
				}
				else
				{
					channel.qn(channel.jM());
				}
			}
			catch (System.Exception ex)
			{
				// A refused connection or a finished writer means the session must not go back to
				// the pool.
				if (ex is ConnectionRefusedException || writer.IsFinished())
				{
					discardConnection = true;
				}
				// The failure is logged with the method and the redacted URL only if LogHeaders
				// never logged the request line.
				if (!requestLogged && !StringUtil.yv(request.ax()))
				{
					string url = RedactRequest(channel.jM());
					if (!StringUtil.yv(queryId))
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{0}|Q-Id]\t[{5}|{6}: {1}] {2} {3}. Error: {4}", new string[] {
							queryId,
							requestId,
							channel.g().ToUpper(),
							url,
							StringUtil.vb(ex),
							"HTTP",
							"Req"
						}, "HTTP", "Req");
					}
					else
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[ |Q-Id]\t[{4}|{5}: {0}] {1} {2}. Error: {3}", new string[] {
							requestId,
							channel.g().ToUpper(),
							url,
							StringUtil.vb(ex),
							"HTTP",
							"Req"
						}, "HTTP", "Req");
					}
				}
				failure = ex;
			}
			finally
			{
				// Runs on success and on failure. CheckResponse fills parseError and authError
				// from the status, and a failed transfer still notifies the listener and runs
				// FinishTransfer. Because the throws happen inside finally, a parse or auth error
				// replaces the original exception.
				if (!responseChecked)
				{
					CheckResponse(failure);
				}
				if (failure != null)
				{
					if (primaryListener != null)
					{
						primaryListener.lG(1);
					}
					else if (secondaryListener != null)
					{
						secondaryListener.lG(1);
					}
					FinishTransfer(1);
				}
				if (parseError != null)
				{
					throw parseError;
				}
				if (authError != null)
				{
					throw authError;
				}
				if (failure != null)
				{
					ThrowError(failure);
				}
			}
		}

		private void SetTargetHost(string url)
		{
			System.Uri uri = new System.Uri(url);
			channel.oz(uri.Host);
			channel.oC(uri.Scheme);
		}

		private string RedactRequest(string text)
		{
			string result = Redact(0, text, false);
			return result;
		}

		/// <summary>
		/// Direction 0 uses the request patterns and the request content type, which comes from the
		/// offline session or the channel. Direction 1 uses the response patterns and the response
		/// content type. Any other value applies no patterns and an empty type.
		/// </summary>
		private string Redact(int direction, string text, bool isBody)
		{
			TypedList<string> patterns = new TypedList<string>();
			string contentType = "";
			if (direction == 0)
			{
				patterns.AddRange(requestRedactions);
				contentType = offlineSession != null ? offlineContentType : channel.B();
			}
			else if (direction == 1)
			{
				patterns.AddRange(responseRedactions);
				contentType = GetContentType();
			}
			string result = StringUtil.De(patterns, text, contentType, isBody);
			return result;
		}

		/// <summary>
		/// Each part is written as CRLF, the Content-Disposition header, an empty line, the value,
		/// CRLF and the boundary. Byte array values are written through StringUtil.GO and marked
		/// with Content-Transfer-Encoding: base64.
		/// </summary>
		private string BuildMultipartBody(IList<FormPart> parts)
		{
			TextBuilder body = new TextBuilder();
			foreach (FormPart part in parts)
			{
				string header = "Content-Disposition: form-data; name=\"" + part.Name + "\"\r\n" + (part.Value is byte[] ? "Content-Transfer-Encoding: base64\r\n" : "") + "\r\n";
				body.NV("\r\n");
				body.NV(header);
				body.NV(part.Value is byte[] ? StringUtil.GO((byte[]) part.Value) : part.Value);
				body.NV("\r\n");
				body.NV(StringUtil.me(BoundaryBytes, charset));
			}
			string result = body.ToString();
			return result;
		}

		/// <summary>
		/// The multipart layout is the boundary, then the parts, each ending in another boundary,
		/// then two closing bytes. The channel's content type is also set to the multipart boundary
		/// form. Any other encoding sends the form parts URL-encoded.
		/// </summary>
		private byte[] BuildPostBody(string encoding)
		{
			byte[] body = null;
			if (StringUtil.Qn(encoding, "multipartformdata"))
			{
				body = new byte[0];
				int position = BoundaryBytes.Length;
				body = Resize(body, position);
				CopyInto(BoundaryBytes, body, 0);
				if (this.formParts != null && this.formParts.Count > 0)
				{
					byte[] partBytes = StringUtil.mn(BuildMultipartBody(this.formParts), charset);
					position = body.Length;
					body = Resize(body, body.Length + partBytes.Length);
					CopyInto(partBytes, body, position);
				}
				position = body.Length;
				body = Resize(body, position + 2);
				byte[] terminator = new byte[]{
							45,
							45
						};
				CopyInto(terminator, body, position);
				channel.S("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
			}
			else
			{
				body = StringUtil.mn(EncodeFormData(this.formParts), charset);
			}
			byte[] result = body;
			return result;
		}

		/// <summary>
		/// Same layout as the multipart branch of BuildPostBody, except that uploadData goes after
		/// the last part boundary and before the closing bytes. The content type is always set to
		/// multipart.
		/// </summary>
		private byte[] BuildUploadBody()
		{
			channel.S("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
			byte[] body = new byte[0];
			int position = BoundaryBytes.Length;
			body = Resize(body, position);
			CopyInto(BoundaryBytes, body, 0);
			if (this.formParts != null && this.formParts.Count > 0)
			{
				byte[] partBytes = StringUtil.mn(BuildMultipartBody(this.formParts), charset);
				position = body.Length;
				body = Resize(body, body.Length + partBytes.Length);
				CopyInto(partBytes, body, position);
			}
			if (uploadData != null && uploadData.Length > 0)
			{
				position = body.Length;
				body = Resize(body, body.Length + uploadData.Length);
				CopyInto(uploadData, body, position);
			}
			position = body.Length;
			body = Resize(body, position + 2);
			byte[] terminator = new byte[]{
						45,
						45
					};
			CopyInto(terminator, body, position);
			byte[] result = body;
			return result;
		}

		/// <summary>
		/// Writes one "Name: value\r\n" line per custom header. An empty value is written as two
		/// double-quote characters, so the header line is never blank.
		/// </summary>
		private string BuildCustomHeaders()
		{
			TextBuilder headers = new TextBuilder();
			AttributeEnumerator names = request.cx().t();
			while (names.UK())
			{
				string name = (string) names.UH();
				string value = (string) request.cx().M(name);
				headers.NV(name);
				headers.NV(": ");
				if (StringUtil.yv(value))
				{
					headers.NV("\"\"");
				}
				else
				{
					headers.NV(value);
				}
				headers.NV("\r\n");
			}
			string result = headers.ToString();
			return result;
		}

		/// <summary>
		/// Text-mode buffers are always buffered, so only hex-mode logs can write directly.
		/// </summary>
		private void AppendToLog(LogBuffer log, byte[] data, bool buffered)
		{
			if (log.Mode == 0)
			{
				buffered = true;
			}
			AppendToBuffer(log, data, 0, data.Length, buffered);
		}

		/// <summary>
		/// Appends to the log buffer, flushing first when it would overflow. For example, with 8000
		/// of 8192 bytes used, a 500-byte chunk flushes the 8000 bytes and starts a new buffer
		/// holding 500. A chunk of 8192 or more after the flush is written straight to the log, and
		/// an unbuffered call writes its data immediately.
		/// </summary>
		private void AppendToBuffer(LogBuffer log, byte[] data, int offset, int count, bool buffered)
		{
			int free = log.Buffer.Length - log.Length;
			if (free < count || !buffered)
			{
				if (log.Length > 0)
				{
					log.FlushToLog(request.ju(), request.ax());
				}
				log.Length = 0;
				log.Buffer = new byte[log.Buffer.Length];
				if (buffered)
				{
					if (count >= log.Buffer.Length)
					{
						log.FlushChunkToLog(request.ju(), request.ax(), data, offset, count);
					}
					else
					{
						Clock.Y(data, offset, log.Buffer, 0, count);
						log.Length += count;
					}
				}
				else
				{
					log.AppendLog(request.ju(), request.ax(), data, offset, count);
				}
			}
			else
			{
				Clock.Y(data, offset, log.Buffer, log.Length, count);
				log.Length += count;
			}
		}

		/// <summary>
		/// Direction 0 resets the request buffer and logs the method and redacted URL. Direction 1
		/// resets the response buffer and switches it to hex mode when hR() rejects the response
		/// type. At log level 3 or more it also dumps the auth details and the redacted headers.
		/// </summary>
		private void LogHeaders(int direction)
		{
			if (!StringUtil.yv(request.ax()))
			{
				if (direction == 0)
				{
					if (requestLog != null)
					{
						requestLog.Length = 0;
					}
					string url = RedactRequest(channel.jM());
					if (!StringUtil.yv(queryId))
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{0}|Q-Id]\t[{4}|{5}: {1}] {2} {3}", new string[] {
							queryId,
							requestId,
							channel.g().ToUpper(),
							url,
							"HTTP",
							"Req"
						}, "HTTP", "Req");
					}
					else
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[ |Q-Id]\t[{3}|{4} {0}] {1} {2}", new string[] {
							requestId,
							channel.g().ToUpper(),
							url,
							"HTTP",
							"Req"
						}, "HTTP", "Req");
					}
				}
				else if (responseLog != null)
				{
					responseLog.Length = 0;
					if (!request.hR(GetContentType()))
					{
						responseLog.Mode = 1;
						responseBinary = true;
					}
				}
				if (request.ju() >= 3)
				{
					TextBuilder log = new TextBuilder();
					if (direction == 0)
					{
						if (!StringUtil.yv(queryId))
						{
							log.NV("[").NV(queryId).NV("|Q-Id]\t");
						}
						log.NV("[HTTP|Req: ").NV(requestId).NV("] [");
						// IsAuthenticated decides whether the dump says Reused or New.
						if (session.IsAuthenticated())
						{
							log.NV("Reused");
						}
						else
						{
							log.NV("New");
						}
						log.NV("]\r\n[HTTP Headers]\r\n");
						log.NV("HTTP Auth Scheme: ").NV((object) channel.L());
						log.NV("\r\nUser: ").NV(channel.jr());
						// The password is masked with one '*' per character, so its length is
						// still shown.
						log.NV("\r\nPassword: ").NV(MaskPassword(channel.n())).NV("\r\n");
						// Auth scheme value 4 with no user or password adds the credential cache
						// notes. A 401 status adds the second line.
						if (channel.L() == 4 && StringUtil.yv(channel.jr()) && StringUtil.yv(channel.n()))
						{
							log.NV("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (statusCode == 401)
							{
								log.NV("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						if (channel.L() == 5)
						{
							log.NV("\r\nKerberos: ").NV(channel.qo("KerberosLog")).NV("\r\n");
						}
						string sentHeaders = channel.qo("SentHeaders");
						if (StringUtil.yv(sentHeaders))
						{
							sentHeaders = offlineRequestHeaders.ToString();
						}
						log.NV(RedactRequest(StringUtil.Gn(sentHeaders)));
						log.NV("\r\n");
						LogSink.Find(request.ax()).WriteTagged(request.ju(), log.ToString(), "HTTP", "Req");
					}
					else
					{
						if (!StringUtil.yv(queryId))
						{
							log.NV("[").NV(queryId).NV("|Q-Id]\t");
						}
						log.NV("[HTTP|Res: ").NV(requestId).NV("]\r\n[HTTP Headers]\r\n");
						string receivedHeaders = channel.jK();
						if (StringUtil.yv(receivedHeaders))
						{
							receivedHeaders = offlineResponseHeaders.ToString();
						}
						log.NV(channel.Z()).NV("\r\n").NV(Redact(1, StringUtil.Gn(receivedHeaders), false));
						LogSink.Find(request.ax()).WriteTagged(request.ju(), log.ToString(), "HTTP", "Res");
					}
				}
			}
			// The response header event runs CheckResponse if it has not run yet. The request
			// event only marks the request line as logged.
			if (direction == 1 && !responseChecked)
			{
				CheckResponse(null);
			}
			else if (direction == 0)
			{
				requestLogged = true;
			}
		}

		/// <summary>
		/// Turns the final status into pending errors. A 301 or 302 leaves responseChecked false so
		/// the response after the redirect is checked as well. Status 0 with no text counts as an
		/// invalid response, unless the failure says the host is unknown. Codes listed in aQ()
		/// become ParseErrorInfo, and codes in ay() become KeyNotFoundError, for example "401:
		/// Unauthorized". Codes of 400 and above set up a ResponseParser, which reads the response
		/// body.
		/// </summary>
		private void CheckResponse(System.Exception failure)
		{
			if (statusCode != 301 && statusCode != 302)
			{
				responseChecked = true;
			}
			if (statusCode == 0 && StringUtil.yv(statusText))
			{
				string message = null;
				if (failure != null)
				{
					message = failure.Message;
				}
				if (message == null || !message.Contains("No such host is known"))
				{
					TextBuilder text = new TextBuilder();
					text.NV("Invalid HTTP response!");
					if (message != null)
					{
						text.NV(" ").NV(message).NV(".");
					}
					if (failure != null)
					{
						text.NV(" Stack: ").NV(StringUtil.vw(failure));
					}
					parseError = new ParseErrorInfo("500", text.ToString());
					parseError.SetLength(0);
				}
			}
			if (request.aQ() != null && request.aQ().Length > 0)
			{
				for (int i = 0; i < request.aQ().Length; i++)
				{
					if (statusCode == request.aQ()[i])
					{
						TextBuilder text = new TextBuilder();
						text.NV("Code: ").NV(statusCode).NV(", Status: ").NV(statusText).NV(".");
						if (failure != null)
						{
							text.NV(" Stack: ").NV(StringUtil.vw(failure));
						}
						parseError = new ParseErrorInfo("" + statusCode, text.ToString());
					}
				}
			}
			if (request.ay() != null && request.ay().Length > 0)
			{
				for (int i = 0; i < request.ay().Length; i++)
				{
					if (statusCode == request.ay()[i])
					{
						authError = new KeyNotFoundError(statusCode + ": " + statusText);
					}
				}
			}
			// The parser uses cc() as its content type when set, and the response header
			// otherwise. A status error from it is kept only when no earlier parse error exists. A
			// SinkException while setting it up is written to the response log instead of being
			// thrown.
			if (statusCode >= 400)
			{
				try
				{
					string contentType = null;
					if (!StringUtil.yv(request.cc()))
					{
						contentType = request.cc();
					}
					else
					{
						contentType = GetContentType();
					}
					responseParser = new ResponseParser(contentType, request);
					parseErrors = true;
					if (parseError == null)
					{
						parseError = responseParser.GetStatusError(statusCode);
					}
				}
				catch (SinkException ex)
				{
					if (!StringUtil.yv(request.ax()))
					{
						AppendToLog(responseLog, FormatException(ex), false);
					}
				}
			}
		}

		/// <summary>
		/// Called at the end of each direction. The validator is notified first. At log level 3 or
		/// more, the buffered body is flushed after optional redaction. If no response body was
		/// buffered, the response headers are written instead. The response end also logs the
		/// status and transferred byte count. A parser message, when present, becomes errorMessage.
		/// </summary>
		private void FinishTransfer(int direction)
		{
			if (validator != null)
			{
				validator.OnRequestSent(channel, request, charset, direction, (string) responseHeaders.M("content-type"));
			}
			if (!StringUtil.yv(request.ax()))
			{
				if (direction == 0)
				{
					if (request.ju() >= 3)
					{
						if (requestLog.Length > 0)
						{
							if (redactRequestBody && !requestBinary)
							{
								ReplaceLogContent(direction, StringUtil.FT(requestLog.Buffer, 0, requestLog.Length));
							}
							requestLog.FlushToLog(request.ju(), request.ax());
						}
					}
				}
				else if (direction == 1)
				{
					if (request.ju() >= 3)
					{
						if (responseLog.Length == 0)
						{
							TextBuilder log = new TextBuilder();
							string receivedHeaders = channel.jK();
							if (StringUtil.yv(receivedHeaders))
							{
								receivedHeaders = offlineResponseHeaders.ToString();
							}
							log.NV("[HTTP|Res: ").NV(requestId).NV("]\r\n[HTTP Headers]\r\n");
							log.NV(channel.Z()).NV("\r\n").NV(Redact(1, StringUtil.Gn(receivedHeaders), false));
							LogSink.Find(request.ax()).WriteTagged(request.ju(), log.ToString(), "HTTP", "Res");
						}
						if (responseLog.Length > 0)
						{
							if (redactResponseBody && !responseBinary)
							{
								ReplaceLogContent(direction, StringUtil.FT(responseLog.Buffer, 0, responseLog.Length));
							}
							responseLog.FlushToLog(request.ju(), request.ax());
						}
					}
					if (!StringUtil.yv(queryId))
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{0}|Q-Id]\t[{4}|{5}: {1}] {2}, {3} Bytes Transferred", new string[] {
							queryId,
							requestId,
							channel.Z(),
							channel.qo("BytesTransferred"),
							"HTTP",
							"Res"
						}, "HTTP", "Res");
					}
					else
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{3}|{4} {0}] {1}, {2} Bytes Transferred", new string[] {
							requestId,
							channel.Z(),
							channel.qo("BytesTransferred"),
							"HTTP",
							"Res"
						}, "HTTP", "Res");
					}
				}
			}
			if (parseErrors)
			{
				errorMessage = responseParser.GetMessage();
			}
		}

		/// <summary>
		/// Redacts the whole buffered body at once, with isBody set, and refills the buffer with
		/// the result. If the conversion to bytes fails, the formatted exception is written
		/// immediately instead.
		/// </summary>
		private void ReplaceLogContent(int direction, string text)
		{
			string redacted = Redact(direction, text, true);
			if (direction == 0)
			{
				requestLog.Length = 0;
				requestLog.Buffer = new byte[requestLog.Buffer.Length];
				try
				{
					AppendToLog(requestLog, StringUtil.vO(redacted), true);
				}
				catch (SinkException ex)
				{
					AppendToLog(requestLog, FormatException(ex), false);
				}
				return;
			}
			responseLog.Length = 0;
			responseLog.Buffer = new byte[responseLog.Buffer.Length];
			try
			{
				AppendToLog(responseLog, StringUtil.vO(redacted), true);
			}
			catch (SinkException ex)
			{
				AppendToLog(responseLog, FormatException(ex), false);
			}
		}

		/// <summary>
		/// A zero count is ignored. The validator gets the raw bytes before any redaction. The body
		/// is logged only at level 3 or more, when the matching hide flag is null or false. While
		/// the response parser is active and no error has been found, each response chunk is also
		/// scanned for an error.
		/// </summary>
		private void HandleData(int direction, byte[] data, int offset, int count)
		{
			if (count != 0)
			{
				if (validator != null)
				{
					validator.WriteBody(direction, data, offset, count);
				}
				if (!StringUtil.yv(request.ax()) && request.ju() >= 3)
				{
					if (direction == 0)
					{
						if (!hideRequestBody.HasValue || !hideRequestBody.Value)
						{
							// Redaction applies per chunk and only to text-mode buffers. A failure
							// leaves the chunk as it was and writes the exception to the log.
							if (redactRequestBody && !requestBinary)
							{
								try
								{
									data = StringUtil.vO(Redact(direction, StringUtil.FT(data, offset, count), true));
								}
								catch (SinkException ex)
								{
									AppendToLog(requestLog, FormatException(ex), false);
								}
								count = data.Length;
							}
							AppendToBuffer(requestLog, data, offset, count, true);
						}
					}
					else if (direction == 1 && (!hideResponseBody.HasValue || !hideResponseBody.Value))
					{
						if (redactResponseBody && !responseBinary)
						{
							try
							{
								data = StringUtil.vO(Redact(direction, StringUtil.FT(data, offset, count), true));
							}
							catch (SinkException ex)
							{
								AppendToLog(responseLog, FormatException(ex), false);
							}
							count = data.Length;
						}
						AppendToBuffer(responseLog, data, offset, count, true);
					}
				}
				if (direction == 1 && parseErrors && parseError == null)
				{
					parseError = responseParser.ParseBytes(data, offset, count);
				}
			}
		}

		/// <summary>
		/// Logs the redirect target at level 2 or more and resets the request buffer, so the next
		/// request's body is logged on its own.
		/// </summary>
		private void LogRedirect(string location, bool[] accept)
		{
			if (!StringUtil.yv(request.ax()) && request.ju() >= 2)
			{
				LogSink.Find(request.ax()).WriteTaggedFormatted(2, "[{0}|Q-Id]\t[{3}|{4}: {1}] Redirecting to {2}", new string[] {
					queryId,
					requestId,
					location,
					"HTTP",
					"Req"
				}, "HTTP", "Req");
			}
			if (requestLog != null)
			{
				requestLog.Length = 0;
			}
		}

		/// <summary>
		/// Returns the log line as bytes, or an empty array when the conversion throws, so callers
		/// can append the result without checking.
		/// </summary>
		private byte[] FormatException(SinkException error)
		{
			string message;
			if (!StringUtil.yv(queryId))
			{
				message = StringUtil.mw("[{0}|Q-Id] [HTTP|Req: {1}] Exception: {2}", new string[] {
					queryId,
					requestId,
					StringUtil.vb(error)
				});
			}
			else
			{
				message = StringUtil.mw("[HTTP|Req: {0}] Exception: {1}", new string[] {
					requestId,
					StringUtil.vb(error)
				});
			}
			byte[] bytes = new byte[0];
			try
			{
				bytes = StringUtil.vO(message);
			}
			catch (SinkException)
			{
			}
			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// ErrorHandler can throw first for fatal cases. Otherwise a 404 becomes a "404"
		/// SinkException and anything else a TimeParseException. The message comes from
		/// errorMessage when set, then from the resolved message, then from the exception's
		/// StringUtil.vw text.
		/// </summary>
		private void ThrowError(System.Exception error)
		{
			string parsedMessage = responseParser == null ? null : responseParser.GetMessage();
			string message = ErrorHandler.ResolveMessage(error, parsedMessage, statusText);
			ErrorHandler.ThrowIfFatal(error, message, statusCode, statusText, request.aW(), request.aK());
			if (statusCode == 404)
			{
				throw new SinkException("404", !StringUtil.yv(errorMessage) ? errorMessage : StringUtil.yv(message) ? StringUtil.vw(error) : message);
			}
			throw new TimeParseException(!StringUtil.yv(errorMessage) ? errorMessage : StringUtil.yv(message) ? StringUtil.vw(error) : message);
		}

		/// <summary>
		/// Builds the cookie as the value followed by its attributes, so value "abc" with path "/"
		/// and secure becomes "abc; path=/; secure". A second cookie with the same name turns the
		/// entry into a CellBatch holding both, and later ones are added to it.
		/// </summary>
		private void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			string cookie = value;
			if (!StringUtil.yv(expires))
			{
				cookie = cookie + "; expires=" + expires;
			}
			if (!StringUtil.yv(domain))
			{
				cookie = cookie + "; domain=" + domain;
			}
			if (!StringUtil.yv(path))
			{
				cookie = cookie + "; path=" + path;
			}
			if (secure)
			{
				cookie += "; secure";
			}
			if (cookies.ContainsKey(name))
			{
				if (cookies.M(name) is CellBatch)
				{
					((CellBatch) cookies.M(name)).Add(cookie);
				}
				else
				{
					CellBatch values = new CellBatch();
					values.Add((string) cookies.M(name));
					values.Add(cookie);
					cookies.Remove(name);
					cookies.C(name, values);
				}
			}
			else
			{
				cookies.C(name, cookie);
			}
		}

		/// <summary>
		/// Joins name=value pairs with '&amp;', adding the separator once encoded.k() is positive.
		/// Byte array values go through StringUtil.GO and strings through StringUtil.yf. A
		/// TimeParseException while encoding leaves that pair as "name=" with no value.
		/// </summary>
		private static string EncodeFormData(IList<FormPart> parts)
		{
			TextBuilder encoded = new TextBuilder();
			foreach (FormPart part in parts)
			{
				if (encoded.k() > 0)
				{
					encoded.NV("&");
				}
				encoded.NV(part.Name);
				encoded.NV("=");
				try
				{
					encoded.NV(part.Value is byte[] ? StringUtil.GO((byte[]) part.Value) : StringUtil.yf((string) part.Value));
				}
				catch (TimeParseException)
				{
				}
			}
			string result = encoded.ToString();
			return result;
		}

		/// <summary>
		/// Returns a new array of the given size holding as many leading bytes as fit. For example,
		/// 3 bytes resized to 5 keep the 3 and add 2 zero bytes.
		/// </summary>
		private static byte[] Resize(byte[] source, int size)
		{
			byte[] target = new byte[size];
			int count = size < source.Length ? size : source.Length;
			for (int i = 0; i < count; i++)
			{
				target[i] = source[i];
			}
			byte[] result = target;
			return result;
		}

		/// <summary>
		/// Copies as much of source as fits from offset on, so writing 4 bytes at offset 8 of a
		/// 10-byte array copies only 2.
		/// </summary>
		private static void CopyInto(byte[] source, byte[] target, int offset)
		{
			int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			for (int i = 0; i < count; i++)
			{
				target[offset + i] = source[i];
			}
		}

		private static string MaskPassword(string password)
		{
			return password == null ? null : new string('*', password.Length);
		}

		/// <summary>
		/// Maps the request level to the channel's LogLevel: 1 or less gives 0, 2 gives 1, 3 gives
		/// 2 and 4 or more gives 3.
		/// </summary>
		private static int ToLogLevel(int level)
		{
			int result;
			if (level <= 1)
			{
				result = 0;
			}
			else if (level == 2)
			{
				result = 1;
			}
			else if (level == 3)
			{
				result = 2;
			}
			else
			{
				result = 3;
			}
			return result;
		}

		/// <summary>
		/// Maps the event level to a log level one higher: 0 or less gives 1, 1 gives 2, 2 gives 3
		/// and 3 or more gives 4.
		/// </summary>
		private static int ToKerberosLogLevel(int level)
		{
			int result;
			if (level <= 0)
			{
				result = 1;
			}
			else if (level == 1)
			{
				result = 2;
			}
			else if (level == 2)
			{
				result = 3;
			}
			else
			{
				result = 4;
			}
			return result;
		}

		/// <summary>
		/// Shared by all handlers and guarded by counterLock, so concurrent constructors get
		/// distinct ids.
		/// </summary>
		private static int requestCounter = 0;
		private static object counterLock = new object();

		/// <summary>
		/// Returns the current value and then advances the counter. After "32767" the counter goes
		/// back to 0 and is then increased, so the next id is "1", and "0" is returned only once.
		/// </summary>
		private static string NextRequestId()
		{
			string result;
			lock (counterLock)
			{
				int id = requestCounter;
				if (requestCounter >= 32767)
				{
					requestCounter = 0;
				}
				requestCounter++;
				result = "" + id;
			}
			return result;
		}

		private static bool IsCompressed(string encoding)
		{
			bool compressed;
			if (StringUtil.Qn(encoding, "gzip") || StringUtil.Qn(encoding, "compress") || StringUtil.Qn(encoding, "deflate"))
			{
				compressed = true;
			}
			else
			{
				compressed = false;
			}
			return compressed;
		}

		/// <summary>
		/// Records the status and resets the 401 counter, even while events are suppressed.
		/// </summary>
		internal void OnStatus(int code, string text)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.TN(code, text);
				}
				if (secondaryListener != null)
				{
					secondaryListener.TN(code, text);
				}
			}
			statusCode = code;
			statusText = text;
			authAttempts = 0;
		}

		internal void OnLog(string message, int level, string type)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.Tj(message, level, type);
				}
				if (secondaryListener != null)
				{
					secondaryListener.Tj(message, level, type);
				}
			}
		}

		internal void OnError(int code, string text)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.TU(code, text);
				}
				if (secondaryListener != null)
				{
					secondaryListener.TU(code, text);
				}
			}
			// An error also ends a run of 401 challenges.
			authAttempts = 0;
		}

		internal void OnWarning(int code, string text)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.Tz(code, text);
				}
				if (secondaryListener != null)
				{
					secondaryListener.Tz(code, text);
				}
			}
			// The status fields are overwritten only when StringUtil.a() is false.
			if (!StringUtil.a())
			{
				statusCode = code;
				statusText = text;
			}
		}

		/// <summary>
		/// In offline mode, names with the test prefixes are collected into the offline header text
		/// after the prefix is removed. Request-prefixed headers are not stored as response
		/// headers, and Set-Cookie is never stored. Names are lowercased and repeats are joined
		/// with ',', so "Vary: a" then "Vary: b" gives "a,b" under "vary".
		/// </summary>
		internal void OnHeader(string name, string value)
		{
			bool isResponseHeader = true;
			if (offlineSession != null)
			{
				if (name.StartsWith("HttpOfflineTestResponseHeaders:"))
				{
					name = StringUtil2.S(name, "HttpOfflineTestResponseHeaders:".Length);
					offlineResponseHeaders.NV(name).NV(": ").NV(value).NV("\r\n");
				}
				else if (name.StartsWith("HttpOfflineTestRequestHeaders:"))
				{
					isResponseHeader = false;
					name = StringUtil2.S(name, "HttpOfflineTestRequestHeaders:".Length);
					offlineRequestHeaders.NV(name).NV(": ").NV(value).NV("\r\n");
				}
			}
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.yj(name, value);
				}
				if (secondaryListener != null)
				{
					secondaryListener.yj(name, value);
				}
			}
			if (!StringUtil.Qn(name, "Set-Cookie") && isResponseHeader)
			{
				if (responseHeaders.ContainsKey(name.ToLower()))
				{
					value = responseHeaders.M(name.ToLower()) + "," + value;
				}
				responseHeaders.C(name.ToLower(), value);
			}
		}

		/// <summary>
		/// When channel.q() returns 1, the redirect is accepted and the stored headers and cookies
		/// are cleared, so only the final response's values remain. A jh() request discards the
		/// connection afterwards.
		/// </summary>
		internal void OnRedirect(string location, bool[] accept)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.yA(location, accept);
				}
				if (secondaryListener != null)
				{
					secondaryListener.yA(location, accept);
				}
			}
			if (channel.q() == 1)
			{
				accept[0] = true;
				responseHeaders.Clear();
				cookies.Clear();
			}
			this.LogRedirect(location, accept);
			if (request.jh())
			{
				discardConnection = true;
			}
		}

		internal void OnSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.I(name, value, expires, domain, path, secure);
				}
				if (secondaryListener != null)
				{
					secondaryListener.I(name, value, expires, domain, path, secure);
				}
			}
			this.AddCookie(name, value, expires, domain, path, secure);
		}

		/// <summary>
		/// Hides the first 401 for auth scheme 1 and the first two for schemes 4 and 5. This keeps
		/// the challenge steps of a handshake away from listeners. For example, NTLM responses of
		/// 401, 401 and then 200 show only the 200. A third 401, or any other code, turns events
		/// back on. The status fields are always updated.
		/// </summary>
		internal void OnResponseCode(string version, int code, string text)
		{
			if (code == 401)
			{
				authAttempts++;
				if (channel.L() == 1)
				{
					if (authAttempts > 1)
					{
						fireEvents = true;
					}
					else
					{
						fireEvents = false;
					}
				}
				else if (channel.L() == 4 || channel.L() == 5)
				{
					if (authAttempts > 2)
					{
						fireEvents = true;
					}
					else
					{
						fireEvents = false;
					}
				}
				else
				{
					fireEvents = true;
				}
			}
			else
			{
				fireEvents = true;
			}
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.TT(version, code, text);
				}
				if (secondaryListener != null)
				{
					secondaryListener.TT(version, code, text);
				}
			}
			this.httpVersion = version;
			statusCode = code;
			statusText = text;
		}

		internal void OnRequestProgress(int direction)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.ll(direction);
				}
				if (secondaryListener != null)
				{
					secondaryListener.ll(direction);
				}
			}
			// Each progress event also runs the header logging for its direction.
			LogHeaders(direction);
		}

		internal void OnTransferProgress(int direction)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.lG(direction);
				}
				if (secondaryListener != null)
				{
					secondaryListener.lG(direction);
				}
			}
			// Each end-of-transfer event runs the flush and error-message step for its direction.
			FinishTransfer(direction);
		}

		/// <summary>
		/// The primary listener always gets the whole chunk. For responses, the secondary listener
		/// gets the count from channel.jL(), or bytesTransferred when that is 0 and an offline
		/// source is set. HandleData uses the same count.
		/// </summary>
		internal void OnBytesReceived(int direction, long bytesTransferred, int percentDone, byte[] data)
		{
			int count = data.Length;
			if (fireEvents && data.Length > 0)
			{
				if (primaryListener != null)
				{
					primaryListener.AV(direction, bytesTransferred, percentDone, data);
				}
				if (secondaryListener != null)
				{
					if (direction == 1)
					{
						count = channel.jL();
						if (count == 0 && !StringUtil.yv(request.cs()))
						{
							count = (int) bytesTransferred;
						}
					}
					secondaryListener.AV(direction, data, 0, count);
				}
			}
			HandleData(direction, data, 0, count);
		}

		internal void OnStatusUpdate(string message)
		{
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.lI(message);
				}
				if (secondaryListener != null)
				{
					secondaryListener.lI(message);
				}
			}
		}

		/// <summary>
		/// A certificate not yet accepted is checked with SslCertificateChecker, and an exception
		/// there leaves it rejected. An accepted one is only logged. Listeners are called
		/// afterwards and can still change accept[0].
		/// </summary>
		internal void OnServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			if (!accept[0])
			{
				try
				{
					accept[0] = SslCertificateChecker.ValidateCertificateChain(request.R(), request.jc(), request.ax(), certificate, accept[0]);
				}
				catch (System.Exception)
				{
				}
			}
			else
			{
				SslCertificateChecker.LogCertificateResult(request.R(), request.ax(), request.jc(), certificate, accept[0]);
			}
			if (fireEvents)
			{
				if (primaryListener != null)
				{
					primaryListener.c(certificate, subject, issuer, status, accept);
				}
				if (secondaryListener != null)
				{
					secondaryListener.c(certificate, subject, issuer, status, accept);
				}
			}
			serverCertificate = certificate;
			serverCertIssuer = issuer;
			serverCertSubject = subject;
		}

		/// <summary>
		/// Only events whose type matches "Kerberos" are logged, at the level from
		/// ToKerberosLogLevel and with the query prefix when one exists.
		/// </summary>
		internal void OnKerberosLog(int level, string message, string type)
		{
			if (!StringUtil.yv(request.ax()))
			{
				if (type != null && StringUtil2.k(type, "Kerberos"))
				{
					if (!StringUtil.yv(queryId))
					{
						LogSink.Find(request.ax()).WriteTaggedFormatted(ToKerberosLogLevel(level), "[{0}|Q-Id]\t[{2}|{3}]{1}", new string[] {
							queryId,
							message,
							"HTTP",
							"KERB"
						}, "HTTP", "KERB");
					}
					else
					{
						LogSink.Find(request.ax()).WriteTagged(ToKerberosLogLevel(level), message, "HTTP", "KERB");
					}
				}
			}
		}

		/// <summary>
		/// Shared by all handlers and written as ASCII at the start of every multipart body and
		/// after each part.
		/// </summary>
		private static byte[] BoundaryBytes = Encoding.ASCII.GetBytes("--####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####");
		/// <summary>
		/// Built lazily by the first handler that enables logging.
		/// </summary>
		private static byte[] RedactedNotice = null;

		/// <summary>
		/// Holds one direction's logged body for a single exchange. Length counts the valid bytes
		/// in the 8192-byte Buffer. Mode 0 writes the bytes as text and Mode 1 as a hex dump. Every
		/// flush is prefixed with the LogPrefix bytes, converted through StringUtil.vr.
		/// </summary>
		internal sealed class LogBuffer
		{
			public void FlushToLog(int level, string logId)
			{
				TextBuilder text = new TextBuilder();
				text.NV(StringUtil.vr(LogPrefix));
				if (this.Mode == 1)
				{
					text.NV(this.ToHex(Buffer, 0, this.Length));
				}
				else
				{
					text.NV(StringUtil.FT(Buffer, 0, this.Length));
				}
				LogSink.Find(logId).WriteTagged(level, text.ToString(), "HTTP", "Messag");
			}

			public void FlushChunkToLog(int level, string logId, byte[] data, int offset, int count)
			{
				TextBuilder text = new TextBuilder();
				text.NV(StringUtil.vr(LogPrefix));
				if (this.Mode == 1)
				{
					text.NV(this.ToHex(data, offset, count));
				}
				else
				{
					text.NV(StringUtil.FT(data, offset, count));
				}
				LogSink.Find(logId).WriteTagged(level, text.ToString(), "HTTP", "Messag");
			}

			public void AppendLog(int level, string logId, byte[] data, int offset, int count)
			{
				TextBuilder text = new TextBuilder();
				text.NV(StringUtil.vr(LogPrefix));
				text.NV(StringUtil.FT(data, offset, count));
				LogSink.Find(logId).WriteTagged(level, text.ToString(), "HTTP", "Messag");
			}

			/// <summary>
			/// Writes the bytes from index start up to end as two uppercase hex digits and a space
			/// each, starting with CRLF and breaking every 16 bytes. For example, 20 bytes give one
			/// line of 16 and one of 4.
			/// </summary>
			private string ToHex(byte[] data, int start, int end)
			{
				TextBuilder hex = new TextBuilder("\r\n");
				int index = start;
				int column = 0;
				while (index < end)
				{
					if (column >= 16)
					{
						hex.NV("\r\n");
						column = 0;
					}
					hex.NV(data[index].ToString("X02")).NV(" ");
					column++;
					index++;
				}
				string result = hex.ToString();
				return result;
			}

			public int Length = 0;
			public byte[] LogPrefix = null;
			public byte[] Buffer = new byte[8192];
			public int Mode = 0;
		}

		/// <summary>
		/// One form field. A byte array Value is encoded through StringUtil.GO, and any other Value
		/// is treated as a string.
		/// </summary>
		internal sealed class FormPart
		{
			public string Name;
			public object Value;
		}
	}
}
