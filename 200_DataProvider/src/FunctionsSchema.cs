/*
 * Builds rows of sys_functions. It passes the catalog, schema and function-name restrictions to
 * the context's ReadFunctions and copies each returned entry into a fixed six-column row plus any
 * reference columns. Filtering is left entirely to ReadFunctions; no entry is dropped here.
 */
using System;

namespace DataProvider
{
    internal sealed class FunctionsSchema : SystemTableBase
    {
        public FunctionsSchema()
            : base("sys_functions")
        {
        }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[6];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[FunctionNameColumn] = CreateSizedColumn(FunctionNameColumn, "FunctionName", 255);
            Columns[DescriptionColumn] = CreateSizedColumn(DescriptionColumn, "Description", 512);
            // FunctionType is the only numeric cell; CreateRows fills it with a constant.
            Columns[FunctionTypeColumn] = CreateDateColumn(FunctionTypeColumn, "FunctionType");
            Columns[SpecificNameColumn] = CreateSizedColumn(SpecificNameColumn, "SpecificName", 255);
            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            return new ConnectionOption?(ConnectionOption.ProceduresQuery);
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder statement, SelectStatement select, TypedValueList parameters)
        {
            ConnectionContext context = (ConnectionContext)((ConnectionWrapper2)statement).GetConnection();
            string catalog = GetSearchPattern(select, "CatalogName", parameters);
            string schema = GetSearchPattern(select, "SchemaName", parameters);
            string functionName = GetSearchPattern(select, "FunctionName", parameters);
            FunctionOptions2 functionOptions = new FunctionOptions2();
            // Caching defaults to on and is read per connection, while extended metadata is read
            // from the global OperationRegistry.FormatOptions and not from this connection.
            functionOptions.UseCache = context.GetBoolSetting(ConnectionOption.CacheMetadata, true);
            functionOptions.IncludeSystemObjects = false;
            functionOptions.IncludeMetadata = true;
            functionOptions.IncludeExtendedMetadata = OperationRegistry.FormatOptions.GetBoolSetting(ConnectionOption.ExtendedMetadata, true);
            SchemaEntry[] entries = null;
            try
            {
                entries = context.ReadFunctions(catalog, schema, functionName, functionOptions);
            }
            catch (Exception ex)
            {
                if (!HandleMetadataException(statement, ex))
                {
                    throw;
                }
            }
            // Null covers a lookup failure absorbed by HandleMetadataException, and also a lookup
            // that returned null.
            if (entries == null)
            {
                return new RecordList2<AttributeCollection2>();
            }
            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
            ColumnInfo[] references = LoadReferences(statement);
            ConnectionSettings5[] columns = MergeColumns(Columns, references);
            CookieJar columnMap = BuildColumnMap(columns);
            for (int i = 0; i < entries.Length; i++)
            {
                SchemaEntry entry = entries[i];
                TypeMappingList values = new TypeMappingList(columns.Length);
                values.EnsureSize(columns.Length);
                values.SetValue(CatalogColumn, entry.GetKeyName());
                values.SetValue(SchemaColumn, entry.GetTableName());
                values.SetValue(FunctionNameColumn, entry.GetSchemaName());
                values.SetValue(DescriptionColumn, entry.GetCollation());
                // FunctionType is the constant "1" for every row.
                values.SetValue(FunctionTypeColumn, "1");
                // SpecificName comes straight from GetCatalogName with no fallback, unlike
                // ProceduresSchema2, which substitutes the name when it is null.
                values.SetValue(SpecificNameColumn, entry.GetCatalogName());
                FillRowValues(references, values, entry);
                AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Cell positions 0 to 5, matching the array size in InitializeColumns.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int FunctionNameColumn = 2;
        public static readonly int DescriptionColumn = 3;
        public static readonly int FunctionTypeColumn = 4;
        public static readonly int SpecificNameColumn = 5;
    }
}
