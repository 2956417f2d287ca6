/*
 * Lists index information as a schema rowset. BuildRows reads catalog, schema and table names and
 * an IsUnique flag from the restrictions, and calls the connection's GetTables with fixed schema
 * flags. It writes one row per returned entry at the ten static indexes that Initialize defines.
 * No customized columns are merged, and the IsUnique flag is applied after each row is built
 * rather than passed to the connection.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// IndexInfo rowset.
    /// </summary>
    internal sealed class IndexesSchema : SchemaRowsetBase
    {
        /// <summary>
        /// Create the IndexesSchema instance.
        /// </summary>
        public IndexesSchema()
            : base("sys_indexes")
        {
        }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int TableNameOrdinal = 2;
        public static readonly int IndexNameOrdinal = 3;
        public static readonly int ColumnNameOrdinal = 4;
        public static readonly int IsUniqueOrdinal = 5;
        public static readonly int IsPrimaryOrdinal = 6;
        public static readonly int TypeOrdinal = 7;
        public static readonly int SortOrderOrdinal = 8;
        public static readonly int OrdinalPositionOrdinal = 9;
        /// <summary>
        /// Initialize the column definitions.
        /// </summary>
        public override void Initialize()
        {
            // The array is sized from the last index, OrdinalPositionOrdinal, so the ten columns 0
            // to 9 are all assigned below.
            base.Columns = new ColumnInfo2[QueryRewriting.IndexesSchema.OrdinalPositionOrdinal + 1];
            base.Columns[QueryRewriting.IndexesSchema.CatalogNameOrdinal] = base.CreateColumn(QueryRewriting.IndexesSchema.CatalogNameOrdinal, "CatalogName", 255);
            base.Columns[QueryRewriting.IndexesSchema.SchemaNameOrdinal] = base.CreateColumn(QueryRewriting.IndexesSchema.SchemaNameOrdinal, "SchemaName", 255);
            base.Columns[QueryRewriting.IndexesSchema.TableNameOrdinal] = base.CreateColumn(
                QueryRewriting.IndexesSchema.TableNameOrdinal,
                "TableName",
                512);
            base.Columns[QueryRewriting.IndexesSchema.IndexNameOrdinal] = base.CreateColumn(
                QueryRewriting.IndexesSchema.IndexNameOrdinal,
                "IndexName",
                255);
            base.Columns[QueryRewriting.IndexesSchema.ColumnNameOrdinal] = base.CreateColumn(
                QueryRewriting.IndexesSchema.ColumnNameOrdinal,
                "ColumnName",
                255);
            base.Columns[QueryRewriting.IndexesSchema.IsUniqueOrdinal] = base.CreateIntegerColumn(QueryRewriting.IndexesSchema.IsUniqueOrdinal, "IsUnique");
            base.Columns[QueryRewriting.IndexesSchema.IsPrimaryOrdinal] = base.CreateIntegerColumn(QueryRewriting.IndexesSchema.IsPrimaryOrdinal, "IsPrimary");
            // Type and Ordinal_Position are created with CreateErrorColumn; the other columns use
            // the text or integer factories.
            base.Columns[QueryRewriting.IndexesSchema.TypeOrdinal] = base.CreateErrorColumn(QueryRewriting.IndexesSchema.TypeOrdinal, "Type");
            base.Columns[QueryRewriting.IndexesSchema.SortOrderOrdinal] = base.CreateColumn(
                QueryRewriting.IndexesSchema.SortOrderOrdinal,
                "SortOrder",
                255);
            base.Columns[QueryRewriting.IndexesSchema.OrdinalPositionOrdinal] = base.CreateErrorColumn(
                QueryRewriting.IndexesSchema.OrdinalPositionOrdinal,
                "Ordinal_Position");
            base.Initialize();
            return;
        }
        /// <summary>
        /// Fetch the contents of the rowset.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(
            IQuerySource wgc,
            ColumnSetNode coK,
            BindParameterList pi)
        {
            Connection godb = (Connection)((ConnectionAdapter)wgc).GetConnection();

            // read the input parameters from the WHERE clause
            string spcatName =
                    ResolveName(coK, "CatalogName", pi);
            string spscmName =
                    ResolveName(coK, "SchemaName", pi);
            string sptblName =
                    ResolveName(coK, "TableName", pi);
            // IsUnique falls back to false when ParseBool cannot give a value, which keeps every
            // index entry.
            bool spisUnique =
                         StringUtil2.ParseBool(ResolveName(coK, "IsUnique", pi), false);

            // Fixed flags for GetTables; none of them depend on the query.
            SchemaFlags options =
                new SchemaFlags();
            options.Trace = false;
            options.Sorted = false;
            options.Compressed = true;
            options.Encrypted = true;
            options.Archived = true;
            ExtendedConnectionOptions[]
                indxs =
                    null;
            try
            {
                indxs =
                    godb.GetTables(
                       spcatName,
                       spscmName,
                       sptblName,
                       options
                    );
            }
            catch(Exception ancv)
            {
                // The exception is rethrown when IsIgnorableError returns true. Otherwise it is
                // swallowed, indxs stays null, and the result is empty.
                if(this.IsIgnorableError(
                       wgc, ancv))
                    throw;
            }
            if(indxs == null)
                return new ResultList<ResultRow>();
            ResultList<ResultRow>
                output =
                    new ResultList<ResultRow>();
            // Passing null for customized columns limits the merge to the built-in ten columns.
            ColumnInfo2[]
                colzOdbc =
                    MergeColumns(base.Columns, (XmlNodeBase[])null);
            ColumnIndex
                columnz =
                    BuildColumnIndex(colzOdbc);
            for(int i = 0; i < indxs.Length; i++)
            {
                ExtendedConnectionOptions
                    indx =
                        indxs[i];
                RowValues
                    resultRow =
                        new RowValues(colzOdbc.Length);
                resultRow.EnsureSize(colzOdbc.Length);
                // Each column takes one getter of the entry: CatalogName from GetAlias, SchemaName
                // from GetHost, TableName from GetPath, IndexName from GetScheme and ColumnName
                // from GetFragment.
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.CatalogNameOrdinal,
                    indx.GetAlias());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.SchemaNameOrdinal,
                    indx.GetHost());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.TableNameOrdinal,
                    indx.GetPath());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.IndexNameOrdinal,
                    indx.GetScheme());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.ColumnNameOrdinal,
                    indx.GetFragment());
                // Concatenating a bool with an empty string gives True or False with a capital
                // first letter, unlike the lowercase text written by the procedure rowset.
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.IsUniqueOrdinal,
                    "" + indx.IsSecure());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.IsPrimaryOrdinal,
                    "" + indx.IsCompressed());
                // Type and Ordinal_Position hold the GetRetries and GetPoolSize numbers in text
                // form.
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.TypeOrdinal,
                    "" + indx.GetRetries());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.SortOrderOrdinal,
                    indx.GetEncoding());
                resultRow.SetValue(
                    QueryRewriting.IndexesSchema.OrdinalPositionOrdinal,
                    "" + indx.GetPoolSize());
                /*
                 * Apply filter for 'isUnique = true'
                 */
                if(spisUnique && !indx.IsSecure())
                {
                    /* don't include this entry */
                    continue;
                }
                // Only entries that passed the IsUnique check reach this point. When IsUnique is
                // true, an entry whose IsSecure is false has its already-built row discarded.
                RowValues
                    extra =
                        null;
                ResultRow
                    out_row =
                        new RowResult(new ResultSource("", new RowSource(false, columnz, resultRow, extra)), true);
                output.Add(out_row);
            }
            // Rows keep the order of the array returned by GetTables.
            return output;
        }
    }
}
