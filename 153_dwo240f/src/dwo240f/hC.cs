/*
 * Generates a new schema script file for a named table inside a given folder, from per-column
 * inputs. y stores the context and connection in e and f, then checks the folder, the target path
 * and any existing file before building the XML. Subclasses fill in the parts: F gives the text
 * inside api:info, H the text after it, w one script body per method in C, and c optional extra
 * attributes on the api:info tag. The finished text is written with gsA.Q, and AffectedTables
 * reports 1 when a file is written and 0 when an existing file is kept.
 */
using System;

namespace dwo240f
{
	internal abstract class hC : MelmeTro.RSBOperation
	{
		/// <summary>
		/// Order of this array sets the order of the api:script blocks in the output.
		/// </summary>
		public static string[] C = new string[] { "GET", "POST", "MERGE", "DELETE" };

		/// <summary>
		/// Set by y before F, H, w and c run, so overrides can read the context and connection
		/// through these fields.
		/// </summary>
		protected internal MelmeTro.RSBContext e;

		protected internal fk f;

		protected internal abstract string F();

		protected internal abstract string H();

		/// <summary>
		/// Called once per entry of C; a result for which LA.Gh returns true means no block is
		/// written for that method.
		/// </summary>
		protected internal abstract string w(string op);

		public string Info()
		{
			string result = null;
			return result;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			y(context);
		}

		public void y(MelmeTro.RSBContext context)
		{
			e = context;
			f = (fk)context.GetObject("connection");
			string input = context.GetInput("location");
			string input2 = context.GetInput("TableName");
			string str = "";
			bool flag = LA.LS(context.GetInput("CreateNotExist"), false);
			string text = LA.LL(input, input2 + ".rsd");
			if (!LA.jR(input))
			{
				throw hN.w("CreateSchemaBase", "The {0} folder does not exist.", input);
			}
			// Rejects table names whose file path resolves outside the location folder.
			if (!IsInsideFolder(input, text))
			{
				throw hN.w("CreateSchemaBase", "The {0} table name is not valid.", input2);
			}
			if (LA.Q(text))
			{
				// With CreateNotExist true an existing file is left untouched and reported as 0
				// affected tables; otherwise it is an error.
				if (flag)
				{
					context.SetOutput("AffectedTables", "0");
					context.PushItem();
					return;
				}
				throw hN.w("CreateSchemaBase", "The {0} file exists.", text);
			}
			JqO builder = new JqO();
			builder.Pu("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
			builder.Pu("  <api:info title=\"" + System.Security.SecurityElement.Escape(input2) + "\" desc=\"" + str + "\" other:version=\"" + 20 + "\" ");
			builder.Pu(c());
			builder.Pu(">\n");
			builder.Pu("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
			int inputCount = e.GetInputCount("ColumnNames");
			// Every column attribute input must have the same count as ColumnNames; e and context
			// are the same object here.
			bool flag2 = inputCount == context.GetInputCount("ColumnAutoIncrements") && inputCount == context.GetInputCount("ColumnDataTypes") && inputCount == context.GetInputCount("ColumnSizes") && inputCount == context.GetInputCount("ColumnScales") && inputCount == context.GetInputCount("ColumnIsKeys") && inputCount == context.GetInputCount("ColumnIsNulls") && inputCount == context.GetInputCount("ColumnDefaults");
			if (!flag2)
			{
				throw hN.w("Create SchemaBase", "The count of attribute for columns does not match.");
			}
			builder.Pu(F());
			builder.Pu("  </api:info>\n\n");
			builder.Pu(H());
			for (int i = 0; i < C.Length; i++)
			{
				string text2 = w(C[i]);
				flag2 = LA.Gh(text2);
				if (!flag2)
				{
					builder.Pu("  <api:script method=\"").Pu(C[i]).Pu("\">\n");
					builder.Pu(text2);
					builder.Pu("  </api:script>\n");
				}
			}
			builder.Pu("</api:script>");
			try
			{
				gsA.Q(context, builder.ToString(), text, 2, false);
				context.SetOutput("AffectedTables", "1");
				context.PushItem();
			}
			catch (Exception ex)
			{
				// Any failure while writing, or while setting the outputs, is rethrown as a single
				// CreateSchemaBase error.
				throw hN.w("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", LA.hx(ex));
			}
		}

		/// <summary>
		/// Default adds nothing; overrides return text placed inside the api:info opening tag, just
		/// before its closing &gt;.
		/// </summary>
		protected internal virtual string c()
		{
			string result = "";
			return result;
		}

		private static bool IsInsideFolder(string folder, string path)
		{
			try
			{
				// The trailing separator stops a sibling such as C:\data2\x.rsd from matching base
				// C:\data\ by prefix; an empty folder means the current directory. Example: folder
				// C:\data with path C:\data\..\x.rsd gives C:\x.rsd, which does not start with
				// C:\data\, so false. Comparison ignores case, and any exception from path
				// handling gives false.
				string baseDir = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
				string fullPath = System.IO.Path.GetFullPath(path);
				return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		protected hC()
		{
		}
	}
}
