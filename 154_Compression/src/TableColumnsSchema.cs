/*
 * Serves the table columns table. ReadRows gathers catalog, schema and table restrictions, as
 * single exact names or as lists of values depending on UriFormatter.UsesExactNames. It then
 * queries the driver connection once per combination from CombineRestrictions and collects every
 * result in one ColumnFilter. Each collected column is filtered by the pseudo-column and key
 * restrictions and turned into a row whose type, size, ordinal and flag values come from the
 * column and from connection settings. The Col*Index fields fix the twenty-two slots shared by
 * InitializeColumns and ReadRows, and reference columns from the handle are appended after them.
 */
using System;

namespace Compression
{
    internal sealed class TableColumnsSchema : SchemaTableBase
    {
        public TableColumnsSchema() : base("sys_tablecolumns")
        {
        }

        public override void InitializeColumns()
        {
            // Twenty-two slots, matching the Col*Index positions 0 to 21.
            this.Columns = new ColumnInfo[22];
            this.Columns[ColCatalogIndex] = this.CreateVarcharColumn(ColCatalogIndex, "CatalogName", 255);
            this.Columns[ColSchemaIndex] = this.CreateVarcharColumn(ColSchemaIndex, "SchemaName", 255);
            this.Columns[ColTableIndex] = this.CreateVarcharColumn(ColTableIndex, "TableName", 512);
            this.Columns[ColNameIndex] = this.CreateVarcharColumn(ColNameIndex, "ColumnName", 512);
            this.Columns[ColDataTypeIndex] = this.CreateIntegerColumn(ColDataTypeIndex, "DataType");
            this.Columns[ColDataTypeNameIndex] = this.CreateVarcharColumn(ColDataTypeNameIndex, "DataTypeName", 32);
            this.Columns[ColLengthIndex] = this.CreateIntegerColumn(ColLengthIndex, "Length");
            this.Columns[ColDisplaySizeIndex] = this.CreateIntegerColumn(ColDisplaySizeIndex, "DisplaySize");
            this.Columns[ColNumericScaleIndex] = this.CreateIntegerColumn(ColNumericScaleIndex, "NumericScale");
            this.Columns[ColIsNullableIndex] = this.CreateFlagColumn(ColIsNullableIndex, "IsNullable");
            this.Columns[ColDescriptionIndex] = this.CreateVarcharColumn(ColDescriptionIndex, "Description", 1024);
            this.Columns[ColOrdinalIndex] = this.CreateIntegerColumn(ColOrdinalIndex, "Ordinal");
            this.Columns[ColIsAutoIncrementIndex] = this.CreateFlagColumn(ColIsAutoIncrementIndex, "IsAutoIncrement");
            this.Columns[ColIsGeneratedIndex] = this.CreateFlagColumn(ColIsGeneratedIndex, "IsGeneratedColumn");
            this.Columns[ColIsReadOnlyIndex] = this.CreateFlagColumn(ColIsReadOnlyIndex, "IsReadOnly");
            this.Columns[ColIsKeyIndex] = this.CreateFlagColumn(ColIsKeyIndex, "IsKey");
            this.Columns[ColNumericPrecisionIndex] = this.CreateIntegerColumn(ColNumericPrecisionIndex, "NumericPrecision");
            this.Columns[ColIsHiddenIndex] = this.CreateFlagColumn(ColIsHiddenIndex, "IsHidden");
            this.Columns[ColIsArrayIndex] = this.CreateFlagColumn(ColIsArrayIndex, "IsArray");
            this.Columns[ColIsPseudoIndex] = this.CreateBooleanColumn(ColIsPseudoIndex, "IsPseudoColumn", true);
            this.Columns[ColDefaultIndex] = this.CreateVarcharColumn(ColDefaultIndex, "ColumnDefault", 1024);
            this.Columns[ColIsOdbcTypeIndex] = this.CreateBooleanColumn(ColIsOdbcTypeIndex, "IsOdbcTypeCode", true);
            base.InitializeColumns();
        }

        /// <summary>
        /// The columns table reports SystemColumns, unlike the routine tables.
        /// </summary>
        protected internal override ColumnKind? GetTableId()
        {
            return ColumnKind.SystemColumns;
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).GetDriverConnection();
            // When ReportUnknownSizes is on, scale and precision are written even when they are
            // -1.
            bool reportUnknownSizes = connection.GetBooleanProperty(ColumnKind.ReportUnknownSizes, false);
            bool exactNames = UriFormatter.UsesExactNames(connection, "Columns");
            // With exact names each restriction is a one-element array; otherwise it may hold
            // several values, and each value is combined with the others below.
            string[] catalogs = exactNames
                ? new string[] { this.ResolveExactName(restrictions, "CatalogName", context) }
                : this.ResolveRestrictionValues(restrictions, "CatalogName", context);
            string[] schemas = exactNames
                ? new string[] { this.ResolveExactName(restrictions, "SchemaName", context) }
                : this.ResolveRestrictionValues(restrictions, "SchemaName", context);
            string[] tables = exactNames
                ? new string[] { this.ResolveExactName(restrictions, "TableName", context) }
                : this.ResolveRestrictionValues(restrictions, "TableName", context);
            // The column name is always taken as one exact name and passed to every driver query;
            // the three flags below are parsed with a fallback of false.
            string columnName = this.ResolveExactName(restrictions, "ColumnName", context);
            bool pseudoOnly = StringUtil.ParseBoolean(this.ResolveExactName(restrictions, "IsPseudoColumn", context), false);
            bool keysOnly = StringUtil.ParseBoolean(this.ResolveExactName(restrictions, "IsKey", context), false);
            bool odbcTypeCodes = StringUtil.ParseBoolean(this.ResolveExactName(restrictions, "IsOdbcTypeCode", context), false);

            ColumnRequest request = new ColumnRequest();
            request.IncludeDescriptions = true;
            request.Refresh = false;
            request.IncludeExtended = true;
            request.IncludeKeys = true;
            // The API call column is requested only when the ShowAPICallColumn setting is on.
            if (connection.GetBooleanSetting("ShowAPICallColumn", false))
            {
                request.IncludeApiCallColumn = true;
            }
            // NaturalColumnOrdinal, which falls back to true, decides whether ordinals come from
            // the column or are counted per table below.
            bool naturalOrdinal = connection.GetBooleanSetting("NaturalColumnOrdinal", true);

            ColumnFilter found = new ColumnFilter();
            // Each combination is one catalog, schema and table triple. When HandleException
            // returns false a failed query for one triple is swallowed and the remaining triples
            // are still queried.
            RowList<string[]> combinations = this.CombineRestrictions(catalogs, schemas, tables);
            for (int index = 0; index < combinations.Size(); index++)
            {
                string[] combination = combinations.Get(index);
                try
                {
                    found.AddRange(connection.GetColumns(combination[0], combination[1], combination[2], columnName, request));
                }
                catch (Exception ex)
                {
                    if (this.HandleException(handle, ex))
                    {
                        throw;
                    }
                }
            }

            // An empty collection returns an empty list before the reference columns or the column
            // index are built.
            if (found.Count() == 0)
            {
                return new RowList<BatchResponse>();
            }

            ColumnFilterSet pseudoColumns = connection.GetPseudoColumnFilter();
            LookupTable<string, int> ordinals = null;
            if (!naturalOrdinal)
            {
                ordinals = new LookupTable<string, int>();
            }
            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            ColumnInfoSet typeInfo = connection.GetColumnInfoSet();
            for (int index = 0; index < found.Count(); index++)
            {
                ColumnInfo column = found.GetAt(index);
                string tableName = column.GetTableName();
                string name = column.GetColumnName();
                bool isPseudo = StringUtil.ParseBoolean(column.GetAttribute("IsPseudoColumn"), false);
                // With IsPseudoColumn requested, only pseudo columns pass. Otherwise a pseudo
                // column is kept only when the connection's pseudo column filter lists its table
                // and name, and ordinary columns always pass.
                if (pseudoOnly)
                {
                    if (!isPseudo)
                    {
                        continue;
                    }
                }
                else if (isPseudo && !pseudoColumns.Contains(tableName, name))
                {
                    continue;
                }

                // A column counts as a key when it is flagged as one or has a non-empty key name;
                // this wider test drives the keys-only filter and the display size, while the
                // IsKey slot below reports only IsKey().
                bool isKey = column.IsKey() || !StringUtil.IsNullOrEmpty(column.GetKeyName());
                if (keysOnly && !isKey)
                {
                    continue;
                }

                int dataType = column.GetDataType();
                string typeName = TypeNameResolver.GetTypeName(column, connection.GetTypeOptions());
                int length = column.GetLength();
                int scale = column.GetScale();
                bool isArray = StringUtil.ParseBoolean(column.GetAttribute("IsArray"), false);
                string defaultValue = column.GetAttribute("DefaultValue");
                BatchPartList values = new BatchPartList(columns.Length);
                values.SetCount(columns.Length);
                values.SetValue(ColCatalogIndex, column.GetCatalog());
                values.SetValue(ColSchemaIndex, column.GetSchema());
                values.SetValue(ColTableIndex, tableName);
                values.SetValue(ColNameIndex, name);
                // The DataType slot holds the MapSqlType code only when IsOdbcTypeCode is true;
                // otherwise it holds the column's own type.
                values.SetValue(ColDataTypeIndex, ToText(odbcTypeCodes ? this.MapSqlType(dataType) : dataType));
                values.SetValue(ColDataTypeNameIndex, typeName);
                // A negative length leaves both Length and DisplaySize unset; otherwise display
                // size is computed from the type, the length and the wider key test.
                if (length > -1)
                {
                    values.SetValue(ColLengthIndex, ToText(length));
                    values.SetValue(ColDisplaySizeIndex, ToText(typeInfo.GetDisplaySize(dataType, length, isKey)));
                }
                if (scale > -1 || reportUnknownSizes)
                {
                    values.SetValue(ColNumericScaleIndex, ToText(scale));
                }
                values.SetValue(ColIsNullableIndex, column.IsNullable() ? "true" : "false");
                values.SetValue(ColDescriptionIndex, column.GetDescription());

                int ordinal = 0;
                // With natural ordinals off, columns are counted per table in the order found,
                // starting at 0. Example: three columns of one table get 0, 1 and 2, while a
                // column from a second table starts again at 0. Tables are told apart by the key
                // built from catalog, schema and table name, so their columns need not be
                // adjacent.
                if (naturalOrdinal)
                {
                    ordinal = column.GetOrdinal();
                }
                else
                {
                    string tableKey = ColumnKeyBuilder.Build(column.GetCatalog(), column.GetSchema(), column.GetTableName());
                    if (ordinals.ContainsKey(tableKey))
                    {
                        ordinal = ordinals.Get(tableKey) + 1;
                    }
                    else
                    {
                        ordinal = 0;
                    }
                    ordinals.Set(tableKey, ordinal);
                }
                values.SetValue(ColOrdinalIndex, ToText(ordinal));
                values.SetValue(ColIsAutoIncrementIndex, column.IsAutoIncrement() ? "true" : "false");
                values.SetValue(ColIsGeneratedIndex, column.IsGenerated() ? "true" : "false");
                values.SetValue(ColIsReadOnlyIndex, column.IsReadOnly() ? "true" : "false");
                values.SetValue(ColIsKeyIndex, column.IsKey() ? "true" : "false");
                // Precision follows the same rule as scale: written when not negative or when
                // unknown sizes are reported.
                if (column.GetPrecision() > -1 || reportUnknownSizes)
                {
                    values.SetValue(ColNumericPrecisionIndex, ToText(column.GetPrecision()));
                }
                values.SetValue(ColIsHiddenIndex, column.IsHidden() ? "true" : "false");
                values.SetValue(ColIsArrayIndex, isArray ? "true" : "false");
                values.SetValue(ColIsPseudoIndex, isPseudo ? "true" : "false");
                // A missing default leaves the ColumnDefault slot unset instead of writing null.
                if (defaultValue != null)
                {
                    values.SetValue(ColDefaultIndex, defaultValue);
                }
                this.FillValues(references, values, column);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Formats an int as text for a row slot.
        /// </summary>
        private static string ToText(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and ReadRows; each must stay below
        /// the twenty-two-slot array size.
        /// </summary>
        public static readonly int ColCatalogIndex = 0;
        public static readonly int ColSchemaIndex = 1;
        public static readonly int ColTableIndex = 2;
        public static readonly int ColNameIndex = 3;
        public static readonly int ColDataTypeIndex = 4;
        public static readonly int ColDataTypeNameIndex = 5;
        public static readonly int ColLengthIndex = 6;
        public static readonly int ColDisplaySizeIndex = 7;
        public static readonly int ColNumericScaleIndex = 8;
        public static readonly int ColIsNullableIndex = 9;
        public static readonly int ColDescriptionIndex = 10;
        public static readonly int ColOrdinalIndex = 11;
        public static readonly int ColIsAutoIncrementIndex = 12;
        public static readonly int ColIsGeneratedIndex = 13;
        public static readonly int ColIsReadOnlyIndex = 14;
        public static readonly int ColIsKeyIndex = 15;
        public static readonly int ColNumericPrecisionIndex = 16;
        public static readonly int ColIsHiddenIndex = 17;
        public static readonly int ColIsArrayIndex = 18;
        public static readonly int ColIsPseudoIndex = 19;
        public static readonly int ColDefaultIndex = 20;
        public static readonly int ColIsOdbcTypeIndex = 21;
    }
}
