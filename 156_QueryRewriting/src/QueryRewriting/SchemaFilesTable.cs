/*
 * Lists the tables whose metadata carries a non-empty "Location" text as sys_schema_files rows of
 * catalog, schema, name, type and location. BuildRows resolves the catalog, schema and name
 * filters from the query, reads table metadata from the connection with options drawn partly from
 * connection settings, and emits one row per table that has a location. Tables without a location
 * are skipped.
 */
using System;

namespace QueryRewriting
{
	internal sealed class SchemaFilesTable : SchemaRowsetBase
	{
		public static readonly int CatalogNameColumn = 0;
		public static readonly int SchemaNameColumn = 1;
		public static readonly int NameColumn = 2;
		public static readonly int TypeColumn = 3;
		public static readonly int LocationColumn = 4;
		public SchemaFilesTable() : base("sys_schema_files")
		{
		}
		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[5];
			this.Columns[SchemaFilesTable.CatalogNameColumn] = CreateColumn(SchemaFilesTable.CatalogNameColumn, "CatalogName", 255);
			this.Columns[SchemaFilesTable.SchemaNameColumn] = CreateColumn(SchemaFilesTable.SchemaNameColumn, "SchemaName", 255);
			this.Columns[SchemaFilesTable.NameColumn] = CreateColumn(SchemaFilesTable.NameColumn, "Name", 255);
			this.Columns[SchemaFilesTable.TypeColumn] = CreateColumn(SchemaFilesTable.TypeColumn, "Type", 255);
			this.Columns[SchemaFilesTable.LocationColumn] = CreateColumn(SchemaFilesTable.LocationColumn, "Location", 2000);
			base.Initialize();
		}
		public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
		{
			Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
			// Each resolved value is passed on to ReadTables, so the query's catalog, schema and
			// name restrict which tables are read.
			string catalog = this.ResolveName(node, "CatalogName", parameters);
			string schema = this.ResolveName(node, "SchemaName", parameters);
			string name = this.ResolveName(node, "Name", parameters);
			CommandOptions options = new CommandOptions();
			// Two flags follow connection options, each defaulting to true when unset. The other
			// four are fixed for this read.
			options.Trace = connection.GetBoolOptionOr(OptionKey.FetchTableMetadata, true);
			options.Retry = false;
			options.Secure = true;
			options.Log = true;
			options.Debug = true;
			options.Strict = connection.GetBoolOptionOr(OptionKey.StrictSchemaMatch, true);
			TableInfo[] tables = connection.ReadTables(catalog, schema, name, null, options);
			// A null table array yields an empty list rather than an error.
			if (tables == null)
			{
				return new ResultList<ResultRow>();
			}
			ResultList<ResultRow> rows = new ResultList<ResultRow>();
			ColumnInfo2[] columns = MergeColumns(this.Columns, null);
			ColumnIndex columnIndex = this.BuildColumnIndex(columns);
			for (int i = 0; i < tables.Length; i++)
			{
				TableInfo table = tables[i];
				// Only tables whose Location text is non-empty produce a row, so the row count can
				// be lower than the table count.
				string location = table.ResolveText("Location");
				if (!StringUtil2.IsNullOrEmpty(location))
				{
					RowValues values = new RowValues(columns.Length);
				values.SetLength(columns.Length);
				values.SetValue(SchemaFilesTable.CatalogNameColumn, table.GetCatalog());
				values.SetValue(SchemaFilesTable.SchemaNameColumn, table.GetSchema());
				values.SetValue(SchemaFilesTable.NameColumn, table.GetName());
				values.SetValue(SchemaFilesTable.TypeColumn, table.GetTableType());
				values.SetValue(SchemaFilesTable.LocationColumn, location);
				ResultRow row = new RowResult(new ResultSource("", new RowSource(false, columnIndex, values, null)), true);
				rows.Add(row);
				};
			}
			return rows;
		}
	}
}
