/*
 * Builds sys_tablecolumns rows that describe table columns. ReadRows reads the catalog, schema and
 * table filters from the query, as lists or as single values when the connection uses single-value
 * filtering for "Columns". CombineFilters expands them into every combination, and the columns
 * fetched for each one are gathered into one collection. Columns are then dropped by the
 * pseudo-column and key filters, and each one that remains is mapped to the 22 fixed cells plus
 * any extra columns, one row each. DefineColumns must have filled the columns array first, since
 * ReadRows builds the header from it.
 */
using System;

namespace Archiving
{
    internal sealed class ColumnsRowset : SchemaRowsetBase
    {
        public ColumnsRowset() : base("sys_tablecolumns")
        {
        }
        /// <summary>
        /// These indexes are where ReadRows writes each cell; they match the positions filled in
        /// DefineColumns, and extra columns follow index 21.
        /// </summary>
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int DataTypeColumn = 4;
        public static readonly int DataTypeNameColumn = 5;
        public static readonly int LengthColumn = 6;
        public static readonly int DisplaySizeColumn = 7;
        public static readonly int NumericScaleColumn = 8;
        public static readonly int IsNullableColumn = 9;
        public static readonly int DescriptionColumn = 10;
        public static readonly int OrdinalColumn = 11;
        public static readonly int IsAutoIncrementColumn = 12;
        public static readonly int IsGeneratedFlagColumn = 13;
        public static readonly int IsReadOnlyColumn = 14;
        public static readonly int IsKeyColumn = 15;
        public static readonly int NumericPrecisionColumn = 16;
        public static readonly int IsHiddenColumn = 17;
        public static readonly int IsArrayColumn = 18;
        public static readonly int IsPseudoFlagColumn = 19;
        public static readonly int ColumnDefaultColumn = 20;
        public static readonly int IsOdbcTypeCodeColumn = 21;

        public override void DefineColumns()
        {
            // The length 22 must stay in step with the index constants above, because rows are
            // sized from this array plus the extras and written by those indexes.
            columns = new ColumnDefinition[22];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "TableName", 512);
            columns[3] = this.DefineStringColumn(3, "ColumnName", 512);
            columns[4] = DefineIntColumn(4, "DataType");
            columns[5] = this.DefineStringColumn(5, "DataTypeName", 32);
            columns[6] = DefineIntColumn(6, "Length");
            columns[7] = DefineIntColumn(7, "DisplaySize");
            columns[8] = DefineIntColumn(8, "NumericScale");
            columns[9] = this.DefineBoolColumn(9, "IsNullable");
            columns[10] = this.DefineStringColumn(10, "Description", 1024);
            columns[11] = DefineIntColumn(11, "Ordinal");
            columns[12] = this.DefineBoolColumn(12, "IsAutoIncrement");
            columns[13] = this.DefineBoolColumn(13, "IsGeneratedColumn");
            columns[14] = this.DefineBoolColumn(14, "IsReadOnly");
            columns[15] = this.DefineBoolColumn(15, "IsKey");
            columns[16] = DefineIntColumn(16, "NumericPrecision");
            columns[17] = this.DefineBoolColumn(15, "IsHidden");
            columns[18] = this.DefineBoolColumn(15, "IsArray");
            columns[19] = DefineIntColumn(19, "IsPseudoColumn", true);
            columns[20] = this.DefineStringColumn(20, "ColumnDefault", 1024);
            columns[21] = DefineIntColumn(21, "IsOdbcTypeCode", true);
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            ContextKey? kind = ContextKey.SysTableColumns;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            // When ReportMissingPrecision is on, NumericScale and NumericPrecision are written
            // even when the column reports -1. When it is off, those cells are skipped for -1.
            bool reportAllSizes = connection.GetBoolSettingOr(ContextKey.ReportMissingPrecision, false);
            // In single-value mode each name filter becomes a one-element array, so CombineFilters
            // yields a single combination.
            bool singleValue = ConnectionFactory3.UsesSingleValueFilter(connection, "Columns");
            string[] catalogNames = !singleValue ? this.GetFilterValues(query, "CatalogName", parameters) : new string[] { this.GetFilterValue(query, "CatalogName", parameters) };
            string[] schemaNames = !singleValue ? this.GetFilterValues(query, "SchemaName", parameters) : new string[] { this.GetFilterValue(query, "SchemaName", parameters) };
            string[] tableNames = !singleValue ? this.GetFilterValues(query, "TableName", parameters) : new string[] { this.GetFilterValue(query, "TableName", parameters) };
            // The column name filter stays a single value and is passed unchanged to every
            // GetColumns call instead of being combined.
            string columnName = this.GetFilterValue(query, "ColumnName", parameters);
            // These three request flags use ParseBool's fallback of false, so leaving a filter out
            // turns its behaviour off.
            bool pseudoColumnsOnly = StringUtil.ParseBool(this.GetFilterValue(query, "IsPseudoColumn", parameters), false);
            bool keysOnly = StringUtil.ParseBool(this.GetFilterValue(query, "IsKey", parameters), false);
            bool odbcTypeCodes = StringUtil.ParseBool(this.GetFilterValue(query, "IsOdbcTypeCode", parameters), false);
            var options = new ColumnOptions();
            options.UseCache = true;
            options.ForceRefresh = false;
            options.IncludeExtendedInfo = true;
            options.IncludeHidden = true;
            if (connection.GetBoolSetting("ShowAPICallColumn", false))
            {
                options.ShowApiCallColumn = true;
            }

            // NaturalColumnOrdinal defaults to true. When it is false, ordinals are renumbered per
            // table further down instead of being taken from the column.
            bool naturalOrdinal = connection.GetBoolSetting("NaturalColumnOrdinal", true);
            var columnList = new ColumnCollection();
            ItemList2<string[]> combinations = CombineFilters(catalogNames, schemaNames, tableNames);
            for (int index = 0; index < combinations.GetLength(); index = index + 1)
            {
                string[] combination = combinations.GetItem(index);
                try
                {
                    // A failure for one combination goes to HandleError. If that returns true, the
                    // loop goes on with the next combination, so the columns already gathered are
                    // kept.
                    columnList.AddRange(connection.GetColumns(combination[0], combination[1], combination[2], columnName, options));
                }
                catch (Exception ex)
                {
                    if (!HandleError(context, ex))
                    {
                        throw;
                    }
                }
            }

            // When nothing was gathered, an empty list is returned before the header or the
            // pseudo-column set is built.
            if (columnList.GetCount() == 0)
            {
                var emptyRows = new ItemList2<IConfigSource>();
                return emptyRows;
            }

            ColumnFilter pseudoColumns = connection.GetPseudoColumnSet();
            // Stays null when natural ordinals are used; the only code that reads it is the
            // renumbering branch, which runs only when it was created here.
            KeyedStore<string, int> ordinals = null;
            if (!naturalOrdinal)
            {
                ordinals = new KeyedStore<string, int>();
            }

            var rows = new ItemList2<IConfigSource>();
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            ITypeMapping typeMapping = connection.GetEventSink();
            for (int index = 0; index < columnList.GetCount(); index = index + 1)
            {
                ColumnDefinition column = ((IndexedList<ColumnDefinition>)columnList).GetAt(index);
                string tableName = column.TableName();
                string name = column.AliasName();
                bool isPseudo = StringUtil.ParseBool(column.LookupValue("IsPseudoColumn"), false);
                // With IsPseudoColumn=true, only pseudo columns pass. Otherwise ordinary columns
                // always pass, and a pseudo column passes only if the pseudo-column set includes
                // its table and name.
                if (pseudoColumnsOnly)
                {
                    if (!isPseudo)
                    {
                        continue;
                    }
                }
                else
                {
                    if (isPseudo)
                    {
                        if (!pseudoColumns.IsIncluded(tableName, name))
                        {
                            continue;
                        }
                    }
                }

                // A column counts as a key when IsReadOnly() is true or Remarks() is non-blank.
                // This flag drives both the IsKey filter and the display-size call below.
                bool isKey = column.IsReadOnly() || !StringUtil.IsBlank(column.Remarks());
                if (keysOnly && !isKey)
                {
                    continue;
                }

                int dataType = column.Precision();
                string dataTypeName = PrecisionCalculator.GetTypeName(column, connection.GetRegisteredMapper());
                int length = column.Length();
                int scale = column.Rank();
                bool isArray = StringUtil.ParseBool(column.LookupValue("IsArray"), false);
                string defaultValue = column.LookupValue("DefaultValue");
                var values = new CookieCollection(resultColumns.Length);
                values.Resize(resultColumns.Length);
                values.SetValue(CatalogNameColumn, column.Name());
                values.SetValue(SchemaNameColumn, column.TypeName());
                values.SetValue(TableNameColumn, tableName);
                values.SetValue(ColumnNameColumn, name);
                // With IsOdbcTypeCode=true, the code from Precision() is converted by
                // ToOdbcTypeCode before formatting; otherwise the raw code is written.
                values.SetValue(DataTypeColumn, FormatNumber((odbcTypeCodes ? ToOdbcTypeCode(dataType) : dataType)));
                values.SetValue(DataTypeNameColumn, dataTypeName);
                // A length of -1 leaves both Length and DisplaySize unset. Otherwise the display
                // size comes from the type mapping, given the type code, the length and the key
                // flag.
                if (length > -1)
                {
                    values.SetValue(LengthColumn, FormatNumber(length));
                    values.SetValue(DisplaySizeColumn, FormatNumber(typeMapping.GetDisplaySize(dataType, length, isKey)));
                }

                // For example, a scale of -1 is written as "-1" only when reportAllSizes is on; a
                // scale of 2 is always written.
                if (scale > -1 || reportAllSizes)
                {
                    values.SetValue(NumericScaleColumn, FormatNumber(scale));
                }

                values.SetValue(IsNullableColumn, (column.IsUnique() ? "true" : "false"));
                values.SetValue(DescriptionColumn, column.CollationName());
                int ordinal = 0;
                if (naturalOrdinal)
                {
                    ordinal = column.Ordinal();
                }
                else
                {
                    // The key is built from the same three getters that fill the catalog, schema
                    // and table cells. Numbering therefore restarts at 0 for each table and counts
                    // up in arrival order: three columns of one table get 0, 1 and 2.
                    string key = KeyNameBuilder.Build(column.Name(), column.TypeName(), column.TableName());
                    if (ordinals.ContainsKey(key))
                    {
                        ordinal = ordinals.GetValue(key) + 1;
                    }
                    else
                    {
                        ordinal = 0;
                    }

                    // The latest ordinal is stored back so the next column of the same table gets
                    // one more.
                    ordinals.SetValue(key, ordinal);
                }

                values.SetValue(OrdinalColumn, FormatNumber(ordinal));
                values.SetValue(IsAutoIncrementColumn, (column.IsExpression() ? "true" : "false"));
                values.SetValue(IsGeneratedFlagColumn, (column.IsUnsigned() ? "true" : "false"));
                values.SetValue(IsReadOnlyColumn, (column.IsHidden() ? "true" : "false"));
                values.SetValue(IsKeyColumn, (column.IsReadOnly() ? "true" : "false"));
                // Same rule as the scale: a Digits() value of -1 is written only when
                // reportAllSizes is on.
                if (column.Digits() > -1 || reportAllSizes)
                {
                    values.SetValue(NumericPrecisionColumn, FormatNumber(column.Digits()));
                }

                values.SetValue(IsHiddenColumn, (column.IsKey() ? "true" : "false"));
                values.SetValue(IsArrayColumn, (isArray ? "true" : "false"));
                values.SetValue(IsPseudoFlagColumn, (isPseudo ? "true" : "false"));
                // A null default leaves ColumnDefault unset instead of writing null.
                if (defaultValue != null)
                {
                    values.SetValue(ColumnDefaultColumn, defaultValue);
                }

                // Extra columns are filled last from the same column object, after all 22 fixed
                // cells.
                FillExtraColumns(extraColumns, values, column);
                IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// string.Concat calls the int's ToString, so for example -1 becomes "-1" and 255 becomes
        /// "255".
        /// </summary>
        private static string FormatNumber(int number)
        {
            string text = string.Concat(number);
            return text;
        }
    }
}
