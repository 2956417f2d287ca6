/*
 * Serves the foreign keys schema table. ReadRows first reads the ForeignKeyType restriction to
 * choose between imported and exported keys, and that choice decides whether the catalog, schema
 * and table filters apply to the key's own names or to its referenced names. It asks the driver
 * connection for keys using the raw filter patterns, checks each returned key again against the
 * escaped patterns, and builds one row per surviving key in the slots that InitializeColumns lays
 * out. The Fk*Index fields tie each column slot to the value ReadRows writes into it, so the two
 * must change together. Reference columns read from the handle are appended after the fixed
 * fourteen and filled for each key.
 */
using System;

namespace Compression
{
    internal sealed class ForeignKeysSchema : SchemaTableBase
    {
        /// <summary>
        /// Direction codes passed to GetForeignKeys and compared per row to pick which names to
        /// filter on and report; any ForeignKeyType other than the export value selects
        /// ImportedKeys.
        /// </summary>
        private const int ImportedKeys = 1;
        private const int ExportedKeys = 2;
        /// <summary>
        /// Written as the update or delete rule, as text, whenever the key carries no UpdateRule or
        /// DeleteRule attribute.
        /// </summary>
        private const short NoActionRule = 3;

        public ForeignKeysSchema() : base("sys_foreignkeys")
        {
        }

        public override void InitializeColumns()
        {
            // The array size must equal the number of Fk*Index slots, fourteen, or one of the
            // assignments below throws; base.InitializeColumns is called only after every slot is
            // filled.
            this.Columns = new ColumnInfo[14];
            this.Columns[FkCatalogIndex] = this.CreateVarcharColumn(FkCatalogIndex, "CatalogName", 255);
            this.Columns[FkSchemaIndex] = this.CreateVarcharColumn(FkSchemaIndex, "SchemaName", 255);
            this.Columns[FkTableIndex] = this.CreateVarcharColumn(FkTableIndex, "TableName", 512);
            this.Columns[FkColumnIndex] = this.CreateVarcharColumn(FkColumnIndex, "ColumnName", 512);
            this.Columns[FkPrimaryNameIndex] = this.CreateVarcharColumn(FkPrimaryNameIndex, "PrimaryKeyName", 255);
            this.Columns[FkForeignNameIndex] = this.CreateVarcharColumn(FkForeignNameIndex, "ForeignKeyName", 255);
            this.Columns[FkRefCatalogIndex] = this.CreateVarcharColumn(FkRefCatalogIndex, "ReferencedCatalogName", 512);
            this.Columns[FkRefSchemaIndex] = this.CreateVarcharColumn(FkRefSchemaIndex, "ReferencedSchemaName", 512);
            this.Columns[FkRefTableIndex] = this.CreateVarcharColumn(FkRefTableIndex, "ReferencedTableName", 512);
            this.Columns[FkRefColumnIndex] = this.CreateVarcharColumn(FkRefColumnIndex, "ReferencedColumnName", 512);
            this.Columns[FkTypeIndex] = this.CreateVarcharColumn(FkTypeIndex, "ForeignKeyType", 20);
            this.Columns[FkKeySeqIndex] = this.CreateSmallIntColumn(FkKeySeqIndex, "KeySeq");
            this.Columns[FkUpdateRuleIndex] = this.CreateSmallIntColumn(FkUpdateRuleIndex, "UpdateRule");
            this.Columns[FkDeleteRuleIndex] = this.CreateSmallIntColumn(FkDeleteRuleIndex, "DeleteRule");
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).GetDriverConnection();
            SchemaTableBase.NameFilter catalogFilter;
            SchemaTableBase.NameFilter schemaFilter;
            SchemaTableBase.NameFilter tableFilter;
            int direction;
            // The restriction is normalized through a DecimalBuilder before the case-insensitive
            // compare, so only a normalized value equal to the export constant selects exported
            // keys, and every other result falls through to imported keys.
            string foreignKeyType = this.ResolveExactName(restrictions, "ForeignKeyType", context);
            DecimalBuilder builder = new DecimalBuilder();
            StringUtil.NormalizeInto(foreignKeyType, builder);
            foreignKeyType = builder.ToString();
            // Exported keys are filtered by the Referenced* restrictions and imported keys by the
            // plain name restrictions; the same direction test is repeated per row below so that
            // each filter is matched against the matching side of the key.
            if (StringUtil.EqualsIgnoreCase("FOREIGNKEY_TYPE_EXPORT", foreignKeyType))
            {
                direction = ExportedKeys;
                catalogFilter = this.ResolveNameFilter(restrictions, "ReferencedCatalogName", context);
                schemaFilter = this.ResolveNameFilter(restrictions, "ReferencedSchemaName", context);
                tableFilter = this.ResolveNameFilter(restrictions, "ReferencedTableName", context);
            }
            else
            {
                direction = ImportedKeys;
                catalogFilter = this.ResolveNameFilter(restrictions, "CatalogName", context);
                schemaFilter = this.ResolveNameFilter(restrictions, "SchemaName", context);
                tableFilter = this.ResolveNameFilter(restrictions, "TableName", context);
            }

            IndexInfo[] foreignKeys = null;
            try
            {
                // The driver gets the unescaped patterns, and the rows it returns are matched
                // again below against the escaped forms.
                foreignKeys = connection.GetForeignKeys(catalogFilter.Pattern, schemaFilter.Pattern, tableFilter.Pattern, direction);
            }
            catch (Exception ex)
            {
                // HandleException decides whether to rethrow. When it returns false the error is
                // swallowed, foreignKeys stays null, and the method returns an empty list.
                if (this.HandleException(handle, ex))
                {
                    throw;
                }
            }

            if (foreignKeys == null)
            {
                return new RowList<BatchResponse>();
            }

            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            // Reference columns are appended after the fixed ones, and the column index is built
            // over the combined array so that every row has slots for them.
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < foreignKeys.Length; index++)
            {
                IndexInfo foreignKey = foreignKeys[index];
                // Rows with a null catalog, schema or table pass the filter instead of being dropped.
                if (catalogFilter.Escaped != null)
                {
                    // With ExportedKeys the referenced catalog is tested, otherwise the key's own
                    // catalog; a non-matching name skips the key before any row is built.
                    string keyCatalog = direction == ExportedKeys ? foreignKey.GetReferencedCatalog() : foreignKey.GetCatalog();
                    if (keyCatalog != null && !StringUtil.MatchesPattern(catalogFilter.Escaped, keyCatalog))
                    {
                        continue;
                    }
                }
                if (schemaFilter.Escaped != null)
                {
                    string keySchema = direction == ExportedKeys ? foreignKey.GetReferencedSchema() : foreignKey.GetSchema();
                    if (keySchema != null && !StringUtil.MatchesPattern(schemaFilter.Escaped, keySchema))
                    {
                        continue;
                    }
                }
                if (tableFilter.Escaped != null)
                {
                    string keyTable = direction == ExportedKeys ? foreignKey.GetReferencedTable() : foreignKey.GetTable();
                    if (keyTable != null && !StringUtil.MatchesPattern(tableFilter.Escaped, keyTable))
                    {
                        continue;
                    }
                }
                // SetCount sizes the list to all columns, including appended reference columns, so
                // the indexed SetValue calls here and in FillValues land in place.
                BatchPartList values = new BatchPartList(columns.Length);
                values.SetCount(columns.Length);
                values.SetValue(FkCatalogIndex, foreignKey.GetCatalog());
                values.SetValue(FkSchemaIndex, foreignKey.GetSchema());
                values.SetValue(FkTableIndex, foreignKey.GetTable());
                values.SetValue(FkColumnIndex, foreignKey.GetColumn());
                values.SetValue(FkPrimaryNameIndex, foreignKey.GetPrimaryKeyName());
                values.SetValue(FkForeignNameIndex, foreignKey.GetForeignKeyName());
                string referencedCatalog = foreignKey.GetReferencedCatalog();
                // A missing referenced catalog or schema is replaced by the connection's default,
                // so these two columns are filled even when the key leaves them null.
                values.SetValue(FkRefCatalogIndex, referencedCatalog != null ? referencedCatalog : connection.GetDefaultCatalog());
                string referencedSchema = foreignKey.GetReferencedSchema();
                values.SetValue(FkRefSchemaIndex, referencedSchema != null ? referencedSchema : connection.GetDefaultSchema());
                values.SetValue(FkRefTableIndex, foreignKey.GetReferencedTable());
                values.SetValue(FkRefColumnIndex, foreignKey.GetReferencedColumn());
                // The type column reports the direction actually used for the query, not the raw
                // restriction text.
                values.SetValue(FkTypeIndex, direction == ExportedKeys ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                values.SetValue(FkKeySeqIndex, foreignKey.GetKeySeq().ToString());
                string updateRule = foreignKey.GetAttribute("UpdateRule");
                // Example: a key without an UpdateRule attribute gets the text of NoActionRule; a
                // key with the attribute keeps its value unchanged.
                values.SetValue(FkUpdateRuleIndex, updateRule != null ? updateRule : NoActionRule.ToString());
                string deleteRule = foreignKey.GetAttribute("DeleteRule");
                values.SetValue(FkDeleteRuleIndex, deleteRule != null ? deleteRule : NoActionRule.ToString());
                // FillValues runs after the fixed slots are written and takes its reference column
                // values from the same key.
                this.FillValues(references, values, foreignKey);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and ReadRows; each must stay below
        /// the fourteen-slot array size.
        /// </summary>
        public static readonly int FkCatalogIndex = 0;
        public static readonly int FkSchemaIndex = 1;
        public static readonly int FkTableIndex = 2;
        public static readonly int FkColumnIndex = 3;
        public static readonly int FkPrimaryNameIndex = 4;
        public static readonly int FkForeignNameIndex = 5;
        public static readonly int FkRefCatalogIndex = 6;
        public static readonly int FkRefSchemaIndex = 7;
        public static readonly int FkRefTableIndex = 8;
        public static readonly int FkRefColumnIndex = 9;
        public static readonly int FkTypeIndex = 10;
        public static readonly int FkKeySeqIndex = 11;
        public static readonly int FkUpdateRuleIndex = 12;
        public static readonly int FkDeleteRuleIndex = 13;
    }
}
