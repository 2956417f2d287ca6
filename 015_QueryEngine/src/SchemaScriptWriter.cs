/*
 * Writes a new schema script file, named after the table, into the given folder, built from
 * per-column arrays on the document node. SetStatement checks that the folder exists and that the
 * file does not. It then writes an info block with one FormatColumns entry per column, followed by
 * the subclass body and one script block for each method whose BuildMethodScript output is
 * non-empty. Context is set before any abstract builder runs.
 */
using System;
using QueryEngine;
using QueryEngine.yro;

namespace QueryEngine
{
	/// <summary>
	/// stored procedure CreateSchema
	/// </summary>
	internal abstract class SchemaScriptWriter : IStatementBuilder
	{
		protected internal abstract string FormatColumns(string[] columnValues);
		protected internal abstract string BuildScriptBody();
		protected internal abstract string BuildMethodScript(string method);
		/// <summary>
		/// Fixes the order of the method blocks in the output.
		/// </summary>
		public static string[] MethodNames = new string[]{"GET", "POST", "MERGE", "DELETE"};
		protected internal IDocumentNode Context;

		/// <summary>
		/// Returns null, so this writer offers no procedure description.
		/// </summary>
		public string GetStatement()
		{
			string stproc = null;
			return stproc;
		}

		public void SetStatement(IDocumentNode ipot)
		{
			Context = ipot;

			string TableDir = ipot.hI("location");
			string TableName= ipot.hI("TableName");
			string TableDesc= "";

			//Checking folder and file
			string schemafilepath = StringHelper.F(TableDir,TableName+".rsb");
			// Throws when the folder is missing or when the .rsb file already exists; nothing is
			// written in either case.
			if(StringHelper.EM(TableDir))
			{
				if(StringHelper.o(schemafilepath))
				{
					throw new ConnectionException("CreateSchemaBase", StringHelper.gC("The {0} file exist.",schemafilepath)); 
				}
			}
			else
			{
				throw new ConnectionException("CreateSchemaBase", StringHelper.gC("The {0} folder does not exist.",TableDir)); 
			}
 
			TextBuilder dssb = new TextBuilder();

			dssb.Ys("<api:script xmlns:api=\"http://apiscript.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.example/ns?v1\">\n\n");
			// The table name is XML-escaped; the description is always empty.
			dssb.Ys("  <api:info title=\"" + System.Security.SecurityElement.Escape(TableName) + "\" desc=\"" + TableDesc + "\">\n");
			dssb.Ys("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");

			// All eight column arrays must match the ColumnNames count, or the method throws
			// before any column is formatted. Example: three names with two sizes fails.
			int ColumnCount = ipot.hD("ColumnNames");
			if(
				ColumnCount!=ipot.hD("ColumnAutoIncrements") ||
				ColumnCount!=ipot.hD("ColumnDataTypes") ||
				ColumnCount!=ipot.hD("ColumnSizes")||
				ColumnCount!=ipot.hD("ColumnScales") ||
				ColumnCount!=ipot.hD("ColumnIsKeys") ||
				ColumnCount!=ipot.hD("ColumnIsNulls") ||
				ColumnCount!=ipot.hD("ColumnDefaults")
				)
			{
				throw new ConnectionException("Create SchemaBase","The count of attribute for columns does not match.");
			}

			for(int i = 0; i < ColumnCount; i++)
			{
				// Slot order that subclasses rely on: name, type, size, scale, key, null, default,
				// then auto-increment.
				string[] arr = new string[8];
				arr[0] = ipot.NR("ColumnNames",i);
				arr[1] = ipot.NR("ColumnDataTypes",i);
				arr[2] = ipot.NR("ColumnSizes",i);
				arr[3] = ipot.NR("ColumnScales",i);
				arr[4] = ipot.NR("ColumnIsKeys",i);
				arr[5] = ipot.NR("ColumnIsNulls",i);
				arr[6] = ipot.NR("ColumnDefaults",i);
				arr[7] = ipot.NR("ColumnAutoIncrements",i);
				dssb.Ys(FormatColumns(arr));
			}
			dssb.Ys("  </api:info>\n\n");
					
			dssb.Ys(BuildScriptBody());

			// MethodNames
			int methodcount = MethodNames.Length;
			for(int i=0;i<methodcount;i++)
			{
				string rs = BuildMethodScript(MethodNames[i]);
				if(!StringHelper.Ev(rs))
				{
					dssb.Ys("  <api:script method=\"").Ys(MethodNames[i]).Ys("\">\n");
					dssb.Ys(rs);
					dssb.Ys("  </api:script>\n");
				}
			}

			dssb.Ys("</api:script>");

			// The file's existence is checked again just before writing. Any write error is
			// wrapped in a ConnectionException.
			try
			{
				if(!StringHelper.o(schemafilepath))
				{
					StringHelper.U(dssb.ToString(), schemafilepath);
				}
			}
			catch(System.Exception thrown)
			{
				throw new ConnectionException("CreateSchemaBase", StringHelper.gC("Writing CreateSchema script is failed. Error:{)}",StringHelper.Cd(thrown)));
			}
		}
	}
}
