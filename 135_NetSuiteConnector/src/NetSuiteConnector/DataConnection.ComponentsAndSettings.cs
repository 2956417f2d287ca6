/*
 * Lazily builds and caches the connection's helper objects (metadata reader, loggers, culture
 * resolvers, stores, formatters), reads typed settings through GetSettingValue, and assembles
 * connection strings for use and for logging. Settings come from the runtime component when
 * Components has one, else from ProviderBootstrap.Properties, and the typed getters fall back to a
 * caller default when the stored value has another type. Parameters written through SetParameter
 * invalidate Options, which getters such as IsAutoCommit load again before reading.
 * InitializeConnection fixes the open order: components, then parameters, location and user views,
 * then transport, data provider, logging, tokens and connecting. Close releases those resources
 * and resets the cached fields so that the next open rebuilds them.
 */
using System;

namespace NetSuiteConnector
{
	internal partial class DataConnection : IConnectable, Connection, ILogSink
	{
		/// <summary>
		/// Returns the component registered for MetadataComponent2, or a DefaultMetadataReader when
		/// none is registered. The result is cached in reader, so a component added after the first
		/// call is not seen.
		/// </summary>
		public MetadataComponent2 GetReader()
		{
			if (reader == null)
			{
				reader = (MetadataComponent2)GetServiceByType(typeof(MetadataComponent2));
				if (reader == null)
				{
					reader = new DefaultMetadataReader();
				}
			}
			return reader;
		}

		public ErrorLogger GetRequestContext()
		{
			// A ConnectionLogger is created only when there is no writer or the current one is the
			// null logger, and only once configuration is set; before that the existing LogWriter,
			// possibly null, is returned. A connection without a user connection id is tagged
			// NO_ID.
			if ((LogWriter == null || LogWriter == LogSource.GetNull()) && configuration != null)
			{
				LogWriter = new ConnectionLogger(configuration, GetVerbosity(), (GetUserConnectionId() == null) ? "NO_ID" : GetUserConnectionId());
			}
			return LogWriter;
		}

		public CultureResolver GetOwnerCommand()
		{
			if (ownerCommand == null)
			{
				// Built once per open and bound to Cache's owner store and the request logger.
				// Close clears the field, so the first call after reopening builds a fresh one.
				ownerCommand = CultureResolver.ForOwner(this);
				ownerCommand.SetStore(Cache.GetOwnerStore());
				ownerCommand.SetLogger(GetRequestContext());
			}
			return ownerCommand;
		}

		public CultureResolver GetSimpleCommand()
		{
			if (simpleCommand == null)
			{
				// Same lazy pattern as GetOwnerCommand, but backed by Cache's simple store.
				simpleCommand = CultureResolver.ForSimple(this);
				simpleCommand.SetStore(Cache.GetSimpleStore());
				simpleCommand.SetLogger(GetRequestContext());
			}
			return simpleCommand;
		}

		public CultureResolver GetDefaultCommand()
		{
			if (defaultCommand == null)
			{
				defaultCommand = CultureResolver.Default.Clone();
			}
			return defaultCommand;
		}

		public ProfileSettings GetAuthenticator()
		{
			return ProfileSettings;
		}

		public void QueueBatchItem(ProviderFunction function)
		{
			// Functions queued here join CustomFunctions, which InitializeConnection initializes
			// and later applies.
			CustomFunctions.Add(function);
		}

		public HandlerBase CreateDefaultHandler()
		{
			// The DataHandlerType setting may name a handler type, which is created through its
			// parameterless constructor. DefaultHandler is used when the setting is null, and
			// either handler is attached to this connection before it is returned.
			Type type = (Type)GetSettingValue(ConnectionFeature.DataHandlerType);
			HandlerBase handler = (type == null) ? null : ((HandlerBase)Activator.CreateInstance(type));
			if (handler == null)
			{
				handler = new DefaultHandler();
			}
			handler.Attach(this);
			return handler;
		}

		public DataHandler GetDataHandler()
		{
			return dataHandler;
		}

		public void SetDataHandler(DataHandler handler)
		{
			dataHandler = handler;
		}

		public void SetUserName(string name)
		{
			userName = name;
		}

		public void SetCurrentDatabase(string name)
		{
			tempName = name;
		}

		public string BuildConnectionString()
		{
			// Cached until Close clears it. Only parameters with a non-empty name and a non-empty
			// string value are written as name=value; and public names, reserved properties and
			// URL/URI keys are left out. For example, A=1 plus an empty B gives "A=1;" followed by
			// the digest of A and 1.
			if (StringUtil.IsNullOrEmpty(connectionString))
			{
				KeyValueDigest digest = new KeyValueDigest();
				PathTracker builder = new PathTracker();
				ConnectionStringCursor keys = Parameters.GetKeys();
				try
				{
					while (keys.MoveNext())
					{
						string text = (string)keys.Current();
						if (!StringUtil.IsNullOrEmpty(text))
						{
							if (!IsPublicName(text) && !IsReservedProperty(text) && !StringUtil.EqualsIgnoreCase(text, "URL") && !StringUtil.EqualsIgnoreCase(text, "URI"))
							{
								object obj = Parameters.Get(text);
								if (obj is string)
								{
									string text2 = (string)obj;
									if (!StringUtil.IsNullOrEmpty(text2))
									{
										builder.Append(text).Append("=").Append(text2).Append(";");
										digest.Add(text);
										digest.Add(text2);
									}
								}
							}
						}
					}
					// Every written name and value was fed to the digest, and its result is
					// appended after the last pair.
					connectionString = builder.Append(digest.Compute()).ToString();
				}
				catch (Exception ex)
				{
					// Any failure while reading keys or building is rethrown as
					// ConnectorException2 with code CoreException, keeping the original as inner
					// exception; connectionString then stays unset, so the next call tries again.
					throw new ConnectorException2("CoreException", StringUtil.GetMessage(ex), ex);
				}
			}
			return connectionString;
		}

		public SchemaProviderBase GetStatistics()
		{
			return statistics;
		}

		public IStateStore GetCacheStore()
		{
			if (cacheStore == null)
			{
				// Created on first use with the request logger; Close closes it when it exists.
				cacheStore = new StateStore(GetRequestContext());
			}
			return cacheStore;
		}

		public ResolvedSource GetConnectionInfo()
		{
			if (connectionInfo == null)
			{
				// Computed once and cached. Both verbosity values read the same Verbosity setting
				// but fall back to different defaults when it is absent or not a string, and the
				// category and destination are null when unset.
				string verbosity = GetStringSettingOrDefault(ConnectionFeature.Verbosity, DefaultValueSource.Standard.Name);
				string text = GetStringSettingOrDefault(ConnectionFeature.Verbosity, ParameterDescriptor.Modules.Name);
				string category = GetStringSettingOrDefault(ConnectionFeature.LogCategory, null);
				string destination = GetStringSettingOrDefault(ConnectionFeature.LogPath, null);
				connectionInfo = new ResolvedSource(verbosity, text, category, destination);
			}
			return connectionInfo;
		}

		public IMetadataCache GetMetadataCache()
		{
			if (metadataCache == null)
			{
				metadataCache = new MetadataCache(this, null, null);
			}
			return metadataCache;
		}

		public OptionParser GetProfileLoader()
		{
			// ProfileOptions is cast to a string array and parsed anew on every call; nothing is
			// cached.
			string[] array = (string[])GetSettingValue(ConnectionFeature.ProfileOptions);
			return OptionParser.Parse(array);
		}

		public SqlDialect GetDefaultDialect()
		{
			return SqlDialects.Default;
		}

		internal ConnectionSettings GetSettings2()
		{
			// Options is loaded against this connection before it is returned, as the other option
			// getters do.
			Options.Load(this);
			return Options;
		}

		public Transport GetTransport()
		{
			return Channel;
		}

		internal IdentifierFormatter GetMessageBuilder()
		{
			// The bracket pattern is set only when both AddBracketCatalog and AddBracketSchema are
			// strings; with "[" and "]" it becomes "[{0}]". If either is missing, the clone of the
			// default formatter is kept unchanged, and the result is cached after the first call.
			if (messageBuilder == null)
			{
				messageBuilder = IdentifierFormatter.Default.Clone();
				string open = GetStringSettingOrDefault(ConnectionFeature.AddBracketCatalog, null);
				string close = GetStringSettingOrDefault(ConnectionFeature.AddBracketSchema, null);
				if (open != null && close != null)
				{
					messageBuilder.SetPattern(open + "{0}" + close);
				}
			}
			return messageBuilder;
		}

		internal int GetTimeout()
		{
			// Defaults to 15 when Timeout is absent or not an integer. Any exception from reading
			// or parsing is swallowed and the default is kept.
			int result = 15;
			try
			{
				result = ValueParser.ParseInt(GetStringValue("Timeout"));
			}
			catch (Exception)
			{
			}
			return result;
		}

		public string GetLocation()
		{
			// A file: URI is turned into a local path before normalization, and other values are
			// normalized as given. Empty input or a null normalized result yields "", so callers
			// never receive null.
			string text = GetStringProperty("Location");
			if (StringUtil.IsNullOrEmpty(text))
			{
				return "";
			}
			string scheme = StringUtil.GetScheme(text);
			if (StringUtil.EqualsIgnoreCase("file", scheme))
			{
				text = StringUtil.FileUriToPath(text);
			}
			text = StringUtil.NormalizePath(text);
			if (text != null)
			{
				return text;
			}
			return "";
		}

		public string GetUserDefinedViewsPath()
		{
			// An explicit UserDefinedViews property wins; otherwise the path is
			// UserDefinedViews.json inside Location, or null when Location is empty. A null result
			// is not cached, so it is worked out again on the next call, and Close clears a cached
			// path.
			if (userViewsPath == null)
			{
				userViewsPath = GetStringProperty("UserDefinedViews");
				if (StringUtil.IsNullOrEmpty(userViewsPath))
				{
					string text = GetLocation();
					if (StringUtil.IsNullOrEmpty(text))
					{
						userViewsPath = null;
					}
					else
					{
						userViewsPath = StringUtil.CombinePath(text, "UserDefinedViews.json");
					}
				}
			}
			return userViewsPath;
		}

		public bool IsAutoCommit()
		{
			// An unset AutoCommit option counts as false.
			Options.Load(this);
			if (Options.AutoCommit != null)
			{
				return (bool)Options.AutoCommit;
			}
			return false;
		}

		public int GetVerbosity()
		{
			int result;
			try
			{
				// Called with validate false, so non-integer text is converted rather than
				// rejected. Any exception still falls back to level 1.
				result = ParseVerbosity(false);
			}
			catch (Exception)
			{
				result = 1;
			}
			return result;
		}

		private int ParseVerbosity(bool validate)
		{
			// Resolved once into Options.Verbosity. An environment variable takes precedence over
			// the Verbosity property, and the value is clamped to 1..5, with 1 used when the text
			// is not an int: "9" gives 5 and "0" gives 1.
			if (Options.Verbosity == null)
			{
				string text = TypeMapper.GetEnvironmentVariable("EVDEFEN_LOG_VERBOSITY", null, null);
				if (StringUtil.IsNullOrEmpty(text))
				{
					text = GetStringProperty("Verbosity");
				}
				// With validate set, non-empty non-integer text throws instead of being clamped,
				// while empty text still defaults to 1.
				if (validate && !StringUtil.IsNullOrEmpty(text) && !StringUtil.IsInteger(text))
				{
					throw MessageFormatter.CreateException("ConnectionException", "Invalid Verbosity value: {0}, acceptable values for Verbosity are 1,2,3,4,5", new object[]
					{
						text
					});
				}
				Options.Verbosity = new int?(Math.Min(Math.Max(StringUtil.ToInt(text, 1), 1), 5));
			}
			return (int)Options.Verbosity;
		}

		public bool IsReadOnly()
		{
			// An unset ReadOnly option counts as false.
			Options.Load(this);
			if (Options.ReadOnly != null)
			{
				return (bool)Options.ReadOnly;
			}
			return false;
		}

		public QueryBuilder CreateQueryBuilder()
		{
			return new QueryBuilder(this);
		}

		public object GetServiceByType(Type type)
		{
			// Matches the requested type by exact equality against the listed component types. Any
			// other type, including a derived or interface type, returns null, and so does every
			// request made before Components exists.
			if (Components != null)
			{
				if (type == typeof(ConnectionComponent))
				{
					return Components.ConnectionPart;
				}
				if (type == typeof(RuntimeComponent))
				{
					return Components.RuntimePart;
				}
				if (type == typeof(MetadataComponent))
				{
					return Components.MetadataPart;
				}
				if (type == typeof(ProviderBase))
				{
					return Components.ProviderPart;
				}
				if (type == typeof(MetadataComponent2))
				{
					return Components.ReaderPart;
				}
				if (type == typeof(ValueComponent))
				{
					return Components.ValuePart;
				}
				if (type == typeof(NullComponent))
				{
					return Components.NullPart;
				}
			}
			return null;
		}

		public void Flush()
		{
			// Does nothing when the warning chain holds no log targets, because GetLogChain then
			// returns null.
			ILogTarget target = GetLogChain();
			if (target != null)
			{
				target.Flush();
			}
		}

		public void WriteLogEntry(string catalog, string schema, string table)
		{
			// An empty catalog or schema falls back to the connection's current name before the
			// qualified table name is written to the combined targets.
			string text = StringUtil.IsNullOrEmpty(catalog) ? GetCatalogName() : catalog;
			string text2 = StringUtil.IsNullOrEmpty(schema) ? GetSchemaName() : schema;
			ILogTarget target = GetLogChain();
			if (target != null)
			{
				target.Write(ColumnDescriptor.Create(text, text2, table).GetName());
			}
		}

		public ILogTarget GetLogChain()
		{
			// Walks the linked warning nodes from the first. A LogNode contributes the target it
			// wraps, any other node that is itself an ILogTarget contributes itself, and all other
			// nodes are skipped. A new CompositeLogger is built on every call, or null is returned
			// when no target was found.
			WarningNode node = GetFirstNode();
			ItemList<ILogTarget> targets = new ItemList<ILogTarget>();
			while (node != null)
			{
				if (node is LogNode)
				{
					targets.Add(((LogNode)node).GetTarget());
				}
				else if (node is ILogTarget)
				{
					targets.Add((ILogTarget)node);
				}
				node = node.GetNext();
			}
			if (targets.GetCount() == 0)
			{
				return null;
			}
			return new CompositeLogger(targets);
		}

		/// <summary>
		/// This getter and the next two return null until Components has been created.
		/// </summary>
		public ConnectionComponent GetCatalogProvider()
		{
			if (Components == null)
			{
				return null;
			}
			return Components.ConnectionPart;
		}

		public ProviderBase GetQueryPlanner()
		{
			if (Components == null)
			{
				return null;
			}
			return Components.ProviderPart;
		}

		public TypeComponent GetAccessControl()
		{
			if (Components == null)
			{
				return null;
			}
			return Components.TypePart;
		}

		internal string GetEffectiveLocation()
		{
			// The plain Location is used when ActualUserDefinedViews is on, or when the schema is
			// null, the fixed default schema name, or the CustomizedDefaultSchemaName property.
			// Any other schema gets its own subfolder; for example, Location /data with schema
			// Sales gives the Sales folder under /data.
			if (IsBoolSetting(ConnectionFeature.ActualUserDefinedViews))
			{
				return GetLocation();
			}
			string text = GetSchemaName();
			if (text == null || StringUtil.EqualsIgnoreCase(text, "NetSuite") || StringUtil.EqualsIgnoreCase(text, GetStringProperty("CustomizedDefaultSchemaName")))
			{
				return GetLocation();
			}
			return StringUtil.JoinPath(GetLocation(), text, false);
		}

		internal string GetApiProfileName()
		{
			// Returns "" unless APIFetchMetaData is on. An explicit schema property is used as is;
			// otherwise the profile property is used, and a name ending in .apip is reduced to its
			// file name without that suffix, so /p/Sales.apip gives Sales. If that extraction
			// throws, the raw profile value is returned.
			if (!IsBoolSetting(ConnectionFeature.APIFetchMetaData))
			{
				return "";
			}
			string text = GetStringProperty("schema");
			if (text == null || text.Length <= 0)
			{
				string text2 = GetStringProperty("profile");
				if (StringUtil.EndsWith(text2, ".apip", true))
				{
					try
					{
						text = StringUtil.Replace(StringUtil.GetFileName(text2), ".apip", "");
					}
					catch (Exception)
					{
						text = text2;
					}
				}
				else
				{
					text = text2;
				}
			}
			return text;
		}

		internal string GetCatalogSeparator()
		{
			// An unset separator yields "", never null; GetSchemaSeparator behaves the same way.
			Options.Load(this);
			if (Options.CatalogSeparator != null)
			{
				return Options.CatalogSeparator;
			}
			return "";
		}

		public string GetSchemaSeparator()
		{
			Options.Load(this);
			if (Options.SchemaSeparator != null)
			{
				return Options.SchemaSeparator;
			}
			return "";
		}

		internal bool IsUpperCaseIdentifiers()
		{
			return GetBoolSetting("UpperCaseIdentifiers", false);
		}

		internal void LoadDefaultSettings2()
		{
			// The three nested settings strings are applied in a fixed order: other, then
			// applicationsettings, then profilesettings. A key set in more than one of them ends
			// with the value from the later string.
			if (Parameters.ContainsKey("other"))
			{
				ApplyParameters((string)Parameters.Get("other"));
			}
			if (Parameters.ContainsKey("applicationsettings"))
			{
				ApplyParameters((string)Parameters.Get("applicationsettings"));
			}
			if (Parameters.ContainsKey("profilesettings"))
			{
				ApplyParameters((string)Parameters.Get("profilesettings"));
			}
		}

		internal void ApplyParameters(string text)
		{
			// Each parsed pair goes through SetParameter, so these keys get the same
			// normalization, catalog/schema aliasing and Options invalidation as keys that are set
			// directly.
			ConnectionStringDictionary properties = TypeMapper.ParseConnectionString(text);
			ConnectionStringCursor keys = properties.GetKeys();
			while (keys.MoveNext())
			{
				string key = (string)keys.Current();
				SetParameter(key, properties.Get(key));
			}
		}

		internal string GetCurrentView()
		{
			return RawSettings;
		}

		public void WarnEnvironmentVariable(string name)
		{
			// Logs at level 1 only when the variable holds a non-empty value, and writes that
			// value as is.
			string text = TypeMapper.GetEnvironmentVariable(name, null, null);
			if (!StringUtil.IsNullOrEmpty(text))
			{
				Log(1, LogCategory.Environment, StringFormatter.Format("Environment Variable: {0}={1}", new object[]
				{
					name,
					text
				}), new object[0]);
			}
		}

		public string BuildLogString()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			// Uses a fixed option set and, unlike BuildMaskedConnectionString, does not consult
			// the masking settings.
			int options = 8193;
			builder.SetOptions(options);
			return builder.Build();
		}

		public string GetLogConnectionString()
		{
			return BuildMaskedConnectionString(null);
		}

		public string BuildMaskedConnectionString(string source)
		{
			// HideConnectionStringInLog replaces the whole string with a fixed placeholder.
			if (GetBoolSetting("HideConnectionStringInLog", false))
			{
				return "***connection string masked***";
			}
			// Masking is on unless MaskSensitiveConnectionProperties is explicitly false, and it
			// adds four bits to the base set: 8449 | 32 | 16 | 1024 | 4096 = 13617.
			bool value = GetBoolSetting("MaskSensitiveConnectionProperties", true);
			int num = 8449;
			if (value)
			{
				num |= 32;
				num |= 16;
				num |= 1024;
				num |= 4096;
			}
			ConnectionStringBuilder builder;
			// A null source uses the single-argument builder; any other source string is handed to
			// the builder.
			if (source == null)
			{
				builder = new ConnectionStringBuilder(this);
			}
			else
			{
				builder = new ConnectionStringBuilder(this, source);
			}
			builder.SetOptions(num);
			return builder.Build();
		}

		public string GetOAuthString()
		{
			ConnectionStringBuilder builder = new ConnectionStringBuilder(this);
			int options = 2817;
			builder.SetOptions(options);
			// When initiateoauth is OFF, in any case, every name from
			// DriverMetadata.GetExcludedNames is left out of the built string.
			if (StringUtil.EqualsIgnoreCase("OFF", GetStringProperty("initiateoauth")))
			{
				string[] array = DriverMetadata.GetExcludedNames();
				for (int i = 0; i < array.Length; i++)
				{
					string name = array[i];
					builder.Exclude(name);
				}
			}
			return builder.Build();
		}

		public string GetProtocolName()
		{
			return Channel.GetProtocol();
		}

		public ColumnCatalog GetDataSet(string catalog, string schema, string table, bool refresh)
		{
			// Tables and then views matching the filters are merged into one catalog. System
			// tables are always left out and descriptions are always requested, and ExpandCatalog
			// defaults to true when it is unset or not a bool.
			TableQueryOptions options = new TableQueryOptions();
			options.ExpandCatalog = GetBoolSettingOrDefault(ConnectionFeature.ExpandCatalog, true);
			options.Refresh = refresh;
			options.IncludeSystemTables = false;
			options.IncludeDescriptions = true;
			ColumnCatalog result;
			try
			{
				result = new ColumnCatalog();
				result.AddRange(GetTables(catalog, schema, table, options));
				result.AddRange(GetViews(catalog, schema, table, options));
			}
			catch (Exception ex)
			{
				// A failure in either lookup is wrapped as a ConnectionException, so no partial
				// catalog is returned.
				throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
			}
			return result;
		}

		public object GetSettingValue(ConnectionFeature key)
		{
			// When the runtime component exists it answers every lookup, even with null.
			// ProviderBootstrap.Properties is consulted only when Components or its RuntimePart is
			// null.
			if (Components != null)
			{
				RuntimeComponent runtime = Components.RuntimePart;
				if (runtime != null)
				{
					return runtime.GetSetting(key);
				}
			}
			return ProviderBootstrap.Properties.GetValue(key);
		}

		public string GetStringSetting(ConnectionFeature key)
		{
			return GetStringSettingOrDefault(key, "");
		}

		public string GetStringSettingOrDefault(ConnectionFeature key, string defaultValue)
		{
			// A string is returned as is and a string array is joined with commas, so {"a","b"}
			// gives "a,b". Any other type, or null, yields the default.
			object obj = GetSettingValue(key);
			if (obj is string)
			{
				return (string)obj;
			}
			if (obj is string[])
			{
				return StringUtil.Join(",", (string[])obj, true);
			}
			return defaultValue;
		}

		public string[] GetStringArraySetting(ConnectionFeature key)
		{
			return GetStringArraySettingOrDefault(key, new string[0]);
		}

		public string[] GetStringArraySettingOrDefault(ConnectionFeature key, string[] defaultValue)
		{
			object obj = GetSettingValue(key);
			// Only a stored string array counts; a single string under the key is not split and
			// yields the default.
			if (obj is string[])
			{
				return (string[])obj;
			}
			return defaultValue;
		}

		public bool IsBoolSetting(ConnectionFeature key)
		{
			return GetBoolSettingOrDefault(key, false);
		}

		public bool GetBoolSettingOrDefault(ConnectionFeature key, bool defaultValue)
		{
			// Only a boxed bool counts; a string such as "true" stored under the key yields the
			// default.
			object obj = GetSettingValue(key);
			if (obj is bool)
			{
				return (bool)obj;
			}
			return defaultValue;
		}

		public int GetIntSettingOrDefault(ConnectionFeature key, int defaultValue)
		{
			// Only a boxed int counts; a long or a numeric string yields the default.
			object obj = GetSettingValue(key);
			if (obj is int)
			{
				return (int)obj;
			}
			return defaultValue;
		}

		public object GetRawSetting(ConnectionFeature key)
		{
			return GetSettingValue(key);
		}

		public object GetSettingOrDefault(ConnectionFeature key, object defaultValue)
		{
			// Only null falls back to the default; a stored value of any type is returned
			// unchanged.
			object obj = GetSettingValue(key);
			if (obj == null)
			{
				return defaultValue;
			}
			return obj;
		}

		public LookupTable<string, string> GetSessionOptions()
		{
			// Returns null when no profile settings are attached.
			if (ProfileSettings != null)
			{
				return ProfileSettings.GetOptions();
			}
			return null;
		}

		public bool HasFeature(string name)
		{
			// Double-checked locking on cacheLock builds the keyword table once per connection.
			// The table is assigned to the field only after it is filled, and later calls just
			// test whether the key is present.
			if (stringBoolCache == null)
			{
				lock (cacheLock)
				{
					if (stringBoolCache == null)
					{
						LookupTable<string, bool> table = new LookupTable<string, bool>();
						string[] array = StringUtil.Split(DriverMetadata.GetKeywordList(), true, ",", true);
						if (array != null)
						{
							foreach (string item in array)
							{
								table.Set(item, true);
							}
						}
						stringBoolCache = table;
					}
				}
			}
			return stringBoolCache.ContainsKey(name);
		}

		public bool IsInSchemaList(string name)
		{
			return StringUtil.Contains(DriverMetadata.GetSqlOperators(), name);
		}

		public DataConnection GetSelf()
		{
			return this;
		}

		public BatchExecutorBase CreateBatchCommand(StatementMetadata statement)
		{
			// Rejects the statement when the matching operation flag is missing: insert for
			// RowMetadataView, update for ParentResource, delete for DeleteStatement and upsert
			// for UpsertStatement. Other statement types pass unchecked.
			if (statement is RowMetadataView)
			{
				if (!HasFlag(OperationTarget.Insert))
				{
					throw MessageFormatter.CreateException("Batch", "The provider does not allow the \"{0}\" operation.", new object[]
					{
						"INSERT"
					});
				}
			}
			else if (statement is ParentResource)
			{
				if (!HasFlag(OperationTarget.Update))
				{
					throw MessageFormatter.CreateException("Batch", "The provider does not allow the \"{0}\" operation.", new object[]
					{
						"UPDATE"
					});
				}
			}
			else if (statement is DeleteStatement)
			{
				if (!HasFlag(OperationTarget.Delete))
				{
					throw MessageFormatter.CreateException("Batch", "The provider does not allow the \"{0}\" operation.", new object[]
					{
						"DELETE"
					});
				}
			}
			else if (statement is UpsertStatement && !HasFlag(OperationTarget.Upsert))
			{
				throw MessageFormatter.CreateException("Batch", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"UPSERT"
				});
			}
			BatchExecutorBase executor;
			// BulkDMLMethod set to General forces the general executor. Otherwise the bulk
			// executor is chosen only when this statement's bulk list has the matching entry, so
			// an UpsertStatement needs BULK_UPSERT, and every other case falls back to
			// BatchExecutor.
			if (StringUtil.EqualsIgnoreCase("General", GetStringSetting(ConnectionFeature.BulkDMLMethod)))
			{
				executor = new GeneralBatchExecutor(this);
			}
			else
			{
				string[] array = GetBulkOperationTypes(statement);
				bool flag = false;
				if (array != null && array.Length > 0)
				{
					if (statement is RowMetadataView)
					{
						if (StringUtil.Contains(array, "BULK_INSERT"))
						{
							flag = true;
						}
					}
					else if (statement is ParentResource)
					{
						if (StringUtil.Contains(array, "BULK_UPDATE"))
						{
							flag = true;
						}
					}
					else if (statement is DeleteStatement)
					{
						if (StringUtil.Contains(array, "BULK_DELETE"))
						{
							flag = true;
						}
					}
					else if (statement is UpsertStatement && StringUtil.Contains(array, "BULK_UPSERT"))
					{
						flag = true;
					}
				}
				if (flag)
				{
					executor = new BulkBatchExecutor(this);
				}
				else
				{
					executor = new BatchExecutor(this);
				}
			}
			// Only executors that implement IBatchBuilder receive flags 1 and 2 from BatchDefaults
			// for this connection.
			if (executor is IBatchBuilder)
			{
				((IBatchBuilder)executor).SetFlag(1, BatchDefaults.Get(this, 1));
				((IBatchBuilder)executor).SetFlag(2, BatchDefaults.Get(this, 2));
			}
			return executor;
		}

		public string[] GetBulkOperationTypes(StatementMetadata statement)
		{
			string[] result = null;
			// With an access-control component, the answer comes from that component for the
			// statement's table. An empty catalog or schema is filled from the connection property
			// named by CatalogPropertyName or SchemaPropertyName, and a null statement or table
			// yields null rather than an empty array.
			TypeComponent accessControl = GetAccessControl();
			if (accessControl != null)
			{
				if (statement != null && statement.GetTable() != null)
				{
					ColumnDescriptor table = statement.GetTable();
					string text = table.GetCatalog();
					if (StringUtil.IsNullOrEmpty(text))
					{
						string text2 = GetStringSettingOrDefault(ConnectionFeature.CatalogPropertyName, null);
						if (!StringUtil.IsNullOrEmpty(text2))
						{
							text = GetStringProperty(text2);
						}
					}
					string text3 = table.GetSchema();
					if (StringUtil.IsNullOrEmpty(text3))
					{
						string text4 = GetStringSettingOrDefault(ConnectionFeature.SchemaPropertyName, null);
						if (!StringUtil.IsNullOrEmpty(text4))
						{
							text3 = GetStringProperty(text4);
						}
					}
					result = accessControl.GetBulkOperations(text, text3, table.GetName());
				}
				return result;
			}
			// Without the component, the list is built from driver keywords; for example,
			// bulkinsert and bulkdelete give BULK_INSERT and BULK_DELETE. The result may be empty
			// but is not null.
			ItemList<string> list = new ItemList<string>();
			if (HasFeature("bulkinsert"))
			{
				list.Add("BULK_INSERT");
			}
			if (HasFeature("bulkupdate"))
			{
				list.Add("BULK_UPDATE");
			}
			if (HasFeature("bulkdelete"))
			{
				list.Add("BULK_DELETE");
			}
			if (HasFeature("bulkupsert"))
			{
				list.Add("BULK_UPSERT");
			}
			result = list.ToArray();
			return result;
		}

		public uint GetFlags()
		{
			return flags;
		}

		public bool HasFlag(uint flag)
		{
			// True only when every bit of flag is set: with flags 0b0110, HasFlag(0b0010) is true
			// and HasFlag(0b0011) is false, and HasFlag(0) is always true.
			return (flags & flag) == flag;
		}

		public void CheckConstraints(string operations, string operationName)
		{
			// Null operations permit everything. Each comma-separated name is mapped to a flag
			// with OperationTarget.Other as the fallback, and the first name that is not permitted
			// throws; the message names operationName, not the individual entry.
			if (operations != null)
			{
				string[] array = StringUtil.SplitList(operations, ",");
				foreach (string operation in array)
				{
					uint flag = TypeMapper.ParseOperationFlag(operation, OperationTarget.Other);
					if (!HasFlag(flag))
					{
						throw MessageFormatter.CreateException("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[]
						{
							operationName
						});
					}
				}
			}
		}

		public PseudoColumnList GetPseudoColumns()
		{
			// Parsed once from the PseudoColumns property; Close clears the field so it is parsed
			// again after reopening.
			if (pseudoColumns == null)
			{
				string text = GetStringProperty("PseudoColumns");
				pseudoColumns = PseudoColumnList.Parse(text);
			}
			return pseudoColumns;
		}

		public void SetLogSink(ILogSink sink)
		{
			logSink = sink;
		}

		public void LogMessage(string source, int level, string message, bool flush)
		{
			// Messages are dropped when no sink has been set.
			if (logSink != null)
			{
				logSink.LogMessage(source, level, message, flush);
			}
		}

		internal bool IsDefaultCatalogSchema(string catalog, string schema)
		{
			// The catalog and views schema names are resolved once from the customized properties,
			// with built-in fallbacks such as UserViews for the schema, and Close resets them.
			if (StringUtil.IsNullOrEmpty(catalogName))
			{
				catalogName = GetStringProperty("CustomizedDefaultCatalogName");
				if (StringUtil.IsNullOrEmpty(catalogName))
				{
					catalogName = "EvdeFen";
				}
			}
			if (StringUtil.IsNullOrEmpty(viewsSchemaName))
			{
				viewsSchemaName = GetStringProperty("UserViewsSchemaName");
				if (StringUtil.IsNullOrEmpty(viewsSchemaName))
				{
					viewsSchemaName = "UserViews";
				}
			}
			// Matches when the schema equals the views schema, ignoring case, and the catalog is
			// null or equals the catalog name. An empty catalog string does not count as null.
			return (catalog == null || StringUtil.EqualsIgnoreCase(catalog, catalogName)) && StringUtil.EqualsIgnoreCase(schema, viewsSchemaName);
		}

		internal string GetReservedWords()
		{
			string result = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
			if (!IsAutoCommit())
			{
				// With AutoCommit off, the MemoryQueryKeywords bootstrap property may replace the
				// built-in list, which serves as its default.
				result = ProviderBootstrap.Properties.GetString(ConnectionFeature.MemoryQueryKeywords, result);
			}
			return result;
		}

		internal ColumnCollection GetApiCallColumnSet()
		{
			// Loads extra columns from the sys_extensionColumns.rsd resource only when
			// ShowAPICallColumn is on and nothing is cached yet. A missing resource or an empty
			// row list leaves the field null, so the lookup is repeated on the next call.
			if (GetBoolSetting("ShowAPICallColumn", false) && apiCallColumns == null)
			{
				AuthRequestHandler loader = GetResourceLoader();
				RequestResult resource = loader.FindResource("sys_extensionColumns.rsd");
				if (resource != null)
				{
					ItemList<SearchRow> rows = loader.ReadRows(resource);
					if (rows.GetCount() > 0)
					{
						apiCallColumns = DateTimeConstants.BuildColumns(rows, this);
					}
				}
			}
			return apiCallColumns;
		}

		internal ColumnCollection OpenDataReader(string catalog, string schema, string table, bool refresh, bool includePseudoColumns)
		{
			// System tables are always left out, and failures are wrapped the same way as in
			// GetDataSet.
			ColumnQueryOptions options = new ColumnQueryOptions();
			options.IncludeSystemTables = false;
			options.Refresh = refresh;
			options.IncludePseudoColumns = includePseudoColumns;
			ColumnCollection result;
			try
			{
				result = new ColumnCollection(GetColumns(catalog, schema, table, options));
			}
			catch (Exception ex)
			{
				throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
			}
			return result;
		}

		internal ProcedureInfoList OpenSchemaReader(string catalog, string schema, string procedure, bool refresh)
		{
			ProcedureQueryOptions options = new ProcedureQueryOptions();
			options.IncludeSystemTables = false;
			options.Refresh = refresh;
			// IncludeOAuth defaults to true when the OAuthAction bootstrap property is unset.
			options.IncludeOAuth = ProviderBootstrap.Properties.GetBool(ConnectionFeature.OAuthAction, true);
			ProcedureInfoList result;
			try
			{
				result = new ProcedureInfoList(GetProcedures(catalog, schema, procedure, options));
			}
			catch (Exception ex)
			{
				throw new ConnectorException2("ConnectionException", ErrorMessages.GetMessage(ex), ex);
			}
			return result;
		}

		protected internal string GetCacheCatalog()
		{
			// An empty cachecatalog value is returned as null; GetCacheSchema does the same for
			// cacheschema.
			string text = GetStringProperty("cachecatalog");
			if (!StringUtil.IsNullOrEmpty(text))
			{
				return text;
			}
			return null;
		}

		protected internal string GetCacheSchema()
		{
			string text = GetStringProperty("cacheschema");
			if (!StringUtil.IsNullOrEmpty(text))
			{
				return text;
			}
			return null;
		}

		internal void Close()
		{
			// Product settings are notified only when the query builder is not silent.
			if (!CreateQueryBuilder().IsSilent())
			{
				ProductSettings settings = DriverMetadata.GetProductSettings();
				if (settings != null)
				{
					settings.Notify(this, 3);
				}
			}
			// Pending statements are dropped and the transport is closed first; the cache store,
			// cache factory, profile and setup are then released, and the TokenCache is saved
			// before TokenStore is cleared at the end.
			StatementQueue queue = GetPendingStatements();
			queue.Clear();
			Channel.Close();
			if (cacheStore != null)
			{
				cacheStore.Close();
			}
			if (cacheFactory != null)
			{
				cacheFactory.Release();
			}
			if (ProfileSettings != null)
			{
				ProfileSettings.Reset();
			}
			if (setup != null)
			{
				setup.Close();
			}
			if (TokenStore is TokenCache)
			{
				((TokenCache)TokenStore).Save();
			}
			// The connection leaves ConnectionRegistry before its fields are reset.
			ConnectionRegistry.Remove(this);
			// Parameters is replaced rather than cleared. The connectionString cached from the old
			// parameters is dropped too, so it is built again from the new ones after reopening.
			Parameters = new LookupTable<string, object>();
			pseudoColumns = null;
			connectionString = null;
			isOpen = false;
			ActiveConnection = null;
			setup = null;
			ownerCommand = null;
			simpleCommand = null;
			defaultCommand = null;
			cacheFactory = null;
			// With every bit set, HasFlag returns true for any flag after Close.
			flags = uint.MaxValue;
			Logger = null;
			Catalog = null;
			Schema = null;
			userViewsPath = null;
			HiddenProperties = null;
			Properties = null;
			catalogName = null;
			viewsSchemaName = null;
			TokenStore = null;
		}

		/// <summary>
		/// Virtual, so a subclass can supply a different statement factory.
		/// </summary>
		public virtual StatementFactory CreateSessionState()
		{
			return new DefaultStatementFactory();
		}

		internal void ResolveLocation()
		{
			// Locations with an http scheme skip all of this. A Location equal to the driver's
			// normalized DefaultLocation is treated as the default: if that directory is missing
			// it is created, and if creation fails Location becomes empty.
			string text = GetLocation();
			string text2 = StringUtil.GetScheme(text);
			if (!StringUtil.EqualsIgnoreCase("http", text2))
			{
				bool flag = false;
				string text3 = DriverMetadata.GetInfoValue("DefaultLocation");
				text3 = StringUtil.NormalizePath(text3);
				if (!StringUtil.IsNullOrEmpty(text) && text.Equals(text3))
				{
					flag = true;
				}
				if (flag && !StringUtil.Exists(text))
				{
					try
					{
						StringUtil.CreateDirectory(text3);
					}
					catch (Exception)
					{
						text = "";
					}
				}
				// The resolved value is written back as the Location parameter, so later
				// GetLocation calls see it.
				SetParameter("Location", text);
				string text4 = GetEffectiveLocation();
				// When APIFetchMetaData is on and the effective per-schema location differs from
				// Location, that per-schema folder is the one checked. A missing folder is created
				// only for the default location, so a user path that does not exist is left alone.
				bool flag2 = IsBoolSetting(ConnectionFeature.APIFetchMetaData) && !StringUtil.PathEquals(text4, text);
				if (!StringUtil.IsNullOrEmpty(text))
				{
					string text5 = StringUtil.GetFullPath(flag2 ? text4 : text);
					if (!StringUtil.Exists(text5) && flag)
					{
						StringUtil.CreateDirectory(text5);
					}
				}
			}
		}

		internal void ValidateUserViews()
		{
			// Throws when a user-defined views file exists while AutoCommit is on; a null path or
			// a missing file passes.
			string text = GetUserDefinedViewsPath();
			if (text != null)
			{
				if (StringUtil.Exists(text))
				{
					if (IsAutoCommit())
					{
						throw MessageFormatter.CreateException("UserDefinedViews", "QueryPassthrough cannot be set when the User Defined Views file exists: {0}", new object[]
						{
							text
						});
					}
				}
			}
		}

		private void InitializeConnection(bool componentsOnly)
		{
			// Components come first because settings lookups read their runtime part, and with
			// componentsOnly nothing else runs. isOpen is set last, so an exception at any step
			// leaves the connection not open.
			CreateComponents();
			if (componentsOnly)
			{
				return;
			}
			LoadDefaultSettings2();
			if (GetBoolSetting("EnableFIPSMode", false))
			{
				DriverMetadata.EnableFips();
			}
			Cache.SetClientCulture(GetClientCulture());
			Cache.SetCulture(GetCulture());
			// ResolveLocation must precede ValidateUserViews, which reads the Location that it
			// writes back.
			ResolveLocation();
			ValidateUserViews();
			LoadRuntimeSettings();
			LoadDefaultSettings();
			EncodeCertificates();
			setup = new ConnectionSetup(this);
			Channel.Initialize();
			CustomFunctions.Initialize();
			sessionState = CreateDataProvider();
			ParseProviderPermissions();
			ParseValueModes();
			InitializeLogging();
			RegisterFileUtility();
			InitializeTokenStores();
			EnsureConnected();
			LogConnectionProperties();
			// Connecting and resolving catalog and schema run only when TransportConnectOnOpen is
			// on, which is the default.
			if (GetBoolSetting("TransportConnectOnOpen", true))
			{
				Connect();
				ResolveCatalogAndSchema();
			}
			ApplyCustomFunctions();
			InitializeProfile();
			isOpen = true;
		}

		public void SetProperties(ConnectionStringDictionary properties)
		{
			Properties = properties;
		}

		public void SetParameter(string name, object value)
		{
			// The name is normalized and stripped by keyCleaner. A key matching the
			// CatalogPropertyName or SchemaPropertyName setting is also stored under catalog or
			// schema; for example, with SchemaPropertyName set to db, setting db=Sales also sets
			// schema=Sales.
			string key = StringUtil.NormalizeKey(name);
			key = keyCleaner.Replace(key, string.Empty);
			if (value != null)
			{
				string text = GetStringSetting(ConnectionFeature.CatalogPropertyName);
				string text2 = GetStringSetting(ConnectionFeature.SchemaPropertyName);
				if (!StringUtil.IsNullOrEmpty(text) && StringUtil.EqualsIgnoreCase(key, text))
				{
					Parameters.Set("catalog", value);
				}
				else if (!StringUtil.IsNullOrEmpty(text2) && StringUtil.EqualsIgnoreCase(key, text2))
				{
					Parameters.Set("schema", value);
				}
				// The credential names are compared against the raw name, not the cleaned key. A
				// non-empty value is stored under the canonical user or password key and under the
				// name as given, and an empty string is ignored. A null value stores nothing.
				if (name.Equals("uid") || name.Equals("user"))
				{
					if (!"".Equals(value))
					{
						Parameters.Set("user", value);
						Parameters.Set(name, value);
					}
				}
				else if (name.Equals("pwd") || name.Equals("password"))
				{
					if (!"".Equals(value))
					{
						Parameters.Set("password", value);
						Parameters.Set(name, value);
					}
				}
				else
				{
					Parameters.Set(key, value);
				}
			}
			// Any key not starting with an underscore invalidates Options, including keys whose
			// value was null or empty.
			if (!key.StartsWith("_"))
			{
				Options.Invalidate();
			}
		}

		public virtual bool IsSupportedOperation(string name)
		{
			// True when name matches one of the driver's secret property names, ignoring case, or
			// when the profile settings report it as secret. It is false when no profile is
			// attached and no name matches.
			string[] array = DriverMetadata.GetSecretPropertyNames();
			for (int i = 0; i < array.Length; i++)
			{
				if (StringUtil.EqualsIgnoreCase(name, array[i]))
				{
					return true;
				}
			}
			return ProfileSettings != null && ProfileSettings.IsSecret(name);
		}
	}
}
