using System;
using System.IO;

namespace dwo220T {
  internal class JSONCreateSchemaOperation : JSONOperation, MelmeTro.RSBOperation, MelmeTro.RSBCallback {

    private ProviderStream _schemaStream;

    // True when no output stream could be found and the schema is returned as encoded file data.
    private bool _returnAsFileData;

    public void Exec(MelmeTro.RSBContext context) {
      InitializeConfig(context);

      Platform.Log(LogLevel.Info, "CreateSchema");

      // Reset the padding length of every column attribute.
      foreach (string attributeName in REPLACE_OP_CALLS) {
        NAME_ATTRIBUTE_LENGTHS.Put(attributeName, 0);
      }
      try {
        if (Utilities.ParseBool(MainItem.GetAttr("BackwardsCompatibilityMode"), false)){
          ExecV2(context);
        }
        else {
          ExecStandard(context);
        }
      }
      finally {
        if (_schemaStream != null) {
          try {
            _schemaStream.CloseStream();
          }
          catch (System.Exception) {
          }
        }
      }
    }

    // Code path used when BackwardsCompatibilityMode is set.
    public void ExecV2(MelmeTro.RSBContext context) {
      ValidateItem(MainItem, false);
      // Get the attributes the user is required to enter no matter what type of call.
      string apiMethod = Utilities.IfEmpty(MainItem.GetAttr("Method"), "GET").ToUpper();
      string contentData = MainItem.GetAttr("Data");
      string contentType =  MainItem.GetAttr("ContentType");
      string tableName = MainItem.GetAttr("TableName");
      // The file is opened before columns are detected. If no columns are found, the exception
      // still reaches the finally in Exec, which closes the file.
      GetStreamForSave(tableName);
      MainItem.SetAttr("table", tableName);

      // Pull in all properties needed to build the schema.
      context.Call(new JSONColumnsOperation(), MainItem, this);

      // An empty column set is an error that is raised before any schema text is built.
      if (Columns.Count() == 0) {
        throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }

      // Write out heading information that is basic
      // for all connection types.
      WriteHeader(tableName, false);

      SchemaBuilder.Append("  <api:set attr=\"BackwardsCompatibilityMode\" value=\"").Append(SanitizeValue(MainItem.GetAttr("BackwardsCompatibilityMode"))).Append("\" />\n");
      SchemaBuilder.Append("  <api:set attr=\"uri\" value=\"").Append(EscapeAndChangeBackToUNCAndEscapeAgainForNet(MainItem.GetAttr("URI"))).Append("\" />\n\n");

      SchemaBuilder.Append("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
      SchemaBuilder.Append("  <api:set attr=\"RepeatElement\" value=\"").Append(SanitizeValue(MainItem.GetAttr("JSONPath"))).Append("\" />\n\n");

      WriteApiScriptDefinitions(apiMethod, contentData, contentType);
      SchemaBuilder.Append("</api:script>");

      // Return the completed document as encoded data when there is no output stream,
      // otherwise write it to the stream.
      SaveOrStreamFile(context, tableName);
    }

    // Standard Schema compatible code path for the connector.
    public void ExecStandard(MelmeTro.RSBContext context) {
      ValidateItem(MainItem, true);
      // Get the attributes the user is required to enter no matter what type of call.
      string apiMethod = Utilities.IfEmpty(MainItem.GetAttr("Method"), "GET").ToUpper();
      string contentData = MainItem.GetAttr("Data");
      string contentType =  MainItem.GetAttr("ContentType");
      string tableName = MainItem.GetAttr("TableName");
      // The file is opened before columns are detected. If no columns are found, the exception
      // still reaches the finally in Exec, which closes the file.
      GetStreamForSave(tableName);
      MainItem.SetAttr("table", tableName);

      // Pull in all properties needed to build the schema.
      context.Call(new JSONColumnsOperation(), MainItem, this);

      string jsonPath;
      string parentTableName;
      string parentTablePath;

      // An empty column set is an error that is raised before any schema text is built.
      if (Columns.Count() == 0) {
        throw new MelmeTro.RSBException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
      }

      // Check to see if we are only generating a portion of a multi table schema.
      jsonPath = null;
      parentTableName = null;
      parentTablePath = null;
      try {
        // If the table lookup fails, it is treated as a single-table schema. In that case all
        // three values stay null.
        MetaTable table = MetaStore.GetTable(context, tableName, false);
        jsonPath = table.GetValue("jsonpath");
        parentTableName = table.GetValue("parenttablename");
        parentTablePath = table.GetValue("parenttablepath");
      }
      catch (System.Exception) {
      }

      ItemSet<string> GenerateSchemaOptions = new ItemSet<string>();

      // The options are upper-cased, so matching is case-insensitive; for example, "omituri"
      // matches OMITURI.
      string[] options = Utilities.Split(Utilities.IfEmpty(MainItem.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
      for (int i = 0; i < options.Length; i++) {
        GenerateSchemaOptions.Add(options[i]);
      }

      // Write out heading information that is basic for all connection types
      WriteHeader(tableName, true);


      bool IsSaveFormat = false;
      // The default JSON format writes no JSONFormat line. JSONROWS also suppresses the DataModel
      // line.
      if (!Utilities.IfEmpty(MainItem.GetAttr("JSONFormat"), "JSON").ToUpper().Equals("JSON")) {
        SchemaBuilder.Append("  <api:set attr=\"JSONFormat\" value=\"").Append(MainItem.GetAttr("JSONFormat")).Append("\" />\n");
        IsSaveFormat = MainItem.GetAttr("JSONFormat").ToUpper().Equals("JSONROWS");
      }
      if (!IsSaveFormat) {
        SchemaBuilder.Append("  <api:set attr=\"DataModel\" value=\"").Append(MainItem.GetAttr("DataModel")).Append("\" />\n");
      }
      if (!GenerateSchemaOptions.Contains("OMITURI")){
        SchemaBuilder.Append("  <api:set attr=\"URI\" value=\"").Append(EscapeAndChangeBackToUNCAndEscapeAgainForNet(MainItem.GetAttr("URI"))).Append("\" />\n");
      }
      SchemaBuilder.Append("\n");

      // If we don't have a valid jsonpath it means we are creating a schema for a single table.
      if(Utilities.IsEmpty(jsonPath)) {
        jsonPath = Utilities.IfEmpty(MainItem.GetAttr("JSONPath"), "");
      }
      SchemaBuilder.Append("  <api:set attr=\"JSONPath\" value=\"").Append(SanitizeValue(jsonPath)).Append("\" />\n");
      if (!Utilities.IsEmpty(parentTableName)) {
        SchemaBuilder.Append("  <api:set attr=\"ParentTableName\" value=\"").Append(SanitizeValue(parentTableName)).Append("\" />\n");
      }
      if (!Utilities.IsEmpty(parentTablePath)) {
        SchemaBuilder.Append("  <api:set attr=\"ParentTablePath\" value=\"").Append(SanitizeValue(parentTablePath)).Append("\" />\n");
      }
      SchemaBuilder.Append("\n");
      WriteApiScriptDefinitions(apiMethod, contentData, contentType);
      SchemaBuilder.Append("</api:script>");

      // Return the completed document as encoded data when there is no output stream, otherwise write it to the stream.
      SaveOrStreamFile(context, tableName);
    }

    private void WriteHeader(string tableName, Boolean writeColumnNameAndType)
    {
      // Write out the first portion of the schema file.
      SchemaBuilder.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
      SchemaBuilder.Append("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
      SchemaBuilder.Append("  <api:info title=\"").Append(EscapeMessageForSchema(tableName)).Append("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");

      SchemaBuilder.Append("    <!-- You can modify the name, type, and column size here. -->\n");

      foreach (HelperClass wsColumn in Columns) {
        WriteColumnDefinition(wsColumn, writeColumnNameAndType);
      }
      SchemaBuilder.Append("  </api:info>\n\n");
    }

    private void WriteColumnDefinition(HelperClass column, Boolean writeColumnNameAndType) {
      // Only the standard path converts names to safe names; the compatibility path writes them as
      // given.
      string columnName = writeColumnNameAndType ? Utilities.ToSafeName(column.ColumnName, false, true) : column.ColumnName;
      SchemaBuilder.Append("    <attr").Append(GetAttributeAndValue("ColumnName", columnName, "name"));
      SchemaBuilder.Append(GetAttributeAndValue("DataTypeName", column.DataTypeName, "xs:type"));
      if (column.IsReadOnly) {
        // The two trailing spaces make both readonly variants 18 characters wide, which keeps the
        // following attributes aligned.
        SchemaBuilder.Append(" readonly=\"true\"  ");
      }
      else {
        SchemaBuilder.Append(" readonly=\"false\" ");
      }
      if (writeColumnNameAndType) {
        if (column.IsKey) {
          SchemaBuilder.Append(" key=\"true\" ");          
        }
        else {
          // These 12 spaces match the width of ' key="true" ' so non-key rows stay aligned.
          SchemaBuilder.Append("            ");
        }
      }
      SchemaBuilder.Append(GetAttributeAndValue("other:xPath", column.XPath));
      if (writeColumnNameAndType)  {
        SchemaBuilder.Append(GetAttributeAndValue("References", column.References, "references"));
        SchemaBuilder.Append(GetAttributeAndValue("other:pushElementName", column.PushElementName));
      }
      else {
        SchemaBuilder.Append(GetAttributeAndValue("other:valueFormat", column.ValueFormat));
      }
      SchemaBuilder.Append(" />\n");
    }

    private void WriteApiScriptDefinitions(string apiMethod, string apiData, string apiContentType) {
      // Handle GETs.
      SchemaBuilder.Append("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
      SchemaBuilder.Append("  <api:script method=\"GET\">\n");
      SchemaBuilder.Append("    <api:set attr=\"method\" value=\"").Append(SanitizeValue(apiMethod)).Append("\"/>\n");
      if (!Utilities.IsEmpty(apiData)) {
        if (!Utilities.IsEmpty(apiContentType)) {
          SchemaBuilder.Append("    <api:set attr=\"contenttype\" value=\"").Append(SanitizeValue(apiContentType)).Append("\"/>\n");
        }
        // The content type is written only when request data is present. The data is XML-escaped
        // because it becomes element text.
        SchemaBuilder.Append("    <api:setc attr=\"data\">").Append(Utilities.XmlEscape(apiData)).Append("</api:setc>\n");
      }
      // Every method section calls the same GET operation. The POST, MERGE and DELETE sections
      // throw a 500 before any push happens.
      SchemaBuilder.Append("    <api:call op=\"").Append(CONNECTION_GET_OP).Append("\">\n");
      SchemaBuilder.Append("      <api:push/>\n");
      SchemaBuilder.Append("    </api:call>\n");
      SchemaBuilder.Append("  </api:script>\n\n");

      // Handle inserts.
      SchemaBuilder.Append("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
      SchemaBuilder.Append("  <api:script method=\"POST\">\n");
      SchemaBuilder.Append("    <api:set attr=\"method\" value=\"POST\"/>\n");
      SchemaBuilder.Append("    <api:call op=\"").Append(CONNECTION_GET_OP).Append("\">\n");
      SchemaBuilder.Append("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
      SchemaBuilder.Append("      <api:push/>\n");
      SchemaBuilder.Append("    </api:call>\n");
      SchemaBuilder.Append("  </api:script>\n\n");

      // Handle updates.
      SchemaBuilder.Append("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
      SchemaBuilder.Append("  <api:script method=\"MERGE\">\n");
      SchemaBuilder.Append("    <api:set attr=\"method\" value=\"PUT\"/>\n");
      SchemaBuilder.Append("    <api:call op=\"").Append(CONNECTION_GET_OP).Append("\">\n");
      SchemaBuilder.Append("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
      SchemaBuilder.Append("      <api:push/>\n");
      SchemaBuilder.Append("    </api:call>\n");
      SchemaBuilder.Append("  </api:script>\n\n");

      // Handle deletes.
      SchemaBuilder.Append("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
      SchemaBuilder.Append("  <api:script method=\"DELETE\">\n");
      SchemaBuilder.Append("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
      SchemaBuilder.Append("    <api:call op=\"").Append(CONNECTION_GET_OP).Append("\">\n");
      SchemaBuilder.Append("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
      SchemaBuilder.Append("      <api:push/>\n");
      SchemaBuilder.Append("    </api:call>\n");
      SchemaBuilder.Append("  </api:script>\n\n");
    }

    private void SaveOrStreamFile(MelmeTro.RSBContext context, string tableName) {
      if (_returnAsFileData) {
        // With no output stream, the whole document is returned Base64-encoded in FileData.
        string encodedFile = Utilities.Base64Encode(SchemaBuilder.ToString());
        context.SetOutput("FileData", encodedFile);
      }
      else {
        Streaming.WriteAllText(_schemaStream, SchemaBuilder.ToString(), "utf-8");
      }
      context.SetOutput("result", "Success");
      // The pushed item is always named after the table with ".rsd", even when a different
      // FileName was used.
      context.PushItem("Schema: " + tableName + ".rsd", "The schema was created.");
    }

    private string EscapeMessageForSchema(string sourceMessage) {
      string replaceText;
      if (Utilities.IsEmpty(sourceMessage)){
        replaceText = sourceMessage;
      }
      else {
        // The title is XML-escaped twice, so "&" ends up as "&amp;amp;". Null or empty input is
        // returned unchanged.
        replaceText = Utilities.XmlEscape(Utilities.XmlEscape(sourceMessage));
      }
      return replaceText;
    }

    private string SanitizeValue(string sourceValue) {
      string replaceText;
      if (Utilities.IsEmpty(sourceValue)){
        replaceText = sourceValue;
      }
      else {
        sourceValue = Utilities.XmlEscape(sourceValue);
        // XML escaping runs first, so only the backslashes and brackets from the original text are
        // escaped here. For example, "a[0]" becomes "a\[0\]".
        sourceValue = sourceValue.Replace("\\", "\\\\").Replace("[","\\[").Replace("]","\\]");
        replaceText = sourceValue;
      }
      return replaceText;
    }

    private string GetAttributeAndValue(string attribute, string value) {
      string strOut = GetAttributeAndValue(attribute, value, attribute);
      return strOut;
    }

    /// <summary>
    /// Pads each attribute to a fixed column width so the attr lines line up. The width is the
    /// longest escaped value FireItem saw for this attribute across all columns. A width of 0 means
    /// no column had a value, so the attribute is left out entirely. For example, if the longest
    /// escaped ColumnName is 10 characters and this one is "id", the output is ' name="id"'
    /// followed by 8 spaces.
    /// </summary>
    private string GetAttributeAndValue(string attribute, string value, string attributeOut) {
      // We calculate the numer of blank spaces we want to include after the attribute and value.
      // We place the longest length value on one line.  Any value that is shorter than that
      // we add blank spaces that equal the same number of characters.  So, we fit nicely with the
      // XML lining in the RSD.  Note: this is only for formatting, spaces are meaningless in this XML.
      int len = NAME_ATTRIBUTE_LENGTHS.Get(attribute);
      if (len == 0){
        return "";
      }

      TextBuilder StrOut = new TextBuilder(" ");
      int written;

      value = EscapeMessageForSchema(value);
      // Null or empty value,so no value output.  We want to write out the blanks accordingly so the
      // attributes line up.
      if (Utilities.IsEmpty(value)){
        // Add in empty space, take into account the length of the attribute as well.
        written = 0;
        // An empty value is replaced by blanks covering the name, the "=" and the two quotes. For
        // example, width 10 with "name" gives 10 + 4 + 3 = 17 spaces after the leading one.
        len += attributeOut.Length + 3;
      }
      else {
        if (attribute.Length > 0){
          StrOut.Append(attributeOut).Append("=\"").Append(value).Append("\"");
        }
        // Let's make sure we include any blanks to create a column structure.
        written = value.Length;
      }

      for(int i = written; i < len; i++) {
        StrOut.Append(" ");
      }
      return StrOut.ToString();
    }

    private string EscapeAndChangeBackToUNCAndEscapeAgainForNet(string sourceValue) {
      string[] uris = Utilities.Split(sourceValue, COMMA_SEPARATOR);
      TextBuilder returnJoinedValues = new TextBuilder();
      for (int i = 0; i < uris.Length; i++) {
        if (i > 0) {
          returnJoinedValues.Append(",");
        }
        if (UriHelper.IsRemote(uris[i])) {
          returnJoinedValues.Append(uris[i].Replace("\\","/"));
        }
        else {
          if (uris[i].StartsWith("file://")) {
            returnJoinedValues.Append("file://").Append(Utilities.EscapeFilePath(uris[i].Substring(7))); 
          }
          else {
            returnJoinedValues.Append(Utilities.EscapeFilePath(uris[i])); 
          }
        }
      }
      string strOut = SanitizeValue(returnJoinedValues.ToString());
      return strOut;
    }

    /// <summary>
    /// The target is chosen in this order. First, FileName, combined with FileLocation or the base
    /// directory. Next, FileLocation plus the table's safe name and ".rsd". Then a
    /// "stream:FileStream" input object. If none of these exists, the schema is returned as encoded
    /// data.
    /// </summary>
    private void GetStreamForSave(string tableName) {
      string fileName = MainItem.GetAttr("FileName");
      string fileLocation = InputProps.GetInput("FileLocation");
      string fullFilePath = null;

      string defFilePath = Utilities.IfEmpty(fileLocation, Platform.GetBaseDirectory());

      // If filename was passed in, we know exactly what we want to write to so there is no need to 
      // go further.
      if (!Utilities.IsEmpty(fileName)) {
        fullFilePath = Utilities.CombinePath(defFilePath, fileName);
      }
      else {
        // If fileName wasn't passed in, we want to make sure the FileLocation is passed in so
        // we can calculate the file path to write to.
        if (!Utilities.IsEmpty(fileLocation)) {
          fileName = Utilities.ToSafeName(tableName, false, true) + ".rsd";

          fullFilePath = Utilities.CombinePath(fileLocation, fileName);
        }
      }

      if (fullFilePath != null) {
        Platform.Log(LogLevel.Debug, "CreateSchema");

        // Open a file stream for the schema file.
        _schemaStream = (ProviderStream)Streaming.OpenFile(InputProps, fullFilePath, 2, false);
      }
      else {
        _schemaStream = (ProviderStream)InputProps.GetObject("stream:FileStream");
        _returnAsFileData = _schemaStream == null;
      }
    }

    public string Info() {
      string strOut = "";
      return strOut;
    }

    private void ValidateItem(MelmeTro.RSBItem item, Boolean useStandardSchemaValidation)
    {
      Boolean isURIMissing = Utilities.IsEmpty(item.GetAttr("uri"));
      // In standard mode JSONPath is never counted as missing; only the compatibility path
      // requires it.
      Boolean isJSONPathMissing = !useStandardSchemaValidation && Utilities.IsEmpty(item.GetAttr("jsonpath"));
      Boolean isFileLocationMissing = Utilities.IsEmpty(item.GetAttr("filelocation"));
      Boolean isFileNameMissing = Utilities.IsEmpty(item.GetAttr("filename"));

      Boolean isAllMissing = isURIMissing && isJSONPathMissing;

      Boolean isAnyMissing = isURIMissing || isJSONPathMissing;
      if (!isAnyMissing) {
        isAllMissing = isAllMissing && (isFileLocationMissing || isFileNameMissing);
      }
      if (isAnyMissing && !isAllMissing) {
        throw new MelmeTro.RSBException("JSONConnection", "A URI, JSONPath, and either a FileLocation or FileName parameter must be specified.");
      }
    }

    /// <summary>
    /// Called once per column detected by JSONColumnsOperation. It records the column and raises
    /// the per-attribute widths used when padding. An attribute that is null is skipped, while an
    /// empty one counts as length 0.
    /// </summary>
    public void FireItem(MelmeTro.RSBItem item) {
      HelperClass column = new HelperClass();
      column.ColumnName = item.GetAttr("ColumnName");
      column.DataTypeName = item.GetAttr("DataTypeName");
      column.IsReadOnly = Utilities.ParseBool(item.GetAttr("IsReadOnly"), false);
      column.IsKey = Utilities.ParseBool(item.GetAttr("IsKey"), false);
      column.XPath = item.GetAttr("other:xPath");
      column.ValueFormat = item.GetAttr("other:valueFormat");
      column.References = item.GetAttr("References");
      column.PushElementName = item.GetAttr("other:pushElementName");

      foreach (string attribute in REPLACE_OP_CALLS) {
        string attributeValue = item.GetAttr(attribute);
        if (attributeValue == null){
          continue;
        }
        // The length is measured after the same escaping GetAttributeAndValue applies. This keeps
        // the widths in step with what is actually written.
        int attributeValueLength = EscapeMessageForSchema(attributeValue).Length;
        if (attributeValueLength > NAME_ATTRIBUTE_LENGTHS.Get(attribute)){
          NAME_ATTRIBUTE_LENGTHS.Put(attribute, attributeValueLength);
        }
      }

      Columns.Add(column);
    }

    private PropertyMap<string,int> NAME_ATTRIBUTE_LENGTHS = new PropertyMap<string,int>();

    private static string[] REPLACE_OP_CALLS = new string[]
    { "ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat", "other:pushElementName" };

    private TextBuilder SchemaBuilder = new TextBuilder();

    private ItemList<HelperClass> Columns = new ItemList<HelperClass>();

    protected internal string CONNECTION_GET_OP = "jsonproviderGet";

  }

  // Stores column level information that is emitted as part of the RSD
  // when generating schema files.
  internal sealed class HelperClass {

    internal String ColumnName = "";

    internal String DataTypeName = "";

    internal bool IsReadOnly = false;

    internal bool IsKey = false;

    internal String XPath = "";

    internal String ValueFormat = "";
    
    internal String References = "";

    internal String PushElementName = "";
  }

  internal class JSONUpdateColumnsOperation : JSONOperation, MelmeTro.RSBOperation { 
    public void Exec(MelmeTro.RSBContext context) {
      try {
        InitializeConfig(context);

        // Any exception here is swallowed, so callers get no sign of a failed update.
        UpdateColumns();
      }
      catch (System.Exception) {
      }
    }

    public string Info() {
      string strOut = "";
      return strOut;
    }
  }
}
