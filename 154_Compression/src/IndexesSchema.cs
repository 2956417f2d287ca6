/*
 * Serves the sys_indexes table, with one row per entry that connection.z returns for the catalog,
 * schema and table named in the restrictions. Rows have ten fixed columns, and no reference cells
 * are filled. ReadRows copies each entry's accessor values into the cells by the static indexes,
 * with no filtering per row. A failed fetch is either rethrown or turned into an empty list,
 * depending on HandleException.
 */
using System;

namespace Compression
{
    internal sealed class IndexesSchema : SchemaTableBase
    {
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

        public IndexesSchema() : base("sys_indexes")
        {
        }

        public override void InitializeColumns()
        {
            // The size 10 matches indexes 0 through 9. IsUnique and IsPrimary are flag columns,
            // while Type and Ordinal_Position are small-int columns.
            this.Columns = new ColumnInfo[10];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemaNameIndex] = this.CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            this.Columns[TableNameIndex] = this.CreateVarcharColumn(TableNameIndex, "TableName", 512);
            this.Columns[IndexNameIndex] = this.CreateVarcharColumn(IndexNameIndex, "IndexName", 255);
            this.Columns[ColumnNameIndex] = this.CreateVarcharColumn(ColumnNameIndex, "ColumnName", 255);
            this.Columns[IsUniqueIndex] = CreateFlagColumn(IsUniqueIndex, "IsUnique");
            this.Columns[IsPrimaryIndex] = CreateFlagColumn(IsPrimaryIndex, "IsPrimary");
            this.Columns[TypeIndex] = CreateSmallIntColumn(TypeIndex, "Type");
            this.Columns[SortOrderIndex] = this.CreateVarcharColumn(SortOrderIndex, "SortOrder", 255);
            this.Columns[OrdinalPositionIndex] = CreateSmallIntColumn(OrdinalPositionIndex, "Ordinal_Position");
            base.InitializeColumns();
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            string catalog = ResolveExactName(restrictions, "CatalogName", context);
            string schema = ResolveExactName(restrictions, "SchemaName", context);
            // All three values are exact names passed straight to connection.z. Unlike the
            // parameter schemas, this table has no ColumnName filter.
            string table = ResolveExactName(restrictions, "TableName", context);
            IndexOptions options = new IndexOptions();
            // Four fixed flags are set. W is false here, while both parameter schemas set it to
            // true.
            options.W = false;
            options.t = false;
            options.m = true;
            options.J = true;
            IndexInfo[] indexes = null;
            try
            {
                indexes = connection.z(catalog, schema, table, options);
            }
            catch (Exception ex)
            {
                // A true result from HandleException rethrows with the original stack. Otherwise
                // indexes stays null and the method returns an empty list.
                if (this.HandleException(handle, ex))
                    throw;
            }
            if (indexes == null)
            {
                RowList<BatchResponse> empty = new RowList<BatchResponse>();
                return empty;
            }
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            // Null is passed for references and FillValues is never called, so rows carry only the
            // cells set in the loop.
            ColumnInfo[] columns = AppendReferenceColumns(this.Columns, null);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            // Entries keep the order in which connection.z returned them; nothing here sorts or
            // removes them.
            for (int position = 0; position < indexes.Length; position++)
            {
                IndexInfo index = indexes[position];
                BatchPartList values = new BatchPartList(columns.Length);
                values.i(columns.Length);
                values.v(CatalogNameIndex, index.m());
                values.v(SchemaNameIndex, index.e());
                values.v(TableNameIndex, index.G());
                values.v(IndexNameIndex, index.h());
                values.v(ColumnNameIndex, index.v());
                // The IsUnique, IsPrimary, Type and Ordinal_Position cells are converted with ""
                // +. The other cells are stored as their accessors return them.
                values.v(IsUniqueIndex, "" + index.B());
                values.v(IsPrimaryIndex, "" + index.r());
                values.v(TypeIndex, "" + index.P());
                values.v(SortOrderIndex, index.l());
                values.v(OrdinalPositionIndex, "" + index.c());
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }
    }
}
