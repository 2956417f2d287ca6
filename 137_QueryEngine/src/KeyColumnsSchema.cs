/*
 * Publishes key-column metadata as the rows of the system table "sys_keycolumns". The same table
 * lists primary-key columns and foreign-key columns. GetRows first resolves the catalog, schema,
 * table and column filters and returns early for certain table names. It then decides from the
 * IsKey and IsForeignKey filters which of the two passes to run. The key pass calls connection.T
 * and the foreign-key pass calls connection.C with kind 1. Key-pass rows are added first, and the
 * two passes share one output list.
 */
using System;
using System.Data.Common;
using System.Threading;
using QueryEngine;

namespace QueryEngine {
    /// <summary>
    /// One row per key column or per imported foreign-key column; IsKey and IsForeignKey tell which
    /// pass produced the row.
    /// </summary>
    internal sealed class KeyColumnsSchema: SysTable {
		public KeyColumnsSchema(): base("sys_keycolumns") {
		}

		#region Fields

		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int IsKeyIndex = 4;
		public static readonly int IsForeignKeyIndex = 5;
		public static readonly int PrimaryKeyNameIndex = 6;
		public static readonly int ForeignKeyNameIndex = 7;
		public static readonly int ReferencedCatalogNameIndex = 8;
		public static readonly int ReferencedSchemaNameIndex = 9;
		public static readonly int ReferencedTableNameIndex = 10;
		public static readonly int ReferencedColumnNameIndex = 11;

		#endregion

        /// <summary>
        /// The twelve fixed columns fill the whole Columns array, because ColumnDefinitions is
        /// empty.
        /// </summary>
        public override void BuildColumns() {
            base.FirstColumnIndex = 12;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[KeyColumnsSchema.CatalogNameIndex] = this.CreateColumn(KeyColumnsSchema.CatalogNameIndex, "CatalogName", 255);
            this.Columns[KeyColumnsSchema.SchemaNameIndex] = this.CreateColumn(KeyColumnsSchema.SchemaNameIndex, "SchemaName", 255);
            this.Columns[KeyColumnsSchema.TableNameIndex] = this.CreateColumn(KeyColumnsSchema.TableNameIndex, "TableName", 512);
            this.Columns[KeyColumnsSchema.ColumnNameIndex] = this.CreateColumn(KeyColumnsSchema.ColumnNameIndex, "ColumnName", 512);
            this.Columns[KeyColumnsSchema.IsKeyIndex] = this.CreateBooleanColumn(KeyColumnsSchema.IsKeyIndex, "IsKey");
            this.Columns[KeyColumnsSchema.IsForeignKeyIndex] = this.CreateBooleanColumn(KeyColumnsSchema.IsForeignKeyIndex, "IsForeignKey");
            this.Columns[KeyColumnsSchema.PrimaryKeyNameIndex] = this.CreateColumn(KeyColumnsSchema.PrimaryKeyNameIndex, "PrimaryKeyName", 255);
            this.Columns[KeyColumnsSchema.ForeignKeyNameIndex] = this.CreateColumn(KeyColumnsSchema.ForeignKeyNameIndex, "ForeignKeyName", 255);
            this.Columns[KeyColumnsSchema.ReferencedCatalogNameIndex] = this.CreateColumn(KeyColumnsSchema.ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
            this.Columns[KeyColumnsSchema.ReferencedSchemaNameIndex] = this.CreateColumn(KeyColumnsSchema.ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
            this.Columns[KeyColumnsSchema.ReferencedTableNameIndex] = this.CreateColumn(KeyColumnsSchema.ReferencedTableNameIndex, "ReferencedTableName", 512);
            this.Columns[KeyColumnsSchema.ReferencedColumnNameIndex] = this.CreateColumn(KeyColumnsSchema.ReferencedColumnNameIndex, "ReferencedColumnName", 512);
            base.BuildColumns();
        }

		public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context)
		{
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            string catalog = this.ResolveNameOnly(columns, "CatalogName", context);
            string schema = this.ResolveNameOnly(columns, "SchemaName", context);
            string table = this.ResolveNameOnly(columns, "TableName", context);

            // The same list is returned by the early exit, and both passes append to it.
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();

            // A non-empty table name that matches the bind pattern (IdentifierValidator.M, as in
            // StatementBuilder) returns no rows without calling the connection.
            if (!StringUtil.wF(table) && IdentifierValidator.M(table)) return rows;
            // The column filter is resolved only after the early return, so a table name that
            // triggers the early return skips this lookup.
            SysTable.NameParts columnName = this.ResolveName(columns, "ColumnName", context);

            string foreignKeyText = this.ResolveNameOnly(columns, "IsForeignKey", context);
            string keyText = this.ResolveNameOnly(columns, "IsKey", context);
            bool includeForeignKeys = false;
            bool includeKeys = false;
            // The filters decide which passes run. With both present, each flag comes from
            // StringUtil.Ax on its own text with default false. With only IsForeignKey present,
            // keys are off. With only IsKey present, foreign keys are off and StringUtil.Ax
            // defaults to true. With neither present, both passes run. Example: IsKey given and
            // IsForeignKey absent runs the key pass alone.
            if (foreignKeyText != null && keyText != null) { includeForeignKeys = StringUtil.Ax(foreignKeyText, false); includeKeys = StringUtil.Ax(keyText, false); } else
            if (foreignKeyText != null && keyText == null) { includeForeignKeys = StringUtil.Ax(foreignKeyText, false); includeKeys = false; } else
            if (foreignKeyText == null && keyText != null) { includeForeignKeys = false; includeKeys = StringUtil.Ax(keyText, true); } else
            { includeForeignKeys = true; includeKeys = true; }

            if (includeKeys) {
                // These are fixed msQ flags: S, j and p are true and h is false. PrimaryKeysSchema
                // sets only p.
                msQ keyOptions = new msQ();
                keyOptions.S = true;
                keyOptions.h = false;
                keyOptions.j = true;
                keyOptions.p = true;
                try {
                    // The key pass has its own try block, so a swallowed failure here still lets
                    // the foreign-key pass run and add its rows.
                    ColumnRef[] keys = connection.T(catalog, schema, table, keyOptions);
                    if (keys != null)
                        foreach (var key in keys) {
                            // A non-null column Name is matched with StringUtil.MS. Otherwise a
                            // non-null Catalog part is matched with StringUtil.Ay. With neither
                            // set, every key passes. The value tested is k(), the one written to
                            // ColumnName.
                            if (columnName.Name != null) { if (!StringUtil.MS(columnName.Name, key.k())) { continue; } }
                            else if (columnName.Catalog != null && !StringUtil.Ay(columnName.Catalog, key.k())) { continue; }
                            var values = new JsonArray(this.Columns.Length);
                            values.C(this.Columns.Length);
                            values.F(KeyColumnsSchema.CatalogNameIndex, key.F());
                            values.F(KeyColumnsSchema.SchemaNameIndex, key.L());
                            values.F(KeyColumnsSchema.TableNameIndex, key.g());
                            values.F(KeyColumnsSchema.ColumnNameIndex, key.k());
                            // Key rows mark IsKey "true" and IsForeignKey "false". Their
                            // foreign-key and Referenced* cells are set to null explicitly.
                            values.F(KeyColumnsSchema.IsKeyIndex, "true");
                            values.F(KeyColumnsSchema.IsForeignKeyIndex, "false");
                            values.F(KeyColumnsSchema.PrimaryKeyNameIndex, key.Y());
                            values.F(KeyColumnsSchema.ForeignKeyNameIndex, null);
                            values.F(KeyColumnsSchema.ReferencedCatalogNameIndex, null);
                            values.F(KeyColumnsSchema.ReferencedSchemaNameIndex, null);
                            values.F(KeyColumnsSchema.ReferencedTableNameIndex, null);
                            values.F(KeyColumnsSchema.ReferencedColumnNameIndex, null);
                            // FillRow receives the key through an IStringMapper cast, which throws
                            // InvalidCastException if the object does not implement that
                            // interface.
                            this.FillRow(values, (IStringMapper)key);
                            var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                            rows.Add(row);
                        }
                }
                catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }
            }

            if (includeForeignKeys) {
                try {
                    // Kind 1 is the same value ForeignKeysSchema uses for imported keys.
                    IForeignKeyInfo[] foreignKeys = connection.C(catalog, schema, table, 1);
                    if (foreignKeys != null)
                        foreach (var foreignKey in foreignKeys) {
                            // The same two-step column filter as the key pass, applied to T(), the
                            // value written to ColumnName.
                            if (columnName.Name != null) { if (!StringUtil.MS(columnName.Name, foreignKey.T())) { continue; } }
                            else if (columnName.Catalog != null && !StringUtil.Ay(columnName.Catalog, foreignKey.T())) { continue; }
                            var values = new JsonArray(this.Columns.Length);
                            values.C(this.Columns.Length);
                            values.F(CatalogNameIndex, foreignKey.x());
                            values.F(SchemaNameIndex, foreignKey.d());
                            values.F(TableNameIndex, foreignKey.H());
                            values.F(ColumnNameIndex, foreignKey.T());
                            // Foreign-key rows have the flags reversed. They fill PrimaryKeyName,
                            // ForeignKeyName and the Referenced* cells instead of leaving them
                            // null.
                            values.F(IsKeyIndex, "false");
                            values.F(IsForeignKeyIndex, "true");
                            values.F(PrimaryKeyNameIndex, foreignKey.R());
                            values.F(ForeignKeyNameIndex, foreignKey.p());
                            // A null referenced catalog or schema falls back to the connection's
                            // catalog name or schema name, as ForeignKeysSchema also does.
                            string referencedCatalog = foreignKey.k(); values.F(ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : connection.GetCatalogName());
                            string referencedSchema = foreignKey.M(); values.F(ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : connection.GetSchemaName());
                            values.F(ReferencedTableNameIndex, foreignKey.I());
                            values.F(KeyColumnsSchema.ReferencedColumnNameIndex, foreignKey.W());
                            this.FillRow(values, (IStringMapper)foreignKey);
                            var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                            rows.Add(row);
                        }
                }
                catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }
            }
            // Key-pass rows come first and foreign-key rows follow. If both passes are skipped or
            // swallow their errors, the list is empty.
            return rows;
        }
	}
}
