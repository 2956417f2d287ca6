/*
 * Holds one proxy's host, port, credentials, flags, domain, SSL choice and authentication method,
 * and rebuilds a Basic Authorization value whenever the user name or password changes. Static
 * helpers read the Windows Internet Settings registry values ProxyEnable, ProxyServer and
 * ProxyOverride, and match a host, port or scheme against a semicolon-separated bypass list that
 * may contain "*" wildcards. Clone gives a memberwise copy.
 */
namespace ConnectionProperties {
	using System;
	using System.Globalization;
	
	internal sealed class ProxyConfig : CertificateItemBase {
		/// <summary>
		/// Holds "Basic " plus the encoded user:password when the method is 0, or a caller-supplied
		/// value, which switches the method to 2.
		/// </summary>
		public string AuthorizationValue = "";
		private string password = "";
		private int port = 80;
		private string host = "";
		private int flags = 0;
		private string userName = "";
		/// <summary>
		/// Numbered as in MethodName: 0 Basic, 1 Digest, 2 Proprietary, 3 None, 4 NTLM, 5
		/// Negotiate, 6 Automatic.
		/// </summary>
		private int authMethod = 0;
		private string domain = "";
		private bool useSsl = false;
		private bool autoDetect = true;

		public ProxyConfig() {
		}

		public ProxyConfig(string host, int port) : this(host, port, "", "", 0, false) {
		}

		/// <summary>
		/// The password is set before the user name, so the Basic value is complete after the
		/// second call.
		/// </summary>
		public ProxyConfig(string host, int port, string user, string password, int flags, bool useSsl) {
			SetHost(host);
			SetPassword(password);
			SetPort(port);
			SetFlags(flags);
			SetUserName(user);
			SetUseSsl(useSsl);
		}

		public string GetMethodName() {
			return MethodName(authMethod);
		}

		public int GetAuthMethod() {
			return authMethod;
		}

		public string GetAuthorizationValue() {
			return AuthorizationValue;
		}

		public string GetPassword() {
			return password;
		}

		public int GetPort() {
			return port;
		}

		public string GetHost() {
			return host;
		}

		public int GetFlags() {
			return flags;
		}

		/// <summary>
		/// A flags value of 0 stands for 3 when useDefault is true; any nonzero value is returned
		/// unchanged.
		/// </summary>
		public int GetFlagsOrDefault(bool useDefault) {
			if (flags == 0 && useDefault) {
				return 3;
			}

			return flags;
		}

		public string GetUserName() {
			return userName;
		}

		public bool IsUseSsl() {
			return useSsl;
		}

		/// <summary>
		/// Changing the method drops any stored Authorization value, and switching to 3 (None) also
		/// clears the credentials. The Basic value is not rebuilt here; that happens on the next
		/// SetUserName or SetPassword. Setting the same method again keeps everything.
		/// </summary>
		public void SetAuthMethod(int method) {
			if (authMethod != method) {
				AuthorizationValue = "";
				
				if (method == 3) {
					userName = password = "";
				}
			}

			authMethod = method;
		}

		public void SetAuthorizationValue(string value) {
			AuthorizationValue = value == null ? "" : value;
			authMethod         = 2;
		}

		public void SetPassword(string value) {
			password = StringUtil.G(value);
			UpdateAuthorization();
		}

		public void SetPort(int value) {
			port = value;
		}

		public void SetHost(string value) {
			host = value != null ? value : "";
		}

		public void SetFlags(int value) {
			flags = value;
		}

		public void SetUserName(string value) {
			userName = StringUtil.G(value);
			UpdateAuthorization();
		}

		public void SetAutoDetect(bool value) {
			autoDetect = value;
		}

		public void SetDomain(string value) {
			domain = value;
		}

		public string GetDomain() {
			return domain;
		}

		public void SetUseSsl(bool value) {
			useSsl = value;
		}

		public static string MethodName(int method) {
			switch (method) {
				case 0:
					return "Basic";
				case 1:
					return "Digest";
				case 2:
					return "Proprietary";
				case 3:
					return "None";
				case 4:
					return "NTLM";
				case 5:
					return "Negotiate";
				case 6:
					return "Automatic";
				default:
					return "";
			}
		}

		public static string GetProxyValue(string name, TextBuilder builder) {
			// Returns an empty string unless EmptyBytes.j() is true.
			if (EmptyBytes.j()) {
				return CredentialDecoder.G(name, builder);
			}

			return "";
		}

		public static bool ReadProxyEnabled(bool throwOnError) {
			try {
				// Only the text "1" counts as enabled. A read failure either becomes EdiException
				// 0 or gives false, depending on throwOnError.
				return RegistryReader.y("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings",
				                        "ProxyEnable").Equals("1");
			} catch (Exception ex) {
				if (throwOnError) {
					throw new EdiException(0, EdiException.G(ex));
				}

				return false;
			}
		}

		public static string ReadProxyServer(bool throwOnError) {
			try {
				return RegistryReader.y("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings",
				                        "ProxyServer");
			} catch (Exception ex) {
				if (throwOnError) {
					throw new EdiException(0, EdiException.G(ex));
				}

				return "";
			}
		}

		public static bool IsProxyBypassed(string host, int port, string scheme) {
			try {
				string bypassList =
					RegistryReader.y("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings",
					                 "ProxyOverride");
				// Any failure reading the registry counts as not bypassed.
				return MatchesBypassList(bypassList, host, port, scheme);
			} catch (Exception) {
				return false;
			}
		}

		public static bool MatchesBypassList(string bypassList, string host, int port, string scheme) {
			try {
				if (bypassList == null || bypassList.Trim().Length == 0) {
					return false;
				}

				// Entries are trimmed and lowercased, and empty entries are dropped, so " Intranet
				// ;;8080" gives "intranet" and "8080".
				string[] entries = bypassList.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < entries.Length; i++) {
					entries[i] = entries[i].Trim().ToLower(CultureInfo.InvariantCulture);
				}

				if (entries.Length == 0) {
					return false;
				}

				if (scheme != null && scheme.Trim().Length > 0) {
					scheme = scheme.Trim().ToLower(CultureInfo.InvariantCulture);
					
					if (!scheme.EndsWith("://", StringComparison.Ordinal)) {
						scheme += "://";
					}

					for (int i = 0; i < entries.Length; i++) {
						if (entries[i].Equals(scheme)) {
							return true;
						}
					}
				}

				if (port > 0) {
					for (int i = 0; i < entries.Length; i++) {
						if (entries[i].Equals(port.ToString())) {
							return true;
						}
					}
				}

				if (host != null && host.Trim().Length > 0) {
					host = host.Trim().ToLower(CultureInfo.InvariantCulture);

					for (int i = 0; i < entries.Length; i++) {
						if (entries[i].ToLower(CultureInfo.InvariantCulture).Equals(host)) {
							return true;
						}

						if (!entries[i].Contains("*")) {
							continue;
						}

						bool matched = false;
						string remaining = host;
						string pattern = entries[i];

						while (remaining.Length > 0 && pattern.Length > 0) {
							if (pattern == "*") {
								matched = true;
								break;
							}

							if (pattern[0] == '*') {
								while (pattern.Length > 0 && pattern[0] == '*') {
									pattern = StringUtil.AF(pattern, 1);
								}

								if (pattern.Length == 0) {
									matched = true;
									break;
								}

								int star = pattern.IndexOf("*", StringComparison.Ordinal);
								string literal = star < 0 ? pattern : StringUtil.k(pattern, 0, star);
								int position = remaining.IndexOf(literal, StringComparison.Ordinal);
								
								if (position < 0) {
									break;
								}

								remaining = StringUtil.AF(remaining, position);
							} else {
								int star = pattern.IndexOf("*", StringComparison.Ordinal);
								
								if (star < 0) {
									matched = pattern.Equals(remaining);
									break;
								}

								if (!StringUtil.k(remaining, 0, star).Equals(StringUtil.k(pattern, 0, star))) {
									break;
								}

								remaining = StringUtil.AF(remaining, star);
								pattern   = StringUtil.AF(pattern, star);
							}
						}

						if (matched) {
							return true;
						}
					}
				}

				return false;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Basic credentials are rebuilt on every change to the user name or password. A missing
		/// credential clears the value first; without a user name no Basic value is built, and a
		/// user name with an empty password gives "user:".
		/// </summary>
		private void UpdateAuthorization() {
			if (userName.Length == 0 || password.Length == 0) {
				AuthorizationValue = "";
				if (userName.Length == 0) {
					return;
				}
			}

			// Only method 0 builds a value; other methods keep whatever was stored before.
			if (authMethod == 0) {
				AuthorizationValue = "Basic " + StringUtil.w(1, userName + ":" + password);
			}
		}

		/// <summary>
		/// All fields are strings, numbers or bools, so the copy changes independently of the
		/// original.
		/// </summary>
		public override object Clone() {
			return MemberwiseClone();
		}
	}
}
