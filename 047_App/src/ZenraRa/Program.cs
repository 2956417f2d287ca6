/*
 * Overrides DbConnectionStringBuilder.Remove for an Excel connection-string builder in which each
 * listed setting is held twice: as an entry in the base key/value dictionary and as a typed
 * backing field. Remove keeps the two in step. It first looks for a hidden key in
 * UndocumentedProperties under a normalized form. It then matches the raw key against the display
 * names through _comparer. A field goes back to its default only when the base dictionary really
 * drops the entry. A name that matches no branch changes neither the base dictionary nor any
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing;

namespace ZenraRa {
    using System;
	using System.IO;
	using System.IO.Compression;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data.Common;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Net.Sockets;
	using System.Runtime;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Security.Authentication;
	using System.Security.Cryptography.X509Certificates;
	using System.Threading;
	using System.Web;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Xml.Serialization;

	public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder    {
		/// <summary>
		/// A hidden key is dropped from UndocumentedProperties first and gives true. For any other key:
		/// Removes a setting by its display name and puts its backing field back to the value
		/// written in its branch. Returns true only when the name is one of the listed settings and
		/// the base dictionary held it. In every other case nothing changes and false is returned.
		/// </summary>
		public override bool Remove(string key) {
			// The lookup key is normalized first: every match of regex is replaced with nothing,
			// and the rest is lowercased with the invariant culture, so letter case that survives
			// the replace does not matter here. The named branches below compare the raw key
			// instead. Because this check runs first, a key whose normalized form is held in
			// UndocumentedProperties returns true at this point and never reaches base.Remove or a
			// backing field.
			if(UndocumentedProperties.Remove(regex.Replace(key, string.Empty).ToLowerInvariant())) {
				// Returning here skips the base dictionary entirely, so a hidden key is taken only
				// out of UndocumentedProperties.
				return true;
			}
			// _comparer reports a match as 0. The branches form one else-if chain, so at most one
			// listed name is acted on per call. The chain's order would only matter if the
			// comparer judged two listed names equal.
			if(0 == _comparer.Compare(key, "Access Key")) {
				// base.Remove runs first and gates the reset. If the dictionary held no such entry
				// it returns false, the field keeps its current value, and control drops to the
				// final return false.
				if(base.Remove(key)) {
					// Text settings such as this one go back to the empty string, not null, so
					// code that reads the field after a removal gets "" rather than a null
					// reference.
					_AccessKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Allow Formula")) {
				if(base.Remove(key)) {
					// Boolean settings do not all reset to false. This one returns to true, as do
					// Buffer Changes, Include Custom Names, OAuth Include Callback URL, Proxy Auto
					// Detect, Recalculate and Use Virtual Hosting, so read each branch before
					// assuming a default.
					_AllowFormula = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Auth Key")) {
				if(base.Remove(key)) {
					_AuthKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Auth Scheme")) {
				if(base.Remove(key)) {
					// Settings limited to a set of choices reset to a named choice ("None" here)
					// rather than to empty text. The casing of each default string differs between
					// settings and is kept exactly as written.
					_AuthScheme = "None";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Auth Token")) {
				if(base.Remove(key)) {
					_AuthToken = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Auto Cache")) {
				if(base.Remove(key)) {
					_AutoCache = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Access Key")) {
				if(base.Remove(key)) {
					_AWSAccessKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Principal ARN")) {
				if(base.Remove(key)) {
					_AWSPrincipalARN = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Region")) {
				if(base.Remove(key)) {
					// The region default is the single uppercase word NORTHERNVIRGINIA, stored as
					// text rather than as an enum value.
					_AWSRegion = "NORTHERNVIRGINIA";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Role ARN")) {
				if(base.Remove(key)) {
					_AWSRoleARN = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Secret Key")) {
				if(base.Remove(key)) {
					_AWSSecretKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "AWS Session Token")) {
				if(base.Remove(key)) {
					_AWSSessionToken = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Azure Access Key")) {
				if(base.Remove(key)) {
					_AzureAccessKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Azure Environment")) {
				if(base.Remove(key)) {
					// Azure Environment falls back to "GLOBAL" rather than to empty text.
					_AzureEnvironment = "GLOBAL";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Azure Shared Access Signature")) {
				if(base.Remove(key)) {
					_AzureSharedAccessSignature = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Azure Storage Account")) {
				if(base.Remove(key)) {
					_AzureStorageAccount = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Azure Tenant")) {
				if(base.Remove(key)) {
					_AzureTenant = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Browsable Schemas")) {
				if(base.Remove(key)) {
					_BrowsableSchemas = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Buffer Changes")) {
				if(base.Remove(key)) {
					// Buffer Changes is one of the boolean settings whose default is true.
					_BufferChanges = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Cache Connection")) {
				if(base.Remove(key)) {
					_CacheConnection = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Cache Location")) {
				if(base.Remove(key)) {
					// The default cache folder keeps %APPDATA% as literal characters. Nothing in
					// this method expands the environment variable, so after removal the field
					// holds the token itself. Location and OAuth Settings Location follow the same
					// pattern.
					_CacheLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Cache Metadata")) {
				if(base.Remove(key)) {
					_CacheMetadata = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Cache Provider")) {
				if(base.Remove(key)) {
					_CacheProvider = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Cache Tolerance")) {
				if(base.Remove(key)) {
					// Cache Tolerance resets to 600. The unit is not stated in this method, so
					// check where _CacheTolerance is read before changing the number.
					_CacheTolerance = 600;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Callback URL")) {
				if(base.Remove(key)) {
					_CallbackURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Charset")) {
				if(base.Remove(key)) {
					// Charset is restored to the text "UTF-8", not to an Encoding object.
					_Charset = "UTF-8";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Client Culture")) {
				if(base.Remove(key)) {
					_ClientCulture = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Connection Type")) {
				if(base.Remove(key)) {
					_ConnectionType = "Auto";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Culture")) {
				if(base.Remove(key)) {
					_Culture = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Custom Headers")) {
				if(base.Remove(key)) {
					_CustomHeaders = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Custom Url Params")) {
				if(base.Remove(key)) {
					_CustomUrlParams = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Define Tables")) {
				if(base.Remove(key)) {
					_DefineTables = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Empty Value Mode")) {
				if(base.Remove(key)) {
					// Empty Value Mode resets to "ReadAsEmpty". Null Value Mode below resets to
					// "ReadAsNull", so the two modes have separate defaults.
					_EmptyValueMode = "ReadAsEmpty";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Enable Ole Db Compatibility")) {
				if(base.Remove(key)) {
					_EnableOleDbCompatibility = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Excel File")) {
				if(base.Remove(key)) {
					_ExcelFile = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Firewall Password")) {
				if(base.Remove(key)) {
					_FirewallPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Firewall Port")) {
				if(base.Remove(key)) {
					// Firewall Port resets to 0, while Proxy Port resets to 80, so the two port
					// fields do not share a default.
					_FirewallPort = 0;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Firewall Server")) {
				if(base.Remove(key)) {
					_FirewallServer = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Firewall Type")) {
				if(base.Remove(key)) {
					// Firewall Type returns to "NONE" in uppercase. Auth Scheme above uses "None",
					// so any comparison of these strings must respect each one's own casing.
					_FirewallType = "NONE";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Firewall User")) {
				if(base.Remove(key)) {
					_FirewallUser = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Has Cross Sheet References")) {
				if(base.Remove(key)) {
					_HasCrossSheetReferences = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Header")) {
				if(base.Remove(key)) {
					// Header is assigned the text "true", not the bool value true used for boolean
					// settings elsewhere, so code reading _Header must compare it as a string.
					_Header = "true";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Ignore Calc Error")) {
				if(base.Remove(key)) {
					_IgnoreCalcError = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Include Custom Names")) {
				if(base.Remove(key)) {
					_IncludeCustomNames = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Include Dropbox Team Resources")) {
				if(base.Remove(key)) {
					_IncludeDropboxTeamResources = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Initiate OAuth")) {
				if(base.Remove(key)) {
					// Initiate OAuth resets to "OFF". OAuth Version further down resets to
					// "Disabled", so the two switches use different words for their default.
					_InitiateOAuth = "OFF";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos KDC")) {
				if(base.Remove(key)) {
					_KerberosKDC = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos Keytab File")) {
				if(base.Remove(key)) {
					_KerberosKeytabFile = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos Realm")) {
				if(base.Remove(key)) {
					_KerberosRealm = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos Service KDC")) {
				if(base.Remove(key)) {
					_KerberosServiceKDC = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos Service Realm")) {
				if(base.Remove(key)) {
					_KerberosServiceRealm = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos SPN")) {
				if(base.Remove(key)) {
					_KerberosSPN = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Kerberos Ticket Cache")) {
				if(base.Remove(key)) {
					_KerberosTicketCache = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Location")) {
				if(base.Remove(key)) {
					// Location defaults to a Schema folder under the same %APPDATA% path as Cache
					// Location, again left unexpanded.
					_Location = "%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Logfile")) {
				if(base.Remove(key)) {
					_Logfile = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Log Modules")) {
				if(base.Remove(key)) {
					_LogModules = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Maximum Column Size")) {
				if(base.Remove(key)) {
					// Maximum Column Size resets to 16000.
					_MaximumColumnSize = 16000;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Max Log File Count")) {
				if(base.Remove(key)) {
					// Max Log File Count resets to -1, not 0. Max Rows below uses the same -1.
					_MaxLogFileCount = -1;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Max Log File Size")) {
				if(base.Remove(key)) {
					// Max Log File Size keeps its default as the text "100MB", with the unit
					// inside the string rather than as a byte count.
					_MaxLogFileSize = "100MB";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Max Rows")) {
				if(base.Remove(key)) {
					_MaxRows = -1;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "MFA Serial Number")) {
				if(base.Remove(key)) {
					_MFASerialNumber = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "MFA Token")) {
				if(base.Remove(key)) {
					_MFAToken = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Null Value Mode")) {
				if(base.Remove(key)) {
					_NullValueMode = "ReadAsNull";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Null Values")) {
				if(base.Remove(key)) {
					_NullValues = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Access Token")) {
				if(base.Remove(key)) {
					_OAuthAccessToken = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Access Token Secret")) {
				if(base.Remove(key)) {
					_OAuthAccessTokenSecret = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Access Token URL")) {
				if(base.Remove(key)) {
					_OAuthAccessTokenURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Authorization URL")) {
				if(base.Remove(key)) {
					_OAuthAuthorizationURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Client Id")) {
				if(base.Remove(key)) {
					_OAuthClientId = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Client Secret")) {
				if(base.Remove(key)) {
					_OAuthClientSecret = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Expires In")) {
				if(base.Remove(key)) {
					_OAuthExpiresIn = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Grant Type")) {
				if(base.Remove(key)) {
					// OAuth Grant Type returns to "CODE".
					_OAuthGrantType = "CODE";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Include Callback URL")) {
				if(base.Remove(key)) {
					_OAuthIncludeCallbackURL = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Cert")) {
				if(base.Remove(key)) {
					_OAuthJWTCert = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Cert Password")) {
				if(base.Remove(key)) {
					_OAuthJWTCertPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Cert Subject")) {
				if(base.Remove(key)) {
					// Certificate subject settings reset to "*" rather than to empty text. The SSH
					// and SSL client certificate subjects below do the same.
					_OAuthJWTCertSubject = "*";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Cert Type")) {
				if(base.Remove(key)) {
					// The OAuth JWT and SSL client certificate types reset to "USER". The SSH
					// client certificate type resets to "PEMKEY_FILE" instead.
					_OAuthJWTCertType = "USER";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Issuer")) {
				if(base.Remove(key)) {
					_OAuthJWTIssuer = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth JWT Subject")) {
				if(base.Remove(key)) {
					_OAuthJWTSubject = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Params")) {
				if(base.Remove(key)) {
					_OAuthParams = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Password Grant Mode")) {
				if(base.Remove(key)) {
					// OAuth Password Grant Mode resets to "Post", in mixed case.
					_OAuthPasswordGrantMode = "Post";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Refresh Token")) {
				if(base.Remove(key)) {
					_OAuthRefreshToken = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Refresh Token URL")) {
				if(base.Remove(key)) {
					_OAuthRefreshTokenURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Request Token URL")) {
				if(base.Remove(key)) {
					_OAuthRequestTokenURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Settings Location")) {
				if(base.Remove(key)) {
					// The OAuth settings file path keeps %APPDATA% unexpanded, just like the cache
					// and schema paths.
					_OAuthSettingsLocation = "%APPDATA%\\EvdeFen\\Excel Data Provider\\OAuthSettings.txt";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Token Timestamp")) {
				if(base.Remove(key)) {
					_OAuthTokenTimestamp = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Verifier")) {
				if(base.Remove(key)) {
					_OAuthVerifier = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "OAuth Version")) {
				if(base.Remove(key)) {
					_OAuthVersion = "Disabled";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Offline")) {
				if(base.Remove(key)) {
					_Offline = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Oracle Namespace")) {
				if(base.Remove(key)) {
					_OracleNamespace = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Orientation")) {
				if(base.Remove(key)) {
					// Orientation returns to "Vertical".
					_Orientation = "Vertical";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Other")) {
				if(base.Remove(key)) {
					_Other = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Password")) {
				if(base.Remove(key)) {
					// Password, like the other credential-style settings in this chain, resets to
					// the empty string once its entry leaves the base dictionary.
					_Password = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Project Id")) {
				if(base.Remove(key)) {
					_ProjectId = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Auth Scheme")) {
				if(base.Remove(key)) {
					// Proxy Auth Scheme resets to "BASIC". Proxy SSL Type resets to "AUTO" a few
					// branches later.
					_ProxyAuthScheme = "BASIC";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Auto Detect")) {
				if(base.Remove(key)) {
					_ProxyAutoDetect = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Exceptions")) {
				if(base.Remove(key)) {
					_ProxyExceptions = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Password")) {
				if(base.Remove(key)) {
					_ProxyPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Port")) {
				if(base.Remove(key)) {
					// Proxy Port resets to 80, unlike Firewall Port's 0.
					_ProxyPort = 80;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy Server")) {
				if(base.Remove(key)) {
					_ProxyServer = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy SSL Type")) {
				if(base.Remove(key)) {
					_ProxySSLType = "AUTO";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Proxy User")) {
				if(base.Remove(key)) {
					_ProxyUser = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Pseudo Columns")) {
				if(base.Remove(key)) {
					_PseudoColumns = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Readonly")) {
				if(base.Remove(key)) {
					// Readonly returns to false, so removing it restores the non-readonly default.
					_Readonly = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Recalculate")) {
				if(base.Remove(key)) {
					_Recalculate = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Region")) {
				if(base.Remove(key)) {
					_Region = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Row Scan Depth")) {
				if(base.Remove(key)) {
					// Row Scan Depth resets to 15.
					_RowScanDepth = 15;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "RTK")) {
				if(base.Remove(key)) {
					_RTK = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Scope")) {
				if(base.Remove(key)) {
					_Scope = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Secret Key")) {
				if(base.Remove(key)) {
					_SecretKey = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Share Point Edition")) {
				if(base.Remove(key)) {
					// Share Point Edition resets to "SharePointOnline".
					_SharePointEdition = "SharePointOnline";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Show Empty Rows")) {
				if(base.Remove(key)) {
					_ShowEmptyRows = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Skip Top")) {
				if(base.Remove(key)) {
					// Skip Top resets to 0.
					_SkipTop = 0;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Auth Mode")) {
				if(base.Remove(key)) {
					// SSH Auth Mode resets to "Password".
					_SSHAuthMode = "Password";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Client Cert")) {
				if(base.Remove(key)) {
					_SSHClientCert = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Client Cert Password")) {
				if(base.Remove(key)) {
					_SSHClientCertPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Client Cert Subject")) {
				if(base.Remove(key)) {
					_SSHClientCertSubject = "*";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Client Cert Type")) {
				if(base.Remove(key)) {
					// The SSH client certificate type defaults to "PEMKEY_FILE", which differs
					// from the "USER" default of the SSL and OAuth JWT certificate types.
					_SSHClientCertType = "PEMKEY_FILE";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH Password")) {
				if(base.Remove(key)) {
					_SSHPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSH User")) {
				if(base.Remove(key)) {
					_SSHUser = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Client Cert")) {
				if(base.Remove(key)) {
					_SSLClientCert = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Client Cert Password")) {
				if(base.Remove(key)) {
					_SSLClientCertPassword = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Client Cert Subject")) {
				if(base.Remove(key)) {
					_SSLClientCertSubject = "*";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Client Cert Type")) {
				if(base.Remove(key)) {
					_SSLClientCertType = "USER";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Mode")) {
				if(base.Remove(key)) {
					// SSL Mode returns to "AUTOMATIC", in uppercase.
					_SSLMode = "AUTOMATIC";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSL Server Cert")) {
				if(base.Remove(key)) {
					_SSLServerCert = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSO Login URL")) {
				if(base.Remove(key)) {
					_SSOLoginURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "SSO Properties")) {
				if(base.Remove(key)) {
					_SSOProperties = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Storage Base URL")) {
				if(base.Remove(key)) {
					_StorageBaseURL = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Tables")) {
				if(base.Remove(key)) {
					_Tables = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Timeout")) {
				if(base.Remove(key)) {
					// Worked example: after Timeout has been set to 30, Remove("Timeout") drops
					// the entry, sets _Timeout to 60 and returns true. A second Remove("Timeout")
					// finds no entry, so base.Remove returns false, _Timeout stays 60, and the
					// method ends at the final return false.
					_Timeout = 60;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Type Detection Scheme")) {
				if(base.Remove(key)) {
					// Type Detection Scheme resets to "ColumnFormat".
					_TypeDetectionScheme = "ColumnFormat";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "URI")) {
				if(base.Remove(key)) {
					_URI = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Use Fast Insert")) {
				if(base.Remove(key)) {
					_UseFastInsert = false;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "User")) {
				if(base.Remove(key)) {
					_User = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "User Defined Views")) {
				if(base.Remove(key)) {
					_UserDefinedViews = "";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Use Virtual Hosting")) {
				if(base.Remove(key)) {
					// Use Virtual Hosting is another boolean setting that defaults to true.
					_UseVirtualHosting = true;
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Verbosity")) {
				if(base.Remove(key)) {
					// Verbosity is kept as the text "1", not as an integer.
					_Verbosity = "1";
					return true;
				}
			} else if(0 == _comparer.Compare(key, "Views")) {
				if(base.Remove(key)) {
					_Views = "";
					return true;
				}
			} else {
				// A key that matches none of the listed names returns false here without calling
				// base.Remove, so an entry held in the base dictionary under any other name stays
				// where it is.
				return false;
			}
			// Reached only when a listed name matched but base.Remove returned false because the
			// entry was absent. In that case the backing field keeps whatever value it already
			// had.
			return false;
		}
    }
}
