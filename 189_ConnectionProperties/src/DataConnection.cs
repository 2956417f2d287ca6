/*
 * Opens and closes one provider connection, keeps its property table, and serves catalog, schema,
 * table, column, procedure and function metadata. Most metadata methods only fill in an option
 * object and pass it to query helpers declared on the other parts of this partial class. Catalog
 * and schema lists come either from the server session or from ConnectionSettings. Unless
 * DatabaseFlags.l() is true, they are then merged with entries from a user-defined views file when
 * one is configured. A token reader is created on first use and cached in ActiveSession, and the
 * token navigation methods all go through it. Properties are read through GetProperty, which also
 * answers two synthetic underscore-prefixed names that are not stored in the table.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ConnectionProperties
{
    internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter
    {
        private static ConnectionProperties2<string, bool> supportedOptions;
        protected internal ConnectionTransport transport;
        protected internal ConnectionSettings ConnectionInfo;
        protected internal MetadataReader Context;
        /// <summary>
        /// Cached reader handed out by GetTokenReader; it stays null until a creation attempt
        /// succeeds.
        /// </summary>
        private ITokenReader ActiveSession;
        /// <summary>
        /// Returned by GetSessionHandle only while isOpen is true.
        /// </summary>
        private SessionHandle DataProvider;
        /// <summary>
        /// Set in the constructor from tK.i(). Close calls YP on it when it is a wH and then
        /// installs a new tK.i() value. SetCounter either forwards a counter to it or reinitialises
        /// logging.
        /// </summary>
        private ILogSink2 LogWriter;
        private string defaultCatalog2;
        private string defaultCatalog;
        /// <summary>
        /// Created on the first GetResultFetcher call and reused after that.
        /// </summary>
        private ResultFetcher resultFetcher;
        /// <summary>
        /// When this is null, GetSessionSettings builds a new SessionSettings on each call and does
        /// not store it.
        /// </summary>
        private SessionSettings sessionSettings;
        /// <summary>
        /// Created on the first OpenCacheConnection call and reused for every later cache session.
        /// </summary>
        private ConnectionPool pool;
        private IEventSink listener;
        private IdentifierFormatter identifierFormat;
        private ParameterSet PropertyBag;
        private uint featureFlags;
        private SessionManager sessionManager;
        /// <summary>
        /// Built in the constructor around this connection. CreateDispatcher passes it to each new
        /// dispatcher it makes.
        /// </summary>
        private RequestDispatcher customFunctionSwitch;
        private QueryCommand command;
        private QueryCommand bulkCommand;
        private QueryCommand emptyCommand;
        private IKeyStore propertyManager;
        private ServiceContainer ServiceRegistry;
        private ColumnMetadataSet ColumnSet;
        private IStringArrays dialect;
        private Credentials credentials;
        private string stateText;
        private string cachedLocation;
        private string connectionString;
        /// <summary>
        /// When non-null, GetCatalogName returns it without resolving anything.
        /// </summary>
        private string dataSourceName;
        /// <summary>
        /// When non-null, GetSchemaName returns it without resolving anything.
        /// </summary>
        private string cachedPath;
        private string userViewsPath;
        private string[] cachedNames;
        /// <summary>
        /// Static, so a factory set through SetTokenStoreFactory is shared by every DataConnection
        /// in the process.
        /// </summary>
        private static cvB tokenStoreFactory;
        /// <summary>
        /// Returned as-is by OAuthSource. It is not the value that GetOAuthSource builds.
        /// </summary>
        private IPathStore resourceHolder;
        /// <summary>
        /// Static and shared like tokenStoreFactory. GetRefresher exposes it only for instances
        /// whose externalRefresh flag is set.
        /// </summary>
        private static cvr refresherFactory;
        private bool externalRefresh;
        private MetadataSource resourceStore;
        private ConnectionLifecycle contextFactory;
        private PseudoColumnSet context;
        private IIndexWriter messageSink;
        private wP certificateHelper;

        public int warningCount = -1;
        /// <summary>
        /// Property store. GetRawProperty and GetProperty look keys up after passing the name
        /// through StringUtil2.Mo, so a stored key has to be in Mo form to be found.
        /// </summary>
        protected internal ConnectionProperties2<string, object> ConnectionProperties = new ConnectionProperties2<string, object>();
        /// <summary>
        /// Receives the raw connection string in the constructor. Connect reads its C() and y()
        /// values, and its l() result decides between the server-query path and the local and
        /// user-views paths.
        /// </summary>
        protected internal RequestFactoryBase DatabaseFlags = new RequestFactoryBase();
        private string databaseVersion = cgP.w();
        /// <summary>
        /// Stamped onto every log entry by Log, together with userConnectionId. It can be changed
        /// through SetProfileName.
        /// </summary>
        private string profileName = "Q-Id";
        /// <summary>
        /// Assigned by NextId in the constructor. It is returned for the _userconnection property
        /// and added to log entries.
        /// </summary>
        private string userConnectionId = null;
        /// <summary>
        /// Decides whether Close disconnects and whether GetSessionHandle returns the stored
        /// handle. It is also passed to ResolveCatalog and ResolveSchema.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Counter passed to SetCounter; it is forwarded to the log writer when that writer is a
        /// wH.
        /// </summary>
        private ICounter EventSink = null;
        private LogOptions logConfig = null;
        private IStringListSource config = null;
        private IStringTable ProfileSettings = null;
        internal Qw EmptyValueMode = Qw.b;
        internal Qw NullValueMode = Qw.T;
        /// <summary>
        /// Plain flag read and written through IsExtendedMode and SetExtendedMode.
        /// </summary>
        private bool extendedMode = false;
        /// <summary>
        /// Matches any run of one or more whitespace characters.
        /// </summary>
        private Regex invalidCharPattern = new Regex("\\s+");

        /// <summary>
        /// Chains with a null connection string, so DatabaseFlags.y receives null.
        /// </summary>
        public DataConnection() : this((string)null) { }

        /// <summary>
        /// Takes a fresh user connection id first, so it exists before any logging. It then builds
        /// the transport and base dispatcher around this instance, hands the raw connection string
        /// to DatabaseFlags unparsed, and creates empty ConnectionSettings.
        /// </summary>
        public DataConnection(String connectionString)
        {
            userConnectionId = NextId();
            transport = new ConnectionTransport(this);
            customFunctionSwitch = new RequestDispatcher((BaseConnection)this);
            sessionManager = null;
            DatabaseFlags.y(connectionString);
            ConnectionInfo = new ConnectionSettings();
            // All 32 bits are set, so any bit test on featureFlags starts out true.
            featureFlags = uint.MaxValue;
            context = null;
            LogWriter = tK.i();
        }

        /// <summary>
        /// If dataSourceName is null, the name is resolved again on every call, with the current
        /// isOpen value; nothing is cached here.
        /// </summary>
        public String GetCatalogName()
        {
            String name;
            if (dataSourceName == null)
            {
                name = ResolveCatalog(isOpen);
            }
            else
            {
                name = dataSourceName;
            }
            return name;
        }

        /// <summary>
        /// Same shape as GetCatalogName: cachedPath wins, and otherwise ResolveSchema runs on each
        /// call with the current isOpen value.
        /// </summary>
        public String GetSchemaName()
        {
            String source;
            if (cachedPath == null)
            {
                source = ResolveSchema(isOpen);
            }
            else
            {
                source = cachedPath;
            }
            return source;
        }

        public bool IsConnected()
        {
            return isOpen;
        }

        /// <summary>
        /// Runs InitializeConnection inside a trace span. On failure it logs the error and the
        /// masked connection string, calls Close, and rethrows. On success it logs the opened
        /// message, the masked connection string, two environment variables and each line from
        /// StringUtil2.o(3). The optional session open happens only after the span is disposed.
        /// </summary>
        public virtual void Connect()
        {
            TraceSpan span = Tracer.s.j(SpanNames.T + ".connect");
            try
            {
                span.D();
                // editionString stays empty unless StringUtil2.Ak rejects DatabaseFlags.y(). In
                // that case it becomes a space followed by Formatter.D's result for the Edition
                // template, and it is appended to both the failure and the success messages.
                String editionString = "";
                if (!StringUtil2.Ak(DatabaseFlags.y()))
                {
                    editionString = " " + Formatter.D("Edition: [{0}].", new object[] { DatabaseFlags.y() });
                }
                try
                {
                    InitializeConnection(GetDatabaseFlags().C());
                }
                catch (Exception e)
                {
                    Log(0, LogCategory.D, "Failed to open {0} connection. Version: [{1}].{2}",
                        "Teradata", "24.0.9175.0", editionString);
                    // Only the masked form of the connection string is written to the log.
                    Log(0, LogCategory.D, "Connection String: {0}", GetMaskedConnectionString());
                    LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                    LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                    // Close disconnects only when isOpen is already true. If Disconnect or
                    // ReleaseResources fails in there, Close's own ProviderException propagates
                    // and replaces the original error.
                    Close();

                    // Using throw; keeps the original stack trace. Every other exception type is
                    // wrapped with its message taken from ExceptionHelper.u.
                    if (e is ProviderException)
                        throw; // just rethrow - no message change

                    throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
                }

                Log(1, LogCategory.D, Formatter.D("Opened {0} connection. Version: {1}. Git: {2}.",
                    new object[] { "Teradata", "24.0.9175.0", "671f3e04809e5b1d6f193d4a66a86c7b633c3a05" })
                    + editionString);
                Log(1, LogCategory.D, Formatter.D("Connection String: {0}", new object[] { GetMaskedConnectionString() }));
                LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                // Each string from StringUtil2.o(3) is written as its own level-1 entry.
                foreach (string disableOption in StringUtil2.o(3))
                {
                    Log(1, LogCategory.D, disableOption);
                }
            }
            finally
            {
                if (span != null)
                    ((IDisposable)span).Dispose();
            }

            // ConnectOnOpen defaults to false. Because this runs after the span is disposed,
            // OpenSession is not traced under connect, and its ProviderException reaches the
            // caller directly.
            if (GetBooleanProperty("ConnectOnOpen", false))
            {
                OpenSession();
            }
        }

        /// <summary>
        /// Disconnects and releases resources only while isOpen is true. On a connection that was
        /// never opened, it just logs the closed message and resets the log writer.
        /// </summary>
        public virtual void Close()
        {
            TraceSpan span = Tracer.s.j(SpanNames.T + ".disconnect");
            try
            {
                try
                {
                    if (isOpen)
                    {
                        Disconnect();
                        ReleaseResources();
                    }
                }
                catch (Exception se)
                {
                    // A failure here is logged and wrapped. The closed message and the log-writer
                    // reset are then skipped, and the span is still disposed by the finally block.
                    Log(1, LogCategory.D, "Failed to close {0} connection. {1}", "Teradata", StringUtil2.IY(se));
                    throw new ProviderException("ConnectionException", ExceptionHelper.u(se), se);
                }

                Log(1, LogCategory.D, Formatter.D("Closed {0} connection", new object[] { "Teradata" }));

                // A null LogWriter stays null. Otherwise the old writer gets YP() if it is a wH,
                // and then it is replaced by a new tK.i() value.
                if (LogWriter != null)
                {
                    if (LogWriter is wH)
                    {
                        ((wH)LogWriter).YP();
                    }
                    LogWriter = tK.i();
                }
            }
            finally
            {
                if (span != null)
                    ((IDisposable)span).Dispose();
            }
        }

        /// <summary>
        /// Uses GetConnectedReader, so the user-views wrapper is used when it applies, and calls
        /// SkipToken on it. Errors are written to LogWriter at level 2 before they are rethrown or
        /// wrapped.
        /// </summary>
        public void OpenSession()
        {
            ITokenReader reader = GetConnectedReader();
            try
            {
                reader.SkipToken();
            }
            catch (Exception e)
            {
                LogWriter.WriteException(2, LogCategory.G, e);
                if (e is ProviderException)
                    throw;
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        /// <summary>
        /// Walks the chain produced by Clone(), testing each reader that still has a non-null
        /// Clone() result. The first cgv found gets Q() and ends the loop. If there is no match,
        /// the method simply returns, and any exception is wrapped.
        /// </summary>
        public void RefreshSession()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                while (reader.Clone() != null)
                {
                    if (reader is cgv)
                    {
                        ((cgv)reader).Q();
                        break;
                    }
                    reader = reader.Clone();
                }
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        private bool isExternalToken(string str)
        {
            return (!StringUtil2.Ak(str) && StringUtil2.S(str, "externalToken://", true));
        }
        #region OAuth Token Related Methods
        private string DetectExternalTokenConnStrInput()
        {
            string inputPropName = null;
            string inputPropValueAsUri = null;
            string[] allPossibleUriKeys = GetStringArrayOption(ConfigOption.ExternalTokenProperties);
            if (allPossibleUriKeys != null)
            {
                // The option is read as pairs: index i holds a source key and i+1 the property
                // name. For {"a","pa","b","pb"}, properties pa and pb are inspected. The array
                // therefore needs an even length.
                for (int i = 0; i < allPossibleUriKeys.Length; i += 2)
                {
                    string tmpPropName = allPossibleUriKeys[i + 1];
                    // These names are read through GetRawPropertyString, while the two fixed
                    // location properties below go through GetConnectionPropertyValue.
                    string tmpPropValueAsUri = GetRawPropertyString(tmpPropName);
                    if (isExternalToken(tmpPropValueAsUri))
                    {
                        // The first match sets both the name and the value. Later matches are
                        // compared with string.Equals, which is ordinal and case-sensitive, so
                        // values that differ only in case throw.
                        if (StringUtil2.Ak(inputPropValueAsUri))
                        {
                            inputPropName = tmpPropName;
                            inputPropValueAsUri = tmpPropValueAsUri;
                        }
                        else if (!inputPropValueAsUri.Equals(tmpPropValueAsUri))
                        {
                            // Error if more than one Uri has been set and they're different
                            throw Resources2.X("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values",
                                        new object[] { inputPropName, tmpPropName });
                        }
                    }
                }
            }

            string credentialsLocationFromUri = GetConnectionPropertyValue("credentialslocation");
           
            if (isExternalToken(credentialsLocationFromUri))
            {
                if (StringUtil2.Ak(inputPropValueAsUri))
                {
                    inputPropName = "credentialslocation";
                    inputPropValueAsUri = credentialsLocationFromUri;
                }
                else if (!inputPropValueAsUri.Equals(credentialsLocationFromUri))
                {
                    // Error if more than one Uri has been set and they're different
                    throw Resources2.X("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values",
                                new object[] { inputPropName, "credentialslocation" });
                }
            }

            string oAuthSettingsLocationFromUri = GetConnectionPropertyValue("OAuthSettingsLocation");

            if (isExternalToken(oAuthSettingsLocationFromUri))
            {
                if (StringUtil2.Ak(inputPropValueAsUri))
                {
                    inputPropName = "OAuthSettingsLocation";
                    inputPropValueAsUri = oAuthSettingsLocationFromUri;
                }
                else if (!inputPropValueAsUri.Equals(oAuthSettingsLocationFromUri))
                {
                    // Error if more than one Uri has been set and they're different
                    throw Resources2.X("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values",
                                new object[] { inputPropName, "OAuthSettingsLocation" });
                }
            }

            // The chosen value, null when nothing matched, is passed to StringUtil2.gR with an
            // empty-string second argument.
            return StringUtil2.gR(inputPropValueAsUri, "");
        }
        
        private IPathStore GetOAuthSource()
        {
            var uriProperties = new ConnectionProperties2<string, string>();
            var allPossibleUriKeys = GetStringArrayOption(ConfigOption.ExternalTokenProperties);
            if (allPossibleUriKeys != null)
            {
                for (var i = 0; i < allPossibleUriKeys.Length; i += 2)
                {
                    var tmpPropName = allPossibleUriKeys[i + 1];
                    var tmpPropValueAsUri = GetConnectionPropertyValue(tmpPropName);
                    if (StringUtil2.Ak(tmpPropValueAsUri))
                        continue;

                    // The stored key is the even-index entry, not the property name. With
                    // {"a","pa"} and pa set, w receives "a" and pa's value.
                    uriProperties.w(allPossibleUriKeys[i], tmpPropValueAsUri);
                }
            }

            var credentialsLocationFromUri = GetConnectionPropertyValue("credentialslocation");
            if (!StringUtil2.Ak(credentialsLocationFromUri))
            {
                // The two fixed properties are stored under the keys "credentials" and "oauth".
                uriProperties.w("credentials", credentialsLocationFromUri);
            }

            var OAuthSettingsLocationFromUri = GetConnectionPropertyValue("OAuthSettingsLocation");
            if (!StringUtil2.Ak(OAuthSettingsLocationFromUri))
            {
                uriProperties.w("oauth", OAuthSettingsLocationFromUri);
            }
            
            var oAuthSource = new cvw(this, uriProperties);

            return oAuthSource;
        }

        #endregion

        public IPathStore OAuthSource()
        {
            IPathStore source = resourceHolder;
            return source;
        }

        /// <summary>
        /// Returns the shared static factory only when this instance's externalRefresh flag is set,
        /// and null otherwise, even if a factory has been registered.
        /// </summary>
        public IDictionaryReader GetRefresher()
        {
            IDictionaryReader refresher = externalRefresh ? refresherFactory : null;
            return refresher;
        }

        /// <summary>
        /// Replaces the factory for all instances at once; the assignment has no locking.
        /// </summary>
        public static void SetTokenStoreFactory(cvB factory)
        {
            tokenStoreFactory = factory;
        }

        public static void SetRefresherFactory(cvr factory)
        {
            refresherFactory = factory;
        }

        /// <summary>
        /// Lists data source entries for a provider name, which becomes "ado" when StringUtil2.Ak
        /// holds for it. A null handle gives an empty array. Rows are read until handle.a() is
        /// false, and rows whose column 8 fails gQ with default false are skipped. The results are
        /// sorted with QA.G before conversion to an array.
        /// </summary>
        public static QA[] GetDataSourceEntries(string providerName)
        {
            if (StringUtil2.Ak(providerName))
            {
                providerName = "ado";
            }
            ProviderHandle handle = DriverConfig.OpenHandle(providerName);
            if (handle == null)
            {
                return new QA[0];
            }

            ElementList<QA> entries = new ElementList<QA>();
            while (handle.a())
            {
                string flagText = handle.p(6);
                string sizeText = handle.p(11);
                string maxSizeText = handle.p(10);
                string enabledText = handle.p(8);
                if (!StringUtil2.gQ(enabledText, false))
                    continue;

                bool flag = false;
                if (!StringUtil2.Ak(flagText))
                {
                    try
                    {
                        // Parse exceptions are swallowed, so a value that cannot be parsed leaves
                        // flag false.
                        flag = StringUtil2.ga(flagText, false);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Column 11 keeps 255 when its text fails the Ak check or parsing throws.
                int size = 255;
                if (!StringUtil2.Ak(sizeText))
                {
                    try
                    {
                        size = StringUtil2.gK(sizeText, 255);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Column 10 keeps 65535 when its text fails the Ak check or parsing throws.
                int maxSize = 65535;
                if (!StringUtil2.Ak(maxSizeText))
                {
                    try
                    {
                        maxSize = StringUtil2.gK(maxSizeText, 255);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Columns 0, 7, 1, 2, 3, 5, 4, 15, 16 and 17 feed the QA constructor in that
                // order, followed by the parsed flag, size and maxSize.
                entries.Add(new QA(handle.p(0), handle.p(7), handle.p(1), handle.p(2), handle.p(3), handle.p(5),
                    handle.p(4), handle.p(15), handle.p(16), handle.p(17), flag, size, maxSize));
            }
            entries.UU(new Comparison<QA>(QA.G));
            return entries.m(typeof(QA));
        }

        /// <summary>
        /// If QueryCatalogsFromServer is set or DatabaseFlags.l() is true, the server session
        /// answers. Otherwise ConnectionInfo is refreshed with Q(this), and a false P gives an
        /// empty array. When P is true, the catalog from GetCatalogName is merged with catalogs
        /// from user-defined views.
        /// </summary>
        public CatalogInfo[] GetCatalogs()
        {
            if (GetBoolOptionOrDefault(ConfigOption.QueryCatalogsFromServer, false) || DatabaseFlags.l())
            {
                return GetSessionContext().QueryCatalogs();
            }

            ConnectionInfo.Q(this);
            if (!ConnectionInfo.P)
            {
                return new CatalogInfo[0];
            }

            CatalogInfo[] defaultCatalogs = new CatalogInfo[] { new CatalogInfo(GetCatalogName(), null) };
            CatalogInfo[] viewCatalogs = null;
            // The views merge runs only when l() is false and a views file name is set. A
            // UserDefinedViewsStore property, when present, is added as a source before the file
            // loader.
            if (!(DatabaseFlags.l() || StringUtil2.Ak(GetUserViewsFile())))
            {
                DocumentSource viewSource = new DocumentSource(this, null);
                if (GetProperty("UserDefinedViewsStore") != null)
                {
                    object store = GetProperty("UserDefinedViewsStore");
                    viewSource.D(new UserDefinedViewsSource(this, store));
                }
                viewSource.D(ViewDefinitionLoader.G(this, GetUserViewsFile()));
                // When y() is false, viewCatalogs stays null and the single default catalog is
                // returned alone.
                if (viewSource.y())
                {
                    viewCatalogs = viewSource.G();
                }
            }

            if (viewCatalogs == null)
            {
                return defaultCatalogs;
            }

            QF catalogs = new QF(defaultCatalogs);
            foreach (CatalogInfo catalog in viewCatalogs)
            {
                // A view catalog is appended only when catalogs.Q returns -1 for its k() value, so
                // names already in the list are skipped.
                if (catalogs.Q(catalog.k()) == -1)
                {
                    catalogs.t(catalog);
                }
            }
            return catalogs.X();
        }

        /// <summary>
        /// Unless IgnoreDefaultCatalog is set, an empty catalog argument is replaced by
        /// GetCatalogName when that is non-empty. The server path filters by the allowed-schema
        /// list. The local path builds one schema from settings and merges in the view schemas.
        /// </summary>
        public SchemaInfo[] GetSchemas(string catalogName)
        {
            string catalog = catalogName;
            if (!GetBoolOption(ConfigOption.IgnoreDefaultCatalog))
            {
                if (StringUtil2.Ak(catalog) && !StringUtil2.Ak(GetCatalogName()))
                {
                    catalog = GetCatalogName();
                }
            }

            SchemaInfo[] schemas;
            if (GetBoolOptionOrDefault(ConfigOption.QuerySchemasFromServer, false) || DatabaseFlags.l())
            {
                schemas = GetSessionContext().QuerySchemas(catalog);
                // An empty bjq means no filter, so every server schema is returned.
                if (StringUtil2.Ak(ConnectionInfo.bjq))
                {
                    return schemas;
                }

                // bjq is split on commas, and a schema is kept for each allowed entry that gM
                // matches against its r() value. The inner loop does not stop at the first match,
                // so a schema matched by two entries is added twice.
                string[] allowedSchemas = StringUtil2.oo(ConnectionInfo.bjq, ",");
                CatalogCollection matching = new CatalogCollection();
                foreach (SchemaInfo schema in schemas)
                {
                    foreach (string allowedSchema in allowedSchemas)
                    {
                        if (StringUtil2.gM(allowedSchema, schema.r()))
                        {
                            matching.t(schema);
                        }
                    }
                }
                return matching.Q();
            }

            ConnectionInfo.Q(this);
            string schemaName = GetSchemaName();
            // When ConnectionInfo.n is set, the schema name is passed through StringUtil2.MX
            // before use.
            schemaName = ConnectionInfo.n ? StringUtil2.MX(schemaName) : schemaName;
            // P decides whether the catalog is filled in and bjo whether the schema name is. With
            // both false, the single entry carries null for both.
            schemas = new SchemaInfo[]
            {
                new SchemaInfo(ConnectionInfo.P ? catalog : null, ConnectionInfo.bjo ? schemaName : null, null)
            };

            SchemaInfo[] viewSchemas = null;
            if (!(DatabaseFlags.l() || StringUtil2.Ak(GetUserViewsFile())))
            {
                DocumentSource viewSource = new DocumentSource(this, null);
                if (GetProperty("UserDefinedViewsStore") != null)
                {
                    object store = GetProperty("UserDefinedViewsStore");
                    viewSource.D(new UserDefinedViewsSource(this, store));
                }
                viewSource.D(ViewDefinitionLoader.G(this, GetUserViewsFile()));
                if (viewSource.y())
                {
                    viewSchemas = viewSource.u();
                }
            }

            if (viewSchemas == null)
            {
                return schemas;
            }

            CatalogCollection merged = new CatalogCollection(schemas);
            foreach (SchemaInfo schema in viewSchemas)
            {
                // A view schema is added only when merged.y returns -1 for its catalog and schema
                // pair.
                if (merged.y(schema.k(), schema.r()) == -1)
                {
                    merged.t(schema);
                }
            }
            return merged.Q();
        }

        /// <summary>
        /// Requests the dialect's fI() types with O set and I, t and F cleared. GetViewList differs
        /// only in using fL(), and GetAllTableList passes null types and also clears O.
        /// </summary>
        public virtual TableInfo[] GetTableList(string catalog, string schema, string table)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.I = false;
            options.O = true;
            options.t = false;
            options.F = false;
            IStringArrays tableTypes = GetDialect();
            return QueryTables(catalog, schema, table, tableTypes.fI(), options);
        }

        public virtual TableInfo[] GetViewList(string catalog, string schema, string table)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.I = false;
            options.O = true;
            options.t = false;
            options.F = false;
            IStringArrays tableTypes = GetDialect();
            return QueryTables(catalog, schema, table, tableTypes.fL(), options);
        }

        public virtual TableInfo[] GetAllTableList(string catalog, string schema, string table)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.I = false;
            options.O = false;
            options.t = false;
            options.F = false;
            return QueryTables(catalog, schema, table, (string[])null, options);
        }

        /// <summary>
        /// Sets T and m and clears w and d. GetColumnSet does the reverse for w and T.
        /// </summary>
        public virtual ColumnInfo[] GetColumnList(string catalog, string schema, string table)
        {
            QueryOptions options = new QueryOptions();
            options.w = false;
            options.T = true;
            options.m = true;
            options.d = false;
            return GetTableColumns(catalog, schema, table, options);
        }

        /// <summary>
        /// All four ColumnQueryOptions flags are cleared.
        /// </summary>
        public virtual ColumnInfo2[] GetColumnInfoList(string catalog, string schema, string table)
        {
            ColumnQueryOptions options = new ColumnQueryOptions();
            options.T = false;
            options.b = false;
            options.f = false;
            options.k = false;
            return GetColumns(catalog, schema, table, options);
        }

        /// <summary>
        /// Uses a default KeyRequest with no fields changed.
        /// </summary>
        public virtual PrimaryKeyInfo[] GetPrimaryKeyList(string catalog, string schema, string table)
        {
            KeyRequest request = new KeyRequest();
            return GetPrimaryKeys(catalog, schema, table, request);
        }

        public virtual ProcedureInfo[] GetProcedureList(string catalog, string schema, string procedure)
        {
            ReaderOptions options = new ReaderOptions();
            options.y = false;
            options.n = true;
            options.e = false;
            options.h = false;
            return GetProcedures(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Identical to GetProcedureParameterList except that e is true here and false there.
        /// </summary>
        public virtual ProcedureParameterInfo[] GetProcedureColumnList(string catalog, string schema, string procedure)
        {
            Qe options = new Qe();
            options.y = false;
            options.n = true;
            options.e = true;
            options.X = false;
            return GetProcedureParameters(catalog, schema, procedure, options);
        }

        public virtual ProcedureParameterInfo[] GetProcedureParameterList(string catalog, string schema, string procedure)
        {
            Qe options = new Qe();
            options.y = false;
            options.n = true;
            options.e = false;
            options.X = false;
            return GetProcedureParameters(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Sets O and clears p and Y. GetFunctionParameterList uses its own option type with U set.
        /// </summary>
        public virtual ProcedureInfo[] GetFunctionList(string catalog, string schema, string function)
        {
            FunctionQueryOptions options = new FunctionQueryOptions();
            options.p = false;
            options.O = true;
            options.Y = false;
            return GetFunctions(catalog, schema, function, options);
        }

        public virtual ProcedureParameterInfo[] GetFunctionParameterList(string catalog, string schema, string function)
        {
            FunctionParameterQueryOptions options = new FunctionParameterQueryOptions();
            options.e = false;
            options.U = true;
            options.N = false;
            return GetFunctionParameters(catalog, schema, function, options);
        }

        /// <summary>
        /// Chains with includeAll false.
        /// </summary>
        public MetadataTables GetTableRows(string catalog, string schema, string table)
        {
            return GetTableRows(catalog, schema, table, false);
        }

        public MetadataTables GetTableRows(string catalog, string schema, string table, bool includeAll)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.I = GetBoolOptionOrDefault(ConfigOption.IncludeTableDetails, true);
            options.O = includeAll;
            options.t = ProviderSettings.Properties.w(ConfigOption.CacheTableMetadata, true);
            try
            {
                IStringArrays tableTypes = GetDialect();
                return new MetadataTables(QueryTables(catalog, schema, table, tableTypes.fI(), options));
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public MetadataTables GetViewRows(string catalog, string schema, string table)
        {
            return GetViewRows(catalog, schema, table, false);
        }

        /// <summary>
        /// Same option rules as GetTableRows, but with the fL() type list.
        /// </summary>
        public MetadataTables GetViewRows(string catalog, string schema, string table, bool includeAll)
        {
            ConnectionOptions options = new ConnectionOptions();
            options.I = GetBoolOptionOrDefault(ConfigOption.IncludeTableDetails, true);
            options.O = includeAll;
            options.t = ProviderSettings.Properties.w(ConfigOption.CacheTableMetadata, true);
            try
            {
                IStringArrays tableTypes = GetDialect();
                return new MetadataTables(QueryTables(catalog, schema, table, tableTypes.fL(), options));
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        /// <summary>
        /// Chains to CreateRowReader with false as the fourth argument.
        /// </summary>
        public RowReader GetRowReader(string catalog, string schema, string table)
        {
            return CreateRowReader(catalog, schema, table, false);
        }

        /// <summary>
        /// Sets y and e and clears n, leaving X at its default. GetProcedureParameterSet differs
        /// only in clearing e.
        /// </summary>
        public ProcedureParameterSet GetProcedureColumnSet(string catalog, string schema, string procedure)
        {
            Qe options = new Qe();
            options.y = true;
            options.n = false;
            options.e = true;
            try
            {
                return new ProcedureParameterSet(GetProcedureParameters(catalog, schema, procedure, options));
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public ProcedureParameterSet GetProcedureParameterSet(string catalog, string schema, string procedure)
        {
            Qe options = new Qe();
            options.y = true;
            options.n = false;
            options.e = false;
            try
            {
                return new ProcedureParameterSet(GetProcedureParameters(catalog, schema, procedure, options));
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public ColumnMetadataSet GetColumnSet(string catalog, string schema, string table)
        {
            return GetColumnSet(catalog, schema, table, true);
        }

        /// <summary>
        /// A non-null table name is first passed through ExtensionColumnFactory.Kf. w is set, T is
        /// cleared, and m follows includeHidden, which the three-argument overload passes as true.
        /// </summary>
        public ColumnMetadataSet GetColumnSet(string catalog, string schema, string table, bool includeHidden)
        {
            table = table != null ? ExtensionColumnFactory.Kf(table) : table;
            QueryOptions options = new QueryOptions();
            options.w = true;
            options.T = false;
            options.m = includeHidden;
            try
            {
                return new ColumnMetadataSet(GetTableColumns(catalog, schema, table, options));
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        /// <summary>
        /// Keeps columns whose Uv() is true or whose Um() text is non-empty. Any non-empty
        /// reference must contain a dot, as in "orders.id". A reference such as "id" throws before
        /// a result is built, even when the column would be kept through Uv().
        /// </summary>
        public csK GetReferencedColumns(string catalog, string schema, string table)
        {
            ColumnMetadataSet columns = GetColumnSet(catalog, schema, table);
            ElementList<ColumnInfo> selected = new ElementList<ColumnInfo>();
            for (int i = 0; i < columns.w(); i++)
            {
                ColumnInfo column = columns.k(i);
                bool isKey = column.Uv();
                string reference = column.Um();
                bool hasReference = !StringUtil2.Ak(reference);
                if (hasReference && reference.IndexOf('.') == -1)
                {
                    throw Resources2.X("ConnectionException", "Reference [{0}] does not contain table name and column name.",
                        new object[] { reference });
                }
                if (isKey || hasReference)
                {
                    selected.Add(column);
                }
            }
            return new csK(selected.m(typeof(ColumnInfo)));
        }

        public SessionSettings GetSessionSettings()
        {
            if (sessionSettings == null)
            {
                return new SessionSettings(this);
            }
            return sessionSettings;
        }

        /// <summary>
        /// The pool is created before the checks, so a failed check still leaves it allocated. Both
        /// the cache driver (GetTransport().D()) and the cache connection (Q()) must pass the Ak
        /// check or a CacheException is thrown. The cache settings are then copied into a
        /// ParameterSet for the pool.
        /// </summary>
        public IDbSession OpenCacheConnection(bool createNew)
        {
            if (pool == null)
            {
                pool = new ConnectionPool(this);
            }
            string cacheDriver = GetTransport().D();
            if (StringUtil2.Ak(cacheDriver))
            {
                throw Resources2.X("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }
            string cacheConnection = GetTransport().Q();
            if (StringUtil2.Ak(cacheConnection))
            {
                throw Resources2.X("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }

            ParameterSet settings = new ParameterSet();
            CacheDescriptor info = GetMetadataInfo();
            // Non-string values become text through string.Concat(object), which uses ToString: a
            // bool gives "True" or "False", and null gives an empty string.
            UpdateProperty(settings, "storegmtdatetime", string.Concat(info.P));
            UpdateProperty(settings, "datetimestringformat", GetConnectionPropertyValue("DateTimeStringFormat"));
            UpdateProperty(settings, "booleanasbit", GetConnectionPropertyValue("BooleanAsBit"));
            UpdateProperty(settings, "ignoretypeerrors", GetConnectionPropertyValue("ignoretypeerrors"));
            UpdateProperty(settings, "verbosity", GetConnectionPropertyValue("Verbosity"));
            UpdateProperty(settings, "providername", cacheDriver);
            UpdateProperty(settings, "connectionstring", cacheConnection);
            UpdateProperty(settings, "commandtimeout", string.Concat(info.cnh));
            UpdateProperty(settings, "tablenamemaxsize", string.Concat(info.s));
            UpdateProperty(settings, "replaceinvaliddateswithnull", string.Concat(info.cnm));
            UpdateProperty(settings, "bytespercharacter", string.Concat(info.Y));
            UpdateProperty(settings, "userconnectionid", GetUserConnectionId());
            UpdateProperty(settings, "storevalueascaesensitive",
                string.Concat(GetBoolOptionOrDefault(ConfigOption.StoreValueAsCaseSensitive, false)));
            // Identifier-case keys are sent only when the matching Td or Tf flag says they apply.
            if (info.Td)
            {
                UpdateProperty(settings, "storeslowercaseidentifiers", string.Concat(info.cnr));
            }
            if (info.Tf)
            {
                UpdateProperty(settings, "storesuppercaseidentifiers", string.Concat(info.cnq));
            }
            UpdateProperty(settings, "schema", GetCacheSchema());

            // createNew picks pool.xM; otherwise pool.k receives the same driver and settings.
            if (createNew)
            {
                return pool.xM(cacheDriver, settings);
            }
            return pool.k(cacheDriver, settings);
        }

        public ConnectionProperties2<string, ColumnMetadataSet> GetColumnMap(CommandContext commandContext)
        {
            return GetColumnMap(commandContext, GetPseudoColumns());
        }

        /// <summary>
        /// A null context gives an empty map. Otherwise FillColumnMap fills a new map, called with
        /// a null third argument and the given pseudo columns.
        /// </summary>
        public ConnectionProperties2<string, ColumnMetadataSet> GetColumnMap(CommandContext commandContext, PseudoColumnSet pseudoColumns)
        {
            if (commandContext == null)
            {
                return new ConnectionProperties2<string, ColumnMetadataSet>();
            }
            ConnectionProperties2<string, ColumnMetadataSet> columnMap = new ConnectionProperties2<string, ColumnMetadataSet>();
            FillColumnMap(commandContext, columnMap, (string)null, pseudoColumns);
            return columnMap;
        }

        public ResultFetcher GetResultFetcher()
        {
            if (resultFetcher == null)
            {
                resultFetcher = new ResultFetcher(this);
            }
            return resultFetcher;
        }

        public ElementList<string> GetPropertyNames()
        {
            return GetPropertyNames((string)null);
        }

        /// <summary>
        /// With a null prefix every key is returned. With a prefix, a key is kept when
        /// StringUtil2.S accepts it with a true third argument, and null keys always pass the
        /// filter.
        /// </summary>
        public ElementList<string> GetPropertyNames(string prefix)
        {
            ElementList<string> names = new ElementList<string>();
            IBoxedSource keys = ConnectionProperties.k();
            while (keys.HasValue())
            {
                string name = (string)keys.GetBoxed();
                if (prefix != null && name != null && !StringUtil2.S(name, prefix, true))
                    continue;
                names.Add(name);
            }
            return names;
        }

        /// <summary>
        /// Writes are accepted while the connection is not open, or at any time for names starting
        /// with an underscore. A leading _modify_ is stripped, so "_modify_Timeout" is stored as
        /// "Timeout". On an open connection, any other name is silently ignored.
        /// </summary>
        public void SetPropertyValue(string name, string value)
        {
            if (!IsConnected() || name == null || name.StartsWith("_"))
            {
                if (name.StartsWith("_modify_"))
                {
                    name = name.Substring("_modify_".Length);
                }
                SetConnectionProperty(name, (object)value);
            }
        }

        public string GetConnectionPropertyValue(string name)
        {
            // Non-string property values come back as null rather than being converted.
            object value = GetProperty(name);
            if (value is string)
            {
                return (string)value;
            }
            return null;
        }

        public string GetRawPropertyString(string name)
        {
            object value = GetRawProperty(name);
            if (value is string)
            {
                return (string)value;
            }
            return null;
        }

        /// <summary>
        /// A stored key wins over the synthetic names. _userconnection is matched with gV and
        /// returns the id. Unlike GetProperty, there is no _defaultlocation fallback here.
        /// </summary>
        public object GetRawProperty(string name)
        {
            string key = StringUtil2.Mo(name);
            if (ConnectionProperties.ContainsKey(key))
            {
                return ConnectionProperties.t(key);
            }
            if (StringUtil2.gV("_userconnection", name))
            {
                return userConnectionId;
            }
            return null;
        }

        public object GetProperty(string name)
        {
            string key = StringUtil2.Mo(name);
            if (ConnectionProperties.ContainsKey(key))
            {
                return ConnectionProperties.t(key);
            }
            if (StringUtil2.gV("_userconnection", name))
            {
                return userConnectionId;
            }
            if (StringUtil2.gV("_defaultlocation", name))
            {
                string location = GetConnectionPropertyValue("Location");
                if (location != null && location.Length > 0)
                {
                    if (location.StartsWith("file://"))
                    {
                        location = StringUtil2.u(location);
                    }
                }
                else
                {
                    try
                    {
                        location = new ConfigFile(GetSessionId()).y();
                    }
                    catch (Exception)
                    {
                    }
                }
                return location;
            }
            return null;
        }

        /// <summary>
        /// Only a ProviderException falls back to defaultValue; other exception types from ga
        /// propagate. A missing property passes null to ga along with the default.
        /// </summary>
        public bool GetBooleanProperty(string name, bool defaultValue)
        {
            try
            {
                return StringUtil2.ga(GetConnectionPropertyValue(name), defaultValue);
            }
            catch (ProviderException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same fallback rule as GetBooleanProperty, applied to gK.
        /// </summary>
        public int GetIntProperty(string name, int defaultValue)
        {
            try
            {
                return StringUtil2.gK(GetConnectionPropertyValue(name), defaultValue);
            }
            catch (ProviderException)
            {
                return defaultValue;
            }
        }

        public void SetExtendedMode(bool value)
        {
            extendedMode = value;
        }

        public bool IsExtendedMode()
        {
            return extendedMode;
        }

        /// <summary>
        /// The counter is stored first. A wH writer receives it directly; otherwise
        /// InitializeLogging runs.
        /// </summary>
        public void SetCounter(ICounter counter)
        {
            EventSink = counter;
            if (LogWriter is wH)
            {
                ((wH)LogWriter).k(counter);
            }
            else
            {
                InitializeLogging();
            }
        }

        /// <summary>
        /// The level check uses the entry before it is stamped. A non-null entry then gets the user
        /// connection id, StringUtil2.e() and profileName. Every exception, including logger
        /// failures, is swallowed, so logging never throws to the caller.
        /// </summary>
        public void Log(int level, LogEntry entry, string format, params object[] args)
        {
            try
            {
                ILogSink2 logger = GetLogger();
                if (logger != null && logger.IsEnabled(level, entry))
                {
                    if (entry != null)
                    {
                        entry = entry.Jd(userConnectionId).Jg(StringUtil2.e()).JP(profileName);
                    }
                    logger.WriteLog(level, entry, format, args);
                }
            }
            catch (Exception)
            {
            }
        }

        public string GetProfileName()
        {
            return profileName;
        }

        public void SetProfileName(string name)
        {
            profileName = name;
        }

        /// <summary>
        /// The token methods below share one pattern. GetTokenReader is called outside the try, so
        /// a creation failure is not rewrapped. Only the reader call itself is wrapped, and an
        /// existing ProviderException is wrapped again.
        /// </summary>
        public bool HasNextToken()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                return reader.HasNext();
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public void SetTokenFlag(bool value)
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                reader.SetFlag(value);
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public void MarkToken()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                reader.MarkToken();
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public void CommitToken()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                reader.CommitToken();
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public void RollbackToken()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                reader.RollbackToken();
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public int GetTokenDepth()
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                return reader.GetDepth();
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        /// <summary>
        /// position is passed through without any range check here.
        /// </summary>
        public void SeekToken(int position)
        {
            ITokenReader reader = GetTokenReader();
            try
            {
                reader.SeekToken(position);
            }
            catch (Exception e)
            {
                throw new ProviderException("ConnectionException", ExceptionHelper.u(e), e);
            }
        }

        public RequestFactoryBase GetDatabaseFlags()
        {
            return DatabaseFlags;
        }

        /// <summary>
        /// While closed, CreateAuthenticator runs on each call and its result is not kept in
        /// DataProvider.
        /// </summary>
        public SessionHandle GetSessionHandle()
        {
            if (isOpen)
            {
                return DataProvider;
            }
            return CreateAuthenticator();
        }

        public virtual ITokenReader GetTokenReader()
        {
            // The reader is created once and cached. If creation throws, the error is logged and
            // rethrown; the next call tries again because ActiveSession stays null.
            if (ActiveSession == null)
            {
                try
                {
                    ActiveSession = CreateTokenReader();
                }
                catch (Exception e)
                {
                    Log(1, LogCategory.D, StringUtil2.IY(e));
                    throw;
                }
            }
            return ActiveSession;
        }

        /// <summary>
        /// A supportenhancedsql connection property overrides the SupportEnhancedSql option, which
        /// defaults to true. true selects WrapperOptions.T and false selects WrapperOptions.w.
        /// </summary>
        public virtual ITokenReader CreateTokenReader()
        {
            WrapperOptions options;
            if (GetBooleanProperty("supportenhancedsql", GetBoolOptionOrDefault(ConfigOption.SupportEnhancedSql, true)))
            {
                options = WrapperOptions.T;
            }
            else
            {
                options = WrapperOptions.w;
            }
            return CreateTokenReader(options);
        }

        /// <summary>
        /// Under the same l() and views-file rule as the catalog methods, the cached reader is
        /// wrapped in a new DocumentSource on every call. The wrapper is never cached, but the
        /// inner reader is the shared one.
        /// </summary>
        public ITokenReader GetConnectedReader()
        {
            ITokenReader reader = GetTokenReader();
            if (!(DatabaseFlags.l() || StringUtil2.Ak(GetUserViewsFile())))
            {
                DocumentSource viewSource = new DocumentSource(this, reader);
                if (GetProperty("UserDefinedViewsStore") != null)
                {
                    object store = GetProperty("UserDefinedViewsStore");
                    viewSource.D(new UserDefinedViewsSource(this, store));
                }
                viewSource.D(ViewDefinitionLoader.G(this, GetUserViewsFile()));
                reader = viewSource;
            }
            return reader;
        }

        /// <summary>
        /// When DatabaseFlags.e() gives no type, ProviderSettings.CreateWrapper builds the reader.
        /// Otherwise the first public constructor taking one ConnectionHandle-typed parameter
        /// receives this. Failing that, Activator uses the public parameterless constructor and
        /// throws when there is none.
        /// </summary>
        public ITokenReader CreateTokenReader(WrapperOptions options)
        {
            Type readerType = GetDatabaseFlags().e();
            if (readerType == null)
            {
                return ProviderSettings.CreateWrapper(this, options);
            }

            foreach (ConstructorInfo constructor in readerType.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                // IsAssignableFrom accepts a parameter typed as ConnectionHandle or as a type
                // derived from it.
                if (parameters.Length == 1 && typeof(ConnectionHandle).IsAssignableFrom(parameters[0].ParameterType))
                {
                    return (ITokenReader)constructor.Invoke(new object[] { this });
                }
            }
            // The cast throws InvalidCastException if the configured type does not implement
            // ITokenReader.
            return (ITokenReader)Activator.CreateInstance(readerType);
        }

        public string GetUserConnectionId()
        {
            return userConnectionId;
        }

        /// <summary>
        /// Each call returns a new dispatcher, but every one of them shares the
        /// customFunctionSwitch built in the constructor.
        /// </summary>
        public RequestDispatcher CreateDispatcher()
        {
            return new RequestDispatcher((BaseConnection)this, customFunctionSwitch);
        }
    }
}
