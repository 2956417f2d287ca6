/*
 * Authentication and HTTP layer shared by the calendar commands. GetAuthToken takes a token from
 * the authtoken input, a process-wide cache, or a ClientLogin post. ExecuteRequest sends the
 * request through HttpRequest, picking the Authorization scheme by token length, and retries once
 * with a newly fetched token when the failure mentions an expired token. The last service name,
 * the API key and the token cache are static, so every instance shares them, and only the cache
 * accesses are locked. lastErrorResponse passes a failed request's body on to HandleError in the
 * subclass.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CalendarEvents {

	internal class GoogleCalendarBase : SecureResponseHandler {

		protected internal bool useSharedToken = false;
		/// <summary>
		/// Reset to "" at the start of each ExecuteRequest. It is filled only when a request fails
		/// and is rethrown rather than retried.
		/// </summary>
		protected internal string lastErrorResponse = null;

		public static string NamespaceXml = "<ns prefix='gcl' name='http://ns.example/ns?GooglecalOps/v1/' />";
		public static string AuthTokenXml = "<input name=authtoken        desc='The authentication token retrieved from a previous authentication. If left empty, email and password are required.' default='' />";
		public static string EmailXml = "<input name=email            desc='The email address used to authenticate with Google. The email is required unless an authtoken is used.' source='google_email' />";
		public static string PasswordXml = "<input name=password         desc='The password used to authenticate with Google. The password is required unless an authtoken is used.' source='google_password' />";
		public static string ClientLoginEmailXml = "<input name=email            desc='The email adress used to authenticate with Google. ClientLogin required parameter.' source='google_email'/>";
		public static string ClientLoginPasswordXml = "<input name=password         desc='The password used to authenticate with Google. ClientLogin required parameter.' source='google_password'/>";
		public static string ShareAuthTokenXml = "<input name=shareauthtoken   desc='Whether or not to use the shared authentication token from a previous request, if one exists that matches the user name and password.' default='true' />";
		public static string ApiKeyXml = "<input name=apikey           desc='The API key identifies your project and provides you with API access, quota, and reports. Obtain your project&apos;s API key from the APIs Console http://code.google.com/apis/console .'/>";
		public static string CommonOptionsXml = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";

		/// <summary>
		/// These are internal verb names, not HTTP verbs. ExecuteRequest upper-cases the method it
		/// receives and maps each name to an HttpRequest call.
		/// </summary>
		public static string MethodInsert = "INSERT";
		public static string MethodUpdate = "UPDATE";
		public static string MethodDelete = "DELETE";
		public static string MethodPatch = "PATCH";
		public static string MethodGet = "GET";

		private static string sourceName = "calendar-client";
		/// <summary>
		/// Static and overwritten by every GetAuthToken call. The expired-token retry reads it to
		/// decide which service to refresh.
		/// </summary>
		private static string serviceName = "";
		/// <summary>
		/// Static, so an apikey supplied by any command is kept for every later request from any
		/// instance.
		/// </summary>
		private static string apiKey = "YOUR_API_KEY";
		private static string gdataVersion = "3.0";
		/// <summary>
		/// Process-wide token cache, keyed by service, normalised email and a password hash. All
		/// reads and writes go through tokenLock.
		/// </summary>
		private static ConnectionStringReader tokenCache = new ConnectionStringReader();
		private static object tokenLock = new object();

		protected internal string GetAuthToken(ContactWriter context, string service) {
			return GetAuthToken(context, service, false);
		}

		/// <summary>
		/// Precedence is an explicit authtoken first, then a cached token if shareauthtoken is true
		/// and forceNew is false, then a fresh ClientLogin post. The result is cached under service,
		/// email and a hash of the password.
		/// </summary>
		protected internal string GetAuthToken(ContactWriter context, string service, bool forceNew) {
			// The service is recorded before the early return for an explicit authtoken, so the
			// retry path in ExecuteRequest always has a service name to refresh.
			serviceName = service;
			StoreApiKey(context);
			// An explicit token wins over email and password. It is returned without being cached.
			string authToken = context.getValue("authtoken");
			if (!StringUtil2.isNullOrWhitespace(authToken))
				return authToken;

			string email = context.getValue("email");
			if (!StringUtil2.isNullOrWhitespace(email) && email.IndexOf("@") == -1)
				email += "@gmail.com";
			string password = context.getValue("password");
			if (StringUtil2.isNullOrWhitespace(email) || StringUtil2.isNullOrWhitespace(password))
				throw ErrorFactory.New("CoreException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);

			string shareAuthToken = context.getValue("shareauthtoken");
			// The cache is consulted only when forceNew is false and shareauthtoken parses as
			// true. A missing value counts as false.
			if (!forceNew && StringUtil2.toBoolean(shareAuthToken, false)) {
				string cached = GetCachedToken(context, service);
				if (!StringUtil2.isNullOrWhitespace(cached))
					return cached;
			}

			string token = "";
			HttpRequest http = new HttpRequest(context.getConnection());
			http.setContentType("application/x-www-form-urlencoded");
			http.setKeepAlive(true);
			try {
				// Email and password are escaped with Uri.EscapeDataString. The service and source
				// values are inserted as they are.
				http.setPostData("accountType=HOSTED_OR_GOOGLE&service=" + service + "&Email=" + Uri.EscapeDataString(email) + "&Passwd=" + Uri.EscapeDataString(password) + "&source=" + sourceName);
				http.post("https://www.google.com/accounts/ClientLogin");
				// The token is everything after the first "Auth=" in the response, trimmed. A
				// response of "SID=a\nAuth=xyz\n" yields "xyz".
				token = http.getResponseText().Substring(http.getResponseText().IndexOf("Auth=") + 5).Trim();
			}
			catch (ServiceException e) {
				// A 403 in the status line produces the re-enter-credentials error. Any other
				// failure carries the service's message.
				if (http.getStatusLine().IndexOf("403") > -1)
					throw ErrorFactory.New("CoreException", "Authentication failed. Reenter your credentials.", new object[0]);
				throw ErrorFactory.New("Google Calendar Exception", "Authentication failed: {0}", new object[] { e.getMessage() });
			}
			finally {
				if (!http.isKeepAlive())
					http.disconnect();
			}
			// A freshly fetched token is cached even when shareauthtoken is false, so a later call
			// with sharing enabled can reuse it.
			CacheToken(context, service, token);
			return token;
		}

		protected internal void StoreApiKey(ContactWriter context) {
			string key = context.getValue("apikey");
			if (!StringUtil2.isNullOrWhitespace(key))
				apiKey = key;
		}

		protected internal void SetUseSharedToken(bool value) {
			useSharedToken = value;
		}

		protected internal string SendRequest(string method, string data, string authToken, string url) {
			// No content type is passed here, so INSERT, UPDATE and PATCH calls made through this
			// method send application/atom+xml.
			return ExecuteRequest(method, data, authToken, url, null, null, null, gdataVersion);
		}

		protected internal string SendJsonRequest(string method, string data, string authToken, string url, string contentType) {
			return ExecuteRequest(method, data, authToken, url, null, null, contentType, gdataVersion);
		}

		protected internal string ExecuteRequest(string method, string data, string authToken, string url, ConnectionStringReader headers, string etag, string contentType, string version) {
			this.lastErrorResponse = "";
			string response = "";
			string authorization = null;
			// authscheme is set to none on a new item built from the connection settings. The
			// request's credentials come only from the Authorization value set in the loop below.
			AttributeItemBase attributes = this.Context.createItem();
			attributes.CopyFrom(this.Context.getConnection());
			attributes.SetAttr("authscheme", "none");
			HttpRequest http = new HttpRequest(attributes);
			http.setKeepAlive(false);

			if (!StringUtil2.isNullOrWhitespace(authToken)) {
				// Tokens shorter than 100 characters are sent as "Bearer". Longer ones use
				// "GoogleLogin auth=", and only that form appends the API key. ".../acl" becomes
				// ".../acl?key=K", while a URL that already has a query gets "&key=K".
				if (authToken.Length < 100) {
					authorization = "Bearer " + authToken;
				} else {
					authorization = "GoogleLogin auth=" + authToken;
					if (useSharedToken && !StringUtil2.isNullOrWhitespace(apiKey) && url.IndexOf("key=") == -1)
						url = url + (url.IndexOf("?") > 0 ? "&key=" : "?key=") + apiKey;
				}
			}

			// Headers are added once, before the loop, so a retry reuses them.
			http.addHeader("GData-Version", version);
			http.addHeader("Accept", "text/*, image/gif, image/jpeg, *; q=.2, */*; q=.2");
			if (headers != null) {
				KeyEnumerator keys = headers.keys();
				while (keys.hasMoreElements()) {
					string name = (string)keys.nextElement();
					http.addHeader(name, (string)headers.get(name));
				}
			}

			bool retry = false;
			do {
				try {
					// Upper-casing lets a caller pass "patch" or "Get" and still match the
					// constants.
					method = method.ToUpper();
					if (authorization != null)
						http.setAuthorization(authorization);
					if (method.Equals(MethodInsert)) {
						http.setContentType(StringUtil2.isNullOrWhitespace(contentType) ? "application/atom+xml" : contentType);
						if (!StringUtil2.isNullOrWhitespace(etag))
							http.setEtag(etag);
						http.setPostData(data);
						http.setKeepAlive(true);
						http.post(url);
					} else if (method.Equals(MethodUpdate)) {
						http.setContentType(StringUtil2.isNullOrWhitespace(contentType) ? "application/atom+xml" : contentType);
						http.setPostData(data);
						// UPDATE is sent with put and also carries an X-HTTP-Method-Override: PUT
						// header. Keep-alive is switched off again when running embedded.
						http.addHeader("X-HTTP-Method-Override", "PUT");
						http.setKeepAlive(true);
						if (StringUtil2.isEmbedded())
							http.setKeepAlive(false);
						http.put(url);
					} else if (method.Equals(MethodDelete)) {
						http.addHeader("X-HTTP-Method-Override", "DELETE");
						http.setKeepAlive(true);
						http.delete(url);
					} else if (method.Equals(MethodGet)) {
						http.setKeepAlive(true);
						http.get(url);
					} else if (method.Equals(MethodPatch)) {
						http.setContentType(StringUtil2.isNullOrWhitespace(contentType) ? "application/atom+xml" : contentType);
						http.setPostData(data);
						http.setKeepAlive(true);
						http.patch(url);
					}
					retry = false;
				}
				catch (ServiceException e) {
					string message = e.getMessage();
					// At most one retry happens. It requires that no retry has run yet, that the
					// message contains "token expired" in any case, and that shareauthtoken is
					// true. The cached token is dropped and a new one fetched with forceNew true.
					// The new token always gets the GoogleLogin prefix, whatever its length.
					if (!retry && message != null && message.ToLower().IndexOf("token expired") >= 0 && StringUtil2.toBoolean(this.Context.getValue("shareauthtoken"), false)) {
						retry = true;
						RemoveCachedToken(this.Context, serviceName);
						authorization = "GoogleLogin auth=" + this.GetAuthToken(this.Context, serviceName, retry);
					} else {
						// The failed body is saved before the rethrow so that HandleError can
						// parse it.
						this.lastErrorResponse = http.getResponseText();
						retry = false;
						throw;
					}
				}
				finally {
					// The connection stays open while a retry is pending. Otherwise it is closed
					// unless keep-alive is still set.
					if (!retry && !http.isKeepAlive())
						http.disconnect();
				}
			} while (retry);

			response = http.getResponseText();
			return response;
		}

		public string FormatTimestamp(string value) {
			return FormatDateTime(value, "", false);
		}

		public string FormatDateTime(string value, string inputFormat, bool adjust) {
			// The output has seconds and a colon-separated offset, such as a value ending in
			// +02:00.
			string outputFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
			return StringUtil2.formatDate(value, inputFormat, outputFormat, adjust);
		}

		/// <summary>
		/// Returns null on a cache miss, which GetAuthToken treats as blank and falls through to a
		/// fresh login.
		/// </summary>
		private string GetCachedToken(ContactWriter context, string service) {
			string key = GetCacheKey(context, service);
			lock (tokenLock) {
				if (tokenCache.ContainsKey(key))
					return (string)tokenCache.get(key);
				return null;
			}
		}

		private void CacheToken(ContactWriter context, string service, string token) {
			string key = GetCacheKey(context, service);
			lock (tokenLock) {
				tokenCache.put(key, token);
			}
		}

		private void RemoveCachedToken(ContactWriter context, string service) {
			string key = GetCacheKey(context, service);
			lock (tokenLock) {
				tokenCache.remove(key);
			}
		}

		private string GetCacheKey(ContactWriter context, string service) {
			string email = context.getValue("email");
			if (!StringUtil2.isNullOrWhitespace(email) && email.IndexOf("@") == -1)
				email += "@gmail.com";
			XmlBuilder key = new XmlBuilder();
			key.append(service);
			key.append(email);
			string password = context.getValue("password");
			using (SHA256 sha = SHA256.Create())
				key.append(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? ""))));
			return key.ToString();
		}
	}
}
