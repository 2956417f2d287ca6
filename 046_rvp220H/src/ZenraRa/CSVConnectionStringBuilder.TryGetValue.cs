/*
 * Looks up one connection property by name for a CSV connection-string builder, returns its value
 * through an out parameter and reports whether the name is known. The incoming key is first
 * cleaned with the class's regex and lowered, then compared in turn against a fixed run of
 * lowercase literals, each tied to one property getter of the same partial class. Names that miss
 * the fixed run fall through to two more tiers: names in ProviderUndocumentedPropertyList, then
 * names starting with "_persist_", both answered from the UndocumentedProperties dictionary. Only
 * when all three tiers miss does the method return false. The regex, _comparer, the properties and
 * both collections are declared outside this method and are only read here.
 */
namespace ZenraRa {
    using System;
    using System.Data.Odbc;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.Versioning;
    using System.Security.Permissions;
    using System.Threading;


    public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder {
        /// <summary>
        /// Overrides DbConnectionStringBuilder.TryGetValue, so calls made through the base type
        /// land here too; base.TryGetValue is never called, so every answer comes from the tiers
        /// below. A true result means the name is recognized, not that a value is set: a listed
        /// undocumented name with nothing stored, or a "_persist_" name with nothing stored, yields
        /// true with value null, and a fixed-run name yields whatever its getter currently returns.
        /// </summary>
        public override bool TryGetValue(string key, out object value) {
            // Normalization runs before any comparison: every match of regex is removed and the
            // rest is lowered with the invariant culture, so matching ignores case and does not
            // depend on the current thread culture. For example, "MaxRows" and "MAXROWS" both
            // become "maxrows", provided the regex removes none of those characters. The
            // reassigned key is also what the dictionary and prefix lookups further down see, so
            // entries in UndocumentedProperties must be stored under this same normalized form to
            // be found.
            key = regex.Replace(key, string.Empty).ToLowerInvariant();
            // An out parameter must be assigned on every path; setting null up front means the
            // final false return hands back null without its own assignment.
            value = null;
                // Each check compares the whole normalized key with one literal through _comparer
                // and treats 0 as a match; the first match returns at once, so no later check
                // runs. Every literal is lowercase, which lets it match the lowered key even if
                // _comparer is case-sensitive. The literals are distinct and kept in alphabetical
                // order, so a new fixed key can be inserted at its alphabetical place without
                // shadowing or being shadowed by another.
                if (0 == _comparer.Compare(key, "accesskey")) {
                    // The getter runs at lookup time, so the returned value reflects the
                    // property's current state and any logic in its getter; nothing is cached by
                    // this method.
                    value = AccessKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "aggregatefiles")) {
                    value = AggregateFiles;
                    return true;
                }
                if (0 == _comparer.Compare(key, "apikey")) {
                    value = ApiKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "authkey")) {
                    value = AuthKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "authscheme")) {
                    value = AuthScheme;
                    return true;
                }
                if (0 == _comparer.Compare(key, "authtoken")) {
                    value = AuthToken;
                    return true;
                }
                if (0 == _comparer.Compare(key, "autocache")) {
                    value = AutoCache;
                    return true;
                }
                // "awsaccesskey" and "accesskey" are separate entries; because the whole string is
                // compared, "AccessKey" is answered by AccessKey above and never reaches
                // AWSAccessKey.
                if (0 == _comparer.Compare(key, "awsaccesskey")) {
                    value = AWSAccessKey;
                    return true;
                }
                // Whole-string comparison keeps "awscredentialsfile" from capturing
                // "awscredentialsfileprofile": for the longer key this check is not a match even
                // though it is tested first, so control moves on to the next check, which returns
                // AWSCredentialsFileProfile.
                if (0 == _comparer.Compare(key, "awscredentialsfile")) {
                    value = AWSCredentialsFile;
                    return true;
                }
                if (0 == _comparer.Compare(key, "awscredentialsfileprofile")) {
                    value = AWSCredentialsFileProfile;
                    return true;
                }
                if (0 == _comparer.Compare(key, "awsprincipalarn")) {
                    value = AWSPrincipalARN;
                    return true;
                }
                // "awsregion" and the later "region" map to different properties, AWSRegion and
                // Region; neither serves as a fallback for the other, so a caller has to pass the
                // exact name.
                if (0 == _comparer.Compare(key, "awsregion")) {
                    value = AWSRegion;
                    return true;
                }
                if (0 == _comparer.Compare(key, "awsrolearn")) {
                    value = AWSRoleARN;
                    return true;
                }
                if (0 == _comparer.Compare(key, "awssecretkey")) {
                    value = AWSSecretKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "awssessiontoken")) {
                    value = AWSSessionToken;
                    return true;
                }
                // "azureaccesskey" is a third access-key name next to "accesskey" and
                // "awsaccesskey"; each returns its own property, and none of the three is derived
                // from another here.
                if (0 == _comparer.Compare(key, "azureaccesskey")) {
                    value = AzureAccessKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "azureenvironment")) {
                    value = AzureEnvironment;
                    return true;
                }
                if (0 == _comparer.Compare(key, "azuresharedaccesssignature")) {
                    value = AzureSharedAccessSignature;
                    return true;
                }
                if (0 == _comparer.Compare(key, "azurestorageaccount")) {
                    value = AzureStorageAccount;
                    return true;
                }
                if (0 == _comparer.Compare(key, "azuretenant")) {
                    value = AzureTenant;
                    return true;
                }
                if (0 == _comparer.Compare(key, "batchnamingconvention")) {
                    value = BatchNamingConvention;
                    return true;
                }
                if (0 == _comparer.Compare(key, "browsableschemas")) {
                    value = BrowsableSchemas;
                    return true;
                }
                if (0 == _comparer.Compare(key, "cacheconnection")) {
                    value = CacheConnection;
                    return true;
                }
                if (0 == _comparer.Compare(key, "cachelocation")) {
                    value = CacheLocation;
                    return true;
                }
                if (0 == _comparer.Compare(key, "cachemetadata")) {
                    value = CacheMetadata;
                    return true;
                }
                if (0 == _comparer.Compare(key, "cacheprovider")) {
                    value = CacheProvider;
                    return true;
                }
                if (0 == _comparer.Compare(key, "cachetolerance")) {
                    value = CacheTolerance;
                    return true;
                }
                if (0 == _comparer.Compare(key, "callbackurl")) {
                    value = CallbackURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "charset")) {
                    value = Charset;
                    return true;
                }
                // "clientculture" and the later "culture" are distinct keys: "ClientCulture"
                // lowers to "clientculture" and stops here, while "Culture" fails this check and
                // is matched four entries further on.
                if (0 == _comparer.Compare(key, "clientculture")) {
                    value = ClientCulture;
                    return true;
                }
                if (0 == _comparer.Compare(key, "columncount")) {
                    value = ColumnCount;
                    return true;
                }
                if (0 == _comparer.Compare(key, "connectiontype")) {
                    value = ConnectionType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "createbatchfolder")) {
                    value = CreateBatchFolder;
                    return true;
                }
                if (0 == _comparer.Compare(key, "culture")) {
                    value = Culture;
                    return true;
                }
                if (0 == _comparer.Compare(key, "customheaders")) {
                    value = CustomHeaders;
                    return true;
                }
                if (0 == _comparer.Compare(key, "customurlparams")) {
                    value = CustomUrlParams;
                    return true;
                }
                if (0 == _comparer.Compare(key, "directoryretrievaldepth")) {
                    value = DirectoryRetrievalDepth;
                    return true;
                }
                // "excludefileextensions" sorts before "excludefiles", and the two share the
                // prefix "excludefile"; with whole-string comparison neither can answer for the
                // other, so swapping their order would change no result.
                if (0 == _comparer.Compare(key, "excludefileextensions")) {
                    value = ExcludeFileExtensions;
                    return true;
                }
                if (0 == _comparer.Compare(key, "excludefiles")) {
                    value = ExcludeFiles;
                    return true;
                }
                if (0 == _comparer.Compare(key, "extendedproperties")) {
                    value = ExtendedProperties;
                    return true;
                }
                // "firewallpassword" is one of several password keys, alongside
                // "oauthjwtcertpassword", "password", "proxypassword", "sshclientcertpassword",
                // "sshpassword" and "sslclientcertpassword"; a bare "Password" matches only the
                // "password" entry and never one of these.
                if (0 == _comparer.Compare(key, "firewallpassword")) {
                    value = FirewallPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "firewallport")) {
                    value = FirewallPort;
                    return true;
                }
                if (0 == _comparer.Compare(key, "firewallserver")) {
                    value = FirewallServer;
                    return true;
                }
                if (0 == _comparer.Compare(key, "firewalltype")) {
                    value = FirewallType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "firewalluser")) {
                    value = FirewallUser;
                    return true;
                }
                if (0 == _comparer.Compare(key, "fmt")) {
                    value = FMT;
                    return true;
                }
                if (0 == _comparer.Compare(key, "generateschemafiles")) {
                    value = GenerateSchemaFiles;
                    return true;
                }
                if (0 == _comparer.Compare(key, "ignoreblankrows")) {
                    value = IgnoreBlankRows;
                    return true;
                }
                if (0 == _comparer.Compare(key, "ignoreincompleterows")) {
                    value = IgnoreIncompleteRows;
                    return true;
                }
                if (0 == _comparer.Compare(key, "includecolumnheaders")) {
                    value = IncludeColumnHeaders;
                    return true;
                }
                if (0 == _comparer.Compare(key, "includedropboxteamresources")) {
                    value = IncludeDropboxTeamResources;
                    return true;
                }
                if (0 == _comparer.Compare(key, "includeemptyheaders")) {
                    value = IncludeEmptyHeaders;
                    return true;
                }
                if (0 == _comparer.Compare(key, "includefiles")) {
                    value = IncludeFiles;
                    return true;
                }
                if (0 == _comparer.Compare(key, "includesubdirectories")) {
                    value = IncludeSubdirectories;
                    return true;
                }
                if (0 == _comparer.Compare(key, "initiateoauth")) {
                    value = InitiateOAuth;
                    return true;
                }
                if (0 == _comparer.Compare(key, "insertmode")) {
                    value = InsertMode;
                    return true;
                }
                // "kerberoskdc" and "kerberosservicekdc" are separate entries; a normalized
                // "kerberosservicekdc" is not a match here and is caught three checks later.
                if (0 == _comparer.Compare(key, "kerberoskdc")) {
                    value = KerberosKDC;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberoskeytabfile")) {
                    value = KerberosKeytabFile;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberosrealm")) {
                    value = KerberosRealm;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberosservicekdc")) {
                    value = KerberosServiceKDC;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberosservicerealm")) {
                    value = KerberosServiceRealm;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberosspn")) {
                    value = KerberosSPN;
                    return true;
                }
                if (0 == _comparer.Compare(key, "kerberosticketcache")) {
                    value = KerberosTicketCache;
                    return true;
                }
                // Only the bare name "location" reaches Location; "cachelocation",
                // "oauthsettingslocation" and "schemainilocation" each have their own check and
                // are never routed here.
                if (0 == _comparer.Compare(key, "location")) {
                    value = Location;
                    return true;
                }
                if (0 == _comparer.Compare(key, "logfile")) {
                    value = Logfile;
                    return true;
                }
                if (0 == _comparer.Compare(key, "logmodules")) {
                    value = LogModules;
                    return true;
                }
                if (0 == _comparer.Compare(key, "maxcelllength")) {
                    value = MaxCellLength;
                    return true;
                }
                if (0 == _comparer.Compare(key, "maximumcolumnsize")) {
                    value = MaximumColumnSize;
                    return true;
                }
                if (0 == _comparer.Compare(key, "maxlogfilecount")) {
                    value = MaxLogFileCount;
                    return true;
                }
                if (0 == _comparer.Compare(key, "maxlogfilesize")) {
                    value = MaxLogFileSize;
                    return true;
                }
                // Traced example: "MaxRows" normalizes to "maxrows", every earlier check is not a
                // match, this one is, and value receives the current MaxRows getter result with a
                // true return.
                if (0 == _comparer.Compare(key, "maxrows")) {
                    value = MaxRows;
                    return true;
                }
                if (0 == _comparer.Compare(key, "metadatadiscoveryuri")) {
                    value = MetadataDiscoveryURI;
                    return true;
                }
                if (0 == _comparer.Compare(key, "mfaserialnumber")) {
                    value = MFASerialNumber;
                    return true;
                }
                if (0 == _comparer.Compare(key, "mfatoken")) {
                    value = MFAToken;
                    return true;
                }
                if (0 == _comparer.Compare(key, "nullvalues")) {
                    value = NullValues;
                    return true;
                }
                // "oauthaccesstoken" is tested before "oauthaccesstokensecret" and
                // "oauthaccesstokenurl", yet it does not capture them: the comparison covers the
                // full key, so a longer name is not a match here and goes on to its own entry.
                if (0 == _comparer.Compare(key, "oauthaccesstoken")) {
                    value = OAuthAccessToken;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthaccesstokensecret")) {
                    value = OAuthAccessTokenSecret;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthaccesstokenurl")) {
                    value = OAuthAccessTokenURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthauthorizationurl")) {
                    value = OAuthAuthorizationURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthclientid")) {
                    value = OAuthClientId;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthclientsecret")) {
                    value = OAuthClientSecret;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthexpiresin")) {
                    value = OAuthExpiresIn;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthgranttype")) {
                    value = OAuthGrantType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthincludecallbackurl")) {
                    value = OAuthIncludeCallbackURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtcert")) {
                    value = OAuthJWTCert;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtcertpassword")) {
                    value = OAuthJWTCertPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtcertsubject")) {
                    value = OAuthJWTCertSubject;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtcerttype")) {
                    value = OAuthJWTCertType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtissuer")) {
                    value = OAuthJWTIssuer;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthjwtsubject")) {
                    value = OAuthJWTSubject;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthparams")) {
                    value = OAuthParams;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthpasswordgrantmode")) {
                    value = OAuthPasswordGrantMode;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthrefreshtoken")) {
                    value = OAuthRefreshToken;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthrefreshtokenurl")) {
                    value = OAuthRefreshTokenURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthrequesttokenurl")) {
                    value = OAuthRequestTokenURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthsettingslocation")) {
                    value = OAuthSettingsLocation;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthtokentimestamp")) {
                    value = OAuthTokenTimestamp;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthverifier")) {
                    value = OAuthVerifier;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oauthversion")) {
                    value = OAuthVersion;
                    return true;
                }
                if (0 == _comparer.Compare(key, "offline")) {
                    value = Offline;
                    return true;
                }
                if (0 == _comparer.Compare(key, "oraclenamespace")) {
                    value = OracleNamespace;
                    return true;
                }
                // "other" is matched like any fixed key; its value comes straight from the Other
                // getter, and this method neither parses nor splits it.
                if (0 == _comparer.Compare(key, "other")) {
                    value = Other;
                    return true;
                }
                if (0 == _comparer.Compare(key, "pagesize")) {
                    value = Pagesize;
                    return true;
                }
                // Matches only the exact name "password"; prefixed password keys such as
                // "proxypassword" or "sshpassword" have their own checks and never fall back to
                // this one.
                if (0 == _comparer.Compare(key, "password")) {
                    value = Password;
                    return true;
                }
                if (0 == _comparer.Compare(key, "pathseparator")) {
                    value = PathSeparator;
                    return true;
                }
                if (0 == _comparer.Compare(key, "projectid")) {
                    value = ProjectId;
                    return true;
                }
                // "proxyauthscheme" and "authscheme" are independent entries; an "AuthScheme" key
                // is answered far earlier and has no effect on ProxyAuthScheme.
                if (0 == _comparer.Compare(key, "proxyauthscheme")) {
                    value = ProxyAuthScheme;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyautodetect")) {
                    value = ProxyAutoDetect;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyexceptions")) {
                    value = ProxyExceptions;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxypassword")) {
                    value = ProxyPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyport")) {
                    value = ProxyPort;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyserver")) {
                    value = ProxyServer;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyssltype")) {
                    value = ProxySSLType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "proxyuser")) {
                    value = ProxyUser;
                    return true;
                }
                if (0 == _comparer.Compare(key, "pseudocolumns")) {
                    value = PseudoColumns;
                    return true;
                }
                if (0 == _comparer.Compare(key, "pushemptyvaluesasnull")) {
                    value = PushEmptyValuesAsNull;
                    return true;
                }
                if (0 == _comparer.Compare(key, "quotecharacter")) {
                    value = QuoteCharacter;
                    return true;
                }
                if (0 == _comparer.Compare(key, "quoteescapecharacter")) {
                    value = QuoteEscapeCharacter;
                    return true;
                }
                if (0 == _comparer.Compare(key, "readonly")) {
                    value = Readonly;
                    return true;
                }
                if (0 == _comparer.Compare(key, "region")) {
                    value = Region;
                    return true;
                }
                if (0 == _comparer.Compare(key, "rowdelimiter")) {
                    value = RowDelimiter;
                    return true;
                }
                if (0 == _comparer.Compare(key, "rowscandepth")) {
                    value = RowScanDepth;
                    return true;
                }
                if (0 == _comparer.Compare(key, "rtk")) {
                    value = RTK;
                    return true;
                }
                if (0 == _comparer.Compare(key, "schemainilocation")) {
                    value = SchemaIniLocation;
                    return true;
                }
                if (0 == _comparer.Compare(key, "scope")) {
                    value = Scope;
                    return true;
                }
                // "secretkey" and "awssecretkey" return different properties; the AWS form is
                // answered earlier and does not reach this check.
                if (0 == _comparer.Compare(key, "secretkey")) {
                    value = SecretKey;
                    return true;
                }
                if (0 == _comparer.Compare(key, "serversideencryption")) {
                    value = ServerSideEncryption;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sharepointedition")) {
                    value = SharePointEdition;
                    return true;
                }
                if (0 == _comparer.Compare(key, "simpleuploadlimit")) {
                    value = SimpleUploadLimit;
                    return true;
                }
                if (0 == _comparer.Compare(key, "skipheadercomments")) {
                    value = SkipHeaderComments;
                    return true;
                }
                if (0 == _comparer.Compare(key, "skiptop")) {
                    value = SkipTop;
                    return true;
                }
                // The "sshclientcert" and "sslclientcert" sets differ by one letter, and each has
                // four entries (cert, password, subject, type); a name with the other letter is a
                // different key and returns a different property, not a near match.
                if (0 == _comparer.Compare(key, "sshauthmode")) {
                    value = SSHAuthMode;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshclientcert")) {
                    value = SSHClientCert;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshclientcertpassword")) {
                    value = SSHClientCertPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshclientcertsubject")) {
                    value = SSHClientCertSubject;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshclientcerttype")) {
                    value = SSHClientCertType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshpassword")) {
                    value = SSHPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sshuser")) {
                    value = SSHUser;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslclientcert")) {
                    value = SSLClientCert;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslclientcertpassword")) {
                    value = SSLClientCertPassword;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslclientcertsubject")) {
                    value = SSLClientCertSubject;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslclientcerttype")) {
                    value = SSLClientCertType;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslmode")) {
                    value = SSLMode;
                    return true;
                }
                if (0 == _comparer.Compare(key, "sslservercert")) {
                    value = SSLServerCert;
                    return true;
                }
                if (0 == _comparer.Compare(key, "ssologinurl")) {
                    value = SSOLoginURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "ssoproperties")) {
                    value = SSOProperties;
                    return true;
                }
                if (0 == _comparer.Compare(key, "storagebaseurl")) {
                    value = StorageBaseURL;
                    return true;
                }
                if (0 == _comparer.Compare(key, "tables")) {
                    value = Tables;
                    return true;
                }
                if (0 == _comparer.Compare(key, "timeout")) {
                    value = Timeout;
                    return true;
                }
                if (0 == _comparer.Compare(key, "trimspaces")) {
                    value = TrimSpaces;
                    return true;
                }
                if (0 == _comparer.Compare(key, "truncateoninserts")) {
                    value = TruncateOnInserts;
                    return true;
                }
                if (0 == _comparer.Compare(key, "typedetectionscheme")) {
                    value = TypeDetectionScheme;
                    return true;
                }
                if (0 == _comparer.Compare(key, "uri")) {
                    value = URI;
                    return true;
                }
                // "user" is tested before "userdefinedviews" and "userownumbers"; "UseRowNumbers"
                // lowers to "userownumbers", which starts with "user" but is not a whole-string
                // match here and is caught two entries later.
                if (0 == _comparer.Compare(key, "user")) {
                    value = User;
                    return true;
                }
                if (0 == _comparer.Compare(key, "userdefinedviews")) {
                    value = UserDefinedViews;
                    return true;
                }
                if (0 == _comparer.Compare(key, "userownumbers")) {
                    value = UseRowNumbers;
                    return true;
                }
                if (0 == _comparer.Compare(key, "usevirtualhosting")) {
                    value = UseVirtualHosting;
                    return true;
                }
                if (0 == _comparer.Compare(key, "verbosity")) {
                    value = Verbosity;
                    return true;
                }
                // "views" is the last of the 159 fixed entries; a key that gets past it has failed
                // all of them and moves on to the undocumented-property tiers.
                if (0 == _comparer.Compare(key, "views")) {
                    value = Views;
                    return true;
                }
                // Second tier, reached only after every fixed check misses, so a name present both
                // in the fixed run and in this list is answered by its fixed property. The list
                // test and the dictionary lookup use the normalized key. A listed name with no
                // entry in UndocumentedProperties returns true with value null, so through this
                // method a caller cannot tell a listed name that has no entry from one whose
                // stored value is null.
                if (ProviderUndocumentedPropertyList.Contains(key)) {
                // Testing ContainsKey before the indexer read means an absent entry yields null
                // instead of an indexer lookup on a key that is not there.
                if (UndocumentedProperties.ContainsKey(key)) {
                    value = UndocumentedProperties[key];
                }  else {
                    value = null;
                }
                // True is returned for every listed name, whichever branch ran above, so the
                // "_persist_" test below is never reached for a listed name.
                return true;
                }
                // Keys with this prefix are not in any list. They are accepted, and a value stored under
                // the normalized key is returned. The prefix test runs on the lowered key, so a caller's
                // "_Persist_" prefix also matches.
                if (key.StartsWith("_persist_")) {
                    // A "_persist_" key returns its stored value, or null when none was stored.
                    value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
                    return true;
                }
            // Reached only when the key fails every fixed check, is not in
            // ProviderUndocumentedPropertyList and lacks the "_persist_" prefix; value still holds
            // the null assigned at the start.
            return false;
        }
    }
}
