/*
 * Builds sys_functions rows. ReadRows takes single catalog, schema and function name filters from
 * the query and asks the connection for matching functions. Caching comes from the CacheMetadata
 * setting, and whether system routines are included comes from the shared default settings. Each
 * function becomes one row with its names, description, specific name and a fixed function type.
 * DefineColumns fills the six-entry columns array that ReadRows merges with the extra columns to
 * form the header.
 */
using System;

namespace Archiving
{
    internal sealed class FunctionsRowset : SchemaRowsetBase
    {
        public FunctionsRowset() : base("sys_functions")
        {
        }
        /// <summary>
        /// Cell indexes used by ReadRows; they match the positions filled in DefineColumns, and
        /// extra columns follow index 5.
        /// </summary>
        public static readonly int CatalogNameColumn = 0;
        public static readonly int SchemaNameColumn = 1;
        public static readonly int FunctionNameColumn = 2;
        public static readonly int DescriptionColumn = 3;
        public static readonly int FunctionTypeColumn = 4;
        public static readonly int SpecificNameColumn = 5;

        public override void DefineColumns()
        {
            columns = new ColumnDefinition[6];
            columns[0] = this.DefineStringColumn(0, "CatalogName", 255);
            columns[1] = this.DefineStringColumn(1, "SchemaName", 255);
            columns[2] = this.DefineStringColumn(2, "FunctionName", 255);
            columns[3] = this.DefineStringColumn(3, "Description", 512);
            columns[4] = DefineIntColumn(4, "FunctionType");
            columns[5] = this.DefineStringColumn(5, "SpecificName", 255);
            base.DefineColumns();
        }

        protected internal override ContextKey? GetRowsetKind()
        {
            // Reports SysProcedures, the same kind that ProceduresRowset returns.
            ContextKey? kind = ContextKey.SysProcedures;
            return kind;
        }

        public override ItemList2<IConfigSource> ReadRows(ConnectionCore context, QueryBlock query, CommandParameterList parameters)
        {
            var connection = (EvdeFenConnection)((TranslatorBase)context).GetConnection();
            string catalogName = this.GetFilterValue(query, "CatalogName", parameters);
            string schemaName = this.GetFilterValue(query, "SchemaName", parameters);
            string functionName = this.GetFilterValue(query, "FunctionName", parameters);
            var options = new RoutineOptions();
            // CacheMetadata falls back to true when the connection does not set it.
            options.UseCache = connection.GetBoolSettingOr(ContextKey.CacheMetadata, true);
            options.ForceRefresh = false;
            options.IncludeExtendedInfo = true;
            // IncludeSystemProcedures is read from the static ConnectorSetup.DefaultSettings, not
            // from this connection, with true as the fallback.
            options.IncludeSystemRoutines = ConnectorSetup.DefaultSettings.GetBoolOrDefault(ContextKey.IncludeSystemProcedures, true);
            ProcedureInfo[] functions = null;
            try
            {
                // If HandleError accepts a failure, functions stays null and the check below
                // returns an empty list.
                functions = connection.GetFunctions(catalogName, schemaName, functionName, options);
            }
            catch (Exception ex)
            {
                if (!HandleError(context, ex))
                {
                    throw;
                }
            }

            if (functions == null)
            {
                var emptyRows = new ItemList2<IConfigSource>();
                return emptyRows;
            }

            var rows = new ItemList2<IConfigSource>();
            ColumnDefinition3[] extraColumns = this.GetExtraColumns(context);
            ColumnDefinition[] resultColumns = MergeColumns(columns, extraColumns);
            ConnectionSettings header = BuildResultColumns(resultColumns);
            // One row per returned function, in the order the connection returned them; there is
            // no further filtering here.
            for (int index = 0; index < functions.Length; index = index + 1)
            {
                ProcedureInfo function = functions[index];
                CookieCollection values = new CookieCollection(resultColumns.Length);
                values.Resize(resultColumns.Length);
                values.SetValue(CatalogNameColumn, function.GetCatalogName());
                values.SetValue(SchemaNameColumn, function.GetSchemaName());
                values.SetValue(FunctionNameColumn, function.GetName());
                values.SetValue(DescriptionColumn, function.GetDescription());
                // Every row gets the constant "1" as its function type; no value is read from the
                // function for this cell.
                values.SetValue(FunctionTypeColumn, "1");
                values.SetValue(SpecificNameColumn, function.GetSpecificName());
                FillExtraColumns(extraColumns, values, function);
                IConfigSource row = new BatchItemImpl(new RowPayload("", new RowSettings(false, header, values, null)), true);
                rows.Add(row);
            }

            return rows;
        }
    }
}
