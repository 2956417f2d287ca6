/*
 * Maps one connection-string keyword and its value onto the matching typed property of the
 * builder. The key is normalized first: whatever the `regex` field matches is removed and the
 * result is lowercased invariantly. It is then compared through `_comparer` against a fixed chain
 * of lowercase keywords, and the first hit converts the value with `System.Convert`, calls that
 * property's setter and returns true. A key that matches no named keyword can still be kept as
 * text in `UndocumentedProperties`, provided it is listed in `ProviderUndocumentedPropertyList` or
 * starts with `_persist_`; any other key yields false. Conversion errors are not caught, so they
 * reach the caller as exceptions rather than as a false result.
 */
using System;
using System.Data.Common;
namespace ZenraRa
{
  public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Returns true when the key was recognized and the value stored, and false only when the key
    /// is neither a named keyword nor eligible for `UndocumentedProperties`, in which case nothing
    /// on the builder changes. A recognized key whose value cannot be converted throws from
    /// `Convert` before the setter runs, so the property keeps whatever value it had before. For
    /// example, "abc" for an integer keyword throws `FormatException` and leaves the property as it
    /// was.
    /// </summary>
    bool TrySetValue(string key, object value) {
		// Normalization happens once, so every comparison below and the final dictionary lookup
		// all use the same text. Whatever the pattern matches is deleted rather than replaced with
		// a separator. `ToLowerInvariant` makes the result independent of the current culture.
		// Because every literal below is lowercase, this lowercasing is what lets "Location" and
		// "LOCATION" both reach the "location" branch.
		key = regex.Replace(key, string.Empty).ToLowerInvariant();
		// Every branch follows one shape: `Compare` returning 0 counts as a match, the value is
		// converted to the property's type, the setter runs and the method returns at once. At
		// most one property is therefore set per call. `Convert.ToString` turns a null value into
		// an empty string rather than null, so string properties receive "" for null input.
		if (_comparer.Compare(key, "accesskey") == 0) {
			// Text values are copied as they come, without trimming or validation, so leading or
			// trailing spaces in the value stay part of the stored key.
			this.AccessKey = Convert.ToString(value);
			return true;
		}
		// `Convert.ToBoolean` accepts a bool, a number (any nonzero value is true, 0 is false) or
		// the text "true"/"false" in any letter case. Text such as "yes" or "1" throws
		// `FormatException`. A null value becomes false.
		if (_comparer.Compare(key, "aggregatefiles") == 0) {
			this.AggregateFiles = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "apikey") == 0) {
			this.ApiKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "authkey") == 0) {
			this.AuthKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "authscheme") == 0) {
			this.AuthScheme = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "authtoken") == 0) {
			this.AuthToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "autocache") == 0) {
			this.AutoCache = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "awsaccesskey") == 0) {
			this.AWSAccessKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awscredentialsfile") == 0) {
			this.AWSCredentialsFile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awscredentialsfileprofile") == 0) {
			this.AWSCredentialsFileProfile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsprincipalarn") == 0) {
			this.AWSPrincipalARN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsregion") == 0) {
			this.AWSRegion = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsrolearn") == 0) {
			this.AWSRoleARN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awssecretkey") == 0) {
			this.AWSSecretKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awssessiontoken") == 0) {
			this.AWSSessionToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azureaccesskey") == 0) {
			this.AzureAccessKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azureenvironment") == 0) {
			this.AzureEnvironment = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azuresharedaccesssignature") == 0) {
			this.AzureSharedAccessSignature = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azurestorageaccount") == 0) {
			this.AzureStorageAccount = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azuretenant") == 0) {
			this.AzureTenant = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "batchnamingconvention") == 0) {
			this.BatchNamingConvention = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "browsableschemas") == 0) {
			this.BrowsableSchemas = Convert.ToString(value);
			return true;
		}
		// The value is kept as one string, so any structure inside it is left for the code that
		// later reads `CacheConnection`.
		if (_comparer.Compare(key, "cacheconnection") == 0) {
			this.CacheConnection = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachelocation") == 0) {
			this.CacheLocation = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachemetadata") == 0) {
			this.CacheMetadata = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "cacheprovider") == 0) {
			this.CacheProvider = Convert.ToString(value);
			return true;
		}
		// Integer keywords go through `Convert.ToInt32`: "600" parses to 600 and a null value
		// becomes 0. Text like "10s" throws `FormatException`, and a number outside the Int32
		// range, such as 3000000000, throws `OverflowException`. A floating-point value is rounded
		// to the nearest integer, with halves going to the even neighbour, so 2.5 becomes 2 and
		// 3.5 becomes 4.
		if (_comparer.Compare(key, "cachetolerance") == 0) {
			this.CacheTolerance = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "callbackurl") == 0) {
			this.CallbackURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "charset") == 0) {
			this.Charset = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "clientculture") == 0) {
			this.ClientCulture = Convert.ToString(value);
			return true;
		}
		// This value is stored as text: an integer 12 arrives as "12". No parsing or range check
		// happens at this point.
		if (_comparer.Compare(key, "columncount") == 0) {
			this.ColumnCount = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "connectiontype") == 0) {
			this.ConnectionType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "createbatchfolder") == 0) {
			this.CreateBatchFolder = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "culture") == 0) {
			this.Culture = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "customheaders") == 0) {
			this.CustomHeaders = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "customurlparams") == 0) {
			this.CustomUrlParams = Convert.ToString(value);
			return true;
		}
		// Also kept as text, so "5" is stored as "5" and a non-numeric value is accepted here
		// without error.
		if (_comparer.Compare(key, "directoryretrievaldepth") == 0) {
			this.DirectoryRetrievalDepth = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "excludefileextensions") == 0) {
			this.ExcludeFileExtensions = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "excludefiles") == 0) {
			this.ExcludeFiles = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "extendedproperties") == 0) {
			this.ExtendedProperties = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewallpassword") == 0) {
			this.FirewallPassword = Convert.ToString(value);
			return true;
		}
		// A port given as "8080" parses to 8080. No port-range check is made here, so 0 or 70000
		// are stored as they stand.
		if (_comparer.Compare(key, "firewallport") == 0) {
			this.FirewallPort = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "firewallserver") == 0) {
			this.FirewallServer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewalltype") == 0) {
			this.FirewallType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewalluser") == 0) {
			this.FirewallUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "fmt") == 0) {
			this.FMT = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "generateschemafiles") == 0) {
			this.GenerateSchemaFiles = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ignoreblankrows") == 0) {
			this.IgnoreBlankRows = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "ignoreincompleterows") == 0) {
			this.IgnoreIncompleteRows = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includecolumnheaders") == 0) {
			this.IncludeColumnHeaders = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includedropboxteamresources") == 0) {
			this.IncludeDropboxTeamResources = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includeemptyheaders") == 0) {
			this.IncludeEmptyHeaders = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includefiles") == 0) {
			this.IncludeFiles = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "includesubdirectories") == 0) {
			this.IncludeSubdirectories = Convert.ToBoolean(value);
			return true;
		}
		// Stored as text, so whatever mode name is supplied is accepted unchanged and not compared
		// against a list here.
		if (_comparer.Compare(key, "initiateoauth") == 0) {
			this.InitiateOAuth = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "insertmode") == 0) {
			this.InsertMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberoskdc") == 0) {
			this.KerberosKDC = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberoskeytabfile") == 0) {
			this.KerberosKeytabFile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosrealm") == 0) {
			this.KerberosRealm = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosservicekdc") == 0) {
			this.KerberosServiceKDC = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosservicerealm") == 0) {
			this.KerberosServiceRealm = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosspn") == 0) {
			this.KerberosSPN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosticketcache") == 0) {
			this.KerberosTicketCache = Convert.ToString(value);
			return true;
		}
		// The keyword literals are all distinct, so branch order does not change which property a
		// key reaches. It only changes how many comparisons run: a key near the end, such as
		// "views", is compared against every earlier literal first.
		if (_comparer.Compare(key, "location") == 0) {
			this.Location = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "logfile") == 0) {
			this.Logfile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "logmodules") == 0) {
			this.LogModules = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "maxcelllength") == 0) {
			this.MaxCellLength = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
			this.MaximumColumnSize = Convert.ToInt32(value);
			return true;
		}
		// `MaxLogFileCount` is parsed as Int32, so "10" gives 10 but text with a suffix throws.
		if (_comparer.Compare(key, "maxlogfilecount") == 0) {
			this.MaxLogFileCount = Convert.ToInt32(value);
			return true;
		}
		// `MaxLogFileSize` is kept as text, so a value with a suffix passes through unchanged.
		if (_comparer.Compare(key, "maxlogfilesize") == 0) {
			this.MaxLogFileSize = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "maxrows") == 0) {
			this.MaxRows = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "metadatadiscoveryuri") == 0) {
			this.MetadataDiscoveryURI = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "mfaserialnumber") == 0) {
			this.MFASerialNumber = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "mfatoken") == 0) {
			this.MFAToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "nullvalues") == 0) {
			this.NullValues = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
			this.OAuthAccessToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
			this.OAuthAccessTokenSecret = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthaccesstokenurl") == 0) {
			this.OAuthAccessTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthauthorizationurl") == 0) {
			this.OAuthAuthorizationURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthclientid") == 0) {
			this.OAuthClientId = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthclientsecret") == 0) {
			this.OAuthClientSecret = Convert.ToString(value);
			return true;
		}
		// Stored as text like `OAuthTokenTimestamp` below, so "3600" stays the string "3600" with
		// no numeric parsing here.
		if (_comparer.Compare(key, "oauthexpiresin") == 0) {
			this.OAuthExpiresIn = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthgranttype") == 0) {
			this.OAuthGrantType = Convert.ToString(value);
			return true;
		}
		// This keyword is boolean, unlike the OAuth keywords around it. "false" parses, but an
		// empty string throws `FormatException`.
		if (_comparer.Compare(key, "oauthincludecallbackurl") == 0) {
			this.OAuthIncludeCallbackURL = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcert") == 0) {
			this.OAuthJWTCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcertpassword") == 0) {
			this.OAuthJWTCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcertsubject") == 0) {
			this.OAuthJWTCertSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcerttype") == 0) {
			this.OAuthJWTCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtissuer") == 0) {
			this.OAuthJWTIssuer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtsubject") == 0) {
			this.OAuthJWTSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthparams") == 0) {
			this.OAuthParams = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthpasswordgrantmode") == 0) {
			this.OAuthPasswordGrantMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
			this.OAuthRefreshToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthrefreshtokenurl") == 0) {
			this.OAuthRefreshTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthrequesttokenurl") == 0) {
			this.OAuthRequestTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
			this.OAuthSettingsLocation = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
			this.OAuthTokenTimestamp = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthverifier") == 0) {
			this.OAuthVerifier = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthversion") == 0) {
			this.OAuthVersion = Convert.ToString(value);
			return true;
		}
		// A string value must spell "true" or "false", in any letter case, to be accepted here.
		if (_comparer.Compare(key, "offline") == 0) {
			this.Offline = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "oraclenamespace") == 0) {
			this.OracleNamespace = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "other") == 0) {
			this.Other = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "pagesize") == 0) {
			this.Pagesize = Convert.ToInt32(value);
			return true;
		}
		// Kept verbatim as text. A null value becomes "" and overwrites any password set earlier,
		// because the assignment runs regardless of the previous value.
		if (_comparer.Compare(key, "password") == 0) {
			this.Password = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "pathseparator") == 0) {
			this.PathSeparator = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "projectid") == 0) {
			this.ProjectId = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyauthscheme") == 0) {
			this.ProxyAuthScheme = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyautodetect") == 0) {
			this.ProxyAutoDetect = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyexceptions") == 0) {
			this.ProxyExceptions = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxypassword") == 0) {
			this.ProxyPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyport") == 0) {
			this.ProxyPort = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyserver") == 0) {
			this.ProxyServer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyssltype") == 0) {
			this.ProxySSLType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyuser") == 0) {
			this.ProxyUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "pseudocolumns") == 0) {
			this.PseudoColumns = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "pushemptyvaluesasnull") == 0) {
			this.PushEmptyValuesAsNull = Convert.ToBoolean(value);
			return true;
		}
		// Stored as a whole string rather than a single character, so an empty or multi-character
		// value is accepted here unchanged.
		if (_comparer.Compare(key, "quotecharacter") == 0) {
			this.QuoteCharacter = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "quoteescapecharacter") == 0) {
			this.QuoteEscapeCharacter = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "readonly") == 0) {
			this.Readonly = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "region") == 0) {
			this.Region = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "rowdelimiter") == 0) {
			this.RowDelimiter = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "rowscandepth") == 0) {
			this.RowScanDepth = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "rtk") == 0) {
			this.RTK = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "schemainilocation") == 0) {
			this.SchemaIniLocation = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "scope") == 0) {
			this.Scope = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "secretkey") == 0) {
			this.SecretKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "serversideencryption") == 0) {
			this.ServerSideEncryption = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sharepointedition") == 0) {
			this.SharePointEdition = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "simpleuploadlimit") == 0) {
			this.SimpleUploadLimit = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "skipheadercomments") == 0) {
			this.SkipHeaderComments = Convert.ToBoolean(value);
			return true;
		}
		// Negative numbers parse without complaint: "-1" becomes -1, and nothing here rejects it.
		if (_comparer.Compare(key, "skiptop") == 0) {
			this.SkipTop = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "sshauthmode") == 0) {
			this.SSHAuthMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcert") == 0) {
			this.SSHClientCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcertpassword") == 0) {
			this.SSHClientCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcertsubject") == 0) {
			this.SSHClientCertSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcerttype") == 0) {
			this.SSHClientCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshpassword") == 0) {
			this.SSHPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshuser") == 0) {
			this.SSHUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcert") == 0) {
			this.SSLClientCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
			this.SSLClientCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
			this.SSLClientCertSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcerttype") == 0) {
			this.SSLClientCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslmode") == 0) {
			this.SSLMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslservercert") == 0) {
			this.SSLServerCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ssologinurl") == 0) {
			this.SSOLoginURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ssoproperties") == 0) {
			this.SSOProperties = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "storagebaseurl") == 0) {
			this.StorageBaseURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "tables") == 0) {
			this.Tables = Convert.ToString(value);
			return true;
		}
		// "30" gives 30. The string "30.5" throws `FormatException` because Int32 string parsing
		// accepts no fractional part, whereas a double 30.5 is rounded to 30.
		if (_comparer.Compare(key, "timeout") == 0) {
			this.Timeout = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "trimspaces") == 0) {
			this.TrimSpaces = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "truncateoninserts") == 0) {
			this.TruncateOnInserts = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "typedetectionscheme") == 0) {
			this.TypeDetectionScheme = Convert.ToString(value);
			return true;
		}
		// A branch needs `Compare` to return 0 for the whole key, so "user" does not catch
		// "userdefinedviews" or "userownumbers". Those keys have branches of their own below.
		if (_comparer.Compare(key, "uri") == 0) {
			this.URI = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "user") == 0) {
			this.User = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "userdefinedviews") == 0) {
			this.UserDefinedViews = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "userownumbers") == 0) {
			this.UseRowNumbers = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "usevirtualhosting") == 0) {
			this.UseVirtualHosting = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "verbosity") == 0) {
			this.Verbosity = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "views") == 0) {
			this.Views = Convert.ToString(value);
			return true;
		}
		// Reached only after every named keyword has failed to match. A key that is in
		// `ProviderUndocumentedPropertyList` but also names a property above therefore always goes
		// to that property. The `_persist_` test runs on the normalized key, so the prefix is only
		// seen if it survives the regex removal and lowercasing.
		if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
			// Checking `ContainsKey` first means a repeated key overwrites its earlier entry
			// instead of calling `Add` a second time, so the last value given for a key wins.
			if (UndocumentedProperties.ContainsKey(key)) {
				// Values here are stored as text whatever their original type: true becomes
				// "True", 5 becomes "5" and null becomes "".
				UndocumentedProperties[key]=Convert.ToString(value);
			} else {
				UndocumentedProperties.Add(key, Convert.ToString(value));
			}
			return true;
		}
		// False means the key matched nothing. No property or dictionary entry was touched,
		// because every branch that writes also returns.
		return false;
	  }
  }
}
