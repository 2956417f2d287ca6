/*
 * Holds the state of one provider connection: a property bag of connection options, a logger, a
 * lazily created statement builder, and the metadata and cache helpers built around them. Options
 * are written through SetConnectionOption and read through GetConnectionOption or
 * ResolvePropertyValue, which adds computed fallbacks for "_userconnection" and
 * "_defaultlocation". Open runs OpenInternal and logs the outcome, and on failure it calls Close
 * and throws a DetailedException. Transaction calls and Flush share the one builder cached by
 * GetHeaderInfo. The catalog and schema listings merge in entries from user-defined views whenever
 * a views file is configured and the settings do not report a real database.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DataProvider
{
	internal partial class ConnectionContext : IDatabaseEx, IDatabase, IOptionWriter
	{
		private static ConnectionProperties<string, bool> flagCache;

		/// <summary>
		/// Created in the constructor with this instance, so it exists before Open is called.
		/// </summary>
		protected internal CacheConnectionProvider Context;

		protected internal SchemaLoader2 SchemaLoader;

		protected internal TypeDescriptorFactory metadataProvider;

		/// <summary>
		/// Cached statement builder, null until the first GetHeaderInfo call; all transaction
		/// methods and Flush go through it.
		/// </summary>
		private IStatementBuilder activeConnection;

		private SqlDialect offlineSession;

		/// <summary>
		/// Replaced in Close after any detach, so it is never left null by closing.
		/// </summary>
		private Logger identity;

		private string catalogName;

		private string cachedValue;

		private ChangeTracker rowCache;

		private BulkRowsTableManager cursorFactory;

		private DataContextFactory cacheAdapter;

		private IErrorReporter filters;

		private NameCaseOptions messageBuilder;

		private CookieJar connectionParams;

		/// <summary>
		/// Starts at uint.MaxValue in the constructor.
		/// </summary>
		private uint lastSequence;

		private DefaultEngineContext metadataReader;

		private FunctionResolver batchQueue;

		private ValueConverter3 commandFactory;

		private ValueConverter3 metadataStore;

		private ValueConverter3 defaultCommandFactory;

		private ICacheEntry rowCache2;

		private ServiceFactories overrideSettings;

		private ColumnInfoCollection extensionColumns;

		private IStringSource paramBuilder;

		private DateFormats connectionInfo;

		private string initialCatalog;

		private string initialSchema;

		private string connectionString;

		private string cachedLocation;

		private string cachedIdentity;

		private string userViewsFile;

		private string[] hiddenProperties;

		private static StoreProvider globalLogSink;

		private ITagStore auditLog;

		/// <summary>
		/// Static, so every instance shares it; GetDefaultFactory hands it out only when
		/// hasDefaultFactory is set on that instance.
		/// </summary>
		private static RefreshTokenStore refreshTokenStore;

		private bool hasDefaultFactory;

		private ScriptContext fileStore;

		private ComponentFactory holder;

		private PseudoColumnFilter pseudoColumns;

		private IOptionWriter traceListener;

		private CertificateHelper certificateHelper;

		public int ItemCount = -1;

		/// <summary>
		/// Backing store for all connection options; lookups use the key that StringUtil.vS
		/// produces from the name.
		/// </summary>
		protected internal ConnectionProperties<string, object> connectionProperties = new ConnectionProperties<string, object>();

		protected internal ProviderSettings Policy = new ProviderSettings();

		/// <summary>
		/// A new id per instance from IdGenerator.CreateUniqueId.
		/// </summary>
		private string cacheKey = IdGenerator.CreateUniqueId();

		/// <summary>
		/// Attached to every log entry through WithProcessId in WriteLog; GetCatalogName returns it
		/// and SetCurrentSchema replaces it.
		/// </summary>
		private string queryIdLabel = "Q-Id";

		/// <summary>
		/// Filled by NextId in the constructor; WriteLog uses it as the entry prefix, and property
		/// lookups return it for "_userconnection".
		/// </summary>
		private string userConnectionId = null;

		/// <summary>
		/// Controls whether server and database names are resolved live, whether
		/// SetConnectionOption accepts ordinary names, what GetSession returns, and whether Close
		/// disconnects.
		/// </summary>
		private bool isOpen = false;

		private ILengthWriter credentials = null;

		private IPrinter environment = null;

		private SchemaBase options = null;

		private IConnectionInfo authProvider = null;

		internal ValueMode emptyValueMode = ValueMode.E;

		internal ValueMode nullValueMode = ValueMode.blt;

		private bool forceRefresh = false;

		/// <summary>
		/// Matches one or more whitespace characters.
		/// </summary>
		private Regex invalidKeyPattern = new Regex("\\s+");

		/// <summary>
		/// Delegates with a null name, which is passed on to Policy.SetName.
		/// </summary>
		public ConnectionContext()
			: this(null)
		{
		}

		/// <summary>
		/// userConnectionId is assigned first, before any helper that receives this is built.
		/// batchQueue becomes the root resolver that CreateSchemaMapper and GetQueryPlan later
		/// build on.
		/// </summary>
		public ConnectionContext(string name)
		{
			userConnectionId = NextId();
			Context = new CacheConnectionProvider(this);
			batchQueue = new FunctionResolver((IDatabaseEx)this);
			metadataReader = null;
			Policy.SetName(name);
			SchemaLoader = new SchemaLoader2();
			lastSequence = uint.MaxValue;
			pseudoColumns = null;
			identity = DataProvider.Wm.U();
		}

		/// <summary>
		/// A cached location takes precedence; otherwise the name is resolved, passing whether the
		/// connection is open.
		/// </summary>
		public string GetServerName()
		{
			return (cachedLocation != null) ? cachedLocation : ResolveCatalogName(isOpen);
		}

		/// <summary>
		/// Same pattern as GetServerName, using cachedIdentity and ResolveSchemaName.
		/// </summary>
		public string GetDatabaseName()
		{
			return (cachedIdentity != null) ? cachedIdentity : ResolveSchemaName(isOpen);
		}

		public bool IsOpen()
		{
			return isOpen;
		}

		/// <summary>
		/// The activity logger is opened at the start and disposed in the finally block, so it
		/// covers both the success and failure logging. The ConnectOnOpen check runs only after
		/// that block has completed.
		/// </summary>
		public virtual void Open()
		{
			ActivityLogger activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".connect");
			try
			{
				activity.Open();
				string edition = "";
				// The edition suffix is added only when StringUtil.vO gives false for the policy
				// name; with a name of "Pro", the suffix is " Edition: [Pro]." after formatting.
				if (!StringUtil.vO(Policy.GetName()))
				{
					edition = " " + LocalizedMessages2.Format("Edition: [{0}].", Policy.GetName());
				}
				try
				{
					OpenInternal(GetSettings().IsEnabled());
				}
				catch (Exception ex)
				{
					// The failure path logs the details, including the masked connection string
					// and two environment variables, and calls Close before throwing. A
					// DetailedException is rethrown unchanged; any other exception is wrapped with
					// the "ConnectionException" code.
					this.WriteLog(0, LogEntry.InfoConnectionLog, "Failed to open {0} connection. Version: [{1}].{2}", "AmazonS3", "24.0.9175.0", edition);
					this.WriteLog(0, LogEntry.InfoConnectionLog, "Connection String: {0}", GetMaskedConnectionString());
					LogEnvironmentVariable("EVDEFEN_LOG_FILE");
					LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
					Close();
					if (ex is DetailedException)
					{
						throw;
					}
					throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
				}
				this.WriteLog(1, LogEntry.InfoConnectionLog, LocalizedMessages2.Format("Opened {0} connection. Version: {1}. Git: {2}.", "AmazonS3", "24.0.9175.0", "671f3e04809e5b1d6f193d4a66a86c7b633c3a05") + edition);
				this.WriteLog(1, LogEntry.InfoConnectionLog, LocalizedMessages2.Format("Connection String: {0}", GetMaskedConnectionString()));
				LogEnvironmentVariable("EVDEFEN_LOG_FILE");
				LogEnvironmentVariable("EVDEFEN_LOG_VERBOSITY");
				// StringUtil.q(3) yields extra lines, and each one is logged at level 1 after the
				// open message.
				string[] lines = StringUtil.q(3);
				foreach (string message in lines)
				{
					this.WriteLog(1, LogEntry.InfoConnectionLog, message);
				}
			}
			finally
			{
				((IDisposable)activity)?.Dispose();
			}
			// When ConnectOnOpen is true, Flush2 opens the builder immediately instead of waiting
			// for first use. Its failures propagate from Open.
			if (GetBoolValue("ConnectOnOpen", false))
			{
				Flush2();
			}
		}

		/// <summary>
		/// Disconnect and ResetState run only while open, but the "Closed" message is logged either
		/// way. A failure during disconnect is logged and wrapped, and the identity reset below is
		/// then skipped.
		/// </summary>
		public virtual void Close()
		{
			ActivityLogger activity = WorkerFactory.Instance.CreateLogger(S3Constants.S3ProviderName + ".disconnect");
			try
			{
				try
				{
					if (isOpen)
					{
						Disconnect();
						ResetState();
					}
				}
				catch (Exception ex)
				{
					this.WriteLog(1, LogEntry.InfoConnectionLog, "Failed to close {0} connection. {1}", "AmazonS3", StringUtil.xB(ex));
					throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
				}
				this.WriteLog(1, LogEntry.InfoConnectionLog, LocalizedMessages2.Format("Closed {0} connection", "AmazonS3"));
				// An EmbeddedScriptBase logger is detached first; any non-null logger is then
				// swapped for a new value from DataProvider.Wm.U().
				if (identity != null)
				{
					if (identity is EmbeddedScriptBase)
					{
						((EmbeddedScriptBase)(object)identity).Detach();
					}
					identity = DataProvider.Wm.U();
				}
			}
			finally
			{
				((IDisposable)activity)?.Dispose();
			}
		}

		/// <summary>
		/// Uses GetConnectionInfo, so when user views are configured, the views wrapper is opened
		/// around the cached builder. Failures are logged through identity at level 2.
		/// </summary>
		public void Flush2()
		{
			IStatementBuilder statement = GetConnectionInfo();
			try
			{
				statement.Open();
			}
			catch (Exception ex)
			{
				identity.LogException(2, LogEntry.InfoLog, ex);
				if (ex is DetailedException)
				{
					throw;
				}
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		/// <summary>
		/// Walks the GetInner chain from the cached builder, calls W on the first RetryingContext
		/// it meets, and stops. The loop tests GetInner before the type, so the last builder in the
		/// chain, whose GetInner is null, is never checked.
		/// </summary>
		public void Flush()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				while (statement.GetInner() != null)
				{
					if (statement is RetryingContext)
					{
						((RetryingContext)(object)statement).W();
						break;
					}
					statement = statement.GetInner();
				}
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		private bool IsExternalToken(string value)
		{
			if (StringUtil.vO(value) || !StringUtil.tU(value, "externalToken://", true))
			{
				return false;
			}
			return true;
		}

		private string ResolveCredentials()
		{
			string sourceKey = null;
			string token = null;
			// The array is read in pairs, so it needs an even length. Only the second item of each
			// pair is used here, as a property name, and it is looked up with GetPropertyString,
			// which lacks the "_defaultlocation" fallback.
			string[] locations = GetStringArraySetting((ConnectionOption)45);
			if (locations != null)
			{
				for (int i = 0; i < locations.Length; i += 2)
				{
					string propertyName = locations[i + 1];
					string propertyValue = GetPropertyString(propertyName);
					if (IsExternalToken(propertyValue))
					{
						if (StringUtil.vO(token))
						{
							sourceKey = propertyName;
							token = propertyValue;
						}
						else if (!token.Equals(propertyValue))
						{
							throw ErrorFactory5.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", sourceKey, propertyName);
						}
					}
				}
			}
			string credentialsLocation = GetConnectionOption("credentialslocation");
			if (IsExternalToken(credentialsLocation))
			{
				if (StringUtil.vO(token))
				{
					sourceKey = "credentialslocation";
					token = credentialsLocation;
				}
				else if (!token.Equals(credentialsLocation))
				{
					throw ErrorFactory5.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", sourceKey, "credentialslocation");
				}
			}
			string oauthSettingsLocation = GetConnectionOption("OAuthSettingsLocation");
			if (IsExternalToken(oauthSettingsLocation))
			{
				if (StringUtil.vO(token))
				{
					sourceKey = "OAuthSettingsLocation";
					token = oauthSettingsLocation;
				}
				else if (!token.Equals(oauthSettingsLocation))
				{
					throw ErrorFactory5.d("ConnectionException", "externalToken:// properties '{0}' and '{1}' have different values", sourceKey, "OAuthSettingsLocation");
				}
			}
			// When no token was found, the result is whatever StringUtil.tQ gives for null and "".
			return StringUtil.tQ(token, "");
		}

		/// <summary>
		/// Builds a key-to-location map for TokenStoreRouter. Each option 45 pair contributes its
		/// first item as the key and the option named by its second item as the location. The fixed
		/// keys "credentials" and "oauth" follow. Entries are added only when StringUtil.vO gives
		/// false for the location.
		/// </summary>
		private ITagStore BuildCredentialSource()
		{
			ConnectionProperties<string, string> sources = new ConnectionProperties<string, string>();
			string[] locations = GetStringArraySetting((ConnectionOption)45);
			if (locations != null)
			{
				for (int i = 0; i < locations.Length; i += 2)
				{
					string location = GetConnectionOption(locations[i + 1]);
					if (!StringUtil.vO(location))
					{
						sources.I(locations[i], location);
					}
				}
			}
			string credentialsLocation = GetConnectionOption("credentialslocation");
			if (!StringUtil.vO(credentialsLocation))
			{
				sources.I("credentials", credentialsLocation);
			}
			string oauthSettingsLocation = GetConnectionOption("OAuthSettingsLocation");
			if (!StringUtil.vO(oauthSettingsLocation))
			{
				sources.I("oauth", oauthSettingsLocation);
			}
			return new TokenStoreRouter(this, sources);
		}

		public ITagStore GetCredentialProvider()
		{
			return auditLog;
		}

		public IConfigReader GetDefaultFactory()
		{
			return hasDefaultFactory ? refreshTokenStore : null;
		}

		public static void SetStoreProvider(StoreProvider provider)
		{
			globalLogSink = provider;
		}

		public static void SetRefreshTokenStore(RefreshTokenStore store)
		{
			refreshTokenStore = store;
		}

		/// <summary>
		/// An argument for which StringUtil.vO is true is replaced with "ado". An unknown provider
		/// yields an empty array rather than null.
		/// </summary>
		public static mV[] ReadDataTypeInfo(string provider)
		{
			if (StringUtil.vO(provider))
			{
				provider = "ado";
			}
			RecordReader2 reader = DriverConfig.FindProvider(provider);
			if (reader == null)
			{
				return new mV[0];
			}
			RecordList2<mV> types = new RecordList2<mV>();
			while (reader.MoveNext())
			{
				string autoText = reader.ValueAt(6);
				string sizeText = reader.ValueAt(11);
				string maxSizeText = reader.ValueAt(10);
				string flagText = reader.ValueAt(8);
				// Rows are skipped when StringUtil.tF on column 8 gives false.
				if (!StringUtil.tF(flagText, false))
				{
					continue;
				}
				// Columns 6, 11 and 10 start at defaults of false, 255 and 65535. Any exception
				// while parsing them leaves the default in place.
				bool auto = false;
				if (!StringUtil.vO(autoText))
				{
					try
					{
						auto = StringUtil.tX(autoText, false);
					}
					catch (Exception)
					{
					}
				}
				int size = 255;
				if (!StringUtil.vO(sizeText))
				{
					try
					{
						size = StringUtil.tk(sizeText, 255);
					}
					catch (Exception)
					{
					}
				}
				int maxSize = 65535;
				if (!StringUtil.vO(maxSizeText))
				{
					try
					{
						maxSize = StringUtil.tk(maxSizeText, 255);
					}
					catch (Exception)
					{
					}
				}
				types.Add(new mV(reader.ValueAt(0), reader.ValueAt(7), reader.ValueAt(1), reader.ValueAt(2), reader.ValueAt(3), reader.ValueAt(5), reader.ValueAt(4), reader.ValueAt(15), reader.ValueAt(16), reader.ValueAt(17), auto, size, maxSize));
			}
			// Sorted with mV.U before being copied into an array.
			types.Sort(mV.U);
			return types.ToTypedArray(typeof(mV));
		}

		/// <summary>
		/// Either option 158 or a real-database policy sends the request straight to the dialect.
		/// Otherwise SchemaLoader decides the result: one entry named after the server when
		/// ReturnCatalog is set, and an empty array when it is not.
		/// </summary>
		public ProviderEntry[] GetColumnDescriptors()
		{
			if (GetBoolSetting((ConnectionOption)158, false) || Policy.IsRealDb())
			{
				return GetDialect().GetDatabases();
			}
			SchemaLoader.Load(this);
			if (SchemaLoader.ReturnCatalog)
			{
				ProviderEntry[] entries = new ProviderEntry[1]
				{
					new ProviderEntry(GetServerName(), null)
				};
				ProviderEntry[] viewEntries = null;
				// The remote store handler is added before the JSON file handler whenever
				// "UserDefinedViewsStore" resolves to a non-null value. Views are used only if at
				// least one handler is registered.
				if (!Policy.IsRealDb() && !StringUtil.vO(GetUserDefinedViewsFile()))
				{
					UserViewsDataContext userViews = new UserViewsDataContext(this, null);
					if (this.ResolvePropertyValue("UserDefinedViewsStore") != null)
					{
						object storeObject = this.ResolvePropertyValue("UserDefinedViewsStore");
						userViews.AddHandler(new RemoteViewProvider(this, storeObject));
					}
					userViews.AddHandler(JsonViewProvider.GetOrCreate(this, GetUserDefinedViewsFile()));
					if (userViews.HasAnyHandler())
					{
						viewEntries = userViews.GetDatabaseList();
					}
				}
				if (viewEntries != null)
				{
					ResultSet2 result = new ResultSet2(entries);
					foreach (ProviderEntry entry in viewEntries)
					{
						// A view database is appended only when ResultSet2.U finds no entry of
						// that name (-1). The server entry therefore stays first and duplicate
						// names are dropped.
						if (result.U(entry.GetName()) == -1)
						{
							result.r(entry);
						}
					}
					return result.U();
				}
				return entries;
			}
			return new ProviderEntry[0];
		}

		public FieldGroup[] GetTableColumns(string catalog)
		{
			string catalogName = catalog;
			// With option 153 off, a catalog for which StringUtil.vO is true falls back to the
			// server name, provided that name itself passes the same test.
			if (!GetBoolSetting((ConnectionOption)153) && StringUtil.vO(catalogName) && !StringUtil.vO(GetServerName()))
			{
				catalogName = GetServerName();
			}
			if (GetBoolSetting((ConnectionOption)159, false) || Policy.IsRealDb())
			{
				FieldGroup[] schemas = GetDialect().GetSchemas(catalogName);
				// When browsable schemas are configured, a comma-separated list is split and only
				// schemas whose alias matches an entry under StringUtil.tA are returned.
				if (!StringUtil.vO(SchemaLoader.BrowsableSchemas))
				{
					string[] browsable = StringUtil.UX(SchemaLoader.BrowsableSchemas, ",");
					CatalogCollection filtered = new CatalogCollection();
					for (int i = 0; i < schemas.Length; i++)
					{
						FieldGroup schema = schemas[i];
						for (int j = 0; j < browsable.Length; j++)
						{
							if (StringUtil.tA(browsable[j], schema.GetAlias()))
							{
								filtered.r(schema);
							}
						}
					}
					return filtered.ToArray();
				}
				return schemas;
			}
			SchemaLoader.Load(this);
			string schemaName = GetDatabaseName();
			// StringUtil.vM is applied only when SchemaLoader.UpperCaseIdentifiers is set.
			schemaName = (SchemaLoader.UpperCaseIdentifiers ? StringUtil.vM(schemaName) : schemaName);
			// The catalog or schema part is left null when the loader says not to return it.
			FieldGroup[] groups = new FieldGroup[1]
			{
				new FieldGroup((!SchemaLoader.ReturnCatalog) ? null : catalogName, (!SchemaLoader.ReturnSchema) ? null : schemaName, null)
			};
			FieldGroup[] viewGroups = null;
			if (!Policy.IsRealDb() && !StringUtil.vO(GetUserDefinedViewsFile()))
			{
				UserViewsDataContext userViews = new UserViewsDataContext(this, null);
				if (this.ResolvePropertyValue("UserDefinedViewsStore") != null)
				{
					object storeObject = this.ResolvePropertyValue("UserDefinedViewsStore");
					userViews.AddHandler(new RemoteViewProvider(this, storeObject));
				}
				userViews.AddHandler(JsonViewProvider.GetOrCreate(this, GetUserDefinedViewsFile()));
				if (userViews.HasAnyHandler())
				{
					viewGroups = userViews.GetSchemaList();
				}
			}
			if (viewGroups != null)
			{
				CatalogCollection merged = new CatalogCollection(groups);
				foreach (FieldGroup group in viewGroups)
				{
					// A view schema is added only when no existing group matches both its name and
					// its alias.
					if (merged.FindCatalogIndex(group.GetName(), group.GetAlias()) == -1)
					{
						merged.r(group);
					}
				}
				return merged.ToArray();
			}
			return groups;
		}

		/// <summary>
		/// Passes the types from GetTableTypes; GetProcedureColumns differs only by passing
		/// GetViewTypes, and GetAllTables passes null.
		/// </summary>
		public virtual ColumnKey[] GetProcedures(string catalog, string schema, string table)
		{
			TableQueryOptions queryOptions = new TableQueryOptions();
			queryOptions.d = false;
			queryOptions.X = true;
			queryOptions.W = false;
			queryOptions.G = false;
			IStringSource source = GetServiceLocator();
			return GetTableRows(catalog, schema, table, source.GetTableTypes(), queryOptions);
		}

		public virtual ColumnKey[] GetProcedureColumns(string catalog, string schema, string table)
		{
			TableQueryOptions queryOptions = new TableQueryOptions();
			queryOptions.d = false;
			queryOptions.X = true;
			queryOptions.W = false;
			queryOptions.G = false;
			IStringSource source = GetServiceLocator();
			return GetTableRows(catalog, schema, table, source.GetViewTypes(), queryOptions);
		}

		public virtual ColumnKey[] GetAllTables(string catalog, string schema, string table)
		{
			TableQueryOptions queryOptions = new TableQueryOptions();
			queryOptions.d = false;
			queryOptions.X = false;
			queryOptions.W = false;
			queryOptions.G = false;
			return GetTableRows(catalog, schema, table, null, queryOptions);
		}

		/// <summary>
		/// The option fields are set explicitly here; their effect is decided by
		/// GetColumnsForTable.
		/// </summary>
		public virtual ConnectionSettings5[] GetIndexes(string catalog, string schema, string table)
		{
			ColumnOptions columnOptions = new ColumnOptions();
			columnOptions.d = false;
			columnOptions.R = true;
			columnOptions.X = true;
			columnOptions.G = false;
			return this.GetColumnsForTable(catalog, schema, table, columnOptions);
		}

		public virtual ParameterDescriptor[] GetIndexRows(string catalog, string schema, string table)
		{
			TableOptions tableOptions = new TableOptions();
			tableOptions.t = false;
			tableOptions.L = false;
			tableOptions.g = false;
			tableOptions.p = false;
			return ReadTables(catalog, schema, table, tableOptions);
		}

		public virtual ConnectionDescriptor[] GetKeyRows(string catalog, string schema, string table)
		{
			ColumnQueryOptions queryOptions = new ColumnQueryOptions();
			return GetForeignKeys(catalog, schema, table, queryOptions);
		}

		public virtual SchemaEntry[] GetForeignKeys(string catalog, string schema, string table)
		{
			global::ProcedureOptions procedureOptions = new global::ProcedureOptions();
			procedureOptions.j = false;
			procedureOptions.x = true;
			procedureOptions.K = false;
			procedureOptions.M = false;
			return GetProcedures(catalog, schema, table, procedureOptions);
		}

		public virtual ColumnInfo2[] GetTableStatistics(string catalog, string schema, string table)
		{
			ProcedureOptions parameterOptions = new ProcedureOptions();
			parameterOptions.t = false;
			parameterOptions.r = true;
			parameterOptions.w = true;
			parameterOptions.C = false;
			return GetProcedureParameters(catalog, schema, table, parameterOptions);
		}

		public virtual ColumnInfo2[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			ProcedureOptions parameterOptions = new ProcedureOptions();
			parameterOptions.t = false;
			parameterOptions.r = true;
			parameterOptions.w = false;
			parameterOptions.C = false;
			return GetProcedureParameters(catalog, schema, table, parameterOptions);
		}

		public virtual SchemaEntry[] GetRoutineRows(string catalog, string schema, string table)
		{
			FunctionOptions2 functionOptions = new FunctionOptions2();
			functionOptions.D = false;
			functionOptions.b = true;
			functionOptions.S = false;
			return ReadFunctions(catalog, schema, table, functionOptions);
		}

		public virtual ColumnInfo2[] GetParameterRows(string catalog, string schema, string table)
		{
			FunctionOptions functionOptions = new FunctionOptions();
			functionOptions.t = false;
			functionOptions.r = true;
			functionOptions.w = false;
			return ReadFunctionParameters(catalog, schema, table, functionOptions);
		}

		public TableCatalog Query(string catalog, string schema, string table)
		{
			return QueryCore(catalog, schema, table, false);
		}

		/// <summary>
		/// Option d follows option 60 (default true). Option W is read from
		/// OperationRegistry.FormatOptions rather than this connection's properties. Any error is
		/// wrapped as a ConnectionException.
		/// </summary>
		public TableCatalog QueryCore(string catalog, string schema, string table, bool showHidden)
		{
			TableQueryOptions queryOptions = new TableQueryOptions();
			queryOptions.d = GetBoolSetting((ConnectionOption)60, true);
			queryOptions.X = showHidden;
			queryOptions.W = OperationRegistry.FormatOptions.g((ConnectionOption)131, true);
			try
			{
				IStringSource source = GetServiceLocator();
				return new TableCatalog(GetTableRows(catalog, schema, table, source.GetTableTypes(), queryOptions));
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public TableCatalog QueryOnce(string catalog, string schema, string table)
		{
			return QueryOnceCore(catalog, schema, table, false);
		}

		/// <summary>
		/// Identical to QueryCore except that it passes the view types.
		/// </summary>
		public TableCatalog QueryOnceCore(string catalog, string schema, string table, bool showHidden)
		{
			TableQueryOptions queryOptions = new TableQueryOptions();
			queryOptions.d = GetBoolSetting((ConnectionOption)60, true);
			queryOptions.X = showHidden;
			queryOptions.W = OperationRegistry.FormatOptions.g((ConnectionOption)131, true);
			try
			{
				IStringSource source = GetServiceLocator();
				return new TableCatalog(GetTableRows(catalog, schema, table, source.GetViewTypes(), queryOptions));
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public ProcedureCollection QueryEntities(string catalog, string schema, string table)
		{
			return CreateQueryResult(catalog, schema, table, false);
		}

		/// <summary>
		/// Differs from GetRowsWithoutValues only in setting w to true.
		/// </summary>
		public ParameterCollection GetRowsWithValues(string catalog, string schema, string table)
		{
			ProcedureOptions parameterOptions = new ProcedureOptions();
			parameterOptions.t = true;
			parameterOptions.r = false;
			parameterOptions.w = true;
			try
			{
				return new ParameterCollection(GetProcedureParameters(catalog, schema, table, parameterOptions));
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public ParameterCollection GetRowsWithoutValues(string catalog, string schema, string table)
		{
			ProcedureOptions parameterOptions = new ProcedureOptions();
			parameterOptions.t = true;
			parameterOptions.r = false;
			parameterOptions.w = false;
			try
			{
				return new ParameterCollection(GetProcedureParameters(catalog, schema, table, parameterOptions));
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public ColumnInfoCollection OpenReader(string catalog, string schema, string table)
		{
			return ReadColumns(catalog, schema, table, true);
		}

		/// <summary>
		/// A non-null table name is passed through DataTypeNames.Y before the lookup; a null name
		/// is passed on unchanged.
		/// </summary>
		public ColumnInfoCollection ReadColumns(string catalog, string schema, string table, bool includeHidden)
		{
			table = ((table != null) ? DataTypeNames.Y(table) : table);
			ColumnOptions columnOptions = new ColumnOptions();
			columnOptions.d = true;
			columnOptions.R = false;
			columnOptions.X = includeHidden;
			try
			{
				return new ColumnInfoCollection(this.GetColumnsForTable(catalog, schema, table, columnOptions));
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		/// <summary>
		/// A column is kept when AllowBatch is true or it carries a reference from GetCollation.
		/// Any column, key or not, whose non-empty reference lacks a dot throws: "Orders" fails
		/// while "Orders.Id" passes.
		/// </summary>
		public bpD GetKeyColumns(string catalog, string schema, string table)
		{
			ColumnInfoCollection columns = OpenReader(catalog, schema, table);
			RecordList2<ConnectionSettings5> keyColumns = new RecordList2<ConnectionSettings5>();
			for (int i = 0; i < columns.U(); i++)
			{
				ConnectionSettings5 column = columns.GetRow(i);
				bool isKey = column.AllowBatch();
				string reference = column.GetCollation();
				bool noReference = StringUtil.vO(reference);
				if (!noReference && reference.IndexOf('.') == -1)
				{
					throw ErrorFactory5.d("ConnectionException", "Reference [{0}] does not contain table name and column name.", reference);
				}
				if (isKey || !noReference)
				{
					keyColumns.Add(column);
				}
			}
			return new bpD(keyColumns.ToTypedArray(typeof(ConnectionSettings5)));
		}

		/// <summary>
		/// When no manager is stored, each call builds a new one and does not keep it.
		/// </summary>
		public BulkRowsTableManager GetSessionInfo()
		{
			return (cursorFactory != null) ? cursorFactory : new BulkRowsTableManager(this);
		}

		/// <summary>
		/// The factory is created once and reused. The cache provider name and the cache connection
		/// string are both required, and a missing one throws a CacheException.
		/// </summary>
		public ITransactionalDatabase GetCommandHandle(bool createNew)
		{
			if (cacheAdapter == null)
			{
				cacheAdapter = new DataContextFactory(this);
			}
			string providerName = GetTableMetadata().GetProviderName();
			if (StringUtil.vO(providerName))
			{
				throw ErrorFactory5.d("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.");
			}
			string cacheConnectionString = GetTableMetadata().GetConnectionString();
			if (StringUtil.vO(cacheConnectionString))
			{
				throw ErrorFactory5.d("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.");
			}
			CookieJar settings = new CookieJar();
			ReplicationOptions replication = GetServerVersion();
			UpdateNameMapping(settings, "storegmtdatetime", replication.StoreGmtDateTime.ToString());
			UpdateNameMapping(settings, "datetimestringformat", GetConnectionOption("DateTimeStringFormat"));
			UpdateNameMapping(settings, "booleanasbit", GetConnectionOption("BooleanAsBit"));
			UpdateNameMapping(settings, "ignoretypeerrors", GetConnectionOption("ignoretypeerrors"));
			UpdateNameMapping(settings, "verbosity", GetConnectionOption("Verbosity"));
			UpdateNameMapping(settings, "providername", providerName);
			UpdateNameMapping(settings, "connectionstring", cacheConnectionString);
			UpdateNameMapping(settings, "commandtimeout", replication.CommandTimeout.ToString());
			UpdateNameMapping(settings, "tablenamemaxsize", replication.ColumnNameMaxSize.ToString());
			UpdateNameMapping(settings, "replaceinvaliddateswithnull", replication.ReplaceInvalidDatesWithNull.ToString());
			UpdateNameMapping(settings, "bytespercharacter", replication.BytesPerCharacter.ToString());
			UpdateNameMapping(settings, "userconnectionid", GetUserConnectionId());
			UpdateNameMapping(settings, "storevalueascaesensitive", GetBoolSetting((ConnectionOption)27, false).ToString());
			// The identifier-case keys are written only when the replication options mark them as
			// set.
			if (replication.LowerCaseIdentifiersSet)
			{
				UpdateNameMapping(settings, "storeslowercaseidentifiers", replication.StoreLowerCaseIdentifiers.ToString());
			}
			if (replication.UpperCaseIdentifiersSet)
			{
				UpdateNameMapping(settings, "storesuppercaseidentifiers", replication.StoreUpperCaseIdentifiers.ToString());
			}
			UpdateNameMapping(settings, "schema", GetCacheSchema());
			// createNew always builds a fresh provider; otherwise the factory's GetOrCreate is
			// used.
			return (!createNew) ? cacheAdapter.GetOrCreate(providerName, settings) : cacheAdapter.CreateProviderFromName(providerName, settings);
		}

		public ConnectionProperties<string, ColumnInfoCollection> GetColumnMappings(ColumnSchemaRow node)
		{
			return LoadCache(node, GetPseudoColumns());
		}

		/// <summary>
		/// A null node gives an empty map; otherwise columns are collected from the node tree
		/// through the given filter.
		/// </summary>
		public ConnectionProperties<string, ColumnInfoCollection> LoadCache(ColumnSchemaRow node, PseudoColumnFilter filter)
		{
			if (node == null)
			{
				return new ConnectionProperties<string, ColumnInfoCollection>();
			}
			ConnectionProperties<string, ColumnInfoCollection> columns = new ConnectionProperties<string, ColumnInfoCollection>();
			AddColumnsFromNodes(node, columns, null, filter);
			return columns;
		}

		/// <summary>
		/// Created on first use and kept for the life of the connection.
		/// </summary>
		public ChangeTracker GetCursor()
		{
			if (rowCache == null)
			{
				rowCache = new ChangeTracker(this);
			}
			return rowCache;
		}

		public RecordList2<string> GetWarningMessages()
		{
			return GetValuesFor(null);
		}

		/// <summary>
		/// Returns property keys, not values. A null prefix returns every key, and a null key is
		/// always included.
		/// </summary>
		public RecordList2<string> GetValuesFor(string prefix)
		{
			RecordList2<string> values = new RecordList2<string>();
			ConnectionStringEnumerator keys = connectionProperties.Y();
			while (keys.ie())
			{
				string key = (string)keys.ib();
				if (prefix == null || key == null || StringUtil.tU(key, prefix, true))
				{
					values.Add(key);
				}
			}
			return values;
		}

		/// <summary>
		/// While closed, every name is stored. While open, only names starting with "_" are stored
		/// and all others are silently ignored. The "_modify_" prefix is stripped, so
		/// "_modify_Timeout" is stored as "Timeout" even on an open connection.
		/// </summary>
		public void SetConnectionOption(string name, string value)
		{
			if (!IsOpen() || name == null || name.StartsWith("_"))
			{
				if (name.StartsWith("_modify_"))
				{
					name = name.Substring("_modify_".Length);
				}
				SetConnectionProperty(name, value);
			}
		}

		/// <summary>
		/// Non-string values, including missing ones, come back as null.
		/// </summary>
		public string GetConnectionOption(string name)
		{
			object value = this.ResolvePropertyValue(name);
			return (!(value is string)) ? null : ((string)value);
		}

		public string GetPropertyString(string name)
		{
			object value = GetPropertyValue(name);
			return (!(value is string)) ? null : ((string)value);
		}

		/// <summary>
		/// A stored property wins over the computed "_userconnection" value. Unlike
		/// ResolvePropertyValue, there is no "_defaultlocation" fallback.
		/// </summary>
		public object GetPropertyValue(string name)
		{
			string key = StringUtil.vS(name);
			if (connectionProperties.ContainsKey(key))
			{
				return connectionProperties.j(key);
			}
			if (StringUtil.tN("_userconnection", name))
			{
				return userConnectionId;
			}
			return null;
		}

		public object ResolvePropertyValue(string name)
		{
			string key = StringUtil.vS(name);
			string location;
			if (connectionProperties.ContainsKey(key))
			{
				return connectionProperties.j(key);
			}
			if (StringUtil.tN("_userconnection", name))
			{
				return userConnectionId;
			}
			if (StringUtil.tN("_defaultlocation", name))
			{
				location = GetConnectionOption("Location");
				if (location == null || location.Length <= 0)
				{
					try
					{
						location = new PathSeparators(GetServerVersion2()).d();
					}
					catch (Exception)
					{
					}
				}
				else if (location.StartsWith("file://"))
				{
					location = StringUtil.x(location);
				}
				return location;
			}
			return null;
		}

		/// <summary>
		/// Only a DetailedException is turned into the default; any other exception propagates.
		/// </summary>
		public bool GetBoolValue(string name, bool defaultValue)
		{
			try
			{
				return StringUtil.tX(GetConnectionOption(name), defaultValue);
			}
			catch (DetailedException)
			{
				return defaultValue;
			}
		}

		public int GetIntValue(string name, int defaultValue)
		{
			try
			{
				return StringUtil.tk(GetConnectionOption(name), defaultValue);
			}
			catch (DetailedException)
			{
				return defaultValue;
			}
		}

		public void SetForceRefresh(bool value)
		{
			forceRefresh = value;
		}

		public bool GetForceRefresh()
		{
			return forceRefresh;
		}

		/// <summary>
		/// An EmbeddedScriptBase logger receives the handle directly; any other logger is
		/// reconfigured through ConfigureLogWriter.
		/// </summary>
		public void SetTransactionHandle(ILengthWriter handle)
		{
			credentials = handle;
			if (identity is EmbeddedScriptBase)
			{
				((EmbeddedScriptBase)(object)identity).SetListener(handle);
			}
			else
			{
				ConfigureLogWriter();
			}
		}

		/// <summary>
		/// Every exception is swallowed, so a logging problem never reaches the caller. The entry
		/// is decorated with the connection id, thread id and query label only after the logger
		/// accepts the level.
		/// </summary>
		public void WriteLog(int level, IStringBuilderChain entry, string message, params object[] args)
		{
			try
			{
				Logger logger = GetEventLog();
				if (logger != null && logger.ShouldLog(level, entry))
				{
					if (entry != null)
					{
						entry = entry.WithPrefix(userConnectionId).WithThreadId(StringUtil.r()).WithProcessId(queryIdLabel);
					}
					logger.Log(level, entry, message, args);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns the log label held in queryIdLabel.
		/// </summary>
		public string GetCatalogName()
		{
			return queryIdLabel;
		}

		public void SetCurrentSchema(string label)
		{
			queryIdLabel = label;
		}

		/// <summary>
		/// GetHeaderInfo runs outside the try block, so a failure to create the builder is logged
		/// there and rethrown unwrapped. Only failures of the call itself are wrapped.
		/// </summary>
		public bool CheckConnection()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				return statement.IsRoot();
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public void SetAutoCommit(bool autoCommit)
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				statement.SetAutoCommit(autoCommit);
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public void BeginTransaction()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				statement.BeginTransaction();
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public void CommitTransaction()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				statement.Commit();
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public void RollbackTransaction()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				statement.Rollback();
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public int GetTransactionState()
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				return statement.GetTransactionDepth();
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public void SetIsolationLevel(int level)
		{
			IStatementBuilder statement = GetHeaderInfo();
			try
			{
				statement.SetTimeout(level);
			}
			catch (Exception ex)
			{
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
		}

		public ProviderSettings GetSettings()
		{
			return Policy;
		}

		/// <summary>
		/// While closed, each call builds a new authenticator; while open, the stored session is
		/// returned.
		/// </summary>
		public SqlDialect GetSession()
		{
			return (!isOpen) ? CreateAuthenticator() : offlineSession;
		}

		/// <summary>
		/// Created lazily. A creation failure is logged and rethrown, and the next call tries
		/// again.
		/// </summary>
		public virtual IStatementBuilder GetHeaderInfo()
		{
			if (activeConnection == null)
			{
				try
				{
					activeConnection = CreateProtocol();
				}
				catch (Exception ex)
				{
					this.WriteLog(1, LogEntry.InfoConnectionLog, StringUtil.xB(ex));
					throw;
				}
			}
			return activeConnection;
		}

		/// <summary>
		/// The "supportenhancedsql" option decides the protocol, with option 148 (default true) as
		/// its default: true selects TypeTag.One and false selects TypeTag.Zero.
		/// </summary>
		public virtual IStatementBuilder CreateProtocol()
		{
			return CreateProtocolInstance((!GetBoolValue("supportenhancedsql", GetBoolSetting((ConnectionOption)148, true))) ? TypeTag.Zero : TypeTag.One);
		}

		/// <summary>
		/// Each call builds a new views wrapper, but every wrapper surrounds the same cached
		/// builder.
		/// </summary>
		public IStatementBuilder GetConnectionInfo()
		{
			IStatementBuilder statement = GetHeaderInfo();
			if (!Policy.IsRealDb() && !StringUtil.vO(GetUserDefinedViewsFile()))
			{
				UserViewsDataContext userViews = new UserViewsDataContext(this, statement);
				if (this.ResolvePropertyValue("UserDefinedViewsStore") != null)
				{
					object storeObject = this.ResolvePropertyValue("UserDefinedViewsStore");
					userViews.AddHandler(new RemoteViewProvider(this, storeObject));
				}
				userViews.AddHandler(JsonViewProvider.GetOrCreate(this, GetUserDefinedViewsFile()));
				statement = userViews;
			}
			return statement;
		}

		/// <summary>
		/// A type configured in the settings takes precedence over the registry. Its first public
		/// constructor with a single parameter of type IDatabase, or a type assignable to it,
		/// receives this instance; failing that, the parameterless constructor is used.
		/// GetConstructors returns constructors in no guaranteed order.
		/// </summary>
		public IStatementBuilder CreateProtocolInstance(TypeTag protocol)
		{
			Type type = GetSettings().GetValueType();
			if (type != null)
			{
				ConstructorInfo[] constructors = type.GetConstructors();
				foreach (ConstructorInfo constructorInfo in constructors)
				{
					ParameterInfo[] parameters = constructorInfo.GetParameters();
					if (parameters.Length == 1 && typeof(IDatabase).IsAssignableFrom(parameters[0].ParameterType))
					{
						return (IStatementBuilder)constructorInfo.Invoke(new object[1] { this });
					}
				}
				return (IStatementBuilder)Activator.CreateInstance(type);
			}
			return OperationRegistry.Create(this, protocol);
		}

		public string GetUserConnectionId()
		{
			return userConnectionId;
		}

		/// <summary>
		/// Each mapper is a new resolver layered over the shared root resolver.
		/// </summary>
		public FunctionResolver CreateSchemaMapper()
		{
			return new FunctionResolver((IDatabaseEx)this, batchQueue);
		}

		/// <summary>
		/// A null node returns the shared root resolver itself rather than a scoped one.
		/// </summary>
		public INodeFactory GetQueryPlan(ColumnSchemaRow node)
		{
			return (node != null) ? batchQueue.WithScope(node) : batchQueue;
		}
	}
}
