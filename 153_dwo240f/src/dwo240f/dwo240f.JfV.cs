/*
 * Fills an OAuth item's attributes from the "_connection" item that the language service returns,
 * merges OAuth parameters into a connection, and writes named outputs. t copies each OAuth setting
 * from the connection item to the item only where LA.Gh holds for the item's value and not for the
 * connection's value, so values already on the item win. l combines the item's "OAuthParam:*"
 * entries with the parameters that connection.XM returns, adds the scope, and passes the result to
 * connection.Jw. U picks the output name from the flag that i reads.
 */
using System;
using MelmeTro;

namespace dwo240f {
	/// <summary>
	/// Stateless: every member is static and works only on its arguments.
	/// </summary>
	internal class JfV {

        /// <summary>
        /// Reads PushExtraOAuthParams through LA.LS with true as the second argument, while i
        /// passes false.
        /// </summary>
        public static bool v(RSBContext context) {
			return LA.LS(context.GetInput("PushExtraOAuthParams"), true);
		}

        /// <summary>
        /// U uses this result to decide whether an output name goes through LA.GT or gets the
        /// OAuthParam: prefix.
        /// </summary>
        public static bool i(RSBContext context) {
			return LA.LS(context.GetInput("ExtraOAuthParamAlphanumericNames"), false);
		}

        /// <summary>
        /// Does nothing when the language service has no _connection item; otherwise the connection
        /// item only fills attributes the item lacks, with special handling for OAuthVersion,
        /// IncludeCallbackURL and the grant type.
        /// </summary>
        public static void t(RSBContext context, RSBItem item) {
			RSBLanguageService ls = (RSBLanguageService)context.GetService("language.service");

			RSBItem ci = ls.GetItem("_connection");
			if (ci != null) {
				item.SetAttr("connectionobject", ci.GetAttr("connectionobject"));

				// OAuthVersion is the only setting with a fallback: if LA.Gh holds for both the
				// item value and the connection value, the item gets 1.0.
				if (LA.Gh(item.GetAttr("OAuthVersion")) && !LA.Gh(ci.GetAttr("OAuthVersion"))) {
					item.SetAttr("OAuthVersion", ci.GetAttr("OAuthVersion"));
				}else if (LA.Gh(item.GetAttr("OAuthVersion"))) {
					item.SetAttr("OAuthVersion", "1.0");
				}

				if (LA.Gh(item.GetAttr("OAuthAccessToken")) && !LA.Gh(ci.GetAttr("OAuthAccessToken"))) {
					item.SetAttr("OAuthAccessToken", ci.GetAttr("OAuthAccessToken"));
				}

				if (LA.Gh(item.GetAttr("OAuthRefreshToken")) && !LA.Gh(ci.GetAttr("OAuthRefreshToken"))) {
					item.SetAttr("OAuthRefreshToken", ci.GetAttr("OAuthRefreshToken"));
				}

				if (LA.Gh(item.GetAttr("OAuthAccessTokenSecret")) && !LA.Gh(ci.GetAttr("OAuthAccessTokenSecret"))) {
					item.SetAttr("OAuthAccessTokenSecret", ci.GetAttr("OAuthAccessTokenSecret"));
				}

				if (LA.Gh(item.GetAttr("OAuthClientId")) && !LA.Gh(ci.GetAttr("OAuthClientId"))) {
					item.SetAttr("OAuthClientId", ci.GetAttr("OAuthClientId"));
				}

				if (LA.Gh(item.GetAttr("OAuthClientSecret")) && !LA.Gh(ci.GetAttr("OAuthClientSecret"))) {
					item.SetAttr("OAuthClientSecret", ci.GetAttr("OAuthClientSecret"));
				}

				if (LA.Gh(item.GetAttr("CallbackUrl")) && !LA.Gh(ci.GetAttr("CallbackUrl"))) {
					item.SetAttr("CallbackUrl", ci.GetAttr("CallbackUrl"));
				}

				// The connection item stores this value as OAuthIncludeCallbackURL, but the item
				// attribute is IncludeCallbackURL.
				if (LA.Gh(item.GetAttr("IncludeCallbackURL")) && !LA.Gh(ci.GetAttr("OAuthIncludeCallbackURL"))) {
					item.SetAttr("IncludeCallbackURL", ci.GetAttr("OAuthIncludeCallbackURL"));
				}

				if (LA.Gh(item.GetAttr("OAuthAuthorizationUrl")) && !LA.Gh(ci.GetAttr("OAuthAuthorizationUrl"))) {
					item.SetAttr("OAuthAuthorizationUrl", ci.GetAttr("OAuthAuthorizationUrl"));
				}

				if (LA.Gh(item.GetAttr("OAuthAccessTokenUrl")) && !LA.Gh(ci.GetAttr("OAuthAccessTokenUrl"))) {
					item.SetAttr("OAuthAccessTokenUrl", ci.GetAttr("OAuthAccessTokenUrl"));
				}

				if (LA.Gh(item.GetAttr("OAuthRefreshTokenUrl")) && !LA.Gh(ci.GetAttr("OAuthRefreshTokenUrl"))) {
					item.SetAttr("OAuthRefreshTokenUrl", ci.GetAttr("OAuthRefreshTokenUrl"));
				}

				if (LA.Gh(item.GetAttr("OAuthRequestTokenUrl")) && !LA.Gh(ci.GetAttr("OAuthRequestTokenUrl"))) {
					item.SetAttr("OAuthRequestTokenUrl", ci.GetAttr("OAuthRequestTokenUrl"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTAudience")) && !LA.Gh(ci.GetAttr("OAuthJWTAudience"))) {
					item.SetAttr("OAuthJWTAudience", ci.GetAttr("OAuthJWTAudience"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTIssuer")) && !LA.Gh(ci.GetAttr("OAuthJWTIssuer"))) {
					item.SetAttr("OAuthJWTIssuer", ci.GetAttr("OAuthJWTIssuer"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTSubject")) && !LA.Gh(ci.GetAttr("OAuthJWTSubject"))) {
					item.SetAttr("OAuthJWTSubject", ci.GetAttr("OAuthJWTSubject"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTValidityTime")) && !LA.Gh(ci.GetAttr("OAuthJWTValidityTime"))) {
					item.SetAttr("OAuthJWTValidityTime", ci.GetAttr("OAuthJWTValidityTime"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTCert")) && !LA.Gh(ci.GetAttr("OAuthJWTCert"))) {
					item.SetAttr("OAuthJWTCert", ci.GetAttr("OAuthJWTCert"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTCertType")) && !LA.Gh(ci.GetAttr("OAuthJWTCertType"))) {
					item.SetAttr("OAuthJWTCertType", ci.GetAttr("OAuthJWTCertType"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTCertPassword")) && !LA.Gh(ci.GetAttr("OAuthJWTCertPassword"))) {
					item.SetAttr("OAuthJWTCertPassword", ci.GetAttr("OAuthJWTCertPassword"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTCertSubject")) && !LA.Gh(ci.GetAttr("OAuthJWTCertSubject"))) {
					item.SetAttr("OAuthJWTCertSubject", ci.GetAttr("OAuthJWTCertSubject"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTEncryption")) && !LA.Gh(ci.GetAttr("OAuthJWTEncryption"))) {
					item.SetAttr("OAuthJWTEncryption", ci.GetAttr("OAuthJWTEncryption"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTHeaders")) && !LA.Gh(ci.GetAttr("OAuthJWTHeaders"))) {
					item.SetAttr("OAuthJWTHeaders", ci.GetAttr("OAuthJWTHeaders"));
				}

				if (LA.Gh(item.GetAttr("OAuthJWTEncryptionKey")) && !LA.Gh(ci.GetAttr("OAuthJWTEncryptionKey"))) {
					item.SetAttr("OAuthJWTEncryptionKey", ci.GetAttr("OAuthJWTEncryptionKey"));
				}

				if (LA.Gh(item.GetAttr("Scope")) && !LA.Gh(ci.GetAttr("Scope"))) {
					item.SetAttr("Scope", ci.GetAttr("Scope"));
				}

				if (LA.Gh(item.GetAttr("PKCEVerifier")) && !LA.Gh(ci.GetAttr("PKCEVerifier"))) {
					item.SetAttr("PKCEVerifier", ci.GetAttr("PKCEVerifier"));
				}

				// Each entry from LA.NS on a comma must contain '=' that is not its last
				// character, or the method throws; the key spans 0 to the first '=' and the value
				// runs from after it to the end, so for "a=1" '=' is at 1, the key range is 0..1
				// and the value range is 2..3.
				if (!LA.Gh(ci.GetAttr("OAuthParams"))) {
					string[] p = LA.NS(ci.GetAttr("OAuthParams"), ",");
					for (int i = 0; i < p.Length; i++) {
						if (p[i].IndexOf("=") == -1 || p[i].IndexOf("=") == p[i].Length - 1) {
							throw new RSBException("OAuthConnection", "Invalid OAuth parameter. Use the syntax paramname=value.");
						}
						string kvPair = p[i];
						string key = JqD.Q(kvPair, 0, p[i].IndexOf("="));
						string val = JqD.Q(kvPair, p[i].IndexOf("=") + 1, p[i].Length);

						// An OAuthParam attribute already set on the item is not overwritten by
						// the connection's list.
						if (LA.Gh(item.GetAttr("OAuthParam:" + key))) {
							item.SetAttr("OAuthParam:" + key, val);
						}
					}
				}

				String gt = item.GetAttr("GrantType");

				String authScheme = ci.GetAttr("AuthScheme");
				// When LA.Nj matches the scheme against AzureADPKCE or OAuthPKCE, UsePKCE is set
				// regardless of the grant type.
				if (LA.Nj(new String[] { "AzureADPKCE", "OAuthPKCE" }, authScheme)) {
					item.SetAttr("UsePKCE", "true");
				}

				// This block runs only when LA.Gh holds for the item's grant type; OAuthClient and
				// OAuthPassword schemes force CLIENT or PASSWORD before OAuthGrantType is
				// consulted, and that value is upper-cased.
				if (LA.Gh(gt)) {
					if (LA.NL(authScheme, "OAuthClient")) {
						item.SetAttr("GrantType", "CLIENT");
					}
					else if (LA.NL(authScheme, "OAuthPassword")) {
						item.SetAttr("GrantType", "PASSWORD");
					}
					else if (!LA.Gh(ci.GetAttr("OAuthGrantType"))) {
						gt = ci.GetAttr("OAuthGrantType");
						item.SetAttr("GrantType", gt.ToUpper());
					}
				}

				// The grant type is read again because the block above may have changed it; User
				// and Password are copied only when JqD.t holds for it and PASSWORD.
				gt = item.GetAttr("GrantType");
				if (!LA.Gh(gt) && JqD.t(gt, "PASSWORD")) {
					if (LA.Gh(item.GetAttr("user")) && !LA.Gh(ci.GetAttr("User"))) {
						item.SetAttr("user", ci.GetAttr("User"));
					}
					if (LA.Gh(item.GetAttr("password")) && !LA.Gh(ci.GetAttr("Password"))) {
						item.SetAttr("password", ci.GetAttr("Password"));
					}
				}

				if (LA.Gh(item.GetAttr("otheroptions")) && !LA.Gh(ci.GetAttr("OAuthOptions"))) {
					item.SetAttr("otheroptions", ci.GetAttr("OAuthOptions"));
				}

				// LA.TE runs after all the copies above, so it receives the filled-in item.
				LA.TE(item, ci);
			}
		}

        /// <summary>
        /// Item entries gathered from OAuthParam:* come first, so for a key present there the
        /// connection's value is skipped.
        /// </summary>
        public static void l(JfC connection, RSBItem item) {
			JAC parameters = connection.XM();

			JAC op = LA.TN(item, "OAuthParam:*");
			JAN params1 = parameters.H();
			while (params1.Tq()) {
				// op is created only when needed; with no connection parameters and no scope, op
				// stays null and null reaches Jw.
				if (op == null) {
					op = new JAC();
				}

				object key = params1.TA();

				if (op.ContainsKey(key))
					continue;

				op.j(key, parameters.S(key));
			}

			string scope = item.GetAttr("scope");
			// The item's scope is added only if op has no "scope" key yet, so a scope already
			// gathered from the item or the connection is kept.
			if (!LA.Gh(scope) && ( op == null || !op.ContainsKey("scope"))) {
				if (op == null) {
					op = new JAC();
				}
				op.j("scope", scope);
			}

			connection.Jw(op);
		}

        /// <summary>
        /// When i returns true the name passes through LA.GT; otherwise it gets a prefix, so "code"
        /// becomes "OAuthParam:code".
        /// </summary>
        public static void U(RSBContext context, string name, string val) {
			if (i(context)) {
				name = LA.GT(name);
			}
			else {
				name = "OAuthParam:" + name;
			}
			context.SetOutput(name, val);
		}

	}
}
