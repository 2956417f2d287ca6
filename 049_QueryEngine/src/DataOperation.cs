/*
 * Collects an operation's metadata: inputs, outputs, data attributes, namespace pairs and header
 * strings. ParseOptions feeds the script sources to an OperationParser, which calls back into
 * ApplyDefinition once for each info, input, attr, ns and output element. ServeInfo renders these
 * lists in one of several formats, picked by the format name on the request. BuildOperationResult
 * and BuildInfoItem check caller values against the declarations through ResolveInputs and copy
 * them into a fresh result message. Whether Attributes is empty switches most renderers between an
 * inputs/outputs/namespaces view and a data-attribute view.
 */
namespace QueryEngine {
  using System;
  using System.Xml.Xsl;

  /**
   * The descriptive information of an operation: its inputs, outputs, data
   * attributes and namespaces. It is read from the info element of the
   * operation's script and served as plain text, XML, JSON, WSDL, a
   * spreadsheet web query, a gadget definition or a mobile form. It is also
   * used to resolve and validate the values that callers pass to the operation.
   */
  internal sealed class DataOperation : OperationBase {

    /// <summary>
    /// These four names are the input to ServiceIdentifiers.B in the constructor, and its result
    /// becomes serviceName. That name tags every SinkException and ErrorFactory3 error raised
    /// below, and BuildInfoTagXml uses it to pick the info element's tag.
    /// </summary>
    internal static ServiceNames ServiceIdentifiers = new ServiceNames(
      "info_check",
      "rsb:info_check",
      "api:info_check",
      "arc:info_check");

    private string serviceName = null;

    /// <summary>
    /// Pattern handed to Helpers.aK in ServeInfo's row listing. Attribute, input and output rows
    /// are emitted only for names that pass Helpers.aK against it.
    /// </summary>
    internal string WildcardName = "*";

    /// <summary>
    /// Inputs, Outputs and Attributes are replaced with fresh lists by ParseOptions and filled by
    /// ApplyDefinition in element order. Whenever Attributes holds anything, BuildUsageText,
    /// BuildInfoXml and AddMetadata show only the data attributes. In the same case, ServeInfo's
    /// row listing drops its namespace and output rows.
    /// </summary>
    internal CellBatch Inputs = null;

    internal CellBatch Outputs = null;

    public CellBatch Attributes = null;

    /// <summary>
    /// Parallel lists: the prefix at index i belongs to the URI at index i. ApplyDefinition appends
    /// to both together, and every reader indexes NamespaceUris with the bound of
    /// NamespacePrefixes, so the two must grow in step.
    /// </summary>
    internal CellBatch NamespacePrefixes = null;

    internal CellBatch NamespaceUris = null;

    public string Title = "";

    internal string Link = "";

    internal string operationName = "";

    internal string Keywords = "";

    internal string DefaultNamespace = "";

    public string Description = "";

    internal string Style = "";

    /// <summary>
    /// TreatAs and Url start as null rather than empty. ServeInfo writes them as they are, and
    /// BuildInfoItem adds rss:treatas only when TreatAs is non-null.
    /// </summary>
    internal string TreatAs = null;

    internal string Url = null;

    /// <summary>
    /// Comma-separated method list set through SetMethods; BuildInfoJson splits it into a JSON
    /// array.
    /// </summary>
    internal string Methods = "";

    internal string Properties = "";

    /// <summary>
    /// Chooses which row groups ServeInfo's row listing emits, compared against the Mode constants.
    /// 0 gives every group, 1 gives input rows, 2 output rows and 3 namespace rows. Data attribute
    /// rows come out whatever the value.
    /// </summary>
    internal int OperationKind = 0;

    internal bool Strict = false;

    /// <summary>
    /// Tri-state flag read through IsFlagSet. -1 means unset and defers to defaultFlag. 1 forces
    /// the marker check on every resolved value, and 0 leaves the choice to each attribute's own u
    /// flag. BuildInfoTagXml writes validate only when this is not -1.
    /// </summary>
    internal int Validate = -1;

    /// <summary>
    /// The value IsFlagSet returns for a flag still at -1. No method here assigns it.
    /// </summary>
    internal bool defaultFlag = false;

    public string Connection = "";

    public string RestrictUser = "";

    public string RestrictRole = "";

    /// <summary>
    /// Info arguments whose kind is "other", keyed by their lowercased name. ServeInfo and
    /// BuildInfoTagXml replay them with an "other:" prefix.
    /// </summary>
    public HeaderCollection OtherAttributes = new HeaderCollection();

    /// <summary>
    /// When true, ServeInfo's row listing replaces the description with the three defaultNotes
    /// sentences, each followed by a space.
    /// </summary>
    public bool ShowDefaultNotes = false;

    /**
     * Operation Info Formats
     */
    public static int ModeSummary = 0;

    /// <summary>
    /// OperationKind values tested in ServeInfo's row listing.
    /// </summary>
    public static int ModeInputs = 1;

    public static int ModeAttributes = 1;

    public static int ModeNamespaces = 3;

    public static int ModeOutputs = 2;

    /// <summary>
    /// Joined into the description by ServeInfo when ShowDefaultNotes is set.
    /// </summary>
    private static string[] defaultNotes = new string[] {
            "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).",
            "Please encourage the administrator of this service to describe the API of this service.",
            "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."};

    /// <summary>
    /// Options from the info element's compileoptions argument, keyed by lowercased name. It stays
    /// null until that argument is parsed, and until then GetOption returns null for every name.
    /// </summary>
    private SynchronizedTable<string, string> compileOptions;

    /// <summary>
    /// Assigned in ParseOptions. ApplyDefinition reads its current node (fxw), so the callbacks
    /// depend on this being set before parsing starts.
    /// </summary>
    private OperationParser parser = null;

    /// <summary>
    /// Created on the first AddValueHandler call that gets past its guards; otherwise it stays
    /// null.
    /// </summary>
    private SynchronizedTable<string, ValueSource> valueHandlers = null;

    /** Constructor **/
    public DataOperation(string serviceId, string operation) :
            base() {
      this.serviceName = DataOperation.ServiceIdentifiers.B(serviceId);
      // All five lists start empty, so every renderer and resolver can loop over them before, or
      // without, a ParseOptions call.
      this.Inputs = new CellBatch();
      this.Outputs = new CellBatch();
      this.Attributes = new CellBatch();
      this.NamespacePrefixes = new CellBatch();
      this.NamespaceUris = new CellBatch();
      this.operationName = operation;
    }

    /// <summary>
    /// Resolves a tri-state flag: -1 returns defaultFlag, 1 returns true, and any other value, 0
    /// included, returns false. Example: Validate is -1, defaultFlag is false and an attribute's
    /// flag is 1. The callers OR the two results, so the check still runs.
    /// </summary>
    private bool IsFlagSet(int flag) {
      bool result = (flag == -1) ? this.defaultFlag : (flag == 1);
      return result;
    }

    public string GetOperationName() {
      string name = this.operationName;
      return name;
    }

    /** The general info functions */
    private string GetName() {
      string name;
      // Title is used only when Helpers.S(Title) is false and operationName is exactly
      // "RSBOperation". In every other case the operation name wins. An operation named "orders"
      // with the Title "Orders" therefore still reports "orders".
      bool useOperationName = (Helpers.S(this.Title) || !this.operationName.Equals("RSBOperation"));
      if (!useOperationName) {
        name = this.Title;
      }
      else {
        name = this.operationName;
      }
      return name;
    }

    /// <summary>
    /// Builds one two-cell row with the name first and the value second, each passed through
    /// Helpers.d. BuildExcelQuery's parameter formulas read the value from column 2 of these rows.
    /// </summary>
    private TextBuilder BuildExcelRow(string name, string value) {
      TextBuilder row = new TextBuilder();
      row.NV("\n   <Row ss:AutoFitHeight='0'>");
      row.NV("\n    <Cell><Data ss:Type='String'>" + Helpers.d(name) + "</Data></Cell>");
      row.NV("\n    <Cell><Data ss:Type='String'>" + Helpers.d(value) + "</Data></Cell>");
      row.NV("\n   </Row>");
      return row;
    }

    /// <summary>
    /// Assembles the plain-text page ServeInfo returns for "infocon". A padded header block of
    /// name, description and methods comes first, followed by either the input and output sections
    /// or, when data attributes exist, only those attributes.
    /// </summary>
    private string BuildUsageText() {
      string text = "";
      bool hasOptional = false;
      bool hasRequired = false;
      string required = "";
      string optional = "";
      text += "\n\n Usage Info \n";
      text += "-------------\n\n";
      text = text + " " + this.PadLabel("Name") + this.GetName() + "\n";
      text = text + " " + this.PadLabel("Description") + this.Description + "\n";
      text = text + " " + this.PadLabel("Methods") + this.Methods + "\n";
      // Inputs are sorted into two buffers by their E flag, so entries with E set print first
      // whatever their declaration order. Each section heading appears only when its buffer
      // received at least one entry.
      if (this.Attributes.u() == 0) {
        for (int index = 0; (index < this.Inputs.u()); index++) {
          AttributeDef attribute = ((AttributeDef)(this.Inputs.C(index)));
          if (!attribute.E) {
            optional = (optional + this.FormatAttribute(attribute));
            hasOptional = true;
          }
          else {
            hasRequired = true;
            required = (required + this.FormatAttribute(attribute));
          }
        }
        if (hasRequired) {
          text = (text + "\n Required Input Attributes ");
          text = (text + "\n---------------------------\n\n");
          text = (text + required);
        }
        if (hasOptional) {
          text = (text + "\n Optional Input Attributes ");
          text = (text + "\n---------------------------\n\n");
          text = (text + optional);
        }
        // The heading is written inside the loop at index 0, so no Output heading appears when
        // Outputs is empty. The data attribute loop below uses the same pattern.
        for (int index = 0; (index < this.Outputs.u()); index++) {
          if (index == 0) {
            text = (text + "\n Output Attributes ");
            text = (text + "\n-------------------\n\n");
          }
          AttributeDef attribute = ((AttributeDef)(this.Outputs.C(index)));
          text = (text + this.FormatAttribute(attribute));
        }
      }
      else {
        for (int index = 0; (index < this.Attributes.u()); index++) {
          if (index == 0) {
            text = (text + "\n Data Attributes ");
            text = (text + "\n-------------------\n\n");
          }
          AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
          text = (text + this.FormatAttribute(attribute));
        }
      }
      return text;
    }

    /// <summary>
    /// Produces an XML spreadsheet workbook that holds a web query back to this operation. Every
    /// name/value pair becomes a sheet row, and the query's parameters read those rows through cell
    /// formulas. Refreshed results land in a named range below the rows.
    /// </summary>
    private string BuildExcelQuery(ResponseMessage request, string format) {
      CellBatch names = new CellBatch();
      CellBatch values = new CellBatch();
      // Width of the result range. With no declared outputs it defaults to 10 columns; for
      // example, a result row of 7 gives R7C1:R7C10.
      int columnCount = this.Outputs.u();
      if ((columnCount == 0)) {
        columnCount = 10;
      }
      // format is the query-string suffix chosen by ServeInfo, either "@html" or "@html-x",
      // appended after "?" to Helpers.t().
      string url = Helpers.t() + "?" + format;
      string postData = "";
      bool first = true;
      CellBatch keys = request.d("*");
      for (int index = 0; (index < keys.u()); index++) {
        string key = ((string)(keys.C(index)));
        // Request keys starting with "@" are passed over and produce neither a row nor a
        // post-string fragment.
        if (key.StartsWith("@")) {
          continue;
        }
        // A repeated key yields one row and one post-string fragment per value. Each fragment
        // pairs the encoded key with the key plus its 1-based value position: the second value of
        // "color" is named color2. The ampersands and quotes are written as XML entities because
        // the string sits inside the WebPostString element.
        CellBatch keyValues = request.Hs(key, true);
        for (int valueIndex = 0; (valueIndex < keyValues.u()); valueIndex++) {
          names.Add(key);
          values.Add(((string)(keyValues.C(valueIndex))));
          if (!first) {
            postData = (postData + "&amp;");
          }
          string encodedKey = Helpers.d(key);
          postData = (postData + $"{encodedKey}=[&quot;{encodedKey}{(valueIndex + 1)}&quot;,&quot;{encodedKey}&quot;]");
          first = false;
        }
      }
      // Declared inputs are added after the request keys when all of these hold: HB knows the
      // name, the result is neither T nor R, the input has the E flag or a default, and the name
      // is not yet in the list. The row value is the default, or empty when there is none.
      for (int index = 0; (index < this.Inputs.u()); index++) {
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        KnownAttribute known = Helpers.HB(input.Q);
        if ((known != null)
                    && !known.T
                    && !known.R
                    && (input.E || (input.H != null))
                    && !names.Contains(input.Q)) {
          names.Add(input.Q);
          values.Add(((input.H == null) ? "" : input.H));
          if (!first) {
            postData = (postData + "&amp;");
          }
          string encodedName = Helpers.d(input.Q);
          postData = (postData + $"{encodedName}=[&quot;{encodedName}&quot;,&quot;{encodedName}&quot;]");
          first = false;
        }
      }
      // Row 1 is the heading and the parameters fill rows 2 to n+1. The result range starts three
      // rows below them, at n+4. With three names the range is row 7. With no names it is row 4,
      // and no heading row is written.
      int resultRow = (names.u() + 4);
      TextBuilder sheet = new TextBuilder();
      sheet.NV("\n<?xml version='1.0'?>");
      sheet.NV("\n<?mso-application progid='Excel.Sheet'?>");
      sheet.NV("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
      sheet.NV("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
      sheet.NV("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
      sheet.NV("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
      sheet.NV("");
      sheet.NV("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
      sheet.NV("\n  <Author>MelmeTro Excel Generator</Author>");
      sheet.NV("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
      sheet.NV($"\n  <Created>{Helpers.M()}</Created>");
      sheet.NV("\n  <Company>MelmeTro</Company>");
      sheet.NV("\n  <Version>12.00</Version>");
      sheet.NV("\n </DocumentProperties>");
      sheet.NV("\n <Styles>");
      sheet.NV("\n  <Style ss:ID='s82'>");
      sheet.NV("\n   <Borders>");
      sheet.NV("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
      sheet.NV("\n   </Borders>");
      sheet.NV("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
      sheet.NV("\n  </Style>");
      sheet.NV("\n  <Style ss:ID='s83'>");
      sheet.NV("\n   <Borders>");
      sheet.NV("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
      sheet.NV("\n   </Borders>");
      sheet.NV("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
      sheet.NV("\n  </Style>");
      sheet.NV("\n </Styles>");
      sheet.NV("\n");
      sheet.NV($"\n <Worksheet ss:Name='{this.GetName()}'>");
      sheet.NV("\n  <Names>");
      // The named range is what the QueryTable below refers to. Its sheet reference uses
      // GetName(), the same name given to the worksheet.
      sheet.NV($"\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='={this.GetName()}!R{resultRow}C1:R{resultRow}C{columnCount}'/>");
      sheet.NV("\n  </Names>");
      sheet.NV("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
      for (int index = 0; (index < names.u()); index++) {
        if ((index == 0)) {
          sheet.NV("\n   <Row ss:AutoFitHeight='0'>");
          sheet.NV("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
          sheet.NV("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
          // The 25 extra empty cells carry the bordered italic style across the heading row.
          for (int cell = 0; (cell < 25); cell++) {
            sheet.NV("\n    <Cell ss:StyleID='s83'/>");
          }
          sheet.NV("\n   </Row>");
        }
        sheet.NV(this.BuildExcelRow(((string)(names.C(index))), ((string)(values.C(index)))));
      }
      sheet.NV("\n  </Table>");
      sheet.NV("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
      sheet.NV("\n   <RefreshOnFileOpen/>");
      sheet.NV("\n   <Name>MelmeTro_Result_Range</Name>");
      sheet.NV("\n   <AutoFormatFont/>");
      sheet.NV("\n   <AutoFormatPattern/>");
      sheet.NV("\n   <QuerySource>");
      sheet.NV("\n    <QueryType>Web</QueryType>");
      sheet.NV("\n    <EnableRedirections/>");
      sheet.NV("\n    <RefreshedInXl9/>");
      sheet.NV($"\n    <URLString x:HRef='{url}'/>");
      sheet.NV($"\n    <WebPostString>{postData}</WebPostString>");
      sheet.NV("\n    <HTMLTables>");
      sheet.NV("\n     <Number>1</Number>");
      sheet.NV("\n    </HTMLTables>");
      sheet.NV("\n    <VersionLastEdit>3</VersionLastEdit>");
      sheet.NV("\n    <VersionLastRefresh>3</VersionLastRefresh>");
      // One formula parameter per row: parameter i reads column 2 of row i+2, which is where
      // BuildExcelRow placed that row's value. names and the emitted rows must therefore stay in
      // the same order.
      for (int index = 0; (index < names.u()); index++) {
        string name = ((string)(names.C(index)));
        sheet.NV("\n    <Parameter>");
        sheet.NV($"\n     <Name>{Helpers.d(name)}{(index + 1)}</Name>");
        sheet.NV("\n     <SQLType>Character</SQLType>");
        sheet.NV("\n     <ParameterType>Formula</ParameterType>");
        sheet.NV($"\n     <Formula>{this.GetName()}!R{(index + 2)}C2</Formula>");
        sheet.NV("\n     <NonDefaultName/>");
        sheet.NV("\n     <RefreshOnChange/>");
        sheet.NV("\n    </Parameter>");
      }
      sheet.NV("\n   </QuerySource>");
      sheet.NV("\n  </QueryTable>");
      sheet.NV("\n </Worksheet>");
      sheet.NV("\n</Workbook>");
      string result = sheet.ToString();
      return result;
    }

    private string BuildPhoneHtml() {
      TextBuilder html = new TextBuilder();
      string title = this.Title;
      // Only a null Title falls back to GetName(); an empty Title gives an empty heading.
      if ((title == null)) {
        title = this.GetName();
      }
      html.NV(HtmlHelper.Y(title));
      html.NV("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
      html.NV("    <h1>").NV(title).NV("</h1>\n");
      html.NV("  </div>\n");
      html.NV("  <p>").NV(this.Description).NV("</p>\n");
      TextBuilder required = new TextBuilder();
      TextBuilder optional = new TextBuilder();
      for (int index = 0; (index < this.Inputs.u()); index++) {
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        KnownAttribute known = Helpers.HB(input.Q);
        if ((known != null) && !known.T && !known.R) {
          // The field id is "id" plus the input's position in Inputs, so ids stay distinct even
          // where skipped inputs leave gaps.
          string field = HtmlHelper.g(input.Q, ("id" + index), input.S, input.H, input.F, input.h);
          if (input.E) {
            required.NV(field);
          }
          else {
            optional.NV(field);
          }
        }
      }
      html.NV("  <form action=\"").NV(Helpers.t() + "?@phone").NV("\" method=\"post\">\n");
      if ((required.k() > 0)) {
        html.NV("    <h3>Required Parameters</h3>\n");
        html.NV(required);
      }
      // Optional fields go inside a collapsed section. Either section is left out when its
      // builder's k() is not above zero.
      if ((optional.k() > 0)) {
        html.NV("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
        html.NV(optional);
        html.NV("</div>\n");
      }
      html.NV("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
      html.NV(HtmlHelper.Y());
      string result = html.ToString();
      return result;
    }

    /// <summary>
    /// Parses the script sources into the metadata lists through an OperationParser that calls back
    /// into this object. When Helpers.S(sources[0]) is true it returns at once and leaves every
    /// list as it was. Otherwise each source for which Helpers.S is false goes to the parser in
    /// order.
    /// </summary>
    public void ParseOptions(params string[] sources) {
      if ((sources != null) && (sources.Length > 0) && Helpers.S(sources[0])) {
        return;
      }
      // Only these three lists are reset. NamespacePrefixes, NamespaceUris, the header fields and
      // compileOptions keep whatever an earlier call put there.
      this.Inputs = new CellBatch();
      this.Outputs = new CellBatch();
      this.Attributes = new CellBatch();
      // Any exception from parsing is swallowed. The lists keep the entries added before the
      // failure.
      try {
        // parser must be assigned before eo runs, because ApplyDefinition reads parser.fxw during
        // the callbacks.
        this.parser = new OperationParser(this, this);
        this.parser.eK(true);
        for (int index = 0; (index < sources.Length); index++) {
          if (!Helpers.S(sources[index])) {
            this.parser.eo(sources[index]);
          }
        }
      }
      catch (System.Exception ) {
      }
    }

    /// <summary>
    /// Picks one rendering from the format name in context.o.d. A null or unlisted name falls
    /// through to the row listing, which writes header fields to context.R() and emits rows through
    /// context.bf. The text formats are set as context.o.fss through ResponseHelper.p.
    /// </summary>
    public void ServeInfo(RequestContext3 context) {
      if ((context.o.d != null)
                  && context.o.d.Equals("infocon")) {
        string usage = this.BuildUsageText();
        context.o.fss = ResponseHelper.p(usage);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("wsdl")) {
        string wsdl = new WsdlBuilder().E(this, context.a());
        context.o.fss = ResponseHelper.p(wsdl);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("googlegadgetinfo")) {
        string gadget = this.BuildGadgetXml();
        // The content type is set only when context.h("") returns an object.
        if ((context.h("") != null)) {
          context.h("").Hb("Content-Type", "application/xml");
        }
        context.o.fss = ResponseHelper.p(gadget);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("iqy")) {
        // The spreadsheet query points at "@html", or at "@html-x" when Helpers.u("ex_non_rss",
        // context.o) is true. The download is named after GetName() with an .xml extension.
        string format = "@html";
        if (Helpers.u("ex_non_rss", context.o)) {
          format = "@html-x";
        }
        string workbook = this.BuildExcelQuery(context.a(), format);
        if ((context.h("") != null)) {
          context.h("").Hb("Content-Type", "application/vnd.ms-excel");
          context.h("").Hb("Content-Disposition", ("attachment; filename=" + this.GetName() + ".xml"));
        }
        context.o.fss = ResponseHelper.p(workbook);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("infoxml")) {
        string content = this.BuildInfoXml();
        context.o.fss = ResponseHelper.p(content);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("info-j")) {
        context.h("").Hb("Content-Type", "application/json;charset=utf-8");
        string content = this.BuildInfoJson();
        context.o.fss = ResponseHelper.p(content);
      }
      else if ((context.o.d != null)
                  && context.o.d.Equals("phoneinfo")) {
        string content = this.BuildPhoneHtml();
        context.o.fss = ResponseHelper.p(content);
      }
      else {
        // Title falls back to GetName() when null or empty. Description falls back to a generated
        // sentence, and ShowDefaultNotes overrides either description.
        string title = "";
        string description = "";
        if ((this.Title == null)
                    || this.Title.Equals("")) {
          title = this.GetName();
        }
        else {
          title = this.Title;
        }
        if ((this.Description == null)
                    || this.Description.Equals("")) {
          description = "Usage information for the operation " + this.GetName() + ".";
        }
        else {
          description = this.Description;
        }
        if (this.ShowDefaultNotes) {
          description = "";
          for (int index = 0; (index < DataOperation.defaultNotes.Length); index++) {
            description = (description + DataOperation.defaultNotes[index] + " ");
          }
        }
        ResponseMessage summary = context.R();
        summary.Hb("rss:title", title);
        summary.Hb("rss:description", description);
        summary.Hb("info:methods", this.Methods);
        summary.Hb("info:keywords", this.Keywords);
        summary.Hb("info:url", this.Url);
        summary.Hb("info:treatas", this.TreatAs);
        summary.Hb("info:properties", this.Properties);
        summary.Hb("info:connection", this.Connection);
        summary.Hb("info:restrictuser", this.RestrictUser);
        summary.Hb("info:restrictrole", this.RestrictRole);
        // A single row object from context.g() is reused for every emitted row. el("*") is called
        // at the top of each loop pass, before the name filter, and only rows that pass the filter
        // reach context.bf.
        ResponseMessage row = context.g();
        row.HD("info", "http://www.ops.example/ns?RsbOps/v2/info");
        // The summary row repeats the header fields and appends OtherAttributes as other: fields.
        // It is emitted only when OperationKind is 0.
        if ((this.OperationKind == DataOperation.ModeSummary)) {
          row.Hb("info:type", "summary");
          row.Hb("info:name", title);
          row.Hb("info:title", title);
          row.Hb("info:description", description);
          row.Hb("info:methods", this.Methods);
          row.Hb("info:keywords", this.Keywords);
          row.Hb("info:url", this.Url);
          row.Hb("info:treatas", this.TreatAs);
          row.Hb("info:properties", this.Properties);
          row.Hb("info:connection", this.Connection);
          row.Hb("info:restrictuser", this.RestrictUser);
          row.Hb("info:restrictrole", this.RestrictRole);
          AttributeEnumerator enumerator = this.OtherAttributes.t();
          while (enumerator.UK()) {
            string key = ((string)(enumerator.UH()));
            string value = ((string)(this.OtherAttributes.M(key)));
            row.Hb(("other:" + key), value);
          }
          context.bf(row);
        }
        // Collects the names of emitted data attribute rows, so an input with the same name is not
        // listed a second time below.
        CellBatch dataNames = new CellBatch();
        if ((this.Attributes.u() != 0)) {
          for (int index = 0; (index < this.Attributes.u()); index++) {
            row.el("*");
            AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
            if (!Helpers.aK(attribute.Q, this.WildcardName)) {
              continue;
            }
            row.Hb("info:type", "data");
            row.Hb("info:name", attribute.Q);
            dataNames.Add(attribute.Q);
            row.Hb("info:datatype", attribute.V);
            row.Hb("info:description", attribute.F);
            row.Hb("info:required", (attribute.E ? "true" : "false"));
            row.Hb("info:iskey", (attribute.fsb + ""));
            row.Hb("info:isreadonly", (attribute.fsc + ""));
            row.Hb("info:normalized", (attribute.fsd + ""));
            row.Hb("info:isnullable", (attribute.fse + ""));
            row.Hb("info:properties", attribute.I);
            row.Hb("info:columnsize", attribute.O);
            row.Hb("info:precision", attribute.c);
            row.Hb("info:other", attribute.t);
            row.Hb("info:alias", attribute.w);
            row.Hb("info:scale", attribute.J);
            row.Hb("info:references", attribute.p);
            row.Hb("info:relationships", attribute.g);
            // Allowed values are written as a list only when present, but info:default is written
            // in every case, as null when there is no default.
            if (((attribute.h != null)
                        && (attribute.h.u() > 0))) {
              row.Hw("info:value", attribute.h);
            }
            if ((attribute.H != null)) {
              row.Hb("info:default", attribute.H);
            }
            else {
              row.Hb("info:default", null);
            }
            AttributeEnumerator enumerator = attribute.fsg.t();
            while (enumerator.UK()) {
              string key = ((string)(enumerator.UH()));
              string value = ((string)(attribute.fsg.M(key)));
              row.Hb(("other:" + key), value);
            }
            context.bf(row);
          }
        }
        // Input rows appear for OperationKind 0 or 1, while the data attribute rows above came out
        // for any kind.
        if (((this.OperationKind == DataOperation.ModeSummary) || (this.OperationKind == DataOperation.ModeInputs))) {
          for (int index = 0; (index < this.Inputs.u()); index++) {
            row.el("*");
            AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
            if ((!Helpers.aK(input.Q, this.WildcardName) || dataNames.Contains(input.Q))) {
              continue;
            }
            row.Hb("info:type", "input");
            row.Hb("info:name", input.Q);
            row.Hb("info:datatype", input.V);
            row.Hb("info:description", input.F);
            row.Hb("info:required", (input.E ? "true" : "false"));
            row.Hb("info:isnullable", (input.fse ? "true" : "false"));
            row.Hb("info:group", (input.R ?? ""));
            row.Hb("info:source", input.fsa);
            row.Hb("info:style", input.S);
            row.Hb("info:other", input.t);
            row.Hb("info:alias", input.w);
            row.Hb("info:streaminput", (input.L ? "true" : "false"));
            row.Hb("info:streamoutput", (input.fsf ? "true" : "false"));
            if (((input.h != null)
                        && (input.h.u() > 0))) {
              row.Hw("info:value", input.h);
            }
            if ((input.H != null)) {
              row.Hb("info:default", input.H);
            }
            else {
              row.Hb("info:default", null);
            }
            AttributeEnumerator enumerator = input.fsg.t();
            while (enumerator.UK()) {
              string key = ((string)(enumerator.UH()));
              string value = ((string)(input.fsg.M(key)));
              row.Hb(("other:" + key), value);
            }
            context.bf(row);
          }
        }
        // Namespace and output rows are produced only when no data attributes are declared.
        // Namespace rows need kind 0 or 3, and output rows need kind 0 or 2.
        if ((this.Attributes.u() == 0)) {
          if (((this.OperationKind == DataOperation.ModeSummary)
                      || (this.OperationKind == DataOperation.ModeNamespaces))) {
            for (int index = 0; (index < this.NamespacePrefixes.u()); index++) {
              row.el("*");
              string prefix = ((string)(this.NamespacePrefixes.C(index)));
              string uri = ((string)(this.NamespaceUris.C(index)));
              row.Hb("info:prefix", prefix);
              row.Hb("info:namespace", uri);
              row.Hb("info:type", "namespace");
              context.bf(row);
            }
          }
          if (((this.OperationKind == DataOperation.ModeSummary)
                      || (this.OperationKind == DataOperation.ModeOutputs))) {
            for (int index = 0; (index < this.Outputs.u()); index++) {
              row.el("*");
              AttributeDef output = ((AttributeDef)(this.Outputs.C(index)));
              if (!Helpers.aK(output.Q, this.WildcardName)) {
                continue;
              }
              string prefix = "";
              // An output name is split at its first colon, so "ns1:price" gives the prefix ns1
              // and the local name price. A name without a colon takes the first declared prefix:
              // "price" with prefixes a and b is shown as a:price. With no prefixes declared, the
              // name stays bare.
              string localName = output.Q;
              int separator = localName.IndexOf(':');
              if (separator != -1) {
                prefix = StringUtil2.C(localName, 0, separator);
                localName = StringUtil2.S(localName, (separator + 1));
              }
              else if ((this.NamespacePrefixes.u() > 0)) {
                prefix = ((string)(this.NamespacePrefixes.C(0)));
              }
              row.Hb("info:type", "output");
              row.Hb("info:name", ((prefix.Length == 0) ? "" : (prefix + ":")) + localName);
              row.Hb("info:datatype", output.V);
              row.Hb("info:description", output.F);
              row.Hb("info:columnsize", output.O);
              row.Hb("info:precision", output.c);
              row.Hb("info:other", output.t);
              row.Hb("info:alias", output.w);
              // When Helpers.S(prefix) is false, the URI comes from the matching NamespacePrefixes
              // slot. When the loop ends without a match, nsIndex equals the count and a fixed
              // fallback namespace is written instead.
              if (!Helpers.S(prefix)) {
                int nsIndex;
                for (nsIndex = 0; (nsIndex < this.NamespacePrefixes.u()); nsIndex++) {
                  if (prefix.Equals(((string)(this.NamespacePrefixes.C(nsIndex))))) {
                    row.Hb("info:ns", ((string)(this.NamespaceUris.C(nsIndex))));
                    break;
                  }
                }
                if (nsIndex == this.NamespacePrefixes.u()) {
                  row.Hb("info:ns", "http://www.ops.example/ns?RsbOps/v2/anonymous/");
                }
              }
              AttributeEnumerator enumerator = output.fsg.t();
              while (enumerator.UK()) {
                string key = ((string)(enumerator.UH()));
                string value = ((string)(output.fsg.M(key)));
                row.Hb(("other:" + key), value);
              }
              context.bf(row);
            }
          }
        }
      }
    }

    private string BuildGadgetXml() {
      string height = "600";
      string width = "800";
      string author = "MelmeTro Gadget Generator";
      string authorEmail = "info@ops.example";
      string scrolling = "true";
      string icon = "http://www.ops.example/favicon.ico";
      string titleUrl = "http://www.ops.example";
      string xml = "";
      string contentUrl = Helpers.t();
      contentUrl = (contentUrl + "?@igoogle");
      xml = (xml + "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
      xml = (xml + "\n\t<Module>");
      xml = xml + "\n\t\t<ModulePrefs title=\"" + this.Title + "\"";
      xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
      xml = xml + "\n\t\t\t height=\"" + height + "\"";
      xml = xml + "\n\t\t\t width=\"" + width + "\"";
      xml = xml + "\n\t\t\t author=\"" + author + "\"";
      xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
      xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
      xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
      xml = (xml + "\n\t\t</ModulePrefs>");
      for (int index = 0; (index < this.Inputs.u()); index++) {
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        string dataType = "string";
        string required = "false";
        string enumValues = "";
        if (input.E) {
          required = "true";
        }
        if (((input.h != null)
                    && (input.h.u() > 0))) {
          for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
            enumValues = (enumValues + ("\n\t\t\t<EnumValue value=\"" + input.h.C(valueIndex) + "\"/>"));
          }
          dataType = "enum";
        }
        xml = (xml + ("\n\t\t<UserPref name=\"" + input.Q + "\" display_name=\"" + input.F + "\""));
        xml = (xml + (" datatype=\"" + dataType + "\""));
        xml = (xml + (" default_value=\"" + input.H + "\""));
        // The closing quote of required is written by whichever branch follows: either a quote and
        // ">", the children and an end tag, or a self-closing quote and "/>".
        xml = (xml + (" required=\"" + required));
        if ((enumValues.Length > 0)) {
          xml = xml + ("\">" + enumValues + "\n\t\t</UserPref>");
        }
        else {
          xml = xml + "\"/>";
        }
      }
      xml = xml + ("\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>");
      xml = (xml + "\n\t</Module>");
      return xml;
    }

    /// <summary>
    /// This and the other On... parser callbacks have empty bodies. Of the callbacks here, only
    /// ApplyDefinition acts on what the parser reads.
    /// </summary>
    public void OnBegin(string text) {
      // do nothing
    }

    public void OnEnd(string text) {
      // do nothing
    }

    /// <summary>
    /// Parser callback for an element: reads the argument list of parser.fxw and maps it, by
    /// element name, onto one target. That target is the header fields, a new Inputs, Attributes or
    /// Outputs entry, or a namespace pair. Other element names are ignored. Keys are lowercased,
    /// and within each element the first matching branch wins, so branch order decides which field
    /// a key lands in.
    /// </summary>
    public void ApplyDefinition(string prefix, string elementName, string qualifiedName, bool isEmpty) {
      ValueSource node = this.parser.fxw;
      if (elementName.Equals("info")) {
        for (int index = 0; (index < node.P.u()); index++) {
          ArgumentItem argument = ((ArgumentItem)(node.P.C(index)));
          string key = argument.C().ToLower();
          string value = argument.g();
          // Most info keys match by prefix: "desc" and "description" both set Description, and
          // "prop" and "properties" both set Properties. "link" must match exactly.
          if (key.StartsWith("desc")) {
            this.Description = value;
          }
          else if (key.StartsWith("url")) {
            this.Url = value;
          }
          else if (key.StartsWith("title")) {
            this.Title = value;
          }
          else if (key.StartsWith("style")) {
            this.Style = value;
          }
          else if (key.Equals("link")) {
            this.Link = value;
          }
          else if (StringUtil2.k(key, "strict")) {
            // Strict and Validate compare the lowercased value with "true"; any other text gives
            // false or 0. Either way Validate becomes explicit and no longer defers to
            // defaultFlag.
            this.Strict = value.ToLower().Equals("true");
          }
          else if (StringUtil2.k(key, "treatas")) {
            this.TreatAs = value;
          }
          else if (StringUtil2.k(key, "keywords")) {
            this.Keywords = value;
          }
          else if (key.StartsWith("prop")) {
            this.Properties = value;
          }
          else if (StringUtil2.k(key, "validate")) {
            this.Validate = (value.ToLower().Equals("true") ? 1 : 0);
          }
          else if (StringUtil2.k(key, "compileoptions")) {
            this.compileOptions = this.ParseCompileOptions(value);
          }
          else if (StringUtil2.k(key, "connection")) {
            this.Connection = value;
          }
          else if (StringUtil2.k(key, "restrictuser")) {
            this.RestrictUser = value;
          }
          else if (StringUtil2.k(key, "restrictrole")) {
            this.RestrictRole = value;
          }
          else if (argument.k().Equals("other")) {
            this.OtherAttributes.C(key, value);
          }
        }
      }
      else if (elementName.Equals("input")) {
        AttributeDef input = new AttributeDef();
        for (int index = 0; (index < node.P.u()); index++) {
          ArgumentItem argument = ((ArgumentItem)(node.P.C(index)));
          string key = argument.C().ToLower();
          string value = argument.g();
          string kind = argument.k().ToLower();
          // For inputs, attrs and outputs the lowercased kind is checked first, so an other-kind
          // argument always goes to fsg and never sets a named field.
          if (kind.Equals("other")) {
            input.fsg.C(key, value);
          }
          else if (key.StartsWith("desc")) {
            input.F = value;
          }
          else if (key.StartsWith("nam")) {
            // The "nam" prefix accepts "name" and any longer key starting with it; output elements
            // below require exactly "name".
            input.Q = value;
          }
          else if (key.StartsWith("req")) {
            input.E = value.ToLower().Equals("true");
          }
          else if (key.StartsWith("def")) {
            input.H = value;
          }
          else if (key.StartsWith("type")) {
            input.V = value;
          }
          else if (key.StartsWith("streaminput")) {
            input.L = StringUtil2.k(value, "true");
          }
          else if (key.StartsWith("streamoutput")) {
            input.fsf = StringUtil2.k(value, "true");
          }
          else if (key.StartsWith("value")) {
            // Each entry of the Helpers.ay result is trimmed and written back at the same index,
            // so later comparisons against caller values see no surrounding spaces.
            input.h = Helpers.ay(value, ",");
            for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
              string item = ((string)(input.h.C(valueIndex)));
              input.h.E(item.Trim(), valueIndex);
            }
          }
          else if (key.StartsWith("style")) {
            input.S = value;
          }
          else if ((key.Equals("source") || key.Equals("src"))) {
            // A source is kept only when HB recognises it and the result is neither T nor R, and
            // it is then replaced by known.k. In every other case null is stored, including when
            // HB returns null.
            input.fsa = value;
            KnownAttribute known = Helpers.HB(input.fsa);
            if ((known != null) && !known.T && !known.R) {
              input.fsa = known.k;
            }
            else {
              input.fsa = null;
            }
          }
          else if (key.Equals("group")) {
            input.R = value;
          }
          else if (key.StartsWith("key")) {
            input.fsb = value.ToLower().Equals("true");
          }
          else if (key.StartsWith("prop")) {
            input.I = value;
          }
          else if (key.StartsWith("other")) {
            input.t = value;
          }
          else if (key.StartsWith("alias")) {
            input.w = value;
          }
          else if (key.StartsWith("validate")) {
            input.u = (value.ToLower().Equals("true") ? 1 : 0);
          }
          else if (key.StartsWith("isnullable")) {
            input.fse = StringUtil.Qn("true", value);
          }
        }
        this.Inputs.i(input);
      }
      else if (elementName.Equals("attr")) {
        AttributeDef attribute = new AttributeDef();
        // Records an explicit isnullable, so a later key argument does not override it.
        bool nullableSet = false;
        for (int index = 0; (index < node.P.u()); index++) {
          ArgumentItem argument = ((ArgumentItem)(node.P.C(index)));
          string key = argument.C().ToLower();
          string kind = argument.k().ToLower();
          string value = argument.g();
          if (kind.Equals("other")) {
            attribute.fsg.C(key, value);
          }
          else if (key.StartsWith("desc")) {
            attribute.F = value;
          }
          else if (key.StartsWith("nam")) {
            attribute.Q = value;
          }
          else if (key.StartsWith("style")) {
            attribute.S = value;
          }
          else if (key.StartsWith("req")) {
            attribute.E = value.ToLower().Equals("true");
          }
          else if (key.StartsWith("def")) {
            attribute.H = value;
          }
          else if (key.StartsWith("type")) {
            attribute.V = value;
          }
          else if (key.StartsWith("value")) {
            attribute.h = Helpers.ay(value, ",");
            for (int valueIndex = 0; (valueIndex < attribute.h.u()); valueIndex++) {
              string item = ((string)(attribute.h.C(valueIndex)));
              attribute.h.E(item.Trim(), valueIndex);
            }
          }
          else if (key.StartsWith("key")) {
            // A key argument also sets fse to the opposite of fsb, unless isnullable was already
            // seen. key=true alone gives fse false. isnullable=true then key=true keeps true, and
            // key=true then isnullable=true also ends true, so an explicit isnullable wins in
            // either order.
            attribute.fsb = value.ToLower().Equals("true");
            if ((nullableSet == false)) {
              if (attribute.fsb) {
                attribute.fse = false;
              }
              else {
                attribute.fse = true;
              }
            }
          }
          else if (key.StartsWith("readonly")) {
            attribute.fsc = value.ToLower().Equals("true");
          }
          else if (key.StartsWith("normalized")) {
            attribute.fsd = value.ToLower().Equals("true");
          }
          else if (key.StartsWith("isnullable")) {
            attribute.fse = value.ToLower().Equals("true");
            nullableSet = true;
          }
          else if (key.StartsWith("prop")) {
            attribute.I = value;
          }
          else if (StringUtil2.k(key, "columnsize")) {
            attribute.O = value;
          }
          else if (StringUtil2.k(key, "precision")) {
            attribute.c = value;
          }
          else if ((StringUtil2.k(key, "decimaldigits")
                      || (StringUtil2.k(key, "numericscale") || StringUtil2.k(key, "scale")))) {
            attribute.J = value;
          }
          else if (key.StartsWith("other")) {
            attribute.t = value;
          }
          else if (key.StartsWith("alias")) {
            attribute.w = value;
          }
          else if (key.StartsWith("reference")) {
            attribute.p = value;
          }
          else if (key.StartsWith("validate")) {
            attribute.u = (value.ToLower().Equals("true") ? 1 : 0);
          }
          else if (key.StartsWith("relationships")) {
            attribute.g = value;
          }
        }
        this.Attributes.i(attribute);
      }
      else if (elementName.Equals("ns")) {
        // A pair is appended only when a prefix was given, though its URI may still be null. Both
        // lists always grow together, so their indexes stay aligned.
        NamespaceDef definition = new NamespaceDef();
        for (int index = 0; (index < node.P.u()); index++) {
          ArgumentItem argument = ((ArgumentItem)(node.P.C(index)));
          string key = argument.C().ToLower();
          string value = argument.g();
          if (key.StartsWith("pref")) {
            definition.U = value;
          }
          else if (key.StartsWith("name")) {
            definition.b = value;
          }
        }
        definition.Y(definition.U, definition.b);
        if ((definition.U != null)) {
          this.NamespacePrefixes.i(definition.U);
          this.NamespaceUris.i(definition.b);
        }
      }
      else if (elementName.Equals("output")) {
        AttributeDef output = new AttributeDef();
        for (int index = 0; (index < node.P.u()); index++) {
          ArgumentItem argument = ((ArgumentItem)(node.P.C(index)));
          string key = argument.C().ToLower();
          string kind = argument.k().ToLower();
          string value = argument.g();
          if (kind.Equals("other")) {
            output.fsg.C(key, value);
          }
          else if (key.StartsWith("desc")) {
            output.F = value;
          }
          else if (key.Equals("name")) {
            output.Q = value;
          }
          else if (key.StartsWith("type")) {
            output.V = value;
          }
          else if (key.Equals("group")) {
            output.R = value;
          }
          else if (StringUtil2.k(key, "columnsize")) {
            output.O = value;
          }
          else if (StringUtil2.k(key, "precision")) {
            output.c = value;
          }
          else if (key.StartsWith("other")) {
            output.t = value;
          }
          else if (key.StartsWith("alias")) {
            output.w = value;
          }
        }
        this.Outputs.i(output);
      }
    }

    public void OnComment(string text) {
      // do nothing
    }

    public void OnPosition(int position, string text) {
      // do nothing
    }

    public void OnListAttribute(string name, string[] values) {
      // do nothing
    }

    public void OnText(string text) {
      // do nothing
    }

    public void OnEvdeFen(string text) {
      // do nothing
    }

    public void OnError(string text) {
      // do nothing
    }

    public void OnAttribute(string name, string value) {
      // do nothing
    }

    public void OnElementOpen(string prefix, string elementName, string qualifiedName, bool isEmpty) {
      // do nothing
    }

    public void OnValue(string name, string value) {
      // do nothing
    }

    /// <summary>
    /// Formats one entry for BuildUsageText: the padded name and description, then an
    /// allowed-values line and a default line, each only when present. The extra lines use a padded
    /// empty label, so their text starts in the same column as the descriptions.
    /// </summary>
    private string FormatAttribute(AttributeDef attribute) {
      string text = "";
      text = (text + (" " + this.PadLabel(attribute.Q) + attribute.F + "\n"));
      if (((attribute.h != null)
                  && (attribute.h.u() > 0))) {
        text = (text + (" " + this.PadLabel("") + " Allowed Values : "));
        for (int index = 0; (index < attribute.h.u()); index++) {
          if (index > 0) {
            text = (text + ", ");
          }
          text = (text + ((string)(attribute.h.C(index))));
        }
        text = (text + "\n");
      }
      if ((attribute.H != null)) {
        text = (text + (" " + this.PadLabel("") + " Default : " + attribute.H + "\n"));
      }
      return text;
    }

    /// <summary>
    /// Left-aligns label in a 20-character field and appends " : ", so "Name" becomes Name, 16
    /// spaces and " : ". Longer labels are not cut, which pushes their text further right.
    /// </summary>
    private string PadLabel(string label) {
      string format = "{0,-20}";
      string result = (string.Format(format, label) + " : ");
      return result;
    }

    public string DefaultNamespaceName() {
      string name = this.DefaultNamespace;
      return name;
    }

    public string GetDescription() {
      string description = this.Description;
      return description;
    }

    /// <summary>
    /// Builds an info_item message holding one entry per declared data attribute, taken from
    /// postData or, failing that, from input. Values are checked against allowed values, the
    /// single-value rule and the marker check, then ResolveInputs adds the declared inputs. It also
    /// fills header fields for the operation name, title, description and link. A declared
    /// attribute name HB does not know raises an error before anything is returned.
    /// </summary>
    public ResponseMessage BuildOperationResult(ResponseMessage input, RequestContext3 context) {
      ResponseMessage header = context.R();
      ResponseMessage postData = context.W("_postdata");
      postData.q(true);
      ResponseMessage pathInfo = new ResponseMessage("pathinfo_item");
      // When Helpers.@as returns true for the odata:path header value, the FormatAsEntry flag is
      // set. pathInfo is consulted later for key values.
      bool hasPath = Helpers.@as(header.Hm("odata:path", false), pathInfo);
      if ((hasPath == true)) {
        Helpers.R("FormatAsEntry", context.o);
      }
      bool isJson = false;
      // The body is taken from odata:postdata, then atom:postdata, then json:postdata. Only the
      // last one sets isJson. Any body found is handed to Helpers.a with postData and also sets
      // FormatAsEntry.
      string body = header.Hm("odata:postdata", false);
      if ((body == null)) {
        body = header.Hm("atom:postdata", false);
      }
      if ((body == null)) {
        body = header.Hm("json:postdata", false);
        isJson = (body != null);
      }
      if ((body != null)) {
        Helpers.a(context, postData, body, isJson);
        Helpers.KR(postData);
        Helpers.R("FormatAsEntry", context.o);
      }
      ResponseMessage result = new ResponseMessage("info_item");
      CellBatch keyNames = new CellBatch();
      for (int index = 0; (index < this.Attributes.u()); index++) {
        AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
        // Spaces are removed before lookup, so a declared "Order Id" is looked up as "OrderId".
        // The error text still quotes the declared form.
        KnownAttribute known = Helpers.HB(attribute.Q.Replace(" ", ""));
        if ((known == null)) {
          throw new SinkException(this.serviceName, ("Info could not be processed. An invalid attribute name '"
                          + (attribute.Q + "' was used.")));
        }
        // Key attributes are collected under known.k for the single-key path fallback after the
        // loop.
        if (attribute.fsb) {
          keyNames.Add(known.k);
        }
        if (!known.T && !known.R) {
          // A single value is looked up in a fixed order, stopping at the first non-null result.
          // postData is tried under the alias (or the declared name when Helpers.S(alias) is
          // true), then known.k, then known.C. After that input is tried under known.k, then
          // known.C.
          string value = postData.Hm(Helpers.S(attribute.w) ? attribute.Q : attribute.w, false);
          if ((value == null)) {
            value = postData.Hm(known.k, false);
          }
          if ((value == null)) {
            value = postData.Hm(known.C, false);
          }
          // When pathInfo.J(known.k) is non-null it is copied to the header as odatapath:<name>,
          // whichever value was chosen above.
          if (pathInfo.J(known.k) != null) {
            header.Hw(("odatapath:" + known.k), pathInfo.J(known.k));
          }
          // More than one value for this name in input is an error, even when postData already
          // supplied a value.
          int count = input.Ho(known.k, true);
          if ((count > 1)) {
            throw new SinkException(this.serviceName, ("The data table "
                            + (this.GetName() + (" expects a single value for the attribute '"
                            + (attribute.Q + "'. More than one value was provided.")))));
          }
          if ((value == null)) {
            value = input.J(known.k);
          }
          if ((value == null)) {
            value = input.J(known.C);
          }
          if ((value != null)) {
            // The allowed-value loop builds its text only up to the first match. When it runs past
            // the end, eligible holds every allowed value for the error message. The comparison is
            // case-sensitive.
            if (((attribute.h != null)
                        && (attribute.h.u() > 0))) {
              string eligible = "";
              int match;
              for (match = 0; (match < attribute.h.u()); match++) {
                if ((match > 0)) {
                  eligible = (eligible + ", ");
                }
                eligible = (eligible + ((string)(attribute.h.C(match))));
                if (value.Equals(((string)(attribute.h.C(match))))) {
                  break;
                }
              }
              if ((match == attribute.h.u())) {
                throw new SinkException(this.serviceName, ("The data table "
                                + (this.GetName() + (" expects one of the following as a value for the attribute '"
                                + (attribute.Q + ("'. The eligible values are: "
                                + eligible))))));
              }
            }
            // The marker check runs when either the operation's Validate or the attribute's u flag
            // resolves true through IsFlagSet.
            if ((this.IsFlagSet(this.Validate) || this.IsFlagSet(attribute.u))) {
              if ((DataOperation.IsSafeInput(value) == false)) {
                throw ErrorFactory3.h(this.serviceName, "Invalid input for attribute {0} to operation {1}.", attribute.Q, this.GetName());
              }
            }
          }
          // The value is stored under known.k even when null, so every plain attribute has an
          // entry in result.
          result.Hw(known.k, value);
        }
        else if (known.T) {
          // In the T case every value under known.C is checked, and the list is stored as it is,
          // null included.
          CellBatch values = input.Hs(known.C, true);
          if ((values != null)) {
            for (int valueIndex = 0; (valueIndex < values.u()); valueIndex++) {
              string value = ((string)(values.k(valueIndex)));
              if (((attribute.h != null)
                          && (attribute.h.u() > 0))) {
                string eligible = "";
                int match;
                for (match = 0; (match < attribute.h.u()); match++) {
                  if ((match > 0)) {
                    eligible = (eligible + ", ");
                  }
                  eligible = (eligible + ((string)(attribute.h.C(match))));
                  if (value.Equals(((string)(attribute.h.C(match))))) {
                    break;
                  }
                }
                if ((match == attribute.h.u())) {
                  throw new SinkException(this.serviceName, ("The operation "
                                  + (this.GetName() + (" expects one of the following as a value for the attribute '"
                                  + (attribute.Q + ("'. The eligible values are: "
                                  + eligible))))));
                }
              }
              if ((this.IsFlagSet(this.Validate) || this.IsFlagSet(attribute.u))) {
                if ((DataOperation.IsSafeInput(value) == false)) {
                  throw ErrorFactory3.h(this.serviceName, "Invalid input for attribute {0} to operation {1}.", attribute.Q, this.GetName());
                }
              }
            }
          }
          result.Hw(known.C, values);
        }
        else {
          // The R case is not accepted for data attributes and is reported with the same message
          // as an unknown name.
          throw new SinkException(this.serviceName, ("Info could not be processed. An invalid attribute name '"
                          + (attribute.Q + "' was used.")));
        }
      }
      // This runs only when exactly one key attribute exists, it received no value, and pathInfo
      // has a _defaultVALUE entry. That entry then becomes the key's odatapath header value.
      if (((keyNames.u() == 1)
                  && ((result.J(((string)(keyNames.C(0)))) == null)
                  && (pathInfo.Hm("_defaultVALUE", false) != null)))) {
        header.Hw(("odatapath:" + keyNames.C(0)), pathInfo.Hm("_defaultVALUE", false));
      }
      // resolverData is null on this path, so ResolveInputs never consults a ValueResolver here. A
      // missing input falls straight to its default.
      this.ResolveInputs(context, result, input, null);
      // When context.v(8) is true, rows@next and iterator@key are carried over from input unless
      // result already has them.
      if (context.v(8)) {
        string nextKey = "rows@next";
        string nextValue = input.Hm(nextKey, true);
        if (((nextValue != null)
                    && (result.Hm(nextKey, false) == null))) {
          result.Hw(nextKey, nextValue);
        }
        string iteratorKey = "iterator@key";
        string iteratorValue = input.Hm(iteratorKey, true);
        if (((iteratorValue != null)
                    && (result.Hm(iteratorKey, false) == null))) {
          result.Hw(iteratorKey, iteratorValue);
        }
      }
      header.Hw("_opname", this.GetName());
      if ((this.Title.Length > 0)) {
        header.Hb("rss:title", this.Title);
      }
      else {
        header.Hb("rss:title", this.GetName());
      }
      header.Hb("rss:description", this.Description);
      // rss:link is set only when the header has none yet. Link is used when non-empty; otherwise
      // Helpers.t() with "?@html" is used.
      if ((header.p("rss:link") == 0)) {
        if ((this.Link.Length > 0)) {
          header.Hb("rss:link", this.Link);
        }
        else {
          string link = (Helpers.t() + "?@html");
          if ((link.Length > 0)) {
            header.Hb("rss:link", link);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Copies each declared input from source into target after checking it. A plain input takes
    /// exactly one supplied value if there is one, then a ValueResolver result when resolverData is
    /// non-null, then the declared default. Two or more supplied values always raise an error, and
    /// so does a required input with none of these. T inputs copy the whole list; R inputs copy
    /// every name matched through HF, each under its own name.
    /// </summary>
    private void ResolveInputs(RequestContext3 context, ResponseMessage target, ResponseMessage source, string resolverData) {
      CellBatch streamNames = context.sL();
      for (int index = 0; (index < streamNames.u()); index++) {
        string streamName = ((string)(streamNames.C(index)));
        // "STREAM:" is seven characters, which is why the stream name is passed from offset 7
        // while the input name is passed from offset 0. Only the first matching input leads to
        // context.bu for that stream.
        if (streamName.StartsWith("STREAM:")) {
          for (int inputIndex = 0; (inputIndex < this.Inputs.u()); inputIndex++) {
            AttributeDef input = ((AttributeDef)(this.Inputs.C(inputIndex)));
            if (StringUtil.u(input.Q, 0, streamName, 7)) {
              context.bu(streamName);
              break;
            }
          }
        }
      }
      for (int index = 0; (index < this.Inputs.u()); index++) {
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        string attributeName = input.Q.Replace(" ", "");
        KnownAttribute known = Helpers.HB(attributeName);
        // Unknown names abort the whole call, so inputs declared later are not copied either.
        if ((known == null)) {
          throw ErrorFactory3.h(this.serviceName, "The inputs could not be processed. An invalid attribute name '{0}' was used.", input.Q);
        }
        if (!known.T && !known.R) {
          bool found = false;
          string value = null;
          int count = source.Ho(known.C, true);
          // Exactly one value means found; zero leaves found false, so the resolver and default
          // steps below can still supply one.
          if ((count == 1)) {
            found = true;
            value = source.J(known.C);
            if (((input.h != null)
                        && (input.h.u() > 0))) {
              string eligible = "";
              int match;
              for (match = 0; (match < input.h.u()); match++) {
                if ((match > 0)) {
                  eligible = (eligible + ", ");
                }
                eligible = (eligible + ((string)(input.h.C(match))));
                if (value.Equals(((string)(input.h.C(match))))) {
                  break;
                }
              }
              if ((match == input.h.u())) {
                throw ErrorFactory3.h(this.serviceName, "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", this.GetName(), input.Q, eligible);
              }
            }
            if ((this.IsFlagSet(this.Validate) || this.IsFlagSet(input.u))) {
              if ((DataOperation.IsSafeInput(value) == false)) {
                throw ErrorFactory3.h(this.serviceName, "Invalid input for attribute {0} to operation {1}.", input.Q, this.GetName());
              }
            }
          }
          else if ((count > 1)) {
            throw ErrorFactory3.h(this.serviceName, "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", this.GetName(), input.Q);
          }
          // The resolver is tried only for an input whose source passes Helpers.S as false and
          // only when resolverData was passed. BuildInfoItem passes it; BuildOperationResult does
          // not.
          if ((!found && !Helpers.S(input.fsa))) {
            string resolved = null;
            if ((resolverData != null)) {
              ValueResolver resolver = new ValueResolver(resolverData);
              resolved = resolver.g(input.fsa);
            }
            if ((resolved != null)) {
              value = resolved;
              found = true;
            }
          }
          // A declared default, even an empty string, counts as found. An input with E set and a
          // default therefore never raises the required error.
          if ((!found && (input.H != null))) {
            value = input.H;
            found = true;
          }
          if ((input.E && !found)) {
            throw ErrorFactory3.h(this.serviceName, "The attribute {0} is required by {1}.", input.Q, this.GetName());
          }
          // When nothing was found the input is left out of target entirely, unlike the T branch,
          // which always writes its list.
          if (found) {
            target.Hw(known.C, value);
          }
        }
        else if (known.T) {
          CellBatch values = source.Hs(known.C, true);
          // A required T input fails when its list is null or empty.
          if ((input.E
                      && ((values == null) || (values.u() == 0)))) {
            throw ErrorFactory3.h(this.serviceName, "The attribute {0} is required by {1}.", input.Q, this.GetName());
          }
          if ((values != null)) {
            for (int valueIndex = 0; (valueIndex < values.u()); valueIndex++) {
              string value = ((string)(values.k(valueIndex)));
              if (((input.h != null)
                          && (input.h.u() > 0))) {
                string eligible = "";
                int match;
                for (match = 0; (match < input.h.u()); match++) {
                  if ((match > 0)) {
                    eligible = (eligible + ", ");
                  }
                  eligible = (eligible + ((string)(input.h.C(match))));
                  if (value.Equals(((string)(input.h.C(match))))) {
                    break;
                  }
                }
                if ((match == input.h.u())) {
                  throw ErrorFactory3.h(this.serviceName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetName(), input.Q, eligible);
                }
              }
              if ((this.IsFlagSet(this.Validate) || this.IsFlagSet(input.u))) {
                if ((DataOperation.IsSafeInput(value) == false)) {
                  throw ErrorFactory3.h(this.serviceName, "Invalid input for attribute {0} to operation {1}.", input.Q, this.GetName());
                }
              }
            }
          }
          target.Hw(known.C, values);
        }
        else {
          // In the R case the declared name is passed to HF, and every name it returns is copied
          // with all its values. With E set, zero matches is an error. Here the eligible text is
          // newline-separated, and the marker error quotes the matched name rather than the
          // declared one.
          CellBatch matches = source.HF(input.Q, true);
          if ((input.E
                      && (matches.u() == 0))) {
            throw ErrorFactory3.h(this.serviceName, "At least one attribute matching {0} is required to call the operation {1}.", input.Q, this.GetName());
          }
          for (int matchIndex = 0; (matchIndex < matches.u()); matchIndex++) {
            string name = ((string)(matches.C(matchIndex)));
            CellBatch values = source.Hs(name, true);
            if ((values != null)) {
              for (int valueIndex = 0; (valueIndex < values.u()); valueIndex++) {
                string value = ((string)(values.k(valueIndex)));
                if (((input.h != null)
                            && (input.h.u() > 0))) {
                  string eligible = "";
                  int match;
                  for (match = 0; (match < input.h.u()); match++) {
                    eligible = (eligible + ((string)(input.h.C(match))) + "\n");
                    if (value.Equals(((string)(input.h.C(match))))) {
                      break;
                    }
                  }
                  if ((match == input.h.u())) {
                    throw ErrorFactory3.h(this.serviceName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetName(), input.Q, eligible);
                  }
                }
                if ((this.IsFlagSet(this.Validate) || this.IsFlagSet(input.u))) {
                  if ((DataOperation.IsSafeInput(value) == false)) {
                    throw ErrorFactory3.h(this.serviceName, "Invalid input for attribute {0} to operation {1}.", name, this.GetName());
                  }
                }
              }
            }
            target.Hw(name, values);
          }
        }
      }
    }

    /// <summary>
    /// Resolves declared inputs with resolver data from context.o.K, so source-based values can
    /// apply here. It then fills the same header fields as BuildOperationResult, plus rss:treatas.
    /// Every namespace pair is declared on context.g().
    /// </summary>
    public ResponseMessage BuildInfoItem(ResponseMessage input, RequestContext3 context) {
      ResponseMessage namespaces = context.g();
      ResponseMessage header = context.R();
      string resolverData = context.o.K;
      ResponseMessage result = new ResponseMessage("info_item");
      this.ResolveInputs(context, result, input, resolverData);
      header.Hw("_opname", this.GetName());
      if ((this.Title.Length > 0)) {
        header.Hb("rss:title", this.Title);
      }
      else {
        header.Hb("rss:title", this.GetName());
      }
      header.Hb("rss:description", this.Description);
      if ((header.p("rss:link") == 0)) {
        if ((this.Link.Length > 0)) {
          header.Hb("rss:link", this.Link);
        }
        else {
          string link = (Helpers.t() + "?@html");
          if ((link.Length > 0)) {
            header.Hb("rss:link", link);
          }
        }
      }
      if (((header.p("rss:treatas") == 0)
                  && (this.TreatAs != null))) {
        header.Hb("rss:treatas", this.TreatAs);
      }
      for (int index = 0; (index < this.NamespacePrefixes.u()); index++) {
        string prefix = ((string)(this.NamespacePrefixes.C(index)));
        string uri = ((string)(this.NamespaceUris.C(index)));
        namespaces.HD(prefix, uri);
        // The first declared prefix is passed to namespaces.t and saved as DefaultNamespace.
        // DefaultNamespaceName returns "" until this has run with at least one namespace declared.
        if ((index == 0)) {
          namespaces.t(prefix);
          this.DefaultNamespace = prefix;
        }
      }
      return result;
    }

    /// <summary>
    /// Writes the operation's metadata onto target as parallel lists. Each list holds one entry per
    /// input, output or attribute, so index i of every info:input@ list describes the same input.
    /// With data attributes present, the input, output and namespace lists are left out and
    /// info:attr@ lists are written instead.
    /// </summary>
    public void AddMetadata(ResponseMessage target) {
      target.Hw("info:operation", this.operationName);
      target.Hw("info:operation@title", this.Title);
      target.Hw("info:operation@description", this.Description);
      target.Hw("info:operation@methods", this.Methods);
      if ((this.Attributes.u() == 0)) {
        CellBatch prefixes = new CellBatch();
        CellBatch uris = new CellBatch();
        for (int index = 0; (index < this.NamespacePrefixes.u()); index++) {
          string prefix = ((string)(this.NamespacePrefixes.C(index)));
          string uri = ((string)(this.NamespaceUris.C(index)));
          prefixes.Add(prefix);
          uris.Add(uri);
        }
        target.Hw("info:prefix", prefixes);
        target.Hw("info:prefix@ns", uris);
        CellBatch names = new CellBatch();
        CellBatch descriptions = new CellBatch();
        CellBatch defaults = new CellBatch();
        CellBatch sources = new CellBatch();
        CellBatch styles = new CellBatch();
        CellBatch groups = new CellBatch();
        CellBatch types = new CellBatch();
        CellBatch others = new CellBatch();
        CellBatch aliases = new CellBatch();
        CellBatch keys = new CellBatch();
        CellBatch valueLists = new CellBatch();
        CellBatch required = new CellBatch();
        CellBatch nullDefaults = new CellBatch();
        for (int index = 0; (index < this.Inputs.u()); index++) {
          AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
          names.Add(input.Q);
          descriptions.Add(input.F);
          // A null default is written as "" with nulldefault set to "true", so a reader can tell
          // an absent default from an empty one.
          if ((input.H == null)) {
            defaults.Add("");
            nullDefaults.Add("true");
          }
          else {
            defaults.Add(input.H);
            nullDefaults.Add("false");
          }
          sources.Add(input.fsa);
          styles.Add(input.S);
          groups.Add(input.R);
          types.Add(input.V);
          others.Add(input.t);
          aliases.Add(input.w);
          keys.Add((input.fsb ? "true" : "false"));
          string valueList = "";
          if (((input.h != null)
                      && (input.h.u() > 0))) {
            for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
              if ((valueIndex > 0)) {
                valueList = (valueList + ",");
              }
              valueList = (valueList + ((string)(input.h.C(valueIndex))));
            }
          }
          valueLists.Add(valueList);
          // input.E + "" uses bool.ToString and gives "True" or "False", while the key list uses
          // lowercase "true" and "false".
          required.Add((input.E + ""));
        }
        target.Hw("info:input@name", names);
        target.Hw("info:input@description", descriptions);
        target.Hw("info:input@default", defaults);
        target.Hw("info:input@nulldefault", nullDefaults);
        target.Hw("info:input@source", sources);
        target.Hw("info:input@style", styles);
        target.Hw("info:input@group", groups);
        target.Hw("info:input@ds:type", types);
        target.Hw("info:input@other", others);
        target.Hw("info:input@alias", aliases);
        target.Hw("info:input@key", keys);
        target.Hw("info:input@required", required);
        names = new CellBatch();
        types = new CellBatch();
        descriptions = new CellBatch();
        others = new CellBatch();
        aliases = new CellBatch();
        for (int index = 0; (index < this.Outputs.u()); index++) {
          AttributeDef output = ((AttributeDef)(this.Outputs.C(index)));
          names.Add(output.Q);
          descriptions.Add(output.F);
          types.Add(output.V);
          others.Add(output.t);
          aliases.Add(output.w);
        }
        target.Hw("info:output", names);
        target.Hw("info:output@description", descriptions);
        target.Hw("info:output@datatype", types);
        target.Hw("info:output@other", others);
        target.Hw("info:output@alias", aliases);
      }
      else {
        CellBatch names = new CellBatch();
        CellBatch descriptions = new CellBatch();
        CellBatch styles = new CellBatch();
        CellBatch types = new CellBatch();
        CellBatch others = new CellBatch();
        CellBatch aliases = new CellBatch();
        CellBatch keys = new CellBatch();
        CellBatch valueLists = new CellBatch();
        CellBatch readOnly = new CellBatch();
        for (int index = 0; (index < this.Attributes.u()); index++) {
          AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
          names.Add(attribute.Q);
          descriptions.Add(attribute.F);
          styles.Add(attribute.S);
          types.Add(attribute.V);
          others.Add(attribute.t);
          aliases.Add(attribute.w);
          keys.Add((attribute.fsb ? "true" : "false"));
          readOnly.Add((attribute.fsc ? "true" : "false"));
          string valueList = "";
          if (((attribute.h != null)
                      && (attribute.h.u() > 0))) {
            for (int valueIndex = 0; (valueIndex < attribute.h.u()); valueIndex++) {
              if ((valueIndex > 0)) {
                valueList = (valueList + ",");
              }
              valueList = (valueList + ((string)(attribute.h.C(valueIndex))));
            }
          }
          valueLists.Add(valueList);
        }
        target.Hw("info:attr@name", names);
        target.Hw("info:attr@description", descriptions);
        target.Hw("info:attr@style", styles);
        target.Hw("info:attr@xs:type", types);
        target.Hw("info:attr@other", others);
        target.Hw("info:attr@alias", aliases);
        target.Hw("info:attr@key", keys);
        target.Hw("info:attr@readonly", readOnly);
      }
    }

    /// <summary>
    /// Serialises the metadata as an info element for ServeInfo's "infoxml" format. Optional
    /// attributes are written only when Helpers.S is false for them. The content follows the same
    /// Attributes-empty switch as BuildUsageText.
    /// </summary>
    public string BuildInfoXml() {
      TextBuilder xml = new TextBuilder();
      xml.NV("<info xmlns:rsb=\"http://www.ops.example/ns?RsbOps/v2/\" ");
      xml.NV("xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ");
      xml.NV("title=\"").NV(this.Title).NV("\"");
      xml.NV(" methods=\"").NV(this.Methods).NV("\"");
      xml.NV(" description=\"").NV(this.GetDescription()).NV("\">\n");
      if ((this.Attributes.u() == 0)) {
        int index;
        for (index = 0; (index < this.NamespacePrefixes.u()); index++) {
          string prefix = ((string)(this.NamespacePrefixes.C(index)));
          string uri = ((string)(this.NamespaceUris.C(index)));
          xml.NV("<ns prefix=\"").NV(prefix).NV("\" name=\"").NV(uri).NV("\"/>\n");
        }
        for (index = 0; (index < this.Inputs.u()); index++) {
          AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
          xml.NV("<input name=\"").NV(input.Q).NV("\" ");
          xml.NV("description=\"").NV(Helpers.d(input.F)).NV("\" ");
          if ((Helpers.S(input.H) == false)) {
            xml.NV("default=\"").NV(Helpers.d(input.H)).NV("\" ");
          }
          if ((Helpers.S(input.fsa) == false)) {
            xml.NV("source=\"").NV(input.fsa).NV("\" ");
          }
          if ((Helpers.S(input.S) == false)) {
            xml.NV("style=\"").NV(input.S).NV("\" ");
          }
          if ((Helpers.S(input.R) == false)) {
            xml.NV("group=\"").NV(input.R).NV("\" ");
          }
          if ((Helpers.S(input.V) == false)) {
            xml.NV("xs:type=\"").NV(input.V).NV("\" ");
          }
          if ((Helpers.S(input.t) == false)) {
            xml.NV("other=\"").NV(input.t).NV("\" ");
          }
          if ((Helpers.S(input.w) == false)) {
            xml.NV("alias=\"").NV(input.w).NV("\" ");
          }
          if ((input.fsb == true)) {
            xml.NV("key=\"true\" ");
          }
          if (((input.h != null)
                      && (input.h.u() > 0))) {
            xml.NV("values=\"");
            for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
              if ((valueIndex > 0)) {
                xml.NV(",");
              }
              xml.NV(((string)(input.h.C(valueIndex))));
            }
            xml.NV("\" ");
          }
          xml.NV("required=\"");
          xml.NV(input.E);
          xml.NV("\" ");
          xml.NV("/>\n");
        }
        for (index = 0; (index < this.Outputs.u()); index++) {
          AttributeDef output = ((AttributeDef)(this.Outputs.C(index)));
          xml.NV("<output name=\"").NV(output.Q).NV("\" ");
          if ((Helpers.S(output.V) == false)) {
            xml.NV("xs:type=\"").NV(output.V).NV("\" ");
          }
          if ((Helpers.S(output.t) == false)) {
            xml.NV("other=\"").NV(output.t).NV("\" ");
          }
          if ((Helpers.S(output.w) == false)) {
            xml.NV("alias=\"").NV(output.w).NV("\" ");
          }
          xml.NV("description=\"").NV(output.F).NV("\"/>\n");
        }
      }
      else {
        for (int index = 0; (index < this.Attributes.u()); index++) {
          AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
          xml.NV("<attr name=\"").NV(Helpers.d(attribute.Q)).NV("\" ");
          xml.NV("description=\"").NV(Helpers.d(attribute.F)).NV("\" ");
          if ((Helpers.S(attribute.S) == false)) {
            xml.NV("style=\"").NV(attribute.S).NV("\" ");
          }
          if ((Helpers.S(attribute.V) == false)) {
            xml.NV("xs:type=\"").NV(attribute.V).NV("\" ");
          }
          if ((Helpers.S(attribute.O) == false)) {
            xml.NV("columnsize=\"").NV(attribute.O).NV("\" ");
          }
          if ((Helpers.S(attribute.c) == false)) {
            xml.NV("precision=\"").NV(attribute.c).NV("\" ");
          }
          if ((Helpers.S(attribute.t) == false)) {
            xml.NV("other=\"").NV(attribute.t).NV("\" ");
          }
          if ((Helpers.S(attribute.w) == false)) {
            xml.NV("alias=\"").NV(attribute.w).NV("\" ");
          }
          if ((attribute.fsb == true)) {
            xml.NV("key=\"true\" ");
          }
          if (((attribute.h != null)
                      && (attribute.h.u() > 0))) {
            xml.NV("values=\"");
            for (int valueIndex = 0; (valueIndex < attribute.h.u()); valueIndex++) {
              if ((valueIndex > 0)) {
                xml.NV(",");
              }
              xml.NV(Helpers.d(((string)(attribute.h.C(valueIndex)))));
            }
            xml.NV("\" ");
          }
          xml.NV("/>\n");
        }
      }
      xml.NV("</info>");
      string result = xml.ToString();
      return result;
    }

    /// <summary>
    /// Writes name, description and methods, then three arrays (attrs, inputs and outputs), each
    /// always present and possibly empty. Every string goes through JsonEscaper.B. key is a bare
    /// JSON boolean, while required is the quoted string "true" or "false".
    /// </summary>
    public string BuildInfoJson() {
      TextBuilder json = new TextBuilder();
      json.NV("{\"name\":\"").NV(JsonEscaper.B(this.Title)).NV("\",");
      json.NV("\"description\":\"").NV(JsonEscaper.B(this.GetDescription())).NV("\",");
      json.NV("\"methods\":[");
      // Methods is split on commas by ResponseHelper.u, and each returned part becomes one string
      // in the methods array.
      string[] methods = ResponseHelper.u(this.Methods, ",", true, false);
      for (int index = 0; (index < methods.Length); index++) {
        if ((index > 0)) {
          json.NV(",");
        }
        json.NV("\"").NV(JsonEscaper.B(methods[index])).NV("\"");
      }
      json.NV("],");
      json.NV("\"attrs\": [");
      for (int index = 0; (index < this.Attributes.u()); index++) {
        if ((index > 0)) {
          json.NV(",");
        }
        AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
        json.NV("{\"name\":\"").NV(JsonEscaper.B(attribute.Q)).NV("\"");
        json.NV(",\"description\":\"").NV(JsonEscaper.B(attribute.F)).NV("\"");
        json.NV(",\"alias\":\"").NV(JsonEscaper.B(attribute.w)).NV("\"");
        json.NV(",\"key\":").NV((attribute.fsb ? "true" : "false"));
        json.NV(",\"type\":\"").NV(JsonEscaper.B(attribute.V)).NV("\"");
        if (((attribute.h != null)
                    && (attribute.h.u() > 0))) {
          json.NV(",\"values\": [");
          for (int valueIndex = 0; (valueIndex < attribute.h.u()); valueIndex++) {
            if ((valueIndex > 0)) {
              json.NV(",");
            }
            json.NV("\"").NV(JsonEscaper.B(((string)(attribute.h.C(valueIndex))))).NV("\"");
          }
          json.NV("]");
        }
        json.NV("}");
      }
      json.NV("],");
      json.NV("\"inputs\": [");
      for (int index = 0; (index < this.Inputs.u()); index++) {
        if ((index > 0)) {
          json.NV(",");
        }
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        json.NV("{\"name\":\"").NV(JsonEscaper.B(input.Q)).NV("\"");
        json.NV(",\"description\":\"").NV(JsonEscaper.B(input.F)).NV("\"");
        json.NV(",\"default\":\"").NV(JsonEscaper.B(input.H)).NV("\"");
        json.NV(",\"source\":\"").NV(JsonEscaper.B(input.fsa)).NV("\"");
        json.NV(",\"alias\":\"").NV(JsonEscaper.B(input.w)).NV("\"");
        json.NV(",\"key\":").NV((input.fsb ? "true" : "false"));
        json.NV(",\"required\":\"").NV((input.E ? "true" : "false")).NV("\"");
        json.NV(",\"type\":\"").NV(JsonEscaper.B(input.V)).NV("\"");
        if (((input.h != null)
                    && (input.h.u() > 0))) {
          json.NV(",\"values\": [");
          for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
            if ((valueIndex > 0)) {
              json.NV(",");
            }
            json.NV("\"").NV(JsonEscaper.B(((string)(input.h.C(valueIndex))))).NV("\"");
          }
          json.NV("]");
        }
        json.NV("}");
      }
      json.NV("],");
      json.NV("\"outputs\": [");
      for (int index = 0; (index < this.Outputs.u()); index++) {
        if ((index > 0)) {
          json.NV(",");
        }
        AttributeDef output = ((AttributeDef)(this.Outputs.C(index)));
        json.NV("{\"name\":\"").NV(JsonEscaper.B(output.Q)).NV("\"");
        json.NV(",\"description\":\"").NV(JsonEscaper.B(output.F)).NV("\"");
        json.NV(",\"alias\":\"").NV(JsonEscaper.B(output.w)).NV("\"");
        json.NV(",\"type\":\"").NV(JsonEscaper.B(output.V)).NV("\"");
        json.NV("}");
      }
      json.NV("]");
      json.NV("}");
      string result = json.ToString();
      return result;
    }

    /// <summary>
    /// Writes the metadata as an info tag using the argument names ApplyDefinition matches: pref
    /// and name for ns, plus required, validate and key. The tag name comes from ServiceNames.q
    /// with serviceName and "info". Text fields appear only when Helpers.S is false for them, and
    /// Strict only when true.
    /// </summary>
    public string BuildInfoTagXml() {
      TextBuilder xml = new TextBuilder();
      xml.NV("<").NV(ServiceNames.q(this.serviceName, "info")).NV(" ");
      bool skip = Helpers.S(this.Title);
      if ((skip == false)) {
        xml.NV("title=\"").NV(this.Title).NV("\" ");
      }
      skip = Helpers.S(this.Description);
      if ((skip == false)) {
        xml.NV("description=\"").NV(this.Description).NV("\" ");
      }
      skip = Helpers.S(this.Url);
      if ((skip == false)) {
        xml.NV("url=\"").NV(this.Url).NV("\" ");
      }
      skip = Helpers.S(this.Style);
      if ((skip == false)) {
        xml.NV("style=\"").NV(this.Style).NV("\" ");
      }
      skip = Helpers.S(this.Link);
      if ((skip == false)) {
        xml.NV("link=\"").NV(this.Link).NV("\" ");
      }
      if (this.Strict) {
        xml.NV("strict=\"true\" ");
      }
      skip = Helpers.S(this.TreatAs);
      if ((skip == false)) {
        xml.NV("treatas=\"").NV(this.TreatAs).NV("\" ");
      }
      skip = Helpers.S(this.Keywords);
      if ((skip == false)) {
        xml.NV("keywords=\"").NV(this.Keywords).NV("\" ");
      }
      skip = Helpers.S(this.Properties);
      if ((skip == false)) {
        xml.NV("properties=\"").NV(this.Properties).NV("\" ");
      }
      skip = Helpers.S(this.Connection);
      if ((skip == false)) {
        xml.NV("connection=\"").NV(this.Connection).NV("\" ");
      }
      skip = Helpers.S(this.RestrictUser);
      if ((skip == false)) {
        xml.NV("restrictuser=\"").NV(this.RestrictUser).NV("\" ");
      }
      skip = Helpers.S(this.RestrictRole);
      if ((skip == false)) {
        xml.NV("restrictrole=\"").NV(this.RestrictRole).NV("\" ");
      }
      // Validate is written only when it is explicit; the unset -1 state is expressed by leaving
      // the argument out.
      if (this.Validate != -1) {
        xml.NV("validate=\"").NV((this.Validate == 1 ? "true" : "false")).NV("\" ");
      }
      AttributeEnumerator enumerator = this.OtherAttributes.t();
      while (enumerator.UK()) {
        string key = ((string)(enumerator.UH()));
        string value = ((string)(this.OtherAttributes.M(key)));
        xml.NV("other:").NV(key).NV("=\"").NV(Helpers.d(value)).NV("\" ");
      }
      xml.NV(">\n");
      for (int index = 0; (index < this.NamespacePrefixes.u()); index++) {
        string prefix = ((string)(this.NamespacePrefixes.C(index)));
        string uri = ((string)(this.NamespaceUris.C(index)));
        xml.NV("<ns pref=\"").NV(prefix).NV("\" name=\"").NV(uri).NV("\"/>\n");
      }
      for (int index = 0; (index < this.Inputs.u()); index++) {
        AttributeDef input = ((AttributeDef)(this.Inputs.C(index)));
        xml.NV("<input name=\"").NV(input.Q).NV("\" ");
        xml.NV("description=\"").NV(Helpers.d(input.F)).NV("\" ");
        // Input defaults are written whenever non-null, an empty default included, while attr
        // defaults below need Helpers.S to be false.
        if (input.H != null) {
          xml.NV("default=\"").NV(Helpers.d(input.H)).NV("\" ");
        }
        skip = Helpers.S(input.fsa);
        if ((skip == false)) {
          xml.NV("source=\"").NV(input.fsa).NV("\" ");
        }
        skip = Helpers.S(input.S);
        if ((skip == false)) {
          xml.NV("style=\"").NV(input.S).NV("\" ");
        }
        skip = Helpers.S(input.R);
        if ((skip == false)) {
          xml.NV("group=\"").NV(input.R).NV("\" ");
        }
        skip = Helpers.S(input.V);
        if ((skip == false)) {
          xml.NV("xs:type=\"").NV(input.V).NV("\" ");
        }
        skip = Helpers.S(input.t);
        if ((skip == false)) {
          xml.NV("other=\"").NV(input.t).NV("\" ");
        }
        skip = Helpers.S(input.w);
        if ((skip == false)) {
          xml.NV("alias=\"").NV(input.w).NV("\" ");
        }
        skip = Helpers.S(input.I);
        if ((skip == false)) {
          xml.NV("properties=\"").NV(input.I).NV("\" ");
        }
        if (input.fsb) {
          xml.NV("key=\"true\" ");
        }
        if (input.u != -1) {
          xml.NV("validate=\"").NV((input.u == 1 ? "true" : "false")).NV("\" ");
        }
        if ((input.h != null)
                    && (input.h.u() > 0)) {
          xml.NV("values=\"");
          for (int valueIndex = 0; (valueIndex < input.h.u()); valueIndex++) {
            if ((valueIndex > 0)) {
              xml.NV(",");
            }
            xml.NV(((string)(input.h.C(valueIndex))));
          }
          xml.NV("\" ");
        }
        // "True" and "False" still pass ApplyDefinition's comparison of the lowercased value with
        // "true".
        xml.NV("required=\"").NV((input.E ? "True" : "False")).NV("\" ");
        xml.NV("/>\n");
      }
      for (int index = 0; (index < this.Attributes.u()); index++) {
        AttributeDef attribute = ((AttributeDef)(this.Attributes.C(index)));
        xml.NV("<attr name=\"").NV(Helpers.d(attribute.Q)).NV("\" ");
        xml.NV("description=\"").NV(Helpers.d(attribute.F)).NV("\" ");
        skip = Helpers.S(attribute.S);
        if ((skip == false)) {
          xml.NV("style=\"").NV(attribute.S).NV("\" ");
        }
        skip = Helpers.S(attribute.V);
        if ((skip == false)) {
          xml.NV("xs:type=\"").NV(attribute.V).NV("\" ");
        }
        skip = Helpers.S(attribute.t);
        if ((skip == false)) {
          xml.NV("other=\"").NV(attribute.t).NV("\" ");
        }
        skip = Helpers.S(attribute.w);
        if ((skip == false)) {
          xml.NV("alias=\"").NV(attribute.w).NV("\" ");
        }
        skip = Helpers.S(attribute.I);
        if ((skip == false)) {
          xml.NV("properties=\"").NV(attribute.I).NV("\" ");
        }
        skip = Helpers.S(attribute.O);
        if ((skip == false)) {
          xml.NV("columnsize=\"").NV(attribute.O).NV("\" ");
        }
        skip = Helpers.S(attribute.J);
        if ((skip == false)) {
          xml.NV("scale=\"").NV(attribute.J).NV("\" ");
        }
        skip = Helpers.S(attribute.c);
        if ((skip == false)) {
          xml.NV("precision=\"").NV(attribute.c).NV("\" ");
        }
        skip = Helpers.S(attribute.p);
        if ((skip == false)) {
          xml.NV("reference=\"").NV(attribute.p).NV("\" ");
        }
        skip = Helpers.S(attribute.H);
        if ((skip == false)) {
          xml.NV("default=\"").NV(Helpers.d(attribute.H)).NV("\" ");
        }
        if (attribute.fsb) {
          xml.NV("key=\"true\" ");
        }
        if (attribute.fsc) {
          xml.NV("readonly=\"true\" ");
        }
        if ((attribute.h != null)
                    && (attribute.h.u() > 0)) {
          xml.NV("values=\"");
          for (int valueIndex = 0; (valueIndex < attribute.h.u()); valueIndex++) {
            if ((valueIndex > 0)) {
              xml.NV(",");
            }
            xml.NV(Helpers.d(((string)(attribute.h.C(valueIndex)))));
          }
          xml.NV("\" ");
        }
        xml.NV("required=\"").NV((attribute.E ? "True" : "False")).NV("\" ");
        xml.NV("/>\n");
      }
      for (int index = 0; (index < this.Outputs.u()); index++) {
        AttributeDef output = ((AttributeDef)(this.Outputs.C(index)));
        xml.NV("<output name=\"").NV(output.Q).NV("\" ");
        skip = Helpers.S(output.V);
        if ((skip == false)) {
          xml.NV("xs:type=\"").NV(output.V).NV("\" ");
        }
        skip = Helpers.S(output.R);
        if ((skip == false)) {
          xml.NV("group=\"").NV(output.R).NV("\" ");
        }
        skip = Helpers.S(output.O);
        if ((skip == false)) {
          xml.NV("columnsize=\"").NV(output.O).NV("\" ");
        }
        skip = Helpers.S(output.c);
        if ((skip == false)) {
          xml.NV("precision=\"").NV(output.c).NV("\" ");
        }
        skip = Helpers.S(output.t);
        if ((skip == false)) {
          xml.NV("other=\"").NV(output.t).NV("\" ");
        }
        skip = Helpers.S(output.w);
        if ((skip == false)) {
          xml.NV("alias=\"").NV(output.w).NV("\" ");
        }
        xml.NV("description=\"").NV(output.F).NV("\"/>\n");
      }
      xml.NV("</").NV(ServiceNames.q(this.serviceName, "info")).NV(">");
      string result = xml.ToString();
      return result;
    }

    /// <summary>
    /// Builds the compile option table from the pieces StringUtil2.L returns for the ";" separator.
    /// Each piece is cut at its first "=", with the key trimmed and lowercased and the value
    /// trimmed. Pieces without "=" are dropped. For "debug=" the separator is at index 5 of a
    /// 6-character piece, so separator+1 is not below the length and the value stays "". Returns
    /// null when Helpers.S(text) is true.
    /// </summary>
    private SynchronizedTable<string, string> ParseCompileOptions(string text) {
      if ((Helpers.S(text) == false)) {
        SynchronizedTable<string, string> options = new SynchronizedTable<string, string>();
        string[] parts = StringUtil2.L(text, ";");
        foreach (string part in parts) {
          if ((Helpers.S(part) == false)) {
            string key = "";
            string value = "";
            int separator = part.IndexOf('=');
            if ((separator > - 1)) {
              key = StringUtil2.C(part, 0, separator).Trim();
              if (((separator + 1) < part.Length)) {
                value = StringUtil2.S(part, (separator + 1)).Trim();
              }
              options.Swap(key.ToLower(), value);
            }
          }
        }
        return options;
      }
      else {
        return null;
      }
    }

    /// <summary>
    /// Lookup is case-insensitive because both storing and reading lowercase the name. Null is
    /// returned when no options were parsed, when Helpers.S(name) is true, or when the name is
    /// absent.
    /// </summary>
    public string GetOption(string name) {
      if (((this.compileOptions == null)
                  || (Helpers.S(name) || (this.compileOptions.ContainsKey(name.ToLower()) == false)))) {
        return null;
      }
      else {
        return this.compileOptions.GetItem(name.ToLower());
      }
    }

    /// <summary>
    /// The default replaces only a null, so an option stored as "" is returned as "".
    /// </summary>
    public string GetOptionOrDefault(string name, string defaultValue) {
      string value = this.GetOption(name);
      string result = ((value == null) ? defaultValue : value);
      return result;
    }

    /// <summary>
    /// Null or empty input is ignored, so an earlier method list is kept.
    /// </summary>
    public void SetMethods(string methods) {
      if (((methods == null)
                  || methods.Equals(""))) {
        return;
      }
      this.Methods = methods;
    }

    /// <summary>
    /// Registers handler under each name from StringUtil.FV, after StringUtil.ck. A name already
    /// present keeps its first handler. Nothing happens when StringUtil.yv(names) is true, handler
    /// is null, or FV returns no parts.
    /// </summary>
    public void AddValueHandler(string names, ValueSource handler) {
      if ((StringUtil.yv(names) || (null == handler))) {
        return;
      }
      string[] parts = StringUtil.FV(names, true, ",");
      if ((parts.Length <= 0)) {
        return;
      }
      if ((null == this.valueHandlers)) {
        this.valueHandlers = new SynchronizedTable<string, ValueSource>();
      }
      for (int index = 0; (index < parts.Length); index++) {
        string name = StringUtil.ck(parts[index]);
        if ((this.valueHandlers.ContainsKey(name) == false)) {
          this.valueHandlers.Swap(name, handler);
        }
      }
    }

    public string GetMethods() {
      string methods = this.Methods;
      return methods;
    }

    public string GetServiceName() {
      string name = this.serviceName;
      return name;
    }

    /// <summary>
    /// Returns true for null and for values under seven characters, the length of both "&lt;script"
    /// and "&lt;iframe", without calling Helpers.i. Longer values go through Helpers.i and fail
    /// when the result contains either marker. Contains is a case-sensitive ordinal match on that
    /// result.
    /// </summary>
    private static bool IsSafeInput(string value) {
      if (((value == null)
                  || (7 > value.Length))) {
        return true;
      }
      value = Helpers.i(value);
      return ((value.Contains("<script")
                  || value.Contains("<iframe"))
                  == false);
    }
  }
}
