/*
 * Builds the rows of the sys_tablecolumns metadata table. InitializeColumns lays out 22 typed
 * columns, whose positions are the static index fields at the bottom. CreateRows reads
 * restrictions from the select and asks the connection context for column metadata for each
 * catalog/schema/table restriction. It then filters each result and converts it into a
 * string-valued row. Connection settings decide whether scale is always reported, whether ordinals
 * come from the source or are counted per table, and whether an API-call column is requested.
 * Every row shares one column map built from the merged own and reference columns.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
    internal sealed class ColumnsSchema2 : SystemTableBase
    {
        public ColumnsSchema2()
            : base("sys_tablecolumns")
        {
        }

        public override void InitializeColumns()
        {
            // The array length must equal the number of index constants (0 to 21). Each assignment
            // below puts a column at its constant's position, so adding a column means growing
            // this size and adding a new constant.
            Columns = new ConnectionSettings5[22];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[TableNameColumn] = CreateSizedColumn(TableNameColumn, "TableName", 512);
            Columns[ColumnNameColumn] = CreateSizedColumn(ColumnNameColumn, "ColumnName", 512);
            Columns[DataTypeColumn] = CreateDateColumn(DataTypeColumn, "DataType");
            Columns[DataTypeNameColumn] = CreateSizedColumn(DataTypeNameColumn, "DataTypeName", 32);
            Columns[LengthColumn] = CreateDateColumn(LengthColumn, "Length");
            Columns[DisplySizeColumn] = CreateDateColumn(DisplySizeColumn, "DisplaySize");
            Columns[NumericScaleColumn] = CreateDateColumn(NumericScaleColumn, "NumericScale");
            Columns[IsNullableColumn] = CreatePlainColumn(IsNullableColumn, "IsNullable");
            Columns[DescriptionColumn] = CreateSizedColumn(DescriptionColumn, "Description", 1024);
            Columns[OrdinalColumn] = CreateDateColumn(OrdinalColumn, "Ordinal");
            Columns[IsAutoIncrementColumn] = CreatePlainColumn(IsAutoIncrementColumn, "IsAutoIncrement");
            Columns[IsGeneratedColumn] = CreatePlainColumn(IsGeneratedColumn, "IsGeneratedColumn");
            Columns[IsReadOnlyColumn] = CreatePlainColumn(IsReadOnlyColumn, "IsReadOnly");
            Columns[IsKeyColumn] = CreatePlainColumn(IsKeyColumn, "IsKey");
            Columns[NumericPrecisionColumn] = CreateDateColumn(NumericPrecisionColumn, "NumericPrecision");
            Columns[IsHiddenColumn] = CreatePlainColumn(IsHiddenColumn, "IsHidden");
            Columns[IsArrayColumn] = CreatePlainColumn(IsArrayColumn, "IsArray");
            // IsPseudoColumn doubles as a filter: a true restriction value makes CreateRows return
            // pseudo columns only.
            Columns[IsPseudoColumn] = CreateDecimalColumn(IsPseudoColumn, "IsPseudoColumn", true);
            Columns[ColumnDefaultColumn] = CreateSizedColumn(ColumnDefaultColumn, "ColumnDefault", 1024);
            // CreateRows reads IsOdbcTypeCode as a restriction through GetSearchPattern and never
            // writes index 21 in a row itself.
            Columns[IsOdbcTypeCodeColumn] = CreateDecimalColumn(IsOdbcTypeCodeColumn, "IsOdbcTypeCode", true);
            // The base call comes after the array is filled, so whatever it does with Columns sees
            // all 22 entries.
            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            // Reports this table as the ColumnsQuery kind, unlike FunctionsSchema and
            // ProceduresSchema2, which both report ProceduresQuery.
            return new ConnectionOption?(ConnectionOption.ColumnsQuery);
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder statement, SelectStatement select, TypedValueList parameters)
        {
            ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)statement).GetConnection();
            // When AlwaysReportScale is on, NumericScale and NumericPrecision are written even
            // when the source gives -1, so the cell shows "-1" instead of staying unset.
            bool alwaysReportScale = context.GetBoolSetting(ConnectionOption.AlwaysReportScale, false);
            bool singleRestriction = ConnectionHelper.HasColumnNamed(context, "Columns");
            // If the context has something named "Columns", each of catalog, schema and table is
            // one search pattern wrapped in a one-element array. Otherwise ResolveRestrictions may
            // give several values per field, and CrossRestrictions below combines them into
            // catalog/schema/table triples.
            string[] catalogs = ((!singleRestriction) ? ResolveRestrictions(select, "CatalogName", parameters) : new string[1] { GetSearchPattern(select, "CatalogName", parameters) });
            string[] schemas = ((!singleRestriction) ? ResolveRestrictions(select, "SchemaName", parameters) : new string[1] { GetSearchPattern(select, "SchemaName", parameters) });
            string[] tables = ((!singleRestriction) ? ResolveRestrictions(select, "TableName", parameters) : new string[1] { GetSearchPattern(select, "TableName", parameters) });
            // The column name stays a single pattern and is passed unchanged to every BuildColumns
            // call.
            string columnPattern = GetSearchPattern(select, "ColumnName", parameters);
            // A missing or unparsable restriction gives false for all three flags. By default,
            // then, pseudo columns are hidden unless the pseudo filter admits them, key and
            // non-key columns both appear, and DataType holds the raw type code.
            bool pseudoOnly = StringUtil.ToBoolean(GetSearchPattern(select, "IsPseudoColumn", parameters), false);
            bool keysOnly = StringUtil.ToBoolean(GetSearchPattern(select, "IsKey", parameters), false);
            bool odbcTypeCode = StringUtil.ToBoolean(GetSearchPattern(select, "IsOdbcTypeCode", parameters), false);
            ColumnOptions columnOptions = new ColumnOptions();
            columnOptions.IncludeMetadata = true;
            columnOptions.IncludeSystemObjects = false;
            columnOptions.IncludeKeys = true;
            columnOptions.IncludeDefaults = true;
            if (context.GetBoolValue("ShowAPICallColumn", false))
            {
                columnOptions.IncludeApiCallColumn = true;
            }
            // NaturalColumnOrdinal defaults to true; only when it is false is the per-table
            // ordinal counter below allocated and used.
            bool naturalOrdinal = context.GetBoolValue("NaturalColumnOrdinal", true);
            ColumnInfoCollection columnInfos = new ColumnInfoCollection();
            RecordList2<string[]> restrictions = CrossRestrictions(catalogs, schemas, tables);
            for (int i = 0; i < restrictions.Length(); i++)
            {
                // Each element is read as [0] catalog, [1] schema, [2] table when passed to
                // BuildColumns.
                string[] restriction = restrictions.GetAt(i);
                try
                {
                    columnInfos.AddRange(context.BuildColumns(restriction[0], restriction[1], restriction[2], columnPattern, columnOptions));
                }
                catch (Exception ex)
                {
                    // A failure for one triple is rethrown only if HandleMetadataException returns
                    // false. Otherwise that triple adds nothing and the loop goes on, so the
                    // result may cover only some triples.
                    if (!HandleMetadataException(statement, ex))
                    {
                        throw;
                    }
                }
            }
            // With no metadata at all, an empty list is returned before the pseudo filter,
            // references and column map are built.
            if (columnInfos.GetCount() == 0)
            {
                return new RecordList2<AttributeCollection2>();
            }
            PseudoColumnFilter pseudoFilter = context.GetPseudoColumns();
            // Stays null when natural ordinals are on; the else branch in the loop is its only
            // user.
            ConnectionProperties<string, int> ordinals = null;
            if (!naturalOrdinal)
            {
                ordinals = new ConnectionProperties<string, int>();
            }
            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
            ColumnInfo[] references = LoadReferences(statement);
            // Row values are sized to the merged array, not to the 22 own columns, so
            // FillRowValues has a slot for every reference column too.
            ConnectionSettings5[] columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            TypeDescriptorFactory descriptorFactory = context.GetMetadataProvider();
            for (int j = 0; j < columnInfos.GetCount(); j++)
            {
                ConnectionSettings5 column = columnInfos.GetItem(j);
                string tableName = column.GetUsername();
                string columnName = column.GetPassword();
                bool isPseudo = StringUtil.ToBoolean(column.ResolveName("IsPseudoColumn"), false);
                // With pseudoOnly set, every non-pseudo column is skipped. Otherwise pseudo
                // columns are skipped unless the context's pseudo filter matches their table and
                // column, and ordinary columns always pass. Example: pseudoOnly false, isPseudo
                // true, no filter match gives skipped.
                if (pseudoOnly ? !isPseudo : (isPseudo && !pseudoFilter.Matches(tableName, columnName)))
                {
                    continue;
                }
                // A column counts as a key, for the keysOnly filter and the display size, when
                // AllowBatch is true or GetCollation is non-empty, while the IsKey cell below
                // reflects AllowBatch alone.
                bool isKey = column.AllowBatch() || !StringUtil.IsNullOrEmpty(column.GetCollation());
                if (!keysOnly || isKey)
                {
                    int dataType = column.GetPort();
                    string dataTypeName = ReaderDefaults.GetTypeName(column, context.GetPrimaryOverride());
                    int length = column.GetRetryCount();
                    int scale = column.GetPoolSize();
                    bool isArray = StringUtil.ToBoolean(column.ResolveName("IsArray"), false);
                    string defaultValue = column.ResolveName("DefaultValue");
                    TypeMappingList values = new TypeMappingList(columns.Length);
                    values.EnsureSize(columns.Length);
                    values.SetValue(CatalogColumn, column.GetHost());
                    values.SetValue(SchemaColumn, column.GetDatabase());
                    values.SetValue(TableNameColumn, tableName);
                    values.SetValue(ColumnNameColumn, columnName);
                    // With IsOdbcTypeCode true, the type code passes through MapToSqlType before
                    // formatting; otherwise the source code is written as is.
                    values.SetValue(DataTypeColumn, FormatNumber(odbcTypeCode ? MapToSqlType(dataType) : dataType));
                    values.SetValue(DataTypeNameColumn, dataTypeName);
                    // -1 marks an unknown length, which leaves Length and DisplaySize unset.
                    // Example: length 50 writes "50" and a display size that the descriptor
                    // factory computes from the type, 50 and isKey.
                    if (length > -1)
                    {
                        values.SetValue(LengthColumn, FormatNumber(length));
                        values.SetValue(DisplySizeColumn, FormatNumber(descriptorFactory.CreateDescriptor(dataType, length, isKey)));
                    }
                    // Example: scale -1 with AlwaysReportScale off leaves NumericScale unset; with
                    // it on, the cell gets "-1".
                    if (scale > -1 || alwaysReportScale)
                    {
                        values.SetValue(NumericScaleColumn, FormatNumber(scale));
                    }
                    values.SetValue(IsNullableColumn, column.TrackChanges() ? "true" : "false");
                    values.SetValue(DescriptionColumn, column.GetCharset());
                    int ordinal = 0;
                    if (naturalOrdinal)
                    {
                        ordinal = column.GetId();
                    }
                    else
                    {
                        // Without natural ordinals, columns are numbered in arrival order per
                        // catalog/schema/table key, starting at 0. Three columns of one table get
                        // 0, 1, 2, and a new table restarts at 0, so the numbering depends on the
                        // order BuildColumns returned them in.
                        string key = SchemaCache2.BuildKey(column.GetHost(), column.GetDatabase(), column.GetUsername());
                        if (ordinals.ContainsKey(key))
                        {
                            ordinal = ordinals.GetValue(key) + 1;
                        }
                        else
                        {
                            ordinal = 0;
                        }
                        ordinals.SetValue(key, ordinal);
                    }
                    values.SetValue(OrdinalColumn, FormatNumber(ordinal));
                    values.SetValue(IsAutoIncrementColumn, column.LogQueries() ? "true" : "false");
                    values.SetValue(IsGeneratedColumn, column.AllowNulls() ? "true" : "false");
                    values.SetValue(IsReadOnlyColumn, column.ForceEncryption() ? "true" : "false");
                    values.SetValue(IsKeyColumn, column.AllowBatch() ? "true" : "false");
                    // Precision follows the same -1 rule as scale and is also forced out by
                    // AlwaysReportScale.
                    if (column.GetRetryDelay() > -1 || alwaysReportScale)
                    {
                        values.SetValue(NumericPrecisionColumn, FormatNumber(column.GetRetryDelay()));
                    }
                    values.SetValue(IsHiddenColumn, column.UseCache() ? "true" : "false");
                    values.SetValue(IsArrayColumn, isArray ? "true" : "false");
                    values.SetValue(IsPseudoColumn, isPseudo ? "true" : "false");
                    // A null default leaves ColumnDefault unset instead of writing an empty
                    // string.
                    if (defaultValue != null)
                    {
                        values.SetValue(ColumnDefaultColumn, defaultValue);
                    }
                    // Reference columns are filled after the fixed cells, from the same column
                    // object.
                    FillRowValues(references, values, column);
                    // Each row wraps its own values list with the shared column map, which was
                    // built once before the loop.
                    AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static string FormatNumber(int value)
        {
            // string.Concat on a boxed int yields its ToString text, e.g. 22 gives "22".
            return string.Concat(value);
        }

        /// <summary>
        /// Fixed positions of the columns both in Columns and in each row's values. They run 0 to
        /// 21 without gaps and must match the size allocated in InitializeColumns.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int TableNameColumn = 2;
        public static readonly int ColumnNameColumn = 3;
        public static readonly int DataTypeColumn = 4;
        public static readonly int DataTypeNameColumn = 5;
        public static readonly int LengthColumn = 6;
        public static readonly int DisplySizeColumn = 7;
        public static readonly int NumericScaleColumn = 8;
        public static readonly int IsNullableColumn = 9;
        public static readonly int DescriptionColumn = 10;
        public static readonly int OrdinalColumn = 11;
        public static readonly int IsAutoIncrementColumn = 12;
        public static readonly int IsGeneratedColumn = 13;
        public static readonly int IsReadOnlyColumn = 14;
        public static readonly int IsKeyColumn = 15;
        public static readonly int NumericPrecisionColumn = 16;
        public static readonly int IsHiddenColumn = 17;
        public static readonly int IsArrayColumn = 18;
        public static readonly int IsPseudoColumn = 19;
        public static readonly int ColumnDefaultColumn = 20;
        public static readonly int IsOdbcTypeCodeColumn = 21;
    }
}
