/*
 * Holds the declared metadata of one operation (its info fields, inputs, outputs, data attributes
 * and namespace declarations) and turns it into request items and several descriptive renderings.
 * Parse hands a script to an hAR instance that calls back into HandleStartElement, which fills the
 * fields and the Inputs, Outputs, Attributes, Prefixes and Namespaces lists; the other callbacks
 * have empty bodies. BuildRequestItem and BuildInfoItem check incoming request values against
 * those declarations and copy them into a fresh item, and both route the inputs through
 * ApplyInputs. WriteResponse picks one rendering from the view string on the page context: usage
 * text, WSDL, gadget XML, spreadsheet query, info XML, JSON, phone form or feed entries. Prefixes
 * and Namespaces are parallel lists read by index, and within this class DefaultPrefix is assigned
 * only by BuildInfoItem.
 */
using System;
using System.Security;

namespace QueryEngine
{
    internal sealed class OperationInfo : IMessageWriter
    {
        /// <summary>
        /// Key/value pairs from the info element's compileoptions attribute, with keys lowercased
        /// by ParseOptions; it stays null until such an attribute is parsed, and GetOption returns
        /// null while it is null.
        /// </summary>
        private TypedHashtable<string, string> compileOptions;
        /// <summary>
        /// Pattern passed with each attribute, input and output name to NameResolver.P in the feed
        /// rendering of WriteResponse; entries for which that call is false are left out of the
        /// feed.
        /// </summary>
        internal string Wildcard = "*";
        /// <summary>
        /// Declared input entries (QueryOptions), appended by HandleStartElement in script order;
        /// Parse replaces the list with a fresh one before each parse.
        /// </summary>
        internal ObjectKindList Inputs = null;
        internal ObjectKindList Outputs = null;
        /// <summary>
        /// When this list holds any entry, the usage text, BuildInfoXml and WriteInfoTo describe
        /// only these data attributes and drop the input and output sections.
        /// </summary>
        public ObjectKindList Attributes = null;
        /// <summary>
        /// Parallel with Namespaces: index i of each belongs to the same ns declaration, because
        /// HandleStartElement appends to both in the same step; every reader takes Namespaces.G(i)
        /// for Prefixes.G(i).
        /// </summary>
        internal ObjectKindList Prefixes = null;
        internal ObjectKindList Namespaces = null;
        public string Title = "";
        internal string Link = "";
        internal string OperationName = "";
        internal string Keywords = "";
        internal string DefaultPrefix = "";
        public string Description = "";
        internal string Style = "";
        /// <summary>
        /// Null by default; BuildInfoItem adds rss:treatas only when this is non-null.
        /// </summary>
        internal string TreatAs = null;
        internal string Url = null;
        internal string Methods = "";
        internal string Properties = "";
        /// <summary>
        /// Compared against ModeNone, ModeInputs, ModeNamespaces and ModeOutputs in WriteResponse
        /// to choose which entry groups go into the feed; 0 (ModeNone) writes the summary and every
        /// group.
        /// </summary>
        internal int Mode = 0;
        internal bool Strict = false;
        /// <summary>
        /// Three-state switch: -1 inherits DefaultValidate, 1 turns content checking on, 0 turns it
        /// off. It is set from the info element's validate attribute and written back by
        /// BuildRsbInfoXml only when it is not -1.
        /// </summary>
        internal int Validate = -1;
        internal bool DefaultValidate = false;
        public string Connection = "";
        public bool UseDefaultNotes = false;
        /// <summary>
        /// Kept in a field because HandleStartElement reads the current element from parser.H while
        /// the parse is running.
        /// </summary>
        private hAR parser = null;

        /// <summary>
        /// All five lists are created here so the rendering methods can read them even if Parse is
        /// never called or returns early.
        /// </summary>
        public OperationInfo(string operationName)
        {
            Inputs = new ObjectKindList();
            Outputs = new ObjectKindList();
            Attributes = new ObjectKindList();
            Prefixes = new ObjectKindList();
            Namespaces = new ObjectKindList();
            OperationName = operationName;
        }

        /// <summary>
        /// Resolves a three-state setting: -1 yields DefaultValidate, 1 yields true, and 0 or any
        /// other value yields false.
        /// </summary>
        private bool IsValidationEnabled(int setting)
        {
            return setting == -1 ? DefaultValidate : setting == 1;
        }

        public string GetOperationName()
        {
            return OperationName;
        }

        /// <summary>
        /// Title replaces the operation name only for the operation named "RSBOperation" and only
        /// when NameResolver.v(Title) is false; every other operation is shown by OperationName, so
        /// setting Title alone does not rename it in sheet names, errors or headers.
        /// </summary>
        private string GetDisplayName()
        {
            if (!NameResolver.v(Title) && OperationName.Equals("RSBOperation"))
            {
                return Title;
            }
            return OperationName;
        }

        /// <summary>
        /// One spreadsheet row with the parameter name in column 1 and its value in column 2; both
        /// are XML-escaped and a null becomes an empty cell. Column 2 is what the query parameter
        /// formulas in BuildExcelQuery point at.
        /// </summary>
        private SqlBuilder BuildParameterRow(string name, string value)
        {
            SqlBuilder row = new SqlBuilder();
            row.eW("\n   <Row ss:AutoFitHeight='0'>");
            row.eW("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(name ?? "") + "</Data></Cell>");
            row.eW("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(value ?? "") + "</Data></Cell>");
            row.eW("\n   </Row>");
            return row;
        }

        /// <summary>
        /// Plain text help for the infocon view: name, description and methods first, then either
        /// the required and optional inputs plus the outputs or, when data attributes exist, only
        /// those attributes. Each section heading is written only when its section has at least one
        /// line.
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
            text = text + " " + PadLabel("Methods") + Methods + "\n";
            // With no data attributes the inputs are split by IsEnabled, which acts as the
            // required flag throughout this class; both strings are built before either is
            // appended, so the required block prints before the optional one whatever the
            // declaration order.
            if (Attributes.q() == 0)
            {
                for (int i = 0; i < Inputs.q(); i++)
                {
                    QueryOptions input = (QueryOptions)Inputs.G(i);
                    if (!input.IsEnabled)
                    {
                        optional += FormatAttributeUsage(input);
                        hasOptional = true;
                    }
                    else
                    {
                        hasRequired = true;
                        required += FormatAttributeUsage(input);
                    }
                }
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
                for (int i = 0; i < Outputs.q(); i++)
                {
                    // The heading is emitted inside the loop on the first pass, so an empty output
                    // list prints no heading at all.
                    if (i == 0)
                    {
                        text += "\n Output Attributes ";
                        text += "\n-------------------\n\n";
                    }
                    text += FormatAttributeUsage((QueryOptions)Outputs.G(i));
                }
            }
            else
            {
                for (int i = 0; i < Attributes.q(); i++)
                {
                    if (i == 0)
                    {
                        text += "\n Data Attributes ";
                        text += "\n-------------------\n\n";
                    }
                    text += FormatAttributeUsage((QueryOptions)Attributes.G(i));
                }
            }
            return text;
        }

        /// <summary>
        /// Produces an XML Spreadsheet workbook with one sheet: a table of input parameters and a
        /// web query that posts them back to the service and places the first HTML table of the
        /// response in a named result range. Parameters come first from the current request, then
        /// from declared inputs not already present.
        /// </summary>
        private string BuildExcelQuery(KeywordEntry request, string format)
        {
            // names and values are parallel: index i in both describes one parameter, and that
            // index fixes its sheet row and its query parameter.
            ObjectKindList names = new ObjectKindList();
            ObjectKindList values = new ObjectKindList();
            // Width of the result range: one column per declared output, or 10 columns when no
            // outputs are declared.
            int columnCount = Outputs.q();
            if (columnCount == 0)
            {
                columnCount = 10;
            }
            // Target of the web query: NameResolver.E() followed by a question mark and the format
            // chosen in WriteResponse, @html or @html-x.
            string url = NameResolver.E() + "?" + format;
            string postString = "";
            bool first = true;
            // Request keys beginning with '@' are left out; every value of a repeated key gets its
            // own name/value pair, so a key with two values adds two table rows.
            ObjectKindList keys = request.Sj("*");
            for (int i = 0; i < keys.q(); i++)
            {
                string key = (string)keys.G(i);
                if (!key.StartsWith("@"))
                {
                    ObjectKindList keyValues = request.Am(key, true);
                    for (int j = 0; j < keyValues.q(); j++)
                    {
                        names.Add(key);
                        values.Add((string)keyValues.G(j));
                        if (!first)
                        {
                            postString += "&amp;";
                        }
                        string escapedKey = SecurityElement.Escape(key);
                        // Each post-string pair has the form key=["keyN","key"] with the quotes
                        // written as &quot; because the string is placed inside XML; N counts from
                        // 1 within the values of this key, so a key k with two values gives
                        // k=["k1","k"]&amp;k=["k2","k"].
                        postString = postString + escapedKey + "=[&quot;" + escapedKey + (j + 1) + "&quot;,&quot;" + escapedKey + "&quot;]";
                        first = false;
                    }
                }
            }
            // Declared inputs are added only when their binding from NameResolver.gP is non-null
            // with neither bwf nor M set; an optional input without a default is skipped, and a
            // name already taken from the request is not added twice. The value is the default, or
            // empty when there is none.
            for (int i = 0; i < Inputs.q(); i++)
            {
                QueryOptions input = (QueryOptions)Inputs.G(i);
                ColumnBinding binding = NameResolver.gP(input.Filter);
                if (binding != null && !binding.bwf && !binding.M)
                {
                    if (!input.IsEnabled && input.Uri == null)
                    {
                        continue;
                    }
                    if (names.Contains(input.Filter))
                    {
                        continue;
                    }
                    names.Add(input.Filter);
                    values.Add(input.Uri == null ? "" : input.Uri);
                    if (!first)
                    {
                        postString += "&amp;";
                    }
                    string escapedFilter = SecurityElement.Escape(input.Filter);
                    postString = postString + escapedFilter + "=[&quot;" + escapedFilter + "&quot;,&quot;" + escapedFilter + "&quot;]";
                    first = false;
                }
            }
            // Row 1 holds the heading and parameter i sits on row i+2, so the result range starts
            // three rows below the last parameter; for example three parameters fill rows 2 to 4
            // and the result range is row 7, columns 1 to columnCount.
            int resultRow = names.q() + 4;
            SqlBuilder workbook = new SqlBuilder();
            workbook.eW("\n<?xml version='1.0'?>");
            workbook.eW("\n<?mso-application progid='Excel.Sheet'?>");
            workbook.eW("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            workbook.eW("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            workbook.eW("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            workbook.eW("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            workbook.eW("");
            workbook.eW("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            workbook.eW("\n  <Author>MelmeTro Excel Generator</Author>");
            workbook.eW("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            workbook.eW("\n  <Created>" + NameResolver.M() + "</Created>");
            workbook.eW("\n  <Company>MelmeTro</Company>");
            workbook.eW("\n  <Version>12.00</Version>");
            workbook.eW("\n </DocumentProperties>");
            workbook.eW("\n <Styles>");
            workbook.eW("\n  <Style ss:ID='s82'>");
            workbook.eW("\n   <Borders>");
            workbook.eW("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            workbook.eW("\n   </Borders>");
            workbook.eW("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            workbook.eW("\n  </Style>");
            workbook.eW("\n  <Style ss:ID='s83'>");
            workbook.eW("\n   <Borders>");
            workbook.eW("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            workbook.eW("\n   </Borders>");
            workbook.eW("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            workbook.eW("\n  </Style>");
            workbook.eW("\n </Styles>");
            workbook.eW("\n");
            // The sheet is named after GetDisplayName, and the named range and each parameter
            // formula refer to that same sheet name, so all three must stay in step.
            workbook.eW("\n <Worksheet ss:Name='" + GetDisplayName() + "'>");
            workbook.eW("\n  <Names>");
            workbook.eW("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetDisplayName() + "!R" + resultRow + "C1:R" + resultRow + "C" + columnCount + "'/>");
            workbook.eW("\n  </Names>");
            workbook.eW("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
            // The heading row is written only before the first parameter, so an empty parameter
            // list yields an empty table; it carries two text cells and 25 more empty cells in
            // style s83.
            for (int i = 0; i < names.q(); i++)
            {
                if (i == 0)
                {
                    workbook.eW("\n   <Row ss:AutoFitHeight='0'>");
                    workbook.eW("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    workbook.eW("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                    for (int cell = 0; cell < 25; cell++)
                    {
                        workbook.eW("\n    <Cell ss:StyleID='s83'/>");
                    }
                    workbook.eW("\n   </Row>");
                }
                // Rows are appended in names order, which is what makes parameter i land on row
                // i+2.
                workbook.eW(BuildParameterRow((string)names.G(i), (string)values.G(i)));
            }
            workbook.eW("\n  </Table>");
            // The web query refreshes when the file opens, posts postString to the URL and pulls
            // HTML table number 1 of the response into the named result range.
            workbook.eW("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            workbook.eW("\n   <RefreshOnFileOpen/>");
            workbook.eW("\n   <Name>MelmeTro_Result_Range</Name>");
            workbook.eW("\n   <AutoFormatFont/>");
            workbook.eW("\n   <AutoFormatPattern/>");
            workbook.eW("\n   <QuerySource>");
            workbook.eW("\n    <QueryType>Web</QueryType>");
            workbook.eW("\n    <EnableRedirections/>");
            workbook.eW("\n    <RefreshedInXl9/>");
            workbook.eW("\n    <URLString x:HRef='" + url + "'/>");
            workbook.eW("\n    <WebPostString>" + postString + "</WebPostString>");
            workbook.eW("\n    <HTMLTables>");
            workbook.eW("\n     <Number>1</Number>");
            workbook.eW("\n    </HTMLTables>");
            workbook.eW("\n    <VersionLastEdit>3</VersionLastEdit>");
            workbook.eW("\n    <VersionLastRefresh>3</VersionLastRefresh>");
            // One query parameter per table row, in the same order as the rows: parameter i takes
            // its value from column 2 of row i+2 and refreshes the query when that cell changes;
            // its name is the escaped name followed by i+1.
            for (int i = 0; i < names.q(); i++)
            {
                string name = (string)names.G(i);
                workbook.eW("\n    <Parameter>");
                workbook.eW("\n     <Name>" + SecurityElement.Escape(name ?? "") + (i + 1) + "</Name>");
                workbook.eW("\n     <SQLType>Character</SQLType>");
                workbook.eW("\n     <ParameterType>Formula</ParameterType>");
                workbook.eW("\n     <Formula>" + GetDisplayName() + "!R" + (i + 2) + "C2</Formula>");
                workbook.eW("\n     <NonDefaultName/>");
                workbook.eW("\n     <RefreshOnChange/>");
                workbook.eW("\n    </Parameter>");
            }
            workbook.eW("\n   </QuerySource>");
            workbook.eW("\n  </QueryTable>");
            workbook.eW("\n </Worksheet>");
            workbook.eW("\n</Workbook>");
            return workbook.ToString();
        }

        private string BuildPhoneForm()
        {
            SqlBuilder page = new SqlBuilder();
            string title = Title;
            // Only null falls back to GetDisplayName here; an empty Title is shown as it is.
            if (title == null)
            {
                title = GetDisplayName();
            }
            // The output of Ezq.h(title) comes first and that of Ezq.r() last, with the page body
            // written between them.
            page.eW(Ezq.h(title));
            page.eW("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            page.eW("    <h1>").eW(title).eW("</h1>\n");
            page.eW("  </div>\n");
            page.eW("  <p>").eW(Description).eW("</p>\n");
            SqlBuilder required = new SqlBuilder();
            SqlBuilder optional = new SqlBuilder();
            for (int i = 0; i < Inputs.q(); i++)
            {
                QueryOptions input = (QueryOptions)Inputs.G(i);
                ColumnBinding binding = NameResolver.gP(input.Filter);
                // Inputs are listed only when their binding has neither bwf nor M set, as in
                // BuildExcelQuery; each field id is "id" plus the input's index in Inputs, so
                // skipped inputs leave gaps in the numbering.
                if (binding != null && !binding.bwf && !binding.M)
                {
                    string field = Ezq.n(input.Filter, "id" + i, input.Folder, input.Uri, input.Prefix, input.Items);
                    if (input.IsEnabled)
                    {
                        required.eW(field);
                    }
                    else
                    {
                        optional.eW(field);
                    }
                }
            }
            page.eW("  <form action=\"").eW(NameResolver.E() + "?@phone").eW("\" method=\"post\">\n");
            // Each parameter group is written only when required.B() or optional.B() is above
            // zero; the optional fields sit inside a collapsed section.
            if (required.B() > 0)
            {
                page.eW("    <h3>Required Parameters</h3>\n");
                page.eW(required);
            }
            if (optional.B() > 0)
            {
                page.eW("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                page.eW(optional);
                page.eW("</div>\n");
            }
            page.eW("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
            page.eW(Ezq.r());
            return page.ToString();
        }

        /// <summary>
        /// Returns without touching any state when NameResolver.v(script) is true, so earlier
        /// declarations survive. Otherwise Inputs, Outputs and Attributes start empty and the
        /// parser reports elements to HandleStartElement while parser.I(script) runs.
        /// </summary>
        public void Parse(string script)
        {
            if (NameResolver.v(script))
            {
                return;
            }
            Inputs = new ObjectKindList();
            Outputs = new ObjectKindList();
            Attributes = new ObjectKindList();
            // Any exception thrown while parsing is caught and dropped, so entries appended before
            // the failure stay in the lists and no error reaches the caller.
            try
            {
                // The parser must be stored before parser.I runs because the callbacks read
                // parser.H; this object is passed as both constructor arguments.
                parser = new hAR(this, this);
                parser.k(true);
                parser.I(script);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Renders this operation according to the view string in context.cce.h: each named view
        /// stores one rendered string in context.cce.r through hAY.U, while any other value,
        /// including null, writes feed header fields and entries for the summary, data attributes,
        /// inputs, namespaces and outputs as Mode allows.
        /// </summary>
        public void WriteResponse(PageContext context)
        {
            string view = context.cce.h;
            if (view != null && view.Equals("infocon"))
            {
                string usage = BuildUsageText();
                // The infocon view returns the plain text from BuildUsageText.
                context.cce.r = hAY.U(usage);
            }
            else if (view != null && view.Equals("wsdl"))
            {
                // The wsdl view takes its text from hMR.T, given this operation and context.s().
                string wsdl = new hMR().T(this, context.s());
                context.cce.r = hAY.U(wsdl);
            }
            else if (view != null && view.Equals("googlegadgetinfo"))
            {
                string gadget = BuildGadgetXml();
                // Response headers are added only when context.h("") returns non-null.
                if (context.h("") != null)
                {
                    context.h("").AA("Content-Type", "application/xml");
                }
                context.cce.r = hAY.U(gadget);
            }
            else if (view != null && view.Equals("iqy"))
            {
                string format = "@html";
                // When NameResolver.C reports ex_non_rss on context.cce, the query URL format
                // switches from @html to @html-x.
                if (NameResolver.C("ex_non_rss", context.cce))
                {
                    format = "@html-x";
                }
                string workbook = BuildExcelQuery(context.s(), format);
                if (context.h("") != null)
                {
                    context.h("").AA("Content-Type", "application/vnd.ms-excel");
                    // The download is offered as an attachment named after GetDisplayName with an
                    // .xml extension.
                    context.h("").AA("Content-Disposition", "attachment; filename=" + GetDisplayName() + ".xml");
                }
                context.cce.r = hAY.U(workbook);
            }
            else if (view != null && view.Equals("infoxml"))
            {
                string xml = BuildInfoXml();
                context.cce.r = hAY.U(xml);
            }
            else if (view != null && view.Equals("info-j"))
            {
                context.h("").AA("Content-Type", "application/json;charset=utf-8");
                string json = BuildJson();
                context.cce.r = hAY.U(json);
            }
            else if (view != null && view.Equals("phoneinfo"))
            {
                string form = BuildPhoneForm();
                context.cce.r = hAY.U(form);
            }
            else
            {
                // The feed title and description fall back to GetDisplayName and a generated
                // sentence when the declared ones are null or empty.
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
                // UseDefaultNotes overrides any description with the three DefaultNotes sentences,
                // each followed by one space, so the result ends in a space.
                if (UseDefaultNotes)
                {
                    description = "";
                    for (int i = 0; i < DefaultNotes.Length; i++)
                    {
                        description = description + DefaultNotes[i] + " ";
                    }
                }
                // The header gets the operation-level fields; TreatAs and Url may be null here
                // because that is their starting value.
                KeywordEntry header = context.Z();
                header.AA("rss:title", title);
                header.AA("rss:description", description);
                header.AA("info:methods", Methods);
                header.AA("info:keywords", Keywords);
                header.AA("info:url", Url);
                header.AA("info:treatas", TreatAs);
                header.AA("info:properties", Properties);
                header.AA("info:connection", Connection);
                // A single item object is reused for every entry: item.Xd("*") runs before each
                // entry is filled and context.uX(item) is called after it. The info namespace is
                // declared on it once, before any entry.
                KeywordEntry item = context.Fa();
                item.AF("info", "http://www.melmetro.com/ns?RsbOps/v2/info");
                // The summary entry is written only in ModeNone.
                if (Mode == ModeNone)
                {
                    item.AA("info:type", "summary");
                    item.AA("info:name", title);
                    item.AA("info:title", title);
                    item.AA("info:description", description);
                    item.AA("info:methods", Methods);
                    item.AA("info:keywords", Keywords);
                    item.AA("info:url", Url);
                    item.AA("info:treatas", TreatAs);
                    item.AA("info:properties", Properties);
                    item.AA("info:connection", Connection);
                    context.uX(item);
                }
                ObjectKindList dataNames = new ObjectKindList();
                // Data attributes are listed whatever the Mode, and their names go into dataNames
                // so that an input with the same name is not listed a second time below.
                if (Attributes.q() != 0)
                {
                    for (int i = 0; i < Attributes.q(); i++)
                    {
                        item.Xd("*");
                        QueryOptions attribute = (QueryOptions)Attributes.G(i);
                        if (NameResolver.P(attribute.Filter, Wildcard))
                        {
                            item.AA("info:type", "data");
                            item.AA("info:name", attribute.Filter);
                            dataNames.Add(attribute.Filter);
                            item.AA("info:datatype", attribute.Group);
                            item.AA("info:description", attribute.Prefix);
                            item.AA("info:required", attribute.IsEnabled ? "true" : "false");
                            // These keys read back the QueryOptions fields as HandleStartElement
                            // filled them for attr elements: IsHidden from key, IsLocked from
                            // readonly, Visible from normalized, Editable from isnullable, Path
                            // from prop, Caption from columnsize, Subtitle from the scale names
                            // and Target from reference. Bool values go through ToString and so
                            // read True or False.
                            item.AA("info:iskey", attribute.IsHidden.ToString());
                            item.AA("info:isreadonly", attribute.IsLocked.ToString());
                            item.AA("info:normalized", attribute.Visible.ToString());
                            item.AA("info:isnullable", attribute.Editable.ToString());
                            item.AA("info:properties", attribute.Path);
                            item.AA("info:columnsize", attribute.Caption);
                            item.AA("info:other", attribute.Description);
                            item.AA("info:alias", attribute.Title);
                            item.AA("info:scale", attribute.Subtitle);
                            item.AA("info:references", attribute.Target);
                            if (attribute.Items != null && attribute.Items.q() > 0)
                            {
                                item.At("info:value", attribute.Items);
                            }
                            item.AA("info:default", attribute.Uri);
                            // Every attribute whose D() value was "other" during parsing is copied
                            // back as other:name, walking attribute.Children with cS and cY.
                            ConnectionStringEntries others = attribute.Children.y();
                            while (others.cS())
                            {
                                string otherKey = (string)others.cY();
                                string otherValue = (string)attribute.Children.a(otherKey);
                                item.AA("other:" + otherKey, otherValue);
                            }
                            context.uX(item);
                        }
                    }
                }
                // Inputs are written in ModeNone and ModeInputs; ModeDefault has the same value as
                // ModeInputs.
                if (Mode == ModeNone || Mode == ModeInputs)
                {
                    for (int i = 0; i < Inputs.q(); i++)
                    {
                        item.Xd("*");
                        QueryOptions input = (QueryOptions)Inputs.G(i);
                        if (NameResolver.P(input.Filter, Wildcard) && !dataNames.Contains(input.Filter))
                        {
                            item.AA("info:type", "input");
                            item.AA("info:name", input.Filter);
                            item.AA("info:datatype", input.Group);
                            item.AA("info:description", input.Prefix);
                            item.AA("info:required", input.IsEnabled ? "true" : "false");
                            item.AA("info:group", input.Suffix ?? "");
                            item.AA("info:source", input.SchemaName);
                            item.AA("info:style", input.Folder);
                            item.AA("info:other", input.Description);
                            item.AA("info:alias", input.Title);
                            if (input.Items != null && input.Items.q() > 0)
                            {
                                item.At("info:value", input.Items);
                            }
                            item.AA("info:default", input.Uri);
                            ConnectionStringEntries others = input.Children.y();
                            while (others.cS())
                            {
                                string otherKey = (string)others.cY();
                                string otherValue = (string)input.Children.a(otherKey);
                                item.AA("other:" + otherKey, otherValue);
                            }
                            context.uX(item);
                        }
                    }
                }
                // Namespace and output entries appear only when no data attributes exist, each
                // group in its own Mode or in ModeNone.
                if (Attributes.q() == 0)
                {
                    if (Mode == ModeNone || Mode == ModeNamespaces)
                    {
                        for (int i = 0; i < Prefixes.q(); i++)
                        {
                            item.Xd("*");
                            string prefix = (string)Prefixes.G(i);
                            // Namespaces.G(i) pairs with Prefixes.G(i) because both lists are
                            // appended in the same step.
                            string uri = (string)Namespaces.G(i);
                            item.AA("info:prefix", prefix);
                            item.AA("info:namespace", uri);
                            item.AA("info:type", "namespace");
                            context.uX(item);
                        }
                    }
                    if (Mode == ModeNone || Mode == ModeOutputs)
                    {
                        for (int i = 0; i < Outputs.q(); i++)
                        {
                            item.Xd("*");
                            QueryOptions output = (QueryOptions)Outputs.G(i);
                            if (!NameResolver.P(output.Filter, Wildcard))
                            {
                                continue;
                            }
                            // The output name is split around its first colon using StringUtil2.q
                            // and StringUtil2.s; a name without a colon takes the first declared
                            // prefix, if any. The entry name is written as prefix:name, or bare
                            // when the prefix is empty.
                            string prefix = "";
                            string name = output.Filter;
                            int colon = name.IndexOf(':');
                            if (colon != -1)
                            {
                                prefix = StringUtil2.q(name, 0, colon);
                                name = StringUtil2.s(name, colon + 1);
                            }
                            else if (Prefixes.q() > 0)
                            {
                                prefix = (string)Prefixes.G(0);
                            }
                            item.AA("info:type", "output");
                            item.AA("info:name", (prefix.Length == 0 ? "" : prefix + ":") + name);
                            item.AA("info:datatype", output.Group);
                            item.AA("info:description", output.Prefix);
                            item.AA("info:columnsize", output.Caption);
                            item.AA("info:other", output.Description);
                            item.AA("info:alias", output.Title);
                            // When a prefix is known, its namespace is looked up by position; if
                            // no declared prefix matches, the loop ends with index equal to the
                            // prefix count and a fixed anonymous namespace is written instead.
                            if (!NameResolver.v(prefix))
                            {
                                int index;
                                for (index = 0; index < Prefixes.q(); index++)
                                {
                                    if (prefix.Equals((string)Prefixes.G(index)))
                                    {
                                        item.AA("info:ns", (string)Namespaces.G(index));
                                        break;
                                    }
                                }
                                if (index == Prefixes.q())
                                {
                                    item.AA("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
                                }
                            }
                            ConnectionStringEntries others = output.Children.y();
                            while (others.cS())
                            {
                                string otherKey = (string)others.cY();
                                string otherValue = (string)output.Children.a(otherKey);
                                item.AA("other:" + otherKey, otherValue);
                            }
                            context.uX(item);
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
            string authorEmail = "info@generator.example";
            string scrolling = "true";
            string icon = "http://www.generator.example/favicon.ico";
            string titleUrl = "http://www.generator.example";
            string xml = "";
            string href = NameResolver.E();
            href += "?@igoogle";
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
            for (int i = 0; i < Inputs.q(); i++)
            {
                QueryOptions input = (QueryOptions)Inputs.G(i);
                string dataType = "string";
                string required = "false";
                string enumValues = "";
                // An input with listed values becomes an enum preference with one EnumValue per
                // value; otherwise it is a string preference with a self-closing tag. required
                // mirrors IsEnabled.
                if (input.IsEnabled)
                {
                    required = "true";
                }
                if (input.Items != null && input.Items.q() > 0)
                {
                    for (int j = 0; j < input.Items.q(); j++)
                    {
                        enumValues = enumValues + "\n\t\t\t<EnumValue value=\"" + input.Items.G(j) + "\"/>";
                    }
                    dataType = "enum";
                }
                xml = xml + "\n\t\t<UserPref name=\"" + input.Filter + "\" display_name=\"" + input.Prefix + "\"";
                xml = xml + " datatype=\"" + dataType + "\"";
                xml = xml + " default_value=\"" + input.Uri + "\"";
                // The closing quote of required is written later, together with either the enum
                // body or the self-closing end, in one of the two branches below.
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
            xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + href + "\"/>";
            xml += "\n\t</Module>";
            return xml;
        }

        /// <summary>
        /// The group callbacks and the other callbacks below have empty bodies; only
        /// HandleStartElement changes any state.
        /// </summary>
        public void OnBeginGroup(string name)
        {
        }

        public void OnEndGroup(string name)
        {
        }

        /// <summary>
        /// Fills the declarations from the element the parser currently holds (parser.H): info sets
        /// operation fields, input, attr and output each append one QueryOptions, and ns appends a
        /// prefix/namespace pair; other element names are ignored. Attribute keys are lowercased
        /// and tested in a fixed order, and the first match wins.
        /// </summary>
        public void HandleStartElement(string prefix, string name, string uri, bool isEmpty)
        {
            hAN element = parser.H;
            if (name.Equals("info"))
            {
                for (int i = 0; i < element.cwh.q(); i++)
                {
                    hAu attribute = (hAu)element.cwh.G(i);
                    // Most keys are matched with StartsWith, so "description" and "desc" both set
                    // Description and "titlefoo" sets Title; keys tested with StringUtil2.n follow
                    // that method's rules.
                    string key = attribute.a().ToLower();
                    string value = attribute.I();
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
                        Style = value;
                    }
                    else if (key.Equals("link"))
                    {
                        Link = value;
                    }
                    else if (StringUtil2.n(key, "strict"))
                    {
                        Strict = value.ToLower().Equals("true");
                    }
                    else if (StringUtil2.n(key, "treatas"))
                    {
                        TreatAs = value;
                    }
                    else if (StringUtil2.n(key, "keywords"))
                    {
                        Keywords = value;
                    }
                    else if (key.StartsWith("prop"))
                    {
                        Properties = value;
                    }
                    else if (StringUtil2.n(key, "validate"))
                    {
                        // validate becomes 1 only for the text "true" in any case and 0 for
                        // anything else, so once the attribute appears Validate no longer holds
                        // -1.
                        Validate = value.ToLower().Equals("true") ? 1 : 0;
                    }
                    else if (StringUtil2.n(key, "compileoptions"))
                    {
                        compileOptions = ParseOptions(value);
                    }
                    else if (StringUtil2.n(key, "connection"))
                    {
                        Connection = value;
                    }
                }
            }
            else if (name.Equals("input"))
            {
                QueryOptions input = new QueryOptions();
                for (int i = 0; i < element.cwh.q(); i++)
                {
                    hAu attribute = (hAu)element.cwh.G(i);
                    string key = attribute.a().ToLower();
                    string value = attribute.I();
                    string ns = attribute.D().ToLower();
                    // Attributes whose D() value lowercases to "other" are checked before any key
                    // test and go into Children under their lowercased key, whatever that key is.
                    if (ns.Equals("other"))
                    {
                        input.Children.r(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        input.Prefix = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        // Because "nam" is matched by prefix, both name and names set the input
                        // name.
                        input.Filter = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        input.IsEnabled = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("def"))
                    {
                        input.Uri = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        input.Group = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        // The values list comes from NameResolver.r(value, ","); each element is
                        // trimmed and passed back to Items.q with its index.
                        input.Items = NameResolver.r(value, ",");
                        for (int j = 0; j < input.Items.q(); j++)
                        {
                            string item = (string)input.Items.G(j);
                            input.Items.q(item.Trim(), j);
                        }
                    }
                    else if (key.StartsWith("style"))
                    {
                        input.Folder = value;
                    }
                    else if (key.Equals("source") || key.Equals("src"))
                    {
                        // source or src is kept only when NameResolver.gP resolves it to a binding
                        // with neither bwf nor M set, and is then replaced by binding.u; otherwise
                        // SchemaName becomes null.
                        input.SchemaName = value;
                        ColumnBinding binding = NameResolver.gP(input.SchemaName);
                        if (binding == null || binding.bwf || binding.M)
                        {
                            input.SchemaName = null;
                        }
                        else
                        {
                            input.SchemaName = binding.u;
                        }
                    }
                    else if (key.Equals("group"))
                    {
                        input.Suffix = value;
                    }
                    else if (key.StartsWith("key"))
                    {
                        input.IsHidden = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("prop"))
                    {
                        input.Path = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        input.Description = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        input.Title = value;
                    }
                    else if (key.StartsWith("validate"))
                    {
                        // Index holds this input's own validate setting: 1 for "true" in any case,
                        // 0 otherwise; it is read through IsValidationEnabled alongside Validate.
                        input.Index = value.ToLower().Equals("true") ? 1 : 0;
                    }
                }
                Inputs.j(input);
            }
            else if (name.Equals("attr"))
            {
                // attr elements carry the column-style fields (readonly, normalized, isnullable,
                // columnsize, scale, reference) that inputs lack; the tests run in order and a key
                // that fits several prefixes lands in the earliest branch.
                QueryOptions attr = new QueryOptions();
                for (int i = 0; i < element.cwh.q(); i++)
                {
                    hAu attribute = (hAu)element.cwh.G(i);
                    string key = attribute.a().ToLower();
                    string ns = attribute.D().ToLower();
                    string value = attribute.I();
                    if (ns.Equals("other"))
                    {
                        attr.Children.r(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        attr.Prefix = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        attr.Filter = value;
                    }
                    else if (key.StartsWith("style"))
                    {
                        attr.Folder = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        attr.IsEnabled = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("def"))
                    {
                        attr.Uri = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        attr.Group = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        attr.Items = NameResolver.r(value, ",");
                        for (int j = 0; j < attr.Items.q(); j++)
                        {
                            string item = (string)attr.Items.G(j);
                            attr.Items.q(item.Trim(), j);
                        }
                    }
                    else if (key.StartsWith("key"))
                    {
                        attr.IsHidden = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("readonly"))
                    {
                        attr.IsLocked = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("normalized"))
                    {
                        attr.Visible = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("isnullable"))
                    {
                        attr.Editable = value.ToLower().Equals("true");
                    }
                    else if (key.StartsWith("prop"))
                    {
                        attr.Path = value;
                    }
                    else if (StringUtil2.n(key, "columnsize"))
                    {
                        attr.Caption = value;
                    }
                    else if (StringUtil2.n(key, "decimaldigits") || StringUtil2.n(key, "numericscale") || StringUtil2.n(key, "scale"))
                    {
                        attr.Subtitle = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        attr.Description = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        attr.Title = value;
                    }
                    else if (key.StartsWith("reference"))
                    {
                        attr.Target = value;
                    }
                    else if (key.StartsWith("validate"))
                    {
                        attr.Index = value.ToLower().Equals("true") ? 1 : 0;
                    }
                }
                Attributes.j(attr);
            }
            else if (name.Equals("ns"))
            {
                // A key starting with pref fills declaration.O and one starting with name fills
                // declaration.P; after declaration.T runs, the pair is appended only when
                // declaration.O is non-null, and both lists grow together so indexes stay aligned.
                EjF declaration = new EjF();
                for (int i = 0; i < element.cwh.q(); i++)
                {
                    hAu attribute = (hAu)element.cwh.G(i);
                    string key = attribute.a().ToLower();
                    string value = attribute.I();
                    if (key.StartsWith("pref"))
                    {
                        declaration.O = value;
                    }
                    else if (key.StartsWith("name"))
                    {
                        declaration.P = value;
                    }
                }
                declaration.T(declaration.O, declaration.P);
                if (declaration.O != null)
                {
                    Prefixes.j(declaration.O);
                    Namespaces.j(declaration.P);
                }
            }
            else if (name.Equals("output"))
            {
                // Output elements read fewer keys than inputs: desc, the exact name, type, the
                // exact group, columnsize, other and alias; default, values and required are not
                // read.
                QueryOptions output = new QueryOptions();
                for (int i = 0; i < element.cwh.q(); i++)
                {
                    hAu attribute = (hAu)element.cwh.G(i);
                    string key = attribute.a().ToLower();
                    string ns = attribute.D().ToLower();
                    string value = attribute.I();
                    if (ns.Equals("other"))
                    {
                        output.Children.r(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        output.Prefix = value;
                    }
                    else if (key.Equals("name"))
                    {
                        output.Filter = value;
                    }
                    else if (key.StartsWith("type"))
                    {
                        output.Group = value;
                    }
                    else if (key.Equals("group"))
                    {
                        output.Suffix = value;
                    }
                    else if (StringUtil2.n(key, "columnsize"))
                    {
                        output.Caption = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        output.Description = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        output.Title = value;
                    }
                }
                Outputs.j(output);
            }
        }

        public void OnText(string text)
        {
        }

        public void OnIndexedValue(int index, string value)
        {
        }

        public void OnArrayValue(string name, string[] values)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnProcessingInstruction(string text)
        {
        }

        public void OnDocumentType(string text)
        {
        }

        public void OnNamedValue(string name, string value)
        {
        }

        public void ApplyInfoSection(string prefix, string name, string uri, bool isEmpty)
        {
        }

        public void OnEntity(string name, string value)
        {
        }

        /// <summary>
        /// Formats one usage entry: a space, the name padded by PadLabel, then the description; an
        /// indented Allowed Values line follows when values are listed, and a Default line when Uri
        /// is non-null.
        /// </summary>
        private string FormatAttributeUsage(QueryOptions attribute)
        {
            string text = "";
            text = text + " " + PadLabel(attribute.Filter) + attribute.Prefix + "\n";
            if (attribute.Items != null && attribute.Items.q() > 0)
            {
                text = text + " " + PadLabel("") + " Allowed Values : ";
                for (int i = 0; i < attribute.Items.q(); i++)
                {
                    if (i != 0)
                    {
                        text += ", ";
                    }
                    text += (string)attribute.Items.G(i);
                }
                text += "\n";
            }
            if (attribute.Uri != null)
            {
                text = text + " " + PadLabel("") + " Default : " + attribute.Uri + "\n";
            }
            return text;
        }

        /// <summary>
        /// Left-aligns the label in a 20-character field and appends " : "; for example "Name"
        /// becomes "Name" plus 16 spaces and " : ", 23 characters in all. Longer labels are not
        /// cut.
        /// </summary>
        private string PadLabel(string label)
        {
            string format = "{0,-20}";
            return string.Format(format, label) + " : ";
        }

        /// <summary>
        /// Within this class DefaultPrefix changes only in BuildInfoItem, so this returns the empty
        /// string until that method has run with at least one declared prefix.
        /// </summary>
        public string GetDefaultPrefix()
        {
            return DefaultPrefix;
        }

        public string GetDescription()
        {
            return Description;
        }

        /// <summary>
        /// Builds the request item for an operation with data attributes: each attribute's value is
        /// found in posted body data or the request, checked against listed values and the validate
        /// setting, and stored under its binding name; inputs are then added by ApplyInputs without
        /// source data. Any rule failure throws a MetadataException or the result of hiF.l.
        /// </summary>
        public KeywordEntry BuildRequestItem(KeywordEntry request, PageContext context)
        {
            KeywordEntry header = context.Z();
            KeywordEntry postData = context.y("_postdata");
            postData.j(true);
            KeywordEntry pathInfo = new KeywordEntry("pathinfo_item");
            // Path information from the header's odata:path goes into pathInfo; when
            // NameResolver.q returns true, FormatAsEntry is set on context.cce.
            bool hasPath = NameResolver.q(header.AL("odata:path", false), pathInfo);
            if (hasPath)
            {
                NameResolver.w("FormatAsEntry", context.cce);
            }
            bool isJson = false;
            // Body text is taken from the first of odata:postdata, atom:postdata and json:postdata
            // that is present; only the json key sets isJson for NameResolver.r.
            string body = header.AL("odata:postdata", false);
            if (body == null)
            {
                body = header.AL("atom:postdata", false);
            }
            if (body == null)
            {
                body = header.AL("json:postdata", false);
                isJson = body != null;
            }
            if (body != null)
            {
                NameResolver.r(context, postData, body, isJson);
                NameResolver.ge(postData);
                NameResolver.w("FormatAsEntry", context.cce);
            }
            // result collects the checked values under binding names, while header receives the
            // odatapath and rss fields.
            KeywordEntry result = new KeywordEntry("info_item");
            ObjectKindList keyNames = new ObjectKindList();
            for (int i = 0; i < Attributes.q(); i++)
            {
                QueryOptions attribute = (QueryOptions)Attributes.G(i);
                // Spaces are removed from the attribute name before the lookup, and an attribute
                // that resolves to no binding stops the whole request.
                ColumnBinding binding = NameResolver.gP(attribute.Filter.Replace(" ", ""));
                if (binding == null)
                {
                    throw new MetadataException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attribute.Filter + "' was used.");
                }
                // Key attributes are remembered by binding.u for the single-key path fallback
                // after the loop.
                if (attribute.IsHidden)
                {
                    keyNames.Add(binding.u);
                }
                if (!binding.bwf && !binding.M)
                {
                    // Value precedence for a single-valued attribute: the posted body by declared
                    // name, then by binding.u, then by binding.g, and only after those the request
                    // by binding.u and binding.g.
                    string value = postData.AL(attribute.Filter, false);
                    if (value == null)
                    {
                        value = postData.AL(binding.u, false);
                    }
                    if (value == null)
                    {
                        value = postData.AL(binding.g, false);
                    }
                    // Path information for this attribute is copied into the header as
                    // odatapath:<binding.u>, whatever the source of the value.
                    if (pathInfo.n(binding.u) != null)
                    {
                        header.At("odatapath:" + binding.u, pathInfo.n(binding.u));
                    }
                    // More than one request value under binding.u is rejected even when a posted
                    // value was already found.
                    int count = request.AH(binding.u, true);
                    if (count > 1)
                    {
                        throw new MetadataException("rsb:info_check", "The data table " + GetDisplayName() + " expects a single value for the attribute '" + attribute.Filter + "'. More than one value was provided.");
                    }
                    if (value == null)
                    {
                        value = request.n(binding.u);
                    }
                    if (value == null)
                    {
                        value = request.n(binding.g);
                    }
                    if (value != null)
                    {
                        // allowed lists the values compared so far; it holds the full list only
                        // when nothing matched, which is the one case where it appears in the
                        // message. Matching uses string.Equals, so it is exact and case-sensitive.
                        if (attribute.Items != null && attribute.Items.q() > 0)
                        {
                            string allowed = "";
                            int j;
                            for (j = 0; j < attribute.Items.q(); j++)
                            {
                                if (j != 0)
                                {
                                    allowed += ", ";
                                }
                                allowed += (string)attribute.Items.G(j);
                                if (value.Equals((string)attribute.Items.G(j)))
                                {
                                    break;
                                }
                            }
                            if (j == attribute.Items.q())
                            {
                                throw new MetadataException("rsb:info_check", "The data table " + GetDisplayName() + " expects one of the following as a value for the attribute '" + attribute.Filter + "'. The eligible values are: " + allowed);
                            }
                        }
                        // Content checking runs when either the operation-wide Validate or this
                        // attribute's Index resolves to true; for example Validate 0 with Index 1
                        // still checks.
                        if (IsValidationEnabled(Validate) || IsValidationEnabled(attribute.Index))
                        {
                            if (!IsSafeInput(value))
                            {
                                throw hiF.l("rsb:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Filter, GetDisplayName() });
                            }
                        }
                    }
                    // result.At is called even when value is null, so every single-valued
                    // attribute gets an entry under binding.u.
                    result.At(binding.u, value);
                }
                else if (binding.bwf)
                {
                    // Multi-valued attributes take every request value under binding.g, check
                    // each, and store the whole list under binding.g; posted body data is not read
                    // here.
                    ObjectKindList values = request.Am(binding.g, true);
                    if (values != null)
                    {
                        for (int k = 0; k < values.q(); k++)
                        {
                            string value = (string)values.I(k);
                            if (attribute.Items != null && attribute.Items.q() > 0)
                            {
                                string allowed = "";
                                int j;
                                for (j = 0; j < attribute.Items.q(); j++)
                                {
                                    if (j != 0)
                                    {
                                        allowed += ", ";
                                    }
                                    allowed += (string)attribute.Items.G(j);
                                    if (value.Equals((string)attribute.Items.G(j)))
                                    {
                                        break;
                                    }
                                }
                                if (j == attribute.Items.q())
                                {
                                    throw new MetadataException("rsb:info_check", "The operation " + GetDisplayName() + " expects one of the following as a value for the attribute '" + attribute.Filter + "'. The eligible values are: " + allowed);
                                }
                            }
                            if (IsValidationEnabled(Validate) || IsValidationEnabled(attribute.Index))
                            {
                                if (!IsSafeInput(value))
                                {
                                    throw hiF.l("rsb:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { attribute.Filter, GetDisplayName() });
                                }
                            }
                        }
                    }
                    result.At(binding.g, values);
                }
                else
                {
                    // A binding with M set and bwf clear is not accepted for data attributes and
                    // stops the request.
                    throw new MetadataException("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attribute.Filter + "' was used.");
                }
            }
            // When exactly one key attribute exists, result.n gives null for it, and the path
            // carries a bare _defaultVALUE, that value is written to the header as the key's
            // odatapath entry.
            if (keyNames.q() == 1 && result.n((string)keyNames.G(0)) == null && pathInfo.AL("_defaultVALUE", false) != null)
            {
                header.At("odatapath:" + keyNames.G(0), pathInfo.AL("_defaultVALUE", false));
            }
            // Inputs are applied after attributes into the same result, with null source data so
            // no source lookup happens.
            ApplyInputs(context, result, request, null);
            // rows@next from the request is carried over unless the result already holds one.
            string nextKey = "rows@next";
            string next = request.AL(nextKey, true);
            if (next != null && result.AL(nextKey, false) == null)
            {
                result.At(nextKey, next);
            }
            // The rss and _opname header fields are written only after every attribute and input
            // passed its checks; a throw earlier leaves them unset, though odatapath entries may
            // already be present.
            header.At("_opname", GetDisplayName());
            if (Title.Length > 0)
            {
                header.AA("rss:title", Title);
            }
            else
            {
                header.AA("rss:title", GetDisplayName());
            }
            header.AA("rss:description", Description);
            // rss:link is added only when header.w gives 0 for it: the declared Link if non-empty,
            // else the service URL with "?@html".
            if (header.w("rss:link") == 0)
            {
                if (Link.Length > 0)
                {
                    header.AA("rss:link", Link);
                }
                else
                {
                    string htmlLink = NameResolver.E() + "?@html";
                    if (htmlLink.Length > 0)
                    {
                        header.AA("rss:link", htmlLink);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies each declared input from the request into target, with handling chosen by binding
        /// kind (single-valued, multi-valued via bwf, or matched keys via request.AY), and enforces
        /// required flags, listed values and content checks. It throws on unknown names, on
        /// repeated single values and on missing required inputs; sourceData may be null.
        /// </summary>
        private void ApplyInputs(PageContext context, KeywordEntry target, KeywordEntry request, string sourceData)
        {
            for (int i = 0; i < Inputs.q(); i++)
            {
                QueryOptions input = (QueryOptions)Inputs.G(i);
                string name = input.Filter.Replace(" ", "");
                ColumnBinding binding = NameResolver.gP(name);
                if (binding == null)
                {
                    throw hiF.l("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", new object[] { input.Filter });
                }
                if (!binding.bwf && !binding.M)
                {
                    bool found = false;
                    string value = null;
                    // For a single-valued input the precedence is exactly one request value, then
                    // the source data under SchemaName, then the declared default Uri. For example
                    // an input with default "10", no request value and no source gets "10"; one
                    // with two request values throws before any fallback.
                    int count = request.AH(binding.g, true);
                    if (count == 1)
                    {
                        found = true;
                        value = request.n(binding.g);
                        if (input.Items != null && input.Items.q() > 0)
                        {
                            string allowed = "";
                            int j;
                            for (j = 0; j < input.Items.q(); j++)
                            {
                                if (j != 0)
                                {
                                    allowed += ", ";
                                }
                                allowed += (string)input.Items.G(j);
                                if (value.Equals((string)input.Items.G(j)))
                                {
                                    break;
                                }
                            }
                            if (j == input.Items.q())
                            {
                                throw hiF.l("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", new object[] { GetDisplayName(), input.Filter, allowed });
                            }
                        }
                        if (IsValidationEnabled(Validate) || IsValidationEnabled(input.Index))
                        {
                            if (!IsSafeInput(value))
                            {
                                throw hiF.l("rsb:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { input.Filter, GetDisplayName() });
                            }
                        }
                    }
                    else if (count > 1)
                    {
                        throw hiF.l("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", new object[] { GetDisplayName(), input.Filter });
                    }
                    // Source data is read only when sourceData is non-null: BuildInfoItem passes
                    // context.cce.V, BuildRequestItem passes null.
                    if (!found && !NameResolver.v(input.SchemaName))
                    {
                        string sourceValue = null;
                        if (sourceData != null)
                        {
                            // A new Egh is built from sourceData for each input that reaches this
                            // point, and its value under SchemaName is used when non-null.
                            Egh source = new Egh(sourceData);
                            sourceValue = source.a(input.SchemaName);
                        }
                        if (sourceValue != null)
                        {
                            value = sourceValue;
                            found = true;
                        }
                    }
                    if (!found && input.Uri != null)
                    {
                        value = input.Uri;
                        found = true;
                    }
                    // A required input with no value from any of the three places is rejected; an
                    // optional one with none is left out of target.
                    if (input.IsEnabled && !found)
                    {
                        throw hiF.l("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { input.Filter, GetDisplayName() });
                    }
                    if (found)
                    {
                        target.At(binding.g, value);
                    }
                }
                else if (binding.bwf)
                {
                    ObjectKindList values = request.Am(binding.g, true);
                    // A required multi-valued input needs at least one request value; target.At is
                    // called with the list under binding.g even when it is null or empty.
                    if (input.IsEnabled && (values == null || values.q() == 0))
                    {
                        throw hiF.l("rsb:info_check", "The attribute {0} is required by {1}.", new object[] { input.Filter, GetDisplayName() });
                    }
                    if (values != null)
                    {
                        for (int k = 0; k < values.q(); k++)
                        {
                            string value = (string)values.I(k);
                            if (input.Items != null && input.Items.q() > 0)
                            {
                                string allowed = "";
                                int j;
                                for (j = 0; j < input.Items.q(); j++)
                                {
                                    if (j != 0)
                                    {
                                        allowed += ", ";
                                    }
                                    allowed += (string)input.Items.G(j);
                                    if (value.Equals((string)input.Items.G(j)))
                                    {
                                        break;
                                    }
                                }
                                if (j == input.Items.q())
                                {
                                    throw hiF.l("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), input.Filter, allowed });
                                }
                            }
                            if (IsValidationEnabled(Validate) || IsValidationEnabled(input.Index))
                            {
                                if (!IsSafeInput(value))
                                {
                                    throw hiF.l("rsb:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { input.Filter, GetDisplayName() });
                                }
                            }
                        }
                    }
                    target.At(binding.g, values);
                }
                else
                {
                    // For the remaining binding kind, every request key returned by request.AY for
                    // the declared name is copied with all its values under its own key; a
                    // required input needs at least one such key.
                    ObjectKindList matches = request.AY(input.Filter, true);
                    if (input.IsEnabled && matches.q() == 0)
                    {
                        throw hiF.l("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", new object[] { input.Filter, GetDisplayName() });
                    }
                    for (int m = 0; m < matches.q(); m++)
                    {
                        string key = (string)matches.G(m);
                        ObjectKindList values = request.Am(key, true);
                        if (values != null)
                        {
                            for (int k = 0; k < values.q(); k++)
                            {
                                string value = (string)values.I(k);
                                if (input.Items != null && input.Items.q() > 0)
                                {
                                    string allowed = "";
                                    int j;
                                    for (j = 0; j < input.Items.q(); j++)
                                    {
                                        // This branch joins the allowed values with newlines,
                                        // where the other branches use commas.
                                        allowed = allowed + (string)input.Items.G(j) + "\n";
                                        if (value.Equals((string)input.Items.G(j)))
                                        {
                                            break;
                                        }
                                    }
                                    if (j == input.Items.q())
                                    {
                                        throw hiF.l("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", new object[] { GetDisplayName(), input.Filter, allowed });
                                    }
                                }
                                if (IsValidationEnabled(Validate) || IsValidationEnabled(input.Index))
                                {
                                    if (!IsSafeInput(value))
                                    {
                                        // The error names the matched request key rather than the
                                        // declared input name.
                                        throw hiF.l("rsb:info_check", "Invalid input for attribute {0} to operation {1}.", new object[] { key, GetDisplayName() });
                                    }
                                }
                            }
                        }
                        target.At(key, values);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the request item for an operation described by inputs: inputs come from the
        /// request with context.cce.V as source data, header fields are filled, and every declared
        /// namespace is registered on the feed.
        /// </summary>
        public KeywordEntry BuildInfoItem(KeywordEntry request, PageContext context)
        {
            KeywordEntry feed = context.Fa();
            KeywordEntry header = context.Z();
            string sourceData = context.cce.V;
            KeywordEntry result = new KeywordEntry("info_item");
            // ApplyInputs runs first, so a failing input throws before any header field is
            // written.
            ApplyInputs(context, result, request, sourceData);
            header.At("_opname", GetDisplayName());
            if (Title.Length > 0)
            {
                header.AA("rss:title", Title);
            }
            else
            {
                header.AA("rss:title", GetDisplayName());
            }
            header.AA("rss:description", Description);
            if (header.w("rss:link") == 0)
            {
                if (Link.Length > 0)
                {
                    header.AA("rss:link", Link);
                }
                else
                {
                    string htmlLink = NameResolver.E() + "?@html";
                    if (htmlLink.Length > 0)
                    {
                        header.AA("rss:link", htmlLink);
                    }
                }
            }
            // treatas is added only when header.w gives 0 for it and TreatAs is non-null.
            if (header.w("rss:treatas") == 0 && TreatAs != null)
            {
                header.AA("rss:treatas", TreatAs);
            }
            // Prefixes are walked from last to first, so the first declared prefix is registered
            // last; only that one is passed to feed.l and stored in DefaultPrefix. With no
            // prefixes DefaultPrefix keeps its previous value.
            for (int i = Prefixes.q() - 1; i >= 0; i--)
            {
                string prefix = (string)Prefixes.G(i);
                string uri = (string)Namespaces.G(i);
                feed.AF(prefix, uri);
                if (i == 0)
                {
                    feed.l(prefix);
                    DefaultPrefix = prefix;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the declarations into target as parallel lists: entry i of every info:input@ list
        /// describes Inputs.G(i), and likewise for outputs and attributes. With data attributes
        /// only the attr lists are written; otherwise prefixes, inputs and outputs.
        /// </summary>
        public void WriteInfoTo(KeywordEntry target)
        {
            target.At("info:operation", OperationName);
            target.At("info:operation@title", Title);
            target.At("info:operation@description", Description);
            target.At("info:operation@methods", Methods);
            if (Attributes.q() == 0)
            {
                ObjectKindList prefixes = new ObjectKindList();
                ObjectKindList uris = new ObjectKindList();
                for (int i = 0; i < Prefixes.q(); i++)
                {
                    string prefix = (string)Prefixes.G(i);
                    string uri = (string)Namespaces.G(i);
                    prefixes.Add(prefix);
                    uris.Add(uri);
                }
                target.At("info:prefix", prefixes);
                target.At("info:prefix@ns", uris);
                ObjectKindList names = new ObjectKindList();
                ObjectKindList descriptions = new ObjectKindList();
                ObjectKindList defaults = new ObjectKindList();
                ObjectKindList sources = new ObjectKindList();
                ObjectKindList styles = new ObjectKindList();
                ObjectKindList groups = new ObjectKindList();
                ObjectKindList types = new ObjectKindList();
                ObjectKindList others = new ObjectKindList();
                ObjectKindList aliases = new ObjectKindList();
                ObjectKindList keys = new ObjectKindList();
                ObjectKindList required = new ObjectKindList();
                ObjectKindList nullDefaults = new ObjectKindList();
                for (int i = 0; i < Inputs.q(); i++)
                {
                    QueryOptions input = (QueryOptions)Inputs.G(i);
                    names.Add(input.Filter);
                    descriptions.Add(input.Prefix);
                    // A null default is written as an empty string and flagged in nulldefault, so
                    // a missing default can be told apart from an empty one.
                    if (input.Uri == null)
                    {
                        defaults.Add("");
                        nullDefaults.Add("true");
                    }
                    else
                    {
                        defaults.Add(input.Uri);
                        nullDefaults.Add("false");
                    }
                    sources.Add(input.SchemaName);
                    styles.Add(input.Folder);
                    groups.Add(input.Suffix);
                    types.Add(input.Group);
                    others.Add(input.Description);
                    aliases.Add(input.Title);
                    // key is written as lowercase true or false, while required uses bool.ToString
                    // and so reads True or False.
                    keys.Add(input.IsHidden ? "true" : "false");
                    required.Add(input.IsEnabled.ToString());
                }
                target.At("info:input@name", names);
                target.At("info:input@description", descriptions);
                target.At("info:input@default", defaults);
                target.At("info:input@nulldefault", nullDefaults);
                target.At("info:input@source", sources);
                target.At("info:input@style", styles);
                target.At("info:input@group", groups);
                target.At("info:input@ds:type", types);
                target.At("info:input@other", others);
                target.At("info:input@alias", aliases);
                target.At("info:input@key", keys);
                target.At("info:input@required", required);
                // Fresh lists are made for the outputs so their entries start at index 0 instead
                // of following the input entries just handed to target.
                names = new ObjectKindList();
                types = new ObjectKindList();
                descriptions = new ObjectKindList();
                others = new ObjectKindList();
                aliases = new ObjectKindList();
                for (int i = 0; i < Outputs.q(); i++)
                {
                    QueryOptions output = (QueryOptions)Outputs.G(i);
                    names.Add(output.Filter);
                    descriptions.Add(output.Prefix);
                    types.Add(output.Group);
                    others.Add(output.Description);
                    aliases.Add(output.Title);
                }
                target.At("info:output", names);
                target.At("info:output@description", descriptions);
                target.At("info:output@datatype", types);
                target.At("info:output@other", others);
                target.At("info:output@alias", aliases);
            }
            else
            {
                ObjectKindList names = new ObjectKindList();
                ObjectKindList descriptions = new ObjectKindList();
                ObjectKindList styles = new ObjectKindList();
                ObjectKindList types = new ObjectKindList();
                ObjectKindList others = new ObjectKindList();
                ObjectKindList aliases = new ObjectKindList();
                ObjectKindList keys = new ObjectKindList();
                ObjectKindList readOnly = new ObjectKindList();
                for (int i = 0; i < Attributes.q(); i++)
                {
                    QueryOptions attribute = (QueryOptions)Attributes.G(i);
                    names.Add(attribute.Filter);
                    descriptions.Add(attribute.Prefix);
                    styles.Add(attribute.Folder);
                    types.Add(attribute.Group);
                    others.Add(attribute.Description);
                    aliases.Add(attribute.Title);
                    keys.Add(attribute.IsHidden ? "true" : "false");
                    readOnly.Add(attribute.IsLocked ? "true" : "false");
                }
                target.At("info:attr@name", names);
                target.At("info:attr@description", descriptions);
                target.At("info:attr@style", styles);
                target.At("info:attr@xs:type", types);
                target.At("info:attr@other", others);
                target.At("info:attr@alias", aliases);
                target.At("info:attr@key", keys);
                target.At("info:attr@readonly", readOnly);
            }
        }

        /// <summary>
        /// Writes an info element whose element and attribute names HandleStartElement accepts
        /// again: ns uses prefix and name, required comes from bool ToString as True or False and
        /// is lowercased on parsing, and values are joined with the same comma passed to
        /// NameResolver.r when parsing. When data attributes exist only attr elements are written.
        /// </summary>
        public string BuildInfoXml()
        {
            string xml = "<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ";
            xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + Title + "\"";
            xml = xml + " methods=\"" + Methods + "\"";
            xml = xml + " description=\"" + GetDescription() + "\">\n";
            if (Attributes.q() == 0)
            {
                for (int i = 0; i < Prefixes.q(); i++)
                {
                    string prefix = (string)Prefixes.G(i);
                    string uri = (string)Namespaces.G(i);
                    xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
                }
                for (int i = 0; i < Inputs.q(); i++)
                {
                    QueryOptions input = (QueryOptions)Inputs.G(i);
                    xml = xml + "<input name=\"" + input.Filter + "\" ";
                    xml = xml + "description=\"" + NameResolver.P(input.Prefix) + "\" ";
                    if (!NameResolver.v(input.Uri))
                    {
                        xml = xml + "default=\"" + NameResolver.P(input.Uri) + "\" ";
                    }
                    if (!NameResolver.v(input.SchemaName))
                    {
                        xml = xml + "source=\"" + input.SchemaName + "\" ";
                    }
                    if (!NameResolver.v(input.Folder))
                    {
                        xml = xml + "style=\"" + input.Folder + "\" ";
                    }
                    if (!NameResolver.v(input.Suffix))
                    {
                        xml = xml + "group=\"" + input.Suffix + "\" ";
                    }
                    if (!NameResolver.v(input.Group))
                    {
                        xml = xml + "xs:type=\"" + input.Group + "\" ";
                    }
                    if (!NameResolver.v(input.Description))
                    {
                        xml = xml + "other=\"" + input.Description + "\" ";
                    }
                    if (!NameResolver.v(input.Title))
                    {
                        xml = xml + "alias=\"" + input.Title + "\" ";
                    }
                    // Optional attributes are written only when NameResolver.v is false for them,
                    // and key only when IsHidden is set.
                    if (input.IsHidden)
                    {
                        xml += "key=\"true\" ";
                    }
                    if (input.Items != null && input.Items.q() > 0)
                    {
                        xml += "values=\"";
                        for (int j = 0; j < input.Items.q(); j++)
                        {
                            if (j != 0)
                            {
                                xml += ",";
                            }
                            xml += (string)input.Items.G(j);
                        }
                        xml += "\" ";
                    }
                    xml = xml + "required=\"" + input.IsEnabled + "\" ";
                    xml += "/>\n";
                }
                for (int i = 0; i < Outputs.q(); i++)
                {
                    QueryOptions output = (QueryOptions)Outputs.G(i);
                    xml = xml + "<output name=\"" + output.Filter + "\" ";
                    if (!NameResolver.v(output.Group))
                    {
                        xml = xml + "xs:type=\"" + output.Group + "\" ";
                    }
                    if (!NameResolver.v(output.Description))
                    {
                        xml = xml + "other=\"" + output.Description + "\" ";
                    }
                    if (!NameResolver.v(output.Title))
                    {
                        xml = xml + "alias=\"" + output.Title + "\" ";
                    }
                    xml = xml + "description=\"" + output.Prefix + "\"/>\n";
                }
            }
            else
            {
                for (int i = 0; i < Attributes.q(); i++)
                {
                    QueryOptions attribute = (QueryOptions)Attributes.G(i);
                    xml = xml + "<attr name=\"" + NameResolver.P(attribute.Filter) + "\" ";
                    xml = xml + "description=\"" + NameResolver.P(attribute.Prefix) + "\" ";
                    if (!NameResolver.v(attribute.Folder))
                    {
                        xml = xml + "style=\"" + attribute.Folder + "\" ";
                    }
                    if (!NameResolver.v(attribute.Group))
                    {
                        xml = xml + "xs:type=\"" + attribute.Group + "\" ";
                    }
                    if (!NameResolver.v(attribute.Caption))
                    {
                        xml = xml + "columnsize=\"" + attribute.Caption + "\" ";
                    }
                    if (!NameResolver.v(attribute.Description))
                    {
                        xml = xml + "other=\"" + attribute.Description + "\" ";
                    }
                    if (!NameResolver.v(attribute.Title))
                    {
                        xml = xml + "alias=\"" + attribute.Title + "\" ";
                    }
                    if (attribute.IsHidden)
                    {
                        xml += "key=\"true\" ";
                    }
                    if (attribute.Items != null && attribute.Items.q() > 0)
                    {
                        xml += "values=\"";
                        for (int j = 0; j < attribute.Items.q(); j++)
                        {
                            if (j != 0)
                            {
                                xml += ",";
                            }
                            xml += NameResolver.P((string)attribute.Items.G(j));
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
        /// Builds the JSON description by string concatenation, passing each text through
        /// JsonEscaper.l: name from Title, description, the methods from hAY.E over Methods with
        /// ",", then the attrs, inputs and outputs arrays, which are written even when empty.
        /// </summary>
        public string BuildJson()
        {
            string json = "{\"name\":\"" + JsonEscaper.l(Title) + "\",";
            json = json + "\"description\":\"" + JsonEscaper.l(GetDescription()) + "\",";
            json += "\"methods\":[";
            string[] methods = hAY.E(Methods, ",", true, false);
            for (int i = 0; i < methods.Length; i++)
            {
                if (i > 0)
                {
                    json += ",";
                }
                json = json + "\"" + JsonEscaper.l(methods[i]) + "\"";
            }
            json += "],";
            json += "\"attrs\": [";
            for (int i = 0; i < Attributes.q(); i++)
            {
                if (i > 0)
                {
                    json += ",";
                }
                QueryOptions attribute = (QueryOptions)Attributes.G(i);
                json = json + "{\"name\":\"" + JsonEscaper.l(attribute.Filter) + "\"";
                json = json + ",\"description\":\"" + JsonEscaper.l(attribute.Prefix) + "\"";
                json = json + ",\"alias\":\"" + JsonEscaper.l(attribute.Title) + "\"";
                json = json + ",\"key\":" + (attribute.IsHidden ? "true" : "false");
                json = json + ",\"type\":\"" + JsonEscaper.l(attribute.Group) + "\"";
                if (attribute.Items != null && attribute.Items.q() > 0)
                {
                    json += ",\"values\": [";
                    for (int j = 0; j < attribute.Items.q(); j++)
                    {
                        if (j != 0)
                        {
                            json += ",";
                        }
                        json = json + "\"" + JsonEscaper.l((string)attribute.Items.G(j)) + "\"";
                    }
                    json += "]";
                }
                json += "}";
            }
            json += "],";
            json += "\"inputs\": [";
            for (int i = 0; i < Inputs.q(); i++)
            {
                if (i > 0)
                {
                    json += ",";
                }
                QueryOptions input = (QueryOptions)Inputs.G(i);
                json = json + "{\"name\":\"" + JsonEscaper.l(input.Filter) + "\"";
                json = json + ",\"description\":\"" + JsonEscaper.l(input.Prefix) + "\"";
                json = json + ",\"default\":\"" + JsonEscaper.l(input.Uri) + "\"";
                json = json + ",\"source\":\"" + JsonEscaper.l(input.SchemaName) + "\"";
                json = json + ",\"alias\":\"" + JsonEscaper.l(input.Title) + "\"";
                json = json + ",\"key\":" + (input.IsHidden ? "true" : "false");
                // required is emitted as a quoted string "true" or "false", while key is a bare
                // JSON boolean.
                json = json + ",\"required\":\"" + (input.IsEnabled ? "true" : "false") + "\"";
                json = json + ",\"type\":\"" + JsonEscaper.l(input.Group) + "\"";
                if (input.Items != null && input.Items.q() > 0)
                {
                    json += ",\"values\": [";
                    for (int j = 0; j < input.Items.q(); j++)
                    {
                        if (j != 0)
                        {
                            json += ",";
                        }
                        json = json + "\"" + JsonEscaper.l((string)input.Items.G(j)) + "\"";
                    }
                    json += "]";
                }
                json += "}";
            }
            json += "],";
            json += "\"outputs\": [";
            for (int i = 0; i < Outputs.q(); i++)
            {
                if (i > 0)
                {
                    json += ",";
                }
                QueryOptions output = (QueryOptions)Outputs.G(i);
                json = json + "{\"name\":\"" + JsonEscaper.l(output.Filter) + "\"";
                json = json + ",\"description\":\"" + JsonEscaper.l(output.Prefix) + "\"";
                json = json + ",\"alias\":\"" + JsonEscaper.l(output.Title) + "\"";
                json = json + ",\"type\":\"" + JsonEscaper.l(output.Group) + "\"";
                json += "}";
            }
            json += "]";
            json += "}";
            return json;
        }

        /// <summary>
        /// Writes the full declaration as an rsb:info element: every info field that is set,
        /// validate when not -1, then every namespace, input, attribute and output, whether or not
        /// attributes exist. The names written (pref, readonly, scale, reference, properties) are
        /// ones the matching branches of HandleStartElement accept.
        /// </summary>
        public string BuildRsbInfoXml()
        {
            string xml = "<rsb:info ";
            if (!NameResolver.v(Title))
            {
                xml = xml + "title=\"" + Title + "\" ";
            }
            if (!NameResolver.v(Description))
            {
                xml = xml + "description=\"" + Description + "\" ";
            }
            if (!NameResolver.v(Url))
            {
                xml = xml + "url=\"" + Url + "\" ";
            }
            if (!NameResolver.v(Style))
            {
                xml = xml + "style=\"" + Style + "\" ";
            }
            if (!NameResolver.v(Link))
            {
                xml = xml + "link=\"" + Link + "\" ";
            }
            if (Strict)
            {
                xml += "strict=\"true\" ";
            }
            if (!NameResolver.v(TreatAs))
            {
                xml = xml + "treatas=\"" + TreatAs + "\" ";
            }
            if (!NameResolver.v(Keywords))
            {
                xml = xml + "keywords=\"" + Keywords + "\" ";
            }
            if (!NameResolver.v(Properties))
            {
                xml = xml + "properties=\"" + Properties + "\" ";
            }
            if (!NameResolver.v(Connection))
            {
                xml = xml + "connection=\"" + Connection + "\" ";
            }
            // Validate -1 is omitted so that parsing the result into a new instance leaves the
            // inherit state; 1 and 0 are written as true and false.
            if (Validate != -1)
            {
                xml = xml + "validate=\"" + (Validate == 1 ? "true" : "false") + "\" ";
            }
            xml += ">\n";
            // ns elements here use pref, which the ns branch of HandleStartElement accepts by
            // prefix just as it accepts prefix from BuildInfoXml.
            for (int i = 0; i < Prefixes.q(); i++)
            {
                string prefix = (string)Prefixes.G(i);
                string uri = (string)Namespaces.G(i);
                xml = xml + "<ns pref=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
            }
            for (int i = 0; i < Inputs.q(); i++)
            {
                QueryOptions input = (QueryOptions)Inputs.G(i);
                xml = xml + "<input name=\"" + input.Filter + "\" ";
                xml = xml + "description=\"" + NameResolver.P(input.Prefix) + "\" ";
                if (!NameResolver.v(input.Uri))
                {
                    xml = xml + "default=\"" + NameResolver.P(input.Uri) + "\" ";
                }
                if (!NameResolver.v(input.SchemaName))
                {
                    xml = xml + "source=\"" + input.SchemaName + "\" ";
                }
                if (!NameResolver.v(input.Folder))
                {
                    xml = xml + "style=\"" + input.Folder + "\" ";
                }
                if (!NameResolver.v(input.Suffix))
                {
                    xml = xml + "group=\"" + input.Suffix + "\" ";
                }
                if (!NameResolver.v(input.Group))
                {
                    xml = xml + "xs:type=\"" + input.Group + "\" ";
                }
                if (!NameResolver.v(input.Description))
                {
                    xml = xml + "other=\"" + input.Description + "\" ";
                }
                if (!NameResolver.v(input.Title))
                {
                    xml = xml + "alias=\"" + input.Title + "\" ";
                }
                if (!NameResolver.v(input.Path))
                {
                    xml = xml + "properties=\"" + input.Path + "\" ";
                }
                if (input.IsHidden)
                {
                    xml += "key=\"true\" ";
                }
                if (input.Index != -1)
                {
                    xml = xml + "validate=\"" + (input.Index == 1 ? "true" : "false") + "\" ";
                }
                if (input.Items != null && input.Items.q() > 0)
                {
                    xml += "values=\"";
                    for (int j = 0; j < input.Items.q(); j++)
                    {
                        if (j != 0)
                        {
                            xml += ",";
                        }
                        xml += (string)input.Items.G(j);
                    }
                    xml += "\" ";
                }
                // required is written as True or False; the parser lowercases before comparing, so
                // it reads back correctly.
                xml = xml + "required=\"" + (input.IsEnabled ? "True" : "False") + "\" ";
                xml += "/>\n";
            }
            // Attributes follow the inputs and are written even when inputs exist, unlike
            // BuildInfoXml.
            for (int i = 0; i < Attributes.q(); i++)
            {
                QueryOptions attribute = (QueryOptions)Attributes.G(i);
                xml = xml + "<attr name=\"" + NameResolver.P(attribute.Filter) + "\" ";
                xml = xml + "description=\"" + NameResolver.P(attribute.Prefix) + "\" ";
                if (!NameResolver.v(attribute.Folder))
                {
                    xml = xml + "style=\"" + attribute.Folder + "\" ";
                }
                if (!NameResolver.v(attribute.Group))
                {
                    xml = xml + "xs:type=\"" + attribute.Group + "\" ";
                }
                if (!NameResolver.v(attribute.Description))
                {
                    xml = xml + "other=\"" + attribute.Description + "\" ";
                }
                if (!NameResolver.v(attribute.Title))
                {
                    xml = xml + "alias=\"" + attribute.Title + "\" ";
                }
                if (!NameResolver.v(attribute.Path))
                {
                    xml = xml + "properties=\"" + attribute.Path + "\" ";
                }
                if (!NameResolver.v(attribute.Caption))
                {
                    xml = xml + "columnsize=\"" + attribute.Caption + "\" ";
                }
                if (!NameResolver.v(attribute.Subtitle))
                {
                    xml = xml + "scale=\"" + attribute.Subtitle + "\" ";
                }
                if (!NameResolver.v(attribute.Target))
                {
                    xml = xml + "reference=\"" + attribute.Target + "\" ";
                }
                if (!NameResolver.v(attribute.Uri))
                {
                    xml = xml + "default=\"" + NameResolver.P(attribute.Uri) + "\" ";
                }
                if (attribute.IsHidden)
                {
                    xml += "key=\"true\" ";
                }
                if (attribute.IsLocked)
                {
                    xml += "readonly=\"true\" ";
                }
                if (attribute.Items != null && attribute.Items.q() > 0)
                {
                    xml += "values=\"";
                    for (int j = 0; j < attribute.Items.q(); j++)
                    {
                        if (j != 0)
                        {
                            xml += ",";
                        }
                        xml += NameResolver.P((string)attribute.Items.G(j));
                    }
                    xml += "\" ";
                }
                xml = xml + "required=\"" + (attribute.IsEnabled ? "True" : "False") + "\" ";
                xml += "/>\n";
            }
            for (int i = 0; i < Outputs.q(); i++)
            {
                QueryOptions output = (QueryOptions)Outputs.G(i);
                xml = xml + "<output name=\"" + output.Filter + "\" ";
                if (!NameResolver.v(output.Group))
                {
                    xml = xml + "xs:type=\"" + output.Group + "\" ";
                }
                if (!NameResolver.v(output.Suffix))
                {
                    xml = xml + "group=\"" + output.Suffix + "\" ";
                }
                if (!NameResolver.v(output.Caption))
                {
                    xml = xml + "columnsize=\"" + output.Caption + "\" ";
                }
                if (!NameResolver.v(output.Description))
                {
                    xml = xml + "other=\"" + output.Description + "\" ";
                }
                if (!NameResolver.v(output.Title))
                {
                    xml = xml + "alias=\"" + output.Title + "\" ";
                }
                xml = xml + "description=\"" + output.Prefix + "\"/>\n";
            }
            xml += "</rsb:info>";
            return xml;
        }

        /// <summary>
        /// Parses the compileoptions text: each non-empty piece from StringUtil2.T(text, ";") is
        /// split at its first '=', with key and value trimmed; pieces without '=' are skipped.
        /// Returns null when NameResolver.v(text) is true.
        /// </summary>
        private TypedHashtable<string, string> ParseOptions(string text)
        {
            if (NameResolver.v(text))
            {
                return null;
            }
            TypedHashtable<string, string> options = new TypedHashtable<string, string>();
            string[] parts = StringUtil2.T(text, ";");
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                if (NameResolver.v(part))
                {
                    continue;
                }
                int separator = part.IndexOf('=');
                if (separator > -1)
                {
                    string key = StringUtil2.q(part, 0, separator).Trim();
                    string value = "";
                    // For the piece "Mode=" the separator is at index 4 and the length is 5, so
                    // 4+1 is not below 5 and the value stays empty.
                    if (separator + 1 < part.Length)
                    {
                        value = StringUtil2.s(part, separator + 1).Trim();
                    }
                    // Keys are lowercased here and GetOption lowercases the lookup name, so option
                    // names match without regard to case.
                    options.Set(key.ToLower(), value);
                }
            }
            return options;
        }

        /// <summary>
        /// Returns null when no options were parsed, when NameResolver.v(name) is true, or when the
        /// lowercased name is absent.
        /// </summary>
        public string GetOption(string name)
        {
            if (compileOptions == null || NameResolver.v(name) || !compileOptions.ContainsKey(name.ToLower()))
            {
                return null;
            }
            return compileOptions.Get(name.ToLower());
        }

        /// <summary>
        /// A stored empty value is returned as it is; only an absent option yields defaultValue.
        /// </summary>
        public string GetOptionOrDefault(string name, string defaultValue)
        {
            string value = GetOption(name);
            return value == null ? defaultValue : value;
        }

        /// <summary>
        /// Null or empty input leaves the current Methods unchanged.
        /// </summary>
        public void SetMethods(string methods)
        {
            if (methods != null && !methods.Equals(""))
            {
                Methods = methods;
            }
        }

        public string GetMethods()
        {
            return Methods;
        }

        /// <summary>
        /// Content check behind the validate settings: null and values shorter than seven
        /// characters, the length of each marker, pass at once; longer values go through
        /// NameResolver.r and are rejected when the result contains "&lt;script" or "&lt;iframe".
        /// </summary>
        private static bool IsSafeInput(string value)
        {
            if (value == null || value.Length < 7)
            {
                return true;
            }
            value = NameResolver.r(value);
            return !value.Contains("<script") && !value.Contains("<iframe");
        }

        /// <summary>
        /// Feed modes compared with Mode in WriteResponse: ModeNone writes every group, ModeInputs
        /// the inputs, ModeOutputs the outputs and ModeNamespaces the namespace entries, while data
        /// attributes are written in every mode. ModeDefault shares the value 1 with ModeInputs.
        /// </summary>
        public static int ModeNone = 0;
        public static int ModeInputs = 1;
        public static int ModeDefault = 1;
        public static int ModeNamespaces = 3;
        public static int ModeOutputs = 2;

        /// <summary>
        /// Sentences that replace the feed description when UseDefaultNotes is set; WriteResponse
        /// appends a space after each.
        /// </summary>
        private static string[] DefaultNotes = new string[]
        {
            "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).",
            "Please encourage the administrator of this service to describe the API of this service.",
            "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
        };
    }
}
