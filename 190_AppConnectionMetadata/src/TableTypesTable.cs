/*
 * Reports the table and view types known to the session's catalog as a two-column virtual system
 * table of Name and Type. BuildRowSet takes the type lists from the provider's table catalog, or
 * falls back to a single "TABLE" and a single "VIEW" when there is no catalog. It emits every
 * table type tagged "TABLE", then every view type tagged "VIEW".
 */
using System;

namespace App.ConnectionMetadata
{
	internal sealed class TableTypesTable : SchemaTableBase
	{
		
		public TableTypesTable() : base("sys_tableTypes")
		{
		}
		public override void DefineColumns()
		{
			// Both columns are built directly with ColumnDescriptor2 instead of the helpers used
			// by the other tables. Each name passes through TextUtil.NormalizeName when
			// Settings.NormalizeNames is on, and is used as written otherwise.
			this.Columns = new ColumnInfo[2];
			this.Columns[TableTypesTable.NameOrdinal] = new ColumnDescriptor2(TableTypesTable.NameOrdinal, base.Settings.NormalizeNames ? TextUtil.NormalizeName("EvdeFen") : "EvdeFen", base.Settings.NormalizeNames ? TextUtil.NormalizeName("SAPGateway") : "SAPGateway", base.Settings.NormalizeNames ? TextUtil.NormalizeName(SystemSchemaName) : SystemSchemaName, base.Settings.NormalizeNames ? TextUtil.NormalizeName(SystemSchemaName) : SystemSchemaName, base.Settings.NormalizeNames ? TextUtil.NormalizeName("Name") : "Name", base.Settings.NormalizeNames ? TextUtil.NormalizeName("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			this.Columns[TableTypesTable.TypeOrdinal] = new ColumnDescriptor2(TableTypesTable.TypeOrdinal, base.Settings.NormalizeNames ? TextUtil.NormalizeName("EvdeFen") : "EvdeFen", base.Settings.NormalizeNames ? TextUtil.NormalizeName("SAPGateway") : "SAPGateway", base.Settings.NormalizeNames ? TextUtil.NormalizeName(SystemSchemaName) : SystemSchemaName, base.Settings.NormalizeNames ? TextUtil.NormalizeName(SystemSchemaName) : SystemSchemaName, base.Settings.NormalizeNames ? TextUtil.NormalizeName("Type") : "Type", base.Settings.NormalizeNames ? TextUtil.NormalizeName("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			base.DefineColumns();
		}
		public override ExpressionList<IRow> BuildRowSet(DbSession session, QueryResult query, IValueSource values)
		{
			CatalogMetadataProvider provider = (CatalogMetadataProvider) ((ProviderContext) session).GetMetadataProvider();
			TableCatalog catalog = provider.GetTableCatalog();
			string[] tableTypes;
			string[] viewTypes;
			// With no catalog the fallback gives exactly two rows: ("TABLE", "TABLE") and ("VIEW",
			// "VIEW").
			if (catalog != null)
			{
				tableTypes = catalog.GetTableTypes();
				viewTypes = catalog.GetViewTypes();
			}
			else
			{
				tableTypes = new string[]
				{
					"TABLE"
				};
				viewTypes = new string[]
				{
					"VIEW"
				};
			}
			ExpressionList<IRow> rows = new ExpressionList<IRow>();
			ColumnInfo[] columns = this.MergeColumns(base.Columns, null);
			NameValueStore nameStore = SchemaTableBase.CreateNameStore(columns);
			for (int index = 0; index < tableTypes.Length; index++)
			{
				RowCollection row = new RowCollection(columns.Length);
				// Values are appended with Add rather than set by ordinal, so the name must be
				// added first and the type second to match NameOrdinal 0 and TypeOrdinal 1.
				row.Add(tableTypes[index]);
				row.Add("TABLE");
				IRow record = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
				rows.Add(record);
			}
			for (int index = 0; index < viewTypes.Length; index++)
			{
				RowCollection row = new RowCollection(columns.Length);
				row.Add(viewTypes[index]);
				row.Add("VIEW");
				IRow record = new RowSource(new RowContext("", new RowData(false, nameStore, row, null)), true);
				rows.Add(record);
			}
			ExpressionList<IRow> result = rows;
			return result;
		}
		
		/// <summary>
		/// Positions of the two columns; the append order in BuildRowSet depends on Name being 0
		/// and Type being 1.
		/// </summary>
		public static readonly int NameOrdinal = 0;

		public static readonly int TypeOrdinal = 1;
	}
}
