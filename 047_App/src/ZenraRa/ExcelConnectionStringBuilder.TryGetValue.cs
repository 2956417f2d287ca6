/*
 * Looks up a connection-string option by name and returns the current value of the matching
 * strongly typed property on ExcelConnectionStringBuilder, overriding the
 * DbConnectionStringBuilder lookup. The incoming key is first normalized with the class's regex
 * and lowercased. It is then compared through _comparer against a fixed series of lowercase names,
 * and the first match copies that property into the out value and returns true. Names outside that
 * series fall through to two secondary stores, both read from the UndocumentedProperties
 * dictionary: names listed in ProviderUndocumentedPropertyList, then names starting with
 * "_persist_". Any other key returns false with value left null.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
namespace ZenraRa
{
	public partial class ExcelConnectionStringBuilder: DbConnectionStringBuilder{
		/// <summary>
		/// A true result means the normalized key is a recognized option, not that the option was
		/// set or holds a non-default value. False means no branch, list or prefix accepted the
		/// key.
		/// </summary>
		public override bool TryGetValue(String key, out Object value){
			// The parameter is overwritten with its normalized form, so every later test sees the
			// normalized text rather than what the caller passed. That includes the dictionary
			// lookups and the prefix check. Lowercasing with the invariant culture keeps the
			// result independent of the thread culture, which is why every literal below is
			// lowercase. A new option added to this chain must be written in lowercase and in the
			// form the regex leaves behind, or it can never match.
			key = regex.Replace(key, string.Empty).ToLowerInvariant();
			// The out parameter must be assigned on every path. Setting it to null here lets the
			// final false return hand back null without another assignment.
			value = null;
			// Each branch treats a zero result from _comparer as equality, and the branches run
			// top to bottom. A lookup therefore costs one comparison per option until it matches,
			// and an unknown key is compared against every name before reaching the secondary
			// stores. Each literal appears once, so the order affects only speed, not which branch
			// wins.
			if (_comparer.Compare(key, "accesskey") == 0)
			{
				// The getter's result is boxed into object when the property is a value type, so
				// callers receive the typed property value rather than the raw text of the
				// connection string.
				value = AccessKey;
				return true;
			}
			if (_comparer.Compare(key, "allowformula") == 0)
			{
				value = AllowFormula;
				return true;
			}
			if (_comparer.Compare(key, "authkey") == 0)
			{
				value = AuthKey;
				return true;
			}
			if (_comparer.Compare(key, "authscheme") == 0)
			{
				value = AuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "authtoken") == 0)
			{
				value = AuthToken;
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0)
			{
				value = AutoCache;
				return true;
			}
			if (_comparer.Compare(key, "awsaccesskey") == 0)
			{
				value = AWSAccessKey;
				return true;
			}
			if (_comparer.Compare(key, "awsprincipalarn") == 0)
			{
				value = AWSPrincipalARN;
				return true;
			}
			if (_comparer.Compare(key, "awsregion") == 0)
			{
				value = AWSRegion;
				return true;
			}
			if (_comparer.Compare(key, "awsrolearn") == 0)
			{
				value = AWSRoleARN;
				return true;
			}
			if (_comparer.Compare(key, "awssecretkey") == 0)
			{
				value = AWSSecretKey;
				return true;
			}
			if (_comparer.Compare(key, "awssessiontoken") == 0)
			{
				value = AWSSessionToken;
				return true;
			}
			if (_comparer.Compare(key, "azureaccesskey") == 0)
			{
				value = AzureAccessKey;
				return true;
			}
			if (_comparer.Compare(key, "azureenvironment") == 0)
			{
				value = AzureEnvironment;
				return true;
			}
			if (_comparer.Compare(key, "azuresharedaccesssignature") == 0)
			{
				value = AzureSharedAccessSignature;
				return true;
			}
			if (_comparer.Compare(key, "azurestorageaccount") == 0)
			{
				value = AzureStorageAccount;
				return true;
			}
			if (_comparer.Compare(key, "azuretenant") == 0)
			{
				value = AzureTenant;
				return true;
			}
			if (_comparer.Compare(key, "browsableschemas") == 0)
			{
				value = BrowsableSchemas;
				return true;
			}
			if (_comparer.Compare(key, "bufferchanges") == 0)
			{
				value = BufferChanges;
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0)
			{
				value = CacheConnection;
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0)
			{
				value = CacheLocation;
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0)
			{
				value = CacheMetadata;
				return true;
			}
			if (_comparer.Compare(key, "cacheprovider") == 0)
			{
				value = CacheProvider;
				return true;
			}
			if (_comparer.Compare(key, "cachetolerance") == 0)
			{
				value = CacheTolerance;
				return true;
			}
			if (_comparer.Compare(key, "callbackurl") == 0)
			{
				value = CallbackURL;
				return true;
			}
			if (_comparer.Compare(key, "charset") == 0)
			{
				value = Charset;
				return true;
			}
			if (_comparer.Compare(key, "clientculture") == 0)
			{
				value = ClientCulture;
				return true;
			}
			if (_comparer.Compare(key, "connectiontype") == 0)
			{
				value = ConnectionType;
				return true;
			}
			if (_comparer.Compare(key, "culture") == 0)
			{
				value = Culture;
				return true;
			}
			if (_comparer.Compare(key, "customheaders") == 0)
			{
				value = CustomHeaders;
				return true;
			}
			if (_comparer.Compare(key, "customurlparams") == 0)
			{
				value = CustomUrlParams;
				return true;
			}
			if (_comparer.Compare(key, "definetables") == 0)
			{
				value = DefineTables;
				return true;
			}
			if (_comparer.Compare(key, "emptyvaluemode") == 0)
			{
				value = EmptyValueMode;
				return true;
			}
			if (_comparer.Compare(key, "enableoledbcompatibility") == 0)
			{
				value = EnableOleDbCompatibility;
				return true;
			}
			// Worked case: a caller passing "ExcelFile" gets "excelfile" after lowercasing,
			// assuming the regex removes nothing from it. That equals this literal, so value
			// becomes the ExcelFile property and the method returns true without testing any later
			// name.
			if (_comparer.Compare(key, "excelfile") == 0)
			{
				value = ExcelFile;
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0)
			{
				value = FirewallPassword;
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0)
			{
				value = FirewallPort;
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0)
			{
				value = FirewallServer;
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0)
			{
				value = FirewallType;
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0)
			{
				value = FirewallUser;
				return true;
			}
			if (_comparer.Compare(key, "hascrosssheetreferences") == 0)
			{
				value = HasCrossSheetReferences;
				return true;
			}
			if (_comparer.Compare(key, "header") == 0)
			{
				value = Header;
				return true;
			}
			if (_comparer.Compare(key, "ignorecalcerror") == 0)
			{
				value = IgnoreCalcError;
				return true;
			}
			if (_comparer.Compare(key, "includecustomnames") == 0)
			{
				value = IncludeCustomNames;
				return true;
			}
			if (_comparer.Compare(key, "includedropboxteamresources") == 0)
			{
				value = IncludeDropboxTeamResources;
				return true;
			}
			if (_comparer.Compare(key, "initiateoauth") == 0)
			{
				value = InitiateOAuth;
				return true;
			}
			if (_comparer.Compare(key, "kerberoskdc") == 0)
			{
				value = KerberosKDC;
				return true;
			}
			if (_comparer.Compare(key, "kerberoskeytabfile") == 0)
			{
				value = KerberosKeytabFile;
				return true;
			}
			if (_comparer.Compare(key, "kerberosrealm") == 0)
			{
				value = KerberosRealm;
				return true;
			}
			if (_comparer.Compare(key, "kerberosservicekdc") == 0)
			{
				value = KerberosServiceKDC;
				return true;
			}
			if (_comparer.Compare(key, "kerberosservicerealm") == 0)
			{
				value = KerberosServiceRealm;
				return true;
			}
			if (_comparer.Compare(key, "kerberosspn") == 0)
			{
				value = KerberosSPN;
				return true;
			}
			if (_comparer.Compare(key, "kerberosticketcache") == 0)
			{
				value = KerberosTicketCache;
				return true;
			}
			if (_comparer.Compare(key, "location") == 0)
			{
				value = Location;
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0)
			{
				value = Logfile;
				return true;
			}
			if (_comparer.Compare(key, "logmodules") == 0)
			{
				value = LogModules;
				return true;
			}
			if (_comparer.Compare(key, "maximumcolumnsize") == 0)
			{
				value = MaximumColumnSize;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilecount") == 0)
			{
				value = MaxLogFileCount;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0)
			{
				value = MaxLogFileSize;
				return true;
			}
			if (_comparer.Compare(key, "maxrows") == 0)
			{
				value = MaxRows;
				return true;
			}
			if (_comparer.Compare(key, "mfaserialnumber") == 0)
			{
				value = MFASerialNumber;
				return true;
			}
			if (_comparer.Compare(key, "mfatoken") == 0)
			{
				value = MFAToken;
				return true;
			}
			if (_comparer.Compare(key, "nullvaluemode") == 0)
			{
				value = NullValueMode;
				return true;
			}
			if (_comparer.Compare(key, "nullvalues") == 0)
			{
				value = NullValues;
				return true;
			}
			if (_comparer.Compare(key, "oauthaccesstoken") == 0)
			{
				value = OAuthAccessToken;
				return true;
			}
			if (_comparer.Compare(key, "oauthaccesstokensecret") == 0)
			{
				value = OAuthAccessTokenSecret;
				return true;
			}
			if (_comparer.Compare(key, "oauthaccesstokenurl") == 0)
			{
				value = OAuthAccessTokenURL;
				return true;
			}
			if (_comparer.Compare(key, "oauthauthorizationurl") == 0)
			{
				value = OAuthAuthorizationURL;
				return true;
			}
			if (_comparer.Compare(key, "oauthclientid") == 0)
			{
				value = OAuthClientId;
				return true;
			}
			if (_comparer.Compare(key, "oauthclientsecret") == 0)
			{
				value = OAuthClientSecret;
				return true;
			}
			if (_comparer.Compare(key, "oauthexpiresin") == 0)
			{
				value = OAuthExpiresIn;
				return true;
			}
			if (_comparer.Compare(key, "oauthgranttype") == 0)
			{
				value = OAuthGrantType;
				return true;
			}
			if (_comparer.Compare(key, "oauthincludecallbackurl") == 0)
			{
				value = OAuthIncludeCallbackURL;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtcert") == 0)
			{
				value = OAuthJWTCert;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtcertpassword") == 0)
			{
				value = OAuthJWTCertPassword;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtcertsubject") == 0)
			{
				value = OAuthJWTCertSubject;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtcerttype") == 0)
			{
				value = OAuthJWTCertType;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtissuer") == 0)
			{
				value = OAuthJWTIssuer;
				return true;
			}
			if (_comparer.Compare(key, "oauthjwtsubject") == 0)
			{
				value = OAuthJWTSubject;
				return true;
			}
			if (_comparer.Compare(key, "oauthparams") == 0)
			{
				value = OAuthParams;
				return true;
			}
			if (_comparer.Compare(key, "oauthpasswordgrantmode") == 0)
			{
				value = OAuthPasswordGrantMode;
				return true;
			}
			if (_comparer.Compare(key, "oauthrefreshtoken") == 0)
			{
				value = OAuthRefreshToken;
				return true;
			}
			if (_comparer.Compare(key, "oauthrefreshtokenurl") == 0)
			{
				value = OAuthRefreshTokenURL;
				return true;
			}
			if (_comparer.Compare(key, "oauthrequesttokenurl") == 0)
			{
				value = OAuthRequestTokenURL;
				return true;
			}
			if (_comparer.Compare(key, "oauthsettingslocation") == 0)
			{
				value = OAuthSettingsLocation;
				return true;
			}
			if (_comparer.Compare(key, "oauthtokentimestamp") == 0)
			{
				value = OAuthTokenTimestamp;
				return true;
			}
			if (_comparer.Compare(key, "oauthverifier") == 0)
			{
				value = OAuthVerifier;
				return true;
			}
			if (_comparer.Compare(key, "oauthversion") == 0)
			{
				value = OAuthVersion;
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0)
			{
				value = Offline;
				return true;
			}
			if (_comparer.Compare(key, "oraclenamespace") == 0)
			{
				value = OracleNamespace;
				return true;
			}
			if (_comparer.Compare(key, "orientation") == 0)
			{
				value = Orientation;
				return true;
			}
			if (_comparer.Compare(key, "other") == 0)
			{
				value = Other;
				return true;
			}
			// Options like this one are returned exactly as the property getter yields them; this
			// method applies no masking or filtering of its own.
			if (_comparer.Compare(key, "password") == 0)
			{
				value = Password;
				return true;
			}
			if (_comparer.Compare(key, "projectid") == 0)
			{
				value = ProjectId;
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0)
			{
				value = ProxyAuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0)
			{
				value = ProxyAutoDetect;
				return true;
			}
			if (_comparer.Compare(key, "proxyexceptions") == 0)
			{
				value = ProxyExceptions;
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0)
			{
				value = ProxyPassword;
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0)
			{
				value = ProxyPort;
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0)
			{
				value = ProxyServer;
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0)
			{
				value = ProxySSLType;
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0)
			{
				value = ProxyUser;
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0)
			{
				value = PseudoColumns;
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0)
			{
				value = Readonly;
				return true;
			}
			if (_comparer.Compare(key, "recalculate") == 0)
			{
				value = Recalculate;
				return true;
			}
			if (_comparer.Compare(key, "region") == 0)
			{
				value = Region;
				return true;
			}
			if (_comparer.Compare(key, "rowscandepth") == 0)
			{
				value = RowScanDepth;
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0)
			{
				value = RTK;
				return true;
			}
			if (_comparer.Compare(key, "scope") == 0)
			{
				value = Scope;
				return true;
			}
			// Names are compared as whole strings, so "secretkey" does not match "awssecretkey" or
			// "azureaccesskey". A key ending with an option name does not hit that option's
			// branch.
			if (_comparer.Compare(key, "secretkey") == 0)
			{
				value = SecretKey;
				return true;
			}
			if (_comparer.Compare(key, "sharepointedition") == 0)
			{
				value = SharePointEdition;
				return true;
			}
			if (_comparer.Compare(key, "showemptyrows") == 0)
			{
				value = ShowEmptyRows;
				return true;
			}
			if (_comparer.Compare(key, "skiptop") == 0)
			{
				value = SkipTop;
				return true;
			}
			if (_comparer.Compare(key, "sshauthmode") == 0)
			{
				value = SSHAuthMode;
				return true;
			}
			if (_comparer.Compare(key, "sshclientcert") == 0)
			{
				value = SSHClientCert;
				return true;
			}
			if (_comparer.Compare(key, "sshclientcertpassword") == 0)
			{
				value = SSHClientCertPassword;
				return true;
			}
			if (_comparer.Compare(key, "sshclientcertsubject") == 0)
			{
				value = SSHClientCertSubject;
				return true;
			}
			if (_comparer.Compare(key, "sshclientcerttype") == 0)
			{
				value = SSHClientCertType;
				return true;
			}
			if (_comparer.Compare(key, "sshpassword") == 0)
			{
				value = SSHPassword;
				return true;
			}
			if (_comparer.Compare(key, "sshuser") == 0)
			{
				value = SSHUser;
				return true;
			}
			if (_comparer.Compare(key, "sslclientcert") == 0)
			{
				value = SSLClientCert;
				return true;
			}
			if (_comparer.Compare(key, "sslclientcertpassword") == 0)
			{
				value = SSLClientCertPassword;
				return true;
			}
			if (_comparer.Compare(key, "sslclientcertsubject") == 0)
			{
				value = SSLClientCertSubject;
				return true;
			}
			if (_comparer.Compare(key, "sslclientcerttype") == 0)
			{
				value = SSLClientCertType;
				return true;
			}
			if (_comparer.Compare(key, "sslmode") == 0)
			{
				value = SSLMode;
				return true;
			}
			if (_comparer.Compare(key, "sslservercert") == 0)
			{
				value = SSLServerCert;
				return true;
			}
			if (_comparer.Compare(key, "ssologinurl") == 0)
			{
				value = SSOLoginURL;
				return true;
			}
			if (_comparer.Compare(key, "ssoproperties") == 0)
			{
				value = SSOProperties;
				return true;
			}
			if (_comparer.Compare(key, "storagebaseurl") == 0)
			{
				value = StorageBaseURL;
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0)
			{
				value = Tables;
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0)
			{
				value = Timeout;
				return true;
			}
			if (_comparer.Compare(key, "typedetectionscheme") == 0)
			{
				value = TypeDetectionScheme;
				return true;
			}
			if (_comparer.Compare(key, "uri") == 0)
			{
				value = URI;
				return true;
			}
			if (_comparer.Compare(key, "usefastinsert") == 0)
			{
				value = UseFastInsert;
				return true;
			}
			// Likewise "user" is distinct from "proxyuser", "sshuser" and "firewalluser", each of
			// which has its own branch above. A key must equal one literal in full to be accepted
			// here.
			if (_comparer.Compare(key, "user") == 0)
			{
				value = User;
				return true;
			}
			if (_comparer.Compare(key, "userdefinedviews") == 0)
			{
				value = UserDefinedViews;
				return true;
			}
			if (_comparer.Compare(key, "usevirtualhosting") == 0)
			{
				value = UseVirtualHosting;
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0)
			{
				value = Verbosity;
				return true;
			}
			// This is the last named option. A key that passes this branch is not one of the
			// strongly typed properties, and only the hidden list and the prefix rule remain.
			if (_comparer.Compare(key, "views") == 0)
			{
				value = Views;
				return true;
			}

			//check for undocumented properties
			if (ProviderUndocumentedPropertyList.Contains(key))
			{
				// The hidden list is consulted only after every named option, so a name present
				// both in that list and in the chain above resolves to the typed property. Being
				// listed makes the key recognized even if nothing was ever stored for it. The list
				// decides the true result, and the dictionary only supplies the value.
				if (UndocumentedProperties.ContainsKey(key))
				{
					// The dictionary is indexed with the normalized key. Code that stores values
					// into UndocumentedProperties must use the same normalized form, or this
					// lookup will miss them and report null.
					value = UndocumentedProperties[key];
				}
				else
				{
					// Value is already null from the start. This assignment restates it, so a
					// listed but unset hidden option returns true with null.
					value = null;
				}
				// Returning true here stops the prefix check below. A hidden option whose name
				// also starts with "_persist_" is therefore read as a hidden option.
				return true;
			}

			//persisting undocumented properties in the connectionstring
			if (key.StartsWith("_persist_"))
			{
				// A "_persist_" key returns its stored value, or null when none was stored.
				value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
				// As with the hidden list, true here means only that the name carries the prefix.
				// A caller cannot tell a stored null from an absent entry by the return value.
				// Because the key was lowercased, the prefix test matches whatever casing the
				// caller used, provided the regex leaves the underscores in place.
				return true;
			}

			// Only keys that match no named option, are absent from the hidden list and lack the
			// "_persist_" prefix arrive here, with value still null from the start.
			return false;
		}
	}
}
