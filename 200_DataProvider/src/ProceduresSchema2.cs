/*
 * Builds rows of sys_procedures from the context's procedure list, optionally merged with its
 * function list when the IncludeFunctions restriction is true. Catalog, schema and name
 * restrictions go to the lookups, while ProcedureType and StoredProcedureType are checked against
 * each entry here. Each kept entry becomes a nine-column row, with reference columns filled after
 * the fixed cells.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
    internal sealed class ProceduresSchema2 : SystemTableBase
    {
        public ProceduresSchema2()
            : base("sys_procedures")
        {
        }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[9];
            Columns[CatalogColumn] = CreateSizedColumn(CatalogColumn, "CatalogName", 255);
            Columns[SchemaColumn] = CreateSizedColumn(SchemaColumn, "SchemaName", 255);
            Columns[ProcedureNameColumn] = CreateSizedColumn(ProcedureNameColumn, "ProcedureName", 255);
            Columns[DescriptionColumn] = CreateSizedColumn(DescriptionColumn, "Description", 512);
            Columns[ProcedureTypeColumn] = CreateSizedColumn(ProcedureTypeColumn, "ProcedureType", 512);
            Columns[SpecificNameColumn] = CreateSizedColumn(SpecificNameColumn, "SpecificName", 255);
            Columns[IsEvdeFenProvidedColumn] = CreatePlainColumn(IsEvdeFenProvidedColumn, "IsEvdeFenProvided");
            Columns[StoredProcedureTypeColumn] = CreateSizedColumn(StoredProcedureTypeColumn, "StoredProcedureType", 255);
            // IncludeFunctions is only read by CreateRows as a restriction; CreateRows never
            // writes it into a row.
            Columns[IncludeFunctionsColumn] = CreateDecimalColumn(IncludeFunctionsColumn, "IncludeFunctions", true);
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
            string procedureName = GetSearchPattern(select, "ProcedureName", parameters);
            string procedureType = GetSearchPattern(select, "ProcedureType", parameters);
            string storedProcedureType = GetSearchPattern(select, "StoredProcedureType", parameters);
            // IncludeFunctions defaults to false, so functions are added only on an explicit true.
            bool includeFunctions = StringUtil.ToBoolean(GetSearchPattern(select, "IncludeFunctions", parameters), false);
            ProcedureOptions procedureOptions = new ProcedureOptions();
            procedureOptions.UseCache = context.GetBoolSetting(ConnectionOption.CacheMetadata, true);
            procedureOptions.IncludeSystemObjects = false;
            procedureOptions.IncludeMetadata = true;
            // Caching is read from this connection, but extended metadata is read from the global
            // OperationRegistry.FormatOptions.
            procedureOptions.IncludeExtendedMetadata = OperationRegistry.FormatOptions.GetBoolSetting(ConnectionOption.ExtendedMetadata, true);
            SchemaEntry[] entries = null;
            try
            {
                entries = context.GetProcedures(catalog, schema, procedureName, procedureOptions);
            }
            catch (Exception ex)
            {
                if (!HandleMetadataException(statement, ex))
                {
                    throw;
                }
            }
            // Procedures and functions are merged and sorted together. entries is replaced only
            // when the merged collection is non-empty, so when nothing is found it keeps its
            // earlier value, null or empty. If the procedure lookup failed but functions came
            // back, the result holds functions only.
            if (includeFunctions)
            {
                FunctionOptions2 functionOptions = new FunctionOptions2();
                functionOptions.UseCache = context.GetBoolSetting(ConnectionOption.CacheMetadata, true);
                functionOptions.IncludeSystemObjects = false;
                functionOptions.IncludeMetadata = true;
                functionOptions.IncludeExtendedMetadata = OperationRegistry.FormatOptions.GetBoolSetting(ConnectionOption.ExtendedMetadata, true);
                SchemaEntry[] functions = null;
                try
                {
                    // The procedure-name restriction also serves as the function-name filter.
                    functions = context.ReadFunctions(catalog, schema, procedureName, functionOptions);
                }
                catch (Exception ex2)
                {
                    if (!HandleMetadataException(statement, ex2))
                    {
                        throw;
                    }
                }
                ProcedureCollection collection = new ProcedureCollection();
                if (entries != null && entries.Length > 0)
                {
                    collection.AddRange(entries);
                }
                if (functions != null && functions.Length > 0)
                {
                    collection.AddRange(functions);
                }
                if (!collection.IsEmpty())
                {
                    collection.Sort();
                    entries = collection.ToArray();
                }
            }
            // Null means the procedure lookup gave nothing usable and no functions replaced it.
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
                // Both type filters compare case-insensitively after the lookup, and a null
                // restriction lets every entry through.
                if (procedureType != null && !StringUtil.EqualsIgnoreCase(procedureType, entry.GetColumnName()))
                {
                    continue;
                }
                if (storedProcedureType != null && !StringUtil.EqualsIgnoreCase(storedProcedureType, entry.ResolveName("StoredProcedureType")))
                {
                    continue;
                }
                values.SetValue(CatalogColumn, entry.GetKeyName());
                values.SetValue(SchemaColumn, entry.GetTableName());
                values.SetValue(ProcedureNameColumn, entry.GetSchemaName());
                values.SetValue(DescriptionColumn, entry.GetCollation());
                values.SetValue(ProcedureTypeColumn, entry.GetColumnName());
                string specificName = entry.GetCatalogName();
                // When GetCatalogName is null, the name itself is used, so SpecificName is filled
                // whenever the name is set.
                if (specificName == null)
                {
                    specificName = entry.GetSchemaName();
                }
                values.SetValue(SpecificNameColumn, specificName);
                // A missing or unparsable IsEvdeFenProvided value is written as "false".
                bool isProvided = StringUtil.ToBoolean(entry.ResolveName("IsEvdeFenProvided"), false);
                values.SetValue(IsEvdeFenProvidedColumn, isProvided ? "true" : "false");
                values.SetValue(StoredProcedureTypeColumn, entry.ResolveName("StoredProcedureType"));
                FillRowValues(references, values, entry);
                AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Positions 0 to 8 in Columns and in each row; keep them in step with InitializeColumns.
        /// </summary>
        public static readonly int CatalogColumn = 0;
        public static readonly int SchemaColumn = 1;
        public static readonly int ProcedureNameColumn = 2;
        public static readonly int DescriptionColumn = 3;
        public static readonly int ProcedureTypeColumn = 4;
        public static readonly int SpecificNameColumn = 5;
        public static readonly int IsEvdeFenProvidedColumn = 6;
        public static readonly int StoredProcedureTypeColumn = 7;
        public static readonly int IncludeFunctionsColumn = 8;
    }
}
