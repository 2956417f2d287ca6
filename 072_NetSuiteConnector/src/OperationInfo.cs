/*
 * Holds the meta-information of one operation and renders it in several output forms.
 * ParseMetaSource runs a MetaParser over a source text, and the parser calls ReadMetaSection once
 * per section. Each call fills the Inputs, Outputs, Attributes and Prefixes/NamespaceUris lists or
 * the scalar descriptors such as Title and Description. HandleRequest then picks one rendering by
 * the string in query.H.O: plain usage text, WSDL, gadget module XML, a spreadsheet XML workbook
 * with a web query, info XML, a mobile form, or a series of info rows. BuildInfoItem and
 * AddNamespacePrefixes check request values against the declared attributes and inputs, sharing
 * ResolveInputs for the input rules, and then fill the response header.
 */
using System;
using System.Drawing;

namespace NetSuiteConnector
{
 /// <summary>
 /// Acts as its own parse listener. ParseMetaSource hands this instance to MetaParser, and only
 /// ReadMetaSection among the listener callbacks does any work.
 /// </summary>
 internal sealed class OperationInfo : IResultListener
 {
  /// <summary>
  /// Pattern passed with each attribute name to ServiceHelpers.lr in the default HandleRequest
  /// branch; data, input and output records whose name fails it are left out of the info rows.
  /// </summary>
  internal string NameFilter = "*";
  /// <summary>
  /// Filled from input sections by ReadMetaSection; every reader casts its entries to
  /// AttributeInfo.
  /// </summary>
  internal ColumnList Inputs = null;
  internal ColumnList Outputs = null;
  /// <summary>
  /// Filled from attr sections. When it holds entries, BuildUsageText, WriteInfoProperties,
  /// BuildInfoXml and the namespace and output part of HandleRequest switch to a data-attribute
  /// layout instead of the inputs/outputs layout.
  /// </summary>
  internal ColumnList Attributes = null;
  /// <summary>
  /// Prefixes and NamespaceUris are parallel lists: ReadMetaSection adds to both in the same step,
  /// and every reader takes the URI at the same index as its prefix.
  /// </summary>
  internal ColumnList Prefixes = null;
  internal ColumnList NamespaceUris = null;
  /// <summary>
  /// GetDisplayName reads this only when OperationName is RSBOperation. BuildInfoItem and
  /// AddNamespacePrefixes read Title.Length, so they need a non-null value here.
  /// </summary>
  public string Title = "";
  internal string Link = "";
  internal string OperationName = "";
  internal string Keywords = "";
  /// <summary>
  /// Set by AddNamespacePrefixes to the first declared prefix and returned by GetPrefix; it stays
  /// empty until that method has run with at least one prefix.
  /// </summary>
  internal string CurrentPrefix = "";
  internal string Description = "";
  internal string Style = "";
  /// <summary>
  /// TreatAs and Url start as null and go unchanged into the info rows; AddNamespacePrefixes writes
  /// TreatAs to the header only when it is non-null.
  /// </summary>
  internal string TreatAs = null;
  internal string Url = null;
  /// <summary>
  /// Replaced through SetMethods, which keeps the old value when given null or an empty string.
  /// </summary>
  internal string Methods = "";
  internal string Properties = "";
  /// <summary>
  /// Compared in HandleRequest with the static Kind values; the starting value 0 equals
  /// KindSummary, which emits every record group.
  /// </summary>
  internal int Kind = 0;
  /// <summary>
  /// Set from the info section's strict token, and true only when that value reads true in any
  /// letter case.
  /// </summary>
  internal bool IsStrict = false;
  /// <summary>
  /// When true, the default HandleRequest branch replaces any description with the joined
  /// DefaultDescriptionLines.
  /// </summary>
  public bool UseDefaultDescription = false;
  /// <summary>
  /// Created anew by each ParseMetaSource call; ReadMetaSection reads parser.y, so it relies on
  /// this field being set before the parser calls it.
  /// </summary>
  private MetaParser parser = null;

  /// <summary>
  /// All five lists are created here, so every renderer can walk them even if ParseMetaSource never
  /// runs or returns early.
  /// </summary>
  public OperationInfo(string operationName)
  {
   this.Inputs = new ColumnList();
   Outputs = new ColumnList();
   Attributes = new ColumnList();
   Prefixes = new ColumnList();
   NamespaceUris = new ColumnList();
   OperationName = operationName;
  }

  /// <summary>
  /// Returns Title only when ServiceHelpers.P(Title) is false and OperationName is exactly
  /// RSBOperation. For any other operation name the operation name itself is used, whatever Title
  /// holds.
  /// </summary>
  private string GetDisplayName()
  {
   if (!ServiceHelpers.P(Title) && OperationName.Equals("RSBOperation"))
   {
    return Title;
   }
   return OperationName;
  }

  /// <summary>
  /// Builds one two-cell worksheet row, name in column 1 and value in column 2, each passed through
  /// ServiceHelpers.g. BuildExcelQuery places these rows from row 2 on, which is where its query
  /// parameter formulas point.
  /// </summary>
  private XmlStringBuilder BuildParameterRow(string name, string value)
  {
   XmlStringBuilder row = new XmlStringBuilder();
   row.Gu("\n   <Row ss:AutoFitHeight='0'>");
   row.Gu("\n    <Cell><Data ss:Type='String'>" + ServiceHelpers.g(name) + "</Data></Cell>");
   row.Gu("\n    <Cell><Data ss:Type='String'>" + ServiceHelpers.g(value) + "</Data></Cell>");
   row.Gu("\n   </Row>");
   return row;
  }

  /// <summary>
  /// Builds the plain-text usage page for the infocon request. A header block comes first, then
  /// either the input and output sections or, when Attributes has entries, a single data-attribute
  /// section. Every entry goes through FormatAttribute.
  /// </summary>
  private string BuildUsageText()
  {
   string text = "";
   bool hasOptional = false;
   bool hasRequired = false;
   string required = "";
   string optional = "";
   text += "\n\n Usage Info \n";
   text += "-------------\n\n";
   text = text + " " + PadLabel("Name") + GetDisplayName() + "\n";
   text = text + " " + PadLabel("Description") + Description + "\n";
   text = text + " " + PadLabel("Methods") + this.Methods + "\n";
   // Without attr sections, inputs are split into required and optional by the t flag that
   // ReadMetaSection sets from a req token.
   if (Attributes.I() == 0)
   {
    for (int i = 0; i < this.Inputs.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
     if (attr.t)
     {
      hasRequired = true;
      required += FormatAttribute(attr);
     }
     else
     {
      optional += FormatAttribute(attr);
      hasOptional = true;
     }
    }
    // Each heading is written only when at least one entry falls under it, so an operation with no
    // optional inputs shows no Optional section.
    if (hasRequired)
    {
     text += "\n Required Input Attributes ";
     text += "\n---------------------------\n\n";
     text += required;
    }
    if (hasOptional)
    {
     text += "\n Optional Input Attributes ";
     text += "\n---------------------------\n\n";
     text += optional;
    }
    // The Output heading is written on the first pass (i == 0), so it appears only when Outputs
    // has at least one entry.
    for (int i = 0; i < Outputs.I(); i++)
    {
     if (i == 0)
     {
      text += "\n Output Attributes ";
      text += "\n-------------------\n\n";
     }
     text += FormatAttribute((AttributeInfo)Outputs.P(i));
    }
   }
   else
   {
    // With attr sections present, inputs and outputs are not listed at all, even if they were also
    // declared.
    for (int i = 0; i < Attributes.I(); i++)
    {
     if (i == 0)
     {
      text += "\n Data Attributes ";
      text += "\n-------------------\n\n";
     }
     text += FormatAttribute((AttributeInfo)Attributes.P(i));
    }
   }
   return text;
  }

  /// <summary>
  /// Builds a spreadsheet XML workbook that lists the request's input values and defines a web
  /// query. The query posts those values back to the service URL in the given format and fills a
  /// named result range. Parameter rows, post-string fields and query parameters all come from the
  /// same names/values lists, kept in the same order.
  /// </summary>
  private string BuildExcelQuery(RowStore item, string format)
  {
   ColumnList names = new ColumnList();
   ColumnList values = new ColumnList();
   // Width of the named result range. It is the number of declared outputs, or ten when none are
   // declared, which gives for example R7C1:R7C10.
   int columnCount = Outputs.I();
   if (columnCount == 0)
   {
    columnCount = 10;
   }
   // The query URL is the value of ServiceHelpers.P() with a question mark and the format
   // appended, for example ...?@html.
   string url = ServiceHelpers.P() + "?" + format;
   string postString = "";
   bool first = true;
   ColumnList itemNames = item.v("*");
   for (int i = 0; i < itemNames.I(); i++)
   {
    string name = (string)itemNames.P(i);
    // Item names that begin with @ are skipped, so they get no worksheet row and no post field.
    if (name.StartsWith("@"))
    {
     continue;
    }
    // Every value of a name becomes its own entry, so a name with two values adds two rows and two
    // post fields.
    ColumnList itemValues = item.Mp(name, true);
    for (int j = 0; j < itemValues.I(); j++)
    {
     names.Add(name);
     values.Add((string)itemValues.P(j));
     if (!first)
     {
      postString += "&amp;";
     }
     string encodedName = ServiceHelpers.g(name);
     // Example: for name city and its first value, this appends
     // city=[&quot;city1&quot;,&quot;city&quot;]. Fields are joined with &amp; because the string
     // is written inside an XML element.
     postString = postString + encodedName + "=[&quot;" + encodedName + (j + 1) + "&quot;,&quot;" + encodedName + "&quot;]";
     first = false;
    }
   }
   for (int i = 0; i < this.Inputs.I(); i++)
   {
    AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
    AttributeMapping mapping = ServiceHelpers.Vs(attr.K);
    if (mapping == null || mapping.X || mapping.I)
    {
     continue;
    }
    if (!attr.t && attr.n == null)
    {
     continue;
    }
    if (names.Contains(attr.K))
    {
     continue;
    }
    names.Add(attr.K);
    // A required input with no default still gets a row, with an empty value for the user to fill
    // in.
    values.Add(attr.n == null ? "" : attr.n);
    if (!first)
    {
     postString += "&amp;";
    }
    string encodedKey = ServiceHelpers.g(attr.K);
    postString = postString + encodedKey + "=[&quot;" + encodedKey + "&quot;,&quot;" + encodedKey + "&quot;]";
    first = false;
   }
   // The result range starts three rows below the last parameter row. Row 1 is the heading and
   // rows 2 to names+1 hold the parameters, so three names put the results on row 7.
   int resultRow = names.I() + 4;
   XmlStringBuilder builder = new XmlStringBuilder();
   builder.Gu("\n<?xml version='1.0'?>");
   builder.Gu("\n<?mso-application progid='Excel.Sheet'?>");
   builder.Gu("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
   builder.Gu("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
   builder.Gu("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
   builder.Gu("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
   builder.Gu("");
   builder.Gu("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
   builder.Gu("\n  <Author>MelmeTro Excel Generator</Author>");
   builder.Gu("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
   builder.Gu("\n  <Created>" + ServiceHelpers.w() + "</Created>");
   builder.Gu("\n  <Company>MelmeTro</Company>");
   builder.Gu("\n  <Version>12.00</Version>");
   builder.Gu("\n </DocumentProperties>");
   builder.Gu("\n <Styles>");
   builder.Gu("\n  <Style ss:ID='s82'>");
   builder.Gu("\n   <Borders>");
   builder.Gu("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
   builder.Gu("\n   </Borders>");
   builder.Gu("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
   builder.Gu("\n  </Style>");
   builder.Gu("\n  <Style ss:ID='s83'>");
   builder.Gu("\n   <Borders>");
   builder.Gu("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
   builder.Gu("\n   </Borders>");
   builder.Gu("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
   builder.Gu("\n  </Style>");
   builder.Gu("\n </Styles>");
   builder.Gu("\n");
   // The display name is used as the sheet name and again in the range reference and the parameter
   // formulas, so all three must stay the same text.
   builder.Gu("\n <Worksheet ss:Name='" + GetDisplayName() + "'>");
   builder.Gu("\n  <Names>");
   // Single-row named range at resultRow spanning columnCount columns; the QueryTable below refers
   // to it by the same name.
   builder.Gu("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetDisplayName() + "!R" + resultRow + "C1:R" + resultRow + "C" + columnCount + "'/>");
   builder.Gu("\n  </Names>");
   builder.Gu("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
   for (int i = 0; i < names.I(); i++)
   {
    // The heading row is written only before the first parameter, so an empty names list yields an
    // empty table with no heading.
    if (i == 0)
    {
     builder.Gu("\n   <Row ss:AutoFitHeight='0'>");
     builder.Gu("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
     builder.Gu("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
     // Twenty-five empty cells carry the s83 style, so the underline of the heading row runs
     // across the sheet.
     for (int j = 0; j < 25; j++)
     {
      builder.Gu("\n    <Cell ss:StyleID='s83'/>");
     }
     builder.Gu("\n   </Row>");
    }
    builder.Gu(BuildParameterRow((string)names.P(i), (string)values.P(i)));
   }
   builder.Gu("\n  </Table>");
   builder.Gu("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
   builder.Gu("\n   <RefreshOnFileOpen/>");
   builder.Gu("\n   <Name>MelmeTro_Result_Range</Name>");
   builder.Gu("\n   <AutoFormatFont/>");
   builder.Gu("\n   <AutoFormatPattern/>");
   builder.Gu("\n   <QuerySource>");
   builder.Gu("\n    <QueryType>Web</QueryType>");
   builder.Gu("\n    <EnableRedirections/>");
   builder.Gu("\n    <RefreshedInXl9/>");
   builder.Gu("\n    <URLString x:HRef='" + url + "'/>");
   builder.Gu("\n    <WebPostString>" + postString + "</WebPostString>");
   builder.Gu("\n    <HTMLTables>");
   builder.Gu("\n     <Number>1</Number>");
   builder.Gu("\n    </HTMLTables>");
   builder.Gu("\n    <VersionLastEdit>3</VersionLastEdit>");
   builder.Gu("\n    <VersionLastRefresh>3</VersionLastRefresh>");
   // One query parameter per listed name, numbered i+1. Its formula points at column 2 of row i+2;
   // for example, the third name (i = 2) reads R4C2, the value cell of its BuildParameterRow.
   for (int i = 0; i < names.I(); i++)
   {
    string name = (string)names.P(i);
    builder.Gu("\n    <Parameter>");
    builder.Gu("\n     <Name>" + ServiceHelpers.g(name) + (i + 1) + "</Name>");
    builder.Gu("\n     <SQLType>Character</SQLType>");
    builder.Gu("\n     <ParameterType>Formula</ParameterType>");
    builder.Gu("\n     <Formula>" + GetDisplayName() + "!R" + (i + 2) + "C2</Formula>");
    builder.Gu("\n     <NonDefaultName/>");
    builder.Gu("\n     <RefreshOnChange/>");
    builder.Gu("\n    </Parameter>");
   }
   builder.Gu("\n   </QuerySource>");
   builder.Gu("\n  </QueryTable>");
   builder.Gu("\n </Worksheet>");
   builder.Gu("\n</Workbook>");
   return builder.ToString();
  }

  private string BuildPhoneForm()
  {
   XmlStringBuilder page = new XmlStringBuilder();
   string title = Title;
   // Title starts as an empty string, so the display name is used here only when Title has been
   // set to null.
   if (title == null)
   {
    title = GetDisplayName();
   }
   page.Gu(HtmlHelper.r(title));
   page.Gu("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
   page.Gu("    <h1>").Gu(title).Gu("</h1>\n");
   page.Gu("  </div>\n");
   page.Gu("  <p>").Gu(Description).Gu("</p>\n");
   XmlStringBuilder requiredFields = new XmlStringBuilder();
   XmlStringBuilder optionalFields = new XmlStringBuilder();
   for (int i = 0; i < this.Inputs.I(); i++)
   {
    AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
    AttributeMapping mapping = ServiceHelpers.Vs(attr.K);
    if (mapping == null || mapping.X || mapping.I)
    {
     continue;
    }
    // Each field gets the id id0, id1, and so on from the input's index, so skipped inputs leave
    // gaps in the numbering.
    string field = HtmlHelper.P(attr.K, "id" + i, attr.u, attr.n, attr.h, attr.P);
    if (attr.t)
    {
     requiredFields.Gu(field);
    }
    else
    {
     optionalFields.Gu(field);
    }
   }
   page.Gu("  <form action=\"").Gu(ServiceHelpers.P() + "?@phone").Gu("\" method=\"post\">\n");
   // Each section heading is written only when K() on its builder is above zero.
   if (requiredFields.K() > 0)
   {
    page.Gu("    <h3>Required Parameters</h3>\n");
    page.Gu(requiredFields);
   }
   if (optionalFields.K() > 0)
   {
    page.Gu("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
    page.Gu(optionalFields);
    page.Gu("</div>\n");
   }
   page.Gu("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
   page.Gu(HtmlHelper.X());
   return page.ToString();
  }

  /// <summary>
  /// Re-reads the operation's meta-information from source. Nothing changes when
  /// ServiceHelpers.P(source) is true.
  /// </summary>
  public void ParseMetaSource(string source)
  {
   if (ServiceHelpers.P(source))
   {
    return;
   }
   // Inputs, Outputs and Attributes are replaced before parsing. Prefixes and NamespaceUris keep
   // whatever they already held, so a second parse adds its namespaces after the earlier ones.
   this.Inputs = new ColumnList();
   Outputs = new ColumnList();
   Attributes = new ColumnList();
   try
   {
    // This instance is passed in both argument positions, and the parser calls ReadMetaSection
    // back as it goes.
    parser = new MetaParser(this, this);
    parser.C(true);
    parser.N(source);
   }
   catch (Exception)
   {
   }
  }

  /// <summary>
  /// Picks a rendering by the string in query.H.O and stores the text result of CertificateUtils.cE
  /// in query.H.B. When no known value matches, including when it is null, the metadata is instead
  /// written as header values and info rows through query.
  /// </summary>
  public void HandleRequest(QueryDefinition query)
  {
   if (query.H.O != null && query.H.O.Equals("infocon"))
   {
    string usage = this.BuildUsageText();
    query.H.B = CertificateUtils.cE(usage);
   }
   else if (query.H.O != null && query.H.O.Equals("wsdl"))
   {
    // The WSDL text comes from WsdlGenerator, which receives this instance and query.w().
    string wsdl = new WsdlGenerator().P(this, query.w());
    query.H.B = CertificateUtils.cE(wsdl);
   }
   else if (query.H.O != null && query.H.O.Equals("googlegadgetinfo"))
   {
    string gadget = this.BuildGadgetXml();
    // The content type is set only when query.L("") returns an object; the body is stored either
    // way.
    if (query.L("") != null)
    {
     query.L("").MQ("Content-Type", "application/xml");
    }
    query.H.B = CertificateUtils.cE(gadget);
   }
   else if (query.H.O != null && query.H.O.Equals("iqy"))
   {
    string htmlFormat = "@html";
    // The web query's format switches from @html to @html-x when ServiceHelpers.r returns true for
    // ex_non_rss on query.H.
    if (ServiceHelpers.r("ex_non_rss", query.H))
    {
     htmlFormat = "@html-x";
    }
    string workbook = BuildExcelQuery(query.w(), htmlFormat);
    if (query.L("") != null)
    {
     query.L("").MQ("Content-Type", "application/vnd.ms-excel");
     // The download file name is the display name with .xml added.
     query.L("").MQ("Content-Disposition", "attachment; filename=" + GetDisplayName() + ".xml");
    }
    query.H.B = CertificateUtils.cE(workbook);
   }
   else if (query.H.O != null && query.H.O.Equals("infoxml"))
   {
    string infoXml = this.BuildInfoXml();
    query.H.B = CertificateUtils.cE(infoXml);
   }
   else if (query.H.O != null && query.H.O.Equals("phoneinfo"))
   {
    string phoneForm = BuildPhoneForm();
    query.H.B = CertificateUtils.cE(phoneForm);
   }
   else
   {
    // Title falls back to the display name and Description to a generated sentence, for example
    // Usage information for the operation GetItems.
    string title;
    string description;
    if (Title != null && !Title.Equals(""))
    {
     title = Title;
    }
    else
    {
     title = GetDisplayName();
    }
    if (Description != null && !Description.Equals(""))
    {
     description = Description;
    }
    else
    {
     description = "Usage information for the operation " + GetDisplayName() + ".";
    }
    // This runs after the fallback above, so it overrides a Description the section did set. Each
    // fixed line is followed by one space.
    if (UseDefaultDescription)
    {
     description = "";
     for (int i = 0; i < DefaultDescriptionLines.Length; i++)
     {
      description = description + DefaultDescriptionLines[i] + " ";
     }
    }
    // Operation-level values go into the header row from query.Fr(). Url and TreatAs may be null
    // here.
    RowStore header = query.Fr();
    header.MQ("rss:title", title);
    header.MQ("rss:description", description);
    header.MQ("info:methods", this.Methods);
    header.MQ("info:keywords", Keywords);
    header.MQ("info:url", Url);
    header.MQ("info:treatas", TreatAs);
    header.MQ("info:properties", this.Properties);
    // One row object from query.FF() is reused for every record. Each loop calls oR with info:*
    // before filling it, and query.To receives the row after each record.
    RowStore row = query.FF();
    row.Mc("info", "http://www.melmetro.com/ns?RsbOps/v2/info");
    // Only the summary kind emits a leading record of type summary that repeats the header values.
    if (Kind == KindSummary)
    {
     row.MQ("info:type", "summary");
     row.MQ("info:name", title);
     row.MQ("info:title", title);
     row.MQ("info:description", description);
     row.MQ("info:methods", this.Methods);
     row.MQ("info:keywords", Keywords);
     row.MQ("info:url", Url);
     row.MQ("info:treatas", TreatAs);
     row.MQ("info:properties", this.Properties);
     query.To(row);
    }
    // Names emitted as data records are collected so the input loop below does not emit the same
    // name again.
    ColumnList dataNames = new ColumnList();
    if (Attributes.I() != 0)
    {
     for (int i = 0; i < Attributes.I(); i++)
     {
      row.oR("info:*");
      AttributeInfo attr = (AttributeInfo)Attributes.P(i);
      // An attribute whose name fails the NameFilter test is skipped before any of its fields are
      // written.
      if (!ServiceHelpers.lr(attr.K, NameFilter))
      {
       continue;
      }
      row.MQ("info:type", "data");
      row.MQ("info:name", attr.K);
      dataNames.Add(attr.K);
      row.MQ("info:datatype", attr.Y);
      row.MQ("info:description", attr.h);
      row.MQ("info:required", attr.t ? "true" : "false");
      row.MQ("info:iskey", attr.H.ToString());
      row.MQ("info:isreadonly", attr.W.ToString());
      row.MQ("info:normalized", attr.bhs.ToString());
      row.MQ("info:isnullable", attr.B.ToString());
      row.MQ("info:properties", attr.q);
      row.MQ("info:columnsize", attr.O);
      row.MQ("info:other", attr.D);
      row.MQ("info:alias", attr.r);
      row.MQ("info:scale", attr.s);
      row.MQ("info:references", attr.J);
      // Allowed values are written as one multi-valued field, and only when the list has entries.
      if (attr.P != null && attr.P.I() > 0)
      {
       row.MF("info:value", attr.P);
      }
      row.MQ("info:default", attr.n);
      // Tokens read with the other prefix are kept in bht, and each one is written back under
      // other: plus its key.
      IEnumerator2 keys = attr.bht.I();
      while (keys.nl())
      {
       string key = (string)keys.nc();
       string value = (string)attr.bht.e(key);
       row.MQ("other:" + key, value);
      }
      query.To(row);
     }
    }
    // Inputs are emitted for the summary kind and for kind 1, the value that KindSimple and
    // KindExtended share.
    if (Kind == KindSummary || Kind == KindSimple)
    {
     for (int i = 0; i < this.Inputs.I(); i++)
     {
      row.oR("info:*");
      AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
      if (!ServiceHelpers.lr(attr.K, NameFilter) || dataNames.Contains(attr.K))
      {
       continue;
      }
      row.MQ("info:type", "input");
      row.MQ("info:name", attr.K);
      row.MQ("info:datatype", attr.Y);
      row.MQ("info:description", attr.h);
      row.MQ("info:required", attr.t ? "true" : "false");
      row.MQ("info:group", attr.a ?? "");
      row.MQ("info:source", attr.f);
      row.MQ("info:style", attr.u);
      row.MQ("info:other", attr.D);
      row.MQ("info:alias", attr.r);
      if (attr.P != null && attr.P.I() > 0)
      {
       row.MF("info:value", attr.P);
      }
      row.MQ("info:default", attr.n);
      IEnumerator2 keys = attr.bht.I();
      while (keys.nl())
      {
       string key = (string)keys.nc();
       string value = (string)attr.bht.e(key);
       row.MQ("other:" + key, value);
      }
      query.To(row);
     }
    }
    // Namespace and output records appear only when no attr sections were declared. Among these,
    // KindNamespaces gets only namespaces, KindOutputs only outputs, and summary gets both.
    if (Attributes.I() == 0)
    {
     if (Kind == KindSummary || Kind == KindNamespaces)
     {
      for (int i = 0; i < Prefixes.I(); i++)
      {
       row.oR("info:*");
       string prefix = (string)Prefixes.P(i);
       string uri = (string)NamespaceUris.P(i);
       row.MQ("info:prefix", prefix);
       row.MQ("info:namespace", uri);
       row.MQ("info:type", "namespace");
       query.To(row);
      }
     }
     if (Kind == KindSummary || Kind == KindOutputs)
     {
      for (int i = 0; i < Outputs.I(); i++)
      {
       row.oR("info:*");
       AttributeInfo attr = (AttributeInfo)Outputs.P(i);
       if (!ServiceHelpers.lr(attr.K, NameFilter))
       {
        continue;
       }
       // An output name is split at its first colon into prefix and local name. With no colon, the
       // first declared prefix is used: Id with prefixes [a] becomes a:Id, while ns1:Id keeps ns1.
       string prefix = "";
       string name = attr.K;
       int separator = name.IndexOf(':');
       if (separator != -1)
       {
        prefix = StringHelper.s(name, 0, separator);
        name = StringHelper.L(name, separator + 1);
       }
       else if (Prefixes.I() > 0)
       {
        prefix = (string)Prefixes.P(0);
       }
       row.MQ("info:type", "output");
       row.MQ("info:name", (prefix.Length == 0 ? "" : prefix + ":") + name);
       row.MQ("info:datatype", attr.Y);
       row.MQ("info:description", attr.h);
       row.MQ("info:columnsize", attr.O);
       row.MQ("info:other", attr.D);
       row.MQ("info:alias", attr.r);
       // The namespace URI is found by matching the prefix against Prefixes. The loop index equals
       // the count only when no prefix matched, and then a fixed anonymous namespace is written
       // instead.
       if (!ServiceHelpers.P(prefix))
       {
        int p;
        for (p = 0; p < Prefixes.I(); p++)
        {
         if (prefix.Equals((string)Prefixes.P(p)))
         {
          row.MQ("info:ns", (string)NamespaceUris.P(p));
          break;
         }
        }
        if (p == Prefixes.I())
        {
         row.MQ("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
        }
       }
       IEnumerator2 keys = attr.bht.I();
       while (keys.nl())
       {
        string key = (string)keys.nc();
        string value = (string)attr.bht.e(key);
        row.MQ("other:" + key, value);
       }
       query.To(row);
      }
     }
    }
   }
  }

  private string BuildGadgetXml()
  {
   string height = "600";
   string width = "800";
   string author = "MelmeTro Gadget Generator";
   string authorEmail = "info@melmetro.example";
   string scrolling = "true";
   string icon = "http://melmetro.example/favicon.ico";
   string titleUrl = "http://www.melmetro.example";
   string xml = "";
   string contentUrl = ServiceHelpers.P();
   contentUrl += "?@igoogle";
   xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
   xml += "\n\t<Module>";
   xml = xml + "\n\t\t<ModulePrefs title=\"" + Title + "\"";
   xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
   xml = xml + "\n\t\t\t height=\"" + height + "\"";
   xml = xml + "\n\t\t\t width=\"" + width + "\"";
   xml = xml + "\n\t\t\t author=\"" + author + "\"";
   xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
   xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
   xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
   xml += "\n\t\t</ModulePrefs>";
   // Every input is included, with no mapping check, unlike the Excel and phone renderers.
   for (int i = 0; i < this.Inputs.I(); i++)
   {
    AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
    string dataType = "string";
    string required = "false";
    string enumValues = "";
    if (attr.t)
    {
     required = "true";
    }
    // An input with allowed values is typed enum and gets one EnumValue child per value; all
    // others are typed string.
    if (attr.P != null && attr.P.I() > 0)
    {
     for (int j = 0; j < attr.P.I(); j++)
     {
      enumValues = enumValues + "\n\t\t\t<EnumValue value=\"" + attr.P.P(j) + "\"/>";
     }
     dataType = "enum";
    }
    xml = xml + "\n\t\t<UserPref name=\"" + attr.K + "\" display_name=\"" + attr.h + "\"";
    xml = xml + " datatype=\"" + dataType + "\"";
    xml = xml + " default_value=\"" + attr.n + "\"";
    // The required attribute's closing quote is written by the branch below, together with either
    // the child elements or the self-closing end.
    xml = xml + " required=\"" + required;
    if (enumValues.Length > 0)
    {
     xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
    }
    else
    {
     xml += "\"/>";
    }
   }
   xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>";
   xml += "\n\t</Module>";
   return xml;
  }

  /// <summary>
  /// This and the other listener callbacks with empty bodies do nothing; only ReadMetaSection
  /// records data from the parse.
  /// </summary>
  public void OnDocumentStart(string name)
  {
  }

  public void OnDocumentEnd(string name)
  {
  }

  /// <summary>
  /// Called by the parser for each section. It reads that section's tokens from parser.y and
  /// dispatches on localName: info sets scalar fields, input, attr and output each build one
  /// AttributeInfo, and ns adds a prefix/URI pair. Sections with other names are ignored.
  /// </summary>
  public void ReadMetaSection(string qualifiedName, string localName, string namespaceUri, bool isEmpty)
  {
   MetaDocument document = parser.y;
   if (localName.Equals("info"))
   {
    for (int i = 0; i < document.F.I(); i++)
    {
     MetaToken token = (MetaToken)document.F.P(i);
     // Keys are lower-cased and most are matched by prefix, so Description, desc and descr all set
     // Description. The first matching branch wins, and later tokens with the same key overwrite
     // earlier ones.
     string key = token.h().ToLower();
     string value = token.O();
     if (key.StartsWith("desc"))
     {
      Description = value;
     }
     else if (key.StartsWith("url"))
     {
      Url = value;
     }
     else if (key.StartsWith("title"))
     {
      Title = value;
     }
     else if (key.StartsWith("style"))
     {
      this.Style = value;
     }
     else if (key.Equals("link"))
     {
      Link = value;
     }
     else if (StringHelper.X(key, "strict"))
     {
      IsStrict = value.ToLower().Equals("true");
     }
     else if (StringHelper.X(key, "treatas"))
     {
      TreatAs = value;
     }
     else if (StringHelper.X(key, "keywords"))
     {
      Keywords = value;
     }
     else if (key.StartsWith("prop"))
     {
      this.Properties = value;
     }
    }
   }
   else if (localName.Equals("input"))
   {
    AttributeInfo attr = new AttributeInfo();
    for (int i = 0; i < document.F.I(); i++)
    {
     MetaToken token = (MetaToken)document.F.P(i);
     string key = token.h().ToLower();
     string value = token.O();
     string tokenPrefix = token.B().ToLower();
     // A token whose prefix is other goes to bht under its key before any key test runs, so
     // other:desc does not set the description.
     if (tokenPrefix.Equals("other"))
     {
      attr.bht.Y(key, value);
     }
     else if (key.StartsWith("desc"))
     {
      attr.h = value;
     }
     else if (key.StartsWith("nam"))
     {
      attr.K = value;
     }
     else if (key.StartsWith("req"))
     {
      attr.t = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("def"))
     {
      attr.n = value;
     }
     else if (key.StartsWith("type") && tokenPrefix.Equals("xs"))
     {
      attr.Y = value;
     }
     else if (key.StartsWith("value"))
     {
      // The value text goes to ServiceHelpers.le with a comma. Each resulting entry is then passed
      // back through attr.P.I with Trim applied, at the same index.
      attr.P = ServiceHelpers.le(value, ",");
      for (int j = 0; j < attr.P.I(); j++)
      {
       string item = (string)attr.P.P(j);
       attr.P.I(item.Trim(), j);
      }
     }
     else if (key.StartsWith("style"))
     {
      attr.u = value;
     }
     else if (key.Equals("source") || key.Equals("src"))
     {
      attr.f = value;
      AttributeMapping mapping = ServiceHelpers.Vs(attr.f);
      if (mapping != null && !mapping.X && !mapping.I)
      {
       attr.f = mapping.Q;
      }
      else
      {
       attr.f = null;
      }
     }
     else if (key.Equals("group"))
     {
      attr.a = value;
     }
     else if (key.StartsWith("key"))
     {
      attr.H = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("prop"))
     {
      attr.q = value;
     }
     else if (key.StartsWith("other"))
     {
      attr.D = value;
     }
     else if (key.StartsWith("alias"))
     {
      attr.r = value;
     }
    }
    // The input is added only after all of the section's tokens are read, in declaration order,
    // which every renderer keeps.
    this.Inputs.T(attr);
   }
   else if (localName.Equals("attr"))
   {
    AttributeInfo attr = new AttributeInfo();
    for (int i = 0; i < document.F.I(); i++)
    {
     MetaToken token = (MetaToken)document.F.P(i);
     string key = token.h().ToLower();
     string tokenPrefix = token.B().ToLower();
     string value = token.O();
     if (tokenPrefix.Equals("other"))
     {
      attr.bht.Y(key, value);
     }
     else if (key.StartsWith("desc"))
     {
      attr.h = value;
     }
     else if (key.StartsWith("nam"))
     {
      attr.K = value;
     }
     else if (key.StartsWith("style"))
     {
      attr.u = value;
     }
     else if (key.StartsWith("req"))
     {
      attr.t = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("type") && tokenPrefix.Equals("xs"))
     {
      attr.Y = value;
     }
     else if (key.StartsWith("value"))
     {
      attr.P = ServiceHelpers.le(value, ",");
      for (int j = 0; j < attr.P.I(); j++)
      {
       string item = (string)attr.P.P(j);
       attr.P.I(item.Trim(), j);
      }
     }
     else if (key.StartsWith("key"))
     {
      attr.H = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("readonly"))
     {
      attr.W = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("normalized"))
     {
      attr.bhs = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("isnullable"))
     {
      attr.B = value.ToLower().Equals("true");
     }
     else if (key.StartsWith("prop"))
     {
      attr.q = value;
     }
     else if (StringHelper.X(key, "columnsize"))
     {
      attr.O = value;
     }
     else if (StringHelper.X(key, "decimaldigits") || StringHelper.X(key, "numericscale") || StringHelper.X(key, "scale"))
     {
      attr.s = value;
     }
     else if (key.StartsWith("other"))
     {
      attr.D = value;
     }
     else if (key.StartsWith("alias"))
     {
      attr.r = value;
     }
     else if (key.StartsWith("reference"))
     {
      attr.J = value;
     }
    }
    Attributes.T(attr);
   }
   else if (localName.Equals("ns"))
   {
    NamespaceInfo nsInfo = new NamespaceInfo();
    for (int i = 0; i < document.F.I(); i++)
    {
     MetaToken token = (MetaToken)document.F.P(i);
     string key = token.h().ToLower();
     string value = token.O();
     if (key.StartsWith("pref"))
     {
      nsInfo.n = value;
     }
     else if (key.StartsWith("name"))
     {
      nsInfo.I = value;
     }
    }
    nsInfo.j(nsInfo.n, nsInfo.I);
    if (nsInfo.n != null)
    {
     Prefixes.T(nsInfo.n);
     NamespaceUris.T(nsInfo.I);
    }
   }
   else if (localName.Equals("output"))
   {
    AttributeInfo attr = new AttributeInfo();
    for (int i = 0; i < document.F.I(); i++)
    {
     MetaToken token = (MetaToken)document.F.P(i);
     string key = token.h().ToLower();
     string tokenPrefix = token.B().ToLower();
     string value = token.O();
     if (tokenPrefix.Equals("other"))
     {
      attr.bht.Y(key, value);
     }
     else if (key.StartsWith("desc"))
     {
      attr.h = value;
     }
     else if (key.Equals("name"))
     {
      attr.K = value;
     }
     else if (key.StartsWith("type") && tokenPrefix.Equals("xs"))
     {
      attr.Y = value;
     }
     else if (key.Equals("group"))
     {
      attr.a = value;
     }
     else if (StringHelper.X(key, "columnsize"))
     {
      attr.O = value;
     }
     else if (key.StartsWith("other"))
     {
      attr.D = value;
     }
     else if (key.StartsWith("alias"))
     {
      attr.r = value;
     }
    }
    Outputs.T(attr);
   }
  }

  public void OnEvdefen(string text)
  {
  }

  public void OnLineInfo(int line, string text)
  {
  }

  public void OnProcessingInstruction(string target, string[] values)
  {
  }

  public void OnDocumentType(string text)
  {
  }

  public void OnWhitespace(string text)
  {
  }

  public void OnEntityReference(string name)
  {
  }

  public void OnAttributeDeclared(string name, string value)
  {
  }

  public void OnElementBegin(string qualifiedName, string localName, string namespaceUri, bool isEmpty)
  {
  }

  public void OnNamespaceDeclared(string prefix, string uri)
  {
  }

  /// <summary>
  /// Formats one attribute as padded usage lines. Example: name region, description Sales region
  /// and values N,S give " region ... : Sales region", then a line " ... :  Allowed Values : N, S".
  /// A Default line follows only when n is non-null.
  /// </summary>
  private string FormatAttribute(AttributeInfo attr)
  {
   string text = " " + PadLabel(attr.K) + attr.h + "\n";
   if (attr.P != null && attr.P.I() > 0)
   {
    text = text + " " + PadLabel("") + " Allowed Values : ";
    for (int i = 0; i < attr.P.I(); i++)
    {
     if (i != 0)
     {
      text += ", ";
     }
     text += (string)attr.P.P(i);
    }
    text += "\n";
   }
   if (attr.n != null)
   {
    text = text + " " + PadLabel("") + " Default : " + attr.n + "\n";
   }
   return text;
  }

  /// <summary>
  /// Left-aligns the label in a field of at least 20 characters and adds " : ". For example, Name
  /// becomes Name plus 16 spaces and then " : ". Longer labels are not cut.
  /// </summary>
  private string PadLabel(string label)
  {
   return string.Format("{0,-20}", label) + " : ";
  }

  /// <summary>
  /// Returns the prefix stored by the last AddNamespacePrefixes call, or an empty string before
  /// that call.
  /// </summary>
  public string GetPrefix()
  {
   return CurrentPrefix;
  }

  public string GetDescription()
  {
   return Description;
  }

  public ColumnList GetInputs()
  {
   return this.Inputs;
  }

  public ColumnList GetOutputs()
  {
   return Outputs;
  }

  /// <summary>
  /// Builds the item for a data-attribute request. Each attr's value is checked and copied from
  /// posted data, the path or the input, and declared inputs are then resolved into the same item.
  /// Invalid names, repeated values and values outside the allowed list raise SoapFaultException;
  /// operation details go into the header.
  /// </summary>
  public RowStore BuildInfoItem(RowStore input, QueryDefinition query)
  {
   RowStore header = query.Fr();
   RowStore postData = query.h("_postdata");
   postData.I(true);
   RowStore pathInfo = new RowStore("pathinfo_item");
   // When ServiceHelpers.lB returns true for the odata:path header value, the FormatAsEntry flag
   // is set. Key attributes without other values can then be read from pathInfo.
   bool hasPath = ServiceHelpers.lB(header.MJ("odata:path", false), pathInfo);
   if (hasPath)
   {
    ServiceHelpers.B("FormatAsEntry", query.H);
   }
   bool isJson = false;
   // Posted data is looked up as odata, then atom, then json, and the first non-null one wins.
   // isJson becomes true only when the json header supplied it.
   string post = header.MJ("odata:postdata", false);
   if (post == null)
   {
    post = header.MJ("atom:postdata", false);
   }
   if (post == null)
   {
    post = header.MJ("json:postdata", false);
    isJson = post != null;
   }
   if (post != null)
   {
    ServiceHelpers.Y(query, postData, post, isJson);
    ServiceHelpers.B("FormatAsEntry", query.H);
   }
   RowStore item = new RowStore("info_item");
   ColumnList keyNames = new ColumnList();
   for (int i = 0; i < Attributes.I(); i++)
   {
    AttributeInfo attr = (AttributeInfo)Attributes.P(i);
    // Spaces are removed from the name before mapping lookup, so Order Id and OrderId resolve
    // alike. A missing mapping is an error rather than a skip.
    AttributeMapping mapping = ServiceHelpers.Vs(attr.K.Replace(" ", ""));
    if (mapping == null)
    {
     throw new SoapFaultException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.K + "' was used.");
    }
    // Key names are gathered before the mapping flags are tested, so a key attribute counts toward
    // the single-key rule below even when it is multi-valued.
    if (attr.H)
    {
     keyNames.Add(mapping.Q);
    }
    if (!mapping.X && !mapping.I)
    {
     // Lookup order: posted data by mapping.Q, then by mapping.s, then pathInfo for key
     // attributes, then the input by Q, then by s.
     string value = postData.MJ(mapping.Q, false);
     if (value == null)
     {
      value = postData.MJ(mapping.s, false);
     }
     if (value == null && attr.H)
     {
      value = pathInfo.L(mapping.Q);
     }
     // The repeated-value check on the input runs even when posted data already supplied the
     // value, so two input values for the name raise a fault either way.
     int count = input.Mk(mapping.Q, true);
     if (count > 1)
     {
      throw new SoapFaultException("rsb:info_check", "The data table " + GetDisplayName() + " expects a single value for the attribute '" + attr.K + "'. More than one value was provided.");
     }
     if (value == null)
     {
      value = input.L(mapping.Q);
     }
     if (value == null)
     {
      value = input.L(mapping.s);
     }
     // The allowed list is built while matching. When no value matches, the loop has run to the
     // end, so the message lists every allowed value.
     if (value != null && attr.P != null && attr.P.I() > 0)
     {
      string allowed = "";
      int j;
      for (j = 0; j < attr.P.I(); j++)
      {
       if (j != 0)
       {
        allowed += ", ";
       }
       allowed += (string)attr.P.P(j);
       if (value.Equals((string)attr.P.P(j)))
       {
        break;
       }
      }
      if (j == attr.P.I())
      {
       throw new SoapFaultException("rsb:info_check", "The data table " + GetDisplayName() + " expects one of the following as a value for the attribute '" + attr.K + "'. The eligible values are: " + allowed);
      }
     }
     item.MF(mapping.Q, value);
    }
    else if (mapping.X)
    {
     ColumnList values = input.Mp(mapping.s, true);
     if (values != null)
     {
      for (int j = 0; j < values.I(); j++)
      {
       string value = (string)values.j(j);
       if (attr.P != null && attr.P.I() > 0)
       {
        string allowed = "";
        int k;
        for (k = 0; k < attr.P.I(); k++)
        {
         if (k != 0)
         {
          allowed += ", ";
         }
         allowed += (string)attr.P.P(k);
         if (value.Equals((string)attr.P.P(k)))
         {
          break;
         }
        }
        if (k == attr.P.I())
        {
         throw new SoapFaultException("rsb:info_check", "The operation " + GetDisplayName() + " expects one of the following as a value for the attribute '" + attr.K + "'. The eligible values are: " + allowed);
        }
       }
      }
     }
     item.MF(mapping.s, values);
    }
    else
    {
     throw new SoapFaultException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.K + "' was used.");
    }
   }
   // When exactly one key attribute exists and it got no value, the path's _defaultVALUE is used.
   // This covers a bare key in the path.
   if (keyNames.I() == 1 && item.L((string)keyNames.P(0)) == null)
   {
    item.MF((string)keyNames.P(0), pathInfo.MJ("_defaultVALUE", false));
   }
   // No scope is passed, so inputs with a source can resolve only through the _global resolver.
   ResolveInputs(item, input, null);
   header.MF("_opname", GetDisplayName());
   if (Title.Length > 0)
   {
    header.MQ("rss:title", Title);
   }
   else
   {
    header.MQ("rss:title", GetDisplayName());
   }
   header.MQ("rss:description", Description);
   // A link is added only when header.C reports none. Link wins over the generated service URL
   // with ?@html.
   if (header.C("rss:link") == 0)
   {
    if (Link.Length > 0)
    {
     header.MQ("rss:link", Link);
    }
    else
    {
     string link = ServiceHelpers.P() + "?@html";
     if (link.Length > 0)
     {
      header.MQ("rss:link", link);
     }
    }
   }
   return item;
  }

  /// <summary>
  /// Copies each declared input from source into target, applying its allowed values, source
  /// resolution, default and required rules. The mapping flags pick a mode: single value, list (X)
  /// or wildcard (I). The first broken rule throws through ErrorFactory2.
  /// </summary>
  private void ResolveInputs(RowStore target, RowStore source, string scope)
  {
   for (int i = 0; i < this.Inputs.I(); i++)
   {
    AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
    AttributeMapping mapping = ServiceHelpers.Vs(attr.K.Replace(" ", ""));
    if (mapping == null)
    {
     throw ErrorFactory2.h("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { attr.K });
    }
    // Single-value mode: exactly one source value is checked and copied, and more than one is an
    // error. With none, the value is filled in from the source, then the default, and a required
    // input that is still empty is an error.
    if (!mapping.X && !mapping.I)
    {
     int count = source.Mk(mapping.s, true);
     bool found = false;
     if (count == 1)
     {
      found = true;
      string value = source.L(mapping.s);
      if (attr.P != null && attr.P.I() > 0)
      {
       string allowed = "";
       int j;
       for (j = 0; j < attr.P.I(); j++)
       {
        if (j != 0)
        {
         allowed += ", ";
        }
        allowed += (string)attr.P.P(j);
        if (value.Equals((string)attr.P.P(j)))
        {
         break;
        }
       }
       if (j == attr.P.I())
       {
        throw ErrorFactory2.h("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetDisplayName(), attr.K, allowed });
       }
      }
      target.MF(mapping.s, source.L(mapping.s));
     }
     else if (count > 1)
     {
      throw ErrorFactory2.h("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetDisplayName(), attr.K });
     }
     // Resolution order: a ValueResolver for the scope when one is given, then a
     // GlobalValueResolver only for sources ending in _global, then the default n.
     if (!found && !ServiceHelpers.P(attr.f))
     {
      string resolved = null;
      if (scope != null)
      {
       ValueResolver resolver = new ValueResolver(scope);
       resolved = resolver.X(attr.f);
      }
      if (resolved == null && attr.f.EndsWith("_global"))
      {
       GlobalValueResolver globalResolver = new GlobalValueResolver();
       resolved = globalResolver.Y(attr.f);
      }
      if (resolved != null)
      {
       target.MF(mapping.s, resolved);
       found = true;
      }
     }
     // Example: an optional input with default 10 and no source value ends with 10 in target; a
     // required input with no value, source or default throws.
     if (!found && attr.n != null)
     {
      target.MF(mapping.s, attr.n);
      found = true;
     }
     if (attr.t && !found)
     {
      throw ErrorFactory2.h("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { attr.K, GetDisplayName() });
     }
    }
    else if (mapping.X)
    {
     ColumnList values = source.Mp(mapping.s, true);
     // In list mode, a required input with a null or empty value list is an error; otherwise every
     // value must pass the allowed-values check.
     if (attr.t && (values == null || values.I() == 0))
     {
      throw ErrorFactory2.h("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { attr.K, GetDisplayName() });
     }
     if (values != null)
     {
      for (int j = 0; j < values.I(); j++)
      {
       string value = (string)values.j(j);
       if (attr.P != null && attr.P.I() > 0)
       {
        string allowed = "";
        int k;
        for (k = 0; k < attr.P.I(); k++)
        {
         if (k != 0)
         {
          allowed += ", ";
         }
         allowed += (string)attr.P.P(k);
         if (value.Equals((string)attr.P.P(k)))
         {
          break;
         }
        }
        if (k == attr.P.I())
        {
         throw ErrorFactory2.h("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), attr.K, allowed });
        }
       }
      }
     }
     target.MF(mapping.s, values);
    }
    else
    {
     ColumnList matches = source.Mx(attr.K, true);
     if (attr.t && matches.I() == 0)
     {
      throw ErrorFactory2.h("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { attr.K, GetDisplayName() });
     }
     for (int j = 0; j < matches.I(); j++)
     {
      string matchName = (string)matches.P(j);
      ColumnList values = source.Mp(matchName, true);
      if (values != null)
      {
       for (int k = 0; k < values.I(); k++)
       {
        string value = (string)values.j(k);
        if (attr.P != null && attr.P.I() > 0)
        {
         string allowed = "";
         int m;
         for (m = 0; m < attr.P.I(); m++)
         {
          // This error message separates allowed values with newlines, while the other modes use
          // commas.
          allowed = allowed + (string)attr.P.P(m) + "\n";
          if (value.Equals((string)attr.P.P(m)))
          {
           break;
          }
         }
         if (m == attr.P.I())
         {
          throw ErrorFactory2.h("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), attr.K, allowed });
         }
        }
       }
      }
      target.MF(matchName, values);
     }
    }
   }
  }

  /// <summary>
  /// Resolves declared inputs from input using the request scope in query.H.w and fills the header.
  /// It then declares every prefix/URI pair on the row from query.FF() and stores the first prefix
  /// as CurrentPrefix. The resolved item is returned.
  /// </summary>
  public RowStore AddNamespacePrefixes(RowStore input, QueryDefinition query)
  {
   RowStore row = query.FF();
   RowStore header = query.Fr();
   string scope = query.H.w;
   RowStore item = new RowStore("info_item");
   ResolveInputs(item, input, scope);
   header.MF("_opname", GetDisplayName());
   if (Title.Length > 0)
   {
    header.MQ("rss:title", Title);
   }
   else
   {
    header.MQ("rss:title", GetDisplayName());
   }
   header.MQ("rss:description", Description);
   if (header.C("rss:link") == 0)
   {
    if (Link.Length > 0)
    {
     header.MQ("rss:link", Link);
    }
    else
    {
     string link = ServiceHelpers.P() + "?@html";
     if (link.Length > 0)
     {
      header.MQ("rss:link", link);
     }
    }
   }
   // treatas is added only when the header has none and TreatAs is set.
   if (header.C("rss:treatas") == 0 && TreatAs != null)
   {
    header.MQ("rss:treatas", TreatAs);
   }
   // Prefixes are walked from last to first, so the first declared pair is handled last. Only that
   // one goes to row.g and becomes CurrentPrefix.
   for (int i = Prefixes.I() - 1; i >= 0 && i < Prefixes.I(); i--)
   {
    string prefix = (string)Prefixes.P(i);
    string uri = (string)NamespaceUris.P(i);
    row.Mc(prefix, uri);
    if (i == 0)
    {
     row.g(prefix);
     CurrentPrefix = prefix;
    }
   }
   return item;
  }

  /// <summary>
  /// Writes the operation's metadata onto row as parallel multi-valued fields, where index i of
  /// each field describes the same input, output or attribute. With attr sections only the attr
  /// fields are written; otherwise the prefix, input and output fields are.
  /// </summary>
  public void WriteInfoProperties(RowStore row)
  {
   row.MF("info:operation", OperationName);
   row.MF("info:operation@title", Title);
   row.MF("info:operation@description", Description);
   row.MF("info:operation@methods", this.Methods);
   if (Attributes.I() == 0)
   {
    ColumnList prefixes = new ColumnList();
    ColumnList uris = new ColumnList();
    for (int i = 0; i < Prefixes.I(); i++)
    {
     string prefix = (string)Prefixes.P(i);
     string uri = (string)NamespaceUris.P(i);
     prefixes.Add(prefix);
     uris.Add(uri);
    }
    row.MF("info:prefix", prefixes);
    row.MF("info:prefix@ns", uris);
    ColumnList names = new ColumnList();
    ColumnList descriptions = new ColumnList();
    ColumnList defaults = new ColumnList();
    ColumnList sources = new ColumnList();
    ColumnList styles = new ColumnList();
    ColumnList groups = new ColumnList();
    ColumnList types = new ColumnList();
    ColumnList others = new ColumnList();
    ColumnList aliases = new ColumnList();
    ColumnList keys = new ColumnList();
    ColumnList requireds = new ColumnList();
    ColumnList nullDefaults = new ColumnList();
    for (int i = 0; i < this.Inputs.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
     names.Add(attr.K);
     descriptions.Add(attr.h);
     // A missing default is written as an empty default plus nulldefault true. This lets readers
     // tell an empty default from no default.
     if (attr.n == null)
     {
      defaults.Add("");
      nullDefaults.Add("true");
     }
     else
     {
      defaults.Add(attr.n);
      nullDefaults.Add("false");
     }
     sources.Add(attr.f);
     styles.Add(attr.u);
     groups.Add(attr.a);
     types.Add(attr.Y);
     others.Add(attr.D);
     aliases.Add(attr.r);
     // Key flags are written as lowercase true/false, while required uses bool.ToString and so
     // gives True or False.
     keys.Add(attr.H ? "true" : "false");
     requireds.Add(attr.t.ToString());
    }
    row.MF("info:input@name", names);
    row.MF("info:input@description", descriptions);
    row.MF("info:input@default", defaults);
    row.MF("info:input@nulldefault", nullDefaults);
    row.MF("info:input@source", sources);
    row.MF("info:input@style", styles);
    row.MF("info:input@group", groups);
    row.MF("info:input@ds:type", types);
    row.MF("info:input@other", others);
    row.MF("info:input@alias", aliases);
    row.MF("info:input@key", keys);
    row.MF("info:input@required", requireds);
    ColumnList outputNames = new ColumnList();
    ColumnList outputTypes = new ColumnList();
    ColumnList outputDescriptions = new ColumnList();
    ColumnList outputOthers = new ColumnList();
    ColumnList outputAliases = new ColumnList();
    for (int i = 0; i < Outputs.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)Outputs.P(i);
     outputNames.Add(attr.K);
     outputDescriptions.Add(attr.h);
     outputTypes.Add(attr.Y);
     outputOthers.Add(attr.D);
     outputAliases.Add(attr.r);
    }
    row.MF("info:output", outputNames);
    row.MF("info:output@description", outputDescriptions);
    row.MF("info:output@datatype", outputTypes);
    row.MF("info:output@other", outputOthers);
    row.MF("info:output@alias", outputAliases);
   }
   else
   {
    ColumnList names = new ColumnList();
    ColumnList descriptions = new ColumnList();
    ColumnList styles = new ColumnList();
    ColumnList types = new ColumnList();
    ColumnList others = new ColumnList();
    ColumnList aliases = new ColumnList();
    ColumnList keys = new ColumnList();
    ColumnList readOnlys = new ColumnList();
    for (int i = 0; i < Attributes.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)Attributes.P(i);
     names.Add(attr.K);
     descriptions.Add(attr.h);
     styles.Add(attr.u);
     types.Add(attr.Y);
     others.Add(attr.D);
     aliases.Add(attr.r);
     keys.Add(attr.H ? "true" : "false");
     readOnlys.Add(attr.W ? "true" : "false");
    }
    row.MF("info:attr@name", names);
    row.MF("info:attr@description", descriptions);
    row.MF("info:attr@style", styles);
    row.MF("info:attr@xs:type", types);
    row.MF("info:attr@other", others);
    row.MF("info:attr@alias", aliases);
    row.MF("info:attr@key", keys);
    row.MF("info:attr@readonly", readOnlys);
   }
  }

  /// <summary>
  /// Builds the info XML document. Root attributes hold the title, methods and description, and the
  /// children are either ns/input/output elements or attr elements, the same layout choice the
  /// other renderers make.
  /// </summary>
  public string BuildInfoXml()
  {
   string xml = "<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ";
   xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
   xml = xml + "title=\"" + Title + "\"";
   xml = xml + " methods=\"" + this.Methods + "\"";
   xml = xml + " description=\"" + GetDescription() + "\">\n";
   if (Attributes.I() == 0)
   {
    for (int i = 0; i < Prefixes.I(); i++)
    {
     string prefix = (string)Prefixes.P(i);
     string uri = (string)NamespaceUris.P(i);
     xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
    }
    for (int i = 0; i < this.Inputs.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)this.Inputs.P(i);
     xml = xml + "<input name=\"" + attr.K + "\" ";
     xml = xml + "description=\"" + ServiceHelpers.g(attr.h) + "\" ";
     // Optional XML attributes are written only when ServiceHelpers.P returns false for their
     // value, so unset fields leave no empty attribute.
     if (!ServiceHelpers.P(attr.n))
     {
      xml = xml + "default=\"" + ServiceHelpers.g(attr.n) + "\" ";
     }
     if (!ServiceHelpers.P(attr.f))
     {
      xml = xml + "source=\"" + attr.f + "\" ";
     }
     if (!ServiceHelpers.P(attr.u))
     {
      xml = xml + "style=\"" + attr.u + "\" ";
     }
     if (!ServiceHelpers.P(attr.a))
     {
      xml = xml + "group=\"" + attr.a + "\" ";
     }
     if (!ServiceHelpers.P(attr.Y))
     {
      xml = xml + "xs:type=\"" + attr.Y + "\" ";
     }
     if (!ServiceHelpers.P(attr.D))
     {
      xml = xml + "other=\"" + attr.D + "\" ";
     }
     if (!ServiceHelpers.P(attr.r))
     {
      xml = xml + "alias=\"" + attr.r + "\" ";
     }
     if (attr.H)
     {
      xml += "key=\"true\" ";
     }
     if (attr.P != null && attr.P.I() > 0)
     {
      xml += "values=\"";
      for (int j = 0; j < attr.P.I(); j++)
      {
       if (j != 0)
       {
        xml += ",";
       }
       xml += (string)attr.P.P(j);
      }
      xml += "\" ";
     }
     // A bool joined into a string gives True or False, so required appears with a capital first
     // letter.
     xml = xml + "required=\"" + attr.t + "\" ";
     xml += "/>\n";
    }
    for (int i = 0; i < Outputs.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)Outputs.P(i);
     xml = xml + "<output name=\"" + attr.K + "\" ";
     if (!ServiceHelpers.P(attr.Y))
     {
      xml = xml + "xs:type=\"" + attr.Y + "\" ";
     }
     if (!ServiceHelpers.P(attr.D))
     {
      xml = xml + "other=\"" + attr.D + "\" ";
     }
     if (!ServiceHelpers.P(attr.r))
     {
      xml = xml + "alias=\"" + attr.r + "\" ";
     }
     xml = xml + "description=\"" + attr.h + "\"/>\n";
    }
   }
   else
   {
    for (int i = 0; i < Attributes.I(); i++)
    {
     AttributeInfo attr = (AttributeInfo)Attributes.P(i);
     xml = xml + "<attr name=\"" + ServiceHelpers.g(attr.K) + "\" ";
     xml = xml + "description=\"" + ServiceHelpers.g(attr.h) + "\" ";
     if (!ServiceHelpers.P(attr.u))
     {
      xml = xml + "style=\"" + attr.u + "\" ";
     }
     if (!ServiceHelpers.P(attr.Y))
     {
      xml = xml + "xs:type=\"" + attr.Y + "\" ";
     }
     if (!ServiceHelpers.P(attr.O))
     {
      xml = xml + "columnsize=\"" + attr.O + "\" ";
     }
     if (!ServiceHelpers.P(attr.D))
     {
      xml = xml + "other=\"" + attr.D + "\" ";
     }
     if (!ServiceHelpers.P(attr.r))
     {
      xml = xml + "alias=\"" + attr.r + "\" ";
     }
     if (attr.H)
     {
      xml += "key=\"true\" ";
     }
     if (attr.P != null && attr.P.I() > 0)
     {
      xml += "values=\"";
      for (int j = 0; j < attr.P.I(); j++)
      {
       if (j != 0)
       {
        xml += ",";
       }
       xml += ServiceHelpers.g((string)attr.P.P(j));
      }
      xml += "\" ";
     }
     xml += "/>\n";
    }
   }
   xml += "</info>";
   return xml;
  }

  /// <summary>
  /// Null or empty input leaves Methods unchanged, so a caller cannot clear it through this method.
  /// </summary>
  public void SetMethods(string methods)
  {
   if (methods != null && !methods.Equals(""))
   {
    this.Methods = methods;
   }
  }

  /// <summary>
  /// Kind values that HandleRequest compares against; summary emits every record group.
  /// </summary>
  public static int KindSummary = 0;

  public static int KindSimple = 1;

  /// <summary>
  /// Shares the value 1 with KindSimple, so a Kind of 1 takes the same path under either name.
  /// </summary>
  public static int KindExtended = 1;

  public static int KindNamespaces = 3;

  public static int KindOutputs = 2;

  /// <summary>
  /// Joined with single spaces in HandleRequest when UseDefaultDescription is true.
  /// </summary>
  private static string[] DefaultDescriptionLines = new string[]{"This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).", "Please encourage the administrator of this service to describe the API of this service.", "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."};
 }
}
