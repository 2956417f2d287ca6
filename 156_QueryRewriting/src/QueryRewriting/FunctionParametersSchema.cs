/*
 * Lists function parameters as a schema rowset. BuildRows reads catalog, schema and function names
 * plus a column-name filter from the query restrictions, and asks the connection for function
 * columns using a fixed set of query flags. Each returned ProcedureParameterInfo is mapped to a
 * row at the fourteen static indexes set up by Initialize, with customized columns merged in and
 * filled from the parameter. GetSchemaId reports the same schema key as the procedure parameters
 * rowset.
 */
using System;
using System.Data;

namespace QueryRewriting
{
    /// <summary>
    /// FunctionParams rowset.
    /// </summary>
    internal sealed class FunctionParametersSchema : SchemaRowsetBase
    {
        /// <summary>
        /// Create the FunctionParametersSchema instance.
        /// </summary>
        public FunctionParametersSchema() : base("sys_functionparameters")
        {
        }
        /// <summary>
        /// Column indexes, used from the getter functions.
        /// </summary>
        public static readonly int CatalogNameOrdinal = 0;
        public static readonly int SchemaNameOrdinal = 1;
        public static readonly int FunctionNameOrdinal = 2;
        public static readonly int ColumnNameOrdinal = 3;
        public static readonly int ColumnTypeOrdinal = 4;
        public static readonly int DataTypeOrdinal = 5;
        public static readonly int DataTypeNameOrdinal = 6;
        public static readonly int NumericPrecisionOrdinal = 7;
        public static readonly int LengthOrdinal = 8;
        public static readonly int NumericScaleOrdinal = 9;
        public static readonly int IsNullableOrdinal = 10;
        public static readonly int DescriptionOrdinal = 11;
        public static readonly int OrdinalOrdinal = 12;
        public static readonly int SpecificNameOrdinal = 13;
        /// <summary>
        /// Initialize the column definitions.
        /// </summary>
        public override void Initialize()
        {
            // The array length is SpecificNameOrdinal plus one, and every index from 0 to 13 is
            // assigned below.
            base.Columns = new ColumnInfo2[QueryRewriting.FunctionParametersSchema.SpecificNameOrdinal + 1];
            base.Columns[QueryRewriting.FunctionParametersSchema.CatalogNameOrdinal] = base.CreateColumn(QueryRewriting.FunctionParametersSchema.CatalogNameOrdinal, "CatalogName", 255);
            base.Columns[QueryRewriting.FunctionParametersSchema.SchemaNameOrdinal] = base.CreateColumn(QueryRewriting.FunctionParametersSchema.SchemaNameOrdinal, "SchemaName", 255);
            base.Columns[QueryRewriting.FunctionParametersSchema.FunctionNameOrdinal] = base.CreateColumn(QueryRewriting.FunctionParametersSchema.FunctionNameOrdinal, "FunctionName", 512);
            base.Columns[QueryRewriting.FunctionParametersSchema.ColumnNameOrdinal] = base.CreateColumn(
                QueryRewriting.FunctionParametersSchema.ColumnNameOrdinal,
                "ColumnName",
                512);
            // ColumnType, DataType, NumericPrecision, Length, NumericScale and Ordinal are created
            // through CreateBooleanColumn, while IsNullable uses the integer factory.
            base.Columns[QueryRewriting.FunctionParametersSchema.ColumnTypeOrdinal] = base.CreateBooleanColumn(QueryRewriting.FunctionParametersSchema.ColumnTypeOrdinal, "ColumnType");
            base.Columns[QueryRewriting.FunctionParametersSchema.DataTypeOrdinal] = base.CreateBooleanColumn(QueryRewriting.FunctionParametersSchema.DataTypeOrdinal, "DataType");
            base.Columns[QueryRewriting.FunctionParametersSchema.DataTypeNameOrdinal] = base.CreateColumn(
                QueryRewriting.FunctionParametersSchema.DataTypeNameOrdinal,
                "DataTypeName",
                32);
            base.Columns[QueryRewriting.FunctionParametersSchema.NumericPrecisionOrdinal] = base.CreateBooleanColumn(
                 QueryRewriting.FunctionParametersSchema.NumericPrecisionOrdinal,
                "NumericPrecision");
            base.Columns[QueryRewriting.FunctionParametersSchema.LengthOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.FunctionParametersSchema.LengthOrdinal,
                "Length");
            base.Columns[QueryRewriting.FunctionParametersSchema.NumericScaleOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.FunctionParametersSchema.NumericScaleOrdinal,
                "NumericScale");
            base.Columns[QueryRewriting.FunctionParametersSchema.IsNullableOrdinal] = base.CreateIntegerColumn(QueryRewriting.FunctionParametersSchema.IsNullableOrdinal, "IsNullable");
            base.Columns[QueryRewriting.FunctionParametersSchema.DescriptionOrdinal] = base.CreateColumn(
                QueryRewriting.FunctionParametersSchema.DescriptionOrdinal,
                "Description",
                512
            );
            base.Columns[QueryRewriting.FunctionParametersSchema.OrdinalOrdinal] = base.CreateBooleanColumn(
                QueryRewriting.FunctionParametersSchema.OrdinalOrdinal,
                "Ordinal"
            );
            base.Columns[QueryRewriting.FunctionParametersSchema.SpecificNameOrdinal] = base.CreateColumn(QueryRewriting.FunctionParametersSchema.SpecificNameOrdinal, "SpecificName", 255);
            base.Initialize();
            return;
        }

        /// <summary>
        /// Returns the ProcedureParameters key, the same value the procedure parameters rowset
        /// returns.
        /// </summary>
        protected internal override OptionKey?
                  GetSchemaId()
        {
            return OptionKey.ProcedureParameters;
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
            // Read the input parameters from the WHERE clause.
            string spcatName =
                    ResolveName(coK, "CatalogName", pi);
            string spscmName =
                    ResolveName(coK, "SchemaName", pi);
            string spprcName =
                    ResolveName(coK, "FunctionName", pi);
            // The ColumnName restriction is kept as a like-filter and applied per parameter after
            // fetching, instead of being passed to the connection.
            SchemaRowsetBase.LikeFilter colname =
                    ResolveFilter(coK, "ColumnName", pi);

            // Boolean values are "true" or "false".
            bool isOdbcTypeCode =
                         StringUtil2.ParseBool(ResolveName(coK, "IsOdbcTypeCode", pi), false);

            // These flags go to GetFunctionColumns. The procedure parameters rowset uses the same
            // four values when it also fetches functions.
            QueryFlags options =
                new QueryFlags();
            options.Pinned = true;
            options.Cleanable = false;
            options.Logging = true;
            options.Truncate = true;
            ProcedureParameterInfo[]
                funcs =
                    null;
            try
            {
                // Catalog, schema and function are passed as resolved names rather than
                // like-filters; a restriction that resolves to null is passed as null.
                funcs =
                    godb.GetFunctionColumns(
                       spcatName,
                       spscmName,
                       spprcName,
                       options
                    );
            }
            catch(Exception ancv)
            {
                // The exception is rethrown when IsIgnorableError returns true. Any other
                // exception is swallowed, funcs stays null, and the empty result below is
                // returned.
                if(this.IsIgnorableError(
                       wgc, ancv))
                    throw;
            }
            /*
                    ** If we had an error then we don't have a list, return an EMPTY result set
                   */
            if(funcs == null)
                return new ResultList<ResultRow>();
            /*
                    ** Get the parameters from the function
                   */
            ResultList<ResultRow>
                output =
                    new ResultList<ResultRow>();
            // Customized columns for this caller are fetched and merged, so each row has room for
            // them.
            XmlNodeBase[]
                colzUser =
                    base.GetCustomizedColumns(wgc);
            ColumnInfo2[]
                colzOdbc =
                    MergeColumns(base.Columns, colzUser);
            ColumnIndex
                columnz =
                    BuildColumnIndex(colzOdbc);
            for(int i = 0; i < funcs.Length; i++)
            {
                /*
                         ** For each parameter transfer the informaton into the
                         **  output results set
                        */
                ProcedureParameterInfo
                    prm =
                        funcs[i];
                /*
                         ** Match the actual column name if looking for a single column.
                        */
                if(colname.Pattern != null)
                {
                    // When Pattern is set, it alone decides. Otherwise a non-null EscapedPattern
                    // must equal the parameter name, ignoring case. With neither set, every
                    // parameter is kept.
                    if(StringUtil2.MatchesPattern(colname.Pattern, prm.GetColumnName()) == false)
                        continue;
                    /* no match */
                }
                else if(colname.EscapedPattern != null)
                {
                    if(StringUtil2.EqualsIgnoreCase(colname.EscapedPattern, prm.GetColumnName()) == false)
                        continue;
                    /* no match */
                }
                RowValues
                    resultRow =
                        new RowValues(colzOdbc.Length);
                resultRow.EnsureSize(colzOdbc.Length);
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.CatalogNameOrdinal,
                    prm.GetCatalogName());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.SchemaNameOrdinal,
                    prm.GetSchemaName());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.FunctionNameOrdinal,
                    prm.GetProcedureName());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.ColumnNameOrdinal,
                    prm.GetColumnName());
                // The parameter's column type passes through NormalizeKind before output; the
                // procedure rowset writes the raw value to its Direction column.
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.ColumnTypeOrdinal,
                    "" + NormalizeKind(prm.GetColumnType()));
                // When IsOdbcTypeCode is true, the data type is mapped through MapToSqlType;
                // otherwise the connection's own code is written. Either way the number is stored
                // as text.
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.DataTypeOrdinal,
                    "" + (
                        isOdbcTypeCode ?
                        MapToSqlType(prm.GetDataType()) : prm.GetDataType()));
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.DataTypeNameOrdinal,
                    prm.GetDataTypeName());
                // Numeric fields are turned into text by concatenation with an empty string, so a
                // precision of 10 is stored as the text 10.
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.NumericPrecisionOrdinal,
                    "" + prm.GetPrecision());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.LengthOrdinal,
                    "" + prm.GetLength());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.NumericScaleOrdinal,
                    "" + prm.GetScale());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.IsNullableOrdinal,
                    "" + prm.GetNullable());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.DescriptionOrdinal,
                    prm.GetDescription()
                );
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.OrdinalOrdinal,
                    "" + prm.GetOrdinal());
                resultRow.SetValue(
                    QueryRewriting.FunctionParametersSchema.SpecificNameOrdinal,
                    prm.GetSpecificName());
                // Customized columns are filled from the parameter through its ITextResolver view;
                // the cast throws if the parameter does not implement it.
                base.FillCustomValues(colzUser, resultRow, (ITextResolver)prm);
                RowValues
                    extra =
                        null;
                ResultRow
                    out_row =
                        new RowResult(new ResultSource("", new RowSource(false, columnz, resultRow, extra)), true);
                output.Add(out_row);
            }
            // Rows follow the order returned by GetFunctionColumns, minus the parameters skipped
            // by the column filter.
            return output;
        }
    }
}
