/*
 * A metadata reader that keeps nothing. Every Get method returns null, every Save method,
 * LoadObjects and Commit do nothing, both Execute methods return one placeholder object, and the
 * version is NumericConstants.ZeroValue. Wrapped by SynchronizedCache when
 * ConnectionScopedCacheOnly is set, it leaves all retained metadata to the connection-scoped
 * cache.
 */
namespace QueryRewriting
{
	internal sealed class NullMetadataCache : SchemaReaderBase
	{
		/// <summary>
		/// The one placeholder returned by both ExecuteQuery and ExecuteScalar; it carries no data.
		/// </summary>
		private object emptyResult = new object();

		public NullMetadataCache(ConfigSource config)
			: base(config)
		{
		}

		public override void Initialize()
		{
		}

		public override void LoadObjects(string catalog, string schema, string table, string objectType, string filter)
		{
		}

		public override void Commit()
		{
		}

		/// <summary>
		/// SynchronizedCache's GetTables and GetIndexes treat this null as a miss and store
		/// nothing, so only tables and indexes saved explicitly persist in the scoped cache.
		/// </summary>
		public override NamedValues[] GetCatalogs()
		{
			return null;
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			return null;
		}

		public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
		{
			return null;
		}

		public override ProcedureInfo[] GetTableColumns(string catalog, string schema, string table)
		{
			return null;
		}

		public override ProcedureInfo[] GetViewColumns(string catalog, string schema, string table)
		{
			return null;
		}

		public override ColumnDescriptor[] GetIndexes(string catalog, string schema, string table)
		{
			return null;
		}

		public override ParameterInfo2[] GetForeignKeys(string catalog, string schema, string table)
		{
			return null;
		}

		public override ParameterInfo2[] GetPrimaryKeys(string catalog, string schema, string table)
		{
			return null;
		}

		public override ConnectionSettings[] GetParameters(string catalog, string schema, string procedure)
		{
			return null;
		}

		public override FieldDescriptor[] GetFunctions(string catalog, string schema, string function)
		{
			return null;
		}

		public override ServerDetails[] GetDataTypes(string catalog, string schema, string table, int dataType)
		{
			return null;
		}

		/// <summary>
		/// Save methods discard their input, so saved data survives only where a wrapper also
		/// stores it.
		/// </summary>
		public override void SaveCatalogs(NamedValues[] catalogs)
		{
		}

		public override void SaveSchemas(string catalog, SchemaInfo[] schemas)
		{
		}

		public override void SaveTables(string catalog, string schema, string table, string[] tableTypes, TableInfo[] tables)
		{
		}

		public override void SaveTableColumns(string catalog, string schema, string table, ProcedureInfo[] columns)
		{
		}

		public override void SaveViewColumns(string catalog, string schema, string table, ProcedureInfo[] columns)
		{
		}

		public override void SaveIndexes(string catalog, string schema, string table, ColumnDescriptor[] indexes)
		{
		}

		public override void SaveForeignKeys(string catalog, string schema, string table, ParameterInfo2[] keys)
		{
		}

		public override void SavePrimaryKeys(string catalog, string schema, string table, ParameterInfo2[] keys)
		{
		}

		public override void SaveParameters(string catalog, string schema, string procedure, ConnectionSettings[] parameters)
		{
		}

		public override void SaveFunctions(string catalog, string schema, string function, FieldDescriptor[] functions)
		{
		}

		public override void SaveDataTypes(string catalog, string schema, string table, int dataType, ServerDetails[] types)
		{
		}

		public override void SaveTable(TableInfo table)
		{
		}

		public override void SaveTableIndexes(MappingSpec table, ColumnDescriptor[] indexes)
		{
		}

		public override object ExecuteQuery(string catalog, string schema, string table, string query)
		{
			return emptyResult;
		}

		public override object ExecuteScalar(string catalog, string schema, string table, string query)
		{
			return emptyResult;
		}

		public override long GetVersion()
		{
			// Nothing is ever loaded, so this reader reports a fixed version.
			return NumericConstants.ZeroValue;
		}
	}
}
