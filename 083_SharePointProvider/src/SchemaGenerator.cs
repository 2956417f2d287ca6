/*
 * Writes a schema file for one SharePoint list and reports where it was written. Execute builds
 * request parameters from the inputs and runs the list-columns action with this object as
 * receiver, so HandleRow turns each returned column into a SchemaColumn in columns. It then
 * chooses the target directory and checks that the resolved file path stays inside it. Next it
 * composes an info block with one attribute per column, plus a script that reads items through
 * spsListItems. The file is written, and result, schemafile and columns are set as outputs.
 */
using System;

namespace SharePointProvider
{
    /// <summary>
    /// <code>SchemaGenerator</code> creates the schema file
    /// for a list on a <code>Connection</code>.
    /// </summary>
    class SchemaGenerator : ActivityBase, IMetadataProvider
    {
        /// <summary>
        /// <code>PropertyStore</code> object needed for
        /// processing instance data.
        /// </summary>
        private ActivityContext currentContext;
        /// <summary>
        /// The collection of fields.
        /// </summary>
        private ObjectList columns = new ObjectList();

        // Metadata operation overrides.
        public string GetDescription()
        {
            CamlBuilder lBuilder = new CamlBuilder();
            lBuilder.Append("<rsb:info                     \tdesc='Creates the schema for the tables specified at the location defined by the Location connection string property.'>");
            lBuilder.Append("<input name='SchemaDirectory' desc='The directory where the schema file will be saved to.'/>");
            lBuilder.Append("<input name='Table'           \tdesc='The name of the table to create the schemas for.' />");
            lBuilder.Append("<input name='TableDescription' desc='An optional description of the table.'/>");
            lBuilder.Append("<output name='Result' \t\t\tdesc='Returns Success or Failure.'/>");
            lBuilder.Append("<output name='SchemaFile' \t\tdesc='The generated schema file.'/>");
            lBuilder.Append("<output name='Columns' \t\tdesc='The number of columns found.'/>");
            lBuilder.Append("</rsb:info>");
            return lBuilder.ToString();
        }

        public void Execute(ActivityContext context)
        {
            // Set the member PropertyStore with the property
            // store for the instance of the Describe list operation.
            currentContext = context;

            // The parameters start as a copy of the inputs and then get the shared request setup;
            // 'list' is added below.
            IRequestParams constate = context.CreateParams();
            constate.CopyFrom(context.GetInput());
            RequestSetup.Apply(context, constate);

            ILanguageService lservice = (ILanguageService)context.GetService("language.service");

            // Must add in the new metadata for databases.
            IRequestParams qGlobal = lservice.GetScope("_connection");
            string listname = context.GetValue("table");
            constate.Set("list", listname);

            // Reset before the columns action so that HandleRow fills a fresh list on each run.
            columns = new ObjectList();
            ((ICommandHost)context).Execute(new ListColumnsAction(), constate, this);

            // A missing or empty TableDescription gets a default text built from the list name.
            string listDescrip = currentContext.GetValue("TableDescription");
            if (listDescrip == null || listDescrip.Equals(""))
            {
                listDescrip = "The SAP table " + listname;
            }

            string dirPath = "";
            // The SchemaDirectory input takes precedence over the connection's Location property;
            // if both are empty, the call fails with an error.
            if (!PlatformHelper.IsEmpty(context.GetValue("schemadirectory")))
            {
                dirPath = context.GetValue("schemadirectory");
            }
            else
            {
                dirPath = qGlobal.Get("location");
            }

            if (PlatformHelper.IsEmpty(dirPath))
            {
                throw ExceptionFactory.Create("SharePoint Exception",
                    "You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.");
            }

            // A trailing separator is added if missing so the file name lands inside the
            // directory; with a backslash separator, 'C:\schemas' and table 'Tasks' give
            // 'C:\schemas\Tasks.rsd'.
            if (!dirPath.EndsWith(PathHelper.Separator()))
            {
                dirPath += PathHelper.Separator();
            }

            // Full paths are compared case-insensitively. A table name such as '..\x' resolves
            // outside baseDir and is refused before anything is written.
            string baseDir = System.IO.Path.GetFullPath(dirPath);
            dirPath = dirPath + listname + ".rsd";
            if (!System.IO.Path.GetFullPath(dirPath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw ExceptionFactory.Create("SharePoint Exception",
                    "The schema file for the table " + listname + " must be written inside the schema directory.");
            }

            CamlBuilder schemaBuilder = new CamlBuilder();
            schemaBuilder.Append("");

            // The list name and description are inserted as given, and a period is appended after
            // the description.
            schemaBuilder.Append("  <rsb:info title=\"" + listname + "\" description=\"" + listDescrip + ".\">\n\n");

            // Add in a default "rows@next" attribute.
            bool re = false;

            // The rows@next input and the editing note are written once, just before the first
            // non-key column, so any key columns that come first appear above them. For a key
            // column, close ends the xs:type quote early and opens a key attribute that the
            // following quote closes.
            for (int i = 0; i < columns.Size(); i++)
            {
                string close = "";
                SchemaColumn field = (SchemaColumn)this.columns.ItemAt(i);

                if (field.IsKey)
                {
                    close = "' key='true";
                }
                else if (!re)
                {
                    schemaBuilder.Append("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SharePoint.'/>\n\n\n");
                    schemaBuilder.Append("    <!--You may add to or remove from the columns below.-->\n");
                    re = true;
                }

                // Every column is written read-only, with its SharePoint type in 'other'; an empty
                // description falls back to the column name.
                schemaBuilder.Append("    <attr name='" + field.Name + "' xs:type='" + field.GetXsdType() + close +
                    "' description='" + (field.Description.Equals("") ? field.Name : field.Description) +
                    "' readonly='true' other='" + field.FieldType + "'/>\n");
            }

            schemaBuilder.Append("  </rsb:info>\n\n\n\n");
            // The script section makes a GET run spsListItems on this list. It passes through the
            // query limit and the CAMLQuery input, each defaulting to empty, and maps the call
            // output with '* = sps:*' before pushing it.
            schemaBuilder.Append("<rsb:script method='GET'>\n");
            schemaBuilder.Append("  <rsb:set attr='operationname' value='spsListItems'/>\n");
            schemaBuilder.Append("  <rsb:set attr='list' value='" + listname + "'/>\n");
            schemaBuilder.Append("  <rsb:set attr='maxresults' value=\"[_query.limit | def('')]\"/>\n");
            schemaBuilder.Append("  <rsb:set attr='filter' value=\"[_input.CAMLQuery | def('')]\"/>\n");
            schemaBuilder.Append("  <rsb:call op='sharepointadoExecuteOperation' output='outcol'>\n");
            schemaBuilder.Append("    <rsb:map from='outcol' to='toout' map='* = sps:*' />");
            schemaBuilder.Append("    <rsb:push item='toout'/>\n");
            schemaBuilder.Append("  </rsb:call>\n");
            schemaBuilder.Append("\n</rsb:script>\n\n\n");
            schemaBuilder.Append("</rsb:script>");

            PlatformHelper.WriteFile(currentContext, schemaBuilder.ToString(), dirPath, false);
            currentContext.SetOutput("result", "success");
            currentContext.SetOutput("schemafile", dirPath);
            // Reports how many column rows HandleRow received, key columns included.
            currentContext.SetOutput("columns", "" + columns.Size());
            currentContext.Log("Schema: " + listname + ".rsd",
                    "The schema " + dirPath + " was created.");
        }

        /// <summary>
        /// For adding column data along the way.
        /// </summary>
        /// <param name="c">The column.</param>
        public void HandleRow(IRequestParams c)
        {
            // Builds a SchemaColumn from one column row's type, name, display name and isrequired
            // values, with false passed as the default for isrequired.
            SchemaColumn f = new SchemaColumn();
            f.FieldType = c.Get("type");
            f.Name = c.Get("name");
            f.DisplayName = c.Get("displayname");
            f.IsRequired = PlatformHelper.ParseBool(c.Get("isrequired"), false);
            f.Description = "An automatically generated column representing the " + f.DisplayName + " field in SharePoint.";

            columns.Add(f);
        }//addColumnData

        /// <summary>
        /// Represents a column in a schema.
        /// </summary>
        internal sealed class SchemaColumn
        {
            /// <summary>
            /// Cached XSD type; an empty value means it has not been resolved yet, so GetXsdType
            /// resolves it on the first call.
            /// </summary>
            private string xsdType = "";

            public string Name;
            public string DisplayName;
            public string FieldType;
            public string Description;
            public bool IsKey = false;
            public bool IsRequired = false;

            /// <summary>
            /// Returns the schema data type for a
            /// given SharePoint type.
            /// </summary>
            public string GetXsdType()
            {
                string ret;
                // Resolved only once, so a later change to FieldType does not change the returned
                // type.
                if ("".Equals(xsdType))
                {
                    ResolveXsdType();
                }
                ret = xsdType;
                return ret;
            }

            /// <summary>
            /// Maps known SharePoint field types to boolean, integer, double or datetime by exact,
            /// case-sensitive match; anything else, null included, becomes string. For example,
            /// 'Choice' gives string and 'Currency' gives double.
            /// </summary>
            private void ResolveXsdType()
            {
                /*
                 * AllDayEvent 	Specifies whether an event lasts all day.
                Attachments 	Specifies whether items have attachments.
                 * Boolean 	A Boolean field or site column.
                 * Recurrence 	Specifies whether an event reoccurs.
                 */
                if ("AllDayEvent".Equals(FieldType) || "Attachments".Equals(FieldType) ||
                        "Boolean".Equals(FieldType) || "Recurrence".Equals(FieldType))
                {
                    xsdType = "boolean";
                }
                /*
                 * Counter 	A counter that is used to increment items automatically as new items are added to a list.
                 * Integer 	An Integer site column.
                 * WorkflowEventType 	The state of a workflow task.
                 * ModStat 	Record moderation status.
                 */
                else if ("Counter".Equals(FieldType) || "Integer".Equals(FieldType) ||
                        "WorkflowEventType".Equals(FieldType) || "ModStat".Equals(FieldType))
                {
                    xsdType = "integer";
                }
                /*
                 * Currency 	A currency field or site column.
                 * Number 	                    A Number site column.
                 */
                else if ("Currency".Equals(FieldType) || "Number".Equals(FieldType))
                {
                    xsdType = "double";
                }
                // DateTime 	                 A DateTime site column.
                else if ("DateTime".Equals(FieldType))
                {
                    xsdType = "datetime";
                }
                // Default to character.
                else
                {
                    xsdType = "string";
                }
            }
        }
    }//class SchemaGenerator
}//namespace SharePointProvider
