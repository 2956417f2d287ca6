/*
 * Serves the sys_procedureparameters table, with one row per parameter that connection.r returns
 * for a procedure. These can be merged with the parameters connection.c returns for a function of
 * the same name. Restrictions control the ColumnName filter, ODBC type-code mapping, whether
 * result columns are requested and whether functions are merged in. Each row combines accessor
 * values, string attributes read through WY and written as "true" or "false", and reference cells
 * filled by FillValues. Fetch failures are rethrown or swallowed as HandleException decides, and a
 * swallowed failure empties only the part it affected.
 */
using System;

namespace Compression
{
    internal sealed class ProcedureParametersSchema : SchemaTableBase
    {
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
        public static readonly int ValuesIndex = 15;
        public static readonly int SupportsStreamsIndex = 16;
        public static readonly int IsPathIndex = 17;
        public static readonly int DefaultIndex = 18;
        public static readonly int IsOdbcTypeCodeIndex = 19;
        public static readonly int IncludeResultColumnsIndex = 20;
        public static readonly int SpecificNameIndex = 21;
        public static readonly int IsEvdeFenProvidedIndex = 22;
        public static readonly int IncludeFunctionsIndex = 23;

        public ProcedureParametersSchema() : base("sys_procedureparameters")
        {
        }

        public override void InitializeColumns()
        {
            // The 24 slots cover indexes 0 through 23. The three CreateBooleanColumn columns share
            // their names with restrictions that ReadRows reads, and ReadRows writes no cell for
            // them.
            this.Columns = new ColumnInfo[24];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemaNameIndex] = this.CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            this.Columns[ProcedureNameIndex] = this.CreateVarcharColumn(ProcedureNameIndex, "ProcedureName", 512);
            this.Columns[ColumnNameIndex] = this.CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
            this.Columns[DirectionIndex] = this.CreateIntegerColumn(DirectionIndex, "Direction");
            this.Columns[DataTypeIndex] = this.CreateIntegerColumn(DataTypeIndex, "DataType");
            this.Columns[DataTypeNameIndex] = this.CreateVarcharColumn(DataTypeNameIndex, "DataTypeName", 32);
            this.Columns[NumericPrecisionIndex] = this.CreateIntegerColumn(NumericPrecisionIndex, "NumericPrecision");
            this.Columns[LengthIndex] = this.CreateIntegerColumn(LengthIndex, "Length");
            this.Columns[NumericScaleIndex] = this.CreateIntegerColumn(NumericScaleIndex, "NumericScale");
            this.Columns[IsNullableIndex] = CreateFlagColumn(IsNullableIndex, "IsNullable");
            this.Columns[IsRequiredIndex] = CreateFlagColumn(IsRequiredIndex, "IsRequired");
            this.Columns[IsArrayIndex] = CreateFlagColumn(IsArrayIndex, "IsArray");
            this.Columns[DescriptionIndex] = this.CreateVarcharColumn(DescriptionIndex, "Description", 512);
            this.Columns[OrdinalIndex] = this.CreateIntegerColumn(OrdinalIndex, "Ordinal");
            this.Columns[ValuesIndex] = this.CreateVarcharColumn(ValuesIndex, "Values", 2000);
            this.Columns[SupportsStreamsIndex] = CreateFlagColumn(SupportsStreamsIndex, "SupportsStreams");
            this.Columns[IsPathIndex] = CreateFlagColumn(IsPathIndex, "IsPath");
            this.Columns[DefaultIndex] = this.CreateVarcharColumn(DefaultIndex, "Default", 2000);
            this.Columns[IsOdbcTypeCodeIndex] = CreateBooleanColumn(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            this.Columns[IncludeResultColumnsIndex] = CreateBooleanColumn(IncludeResultColumnsIndex, "IncludeResultColumns", true);
            this.Columns[SpecificNameIndex] = this.CreateVarcharColumn(SpecificNameIndex, "SpecificName", 255);
            this.Columns[IsEvdeFenProvidedIndex] = CreateFlagColumn(IsEvdeFenProvidedIndex, "IsEvdeFenProvided");
            this.Columns[IncludeFunctionsIndex] = CreateBooleanColumn(IncludeFunctionsIndex, "IncludeFunctions", true);
            base.InitializeColumns();
        }

        /// <summary>
        /// Returns the same ColumnKind as FunctionParametersSchema.
        /// </summary>
        protected internal override ColumnKind? GetTableId()
        {
            return ColumnKind.Parameters;
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            string catalog = ResolveExactName(restrictions, "CatalogName", context);
            string schema = ResolveExactName(restrictions, "SchemaName", context);
            string procedure = ResolveExactName(restrictions, "ProcedureName", context);
            SchemaTableBase.NameFilter columnFilter = this.ResolveNameFilter(restrictions, "ColumnName", context);
            bool odbcTypeCodes = StringUtil.HL(ResolveExactName(restrictions, "IsOdbcTypeCode", context), false);
            // The connection setting MapResultColumnsAsOutParameters is passed as HL's second
            // argument for IncludeResultColumns. Together with that restriction, it decides
            // whether result columns are requested.
            bool mapResultColumns = connection.VO("MapResultColumnsAsOutParameters", false);
            bool includeResultColumns = StringUtil.HL(ResolveExactName(restrictions, "IncludeResultColumns", context), mapResultColumns);
            bool includeFunctions = StringUtil.HL(ResolveExactName(restrictions, "IncludeFunctions", context), false);
            ProcedureOptions procedureOptions = new ProcedureOptions();
            procedureOptions.W = true;
            procedureOptions.t = false;
            // m starts false and is switched on only when includeResultColumns is true. The other
            // four flags are fixed.
            procedureOptions.m = false;
            procedureOptions.J = true;
            procedureOptions.n = true;
            if (includeResultColumns)
                procedureOptions.m = true;
            ParameterInfo[] parameters = null;
            try
            {
                parameters = connection.r(catalog, schema, procedure, procedureOptions);
            }
            catch (Exception ex)
            {
                // A swallowed failure leaves parameters null. With IncludeFunctions on, the
                // function lookup below can still supply rows.
                if (this.HandleException(handle, ex))
                    throw;
            }
            // The function lookup runs only when the IncludeFunctions restriction passes HL with
            // false as the second argument.
            if (includeFunctions)
            {
                FunctionOptions functionOptions = new FunctionOptions();
                functionOptions.W = true;
                functionOptions.t = false;
                functionOptions.m = true;
                ParameterInfo[] functionParameters = null;
                try
                {
                    // The procedure name is reused as the function name, so both lookups use the
                    // same catalog, schema and name.
                    functionParameters = connection.c(catalog, schema, procedure, functionOptions);
                }
                catch (Exception ex)
                {
                    if (this.HandleException(handle, ex))
                        throw;
                }
                ParameterCollector collector = new ParameterCollector();
                // Only non-null, non-empty arrays reach the collector, and procedure parameters
                // are added before function parameters.
                if (parameters != null && parameters.Length > 0)
                    collector.i(parameters);
                if (functionParameters != null && functionParameters.Length > 0)
                    collector.i(functionParameters);
                // parameters is replaced only when h() is false; otherwise it keeps the procedure
                // result, which may be null. The collector gets ParameterCollector.d through we
                // and then e(), in that order, before c() supplies the new array.
                if (!collector.h())
                {
                    collector.we(ParameterCollector.d);
                    collector.e();
                    parameters = collector.c();
                }
            }
            // parameters is null here when the procedure fetch failed or returned null and the
            // function branch did not replace it.
            if (parameters == null)
            {
                RowList<BatchResponse> empty = new RowList<BatchResponse>();
                return empty;
            }
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnSpec[] references = ReadReferences(handle);
            ColumnInfo[] columns = AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < parameters.Length; index++)
            {
                ParameterInfo parameter = parameters[index];
                BatchPartList values = new BatchPartList(columns.Length);
                values.i(columns.Length);
                // This uses the same precedence as the function schema: Escaped first, then
                // Pattern, and no filtering when both are null. The test is on l(), the parameter
                // name.
                if (columnFilter.Escaped != null)
                {
                    if (!StringUtil.kV(columnFilter.Escaped, parameter.l()))
                        continue;
                }
                else if (columnFilter.Pattern != null)
                {
                    if (!StringUtil.HV(columnFilter.Pattern, parameter.l()))
                        continue;
                }
                values.v(CatalogNameIndex, parameter.G());
                values.v(SchemaNameIndex, parameter.h());
                values.v(ProcedureNameIndex, parameter.v());
                values.v(ColumnNameIndex, parameter.l());
                // Direction is the raw B() value and does not go through MapTableKind as in the
                // function schema.
                values.v(DirectionIndex, "" + parameter.B());
                // With IsOdbcTypeCode true the cell holds MapSqlType(r()); otherwise it holds r().
                values.v(DataTypeIndex, "" + (odbcTypeCodes ? MapSqlType(parameter.r()) : parameter.r()));
                values.v(DataTypeNameIndex, parameter.tW());
                values.v(NumericPrecisionIndex, "" + parameter.k());
                values.v(LengthIndex, "" + parameter.c());
                values.v(NumericScaleIndex, "" + parameter.Q());
                values.v(IsNullableIndex, "" + parameter.i());
                values.v(IsRequiredIndex, "" + parameter.z());
                // Attribute flags read through WY are always written as lowercase "true" or
                // "false", never as the raw attribute string.
                bool isArray = StringUtil.HL(parameter.WY("IsArray"), false);
                values.v(IsArrayIndex, isArray ? "true" : "false");
                values.v(DescriptionIndex, parameter.tt());
                values.v(OrdinalIndex, "" + parameter.m());
                // Values and Default are copied from WY without conversion, so they may be null.
                values.v(ValuesIndex, parameter.WY("values"));
                // Either stream attribute is enough. For example, StreamInput failing HL while
                // StreamOutput passes gives SupportsStreams "true".
                bool supportsStreams = StringUtil.HL(parameter.WY("StreamInput"), false) || StringUtil.HL(parameter.WY("StreamOutput"), false);
                values.v(SupportsStreamsIndex, supportsStreams ? "true" : "false");
                bool isPath = StringUtil.HL(parameter.WY("IsPath"), false);
                values.v(IsPathIndex, isPath ? "true" : "false");
                values.v(DefaultIndex, parameter.WY("default"));
                // For example, a parameter whose P() is null gets v(), the value written as
                // ProcedureName, as its SpecificName. The function schema writes P() with no such
                // fallback.
                string specificName = parameter.P();
                if (specificName == null)
                    specificName = parameter.v();
                values.v(SpecificNameIndex, specificName);
                bool isProvided = StringUtil.HL(parameter.WY("IsEvdeFenProvided"), false);
                values.v(IsEvdeFenProvidedIndex, isProvided ? "true" : "false");
                // This runs after the fixed cells. The cast throws InvalidCastException at runtime
                // if the parameter is not a ColumnInfoSource.
                FillValues(references, values, (ColumnInfoSource)parameter);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }
    }
}
