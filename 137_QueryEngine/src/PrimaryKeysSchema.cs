/*
 * Publishes primary-key column metadata as the rows of the system table "sys_primarykeys". GetRows
 * resolves the catalog, schema and table filters for one connection.T call, with only the p flag
 * set on msQ. It then keeps the returned keys whose column name passes the ColumnName filter and
 * builds one six-column row per kept key.
 */
using System;
using System.Data.Common;
using System.Threading;
using QueryEngine;

namespace QueryEngine {
    internal sealed class PrimaryKeysSchema: SysTable {
		public PrimaryKeysSchema(): base("sys_primarykeys") {
		}

		#region Fields

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int KeySeqIndex = 4;
		public static readonly int KeyNameIndex = 5;

		#endregion

        /// <summary>
        /// The six fixed columns are the only slots in Columns, because ColumnDefinitions is empty.
        /// </summary>
        public override void BuildColumns() {
            base.FirstColumnIndex = 6;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[PrimaryKeysSchema.CatalogNameIndex] = this.CreateColumn(PrimaryKeysSchema.CatalogNameIndex, "CatalogName", 255);
            this.Columns[PrimaryKeysSchema.SchemaNameIndex] = this.CreateColumn(PrimaryKeysSchema.SchemaNameIndex, "SchemaName", 255);
            this.Columns[PrimaryKeysSchema.TableNameIndex] = this.CreateColumn(PrimaryKeysSchema.TableNameIndex, "TableName", 512);
            this.Columns[PrimaryKeysSchema.ColumnNameIndex] = this.CreateColumn(PrimaryKeysSchema.ColumnNameIndex, "ColumnName", 512);
            this.Columns[PrimaryKeysSchema.KeySeqIndex] = this.CreateDecimalColumn(PrimaryKeysSchema.KeySeqIndex, "KeySeq");
            this.Columns[PrimaryKeysSchema.KeyNameIndex] = this.CreateColumn(PrimaryKeysSchema.KeyNameIndex, "KeyName", 255);
            base.BuildColumns();
        }

        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context) {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            string catalog = this.ResolveNameOnly(columns, "CatalogName", context);
            string schema = this.ResolveNameOnly(columns, "SchemaName", context);
            string table = this.ResolveNameOnly(columns, "TableName", context);
            SysTable.NameParts columnName = this.ResolveName(columns, "ColumnName", context);
            ColumnRef[] keys = null;
            try {
                // Only p is set on keyOptions; every other msQ field keeps whatever value a new
                // msQ starts with.
                var keyOptions = new msQ();
                keyOptions.p = true;
                keys = connection.T(catalog, schema, table, keyOptions);
            }
            catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }

            // A null result, which includes a swallowed exception, gives an empty list rather than
            // null.
            if (keys == null) return new ItemList<IDocumentNode>();

            var rows = new ItemList<IDocumentNode>();
            for (int index = 0; index < keys.Length; index++) {
                var key = keys[index];
                // A non-null column Name is compared with StringUtil.MS, and otherwise a non-null
                // Catalog part with StringUtil.Ay. When both are null, no key is skipped.
                if (columnName.Name != null) { if (!StringUtil.MS(columnName.Name, key.k())) { continue; } }
                else { if (columnName.Catalog != null) { if (!StringUtil.Ay(columnName.Catalog, key.k())) { continue; } } }
                var values = new JsonArray(this.Columns.Length);
                values.C(this.Columns.Length);
                values.F(PrimaryKeysSchema.CatalogNameIndex, key.F());
                values.F(PrimaryKeysSchema.SchemaNameIndex, key.L());
                values.F(PrimaryKeysSchema.TableNameIndex, key.g());
                values.F(PrimaryKeysSchema.ColumnNameIndex, key.k());
                // KeySeq holds the text of H(), and KeyName holds Y(). Y() is the same accessor
                // that KeyColumnsSchema writes to PrimaryKeyName.
                values.F(PrimaryKeysSchema.KeySeqIndex, key.H().ToString());
                values.F(PrimaryKeysSchema.KeyNameIndex, key.Y());
                // FillRow gets the key as IStringMapper after the six fixed cells are set. Here
                // the cast throws InvalidCastException when the key lacks that interface.
                this.FillRow(values, (IStringMapper)key);
                var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                rows.Add(row);
            }
            return rows;
        }
	}
}
