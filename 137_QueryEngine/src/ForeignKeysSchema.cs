/*
 * Publishes foreign-key metadata as the rows of the system table "sys_foreignkeys". BuildColumns
 * fixes fourteen named columns at positions 0 to 13. GetRows reads the requested key direction and
 * the catalog, schema and table filters from the query's column set. It makes one call to
 * connection.C with those filters, then drops entries whose names fail the filters. Each remaining
 * entry becomes one row. The key direction decides which name parts are passed to the connection
 * and compared against, while every row still carries both the referencing side and the referenced
 * side.
 */
using System;
using System.Data.Common;
using System.Threading;
using QueryEngine;

namespace QueryEngine{
    /// <summary>
    /// Each row describes one foreign-key entry returned by the connection, shown either from the
    /// referencing table's side or from the referenced table's side.
    /// </summary>
    internal sealed class ForeignKeysSchema: SysTable {
		public ForeignKeysSchema(): base("sys_foreignkeys") {
		}

		#region Fields

		/// <summary>
		/// Fixed positions in Columns and in every row's value array; BuildColumns and GetRows both
		/// index by these constants, so they must stay in step with each other.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;
		public static readonly int SchemaNameIndex = 1;
		public static readonly int TableNameIndex = 2;
		public static readonly int ColumnNameIndex = 3;
		public static readonly int PrimaryKeyNameIndex = 4;
		public static readonly int ForeignKeyNameIndex = 5;
		public static readonly int ReferencedCatalogNameIndex = 6;
		public static readonly int ReferencedSchemaNameIndex = 7;
		public static readonly int ReferencedTableNameIndex = 8;
		public static readonly int ReferencedColumnNameIndex = 9;
		public static readonly int ForeignKeyTypeIndex = 10;
		public static readonly int KeySeqIndex = 11;
		public static readonly int UpdateRuleIndex = 12;
		public static readonly int DeleteRuleIndex = 13;

		#endregion

        /// <summary>
        /// Columns has FirstColumnIndex + ColumnDefinitions.Length slots, which is 14 + 0 = 14
        /// here, so every slot is one of the fixed columns below; base.BuildColumns runs only after
        /// all fourteen are assigned.
        /// </summary>
        public override void BuildColumns() {
            base.FirstColumnIndex = 14;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[base.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[ForeignKeysSchema.CatalogNameIndex] = this.CreateColumn(ForeignKeysSchema.CatalogNameIndex, "CatalogName", 255);
            this.Columns[ForeignKeysSchema.SchemaNameIndex] = this.CreateColumn(ForeignKeysSchema.SchemaNameIndex, "SchemaName", 255);
            this.Columns[ForeignKeysSchema.TableNameIndex] = this.CreateColumn(ForeignKeysSchema.TableNameIndex, "TableName", 512);
            this.Columns[ForeignKeysSchema.ColumnNameIndex] = this.CreateColumn(ForeignKeysSchema.ColumnNameIndex, "ColumnName", 512);
            this.Columns[ForeignKeysSchema.PrimaryKeyNameIndex] = this.CreateColumn(ForeignKeysSchema.PrimaryKeyNameIndex, "PrimaryKeyName", 255);
            this.Columns[ForeignKeysSchema.ForeignKeyNameIndex] = this.CreateColumn(ForeignKeysSchema.ForeignKeyNameIndex, "ForeignKeyName", 255);
            this.Columns[ForeignKeysSchema.ReferencedCatalogNameIndex] = this.CreateColumn(ForeignKeysSchema.ReferencedCatalogNameIndex, "ReferencedCatalogName", 512);
            this.Columns[ForeignKeysSchema.ReferencedSchemaNameIndex] = this.CreateColumn(ForeignKeysSchema.ReferencedSchemaNameIndex, "ReferencedSchemaName", 512);
            this.Columns[ForeignKeysSchema.ReferencedTableNameIndex] = this.CreateColumn(ForeignKeysSchema.ReferencedTableNameIndex, "ReferencedTableName", 512);
            this.Columns[ForeignKeysSchema.ReferencedColumnNameIndex] = this.CreateColumn(ForeignKeysSchema.ReferencedColumnNameIndex, "ReferencedColumnName", 512);
            this.Columns[ForeignKeysSchema.ForeignKeyTypeIndex] = this.CreateColumn(ForeignKeysSchema.ForeignKeyTypeIndex, "ForeignKeyType", 20);
            this.Columns[ForeignKeysSchema.KeySeqIndex] = this.CreateDecimalColumn(ForeignKeysSchema.KeySeqIndex, "KeySeq");
            this.Columns[ForeignKeysSchema.UpdateRuleIndex] = this.CreateDecimalColumn(ForeignKeysSchema.UpdateRuleIndex, "UpdateRule");
            this.Columns[ForeignKeysSchema.DeleteRuleIndex] = this.CreateDecimalColumn(ForeignKeysSchema.DeleteRuleIndex, "DeleteRule");
            base.BuildColumns();
        }

        /// <summary>
        /// Returns an empty list when the connection call yields null or its exception is
        /// swallowed; otherwise returns one row per entry that passes the name filters.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet columns, ExecutionContext context) {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            SysTable.NameParts catalogName, schemaName, tableName;
            int keyType;
            string typeText = this.ResolveNameOnly(columns, "ForeignKeyType", context);
            SqlBuilder builder = new SqlBuilder();
            StringUtil.MF(typeText, builder);
            typeText = builder.ToString();
            // Only a match against "FOREIGNKEY_TYPE_EXPORT" picks kind 2 with the Referenced*
            // filters; any other value, including no filter at all, falls to kind 1 with the plain
            // catalog, schema and table filters.
            if (StringUtil.Ay("FOREIGNKEY_TYPE_EXPORT", typeText)) {
                keyType = 2;
                catalogName = this.ResolveName(columns, "ReferencedCatalogName", context);
                schemaName = this.ResolveName(columns, "ReferencedSchemaName", context);
                tableName = this.ResolveName(columns, "ReferencedTableName", context);
            } else {
                keyType = 1;
                catalogName = this.ResolveName(columns, "CatalogName", context);
                schemaName = this.ResolveName(columns, "SchemaName", context);
                tableName = this.ResolveName(columns, "TableName", context);
            }
            IForeignKeyInfo[] foreignKeys = null;
            try {
                // The Catalog part of each NameParts is sent to the connection, while the Name
                // part is kept for the per-entry checks in the loop.
                foreignKeys = connection.C(catalogName.Catalog, schemaName.Catalog, tableName.Catalog, keyType);
            }
            catch (System.Exception ex) { if (this.HandleException(source, ex)) { throw; } }

            if (foreignKeys == null) return new ItemList<IDocumentNode>();

            var rows = new ItemList<IDocumentNode>();
            for (int index = 0; index < foreignKeys.Length; index++) {
                IForeignKeyInfo foreignKey = foreignKeys[index];
                string catalogValue = (keyType == 2) ? foreignKey.k() : foreignKey.x();
                // An entry is skipped only when both the filter Name and the entry's value are
                // non-null and StringUtil.MS rejects the pair; a null on either side lets the
                // entry through. In kind 2 the value comes from k(), the same accessor that fills
                // ReferencedCatalogName; in kind 1 it comes from x(), the one that fills
                // CatalogName.
                if (catalogName.Name != null && catalogValue != null && !StringUtil.MS(catalogName.Name, catalogValue)) { continue; }
                string schemaValue = (keyType == 2) ? foreignKey.M() : foreignKey.d();
                if (schemaName.Name != null && schemaValue != null && !StringUtil.MS(schemaName.Name, schemaValue)) { continue; }
                string tableValue = (keyType == 2) ? foreignKey.I() : foreignKey.H();
                if (tableName.Name != null && tableValue != null && !StringUtil.MS(tableName.Name, tableValue)) { continue; }
                var values = new JsonArray(this.Columns.Length);
                values.C(this.Columns.Length);
                values.F(ForeignKeysSchema.CatalogNameIndex, foreignKey.x());
                values.F(ForeignKeysSchema.SchemaNameIndex, foreignKey.d());
                values.F(ForeignKeysSchema.TableNameIndex, foreignKey.H());
                values.F(ForeignKeysSchema.ColumnNameIndex, foreignKey.T());
                values.F(ForeignKeysSchema.PrimaryKeyNameIndex, foreignKey.R());
                values.F(ForeignKeysSchema.ForeignKeyNameIndex, foreignKey.p());
                // A null referenced catalog or schema is replaced by the connection's own catalog
                // name or schema name, so these two cells are filled even when the entry leaves
                // them empty.
                string referencedCatalog = foreignKey.k(); values.F(ForeignKeysSchema.ReferencedCatalogNameIndex, referencedCatalog != null ? referencedCatalog : connection.GetCatalogName());
                string referencedSchema = foreignKey.M(); values.F(ForeignKeysSchema.ReferencedSchemaNameIndex, referencedSchema != null ? referencedSchema : connection.GetSchemaName());
                values.F(ForeignKeysSchema.ReferencedTableNameIndex, foreignKey.I());
                values.F(ForeignKeysSchema.ReferencedColumnNameIndex, foreignKey.W());
                // Echoes the direction that was actually used, so a request with no ForeignKeyType
                // filter still reports "FOREIGNKEY_TYPE_IMPORT".
                values.F(ForeignKeysSchema.ForeignKeyTypeIndex, (keyType == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                values.F(ForeignKeysSchema.KeySeqIndex, foreignKey.n().ToString());
                // When Map has no UpdateRule or DeleteRule entry, the cell holds the text of
                // (short)3, which is "3".
                string updateRule = foreignKey.Map("UpdateRule"); values.F(ForeignKeysSchema.UpdateRuleIndex, updateRule != null ? updateRule : ((short)3).ToString());
                string deleteRule = foreignKey.Map("DeleteRule"); values.F(ForeignKeysSchema.DeleteRuleIndex, deleteRule != null ? deleteRule : ((short)3).ToString());
                // The cast to IStringMapper throws InvalidCastException if an entry does not
                // implement that interface, and any such exception is not caught here.
                this.FillRow(values, (IStringMapper)foreignKey);
                // Each row is wrapped with an empty string as the first RowPayload argument, false
                // and a null second JsonArray for RowSource, and the base ColumnLookup to map the
                // values.
                var row = new RowWrapper(new RowPayload("", new RowSource(false, base.ColumnLookup, values, (JsonArray)null)), true);
                rows.Add(row);
            }
            return rows;
        }
	}
}
