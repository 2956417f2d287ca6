/*
 * Builds the sys_indexes rows by passing the catalog, schema and table restrictions straight to
 * GetIndexRows. Each returned entry is copied into one row of ten cells. A fetch failure is
 * rethrown as a ProviderException, and no filtering is done after the fetch.
 */
using System;

namespace DataProviderSettings {

    internal sealed class IndexesSchema : SystemTable
    {
        /// <summary>
        /// There are ten slots, one for each assignment, because extraColumns is empty.
        /// InitializeColumns follows once the array is filled.
        /// </summary>
        public IndexesSchema() : base("sys_indexes")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 10;

            extraColumns = new ColumnFactory[] {
            };

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = CreateVarcharColumn(0,"CatalogName",255);
            columns[1] = CreateVarcharColumn(1,"SchemaName",255);
            columns[2] = CreateVarcharColumn(2,"TableName",512);
            columns[3] = CreateVarcharColumn(3,"IndexName",255);
            columns[4] = CreateVarcharColumn(4,"ColumnName",255);
            columns[5] = CreateBoolColumn(5,"IsUnique");
            columns[6] = CreateBoolColumn(6,"IsPrimary");
            columns[7] = CreateSmallColumn(7,"Type");
            columns[8] = CreateVarcharColumn(8,"SortOrder",255);
            columns[9] = CreateSmallColumn(9,"Ordinal_Position");

            InitializeColumns();
        }
        /// <summary>
        /// These are the positions that BuildRows writes to. They match the order of the
        /// constructor's assignments.
        /// </summary>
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

        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            //------------------------------------
            // INPUT COLUMNS
            //------------------------------------

            String aCatalogName = ResolveName(where, "CatalogName", order);
            // Each restriction is passed to GetIndexRows exactly as ResolveName returns it, with
            // no local checks.
            String aSchemaName = ResolveName(where, "SchemaName", order);
            String aTableName = ResolveName(where, "TableName", order);

            //------------------------------------
            // GENERATING
            //------------------------------------

            IndexQueryOptions getParams = new IndexQueryOptions();
            // Four option flags are set before the fetch. Their meaning is defined by
            // IndexQueryOptions.
            getParams.B = false;
            getParams.L = false;
            getParams.w = true;
            getParams.q = true;

            IndexInfo[] bc;
            // Any exception is wrapped, with KeywordHelper.WA(e) as the message and the original
            // kept as the inner exception. Callers therefore see the fetch error rather than an
            // empty table.
            try
            {
                bc =
                    spawn.GetIndexRows(aCatalogName, aSchemaName, aTableName, getParams);
            }
            catch (Exception e)
            {
                throw new ProviderException("", KeywordHelper.WA(e), e);
            }

            // A null array still produces an empty list.
            if (bc == null)
                return new RowList<IValueTree>();

            RowList<IValueTree> outEntities = new RowList<IValueTree>();

            for (int i = 0; i < bc.Length; i++)
            {
                IndexInfo row = bc[i];

                RowValues bd = new RowValues(columns.Length);
                bd.M(columns.Length);
                bd.R(CatalogNameIndex, row.W());
                bd.R(SchemaNameIndex, row.X());
                bd.R(TableNameIndex, row.q());
                bd.R(IndexNameIndex, row.k());
                bd.R(ColumnNameIndex, row.f());
                // Non-string values become text by concatenation with an empty string, so each
                // cell receives the value's ToString form.
                bd.R(IsUniqueIndex, "" + row.A());
                bd.R(IsPrimaryIndex, "" + row.S());
                bd.R(TypeIndex, "" + row.E());
                bd.R(SortOrderIndex, row.O());
                bd.R(OrdinalPositionIndex, "" + row.p());

                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }
            return outEntities;
        }
    }
}
