/*
 * Generates an API script schema (.rsd) for an XML source. Exec resets each padded attribute's
 * width, then runs g when BackwardsCompatibilityMode is true or L otherwise. Both pass the item to
 * a QGF operation through the context with this object as callback, so FireItem records one QGm
 * per reported column and widens columnWidths to the longest encoded value. The schema text is
 * built only after every column has arrived, because FormatPadded aligns attributes to those
 * widths. The text is then written to the stream OpenOutput obtained, or returned as FileData, and
 * Exec closes any stream in its finally block.
 */
using System;

using System.IO;

using MelmeTro;

using MelmeTro.dto;


namespace dwo230R {
 class QGI: QGa, RSBOperation, RSBCallback {
  /// <summary>
  /// Filled by FireItem in the order columns are reported, and written in that same order by
  /// AppendInfo.
  /// </summary>
  private jNB<QGm> columns = new jNB<QGm>();
  /// <summary>
  /// Maps each padded attribute key to the longest encoded value seen for it. A width still 0 makes
  /// FormatPadded omit that attribute from every column line.
  /// </summary>
  private Nmy<String, int> columnWidths = new Nmy<String, int>();
  /// <summary>
  /// Accumulates the whole schema text; nothing is written out until WriteOutput.
  /// </summary>
  private jNx schema = new jNx();

  /// <summary>
  /// The operation name written into every generated api:call element.
  /// </summary>
  protected internal string dtb = "xmlproviderGet";

  /// <summary>
  /// Set only by OpenOutput and closed in Exec's finally block.
  /// </summary>
  private NxO outputStream;
  private static string[] paddedAttributes = {"ColumnName", "DataTypeName", "References", "other:xPath", "other:valueFormat"};

  public void Exec(RSBContext context) {
   M(context);

   // The width reset below must run before g or L, because FireItem only raises widths above their
   // current value.
   Y.J(ve.g, "CreateSchema");

   for (int index = 0; index < paddedAttributes.Length; index++) {
    this.columnWidths.rB(paddedAttributes[index], 0);
   }

   try {
    bool modernMode = !KK.Rk(u.GetAttr("BackwardsCompatibilityMode"), false);
    if (!modernMode) {
     this.g(context);
    } else {
     this.L(context);
    }
   } finally {
    // Errors while closing the stream are discarded, so an exception from g or L still reaches the
    // caller.
    bool noStream = this.outputStream == null;
    if (!noStream) {
     try {
      this.outputStream.se();
     } catch (Exception) {
     }
    }
   }
  }

  /// <summary>
  /// Older generation path, in which XPath is required. It writes the URI and a RepeatElement taken
  /// from the XPath, and keeps column names unsanitized with no key or References attributes.
  /// </summary>
  public void g(RSBContext context) {
   this.ValidateInput(this.u, false);

   string method = KK.Rx(this.u.GetAttr("Method"), "GET").ToUpper();
   string data = this.u.GetAttr("Data");
   string contentType = this.u.GetAttr("ContentType");
   string tableName = this.u.GetAttr("TableName");

   bool writeToFile = KK.Rk(this.u.GetAttr("WriteToFile"), true);
   string location = this.Y.JW();
   this.CheckLocation(writeToFile, location);

   this.u.SetAttr("table", tableName);
   context.Call(new QGF(), this.u, this);

   // Stops when the QGF call reported no columns, before any text is built or any file is opened.
   bool found = !(this.columns.F() == 0);
   if (!found) {
    throw new RSBException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
   }

   this.AppendInfo(tableName, false);

   this.schema.Kw("  <api:set attr=\"uri\" value=\"").Kw(this.FormatUri(this.u.GetAttr("URI"))).Kw("\" />\n\n");
   this.schema.Kw("  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->\n");
   this.schema.Kw("  <api:set attr=\"RepeatElement\" value=\"").Kw(this.EscapeValue(this.u.GetAttr("XPath"))).Kw("\" />\n\n");

   this.AppendScripts(method, data, contentType);

   this.schema.Kw("</api:script>");

   this.OpenOutput(tableName, writeToFile, location);

   this.WriteOutput(context, tableName);
  }

  /// <summary>
  /// Current generation path. XPath is optional here, and options come from generateschemaoptions.
  /// It writes the format or data model, PushAttributes, URI and XPath settings, and emits
  /// sanitized names with key and References attributes.
  /// </summary>
  public void L(RSBContext context) {
   this.ValidateInput(this.u, true);

   string method = KK.Rx(this.u.GetAttr("Method"), "GET").ToUpper();
   string data = this.u.GetAttr("Data");
   string contentType = this.u.GetAttr("ContentType");
   string tableName = this.u.GetAttr("TableName");

   bool writeToFile = KK.Rk(this.u.GetAttr("WriteToFile"), true);
   string location = this.Y.JW();
   this.CheckLocation(writeToFile, location);

   this.u.SetAttr("table", tableName);

   BmU<string> options = new BmU<string>();
   // The options string is upper-cased before splitting, so "omituri" matches OMITURI.
   string[] optionList = KK.ak(KK.Rx(this.u.GetAttr("generateschemaoptions"), "").ToUpper(), ",");
   for (int index = 0; index < optionList.Length; index++) {
    options.Add(optionList[index]);
   }

   bool flag = options.Contains("XPATHOUTPUTPREFIX");
   if (flag) {
    this.u.SetAttr("xpathoutputprefix", "true");
   }

   context.Call(new QGF(), this.u, this);

   flag = !(this.columns.F() == 0);
   if (!flag) {
    throw new RSBException("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
   }

   string xpath = null;
   string parentTablePath = null;

   // Reads any existing script for the table. A failed lookup leaves xpath and parentTablePath
   // null, and they are then simply not used.
   try {
    Nly script = Wa.b(context, tableName, false);
    xpath = script.qu("xpath");
    parentTablePath = script.qu("parenttablepath");
   } catch (Exception) {
   }

   this.AppendInfo(tableName, true);

   bool isXmlTable = KK.Rx(this.u.GetAttr("XMLFormat"), "XML").ToUpper().Equals("XMLTABLE");

   flag = !isXmlTable;
   if (!flag) {
    this.schema.Kw("  <api:set attr=\"XMLFormat\" value=\"").Kw(this.u.GetAttr("XMLFormat")).Kw("\" />\n");
   } else {
    this.schema.Kw("  <api:set attr=\"DataModel\" value=\"").Kw(this.u.GetAttr("DataModel")).Kw("\" />\n");
   }

   this.schema.Kw("  <api:set attr=\"PushAttributes\" value=\"").Kw(KK.Rx(this.u.GetAttr("PushAttributes"), "false").ToLower()).Kw("\" />\n");

   flag = options.Contains("OMITURI");
   if (!flag) {
    this.schema.Kw("  <api:set attr=\"URI\" value=\"").Kw(this.FormatUri(this.u.GetAttr("URI"))).Kw("\" />\n");
   }

   this.schema.Kw("\n");

   // A script's own xpath is written as read. Otherwise the item's XPath is written after
   // EscapeValue.
   flag = KK.aG(xpath);
   if (!flag) {
    this.schema.Kw("  <api:set attr=\"XPath\" value=\"").Kw(xpath).Kw("\" />\n");
   } else {
    this.schema.Kw("  <api:set attr=\"XPath\" value=\"").Kw(this.EscapeValue(this.u.GetAttr("XPath"))).Kw("\" />\n");
   }

   flag = KK.aG(parentTablePath);
   if (!flag) {
    this.schema.Kw("  <api:set attr=\"ParentTablePath\" value=\"").Kw(this.EscapeValue(parentTablePath)).Kw("\" />\n");
   }

   this.schema.Kw("\n");

   this.AppendScripts(method, data, contentType);

   this.schema.Kw("</api:script>");

   this.OpenOutput(tableName, writeToFile, location);

   this.WriteOutput(context, tableName);
  }

  /// <summary>
  /// Writes the api:script opening tag, the info header and one attr line per collected column. The
  /// caller appends the scripts and the closing tag.
  /// </summary>
  private void AppendInfo(string tableName, bool sanitizeNames) {
   this.schema.Kw("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
   this.schema.Kw("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n");
   this.schema.Kw("  <api:info title=\"").Kw(this.EncodeAttribute(tableName)).Kw("\" desc=\"Generated schema file.\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
   this.schema.Kw("    <!-- You can modify the name, type, and column size here. -->\n");

   foreach (QGm column in this.columns) {
    this.AppendColumn(column, sanitizeNames);
   }

   this.schema.Kw("  </api:info>\n\n");
  }

  private void AppendColumn(QGm column, bool sanitizeNames) {
   // When sanitizeNames is true, KK.mU rewrites the column name. FormatPadded still pads it to the
   // width measured from the raw ColumnName values.
   string name = sanitizeNames ? KK.mU(column.ColumnName, false, true) : column.ColumnName;

   this.schema.Kw("    <attr").Kw(this.FormatPadded("ColumnName", name, "name"));
   this.schema.Kw(this.FormatPadded("DataTypeName", column.DataType, "xs:type"));

   bool flag = column.ReadOnly;
   if (flag) {
    // "true" is one character shorter than "false", so the extra trailing space keeps later
    // attributes aligned across lines.
    this.schema.Kw(" readonly=\"true\"  ");
   } else {
    this.schema.Kw(" readonly=\"false\" ");
   }

   flag = sanitizeNames;
   if (flag) {
    flag = column.IsKey;
    if (flag) {
     this.schema.Kw(" key=\"true\" ");
    } else {
     // Twelve spaces, the same length as ' key="true" ', so columns that are not keys stay
     // aligned.
     this.schema.Kw("            ");
    }
   }

   this.schema.Kw(this.FormatAttribute("other:xPath", column.XPath));
   this.schema.Kw(this.FormatAttribute("other:valueFormat", column.ValueFormat));

   flag = sanitizeNames;
   if (flag) {
    this.schema.Kw(this.FormatPadded("References", column.References, "references"));
   }

   this.schema.Kw(" />\n");
  }

  /// <summary>
  /// Writes a working GET script and POST, MERGE and DELETE scripts that each throw 500. In the GET
  /// script, contenttype and data are emitted only when KK.aG is false for data, and contenttype
  /// also needs KK.aG to be false for itself.
  /// </summary>
  private void AppendScripts(string method, string data, string contentType) {
   this.schema.Kw("  <!-- The GET method corresponds to SELECT. Here you can override the default processing of the SELECT statement. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
   this.schema.Kw("  <api:script method=\"GET\">\n");
   this.schema.Kw("    <api:set attr=\"method\" value=\"").Kw(this.EscapeValue(method)).Kw("\"/>\n");

   bool flag = KK.aG(data);
   if (!flag) {
    flag = KK.aG(contentType);
    if (!flag) {
     this.schema.Kw("    <api:set attr=\"contenttype\" value=\"").Kw(this.EscapeValue(contentType)).Kw("\"/>\n");
    }
    this.schema.Kw("    <api:setc attr=\"data\">").Kw(KK.aJ(data)).Kw("</api:setc>\n");
   }

   this.schema.Kw("    <api:call op=\"").Kw(this.dtb).Kw("\">\n");
   this.schema.Kw("      <api:push/>\n");
   this.schema.Kw("    </api:call>\n");
   this.schema.Kw("  </api:script>\n\n");

   this.schema.Kw("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
   this.schema.Kw("  <api:script method=\"POST\">\n");
   this.schema.Kw("    <api:set attr=\"method\" value=\"POST\"/>\n");
   this.schema.Kw("    <api:call op=\"").Kw(this.dtb).Kw("\">\n");
   this.schema.Kw("      <api:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
   this.schema.Kw("      <api:push/>\n");
   this.schema.Kw("    </api:call>\n");
   this.schema.Kw("  </api:script>\n\n");

   this.schema.Kw("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
   this.schema.Kw("  <api:script method=\"MERGE\">\n");
   // The MERGE script sets its method to PUT.
   this.schema.Kw("    <api:set attr=\"method\" value=\"PUT\"/>\n");
   this.schema.Kw("    <api:call op=\"").Kw(this.dtb).Kw("\">\n");
   this.schema.Kw("      <api:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
   this.schema.Kw("      <api:push/>\n");
   this.schema.Kw("    </api:call>\n");
   this.schema.Kw("  </api:script>\n\n");

   this.schema.Kw("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
   this.schema.Kw("  <api:script method=\"DELETE\">\n");
   this.schema.Kw("    <api:set attr=\"method\" value=\"DELETE\"/>\n");
   this.schema.Kw("    <api:call op=\"").Kw(this.dtb).Kw("\">\n");
   this.schema.Kw("      <api:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
   this.schema.Kw("      <api:push/>\n");
   this.schema.Kw("    </api:call>\n");
   this.schema.Kw("  </api:script>\n\n");
  }

  /// <summary>
  /// With no stream, the schema is returned through KK.Ch as the FileData output; otherwise it is
  /// written to the stream as UTF-8. Both cases then report Success and push one item naming the
  /// schema file.
  /// </summary>
  private void WriteOutput(RSBContext context, string tableName) {
   bool hasStream = !(this.outputStream == null);
   if (!hasStream) {
    string fileData = KK.Ch(this.schema.ToString());
    context.SetOutput("FileData", fileData);
   } else {
    BBh.J((Stream)this.outputStream, this.schema.ToString(), "utf-8");
   }

   context.SetOutput("result", "Success");
   context.PushItem("Schema: " + tableName + ".rsd", "The schema was created.");
  }

  /// <summary>
  /// Values for which KK.aG holds are returned unchanged; all others get KK.aJ applied twice.
  /// FireItem measures widths with this same encoding, so the padding matches the text that is
  /// written.
  /// </summary>
  private string EncodeAttribute(string value) {
   string result;
   bool flag = !KK.aG(value);
   if (!flag) {
    result = value;
   } else {
    result = KK.aJ(KK.aJ(value));
   }

   return result;
  }

  private string EscapeValue(string value) {
   string result;
   bool flag = !KK.aG(value);
   if (!flag) {
    result = value;
   } else {
    value = KK.aJ(value);
    // Backslashes are doubled first, so the backslashes added before brackets are not doubled
    // again. For example, a[1]\b becomes a\[1\]\\b.
    value = value.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");

    result = value;
   }

   return result;
  }

  private string FormatAttribute(string name, string value) {
   string result = this.FormatPadded(name, value, name);
   return result;
  }

  /// <summary>
  /// Returns a leading space, then name="value", padded with spaces to the widest value. For width
  /// 8 and value "id" under attribute name, the output is ' name="id"' followed by 6 spaces.
  /// </summary>
  private string FormatPadded(string key, string value, string attributeName) {
   int width = this.columnWidths.b(key);
   // A zero width means no column supplied a non-empty encoded value for this key, so the
   // attribute is left out entirely.
   if (width == 0) {
    return "";
   }

   jNx text = new jNx(" ");

   value = this.EncodeAttribute(value);

   bool flag = KK.aG(value);
   int length;
   if (!flag) {
    flag = key.Length > 0;
    if (flag) {
     text.Kw(attributeName).Kw("=\"").Kw(value).Kw("\"");
    }
    length = value.Length;
   } else {
    length = 0;
    // An empty value is padded to the full attribute length instead. For width 8 and attribute
    // name, that is 8 + 4 + 3 = 15 spaces after the leading one, matching the 16 characters of '
    // name="xxxxxxxx"'.
    width += attributeName.Length + 3;
   }

   for (int index = length; index < width; index++) {
    text.Kw(" ");
   }

   string result = text.ToString();
   return result;
  }

  private string FormatUri(string uri) {
   string[] parts = KK.ak(uri, base.V);

   jNx text = new jNx();
   for (int index = 0; index < parts.Length; index++) {
    if (index > 0) {
     text.Kw(",");
    }

    bool flag = jZa.Q(parts[index]);
    if (flag) {
     text.Kw(parts[index].Replace("\\", "/"));
    } else {
     flag = parts[index].StartsWith("file://");
     if (flag) {
      text.Kw("file://").Kw(KK.C(parts[index].Substring(7)));
     } else {
      text.Kw(KK.C(parts[index]));
     }
    }
   }

   string result = this.EscapeValue(text.ToString());
   return result;
  }

  /// <summary>
  /// The file name comes from the FileName attribute, or defaults to the sanitized table name plus
  /// ".rsd", joined to the Location with KK.U. When not writing to a file, the stream registered as
  /// stream:FileStream is used instead.
  /// </summary>
  private void OpenOutput(string tableName, bool writeToFile, string location) {
   string fileName = KK.Rx(this.u.GetAttr("FileName"), KK.mU(tableName, false, true) + ".rsd");
   string path = KK.U(location, fileName);

   bool flag = writeToFile;
   if (flag) {
    this.outputStream = (NxO)BBh.Y(this.dsu, path, 2, false);
   } else {
    this.outputStream = (NxO)this.dsu.GetObject("stream:FileStream");
   }
  }

  /// <summary>
  /// Location matters only when writing to a file. In that case KK.aG on it throws an error naming
  /// the Location property, and otherwise Y.J is called.
  /// </summary>
  private void CheckLocation(bool writeToFile, string location) {
   bool flag = writeToFile;
   if (flag) {
    flag = KK.aG(location);
    if (flag) {
     throw Zj.J("JSON", KK.CG("The connection property '{0}' must be specified.", "Location"), new object[0]);
    }
    this.Y.J(ve.p, "CreateSchema");
   }
  }

  public string Info() {
   string result = "";
   return result;
  }

  /// <summary>
  /// A URI is always required. XPath is required only on the older path, which passes false for
  /// xpathOptional.
  /// </summary>
  private void ValidateInput(RSBItem item, bool xpathOptional) {
   bool flag = !KK.aG(item.GetAttr("uri"));
   if (!flag) {
    throw new RSBException("XMLConnection", "A URI must be specified using the connection property or procedure parameter.");
   }

   flag = xpathOptional || !KK.aG(item.GetAttr("xpath"));
   if (!flag) {
    throw new RSBException("XMLConnection", "When BackwardsCompatibilityMode=true, XPath must be specified using the connection property or procedure parameter.");
   }
  }

  /// <summary>
  /// Callback from QGF, run once per reported column. It copies the column's attributes into a QGM
  /// and widens the recorded width of each padded attribute whose value is not null.
  /// </summary>
  public void FireItem(RSBItem item) {
   QGm column = new QGm();
   column.ColumnName = item.GetAttr("ColumnName");
   column.DataType = item.GetAttr("DataTypeName");
   column.ReadOnly = KK.Rk(item.GetAttr("IsReadOnly"), false);
   column.IsKey = KK.Rk(item.GetAttr("IsKey"), false);
   column.XPath = item.GetAttr("other:xPath");
   column.ValueFormat = item.GetAttr("other:valueFormat");
   column.References = item.GetAttr("References");

   Array.ForEach(paddedAttributes, (attribute) => {
    string value = item.GetAttr(attribute);
    if (value == null) {
     return;
    }

    // Widths are measured on the encoded value because that is the text FormatPadded writes.
    int length = this.EncodeAttribute(value).Length;
    bool wider = length > this.columnWidths.b(attribute);
    if (wider) {
     this.columnWidths.rB(attribute, length);
    }
   });

   this.columns.Add(column);
  }
 }

 /// <summary>
 /// Plain holder for one reported column's schema attributes, which AppendColumn reads.
 /// </summary>
 internal sealed class QGm {
  internal string ColumnName = "";
  internal string DataType = "";
  internal bool ReadOnly = false;
  internal bool IsKey = false;
  internal string XPath = "";
  internal string ValueFormat = "";
  internal string References = "";
 }
}
