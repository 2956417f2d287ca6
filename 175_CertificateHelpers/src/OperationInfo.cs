/*
 * Describes one service operation and turns that description into request handling and several
 * descriptive outputs. The description is held as input, output and data attribute lists,
 * namespace prefix/URI pairs and a set of text fields. LoadOperation passes a script to a
 * ConfigReader, which calls AddRecord for each info, input, attr, ns and output record; that fills
 * the lists and fields. WriteResponse then picks one renderer from context.bmi.B: usage text,
 * WSDL, gadget module, spreadsheet web query, info XML, mobile form, or a header-and-items
 * listing. ApplyInfoItem and BuildInfoItem check request values against the attribute lists and
 * build an item node, and both use ApplyInputs. Namespace prefixes and URIs live in two lists kept
 * in lockstep by index.
 */
using System;
using System.Security;

namespace CertificateHelpers
{
    /// <summary>
    /// Text fields start as empty strings, so the Length and Equals calls in the renderers work
    /// before any info record sets them. TreatAs and Url start null and are passed on as null until
    /// a record sets them.
    /// </summary>
    internal sealed class OperationInfo : InfoBase
    {
        /// <summary>
        /// Pattern passed with each attribute name to Helpers.dw in WriteResponse; an attribute is
        /// listed there only when that call returns true.
        /// </summary>
        internal string Wildcard = "*";
        /// <summary>
        /// Attributes from input records, in script order. The constructor and LoadOperation both
        /// put a new list here, so it is never null after construction. The renderers and
        /// ApplyInputs walk it by index.
        /// </summary>
        internal MessageList InputAttributes = null;
        internal MessageList OutputAttributes = null;
        /// <summary>
        /// Attributes from attr records. Whether DataAttributes.V() is zero switches most renderers
        /// between two layouts. With zero they describe inputs, outputs and namespaces; otherwise
        /// they describe only these data attributes.
        /// </summary>
        internal MessageList DataAttributes = null;
        /// <summary>
        /// Prefixes from ns records; NamespaceUris holds the URI at the same index. AddRecord adds
        /// to both together, and every reader fetches NamespaceUris.c(index) with the index it used
        /// on this list, so the two must stay the same length.
        /// </summary>
        internal MessageList NamespacePrefixes = null;
        internal MessageList NamespaceUris = null;
        public string Title = "";
        internal string Link = "";
        internal string OperationName = "";
        internal string Keywords = "";
        internal string Label = "";
        internal string Description = "";
        internal string Style = "";
        /// <summary>
        /// TreatAs and Url start null, unlike the other text fields. BuildInfoItem writes
        /// rss:treatas only when TreatAs is non-null.
        /// </summary>
        internal string TreatAs = null;
        internal string Url = null;
        internal string Methods = "";
        internal string Properties = "";
        /// <summary>
        /// Selects which sections the default branch of WriteResponse emits. It is compared against
        /// the static Mode fields declared near the end of the class.
        /// </summary>
        internal int OutputMode = 0;
        /// <summary>
        /// Set by an info record's strict entry. It is true only when the value lower-cases to
        /// exactly "true".
        /// </summary>
        internal bool Strict = false;
        /// <summary>
        /// When true, WriteResponse replaces the description in its listing with the
        /// DefaultMessages sentences.
        /// </summary>
        public bool UseDefaultMessage = false;
        /// <summary>
        /// Kept as a field because AddRecord, which the reader calls back during parsing, reads
        /// reader.ccz. LoadOperation assigns it before parsing starts.
        /// </summary>
        private ConfigReader reader = null;

        /// <summary>
        /// Creates all five lists up front so every renderer can walk them even if LoadOperation is
        /// never called or returns early. Only OperationName comes from the caller.
        /// </summary>
        public OperationInfo(string name)
        {
            this.InputAttributes = new MessageList();
            OutputAttributes = new MessageList();
            this.DataAttributes = new MessageList();
            NamespacePrefixes = new MessageList();
            NamespaceUris = new MessageList();
            this.OperationName = name;
        }

        /// <summary>
        /// Uses Title only when Helpers.F(Title) is false and OperationName is exactly
        /// "RSBOperation"; in every other case OperationName wins. For example, an operation named
        /// "orders" with Title "Orders" still shows "orders", while one named "RSBOperation" with
        /// that Title shows "Orders".
        /// </summary>
        private string GetDisplayName()
        {
            string name;

            // useOperationName is true unless both conditions for using Title hold, so the branch
            // below only has to test it once.
            bool useOperationName = (Helpers.F(Title)) || (!this.OperationName.Equals("RSBOperation"));

            if (!useOperationName)
            {
                name = Title;
            }
            else
            {
                name = this.OperationName;
            }

            return name;
        }

        /// <summary>
        /// Produces one spreadsheet row with two string cells: the name in column 1 and the value
        /// in column 2. Both pass through SecurityElement.Escape, so characters such as &lt; or
        /// &amp; in request values do not break the surrounding XML. BuildExcelQuery depends on the
        /// value being in column 2 when it writes each parameter formula.
        /// </summary>
        private TextBuilder BuildRow(string name, string value)
        {
            TextBuilder row = new TextBuilder();

            row.mN("\n   <Row ss:AutoFitHeight='0'>");
            row.mN("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(name) + "</Data></Cell>");
            row.mN("\n    <Cell><Data ss:Type='String'>" + SecurityElement.Escape(value) + "</Data></Cell>");
            row.mN("\n   </Row>");

            TextBuilder result = row;

            return result;
        }

        /// <summary>
        /// Builds a plain-text usage page. The Name, Description and Methods lines come first, then
        /// the attribute sections. When DataAttributes.V() is zero, the input attributes are split
        /// by their i flag into Required and Optional sections, followed by Output Attributes.
        /// Otherwise only a Data Attributes section appears. Each heading is printed only when its
        /// section has at least one entry.
        /// </summary>
        private string BuildUsageText()
        {
            string text = "";
            // Inputs are collected into two buffers in one pass, so the Required section prints
            // before Optional whatever order the attributes were declared in.
            bool hasOptional = false, hasRequired = false;
            string requiredText = "", optionalText = "";

            text += "\n\n Usage Info \n";
            text += "-------------\n\n";
            text += " " + this.PadLabel("Name") + GetDisplayName() + "\n";
            text += " " + this.PadLabel("Description") + Description + "\n";
            text += " " + this.PadLabel("Methods") + this.Methods + "\n";

            // The data layout and the input/output layout exclude each other: an operation with
            // data attributes shows none of its inputs or outputs here.
            if (this.DataAttributes.V() == 0)
            {
                for (int index = 0; index < InputAttributes.V(); index++)
                {
                    AttributeDef attribute = (AttributeDef)InputAttributes.c(index);

                    // Attributes with i false go to the optional buffer and those with i true to
                    // the required buffer.
                    if (!attribute.i)
                    {
                        optionalText += this.FormatAttribute(attribute);
                        hasOptional = true;
                    }
                    else
                    {
                        hasRequired = true;
                        requiredText += this.FormatAttribute(attribute);
                    }
                }

                if (hasRequired)
                {
                    text += "\n Required Input Attributes ";
                    text += "\n---------------------------\n\n";
                    text += requiredText;
                }

                if (hasOptional)
                {
                    text += "\n Optional Input Attributes ";
                    text += "\n---------------------------\n\n";
                    text += optionalText;
                }

                for (int index = 0; index < OutputAttributes.V(); index++)
                {
                    // The heading is emitted on the first iteration only, so it is absent when
                    // OutputAttributes has no entries. The Data Attributes loop below works the
                    // same way.
                    if (index == 0)
                    {
                        text += "\n Output Attributes ";
                        text += "\n-------------------\n\n";
                    }

                    AttributeDef attribute = (AttributeDef)OutputAttributes.c(index);

                    text += this.FormatAttribute(attribute);
                }
            }
            else
            {
                for (int index = 0; index < this.DataAttributes.V(); index++)
                {
                    if (index == 0)
                    {
                        text += "\n Data Attributes ";
                        text += "\n-------------------\n\n";
                    }

                    AttributeDef attribute = (AttributeDef)this.DataAttributes.c(index);

                    text += this.FormatAttribute(attribute);
                }
            }

            string result = text;

            return result;
        }

        /// <summary>
        /// Generates a SpreadsheetML workbook whose web query posts the request's parameters back
        /// to the service. The sheet lists each parameter as a name/value row starting at row 2,
        /// and a named range lower down receives the query result. Each query parameter is a
        /// formula that points at its value cell, so editing a value in the sheet changes what the
        /// query sends on refresh. format becomes the query string of the service URL.
        /// </summary>
        private string BuildExcelQuery(InfoNode request, string format)
        {
            MessageList names = new MessageList();
            MessageList values = new MessageList();

            // Width of the result range: one column per output attribute, or 10 when
            // OutputAttributes.V() is zero.
            int columnCount = OutputAttributes.V();
            if (columnCount == 0)
            {
                columnCount = 10;
            }

            // The query URL is the service URL from Helpers.c() followed by ? and format, for
            // example ?@html or ?@html-x as chosen by WriteResponse.
            string url = Helpers.c() + "?" + format;
            string postData = "";

            bool first = true;
            // names and values are filled in lockstep, so index k in one matches index k in the
            // other. The row loop and the Parameter loop below depend on that pairing.
            MessageList keys = request.y("*");

            for (int index = 0; index < keys.V(); index++)
            {
                string key = (string)keys.c(index);

                // Entries from request.y("*") whose text begins with @ are skipped, so they never
                // become rows or post parameters.
                if (key.StartsWith("@"))
                {
                    continue;
                }

                // Each value of a key becomes its own row and its own post pair, so a key with
                // three values adds three rows.
                MessageList keyValues = request.SB(key, true);

                for (int valueIndex = 0; valueIndex < keyValues.V(); valueIndex++)
                {
                    names.Add(key);
                    values.Add((string)keyValues.c(valueIndex));

                    if (!first)
                    {
                        // Separators are written as the entity &amp; because the post string sits
                        // inside the WebPostString element; a bare & would make the workbook XML
                        // invalid.
                        postData += "&amp;";
                    }

                    string escapedKey = SecurityElement.Escape(key);
                    // Each pair has the form key=["keyN","key"], with the quotes written as
                    // &quot;. The key on the left is percent-encoded by Uri.EscapeDataString and
                    // then XML-escaped. N counts this key's values from 1, so a key with two
                    // values gives key1 and key2.
                    postData = postData + SecurityElement.Escape(Uri.EscapeDataString(key)) + "=[&quot;" + escapedKey + (valueIndex + 1) + "&quot;,&quot;" + escapedKey + "&quot;]";
                    first = false;
                }
            }

            // Adds input attributes that the request did not name, using their e value (or an
            // empty string when e is null). An input is added only when it has the i flag or a
            // non-null e. Inputs whose Helpers.FU lookup gives null, or a column with bhz or J
            // set, are skipped, as in BuildPhonePage.
            for (int index = 0; index < InputAttributes.V(); index++)
            {
                AttributeDef attribute = (AttributeDef)InputAttributes.c(index);

                ColumnInfo column = Helpers.FU(attribute.d);

                if ((column == null) || (column.bhz) || (column.J))
                {
                    continue;
                }

                // names.Contains keeps an input out when a request key with the same name was
                // already added, so request values take precedence over these fallbacks.
                if (((attribute.i) || (attribute.e != null)) && (false == names.Contains(attribute.d)))
                {
                    names.Add(attribute.d);
                    values.Add(attribute.e == null ? "" : attribute.e);

                    if (!first)
                    {
                        postData += "&amp;";
                    }

                    string escapedName = SecurityElement.Escape(attribute.d);
                    // Unlike the request-key pairs, these placeholders carry no number suffix.
                    postData = postData + SecurityElement.Escape(Uri.EscapeDataString(attribute.d)) + "=[&quot;" + escapedName + "&quot;,&quot;" + escapedName + "&quot;]";
                    first = false;
                }
            }

            // Row 1 is the header and rows 2 to names.V()+1 hold the parameters; the result range
            // starts three rows further down. With 3 parameters and no output attributes,
            // resultRow is 7 and the range is R7C1:R7C10.
            int resultRow = names.V() + 4;

            TextBuilder builder = new TextBuilder();

            builder.mN("\n<?xml version='1.0'?>");
            builder.mN("\n<?mso-application progid='Excel.Sheet'?>");
            builder.mN("\n<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet'");
            builder.mN("\n xmlns:o='urn:schemas-microsoft-com:office:office'");
            builder.mN("\n xmlns:x='urn:schemas-microsoft-com:office:excel'");
            builder.mN("\n xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'");
            builder.mN("");
            builder.mN("\n <DocumentProperties xmlns='urn:schemas-microsoft-com:office:office'>");
            builder.mN("\n  <Author>MelmeTro Excel Generator</Author>");
            builder.mN("\n  <LastAuthor>MelmeTro Excel Generator</LastAuthor>");
            builder.mN("\n  <Created>" + Helpers.j() + "</Created>");
            builder.mN("\n  <Company>MelmeTro</Company>");
            builder.mN("\n  <Version>12.00</Version>");
            builder.mN("\n </DocumentProperties>");
            builder.mN("\n <Styles>");
            builder.mN("\n  <Style ss:ID='s82'>");
            builder.mN("\n   <Borders>");
            builder.mN("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            builder.mN("\n   </Borders>");
            builder.mN("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Bold='1'/>");
            builder.mN("\n  </Style>");
            builder.mN("\n  <Style ss:ID='s83'>");
            builder.mN("\n   <Borders>");
            builder.mN("\n    <Border ss:Position='Bottom' ss:LineStyle='Continuous' ss:Weight='1' />");
            builder.mN("\n   </Borders>");
            builder.mN("\n   <Font ss:FontName='Calibri' x:Family='Swiss' ss:Size='11' ss:Color='#000000' ss:Italic='1'/>");
            builder.mN("\n  </Style>");
            builder.mN("\n </Styles>");
            builder.mN("\n");
            // The display name is the worksheet name and also the sheet prefix in the named range
            // and in each parameter formula, so all three must match for the references to
            // resolve.
            builder.mN("\n <Worksheet ss:Name='" + GetDisplayName() + "'>");
            builder.mN("\n  <Names>");
            builder.mN("\n   <NamedRange ss:Name='MelmeTro_Result_Range' ss:RefersTo='=" + GetDisplayName() + "!R" + resultRow + "C1:R" + resultRow + "C" + columnCount + "'/>");
            builder.mN("\n  </Names>");
            // The table declares fixed expanded sizes of 40 columns and 80 rows, whatever number
            // of parameters is written.
            builder.mN("\n  <Table ss:ExpandedColumnCount='40' ss:ExpandedRowCount='80' x:FullColumns='1' x:FullRows='1' ss:DefaultRowHeight='15'>");

            for (int index = 0; index < names.V(); index++)
            {
                // The header row is emitted just before the first parameter row, so a request with
                // no parameters and no qualifying inputs produces an empty table.
                if (index == 0)
                {
                    builder.mN("\n   <Row ss:AutoFitHeight='0'>");
                    builder.mN("\n    <Cell ss:StyleID='s82'><Data ss:Type='String'>Input Parameters</Data></Cell>");
                    builder.mN("\n    <Cell ss:StyleID='s83'><Data ss:Type='String'>(Please enable data connections to retrieve data from the service.)</Data></Cell>");

                    // The 25 empty s83 cells carry that style's bottom border and italic font
                    // across the rest of the header row.
                    for (int cell = 0; cell < 25; cell++)
                    {
                        builder.mN("\n    <Cell ss:StyleID='s83'/>");
                    }

                    builder.mN("\n   </Row>");
                }

                builder.mN(BuildRow((string)names.c(index), (string)values.c(index)));
            }

            builder.mN("\n  </Table>");
            builder.mN("\n  <QueryTable xmlns='urn:schemas-microsoft-com:office:excel'>");
            builder.mN("\n   <RefreshOnFileOpen/>");
            builder.mN("\n   <Name>MelmeTro_Result_Range</Name>");
            builder.mN("\n   <AutoFormatFont/>");
            builder.mN("\n   <AutoFormatPattern/>");
            builder.mN("\n   <QuerySource>");
            builder.mN("\n    <QueryType>Web</QueryType>");
            builder.mN("\n    <EnableRedirections/>");
            builder.mN("\n    <RefreshedInXl9/>");
            builder.mN("\n    <URLString x:HRef='" + url + "'/>");
            builder.mN("\n    <WebPostString>" + postData + "</WebPostString>");
            builder.mN("\n    <HTMLTables>");
            builder.mN("\n     <Number>1</Number>");
            builder.mN("\n    </HTMLTables>");
            builder.mN("\n    <VersionLastEdit>3</VersionLastEdit>");
            builder.mN("\n    <VersionLastRefresh>3</VersionLastRefresh>");

            // Parameter names are the key followed by its 1-based position in names. Each formula
            // points at column 2 of row index+2, where BuildRow placed that value. For example,
            // the first parameter refers to R2C2.
            for (int index = 0; index < names.V(); index++)
            {
                string key = (string)names.c(index);

                builder.mN("\n    <Parameter>");
                builder.mN("\n     <Name>" + SecurityElement.Escape(key) + (index + 1) + "</Name>");
                builder.mN("\n     <SQLType>Character</SQLType>");
                builder.mN("\n     <ParameterType>Formula</ParameterType>");
                builder.mN("\n     <Formula>" + GetDisplayName() + "!R" + (index + 2) + "C2</Formula>");
                builder.mN("\n     <NonDefaultName/>");
                builder.mN("\n     <RefreshOnChange/>");
                builder.mN("\n    </Parameter>");
            }

            builder.mN("\n   </QuerySource>");
            builder.mN("\n  </QueryTable>");
            builder.mN("\n </Worksheet>");
            builder.mN("\n</Workbook>");

            string result = builder.ToString();

            return result;
        }

        private string BuildPhonePage()
        {
            TextBuilder page = new TextBuilder();

            string title = Title;

            // Title falls back to GetDisplayName only when it is null; an empty Title is used as
            // it is.
            if (title == null)
            {
                title = this.GetDisplayName();
            }

            page.mN(PhonePage.V(title));
            page.mN("<div data-role=\"page\">\n  <div data-role=\"header\">\n");
            page.mN("    <h1>").mN(title).mN("</h1>\n");
            page.mN("  </div>\n");
            page.mN("  <p>").mN(Description).mN("</p>\n");

            TextBuilder required = new TextBuilder();
            TextBuilder optional = new TextBuilder();

            for (int index = 0; index < this.InputAttributes.V(); index++)
            {
                AttributeDef attribute = (AttributeDef)this.InputAttributes.c(index);

                // Inputs whose column lookup gives null, or a column with bhz or J set, are left
                // off the form.
                ColumnInfo column = Helpers.FU(attribute.d);

                if ((column == null) || (column.bhz) || (column.J))
                {
                    continue;
                }

                // Field ids come from the attribute's position in InputAttributes, so an id keeps
                // its number but the sequence has gaps where inputs were skipped.
                string field = PhonePage.k(attribute.d, "id" + index, attribute.R, attribute.e, attribute.W, attribute.y);

                if (attribute.i)
                {
                    required.mN(field);
                }
                else
                {
                    optional.mN(field);
                }
            }

            // The form posts back to the same service URL with the @phone query, which is separate
            // from the phoneinfo value that selected this page in WriteResponse.
            page.mN("  <form action=\"").mN(Helpers.c() + "?@phone").mN("\" method=\"post\">\n");

            // A section heading and its fields are written only when that group's builder reports
            // w() above zero.
            if (required.w() > 0)
            {
                page.mN("    <h3>Required Parameters</h3>\n");
                page.mN(required);
            }

            if (optional.w() > 0)
            {
                page.mN("    <div data-role=\"collapsible\" data-collapsed=\"true\">\n      <h3>Optional Parameters</h3>\n");
                page.mN(optional);
                page.mN("</div>\n");
            }

            page.mN("    <div data-role=\"fieldcontain\">\n      <button type=\"submit\" data-theme=\"a\">Submit</button>\n    </div>\n  </form>\n");
            page.mN(PhonePage.s());

            string result = page.ToString();

            return result;
        }

        /// <summary>
        /// Parses an operation script. When Helpers.F(script) is true it returns at once and keeps
        /// the current lists. Otherwise the input, output and data lists are replaced before
        /// parsing. NamespacePrefixes and NamespaceUris are not replaced, so namespace records from
        /// earlier calls remain. The reader calls AddRecord during e(script), and those calls fill
        /// the fresh lists.
        /// </summary>
        public void LoadOperation(string script)
        {
            if (Helpers.F(script))
            {
                return;
            }

            this.InputAttributes = new MessageList();
            this.OutputAttributes = new MessageList();
            this.DataAttributes = new MessageList();

            try
            {
                // The reader is passed this twice and must be stored in the field before e(script)
                // runs, because AddRecord reads reader.ccz while parsing.
                reader = new ConfigReader(this, this);

                reader.F(true);

                // Any exception from the reader is discarded. Records added before the failure
                // stay in the lists, and the caller gets no indication that parsing stopped early.
                reader.e(script);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Chooses the output from context.bmi.B: infocon gives the usage text, wsdl the
        /// WsdlGenerator output, googlegadgetinfo the gadget module, iqy the spreadsheet query,
        /// infoxml the info XML and phoneinfo the mobile page. Each of these goes through
        /// OutputWriter.u into context.bmi.K. Any other value, including null, fills the header and
        /// item nodes of context instead.
        /// </summary>
        public void WriteResponse(RequestContext2 context)
        {
            // Each test sets check to true when B is null or differs from the tag, so !check means
            // B matched that tag exactly.
            bool check = (context.bmi.B == null) || (!context.bmi.B.Equals("infocon"));
            if (!check)
            {
                string usage = this.BuildUsageText();

                context.bmi.K = OutputWriter.u(usage);
            }
            else
            {
                check = context.bmi.B == null || !context.bmi.B.Equals("wsdl");

                if (!check)
                {
                    // The WSDL text is built from this operation and context.V(), and sent through
                    // the same OutputWriter.u path as the other renderers.
                    string output = new WsdlGenerator().H(this, context.V());

                    context.bmi.K = OutputWriter.u(output);
                }
                else
                {
                    check = context.bmi.B == null || !context.bmi.B.Equals("googlegadgetinfo");

                    if (!check)
                    {
                        string output = BuildGadgetXml();

                        // Headers are set only when context.u("") is non-null; the body is
                        // produced either way.
                        if (context.u("") != null)
                        {
                            context.u("").SJ("Content-Type", "application/xml");
                        }

                        context.bmi.K = OutputWriter.u(output);
                    }
                    else
                    {
                        check = (context.bmi.B == null) || (!context.bmi.B.Equals("iqy"));
                        if (!check)
                        {
                            string model = "@html";

                            // The ex_non_rss setting changes the query format passed to
                            // BuildExcelQuery from @html to @html-x.
                            bool extended = Helpers.T("ex_non_rss", context.bmi);

                            if (extended)
                            {
                                model = "@html-x";
                            }

                            // The request node from context.V() supplies the parameter rows and
                            // post pairs of the generated workbook.
                            string output = this.BuildExcelQuery(context.V(), model);

                            if (context.u("") != null)
                            {
                                context.u("").SJ("Content-Type", "application/vnd.ms-excel");
                                // The download is named after the display name with .xml appended.
                                context.u("").SJ("Content-Disposition", "attachment; filename=" + GetDisplayName() + ".xml");
                            }

                            context.bmi.K = OutputWriter.u(output);
                        }
                        else
                        {
                            check = (context.bmi.B == null) || (!context.bmi.B.Equals("infoxml"));

                            if (!check)
                            {
                                string output = this.BuildInfoXml();

                                context.bmi.K = OutputWriter.u(output);
                            }
                            else
                            {
                                check = (context.bmi.B == null) || (!context.bmi.B.Equals("phoneinfo"));

                                if (!check)
                                {
                                    string output = this.BuildPhonePage();

                                    context.bmi.K = OutputWriter.u(output);
                                }
                                else
                                {
                                    string title = "";
                                    string description = "";

                                    // Title falls back to the display name when it is null or
                                    // empty, and the description falls back to a sentence that
                                    // names the operation.
                                    check = (Title != null) && (!Title.Equals(""));
                                    if (!check)
                                    {
                                        title = this.GetDisplayName();
                                    }
                                    else
                                    {
                                        title = Title;
                                    }

                                    check = (Description != null) && (!Description.Equals(""));
                                    if (!check)
                                    {
                                        description = "Usage information for the operation " + this.GetDisplayName() + ".";
                                    }
                                    else
                                    {
                                        description = Description;
                                    }

                                    // The DefaultMessages sentences are joined with single spaces,
                                    // which leaves one trailing space. They replace any
                                    // description chosen above.
                                    if (UseDefaultMessage)
                                    {
                                        description = "";
                                        for (int index = 0; index < OperationInfo.DefaultMessages.Length; index++)
                                        {
                                            description += OperationInfo.DefaultMessages[index] + " ";
                                        }
                                    }

                                    // The header fields reuse the values chosen above, and the
                                    // summary entry below repeats them. Url and TreatAs may be
                                    // passed as null.
                                    InfoNode header = context.c();

                                    header.SJ("rss:title", title);
                                    header.SJ("rss:description", description);
                                    header.SJ("info:methods", this.Methods);
                                    header.SJ("info:keywords", this.Keywords);
                                    header.SJ("info:url", this.Url);
                                    header.SJ("info:treatas", this.TreatAs);
                                    header.SJ("info:properties", this.Properties);

                                    // One item node is reused for every entry. Each loop iteration
                                    // begins with item.mK("info:*") and ends with
                                    // context.ly(item).
                                    InfoNode item = context.y();

                                    item.Sf("info", "http://www.ops.example/ns?RsbOps/v2/info");

                                    // Only ModeSummary adds this leading summary entry describing
                                    // the operation itself.
                                    check = this.OutputMode == OperationInfo.ModeSummary;
                                    if (check)
                                    {
                                        item.SJ("info:type", "summary");
                                        item.SJ("info:name", title);
                                        item.SJ("info:title", title);
                                        item.SJ("info:description", description);
                                        item.SJ("info:methods", this.Methods);
                                        item.SJ("info:keywords", this.Keywords);
                                        item.SJ("info:url", this.Url);
                                        item.SJ("info:treatas", this.TreatAs);
                                        item.SJ("info:properties", this.Properties);

                                        context.ly(item);
                                    }

                                    // Collects the names of data attributes emitted below. The
                                    // input loop skips inputs with the same name, so a column is
                                    // not listed twice.
                                    MessageList dataNames = new MessageList();

                                    // Data entries are written in every OutputMode whenever
                                    // DataAttributes has entries; the mode only limits the later
                                    // sections.
                                    check = this.DataAttributes.V() != 0;

                                    if (check)
                                    {
                                        for (int index = 0; index < this.DataAttributes.V(); index++)
                                        {
                                            item.mK("info:*");
                                            AttributeDef attribute = (AttributeDef)this.DataAttributes.c(index);
                                            // An attribute is listed only when Helpers.dw with the
                                            // Wildcard pattern returns true. The item.mK call
                                            // above has already run for attributes skipped here.
                                            check = Helpers.dw(attribute.d, this.Wildcard);
                                            if (!check)
                                            {
                                                continue;
                                            }

                                            item.SJ("info:type", "data");
                                            item.SJ("info:name", attribute.d);
                                            dataNames.Add(attribute.d);
                                            item.SJ("info:datatype", attribute.q);
                                            item.SJ("info:description", attribute.W);
                                            item.SJ("info:required", ((attribute.i) ? "true" : "false") ?? "");
                                            // iskey, isreadonly, normalized and isnullable are
                                            // concatenated from bools and so read True or False,
                                            // while info:required is written as lower-case true or
                                            // false.
                                            item.SJ("info:iskey", attribute.l + "");
                                            item.SJ("info:isreadonly", attribute.H + "");
                                            item.SJ("info:normalized", attribute.bhq + "");
                                            item.SJ("info:isnullable", attribute.g + "");
                                            item.SJ("info:properties", attribute.h);
                                            item.SJ("info:columnsize", attribute.C);
                                            item.SJ("info:other", attribute.o);
                                            item.SJ("info:alias", attribute.f);
                                            item.SJ("info:scale", attribute.n);
                                            item.SJ("info:references", attribute.M);
                                            // info:value is added only when y exists and y.V() is
                                            // above zero; otherwise the entry has no value key at
                                            // all.
                                            check = (attribute.y != null) && (attribute.y.V() > 0);
                                            if (check)
                                            {
                                                item.St("info:value", attribute.y);
                                            }

                                            check = attribute.e != null;
                                            if (check)
                                            {
                                                item.SJ("info:default", attribute.e);
                                            }
                                            else
                                            {
                                                // info:default is written in both branches, as null
                                                // when e is null, so every entry carries that key.
                                                item.SJ("info:default", null);
                                            }

                                            // Each key from attribute.b.G() becomes an other:key
                                            // field whose value comes from attribute.b.H(key).
                                            KeyEnumerator keys = attribute.b.G();

                                            while (keys.pg())
                                            {
                                                string key = (string)keys.pU();
                                                string value = (string)attribute.b.H(key);

                                                item.SJ("other:" + key, value);
                                            }

                                            context.ly(item);
                                        }
                                    }

                                    // Inputs are listed for ModeSummary and ModeInputs. ModeFull
                                    // holds the same value as ModeInputs, so it selects this
                                    // section too.
                                    check = (this.OutputMode == OperationInfo.ModeSummary) || (this.OutputMode == OperationInfo.ModeInputs);

                                    if (check)
                                    {
                                        for (int index = 0; index < this.InputAttributes.V(); index++)
                                        {
                                            item.mK("info:*");
                                            AttributeDef attribute = (AttributeDef)this.InputAttributes.c(index);
                                            // Inputs must pass the same Wildcard test and must
                                            // also not share a name with a data attribute already
                                            // written.
                                            check = Helpers.dw(attribute.d, this.Wildcard) && (false == dataNames.Contains(attribute.d));
                                            if (!check)
                                            {
                                                continue;
                                            }

                                            item.SJ("info:type", "input");
                                            item.SJ("info:name", attribute.d);
                                            item.SJ("info:datatype", attribute.q);
                                            item.SJ("info:description", attribute.W);
                                            item.SJ("info:required", ((attribute.i) ? "true" : "false") ?? "");
                                            item.SJ("info:group", attribute.U ?? "");
                                            item.SJ("info:source", attribute.j);
                                            item.SJ("info:style", attribute.R);
                                            item.SJ("info:other", attribute.o);
                                            item.SJ("info:alias", attribute.f);

                                            check = (attribute.y != null) && (attribute.y.V() > 0);
                                            if (check)
                                            {
                                                item.St("info:value", attribute.y);
                                            }

                                            check = attribute.e != null;

                                            if (check)
                                            {
                                                item.SJ("info:default", attribute.e);
                                            }
                                            else
                                            {
                                                item.SJ("info:default", null);
                                            }

                                            KeyEnumerator keys = attribute.b.G();

                                            while (keys.pg())
                                            {
                                                string key = (string)keys.pU();
                                                string value = (string)attribute.b.H(key);

                                                item.SJ("other:" + key, value);
                                            }

                                            context.ly(item);
                                        }
                                    }

                                    // Namespace and output entries appear only when the operation
                                    // has no data attributes. Namespaces then need ModeSummary or
                                    // ModeNamespaces, and outputs need ModeSummary or ModeOutputs.
                                    check = (this.DataAttributes.V() == 0);

                                    if (check)
                                    {
                                        check = (this.OutputMode == OperationInfo.ModeSummary) || (this.OutputMode == OperationInfo.ModeNamespaces);

                                        if (check)
                                        {
                                            // Reads the same index from both namespace lists,
                                            // which relies on AddRecord adding to them together.
                                            for (int index = 0; index < NamespacePrefixes.V(); index++)
                                            {
                                                item.mK("info:*");
                                                string prefix = (string)NamespacePrefixes.c(index);
                                                string uri = (string)NamespaceUris.c(index);

                                                item.SJ("info:prefix", prefix);
                                                item.SJ("info:namespace", uri);
                                                item.SJ("info:type", "namespace");

                                                context.ly(item);
                                            }

                                        }

                                        check = (this.OutputMode == OperationInfo.ModeSummary) || (this.OutputMode == OperationInfo.ModeOutputs);

                                        if (check)
                                        {
                                            for (int index = 0; index < OutputAttributes.V(); index++)
                                            {
                                                int colon = 0;
                                                item.mK("info:*");
                                                AttributeDef attribute = (AttributeDef)OutputAttributes.c(index);

                                                check = Helpers.dw(attribute.d, this.Wildcard);
                                                if (!check)
                                                {
                                                    continue;
                                                }

                                                // An output name of the form p:local is split at its
                                                // first colon. A name without a colon takes the
                                                // first declared prefix if there is one. With
                                                // prefixes [x], the name id becomes x:id, while a:b
                                                // stays a:b.
                                                string prefix = "";
                                                string localName = attribute.d;

                                                check = (colon = localName.IndexOf(':')) != -1;

                                                if (check)
                                                {
                                                    prefix = localName.Substring(0, colon);
                                                    localName = localName.Substring(colon + 1);
                                                }
                                                else
                                                {
                                                    check = this.NamespacePrefixes.V() > 0;

                                                    if (check)
                                                    {
                                                        prefix = (string)this.NamespacePrefixes.c(0);
                                                    }
                                                }

                                                item.SJ("info:type", "output");
                                                item.SJ("info:name", (prefix.Length == 0 ? "" : prefix + ":") + localName);
                                                item.SJ("info:datatype", attribute.q);
                                                item.SJ("info:description", attribute.W);
                                                item.SJ("info:columnsize", attribute.C);
                                                item.SJ("info:other", attribute.o);
                                                item.SJ("info:alias", attribute.f);

                                                // info:ns is written only when there is a prefix; a
                                                // name with no colon and no declared prefixes gets
                                                // none.
                                                check = !Helpers.F(prefix);

                                                int nsIndex;
                                                if (check)
                                                {
                                                    for (nsIndex = 0; nsIndex < this.NamespacePrefixes.V(); nsIndex++)
                                                    {
                                                        check = prefix.Equals((string)this.NamespacePrefixes.c(nsIndex));

                                                        if (check)
                                                        {
                                                            item.SJ("info:ns", (string)this.NamespaceUris.c(nsIndex));
                                                            break;
                                                        }
                                                    }

                                                    // The search loop leaves nsIndex equal to
                                                    // NamespacePrefixes.V() when no prefix matched. That
                                                    // case gets the fixed anonymous namespace string
                                                    // instead.
                                                    check = nsIndex == NamespacePrefixes.V();
                                                    if (check)
                                                    {
                                                        item.SJ("info:ns", "http://www.ops.example/ns?RsbOps/v2/anonymous/");
                                                    }
                                                }

                                                KeyEnumerator keys = attribute.b.G();

                                                while (keys.pg())
                                                {
                                                    string key = (string)keys.pU();
                                                    string value = (string)attribute.b.H(key);

                                                    item.SJ("other:" + key, value);
                                                }

                                                context.ly(item);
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

        /// <summary>
        /// Builds a gadget module XML document. It has fixed module preferences with an 800 by 600
        /// size, one UserPref per input attribute, and a url Content element that points at the
        /// service URL with a fixed query suffix. Height and width are used both in the preferences
        /// and in the Content element.
        /// </summary>
        private string BuildGadgetXml()
        {
            int height = 600;
            int width = 800;
            string author = "MelmeTro Gadget Generator";
            string authorEmail = "info@ops.example";
            string scrolling = "true";
            string icon = "http://ops.example/favicon.ico";
            string titleUrl = "http://www.ops.example";
            string xml = "";

            string contentUrl = Helpers.c();

            contentUrl += "?@igoogle";

            xml += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            xml += "\n	<Module>";
            // The module title is taken straight from Title, not from GetDisplayName, so an empty
            // Title gives an empty title attribute.
            xml += "\n		<ModulePrefs title=\"" + this.Title + "\"";
            xml += "\n			 title_url=\"" + titleUrl + "\"";
            xml += "\n			 height=\"" + height + "\"";
            xml += "\n			 width=\"" + width + "\"";
            xml += "\n			 author=\"" + author + "\"";
            xml += "\n			 author_email=\"" + authorEmail + "\"";
            xml += "\n			 scrolling=\"" + scrolling + "\">";
            xml += "\n			<Icon>" + icon + "</Icon>";
            xml += "\n		</ModulePrefs>";

            for (int index = 0; index < InputAttributes.V(); index++)
            {
                AttributeDef attribute = (AttributeDef)this.InputAttributes.c(index);

                string dataType = "string";
                string required = "false";
                string enumValues = "";

                // A UserPref is marked required when the attribute's i flag is set. It becomes an
                // enum with one EnumValue child per entry of y when y has entries; otherwise it is
                // a self-closing string preference.
                if (attribute.i)
                {
                    required = "true";
                }

                if ((attribute.y != null) && (attribute.y.V() > 0))
                {
                    for (int valueIndex = 0; valueIndex < attribute.y.V(); valueIndex++)
                    {
                        enumValues += "\n			<EnumValue value=\"" + attribute.y.c(valueIndex) + "\"/>";
                    }

                    dataType = "enum";
                }

                xml += "\n		<UserPref name=\"" + attribute.d + "\" display_name=\"" + attribute.W + "\"";
                xml += " datatype=\"" + dataType + "\"";
                // default_value is written for every input; when e is null, string concatenation
                // gives an empty attribute value.
                xml += " default_value=\"" + attribute.e + "\"";
                xml += " required=\"" + required;

                if (enumValues.Length > 0)
                {
                    xml += "\">" + enumValues + "\n		</UserPref>";
                }
                else
                {
                    xml += "\"/>";
                }
            }

            xml += "\n		<Content preferred_width=\"" + width + "\" preferred_height=\"" + height + "\" type=\"url\" href=\"" + contentUrl + "\"/>";
            xml += "\n	</Module>";

            string result = xml;

            return result;
        }

        /// <summary>
        /// OnBeginSection, OnEndSection and the other On handlers below have empty bodies;
        /// AddRecord is the only callback in this class that changes state.
        /// </summary>
        public void OnBeginSection(string name)
        {
        }
    
        public void OnEndSection(string name)
        {
        }
    
        /// <summary>
        /// Handles one parsed record from the reader. tagName picks the target: info sets operation
        /// fields, input adds to InputAttributes, attr to DataAttributes, output to
        /// OutputAttributes, and ns to the namespace lists. Other tag names are ignored. Entries
        /// come from reader.ccz.u; each has a key from s() that is lower-cased, a value from y()
        /// and, for attribute records, a kind from R(). Keys are matched in an else-if chain,
        /// mostly by prefix, so the first matching test wins and a key that matches none is
        /// dropped.
        /// </summary>
        public void AddRecord(string prefix, string tagName, string uri, bool isEmpty)
        {
            ParsedItem entry;
            string key, value, text;
            AttributeDef attribute;
            string kind, required, values;
            int valueIndex;
            string item;
            ColumnInfo column;
            string isKey, readOnly, normalized, nullable;
            NamespaceDef ns;

            ParseResult result = reader.ccz;

            // An info record can appear more than once; each occurrence overwrites only the fields
            // its own entries name.
            if (tagName.Equals("info"))
            {
                for (int index = 0; index < result.u.V(); index++)
                {
                    entry = (ParsedItem)result.u.c(index);
                    key = entry.s().ToLower();
                    value = entry.y();

                    // Because these are prefix tests, description and descr both set Description,
                    // and url or urls both set Url; link must match exactly.
                    if (key.StartsWith("desc"))
                    {
                        this.Description = value;
                    }
                    else if (key.StartsWith("url"))
                    {
                        this.Url = value;
                    }
                    else if (key.StartsWith("title"))
                    {
                        this.Title = value;
                    }
                    else if (key.StartsWith("style"))
                    {
                        this.Style = value;
                    }
                    else if (key.Equals("link"))
                    {
                        this.Link = value;
                    }
                    else if (StringHelper.M(key, "strict"))
                    {
                        text = value;
                        this.Strict = (text.ToLower().Equals("true") ? true : false);
                    }
                    else if (StringHelper.M(key, "treatas"))
                    {
                        this.TreatAs = value;
                    }
                    else if (StringHelper.M(key, "keywords"))
                    {
                        this.Keywords = value;
                    }
                    else if (key.StartsWith("prop"))
                    {
                        this.Properties = value;
                    }
                }
            }
            else if (tagName.Equals("input"))
            {
                // A new AttributeDef is built for each input record, so two records with the same
                // name give two separate entries.
                attribute = new AttributeDef();

                for (int index = 0; index < result.u.V(); index++)
                {
                    entry = (ParsedItem)result.u.c(index);
                    key = entry.s().ToLower();
                    value = entry.y();
                    kind = entry.R().ToLower();

                    // Entries whose kind is other go to attribute.b.k with their key and value
                    // before any key test runs. So an other-kind entry called name does not set d.
                    if (kind.Equals("other"))
                    {
                        attribute.b.k(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        attribute.W = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        attribute.d = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        required = value;
                        // As with strict, only the value true in any case sets i; anything else
                        // clears it.
                        attribute.i = (required.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("def"))
                    {
                        attribute.e = value;
                    }
                    else if (key.StartsWith("type") && kind.Equals("xs"))
                    {
                        attribute.q = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        // A value entry is split on commas by Helpers.df into y. Each piece's
                        // trimmed text is then passed to y.H with that piece's index.
                        values = value;
                        attribute.y = Helpers.df(values, ",");

                        for (valueIndex = 0; valueIndex < attribute.y.V(); valueIndex++)
                        {
                            item = (string)attribute.y.c(valueIndex);
                            attribute.y.H(item.Trim(), valueIndex);
                        }
                    }
                    else if (key.StartsWith("style"))
                    {
                        attribute.R = value;
                    }
                    else if (key.Equals("source") || key.Equals("src"))
                    {
                        attribute.j = value;
                        column = Helpers.FU(attribute.j);
                        
                        if ((column != null) && !(column.bhz) && !(column.J))
                        {
                            attribute.j = column.t;
                        }
                        else
                        {
                            attribute.j = null;
                        }
                    }
                    else if (key.Equals("group"))
                    {
                        attribute.U = value;
                    }
                    else if (key.StartsWith("key"))
                    {
                        isKey = value;
                        attribute.l = (isKey.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("prop"))
                    {
                        attribute.h = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        attribute.o = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        attribute.f = value;
                    }
                }

                // The attribute is handed to InputAttributes.V only after all its entries are
                // read, so a record with no recognised keys still contributes an attribute.
                this.InputAttributes.V(attribute);
            }
            else if (tagName.Equals("attr"))
            {
                // attr records follow the same pattern as input records and add readonly,
                // normalized, isnullable, columnsize, scale and reference. There is no def test
                // here, so a data attribute never gets e from a script.
                attribute = new AttributeDef();

                for (int index = 0; index < result.u.V(); index++)
                {
                    entry = (ParsedItem)result.u.c(index);
                    key = entry.s().ToLower();
                    kind = entry.R().ToLower();
                    value = entry.y();

                    if (kind.Equals("other"))
                    {
                        attribute.b.k(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        attribute.W = value;
                    }
                    else if (key.StartsWith("nam"))
                    {
                        attribute.d = value;
                    }
                    else if (key.StartsWith("style"))
                    {
                        attribute.R = value;
                    }
                    else if (key.StartsWith("req"))
                    {
                        required = value;
                        attribute.i = (required.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("type") && kind.Equals("xs"))
                    {
                        attribute.q = value;
                    }
                    else if (key.StartsWith("value"))
                    {
                        values = value;
                        attribute.y = Helpers.df(values, ",");

                        for (valueIndex = 0; valueIndex < attribute.y.V(); valueIndex++)
                        {
                            item = (string)attribute.y.c(valueIndex);
                            attribute.y.H(item.Trim(), valueIndex);
                        }
                    }
                    else if (key.StartsWith("key"))
                    {
                        isKey = value;
                        attribute.l = (isKey.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("readonly"))
                    {
                        readOnly = value;
                        // readonly, normalized and isnullable each become true only for the value
                        // true in any case.
                        attribute.H = (readOnly.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("normalized"))
                    {
                        normalized = value;
                        attribute.bhq = (normalized.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("isnullable"))
                    {
                        nullable = value;
                        attribute.g = (nullable.ToLower().Equals("true") ? true : false);
                    }
                    else if (key.StartsWith("prop"))
                    {
                        attribute.h = value;
                    }
                    else if (StringHelper.M(key, "columnsize"))
                    {
                        attribute.C = value;
                    }
                    else if (StringHelper.M(key, "decimaldigits") || StringHelper.M(key, "numericscale") || StringHelper.M(key, "scale"))
                    {
                        attribute.n = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        attribute.o = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        attribute.f = value;
                    }
                    else if (key.StartsWith("reference"))
                    {
                        attribute.M = value;
                    }
                }

                this.DataAttributes.V(attribute);
            }
            else if (tagName.Equals("ns"))
            {
                // The prefix comes from a key starting with pref, and the URI from one starting
                // with name.
                ns = new NamespaceDef();

                for (int index = 0; index < result.u.V(); index++)
                {
                    entry = (ParsedItem)result.u.c(index);
                    key = entry.s().ToLower();
                    value = entry.y();

                    if (key.StartsWith("pref"))
                    {
                        ns.j = value;
                    }
                    else if (key.StartsWith("name"))
                    {
                        ns.c = value;
                    }
                }

                ns.e(ns.j, ns.c);

                // The pair is added only when a prefix was given, and prefix and URI are added
                // together so index k in both lists describes the same namespace. A record with a
                // URI but no prefix adds nothing.
                if (ns.j != null)
                {
                    this.NamespacePrefixes.V(ns.j);
                    this.NamespaceUris.V(ns.c);
                }
            }
            else if (tagName.Equals("output"))
            {
                // Output records recognise fewer keys than input or attr records. name must match
                // exactly, and required, default, values and style entries are dropped.
                attribute = new AttributeDef();

                for (int index = 0; index < result.u.V(); index++)
                {
                    entry = (ParsedItem)result.u.c(index);
                    key = entry.s().ToLower();
                    kind = entry.R().ToLower();
                    value = entry.y();

                    if (kind.Equals("other"))
                    {
                        attribute.b.k(key, value);
                    }
                    else if (key.StartsWith("desc"))
                    {
                        attribute.W = value;
                    }
                    else if (key.Equals("name"))
                    {
                        attribute.d = value;
                    }
                    else if (key.StartsWith("type") && kind.Equals("xs"))
                    {
                        attribute.q = value;
                    }
                    else if (key.Equals("group"))
                    {
                        attribute.U = value;
                    }
                    else if (StringHelper.M(key, "columnsize"))
                    {
                        attribute.C = value;
                    }
                    else if (key.StartsWith("other"))
                    {
                        attribute.o = value;
                    }
                    else if (key.StartsWith("alias"))
                    {
                        attribute.f = value;
                    }
                }

                this.OutputAttributes.V(attribute);
            }
        }

        public void OnText(string text)
        {
        }

        public void OnNumber(int number, string text)
        {
        }

        public void OnList(string name, string[] values)
        {
        }

        public void OnComment(string text)
        {
        }

        public void OnWarning(string message)
        {
        }

        public void OnError(string message)
        {
        }

        public void OnPair(string name, string value)
        {
        }

        public void OnTag(string prefix, string tagName, string uri, bool isEmpty)
        {
        }

        public void OnAttribute(string name, string value)
        {
        }

        /// <summary>
        /// Produces the usage text for one attribute: a line with d padded by PadLabel followed by
        /// W, then an Allowed Values line joining y with commas when y has entries, then a Default
        /// line when e is non-null. Continuation lines pad an empty label, so they line up under
        /// the description column.
        /// </summary>
        private string FormatAttribute(AttributeDef attribute)
        {
            string text = "";

            text += " " + this.PadLabel(attribute.d) + attribute.W + "\n";

            if ((attribute.y != null) && (attribute.y.V() > 0))
            {
                text += " " + this.PadLabel("") + " Allowed Values : ";

                for (int index = 0; index < attribute.y.V(); index++)
                {
                    if (index > 0)
                    {
                        text += ", ";
                    }

                    text += (string)attribute.y.c(index);
                }

                text += "\n";
            }

            if (attribute.e != null)
            {
                text += " " + this.PadLabel("") + " Default : " + attribute.e + "\n";
            }

            string result = text;

            return result;
        }

        /// <summary>
        /// Left-aligns the label in a 20-character field and adds " : ". For Name that gives Name,
        /// 16 spaces, then " : ". A label longer than 20 characters is kept whole, so its line runs
        /// past the column.
        /// </summary>
        private string PadLabel(string label)
        {
            string format = "{0,-20}";

            string result = String.Format(format, label) + " : ";

            return result;
        }

        /// <summary>
        /// Returns Label, which stays an empty string until BuildInfoItem copies the first
        /// namespace prefix into it.
        /// </summary>
        public string GetName()
        {
            string name = this.Label;

            return name;
        }

        public string GetDescription()
        {
            string description = this.Description;

            return description;
        }

        /// <summary>
        /// Returns the list object held by this operation, so a caller that changes it changes what
        /// every renderer here sees.
        /// </summary>
        public MessageList GetInputs()
        {
            MessageList inputs = this.InputAttributes;

            return inputs;
        }

        public MessageList GetOutputs()
        {
            MessageList outputs = this.OutputAttributes;

            return outputs;
        }

        /// <summary>
        /// Builds an item for the data attributes from the request, the posted body and the path,
        /// checking each value. It then adds the input attributes through ApplyInputs with a null
        /// scope and fills the header's title, description and link. It throws with code
        /// rsb:info_check when a data attribute's name has no column, when a single-value column
        /// gets more than one request value, or when a value is not among the allowed values in y.
        /// </summary>
        public InfoNode ApplyInfoItem(InfoNode request, RequestContext2 context)
        {
            InfoNode header = context.c();
            InfoNode postData = context.R("_postdata");

            // The _postdata node from context.R is prepared with x(true) before any posted body is
            // read into it below.
            postData.x(true);

            InfoNode pathItem = new InfoNode("pathinfo_item");

            // The odata:path header is parsed by Helpers.dd into pathItem; when that call returns
            // true, the FormatAsEntry setting is applied to context.bmi.
            bool hasPath = Helpers.dd(header.SU("odata:path", false), pathItem);
            if (hasPath)
            {
                Helpers.H("FormatAsEntry", context.bmi);
            }

            bool isJson = false;
            // Posted body sources are tried in the order odata, atom, json. isJson is set only
            // when the body came from json:postdata.
            string posted = header.SU("odata:postdata", false);

            if (posted == null)
            {
                posted = header.SU("atom:postdata", false);
            }

            if (posted == null)
            {
                posted = header.SU("json:postdata", false);
                isJson = !(posted == null);
            }

            if (posted != null)
            {
                // Any posted body is read into postData, and FormatAsEntry is applied as it is for
                // a path.
                Helpers.F(context, postData, posted, isJson);
                Helpers.H("FormatAsEntry", context.bmi);
            }

            InfoNode item = new InfoNode("info_item");
            MessageList keyColumns = new MessageList();

            for (int index = 0; index < this.DataAttributes.V(); index++)
            {
                AttributeDef attribute = (AttributeDef)this.DataAttributes.c(index);
                // Spaces are removed from the attribute name before the column lookup, so a name
                // such as Order Id is looked up as OrderId.
                ColumnInfo column = Helpers.FU(attribute.d.Replace(" ", ""));

                if (column == null)
                {
                    throw new MarketoException2("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attribute.d + "' was used.");
                }

                // Key columns are collected by t for the default-value step after the loop.
                if (attribute.l)
                {
                    keyColumns.Add(column.t);
                }

                // For ordinary columns, the value comes from the first source that has one: posted
                // data by t, posted data by p, the path item by t (key attributes only), then the
                // request by t and the request by p.
                if ((!column.bhz) && (!column.J))
                {
                    string value = postData.SU(column.t, false);

                    if (value == null)
                    {
                        value = postData.SU(column.p, false);
                    }

                    if ((value == null) && (attribute.l))
                    {
                        value = pathItem.V(column.t);
                    }

                    // The check for more than one request value runs before the request lookups,
                    // and it runs even when an earlier source already supplied a value.
                    int count = request.SN(column.t, true);
                    if (count > 1)
                    {
                        throw new MarketoException2("rsb:info_check", "The data table " + this.GetDisplayName() + " expects a single value for the attribute '" + attribute.d + "'. More than one value was provided.");
                    }

                    if (value == null)
                    {
                        value = request.V(column.t);
                    }

                    if (value == null)
                    {
                        value = request.V(column.p);
                    }

                    if (value != null)
                    {
                        // The allowed-values scan stops at the first exact, case-sensitive match,
                        // and reaching the end means no match. For y of A and B and a value C, the
                        // scan ends at 2 and the error lists A, B.
                        if ((attribute.y != null) && (attribute.y.V() > 0))
                        {
                            int valueIndex = 0;
                            string allowed = "";

                            for (valueIndex = 0; valueIndex < attribute.y.V(); valueIndex++)
                            {
                                if (valueIndex > 0)
                                {
                                    allowed += ", ";
                                }

                                allowed += (string)attribute.y.c(valueIndex);
                                
                                if (value.Equals((string)attribute.y.c(valueIndex)))
                                {
                                    break;
                                }
                            }

                            if (valueIndex == attribute.y.V())
                            {
                                throw new MarketoException2("rsb:info_check", "The data table " + this.GetDisplayName() + " expects one of the following as a value for the attribute '" + attribute.d + "'. The eligible values are: " + allowed);
                            }
                        }
                    }

                    // item.St is called even when value is still null.
                    item.St(column.t, value);
                }
                else if (column.bhz)
                {
                    // For bhz columns, every request value under p is checked and the whole list,
                    // which may be null, is passed to item.St under p.
                    MessageList values = request.SB(column.p, true);

                    if (values != null)
                    {
                        for (int valueIndex = 0; valueIndex < values.V(); valueIndex++)
                        {
                            string value = (string)values.s(valueIndex);

                            if ((attribute.y != null) && (attribute.y.V() > 0))
                            {
                                int allowedIndex = 0;
                                string allowed = "";

                                for (allowedIndex = 0; allowedIndex < attribute.y.V(); allowedIndex++)
                                {
                                    if (allowedIndex > 0)
                                    {
                                        allowed += ", ";
                                    }

                                    allowed += (string)attribute.y.c(allowedIndex);

                                    if (value.Equals((string)attribute.y.c(allowedIndex)))
                                    {
                                        break;
                                    }
                                }

                                if (allowedIndex == attribute.y.V())
                                {
                                    throw new MarketoException2("rsb:info_check", "The operation " + this.GetDisplayName() + " expects one of the following as a value for the attribute '" + attribute.d + "'. The eligible values are: " + allowed);
                                }
                            }
                        }
                    }

                    item.St(column.p, values);
                }
                else
                {
                    // Columns with J set but not bhz are rejected for data attributes, while
                    // ApplyInputs accepts them for inputs.
                    throw new MarketoException2("rsb:info_check", "Info could not be processed. An invalid attribute name '" + attribute.d + "' was used.");
                }
            }


            // When there is exactly one key attribute and item.V gives null for it, the path
            // item's _defaultVALUE entry is used as its value.
            if ((keyColumns.V() == 1) && (item.V((string)keyColumns.c(0)) == null))
            {
                item.St((string)keyColumns.c(0), pathItem.SU("_defaultVALUE", false));
            }

            // Inputs are applied with a null scope, so ApplyInputs skips the GlobalResolver step
            // here.
            ApplyInputs(item, request, null);

            header.St("_opname", this.GetDisplayName());

            // Unlike GetDisplayName, this uses Title whenever it has any characters, whatever
            // OperationName is.
            if (this.Title.Length > 0)
            {
                header.SJ("rss:title", Title);
            }
            else
            {
                header.SJ("rss:title", this.GetDisplayName());
            }

            header.SJ("rss:description", this.Description);

            // rss:link is set only when the header has none yet: Link if it has text, otherwise
            // the service URL with the @html query.
            if (header.D("rss:link") == 0)
            {
                if (this.Link.Length > 0)
                {
                    header.SJ("rss:link", this.Link);
                }
                else
                {
                    string link = Helpers.c() + "?@html";
                    if (link.Length > 0)
                    {
                        header.SJ("rss:link", link);
                    }
                }
            }

            InfoNode result = item;

            return result;
        }

        /// <summary>
        /// Adds each input attribute's value to item, choosing by column kind. Ordinary columns
        /// take a single request value under p, else a global value when j is set, else e; an
        /// attribute with i set and none of these throws. bhz columns take the whole request list
        /// under p. Other columns take every request name that request.Sg returns for d. Every
        /// value is checked against y when y has entries, and all errors use code rsb:info_check.
        /// </summary>
        private void ApplyInputs(InfoNode item, InfoNode request, string scope)
        {
            for (int index = 0; index < this.InputAttributes.V(); index++)
            {
                AttributeDef attribute = (AttributeDef)this.InputAttributes.c(index);
                ColumnInfo column = Helpers.FU(attribute.d.Replace(" ", ""));

                if (column == null)
                {
                    throw ErrorHelper.e("rsb:info_check", "The inputs could not be processed. An invalid attribute name '{0}' was used.", attribute.d);
                }

                // Column kinds are tested in this order: neither bhz nor J, then bhz, then
                // everything left, so a column with both flags is handled as bhz.
                if ((!column.bhz) && (!column.J))
                {
                    int count = request.SN(column.p, true);
                    bool found = false;

                    // Exactly one request value is accepted; two or more throw, even when the
                    // attribute has an e fallback.
                    if (count > 0)
                    {
                        if (count == 1)
                        {
                            found = true;
                            string value = request.V(column.p);

                            if ((attribute.y != null) && (attribute.y.V() > 0))
                            {
                                int allowedIndex = 0;
                                string allowed = "";

                                for (allowedIndex = 0; allowedIndex < attribute.y.V(); allowedIndex++)
                                {
                                    if (allowedIndex > 0)
                                    {
                                        allowed += ", ";
                                    }

                                    allowed += (string)attribute.y.c(allowedIndex);

                                    if (value.Equals((string)attribute.y.c(allowedIndex)))
                                    {
                                        break;
                                    }
                                }

                                if (allowedIndex == attribute.y.V())
                                {
                                    throw ErrorHelper.e("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}'. The eligible values are: {2}.", this.GetDisplayName(), attribute.d, allowed);
                                }
                            }

                            // The value passed to item.St is read from the request again under p,
                            // which is the same value that was just checked.
                            item.St(column.p, request.V(column.p));
                        }
                        else if (count > 1)
                        {
                            throw ErrorHelper.e("rsb:info_check", "The operation {0} expects a single value for the attribute {1}. More than one value was provided.", this.GetDisplayName(), attribute.d);
                        }
                    }

                    if ((!found) && (!Helpers.F(attribute.j)))
                    {
                        // globalValue starts null, so the first test comes down to whether a scope
                        // was given; only BuildInfoItem passes one.
                        string globalValue = null;

                        if ((globalValue == null) && (scope != null))
                        {
                            GlobalResolver resolver = new GlobalResolver(scope);
                            globalValue = resolver.R(attribute.j);
                        }

                        // The global store is consulted only for source names ending in _global,
                        // and only when the scoped resolver found nothing.
                        if ((globalValue == null) && (attribute.j.EndsWith("_global")))
                        {
                            GlobalStore store = new GlobalStore();
                            globalValue = store.s(attribute.j);
                        }

                        if (globalValue != null)
                        {
                            item.St(column.p, globalValue);
                            found = true;
                        }
                    }

                    // e is used only after the request and global lookups, so a request value
                    // always overrides it.
                    if ((!found) && (attribute.e != null))
                    {
                        item.St(column.p, attribute.e);
                        found = true;
                    }

                    // An attribute with i set and nothing found throws; without i, it is simply
                    // absent from item.
                    if (attribute.i && !found)
                    {
                        throw ErrorHelper.e("rsb:info_check", "The attribute {0} is required by {1}.", attribute.d, this.GetDisplayName());
                    }
                }
                else if (column.bhz)
                {
                    MessageList values = request.SB(column.p, true);

                    // A required list column must receive at least one request value; a null or
                    // empty list throws before validation.
                    if (attribute.i && ((values == null) || (values.V() == 0)))
                    {
                        throw ErrorHelper.e("rsb:info_check", "The attribute {0} is required by {1}.", attribute.d, this.GetDisplayName());
                    }

                    if (values != null)
                    {
                        for (int valueIndex = 0; valueIndex < values.V(); valueIndex++)
                        {
                            string value = (string)values.s(valueIndex);

                            if ((attribute.y != null) && (attribute.y.V() > 0))
                            {
                                int allowedIndex = 0;
                                string allowed = "";

                                for (allowedIndex = 0; allowedIndex < attribute.y.V(); allowedIndex++)
                                {
                                    if (allowedIndex > 0)
                                    {
                                        allowed += ", ";
                                    }

                                    allowed += (string)attribute.y.c(allowedIndex);

                                    if (value.Equals((string)attribute.y.c(allowedIndex)))
                                    {
                                        break;
                                    }
                                }

                                if (allowedIndex == attribute.y.V())
                                {
                                    throw ErrorHelper.e("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetDisplayName(), attribute.d, allowed);
                                }
                            }
                        }                       
                    }

                    item.St(column.p, values);
                }
                else
                {
                    // For columns that are neither ordinary nor bhz, request.Sg gives the request
                    // names tied to d. Each name's values are checked and stored under that name
                    // rather than under p.
                    MessageList names = request.Sg(attribute.d, true);
                    
                    if (attribute.i && (names.V() == 0))
                    {
                        throw ErrorHelper.e("rsb:info_check", "At least one attribute matching {0} is required to call the operation {1}.", attribute.d, this.GetDisplayName());
                    }

                    for (int nameIndex = 0; nameIndex < names.V(); nameIndex++)
                    {
                        string name = (string)names.c(nameIndex);
                        MessageList values = request.SB(name, true);

                        if (values != null)
                        {
                            for (int valueIndex = 0; valueIndex < values.V(); valueIndex++)
                            {
                                string value = (string)values.s(valueIndex);

                                if ((attribute.y != null) && (attribute.y.V() > 0))
                                {
                                    int allowedIndex = 0;
                                    string allowed = "";

                                    for (allowedIndex = 0; allowedIndex < attribute.y.V(); allowedIndex++)
                                    {
                                        // In this branch each allowed value in the error text is
                                        // followed by a newline, instead of the values being
                                        // separated by commas.
                                        allowed += (string)attribute.y.c(allowedIndex) + "\n";

                                        if (value.Equals((string)attribute.y.c(allowedIndex)))
                                        {
                                            break;
                                        }
                                    }

                                    if (allowedIndex == attribute.y.V())
                                    {
                                        throw ErrorHelper.e("rsb:info_check", "The operation {0} expects one of the following as a value for the attribute {1}. The eligible values are: {2}.", this.GetDisplayName(), attribute.d, allowed);
                                    }
                                }
                            }
                        }

                        item.St(name, values);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the item for a call from the input attributes only, using the scope in
        /// context.bmi.c so ApplyInputs can resolve global sources. It then fills the header's
        /// operation name, title, description, link and treatas, and declares the namespaces on the
        /// response node. It returns the item; the response node is only changed, not returned.
        /// </summary>
        public InfoNode BuildInfoItem(InfoNode request, RequestContext2 context)
        {
            InfoNode responseNode = context.y();
            InfoNode header = context.c();

            string scope = context.bmi.c;
            InfoNode item = new InfoNode("info_item");

            ApplyInputs(item, request, scope);

            // _opname is always the display name, even when rss:title below uses Title.
            header.St("_opname", this.GetDisplayName());

            if (this.Title.Length > 0)
            {
                header.SJ("rss:title", Title);
            }
            else
            {
                header.SJ("rss:title", this.GetDisplayName());
            }

            header.SJ("rss:description", this.Description);

            if (header.D("rss:link") == 0)
            {
                if (this.Link.Length > 0)
                {
                    header.SJ("rss:link", this.Link);
                }
                else
                {
                    string link = Helpers.c() + "?@html";
                    
                    if (link.Length > 0)
                    {
                        header.SJ("rss:link", link);
                    }
                }
            }

            // rss:treatas is added only when the header does not have it yet and TreatAs has been
            // set.
            if ((header.D("rss:treatas") == 0) && (TreatAs != null))
            {
                header.SJ("rss:treatas", TreatAs);
            }

            // Every prefix is declared on the response node with its URI. The first is also passed
            // to responseNode.T and stored in Label, which GetName returns.
            for (int index = 0; index < NamespacePrefixes.V(); index++)
            {
                string prefix = (string)NamespacePrefixes.c(index);
                string uri = (string)NamespaceUris.c(index);

                responseNode.Sf(prefix, uri);

                if (index == 0)
                {
                    responseNode.T(prefix);
                    this.Label = prefix;
                }
            }

            InfoNode result = item;

            return result;
        }

        /// <summary>
        /// Writes the operation's metadata into node as parallel lists, where position k in each
        /// list describes the same attribute. Without data attributes it writes the namespace,
        /// input and output lists; with any, it writes only the attr lists.
        /// </summary>
        public void WriteOperationAttributes(InfoNode node)
        {
            node.St("info:operation", this.OperationName);
            node.St("info:operation@title", this.Title);
            node.St("info:operation@description", this.Description);
            node.St("info:operation@methods", this.Methods);

            if (this.DataAttributes.V() == 0)
            {
                MessageList prefixes = new MessageList();
                MessageList uris = new MessageList();

                for (int index = 0; index < this.NamespacePrefixes.V(); index++)
                {
                    string prefix = (string)this.NamespacePrefixes.c(index);
                    string uri = (string)this.NamespaceUris.c(index);

                    prefixes.Add(prefix);
                    uris.Add(uri);
                }

                node.St("info:prefix", prefixes);
                node.St("info:prefix@ns", uris);

                MessageList names = new MessageList();
                MessageList descriptions = new MessageList();
                MessageList defaults = new MessageList();
                MessageList sources = new MessageList();
                MessageList styles = new MessageList();
                MessageList groups = new MessageList();
                MessageList types = new MessageList();
                MessageList others = new MessageList();
                MessageList aliases = new MessageList();
                MessageList keys = new MessageList();
                MessageList requiredFlags = new MessageList();
                MessageList nullDefaults = new MessageList();

                for (int index = 0; index < this.InputAttributes.V(); index++)
                {
                    AttributeDef attribute = (AttributeDef)this.InputAttributes.c(index);

                    names.Add(attribute.d);
                    descriptions.Add(attribute.W);

                    // A null e is written as an empty default with nulldefault true, so a reader
                    // can tell a missing default from an empty one.
                    if (attribute.e == null)
                    {
                        defaults.Add("");
                        nullDefaults.Add("true");
                    }
                    else
                    {
                        defaults.Add(attribute.e);
                        nullDefaults.Add("false");
                    }

                    sources.Add(attribute.j);
                    styles.Add(attribute.R);
                    groups.Add(attribute.U);
                    types.Add(attribute.q);
                    others.Add(attribute.o);
                    aliases.Add(attribute.f);
                    // key uses lower-case true or false, while required is concatenated from the
                    // bool and so reads True or False.
                    keys.Add(((attribute.l) ? "true" : "false"));
                    requiredFlags.Add((attribute.i) + "");
                }

                node.St("info:input@name", names);
                node.St("info:input@description", descriptions);
                node.St("info:input@default", defaults);
                node.St("info:input@nulldefault", nullDefaults);
                node.St("info:input@source", sources);
                node.St("info:input@style", styles);
                node.St("info:input@group", groups);
                node.St("info:input@ds:type", types);
                node.St("info:input@other", others);
                node.St("info:input@alias", aliases);
                node.St("info:input@key", keys);
                node.St("info:input@required", requiredFlags);

                // names, types, descriptions, others and aliases are set to new lists before the
                // output pass rather than cleared, since the earlier lists were already passed to
                // node.St.
                names = new MessageList();
                types = new MessageList();
                descriptions = new MessageList();
                others = new MessageList();
                aliases = new MessageList();

                for (int index = 0; index < this.OutputAttributes.V(); index++)
                {
                    AttributeDef attribute = (AttributeDef)this.OutputAttributes.c(index);

                    names.Add(attribute.d);
                    descriptions.Add(attribute.W);
                    types.Add(attribute.q);
                    others.Add(attribute.o);
                    aliases.Add(attribute.f);
                }

                node.St("info:output", names);
                node.St("info:output@description", descriptions);
                node.St("info:output@datatype", types);
                node.St("info:output@other", others);
                node.St("info:output@alias", aliases);
            }
            else
            {
                MessageList names = new MessageList();
                MessageList descriptions = new MessageList();
                MessageList styles = new MessageList();
                MessageList types = new MessageList();
                MessageList others = new MessageList();
                MessageList aliases = new MessageList();
                MessageList keys = new MessageList();
                MessageList readOnlyFlags = new MessageList();

                for (int index = 0; index < this.DataAttributes.V(); index++)
                {
                    AttributeDef attribute = (AttributeDef)this.DataAttributes.c(index);

                    names.Add(attribute.d);
                    descriptions.Add(attribute.W);
                    styles.Add(attribute.R);
                    types.Add(attribute.q);
                    others.Add(attribute.o);
                    aliases.Add(attribute.f);
                    keys.Add(((attribute.l) ? "true" : "false"));
                    readOnlyFlags.Add(((attribute.H) ? "true" : "false"));
                }

                node.St("info:attr@name", names);
                node.St("info:attr@description", descriptions);
                node.St("info:attr@style", styles);
                node.St("info:attr@xs:type", types);
                node.St("info:attr@other", others);
                node.St("info:attr@alias", aliases);
                node.St("info:attr@key", keys);
                node.St("info:attr@readonly", readOnlyFlags);
            }
        }

        /// <summary>
        /// Values for OutputMode as WriteResponse uses them. ModeSummary (0) emits a summary entry
        /// plus data, inputs, namespaces and outputs; 1 emits data and inputs; ModeOutputs (2)
        /// emits data and outputs; ModeNamespaces (3) emits data and namespaces. ModeFull shares
        /// the value 1. Namespaces and outputs appear only when there are no data attributes.
        /// </summary>
        public static int ModeSummary = 0;
        public static int ModeInputs = 1;
        public static int ModeFull = 1;
        public static int ModeNamespaces = 3;
        public static int ModeOutputs = 2;
        /// <summary>
        /// Sentences shown in the WriteResponse listing when UseDefaultMessage is set, joined there
        /// with single spaces.
        /// </summary>
        private static string[] DefaultMessages = new string[] {"This service does not define any meta-information (see the keyword " + "rsb:info in RSBScript guide)."
                                                , "Please encourage the administrator of this service to describe the API of this service."
                                                , "Simple meta-information not only clarifies the usage but also facilitates " +
                                                "calling the service using software tools."
                                                };

        /// <summary>
        /// Builds an info XML document with title, methods and description on the root element.
        /// Without data attributes it lists ns, input and output elements; with any, only attr
        /// elements. Optional attributes such as default, source, style or alias are written only
        /// when Helpers.F is false for them, key only when it is true, and values as a comma-joined
        /// list.
        /// </summary>
        public string BuildInfoXml()
        {
            string xml = "";

            xml = "<info xmlns:rsb=\"http://www.ops.example/ns?RsbOps/v2/\" ";
            xml += "xmlns:xs=\"http://www.w3.org/2001/XMLSchema-instance\" ";
            xml = xml + "title=\"" + Title + "\"";
            xml = xml + " methods=\"" + this.Methods + "\"";
            xml = xml + " description=\"" + this.GetDescription() + "\">";
            xml += "\n";

            // Uses the same switch as BuildUsageText and WriteOperationAttributes: namespaces,
            // inputs and outputs appear only when DataAttributes.V() is zero.
            if (this.DataAttributes.V() == 0)
            {
                for (int index = 0; index < this.NamespacePrefixes.V(); index++)
                {
                    string prefix = (string)this.NamespacePrefixes.c(index);
                    string uri = (string)this.NamespaceUris.c(index);

                    xml = xml + "<ns prefix=\"" + prefix + "\" name=\"" + uri + "\"/>\n";
                }

                for (int index = 0; index < this.InputAttributes.V(); index++)
                {
                    AttributeDef input = (AttributeDef)this.InputAttributes.c(index);

                    xml = xml + "<input name=\"" + input.d + "\" ";
                    xml = xml + "description=\"" + Helpers.s(input.W) + "\" ";

                    bool empty = Helpers.F(input.e);
                    if (!empty)
                    {
                        xml = xml + "default=\"" + Helpers.s(input.e) + "\" ";
                    }

                    empty = Helpers.F(input.j);
                    if (!empty)
                    {
                        xml = xml + "source=\"" + input.j + "\" ";
                    }

                    empty = Helpers.F(input.R);
                    if (!empty)
                    {
                        xml = xml + "style=\"" + input.R + "\" ";
                    }

                    empty = Helpers.F(input.U);
                    if (!empty)
                    {
                        xml = xml + "group=\"" + input.U + "\" ";
                    }

                    empty = Helpers.F(input.q);
                    if (!empty)
                    {
                        xml = xml + "xs:type=\"" + input.q + "\" ";
                    }

                    empty = Helpers.F(input.o);
                    if (!empty)
                    {
                        xml = xml + "other=\"" + input.o + "\" ";
                    }

                    empty = Helpers.F(input.f);
                    if (!empty)
                    {
                        xml = xml + "alias=\"" + input.f + "\" ";
                    }

                    if (input.l)
                    {
                        xml = xml + "key=\"true\" ";
                    }

                    // values joins the entries of y with bare commas and no spaces, matching the
                    // comma split that AddRecord applies when reading a values entry.
                    if ((input.y != null) && (input.y.V() > 0))
                    {
                        xml = xml + "values=\"";

                        for (int valueIndex = 0; valueIndex < input.y.V(); valueIndex++)
                        {
                            if (valueIndex > 0)
                            {
                                xml += ",";
                            }
                            
                            xml += (string)input.y.c(valueIndex);
                        }
                        
                        xml += "\" ";
                    }

                    // required is always present and comes from the bool's text, so it reads True
                    // or False.
                    xml = xml + "required=\"" + input.i + "\" ";
                    xml += "/>\n";
                }

                for (int index = 0; index < this.OutputAttributes.V(); index++)
                {
                    AttributeDef output = (AttributeDef)this.OutputAttributes.c(index);

                    xml = xml + "<output name=\"" + output.d + "\" ";

                    bool empty = Helpers.F(output.q);
                    if (!empty)
                    {
                        xml = xml + "xs:type=\"" + output.q + "\" ";
                    }

                    empty = Helpers.F(output.o);
                    if (!empty)
                    {
                        xml = xml + "other=\"" + output.o + "\" ";
                    }

                    empty = Helpers.F(output.f);
                    if (!empty)
                    {
                        xml = xml + "alias=\"" + output.f + "\" ";
                    }

                    // Each output element ends with description, which is written even when W is
                    // empty or null.
                    xml = xml + "description=\"" + output.W + "\"/>\n";
                }
            }
            else
            {
                for (int index = 0; index < this.DataAttributes.V(); index++)
                {
                    AttributeDef attribute = (AttributeDef)this.DataAttributes.c(index);

                    // In data mode, name, description and each allowed value go through Helpers.s
                    // before being placed in the attribute text.
                    xml = xml + "<attr name=\"" + Helpers.s(attribute.d) + "\" ";
                    xml = xml + "description=\"" + Helpers.s(attribute.W) + "\" ";

                    bool empty = Helpers.F(attribute.R);
                    if (!empty)
                    {
                        xml = xml + "style=\"" + attribute.R + "\" ";
                    }

                    empty = Helpers.F(attribute.q);
                    if (!empty)
                    {
                        xml = xml + "xs:type=\"" + attribute.q + "\" ";
                    }

                    empty = Helpers.F(attribute.C);
                    if (!empty)
                    {
                        xml = xml + "columnsize=\"" + attribute.C + "\" ";
                    }

                    empty = Helpers.F(attribute.o);
                    if (!empty)
                    {
                        xml = xml + "other=\"" + attribute.o + "\" ";
                    }

                    empty = Helpers.F(attribute.f);
                    if (!empty)
                    {
                        xml = xml + "alias=\"" + attribute.f + "\" ";
                    }

                    if (attribute.l)
                    {
                        xml = xml + "key=\"true\" ";
                    }

                    if ((attribute.y != null) && (attribute.y.V() > 0))
                    {
                        xml = xml + "values=\"";

                        for (int valueIndex = 0; valueIndex < attribute.y.V(); valueIndex++)
                        {
                            if (valueIndex > 0)
                            {
                                xml = xml + ",";
                            }

                            xml = xml + Helpers.s((string)attribute.y.c(valueIndex));
                        }
                        
                        xml = xml + "\" ";
                    }

                    xml += "/>\n";
                }
            }

            xml = xml + "</info>";

            string result = xml;

            return result;
        }

        /// <summary>
        /// Ignores null or empty input, so the earlier Methods value, or the initial empty string,
        /// is kept.
        /// </summary>
        public void SetMethods(string methods)
        {
            bool empty = (methods == null) || (methods.Equals(""));

            if (!empty)
            {
                this.Methods = methods;
            }
        }
    }
}
