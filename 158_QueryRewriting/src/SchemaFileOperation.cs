/*
 * Writes a new schema file, named after the requested table, into the requested folder. Subclasses
 * supply the column definitions, setup scripts and per-method bodies through the abstract members.
 * WriteSchemaFile stores Context and Connection first so those members can read them. It then
 * checks the folder, the resolved path and any existing file before it builds the document and
 * writes it. An existing file is either reported as zero affected tables or rejected, and is never
 * overwritten.
 */
using System;
using System.IO;

namespace QueryRewriting
{
	/// <summary>
	/// Base class for operations that write a schema file for a table.
	/// </summary>
	internal abstract class SchemaFileOperation : IPathProvider
	{
		protected internal IFileSystemView Context;
		protected internal DataConnection Connection;
		
		#region Members

		/// <summary>
		/// This method doesnt do anything, but is here for backwards compatibility
		/// </summary>
		/// <returns>not used</returns>
		public string GetDescription()
		{
			// Always returns null.
			string ret = null;
	
			return ret;
		}
		
		/// <summary>
		/// This method handles the passed in data ---> script execution
		/// The basic way this method works is pull values off of the request, call some functionality and set the return data.
		/// </summary>
		/// <param name="request">This contains the input and the abilities to retrieve and set values</param>
		public void Execute(IFileSystemView request)
		{
			WriteSchemaFile(request);
		}
		
		/// <summary>
		/// fixes up the variables to write the file
		/// </summary>
		/// <param name="request">the request</param>
		public void WriteSchemaFile(IFileSystemView request)
		{
			// set the values
			this.Context = request;
			// Stored before any hook runs, because the abstract members are called later in this
			// method and may rely on it.
			this.Connection = (DataConnection) request.HV(@"connection");

			// get the foldername and table
			string fileFolder = request.Xa(@"location");
			string tableName = request.Xa(@"TableName");
			string description = "";
			// CreateNotExist goes through StringUtil.nw with a default of false. When it passes,
			// an existing file is reported as AffectedTables 0 instead of raising an error.
			bool replaceSchema = StringUtil.nw(request.Xa(@"CreateNotExist"), false);

			// get the file that is based on the table name
			string fileName = StringUtil.k(fileFolder, tableName + ".rsd");

			// if the directory does not exist or is no access to it then bail
			if (!StringUtil.Gk(fileFolder))
			{
				// Each failure raises a CacheErrorFactory error with ErrorCode.bC, and nothing is
				// written.
				throw CacheErrorFactory.W(ErrorCode.bC, "The {0} folder does not exist.", fileFolder);
			}
			// the schema file has to stay inside the requested folder
			else if (!IsInsideFolder(fileFolder, fileName))
			{
				// A table name holding path parts such as ..\ can resolve outside fileFolder. That
				// case is rejected before the file-exists check.
				throw CacheErrorFactory.W(ErrorCode.bC, "The {0} table name is not valid.", tableName);
			}
			// first check to see if the file exists, since we cant overwrite it at present
			else if (StringUtil.B(fileName))
			{
				if (replaceSchema)
				{
					request.lg("AffectedTables", "0");
					request.ac();
				}
				else
				{
					throw CacheErrorFactory.W(ErrorCode.bC, "The {0} file exists.", fileName);
				}
			}
			else
			{
				// create the string for output to the file
				TextBuilder buffer = new TextBuilder();
				buffer.ZT("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
				// SecurityElement.Escape replaces XML special characters in the table name for the
				// title. The description is always empty here.
				buffer.ZT(string.Concat("  <api:info title=\"", System.Security.SecurityElement.Escape(tableName), "\" desc=\"", description, "\" other:version=\"20\" "));
				buffer.ZT(GetExtraInfoAttributes());
				buffer.ZT(">\n");
				buffer.ZT("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
				buffer.ZT(GetColumnDefinitions());
				buffer.ZT("  </api:info>\n\n");
				buffer.ZT(GetSetupScripts());

				// execute the api:script ops needed in the schema for the GET, POST, MERGE, and DELETE
				for (int i = 0; i < MethodNames.Length; i++)
				{
					string op = GetMethodBody(MethodNames[i]);
					// A method whose body fails this test is left out entirely, so a subclass
					// returns bodies only for the methods it supports.
					if (!StringUtil.uu(op))
					{
						buffer.ZT("  <api:script method=\"").ZT(MethodNames[i]).ZT("\">\n");
						buffer.ZT(op);
						buffer.ZT("  </api:script>\n");
					}
				}
				
				// close out the api:script.
				buffer.ZT("</api:script>");

				// write the file
				try 
				{
					ScriptFileWriter.i(request, buffer.ToString(), fileName, 2, false);
					// AffectedTables 1 is set only after the write returns. Any exception is
					// rethrown with its text, and no result is set.
					request.lg("AffectedTables", "1");
					request.ac();
				} 
				catch (System.Exception ex) 
				{
					throw CacheErrorFactory.W(ErrorCode.bC, "Writing CreateSchema script is failed. Error:{0}", StringUtil.hR(ex));
				}
			}
		}

		/// <summary>
		/// checks that a path resolves to a location inside the given folder
		/// </summary>
		/// <param name="folder">the base folder, may be relative or empty</param>
		/// <param name="path">the path to check</param>
		/// <returns>true if the path is inside the folder</returns>
		private static bool IsInsideFolder(string folder, string path)
		{
			try
			{
				// A null or empty folder is resolved as the current directory.
				string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
				// The trailing separator makes the prefix test match whole folder names, so a base
				// of C:\data\ does not accept C:\data2\t.rsd.
				if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				{
					baseDir += Path.DirectorySeparatorChar;
				}
				string fullPath = Path.GetFullPath(path);
				// The comparison is ordinal and ignores case.
				return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// Any exception from resolving either path counts as outside the folder.
				return false;
			}
		}

		/// <summary>
		/// returns a string containing the info, suggestion override this method and put all the output in here except for the tables
		/// </summary>
		/// <returns>a string containing the info, suggestion override this method and put all the output in here except for the tables</returns>
		protected internal virtual string GetExtraInfoAttributes()
		{
			string ret = "";
			return ret;
		}
		
		/// <summary>
		/// display the table name as a info element
		/// </summary>
		/// <returns>a string containing the info, suggestion override this method and put all the output in here except for the tables</returns>
		protected internal abstract string GetColumnDefinitions();
		
		/// <summary>
		/// display a list of all the tables
		/// </summary>
		/// <returns>a string containing the tables info, you dont need to wrap it in <schema></schema>, this is done for you</returns>
		protected internal abstract string GetSetupScripts();
		
		/// <summary>
		/// a method for getting a specific output for each of the api:script ops
		/// </summary>
		/// <param name="method">a string GET, POST, MERGE, or DELETE</param>
		/// <returns>a string containing the script xml, you dont need to wrap it in api:script, this is done for you</returns>
		protected internal abstract string GetMethodBody(string method);

			/// <summary>
			/// the methods needed for direct db access, we are hardcoding them right now.
			/// </summary>
			public static string[] MethodNames = new string[]
			{
				"GET", "POST", "MERGE", "DELETE"
			};
		
		#endregion
	}
}
