/*
 * Implements a connection object that keeps its settings in a dictionary keyed by names normalized
 * through StringUtil2.Ct. It opens and closes that connection with logging around each step, and
 * it answers metadata, option and transaction requests. Open runs InitializeConnection inside a
 * disposable service channel and logs either success or failure; only after success does it apply
 * client options and possibly call Flush. Settings are read through FindSetting and LookupSetting,
 * which add synthetic keys on top of the stored ones, and the typed getters are built on these
 * two. Several helpers are created on first use and kept in fields, such as the connection handle,
 * the view cache and the cache driver. Metadata methods mostly fill a flags or options object and
 * pass it to one shared reader for each kind of metadata.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace QueryRewriting
{
    internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter
    {
        /// <summary>
        /// Starts at -1.
        /// </summary>
        public int ConnectionId = -1;

        /// <summary>
        /// Whether the connection has been opened.
        /// </summary>
        private bool Initialized2 = false;

        /// <summary>
        /// Holds the values of the attributes used in making the connection.
        /// </summary>
        protected internal PropertyDictionary<string, object> properties = new PropertyDictionary<string, object>();

        /// <summary>
        /// Created in the constructor. GetVisibleViews and GetTablesFiltered call
        /// LoadSettings(this) on it before reading ReturnCatalog, ReturnSchema and
        /// UpperCaseIdentifiers, so those values reflect the settings at that moment.
        /// </summary>
        protected internal Connection.ChangeNotifier OptionFlags;

        /// <summary>
        /// Set by SetTrace, which also forwards the writer to the output sink when that sink is a
        /// QueryCommand.
        /// </summary>
        private IIndexWriter CurrentTrace = null;

        /// <summary>
        /// The constructor passes the edition string to it through R(edition). Open reads it back
        /// with R() to build the edition suffix of its log lines, and GetConnectionStringBuilder
        /// returns this same instance.
        /// </summary>
        protected internal FeatureFlags ConnectionStringBuilder = new FeatureFlags();

        private INameHolder ConnectionOptions = null;

        protected internal CommandFactory Commands;

        private IKeyProvider Context = null;

        private MetadataReaderBase ConnectionCache;

        /// <summary>
        /// Filled by GetConnectionHandle on first use and stays null until a creation succeeds.
        /// </summary>
        private IQuerySource Handle;

        /// <summary>
        /// GetConnectionState returns this only while Initialized2 is true. While closed, callers
        /// get a fresh object from CreateProviderInstance instead.
        /// </summary>
        private ConnectionOptions SessionHandle;

        /// <summary>
        /// Output sink used for logging. It starts as NullLogger.Instance(), and Close puts it back
        /// to that instance after logging the closed message, so Flush's direct Log call has an
        /// object to call after a normal Close.
        /// </summary>
        private IOutputSink ClientIdentity;

        private string CatalogNameCache;

        private string ApplicationName = QFK.S();

        private string DefaultCatalog;

        /// <summary>
        /// GetViewCache builds this lazily and ClearViewCache drops it, so the next GetViewCache
        /// call builds a new ResultState.
        /// </summary>
        private ResultState resolver;

        /// <summary>
        /// GetTableCache returns this when it is non-null. Otherwise GetTableCache returns a new
        /// BulkRowsManager.
        /// </summary>
        private BulkRowsManager TableCacheInstance;

        private INameBuilder EventLog = null;

        /// <summary>
        /// Created on the first CreateCacheDatabase call and reused on later calls.
        /// </summary>
        private CacheDriverLoader CacheDriver;

        private IRecordHandler Dialect;

        private ParameterBuilder ErrorTemplate;

        private FPS Cursor;

        /// <summary>
        /// LogMessage chains this key onto each non-null log category. GetSessionIdKey reads it and
        /// SetSessionIdKey replaces it.
        /// </summary>
        private string NotifyChannel = "Q-Id";

        internal ValueMode DefaultIsolation = ValueMode.M;

        internal ValueMode CurrentIsolation = ValueMode.brt;

        /// <summary>
        /// Set to uint.MaxValue, meaning all bits on, in the constructor.
        /// </summary>
        private uint Flags;

        private QueryContext Connector;

        private bool LocationRedirected = false;

        private ColumnList2 ExtensionColumns;

        private IPathProvider DataTypeMap;

        private FunctionResolver Dispatcher;

        private ValueConverter2 CommandCache;

        private FormatOptions ColumnMap;

        private ValueConverter2 Command;

        private ValueConverter2 ReadCommand;

        private IHandlerRegistry Notifier;

        private Connection.ComponentSet Services;

        /// <summary>
        /// Stored by SetReadOnly and returned by IsReadOnly.
        /// </summary>
        private bool ReadOnly = false;

        /// <summary>
        /// Assigned from NextId() in the constructor. LogMessage chains it into every non-null
        /// category. FindSetting and LookupSetting return it for the _userconnection key when no
        /// stored property matches that key.
        /// </summary>
        private string ProfileName = null;

        private string TraceFile;

        private string LogFile;

        private string CachedConnectionString;

        /// <summary>
        /// When this is non-null, GetDefaultCatalog returns it instead of calling the
        /// GetDefaultCatalog(bool) overload.
        /// </summary>
        private string BackupSchema;

        /// <summary>
        /// When this is non-null, GetDefaultSchema returns it instead of calling the
        /// GetDefaultSchema(bool) overload.
        /// </summary>
        private string BackupCatalog;

        private string UserDefinedViewsPath;

        private string[] PathSegments;

        /// <summary>
        /// Static, so the one factory set through SetDefaultResolver is shared by every Connection
        /// in the process.
        /// </summary>
        private static TokenStoreFactory defaultTokenStoreFactory;

        /// <summary>
        /// GetCredentials returns this field as it is. It is not built on demand.
        /// </summary>
        private IStringReader ResourceOwner;

        /// <summary>
        /// Static and set by SetDefaultFactory. GetCommandBuilder hands it out only when
        /// usesExternalRefresher is true for the instance.
        /// </summary>
        private static RefresherFactory refresherFactory;

        private bool usesExternalRefresher;

        /// <summary>
        /// Each instance gets its own new Counter in the constructor.
        /// </summary>
        private Counter session;

        private ScriptRepository rsbStore;

        private Connection.ConnectionMetadata Lifecycles;

        /// <summary>
        /// Set to null in the constructor.
        /// </summary>
        private PseudoColumnMap PseudoColumnSet;

        private IOptionSetter Listener;

        private Connection.CertificateStore certificateStore;

        private ConnectionEvents ResultSink;

        public static object DefaultState = new object();

        private static long Counter = 0;

        private static PropertyDictionary<string, bool> BulkOperationNames;

        /// <summary>
        /// Static lock objects, so locking on them serializes across all Connection instances
        /// rather than per instance.
        /// </summary>
        private static object SyncRoot = new object();

        private static object ConnectionLock = new object();

        private static bool Initialized = false;

        /// <summary>
        /// Bitwise OR of the listed TraceFlags members. Because the field is public and static,
        /// this one value is shared by every instance and can be changed from outside.
        /// </summary>
        public static uint Features = ((TraceFlags.Ddl | TraceFlags.Insert) | TraceFlags.Update | TraceFlags.Upsert | TraceFlags.Delete | TraceFlags.Execute | TraceFlags.Replicate | TraceFlags.Cache | TraceFlags.SelectInto);

        /// <summary>
        /// Static and readonly: the dictionary reference is fixed and shared by all instances, but
        /// its entries can still change.
        /// </summary>
        private static readonly PropertyDictionary<string, IStatementBuilder[]> ResolverCache = new PropertyDictionary<string, IStatementBuilder[]>();

        /// <summary>
        /// Matches runs of one or more whitespace characters. The field is not static, so each
        /// instance constructs its own Regex.
        /// </summary>
        private System.Text.RegularExpressions.Regex WhitespacePattern = new System.Text.RegularExpressions.Regex("\\s+");
        static Connection()
        {
        }

        /// <summary>
        /// Chains to the edition constructor with null, so ConnectionStringBuilder.R receives null
        /// as the edition.
        /// </summary>
        public Connection()
            : this(null)
        {
        }

        /// <summary>
        /// Each instance gets a profile name from NextId(), a command factory and a function
        /// resolver both bound to this instance, a new change notifier and counter, and a
        /// NullLogger sink. The sink means LogMessage has something to write to before Open.
        /// </summary>
        public Connection(string edition)
        {
            ProfileName = NextId();
            Commands = new CommandFactory(this);
            Dispatcher = new FunctionResolver(this);
            Connector = null;
            ConnectionStringBuilder.R(edition);
            OptionFlags = new Connection.ChangeNotifier();
            Flags = uint.MaxValue;
            PseudoColumnSet = null;
            ClientIdentity = NullLogger.Instance();
            session = new Counter();
        }

        /// <summary>
        /// Returns BackupSchema when it is non-null. Otherwise it calls the overload with the open
        /// flag: with BackupSchema null and the connection open, the result is
        /// GetDefaultCatalog(true).
        /// </summary>
        public string GetDefaultCatalog()
        {
            string catalog;
            bool noBackup = BackupSchema == null;
            if (!noBackup)
            {
                catalog = BackupSchema;
            }
            else
            {
                catalog = GetDefaultCatalog(Initialized2);
            }
            return catalog;
        }

        /// <summary>
        /// Returns BackupCatalog when it is non-null. Otherwise it calls
        /// GetDefaultSchema(Initialized2), so the answer can differ before and after Open.
        /// </summary>
        public string GetDefaultSchema()
        {
            string schema;
            bool noBackup = BackupCatalog == null;
            if (!noBackup)
            {
                schema = BackupCatalog;
            }
            else
            {
                schema = GetDefaultSchema(Initialized2);
            }
            return schema;
        }

        /// <summary>
        /// Reports Initialized2. ApplyModifySetting uses it to decide whether ordinary keys may
        /// still change.
        /// </summary>
        public bool GetLastUsed()
        {
            bool opened = this.Initialized2;
            return opened;
        }

        /// <summary>
        /// Removes stored properties whose key starts with prefix. When StringUtil2.CZ treats the
        /// prefix as empty, every key is removed. For example, prefix "oauth" removes
        /// "oauthclientid" but keeps "myoauth".
        /// </summary>
        protected internal void ClearSettings(string prefix)
        {
            Cursor keys = properties.G();
            while (keys.xi())
            {
                string key = (string)keys.xC();
                // string.StartsWith(string) is case-sensitive and culture-sensitive. The stored
                // keys are in normalized form, so the prefix has to match that form.
                bool skip = !StringUtil2.CZ(prefix) && !key.StartsWith(prefix);
                if (skip)
                {
                    continue;
                }
                properties.W(key);
            }
        }

        /// <summary>
        /// Opens inside a disposable service channel named from ServiceNames.H plus ".connect". On
        /// failure it logs the failure, the connection string as logged and two logging environment
        /// variables, calls Close, and rethrows the converted exception with error code 12.
        /// ApplyClientOptions and the ConnectOnOpen flush therefore run only after a successful
        /// InitializeConnection.
        /// </summary>
        public virtual void Open()
        {
            ServiceChannel channel = ServiceLocator.a.S(ServiceNames.H + ".connect");
            try
            {
                channel.c();
                // Stays empty when no edition was given, so the log lines get no edition suffix.
                // Otherwise it becomes a leading space followed by the formatted edition text.
                string editionText = "";
                bool hasEdition = !StringUtil2.CZ(ConnectionStringBuilder.R());
                if (hasEdition)
                {
                    string separator = " ";
                    string editionFormat = "Edition: [{0}].";
                    object[] editionArgs = new object[1];
                    editionArgs[0] = ConnectionStringBuilder.R();
                    editionText = separator + LogMessages.Format(editionFormat, editionArgs);
                }
                try
                {
                    // InitializeConnection receives the value from
                    // GetConnectionStringBuilder().k(). Any exception it throws takes the failure
                    // path below.
                    this.InitializeConnection(this.GetConnectionStringBuilder().k());
                }
                catch (System.Exception ex)
                {
                    // The failure lines use level 0 and the success lines use level 1. LogMessage
                    // writes a line only when the sink's IsSupported returns true for that level
                    // and category.
                    int failLevel = 0;
                    LogCategory failCategory = LogCategory.InfoConnect;
                    string failFormat = "Failed to open {0} connection. Version: [{1}].{2}";
                    object[] args = new object[3];
                    args[0] = "SAPERP";
                    args[1] = "25.0.9621.0";
                    args[2] = editionText;
                    // This call passes the format and its arguments separately, leaving the
                    // formatting to the sink. The success path instead formats with
                    // LogMessages.Format first.
                    LogMessage(failLevel, failCategory, failFormat, args);
                    int stringLevel = 0;
                    LogCategory stringCategory = LogCategory.InfoConnect;
                    string stringFormat = "Connection String: {0}";
                    args = new object[1];
                    args[0] = this.GetLogConnectionString();
                    LogMessage(stringLevel, stringCategory, stringFormat, args);
                    // LogEnvironmentVariable is called for the same two variables on both paths,
                    // after the connection string line.
                    LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                    LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                    // Close runs before the rethrow so partial state gets torn down. Close itself
                    // acts only when Initialized2 has already been set.
                    Close();
                    throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
                }
                int openedLevel = 1;
                LogCategory openedCategory = LogCategory.InfoConnect;
                string openedFormat = "Opened {0} connection. Version: {1}. Git: {2}.";
                object[] openedArgs = new object[3];
                openedArgs[0] = "SAPERP";
                openedArgs[1] = "25.0.9621.0";
                openedArgs[2] = "d75385f59538eea02ef2d8c6ea64f9a08d3c329c";
                // The message is formatted here and the edition suffix is appended to the result.
                // The failure path instead passes the suffix as the {2} argument.
                LogMessage(openedLevel, openedCategory, LogMessages.Format(openedFormat, openedArgs) + editionText);
                int connectionLevel = 1;
                LogCategory connectionCategory = LogCategory.InfoConnect;
                string connectionFormat = "Connection String: {0}";
                openedArgs = new object[1];
                openedArgs[0] = this.GetLogConnectionString();
                LogMessage(connectionLevel, connectionCategory, LogMessages.Format(connectionFormat, openedArgs));
                LogEnvironmentVariable("EVDEFEN_LOG_FILE");
                LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
                // Each line returned by StringUtil2.H(3) is logged separately at level 1, after
                // the connection details.
                string[] lines = StringUtil2.H(3);
                for (int index = 0; index < lines.Length; index++)
                {
                    string line = lines[index];
                    LogMessage(1, LogCategory.InfoConnect, line);
                }
            }
            finally
            {
                // The channel is disposed whether opening succeeded or threw.
                if (channel != null)
                {
                    ((IDisposable)channel).Dispose();
                }
            }

            // Reached only when the try block completed, because every failure above rethrows from
            // the catch.
            ApplyClientOptions();
            // ConnectOnOpen defaults to false. When it is true, Flush opens a view provider right
            // away. A failure there is logged and rethrown with code 12 even though
            // InitializeConnection already succeeded.
            if (GetSettingBool("ConnectOnOpen", false))
            {
                Flush();
            }
        }

        /// <summary>
        /// Runs inside a disposable channel named from ServiceNames.H plus ".disconnect". When
        /// Initialized2 is false it skips the teardown and only logs the closed message and resets
        /// the sink. Open's failure path calls it as well.
        /// </summary>
        public virtual void Close()
        {
            ServiceChannel channel = ServiceLocator.a.S(ServiceNames.H + ".disconnect");
            try
            {
                try
                {
                    if (Initialized2)
                    {
                        // CloseConnection runs before ResetState. If either throws, the failure is
                        // logged at level 1 with the exception text and rethrown with code 12,
                        // which skips the closed message and the sink reset below.
                        CloseConnection();
                        ResetState();
                    }
                }
                catch (System.Exception ex)
                {
                    int failLevel = 1;
                    LogCategory failCategory = LogCategory.InfoConnect;
                    string failFormat = "Failed to close {0} connection. {1}";
                    object[] failArgs = new object[2];
                    failArgs[0] = "SAPERP";
                    failArgs[1] = StringUtil2.xq(ex);
                    LogMessage(failLevel, failCategory, failFormat, failArgs);
                    throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
                }
                int closedLevel = 1;
                LogCategory closedCategory = LogCategory.InfoConnect;
                string closedFormat = "Closed {0} connection";
                object[] closedArgs = new object[1];
                closedArgs[0] = "SAPERP";
                LogMessage(closedLevel, closedCategory, LogMessages.Format(closedFormat, closedArgs));

                // A QueryCommand sink has df() called on it. The sink field is then replaced by
                // NullLogger.Instance(), so later log calls reach that instance instead of the
                // previous sink.
                if (ClientIdentity != null)
                {
                    if (ClientIdentity is QueryCommand)
                    {
                        ((QueryCommand)ClientIdentity).df();
                    }

                    ClientIdentity = NullLogger.Instance();
                }
            }
            finally
            {
                if (channel != null)
                {
                    ((IDisposable)channel).Dispose();
                }
            }
        }

        /// <summary>
        /// Builds a view provider with CreateViewProvider and opens it. A failure is written to
        /// ClientIdentity at level 2 under InfoGeneral and rethrown with code 12. The provider is
        /// not stored in a field here.
        /// </summary>
        public virtual void Flush()
        {
            IQuerySource source = CreateViewProvider();
            try
            {
                source.Open();
            }
            catch (System.Exception ex)
            {
                ClientIdentity.Log(2, LogCategory.InfoGeneral, ex);
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }
        /// <summary>
        /// Walks a chain of sources starting at the connection handle, following Clone() while it
        /// is non-null, and calls b() on the first RetryingWrapper it meets. Example: if handle A's
        /// Clone() is a RetryingWrapper B with a non-null Clone(), A is passed over, then B gets
        /// b() and the loop stops. Any failure is converted with code 12.
        /// </summary>
        public void ReleaseAll()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                while (source.Clone() != null)
                {
                    if (source is RetryingWrapper)
                    {
                        ((RetryingWrapper)source).b();
                        break;
                    }
                    source = source.Clone();
                }
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        private bool IsExternalToken(string value)
        {
            bool external = !StringUtil2.CZ(value) && StringUtil2.UU(value, "externalToken://", true);
            return external;
        }

        private string ResolveExternalCredentials()
        {
            string tokenProperty = null;
            string tokenValue = null;
            // Option 48 is read as a flat array of pairs; only the entry at each odd index, the
            // property name, is used here. Example: ["a","p1","b","p2"] checks the settings p1 and
            // then p2.
            string[] pairs = GetStringArrayOption((OptionKey)48);
            if (pairs != null)
            {
                for (int index = 0; index < pairs.Length; index += 2)
                {
                    string property = pairs[(index + 1)];
                    // Uses GetSettingValue, which reads through FindSetting and so, unlike
                    // GetSettingString, has no _defaultlocation fallback.
                    string value = this.GetSettingValue(property);
                    if (IsExternalToken(value))
                    {
                        // An empty value by StringUtil2.CZ means no token has been seen yet. The
                        // first token is recorded and the loop moves to the next pair.
                        if (StringUtil2.CZ(tokenValue))
                        {
                            tokenProperty = property;
                            tokenValue = value;
                            continue;
                        }

                        // string.Equals(string) is ordinal and case-sensitive, so two values that
                        // differ only in letter case count as a conflict.
                        if (!tokenValue.Equals(value))
                        {
                            int code = 12;
                            int severity = 327683;
                            string format = "externalToken:// properties '{0}' and '{1}' have different values";
                            object[] args = new object[2];
                            args[0] = tokenProperty;
                            args[1] = property;
                            throw SqlExceptionFactory.CreateExceptionWithSeverity((ErrorCode)code, severity, format, args);
                        }
                    }
                }
            }

            // The two location settings follow the same rule and are checked after the mapped
            // properties. A conflict therefore names the earlier-found property first.
            string credentialsLocation = GetSettingString("credentialslocation");
            if (IsExternalToken(credentialsLocation))
            {
                if (StringUtil2.CZ(tokenValue))
                {
                    tokenProperty = "credentialslocation";
                    tokenValue = credentialsLocation;
                }
                else if (!tokenValue.Equals(credentialsLocation))
                {
                    int code = 12;
                    int severity = 327683;
                    string format = "externalToken:// properties '{0}' and '{1}' have different values";
                    object[] args = new object[2];
                    args[0] = tokenProperty;
                    args[1] = "credentialslocation";
                    throw SqlExceptionFactory.CreateExceptionWithSeverity((ErrorCode)code, severity, format, args);
                }
            }

            string oauthLocation = GetSettingString("OAuthSettingsLocation");
            if (IsExternalToken(oauthLocation))
            {
                if (StringUtil2.CZ(tokenValue))
                {
                    tokenProperty = "OAuthSettingsLocation";
                    tokenValue = oauthLocation;
                }
                else if (!tokenValue.Equals(oauthLocation))
                {
                    int code = 12;
                    int severity = 327683;
                    string format = "externalToken:// properties '{0}' and '{1}' have different values";
                    object[] args = new object[2];
                    args[0] = tokenProperty;
                    args[1] = "OAuthSettingsLocation";
                    throw SqlExceptionFactory.CreateExceptionWithSeverity((ErrorCode)code, severity, format, args);
                }
            }

            string result = StringUtil2.uX(tokenValue, "");
            return result;
        }
        /// <summary>
        /// Builds the settings dictionary passed to QKt. Each mapped property with a non-empty
        /// value is stored under its paired even-index name from option 48. credentialslocation and
        /// OAuthSettingsLocation follow under "credentials" and "oauth". Example: pairs
        /// ["clientid","OAuthClientId"] with OAuthClientId set to "x" give clientid mapped to x.
        /// Empty or missing settings are left out rather than stored as empty.
        /// </summary>
        private IStringReader BuildCredentialsSettings()
        {
            PropertyDictionary<string, string> settings = new PropertyDictionary<string, string>();
            string[] pairs = GetStringArrayOption((OptionKey)48);
            if (pairs != null)
            {
                for (int index = 0; index < pairs.Length; index += 2)
                {
                    string property = pairs[(index + 1)];
                    string value = GetSettingString(property);
                    if (!StringUtil2.CZ(value))
                    {
                        settings.W(pairs[index], value);
                    }
                }
            }

            string credentialsLocation = GetSettingString("credentialslocation");
            if (!StringUtil2.CZ(credentialsLocation))
            {
                settings.W("credentials", credentialsLocation);
            }

            string oauthLocation = GetSettingString("OAuthSettingsLocation");
            if (!StringUtil2.CZ(oauthLocation))
            {
                settings.W("oauth", oauthLocation);
            }

            IStringReader reader = new QKt(this, settings);
            return reader;
        }
        /// <summary>
        /// Returns the stored reader without building one. It is null until ResourceOwner is
        /// assigned.
        /// </summary>
        public IStringReader GetCredentials()
        {
            IStringReader owner = ResourceOwner;
            return owner;
        }

        /// <summary>
        /// Returns the static refresher factory when usesExternalRefresher is set, and null
        /// otherwise. The static is read at call time, so a later SetDefaultFactory call is seen by
        /// existing instances.
        /// </summary>
        public IConnectionFactory GetCommandBuilder()
        {
            IConnectionFactory factory = usesExternalRefresher ? refresherFactory : null;
            return factory;
        }

        /// <summary>
        /// Static setter: the value applies to every Connection, not just one instance.
        /// </summary>
        public static void SetDefaultResolver(TokenStoreFactory factory)
        {
            defaultTokenStoreFactory = factory;
        }

        /// <summary>
        /// Static setter whose value GetCommandBuilder reads on each call.
        /// </summary>
        public static void SetDefaultFactory(RefresherFactory factory)
        {
            refresherFactory = factory;
        }

        /// <summary>
        /// Uses ConnectorRegistry.GetUnsetValue() as the protocol. When that value is empty it
        /// returns an empty list, rather than falling back to the "ado" default that
        /// LoadDataSources would apply.
        /// </summary>
        public static ResultList<ConnectionDescriptor> GetDataSources()
        {
            string protocol = ConnectorRegistry.GetUnsetValue();
            ResultList<ConnectionDescriptor> sources;
            bool hasProtocol = !StringUtil2.CZ(protocol);
            if (!hasProtocol)
            {
                sources = new ResultList<ConnectionDescriptor>();
            }
            else
            {
                sources = LoadDataSources(protocol);
            }
            return sources;
        }

        /// <summary>
        /// Reads connector rows for the protocol and turns each visible row into a
        /// ConnectionDescriptor. An empty protocol means "ado". Column 8 decides visibility, column
        /// 6 gives a flag, and columns 11 and 10 give two limits. Parse errors in the optional
        /// columns are swallowed and the default is kept. When FindConnector returns null, the
        /// result is an empty list.
        /// </summary>
        public static ResultList<ConnectionDescriptor> LoadDataSources(string protocol)
        {
            ResultList<ConnectionDescriptor> sources;
            bool hasProtocol = !StringUtil2.CZ(protocol);
            if (!hasProtocol)
            {
                protocol = "ado";
            }
            sources = new ResultList<ConnectionDescriptor>();
            RowReader reader = DriverMetadata.FindConnector(protocol);
            bool found = !(reader == null);
            if (!found)
            {
                return sources;
            }

            while (reader.MoveNext())
            {
                string flagText = reader.GetValue(6);
                string firstLimitText = reader.GetValue(11);
                string secondLimitText = reader.GetValue(10);
                string visibleText = reader.GetValue(8);
                // A row is skipped when StringUtil2.uN reads its column 8 text as false; false is
                // also the default passed in.
                found = StringUtil2.uN(visibleText, false);
                if (!found)
                {
                    continue;
                }

                // The flag stays false when column 6 is empty or when parsing it throws.
                bool flag = false;
                found = StringUtil2.CZ(flagText);
                if (!found)
                {
                    try
                    {
                        flag = StringUtil2.uD(flagText, false);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // firstLimit is 255 when column 11 is empty, when parsing throws, and as the
                // fallback given to uB.
                int firstLimit = 255;
                found = StringUtil2.CZ(firstLimitText);
                if (!found)
                {
                    try
                    {
                        firstLimit = StringUtil2.uB(firstLimitText, 255);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // secondLimit keeps 65535 when column 10 is empty or when parsing it throws.
                int secondLimit = 65535;
                found = StringUtil2.CZ(secondLimitText);
                if (!found)
                {
                    try
                    {
                        secondLimit = StringUtil2.uB(secondLimitText, 255);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // The descriptor takes columns 0, 7, 1, 2, 3, 5, 4, 15, 16 and 17 in that order,
                // followed by the three parsed values.
                sources.Add(new ConnectionDescriptor(reader.GetValue(0), reader.GetValue(7), reader.GetValue(1), reader.GetValue(2), reader.GetValue(3), reader.GetValue(5), reader.GetValue(4), reader.GetValue(15), reader.GetValue(16), reader.GetValue(17), flag, firstLimit, secondLimit));
            }

            return sources;
        }

        /// <summary>
        /// Sorts the list with ConnectionDescriptor.Compare and copies it into a typed array. A
        /// null list, or one whose ra() returns 0, gives a zero-length array rather than null.
        /// </summary>
        public static ConnectionDescriptor[] GetDataSourceArray(string protocol)
        {
            ResultList<ConnectionDescriptor> sources = LoadDataSources(protocol);
            ConnectionDescriptor[] result;
            bool hasSources = sources != null && sources.ra() != 0;
            if (!hasSources)
            {
                result = new ConnectionDescriptor[0];
            }
            else
            {
                sources.D(new System.Comparison<ConnectionDescriptor>(ConnectionDescriptor.Compare));
                result = sources.Y(typeof(ConnectionDescriptor));
            }
            return result;
        }
        /// <summary>
        /// Chooses between two modes with option 166 or ConnectionStringBuilder.J(). Without
        /// either, it returns one default catalog, merged with catalogs from user-defined views, or
        /// an empty array when ReturnCatalog is off. With either, it asks the session for schemas
        /// and can filter them by the comma-separated BrowsableCatalogs list.
        /// </summary>
        public CatalogInfo[] GetVisibleViews()
        {
            CatalogInfo[] catalogs;
            bool useSession = this.GetBoolOptionOr((OptionKey)166, false) || ConnectionStringBuilder.J();
            if (!useSession)
            {
                OptionFlags.LoadSettings(this);
                // When ReturnCatalog is false the result is an empty array and user-defined views
                // are never read.
                bool noCatalog = !OptionFlags.ReturnCatalog;
                if (!noCatalog)
                {
                    CatalogInfo[] defaults = new CatalogInfo[1];
                    defaults[0] = new CatalogInfo(GetDefaultCatalog(), null);
                    catalogs = defaults;
                    CatalogInfo[] userCatalogs = null;
                    // User-defined views are read only when J() is false and a views path is set.
                    // A UserDefinedViewsStore setting, if present, is added as a source before the
                    // path source.
                    bool skipViews = ConnectionStringBuilder.J() || StringUtil2.CZ(GetUserDefinedViewsPath());
                    if (!skipViews)
                    {
                        jM views = new jM(this, null);
                        if (this.LookupSetting("UserDefinedViewsStore") != null)
                        {
                            object store = this.LookupSetting("UserDefinedViewsStore");
                            views.E(new jb(this, store));
                        }
                        views.E(jP.S(this, GetUserDefinedViewsPath()));
                        // When views.t() returns false, W() is not called, userCatalogs stays null
                        // and only the default entry is returned.
                        if (views.t())
                        {
                            userCatalogs = views.W();
                        }
                    }

                    // The default catalog stays first. A view catalog is added only when
                    // IndexOfColumn of its E() value returns -1. Example: default "X" plus view
                    // E() values "X" and "Y" gives ["X","Y"].
                    if (userCatalogs != null)
                    {
                        ColumnCollection merged = new ColumnCollection(catalogs);
                        for (int index = 0; index < userCatalogs.Length; index++)
                        {
                            CatalogInfo catalog = userCatalogs[index];
                            if (merged.IndexOfColumn(catalog.E()) == -1)
                            {
                                merged.b(catalog);
                            }
                        }
                        catalogs = merged.ToArray();
                    }
                }
                else
                {
                    catalogs = new CatalogInfo[0];
                }
                return catalogs;
            }

            catalogs = GetSession().GetSchemas();
            // useSession is reused here to mean the BrowsableCatalogs list is empty. In that case
            // every session catalog is returned unfiltered.
            useSession = StringUtil2.CZ(OptionFlags.BrowsableCatalogs);
            if (useSession)
            {
                return catalogs;
            }
            else
            {
                // StringUtil2.ky splits the list on commas, and each catalog's E() is tested
                // against every entry with StringUtil2.uQ. A catalog is added once for each entry
                // it matches.
                string[] allowed = StringUtil2.ky(OptionFlags.BrowsableCatalogs, ",");
                ColumnCollection filtered = new ColumnCollection();
                for (int index = 0; index < catalogs.Length; index++)
                {
                    CatalogInfo catalog = catalogs[index];
                    for (int allowedIndex = 0; allowedIndex < allowed.Length; allowedIndex++)
                    {
                        bool matches = StringUtil2.uQ(allowed[allowedIndex], catalog.E());
                        if (matches)
                        {
                            filtered.b(catalog);
                        }
                    }
                }
                return filtered.ToArray();
            }
        }
        /// <summary>
        /// Calls GetTablesFiltered with force set to false.
        /// </summary>
        public SessionInfo[] GetTables(string catalog)
        {
            SessionInfo[] schemas = this.GetTablesFiltered(catalog, false);
            return schemas;
        }

        /// <summary>
        /// An empty catalog is replaced by the default catalog unless option 161 is set. Without
        /// session mode (option 167 or J()), it builds one entry from the default schema and merges
        /// in schemas from user-defined views. In session mode it asks the session for each catalog
        /// and can filter the results by BrowsableSchemas.
        /// </summary>
        public SessionInfo[] GetTablesFiltered(string catalog, bool force)
        {
            string target = catalog;
            SessionInfo[] schemas;
            bool keepCatalog = GetBoolOption((OptionKey)161);
            // Example: with catalog null, option 161 false and default catalog "C", target becomes
            // "C". With option 161 true, target stays null.
            if (!keepCatalog && StringUtil2.CZ(target) && !StringUtil2.CZ(GetDefaultCatalog()))
            {
                target = GetDefaultCatalog();
            }

            bool useSession = this.GetBoolOptionOr((OptionKey)167, false) || ConnectionStringBuilder.J();
            if (!useSession)
            {
                OptionFlags.LoadSettings(this);
                string schema = GetDefaultSchema();
                // When UpperCaseIdentifiers is on, the schema is passed through StringUtil2.Cy
                // before use.
                schema = (OptionFlags.UpperCaseIdentifiers ? StringUtil2.Cy(schema) : schema);
                SessionInfo[] defaults = new SessionInfo[1];
                // ReturnCatalog and ReturnSchema decide whether target and schema are filled in or
                // left null in this single entry. Unlike GetVisibleViews, an entry is produced
                // even when both are off.
                defaults[0] = new SessionInfo(OptionFlags.ReturnCatalog ? target : null, OptionFlags.ReturnSchema ? schema : null, null);
                schemas = defaults;
                SessionInfo[] userSchemas = null;
                bool skipViews = ConnectionStringBuilder.J() || StringUtil2.CZ(GetUserDefinedViewsPath());
                if (!skipViews)
                {
                    jM views = new jM(this, null);
                    if (this.LookupSetting("UserDefinedViewsStore") != null)
                    {
                        object store = this.LookupSetting("UserDefinedViewsStore");
                        views.E(new jb(this, store));
                    }
                    views.E(jP.S(this, GetUserDefinedViewsPath()));
                    if (views.t())
                    {
                        userSchemas = views.R();
                    }
                }

                if (userSchemas != null)
                {
                    SchemaList merged = new SchemaList(schemas);
                    for (int index = 0; index < userSchemas.Length; index++)
                    {
                        SessionInfo info = userSchemas[index];
                        // A view schema is added only when FindIndex with its GetName() and
                        // GetValue() pair returns -1, so pairs already present are not repeated.
                        if (merged.FindIndex(info.GetName(), info.GetValue()) == -1)
                        {
                            merged.b(info);
                        }
                    }
                    schemas = merged.ToArray();
                }
            }
            else
            {
                // With no BrowsableCatalogs list the session is asked once for target. Otherwise
                // GetCatalogs(target, force) supplies the catalogs, and the session is asked once
                // per catalog with results appended in catalog order.
                bool allCatalogs = StringUtil2.CZ(OptionFlags.BrowsableCatalogs);
                if (allCatalogs)
                {
                    schemas = GetSession().GetTables(target);
                }
                else
                {
                    CatalogInfo[] catalogs = this.GetCatalogs(target, force);
                    SchemaList collected = new SchemaList();
                    for (int index = 0; index < catalogs.Length; index++)
                    {
                        CatalogInfo info = catalogs[index];
                        collected.A(GetSession().GetTables(info.E()));
                    }

                    schemas = collected.ToArray();
                }

                // The variable is reused for the BrowsableSchemas check. A non-empty list keeps
                // only entries whose GetValue() matches a comma-separated item through uQ, once
                // per matching item.
                allCatalogs = StringUtil2.CZ(OptionFlags.BrowsableSchemas);
                if (!allCatalogs)
                {
                    string[] allowed = StringUtil2.ky(OptionFlags.BrowsableSchemas, ",");
                    SchemaList filtered = new SchemaList();
                    for (int index = 0; index < schemas.Length; index++)
                    {
                        SessionInfo info = schemas[index];
                        for (int allowedIndex = 0; allowedIndex < allowed.Length; allowedIndex++)
                        {
                            bool matches = StringUtil2.uQ(allowed[allowedIndex], info.GetValue());
                            if (matches)
                            {
                                filtered.b(info);
                            }
                        }
                    }
                    schemas = filtered.ToArray();
                }
            }

            return schemas;
        }
        /// <summary>
        /// The three column readers below differ only in their path list and Retry. This one uses
        /// the include paths with Retry true, the next uses the exclude paths with Retry true, and
        /// GetColumns uses null paths with Retry false. Trace, Strict and Secure are false in all
        /// three.
        /// </summary>
        public virtual TableInfo[] GetColumnsWithKeys(string catalog, string schema, string name)
        {
            CommandOptions options = new CommandOptions();
            options.Trace = false;
            options.Retry = true;
            options.Strict = false;
            options.Secure = false;
            IPathProvider paths = this.GetDataTypeMap();
            TableInfo[] tables = this.ReadTables(catalog, schema, name, paths.GetIncludePaths(), options);
            return tables;
        }

        public virtual TableInfo[] GetColumnsWithTypes(string catalog, string schema, string name)
        {
            CommandOptions options = new CommandOptions();
            options.Trace = false;
            options.Retry = true;
            options.Strict = false;
            options.Secure = false;
            IPathProvider paths = this.GetDataTypeMap();
            TableInfo[] tables = this.ReadTables(catalog, schema, name, paths.GetExcludePaths(), options);
            return tables;
        }

        public virtual TableInfo[] GetColumns(string catalog, string schema, string name)
        {
            CommandOptions options = new CommandOptions();
            options.Trace = false;
            options.Retry = false;
            options.Strict = false;
            options.Secure = false;
            TableInfo[] tables = this.ReadTables(catalog, schema, name, (string[])null, options);
            return tables;
        }

        /// <summary>
        /// Reads through GetColumnInfo with cache off, schema and locks on, and duplicates off.
        /// GetReferencesWithOptions uses the same reader with cache on and schema off.
        /// </summary>
        public virtual ColumnInfo2[] GetProcedures(string catalog, string schema, string name)
        {
            SchemaOptions options = new SchemaOptions();
            options.UseCache = false;
            options.UseSchema = true;
            options.UseLocks = true;
            options.AllowDuplicates = false;
            ColumnInfo2[] columns = this.GetColumnInfo(catalog, schema, name, options);
            return columns;
        }

        /// <summary>
        /// Passes SchemaFlags with every flag false to the four-argument GetTables overload.
        /// </summary>
        public virtual ExtendedConnectionOptions[] GetProcedureParameters(string catalog, string schema, string name)
        {
            SchemaFlags flags = new SchemaFlags();
            flags.Trace = false;
            flags.Sorted = false;
            flags.Compressed = false;
            flags.Encrypted = false;
            ExtendedConnectionOptions[] result = this.GetTables(catalog, schema, name, flags);
            return result;
        }

        /// <summary>
        /// Passes a default-constructed ProviderFeatureFlags to ReadPrimaryKeys.
        /// </summary>
        public virtual ConnectionDescriptor2[] GetIndexes(string catalog, string schema, string name)
        {
            ProviderFeatureFlags flags = new ProviderFeatureFlags();
            ConnectionDescriptor2[] result = this.ReadPrimaryKeys(catalog, schema, name, flags);
            return result;
        }

        /// <summary>
        /// Of the four flags handed to the four-argument GetProcedures, only AllowInsert is true.
        /// </summary>
        public virtual ProcedureInfo[] GetForeignKeys(string catalog, string schema, string name)
        {
            SqlFeatureFlags flags = new SqlFeatureFlags();
            flags.AllowSelect = false;
            flags.AllowInsert = true;
            flags.AllowUpdate = false;
            flags.AllowDelete = false;
            ProcedureInfo[] result = this.GetProcedures(catalog, schema, name, flags);
            return result;
        }

        /// <summary>
        /// GetKeyColumns and GetUniqueKeys both call GetProcedureParameters with Visible true and
        /// differ only in Locked, which is true here and false there.
        /// </summary>
        public virtual ProcedureParameterInfo[] GetKeyColumns(string catalog, string schema, string name)
        {
            NotificationFlags flags = new NotificationFlags();
            flags.Active = false;
            flags.Visible = true;
            flags.Locked = true;
            flags.Bypass = false;
            ProcedureParameterInfo[] result = this.GetProcedureParameters(catalog, schema, name, flags);
            return result;
        }

        public virtual ProcedureParameterInfo[] GetUniqueKeys(string catalog, string schema, string name)
        {
            NotificationFlags flags = new NotificationFlags();
            flags.Active = false;
            flags.Visible = true;
            flags.Locked = false;
            flags.Bypass = false;
            ProcedureParameterInfo[] result = this.GetProcedureParameters(catalog, schema, name, flags);
            return result;
        }

        /// <summary>
        /// Passes Refresh true, with Rebuild and Disposed false, to GetFunctions.
        /// </summary>
        public virtual ProcedureInfo[] GetViews(string catalog, string schema, string name)
        {
            ConnectionFlags flags = new ConnectionFlags();
            flags.Rebuild = false;
            flags.Refresh = true;
            flags.Disposed = false;
            ProcedureInfo[] result = this.GetFunctions(catalog, schema, name, flags);
            return result;
        }

        /// <summary>
        /// Passes Cleanable true, with Pinned and Logging false, to GetFunctionColumns.
        /// </summary>
        public virtual ProcedureParameterInfo[] GetSynonyms(string catalog, string schema, string name)
        {
            QueryFlags flags = new QueryFlags();
            flags.Pinned = false;
            flags.Cleanable = true;
            flags.Logging = false;
            ProcedureParameterInfo[] result = this.GetFunctionColumns(catalog, schema, name, flags);
            return result;
        }

        public TableList QueryTable(string catalog, string schema, string name)
        {
            TableList tables = this.QueryTableWithOptions(catalog, schema, name, false);
            return tables;
        }

        /// <summary>
        /// Reads the same way as GetColumnsWithKeys, but Trace comes from option 64 (default true)
        /// and Strict from the registry's option 138 (default true), and Secure is not set. The
        /// result is wrapped in a TableList, and any failure is converted with code 6.
        /// </summary>
        public TableList QueryTableWithOptions(string catalog, string schema, string name, bool retry)
        {
            CommandOptions options = new CommandOptions();
            options.Trace = this.GetBoolOptionOr((OptionKey)64, true);
            options.Retry = retry;
            options.Strict = SapCommandRegistry.ConfigurationOptions.k((OptionKey)138, true);
            try
            {
                IPathProvider paths = this.GetDataTypeMap();
                return new TableList(this.ReadTables(catalog, schema, name, paths.GetIncludePaths(), options));
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)6);
            }
        }
        public TableList QueryView(string catalog, string schema, string name)
        {
            TableList tables = this.QueryViewWithOptions(catalog, schema, name, false);
            return tables;
        }
        /// <summary>
        /// Same as QueryTableWithOptions except that it reads with the exclude paths.
        /// </summary>
        public TableList QueryViewWithOptions(string catalog, string schema, string name, bool retry)
        {
            CommandOptions options = new CommandOptions();
            options.Trace = this.GetBoolOptionOr((OptionKey)64, true);
            options.Retry = retry;
            options.Strict = SapCommandRegistry.ConfigurationOptions.k((OptionKey)138, true);
            try
            {
                IPathProvider paths = this.GetDataTypeMap();
                return new TableList(this.ReadTables(catalog, schema, name, paths.GetExcludePaths(), options));
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)6);
            }
        }
        /// <summary>
        /// Calls CreateRecordReader with false as its last argument.
        /// </summary>
        public ProcedureList QueryStatement(string catalog, string schema, string name)
        {
            ProcedureList procedures = this.CreateRecordReader(catalog, schema, name, false);
            return procedures;
        }

        /// <summary>
        /// Uses Active true, Visible false and Locked true. QueryRowsSingle differs only in setting
        /// Locked to false. Failures are converted with code 6.
        /// </summary>
        public ParameterList QueryRows(string catalog, string schema, string name)
        {
            NotificationFlags flags = new NotificationFlags();
            flags.Active = true;
            flags.Visible = false;
            flags.Locked = true;
            try
            {
                return new ParameterList(this.GetProcedureParameters(catalog, schema, name, flags));
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)6);
            }
        }

        public ParameterList QueryRowsSingle(string catalog, string schema, string name)
        {
            NotificationFlags flags = new NotificationFlags();
            flags.Active = true;
            flags.Visible = false;
            flags.Locked = false;
            try
            {
                return new ParameterList(this.GetProcedureParameters(catalog, schema, name, flags));
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)6);
            }
        }

        /// <summary>
        /// Calls GetReferencesWithOptions with useLocks set to true.
        /// </summary>
        public ColumnList2 GetReferences(string catalog, string schema, string table)
        {
            ColumnList2 columns = GetReferencesWithOptions(catalog, schema, table, true);
            return columns;
        }

        /// <summary>
        /// A non-null table name is first passed through TypeMapper.m; a null name goes through
        /// unchanged. Failures are converted with code 6.
        /// </summary>
        public ColumnList2 GetReferencesWithOptions(string catalog, string schema, string table, bool useLocks)
        {
            table = table != null ? TypeMapper.m(table) : table;
            SchemaOptions options = new SchemaOptions();
            options.UseCache = true;
            options.UseSchema = false;
            options.UseLocks = useLocks;
            try
            {
                return new ColumnList2(this.GetColumnInfo(catalog, schema, table, options));
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)6);
            }
        }

        /// <summary>
        /// Keeps, in their original order, the columns whose SS() is true or whose SY() text is
        /// non-empty. A non-empty SY() text with no '.' throws code 6 at once. Example: SS() true
        /// with no text is kept, SS() false with no text is dropped, text "T.C" is kept, and text
        /// "T" throws.
        /// </summary>
        public ColumnSubset GetReferenceColumns(string catalog, string schema, string table)
        {
            ColumnList2 columns = GetReferences(catalog, schema, table);
            ResultList<ColumnInfo2> references = new ResultList<ColumnInfo2>();
            int index = 0;
            while (index < columns.t())
            {
                ColumnInfo2 column = columns.ColumnAt(index);
                bool isKey = column.SS();
                string reference = column.SY();
                bool hasReference = !StringUtil2.CZ(reference);
                bool valid = !hasReference || !(reference.IndexOf('.') == -1);
                if (!valid)
                {
                    int code = 6;
                    string format = "Reference [{0}] does not contain table name and column name.";
                    object[] args = new object[1];
                    args[0] = reference;
                    throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)code, format, args);
                }

                // valid is reused here: it is false when SS() is true or the text is non-empty,
                // and exactly those columns are collected.
                valid = !isKey && !hasReference;
                if (!valid)
                {
                    references.Add(column);
                }

                index++;
            }

            ColumnSubset subset = new ColumnSubset(references.Y(typeof(ColumnInfo2)));
            return subset;
        }
        /// <summary>
        /// Returns TableCacheInstance when it is set. Otherwise it returns a new BulkRowsManager
        /// bound to this connection, which is not stored in the field.
        /// </summary>
        public BulkRowsManager GetTableCache()
        {
            BulkRowsManager cache;
            bool exists = !(TableCacheInstance == null);
            if (!exists)
            {
                cache = new BulkRowsManager(this);
            }
            else
            {
                cache = TableCacheInstance;
            }
            return cache;
        }

        /// <summary>
        /// Requires non-empty values from GetTransport().H() and GetTransport().U(). When one is
        /// empty it throws code 12 with a message naming CacheDriver or CacheConnection. It then
        /// copies provider values and settings into an FPS object through SetOrRemoveCache and asks
        /// CacheDriver to create the session.
        /// </summary>
        public IDatabaseSession CreateCacheDatabase(bool useProvider)
        {
            bool exists = !(CacheDriver == null);
            if (!exists)
            {
                // CacheDriver is created before the two checks, so it exists even when a check
                // throws.
                CacheDriver = new CacheDriverLoader(this);
            }

            string driverName = GetTransport().H();
            exists = !StringUtil2.CZ(driverName);
            if (!exists)
            {
                throw SqlExceptionFactory.CreateExceptionWithSeverity((ErrorCode)12, 327683, "No driver for the cache database was configured. Set this with the CacheDriver property.");
            }

            string cacheConnection = GetTransport().U();
            exists = !StringUtil2.CZ(cacheConnection);
            if (!exists)
            {
                throw SqlExceptionFactory.CreateExceptionWithSeverity((ErrorCode)12, 327683, "The connection string to the cache was not configured. Set this with the CacheConnection property.");
            }


            FPS cacheSettings = new FPS();
            wPj provider = CreateDefaultProvider();
            // Provider values are turned into text by string concatenation. Setting values are
            // passed on as read, which can be null.
            SetOrRemoveCache(cacheSettings, "storegmtdatetime", "" + provider.h);
            SetOrRemoveCache(cacheSettings, "datetimestringformat", GetSettingString("DateTimeStringFormat"));
            SetOrRemoveCache(cacheSettings, "booleanasbit", GetSettingString("BooleanAsBit"));
            SetOrRemoveCache(cacheSettings, "ignoretypeerrors", GetSettingString("ignoretypeerrors"));
            SetOrRemoveCache(cacheSettings, "verbosity", GetSettingString("Verbosity"));
            SetOrRemoveCache(cacheSettings, "providername", driverName);
            SetOrRemoveCache(cacheSettings, "connectionstring", cacheConnection);
            SetOrRemoveCache(cacheSettings, "commandtimeout", "" + provider.k);
            SetOrRemoveCache(cacheSettings, "tablenamemaxsize", "" + provider.cko);
            SetOrRemoveCache(cacheSettings, "replaceinvaliddateswithnull", "" + provider.y);
            SetOrRemoveCache(cacheSettings, "bytespercharacter", "" + provider.u);
            SetOrRemoveCache(cacheSettings, "userconnectionid", GetProfileName());
            // This entry comes from option 30, with false as the default.
            SetOrRemoveCache(cacheSettings, "storevalueascaesensitive", "" + this.GetBoolOptionOr((OptionKey)30, false));

            // The lower-case identifier entry is added only when provider.UN is true. The
            // upper-case entry below is added only when provider.UV is true.
            exists = !provider.UN;
            if (!exists)
            {
                SetOrRemoveCache(cacheSettings, "storeslowercaseidentifiers", "" + provider.ckt);
            }

            exists = !provider.UV;
            if (!exists)
            {
                SetOrRemoveCache(cacheSettings, "storesuppercaseidentifiers", "" + provider.e);
            }

            // The schema entry from GetCacheSchema is added last.
            SetOrRemoveCache(cacheSettings, "schema", GetCacheSchema());

            IDatabaseSession result;
            IDatabaseSession database;
            // useProvider true selects CacheDriver.D and false selects CacheDriver.Ps. Both
            // receive the driver name and the same settings object.
            exists = !useProvider;
            if (!exists)
            {
                database = CacheDriver.Ps(driverName, cacheSettings);
            }
            else
            {
                database = CacheDriver.D(driverName, cacheSettings);
            }
            result = database;
            return result;
        }

        /// <summary>
        /// Filters with the connection's own map from GetPseudoColumns.
        /// </summary>
        public PropertyDictionary<string, ColumnList2> GetResultSets(QueryNode node)
        {
            PropertyDictionary<string, ColumnList2> resultSets = this.FilterResultSets(node, GetPseudoColumns());
            return resultSets;
        }

        /// <summary>
        /// A null node gives an empty dictionary. Otherwise AddColumnsRecursive fills a new
        /// dictionary, starting from node with a null third argument.
        /// </summary>
        public virtual PropertyDictionary<string, ColumnList2> FilterResultSets(QueryNode node, PseudoColumnMap pseudoColumns)
        {
            bool hasNode = !(node == null);
            PropertyDictionary<string, ColumnList2> result;
            if (!hasNode)
            {
                result = new PropertyDictionary<string, ColumnList2>();
            }
            else
            {
                PropertyDictionary<string, ColumnList2> collected = new PropertyDictionary<string, ColumnList2>();
                AddColumnsRecursive(node, collected, null, pseudoColumns);
                result = collected;
            }
            return result;
        }

        /// <summary>
        /// Built on first use and kept until ClearViewCache drops it.
        /// </summary>
        public ResultState GetViewCache()
        {
            bool exists = !(resolver == null);
            if (!exists)
            {
                resolver = new ResultState(this);
            }

            ResultState state = resolver;
            return state;
        }

        /// <summary>
        /// Only clears the reference. The next GetViewCache call builds a new ResultState.
        /// </summary>
        public void ClearViewCache()
        {
            resolver = null;
        }

        /// <summary>
        /// Passes a null prefix, so every stored key is returned.
        /// </summary>
        public ResultList<string> GetSettingKeys()
        {
            ResultList<string> keys = GetSettingKeysFiltered(null);
            return keys;
        }

        /// <summary>
        /// With a null prefix every key is returned. Otherwise StringUtil2.UU, given the key, the
        /// prefix and true, decides for each key. A null stored key is kept in either case.
        /// </summary>
        public ResultList<string> GetSettingKeysFiltered(string prefix)
        {
            ResultList<string> keys = new ResultList<string>();
            Cursor cursor = properties.G();
            while (cursor.xi())
            {
                string key = (string)cursor.xC();
                bool include = prefix == null || key == null;
                if (!include)
                {
                    include = StringUtil2.UU(key, prefix, true);
                    if (!include)
                    {
                        continue;
                    }
                }

                keys.Add(key);
            }

            ResultList<string> result = keys;
            return result;
        }

        /// <summary>
        /// Before Open any key is applied. Once the connection is open, only keys that start with
        /// "_" are applied. A leading "_modify_" is stripped first. Example: on an open connection,
        /// "_modify_Timeout" becomes SetConnectionProperty("Timeout", value), while "Timeout" is
        /// ignored.
        /// </summary>
        public void ApplyModifySetting(string key, string value)
        {
            bool apply = !this.GetLastUsed() || key == null || key.StartsWith("_");
            if (!apply)
            {
                return;
            }

            bool isModify = key.StartsWith("_modify_");
            if (isModify)
            {
                key = key.Substring("_modify_".Length);
            }

            this.SetConnectionProperty(key, value);
        }

        /// <summary>
        /// Returns the value of the connection property if found, null otherwise.
        /// </summary>
        public string GetSettingString(string key)
        {
            // Goes through LookupSetting, so the _userconnection and _defaultlocation keys also
            // work here. A stored value that is not a string yields null rather than its text.
            object value = this.LookupSetting(key);
            string text;
            bool notString = !(value is string);
            if (!notString)
            {
                text = (string)value;
            }
            else
            {
                text = null;
            }
            return text;
        }

        /// <summary>
        /// Applies the same string filter as GetSettingString, but over FindSetting, which has no
        /// _defaultlocation case.
        /// </summary>
        public string GetSettingValue(string key)
        {
            object value = FindSetting(key);
            string text;
            bool notString = !(value is string);
            if (!notString)
            {
                text = (string)value;
            }
            else
            {
                text = null;
            }
            return text;
        }

        /// <summary>
        /// Returns the value of the connection property if found, null otherwise.
        /// </summary>
        public object FindSetting(string key)
        {
            // Stored properties come before the synthetic key, so a property actually stored under
            // _userconnection is returned instead of ProfileName. The special-key test with
            // StringUtil2.um uses the raw key, not the normalized one.
            string normalized = StringUtil2.Ct(key);
            object value;
            bool missing = !this.properties.ContainsKey((object)normalized);
            if (!missing)
            {
                value = this.properties.Y(normalized);
            }
            else
            {
                missing = !StringUtil2.um("_userconnection", key);
                if (!missing)
                {
                    value = this.ProfileName;
                }
                else
                {
                    value = null;
                }
            }
            return value;
        }

        public object LookupSetting(string key)
        {
            string normalized = StringUtil2.Ct(key);
            string location;
            object value;
            bool missing = !this.properties.ContainsKey((object)normalized);
            if (!missing)
            {
                value = this.properties.Y(normalized);
            }
            else
            {
                missing = !StringUtil2.um("_userconnection", key);
                if (!missing)
                {
                    value = this.ProfileName;
                }
                else
                {
                    missing = !StringUtil2.um("_defaultlocation", key);
                    if (!missing)
                    {
                        location = this.GetSettingString("Location");
                        missing = (location == null) || (location.Length <= 0);
                        if (missing)
                        {
                            try
                            {
                                location = new ConfigPath(this.GetTransportHandle()).D();
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                        else
                        {
                            missing = !location.StartsWith("file://");
                            if (!missing)
                            {
                                location = StringUtil2.m(location);
                            }
                        }
                        value = (object)location;
                    }
                    else
                    {
                        value = null;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Only a LogException is caught and mapped to defaultValue. A missing setting reaches uD
        /// as null together with the default.
        /// </summary>
        public bool GetSettingBool(string key, bool defaultValue)
        {
            try
            {
                string text = this.GetSettingString(key);
                return StringUtil2.uD(text, defaultValue);
            }
            catch (LogException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Same pattern as GetSettingBool, using uB for the conversion.
        /// </summary>
        public int GetSettingInt(string key, int defaultValue)
        {
            try
            {
                string text = this.GetSettingString(key);
                return StringUtil2.uB(text, defaultValue);
            }
            catch (LogException)
            {
                return defaultValue;
            }
        }

        public void SetReadOnly(bool value)
        {
            ReadOnly = value;
        }

        public bool IsReadOnly()
        {
            bool value = ReadOnly;
            return value;
        }

        /// <summary>
        /// Stores the writer. A QueryCommand sink receives it through R. Any other sink leads to
        /// InitializeLogging when the connection is already open. Before Open nothing else happens
        /// here.
        /// </summary>
        public void SetTrace(IIndexWriter trace)
        {
            CurrentTrace = trace;
            bool forwards = !(this.ClientIdentity is QueryCommand);
            if (!forwards)
            {
                ((QueryCommand)this.ClientIdentity).R(trace);
            }
            else
            {
                forwards = !this.Initialized2;
                if (!forwards)
                {
                    this.InitializeLogging();
                }
            }
        }

        /// <summary>
        /// Writes only when a sink exists and its IsSupported returns true for the level and
        /// category. A non-null category is extended with ProfileName, the value of StringUtil2.I()
        /// and NotifyChannel before logging. Every exception, including one from the sink, is
        /// swallowed so that logging cannot fail the caller.
        /// </summary>
        public void LogMessage(int level, IChainBuilder category, string message, params object[] args)
        {
            try
            {
                IOutputSink sink = GetClientIdentity();
                bool hasSink = sink != null;
                if (hasSink)
                {
                    hasSink = !sink.IsSupported(level, category);
                    if (!hasSink)
                    {
                        hasSink = category != null;
                        if (hasSink)
                        {
                            category = category.ChainText(ProfileName);
                            category = category.ChainLong(StringUtil2.I());
                            category = category.ChainKey(NotifyChannel);
                        }
                        sink.Log(level, category, message, args);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        public string GetSessionIdKey()
        {
            string key = NotifyChannel;
            return key;
        }

        /// <summary>
        /// Changes the key that LogMessage chains onto categories, affecting only lines logged
        /// after the call.
        /// </summary>
        public void SetSessionIdKey(string key)
        {
            this.NotifyChannel = key;
        }

        /// <summary>
        /// This method and the transaction and level methods below each make one call on the handle
        /// from GetConnectionHandle and convert failures with code 12. A failure while creating the
        /// handle happens before the try, so it escapes unconverted after GetConnectionHandle logs
        /// it.
        /// </summary>
        public bool IsTransactionActive()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                return source.IsOpen();
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public void SetAutoCommit(bool value)
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                source.SetReadOnly(value);
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public void BeginTransaction()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                source.Rollback();
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public void CommitTransaction()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                source.Lock();
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public void RollbackTransaction()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                source.Unlock();
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public int GetSavepointCount()
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                return source.GetVersion();
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public void SetIsolationLevel(int level)
        {
            IQuerySource source = GetConnectionHandle();
            try
            {
                source.SetLevel(level);
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)12);
            }
        }

        public FeatureFlags GetConnectionStringBuilder()
        {
            FeatureFlags builder = ConnectionStringBuilder;
            return builder;
        }

        /// <summary>
        /// While closed, each call returns a new object from CreateProviderInstance. Nothing caches
        /// it.
        /// </summary>
        public ConnectionOptions GetConnectionState()
        {
            ConnectionOptions state;
            bool closed = !Initialized2;
            if (!closed)
            {
                state = SessionHandle;
            }
            else
            {
                state = CreateProviderInstance();
            }
            return state;
        }

        /// <summary>
        /// Created lazily. A failure is logged and rethrown. Handle stays null, so the next call
        /// tries again.
        /// </summary>
        public virtual IQuerySource GetConnectionHandle()
        {
            bool exists = !(Handle == null);
            if (!exists)
            {
                try
                {
                    Handle = CreateConnectionHandle();
                }
                catch (System.Exception ex)
                {
                    // The exception text is logged at level 1. The bare throw rethrows the same
                    // exception and keeps its stack trace.
                    LogMessage(1, LogCategory.InfoConnect, StringUtil2.xq(ex));
                    throw;
                }
            }

            IQuerySource handle = Handle;
            return handle;
        }

        /// <summary>
        /// The supportenhancedsql setting chooses the mode. When that setting is absent, the
        /// default comes from option 155, which itself defaults to true. Example: with neither set,
        /// enhanced is true and CreateService receives ExecutionMode.Y.
        /// </summary>
        public virtual IQuerySource CreateConnectionHandle()
        {
            bool enhanced = GetSettingBool("supportenhancedsql", GetBoolOptionOr((OptionKey)155, true));
            ExecutionMode mode;
            IQuerySource handle;
            if (enhanced)
            {
                mode = ExecutionMode.Y;
            }
            else
            {
                mode = ExecutionMode.k;
            }
            handle = this.CreateService(mode);
            return handle;
        }
    }
}
