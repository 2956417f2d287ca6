/*
 * Builds rows of sys_foreignkeys. A ForeignKeyType restriction picks whether keys are looked up
 * from the referencing side (import) or the referenced side (export). The matching name patterns
 * go to the context's GetIndexes, and each returned descriptor is checked against the patterns
 * again and turned into a string-valued row. Reference columns from the statement are merged into
 * the layout and filled after the fixed cells. A failing lookup is either rethrown or, if
 * HandleMetadataException absorbs it, turned into an empty result.
 */
using System;

namespace DataProvider
{
    internal sealed class ForeignKeysSchema : SystemTableBase
    {
        public ForeignKeysSchema()
            : base("sys_foreignkeys")
        {
        }

        public override void InitializeColumns()
        {
            // The size matches the 14 index constants, 0 to 13.
            Columns = new ConnectionSettings5[14];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[TableNameColumn] = CreateSizedColumn(TableNameColumn, "TableName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[PrimaryKeyNameColumn] = CreateSizedColumn(PrimaryKeyNameColumn, "PrimaryKeyName", 255);
            Columns[ForeignKeyNameColumn] = CreateSizedColumn(ForeignKeyNameColumn, "ForeignKeyName", 255);
            Columns[ReferencedCatalogColumn] = CreateSizedColumn(ReferencedCatalogColumn, "ReferencedCatalogName", 512);
            Columns[ReferencedSchemaColumn] = CreateSizedColumn(ReferencedSchemaColumn, "ReferencedSchemaName", 512);
            Columns[ReferencedTableColumn] = CreateSizedColumn(ReferencedTableColumn, "ReferencedTableName", 512);
            Columns[ReferencedColumnNameColumn] = CreateSizedColumn(ReferencedColumnNameColumn, "ReferencedColumnName", 512);
            Columns[ForeignKeyTypeColumn] = CreateSizedColumn(ForeignKeyTypeColumn, "ForeignKeyType", 20);
            // KeySeq, UpdateRule and DeleteRule are the three numeric cells; CreateRows writes
            // them as decimal strings.
            Columns[KeySeqColumn] = CreateTimeColumn(KeySeqColumn, "KeySeq");
            Columns[UpdateRuleColumn] = CreateTimeColumn(UpdateRuleColumn, "UpdateRule");
            Columns[DeleteRuleColumn] = CreateTimeColumn(DeleteRuleColumn, "DeleteRule");
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder statement, SelectStatement select, TypedValueList parameters)
        {
            ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)statement).GetConnection();
            string foreignKeyType = GetSearchPattern(select, "ForeignKeyType", parameters);
            SqlBuilder builder = new SqlBuilder();
            // The restriction is normalized through SqlBuilder before the comparison, so the test
            // below runs on the normalized text.
            StringUtil.AppendNormalized(foreignKeyType, builder);
            foreignKeyType = builder.ToString();
            LookupResult catalogPattern;
            LookupResult schemaPattern;
            LookupResult tablePattern;
            int direction;
            // Only a case-insensitive FOREIGNKEY_TYPE_EXPORT selects export (direction 2), with
            // patterns taken from the Referenced* restrictions. Anything else, including a missing
            // restriction, is treated as import (direction 1) and uses the table's own catalog,
            // schema and table restrictions.
            if (StringUtil.EqualsIgnoreCase("FOREIGNKEY_TYPE_EXPORT", foreignKeyType))
            {
                direction = 2;
                catalogPattern = ResolveNamePattern(select, "ReferencedCatalogName", parameters);
                schemaPattern = ResolveNamePattern(select, "ReferencedSchemaName", parameters);
                tablePattern = ResolveNamePattern(select, "ReferencedTableName", parameters);
            }
            else
            {
                direction = 1;
                catalogPattern = ResolveNamePattern(select, "CatalogName", parameters);
                schemaPattern = ResolveNamePattern(select, "SchemaName", parameters);
                tablePattern = ResolveNamePattern(select, "TableName", parameters);
            }
            // Stays null when the lookup throws and HandleMetadataException absorbs it, which
            // leads to the empty result below.
            ColumnDescriptor3[] foreignKeys = null;
            try
            {
                // The escaped forms go to the lookup; the Pattern forms are applied again to each
                // row below.
                foreignKeys = context.GetIndexes(catalogPattern.Escaped, schemaPattern.Escaped, tablePattern.Escaped, direction);
            }
            catch (Exception ex)
            {
                if (!HandleMetadataException(statement, ex))
                {
                    throw;
                }
            }
            if (foreignKeys == null)
            {
                return new RecordList2<AttributeCollection2>();
            }
            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
            ColumnInfo[] references = LoadReferences(statement);
            ConnectionSettings5[] columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < foreignKeys.Length; i++)
            {
                ColumnDescriptor3 foreignKey = foreignKeys[i];
                // Per-row check: export compares the referenced catalog/schema/table and import
                // compares the table's own, using the same accessors as the cells below. A null
                // name never excludes a row, and a null Pattern skips that check. Example: with
                // export and a ReferencedTableName pattern, a key whose GetSchemaName is null is
                // kept.
                if (catalogPattern.Pattern != null)
                {
                    string catalogName = (direction == 2) ? foreignKey.GetColumnName() : foreignKey.GetDefaultValue();
                    if (catalogName != null && !StringUtil.MatchesPattern(catalogPattern.Pattern, catalogName))
                    {
                        continue;
                    }
                }
                if (schemaPattern.Pattern != null)
                {
                    string schemaName = (direction == 2) ? foreignKey.GetTableName() : foreignKey.GetComment();
                    if (schemaName != null && !StringUtil.MatchesPattern(schemaPattern.Pattern, schemaName))
                    {
                        continue;
                    }
                }
                if (tablePattern.Pattern != null)
                {
                    string tableName = (direction == 2) ? foreignKey.GetSchemaName() : foreignKey.GetFormat();
                    if (tableName != null && !StringUtil.MatchesPattern(tablePattern.Pattern, tableName))
                    {
                        continue;
                    }
                }
                TypeMappingList values = new TypeMappingList(columns.Length);
                values.EnsureSize(columns.Length);
                values.SetValue(CatalogColumn, foreignKey.GetDefaultValue());
                values.SetValue(SchemaColumn, foreignKey.GetComment());
                values.SetValue(TableNameColumn, foreignKey.GetFormat());
                values.SetValue(ColumnNameColumn, foreignKey.GetPrecision());
                values.SetValue(PrimaryKeyNameColumn, foreignKey.GetScale());
                values.SetValue(ForeignKeyNameColumn, foreignKey.GetRemarks());
                string referencedCatalog = foreignKey.GetColumnName();
                // A null referenced catalog is filled from the server name and a null referenced
                // schema from the database name, so these cells are not left null.
                values.SetValue(ReferencedCatalogColumn, (referencedCatalog != null) ? referencedCatalog : context.GetServerName());
                string referencedSchema = foreignKey.GetTableName();
                values.SetValue(ReferencedSchemaColumn, (referencedSchema != null) ? referencedSchema : context.GetDatabaseName());
                values.SetValue(ReferencedTableColumn, foreignKey.GetSchemaName());
                values.SetValue(ReferencedColumnNameColumn, foreignKey.GetDataType());
                // The type cell echoes the chosen direction, so an unrecognized restriction value
                // comes back as FOREIGNKEY_TYPE_IMPORT.
                values.SetValue(ForeignKeyTypeColumn, (direction == 2) ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");
                values.SetValue(KeySeqColumn, string.Concat(foreignKey.GetTypeCode()));
                string updateRule = foreignKey.ResolveName("UpdateRule");
                // When the descriptor resolves no UpdateRule or DeleteRule, that cell falls back
                // to the text "3".
                values.SetValue(UpdateRuleColumn, (updateRule != null) ? updateRule : string.Concat((short)3));
                string deleteRule = foreignKey.ResolveName("DeleteRule");
                values.SetValue(DeleteRuleColumn, (deleteRule != null) ? deleteRule : string.Concat((short)3));
                FillRowValues(references, values, foreignKey);
                AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Positions of the 14 fixed cells in Columns and in each row. They must stay 0 to 13 and
        /// in step with InitializeColumns.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int PrimaryKeyNameColumn = 4;
        public static readonly int ForeignKeyNameColumn = 5;
        public static readonly int ReferencedCatalogColumn = 6;
        public static readonly int ReferencedSchemaColumn = 7;
        public static readonly int ReferencedTableColumn = 8;
        public static readonly int ReferencedColumnNameColumn = 9;
        public static readonly int ForeignKeyTypeColumn = 10;
        public static readonly int KeySeqColumn = 11;
        public static readonly int UpdateRuleColumn = 12;
        public static readonly int DeleteRuleColumn = 13;
    }
}
