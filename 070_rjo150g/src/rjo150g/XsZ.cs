using System;
using rjo150g;

namespace rjo150g
{
    /**
     * Holds the meta-information declared for an operation (inputs, outputs, data attributes and namespaces),
     * checks request values against it and renders it in several formats.
     */
    internal sealed class XsZ : vv
    {
        /// <summary>
        /// Level constants compared with bjz in f to choose which item groups are emitted. S (0)
        /// emits every group, bjn (1) adds inputs, M (2) adds outputs and i (3) adds namespaces. L
        /// shares the value 1 with bjn. These are static and not readonly, so assigning one changes
        /// the level test for every instance.
        /// </summary>
        public static int S = 0, bjn = 1, L = 1, i = 3, M = 2;
        /// <summary>
        /// Name filter passed as the second argument of XXZ.Mc in f. Data, input and output rows
        /// whose name fails XXZ.Mc against it are skipped. It starts as "*".
        /// </summary>
        internal String D = "*";
        /// <summary>
        /// bjo collects the input records from input elements, bjp the outputs from output
        /// elements, bjq the data attributes from attr elements, and bjr the namespace prefixes
        /// from ns elements. Whether bjq is empty decides, in most renderers, between the
        /// inputs/outputs view and the data-attribute view.
        /// </summary>
        internal Xms bjo = null, bjp = null, bjq = null, bjr = null;
        /// <summary>
        /// Namespace names kept in step with bjr: the entry at index k here belongs to the prefix
        /// at index k in bjr. Both lists are only appended together in h, and every reader indexes
        /// them with the same counter.
        /// </summary>
        internal Xms e = null;

        /// <summary>
        /// Title from the info element's title attribute. GetOperationName uses it only when bju
        /// equals "RSBOperation", and feed titles prefer it when it is not empty.
        /// </summary>
        public String bjs = "";
        /// <summary>
        /// bjt is the info link, written as rss:link when the header has none. bju is the operation
        /// name passed to the constructor.
        /// </summary>
        internal String bjt = "", bju = "";
        /// <summary>
        /// R holds the keywords, bjv the description and bjw the style from the info element. F is
        /// the first namespace prefix, set by v and returned by a().
        /// </summary>
        internal String R = "", F = "", bjv = "", bjw = "";
        /// <summary>
        /// W is the treatas value and bjx the url from the info element. Both stay null until
        /// declared, so the header fields written from them in f receive null when the script omits
        /// them.
        /// </summary>
        internal String W = null, bjx = null;
        /// <summary>
        /// t is the methods list, set only through n(methods) with a non-empty string. bjy holds
        /// the properties attribute of the info element.
        /// </summary>
        internal String t = "", bjy = "";
        /// <summary>
        /// Detail level checked against S, bjn, M and i in f. The default 0 equals S, so every item
        /// group is emitted unless another value is set.
        /// </summary>
        internal int bjz = 0;
        /// <summary>
        /// Set when the info element has a strict attribute whose value, lowercased, is "true". Any
        /// other value, including "TRUE " with a trailing space, gives false.
        /// </summary>
        internal bool U = false;
        /// <summary>
        /// When true, f's feed path replaces the description with the joined missingInfoText
        /// sentences.
        /// </summary>
        public bool bka = false;

        /// <summary>
        /// Parser created by w. h reads scriptParser.cbn to get the element being handled, so h
        /// needs w to have assigned this field first.
        /// </summary>
        private XFm scriptParser = null;
        /// <summary>
        /// Sentences joined with trailing spaces by f's feed path when bka is set, giving one
        /// description string that ends in a space.
        /// </summary>
        private static String[] missingInfoText = { "This service does not define any meta-information (see the keyword rsb:info in RSBScript guide).",
                                        "Please encourage the administrator of this service to describe the API of this service.",
                                        "Simple meta-information not only clarifies the usage but also facilitates calling the service using software tools."
                                    };

        /// <summary>
        /// Creates all five lists up front, so the renderers and h can use them before any script
        /// is parsed. w later replaces only bjo, bjp and bjq, while bjr and e keep the instances
        /// made here.
        /// </summary>
        public XsZ(String operationName)
        {
            bjo = new Xms();
            bjp = new Xms();
            bjq = new Xms();
            bjr = new Xms();
            e = new Xms();
            bju = operationName;
        }

        /// <summary>
        /// Chooses the name shown in titles, sheet names, file names and error messages. bjs is
        /// used only when bju is exactly "RSBOperation" and XXZ.P(bjs) is false. Otherwise bju is
        /// returned.
        /// </summary>
        private String GetOperationName()
        {
            String name;
            // Example: for bju "getOrders" the second test is true, so "getOrders" is returned
            // whatever bjs holds. For bju "RSBOperation" and bjs "Orders", the result is "Orders"
            // unless XXZ.P("Orders") holds.
            bool useDefault = XXZ.P(bjs) || !bju.Equals("RSBOperation");
            if (!useDefault)
            {
                name = bjs;
            }
            else {
                name = bju;
            }
            return name;
        }
        /// <summary>
        /// Builds one two-cell spreadsheet row: the parameter name in the first cell and its value
        /// in the second, both passed through XXZ.n. BuildExcelWebQuery appends these rows under
        /// the header row, so the value always sits in column 2, the cell that the query
        /// parameters' formulas refer to.
        /// </summary>
        private Xra BuildExcelRow(String name, String value)
        {
            Xra row = new Xra();
            row.pW("\n   <Row ss:AutoFitHeight='0'>");
            row.pW("\n    <Cell><Data ss:Type='String'>" + XXZ.n(name) + "</Data></Cell>");
            row.pW("\n    <Cell><Data ss:Type='String'>" + XXZ.n(value) + "</Data></Cell>");
            row.pW("\n   </Row>");
            return row;
        }


        /// <summary>
        /// Builds the plain-text usage page served for the infocon format. Each line is a padded
        /// label followed by text. Which sections appear depends on whether any data attributes
        /// were declared.
        /// </summary>
        private String BuildUsageInfo()
        {
            String text = "";
            bool hasOptional = false;
            bool hasRequired = false;
            String required = "";
            String optional = "";
            text += "\n\n Usage Info \n";
            text += "-------------\n\n";
            text = text + " " + PadLabel("Name") + GetOperationName() + "\n";
            text = text + " " + PadLabel("Description") + bjv + "\n";
            text = text + " " + PadLabel("Methods") + t + "\n";
            // With no data attributes, the page shows required inputs, optional inputs and
            // outputs. Otherwise it shows only the data attributes, and bjo and bjp are not listed
            // at all.
            bool flag = !(bjq.f() == 0);
            if (!flag)
            {
                // One pass over bjo sorts the inputs into two buffers by their J flag, which h
                // sets from the req attribute. A heading is then printed only for a group that got
                // at least one entry.
                for (int idx = 0; idx < bjo.f(); idx++)
                {
                    XXi attr = (XXi)(bjo.O(idx));
                    flag = attr.J;
                    if (!flag)
                    {
                        optional = optional + DescribeAttribute(attr);
                        hasOptional = true;
                    }
                    else {
                        hasRequired = true;
                        required = required + DescribeAttribute(attr);
                    }
                }
                flag = !hasRequired;
                if (!flag)
                {
                    text = text + "\n Required Input Attributes ";
                    text = text + "\n---------------------------\n\n";
                    text = text + required;
                }
                flag = !hasOptional;
                if (!flag)
                {
                    text = text + "\n Optional Input Attributes ";
                    text = text + "\n---------------------------\n\n";
                    text = text + optional;
                }
                // The Output Attributes heading is written just before the first output, so with
                // no outputs the section is left out entirely.
                for (int idx = 0; idx < bjp.f(); idx++)
                {
                    flag = !(idx == 0);
                    if (!flag)
                    {
                        text = text + "\n Output Attributes ";
                        text = text + "\n-------------------\n\n";
                    }
                    XXi attr = (XXi)(bjp.O(idx));
                    text = text + DescribeAttribute(attr);
                }
            }
            else {
                // The Data Attributes heading is added only at index 0, so an empty bjq, which
                // cannot reach this branch, would print nothing.
                for (int idx = 0; idx < bjq.f(); idx++)
                {
                    flag = !(idx == 0);
                    if (!flag)
                    {
                        text = text + "\n Data Attributes ";
                        text = text + "\n-------------------\n\n";
                    }
                    XXi attr = (XXi)(bjq.O(idx));
                    text = text + DescribeAttribute(attr);
                }
            }
            return text;
        }

        /// <summary>
        /// Builds a spreadsheet XML workbook whose web query posts the listed parameters to the
        /// service at XXZ.f() with the given format suffix. The parameter names and values become
        /// rows, a named range marks where the results land, and each query parameter reads its
        /// value from column 2 of its row through a formula.
        /// </summary>
        private String BuildExcelWebQuery(XHC request, String format)
        {
            Xms names = new Xms();
            Xms values = new Xms();
            // Width of the result range: one column per declared output, or 10 when no outputs are
            // declared.
            int columnCount = bjp.f();
            bool flag = !(columnCount == 0);
            if (!flag)
            {
                columnCount = 10;
            }
            // Target URL: XXZ.f() followed by "?" and the format, which f passes as "@html" or
            // "@html-x".
            String url = XXZ.f() + "?" + format;
            String postString = "";
            bool first = true;
            // First pass: every request attribute whose name does not start with "@" is added once
            // per value, so names and values stay parallel and the same name may appear several
            // times.
            Xms attrNames = request.n("*");
            for (int idx = 0; idx < attrNames.f(); idx++)
            {
                String attrName = (String)(attrNames.O(idx));
                flag = !attrName.StartsWith("@");
                if (!flag)
                {
                    continue;
                }
                Xms attrValues = request.DF(attrName, true);
                for (int valueIdx = 0; valueIdx < attrValues.f(); valueIdx++)
                {
                    names.Add(attrName);
                    values.Add((String)attrValues.O(valueIdx));
                    flag = first;
                    if (!flag)
                    {
                        postString += "&amp;";
                    }
                    String encodedName = XXZ.n(attrName);
                    // Each value adds a post-string entry whose placeholder carries the value's
                    // 1-based position within that attribute. Example: name "city" with two values
                    // gives
                    // "city=[&quot;city1&quot;,&quot;city&quot;]&amp;city=[&quot;city2&quot;,&quot;city&quot;]".
                    object[] parts = new object[] { postString, encodedName, "=[&quot;", encodedName, valueIdx + 1, "&quot;,&quot;", encodedName, "&quot;]" };
                    postString = String.Concat(parts);
                    first = false;
                }
            }
            // Second pass: declared inputs not already listed are added as well. This gives the
            // sheet editable rows for parameters the request did not carry.
            for (int idx = 0; idx < bjo.f(); idx++)
            {
                XXi input = (XXi)(bjo.O(idx));
                XyX attrInfo = XXZ.Mf(input.l);
                // Inputs are taken only when XXZ.Mf returns an entry whose N and Y are both false.
                // Other inputs are skipped here.
                flag = (attrInfo != null) && (!attrInfo.N) && (!attrInfo.Y);
                if (!flag)
                {
                    continue;
                }
                // Only inputs that are required or have a default get a row. An optional input
                // without a default is left out.
                flag = input.J || (input.h != null);
                if (!flag)
                {
                    continue;
                }
                // Skips inputs already listed from the request, so each name gets one row from
                // this pass at most.
                flag = !names.Contains(input.l);
                if (!flag)
                {
                    continue;
                }
                names.Add(input.l);
                // A null default becomes an empty cell value, so names and values keep the same
                // length.
                values.Add((input.h == null ? "" : input.h));
                flag = first;
                if (!flag)
                {
                    postString += "&amp;";
                }
                // Unlike the first pass, these placeholders carry no position number and use the
                // raw name, not its XXZ.n form.
                postString = postString + input.l + "=[&quot;" + input.l + "&quot;,&quot;" + input.l + "&quot;]";
                first = false;
            }
            // Results start four rows below the last parameter row. Example: with 3 parameters the
            // header is row 1, the parameters fill rows 2 to 4, and resultRow is 7, so the range
            // is R7C1:R7C<columnCount>.
            int resultRow = names.f() + 4;
            Xra sheet = new Xra();
            sheet.pW("\n<?xml version='1.0'?>");
            sheet.pW("\n<?mso-application progid='Excel.Sheet'?>");
            sheet.pW("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            sheet.pW("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            sheet.pW("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            sheet.pW("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            sheet.pW("");
            sheet.pW("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            sheet.pW("\n  <Author>MelmeTro Excel Generator</Author>");
            sheet.pW("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            sheet.pW("\n  <Created>" + XXZ.I() + "</Created>");
            sheet.pW("\n  <Company>MelmeTro</Company>");
            sheet.pW("\n  <Version>12.00</Version>");
            sheet.pW("\n </DocumentProperties>");
            sheet.pW("\n <Styles>");
            sheet.pW("\n  <Style ss:ID='s82'>");
            sheet.pW("\n   <Borders>");
            sheet.pW("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            sheet.pW("\n   </Borders>");
            sheet.pW("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            sheet.pW("\n  </Style>");
            sheet.pW("\n  <Style ss:ID='s83'>");
            sheet.pW("\n   <Borders>");
            sheet.pW("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            sheet.pW("\n   </Borders>");
            sheet.pW("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            sheet.pW("\n  </Style>");
            sheet.pW("\n </Styles>");
            sheet.pW("\n");
            // GetOperationName is used both as the worksheet name and inside the range and formula
            // references below. If it differs between these uses, the references would no longer
            // point at this sheet.
            sheet.pW("\n <Worksheet ss:Name='" + GetOperationName() + "'>");
            sheet.pW("\n  <Names>");
            {
                // Named range consumed by the QueryTable below, which refers to it by the same
                // name, so results are written starting at resultRow.
                object[] parts = new object[] { "\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=", GetOperationName(), "!R", resultRow, "C1:R", resultRow, "C", columnCount, "'/>" };
                sheet.pW(String.Concat(parts));
            }
            sheet.pW("\n  </Names>");
            sheet.pW("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");
            // The header row is written only before the first parameter row, so the row numbering
            // used by the formulas (parameter idx on row idx+2) holds only when names is
            // non-empty. With no names, neither the header nor any parameter row is written.
            for (int idx = 0; idx < names.f(); idx++)
            {
                flag = !(idx == 0);
                if (!flag)
                {
                    sheet.pW("\n   <Row ss:AutoFitHeight='0'>");
                    sheet.pW("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    sheet.pW("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");
                    // Pads the header row with 25 empty cells that carry style s83, extending its
                    // bottom border across those columns.
                    for (int cellIdx = 0; cellIdx < 25; cellIdx++)
                    {
                        sheet.pW("\n    <Cell ss:StyleID='s83'/>");
                    }
                    sheet.pW("\n   </Row>");
                }
                sheet.pW(BuildExcelRow((String)names.O(idx), (String)values.O(idx)));
            }
            sheet.pW("\n  </Table>");
            sheet.pW("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            sheet.pW("\n   <RefreshOnFileOpen/>");
            sheet.pW("\n   <Name>MelmeTro_Result_Range</Name>");
            sheet.pW("\n   <AutoFormatFont/>");
            sheet.pW("\n   <AutoFormatPattern/>");
            sheet.pW("\n   <QuerySource>");
            sheet.pW("\n    <QueryType>Web</QueryType>");
            sheet.pW("\n    <EnableRedirections/>");
            sheet.pW("\n    <RefreshedInXl9/>");
            // The web query posts postString to url. Its placeholders are matched to the Parameter
            // entries below by name.
            sheet.pW("\n    <URLString x:HRef='" + url + "'/>");
            sheet.pW("\n    <WebPostString>" + postString + "</WebPostString>");
            sheet.pW("\n    <HTMLTables>");
            sheet.pW("\n     <Number>1</Number>");
            sheet.pW("\n    </HTMLTables>");
            sheet.pW("\n    <VersionLastEdit>3</VersionLastEdit>");
            sheet.pW("\n    <VersionLastRefresh>3</VersionLastRefresh>");
            // One Parameter per names entry, in the same order as the rows written above. That
            // order is why the formula row for entry idx is idx+2.
            for (int idx = 0; idx < names.f(); idx++)
            {
                String attrName = (String)names.O(idx);
                sheet.pW("\n    <Parameter>");
                {
                    // The parameter name is the XXZ.n form of the name plus the overall 1-based
                    // index. Example: the third entry "city" is named "city3".
                    object[] parts = new object[] { "\n     <Name>", XXZ.n(attrName), idx + 1, "</Name>" };
                    sheet.pW(String.Concat(parts));
                }
                sheet.pW("\n     <SQLType>Character</SQLType>");
                sheet.pW("\n     <ParameterType>Formula</ParameterType>");
                {
                    // Formula pointing at column 2 of this parameter's own row. Example: idx 0
                    // reads row 2, the first row after the header.
                    object[] parts = new object[] { "\n     <Formula>", GetOperationName(), "!R", idx + 2, "C2</Formula>" };
                    sheet.pW(String.Concat(parts));
                }
                sheet.pW("\n     <NonDefaultName/>");
                sheet.pW("\n     <RefreshOnChange/>");
                sheet.pW("\n    </Parameter>");
            }
            sheet.pW("\n   </QuerySource>");
            sheet.pW("\n  </QueryTable>");
            sheet.pW("\n </Worksheet>");
            sheet.pW("\n</Workbook>");
            String result = sheet.ToString();
            return result;
        }
        private String BuildPhoneForm()
        {
            Xra page = new Xra();
            String title = bjs;
            // A null bjs falls back to GetOperationName. An empty bjs is kept and gives an empty
            // heading.
            bool flag = !(title == null);
            if (!flag)
            {
                title = GetOperationName();
            }
            page.pW(Xaj.R(title));
            page.pW("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            page.pW("    <h1>").pW(title).pW("</h1>\n");
            page.pW("  </div>\n");
            page.pW("  <p>").pW(bjv).pW("</p>\n");
            Xra requiredFields = new Xra(), optionalFields = new Xra();
            for (int idx = 0; idx < bjo.f(); idx++)
            {
                XXi input = (XXi)(bjo.O(idx));
                XyX attrInfo = XXZ.Mf(input.l);
                // Inputs whose XXZ.Mf lookup is null, or has N or Y set, get no field. This is the
                // reverse of the test used in BuildExcelWebQuery.
                flag = (attrInfo == null) || attrInfo.N || attrInfo.Y;
                if (!flag)
                {
                    // Each field gets the id "id" plus its index in bjo, so ids stay unique even
                    // when skipped inputs leave gaps in the numbering.
                    String field = Xaj.k(input.l, String.Concat((object)"id", (object)idx), input.R, input.h, input.Q, input.L);
                    flag = !input.J;
                    if (!flag)
                    {
                        requiredFields.pW(field);
                    }
                    else {
                        optionalFields.pW(field);
                    }
                }
            }
            page.pW("  <form action=\"").pW(XXZ.f() + "?@phone").pW("\" method=\"post\">\n");
            // The Required Parameters heading is written only when at least one required field was
            // produced.
            flag = requiredFields.P() <= 0;
            if (!flag)
            {
                page.pW("    <h3>Required Parameters</h3>\n");
                page.pW(requiredFields);
            }
            // Optional fields go inside a collapsed block. The closing div written after them
            // matches the opening collapsible div.
            flag = optionalFields.P() <= 0;
            if (!flag)
            {
                page.pW("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                page.pW(optionalFields);
                page.pW("</div>\n");
            }
            page.pW("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
            page.pW(Xaj.d());
            String result = page.ToString();
            return result;
        }

        /// <summary>
        /// Parses declaration script text into this object. Blank input, as judged by XXZ.P, leaves
        /// all state untouched. Otherwise bjo, bjp and bjq are replaced with fresh lists, while
        /// bjr, e and the scalar fields keep their earlier values unless the new script overwrites
        /// them. Any exception during parsing is swallowed, so whatever entries were added before
        /// the failure remain.
        /// </summary>
        public void w(String script)
        {
            bool hasScript = !XXZ.P(script);
            if (!hasScript)
            {
                return;
            }
            // Clearing these lists first means a second call does not pile new inputs, outputs or
            // data attributes onto the old ones. Namespace entries in bjr and e, however, do
            // accumulate across calls.
            bjo = new Xms();
            bjp = new Xms();
            bjq = new Xms();
            try
            {
                // scriptParser is assigned before U runs the parse, because h reads
                // scriptParser.cbn while parsing is under way. Reversing these steps would make h
                // read a null or stale parser.
                scriptParser = new XFm(this, this);
                scriptParser.O(true);
                scriptParser.U(script);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the meta-information to the context in the format named by context.bke.c:
        /// infocon, wsdl, googlegadgetinfo, iqy, infoxml or phoneinfo. Each of these stores a
        /// single rendered string through XDi.rr. Any other value, including null, falls through to
        /// the last branch, which fills the feed header and emits item rows.
        /// </summary>
        public void f(Xay context)
        {
            // Every branch repeats the null test, so a null format reaches the default feed branch
            // without throwing.
            bool flag = context.bke.c == null || !context.bke.c.Equals("infocon");
            if (!flag)
            {
                String usage = BuildUsageInfo();
                context.bke.f = XDi.rr(usage);
            }
            else {
                flag = context.bke.c == null || !context.bke.c.Equals("wsdl");
                if (!flag)
                {
                    // The WSDL text is produced by XmX from this object and context.m().
                    String wsdl = new XmX().l(this, context.m());
                    context.bke.f = XDi.rr(wsdl);
                }
                else {
                    flag = context.bke.c == null || !context.bke.c.Equals("googlegadgetinfo");
                    if (!flag)
                    {
                        String gadget = BuildGadgetXml();
                        // Response headers are set only when context.X("") is not null. The body
                        // is stored either way.
                        flag = context.X("") == null;
                        if (!flag)
                        {
                            context.X("").We("Content-Type", "application/xml");
                        }
                        context.bke.f = XDi.rr(gadget);
                    }
                    else {
                        flag = context.bke.c == null || !context.bke.c.Equals("iqy");
                        if (!flag)
                        {
                            String format = "@html";
                            // When XXZ.T("ex_non_rss", context.bke) holds, the workbook's query
                            // targets the "@html-x" form instead of "@html".
                            flag = !XXZ.T("ex_non_rss", context.bke);
                            if (!flag)
                            {
                                format = "@html-x";
                            }
                            String workbook = BuildExcelWebQuery(context.m(), format);
                            flag = context.X("") == null;
                            if (!flag)
                            {
                                context.X("").We("Content-Type", "application/vnd.ms-excel");
                                // The download file name is the operation name plus ".xml",
                                // matching the XML workbook body.
                                context.X("").We("Content-Disposition", "attachment; filename=" + GetOperationName() + ".xml");
                            }
                            context.bke.f = XDi.rr(workbook);
                        }
                        else {
                            flag = context.bke.c == null || !context.bke.c.Equals("infoxml");
                            if (!flag)
                            {
                                // Stores the info XML produced by l(). No content type is set in
                                // this branch.
                                String infoXml = l();
                                context.bke.f = XDi.rr(infoXml);
                            }
                            else {
                                flag = context.bke.c == null || !context.bke.c.Equals("phoneinfo");
                                if (!flag)
                                {
                                    String phoneForm = BuildPhoneForm();
                                    context.bke.f = XDi.rr(phoneForm);
                                }
                                else {
                                    // Default branch: fills the feed header and then emits
                                    // summary, data, input, namespace and output rows, as allowed
                                    // by bjz and by whether data attributes exist.
                                    String title = "";
                                    String description = "";
                                    // The title prefers a non-empty bjs and otherwise uses
                                    // GetOperationName. A missing description is replaced by a
                                    // generated sentence. Example: "Usage information for the
                                    // operation getOrders.".
                                    flag = (bjs != null) && !bjs.Equals("");
                                    if (!flag)
                                    {
                                        title = GetOperationName();
                                    }
                                    else {
                                        title = bjs;
                                    }
                                    flag = (bjv != null) && !bjv.Equals("");
                                    if (!flag)
                                    {
                                        description = "Usage information for the operation " + GetOperationName() + ".";
                                    }
                                    else {
                                        description = bjv;
                                    }
                                    // bka overrides even a declared description with the
                                    // missingInfoText sentences.
                                    flag = !bka;
                                    if (!flag)
                                    {
                                        description = "";
                                        for (int idx = 0; idx < missingInfoText.Length; idx++)
                                        {
                                            description = description + missingInfoText[idx] + " ";
                                        }
                                    }
                                    XHC header = context.n();
                                    header.We("rss:title", title);
                                    header.We("rss:description", description);
                                    header.We("info:methods", t);
                                    header.We("info:keywords", R);
                                    header.We("info:url", bjx);
                                    header.We("info:treatas", W);
                                    header.We("info:properties", bjy);
                                    // One item object is reused for every row. It gets the
                                    // namespace declaration once, and is filled and passed to
                                    // context.mo once per row.
                                    XHC item = context.K();
                                    item.WL("info", "http://www.melmetro.com/ns?RsbOps/v2/info");
                                    // The summary row appears only at level S, the default.
                                    flag = !(bjz == S);
                                    if (!flag)
                                    {
                                        item.We("info:type", "summary");
                                        item.We("info:name", title);
                                        item.We("info:title", title);
                                        item.We("info:description", description);
                                        item.We("info:methods", t);
                                        item.We("info:keywords", R);
                                        item.We("info:url", bjx);
                                        item.We("info:treatas", W);
                                        item.We("info:properties", bjy);
                                        context.mo(item);
                                    }
                                    // Collects the names of emitted data rows, so the input loop
                                    // below does not repeat a name already shown as data.
                                    Xms dataNames = new Xms();
                                    // Data rows are emitted whenever bjq is non-empty, at every
                                    // bjz level.
                                    flag = bjq.f() == 0;
                                    if (!flag)
                                    {
                                        for (int idx = 0; idx < bjq.f(); idx++)
                                        {
                                            // ic("info:*") is called at the start of every row,
                                            // before the name filter, so it runs even for rows
                                            // that are skipped.
                                            item.ic("info:*");
                                            XXi attr = (XXi)(bjq.O(idx));
                                            // Rows whose name fails XXZ.Mc against D are skipped
                                            // and are not added to dataNames.
                                            flag = XXZ.Mc(attr.l, D);
                                            if (!flag)
                                            {
                                                continue;
                                            }
                                            item.We("info:type", "data");
                                            item.We("info:name", attr.l);
                                            dataNames.Add(attr.l);
                                            item.We("info:datatype", attr.V);
                                            item.We("info:description", attr.Q);
                                            item.We("info:required", attr.J ? "true" : "false");
                                            item.We("info:iskey", String.Concat((object)attr.X));
                                            item.We("info:isreadonly", String.Concat((object)attr.E));
                                            item.We("info:normalized", String.Concat((object)attr.bfg));
                                            item.We("info:isnullable", String.Concat((object)attr.bfh));
                                            item.We("info:properties", attr.e);
                                            item.We("info:columnsize", attr.T);
                                            item.We("info:other", attr.o);
                                            item.We("info:alias", attr.a);
                                            item.We("info:scale", attr.b);
                                            item.We("info:references", attr.d);
                                            // An info:value entry is written only for a non-empty
                                            // allowed-values list.
                                            flag = (attr.L == null) || !(attr.L.f() > 0);
                                            if (!flag)
                                            {
                                                item.WY("info:value", attr.L);
                                            }
                                            // info:default is written in both branches, with null
                                            // when no default was declared.
                                            flag = attr.h == null;
                                            if (!flag)
                                            {
                                                item.We("info:default", attr.h);
                                            }
                                            else {
                                                item.We("info:default", null);
                                            }
                                            // Every entry of the bfi map, filled from
                                            // other-prefixed attributes in h, becomes an
                                            // "other:"-prefixed attribute on the row.
                                            Xmr iter = attr.bfi.m();
                                            while (iter.QB())
                                            {
                                                String key = (String)iter.Qh();
                                                String val = (String)attr.bfi.g(key);
                                                item.We("other:" + key, val);
                                            }
                                            context.mo(item);
                                        }
                                    }
                                    // Input rows are emitted at level S or bjn. Unlike outputs and
                                    // namespaces, this does not depend on bjq being empty.
                                    flag = (bjz != S) && (!(bjz == bjn));
                                    if (!flag)
                                    {
                                        for (int idx = 0; idx < bjo.f(); idx++)
                                        {
                                            item.ic("info:*");
                                            XXi attr = (XXi)(bjo.O(idx));
                                            // Skips inputs that fail the name filter and inputs
                                            // already emitted as data rows.
                                            flag = XXZ.Mc(attr.l, D) && (!dataNames.Contains(attr.l));
                                            if (!flag)
                                            {
                                                continue;
                                            }
                                            item.We("info:type", "input");
                                            item.We("info:name", attr.l);
                                            item.We("info:datatype", attr.V);
                                            item.We("info:description", attr.Q);
                                            item.We("info:required", attr.J ? "true" : "false");
                                            // A null group is written as an empty string, while
                                            // the other fields here are passed as they are.
                                            item.We("info:group", attr.W ?? "");
                                            item.We("info:source", attr.c);
                                            item.We("info:style", attr.R);
                                            item.We("info:other", attr.o);
                                            item.We("info:alias", attr.a);
                                            flag = (attr.L == null) || !(attr.L.f() > 0);
                                            if (!flag)
                                            {
                                                item.WY("info:value", attr.L);
                                            }
                                            flag = attr.h == null;
                                            if (!flag)
                                            {
                                                item.We("info:default", attr.h);
                                            }
                                            else {
                                                item.We("info:default", null);
                                            }
                                            Xmr iter = attr.bfi.m();
                                            while (iter.QB())
                                            {
                                                String key = (String)iter.Qh();
                                                String val = (String)attr.bfi.g(key);
                                                item.We("other:" + key, val);
                                            }
                                            context.mo(item);
                                        }
                                    }
                                    // Namespace and output rows are emitted only when no data
                                    // attributes were declared.
                                    flag = !(bjq.f() == 0);
                                    if (!flag)
                                    {
                                        flag = (bjz != S) && (!(bjz == i));
                                        if (!flag)
                                        {
                                            // Namespace rows come from bjr and e read at the same
                                            // index, which relies on h always appending to both
                                            // together.
                                            for (int idx = 0; idx < bjr.f(); idx++)
                                            {
                                                item.ic("info:*");
                                                String prefix = (String)(bjr.O(idx));
                                                String ns = (String)(this.e.O(idx));
                                                item.We("info:prefix", prefix);
                                                item.We("info:namespace", ns);
                                                item.We("info:type", "namespace");
                                                context.mo(item);
                                            }
                                        }
                                        // Output rows are emitted at level S or M.
                                        flag = (bjz != S) && (!(bjz == M));
                                        if (!flag)
                                        {
                                            for (int idx = 0; idx < bjp.f(); idx++)
                                            {
                                                int colon = 0;
                                                item.ic("info:*");
                                                XXi attr = (XXi)(bjp.O(idx));
                                                flag = XXZ.Mc(attr.l, D);
                                                if (!flag)
                                                {
                                                    continue;
                                                }
                                                String prefix = "";
                                                String name = attr.l;
                                                // Splits the output name at its first colon.
                                                // Example: "ns1:price" gives prefix "ns1" and name
                                                // "price". A name with no colon takes the first
                                                // declared prefix, so "price" with bjr holding [a,
                                                // b] becomes "a:price".
                                                flag = (colon = name.IndexOf(':')) != -1;
                                                if (!flag)
                                                {
                                                    flag = bjr.f() <= 0;
                                                    if (!flag)
                                                    {
                                                        // With no colon and no declared prefixes, the prefix
                                                        // stays empty, so the row has no prefix and no
                                                        // info:ns.
                                                        prefix = (String)(bjr.O(0));
                                                    }
                                                }
                                                else {
                                                    // Xry.P and Xry.a are called with the colon position
                                                    // to get the parts before and after it.
                                                    prefix = Xry.P(name, 0, colon);
                                                    name = Xry.a(name, colon + 1);
                                                }
                                                item.We("info:type", "output");
                                                item.We("info:name", (prefix.Length == 0 ? "" : prefix + ":") + name);
                                                item.We("info:datatype", attr.V);
                                                item.We("info:description", attr.Q);
                                                item.We("info:columnsize", attr.T);
                                                item.We("info:other", attr.o);
                                                item.We("info:alias", attr.a);
                                                // Looks up the namespace for the prefix by its
                                                // position in bjr. An unknown prefix, one not found
                                                // after the whole loop, gets the fixed fallback
                                                // namespace string instead.
                                                flag = XXZ.P(prefix);
                                                if (!flag)
                                                {
                                                    int nsIdx = 0;
                                                    for (; nsIdx < bjr.f(); nsIdx++)
                                                    {
                                                        flag = !prefix.Equals((string)(bjr.O(nsIdx)));
                                                        if (!flag)
                                                        {
                                                            item.We("info:ns", (string)(this.e.O(nsIdx)));
                                                            break;
                                                        }
                                                    }
                                                    // nsIdx equals the bjr count only when the loop
                                                    // finished without a match, because a match breaks
                                                    // out early.
                                                    flag = !(nsIdx == bjr.f());
                                                    if (!flag)
                                                    {
                                                        item.We("info:ns", "http://www.melmetro.com/ns?RsbOps/v2/anonymous/");
                                                    }
                                                }
                                                Xmr iter = attr.bfi.m();
                                                while (iter.QB())
                                                {
                                                    String key = (String)iter.Qh();
                                                    String val = (String)attr.bfi.g(key);
                                                    item.We("other:" + key, val);
                                                }
                                                context.mo(item);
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

        private String BuildGadgetXml()
        {
            String height = "600";
            String width = "800";
            String author = "MelmeTro Gadget Generator";
            String authorEmail = "info@melmetro.com";
            String scrolling = "true";
            String icon = "http://melmetro.com/favicon.ico";
            String titleUrl = "http://www.melmetro.com";
            String xml = "";
            String contentUrl = XXZ.f();
            contentUrl += "?@igoogle";
            xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            xml += "\n\t<Module>";
            xml = xml + "\n\t\t<ModulePrefs title=\"" + bjs + "\"";
            xml = xml + "\n\t\t\t title_url=\"" + titleUrl + "\"";
            xml = xml + "\n\t\t\t height=\"" + height + "\"";
            xml = xml + "\n\t\t\t width=\"" + width + "\"";
            xml = xml + "\n\t\t\t author=\"" + author + "\"";
            xml = xml + "\n\t\t\t author_email=\"" + authorEmail + "\"";
            xml = xml + "\n\t\t\t scrolling=\"" + scrolling + "\">";
            xml = xml + "\n\t\t\t<Icon>" + icon + "</Icon>";
            xml += "\n\t\t</ModulePrefs>";
            for (int idx = 0; idx < bjo.f(); idx++)
            {
                XXi input = (XXi)(bjo.O(idx));
                String dataType = "string";
                String required = "false";
                String enumValues = "";
                bool flag = !input.J;
                if (!flag)
                {
                    required = "true";
                }
                // An input with a non-empty allowed-values list becomes an enum preference, with
                // one EnumValue per entry. All other inputs are typed "string" whatever their
                // declared type.
                flag = (input.L == null) || !(input.L.f() > 0);
                if (!flag)
                {
                    for (int valueIdx = 0; valueIdx < input.L.f(); valueIdx++)
                    {
                        object[] parts = new object[] { enumValues, "\n\t\t\t<EnumValue value=\"", input.L.O(valueIdx), "\"/>" };
                        enumValues = String.Concat(parts);
                    }
                    dataType = "enum";
                }
                // The display name is the input's description. The default is written as input.h,
                // so a null default gives default_value="".
                xml = xml + "\n\t\t<UserPref name=\"" + input.l + "\" display_name=\"" + input.Q + "\"";
                xml = xml + " datatype=\"" + dataType + "\"";
                xml = xml + " default_value=\"" + input.h + "\"";
                xml = xml + " required=\"" + required;
                // An enum preference is closed with a separate end tag around its values. Any
                // other preference uses a self-closing tag.
                flag = enumValues.Length <= 0;
                if (!flag)
                {
                    xml = xml + "\">" + enumValues + "\n\t\t</UserPref>";
                }
                else {
                    xml += "\"/>";
                }
            }
            xml = xml + "\n\t\t<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>";
            xml += "\n\t</Module>";
            return xml;
        }
        /// <summary>
        /// Does nothing. Of the callbacks with a body in this class, only h reacts to parsed
        /// content.
        /// </summary>
        public void xp(String text)
        {
        }

        /// <summary>
        /// Does nothing; the text passed in is ignored.
        /// </summary>
        public void xt(String text)
        {
        }

        /// <summary>
        /// Handles one parsed element of the declaration script, reading its attributes from
        /// scriptParser.cbn. elementName decides the record: info sets scalar fields, while input,
        /// attr and output create one record each and append it to bjo, bjq or bjp, and ns appends
        /// to bjr and e. Attribute names are lowercased and mostly matched by prefix, so the order
        /// of the tests decides which field a name lands in. Other element names are ignored.
        /// </summary>
        public void h(String qualifiedName, String elementName, String text, bool isEmpty)
        {
            // Depends on w having set scriptParser. If h is called before any parse, this
            // dereference fails.
            XFa element = scriptParser.cbn;
            bool flag = !elementName.Equals("info");
            if (!flag)
            {
                // Later attributes overwrite earlier ones, so when a name repeats the last value
                // wins.
                for (int idx = 0; idx < element.cax.f(); idx++)
                {
                    XFs attribute = (XFs)(element.cax.O(idx));
                    String attrName = attribute.d().ToLower();
                    String attrValue = attribute.K();
                    // Prefix matching is tested in order: desc, url, title, style, then exact
                    // "link". Example: "description" and "desc" both set bjv, while "links"
                    // matches nothing.
                    flag = !attrName.StartsWith("desc");
                    if (!flag)
                    {
                        bjv = attrValue;
                    }
                    else {
                        flag = !attrName.StartsWith("url");
                        if (!flag)
                        {
                            bjx = attrValue;
                        }
                        else {
                            flag = !attrName.StartsWith("title");
                            if (!flag)
                            {
                                bjs = attrValue;
                            }
                            else {
                                flag = !attrName.StartsWith("style");
                                if (!flag)
                                {
                                    bjw = attrValue;
                                }
                                else {
                                    flag = !attrName.Equals("link");
                                    if (!flag)
                                    {
                                        bjt = attrValue;
                                    }
                                    else {
                                        // strict, treatas and keywords are tested with Xry.K
                                        // rather than StartsWith, then any name starting with prop
                                        // sets bjy.
                                        flag = !Xry.K(attrName, "strict");
                                        if (!flag)
                                        {
                                            U = attrValue.ToLower().Equals("true");
                                        }
                                        else {
                                            flag = !Xry.K(attrName, "treatas");
                                            if (!flag)
                                            {
                                                W = attrValue;
                                            }
                                            else {
                                                flag = !Xry.K(attrName, "keywords");
                                                if (!flag)
                                                {
                                                    R = attrValue;
                                                }
                                                else {
                                                    flag = !attrName.StartsWith("prop");
                                                    if (!flag)
                                                    {
                                                        bjy = attrValue;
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
            else {
                flag = !elementName.Equals("input");
                if (!flag)
                {
                    // A fresh record per input element. Whatever fields no attribute sets keep the
                    // record's initial values, which is why readers test l, h and L for null.
                    XXi info = new XXi();
                    for (int idx = 0; idx < element.cax.f(); idx++)
                    {
                        XFs attribute = (XFs)(element.cax.O(idx));
                        String attrName = attribute.d().ToLower();
                        String attrValue = attribute.K();
                        String attrPrefix = attribute.H().ToLower();
                        // Attributes in the other namespace prefix go into the bfi map under their
                        // lowercased name. The name-based tests below are then not applied to
                        // them.
                        flag = !attrPrefix.Equals("other");
                        if (!flag)
                        {
                            info.bfi.g(attrName, attrValue);
                        }
                        else {
                            flag = !attrName.StartsWith("desc");
                            if (!flag)
                            {
                                info.Q = attrValue;
                            }
                            else {
                                // For inputs and attrs, any name starting with nam sets the name,
                                // whereas outputs require exactly "name".
                                flag = !attrName.StartsWith("nam");
                                if (!flag)
                                {
                                    info.l = attrValue;
                                }
                                else {
                                    flag = !attrName.StartsWith("req");
                                    if (!flag)
                                    {
                                        info.J = attrValue.ToLower().Equals("true");
                                    }
                                    else {
                                        flag = !attrName.StartsWith("def");
                                        if (!flag)
                                        {
                                            info.h = attrValue;
                                        }
                                        else {
                                            // The type is taken only from an attribute with the xs
                                            // prefix. An unprefixed type attribute matches nothing
                                            // further down, since no later test catches it.
                                            flag = !attrName.StartsWith("type") || !attrPrefix.Equals("xs");
                                            if (!flag)
                                            {
                                                info.V = attrValue;
                                            }
                                            else {
                                                flag = !attrName.StartsWith("value");
                                                if (!flag)
                                                {
                                                    // The values string is split on commas and each part
                                                    // is trimmed in place. Example: "red, green ,blue"
                                                    // gives [red, green, blue].
                                                    info.L = XXZ.MP(attrValue, ",");
                                                    for (int valueIdx = 0; valueIdx < info.L.f(); valueIdx++)
                                                    {
                                                        String value = (String)info.L.O(valueIdx);
                                                        info.L.U(value.Trim(), valueIdx);
                                                    }
                                                }
                                                else {
                                                    flag = !attrName.StartsWith("style");
                                                    if (!flag)
                                                    {
                                                        info.R = attrValue;
                                                    }
                                                    else {
                                                        // source or src is resolved through XXZ.Mf. Its F
                                                        // form is kept only when the lookup succeeds with N
                                                        // and Y both false; otherwise the source is cleared
                                                        // to null.
                                                        flag = !attrName.Equals("source") && (!attrName.Equals("src"));
                                                        if (!flag)
                                                        {
                                                            info.c = attrValue;
                                                            XyX sourceInfo = XXZ.Mf(info.c);
                                                            flag = (null == sourceInfo) || (sourceInfo.N) || (sourceInfo.Y);
                                                            if (!flag)
                                                            {
                                                                info.c = sourceInfo.F;
                                                            }
                                                            else {
                                                                info.c = null;
                                                            }
                                                        }
                                                        else {
                                                            flag = !attrName.Equals("group");
                                                            if (!flag)
                                                            {
                                                                info.W = attrValue;
                                                            }
                                                            else {
                                                                flag = !attrName.StartsWith("key");
                                                                if (!flag)
                                                                {
                                                                    info.X = attrValue.ToLower().Equals("true");
                                                                }
                                                                else {
                                                                    flag = !attrName.StartsWith("prop");
                                                                    if (!flag)
                                                                    {
                                                                        info.e = attrValue;
                                                                    }
                                                                    else {
                                                                        flag = !attrName.StartsWith("other");
                                                                        if (!flag)
                                                                        {
                                                                            info.o = attrValue;
                                                                        }
                                                                        else {
                                                                            flag = !attrName.StartsWith("alias");
                                                                            if (!flag)
                                                                            {
                                                                                info.a = attrValue;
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
                    bjo.g(info);
                }
                else {
                    // attr elements build data-attribute records. Their test order differs from
                    // inputs: style comes before req, and readonly, normalized, isnullable,
                    // columnsize, scale and reference are also recognized.
                    flag = !elementName.Equals("attr");
                    if (!flag)
                    {
                        XXi info = new XXi();
                        for (int idx = 0; idx < element.cax.f(); idx++)
                        {
                            XFs attribute = (XFs)(element.cax.O(idx));
                            String attrName = attribute.d().ToLower();
                            String attrPrefix = attribute.H().ToLower();
                            String attrValue = attribute.K();
                            flag = !attrPrefix.Equals("other");
                            if (!flag)
                            {
                                info.bfi.g(attrName, attrValue);
                            }
                            else {
                                flag = !attrName.StartsWith("desc");
                                if (!flag)
                                {
                                    info.Q = attrValue;
                                }
                                else {
                                    flag = !attrName.StartsWith("nam");
                                    if (!flag)
                                    {
                                        info.l = attrValue;
                                    }
                                    else {
                                        flag = !attrName.StartsWith("style");
                                        if (!flag)
                                        {
                                            info.R = attrValue;
                                        }
                                        else {
                                            flag = !attrName.StartsWith("req");
                                            if (!flag)
                                            {
                                                info.J = attrValue.ToLower().Equals("true");
                                            }
                                            else {
                                                flag = !attrName.StartsWith("type") || !attrPrefix.Equals("xs");
                                                if (!flag)
                                                {
                                                    info.V = attrValue;
                                                }
                                                else {
                                                    flag = !attrName.StartsWith("value");
                                                    if (!flag)
                                                    {
                                                        info.L = XXZ.MP(attrValue, ",");
                                                        for (int valueIdx = 0; valueIdx < info.L.f(); valueIdx++)
                                                        {
                                                            String value = (String)info.L.O(valueIdx);
                                                            info.L.U(value.Trim(), valueIdx);
                                                        }
                                                    }
                                                    else {
                                                        flag = !attrName.StartsWith("key");
                                                        if (!flag)
                                                        {
                                                            info.X = attrValue.ToLower().Equals("true");
                                                        }
                                                        else {
                                                            flag = !attrName.StartsWith("readonly");
                                                            if (!flag)
                                                            {
                                                                info.E = attrValue.ToLower().Equals("true");
                                                            }
                                                            else {
                                                                flag = !attrName.StartsWith("normalized");
                                                                if (!flag)
                                                                {
                                                                    info.bfg = attrValue.ToLower().Equals("true");
                                                                }
                                                                else {
                                                                    flag = !attrName.StartsWith("isnullable");
                                                                    if (!flag)
                                                                    {
                                                                        info.bfh = attrValue.ToLower().Equals("true");
                                                                    }
                                                                    else {
                                                                        flag = !attrName.StartsWith("prop");
                                                                        if (!flag)
                                                                        {
                                                                            info.e = attrValue;
                                                                        }
                                                                        else {
                                                                            // columnsize is matched with Xry.K, as are the three
                                                                            // scale spellings below, and all of them store into
                                                                            // the same b field.
                                                                            flag = !Xry.K(attrName, "columnsize");
                                                                            if (!flag)
                                                                            {
                                                                                info.T = attrValue;
                                                                            }
                                                                            else {
                                                                                flag = !Xry.K(attrName, "decimaldigits") && (!Xry.K(attrName, "numericscale")) && (!Xry.K(attrName, "scale"));
                                                                                if (!flag)
                                                                                {
                                                                                    info.b = attrValue;
                                                                                }
                                                                                else {
                                                                                    flag = !attrName.StartsWith("other");
                                                                                    if (!flag)
                                                                                    {
                                                                                        info.o = attrValue;
                                                                                    }
                                                                                    else {
                                                                                        flag = !attrName.StartsWith("alias");
                                                                                        if (!flag)
                                                                                        {
                                                                                            info.a = attrValue;
                                                                                        }
                                                                                        else {
                                                                                            flag = !attrName.StartsWith("reference");
                                                                                            if (!flag)
                                                                                            {
                                                                                                info.d = attrValue;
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
                        // Data records go to bjq. A non-empty bjq switches most renderers to the
                        // data-attribute view.
                        bjq.g(info);
                    }
                    else {
                        // ns elements give a prefix (a name starting with pref) and a namespace
                        // name (a name starting with name). The pair is appended to bjr and e
                        // together.
                        flag = !elementName.Equals("ns");
                        if (!flag)
                        {
                            Xyk nsDecl = new Xyk();
                            for (int idx = 0; idx < element.cax.f(); idx++)
                            {
                                XFs attribute = (XFs)(element.cax.O(idx));
                                String attrName = attribute.d().ToLower();
                                String attrValue = attribute.K();
                                flag = !attrName.StartsWith("pref");
                                if (!flag)
                                {
                                    nsDecl.l = attrValue;
                                }
                                else {
                                    flag = !attrName.StartsWith("name");
                                    if (!flag)
                                    {
                                        nsDecl.k = attrValue;
                                    }
                                }
                            }
                            // nsDecl.n is called with the pair before the null check, so it also
                            // runs when the prefix is missing.
                            nsDecl.n(nsDecl.l, nsDecl.k);
                            // Without a prefix nothing is stored, so bjr and e stay the same
                            // length.
                            flag = nsDecl.l == null;
                            if (!flag)
                            {
                                bjr.g(nsDecl.l);
                                this.e.g(nsDecl.k);
                            }
                        }
                        else {
                            flag = !elementName.Equals("output");
                            if (!flag)
                            {
                                XXi info = new XXi();
                                for (int idx = 0; idx < element.cax.f(); idx++)
                                {
                                    XFs attribute = (XFs)(element.cax.O(idx));
                                    String attrName = attribute.d().ToLower();
                                    String attrPrefix = attribute.H().ToLower();
                                    String attrValue = attribute.K();
                                    flag = !attrPrefix.Equals("other");
                                    if (!flag)
                                    {
                                        info.bfi.g(attrName, attrValue);
                                    }
                                    else {
                                        flag = !attrName.StartsWith("desc");
                                        if (!flag)
                                        {
                                            info.Q = attrValue;
                                        }
                                        else {
                                            // Outputs need the exact name "name", so a name
                                            // attribute like "names" is ignored here but accepted
                                            // for inputs.
                                            flag = !attrName.Equals("name");
                                            if (!flag)
                                            {
                                                info.l = attrValue;
                                            }
                                            else {
                                                flag = !attrName.StartsWith("type") || !attrPrefix.Equals("xs");
                                                if (!flag)
                                                {
                                                    info.V = attrValue;
                                                }
                                                else {
                                                    flag = !attrName.Equals("group");
                                                    if (!flag)
                                                    {
                                                        info.W = attrValue;
                                                    }
                                                    else {
                                                        flag = !Xry.K(attrName, "columnsize");
                                                        if (!flag)
                                                        {
                                                            info.T = attrValue;
                                                        }
                                                        else {
                                                            flag = !attrName.StartsWith("other");
                                                            if (!flag)
                                                            {
                                                                info.o = attrValue;
                                                            }
                                                            else {
                                                                flag = !attrName.StartsWith("alias");
                                                                if (!flag)
                                                                {
                                                                    info.a = attrValue;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Output records go to bjp in declaration order, the order used by
                                // the usage text, the web query width, the info XML and the feed
                                // rows.
                                bjp.g(info);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing; the text passed in is ignored.
        /// </summary>
        public void xJ(String text)
        {
        }

        /// <summary>
        /// Does nothing; the code and text passed in are ignored.
        /// </summary>
        public void Lk(int code, String text)
        {
        }

        /// <summary>
        /// Does nothing; the name and values passed in are ignored.
        /// </summary>
        public void LS(String name, String[] values)
        {
        }

        public void xk(String text)
        {
        }

        public void xS(String text)
        {
        }

        public void xo(String text)
        {
        }

        public void Lo(String name, String value)
        {
        }

        /// <summary>
        /// Does nothing. Same signature as h, but no state is changed here.
        /// </summary>
        public void B(String qualifiedName, String elementName, String text, bool isEmpty)
        {
        }

        public void LM(String name, String value)
        {
        }


        /// <summary>
        /// Formats one record for the usage text: a padded name followed by the description, then,
        /// if present, an allowed-values line and a default line indented under an empty label.
        /// Example: name "color", description "Paint", values [red, blue], default "red" gives
        /// three lines, the last two being "Allowed Values : red, blue" and "Default : red".
        /// </summary>
        private String DescribeAttribute(XXi attr)
        {
            String text = "";
            text = text + " " + PadLabel(attr.l) + attr.Q + "\n";
            // The allowed values are joined with ", ". An empty or null list adds no line.
            bool flag = (attr.L == null) || !(attr.L.f() > 0);
            if (!flag)
            {
                text = text + " " + PadLabel("") + " Allowed Values : ";
                for (int idx = 0; idx < attr.L.f(); idx++)
                {
                    flag = idx == 0;
                    if (!flag)
                    {
                        text = text + ", ";
                    }
                    text = text + (string)(attr.L.O(idx));
                }
                text = text + "\n";
            }
            flag = attr.h == null;
            if (!flag)
            {
                text = text + " " + PadLabel("") + " Default : " + attr.h + "\n";
            }
            return text;
        }

        /// <summary>
        /// Pads the label on the right to 20 characters with string.Format and appends " : ".
        /// Example: "Name" becomes "Name" followed by 16 spaces, then " : ". A longer label is not
        /// truncated, so its colon is pushed further right.
        /// </summary>
        private String PadLabel(String label)
        {
            String format = "{0,-20}";
            String result = string.Format(format, label) + " : ";
            return result;
        }


        /// <summary>
        /// Returns F, which is "" until v has run and then holds the first declared namespace
        /// prefix.
        /// </summary>
        public String a()
        {
            String value = F;
            return value;
        }

        /// <summary>
        /// Returns the description bjv, which l() writes into the info XML.
        /// </summary>
        public String m()
        {
            String value = bjv;
            return value;
        }

        /// <summary>
        /// Returns the live input list itself, so changes made by the caller affect this object.
        /// </summary>
        public Xms C()
        {
            Xms value = bjo;
            return value;
        }

        /// <summary>
        /// Returns the live output list itself.
        /// </summary>
        public Xms n()
        {
            Xms value = bjp;
            return value;
        }

        /// <summary>
        /// Checks a request against the data attributes and builds the result item. The order is:
        /// gather post data and path keys; for each data attribute, resolve one value or a set of
        /// values and check it against the allowed values; supply a single key from the path if it
        /// is still missing; run ApplyInputs with no scope; fill the header. Any violation throws
        /// XHa or the exception from XTX.P.
        /// </summary>
        public XHC I(XHC input, Xay context)
        {
            XHC header = context.n();
            XHC postData = context.y("_postdata");
            postData.P(true);
            XHC pathInfo = new XHC("pathinfo_item");
            // XXZ.MM fills pathInfo from the header's odata:path. When it returns true, the
            // response is marked FormatAsEntry.
            bool hasPathKeys = XXZ.MM(header.DV("odata:path", false), pathInfo);
            if (hasPathKeys)
            {
                XXZ.f("FormatAsEntry", context.bke);
            }
            bool isJson = false;
            // Post data is looked for in the odata, atom and json header fields, in that order.
            // Only a body found in the json field is flagged as JSON for XXZ.a. Any body found is
            // loaded into postData and also marks FormatAsEntry.
            String postBody = header.DV("odata:postdata", false);
            bool flag = !(postBody == null);
            if (!flag)
            {
                postBody = header.DV("atom:postdata", false);
            }
            flag = !(postBody == null);
            if (!flag)
            {
                postBody = header.DV("json:postdata", false);
                isJson = !(postBody == null);
            }
            flag = postBody == null;
            if (!flag)
            {
                XXZ.a(context, postData, postBody, isJson);
                XXZ.f("FormatAsEntry", context.bke);
            }
            XHC result = new XHC("info_item");
            Xms keyNames = new Xms();
            // Every data attribute name must resolve through XXZ.Mf once its spaces are removed.
            // Example: "Order Id" is looked up as "OrderId", and a null lookup throws the
            // invalid-name error.
            for (int idx = 0; idx < bjq.f(); idx++)
            {
                XXi attr = (XXi)(bjq.O(idx));
                XyX attrInfo = XXZ.Mf(attr.l.Replace(" ", ""));
                flag = !(attrInfo == null);
                if (!flag)
                {
                    throw new XHa("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.l + "' was used.");
                }
                // Key attributes are collected by their F form, for the single-key default applied
                // after the loop.
                flag = !attr.X;
                if (!flag)
                {
                    keyNames.Add(attrInfo.F);
                }
                flag = (attrInfo.N || attrInfo.Y);
                if (!flag)
                {
                    // A value is looked for first in post data under F, then under E. Key
                    // attributes without one then try the path keys under F.
                    String value = postData.DV(attrInfo.F, false);
                    flag = !(value == null);
                    if (!flag)
                    {
                        value = postData.DV(attrInfo.E, false);
                    }
                    flag = ((value != null) || !(attr.X));
                    if (!flag)
                    {
                        value = pathInfo.j(attrInfo.F);
                    }
                    // More than one request value under F throws, even when post data already
                    // supplied a value, because this count is taken regardless.
                    int count = input.DN(attrInfo.F, true);
                    flag = count <= 1;
                    if (!flag)
                    {
                        throw new XHa("rsb:info_check", "The data table " + GetOperationName() + " expects a single value for the attribute '" + attr.l + "'. More than one value was provided.");
                    }
                    // When post data and path gave nothing, the request is read under F, then
                    // under E. The result can still be null.
                    flag = !(value == null);
                    if (!flag)
                    {
                        value = input.j(attrInfo.F);
                    }
                    flag = !(value == null);
                    if (!flag)
                    {
                        value = input.j(attrInfo.E);
                    }
                    flag = value == null;
                    if (!flag)
                    {
                        // The value must equal one of the allowed values exactly, with case
                        // counting. Example: with values [a, b, c], "b" breaks at index 1 and
                        // passes, while "d" runs to index 3 and throws with "a, b, c" in the
                        // message. A null value skips the check.
                        flag = (attr.L == null) || !(attr.L.f() > 0);
                        if (!flag)
                        {
                            int valueIdx = 0;
                            String allowed = "";
                            for (valueIdx = 0; valueIdx < attr.L.f(); valueIdx++)
                            {
                                flag = valueIdx == 0;
                                if (!flag)
                                {
                                    allowed += ", ";
                                }
                                allowed += (string)(attr.L.O(valueIdx));
                                flag = !value.Equals((string)(attr.L.O(valueIdx)));
                                if (!flag)
                                {
                                    break;
                                }
                            }
                            flag = !(valueIdx == attr.L.f());
                            if (!flag)
                            {
                                throw new XHa("rsb:info_check", "The data table " + GetOperationName() + " expects one of the following as a value for the attribute '" + attr.l + "'. The eligible values are: " + allowed);
                            }
                        }
                    }
                    // The result is written under F even when value is null.
                    result.WY(attrInfo.F, value);
                }
                else {
                    // Attributes with N set take every request value under E. Those with only Y
                    // set are rejected as invalid names.
                    flag = !(attrInfo.N);
                    if (!flag)
                    {
                        // The result under E receives the value list as read, even when it is
                        // null.
                        Xms values = input.DF(attrInfo.E, true);
                        flag = values == null;
                        if (!flag)
                        {
                            for (int valueIdx = 0; valueIdx < values.f(); valueIdx++)
                            {
                                String value = (string)(values.K(valueIdx));
                                flag = (attr.L == null) || !(attr.L.f() > 0);
                                if (!flag)
                                {
                                    int allowedIdx = 0;
                                    String allowed = "";
                                    for (allowedIdx = 0; allowedIdx < attr.L.f(); allowedIdx++)
                                    {
                                        flag = allowedIdx == 0;
                                        if (!flag)
                                        {
                                            allowed += ", ";
                                        }
                                        allowed += (string)(attr.L.O(allowedIdx));
                                        flag = !value.Equals((string)(attr.L.O(allowedIdx)));
                                        if (!flag)
                                        {
                                            break;
                                        }
                                    }
                                    flag = !(allowedIdx == attr.L.f());
                                    if (!flag)
                                    {
                                        throw new XHa("rsb:info_check", "The operation " + GetOperationName() + " expects one of the following as a value for the attribute '" + attr.l + "'. The eligible values are: " + allowed);
                                    }
                                }
                            }
                        }
                        result.WY(attrInfo.E, values);
                    }
                    else {
                        throw new XHa("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attr.l + "' was used.");
                    }
                }
            }
            // Applies only when exactly one key attribute exists and the result has no value for
            // it. Example: one key "id" missing from the result takes pathInfo's "_defaultVALUE".
            flag = keyNames.f() != 1 || result.j((string)keyNames.O(0)) != null;
            if (!flag)
            {
                result.WY((string)keyNames.O(0), pathInfo.DV("_defaultVALUE", false));
            }
            // A null scope means ApplyInputs skips the local store lookup for inputs with a
            // source.
            ApplyInputs(result, input, null);
            header.WY("_opname", GetOperationName());
            // The title is bjs when it is non-empty and the operation name otherwise. The link is
            // set only if the header has none, preferring bjt, then XXZ.f() followed by "?@html".
            flag = bjs.Length > 0;
            if (!flag)
            {
                header.We("rss:title", GetOperationName());
            }
            else {
                header.We("rss:title", bjs);
            }
            header.We("rss:description", bjv);
            flag = header.I("rss:link") != 0;
            if (!flag)
            {
                flag = bjt.Length <= 0;
                if (!flag)
                {
                    header.We("rss:link", bjt);
                }
                else {
                    String link = XXZ.f() + "?@html";
                    flag = link.Length <= 0;
                    if (!flag)
                    {
                        header.We("rss:link", link);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies declared inputs from the request into target, checking them as it goes. For a
        /// single-valued input the order is: request value, then the source store, then the
        /// default. A required input still unfilled after these throws. Inputs with N set copy all
        /// values under E, and the remaining inputs copy every request attribute that Dc matches
        /// against the declared name.
        /// </summary>
        private void ApplyInputs(XHC target, XHC input, String scope)
        {
            for (int idx = 0; idx < bjo.f(); idx++)
            {
                XXi attr = (XXi)(bjo.O(idx));
                // As in I, the name is looked up with spaces removed, and an unknown name throws
                // before any further inputs are processed.
                XyX attrInfo = XXZ.Mf(attr.l.Replace(" ", ""));
                bool flag = !(attrInfo == null);
                object[] args;
                Xms values;
                if (!flag)
                {
                    args = new object[] { attr.l };
                    throw XTX.P("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", args);
                }
                flag = (attrInfo.N || attrInfo.Y);
                if (!flag)
                {
                    // Request values are counted under the E form only: none means not found, one
                    // is checked and copied, and more than one throws.
                    int count = input.DN(attrInfo.E, true);
                    bool found = false;
                    flag = count > 0;
                    if (!flag)
                    {
                        found = false;
                    }
                    else {
                        flag = !(count == 1);
                        if (!flag)
                        {
                            found = true;
                            String value = input.j(attrInfo.E);
                            // One value must exactly equal an allowed entry. Otherwise the message
                            // lists all allowed values joined by ", ".
                            flag = (attr.L == null) || !(attr.L.f() > 0);
                            if (!flag)
                            {
                                int valueIdx;
                                string allowed = "";
                                for (valueIdx = 0; valueIdx < attr.L.f(); valueIdx++)
                                {
                                    flag = valueIdx == 0;
                                    if (!flag)
                                    {
                                        allowed += ", ";
                                    }
                                    allowed += (string)(attr.L.O(valueIdx));
                                    flag = !value.Equals((string)(attr.L.O(valueIdx)));
                                    if (!flag)
                                    {
                                        break;
                                    }
                                }
                                flag = !(valueIdx == attr.L.f());
                                if (!flag)
                                {
                                    args = new object[] { GetOperationName(), attr.l, allowed };
                                    throw XTX.P("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", args);
                                }
                            }
                            target.WY(attrInfo.E, input.j(attrInfo.E));
                        }
                        else {
                            flag = count <= 1;
                            if (!flag)
                            {
                                args = new object[] { GetOperationName(), attr.l };
                                throw XTX.P("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", args);
                            }
                        }
                    }
                    // The source store is consulted only when the request had no value and
                    // XXZ.P(attr.c) is false.
                    flag = found || XXZ.P(attr.c);
                    if (!flag)
                    {
                        String sourceValue = null;
                        flag = (sourceValue != null) || (scope == null);
                        if (!flag)
                        {
                            XTm localStore = new XTm(scope);
                            sourceValue = localStore.P(attr.c);
                        }
                        // If nothing was found locally, a source whose name ends in "_global" is
                        // read from the global store XTD. Example: with source "region_global" and
                        // scope null, only the global store is asked.
                        flag = sourceValue != null || (!attr.c.EndsWith("_global"));
                        if (!flag)
                        {
                            XTD globalStore = new XTD();
                            sourceValue = globalStore.y(attr.c);
                        }
                        flag = sourceValue == null;
                        if (!flag)
                        {
                            target.WY(attrInfo.E, sourceValue);
                            found = true;
                        }
                    }
                    // The declared default is used only when both the request and the stores gave
                    // nothing. Example: input "region" with default "east" and no other value
                    // becomes "east".
                    flag = found || attr.h == null;
                    if (!flag)
                    {
                        target.WY(attrInfo.E, attr.h);
                        found = true;
                    }
                    // A required input with no request value, no stored value and no default
                    // throws the required-attribute error.
                    flag = !attr.J || found;
                    if (!flag)
                    {
                        args = new object[] { attr.l, GetOperationName() };
                        throw XTX.P("rsb:info_check", "The attribute {0} is required by {1}.", args);
                    }
                }
                else {
                    flag = !(attrInfo.N);
                    if (!flag)
                    {
                        // For N inputs, required means at least one value under E. A null or empty
                        // list throws.
                        values = input.DF(attrInfo.E, true);
                        flag = !attr.J || (values != null && values.f() != 0);
                        if (!flag)
                        {
                            args = new object[] { attr.l, GetOperationName() };
                            throw XTX.P("rsb:info_check", "The attribute {0} is required by {1}.", args);
                        }
                        flag = values == null;
                        if (!flag)
                        {
                            for (int valueIdx = 0; valueIdx < values.f(); valueIdx++)
                            {
                                string value = (string)(values.K(valueIdx));
                                flag = (attr.L == null) || !(attr.L.f() > 0);
                                if (!flag)
                                {
                                    int allowedIdx;
                                    string allowed = "";
                                    for (allowedIdx = 0; allowedIdx < attr.L.f(); allowedIdx++)
                                    {
                                        flag = allowedIdx == 0;
                                        if (!flag)
                                        {
                                            allowed += ", ";
                                        }
                                        allowed += (string)(attr.L.O(allowedIdx));
                                        flag = !value.Equals((string)(attr.L.O(allowedIdx)));
                                        if (!flag)
                                        {
                                            break;
                                        }
                                    }
                                    flag = !(allowedIdx == attr.L.f());
                                    if (!flag)
                                    {
                                        args = new object[] { GetOperationName(), attr.l, allowed };
                                        throw XTX.P("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", args);
                                    }
                                }
                            }
                        }
                        // The whole list is stored under E, including a null list when the input
                        // is optional.
                        target.WY(attrInfo.E, values);
                    }
                    else {
                        // Other inputs use the declared name as a pattern for Dc. Each matching
                        // request attribute is checked and copied under its own name.
                        Xms matches = input.Dc(attr.l, true);
                        flag = !attr.J || matches.f() != 0;
                        if (!flag)
                        {
                            args = new object[] { attr.l, GetOperationName() };
                            throw XTX.P("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", args);
                        }
                        for (int matchIdx = 0; matchIdx < matches.f(); matchIdx++)
                        {
                            String matchName = (string)(matches.O(matchIdx));
                            values = input.DF(matchName, true);
                            flag = values == null;
                            if (!flag)
                            {
                                for (int valueIdx = 0; valueIdx < values.f(); valueIdx++)
                                {
                                    string value = (string)(values.K(valueIdx));
                                    flag = (attr.L == null) || !(attr.L.f() > 0);
                                    if (!flag)
                                    {
                                        int allowedIdx;
                                        string allowed = "";
                                        for (allowedIdx = 0; allowedIdx < attr.L.f(); allowedIdx++)
                                        {
                                            // Here the allowed values are joined with newlines
                                            // rather than ", ", so the error text lists one value
                                            // per line.
                                            allowed = allowed + (string)(attr.L.O(allowedIdx)) + "\n";
                                            flag = !value.Equals((string)(attr.L.O(allowedIdx)));
                                            if (!flag)
                                            {
                                                break;
                                            }
                                        }
                                        flag = !(allowedIdx == attr.L.f());
                                        if (!flag)
                                        {
                                            args = new object[] { GetOperationName(), attr.l, allowed };
                                            throw XTX.P("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", args);
                                        }
                                    }
                                }
                            }
                            target.WY(matchName, values);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares execution of the operation: copies and checks inputs with ApplyInputs, using
        /// the context's bft as the store scope. It then fills the header's name, title,
        /// description, link and treatas fields and declares every namespace on the context item.
        /// Returns the new result item, leaving F set to the first prefix.
        /// </summary>
        public XHC v(XHC input, Xay context)
        {
            XHC item = context.K();
            XHC header = context.n();
            String scope = context.bke.bft;
            XHC result = new XHC("info_item");
            ApplyInputs(result, input, scope);
            header.WY("_opname", GetOperationName());
            bool flag = bjs.Length <= 0;
            if (!flag)
            {
                header.We("rss:title", bjs);
            }
            else {
                header.We("rss:title", GetOperationName());
            }
            header.We("rss:description", bjv);
            flag = header.I("rss:link") != 0;
            if (!flag)
            {
                flag = bjt.Length <= 0;
                if (!flag)
                {
                    header.We("rss:link", bjt);
                }
                else {
                    String link = XXZ.f() + "?@html";
                    flag = link.Length <= 0;
                    if (!flag)
                    {
                        header.We("rss:link", link);
                    }
                }
            }
            // treatas is written only when the header has none and W was declared.
            flag = header.I("rss:treatas") != 0 || W == null;
            if (!flag)
            {
                header.We("rss:treatas", W);
            }
            // nsMap is created but nothing is added to it. The namespaces are declared directly on
            // item instead.
            Xyk nsMap = new Xyk();
            for (int idx = 0; idx < bjr.f(); idx++)
            {
                String prefix = (string)(bjr.O(idx));
                String ns = (string)(this.e.O(idx));
                item.WL(prefix, ns);
                // The first declared prefix is passed to item.R and remembered in F, which a()
                // returns afterwards. With no namespaces F keeps its previous value.
                flag = !(idx == 0);
                if (!flag)
                {
                    item.R(prefix);
                    F = prefix;
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the meta-information onto target as attributes. Each list is built in declaration
        /// order, so entry k of every list describes the same record. With no data attributes, the
        /// namespaces, inputs and outputs are written; otherwise only the data attributes are.
        /// </summary>
        public void d(XHC target)
        {
            target.WY("info:operation", bju);
            target.WY("info:operation@title", bjs);
            target.WY("info:operation@description", bjv);
            target.WY("info:operation@methods", t);
            bool flag = !(bjq.f() == 0);
            if (!flag)
            {
                Xms prefixes = new Xms();
                Xms namespaces = new Xms();
                for (int idx = 0; idx < bjr.f(); idx++)
                {
                    string prefix = (string)(bjr.O(idx));
                    string ns = (string)(this.e.O(idx));
                    prefixes.Add(prefix);
                    namespaces.Add(ns);
                }
                target.WY("info:prefix", prefixes);
                target.WY("info:prefix@ns", namespaces);
                Xms names = new Xms(), descriptions = new Xms(), defaults = new Xms();
                Xms sources = new Xms(), styles = new Xms(), groups = new Xms(), types = new Xms();
                Xms others = new Xms(), aliases = new Xms(), keys = new Xms();
                Xms valueLists = new Xms(), requireds = new Xms(), nullDefaults = new Xms();
                for (int idx = 0; idx < bjo.f(); idx++)
                {
                    XXi input = (XXi)(bjo.O(idx));
                    names.Add(input.l);
                    descriptions.Add(input.Q);
                    // A null default is written as "" with nulldefault "true", which keeps it
                    // apart from an empty-string default and keeps the lists aligned.
                    flag = !(input.h == null);
                    if (!flag)
                    {
                        defaults.Add("");
                        nullDefaults.Add("true");
                    }
                    else {
                        defaults.Add(input.h);
                        nullDefaults.Add("false");
                    }
                    sources.Add(input.c);
                    styles.Add(input.R);
                    groups.Add(input.W);
                    types.Add(input.V);
                    others.Add(input.o);
                    aliases.Add(input.a);
                    // Booleans are written as the text "true" or "false".
                    keys.Add(input.X ? "true" : "false");
                    string valueList = "";
                    flag = (input.L == null) || !(input.L.f() > 0);
                    if (!flag)
                    {
                        for (int valueIdx = 0; valueIdx < input.L.f(); valueIdx++)
                        {
                            flag = valueIdx == 0;
                            if (!flag)
                            {
                                valueList += ",";
                            }
                            valueList += (string)(input.L.O(valueIdx));
                        }
                    }
                    valueLists.Add(valueList);
                    // string.Concat on a bool gives "True" or "False", capitalized unlike the key
                    // list.
                    requireds.Add(string.Concat((object)input.J));
                }
                target.WY("info:input@name", names);
                target.WY("info:input@description", descriptions);
                target.WY("info:input@default", defaults);
                target.WY("info:input@nulldefault", nullDefaults);
                target.WY("info:input@source", sources);
                target.WY("info:input@style", styles);
                target.WY("info:input@group", groups);
                target.WY("info:input@ds:type", types);
                target.WY("info:input@other", others);
                target.WY("info:input@alias", aliases);
                target.WY("info:input@key", keys);
                target.WY("info:input@required", requireds);
                // The lists are replaced with new instances rather than cleared, since the input
                // lists were already handed to target.
                names = new Xms();
                types = new Xms();
                descriptions = new Xms();
                others = new Xms();
                aliases = new Xms();
                for (int idx = 0; idx < bjp.f(); idx++)
                {
                    XXi output = (XXi)(bjp.O(idx));
                    names.Add(output.l);
                    descriptions.Add(output.Q);
                    types.Add(output.V);
                    others.Add(output.o);
                    aliases.Add(output.a);
                }
                target.WY("info:output", names);
                target.WY("info:output@description", descriptions);
                target.WY("info:output@datatype", types);
                target.WY("info:output@other", others);
                target.WY("info:output@alias", aliases);
            }
            else {
                // Data attributes carry readonly flags but no defaults or sources.
                Xms names = new Xms();
                Xms descriptions = new Xms();
                Xms styles = new Xms();
                Xms types = new Xms();
                Xms others = new Xms();
                Xms aliases = new Xms();
                Xms keys = new Xms();
                Xms valueLists = new Xms();
                Xms readOnlys = new Xms();
                for (int idx = 0; idx < bjq.f(); idx++)
                {
                    XXi attr = (XXi)(bjq.O(idx));
                    names.Add(attr.l);
                    descriptions.Add(attr.Q);
                    styles.Add(attr.R);
                    types.Add(attr.V);
                    others.Add(attr.o);
                    aliases.Add(attr.a);
                    keys.Add(attr.X ? "true" : "false");
                    readOnlys.Add(attr.E ? "true" : "false");
                    string valueList = "";
                    flag = (attr.L == null) || !(attr.L.f() > 0);
                    if (!flag)
                    {
                        for (int valueIdx = 0; valueIdx < attr.L.f(); valueIdx++)
                        {
                            flag = valueIdx == 0;
                            if (!flag)
                            {
                                valueList += ",";
                            }
                            valueList += (string)(attr.L.O(valueIdx));
                        }
                    }
                    valueLists.Add(valueList);
                }
                target.WY("info:attr@name", names);
                target.WY("info:attr@description", descriptions);
                target.WY("info:attr@style", styles);
                target.WY("info:attr@xs:type", types);
                target.WY("info:attr@other", others);
                target.WY("info:attr@alias", aliases);
                target.WY("info:attr@key", keys);
                target.WY("info:attr@readonly", readOnlys);
            }
        }

        /// <summary>
        /// Builds the info XML served for the infoxml format. The root carries the title, methods
        /// and description. With no data attributes it lists namespaces, inputs and outputs as ns,
        /// input and output elements; otherwise it lists attr elements. Optional fields are written
        /// only when XXZ.P finds them non-blank.
        /// </summary>
        public String l()
        {
            String xml = "";
            xml = "<info xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\" ";
            xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + bjs + "\"";
            xml = xml + " methods=\"" + t + "\"";
            xml = xml + " description=\"" + m() + "\">\n";
            // Only some values pass through XXZ.n: input descriptions and defaults, data-attribute
            // names, descriptions and values. The rest are inserted as stored.
            bool flag = !(bjq.f() == 0);
            if (!flag)
            {
                for (int idx = 0; idx < bjr.f(); idx++)
                {
                    string prefix = (string)(bjr.O(idx));
                    string ns = (string)(this.e.O(idx));
                    xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + ns + "\"/>\n";
                }
                for (int idx = 0; idx < bjo.f(); idx++)
                {
                    XXi input = (XXi)(bjo.O(idx));
                    xml = xml + "<input name=\"" + input.l + "\" ";
                    xml = xml + "description=\"" + XXZ.n(input.Q) + "\" ";
                    // The default attribute appears only when XXZ.P(input.h) is false, so a blank
                    // default is left out.
                    flag = XXZ.P(input.h);
                    if (!flag)
                    {
                        xml = xml + "default=\"" + XXZ.n(input.h) + "\" ";
                    }
                    flag = XXZ.P(input.c);
                    if (!flag)
                    {
                        xml = xml + "source=\"" + input.c + "\" ";
                    }
                    flag = XXZ.P(input.R);
                    if (!flag)
                    {
                        xml = xml + "style=\"" + input.R + "\" ";
                    }
                    flag = XXZ.P(input.W);
                    if (!flag)
                    {
                        xml = xml + "group=\"" + input.W + "\" ";
                    }
                    flag = XXZ.P(input.V);
                    if (!flag)
                    {
                        xml = xml + "xs:type=\"" + input.V + "\" ";
                    }
                    flag = XXZ.P(input.o);
                    if (!flag)
                    {
                        xml = xml + "other=\"" + input.o + "\" ";
                    }
                    flag = XXZ.P(input.a);
                    if (!flag)
                    {
                        xml = xml + "alias=\"" + input.a + "\" ";
                    }
                    flag = !input.X;
                    if (!flag)
                    {
                        xml += "key=\"true\" ";
                    }
                    flag = (input.L == null) || !(input.L.f() > 0);
                    if (!flag)
                    {
                        xml += "values=\"";
                        for (int valueIdx = 0; valueIdx < input.L.f(); valueIdx++)
                        {
                            flag = valueIdx == 0;
                            if (!flag)
                            {
                                xml += ",";
                            }
                            xml += (string)(input.L.O(valueIdx));
                        }
                        xml += "\" ";
                    }
                    // required is written from the bool's text form, "True" or "False".
                    xml = xml + "required=\"" + input.J + "\" ";
                    xml += "/>\n";
                }
                for (int idx = 0; idx < bjp.f(); idx++)
                {
                    XXi output = (XXi)(bjp.O(idx));
                    xml = xml + "<output name=\"" + output.l + "\" ";
                    flag = XXZ.P(output.V);
                    if (!flag)
                    {
                        xml = xml + "xs:type=\"" + output.V + "\" ";
                    }
                    flag = XXZ.P(output.o);
                    if (!flag)
                    {
                        xml = xml + "other=\"" + output.o + "\" ";
                    }
                    flag = XXZ.P(output.a);
                    if (!flag)
                    {
                        xml = xml + "alias=\"" + output.a + "\" ";
                    }
                    xml = xml + "description=\"" + output.Q + "\"/>\n";
                }
            }
            else {
                // Data attributes are written with no required or default fields. Their allowed
                // values are joined by commas after each passes through XXZ.n.
                for (int idx = 0; idx < bjq.f(); idx++)
                {
                    XXi attr = (XXi)(bjq.O(idx));
                    xml = xml + "<attr name=\"" + XXZ.n(attr.l) + "\" ";
                    xml = xml + "description=\"" + XXZ.n(attr.Q) + "\" ";
                    flag = XXZ.P(attr.R);
                    if (!flag)
                    {
                        xml = xml + "style=\"" + attr.R + "\" ";
                    }
                    flag = XXZ.P(attr.V);
                    if (!flag)
                    {
                        xml = xml + "xs:type=\"" + attr.V + "\" ";
                    }
                    flag = XXZ.P(attr.T);
                    if (!flag)
                    {
                        xml = xml + "columnsize=\"" + attr.T + "\" ";
                    }
                    flag = XXZ.P(attr.o);
                    if (!flag)
                    {
                        xml = xml + "other=\"" + attr.o + "\" ";
                    }
                    flag = XXZ.P(attr.a);
                    if (!flag)
                    {
                        xml = xml + "alias=\"" + attr.a + "\" ";
                    }
                    flag = !attr.X;
                    if (!flag)
                    {
                        xml += "key=\"true\" ";
                    }
                    flag = (attr.L == null) || !(attr.L.f() > 0);
                    if (!flag)
                    {
                        xml += "values=\"";
                        for (int valueIdx = 0; valueIdx < attr.L.f(); valueIdx++)
                        {
                            flag = valueIdx == 0;
                            if (!flag)
                            {
                                xml += ",";
                            }
                            xml += XXZ.n((string)(attr.L.O(valueIdx)));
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
        /// Sets the methods string t, which appears in the usage text, the info XML and the feed
        /// rows. A null or empty argument leaves the current value in place.
        /// </summary>
        public void n(String methods)
        {
            bool isEmpty = (methods == null) || methods.Equals("");
            if (!isEmpty)
            {
                t = methods;
            }
        }


    }
}
