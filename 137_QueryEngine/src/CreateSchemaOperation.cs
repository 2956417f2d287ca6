/*
 * Builds schema script files for database tables. CreateSchemaOperation reads its inputs from an
 * IDocumentEditor, looks up the table and its columns through DbUtilities, and turns them into XML
 * with DbUtilities.BuildXmlScript. It then writes the result to a file, to a stream, or to the
 * "filedata" value. AbstractSchemaCreator instead assembles an .rsd script from column arrays held
 * in the editor, with subclasses supplying the column XML, a script section and one body per
 * HTTP-style method. It writes only a new file that lies inside the "location" folder.
 */
using System;
using System.Data.Common;
namespace QueryEngine {
  /// <summary>
  /// WriteReport must run before BuildSchema, because it sets the Context and Connection fields
  /// that BuildSchema and the lookup hooks read.
  /// </summary>
  internal class CreateSchemaOperation:IReportWriter {
    protected internal DataConnection Connection;
    protected internal IDocumentEditor Context;
    protected internal  ITableEntry Table;
    public string GetReport()
    {
      string report="<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />\r\n  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>\r\n  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>\r\n</rsb:info>";
      return report;
    }
    public virtual void WriteReport(IDocumentEditor a)
    {
      Context=a;
      Connection=(DataConnection)a.Gi("connection");
      // The "createschema" permission is checked on every call, and "diskio" is checked in
      // addition only on the branch that later writes to FileName.
      Connection.CheckProviderPermissions("createschema","CreateSchema");
      string fileName=a.vN("FileName");
      if (!StringUtil.wF(fileName)) {
        Connection.CheckProviderPermissions("diskio","CreateSchema");
      }
      ByteArrayValue stream=(ByteArrayValue)a.Gi("stream:FileStream");
      // The schema is built before any destination is chosen, so a failed lookup throws before
      // anything is written or returned.
      string schema=BuildSchema();
      if (!StringUtil.wF(fileName)) {
        FileWriter.R(a,schema,fileName,2,false);
      }
      else {
        if (!(stream==null)) {
          try {
            // An IOException from the stream is rethrown as a CdcException with code "500".
            try {
              stream.vm(StringUtil.jb(schema));
            }catch (System.IO.IOException ioError) {
              throw new CdcException("500",StringUtil.jE(ioError));
            }
          }finally {
            // PN runs whether or not the write succeeded, and anything it throws is dropped so it
            // cannot replace the write error.
            try {
              stream.PN();
            }catch (Exception) {
            }
          }
        }
        else {
          // This branch is reached when neither the FileName branch nor a stream applies; the info
          // text describes FileData as base64.
          a.bm("filedata",StringUtil.wQ(schema));
        }
      }
      // "result" is set to success only after every branch has completed, because failures throw
      // before reaching this line.
      a.bm("result","success");
      a.Ni();
    }
    private string BuildSchema()
    {
      string catalog=StringUtil.AS(Context.vN("CatalogName"),null);
      string schemaName=StringUtil.AS(Context.vN("SchemaName"),null);
      string tableName=Context.vN("TableName");
      try {
        // The option is set to true only around the table and column lookups and is reset in the
        // finally block even if a lookup throws. Failures of SetOption itself are ignored in both
        // places.
        Connection.SetOption("_ignore_generateschemafiles","true");
      }catch (Exception) {
      }
      IColumnInfo[] columns;
      try {
        Table=OpenTable(catalog,schemaName,tableName);
        // Table is reassigned, so BuildXmlScript receives the entry renamed after FileName.
        Table=WithFileName(Table,Context.vN("FileName"));
        columns=LoadColumns(catalog,schemaName,tableName);
      } finally {
        try {
          Connection.SetOption("_ignore_generateschemafiles","false");
        }catch (Exception) {
        }
      }
      IDocumentNode options=Context.Ny();
      // Each input named "rsdattr:<x>" becomes an option. The name and the prefix length, 8, are
      // passed to LikeMatcher.F to form the key.
      foreach (string attrName in Context.Na().GJ("rsdattr:*")) {
        options.DK(LikeMatcher.F(attrName,"rsdattr:".Length),Context.vN(attrName));
      }
      // The connection's UseSimpleNames option is consulted only when the SimplifyNames input
      // gives true. Both are read through StringUtil.Ax with true as the fallback argument.
      bool simplifyNames=StringUtil.Ax(Context.vN("SimplifyNames"),true);
      if (simplifyNames) {
        simplifyNames=StringUtil.Ax(Connection.GetOptionString("UseSimpleNames"),true);
      }
      string script=DbUtilities.BuildXmlScript(Table,columns,options,Context.vN("GetOp"),Context.vN("PostOp"),Context.vN("MergeOp"),Context.vN("DeleteOp"),Context.vN("GetDeletedOp"),simplifyNames);
      return script;
    }
    /// <summary>
    /// This and OpenTable are virtual hooks, so a subclass can replace the column or table lookup
    /// without changing BuildSchema.
    /// </summary>
    protected internal virtual IColumnInfo[] LoadColumns(string a,string b,string e)
    {
      IColumnInfo[] columns=DbUtilities.ListColumns((IResultSource)Connection,a,b,e);
      return columns;
    }
    protected internal virtual ITableEntry OpenTable(string a,string b,string e)
    {
      ITableEntry table=DbUtilities.ListTables(Connection,a,b,e,true,false);
      return table;
    }
    /// <summary>
    /// Returns the entry unchanged on the wF branch or if building the copy throws. Otherwise it
    /// copies the entry's other components and substitutes the name taken from StringUtil.mm(b).
    /// </summary>
    public ITableEntry WithFileName(ITableEntry a,string b)
    {
      if (StringUtil.wF(b)) {
        return a;
      }
      else {
        try {
          string name=StringUtil.mm(b);
          return ITableEntry.w(a,a.M(),a.V(),name,a.B(),a.n(),a.S(),a.U());
        }catch (Exception) {
          return a;
        }
      }
    }
  }
  internal abstract class AbstractSchemaCreator:IReportWriter {
    protected internal IDocumentEditor Context;
    protected internal DataConnection Connection;
    /// <summary>
    /// These are the script blocks emitted, in this order, each name passed to BuildScript.
    /// </summary>
    public static string[] ScriptMethods= new string[]{"GET","POST","MERGE","DELETE"};
    public string GetReport()
    {
      string report=null;
      return report;
    }
    public void WriteReport(IDocumentEditor a)
    {
      Run(a);
    }
    public void Run(IDocumentEditor a)
    {
      Context=a;
      Connection=(DataConnection)a.Gi("connection");
      string location=a.vN("location");
      string tableName=a.vN("TableName");
      string description="";
      bool createNotExist=StringUtil.Ax(a.vN("CreateNotExist"),false);
      // For TableName "Orders", the file name part is "Orders.rsd", combined with location by
      // StringUtil.H.
      string filePath=StringUtil.H(location,tableName+".rsd");
      if (!StringUtil.mn(location)) {
        throw ErrorFactory2.g("CreateSchemaBase","The {0} folder does not exist.",new object[1]{location});
      }
      // This rejects table names whose resolved path leaves the location folder, for example one
      // containing "..".
      if (!IsInsideFolder(location,filePath)) {
        throw ErrorFactory2.g("CreateSchemaBase","The {0} file is not in the {1} folder.",new object[2]{filePath,location});
      }
      // For an existing file, CreateNotExist true reports AffectedTables "0" and writes nothing,
      // while false throws.
      if (StringUtil.Q(filePath)) {
        if (createNotExist) {
          a.bm("AffectedTables","0");
          a.Ni();
        }
        else {
          throw ErrorFactory2.g("CreateSchemaBase","The {0} file exists.",new object[1]{filePath});
        }
      }
      else {
        SqlBuilder builder=new SqlBuilder();
        builder.Py("<api:script xmlns:api=\"http://apiscript.example/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.example/ns?v1\">\n\n");
        builder.Py("  <api:info title=\""+System.Security.SecurityElement.Escape(tableName)+"\" desc=\""+description+"\" other:version=\"20\" ");
        builder.Py(Header());
        builder.Py(">\n");
        builder.Py("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");
        int columnCount=Context.vP("ColumnNames");
        // All seven column arrays must have the same count as ColumnNames, because ColumnsXml
        // presumably indexes them together.
        if (!(columnCount==a.vP("ColumnAutoIncrements")&&columnCount==a.vP("ColumnDataTypes")&&columnCount==a.vP("ColumnSizes")&&columnCount==a.vP("ColumnScales")&&columnCount==a.vP("ColumnIsKeys")&&columnCount==a.vP("ColumnIsNulls")&&columnCount==a.vP("ColumnDefaults"))) {
          throw ErrorFactory2.g("Create SchemaBase","The count of attribute for columns does not match.",new object[0]);
        }
        builder.Py(ColumnsXml());
        builder.Py("  </api:info>\n\n");
        builder.Py(ScriptSection());
        for (int i=0;i<ScriptMethods.Length;i++) {
          string script=BuildScript(ScriptMethods[i]);
          // A method whose script passes the wF test gets no api:script block.
          if (!StringUtil.wF(script)) {
            builder.Py("  <api:script method=\"").Py(ScriptMethods[i]).Py("\">\n");
            builder.Py(script);
            builder.Py("  </api:script>\n");
          }
        }
        builder.Py("</api:script>");
        try {
          FileWriter.R(a,builder.ToString(),filePath,2,false);
          // AffectedTables is set to "1" only after the write succeeds. Any write failure is
          // rethrown with its message.
          a.bm("AffectedTables","1");
          a.Ni();
        }catch (Exception writeError) {
          throw ErrorFactory2.g("CreateSchemaBase","Writing CreateSchema script is failed. Error:{0}",new object[1]{StringUtil.jE(writeError)});
        }
      }
    }
    /// <summary>
    /// Both paths are resolved to full form, and the folder gets a trailing separator so that
    /// "C:\data" does not match "C:\database\x.rsd". The comparison ignores case, an empty folder
    /// means the current directory, and any exception yields false.
    /// </summary>
    private static bool IsInsideFolder(string folder,string path)
    {
      try {
        string baseDir=System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder)?".":folder);
        if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())&&!baseDir.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
          baseDir+=System.IO.Path.DirectorySeparatorChar;
        }
        string fullPath=System.IO.Path.GetFullPath(path);
        return fullPath.StartsWith(baseDir,StringComparison.OrdinalIgnoreCase);
      }catch (Exception) {
        return false;
      }
    }
    /// <summary>
    /// ColumnsXml fills the api:info element, and Header adds attributes inside its opening tag
    /// (none by default).
    /// </summary>
    protected internal abstract string ColumnsXml();
    protected internal virtual string Header()
    {
      string header="";
      return header;
    }
    /// <summary>
    /// ScriptSection is written once after api:info and before the per-method blocks built by
    /// BuildScript.
    /// </summary>
    protected internal abstract string ScriptSection();
    protected internal abstract string BuildScript(string O);
  }
}
