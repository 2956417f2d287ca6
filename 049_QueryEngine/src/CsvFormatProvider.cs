/*
 * Presents a CSV source through the connection base class. Catalog, schema, table, column,
 * cross-reference, index, procedure, plan and query calls, plus Open and Close, go straight to the
 * object held in M, and its results come back unchanged. The connection string, driver, metadata
 * format and value conversion overrides return null. Row transfer goes through a batch runner that
 * is created on first use and kept in L.
 */
namespace QueryEngine {
using System.Data.SqlTypes;
internal partial class CsvFormatProvider : RealDbConnectionBase
{
	public override QueryOptions GetConnectionOptions()
	{
		QueryOptions options = new QueryOptions();
		// Only Keys is set on the options: five uppercase statement keywords, with BULKINSERT as
		// an entry separate from INSERT.
		options.Keys = new string[] { "CREATE", "DROP", "ALTER", "INSERT", "BULKINSERT" };
		QueryOptions result = options;
		return result;
	}

	public override TypeNameKey[] GetCatalogs()
	{
		// This and the delegating methods below return M's result as is, so a null or empty result
		// from M reaches the caller unchanged.
		TypeNameKey[] result = M.GetCatalogs();
		return result;
	}

	public override NamedDescriptor[] GetSchemas(string catalog)
	{
		NamedDescriptor[] result = M.GetSchemas(catalog);
		return result;
	}

	public override CacheKey[] GetTables(string catalog, string schema, string table, string[] types)
	{
		CacheKey[] result = M.GetTables(catalog, schema, table, types);
		return result;
	}

	public override ColumnMetadata[] GetColumns(string catalog, string schema, string table)
	{
		ColumnMetadata[] result = M.GetColumns(catalog, schema, table);
		return result;
	}

	public override FieldDefinition[] GetCrossReferences(string catalog, string schema, string table, int kind)
	{
		FieldDefinition[] result = M.GetCrossReferences(catalog, schema, table, kind);
		return result;
	}

	public override ColumnSpec[] GetIndexes(string catalog, string schema, string table)
	{
		ColumnSpec[] result = M.GetIndexes(catalog, schema, table);
		return result;
	}

	public override ModuleDescriptor[] GetProcedures(string catalog, string schema, string procedure)
	{
		ModuleDescriptor[] result = M.GetProcedures(catalog, schema, procedure);
		return result;
	}

	public override ScanSettings[] GetProcedureParameters(string catalog, string schema, string procedure)
	{
		ScanSettings[] result = M.GetProcedureParameters(catalog, schema, procedure);
		return result;
	}

	public override FunctionSignature GetExecutionPlan(ConnectionHandle handle)
	{
		FunctionSignature result = M.GetExecutionPlan(handle);
		return result;
	}

	public override DbConnection2 ExecuteQuery(ConnectionHandle handle, DataValueCollection values, int flags)
	{
		DbConnection2 result = M.ExecuteQuery(handle, values, flags);
		return result;
	}

	protected internal override string GetProviderName()
	{
		// The name is fixed and does not depend on any setting.
		string result = "CSV";
		return result;
	}

	protected internal override string BuildConnectionString(SynchronizedTable<string, string> settings)
	{
		// The result is null whatever the settings hold, so this provider never builds a
		// connection string itself.
		string result = null;
		return result;
	}

	protected internal override DataProviderBase CreateDriver(string name, string connectionString,
	SynchronizedTable<string, string> settings)
	{
		DataProviderBase result = null;
		return result;
	}

	protected internal override DdlTypeRewriter CreateMetaDataFormat()
	{
		DdlTypeRewriter result = null;
		return result;
	}

	protected internal override object ConvertValue(object value, int sourceType, int targetType)
	{
		object result = null;
		return result;
	}

	public override void Open()
	{
		M.Open();
	}

	public override void Close()
	{
		M.Close();
	}

	public override AlterResult TransferRows(DbConnection2 source, QueryField target, AlterOptions options)
	{
		AlterResult result;
		// The runner is created only when L is null and is then reused for later transfers, with
		// this provider passed to it.
		if (L == null)
			L = new ParameterizedBatchRunner(this);
		result = L.ExecuteBatch(source, target, options);
		return result;
	}

	static CsvFormatProvider()
	{
		// These are setting-key names, all lowercase strings; only the connection key starts with
		// an underscore.
		PreferredDateFormats = "preferreddateformats";
		FileName = "filename";
		connectionKey = "_connection";
		Delimiter = "delimiter";
		OutputBom = "outputbom";
	}
}
}
