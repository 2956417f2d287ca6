/*
 * Answers whether a connection option name is accepted by checking it against a fixed list of
 * names. Most options appear in two spellings, one run together and one with spaces between words,
 * so either form is accepted. Options made of a single word appear once. IsOptionSupported
 * overrides the base class member and scans the list on every call without caching anything, so
 * adding a name to the array is all it takes to accept a new option.
 */
using System;

namespace App.Connection {
	internal sealed partial class ConnectionPropertyValidator : SchemaReaderBase {
		/// <summary>
		/// Each spelling is its own entry, and the lookup does no splitting or space removal, so a
		/// multi-word option listed in only one form accepts only that form. The array is static
		/// and readonly, so every instance shares it. Entry order only affects how soon a match is
		/// found, never the result.
		/// </summary>
		private static readonly string[] SupportedOptionNames = {
			"ApplicationIntent", "Application Intent",
			"ApplicationName", "Application Name",
			"AuthScheme", "Auth Scheme",
			"AutoCache", "Auto Cache",
			"AzureEnvironment", "Azure Environment",
			"AzureTenant", "Azure Tenant",
			"BatchMode", "Batch Mode",
			"BatchSize", "Batch Size",
			"BrowsableSchemas", "Browsable Schemas",
			"CacheConnection", "Cache Connection",
			"CacheDriver", "Cache Driver",
			"CacheLocation", "Cache Location",
			"CacheMetadata", "Cache Metadata",
			"CacheProvider", "Cache Provider",
			"CacheTolerance", "Cache Tolerance",
			"CallbackURL", "Callback URL",
			"Database",
			"DefaultDomain", "Default Domain",
			"Domain",
			"EnableForeignKeyDetection", "Enable Foreign Key Detection",
			"Encrypt",
			"FirewallPassword", "Firewall Password",
			"FirewallPort", "Firewall Port",
			"FirewallServer", "Firewall Server",
			"FirewallType", "Firewall Type",
			"FirewallUser", "Firewall User",
			"IncludeDualTable", "Include Dual Table",
			"IncludeSystemSchemas", "Include System Schemas",
			"IncludeTableTypes", "Include Table Types",
			"InitiateOAuth", "Initiate OAuth",
			"IntegratedSecurity", "Integrated Security",
			"KerberosKDC", "Kerberos KDC",
			"KerberosKeytabFile", "Kerberos Keytab File",
			"KerberosRealm", "Kerberos Realm",
			"KerberosServiceKDC", "Kerberos Service KDC",
			"KerberosServiceRealm", "Kerberos Service Realm",
			"KerberosSPN", "Kerberos SPN",
			"KerberosTicketCache", "Kerberos Ticket Cache",
			"KerberosUser", "Kerberos User",
			"LimitKeySize", "Limit Key Size",
			"Location",
			"Logfile",
			"LogModules", "Log Modules",
			"MapBigintToVarchar", "Map Bigint To Varchar",
			"MapToInt", "Map To Int",
			"MapToLongVarchar", "Map To Long Varchar",
			"MapToWVarchar", "Map To WVarchar",
			"MaximumColumnSize", "Maximum Column Size",
			"MaxLogFileCount", "Max Log File Count",
			"MaxLogFileSize", "Max Log File Size",
			"MaxRows", "Max Rows",
			"NTLMVersion", "NTLM Version",
			"OAuthAccessToken", "OAuth Access Token",
			"OAuthClientId", "OAuth Client Id",
			"OAuthClientSecret", "OAuth Client Secret",
			"OAuthExpiresIn", "OAuth Expires In",
			"OAuthGrantType", "OAuth Grant Type",
			"OAuthJWTCert", "OAuth JWT Cert",
			"OAuthJWTCertPassword", "OAuth JWT Cert Password",
			"OAuthJWTCertSubject", "OAuth JWT Cert Subject",
			"OAuthJWTCertType", "OAuth JWT Cert Type",
			"OAuthRefreshToken", "OAuth Refresh Token",
			"OAuthSettingsLocation", "OAuth Settings Location",
			"OAuthTokenTimestamp", "OAuth Token Timestamp",
			"OAuthVerifier", "OAuth Verifier",
			"Offline",
			"Other",
			"Password",
			"Port",
			"ProxyAuthScheme", "Proxy Auth Scheme",
			"ProxyAutoDetect", "Proxy Auto Detect",
			"ProxyExceptions", "Proxy Exceptions",
			"ProxyPassword", "Proxy Password",
			"ProxyPort", "Proxy Port",
			"ProxyServer", "Proxy Server",
			"ProxySSLType", "Proxy SSL Type",
			"ProxyUser", "Proxy User",
			"QueryPassthrough", "Query Passthrough",
			"Readonly",
			"RTK",
			"Server",
			"SSHAuthMode", "SSH Auth Mode",
			"SSHClientCert", "SSH Client Cert",
			"SSHClientCertPassword", "SSH Client Cert Password",
			"SSHClientCertSubject", "SSH Client Cert Subject",
			"SSHClientCertType", "SSH Client Cert Type",
			"SSHPassword", "SSH Password",
			"SSHPort", "SSH Port",
			"SSHServer", "SSH Server",
			"SSHServerFingerprint", "SSH Server Fingerprint",
			"SSHUser", "SSH User",
			"SSLClientCert", "SSL Client Cert",
			"SSLClientCertPassword", "SSL Client Cert Password",
			"SSLClientCertSubject", "SSL Client Cert Subject",
			"SSLClientCertType", "SSL Client Cert Type",
			"SSLServerCert", "SSL Server Cert",
			"Tables",
			"Timeout",
			"UpperCaseIdentifiers", "Upper Case Identifiers",
			"User",
			"UseSSH", "Use SSH",
			"Verbosity",
			"Views"
		};

		/// <summary>
		/// Returns true at the first entry for which ComparisonHelper.Compare reports equality, and
		/// false once all entries have been checked. The cost grows linearly with the list length.
		/// How letters and case are matched depends on ComparisonHelper.Compare, not on this loop.
		/// </summary>
		public override bool IsOptionSupported(string name) {
			foreach (string optionName in SupportedOptionNames) {
				// Only a zero result counts as a match. Any nonzero result, positive or negative,
				// moves on to the next entry.
				if (ComparisonHelper.Compare(name, optionName) == 0) {
					return true;
				}
			}
			// This line is reached only when no entry matched, so an unlisted or misspelled option
			// name is reported as unsupported.
			return false;
		}
	}
}
