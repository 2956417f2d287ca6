/*
 * Abstract command that writes a new ".rsd" schema file named after TableName into the folder
 * given by location. CreateSchemaFile stores the request and connection in fields, checks the
 * folder, the resolved path and whether the file already exists, and then checks that all column
 * input lists have the same count. It then assembles the XML from the subclass hooks in a fixed
 * order: info attributes, info body, shared scripts, then one section per HTTP method. The file is
 * written through ProtectedFileIO, and AffectedTables is reported as "1", or as "0" when an
 * existing file is tolerated.
 */
using System;
using System.IO;

namespace QueryEngine
{
   abstract class SchemaCreatorBase : ICommand
   {
       /// <summary>
       /// This order sets the order of the method sections in the output; a method whose script
       /// fails the yv check gets no section.
       /// </summary>
       public static String[] Methods = { "GET", "POST", "MERGE", "DELETE" };

     public string GetHelpXml()
     {
return null;
     }
 
 
       public void Execute(RequestContext2 input)
       {
           this.CreateSchemaFile(input);

       }

       /// <summary>
       /// Both fields are assigned at the start of CreateSchemaFile, before any hook runs, so
       /// subclass hooks can read them; they are never cleared afterwards.
       /// </summary>
       protected internal RequestContext2 Request;
       protected internal DataConnection Connection;

       public void CreateSchemaFile(RequestContext2 reqInfo) {
           this.Request = reqInfo;
           this.Connection = (DataConnection)reqInfo.eG("connection");
           String sLocation = reqInfo.Qz("location");
           String sTableName = reqInfo.Qz("TableName");
           String sDescription = "";
           bool bCreateNotExist = StringUtil.QX(reqInfo.Qz("CreateNotExist"), false);
           // Test to make sure the schema file doesn't exist
           String sSchemaFile = StringUtil.R(sLocation, sTableName + ".rsd");
           // A false StringUtil.cf result on location is reported as the folder not existing.
           if (!StringUtil.cf(sLocation))
           {
               throw ErrorFactory.q("CreateSchemaBase", "The {0} folder does not exist.", new object[] { sLocation });
           }
           // A TableName with path segments such as "..\x" resolves outside location and is
           // rejected here.
           if (!IsInsideFolder(sLocation, sSchemaFile))
           {
               throw ErrorFactory.q("CreateSchemaBase", "The table name {0} is not a valid schema file name.", new object[] { sTableName });
           }
           // An existing file stops the command: it is a normal result with AffectedTables "0"
           // when CreateNotExist is true, and an error otherwise.
           if (StringUtil.cc(sSchemaFile))
           {
               if (bCreateNotExist)
               {
                   // Return that we touched 0 tables
                   reqInfo.HA("AffectedTables", "0");
                   reqInfo.Nb();
                   // done, so just return.
                   return;
               }
               throw ErrorFactory.q("CreateSchemaBase", "The {0} file exists.", new object[] { sSchemaFile });
           }

           TextBuilder sSchemaBuffer = new TextBuilder();
           sSchemaBuffer.NV("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n\n");
           // The title is XML-escaped, but the description is always the empty string here.
           sSchemaBuffer.NV("  <api:info title=\"" + System.Security.SecurityElement.Escape(sTableName) + "\" desc=\"" + sDescription + "\" other:version=\"20\" ");
           sSchemaBuffer.NV(this.GetInfoAttributes());
           sSchemaBuffer.NV(">\n");
           sSchemaBuffer.NV("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");

           // Generate the <info> portion of the Schema files
           int colCount = Request.QU("ColumnNames");

           // QU for ColumnNames must match QU for each of the seven other column inputs; any
           // mismatch throws before GetInfoBody is called.
           if (colCount != reqInfo.QU("ColumnAutoIncrements")
              || colCount != reqInfo.QU("ColumnDataTypes")
              || colCount != reqInfo.QU("ColumnSizes")
              || colCount != reqInfo.QU("ColumnScales")
              || colCount != reqInfo.QU("ColumnIsKeys")
              || colCount != reqInfo.QU("ColumnIsNulls")
              || colCount != reqInfo.QU("ColumnDefaults"))

           {
               throw ErrorFactory.q("Create SchemaBase", "The count of attribute for columns does not match.", new object[] { });
           }
           sSchemaBuffer.NV(GetInfoBody());

           sSchemaBuffer.NV("  </api:info>\n\n");

           sSchemaBuffer.NV(GetScriptsXml());

           // Generate the GET, POST, MERGE, DELETE sections.
           for (int i = 0; i < Methods.Length; i++)
           {
               string sScript = this.GetMethodScript(Methods[i]);
               if (!StringUtil.yv(sScript))
               {
                   sSchemaBuffer.NV("  <api:script method=\"").NV(Methods[i]).NV("\">\n");
                   sSchemaBuffer.NV(sScript);
                   sSchemaBuffer.NV("  </api:script>\n");
               }
           }

           sSchemaBuffer.NV("</api:script>");

           // Write the file.
           try
           {
               // HA and Nb are also inside this try block, so a failure in either one is reported
               // with the same "Writing CreateSchema script" error.
               ProtectedFileIO.WriteText(reqInfo, sSchemaBuffer.ToString(), sSchemaFile, 2, false);

               // Return that we touched 1 table
               reqInfo.HA("AffectedTables", "1");
               reqInfo.Nb();
           }
           catch (Exception ex)
           {
               throw ErrorFactory.q("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new object[] { StringUtil.vb(ex) });
           }
       }

       /// <summary>
       /// An empty folder means the current directory. The separator is appended so that folder
       /// "C:\data" does not accept "C:\database\x.rsd", because "C:\database\x.rsd" does not start
       /// with "C:\data\". The comparison ignores case.
       /// </summary>
       private static bool IsInsideFolder(string folder, string file)
       {
           string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
           if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
               baseDir += Path.DirectorySeparatorChar;
           string fullPath = Path.GetFullPath(file);
           return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
       }

       protected internal abstract string GetInfoBody();
       /// <summary>
       /// The returned text is appended directly after other:version="20" and its trailing space,
       /// before the closing "&gt;", with nothing added around it.
       /// </summary>
       protected internal virtual string GetInfoAttributes() {
           string return3 = "";
           return return3;
       }
       protected internal abstract string GetScriptsXml();
       protected internal abstract string GetMethodScript(string method);
   }
}
