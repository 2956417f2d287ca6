/*
 * Builds sys_functionparameters rows, one for each function parameter the connection reports for
 * the catalog, schema and function restrictions. CreateRows reads the parameters once with fixed
 * FunctionOptions flags, optionally narrows them by the ColumnName restriction, and writes each
 * into a row laid out by the column constants. Reference columns loaded from the builder are
 * merged into the layout and filled by FillRowValues after the class's own cells, so rows can be
 * wider than the 14 own columns. A read failure either propagates or, when HandleMetadataException
 * returns false, ends in an empty result.
 */
using System;
using System.Data;

namespace DataProvider
{
    /// <summary>sys_functionparameters</summary>
    /// <remarks>Parameters of the functions.</remarks>
    internal sealed class FunctionParametersSchema : SystemTableBase
    {
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int FunctionNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int ColumnTypeColumn = 4;
        public static readonly int DataTypeColumn = 5;
        public static readonly int DataTypeNameColumn = 6;
        public static readonly int NumericPrecisionColumn = 7;
        public static readonly int LengthColumn = 8;
        public static readonly int NumericScaleColumn = 9;
        public static readonly int IsNullableColumn = 10;
        public static readonly int DescriptionColumn = 11;
        public static readonly int OrdinalColumn = 12;
        public static readonly int SpecificNameColumn = 13;

        public FunctionParametersSchema()
            : base("sys_functionparameters")
        {
        }

        public override void InitializeColumns()
        {
            // Fourteen slots, one for each constant from 0 to 13.
            Columns = new ConnectionSettings5[14];
            Columns[CatalogNameColumn] = CreateSizedColumn(CatalogNameColumn, "CatalogName", 255);
            Columns[SchemaNameColumn] = CreateSizedColumn(SchemaNameColumn, "SchemaName", 255);
            Columns[FunctionNameColumn] = CreateSizedColumn(FunctionNameColumn, "FunctionName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[ColumnTypeColumn] = CreateDateColumn(ColumnTypeColumn, "ColumnType");
            Columns[DataTypeColumn] = CreateDateColumn(DataTypeColumn, "DataType");
            Columns[DataTypeNameColumn] = CreateSizedColumn(DataTypeNameColumn, "DataTypeName", 32);
            Columns[NumericPrecisionColumn] = CreateDateColumn(NumericPrecisionColumn, "NumericPrecision");
            Columns[LengthColumn] = CreateDateColumn(LengthColumn, "Length");
            Columns[NumericScaleColumn] = CreateDateColumn(NumericScaleColumn, "NumericScale");
            Columns[IsNullableColumn] = CreatePlainColumn(IsNullableColumn, "IsNullable");
            Columns[DescriptionColumn] = CreateSizedColumn(DescriptionColumn, "Description", 512);
            Columns[OrdinalColumn] = CreateDateColumn(OrdinalColumn, "Ordinal");
            Columns[SpecificNameColumn] = CreateSizedColumn(SpecificNameColumn, "SpecificName", 255);
            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            // Returns a non-null value, ConnectionOption.None, on every call.
            return new ConnectionOption?(ConnectionOption.None);
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList restrictions)
        {
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).QN();
            string catalogName = GetSearchPattern(statement, "CatalogName", restrictions);
            string schemaName = GetSearchPattern(statement, "SchemaName", restrictions);
            string functionName = GetSearchPattern(statement, "FunctionName", restrictions);
            // Unlike the other restrictions, ColumnName is resolved into a pattern or an escaped
            // form and applied by this class inside the loop, rather than passed to the
            // connection.
            SystemTableBase.LookupResult columnFilter = ResolveNamePattern(statement, "ColumnName", restrictions);
            // Because the fallback is false, DataType is written raw unless the IsOdbcTypeCode
            // restriction makes StringUtil.tX return true.
            bool isOdbcTypeCode = StringUtil.tX(GetSearchPattern(statement, "IsOdbcTypeCode", restrictions), false);

            // Functions
            FunctionOptions functionOptions = new FunctionOptions();
            functionOptions.t = true;
            functionOptions.r = false;
            functionOptions.w = true;

            ColumnInfo2[] parameters = null;
            try {
                parameters = connection.ReadFunctionParameters(catalogName, schemaName, functionName, functionOptions);
            }
            catch (Exception ex) {
                // When HandleMetadataException returns true, the original exception is rethrown
                // with its stack; otherwise parameters stays null and the method returns an empty
                // list below.
                if (HandleMetadataException(builder, ex)) throw;
            }

            if (parameters == null)
                return new RecordList2<AttributeCollection2>();

            RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();
            // References must be loaded before MergeColumns, so that the column map and the row
            // width include them.
            var references = LoadReferences(builder);
            var columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            // Numeric and boolean getters are joined to "" to become text: an int gives its
            // decimal digits, so 10 becomes "10", and a bool gives "True" or "False".
            for (int i = 0; i < parameters.Length; i++)
            {
                ColumnInfo2 param = parameters[i];
                TypeMappingList row = new TypeMappingList(columns.Length);
                // The row is built before the filter check, so rows for skipped parameters are
                // thrown away unused.
                row.j(columns.Length);

                // Filter on ColumnName
                if (columnFilter.Pattern != null) {
                    // Pattern takes precedence, and Escaped is tested only when there is no
                    // pattern; with neither set, every parameter passes. Both tests use the same
                    // GetDataTypeName value that fills the ColumnName cell.
                    if (!StringUtil.rw(columnFilter.Pattern, param.GetDataTypeName()))
                        continue;
                }
                else if (columnFilter.Escaped != null) {
                    if (!StringUtil.tA(columnFilter.Escaped, param.GetDataTypeName()))
                        continue;
                }

                // CatalogName
                row.C(CatalogNameColumn, param.GetTableName());
                // SchemaName
                row.C(SchemaNameColumn, param.GetSchemaName());
                // FunctionName
                row.C(FunctionNameColumn, param.GetCatalogName());
                // ColumnName
                row.C(ColumnNameColumn, param.GetDataTypeName());
                // ColumnType
                row.C(ColumnTypeColumn, "" + MapRestrictionIndex(param.GetLength()));
                // DataType
                row.C(DataTypeColumn, "" + (isOdbcTypeCode ? MapToSqlType(param.GetPrecision()) : param.GetPrecision()));
                // DataTypeName
                row.C(DataTypeNameColumn, param.GetCollation());
                // NumericPrecision
                row.C(NumericPrecisionColumn, "" + param.GetRadix());
                // Length
                row.C(LengthColumn, "" + param.GetScale());
                // NumericScale
                row.C(NumericScaleColumn, "" + param.GetKind());
                // IsNullable
                row.C(IsNullableColumn, "" + param.IsUnique());
                // Description
                row.C(DescriptionColumn, param.GetComment());
                // Ordinal
                row.C(OrdinalColumn, "" + param.GetOrdinal());
                // SpecificName
                row.C(SpecificNameColumn, param.GetColumnName());

                // Reference cells are filled after the own columns, using the same parameter as
                // their source.
                FillRowValues(references, row, param);
                AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                list.Add(desRow);

            }

            // An empty parameter array still produces an empty, non-null list.
            return list;
        }
    }
}
