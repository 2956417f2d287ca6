/*
 * Builds sys_procedures rows. ReadRows fetches procedures that match single catalog, schema and
 * name filters. When IncludeFunctions is true, it also fetches functions with the same filters,
 * merges both lists, sorts them and uses the merged list instead. Each routine is checked against
 * the ProcedureType and StoredProcedureType filters and written as a row with its names, types,
 * specific name and two attributes. Procedure and function fetch failures are handled separately,
 * so either one can still supply rows when the other fails.
 */
using System;

namespace Archiving
{
    internal sealed class ProceduresRowset : SchemaRowsetBase
    {
        public ProceduresRowset() : base("sys_procedures")
        {
        }
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int ProcedureNameColumn = 2;
        public static readonly int DescriptionColumn = 3;
        public static readonly int ProcedureTypeColumn = 4;
        public static readonly int SpecificNameColumn = 5;
        public static readonly int IsEvdeFenProvidedColumn = 6;
        public static readonly int StoredProcedureTypeColumn = 7;
        /// <summary>
        /// ReadRows reads IncludeFunctions only as a filter value and never writes this cell.
        /// </summary>
        public static readonly int IncludeFunctionsColumn = 8;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[9];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "ProcedureName", 255);
            columns[3] = this.DefineStringColumn(3, "Description", 512);
            columns[4] = this.DefineStringColumn(4, "ProcedureType", 512);
            columns[5] = this.DefineStringColumn(5, "SpecificName", 255);
            columns[6] = this.DefineBoolColumn(6, "IsEvdeFenProvided");
            columns[7] = this.DefineStringColumn(7, "StoredProcedureType", 255);
            columns[8] = DefineIntColumn(8, "IncludeFunctions", true);
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            ContextKey? kind = ContextKey.SysProcedures;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            string catalogName = this.GetFilterValue(query, "CatalogName", parameters);
            string schemaName = this.GetFilterValue(query, "SchemaName", parameters);
            string procedureName = this.GetFilterValue(query, "ProcedureName", parameters);
            string procedureType = this.GetFilterValue(query, "ProcedureType", parameters);
            string storedProcedureType = this.GetFilterValue(query, "StoredProcedureType", parameters);
            // Falls back to false, so functions are merged in only when the query asks for them.
            bool includeFunctions = StringUtil.ParseBool(this.GetFilterValue(query, "IncludeFunctions", parameters), false);
            var procedureOptions = new ProcedureOptions();
            procedureOptions.UseCache = connection.GetBoolSettingOr(ContextKey.CacheMetadata, true);
            procedureOptions.ForceRefresh = false;
            procedureOptions.IncludeExtendedInfo = true;
            // System procedures are included according to the shared default settings, with true
            // as the fallback, not according to this connection.
            procedureOptions.IncludeSystemProcedures = ConnectorSetup.DefaultSettings.GetBoolOrDefault(ContextKey.IncludeSystemProcedures, true);
            ProcedureInfo[] procedures = null;
            try
            {
                procedures = connection.GetProcedures(catalogName, schemaName, procedureName, procedureOptions);
            }
            catch (Exception ex)
            {
                if (!HandleError(context, ex))
                {
                    throw;
                }
            }

            if (includeFunctions)
            {
                var functionOptions = new RoutineOptions();
                functionOptions.UseCache = connection.GetBoolSettingOr(ContextKey.CacheMetadata, true);
                functionOptions.ForceRefresh = false;
                functionOptions.IncludeExtendedInfo = true;
                functionOptions.IncludeSystemRoutines = ConnectorSetup.DefaultSettings.GetBoolOrDefault(ContextKey.IncludeSystemProcedures, true);
                ProcedureInfo[] functions = null;
                try
                {
                    // Functions use the procedure name filter, so the same name pattern applies to
                    // both kinds of routine.
                    functions = connection.GetFunctions(catalogName, schemaName, procedureName, functionOptions);
                }
                catch (Exception ex)
                {
                    if (!HandleError(context, ex))
                    {
                        throw;
                    }
                }

                var combined = new ProcedureCollection();
                // Only non-empty arrays are added. If both are null or empty, combined stays empty
                // and procedures keeps its fetched value, which may be null.
                if (procedures != null && procedures.Length > 0)
                {
                    combined.AddRange(procedures);
                }

                if (functions != null && functions.Length > 0)
                {
                    combined.AddRange(functions);
                }

                if (!combined.IsEmpty())
                {
                    // Sorting happens only on the merged list; without IncludeFunctions the
                    // procedures keep the order the connection returned.
                    combined.Sort();
                    procedures = combined.GetAllProcedures();
                }
            }

            // Null remains when the procedure fetch failed and was handled, and no functions
            // replaced it.
            if (procedures == null)
            {
                var emptyRows = new ItemList2<IConfigSource>();
                return emptyRows;
            }

            var rows = new ItemList2<IConfigSource>();
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            for (int index = 0; index < procedures.Length; index = index + 1)
            {
                ProcedureInfo procedure = procedures[index];
                CookieCollection values = new CookieCollection(resultColumns.Length);
                values.Resize(resultColumns.Length);
                // A filter that is null is not applied. Otherwise ContainsItem must find the
                // routine's procedure type in the ProcedureType filter, and its
                // StoredProcedureType attribute in that filter. A skipped routine just discards
                // the value store made above.
                if (procedureType != null && !StringUtil.ContainsItem(procedureType, procedure.GetProcedureType()) || storedProcedureType != null && !StringUtil.ContainsItem(storedProcedureType, procedure.GetAttribute("StoredProcedureType")))
                {
                    continue;
                }

                values.SetValue(CatalogNameColumn, procedure.GetCatalogName());
                values.SetValue(SchemaNameColumn, procedure.GetSchemaName());
                values.SetValue(ProcedureNameColumn, procedure.GetName());
                values.SetValue(DescriptionColumn, procedure.GetDescription());
                values.SetValue(ProcedureTypeColumn, procedure.GetProcedureType());
                // When no specific name is reported, the plain name is used instead, so this cell
                // is never left empty by a missing specific name.
                string specificName = procedure.GetSpecificName();
                if (specificName == null)
                {
                    specificName = procedure.GetName();
                }

                values.SetValue(SpecificNameColumn, specificName);
                // A missing IsEvdeFenProvided attribute reports as false.
                bool providedByDriver = StringUtil.ParseBool(procedure.GetAttribute("IsEvdeFenProvided"), false);
                values.SetValue(IsEvdeFenProvidedColumn, (providedByDriver ? "true" : "false"));
                // The attribute is written as returned, which may be null.
                values.SetValue(StoredProcedureTypeColumn, procedure.GetAttribute("StoredProcedureType"));
                FillExtraColumns(extraColumns, values, procedure);
                IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }
}
