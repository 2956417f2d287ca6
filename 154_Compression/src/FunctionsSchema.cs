/*
 * Serves the functions schema table. ReadRows takes exact catalog, schema and function name
 * restrictions, asks the driver connection for matching functions, and turns each one into a row
 * laid out by InitializeColumns through the Func*Index positions. Reference columns from the
 * handle are appended after the six fixed columns and filled for each function.
 */
using System;

namespace Compression
{
    internal sealed class FunctionsSchema : SchemaTableBase
    {
        public FunctionsSchema() : base("sys_functions")
        {
        }

        public override void InitializeColumns()
        {
            // Six slots, matching the Func*Index positions 0 to 5.
            this.Columns = new ColumnInfo[6];
            this.Columns[FuncCatalogIndex] = this.CreateVarcharColumn(FuncCatalogIndex, "CatalogName", 255);
            this.Columns[FuncSchemaIndex] = this.CreateVarcharColumn(FuncSchemaIndex, "SchemaName", 255);
            this.Columns[FuncNameIndex] = this.CreateVarcharColumn(FuncNameIndex, "FunctionName", 255);
            this.Columns[FuncDescriptionIndex] = this.CreateVarcharColumn(FuncDescriptionIndex, "Description", 512);
            this.Columns[FuncTypeIndex] = this.CreateIntegerColumn(FuncTypeIndex, "FunctionType");
            this.Columns[FuncSpecificNameIndex] = this.CreateVarcharColumn(FuncSpecificNameIndex, "SpecificName", 255);
            base.InitializeColumns();
        }

        /// <summary>
        /// Reports the same table id, SystemRoutines, as ProceduresSchema.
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
            string functionName = this.ResolveExactName(restrictions, "FunctionName", context);

            // IncludeCustom comes from a connection property and IncludeExtended from
            // provider-wide settings, both with a fallback of true; descriptions are always
            // requested and Refresh is off.
            FunctionRequest request = new FunctionRequest();
            request.IncludeCustom = connection.GetBooleanProperty(ColumnKind.IncludeCustomRoutines, true);
            request.Refresh = false;
            request.IncludeDescriptions = true;
            request.IncludeExtended = ProcedureRegistry.ProviderSettings.GetBoolean(ColumnKind.ExtendedRoutineInfo, true);

            ProcedureInfo[] functions = null;
            try
            {
                functions = connection.GetFunctions(catalog, schema, functionName, request);
            }
            catch (Exception ex)
            {
                // When HandleException returns false the error is swallowed and functions stays
                // null, so an empty list is returned.
                if (this.HandleException(handle, ex))
                {
                    throw;
                }
            }

            if (functions == null)
            {
                return new RowList<BatchResponse>();
            }

            RowList<BatchResponse> rows = new RowList<BatchResponse>();
            ColumnSpec[] references = this.ReadReferences(handle);
            ColumnInfo[] columns = this.AppendReferenceColumns(this.Columns, references);
            ColumnSchema columnSchema = this.BuildColumnIndex(columns);
            for (int index = 0; index < functions.Length; index++)
            {
                ProcedureInfo function = functions[index];
                BatchPartList values = new BatchPartList(columns.Length);
                values.SetCount(columns.Length);
                values.SetValue(FuncCatalogIndex, function.GetCatalog());
                values.SetValue(FuncSchemaIndex, function.GetSchema());
                values.SetValue(FuncNameIndex, function.GetName());
                values.SetValue(FuncDescriptionIndex, function.GetDescription());
                // FunctionType is the fixed text "1" for every row, whatever the function object
                // holds.
                values.SetValue(FuncTypeIndex, "1");
                values.SetValue(FuncSpecificNameIndex, function.GetSpecificName());
                // Reference column values come from the same function once the fixed slots are
                // set.
                this.FillValues(references, values, function);
                BatchResponse row = new RowResult(new RowData("", new RowMetadata(false, columnSchema, values, null)), true);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Fixed column positions shared by InitializeColumns and ReadRows; each must stay below
        /// the six-slot array size.
        /// </summary>
        public static readonly int FuncCatalogIndex = 0;
        public static readonly int FuncSchemaIndex = 1;
        public static readonly int FuncNameIndex = 2;
        public static readonly int FuncDescriptionIndex = 3;
        public static readonly int FuncTypeIndex = 4;
        public static readonly int FuncSpecificNameIndex = 5;
    }
}
