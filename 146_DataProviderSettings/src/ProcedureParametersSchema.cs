/*
 * Builds the sys_procedureparameters rows by fetching parameter entries for the catalog, schema
 * and procedure restrictions. The entries are then filtered by the ColumnName restriction. Fetch
 * failures are rethrown as ProviderException, and a null result produces an empty list. Each entry
 * that is kept becomes one row of fifteen cells, followed by a call to FillRowValues.
 */
using System;

namespace DataProviderSettings {

    internal sealed class ProcedureParametersSchema : SystemTable
    {
        /// <summary>
        /// There are fifteen slots, all assigned before InitializeColumns runs, because
        /// extraColumns is empty.
        /// </summary>
        public ProcedureParametersSchema() : base("sys_procedureparameters")
        {
            //------------------------------------
            // COLUMNS
            //------------------------------------

            FixedColumnCount = 15;

            extraColumns = new ColumnFactory[] {
            };

            columns = new ColumnInfo[FixedColumnCount + extraColumns.Length];
            columns[0] = CreateVarcharColumn(0,"CatalogName",255);
            columns[1] = CreateVarcharColumn(1,"SchemaName",255);
            columns[2] = CreateVarcharColumn(2,"ProcedureName",512);
            columns[3] = CreateVarcharColumn(3,"ColumnName",512);
            columns[4] = CreateIntColumn(4,"Direction");
            columns[5] = CreateIntColumn(5,"DataType");
            columns[6] = CreateVarcharColumn(6,"DataTypeName",32);
            columns[7] = CreateIntColumn(7,"NumericPrecision");
            columns[8] = CreateIntColumn(8,"Length");
            columns[9] = CreateIntColumn(9,"NumbericScale");
            columns[10] = CreateBoolColumn(10,"IsNullable");
            columns[11] = CreateBoolColumn(11,"IsRequired");
            columns[12] = CreateBoolColumn(12,"IsArray");
            columns[13] = CreateVarcharColumn(13,"Description",512);
            columns[14] = CreateIntColumn(14,"Ordinal");

            InitializeColumns();
        }
        /// <summary>
        /// These are the positions that BuildRows writes to. Only the positions need to agree with
        /// the constructor.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int ProcedureNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int DirectionIndex = 4;
        public static readonly int DataTypeIndex = 5;
        public static readonly int DataTypeNameIndex = 6;
        public static readonly int NumericPrecisionIndex = 7;
        public static readonly int LengthIndex = 8;
        public static readonly int NumericScaleIndex = 9;
        public static readonly int IsNullableIndex = 10;
        public static readonly int IsRequiredIndex = 11;
        public static readonly int IsArrayIndex = 12;
        public static readonly int DescriptionIndex = 13;
        public static readonly int OrdinalIndex = 14;

        public override RowList<IValueTree> BuildRows(ProviderContext proc, RestrictionBag where, ColumnBinder order)
        {
            SageConnection spawn = (SageConnection)((ConnectionMetadataProvider)proc).GetContext();

            //------------------------------------
            // INPUT COLUMNS
            //------------------------------------

            String aCatalogName = ResolveName(where, "CatalogName", order);
            String aSchemaName = ResolveName(where, "SchemaName", order);
            String aProcedureName = ResolveName(where, "ProcedureName", order);

            SystemTable.NameResolution aColumnName = ResolveNameResolution(where, "ColumnName", order);

            //------------------------------------
            // GENERATING
            //------------------------------------

            ProcedureQueryOptions getParams = new ProcedureQueryOptions();
            // Four option flags are set before the fetch. Their meaning lies in
            // ProcedureQueryOptions.
            getParams.U = true;
            getParams.e = false;
            getParams.f = false;
            getParams.a = true;

            ProcedureParameterInfo[] bc;
            // Any exception is wrapped, with the text from KeywordHelper.WA and the original as
            // the inner exception. The query therefore fails instead of returning a partial table.
            try
            {
                bc = spawn.GetProcedureParameterRows(aCatalogName, aSchemaName, aProcedureName, getParams);
            }
            catch (Exception e)
            {
                throw new ProviderException("", KeywordHelper.WA(e), e);
            }

            if (bc == null)
                return new RowList<IValueTree>();
            RowList<IValueTree> outEntities = new RowList<IValueTree>();

            for (int i = 0; i < bc.Length; i++)
            {
                ProcedureParameterInfo row = bc[i];

                // The row buffer is created before the filter, so an entry that is skipped simply
                // discards it.
                RowValues bd = new RowValues(columns.Length);
                bd.M(columns.Length);

                // The filter checks Resolved first through Im, and otherwise Escaped through nF.
                // When neither is set, every parameter is kept.
                if (aColumnName.Resolved != null)
                {
                    if (!KeywordHelper.Im(aColumnName.Resolved, row.A()))
                        continue;
                }
                else if (aColumnName.Escaped != null)
                {
                    if (!KeywordHelper.nF(aColumnName.Escaped, row.A()))
                        continue;
                }

                bd.R(CatalogNameIndex, row.W());
                bd.R(SchemaNameIndex, row.T());
                bd.R(ProcedureNameIndex, row.p());
                bd.R(ColumnNameIndex, row.A());
                // Numeric and boolean values are turned into text through concatenation with an
                // empty string, so each cell holds the ToString form of the value.
                bd.R(DirectionIndex, "" + row.k());
                bd.R(DataTypeIndex, "" + row.M());
                bd.R(DataTypeNameIndex, row.bW());
                bd.R(NumericPrecisionIndex, "" + row.R());
                bd.R(LengthIndex, "" + row.L());
                bd.R(NumericScaleIndex, "" + row.bQ());
                bd.R(IsNullableIndex, "" + row.bb());
                bd.R(IsRequiredIndex, "" + row.bi());
                    // IsArray is not read through a dedicated accessor. It is read by name through
                    // sg, passed through nT with a default of false, and written as the literal
                    // "true" or "false".
                    bool cIsArray = KeywordHelper.nT(row.sg("IsArray"), false);
                bd.R(IsArrayIndex, cIsArray ? "true" : "false");
                bd.R(DescriptionIndex, row.bC());
                bd.R(OrdinalIndex, "" + row.b());

                // FillRowValues runs after all the named cells are set, with the source entry as
                // its second argument.
                FillRowValues(bd, row);
                outEntities.Add(new DataRowWrapper(new RowSource("", new RowOptions(false, columnIndex, bd, null)), true));
            }
            return outEntities;
        }
    }
}
