/*
 * Exposes the connection's functions as a schema rowset named sys_functions. Initialize fills a
 * fixed array of seven column definitions, each stored at the slot given by its index constant,
 * and then calls the base initialization. BuildRows reads the catalog, schema and function name
 * restrictions from the query node and asks the connection for matching functions. It turns each
 * function into a row laid out over the built-in columns plus any customized columns from the
 * source.
 */
using System;
using System.Data.Odbc;
namespace QueryRewriting
{
    internal sealed class FunctionsSchema : SchemaRowsetBase {
        public FunctionsSchema() : base("sys_functions")
        {
        }

        /// <summary>
        /// Builds the collection of SchemaColumns supported by the functions schema rowset.
        /// </summary>
        public override void Initialize()
        {
            // The array length must cover every index constant below (0 through 6), so adding a
            // column means growing this length and adding a constant.
            Columns = new ColumnInfo2[7];

            this.Columns[FunctionCatalogIndex]   = CreateColumn(FunctionCatalogIndex,  "CatalogName", 255);
            this.Columns[FunctionSchemaIndex]  = CreateColumn(FunctionSchemaIndex,      "SchemaName", 255);
            this.Columns[FunctionNameIndex] = CreateColumn(FunctionNameIndex, "FunctionName", 255);
            this.Columns[FunctionDescriptionIndex]  = CreateColumn(FunctionDescriptionIndex,       "Description", 512);
            this.Columns[FunctionTypeIndex]   = CreateColumn(FunctionTypeIndex, "FunctionType", 512);
            this.Columns[FunctionSpecificNameIndex]  = CreateColumn(FunctionSpecificNameIndex,       "SpecificName", 255);
            this.Columns[FunctionKindIndex]  = CreateBooleanColumn(FunctionKindIndex, "FunctionKind");

            base.Initialize();
        }

        /// <summary>
        /// Returns the same OptionKey.Procedures identifier that ProceduresSchema returns.
        /// </summary>
        protected internal override OptionKey? GetSchemaId() {
            OptionKey? schemaId = OptionKey.Procedures;
            return schemaId;
        }

        /// <summary>
        /// Gets the functions of the connection.
        /// </summary>
        public override ResultList<ResultRow> BuildRows(IQuerySource source, ColumnSetNode node, BindParameterList parameters)
        {
            // The source is cast to ConnectionAdapter without a type check, so BuildRows needs a
            // source of that type whose connection is a Connection; any other source raises an
            // InvalidCastException here.
            Connection connection = (Connection)((ConnectionAdapter)source).GetConnection();

            string catalog = ResolveName(node, "CatalogName", parameters);
            string schema = ResolveName(node, "SchemaName", parameters);
            string functionName = ResolveName(node, "FunctionName", parameters);
            ConnectionFlags flags = new ConnectionFlags();
            // Two of the flags come from connection options and default to true when those options
            // are not set. The other three are fixed values.
            flags.Rebuild = connection.GetBoolOptionOr(OptionKey.IncludeStoredProcedures, true);
            flags.Refresh = false;
            flags.Disposed = true;
            flags.Suspended = connection.GetBoolOptionOr(OptionKey.IncludeUserProcedures, true);
            flags.Strict = true;
            ProcedureInfo[] functions = null;
            try
            {
                functions = connection.GetFunctions(catalog, schema, functionName, flags);
            }
            catch(Exception ex)
            {
                // When IsIgnorableError returns true, the exception propagates unchanged.
                // Otherwise it is swallowed, functions stays null, and the method returns an empty
                // list below.
                bool rethrow = IsIgnorableError(source, ex);
                if(rethrow)
                {
                    throw;
                }
            }
            bool empty = functions == null;
            if(empty)
            {
                return new ResultList<ResultRow>();
            }
            ResultList<ResultRow> block = new ResultList<ResultRow>();

            // Custom columns from the source are appended to the built-in ones, and the layout is
            // built once and shared by every row in the loop.
            XmlNodeBase[] customColumns = GetCustomizedColumns(source);
            ColumnInfo2[] columns = MergeColumns(this.Columns, customColumns);
            RowLayout layout = BuildColumnIndex(columns);
            for(int i = 0; i < functions.Length; i++)
            {
                ProcedureInfo function = functions[i];
                RowValues values = new RowValues(columns.Length);
                values.SetSize(columns.Length);
                // A function whose FunctionKind text is null or empty gets the text "1", produced
                // by String.Concat(1), instead.
                string kind = function.ResolveText("FunctionKind");
                if(StringUtil2.IsNullOrEmpty(kind))
                {
                    kind = String.Concat(1);
                }
                // Values go into the fixed slots by index constant. Slots after index 6 are filled
                // by FillCustomValues from the customized columns.
                values.SetValue(FunctionCatalogIndex,   function.GetCatalogName());
                values.SetValue(FunctionSchemaIndex,  function.GetSchemaName());
                values.SetValue(FunctionNameIndex, function.GetName());
                values.SetValue(FunctionDescriptionIndex,  function.GetDescription());
                values.SetValue(FunctionTypeIndex,   function.GetProcedureType());
                values.SetValue(FunctionSpecificNameIndex,  function.GetSpecificName());
                values.SetValue(FunctionKindIndex,  kind);

                FillCustomValues(customColumns, values, function);
                ResultRow row = new RowResult(new ResultSource("", new RowSource(false, layout, values, null)), true);
                block.Add(row);
            }
            return block;
        }

        public static readonly int FunctionCatalogIndex = 0;
        public static readonly int FunctionSchemaIndex = 1;
        public static readonly int FunctionNameIndex = 2;
        public static readonly int FunctionDescriptionIndex = 3;
        public static readonly int FunctionTypeIndex = 4;
        public static readonly int FunctionSpecificNameIndex = 5;
        public static readonly int FunctionKindIndex = 6;
    }
}
