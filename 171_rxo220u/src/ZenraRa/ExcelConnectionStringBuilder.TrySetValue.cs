/*
 * Maps one connection-string keyword onto a typed property of the builder, or into a side
 * dictionary of extra settings, and reports whether the keyword was recognised. The key is first
 * normalised: whatever the shared regex matches is removed, and the result is lowercased. It is
 * then tested against a fixed series of lowercase literals through the shared comparer. The first
 * equal literal wins: its setter receives the value converted by Convert to string, bool or int,
 * and the method returns true. Unmatched keywords are stored as strings in UndocumentedProperties
 * when the provider's list names them or they carry the "_persist_" prefix; anything else yields
 * false.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;

namespace ZenraRa {
    	public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder {
	/// <summary>
	/// Returns true once the value has been stored somewhere, and false when the normalised key is
	/// unknown. A false result leaves every property and the dictionary unchanged. Conversion
	/// errors are not turned into false. A FormatException, InvalidCastException or
	/// OverflowException thrown by Convert propagates out of this method, and because conversion
	/// runs before the setter, the target property keeps its previous value.
	/// </summary>
	private bool TrySetValue(string key, object value) {
		// Normalisation happens once, before any comparison, so the literals below are written in
		// lowercase and the keyword's original casing never matters. For example, "MaxRows" and
		// "MAXROWS" both become "maxrows" if the pattern removes no letters. Each test is a
		// whole-string comparison that returns zero on equality, so "cachelocation" does not also
		// match "location", and "proxyuser" does not match "user".
		key = regex.Replace(key, string.Empty).ToLowerInvariant();		if (_comparer.Compare(key, "accesskey") == 0) {
			// String settings go through Convert.ToString, which accepts any object. A null value
			// becomes an empty string rather than causing an exception, and a non-string value is
			// stored in its string form, so the int 5 becomes "5".
			AccessKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "allowformula") == 0) {
			// Convert.ToBoolean accepts the strings "True" or "False" in any casing and maps null
			// to false. Numeric values are false only when zero. Any other text, such as "yes" or
			// "1", throws a FormatException.
			AllowFormula = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "authkey") == 0) {
			AuthKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "authscheme") == 0) {
			AuthScheme = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "authtoken") == 0) {
			AuthToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "autocache") == 0) {
			AutoCache = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "awsaccesskey") == 0) {
			AWSAccessKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsprincipalarn") == 0) {
			AWSPrincipalARN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsregion") == 0) {
			AWSRegion = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awsrolearn") == 0) {
			AWSRoleARN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awssecretkey") == 0) {
			AWSSecretKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "awssessiontoken") == 0) {
			AWSSessionToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azureaccesskey") == 0) {
			AzureAccessKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azureenvironment") == 0) {
			AzureEnvironment = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azuresharedaccesssignature") == 0) {
			AzureSharedAccessSignature = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azurestorageaccount") == 0) {
			AzureStorageAccount = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "azuretenant") == 0) {
			AzureTenant = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "batchsize") == 0) {
			// Integer settings use Convert.ToInt32. A null value gives 0 and the string "500"
			// gives 500. Text like "abc" or "5.0" throws a FormatException, and a string outside
			// the Int32 range throws an OverflowException. A boxed double is rounded to the
			// nearest integer, with halves going to even, so 2.5 becomes 2.
			BatchSize = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "browsableschemas") == 0) {
			BrowsableSchemas = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "bufferchanges") == 0) {
			BufferChanges = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "cacheconnection") == 0) {
			CacheConnection = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachedriver") == 0) {
			CacheDriver = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachelocation") == 0) {
			CacheLocation = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachemetadata") == 0) {
			CacheMetadata = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "cacheprovider") == 0) {
			CacheProvider = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "cachetolerance") == 0) {
			// The converted number is passed to the setter unchanged, so zero or a negative
			// tolerance reaches the property exactly as given.
			CacheTolerance = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "callbackurl") == 0) {
			CallbackURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "charset") == 0) {
			Charset = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "clientculture") == 0) {
			ClientCulture = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "connectiontype") == 0) {
			ConnectionType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "culture") == 0) {
			Culture = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "customheaders") == 0) {
			CustomHeaders = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "customurlparams") == 0) {
			CustomUrlParams = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "defaultdomain") == 0) {
			DefaultDomain = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "definetables") == 0) {
			DefineTables = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "emptyvaluemode") == 0) {
			EmptyValueMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "enableforeignkeydetection") == 0) {
			EnableForeignKeyDetection = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "enableoledbcompatibility") == 0) {
			EnableOleDbCompatibility = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "excelfile") == 0) {
			ExcelFile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewallpassword") == 0) {
			FirewallPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewallport") == 0) {
			// Ports get only the Int32 conversion. For example, "70000" converts without error
			// because it fits in Int32, so no port range is enforced by this method.
			FirewallPort = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "firewallserver") == 0) {
			FirewallServer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewalltype") == 0) {
			FirewallType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "firewalluser") == 0) {
			FirewallUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "hascrosssheetreferences") == 0) {
			HasCrossSheetReferences = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "header") == 0) {
			// Header is stored as text rather than converted to a boolean, so a value like "true"
			// reaches the setter as the string itself.
			Header = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ignorecalcerror") == 0) {
			IgnoreCalcError = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includecustomnames") == 0) {
			IncludeCustomNames = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includedropboxteamresources") == 0) {
			IncludeDropboxTeamResources = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "includedualtable") == 0) {
			IncludeDualTable = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "initiateoauth") == 0) {
			InitiateOAuth = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberoskdc") == 0) {
			KerberosKDC = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberoskeytabfile") == 0) {
			KerberosKeytabFile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosrealm") == 0) {
			KerberosRealm = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosservicekdc") == 0) {
			KerberosServiceKDC = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosservicerealm") == 0) {
			KerberosServiceRealm = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosspn") == 0) {
			KerberosSPN = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "kerberosticketcache") == 0) {
			KerberosTicketCache = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "limitkeysize") == 0) {
			LimitKeySize = Convert.ToInt32(value);
			return true;
		}
		// Only the exact key "location" lands here, because "cachelocation" has its own
		// whole-string test. Since the literals differ from one another, the order of the tests
		// affects only how many comparisons run, not which property is set.
		if (_comparer.Compare(key, "location") == 0) {
			Location = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "logfile") == 0) {
			Logfile = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "logmodules") == 0) {
			LogModules = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "mapbiginttovarchar") == 0) {
			MapBigintToVarchar = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "maptoint") == 0) {
			MapToInt = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "maptolongvarchar") == 0) {
			// Unlike the neighbouring mapbiginttovarchar, maptoint and maptowvarchar keys, which
			// are parsed as booleans, this key is kept as a string. Values such as "true" and
			// "TRUE" are therefore stored as written.
			MapToLongVarchar = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "maptowvarchar") == 0) {
			MapToWVarchar = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
			MaximumColumnSize = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "maxlogfilecount") == 0) {
			MaxLogFileCount = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "maxlogfilesize") == 0) {
			// The log-file size is kept as text, so a value like "10MB" passes through without
			// numeric parsing. By contrast, maxlogfilecount just above must convert to an integer.
			MaxLogFileSize = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "maxrows") == 0) {
			// MaxRows goes through the same Int32 conversion. For example, "100" becomes 100,
			// while an empty or non-numeric string throws before the setter is called.
			MaxRows = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "mfaserialnumber") == 0) {
			MFASerialNumber = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "mfatoken") == 0) {
			MFAToken = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "nullvaluemode") == 0) {
			NullValueMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "nullvalues") == 0) {
			NullValues = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthaccesstokenurl") == 0) {
			OAuthAccessTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthauthorizationurl") == 0) {
			OAuthAuthorizationURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthclientid") == 0) {
			OAuthClientId = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthclientsecret") == 0) {
			OAuthClientSecret = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthgranttype") == 0) {
			OAuthGrantType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthincludecallbackurl") == 0) {
			OAuthIncludeCallbackURL = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcert") == 0) {
			OAuthJWTCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcertpassword") == 0) {
			OAuthJWTCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcertsubject") == 0) {
			OAuthJWTCertSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtcerttype") == 0) {
			OAuthJWTCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtissuer") == 0) {
			OAuthJWTIssuer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthjwtsubject") == 0) {
			OAuthJWTSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthparams") == 0) {
			OAuthParams = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthpasswordgrantmode") == 0) {
			OAuthPasswordGrantMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthrefreshtokenurl") == 0) {
			OAuthRefreshTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthrequesttokenurl") == 0) {
			OAuthRequestTokenURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthverifier") == 0) {
			OAuthVerifier = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "oauthversion") == 0) {
			OAuthVersion = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "offline") == 0) {
			Offline = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "oraclenamespace") == 0) {
			OracleNamespace = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "orientation") == 0) {
			Orientation = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "other") == 0) {
			Other = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "password") == 0) {
			Password = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "projectid") == 0) {
			ProjectId = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyauthscheme") == 0) {
			ProxyAuthScheme = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyautodetect") == 0) {
			ProxyAutoDetect = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyexceptions") == 0) {
			ProxyExceptions = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxypassword") == 0) {
			ProxyPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyport") == 0) {
			ProxyPort = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyserver") == 0) {
			ProxyServer = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyssltype") == 0) {
			ProxySSLType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "proxyuser") == 0) {
			ProxyUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "pseudocolumns") == 0) {
			PseudoColumns = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "readonly") == 0) {
			Readonly = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "recalculate") == 0) {
			Recalculate = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "region") == 0) {
			Region = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "rowscandepth") == 0) {
			RowScanDepth = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "rtk") == 0) {
			RTK = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "scope") == 0) {
			Scope = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "secretkey") == 0) {
			SecretKey = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sharepointedition") == 0) {
			SharePointEdition = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "showemptyrows") == 0) {
			ShowEmptyRows = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "skiptop") == 0) {
			SkipTop = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "sqldbmsname") == 0) {
			SQLDBMSName = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshauthmode") == 0) {
			SSHAuthMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcert") == 0) {
			SSHClientCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcertpassword") == 0) {
			SSHClientCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshclientcerttype") == 0) {
			SSHClientCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshpassword") == 0) {
			SSHPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sshuser") == 0) {
			SSHUser = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcert") == 0) {
			SSLClientCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
			SSLClientCertPassword = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
			SSLClientCertSubject = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslclientcerttype") == 0) {
			SSLClientCertType = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslmode") == 0) {
			SSLMode = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "sslservercert") == 0) {
			SSLServerCert = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ssologinurl") == 0) {
			SSOLoginURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "ssoproperties") == 0) {
			SSOProperties = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "storagebaseurl") == 0) {
			StorageBaseURL = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "tables") == 0) {
			Tables = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "timeout") == 0) {
			// Timeout is parsed as an integer, so "60" becomes 60, while a fractional string such
			// as "1.5" throws a FormatException.
			Timeout = Convert.ToInt32(value);
			return true;
		}
		if (_comparer.Compare(key, "typedetectionscheme") == 0) {
			TypeDetectionScheme = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "uppercaseidentifiers") == 0) {
			UpperCaseIdentifiers = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "uri") == 0) {
			URI = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "usefastinsert") == 0) {
			UseFastInsert = Convert.ToBoolean(value);
			return true;
		}
		// The short key "user" matches only itself. Longer keys ending in "user", such as
		// "proxyuser", "sshuser" and "firewalluser", are resolved by their own whole-string tests.
		if (_comparer.Compare(key, "user") == 0) {
			User = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "userdefinedviews") == 0) {
			UserDefinedViews = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "usevirtualhosting") == 0) {
			UseVirtualHosting = Convert.ToBoolean(value);
			return true;
		}
		if (_comparer.Compare(key, "verbosity") == 0) {
			Verbosity = Convert.ToString(value);
			return true;
		}
		if (_comparer.Compare(key, "views") == 0) {
			Views = Convert.ToString(value);
			return true;
		}
		// This is the fallback for keys with no dedicated property. A key is accepted when the
		// provider's list contains the normalised key, or when it begins with "_persist_". Both
		// checks see the key after regex removal and lowercasing, so a list entry matches only if
		// it is held in that same form. The prefix test uses String.StartsWith(string), which
		// compares using the current culture.
		if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
		{
		    // Add throws for a key already present in a dictionary, so an existing key is
		    // overwritten instead. Setting the same key twice therefore keeps the second value.
		    if (UndocumentedProperties.ContainsKey(key))
			{
			    // Values are kept as strings whatever their original type, so a boolean true is
			    // stored as "True" and an int 30 as "30".
			    UndocumentedProperties[key] = Convert.ToString(value);
			}
			else
			{
			    // A first-time key is inserted with its converted string value.
			    UndocumentedProperties.Add(key, Convert.ToString(value));
			}
			// Returns true to report the key as consumed, even though no typed property changed.
			return true;
		}
		// Reached only when no literal matched and the key is neither listed nor prefixed. Nothing
		// has been modified in that case.
		return false;
}
}
}
