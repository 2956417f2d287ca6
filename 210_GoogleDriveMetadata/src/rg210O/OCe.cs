/*
 * Keeps one operation's definition and turns it into the renderings and checks that requests ask
 * for. D(paths) resets the input, output and attribute lists and hands each path to an OkZ parser,
 * which calls back into Eu for every node; Eu fills W, evg, evh, the paired prefix and namespace
 * lists u and evi, and the scalar info fields. H then picks one rendering from context.ewc.h:
 * plain text, WSDL, gadget XML, spreadsheet query, info XML, JSON, a mobile form, or a row-by-row
 * listing. n and D(OPf, OCJ) run request values through ProcessInputs, which checks required
 * inputs, allowed values and markup, and then fill the feed summary of the context. Eu reads
 * parser.etg, so D(paths) must assign parser before any node is handled, and evk stays "" until
 * D(OPf, OCJ) has run.
 */
using System;
using System.Security;

namespace rg210O
{
    /// <summary>
    ///   Holds the meta-data of an operation (inputs, outputs, data attributes and namespaces) and renders it in
    ///   several formats.
    /// </summary>
    internal sealed class OCe : OwD
    {
        /// <summary>Compile options, keyed by lower-case name.</summary>
        private Oxx<string, string> compileOptions;

        /// <summary>The id of the operation whose definition this object represents.</summary>
        private string operationName = null;

        /// <summary>Filter applied to attribute names when listing info rows.</summary>
        internal string evf = "*";

        /// <summary>Input parameter collection</summary>
        internal Oms W = null;

        /// <summary>Output parameter collection</summary>
        internal Oms evg = null;

        /// <summary>Attribute collection</summary>
        public Oms evh = null;

        /// <summary>Namespace Prefix collection</summary>
        internal Oms u = null;

        /// <summary>Namespace URL collection</summary>
        internal Oms evi = null;

        /// <summary>The title of the operation.</summary>
        public string S = "";

        /// <summary>Link to HTML representation</summary>
        internal string evj = "";

        /// <summary>The operation class name.</summary>
        internal string m = "";

        /// <summary>Operation keywords</summary>
        internal string i = "";

        /// <summary>The default namespace prefix of the results.</summary>
        internal string evk = "";

        /// <summary>Description of the operation.</summary>
        public string l = "";

        /// <summary>Style of the operation.</summary>
        internal string J = "";

        /// <summary>The type the operation is treated as.</summary>
        internal string E = null;

        /// <summary>The url of the operation.</summary>
        internal string O = null;

        /// <summary>The methods that are allowed, separated by ","</summary>
        internal string v = "";

        /// <summary>Operation properties.</summary>
        internal string q = "";

        /// <summary>
        /// Picks which row kinds H lists, by comparison with the static values C, Y, G and P; it
        /// starts at 0, which equals C, so by default the summary, data, input, namespace and
        /// output rows are all emitted.
        /// </summary>
        internal int evl = 0;

        /// <summary>
        /// Set from the info node's strict property; it is true only when the value reads "true" in
        /// any letter case, and c() writes strict="true" only while it is set.
        /// </summary>
        internal bool evm = false;

        /// <summary>
        /// Operation-wide validation setting: -1 means unset, and Eu stores 1 or 0 from the info
        /// node's validate property; ResolveFlag maps -1 to evo, and c() leaves the validate
        /// attribute out while it is -1.
        /// </summary>
        internal int evn = -1;

        /// <summary>
        /// Value that ResolveFlag returns for a -1 setting, either on the operation (evn) or on a
        /// single input or attribute; it starts false.
        /// </summary>
        internal bool evo = false;

        /// <summary>
        /// Taken from the info node's connection property and repeated, unchanged, in the H summary
        /// and info rows and in c().
        /// </summary>
        public string evq = "";

        /// <summary>
        /// Taken from the info node's restrictuser property; H copies it into info:restrictuser and
        /// c() writes it as restrictuser when Ore.A does not hold for it.
        /// </summary>
        public string evr = "";

        /// <summary>
        /// Taken from the info node's restrictrole property; handled like evr, ending in
        /// info:restrictrole and the restrictrole attribute of c().
        /// </summary>
        public string evs = "";

        /// <summary>
        /// Info properties whose kind is other, stored under their lower-cased name; H writes each
        /// one as an other:key column on the summary row and c() as an other:key attribute.
        /// </summary>
        public Omg evu = new Omg();

        /// <summary>
        /// When true, H replaces the listing's description with the missingInfoText sentences, each
        /// followed by a space.
        /// </summary>
        public bool j = false;

        /// <summary>Reads the meta-data files.</summary>
        private OkZ parser = null;

        /// <summary>Registered sub-operations by path.</summary>
        private Oxx<string, OPD> subOperations = null;

        /// <summary>
        /// Stores d.B(name), not the raw name, as operationName; WA returns it, c() derives the
        /// root element from it, and every Dxx or sse exception in this class carries it. All five
        /// collections are created here, so every renderer can run on an empty definition before
        /// D(paths) is ever called.
        /// </summary>
        public OCe(string name, string operationClass)
        {
            operationName = d.B(name);
            W = new Oms();
            evg = new Oms();
            evh = new Oms();
            u = new Oms();
            evi = new Oms();
            this.m = operationClass;
        }

        /// <summary>
        ///   Resolves the boolean value associated with a given literal: -1 means the default, 1 means true.
        /// </summary>
        private bool ResolveFlag(int value)
        {
            // Callers OR the operation flag with the item flag, so either side can switch
            // validation on. For example, evn = -1 with evo false gives false, but an input with v
            // = 1 still gets checked; a 0 or any value other than 1 gives false.
            bool result = value == -1 ? evo : value == 1;
            return result;
        }

        /// <summary>
        ///   Get the operation's class name.
        /// </summary>
        public string A()
        {
            string result = this.m;
            return result;
        }

        /// <summary>
        ///   Get the title of this operation.
        /// </summary>
        private string GetTitle()
        {
            string title;
            // S is used only when Ore.A(S) is false and m equals the one class-name literal tested
            // here; for any other class name the class name wins even when a title is set. For
            // example, m = "Foo" with S = "Bar" returns "Foo".
            bool useClass = Ore.A(S) || !this.m.Equals("RSBOperation");
            if (!useClass)
            {
                title = S;
            }
            else
            {
                title = this.m;
            }

            return title;
        }

        /// <summary>
        ///   Generates a spreadsheet row with the given column and value
        /// </summary>
        private OmZ BuildRow(string column, string value)
        {
            OmZ row = new OmZ();
            row.FN("\n   <Row ss:AutoFitHeight='0'>");
            // Both cells go through SecurityElement.Escape, so <, >, &, quotes and apostrophes
            // become entities, and a null label or value gives an empty cell. For example, the
            // value a<b is written as a&lt;b.
            row.FN("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(column ?? "") + "</Data></Cell>");
            row.FN("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(value ?? "") + "</Data></Cell>");
            row.FN("\n   </Row>");
            return row;
        }

        /// <summary>
        ///   Generates a legacy text summary.
        /// </summary>
        private string BuildUsageText()
        {
            // Builds the infocon text: a header block with name, description and methods, then
            // either the input and output sections or, when evh.J() is not zero, only the data
            // attributes.
            string text = "";
            bool hasOptional = false;
            bool hasRequired = false;
            string required = "";
            string optional = "";
            text += "\n\n Usage Info \n";
            text += "-------------\n\n";
            // PadLabel left-aligns every label to 20 characters, so the values line up in one
            // column whatever the label length up to 20.
            text = text + " " + PadLabel("Name") + GetTitle() + "\n";
            text = text + " " + PadLabel("Description") + l + "\n";
            text = text + " " + PadLabel("Methods") + v + "\n";
            // Inputs and outputs are described only for operations with no attr nodes; as soon as
            // one attr node exists the text lists those instead, the same split that p() and the H
            // listing make.
            if (evh.J() == 0)
            {
                // Inputs are sorted by enz in one pass into two buffers, so required inputs print
                // before optional ones whatever their order in the meta-data file.
                for (int index = 0; index < W.J(); index++)
                {
                    Org input = (Org)W.D(index);
                    if (!input.enz)
                    {
                        optional += FormatAttribute(input);
                        hasOptional = true;
                    }
                    else
                    {
                        hasRequired = true;
                        required += FormatAttribute(input);
                    }
                }

                // Each section header is printed only when at least one input of that kind exists,
                // so an operation without optional inputs shows no empty Optional block.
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

                for (int index = 0; index < evg.J(); index++)
                {
                    // The Output header is written inside the loop at index 0, so no header
                    // appears at all when evg is empty; the data-attribute loop below uses the
                    // same pattern.
                    if (index == 0)
                    {
                        text += "\n Output Attributes ";
                        text += "\n-------------------\n\n";
                    }

                    Org output = (Org)evg.D(index);
                    text += FormatAttribute(output);
                }
            }
            else
            {
                for (int index = 0; index < evh.J(); index++)
                {
                    if (index == 0)
                    {
                        text += "\n Data Attributes ";
                        text += "\n-------------------\n\n";
                    }

                    Org attribute = (Org)evh.D(index);
                    text += FormatAttribute(attribute);
                }
            }

            return text;
        }

        /// <summary>
        ///   Generates a spreadsheet web query using the parameters in this object
        /// </summary>
        /// <param name="input">the request inputs</param>
        /// <param name="format">the request query string contents</param>
        /// <returns>the workbook contents</returns>
        private string BuildExcelQuery(OPf input, string format)
        {
            // names and values are parallel lists: entry k of both becomes sheet row k + 2, below
            // the header row, and is bound to query parameter number k + 1.
            Oms names = new Oms();
            Oms values = new Oms();
            // Width of the result named range: one column for each declared output, or 10 columns
            // when the operation declares no outputs.
            int columnCount = evg.J();
            if (columnCount == 0)
            {
                columnCount = 10;
            }

            // The query URL is Ore.k() followed by the format tag that H picked, either @html or
            // @html-x.
            string url = Ore.k() + "?" + format;
            string postString = "";
            bool first = true;
            // First pass copies every request key except those that start with @, and a key with
            // several values adds one row and one post pair for each value.
            Oms keys = input.cj("*");
            for (int index = 0; index < keys.J(); index++)
            {
                string key = (string)keys.D(index);
                if (key.StartsWith("@"))
                {
                    continue;
                }

                Oms keyValues = input.ib(key, true);
                for (int valueIndex = 0; valueIndex < keyValues.J(); valueIndex++)
                {
                    names.Add(key);
                    values.Add((string)keyValues.D(valueIndex));
                    // first suppresses the separator before the first pair. The separator is
                    // written as &amp; because postString ends up inside an XML element.
                    if (!first)
                    {
                        postString += "&amp;";
                    }

                    string escapedKey = SecurityElement.Escape(key);
                    // Each pair reads key=["keyN","key"], with N the 1-based position of the value
                    // under that key. For example, key city with two values gives
                    // city=["city1","city"]&amp;city=["city2","city"], with the quotes written as
                    // &quot;.
                    postString = postString + escapedKey + "=[&quot;" + escapedKey + (valueIndex + 1) + "&quot;,&quot;" + escapedKey + "&quot;]";
                    first = false;
                }
            }

            // Second pass adds declared inputs that the request did not supply. An input is
            // skipped when Ore.AS gives null or sets eon or U, when it is optional and has no
            // default, or when a request key of the same name already filled a row.
            for (int index = 0; index < W.J(); index++)
            {
                Org attribute = (Org)W.D(index);
                OrH info = Ore.AS(attribute.n);
                if (info == null || info.eon || info.U)
                {
                    continue;
                }

                if (!attribute.enz && attribute.W == null)
                {
                    continue;
                }

                if (names.Contains(attribute.n))
                {
                    continue;
                }

                names.Add(attribute.n);
                // A required input with no default still gets a row, with an empty value cell for
                // the user to fill in.
                values.Add(attribute.W == null ? "" : attribute.W);
                if (!first)
                {
                    postString += "&amp;";
                }

                string escapedName = SecurityElement.Escape(attribute.n);
                // Declared inputs put the bare escaped name in both bracket slots, for example
                // region=["region","region"], with no position number attached.
                postString = postString + escapedName + "=[&quot;" + escapedName + "&quot;,&quot;" + escapedName + "&quot;]";
                first = false;
            }

            // The result range sits three rows below the last parameter row. With three entries in
            // names, the parameters fill rows 2 to 4 and the range is R7C1:R7Cn, where n is
            // columnCount.
            int resultRow = names.J() + 4;
            OmZ at = new OmZ();
            at.FN("\n<?xml version='1.0'?>");
            at.FN("\n<?mso-application progid='Excel.Sheet'?>");
            at.FN("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            at.FN("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            at.FN("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            at.FN("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            at.FN("");
            at.FN("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            at.FN("\n  <Author>MelmeTro Excel Generator</Author>");
            at.FN("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            at.FN("\n  <Created>" + Ore.A() + "</Created>");
            at.FN("\n  <Company>MelmeTro</Company>");
            at.FN("\n  <Version>12.00</Version>");
            at.FN("\n </DocumentProperties>");
            at.FN("\n <Styles>");
            at.FN("\n  <Style ss:ID='s82'>");
            at.FN("\n   <Borders>");
            at.FN("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            at.FN("\n   </Borders>");
            at.FN("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            at.FN("\n  </Style>");
            at.FN("\n  <Style ss:ID='s83'>");
            at.FN("\n   <Borders>");
            at.FN("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            at.FN("\n   </Borders>");
            at.FN("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            at.FN("\n  </Style>");
            at.FN("\n </Styles>");
            at.FN("\n");
            // GetTitle names the worksheet and is repeated in the named-range reference and in
            // every parameter formula, so all three always point at the same sheet.
            at.FN("\n <Worksheet ss:Name='" + GetTitle() + "'>");
            at.FN("\n  <Names>");
            at.FN("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetTitle() + "!R" + resultRow + "C1:R" + resultRow + "C" + columnCount + "'/>");
            at.FN("\n  </Names>");
            at.FN("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
            for (int index = 0; index < names.J(); index++)
            {
                // The header row is written just before the first parameter row, so when names is
                // empty the table contains no rows at all.
                if (index == 0)
                {
                    at.FN("\n   <Row ss:AutoFitHeight='0'>");
                    at.FN("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    at.FN("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");

                    // The header row gets 25 more empty cells in style s83 after its two labelled
                    // cells.
                    for (int cell = 0; cell < 25; cell++)
                    {
                        at.FN("\n    <Cell ss:StyleID='s83'/>");
                    }

                    at.FN("\n   </Row>");
                }

                at.FN(BuildRow((string)names.D(index), (string)values.D(index)));
            }

            at.FN("\n  </Table>");
            at.FN("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            at.FN("\n   <RefreshOnFileOpen/>");
            at.FN("\n   <Name>MelmeTro_Result_Range</Name>");
            at.FN("\n   <AutoFormatFont/>");
            at.FN("\n   <AutoFormatPattern/>");
            at.FN("\n   <QuerySource>");
            at.FN("\n    <QueryType>Web</QueryType>");
            at.FN("\n    <EnableRedirections/>");
            at.FN("\n    <RefreshedInXl9/>");
            at.FN("\n    <URLString x:HRef='" + url + "'/>");
            at.FN("\n    <WebPostString>" + postString + "</WebPostString>");
            at.FN("\n    <HTMLTables>");
            at.FN("\n     <Number>1</Number>");
            at.FN("\n    </HTMLTables>");
            at.FN("\n    <VersionLastEdit>3</VersionLastEdit>");
            at.FN("\n    <VersionLastRefresh>3</VersionLastRefresh>");

            // Each parameter is named after its entry plus its 1-based position in names, and
            // reads its value from column 2 of row position + 1. That is the value cell BuildRow
            // wrote for that entry; the first entry, for example, reads R2C2.
            for (int index = 0; index < names.J(); index++)
            {
                string name = (string)names.D(index);
                at.FN("\n    <Parameter>");
                at.FN("\n     <Name>" + SecurityElement.Escape(name) + (index + 1) + "</Name>");
                at.FN("\n     <SQLType>Character</SQLType>");
                at.FN("\n     <ParameterType>Formula</ParameterType>");
                at.FN("\n     <Formula>" + GetTitle() + "!R" + (index + 2) + "C2</Formula>");
                at.FN("\n     <NonDefaultName/>");
                at.FN("\n     <RefreshOnChange/>");
                at.FN("\n    </Parameter>");
            }

            at.FN("\n   </QuerySource>");
            at.FN("\n  </QueryTable>");
            at.FN("\n </Worksheet>");
            at.FN("\n</Workbook>");
            string workbook = at.ToString();
            return workbook;
        }

        /// <summary>
        ///   Generates a jQueryMobile form for the given Operation.
        /// </summary>
        /// <returns>The HTML describing an operation.</returns>
        private string BuildPhoneForm()
        {
            OmZ page = new OmZ();
            // Falls back to GetTitle only when S is null; an empty S stays empty and gives an
            // empty heading.
            string title = S;
            if (title == null)
            {
                title = GetTitle();
            }

            // The markup from Oen.A(title) starts the page, and the markup from Oen.M() is
            // appended after the form closes.
            page.FN(Oen.A(title));
            page.FN("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            page.FN("    <h1>").FN(title).FN("</h1>\n");
            page.FN("  </div>\n");
            page.FN("  <p>").FN(l).FN("</p>\n");
            OmZ required = new OmZ();
            OmZ optional = new OmZ();
            // Uses the same filter as the spreadsheet query: inputs for which Ore.AS gives null or
            // sets eon or U get no field. Field ids are "id" plus the input's index in W, so the
            // ids keep gaps where inputs were skipped.
            for (int index = 0; index < W.J(); index++)
            {
                Org input = (Org)W.D(index);
                OrH info = Ore.AS(input.n);
                if (info == null || info.eon || info.U)
                {
                    continue;
                }

                string field = Oen.a(input.n, "id" + index, input.y, input.W, input.o, input.eoa);
                if (input.enz)
                {
                    required.FN(field);
                }
                else
                {
                    optional.FN(field);
                }
            }

            // The form posts back to Ore.k() with the @phone tag.
            page.FN("  <form action=\"").FN(Ore.k() + "?@phone").FN("\" method=\"post\">\n");
            // Required fields are shown openly under their own heading. Optional fields go into a
            // section marked collapsed, and each group is written only when its buffer's L() is
            // above zero.
            if (required.L() > 0)
            {
                page.FN("    <h3>Required Parameters</h3>\n");
                page.FN(required);
            }

            if (optional.L() > 0)
            {
                page.FN("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                page.FN(optional);
                page.FN("</div>\n");
            }

            page.FN("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
            page.FN(Oen.M());
            string html = page.ToString();
            return html;
        }

        /// <summary>
        ///   Loads the operation meta-data from the specified file paths.
        /// </summary>
        /// <param name="paths">One or more file paths where the operation meta-data files can be found.</param>
        public void D(params string[] paths)
        {
            // Parsing runs only when paths is null, has no elements, or Ore.A(paths[0]) is false;
            // in any other case the call does nothing and the earlier definition stays as it was.
            if (paths == null || paths.Length <= 0 || !Ore.A(paths[0]))
            {
                // W, evg and evh are replaced before parsing so that a reload does not add to the
                // old lists; u, evi, evu and the scalar info fields are not reset here.
                W = new Oms();
                evg = new Oms();
                evh = new Oms();
                try
                {
                    // This object is passed to the parser as both callback arguments. The parser
                    // then calls Eu for each node, and Eu reads parser.etg, so parser must be
                    // assigned before the first parser.U call.
                    parser = new OkZ(this, this);
                    parser.L(true);
                    for (int index = 0; index < paths.Length; index++)
                    {
                        // Paths are read in the order given, skipping any for which Ore.A holds,
                        // and each node is added to W, evg, evh, u and evi in the order it occurs
                        // in the file.
                        if (!Ore.A(paths[index]))
                        {
                            parser.U(paths[index]);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        ///   Writes the operation information in the format requested by the context.
        /// </summary>
        /// <param name="context">Information about the operation being requested.</param>
        public void H(OCJ context)
        {
            // Dispatches on context.ewc.h. Each recognised value stores one rendered document in
            // context.ewc.eop through OPy.t, and any other value, including null, falls through to
            // the row listing in the final branch.
            if (context.ewc.h != null && context.ewc.h.Equals("infocon"))
            {
                string usage = BuildUsageText();
                context.ewc.eop = OPy.t(usage);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("wsdl"))
            {
                // The WSDL text comes from OeZ.R, given this definition and context.X().
                string wsdl = new OeZ().R(this, context.X());
                context.ewc.eop = OPy.t(wsdl);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("googlegadgetinfo"))
            {
                string gadget = BuildGadget();
                // The content type is set only when context.y("") is not null; the gadget body is
                // stored either way.
                if (context.y("") != null)
                {
                    context.y("").ij("Content-Type", "application/xml");
                }

                context.ewc.eop = OPy.t(gadget);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("iqy"))
            {
                // The spreadsheet query targets @html-x when Ore.D("ex_non_rss", context.ewc)
                // holds, and @html otherwise.
                string format = "@html";
                if (Ore.D("ex_non_rss", context.ewc))
                {
                    format = "@html-x";
                }

                string workbook = BuildExcelQuery(context.X(), format);
                if (context.y("") != null)
                {
                    context.y("").ij("Content-Type", "application/vnd.ms-excel");
                    // The download file name is GetTitle() plus .xml, so it matches the worksheet
                    // name inside the workbook.
                    context.y("").ij("Content-Disposition", "attachment; filename=" + GetTitle() + ".xml");
                }

                context.ewc.eop = OPy.t(workbook);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("infoxml"))
            {
                string xml = p();
                context.ewc.eop = OPy.t(xml);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("info-j"))
            {
                // The JSON branch sets its content type on context.y("") directly, then stores the
                // output of V().
                context.y("").ij("Content-Type", "application/json;charset=utf-8");
                string json = this.V();
                context.ewc.eop = OPy.t(json);
            }
            else if (context.ewc.h != null && context.ewc.h.Equals("phoneinfo"))
            {
                string html = BuildPhoneForm();
                context.ewc.eop = OPy.t(html);
            }
            else
            {
                // Default listing. The title is S when S is non-null and non-empty, otherwise
                // GetTitle(); the description is l, or a generated sentence built from GetTitle()
                // when l is null or empty.
                string title;
                string description;
                if (S != null && !S.Equals(""))
                {
                    title = S;
                }
                else
                {
                    title = GetTitle();
                }

                if (l != null && !l.Equals(""))
                {
                    description = l;
                }
                else
                {
                    description = "Usage information for the operation " + GetTitle() + ".";
                }

                // When j is set, the three missingInfoText sentences replace the description, each
                // followed by one space, so the text ends with a trailing space.
                if (j)
                {
                    description = "";
                    for (int index = 0; index < missingInfoText.Length; index++)
                    {
                        description = description + missingInfoText[index] + " ";
                    }
                }

                // The feed summary from context.c() gets the operation-level fields once, whatever
                // evl says.
                OPf summary = context.c();
                summary.ij("rss:title", title);
                summary.ij("rss:description", description);
                summary.ij("info:methods", v);
                summary.ij("info:keywords", i);
                summary.ij("info:url", O);
                summary.ij("info:treatas", E);
                summary.ij("info:properties", q);
                summary.ij("info:connection", evq);
                summary.ij("info:restrictuser", evr);
                summary.ij("info:restrictrole", evs);
                // A single row object from context.I() is reused for every record. Each record is
                // filled and passed to context.vc, and row.FP("*") is called before the next
                // record is filled. The info namespace is declared on the row before any info:
                // column is set.
                OPf row = context.I();
                row.iY("info", "http://www.melmetro.com/ns?RsbOps/v2/info");
                // The summary record is emitted only when evl equals C, which is its starting
                // value of 0.
                if (evl == C)
                {
                    row.ij("info:type", "summary");
                    row.ij("info:name", title);
                    row.ij("info:title", title);
                    row.ij("info:description", description);
                    row.ij("info:methods", v);
                    row.ij("info:keywords", i);
                    row.ij("info:url", O);
                    row.ij("info:treatas", E);
                    row.ij("info:properties", q);
                    row.ij("info:connection", evq);
                    row.ij("info:restrictuser", evr);
                    row.ij("info:restrictrole", evs);
                    // Every other-kind info property becomes its own other:key column on the
                    // summary record.
                    OmV others = evu.I();
                    while (others.hv())
                    {
                        string key = (string)others.hE();
                        string value = (string)evu.c(key);
                        row.ij("other:" + key, value);
                    }

                    context.vc(row);
                }

                // dataNames collects the attribute names listed as data, so that the input loop
                // below skips inputs with the same name and each such name is listed only once.
                Oms dataNames = new Oms();
                if (evh.J() != 0)
                {
                    for (int index = 0; index < evh.J(); index++)
                    {
                        row.FP("*");
                        Org attribute = (Org)evh.D(index);
                        // Attributes are listed only when Ore.cq(name, evf) holds; evf starts as
                        // "*".
                        if (!Ore.cq(attribute.n, evf))
                        {
                            continue;
                        }

                        row.ij("info:type", "data");
                        row.ij("info:name", attribute.n);
                        dataNames.Add(attribute.n);
                        row.ij("info:datatype", attribute.r);
                        row.ij("info:description", attribute.o);
                        row.ij("info:required", attribute.enz ? "true" : "false");
                        // string.Concat on a boxed bool gives "True" or "False" with a capital
                        // letter, unlike info:required, which writes lower-case "true" or "false".
                        row.ij("info:iskey", string.Concat((object)attribute.eob));
                        row.ij("info:isreadonly", string.Concat((object)attribute.eoc));
                        row.ij("info:normalized", string.Concat((object)attribute.eod));
                        row.ij("info:isnullable", string.Concat((object)attribute.eoe));
                        row.ij("info:properties", attribute.e);
                        row.ij("info:columnsize", attribute.b);
                        row.ij("info:precision", attribute.j);
                        row.ij("info:other", attribute.I);
                        row.ij("info:alias", attribute.l);
                        row.ij("info:scale", attribute.U);
                        row.ij("info:references", attribute.f);
                        row.ij("info:relationships", attribute.H);
                        // info:value is written only when the attribute has an allowed-values list
                        // with entries; otherwise the column is not set for this record.
                        if (attribute.eoa != null && attribute.eoa.J() > 0)
                        {
                            row.iu("info:value", attribute.eoa);
                        }

                        // info:default is set on every record, with a null value when W is null.
                        if (attribute.W != null)
                        {
                            row.ij("info:default", attribute.W);
                        }
                        else
                        {
                            row.ij("info:default", (string)null);
                        }

                        // Each other-kind property stored in the attribute's R map becomes its own
                        // other:key column.
                        OmV others = attribute.R.I();
                        while (others.hv())
                        {
                            string key = (string)others.hE();
                            string value = (string)attribute.R.c(key);
                            row.ij("other:" + key, value);
                        }

                        context.vc(row);
                    }
                }

                // Inputs are listed when evl is C or Y, that is 0 or 1; b also holds 1 and so
                // selects the same case.
                if (evl == C || evl == Y)
                {
                    for (int index = 0; index < W.J(); index++)
                    {
                        row.FP("*");
                        Org input = (Org)W.D(index);
                        // An input is skipped when it fails the evf filter or when an attr of the
                        // same name was already listed as data.
                        if (!(Ore.cq(input.n, evf) && !dataNames.Contains(input.n)))
                        {
                            continue;
                        }

                        row.ij("info:type", "input");
                        row.ij("info:name", input.n);
                        row.ij("info:datatype", input.r);
                        row.ij("info:description", input.o);
                        row.ij("info:required", input.enz ? "true" : "false");
                        // A null group is written as an empty string here, while source, style and
                        // the other columns are passed through unchanged.
                        row.ij("info:group", input.T ?? "");
                        row.ij("info:source", input.x);
                        row.ij("info:style", input.y);
                        row.ij("info:other", input.I);
                        row.ij("info:alias", input.l);
                        if (input.eoa != null && input.eoa.J() > 0)
                        {
                            row.iu("info:value", input.eoa);
                        }

                        if (input.W != null)
                        {
                            row.ij("info:default", input.W);
                        }
                        else
                        {
                            row.ij("info:default", (string)null);
                        }

                        OmV others = input.R.I();
                        while (others.hv())
                        {
                            string key = (string)others.hE();
                            string value = (string)input.R.c(key);
                            row.ij("other:" + key, value);
                        }

                        context.vc(row);
                    }
                }

                // Namespace and output rows exist only for operations without attr nodes, the same
                // split used by BuildUsageText and p().
                if (evh.J() == 0)
                {
                    // Namespace rows are written when evl is C or G, one row per entry of u with
                    // the URL from evi at the same index.
                    if (evl == C || evl == G)
                    {
                        for (int index = 0; index < u.J(); index++)
                        {
                            row.FP("*");
                            string prefix = (string)u.D(index);
                            string ns = (string)evi.D(index);
                            row.ij("info:prefix", prefix);
                            row.ij("info:namespace", ns);
                            row.ij("info:type", "namespace");
                            context.vc(row);
                        }
                    }

                    // Output rows are written when evl is C or P, and outputs go through the same
                    // evf filter as inputs.
                    if (evl == C || evl == P)
                    {
                        for (int index = 0; index < evg.J(); index++)
                        {
                            row.FP("*");
                            Org output = (Org)evg.D(index);
                            if (!Ore.cq(output.n, evf))
                            {
                                continue;
                            }

                            // A name with a colon is split at its first colon into prefix and
                            // local name by Omm.H and Omm.w. A name without a colon takes the
                            // first prefix in u, if there is one. For example, lat with u starting
                            // at geo is listed as geo:lat.
                            string prefix = "";
                            string localName = output.n;
                            int colon = localName.IndexOf(':');
                            if (colon != -1)
                            {
                                prefix = Omm.H(localName, 0, colon);
                                localName = Omm.w(localName, colon + 1);
                            }
                            else if (u.J() > 0)
                            {
                                prefix = (string)u.D(0);
                            }

                            row.ij("info:type", "output");
                            row.ij("info:name", (prefix.Length == 0 ? "" : prefix + ":") + localName);
                            row.ij("info:datatype", output.r);
                            row.ij("info:description", output.o);
                            row.ij("info:columnsize", output.b);
                            row.ij("info:precision", output.j);
                            row.ij("info:other", output.I);
                            row.ij("info:alias", output.l);
                            // info:ns is written only when there is a prefix. It is the URL from
                            // evi for the first matching entry of u; when no entry matches, the
                            // fixed anonymous namespace below is used.
                            if (!Ore.A(prefix))
                            {
                                int nsIndex;
                                for (nsIndex = 0; nsIndex < u.J(); nsIndex++)
                                {
                                    if (prefix.Equals((string)u.D(nsIndex)))
                                    {
                                        row.ij("info:ns", (string)evi.D(nsIndex));
                                        break;
                                    }
                                }

                                // nsIndex reaches u.J() only when the search loop ran to its end
                                // without a break, meaning no declared prefix matched.
                                if (nsIndex == u.J())
                                {
                                    row.ij("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
                                }
                            }

                            OmV others = output.R.I();
                            while (others.hv())
                            {
                                string key = (string)others.hE();
                                string value = (string)output.R.c(key);
                                row.ij("other:" + key, value);
                            }

                            context.vc(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Generates a Google Gadget configuration document.
        /// </summary>
        /// <returns>XML contents of the Google Gadget.</returns>
        private string BuildGadget()
        {
            // The gadget size, author fields, icon and title link are fixed values; the content
            // href is Ore.k() with the @igoogle tag.
            string height = "600";
            string width = "800";
            string author = "MelmeTro Gadget Generator";
            string authorEmail = "info@vendor.example";
            string scrolling = "true";
            string icon = "http://vendor.example/favicon.ico";
            string titleUrl = "http://www.vendor.example";
            string xml = "";
            string contentUrl = Ore.k();
            contentUrl += "?@igoogle";
            xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            xml += "\n\t<Module>";
            // The title attribute uses S as it stands, with no GetTitle fallback, so an operation
            // without a title gives an empty title.
            xml = xml + "\n\t\t<ModulePrefs title=\"" + S + "\"";
            xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
            xml = xml + "\n\t\t\t height=\"" + height + "\"";
            xml = xml + "\n\t\t\t width=\"" + width + "\"";
            xml = xml + "\n\t\t\t author=\"" + author + "\"";
            xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
            xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
            xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
            xml += "\n\t\t</ModulePrefs>";
            // Every input becomes a UserPref, with no filter through Ore.AS as the spreadsheet and
            // mobile renderers apply. Its required attribute is "true" only when enz is set.
            for (int index = 0; index < W.J(); index++)
            {
                Org input = (Org)W.D(index);
                string dataType = "string";
                string required = "false";
                string enumValues = "";
                if (input.enz)
                {
                    required = "true";
                }

                // An input with allowed values gets datatype enum and one EnumValue child per
                // value, in their stored order; every other input is a string.
                if (input.eoa != null && input.eoa.J() > 0)
                {
                    for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                    {
                        enumValues = enumValues + "\n\t\t\t<EnumValue value=\"" + input.eoa.D(valueIndex) + "\"/>";
                    }

                    dataType = "enum";
                }

                xml = xml + "\n\t\t<UserPref name=\"" + input.n + "\" display_name=\"" + input.o + "\"";
                xml = xml + " datatype=\"" + dataType + "\"";
                // A null default becomes default_value="", because concatenating a null string
                // appends nothing.
                xml = xml + " default_value=\"" + input.W + "\"";
                xml = xml + " required=\"" + required;
                // A UserPref with enum values is closed by an end tag after its children; any
                // other UserPref is self-closing.
                if (enumValues.Length > 0)
                {
                    xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
                }
                else
                {
                    xml = xml + "\"/>";
                }
            }

            xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>";
            xml += "\n\t</Module>";
            return xml;
        }

        /// <summary>
        /// Parser callback that does no work here; the node data this class keeps is handled in Eu.
        /// </summary>
        public void Cm(string a)
        {
        }

        public void Cj(string a)
        {
        }

        /// <summary>
        ///   Handles a node of the meta-data document: info, input, attr, ns or output.
        /// </summary>
        public void Eu(string prefix, string tag, string data, bool expand)
        {
            // Reads the properties of the node the parser is currently on, so this runs only
            // during D(paths) while parser is set. tag selects which object the properties fill:
            // the info fields, a new input, a new attribute, a namespace pair or a new output.
            OPD node = parser.etg;
            if (tag.Equals("info"))
            {
                // Info properties are matched on their lower-cased name, in the order of this
                // if-else chain, so the first test that matches wins. A prefix test accepts longer
                // names too: description and desc both set l, and prop and properties both set q.
                for (int index = 0; index < node.F.J(); index++)
                {
                    OkU property = (OkU)node.F.D(index);
                    string key = property.A().ToLower();
                    string value = property.n();
                    if (key.StartsWith("desc"))
                    {
                        l = value;
                    }
                    else if (key.StartsWith("url"))
                    {
                        O = value;
                    }
                    else if (key.StartsWith("title"))
                    {
                        S = value;
                    }
                    else if (key.StartsWith("style"))
                    {
                        this.J = value;
                    }
                    else if (key.Equals("link"))
                    {
                        evj = value;
                    }
                    else if (Omm.D(key, "strict"))
                    {
                        // Strict and validate are true only when the value reads "true" in any
                        // letter case; any other text counts as false, or 0 for evn.
                        evm = value.ToLower().Equals("true");
                    }
                    else if (Omm.D(key, "treatas"))
                    {
                        E = value;
                    }
                    else if (Omm.D(key, "keywords"))
                    {
                        i = value;
                    }
                    else if (key.StartsWith("prop"))
                    {
                        q = value;
                    }
                    else if (Omm.D(key, "validate"))
                    {
                        evn = value.ToLower().Equals("true") ? 1 : 0;
                    }
                    else if (Omm.D(key, "compileoptions"))
                    {
                        // Replaces the whole compileOptions map; ParseCompileOptions returns null
                        // when Ore.A(value) holds, which w treats as having no options.
                        compileOptions = ParseCompileOptions(value);
                    }
                    else if (Omm.D(key, "connection"))
                    {
                        evq = value;
                    }
                    else if (Omm.D(key, "restrictuser"))
                    {
                        evr = value;
                    }
                    else if (Omm.D(key, "restrictrole"))
                    {
                        evs = value;
                    }
                    else if (property.I().Equals("other"))
                    {
                        evu.A(key, value);
                    }
                }
            }
            else if (tag.Equals("input"))
            {
                // A fresh Org is filled from the node's properties and appended to W only after
                // all properties are read, so properties of one node may come in any order.
                Org input = new Org();
                for (int index = 0; index < node.F.J(); index++)
                {
                    OkU property = (OkU)node.F.D(index);
                    string key = property.A().ToLower();
                    string value = property.n();
                    string kind = property.I().ToLower();
                    // For inputs the kind is compared in lower case and tested first, so
                    // other-kind properties only ever go into the R map and never set a standard
                    // field.
                    if (kind.Equals("other"))
                    {
                        input.R.A(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        input.o = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        input.n = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        input.enz = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("def"))
                    {
                        input.W = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        input.r = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        // The values list comes from Ore.cG(value, ",") and each piece is trimmed
                        // in place, so spaces around the commas do not become part of the allowed
                        // values compared later in n and ProcessInputs.
                        input.eoa = Ore.cG(value, ",");
                        for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                        {
                            string item = (string)input.eoa.D(valueIndex);
                            input.eoa.V(item.Trim(), valueIndex);
                        }
                    }
                    else if (key.StartsWith("style"))
                    {
                        input.y = value;
                    }
                    else if (key.Equals("source") || key.Equals("src"))
                    {
                        // The raw source text is replaced by info.e from Ore.AS, or by null when
                        // Ore.AS gives null or sets eon or U. So x holds the resolved name that
                        // ProcessInputs later looks up in the cache.
                        input.x = value;
                        OrH info = Ore.AS(input.x);
                        if (info == null || info.eon || info.U)
                        {
                            input.x = null;
                        }
                        else
                        {
                            input.x = info.e;
                        }
                    }
                    else if (key.Equals("group"))
                    {
                        // group, source and src must match exactly, unlike the prefix tests around
                        // them.
                        input.T = value;
                    }
                    else if (key.StartsWith("key"))
                    {
                        input.eob = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("prop"))
                    {
                        input.e = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        input.I = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        input.l = value;
                    }
                    else if (key.StartsWith("validate"))
                    {
                        // validate sets the per-input flag that ResolveFlag reads: 1 for "true" in
                        // any letter case, 0 for any other text.
                        input.v = value.ToLower().Equals("true") ? 1 : 0;
                    }
                }

                W.V(input);
            }
            else if (tag.Equals("attr"))
            {
                Org attribute = new Org();
                // Records whether isnullable was seen, so that a key property does not overwrite
                // an explicit nullable setting given earlier on the same node.
                bool nullableSet = false;
                for (int index = 0; index < node.F.J(); index++)
                {
                    OkU property = (OkU)node.F.D(index);
                    string key = property.A().ToLower();
                    string kind = property.I().ToLower();
                    string value = property.n();
                    if (kind.Equals("other"))
                    {
                        attribute.R.A(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        attribute.o = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        attribute.n = value;
                    }
                    else if (key.StartsWith("style"))
                    {
                        attribute.y = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        attribute.enz = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("def"))
                    {
                        attribute.W = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        attribute.r = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        attribute.eoa = Ore.cG(value, ",");
                        for (int valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                        {
                            string item = (string)attribute.eoa.D(valueIndex);
                            attribute.eoa.V(item.Trim(), valueIndex);
                        }
                    }
                    else if (key.StartsWith("key"))
                    {
                        attribute.eob = value.ToLower().Equals("true");
                        // A key attribute defaults to not nullable and a non-key to nullable,
                        // unless isnullable came earlier. For example, key=true alone gives eoe
                        // false, isnullable=true followed by key=true keeps eoe true, and key=true
                        // followed by isnullable=true also ends with eoe true.
                        if (!nullableSet)
                        {
                            attribute.eoe = !attribute.eob;
                        }
                    }
                    else if (key.StartsWith("readonly"))
                    {
                        attribute.eoc = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("normalized"))
                    {
                        attribute.eod = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("isnullable"))
                    {
                        attribute.eoe = value.ToLower().Equals("true");
                        nullableSet = true;
                    }
                    else if (key.StartsWith("prop"))
                    {
                        attribute.e = value;
                    }
                    else if (Omm.D(key, "columnsize"))
                    {
                        attribute.b = value;
                    }
                    else if (Omm.D(key, "precision"))
                    {
                        attribute.j = value;
                    }
                    else if (Omm.D(key, "decimaldigits") || Omm.D(key, "numericscale") || Omm.D(key, "scale"))
                    {
                        attribute.U = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        attribute.I = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        attribute.l = value;
                    }
                    else if (key.StartsWith("reference"))
                    {
                        attribute.f = value;
                    }
                    else if (key.StartsWith("validate"))
                    {
                        attribute.v = value.ToLower().Equals("true") ? 1 : 0;
                    }
                    else if (key.StartsWith("relationships"))
                    {
                        attribute.H = value;
                    }
                }

                evh.V(attribute);
            }
            else if (tag.Equals("ns"))
            {
                // A namespace node yields a prefix (keys starting with pref) and a URL (keys
                // starting with name); both are passed to ns.p before being stored.
                Orm ns = new Orm();
                for (int index = 0; index < node.F.J(); index++)
                {
                    OkU property = (OkU)node.F.D(index);
                    string key = property.A().ToLower();
                    string value = property.n();
                    if (key.StartsWith("pref"))
                    {
                        ns.Q = value;
                    }
                    else if (key.StartsWith("name"))
                    {
                        ns.H = value;
                    }
                }

                ns.p(ns.Q, ns.H);
                // A node without a prefix is not stored. Prefix and URL are appended together,
                // keeping u and evi at the same length, and every reader pairs u.D(i) with
                // evi.D(i) on that basis.
                if (ns.Q != null)
                {
                    u.V(ns.Q);
                    evi.V(ns.H);
                }
            }
            else if (tag.Equals("output"))
            {
                // Outputs take only descriptive fields; they have no required flag, default or
                // allowed values.
                Org output = new Org();
                for (int index = 0; index < node.F.J(); index++)
                {
                    OkU property = (OkU)node.F.D(index);
                    string key = property.A().ToLower();
                    string kind = property.I().ToLower();
                    string value = property.n();
                    if (kind.Equals("other"))
                    {
                        output.R.A(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        output.o = value;
                    }
                    else if (key.Equals("name"))
                    {
                        // For outputs the name key must be exactly name; the input and attr
                        // branches accept any key starting with nam.
                        output.n = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        output.r = value;
                    }
                    else if (key.Equals("group"))
                    {
                        output.T = value;
                    }
                    else if (Omm.D(key, "columnsize"))
                    {
                        output.b = value;
                    }
                    else if (Omm.D(key, "precision"))
                    {
                        output.j = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        output.I = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        output.l = value;
                    }
                }

                evg.V(output);
            }
        }

        public void Cu(string a)
        {
        }

        public void Wv(int a, string e)
        {
        }

        public void WO(string a, string[] e)
        {
        }

        public void CY(string a)
        {
        }

        public void Cd(string a)
        {
        }

        public void CC(string a)
        {
        }

        public void WG(string a, string e)
        {
        }

        public void EY(string a, string e, string h, bool s)
        {
        }

        public void Wx(string a, string e)
        {
        }

        /// <summary>
        ///   Renders an operation parameter (attribute) node's string contents.
        /// </summary>
        /// <param name="attribute">Operation inputs structure</param>
        /// <returns>string containing attribute node contents</returns>
        private string FormatAttribute(Org attribute)
        {
            // Produces one line with the padded name and the description. Allowed values follow on
            // their own line, joined with commas, and the default on another line when W is not
            // null, both under an empty padded label so they line up under the description.
            string text = "";
            text = text + " " + PadLabel(attribute.n) + attribute.o + "\n";
            if (attribute.eoa != null && attribute.eoa.J() > 0)
            {
                text = text + " " + PadLabel("") + " Allowed Values : ";
                for (int index = 0; index < attribute.eoa.J(); index++)
                {
                    if (index != 0)
                    {
                        text += ", ";
                    }

                    text += (string)attribute.eoa.D(index);
                }

                text += "\n";
            }

            if (attribute.W != null)
            {
                text = text + " " + PadLabel("") + " Default : " + attribute.W + "\n";
            }

            return text;
        }

        /// <summary>
        ///   Pads a label to 20 characters and appends a separator.
        /// </summary>
        private string PadLabel(string label)
        {
            string format = "{0,-20}";
            // {0,-20} pads the label on the right to 20 characters and does not cut longer labels.
            // For example, Name becomes Name followed by 16 spaces and then " : ", while a
            // 25-character name pushes its description 5 characters further right.
            string result = string.Format(format, (object)label) + " : ";
            return result;
        }

        /// <summary>
        ///   Accessor for the default namespace prefix.
        /// </summary>
        public string o()
        {
            // evk is "" until D(OPf, OCJ) stores the first declared prefix in it.
            string result = evk;
            return result;
        }

        /// <summary>
        ///   Accessor for description.
        /// </summary>
        public string U()
        {
            string result = l;
            return result;
        }

        /// <summary>
        ///   Collects the data attribute values from the posted data and the inputs, validates them and fills in the
        ///   feed information of the context.
        /// </summary>
        /// <param name="input">the request inputs</param>
        /// <param name="context">the request context</param>
        /// <returns>the collected values</returns>
        public OPf n(OPf input, OCJ context)
        {
            // Gathers one value per data attribute from posted data, the path and the request
            // inputs, checks each value, then adds the plain inputs through ProcessInputs and
            // fills the feed summary.
            OPf summary = context.c();
            OPf postData = context.Z("_postdata");
            postData.H(true);
            OPf pathInfo = new OPf("pathinfo_item");
            // Ore.cL reads summary's odata:path into pathInfo; when it succeeds, the response is
            // switched to entry format through Ore.U.
            bool hasPath = Ore.cL(summary.iT("odata:path", false), pathInfo);
            if (hasPath)
            {
                Ore.U("FormatAsEntry", context.ewc);
            }

            bool isJson = false;
            // The posted body is taken from odata:postdata, then atom:postdata, then
            // json:postdata, first one found; isJson is set only when the JSON key supplied it.
            string body = summary.iT("odata:postdata", false);
            if (body == null)
            {
                body = summary.iT("atom:postdata", false);
            }

            if (body == null)
            {
                body = summary.iT("json:postdata", false);
                isJson = body != null;
            }

            // A body is parsed into postData through Ore.c and Ore.AP, and it also switches the
            // response to entry format.
            if (body != null)
            {
                Ore.c(context, postData, body, isJson);
                Ore.AP(postData);
                Ore.U("FormatAsEntry", context.ewc);
            }

            OPf result = new OPf("info_item");
            Oms keyNames = new Oms();
            for (int index = 0; index < evh.J(); index++)
            {
                Org attribute = (Org)evh.D(index);
                // Spaces are removed from the attribute name before Ore.AS resolves it; a name it
                // cannot resolve stops the whole request with a Dxx error.
                OrH info = Ore.AS(attribute.n.Replace(" ", ""));
                if (info == null)
                {
                    throw new Dxx(operationName, "Info could not be processed. An invalid attribute name '" + attribute.n + "' was used.");
                }

                // Key attributes are collected, by resolved name, so the single-key path default
                // below can be applied.
                if (attribute.eob)
                {
                    keyNames.Add(info.e);
                }

                if (!(info.eon || info.U))
                {
                    // Lookup order for a single value: posted data under the alias (or the name
                    // when Ore.A holds for the alias), posted data under info.e, posted data under
                    // info.r, then the request under info.e and under info.r. The first non-null
                    // value wins.
                    string value = postData.iT(Ore.A(attribute.l) ? attribute.n : attribute.l, false);
                    if (value == null)
                    {
                        value = postData.iT(info.e, false);
                    }

                    if (value == null)
                    {
                        value = postData.iT(info.r, false);
                    }

                    // A path segment for this attribute is copied into the summary as
                    // odatapath:name, whether or not a value was found.
                    if (pathInfo.D(info.e) != null)
                    {
                        summary.iu("odatapath:" + info.e, pathInfo.D(info.e));
                    }

                    // More than one request value under info.e is an error even when posted data
                    // already supplied the value.
                    int count = input.iK(info.e, true);
                    if (count > 1)
                    {
                        throw new Dxx(operationName, "The data table " + GetTitle() + " expects a single value for the attribute '" + attribute.n + "'. More than one value was provided.");
                    }

                    if (value == null)
                    {
                        value = input.D(info.e);
                    }

                    if (value == null)
                    {
                        value = input.D(info.r);
                    }

                    if (value != null)
                    {
                        // The allowed-values loop stops at the first match, so allowed is only
                        // complete when nothing matched. For example, with a, b, c the value b
                        // passes at index 1, while x runs the loop to index 3 and the error lists
                        // a, b, c.
                        if (attribute.eoa != null && attribute.eoa.J() > 0)
                        {
                            string allowed = "";
                            int valueIndex;
                            for (valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                            {
                                if (valueIndex != 0)
                                {
                                    allowed += ", ";
                                }

                                allowed += (string)attribute.eoa.D(valueIndex);
                                if (value.Equals((string)attribute.eoa.D(valueIndex)))
                                {
                                    break;
                                }
                            }

                            if (valueIndex == attribute.eoa.J())
                            {
                                throw new Dxx(operationName, "The data table " + GetTitle() + " expects one of the following as a value for the attribute '" + attribute.n + "'. The eligible values are: " + allowed);
                            }
                        }

                        // Markup checking runs when either the operation flag evn or the attribute
                        // flag v resolves to true.
                        if (ResolveFlag(evn) || ResolveFlag(attribute.v))
                        {
                            if (!IsSafeContent(value))
                            {
                                throw sse.A(operationName, "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.n, GetTitle() });
                            }
                        }
                    }

                    // The value is stored under info.e even when it is null, so result carries an
                    // entry for every plain data attribute.
                    result.iu(info.e, value);
                }
                else if (info.eon)
                {
                    // List-valued attributes (eon set) take all request values under info.r; each
                    // value is checked on its own, and the whole list is stored under info.r.
                    Oms values = input.ib(info.r, true);
                    if (values != null)
                    {
                        for (int valueIndex = 0; valueIndex < values.J(); valueIndex++)
                        {
                            string value = (string)values.L(valueIndex);
                            if (attribute.eoa != null && attribute.eoa.J() > 0)
                            {
                                string allowed = "";
                                int allowedIndex;
                                for (allowedIndex = 0; allowedIndex < attribute.eoa.J(); allowedIndex++)
                                {
                                    if (allowedIndex != 0)
                                    {
                                        allowed += ", ";
                                    }

                                    allowed += (string)attribute.eoa.D(allowedIndex);
                                    if (value.Equals((string)attribute.eoa.D(allowedIndex)))
                                    {
                                        break;
                                    }
                                }

                                if (allowedIndex == attribute.eoa.J())
                                {
                                    throw new Dxx(operationName, "The operation " + GetTitle() + " expects one of the following as a value for the attribute '" + attribute.n + "'. The eligible values are: " + allowed);
                                }
                            }

                            if (ResolveFlag(evn) || ResolveFlag(attribute.v))
                            {
                                if (!IsSafeContent(value))
                                {
                                    throw sse.A(operationName, "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.n, GetTitle() });
                                }
                            }
                        }
                    }

                    result.iu(info.r, values);
                }
                else
                {
                    // An attribute whose name resolves with U set but eon clear cannot be filled,
                    // so it stops the request.
                    throw new Dxx(operationName, "Info could not be processed. An invalid attribute name '" + attribute.n + "' was used.");
                }
            }

            // With exactly one key attribute and no value for it, a _defaultVALUE from the path
            // becomes that key's odatapath entry.
            if (keyNames.J() == 1 && result.D((string)keyNames.D(0)) == null && pathInfo.iT("_defaultVALUE", false) != null)
            {
                summary.iu("odatapath:" + (string)keyNames.D(0), pathInfo.iT("_defaultVALUE", false));
            }

            // A null cache name means the cache step inside ProcessInputs is skipped here, unlike
            // D(OPf, OCJ).
            ProcessInputs(context, result, input, (string)null);
            // Only when context.J(8) holds are rows@next and iterator@key copied from input, and
            // only if result does not already hold them.
            if (context.J(8))
            {
                string nextKey = "rows@next";
                string next = input.iT(nextKey, true);
                if (next != null && result.iT(nextKey, false) == null)
                {
                    result.iu(nextKey, next);
                }

                string iteratorKey = "iterator@key";
                string iterator = input.iT(iteratorKey, true);
                if (iterator != null && result.iT(iteratorKey, false) == null)
                {
                    result.iu(iteratorKey, iterator);
                }
            }

            // The summary gets _opname and rss:title from GetTitle (S when S is not empty), and
            // rss:description from l.
            summary.iu("_opname", GetTitle());
            if (S.Length > 0)
            {
                summary.ij("rss:title", S);
            }
            else
            {
                summary.ij("rss:title", GetTitle());
            }

            summary.ij("rss:description", l);
            // rss:link is set only when the summary has none yet, preferring evj over the
            // generated @html link.
            if (summary.cH("rss:link") == 0)
            {
                if (evj.Length > 0)
                {
                    summary.ij("rss:link", evj);
                }
                else
                {
                    string link = Ore.k() + "?@html";
                    if (link.Length > 0)
                    {
                        summary.ij("rss:link", link);
                    }
                }
            }

            return result;
        }

        /// <summary>
        ///   Processes the input attributes for an operation. Inputs can come from the request, a cache or the
        ///   defaults. Throws an exception if a required input is not provided or a value is not allowed.
        /// </summary>
        /// <param name="context">the request context</param>
        /// <param name="target">OPf to contain the inputs for the operation</param>
        /// <param name="source">OPf holding the request inputs</param>
        /// <param name="cacheName">Name of the incoming cache</param>
        private void ProcessInputs(OCJ context, OPf target, OPf source, string cacheName)
        {
            for (int index = 0; index < W.J(); index++)
            {
                Org input = (Org)W.D(index);
                // Spaces are removed from the name before Ore.AS resolves it, matching the
                // treatment of attributes in n; an unresolvable name throws.
                string name = input.n.Replace(" ", "");
                OrH info = Ore.AS(name);
                if (info == null)
                {
                    throw sse.A(operationName, "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { input.n });
                }

                // Plain inputs accept one value. List inputs (eon) take every value. Inputs with U
                // set but eon clear treat their name as a pattern that may match several request
                // keys.
                if (!(info.eon || info.U))
                {
                    bool found = false;
                    string value = null;
                    int count = source.iK(info.r, true);
                    // Exactly one request value is found and checked. Two or more are an error.
                    // With none, the lookup falls back to the cache and then to the default.
                    if (count == 1)
                    {
                        found = true;
                        value = source.D(info.r);
                        if (input.eoa != null && input.eoa.J() > 0)
                        {
                            string allowed = "";
                            int allowedIndex;
                            for (allowedIndex = 0; allowedIndex < input.eoa.J(); allowedIndex++)
                            {
                                if (allowedIndex != 0)
                                {
                                    allowed += ", ";
                                }

                                allowed += (string)input.eoa.D(allowedIndex);
                                if (value.Equals((string)input.eoa.D(allowedIndex)))
                                {
                                    break;
                                }
                            }

                            if (allowedIndex == input.eoa.J())
                            {
                                throw sse.A(operationName, "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetTitle(), input.n, allowed });
                            }
                        }

                        if (ResolveFlag(evn) || ResolveFlag(input.v))
                        {
                            if (!IsSafeContent(value))
                            {
                                throw sse.A(operationName, "Invalid input for attribute {0} to operation {1}.", new object[] { input.n, GetTitle() });
                            }
                        }
                    }
                    else if (count > 1)
                    {
                        throw sse.A(operationName, "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetTitle(), input.n });
                    }

                    // The cache is consulted only when the input has a resolved source x and a
                    // cache name was given; a non-null cached value counts as found.
                    if (!found && !Ore.A(input.x))
                    {
                        string cached = null;
                        if (cacheName != null)
                        {
                            Owi cache = new Owi(cacheName);
                            cached = cache.c(input.x);
                        }

                        if (cached != null)
                        {
                            value = cached;
                            found = true;
                        }
                    }

                    // A default counts as found, so a required input that has a default never
                    // fails. For example, a required input with default 10 and no request value
                    // stores 10.
                    if (!found && input.W != null)
                    {
                        value = input.W;
                        found = true;
                    }

                    // Raised only after the request, cache and default have all failed to supply a
                    // value.
                    if (input.enz && !found)
                    {
                        throw sse.A(operationName, "The attribute {0} is required by {1}.", new object[] { input.n, GetTitle() });
                    }

                    // Nothing is written for an optional input that has no value, so target holds
                    // no entry for it.
                    if (found)
                    {
                        target.iu(info.r, value);
                    }
                }
                else if (info.eon)
                {
                    Oms values = source.ib(info.r, true);
                    // A required list input fails when ib gives null or a list with J() of 0; for
                    // optional inputs the list, even null, is still stored below.
                    if (input.enz && (values == null || values.J() == 0))
                    {
                        throw sse.A(operationName, "The attribute {0} is required by {1}.", new object[] { input.n, GetTitle() });
                    }

                    if (values != null)
                    {
                        for (int valueIndex = 0; valueIndex < values.J(); valueIndex++)
                        {
                            string value = (string)values.L(valueIndex);
                            if (input.eoa != null && input.eoa.J() > 0)
                            {
                                string allowed = "";
                                int allowedIndex;
                                for (allowedIndex = 0; allowedIndex < input.eoa.J(); allowedIndex++)
                                {
                                    if (allowedIndex != 0)
                                    {
                                        allowed += ", ";
                                    }

                                    allowed += (string)input.eoa.D(allowedIndex);
                                    if (value.Equals((string)input.eoa.D(allowedIndex)))
                                    {
                                        break;
                                    }
                                }

                                if (allowedIndex == input.eoa.J())
                                {
                                    throw sse.A(operationName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetTitle(), input.n, allowed });
                                }
                            }

                            if (ResolveFlag(evn) || ResolveFlag(input.v))
                            {
                                if (!IsSafeContent(value))
                                {
                                    throw sse.A(operationName, "Invalid input for attribute {0} to operation {1}.", new object[] { input.n, GetTitle() });
                                }
                            }
                        }
                    }

                    target.iu(info.r, values);
                }
                else
                {
                    // The input's name is passed to ir as a pattern. A required pattern must match
                    // at least one request key, and each matching key is copied with all its
                    // values under its own name.
                    Oms names = source.ir(input.n, true);
                    if (input.enz && names.J() == 0)
                    {
                        throw sse.A(operationName, "At least one attribute matching {0} is required to call the operation {1}.", new object[] { input.n, GetTitle() });
                    }

                    for (int nameIndex = 0; nameIndex < names.J(); nameIndex++)
                    {
                        string matchName = (string)names.D(nameIndex);
                        Oms values = source.ib(matchName, true);
                        if (values != null)
                        {
                            for (int valueIndex = 0; valueIndex < values.J(); valueIndex++)
                            {
                                string value = (string)values.L(valueIndex);
                                if (input.eoa != null && input.eoa.J() > 0)
                                {
                                    string allowed = "";
                                    int allowedIndex;
                                    for (allowedIndex = 0; allowedIndex < input.eoa.J(); allowedIndex++)
                                    {
                                        // The allowed list in this branch is built with a newline
                                        // after each value instead of a comma; otherwise the match
                                        // rule is the same as above.
                                        allowed = allowed + (string)input.eoa.D(allowedIndex) + "\n";
                                        if (value.Equals((string)input.eoa.D(allowedIndex)))
                                        {
                                            break;
                                        }
                                    }

                                    if (allowedIndex == input.eoa.J())
                                    {
                                        throw sse.A(operationName, "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetTitle(), input.n, allowed });
                                    }
                                }

                                if (ResolveFlag(evn) || ResolveFlag(input.v))
                                {
                                    if (!IsSafeContent(value))
                                    {
                                        throw sse.A(operationName, "Invalid input for attribute {0} to operation {1}.", new object[] { matchName, GetTitle() });
                                    }
                                }
                            }
                        }

                        target.iu(matchName, values);
                    }
                }
            }
        }

        /// <summary>
        ///   Returns the input attributes for an operation and fills in the feed information of the context.
        /// </summary>
        /// <param name="input">the request inputs</param>
        /// <param name="context">the request context</param>
        public OPf D(OPf input, OCJ context)
        {
            OPf feed = context.I();
            OPf summary = context.c();
            // The cache name comes from context.ewc.u, so declared inputs with a source can be
            // filled from it when the request omits them.
            string cacheName = context.ewc.u;
            OPf result = new OPf("info_item");
            ProcessInputs(context, result, input, cacheName);
            summary.iu("_opname", GetTitle());
            if (S.Length > 0)
            {
                summary.ij("rss:title", S);
            }
            else
            {
                summary.ij("rss:title", GetTitle());
            }

            summary.ij("rss:description", l);
            if (summary.cH("rss:link") == 0)
            {
                if (evj.Length > 0)
                {
                    summary.ij("rss:link", evj);
                }
                else
                {
                    string link = Ore.k() + "?@html";
                    if (link.Length > 0)
                    {
                        summary.ij("rss:link", link);
                    }
                }
            }

            // rss:treatas is added only when the summary has none yet and E is set.
            if (summary.cH("rss:treatas") == 0 && E != null)
            {
                summary.ij("rss:treatas", E);
            }

            // Namespaces are declared from last to first, so the first declared prefix is handled
            // last and becomes the feed's default prefix and evk. For example, u = a, b declares
            // b, then a, and sets evk to a.
            for (int index = u.J() - 1; index >= 0; index--)
            {
                string prefix = (string)u.D(index);
                string ns = (string)evi.D(index);
                feed.iY(prefix, ns);
                if (index == 0)
                {
                    feed.L(prefix);
                    evk = prefix;
                }
            }

            return result;
        }

        /// <summary>
        ///   Writes the operation information into the given OPf.
        /// </summary>
        /// <param name="target">OPf to contain the output</param>
        public void p(OPf target)
        {
            // Writes the definition as parallel lists keyed by info:… names, where entry k of
            // every list describes the same input, output or attribute.
            target.iu("info:operation", this.m);
            target.iu("info:operation@title", S);
            target.iu("info:operation@description", l);
            target.iu("info:operation@methods", v);
            // Operations without attr nodes get the prefix, input and output lists; operations
            // with attr nodes get only the attr lists.
            if (evh.J() == 0)
            {
                Oms prefixes = new Oms();
                Oms namespaces = new Oms();
                for (int index = 0; index < u.J(); index++)
                {
                    string prefix = (string)u.D(index);
                    string ns = (string)evi.D(index);
                    prefixes.Add(prefix);
                    namespaces.Add(ns);
                }

                target.iu("info:prefix", prefixes);
                target.iu("info:prefix@ns", namespaces);
                Oms names = new Oms();
                Oms descriptions = new Oms();
                Oms defaults = new Oms();
                Oms sources = new Oms();
                Oms styles = new Oms();
                Oms groups = new Oms();
                Oms types = new Oms();
                Oms others = new Oms();
                Oms aliases = new Oms();
                Oms keys = new Oms();
                Oms allowedValues = new Oms();
                Oms required = new Oms();
                Oms nullDefaults = new Oms();
                for (int index = 0; index < W.J(); index++)
                {
                    Org input = (Org)W.D(index);
                    names.Add(input.n);
                    descriptions.Add(input.o);
                    // A null default is written as "" with nulldefault "true", so a reader can
                    // tell it apart from a default that really is an empty string.
                    if (input.W == null)
                    {
                        defaults.Add("");
                        nullDefaults.Add("true");
                    }
                    else
                    {
                        defaults.Add(input.W);
                        nullDefaults.Add("false");
                    }

                    sources.Add(input.x);
                    styles.Add(input.y);
                    groups.Add(input.T);
                    types.Add(input.r);
                    others.Add(input.I);
                    aliases.Add(input.l);
                    keys.Add(input.eob ? "true" : "false");
                    string valueList = "";
                    if (input.eoa != null && input.eoa.J() > 0)
                    {
                        for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                        {
                            if (valueIndex != 0)
                            {
                                valueList += ",";
                            }

                            valueList += (string)input.eoa.D(valueIndex);
                        }
                    }

                    allowedValues.Add(valueList);
                    // string.Concat on the boxed bool gives "True" or "False", while the key list
                    // written above uses lower-case text.
                    required.Add(string.Concat((object)input.enz));
                }

                target.iu("info:input@name", names);
                target.iu("info:input@description", descriptions);
                target.iu("info:input@default", defaults);
                target.iu("info:input@nulldefault", nullDefaults);
                target.iu("info:input@source", sources);
                target.iu("info:input@style", styles);
                target.iu("info:input@group", groups);
                target.iu("info:input@ds:type", types);
                target.iu("info:input@other", others);
                target.iu("info:input@alias", aliases);
                target.iu("info:input@key", keys);
                target.iu("info:input@required", required);
                // Names, types, descriptions, others and aliases get new lists for the outputs;
                // the input lists were already handed to target.
                names = new Oms();
                types = new Oms();
                descriptions = new Oms();
                others = new Oms();
                aliases = new Oms();
                for (int index = 0; index < evg.J(); index++)
                {
                    Org output = (Org)evg.D(index);
                    names.Add(output.n);
                    descriptions.Add(output.o);
                    types.Add(output.r);
                    others.Add(output.I);
                    aliases.Add(output.l);
                }

                target.iu("info:output", names);
                target.iu("info:output@description", descriptions);
                target.iu("info:output@datatype", types);
                target.iu("info:output@other", others);
                target.iu("info:output@alias", aliases);
            }
            else
            {
                Oms names = new Oms();
                Oms descriptions = new Oms();
                Oms styles = new Oms();
                Oms types = new Oms();
                Oms others = new Oms();
                Oms aliases = new Oms();
                Oms keys = new Oms();
                Oms allowedValues = new Oms();
                Oms readOnly = new Oms();
                for (int index = 0; index < evh.J(); index++)
                {
                    Org attribute = (Org)evh.D(index);
                    names.Add(attribute.n);
                    descriptions.Add(attribute.o);
                    styles.Add(attribute.y);
                    types.Add(attribute.r);
                    others.Add(attribute.I);
                    aliases.Add(attribute.l);
                    // Attribute keys and readonly flags are written as lower-case "true" or
                    // "false".
                    keys.Add(attribute.eob ? "true" : "false");
                    readOnly.Add(attribute.eoc ? "true" : "false");
                    string valueList = "";
                    if (attribute.eoa != null && attribute.eoa.J() > 0)
                    {
                        for (int valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                        {
                            if (valueIndex != 0)
                            {
                                valueList += ",";
                            }

                            valueList += (string)attribute.eoa.D(valueIndex);
                        }
                    }

                    allowedValues.Add(valueList);
                }

                target.iu("info:attr@name", names);
                target.iu("info:attr@description", descriptions);
                target.iu("info:attr@style", styles);
                target.iu("info:attr@xs:type", types);
                target.iu("info:attr@other", others);
                target.iu("info:attr@alias", aliases);
                target.iu("info:attr@key", keys);
                target.iu("info:attr@readonly", readOnly);
            }
        }

        /// <summary>
        ///   Returns the operation meta-data in XML format.
        /// </summary>
        public string p()
        {
            // Builds the short info XML: operation attributes on the root, then either the ns,
            // input and output elements or, when evh.J() is not zero, only attr elements.
            OmZ a = new OmZ();
            a.FN("<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ");
            a.FN("xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ");
            a.FN("title=\"").FN(S).FN("\"");
            a.FN(" methods=\"").FN(v).FN("\"");
            a.FN(" description=\"").FN(U()).FN("\">\n");
            if (evh.J() == 0)
            {
                for (int index = 0; index < u.J(); index++)
                {
                    string prefix = (string)u.D(index);
                    string ns = (string)evi.D(index);
                    a.FN("<ns prefix=\"").FN(prefix).FN("\" name=\"").FN(ns).FN("\"/>\n");
                }

                for (int index = 0; index < W.J(); index++)
                {
                    Org input = (Org)W.D(index);
                    a.FN("<input name=\"").FN(input.n).FN("\" ");
                    // Only description and default pass through Ore.S; name, source, style, group,
                    // type, other and alias are appended as they are.
                    a.FN("description=\"").FN(Ore.S(input.o)).FN("\" ");
                    // The default is written only when Ore.A does not hold for it, unlike c(),
                    // which writes any non-null default.
                    if (!Ore.A(input.W))
                    {
                        a.FN("default=\"").FN(Ore.S(input.W)).FN("\" ");
                    }

                    if (!Ore.A(input.x))
                    {
                        a.FN("source=\"").FN(input.x).FN("\" ");
                    }

                    if (!Ore.A(input.y))
                    {
                        a.FN("style=\"").FN(input.y).FN("\" ");
                    }

                    if (!Ore.A(input.T))
                    {
                        a.FN("group=\"").FN(input.T).FN("\" ");
                    }

                    if (!Ore.A(input.r))
                    {
                        a.FN("xs:type=\"").FN(input.r).FN("\" ");
                    }

                    if (!Ore.A(input.I))
                    {
                        a.FN("other=\"").FN(input.I).FN("\" ");
                    }

                    if (!Ore.A(input.l))
                    {
                        a.FN("alias=\"").FN(input.l).FN("\" ");
                    }

                    if (input.eob)
                    {
                        a.FN("key=\"true\" ");
                    }

                    if (input.eoa != null && input.eoa.J() > 0)
                    {
                        a.FN("values=\"");
                        for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                        {
                            if (valueIndex != 0)
                            {
                                a.FN(",");
                            }

                            a.FN((string)input.eoa.D(valueIndex));
                        }

                        a.FN("\" ");
                    }

                    // required is written for every input, and key only when it is true.
                    a.FN("required=\"");
                    a.FN((object)input.enz);
                    a.FN("\" ");
                    a.FN("/>\n");
                }

                for (int index = 0; index < evg.J(); index++)
                {
                    Org output = (Org)evg.D(index);
                    a.FN("<output name=\"").FN(output.n).FN("\" ");
                    if (!Ore.A(output.r))
                    {
                        a.FN("xs:type=\"").FN(output.r).FN("\" ");
                    }

                    if (!Ore.A(output.I))
                    {
                        a.FN("other=\"").FN(output.I).FN("\" ");
                    }

                    if (!Ore.A(output.l))
                    {
                        a.FN("alias=\"").FN(output.l).FN("\" ");
                    }

                    a.FN("description=\"").FN(output.o).FN("\"/>\n");
                }
            }
            else
            {
                // Attr elements carry name, description, style, type, size, precision, other,
                // alias, key and values, but no default, readonly or required.
                for (int index = 0; index < evh.J(); index++)
                {
                    Org attribute = (Org)evh.D(index);
                    a.FN("<attr name=\"").FN(Ore.S(attribute.n)).FN("\" ");
                    a.FN("description=\"").FN(Ore.S(attribute.o)).FN("\" ");
                    if (!Ore.A(attribute.y))
                    {
                        a.FN("style=\"").FN(attribute.y).FN("\" ");
                    }

                    if (!Ore.A(attribute.r))
                    {
                        a.FN("xs:type=\"").FN(attribute.r).FN("\" ");
                    }

                    if (!Ore.A(attribute.b))
                    {
                        a.FN("columnsize=\"").FN(attribute.b).FN("\" ");
                    }

                    if (!Ore.A(attribute.j))
                    {
                        a.FN("precision=\"").FN(attribute.j).FN("\" ");
                    }

                    if (!Ore.A(attribute.I))
                    {
                        a.FN("other=\"").FN(attribute.I).FN("\" ");
                    }

                    if (!Ore.A(attribute.l))
                    {
                        a.FN("alias=\"").FN(attribute.l).FN("\" ");
                    }

                    if (attribute.eob)
                    {
                        a.FN("key=\"true\" ");
                    }

                    if (attribute.eoa != null && attribute.eoa.J() > 0)
                    {
                        a.FN("values=\"");
                        for (int valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                        {
                            if (valueIndex != 0)
                            {
                                a.FN(",");
                            }

                            a.FN(Ore.S((string)attribute.eoa.D(valueIndex)));
                        }

                        a.FN("\" ");
                    }

                    a.FN("/>\n");
                }
            }

            a.FN("</info>");
            string xml = a.ToString();
            return xml;
        }

        /// <summary>
        ///   Returns the operation meta-data as JSON.
        /// </summary>
        public string V()
        {
            // Builds a JSON object with name, description, a methods array, then attrs, inputs and
            // outputs arrays. The arrays always appear, empty when their collections hold nothing,
            // and string fields go through OAx.R.
            OmZ a = new OmZ();
            a.FN("{\"name\":\"").FN(OAx.R(S)).FN("\",");
            a.FN("\"description\":\"").FN(OAx.R(U())).FN("\",");
            a.FN("\"methods\":[");
            // methods holds the pieces that OPy.J gives for v split on commas, each written as a
            // JSON string.
            string[] methods = OPy.J(v, ",", true, false);
            for (int index = 0; index < methods.Length; index++)
            {
                if (index > 0)
                {
                    a.FN(",");
                }

                a.FN("\"").FN(OAx.R(methods[index])).FN("\"");
            }

            a.FN("],");
            a.FN("\"attrs\": [");
            for (int index = 0; index < evh.J(); index++)
            {
                if (index > 0)
                {
                    a.FN(",");
                }

                Org attribute = (Org)evh.D(index);
                a.FN("{\"name\":\"").FN(OAx.R(attribute.n)).FN("\"");
                a.FN(",\"description\":\"").FN(OAx.R(attribute.o)).FN("\"");
                a.FN(",\"alias\":\"").FN(OAx.R(attribute.l)).FN("\"");
                // key is written as a bare JSON boolean, while required below is a quoted string
                // "true" or "false".
                a.FN(",\"key\":").FN(attribute.eob ? "true" : "false");
                a.FN(",\"type\":\"").FN(OAx.R(attribute.r)).FN("\"");
                if (attribute.eoa != null && attribute.eoa.J() > 0)
                {
                    a.FN(",\"values\": [");
                    for (int valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                    {
                        if (valueIndex != 0)
                        {
                            a.FN(",");
                        }

                        a.FN("\"").FN(OAx.R((string)attribute.eoa.D(valueIndex))).FN("\"");
                    }

                    a.FN("]");
                }

                a.FN("}");
            }

            a.FN("],");
            a.FN("\"inputs\": [");
            for (int index = 0; index < W.J(); index++)
            {
                if (index > 0)
                {
                    a.FN(",");
                }

                Org input = (Org)W.D(index);
                a.FN("{\"name\":\"").FN(OAx.R(input.n)).FN("\"");
                a.FN(",\"description\":\"").FN(OAx.R(input.o)).FN("\"");
                a.FN(",\"default\":\"").FN(OAx.R(input.W)).FN("\"");
                a.FN(",\"source\":\"").FN(OAx.R(input.x)).FN("\"");
                a.FN(",\"alias\":\"").FN(OAx.R(input.l)).FN("\"");
                a.FN(",\"key\":").FN(input.eob ? "true" : "false");
                a.FN(",\"required\":\"").FN(input.enz ? "true" : "false").FN("\"");
                a.FN(",\"type\":\"").FN(OAx.R(input.r)).FN("\"");
                if (input.eoa != null && input.eoa.J() > 0)
                {
                    a.FN(",\"values\": [");
                    for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                    {
                        if (valueIndex != 0)
                        {
                            a.FN(",");
                        }

                        a.FN("\"").FN(OAx.R((string)input.eoa.D(valueIndex))).FN("\"");
                    }

                    a.FN("]");
                }

                a.FN("}");
            }

            a.FN("],");
            a.FN("\"outputs\": [");
            for (int index = 0; index < evg.J(); index++)
            {
                if (index > 0)
                {
                    a.FN(",");
                }

                Org output = (Org)evg.D(index);
                a.FN("{\"name\":\"").FN(OAx.R(output.n)).FN("\"");
                a.FN(",\"description\":\"").FN(OAx.R(output.o)).FN("\"");
                a.FN(",\"alias\":\"").FN(OAx.R(output.l)).FN("\"");
                a.FN(",\"type\":\"").FN(OAx.R(output.r)).FN("\"");
                a.FN("}");
            }

            a.FN("]");
            a.FN("}");
            string json = a.ToString();
            return json;
        }

        /// <summary>
        ///   Returns a document containing the Operation structure in XML format.
        /// </summary>
        public string c()
        {
            // Writes the full definition back in the node form that Eu reads: attribute names such
            // as pref, description, default, values, key and required start with the prefixes Eu
            // tests, and required is written as True or False, which Eu reads in any letter case.
            OmZ a = new OmZ();
            // The root element name comes from OLf.M with operationName and "info", and the
            // closing tag is built the same way, so the two always match.
            a.FN("<").FN(OLf.M(operationName, "info")).FN(" ");
            if (!Ore.A(S))
            {
                a.FN("title=\"").FN(S).FN("\" ");
            }

            if (!Ore.A(l))
            {
                a.FN("description=\"").FN(l).FN("\" ");
            }

            if (!Ore.A(O))
            {
                a.FN("url=\"").FN(O).FN("\" ");
            }

            if (!Ore.A(this.J))
            {
                a.FN("style=\"").FN(this.J).FN("\" ");
            }

            if (!Ore.A(evj))
            {
                a.FN("link=\"").FN(evj).FN("\" ");
            }

            // strict and validate appear only when they carry a setting: evm true, or evn other
            // than -1.
            if (evm)
            {
                a.FN("strict=\"true\" ");
            }

            if (!Ore.A(E))
            {
                a.FN("treatas=\"").FN(E).FN("\" ");
            }

            if (!Ore.A(i))
            {
                a.FN("keywords=\"").FN(i).FN("\" ");
            }

            if (!Ore.A(q))
            {
                a.FN("properties=\"").FN(q).FN("\" ");
            }

            if (!Ore.A(evq))
            {
                a.FN("connection=\"").FN(evq).FN("\" ");
            }

            if (!Ore.A(evr))
            {
                a.FN("restrictuser=\"").FN(evr).FN("\" ");
            }

            if (!Ore.A(evs))
            {
                a.FN("restrictrole=\"").FN(evs).FN("\" ");
            }

            if (evn != -1)
            {
                a.FN("validate=\"").FN(evn == 1 ? "true" : "false").FN("\" ");
            }

            // Each other-kind info property becomes an other:key attribute on the root, with its
            // value passed through Ore.S.
            OmV others = evu.I();
            while (others.hv())
            {
                string key = (string)others.hE();
                string value = (string)evu.c(key);
                a.FN("other:").FN(key).FN("=\"").FN(Ore.S(value)).FN("\" ");
            }

            a.FN(">\n");
            // Unlike p(), namespaces, inputs, attributes and outputs are all written, whether or
            // not attr nodes exist.
            for (int index = 0; index < u.J(); index++)
            {
                string prefix = (string)u.D(index);
                string ns = (string)evi.D(index);
                a.FN("<ns pref=\"").FN(prefix).FN("\" name=\"").FN(ns).FN("\"/>\n");
            }

            for (int index = 0; index < W.J(); index++)
            {
                Org input = (Org)W.D(index);
                a.FN("<input name=\"").FN(input.n).FN("\" ");
                a.FN("description=\"").FN(Ore.S(input.o)).FN("\" ");
                // Any non-null default is written, including an empty one, so it survives being
                // read back.
                if (input.W != null)
                {
                    a.FN("default=\"").FN(Ore.S(input.W)).FN("\" ");
                }

                if (!Ore.A(input.x))
                {
                    a.FN("source=\"").FN(input.x).FN("\" ");
                }

                if (!Ore.A(input.y))
                {
                    a.FN("style=\"").FN(input.y).FN("\" ");
                }

                if (!Ore.A(input.T))
                {
                    a.FN("group=\"").FN(input.T).FN("\" ");
                }

                if (!Ore.A(input.r))
                {
                    a.FN("xs:type=\"").FN(input.r).FN("\" ");
                }

                if (!Ore.A(input.I))
                {
                    a.FN("other=\"").FN(input.I).FN("\" ");
                }

                if (!Ore.A(input.l))
                {
                    a.FN("alias=\"").FN(input.l).FN("\" ");
                }

                if (!Ore.A(input.e))
                {
                    a.FN("properties=\"").FN(input.e).FN("\" ");
                }

                if (input.eob)
                {
                    a.FN("key=\"true\" ");
                }

                // The per-input validate setting is written only when it is not -1, mirroring evn
                // on the root.
                if (input.v != -1)
                {
                    a.FN("validate=\"").FN(input.v == 1 ? "true" : "false").FN("\" ");
                }

                if (input.eoa != null && input.eoa.J() > 0)
                {
                    a.FN("values=\"");
                    for (int valueIndex = 0; valueIndex < input.eoa.J(); valueIndex++)
                    {
                        if (valueIndex != 0)
                        {
                            a.FN(",");
                        }

                        a.FN((string)input.eoa.D(valueIndex));
                    }

                    a.FN("\" ");
                }

                a.FN("required=\"").FN(input.enz ? "True" : "False").FN("\" ");
                a.FN("/>\n");
            }

            for (int index = 0; index < evh.J(); index++)
            {
                Org attribute = (Org)evh.D(index);
                a.FN("<attr name=\"").FN(Ore.S(attribute.n)).FN("\" ");
                a.FN("description=\"").FN(Ore.S(attribute.o)).FN("\" ");
                if (!Ore.A(attribute.y))
                {
                    a.FN("style=\"").FN(attribute.y).FN("\" ");
                }

                if (!Ore.A(attribute.r))
                {
                    a.FN("xs:type=\"").FN(attribute.r).FN("\" ");
                }

                if (!Ore.A(attribute.I))
                {
                    a.FN("other=\"").FN(attribute.I).FN("\" ");
                }

                if (!Ore.A(attribute.l))
                {
                    a.FN("alias=\"").FN(attribute.l).FN("\" ");
                }

                if (!Ore.A(attribute.e))
                {
                    a.FN("properties=\"").FN(attribute.e).FN("\" ");
                }

                if (!Ore.A(attribute.b))
                {
                    a.FN("columnsize=\"").FN(attribute.b).FN("\" ");
                }

                if (!Ore.A(attribute.U))
                {
                    a.FN("scale=\"").FN(attribute.U).FN("\" ");
                }

                if (!Ore.A(attribute.j))
                {
                    a.FN("precision=\"").FN(attribute.j).FN("\" ");
                }

                if (!Ore.A(attribute.f))
                {
                    a.FN("reference=\"").FN(attribute.f).FN("\" ");
                }

                if (!Ore.A(attribute.W))
                {
                    a.FN("default=\"").FN(Ore.S(attribute.W)).FN("\" ");
                }

                if (attribute.eob)
                {
                    a.FN("key=\"true\" ");
                }

                if (attribute.eoc)
                {
                    a.FN("readonly=\"true\" ");
                }

                if (attribute.eoa != null && attribute.eoa.J() > 0)
                {
                    a.FN("values=\"");
                    for (int valueIndex = 0; valueIndex < attribute.eoa.J(); valueIndex++)
                    {
                        if (valueIndex != 0)
                        {
                            a.FN(",");
                        }

                        a.FN(Ore.S((string)attribute.eoa.D(valueIndex)));
                    }

                    a.FN("\" ");
                }

                a.FN("required=\"").FN(attribute.enz ? "True" : "False").FN("\" ");
                a.FN("/>\n");
            }

            // Outputs are written with their group, size and precision, which p() leaves out.
            for (int index = 0; index < evg.J(); index++)
            {
                Org output = (Org)evg.D(index);
                a.FN("<output name=\"").FN(output.n).FN("\" ");
                if (!Ore.A(output.r))
                {
                    a.FN("xs:type=\"").FN(output.r).FN("\" ");
                }

                if (!Ore.A(output.T))
                {
                    a.FN("group=\"").FN(output.T).FN("\" ");
                }

                if (!Ore.A(output.b))
                {
                    a.FN("columnsize=\"").FN(output.b).FN("\" ");
                }

                if (!Ore.A(output.j))
                {
                    a.FN("precision=\"").FN(output.j).FN("\" ");
                }

                if (!Ore.A(output.I))
                {
                    a.FN("other=\"").FN(output.I).FN("\" ");
                }

                if (!Ore.A(output.l))
                {
                    a.FN("alias=\"").FN(output.l).FN("\" ");
                }

                a.FN("description=\"").FN(output.o).FN("\"/>\n");
            }

            a.FN("</").FN(OLf.M(operationName, "info")).FN(">");
            string xml = a.ToString();
            return xml;
        }

        /// <summary>
        ///   Parses a list of "name=value" compile options separated by ";".
        /// </summary>
        /// <param name="options">the option list</param>
        private Oxx<string, string> ParseCompileOptions(string options)
        {
            // Returns null when Ore.A(options) holds, and otherwise a map of trimmed, lower-cased
            // keys to trimmed values.
            Oxx<string, string> result;
            if (!Ore.A(options))
            {
                result = new Oxx<string, string>();
                string[] pairs = Omm.M(options, ";");
                for (int index = 0; index < pairs.Length; index++)
                {
                    string pair = pairs[index];
                    // Pieces for which Ore.A holds are skipped, so a doubled ;; adds nothing.
                    if (Ore.A(pair))
                    {
                        continue;
                    }

                    string key = "";
                    string value = "";
                    // Each piece is split at its first '='. A piece with no '=' is dropped, and
                    // one ending in '=' stores an empty value. For example, a=b=c gives key a, and
                    // the value starts after the first '='.
                    int equals = pair.IndexOf('=');
                    if (equals > -1)
                    {
                        key = Omm.H(pair, 0, equals).Trim();
                        if (equals + 1 < pair.Length)
                        {
                            value = Omm.w(pair, equals + 1).Trim();
                        }

                        result.U(key.ToLower(), value);
                    }
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        ///   Retrieves a compiler option value based on a provided key.
        /// </summary>
        public string w(string key)
        {
            string result;
            // Keys are compared after lower-casing both sides, so lookups ignore letter case. Null
            // is returned when no options were parsed, when Ore.A(key) holds, or when the key is
            // absent.
            bool missing = compileOptions == null || Ore.A(key) || !compileOptions.ContainsKey(key.ToLower());
            if (!missing)
            {
                result = compileOptions.V(key.ToLower());
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        ///   Retrieves a compiler option value based on a provided key and default so that if a value is not found,
        ///   the default is returned.
        /// </summary>
        public string R(string key, string defaultValue)
        {
            string value = this.w(key);
            // The default is used only when no value was found; a stored empty value is returned
            // as it is.
            string result = value == null ? defaultValue : value;
            return result;
        }

        /// <summary>
        ///   Sets the operation's supported methods.
        /// </summary>
        public void f(string methods)
        {
            // A null or empty argument leaves the current methods unchanged.
            if (methods != null && !methods.Equals(""))
            {
                v = methods;
            }
        }

        /// <summary>
        ///   Registers a sub-operation within the operation.
        /// </summary>
        /// <param name="paths">Paths to sub-operations represented as comma-delimited string</param>
        /// <param name="service">Service implementation</param>
        public void o(string paths, OPD service)
        {
            // Nothing is registered when Dft.AF(paths) holds or service is null. The map is
            // created on first use.
            if (!Dft.AF(paths) && null != service)
            {
                string[] parts = Dft.vl(paths, true, ",");
                if (parts.Length > 0)
                {
                    if (null == subOperations)
                    {
                        subOperations = new Oxx<string, OPD>();
                    }

                    for (int index = 0; index < parts.Length; index++)
                    {
                        // Each piece from Dft.vl passes through Dft.AC before being used as the
                        // key. A path that is already registered keeps its first service, and
                        // later registrations for it are ignored.
                        string path = Dft.AC(parts[index]);
                        if (!subOperations.ContainsKey(path))
                        {
                            subOperations.U(path, service);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Returns the supported methods.
        /// </summary>
        public string Z()
        {
            string result = v;
            return result;
        }

        /// <summary>
        ///   Gets the operation name
        /// </summary>
        /// <returns>operation name</returns>
        public string WA()
        {
            // Returns the d.B form of the constructor's name, not the name as passed in.
            string result = operationName;
            return result;
        }

        /// <summary>
        ///   Checks that a value holds no script or frame markup.
        /// </summary>
        private static bool IsSafeContent(string value)
        {
            bool safe;
            // A value shorter than seven characters, the length of either marker searched for,
            // passes without the check; a null value passes too.
            if (value == null || value.Length < 7)
            {
                safe = true;
            }
            else
            {
                // The value is first passed through Ore.k, and then checked for the two
                // opening-tag markers.
                value = Ore.k(value);
                safe = !value.Contains("<script") && !value.Contains("<iframe");
            }

            return safe;
        }

        /// <summary>
        /// Values compared against evl in H: C turns on every section, Y inputs, G namespaces and P
        /// outputs; the summary record appears only for C.
        /// </summary>
        public static int C = 0;

        public static int Y = 1;

        /// <summary>
        /// Holds the same value as Y, so it selects the same input rows.
        /// </summary>
        public static int b = 1;

        public static int G = 3;

        public static int P = 2;

        /// <summary>
        /// Sentences that H joins into the listing description when j is set.
        /// </summary>
        private static string[] missingInfoText = new string[] { "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).", "Please encourage the administrator of this service to describe the API of this service.", "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools." };

        /// <summary>
        /// Static OLf whose B method turns the constructor's name argument into operationName.
        /// </summary>
        internal static OLf d = new OLf("info_check", "rsb:info_check", "api:info_check", "arc:info_check", new string[0]);
    }
}
