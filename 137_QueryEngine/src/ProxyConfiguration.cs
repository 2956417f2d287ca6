/*
 * Holds the proxy host, port, credentials, mode and authentication scheme for a connection, and
 * keeps a Basic authorization string in step with the credentials. Setting the user name or
 * password recomputes authorization, and changing the scheme clears it. Static helpers read the
 * current user's Windows Internet Settings registry values and test whether a scheme, port or host
 * appears in a semicolon-separated bypass list.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
	internal sealed class ProxyConfiguration : CertificateBase
	{
		public ProxyConfiguration() {
		}
		public ProxyConfiguration(string host, int port) : this(host, port, "", "", 0, false) {
		}
		/// <summary>
		/// SetPassword runs before SetUsername, so authorization is built at SetUsername, once both
		/// values are in place.
		/// </summary>
		public ProxyConfiguration(string host, int port, string username, string password, int mode, bool preAuthenticate) {
			this.SetHost(host);
			this.SetPassword(password);
			this.SetPort(port);
			this.SetMode(mode);
			this.SetUsername(username);
			this.SetPreAuthenticate(preAuthenticate);
		}
		public string GetAuthSchemeName() {
			return ProxyConfiguration.SchemeNameOf(this.authScheme);
		}
		public int GetAuthSchemeIndex() {
			return this.authScheme;
		}
		public string GetAuthorization() {
			return this.authorization;
		}
		public string GetPassword() {
			return this.password;
		}
		public int GetPort() {
			return this.port;
		}
		public string GetHost() {
			return this.host;
		}
		public int GetMode() {
			return this.mode;
		}
		/// <summary>
		/// Mode 0 counts as unset: with useDefault true it reports 3, so mode 0 gives 3 while mode
		/// 2 gives 2.
		/// </summary>
		public int GetModeOrDefault(bool useDefault) {
			int result;
			if (this.mode == 0 && useDefault)
			{
				result = 3;
			}
			else
			{
				result = this.mode;
			}
			return result;
		}
		public string GetUsername() {
			return this.username;
		}
		public bool IsPreAuthenticated() {
			return this.preAuthenticate;
		}
		/// <summary>
		/// A different scheme discards the stored authorization, and scheme 3, named None by
		/// SchemeNameOf, also clears the user name and password. Authorization is not rebuilt here,
		/// so after switching back to 0 it stays empty until SetUsername or SetPassword is called.
		/// </summary>
		public void SetAuthScheme(int scheme) {
			if (this.authScheme != scheme)
			{
				this.authorization = "";
				if (scheme == 3)
				{
					this.username = (this.password = "");
				}
			}
			this.authScheme = scheme;
		}
		/// <summary>
		/// Stores a value built by the caller as it is and switches to scheme 2 without touching
		/// the credentials.
		/// </summary>
		public void SetProprietaryAuthorization(string value) {
			this.authorization = ((value == null) ? "" : value);
			this.authScheme = 2;
		}
		public void SetPassword(string value) {
			this.password = ByteStringHelper.NotNull(value);
			this.UpdateAuthorization();
		}
		public void SetPort(int value) {
			this.port = value;
		}
		public void SetHost(string value) {
			this.host = ((value == null) ? "" : value);
		}
		public void SetMode(int value) {
			this.mode = value;
		}
		public void SetUsername(string value) {
			this.username = ByteStringHelper.NotNull(value);
			this.UpdateAuthorization();
		}
		public void SetUseSystemProxy(bool value) {
			this.useSystemProxy = value;
		}
		public void SetRealm(string value) {
			this.realm = value;
		}
		public string GetRealm() {
			return this.realm;
		}
		public void SetPreAuthenticate(bool value) {
			this.preAuthenticate = value;
		}
		public static string SchemeNameOf(int scheme) {
			string result;
			switch (scheme)
			{
			case 0:
				result = "Basic";
				break;
			case 1:
				result = "Digest";
				break;
			case 2:
				result = "Proprietary";
				break;
			case 3:
				result = "None";
				break;
			case 4:
				result = "NTLM";
				break;
			case 5:
				result = "Negotiate";
				break;
			case 6:
				result = "Automatic";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}
		/// <summary>
		/// Resolves through WinHttpProxyResolver only on Windows; on other platforms the result is
		/// always an empty string.
		/// </summary>
		public static string GetProxyForUrl(string url, PemLineBuffer buffer) {
			string result;
			if (SessionBase.IsWindowsPlatform())
			{
				result = WinHttpProxyResolver.ResolveProxy(url, buffer);
			}
			else
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// The proxy counts as enabled only when ProxyEnable reads exactly "1"; on failure
		/// throwOnError chooses between a CertificateException and false.
		/// </summary>
		public static bool ReadProxyEnabled(bool throwOnError) {
			bool result;
			try
			{
				result = RegistryHelper.ReadUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new CertificateException(0, CertificateException.GetMessage(ex));
				}
				result = false;
			}
			return result;
		}
		public static string ReadProxyServer(bool throwOnError) {
			string result;
			try
			{
				result = RegistryHelper.ReadUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new CertificateException(0, CertificateException.GetMessage(ex));
				}
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Any failure while reading ProxyOverride is treated as not bypassed.
		/// </summary>
		public static bool IsBypassed(string host, int port, string scheme) {
			bool result;
			try
			{
				string persistedProxy = RegistryHelper.ReadUserValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
				result = ProxyConfiguration.MatchesBypassList(persistedProxy, host, port, scheme);
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
		public static bool MatchesBypassList(string bypassList, string host, int port, string scheme) {
			bool result;
			try
			{
				if (bypassList == null || bypassList.Trim().Length == 0)
				{
					result = false;
				}
				else
				{
					string[] array = bypassList.Split(new char[]
					{
						';'
					}, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = array[i].Trim().ToLower(CultureInfo.InvariantCulture);
					}
					if (array.Length == 0)
					{
						result = false;
					}
					else
					{
						if (scheme != null && scheme.Trim().Length > 0)
						{
							scheme = scheme.Trim().ToLower(CultureInfo.InvariantCulture);
							if (!scheme.EndsWith("://", StringComparison.Ordinal))
							{
								scheme += "://";
							}
							for (int i = 0; i < array.Length; i++)
							{
								if (array[i].Equals(scheme))
								{
									result = true;
									return result;
								}
							}
						}
						if (port > 0)
						{
							for (int i = 0; i < array.Length; i++)
							{
								if (array[i].Equals("" + port))
								{
									result = true;
									return result;
								}
							}
						}
						if (host != null && host.Trim().Length > 0)
						{
							host = host.Trim().ToLower(CultureInfo.InvariantCulture);
							for (int i = 0; i < array.Length; i++)
							{
								if (array[i].ToLower(CultureInfo.InvariantCulture).Equals(host))
								{
									result = true;
									return result;
								}
								if (array[i].Contains("*"))
								{
									bool matched = false;
									string remaining = host;
									string pattern = array[i];
									while (pattern.Length > 0 && remaining.Length > 0)
									{
										if (pattern == "*")
										{
											matched = true;
											break;
										}
										if (pattern[0] == '*')
										{
											while (pattern.Length > 0 && pattern[0] == '*')
											{
												pattern = ByteStringHelper.SubstringFrom(pattern, 1);
											}
											if (pattern.Length == 0)
											{
												matched = true;
												break;
											}
											int num = pattern.IndexOf("*", StringComparison.Ordinal);
											string part = (num < 0) ? pattern : ByteStringHelper.Substring(pattern, 0, num);
											int startIndex = remaining.IndexOf(part, StringComparison.Ordinal);
											if (startIndex < 0)
											{
												break;
											}
											remaining = ByteStringHelper.SubstringFrom(remaining, startIndex);
										}
										else
										{
											int num = pattern.IndexOf("*", StringComparison.Ordinal);
											if (num < 0)
											{
												matched = pattern.Equals(remaining);
												break;
											}
											if (!ByteStringHelper.Substring(remaining, 0, num).Equals(ByteStringHelper.Substring(pattern, 0, num)))
											{
												break;
											}
											remaining = ByteStringHelper.SubstringFrom(remaining, num);
											pattern = ByteStringHelper.SubstringFrom(pattern, num);
										}
									}
									if (matched)
									{
										result = true;
										return result;
									}
								}
							}
						}
						result = false;
					}
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// An empty user name clears authorization and stops. An empty password also clears it but
		/// falls through, so under scheme 0 user "u" with no password gives "Basic " plus the
		/// encoding of "u:". Schemes other than 0 leave authorization as it is, so a proprietary
		/// value survives credential changes.
		/// </summary>
		private void UpdateAuthorization() {
			if (this.username.Length == 0 || this.password.Length == 0)
			{
				this.authorization = "";
				if (this.username.Length == 0)
				{
					return;
				}
			}
			switch (this.authScheme)
			{
			case 0:
				this.authorization = "Basic " + ByteStringHelper.Encode(1, this.username + ":" + this.password);
				break;
			}
		}
		/// <summary>
		/// MemberwiseClone copies every field; all of them are strings, ints or bools, so the copy
		/// shares nothing mutable.
		/// </summary>
		public override object Clone() {
			return this.MemberwiseClone();
		}
		public string authorization = "";
		private string password = "";
		private int port = 80;
		private string host = "";
		private int mode = 0;
		private string username = "";
		private int authScheme = 0;
		private string realm = "";
		private bool preAuthenticate = false;
		private bool useSystemProxy = true;
	}
}
