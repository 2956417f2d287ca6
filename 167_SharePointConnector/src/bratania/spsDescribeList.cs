/*
 * Writes an .rsd schema file for one SharePoint list. HF runs itk for the list named by table with
 * itself as the callback, and Hd turns each reported column into a ColumnInfo. HF then emits an
 * rsb:info block with one attr per column, followed by a GET script that calls
 * sharepointadoExecuteOperation with operationname spsListItems. The file goes into
 * schemadirectory or, failing that, the connection's location, and the full path must stay inside
 * that directory before the text is passed to iOc.V. result, schemafile and columns are then given
 * to context.gv.
 */
using System;

namespace bratania
{
	internal class SpsDescribeList : SS, Um
    {
        /// <summary>
        /// Kept so HF can reach the context after itk has called back into Hd.
        /// </summary>
        private ilr context;

        public string gc()
        {
            imP info = new imP();
            info.Sc("<rsb:info                     \tdesc='Creates the schema for the tables specified at the location defined by the Location connection string property.'>");
            info.Sc("<input name='SchemaDirectory' desc='The directory where the schema file will be saved to.'/>");
            info.Sc("<input name='Table'           \tdesc='The name of the table to create the schemas for.' />");
            info.Sc("<input name='TableDescription' desc='An optional description of the table.'/>");
            info.Sc("<output name='Result' \t\t\tdesc='Returns Success or Failure.'/>");
            info.Sc("<output name='SchemaFile' \t\tdesc='The generated schema file.'/>");
            info.Sc("<output name='Columns' \t\tdesc='The number of columns found.'/>");
            info.Sc("</rsb:info>");
            string result = info.ToString();
            return result;
        }

        public void HF(ilr context)
        {
            this.context = context;
	    // input starts as a copy of context.nm() passed through iUd.T, the same preparation
	    // Initialize does in SpsUniversalProcedure, and then gets list set to the table name.
	    iVc input = context.ng();
	    input.CopyFrom(context.nm());
	    iUd.T(context, input);
	    iyw languageService = (iyw)context.Sn("language.service");
	    iVc connection = languageService.nq("_connection");
	    string table = context.Sg("table");
	    input.SetAttr("list", table);
	    // Columns is reset before itk runs so that only this call's columns are written; Hd fills
	    // it in callback order.
	    this.Columns = new iNV();
	    ((ill)(object)context).YU(new itk(), input, this);
	    string description = this.context.Sg("TableDescription");
	    // A null or empty TableDescription is replaced by a generated text naming the table.
	    if (description == null || description.Equals(""))
	    {
		description = "The SAP table " + table;
	    }
	    string schemaFile = "";
	    // schemadirectory takes precedence over the connection's location; if the result still
	    // fails the iOc.UM check, HF throws before writing anything.
	    if (!iOc.UM(context.Sg("schemadirectory")))
	    {
		schemaFile = context.Sg("schemadirectory");
	    }
	    else
	    {
		schemaFile = connection.GetAttr("location");
	    }
	    if (iOc.UM(schemaFile))
	    {
		throw iXN.V("SharePoint Exception", "You must specify the Location connection string property or specify the Schema Directory where the schema file will be written.");
	    }
	    // A trailing separator from iNP.P() is added so that appending '<table>.rsd' forms a path
	    // inside the directory.
	    if (!schemaFile.EndsWith(iNP.P()))
	    {
		schemaFile = schemaFile + iNP.P();
	    }
	    string schemaDirectory = System.IO.Path.GetFullPath(schemaFile);
	    schemaFile = schemaFile + table + ".rsd";
	    // GetFullPath normalises both paths, so a table name whose '..' segments resolve outside
	    // schemaDirectory is rejected; the comparison ignores case.
	    if (!System.IO.Path.GetFullPath(schemaFile).StartsWith(schemaDirectory, StringComparison.OrdinalIgnoreCase))
	    {
		throw iXN.V("SharePoint Exception", "The schema file for the table " + table + " must be written inside the schema directory.");
	    }
	    imP schema = new imP();
	    schema.Sc("");
	    schema.Sc("  <rsb:info title=\"" + table + "\" description=\"" + description + ".\">\n\n");
	    // columnsStarted makes the rows@next input and the edit note appear once, just before the
	    // first non-key column.
	    bool columnsStarted = false;
	    for (int i = 0; i < this.Columns.V(); i++)
	    {
		string keyAttr = "";
		SpsDescribeList.ColumnInfo column = (SpsDescribeList.ColumnInfo)this.Columns.T(i);
		if (column.IsKey)
		{
		    keyAttr = "' key='true";
		}
		else if (!columnsStarted)
		{
		    schema.Sc("    <input name='rows@next' xs:type='string' description='This is a system column used to page through the results in SharePoint.'/>\n\n\n");
		    schema.Sc("    <!--You may add to or remove from the columns below.-->\n");
		    columnsStarted = true;
		}
		// keyAttr is spliced inside the xs:type quotes, so a key column yields xs:type='integer'
		// key='true'. The description falls back to Name when Description is empty, and other
		// carries the SharePoint type.
		schema.Sc("    <attr name='" + column.Name + "' xs:type='" + column.GetSchemaType() + keyAttr + "' description='" + (column.Description.Equals("") ? column.Name : column.Description) + "' readonly='true' other='" + column.Type + "'/>\n");
	    }
	    schema.Sc("  </rsb:info>\n\n\n\n");
	    // The generated script sets maxresults from _query.limit and filter from the CAMLQuery
	    // input, so reads of the table go through spsListItems on this list.
	    schema.Sc("<rsb:script method='GET'>\n");
	    schema.Sc("  <rsb:set attr='operationname' value='spsListItems'/>\n");
	    schema.Sc("  <rsb:set attr='list' value='" + table + "'/>\n");
	    schema.Sc("  <rsb:set attr='maxresults' value=\"[_query.limit | def('')]\"/>\n");
	    schema.Sc("  <rsb:set attr='filter' value=\"[_input.CAMLQuery | def('')]\"/>\n");
	    schema.Sc("  <rsb:call op='sharepointadoExecuteOperation' output='outcol'>\n");
	    schema.Sc("    <rsb:map from='outcol' to='toout' map='* = sps:*' />");
	    schema.Sc("    <rsb:push item='toout'/>\n");
	    schema.Sc("  </rsb:call>\n");
	    schema.Sc("\n</rsb:script>\n\n\n");
	    schema.Sc("</rsb:script>");
	    iOc.V(this.context, schema.ToString(), schemaFile, false);
	    this.context.gv("result", "success");
	    this.context.gv("schemafile", schemaFile);
	    // columns reports how many ColumnInfo entries Hd collected, as text.
	    this.context.gv("columns", "" + this.Columns.V() + "");
	    this.context.gx("Schema: " + table + ".rsd", "The schema " + schemaFile + " was created.");
	}

        /// <summary>
        /// Builds a ColumnInfo from the type, name, displayname and isrequired attributes of each
        /// reported column. Its Description is always generated from the display name, so the Name
        /// fallback in HF applies only if that text is empty.
        /// </summary>
        public void Hd(iVc item)
        {
            SpsDescribeList.ColumnInfo column = new SpsDescribeList.ColumnInfo();
	    column.Type = item.GetAttr("type");
	    column.Name = item.GetAttr("name");
	    column.DisplayName = item.GetAttr("displayname");
	    column.IsRequired = iOc.dV(item.GetAttr("isrequired"), false);
            column.Description = "An automatically generated column representing the " + column.DisplayName + " field in SharePoint.";
            this.Columns.Add(column);
        }

        private iNV Columns = new iNV();

        /// <summary>
        /// Column data collected by Hd; the schema type is worked out on the first GetSchemaType
        /// call.
        /// </summary>
        internal sealed class ColumnInfo
	{
            public string Name;
            public string DisplayName;
            public string Type;
            public string Description;
            public bool IsKey = false;
            public bool IsRequired = false;
            private string schemaType = "";

            /// <summary>
            /// An empty schemaType means it has not been resolved yet. Because resolution always
            /// assigns a non-empty name, ResolveSchemaType runs at most once per column.
            /// </summary>
            public string GetSchemaType()
            {
                if ("".Equals(this.schemaType))
                {
                    this.ResolveSchemaType();
                }
                string result = this.schemaType;
                return result;
            }

            /// <summary>
            /// For example, 'Counter' gives integer, 'Currency' gives double and 'Recurrence' gives
            /// boolean. Any unlisted or null Type falls back to string, because "".Equals(null) and
            /// every other test are false.
            /// </summary>
            private void ResolveSchemaType()
            {
                if ("AllDayEvent".Equals(this.Type) || "Attachments".Equals(this.Type) || "Boolean".Equals(this.Type) || "Recurrence".Equals(this.Type))
                {
                    this.schemaType = "boolean";
                }
                else if ("Counter".Equals(this.Type) || "Integer".Equals(this.Type) || "WorkflowEventType".Equals(this.Type) || "ModStat".Equals(this.Type))
                {
                    this.schemaType = "integer";
                }
                else if ("Currency".Equals(this.Type) || "Number".Equals(this.Type))
                {
                    this.schemaType = "double";
                }
                else if ("DateTime".Equals(this.Type))
                {
                    this.schemaType = "datetime";
                }
                else
                {
                    this.schemaType = "string";
                }
            }
	}
    }
}
