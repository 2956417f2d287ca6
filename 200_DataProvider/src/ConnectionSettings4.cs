/*
 * Collects what one storage connection needs: a private copy of the request context whose settings
 * combine the source context's settings with extra properties, plus the connection, logger,
 * serializer and thread limit taken from it, and a URI split up by storage kind. The constructor
 * builds the context copy, takes the shared objects from it and then calls Initialize. Initialize
 * reads the charset options, detects the kind, adds sig to the sensitive URL parameters for
 * signature-based kinds and runs ParseUri. ParseUri fills uriParts and remotePath for that kind
 * and then appends any remotepath and remotefile parts. Apart from SetProperty and SetOutputSink,
 * the public members only return what construction produced.
 */
using System;
using System.Web;

namespace DataProvider
{
    internal class ConnectionSettings4 {
        /// <summary>
        /// Static and shared by every instance; while it is false DebugTrace returns before
        /// building any timestamp or stack trace.
        /// </summary>
        public static bool DebugEnabled = false;
        public static void DebugTrace(string message) {
            if (!DebugEnabled) return;
            DateTimeParser now = DateTimeParser.E();
            string time = now.eJ("HH:mm:ss.SSS");
            // Frame 0 of this new stack trace is DebugTrace itself and frame 1 its direct caller,
            // so frame 2 names the method that called that caller.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackTrace().GetFrame(2);
            string caller = frame.GetMethod().DeclaringType.FullName + "#" + frame.GetMethod().Name;
            string[] args = new string[] { time, caller, message };
            System.Console.Out.WriteLine(StringUtil.rb("{0} [{1}]\r\n\t>> {2}\n", args));
        }
        /// <summary>
        /// Starts empty so the append step at the end of ParseUri has a base for kinds whose branch
        /// never assigns it, such as ftp or sftp.
        /// </summary>
        private string remotePath = "";
        private readonly RequestContext context;
        private readonly ConnectionContext connection;
        private readonly ISerializer serializer;
        /// <summary>
        /// Starts as an empty map because the ADLGen2, onelake and bucket branches of ParseUri add
        /// entries to it without creating a new one; the ftp, hdfs, sftp, http and catch-all
        /// branches replace it.
        /// </summary>
        private ConnectionProperties<string, string> uriParts = new ConnectionProperties<string, string>();
        /// <summary>
        /// Stays null unless the kind is stream and a sink was found in the cache or created.
        /// </summary>
        private IStreamSink stream = null;
        pIt cancellation;
        string uri;
        EntryKind kind;
        string charset;
        bool overrideCharset;
        /// <summary>
        /// Assigned in Initialize from the copied context; SetProperty and all the property getters
        /// read or write through it.
        /// </summary>
        AttributeCollection2 settings;
        int maxThreads;
        IJsonWriter jsonWriter;
        IStreamWriter streamWriter;
        private readonly Logger logger;
        IStreamSink outputSink;
        /// <summary>
        /// The order matters: uri must be set before Initialize reads it, and the context copy must
        /// exist before connection and cancellation are taken from it. The logger is fetched before
        /// the serializer so a failed serializer setup can be reported before being rethrown as
        /// ParseException. Initialize runs last because it needs uri, context and connection.
        /// </summary>
        public ConnectionSettings4(RequestContext requestContext, AttributeCollection2 properties, string uri) {
            this.uri = uri;
            context = CreateContext(requestContext, properties);
            cancellation = (pIt)context.Lk("cancellation");
            connection = (ConnectionContext)context.Lk("connection");
            logger = connection.GetEventLog();
            try {
                serializer = CertificateConfigurator.GetDefaultPolicy(properties);
            } catch (System.Exception ex) {
                CertificateConfigurator.ReportInitFailure(logger, ex);
                throw new ParseException(ex);
            }
            maxThreads = StringUtil.tk(connection.GetConnectionOption("MaxThreads"), 5);
            Initialize();
        }
        /// <summary>
        /// Builds a separate ResultContext over a copy of the source writer, with a RowSource that
        /// receives the source context's settings first and the given properties after them.
        /// </summary>
        private static RequestContext CreateContext(RequestContext source, AttributeCollection2 properties) {
            ResultContext sourceContext = (ResultContext)source;
            ResultWriter writer = sourceContext.B();
            ResultWriter copy = writer.x(writer.OO(), null, null, null);
            RowSource rows = new RowSource();
            CopySettings(rows, source.OR());
            CopySettings(rows, properties);
            copy.bo(rows);
            ResultContext result = new ResultContext(copy);
            ((SchemaRowWrapper)result.OR()).H(true);
            return result;
        }
        /// <summary>
        /// A null collection adds nothing; otherwise every value is copied under its name, and
        /// repeated values of one name get a numbered suffix.
        /// </summary>
        private static void CopySettings(RowSource rows, AttributeCollection2 properties) {
            if (null == properties) return;
            if (properties.OJ()) {
                ConnectionStringEnumerator names = StringUtil.xt(properties.OM());
                while (names.ie()) {
                    string name = (string)names.ib();
                    rows.XJ(name, properties.Lf(name));
                }
            }
            else
                foreach(string name in properties.Ot()) {
                    int count = properties.LS(name);
                    for (int i = 0; i < count; i ++) {
                        // The first value keeps the bare name and later ones are numbered from 2,
                        // so three values of Header are stored as Header, Header#2 and Header#3.
                        string suffix = i > 0 ? "#" + (i + 1) : "";
                        rows.XJ(name + suffix, properties.Xi(name, i));
                    }
                }
        }
        /// <summary>
        /// settings must be assigned first because GetProperty and SetProperty below go through it,
        /// and the kind must be known before ParseUri chooses its branch.
        /// </summary>
        void Initialize() {
            settings = context.OR();
            charset = StringUtil.tQ(settings.Lf("charset"), "utf-8");
            overrideCharset = StringUtil.tX(settings.Lf("OverrideCharset"), false);
            ConnectionContext conn = (ConnectionContext)context.Lk("connection");
            // The connection is passed so an s3 URI can be told apart as S3CS when a base URL
            // option is set.
            kind = ConnectorFactory.DetectKind(uri, conn);
            // For azurefile, azureblob and both ADLGen2 kinds, the AzureSharedAccessSignature
            // value from the settings or the connection options decides whether sig joins
            // sensitiveurlparams; an existing value token becomes token,sig.
            if (kind == EntryKind.azurefile || kind == EntryKind.azureblob || kind == EntryKind.ADLGen2 || kind == EntryKind.ADLGen2SSL) {
                bool noSignature = StringUtil.vO(StringUtil.tQ(GetProperty("AzureSharedAccessSignature"), GetConnectionOption("AzureSharedAccessSignature")));
                if (!noSignature) {
                    string sensitive = GetProperty("sensitiveurlparams");
                    SetProperty("sensitiveurlparams", StringUtil.vO(sensitive) ? "sig" :
                        sensitive + ",sig");
                }
            }
            // Every exception from ParseUri, including the ParseExceptions it throws itself,
            // leaves through ErrorMapper.ToWebException.
            try {
                ParseUri(conn, kind, uri);
            } catch (System.Exception ex) {
                throw ErrorMapper.ToWebException(ex);
            }
        }
        /// <summary>
        /// For the local kind the uri field itself is rewritten, so GetUri afterwards returns the
        /// converted path, not the text that was passed in.
        /// </summary>
        private void ParseUri(ConnectionContext conn, EntryKind entryKind, string location) {
            if (entryKind == EntryKind.ftp || entryKind == EntryKind.ftps) uriParts = StorageHelper.ParseFtpUri(location);
            else if (entryKind == EntryKind.hdfs || entryKind == EntryKind.hdfs_secure) {
                // Index 0 is the WebHDFS base URL and index 1 the path, which becomes remotePath
                // directly; uriParts then holds only baseUrl, so nothing is appended at the end.
                string[] parts = StorageHelper.ParseHdfsUri(location);
                uriParts = new ConnectionProperties<string, string>();
                uriParts.I("baseUrl", parts[0]);
                this.remotePath = parts[1];
            }
            else if (entryKind == EntryKind.sftp) uriParts = StorageHelper.ParseSftpUri(location);
            else if (entryKind == EntryKind.http || entryKind == EntryKind.https) {
                StringUtil.SG(this.uri);
                uriParts = new ConnectionProperties<string, string>();
                // For http and https the whole uri is the remote path and uriParts is left empty.
                this.remotePath = this.uri;
            }
            else if (entryKind == EntryKind.local) {
                this.uri = PathUtils.GetRelativePath(this.uri);
                this.uri = StorageHelper.ToLocalPath(this.uri);
                this.remotePath = this.uri;
            }
            else if (entryKind == EntryKind.stream) {
                // The sink is kept in the connection's row cache under STREAM, so later settings
                // objects on the same connection find it there and skip creating another.
                ICacheEntry cache = conn.GetRowCache2();
                IStreamSink sink = (IStreamSink)cache.Fetch("STREAM");
                if (sink == null) {
                    // Each name from the connection's warning message list is resolved to a value
                    // and tried as a stream source; the first non-null sink is cached and the loop
                    // stops. The size argument is RowScanDepth times 2048, for example 2,048,000
                    // for a depth of 1000.
                    int depth = StringUtil.tk(GetProperty("RowScanDepth"), 1000);
                    RecordList2<string> names = conn.GetWarningMessages();
                    ItemEnumerator<string> e = names.CreateEnumerator();
                    try {
                        while (e.MoveNext()) {
                            string name = e.Current;
                            sink = StreamFactory.CreateStream(conn.ResolvePropertyValue(name), false, depth * 2048);
                            if (sink != null) {
                                cache.Store("STREAM", sink);
                                break;
                            }
                        }
                    } finally {
                        // Disposing in finally releases the enumerator after the early break and
                        // when CreateStream throws.
                        if (e != null) ((IDisposable)e).Dispose();
                    }
                }
                stream = sink;
            }
            else if (entryKind == EntryKind.ADLGen2 || entryKind == EntryKind.ADLGen2SSL) {
                string fileSystem = "";
                string account = settings.Lf("account");
                string environment = settings.Lf("AzureEnvironment");
                RegexMatcher fullPattern = new RegexMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)@([a-z0-9]+)\\.dfs\\.core\\.windows\\.net(\\/.*){0,1}");
                RegexMatcher shortPattern = new RegexMatcher("abfs[s]{0,1}:\\/\\/([a-z0-9-]+)(\\/.*){0,1}");
                if (fullPattern.IsMatch(location)) {
                    MatchEnumerator match = fullPattern.Matches(location);
                    fileSystem = match.GetGroupByIndex(1);
                    account = match.GetGroupByIndex(2);
                    this.remotePath = StringUtil.tQ(match.GetGroupByIndex(3), "/");
                }
                else if (shortPattern.IsMatch(location)) {
                    MatchEnumerator match = shortPattern.Matches(location);
                    fileSystem = match.GetGroupByIndex(1);
                    this.remotePath = StringUtil.tQ(match.GetGroupByIndex(2), "/");
                }
                if (StringUtil.vO(fileSystem)) throw new ParseException("Please specify the filesystem for the URI (e.g. abfss://myfilesystem/myuri)");
                if (StringUtil.vO(account)) throw new ParseException("The AzureAccount connection property is required for connecting to Azure Data Lake Gen2 storage.");
                uriParts.I("ADLGen2FileSystem", fileSystem);
                uriParts.I("ADLGen2Account", account);
                uriParts.I("ADLGen2Domain", AdlsGen2Url.BuildEndpoint(location, account, environment));
            }
            else if (entryKind == EntryKind.onelake) {
                string prefix = ConnectorFactory.GetPrefix(entryKind);
                // The text after the prefix is split on /, and at least two segments are required.
                // The first segment is the workspace, used as the filesystem, and StringUtil.r
                // gets the segments from index 2 to the end for remotePath, so the item segment is
                // not part of it.
                string[] segments = StringUtil.k(StringSlicer.j(location, prefix.Length), true, @"/", true);
                if (segments.Length < 2) {
                    throw new ParseException("The Workspace, Item and ItemType must be specified in the URI to connect to OneLake (e.g. onelake://test/Test.LakeHouse).");
                }
                string account = "onelake";
                string workspace = segments[0];
                this.remotePath = StringUtil.r(@"/", segments, 2, segments.Length, false);
                uriParts.I("ADLGen2Account", account);
                uriParts.I("ADLGen2FileSystem", workspace);
                uriParts.I("ADLGen2Domain", "https://onelake.dfs.fabric.microsoft.com/");
            }
            else if (entryKind == EntryKind.gs || entryKind == EntryKind.ibmobjectstorage || ConnectorFactory.IsS3Compatible(entryKind)) {
                // Bucket kinds: the root of the location without its scheme prefix is the bucket,
                // with a trailing slash removed. The rest of the location after the root is stored
                // as remotepath and appended below.
                string root = PathUtils.ResolveRootPath(location);
                string prefix = ConnectorFactory.GetPrefix(entryKind);
                string bucket = StringSlicer.j(root, prefix.Length);
                if (StringUtil.vO(bucket)) throw new ParseException("The bucket name is required for connecting to storage.");
                if (bucket.EndsWith("/")) bucket = StringSlicer.g(bucket, 0, bucket.Length - 1);
                uriParts.I("BucketName", bucket);
                string path = "";
                if (root.Length <= location.Length) path = StringSlicer.j(location, root.Length);
                uriParts.I("remotepath", path);
            }
            else uriParts = StorageHelper.ParseStorageUri(entryKind, location);
            if (uriParts.ContainsKey("remotepath")) this.remotePath += uriParts.j("remotepath");
            if (uriParts.ContainsKey("remotefile")) this.remotePath += uriParts.j("remotefile");
            bool isFile = PathUtils.IsFilePath(this.remotePath);
            // For a file path on any kind other than local, http, https or S3-compatible, the first
            // character is dropped, so "/dir/a.csv" becomes "dir/a.csv". Object-store keys and
            // HTTP addresses are kept as given.
            if (entryKind != EntryKind.local && entryKind != EntryKind.http && entryKind != EntryKind.https && !ConnectorFactory.IsS3Compatible(entryKind) && isFile) this.remotePath = StringSlicer.j(this.remotePath, 1);
        }
        public void SetProperty(string name, string value) {
            settings.XP(name, value);
        }
        public string GetProperty(string name) {
            string value = settings.Lf(name);
            return value;
        }
        public string GetPropertyAt(string name, int index) {
            string value = settings.Xi(name, index);
            return value;
        }
        public string GetPropertyOrDefault(string name, string defaultValue) {
            string value = StringUtil.tQ(this.GetProperty(name), defaultValue);
            return value;
        }
        public int GetPropertyCount(string name) {
            int count = settings.LS(name);
            return count;
        }
        public int GetIntProperty(string name, int defaultValue) {
            int value = StringUtil.tk(settings.Lf(name), defaultValue);
            return value;
        }
        public bool GetBoolProperty(string name, bool defaultValue) {
            bool value = StringUtil.tX(settings.Lf(name), defaultValue);
            return value;
        }
        public string GetUriPart(string name) {
            string value = uriParts.j(name);
            return value;
        }
        public string GetUriPartOrDefault(string name, string defaultValue) {
            string value = StringUtil.tQ(uriParts.j(name), defaultValue);
            return value;
        }
        public string GetConnectionOption(string name) {
            string value = connection.GetConnectionOption(name);
            return value;
        }
        public ConnectionContext GetConnection() {
            ConnectionContext result = connection;
            return result;
        }
        /// <summary>
        /// Builds a new list on each call; it is empty for the http, https, local and stream kinds,
        /// whose branches add no parts.
        /// </summary>
        public RecordList2<string> GetUriPartNames() {
            ConnectionStringEnumerator keys = uriParts.Y();
            RecordList2<string> names = new RecordList2<string>();
            while (keys.ie()) names.Add((string)keys.ib());
            RecordList2<string> result = names;
            return result;
        }
        /// <summary>
        /// For local URIs this is the path as rewritten by ParseUri.
        /// </summary>
        public string GetUri() {
            string result = uri;
            return result;
        }
        public string GetCharset() {
            string result = charset;
            return result;
        }
        public bool IsCharsetOverridden() {
            bool result = overrideCharset;
            return result;
        }
        public EntryKind GetKind() {
            EntryKind result = kind;
            return result;
        }
        public string GetRemotePath() {
            string result = remotePath;
            return result;
        }
        public IStreamSink GetStream() {
            IStreamSink result = stream;
            return result;
        }
        public IJsonWriter GetJsonWriter() {
            IJsonWriter result = jsonWriter;
            return result;
        }
        public IStreamWriter GetStreamWriter() {
            IStreamWriter result = streamWriter;
            return result;
        }
        public IStreamSink GetOutputSink() {
            IStreamSink result = outputSink;
            return result;
        }
        public void SetOutputSink(IStreamSink sink) {
            outputSink = sink;
        }
        public RequestContext GetContext() {
            RequestContext result = context;
            return result;
        }
        public pIt GetCancellation() {
            pIt result = cancellation;
            return result;
        }
        public AttributeCollection2 GetSettings() {
            AttributeCollection2 result = settings;
            return result;
        }
        public Logger GetLogger() {
            Logger result = logger;
            return result;
        }
        public ISerializer GetSerializer() {
            ISerializer result = serializer;
            return result;
        }
        public int GetMaxThreads() {
            int result = maxThreads;
            return result;
        }
    }
}
