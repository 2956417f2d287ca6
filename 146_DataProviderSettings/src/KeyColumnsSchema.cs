/*
 * Builds the sys_keycolumns rows from two sources into one list. Primary key columns come from
 * GetColumnRows, and foreign key columns then come from GetPrimaryKeyRows with variant 1. The
 * IsKey and IsForeignKey restrictions decide which of the two passes run, and the ColumnName
 * restriction filters both of them. Each pass has its own try block that logs failures through the
 * connection. Rows a pass has already added stay in the result, and the other pass still runs.
 */
using System;

namespace DataProviderSettings
{
    internal sealed class KeyColumnsSchema : SystemTable
    {
        /// <summary>
        /// There are twelve slots, matching FixedColumnCount, because extraColumns is empty.
        /// </summary>
        public KeyColumnsSchema() : base("sys_keycolumns")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 12;
            extraColumns = new ColumnFactory[] {};

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = CreateVarcharColumn(0,"CatalogName",255);
            columns[1] = CreateVarcharColumn(1,"SchemaName",255);
            columns[2] = CreateVarcharColumn(2,"TableName",512);
            columns[3] = CreateVarcharColumn(3,"ColumnName",512);
            columns[4] = CreateBoolColumn(4,"IsKey");
            columns[5] = CreateBoolColumn(5,"IsForeignKey");
            columns[6] = CreateVarcharColumn(6,"PrimaryKeyName",255);
            columns[7] = CreateVarcharColumn(7,"ForeignKeyName",255);
            columns[8] = CreateVarcharColumn(8,"ReferencedCatalogName",512);
            columns[9] = CreateVarcharColumn(9,"ReferencedSchemaName",512);
            columns[10] = CreateVarcharColumn(10,"ReferencedTableName",512);
            columns[11] = CreateVarcharColumn(11,"ReferencedColumnName",512);

            InitializeColumns();
        }

        /// <summary>
        /// These are the cell positions used by both passes, and each pass writes all twelve.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int IsKeyIndex = 4;
        public static readonly int IsForeignKeyIndex = 5;
        public static readonly int PrimaryKeyNameIndex = 6;
        public static readonly int ForeignKeyNameIndex = 7;
        public static readonly int ReferencedCatalogNameIndex = 8;
        public static readonly int ReferencedSchemaNameIndex = 9;
        public static readonly int ReferencedTableNameIndex = 10;
        public static readonly int ReferencedColumnNameIndex = 11;


        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            //------------------------------------
            // INPUT COLUMNS
            //------------------------------------

            String aCatalogName = ResolveName(where, "CatalogName", order);
            String aSchemaName = ResolveName(where, "SchemaName", order);
            String aTableName = ResolveName(where, "TableName", order);

            // ColumnName is kept as a NameResolution so that the filters can use its Resolved form
            // when it is present and its Escaped form otherwise.
            SystemTable.NameResolution aColumnName = ResolveNameResolution(where, "ColumnName", order);
            String aIsForeignKey = ResolveName(where, "IsForeignKey", order);
            String aIsKey = ResolveName(where, "IsKey", order);

            //------------------------------------
            // PARAMETER PARSING
            //------------------------------------
            bool bProcessForeignKeys, bProcessIndexPK;

            // This decides which passes run. With both flags given, each is read through nT with a
            // default of false. With only IsForeignKey, the primary key pass is off. With only
            // IsKey, the foreign key pass is off and the key flag is read with a default of true.
            // With neither flag, both passes run, so a table's key columns and foreign key columns
            // come back together.
            if (aIsForeignKey != null && aIsKey != null)
            {
                bProcessForeignKeys = KeywordHelper.nT(aIsForeignKey, false);
                bProcessIndexPK = KeywordHelper.nT(aIsKey, false);
                
            } else if (aIsForeignKey != null && aIsKey == null)
            {
                bProcessForeignKeys = KeywordHelper.nT(aIsForeignKey, false);
                bProcessIndexPK = false;
            }
            else if (aIsForeignKey == null && aIsKey != null)
            {
                bProcessForeignKeys = false;
                bProcessIndexPK = KeywordHelper.nT(aIsKey, true);
            }
            else
            {
                bProcessForeignKeys = true;
                bProcessIndexPK = true;
            }

            //------------------------------------
            // GENERATING
            //------------------------------------

            RowList<IValueTree> outEntities = new RowList<IValueTree>();

           

            if (bProcessIndexPK)
            {
                // Option flags for GetColumnRows are set before the call. Their meaning is defined
                // by QueryOptions.
                QueryOptions getParams = new QueryOptions();
                getParams.X = true;
                getParams.k = false;
                getParams.R = true;
                getParams.T = true;

                try
                {
                    ColumnInfo[] bc =
                     spawn.GetColumnRows(aCatalogName, aSchemaName, aTableName, getParams);

                    // The null check in the loop condition turns a null result into zero
                    // iterations.
                    for (int i = 0; bc != null && i < bc.Length; i++)
                    {
                        ColumnInfo row = bc[i];

                        // Columns for which QM() returns false are skipped, so only columns where
                        // it returns true produce IsKey rows.
                        if (!(row.QM()))
                            continue;

                                // Resolved takes precedence, and Escaped is checked only when
                                // Resolved is null. When both are null, every column passes. The
                                // foreign key pass below uses the same order.
                                if (aColumnName.Resolved != null)
                                {
                                    if (!KeywordHelper.Im(aColumnName.Resolved, row.X()))
                                        continue;
                                }
                                else if (aColumnName.Escaped != null)
                                {
                                    if (!KeywordHelper.nF(aColumnName.Escaped, row.X()))
                                        continue;
                                }

                                RowValues bd = new RowValues(columns.Length);
                                bd.M(columns.Length);
                                bd.R(CatalogNameIndex, row.M());
                                bd.R(SchemaNameIndex, row.f());
                                bd.R(TableNameIndex, row.d());
                                bd.R(ColumnNameIndex, row.X());
                                bd.R(IsKeyIndex, "true");
                                bd.R(IsForeignKeyIndex, "false");
                                // PrimaryKeyName comes from the column's "PrimaryKeyName"
                                // property. It is written only when Qk returns false for that
                                // value; otherwise this cell is not written here.
                                String indexName = row.sg("PrimaryKeyName");
                                if (!KeywordHelper.Qk(indexName))
                                    bd.R(PrimaryKeyNameIndex, indexName);

                                // The reference cells are set to null for key rows.
                                bd.R(ForeignKeyNameIndex, null);
                                bd.R(ReferencedCatalogNameIndex, null);
                                bd.R(ReferencedSchemaNameIndex, null);
                                bd.R(ReferencedTableNameIndex, null);
                                bd.R(ReferencedColumnNameIndex, null);

                                FillRowValues(bd, row);
                                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
                            }
                  }
                catch (Exception e)
                {
                    // The exception is logged and swallowed. Rows added before the failure remain,
                    // and the foreign key pass below still runs.
                    spawn.LogMessage(ErrorHelper.S(e), 1, "SQL ", "Transc");
                }
            }

            if (bProcessForeignKeys)
            {
                try
                {
                    // Variant 1 is the same value that ForeignKeysSchema uses for imported keys.
                    // Here the plain restriction strings are passed, not escaped forms.
                    ForeignKeyInfo[] b =
                        spawn.GetPrimaryKeyRows(aCatalogName, aSchemaName, aTableName, 1);

                    for (int i = 0; b != null && i < b.Length; i++)
                    {
                        ForeignKeyInfo row = b[i];

                            if (aColumnName.Resolved != null)
                            {
                                if (!KeywordHelper.Im(aColumnName.Resolved, row.G()))
                                    continue;
                            }
                            else if (aColumnName.Escaped != null)
                            {
                                if (!KeywordHelper.nF(aColumnName.Escaped, row.G()))
                                    continue;
                            }
                            
                            RowValues ec = new RowValues(columns.Length);
                            ec.M(columns.Length);
                            ec.R(CatalogNameIndex, row.W());
                            ec.R(SchemaNameIndex, row.b());
                            ec.R(TableNameIndex, row.L());
                            ec.R(ColumnNameIndex, row.G());
                            ec.R(IsKeyIndex, "false");
                            ec.R(IsForeignKeyIndex, "true");
                            ec.R(PrimaryKeyNameIndex, row.y());
                            ec.R(ForeignKeyNameIndex, row.A());
                            // A null referenced catalog or schema falls back to the connection's
                            // own GetCatalog or GetSchema, as in the foreign keys table.
                            String cat = row.O();
                            ec.R(ReferencedCatalogNameIndex, cat != null ? cat : spawn.GetCatalog());
                            String name = row.J();
                            ec.R(ReferencedSchemaNameIndex, name != null ? name : spawn.GetSchema());
                            ec.R(ReferencedTableNameIndex, row.d());
                            ec.R(ReferencedColumnNameIndex, row.E());

                            FillRowValues(ec, row);
                            outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, ec, null)), true));
                    }
                }
                catch (Exception e)
                {
                    spawn.LogMessage(ErrorHelper.S(e), 1, "SQL ", "Transc");
                }
            }

            // When key rows are produced, they come before the foreign key rows.
            return outEntities;
        }
    }
}
