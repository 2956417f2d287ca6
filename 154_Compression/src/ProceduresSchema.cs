/*
 * Serves the procedures table. ReadRows resolves exact restrictions and fetches procedures from
 * the driver connection. When IncludeFunctions parses true, it also fetches functions under the
 * same name restriction and combines both lists through ProcedureMerger. The resulting entries are
 * filtered by ProcedureType and by the StoredProcedureType attribute, both compared ignoring case,
 * and each entry that passes fills the slots named by the Proc*Index fields plus any appended
 * reference columns. Errors in either fetch go to HandleException, which either rethrows or lets
 * the method continue with whatever list it holds.
 */
using System;

namespace Compression
{
    internal sealed class ProceduresSchema : SchemaTableBase
    {
        public ProceduresSchema() : base("sys_procedures")
        {
        }

        public override void InitializeColumns()
        {
            // Nine slots, matching the Proc*Index positions 0 to 8.
            this.Columns = new ColumnInfo[9];
            this.Columns[ProcCatalogIndex] = this.CreateVarcharColumn(ProcCatalogIndex, "CatalogName", 255);
            this.Columns[ProcSchemaIndex] = this.CreateVarcharColumn(ProcSchemaIndex, "SchemaName", 255);
            this.Columns[ProcNameIndex] = this.CreateVarcharColumn(ProcNameIndex, "ProcedureName", 255);
            this.Columns[ProcDescriptionIndex] = this.CreateVarcharColumn(ProcDescriptionIndex, "Description", 512);
            this.Columns[ProcTypeIndex] = this.CreateVarcharColumn(ProcTypeIndex, "ProcedureType", 512);
            this.Columns[ProcSpecificNameIndex] = this.CreateVarcharColumn(ProcSpecificNameIndex, "SpecificName", 255);
            this.Columns[ProcIsEvdeFenIndex] = this.CreateFlagColumn(ProcIsEvdeFenIndex, "IsEvdeFenProvided");
            this.Columns[ProcStoredTypeIndex] = this.CreateVarcharColumn(ProcStoredTypeIndex, "StoredProcedureType", 255);
            this.Columns[ProcIncludeFunctionsIndex] = this.CreateBooleanColumn(ProcIncludeFunctionsIndex, "IncludeFunctions", true);
            base.InitializeColumns();
        }

        /// <summary>
        /// Reports the same table id, SystemRoutines, as FunctionsSchema.
        /// </summary>
        protected internal override ColumnKind? GetTableId()
        {
            return ColumnKind.SystemRoutines;
        }

        public override RowList<BatchResponse> ReadRows(ConnectionHandle handle, SchemaRestrictions restrictions, SchemaContext context)
        {
            DriverConnection connection = (DriverConnection)((ConnectionWrapper)handle).GetDriverConnection();
            string catalog = this.ResolveExactName(restrictions, "CatalogName", context);
            string schema = this.ResolveExactName(restrictions, "SchemaName", context);
            string procedureName = this.ResolveExactName(restrictions, "ProcedureName", context);
            string procedureType = this.ResolveExactName(restrictions, "ProcedureType", context);
            string storedProcedureType = this.ResolveExactName(restrictions, "StoredProcedureType", context);
            // Functions are added only when the IncludeFunctions restriction parses as true, with
            // a fallback of false.
            bool includeFunctions = StringUtil.ParseBoolean(this.ResolveExactName(restrictions, "IncludeFunctions", context), false);

            ProcedureRequest procedureRequest = new ProcedureRequest();
            // IncludeCustom and IncludeExtended are read the same way as in the functions table,
            // each with a fallback of true.
            procedureRequest.IncludeCustom = connection.GetBooleanProperty(ColumnKind.IncludeCustomRoutines, true);
            procedureRequest.Refresh = false;
            procedureRequest.IncludeDescriptions = true;
            procedureRequest.IncludeExtended = ProcedureRegistry.ProviderSettings.GetBoolean(ColumnKind.ExtendedRoutineInfo, true);

            ProcedureInfo[] procedures = null;
            try
            {
                procedures = connection.GetProcedures(catalog, schema, procedureName, procedureRequest);
            }
            catch (Exception ex)
            {
                if (this.HandleException(handle, ex))
                {
                    throw;
                }
            }

            if (includeFunctions)
            {
                FunctionRequest functionRequest = new FunctionRequest();
                functionRequest.IncludeCustom = connection.GetBooleanProperty(ColumnKind.IncludeCustomRoutines, true);
                functionRequest.Refresh = false;
                functionRequest.IncludeDescriptions = true;
                functionRequest.IncludeExtended = ProcedureRegistry.ProviderSettings.GetBoolean(ColumnKind.ExtendedRoutineInfo, true);

                ProcedureInfo[] functions = null;
                try
                {
                    // The procedure name restriction also serves as the function name, so the same
                    // name filter applies to both lists.
                    functions = connection.GetFunctions(catalog, schema, procedureName, functionRequest);
                }
                catch (Exception ex)
                {
                    if (this.HandleException(handle, ex))
                    {
                        throw;
                    }
                }

                // The merger is given only non-empty lists, and procedures is replaced only when
                // something was added. If both lists are empty or null, the original procedures
                // value, which may be null, is kept. Example: procedures null and two functions
                // found gives procedures set to the merger's output for those two functions.
                ProcedureMerger merger = new ProcedureMerger();
                if (procedures != null && procedures.Length > 0)
                {
                    merger.Add(procedures);
                }
                if (functions != null && functions.Length > 0)
                {
                    merger.Add(functions);
                }
                if (!merger.IsEmpty())
                {
                    merger.Merge();
                    procedures = merger.ToArray();
                }
            }

            // A null value here means the procedure fetch yielded nothing and no merge took place.
            if (procedures == null)
            {
                return new RowList<BatchResponse>();
            }

            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < procedures.Length; index++)
            {
                ProcedureInfo procedure = procedures[index];
                BatchPartList values = new BatchPartList(columns.Length);
                values.SetCount(columns.Length);
                // A null restriction lets every entry through; otherwise the entry is skipped
                // unless the value matches ignoring case.
                if (procedureType != null && !StringUtil.EqualsIgnoreCase(procedureType, procedure.GetProcedureType()))
                {
                    continue;
                }
                // The stored procedure type is read from the entry's attribute, not from a typed
                // getter, and the same attribute fills its column below.
                if (storedProcedureType != null && !StringUtil.EqualsIgnoreCase(storedProcedureType, procedure.GetAttribute("StoredProcedureType")))
                {
                    continue;
                }
                values.SetValue(ProcCatalogIndex, procedure.GetCatalog());
                values.SetValue(ProcSchemaIndex, procedure.GetSchema());
                values.SetValue(ProcNameIndex, procedure.GetName());
                values.SetValue(ProcDescriptionIndex, procedure.GetDescription());
                values.SetValue(ProcTypeIndex, procedure.GetProcedureType());
                string specificName = procedure.GetSpecificName();
                // With no specific name, the plain name is written, so this column is filled
                // whenever the name is.
                if (specificName == null)
                {
                    specificName = procedure.GetName();
                }
                values.SetValue(ProcSpecificNameIndex, specificName);
                // The flag is written as the text "true" or "false", from the attribute parsed
                // with a fallback of false.
                bool isProvided = StringUtil.ParseBoolean(procedure.GetAttribute("IsEvdeFenProvided"), false);
                values.SetValue(ProcIsEvdeFenIndex, isProvided ? "true" : "false");
                values.SetValue(ProcStoredTypeIndex, procedure.GetAttribute("StoredProcedureType"));
                // Reference column values come from the same entry once the fixed slots are set.
                this.FillValues(references, values, procedure);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and ReadRows; each must stay below
        /// the nine-slot array size.
        /// </summary>
        public static readonly int ProcCatalogIndex = 0;
        public static readonly int ProcSchemaIndex = 1;
        public static readonly int ProcNameIndex = 2;
        public static readonly int ProcDescriptionIndex = 3;
        public static readonly int ProcTypeIndex = 4;
        public static readonly int ProcSpecificNameIndex = 5;
        public static readonly int ProcIsEvdeFenIndex = 6;
        public static readonly int ProcStoredTypeIndex = 7;
        public static readonly int ProcIncludeFunctionsIndex = 8;
    }
}
