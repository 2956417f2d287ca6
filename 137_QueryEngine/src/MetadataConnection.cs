/*
 * Runs queries either through an ExecutionModel layered over a SysTableConnection or through a
 * SysTableConnection alone, and may switch between the two while preparing. Prepare validates the
 * query, rewrites it in PrepareQuery and builds the statement; ExecuteCore then runs it on
 * whichever source GetExecutionSource picks from the useMetadataProvider flag at that moment. Both
 * sources share one lazily created ConnectionWrapper, which forwards most calls to the
 * DataConnection but returns the most recently created source as its executor, forces
 * TypeDetectionScheme to "Disable" and registers two scalar functions. The nested function classes
 * turn a type code argument into a scale or a type name.
 */
namespace QueryEngine
{
	using System;
	using System.Security.Cryptography;
	internal sealed class MetadataConnection : SchemaQueryBase
	{
		public MetadataConnection(bool useMetadataProvider)
		{
			this.useMetadataProvider = useMetadataProvider;
		}
		/// <summary>
		/// The parameterless form turns the provider path on.
		/// </summary>
		public MetadataConnection() : this(true)
		{
		}
		public override IResultCursor Prepare()
		{
			// IsPreparing stays set while the steps below run and is cleared in finally, even when
			// validation or rewriting throws.
			this.IsPreparing = true;
			IResultCursor result;
			try
			{
				// The statement is built after PrepareQuery so that it takes CurrentQuery as the
				// rewriting steps left it.
				this.ValidateQuery();
				this.PrepareSession();
				this.PrepareQuery();
				base.Statement = new ConnectionContext2(this.GetConnectionWrapper(), new DbRequest(base.CurrentQuery, 1));
				result = null;
			}
			finally
			{
				this.IsPreparing = false;
			}
			return result;
		}
		public override bool SupportsNamedParameters()
		{
			bool result = false;
			return result;
		}
		protected internal override void PrepareQuery()
		{
			// On the provider path only this branch runs; base.PrepareQuery is not called, so the
			// base class does not build its column map here.
			if (this.useMetadataProvider)
			{
				this.connectionInfo = this.GetResultName();
				// When IsSimpleSelectAll accepts the select, the query is still root-filtered but
				// the flag is turned off, so GetExecutionSource later returns the plain
				// SysTableConnection source instead of the metadata one.
				if (MetadataConnection.IsSimpleSelectAll(base.CurrentQuery.S()))
				{
					this.ReplaceQuery(QueryTreeRewriter2.ApplyRootFilter(base.CurrentQuery, this));
					this.useMetadataProvider = false;
					return;
				}
				// Otherwise the provider path stays on and the select columns are built from the
				// rewritten query.
				this.ReplaceQuery(QueryTreeRewriter2.ApplyRootFilter(base.CurrentQuery, this));
				this.BuildSelectColumns(base.CurrentQuery);
				return;
			}
			else
			{
				// On the table path a restriction is stripped from the filter only when exactly
				// one of IgnoreSchemas and IgnoreCatalogs is set: schemas only drops SchemaName,
				// catalogs only drops CatalogName, and both or neither leave the query unchanged.
				if (this.Connection.GetOptionBool(ConnectionOption.SimplifyMetadataFilters, false))
				{
					bool ignoreSchemas = this.Connection.GetOptionBool(ConnectionOption.IgnoreSchemas, false);
					bool ignoreCatalogs = this.Connection.GetOptionBool(ConnectionOption.IgnoreCatalogs, false);
					string[] array = null;
					if (ignoreSchemas && !ignoreCatalogs)
					{
						array = new string[]
						{
							"SchemaName"
						};
					}
					else
					{
						if (!ignoreSchemas && ignoreCatalogs)
						{
							array = new string[]
							{
								"CatalogName"
							};
						}
					}
					if (array != null && array.Length > 0)
					{
						new RestrictionFilter(array).VisitNode(base.CurrentQuery);
					}
				}
				// SchemaQueryBase.PrepareQuery calls BuildColumnMap, which dispatches to this
				// class's override.
				base.PrepareQuery();
				return;
			}
		}
		protected internal override void ValidateQuery()
		{
			base.ValidateQuery();
			bool referencesConnectionProperties = false;
			// Every referenced table is checked, so a match anywhere in the query sets the flag.
			using (IExpressionEnumerator<TableInfo> tables = IdentifierValidator.x(base.CurrentQuery.U()).fr())
			{
				while (tables.MoveNext())
				{
					TableInfo table = tables.Current;
					referencesConnectionProperties |= StringUtil.Ay("sys_connection_properties", table.A()) || StringUtil.Ay("sys_connection_props", table.A());
				}
			}
			// The error is raised only when caching is enabled, the provider lacks
			// ProviderFeature.u and sys_connection_properties or sys_connection_props was
			// referenced; if any of the three is missing, the query passes.
			if (this.CacheEnabled && !this.Connection.HasProviderFlag(ProviderFeature.u) && referencesConnectionProperties)
			{
				string operationName = "MetadataQueryStatement";
				string messageFormat = "The provider does not allow the \"{0}\" operation.";
				object[] messageArguments = new object[]
				{
					"SELECT SYS_CONNECTIONPROPS"
				};
				throw ErrorFactory2.g(operationName, messageFormat, messageArguments);
			}
		}
		public override int GetRetryLimit()
		{
			// Only JoinStatement queries get table-specific values, chosen by the S().A() value:
			// sys_sqlinfo, sys_information and sys_connection_hierarchy give 0,
			// sys_connection_properties and sys_connection_props give 1, sys_options gives 4, and
			// any other value gives 6.
			if (base.CurrentQuery.U() is JoinStatement)
			{
				int result = 0;
				if (StringUtil.Ay("sys_sqlinfo", base.CurrentQuery.S().A()) || StringUtil.Ay("sys_information", base.CurrentQuery.S().A()) || StringUtil.Ay("sys_connection_hierarchy", base.CurrentQuery.S().A()))
				{
					return result;
				}
				if (StringUtil.Ay("sys_connection_properties", base.CurrentQuery.S().A()) || StringUtil.Ay("sys_connection_props", base.CurrentQuery.S().A()))
				{
					result = 1;
				}
				else
				{
					if (StringUtil.Ay("sys_options", base.CurrentQuery.S().A()))
					{
						result = 4;
					}
					else
					{
						result = 6;
					}
				}
				return result;
			}
			// Every other statement type uses the base limit.
			return base.GetRetryLimit();
		}
		protected internal override SyncHashtable<string, ColumnMetadataCollection> BuildColumnMap(string catalog, string schema, string table, ItemList<ProjectionItem> projections)
		{
			// Columns come from the current execution source, so the result depends on
			// useMetadataProvider at the time of the call.
			IColumnInfo[] array = this.GetExecutionSource().Eq(catalog, schema, table, null);
			SyncHashtable<string, ColumnMetadataCollection> map = new SyncHashtable<string, ColumnMetadataCollection>();
			// The map is keyed by the lowercased table name; when StringUtil.wF(table) holds, the
			// fetched columns are dropped and the map is returned empty.
			if (!StringUtil.wF(table))
			{
				map.Put(table.ToLower(), new ColumnMetadataCollection(array));
			}
			return map;
		}
		protected internal override DataReader ExecuteCore()
		{
			// Each execution builds a fresh request that carries the current Position, and it
			// replaces the Statement set during Prepare.
			DbRequest request = new DbRequest(base.CurrentQuery, base.Position, null, null);
			base.Statement = new ConnectionContext2(this.GetConnectionWrapper(), request);
			return this.GetExecutionSource().lu(base.Statement, this.Parameters, this.ExecutionMode);
		}
		private IExecutionSource GetExecutionSource()
		{
			// One source is cached for each path, so flipping useMetadataProvider changes the
			// source without discarding the other one.
			if (this.useMetadataProvider)
			{
				if (this.metadataSource == null)
				{
					this.metadataSource = this.CreateExecutionSource(true);
				}
				return this.metadataSource;
			}
			if (this.tableSource == null)
			{
				this.tableSource = this.CreateExecutionSource(false);
			}
			return this.tableSource;
		}
		private IExecutionSource CreateExecutionSource(bool useMetadata)
		{
			MetadataConnection.ConnectionWrapper wrapper = this.GetConnectionWrapper();
			IExecutionSource source;
			if (useMetadata)
			{
				// The metadata path layers an ExecutionModel over a SysTableConnection and wraps
				// that again; an exception from os() is caught and the source is returned anyway.
				source = new ExecutionModel(wrapper, new SysTableConnection(this.Connection));
				source = new WrappedExecutionSource(wrapper, source);
				try
				{
					source.os();
				}
				catch (Exception)
				{
				}
			}
			else
			{
				source = new SysTableConnection(this.Connection);
			}
			// The shared wrapper's GetExecutor returns whichever source was created last, whatever
			// its path.
			wrapper.SetDataAccess(source);
			return source;
		}
		private MetadataConnection.ConnectionWrapper GetConnectionWrapper()
		{
			// Created once per instance and reused by Prepare, ExecuteCore and both execution
			// sources.
			if (this.connectionWrapper == null)
			{
				this.connectionWrapper = new MetadataConnection.ConnectionWrapper(this.Connection);
			}
			return this.connectionWrapper;
		}
		private static bool IsSimpleSelectAll(ColumnSet select)
		{
			// True only when every listed condition holds: fw() and O() are null, fK() is false,
			// my() and mh() are each null or have an fv() of zero, fu() is non-null and the same
			// reference as its own z(), and fJ() has exactly one element, which is a
			// ProjectionClause.
			return !(select.fw() != null || select.fK() || (select.my() != null && select.my().fv() != 0) || (select.mh() != null && select.mh().fv() != 0) || select.fu() == null || ((object)select.fu() != (object)select.fu().z()) || select.O() != null || select.fJ().fv() != 1 || !(select.fJ().A(0) is ProjectionClause));
		}
		private IExecutionSource tableSource;
		private IExecutionSource metadataSource;
		private bool useMetadataProvider;
		private MetadataConnection.ConnectionWrapper connectionWrapper;
		public sealed class ScaleFunction : ScalarFunctionBase
		{
			public ScaleFunction() : base("_EF_GET_SCALE_", 11, 1, 1)
			{
			}
			public override object Evaluate(EvaluationContext context, object[] arguments)
			{
				this.ValidateArguments(arguments);
				// A true value returns a scale of 0 at once; otherwise the type code from
				// Helper.hG is passed to MetaHelper.p.
				if (this.IsTrueValue(arguments[0]))
				{
					return 0;
				}
				int typeCode = ScalarFunctionBase.Helper.hG(arguments[0], 0);
				return MetaHelper.p(typeCode);
			}
		}
		public sealed class DataTypeNameFunction : ScalarFunctionBase
		{
			public DataTypeNameFunction() : base("_EF_DATA_TYPE_", 16, 1, 1)
			{
			}
			public override object Evaluate(EvaluationContext context, object[] arguments)
			{
				this.ValidateArguments(arguments);
				// A true value yields "varchar" without reading a type code.
				if (this.IsTrueValue(arguments[0]))
				{
					return "varchar";
				}
				int typeCode = ScalarFunctionBase.Helper.hG(arguments[0], 16);
				// Codes 4, 13, 14 and 16 and any code outside 1 to 17 all map to "varchar".
				switch (typeCode)
				{
				case 1:
					return "binary";
				case 2:
					return "tinyint";
				case 3:
					return "bool";
				case 4:
					return "varchar";
				case 5:
					return "date";
				case 6:
					return "datetime";
				case 7:
					return "decimal";
				case 8:
					return "real";
				case 9:
					return "uuid";
				case 10:
					return "smallint";
				case 11:
					return "int";
				case 12:
					return "bigint";
				case 13:
					return "varchar";
				case 14:
					return "varchar";
				case 15:
					return "float";
				case 16:
					return "varchar";
				case 17:
					return "time";
				default:
					return "varchar";
				}
			}
		}
		/// <summary>
		/// Session context handed to the execution sources; nearly every member forwards to the
		/// wrapped DataConnection, and the members with logic of their own are noted below.
		/// </summary>
		private sealed class ConnectionWrapper : ISessionContext, IResultSource, IConnectionEvents
		{
			public ConnectionWrapper(DataConnection connection)
			{
				this.connection = connection;
				this.functionResolver = new FunctionResolver(this, this.connection.CreateFunctionRegistry());
				this.functionResolver.LoadSettings();
				// Both functions are added inside one try: if the first throws, the second is not
				// added, and construction finishes either way.
				try
				{
					this.functionResolver.AddLocalFunction(new MetadataConnection.DataTypeNameFunction());
					this.functionResolver.AddLocalFunction(new MetadataConnection.ScaleFunction());
				}
				catch (Exception)
				{
				}
			}
			public IExecutionSource GetExecutor()
			{
				// Returns the source installed by SetDataAccess and falls back to the connection's
				// executor until one is set.
				if (this.dataAccess != null)
				{
					return this.dataAccess;
				}
				return this.connection.GetExecutor();
			}
			public IExecutionSource GetExecutorWithViews()
			{
				return this.connection.GetExecutorWithViews();
			}
			public CacheConnectionManager GetConnectionInfo()
			{
				return this.connection.GetConnectionInfo();
			}
			public DbSession CreateCacheConnection(bool create)
			{
				return this.connection.CreateCacheConnection(create);
			}
			public IQueryBuilder CreateLogSink()
			{
				return this.connection.CreateLogSink();
			}
			public string GetCatalogName()
			{
				return this.connection.GetCatalogName();
			}
			public string GetSchemaName()
			{
				return this.connection.GetSchemaName();
			}
			public ItemList<string> GetCachedNames()
			{
				return this.connection.GetCachedNames();
			}
			public string GetOptionString(string name)
			{
				if (StringUtil.Ay("", name))
				{
					return "false";
				}
				return this.connection.GetOptionString(name);
			}
			public bool GetBoolOption(string name, bool bDefaultValue)
			{
				bool result;
				try
				{
					// Reads through this wrapper's own GetOptionString; a CdcException from it or
					// from StringUtil.Ax yields the default.
					result = StringUtil.Ax(this.GetOptionString(name), bDefaultValue);
				}
				catch (CdcException)
				{
					result = bDefaultValue;
				}
				return result;
			}
			public int GetIntOption(string name, int nDefaultValue)
			{
				return this.connection.GetIntOption(name, nDefaultValue);
			}
			public object GetOptionObject(ConnectionOption option)
			{
				// The typed option getters below all read through GetRawSetting, so they see its
				// TypeDetectionScheme override, and each returns its default when the raw value
				// has another type.
				return this.GetRawSetting(option);
			}
			public string GetOptionTextOrDefault(ConnectionOption option, string bDefaultValue)
			{
				object obj = this.GetRawSetting(option);
				if (obj is string)
				{
					return (string)obj;
				}
				// A string array is joined into one string by StringUtil.Tr with ","; any other
				// type gives the default.
				if (obj is string[])
				{
					return StringUtil.Tr(",", (string[])obj, true);
				}
				return bDefaultValue;
			}
			public string[] GetOptionListOrDefault(ConnectionOption option, string[] bDefaultValue)
			{
				object obj = this.GetRawSetting(option);
				if (obj is string[])
				{
					return (string[])obj;
				}
				return bDefaultValue;
			}
			public bool GetOptionBool(ConnectionOption option, bool bDefaultValue)
			{
				object obj = this.GetRawSetting(option);
				if (obj is bool)
				{
					return (bool)obj;
				}
				return bDefaultValue;
			}
			public int GetOptionInt(ConnectionOption option, int nDefaultValue)
			{
				object obj = this.GetRawSetting(option);
				if (obj is int)
				{
					return (int)obj;
				}
				return nDefaultValue;
			}
			public bool IsFeatureEnabled(string feature)
			{
				return this.connection.IsFeatureEnabled(feature);
			}
			public string GetConnectionStringMasked()
			{
				return this.connection.GetConnectionStringMasked();
			}
			public Alias GetDefaultNames()
			{
				return null;
			}
			public TypeMap GetLogFactory()
			{
				return this.connection.GetLogFactory();
			}
			public TypeMap GetProfileLogFactory()
			{
				return this.connection.GetProfileLogFactory();
			}
			public void SetOption(string name, string value)
			{
				this.connection.SetOption(name, value);
			}
			public DataTypeEntry[] GetCatalogs()
			{
				return this.connection.GetCatalogs();
			}
			public IIndexInfo[] GetSchemas(string catalog)
			{
				return this.connection.GetSchemas(catalog);
			}
			public ITableEntry[] GetTables(string catalog, string schema, string table)
			{
				return this.connection.GetTables(catalog, schema, table);
			}
			public ITableEntry[] GetViews(string catalog, string schema, string table)
			{
				return this.connection.GetViews(catalog, schema, table);
			}
			public IColumnInfo[] GetTableColumns(string catalog, string schema, string table)
			{
				return this.connection.GetTableColumns(catalog, schema, table);
			}
			public IProcedureInfo[] GetProcedures(string catalog, string schema, string procedure)
			{
				return this.connection.GetProcedures(catalog, schema, procedure);
			}
			public IProcedureParameter[] GetForeignKeys(string catalog, string schema, string table)
			{
				return this.connection.GetForeignKeys(catalog, schema, table);
			}
			public object GetRawSetting(ConnectionOption option)
			{
				// TypeDetectionScheme is always reported as "Disable", whatever the connection
				// itself holds.
				if (option == ConnectionOption.TypeDetectionScheme)
				{
					return "Disable";
				}
				return this.connection.GetRawSetting(option);
			}
			public ParameterSet GetCursorFactory()
			{
				// Built once with TypeDetectionScheme set to "Disable" and reused after that.
				if (this.cursorFactory != null)
				{
					return this.cursorFactory;
				}
				ConversionState types_LOAD = new ConversionState(this, null, null);
				types_LOAD.H(ConnectionOption.TypeDetectionScheme, "Disable");
				this.cursorFactory = types_LOAD;
				return this.cursorFactory;
			}
			public ColumnFilter2 GetFunctionList()
			{
				return ColumnFilter2.KX(ColumnFilter2.epx);
			}
			public ExpressionConverterBase GetEmptyLocale()
			{
				return this.connection.GetEmptyLocale();
			}
			public void AddFunctionHandler(FunctionResult function)
			{
				this.connection.AddFunctionHandler(function);
			}
			public ICommandFactory GetQueryHandler(DbObject node)
			{
				// A null node gets the shared resolver that holds the registered functions; any
				// other node gets a resolver scoped to that node.
				if (node == null)
				{
					return this.functionResolver;
				}
				return this.functionResolver.WithScope(node);
			}
			public ITransactionScope CreateCommandBuilder()
			{
				return this.connection.CreateCommandBuilder();
			}
			public IdentityLog GetSchemaLoader()
			{
				return this.connection.GetSchemaLoader();
			}
			public ILogSink2 GetLogger()
			{
				return this.connection.GetLogger();
			}
			public object GetProvider(Type providerType)
			{
				return this.connection.GetProvider(providerType);
			}
			public void WriteLog(string message, int level, string category, string detail)
			{
				this.connection.WriteLog(message, level, category, detail);
			}
			public void FlushCache()
			{
				this.connection.FlushCache();
			}
			public void RecordCacheEntry(string catalog, string schema, string table)
			{
				this.connection.RecordCacheEntry(catalog, schema, table);
			}
			public SyncHashtable<string, ColumnMetadataCollection> GetViewStores(DbObject node)
			{
				return this.connection.GetViewStores(node);
			}
			public MetadataHelper CreateMetadataHelper()
			{
				return this.connection.CreateMetadataHelper();
			}
			public uint GetProviderFlags()
			{
				return this.connection.GetProviderFlags();
			}
			public DataConnection GetSelf()
			{
				return this.connection.GetSelf();
			}
			public void CloseAllExecutors()
			{
				this.connection.CloseAllExecutors();
			}
			public BulkRowsTable GetTransactionHelper()
			{
				return this.connection.GetTransactionHelper();
			}
			public ItemList<string> GetCachedNamesFiltered(string filter)
			{
				return this.connection.GetCachedNamesFiltered(filter);
			}
			internal void SetDataAccess(IExecutionSource dataAccess)
			{
				// Called by CreateExecutionSource each time a source is built; the last call wins.
				this.dataAccess = dataAccess;
			}
			public void SetIntSetting(string name, int value)
			{
				this.connection.WriteInfoLog(name, value);
			}
			public void ReportError(Exception exception, int level)
			{
				this.connection.WriteErrorLog(exception, level);
			}
			private DataConnection connection;
			private FunctionResolver functionResolver;
			private IExecutionSource dataAccess;
			private ParameterSet cursorFactory;
		}
	}
}
