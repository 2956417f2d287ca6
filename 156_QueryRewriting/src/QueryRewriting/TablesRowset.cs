/*
 * Produces the table-listing rowset. It has nine base columns from CatalogName to IsStandardTable,
 * customized columns from OptionKey.TablesQuery, and an ExtraInfo column when the IncludeExtraInfo
 * setting is on. BuildRows turns the query's conditions on CatalogName, SchemaName and TableName
 * into value lists, reads tables for every combination of them with the TableType values as an
 * extra filter, and writes one row per TableInfo. GetColumns and BuildRows build the column list
 * the same way, so the reported metadata matches the rows.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
    internal sealed class TablesRowset : SchemaRowsetBase
	{
		public static readonly int CatalogNameColumn = 0;
		public static readonly int SchemaNameColumn = 1;
		public static readonly int TableNameColumn = 2;
		public static readonly int TableTypeColumn = 3;
		public static readonly int DescriptionColumn = 4;
		public static readonly int IsInsertableColumn = 5;
		public static readonly int IsUpdateableColumn = 6;
		public static readonly int IsDeletableColumn = 7;
		public static readonly int IsStandardTableColumn = 8;

		public TablesRowset()
            : base("sys_tables")
		{
		}

		public override void Initialize()
		{
			this.Columns = new ColumnInfo2[9];
			this.Columns[CatalogNameColumn] = this.CreateColumn(CatalogNameColumn, "CatalogName", 255);
			this.Columns[SchemaNameColumn] = this.CreateColumn(SchemaNameColumn, "SchemaName", 255);
			this.Columns[TableNameColumn] = this.CreateColumn(TableNameColumn, "TableName", 512);
			this.Columns[TableTypeColumn] = this.CreateColumn(TableTypeColumn, "TableType", 512);
			this.Columns[DescriptionColumn] = this.CreateColumn(DescriptionColumn, "Description", 512);
			this.Columns[IsInsertableColumn] = this.CreateIntegerColumn(IsInsertableColumn, "IsInsertable");
			this.Columns[IsUpdateableColumn] = this.CreateIntegerColumn(IsUpdateableColumn, "IsUpdateable");
			this.Columns[IsDeletableColumn] = this.CreateIntegerColumn(IsDeletableColumn, "IsDeletable");
			this.Columns[IsStandardTableColumn] = this.CreateIntegerColumn(IsStandardTableColumn, "IsStandardTable");

			base.Initialize();
		}

		protected internal override Nullable<OptionKey> GetSchemaId()
		{
			Nullable<OptionKey> reOut = new Nullable<OptionKey>(OptionKey.TablesQuery);
			return reOut;
		}

        public override ColumnInfo2[] GetColumns(IQuerySource source)
		{
			Connection connection = (Connection)(((ConnectionAdapter)source).gn());

			// If we do not have 'IncludeExtraInfo' set then we must not include it in the result set.
            XmlNodeBase[] customized_columns = this.GetCustomizedColumns(source);
            customized_columns = this.AppendExtraInfo(customized_columns, connection.GetSettingBool("IncludeExtraInfo", false));

            ColumnInfo2[] columns = this.MergeColumns(this.Columns, customized_columns);
			return columns;
		}

        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode query, BindParameterList parameters)
		{
			Connection connection = (Connection)((ConnectionAdapter)source).gn();

            // When ColumnMapRewriter.MB is true for this connection and Tables, each of the three
            // restrictions becomes a single ResolveName value, possibly null. Otherwise
            // ResolveRestrictionValues may give several values or null.
            bool does_filter_by_table_name = ColumnMapRewriter.MB(connection, "Tables");

            string[] catalog_pattern_values = does_filter_by_table_name ? new string[] { ResolveName(query, "CatalogName", parameters) } : this.ResolveRestrictionValues(query, "CatalogName", parameters);
            string[] schema_pattern_values = does_filter_by_table_name ? new string[] { ResolveName(query, "SchemaName", parameters) } : this.ResolveRestrictionValues(query, "SchemaName", parameters);
            string[] table_name_pattern_values = does_filter_by_table_name ? new string[] { ResolveName(query, "TableName", parameters) } : this.ResolveRestrictionValues(query, "TableName", parameters);
            // TableType values are passed whole to every ReadTables call instead of taking part in
            // the combinations.
            string[] table_type_values = this.ResolveParameterValues(query, "TableType", parameters);

            // Trace and Strict follow connection options with true as the default; the other flags
            // are fixed.
            CommandOptions filter = new CommandOptions();
            filter.Trace = connection.GetBoolOptionOr(OptionKey.TraceMetadata, true);
            filter.Retry = false;
            filter.Secure = true;
            filter.Log = true;
            filter.Debug = true;
            filter.Strict = connection.GetBoolOptionOr(OptionKey.GetSchemaPseudoTables, true);
            filter.Async = true;

            TableList tables = new TableList();
            // One ReadTables call runs per catalog, schema and table triple. With no restrictions
            // at all this is a single call with three nulls.
            ResultList<string[]> combination = this.CombineRestrictions(catalog_pattern_values, schema_pattern_values, table_name_pattern_values);
			for (int i = 0; i < combination.ra(); ++i)
			{
                string[] element = combination.LB(i);
				try
				{
					tables.A(connection.ReadTables(element[0], element[1], element[2], table_type_values, filter));
				}
                catch (System.Exception e)
                {
					// Errors flagged by IsIgnorableError are rethrown. A driver failure drops
					// everything gathered so far and returns an empty list, and any other error
					// just skips that triple.
					if (this.IsIgnorableError(source, e))
						throw;
					else if (ExceptionConverter.IsDriverFailure(e))
						return new ResultList<ResultRow>();
				}
			}

			if (0 == tables.t())
				return new ResultList<ResultRow>();

            ResultList<ResultRow> r = new ResultList<ResultRow>();
            // FillCustomValues writes customized values, including ExtraInfo, after the nine base
            // columns, in the same order GetColumns reports.
            XmlNodeBase[] customized_columns = this.GetCustomizedColumns(source);
            customized_columns = this.AppendExtraInfo(customized_columns, connection.GetSettingBool("IncludeExtraInfo", false));

            ColumnInfo2[] columns = this.MergeColumns(this.Columns, customized_columns);
            FPS columns_metadata = this.BuildColumnIndex(columns);

			for (int i = 0; i < tables.t(); ++i)
			{
				TableInfo table_information = tables.TableAt(i);
				RowValues row = new RowValues(columns.Length);
				row.R(columns.Length);

				// For a table whose type passes uQ against VIEW, the three permission columns fall
				// back to false when their text is empty; other tables get null then.
				// IsStandardTable skips NormalizeBoolean and is written as true or false from uD,
				// with false passed as its second argument.
				bool view = StringUtil2.uQ("VIEW", table_information.Y());
				row.W(CatalogNameColumn, table_information.W());
				row.W(SchemaNameColumn, table_information.b());
				row.W(TableNameColumn, table_information.E());
				row.W(TableTypeColumn, table_information.Y());
				row.W(DescriptionColumn, table_information.q());
				row.W(IsInsertableColumn, this.NormalizeBoolean(table_information.ResolveText("IsInsertable"), view ? "false" : null));
				row.W(IsUpdateableColumn, this.NormalizeBoolean(table_information.ResolveText("IsUpdateable"), view ? "false" : null));
				row.W(IsDeletableColumn, this.NormalizeBoolean(table_information.ResolveText("IsDeletable"), view ? "false" : null));
				row.W(IsStandardTableColumn, StringUtil2.uD(table_information.ResolveText("IsStandardTable"), false) ? "true" : "false");

				FillCustomValues(customized_columns, row, table_information);

				ResultRow d = new RowResult(new ResultSource("", new RowSource(false, columns_metadata, row, null)), true);
				r.Add(d);
			}

			return r;
		}
	}
}
