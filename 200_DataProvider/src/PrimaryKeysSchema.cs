/*
 * Builds rows of sys_primarykeys. It asks GetForeignKeys for primary-key columns only, filters
 * them by the ColumnName restriction and copies each into a six-cell row plus reference columns. A
 * lookup failure is rethrown unless HandleMetadataException absorbs it, which gives an empty
 * result.
 */
using System;

namespace DataProvider
{
    internal sealed class PrimaryKeysSchema : SystemTableBase
    {
        public PrimaryKeysSchema()
            : base("sys_primarykeys")
        {
        }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[6];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[TableNameColumn] = CreateSizedColumn(TableNameColumn, "TableName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[KeySeqColumn] = CreateTimeColumn(KeySeqColumn, "KeySeq");
            Columns[KeyNameColumn] = CreateSizedColumn(KeyNameColumn, "KeyName", 255);
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder statement, SelectStatement select, TypedValueList parameters)
        {
            ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)statement).GetConnection();
            string catalog = GetSearchPattern(select, "CatalogName", parameters);
            string schema = GetSearchPattern(select, "SchemaName", parameters);
            string tableName = GetSearchPattern(select, "TableName", parameters);
            LookupResult columnPattern = ResolveNamePattern(select, "ColumnName", parameters);
            ConnectionDescriptor[] keys = null;
            try
            {
                // Only PrimaryKeysOnly is set here, while KeyColumnsSchema also sets metadata,
                // system-object and key flags on the same options type.
                ColumnQueryOptions keyOptions = new ColumnQueryOptions();
                keyOptions.PrimaryKeysOnly = true;
                keys = context.GetForeignKeys(catalog, schema, tableName, keyOptions);
            }
            catch (Exception ex)
            {
                if (!HandleMetadataException(statement, ex))
                {
                    throw;
                }
            }
            // Null covers a lookup that returned nothing and one whose failure
            // HandleMetadataException absorbed.
            if (keys == null)
            {
                return new RecordList2<AttributeCollection2>();
            }
            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
            ColumnInfo[] references = LoadReferences(statement);
            ConnectionSettings5[] columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < keys.Length; i++)
            {
                ConnectionDescriptor key = keys[i];
                // A Pattern is matched as a pattern. Without one, a non-null Escaped value must
                // equal the column name ignoring case. With neither, every key is kept.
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
                // KeySeq is the descriptor's GetTypeCode written as decimal text.
                values.SetValue(KeySeqColumn, string.Concat(key.GetTypeCode()));
                values.SetValue(KeyNameColumn, key.GetName());
                FillRowValues(references, values, key);
                AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Positions 0 to 5 in Columns and in each row.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int KeySeqColumn = 4;
        public static readonly int KeyNameColumn = 5;
    }
}
