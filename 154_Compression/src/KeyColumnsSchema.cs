/*
 * Serves the key columns table, which lists primary key columns and foreign key columns in one
 * result. ReadRows resolves exact catalog, schema and table names, returns nothing for a dummy
 * table name, and uses the IsKey and IsForeignKey restrictions to choose which of two driver
 * queries to run. Primary key rows are added first, then imported foreign key rows. Both passes
 * share the column name filter, the appended reference columns and the column index. Each pass
 * handles its own errors, so when HandleException returns false a failure in one pass still leaves
 * the other to run. The Key*Index fields fix the twelve column slots that both passes write.
 */
using System;

namespace Compression
{
    internal sealed class KeyColumnsSchema : SchemaTableBase
    {
        public KeyColumnsSchema() : base("sys_keycolumns")
        {
        }

        public override void InitializeColumns()
        {
            // Twelve slots, matching the Key*Index positions 0 to 11.
            this.Columns = new ColumnInfo[12];
            this.Columns[KeyCatalogIndex] = this.CreateVarcharColumn(KeyCatalogIndex, "CatalogName", 255);
            this.Columns[KeySchemaIndex] = this.CreateVarcharColumn(KeySchemaIndex, "SchemaName", 255);
            this.Columns[KeyTableIndex] = this.CreateVarcharColumn(KeyTableIndex, "TableName", 512);
            this.Columns[KeyColumnIndex] = this.CreateVarcharColumn(KeyColumnIndex, "ColumnName", 512);
            this.Columns[KeyIsKeyIndex] = this.CreateFlagColumn(KeyIsKeyIndex, "IsKey");
            this.Columns[KeyIsForeignIndex] = this.CreateFlagColumn(KeyIsForeignIndex, "IsForeignKey");
            this.Columns[KeyPrimaryNameIndex] = this.CreateVarcharColumn(KeyPrimaryNameIndex, "PrimaryKeyName", 255);
            this.Columns[KeyForeignNameIndex] = this.CreateVarcharColumn(KeyForeignNameIndex, "ForeignKeyName", 255);
            this.Columns[KeyRefCatalogIndex] = this.CreateVarcharColumn(KeyRefCatalogIndex, "ReferencedCatalogName", 512);
            this.Columns[KeyRefSchemaIndex] = this.CreateVarcharColumn(KeyRefSchemaIndex, "ReferencedSchemaName", 512);
            this.Columns[KeyRefTableIndex] = this.CreateVarcharColumn(KeyRefTableIndex, "ReferencedTableName", 512);
            this.Columns[KeyRefColumnIndex] = this.CreateVarcharColumn(KeyRefColumnIndex, "ReferencedColumnName", 512);
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).GetDriverConnection();
            string catalog = this.ResolveExactName(restrictions, "CatalogName", context);
            string schema = this.ResolveExactName(restrictions, "SchemaName", context);
            string table = this.ResolveExactName(restrictions, "TableName", context);
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            // A non-empty table name that DummyNames flags gives an empty list before any driver
            // call is made.
            if (!StringUtil.IsNullOrEmpty(table) && DummyNames.IsDummy(table))
            {
                return rows;
            }

            SchemaTableBase.NameFilter columnFilter = this.ResolveNameFilter(restrictions, "ColumnName", context);
            string foreignKeyValue = this.ResolveExactName(restrictions, "IsForeignKey", context);
            string keyValue = this.ResolveExactName(restrictions, "IsKey", context);
            bool includeForeignKeys;
            bool includeKeys;
            // With both flags given, each is parsed with fallback false. With only IsForeignKey
            // given, the primary key pass is off. With only IsKey given, the foreign key pass is
            // off and IsKey is parsed with fallback true. With neither given, both passes run.
            // Example: IsKey "true" alone runs only the primary key pass.
            if (foreignKeyValue != null && keyValue != null)
            {
                includeForeignKeys = StringUtil.ParseBoolean(foreignKeyValue, false);
                includeKeys = StringUtil.ParseBoolean(keyValue, false);
            }
            else if (foreignKeyValue != null)
            {
                includeForeignKeys = StringUtil.ParseBoolean(foreignKeyValue, false);
                includeKeys = false;
            }
            else if (keyValue != null)
            {
                includeForeignKeys = false;
                includeKeys = StringUtil.ParseBoolean(keyValue, true);
            }
            else
            {
                includeForeignKeys = true;
                includeKeys = true;
            }

            // Reference columns and the column index are built once, before either pass, so both
            // kinds of row share one layout.
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);

            if (includeKeys)
            {
                // This request asks for descriptions, extended info and key columns, without a
                // refresh.
                KeyRequest request = new KeyRequest();
                request.IncludeDescriptions = true;
                request.Refresh = false;
                request.IncludeExtended = true;
                request.IncludeKeyColumns = true;
                try
                {
                    ForeignKeyInfo[] keys = connection.GetPrimaryKeys(catalog, schema, table, request);
                    if (keys != null)
                    {
                        for (int index = 0; index < keys.Length; index++)
                        {
                            ForeignKeyInfo key = keys[index];
                            // An escaped column pattern is matched as a pattern. With no escaped
                            // form, a plain pattern must equal the column name ignoring case. With
                            // neither, every key passes.
                            if (columnFilter.Escaped != null)
                            {
                                if (!StringUtil.MatchesPattern(columnFilter.Escaped, key.GetColumn()))
                                {
                                    continue;
                                }
                            }
                            else if (columnFilter.Pattern != null && !StringUtil.EqualsIgnoreCase(columnFilter.Pattern, key.GetColumn()))
                            {
                                continue;
                            }
                            BatchPartList values = new BatchPartList(columns.Length);
                            values.SetCount(columns.Length);
                            values.SetValue(KeyCatalogIndex, key.GetCatalog());
                            values.SetValue(KeySchemaIndex, key.GetSchema());
                            values.SetValue(KeyTableIndex, key.GetTable());
                            values.SetValue(KeyColumnIndex, key.GetColumn());
                            // Primary key rows set IsKey to true and IsForeignKey to false, and
                            // leave the foreign key name and every referenced slot null.
                            values.SetValue(KeyIsKeyIndex, "true");
                            values.SetValue(KeyIsForeignIndex, "false");
                            values.SetValue(KeyPrimaryNameIndex, key.GetKeyName());
                            values.SetValue(KeyForeignNameIndex, null);
                            values.SetValue(KeyRefCatalogIndex, null);
                            values.SetValue(KeyRefSchemaIndex, null);
                            values.SetValue(KeyRefTableIndex, null);
                            values.SetValue(KeyRefColumnIndex, null);
                            this.FillValues(references, values, key);
                            BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                            rows.Add(row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // When HandleException returns false the error is swallowed; rows already
                    // added stay, and the foreign key pass still runs.
                    if (this.HandleException(handle, ex))
                    {
                        throw;
                    }
                }
            }

            if (includeForeignKeys)
            {
                try
                {
                    // The direction argument 1 matches ImportedKeys in the foreign keys table.
                    IndexInfo[] foreignKeys = connection.GetForeignKeys(catalog, schema, table, 1);
                    // Testing for null in the loop condition means a null result adds no rows.
                    for (int index = 0; foreignKeys != null && index < foreignKeys.Length; index++)
                    {
                        IndexInfo foreignKey = foreignKeys[index];
                        if (columnFilter.Escaped != null)
                        {
                            if (!StringUtil.MatchesPattern(columnFilter.Escaped, foreignKey.GetColumn()))
                            {
                                continue;
                            }
                        }
                        else if (columnFilter.Pattern != null && !StringUtil.EqualsIgnoreCase(columnFilter.Pattern, foreignKey.GetColumn()))
                        {
                            continue;
                        }
                        BatchPartList values = new BatchPartList(columns.Length);
                        values.SetCount(columns.Length);
                        values.SetValue(KeyCatalogIndex, foreignKey.GetCatalog());
                        values.SetValue(KeySchemaIndex, foreignKey.GetSchema());
                        values.SetValue(KeyTableIndex, foreignKey.GetTable());
                        values.SetValue(KeyColumnIndex, foreignKey.GetColumn());
                        // Foreign key rows invert the two flags and take both key names from the
                        // foreign key object.
                        values.SetValue(KeyIsKeyIndex, "false");
                        values.SetValue(KeyIsForeignIndex, "true");
                        values.SetValue(KeyPrimaryNameIndex, foreignKey.GetPrimaryKeyName());
                        values.SetValue(KeyForeignNameIndex, foreignKey.GetForeignKeyName());
                        string referencedCatalog = foreignKey.GetReferencedCatalog();
                        // A missing referenced catalog or schema falls back to the connection's
                        // default, as in the foreign keys table.
                        values.SetValue(KeyRefCatalogIndex, referencedCatalog != null ? referencedCatalog : connection.GetDefaultCatalog());
                        string referencedSchema = foreignKey.GetReferencedSchema();
                        values.SetValue(KeyRefSchemaIndex, referencedSchema != null ? referencedSchema : connection.GetDefaultSchema());
                        values.SetValue(KeyRefTableIndex, foreignKey.GetReferencedTable());
                        values.SetValue(KeyRefColumnIndex, foreignKey.GetReferencedColumn());
                        this.FillValues(references, values, foreignKey);
                        BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                        rows.Add(row);
                    }
                }
                catch (Exception ex)
                {
                    if (this.HandleException(handle, ex))
                    {
                        throw;
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and both passes of ReadRows; each
        /// must stay below the twelve-slot array size.
        /// </summary>
        public static readonly int KeyCatalogIndex = 0;
        public static readonly int KeySchemaIndex = 1;
        public static readonly int KeyTableIndex = 2;
        public static readonly int KeyColumnIndex = 3;
        public static readonly int KeyIsKeyIndex = 4;
        public static readonly int KeyIsForeignIndex = 5;
        public static readonly int KeyPrimaryNameIndex = 6;
        public static readonly int KeyForeignNameIndex = 7;
        public static readonly int KeyRefCatalogIndex = 8;
        public static readonly int KeyRefSchemaIndex = 9;
        public static readonly int KeyRefTableIndex = 10;
        public static readonly int KeyRefColumnIndex = 11;
    }
}
