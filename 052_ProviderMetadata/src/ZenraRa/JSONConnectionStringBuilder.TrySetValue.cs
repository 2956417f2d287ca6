/*
 * Maps one connection-string key and its value onto the matching typed property of the builder, or
 * into a string-keyed side store for extra keys. The key is first normalised by a regex
 * replacement and lower-casing, then tested against a fixed chain of lowercase names in
 * alphabetical order. The first branch that matches converts the value with System.Convert to
 * string, bool or int, assigns the property and returns true. Keys that match no named property
 * fall through to a check against ProviderUndocumentedPropertyList and the _persist_ prefix, and a
 * match there stores the value as text in UndocumentedProperties. Any other key returns false, and
 * a failed conversion throws out of the method before the assignment in its branch.
 */
namespace ZenraRa {
    using System;
    using System.Linq;
    using System.Data.Common;

    public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {

        /// <summary>
        /// Returns true when the key was consumed, either by a named property or by the side store,
        /// and false when it was not recognised. This method checks a value only as far as the
        /// Convert call in its branch does, so there is no range check here on ports, sizes, counts
        /// or limits.
        /// </summary>
        private bool TrySetValue(string key, object value) {
            // Normalising once up front means every later comparison sees the same form of the
            // key. The literals below are all lowercase, so without ToLowerInvariant a key spelled
            // with capitals, such as AccessKey, would match only if _comparer ignored case. The
            // invariant culture gives the same result on every machine; a capital I, for example,
            // lowers to i even when the current culture is Turkish.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Branches are tested in order and each one returns, so at most one property is set
            // per call. A new property needs its own branch above the fallback at the end of the
            // chain, or its key would fall into the undocumented check or return false.
            if (_comparer.Compare(key, "accesskey") == 0) {
                // String branches use Convert.ToString(object), which turns null into an empty
                // string and formats other types with the current culture. A boxed 1.5, for
                // example, becomes 1.5 or 1,5 depending on the thread culture.
                this.AccessKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "apikey") == 0) {
                this.ApiKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "authkey") == 0) {
                this.AuthKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "authscheme") == 0) {
                this.AuthScheme = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "authtoken") == 0) {
                this.AuthToken = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "autocache") == 0) {
                // Boolean branches use Convert.ToBoolean(object). The strings True and False are
                // accepted in any letter case with surrounding white space, a boxed number gives
                // true for any non-zero value, and null gives false. A string such as yes or 1
                // throws FormatException, which escapes this method.
                this.AutoCache = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "awsaccesskey") == 0) {
                this.AWSAccessKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awscredentialsfile") == 0) {
                this.AWSCredentialsFile = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awscredentialsfileprofile") == 0) {
                this.AWSCredentialsFileProfile = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awsprincipalarn") == 0) {
                this.AWSPrincipalARN = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awsregion") == 0) {
                this.AWSRegion = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awsrolearn") == 0) {
                this.AWSRoleARN = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awssecretkey") == 0) {
                this.AWSSecretKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "awssessiontoken") == 0) {
                this.AWSSessionToken = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "azureaccesskey") == 0) {
                this.AzureAccessKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "azureenvironment") == 0) {
                this.AzureEnvironment = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "azuresharedaccesssignature") == 0) {
                this.AzureSharedAccessSignature = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "azurestorageaccount") == 0) {
                this.AzureStorageAccount = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "azuretenant") == 0) {
                this.AzureTenant = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "backwardscompatibilitymode") == 0) {
                // As in the other boolean branches, a value of 0 passed as a boxed integer sets
                // false and 2 sets true, while the same digits passed as text throw.
                this.BackwardsCompatibilityMode = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "browsableschemas") == 0) {
                this.BrowsableSchemas = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cacheconnection") == 0) {
                this.CacheConnection = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cachelocation") == 0) {
                this.CacheLocation = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cachemetadata") == 0) {
                this.CacheMetadata = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "cacheprovider") == 0) {
                this.CacheProvider = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "cachetolerance") == 0) {
                // Int32 branches use Convert.ToInt32(object). A string such as 600 parses to 600
                // and null gives 0. A boxed double is rounded to the nearest even integer, so 2.5
                // gives 2 and 3.5 gives 4. Text like 3000000000 throws OverflowException and abc
                // throws FormatException, and either exception leaves CacheTolerance untouched by
                // this call.
                this.CacheTolerance = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "callbackurl") == 0) {
                this.CallbackURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "charset") == 0) {
                this.Charset = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "connectiontype") == 0) {
                this.ConnectionType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "culture") == 0) {
                this.Culture = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "customheaders") == 0) {
                this.CustomHeaders = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "customurlparams") == 0) {
                this.CustomUrlParams = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "datamodel") == 0) {
                // String settings like DataModel are passed to the setter as given text; this
                // method does not compare them with any list of allowed names, so an unknown name
                // is accepted here.
                this.DataModel = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "excludefiles") == 0) {
                this.ExcludeFiles = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallpassword") == 0) {
                this.FirewallPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallport") == 0) {
                // FirewallPort receives whatever Int32 results, so 0, a negative number such as
                // -1, or a value above 65535 all pass through this method unchanged; the same
                // holds for ProxyPort further down.
                this.FirewallPort = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "firewallserver") == 0) {
                this.FirewallServer = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewalltype") == 0) {
                this.FirewallType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "firewalluser") == 0) {
                this.FirewallUser = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "flattenarrays") == 0) {
                // FlattenArrays is converted as a string while FlattenObjects just below is
                // converted as a bool, so the two accept different inputs. Numeric text such as 1
                // is kept as text here but would throw FormatException in the flattenobjects
                // branch.
                this.FlattenArrays = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "flattenobjects") == 0) {
                this.FlattenObjects = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "flattenrowlimit") == 0) {
                // A negative text value such as -5 converts to -5 here with no objection.
                this.FlattenRowLimit = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "generateschemafiles") == 0) {
                this.GenerateSchemaFiles = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "includedropboxteamresources") == 0) {
                this.IncludeDropboxTeamResources = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "includefiles") == 0) {
                this.IncludeFiles = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "initiateoauth") == 0) {
                // InitiateOAuth is stored as text rather than as a bool, so the mode name given is
                // kept as written.
                this.InitiateOAuth = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "jsonformat") == 0) {
                this.JSONFormat = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "jsonpath") == 0) {
                this.JSONPath = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberoskdc") == 0) {
                this.KerberosKDC = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberoskeytabfile") == 0) {
                this.KerberosKeytabFile = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberosrealm") == 0) {
                this.KerberosRealm = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberosservicekdc") == 0) {
                this.KerberosServiceKDC = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberosservicerealm") == 0) {
                this.KerberosServiceRealm = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberosspn") == 0) {
                this.KerberosSPN = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "kerberosticketcache") == 0) {
                this.KerberosTicketCache = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "location") == 0) {
                this.Location = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "logfile") == 0) {
                this.Logfile = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "logmodules") == 0) {
                this.LogModules = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "maximumcolumnsize") == 0) {
                // The value is converted before the setter runs, so a text value like 2,000
                // depends on the current culture's group separator to parse.
                this.MaximumColumnSize = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "maxlogfilecount") == 0) {
                this.MaxLogFileCount = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "maxlogfilesize") == 0) {
                // MaxLogFileSize is kept as text while MaxLogFileCount above is an Int32, so a
                // value like 100MB is accepted here unchanged but would throw FormatException
                // under maxlogfilecount.
                this.MaxLogFileSize = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "maxrows") == 0) {
                // A boxed long above Int32.MaxValue throws OverflowException rather than being
                // clamped to the largest int.
                this.MaxRows = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "metadatadiscoveryuri") == 0) {
                this.MetadataDiscoveryURI = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "mfaserialnumber") == 0) {
                this.MFASerialNumber = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "mfatoken") == 0) {
                this.MFAToken = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthaccesstoken") == 0) {
                this.OAuthAccessToken = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthaccesstokensecret") == 0) {
                this.OAuthAccessTokenSecret = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthaccesstokenurl") == 0) {
                this.OAuthAccessTokenURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthauthorizationurl") == 0) {
                this.OAuthAuthorizationURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthclientid") == 0) {
                this.OAuthClientId = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthclientsecret") == 0) {
                this.OAuthClientSecret = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthexpiresin") == 0) {
                // OAuthExpiresIn is converted as a string, so an integer such as 3600 is stored as
                // the text 3600, and null is stored as an empty string rather than as a missing
                // value.
                this.OAuthExpiresIn = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthgranttype") == 0) {
                this.OAuthGrantType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthincludecallbackurl") == 0) {
                // Boolean conversion; an empty string throws FormatException here, whereas a null
                // value quietly becomes false.
                this.OAuthIncludeCallbackURL = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtaudience") == 0) {
                this.OAuthJWTAudience = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtcert") == 0) {
                this.OAuthJWTCert = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtcertpassword") == 0) {
                this.OAuthJWTCertPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtcertsubject") == 0) {
                this.OAuthJWTCertSubject = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtcerttype") == 0) {
                this.OAuthJWTCertType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtissuer") == 0) {
                this.OAuthJWTIssuer = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtsubject") == 0) {
                this.OAuthJWTSubject = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthjwtvaliditytime") == 0) {
                // OAuthJWTValidityTime is one of the few OAuth settings held as an Int32, so text
                // that is not a whole number throws here instead of being stored.
                this.OAuthJWTValidityTime = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthparams") == 0) {
                this.OAuthParams = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthpasswordgrantmode") == 0) {
                this.OAuthPasswordGrantMode = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthrefreshtoken") == 0) {
                this.OAuthRefreshToken = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthrefreshtokenurl") == 0) {
                this.OAuthRefreshTokenURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthrequesttokenurl") == 0) {
                this.OAuthRequestTokenURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthsettingslocation") == 0) {
                this.OAuthSettingsLocation = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthtokentimestamp") == 0) {
                this.OAuthTokenTimestamp = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthverifier") == 0) {
                this.OAuthVerifier = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "oauthversion") == 0) {
                this.OAuthVersion = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "offline") == 0) {
                // Offline follows the boolean rules above; a boxed integer 1 turns it on, while
                // the text 1 throws.
                this.Offline = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "oraclenamespace") == 0) {
                this.OracleNamespace = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "other") == 0) {
                // Other is an ordinary named branch: it receives the value only for a key that
                // normalises to other, not for keys that failed to match, which continue to the
                // fallback at the end.
                this.Other = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "pagesize") == 0) {
                // The property is spelled Pagesize while the literal is pagesize; since keys are
                // lowercased first, PageSize, PAGESIZE and pagesize in the input all lower to the
                // same string and reach this branch.
                this.Pagesize = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "password") == 0) {
                // Secret values such as this one are assigned as plain strings with no
                // transformation here, and a null value passes an empty string to the setter
                // rather than keeping the previous value.
                this.Password = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "pathseparator") == 0) {
                this.PathSeparator = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "projectid") == 0) {
                this.ProjectId = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyauthscheme") == 0) {
                this.ProxyAuthScheme = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyautodetect") == 0) {
                this.ProxyAutoDetect = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyexceptions") == 0) {
                this.ProxyExceptions = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxypassword") == 0) {
                this.ProxyPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyport") == 0) {
                this.ProxyPort = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyserver") == 0) {
                this.ProxyServer = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyssltype") == 0) {
                this.ProxySSLType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "proxyuser") == 0) {
                this.ProxyUser = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "pseudocolumns") == 0) {
                this.PseudoColumns = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "qualifycolumns") == 0) {
                this.QualifyColumns = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "readonly") == 0) {
                // Readonly uses the boolean conversion, so the text false turns it off and a
                // missing value also yields false.
                this.Readonly = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "region") == 0) {
                this.Region = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "rowscandepth") == 0) {
                // RowScanDepth is converted as a string, so a number passed as a boxed int is
                // stored as its decimal text.
                this.RowScanDepth = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "rtk") == 0) {
                this.RTK = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "scope") == 0) {
                this.Scope = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "secretkey") == 0) {
                this.SecretKey = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "serversideencryption") == 0) {
                this.ServerSideEncryption = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sharepointedition") == 0) {
                this.SharePointEdition = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "simpleuploadlimit") == 0) {
                this.SimpleUploadLimit = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshauthmode") == 0) {
                this.SSHAuthMode = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshclientcert") == 0) {
                this.SSHClientCert = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshclientcertpassword") == 0) {
                this.SSHClientCertPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshclientcertsubject") == 0) {
                this.SSHClientCertSubject = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshclientcerttype") == 0) {
                this.SSHClientCertType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshpassword") == 0) {
                this.SSHPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sshuser") == 0) {
                this.SSHUser = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslclientcert") == 0) {
                this.SSLClientCert = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
                this.SSLClientCertPassword = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
                this.SSLClientCertSubject = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslclientcerttype") == 0) {
                this.SSLClientCertType = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslmode") == 0) {
                this.SSLMode = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "sslservercert") == 0) {
                this.SSLServerCert = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "ssologinurl") == 0) {
                this.SSOLoginURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "ssoproperties") == 0) {
                this.SSOProperties = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "storagebaseurl") == 0) {
                this.StorageBaseURL = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "tables") == 0) {
                this.Tables = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "timeout") == 0) {
                // Timeout is an Int32, so a fractional value such as 30.5 passed as a double
                // rounds to 30, while 31.5 rounds to 32.
                this.Timeout = System.Convert.ToInt32(value);
                return true;
            }
            if (_comparer.Compare(key, "typedetectionscheme") == 0) {
                this.TypeDetectionScheme = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "uri") == 0) {
                // uri and uriseparator are separate literals, and the uri test compares the whole
                // key, so a key that normalises to uriseparator fails it and continues to the next
                // branch; user and userdefinedviews below work the same way.
                this.URI = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "uriseparator") == 0) {
                this.URISeparator = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "user") == 0) {
                this.User = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "userdefinedviews") == 0) {
                this.UserDefinedViews = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "usevirtualhosting") == 0) {
                // UseVirtualHosting is the last boolean in the chain and follows the same accept
                // and throw rules as the others.
                this.UseVirtualHosting = System.Convert.ToBoolean(value);
                return true;
            }
            if (_comparer.Compare(key, "verbosity") == 0) {
                this.Verbosity = System.Convert.ToString(value);
                return true;
            }
            if (_comparer.Compare(key, "views") == 0) {
                this.Views = System.Convert.ToString(value);
                return true;
            }
            // Reached only when no named branch matched. A key is kept if it appears in
            // ProviderUndocumentedPropertyList or begins with _persist_. The prefix test runs on
            // the normalised key, so it succeeds only when the normalisation leaves that prefix in
            // place, and StartsWith(string) compares using the current culture's rules.
            if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_")) {
                // Checking ContainsKey first means Add is called only for a key not yet present,
                // and a repeated key overwrites its earlier entry, so the last value set for a key
                // wins.
                if (UndocumentedProperties.ContainsKey(key)) {
                    // Values in the side store are held as text whatever their original type, so a
                    // boolean true is stored as True and null as an empty string.
                    UndocumentedProperties[key] = System.Convert.ToString(value);
                } else {
                    // The entry is keyed by the normalised, lowercased key rather than the
                    // spelling the caller passed, so lookups into UndocumentedProperties must use
                    // that form.
                    UndocumentedProperties.Add(key, System.Convert.ToString(value));
                }
                // The update and the add path both return true, so the result does not tell an
                // undocumented key apart from a named one.
                return true;
            }
            // False means the key matched no branch and this call changed nothing. A key whose
            // value failed to convert never gets here, because the exception leaves the method
            // first.
            return false;
        }
    }
}
