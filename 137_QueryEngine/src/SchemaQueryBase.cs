/*
 * Base query command whose column map only knows a DUAL table: PrepareQuery resolves the result
 * table into connectionInfo and builds its column map, and ExecuteCore builds a reader over the
 * DUAL columns and wraps it in a ConvertingResultSet. The DUAL column metadata is built once, kept
 * in a static field and shared by every instance under a static lock.
 */
namespace QueryEngine
{
	using System;
	using System.Threading;
	internal class SchemaQueryBase : QueryCommandBase
	{
		protected internal override void PrepareQuery()
		{
			base.PrepareQuery();
			this.BuildSelectColumns(base.CurrentQuery);
			this.connectionInfo = this.GetResultName();
			// BuildColumnMap is virtual, so subclasses such as MetadataConnection supply their own
			// map here; connectionInfo must be set first because its A() value is the table
			// argument.
			this.ColumnDefinitions = this.BuildColumnMap("", "", this.connectionInfo.A(), null);
			if (!StringUtil.wF(this.connectionInfo.A()) && base.CurrentQuery.S() != null)
			{
				this.ReplaceQuery(QueryTreeRewriter2.ApplyRootFilter(base.CurrentQuery, this));
			}
		}
		protected internal override DataReader ExecuteCore()
		{
			ColumnSet select = base.CurrentQuery.S();
			// When connectionInfo.Iy() holds, its C() value becomes the table name of every result
			// column; otherwise each column keeps its own mc() value.
			string tableAlias = this.connectionInfo.Iy() ? this.connectionInfo.C() : null;
			ColumnMetadataCollection columns = this.GetDualColumns(null, null, "dual");
			ColumnMetadataCollection resultColumns = new ColumnMetadataCollection();
			IColumnInfo[] array2 = columns.GetAllColumns();
			for (int i = 0; i < array2.Length; i++)
			{
				IColumnInfo column = array2[i];
				resultColumns.Q(ColumnDefinition3.G(column.mJ(), column.mc(), StringUtil.wF(tableAlias) ? column.mc() : tableAlias, column.mf(), column.mf(), column));
			}
			JsonArray aoObjects = new JsonArray();
			aoObjects.Add(null);
			DataReader reader = new QueryBuilder(this.Connection, null).A(resultColumns.GetAllColumns(), aoObjects).R();
			ConversionState types_LOAD = new ConversionState(this.Connection, null, new IColumnInfo[0]);
			types_LOAD.H(ConnectionOption.TypeDetectionScheme, "Disable");
			ConvertingResultSet resultSet = new ConvertingResultSet(this.Connection, select, reader);
			resultSet.SetColumnResolver(new ColumnFactory(reader.GetColumns()));
			resultSet.SetConversionState(types_LOAD);
			resultSet.SetUseAliases(false);
			resultSet.Initialize();
			return resultSet;
		}
		protected internal virtual SyncHashtable<string, ColumnMetadataCollection> BuildColumnMap(string catalog, string schema, string table, ItemList<ProjectionItem> projections)
		{
			SyncHashtable<string, ColumnMetadataCollection> map = new SyncHashtable<string, ColumnMetadataCollection>();
			// Only tables that LikeMatcher.M matches against "DUAL" get an entry; any other name
			// yields an empty map.
			if (LikeMatcher.M(table, "DUAL"))
			{
				map.Put(table.ToLower(), this.GetDualColumns(catalog, schema, table.ToLower()));
			}
			return map;
		}
		private ColumnMetadataCollection GetDualColumns(string catalog, string schema, string table)
		{
			object obj = null;
			bool lockTaken = false;
			ColumnMetadataCollection result;
			try
			{
				Monitor.Enter(obj = SchemaQueryBase.syncRoot, ref lockTaken);
				// The first caller's catalog, schema and table decide the cached columns;
				// arguments from later calls are ignored.
				if (SchemaQueryBase.dualColumns == null)
				{
					SchemaQueryBase.dualColumns = MetaHelper.T(catalog, schema, table);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(obj);
				}
			}
			// Each caller gets a new collection over the shared array.
			result = new ColumnMetadataCollection(SchemaQueryBase.dualColumns);
			return result;
		}
		protected internal static object syncRoot = new object();
		private static IColumnInfo[] dualColumns;
		protected internal TableInfo connectionInfo;
	}
}
