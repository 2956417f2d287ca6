/*
 * Holds the state of one connection and hands out helper objects that are built on first use and
 * then cached in fields: value converters, the metadata cache, the type map, format options, the
 * error template and pseudo columns. Options are read from the session handler in Services when
 * one exists, or else from the registry's global configuration, so results depend on whether
 * InitializeConnection has created Services yet. ResetState clears most cached fields and replaces
 * the property dictionary, so the lazy getters rebuild from new settings on their next call. The
 * class also builds connection strings, picks batch writers for write statements and runs the
 * ordered startup sequence.
 */
namespace QueryRewriting {
	using System;
	
	internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter {
		public static uint Features;
		/// <summary>
		/// Shared by all instances and built once from the driver keyword list by
		/// IsBulkOperationEnabled; after that it is only read.
		/// </summary>
		static PropertyDictionary<string, bool> BulkOperationNames = null;
		/// <summary>
		/// Lock object that guards the one-time build of BulkOperationNames.
		/// </summary>
		static object SyncRoot;
		protected internal CommandFactory Commands = null;
		protected internal ChangeNotifier OptionFlags = null;
		MetadataReaderBase ConnectionCache = null;
		IQuerySource Handle = null;
		ConnectionOptions SessionHandle = null;
		IOutputSink ClientIdentity = null;
		string CatalogNameCache = null;
		string DefaultCatalog = null;
		CacheDriverLoader CacheDriver = null;
		IRecordHandler Dialect = null;
		ParameterBuilder ErrorTemplate = null;
		ReaderPosition Cursor = null;
		/// <summary>
		/// ResetState sets every bit of this value.
		/// </summary>
		uint Flags;
		QueryContext Connector = null;
		FunctionResolver Dispatcher;
		ValueConverter2 CommandCache = null;
		ValueConverter2 Command = null;
		ValueConverter2 ReadCommand = null;
		IHandlerRegistry Notifier = null;
		ComponentSet Services = null;
		ColumnList2 ExtensionColumns = null;
		IPathProvider DataTypeMap = null;
		FormatOptions ColumnMap = null;
		string TraceFile = null;
		string LogFile = null;
		/// <summary>
		/// Holds the result of BuildConnectionString; null or empty means it must be rebuilt.
		/// </summary>
		string CachedConnectionString = null;
		string BackupSchema = null;
		string BackupCatalog = null;
		string UserDefinedViewsPath = null;
		string[] PathSegments = null;
		IStringReader ResourceOwner = null;
		ConnectionMetadata Lifecycles = null;
		PseudoColumnMap PseudoColumnSet = null;
		IOptionSetter Listener = null;
		ConnectionEvents ResultSink = null;
		public int ConnectionId = 0;
		protected internal PropertyDictionary<string, object> properties;
		protected internal FeatureFlags ConnectionStringBuilder;
		string ApplicationName;
		string NotifyChannel = null;
		string ProfileName = null;
		/// <summary>
		/// Becomes true only at the end of the full startup path in InitializeConnection, and
		/// ResetState sets it back to false.
		/// </summary>
		bool Initialized2 = false;
		INameHolder ConnectionOptions;
		IKeyProvider Context;
		INameBuilder EventLog = null;
		bool LocationRedirected = false;
		internal ValueMode DefaultIsolation;
		internal ValueMode CurrentIsolation;
		/// <summary>
		/// Starts from the plain connection handle and wraps it in a LayeredViewSource only when
		/// user views are not disabled and a views path resolves. The custom store named by the
		/// UserDefinedViewsStore setting is added before the JSON store at the views path.
		/// Otherwise the handle is returned unchanged.
		/// </summary>
		public virtual IQuerySource CreateViewProvider() {
			IQuerySource e = GetConnectionHandle();
			if ((!ConnectionStringBuilder.IsUserViewsDisabled() && !StringUtil2.IsNullOrEmpty(GetUserDefinedViewsPath()))) {
				e = new LayeredViewSource(this, e);
				if (LookupSetting("UserDefinedViewsStore") != null) {
					object j = LookupSetting("UserDefinedViewsStore");
					((LayeredViewSource) (e)).AddStore(new CustomViewStore(this, j));
				}
				((LayeredViewSource) (e)).AddStore(JsonViewStore.Open(this, GetUserDefinedViewsPath()));
			}
			return e;
		}
		
		/// <summary>
		/// When the builder names a service type, the type is created by reflection. A constructor
		/// with exactly one parameter gets this connection; if there is none, Activator needs a
		/// public parameterless constructor. With no service type, the registry builds a command
		/// chain for mode e.
		/// </summary>
		public IQuerySource CreateService(ExecutionMode e) {
			Type j = GetConnectionStringBuilder().GetServiceType();
			if ((j != null)) {
				System.Reflection.ConstructorInfo[] o = j.GetConstructors();
				for (int s = 0; (s < o.Length); s++) {
					System.Reflection.ConstructorInfo u = o[s];
					System.Reflection.ParameterInfo[] y = u.GetParameters();
					// The test asks whether IConnectionHost is assignable to the parameter type. A
					// parameter typed IConnectionHost, or typed as a wider type such as object,
					// matches, and the first match in the order GetConstructors returns is used.
					if (((y.Length == 1) && typeof(IConnectionHost).IsAssignableFrom(y[0].ParameterType))) {
						return ((IQuerySource) (u.Invoke(new object[] {this})));
					}
				}
				
				return ((IQuerySource) (Activator.CreateInstance(j)));
			} else {
				return SapCommandRegistry.BuildCommandChain(this, e);
			}
		}
		
		public String GetProfileName() {
			String e = ProfileName;
			return e;
		}
		
		/// <summary>
		/// Returns a new resolver on each call, built over the connection's shared Dispatcher, so
		/// callers get separate instances.
		/// </summary>
		public FunctionResolver CreateDispatcher() {
			FunctionResolver e = new FunctionResolver(this, Dispatcher);
			return e;
		}
		
		/// <summary>
		/// A null node returns the shared Dispatcher itself, while a non-null node gets a view
		/// scoped to that node through WithScope.
		/// </summary>
		public IQueryBuilder GetCommand(QueryNode e) {
			if ((e == null)) {
				IQueryBuilder j = Dispatcher;
				return j;
			}
			
			return Dispatcher.WithScope(e);
		}
		
		/// <summary>
		/// Prefers the MetadataReaderBase from Services.cache. When Services is missing or has
		/// none, it creates a ForwardingFunctionProvider bound to this connection. The choice is
		/// cached until ResetState clears it, so a call made before Services exists keeps the
		/// fallback.
		/// </summary>
		public MetadataReaderBase GetConnectionCache() {
			if ((ConnectionCache == null)) {
				ConnectionCache = ((MetadataReaderBase) (GetService(typeof(MetadataReaderBase))));
				if ((ConnectionCache == null)) {
					ConnectionCache = new ForwardingFunctionProvider();
					((ForwardingFunctionProvider) (ConnectionCache)).SetHandle(this);
				}
			}
			
			return ConnectionCache;
		}
		
		/// <summary>
		/// Like GetConnectionCache, but ResetState does not clear this field, so the first map
		/// resolved stays for the life of the object.
		/// </summary>
		public IPathProvider GetDataTypeMap() {
			if ((this.DataTypeMap == null)) {
				this.DataTypeMap = ((IPathProvider) (GetService(typeof(IPathProvider))));
				if ((this.DataTypeMap == null)) {
					this.DataTypeMap = new TableAndViewTypes();
				}
			}
			
			return this.DataTypeMap;
		}
		
		public IOutputSink GetClientIdentity() {
			// Rebuilt only while no real sink is set (null or the shared NullLogger) and
			// ConnectionOptions is available. Otherwise the current value is returned, which can
			// still be null or NullLogger.
			if (((ClientIdentity == null) || (ClientIdentity == NullLogger.Instance())) && (ConnectionOptions != null)) {
				// A missing profile name becomes the literal NO_ID, and the sink also receives the
				// current verbosity level.
				ClientIdentity = new CacheableQuery(ConnectionOptions, GetVerbosity(), ((GetProfileName() == null) ? "NO_ID" : GetProfileName()));
			}
			
			return ClientIdentity;
		}
		
		public ConnectionEvents GetResultSink() {
			ConnectionEvents e = ResultSink;
			return e;
		}
		
		/// <summary>
		/// Built once, from defaults, with the builder's culture, and it sends warnings to the
		/// client identity sink. ResetState clears it.
		/// </summary>
		public ValueConverter2 CreateCommand() {
			if ((Command == null)) {
				Command = ValueConverter2.CreateWithDefaults(this);
				Command.SetCulture(ConnectionStringBuilder.GetCulture());
				Command.SetWarningSink(GetClientIdentity());
			}
			
			return Command;
		}
		
		/// <summary>
		/// Differs from CreateCommand in two ways: it is built from the connection options, and it
		/// uses the client culture instead of the builder culture. It is also cleared by
		/// ResetState.
		/// </summary>
		public ValueConverter2 CreateBulkCommand() {
			if ((CommandCache == null)) {
				CommandCache = ValueConverter2.CreateFromOptions(this);
				CommandCache.SetCulture(ConnectionStringBuilder.GetClientCulture());
				CommandCache.SetWarningSink(GetClientIdentity());
			}
			
			return CommandCache;
		}
		
		public ValueConverter2 CreateDefaultCommand() {
			if ((ReadCommand == null)) {
				// Kept as a separate cached clone, so settings applied to ReadCommand go to this
				// object and not to ValueConverter2.Default.
				ReadCommand = ValueConverter2.Default.Clone();
			}
			
			return ReadCommand;
		}
		
		public INameBuilder GetViewManager() {
			INameBuilder e = EventLog;
			return e;
		}
		
		/// <summary>
		/// Registers the expression with the shared Dispatcher, so every resolver made later by
		/// CreateDispatcher or GetCommand works over it.
		/// </summary>
		public void Execute(IExpression e) {
			Dispatcher.AddUserFunction(e);
		}
		
		public IQueryContext CreateOutputWriter() {
			// The QueryValidatorType option can name a type created through its parameterless
			// constructor. When the option is unset, SqlQueryValidator is used.
			Type e = ((Type) (GetOption(OptionKey.QueryValidatorType)));
			IQueryContext j = ((e == null) ? null : ((IQueryContext) (Activator.CreateInstance(e))));
			if ((j == null)) {
				j = new SqlQueryValidator();
			}
			
			// When settings are case sensitive, the validator is wrapped. SetCurrentState is
			// called last so that the outermost wrapper receives the connection.
			if (GetSettingsCache().CaseSensitive) {
				j = new CacheTableCollector(j);
			}
			
			j.SetCurrentState(this);
			return j;
		}
		
		public IRecordHandler GetFormatter() {
			IRecordHandler e = Dialect;
			return e;
		}
		
		public void SetFormatter(IRecordHandler e) {
			Dialect = e;
		}
		
		public void SetTraceFile(String e) {
			TraceFile = e;
		}
		
		public void SetLogFile(String e) {
			LogFile = e;
		}
		
		public String BuildConnectionString() {
			// The result is built once and cached. ResetState replaces the properties and clears
			// this field, so a later call builds the string from the new properties.
			if (StringUtil2.IsNullOrEmpty(CachedConnectionString)) {
				// Every key and value written to the string is also fed to the checksum, and the
				// checksum text is appended at the end.
				ChecksumBuilder e = new ChecksumBuilder();
				TextBuilder j = new TextBuilder();
				Cursor o = properties.GetKeys();
				try {
					while (o.MoveNext()) {
						String s = ((String) (o.GetCurrent()));
						if (StringUtil2.IsNullOrEmpty(s)) {
							continue;
						}
						
						// Public, OAuth and logging properties, and URL or URI in any letter case,
						// never appear in this string.
						if ((this.IsPublicProperty(s) || this.IsOAuthProperty(s)) || this.IsLoggingProperty(s) || (StringUtil2.EqualsIgnoreCase(s, "URL") || StringUtil2.EqualsIgnoreCase(s, "URI"))) {
							continue;
						}
						
						Object u = properties.Get(s);
						// Only non-empty string values are written, so boxed numbers or flags in
						// the dictionary are skipped.
						if (!(u is String)) {
							continue;
						}
						
						if (StringUtil2.IsNullOrEmpty(((string) (u)))) {
							continue;
						}
						
						// Example: with K1 set to "x" and K2 set to an int, the text becomes
						// "K1=x;". Only K1 and x go into the checksum, and its output is appended
						// with no separator.
						j.Append(s).Append("=").Append(((string) (u))).Append(";");
						e.Add(s);
						e.Add(((string) (u)));
					}
					
					CachedConnectionString = j.Append(e.Compute()).ToString();
				} catch (Exception y) {
					// Any failure while reading properties is rethrown as a configuration error.
					throw ExceptionConverter.ConvertWithContext(y, ErrorCode.Configuration);
				}
			}
			
			return CachedConnectionString;
		}
		
		public IKeyProvider GetContext() {
			IKeyProvider e = Context;
			return e;
		}
		
		/// <summary>
		/// Created on first use over the client identity sink. ResetState clears its handlers but
		/// keeps the instance.
		/// </summary>
		public IHandlerRegistry GetNotifier() {
			if ((Notifier == null)) {
				Notifier = new StateStore(GetClientIdentity());
			}
			
			return Notifier;
		}
		
		/// <summary>
		/// Built once from the date and time format options; unset options fall back to the default
		/// formats or to null. ResetState does not clear it.
		/// </summary>
		public FormatOptions GetServerOptions() {
			if ((ColumnMap == null)) {
				String e = GetStringOptionOr(OptionKey.DateTimeFormat, SqlValue.DefaultFormats.FractionalFormat);
				String j = GetStringOptionOr(OptionKey.DateTimeFormat, BindParameter.DefaultFormats.DateFormat);
				String o = GetStringOptionOr(OptionKey.TimeFormat, null);
				String s = GetStringOptionOr(OptionKey.DateFormat, null);
				ColumnMap = new FormatOptions(e, j, o, s);
			}
			
			return ColumnMap;
		}
		
		public ContextBase GetConnector() {
			if ((this.Connector == null)) {
				this.Connector = new QueryContext(this, null, null);
			}
			
			return this.Connector;
		}
		
		/// <summary>
		/// Reads the raw PathSegments option and builds a new factory on every call. The
		/// PathSegments field is not used here.
		/// </summary>
		public ArrayFactory GetPathSegments() {
			String[] e = ((String[]) (GetOption(OptionKey.PathSegments)));
			ArrayFactory j = ArrayFactory.Create(e);
			return j;
		}
		
		public ISourceProvider GetDefaultSchema2() {
			ISourceProvider e = FormulaFactory.Instance;
			return e;
		}
		
		/// <summary>
		/// Loads settings into OptionFlags before returning it, so callers always see flags read
		/// from the current connection.
		/// </summary>
		internal ChangeNotifier GetSettingsCache() {
			OptionFlags.LoadSettings(this);
			ChangeNotifier e = OptionFlags;
			return e;
		}
		
		public CommandFactory GetTransport() {
			CommandFactory e = Commands;
			return e;
		}
		
		/// <summary>
		/// A custom format is applied only when both ErrorPrefix and ErrorSuffix are set. For
		/// example, prefix "[" and suffix "]" give "[{0}]". With only one of them set, the cloned
		/// default format is kept.
		/// </summary>
		public ParameterBuilder GetErrorTemplate() {
			if ((ErrorTemplate == null)) {
				ErrorTemplate = ParameterBuilder.Default.Clone();
				String e = GetStringOptionOr(OptionKey.ErrorPrefix, null);
				String j = GetStringOptionOr(OptionKey.ErrorSuffix, null);
				if (((e != null) && (j != null))) {
					ErrorTemplate.SetFormat(((e + "{0}") + j));
				}
			}
			
			return ErrorTemplate;
		}
		
		/// <summary>
		/// Falls back to 15 whenever the Timeout setting is missing or cannot be parsed, because
		/// any exception from the parse is swallowed.
		/// </summary>
		public int GetTimeout() {
			int e = 15;
			try {
				e = ValueParser.ParseInt(this.GetSettingValue("Timeout"));
			} catch (Exception j) {
			}
			
			return e;
		}
		
		/// <summary>
		/// Returns an empty string, never null. A file scheme value is turned into a local path
		/// before it is normalized, so ResolveLocation can compare it with the normalized default
		/// location.
		/// </summary>
		public String GetLocation() {
			String e = GetSettingString("Location");
			if (StringUtil2.IsNullOrEmpty(e)) {
				return "";
			}
			
			String j = StringUtil2.GetScheme(e);
			if (StringUtil2.EqualsIgnoreCase("file", j)) {
				e = StringUtil2.FileUrlToPath(e);
			}
			
			e = StringUtil2.NormalizePath(e);
			return ((e == null) ? "" : e);
		}
		
		/// <summary>
		/// An explicit UserDefinedViews setting wins. Otherwise the path is Location combined with
		/// UserDefinedViews.json. With no Location the result is null, and because null is the
		/// cache-miss marker, it is looked up again on the next call.
		/// </summary>
		public String GetUserDefinedViewsPath() {
			if ((this.UserDefinedViewsPath == null)) {
				this.UserDefinedViewsPath = GetSettingString("UserDefinedViews");
				if (StringUtil2.IsNullOrEmpty(this.UserDefinedViewsPath)) {
					String e = GetLocation();
					if (StringUtil2.IsNullOrEmpty(e)) {
						this.UserDefinedViewsPath = null;
					} else {
						this.UserDefinedViewsPath = StringUtil2.CombinePath(e, "UserDefinedViews.json");
					}
				}
			}
			
			return this.UserDefinedViewsPath;
		}
		
		/// <summary>
		/// Returns the QueryPassthrough flag after loading settings, and false when the flag is
		/// unset.
		/// </summary>
		public bool ReadLeadingFlag() {
			OptionFlags.LoadSettings(this);
			return (OptionFlags.QueryPassthrough.HasValue) ? OptionFlags.QueryPassthrough.Value : false;
		}
		
		/// <summary>
		/// Calls ResolveVerbosity without validation, and any other failure yields level 1.
		/// </summary>
		public int GetVerbosity() {
			try {
				return ResolveVerbosity(false);
			} catch (Exception e) {
				return 1;
			}
		}
		
		/// <summary>
		/// The level is stored once in OptionFlags.ColumnSizeLimit. The EVDEFEN_LOG_VERBOSITY
		/// environment variable takes priority over the Verbosity setting.
		/// </summary>
		int ResolveVerbosity(bool e) {
			if (!OptionFlags.ColumnSizeLimit.HasValue) {
				String j = QueryRewriting.ColumnMapRewriter.GetEnvironmentValue("EVDEFEN_LOG_VERBOSITY", null, null);
				if (StringUtil2.IsNullOrEmpty(j)) {
					j = GetSettingString("Verbosity");
				}
				
				// Only strict callers reject a non-numeric value. Lenient callers fall through to
				// the parse with a default of 1.
				if ((e && !StringUtil2.IsNullOrEmpty(j) && !StringUtil2.IsNumeric(j))) {
					throw SqlExceptionFactory.CreateExceptionWithSeverity(ErrorCode.Configuration, 327683, "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", new object[] {j});
				}
				
				// Clamped to 1 through 5: "9" gives min(max(9, 1), 5) = 5, and "0" gives 1.
				OptionFlags.ColumnSizeLimit = new Nullable<int>(Math.Min(Math.Max(StringUtil2.ParseIntOrDefault(j, 1), 1), 5));
			}
			
			return OptionFlags.ColumnSizeLimit.Value;
		}
		
		/// <summary>
		/// Returns the Offline flag after loading settings, and false when the flag is unset.
		/// </summary>
		public bool ReadTrailingFlag() {
			OptionFlags.LoadSettings(this);
			return (OptionFlags.Offline.HasValue) ? OptionFlags.Offline.Value : false;
		}
		
		public ConnectionSettings5 CreateMetadataReader() {
			ConnectionSettings5 e = new ConnectionSettings5(this);
			return e;
		}
		
		/// <summary>
		/// Maps eight exact types to fields of Services. The comparison is type equality, so asking
		/// for a derived or related type returns null, as does any call before Services exists.
		/// </summary>
		public Object GetService(Type e) {
			if ((Services == null)) {
				return null;
			}
			
			if ((e == typeof(IRecordResolver))) {
				return Services.logger;
			} else if ((e == typeof(ISessionHandler))) {
				return Services.client;
			} else if ((e == typeof(IQueryBuilder))) {
				return Services.session;
			} else if ((e == typeof(IColumnProvider))) {
				return Services.credentials;
			} else if ((e == typeof(IPathProvider))) {
				return Services.tokenProvider;
			} else if ((e == typeof(ITransportProvider))) {
				return Services.transport;
			} else if ((e == typeof(ISessionFactory))) {
				return Services.sink;
			} else if ((e == typeof(MetadataReaderBase))) {
				return Services.cache;
			}
			
			return null;
		}
		
		/// <summary>
		/// Starts a batch on every runner that FindErrorSink collects, and does nothing when there
		/// are none.
		/// </summary>
		public void CloseMetadata() {
			IBatchRunner e = FindErrorSink();
			if ((e != null)) {
				e.StartBatch();
			}
		}
		
		/// <summary>
		/// Empty catalog or schema arguments are replaced by the connection defaults. The qualified
		/// name is rendered once and sent to all collected runners.
		/// </summary>
		public void LogMessage(String e, String j, String o) {
			String s = (StringUtil2.IsNullOrEmpty(e) ? GetDefaultCatalog() : e);
			String u = (StringUtil2.IsNullOrEmpty(j) ? GetDefaultSchema() : j);
			IBatchRunner y = FindErrorSink();
			if ((y != null)) {
				y.RunBatchTarget(SelectQuery.StartQualified(s, u, o).Render());
			}
		}
		
		/// <summary>
		/// Walks the session chain through Clone until it returns null. A ProfileFactory adds its
		/// own batch runner and is checked first; any other node that is a runner is added itself.
		/// </summary>
		public IBatchRunner FindErrorSink() {
			IQuerySource e = GetSession();
			ResultList<IBatchRunner> j = new ResultList<IBatchRunner>();
			while ((e != null)) {
				if ((e is ProfileFactory)) {
					j.Add(((ProfileFactory) (e)).GetBatchRunner());
				} else if ((e is IBatchRunner)) {
					j.Add(((IBatchRunner) (e)));
				}
				
				e = e.Clone();
			}
			
			// Returns null instead of an empty composite, so callers such as CloseMetadata can
			// skip work with a single null check.
			if ((j.Size() == 0)) {
				return null;
			}
			
			return new CompositeListener(j);
		}
		
		public IRecordResolver GetPrimaryService() {
			return (Services == null) ? null : Services.logger;
		}
		
		public IColumnProvider GetSecondaryService() {
			return (Services == null) ? null : Services.credentials;
		}
		
		public ISplitter GetSchemaProvider() {
			return (Services == null) ? null : Services.serializer;
		}
		
		/// <summary>
		/// Returns Location unless SchemaSubfolders is on and the default schema is non-null and
		/// differs from both a fixed name and CustomizedDefaultSchemaName. For example, Location
		/// "/data" and schema "S1" give "/data" joined with "S1".
		/// </summary>
		public String GetSchemaName() {
			if (!GetBoolOption(OptionKey.SchemaSubfolders)) {
				return GetLocation();
			}
			
			String e = GetDefaultSchema();
			if (((e == null) || StringUtil2.EqualsIgnoreCase(e, "SAPERP")) || StringUtil2.EqualsIgnoreCase(e, GetSettingString("CustomizedDefaultSchemaName"))) {
				return GetLocation();
			}
			
			return StringUtil2.JoinPath(GetLocation(), e, false);
		}
		
		/// <summary>
		/// Returns an empty string when UseProfileSchema is off. Otherwise the schema setting wins.
		/// Failing that, a profile ending in .apip gives its file name without that suffix, so
		/// "/p/sales.apip" becomes "sales". If that step throws, the whole profile value is used.
		/// </summary>
		internal String GetProfileSchema() {
			if (!GetBoolOption(OptionKey.UseProfileSchema)) {
				return "";
			}
			
			String e = GetSettingString("schema");
			if (((e == null) || (e.Length <= 0))) {
				String j = GetSettingString("profile");
				if (StringUtil2.EndsWith(j, ".apip", true)) {
					try {
						e = StringUtil2.Replace(StringUtil2.GetFileName(j), ".apip", "");
					} catch (Exception o) {
						e = j;
					}
				} else {
					e = j;
				}
			}
			
			return e;
		}
		
		/// <summary>
		/// Returns OptionFlags.LogFile after loading settings, or an empty string when it is null.
		/// </summary>
		internal String GetDatabaseName() {
			OptionFlags.LoadSettings(this);
			return (OptionFlags.LogFile != null) ? OptionFlags.LogFile : "";
		}
		
		/// <summary>
		/// Returns OptionFlags.LogModules after loading settings, or an empty string when it is
		/// null or empty.
		/// </summary>
		public String GetCatalogName() {
			OptionFlags.LoadSettings(this);
			return (!StringUtil2.IsNullOrEmpty(OptionFlags.LogModules)) ? OptionFlags.LogModules : "";
		}
		
		public bool IsUpperCaseIdentifiers() {
			bool e = GetSettingBool("UpperCaseIdentifiers", false);
			return e;
		}
		
		/// <summary>
		/// Sections are applied in a fixed order: other, then applicationsettings, then
		/// profilesettings. Entries from profilesettings are set last.
		/// </summary>
		internal void LoadSettingSections() {
			if (properties.ContainsKey("other")) {
				ApplySettingSection(((string) (properties.Get("other"))));
			}
			
			if (properties.ContainsKey("applicationsettings")) {
				ApplySettingSection(((string) (properties.Get("applicationsettings"))));
			}
			
			if (properties.ContainsKey("profilesettings")) {
				ApplySettingSection(((string) (properties.Get("profilesettings"))));
			}
		}
		
		/// <summary>
		/// Each parsed entry is written with SetConnectionProperty, and a null value becomes empty.
		/// The finally block disposes the enumerator even when setting a property throws.
		/// </summary>
		internal void ApplySettingSection(String e) {
			RowEnumerator<TokenHolder> o = QueryRewriting.ColumnMapRewriter.ParseSettings(e).GetEnumerator();
			try {
				while (o.MoveNext()) {
					TokenHolder j = o.Current;
					SetConnectionProperty(j.Description, j.GetValueOrEmpty());
				}
			} finally {
				if ((o != null)) {
					((IDisposable) (o)).Dispose();
				}
			}
		}
		
		internal String GetCustomSchemaName() {
			String e = ApplicationName;
			return e;
		}
		
		/// <summary>
		/// Logs at level 1 only when the variable has a non-empty value.
		/// </summary>
		public void LogEnvironmentVariable(String e) {
			String j = QueryRewriting.ColumnMapRewriter.GetEnvironmentValue(e, null, null);
			if (!StringUtil2.IsNullOrEmpty(j)) {
				LogMessage(1, LogCategory.InfoConnect, LogMessages.Format("Environment Variable: {0}={1}", new object[] {e, j}), new object[0]);
			}
		}
		
		/// <summary>
		/// Builds from this connection with one fixed flag set, and unlike
		/// GetMaskedConnectionString it ignores the masking settings.
		/// </summary>
		public String GetRedactedConnectionString() {
			ConnectionStringBuilder2 e = new ConnectionStringBuilder2(this);
			int j = 8193;
			e.SetFlags(j);
			String o = e.Build();
			return o;
		}
		
		public String GetLogConnectionString() {
			String e = GetMaskedConnectionString(null);
			return e;
		}
		
		public String GetMaskedConnectionString(String e) {
			// HideConnectionStringInLog replaces the whole string with fixed text, and it is
			// checked before any other flag.
			bool j = GetSettingBool("HideConnectionStringInLog", false);
			if ((j)) {
				return "***connection string masked***";
			}
			
			bool o = GetSettingBool("MaskSensitiveConnectionProperties", true);
			int s = 8449;
			// With masking on, which is the default, four more bits are ORed in, so 8449 becomes
			// 13617.
			if ((o)) {
				s = (s | 32);
				s = (s | 16);
				s = (s | 1024);
				s = (s | 4096);
			}
			
			ConnectionStringBuilder2 u;
			// A null argument builds from this connection's properties; otherwise the given string
			// is masked.
			if ((e == null)) {
				u = new ConnectionStringBuilder2(this);
			} else {
				u = new ConnectionStringBuilder2(this, e);
			}
			
			u.SetFlags(s);
			return u.Build();
		}
		
		public String GetOAuthConnectionString() {
			ConnectionStringBuilder2 e = new ConnectionStringBuilder2(this);
			int j = 2817;
			e.SetFlags(j);
			// When initiateoauth is OFF, the driver's hidden setting keys are written to the
			// string even when a skip flag would otherwise drop them.
			if (StringUtil2.EqualsIgnoreCase("OFF", GetSettingString("initiateoauth"))) {
				String[] o = DriverMetadata.GetHiddenSettingKeys();
				foreach (String s in o) {
					e.AddExcludedKey(s);
				}
			}
			
			// The builder combines the fixed flags with any excluded keys added above.
			String u = e.Build();
			return u;
		}
		
		public String GetTransportHandle() {
			String e = Commands.GetHandle();
			return e;
		}
		
		/// <summary>
		/// Returns tables followed by views from the same catalog, schema and pattern. Tracing
		/// defaults to on, retry comes from s, and any failure is rethrown as a metadata error.
		/// </summary>
		public TableList CreateCommandBatch(String e, String j, String o, bool s) {
			CommandOptions u = new CommandOptions();
			u.Trace = this.GetBoolOptionOr(OptionKey.MetadataTrace, true);
			u.Retry = s;
			u.Strict = false;
			u.Compress = true;
			try {
				TableList y = new TableList();
				y.AddItems(this.GetDefaultTables(e, j, o, u));
				y.AddItems(this.GetViews(e, j, o, u));
				return y;
			} catch (Exception z) {
				throw ExceptionConverter.ConvertWithContext(z, ErrorCode.Metadata);
			}
		}
		
		/// <summary>
		/// Once Services has a session handler, the handler decides every option. Before that, or
		/// without one, values come from the registry's global configuration.
		/// </summary>
		public Object GetOption(OptionKey e) {
			if ((Services != null)) {
				ISessionHandler j = Services.client;
				if ((j != null)) {
					return j.Handle(e);
				}
			}
			
			return SapCommandRegistry.ConfigurationOptions.GetValue(e);
		}
		
		public String GetStringOption(OptionKey e) {
			return GetStringOptionOr(e, "");
		}
		
		/// <summary>
		/// A string is returned as it is, and a string array is joined with commas. Any other type,
		/// and null, yields the fallback j.
		/// </summary>
		public String GetStringOptionOr(OptionKey e, String j) {
			object o = this.GetOption(e);
			if ((o is string)) {
				return ((string) (o));
			} else if ((o is String[])) {
				return StringUtil2.Join(",", ((string[]) (o)), true);
			}
			
			return j;
		}
		
		public String[] GetStringArrayOption(OptionKey e) {
			return GetStringArrayOptionOr(e, (new String[] {}));
		}
		
		public String[] GetStringArrayOptionOr(OptionKey e, String[] j) {
			object o = this.GetOption(e);
			if ((o is String[])) {
				return ((String[]) (o));
			}
			
			return j;
		}
		
		public bool GetBoolOption(OptionKey e) {
			return this.GetBoolOptionOr(e, false);
		}
		
		/// <summary>
		/// Only a boxed bool counts, so a string such as "true" still returns the fallback.
		/// </summary>
		public bool GetBoolOptionOr(OptionKey e, bool j) {
			object o = this.GetOption(e);
			if ((o is bool)) {
				return ((bool) (o));
			}
			
			return j;
		}
		
		/// <summary>
		/// Only a boxed int counts; any other type, including long, returns the fallback.
		/// </summary>
		public int GetIntOptionOr(OptionKey e, int j) {
			object o = this.GetOption(e);
			if ((o is int)) {
				return ((int) (o));
			}
			
			return j;
		}
		
		public Object GetRawOption(OptionKey e) {
			return this.GetOption(e);
		}
		
		/// <summary>
		/// Unlike the typed getters, any non-null value of any type is returned, and only null
		/// falls back.
		/// </summary>
		public Object GetObjectOptionOr(OptionKey e, Object j) {
			Object o = this.GetOption(e);
			if (null == o) {
				return j;
			}
			
			return o;
		}
		
		/// <summary>
		/// Returns null when no view manager is set.
		/// </summary>
		public PropertyDictionary<String, String> GetProperties() {
			return (EventLog != null) ? EventLog.GetAttributes() : null;
		}
		
		/// <summary>
		/// Double-checked build: the outer test skips the lock once the set exists. The inner test
		/// stops two threads from both building it.
		/// </summary>
		public bool IsBulkOperationEnabled(String e) {
			if ((BulkOperationNames == null)) {
				lock(SyncRoot) {
					if ((BulkOperationNames == null)) {
						PropertyDictionary<string, bool> j = new PropertyDictionary<string, bool>();
						String[] o = StringUtil2.Split(DriverMetadata.GetKeywordList(), true, ",", true);
						if ((o != null)) {
							foreach (String s in o) {
								j.Set(s, true);
							}
						}
						
						BulkOperationNames = j;
					}
				}
			}
			
			// Looks up the exact name passed, such as "bulkinsert".
			return BulkOperationNames.ContainsKey(e);
		}
		
		public bool IsConfiguredName(String e) {
			return StringUtil2.Contains(DriverMetadata.GetOperators(), e);
		}
		
		public Connection GetSelf() {
			return this;
		}
		
		/// <summary>
		/// First reports a trace event for the node type. When BatchImplementation is General, a
		/// BatchingCommand is always used. Otherwise a bulk writer is chosen only when the bulk
		/// name for this node type is listed. For example, an UpdateStatement with ["BULK_UPDATE"]
		/// gets a BulkBatchCommand, and any other node gets a RowBatchCommand.
		/// </summary>
		public IBatchWriter CreateOperation(QueryNode e) {
			if ((e is UpdateQuery)) {
				ReportEvent(TraceFlags.Insert, "INSERT");
			} else if ((e is UpdateStatement)) {
				ReportEvent(TraceFlags.Update, "UPDATE");
			} else if ((e is SimpleSelect)) {
				ReportEvent(TraceFlags.Delete, "DELETE");
			} else if ((e is UpsertStatement)) {
				ReportEvent(TraceFlags.Upsert, "UPSERT");
			}
			
			IBatchWriter j;
			if (StringUtil2.EqualsIgnoreCase("General", this.GetStringOption(OptionKey.BatchImplementation))) {
				j = new BatchingCommand(this);
			} else {
				String[] o = this.GetBulkOperationNames(e);
				bool s = false;
				if (((o != null) && (o.Length > 0))) {
					if ((e is UpdateQuery)) {
						if (StringUtil2.Contains(o, "BULK_INSERT")) {
							s = true;
						}
					} else if ((e is UpdateStatement)) {
						if (StringUtil2.Contains(o, "BULK_UPDATE")) {
							s = true;
						}
					} else if ((e is SimpleSelect)) {
						if (StringUtil2.Contains(o, "BULK_DELETE")) {
							s = true;
						}
					} else if ((e is UpsertStatement)) {
						if (StringUtil2.Contains(o, "BULK_UPSERT")) {
							s = true;
						}
					}
				}
				
				if ((s)) {
					j = new BulkBatchCommand(this);
				} else {
					j = new RowBatchCommand(this);
				}
			}
			
			// Only writers that accept ranges get null-handling flags, for ranges 1 and 2.
			if ((j is IRangeWriter)) {
				((IRangeWriter) (j)).WriteRange(1, QueryValidator2.GetNullHandlingFlags(this, 1));
				((IRangeWriter) (j)).WriteRange(2, QueryValidator2.GetNullHandlingFlags(this, 2));
			}
			
			return j;
		}
		
		/// <summary>
		/// With a schema provider, the names come from the provider for the target table. A null
		/// node or target then gives null. Without a provider, the list comes from the driver
		/// keywords, in the order insert, update, delete, upsert.
		/// </summary>
		public String[] GetBulkOperationNames(QueryNode e) {
			String[] j = null;
			ISplitter o = this.GetSchemaProvider();
			if ((o != null)) {
				if ((!((e == null) || (e.GetTarget() == null)))) {
					SelectQuery s = e.GetTarget();
					String u = s.GetCatalog();
					// An empty catalog on the target is replaced by the setting whose name the
					// CatalogSettingName option holds, when that option is set.
					if ((StringUtil2.IsNullOrEmpty(u))) {
						String y = GetStringOptionOr(OptionKey.CatalogSettingName, null);
						if ((!StringUtil2.IsNullOrEmpty(y))) {
							u = GetSettingString(y);
						}
					}
					
					String z = s.GetSchema();
					// Same fallback for the schema, through the SchemaSettingName option.
					if ((StringUtil2.IsNullOrEmpty(z))) {
						String ae = GetStringOptionOr(OptionKey.SchemaSettingName, null);
						if ((!StringUtil2.IsNullOrEmpty(ae))) {
							z = GetSettingString(ae);
						}
					}
					
					// A filter splitter also receives the connection and the node; a plain
					// splitter sees only catalog, schema and table name.
					if ((o is IFilterSplitter)) {
						j = ((IFilterSplitter) (o)).FilterSplit(this, e, u, z, s.GetName());
					} else {
						j = o.SplitText(u, z, s.GetName());
					}
				}
			} else {
				ResultList<string> af = new ResultList<string>();
				if ((this.IsBulkOperationEnabled("bulkinsert"))) {
					af.Add("BULK_INSERT");
				}
				
				if ((this.IsBulkOperationEnabled("bulkupdate"))) {
					af.Add("BULK_UPDATE");
				}
				
				if ((this.IsBulkOperationEnabled("bulkdelete"))) {
					af.Add("BULK_DELETE");
				}
				
				if ((this.IsBulkOperationEnabled("bulkupsert"))) {
					af.Add("BULK_UPSERT");
				}
				
				j = af.ToArray();
			}
			
			return j;
		}
		
		public uint GetFlags() {
			uint e = Flags;
			return e;
		}
		
		public bool HasFlag(uint e) {
			bool j = QueryRewriting.ColumnMapRewriter.HasFlag(this, e);
			return j;
		}
		
		public void RegisterOption(String e, String j) {
			QueryRewriting.ColumnMapRewriter.RegisterOption(this, e, j);
		}
		
		public void ReportEvent(uint e, String j) {
			QueryRewriting.ColumnMapRewriter.ReportEvent(this, e, j);
		}
		
		/// <summary>
		/// Parsed once from the PseudoColumns setting and kept until ResetState clears it.
		/// </summary>
		public PseudoColumnMap GetPseudoColumns() {
			if ((PseudoColumnSet == null)) {
				String e = GetSettingString("PseudoColumns");
				PseudoColumnSet = PseudoColumnMap.Create(e);
			}
			
			return PseudoColumnSet;
		}
		
		public void SetListener(IOptionSetter e) {
			Listener = e;
		}
		
		/// <summary>
		/// Forwarded to the listener; calls made before SetListener are dropped.
		/// </summary>
		public void SetOption(String e, int j, String o, bool s) {
			if ((Listener != null)) {
				Listener.SetOption(e, j, o, s);
			}
		}
		
		public ValueMode GetPrimaryCache() {
			ValueMode e = DefaultIsolation;
			return e;
		}
		
		public ValueMode GetSecondaryCache() {
			ValueMode e = CurrentIsolation;
			return e;
		}
		
		/// <summary>
		/// The catalog defaults to "EvdeFen" and the schema to "UserViews". A null catalog matches
		/// any catalog, so (null, "UserViews") is true, while catalog "Other" is false.
		/// </summary>
		internal bool IsUserViewTable(String e, String j) {
			if ((StringUtil2.IsNullOrEmpty(CatalogNameCache))) {
				CatalogNameCache = GetSettingString("CustomizedDefaultCatalogName");
				if (StringUtil2.IsNullOrEmpty(CatalogNameCache)) {
					CatalogNameCache = "EvdeFen";
				}
			}
			
			if ((StringUtil2.IsNullOrEmpty(DefaultCatalog))) {
				DefaultCatalog = GetSettingString("UserViewsSchemaName");
				if (StringUtil2.IsNullOrEmpty(DefaultCatalog)) {
					DefaultCatalog = "UserViews";
				}
			}
			
			return ((e == null) || StringUtil2.EqualsIgnoreCase(e, CatalogNameCache)) && StringUtil2.EqualsIgnoreCase(j, DefaultCatalog);
		}
		
		/// <summary>
		/// With QueryPassthrough on, the configured passthrough list replaces this built-in list,
		/// and the built-in list serves as its default.
		/// </summary>
		internal String GetReservedWords() {
			String e = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			if ((this.ReadLeadingFlag())) {
				e = SapCommandRegistry.ConfigurationOptions.GetString(OptionKey.PassthroughReservedWords, e);
			}
			
			return e;
		}
		
		/// <summary>
		/// Loaded only when ShowAPICallColumn is on, and cached only when the script returns at
		/// least one row; otherwise the lookup runs again on the next call. A list built earlier is
		/// still returned after the setting turns off.
		/// </summary>
		public ColumnList2 GetApiCallColumns() {
			if (GetSettingBool("ShowAPICallColumn", false)) {
				if ((ExtensionColumns == null)) {
					ScriptRepository e = GetRsbStore();
					ObjectInfo j = e.ResolveFile("sys_extensionColumns.rsd");
					if ((j != null)) {
						ResultList<ResultRow> o = e.FetchResults(j);
						if (o.Size() > 0) {
							ExtensionColumns = TypeMapper.ToColumns(o, this);
						}
					}
				}
			}
			
			return ExtensionColumns;
		}
		
		/// <summary>
		/// Always bypasses the metadata cache, and maps s and u to schema and lock use. Failures
		/// are rethrown as metadata errors.
		/// </summary>
		public ColumnList2 CreateRecordSet(String e, String j, String o, bool s, bool u) {
			SchemaOptions y = new SchemaOptions();
			y.UseCache = false;
			y.UseSchema = s;
			y.UseLocks = u;
			try {
				return new ColumnList2(this.GetColumnInfo(e, j, o, y));
			} catch (Exception z) {
				throw ExceptionConverter.ConvertWithContext(z, ErrorCode.Metadata);
			}
		}
		
		/// <summary>
		/// Selection is off, insert follows s, and update comes from global configuration with a
		/// default of true.
		/// </summary>
		public ProcedureList CreateRecordReader(String e, String j, String o, bool s) {
			SqlFeatureFlags u = new SqlFeatureFlags();
			u.AllowSelect = false;
			u.AllowInsert = s;
			u.AllowUpdate = SapCommandRegistry.ConfigurationOptions.GetBool(OptionKey.AllowProcedureUpdate, true);
			try {
				return new ProcedureList(this.GetProcedures(e, j, o, u));
			} catch (Exception y) {
				throw ExceptionConverter.ConvertWithContext(y, ErrorCode.Metadata);
			}
		}
		
		/// <summary>
		/// An empty setting becomes null, so callers test only for null.
		/// </summary>
		public String GetCacheCatalog() {
			String e = GetSettingString("cachecatalog");
			String j = (StringUtil2.IsNullOrEmpty(e) ? null : e);
			return j;
		}
		
		public String GetCacheSchema() {
			String e = GetSettingString("cacheschema");
			String j = (StringUtil2.IsNullOrEmpty(e) ? null : e);
			return j;
		}
		
		/// <summary>
		/// Telemetry is reported first, while the connection still holds its settings. Then owned
		/// helpers are reset, unloaded or released, and the fields are cleared last, so the lazy
		/// getters rebuild from the new empty properties. ErrorTemplate, ColumnMap, DataTypeMap and
		/// ExtensionColumns are not cleared here.
		/// </summary>
		internal void ResetState() {
			if (!(CreateMetadataReader().IsTelemetryDisabled())) {
				LicenseInfo e = DriverMetadata.GetLicenseInfo();
				if ((e != null)) {
					e.Report(this, 3);
				}
			}
			
			ResultState j = GetViewCache();
			j.Reset();
			Commands.Reset();
			if ((Notifier != null)) {
				Notifier.ClearHandlers();
			}
			
			if ((CacheDriver != null)) {
				CacheDriver.Unload();
			}
			
			if ((EventLog != null)) {
				EventLog.NormalizeName();
			}
			
			if ((this.Lifecycles != null)) {
				this.Lifecycles.Clear();
			}
			
			// The resource owner is released only when it supports IDisposableNode, and the field
			// is cleared below either way.
			if ((ResourceOwner is IDisposableNode)) {
				((IDisposableNode) (ResourceOwner)).ReleaseNode();
			}
			
			ThrottledIterator.RemoveConnectionEntries(this);
			// A new empty dictionary, together with the null cache below, makes
			// BuildConnectionString rebuild from the new properties.
			properties = new PropertyDictionary<string, object>();
			CachedConnectionString = null;
			PseudoColumnSet = null;
			Initialized2 = false;
			Handle = null;
			this.Lifecycles = null;
			Command = null;
			CommandCache = null;
			ReadCommand = null;
			CacheDriver = null;
			// All 32 bits set, the largest uint value.
			Flags = 4294967295u;
			LocationRedirected = false;
			ConnectionCache = null;
			BackupSchema = null;
			BackupCatalog = null;
			this.UserDefinedViewsPath = null;
			PathSegments = null;
			Cursor = null;
			CatalogNameCache = null;
			DefaultCatalog = null;
			ResourceOwner = null;
		}
		
		public virtual INodeFactory CreateStatus() {
			INodeFactory e = new DefaultConnectionResult();
			return e;
		}
		
		/// <summary>
		/// An http location is left unchanged and is not written back. A location equal to the
		/// normalized DefaultLocation counts as redirected, and its directory is created when
		/// missing. If creation fails, Location becomes empty.
		/// </summary>
		internal void ResolveLocation() {
			String e = GetLocation();
			String j = StringUtil2.GetScheme(e);
			if ((StringUtil2.EqualsIgnoreCase("http", j))) {
				return;
			}
			
			bool o = false;
			String s = DriverMetadata.GetAttributeValue("DefaultLocation");
			s = StringUtil2.NormalizePath(s);
			if ((!(StringUtil2.IsNullOrEmpty(e)) && (e.Equals(s)))) {
				LocationRedirected = true;
				o = true;
			}
			
			if (((o) && !(StringUtil2.Exists(e)))) {
				try {
					StringUtil2.CreateDirectory(s);
				} catch (Exception u) {
					e = "";
				}
			}
			
			// Writes the normalized location back, so GetSchemaName and later readers see the
			// resolved value.
			SetConnectionProperty("Location", e);
			String y = GetSchemaName();
			// The profile schema directory is used instead of Location only when UseProfileSchema
			// is on and the schema path differs from Location.
			bool z = ((GetBoolOption(OptionKey.UseProfileSchema)) && !(StringUtil2.PathEquals(y, e)));
			if ((!(StringUtil2.IsNullOrEmpty(e)))) {
				String ae = StringUtil2.ToDirectoryPath(z ? y : e);
				if ((!(StringUtil2.Exists(ae)))) {
					// Creates the directory only for a redirected location, and failures are
					// ignored.
					if ((o)) {
						try {
							StringUtil2.CreateDirectory(ae);
						} catch (Exception af) {
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Passthrough and a user-defined views file cannot be used together. This check needs
		/// Location to be resolved first, because the views path is derived from it.
		/// </summary>
		internal void ValidatePassthrough() {
			String e = GetUserDefinedViewsPath();
			if (((e != null) && (StringUtil2.Exists(e)) && ReadLeadingFlag())) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Configuration, "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[] {e});
			}
		}
		
		/// <summary>
		/// When e is true, only plugins, logging and profile settings are set up, and Initialized2
		/// stays false. The full path runs in a fixed order: location before the passthrough check,
		/// and initialization of the command factory and the dispatcher before the provider
		/// instance is created. Initialized2 is set only after every step succeeds.
		/// </summary>
		void InitializeConnection(bool e) {
			// Runs before Services is created, so entries from setting sections are already
			// present when plugins and the authenticator read them.
			LoadSettingSections();
			Services = new ComponentSet();
			CreateAuthenticator();
			if ((e)) {
				InitializePlugins();
				InitializeLogging();
				InitializeProfileSettings();
			} else {
				ValidateErrors();
				InitializePlugins();
				if ((GetSettingBool("EnableFIPSMode", false))) {
					DriverMetadata.EnableFipsCompliance();
				}
				
				ConnectionStringBuilder.SetClientCulture(GetClientCulture());
				ConnectionStringBuilder.SetCulture(GetCulture());
				ResolveLocation();
				ValidatePassthrough();
				LoadRuntimeSettings();
				ApplyRsdDefaults();
				LoadCertificates();
				this.Lifecycles = new ConnectionMetadata(this);
				Commands.Initialize();
				Dispatcher.Initialize();
				SessionHandle = CreateProviderInstance();
				ApplyProviderPermissions();
				InitializeValueModes();
				InitializeLogging();
				ConfigureFileUtilities();
				InitializeTokenStores();
				EnsureConnection();
				ApplySettingsToConnection();
				InitializeEnvironment();
				// With TransportConnectOnOpen off, the transport is not opened here and the
				// default catalog and schema are not loaded.
				if ((GetSettingBool("TransportConnectOnOpen", true))) {
					OpenConnection();
					LoadDefaultCatalogAndSchema();
				}
				
				ApplyCustomFunctionSetting();
				InitializeProfileSettings();
				Initialized2 = true;
			}
		}
	}
}
