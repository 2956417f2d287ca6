/*
 * Maps one connection-string key and value onto the builder's typed settings. TrySetValue first
 * normalizes the key, then walks a chain of name comparisons. The first branch that matches
 * converts the value to that setting's type (string, bool or int) and assigns it through the
 * property setter. A key that matches no setting is kept as text in UndocumentedProperties if it
 * appears in ProviderUndocumentedPropertyList or begins with "_persist_" after normalization. The
 * boolean result tells the caller whether the key was taken, so the caller decides what to do with
 * an unknown one.
 */
using System;
using System.Data.Common;

namespace ZenraRa
{
    public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Returns true when the key was absorbed, either into a named setting or into
        /// UndocumentedProperties, and false when it matched nothing; on false this method assigns
        /// nothing. The value is converted only inside the matching branch, so a failed conversion
        /// throws before the setter runs and that setting keeps its earlier value. No exception
        /// handling is present here: a FormatException, InvalidCastException or OverflowException
        /// from Convert reaches the caller. The value parameter is typed as object, so callers may
        /// pass text or already-typed values such as a bool or an int.
        /// </summary>
        private bool TrySetValue(String key, object value)
        {
            // The key is rewritten before any comparison. Whatever regex matches is removed, and
            // the rest is lowercased with invariant rules, so the result does not depend on the
            // current culture. Every literal below is lowercase, so this step is what lets
            // mixed-case input match. For example, a key that leaves the regex step as
            // "OAuthClientId" becomes "oauthclientid" and selects the OAuthClientId branch. The
            // normalized key, not the caller's spelling, is also what becomes the
            // UndocumentedProperties key, so two spellings that normalize alike share one entry. A
            // null key throws from Regex.Replace here.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // Starts as true because every matching branch only assigns a setting and leaves the
            // flag alone; only the final else clears it. This keeps a single return point. A new
            // setting is added by inserting one more else-if branch before the
            // undocumented-property check, without touching the flag. Because named settings are
            // tested first, a key that also appears in ProviderUndocumentedPropertyList still goes
            // to its typed property and never reaches UndocumentedProperties.
            bool hasMatch = true;
            // Branches are tested top to bottom and the first comparison that returns zero wins,
            // so at most one setting changes per call. Each branch converts with the Convert
            // method that matches the property's type. Boolean settings accept true or false as
            // text in any letter case, so "TRUE" works but the string "1" throws FormatException.
            // Integer settings parse text such as "30" to 30. A double 30.5 rounds to even and
            // gives 30, while 31.5 gives 32. A null value becomes an empty string, false or 0,
            // depending on the target type.
            if (_comparer.Compare(key, "accesskey") == 0)
                AccessKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "apikey") == 0)
                ApiKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "authkey") == 0)
                AuthKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "authscheme") == 0)
                AuthScheme = Convert.ToString(value);
            else if (_comparer.Compare(key, "authtoken") == 0)
                AuthToken = Convert.ToString(value);
            else if (_comparer.Compare(key, "autocache") == 0)
                AutoCache = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "awsaccesskey") == 0)
                AWSAccessKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "awscredentialsfile") == 0)
                AWSCredentialsFile = Convert.ToString(value);
            else if (_comparer.Compare(key, "awscredentialsfileprofile") == 0)
                AWSCredentialsFileProfile = Convert.ToString(value);
            else if (_comparer.Compare(key, "awsprincipalarn") == 0)
                AWSPrincipalARN = Convert.ToString(value);
            else if (_comparer.Compare(key, "awsregion") == 0)
                AWSRegion = Convert.ToString(value);
            else if (_comparer.Compare(key, "awsrolearn") == 0)
                AWSRoleARN = Convert.ToString(value);
            else if (_comparer.Compare(key, "awssecretkey") == 0)
                AWSSecretKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "awssessiontoken") == 0)
                AWSSessionToken = Convert.ToString(value);
            else if (_comparer.Compare(key, "azureaccesskey") == 0)
                AzureAccessKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "azureenvironment") == 0)
                AzureEnvironment = Convert.ToString(value);
            else if (_comparer.Compare(key, "azuresharedaccesssignature") == 0)
                AzureSharedAccessSignature = Convert.ToString(value);
            else if (_comparer.Compare(key, "azurestorageaccount") == 0)
                AzureStorageAccount = Convert.ToString(value);
            else if (_comparer.Compare(key, "azuretenant") == 0)
                AzureTenant = Convert.ToString(value);
            else if (_comparer.Compare(key, "backwardscompatibilitymode") == 0)
                BackwardsCompatibilityMode = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "browsableschemas") == 0)
                BrowsableSchemas = Convert.ToString(value);
            else if (_comparer.Compare(key, "cacheconnection") == 0)
                CacheConnection = Convert.ToString(value);
            else if (_comparer.Compare(key, "cachelocation") == 0)
                CacheLocation = Convert.ToString(value);
            else if (_comparer.Compare(key, "cachemetadata") == 0)
                CacheMetadata = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "cacheprovider") == 0)
                CacheProvider = Convert.ToString(value);
            else if (_comparer.Compare(key, "cachetolerance") == 0)
                CacheTolerance = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "callbackurl") == 0)
                CallbackURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "charset") == 0)
                Charset = Convert.ToString(value);
            else if (_comparer.Compare(key, "clientculture") == 0)
                ClientCulture = Convert.ToString(value);
            else if (_comparer.Compare(key, "connectiontype") == 0)
                ConnectionType = Convert.ToString(value);
            else if (_comparer.Compare(key, "culture") == 0)
                Culture = Convert.ToString(value);
            else if (_comparer.Compare(key, "customheaders") == 0)
                CustomHeaders = Convert.ToString(value);
            else if (_comparer.Compare(key, "customurlparams") == 0)
                CustomUrlParams = Convert.ToString(value);
            else if (_comparer.Compare(key, "datamodel") == 0)
                DataModel = Convert.ToString(value);
            else if (_comparer.Compare(key, "excludefiles") == 0)
                ExcludeFiles = Convert.ToString(value);
            else if (_comparer.Compare(key, "firewallpassword") == 0)
                FirewallPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "firewallport") == 0)
                FirewallPort = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "firewallserver") == 0)
                FirewallServer = Convert.ToString(value);
            else if (_comparer.Compare(key, "firewalltype") == 0)
                FirewallType = Convert.ToString(value);
            else if (_comparer.Compare(key, "firewalluser") == 0)
                FirewallUser = Convert.ToString(value);
            else if (_comparer.Compare(key, "flattenarrays") == 0)
                FlattenArrays = Convert.ToString(value);
            else if (_comparer.Compare(key, "flattenobjects") == 0)
                FlattenObjects = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "flattenrowlimit") == 0)
                FlattenRowLimit = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "generateschemafiles") == 0)
                GenerateSchemaFiles = Convert.ToString(value);
            else if (_comparer.Compare(key, "includedropboxteamresources") == 0)
                IncludeDropboxTeamResources = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "includefiles") == 0)
                IncludeFiles = Convert.ToString(value);
            else if (_comparer.Compare(key, "initiateoauth") == 0)
                InitiateOAuth = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberoskdc") == 0)
                KerberosKDC = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberoskeytabfile") == 0)
                KerberosKeytabFile = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberosrealm") == 0)
                KerberosRealm = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberosservicekdc") == 0)
                KerberosServiceKDC = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberosservicerealm") == 0)
                KerberosServiceRealm = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberosspn") == 0)
                KerberosSPN = Convert.ToString(value);
            else if (_comparer.Compare(key, "kerberosticketcache") == 0)
                KerberosTicketCache = Convert.ToString(value);
            else if (_comparer.Compare(key, "location") == 0)
                Location = Convert.ToString(value);
            else if (_comparer.Compare(key, "logfile") == 0)
                Logfile = Convert.ToString(value);
            else if (_comparer.Compare(key, "logmodules") == 0)
                LogModules = Convert.ToString(value);
            else if (_comparer.Compare(key, "maximumcolumnsize") == 0)
                MaximumColumnSize = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "maxlogfilecount") == 0)
                MaxLogFileCount = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "maxlogfilesize") == 0)
                MaxLogFileSize = Convert.ToString(value);
            else if (_comparer.Compare(key, "maxrows") == 0)
                MaxRows = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "metadatadiscoveryuri") == 0)
                MetadataDiscoveryURI = Convert.ToString(value);
            else if (_comparer.Compare(key, "mfaserialnumber") == 0)
                MFASerialNumber = Convert.ToString(value);
            else if (_comparer.Compare(key, "mfatoken") == 0)
                MFAToken = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthaccesstoken") == 0)
                OAuthAccessToken = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthaccesstokensecret") == 0)
                OAuthAccessTokenSecret = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthaccesstokenurl") == 0)
                OAuthAccessTokenURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthauthorizationurl") == 0)
                OAuthAuthorizationURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthclientid") == 0)
                OAuthClientId = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthclientsecret") == 0)
                OAuthClientSecret = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthexpiresin") == 0)
                OAuthExpiresIn = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthgranttype") == 0)
                OAuthGrantType = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthincludecallbackurl") == 0)
                OAuthIncludeCallbackURL = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "oauthjwtaudience") == 0)
                OAuthJWTAudience = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtcert") == 0)
                OAuthJWTCert = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtcertpassword") == 0)
                OAuthJWTCertPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtcertsubject") == 0)
                OAuthJWTCertSubject = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtcerttype") == 0)
                OAuthJWTCertType = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtissuer") == 0)
                OAuthJWTIssuer = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtsubject") == 0)
                OAuthJWTSubject = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthjwtvaliditytime") == 0)
                OAuthJWTValidityTime = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "oauthparams") == 0)
                OAuthParams = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthpasswordgrantmode") == 0)
                OAuthPasswordGrantMode = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthrefreshtoken") == 0)
                OAuthRefreshToken = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthrefreshtokenurl") == 0)
                OAuthRefreshTokenURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthrequesttokenurl") == 0)
                OAuthRequestTokenURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthsettingslocation") == 0)
                OAuthSettingsLocation = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthtokentimestamp") == 0)
                OAuthTokenTimestamp = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthverifier") == 0)
                OAuthVerifier = Convert.ToString(value);
            else if (_comparer.Compare(key, "oauthversion") == 0)
                OAuthVersion = Convert.ToString(value);
            else if (_comparer.Compare(key, "offline") == 0)
                Offline = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "oraclenamespace") == 0)
                OracleNamespace = Convert.ToString(value);
            else if (_comparer.Compare(key, "other") == 0)
                Other = Convert.ToString(value);
            else if (_comparer.Compare(key, "pagesize") == 0)
                Pagesize = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "password") == 0)
                Password = Convert.ToString(value);
            else if (_comparer.Compare(key, "pathseparator") == 0)
                PathSeparator = Convert.ToString(value);
            else if (_comparer.Compare(key, "projectid") == 0)
                ProjectId = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxyauthscheme") == 0)
                ProxyAuthScheme = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxyautodetect") == 0)
                ProxyAutoDetect = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "proxyexceptions") == 0)
                ProxyExceptions = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxypassword") == 0)
                ProxyPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxyport") == 0)
                ProxyPort = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "proxyserver") == 0)
                ProxyServer = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxyssltype") == 0)
                ProxySSLType = Convert.ToString(value);
            else if (_comparer.Compare(key, "proxyuser") == 0)
                ProxyUser = Convert.ToString(value);
            else if (_comparer.Compare(key, "pseudocolumns") == 0)
                PseudoColumns = Convert.ToString(value);
            else if (_comparer.Compare(key, "pushattributes") == 0)
                PushAttributes = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "qualifycolumns") == 0)
                QualifyColumns = Convert.ToString(value);
            else if (_comparer.Compare(key, "readonly") == 0)
                Readonly = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "region") == 0)
                Region = Convert.ToString(value);
            else if (_comparer.Compare(key, "rowscandepth") == 0)
                RowScanDepth = Convert.ToString(value);
            else if (_comparer.Compare(key, "rtk") == 0)
                RTK = Convert.ToString(value);
            else if (_comparer.Compare(key, "scope") == 0)
                Scope = Convert.ToString(value);
            else if (_comparer.Compare(key, "secretkey") == 0)
                SecretKey = Convert.ToString(value);
            else if (_comparer.Compare(key, "serversideencryption") == 0)
                ServerSideEncryption = Convert.ToString(value);
            else if (_comparer.Compare(key, "sharepointedition") == 0)
                SharePointEdition = Convert.ToString(value);
            else if (_comparer.Compare(key, "simpleuploadlimit") == 0)
                SimpleUploadLimit = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshauthmode") == 0)
                SSHAuthMode = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshclientcert") == 0)
                SSHClientCert = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshclientcertpassword") == 0)
                SSHClientCertPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshclientcertsubject") == 0)
                SSHClientCertSubject = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshclientcerttype") == 0)
                SSHClientCertType = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshpassword") == 0)
                SSHPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "sshuser") == 0)
                SSHUser = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslclientcert") == 0)
                SSLClientCert = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslclientcertpassword") == 0)
                SSLClientCertPassword = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslclientcertsubject") == 0)
                SSLClientCertSubject = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslclientcerttype") == 0)
                SSLClientCertType = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslmode") == 0)
                SSLMode = Convert.ToString(value);
            else if (_comparer.Compare(key, "sslservercert") == 0)
                SSLServerCert = Convert.ToString(value);
            else if (_comparer.Compare(key, "ssologinurl") == 0)
                SSOLoginURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "ssoproperties") == 0)
                SSOProperties = Convert.ToString(value);
            else if (_comparer.Compare(key, "storagebaseurl") == 0)
                StorageBaseURL = Convert.ToString(value);
            else if (_comparer.Compare(key, "tables") == 0)
                Tables = Convert.ToString(value);
            else if (_comparer.Compare(key, "timeout") == 0)
                Timeout = Convert.ToInt32(value);
            else if (_comparer.Compare(key, "typedetectionscheme") == 0)
                TypeDetectionScheme = Convert.ToString(value);
            else if (_comparer.Compare(key, "uri") == 0)
                URI = Convert.ToString(value);
            else if (_comparer.Compare(key, "uriseparator") == 0)
                URISeparator = Convert.ToString(value);
            else if (_comparer.Compare(key, "user") == 0)
                User = Convert.ToString(value);
            else if (_comparer.Compare(key, "userdefinedviews") == 0)
                UserDefinedViews = Convert.ToString(value);
            else if (_comparer.Compare(key, "usevirtualhosting") == 0)
                UseVirtualHosting = Convert.ToBoolean(value);
            else if (_comparer.Compare(key, "verbosity") == 0)
                Verbosity = Convert.ToString(value);
            else if (_comparer.Compare(key, "views") == 0)
                Views = Convert.ToString(value);
            else if (_comparer.Compare(key, "xmlformat") == 0)
                XMLFormat = Convert.ToString(value);
            else if (_comparer.Compare(key, "xpath") == 0)
                XPath = Convert.ToString(value);
            else if (ProviderUndocumentedPropertyList.Contains(key) || key.StartsWith("_persist_"))
            {
                // Reached only when no named setting matched and the normalized key is listed in
                // ProviderUndocumentedPropertyList or starts with "_persist_". Because lowercasing
                // happens first, an input of "_PERSIST_Foo" that the regex leaves intact is stored
                // as "_persist_foo". The value is stored as text whatever its type. Checking
                // ContainsKey first lets a repeated key replace the earlier value instead of going
                // through Add a second time. For example, setting "_persist_a" to 1 and then to 2
                // leaves one entry holding "2".
                if (UndocumentedProperties.ContainsKey(key))
                    UndocumentedProperties[key] = Convert.ToString(value);
                else
                    UndocumentedProperties.Add(key, Convert.ToString(value));
            }
            else
                hasMatch = false;
            // True means the key was consumed by a setting or by UndocumentedProperties. False
            // means the normalized key matched neither and nothing was assigned, so the caller can
            // treat the pair as unrecognized. A failed conversion throws before this line is
            // reached, so a false result signals only an unknown key, never a value that could not
            // be converted.
            return hasMatch;
        }
    }
}
