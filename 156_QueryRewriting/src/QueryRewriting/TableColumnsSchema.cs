/*
 * Builds the sys_tablecolumns rowset, which describes table columns. Initialize fills twenty-four
 * column definitions at the index-constant slots. BuildRows turns the catalog, schema and table
 * restrictions into value lists and reads columns for every restriction entry CombineRestrictions
 * produces. It filters the gathered columns by the pseudo-column and key restrictions and converts
 * each remaining column into a row with type, size, ordinal, flag and capability values.
 * GetColumns repeats the custom-column steps of BuildRows, including the time-check columns and
 * extra info, so the columns it reports line up with the rows' layout.
 */
using System;
using System.Data.Odbc;
namespace QueryRewriting
{
    internal sealed class TableColumnsSchema : SchemaRowsetBase {
        public TableColumnsSchema() : base("sys_tablecolumns")
        {
        }

        /// <summary>
        /// Builds the collection of SchemaColumns supported by the table columns schema rowset.
        /// </summary>
        public override void Initialize() {
            // Twenty-four slots for the index constants 0 through 23.
            Columns = new ColumnInfo2[24];

            Columns[ColumnCatalogIndex]        = CreateColumn(ColumnCatalogIndex,    "CatalogName", 255);
            Columns[ColumnSchemaIndex]       = CreateColumn(ColumnSchemaIndex,    "SchemaName", 255);
            Columns[ColumnTableNameIndex]  = CreateColumn(ColumnTableNameIndex, "TableName", 512);
            Columns[ColumnNameIndex]       = CreateColumn(ColumnNameIndex, "ColumnName", 512);
            Columns[DataTypeIndex]          = CreateBooleanColumn(DataTypeIndex, "DataType");
            Columns[DataTypeNameIndex]      = CreateColumn(DataTypeNameIndex,  "DataTypeName", 32);
            Columns[LengthIndex]        = CreateBooleanColumn(LengthIndex, "Length");
            Columns[DisplaySizeIndex]     = CreateBooleanColumn(DisplaySizeIndex, "DisplaySize");
            Columns[NumericScaleIndex]   = CreateBooleanColumn(NumericScaleIndex, "NumericScale");
            Columns[IsNullableIndex]    = CreateIntegerColumn(IsNullableIndex, "IsNullable");
            Columns[ColumnDescriptionIndex]   = CreateColumn(ColumnDescriptionIndex,  "Description", 1024);
            Columns[OrdinalIndex]          = CreateBooleanColumn(OrdinalIndex, "Ordinal");
            Columns[IsAutoIncrementIndex]  = CreateIntegerColumn(IsAutoIncrementIndex, "IsAutoIncrement");
            Columns[IsGeneratedColumnIndex]     = CreateIntegerColumn(IsGeneratedColumnIndex, "IsGeneratedColumn");
            Columns[IsReadOnlyIndex]       = CreateIntegerColumn(IsReadOnlyIndex, "IsReadOnly");
            Columns[IsKeyIndex]        = CreateIntegerColumn(IsKeyIndex, "IsKey");
            Columns[NumericPrecisionIndex]  = CreateBooleanColumn(NumericPrecisionIndex, "NumericPrecision");
            Columns[IsHiddenIndex]     = CreateIntegerColumn(IsHiddenIndex, "IsHidden");
            Columns[IsArrayIndex]      = CreateIntegerColumn(IsArrayIndex, "IsArray");
            // IsPseudoColumn and IsOdbcTypeCode are built with the flagged factory, and both are
            // also read as restrictions in BuildRows.
            Columns[IsPseudoColumnIndex]   = CreateFlaggedIntegerColumn(IsPseudoColumnIndex, "IsPseudoColumn", true);
            Columns[ColumnDefaultIndex] = CreateColumn(ColumnDefaultIndex, "ColumnDefault", 1024);
            Columns[IsStandardColumnIndex]  = CreateIntegerColumn(IsStandardColumnIndex, "IsStandardColumn");
            Columns[IsOdbcTypeCodeIndex] = CreateFlaggedIntegerColumn(IsOdbcTypeCodeIndex, "IsOdbcTypeCode", true);
            Columns[ColumnCapabilitiesIndex] = CreateBooleanColumn(ColumnCapabilitiesIndex, "ColumnCapabilities");

            base.Initialize();
        }

        protected internal override OptionKey? GetSchemaId()
        {
            OptionKey? schemaId = OptionKey.Columns;
            return schemaId;
        }

        /// <summary>
        /// Gets the columns of the requested tables.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
        {
            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
            // Both options default to false when the connection does not set them.
            bool supportsArrays = connection.GetBoolOptionOr(OptionKey.SupportsArrays, false);
            bool timeCheck = connection.GetBoolOptionOr(OptionKey.TimeCheckColumns, false);

            // With exact lookup, each restriction yields a single value through ResolveName.
            // Otherwise, ResolveRestrictionValues may yield several values per restriction.
            bool exactLookup = ColumnMapRewriter.IsExactLookup(connection, "Columns");

            string[] catalogs = null;
            if(!exactLookup)
            {
                catalogs = ResolveRestrictionValues(node, "CatalogName", parameters);
            }
            else
            {
                catalogs = new string[]{ResolveName(node, "CatalogName", parameters)};
            }
            string[] schemas = null;
            if(!exactLookup)
            {
                schemas = ResolveRestrictionValues(node, "SchemaName", parameters);
            }
            else
            {
                schemas = new string[]{ResolveName(node, "SchemaName", parameters)};
            }
            string[] tables = null;
            if(!exactLookup)
            {
                tables = ResolveRestrictionValues(node, "TableName", parameters);
            }
            else
            {
                tables = new string[]{ResolveName(node, "TableName", parameters)};
            }
            // The column name goes straight to ReadColumns. The three boolean restrictions default
            // to false when they are missing or unparsable.
            string columnName = ResolveName(node, "ColumnName", parameters);
            bool pseudoOnly = StringUtil2.ToBoolean(ResolveName(node, "IsPseudoColumn", parameters), false);
            bool keysOnly = StringUtil2.ToBoolean(ResolveName(node, "IsKey", parameters), false);
            bool odbcTypeCode = StringUtil2.ToBoolean(ResolveName(node, "IsOdbcTypeCode", parameters), false);

            SchemaOptions options = new SchemaOptions();
            options.UseCache = true;
            options.UseSchema = false;
            options.UseLocks = true;
            options.AllowDuplicates = true;
            options.Verbose = true;

            // The ShowAPICallColumn setting additionally turns on AllowNulls. Without it,
            // AllowNulls keeps its initial value.
            bool showApiCall = connection.GetSettingBool("ShowAPICallColumn", false);
            if(showApiCall)
            {
                options.AllowNulls = true;
            }

            bool naturalOrdinal = connection.GetSettingBool("NaturalColumnOrdinal", true);
            ColumnList2 found = new ColumnList2();
            // Each restriction item is read as catalog, schema and table at positions 0, 1 and 2.
            // The results of all ReadColumns calls accumulate in found.
            ResultList<string[]> restrictions = CombineRestrictions(catalogs, schemas, tables);
            for(int i = 0; i < restrictions.ItemCount(); i++){
                string[] restriction = restrictions.GetItem(i);
                try
                {
                    found.AddItems(connection.ReadColumns(restriction[0], restriction[1], restriction[2], columnName, options));
                }
                catch(System.Exception ex)
                {
                    // A driver failure on any restriction returns an empty list, even if earlier
                    // calls succeeded. Other errors that do not propagate skip only that
                    // restriction.
                    bool rethrow = IsIgnorableError(source, ex);
                    if(rethrow)
                    {
                        throw;
                    }
                    bool failed = ExceptionConverter.IsDriverFailure(ex);
                    if(failed)
                    {
                        return new ResultList<ResultRow>();
                    }
                }
            }

            bool empty = found.Count() == 0;
            if(empty)
            {
                return new ResultList<ResultRow>();
            }
            // The map decides which pseudo columns are kept when the caller did not ask for pseudo
            // columns only.
            PseudoColumnMap pseudoColumns = connection.GetPseudoColumns();

            PropertyDictionary<string, int> ordinals = null;
            // The per-table counter dictionary is created only when natural ordinals are off. It
            // is used only in that case.
            if(!naturalOrdinal)
            {
                ordinals = new PropertyDictionary<string, int>();
            }
            ResultList<ResultRow> block = new ResultList<ResultRow>();

            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            // Time-check columns, then extra-info columns, are added after the source's customized
            // columns, in the same order GetColumns uses.
            customColumns = AddTimeCheckColumns(customColumns, timeCheck);
            customColumns = AppendExtraInfo(customColumns, connection.GetSettingBool("IncludeExtraInfo", false));

            ColumnInfo2[] columns = MergeColumns(this.Columns, customColumns);
            RowLayout layout = BuildColumnIndex(columns);
            MetadataReaderBase reader = connection.GetConnectionCache();

            for(int i = 0; i < found.Count(); i++)
            {
                ColumnInfo2 column = ((NamedItemList<ColumnInfo2>)found).GetItemAt(i);
                string tableName = column.GetTableName();
                string name = column.GetColumnName();
                bool isPseudo = StringUtil2.ToBoolean(column.ResolveText("IsPseudoColumn"), false);
                // When IsPseudoColumn is requested, only pseudo columns pass. Otherwise non-pseudo
                // columns always pass, and a pseudo column passes only if the pseudo-column map
                // matches its table and name.
                if(pseudoOnly)
                {
                    if(!isPseudo)
                    {
                        continue;
                    }
                }
                else if(isPseudo && !pseudoColumns.Matches(tableName, name))
                {
                    continue;
                }
                // A column counts as a key for the IsKey restriction if it is a primary key or has
                // a non-empty key name. The IsKey value written later reflects IsPrimaryKey alone.
                bool isKey = column.IsPrimaryKey() || ! StringUtil2.IsNullOrEmpty(column.GetKeyName());
                if(keysOnly && !isKey)
                {
                    continue;
                }
                int dataType = column.GetDataType();
                string typeName = SizeLimits.GetTypeName(column, connection.GetPrimaryService());
                int length = column.GetLength();
                int scale = column.GetScale();
                bool isArray = StringUtil2.ToBoolean(column.ResolveText("IsArray"), false);
                string defaultValue = column.ResolveText("DefaultValue");

                RowValues values = new RowValues(columns.Length);
                values.SetSize(columns.Length);
                values.SetValue(ColumnCatalogIndex, column.GetCatalogName());
                values.SetValue(ColumnSchemaIndex, column.GetSchemaName());
                values.SetValue(ColumnTableNameIndex, tableName);
                values.SetValue(ColumnNameIndex, name);
                // When IsOdbcTypeCode is requested, the type goes through MapToSqlType before
                // formatting. Otherwise the raw data type is written.
                values.SetValue(DataTypeIndex, FormatInt(odbcTypeCode ? MapToSqlType(dataType) : dataType));
                values.SetValue(DataTypeNameIndex, typeName);
                // A length of -1 leaves both Length and DisplaySize unset. DisplaySize comes from
                // the connection cache's ResolveColumnIndex, which receives the type, length,
                // scale, type name and key status.
                if(length > -1)
                {
                    values.SetValue(LengthIndex, FormatInt(length));
                    values.SetValue(DisplaySizeIndex, FormatInt(reader.ResolveColumnIndex(dataType, length, scale, typeName, isKey)));
                }
                // Scale is written when it is non-negative, or whenever the connection supports
                // arrays; in that case a scale of -1 is written as "-1".
                if(scale > -1 || supportsArrays)
                {
                    values.SetValue(NumericScaleIndex, FormatInt(scale));
                }
                values.SetValue(IsNullableIndex, column.IsNullable() ? "true" : "false");
                values.SetValue(ColumnDescriptionIndex, column.GetDescription());
                int ordinal = 0;
                // With natural ordinals off, the kept columns of one table are numbered 0, 1, 2,
                // keyed by the name QualifiedName.Build makes from catalog, schema and table.
                // Columns skipped by the filters above take no number, so the sequence has no
                // gaps.
                if(naturalOrdinal)
                {
                    ordinal = column.GetOrdinal();
                }
                else
                {
                    string tableKey = QualifiedName.Build(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName());
                    if(ordinals.ContainsKey(tableKey))
                    {
                        ordinal = ordinals.Get(tableKey) + 1;
                    }
                    else
                    {
                        ordinal = 0;
                    }
                    ordinals.Put(tableKey, ordinal);
                }
                values.SetValue(OrdinalIndex, FormatInt(ordinal));
                values.SetValue(IsAutoIncrementIndex, column.IsAutoIncrement() ? "true" : "false");
                values.SetValue(IsGeneratedColumnIndex, column.IsGenerated() ? "true" : "false");
                values.SetValue(IsReadOnlyIndex, column.IsReadOnly() ? "true" : "false");
                values.SetValue(IsKeyIndex, column.IsPrimaryKey() ? "true" : "false");
                // Precision follows the same rule as scale: it is written when non-negative or
                // when arrays are supported.
                if(column.GetPrecision() > -1 || supportsArrays)
                {
                    values.SetValue(NumericPrecisionIndex, FormatInt(column.GetPrecision()));
                }
                values.SetValue(IsHiddenIndex, column.IsHidden() ? "true" : "false");
                values.SetValue(IsArrayIndex, (isArray ? "true" : "false"));
                values.SetValue(IsPseudoColumnIndex, (isPseudo ? "true" : "false"));

                // Without a default value, the slot stays unset rather than holding an empty
                // string.
                if(defaultValue != null)
                {
                    values.SetValue(ColumnDefaultIndex, defaultValue);
                }

                // The column's own IsStandardColumn text wins. When it normalizes to null or
                // empty, a bool StandardColumns option supplies the value. Any other option value
                // leaves it unchanged.
                string isStandard = NormalizeBoolean(column.ResolveText("IsStandardColumn"), null);
                if(StringUtil2.IsNullOrEmpty(isStandard))
                {
                    object standardOption = connection.GetRawOption(OptionKey.StandardColumns);
                    if(standardOption is bool)
                    {
                        isStandard = (bool)standardOption ? "true" : "false";
                    }
                }

                values.SetValue(IsStandardColumnIndex, isStandard);

                // Capabilities is a bit mask. Explicit ColumnCapabilities text is parsed, and
                // unparsable text gives 0. Otherwise a read-only column gets 0, and a writable one
                // gets 0x0001 if required, 0x0002 if insertable and 0x0004 if updatable. For
                // example, an insertable, updatable column that is not required gets 6.
                string capabilitiesText = column.ResolveText("ColumnCapabilities");
                int capabilities = 0;
                if(!StringUtil2.IsNullOrEmpty(capabilitiesText))
                {
                    capabilities = StringUtil2.ToInt32(capabilitiesText, 0);
                }
                else
                {
                    if(column.IsReadOnly())
                    {
                        capabilities = 0;
                    }
                    else
                    {
                        // Insertable
                        if(StringUtil2.ToBoolean(column.ResolveText("IsInsertable"), false))
                        {
                            capabilities |= 0x0002;
                        }
                        // Updatable
                        if(StringUtil2.ToBoolean(column.ResolveText("IsUpdateable"), false))
                        {
                            capabilities |= 0x0004;
                        }
                        // Required
                        if(StringUtil2.IsNullOrEmpty(column.ResolveText("IsRequired")))
                        {
                            if(StringUtil2.ToBoolean(column.ResolveText("required"), false))
                            {
                                capabilities |= 0x0001;
                            }
                        }
                        else if(StringUtil2.ToBoolean(column.ResolveText("IsRequired"), false))
                        {
                            capabilities |= 0x0001;
                        }
                    }
                }
                values.SetValue(ColumnCapabilitiesIndex, String.Concat(capabilities));

                FillCustomValues(customColumns, values, column);
                ResultRow row = new RowResult(new ResultSource(String.Empty, new RowSource(false, layout, values, null)), true);
                block.Add(row);
            }
            return block;
        }

        /// <summary>
        /// Produces the same merged column array that BuildRows lays its rows over, without
        /// fetching any column data.
        /// </summary>
        public override ColumnInfo2[] GetColumns(IQuerySource source) {
            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();
            bool timeCheck = connection.GetBoolOption(OptionKey.TimeCheckColumns);
            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            customColumns = AddTimeCheckColumns(customColumns, timeCheck);
            customColumns = AppendExtraInfo(customColumns, connection.GetSettingBool("IncludeExtraInfo", false));
            ColumnInfo2[] columns = MergeColumns(this.Columns, customColumns);
            return columns;
        }

        /// <summary>
        /// Returns the input array itself when time checks are off. Otherwise it returns a new
        /// array with the two time-check column nodes appended after the existing ones, each owned
        /// by Context.
        /// </summary>
        private XmlNodeBase[] AddTimeCheckColumns(XmlNodeBase[] customColumns, bool timeCheck)
        {
            XmlNodeBase[] result;
            if(!timeCheck)
            {
                result = customColumns;
            }
            else
            {
                ResultList<XmlNodeBase> list = new ResultList<XmlNodeBase>();
                list.AddAll(customColumns);
                XmlNodeBase timeCheckColumn = new XmlNodeBase("IsTimeCheckColumn", "isTimeCheckColumn", "false", 3);
                timeCheckColumn.SetOwner(Context);
                list.Add(timeCheckColumn);
                XmlNodeBase orderColumn = new XmlNodeBase("CanOrderTimeCheckColumn", "canOrderTimeCheckColumn", "false", 3);
                orderColumn.SetOwner(Context);
                list.Add(orderColumn);
                result = list.ToTypedArray(typeof(XmlNodeBase));
            }
            return result;
        }

        /// <summary>
        /// Converts through String.Concat, so -1 becomes "-1".
        /// </summary>
        private static string FormatInt(int value)
        {
            string text = String.Concat(value);
            return text;
        }

        public static readonly int ColumnCatalogIndex = 0;
        public static readonly int ColumnSchemaIndex = 1;
        public static readonly int ColumnTableNameIndex = 2;
        public static readonly int ColumnNameIndex = 3;
        public static readonly int DataTypeIndex = 4;
        public static readonly int DataTypeNameIndex = 5;
        public static readonly int LengthIndex = 6;
        public static readonly int DisplaySizeIndex = 7;
        public static readonly int NumericScaleIndex = 8;
        public static readonly int IsNullableIndex = 9;
        public static readonly int ColumnDescriptionIndex = 10;
        public static readonly int OrdinalIndex = 11;
        public static readonly int IsAutoIncrementIndex = 12;
        public static readonly int IsGeneratedColumnIndex = 13;
        public static readonly int IsReadOnlyIndex = 14;
        public static readonly int IsKeyIndex = 15;
        public static readonly int NumericPrecisionIndex = 16;
        public static readonly int IsHiddenIndex = 17;
        public static readonly int IsArrayIndex = 18;
        public static readonly int IsPseudoColumnIndex = 19;
        public static readonly int ColumnDefaultIndex = 20;
        public static readonly int IsStandardColumnIndex = 21;
        public static readonly int IsOdbcTypeCodeIndex = 22;
        public static readonly int ColumnCapabilitiesIndex = 23;
    }
}
