/*
 * Serves the sys_functionparameters table, with one row per parameter that connection.c returns
 * for the catalog, schema and function named in the restrictions. InitializeColumns lays out 14
 * fixed columns at the static indexes. ReadRows fetches the parameters and drops those whose name
 * fails the ColumnName filter. It then writes the fixed cells and lets FillValues write the cells
 * for the reference columns read from the handle. A failed fetch is either rethrown or ends in an
 * empty list, as HandleException decides.
 */
using System;

namespace Compression
{
    internal sealed class FunctionParametersSchema : SchemaTableBase
    {
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int FunctionNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int ColumnTypeIndex = 4;
        public static readonly int DataTypeIndex = 5;
        public static readonly int DataTypeNameIndex = 6;
        public static readonly int NumericPrecisionIndex = 7;
        public static readonly int LengthIndex = 8;
        public static readonly int NumericScaleIndex = 9;
        public static readonly int IsNullableIndex = 10;
        public static readonly int DescriptionIndex = 11;
        public static readonly int OrdinalIndex = 12;
        public static readonly int SpecificNameIndex = 13;

        public FunctionParametersSchema() : base("sys_functionparameters")
        {
        }

        public override void InitializeColumns()
        {
            this.Columns = new ColumnInfo[14];
            this.Columns[CatalogNameIndex] = this.CreateVarcharColumn(CatalogNameIndex, "CatalogName", 255);
            this.Columns[SchemaNameIndex] = this.CreateVarcharColumn(SchemaNameIndex, "SchemaName", 255);
            this.Columns[FunctionNameIndex] = this.CreateVarcharColumn(FunctionNameIndex, "FunctionName", 512);
            this.Columns[ColumnNameIndex] = this.CreateVarcharColumn(ColumnNameIndex, "ColumnName", 512);
            this.Columns[ColumnTypeIndex] = this.CreateIntegerColumn(ColumnTypeIndex, "ColumnType");
            this.Columns[DataTypeIndex] = this.CreateIntegerColumn(DataTypeIndex, "DataType");
            this.Columns[DataTypeNameIndex] = this.CreateVarcharColumn(DataTypeNameIndex, "DataTypeName", 32);
            this.Columns[NumericPrecisionIndex] = this.CreateIntegerColumn(NumericPrecisionIndex, "NumericPrecision");
            this.Columns[LengthIndex] = this.CreateIntegerColumn(LengthIndex, "Length");
            this.Columns[NumericScaleIndex] = this.CreateIntegerColumn(NumericScaleIndex, "NumericScale");
            this.Columns[IsNullableIndex] = CreateFlagColumn(IsNullableIndex, "IsNullable");
            this.Columns[DescriptionIndex] = this.CreateVarcharColumn(DescriptionIndex, "Description", 512);
            this.Columns[OrdinalIndex] = this.CreateIntegerColumn(OrdinalIndex, "Ordinal");
            this.Columns[SpecificNameIndex] = this.CreateVarcharColumn(SpecificNameIndex, "SpecificName", 255);
            base.InitializeColumns();
        }

        /// <summary>
        /// Returns the same ColumnKind as ProcedureParametersSchema.
        /// </summary>
        protected internal override ColumnKind? GetTableId()
        {
            return ColumnKind.Parameters;
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).Rd();
            // Catalog, schema and function are resolved as exact names and passed unchanged to
            // connection.c. Only ColumnName is resolved as a filter, and it is applied locally to
            // each row.
            string catalog = ResolveExactName(restrictions, "CatalogName", context);
            string schema = ResolveExactName(restrictions, "SchemaName", context);
            string function = ResolveExactName(restrictions, "FunctionName", context);
            SchemaTableBase.NameFilter columnFilter = this.ResolveNameFilter(restrictions, "ColumnName", context);
            bool odbcTypeCodes = StringUtil.HL(ResolveExactName(restrictions, "IsOdbcTypeCode", context), false);
            FunctionOptions options = new FunctionOptions();
            // These three flags are fixed values and are not driven by any restriction.
            options.W = true;
            options.t = false;
            options.m = true;
            ParameterInfo[] parameters = null;
            try
            {
                parameters = connection.c(catalog, schema, function, options);
            }
            catch (Exception ex)
            {
                // When HandleException returns true, throw; rethrows the original exception with
                // its stack trace. Otherwise the exception is dropped, parameters stays null and
                // an empty list is returned.
                if (this.HandleException(handle, ex))
                    throw;
            }
            if (parameters == null)
            {
                RowList<BatchResponse> empty = new RowList<BatchResponse>();
                return empty;
            }
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            // References are read only after a non-null fetch. The same array goes to
            // AppendReferenceColumns and to FillValues for every row, which keeps the extra cells
            // in step with the extra columns.
            ColumnSpec[] references = ReadReferences(handle);
            ColumnInfo[] columns = AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < parameters.Length; index++)
            {
                ParameterInfo parameter = parameters[index];
                BatchPartList values = new BatchPartList(columns.Length);
                values.i(columns.Length);
                // Escaped takes precedence, and Pattern is only consulted when Escaped is null.
                // When both are null, every parameter passes. The test uses l(), the same value
                // written to ColumnName.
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
                values.v(FunctionNameIndex, parameter.v());
                values.v(ColumnNameIndex, parameter.l());
                // ColumnType goes through MapTableKind, whereas the procedure schema writes its
                // raw B() as Direction.
                values.v(ColumnTypeIndex, "" + this.MapTableKind(parameter.B()));
                // When IsOdbcTypeCode passes HL, the cell holds MapSqlType(r()); otherwise it
                // holds r() itself. Either way, "" + turns the value into the string stored in the
                // row.
                values.v(DataTypeIndex, "" + (odbcTypeCodes ? MapSqlType(parameter.r()) : parameter.r()));
                values.v(DataTypeNameIndex, parameter.tW());
                values.v(NumericPrecisionIndex, "" + parameter.k());
                values.v(LengthIndex, "" + parameter.c());
                values.v(NumericScaleIndex, "" + parameter.Q());
                values.v(IsNullableIndex, "" + parameter.i());
                values.v(DescriptionIndex, parameter.tt());
                values.v(OrdinalIndex, "" + parameter.m());
                values.v(SpecificNameIndex, parameter.P());
                // This runs after the fixed cells are set. The cast throws InvalidCastException at
                // runtime if the parameter is not a ColumnInfoSource.
                FillValues(references, values, (ColumnInfoSource)parameter);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }
    }
}
