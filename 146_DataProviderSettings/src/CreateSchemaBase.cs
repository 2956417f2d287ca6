/*
 * Writes a schema script file named after the table into a given folder, driven by values in an
 * entry tree: the connection, location, TableName, CreateNotExist and per-column attribute lists.
 * Execute stores the tree and connection in Context and Connection before calling any builder, so
 * subclasses can read them. It assembles the XML from a header, the subclass's columns section,
 * its footer and one script block per entry in Methods. The outcome goes back through the tree as
 * AffectedTables: "1" when written, "0" when the file already exists and CreateNotExist is set.
 */
using System;

namespace DataProviderSettings
{
	internal abstract class CreateSchemaBase : IPathProvider
	{
		protected internal IEntryTree Context;

		/// <summary>
		/// The order of this array sets the order of script blocks in the output. A method whose
		/// BuildScriptForMethod result is null or empty gets no block at all.
		/// </summary>
		public static string[] Methods = new string[]
		{
			"GET",
			"POST",
			"MERGE",
			"DELETE"
		};

		protected internal SageConnection Connection;

		// Method BuildColumnsSection
		protected internal abstract string BuildColumnsSection();

		// Method BuildSchemaFooter
		protected internal abstract string BuildSchemaFooter();

		// Method BuildScriptForMethod
		protected internal abstract string BuildScriptForMethod(string method);

		// Method GetDescription
		public string GetDescription()
		{
			// Always returns null.
			string result = null;
			return result;
		}

		// Method Execute
		public void Execute(IEntryTree entries)
		{
			Context = entries;
			Connection = (SageConnection)entries.GetObject("connection");
			string location = entries.GetString("location");
			string tableName = entries.GetString("TableName");
			string description = "";
			// The second argument, false, is the fallback value for CreateNotExist.
			bool createNotExist = KeywordHelper.ParseBool(entries.GetString("CreateNotExist"), false);
			string fileName = KeywordHelper.CombinePath(location, tableName + ".rsd");
			if (!KeywordHelper.DirectoryExists(location))
			{
				throw ErrorFactory.Create("CreateSchemaBase", "The {0} folder does not exist.", new object[]
				{
					location
				});
			}
			// An existing file is never overwritten. With CreateNotExist it reports 0 affected
			// tables and returns, otherwise it throws.
			if (KeywordHelper.FileExists(fileName))
			{
				if (createNotExist)
				{
					entries.SetValue("AffectedTables", "0");
					entries.PushOutput();
				}
				else
				{
					throw ErrorFactory.Create("CreateSchemaBase", "The {0} file exists.", new object[]
					{
						fileName
					});
				}
			}
			else
			{
				StringBuffer buffer = new StringBuffer();
				buffer.Append("<api:script xmlns:api=\"http://scripting.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://scripting.example/ns?v1\">\n\n");
				// Only the table name is XML-escaped. The description is always empty here, so it
				// adds nothing to the attribute.
				buffer.Append("  <api:info title=\"" + System.Security.SecurityElement.Escape(tableName) + "\" desc=\"" + description + "\" other:version=\"20\" " + GetExtraHeader());
				buffer.Append(">\n");
				buffer.Append("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
				// The column attributes are parallel lists, one entry per column, and all eight
				// counts must match. For example, 3 ColumnNames with 2 ColumnSizes throws before
				// any builder runs.
				int count = Context.GetCount("ColumnNames");
				if (count != entries.GetCount("ColumnAutoIncrements") || count != entries.GetCount("ColumnDataTypes") || count != entries.GetCount("ColumnSizes") || count != entries.GetCount("ColumnScales") || count != entries.GetCount("ColumnIsKeys") || count != entries.GetCount("ColumnIsNulls") || count != entries.GetCount("ColumnDefaults"))
				{
					throw ErrorFactory.Create("Create SchemaBase", "The count of attribute for columns does not match.", new object[0]);
				}
				buffer.Append(BuildColumnsSection());
				buffer.Append("  </api:info>\n\n");
				buffer.Append(BuildSchemaFooter());
				for (int i = 0; i < Methods.Length; i++)
				{
					string script = BuildScriptForMethod(Methods[i]);
					if (!KeywordHelper.IsNullOrEmpty(script))
					{
						buffer.Append("  <api:script method=\"").Append(Methods[i]).Append("\">\n");
						buffer.Append(script);
						buffer.Append("  </api:script>\n");
					}
				}
				buffer.Append("</api:script>");
				// AffectedTables is set and output pushed only after the write succeeds. Any write
				// exception is rethrown wrapped, with its message in the text.
				try
				{
					KeywordHelper.WriteFile(buffer.ToString(), fileName);
					entries.SetValue("AffectedTables", "1");
					entries.PushOutput();
				}
				catch (Exception ex)
				{
					throw ErrorFactory.Create("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new object[]
					{
						KeywordHelper.GetMessage(ex)
					});
				}
			}
		}

		// Method GetExtraHeader
		protected internal virtual string GetExtraHeader()
		{
			// Default is an empty string, so the header carries no extra attributes unless a
			// subclass overrides this.
			string result = "";
			return result;
		}
	}
}
