/*
 * Generates a schema file for an SAP RFC function by making two calls through the action context
 * and then writing the results as script text. The first call asks RFC_GET_FUNCTION_INTERFACE for
 * the requested function's parameters. CopyInterface sorts those parameters into import
 * parameters, input tables, scalar outputs and table parameters, which are held in fields. The
 * table names gathered from those groups are added to the input row for a second
 * GetFieldInfoFunction call. CopyFieldInfo then fills in lengths and types and expands each table
 * into per-field columns. The sorted columns become an rsb:info block, followed by a GET script
 * that calls sapadoExecuteFunction.
 */
using System;

namespace SapConnector
{
    internal class FunctionSchemaWriter : SapValueFormatter, IOperation, IHeaderApplier
    {
        /// <summary>
        /// Columns built from the fields of input table parameters. CopyFieldInfo adds one copy of
        /// each field for every input parameter that uses the table, and sets Domain to that
        /// parameter's name.
        /// </summary>
        private CookieList inputTableFields = new CookieList();
        /// <summary>
        /// Scalar export parameters from the interface pass, plus per-field copies for each table
        /// parameter that is kept. Its count feeds the Columns output.
        /// </summary>
        private CookieList outputFields = new CookieList();
        /// <summary>
        /// Maps a TABNAME value to the list of table parameters typed by it. Its keys are added as
        /// Tables# values for the field-info call.
        /// </summary>
        private NameValueStore tableParameters = new NameValueStore();
        /// <summary>
        /// Import parameters keyed by their FIELDNAME value. Each one carries its TABNAME in
        /// Comment so that the field-info pass can match it.
        /// </summary>
        private NameValueStore importParameters = new NameValueStore();
        /// <summary>
        /// Maps a TABNAME value to the import parameters whose EXID is "u" and whose FIELDNAME is
        /// empty.
        /// </summary>
        private NameValueStore inputTableParameters = new NameValueStore();
        /// <summary>
        /// Upper-cased table parameter names from the ReturnTables input. When the list is empty,
        /// CopyInterface and the table-name loop apply no name filter.
        /// </summary>
        private CookieList returnTables = new CookieList();
        /// <summary>
        /// Rows that ApplyHeader collects. The list is cleared before each of the two calls, so it
        /// holds the rows of one pass at a time.
        /// </summary>
        private CookieList rows = new CookieList();
        /// <summary>
        /// The value "View" produces an .rsd file with attr elements. Any other value produces an
        /// .rsb file with input and output elements.
        /// </summary>
        private string schemaType = "View";
        private ActionContext context;

        /// <summary>
        /// Returns fixed rsb:info text that describes this operation's inputs and outputs. It does
        /// not depend on any state.
        /// </summary>
        public string GetDescription()
        {
            TextBuffer sb = new TextBuffer();
            sb.Sy("<rsb:info                     \tdesc='Creates the schema for the tables specified at location.'>");
            sb.Sy("<input name='Function'         desc='The name of the function to create the schemas for.' required='true' />");
            sb.Sy("<input name='FunctionDescription' desc='An optional description of the function.'/>");
            sb.Sy("<input name='ReturnTables'     desc='A comma separated list of tables that should be returned.' default='*'/>");
            sb.Sy("<input name='SchemaType'       desc='The type of schema to generate.' default='View' values='View,Stored Procedure'/>");
            sb.Sy("<output name='Result' \t\t\t    desc='Success or Failure.'/>");
            sb.Sy("<output name='SchemaFile' \t\t  desc='The generated schema file.'/>");
            sb.Sy("<output name='Columns' \t\t    desc='The number of columns found.'/>");
            sb.Sy("</rsb:info>");
            return sb.ToString();
        }

        public void Generate(ActionContext actionContext)
        {
            this.context = actionContext;
            IAttributeRow input = actionContext.HH();
            HttpUtil.J(actionContext.Ha(), input, false);
            ConnectionAttributes.CopyConnectionAttributes(actionContext, input);
            string function = actionContext.Sr("function");
            // Replacing Function with the interface-reading RFC means the first call reads the
            // requested function's parameter list instead of executing that function.
            input.SetAttr("Function", "RFC_GET_FUNCTION_INTERFACE");
            input.SetAttr("param:FUNCNAME", function);
            input.SetAttr("param:NONE_UNICODE_LENGTH", "X");
            // Reset here so that scalar outputs from a previous call on this instance are not
            // mixed in.
            this.outputFields = new CookieList();
            string location = ConnectionAttributes.GetLocation(actionContext);
            // The location is checked before any SAP call, so a missing Location ends the
            // operation without any round trip.
            if (HttpUtil.AK(location))
            {
                throw MessageCatalog.CreateException("Create Function Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
            }
            this.rows.Clear();
            ((IOperationRunner)actionContext).jb(new RfcFunctionCaller(), input, this);
            if (!HttpUtil.AK(this.context.Sr("returntables")))
            {
                // Each entry is upper-cased and added. An entry equal to "*" clears the list and
                // stops the loop. For example, "items,*" first adds ITEMS and then clears the
                // list, which means no filter.
                string[] tables = HttpUtil.Yp(this.context.Sr("returntables"), ",");
                for (int index = 0; index < tables.Length; ++index)
                {
                    if (tables[index].Equals("*"))
                    {
                        this.returnTables.Clear();
                        break;
                    }
                    this.returnTables.Add(tables[index].ToUpper());
                }
            }
            // This must follow the ReturnTables parsing, because CopyInterface uses returnTables
            // to decide which table parameters to keep.
            this.CopyInterface(this.rows);
            // Tracks which table names have already been added to the input row, so each table is
            // requested only once for the field-info call.
            CookieList tableNames = new CookieList();
            KeyEnumerator keys = this.importParameters.e();
            while (keys.HX())
            {
                string key = (string)keys.Hk();
                SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)this.importParameters.w(key);
                if (!tableNames.Contains(parameter.Comment))
                {
                    input.SetAttr("Tables#", parameter.Comment);
                    tableNames.Add(parameter.Comment);
                }
            }
            keys = this.inputTableParameters.e();
            while (keys.HX())
            {
                string tableName = (string)keys.Hk();
                if (!tableNames.Contains(tableName))
                {
                    input.SetAttr("Tables#", tableName);
                    tableNames.Add(tableName);
                }
            }
            // A table is requested only when at least one of its parameters passes the
            // return-table filter. The break stops after the first match, because one match is
            // enough.
            keys = this.tableParameters.e();
            while (keys.HX())
            {
                string tableName = (string)keys.Hk();
                CookieList parameters = (CookieList)this.tableParameters.w(tableName);
                for (int i = 0; i < parameters.m(); ++i)
                {
                    SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)parameters.x(i);
                    if (!tableNames.Contains(tableName) && (this.returnTables.m() == 0 || this.returnTables.Contains(parameter.Name)))
                    {
                        input.SetAttr("Tables#", tableName);
                        tableNames.Add(tableName);
                        break;
                    }
                }
            }
            // Cleared so that the field-info pass sees only its own rows and not the interface
            // rows that were already consumed.
            this.rows.Clear();
            ((IOperationRunner)actionContext).jb(new GetFieldInfoFunction(), input, this);
            this.CopyFieldInfo(this.rows);
            // SchemaType is applied here, before Sort, because in View mode Sort compares names
            // prefixed with Domain. It also comes before the file extension is chosen.
            if (!HttpUtil.AK(actionContext.Sr("schematype")))
            {
                this.schemaType = actionContext.Sr("schematype");
            }
            this.outputFields = this.Sort(this.outputFields);
            this.inputTableFields = this.Sort(this.inputTableFields);
            string description = this.context.Sr("FunctionDescription");
            if (description == null || description.Equals(""))
            {
                description = "The SAP table for function " + function;
            }
            // Adds the path separator to Location when it is missing, so that the name of the
            // generated file does not run into the folder name.
            if (!location.EndsWith(PathHelper.P()))
            {
                location = location + PathHelper.P();
            }
            string title = HttpUtil.Am(function);
            if (title.StartsWith("_"))
            {
                title = StringUtil.m(title, 1);
            }
            // For example, function Z_GET_ITEMS in View mode gives a file name of title plus
            // ".rsd". In Stored Procedure mode the extension is ".rsb".
            string fileName = title + (this.schemaType.Equals("View") ? ".rsd" : ".rsb");
            string schemaFile = location + fileName;
            TextBuffer schema = new TextBuffer();
            schema.Sy("");
            schema.Sy("  <rsb:info title=\"" + title + "\" description=\"" + HttpUtil.AJ(description) + ".\">\r\n\r\n");
            // This fixed ID column is the extra 1 in the Columns count.
            schema.Sy("    <attr name='ID' xs:type='integer' columnsize='10' description='The index of the row.' readonly='true'/>\r\n");
            int importCount = 0;
            // importCount counts the import parameters as they are written. It is used both to
            // emit the Inputs header once and to compute Columns.
            for (keys = this.importParameters.e(); keys.HX(); ++importCount)
            {
                string key = (string)keys.Hk();
                SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)this.importParameters.w(key);
                if (importCount == 0)
                    schema.Sy("\r\n    <!-- Inputs -->\r\n");
                // The string starts by closing the previous attribute's quote, so it is spliced in
                // just before the final quote of the element.
                string other = "' other:datatype='" + parameter.DataElement + "' other:abaptype='" + parameter.AbapType;
                if (this.schemaType.Equals("View"))
                {
                    schema.Sy("    <attr name='INPUT_" + parameter.Name + "' xs:type='string' columnsize='" + parameter.DisplayLength + "' description='" + HttpUtil.AJ(HttpUtil.AK(parameter.Reference) ? parameter.Name : parameter.Reference) + other + "' readonly='false'/>\r\n");
                }
                else
                {
                    schema.Sy("    <input name='" + parameter.Name + "' description='" + HttpUtil.AJ(HttpUtil.AK(parameter.Reference) ? parameter.Name : parameter.Reference) + "'/>\r\n");
                }
            }
            for (int index = 0; index < this.inputTableFields.m(); ++index)
            {
                if (importCount == 0)
                    schema.Sy("\r\n    <!-- Inputs -->\r\n");
                SapValueFormatter.FieldDescriptor field = (SapValueFormatter.FieldDescriptor)this.inputTableFields.x(index);
                string columnSize = "";
                // For ABAP types C and N, the column size comes from LENG. For other string types
                // it comes from INTLEN. Numeric types also get a scale from GetPrecision. For
                // example, type C with LENG 10 gives columnsize='10'. Any other type gets no size.
                if (field.AbapType.Equals("C") || field.AbapType.Equals("N"))
                {
                    columnSize = "' columnsize='" + field.InternalLength;
                }
                else if (field.GetClrType().Equals("string"))
                {
                    columnSize = "' columnsize='" + field.DisplayLength;
                }
                else if ("int".Equals(field.GetClrType()) || "double".Equals(field.GetClrType()) || "decimal".Equals(field.GetClrType()))
                {
                    columnSize = "' columnsize='" + field.DisplayLength + "' scale='" + field.GetPrecision();
                }
                else
                {
                    columnSize = "";
                }
                string other = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.AbapType + "' other:fieldname='" + field.Name + "' other:tablename='" + field.Domain;
                if (this.schemaType.Equals("View"))
                {
                    // In View mode the name is INPUT_, then Domain, an underscore, the field name
                    // and "#". For example, parameter ITEMS with field MATNR becomes
                    // INPUT_ITEMS_MATNR#. When Domain is empty, only the field name is used.
                    schema.Sy("    <attr name='INPUT_" + (!HttpUtil.AK(field.Domain) ? field.Domain + "_" + field.Name : field.Name) + "#' xs:type='string' description='" + HttpUtil.AJ(HttpUtil.AK(field.Reference) ? field.Name : field.Reference) + "' readonly='false" + columnSize + other + "'/>\r\n");
                }
                else
                {
                    schema.Sy("    <output name='" + field.Name + "' description='" + HttpUtil.AJ(HttpUtil.AK(field.Reference) ? field.Name : field.Reference) + "' readonly='true'/>\r\n");
                }
            }
            // The Outputs comment is written only when there is at least one output column.
            if (this.outputFields.m() > 0)
                schema.Sy("\r\n    <!-- Outputs -->\r\n");
            for (int index = 0; index < this.outputFields.m(); ++index)
            {
                SapValueFormatter.FieldDescriptor field = (SapValueFormatter.FieldDescriptor)this.outputFields.x(index);
                string columnSize = "";
                if (field.AbapType.Equals("C") || field.AbapType.Equals("N"))
                {
                    columnSize = "' columnsize='" + field.InternalLength;
                }
                else if (field.GetClrType().Equals("string"))
                {
                    columnSize = "' columnsize='" + field.DisplayLength;
                }
                else if ("int".Equals(field.GetClrType()) || "double".Equals(field.GetClrType()) || "decimal".Equals(field.GetClrType()))
                {
                    columnSize = "' columnsize='" + field.DisplayLength + "' scale='" + field.GetPrecision();
                }
                else
                {
                    columnSize = "";
                }
                string other = "' other:datatype='" + field.DataElement + "' other:abaptype='" + field.AbapType + "' other:fieldname='" + field.Name + "' other:tablename='" + field.Domain;
                if (this.schemaType.Equals("View"))
                {
                    // Output columns in View mode use Domain_Name without a prefix. For example,
                    // table parameter RESULT with field MATNR becomes RESULT_MATNR, which keeps
                    // same-named fields from different tables apart.
                    schema.Sy("    <attr name='" + (!HttpUtil.AK(field.Domain) ? field.Domain + "_" + field.Name : field.Name) + "' xs:type='string' description='" + HttpUtil.AJ(HttpUtil.AK(field.Reference) ? field.Name : field.Reference) + "' readonly='true" + columnSize + other + "'/>\r\n");
                }
                else
                {
                    schema.Sy("    <output name='" + field.Name + "' description='" + HttpUtil.AJ(HttpUtil.AK(field.Reference) ? field.Name : field.Reference) + "' readonly='true'/>\r\n");
                }
            }
            schema.Sy("  </rsb:info>\r\n\r\n\r\n\r\n");
            schema.Sy("<rsb:script method='GET'>\r\n");
            schema.Sy("  <rsb:set attr='function' value='" + function + "'/>\r\n");
            // Writes "*" when no ReturnTables value was given. This lets the generated script
            // request every table, matching the empty-filter rule used here.
            schema.Sy("  <rsb:set attr='returntables' value='" + (HttpUtil.AK(this.context.Sr("returntables")) ? "*" : HttpUtil.AJ(this.context.Sr("returntables"))) + "'/>\r\n");
            schema.Sy("  <rsb:set attr='schematype' value='" + this.schemaType + "'/>\r\n");
            schema.Sy("  <rsb:call op='sapadoExecuteFunction'>\r\n");
            schema.Sy("    <rsb:push/>\r\n");
            schema.Sy("  </rsb:call>\r\n");
            schema.Sy("</rsb:script>\r\n\r\n\r\n");
            schema.Sy("</rsb:script>");
            HttpUtil.G(this.context, schema.ToString(), fileName, false);
            this.context.au("result", "success");
            this.context.au("schemafile", schemaFile);
            // Counts output columns, import parameters and the ID column. Input-table columns are
            // not counted. For example, 5 outputs and 2 imports give "8".
            this.context.au("columns", (this.outputFields.m() + importCount + 1).ToString());
            this.context.aD("Schema: " + function + (this.schemaType.Equals("View") ? ".rsd" : ".rsb"), "The schema " + schemaFile + " was created.");
        }

        /// <summary>
        /// Buffers each row that is delivered during a call. Generate reads the buffer after the
        /// call returns.
        /// </summary>
        public void ApplyHeader(IAttributeRow row)
        {
            this.rows.Add(row);
        }

        /// <summary>
        /// This function will copy our data set relevant information into our own data structures.
        /// </summary>
        private void CopyInterface(CookieList interfaceRows)
        {
            // Each row holds parallel Name and Value attributes. The inner loop reads the Value at
            // the same index as each recognised Name. If a Name repeats, the last value wins.
            for (int index = 0; index < interfaceRows.m(); ++index)
            {
                IAttributeRow row = (IAttributeRow)interfaceRows.x(index);
                SapValueFormatter.FieldDescriptor parameter = new SapValueFormatter.FieldDescriptor();
                // The default is empty, so a row without PARAMCLASS matches none of the class
                // branches and is dropped.
                string paramClass = "";
                for (int index1 = 0; index1 < row.GetAttrCount("Name"); ++index1)
                {
                    string attr = row.GetAttr("Name", index1);
                    if (attr.Equals("PARAMCLASS"))
                    {
                        paramClass = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("PARAMETER"))
                    {
                        parameter.Name = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("FIELDNAME"))
                    {
                        parameter.Title = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("TABNAME"))
                    {
                        parameter.Comment = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("EXID"))
                    {
                        parameter.AbapType = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("DECIMALS"))
                    {
                        parameter.Length = row.GetAttr("Value", index1);
                    }
                    if (attr.Equals("INTLENGTH"))
                    {
                        parameter.DisplayLength = HttpUtil.Av(row.GetAttr("Value", index1));
                    }
                    if (attr.Equals("PARAMTEXT"))
                    {
                        parameter.Reference = row.GetAttr("Value", index1);
                    }
                }
                // Class "I" rows with a FIELDNAME are scalar imports, keyed by that name. Class
                // "I" rows without one are kept only when EXID is "u", and they are grouped by
                // TABNAME as input tables.
                if (paramClass.Equals("I"))
                {
                    if (!HttpUtil.AK(parameter.Title))
                    {
                        this.importParameters.J(parameter.Title, parameter);
                    }
                    else
                    {
                        if (parameter.AbapType.Equals("u"))
                        {
                            CookieList list = new CookieList();
                            if (this.inputTableParameters.ContainsKey(parameter.Comment))
                                list = (CookieList)this.inputTableParameters.w(parameter.Comment);
                            else
                                this.inputTableParameters.J(parameter.Comment, list);
                            list.Add(parameter);
                        }
                    }
                }
                else if (paramClass.Equals("E") && !parameter.AbapType.Equals("v") && !parameter.AbapType.Equals("u") && !parameter.AbapType.Equals("h"))
                {
                    // Class "E" rows whose EXID is not v, u or h are treated as scalar outputs.
                    this.outputFields.Add(parameter);
                }
                else if ((paramClass.Equals("T") || paramClass.Equals("E")) && ((((!parameter.Name.Equals("RETURN") && this.schemaType.Equals("View")) || this.schemaType.Equals("Stored Procedure")) && this.returnTables.m() == 0) || this.returnTables.Contains(parameter.Name)) && (parameter.AbapType.Equals("u") || parameter.AbapType.Equals("v") || parameter.AbapType.Equals("h")))
                {
                    // Class "T" rows, and class "E" rows with EXID u, v or h, are kept as table
                    // parameters. With an empty filter, View mode drops RETURN and Stored
                    // Procedure mode keeps every such row. With a non-empty filter, only the
                    // listed names are kept.
                    CookieList list = new CookieList();
                    if (this.tableParameters.ContainsKey(parameter.Comment))
                        list = (CookieList)this.tableParameters.w(parameter.Comment);
                    else
                        this.tableParameters.J(parameter.Comment, list);
                    list.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Each field-info row describes one field of a requested table. It is used to complete
        /// matching import parameters and to expand input tables and table parameters into columns.
        /// </summary>
        private void CopyFieldInfo(CookieList fieldRows)
        {
            for (int index1 = 0; index1 < fieldRows.m(); ++index1)
            {
                IAttributeRow row = (IAttributeRow)fieldRows.x(index1);
                SapValueFormatter.FieldDescriptor field = new SapValueFormatter.FieldDescriptor();
                int index2 = 0;
                while (index2 < row.GetAttrCount("Name"))
                {
                    if ("FIELDNAME".Equals(row.GetAttr("Name", index2)))
                    {
                        // The field name passes through StripInvalidChars before it is used as a
                        // key and as part of column names.
                        field.Name = SapValueFormatter.StripInvalidChars(row.GetAttr("Value", index2));
                    }
                    if ("INTLEN".Equals(row.GetAttr("Name", index2)))
                    {
                        field.DisplayLength = HttpUtil.Av(row.GetAttr("Value", index2));
                    }
                    if ("LENG".Equals(row.GetAttr("Name", index2)))
                    {
                        field.InternalLength = HttpUtil.Av(row.GetAttr("Value", index2));
                    }
                    if ("INTTYPE".Equals(row.GetAttr("Name", index2)))
                    {
                        field.AbapType = row.GetAttr("Value", index2);
                    }
                    if ("DATATYPE".Equals(row.GetAttr("Name", index2)))
                    {
                        field.DataElement = row.GetAttr("Value", index2);
                    }
                    if ("FIELDTEXT".Equals(row.GetAttr("Name", index2)))
                    {
                        field.Reference = row.GetAttr("Value", index2);
                    }
                    if ("DECIMALS".Equals(row.GetAttr("Name", index2)))
                    {
                        field.Length = row.GetAttr("Value", index2);
                    }
                    if ("TABNAME".Equals(row.GetAttr("Name", index2)))
                    {
                        field.Comment = row.GetAttr("Value", index2);
                    }
                    ++index2;
                }
                // An import parameter is updated only when its key matches the field name and the
                // field's TABNAME equals the row's Tables attribute.
                bool flag = false;
                if (this.importParameters.ContainsKey(field.Name))
                {
                    if (field.Comment.Equals(row.GetAttr("Tables")))
                        flag = true;
                }
                if (flag)
                {
                    SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)this.importParameters.w(field.Name);
                    parameter.DisplayLength = field.DisplayLength;
                    parameter.InternalLength = field.InternalLength;
                    parameter.Reference = field.Reference;
                    parameter.DataElement = field.DataElement;
                    parameter.Length = field.Length;
                }
                // Rows with an empty field name are skipped. Each input parameter typed by this
                // table gets its own copy of the field, with Domain set to the parameter's name.
                if (!HttpUtil.AK(field.Name) && this.inputTableParameters.ContainsKey(field.Comment))
                {
                    CookieList list = (CookieList)this.inputTableParameters.w(field.Comment);
                    for (int index3 = 0; index3 < list.m(); ++index3)
                    {
                        SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)list.e(index3);
                        SapValueFormatter.FieldDescriptor copy = new SapValueFormatter.FieldDescriptor();
                        field.CopyTo(copy);
                        copy.Domain = parameter.Name;
                        this.inputTableFields.Add(copy);
                    }
                }
                // Same expansion for table parameters. For example, two parameters typed by one
                // table yield two copies of each field, one per Domain, in outputFields.
                if (!HttpUtil.AK(field.Name) && this.tableParameters.ContainsKey(field.Comment))
                {
                    CookieList list = (CookieList)this.tableParameters.w(field.Comment);
                    for (int index3 = 0; index3 < list.m(); ++index3)
                    {
                        SapValueFormatter.FieldDescriptor parameter = (SapValueFormatter.FieldDescriptor)list.e(index3);
                        SapValueFormatter.FieldDescriptor copy = new SapValueFormatter.FieldDescriptor();
                        field.CopyTo(copy);
                        copy.Domain = parameter.Name;
                        this.outputFields.Add(copy);
                    }
                }
            }
        }

        /// <summary>
        /// This is an insertion sort that returns a new list. Each field goes before the first
        /// existing entry whose name compares greater. For example, B, A, C becomes [B], then
        /// [A,B], then [A,B,C].
        /// </summary>
        private CookieList Sort(CookieList fields)
        {
            CookieList sorted = new CookieList();
            for (int index1 = 0; index1 < fields.m(); ++index1)
            {
                SapValueFormatter.FieldDescriptor field = (SapValueFormatter.FieldDescriptor)fields.x(index1);
                bool inserted = false;
                for (int index2 = 0; index2 < sorted.m(); ++index2)
                {
                    SapValueFormatter.FieldDescriptor current = (SapValueFormatter.FieldDescriptor)sorted.x(index2);
                    string name1 = field.Name;
                    string name2 = current.Name;
                    if (this.schemaType.Equals("View"))
                    {
                        name1 = !HttpUtil.AK(field.Domain) ? field.Domain + "_" + field.Name : field.Name;
                        name2 = !HttpUtil.AK(current.Domain) ? current.Domain + "_" + current.Name : current.Name;
                    }
                    // Because the comparison is a strict less-than, fields with equal names keep
                    // their input order after any earlier equals.
                    if (name1.CompareTo(name2) < 0)
                    {
                        sorted.G(field, index2);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                    sorted.Add(field);
            }
            return sorted;
        }
    }
}
