/*
 * Gives a connection its lazily created helpers, typed option lookups and lifecycle steps. Most
 * getters follow one pattern: a private field is checked for null, built once from connection
 * options or collaborators, and returned from that cache until ResetState nulls it. Option values
 * flow through GetSettingValue, which prefers the PrimaryHandler of overrideSettings and otherwise
 * asks OperationRegistry.FormatOptions. The typed GetXxxSetting helpers fall back to a default
 * when the type does not match. Raw properties enter through SetConnectionProperty, which
 * LoadSection also uses, and OpenInternal runs the startup steps in a fixed order, while the
 * permission mask in lastSequence gates batch operations through HasFlag.
 */
namespace DataProvider {
using System;

internal partial class ConnectionContext: IDatabaseEx , IDatabase, IOptionWriter {
    /// <summary>
    /// Builds a StateTable over this connection on the first call and returns that instance
    /// afterwards. ResetState nulls the field, so the next call builds a fresh one. Because the
    /// method is virtual, a subclass can supply a different provider.
    /// </summary>
    public virtual TypeDescriptorFactory GetMetadataProvider() {
        TypeDescriptorFactory result;
        bool exists = !(metadataProvider==null);
        if(!exists) {
        metadataProvider = new StateTable(this);
        }
        result = metadataProvider;
        return result;
    }

	/// <summary>
	/// Resolution order, cached in paramBuilder after the first call: first the Writer slot of
	/// overrideSettings, reached through GetValueAs, then a new SchemaMetadataProvider when that
	/// slot is null. ResetState does not clear paramBuilder, so the choice survives a reset.
	/// </summary>
	public IStringSource GetServiceLocator() {
		IStringSource result;
        bool exists = !(paramBuilder==null);
        if(!exists) {
        paramBuilder = (IStringSource) this.GetValueAs(typeof(IStringSource));
        exists = !(paramBuilder==null);
        if(!exists) {
        paramBuilder = new SchemaMetadataProvider();
        }
        }
        result = paramBuilder;
        return result;
    }
	
	public Logger GetEventLog() {
		Logger result;
        // The cached logger is kept when it exists and is not the same reference as
        // DataProvider.Wm.U(), or when environment is null. Only otherwise is a TraceEventListener
        // built from environment, the current verbosity and the user connection id, with "NO_ID"
        // used when that id is null. With a null environment and no logger yet, null is returned.
        bool keep = identity!=null && (object) identity!=(object) DataProvider.Wm.U() || environment==null;
        if(!keep) {
        identity = new TraceEventListener(environment, GetVerbosity(), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
        }
        result = identity;
        return result;
    }
	
	/// <summary>
	/// Built from this connection's settings on the first call. Culture and error log are copied in
	/// from Policy and GetEventLog at that moment only. A Policy culture set later, as OpenInternal
	/// does, does not reach an instance built earlier until ResetState clears the field.
	/// </summary>
	public ValueConverter3 GetStatistics() {
		ValueConverter3 result;
        bool exists = !(this.metadataStore==null);
        if(!exists) {
        this.metadataStore = ValueConverter3.BuildFromSettings((IDatabaseEx) this);
        this.metadataStore.SetCulture(Policy.GetCulture());
        this.metadataStore.SetErrorLog(GetEventLog());
        }
        result = this.metadataStore;
        return result;
    }
	
	/// <summary>
	/// Same lazy pattern as GetStatistics, but the instance is built through BuildWriterSettings
	/// and receives the format culture instead of the plain culture.
	/// </summary>
	public ValueConverter3 GetDiagnostics() {
		ValueConverter3 result;
        bool exists = !(commandFactory==null);
        if(!exists) {
        commandFactory = ValueConverter3.BuildWriterSettings(this);
        commandFactory.SetCulture(Policy.GetFormatCulture());
        commandFactory.SetErrorLog(GetEventLog());
        }
        result = commandFactory;
        return result;
    }
	
	/// <summary>
	/// Caches the result of ValueConverter3.Default.Clone(). Unlike the two getters above, it sets
	/// no culture or error log on that result.
	/// </summary>
	public ValueConverter3 GetCounters() {
		ValueConverter3 result;
        bool exists = !(this.defaultCommandFactory==null);
        if(!exists) {
        this.defaultCommandFactory = ValueConverter3.Default.Clone();
        }
        result = this.defaultCommandFactory;
        return result;
    }
	
	public IConnectionInfo GetAuthProvider() {
		IConnectionInfo result = authProvider;
		return result;
	}
	
	/// <summary>
	/// Forwards the node to batchQueue with no check at this level.
	/// </summary>
	public void SetCommandOptions(IDataNode node) {
        batchQueue.AddLocalFunction(node);
    }
	/// <summary>
	/// Not cached: every call makes a new factory. If the CursorFactoryType setting holds a Type,
	/// Activator.CreateInstance needs a public parameterless constructor, and the result must cast
	/// to ICursorFactory or an exception propagates. A null setting falls back to QueryTranslator.
	/// </summary>
	public ICursorFactory GetResultSetFactory() {
		System.Type factoryType = (System.Type) GetSettingValue(ConnectionOption.CursorFactoryType);
        ICursorFactory factory = factoryType==null ? null : (ICursorFactory) System.Activator.CreateInstance(factoryType);
        bool created = !(factory==null);
        if(!created) {
        factory = new QueryTranslator();
        }
        ICursorFactory result;
        // Each new factory is bound to this connection before it is returned.
        factory.SetSchemaProvider(this);
        result = factory;
        return result;
    }

	public IErrorReporter GetListener() {
		IErrorReporter result = filters;
		return result;
	}
	public void SetListener(IErrorReporter listener) {
		filters = listener;
	}
    public void SetInitialCatalog(string catalog) {
        initialCatalog = catalog;
    }
    public void SetInitialSchema(string schema) {
        initialSchema = schema;
    }
	
	/// <summary>
	/// Produces key=value; pairs followed by the hash string of those same keys and values, so
	/// connections with equal included properties give equal strings. Building happens only when
	/// StringUtil.vO(connectionString) is true; otherwise the stored string is returned unchanged,
	/// even if properties have changed since.
	/// </summary>
	public string BuildConnectionString() {
		StreamingHash128 hash;
        SqlBuilder builder;
        ConnectionStringEnumerator keys;
        string key;
        object value;
        string result;
        string text;
        bool check = !StringUtil.vO(connectionString);
        if(!check) {
        hash = new StreamingHash128();
        builder = new SqlBuilder();
        keys = connectionProperties.Y();
        try {
        while (keys.ie()) {
        key = (string) keys.ib();
        // Keys for which StringUtil.vO is true are skipped.
        check = !StringUtil.vO(key);
        if(!check) {
        continue ;
        }
        // Keys that IsPublicProperty or IsReservedProperty2 accept, or that StringUtil.tA matches
        // with "URL" or "URI", are left out of both the text and the hash.
        check = !this.IsPublicProperty(key) && !IsReservedProperty2(key) && !StringUtil.tA(key, "URL") && !StringUtil.tA(key, "URI");
        if(!check) {
        continue ;
        }
        value = connectionProperties.j(key);
        // Values that are not strings, such as boxed numbers or booleans, are skipped, and so are
        // strings for which StringUtil.vO is true.
        check = value is string;
        if(!check) {
        continue ;
        }
        check = !StringUtil.vO((string) value);
        if(!check) {
        continue ;
        }
        text = (string) value;
        // For a property Port stored as the string "443", this appends Port=443; and writes "Port"
        // and then "443" into the hash, so the hash covers exactly the pairs in the text.
        builder.NM(key).NM("=").NM(text).NM(";");
        hash.WriteString(key);
        hash.WriteString(text);
        }
        // The hash string follows the last pair, and the whole text is stored in connectionString
        // for later calls.
        connectionString = builder.NM(hash.ToHashString()).ToString();
        }
        catch (Exception ex) {
        // Any failure during enumeration or hashing surfaces as a DetailedException with the
        // original as its inner exception. connectionString is only assigned at the end, so it
        // keeps its previous value.
        throw new DetailedException("CoreException", StringUtil.xB(ex), ex);
        }
        }
        result = connectionString;
        return result;
    }
    public SchemaBase GetOptions() {
        SchemaBase result = options;
        return result;
    }
    /// <summary>
    /// Lazily creates the statement cache with the current logger. ResetState clears its contents
    /// but keeps the instance.
    /// </summary>
    public ICacheEntry GetRowCache2() {
        ICacheEntry result;
        bool exists = !(rowCache2==null);
        if(!exists) {
        rowCache2 = new SafeStatementCache(GetEventLog());
        }
        result = rowCache2;
        return result;
    }
	
	/// <summary>
	/// Four format strings are read once and cached in connectionInfo. The first two default to the
	/// SqlValue and TypedValue default formats, and the last two default to null, whenever the
	/// setting is neither a string nor a string array.
	/// </summary>
	public DateFormats GetTypeInfo() {
		string timestampFormat;
        string dateFormat;
        string timeFormat;
        string dateTimeFormat;
        DateFormats result;
        bool exists = !(connectionInfo==null);
        if(!exists) {
        timestampFormat = GetStringSetting(ConnectionOption.DateTimeFormat, SqlValue.DefaultFormat.timestampFormat);
        dateFormat = GetStringSetting(ConnectionOption.DateTimeFormat, TypedValue.DefaultFormats.dateFormat);
        timeFormat = GetStringSetting(ConnectionOption.TimeFormat, null);
        dateTimeFormat = GetStringSetting(ConnectionOption.TimestampFormat, null);
        connectionInfo = new DateFormats(timestampFormat, dateFormat, timeFormat, dateTimeFormat);
        }
        result = connectionInfo;
        return result;
    }
	
	/// <summary>
	/// Cached engine context over this connection, with both remaining constructor arguments null.
	/// </summary>
	public EngineContextBase GetSchemaFactory() {
		EngineContextBase result;
        bool exists = !(metadataReader==null);
        if(!exists) {
        metadataReader = new DefaultEngineContext(this, null, null);
        }
        result = metadataReader;
        return result;
    }
	
	/// <summary>
	/// Not cached. The ResultColumnNames setting is cast to string[], so a non-null value of any
	/// other type throws InvalidCastException before ColumnNames.U is reached.
	/// </summary>
	public ColumnNames GetRowReader() {
		string[] names = (string[]) GetSettingValue(ConnectionOption.ResultColumnNames);
        ColumnNames columns = ColumnNames.U(names);
        return columns;
    }
	
	public TypeMap GetTypeMap() {
		return FormulaBuilder.Q;
	}
	/// <summary>
	/// Calls SchemaLoader.Load(this) on every call before returning the loader. The SchemaLoader
	/// readers further down do the same.
	/// </summary>
	internal SchemaLoader2 GetSettingsCache() {
        SchemaLoader.Load(this);
        SchemaLoader2 result = SchemaLoader;
        return result;
    }
	
	public CacheConnectionProvider GetTableMetadata() {
		CacheConnectionProvider result = Context;
		return result;
	}
	/// <summary>
	/// Builds the options once from NameCaseOptions.P.T(). A receives a pattern only when
	/// QuotePrefix and QuoteSuffix are both non-null; for example, prefix "[" and suffix "]" give
	/// "[{0}]". If either is missing, the options stay as created.
	/// </summary>
	internal NameCaseOptions GetLogWriter() {
		string prefix;
        string suffix;
        NameCaseOptions result;
        bool check = !(messageBuilder==null);
        if(!check) {
        messageBuilder = NameCaseOptions.P.T();
        prefix = GetStringSetting(ConnectionOption.QuotePrefix, null);
        suffix = GetStringSetting(ConnectionOption.QuoteSuffix, null);
        check = prefix==null || suffix==null;
        if(!check) {
        messageBuilder.A(prefix + "{0}" + suffix);
        }
        }
        result = messageBuilder;
        return result;
    }
	/// <summary>
	/// Returns 15 when GetPropertyString or IntParser.T throws. Every exception is swallowed, so a
	/// bad Timeout value falls back silently instead of failing.
	/// </summary>
	internal int GetTimeoutSeconds2() {
		int timeout = 15;
		try {
		timeout = IntParser.T(this.GetPropertyString("Timeout"));
		} catch (Exception) {
		}
		return timeout;
	}
	
	
	/// <summary>
	/// Returns "" rather than null both on the early exit and when StringUtil.kS yields null, so
	/// callers can use string methods on the result directly.
	/// </summary>
	public string GetLocation2() {
		string location = this.GetConnectionOption("Location");
        string scheme;
        bool check = !StringUtil.vO(location);
        if(!check) {
        return "";
        }
        // When StringUtil.tA matches the text StringUtil.xu returns against "file", the location
        // first goes through StringUtil.x, and StringUtil.kS is applied afterwards in every case.
        scheme = StringUtil.xu(location);
        check = !StringUtil.tA("file", scheme);
        if(!check) {
        location = StringUtil.x(location);
        }
        location = StringUtil.kS(location);
        return location == null ? "" : location;
    }
	
	/// <summary>
	/// Only a non-null result is effectively cached. An explicit UserDefinedViews option wins;
	/// otherwise StringUtil.F joins the location with UserDefinedViews.json. With no usable
	/// location the field stays null, and the lookup repeats on the next call.
	/// </summary>
	public string GetUserDefinedViewsFile() {
		bool check = !(userViewsFile==null);
		if(!check) {
		userViewsFile = this.GetConnectionOption("UserDefinedViews");
		check = !StringUtil.vO(userViewsFile);
		if(!check) {
		string location = GetLocation2();
		check = !StringUtil.vO(location);
		if(!check) {
		userViewsFile = null;
		}
		else {
		userViewsFile = StringUtil.F(location, "UserDefinedViews.json");
		}
		}
		}
		string result = userViewsFile;
		return result;
	}
	
	/// <summary>
	/// Reads QueryPassthrough from the loaded SchemaLoader and treats an unset value as false.
	/// </summary>
	public bool IsPassthroughEnabled() {
		SchemaLoader.Load(this);
        bool result;
        bool check = !SchemaLoader.QueryPassthrough.HasValue;
        if(!check) {
        result = SchemaLoader.QueryPassthrough.Value;
        }
        else {
        result = false;
        }
        return result;
    }
	
	/// <summary>
	/// Non-strict lookup: any exception at all, from the environment read or the option read,
	/// yields verbosity 1.
	/// </summary>
	public int GetVerbosity() {
		try {
		return ResolveVerbosity(false);
		}
		catch (Exception) {
		return 1;
		}
	}
	
	
	/// <summary>
	/// Caches the resolved level in SchemaLoader.ReturnTypeNames, so later calls skip the
	/// environment and option lookups. With strict true, a value for which neither StringUtil.vO
	/// nor StringUtil.St holds raises a ConnectionException, and nothing is cached.
	/// </summary>
	private int ResolveVerbosity(bool strict) {
		string verbosity;
        int result;
        bool check = SchemaLoader.ReturnTypeNames.HasValue;
        if(!check) {
        // The EVDEFEN_LOG_VERBOSITY environment variable takes precedence; the Verbosity option
        // is read only when the variable is empty.
        verbosity = ConnectionHelper.GetEnvironmentValue("EVDEFEN_LOG_VERBOSITY", null, null);
        check = !StringUtil.vO(verbosity);
        if(!check) {
        verbosity = this.GetConnectionOption("Verbosity");
        }
        check = !strict || StringUtil.vO(verbosity) || StringUtil.St(verbosity);
        if(!check) {
        throw ErrorFactory5.d("ConnectionException", "Invalid Verbosity value: {0}"
        + ", acceptable values for Verbosity are 1,2,3,4,5", new object[] {verbosity});
        }
        // The result of StringUtil.tk, with 1 as its fallback argument, is clamped to 1..5. For
        // example, 9 becomes 5, 0 and -2 become 1, and 3 stays 3.
        SchemaLoader.ReturnTypeNames = new System.Nullable<int>(System.Math.Min(System.Math.Max(StringUtil.tk(verbosity, 1), 1), 5));
        }
        result = SchemaLoader.ReturnTypeNames.Value;
        return result;
    }
	
	/// <summary>
	/// Reads SchemaLoader.Offline after loading; a null value counts as false.
	/// </summary>
	public bool IsCachingEnabled() {
		SchemaLoader.Load(this);
        bool result;
        bool check = !(SchemaLoader.Offline!=null);
        if(!check) {
        result = (bool) SchemaLoader.Offline;
        }
        else {
        result = false;
        }
        return result;
    }
	/// <summary>
	/// Creates a new ConnectionOptionsReader on every call; nothing is cached.
	/// </summary>
	public ConnectionOptionsReader GetBatchInfo() {
		ConnectionOptionsReader result = new ConnectionOptionsReader(this);
		return result;
	}
	
	/// <summary>
	/// Maps an interface type to one override slot by exact type comparison: IColumnMapper to
	/// SecondaryHandler, ISchemaLoader to PrimaryHandler, INodeFactory to Resolver, IColumnList to
	/// Transport, IStringSource to Writer, IBlockLoader to Logger and IBlockReader to Monitor. Any
	/// other type, including ITextLookup, returns null, and every type does while overrideSettings
	/// is null.
	/// </summary>
	public object GetValueAs(System.Type type) {
        object result;
        bool check = !(overrideSettings==null);
        if(!check) {
        result = null;
        }
        else {
        check = !(type==typeof(IColumnMapper));
        if(!check) {
        result = overrideSettings.SecondaryHandler;
        }
        else {
        check = !(type==typeof(ISchemaLoader));
        if(!check) {
        result = overrideSettings.PrimaryHandler;
        }
        else {
        check = !(type==typeof(INodeFactory));
        if(!check) {
        result = overrideSettings.Resolver;
        }
        else {
        check = !(type==typeof(IColumnList));
        if(!check) {
        result = overrideSettings.Transport;
        }
        else {
        check = !(type==typeof(IStringSource));
        if(!check) {
        result = overrideSettings.Writer;
        }
        else {
        check = !(type==typeof(IBlockLoader));
        if(!check) {
        result = overrideSettings.Logger;
        }
        else {
        check = !(type==typeof(IBlockReader));
        if(!check) {
        result = overrideSettings.Monitor;
        }
        else {
        result = null;
        }
        }
        }
        }
        }
        }
        }
        }
        return result;
    }

	/// <summary>
	/// Builds the composite over the current dialect chain and calls OnStarted on it. When the
	/// chain holds no trackers, nothing happens.
	/// </summary>
	public void ClearState() {
        IRecordTracker tracker = BuildCompositeHandler();
        bool missing = tracker==null;
        if(!missing) {
        tracker.OnStarted();
        }
    }
	/// <summary>
	/// When StringUtil.vO is true for catalog or schema, GetServerName or GetDatabaseName supplies
	/// that part. The alias of the resulting qualified name is then sent to OnItemRemoved, with the
	/// table name passed as given.
	/// </summary>
	public void SetRecordFilter(string catalog, string schema, string table) {
        string catalogName = StringUtil.vO(catalog) ? GetServerName() : catalog;
        string schemaName = StringUtil.vO(schema) ? GetDatabaseName() : schema;
        IRecordTracker tracker = BuildCompositeHandler();
        bool exists = tracker!=null;
        if(exists) {
        tracker.OnItemRemoved(QualifiedName.BeginWithParts(catalogName, schemaName, table).GetAlias());
        }
    }
	/// <summary>
	/// Walks the dialect chain from GetDialect through GetInner until it reaches null. A
	/// CachedSchemaProvider2 contributes its cache store instead of itself, because that test runs
	/// before the IRecordTracker test. Returns null when nothing was collected, so callers must
	/// check for null.
	/// </summary>
	public IRecordTracker BuildCompositeHandler() {
		IStatementBuilder current = GetDialect();
        RecordList2<IRecordTracker> trackers = new RecordList2<IRecordTracker>();
        while (current!=null) {
        bool check = !(current is CachedSchemaProvider2);
        if(!check) {
        trackers.Add(((CachedSchemaProvider2) current).GetCacheStore());
        }
        else {
        check = !(current is IRecordTracker);
        if(!check) {
        trackers.Add((IRecordTracker) current);
        }
        }
        current = current.GetInner();
        }
        IRecordTracker result;
        bool empty = !(trackers.Length()==0);
        if(!empty) {
        result = null;
        }
        else {
        result = new CompositeHandler(trackers);
        }
        return result;
    }
	
	/// <summary>
	/// Returns the SecondaryHandler slot, the same value GetValueAs(typeof(IColumnMapper)) gives,
	/// or null without overrides.
	/// </summary>
	public IColumnMapper GetPrimaryOverride() {
		IColumnMapper result;
        bool check = !(overrideSettings==null);
        if(!check) {
        result = null;
        }
        else {
        result = overrideSettings.SecondaryHandler;
        }
        return result;
    }
	
	/// <summary>
	/// Same value as GetValueAs(typeof(IColumnList)): the Transport slot, or null.
	/// </summary>
	public IColumnList GetSecondaryOverride() {
		IColumnList result;
        bool check = !(overrideSettings==null);
        if(!check) {
        result = null;
        }
        else {
        result = overrideSettings.Transport;
        }
        return result;
    }
	
	/// <summary>
	/// The Reader slot is reachable only here, not through GetValueAs. A non-null result makes
	/// GetBatchTypes switch to per-table lookups.
	/// </summary>
	public ITextLookup GetSchemaOverride() {
		ITextLookup result;
        bool check = !(overrideSettings==null);
        if(!check) {
        result = null;
        }
        else {
        result = overrideSettings.Reader;
        }
        return result;
    }

	/// <summary>
	/// Without SchemaSubfolders, the plain location is returned. With it, StringUtil.C joins the
	/// location with the database name. The plain location is used instead when the database name
	/// is null, or when StringUtil.tA matches it with a fixed literal or with the
	/// CustomizedDefaultSchemaName option.
	/// </summary>
	internal string GetSchemaName2() {
		string schema = "";
        string path;
        bool check = GetBoolSetting(ConnectionOption.SchemaSubfolders);
        if(!check) {
        path = GetLocation2();
        }
        else {
        schema = GetDatabaseName();
        bool useSubfolder = schema!=null && !StringUtil.tA(schema, "AmazonS3") && !StringUtil.tA(schema, this.GetConnectionOption("CustomizedDefaultSchemaName"));
        if(!useSubfolder) {
        path = GetLocation2();
        }
        else {
        path = StringUtil.C(GetLocation2(), schema, false);
        }
        }
        return path;
    }
	/// <summary>
	/// Returns "" unless ProfileSchema is set. Then a non-empty schema option wins; otherwise the
	/// profile option is used. Profile values that StringUtil.tr matches against ".apip" go through
	/// StringUtil.v and StringUtil.ty, and if either call throws, the raw profile value is kept.
	/// </summary>
	internal string GetSchemaFromProfile() {
		string schema = "";
        string profile, result;
        bool check = GetBoolSetting(ConnectionOption.ProfileSchema);
        if(!check) {
        result = "";
        }
        else {
        schema = this.GetConnectionOption("schema");
        check = schema!=null && schema.Length>0;
        if(!check) {
        profile = this.GetConnectionOption("profile");
        check = !StringUtil.tr(profile, ".apip", true);
        if(!check) {
        try {
        schema = StringUtil.ty(StringUtil.v(profile), ".apip", "");
        }
        catch (Exception) {
        schema = profile;
        }
        }
        else {
        schema = profile;
        }
        }
        result = schema;
        }
        return result;
    }

	/// <summary>
	/// Loads the SchemaLoader and returns its LogFile value, or "" when that value is null.
	/// </summary>
	internal string GetServerName2() {
		SchemaLoader.Load(this);
        string result;
        bool missing = SchemaLoader.LogFile==null;
        if(!missing) {
        result = SchemaLoader.LogFile;
        }
        else {
        result = "";
        }
        return result;
    }
	/// <summary>
	/// Same pattern for LogModules: "" replaces null.
	/// </summary>
	public string GetDatabaseName2() {
		SchemaLoader.Load(this);
        string result;
        bool missing = SchemaLoader.LogModules==null;
        if(!missing) {
        result = SchemaLoader.LogModules;
        }
        else {
        result = "";
        }
        return result;
    }
	
	/// <summary>
	/// Passes false as the default for UpperCaseIdentifiers.
	/// </summary>
	internal bool IsUpperCaseIdentifiers() {
		bool result = GetBoolValue("UpperCaseIdentifiers", false);
		return result;
	}
	
	/// <summary>
	/// Nested sections are applied in the fixed order other, applicationsettings, profilesettings,
	/// so for a shared key the profilesettings value is written last. Each stored value is cast to
	/// string, so a non-string entry throws InvalidCastException.
	/// </summary>
	internal void LoadSettingsSections() {
        bool missing = !connectionProperties.ContainsKey((object) "other");
        if(!missing) {
        LoadSection((string) connectionProperties.j((object) "other"));
        }
        missing = !connectionProperties.ContainsKey((object) "applicationsettings");
        if(!missing) {
        LoadSection((string) connectionProperties.j((object) "applicationsettings"));
        }
        missing = !connectionProperties.ContainsKey((object) "profilesettings");
        if(!missing) {
        LoadSection((string) connectionProperties.j((object) "profilesettings"));
        }
    }
    /// <summary>
    /// Parses the section with the connection-string parser and replays every key through
    /// SetConnectionProperty. Key normalization, catalog and schema mirroring, and the SchemaLoader
    /// reset therefore apply just as for top-level properties.
    /// </summary>
    internal void LoadSection(string section) {
        CookieJar properties = ConnectionHelper.ParseConnectionString(section);
        ConnectionStringEnumerator keys = properties.W();
        while (keys.ie()) {
        string key = (string) keys.ib();
        this.SetConnectionProperty(key, properties.Y(key));
        }
    }
	 internal string GetInstanceId() {
		 string result = cacheKey;
		 return result;
	 }
	 /// <summary>
	 /// Logs name=value at level 1 only when StringUtil.vO is false for the value, so unset
	 /// variables leave no entry.
	 /// </summary>
	 public void LogEnvironmentVariable(string name) {
        string value = ConnectionHelper.GetEnvironmentValue(name, null, null);
        bool missing = StringUtil.vO(value);
        if(!missing) {
        WriteLog(1, LogEntry.InfoConnectionLog, LocalizedMessages2.Format("Environment Variable: {0}={1}"
        , new object[] {name, value}), new object[0]);
        }
    }
	/// <summary>
	/// Builds a connection string with the flag value 8193 passed to the builder.
	/// </summary>
	public string GetSqlState() {
		ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
        int flags;
        string result;
        flags = 8193;
        builder.SetFlags(flags);
        result = builder.Build();
        return result;
    }
	
	public string GetMaskedConnectionString() {
		string result = GetMaskedConnectionStringFor(null);
		return result;
	}
	/// <summary>
	/// When HideConnectionStringInLog is true, a fixed masked text replaces the whole string.
	/// Otherwise the flags start at 8449, and because MaskSensitiveConnectionProperties defaults to
	/// true, bits 32, 16, 1024 and 4096 are normally added: 8449 | 32 | 16 | 1024 | 4096 = 13617. A
	/// null connection builds from this connection's own properties; otherwise the given text is
	/// used.
	/// </summary>
	public string GetMaskedConnectionStringFor(string connection) {
        bool hide = GetBoolValue("HideConnectionStringInLog", false);
        bool mask;
        int flags;
        ConnectionStringBuilder builder;
        string result;
        bool check = !hide;
        if(!check) {
        result = "***connection string masked***";
        }
        else {
        mask = GetBoolValue("MaskSensitiveConnectionProperties", true);
        flags = 8449;
        check = !mask;
        if(!check) {
        flags = flags | 32;
        flags = flags | 16;
        flags = flags | 1024;
        flags = flags | 4096;
        }
        check = !(connection==null);
        if(!check) {
        builder = new ConnectionStringBuilder(this);
        }
        else {
        builder = new ConnectionStringBuilder(this, connection);
        }
        builder.SetFlags(flags);
        result = builder.Build();
        }
        return result;
    }
	
	/// <summary>
	/// Starts from flags 2817. When StringUtil.tA matches the initiateoauth option with "OFF", each
	/// key from DriverConfig.GetReservedKeys is added as a builder filter before the string is
	/// built.
	/// </summary>
	public string GetOAuthInitiateString() {
		ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
        int flags;
        string[] keys;
        flags = 2817;
        builder.SetFlags(flags);
        bool check = !StringUtil.tA("OFF", this.GetConnectionOption("initiateoauth"));
        if(!check) {
        keys = DriverConfig.GetReservedKeys();
        for (int index = 0; index < keys.Length; index++) {
        string key = keys[index];
        builder.AddFilter(key);
        }
        }
        string result = builder.Build();
        return result;
    }
	/// <summary>
	/// Delegates to Context.ResolveDatabasePath.
	/// </summary>
	public string GetServerVersion2() {
		string result = Context.ResolveDatabasePath();
		return result;
	}
	
	/// <summary>
	/// Merges table rows and view rows into one catalog, with IncludeSystemTables defaulting to
	/// true. A failure in either listing is rethrown as a DetailedException tagged
	/// "ConnectionException" with the original inside, so no partially filled catalog is returned.
	/// </summary>
	public TableCatalog BuildCommandPlan(string catalog, string schema, string table, bool includeViews) {
        TableQueryOptions options = new TableQueryOptions();
        options.d = GetBoolSetting(ConnectionOption.IncludeSystemTables, true);
        options.X = includeViews;
        options.W = false;
        options.J = true;
        try {
        TableCatalog tables = new TableCatalog();
        tables.T(GetCatalogTables(catalog, schema, table, options));
        tables.T(this.GetViewRows(catalog, schema, table, options));
        return tables;
        }
        catch (Exception ex) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
        }
    }
	
	
	/// <summary>
	/// Central option lookup behind every typed getter below. When overrideSettings has a
	/// PrimaryHandler, its answer is returned as is, even when it is null. Only when no such
	/// handler exists does OperationRegistry.FormatOptions supply the value.
	/// </summary>
	public object GetSettingValue(ConnectionOption option) {
        ISchemaLoader loader;
        object value;
        bool missing = overrideSettings==null;
        if(!missing) {
        loader = overrideSettings.PrimaryHandler;
        missing = loader==null;
        if(!missing) {
        value = loader.GetSetting(option);
        return value;
        }
        }
        value = OperationRegistry.FormatOptions.o(option);
        return value;
    }
	
	/// <summary>
	/// Passes "" as the default, so an unset option or one of another type gives "" rather than
	/// null.
	/// </summary>
	public string GetStringSetting(ConnectionOption option) {
        string result = GetStringSetting(option, "");
        return result;
    }
	
	/// <summary>
	/// A string is returned as is, and a string[] is joined through StringUtil.tl with ",". Any
	/// other type, and null, yields defaultValue.
	/// </summary>
	public string GetStringSetting(ConnectionOption option, string defaultValue) {
        object value = GetSettingValue(option);
        string result;
        bool check = !(value is string);
        if(!check) {
        result = (string) value;
        }
        else {
        check = !(value is string[]);
        if(!check) {
        result = StringUtil.tl(",", ((string[]) value), true);
        }
        else {
        result = defaultValue;
        }
        }
        return result;
    }
	
	/// <summary>
	/// The default is a new empty array, and a null value never passes the string[] test, so this
	/// overload never returns null.
	/// </summary>
	public string[] GetStringArraySetting(ConnectionOption option) {
        string[] result = GetStringArraySetting(option, new string[0]);
        return result;
    }
	
	public string[] GetStringArraySetting(ConnectionOption option, string[] defaultValue) {
        object value = GetSettingValue(option);
        string[] result;
        bool check = !(value is string[]);
        if(!check) {
        result = (string[]) value;
        }
        else {
        result = defaultValue;
        }
        return result;
    }
	
	public bool GetBoolSetting(ConnectionOption option) {
        bool result = GetBoolSetting(option, false);
        return result;
    }
	/// <summary>
	/// Uses an exact type test: a boxed bool is returned, while any other type, such as the string
	/// "true", yields defaultValue.
	/// </summary>
	public bool GetBoolSetting(ConnectionOption option, bool defaultValue) {
        object value = GetSettingValue(option);
        bool result;
        bool check = !(value is bool);
        if(!check) {
        result = (bool) value;
        }
        else {
        result = defaultValue;
        }
        return result;
    }
	/// <summary>
	/// Same rule for int: a boxed long 5 or the string "5" both fall back to defaultValue.
	/// </summary>
	public int GetIntSetting(ConnectionOption option, int defaultValue) {
        object value = GetSettingValue(option);
        int result;
        bool check = !(value is int);
        if(!check) {
        result = (int) value;
        }
        else {
        result = defaultValue;
        }
        return result;
    }
	public object GetRawSetting(ConnectionOption option) {
		object result = GetSettingValue(option);
		return result;
	}
	
	/// <summary>
	/// Only null triggers the default. A value of any type, including an empty string or false, is
	/// returned unchanged.
	/// </summary>
	public object GetObjectSettingOrDefault(ConnectionOption option, object defaultValue) {
        object value = GetSettingValue(option);
        object result;
        bool check = value==null;
        if(!check) {
        result = value;
        }
        else {
        result = defaultValue;
        }
        return result;
    }
	/// <summary>
	/// Returns null when no auth provider is set; otherwise returns whatever authProvider.XJ()
	/// yields.
	/// </summary>
	public ConnectionProperties<string, string> GetAuthHeaders() {
		ConnectionProperties<string, string> result;
        bool missing = authProvider==null;
        if(!missing) {
        result = authProvider.XJ();
        }
        else {
        result = null;
        }
        return result;
    }
	/// <summary>
	/// Builds flagCache once using double-checked locking on syncLock. The unlocked null test keeps
	/// later calls free of locking, and the second test inside the lock stops two threads from both
	/// building it. Each name from DriverConfig.GetSelectPrefix, split by StringUtil.k, becomes a
	/// key mapped to true. The name passed in is looked up exactly as given, and ResetState does
	/// not clear the cache.
	/// </summary>
	public bool HasOption(string name) {
        object lockObject = default;
        ConnectionProperties<string, bool> options;
        string[] names;
        string option;
        bool taken = false, result;
        bool check = !(flagCache==null);
        if(!check) {
        taken = false;
        try {
        System.Threading.Monitor.Enter(lockObject = syncLock, ref taken);
        check = !(flagCache==null);
        if(!check) {
        options = new ConnectionProperties<string, bool>();
        names = StringUtil.k(DriverConfig.GetSelectPrefix(), true, ",", true);
        check = names==null;
        if(!check) {
        for (int index = 0; index < names.Length; index++) {
        option = names[index];
        options.I(option, true);
        }
        }
        // The field is assigned only after the dictionary is fully populated.
        flagCache = options;
        }
        }
        finally {
        // Monitor.Exit runs only when Enter actually took the lock, so a failure inside Enter
        // never releases a lock this thread does not hold.
        check = !taken;
        if(!check) {
        System.Threading.Monitor.Exit(lockObject);
        }
        }
        }
        result = flagCache.ContainsKey((object) name);
        return result;
    }
	
	/// <summary>
	/// Tests the name against DriverConfig.GetOperators() through StringUtil.tm.
	/// </summary>
	public bool IsInSupportedList(string name) {
        bool result = StringUtil.tm(DriverConfig.GetOperators(), name);
        return result;
    }
	public ConnectionContext GetOwnerConnection() {
		ConnectionContext result = this;
		return result;
	}
	
	/// <summary>
	/// Works in two stages. First, INSERT, UPDATE, DELETE and UPSERT statements, told apart by
	/// runtime type, must have their flag fully set in the permission mask, or a Batch error naming
	/// the operation is thrown; other statement types skip this check. Second, a BatchMode that
	/// StringUtil.tA matches with "General" selects BatchCommand2. Otherwise BatchProcessor is
	/// chosen when GetBatchTypes lists the bulk type for this statement kind, and BatchExecutor
	/// when it does not.
	/// </summary>
	public BatchState CreateCommandHandler(ColumnSchemaRow statement) {
        BatchState handler;
        string[] bulkTypes;
        bool bulk;
        bool check = !(statement is SqlLiteralValue);
        if(!check) {
        check = this.HasFlag(ScriptingOptions.InsertFlag);
        if(!check) {
        throw ErrorFactory5.d("Batch", "The provider does not allow the \"{0}\" operation.", new object[] {"INSERT"});
        }
        }
        else {
        check = !(statement is UpdateStatement2);
        if(!check) {
        check = this.HasFlag(ScriptingOptions.UpdateFlag);
        if(!check) {
        throw ErrorFactory5.d("Batch", "The provider does not allow the \"{0}\" operation.", new object[] {"UPDATE"});
        }
        }
        else {
        check = !(statement is ParameterNode);
        if(!check) {
        check = this.HasFlag(ScriptingOptions.DeleteFlag);
        if(!check) {
        throw ErrorFactory5.d("Batch", "The provider does not allow the \"{0}\" operation.", new object[] {"DELETE"});
        }
        }
        else {
        check = !(statement is UpsertStatement2);
        if(!check) {
        check = this.HasFlag(ScriptingOptions.UpsertFlag);
        if(!check) {
        throw ErrorFactory5.d("Batch", "The provider does not allow the \"{0}\" operation.", new object[] {"UPSERT"});
        }
        }
        }
        }
        }
        check = !StringUtil.tA("General", GetStringSetting(ConnectionOption.BatchMode));
        if(!check) {
        handler = new BatchCommand2(this);
        }
        else {
        // A null or empty list, or a statement of another type, leaves bulk false. For example, an
        // UpdateStatement2 with types {"BULK_INSERT"} is not bulk, so BatchExecutor is chosen.
        bulkTypes = this.GetBatchTypes(statement);
        bulk = false;
        check = bulkTypes==null || !(bulkTypes.Length>0);
        if(!check) {
        check = !(statement is SqlLiteralValue);
        if(!check) {
        check = !(StringUtil.tm(bulkTypes, "BULK_INSERT"));
        if(!check) {
        bulk = true;
        }
        }
        else {
        check = !(statement is UpdateStatement2);
        if(!check) {
        check = !(StringUtil.tm(bulkTypes, "BULK_UPDATE"));
        if(!check) {
        bulk = true;
        }
        }
        else {
        check = !(statement is ParameterNode);
        if(!check) {
        check = !(StringUtil.tm(bulkTypes, "BULK_DELETE"));
        if(!check) {
        bulk = true;
        }
        }
        else {
        check = !(statement is UpsertStatement2);
        if(!check) {
        check = !(StringUtil.tm(bulkTypes, "BULK_UPSERT"));
        if(!check) {
        bulk = true;
        }
        }
        }
        }
        }
        }
        check = !bulk;
        if(!check) {
        handler = new BatchProcessor(this);
        }
        else {
        handler = new BatchExecutor(this);
        }
        }
        // Handlers implementing IRangeMarker get options 1 and 2 from BatchSizeCalculator.x for
        // this connection. Other handlers are returned exactly as built.
        check = !(handler is IRangeMarker);
        if(!check) {
        ((IRangeMarker) handler).SetOption(1, BatchSizeCalculator.x(this, 1));
        ((IRangeMarker) handler).SetOption(2, BatchSizeCalculator.x(this, 2));
        }
        return handler;
    }
	
	/// <summary>
	/// With a schema override, the lookup is queried per table, and a null statement or one without
	/// a table returns null. Without an override, the list is built from HasOption entries; it may
	/// be empty but is never null.
	/// </summary>
	public string[] GetBatchTypes(ColumnSchemaRow statement) {
        string[] types = null;
        ITextLookup lookup = GetSchemaOverride();
        bool check = lookup==null;
        if(!check) {
        check = statement==null || statement.GX()==null;
        if(!check) {
        QualifiedName table = statement.GX();
        string catalog = table.GetCatalog();
        string catalogKey = "";
        // When StringUtil.vO is true for the table's catalog, it is read from the connection
        // option named by the CatalogPropertyName setting, if that setting is present. The schema
        // part below follows the same rule with SchemaPropertyName.
        bool present = !StringUtil.vO(catalog);
        if(!present) {
        catalogKey = GetStringSetting(ConnectionOption.CatalogPropertyName, null);
        present = StringUtil.vO(catalogKey);
        if(!present) {
        catalog = this.GetConnectionOption((string) catalogKey);
        }
        }
        string schema = table.GetSchema();
        string schemaKey = "";
        present = !StringUtil.vO(schema);
        if(!present) {
        schemaKey = GetStringSetting(ConnectionOption.SchemaPropertyName, null);
        present = StringUtil.vO(schemaKey);
        if(!present) {
        schema = this.GetConnectionOption((string) schemaKey);
        }
        }
        types = lookup.ListNames(catalog, schema, table.GetName());
        }
        }
        else {
        RecordList2<string> names = new RecordList2<string>();
        check = !this.HasOption("bulkinsert");
        if(!check) {
        names.Add("BULK_INSERT");
        }
        check = !this.HasOption("bulkupdate");
        if(!check) {
        names.Add("BULK_UPDATE");
        }
        check = !this.HasOption("bulkdelete");
        if(!check) {
        names.Add("BULK_DELETE");
        }
        check = !this.HasOption("bulkupsert");
        if(!check) {
        names.Add("BULK_UPSERT");
        }
        types = names.ToArray();
        }
        return types;
    }
	
	/// <summary>
	/// Returns the raw permission mask that HasFlag tests; ResetState sets it to uint.MaxValue.
	/// </summary>
	public uint GetTimeoutSeconds() {
		uint result = lastSequence;
		return result;
	}
	
	/// <summary>
	/// Every bit of flag must be set. With mask 0b0101, flag 0b0100 passes and 0b0110 fails. A flag
	/// of 0 always passes.
	/// </summary>
	public bool HasFlag(uint flag) {
        bool result = (lastSequence & flag) == flag;
        return result;
    }
	/// <summary>
	/// A null list allows everything. Each comma-separated entry is mapped to a flag by
	/// ConnectionHelper.MapIsolationLevel with ScriptingOptions.AllFlags as its second argument.
	/// The first entry whose flag is not fully set throws a CheckConstraint error naming
	/// operationName rather than the entry.
	/// </summary>
	public void CheckConstraintAllowed(string operations, string operationName) {
        string[] parts;
        string part;
        uint flag;
        bool check = operations==null;
        if(!check) {
        parts = StringUtil.UX(operations, ",");
        for (int index = 0; index < parts.Length; index++) {
        part = parts[index];
        flag = ConnectionHelper.MapIsolationLevel(part, ScriptingOptions.AllFlags);
        check = this.HasFlag(flag);
        if(!check) {
        throw ErrorFactory5.d("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[] {operationName});
        }
        }
        }
    }
    /// <summary>
    /// Parses the PseudoColumns option once and caches the filter until ResetState clears it.
    /// </summary>
    public PseudoColumnFilter GetPseudoColumns() {
        string value;
        PseudoColumnFilter result;
        bool exists = !(pseudoColumns==null);
        if(!exists) {
        value = this.GetConnectionOption("PseudoColumns");
        pseudoColumns = PseudoColumnFilter.Parse(value);
        }
        result = pseudoColumns;
        return result;
    }
	public void SetTraceListener(IOptionWriter listener) {
        traceListener = listener;
    }
	/// <summary>
	/// Forwards to the listener set by SetTraceListener; without one, the call is dropped.
	/// </summary>
	public void BuildKey(string name, int index, string value, bool flag) {
        bool missing = traceListener==null;
        if(!missing) {
        traceListener.BuildKey(name, index, value, flag);
        }
    }
	/// <summary>
	/// Lazily resolves the catalog name (CustomizedDefaultCatalogName, else a built-in default) and
	/// the schema name (UserViewsSchemaName, else "UserViews") into fields that ResetState clears.
	/// A null catalog matches any catalog, but the schema must always match under StringUtil.tA.
	/// </summary>
	internal bool IsUserViewsTarget(string catalog, string schema) {
        bool result;
        bool check = !StringUtil.vO(catalogName);
        if(!check) {
        catalogName = this.GetConnectionOption("CustomizedDefaultCatalogName");
        check = !StringUtil.vO(catalogName);
        if(!check) {
        catalogName = "EvdeFen";
        }
        }
        check = !StringUtil.vO(cachedValue);
        if(!check) {
        cachedValue = this.GetConnectionOption("UserViewsSchemaName");
        check = !StringUtil.vO(cachedValue);
        if(!check) {
        cachedValue = "UserViews";
        }
        }
        result = (catalog==null || StringUtil.tA(catalog, catalogName)) && StringUtil.tA(schema, cachedValue);
        return result;
    }
	
	internal string GetReservedKeywords() {
		string keywords = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, "
		    + "CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, "
		    + "CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, "
		    + "FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, "
		    + "INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, "	
			+ "NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, "
		    + "REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, "
		    + "WHERE, WITH";
		string result;
        // The built-in list is replaced only when query passthrough is enabled. In that case
        // OperationRegistry.FormatOptions.r receives the ReservedWords option with the list as its
        // second argument, and its result is used.
        bool check = !IsPassthroughEnabled();
        if(!check) {
        keywords = OperationRegistry.FormatOptions.r(ConnectionOption.ReservedWords, keywords);
        }
        result = keywords;
        return result;
    }
	/// <summary>
	/// Acts only when ShowAPICallColumn is true. If the sys_extensionColumns.rsd script is not
	/// found or returns no rows, extensionColumns stays null and the next call tries again; once
	/// set, it is reused.
	/// </summary>
	internal ColumnInfoCollection GetExtensionColumns() {
		bool check = !GetBoolValue("ShowAPICallColumn", false);
		if(!check) {
		check = !(extensionColumns==null);
		if(!check) {
		ScriptContext store = GetFileStore();
		ScriptLocation script = store.ResolveScript("sys_extensionColumns.rsd");
		check = script==null;
		if(!check) {
		RecordList2<AttributeCollection2> rows = store.ExecuteScript(script);
		check = rows.Length()<=0;
		if(!check) {
		extensionColumns = DataTypeNames.C(rows, this);
		}
		}
		}
		}
		ColumnInfoCollection result = extensionColumns;
		return result;
	}
	
	/// <summary>
	/// Queries the columns with the given key and hidden flags. Any failure is wrapped as a
	/// DetailedException tagged "ConnectionException".
	/// </summary>
	internal ColumnInfoCollection CreateCursor(string catalog, string schema, string table, bool includeKeys, bool includeHidden) {
        ColumnOptions options = new ColumnOptions();
        options.d = false;
        options.R = includeKeys;
        options.X = includeHidden;
        try {
        return new ColumnInfoCollection(this.GetColumnsForTable(catalog, schema, table, options));
        }
        catch (Exception ex) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
        }
    }
	
	internal ProcedureCollection CreateQueryResult(string catalog, string schema, string procedure, bool includeHidden) {
        ProcedureOptions options = new ProcedureOptions();
        options.j = false;
        options.x = includeHidden;
        // This value is read directly from OperationRegistry.FormatOptions with true as the second
        // argument, so GetSettingValue and overrideSettings are not consulted for it.
        options.K = OperationRegistry.FormatOptions.g(ConnectionOption.IncludeProcedureParameters, true);
        try {
        return new ProcedureCollection(GetProcedures(catalog, schema, procedure, options));
        }
        catch (Exception ex) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
        }
    }
	
	/// <summary>
	/// Normalizes the cachecatalog option, so callers get null instead of a value for which
	/// StringUtil.vO is true.
	/// </summary>
	protected internal string GetCacheCatalog() {
		string value = this.GetConnectionOption("cachecatalog");
        string result = StringUtil.vO(value) ? null : value;
        return result;
    }
    
	/// <summary>
	/// Same normalization for the cacheschema option.
	/// </summary>
	protected internal string GetCacheSchema() {
		string value = this.GetConnectionOption("cacheschema");
        string result = StringUtil.vO(value) ? null : value;
        return result;
    }
	
	/// <summary>
	/// Tears down in a fixed order. Telemetry is sent with mode 3 unless disabled. Then the change
	/// tracker, Context connections, row cache, cache adapter, auth provider, component stores and
	/// a closeable audit log are each called while their fields still reference them. Only
	/// afterwards are the fields cleared, so the lazy getters rebuild on next use. Fields not reset
	/// here, such as flagCache, paramBuilder and identity, keep their values.
	/// </summary>
	internal void ResetState() {
		bool disabled = GetBatchInfo().IsTelemetryDisabled();
        if(!disabled) {
        VersionCheckReporter reporter = DriverConfig.GetProductInfo();
        bool missing = reporter==null;
        if(!missing) {
        reporter.SendWithMode(this, 3);
        }
        }
        ChangeTracker tracker = this.GetCursor();
        tracker.OI();
        Context.CloseConnections();
        bool check = rowCache2==null;
        if(!check) {
        rowCache2.Clear();
        }
        check = cacheAdapter==null;
        if(!check) {
        cacheAdapter.ClearCache();
        }
        check = authProvider==null;
        if(!check) {
        authProvider.Xk();
        }
        check = holder==null;
        if(!check) {
        holder.DisposeStores();
        }
        check = !(auditLog is ICloseable);
        if(!check) {
        ((ICloseable) auditLog).Disconnect();
        }
        PagedQueryCommand.CleanupConnection(this);
        // Replacing the property map drops every stored option, and with connectionString nulled,
        // BuildConnectionString recomputes on its next call.
        connectionProperties = new ConnectionProperties<string, object>();
        pseudoColumns = null;
        connectionString = null;
        isOpen = false;
        activeConnection = null;
        holder = null;
        this.metadataStore = null;
        commandFactory = null;
        this.defaultCommandFactory = null;
        cacheAdapter = null;
        // MaxValue sets every bit, so HasFlag allows every operation until a narrower mask is
        // assigned.
        lastSequence = uint.MaxValue;
        metadataProvider = null;
        this.cachedLocation = null;
        cachedIdentity = null;
        userViewsFile = null;
        hiddenProperties = null;
        connectionParams = null;
        this.catalogName = null;
        cachedValue = null;
        auditLog = null;
        }
    /// <summary>
    /// Returns a new StatementFactory on each call. Because the method is virtual, a subclass can
    /// substitute its own factory.
    /// </summary>
    public virtual ISessionFactory GetTransaction() {
        ISessionFactory result = new StatementFactory();
        return result;
    }
	
	/// <summary>
	/// Acts only when the text StringUtil.xu returns does not match "http". It records whether the
	/// location equals DriverConfig's DefaultLocation after StringUtil.kS and writes the location
	/// back through SetConnectionProperty. StringUtil.A is called only for that default location:
	/// on the default itself when StringUtil.Y rejects the location, and on the folder from
	/// StringUtil.Sq when StringUtil.Y rejects that folder.
	/// </summary>
	internal void ValidateLocation() {
		string location = GetLocation2();
        string scheme = StringUtil.xu(location);
        bool isDefault;
        string defaultLocation;
        bool check = !StringUtil.tA("http", scheme);
        if(check) {
        isDefault = false;
        defaultLocation = DriverConfig.GetProperty("DefaultLocation");
        defaultLocation = StringUtil.kS(defaultLocation);
        check = StringUtil.vO(location) || !(location.Equals(defaultLocation));
        if(!check) {
        isDefault = true;
        }
        check = !isDefault || StringUtil.Y(location);
        if(!check) {
        try {
        StringUtil.A(defaultLocation);
        }
        catch (Exception) {
        // If StringUtil.A throws for the default location, an empty location is stored instead.
        location = "";
        }
        }
        this.SetConnectionProperty("Location", (object) location);
        string schemaPath = GetSchemaName2();
        // The GetSchemaName2 path is used for the folder only when ProfileSchema is set and
        // StringUtil.tV is false for that path against the location.
        bool useSchemaPath = GetBoolSetting(ConnectionOption.ProfileSchema) && !StringUtil.tV(schemaPath, location);
        check = StringUtil.vO(location);
        if(!check) {
        string folder = StringUtil.Sq(useSchemaPath ? schemaPath : location);
        check = StringUtil.Y(folder);
        if(!check) {
        check = !isDefault;
        if(!check) {
        StringUtil.A(folder);
        }
        }
        }
        }
    }
	/// <summary>
	/// Rejects the combination of a user-defined views file that StringUtil.Y accepts with
	/// QueryPassthrough enabled. A null path, or passthrough turned off, passes.
	/// </summary>
	internal void ValidateUserDefinedViews() {
		string file = GetUserDefinedViewsFile();
		bool check = file==null || !(StringUtil.Y(file)) || !(IsPassthroughEnabled());
		if(!check) {
		throw ErrorFactory5.d("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[] {file});
		}
	}
	/// <summary>
	/// With servicesOnly true, only InitializeServices runs and isOpen stays false. Otherwise order
	/// matters: nested settings sections are merged before anything reads options, and the location
	/// is validated and rewritten before the user views check derives a file from it. isOpen is set
	/// only after every step succeeds, so an exception leaves it false.
	/// </summary>
	private void OpenInternal(bool servicesOnly) {
        InitializeServices();
        bool check = !servicesOnly;
        if(check) {
        LoadSettingsSections();
        check = !GetBoolValue("EnableFIPSMode", false);
        if(!check) {
        DriverConfig.EnableFipsMode();
        }
        // Converters from GetStatistics or GetDiagnostics pick up these Policy cultures only if
        // they are first built after this point.
        Policy.SetCulture(GetClientCulture());
        Policy.SetFormatCulture(GetCulture());
        ValidateLocation();
        ValidateUserDefinedViews();
        LoadRuntimeSettings();
        LoadInfoDefaults();
        EncodeCertificates();
        holder = new ComponentFactory(this);
        Context.ValidateSettings();
        batchQueue.Initialize();
        offlineSession = CreateAuthenticator();
        ValidateProviderPermissions();
        InitializeValueModes();
        ConfigureLogWriter();
        RegisterFileUtility();
        InitializeTokenStores();
        ConnectQuietly();
        LogConnectionProperties();
        // TransportConnectOnOpen defaults to true. When it is false, Connect and
        // ResolveDefaultNames are skipped during open.
        check = !GetBoolValue("TransportConnectOnOpen", true);
        if(!check) {
        Connect();
        ResolveDefaultNames();
        }
        ApplyCustomFunctions();
        InitializeProfile();
        isOpen = true;
        }
    }
	
	public void SetConnectionParams(CookieJar parameters) {
        connectionParams = parameters;
    }
	/// <summary>
	/// The key is normalized by StringUtil.vS and stripped of every invalidKeyPattern match. The
	/// uid, user, pwd and password tests compare the raw name case-sensitively, so only exact
	/// lowercase spellings take those branches. A null value stores nothing, yet the reset step at
	/// the end still runs.
	/// </summary>
	public void SetConnectionProperty(string name, object value) {
        string key = StringUtil.vS(name);
        key = invalidKeyPattern.Replace(key, string.Empty);
        bool check = value==null;
        if(!check) {
        string catalogKey = GetStringSetting(ConnectionOption.CatalogPropertyName);
        string schemaKey = GetStringSetting(ConnectionOption.SchemaPropertyName);
        // A key matching the CatalogPropertyName setting is also stored under "catalog", and one
        // matching SchemaPropertyName under "schema"; catalog wins if both match. The key itself
        // is stored as well by the branch below.
        check = StringUtil.vO(catalogKey) || !(StringUtil.tA(key, catalogKey));
        if(!check) {
        connectionProperties.I("catalog", value);
        }
        else {
        check = StringUtil.vO(schemaKey) || !(StringUtil.tA(key, schemaKey));
        if(!check) {
        connectionProperties.I("schema", value);
        }
        }
        // The uid and user names are mirrored to "user" plus the given name, and pwd and password
        // to "password" plus the given name, both under the raw name rather than the normalized
        // key. An empty-string value for these names is not stored at all.
        check = !name.Equals("uid") && !name.Equals("user");
        if(!check) {
        check = "".Equals(value);
        if(!check) {
        connectionProperties.I("user", value);
        connectionProperties.I(name, value);
        }
        }
        else {
        check = !name.Equals("pwd") && !name.Equals("password");
        if(!check) {
        check = "".Equals(value);
        if(!check) {
        connectionProperties.I("password", value);
        connectionProperties.I(name, value);
        }
        }
        else {
        connectionProperties.I(key, value);
        }
        }
        }
        // Any key not starting with "_" triggers SchemaLoader.Reset; underscore-prefixed keys skip
        // it.
        check = key.StartsWith("_");
        if(!check) {
        SchemaLoader.Reset();
        }
    }
	/// <summary>
	/// A name matching any DriverConfig sensitive key under StringUtil.tA is reserved. Otherwise
	/// the auth provider decides through hM, and without a provider the answer is false.
	/// </summary>
	public virtual bool IsReservedProperty(string name) {
		string[] keys = DriverConfig.GetSensitiveKeys();
		for (int index = 0; index < keys.Length; index++) {
		bool match = StringUtil.tA(name, keys[index]);
		if(match) {
		return true;
		}
		}
		bool missing = authProvider==null;
		if(!missing) {
		bool result = authProvider.hM(name);
		return result;
		}
		return false;
	}
	public virtual bool IsExternalTokenLocation(string property, string value) {
        bool result;
        bool check = !StringUtil.vO(value);
        if(!check) {
        result = false;
        return result;
        }
        check = !StringUtil.tA("OAuthSettingsLocation", property) && !StringUtil.tA("CredentialsLocation", property);
        if(!check) {
        check = !StringUtil.tU(value, "externalToken://", true);
        if(!check) {
        result = true;
        return result;
        }
        }
        result = false;
        return result;
    }
}

}
