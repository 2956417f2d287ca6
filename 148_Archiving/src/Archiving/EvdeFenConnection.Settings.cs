/*
 * Holds the settings side of EvdeFenConnection: typed setting lookups, lazily built helper
 * objects, connection-string masking, command selection by allowed operations, and the open and
 * reset steps. The typed ContextKey lookups all go through GetSetting, which reads the service
 * registry's store when there is one and ConnectorSetup.DefaultSettings otherwise. SetProperty
 * writes into the properties store and calls Handle.kx() for any key that does not start with an
 * underscore. Many getters cache their result in a field on first use, and Reset clears most of
 * those fields so the next call rebuilds them. OpenConnection with initialize true loads the
 * built-in setting sections before cultures, location and user views are applied, and it sets
 * isOpen only as its last step.
 */
namespace Archiving
{
	using System;

	internal partial class EvdeFenConnection : ConnectionBase2, DbConnection2, IConnectionSource
	{
		/// <summary>
		/// Replaces Logger when it is null or equal to the LogFactory.f() instance, but only once a
		/// transport exists; otherwise the current Logger, possibly null, is returned unchanged.
		/// The connection id falls back to "NO_ID" when GetUserConnectionId returns null.
		/// </summary>
		public ConnectionLogger GetTracer()
		{
			if ((Logger == null || Logger == LogFactory.f()) && transport != null)
			{
				Logger = new LimitedMessageSource(transport, GetVerbosity(), GetUserConnectionId() == null ? "NO_ID" : GetUserConnectionId());
			}

			return Logger;
		}

		/// <summary>
		/// Built once and then reused. It takes the primary culture from connectionSettings, so it
		/// must be first called after OpenConnection has set that culture. Reset nulls the field so
		/// that it is rebuilt.
		/// </summary>
		public DataValue GetWriteCache()
		{
			if (writeCache == null)
			{
				writeCache = DataValue.A(this);
				writeCache.Tc(connectionSettings.GetCulture());
				writeCache.TG(GetTracer());
			}

			return writeCache;
		}

		/// <summary>
		/// Mirrors GetWriteCache, but it is created through DataValue.b and uses the fallback
		/// culture.
		/// </summary>
		public DataValue GetReadCache()
		{
			if (readCache == null)
			{
				readCache = DataValue.b(this);
				readCache.Tc(connectionSettings.GetFallbackCulture());
				readCache.TG(GetTracer());
			}

			return readCache;
		}

		public DataValue GetEmptyCache()
		{
			if (emptyCache == null)
			{
				emptyCache = DataValue.l.V();
			}

			return emptyCache;
		}

		public ProfileSettings GetOperationFilter()
		{
			return operationFilter;
		}

		public void AddCommand(ColumnMatch command)
		{
			commands.I(command);
		}

		/// <summary>
		/// Gives a new resolver on every call. The type stored under ContextKey.bH is created
		/// through Activator.CreateInstance, which needs a public parameterless constructor and
		/// throws if the type does not implement IColumnResolver. When no type is configured,
		/// VisitorBase is used, and both paths are bound to this connection by BY.
		/// </summary>
		public IColumnResolver CreateClientHandler()
		{
			Type resolverType = (Type)GetSetting(ContextKey.bH);
			IColumnResolver resolver = resolverType == null ? null : (IColumnResolver)System.Activator.CreateInstance(resolverType);
			if (resolver == null)
			{
				resolver = new VisitorBase();
			}

			resolver.BY(this);
			return resolver;
		}

		public IQueryRewriter GetHandler()
		{
			return handler;
		}

		public void SetHandler(IQueryRewriter value)
		{
			handler = value;
		}

		public void SetApplicationName(string name)
		{
			applicationName = name;
		}

		public void SetServerName(string name)
		{
			databaseName = name;
		}

		/// <summary>
		/// The string is cached in extraConnectionString and rebuilt only when the StringUtil.lS
		/// test on that field holds, for example after Reset sets it to null.
		/// </summary>
		public string BuildExtraConnectionString()
		{
			if (StringUtil.lS(extraConnectionString))
			{
				iWF values = new iWF();
				HtmlWriter builder = new HtmlWriter();
				ParamEnumerator keys = properties.G();
				try
				{
					// A key is kept only when one of NE, Nl or NN accepts it, or StringUtil.Nu
					// pairs it with "URL" or "URI". Its value must also be a string that does not
					// pass the StringUtil.lS test.
					while (keys.aT())
					{
						string key = (string)keys.aR();
						if (StringUtil.lS(key))
						{
							continue;
						}

						if (!NE(key) && !Nl(key) && !NN(key) && !StringUtil.Nu(key, "URL") && !StringUtil.Nu(key, "URI"))
						{
							continue;
						}

						object value = properties.e(key);
						if (!(value is string))
						{
							continue;
						}

						if (StringUtil.lS((string)value))
						{
							continue;
						}

						// Each kept pair is written as "key=value;", and the key and the value are
						// also collected in values, whose lC() result is appended after all the
						// pairs.
						builder.pF(key).pF("=").pF((string)value).pF(";");
						values.G(key);
						values.G((string)value);
					}

					extraConnectionString = builder.pF(values.lC()).ToString();
				}
				catch (Exception ex)
				{
					// Any failure while enumerating or building is rethrown wrapped with
					// ErrorCode.bb, and the cache field stays unchanged.
					throw ExceptionFactory.WrapWithOption(ex, ErrorCode.bb);
				}
			}

			return extraConnectionString;
		}

		public ISchemaLister GetRowFetcher()
		{
			return rowFetcher;
		}

		public CacheBase GetTranslator()
		{
			if (translator == null)
			{
				translator = new ThreadSafeCache(GetTracer());
			}

			return translator;
		}

		/// <summary>
		/// Created once. The first two values both read ContextKey.bc, so they differ only in their
		/// default when that key has no string value.
		/// </summary>
		public Settings GetConnectionInfo()
		{
			if (connectionInfo == null)
			{
				string first = GetStringSettingOr(ContextKey.bc, AggregateCall.R.k);
				string second = GetStringSettingOr(ContextKey.bc, CommandParameter.C.i);
				string third = GetStringSettingOr(ContextKey.ca, null);
				string fourth = GetStringSettingOr(ContextKey.cb, null);
				connectionInfo = new Settings(first, second, third, fourth);
			}

			return connectionInfo;
		}

		public EvaluationContext GetMetadata()
		{
			if (metadata == null)
			{
				metadata = new CommandCursor(this, null, null);
			}

			return metadata;
		}

		public NormalizationRules GetColumnFilter()
		{
			string[] array = (string[])GetSetting(ContextKey.bM);
			return NormalizationRules.j(array);
		}

		public Pq GetDefaultSettings()
		{
			return ExpressionBuilder.d;
		}

		internal ConnectionHandle GetOptions()
		{
			Handle.BT(this);
			return Handle;
		}

		public sU GetSessionState()
		{
			return this.Context;
		}

		/// <summary>
		/// The format pattern is set only when both the prefix and the suffix are non-null, so "["
		/// and "]" give "[{0}]". When either one is missing, the cached object keeps whatever
		/// format MetadataCache.m.H() gave it.
		/// </summary>
		public MetadataCache GetSeparatorFormatter()
		{
			if (Cache == null)
			{
				Cache = MetadataCache.m.H();
				string prefix = GetStringSettingOr(ContextKey.aD, null);
				string suffix = GetStringSettingOr(ContextKey.aC, null);
				if (prefix != null && suffix != null)
				{
					Cache.e(prefix + "{0}" + suffix);
				}
			}

			return Cache;
		}

		/// <summary>
		/// Falls back to 15 when the lookup or ConfigParser.ParseInt32 throws, because every
		/// exception is swallowed.
		/// </summary>
		public int GetTimeout()
		{
			int timeout = 15;
			try
			{
				timeout = ConfigParser.ParseInt32(GetStringProperty("Timeout"));
			}
			catch (Exception)
			{
			}

			return timeout;
		}

		/// <summary>
		/// Never returns null. The value is "" when the setting fails the StringUtil.lS test or
		/// when StringUtil.Ni yields null, and the StringUtil.Ra step runs only for a "file"
		/// scheme.
		/// </summary>
		public string GetLocation()
		{
			string location = GetStringSetting("Location");

			if (StringUtil.lS(location))
			{
				return "";
			}

			string scheme = StringUtil.Nm(location);
			if (StringUtil.Nu("file", scheme))
			{
				location = StringUtil.Ra(location);
			}

			location = StringUtil.Ni(location);
			return location == null ? "" : location;
		}

		/// <summary>
		/// The result is cached in configPath. When no location is available it is left null, so
		/// the lookup runs again on the next call, and Reset also clears it.
		/// </summary>
		public string GetUserViewsPath()
		{
			if (configPath == null)
			{
				configPath = GetStringSetting("UserDefinedViews");
				if (StringUtil.lS(configPath))
				{
					string location = GetLocation();
					if (StringUtil.lS(location))
					{
						configPath = null;
					}
					else
					{
						configPath = StringUtil.I(location, "UserDefinedViews.json");
					}
				}
			}

			return configPath;
		}

		/// <summary>
		/// Handle.BT(this) runs before Handle.biu is read, and an unset value counts as false.
		/// </summary>
		public bool HasCachedFlag()
		{
			Handle.BT(this);
			return Handle.biu != null ? Handle.biu.Value : false;
		}

		/// <summary>
		/// Any exception gives 1. Because validate is false here, the throw for an invalid value is
		/// never reached from this path.
		/// </summary>
		public int GetVerbosity()
		{
			try
			{
				return ResolveVerbosity(false);
			}
			catch (Exception)
			{
				return 1;
			}
		}

		/// <summary>
		/// The result is stored in Handle.T, so the environment and setting lookups run only until
		/// that field is filled. The parsed value is clamped to the range 1 to 5: 7 becomes 5, 0 or
		/// -2 become 1, and 3 stays 3.
		/// </summary>
		private int ResolveVerbosity(bool validate)
		{
			if (Handle.T == null)
			{
				// The EVDEFEN_LOG_VERBOSITY environment variable takes precedence, and the
				// Verbosity setting is consulted only when it is empty.
				string verbosity = ConnectionFactory3.P("EVDEFEN_LOG_VERBOSITY", null, null);
				if (StringUtil.lS(verbosity))
				{
					verbosity = GetStringSetting("Verbosity");
				}

				if (validate && !StringUtil.lS(verbosity) && !StringUtil.Ta(verbosity))
				{
					throw ErrorFactory3.q(ErrorCode.bb, 327683, "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", verbosity);
				}

				Handle.T = new int?(Math.Min(Math.Max(StringUtil.Nc(verbosity, 1), 1), 5));
			}

			return Handle.T.Value;
		}

		public bool IsSecondaryFlagSet()
		{
			Handle.BT(this);
			return Handle.bit != null ? Handle.bit.Value : false;
		}

		public ConnectionOptions CreateCommandBuilder()
		{
			return new ConnectionOptions(this);
		}

		/// <summary>
		/// Compares exact Type objects, so a subtype or an interface not listed here returns null.
		/// A missing registry also returns null.
		/// </summary>
		public object GetServiceByType(Type serviceType)
		{
			if (serviceRegistry == null)
			{
				return null;
			}

			if (serviceType == typeof(zM))
			{
				return serviceRegistry.bjc;
			}

			if (serviceType == typeof(iWO))
			{
				return serviceRegistry.m;
			}

			if (serviceType == typeof(ICacheStore))
			{
				return serviceRegistry.bjd;
			}

			if (serviceType == typeof(iTq))
			{
				return serviceRegistry.Y;
			}

			if (serviceType == typeof(TableListBase))
			{
				return serviceRegistry.e;
			}

			if (serviceType == typeof(ikC))
			{
				return serviceRegistry.C;
			}

			if (serviceType == typeof(zl))
			{
				return serviceRegistry.R;
			}

			return null;
		}

		/// <summary>
		/// Does nothing when GetLoggerChain finds no hooks.
		/// </summary>
		public void FlushLoggers()
		{
			IProviderHooks hooks = GetLoggerChain();
			if (hooks != null)
			{
				hooks.kC();
			}
		}

		/// <summary>
		/// The catalog and schema fall back to GetCatalog and GetSchema based on the StringUtil.lS
		/// test before the object name is built.
		/// </summary>
		public void AddFilter(string catalog, string schema, string table)
		{
			string catalogName = StringUtil.lS(catalog) ? GetCatalog() : catalog;
			string schemaName = StringUtil.lS(schema) ? GetSchema() : schema;
			IProviderHooks hooks = GetLoggerChain();
			if (hooks != null)
			{
				hooks.BR(ObjectName.O(catalogName, schemaName, table).QT());
			}
		}

		/// <summary>
		/// Walks the chain from lP() through WT() until null. An ihG node contributes its X()
		/// result, and because that check runs first, a node that is both ihG and IProviderHooks is
		/// added only through X(). An empty chain gives null instead of an empty wrapper.
		/// </summary>
		public IProviderHooks GetLoggerChain()
		{
			ConnectionCore current = lP();
			ItemList2<IProviderHooks> chain = new ItemList2<IProviderHooks>();
			while (current != null)
			{
				if (current is ihG)
				{
					chain.Add(((ihG)current).X());
				}
				else if (current is IProviderHooks)
				{
					chain.Add((IProviderHooks)current);
				}

				current = current.WT();
			}

			if (chain.GetLength() == 0)
			{
				return null;
			}

			return new EvdeFenConnection.LoggerChain(chain);
		}

		public zM GetRegisteredMapper()
		{
			if (serviceRegistry == null)
			{
				return null;
			}

			return serviceRegistry.bjc;
		}

		public iTq GetRegisteredConverter()
		{
			if (serviceRegistry == null)
			{
				return null;
			}

			return serviceRegistry.Y;
		}

		public qy GetRegisteredFactory()
		{
			if (serviceRegistry == null)
			{
				return null;
			}

			return serviceRegistry.U;
		}

		/// <summary>
		/// When ContextKey.aS is set, or when the schema is null, "MySQL" or the
		/// CustomizedDefaultSchemaName setting as judged by StringUtil.Nu, the plain location is
		/// returned. Only other schemas go through StringUtil.dl with the location.
		/// </summary>
		public string GetDefaultSchema()
		{
			if (GetBoolSetting(ContextKey.aS))
			{
				return GetLocation();
			}

			string schema = GetSchema();
			if (schema == null || StringUtil.Nu(schema, "MySQL") || StringUtil.Nu(schema, GetStringSetting("CustomizedDefaultSchemaName")))
			{
				return GetLocation();
			}

			return StringUtil.dl(GetLocation(), schema, false);
		}

		/// <summary>
		/// Returns "" unless ContextKey.av is set. A non-empty "schema" setting wins. Otherwise the
		/// profile value is used, and a profile that passes the ".apip" test goes through Rx and
		/// WE, with any exception there falling back to the raw profile.
		/// </summary>
		internal string GetProfileSchema()
		{
			if (!GetBoolSetting(ContextKey.av))
			{
				return "";
			}

			string schema = GetStringSetting("schema");
			if (schema == null || schema.Length <= 0)
			{
				string profile = GetStringSetting("profile");
				if (StringUtil.dF(profile, ".apip", true))
				{
					try
					{
						schema = StringUtil.WE(StringUtil.Rx(profile), ".apip", "");
					}
					catch (Exception)
					{
						schema = profile;
					}
				}
				else
				{
					schema = profile;
				}
			}

			return schema;
		}

		/// <summary>
		/// Calls Handle.BT(this) first and turns a null override into "", so callers never see
		/// null.
		/// </summary>
		internal string GetCatalogOverride()
		{
			Handle.BT(this);
			return Handle.bir == null ? "" : Handle.bir;
		}

		public string GetSchemaOverride()
		{
			Handle.BT(this);
			return Handle.bis == null ? "" : Handle.bis;
		}

		public bool IsUpperCaseIdentifiers()
		{
			return GetBoolSetting("UpperCaseIdentifiers", false);
		}

		/// <summary>
		/// The sections are applied in the order other, applicationsettings, profilesettings. A key
		/// that repeats in a later section is therefore passed to SetProperty last.
		/// </summary>
		internal void LoadBuiltinSettings()
		{
			if (properties.ContainsKey("other"))
			{
				LoadSettingsSection((string)properties.e("other"));
			}

			if (properties.ContainsKey("applicationsettings"))
			{
				LoadSettingsSection((string)properties.e("applicationsettings"));
			}

			if (properties.ContainsKey("profilesettings"))
			{
				LoadSettingsSection((string)properties.e("profilesettings"));
			}
		}

		/// <summary>
		/// Each parsed value is cast to string, so a non-string value throws InvalidCastException.
		/// Each key goes through SetProperty, which normalizes it.
		/// </summary>
		internal void LoadSettingsSection(string settings)
		{
			ConnectionSettings parsed = ConnectionFactory3.M(settings);
			ParamEnumerator keys = parsed.aS();
			while (keys.aT())
			{
				string key = (string)keys.aR();
				SetProperty(key, (string)parsed.O(key));
			}
		}

		internal string GetVersionTag()
		{
			return versionTag;
		}

		/// <summary>
		/// Variables that fail the StringUtil.lS test are not logged. The others are written at
		/// level 1 as name=value.
		/// </summary>
		public void LogEnvironmentVariable(string name)
		{
			string value = ConnectionFactory3.P(name, null, null);
			if (StringUtil.lS(value))
			{
				return;
			}

			WriteLog(1, LogEntry.InfoConnection, MessageTemplates.Format("Environment Variable: {0}={1}", name, value), new object[0]);
		}

		public string GetLoggableConnectionString()
		{
			EvdeFenConnection.ConnectionStringBuilder builder = new EvdeFenConnection.ConnectionStringBuilder(this);
			int flags = 8193;
			builder.V(flags);
			return builder.j();
		}

		public string GetDefaultMaskedString()
		{
			return MaskConnectionString(null);
		}

		/// <summary>
		/// When HideConnectionStringInLog is true, only the fixed placeholder is returned and no
		/// builder is created.
		/// </summary>
		public string MaskConnectionString(string connectionString)
		{
			bool hideAll = GetBoolSetting("HideConnectionStringInLog", false);
			if (hideAll)
			{
				return "***connection string masked***";
			}

			// With masking on, which is the default, four bits are added to the base flags, so
			// 8449 becomes 13617. A null connectionString selects the builder constructor that
			// takes only the connection.
			bool maskSensitive = GetBoolSetting("MaskSensitiveConnectionProperties", true);
			int flags = 8449;
			if (maskSensitive)
			{
				flags |= 32;
				flags |= 16;
				flags |= 1024;
				flags |= 4096;
			}

			EvdeFenConnection.ConnectionStringBuilder builder;
			if (connectionString == null)
			{
				builder = new EvdeFenConnection.ConnectionStringBuilder(this);
			}
			else
			{
				builder = new EvdeFenConnection.ConnectionStringBuilder(this, connectionString);
			}

			builder.V(flags);
			return builder.j();
		}

		/// <summary>
		/// When initiateoauth is "OFF" according to StringUtil.Nu, every key from
		/// DriverSettings.GetEmptyKeys is also passed to the builder's n method before the string
		/// is produced.
		/// </summary>
		public string GetSensitiveKeyMask()
		{
			EvdeFenConnection.ConnectionStringBuilder builder = new EvdeFenConnection.ConnectionStringBuilder(this);
			int flags = 2817;
			builder.V(flags);
			if (StringUtil.Nu("OFF", GetStringSetting("initiateoauth")))
			{
				string[] keys = DriverSettings.GetEmptyKeys();
				for (int i = 0; i < keys.Length; i++)
				{
					string key = keys[i];
					builder.n(key);
				}
			}

			return builder.j();
		}

		public string GetSessionText()
		{
			return Context.Ri();
		}

		/// <summary>
		/// Appends the results of t and then O to one collection. Any exception from either call is
		/// rethrown wrapped with ErrorCode.bh. ContextKey.aN defaults to true when it is unset or
		/// not a bool.
		/// </summary>
		public TableCollection GetCombinedMetadata(string catalog, string schema, string table, bool enabled)
		{
			TableOptions options = new TableOptions();
			options.A = GetBoolSettingOr(ContextKey.aN, true);
			options.w = enabled;
			options.m = false;
			options.f = true;
			try
			{
				TableCollection tables = new TableCollection();
				tables.X(t(catalog, schema, table, options));
				tables.X(O(catalog, schema, table, options));
				return tables;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.bh);
			}
		}

		public ColumnCollection CreateSchemaTable(string catalog, string schema, string table, bool first, bool second)
		{
			ColumnOptions options = new ColumnOptions();
			options.g = first;
			options.K = second;
			options.a = false;
			try
			{
				return new ColumnCollection(w(catalog, schema, table, options));
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.bh);
			}
		}

		/// <summary>
		/// Every typed ContextKey getter below goes through here. The registry's store m is
		/// preferred, and ConnectorSetup.DefaultSettings is used when there is no registry or the
		/// registry has no store.
		/// </summary>
		public object GetSetting(ContextKey key)
		{
			iWO store = serviceRegistry == null ? null : serviceRegistry.m;
			if (store != null)
			{
				return store.QY(key);
			}
			else
			{
				return ConnectorSetup.DefaultSettings.r(key);
			}
		}

		public string GetStringSetting(ContextKey key)
		{
			return GetStringSettingOr(key, "");
		}

		/// <summary>
		/// A string[] value goes through StringUtil.WR with a comma, and any other type, including
		/// null, gives defaultValue.
		/// </summary>
		public string GetStringSettingOr(ContextKey key, string defaultValue)
		{
			object value = GetSetting(key);
			if (value is string)
			{
				return (string)value;
			}
			else
			{
				if (value is string[])
				{
					return StringUtil.WR(",", (string[])value, true);
				}
				else
				{
					return defaultValue;
				}
			}
		}

		/// <summary>
		/// A new empty array is created on each call that misses, so callers may change it without
		/// affecting later calls.
		/// </summary>
		public string[] GetStringArraySetting(ContextKey key)
		{
			return GetStringArrayOr(key, new string[] { });
		}

		public string[] GetStringArrayOr(ContextKey key, string[] defaultValue)
		{
			object value = GetSetting(key);
			if (value is string[])
			{
				return (string[])value;
			}
			else
			{
				return defaultValue;
			}
		}

		public bool GetBoolSetting(ContextKey key)
		{
			return GetBoolSettingOr(key, false);
		}

		/// <summary>
		/// A value of the wrong type counts as missing: an int stored under the key still gives
		/// defaultValue.
		/// </summary>
		public bool GetBoolSettingOr(ContextKey key, bool defaultValue)
		{
			object value = GetSetting(key);
			if (value is bool)
			{
				return (bool)value;
			}
			else
			{
				return defaultValue;
			}
		}

		public int GetIntSettingOr(ContextKey key, int defaultValue)
		{
			object value = GetSetting(key);
			if (value is int)
			{
				return (int)value;
			}
			else
			{
				return defaultValue;
			}
		}

		public object GetRawSetting(ContextKey key)
		{
			object o = GetSetting(key);
			return o;
		}

		/// <summary>
		/// Unlike the typed getters, only null falls back. A value of any type is returned as it
		/// is.
		/// </summary>
		public object GetSettingOr(ContextKey key, object defaultValue)
		{
			object value = GetSetting(key);
			if (value == null)
			{
				return defaultValue;
			}
			else
			{
				return value;
			}
		}

		public KeyedStore<string, string> GetCustomProperties()
		{
			if (operationFilter != null)
			{
				return operationFilter.lk();
			}

			return null;
		}

		/// <summary>
		/// The keyword set is built once under SyncRoot with double-checked locking, so concurrent
		/// first callers build it only once. Reset does not clear ResultCache, so the set persists
		/// for the life of the object.
		/// </summary>
		public bool IsBulkOperationEnabled(string key)
		{
			if (ResultCache == null)
			{
				lock (SyncRoot)
				{
					if (ResultCache == null)
					{
						KeyedStore<string, bool> keywords = new KeyedStore<string, bool>();
						string[] names = StringUtil.dT(DriverSettings.GetKeywordList(), true, ",", true);
						if (names != null)
						{
							foreach (string name in names)
							{
								keywords.e(name, true);
							}
						}

						ResultCache = keywords;
					}
				}
			}

			return ResultCache.ContainsKey(key);
		}

		public bool IsInternalHost(string host)
		{
			return StringUtil.NQ(DriverSettings.GetOperators(), host);
		}

		public EvdeFenConnection GetSelf()
		{
			return this;
		}

		/// <summary>
		/// The operation flag is checked before any command type is chosen, so a disallowed
		/// statement throws without building anything. A SelectStatement needs Bit2 and is matched
		/// with BULK_UPDATE, and an UpdateStatement needs Bit3 and is matched with BULK_UPSERT.
		/// Statement types outside these four skip the check.
		/// </summary>
		public BatchCommand CreateCommand(SqlStatement2 statement)
		{
			if (statement is InsertStatement2)
			{
				if (!HasOperationFlag(OperationFlags.Bit1))
				{
					throw ErrorFactory3.I(ErrorCode.bq, "The provider does not allow the \"{0}\" operation.", "INSERT");
				}
			}
			else if (statement is SelectStatement)
			{
				if (!HasOperationFlag(OperationFlags.Bit2))
				{
					throw ErrorFactory3.I(ErrorCode.bq, "The provider does not allow the \"{0}\" operation.", "UPDATE");
				}
			}
			else if (statement is DeleteStatement)
			{
				if (!HasOperationFlag(OperationFlags.Bit4))
				{
					throw ErrorFactory3.I(ErrorCode.bq, "The provider does not allow the \"{0}\" operation.", "DELETE");
				}
			}
			else if (statement is UpdateStatement)
			{
				if (!HasOperationFlag(OperationFlags.Bit3))
				{
					throw ErrorFactory3.I(ErrorCode.bq, "The provider does not allow the \"{0}\" operation.", "UPSERT");
				}
			}

			BatchCommand command;

			// The "General" mode always uses iTs and never asks for supported operations.
			// Otherwise a statement gets iUW only when GetSupportedOperations lists its BULK_
			// name, and iUd in every other case, including a null or empty list.
			if (StringUtil.Nu("General", GetStringSetting(ContextKey.O)))
			{
				command = new iTs(this);
			}
			else
			{
				string[] operations = GetSupportedOperations(statement);
				bool useBulk = false;
				if (operations != null && operations.Length > 0)
				{
					if (statement is InsertStatement2)
					{
						if (StringUtil.NQ(operations, "BULK_INSERT"))
						{
							useBulk = true;
						}
					}
					else if (statement is SelectStatement)
					{
						if (StringUtil.NQ(operations, "BULK_UPDATE"))
						{
							useBulk = true;
						}
					}
					else if (statement is DeleteStatement)
					{
						if (StringUtil.NQ(operations, "BULK_DELETE"))
						{
							useBulk = true;
						}
					}
					else if (statement is UpdateStatement)
					{
						if (StringUtil.NQ(operations, "BULK_UPSERT"))
						{
							useBulk = true;
						}
					}
				}

				if (useBulk)
				{
					command = new iUW(this);
				}
				else
				{
					command = new iUd(this);
				}
			}

			// Only commands that are iUk get the two ValueHelper.hT values, at indexes 1 and 2.
			if (command is iUk)
			{
				((iUk)command).hR(1, ValueHelper.hT(this, 1));
				((iUk)command).hR(2, ValueHelper.hT(this, 2));
			}

			return command;
		}

		/// <summary>
		/// With a registered factory, the result is null when the statement or its target name is
		/// null. The target's catalog and schema are replaced by the values of the settings named
		/// by ContextKey.bG and bT when they fail the StringUtil.lS test, and a qO factory gets the
		/// connection and the statement as well.
		/// </summary>
		public string[] GetSupportedOperations(SqlStatement2 statement)
		{
			string[] operations = null;
			qy factory = GetRegisteredFactory();

			if (factory != null)
			{
				if (statement != null && statement.NN() != null)
				{
					ObjectName target = statement.NN();
					string catalog = target.V();
					if (StringUtil.lS(catalog))
					{
						string catalogKey = GetStringSettingOr(ContextKey.bG, null);
						if (!StringUtil.lS(catalogKey))
						{
							catalog = GetStringSetting(catalogKey);
						}
					}

					string schema = target.n();
					if (StringUtil.lS(schema))
					{
						string schemaKey = GetStringSettingOr(ContextKey.bT, null);
						if (!StringUtil.lS(schemaKey))
						{
							schema = GetStringSetting(schemaKey);
						}
					}

					if (factory is qO)
					{
						operations = ((qO)factory).dR(this, statement, catalog, schema, target.H());
					}
					else
					{
						operations = factory.ii(catalog, schema, target.H());
					}
				}
			}
			else
			{
				// Without a factory, the list comes from the driver keyword set. It may be empty,
				// and it is never null.
				ItemList2<string> list = new ItemList2<string>();
				if (IsBulkOperationEnabled("bulkinsert"))
				{
					list.Add("BULK_INSERT");
				}

				if (IsBulkOperationEnabled("bulkupdate"))
				{
					list.Add("BULK_UPDATE");
				}

				if (IsBulkOperationEnabled("bulkdelete"))
				{
					list.Add("BULK_DELETE");
				}

				if (IsBulkOperationEnabled("bulkupsert"))
				{
					list.Add("BULK_UPSERT");
				}

				operations = list.ToArray();
			}

			return operations;
		}

		public uint GetOperationFlags()
		{
			return allowedOperations;
		}

		/// <summary>
		/// Every bit of flag must be allowed: with allowed bits 0101, flag 0100 gives true and 0110
		/// gives false. A zero flag is always true, and after Reset, which sets all bits, every
		/// flag passes.
		/// </summary>
		public bool HasOperationFlag(uint flag)
		{
			return (allowedOperations & flag) == flag;
		}

		/// <summary>
		/// A null list skips the check. Each comma-separated name is mapped through
		/// ConnectionFactory3.s with AllBits as its fallback, and the first one that is not allowed
		/// throws with operationName rather than the individual name.
		/// </summary>
		public void ValidateOperations(string operations, string operationName)
		{
			if (operations != null)
			{
				string[] names = StringUtil.WI(operations, ",");
				foreach (string name in names)
				{
					uint flag = ConnectionFactory3.s(name, OperationFlags.AllBits);
					if (!HasOperationFlag(flag))
					{
						throw ErrorFactory3.I(ErrorCode.bb, "The provider does not allow the \"{0}\" operation.", operationName);
					}
				}
			}
		}

		/// <summary>
		/// Parsed once from the PseudoColumns setting and cleared by Reset.
		/// </summary>
		public global::ColumnFilter GetPseudoColumnSet()
		{
			if (pseudoColumnSet == null)
			{
				string columns = GetStringSetting("PseudoColumns");
				pseudoColumnSet = global::ColumnFilter.j(columns);
			}

			return pseudoColumnSet;
		}

		public void SetLogger(IConnectionSource source)
		{
			logger = source;
		}

		/// <summary>
		/// Drops the message when no source has been set through SetLogger.
		/// </summary>
		public void LogMessage(string message, int level, string category, bool flag)
		{
			if (logger != null)
			{
				logger.LogMessage(message, level, category, flag);
			}
		}

		public ValueMode GetMetadataReaderA()
		{
			return emptyValueMode;
		}

		public ValueMode GetMetadataReaderB()
		{
			return columnMapper;
		}

		/// <summary>
		/// Label and cachedLocation are filled lazily on the first call and are cleared again by
		/// Reset.
		/// </summary>
		internal bool MatchesUserView(string catalog, string schema)
		{
			if (StringUtil.lS(Label))
			{
				Label = GetStringSetting("CustomizedDefaultCatalogName");
				if (StringUtil.lS(Label))
				{
					Label = "EvdeFen";
				}
			}

			if (StringUtil.lS(cachedLocation))
			{
				cachedLocation = GetStringSetting("UserViewsSchemaName");
				if (StringUtil.lS(cachedLocation))
				{
					cachedLocation = "UserViews";
				}
			}

			// A null catalog matches any catalog, while the schema must always match. The defaults
			// are "EvdeFen" and "UserViews" when nothing is configured.
			return (catalog == null || StringUtil.Nu(catalog, Label)) && StringUtil.Nu(schema, cachedLocation);
		}

		/// <summary>
		/// When HasCachedFlag is true, the built-in list is passed as the second argument to
		/// DefaultSettings.y under ContextKey.cw, and its result is returned instead.
		/// </summary>
		internal string GetReservedWords()
		{
			string words = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			if (HasCachedFlag())
			{
				words = ConnectorSetup.DefaultSettings.y(ContextKey.cw, words);
			}

			return words;
		}

		/// <summary>
		/// When ShowAPICallColumn is false, the field is returned as it is, which is null unless it
		/// was loaded earlier. The columns are parsed only when sys_extensionColumns.rsd is found
		/// and has rows; otherwise the field stays null and the load is retried on the next call.
		/// </summary>
		public ColumnCollection GetExtensionColumns()
		{
			if (!GetBoolSetting("ShowAPICallColumn", false))
			{
				return extensionColumns;
			}

			if (extensionColumns == null)
			{
				MetadataStore store = ly();
				RequestInfo2 info = store.X("sys_extensionColumns.rsd");
				if (info != null)
				{
					ItemList2<IConfigSource> rows = store.I(info);
					if (rows.GetLength() > 0)
					{
						extensionColumns = MetadataHelpers.ParseResultColumns(rows, this);
					}
				}
			}

			return extensionColumns;
		}

		/// <summary>
		/// options.H comes straight from DefaultSettings with true as its fallback, bypassing the
		/// registry store. Failures are wrapped with ErrorCode.bh.
		/// </summary>
		public ProcedureCollection CreateRowSet(string catalog, string schema, string procedure, bool enabled)
		{
			ProcedureOptions options = new ProcedureOptions();
			options.v = enabled;
			options.O = false;
			options.H = ConnectorSetup.DefaultSettings.n(ContextKey.cp, true);
			try
			{
				return new ProcedureCollection(f(catalog, schema, procedure, options));
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.WrapWithOption(ex, ErrorCode.bh);
			}
		}

		/// <summary>
		/// Gives null instead of a value that passes the StringUtil.lS test, and GetCacheSchema
		/// does the same.
		/// </summary>
		public string GetCacheCatalog()
		{
			string value = GetStringSetting("cachecatalog");
			return StringUtil.lS(value) ? null : value;
		}

		public string GetCacheSchema()
		{
			string value = GetStringSetting("cacheschema");
			return StringUtil.lS(value) ? null : value;
		}

		/// <summary>
		/// Telemetry is sent through productSettings before any state is cleared, and the metadata
		/// cache, context and helper objects are cleared before their fields are nulled. The
		/// properties store is replaced rather than emptied, and allowedOperations goes back to
		/// uint.MaxValue, so every operation flag passes again.
		/// </summary>
		internal void Reset()
		{
			if (!CreateCommandBuilder().IsTelemetryDisabled())
			{
				ProductSettings productSettings = DriverSettings.GetProductSettings();
				if (productSettings != null)
				{
					productSettings.b(this, 3);
				}
			}

			ResultSet metadataCache = GetMetadataCache();
			metadataCache.Z();
			this.Context.kz();
			if (translator != null)
			{
				translator.lQ();
			}

			if (cacheDriver != null)
			{
				cacheDriver.n();
			}

			if (operationFilter != null)
			{
				operationFilter.lT();
			}

			if (connectionState != null)
			{
				connectionState.kx();
			}

			if (tokenStore is xC)
			{
				((xC)tokenStore).kx();
			}

			iPT.M(this);
			properties = new KeyedStore<string, object>();
			pseudoColumnSet = null;
			extraConnectionString = null;
			isOpen = false;
			Connection = null;
			connectionState = null;
			writeCache = null;
			readCache = null;
			emptyCache = null;
			cacheDriver = null;
			allowedOperations = uint.MaxValue;
			ConnectionEvents = null;
			catalogOverride = null;
			defaultSchema = null;
			configPath = null;
			hiddenProperties = null;
			Properties = null;
			Label = null;
			cachedLocation = null;
			tokenStore = null;
		}

		public virtual iiV CreateTransport()
		{
			return new ExecutionPlanner();
		}

		/// <summary>
		/// Returns early for an "http" scheme without writing the Location property. Otherwise
		/// isDefault holds only when the location equals the normalized DefaultLocation driver
		/// property, and a throw from the Td call on that path blanks the location.
		/// </summary>
		internal void ApplyLocation()
		{
			string location = GetLocation();
			string scheme = StringUtil.Nm(location);
			if (StringUtil.Nu("http", scheme))
			{
				return;
			}

			bool isDefault = false;
			string defaultLocation = DriverSettings.GetDriverProperty("DefaultLocation");
			defaultLocation = StringUtil.Ni(defaultLocation);
			if (!StringUtil.lS(location) && location.Equals(defaultLocation))
			{
				isDefault = true;
			}

			if (isDefault && !StringUtil.TW(location))
			{
				try
				{
					StringUtil.Td(defaultLocation);
				}
				catch (Exception)
				{
					location = "";
				}
			}

			// Writing Location goes through SetProperty, which also calls Handle.kx().
			// GetDefaultSchema is read after the write so that it sees the updated location.
			SetProperty("Location", location);
			string defaultSchemaPath = GetDefaultSchema();
			bool useSchemaPath = GetBoolSetting(ContextKey.av) && !StringUtil.NT(defaultSchemaPath, location);
			if (!StringUtil.lS(location) && !StringUtil.TW(StringUtil.Tu(useSchemaPath ? defaultSchemaPath : location)) && isDefault)
			{
				StringUtil.Td(StringUtil.Tu(useSchemaPath ? defaultSchemaPath : location));
			}
		}

		/// <summary>
		/// Throws ErrorCode.bb when the user views path is non-null, StringUtil.TW accepts it and
		/// HasCachedFlag is true.
		/// </summary>
		internal void ValidateUserViews()
		{
			string path = GetUserViewsPath();
			if (path != null && StringUtil.TW(path) && HasCachedFlag())
			{
				throw ErrorFactory3.I(ErrorCode.bb, "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", path);
			}
		}

		/// <summary>
		/// With initialize false, only lQ() runs. The built-in sections are loaded first so that
		/// every later step sees them, and both cultures are set before anything builds the read or
		/// write caches. isOpen is set only after every step succeeds, so a throw partway leaves it
		/// false.
		/// </summary>
		private void OpenConnection(bool initialize)
		{
			lQ();
			if (initialize)
			{
				LoadBuiltinSettings();
				if (GetBoolSetting("EnableFIPSMode", false))
				{
					DriverSettings.EnableFipsMode();
				}

				connectionSettings.SetCulture(iy());
				connectionSettings.SetFallbackCulture(@if());
				ApplyLocation();
				ValidateUserViews();
				lV();
				ln();
				lK();
				connectionState = new EvdeFenConnection.ConnectionState(this);
				Context.kv();
				commands.V();
				connectionHandle = lO();
				lS();
				lE();
				iO();
				iw();
				lU();
				lX();
				iK();
				// TransportConnectOnOpen defaults to true, and setting it to false skips li() and
				// it().
				if (GetBoolSetting("TransportConnectOnOpen", true))
				{
					li();
					it();
				}

				lH();
				lm();
				isOpen = true;
			}
		}

		public void SetProperties(ConnectionSettings settings)
		{
			Properties = settings;
		}

		/// <summary>
		/// The key is normalized through StringUtil.li and then keyCleanupPattern, while the uid,
		/// user, pwd and password checks compare the raw name exactly. A null value stores nothing,
		/// but Handle.kx() still runs for keys that do not start with "_".
		/// </summary>
		public void SetProperty(string name, object value)
		{
			string key = StringUtil.li(name);
			key = keyCleanupPattern.Replace(key, string.Empty);
			if (value != null)
			{
				string catalogKey = GetStringSetting(ContextKey.bG);
				string schemaKey = GetStringSetting(ContextKey.bT);
				// When the key matches the setting named by ContextKey.bG or bT, the value is also
				// stored under "catalog" or "schema", and the general branch below still stores it
				// under its own key.
				if (!StringUtil.lS(catalogKey) && StringUtil.Nu(key, catalogKey))
				{
					properties.e("catalog", value);
				}
				else if (!StringUtil.lS(schemaKey) && StringUtil.Nu(key, schemaKey))
				{
					properties.e("schema", value);
				}

				// Empty-string user or password values are ignored. Other values are stored both
				// under the canonical name and under the name as given.
				if (name.Equals("uid") || name.Equals("user"))
				{
					if (!"".Equals(value))
					{
						properties.e("user", value);
						properties.e(name, value);
					}
				}
				else if (name.Equals("pwd") || name.Equals("password"))
				{
					if (!"".Equals(value))
					{
						properties.e("password", value);
						properties.e(name, value);
					}
				}
				else
				{
					properties.e(key, value);
				}
			}

			if (!key.StartsWith("_"))
			{
				Handle.kx();
			}
		}

		/// <summary>
		/// The secret key list is checked first. After that, operationFilter decides when it
		/// exists, and with no filter the answer is false.
		/// </summary>
		public virtual bool IsReadOnlyKey(string key)
		{
			string[] secretKeys = DriverSettings.GetSecretKeys();
			for (int i = 0; i < secretKeys.Length; i++)
			{
				if (StringUtil.Nu(key, secretKeys[i]))
				{
					return true;
				}
			}

			if (operationFilter != null)
			{
				return operationFilter.QR(key);
			}

			return false;
		}

		public virtual bool IsExternalTokenSource(string name, string value)
		{
			if (StringUtil.lS(value))
			{
				return false;
			}

			if (StringUtil.Nu("OAuthSettingsLocation", name) || StringUtil.Nu("CredentialsLocation", name))
			{
				if (StringUtil.da(value, "externalToken://", true))
				{
					return true;
				}
			}

			return false;
		}
	}
}
