/*
 * Decides whether a string names a connection property this class accepts, by testing it against a
 * fixed table of names. Each name is accepted in two spellings: a compact form such as "BatchSize"
 * and a spaced form such as "Batch Size". J compares the input with both spellings of one name per
 * line through aao.Compare, treats a zero result as a match, and returns true at the first match.
 * Only when every line fails does it return false. The code keeps no state, so calls can come in
 * any order.
 */
using System;
using System.ComponentModel;

namespace frp240r
{
  internal sealed partial class Jq : frp240r.Ji
  {
	/// <summary>
	/// Overrides Ji's J. Whether "batchsize" or " Batch Size " matches depends on aao.Compare, not
	/// on this method, because the method never changes the input. The same applies to a null or
	/// empty input: the result is whatever aao.Compare yields against these literals, and here that
	/// is false unless it reports zero.
	/// </summary>
	public override bool J(string propertyName)
	{
		// Each line uses a short-circuit "||", so when the compact spelling matches, the spaced
		// one is never compared. Every matching branch returns true, so the position of a line
		// does not change the result. The lines run in case-insensitive alphabetical order, for
		// example "AutoCreate" before "AWSAccessKey" and "Logfile" before "LogModules".
		if (0 == aao.Compare(propertyName, "AllowPreparedStatement") || 0 == aao.Compare(propertyName, "Allow Prepared Statement")) { return true; }
		// Example: for "Auth Scheme", the first compare against "AuthScheme" gives nonzero. The
		// second, against "Auth Scheme", gives zero, so J returns true after two calls.
		if (0 == aao.Compare(propertyName, "AuthScheme") || 0 == aao.Compare(propertyName, "Auth Scheme")) { return true; }
		if (0 == aao.Compare(propertyName, "AutoCache") || 0 == aao.Compare(propertyName, "Auto Cache")) { return true; }
		if (0 == aao.Compare(propertyName, "AutoCreate") || 0 == aao.Compare(propertyName, "Auto Create")) { return true; }
		// In the spaced form an acronym stays one word, as in "AWS Access Key". A caller writing
		// "AWS AccessKey" matches only if aao.Compare counts it equal to one of the two literals.
		if (0 == aao.Compare(propertyName, "AWSAccessKey") || 0 == aao.Compare(propertyName, "AWS Access Key")) { return true; }
		if (0 == aao.Compare(propertyName, "AWSPrincipalARN") || 0 == aao.Compare(propertyName, "AWS Principal ARN")) { return true; }
		if (0 == aao.Compare(propertyName, "AWSRegion") || 0 == aao.Compare(propertyName, "AWS Region")) { return true; }
		if (0 == aao.Compare(propertyName, "AWSRoleARN") || 0 == aao.Compare(propertyName, "AWS Role ARN")) { return true; }
		if (0 == aao.Compare(propertyName, "AWSSecretKey") || 0 == aao.Compare(propertyName, "AWS Secret Key")) { return true; }
		if (0 == aao.Compare(propertyName, "AWSSessionToken") || 0 == aao.Compare(propertyName, "AWS Session Token")) { return true; }
		if (0 == aao.Compare(propertyName, "AzureTenant") || 0 == aao.Compare(propertyName, "Azure Tenant")) { return true; }
		// A new property needs its own line with both spellings, since nothing else lists the
		// accepted names. Leaving out the spaced literal makes J reject that spelling.
		if (0 == aao.Compare(propertyName, "BatchSize") || 0 == aao.Compare(propertyName, "Batch Size")) { return true; }
		if (0 == aao.Compare(propertyName, "BrowsableSchemas") || 0 == aao.Compare(propertyName, "Browsable Schemas")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheConnection") || 0 == aao.Compare(propertyName, "Cache Connection")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheDriver") || 0 == aao.Compare(propertyName, "Cache Driver")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheLocation") || 0 == aao.Compare(propertyName, "Cache Location")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheMetadata") || 0 == aao.Compare(propertyName, "Cache Metadata")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheProvider") || 0 == aao.Compare(propertyName, "Cache Provider")) { return true; }
		if (0 == aao.Compare(propertyName, "CacheTolerance") || 0 == aao.Compare(propertyName, "Cache Tolerance")) { return true; }
		if (0 == aao.Compare(propertyName, "CallbackURL") || 0 == aao.Compare(propertyName, "Callback URL")) { return true; }
		// The acronym "COPY" stays uppercase in both spellings. Whether "Copy Conversion
		// Parameters" also matches is decided by aao.Compare's handling of case.
		if (0 == aao.Compare(propertyName, "COPYConversionParameters") || 0 == aao.Compare(propertyName, "COPY Conversion Parameters")) { return true; }
		// For a single-word name the two literals are identical, so the second compare repeats the
		// first. A miss here still costs two calls before moving on.
		if (0 == aao.Compare(propertyName, "Database") || 0 == aao.Compare(propertyName, "Database")) { return true; }
		if (0 == aao.Compare(propertyName, "DbGroups") || 0 == aao.Compare(propertyName, "Db Groups")) { return true; }
		if (0 == aao.Compare(propertyName, "DefaultDomain") || 0 == aao.Compare(propertyName, "Default Domain")) { return true; }
		if (0 == aao.Compare(propertyName, "EnableForeignKeyDetection") || 0 == aao.Compare(propertyName, "Enable Foreign Key Detection")) { return true; }
		if (0 == aao.Compare(propertyName, "FetchResultSetMetadata") || 0 == aao.Compare(propertyName, "Fetch Result Set Metadata")) { return true; }
		if (0 == aao.Compare(propertyName, "FirewallPassword") || 0 == aao.Compare(propertyName, "Firewall Password")) { return true; }
		if (0 == aao.Compare(propertyName, "FirewallPort") || 0 == aao.Compare(propertyName, "Firewall Port")) { return true; }
		if (0 == aao.Compare(propertyName, "FirewallServer") || 0 == aao.Compare(propertyName, "Firewall Server")) { return true; }
		if (0 == aao.Compare(propertyName, "FirewallType") || 0 == aao.Compare(propertyName, "Firewall Type")) { return true; }
		if (0 == aao.Compare(propertyName, "FirewallUser") || 0 == aao.Compare(propertyName, "Firewall User")) { return true; }
		if (0 == aao.Compare(propertyName, "IgnoredSchemas") || 0 == aao.Compare(propertyName, "Ignored Schemas")) { return true; }
		if (0 == aao.Compare(propertyName, "IncludeDualTable") || 0 == aao.Compare(propertyName, "Include Dual Table")) { return true; }
		if (0 == aao.Compare(propertyName, "IncludeTableTypes") || 0 == aao.Compare(propertyName, "Include Table Types")) { return true; }
		if (0 == aao.Compare(propertyName, "InitiateOAuth") || 0 == aao.Compare(propertyName, "Initiate OAuth")) { return true; }
		if (0 == aao.Compare(propertyName, "InsertMode") || 0 == aao.Compare(propertyName, "Insert Mode")) { return true; }
		if (0 == aao.Compare(propertyName, "IsServerless") || 0 == aao.Compare(propertyName, "Is Serverless")) { return true; }
		if (0 == aao.Compare(propertyName, "LimitKeySize") || 0 == aao.Compare(propertyName, "Limit Key Size")) { return true; }
		// "Location" and "CacheLocation" sit on separate lines. An input of "Cache Location"
		// matches only the spaced literal on that other line, not this one.
		if (0 == aao.Compare(propertyName, "Location") || 0 == aao.Compare(propertyName, "Location")) { return true; }
		if (0 == aao.Compare(propertyName, "Logfile") || 0 == aao.Compare(propertyName, "Logfile")) { return true; }
		if (0 == aao.Compare(propertyName, "LogModules") || 0 == aao.Compare(propertyName, "Log Modules")) { return true; }
		// The digit stays joined to its letters in the spaced form, giving "LZ4 Compression", not
		// "LZ 4 Compression".
		if (0 == aao.Compare(propertyName, "LZ4Compression") || 0 == aao.Compare(propertyName, "LZ4 Compression")) { return true; }
		if (0 == aao.Compare(propertyName, "MapBigintToVarchar") || 0 == aao.Compare(propertyName, "Map Bigint To Varchar")) { return true; }
		if (0 == aao.Compare(propertyName, "MapToInt") || 0 == aao.Compare(propertyName, "Map To Int")) { return true; }
		if (0 == aao.Compare(propertyName, "MapToLongVarchar") || 0 == aao.Compare(propertyName, "Map To Long Varchar")) { return true; }
		// "WVarchar" is kept as one word, so the spaced form is "Map To WVarchar" and not "Map To
		// W Varchar".
		if (0 == aao.Compare(propertyName, "MapToWVarchar") || 0 == aao.Compare(propertyName, "Map To WVarchar")) { return true; }
		if (0 == aao.Compare(propertyName, "MaximumColumnSize") || 0 == aao.Compare(propertyName, "Maximum Column Size")) { return true; }
		if (0 == aao.Compare(propertyName, "MaxLogFileCount") || 0 == aao.Compare(propertyName, "Max Log File Count")) { return true; }
		if (0 == aao.Compare(propertyName, "MaxLogFileSize") || 0 == aao.Compare(propertyName, "Max Log File Size")) { return true; }
		if (0 == aao.Compare(propertyName, "MaxRows") || 0 == aao.Compare(propertyName, "Max Rows")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthAccessToken") || 0 == aao.Compare(propertyName, "OAuth Access Token")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthClientId") || 0 == aao.Compare(propertyName, "OAuth Client Id")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthClientSecret") || 0 == aao.Compare(propertyName, "OAuth Client Secret")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthExpiresIn") || 0 == aao.Compare(propertyName, "OAuth Expires In")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthSettingsLocation") || 0 == aao.Compare(propertyName, "OAuth Settings Location")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthTokenTimestamp") || 0 == aao.Compare(propertyName, "OAuth Token Timestamp")) { return true; }
		if (0 == aao.Compare(propertyName, "OAuthVerifier") || 0 == aao.Compare(propertyName, "OAuth Verifier")) { return true; }
		// "Offline", "Other", "Password", "Port" and the other one-word names below this point
		// each accept only their single spelling. The spaced literal is the same string as the
		// compact one.
		if (0 == aao.Compare(propertyName, "Offline") || 0 == aao.Compare(propertyName, "Offline")) { return true; }
		if (0 == aao.Compare(propertyName, "Other") || 0 == aao.Compare(propertyName, "Other")) { return true; }
		if (0 == aao.Compare(propertyName, "Password") || 0 == aao.Compare(propertyName, "Password")) { return true; }
		if (0 == aao.Compare(propertyName, "PKCEVerifier") || 0 == aao.Compare(propertyName, "PKCE Verifier")) { return true; }
		if (0 == aao.Compare(propertyName, "Port") || 0 == aao.Compare(propertyName, "Port")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyAuthScheme") || 0 == aao.Compare(propertyName, "Proxy Auth Scheme")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyAutoDetect") || 0 == aao.Compare(propertyName, "Proxy Auto Detect")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyExceptions") || 0 == aao.Compare(propertyName, "Proxy Exceptions")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyPassword") || 0 == aao.Compare(propertyName, "Proxy Password")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyPort") || 0 == aao.Compare(propertyName, "Proxy Port")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyServer") || 0 == aao.Compare(propertyName, "Proxy Server")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxySSLType") || 0 == aao.Compare(propertyName, "Proxy SSL Type")) { return true; }
		if (0 == aao.Compare(propertyName, "ProxyUser") || 0 == aao.Compare(propertyName, "Proxy User")) { return true; }
		if (0 == aao.Compare(propertyName, "QueryPassthrough") || 0 == aao.Compare(propertyName, "Query Passthrough")) { return true; }
		if (0 == aao.Compare(propertyName, "Readonly") || 0 == aao.Compare(propertyName, "Readonly")) { return true; }
		// The spaced form splits "S3" out as its own word, giving "Redshift To S3 Role ARN".
		// "S3Bucket" and "S3BucketFolder" below follow the same pattern, as "S3 Bucket" and "S3
		// Bucket Folder".
		if (0 == aao.Compare(propertyName, "RedshiftToS3RoleARN") || 0 == aao.Compare(propertyName, "Redshift To S3 Role ARN")) { return true; }
		// "RTK" is a one-word entry, so both compares use the same literal.
		if (0 == aao.Compare(propertyName, "RTK") || 0 == aao.Compare(propertyName, "RTK")) { return true; }
		if (0 == aao.Compare(propertyName, "S3Bucket") || 0 == aao.Compare(propertyName, "S3 Bucket")) { return true; }
		if (0 == aao.Compare(propertyName, "S3BucketFolder") || 0 == aao.Compare(propertyName, "S3 Bucket Folder")) { return true; }
		if (0 == aao.Compare(propertyName, "Scope") || 0 == aao.Compare(propertyName, "Scope")) { return true; }
		if (0 == aao.Compare(propertyName, "Server") || 0 == aao.Compare(propertyName, "Server")) { return true; }
		// Nine SSH-prefixed names run from here through "SSHUser", with "UseSSH" listed further
		// down. Each keeps "SSH" as one word in its spaced form.
		if (0 == aao.Compare(propertyName, "SSHAuthMode") || 0 == aao.Compare(propertyName, "SSH Auth Mode")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHClientCert") || 0 == aao.Compare(propertyName, "SSH Client Cert")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHClientCertPassword") || 0 == aao.Compare(propertyName, "SSH Client Cert Password")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHClientCertSubject") || 0 == aao.Compare(propertyName, "SSH Client Cert Subject")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHClientCertType") || 0 == aao.Compare(propertyName, "SSH Client Cert Type")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHPassword") || 0 == aao.Compare(propertyName, "SSH Password")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHPort") || 0 == aao.Compare(propertyName, "SSH Port")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHServer") || 0 == aao.Compare(propertyName, "SSH Server")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHServerFingerprint") || 0 == aao.Compare(propertyName, "SSH Server Fingerprint")) { return true; }
		if (0 == aao.Compare(propertyName, "SSHUser") || 0 == aao.Compare(propertyName, "SSH User")) { return true; }
		// The SSL client and server certificate names follow the same split pattern as the SSH
		// ones, for example "SSL Client Cert Password".
		if (0 == aao.Compare(propertyName, "SSLClientCert") || 0 == aao.Compare(propertyName, "SSL Client Cert")) { return true; }
		if (0 == aao.Compare(propertyName, "SSLClientCertPassword") || 0 == aao.Compare(propertyName, "SSL Client Cert Password")) { return true; }
		if (0 == aao.Compare(propertyName, "SSLClientCertSubject") || 0 == aao.Compare(propertyName, "SSL Client Cert Subject")) { return true; }
		if (0 == aao.Compare(propertyName, "SSLClientCertType") || 0 == aao.Compare(propertyName, "SSL Client Cert Type")) { return true; }
		if (0 == aao.Compare(propertyName, "SSLServerCert") || 0 == aao.Compare(propertyName, "SSL Server Cert")) { return true; }
		// The literals spell "Url" here and "URL" on the next line and in "CallbackURL". Which
		// caller casings are accepted depends on aao.Compare.
		if (0 == aao.Compare(propertyName, "SSOExchangeUrl") || 0 == aao.Compare(propertyName, "SSO Exchange Url")) { return true; }
		if (0 == aao.Compare(propertyName, "SSOLoginURL") || 0 == aao.Compare(propertyName, "SSO Login URL")) { return true; }
		if (0 == aao.Compare(propertyName, "SSOProperties") || 0 == aao.Compare(propertyName, "SSO Properties")) { return true; }
		if (0 == aao.Compare(propertyName, "StripOutNulls") || 0 == aao.Compare(propertyName, "Strip Out Nulls")) { return true; }
		if (0 == aao.Compare(propertyName, "Tables") || 0 == aao.Compare(propertyName, "Tables")) { return true; }
		if (0 == aao.Compare(propertyName, "Timeout") || 0 == aao.Compare(propertyName, "Timeout")) { return true; }
		// "TimeZone" splits into "Time Zone", while "Timeout" on the line above stays one word.
		if (0 == aao.Compare(propertyName, "TimeZone") || 0 == aao.Compare(propertyName, "Time Zone")) { return true; }
		if (0 == aao.Compare(propertyName, "UpperCaseIdentifiers") || 0 == aao.Compare(propertyName, "Upper Case Identifiers")) { return true; }
		if (0 == aao.Compare(propertyName, "User") || 0 == aao.Compare(propertyName, "User")) { return true; }
		if (0 == aao.Compare(propertyName, "UseSSH") || 0 == aao.Compare(propertyName, "Use SSH")) { return true; }
		if (0 == aao.Compare(propertyName, "UseSSL") || 0 == aao.Compare(propertyName, "Use SSL")) { return true; }
		// "UID" stays one word, giving "Use UID For Staging".
		if (0 == aao.Compare(propertyName, "UseUIDForStaging") || 0 == aao.Compare(propertyName, "Use UID For Staging")) { return true; }
		if (0 == aao.Compare(propertyName, "Verbosity") || 0 == aao.Compare(propertyName, "Verbosity")) { return true; }
		if (0 == aao.Compare(propertyName, "Views") || 0 == aao.Compare(propertyName, "Views")) { return true; }
		// Last entry. Because of the alphabetical order, a new name starting after "Visibility"
		// goes below this line.
		if (0 == aao.Compare(propertyName, "Visibility") || 0 == aao.Compare(propertyName, "Visibility")) { return true; }
		// Reached only after all 108 lines miss. Each of those lines runs both compares, so an
		// unknown name costs 216 aao.Compare calls before J returns false.
		return false;
	}
  }
}
