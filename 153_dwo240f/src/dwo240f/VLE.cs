/*
 * Builds a schema script for one table and either writes it to a file or returns it as output.
 * Exec picks one of two builders from the BackwardsCompatibilityMode attribute. Each builder
 * checks its attributes and runs VLN with this object as its callback, so FireItem fills items. It
 * then turns those items into columns, records the widest value per attribute and appends the
 * header, one padded attr line per column, settings and method scripts to output. OpenOutput runs
 * only after the text is complete and before WriteResult, which uses schemaStream to choose
 * between the stream and the FileData output.
 */
using System;
using System.IO;
using MelmeTro;

namespace dwo240f{
  /// <summary>
  /// The class is both the operation and the callback handed to VLN, so items from that child call
  /// reach this instance's FireItem.
  /// </summary>
  internal class VLE : VLq, MelmeTro.RSBOperation, MelmeTro.RSBCallback {
    /// <summary>
    /// Stays null until OpenOutput runs. If it is still null there, WriteResult returns the text as
    /// FileData instead of writing it, and Exec's finally skips it.
    /// </summary>
    private JDW schemaStream;
    public void Exec(MelmeTro.RSBContext context)  {      
      base.Q(context);
      base.d.G(hD.V, "CreateSchema");
      try  {
        // The attribute defaults to false, so leaving it out selects the JSON-mode builder Q.
        if (LA.LS(dta.GetAttr("BackwardsCompatibilityMode"), false)) {
          S(context);
        }
        else {
          Q(context);
        }
      }
      finally  {
        // The stream is null when a failure came before OpenOutput. Exceptions from Ts are
        // swallowed so they cannot replace an exception already leaving the try block.
        if (this.schemaStream != null) {
          try {
            this.schemaStream.Ts();
          }
          catch (Exception) {
          }
        }      
      }
    }
    /// <summary>
    /// Backwards-compatible builder: jsonpath is required, columns get no key or references, and
    /// JSONPath is written out as RepeatElement.
    /// </summary>
    public void S(MelmeTro.RSBContext context) {
      Validate(dta, false);
      string method = LA.LU(dta.GetAttr("Method"), "GET").ToUpper();
      string data = dta.GetAttr("Data");
      string contentType = dta.GetAttr("ContentType");
      string tableName = dta.GetAttr("TableName");
      // WriteToFile defaults to true, so a call without it needs a Location.
      bool writeToFile = LA.LS(dta.GetAttr("WriteToFile"), true);
      string location = base.d.BR();
      // The location is checked before the child call, so a missing Location fails before any
      // items are fetched.
      CheckLocation(writeToFile, location);
      dta.SetAttr("table", tableName);
      // During this call VLN hands items back through FireItem into items, and GetColumns reads
      // that list next. This call must therefore come first.
      context.Call((MelmeTro.RSBOperation)(new VLN()), dta, (MelmeTro.RSBCallback)this);
      DDW[] columns = GetColumns(tableName);
      // Widths must be recorded before WriteInfo, because FormatAttribute pads every attribute to
      // the widths stored here.
      MeasureColumns(columns);
      WriteInfo(columns, tableName, false);
      this.output.Pu("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"")
        .Pu(EscapeValue(dta.GetAttr("BackwardsCompatibilityMode")))
        .Pu("\" />\n");
      this.output.Pu("  <api:set attr=\"uri\" value=\"")
        .Pu(FormatUris(dta.GetAttr("URI")))
        .Pu("\" />\n\n");
      this.output.Pu("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
      this.output.Pu("  <api:set attr=\"RepeatElement\" value=\"")
        .Pu(EscapeValue(dta.GetAttr("JSONPath")))
        .Pu("\" />\n\n");
      WriteMethods(method, data, contentType);
      this.output.Pu("</api:script>");
      // Called after the closing tag so that the whole text exists before WriteResult picks a
      // target.
      OpenOutput(tableName, writeToFile, location);
      WriteResult(context, tableName);
    }
    /// <summary>
    /// JSON-mode builder. It also reads jsonpath and the parent table name and path from the table
    /// info, and it honours generateschemaoptions.
    /// </summary>
    public void Q(MelmeTro.RSBContext context) {
      Validate(dta, true);
      string method = LA.LU(dta.GetAttr("Method"), "GET").ToUpper();
      string data = dta.GetAttr("Data");
      string contentType = dta.GetAttr("ContentType");
      string tableName = dta.GetAttr("TableName");
      bool writeToFile = LA.LS(dta.GetAttr("WriteToFile"), true);
      string location = base.d.BR();
      CheckLocation(writeToFile, location);
      dta.SetAttr("table", tableName);
      context.Call((MelmeTro.RSBOperation)(new VLN()), dta, (MelmeTro.RSBCallback)this);
      DDW[] columns = GetColumns(tableName);
      MeasureColumns(columns);
      string jsonPath = null;
      string parentTableName = null;
      string parentTablePath = null;
      // Any failure while reading the table info is ignored, and the three values stay null.
      // JSONPath then falls back to the attribute below.
      try {
        DJf tableInfo = IO.S(context, tableName, false);
        jsonPath = tableInfo.ML("jsonpath");
        parentTableName = tableInfo.ML("parenttablename");
        parentTablePath = tableInfo.ML("parenttablepath");
      }
      catch (Exception) {}
      gEA<string> options = new gEA<string>();
      // The options text is upper-cased before splitting, so "omituri" still matches OMITURI
      // below.
      string optionsText = LA.LU(dta.GetAttr("generateschemaoptions"), "").ToUpper();
      string[] optionList = LA.NS(optionsText, ",");
      for (int index = 0; index < optionList.Length; index++) {
        options.Add(optionList[index]);
      }
      WriteInfo(columns, tableName, true);
      bool isJsonRows = false;
      // JSONFormat is written only when it differs from the default JSON. For example, "jsonrows"
      // writes the attribute and sets isJsonRows.
      if (!LA.LU(dta.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSON")) 
      {
        this.output.Pu("  <api:set attr=\"JSONFormat\" value=\"")
            .Pu(dta.GetAttr("JSONFormat"))
            .Pu("\" />\n");
        isJsonRows = dta.GetAttr("JSONFormat").ToUpper().Equals("JSONROWS");
      }
      // DataModel is left out only for JSONROWS format.
      if (!isJsonRows) {
        this.output.Pu("  <api:set attr=\"DataModel\" value=\"")
            .Pu(dta.GetAttr("DataModel"))
            .Pu("\" />\n");
      }
      if (!options.Contains("OMITURI")) {
        this.output.Pu("  <api:set attr=\"URI\" value=\"")
            .Pu(FormatUris(dta.GetAttr("URI")))
            .Pu("\" />\n");
      }
      this.output.Pu("\n");
      // A JSONPath from the table info takes priority; the JSONPath attribute is used only when
      // that value is empty by LA.Gh.
      if (LA.Gh(jsonPath)) {
        jsonPath = LA.LU(dta.GetAttr("JSONPath"), "");
      }
      this.output.Pu("  <api:set attr=\"JSONPath\" value=\"")
          .Pu(EscapeValue(jsonPath))
          .Pu("\" />\n");
      if (!LA.Gh(parentTableName)) {
        this.output.Pu("  <api:set attr=\"ParentTableName\" value=\"")
            .Pu(EscapeValue(parentTableName))
            .Pu("\" />\n");
      }
      if (!LA.Gh(parentTablePath)) {
        this.output.Pu("  <api:set attr=\"ParentTablePath\" value=\"")
            .Pu(EscapeValue(parentTablePath))
            .Pu("\" />\n");
      }
      this.output.Pu("\n");
      WriteMethods(method, data, contentType);
      this.output.Pu("</api:script>");
      OpenOutput(tableName, writeToFile, location);
      WriteResult(context, tableName);
    }
    /// <summary>
    /// In jsonMode each column name first passes through LA.oK, and the key flag, References and
    /// pushElementName are written instead of valueFormat.
    /// </summary>
    private void WriteInfo(DDW[] columns, string tableName, bool jsonMode) {
      this.output.Pu("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
      this.output.Pu("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
      this.output.Pu("  <api:info title=\"")
        .Pu(EscapeXml(tableName))
        .Pu("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
      this.output.Pu("    <!-- You can modify the name, type, and column size here. -->\n");
      DDW[] list = columns;
      for (int index = 0; index < list.Length; index++) {
        DDW column = list[index];
        WriteColumn(column, jsonMode);
      }
      this.output.Pu("  </api:info>\n\n");
    }
    private void WriteColumn(DDW column, bool jsonMode) {
      string name = jsonMode ? LA.oK(column.U(), false, true) : column.U();
      this.output.Pu("    <attr").Pu(FormatAttribute("ColumnName", name, "name"));
      this.output.Pu(FormatAttribute("DataTypeName", gWf.EM(column.b()), "xs:type"));
      // The returned array is read as size, precision and scale at indexes 0, 1 and 2.
      string[] sizes = IO.Qw(column);
      this.output.Pu(FormatAttribute("ColumnSize", sizes[0],"columnsize"));
      this.output.Pu(FormatAttribute("precision", sizes[1],"precision"));
      this.output.Pu(FormatAttribute("scale", sizes[2],"scale"));
      // Both literals are 18 characters long, and the key literal and its blank alternative are 12
      // each, so the columns after them stay aligned.
      if (column.sO()) {
        this.output.Pu(" readonly=\"true\"  ");
      }
      else {
        this.output.Pu(" readonly=\"false\" ");
      }
      if (jsonMode) {
        if (column.sq()) {
          this.output.Pu(" key=\"true\" ");
        }
        else {
          this.output.Pu("            ");
        }
      }
      this.output.Pu(FormatOtherAttribute("other:xPath", column.ML("xPath")));
      if (jsonMode) {
        this.output.Pu(FormatAttribute("References", column.sw(), "references"));
        this.output.Pu(FormatOtherAttribute("other:pushElementName", column.ML("pushElementName")));
      } else {
        this.output.Pu(FormatOtherAttribute("other:valueFormat", column.ML("valueFormat")));
      }
      this.output.Pu(" />\n");
    } 
    /// <summary>
    /// Only the GET script pushes results from the operation named by d. The POST, MERGE (sent as
    /// PUT) and DELETE scripts throw a 500 before the push. A content type is written only when
    /// data is present.
    /// </summary>
    private void WriteMethods(string method, string data, string contentType) {
      this.output.Pu("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
      this.output.Pu("  <api:script method=\"GET\">\n");
      this.output.Pu("    <api:set attr=\"method\" value=\"")
          .Pu(EscapeValue(method))
          .Pu("\"/>\n");
      if (!LA.Gh(data)) {
        if (!LA.Gh(contentType)) {
          this.output.Pu("    <api:set attr=\"contenttype\" value=\"")
            .Pu(EscapeValue(contentType))
            .Pu("\"/>\n");
        }
        this.output.Pu("    <api:setc attr=\"data\">")
          .Pu(LA.Gv(data))
          .Pu("</api:setc>\n");      
      }
      this.output.Pu("    <api:call op=\"")
        .Pu(this.d)
        .Pu("\">\n");
      this.output.Pu("      <api:push/>\n");
      this.output.Pu("    </api:call>\n");
      this.output.Pu("  </api:script>\n\n");
      this.output.Pu("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
      this.output.Pu("  <api:script method=\"POST\">\n");
      this.output.Pu("    <api:set attr=\"method\" value=\"POST\"/>\n");
      this.output.Pu("    <api:call op=\"")
        .Pu(this.d)
        .Pu("\">\n");
      this.output.Pu("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
      this.output.Pu("      <api:push/>\n");
      this.output.Pu("    </api:call>\n");
      this.output.Pu("  </api:script>\n\n");
      this.output.Pu("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
      this.output.Pu("  <api:script method=\"MERGE\">\n");
      this.output.Pu("    <api:set attr=\"method\" value=\"PUT\"/>\n");
      this.output.Pu("    <api:call op=\"")
        .Pu(this.d)
        .Pu("\">\n");
      this.output.Pu("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
      this.output.Pu("      <api:push/>\n");
      this.output.Pu("    </api:call>\n");
      this.output.Pu("  </api:script>\n\n");
      this.output.Pu("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
      this.output.Pu("  <api:script method=\"DELETE\">\n");
      this.output.Pu("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
      this.output.Pu("    <api:call op=\"")
        .Pu(this.d)
        .Pu("\">\n");
      this.output.Pu("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
      this.output.Pu("      <api:push/>\n");
      this.output.Pu("    </api:call>\n");
      this.output.Pu("  </api:script>\n\n");
    } 
    /// <summary>
    /// With no stream, the text passes through LA.sW and is returned as FileData. Otherwise it is
    /// written to the stream as utf-8. Both paths report success and push an item named after the
    /// .rsd file.
    /// </summary>
    private void WriteResult(MelmeTro.RSBContext context, string tableName) {
      if (this.schemaStream == null) {
        string text = this.output.ToString();
        text = LA.sW(text);
        context.SetOutput("FileData", text);
      }
      else {
        gsA.a((Stream)schemaStream, this.output.ToString(), "utf-8");
      }
      context.SetOutput("result", "Success");
      context.PushItem("Schema: " + tableName + ".rsd", "The schema was created.");
    }
    private string EscapeXml(string value) {
      string result;
      if (LA.Gh(value)) {
        result = value;
      } else {
        result = LA.Gv(LA.Gv(value));
      }
      return result;
    }
    /// <summary>
    /// Backslashes are doubled before brackets are escaped. This stops the backslashes added in
    /// front of brackets from being doubled again. For example, a[b\ becomes a\[b\\.
    /// </summary>
    private string EscapeValue(string value) {
      string result;
      if (LA.Gh(value)) {
        result = value;
      } else {
        value = LA.Gv(value);
        value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
        result = value;
      }
      return result;
    }
    private string FormatOtherAttribute(string key, string value) {
      string result = FormatAttribute(key, value, key);
      return result;
    }
    /// <summary>
    /// A width of 0 means no column had a non-empty value for this key, so the attribute is left
    /// out of every line.
    /// </summary>
    private string FormatAttribute(string key, string value, string attributeName) {
      int width = this.columnWidths.S(key);
      if (width == 0) {
        return "";
      }
      // The builder starts with one space, which separates the attribute from the text before it.
      JqO builder = new JqO(" ");
      value = EscapeXml(value);
      int length;
      if (!LA.Gh(value)) {
        if (key.Length > 0) {
          builder.Pu(attributeName).Pu("=\"").Pu(value).Pu("\"");
        }
        length = value.Length;
      }
      else {
        // An empty value pads to the width plus the length of name, equals sign and two quotes
        // (+3), the space a filled attribute would take. For example, with width 10 and name
        // scale, value 2 gives " scale=\"2\"" plus 9 spaces (19 characters), and no value gives
        // 1+18 spaces (also 19).
        length = 0;
        width = width + attributeName.Length + 3;
      }
      for (int index = length; index < width; index++) {
        builder.Pu(" ");
      }
      return builder.ToString();
    }
    private string FormatUris(string uris) {
      string[] parts = LA.NS(uris, base.i);
      JqO builder = new JqO();
      for (int index = 0; index < parts.Length; index++) {
        if (index > 0) {
          builder.Pu(",");
        }
        if (VVI.y(parts[index])) {
          builder.Pu(parts[index].Replace("\\", "/"));
        }
        else if (parts[index].StartsWith("file://")) {
          builder.Pu("file://").Pu(LA.G(parts[index].Substring(7)));
        }
        else {
          builder.Pu(LA.G(parts[index]));
        }
      }
      string result = EscapeValue(builder.ToString());
      return result;
    } 
    /// <summary>
    /// The FileName attribute wins; otherwise the name is the table name after LA.oK plus ".rsd",
    /// joined to the location by LA.LL.
    /// </summary>
    private void OpenOutput(string tableName, bool writeToFile, string location) {
      string fileName = LA.LU(dta.GetAttr("FileName"), LA.oK(tableName, false, true)+".rsd");
      string path = LA.LL(location, fileName);
      if (writeToFile) {
        schemaStream = (JDW)gsA.a(base.A, path, 2, false);
      }
      else {
        // When not writing to a file, the stream comes from the "stream:FileStream" object. If
        // that is null, WriteResult falls back to FileData.
        schemaStream = (JDW)base.A.GetObject("stream:FileStream");
      }
    }
    private void CheckLocation(bool writeToFile, string location) {
      if (writeToFile) {
        if (LA.Gh(location)) {
          throw hN.w("JSON", LA.EY("The connection property '{0}' must be specified.", "Location"), new object[0]);
        }
        else {
          base.d.G(hD.W, "CreateSchema");
        }
      }
    }
    public string Info()  
    {
      string result = "";
      return result;
    }
    /// <summary>
    /// A uri is always required. A jsonpath is required only on the backwards-compatible path,
    /// where it becomes RepeatElement.
    /// </summary>
    private void Validate(MelmeTro.RSBItem item, bool jsonMode) {
      if (LA.Gh(item.GetAttr("uri"))) {
        throw new MelmeTro.RSBException("JSONConnection", "A URI must be specified using the connection property or procedure parameter.");
      }
      if (!jsonMode && LA.Gh(item.GetAttr("jsonpath"))) {
        throw new MelmeTro.RSBException("JSONConnection", "When BackwardsCompatibilityMode=true, JSONPath must be specified using the connection property or procedure parameter.");
      }     
    }
    /// <summary>
    /// Filled only by FireItem while VLN runs, and read once by GetColumns.
    /// </summary>
    private gEA<MelmeTro.RSBItem> items = new gEA<MelmeTro.RSBItem>();
    public void FireItem(MelmeTro.RSBItem item)  {
      this.items.Add(item);
    }
    private DDW[] GetColumns(string tableName) {
      gqC generator = new gqC(base.d, null);
      DDW[] columns = generator.F(tableName, items, false);
      // An empty result throws instead of producing a schema with no attr lines.
      if (!(columns.Length != 0)) {
        throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }
      return columns;
    }
    /// <summary>
    /// Maps each attribute key to the longest escaped value seen across all columns.
    /// </summary>
    private DPL<string, int> columnWidths = new DPL<string, int>();
    private void MeasureColumns(DDW[] columns)  {
      foreach (DDW column in columns) {
        UpdateWidth("ColumnName", column.U());
        UpdateWidth("DataTypeName", gWf.EM(column.b()));
        UpdateWidth("ColumnSize", column.j().ToString());
        UpdateWidth("precision", column.p().ToString());
        UpdateWidth("scale", column.t().ToString());
        UpdateWidth("other:xPath", column.ML("xPath"));
        UpdateWidth("other:valueFormat", column.ML("valueFormat"));
        UpdateWidth("References", column.sw());
        UpdateWidth("other:pushElementName", column.ML("pushElementName"));
      }
    }
    private void UpdateWidth(string key, string value) {
      if (!this.columnWidths.ContainsKey(key)) {
        // The key is registered with 0 even when the value is null, so FormatAttribute finds an
        // entry and leaves out attributes that never had a value.
        this.columnWidths.e(key, 0);
      }
      if (value == null) {
        return;
      }
      // Measured after EscapeXml so that the widths match the escaped text FormatAttribute
      // actually writes.
      int length = EscapeXml(value).Length;
      if (length > this.columnWidths.S(key)) {
        this.columnWidths.e(key, length);
      }
    }
    private static string[] AttributeNames = { "ColumnName", "DataTypeName", "References", 
      "other:xPath", "other:valueFormat", "other:pushElementName" };  
    private JqO output = new JqO();
    /// <summary>
    /// This field hides the base member d, so the code above that uses base.d still reaches the
    /// base one. Its value is written as the op of every api:call.
    /// </summary>
    protected internal string d = "jsonproviderGet";
  }
}
