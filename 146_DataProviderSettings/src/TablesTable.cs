using System;

namespace DataProviderSettings
{
	/// <summary>
	/// System metadata 'Tables' query.
	///
	/// - Describes the tables available through the driver, including table name, type (table, view, etc...), and description.
	///
	/// - Tables associated with a catalog and schema are returned which match the specified search pattern(s).
	/// </summary>
	internal sealed class TablesTable : SystemTable
	{
		public static readonly int CatalogOrdinal = 0;
		public static readonly int SchemaOrdinal = 1;
		public static readonly int TableNameOrdinal = 2;
		public static readonly int TableTypeOrdinal = 3;
		public static readonly int DescriptionOrdinal = 4;
		public static readonly int IsUpdateableOrdinal = 5;

		public TablesTable() : base("sys_tables")
		{
			this.FixedColumnCount = 6;
			this.extraColumns = this.ParseExtraColumns(CacheFeature.SysTablesColumns);
			this.columns = new ColumnInfo[this.FixedColumnCount + this.extraColumns.Length];

			// Required columns

			this.columns[TablesTable.CatalogOrdinal] = this.CreateVarcharColumn(TablesTable.CatalogOrdinal, "CatalogName", 255);
			this.columns[TablesTable.SchemaOrdinal] = this.CreateVarcharColumn(TablesTable.SchemaOrdinal, "SchemaName", 255);
			this.columns[TablesTable.TableNameOrdinal] = this.CreateVarcharColumn(TablesTable.TableNameOrdinal, "TableName", 512);
			this.columns[TablesTable.TableTypeOrdinal] = this.CreateVarcharColumn(TablesTable.TableTypeOrdinal, "TableType", 512);
			this.columns[TablesTable.DescriptionOrdinal] = this.CreateVarcharColumn(TablesTable.DescriptionOrdinal, "Description", 512);

			// Optional columns

			this.columns[TablesTable.IsUpdateableOrdinal] = this.CreateBoolColumn(TablesTable.IsUpdateableOrdinal, "IsUpdateable");

			this.InitializeColumns();
		}

		/// <summary>
		/// Retrieves a resultset containing a list of tables for the given catalogs and schemas where the table name and table type are also
		/// pattern-matched to the supplied inputs supplied in query parameters.
		/// </summary>
		/// <param name="context">Provider context.</param>
		/// <param name="query">The current query.</param>
		/// <param name="parameters">The parameters provided with the request.</param>
		/// <returns></returns>
		public override RowList<IValueTree> BuildRows(ProviderContext context, RestrictionBag query, ColumnBinder parameters)
		{
			SageConnection jdbcConn = (SageConnection)((ConnectionMetadataProvider)context).GetContext();

			// Filter resolution is outside the try here, so parameter errors escape unwrapped.
			string catalogName = this.ResolveName(query, "CatalogName", parameters);
			string schemaName = this.ResolveName(query, "SchemaName", parameters);
			string tableName = this.ResolveName(query, "TableName", parameters);
			// TableType can hold several values, for example from an IN list; null means every
			// type.
			string[] tableTypes = this.GetParameterNames(query, "TableType", parameters);

			GJ opts = new GJ();
			opts.F = jdbcConn.GetBoolOption(CacheFeature.DefaultQualifier, true);
			opts.i = false;
			opts.e = true;
			// Only this option is read from global setup; the others are fixed or taken from the
			// connection.
			opts.j = ProviderSetup.LicenseCatalog.J(CacheFeature.UpdateChecked, true);

			TableInfo[] tables;

			try
			{
				tables = jdbcConn.GetTableSchemaRows(catalogName, schemaName, tableName, tableTypes, opts);
			}
			catch (Exception exception)
			{
				throw new ProviderException("", KeywordHelper.WA(exception), exception);
			}

			if (tables == null)
			{
				return new RowList<IValueTree>();
			}

			RowList<IValueTree> results = new RowList<IValueTree>();

			foreach (TableInfo table in tables)
			{
				RowValues row = new RowValues(this.columns.Length);
				row.M(this.columns.Length);
				row.R(TablesTable.CatalogOrdinal, (object)table.Ha());
				row.R(TablesTable.SchemaOrdinal, (object)table.HK());
				row.R(TablesTable.TableNameOrdinal, (object)table.He());
				row.R(TablesTable.TableTypeOrdinal, (object)table.HQ());
				row.R(TablesTable.DescriptionOrdinal, (object)table.Hm());
				row.R(TablesTable.IsUpdateableOrdinal, (object)TablesTable.GetUpdateableValue(table, table.HQ()));

				this.FillRowValues(row, table);

				RowSource line = new RowSource("", new RowOptions(false, this.columnIndex, row, null));
				IValueTree item = new DataRowWrapper(line, true);

				results.Add(item);
			}

			return results;
		}

		/// <summary>
		/// Views default to not updateable and other types to updateable when the object gives no
		/// IsUpdateable value; the result is the text "true" or "false".
		/// </summary>
		private static string GetUpdateableValue(TableInfo table, string tableType)
		{
			// An empty type falls back to the object's own type.
			if (KeywordHelper.Qk(tableType))
			{
				tableType = table.HQ();
			}
			bool isHidden;
			if (KeywordHelper.nF("VIEW", tableType))
			{
				isHidden = false;
			}
			else
			{
				isHidden = true;
			}
			string value;
			if (KeywordHelper.nT(table.sg("IsUpdateable"), isHidden))
			{
				value = "true";
			}
			else
			{
				value = "false";
			}
			return value;
		}
	}
}
