/*
 * Prepares and performs Jira authentication for a connection. The constructor first picks the auth
 * scheme from the connection's values, then copies the required url into settings, then decides
 * whether the instance is cloud-hosted. That order matters because cloud detection reads both the
 * scheme and the url. O then copies optional properties and fills settings for the chosen scheme.
 * h performs the login steps: SSO through pRu, and LDAP through a form post whose cookies are
 * cached on the connection. Values move from the connection (read with eM) to settings (written
 * with Tp) mostly through CopyProperty, which also enforces required properties and allowed
 * values.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal partial class pRR {
		private bK connection;

		private Jns context;

		private JlX settings;

		private UQ authScheme;

		private bool isCloudInstance;

		public pRR(Jns context, bK connection, JlX settings) {
			this.connection = connection;
			this.context = context;
			this.settings = settings;
			// DetectCloudFromApi checks authScheme, and both cloud checks read the url setting
			// copied next. The url's trailing slash is removed so that paths appended later don't
			// get a double slash.
			authScheme = DetectAuthScheme();
			CopyProperty("url", true, true);
			DetectCloudInstance();
		}

		/// <summary>
		/// Only a value ending in "/" is changed; any other value is returned as it is.
		/// </summary>
		private static string TrimTrailingSlash(string value) {
			string result;
			if (value.EndsWith("/")) {
				result = JyD.P(value, 0, value.Length - 1);
			} else {
				result = value;
			}
			return result;
		}

		/// <summary>
		/// A null allowedValues skips the check. Otherwise the value passes if hh.UQ holds for it
		/// and any entry of hh.rW(allowedValues, ","); for example, OAuthVersion supplies
		/// "1.0,2.0". A failure throws code 500 naming both the value and the property.
		/// </summary>
		private static void ValidateValue(string property, string value, string allowedValues) {
			if (allowedValues != null) {
				bool valid = false;
				string[] options = hh.rW(allowedValues, ",");
				for (int index = 0; index < options.Length; index++) {
					valid = valid || hh.UQ(options[index], value);
				}
				if (!valid) {
					string code = "500";
					string message = "The specified value: [{0}] is not valid for property: [{1}].";
					string[] args = new string[2];
					args[0] = value;
					args[1] = property;
					throw ptn.g(code, message, args);
				}
			}
		}

		/// <summary>
		/// Only SSO and LDAP have a login step here; other schemes return without doing anything,
		/// and LDAP is refused with 401 on cloud instances.
		/// </summary>
		public void h() {
			if (authScheme == UQ.SSO) {
				LoginSso();
			} else if (authScheme == UQ.LDAP) {
				if (isCloudInstance) {
					throw pRv.V("401", "AuthScheme=LDAP is only supported for On-Premise instances.");
				}
				LoginLdap();
			}
		}

		/// <summary>
		/// Relies on the constructor having run: the scheme and cloud flag chosen there decide
		/// which settings are written.
		/// </summary>
		public void O() {
			CopyProperty("OAuthVersion", false, false, "1.0,2.0");
			CopyProperty("UseClientSidePaging", false, false);
			CopyProperty("UseSimpleNames", false, false);
			CopyProperty("UseDisplayNames", false, false);
			CopyProperty("_userconnection", false, false);
			CopyProperty("IncludeCustomFields", false, false);
			// url is already in settings, stripped of a trailing slash by the constructor.
			string url = settings.AB("url");
			if (authScheme == UQ.BASIC) {
				ConfigureBasic();
			} else if (authScheme == UQ.OAUTH1) {
				ConfigureOAuth1(url);
			} else if (authScheme == UQ.OAUTH) {
				ConfigureOAuth2();
			} else if (authScheme == UQ.SSO) {
				ConfigureSso();
			} else if (authScheme == UQ.LDAP) {
				ConfigureLdap();
			} else {
				throw pRv.V("500", "Missing credentials for authentication. Please specify User and ApiToken for basic authentication or OAuthClientId and Certificate Location for OAuth1 authentication.");
			}
		}

		/// <summary>
		/// LDAP still sends Basic credentials, so both user and password are required.
		/// </summary>
		private void ConfigureLdap() {
			settings.Tp("authscheme", "Basic");
			CopyProperty("user", true, false);
			CopyProperty("password", true, false);
		}

		private void ConfigureBasic() {
			settings.Tp("authscheme", "Basic");
			CopyProperty("user", true, false);
			// Cloud instances take the ApiToken as the password; on-premise instances need an
			// explicit password property.
			if (isCloudInstance) {
				string apiToken = connection.eM("ApiToken");
				if (!hh.gz(apiToken)) {
					settings.Tp("password", apiToken);
				} else {
					throw ptn.w("500", "To authenticate with Atlassian Basic Auth: User and APIToken properties are required.");
				}
			} else {
				CopyProperty("password", true, false);
			}
		}

		private void ConfigureOAuth2() {
			// An explicit cloudId wins; otherwise a value stored under _persist_cloudId is reused,
			// and with neither, no cloudId is set here.
			if (!hh.gz(connection.eM("cloudId"))) {
				CopyProperty("cloudId", false, false);
			} else {
				string persistedCloudId = connection.eM("_persist_cloudId");
				if (!hh.gz(persistedCloudId)) {
					settings.Tp("cloudId", persistedCloudId);
				}
			}
			ptb.l(connection, settings, (string)null, (string)null);
			// OAuth 2 uses fixed Atlassian endpoints rather than paths on the instance url.
			settings.Tp("authorize_url", "https://auth.atlassian.com/authorize");
			settings.Tp("access_token_url", "https://auth.atlassian.com/oauth/token");
		}

		/// <summary>
		/// OAuth 1 endpoints are built from the instance url; the certificate store and its type
		/// are required, while the subject and password are optional.
		/// </summary>
		private void ConfigureOAuth1(string url) {
			CopyProperty("CertificateStore", true, false);
			CopyProperty("CertificateStoreType", true, false);
			CopyProperty("CertificateSubject", false, false);
			CopyProperty("CertificatePassword", false, false);
			ptb.a(connection, settings, null, null);
			settings.Tp("authorize_url", url + "/plugins/servlet/oauth/authorize");
			settings.Tp("request_token_url", url + "/plugins/servlet/oauth/request-token");
			settings.Tp("access_token_url", url + "/plugins/servlet/oauth/access-token");
		}

		private void ConfigureSso() {
			string provider = connection.eM("");
			// For these provider values, CopyProperty takes the target first, so the connection's
			// authscheme, user and password are copied into SSOProvider, SSOUser and SSOPassword,
			// and usesso is forced to true. Other providers copy the SSO properties under their
			// own names.
			if (hh.UQ(provider, "OKTA") || hh.UQ(provider, "CROWD")) {
				settings.Tp("usesso", "true");
				CopyProperty("SSOProvider", "authscheme", false, false, (string)null);
				CopyProperty("SSOUser", "user", false, false, (string)null);
				CopyProperty("SSOPassword", "password", false, false, (string)null);
			} else {
				CopyProperty("usesso", false, false);
				CopyProperty("SSOProvider", false, false);
				CopyProperty("SSOUser", false, false);
				CopyProperty("SSOPassword", false, false);
			}
			CopyProperty("SSOLoginUrl", false, false);
			CopyProperty("SSOExchangeUrl", false, false);
			CopyProperty("SamlInstant", false, false);
			// Each name and value parsed from SSOProperties is written into settings. Any
			// exception is swallowed, so pairs written before a failure remain.
			try {
				JyJ properties = wz.V(connection.eM("SSOProperties"));
				JKy names = properties.R();
				while (names.Do()) {
					string name = (string)names.DD();
					string value = (string)properties.h(name);
					settings.Tp(name, value);
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Appends JSESSIONID to both sensitive lists before the pRu login; each call appends it
		/// again.
		/// </summary>
		private void LoginSso() {
			string urlParams = settings.AB("sensitiveurlparams");
			settings.Tp("sensitiveurlparams", urlParams + ",JSESSIONID");
			string responseAttributes = settings.AB("sensitiveresponseattributes");
			settings.Tp("sensitiveresponseattributes", responseAttributes + ",JSESSIONID");
			pRu ssoLogin = new pRu(context, connection, settings);
			ssoLogin.h();
		}

		/// <summary>
		/// Cookies are cached on the connection, so the login post runs only when none are cached,
		/// and later instances reuse them.
		/// </summary>
		private void LoginLdap() {
			QJD cache = ((gu)(object)connection).gY();
			JyJ cookies = (JyJ)ptl.S(cache, "Cookies");
			if (cookies == null) {
				string user = settings.AB("user");
				string password = settings.AB("password");
				// user and password are sent both in a Basic header and in the form body,
				// URL-escaped with null treated as empty.
				string authorization = "Basic " + hh.en(user + ":" + password);
				pn request = new pn(settings);
				request.OL(settings.AB("Url") + "/rest/gadget/1.0/login");
				request.Ek(false);
				request.C(authorization);
				request.Em(true);
				request.eO().Add("os_password");
				request.eO().Add("JSESSIONID");
				pe exchange = new pe(request);
				exchange.j("os_username=" + Uri.EscapeDataString(user ?? "") + "&os_password=" + Uri.EscapeDataString(password ?? ""));
				new pw().Y(exchange, "post");
				cookies = exchange.h();
				ptl.R(cache, "Cookies", (object)cookies);
			}
			// Runs whether the cookies were fetched now or taken from the cache.
			settings.Tp("IsLDAP", "true");
			ApplyCookies(cookies);
		}

		/// <summary>
		/// Priority order: SSO when the provider value is OKTA or CROWD or usesso is set; then
		/// Basic or LDAP from user credentials; then OAuth 1 or 2 when oauthclientid is given. With
		/// none of these, the default OAUTH stays.
		/// </summary>
		private UQ DetectAuthScheme() {
			UQ scheme = UQ.OAUTH;
			string provider = connection.eM("");
			if (hh.UQ(provider, "OKTA") || hh.UQ(provider, "CROWD") || hh.UM(connection.eM("usesso"), false)) {
				scheme = UQ.SSO;
			} else if (!(hh.gz(connection.eM("user")) || hh.gz(connection.eM("password")) && hh.gz(connection.eM("ApiToken")))) {
				scheme = hh.UQ(provider, "LDAP") ? UQ.LDAP : UQ.BASIC;
			} else if (!hh.gz(connection.eM("oauthclientid"))) {
				bool useOAuth1 = hh.UQ(connection.eM("OAuthVersion"), "1.0");
				scheme = useOAuth1 ? UQ.OAUTH1 : UQ.OAUTH;
			}
			return scheme;
		}

		/// <summary>
		/// The answer is cached on the connection under IsCloudInstance, so once cached, later
		/// instances skip detection; it is always mirrored into settings as "true" or "false".
		/// </summary>
		private void DetectCloudInstance() {
			QJD cache = ((gu)(object)connection).gY();
			bool? cloud = (bool?)ptl.S(cache, "IsCloudInstance");
			if (!cloud.HasValue) {
				bool useApi = true;
				// The API check runs by default; under __OfflineTest it runs only when
				// DetectCloudInstanceUsingAPI is set.
				if (hh.UM(connection.eM("__OfflineTest"), false)) {
					useApi = hh.UM(connection.eM("DetectCloudInstanceUsingAPI"), false);
				}
				if (useApi) {
					cloud = DetectCloudFromApi();
				}
				// A null API result, including one from a swallowed Fs failure, falls back to the
				// URL test, which never returns null, so cloud has a value below.
				if (!cloud.HasValue) {
					cloud = DetectCloudFromUrl();
				}
				ptl.R(cache, "IsCloudInstance", (object)cloud);
			}
			settings.Tp("IsCloudInstance", cloud.Value ? "true" : "false");
			isCloudInstance = cloud.Value;
		}

		/// <summary>
		/// Lower-cases the url and looks for Atlassian-hosted domain fragments; for example, a url
		/// ending in .atlassian.net counts as cloud.
		/// </summary>
		private bool? DetectCloudFromUrl() {
			string url = settings.AB("url").ToLower();
			return new bool?(url.Contains(".atlassian.net") || url.Contains(".atlassian.com") || url.Contains(".jira.com"));
		}

		/// <summary>
		/// Returns null unless the serverInfo reply parses to exactly one row, and then true only
		/// when its deploymentType matches CLOUD. Fs failures give null, while other exceptions
		/// propagate.
		/// </summary>
		private bool? DetectCloudFromApi() {
			bool? cloud = null;
			try {
				string url = settings.AB("url");
				pn request = new pn(settings);
				request.OL(url + "/rest/api/2/serverInfo");
				// For LDAP the request carries Basic credentials taken from the connection.
				if (authScheme == UQ.LDAP) {
					string user = connection.eM("user");
					string password = connection.eM("password");
					request.C("Basic " + hh.en(user + ":" + password));
				}
				pe exchange = new pe(request);
				pc client = new pc();
				string response = client.R(exchange);
				eh parser = new eh(context);
				parser.h(null, "/json", true);
				parser.O(response);
				QOa<JlX> rows = parser.f();
				if (rows.nM() == 1) {
					cloud = new bool?(hh.UQ(rows.To(0).AB("deploymentType"), "CLOUD"));
				}
			} catch (Fs) {
			}
			return cloud;
		}

		private void CopyProperty(string name, bool required, bool trimSlash) {
			CopyProperty(name, required, trimSlash, (string)null);
		}

		private void CopyProperty(string name, bool required, bool trimSlash, string allowedValues) {
			CopyProperty(name, name, required, trimSlash, allowedValues);
		}

		/// <summary>
		/// If the connection has the source value, a value already in settings under target is
		/// preferred when hh.gz is false for it. The chosen value is optionally stripped of a
		/// trailing slash, checked against allowedValues and stored under target. Without a source
		/// value, required raises a 500 naming source; otherwise nothing changes.
		/// </summary>
		private void CopyProperty(string target, string source, bool required, bool trimSlash, string allowedValues) {
			if (!hh.gz(connection.eM(source))) {
				string value = hh.gz(settings.AB(target)) ? connection.eM(source) : settings.AB(target);
				if (trimSlash) {
					value = TrimTrailingSlash(value);
				}
				ValidateValue(source, value, allowedValues);
				settings.Tp(target, value);
			} else if (required) {
				string code = "500";
				string message = "{0} connection property is required.";
				string[] args = new string[1];
				args[0] = source;
				throw ptn.g(code, message, args);
			}
		}

		/// <summary>
		/// Unlike pRu, which passes only JSESSIONID, this passes every cookie's name and value to
		/// settings.TT as cookiename and cookievalue.
		/// </summary>
		private void ApplyCookies(JyJ cookies) {
			JKy names = cookies.R();
			while (names.Do()) {
				string name = names.DD().ToString();
				string value = (string)cookies.h(name);
				settings.TT("cookiename", name);
				settings.TT("cookievalue", value);
			}
		}
	}
}
