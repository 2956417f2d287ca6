/*
 * Generates a schema script for an existing table from its metadata and delivers it to a file, to
 * a supplied output stream, or through the filedata output. ApplyKey registers options on the
 * connection and calls WriteSchema. WriteSchema looks up the table and its columns, then writes an
 * api:info block, api:set lines for extra attributes, and one api:script block per operation name
 * supplied. Column lines are aligned: BuildColumnAttributes records each attribute as formatted
 * text and tracks the widest text per attribute name in a shared map, and BuildColumnLine pads to
 * those widths. ApplyKey must set Context and Connection before WriteSchema runs, and WriteSchema
 * sets Table before the later steps read it.
 */
using System;
using System.IO;

namespace QueryRewriting {

  /// <summary>
  /// CreateSchema Procedure.
  /// </summary>
  internal class CreateSchemaOperation : IKeyProvider2 {

    protected internal Connection Connection;
    protected internal RequestContext Context;
    protected internal TableInfo Table;

    /// <summary>
    /// Procedure Metadata.
    /// </summary>
    public string GetKeyText() {
      // Fixed metadata text that declares the inputs and outputs this operation accepts and
      // returns.
      string info =
          "<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">" + "\r\n" +
          "  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>" + "\r\n" +
          "  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate. If not set the FileData output is used instead.\" />" + "\r\n" +
          "  <input name=\"FileStream\"      desc=\"OutputStream to write the created schema.\"  streamoutput=\"true\"  />" + "\r\n" +
          "  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>" + "\r\n" +
          "  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>" + "\r\n" +
          "  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>" + "\r\n" +
          "  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>" + "\r\n" +
          "  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>" + "\r\n" +
          "  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>" + "\r\n" +
          "  <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>" + "\r\n" +
          "  <output name=\"FileData\"       desc=\"The generated schema encoded in base64. Only returned if FileName is not set.\"/>" + "\r\n" +
          "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Main Procedure.
    /// </summary>
    public virtual void ApplyKey(RequestContext dp) {
      this.Context = dp;
      this.Connection = (Connection) dp.Bn("connection");

      // "createschema" is always registered; "diskio" is added only when output goes to a named
      // file.
      Connection.RegisterOption("createschema", "CreateSchema");
      
      string fileName = dp.aa("FileName");

      if (!StringUtil2.CZ(fileName)) {
        Connection.RegisterOption("diskio", "CreateSchema");
      }

      // The stream input may be absent, in which case this is null and the filedata output is used
      // instead.
      StreamAdapter outputStream = (StreamAdapter)dp.Bn("stream:FileStream");

      // Build the schema
      TextBuilder sb = new TextBuilder();
      // The whole schema is built in memory before any output starts, so a failed metadata lookup
      // writes nothing.
      WriteSchema(sb);
      string schema = sb.ToString();

      // Write data
      if (!StringUtil2.CZ(fileName)) {
        // Unless StringUtil2.UB accepts the name with ".rsd", that suffix is appended.
        if (!StringUtil2.UB(fileName, ".rsd", true)) {
          fileName = fileName + ".rsd";
        }
        
        ProtectedFile.WriteUtf8File(dp, schema, fileName, 2, false);
        
      } else if (outputStream != null) {
        try {
          outputStream.Write(StringUtil2.xW(schema));
        } catch (System.IO.IOException e) {
          throw ExceptionConverter.WrapWithRecord(e, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder()
              .WithSource(ErrorCode.GeneralError)
              .WithMessage(StringUtil2.xq(e))
              .WithProperty("exception.code", "500")
              .Complete());
        } finally {
          try {
            outputStream.CloseStream();
          } catch (Exception) {
          }
        }
      } else {
        dp.rw("filedata", StringUtil2.vt(schema));
      }

      // result is reported as success on every path that reaches here; earlier failures throw
      // instead.
      dp.rw("result", "success");

      dp.ew();
    }

    /// <summary>
    /// Produces RSD schema text.
    /// </summary>
    protected internal virtual void WriteSchema(TextBuilder sb) {
      // Catalog and schema default to null when the inputs are not given, as passed through uX.
      string catalogName = StringUtil2.uX(Context.aa("CatalogName"), null);
      string schemaName = StringUtil2.uX(Context.aa("SchemaName"), null);
      string tableName = Context.aa("TableName");

      // Prevent recursion if we attempt to generate a schema file when getting schema files
      Exception e0 = null;
      try {
        // The flag is set to true before the lookup and reset to false in finally, so it is
        // restored even when the lookup throws.
        Connection.ApplyModifySetting("_ignore_generateschemafiles", "true");
      } catch (Exception e) { e0 = e; }
      ColumnInfo2[] columns;
      try {
        Table = GetTable(catalogName, schemaName, tableName);
        // When FileName is given, the table name taken from it replaces the catalog name, so the
        // api:info title follows the file.
        Table = ApplyFileName(Table, Context.aa("FileName"));

        columns = GetColumns(catalogName, schemaName, tableName);
      } finally {
        try { 
          Connection.ApplyModifySetting("_ignore_generateschemafiles", "false"); 
        } catch (Exception e) { e0 = e; }
      }

      
      sb.Md("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">" + "\r\n");

      this.WriteTableInfo(sb, Table, columns);
      this.WriteSettings(sb);

      // Each operation block is emitted only when its op name input is non-empty, because
      // CreateOpText returns "" otherwise.
      WriteOperation(sb, "GET", Context.aa("GetOp"), Table);
      WriteOperation(sb, "POST", Context.aa("PostOp"), Table);
      WriteOperation(sb, "MERGE", Context.aa("MergeOp"), Table);
      WriteOperation(sb, "DELETE", Context.aa("DeleteOp"), Table);
      WriteOperation(sb, "GETDELETED", Context.aa("GetDeletedOp"), Table);

      sb.Md("</api:script>");

    }

    protected internal virtual void WriteOperation(TextBuilder sb, string ApiMethodType, string opName, TableInfo schemaTable) {
      // For tables whose type Y() matches VIEW under uQ, only the GET block is written; POST,
      // MERGE, DELETE and GETDELETED are skipped.
      bool bWrite =
        (!StringUtil2.uQ(schemaTable.Y(), "VIEW")) || (StringUtil2.uQ("GET", ApiMethodType));
      if (!bWrite) {
        return;
      }

      string opText = CreateOpText(ApiMethodType, opName);
      sb.Md(opText);
    }

    /// <summary>
    /// Produces the api:set entries.
    /// </summary>
    protected internal virtual void WriteSettings(TextBuilder sb) {
      // Starts from Context.ex() and adds each rsdattr:* input with the prefix stripped, so
      // "rsdattr:foo" becomes attribute "foo".
      ResultRow extraAttrs = Context.ex();

      // Add extra attributes if they exist
      foreach (String name in Context.eh().BK("rsdattr:*")) {
        extraAttrs.sf(StringHelper.N(name, "rsdattr:".Length), Context.aa(name));
      }
      if (extraAttrs != null) {
        foreach (String name in extraAttrs.xj()) {
          String value = "NULL";
          try {
            // If reading the value throws LogException, the literal "NULL" is written instead.
            value = extraAttrs.Br(name);
          } catch (LogException) {
          }
          // Backslashes are doubled before the value goes into the attribute.
          value = EscapeAttrValue(value);
          sb.Md("  <api:set attr=\"").Md(StringUtil2.Ux(name, false, true)).Md("\" value=\"").Md(value).Md("\" />" + "\r\n");
        }
      }
    }

    /// <summary>
    /// Produces the information block.
    /// </summary>
    protected internal virtual void WriteTableInfo(TextBuilder sb, TableInfo schemaTable, ColumnInfo2[] columns) {
      // Simple names are used only when both the SimplifyNames input and the UseSimpleNames
      // connection setting are true; each defaults to true when unset.
      bool bSimplelNames = StringUtil2.uD(Context.aa("SimplifyNames"), true);
      if (bSimplelNames) {
        bSimplelNames = StringUtil2.uD(Connection.GetSettingString("UseSimpleNames"), true);
      }
            
      string catalogName = FormatName(bSimplelNames, schemaTable.W(), true, false, false);
      string schemaName = FormatName(bSimplelNames, schemaTable.b(), false, true, false);
      string tableName = FormatName(bSimplelNames, schemaTable.E(), false, false, true);

      sb.Md("  <api:info title=\"" + tableName + "\" ");
      // The catalog and schema attributes are omitted when their formatted names are empty.
      if (!StringUtil2.CZ(catalogName)) {
        sb.Md("other:catalog=\"" + catalogName + "\" ");
      }
      if (!StringUtil2.CZ(schemaName)) {
        sb.Md("other:schema=\"" + schemaName + "\" ");
      }
      
      // The table-level other: attributes are collected separately so that other:version can
      // always be appended after them.
      TextBuilder optionalAttrsStringBuilder = new TextBuilder();
      WriteOtherAttributes(schemaTable, optionalAttrsStringBuilder);
      if (optionalAttrsStringBuilder.D() > 0) {
      	optionalAttrsStringBuilder.Md(" ");
      }
      optionalAttrsStringBuilder.Md(" other:version=\"").Md("20").Md("\"");
      
      sb.Md("description=\"" + StringUtil2.vK(StringUtil2.vK(schemaTable.q())) + "\"" + optionalAttrsStringBuilder.ToString() + ">" + "\r\n");

      // colMeta maps each attribute name to the longest name="value" text seen across all columns.
      // Normal and pseudo columns share it, so both groups align to the same widths.
      PropertyDictionary<string, int> colMeta = new PropertyDictionary<string, int>();
      ResultList<PropertyDictionary<string, string>> normalCols = new ResultList<PropertyDictionary<string, string>>();
      ResultList<PropertyDictionary<string, string>> pseudoCols = new ResultList<PropertyDictionary<string, string>>();

      foreach(ColumnInfo2 metadata in columns) {
        bool isPseudoColumn = false;
        try {
          // If IsPseudoColumn cannot be read or parsed, the column is treated as a normal column.
          isPseudoColumn = StringUtil2.uD(metadata.ResolveText("IsPseudoColumn"), false);
        } catch (Exception) {
          // do nothing
        }
        // Pseudo columns are written later as input elements, after a blank line that separates
        // them from the attr lines.
        if (isPseudoColumn) {
          pseudoCols.Add(BuildColumnAttributes(colMeta, metadata, Table.Y(), bSimplelNames));
        } else {
          normalCols.Add(BuildColumnAttributes(colMeta, metadata, Table.Y(), bSimplelNames));
        }
      }

      // The standard attributes come first in this fixed order. Any other names in colMeta, mainly
      // other: attributes, follow in the map's enumeration order, skipping duplicates.
      ResultList<string> fieldNames = new ResultList<string>();
      fieldNames.Add("name");
      fieldNames.Add("xs:type");
      fieldNames.Add("key");
      fieldNames.Add("isrequired");
      fieldNames.Add("columnsize");
      fieldNames.Add("precision");
      fieldNames.Add("scale");
      fieldNames.Add("readonly");
      fieldNames.Add("references");
      fieldNames.Add("description");
      fieldNames.Add("isnullable");
      // Show all "other:" attributes that exist.
      foreach (String fieldName in StringUtil2.Z<int>(colMeta)) {
        if (!fieldNames.Contains(fieldName)) {
          fieldNames.Add(fieldName);
        }
      }

      // The indent is the number of spaces added after each attribute's padded width.
      int indent = 3;
      for (int i = 0; i < normalCols.ra(); i++) {
        sb.Md(BuildColumnLine(indent, colMeta, fieldNames, normalCols.LB(i), false));
      }
      if (pseudoCols.ra() > 0) {
        sb.Md("\r\n");
        for (int i = 0; i < pseudoCols.ra(); i++) {
          sb.Md(BuildColumnLine(indent, colMeta, fieldNames, pseudoCols.LB(i), true));
        }
      }

      sb.Md("  </api:info>" + "\r\n" + "\r\n");
    }

    protected internal static void WriteOtherAttributes(TableInfo schemaTable, TextBuilder builder) {
      builder.k(0);
      string[] keys = StringUtil2.xI(schemaTable.LT());
      foreach (string name in keys) {
        // Only table attributes whose names start with other:, in any case, are copied, and they
        // are written with lowercased names.
        if (name.ToLower().StartsWith("other:")) {
          string value = schemaTable.vs(name);
          builder.Md(" ")
          	.Md(name.ToLower())
          	.Md("=\"")
          	.Md(StringUtil2.vK(value))
          	.Md("\"");
        }
      }
    }

    private static void CreateEntryIfFound(PropertyDictionary<string, int> colMeta, PropertyDictionary<string, string> entries, string name, string value0, bool AllowEntryToBeEmpty) {
      // Empty values are dropped unless AllowEntryToBeEmpty is set. That is why name, xs:type,
      // description and other: attributes always appear, even when their value is empty.
      if ((value0.Length > 0 || AllowEntryToBeEmpty)) {
        string value = EscapeAttrValue(value0);
        string line = name + "=\"" + value + "\"";
        AddEntryForFormatter(colMeta, name, line);
        entries.W(name, line);
      }
    }

    /// <summary>
    /// Keeps the running maximum width: if one column gives name="id" (9 chars) and another
    /// name="customer" (15), colMeta["name"] ends at 15.
    /// </summary>
    private static void AddEntryForFormatter(PropertyDictionary<string, int> colMeta, string name, string value) {
      int currentMax = 0;
      if (colMeta.ContainsKey(name)) {
        currentMax = colMeta.Y(name);
      }
      colMeta.W(name, Math.Max(value.Length, currentMax));
    }

    protected internal static PropertyDictionary<string, string> BuildColumnAttributes(PropertyDictionary<string, int> colMeta, ColumnInfo2 metadata, string simpleTableName, bool bSimpleNames) {
      PropertyDictionary<string, string> result = new PropertyDictionary<string, string>();
      string name, value;
      string[] sizes;

      // Simplified column name
      name = "name";
      value = bSimpleNames ? StringUtil2.vx(metadata.J()) : StringUtil2.Ux(metadata.J(), false, true);
      CreateEntryIfFound(colMeta, result, name, value, true);

      name = "xs:type";
      value = TypeMapper.J(metadata.m());
      CreateEntryIfFound(colMeta, result, name, value, true);

      name = "key";
      // The key and isnullable attributes are written only when true; a false value is left out
      // rather than written as "false".
      value = metadata.SS()? "true" : "";
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "isrequired";
      // IsRequired is read first; the lowercase "required" property is the fallback.
      value = StringUtil2.uX(metadata.ResolveText("IsRequired"), "");
      if (StringUtil2.CZ(value)) {
          value = StringUtil2.uX(metadata.ResolveText("required"), "");
      }
      CreateEntryIfFound(colMeta, result, name, value, false);

      // The three entries are columnsize, precision and scale, in that order; an empty entry drops
      // that attribute.
      sizes = GetSizes(metadata);
      name = "columnsize";
      value = sizes[0];
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "precision";
      value = sizes[1];
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "scale";
      value = sizes[2];
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "readonly";
      // For views this is empty, so readonly is left out; for other tables it is always "true" or
      // "false".
      value = IsReadOnly(metadata, simpleTableName);
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "references";
      value = StringUtil2.uX(metadata.SY(), "");
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "description";
      value = StringUtil2.vK(StringUtil2.uX(metadata.Sk(), ""));
      CreateEntryIfFound(colMeta, result, name, value, true);

      name = "isnullable";
      value = metadata.Z()? "true" : "";
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "other:isinsertable";
      value = StringUtil2.uX(metadata.ResolveText("IsInsertable"), "");
      CreateEntryIfFound(colMeta, result, name, value, false);

      name = "other:isupdateable";
      value = StringUtil2.uX(metadata.ResolveText("IsUpdateable"), "");
      CreateEntryIfFound(colMeta, result, name, value, false);


      // This attaches the additional "other:" attributes of the column
      String[] attrs = metadata.ResolveNames();
      // Each of the column's own other: properties is added under its lowercased name, and it is
      // emitted even when empty.
      foreach (String oAttrName in attrs) {
        string lowerName = oAttrName.ToLower();
        if (lowerName.StartsWith("other:")) {
          string attrValue = metadata.ResolveText(oAttrName);
          CreateEntryIfFound(colMeta, result, lowerName, StringUtil2.vK(StringUtil2.vK(attrValue)), true);
        }
      }
      return result;
    }

    private static string[] GetSizes(ColumnInfo2 col) {
      int dataType = col.m();
      string[] result;
      string[] sizes = new string[] {"", "", ""}; 
      result = sizes;
      // The data type code from m() decides which of the three size entries get filled. The listed
      // codes get size plus precision, size only, or size plus scale. Any other code gets all
      // three.
      switch (dataType) {
        case 8:
        case 10:
        case 11:
        case 12:
        case 14:
        case 15:
          result[0] = "" + col.l(); // ColumnSize
          result[1] = "" + col.H(); // Precision
          break;
        case 1:
        case 3:
        case 5:
        case 16:
          result[0] = "" + col.l(); // ColumnSize
          break;
        case 7:
        case 21:
          result[0] = "" + col.l(); // ColumnSize
          result[1] = "" + col.H(); // Precision
          result[2] = "" + col.U(); // Scale
          break;
        case 6:
        case 17:
          result[0] = "" + col.l(); // ColumnSize
          result[2] = "" + col.U(); // Scale
          break;
        default:
          result[0] = "" + col.l(); // ColumnSize
          result[1] = "" + col.H(); // Precision
          result[2] = "" + col.U(); // Scale
          break;
      }
      return result;
    }

    private static string IsReadOnly(ColumnInfo2 col, string simpleTableName) {
      string isReadOnly = "";
      bool isView = StringUtil2.uQ(simpleTableName, "VIEW");
      // Clear flag if this is view, because the readonly table should not be marked as readonly each columns.
      if (!isView) {
        isReadOnly = col.Si() ? "true" : "false";
      }
      return isReadOnly;
    }

    protected internal virtual string FormatName(bool bSimpleName, string name, bool Capitalize, bool Lowercase, bool Uppercase) {
      string simpleName;
      // A null or empty name is returned unchanged; otherwise it is simplified with vx or
      // formatted with Ux.
      if (StringUtil2.CZ(name)) {
        simpleName = name;
      } else {
        if (bSimpleName) {
          simpleName = StringUtil2.vx(name);
        } else {
          simpleName = StringUtil2.Ux(name, false, true);
        }
      }
      return simpleName;
    }

    /// <summary>
    /// Only backslashes are escaped, and each one is doubled, so a\b becomes a\\b. Null or empty
    /// input is returned as is.
    /// </summary>
    private static string EscapeAttrValue(string value) {
      string theValue;
      if (StringUtil2.CZ(value)) {
        theValue = value;
      } else {
        TextBuilder result = new TextBuilder();
        for(int i = 0; i < value.Length; i++) {
          char c = value[i];
          if (c == '\\') {
            result.Md('\\');
          }
          result.Md(c);
        }
        theValue = result.ToString();
      }
      return theValue;
    }

  
    private static string CreateOpText(string ApiMethodType, string opName) {
      string opText = "";

      // Both the method and the op name are required; otherwise "" is returned and nothing is
      // written.
      if (!StringUtil2.CZ(ApiMethodType) && (!StringUtil2.CZ(opName))) {
        opText =
          "\r\n" +
          "  <api:script method=\"{0}\">" + "\r\n" +
          "    <api:call op=\"{1}\">" + "\r\n" +
          "      <api:push/>" + "\r\n" +
          "    </api:call>" + "\r\n" +
          "  </api:script>" + "\r\n";
        opText = string.Format(opText, ApiMethodType, opName);
      }
      return opText;
    }

    
    protected internal static string BuildColumnLine(int indent, PropertyDictionary<string, int> colMeta, ResultList<string> fieldNames, PropertyDictionary<string, string> attrs, bool isInput) {
        // Pseudo columns start with "<input" and normal columns with "<attr", padded to the same
        // width so their attributes line up.
        TextBuilder result = new TextBuilder(isInput? "    <input  " : "    <attr   ");
        RowEnumerator<string> names = fieldNames.c();
        try {
          while (names.MoveNext()) {
            string name = names.Current;
            // A present attribute is padded to its column width plus the indent. For example, with
            // width 15, name="id" (9 chars) and indent 3, 9 spaces follow. An attribute missing
            // from this column but used elsewhere becomes width+indent spaces, which keeps later
            // attributes aligned.
            if (attrs.ContainsKey(name)) {
              string value = attrs.Y(name);
              result.Md(value).Md(Pad(colMeta.Y(name) - value.Length + indent));
            } else if (((colMeta.ContainsKey(name)) && colMeta.Y(name) > 0)) {
              result.Md(Pad(colMeta.Y(name) + indent));
            }
          }
        } finally {
          if (names != null) {
            ((IDisposable)names).Dispose();
          }
        }
        result.Md("/>" + "\r\n");
        return result.ToString();
    }

    private static string Pad(int count) {
      // Builds a string of count spaces.
      string result = new string(new char[count]).Replace('\0',' ');
      return result;
    }

    /// <summary>
    /// Overridable lookup of the column metadata through ColumnMapRewriter.
    /// </summary>
    protected internal virtual ColumnInfo2[] GetColumns(string catalogName, string schemaName, string tableName) {
      ColumnInfo2[] columns = ColumnMapRewriter.l(Connection, catalogName, schemaName, tableName);
      return columns;
    }

    protected internal virtual TableInfo GetTable(string catalogName, string schemaName, string tableName) {
      // Overridable lookup of the table metadata through ColumnMapRewriter.
      TableInfo shemaTable = ColumnMapRewriter.S((IConnectionHost)Connection, catalogName, schemaName, tableName, true, false);
      return shemaTable;
    }

    /// <summary>
    /// Format the table and schema names based on the file name
    /// </summary>
    public TableInfo ApplyFileName(TableInfo oTableSchema, string fileName) {
      // Without a file name the table metadata is returned unchanged.
      if (StringUtil2.CZ(fileName)) {
        return oTableSchema;
      }

      try {
        // Get file name
        string tableName = StringUtil2.J(fileName);

        // Set a new value for Table name
        return TableInfo.o(oTableSchema, oTableSchema.W(), oTableSchema.b(), tableName, oTableSchema.Y(), oTableSchema.D(), oTableSchema.q(), oTableSchema.c());
      } catch (System.Exception) {
        return oTableSchema;
      }
    }


  }
}
