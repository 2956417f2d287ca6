/*
 * Writes a new schema script file, named after the requested table, into a given folder. It
 * refuses when the folder check fails, when the resulting path would leave that folder, or when
 * the file already exists and CreateNotExist is not set. WriteCreateSchema reads its inputs from
 * the RequestContext and checks that all per-column input lists have the same count. It builds the
 * XML from the abstract ColumnsHeader, ColumnsFooter and MethodBody hooks that a subclass
 * supplies, plus the overridable InfoDescription. The outcome goes to the AffectedTables output: 0
 * when an existing file is accepted, 1 after a write.
 */
using System;
using System.IO;

namespace QueryRewriting {
	
	/// <summary>
	/// CreateSchema Procedure.
	/// </summary>
	internal abstract class CreateSchemaFileOperation : IKeyProvider2 {

	  /// <summary>
	  /// Procedure Metadata.
	  /// </summary>
		public string GetKeyText() {
			string info = null;

			return info;
		}

		/// <summary>
		/// Main Procedure.
		/// </summary>
		public void ApplyKey(RequestContext dp) {
			// ApplyKey is only the entry point; all of the work happens in WriteCreateSchema.
			WriteCreateSchema(dp);
		}

		
		/// <summary>
		/// Handles Main Procedure.
		/// </summary>
		public void WriteCreateSchema(RequestContext dp) {
			// Context and Connection are stored first because the subclass hooks called later read
			// these fields.
			this.Context=dp;
			this.Connection=(Connection)dp.Bn("connection");
			
			string location = dp.aa("location");
			string tableName = dp.aa("TableName"); 
			string comment = "";
			bool createNotExist = StringUtil2.uD(dp.aa("CreateNotExist"), false);
		    // The file name is the table name plus ".rsd", combined with the location folder by
		    // StringUtil2.X.
		    string rsdPath = StringUtil2.X(location, tableName+".rsd");
		    

		    // Check if the folder which given by input property "location" exists
		    if (!StringUtil2.CN(location)) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The {0} folder does not exist.", new object[] { location });
			}

		    // Check that the RSD file stays inside the "location" folder
		    if (!IsInsideFolder(location, rsdPath)) {
		      // This rejects table names whose path segments, such as "..", would resolve the file
		      // outside the location folder.
		      throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The {0} file is not inside the {1} folder.", new object[] { rsdPath, location });
		    }

		    // Check if the RSD file already exists.
		    // If createNotExist property is true, report as success
		    // Otherwise, report as an error
		    if (StringUtil2.D(rsdPath)) {
		      // Returning here happens before any XML is built, so the existing file is left
		      // untouched.
		      if (createNotExist) {
		        dp.rw("AffectedTables", "0");
		        dp.ew();
		        return;
		      } else {
		        throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The {0} file exists.", new object[] { rsdPath });
		      }
		    }

		    TextBuilder sb = new TextBuilder();
			sb.Md("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
			
			// The table name is escaped because it is placed inside an XML attribute value.
			sb.Md("  <api:info title=\"")
			.Md(System.Security.SecurityElement.Escape(tableName))
			.Md("\" desc=\"")
			.Md(comment)
			.Md("\" other:version=\"20\" ");

			sb.Md(InfoDescription());
			sb.Md(">\n");
			sb.Md("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");

		    // The column inputs are parallel lists indexed by column, so any count mismatch would
		    // misalign them; the check runs before any column text is produced.
		    int nCols = this.Context.aw("ColumnNames");
		    if (nCols != dp.aw("ColumnAutoIncrements") ||
		        nCols != dp.aw("ColumnDataTypes") ||
		        nCols != dp.aw("ColumnSizes") ||
		        nCols != dp.aw("ColumnScales") ||
		        nCols != dp.aw("ColumnIsKeys") ||
		        nCols != dp.aw("ColumnIsNulls") ||
		        nCols != dp.aw("ColumnDefaults")) {
		      throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "The count of attribute for columns does not match.", new object[0]);
		    }

			// The header goes inside api:info and the footer follows its closing tag.
			sb.Md(this.ColumnsHeader());

			sb.Md("  </api:info>\n\n");
			sb.Md(this.ColumnsFooter());
			
			// One api:script block is written per entry in Methods, in array order; a method whose
			// body StringUtil2.CZ treats as empty is left out entirely.
			for (int i = 0; i < Methods.Length; i++) {
				string operation = MethodBody(Methods[i]);
				
				if (StringUtil2.CZ(operation)) {
					continue;
				}
				
				sb.Md("  <api:script method=\"").Md(Methods[i]).Md("\">\n");
				sb.Md(operation);
				sb.Md("  </api:script>\n");
			}
			sb.Md("</api:script>");

			// AffectedTables is set only after the write succeeds; any failure is rethrown as a
			// GeneralError carrying the original message.
			try {
				ProtectedFile.WriteUtf8File(dp, sb.ToString(), rsdPath, 2, false);
				dp.rw("AffectedTables", "1");
				dp.ew();
			} catch (System.Exception e) {
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.GeneralError, "Writing CreateSchema script is failed. Error:{0}", new object[] { StringUtil2.xq(e) });
			}
		}
		
    /// <summary>
    /// Both paths are made absolute, and an empty folder means the current directory. A separator
    /// is appended to the base so that "C:\data" does not match "C:\data2\x.rsd". The comparison
    /// ignores case.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path) {
      string basePath = Path.GetFullPath(StringUtil2.CZ(folder) ? "." : folder);
      if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
        basePath += Path.DirectorySeparatorChar;
      }
      string fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Create optional attributes of [api:info] element
    /// </summary>
    /// <returns>optional attributes</returns>
    protected internal virtual string InfoDescription() {
      // By default no extra attributes are added; an override returns text that is placed inside
      // the api:info opening tag after other:version.
      string result = "";
      return result;
    }

    /// <summary>
    /// Define procedures to create api:script element
    /// </summary>
		protected internal abstract string MethodBody(string apiScriptName);
		
		/// <summary>
		/// Create the content following the api:info element
		/// </summary>
		protected internal abstract string ColumnsFooter();
				
		/// <summary>
		/// Create the column definitions of the api:info element
		/// </summary>
		protected internal abstract string ColumnsHeader();

		/// <summary>
		/// constructor
		/// </summary>
		protected CreateSchemaFileOperation() {}
		
		/// <summary>
		/// The order of this array sets the order of the script blocks in the output.
		/// </summary>
		public static string[] Methods = new string[] { "GET", "POST", "MERGE", "DELETE" };

    protected internal RequestContext Context;
		protected internal Connection Connection;
	}
}
