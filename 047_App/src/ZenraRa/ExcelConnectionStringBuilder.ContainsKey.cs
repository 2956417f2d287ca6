/*
 * Answers whether a connection-string keyword is one this builder recognises, by overriding
 * ContainsKey from DbConnectionStringBuilder. The keyword is tested against a fixed list of 139
 * property names through the _comparer field, and each name is accepted in a compact form such as
 * "AccessKey" and a spaced form such as "Access Key". A listed name returns true at once, whether
 * or not a value has been stored under it. Only a keyword that matches no listed name is passed to
 * the base class, which looks in the entries actually stored in the builder.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.ComponentModel;

namespace ZenraRa
{
	/// <summary>
	/// A builder for creating connection strings for use with the EvdeFen OdbcCore Provider.
	/// </summary>
	public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Indicates whether the specified key exists in this ExcelConnectionStringBuilder instance.
		/// </summary>
		/// <returns>true if the ExcelConnectionStringBuilder contains an entry with the specified key; otherwise false.</returns>
		/// <param name= "keyword">key</param>
		public override bool ContainsKey(String keyword) {
			// A test counts as a match only when _comparer.Compare returns zero, so the exact
			// meaning of a match, including any handling of letter case, comes from that comparer
			// and not from this method. Each branch tries the compact name first and then the
			// spaced name. For example, "Access Key" fails the first test against "AccessKey",
			// passes the second, and returns true here.
			if (_comparer.Compare(keyword, "AccessKey") == 0 || _comparer.Compare(keyword, "Access Key") == 0) {
				// Returns true without looking at the stored entries, so a recognised keyword
				// reports as present even on a new, empty builder; only unrecognised keywords
				// depend on what has been added.
				return true;
			} else if (_comparer.Compare(keyword, "AllowFormula") == 0 || _comparer.Compare(keyword, "Allow Formula") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AuthKey") == 0 || _comparer.Compare(keyword, "Auth Key") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AuthToken") == 0 || _comparer.Compare(keyword, "Auth Token") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSAccessKey") == 0 || _comparer.Compare(keyword, "AWS Access Key") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSPrincipalARN") == 0 || _comparer.Compare(keyword, "AWS Principal ARN") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSRegion") == 0 || _comparer.Compare(keyword, "AWS Region") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSRoleARN") == 0 || _comparer.Compare(keyword, "AWS Role ARN") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSSecretKey") == 0 || _comparer.Compare(keyword, "AWS Secret Key") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AWSSessionToken") == 0 || _comparer.Compare(keyword, "AWS Session Token") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AzureAccessKey") == 0 || _comparer.Compare(keyword, "Azure Access Key") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AzureEnvironment") == 0 || _comparer.Compare(keyword, "Azure Environment") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AzureSharedAccessSignature") == 0 || _comparer.Compare(keyword, "Azure Shared Access Signature") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AzureStorageAccount") == 0 || _comparer.Compare(keyword, "Azure Storage Account") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "AzureTenant") == 0 || _comparer.Compare(keyword, "Azure Tenant") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "BrowsableSchemas") == 0 || _comparer.Compare(keyword, "Browsable Schemas") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "BufferChanges") == 0 || _comparer.Compare(keyword, "Buffer Changes") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CallbackURL") == 0 || _comparer.Compare(keyword, "Callback URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Charset") == 0 || _comparer.Compare(keyword, "Charset") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ClientCulture") == 0 || _comparer.Compare(keyword, "Client Culture") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ConnectionType") == 0 || _comparer.Compare(keyword, "Connection Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Culture") == 0 || _comparer.Compare(keyword, "Culture") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CustomHeaders") == 0 || _comparer.Compare(keyword, "Custom Headers") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "CustomUrlParams") == 0 || _comparer.Compare(keyword, "Custom Url Params") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "DefineTables") == 0 || _comparer.Compare(keyword, "Define Tables") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "EmptyValueMode") == 0 || _comparer.Compare(keyword, "Empty Value Mode") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "EnableOleDbCompatibility") == 0 || _comparer.Compare(keyword, "Enable Ole Db Compatibility") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ExcelFile") == 0 || _comparer.Compare(keyword, "Excel File") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "HasCrossSheetReferences") == 0 || _comparer.Compare(keyword, "Has Cross Sheet References") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Header") == 0 || _comparer.Compare(keyword, "Header") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "IgnoreCalcError") == 0 || _comparer.Compare(keyword, "Ignore Calc Error") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "IncludeCustomNames") == 0 || _comparer.Compare(keyword, "Include Custom Names") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "IncludeDropboxTeamResources") == 0 || _comparer.Compare(keyword, "Include Dropbox Team Resources") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "InitiateOAuth") == 0 || _comparer.Compare(keyword, "Initiate OAuth") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosKDC") == 0 || _comparer.Compare(keyword, "Kerberos KDC") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosKeytabFile") == 0 || _comparer.Compare(keyword, "Kerberos Keytab File") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosRealm") == 0 || _comparer.Compare(keyword, "Kerberos Realm") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosServiceKDC") == 0 || _comparer.Compare(keyword, "Kerberos Service KDC") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosServiceRealm") == 0 || _comparer.Compare(keyword, "Kerberos Service Realm") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosSPN") == 0 || _comparer.Compare(keyword, "Kerberos SPN") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "KerberosTicketCache") == 0 || _comparer.Compare(keyword, "Kerberos Ticket Cache") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MaximumColumnSize") == 0 || _comparer.Compare(keyword, "Maximum Column Size") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MFASerialNumber") == 0 || _comparer.Compare(keyword, "MFA Serial Number") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "MFAToken") == 0 || _comparer.Compare(keyword, "MFA Token") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "NullValueMode") == 0 || _comparer.Compare(keyword, "Null Value Mode") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "NullValues") == 0 || _comparer.Compare(keyword, "Null Values") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthAccessToken") == 0 || _comparer.Compare(keyword, "OAuth Access Token") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthAccessTokenSecret") == 0 || _comparer.Compare(keyword, "OAuth Access Token Secret") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthAccessTokenURL") == 0 || _comparer.Compare(keyword, "OAuth Access Token URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthAuthorizationURL") == 0 || _comparer.Compare(keyword, "OAuth Authorization URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthClientId") == 0 || _comparer.Compare(keyword, "OAuth Client Id") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthClientSecret") == 0 || _comparer.Compare(keyword, "OAuth Client Secret") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthExpiresIn") == 0 || _comparer.Compare(keyword, "OAuth Expires In") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthGrantType") == 0 || _comparer.Compare(keyword, "OAuth Grant Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthIncludeCallbackURL") == 0 || _comparer.Compare(keyword, "OAuth Include Callback URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTCert") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTCertPassword") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTCertSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Subject") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTCertType") == 0 || _comparer.Compare(keyword, "OAuth JWT Cert Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTIssuer") == 0 || _comparer.Compare(keyword, "OAuth JWT Issuer") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthJWTSubject") == 0 || _comparer.Compare(keyword, "OAuth JWT Subject") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthParams") == 0 || _comparer.Compare(keyword, "OAuth Params") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthPasswordGrantMode") == 0 || _comparer.Compare(keyword, "OAuth Password Grant Mode") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthRefreshToken") == 0 || _comparer.Compare(keyword, "OAuth Refresh Token") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthRefreshTokenURL") == 0 || _comparer.Compare(keyword, "OAuth Refresh Token URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthRequestTokenURL") == 0 || _comparer.Compare(keyword, "OAuth Request Token URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthSettingsLocation") == 0 || _comparer.Compare(keyword, "OAuth Settings Location") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthTokenTimestamp") == 0 || _comparer.Compare(keyword, "OAuth Token Timestamp") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthVerifier") == 0 || _comparer.Compare(keyword, "OAuth Verifier") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OAuthVersion") == 0 || _comparer.Compare(keyword, "OAuth Version") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "OracleNamespace") == 0 || _comparer.Compare(keyword, "Oracle Namespace") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Orientation") == 0 || _comparer.Compare(keyword, "Orientation") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProjectId") == 0 || _comparer.Compare(keyword, "Project Id") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Recalculate") == 0 || _comparer.Compare(keyword, "Recalculate") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Region") == 0 || _comparer.Compare(keyword, "Region") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "RowScanDepth") == 0 || _comparer.Compare(keyword, "Row Scan Depth") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Scope") == 0 || _comparer.Compare(keyword, "Scope") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SecretKey") == 0 || _comparer.Compare(keyword, "Secret Key") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SharePointEdition") == 0 || _comparer.Compare(keyword, "Share Point Edition") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "ShowEmptyRows") == 0 || _comparer.Compare(keyword, "Show Empty Rows") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SkipTop") == 0 || _comparer.Compare(keyword, "Skip Top") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHAuthMode") == 0 || _comparer.Compare(keyword, "SSH Auth Mode") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHClientCert") == 0 || _comparer.Compare(keyword, "SSH Client Cert") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHClientCertPassword") == 0 || _comparer.Compare(keyword, "SSH Client Cert Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHClientCertSubject") == 0 || _comparer.Compare(keyword, "SSH Client Cert Subject") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHClientCertType") == 0 || _comparer.Compare(keyword, "SSH Client Cert Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHPassword") == 0 || _comparer.Compare(keyword, "SSH Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSHUser") == 0 || _comparer.Compare(keyword, "SSH User") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLClientCert") == 0 || _comparer.Compare(keyword, "SSL Client Cert") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLClientCertPassword") == 0 || _comparer.Compare(keyword, "SSL Client Cert Password") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLClientCertSubject") == 0 || _comparer.Compare(keyword, "SSL Client Cert Subject") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLClientCertType") == 0 || _comparer.Compare(keyword, "SSL Client Cert Type") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLMode") == 0 || _comparer.Compare(keyword, "SSL Mode") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSOLoginURL") == 0 || _comparer.Compare(keyword, "SSO Login URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "SSOProperties") == 0 || _comparer.Compare(keyword, "SSO Properties") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "StorageBaseURL") == 0 || _comparer.Compare(keyword, "Storage Base URL") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "TypeDetectionScheme") == 0 || _comparer.Compare(keyword, "Type Detection Scheme") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "URI") == 0 || _comparer.Compare(keyword, "URI") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "UseFastInsert") == 0 || _comparer.Compare(keyword, "Use Fast Insert") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "UserDefinedViews") == 0 || _comparer.Compare(keyword, "User Defined Views") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "UseVirtualHosting") == 0 || _comparer.Compare(keyword, "Use Virtual Hosting") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0) {
				return true;
			} else if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0) {
				return true;
			} else {
				// DbConnectionStringBuilder.ContainsKey looks only at the keys actually stored in
				// the builder, so an unrecognised keyword reports true only if a caller added it.
				// A null keyword is first passed to _comparer for every listed name before it
				// reaches this call, which throws ArgumentNullException for null.
				return base.ContainsKey(keyword);
			}
		}
	}
}
