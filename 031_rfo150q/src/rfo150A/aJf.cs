/*
 * Creates a schema script from a SOQL query. hF runs the query, capped to one row, through aZl
 * with this as the callback, and kS adds the qualifying sf: field names of that row to columns. hF
 * then writes an .rsd script under the Location folder that declares one string attr per column
 * and maps each column back from the call result. It reports the schema path, a success result and
 * a message on the request. A missing Location, or a query that yields no columns, throws before
 * anything is written.
 */
using System;
using rfo150A;

namespace rfo150A
{
	class aJf : acZ, va, cU
	{
		/// <summary>
		/// Column names in the order kS added them. Each one appears as an attr in the info block
		/// and again as an rsb:set in the call block.
		/// </summary>
		private aIo<string> columns = new aIo<string>();

		public void hF(aRy request)
		{
			this.x(request);
			aHf languageService = (aHf)request.ue("language.service");
			aso connection = languageService.up("_connection");
			string tableName = request.uN("TableName");
			string soql = request.uN("SOQL");
			string schemaFile = connection.vS("Location");
			if (!aBo.iU(schemaFile))
			{
				// Example: "SELECT Id FROM Account LIMIT 50" is cut at its last "limit" and gets "
				// LIMIT 1" appended. A query without limit (index -1), or one starting with it
				// (index 0), just gets " LIMIT 1" appended. The search ignores case.
				int limitIndex = soql.ToLower().LastIndexOf("limit");
				base.S.iC("query", (limitIndex <= 0 ? string.Concat(soql, " LIMIT 1") : string.Concat(axt.m(soql, 0, limitIndex), " LIMIT 1")));
				this.P.Clear();
				((aRI)request).tW(new aZl(), base.S, this);
				// Zero columns means no row came back or kS filtered out every key.
				if (this.columns.P() < 1)
				{
					throw new aRo("500", "No results returned. Cannot build schema file.");
				}
				string description = request.uN("TableDescription");
				if (description == null || description.Equals(""))
				{
					description = "A view for a predefined SOQL query.";
				}
				// aIx.A() is added only when Location does not already end with it, so the table
				// name is joined after a single copy.
				if (!schemaFile.EndsWith(aIx.A()))
				{
					schemaFile = string.Concat(schemaFile, aIx.A());
				}
				schemaFile = string.Concat(schemaFile, tableName, ".rsd");
				axx script = new axx();
				script.vo("");
				// The description is escaped with SecurityElement.Escape; when it is missing or
				// empty, the default text is used.
				string[] infoParts = new string[] { "  <rsb:info title='", tableName, "' desc='", System.Security.SecurityElement.Escape(description), "'>\n" };
				script.vo(string.Concat(infoParts));
				script.vo("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
				for (int i = 0; i < this.columns.P(); i++)
				{
					script.vo(string.Concat("    <attr name='", this.columns.K(i), "' xs:type='string' columnsize='2000' />\n"));
				}
				script.vo("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
				script.vo("  </rsb:info>\n\n");
				script.vo("  <rsb:set attr='BatchSize' value='500'/>\n");
				script.vo(string.Concat("  <rsb:set attr='Query' value='", aBo.Ls(soql), "'/>\n\n"));
				script.vo(string.Concat("  <rsb:script method='GET'>\n  <rsb:set attr='table' value='", tableName, "'/>\n"));
				script.vo("    <rsb:call op='salesforceadoExecuteSOQL' output='out'>\n");
				script.vo("      <!-- You can modify the names of the fields here.  The attr name must match the values in the rsb:info block.  Do not modify the names in the value attribute. -->\n");
				for (int j = 0; j < this.columns.P(); j++)
				{
					// The attr and the bracketed value both start out with the same column name.
					string[] setParts = new string[] { "      <rsb:set attr='", this.columns.K(j), "'  value=\"[", this.columns.K(j), " | def('')]\" />\n" };
					script.vo(string.Concat(setParts));
				}
				script.vo("      <rsb:push/>\n");
				script.vo("    </rsb:call>\n");
				script.vo("\n  </rsb:script>\n");
				script.vo("</rsb:script>");
				aBo.f(request, script.ToString(), schemaFile, false);
				request.gN("result", "success");
				request.gN("schemafile", schemaFile);
				request.gJ(string.Concat("Schema: ", tableName, ".rsd"), string.Concat("The schema ", schemaFile, " was created."));
				return;
			}
			else
			{
				throw new aBy("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");
			}
		}

		public string iF()
		{
			axx info = new axx();
			info.vo("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
			info.vo("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
			info.vo("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.' required='True'/>");
			info.vo("<input name='TableDescription' desc='An optional description of the table.'/>");
			info.vo("<output name='Result'          desc='Returns Success or Failure.'/>");
			info.vo("<output name='SchemaFile'      desc='The generated schema file.'/>");
			info.vo("</rsb:info>");
			return info.ToString();
		}

		public void kS(aso row)
		{
			aRv record = ((asB)row).R();
			aIp values = record.c();
			aIU keys = aBo.VG(values);
			while (keys.uM())
			{
				string name = keys.ua().ToString();
				// Only sf:-prefixed keys count, and those ending in querylocator, totalrecords,
				// done or _size are left out.
				if (name.StartsWith("sf:") && !name.EndsWith("querylocator") && !name.EndsWith("totalrecords") && !name.EndsWith("done") && !name.EndsWith("_size"))
				{
					name = axt.m(name, "sf:".Length);
					if (!name.ToLower().Contains("_records_"))
					{
						this.columns.Add(name);
					}
					else
					{
						// A name containing _records_ is rebuilt from two axt.m calls: one given
						// the match index plus one, the other the index just past the match.
						int recordsIndex = name.IndexOf("_records_");
						this.columns.Add(string.Concat(axt.m(name, 0, recordsIndex + 1), axt.m(name, recordsIndex + "_records_".Length)));
					}
				}
			}
		}
	}
}
