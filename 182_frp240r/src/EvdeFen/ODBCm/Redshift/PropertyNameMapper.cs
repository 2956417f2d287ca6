/*
 * Translates a connection property name, given either as one compact word such as "BatchSize" or
 * as the spaced form "Batch Size", into the spaced form used as the canonical name. The single
 * override walks a fixed chain of if-tests from top to bottom. Each test compares the input
 * against two accepted spellings through StringHelper.Compare and returns the spaced form on the
 * first result of 0. No state is kept between calls, so the method can be called in any order and
 * any number of times. A name that matches no branch falls through to an empty-string result
 * rather than null.
 */
using System;

namespace EvdeFen.ODBCm.Redshift {
	internal sealed partial class PropertyNameMapper : ODBCmClassHandler {
		/// <summary>
		/// The result depends only on the argument and the literals below. There are 108 branches,
		/// each calling Compare up to twice, so an unrecognised name costs 216 comparisons before
		/// the empty result, while "AllowPreparedStatement" is settled by the first call. Branches
		/// are tested in the order written and the first test yielding 0 wins, so where a new entry
		/// goes matters only if Compare could report 0 for both it and an earlier branch's
		/// spelling. To add a property, add one branch holding the compact form, the spaced form
		/// and the spaced return value.
		/// </summary>
		public override string GetCorrectPropertyName(string propertyName) {
			// Either spelling returns the same spaced literal, which is also this branch's second
			// test string, so feeding the canonical form back in yields it again: "Allow Prepared
			// Statement" maps to "Allow Prepared Statement".
			if (StringHelper.Compare(propertyName, "AllowPreparedStatement") == 0 || StringHelper.Compare(propertyName, "Allow Prepared Statement") == 0)
				return "Allow Prepared Statement";
			if (StringHelper.Compare(propertyName, "AuthScheme") == 0 || StringHelper.Compare(propertyName, "Auth Scheme") == 0)
				return "Auth Scheme";
			if (StringHelper.Compare(propertyName, "AutoCache") == 0 || StringHelper.Compare(propertyName, "Auto Cache") == 0)
				return "Auto Cache";
			if (StringHelper.Compare(propertyName, "AutoCreate") == 0 || StringHelper.Compare(propertyName, "Auto Create") == 0)
				return "Auto Create";
			// Spacing follows the canonical names rather than a mechanical split at every capital:
			// a run of capitals stays together, so "AWSAccessKey" becomes "AWS Access Key" with
			// "AWS" kept as one word.
			if (StringHelper.Compare(propertyName, "AWSAccessKey") == 0 || StringHelper.Compare(propertyName, "AWS Access Key") == 0)
				return "AWS Access Key";
			if (StringHelper.Compare(propertyName, "AWSPrincipalARN") == 0 || StringHelper.Compare(propertyName, "AWS Principal ARN") == 0)
				return "AWS Principal ARN";
			if (StringHelper.Compare(propertyName, "AWSRegion") == 0 || StringHelper.Compare(propertyName, "AWS Region") == 0)
				return "AWS Region";
			if (StringHelper.Compare(propertyName, "AWSRoleARN") == 0 || StringHelper.Compare(propertyName, "AWS Role ARN") == 0)
				return "AWS Role ARN";
			if (StringHelper.Compare(propertyName, "AWSSecretKey") == 0 || StringHelper.Compare(propertyName, "AWS Secret Key") == 0)
				return "AWS Secret Key";
			if (StringHelper.Compare(propertyName, "AWSSessionToken") == 0 || StringHelper.Compare(propertyName, "AWS Session Token") == 0)
				return "AWS Session Token";
			if (StringHelper.Compare(propertyName, "AzureTenant") == 0 || StringHelper.Compare(propertyName, "Azure Tenant") == 0)
				return "Azure Tenant";
			if (StringHelper.Compare(propertyName, "BatchSize") == 0 || StringHelper.Compare(propertyName, "Batch Size") == 0)
				return "Batch Size";
			if (StringHelper.Compare(propertyName, "BrowsableSchemas") == 0 || StringHelper.Compare(propertyName, "Browsable Schemas") == 0)
				return "Browsable Schemas";
			if (StringHelper.Compare(propertyName, "CacheConnection") == 0 || StringHelper.Compare(propertyName, "Cache Connection") == 0)
				return "Cache Connection";
			if (StringHelper.Compare(propertyName, "CacheDriver") == 0 || StringHelper.Compare(propertyName, "Cache Driver") == 0)
				return "Cache Driver";
			if (StringHelper.Compare(propertyName, "CacheLocation") == 0 || StringHelper.Compare(propertyName, "Cache Location") == 0)
				return "Cache Location";
			if (StringHelper.Compare(propertyName, "CacheMetadata") == 0 || StringHelper.Compare(propertyName, "Cache Metadata") == 0)
				return "Cache Metadata";
			if (StringHelper.Compare(propertyName, "CacheProvider") == 0 || StringHelper.Compare(propertyName, "Cache Provider") == 0)
				return "Cache Provider";
			if (StringHelper.Compare(propertyName, "CacheTolerance") == 0 || StringHelper.Compare(propertyName, "Cache Tolerance") == 0)
				return "Cache Tolerance";
			if (StringHelper.Compare(propertyName, "CallbackURL") == 0 || StringHelper.Compare(propertyName, "Callback URL") == 0)
				return "Callback URL";
			// "COPYConversionParameters" gives "COPY Conversion Parameters"; the upper-case prefix
			// keeps its case because the return value is a fixed literal, not a transform of the
			// input.
			if (StringHelper.Compare(propertyName, "COPYConversionParameters") == 0 || StringHelper.Compare(propertyName, "COPY Conversion Parameters") == 0)
				return "COPY Conversion Parameters";
			// For one-word names such as "Database" the compact and spaced spellings are the same
			// literal, so this branch accepts one spelling and returns that literal.
			if (StringHelper.Compare(propertyName, "Database") == 0 || StringHelper.Compare(propertyName, "Database") == 0)
				return "Database";
			if (StringHelper.Compare(propertyName, "DbGroups") == 0 || StringHelper.Compare(propertyName, "Db Groups") == 0)
				return "Db Groups";
			if (StringHelper.Compare(propertyName, "DefaultDomain") == 0 || StringHelper.Compare(propertyName, "Default Domain") == 0)
				return "Default Domain";
			if (StringHelper.Compare(propertyName, "EnableForeignKeyDetection") == 0 || StringHelper.Compare(propertyName, "Enable Foreign Key Detection") == 0)
				return "Enable Foreign Key Detection";
			if (StringHelper.Compare(propertyName, "FetchResultSetMetadata") == 0 || StringHelper.Compare(propertyName, "Fetch Result Set Metadata") == 0)
				return "Fetch Result Set Metadata";
			if (StringHelper.Compare(propertyName, "FirewallPassword") == 0 || StringHelper.Compare(propertyName, "Firewall Password") == 0)
				return "Firewall Password";
			if (StringHelper.Compare(propertyName, "FirewallPort") == 0 || StringHelper.Compare(propertyName, "Firewall Port") == 0)
				return "Firewall Port";
			if (StringHelper.Compare(propertyName, "FirewallServer") == 0 || StringHelper.Compare(propertyName, "Firewall Server") == 0)
				return "Firewall Server";
			if (StringHelper.Compare(propertyName, "FirewallType") == 0 || StringHelper.Compare(propertyName, "Firewall Type") == 0)
				return "Firewall Type";
			if (StringHelper.Compare(propertyName, "FirewallUser") == 0 || StringHelper.Compare(propertyName, "Firewall User") == 0)
				return "Firewall User";
			if (StringHelper.Compare(propertyName, "IgnoredSchemas") == 0 || StringHelper.Compare(propertyName, "Ignored Schemas") == 0)
				return "Ignored Schemas";
			if (StringHelper.Compare(propertyName, "IncludeDualTable") == 0 || StringHelper.Compare(propertyName, "Include Dual Table") == 0)
				return "Include Dual Table";
			if (StringHelper.Compare(propertyName, "IncludeTableTypes") == 0 || StringHelper.Compare(propertyName, "Include Table Types") == 0)
				return "Include Table Types";
			if (StringHelper.Compare(propertyName, "InitiateOAuth") == 0 || StringHelper.Compare(propertyName, "Initiate OAuth") == 0)
				return "Initiate OAuth";
			if (StringHelper.Compare(propertyName, "InsertMode") == 0 || StringHelper.Compare(propertyName, "Insert Mode") == 0)
				return "Insert Mode";
			if (StringHelper.Compare(propertyName, "IsServerless") == 0 || StringHelper.Compare(propertyName, "Is Serverless") == 0)
				return "Is Serverless";
			if (StringHelper.Compare(propertyName, "LimitKeySize") == 0 || StringHelper.Compare(propertyName, "Limit Key Size") == 0)
				return "Limit Key Size";
			// Longer names ending in "Location", such as "CacheLocation" or
			// "OAuthSettingsLocation", are matched by their own branches, which compare against
			// the whole longer strings rather than sharing this one.
			if (StringHelper.Compare(propertyName, "Location") == 0 || StringHelper.Compare(propertyName, "Location") == 0)
				return "Location";
			// "Logfile" is kept as one word with no spaced variant, whereas the names just below
			// split "Log File" into two words, e.g. "MaxLogFileSize" becomes "Max Log File Size".
			if (StringHelper.Compare(propertyName, "Logfile") == 0 || StringHelper.Compare(propertyName, "Logfile") == 0)
				return "Logfile";
			if (StringHelper.Compare(propertyName, "LogModules") == 0 || StringHelper.Compare(propertyName, "Log Modules") == 0)
				return "Log Modules";
			// Digits stay attached to the letters before them: "LZ4Compression" becomes "LZ4
			// Compression", and further down "S3Bucket" becomes "S3 Bucket".
			if (StringHelper.Compare(propertyName, "LZ4Compression") == 0 || StringHelper.Compare(propertyName, "LZ4 Compression") == 0)
				return "LZ4 Compression";
			if (StringHelper.Compare(propertyName, "MapBigintToVarchar") == 0 || StringHelper.Compare(propertyName, "Map Bigint To Varchar") == 0)
				return "Map Bigint To Varchar";
			if (StringHelper.Compare(propertyName, "MapToInt") == 0 || StringHelper.Compare(propertyName, "Map To Int") == 0)
				return "Map To Int";
			if (StringHelper.Compare(propertyName, "MapToLongVarchar") == 0 || StringHelper.Compare(propertyName, "Map To Long Varchar") == 0)
				return "Map To Long Varchar";
			// "MapToWVarchar" yields "Map To WVarchar"; the lone capital W stays joined to
			// "Varchar", a split no simple capital-letter rule would produce, so each pair has to
			// be written out rather than derived.
			if (StringHelper.Compare(propertyName, "MapToWVarchar") == 0 || StringHelper.Compare(propertyName, "Map To WVarchar") == 0)
				return "Map To WVarchar";
			if (StringHelper.Compare(propertyName, "MaximumColumnSize") == 0 || StringHelper.Compare(propertyName, "Maximum Column Size") == 0)
				return "Maximum Column Size";
			// "MaxLogFileCount" becomes "Max Log File Count"; the abbreviation "Max" here differs
			// from "Maximum" in the branch just above, and both are returned exactly as written.
			if (StringHelper.Compare(propertyName, "MaxLogFileCount") == 0 || StringHelper.Compare(propertyName, "Max Log File Count") == 0)
				return "Max Log File Count";
			if (StringHelper.Compare(propertyName, "MaxLogFileSize") == 0 || StringHelper.Compare(propertyName, "Max Log File Size") == 0)
				return "Max Log File Size";
			if (StringHelper.Compare(propertyName, "MaxRows") == 0 || StringHelper.Compare(propertyName, "Max Rows") == 0)
				return "Max Rows";
			if (StringHelper.Compare(propertyName, "OAuthAccessToken") == 0 || StringHelper.Compare(propertyName, "OAuth Access Token") == 0)
				return "OAuth Access Token";
			// "OAuthClientId" becomes "OAuth Client Id"; the mixed-case "OAuth" stays one word,
			// and "Id" keeps its lower-case d from the literal.
			if (StringHelper.Compare(propertyName, "OAuthClientId") == 0 || StringHelper.Compare(propertyName, "OAuth Client Id") == 0)
				return "OAuth Client Id";
			if (StringHelper.Compare(propertyName, "OAuthClientSecret") == 0 || StringHelper.Compare(propertyName, "OAuth Client Secret") == 0)
				return "OAuth Client Secret";
			if (StringHelper.Compare(propertyName, "OAuthExpiresIn") == 0 || StringHelper.Compare(propertyName, "OAuth Expires In") == 0)
				return "OAuth Expires In";
			if (StringHelper.Compare(propertyName, "OAuthSettingsLocation") == 0 || StringHelper.Compare(propertyName, "OAuth Settings Location") == 0)
				return "OAuth Settings Location";
			if (StringHelper.Compare(propertyName, "OAuthTokenTimestamp") == 0 || StringHelper.Compare(propertyName, "OAuth Token Timestamp") == 0)
				return "OAuth Token Timestamp";
			if (StringHelper.Compare(propertyName, "OAuthVerifier") == 0 || StringHelper.Compare(propertyName, "OAuth Verifier") == 0)
				return "OAuth Verifier";
			if (StringHelper.Compare(propertyName, "Offline") == 0 || StringHelper.Compare(propertyName, "Offline") == 0)
				return "Offline";
			if (StringHelper.Compare(propertyName, "Other") == 0 || StringHelper.Compare(propertyName, "Other") == 0)
				return "Other";
			if (StringHelper.Compare(propertyName, "Password") == 0 || StringHelper.Compare(propertyName, "Password") == 0)
				return "Password";
			// "PKCEVerifier" maps to "PKCE Verifier", following the same capital-run spacing as
			// the AWS and SSH names.
			if (StringHelper.Compare(propertyName, "PKCEVerifier") == 0 || StringHelper.Compare(propertyName, "PKCE Verifier") == 0)
				return "PKCE Verifier";
			if (StringHelper.Compare(propertyName, "Port") == 0 || StringHelper.Compare(propertyName, "Port") == 0)
				return "Port";
			if (StringHelper.Compare(propertyName, "ProxyAuthScheme") == 0 || StringHelper.Compare(propertyName, "Proxy Auth Scheme") == 0)
				return "Proxy Auth Scheme";
			if (StringHelper.Compare(propertyName, "ProxyAutoDetect") == 0 || StringHelper.Compare(propertyName, "Proxy Auto Detect") == 0)
				return "Proxy Auto Detect";
			if (StringHelper.Compare(propertyName, "ProxyExceptions") == 0 || StringHelper.Compare(propertyName, "Proxy Exceptions") == 0)
				return "Proxy Exceptions";
			if (StringHelper.Compare(propertyName, "ProxyPassword") == 0 || StringHelper.Compare(propertyName, "Proxy Password") == 0)
				return "Proxy Password";
			if (StringHelper.Compare(propertyName, "ProxyPort") == 0 || StringHelper.Compare(propertyName, "Proxy Port") == 0)
				return "Proxy Port";
			if (StringHelper.Compare(propertyName, "ProxyServer") == 0 || StringHelper.Compare(propertyName, "Proxy Server") == 0)
				return "Proxy Server";
			if (StringHelper.Compare(propertyName, "ProxySSLType") == 0 || StringHelper.Compare(propertyName, "Proxy SSL Type") == 0)
				return "Proxy SSL Type";
			if (StringHelper.Compare(propertyName, "ProxyUser") == 0 || StringHelper.Compare(propertyName, "Proxy User") == 0)
				return "Proxy User";
			if (StringHelper.Compare(propertyName, "QueryPassthrough") == 0 || StringHelper.Compare(propertyName, "Query Passthrough") == 0)
				return "Query Passthrough";
			if (StringHelper.Compare(propertyName, "Readonly") == 0 || StringHelper.Compare(propertyName, "Readonly") == 0)
				return "Readonly";
			// "RedshiftToS3RoleARN" gives "Redshift To S3 Role ARN", combining a digit-bearing
			// word with a trailing capital run, both kept whole.
			if (StringHelper.Compare(propertyName, "RedshiftToS3RoleARN") == 0 || StringHelper.Compare(propertyName, "Redshift To S3 Role ARN") == 0)
				return "Redshift To S3 Role ARN";
			// "RTK" is an all-capitals single word, so, as with "Database", both test strings are
			// identical and the literal "RTK" is returned.
			if (StringHelper.Compare(propertyName, "RTK") == 0 || StringHelper.Compare(propertyName, "RTK") == 0)
				return "RTK";
			if (StringHelper.Compare(propertyName, "S3Bucket") == 0 || StringHelper.Compare(propertyName, "S3 Bucket") == 0)
				return "S3 Bucket";
			if (StringHelper.Compare(propertyName, "S3BucketFolder") == 0 || StringHelper.Compare(propertyName, "S3 Bucket Folder") == 0)
				return "S3 Bucket Folder";
			if (StringHelper.Compare(propertyName, "Scope") == 0 || StringHelper.Compare(propertyName, "Scope") == 0)
				return "Scope";
			if (StringHelper.Compare(propertyName, "Server") == 0 || StringHelper.Compare(propertyName, "Server") == 0)
				return "Server";
			// Each SSH setting's compact form starts with "SSH" and its spaced form with "SSH ",
			// e.g. "SSHClientCertPassword" becomes "SSH Client Cert Password"; the SSL branches
			// further down follow the same pattern.
			if (StringHelper.Compare(propertyName, "SSHAuthMode") == 0 || StringHelper.Compare(propertyName, "SSH Auth Mode") == 0)
				return "SSH Auth Mode";
			if (StringHelper.Compare(propertyName, "SSHClientCert") == 0 || StringHelper.Compare(propertyName, "SSH Client Cert") == 0)
				return "SSH Client Cert";
			if (StringHelper.Compare(propertyName, "SSHClientCertPassword") == 0 || StringHelper.Compare(propertyName, "SSH Client Cert Password") == 0)
				return "SSH Client Cert Password";
			if (StringHelper.Compare(propertyName, "SSHClientCertSubject") == 0 || StringHelper.Compare(propertyName, "SSH Client Cert Subject") == 0)
				return "SSH Client Cert Subject";
			if (StringHelper.Compare(propertyName, "SSHClientCertType") == 0 || StringHelper.Compare(propertyName, "SSH Client Cert Type") == 0)
				return "SSH Client Cert Type";
			if (StringHelper.Compare(propertyName, "SSHPassword") == 0 || StringHelper.Compare(propertyName, "SSH Password") == 0)
				return "SSH Password";
			if (StringHelper.Compare(propertyName, "SSHPort") == 0 || StringHelper.Compare(propertyName, "SSH Port") == 0)
				return "SSH Port";
			if (StringHelper.Compare(propertyName, "SSHServer") == 0 || StringHelper.Compare(propertyName, "SSH Server") == 0)
				return "SSH Server";
			if (StringHelper.Compare(propertyName, "SSHServerFingerprint") == 0 || StringHelper.Compare(propertyName, "SSH Server Fingerprint") == 0)
				return "SSH Server Fingerprint";
			if (StringHelper.Compare(propertyName, "SSHUser") == 0 || StringHelper.Compare(propertyName, "SSH User") == 0)
				return "SSH User";
			if (StringHelper.Compare(propertyName, "SSLClientCert") == 0 || StringHelper.Compare(propertyName, "SSL Client Cert") == 0)
				return "SSL Client Cert";
			if (StringHelper.Compare(propertyName, "SSLClientCertPassword") == 0 || StringHelper.Compare(propertyName, "SSL Client Cert Password") == 0)
				return "SSL Client Cert Password";
			if (StringHelper.Compare(propertyName, "SSLClientCertSubject") == 0 || StringHelper.Compare(propertyName, "SSL Client Cert Subject") == 0)
				return "SSL Client Cert Subject";
			if (StringHelper.Compare(propertyName, "SSLClientCertType") == 0 || StringHelper.Compare(propertyName, "SSL Client Cert Type") == 0)
				return "SSL Client Cert Type";
			if (StringHelper.Compare(propertyName, "SSLServerCert") == 0 || StringHelper.Compare(propertyName, "SSL Server Cert") == 0)
				return "SSL Server Cert";
			// Output casing is whatever the literal holds: "SSOExchangeUrl" gives "SSO Exchange
			// Url" while the next branch gives "SSO Login URL", so code comparing results against
			// these names should use the exact returned strings.
			if (StringHelper.Compare(propertyName, "SSOExchangeUrl") == 0 || StringHelper.Compare(propertyName, "SSO Exchange Url") == 0)
				return "SSO Exchange Url";
			if (StringHelper.Compare(propertyName, "SSOLoginURL") == 0 || StringHelper.Compare(propertyName, "SSO Login URL") == 0)
				return "SSO Login URL";
			if (StringHelper.Compare(propertyName, "SSOProperties") == 0 || StringHelper.Compare(propertyName, "SSO Properties") == 0)
				return "SSO Properties";
			// "StripOutNulls" becomes "Strip Out Nulls", three words split at each capital since
			// no capital run is involved.
			if (StringHelper.Compare(propertyName, "StripOutNulls") == 0 || StringHelper.Compare(propertyName, "Strip Out Nulls") == 0)
				return "Strip Out Nulls";
			if (StringHelper.Compare(propertyName, "Tables") == 0 || StringHelper.Compare(propertyName, "Tables") == 0)
				return "Tables";
			if (StringHelper.Compare(propertyName, "Timeout") == 0 || StringHelper.Compare(propertyName, "Timeout") == 0)
				return "Timeout";
			// "TimeZone" splits into "Time Zone", unlike "Timeout" just above, which stays a
			// single word in both spellings.
			if (StringHelper.Compare(propertyName, "TimeZone") == 0 || StringHelper.Compare(propertyName, "Time Zone") == 0)
				return "Time Zone";
			if (StringHelper.Compare(propertyName, "UpperCaseIdentifiers") == 0 || StringHelper.Compare(propertyName, "Upper Case Identifiers") == 0)
				return "Upper Case Identifiers";
			if (StringHelper.Compare(propertyName, "User") == 0 || StringHelper.Compare(propertyName, "User") == 0)
				return "User";
			if (StringHelper.Compare(propertyName, "UseSSH") == 0 || StringHelper.Compare(propertyName, "Use SSH") == 0)
				return "Use SSH";
			if (StringHelper.Compare(propertyName, "UseSSL") == 0 || StringHelper.Compare(propertyName, "Use SSL") == 0)
				return "Use SSL";
			// "UseUIDForStaging" becomes "Use UID For Staging", splitting after "Use", keeping the
			// capital run "UID" whole, and splitting again before "For".
			if (StringHelper.Compare(propertyName, "UseUIDForStaging") == 0 || StringHelper.Compare(propertyName, "Use UID For Staging") == 0)
				return "Use UID For Staging";
			if (StringHelper.Compare(propertyName, "Verbosity") == 0 || StringHelper.Compare(propertyName, "Verbosity") == 0)
				return "Verbosity";
			if (StringHelper.Compare(propertyName, "Views") == 0 || StringHelper.Compare(propertyName, "Views") == 0)
				return "Views";
			if (StringHelper.Compare(propertyName, "Visibility") == 0 || StringHelper.Compare(propertyName, "Visibility") == 0)
				return "Visibility";
			// Reached only when none of the 108 branches produced a 0 from Compare; the caller
			// gets an empty string rather than null, so an emptiness check is how an unrecognised
			// name shows up.
			return "";
		}
	}
}
