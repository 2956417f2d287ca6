/*
 * Builds the sys_foreignkeys rows for one table, as imported or exported keys depending on the
 * ForeignKeyType restriction. BuildRows normalizes that restriction through KeywordHelper.II and
 * picks variant 2 for FOREIGNKEY_TYPE_EXPORT, or variant 1 otherwise. In variant 2 it reads the
 * catalog, schema and table restrictions from the Referenced* columns; in variant 1 it reads them
 * from the plain ones. It passes the escaped forms to GetPrimaryKeyRows, filters the result by the
 * resolved catalog and schema, and writes one row for each entry that remains.
 */
using System;

namespace DataProviderSettings {

    internal sealed class ForeignKeysSchema : SystemTable
    {

        /// <summary>
        /// Because extraColumns is empty, the array has exactly 11 slots, and all of them are
        /// filled before InitializeColumns runs.
        /// </summary>
        public ForeignKeysSchema() : base("sys_foreignkeys")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 11;

            extraColumns = new ColumnFactory[] {
            };

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = CreateVarcharColumn(0,"CatalogName",255);
            columns[1] = CreateVarcharColumn(1,"SchemaName",255);
            columns[2] = CreateVarcharColumn(2,"TableName",512);
            columns[3] = CreateVarcharColumn(3,"ColumnName",512);
            columns[4] = CreateVarcharColumn(4,"PrimaryKeyName",255);
            columns[5] = CreateVarcharColumn(5,"ForeignKeyName",255);
            columns[6] = CreateVarcharColumn(6,"ReferencedCatalogName",512);
            columns[7] = CreateVarcharColumn(7,"ReferencedSchemaName",512);
            columns[8] = CreateVarcharColumn(8,"ReferencedTableName",512);
            columns[9] = CreateVarcharColumn(9,"ReferencedColumnName",512);
            columns[10] = CreateVarcharColumn(10,"ForeignKeyType",20);

            InitializeColumns();
        }
        /// <summary>
        /// These are the cell positions that BuildRows writes to. They must stay in step with the
        /// order of the constructor's assignments.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int PrimaryKeyNameIndex = 4;
        public static readonly int ForeignKeyNameIndex = 5;
        public static readonly int ReferencedCatalogNameIndex = 6;
        public static readonly int ReferencedSchemaNameIndex = 7;
        public static readonly int ReferencedTableNameIndex = 8;
        public static readonly int ReferencedColumnNameIndex = 9;
        public static readonly int ForeignKeyTypeIndex = 10;

        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            //------------------------------------
            // INPUT COLUMNS
            //------------------------------------

            String aForeignKeyType = ResolveName(where, "ForeignKeyType", order);

            //------------------------------------
            // PARAMETER PARSING
            //------------------------------------

            StringBuffer foreignKeyTypeRes = new StringBuffer();
            KeywordHelper.II(aForeignKeyType, foreignKeyTypeRes);
            aForeignKeyType = foreignKeyTypeRes.ToString();
            // Any value other than FOREIGNKEY_TYPE_EXPORT after normalizing, including a missing
            // restriction, selects variant 1. Variant 1 is also what gets written back as
            // FOREIGNKEY_TYPE_IMPORT.
            var iVariant = KeywordHelper.nF("FOREIGNKEY_TYPE_EXPORT", aForeignKeyType) ? 2 : 1;
            // In variant 2, a query such as ReferencedTableName = 'Orders' makes Orders the table
            // passed to GetPrimaryKeyRows, so the lookup is done by the referenced side.
            var cPKey= iVariant == 2 ? ResolveNameResolution(where, "ReferencedCatalogName", order) : ResolveNameResolution(where, "CatalogName", order);
            var cSchema = iVariant == 2 ? ResolveNameResolution(where, "ReferencedSchemaName", order) : ResolveNameResolution(where, "SchemaName", order);
            var cTable = iVariant == 2 ? ResolveNameResolution(where, "ReferencedTableName", order) : ResolveNameResolution(where, "TableName", order);
            //------------------------------------
            // GENERATING
            //------------------------------------
            
            ForeignKeyInfo[] bc = null;
            // A failed fetch is logged through the connection and leaves bc null. The call then
            // returns an empty list instead of throwing.
            try
            {
                bc =
                spawn.GetPrimaryKeyRows(cPKey.Escaped, cSchema.Escaped, cTable.Escaped, iVariant);
            }
            catch (Exception e)
            {
                spawn.LogMessage(ErrorHelper.S(e), 1, "SQL ", "Transc");
            }
            if (bc == null)
                return new RowList<IValueTree>();
            RowList<IValueTree> outEntities = new RowList<IValueTree>();
            
            for (int i = 0; i < bc.Length; i++)
            {
                ForeignKeyInfo row = bc[i];

                // The catalog filter compares against row.W(), which is also the value written to
                // CatalogName. The table is not filtered here; it is only passed to the fetch.
                if (cPKey.Resolved != null)
                {
                    if (!KeywordHelper.Im(cPKey.Resolved, row.W()))
                        continue;
                }

                // A row whose b() returns null passes the schema filter, whatever schema was
                // requested.
                if (cSchema.Resolved != null && !(row.b() == null))
                {
                    if (!KeywordHelper.Im(cSchema.Resolved, row.b()))
                        continue;
                }
                
                RowValues bd = new RowValues(columns.Length);
                bd.M(columns.Length);
                bd.R(CatalogNameIndex, row.W());
                bd.R(SchemaNameIndex, row.b());
                bd.R(TableNameIndex, row.L());
                bd.R(ColumnNameIndex, row.G());
                bd.R(PrimaryKeyNameIndex, row.y());
                bd.R(ForeignKeyNameIndex, row.A());
                String cat = row.O();
                // A null referenced catalog or schema falls back to the connection's GetCatalog or
                // GetSchema.
                bd.R(ReferencedCatalogNameIndex, cat != null ? cat : spawn.GetCatalog());
                String tmpschem = row.J();
                bd.R(ReferencedSchemaNameIndex, tmpschem != null ? tmpschem : spawn.GetSchema());
                bd.R(ReferencedTableNameIndex, row.d());
                bd.R(ReferencedColumnNameIndex, row.E());

                // This cell reports the mode used for the fetch, not a value taken from the row.
                bd.R(ForeignKeyTypeIndex, iVariant == 2 ? "FOREIGNKEY_TYPE_EXPORT" : "FOREIGNKEY_TYPE_IMPORT");

                // FillRowValues runs after the named cells are set, with the source entry as its
                // second argument.
                FillRowValues(bd, row);
                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }
            return outEntities;
        }
    }
}
