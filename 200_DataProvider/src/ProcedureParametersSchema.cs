/*
 * Builds sys_procedureparameters rows that describe stored procedure parameters for the catalog,
 * schema and procedure restrictions. CreateRows reads the procedure parameters. When the
 * IncludeFunctions restriction asks for it, CreateRows also reads function parameters under the
 * same name and merges both lists through a ParameterCollection. The ColumnName restriction then
 * filters each parameter, and each one that passes fills a row by the column constants, followed
 * by reference columns from FillRowValues. Three columns, IsOdbcTypeCode, IncludeResultColumns and
 * IncludeFunctions, are only read as restrictions and never receive a cell value.
 */
using System;
using System.Data;

namespace DataProvider
{
    /// <summary>sys_procedureparameters</summary>
    /// <remarks>Parameters of the stored procedures.</remarks>
    internal sealed class ProcedureParametersSchema : SystemTableBase
    {
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int ProcedureNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int DirectionColumn = 4;
        public static readonly int DataTypeColumn = 5;
        public static readonly int DataTypeNameColumn = 6;
        public static readonly int NumericPrecisionColumn = 7;
        public static readonly int LengthColumn = 8;
        public static readonly int NumericScaleColumn = 9;
        public static readonly int IsNullableColumn = 10;
        public static readonly int IsRequiredColumn = 11;
        public static readonly int IsArrayColumn = 12;
        public static readonly int DescriptionColumn = 13;
        public static readonly int OrdinalColumn = 14;
        public static readonly int ValuesColumn = 15;
        public static readonly int SupportsStreamsColumn = 16;
        public static readonly int IsPathColumn = 17;
        public static readonly int DefaultColumn = 18;
        public static readonly int IsOdbcTypeCodeColumn = 19;
        public static readonly int IncludeResultColumnsColumn = 20;
        public static readonly int SpecificNameColumn = 21;
        public static readonly int IsEvdeFenProvidedColumn = 22;
        public static readonly int IncludeFunctionsColumn = 23;

        public ProcedureParametersSchema()
        : base("sys_procedureparameters")
        {
        }

        public override void InitializeColumns()
        {
            // Twenty-four slots, one for each constant from 0 to 23.
            Columns = new ConnectionSettings5[24];
            Columns[CatalogNameColumn] = CreateSizedColumn(CatalogNameColumn, "CatalogName", 255);
            Columns[SchemaNameColumn] = CreateSizedColumn(SchemaNameColumn, "SchemaName", 255);
            Columns[ProcedureNameColumn] = CreateSizedColumn(ProcedureNameColumn, "ProcedureName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[DirectionColumn] = CreateDateColumn(DirectionColumn, "Direction");
            Columns[DataTypeColumn] = CreateDateColumn(DataTypeColumn, "DataType");
            Columns[DataTypeNameColumn] = CreateSizedColumn(DataTypeNameColumn, "DataTypeName", 32);
            Columns[NumericPrecisionColumn] = CreateDateColumn(NumericPrecisionColumn, "NumericPrecision");
            Columns[LengthColumn] = CreateDateColumn(LengthColumn, "Length");
            Columns[NumericScaleColumn] = CreateDateColumn(NumericScaleColumn, "NumericScale");
            Columns[IsNullableColumn] = CreatePlainColumn(IsNullableColumn, "IsNullable");
            Columns[IsRequiredColumn] = CreatePlainColumn(IsRequiredColumn, "IsRequired");
            Columns[IsArrayColumn] = CreatePlainColumn(IsArrayColumn, "IsArray");
            Columns[DescriptionColumn] = CreateSizedColumn(DescriptionColumn, "Description", 512);
            Columns[OrdinalColumn] = CreateDateColumn(OrdinalColumn, "Ordinal");
            Columns[ValuesColumn] = CreateSizedColumn(ValuesColumn, "Values", 2000);
            Columns[SupportsStreamsColumn] = CreatePlainColumn(SupportsStreamsColumn, "SupportsStreams");
            Columns[IsPathColumn] = CreatePlainColumn(IsPathColumn, "IsPath");
            Columns[DefaultColumn] = CreateSizedColumn(DefaultColumn, "Default", 2000);
            // These three columns get a second argument of true, and they are the ones CreateRows
            // reads as restriction inputs.
            Columns[IsOdbcTypeCodeColumn] = CreateDecimalColumn(IsOdbcTypeCodeColumn, "IsOdbcTypeCode", true);
            Columns[IncludeResultColumnsColumn] = CreateDecimalColumn(IncludeResultColumnsColumn, "IncludeResultColumns", true);
            Columns[SpecificNameColumn] = CreateSizedColumn(SpecificNameColumn, "SpecificName", 255);
            Columns[IsEvdeFenProvidedColumn] = CreatePlainColumn(IsEvdeFenProvidedColumn, "IsEvdeFenProvided");
            Columns[IncludeFunctionsColumn] = CreateDecimalColumn(IncludeFunctionsColumn, "IncludeFunctions", true);
            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            // Returns a non-null ConnectionOption.None on every call.
            return new ConnectionOption?(ConnectionOption.None);
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList restrictions)
        {
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).QN();
            string catalogName = GetSearchPattern(statement, "CatalogName", restrictions);
            string schemaName = GetSearchPattern(statement, "SchemaName", restrictions);
            string procedureName = GetSearchPattern(statement, "ProcedureName", restrictions);
            SystemTableBase.LookupResult columnFilter = ResolveNamePattern(statement, "ColumnName", restrictions);
            bool isOdbcTypeCode = StringUtil.tX(GetSearchPattern(statement, "IsOdbcTypeCode", restrictions), false);
            // The connection's MapResultColumnsAsOutParameters setting, read with false as its
            // fallback, becomes the fallback for the IncludeResultColumns restriction. Example:
            // with no restriction and the setting true, includeResultColumns is true.
            bool hasCrossApplyFunctions = connection.GetBoolValue("MapResultColumnsAsOutParameters", false);
            bool includeResultColumns = StringUtil.tX(GetSearchPattern(statement, "IncludeResultColumns", restrictions), hasCrossApplyFunctions);
            bool includeMetadata = StringUtil.tX(GetSearchPattern(statement, "IncludeFunctions", restrictions), false);
            ProcedureOptions procedureOptions = new ProcedureOptions();
            procedureOptions.t = true;
            procedureOptions.r = false;
            procedureOptions.w = false;
            procedureOptions.y = true;
            procedureOptions.C = true;
            // Flag w starts false and is turned on only when result columns are requested, either
            // by the restriction or by that connection setting.
            if (includeResultColumns)
                procedureOptions.w = true;

            // Procedures
            ColumnInfo2[] parameters = null;
            try
            {
                parameters = connection.GetProcedureParameters(catalogName, schemaName, procedureName, procedureOptions);
            }
            catch (Exception ex)
            {
                // The rule matches the function read below: rethrow when HandleMetadataException
                // returns true, otherwise keep the null result.
                if (HandleMetadataException(builder, ex)) throw;
            }

            // Function parameters are read using the procedure-name restriction as the function
            // name.
            if (includeMetadata)
            {
                FunctionOptions functionOptions = new FunctionOptions();
                functionOptions.t = true;
                functionOptions.r = false;
                functionOptions.w = true;

                ColumnInfo2[] functionParameters = null;
                try
                {
                    functionParameters = connection.ReadFunctionParameters(catalogName, schemaName, procedureName, functionOptions);
                }
                catch (Exception ex) 
                {
                    // A failure here leaves functionParameters null, while any procedure
                    // parameters already read are kept.
                    if (HandleMetadataException(builder, ex)) throw;
                }

                var collection = new ParameterCollection();
                // Null or empty arrays are not added, so either source on its own can supply the
                // merged list.
                if (parameters != null && parameters.Length > 0)
                    collection.T(parameters);
                if (functionParameters != null && functionParameters.Length > 0)
                    collection.T(functionParameters);
                // When collection.B() returns true, the merge result is dropped and parameters
                // keeps the procedure-only array, which may be null. Otherwise SetDirection and A
                // run before ToArray replaces it.
                if (!collection.B())
                {
                    collection.SetDirection(ParameterCollection.InputDirection);
                    collection.A();
                    parameters = collection.ToArray();
                }
            }

            // A null here covers both a failed procedure read and a kept null result, and either
            // case gives an empty list.
            if (parameters == null)
                return new RecordList2<AttributeCollection2>();

            RecordList2<AttributeCollection2> list = new RecordList2<AttributeCollection2>();
            // References are loaded before merging, so the column map and the row width include
            // them.
            var references = LoadReferences(builder);
            var columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < parameters.Length; i++)
            {
                ColumnInfo2 param = parameters[i];
                TypeMappingList row = new TypeMappingList(columns.Length);
                // The row is created before the ColumnName filter, so rows for skipped parameters
                // are thrown away. Direction is written from GetLength as plain text, without the
                // MapRestrictionIndex mapping that sys_functionparameters applies to the same
                // getter.
                row.j(columns.Length);

                // Filter on ColumnName
                if (columnFilter.Pattern != null)
                {
                    // Pattern takes precedence over Escaped, and with neither set no parameter is
                    // filtered out. The value tested is the same one written to ColumnName.
                    if (!StringUtil.rw(columnFilter.Pattern, param.GetDataTypeName()))
                        continue;
                }
                else if (columnFilter.Escaped != null)
                {
                    if (!StringUtil.tA(columnFilter.Escaped, param.GetDataTypeName()))
                        continue;
                }

                // CatalogName
                row.C(CatalogNameColumn, param.GetTableName());
                // SchemaName
                row.C(SchemaNameColumn, param.GetSchemaName());
                // ProcedureName
                row.C(ProcedureNameColumn, param.GetCatalogName());
                // ColumnName
                row.C(ColumnNameColumn, param.GetDataTypeName());
                // Direction
                row.C(DirectionColumn, param.GetLength().ToString());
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
                // IsRequired
                row.C(IsRequiredColumn, "" + param.IsReadOnly());
                // IsArray
                bool isArray = StringUtil.tX(param.ResolveName("IsArray"), false);
                // Attributes read through ResolveName are written as lowercase "true" or "false",
                // while IsNullable and IsRequired above come from "" + bool and read "True" or
                // "False".
                row.C(IsArrayColumn, isArray ? "true" : "false");
                // Description
                row.C(DescriptionColumn, param.GetComment());
                // Ordinal
                row.C(OrdinalColumn, "" + param.GetOrdinal());
                // Values
                row.C(ValuesColumn, param.ResolveName("values"));
                // SupportsStreams
                bool supportsStreams = (StringUtil.tX(param.ResolveName("StreamInput"), false) || StringUtil.tX(param.ResolveName("StreamOutput"), false));
                // Either StreamInput or StreamOutput is enough to report stream support, so
                // "false" is written only when both fail the test.
                row.C(SupportsStreamsColumn, supportsStreams ? "true" : "false");
                // IsPath
                bool isPath = StringUtil.tX(param.ResolveName("IsPath"), false);
                // IsPath uses the same lowercase text form.
                row.C(IsPathColumn, isPath ? "true" : "false");
                // Default
                row.C(DefaultColumn, param.ResolveName("default"));
                // SpecificName
                string specificName = param.GetColumnName();
                // When there is no specific name, the procedure name from GetCatalogName fills
                // SpecificName; this is the same value as the ProcedureName cell.
                if (specificName == null)
                    specificName = param.GetCatalogName();
                row.C(SpecificNameColumn, specificName);
                // IsEvdeFenProvided
                bool isEvdefenProvided = StringUtil.tX(param.ResolveName("IsEvdeFenProvided"), false);
                // IsEvdeFenProvided is read from the attribute of the same name and written in
                // lowercase like the other attribute flags.
                row.C(IsEvdeFenProvidedColumn, isEvdefenProvided ? "true" : "false");

                // Reference cells come after the own columns and use the same parameter.
                FillRowValues(references, row, param);
                AttributeCollection2 desRow = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, row, (TypeMappingList)null)), true);
                list.Add(desRow);

            }

            // Rows keep the order of the final parameters array; for merged lists, that is the
            // order ToArray produces.
            return list;
        }
    }
}
