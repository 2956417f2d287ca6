/*
 * Builds sys_indexes rows from the descriptors that connection.ReadTables returns for the catalog,
 * schema and table restrictions, read with fixed TableOptions flags. Each descriptor becomes one
 * row, with its ten cells taken from the descriptor's getters at the indexes named by the column
 * constants; no further filtering happens here. A read failure is rethrown when
 * HandleMetadataException returns true and otherwise yields an empty list.
 */
using System;
using System.Data;

namespace DataProvider
{
    /// <summary>sys_indexes</summary>
    /// <remarks>Amazon S3 index information.</remarks>
    internal sealed class IndexesSchema2 : SystemTableBase
    {
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int IndexNameColumn = 3;
        public static readonly int ColumnNameColumn = 4;
        public static readonly int IsUniqueColumn = 5;
        public static readonly int IsPrimaryColumn = 6;
        public static readonly int TypeColumn = 7;
        public static readonly int SortOrderColumn = 8;
        public static readonly int OrdinalPositionColumn = 9;

        public IndexesSchema2()
        : base("sys_indexes")
        {
        }

        public override void InitializeColumns()
        {
            // Ten slots, matching the constants 0 through 9.
            Columns = new ConnectionSettings5[10];
            Columns[CatalogNameColumn] = CreateSizedColumn(CatalogNameColumn, "CatalogName", 255);
            Columns[SchemaNameColumn] = CreateSizedColumn(SchemaNameColumn, "SchemaName", 255);
            Columns[TableNameColumn] = CreateSizedColumn(TableNameColumn, "TableName", 512);
            Columns[IndexNameColumn] = CreateSizedColumn(IndexNameColumn, "IndexName", 255);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 255);
            Columns[IsUniqueColumn] = CreatePlainColumn(IsUniqueColumn, "IsUnique");
            Columns[IsPrimaryColumn] = CreatePlainColumn(IsPrimaryColumn, "IsPrimary");
            // Type and Ordinal_Position are the only columns built with CreateTimeColumn.
            Columns[TypeColumn] = CreateTimeColumn(TypeColumn, "Type");
            Columns[SortOrderColumn] = CreateSizedColumn(SortOrderColumn, "SortOrder", 255);
            Columns[OrdinalPositionColumn] = CreateTimeColumn(OrdinalPositionColumn, "Ordinal_Position");
            base.InitializeColumns();
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList restrictions)
        {
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).QN();
            string catalogName = GetSearchPattern(statement, "CatalogName", restrictions);
            string schemaName = GetSearchPattern(statement, "SchemaName", restrictions);
            string tableName = GetSearchPattern(statement, "TableName", restrictions);
            // All four flags are set the same way on every call and do not depend on the
            // restrictions.
            TableOptions options = new TableOptions();
            options.t = false;
            options.L = false;
            options.g = true;
            options.p = true;

            ParameterDescriptor[] indexes = null;
            try
            {
                indexes = connection.ReadTables(catalogName, schemaName, tableName, options);
            }
            catch (Exception ex)
            {
                // The rethrow keeps the original exception; when it is not rethrown, indexes stays
                // null and the empty list below is returned.
                if (HandleMetadataException(builder, ex)) throw;
            }

            if (indexes == null)
                return new RecordList2<AttributeCollection2>();

            RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();
            // No references are merged, so rows never carry extra columns and FillRowValues is not
            // called.
            var columns = MergeColumns(Columns, null);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < indexes.Length; i++)
            {
                ParameterDescriptor index = indexes[i];
                TypeMappingList row = new TypeMappingList(columns.Length);
                // The getter names differ from the column names, so the mapping below is tracked
                // by the comment above each call. Booleans become "True" or "False" and integers
                // their digits; for example, GetMaxLength returning 2 makes Ordinal_Position "2".
                row.j(columns.Length);

                // CatalogName
                row.C(CatalogNameColumn, index.GetAlias());
                // SchemaName
                row.C(SchemaNameColumn, index.GetDescription());
                // TableName
                row.C(TableNameColumn, index.GetCategory());
                // IndexName
                row.C(IndexNameColumn, index.GetPath());
                // ColumnName
                row.C(ColumnNameColumn, index.GetLabel());
                // IsUnique
                row.C(IsUniqueColumn, "" + index.IsOptional());
                // IsPrimary
                row.C(IsPrimaryColumn, "" + index.IsSecret());
                // Type
                row.C(TypeColumn, "" + index.GetMinLength());
                // SortOrder
                row.C(SortOrderColumn, index.GetValue());
                // Ordinal_Position
                row.C(OrdinalPositionColumn, "" + index.GetMaxLength());

                // All rows share one column map, so cells are found by the same names in every
                // row.
                AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                list.Add(desRow);

            }

            // Rows follow the order of the descriptors returned by ReadTables.
            return list;
        }
    }
}
