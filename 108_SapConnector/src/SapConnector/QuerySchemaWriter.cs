/*
 * Generates an .rsd schema file for an SAP query by making two calls through the action context.
 * The currentOperation field tells ApplyHeader which call's rows it is receiving. The list-queries
 * call collects the available variant names into a comma-separated string. The query-info call
 * collects one QueryField per row. Generate then checks the requested variant against the
 * collected names. It writes output fields as read-only attr elements, the other fields as input
 * elements, then fixed Workspace, Variant and rows@next inputs, and a GET script that calls
 * sapadoExecuteQuery.
 */
using System;

namespace SapConnector
{
    internal class QuerySchemaWriter : IOperation, IHeaderApplier
    {
        /// <summary>
        /// QueryField entries in the order in which the query-info call delivered them. The same
        /// order is kept in the schema.
        /// </summary>
        private CookieList fields = new CookieList();
        private ActionContext context;
        /// <summary>
        /// Variant names joined with commas. This string is both the values list of the Variant
        /// input and the set used to validate the requested variant.
        /// </summary>
        private string variants = "";
        /// <summary>
        /// Must be set before each call, because ApplyHeader chooses its branch from this value.
        /// </summary>
        private string currentOperation = "";

        public string GetDescription()
        {
            TextBuffer sb = new TextBuffer();
            sb.Sy("<rsb:info                     \tdesc='Creates the schema for the tables at the location specified by the Location connection string property.'>");
            sb.Sy("<input name='TableName'        desc='The name of the table. If empty, the query is used.'/>");
            sb.Sy("<input name='Query'           \tdesc='The name of the query to create the schemas for.' required='true'/>");
            sb.Sy("<input name='UserGroup'        desc='The user group the group is associated with.' required='true' />");
            sb.Sy("<input name='QueryDescription' desc='An optional description of the table.'/>");
            sb.Sy("<input name='Variant'          desc='The default variant to use when calling the query.'/>");
            sb.Sy("<input name='Workspace'        desc='The workspace for the query.' default='Global' values='Global,Local'/>");
            sb.Sy("<output name='Result' \t\t\t    desc='Returns Success or Failure.'/>");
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
            string query = actionContext.Sr("query");
            string tableName = actionContext.Sr("tablename");
            // When TableName is not given, the query name is used. It determines the schema title
            // and the file name.
            if (HttpUtil.AK(tableName))
            {
                tableName = query;
            }
            string userGroup = actionContext.Sr("usergroup");
            // A '*' anywhere in the query name is rejected before any SAP call is made.
            if (query.IndexOf("*") > -1)
            {
                throw MessageCatalog.CreateException("Create Query Schema", "The query cannot contain a '*' when creating a schema for the query.", new object[0]);
            }
            string location = ConnectionAttributes.GetLocation(actionContext);
            if (HttpUtil.AK(location))
            {
                throw MessageCatalog.CreateException("Create Query Schema", "The Location connection property must be specified. The Location is the folder where schema files are created.", new object[0]);
            }
            // The order matters here. The variant list has to be filled before validation, and the
            // fields have to be filled before the columns are written.
            this.currentOperation = "sapListQueries";
            ((IOperationRunner)actionContext).jb(new ListQueriesFunction(), input, this);
            this.currentOperation = "sapGetQueryInfo";
            ((IOperationRunner)actionContext).jb(new GetQueryInfoFunction(), input, this);
            string description = this.context.Sr("QueryDescription");
            if (description == null || description.Equals(""))
            {
                description = "The SAP query " + query + ".";
            }
            string title = HttpUtil.Am(tableName);
            if (title.StartsWith("_"))
            {
                title = StringUtil.m(title, 1);
            }
            string fileName = title + ".rsd";
            string schemaFile = location + fileName;
            TextBuffer schema = new TextBuffer();
            schema.Sy("");
            schema.Sy("  <rsb:info title=\"" + title + "\" description=\"" + description + ".\">\n\n");
            schema.Sy("    <!--You may add to or remove from the columns below.-->\n");
            bool inputsStarted = false;
            for (int i = 0; i < this.fields.m(); ++i)
            {
                QuerySchemaWriter.QueryField field = (QuerySchemaWriter.QueryField)this.fields.x(i);
                string columnSize = "";
                string other = "";
                // columnsize is added only for a positive length, and the other attribute only
                // when the field has an input index.
                if (field.length > 0)
                {
                    columnSize = " columnsize='" + field.length + "'";
                }
                if (!HttpUtil.AK(field.inputIndex))
                {
                    other = " other='" + field.inputIndex + "'";
                }
                // Only fields whose FieldClass is "output" become read-only attr columns. Every
                // other class becomes an input element.
                if (field.fieldClass.Equals("output"))
                {
                    string scale = "";
                    // Only fields mapped to double get a scale, which is taken from FieldDecimals.
                    if (field.GetDataType().Equals("double"))
                    {
                        scale = " scale='" + field.decimals + "'";
                    }
                    schema.Sy("    <attr name='" + field.name + "' xs:type='" + field.GetDataType() + "'" + columnSize + scale + other + " description='" + System.Security.SecurityElement.Escape(field.description.Equals("") ? field.name : field.description) + "' readonly='true'/>\n");
                }
                else
                {
                    // A blank line is written once, before the first input, to separate inputs
                    // from the attr columns above.
                    if (!inputsStarted)
                    {
                        schema.Sy("\n");
                        inputsStarted = true;
                    }
                    schema.Sy("    <input name='" + field.name + "' xs:type='" + field.GetDataType() + "'" + columnSize + other + " description='" + System.Security.SecurityElement.Escape(field.description.Equals("") ? field.name : field.description) + "' readonly='true'/>\n");
                }
            }
            string variant = "";
            if (!HttpUtil.AK(actionContext.Sr("variant")))
            {
                variant = HttpUtil.AJ(actionContext.Sr("variant"));
            }
            // A requested variant is rejected when no variants were listed. It is also rejected
            // when it is not contained in the comma-joined list, in which case the error reports
            // the available variants.
            if (!HttpUtil.AK(variant) && HttpUtil.AK(this.variants))
            {
                throw MessageCatalog.CreateException("Create Query Schema", "A variant cannot not be specified for this query. There are no variants available for the query.", new object[0]);
            }
            if (!HttpUtil.AK(variant) && !this.variants.Contains(variant))
            {
                throw MessageCatalog.CreateException("Create Query Schema", "The specified variant is not available for this query. The available variants are the following: {0}.", new object[1]
                {
                    HttpUtil.An(this.variants)
                });
            }
            // The Workspace default is whatever value the request supplied.
            schema.Sy("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='" + actionContext.Sr("Workspace") + "'/>\n");
            // A default is written only when a variant was requested and passed validation.
            string variantDefault = !HttpUtil.AK(variant) ? " default='" + HttpUtil.AJ(actionContext.Sr("variant")) + "'" : "";
            schema.Sy("    <input name='Variant' xs:type='string' description='The variant for the query.' values='" + this.variants + "'" + variantDefault + "/>\n");
            // rows@next is a fixed input used to page through the query results.
            schema.Sy("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SAP.'/>\n");
            schema.Sy("  </rsb:info>\n\n");
            // usergroup is set inside the schema file but outside the GET script, before it.
            schema.Sy("  <rsb:set attr=\"usergroup\" value=\"" + userGroup + "\"/>");
            schema.Sy("  \n\n");
            schema.Sy("<rsb:script method='GET'>\n");
            schema.Sy("  <rsb:set attr=\"queryname\" value=\"" + query + "\"/>\n");
            schema.Sy("  <rsb:call op='sapadoExecuteQuery' out='outi'>\n");
            schema.Sy("    <rsb:push item='outi'/>\n");
            schema.Sy("  </rsb:call>\n");
            schema.Sy("\n</rsb:script>\n\n\n");
            schema.Sy("</rsb:script>");
            HttpUtil.G(this.context, schema.ToString(), schemaFile, false);
            this.context.au("result", "success");
            this.context.au("schemafile", schemaFile);
            this.context.aD("Schema: " + tableName + ".rsd", "The schema " + schemaFile + " was created.");
        }

        public void ApplyHeader(IAttributeRow row)
        {
            if (this.currentOperation.Equals("sapListQueries"))
            {
                // Variant names are appended with a comma separator, with no leading comma for the
                // first name.
                if (this.variants.Length > 0)
                    this.variants = this.variants + "," + HttpUtil.AJ(row.GetAttr("Variant"));
                else
                    this.variants = HttpUtil.AJ(row.GetAttr("Variant"));
            }
            else
            {
                QuerySchemaWriter.QueryField field = new QuerySchemaWriter.QueryField();
                field.description = row.GetAttr("FieldDescription");
                field.fieldClass = row.GetAttr("FieldClass");
                field.inputIndex = row.GetAttr("FieldInputIndex");
                // FieldApiName takes precedence over FieldName when both are present.
                if (!HttpUtil.AK(row.GetAttr("FieldApiName")))
                {
                    field.name = HttpUtil.Am(row.GetAttr("FieldApiName"));
                }
                else
                {
                    field.name = HttpUtil.Am(row.GetAttr("FieldName"));
                }
                // The SAP field type is mapped to a schema type once, when the field is stored.
                field.SetDataType(row.GetAttr("FieldType"));
                if (!HttpUtil.AK(row.GetAttr("FieldDecimals")))
                {
                    field.decimals = HttpUtil.Av(row.GetAttr("FieldDecimals"));
                }
                if (!HttpUtil.AK(row.GetAttr("FieldLength")))
                {
                    field.length = HttpUtil.Av(row.GetAttr("FieldLength"));
                }
                this.fields.Add(field);
            }
        }

        /// <summary>
        /// Holds one query field as read from a query-info row. Defaults are empty strings and
        /// zeros, so missing attributes leave these values in place.
        /// </summary>
        internal sealed class QueryField
        {
            public string description = "";
            public string name = "";
            public string fieldClass = "";
            public string inputIndex = "";
            public int length = 0;
            public int decimals = 0;
            private string dataType = "";

            public string GetDataType()
            {
                return this.dataType;
            }

            public void SetDataType(string type)
            {
                this.dataType = this.MapDataType(type);
            }

            /// <summary>
            /// The comparison ignores case. For example, "PackedDecimal" and "FLOAT" both become
            /// double, "Integer" becomes integer, and any unlisted type becomes string.
            /// </summary>
            private string MapDataType(string type)
            {
                string str = "";
                string lower = type.ToLower();
                if (lower.Equals("date"))
                {
                    str = "date";
                }
                else if (lower.Equals("time"))
                {
                    str = "time";
                }
                else if (lower.Equals("integer"))
                {
                    str = "integer";
                }
                else if (lower.Equals("packeddecimal") || lower.Equals("float"))
                {
                    str = "double";
                }
                else
                {
                    str = "string";
                }
                return str;
            }
        }
    }
}
