/*
 * Publishes index metadata as the rows of the system table "sys_indexes". BuildColumns fixes ten
 * columns at positions 0 to 9. GetRows takes the catalog, schema and table filters from the
 * query's column set and makes one call to connection.n with a fixed msP option set. Each returned
 * entry is converted to one row, with no further filtering.
 */
using System;
using System.Data.Common;
using System.Threading;

using QueryEngine;

namespace QueryEngine {
	internal sealed class IndexesSchema: SysTable {
		public IndexesSchema(): base("sys_indexes") {
		}

		#region Fields

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int IndexNameIndex = 3;
		public static readonly int ColumnNameIndex = 4;
		public static readonly int IsUniqueIndex = 5;
		public static readonly int IsPrimaryIndex = 6;
		public static readonly int TypeIndex = 7;
		public static readonly int SortOrderIndex = 8;
		public static readonly int OrdinalPositionIndex = 9;

		#endregion

		/// <summary>
		/// With no extra column definitions the Columns array holds exactly 10 + 0 = 10 slots, one
		/// for each index constant above.
		/// </summary>
		public override void BuildColumns() {
            base.FirstColumnIndex = 10;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[IndexesSchema.CatalogNameIndex] = this.CreateColumn(IndexesSchema.CatalogNameIndex, "CatalogName", 255);
            this.Columns[IndexesSchema.SchemaNameIndex] = this.CreateColumn(IndexesSchema.SchemaNameIndex, "SchemaName", 255);
            this.Columns[IndexesSchema.TableNameIndex] = this.CreateColumn(IndexesSchema.TableNameIndex, "TableName", 512);
            this.Columns[IndexesSchema.IndexNameIndex] = this.CreateColumn(IndexesSchema.IndexNameIndex, "IndexName", 255);
            this.Columns[IndexesSchema.ColumnNameIndex] = this.CreateColumn(IndexesSchema.ColumnNameIndex, "ColumnName", 255);
            this.Columns[IndexesSchema.IsUniqueIndex] = this.CreateBooleanColumn(IndexesSchema.IsUniqueIndex, "IsUnique");
            this.Columns[IndexesSchema.IsPrimaryIndex] = this.CreateBooleanColumn(IndexesSchema.IsPrimaryIndex, "IsPrimary");
            this.Columns[IndexesSchema.TypeIndex] = this.CreateDecimalColumn(IndexesSchema.TypeIndex, "Type");
            this.Columns[IndexesSchema.SortOrderIndex] = this.CreateColumn(IndexesSchema.SortOrderIndex, "SortOrder", 255);
            this.Columns[IndexesSchema.OrdinalPositionIndex] = this.CreateDecimalColumn(IndexesSchema.OrdinalPositionIndex, "Ordinal_Position");
            base.BuildColumns();
        }

        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context) {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            string catalog = this.ResolveNameOnly(columns, "CatalogName", context);
            string schema = this.ResolveNameOnly(columns, "SchemaName", context);
            string table = this.ResolveNameOnly(columns, "TableName", context);
            // The four msP flags are fixed and do not depend on the query: R and Q are false, and
            // g and M are true.
            var options = new msP();
            options.R = false;
            options.Q = false;
            options.g = true;
            options.M = true;
            IIndexEntry[] indexes = null;
            try {
                indexes = connection.n(catalog, schema, table, options);
            }
            catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }
 
            if (indexes == null) return new ItemList<IDocumentNode>();

            var rows = new ItemList<IDocumentNode>();
            // Unlike the key tables, every entry is emitted: the filters only reach the connection
            // call, and nothing is checked per row here.
            for (int index = 0; index < indexes.Length; index++) {
                var entry = indexes[index];
                var values = new JsonArray(this.Columns.Length);
                values.C(this.Columns.Length);
                values.F(IndexesSchema.CatalogNameIndex, entry.U());
                values.F(IndexesSchema.SchemaNameIndex, entry.x());
                values.F(IndexesSchema.TableNameIndex, entry.C());
                values.F(IndexesSchema.IndexNameIndex, entry.e());
                values.F(IndexesSchema.ColumnNameIndex, entry.T());
                // The non-string accessor results are written through ToString, so the row holds
                // their text forms rather than typed values.
                values.F(IndexesSchema.IsUniqueIndex, entry.H().ToString());
                values.F(IndexesSchema.IsPrimaryIndex, entry.S().ToString());
                values.F(IndexesSchema.TypeIndex, entry.d().ToString());
                values.F(IndexesSchema.SortOrderIndex, entry.W());
                values.F(IndexesSchema.OrdinalPositionIndex, entry.B().ToString());
                // No FillRow call follows, so these rows carry only the ten fixed cells.
                var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                rows.Add(row);
            }
            return rows;
        }
	}
}
