using Archiving;
using System;
using System.Linq;
namespace Archiving {
	class SsoPropertyReader {
		private readonly ISettingsStore settings;
		public SsoPropertyReader(DbConnection2 connection) : this(new SettingsAdapter(connection)) {
		}
        private readonly SortedMapBase<string, string> properties = new SortedMapBase<string, string>(System.StringComparer.CurrentCultureIgnoreCase);
		public SsoPropertyReader(ISettingsStore settingsStore) {
			try {
				settings = settingsStore;
				string ssoProperties = settingsStore.ResolveKey("SSOProperties");
				bool h = StringUtil.IsBlank(ssoProperties);
				if (!h) {
					ConnectionStringParser parser = new ConnectionStringParser(ssoProperties);
					PageTokens token;
					while ((token = parser.ParseNext()) != null) {
						h = token.PreviousToken == null || properties.ContainsKey(token.PreviousToken);
						if (!h) {
							string value = token.NextToken == null ? "" : token.NextToken;
	                        value = StringUtil.RegexReplace(value, "\\s+", "");
							properties.RS(token.PreviousToken, value);
						}
					}
				}
			}
			catch (Exception e) {
				throw ExceptionFactory.WrapException(e);
			}
		}
        /// <summary>
        /// Grabs the first non-empty string value from a list of known and acceptable connection string keys.
        /// </summary>
        public string GetFirstValue(string[] keys) {
			return GetFirstValueOrDefault(keys, null, false);
		}
        /// <summary>
        /// Grabs the first non-empty string value from a list of known and acceptable connection string keys.
        /// </summary>
        public string GetFirstValueOrDefault(string[] keys, string defaultValue, bool checkSystem) {
			foreach (string key in keys) {
				string value = GetOptionalValue(key, checkSystem);
				bool f = StringUtil.IsBlank(value);
				if (!f) {
					return value;
				}
			}
            return defaultValue;
		}
        /// <summary>
        /// Gets the value of the specified property without checking system properties.
        /// </summary>
        public string GetValue(string key) {
			return GetValueWithFallback(key, null, false);
		}
        /// <summary>
        /// Gets the value of the specified property, optionally checking system properties.
        /// </summary>
        public string GetOptionalValue(string key, bool checkSystem) {
			return GetValueWithFallback(key, null, checkSystem);
		}
        /// <summary>
        /// Gets arbitraty value of specified property without checking system properties.
        /// </summary>
        public string GetValueOrDefault(string key, string defaultValue) {
			return GetValueWithFallback(key, defaultValue, false);
		}
        /// <summary>
        /// Gets arbitraty value of specified property, optionally checking system properties.
        /// </summary>
        public string GetValueWithFallback(string key, string defaultValue, bool checkSystem) {
			bool e = !properties.ContainsKey(key) || StringUtil.IsBlank(properties.xk(key));
			if (!e) {
				return properties.xk(key);
			}
			else {
				e = !checkSystem || StringUtil.IsBlank(settings.ResolveKey(key));
				if (!e) {
					return settings.ResolveKey(key);
				}
				else {
					return defaultValue;
				}
			}
		}
        /// <summary>
        /// Gets the specified value for the MFA one-time password.
        /// </summary>
        public string GetMfaPassCode() {
			return GetValueWithFallback("MFAPassCode", "", true);
		}
        /// <summary>
        /// Check if they want to remember their device
        /// </summary>
        public bool ShouldRememberMfaDevice() {
			string value = GetOptionalValue("MFARememberDevice", true);
			return StringUtil.ParseBool(value, true);
		}
        /// <summary>
        /// Gets the name of the Identity Provider
        /// </summary>
        public string GetSsoProviderName() {
			string name = null;
            string[] keys = new string[4];
            keys[0] = "IdpName";
            keys[1] = "IdProvider";
            keys[2] = "SSOProvider";
			keys[3] = @"IdPType";
			bool e;
			foreach (string key in keys) {
				e = !key.Equals("SSOProvider");
				if (!e) {
					bool toSso = StringUtil.ParseBool(settings.ResolveKey("usesso"), false);
					e = toSso;
					if (!e) {
						continue;
					}
				}
                string value = GetOptionalValue(key, true);
                e = StringUtil.IsBlank(value);
                if (!e) {
                    name = value;
                    break;
                }
            }
			e = !StringUtil.IsBlank(name);
			if (!e) {
				name = settings.ResolveKey("");
			}
			return name;
		}
        /// <summary>
        /// Gets the specified value for the IdpUser
        /// </summary>
        public string GetUserName() {
            string result;
            string[] keys = new string[3];
            keys[0] = "IdpSystemUserName";
            keys[1] = "SSOUser";
            keys[2] = "IdpUser";
            result = this.GetFirstValueOrDefault(keys, settings.ResolveKey("user"), true);
            return result;
		}
        /// <summary>
        /// Gets the specified value for the IdpPassword
        /// </summary>
        public string GetPassword() {
            string result;
            string[] keys = new string[3];
            keys[0] = "IdpSystemPassword";
            keys[1] = "SSOPassword";
            keys[2] = "IdPPassword";
            result = this.GetFirstValueOrDefault(keys, settings.ResolveKey("password"), true);
            return result;
		}
        /// <summary>
        /// Gets the specified value for the IdpUrl.
        /// </summary>
        public string GetIdpUrl(AuthScheme idpType) {
			string[] keys;
			if (idpType == AuthScheme.Okta) {
                string[] t = new string[3];
                t[0] = "OktaAppEmbedLink";
                t[1] = "AppEmbedLink";
                t[2] = "IdpUrl";
                keys = t;
			}
			else {
                string[] l = new string[1];
				l[0] = "IdpUrl";
				keys = l;
			}
			string url = this.GetFirstValueOrDefault(keys, settings.ResolveKey("SSOLoginUrl"), true);
			return url;
		}
	}
}
