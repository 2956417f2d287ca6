/*
 * Holds the metadata of one operation: title, description, methods, inputs, outputs, data
 * attributes and namespace declarations. It renders that metadata as usage text, info XML, JSON, a
 * gadget module, a phone form, a spreadsheet web-query workbook or listing records, and it checks
 * incoming call values against it. Load hands the script to a DocumentContext that is given this
 * object as its ITextWriter, and WriteTextEntry reads the current node from that context and fills
 * the fields and lists from each info, input, attr, ns and output element. HandleRequest picks one
 * renderer from the request's format string, while BuildInputItem and BuildOperationItem run
 * CollectInputs to copy checked values into a fresh result record. NamespacePrefixes and
 * NamespaceUris are parallel lists kept index-aligned, and whether any data attributes exist
 * switches several renderers between an input/output view and an attribute view.
 */
namespace QueryEngine {
    using System;
    using System.Data;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Web;
    using System.Windows.Forms;
    using System.Management;
    using Microsoft.VisualBasic;

    /// <summary>
    /// Implements ITextWriter only to receive parsed script elements. Of the writer callbacks, only
    /// WriteTextEntry does any work; every other one has an empty body. An instance is filled
    /// either by Load or by setting its public and internal fields directly.
    /// </summary>
    internal sealed class OperationInfo : ITextWriter {
        /// <summary>
        /// When true, the default listing branch of HandleRequest discards the description and uses
        /// the NoMetaInfoMessages sentences instead.
        /// </summary>
        public bool HasNoMetaInfo = false;
        /// <summary>
        /// Options parsed from the info element's compileoptions attribute, keyed by lowercased
        /// name. It stays null until that attribute is parsed, and GetCompileOption returns null
        /// for every name while it is null.
        /// </summary>
        private AliasMap<string, string> compileOptions = null;
        /// <summary>
        /// Set from any info attribute whose lowercased name starts with 'title'. GetDisplayName
        /// prefers it only for operations named RSBOperation, while several renderers use it
        /// directly.
        /// </summary>
        public string Title = "";
        internal string Link = "";
        /// <summary>
        /// Set once by the constructor. It is the display name for every operation except
        /// RSBOperation with a title, and WriteDescriptor publishes it as info:operation.
        /// </summary>
        internal string OperationName = "";
        /// <summary>
        /// Qualified name produced by InfoCheck.QualifyName. Every ConnectionException and
        /// ErrorFactory.j error raised here carries it, and BuildInfoElement passes it to
        /// KeywordDescriptor.EnsurePrefix to name the info element.
        /// </summary>
        private string errorSource = null;
        internal string Keywords = "";
        /// <summary>
        /// Written only by BuildOperationItem, which stores the prefix at index 0 of
        /// NamespacePrefixes. It stays empty until that method runs with at least one declared
        /// namespace.
        /// </summary>
        internal string DefaultPrefix = "";
        public string Description = "";
        internal string Style = "";
        /// <summary>
        /// Starts as null rather than empty, so BuildOperationItem adds rss:treatas only when the
        /// script supplied a treatas attribute.
        /// </summary>
        internal string TreatAs = null;
        internal string Url = null;
        /// <summary>
        /// Replaced through SetMethods, which ignores null and empty strings. BuildInfoJson passes
        /// it to ByteConverter.d with a comma separator to build the methods array.
        /// </summary>
        internal string Methods = "";
        internal string Properties = "";
        /// <summary>
        /// Passed with each attribute, input and output name to PathResolver.Bi when HandleRequest
        /// lists records. The default is '*'.
        /// </summary>
        internal string Wildcard = "*";
        /// <summary>
        /// Compared with ModeFull, ModeInput, ModeNamespace and ModeOutput in HandleRequest. The
        /// default 0 equals ModeFull, so by default the summary row, the inputs, the namespaces and
        /// the outputs are all listed.
        /// </summary>
        internal int InfoKind = 0;
        /// <summary>
        /// True only when the info element's strict attribute is a case-insensitive 'true'.
        /// BuildInfoElement writes strict only when this is true.
        /// </summary>
        internal bool Strict = false;
        /// <summary>
        /// Three states: -1 means not set and defers to DefaultValidate, 1 turns value checking on,
        /// and 0 turns it off. WriteTextEntry stores 1 only for a case-insensitive 'true' and 0 for
        /// anything else.
        /// </summary>
        internal int Validation = -1;
        /// <summary>
        /// Fallback that IsValidationEnabled returns for any setting of -1, whether it comes from
        /// the operation or from a single attribute.
        /// </summary>
        internal bool DefaultValidate = false;
        public string Connection = "";
        public string RestrictUser = "";
        public string RestrictRole = "";
        /// <summary>
        /// Holds info attributes whose prefix is exactly 'other', keyed by their lowercased local
        /// name. HandleRequest echoes each entry as an 'other:' field on the summary row.
        /// </summary>
        public ConnectionParams OtherMetadata = new ConnectionParams();
        /// <summary>
        /// Entries built from input elements, in the order WriteTextEntry receives them. The
        /// constructor and Load create fresh lists, and every reader here casts the entries back to
        /// DataAttribute.
        /// </summary>
        internal NodeList Inputs = null;
        internal NodeList Outputs = null;
        /// <summary>
        /// Entries built from attr elements. Whether this list is empty decides between the
        /// attribute view and the input/output view in BuildUsageText, WriteDescriptor,
        /// BuildInfoXml and parts of HandleRequest.
        /// </summary>
        public NodeList Attributes = null;
        /// <summary>
        /// Parallel to NamespaceUris: the prefix at an index pairs with the URI at the same index.
        /// WriteTextEntry passes both values in the same step, and every reader indexes both lists
        /// with the same counter.
        /// </summary>
        internal NodeList NamespacePrefixes = null;
        internal NodeList NamespaceUris = null;
        /// <summary>
        /// Assigned by Load before parsing starts. WriteTextEntry reads its dxy node, so that
        /// callback can only work after Load has set this field.
        /// </summary>
        private DocumentContext document = null;
        /// <summary>
        /// Created lazily by the first RegisterProvider call that yields at least one name. Each
        /// name maps to the NavigatorNode registered with it.
        /// </summary>
        private AliasMap<string, NavigatorNode> providers = null;

        /// <summary>
        /// Starts with empty lists for inputs, outputs, attributes and both namespace lists, so
        /// every renderer can run before Load without checking those lists for null.
        /// </summary>
        public OperationInfo(string name, string operationName) {
            this.errorSource = InfoCheck.QualifyName(name);
            this.Inputs = new NodeList();
            this.Outputs = new NodeList();
            this.Attributes = new NodeList();
            this.NamespacePrefixes = new NodeList();
            this.NamespaceUris = new NodeList();
            this.OperationName = operationName;
        }

        /// <summary>
        /// Resolves a three-state setting: -1 gives DefaultValidate, 1 gives true, and any other
        /// value gives false. Callers OR the operation's Validation with the attribute's own
        /// setting, so either one being on enables the check. For example, Validation 0 with an
        /// attribute setting of 1 still validates.
        /// </summary>
        private bool IsValidationEnabled(int setting) {
            return (setting == -1) ? this.DefaultValidate : (setting == 1);
        }

        public string GetOperationName() {
            return this.OperationName;
        }

        /// <summary>
        /// Returns Title instead of OperationName only when both conditions hold:
        /// PathResolver.n(Title) is false and OperationName is exactly 'RSBOperation'. For any
        /// other operation name the title is ignored here even when set. The result names the
        /// worksheet, the download file, the _opname field and the error messages.
        /// </summary>
        private string GetDisplayName() {
            string name;
            if (!PathResolver.n(this.Title) && this.OperationName.Equals("RSBOperation")) {
                name = this.Title;
            } else {
                name = this.OperationName;
            }
            return name;
        }

        /// <summary>
        /// Builds one two-cell worksheet row. Both strings go through SecurityElement.Escape, which
        /// replaces the XML markup characters, and a null string becomes an empty cell.
        /// </summary>
        private TextBuilder BuildParameterRow(string name, string value) {
            TextBuilder row = new TextBuilder();
            row.Ys("\n   <Row ss:AutoFitHeight='0'>");
            row.Ys("\n    <Cell><Data ss:Type='String'>" + System.Security.SecurityElement.Escape(name ?? "") + "</Data></Cell>");
            row.Ys("\n    <Cell><Data ss:Type='String'>" + System.Security.SecurityElement.Escape(value ?? "") + "</Data></Cell>");
            row.Ys("\n   </Row>");
            return row;
        }

        /// <summary>
        /// Plain-text usage page for the infocon format. Without data attributes, inputs are split
        /// into required and optional sections, followed by the outputs. With data attributes, only
        /// those are listed. Each section header appears only when the section has at least one
        /// entry.
        /// </summary>
        private string BuildUsageText() {
            string text = "";
            bool hasOptional = false;
            bool hasRequired = false;
            string required = "";
            string optional = "";
            text += "\n\n Usage Info \n";
            text += "-------------\n\n";
            text = text + " " + this.FormatLabel("Name") + this.GetDisplayName() + "\n";
            text = text + " " + this.FormatLabel("Description") + this.Description + "\n";
            text = text + " " + this.FormatLabel("Methods") + this.Methods + "\n";
            // An empty Attributes list selects the input/output view; any data attribute replaces
            // that view entirely.
            if (this.Attributes.n() == 0) {
                for (int i = 0; i < this.Inputs.n(); i++) {
                    DataAttribute input = (DataAttribute)this.Inputs.i(i);
                    // The flag read here is the one WriteTextEntry sets from a 'req' attribute. A
                    // false flag places the input in the optional section.
                    if (!input.n) {
                        optional += this.FormatAttribute(input);
                        hasOptional = true;
                    } else {
                        hasRequired = true;
                        required += this.FormatAttribute(input);
                    }
                }
                if (hasRequired) {
                    text += "\n Required Input Attributes ";
                    text += "\n---------------------------\n\n";
                    text += required;
                }
                if (hasOptional) {
                    text += "\n Optional Input Attributes ";
                    text += "\n---------------------------\n\n";
                    text += optional;
                }
                for (int i = 0; i < this.Outputs.n(); i++) {
                    // The header is written on the first pass, so no output header appears when
                    // there are no outputs.
                    if (i == 0) {
                        text += "\n Output Attributes ";
                        text += "\n-------------------\n\n";
                    }
                    DataAttribute output = (DataAttribute)this.Outputs.i(i);
                    text += this.FormatAttribute(output);
                }
            } else {
                for (int i = 0; i < this.Attributes.n(); i++) {
                    if (i == 0) {
                        text += "\n Data Attributes ";
                        text += "\n-------------------\n\n";
                    }
                    DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                    text += this.FormatAttribute(attr);
                }
            }
            return text;
        }

        /// <summary>
        /// Builds the spreadsheet XML workbook for the iqy format. One sheet lists parameter
        /// name/value pairs, and a web query posts them to PathResolver.e() with the given format
        /// and refreshes when the file opens. Parameter names come first from the record's keys
        /// that do not start with '@', one per value, then from qualifying inputs not already
        /// listed.
        /// </summary>
        private string BuildExcelQuery(ResultRecord record, string format) {
            NodeList names = new NodeList();
            NodeList values = new NodeList();
            // Width of the result range. With no declared outputs, 10 columns are reserved; for
            // example, 3 outputs give columns 1 to 3.
            int columnCount = this.Outputs.n();
            if (columnCount == 0) {
                columnCount = 10;
            }
            string url = PathResolver.e() + "?" + format;
            // postString becomes element text inside the workbook XML, so its '&' separators and
            // quotes are written already escaped as &amp; and &quot;.
            string postString = "";
            bool first = true;
            NodeList keys = record.d("*");
            for (int i = 0; i < keys.n(); i++) {
                string key = (string)keys.i(i);
                // Keys starting with '@' are left out of both the parameter rows and the post
                // string.
                if (!key.StartsWith("@")) {
                    NodeList keyValues = record.ss(key, true);
                    // A key with several values yields one name entry and one post entry per
                    // value, numbered from 1 within that key. For example, key 'tag' with two
                    // values yields tag=["tag1","tag"] and tag=["tag2","tag"], joined by '&'
                    // before escaping.
                    for (int j = 0; j < keyValues.n(); j++) {
                        names.Add((object)key);
                        values.Add((object)(string)keyValues.i(j));
                        if (!first) {
                            postString += "&amp;";
                        }
                        string escapedKey = System.Security.SecurityElement.Escape(key);
                        postString = string.Concat(new object[]
                        {
                            postString, 
                            escapedKey, 
                            "=[&quot;", 
                            escapedKey, 
                            j + 1, 
                            "&quot;,&quot;", 
                            escapedKey, 
                            "&quot;]"
                        });
                        // Cleared after the first entry, so a separator is placed only between
                        // entries, never before the first one.
                        first = false;
                    }
                }
            }
            for (int i = 0; i < this.Inputs.n(); i++) {
                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                AttributeSpec spec = PathResolver.wV(input.e);
                // Inputs count only when PathResolver.wV returns a spec with neither w nor k set.
                // They must also be required or carry a default, and their name must not already
                // come from the record. The default, or an empty string, fills the value cell.
                if (spec != null && !spec.w && !spec.k) {
                    if (input.n || input.A != null) {
                        if (!names.Contains((object)input.e)) {
                            names.Add((object)input.e);
                            values.Add((object)((input.A == null) ? "" : input.A));
                            if (!first) {
                                postString += "&amp;";
                            }
                            postString = postString + input.e + "=[&quot;" + input.e + "&quot;,&quot;" + input.e + "&quot;]";
                            first = false;
                        }
                    }
                }
            }
            // Row 1 holds the header and rows 2 through names+1 hold the parameters, so the result
            // row leaves two empty rows after the last parameter. For example, 3 names fill rows 2
            // to 4 and results start at row 7.
            int resultRow = names.n() + 4;
            TextBuilder workbook = new TextBuilder();
            workbook.Ys("\n<?xml version='1.0'?>");
            workbook.Ys("\n<?mso-application progid='Excel.Sheet'?>");
            workbook.Ys("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            workbook.Ys("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            workbook.Ys("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            workbook.Ys("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            workbook.Ys("");
            workbook.Ys("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            workbook.Ys("\n  <Author>Fabrikam Excel Generator</Author>");
            workbook.Ys("\n  <LastAuthor>Fabrikam Excel Generator</LastAuthor>");
            workbook.Ys("\n  <Created>" + PathResolver.W() + "</Created>");
            workbook.Ys("\n  <Company>Fabrikam</Company>");
            workbook.Ys("\n  <Version>12.00</Version>");
            workbook.Ys("\n </DocumentProperties>");
            workbook.Ys("\n <Styles>");
            workbook.Ys("\n  <Style ss:ID='s82'>");
            workbook.Ys("\n   <Borders>");
            workbook.Ys("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            workbook.Ys("\n   </Borders>");
            workbook.Ys("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            workbook.Ys("\n  </Style>");
            workbook.Ys("\n  <Style ss:ID='s83'>");
            workbook.Ys("\n   <Borders>");
            workbook.Ys("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            workbook.Ys("\n   </Borders>");
            workbook.Ys("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            workbook.Ys("\n  </Style>");
            workbook.Ys("\n </Styles>");
            workbook.Ys("\n");
            // The sheet name is the display name, and both the named range and every parameter
            // formula refer to that same sheet name, so all three must stay in step.
            workbook.Ys("\n <Worksheet ss:Name='" + this.GetDisplayName() + "'>");
            workbook.Ys("\n  <Names>");
            // The named range spans the single row resultRow, from column 1 to columnCount. For
            // example, 3 names and no outputs give R7C1:R7C10.
            workbook.Ys(string.Concat(new object[]
            {
                "\n   <NamedRange ss:Name='Fabrikam_Result_Range' ss:RefersTo='=",
                this.GetDisplayName(),
                "!R",
                resultRow,
                "C1:R",
                resultRow,
                "C",
                columnCount,
                "'/>"
            }));
            workbook.Ys("\n  </Names>");
            // The table extents are fixed at 40 columns and 80 rows whatever the number of
            // parameters.
            workbook.Ys("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
            for (int i = 0; i < names.n(); i++) {
                // The header row is written inside the loop at index 0, so a workbook without
                // parameters has no header row. The header has two text cells followed by 25 empty
                // styled cells.
                if (i == 0) {
                    workbook.Ys("\n   <Row ss:AutoFitHeight='0'>");
                    workbook.Ys("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    workbook.Ys("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                    for (int j = 0; j < 25; j++) {
                        workbook.Ys("\n    <Cell ss:StyleID='s83'/>");
                    }
                    workbook.Ys("\n   </Row>");
                }
                // Parameter i is placed on row i+2, the row its Formula below reads from.
                workbook.Ys(this.BuildParameterRow((string)names.i(i), (string)values.i(i)));
            }
            workbook.Ys("\n  </Table>");
            workbook.Ys("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            workbook.Ys("\n   <RefreshOnFileOpen/>");
            workbook.Ys("\n   <Name>Fabrikam_Result_Range</Name>");
            workbook.Ys("\n   <AutoFormatFont/>");
            workbook.Ys("\n   <AutoFormatPattern/>");
            workbook.Ys("\n   <QuerySource>");
            workbook.Ys("\n    <QueryType>Web</QueryType>");
            workbook.Ys("\n    <EnableRedirections/>");
            workbook.Ys("\n    <RefreshedInXl9/>");
            workbook.Ys("\n    <URLString x:HRef='" + url + "'/>");
            workbook.Ys("\n    <WebPostString>" + postString + "</WebPostString>");
            workbook.Ys("\n    <HTMLTables>");
            workbook.Ys("\n     <Number>1</Number>");
            workbook.Ys("\n    </HTMLTables>");
            workbook.Ys("\n    <VersionLastEdit>3</VersionLastEdit>");
            workbook.Ys("\n    <VersionLastRefresh>3</VersionLastRefresh>");
            // One query Parameter per name. Each is named with the escaped name plus its 1-based
            // position in names, and its formula reads column 2 of row i+2, the value cell that
            // BuildParameterRow wrote. For example, the first name reads R2C2.
            for (int i = 0; i < names.n(); i++) {
                string name = (string)names.i(i);
                workbook.Ys("\n    <Parameter>");
                workbook.Ys("\n     <Name>" + System.Security.SecurityElement.Escape(name ?? "") + (i + 1) + "</Name>");
                workbook.Ys("\n     <SQLType>Character</SQLType>");
                workbook.Ys("\n     <ParameterType>Formula</ParameterType>");
                workbook.Ys(string.Concat(new object[]
                {
                    "\n     <Formula>",
                    this.GetDisplayName(),
                    "!R",
                    i + 2,
                    "C2</Formula>"
                }));
                workbook.Ys("\n     <NonDefaultName/>");
                workbook.Ys("\n     <RefreshOnChange/>");
                workbook.Ys("\n    </Parameter>");
            }
            workbook.Ys("\n   </QuerySource>");
            workbook.Ys("\n  </QueryTable>");
            workbook.Ys("\n </Worksheet>");
            workbook.Ys("\n</Workbook>");
            return workbook.ToString();
        }

        private string BuildPhoneForm() {
            TextBuilder html = new TextBuilder();
            string title = this.Title;
            // Only a null Title falls back to the display name; an empty Title stays empty in the
            // header.
            if (title == null) {
                title = this.GetDisplayName();
            }
            html.Ys(HtmlHelper.F(title));
            html.Ys("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            html.Ys("    <h1>").Ys(title).Ys("</h1>\n");
            html.Ys("  </div>\n");
            html.Ys("  <p>").Ys(this.Description).Ys("</p>\n");
            TextBuilder required = new TextBuilder();
            TextBuilder optional = new TextBuilder();
            for (int i = 0; i < this.Inputs.n(); i++) {
                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                AttributeSpec spec = PathResolver.wV(input.e);
                if (spec != null && !spec.w && !spec.k) {
                    // The field id is 'id' plus the input's index in Inputs, so ids stay distinct
                    // even when some inputs are skipped. For example, the third input gets id2.
                    string field = HtmlHelper.c(input.e, "id" + i, input.N, input.A, input.i, input.dfy);
                    if (input.n) {
                        required.Ys(field);
                    } else {
                        optional.Ys(field);
                    }
                }
            }
            html.Ys("  <form action=\"").Ys(PathResolver.e() + "?@phone").Ys("\" method=\"post\">\n");
            // Each section and its heading are written only when that builder's p() result is
            // positive.
            if (required.p() > 0) {
                html.Ys("    <h3>Required Parameters</h3>\n");
                html.Ys(required);
            }
            if (optional.p() > 0) {
                html.Ys("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                html.Ys(optional);
                html.Ys("</div>\n");
            }
            html.Ys("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
            html.Ys(HtmlHelper.n());
            return html.ToString();
        }

        /// <summary>
        /// Rebuilds the metadata from script text, and does nothing when PathResolver.n(script) is
        /// true. Inputs, Outputs and Attributes are replaced first. The namespace lists, the scalar
        /// fields and OtherMetadata keep any earlier values. document is assigned before q runs
        /// because WriteTextEntry reads document.dxy.
        /// </summary>
        public void Load(string script) {
            if (!PathResolver.n(script)) {
                this.Inputs = new NodeList();
                this.Outputs = new NodeList();
                this.Attributes = new NodeList();
                try {
                    this.document = new DocumentContext(this, this);
                    this.document.j(true);
                    this.document.q(script);
                } catch (System.Exception) {
                }
            }
        }

        /// <summary>
        /// Dispatches on context.b.O. The values infocon, wsdl, googlegadgetinfo, iqy, infoxml,
        /// info-j and phoneinfo each write one rendered string, converted by ByteConverter.lX, into
        /// context.b.n. Any other value, null included, lists the metadata as records through
        /// context.wd instead. The comparisons are exact and case-sensitive.
        /// </summary>
        public void HandleRequest(ExecutionContext context) {
            if (context.b.O != null && context.b.O.Equals("infocon")) {
                string usage = this.BuildUsageText();
                context.b.n = ByteConverter.lX(usage);
            } else {
                if (context.b.O != null && context.b.O.Equals("wsdl")) {
                    // The WSDL text comes from WsdlBuilder.r, given this operation and
                    // context.k().
                    string wsdl = new WsdlBuilder().r(this, context.k());
                    context.b.n = ByteConverter.lX(wsdl);
                } else {
                    if (context.b.O != null && context.b.O.Equals("googlegadgetinfo")) {
                        string gadget = this.BuildGadgetXml();
                        // Response headers are set only when context.U("") returns non-null; the
                        // body is written either way.
                        if (context.U("") != null) {
                            context.U("").sg("Content-Type", "application/xml");
                        }
                        context.b.n = ByteConverter.lX(gadget);
                    } else {
                        if (context.b.O != null && context.b.O.Equals("iqy")) {
                            // The format is appended to the web query URL. It changes to '@html-x'
                            // when PathResolver.j("ex_non_rss", context.b) is true.
                            string format = "@html";
                            if (PathResolver.j("ex_non_rss", context.b)) {
                                format = "@html-x";
                            }
                            string workbook = this.BuildExcelQuery(context.k(), format);
                            if (context.U("") != null) {
                                context.U("").sg("Content-Type", "application/vnd.ms-excel");
                                // The file name is the display name plus '.xml', matching the XML
                                // workbook body.
                                context.U("").sg("Content-Disposition", "attachment; filename=" + this.GetDisplayName() + ".xml");
                            }
                            context.b.n = ByteConverter.lX(workbook);
                        } else {
                            if (context.b.O != null && context.b.O.Equals("infoxml")) {
                                string xml = this.BuildInfoXml();
                                context.b.n = ByteConverter.lX(xml);
                            } else {
                                if (context.b.O != null && context.b.O.Equals("info-j")) {
                                    context.U("").sg("Content-Type", "application/json;charset=utf-8");
                                    string json = this.BuildInfoJson();
                                    context.b.n = ByteConverter.lX(json);
                                } else {
                                    if (context.b.O != null && context.b.O.Equals("phoneinfo")) {
                                        string html = this.BuildPhoneForm();
                                        context.b.n = ByteConverter.lX(html);
                                    } else {
                                        // Default branch: title and description fall back when
                                        // they are null or empty. For example, an operation named
                                        // 'orders' with no description gets 'Usage information for
                                        // the operation orders.'.
                                        string title = "";
                                        string description = "";
                                        if (this.Title == null || this.Title.Equals("")) {
                                            title = this.GetDisplayName();
                                        } else {
                                            title = this.Title;
                                        }
                                        if (this.Description == null || this.Description.Equals("")) {
                                            description = "Usage information for the operation " + this.GetDisplayName() + ".";
                                        } else {
                                            description = this.Description;
                                        }
                                        // Overrides any description with the three
                                        // NoMetaInfoMessages sentences, each followed by a space.
                                        if (this.HasNoMetaInfo) {
                                            description = "";
                                            for (int i = 0; i < NoMetaInfoMessages.Length; i++) {
                                                description = description + NoMetaInfoMessages[i] + " ";
                                            }
                                        }
                                        // The item gets the operation-level fields whatever
                                        // InfoKind is; only the rows below depend on the mode.
                                        ResultRecord item = context.e();
                                        item.sg("rss:title", title);
                                        item.sg("rss:description", description);
                                        item.sg("info:methods", this.Methods);
                                        item.sg("info:keywords", this.Keywords);
                                        item.sg("info:url", this.Url);
                                        item.sg("info:treatas", this.TreatAs);
                                        item.sg("info:properties", this.Properties);
                                        item.sg("info:connection", this.Connection);
                                        item.sg("info:restrictuser", this.RestrictUser);
                                        item.sg("info:restrictrole", this.RestrictRole);
                                        // A single row object is reused for every listed entry.
                                        // Each loop calls row.hg("*") before filling it again and
                                        // hands the row to context.wd.
                                        ResultRecord row = context.H();
                                        row.sv("info", "http://www.fabrikam.example/ns?RsbOps/v2/info");
                                        // The summary row, including the OtherMetadata entries as
                                        // 'other:' fields, is sent only in ModeFull, which is
                                        // InfoKind 0.
                                        if (this.InfoKind == ModeFull) {
                                            row.sg("info:type", "summary");
                                            row.sg("info:name", title);
                                            row.sg("info:title", title);
                                            row.sg("info:description", description);
                                            row.sg("info:methods", this.Methods);
                                            row.sg("info:keywords", this.Keywords);
                                            row.sg("info:url", this.Url);
                                            row.sg("info:treatas", this.TreatAs);
                                            row.sg("info:properties", this.Properties);
                                            row.sg("info:connection", this.Connection);
                                            row.sg("info:restrictuser", this.RestrictUser);
                                            row.sg("info:restrictrole", this.RestrictRole);
                                            IValueHolder keys = this.OtherMetadata.H();
                                            while (keys.YK()) {
                                                string key = (string)keys.Yg();
                                                string value = (string)this.OtherMetadata.S((object)key);
                                                row.sg("other:" + key, value);
                                            }
                                            context.wd(row);
                                        }
                                        NodeList dataNames = new NodeList();
                                        // Data attributes are listed whenever there are any,
                                        // whatever InfoKind is. Each listed name goes into
                                        // dataNames so that an input with the same name is not
                                        // listed a second time.
                                        if (this.Attributes.n() != 0) {
                                            for (int i = 0; i < this.Attributes.n(); i++) {
                                                // row.hg("*") runs even when PathResolver.Bi then
                                                // rejects the name; only accepted entries reach
                                                // context.wd.
                                                row.hg("*");
                                                DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                                                if (PathResolver.Bi(attr.e, this.Wildcard)) {
                                                    row.sg("info:type", "data");
                                                    row.sg("info:name", attr.e);
                                                    dataNames.Add((object)attr.e);
                                                    row.sg("info:datatype", attr.M);
                                                    row.sg("info:description", attr.i);
                                                    row.sg("info:required", attr.n ? "true" : "false");
                                                    // string.Concat of a bool yields 'True' or 'False',
                                                    // unlike info:required, which uses lowercase 'true'
                                                    // or 'false'.
                                                    row.sg("info:iskey", string.Concat(new object[]
                                                    {
                                                        attr.m
                                                    }));
                                                    row.sg("info:isreadonly", string.Concat(new object[]
                                                    {
                                                        attr.g
                                                    }));
                                                    row.sg("info:normalized", string.Concat(new object[]
                                                    {
                                                        attr.r
                                                    }));
                                                    row.sg("info:isnullable", string.Concat(new object[]
                                                    {
                                                        attr.H
                                                    }));
                                                    row.sg("info:properties", attr.o);
                                                    row.sg("info:columnsize", attr.K);
                                                    row.sg("info:precision", attr.X);
                                                    row.sg("info:other", attr.W);
                                                    row.sg("info:alias", attr.D);
                                                    row.sg("info:scale", attr.P);
                                                    row.sg("info:references", attr.Q);
                                                    row.sg("info:relationships", attr.S);
                                                    // info:value is set only when the allowed-values
                                                    // list exists and its n() is positive.
                                                    if (attr.dfy != null && attr.dfy.n() > 0) {
                                                        row.sK("info:value", attr.dfy);
                                                    }
                                                    // info:default is always written, explicitly as null
                                                    // when no default was parsed, so no value survives
                                                    // from an earlier entry through the reused row.
                                                    if (attr.A != null) {
                                                        row.sg("info:default", attr.A);
                                                    } else {
                                                        row.sg("info:default", (string)null);
                                                    }
                                                    // Extra fields parsed with the 'other' prefix are
                                                    // echoed as 'other:' plus their key.
                                                    IValueHolder keys = attr.dfz.H();
                                                    while (keys.YK()) {
                                                        string key = (string)keys.Yg();
                                                        string value = (string)attr.dfz.S((object)key);
                                                        row.sg("other:" + key, value);
                                                    }
                                                    context.wd(row);
                                                }
                                            }
                                        }
                                        // Inputs are listed in ModeFull or ModeInput;
                                        // ModeAttribute has the same value 1, so it selects this
                                        // branch too.
                                        if (this.InfoKind == ModeFull || this.InfoKind == ModeInput) {
                                            for (int i = 0; i < this.Inputs.n(); i++) {
                                                row.hg("*");
                                                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                                                if (PathResolver.Bi(input.e, this.Wildcard) && !dataNames.Contains((object)input.e)) {
                                                    row.sg("info:type", "input");
                                                    row.sg("info:name", input.e);
                                                    row.sg("info:datatype", input.M);
                                                    row.sg("info:description", input.i);
                                                    row.sg("info:required", input.n ? "true" : "false");
                                                    row.sg("info:group", (input.f != null) ? input.f : "");
                                                    row.sg("info:source", input.h);
                                                    row.sg("info:style", input.N);
                                                    row.sg("info:other", input.W);
                                                    row.sg("info:alias", input.D);
                                                    if (input.dfy != null && input.dfy.n() > 0) {
                                                        row.sK("info:value", input.dfy);
                                                    }
                                                    if (input.A != null) {
                                                        row.sg("info:default", input.A);
                                                    } else {
                                                        row.sg("info:default", (string)null);
                                                    }
                                                    IValueHolder keys = input.dfz.H();
                                                    while (keys.YK()) {
                                                        string key = (string)keys.Yg();
                                                        string value = (string)input.dfz.S((object)key);
                                                        row.sg("other:" + key, value);
                                                    }
                                                    context.wd(row);
                                                }
                                            }
                                        }
                                        // Namespaces and outputs are listed only in the
                                        // input/output view, that is, when there are no data
                                        // attributes.
                                        if (this.Attributes.n() == 0) {
                                            if (this.InfoKind == ModeFull || this.InfoKind == ModeNamespace) {
                                                // One namespace row per index, reading the prefix
                                                // and the URI at the same position of the two
                                                // parallel lists.
                                                for (int i = 0; i < this.NamespacePrefixes.n(); i++) {
                                                    row.hg("*");
                                                    string prefix = (string)this.NamespacePrefixes.i(i);
                                                    string uri = (string)this.NamespaceUris.i(i);
                                                    row.sg("info:prefix", prefix);
                                                    row.sg("info:namespace", uri);
                                                    row.sg("info:type", "namespace");
                                                    context.wd(row);
                                                }
                                            }
                                            if (this.InfoKind == ModeFull || this.InfoKind == ModeOutput) {
                                                for (int i = 0; i < this.Outputs.n(); i++) {
                                                    int separator = 0;
                                                    row.hg("*");
                                                    DataAttribute output = (DataAttribute)this.Outputs.i(i);
                                                    if (PathResolver.Bi(output.e, this.Wildcard)) {
                                                        string prefix = "";
                                                        string localName = output.e;
                                                        // A prefix written in the output name wins;
                                                        // otherwise the first declared namespace prefix is
                                                        // used. For example, 'geo:lat' gives prefix 'geo'
                                                        // and local name 'lat'. A plain 'lat' with prefixes
                                                        // [x, y] is listed as 'x:lat', and with no prefixes
                                                        // it stays 'lat'.
                                                        if ((separator = localName.IndexOf(':')) != -1) {
                                                            prefix = TextUtil.t(localName, 0, separator);
                                                            localName = TextUtil.M(localName, separator + 1);
                                                        } else {
                                                            if (this.NamespacePrefixes.n() > 0) {
                                                                prefix = (string)this.NamespacePrefixes.i(0);
                                                            }
                                                        }
                                                        row.sg("info:type", "output");
                                                        row.sg("info:name", ((prefix.Length == 0) ? "" : (prefix + ":")) + localName);
                                                        row.sg("info:datatype", output.M);
                                                        row.sg("info:description", output.i);
                                                        row.sg("info:columnsize", output.K);
                                                        row.sg("info:precision", output.X);
                                                        row.sg("info:other", output.W);
                                                        row.sg("info:alias", output.D);
                                                        // info:ns is the URI paired with the matching
                                                        // prefix, and an unmatched prefix gets a fixed
                                                        // anonymous namespace. When PathResolver.n(prefix)
                                                        // is true, no info:ns field is set.
                                                        if (!PathResolver.n(prefix)) {
                                                            int j;
                                                            for (j = 0; j < this.NamespacePrefixes.n(); j++) {
                                                                if (prefix.Equals((string)this.NamespacePrefixes.i(j))) {
                                                                    row.sg("info:ns", (string)this.NamespaceUris.i(j));
                                                                    break;
                                                                }
                                                            }
                                                            // j reaches the prefix count only when the loop ran
                                                            // to the end without a break, meaning no declared
                                                            // prefix matched.
                                                            if (j == this.NamespacePrefixes.n()) {
                                                                row.sg("info:ns", "http://www.fabrikam.example/ns?RsbOps/v2/anonymous/");
                                                            }
                                                        }
                                                        IValueHolder keys = output.dfz.H();
                                                        while (keys.YK()) {
                                                            string key = (string)keys.Yg();
                                                            string value = (string)output.dfz.S((object)key);
                                                            row.sg("other:" + key, value);
                                                        }
                                                        context.wd(row);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private string BuildGadgetXml() {
            string height = "600";
            string width = "800";
            string author = "Fabrikam Gadget Generator";
            string authorEmail = "info@fabrikam.example";
            string scrolling = "true";
            string icon = "http://fabrikam.example/favicon.ico";
            string titleUrl = "http://www.fabrikam.example";
            string xml = "";
            string contentUrl = PathResolver.e();
            contentUrl += "?@igoogle";
            xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            xml += "\n\t<Module>";
            // Title is used as it stands, with no display-name fallback, so an untitled operation
            // yields title="".
            xml = xml + "\n\t\t<ModulePrefs title=\"" + this.Title + "\"";
            xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
            xml = xml + "\n\t\t\t height=\"" + height + "\"";
            xml = xml + "\n\t\t\t width=\"" + width + "\"";
            xml = xml + "\n\t\t\t author=\"" + author + "\"";
            xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
            xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
            xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
            xml += "\n\t\t</ModulePrefs>";
            for (int i = 0; i < this.Inputs.n(); i++) {
                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                // Each input becomes a UserPref named by its name field with its description as
                // display_name. required is 'true' only when the req flag is set, and a null
                // default concatenates as an empty string.
                string dataType = "string";
                string required = "false";
                string enumValues = "";
                if (input.n) {
                    required = "true";
                }
                // A non-empty allowed-values list switches the datatype to enum and adds one
                // EnumValue child per entry.
                if (input.dfy != null && input.dfy.n() > 0) {
                    for (int j = 0; j < input.dfy.n(); j++) {
                        enumValues = string.Concat(new object[]
                        {
                            enumValues, 
                            "\n\t\t\t<EnumValue value=\"", 
                            input.dfy.i(j), 
                            "\"/>"
                        });
                    }
                    dataType = "enum";
                }
                xml += string.Concat(new string[]
                {
                    "\n\t\t<UserPref name=\"", 
                    input.e, 
                    "\" display_name=\"", 
                    input.i, 
                    "\""
                });
                xml = xml + " datatype=\"" + dataType + "\"";
                xml = xml + " default_value=\"" + input.A + "\"";
                xml = xml + " required=\"" + required;
                // With enum values the element gets children and a closing tag; otherwise it is
                // self-closed.
                if (enumValues.Length > 0) {
                    xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
                } else {
                    xml += "\"/>";
                }
            }
            xml = string.Concat(new string[]
            {
                xml, 
                "\n\t\t<Content preferred_width=\"", 
                width, 
                "\" preferred_height=\"", 
                height, 
                "\" type=\"url\" href=\"", 
                contentUrl, 
                "\"/>"
            });
            xml += "\n\t</Module>";
            return xml;
        }

        /// <summary>
        /// Ignored: metadata is gathered only in WriteTextEntry.
        /// </summary>
        public void WriteLineText(string text) {
        }

        public void WriteHeaderText(string text) {
        }

        /// <summary>
        /// Callback for one parsed element. It reads the attributes of document.dxy and, by
        /// elementName, updates the info fields or builds a new input, attr, ns or output entry.
        /// Local names are lowercased and tested in a fixed order where the first match wins,
        /// mostly by prefix, so 'description' and 'desc' both set the description. Unknown elements
        /// and attributes are ignored.
        /// </summary>
        public void WriteTextEntry(string text, string elementName, string qualifiedName, bool isEmpty) {
            NavigatorNode node = this.document.dxy;
            // Attributes of the info element set operation-level fields; nothing is added to any
            // list in this branch.
            if (elementName.Equals("info")) {
                for (int i = 0; i < node.Attributes.n(); i++) {
                    QualifiedAttribute attribute = (QualifiedAttribute)node.Attributes.i(i);
                    string name = attribute.GetLocalName().ToLower();
                    string value = attribute.GetValue();
                    if (name.StartsWith("desc")) {
                        this.Description = value;
                    } else {
                        if (name.StartsWith("url")) {
                            this.Url = value;
                        } else {
                            if (name.StartsWith("title")) {
                                this.Title = value;
                            } else {
                                if (name.StartsWith("style")) {
                                    this.Style = value;
                                } else {
                                    if (name.Equals("link")) {
                                        this.Link = value;
                                    } else {
                                        if (TextUtil.e(name, "strict")) {
                                            // Only a case-insensitive 'true' sets Strict; any
                                            // other text, 'yes' or '1' included, clears it.
                                            this.Strict = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                        } else {
                                            if (TextUtil.e(name, "treatas")) {
                                                this.TreatAs = value;
                                            } else {
                                                if (TextUtil.e(name, "keywords")) {
                                                    this.Keywords = value;
                                                } else {
                                                    if (name.StartsWith("prop")) {
                                                        this.Properties = value;
                                                    } else {
                                                        if (TextUtil.e(name, "validate")) {
                                                            this.Validation = value.ToLower().Equals("true") ? 1 : 0;
                                                        } else {
                                                            if (TextUtil.e(name, "compileoptions")) {
                                                                // Each compileoptions attribute replaces the whole
                                                                // option map rather than merging with an earlier
                                                                // one.
                                                                this.compileOptions = this.ParseCompileOptions(value);
                                                            } else {
                                                                if (TextUtil.e(name, "connection")) {
                                                                    this.Connection = value;
                                                                } else {
                                                                    if (TextUtil.e(name, "restrictuser")) {
                                                                        this.RestrictUser = value;
                                                                    } else {
                                                                        if (TextUtil.e(name, "restrictrole")) {
                                                                            this.RestrictRole = value;
                                                                        } else {
                                                                            // Unmatched info attributes are kept only when their
                                                                            // prefix is exactly 'other'. This prefix is not
                                                                            // lowercased here, unlike in the input, attr and
                                                                            // output branches.
                                                                            if (attribute.GetPrefix().Equals("other")) {
                                                                                this.OtherMetadata.S((object)name, (object)value);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                if (elementName.Equals("input")) {
                    // A new entry per input element. The 'other' prefix is tested before any name,
                    // so other:desc goes to the extra map, not to the description.
                    DataAttribute input = new DataAttribute();
                    for (int i = 0; i < node.Attributes.n(); i++) {
                        QualifiedAttribute attribute = (QualifiedAttribute)node.Attributes.i(i);
                        string name = attribute.GetLocalName().ToLower();
                        string value = attribute.GetValue();
                        string prefix = attribute.GetPrefix().ToLower();
                        if (prefix.Equals("other")) {
                            input.dfz.S((object)name, (object)value);
                        } else {
                            if (name.StartsWith("desc")) {
                                input.i = value;
                            } else {
                                if (name.StartsWith("nam")) {
                                    // The 'nam' prefix accepts 'name' and also longer names such
                                    // as 'names'; output elements, by contrast, require exactly
                                    // 'name'.
                                    input.e = value;
                                } else {
                                    if (name.StartsWith("req")) {
                                        // Only a case-insensitive 'true' marks the input required;
                                        // any other value leaves it optional.
                                        input.n = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                    } else {
                                        if (name.StartsWith("def")) {
                                            input.A = value;
                                        } else {
                                            if (name.StartsWith("type")) {
                                                input.M = value;
                                            } else {
                                                if (name.StartsWith("value")) {
                                                    // The values attribute is passed to PathResolver.Bf
                                                    // with a comma. Each resulting entry is then trimmed
                                                    // with Trim() and handed back to dfy.a with its
                                                    // index, so allowed values later compare without
                                                    // surrounding spaces.
                                                    input.dfy = PathResolver.Bf(value, ",");
                                                    for (int j = 0; j < input.dfy.n(); j++) {
                                                        string entry = (string)input.dfy.i(j);
                                                        input.dfy.a(entry.Trim(), j);
                                                    }
                                                } else {
                                                    if (name.StartsWith("style")) {
                                                        input.N = value;
                                                    } else {
                                                        if (name.Equals("source") || name.Equals("src")) {
                                                            // The raw source is replaced by spec.C when
                                                            // PathResolver.wV accepts it with neither w nor k
                                                            // set; otherwise source becomes null. A null source
                                                            // makes CollectInputs skip the source lookup for
                                                            // this input.
                                                            input.h = value;
                                                            AttributeSpec spec = PathResolver.wV(input.h);
                                                            if (spec != null && !spec.w && !spec.k) {
                                                                input.h = spec.C;
                                                            } else {
                                                                input.h = null;
                                                            }
                                                        } else {
                                                            if (name.Equals("group")) {
                                                                input.f = value;
                                                            } else {
                                                                if (name.StartsWith("key")) {
                                                                    input.m = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                                                } else {
                                                                    if (name.StartsWith("prop")) {
                                                                        input.o = value;
                                                                    } else {
                                                                        if (name.StartsWith("other")) {
                                                                            input.W = value;
                                                                        } else {
                                                                            if (name.StartsWith("alias")) {
                                                                                input.D = value;
                                                                            } else {
                                                                                if (name.StartsWith("validate")) {
                                                                                    // validate stores 1 for 'true' and 0 for anything
                                                                                    // else. Without the attribute the field keeps the
                                                                                    // value DataAttribute starts with, and
                                                                                    // IsValidationEnabled treats -1 as 'use
                                                                                    // DefaultValidate'.
                                                                                    input.E = value.ToLower().Equals("true") ? 1 : 0;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The finished entry is passed to Inputs.t only after all its attributes are
                    // read.
                    this.Inputs.t(input);
                } else {
                    if (elementName.Equals("attr")) {
                        DataAttribute attr = new DataAttribute();
                        // Tracks whether isnullable was given explicitly, so it wins over the
                        // key-derived default in either attribute order. For example, key='true'
                        // then isnullable='true' ends nullable. isnullable='true' then key='true'
                        // also ends nullable, while key='true' alone ends not nullable.
                        bool nullableSet = false;
                        for (int i = 0; i < node.Attributes.n(); i++) {
                            QualifiedAttribute attribute = (QualifiedAttribute)node.Attributes.i(i);
                            string name = attribute.GetLocalName().ToLower();
                            string prefix = attribute.GetPrefix().ToLower();
                            string value = attribute.GetValue();
                            if (prefix.Equals("other")) {
                                attr.dfz.S((object)name, (object)value);
                            } else {
                                if (name.StartsWith("desc")) {
                                    attr.i = value;
                                } else {
                                    if (name.StartsWith("nam")) {
                                        attr.e = value;
                                    } else {
                                        if (name.StartsWith("style")) {
                                            attr.N = value;
                                        } else {
                                            if (name.StartsWith("req")) {
                                                attr.n = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                            } else {
                                                if (name.StartsWith("def")) {
                                                    attr.A = value;
                                                } else {
                                                    if (name.StartsWith("type")) {
                                                        attr.M = value;
                                                    } else {
                                                        if (name.StartsWith("value")) {
                                                            attr.dfy = PathResolver.Bf(value, ",");
                                                            for (int j = 0; j < attr.dfy.n(); j++) {
                                                                string entry = (string)attr.dfy.i(j);
                                                                attr.dfy.a(entry.Trim(), j);
                                                            }
                                                        } else {
                                                            if (name.StartsWith("key")) {
                                                                // Keys default to not nullable and non-keys to
                                                                // nullable, unless isnullable was already seen.
                                                                attr.m = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                                                if (!nullableSet) {
                                                                    if (attr.m) {
                                                                        attr.H = false;
                                                                    } else {
                                                                        attr.H = true;
                                                                    }
                                                                }
                                                            } else {
                                                                if (name.StartsWith("readonly")) {
                                                                    attr.g = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                                                } else {
                                                                    if (name.StartsWith("normalized")) {
                                                                        attr.r = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                                                    } else {
                                                                        if (name.StartsWith("isnullable")) {
                                                                            attr.H = (value.ToLower().Equals("true") ? 1 : 0) != 0;
                                                                            nullableSet = true;
                                                                        } else {
                                                                            if (name.StartsWith("prop")) {
                                                                                attr.o = value;
                                                                            } else {
                                                                                if (TextUtil.e(name, "columnsize")) {
                                                                                    attr.K = value;
                                                                                } else {
                                                                                    if (TextUtil.e(name, "precision")) {
                                                                                        attr.X = value;
                                                                                    } else {
                                                                                        // decimaldigits, numericscale and scale all set the
                                                                                        // same scale field.
                                                                                        if (TextUtil.e(name, "decimaldigits") || TextUtil.e(name, "numericscale") || TextUtil.e(name, "scale")) {
                                                                                            attr.P = value;
                                                                                        } else {
                                                                                            if (name.StartsWith("other")) {
                                                                                                attr.W = value;
                                                                                            } else {
                                                                                                if (name.StartsWith("alias")) {
                                                                                                    attr.D = value;
                                                                                                } else {
                                                                                                    if (name.StartsWith("reference")) {
                                                                                                        attr.Q = value;
                                                                                                    } else {
                                                                                                        if (name.StartsWith("validate")) {
                                                                                                            attr.E = value.ToLower().Equals("true") ? 1 : 0;
                                                                                                        } else {
                                                                                                            if (name.StartsWith("relationships")) {
                                                                                                                attr.S = value;
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        this.Attributes.t(attr);
                    } else {
                        // Namespace declarations: 'pref*' sets the prefix and 'name*' the URI;
                        // other attributes are ignored.
                        if (elementName.Equals("ns")) {
                            NamespaceEntry entry = new NamespaceEntry();
                            for (int i = 0; i < node.Attributes.n(); i++) {
                                QualifiedAttribute attribute = (QualifiedAttribute)node.Attributes.i(i);
                                string name = attribute.GetLocalName().ToLower();
                                string value = attribute.GetValue();
                                if (name.StartsWith("pref")) {
                                    entry.x = value;
                                } else {
                                    if (name.StartsWith("name")) {
                                        entry.W = value;
                                    }
                                }
                            }
                            // entry.y receives both values before the null check below.
                            entry.y(entry.x, entry.W);
                            // Only entries with a non-null prefix are recorded. The prefix and URI
                            // go to their lists in the same step, keeping indexes aligned, so an
                            // ns element without a pref attribute is dropped entirely.
                            if (entry.x != null) {
                                this.NamespacePrefixes.t(entry.x);
                                this.NamespaceUris.t(entry.W);
                            }
                        } else {
                            // Output entries accept fewer attributes than inputs: there is no
                            // required flag, default, values, key or validate.
                            if (elementName.Equals("output")) {
                                DataAttribute output = new DataAttribute();
                                for (int i = 0; i < node.Attributes.n(); i++) {
                                    QualifiedAttribute attribute = (QualifiedAttribute)node.Attributes.i(i);
                                    string name = attribute.GetLocalName().ToLower();
                                    string prefix = attribute.GetPrefix().ToLower();
                                    string value = attribute.GetValue();
                                    if (prefix.Equals("other")) {
                                        output.dfz.S((object)name, (object)value);
                                    } else {
                                        if (name.StartsWith("desc")) {
                                            output.i = value;
                                        } else {
                                            if (name.Equals("name")) {
                                                output.e = value;
                                            } else {
                                                if (name.StartsWith("type")) {
                                                    output.M = value;
                                                } else {
                                                    if (name.Equals("group")) {
                                                        output.f = value;
                                                    } else {
                                                        if (TextUtil.e(name, "columnsize")) {
                                                            output.K = value;
                                                        } else {
                                                            if (TextUtil.e(name, "precision")) {
                                                                output.X = value;
                                                            } else {
                                                                if (name.StartsWith("other")) {
                                                                    output.W = value;
                                                                } else {
                                                                    if (name.StartsWith("alias")) {
                                                                        output.D = value;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                this.Outputs.t(output);
                            }
                        }
                    }
                }
            }
        }

        public void WriteFooterText(string text) {
        }

        public void WriteTextIndexed(int index, string text) {
        }

        public void WriteTextList(string text, string[] items) {
        }

        public void WriteTextRaw(string text) {
        }

        public void WriteTextBlock(string text) {
        }

        public void WriteTextTag(string text) {
        }

        public void WriteTextPair(string name, string value) {
        }

        /// <summary>
        /// Shares WriteTextEntry's parameters but is ignored like the other writer callbacks.
        /// </summary>
        public void WriteTextFlagged(string text, string elementName, string qualifiedName, bool isEmpty) {
        }

        public void WriteTextNamed(string name, string value) {
        }

        /// <summary>
        /// One usage-text block: the name and description, then optional allowed-values and default
        /// lines under an empty label. For example, name 'city' with description 'City' and values
        /// a and b gives ' city' padded to 20, ' : City', then a line ending ' Allowed Values : a,
        /// b'.
        /// </summary>
        private string FormatAttribute(DataAttribute attr) {
            string text = "";
            text = text + " " + this.FormatLabel(attr.e) + attr.i + "\n";
            if (attr.dfy != null && attr.dfy.n() > 0) {
                text = text + " " + this.FormatLabel("") + " Allowed Values : ";
                for (int i = 0; i < attr.dfy.n(); i++) {
                    if (i != 0) {
                        text += ", ";
                    }
                    text += (string)attr.dfy.i(i);
                }
                text += "\n";
            }
            if (attr.A != null) {
                text = text + " " + this.FormatLabel("");
                text = text + " Default : " + attr.A + "\n";
            }
            return text;
        }

        /// <summary>
        /// Left-aligns the label in 20 characters, then appends ' : '; longer labels are not cut.
        /// For example, 'Name' gives 'Name' followed by 16 spaces and ' : '. An empty label lines
        /// continuation text up under the value column.
        /// </summary>
        private string FormatLabel(string label) {
            string pattern = "{0,-20}";
            string result = string.Format(pattern, label) + " : ";
            return result;
        }

        public string GetDefaultPrefix() {
            return this.DefaultPrefix;
        }

        public string GetDescription() {
            return this.Description;
        }

        /// <summary>
        /// Builds the result record for a call on an attribute-based operation. Values come from
        /// posted body data first, then from the input record, and are checked against allowed
        /// values and validation. Data attributes are stored under spec.C, or under spec.t for
        /// list-valued ones, and CollectInputs then adds declared inputs. Paging keys are copied
        /// when context.a(8) holds, and rss fields are set on context.e().
        /// </summary>
        public ResultRecord BuildInputItem(ResultRecord input, ExecutionContext context) {
            ResultRecord item = context.e();
            // postData is the context's '_postdata' record, receiving n(true) before anything is
            // read from it.
            ResultRecord postData = context.n("_postdata");
            postData.n(true);
            // pathInfo is a fresh record here; its later reads are the odatapath: copies and the
            // _defaultVALUE fallback for a single key.
            ResultRecord pathInfo = new ResultRecord("pathinfo_item");
            if (PathResolver.BB(item.sN("odata:path", false), pathInfo)) {
                PathResolver.M("FormatAsEntry", context.b);
            }
            bool isJson = false;
            // The body is taken from odata:postdata, then atom:postdata, then json:postdata. Only
            // the last source sets isJson, so an odata or atom body is never treated as JSON.
            string body = item.sN("odata:postdata", false);
            if (body == null) {
                body = item.sN("atom:postdata", false);
            }
            if (body == null) {
                body = item.sN("json:postdata", false);
                isJson = (body != null);
            }
            if (body != null) {
                PathResolver.F(context, postData, body, isJson);
                PathResolver.yf(postData);
                PathResolver.M("FormatAsEntry", context.b);
            }
            ResultRecord result = new ResultRecord("info_item");
            NodeList keyNames = new NodeList();
            for (int i = 0; i < this.Attributes.n(); i++) {
                DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                // Spaces are removed from the name before the spec lookup; a null spec aborts the
                // whole call with a ConnectionException.
                AttributeSpec spec = PathResolver.wV(attr.e.Replace(" ", ""));
                if (spec == null) {
                    throw new ConnectionException(this.errorSource, "Info could not be processed. An invalid attribute name '" + attr.e + "' was used.");
                }
                // Key attributes are remembered by spec.C for the single-key _defaultVALUE
                // fallback after the loop.
                if (attr.m) {
                    keyNames.Add((object)spec.C);
                }
                if (!spec.w && !spec.k) {
                    string value;
                    // Lookup order for a scalar value: postData by alias (or by the name when
                    // PathResolver.n(alias) is true), then postData by spec.C, then by spec.t. The
                    // input record is consulted only afterwards, so posted data takes precedence
                    // over query values.
                    if ((value = postData.sN(PathResolver.n(attr.D) ? attr.e : attr.D, false)) == null) {
                        value = postData.sN(spec.C, false);
                    }
                    if (value == null) {
                        value = postData.sN(spec.t, false);
                    }
                    // Copies pathInfo's value for this attribute to the item as 'odatapath:' plus
                    // spec.C.
                    if (pathInfo.W(spec.C) != null) {
                        item.sK("odatapath:" + spec.C, pathInfo.W(spec.C));
                    }
                    int count;
                    // More than one input value for the attribute is rejected, even when postData
                    // already supplied a value.
                    if ((count = input.sw(spec.C, true)) > 1) {
                        throw new ConnectionException(this.errorSource, string.Concat(new string[]
                        {
                            "The data table ",
                            this.GetDisplayName(),
                            " expects a single value for the attribute '",
                            attr.e,
                            "'. More than one value was provided."
                        }));
                    }
                    if (value == null) {
                        value = input.W(spec.C);
                    }
                    if (value == null) {
                        value = input.W(spec.t);
                    }
                    if (value != null) {
                        // The allowed list grows only up to the match, but a miss runs the loop to
                        // the end, so the error lists every allowed value. For example, with
                        // values a, b and c, 'd' fails with 'a, b, c' while 'b' stops at index 1
                        // and passes.
                        if (attr.dfy != null && attr.dfy.n() > 0) {
                            int j;
                            string allowed = "";
                            for (j = 0; j < attr.dfy.n(); j++) {
                                if (j != 0) {
                                    allowed += ", ";
                                }
                                allowed += (string)attr.dfy.i(j);
                                if (value.Equals((string)attr.dfy.i(j))) {
                                    break;
                                }
                            }
                            if (j == attr.dfy.n()) {
                                throw new ConnectionException(this.errorSource, string.Concat(new string[]
                                {
                                    "The data table ",
                                    this.GetDisplayName(),
                                    " expects one of the following as a value for the attribute '",
                                    attr.e,
                                    "'. The eligible values are: ",
                                    allowed
                                }));
                            }
                        }
                        // The value check runs when either the operation's or the attribute's
                        // validation setting resolves to true.
                        if (this.IsValidationEnabled(this.Validation) || this.IsValidationEnabled(attr.E)) {
                            if (!IsSafeInput(value)) {
                                throw ErrorFactory.j(this.errorSource, "Invalid input for attribute {0} to operation {1}.", new object[]
                                {
                                    attr.e,
                                    this.GetDisplayName()
                                });
                            }
                        }
                    }
                    // The value is stored under spec.C even when it stayed null.
                    result.sK(spec.C, value);
                } else {
                    // List-valued attributes take all input values under spec.t and check each
                    // one; values from postData are not consulted here.
                    if (spec.w) {
                        NodeList values = input.ss(spec.t, true);
                        if (values != null) {
                            for (int j = 0; j < values.n(); j++) {
                                string value = (string)values.U(j);
                                if (attr.dfy != null && attr.dfy.n() > 0) {
                                    int k;
                                    string allowed = "";
                                    for (k = 0; k < attr.dfy.n(); k++) {
                                        if (k != 0) {
                                            allowed += ", ";
                                        }
                                        allowed += (string)attr.dfy.i(k);
                                        if (value.Equals((string)attr.dfy.i(k))) {
                                            break;
                                        }
                                    }
                                    if (k == attr.dfy.n()) {
                                        throw new ConnectionException(this.errorSource, string.Concat(new string[]
                                        {
                                            "The operation ",
                                            this.GetDisplayName(),
                                            " expects one of the following as a value for the attribute '",
                                            attr.e,
                                            "'. The eligible values are: ",
                                            allowed
                                        }));
                                    }
                                }
                                if (this.IsValidationEnabled(this.Validation) || this.IsValidationEnabled(attr.E)) {
                                    if (!IsSafeInput(value)) {
                                        throw ErrorFactory.j(this.errorSource, "Invalid input for attribute {0} to operation {1}.", new object[]
                                        {
                                            attr.e,
                                            this.GetDisplayName()
                                        });
                                    }
                                }
                            }
                        }
                        result.sK(spec.t, values);
                    } else {
                        // Reached when spec.k is set, which this method does not support for data
                        // attributes.
                        throw new ConnectionException(this.errorSource, "Info could not be processed. An invalid attribute name '" + attr.e + "' was used.");
                    }
                }
            }
            // With exactly one key attribute that got no value, pathInfo's _defaultVALUE is used
            // as that key's odatapath value. For example, a single key 'id' without a value and a
            // _defaultVALUE of 42 yields odatapath:id = 42.
            if (keyNames.n() == 1 && result.W((string)keyNames.i(0)) == null && pathInfo.sN("_defaultVALUE", false) != null) {
                item.sK("odatapath:" + keyNames.i(0), pathInfo.sN("_defaultVALUE", false));
            }
            // A null source disables the source-based lookup for inputs here, so each input comes
            // only from the input record or its default.
            this.CollectInputs(context, result, input, null);
            if (context.a(8)) {
                string nextKey = "rows@next";
                // The paging markers are copied only when the input has them and the result does
                // not already hold them.
                string next = input.sN(nextKey, true);
                if (next != null && result.sN(nextKey, false) == null) {
                    result.sK(nextKey, next);
                }
                string iteratorKey = "iterator@key";
                string iterator = input.sN(iteratorKey, true);
                if (iterator != null && result.sN(iteratorKey, false) == null) {
                    result.sK(iteratorKey, iterator);
                }
            }
            item.sK("_opname", this.GetDisplayName());
            if (this.Title.Length > 0) {
                item.sg("rss:title", this.Title);
            } else {
                item.sg("rss:title", this.GetDisplayName());
            }
            item.sg("rss:description", this.Description);
            // rss:link is set only when item.L("rss:link") is 0, so a link already on the item is
            // kept.
            if (item.L("rss:link") == 0) {
                if (this.Link.Length > 0) {
                    item.sg("rss:link", this.Link);
                } else {
                    // Fallback link to the HTML view of the operation, used when Link is empty.
                    string link = PathResolver.e() + "?@html";
                    if (link.Length > 0) {
                        item.sg("rss:link", link);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks every declared input and writes accepted values into result. There are three
        /// cases: scalar inputs (neither spec.w nor spec.k), list inputs (spec.w) and name-matched
        /// inputs (otherwise). For scalars the order is one explicit value, then the source lookup,
        /// then the default. A required input with nothing found throws.
        /// </summary>
        private void CollectInputs(ExecutionContext context, ResultRecord result, ResultRecord input, string source) {
            for (int i = 0; i < this.Inputs.n(); i++) {
                DataAttribute attr = (DataAttribute)this.Inputs.i(i);
                // Spaces are stripped before the spec lookup, as in BuildInputItem; a null spec
                // stops processing with an error naming the original name.
                string name = attr.e.Replace(" ", "");
                AttributeSpec spec = PathResolver.wV(name);
                if (spec == null) {
                    throw ErrorFactory.j(this.errorSource, "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[]
                    {
                        attr.e
                    });
                }
                string value = null;
                string allowed;
                if (!spec.w && !spec.k) {
                    bool found = false;
                    // Exactly one value is taken as given; zero values fall through to the source
                    // and default lookups, and more than one value throws.
                    int count = input.sw(spec.t, true);
                    if (count == 1) {
                        found = true;
                        value = input.W(spec.t);
                        if (attr.dfy != null && attr.dfy.n() > 0) {
                            int j;
                            allowed = "";
                            for (j = 0; j < attr.dfy.n(); j++) {
                                if (j != 0) {
                                    allowed += ", ";
                                }
                                allowed += (string)attr.dfy.i(j);
                                if (value.Equals((string)attr.dfy.i(j))) {
                                    break;
                                }
                            }
                            if (j == attr.dfy.n()) {
                                throw ErrorFactory.j(this.errorSource, "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[]
                                {
                                    this.GetDisplayName(),
                                    attr.e,
                                    allowed
                                });
                            }
                        }
                        if (this.IsValidationEnabled(this.Validation) || this.IsValidationEnabled(attr.E)) {
                            if (!IsSafeInput(value)) {
                                throw ErrorFactory.j(this.errorSource, "Invalid input for attribute {0} to operation {1}.", new object[]
                                {
                                    attr.e,
                                    this.GetDisplayName()
                                });
                            }
                        }
                    } else {
                        if (count > 1) {
                            throw ErrorFactory.j(this.errorSource, "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[]
                            {
                                this.GetDisplayName(),
                                attr.e
                            });
                        }
                    }
                    // The source lookup runs only when no value was found, the input has a source,
                    // and a source string was passed in. BuildOperationItem passes context.b.U;
                    // BuildInputItem passes null.
                    if (!found && !PathResolver.n(attr.h)) {
                        string resolved = null;
                        if (source != null) {
                            ValueResolver resolver = new ValueResolver(source);
                            resolved = resolver.U(attr.h);
                        }
                        if (resolved != null) {
                            value = resolved;
                            found = true;
                        }
                    }
                    // A default is used even when it is an empty string, because only null counts
                    // as missing here.
                    if (!found && attr.A != null) {
                        value = attr.A;
                        found = true;
                    }
                    // A required input fails only when neither an explicit value, a source result
                    // nor a default produced one.
                    if (attr.n && !found) {
                        throw ErrorFactory.j(this.errorSource, "The attribute {0} is required by {1}.", new object[]
                        {
                            attr.e,
                            this.GetDisplayName()
                        });
                    }
                    // Inputs that ended without a value are left out of result entirely rather
                    // than stored as null.
                    if (found) {
                        result.sK(spec.t, value);
                    }
                } else {
                    if (spec.w) {
                        NodeList values = input.ss(spec.t, true);
                        // A required list input fails when it has no values list or n() returns
                        // zero.
                        if (attr.n && (values == null || values.n() == 0)) {
                            throw ErrorFactory.j(this.errorSource, "The attribute {0} is required by {1}.", new object[]
                            {
                                attr.e,
                                this.GetDisplayName()
                            });
                        }
                        if (values != null) {
                            for (int j = 0; j < values.n(); j++) {
                                value = (string)values.U(j);
                                if (attr.dfy != null && attr.dfy.n() > 0) {
                                    int k;
                                    allowed = "";
                                    for (k = 0; k < attr.dfy.n(); k++) {
                                        if (k != 0) {
                                            allowed += ", ";
                                        }
                                        allowed += (string)attr.dfy.i(k);
                                        if (value.Equals((string)attr.dfy.i(k))) {
                                            break;
                                        }
                                    }
                                    if (k == attr.dfy.n()) {
                                        throw ErrorFactory.j(this.errorSource, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[]
                                        {
                                            this.GetDisplayName(),
                                            attr.e,
                                            allowed
                                        });
                                    }
                                }
                                if (this.IsValidationEnabled(this.Validation) || this.IsValidationEnabled(attr.E)) {
                                    if (!IsSafeInput(value)) {
                                        throw ErrorFactory.j(this.errorSource, "Invalid input for attribute {0} to operation {1}.", new object[]
                                        {
                                            attr.e,
                                            this.GetDisplayName()
                                        });
                                    }
                                }
                            }
                        }
                        // The list is stored under spec.t even when it is null.
                        result.sK(spec.t, values);
                    } else {
                        // Here the input name acts as a pattern: input.sb returns matching names,
                        // and each match is checked and stored under its own name. A required
                        // input needs at least one match.
                        NodeList matches = input.sb(attr.e, true);
                        if (attr.n && matches.n() == 0) {
                            throw ErrorFactory.j(this.errorSource, "At least one attribute matching {0} is required to call the operation {1}.", new object[]
                            {
                                attr.e,
                                this.GetDisplayName()
                            });
                        }
                        for (int j = 0; j < matches.n(); j++) {
                            string matchName = (string)matches.i(j);
                            NodeList values = input.ss(matchName, true);
                            if (values != null) {
                                for (int k = 0; k < values.n(); k++) {
                                    value = (string)values.U(k);
                                    if (attr.dfy != null && attr.dfy.n() > 0) {
                                        int m;
                                        allowed = "";
                                        for (m = 0; m < attr.dfy.n(); m++) {
                                            // This branch builds the allowed list with a newline
                                            // after each entry, where the other branches use ', '
                                            // between entries.
                                            allowed = allowed + (string)attr.dfy.i(m) + "\n";
                                            if (value.Equals((string)attr.dfy.i(m))) {
                                                break;
                                            }
                                        }
                                        if (m == attr.dfy.n()) {
                                            throw ErrorFactory.j(this.errorSource, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[]
                                            {
                                                this.GetDisplayName(),
                                                attr.e,
                                                allowed
                                            });
                                        }
                                    }
                                    if (this.IsValidationEnabled(this.Validation) || this.IsValidationEnabled(attr.E)) {
                                        if (!IsSafeInput(value)) {
                                            // The error names the matched name rather than the
                                            // declared pattern.
                                            throw ErrorFactory.j(this.errorSource, "Invalid input for attribute {0} to operation {1}.", new object[]
                                            {
                                                matchName,
                                                this.GetDisplayName()
                                            });
                                        }
                                    }
                                }
                            }
                            result.sK(matchName, values);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the result record for a call on an input/output operation. CollectInputs gathers
        /// values with context.b.U as the source, and the rss fields are set on context.e(). Each
        /// declared namespace is then registered on context.H(). DefaultPrefix is set as a side
        /// effect, so GetDefaultPrefix is only meaningful after this call.
        /// </summary>
        public ResultRecord BuildOperationItem(ResultRecord input, ExecutionContext context) {
            ResultRecord namespaces = context.H();
            ResultRecord item = context.e();
            string source = context.b.U;
            ResultRecord result = new ResultRecord("info_item");
            this.CollectInputs(context, result, input, source);
            item.sK("_opname", this.GetDisplayName());
            if (this.Title.Length > 0) {
                item.sg("rss:title", this.Title);
            } else {
                item.sg("rss:title", this.GetDisplayName());
            }
            item.sg("rss:description", this.Description);
            if (item.L("rss:link") == 0) {
                if (this.Link.Length > 0) {
                    item.sg("rss:link", this.Link);
                } else {
                    string link = PathResolver.e() + "?@html";
                    if (link.Length > 0) {
                        item.sg("rss:link", link);
                    }
                }
            }
            // rss:treatas is added only when the item lacks it and the script set TreatAs.
            if (item.L("rss:treatas") == 0 && this.TreatAs != null) {
                item.sg("rss:treatas", this.TreatAs);
            }
            // Registers namespaces from last to first, so index 0 is handled last; it is also
            // passed to namespaces.H and stored in DefaultPrefix. With no declarations nothing is
            // registered and DefaultPrefix keeps its previous value.
            for (int i = this.NamespacePrefixes.n() - 1; i >= 0; i--) {
                string prefix = (string)this.NamespacePrefixes.i(i);
                string uri = (string)this.NamespaceUris.i(i);
                namespaces.sv(prefix, uri);
                if (i == 0) {
                    namespaces.H(prefix);
                    this.DefaultPrefix = prefix;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the operation description into a record as parallel value lists, one list per
        /// property, with index i of every list describing the same entry. The input/output view is
        /// written when there are no data attributes, otherwise the attribute view.
        /// </summary>
        public void WriteDescriptor(ResultRecord record) {
            record.sK("info:operation", this.OperationName);
            record.sK("info:operation@title", this.Title);
            record.sK("info:operation@description", this.Description);
            record.sK("info:operation@methods", this.Methods);
            if (this.Attributes.n() == 0) {
                NodeList prefixes = new NodeList();
                NodeList uris = new NodeList();
                for (int i = 0; i < this.NamespacePrefixes.n(); i++) {
                    string prefix = (string)this.NamespacePrefixes.i(i);
                    string uri = (string)this.NamespaceUris.i(i);
                    prefixes.Add((object)prefix);
                    uris.Add((object)uri);
                }
                record.sK("info:prefix", prefixes);
                record.sK("info:prefix@ns", uris);
                NodeList names = new NodeList();
                NodeList descriptions = new NodeList();
                NodeList defaults = new NodeList();
                NodeList sources = new NodeList();
                NodeList styles = new NodeList();
                NodeList groups = new NodeList();
                NodeList types = new NodeList();
                NodeList others = new NodeList();
                NodeList aliases = new NodeList();
                NodeList keys = new NodeList();
                NodeList required = new NodeList();
                NodeList nullDefaults = new NodeList();
                for (int i = 0; i < this.Inputs.n(); i++) {
                    DataAttribute input = (DataAttribute)this.Inputs.i(i);
                    names.Add((object)input.e);
                    descriptions.Add((object)input.i);
                    // A null default is written as an empty string, with nulldefault 'true'
                    // recording that it was missing, so readers can tell it apart from an explicit
                    // empty default.
                    if (input.A == null) {
                        defaults.Add((object)"");
                        nullDefaults.Add((object)"true");
                    } else {
                        defaults.Add((object)input.A);
                        nullDefaults.Add((object)"false");
                    }
                    sources.Add((object)input.h);
                    styles.Add((object)input.N);
                    groups.Add((object)input.f);
                    types.Add((object)input.M);
                    others.Add((object)input.W);
                    aliases.Add((object)input.D);
                    keys.Add((object)(input.m ? "true" : "false"));
                    // The required list holds bool.ToString text, 'True' or 'False', while the key
                    // list holds lowercase 'true' or 'false'.
                    required.Add((object)string.Concat(new object[]
                    {
                        input.n
                    }));
                }
                record.sK("info:input@name", names);
                record.sK("info:input@description", descriptions);
                record.sK("info:input@default", defaults);
                record.sK("info:input@nulldefault", nullDefaults);
                record.sK("info:input@source", sources);
                record.sK("info:input@style", styles);
                record.sK("info:input@group", groups);
                record.sK("info:input@ds:type", types);
                record.sK("info:input@other", others);
                record.sK("info:input@alias", aliases);
                record.sK("info:input@key", keys);
                record.sK("info:input@required", required);
                // The output lists are new instances rather than the input lists handed to the
                // record above.
                names = new NodeList();
                types = new NodeList();
                descriptions = new NodeList();
                others = new NodeList();
                aliases = new NodeList();
                for (int i = 0; i < this.Outputs.n(); i++) {
                    DataAttribute output = (DataAttribute)this.Outputs.i(i);
                    names.Add((object)output.e);
                    descriptions.Add((object)output.i);
                    types.Add((object)output.M);
                    others.Add((object)output.W);
                    aliases.Add((object)output.D);
                }
                record.sK("info:output", names);
                record.sK("info:output@description", descriptions);
                record.sK("info:output@datatype", types);
                record.sK("info:output@other", others);
                record.sK("info:output@alias", aliases);
            } else {
                // The attribute view omits namespaces, inputs and outputs entirely.
                NodeList names = new NodeList();
                NodeList descriptions = new NodeList();
                NodeList styles = new NodeList();
                NodeList types = new NodeList();
                NodeList others = new NodeList();
                NodeList aliases = new NodeList();
                NodeList keys = new NodeList();
                NodeList readOnly = new NodeList();
                for (int i = 0; i < this.Attributes.n(); i++) {
                    DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                    names.Add((object)attr.e);
                    descriptions.Add((object)attr.i);
                    styles.Add((object)attr.N);
                    types.Add((object)attr.M);
                    others.Add((object)attr.W);
                    aliases.Add((object)attr.D);
                    keys.Add((object)(attr.m ? "true" : "false"));
                    readOnly.Add((object)(attr.g ? "true" : "false"));
                }
                record.sK("info:attr@name", names);
                record.sK("info:attr@description", descriptions);
                record.sK("info:attr@style", styles);
                record.sK("info:attr@xs:type", types);
                record.sK("info:attr@other", others);
                record.sK("info:attr@alias", aliases);
                record.sK("info:attr@key", keys);
                record.sK("info:attr@readonly", readOnly);
            }
        }

        /// <summary>
        /// Info XML for the infoxml format, with the same view switch as WriteDescriptor:
        /// namespaces, inputs and outputs when there are no data attributes, otherwise only the
        /// attrs. Optional attributes are written only when PathResolver.n returns false for their
        /// value. Descriptions, defaults and attribute names go through PathResolver.C, while most
        /// other values are concatenated as they stand.
        /// </summary>
        public string BuildInfoXml() {
            string xml = "";
            xml = "<info xmlns:rsb=\"http://www.fabrikam.example/ns?RsbOps/v2/\" ";
            xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + this.Title + "\"";
            xml = xml + " methods=\"" + this.Methods + "\"";
            xml = xml + " description=\"" + this.GetDescription() + "\">\n";
            if (this.Attributes.n() == 0) {
                // Namespace elements here use 'prefix' as the attribute name; WriteTextEntry
                // accepts it because it matches on the 'pref' start.
                for (int i = 0; i < this.NamespacePrefixes.n(); i++) {
                    string prefix = (string)this.NamespacePrefixes.i(i);
                    string uri = (string)this.NamespaceUris.i(i);
                    xml = string.Concat(new string[]
                    {
                        xml, 
                        "<ns prefix=\"", 
                        prefix, 
                        "\" name=\"", 
                        uri, 
                        "\"/>\n"
                    });
                }
                for (int i = 0; i < this.Inputs.n(); i++) {
                    DataAttribute input = (DataAttribute)this.Inputs.i(i);
                    xml = xml + "<input name=\"" + input.e + "\" ";
                    xml = xml + "description=\"" + PathResolver.C(input.i) + "\" ";
                    if (!PathResolver.n(input.A)) {
                        xml = xml + "default=\"" + PathResolver.C(input.A) + "\" ";
                    }
                    if (!PathResolver.n(input.h)) {
                        xml = xml + "source=\"" + input.h + "\" ";
                    }
                    if (!PathResolver.n(input.N)) {
                        xml = xml + "style=\"" + input.N + "\" ";
                    }
                    if (!PathResolver.n(input.f)) {
                        xml = xml + "group=\"" + input.f + "\" ";
                    }
                    if (!PathResolver.n(input.M)) {
                        xml = xml + "xs:type=\"" + input.M + "\" ";
                    }
                    if (!PathResolver.n(input.W)) {
                        xml = xml + "other=\"" + input.W + "\" ";
                    }
                    if (!PathResolver.n(input.D)) {
                        xml = xml + "alias=\"" + input.D + "\" ";
                    }
                    if (input.m) {
                        xml += "key=\"true\" ";
                    }
                    if (input.dfy != null && input.dfy.n() > 0) {
                        xml += "values=\"";
                        for (int j = 0; j < input.dfy.n(); j++) {
                            if (j != 0) {
                                xml += ",";
                            }
                            xml += (string)input.dfy.i(j);
                        }
                        xml += "\" ";
                    }
                    // required concatenates the bool, giving 'True' or 'False'.
                    object current = xml;
                    xml = string.Concat(new object[]
                    {
                        current, 
                        "required=\"", 
                        input.n, 
                        "\" "
                    });
                    xml += "/>\n";
                }
                for (int i = 0; i < this.Outputs.n(); i++) {
                    DataAttribute output = (DataAttribute)this.Outputs.i(i);
                    xml = xml + "<output name=\"" + output.e + "\" ";
                    if (!PathResolver.n(output.M)) {
                        xml = xml + "xs:type=\"" + output.M + "\" ";
                    }
                    if (!PathResolver.n(output.W)) {
                        xml = xml + "other=\"" + output.W + "\" ";
                    }
                    if (!PathResolver.n(output.D)) {
                        xml = xml + "alias=\"" + output.D + "\" ";
                    }
                    xml = xml + "description=\"" + output.i + "\"/>\n";
                }
            } else {
                // Attr elements write fewer properties than BuildInfoElement does; for example,
                // default, scale, reference and readonly are not included.
                for (int i = 0; i < this.Attributes.n(); i++) {
                    DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                    xml = xml + "<attr name=\"" + PathResolver.C(attr.e) + "\" ";
                    xml = xml + "description=\"" + PathResolver.C(attr.i) + "\" ";
                    if (!PathResolver.n(attr.N)) {
                        xml = xml + "style=\"" + attr.N + "\" ";
                    }
                    if (!PathResolver.n(attr.M)) {
                        xml = xml + "xs:type=\"" + attr.M + "\" ";
                    }
                    if (!PathResolver.n(attr.K)) {
                        xml = xml + "columnsize=\"" + attr.K + "\" ";
                    }
                    if (!PathResolver.n(attr.X)) {
                        xml = xml + "precision=\"" + attr.X + "\" ";
                    }
                    if (!PathResolver.n(attr.W)) {
                        xml = xml + "other=\"" + attr.W + "\" ";
                    }
                    if (!PathResolver.n(attr.D)) {
                        xml = xml + "alias=\"" + attr.D + "\" ";
                    }
                    if (attr.m) {
                        xml += "key=\"true\" ";
                    }
                    if (attr.dfy != null && attr.dfy.n() > 0) {
                        xml += "values=\"";
                        for (int j = 0; j < attr.dfy.n(); j++) {
                            if (j != 0) {
                                xml += ",";
                            }
                            xml += PathResolver.C((string)attr.dfy.i(j));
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
        /// JSON description for the info-j format. Unlike the XML renderers it always writes all
        /// three arrays, attrs, inputs and outputs, whether or not data attributes exist. Strings
        /// go through JsonHelper.d. key is a bare JSON boolean while required is a quoted string.
        /// </summary>
        public string BuildInfoJson() {
            string json = "{\"name\":\"" + JsonHelper.d(this.Title) + "\",";
            json = json + "\"description\":\"" + JsonHelper.d(this.GetDescription()) + "\",";
            json += "\"methods\":[";
            // Splits Methods with ByteConverter.d on commas; each piece becomes one array entry.
            string[] methods = ByteConverter.d(this.Methods, ",", true, false);
            for (int i = 0; i < methods.Length; i++) {
                if (i > 0) {
                    json += ",";
                }
                json = json + "\"" + JsonHelper.d(methods[i]) + "\"";
            }
            json += "],";
            json += "\"attrs\": [";
            for (int i = 0; i < this.Attributes.n(); i++) {
                if (i > 0) {
                    json += ",";
                }
                DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                json = json + "{\"name\":\"" + JsonHelper.d(attr.e) + "\"";
                json = json + ",\"description\":\"" + JsonHelper.d(attr.i) + "\"";
                json = json + ",\"alias\":\"" + JsonHelper.d(attr.D) + "\"";
                json = json + ",\"key\":" + (attr.m ? "true" : "false");
                json = json + ",\"type\":\"" + JsonHelper.d(attr.M) + "\"";
                if (attr.dfy != null && attr.dfy.n() > 0) {
                    json += ",\"values\": [";
                    for (int j = 0; j < attr.dfy.n(); j++) {
                        if (j > 0) {
                            json += ",";
                        }
                        // Each allowed value is quoted individually; values appear only when the
                        // allowed list is non-empty.
                        json = json + "\"" + JsonHelper.d((string)attr.dfy.i(j));
                        json += "\"";
                    }
                    json += "]";
                }
                json += "}";
            }
            json += "],";
            json += "\"inputs\": [";
            for (int i = 0; i < this.Inputs.n(); i++) {
                if (i > 0) {
                    json += ",";
                }
                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                json = json + "{\"name\":\"" + JsonHelper.d(input.e) + "\"";
                json = json + ",\"description\":\"" + JsonHelper.d(input.i) + "\"";
                json = json + ",\"default\":\"" + JsonHelper.d(input.A) + "\"";
                json = json + ",\"source\":\"" + JsonHelper.d(input.h) + "\"";
                json = json + ",\"alias\":\"" + JsonHelper.d(input.D) + "\"";
                json = json + ",\"key\":" + (input.m ? "true" : "false");
                json = json + ",\"required\":\"" + (input.n ? "true" : "false") + "\"";
                json = json + ",\"type\":\"" + JsonHelper.d(input.M) + "\"";
                if (input.dfy != null && input.dfy.n() > 0) {
                    json += ",\"values\": [";
                    for (int j = 0; j < input.dfy.n(); j++) {
                        if (j > 0) {
                            json += ",";
                        }
                        json = json + "\"" + JsonHelper.d((string)input.dfy.i(j));
                        json += "\"";
                    }
                    json += "]";
                }
                json += "}";
            }
            json += "],";
            json += "\"outputs\": [";
            for (int i = 0; i < this.Outputs.n(); i++) {
                if (i > 0) {
                    json += ",";
                }
                DataAttribute output = (DataAttribute)this.Outputs.i(i);
                json = json + "{\"name\":\"" + JsonHelper.d(output.e) + "\"";
                json = json + ",\"description\":\"" + JsonHelper.d(output.i) + "\"";
                json = json + ",\"alias\":\"" + JsonHelper.d(output.D) + "\"";
                json = json + ",\"type\":\"" + JsonHelper.d(output.M) + "\"";
                json += "}";
            }
            json += "]";
            json += "}";
            return json;
        }

        /// <summary>
        /// Writes the full metadata back as one info element: operation attributes, then ns, input,
        /// attr and output children. It includes everything regardless of which view applies. Every
        /// attribute name written here is one that WriteTextEntry matches. The element name comes
        /// from KeywordDescriptor.EnsurePrefix for errorSource, and the same name closes it.
        /// </summary>
        public string BuildInfoElement() {
            string xml = "";
            xml = "<" + KeywordDescriptor.EnsurePrefix(this.errorSource, "info") + " ";
            if (!PathResolver.n(this.Title)) {
                xml = xml + "title=\"" + this.Title + "\" ";
            }
            if (!PathResolver.n(this.Description)) {
                xml = xml + "description=\"" + this.Description + "\" ";
            }
            if (!PathResolver.n(this.Url)) {
                xml = xml + "url=\"" + this.Url + "\" ";
            }
            if (!PathResolver.n(this.Style)) {
                xml = xml + "style=\"" + this.Style + "\" ";
            }
            if (!PathResolver.n(this.Link)) {
                xml = xml + "link=\"" + this.Link + "\" ";
            }
            if (this.Strict) {
                xml += "strict=\"true\" ";
            }
            if (!PathResolver.n(this.TreatAs)) {
                xml = xml + "treatas=\"" + this.TreatAs + "\" ";
            }
            if (!PathResolver.n(this.Keywords)) {
                xml = xml + "keywords=\"" + this.Keywords + "\" ";
            }
            if (!PathResolver.n(this.Properties)) {
                xml = xml + "properties=\"" + this.Properties + "\" ";
            }
            if (!PathResolver.n(this.Connection)) {
                xml = xml + "connection=\"" + this.Connection + "\" ";
            }
            if (!PathResolver.n(this.RestrictUser)) {
                xml = xml + "restrictuser=\"" + this.RestrictUser + "\" ";
            }
            if (!PathResolver.n(this.RestrictRole)) {
                xml = xml + "restrictrole=\"" + this.RestrictRole + "\" ";
            }
            // validate is written only when it was set, so an unset -1 is left out rather than
            // emitted as false.
            if (this.Validation != -1) {
                xml = xml + "validate=\"" + ((this.Validation == 1) ? "true" : "false") + "\" ";
            }
            xml += ">\n";
            // Namespace children use 'pref' here, unlike the 'prefix' in BuildInfoXml;
            // WriteTextEntry accepts both.
            for (int i = 0; i < this.NamespacePrefixes.n(); i++) {
                string prefix = (string)this.NamespacePrefixes.i(i);
                string uri = (string)this.NamespaceUris.i(i);
                xml = string.Concat(new string[]
                {
                    xml, 
                    "<ns pref=\"", 
                    prefix, 
                    "\" name=\"", 
                    uri, 
                    "\"/>\n"
                });
            }
            for (int i = 0; i < this.Inputs.n(); i++) {
                DataAttribute input = (DataAttribute)this.Inputs.i(i);
                xml = xml + "<input name=\"" + input.e + "\" ";
                xml = xml + "description=\"" + PathResolver.C(input.i) + "\" ";
                // Any non-null input default is written, an empty one included, while attr
                // defaults below need PathResolver.n to be false.
                if (input.A != null) {
                    xml = xml + "default=\"" + PathResolver.C(input.A) + "\" ";
                }
                if (!PathResolver.n(input.h)) {
                    xml = xml + "source=\"" + input.h + "\" ";
                }
                if (!PathResolver.n(input.N)) {
                    xml = xml + "style=\"" + input.N + "\" ";
                }
                if (!PathResolver.n(input.f)) {
                    xml = xml + "group=\"" + input.f + "\" ";
                }
                if (!PathResolver.n(input.M)) {
                    xml = xml + "xs:type=\"" + input.M + "\" ";
                }
                if (!PathResolver.n(input.W)) {
                    xml = xml + "other=\"" + input.W + "\" ";
                }
                if (!PathResolver.n(input.D)) {
                    xml = xml + "alias=\"" + input.D + "\" ";
                }
                if (!PathResolver.n(input.o)) {
                    xml = xml + "properties=\"" + input.o + "\" ";
                }
                if (input.m) {
                    xml += "key=\"true\" ";
                }
                if (input.E != -1) {
                    xml = xml + "validate=\"" + ((input.E == 1) ? "true" : "false") + "\" ";
                }
                if (input.dfy != null && input.dfy.n() > 0) {
                    xml += "values=\"";
                    for (int j = 0; j < input.dfy.n(); j++) {
                        if (j != 0) {
                            xml += ",";
                        }
                        xml += (string)input.dfy.i(j);
                    }
                    xml += "\" ";
                }
                // required is written as the literal 'True' or 'False'; WriteTextEntry reads
                // either back correctly because it lowercases before comparing with 'true'.
                xml = xml + "required=\"" + (input.n ? "True" : "False") + "\" ";
                xml += "/>\n";
            }
            for (int i = 0; i < this.Attributes.n(); i++) {
                DataAttribute attr = (DataAttribute)this.Attributes.i(i);
                xml = xml + "<attr name=\"" + PathResolver.C(attr.e) + "\" ";
                xml = xml + "description=\"" + PathResolver.C(attr.i) + "\" ";
                if (!PathResolver.n(attr.N)) {
                    xml = xml + "style=\"" + attr.N + "\" ";
                }
                if (!PathResolver.n(attr.M)) {
                    xml = xml + "xs:type=\"" + attr.M + "\" ";
                }
                if (!PathResolver.n(attr.W)) {
                    xml = xml + "other=\"" + attr.W + "\" ";
                }
                if (!PathResolver.n(attr.D)) {
                    xml = xml + "alias=\"" + attr.D + "\" ";
                }
                if (!PathResolver.n(attr.o)) {
                    xml = xml + "properties=\"" + attr.o + "\" ";
                }
                if (!PathResolver.n(attr.K)) {
                    xml = xml + "columnsize=\"" + attr.K + "\" ";
                }
                if (!PathResolver.n(attr.P)) {
                    xml = xml + "scale=\"" + attr.P + "\" ";
                }
                if (!PathResolver.n(attr.X)) {
                    xml = xml + "precision=\"" + attr.X + "\" ";
                }
                if (!PathResolver.n(attr.Q)) {
                    xml = xml + "reference=\"" + attr.Q + "\" ";
                }
                if (!PathResolver.n(attr.A)) {
                    xml = xml + "default=\"" + PathResolver.C(attr.A) + "\" ";
                }
                if (attr.m) {
                    xml += "key=\"true\" ";
                }
                if (attr.g) {
                    xml += "readonly=\"true\" ";
                }
                if (attr.dfy != null && attr.dfy.n() > 0) {
                    xml += "values=\"";
                    for (int j = 0; j < attr.dfy.n(); j++) {
                        if (j != 0) {
                            xml += ",";
                        }
                        xml += PathResolver.C((string)attr.dfy.i(j));
                    }
                    xml += "\" ";
                }
                xml = xml + "required=\"" + (attr.n ? "True" : "False") + "\" ";
                xml += "/>\n";
            }
            for (int i = 0; i < this.Outputs.n(); i++) {
                DataAttribute output = (DataAttribute)this.Outputs.i(i);
                xml = xml + "<output name=\"" + output.e + "\" ";
                if (!PathResolver.n(output.M)) {
                    xml = xml + "xs:type=\"" + output.M + "\" ";
                }
                if (!PathResolver.n(output.f)) {
                    xml = xml + "group=\"" + output.f + "\" ";
                }
                if (!PathResolver.n(output.K)) {
                    xml = xml + "columnsize=\"" + output.K + "\" ";
                }
                if (!PathResolver.n(output.X)) {
                    xml = xml + "precision=\"" + output.X + "\" ";
                }
                if (!PathResolver.n(output.W)) {
                    xml = xml + "other=\"" + output.W + "\" ";
                }
                if (!PathResolver.n(output.D)) {
                    xml = xml + "alias=\"" + output.D + "\" ";
                }
                xml = xml + "description=\"" + output.i + "\"/>\n";
            }
            xml = xml + "</" + KeywordDescriptor.EnsurePrefix(this.errorSource, "info") + ">";
            return xml;
        }

        /// <summary>
        /// Parses semicolon-separated key=value pairs from the pieces TextUtil.W returns. Only
        /// pieces containing '=' are kept; the key is trimmed and lowercased and the value trimmed.
        /// An '=' at the end of a piece stores an empty value. When PathResolver.n(options) is true
        /// the result is null.
        /// </summary>
        private AliasMap<string, string> ParseCompileOptions(string options) {
            AliasMap<string, string> result;
            if (!PathResolver.n(options)) {
                result = new AliasMap<string, string>();
                string[] parts = TextUtil.W(options, ";");
                for (int i = 0; i < parts.Length; i++) {
                    string part = parts[i];
                    if (!PathResolver.n(part)) {
                        string key = "";
                        string value = "";
                        int separator;
                        if ((separator = part.IndexOf('=')) > -1) {
                            key = TextUtil.t(part, 0, separator).Trim();
                            if (separator + 1 < part.Length) {
                                value = TextUtil.M(part, separator + 1).Trim();
                            }
                            // Keys are lowercased on storage so that GetCompileOption's lowercased
                            // lookup matches names given in any case.
                            result.j(key.ToLower(), value);
                        }
                    }
                }
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns null when no options were parsed, when PathResolver.n(name) is true, or when the
        /// lowercased name is not present.
        /// </summary>
        public string GetCompileOption(string name) {
            string value;
            if (this.compileOptions != null && !PathResolver.n(name) && this.compileOptions.ContainsKey((object)name.ToLower())) {
                value = this.compileOptions.U(name.ToLower());
            } else {
                value = null;
            }
            return value;
        }

        /// <summary>
        /// A stored empty value counts as present and is returned instead of defaultValue, since
        /// only null triggers the fallback.
        /// </summary>
        public string GetCompileOptionOr(string name, string defaultValue) {
            string value = this.GetCompileOption(name);
            return (value == null) ? defaultValue : value;
        }

        /// <summary>
        /// Null and empty strings are ignored, so Methods can be replaced but never cleared through
        /// this method.
        /// </summary>
        public void SetMethods(string methods) {
            if (methods != null && !methods.Equals("")) {
                this.Methods = methods;
            }
        }

        /// <summary>
        /// Registers one node under several names taken from StringHelper.SJ, each passed through
        /// StringHelper.EP. Nothing happens when StringHelper.Ev(names) is true or node is null.
        /// The map is created only when at least one name results.
        /// </summary>
        public void RegisterProvider(string names, NavigatorNode node) {
            if (!StringHelper.Ev(names) && null != node) {
                string[] parts = StringHelper.SJ(names, true, ",");
                if (parts.Length > 0) {
                    if (null == this.providers) {
                        this.providers = new AliasMap<string, NavigatorNode>();
                    }
                    for (int i = 0; i < parts.Length; i++) {
                        string key = StringHelper.EP(parts[i]);
                        // The first registration of a name wins; a later node for the same name is
                        // ignored rather than replacing the earlier one.
                        if (!this.providers.ContainsKey((object)key)) {
                            this.providers.j(key, node);
                        }
                    }
                }
            }
        }

        public string GetMethods() {
            return this.Methods;
        }

        public string GetErrorSource() {
            return this.errorSource;
        }

        /// <summary>
        /// Input check used during value validation: it rejects a value when, after PathResolver.y,
        /// it contains '&lt;script' or '&lt;iframe'. Contains is an ordinal, case-sensitive search
        /// here.
        /// </summary>
        private static bool IsSafeInput(string value) {
            bool safe;
            // Null values and values under 7 characters are accepted without running
            // PathResolver.y; both searched markers are 7 characters long.
            if (value == null || value.Length < 7) {
                safe = true;
            } else {
                value = PathResolver.y(value);
                safe = (!value.Contains("<script") && !value.Contains("<iframe"));
            }
            return safe;
        }

        /// <summary>
        /// Values compared with InfoKind in HandleRequest: 0 lists everything, 1 adds inputs, 2
        /// outputs, and 3 namespaces; the data attributes are listed in every mode when present.
        /// </summary>
        public static int ModeFull = 0;

        public static int ModeInput = 1;

        /// <summary>
        /// Equal to ModeInput, so both values select the same branches in HandleRequest.
        /// </summary>
        public static int ModeAttribute = 1;

        public static int ModeNamespace = 3;

        public static int ModeOutput = 2;

        /// <summary>
        /// Sentences joined, each followed by a space, into the description when HasNoMetaInfo is
        /// set.
        /// </summary>
        private static string[] NoMetaInfoMessages = new string[]
        {
            "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).", 
            "Please encourage the administrator of this service to describe the API of this service.", 
            "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
        };

        /// <summary>
        /// Shared descriptor whose QualifyName produces each instance's errorSource in the
        /// constructor.
        /// </summary>
        internal static KeywordDescriptor InfoCheck = new KeywordDescriptor("info_check", "rsb:info_check", "api:info_check", "arc:info_check", new string[0]);
    }
}
