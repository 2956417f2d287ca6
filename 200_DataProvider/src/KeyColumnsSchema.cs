/*
 * Builds rows of sys_keycolumns by combining two lookups. Primary-key columns come from
 * GetForeignKeys with PrimaryKeysOnly, and imported foreign-key columns come from GetIndexes with
 * direction 1. The IsKey and IsForeignKey restrictions decide which lookups run, and a ColumnName
 * restriction filters both lists. Key rows come first, followed by foreign-key rows. Each lookup
 * has its own error handling, so a handled failure in one still lets the other add rows.
 */
using System;

namespace DataProvider
{
    internal sealed class KeyColumnsSchema : SystemTableBase
    {
        public KeyColumnsSchema()
            : base("sys_keycolumns")
        {
        }

        public override void InitializeColumns()
        {
            // Twelve cells, at positions 0 to 11 as the constants below.
            Columns = new ConnectionSettings5[12];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[TableNameColumn] = CreateSizedColumn(TableNameColumn, "TableName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[IsKeyColumn] = CreatePlainColumn(IsKeyColumn, "IsKey");
            Columns[IsForeignKeyColumn] = CreatePlainColumn(IsForeignKeyColumn, "IsForeignKey");
            Columns[PrimaryKeyNameColumn] = CreateSizedColumn(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
            Columns[ForeignKeyNameColumn] = CreateSizedColumn(ForeignKeyNameColumn, "ForeignKeyName", 255);
            Columns[ReferencedCatalogColumn] = CreateSizedColumn(ReferencedCatalogColumn, "ReferencedCatalogName", 512);
            Columns[ReferencedSchemaColumn] = CreateSizedColumn(ReferencedSchemaColumn, "ReferencedSchemaName", 512);
            Columns[ReferencedTableColumn] = CreateSizedColumn(ReferencedTableColumn, "ReferencedTableName", 512);
            Columns[ReferencedColumnNameColumn] = CreateSizedColumn(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder statement, SelectStatement select, TypedValueList parameters)
        {
            ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)statement).GetConnection();
            string catalog = GetSearchPattern(select, "CatalogName", parameters);
            string schema = GetSearchPattern(select, "SchemaName", parameters);
            string tableName = GetSearchPattern(select, "TableName", parameters);
            // A temp-table name returns an empty result before any lookup.
            if (!StringUtil.IsNullOrEmpty(tableName) && SqlTypeMapper.IsTempTable(tableName))
            {
                return new RecordList2<AttributeCollection2>();
            }
            LookupResult columnPattern = ResolveNamePattern(select, "ColumnName", parameters);
            string foreignKeyFilter = GetSearchPattern(select, "IsForeignKey", parameters);
            string keyFilter = GetSearchPattern(select, "IsKey", parameters);
            bool includeForeignKeys;
            bool includeKeys;
            // If both restrictions are given, each is parsed on its own with false as the default.
            // Only IsForeignKey given turns key rows off. Only IsKey given turns foreign-key rows
            // off, and an unparsable IsKey still counts as true. If neither is given, both kinds
            // are returned. Example: IsKey 'true' alone returns primary-key columns only.
            if (foreignKeyFilter != null && keyFilter != null)
            {
                includeForeignKeys = StringUtil.ToBoolean(foreignKeyFilter, false);
                includeKeys = StringUtil.ToBoolean(keyFilter, false);
            }
            else if (foreignKeyFilter != null && keyFilter == null)
            {
                includeForeignKeys = StringUtil.ToBoolean(foreignKeyFilter, false);
                includeKeys = false;
            }
            else if (foreignKeyFilter == null && keyFilter != null)
            {
                includeForeignKeys = false;
                includeKeys = StringUtil.ToBoolean(keyFilter, true);
            }
            else
            {
                includeForeignKeys = true;
                includeKeys = true;
            }
            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
            ColumnInfo[] references = LoadReferences(statement);
            ConnectionSettings5[] columns = MergeColumns(Columns, references);
            // Both kinds of rows share this one map, so key and foreign-key rows have the same
            // layout.
            CookieJar columnMap = BuildColumnMap(columns);
            if (includeKeys)
            {
                ColumnQueryOptions keyOptions = new ColumnQueryOptions();
                keyOptions.IncludeMetadata = true;
                keyOptions.IncludeSystemObjects = false;
                keyOptions.IncludeKeys = true;
                keyOptions.PrimaryKeysOnly = true;
                try
                {
                    ConnectionDescriptor[] keys = context.GetForeignKeys(catalog, schema, tableName, keyOptions);
                    if (keys != null)
                    {
                        for (int index = 0; index < keys.Length; index++)
                        {
                            ConnectionDescriptor key = keys[index];
                            // With a Pattern, the column name is matched as a pattern. Without
                            // one, a non-null Escaped value must equal the name ignoring case.
                            // With neither, every key passes.
                            if (columnPattern.Pattern != null ? !StringUtil.MatchesPattern(columnPattern.Pattern, key.GetReference()) : (columnPattern.Escaped != null && !StringUtil.EqualsIgnoreCase(columnPattern.Escaped, key.GetReference())))
                            {
                                continue;
                            }
                            TypeMappingList values = new TypeMappingList(columns.Length);
                            values.EnsureSize(columns.Length);
                            values.SetValue(CatalogColumn, key.GetTitle());
                            values.SetValue(SchemaColumn, key.GetDescription());
                            values.SetValue(TableNameColumn, key.GetHint());
                            values.SetValue(ColumnNameColumn, key.GetReference());
                            values.SetValue(IsKeyColumn, "true");
                            values.SetValue(IsForeignKeyColumn, "false");
                            values.SetValue(PrimaryKeyNameColumn, key.GetName());
                            // Foreign-key cells are set to null explicitly on primary-key rows.
                            values.SetValue(ForeignKeyNameColumn, null);
                            values.SetValue(ReferencedCatalogColumn, null);
                            values.SetValue(ReferencedSchemaColumn, null);
                            values.SetValue(ReferencedTableColumn, null);
                            values.SetValue(ReferencedColumnNameColumn, null);
                            FillRowValues(references, values, key);
                            AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                            rows.Add(row);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the exception comes from inside the loop and is absorbed here, rows
                    // already added stay in the result.
                    if (!HandleMetadataException(statement, ex))
                    {
                        throw;
                    }
                }
            }
            if (includeForeignKeys)
            {
                try
                {
                    // Direction 1 is the same value ForeignKeysSchema uses for the import case.
                    ColumnDescriptor3[] foreignKeys = context.GetIndexes(catalog, schema, tableName, 1);
                    // A null result is handled by the loop condition, not an early return, so
                    // primary-key rows gathered above are still returned.
                    for (int index = 0; foreignKeys != null && index < foreignKeys.Length; index++)
                    {
                        ColumnDescriptor3 foreignKey = foreignKeys[index];
                        // The same column-name rule as for keys, applied to GetPrecision, which is
                        // the value written as the column name below.
                        if (columnPattern.Pattern != null ? !StringUtil.MatchesPattern(columnPattern.Pattern, foreignKey.GetPrecision()) : (columnPattern.Escaped != null && !StringUtil.EqualsIgnoreCase(columnPattern.Escaped, foreignKey.GetPrecision())))
                        {
                            continue;
                        }
                        TypeMappingList values = new TypeMappingList(columns.Length);
                        values.EnsureSize(columns.Length);
                        values.SetValue(CatalogColumn, foreignKey.GetDefaultValue());
                        values.SetValue(SchemaColumn, foreignKey.GetComment());
                        values.SetValue(TableNameColumn, foreignKey.GetFormat());
                        values.SetValue(ColumnNameColumn, foreignKey.GetPrecision());
                        // A column that is both a primary-key and a foreign-key column appears
                        // twice, once from each lookup, with opposite IsKey/IsForeignKey flags.
                        values.SetValue(IsKeyColumn, "false");
                        values.SetValue(IsForeignKeyColumn, "true");
                        values.SetValue(PrimaryKeyNameColumn, foreignKey.GetScale());
                        values.SetValue(ForeignKeyNameColumn, foreignKey.GetRemarks());
                        string referencedCatalog = foreignKey.GetColumnName();
                        // Referenced catalog and schema fall back to the server and database names
                        // when null, as in ForeignKeysSchema.
                        values.SetValue(ReferencedCatalogColumn, (referencedCatalog != null) ? referencedCatalog : context.GetServerName());
                        string referencedSchema = foreignKey.GetTableName();
                        values.SetValue(ReferencedSchemaColumn, (referencedSchema != null) ? referencedSchema : context.GetDatabaseName());
                        values.SetValue(ReferencedTableColumn, foreignKey.GetSchemaName());
                        values.SetValue(ReferencedColumnNameColumn, foreignKey.GetDataType());
                        FillRowValues(references, values, foreignKey);
                        AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                        rows.Add(row);
                    }
                }
                catch (Exception ex2)
                {
                    if (!HandleMetadataException(statement, ex2))
                    {
                        throw;
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Cell positions 0 to 11; keep them aligned with InitializeColumns.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int IsKeyColumn = 4;
        public static readonly int IsForeignKeyColumn = 5;
        public static readonly int PrimaryKeyNameColumn = 6;
        public static readonly int ForeignKeyNameColumn = 7;
        public static readonly int ReferencedCatalogColumn = 8;
        public static readonly int ReferencedSchemaColumn = 9;
        public static readonly int ReferencedTableColumn = 10;
        public static readonly int ReferencedColumnNameColumn = 11;
    }
}
