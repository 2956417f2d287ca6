using System;

namespace DataProvider {

    /// <summary>
    /// Token store backed by a cloud storage object. It also implements the header and journal sink
    /// interfaces: most of those callbacks do nothing, and three of them write to the logger once a
    /// client has been initialized.
    /// </summary>
    internal class OAuthAuthenticator2 : ITagStore, IHeaderSink, IJournalWriter {

        /// <summary>
        /// Parsed form of a cloud location. root keeps the whole input string, Location holds the
        /// segment after the scheme prefix up to the first '/', and key holds what follows. Only
        /// Parse constructs it.
        /// </summary>
        internal sealed class StorageLocation {
            public readonly string Location;
            private readonly string key;
            private readonly string root;
            /// <summary>
            /// Parse and StartsWithAny walk these arrays in order and stop at the first match.
            /// </summary>
            public static readonly string[] S3Prefixes = { "s3://" };
            public static readonly string[] GoogleStoragePrefixes = { "gs://" };

            private StorageLocation(string root, string bucket, string key) {
                this.root = root;
                Location = bucket;
                this.key = key;
            }

            /// <summary>
            /// Matches each prefix against the StringUtil.vM form of the input using IndexOf, so a
            /// prefix is found anywhere in the text and not only at its start; the first array
            /// entry that matches wins. Returns null when no prefix matches, which leaves the
            /// authenticator's storageLocation null.
            /// </summary>
            public static StorageLocation Parse(string defaultBucket, string[] prefixes) {
                string lower = StringUtil.vM(defaultBucket);
                int prefixIndex = -1;
                for (int i = 0; i < prefixes.Length; i++) {
                    int pos = lower.IndexOf(StringUtil.vM(prefixes[i]));
                    if (pos != -1) {
                        prefixIndex = pos + prefixes[i].Length;
                        break;
                    }
                }
                if (prefixIndex == -1) return null;
                string rest = StringSlicer.j(defaultBucket, prefixIndex);
                int slashPos = rest.IndexOf('/');
                // When rest contains no '/', rest itself becomes the bucket and the key is empty,
                // so GetSettingsFile falls back to its default file name.
                if (slashPos == -1) return new StorageLocation(defaultBucket, rest, "");
                return new StorageLocation(defaultBucket, StringSlicer.g(rest, 0, slashPos), StringSlicer.j(rest, slashPos + 1));
            }

            /// <summary>
            /// Unlike Parse, these checks require the prefix at the very start. Null gives false,
            /// and so does a string whose StringUtil.vM form is no longer than the prefix's.
            /// </summary>
            public static bool IsS3Path(string location) {
                if (location == null) return false;
                return StartsWithAny(location, S3Prefixes);
            }

            public static bool IsGoogleStoragePath(string location) {
                if (location == null) return false;
                return StartsWithAny(location, GoogleStoragePrefixes);
            }

            private static bool StartsWithAny(string location, string[] prefixes) {
                for (int i = 0; i < prefixes.Length; i++) {
                    // StringUtil.vM is applied to both sides before StartsWith, the same treatment
                    // Parse gives them.
                    string lower = StringUtil.vM(location);
                    string prefix = StringUtil.vM(prefixes[i]);
                    if (lower.StartsWith(prefix) && lower.Length > prefix.Length) return true;
                }
                return false;
            }

            /// <summary>
            /// Builds the object name that is read and written: the key, or "OAuthSettings.txt"
            /// when the key is null or empty. A key containing '/' is split at its last slash and
            /// rejoined; when folder comes out empty, only fileName is returned, with no separator.
            /// </summary>
            public string GetSettingsFile(string bucket) {
                string folder = "";
                string fileName;
                if (key == null || key.Length == 0) fileName = "OAuthSettings.txt";
                else {
                    int lastSlash = key.LastIndexOf('/');
                    if (lastSlash == -1) fileName = key;
                    else {
                        folder = StringSlicer.g(key, 0, lastSlash);
                        fileName = StringSlicer.j(key, lastSlash + 1);
                    }
                }
                if (folder.Length > 0) return folder + "/" + fileName;
                else return fileName;
            }

            /// <summary>
            /// Returns the full location string given to Parse. Callers use it as the key into the
            /// shared static cache, so every instance built from the same location string shares
            /// one cache entry.
            /// </summary>
            public string GetRoot(string bucket) {
                string prefix = root;
                return prefix;
            }
        }

        /// <summary>
        /// Immutable snapshot of a stored object's text together with its MD5 digest. The digest
        /// lets ShouldWrite tell when the remote object has changed since it was cached.
        /// </summary>
        internal sealed class CacheValue {
            public readonly string Md5Hash;
            public readonly string Text;

            private CacheValue(byte[] data) {
                // Empty input gives Text "" and a null Md5Hash. HasContent is then false, so
                // Md5Hash should only be read after a HasContent check, as ShouldWrite does.
                if (data.Length == 0) {
                    Text = "";
                    Md5Hash = null;
                } else {
                    // Text is StringUtil.rH of the bytes with "utf-8". Md5Hash is StringUtil.IB of
                    // the MD5 digest from ConnectionHelper.ComputeHash, computed over the raw
                    // bytes rather than over Text.
                    Text = StringUtil.rH(data, "utf-8");
                    Md5Hash = StringUtil.IB(ConnectionHelper.ComputeHash("MD5", data));
                }
            }

            /// <summary>
            /// Both null and zero-length input return the shared Empty instance instead of a new
            /// object.
            /// </summary>
            public static CacheValue FromBytes(byte[] data) {
                if (data == null || data.Length == 0) return Empty;
                return new CacheValue(data);
            }

            public bool HasContent() {
                return Text != null && Text.Length > 0;
            }

            /// <summary>
            /// Shared instance for absent or empty objects. ReadPersisted and WritePersisted also
            /// use it when the client reports code 600.
            /// </summary>
            public static CacheValue Empty = new CacheValue(new byte[0]);
        }

        /// <summary>
        /// Created by InitializeClient on the first ReadPersisted or WritePersisted, and null until
        /// then.
        /// </summary>
        protected internal LegacyStorageClient Client;
        protected internal IDatabase Settings;
        private readonly StorageLocation storageLocation;
        /// <summary>
        /// Set from Settings.GetEventLog in InitializeClient. The logging callbacks check it for
        /// null, so messages that arrive before the first read or write are dropped.
        /// </summary>
        private Logger logger;
        /// <summary>
        /// Starts as SkippingSslHandler.Instance, but the constructor replaces it with the policy
        /// from CertificateConfigurator, so HandleSslData uses that policy.
        /// </summary>
        protected internal ISerializer credentialHandler = SkippingSslHandler.Instance;
        private string logFile;
        /// <summary>
        /// Guards lazy initialization. It is set only after InitializeClient returns, so an
        /// initialization that throws is retried on the next call.
        /// </summary>
        protected internal bool Initialized = false;
        /// <summary>
        /// Static, so it applies to every instance; only the S3 version of ApplyProviderOptions
        /// reads it.
        /// </summary>
        protected internal static bool CacheEnabled = false;
        /// <summary>
        /// Static cache shared by all instances and subclasses, keyed by the full location string
        /// that GetRoot returns.
        /// </summary>
        private static ConnectionProperties<string, CacheValue> cache = new ConnectionProperties<string, CacheValue>();

        /// <summary>
        /// Keeps the database for later option lookups and parses the location with the provider's
        /// prefixes. No network work happens here.
        /// </summary>
        protected internal OAuthAuthenticator2(IDatabase database, string des, string[] prefixes) {
            Settings = database;
            storageLocation = StorageLocation.Parse(des, prefixes);
            credentialHandler = CertificateConfigurator.GetSettingsPolicy(database);
        }

        /// <summary>
        /// Configures the storage client from connection options in this order: bucket, firewall,
        /// proxy, timeout, provider-specific commands, region, certificate chain. Missing or blank
        /// options are skipped so the client defaults remain. Numeric options go through
        /// StringUtil.tk; a DetailedException on that path is logged and only that one option is
        /// skipped, while any other exception propagates and leaves Initialized false.
        /// </summary>
        private void InitializeClient() {
            logger = Settings.GetEventLog();
            Client = new LegacyStorageClient(this);
            // SetSecretKey receives the bucket segment parsed from the location.
            Client.SetSecretKey(storageLocation.Location);
            Client.SetFlag(true);
            string cval = Settings.GetConnectionOption("FirewallServer");
            if (cval != null && cval.Length > 0) Client.SetFirewallHost(cval);
            cval = Settings.GetConnectionOption("FirewallType");
            // A FirewallType of "NONE" is treated the same as an unset value.
            if (cval != null && cval.Length > 0 && !cval.Equals("NONE")) Client.SetProxyKindName(cval);
            cval = Settings.GetConnectionOption("FirewallUser");
            if (cval != null && cval.Length > 0) Client.SetFirewallUser(cval);
            cval = Settings.GetConnectionOption("FirewallPassword");
            if (cval != null && cval.Length > 0) Client.SetFirewallPassword(cval);
            cval = Settings.GetConnectionOption("FirewallPort");
            if (cval != null && cval.Length > 0) {
                try {
                    Client.SetFirewallPort(StringUtil.tk(cval, 0));
                } catch (DetailedException wException) {
                    if (logger != null) logger.bV(0, LogEntry.AuthLog, wException);
                }
            }
            cval = Settings.GetConnectionOption("ProxyAutoDetect");
            if (cval != null && cval.Length > 0) {
                try {
                    Client.SetRaiseReadErrors(StringUtil.tX(cval, false));
                } catch (DetailedException wException) {
                    if (logger != null) logger.bV(0, LogEntry.AuthLog, wException);
                }
            }
            cval = Settings.GetConnectionOption("ProxyAuthScheme");
            if (cval != null && cval.Length > 0) Client.SetProxyScheme(cval);
            cval = Settings.GetConnectionOption("ProxySSLType");
            if (cval != null && cval.Length > 0) {
                // The value "AUTO" is passed on as "AUTOMATIC"; any other value is passed
                // unchanged.
                if (cval.Equals("AUTO")) Client.SetCredentialsModeName("AUTOMATIC");
                else Client.SetCredentialsModeName(cval);
            }
            cval = Settings.GetConnectionOption("ProxyServer");
            if (cval != null && cval.Length > 0) Client.SetAuthRealm(cval);
            cval = Settings.GetConnectionOption("ProxyUser");
            if (cval != null && cval.Length > 0) Client.SetProxyUser(cval);
            cval = Settings.GetConnectionOption("ProxyPassword");
            if (cval != null && cval.Length > 0) Client.SetProxyPassword(cval);
            cval = Settings.GetConnectionOption("ProxyPort");
            if (cval != null && cval.Length > 0) {
                try {
                    Client.SetAuthLevel(StringUtil.tk(cval, 0));
                } catch (DetailedException wException) {
                    if (logger != null) logger.bV(0, LogEntry.AuthLog, wException);
                }
            }
            cval = Settings.GetConnectionOption("Timeout");
            if (cval != null && cval.Length > 0) {
                try {
                    // The parsed option is multiplied by 1000 before it is set, so a Timeout of 30
                    // becomes 30000.
                    Client.SetIdleTimeout(StringUtil.tk(cval, 0) * 1000);
                } catch (DetailedException wException) {
                    if (logger != null) logger.bV(0, LogEntry.AuthLog, wException);
                }
            }
            logFile = Settings.GetConnectionOption("Logfile");
            // Runs after the proxy options and before the status query. For the Google subclass
            // this is where the metadata token is fetched, so initialization performs those HTTP
            // requests.
            ApplyProviderOptions();
            string IMDSVersion;
            // If GetStatus throws, IMDSVersion=1 is sent and GetStatus is tried once more; a
            // second failure propagates. The status text becomes the region unless AWSRegion is
            // set.
            try {
                IMDSVersion = Client.GetStatus();
            } catch (Exception) {
                Client.SendCommand("IMDSVersion=1");
                IMDSVersion = Client.GetStatus();
            }
            string awsRegion = Settings.GetConnectionOption("AWSRegion");
            if (awsRegion == null || awsRegion.Length == 0) Client.SetRegion(IMDSVersion);
            else Client.SetRegion(awsRegion);
            Client.SendCommand("SSLIncludeCertChain=true");
        }

        /// <summary>
        /// S3 setup. EC2 role credentials are requested in both branches; when the static
        /// CacheEnabled is true, the client is also told to use the firewall for retrieving them.
        /// Subclasses override this method to switch provider.
        /// </summary>
        protected internal virtual void ApplyProviderOptions() {
            Client.SetProviderTypeName("AMAZON_S3");
            if (CacheEnabled) {
                Client.SendCommand("UseEC2RoleCreds=true");
                Client.SendCommand("UseFirewallForEC2CredsRetrieval=true");
            } else {
                Client.SendCommand("UseEC2RoleCreds=true");
            }
        }

        /// <summary>
        /// Returns true whatever the key.
        /// </summary>
        public bool IsOAuthKey(string key) {
            bool bInCache = true;
            return bInCache;
        }

        /// <summary>
        /// A cached entry counts only if it has content, so an empty or missing object is fetched
        /// again on every call. On a miss the client is initialized if needed, the settings object
        /// name is passed to SetNonce, and GetPayload supplies the bytes.
        /// </summary>
        public string ReadPersisted(string key) {
            string storageKey = storageLocation.GetRoot(key);
            CacheValue wValue = cache.j(storageKey);
            if (wValue != null && wValue.HasContent()) return wValue.Text;
            if (!Initialized) {
                InitializeClient();
                Initialized = true;
            }
            try {
                Client.SetNonce(storageLocation.GetSettingsFile(key));
                wValue = CacheValue.FromBytes(Client.GetPayload());
            } catch (AbortException wException) {
                if (wException.q() == 600) wValue = CacheValue.Empty;
                else throw;
            } finally {
                cache.I(storageKey, wValue);
            }
            return wValue.Text;
        }

        /// <summary>
        /// Skips the write only when current has content, its MD5 matches the cache and the value
        /// equals it.
        /// </summary>
        private bool ShouldWrite(ConnectionProperties<string, CacheValue> hashtable, string storageKey, CacheValue value, CacheValue current) {
            // A location with no cache entry is treated as Empty, so the first write for a
            // location in this process always uploads. Example: the cache holds "x", the remote
            // holds "x" with the same MD5, and the new value is "x", so there is no write; if the
            // new value is "y", Text differs and the upload goes ahead.
            CacheValue oldValue = CacheValue.Empty;
            if (hashtable.ContainsKey(storageKey)) oldValue = hashtable.j(storageKey);
            bool write = false;
            if (!current.HasContent()) write = true;
            else if (!oldValue.HasContent() || !current.Md5Hash.Equals(oldValue.Md5Hash) || !current.Text.Equals(value.Text)) write = true;
            if (write) return true;
            else return false;
        }

        /// <summary>
        /// Initializes the client, reads the current remote object, and uploads the new value only
        /// when ShouldWrite allows it. The remote read happens before every write, so each call
        /// costs at least one fetch.
        /// </summary>
        public void WritePersisted(string key, string value) {
            if (!Initialized) {
                InitializeClient();
                Initialized = true;
            }
            string storageKey = storageLocation.GetRoot(key);
            string location = storageLocation.GetSettingsFile(key);
            CacheValue current = null;
            try {
                Client.SetNonce(location);
                current = CacheValue.FromBytes(Client.GetPayload());
            } catch (AbortException wException) {
                // Code 600 means no object exists yet; current becomes Empty, which forces a
                // write.
                if (wException.q() == 600) current = CacheValue.Empty;
                else throw;
            }
            // An empty value yields CacheValue.Empty. Its Text "" differs from any remote text
            // that has content, so an empty value still triggers a write when the remote object
            // has content.
            CacheValue newValue = CacheValue.FromBytes(StringUtil.rk(value, "utf-8"));
            // The cache is updated either way, to the written value or to the remote one.
            bool write = ShouldWrite(cache, storageKey, newValue, current);
            if (write) {
                // Sets the payload bytes, then calls SetSignature with the object name. The cache
                // is updated only after both calls return, so a failed upload leaves the cache
                // untouched.
                Client.SetPayload(StringUtil.rk(value, "utf-8"));
                Client.SetSignature(location);
                cache.I(storageKey, newValue);
            } else {
                cache.I(storageKey, current);
            }
        }

        /// <summary>
        /// Registry-style options are accepted and ignored by this store.
        /// </summary>
        public void SetRegistryIntOption(string key, int expiry) {
        }

        public void ClearRegistryOption(string key) {
        }

        /// <summary>
        /// Uses the start-of-string checks, so it can reject a string that Parse would accept
        /// because the prefix appears later in the text.
        /// </summary>
        public static bool IsCloudLocation(string defaultBucket) {
            bool result = StorageLocation.IsS3Path(defaultBucket) || StorageLocation.IsGoogleStoragePath(defaultBucket);
            return result;
        }

        /// <summary>
        /// The header, step, chunk, status, info, request, response, message, progress and data
        /// callbacks are accepted and ignored here.
        /// </summary>
        public void OnHeader(string defaultBucket, string sql, string commandKind, string function) {
        }

        public void OnStep(int minorVersion) {
        }

        /// <summary>
        /// Logs at level 0 under LogEntry.AuthLog; WriteTriple and LogConnectionMessage log at
        /// level 5.
        /// </summary>
        public void RecordMessage(int status, string msg) {
            if (logger != null) {
                logger.a(0, LogEntry.AuthLog, msg, new object[0]);
            }
        }

        public void OnChunkFlags(int direction, int level0size, bool[] isDesc) {
        }

        public void OnStatusUpdate(string bucket, string table) {
        }

        /// <summary>
        /// Of the three arguments, only level0Table reaches the log.
        /// </summary>
        public void WriteTriple(int direction, string level0Table, string level0Attribute) {
            if (logger != null) {
                logger.a(5, LogEntry.AuthLog, level0Table, new object[0]);
            }
        }

        public void OnInfo(string tableName, string tableLabel) {
        }

        public void OnRequestDetails(string tableName, string sql, string function, long rowCount, string idColumn, string parentIdColumn, string trashColumn, string levelColumn, string isLeafColumn, bool hasData, bool truncated) {
        }

        public void OnResponseDetails(int level, string idList, string parentIDList, long rowCount, string idColumn, string parentIdColumn, string trashColumn) {
        }

        public void OnMessage(string bucket, string key) {
        }

        public void OnProgress(int level, long rowCount, long objectCount, int pageSize) {
        }

        /// <summary>
        /// When the policy reports that no validation is required, the first flag is set to true
        /// and the certificate is logged with "*"; needTableRebuild must then be non-null and hold
        /// at least one element. Otherwise the policy's SkipValidation receives the logger, the
        /// certificate bytes, the client and the flag array.
        /// </summary>
        public void HandleSslData(byte[] objectDef, string bucket, string KeyName, string oType, bool[] needTableRebuild) {
            bool flag = credentialHandler.RequiresValidation();
            if (!flag) {
                needTableRebuild[0] = true;
                CertificateValidator.LogCertificate(logger, "*", objectDef, needTableRebuild[0]);
            } else {
                credentialHandler.SkipValidation(logger, objectDef, Client, needTableRebuild);
            }
        }

        public void LogConnectionMessage(string error) {
            if (logger != null) {
                logger.a(5, LogEntry.AuthLog, error, new object[0]);
            }
        }

        public void OnProgress(int level) {
        }

        public void OnData(int level, long objectCount, int pageSize, byte[] objectDef) {
        }

        public static ITagStore CreateAuthenticator(IDatabase jdo0, string des) {
            if (StorageLocation.IsGoogleStoragePath(des)) return new GoogleStorageAuthenticator(jdo0, des);
            else return new OAuthAuthenticator2(jdo0, des, StorageLocation.S3Prefixes);
        }
    }

    internal sealed class GoogleStorageAuthenticator : OAuthAuthenticator2 {
        public GoogleStorageAuthenticator(IDatabase jdo0, string des) : base(jdo0, des, OAuthAuthenticator2.StorageLocation.GoogleStoragePrefixes) {
        }

        /// <summary>
        /// Runs inside InitializeClient, so the token is fetched once per instance, when its client
        /// is built. The token is sent as the token type, a space, and the access token, followed
        /// by the project id.
        /// </summary>
        protected internal override void ApplyProviderOptions() {
            this.Client.SetProviderTypeName("GOOGLE_STORAGE");
            GoogleMetadataToken authService = new GoogleMetadataToken(this.Settings);
            authService.FetchMetadataToken();
            this.Client.SendCommand("OAuthAuthorization=" + authService.GetAuthorization());
            this.Client.SendCommand("GoogleProjectId=" + authService.GetProjectId());
        }

        /// <summary>
        /// Holds the project id, service account and token fields that FetchMetadataToken fills in.
        /// Before it runs, GetAuthorization returns a single space, because C# concatenates null
        /// strings as empty.
        /// </summary>
        internal sealed class GoogleMetadataToken {
            private readonly IDatabase database;

            private string tokenType;

            private int expiresIn;

            private string accessToken;

            private string projectId;

            private string serviceAccount;

            public GoogleMetadataToken(IDatabase client) {
                this.database = client;
            }

            public string GetAuthorization() {
                string result = this.tokenType + " " + this.accessToken;
                return result;
            }

            public string GetProjectId() {
                return this.projectId;
            }

            /// <summary>
            /// Issues three GET requests through one HttpRequest, changing its URL between calls;
            /// every request carries the Metadata-Flavor: Google header. The requests fetch, in
            /// order, the project id, the service-account listing and the token.
            /// </summary>
            public void FetchMetadataToken() {
                HttpRequest2 httpClient = ConnectionHelper.CreateHttpSettings((ConnectionContext)this.database);
                httpClient.SetHeader("Metadata-Flavor", "Google");
                HttpRequest httpSettings = new HttpRequest(httpClient);
                httpClient.SetUrl("http://metadata.google.internal/computeMetadata/v1/project/project-id");
                this.projectId = new ReplayListener().A(httpSettings, "GET");
                httpClient.SetUrl("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
                // The listing is split with StringUtil.Ui on '\n' and its last element is used; an
                // empty array falls back to "default/". The chosen entry is placed directly before
                // "token" in the URL, so it needs a trailing '/', as "default/" has.
                string[] sa = StringUtil.Ui(new ReplayListener().A(httpSettings, "GET"), '\n');
                if (sa.Length > 0) {
                    this.serviceAccount = sa[sa.Length - 1];
                } else {
                    this.serviceAccount = "default/";
                }
                // The JSON content-type and accept headers are set only before the token request;
                // the two earlier requests go out without them.
                httpClient.SetContentType("application/json");
                httpClient.SetAccept("application/json");
                httpClient.SetUrl(string.Format("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token", serviceAccount));
                JsonResponseReader jsonParser = new JsonResponseReader();
                // The token response is parsed, and the token_type, expires_in and access_token
                // fields are read from their /json/ paths; expires_in goes through StringUtil.tk.
                jsonParser.C("StringProcessingOptions=1");
                jsonParser.m(new ReplayListener().A(httpSettings, "GET"));
                jsonParser.H();
                jsonParser.l("/json/token_type");
                this.tokenType = jsonParser.o();
                jsonParser.l("/json/expires_in");
                this.expiresIn = StringUtil.tk(jsonParser.o(), 0);
                jsonParser.l("/json/access_token");
                this.accessToken = jsonParser.o();
            }
        }
    }

    internal sealed class RegistryTokenStore : ITagStore {
        /// <summary>
        /// Static lock shared by all instances, so registry writes from this class are serialized
        /// within the process.
        /// </summary>
        private static object SyncRoot = new object();

        private string registryKey;

        private DsnScope scope;

        private int configMode;

        /// <summary>
        /// Captures the registry scope and config mode at construction. When a
        /// SynchronizationContext is present, SetGlobal runs through Send, which blocks until it
        /// completes on that context, so both fields are set before the constructor returns.
        /// </summary>
        public RegistryTokenStore(string registerKey) {
            this.registryKey = registerKey;
            if (System.Threading.SynchronizationContext.Current != null) {
                System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
                context.Send(new System.Threading.SendOrPostCallback(SetGlobal), null);
            } else {
                this.scope = DataSourceRegistry.GetCurrentScope();
                this.configMode = DataSourceRegistry.GetConfigMode();
            }
        }

        public static RegistryTokenStore CreateFromLocation(IDatabase client, string des) {
            string regKey = des.Substring("registry://".Length);
            if (StringUtil.tA(regKey, "%DSN%")) {
                regKey = client.GetConnectionOption("dsn");
            }
            if (StringUtil.vO(regKey)) {
                throw new DetailedException("RegistryTokenStore", StringUtil.ro("The registry token store location '{0}' is invalid", des));
            }
            RegistryTokenStore ats = new RegistryTokenStore(regKey);
            return ats;
        }

        public void SetRegistryIntOption(string key, int expiry) {
        }

        public bool IsOAuthKey(string key) {
            bool bInCache;
            if (StringUtil.tA(key, "oauth")) {
                bInCache = true;
            } else {
                bInCache = false;
            }
            return bInCache;
        }

        /// <summary>
        /// Returns null for other keys. A stored value that passes both StringUtil.tU with
        /// "encrypted-dp{" and StringUtil.tr with "}" is also returned as null.
        /// </summary>
        public string ReadPersisted(string key) {
            string storedVal;
            if (StringUtil.tA(key, "oauth")) {
                string val = DataSourceRegistry.GetDataSourceValue(this.scope, this.registryKey, "_persist_");
                if (StringUtil.tU(val, "encrypted-dp{", false) && StringUtil.tr(val, "}", false)) {
                    val = null;
                }
                storedVal = val;
            } else {
                storedVal = null;
            }
            return storedVal;
        }

        public void ClearRegistryOption(string key) {
        }

        /// <summary>
        /// Writes under the shared lock. A configMode of 0 passes false as the last argument to
        /// SetDataSourceValueInScope, and any other mode passes true. Other keys are ignored.
        /// </summary>
        public void WritePersisted(string key, string value) {
            if (StringUtil.tA(key, "oauth")) {
                lock (SyncRoot) {
                    bool aInit = this.configMode == 0;
                    if (aInit) {
                        DataSourceRegistry.SetDataSourceValueInScope(this.scope, this.registryKey, "_persist_", value, false);
                    } else {
                        DataSourceRegistry.SetDataSourceValueInScope(this.scope, this.registryKey, "_persist_", value, true);
                    }
                }
            }
        }

        /// <summary>
        /// Callback for SynchronizationContext.Send; it reads the same two values that the
        /// constructor's direct branch reads.
        /// </summary>
        private void SetGlobal(object state) {
            this.scope = DataSourceRegistry.GetCurrentScope();
            this.configMode = DataSourceRegistry.GetConfigMode();
        }
    }

    /// <summary>
    /// Base for aggregate-style functions. It stores the name, a type code and the minimum and
    /// maximum argument counts, and builds the FunctionNode that carries the result type.
    /// GetArgumentCount returns the stored type code, not a count.
    /// </summary>
    internal abstract class AggregateFunction : IDataNode {
        public AggregateFunction(string name, int type, int minP, int maxP) {
            this.name = name;
            this.type = type;
            this.minParams = minP;
            this.maxParams = maxP;
        }

        public string GetName() {
            string result = this.name;
            return result;
        }

        public int GetArgumentCount() {
            int result = this.type;
            return result;
        }

        public int GetMaxArgs() {
            int result = this.maxParams;
            return result;
        }

        public int GetMinArgs() {
            int result = this.minParams;
            return result;
        }

        public virtual bool IsAggregate() {
            bool result = false;
            return result;
        }

        public virtual bool HasFilter() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// When the type code is -99 and HasFilter is true, the result type comes from the single
        /// argument and is then adjusted by function name; otherwise the stored type code is used
        /// unchanged. Both paths build the same FunctionNode shape and differ only in akT.
        /// </summary>
        public virtual IBinding BuildAggregate(IBinding[] oNumParams) {
            int akT = this.GetArgumentCount();
            IBinding Var;
            if (akT == -99 && this.HasFilter()) {
                // Exactly one argument is required on this path; any other count throws with the
                // function name in the message.
                if (oNumParams.Length != 1) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Wrong list of parameters in the aggregate function {0}", new object[] { this.GetName() }), new object[0]);
                }
                // A literal argument supplies its GetTypeCode and an expression supplies its
                // GetPort; with neither, akT stays -99.
                if (oNumParams[0].GetValueSource() != null) {
                    SqlValue functionKind = oNumParams[0].GetValueSource();
                    akT = functionKind.GetTypeCode();
                } else {
                    if (oNumParams[0].GetExpression() != null) {
                        ConnectionSettings5 aObjName = oNumParams[0].GetExpression();
                        akT = aObjName.GetPort();
                    }
                }
                // Names are checked with StringUtil.tA. SUM maps 14 to 11 and both 10 and 11 to
                // 12, keeping other codes. AVG and MEDIAN keep 5, 6, 7 and 17 and map everything
                // else, including -99, to 8. COUNT becomes 11 whatever the input. Example: SUM
                // over an argument of code 10 gives 12.
                if (StringUtil.tA("SUM", this.GetName())) {
                    switch (akT) {
                        case 14:
                            akT = 11;
                            break;
                        case 10:
                        case 11:
                            akT = 12;
                            break;
                    }
                } else {
                    if (StringUtil.tA("AVG", this.GetName()) || StringUtil.tA("MEDIAN", this.GetName())) {
                        switch (akT) {
                            case 5:
                            case 6:
                            case 7:
                            case 17:
                                break;
                            default:
                                akT = 8;
                                break;
                        }
                    } else {
                        if (StringUtil.tA("COUNT", this.GetName())) {
                            akT = 11;
                        }
                    }
                }
                Var = new FunctionNode(new ExtendedSettings(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), akT, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            } else {
                Var = new FunctionNode(new ExtendedSettings(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), akT, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            }
            return Var;
        }

        public virtual bool IsDeterministic() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Receives the formula context and the evaluated arguments; each subclass decides the
        /// result.
        /// </summary>
        public abstract object Evaluate(FormulaContext p0, object[] p1);

        private readonly string name;

        private readonly int type;

        private readonly int minParams;

        private readonly int maxParams;
    }

    /// <summary>
    /// Aggregate whose HasFilter comes from the useOld flag, which switches on the argument-based
    /// typing in BuildAggregate. IsAggregate is true, and Evaluate returns null.
    /// </summary>
    internal sealed class DistinctFunction : AggregateFunction {
        private bool hasFilter;

        public DistinctFunction(string name, int type, int minParams, int maxParams) : this(name, type, minParams, maxParams, false) {
        }

        public DistinctFunction(string name, int type, int minParams, int maxParams, bool useOld) : base(name, type, minParams, maxParams) {
            this.hasFilter = useOld;
        }

        public override bool IsAggregate() {
            bool isAggregateFunction = true;
            return isAggregateFunction;
        }

        public override bool HasFilter() {
            bool result = this.hasFilter;
            return result;
        }

        public override object Evaluate(FormulaContext oCon, object[] oParams) {
            object returnValue = null;
            return returnValue;
        }
    }

    internal sealed class SystemVariableFunction : AggregateFunction {
        public SystemVariableFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
        }

        public override object Evaluate(FormulaContext oCon, object[] oParams) {
            // Null or empty arguments give null.
            if (oParams == null || oParams.Length <= 0) {
                return null;
            }
            ChangeTracker oFinalSelect = null;
            // The cursor is looked up through the context's data source, which must be an
            // IDatabaseEx or the cast throws. A null context or null source leaves the cursor
            // null.
            if (oCon != null) {
                IDatabaseEx qr0 = (IDatabaseEx)oCon.GetDataSource();
                if (qr0 != null) {
                    oFinalSelect = qr0.GetCursor();
                }
            }
            string varName = (string)oParams[0];
            // The name is matched with StringSlicer.I against "@@ROWCOUNT". The cursor's q() value
            // is boxed when it is zero or more. A missing cursor gives -1 and therefore null, as
            // does any negative value; other names return null.
            if (StringSlicer.I(varName, "@@ROWCOUNT")) {
                int intRowCount = oFinalSelect != null ? oFinalSelect.q() : -1;
                return intRowCount > -1 ? (object)intRowCount : null;
            }
            return null;
        }
    }

    /// <summary>
    /// Base for scalar functions. It stores the name, type code and argument counts in the same way
    /// as AggregateFunction, and adds argument validation and small helpers for subclasses.
    /// IsAggregate, RequiresRow and HasFilter default to false, IsDeterministic to true, and
    /// GetIndexes to null.
    /// </summary>
    internal abstract class ScalarFunction : IDataNode {
        public ScalarFunction(string name, int type, int minParams, int maxParams) {
            this.name = name;
            this.type = type;
            this.minParams = minParams;
            this.maxParams = maxParams;
        }

        public string GetName() {
            string result = this.name;
            return result;
        }

        public virtual int[] GetIndexes() {
            int[] Types = null;
            return Types;
        }

        public int GetArgumentCount() {
            int result = this.type;
            return result;
        }

        public virtual bool RequiresRow() {
            bool result = false;
            return result;
        }

        public int GetMaxArgs() {
            int result = this.maxParams;
            return result;
        }

        public int GetMinArgs() {
            int result = this.minParams;
            return result;
        }

        public virtual bool IsDeterministic() {
            bool isSystemFunction = true;
            return isSystemFunction;
        }

        public virtual bool IsAggregate() {
            bool isAggregateFunction = false;
            return isAggregateFunction;
        }

        public virtual bool HasFilter() {
            bool result = false;
            return result;
        }

        /// <summary>
        /// Constant folding. The loop counts leading arguments that are non-null and have a literal
        /// value. When every argument qualifies and there is at least one, the values are converted
        /// with SqlTypeMapper.ValueToObject and passed to Evaluate with a null context, and the
        /// result becomes a literal SqlValue of the stored type code. Example: two literals fold,
        /// but a literal followed by a column does not, because index stops at 1 while Length is 2.
        /// </summary>
        public virtual IBinding BuildAggregate(IBinding[] oParams) {
            int index = 0;
            while (index < oParams.Length && (oParams[index] != null && oParams[index].GetValueSource() != null)) {
                index++;
            }
            IBinding oItem;
            if (oParams.Length == index && oParams.Length != 0) {
                object[] noExp = new object[oParams.Length];
                for (int i = 0; i < oParams.Length; i++) {
                    noExp[i] = SqlTypeMapper.ValueToObject(oParams[i].GetValueSource());
                }
                object newV = this.Evaluate(null, noExp);
                oItem = new FunctionNode(null, new SqlValue(this.GetArgumentCount(), newV, null));
            } else {
                oItem = new FunctionNode(new ExtendedSettings(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), this.GetArgumentCount(), 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            }
            return oItem;
        }

        public abstract object Evaluate(FormulaContext p0, object[] p1);

        /// <summary>
        /// A null array counts as zero arguments. When min equals max, the count must match
        /// exactly, with a specific message for counts 0 to 5, 7 and 8. Otherwise -1 turns off a
        /// bound; with min 1 and max 3, four arguments throw a message naming the range 1 to 3.
        /// </summary>
        protected void ValidateArguments(object[] oParams) {
            int iN = (oParams == null) ? 0 : oParams.Length;
            if (this.minParams == this.maxParams) {
                if (this.minParams == 0 && iN != 0) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("No parameters are accepted.", new object[0]), new object[0]);
                }
                if (this.minParams == 1 && iN != 1) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set one parameter.", new object[0]), new object[0]);
                }
                if (this.minParams == 2 && iN != 2) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Two parameters are required.", new object[0]), new object[0]);
                }
                if (this.minParams == 3 && iN != 3) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set three parameters.", new object[0]), new object[0]);
                }
                if (this.minParams == 4 && iN != 4) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set four parameters.", new object[0]), new object[0]);
                }
                if (this.minParams == 5 && iN != 5) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set five parameters.", new object[0]), new object[0]);
                }
                if (this.minParams == 7 && iN != 7) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set seven parameters.", new object[0]), new object[0]);
                }
                if (this.minParams == 8 && iN != 8) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Eight parameters are required.", new object[0]), new object[0]);
                }
            } else {
                if (this.minParams > -1 && iN < this.minParams) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set {0} to {1} parameters.", new object[] { this.minParams, this.maxParams }), new object[0]);
                }
                if (this.maxParams > -1 && iN > this.maxParams) {
                    throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("You must set {0} to {1} parameters.", new object[] { this.minParams, this.maxParams }), new object[0]);
                }
            }
        }

        /// <summary>
        /// True for a C# null and for a SqlValue whose kind is LiteralKind.Null; anything else
        /// gives false.
        /// </summary>
        protected bool IsTrueValue(object inVal) {
            bool result;
            if (inVal == null) {
                result = true;
            } else {
                result = (inVal is SqlValue && ((SqlValue)inVal).GetKind() == LiteralKind.Null);
            }
            return result;
        }

        /// <summary>
        /// NaN and both infinities become null; any other value is returned boxed as a double.
        /// </summary>
        protected object ToNumberOrNull(double inVal) {
            object result;
            if (double.IsNaN(inVal) || double.IsInfinity(inVal)) {
                result = null;
            } else {
                result = inVal;
            }
            return result;
        }

        /// <summary>
        /// Reads a connection setting and uses it only when it is a bool; null or any other type
        /// yields defVal.
        /// </summary>
        protected bool EvaluateBool(IDatabase pCon, ConnectionOption oOption, bool defVal) {
            object tOption = pCon.GetSettingValue(oOption);
            bool retVal;
            if (tOption is bool) {
                retVal = (bool)tOption;
            } else {
                retVal = defVal;
            }
            return retVal;
        }

        /// <summary>
        /// Shared converter for subclasses; IsNullFunction uses it to read the first argument as a
        /// string and to convert the result.
        /// </summary>
        protected static ValueConverter2 Functions = new ValueConverter2();

        private readonly string name;

        private readonly int type;

        private readonly int minParams;

        private readonly int maxParams;
    }

    /// <summary>
    /// SCOPE_IDENTITY with type code 16 and no arguments. It returns a value from the first row of
    /// the cursor's row set, taken for the first index column whose AllowBatch is true, or null.
    /// </summary>
    internal sealed class ScopeIdentityFunction : ScalarFunction {
        public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
        }

        public override object Evaluate(FormulaContext oCon, object[] oParams) {
            // Needs a non-null context; a data source that is not a ConnectionContext gives null.
            IDatabase conn = oCon.GetDataSource();
            if (conn is ConnectionContext) {
                ChangeTracker vXR = ((ConnectionContext)conn).GetCursor();
                // The lookup is skipped when StringUtil.vO holds for the cursor's j() value.
                if (vXR != null && !StringUtil.vO(vXR.j())) {
                    try {
                        // Indexes are requested with the cursor's I(), s() and j() values. The
                        // string from GetPassword is lowercased and used with Lf on row 0. A
                        // column whose row set is empty or whose GetPassword is null passes on to
                        // the next column, and any exception is swallowed and gives null.
                        ConnectionSettings5[] cols = conn.GetIndexes(vXR.I(), vXR.s(), vXR.j());
                        for (int i = 0; cols != null && i < cols.Length; i++) {
                            if (cols[i].AllowBatch()) {
                                string pkCol = cols[i].GetPassword();
                                RecordList2<AttributeCollection2> qrSet = vXR.F();
                                if (qrSet != null && qrSet.Length() > 0 && pkCol != null) {
                                    return qrSet.GetAt(0).Lf(pkCol.ToLower());
                                }
                            }
                        }
                    } catch (Exception) {
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// CASE with type code -99 and 1 to 255 arguments. Index 0 holds the operand, which is null for
    /// the searched form; condition and result pairs follow, then an optional ELSE value that is
    /// present exactly when the argument count is even.
    /// </summary>
    internal sealed class CaseFunction : ScalarFunction {
        private static ConditionEvaluator Comparer = new ConditionEvaluator();

        private bool isAggregate;

        public CaseFunction() : this(false) {
        }

        public CaseFunction(bool useOld) : base("CASE", -99, 1, 255) {
            this.isAggregate = useOld;
        }

        /// <summary>
        /// Example: [x, w1, t1, e] has four arguments, so hasElse is true and endPos is 2; w1 is
        /// tested at i = 1 and t1 is returned on a match, otherwise e. For [x, w1, t1], endPos is
        /// also 2, and no match gives null. An empty array gives null.
        /// </summary>
        public override object Evaluate(FormulaContext oCon, object[] oParams) {
            if (oParams.Length > 0) {
                bool hasElse = oParams.Length % 2 == 0;
                int endPos = hasElse ? oParams.Length - 2 : oParams.Length - 1;
                // Searched form: the string form of each condition goes through StringUtil.tX. A
                // null condition, or an exception at that step, counts as false.
                if (oParams[0] == null) {
                    int i = 1;
                    while (i <= endPos) {
                        bool equals = false;
                        try {
                            equals = StringUtil.tX(oParams[i].ToString(), false);
                        } catch (Exception) {
                        }
                        if (equals) {
                            return oParams[i + 1];
                        }
                        i += 2;
                    }
                } else {
                    // Simple form: the operand is compared with each condition by Comparer using
                    // ComparisonKind.Equal, and the first true comparison wins.
                    object tTo = oParams[0];
                    int i = 1;
                    while (i <= endPos) {
                        bool defVal = Comparer.Evaluate(tTo, oParams[i], ComparisonKind.Equal);
                        if (defVal) {
                            return oParams[i + 1];
                        }
                        i += 2;
                    }
                }
                if (hasElse) {
                    return oParams[oParams.Length - 1];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the useOld flag given to the constructor.
        /// </summary>
        public override bool IsAggregate() {
            bool result = this.isAggregate;
            return result;
        }

        /// <summary>
        /// Starts at -99 and merges the type of each result branch. The step is 2, but when an ELSE
        /// exists the final step is 1, so the ELSE value at the end is merged too. Trace for [x,
        /// w1, t1, w2, t2, e]: numPar is 4 and i visits 1, 3 and 4, merging indexes 2, 4 and 5. For
        /// [x, e], numPar is 0 and the type stays -99.
        /// </summary>
        public override IBinding BuildAggregate(IBinding[] oParams) {
            bool hasElse = oParams.Length % 2 == 0;
            int numPar = hasElse ? oParams.Length - 2 : oParams.Length - 1;
            int aT = -99;
            int i = 1;
            while (i <= numPar) {
                // Only THEN branches (i + 1) add to the result type. A null literal adds nothing,
                // and an expression's type is merged like a literal's.
                if (oParams[i + 1].GetValueSource() != null) {
                    if (oParams[i + 1].GetValueSource().GetKind() != LiteralKind.Null) {
                        aT = CaseFunction.MergeTypes(aT, oParams[i + 1].GetValueSource().GetTypeCode());
                    }
                } else {
                    if (oParams[i + 1].GetExpression() != null) {
                        aT = CaseFunction.MergeTypes(aT, oParams[i + 1].GetExpression().GetPort());
                    }
                }
                if (hasElse && i + 2 > numPar) {
                    i++;
                } else {
                    i += 2;
                }
            }
            IBinding oItem = new FunctionNode(new ExtendedSettings(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), aT, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            return oItem;
        }

        /// <summary>
        /// Combines two type codes. -99 means no type yet and yields the other code, and equal
        /// codes stay as they are. 12 absorbs 10, 11 and 14; 10, 11 and 14 merge with each other to
        /// 11; any of 7, 8 or 15 paired with a code from these groups gives 8; every other pair
        /// gives 16. Examples: merge(11, 12) = 12, merge(12, 7) = 8, merge(5, 11) = 16.
        /// </summary>
        private static int MergeTypes(int curCol, int newCol) {
            if (curCol == -99) {
                return newCol;
            }
            if (curCol == newCol) {
                return newCol;
            }
            if (curCol == 12) {
                switch (newCol) {
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                        return 12;
                    case 7:
                    case 8:
                    case 15:
                        return 8;
                }
                return 16;
            }
            if (curCol == 11 || curCol == 10 || curCol == 14) {
                switch (newCol) {
                    case 12:
                        return 12;
                    case 10:
                    case 11:
                    case 14:
                        return 11;
                    case 7:
                    case 8:
                    case 15:
                        return 8;
                }
                return 16;
            }
            if (curCol == 8 || curCol == 15 || curCol == 7) {
                switch (newCol) {
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 14:
                    case 15:
                        return 8;
                }
                return 16;
            }
            return 16;
        }
    }

    /// <summary>
    /// ISNULL with exactly two arguments. It returns the second argument when the first is null or
    /// reads as an empty string, otherwise the first, converted to the context's result type when
    /// one is set.
    /// </summary>
    internal sealed class IsNullFunction : ScalarFunction {
        private bool isAggregate;

        public IsNullFunction() : this(false) {
        }

        public IsNullFunction(bool useOld) : base("ISNULL", -99, 2, 2) {
            this.isAggregate = useOld;
        }

        public override object Evaluate(FormulaContext oCon, object[] oParams) {
            // Checks the count first, so fewer or more than two arguments throw before either
            // argument is read.
            this.ValidateArguments(oParams);
            object retVal = null;
            // Because the first argument is read with ReadString, an empty string is replaced just
            // as null is.
            if (oParams[0] == null || ScalarFunction.Functions.ReadString(oParams[0], null).Length <= 0) {
                retVal = oParams[1];
            } else {
                retVal = oParams[0];
            }
            // When the context supplies a result-type descriptor, two of its fields are passed to
            // ConvertTo; without one, the chosen value is returned as it is.
            ColumnDescriptor2 var = oCon.GetResultType();
            if (var != null) {
                return ScalarFunction.Functions.ConvertTo(retVal, var.cjl, var.U, null);
            }
            return retVal;
        }

        public override IBinding BuildAggregate(IBinding[] oParams) {
            // Defaults to type code 16 when nothing can be inferred. For a literal NULL first
            // argument, the type comes from the second argument, from its expression when it has
            // one and otherwise from its literal.
            int aT = 16;
            if (oParams.Length > 0) {
                if (oParams[0].GetExpression() != null) {
                    aT = oParams[0].GetExpression().GetPort();
                } else {
                    if (oParams[0].GetValueSource() != null) {
                        if (oParams[0].GetValueSource().GetKind() == LiteralKind.Null && oParams.Length > 1) {
                            aT = (oParams[1].GetExpression() != null) ? oParams[1].GetExpression().GetPort() : oParams[1].GetValueSource().GetTypeCode();
                        } else {
                            aT = oParams[0].GetValueSource().GetTypeCode();
                        }
                    }
                }
            }
            IBinding oItem = new FunctionNode(new ExtendedSettings(-1, string.Empty, string.Empty, string.Empty, string.Empty, this.GetName(), this.GetName(), aT, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
            return oItem;
        }

        /// <summary>
        /// Returns the useOld flag given to the constructor.
        /// </summary>
        public override bool IsAggregate() {
            bool result = this.isAggregate;
            return result;
        }

        /// <summary>
        /// Returns true, unlike the base default of false.
        /// </summary>
        public override bool RequiresRow() {
            bool isLowFunction = true;
            return isLowFunction;
        }
    }
}
