/*
 * Builds a schema script (an .rsd file) for a JSON-backed table and delivers it as a file, a
 * stream or base64 output. Execute resets the per-property width table, then picks the
 * backwards-compatibility writer or the new-mode writer. Each writer checks the URI and JSONPath
 * settings, resolves the output target, and invokes JsonSysColumnsCommand with this object as the
 * ISchemaHandler. That command feeds every discovered column to ReadColumnDefinition, which fills
 * m_columns and raises m_uiLengths. The writer then appends header, settings and per-method script
 * blocks to m_sbPreview, and FlushScript sends the buffer to the chosen target.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace ProviderMetadata {
  /// <summary>
  /// Encapsulates the execution of CreateSchema stored procedure.
  /// </summary>
  internal class JsonSchemaCreator : JsonOps, ActionBase, ISchemaHandler {
    /// <summary>
    /// Executes the CreateSchema stored procedure.
    /// </summary>
    /// <param name="callContext">Call context</param>
    public void Execute(ActionContext callContext) {
      // Initialize runs before anything below reads schema or connection.
      Initialize(callContext);

      // Execute any trace calls needed.
      connection.Log(LogLevel.Finer, "CreateSchema");

      // Zero every tracked width so earlier maxima don't carry over. ReadColumnDefinition only
      // raises these values, and a width still at 0 later makes Attribute omit that attribute for
      // every column.
      foreach(string s in PROPS) {
        m_uiLengths.Set(s, 0);
      }

      try {
        // A missing value falls back to false, so new mode is the default.
        if (StringUtil.ToBool(schema.Get("BackwardsCompatibilityMode"), false)) {
          WriteCompatibilitySchema(callContext);
        }
        else {
          WriteSchema(callContext);
        }
      }
      finally {
        // The stream is closed whether generation succeeded or threw. A failure while closing is
        // swallowed so it cannot replace an exception already in flight. m_writer is only set when
        // WriteToFile is false.
        if (m_writer != null) {
          try {
            m_writer.Close();
          }
          catch (Exception) { }
        }
      }
    }

    /// <summary>
    /// This layout requires JSONPath and writes it as RepeatElement. Columns carry valueFormat but
    /// no key, references or pushElementName attributes, and column names are written unquoted.
    /// </summary>
    public void WriteCompatibilitySchema(ActionContext callContext) {
      ValidateConnection(schema, false);
      string sMethod = StringUtil.ValueOrDefault(schema.Get("Method"), "GET").ToUpper();
      string sData = schema.Get("Data");
      string sContentType = schema.Get("ContentType");
      string strTableName = schema.Get("TableName");

      // The output target is resolved before column discovery, so a missing or outside Location
      // fails before any columns are fetched.
      GetSchemaLocation(strTableName);

      schema.Set("table", strTableName);

      // Passing this as the handler routes each discovered column through ReadColumnDefinition.
      // That fills m_columns and the widths WriteHeader needs.
      callContext.Invoke(new JsonSysColumnsCommand(), schema, this);

      // Nothing has been flushed yet, so this error leaves no partial schema behind.
      if (m_columns.GetCount() == 0) {
        throw new ConnectorException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }

      WriteHeader(strTableName, false /* isNewMode */);
      //backwards compatibility tags;
      m_sbPreview.Append("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"" + DoubleEscapeXML(schema.Get("BackwardsCompatibilityMode")) + "\" />\n");
      // The URI goes through DoubleEscape, which handles a separator-delimited list of several
      // URIs.
      m_sbPreview.Append("  <api:set attr=\"uri\" value=\"" + DoubleEscape(schema.Get("URI")) + "\" />\n\n");
      m_sbPreview.Append("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
      m_sbPreview.Append("  <api:set attr=\"RepeatElement\" value=\"" + DoubleEscapeXML(schema.Get("JSONPath")) + "\" />\n\n");
      WriteScriptTags(sMethod, sData, sContentType);

      m_sbPreview.Append("</api:script>");
      FlushScript(callContext, strTableName);
    } // END WriteCompatibilitySchema

    /// <summary>
    /// New-mode layout: quoted column names, key, references and pushElementName attributes, and
    /// optional JSONFormat, DataModel, URI, JSONPath and parent-table settings.
    /// </summary>
    public void WriteSchema(ActionContext callContext) {
      ValidateConnection(schema, true /* isNewMode */);
      string sMethod = StringUtil.ValueOrDefault(schema.Get("Method"), "GET").ToUpper();
      string sData = schema.Get("Data");
      string sContentType = schema.Get("ContentType");
      string strTableName = schema.Get("TableName");

      GetSchemaLocation(strTableName);

      schema.Set("table", strTableName);

      callContext.Invoke(new JsonSysColumnsCommand(), schema, this);

      if (m_columns.GetCount() == 0) {
        throw new ConnectorException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }

      String strJSONPath = null;
      string strParentTableName = null;
      string strParentTablePath = null;
      try {
        // Values stored for an existing table take precedence. If the lookup throws, all three
        // stay null, and JSONPath falls back to the property further down.
        DocumentSource tableData = ConnectionHelper.GetTableInfo(callContext, strTableName, false /*useSchemaFile*/);
        strJSONPath = tableData.GetValue("jsonpath");
        strParentTableName = tableData.GetValue("parenttablename");
        strParentTablePath = tableData.GetValue("parenttablepath");
      }
      catch(Exception) { } // ignore this could be an existing table

      // parse generateschemaoptions
      IList<string> akzOptions = new List<string>();
      // Options are upper-cased before splitting, so matching is case-insensitive. For example,
      // "omituri,x" becomes OMITURI and X, which suppresses the URI line.
      string[] asOptions = StringUtil.SplitString(StringUtil.ValueOrDefault(schema.Get("generateschemaoptions"), "").ToUpper(), ",");
      for (int i = 0; i < asOptions.Length; i++) {
        akzOptions.Add(asOptions[i]);
      }

      WriteHeader(strTableName, true /* isNewMode */);
       bool hasNoDataModel = false;
      // A missing JSONFormat counts as JSON and writes nothing. Any other value is written.
      // JSONROWS (in any case) also suppresses the DataModel line, while every other format keeps
      // it.
      if (!StringUtil.ValueOrDefault(schema.Get("JSONFormat"), "JSON").ToUpper().Equals("JSON")) {
        m_sbPreview.Append("  <api:set attr=\"JSONFormat\" value=\"" + schema.Get("JSONFormat") + "\" />\n");
        hasNoDataModel = schema.Get("JSONFormat").ToUpper().Equals("JSONROWS");
      }
      if (!hasNoDataModel) {
        m_sbPreview.Append("  <api:set attr=\"DataModel\" value=\"" + schema.Get("DataModel") + "\" />\n");
      }

      //only set these properties for static schemes
      if(!akzOptions.Contains("OMITURI"))
      {
        m_sbPreview.Append("  <api:set attr=\"URI\" value=\"" + DoubleEscape(schema.Get("URI")) + "\" />\n");
      }      
      m_sbPreview.Append("\n");
      // Used only when the table lookup produced nothing. An absent property yields an empty
      // JSONPath attribute rather than null.
      if (StringUtil.IsNullOrEmpty(strJSONPath)) {
        strJSONPath = StringUtil.ValueOrDefault(schema.Get("JSONPath"), "");
      }
      m_sbPreview.Append("  <api:set attr=\"JSONPath\" value=\"" + DoubleEscapeXML(strJSONPath) + "\" />\n");
      if (!StringUtil.IsNullOrEmpty(strParentTableName)) {
        m_sbPreview.Append("  <api:set attr=\"ParentTableName\" value=\"" + DoubleEscapeXML(strParentTableName) + "\" />\n");
      }
      if (!StringUtil.IsNullOrEmpty(strParentTablePath)) {
        m_sbPreview.Append("  <api:set attr=\"ParentTablePath\" value=\"" + DoubleEscapeXML(strParentTablePath) + "\" />\n");
      }
      m_sbPreview.Append("\n");

      WriteScriptTags(sMethod, sData, sContentType);

      m_sbPreview.Append("</api:script>");
      FlushScript(callContext, strTableName);
    } // END WriteSchema

    /// <summary>
    /// Opens the script root and the api:info block. The title is double-escaped, and one padded
    /// attr line is written per collected column, in the order the columns arrived.
    /// </summary>
    private void WriteHeader(string strTableName, bool isNewMode) {
      m_sbPreview.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
      m_sbPreview.Append("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
      m_sbPreview.Append("  <api:info title=\"" + AsApiScriptString(strTableName) + "\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
      m_sbPreview.Append("    <!-- You can modify the name, type, and column size here. -->\n");
      foreach (ColumnDefinition column in m_columns) {
        WriteColumn(column, isNewMode);
      }
      m_sbPreview.Append("  </api:info>\n\n");
    } // END WriteHeader

    private void WriteColumn(ColumnDefinition column, bool isNewMode) {
      // Only new mode quotes the column name. ReadColumnDefinition measured the raw name, so
      // quoting may add characters beyond the padded width.
      string a = isNewMode ? StringUtil.QuoteValue(column.ColumnName, false, true) : column.ColumnName;
      m_sbPreview.Append("    <attr" + Attribute("ColumnName", a, "name"));
      m_sbPreview.Append(Attribute("DataTypeName", column.DataTypeName, "xs:type"));
      if (column.IsReadOnly) {
        // Both readonly variants are 18 characters, so whatever follows stays aligned across rows.
        m_sbPreview.Append(" readonly=\"true\"  ");
      } else {
        m_sbPreview.Append(" readonly=\"false\" ");
      }

      if (isNewMode) {
        if (column.IsKey) {
          m_sbPreview.Append(" key=\"true\" ");
        }
        else {
          // Twelve spaces match the length of ' key="true" ', which keeps keyed and unkeyed rows
          // aligned.
          m_sbPreview.Append("            ");
        }
      }
      m_sbPreview.Append(Attribute("other:xPath", column.XPath));

      if (isNewMode) {
        m_sbPreview.Append(Attribute("References", column.References, "references"));
        m_sbPreview.Append(Attribute("other:pushElementName", column.PushElementName));
      }
      else {
        m_sbPreview.Append(Attribute("other:valueFormat", column.ValueFormat));
      }
    
      m_sbPreview.Append(" />\n");
    } // END WriteColumn

    /// <summary>
    /// The GET block sends the configured method with optional data and calls operationName. The
    /// POST, MERGE (sent as PUT) and DELETE blocks call the same operation but throw a 500 error
    /// first.
    /// </summary>
    private void WriteScriptTags(string sMethod, string sData, string sContentType) {
      m_sbPreview.Append("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
      m_sbPreview.Append("  <api:script method=\"GET\">\n");
      m_sbPreview.Append("    <api:set attr=\"method\" value=\"" + this.DoubleEscapeXML(sMethod) + "\"/>\n");
      if (!StringUtil.IsNullOrEmpty(sData)) {
        // A content type is written only when request data is also present.
        if (!StringUtil.IsNullOrEmpty(sContentType))
          m_sbPreview.Append("    <api:set attr=\"contenttype\" value=\"" + this.DoubleEscapeXML(sContentType) + "\"/>\n");
        m_sbPreview.Append("    <api:setc attr=\"data\">" + StringUtil.EscapeXml(sData) + "</api:setc>\n");
      }
      m_sbPreview.Append("    <api:call op=\"" + this.operationName + "\">\n");
      m_sbPreview.Append("      <api:push/>\n");
      m_sbPreview.Append("    </api:call>\n");
      m_sbPreview.Append("  </api:script>\n\n");

      m_sbPreview.Append("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
      m_sbPreview.Append("  <api:script method=\"POST\">\n");
      m_sbPreview.Append("    <api:set attr=\"method\" value=\"POST\"/>\n");
      m_sbPreview.Append("    <api:call op=\"" + this.operationName + "\">\n");
      m_sbPreview.Append("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
      m_sbPreview.Append("      <api:push/>\n");
      m_sbPreview.Append("    </api:call>\n");
      m_sbPreview.Append("  </api:script>\n\n");

      m_sbPreview.Append("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
      m_sbPreview.Append("  <api:script method=\"MERGE\">\n");
      m_sbPreview.Append("    <api:set attr=\"method\" value=\"PUT\"/>\n");
      m_sbPreview.Append("    <api:call op=\"" + this.operationName + "\">\n");
      m_sbPreview.Append("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
      m_sbPreview.Append("      <api:push/>\n");
      m_sbPreview.Append("    </api:call>\n");
      m_sbPreview.Append("  </api:script>\n\n");

      m_sbPreview.Append("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
      m_sbPreview.Append("  <api:script method=\"DELETE\">\n");
      m_sbPreview.Append("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
      m_sbPreview.Append("    <api:call op=\"" + this.operationName + "\">\n");
      m_sbPreview.Append("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
      m_sbPreview.Append("      <api:push/>\n");
      m_sbPreview.Append("    </api:call>\n");
      m_sbPreview.Append("  </api:script>\n\n");
    } // END WriteScriptTags

    /// <summary>
    /// Output precedence is file path, then stream, then base64 in FileData. GetSchemaLocation sets
    /// one of the first two, so the base64 branch runs only when that produced no target. The
    /// success output and message are set in every case.
    /// </summary>
    private void FlushScript(ActionContext callContext, string strTableName) {
      if (m_sLocation != null) {
        StringUtil.WriteToFile(m_sbPreview.ToString(), m_sLocation);
      } else if (m_writer != null) {
        FileIO.StreamWrite((Stream)m_writer, m_sbPreview.ToString(), "utf-8");
      }
      else {
        string s = StringUtil.ToBase64(m_sbPreview.ToString());
        callContext.SetOutput("FileData", s);
      }

      callContext.SetOutput("result", "Success");
      callContext.AddMessage("Schema: " + strTableName + ".rsd", "The schema was created.");
    } // END FlushScript

    /// <summary>
    /// Null or empty input comes back unchanged. Otherwise EscapeXml is applied twice.
    /// </summary>
    private string AsApiScriptString(String string1) {
      string result;
      if (StringUtil.IsNullOrEmpty(string1)) {
        result = string1;
      }
      else {
        result = StringUtil.EscapeXml(StringUtil.EscapeXml(string1));
      }
      return result;
    } // END AsApiScriptString

    /// <summary>
    /// After one EscapeXml pass, backslashes are doubled first and only then are brackets prefixed.
    /// For example, "$.a[0]" becomes "$.a\[0\]". If the order were reversed, the backslashes added
    /// for brackets would be doubled again.
    /// </summary>
    private string DoubleEscapeXML(String string1) {
      string result;
      if (StringUtil.IsNullOrEmpty(string1)) {
        result = string1;
      }
      else {
        string1 = StringUtil.EscapeXml(string1);
        string1 = string1.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
        result = string1;
      }
      return result;
    } // END DoubleEscapeXML

    /// <summary>
    /// Uses the property name itself as the attribute name written out.
    /// </summary>
    private string Attribute(string strName, string strValue) {
      string strResult = Attribute(strName, strValue, strName);
      return strResult;
    } // END Attribute

    /// <summary>
    /// The width is looked up by the property key, not by uiName. A width of 0 means no column had
    /// text for this property, so the attribute is dropped entirely. Otherwise the text is a
    /// leading space, uiName="value", and padding.
    /// </summary>
    private string Attribute(string strName, string value, string uiName) {
      int uiWidth = m_uiLengths.Get(strName);
      StringBuilder sb;
      int j;
      if (uiWidth == 0) {
        return "";
      }
      sb = new StringBuilder(" ");
      value = AsApiScriptString(value);
      if (!StringUtil.IsNullOrEmpty(value)) {
        if (strName.Length > 0) {
          sb.Append(uiName + "=\"" + value + "\"");
        }
        j = value.Length;
      }
      else {
        j = 0;
        // An empty value fills the whole slot: its width plus the name plus the three characters
        // for =, " and ". For example, with a widest ColumnName of 10 and uiName "name", the value
        // "id" gives ' name="id"' plus 8 spaces, 18 characters. An empty value gives 1 + 17
        // spaces, also 18.
        uiWidth += uiName.Length + 3;
      }
      for (int i = j; i < uiWidth; i++) { sb.Append(" "); }
      return sb.ToString();
    } // END Attribute

    private string DoubleEscape(string strData) {
      string[] asData = StringUtil.SplitString(strData, uriSeparator);
      StringBuilder sb = new StringBuilder();
      int i = 0;
      for (; i < asData.Length; i++) {
        if (i != 0) {
          sb.Append(",");
        }
        if (CommonSettings.IsDataTag(asData[i])) {
          sb.Append(asData[i].Replace("\\", "/"));
        }
        else if (asData[i].StartsWith("file://")) {
          sb.Append("file://").Append(StringUtil.Escape(asData[i].Substring(7)));
        }
        else {
          sb.Append(StringUtil.Escape(asData[i]));
        }
      }
      string res = DoubleEscapeXML(sb.ToString());
      return res;
    } // END DoubleEscape

    /// <summary>
    /// WriteToFile defaults to true and then requires the connection's schema Location. The file
    /// name comes from FileName or from the quoted table name plus ".rsd". When WriteToFile is
    /// false, a FileStream object is created instead and the computed path is not used.
    /// </summary>
    private void GetSchemaLocation(String table) {
      bool isWiteToFile = StringUtil.ToBool(schema.Get("WriteToFile"), true);
      String schemaDir = connection.GetSchemaLocation();

      if (isWiteToFile) {
        if (StringUtil.IsNullOrEmpty(schemaDir)) {
          throw ExceptionFactory.OperationFailed("JSON", StringUtil.Format("The connection property '{0}' must be specified.", "Location"), new object[0]);
        }
        else {
          connection.Log(LogLevel.MetadataOnly, "CreateSchema");
        }
      }

      string fileName = StringUtil.ValueOrDefault(schema.Get("FileName"), StringUtil.QuoteValue(table, false, true) + ".rsd");
      string loc = StringUtil.CombinePath(schemaDir, fileName);
      if (isWiteToFile) {
        // Rejects a FileName whose combined path resolves outside Location, such as one climbing
        // out with "..".
        if (!IsInsideFolder(schemaDir, loc)) {
          throw ExceptionFactory.OperationFailed("JSON", StringUtil.Format("The schema file must be located within the folder given by the connection property '{0}'.", "Location"), new object[0]);
        }
        m_sLocation = loc;
      } else {
        m_writer = (OutputStream) context.CreateObject("stream:FileStream");
      }
    } // END of GetSchemaLocation

    /// <summary>
    /// Both paths are made absolute first. A trailing separator is forced on the root so that a
    /// folder "schemas" does not accept "schemas2/a.rsd". The comparison is ordinal and ignores
    /// case.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path) {
      string root = Path.GetFullPath(folder);
      if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
        root += Path.DirectorySeparatorChar;
      }
      string full = Path.GetFullPath(path);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    } // END IsInsideFolder

    /// <summary>
    /// Always returns an empty description.
    /// </summary>
    public string GetDescription() {
      string result = "";
      return result;
    } // END GetDescription

    /// <summary>
    /// The connection parameter is the schema request here, not the connection field. A URI is
    /// required in both modes, but JSONPath is required only when isNewMode is false.
    /// </summary>
    private void ValidateConnection(HttpRequest connection, bool isNewMode) {
      if (!StringUtil.IsNullOrEmpty(connection.Get("uri"))) {
        if (!isNewMode && StringUtil.IsNullOrEmpty(connection.Get("jsonpath"))) {
          throw new ConnectorException("JSONConnection", "When BackwardsCompatibilityMode=true, JSONPath must be specified using the connection property or procedure parameter.");
        }
      }
      else {
        throw new ConnectorException("JSONConnection", "A URI must be specified using the connection property or procedure parameter.");
      }
    } // END ValidateConnection

    /// <summary>
    /// Called once per column discovered by JsonSysColumnsCommand. Widths are measured on the same
    /// AsApiScriptString form that Attribute writes, so padding matches the emitted text. A null
    /// property is skipped and cannot lower a width.
    /// </summary>
    public void ReadColumnDefinition(HttpRequest a) {
      ColumnDefinition c = new ColumnDefinition();
      c.ColumnName = a.Get("ColumnName");
      c.DataTypeName = a.Get("DataTypeName");
      c.IsReadOnly = StringUtil.ToBool(a.Get("IsReadOnly"), false);
      c.IsKey = StringUtil.ToBool(a.Get("IsKey"), false);
      c.XPath = a.Get("other:xPath");
      c.ValueFormat = a.Get("other:valueFormat");
      c.References = a.Get("References");
      c.PushElementName = a.Get("other:pushElementName");


      foreach (string prop in PROPS) {
        string value = a.Get(prop);
        if (value == null) {
          continue;
        }
        int width = AsApiScriptString(value).Length;
        if (width > m_uiLengths.Get(prop)) {
          m_uiLengths.Set(prop, width);
        }
      }
      m_columns.Add(c);
    } // END ReadColumnDefinition

    /// <summary>
    /// Insertion order here is the order columns appear in the header.
    /// </summary>
    private IndexedList<ColumnDefinition> m_columns = new IndexedList<ColumnDefinition>();
    /// <summary>
    /// Maps each PROPS entry to the longest escaped value seen, and drives padding and omission in
    /// Attribute.
    /// </summary>
    private KeyedMap<string, int> m_uiLengths = new KeyedMap<string, int>();
    /// <summary>
    /// IsReadOnly and IsKey are absent because WriteColumn writes them as fixed-width text.
    /// </summary>
    private static string[] PROPS = new string[] { "ColumnName", "DataTypeName",  "References", "other:xPath", "other:valueFormat", "other:pushElementName" };
    /// <summary>
    /// Written into every api:call op in the generated script blocks.
    /// </summary>
    protected internal string operationName = "jsonproviderGet";
    /// <summary>
    /// Set by GetSchemaLocation when writing to a file. FlushScript checks it before m_writer.
    /// </summary>
    private string m_sLocation;
    /// <summary>
    /// Set by GetSchemaLocation only when WriteToFile is false. Execute closes it after flushing.
    /// </summary>
    private OutputStream m_writer;
    /// <summary>
    /// Accumulates the whole script, which FlushScript writes out in one piece.
    /// </summary>
    private QueryStringBuilder m_sbPreview = new QueryStringBuilder();
  } // END JsonSchemaCreator

  /// <summary>
  /// Holds whatever ReadColumnDefinition copies from the command's output.
  /// </summary>
  internal sealed class ColumnDefinition {
    internal string ColumnName = "";
    internal string DataTypeName = "";
    internal bool IsReadOnly = false;
    internal bool IsKey = false;
    internal string XPath = "";
    internal string ValueFormat = "";
    internal string References = "";
    internal string PushElementName = "";
  }

  /// <summary>
  /// Initializes and drops the error table, swallowing every exception so this action never reports
  /// a failure.
  /// </summary>
  internal class SilentJsonProcedure : JsonOps, ActionBase {
    public void Execute(ActionContext a) {
      try {
        Initialize(a);
        DropErrorTable();
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// Documentation for this operation.
    /// </summary>
    public string GetDescription() {
      // Always returns an empty description.
      string result = "";
      return result;
    }
  } // END SilentJsonProcedure
}
