/*
 * Lists the connection's procedures, and on request its functions too, as the sys_procedures
 * rowset. Initialize fills ten column definitions at the index-constant slots. BuildRows resolves
 * the name restrictions plus ProcedureType, StoredProcedureType and IncludeFunctions, then fetches
 * the procedures. When functions are requested, it fetches them with the same flag settings
 * FunctionsSchema uses and merges and sorts both lists. Each entry is then filtered and converted
 * into a row, and a ProcedureKind is derived from the procedure type when the entry has none.
 */
using System;
using System.Data.Odbc;
namespace QueryRewriting
{
    /// <summary>
    /// Returns a catalog of the procedures managed by this provider.
    /// </summary>
    internal sealed class ProceduresSchema : SchemaRowsetBase {
        /// <summary>
        /// Initializes a new instance of the ProceduresSchema class.
        /// </summary>
        public ProceduresSchema() : base("sys_procedures")
        {
        }

        /// <summary>
        /// Builds the collection of SchemaColumns supported by the procedures schema rowset.
        /// </summary>
        public override void Initialize()
        {
            // Ten slots for the index constants 0 through 9.
            Columns = new ColumnInfo2[10];

            Columns[CatalogIndex]   = CreateColumn(CatalogIndex,  "CatalogName", 255);
            Columns[SchemaIndex]  = CreateColumn(SchemaIndex,      "SchemaName", 255);
            Columns[ProcedureNameIndex] = CreateColumn(ProcedureNameIndex, "ProcedureName", 255);
            Columns[DescriptionIndex]  = CreateColumn(DescriptionIndex,       "Description", 512);
            Columns[ProcedureTypeIndex]   = CreateColumn(ProcedureTypeIndex,    "ProcedureType", 512);
            Columns[SpecificNameIndex]  = CreateColumn(SpecificNameIndex,       "SpecificName", 255);
            Columns[IsEvdeFenProvidedIndex]   = CreateIntegerColumn(IsEvdeFenProvidedIndex, "IsEvdeFenProvided");
            Columns[StoredProcedureTypeIndex]  = CreateColumn(StoredProcedureTypeIndex, "StoredProcedureType", 255);
            Columns[ProcedureKindIndex]   = CreateBooleanColumn(ProcedureKindIndex, "ProcedureKind");
            // IncludeFunctions is read as a restriction in BuildRows. The row loop never sets a
            // value in this slot.
            Columns[IncludeFunctionsIndex]   = CreateFlaggedIntegerColumn(IncludeFunctionsIndex, "IncludeFunctions", true);

            base.Initialize();
        }

        protected internal override OptionKey? GetSchemaId() {
            OptionKey? schemaId = OptionKey.Procedures;
            return schemaId;
        }

        /// <summary>
        /// Gets the procedures, and optionally the functions, of the connection.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
        {
            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();

            string catalog = ResolveName(node, "CatalogName", parameters);
            string schema = ResolveName(node, "SchemaName", parameters);
            string procedureName = ResolveName(node, "ProcedureName", parameters);
            string procedureType = ResolveName(node, "ProcedureType", parameters);
            string storedProcedureType = ResolveName(node, "StoredProcedureType", parameters);
            // A missing or unparsable IncludeFunctions restriction means procedures only.
            bool includeFunctions = StringUtil2.ToBoolean(ResolveName(node, "IncludeFunctions", parameters), false);
            SqlFeatureFlags procedureFlags = new SqlFeatureFlags();
            // AllowSelect and AllowUpdate follow connection options and default to true. The other
            // three flags are fixed.
            procedureFlags.AllowSelect = connection.GetBoolOptionOr(OptionKey.IncludeStoredProcedures, true);
            procedureFlags.AllowInsert = false;
            procedureFlags.AllowDelete = true;
            procedureFlags.AllowUpdate = connection.GetBoolOptionOr(OptionKey.IncludeUserProcedures, true);
            procedureFlags.AllowMerge = true;
            ProcedureInfo[] procedures = null;
            try
            {
                procedures = connection.GetProcedures(catalog, schema, procedureName, procedureFlags);
            }
            catch(Exception ex)
            {
                // When IsIgnorableError returns true, the exception propagates. A driver failure
                // ends the call with an empty list. Any other error leaves procedures null, so
                // requested functions can still fill the result.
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
            if(includeFunctions)
            {
                ConnectionFlags functionFlags = new ConnectionFlags();
                functionFlags.Rebuild = connection.GetBoolOptionOr(OptionKey.IncludeStoredProcedures, true);
                functionFlags.Refresh = false;
                functionFlags.Disposed = true;
                functionFlags.Suspended = connection.GetBoolOptionOr(OptionKey.IncludeUserProcedures, true);
                functionFlags.Strict = true;
                ProcedureInfo[] functions = null;
                try
                {
                    // The procedure name restriction is also used as the function name filter.
                    functions = connection.GetFunctions(catalog, schema, procedureName, functionFlags);
                }
                catch(Exception ex)
                {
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
                // Either list may be null or empty after a swallowed error, so only non-empty
                // lists are added.
                ProcedureList combined = new ProcedureList();
                if(procedures != null && procedures.Length > 0)
                {
                    combined.AddItems(procedures);
                }
                if(functions != null && functions.Length > 0)
                {
                    combined.AddItems(functions);
                }
                // When both lists are empty, procedures keeps its earlier value (null or an empty
                // array), and the null check below still decides the outcome.
                if(!combined.IsEmpty())
                {
                    // The merged list is sorted before it replaces procedures, so row order comes
                    // from ProcedureList.Sort rather than from the fetch order.
                    combined.Sort();
                    procedures = combined.ToArray();
                }
            }
            if(procedures == null)
            {
                return new ResultList<ResultRow>();
            }
            ResultList<ResultRow> block = new ResultList<ResultRow>();

            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            ColumnInfo2[] columns = MergeColumns(Columns, customColumns);
            RowLayout layout = BuildColumnIndex(columns);
            for(int index = 0; index < procedures.Length; index++)
            {
                ProcedureInfo procedure = procedures[index];
                RowValues values = new RowValues(columns.Length);
                values.SetSize(columns.Length);
                // Both type restrictions compare case-insensitively. An entry that fails either
                // one is skipped before any value is written.
                if(procedureType != null && !StringUtil2.EqualsIgnoreCase(procedureType, procedure.GetProcedureType()))
                {
                    continue;
                }
                if(storedProcedureType != null && !StringUtil2.EqualsIgnoreCase(storedProcedureType, procedure.ResolveText("StoredProcedureType")))
                {
                    continue;
                }
                string kind = procedure.ResolveText("ProcedureKind");
                // When there is no ProcedureKind text, a type of PROCEDURE gives "2", FUNCTION
                // gives "1", and any other type gives "0", all compared case-insensitively.
                if(StringUtil2.IsNullOrEmpty(kind))
                {
                    if(StringUtil2.EqualsIgnoreCase(procedure.GetProcedureType(), "PROCEDURE"))
                    {
                        kind = String.Concat(2);
                    }
                    else if(StringUtil2.EqualsIgnoreCase(procedure.GetProcedureType(), "FUNCTION"))
                    {
                        kind = String.Concat(1);
                    }
                    else
                    {
                        kind = String.Concat(0);
                    }
                }
                values.SetValue(CatalogIndex,   procedure.GetCatalogName());
                values.SetValue(SchemaIndex,  procedure.GetSchemaName());
                values.SetValue(ProcedureNameIndex, procedure.GetName());
                values.SetValue(DescriptionIndex,  procedure.GetDescription());
                values.SetValue(ProcedureTypeIndex,   procedure.GetProcedureType());
                // A null specific name falls back to GetName().
                string specificName = procedure.GetSpecificName();
                if(specificName == null)
                {
                    specificName = procedure.GetName();
                }

                values.SetValue(SpecificNameIndex,  specificName);
                // An absent or unparsable IsEvdeFenProvided value counts as false, so this column
                // always holds "true" or "false".
                bool provided = StringUtil2.ToBoolean(procedure.ResolveText("IsEvdeFenProvided"), false);
                values.SetValue(IsEvdeFenProvidedIndex,   ( provided ? "true" : "false"));

                values.SetValue(StoredProcedureTypeIndex,  procedure.ResolveText("StoredProcedureType"));
                values.SetValue(ProcedureKindIndex,   kind);

                FillCustomValues(customColumns, values, procedure);
                ResultRow row = new RowResult(new ResultSource(String.Empty, new RowSource(false, layout, values, null)), true);
                block.Add(row);
            }
            return block;
        }

        public static readonly int CatalogIndex = 0;
        public static readonly int SchemaIndex = 1;
        public static readonly int ProcedureNameIndex = 2;
        public static readonly int DescriptionIndex = 3;
        public static readonly int ProcedureTypeIndex = 4;
        public static readonly int SpecificNameIndex = 5;
        public static readonly int IsEvdeFenProvidedIndex = 6;
        public static readonly int StoredProcedureTypeIndex = 7;
        public static readonly int ProcedureKindIndex = 8;
        public static readonly int IncludeFunctionsIndex = 9;
    }
}
