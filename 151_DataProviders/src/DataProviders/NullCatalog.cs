/*
 * An empty metadata implementation. Every lookup returns a new empty array; GetParent, Query,
 * Explain and Execute return null; GetCount is 0 and HasItems is false; and every lifecycle and
 * transaction method does nothing. CrossApplyQuery passes an instance as the second argument when
 * it builds its MetadataProvider.
 */
namespace DataProviders {
	internal sealed class NullCatalog : IDatabricksMetadata {

		public NullCatalog()
		{
		}
		/// <summary>
		/// Returns null, so a caller walking up parents stops here.
		/// </summary>
		public IDatabricksMetadata GetParent()
		{
			IDatabricksMetadata parent = null;
			return parent;
		}
		public int GetCount()
		{
			int count = 0;
			return count;
		}
		public bool HasItems()
		{
			bool hasItems = false;
			return hasItems;
		}
		public CatalogInfo[] GetAllTables()
		{
			// Empty arrays rather than null let callers loop over results without a null check.
			CatalogInfo[] result = new CatalogInfo[0];
			return result;
		}
		public SchemaInfo[] GetColumns(string table)
		{
			SchemaInfo[] result = new SchemaInfo[0];
			return result;
		}
		public TableInfo[] GetIndexes(string catalog, string schema, string table, string[] types)
		{
			TableInfo[] result = new TableInfo[0];
			return result;
		}
		public ColumnInfo[] GetRoutines(string catalog, string schema, string routine, string column)
		{
			ColumnInfo[] result = new ColumnInfo[0];
			return result;
		}
		public PrimaryKeyInfo[] GetTriggers(string catalog, string schema, string table)
		{
			PrimaryKeyInfo[] result = new PrimaryKeyInfo[0];
			return result;
		}
		public PrivilegeInfo[] GetPrivileges(string catalog, string schema, string table, int kind)
		{
			PrivilegeInfo[] result = new PrivilegeInfo[0];
			return result;
		}
		public KeyColumnInfo[] GetTablePrivileges(string catalog, string schema, string table)
		{
			KeyColumnInfo[] result = new KeyColumnInfo[0];
			return result;
		}
		public FunctionInfo[] GetSchemas(string catalog, string schema, string table)
		{
			FunctionInfo[] result = new FunctionInfo[0];
			return result;
		}
		public SuperTypeInfo[] GetSequences(string catalog, string schema, string table)
		{
			SuperTypeInfo[] result = new SuperTypeInfo[0];
			return result;
		}
		public FunctionInfo[] GetViews(string catalog, string schema, string table)
		{
			FunctionInfo[] result = new FunctionInfo[0];
			return result;
		}
		public SuperTypeInfo[] GetSynonyms(string catalog, string schema, string table)
		{
			SuperTypeInfo[] result = new SuperTypeInfo[0];
			return result;
		}
		public IOperation Query(CommandExecution execution)
		{
			IOperation operation = null;
			return operation;
		}
		public PlanInfo Explain(IOperation operation)
		{
			PlanInfo plan = null;
			return plan;
		}
		public IBlockReader Execute(IOperation operation, CommandSink sink, int mode)
		{
			// Returns no reader; GetRows in CrossApplyQuery treats a null reader as an empty
			// column list.
			IBlockReader reader = null;
			return reader;
		}
		/// <summary>
		/// The connection and transaction methods are empty, so they may be called in any order and
		/// any number of times with no effect.
		/// </summary>
		public void Open()
		{
		}
		public void Close()
		{
		}
		public void Flush()
		{
		}
		public void Reset()
		{
		}
		public void SetAutoCommit(bool autoCommit)
		{
		}
		public void Begin()
		{
		}
		public void Commit()
		{
		}
		public void Rollback()
		{
		}
		public void SetTimeout(int timeout)
		{
		}
		public void Attach(IOperation operation)
		{
		}
	} /* class DataProviders.NullCatalog */
} /* Package DataProviders */
