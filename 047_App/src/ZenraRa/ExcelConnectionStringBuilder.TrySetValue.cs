/*
 * Maps one connection-string key and value onto the matching typed property of this partial
 * builder class, converting the value to that property's string, bool or int type. The key is
 * first normalized with the shared regex and lowercased. It is then tested against a fixed chain
 * of property names in alphabetical order, and the first match assigns the converted value and
 * returns true. A key that matches no named property can still be kept in UndocumentedProperties
 * if it is in ProviderUndocumentedPropertyList or starts with "_persist_". Any other key returns
 * false without changing anything.
 */
using System;
using System.Data.Common;

namespace ZenraRa
{
    public partial class ExcelConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Returns true once the key has been applied and false only when the key is unknown, so
        /// "Try" covers unrecognized names, not bad values. Conversion errors are not caught here:
        /// a value Convert cannot handle throws out of this method after the key has matched, and
        /// the property keeps its previous value. Each branch returns right after its assignment,
        /// so at most one property is written per call.
        /// </summary>
        private bool TrySetValue(string key, Object value)
        {
            // Every later test compares against all-lowercase names, so the key must be normalized
            // first or mixed-case keys would fall through. The invariant culture keeps the mapping
            // the same on every machine. For example, "IgnoreCalcError" becomes "ignorecalcerror"
            // even under a Turkish culture, where a culture-sensitive ToLower would turn "I" into
            // a dotless "ı" and the key would not match. The normalized key also replaces the
            // parameter, so the undocumented-property store below receives this form and not the
            // caller's spelling.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Each test asks _comparer whether the normalized key equals one literal name, and a
            // result of 0 counts as a match. The chain is linear and ordered alphabetically, so a
            // lookup can make over a hundred comparisons before falling through. Order changes the
            // outcome only if _comparer treats two listed names as equal.
            if(_comparer.Compare(key, "accesskey") == 0)
            {
                // String properties use Convert.ToString(object), which returns an empty string
                // for a null value rather than throwing. Any other object is stored as its
                // ToString() text. Clearing a string property by passing null therefore leaves it
                // empty, not null.
                AccessKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "allowformula") == 0)
            {
                // Boolean properties use Convert.ToBoolean(object). A string must parse as "true"
                // or "false", ignoring case and surrounding white space, or a FormatException is
                // thrown; "1" and "yes" are rejected. A numeric value maps nonzero to true and
                // zero to false, and a null value gives false.
                AllowFormula = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "authkey") == 0)
            {
                AuthKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "authscheme") == 0)
            {
                AuthScheme = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "authtoken") == 0)
            {
                AuthToken = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "autocache") == 0)
            {
                AutoCache = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "awsaccesskey") == 0)
            {
                // Credential keys such as this one follow the same plain string conversion as
                // every other string property. Nothing is validated, trimmed or checked for
                // emptiness before the setter runs.
                AWSAccessKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "awsprincipalarn") == 0)
            {
                AWSPrincipalARN = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "awsregion") == 0)
            {
                AWSRegion = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "awsrolearn") == 0)
            {
                AWSRoleARN = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "awssecretkey") == 0)
            {
                AWSSecretKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "awssessiontoken") == 0)
            {
                AWSSessionToken = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "azureaccesskey") == 0)
            {
                AzureAccessKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "azureenvironment") == 0)
            {
                AzureEnvironment = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "azuresharedaccesssignature") == 0)
            {
                AzureSharedAccessSignature = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "azurestorageaccount") == 0)
            {
                AzureStorageAccount = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "azuretenant") == 0)
            {
                AzureTenant = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "browsableschemas") == 0)
            {
                BrowsableSchemas = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "bufferchanges") == 0)
            {
                // Like the other boolean keys, a value of "True" here sets the property to true. A
                // value of "on" throws FormatException instead of returning false, and the
                // property keeps its previous value.
                BufferChanges = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "cacheconnection") == 0)
            {
                CacheConnection = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "cachelocation") == 0)
            {
                CacheLocation = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "cachemetadata") == 0)
            {
                CacheMetadata = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "cacheprovider") == 0)
            {
                CacheProvider = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "cachetolerance") == 0)
            {
                // Integer properties use Convert.ToInt32(object). A string is parsed with the
                // current culture, so "300" becomes 300, while "abc" throws FormatException and
                // "99999999999" throws OverflowException. A null value gives 0. A double value is
                // rounded to the nearest even integer on a tie, so 2.5 becomes 2 and 3.5 becomes
                // 4.
                CacheTolerance = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "callbackurl") == 0)
            {
                CallbackURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "charset") == 0)
            {
                Charset = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "clientculture") == 0)
            {
                ClientCulture = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "connectiontype") == 0)
            {
                ConnectionType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "culture") == 0)
            {
                Culture = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "customheaders") == 0)
            {
                CustomHeaders = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "customurlparams") == 0)
            {
                CustomUrlParams = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "definetables") == 0)
            {
                DefineTables = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "emptyvaluemode") == 0)
            {
                EmptyValueMode = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "enableoledbcompatibility") == 0)
            {
                EnableOleDbCompatibility = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "excelfile") == 0)
            {
                ExcelFile = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "firewallpassword") == 0)
            {
                FirewallPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "firewallport") == 0)
            {
                // The port arrives as an int with no range check here. A value of "70000" converts
                // successfully, because it fits in Int32, and reaches the setter unchanged.
                FirewallPort = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "firewallserver") == 0)
            {
                FirewallServer = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "firewalltype") == 0)
            {
                FirewallType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "firewalluser") == 0)
            {
                FirewallUser = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "hascrosssheetreferences") == 0)
            {
                HasCrossSheetReferences = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "header") == 0)
            {
                Header = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "ignorecalcerror") == 0)
            {
                IgnoreCalcError = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "includecustomnames") == 0)
            {
                IncludeCustomNames = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "includedropboxteamresources") == 0)
            {
                IncludeDropboxTeamResources = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "initiateoauth") == 0)
            {
                InitiateOAuth = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberoskdc") == 0)
            {
                KerberosKDC = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberoskeytabfile") == 0)
            {
                KerberosKeytabFile = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberosrealm") == 0)
            {
                KerberosRealm = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberosservicekdc") == 0)
            {
                KerberosServiceKDC = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberosservicerealm") == 0)
            {
                KerberosServiceRealm = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberosspn") == 0)
            {
                KerberosSPN = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "kerberosticketcache") == 0)
            {
                KerberosTicketCache = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "location") == 0)
            {
                Location = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "logfile") == 0)
            {
                Logfile = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "logmodules") == 0)
            {
                LogModules = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "maximumcolumnsize") == 0)
            {
                // A negative number such as "-1" converts cleanly to -1. Any limit on this value
                // can only come from the setter, since none is applied here.
                MaximumColumnSize = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "maxlogfilecount") == 0)
            {
                MaxLogFileCount = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "maxlogfilesize") == 0)
            {
                MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "maxrows") == 0)
            {
                // As with the other integer keys, an empty string throws FormatException rather
                // than resetting the value to 0. Only a null value yields 0.
                MaxRows = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "mfaserialnumber") == 0)
            {
                MFASerialNumber = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "mfatoken") == 0)
            {
                MFAToken = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "nullvaluemode") == 0)
            {
                NullValueMode = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "nullvalues") == 0)
            {
                NullValues = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthaccesstoken") == 0)
            {
                OAuthAccessToken = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthaccesstokensecret") == 0)
            {
                OAuthAccessTokenSecret = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthaccesstokenurl") == 0)
            {
                OAuthAccessTokenURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthauthorizationurl") == 0)
            {
                OAuthAuthorizationURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthclientid") == 0)
            {
                OAuthClientId = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthclientsecret") == 0)
            {
                OAuthClientSecret = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthexpiresin") == 0)
            {
                OAuthExpiresIn = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthgranttype") == 0)
            {
                OAuthGrantType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthincludecallbackurl") == 0)
            {
                // This is one of the keys whose names share a prefix with other keys, such as
                // "oauthincludecallbackurl" next to "callbackurl". A match needs the whole
                // normalized key to compare equal, so a shared prefix never selects the wrong
                // branch.
                OAuthIncludeCallbackURL = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtcert") == 0)
            {
                OAuthJWTCert = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtcertpassword") == 0)
            {
                OAuthJWTCertPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtcertsubject") == 0)
            {
                OAuthJWTCertSubject = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtcerttype") == 0)
            {
                OAuthJWTCertType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtissuer") == 0)
            {
                OAuthJWTIssuer = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthjwtsubject") == 0)
            {
                OAuthJWTSubject = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthparams") == 0)
            {
                OAuthParams = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthpasswordgrantmode") == 0)
            {
                OAuthPasswordGrantMode = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthrefreshtoken") == 0)
            {
                OAuthRefreshToken = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthrefreshtokenurl") == 0)
            {
                OAuthRefreshTokenURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthrequesttokenurl") == 0)
            {
                OAuthRequestTokenURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthsettingslocation") == 0)
            {
                OAuthSettingsLocation = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthtokentimestamp") == 0)
            {
                OAuthTokenTimestamp = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthverifier") == 0)
            {
                OAuthVerifier = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "oauthversion") == 0)
            {
                OAuthVersion = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "offline") == 0)
            {
                Offline = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "oraclenamespace") == 0)
            {
                OracleNamespace = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "orientation") == 0)
            {
                Orientation = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "other") == 0)
            {
                Other = Convert.ToString(value);
                return true;
            }
            // Secret-bearing keys are stored through their setters exactly as given after string
            // conversion. The normalized key decides the branch, and the value itself is not
            // altered here.
            if(_comparer.Compare(key, "password") == 0)
            {
                Password = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "projectid") == 0)
            {
                ProjectId = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyauthscheme") == 0)
            {
                ProxyAuthScheme = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyautodetect") == 0)
            {
                ProxyAutoDetect = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyexceptions") == 0)
            {
                ProxyExceptions = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxypassword") == 0)
            {
                ProxyPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyport") == 0)
            {
                // This follows the same Int32 conversion as FirewallPort. For example, "8080" sets
                // 8080, and a value with surrounding spaces such as " 8080 " also parses under the
                // usual integer parsing rules.
                ProxyPort = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyserver") == 0)
            {
                ProxyServer = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyssltype") == 0)
            {
                ProxySSLType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "proxyuser") == 0)
            {
                ProxyUser = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "pseudocolumns") == 0)
            {
                PseudoColumns = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "readonly") == 0)
            {
                Readonly = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "recalculate") == 0)
            {
                Recalculate = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "region") == 0)
            {
                Region = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "rowscandepth") == 0)
            {
                // The value is converted with Convert.ToInt32, so a number written with a decimal
                // part in a string, such as "10.5", throws FormatException. A double 10.5 rounds
                // to 10.
                RowScanDepth = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "rtk") == 0)
            {
                RTK = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "scope") == 0)
            {
                Scope = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "secretkey") == 0)
            {
                SecretKey = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sharepointedition") == 0)
            {
                SharePointEdition = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "showemptyrows") == 0)
            {
                ShowEmptyRows = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "skiptop") == 0)
            {
                // A bool value passed here converts to 1 or 0, because Convert.ToInt32 accepts
                // booleans. An arbitrary object that does not implement IConvertible throws
                // InvalidCastException.
                SkipTop = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "sshauthmode") == 0)
            {
                SSHAuthMode = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshclientcert") == 0)
            {
                SSHClientCert = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshclientcertpassword") == 0)
            {
                SSHClientCertPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshclientcertsubject") == 0)
            {
                SSHClientCertSubject = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshclientcerttype") == 0)
            {
                SSHClientCertType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshpassword") == 0)
            {
                SSHPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sshuser") == 0)
            {
                SSHUser = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslclientcert") == 0)
            {
                SSLClientCert = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslclientcertpassword") == 0)
            {
                SSLClientCertPassword = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslclientcertsubject") == 0)
            {
                SSLClientCertSubject = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslclientcerttype") == 0)
            {
                SSLClientCertType = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslmode") == 0)
            {
                SSLMode = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "sslservercert") == 0)
            {
                SSLServerCert = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "ssologinurl") == 0)
            {
                SSOLoginURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "ssoproperties") == 0)
            {
                SSOProperties = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "storagebaseurl") == 0)
            {
                StorageBaseURL = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "tables") == 0)
            {
                Tables = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "timeout") == 0)
            {
                // This integer branch works like the others. For example, "60" gives 60, null
                // gives 0, and "60s" throws FormatException before the setter is reached.
                Timeout = Convert.ToInt32(value);
                return true;
            }
            if(_comparer.Compare(key, "typedetectionscheme") == 0)
            {
                TypeDetectionScheme = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "uri") == 0)
            {
                URI = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "usefastinsert") == 0)
            {
                // This is the last boolean branch in the chain. A value of "false" sets false, and
                // null also sets false, so a missing value cannot be told apart from an explicit
                // false once it has been stored.
                UseFastInsert = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "user") == 0)
            {
                // The name "user" is tested before "userdefinedviews". Because the whole key must
                // compare equal, "userdefinedviews" does not stop at this branch and reaches the
                // next test.
                User = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "userdefinedviews") == 0)
            {
                UserDefinedViews = Convert.ToString(value);
                return true;
            }
            if(_comparer.Compare(key, "usevirtualhosting") == 0)
            {
                UseVirtualHosting = Convert.ToBoolean(value);
                return true;
            }
            if(_comparer.Compare(key, "verbosity") == 0)
            {
                Verbosity = Convert.ToString(value);
                return true;
            }
            // This is the final named property. A key that gets past this test is not a documented
            // property and goes to the undocumented-key check below.
            if(_comparer.Compare(key, "views") == 0)
            {
                Views = Convert.ToString(value);
                return true;
            }
            // Keys that are not named properties are accepted in two cases. The first is when the
            // normalized key appears in ProviderUndocumentedPropertyList, so entries there must be
            // in the same normalized lowercase form to match. The second is when the key starts
            // with "_persist_"; since the key is already lowercased, "_PERSIST_x" qualifies as
            // long as the regex leaves the prefix intact.
            if(ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
            // An existing entry is overwritten and a new one is added, so setting the same key
            // twice keeps only the last value and never throws for a duplicate. Values are stored
            // as strings through Convert.ToString, so a null value is stored as an empty string.
            if(UndocumentedProperties.ContainsKey(key))
                UndocumentedProperties[key] = Convert.ToString(value);
            else
                UndocumentedProperties.Add(key, Convert.ToString(value));
                // Returning true here tells the caller the key was recognized, even though no
                // typed property changed.
                return true;
            }
            // This is reached only when the key matched no named property and was not accepted as
            // undocumented. No state has been changed at this point, so the caller can handle the
            // key without undoing anything.
            return false;
        }
    }
}
