/*
 * Provides the sys_tableTypes metadata table, listing the table type names the connection core
 * reports. Configure defines two columns, Name and Type, as ColumnSpec values whose names are
 * normalised when NameOptions.Normalize is set. GetRows emits one row per table type with Type set
 * to TABLE, then one row per view type with Type set to VIEW.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;



namespace QueryRewriting {
	sealed class TableTypesTable : MetadataTableBase {

		public static readonly int NameIndex = 0;
		public static readonly int TypeIndex = 1;

		public TableTypesTable()
			: base("sys_tableTypes") {
		}
		
		public override void Configure() {

			Columns = new ProcedureInfo[2];

			// Each name argument passes through NormalizeName only when NameOptions.Normalize is
			// set. The numeric and flag arguments are identical for both columns.
			Columns[NameIndex] = new ColumnSpec(NameIndex, NameOptions.Normalize ? ImportHelpers.NormalizeName("EvdeFen") : "EvdeFen", NameOptions.Normalize ? ImportHelpers.NormalizeName("ServiceNow") : "ServiceNow", NameOptions.Normalize ? ImportHelpers.NormalizeName(TableName) : TableName, NameOptions.Normalize ? ImportHelpers.NormalizeName(TableName) : TableName, NameOptions.Normalize ? ImportHelpers.NormalizeName("Name") : "Name", NameOptions.Normalize ? ImportHelpers.NormalizeName("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
			Columns[TypeIndex] = new ColumnSpec(TypeIndex, NameOptions.Normalize ? ImportHelpers.NormalizeName("EvdeFen") : "EvdeFen", NameOptions.Normalize ? ImportHelpers.NormalizeName("ServiceNow") : "ServiceNow", NameOptions.Normalize ? ImportHelpers.NormalizeName(TableName) : TableName, NameOptions.Normalize ? ImportHelpers.NormalizeName(TableName) : TableName, NameOptions.Normalize ? ImportHelpers.NormalizeName("Type") : "Type", NameOptions.Normalize ? ImportHelpers.NormalizeName("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);

			base.Configure();
		}

		public override ItemList<ImportRecord> GetRows(IBaseConnection connection, LiveTableTarget restrictions, BatchOptions batchOptions) {
			var p = (ConnectionCore)((MetadataConnection)connection).GetCore();

			TableTypeList typelist = p.GetTableTypes();
			string[] typeTables;
			string[] typeWiews;

			// Without a TableTypeList from the core, the lists fall back to a single TABLE and a
			// single VIEW entry.
			if (typelist != null) {
				typeTables = typelist.GetTables();
				typeWiews = typelist.GetViews();
			}
			else {
				typeTables = new string[] { "TABLE" };
				typeWiews = new string[] { "VIEW" };
			}

			var resultrows = new ItemList<ImportRecord>();

			ProcedureInfo[] columns = MergeColumns(Columns, null);

			var schema = GetSchema(columns);

			for (var i = 0; i < typeTables.Length; i++) {
				// Rows are filled with Add in column order rather than EnsureSize and Set. This
				// depends on Name being index 0 and Type index 1.
				var row = new RowData(columns.Length);
				row.Add(typeTables[i]);
				row.Add("TABLE");

				ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
				resultrows.Add(odbcRow);
			}

			// View rows always follow all table rows in the result.
			for (var i = 0; i < typeWiews.Length; i++) {
				var row = new RowData(columns.Length);
				row.Add(typeWiews[i]);
				row.Add("VIEW");

				ImportRecord odbcRow = new OdbcRow(new OdbcRowIdentity("", new OdbcRowSet(false, schema, row, null)), true);
				resultrows.Add(odbcRow);

			}

			return resultrows;
		}
	}
}
