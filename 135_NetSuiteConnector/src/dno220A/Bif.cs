/*
 * Turns an XML document into output rows as it streams through a KJa parser that this class
 * registers itself with; the parser calls B as each element opens, ln with its text and m as it
 * closes. B and m keep a slash-joined element path and a lowercase twin; a listed row path starts
 * a new BRp row, and elements under a matched field path grow a tree of BRp children under that
 * row. A finished row is written only at the next element start or when E or the finishing j()
 * runs, through OutputRow, which sends columns, XML aggregates and paging values to base.Y. Paging
 * counts, the search id and status messages come from fixed paths, and a recorded error halts most
 * work until it is rethrown at the end.
 */
using System;

namespace dno220A
{
    /// <summary>
    /// All parse state lives in fields, so an instance serves one parse at a time; E and j(paths,
    /// …) recreate the parser and the row list but keep path, lowerPath, the paging counters,
    /// rowCount and error from earlier runs.
    /// </summary>
    internal class Bif : BRN, Ka
    {


        #region match XML parser

        /// <summary>
        /// Created anew by each E or j(paths, …) call; P feeds data into it.
        /// </summary>
        private KJa parser;
        /// <summary>
        /// The row that receives new children and attributes is the one returned by rows.M(); B
        /// adds a new entry each time a row path opens.
        /// </summary>
        private UGl<BRp> rows = null;
        /// <summary>
        /// Entries are matched against lowerPath, so they must be lowercase and start with '/',
        /// like "/envelope/body/x".
        /// </summary>
        private UGl<string> fieldPaths = new UGl<string>();
        /// <summary>
        /// A start or end tag whose lowercase path is listed here is handled as part of a status
        /// block, as is any path ending in "/status/statusdetail".
        /// </summary>
        private UGl<string> statusPaths = new UGl<string>();
        /// <summary>
        /// Filled by Id with lowercased names; every lookup lowercases the name it tests before
        /// calling Contains.
        /// </summary>
        private UGl<string> aggregateColumns = new UGl<string>();
        /// <summary>
        /// When still empty at the start of E or j(paths, …) it takes the field paths, so each
        /// field element then also counts as a row.
        /// </summary>
        private UGl<string> rowPaths = new UGl<string>();
        private UGl<BRp> statusMessages = new UGl<BRp>();
        /// <summary>
        /// Null means field elements are accepted without looking at their attributes.
        /// </summary>
        private UEM<string, string> attributeFilters = null;
        /// <summary>
        /// Reset to null when a new row opens; with typedXml set it is filled from the first
        /// attribute value that BMq.C accepts, and OutputRow and OutputRecord pass it on through
        /// BMq.V.
        /// </summary>
        private BND currentType = null;
        /// <summary>
        /// Collects text from ln; reset with P(0) at the end of every closing tag.
        /// </summary>
        private Uvf textBuffer = new Uvf();

        /// <summary>
        /// Set through IU and compared with lowerPath, so it must be a full lowercase path.
        /// </summary>
        private string successPath = "";
        private string currentValue = "";
        /// <summary>
        /// Grows by "/" plus each element's local name in B and loses its last segment in m, e.g.
        /// "" then "/Envelope" then "/Envelope/Body".
        /// </summary>
        private string path = "";
        private string lowerPath = "";
        /// <summary>
        /// lowerPath of the element that started the current field; inField is cleared once the
        /// closing path no longer starts with it.
        /// </summary>
        private string fieldPath = "";
        private string searchId = "";
        /// <summary>
        /// Element names are appended directly to this value and the result is compared with
        /// lowerPath, so a replacement set through T needs lowercase text and a trailing '/'.
        /// </summary>
        private string searchResultPath = "/envelope/body/searchresponse/searchresult/";

        /// <summary>
        /// Used by WriteNestedXml only for tags written while columnPath has no '_'.
        /// </summary>
        private string columnPrefix = "";
        /// <summary>
        /// Name of a row child whose items each become a separate record in OutputRow; it is
        /// compared case-sensitively with the child's K.
        /// </summary>
        private string listElement = "";
        private string aggregatePostfix = "Aggregate"; // appended to the names of elements returned as aggregate columns

        /// <summary>
        /// First exception caught during output, or the status error built in m; while set, B, m,
        /// ln, OutputRow and SetValue skip their work, and E or j() rethrows it.
        /// </summary>
        private System.Exception error = null;
        private bool typedXml = false;
        private bool errorsAsColumns = false;
        /// <summary>
        /// Set in m when a row path closes; the row is written at the next B call or at the end of
        /// E or j().
        /// </summary>
        private bool rowComplete = false;
        private bool outputEnabled = false;
        private bool responseXmlOnly = false;
        private string operationId = "";
        private bool inField = false;
        private bool warningsAsErrors = false;
        private bool keepOriginalNames = false;
        private bool includeSearchId = true;
        private bool omitPrefixes = false;
        /// <summary>
        /// These four are read from the search result block; pageIndex is used as 1-based, e.g.
        /// pageSize 100 and pageIndex 3 put 200 rows ahead of this page.
        /// </summary>
        private int totalRecords = 0;
        private int pageSize = 0;
        private int totalPages = 0;
        private int pageIndex = 0;
        private int rowCount = 0;
        /// <summary>
        /// Zero means no row limit.
        /// </summary>
        private int maxRows = 0;



        /// <summary>
        /// Reads the connection options once; each option is applied only when the ap.uW check on
        /// its text fails, so the field defaults stand otherwise.
        /// </summary>
        public Bif(UJv connection)
        {
            base.Y = connection;
            base.Y.cz().ck(true);

            // The shared key index is handed on only when the connection holds one.
            bool skip = connection.JH("sharedkeyindex") == null;
            if (!skip)
            {
                base.Y.cz().cl((UGq)connection.JH("sharedkeyindex"));
            }

            skip = ap.uW(connection.Jt("countwarningsaserrors"));
            if (!skip) {
                this.warningsAsErrors = ap.Ic(connection.Jt("countwarningsaserrors"), false);
            }
            skip = ap.uW(connection.Jt("useWsdlOperationResponsePostfix"));
            if (!skip) {
                // The current value of omitPrefixes is given as the fallback, so a text that ap.Ic
                // cannot read leaves it unchanged.
                omitPrefixes = ap.Ic(connection.Jt("useWsdlOperationResponsePostfix"), omitPrefixes);
            }

            // Reads the aggregate postfix option from connection.ca().
            IA(connection.ca());
        }

        /// <summary>
        /// Parses a whole document with no attribute filters and with output on.
        /// </summary>
        public void E(string content, UGl<string> paths)
        {
            this.E(content, paths, null, true);
        }

        /// <summary>
        /// Prepares a streamed parse: call this first, then P for each chunk, then j() to flush the
        /// last row and raise any error.
        /// </summary>
        public void j(UGl<string> paths, UEM<string, string> filters, bool output)
        {
            parser = new KJa();
            parser.X(this);

            rows = new UGl<BRp>();

            outputEnabled = output;
            fieldPaths = paths;
            // Keeps row paths set earlier through A; only an empty list is replaced.
            bool hasRowPaths = !(this.rowPaths.E() == 0);
            if (!hasRowPaths)
            {
                this.rowPaths = fieldPaths;
            }
            attributeFilters = filters;

            parser.X(this);
            parser.i(false);
            parser.M(false);
            parser.Xc("CacheContent=False");
        }

        /// <summary>
        /// Requires j(paths, …) to have run first, since parser is created there.
        /// </summary>
        public void P(char[] buffer, int offset, int length)
        {
            parser.U(buffer, offset, length);

        }

        /// <summary>
        /// Ends a streamed parse: writes a pending row, rethrows a stored error, and on an empty
        /// first page of a multi-page search hands a page object to the page provider.
        /// </summary>
        public void j()
        {
            bool skip = !rowComplete;
            if (!skip)
            {
                // Reduces to skipping when maxRows is set and not above the rows already passed;
                // e.g. maxRows 150, pageSize 100, pageIndex 2, rowCount 50 gives 100 + 50 = 150,
                // so the row is not written, yet rowCount still rises.
                skip = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
                if (!skip)
                {
                    this.OutputRow(rows.M());
                }
                rowCount++;
            }

            skip = error == null;
            if (!skip)
            {
                // A To error is thrown unchanged; any other error is wrapped in a To with code
                // "500".
                skip = !(error is To);
                if (!skip)
                {
                    throw (To)error;
                }
                throw new To("500", ap.bd(error));
            }

            // Acts only when no row was counted, the response is not kept as raw XML, this is page
            // 1 of more than one page and a search id was read.
            skip = rowCount != 0 || responseXmlOnly || pageIndex != 1 || totalPages <= 1 || ap.uW(this.searchId);
            if (!skip)
            {
                // The page object carries totalPages and the search id and is stored under
                // "pageobj" before pageProvider.lu("2") is called.
                yyC pageProvider = (yyC)base.Y.JH("pageprovider");
                BiT page = new BiT();
                page.dls = totalPages;
                page.R = this.searchId;
                yXN stateStore = (yXN)base.Y.JH("statestore");
                stateStore.mu("pageobj", page);
                pageProvider.lu("2");
            }

        }

        /// <summary>
        /// Same setup as j(paths, …), but the whole content goes to parser.XS at once, followed by
        /// the same flush and error steps as j() without the page-provider request.
        /// </summary>
        public void E(string content, UGl<string> paths, UEM<string, string> filters, bool output)
        {
            parser = new KJa();
            parser.X(this);

            rows = new UGl<BRp>();

            outputEnabled = output;
            fieldPaths = paths;
            bool skip = !(this.rowPaths.E() == 0);
            if (!skip)
            {
                this.rowPaths = fieldPaths;
            }
            attributeFilters = filters;

            parser.X(this);
            parser.i(false);
            parser.M(false);
            parser.Xc("CacheContent=False");
            parser.XS(content);

            skip = !rowComplete;
            if (!skip)
            {
                skip = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
                if (!skip)
                {
                    this.OutputRow(rows.M());
                }
                rowCount++;
            }

            skip = error == null;
            if (!skip)
            {
                skip = !(error is To);
                if (!skip)
                {
                    throw (To)error;
                }
                throw new To("500", ap.bd(error));
            }

        }

        /// <summary>
        /// Writes the values needed to fetch the next page, but only while pages remain and the row
        /// limit has not been reached; the operation id is written whenever one was read.
        /// </summary>
        private void SetPagingInfo()
        {
            // Skips when any paging count is zero, or when the search id is wanted but ap.uW holds
            // for it; the second half reduces to includeSearchId together with that check.
            bool skip = totalRecords == 0 || pageSize == 0 || totalPages == 0 || pageIndex == 0 || (!includeSearchId || ap.uW(this.searchId)) && includeSearchId;
            if (!skip)
            {
                // The plain case applies when no limit caps the results and pages remain; e.g.
                // totalPages 5, pageIndex 2 writes pageIndex 3 and totalPages 5.
                skip = maxRows > 0 && maxRows <= totalRecords || !(totalPages > pageIndex);
                if (!skip)
                {
                    skip = !includeSearchId;
                    if (!skip)
                    {
                        base.Y.ne("searchId", this.searchId);
                    }
                    // The value written is pageIndex plus one, e.g. "3" after reading page 2.
                    base.Y.ne("pageIndex", string.Concat(pageIndex + 1));
                    base.Y.ne("totalPages", string.Concat(totalPages));
                }
                else
                {
                    // With a limit, the next page is offered only while the limit passes the rows
                    // read so far; e.g. maxRows 250, totalRecords 1000, pageSize 100: page 2 gives
                    // 250 > 200 and writes pageIndex 3, while page 3 gives 250 > 300, false, and
                    // writes nothing.
                    skip = maxRows > totalRecords || !(maxRows > pageIndex * pageSize);
                    if (!skip)
                    {
                        skip = !includeSearchId;
                        if (!skip)
                        {
                            base.Y.ne("searchId", this.searchId);
                        }
                        base.Y.ne("pageIndex", string.Concat(pageIndex + 1));
                        base.Y.ne("totalPages", string.Concat(totalPages));
                    }
                }
            }

            skip = ap.uW(operationId);
            if (!skip)
            {
                base.Y.ne("operationid", operationId);
            }
        }

        #endregion


        #region IKeyValueMatcher implementation

        /// <summary>
        /// These parser callbacks are left empty; only B, m and ln take part in building rows.
        /// </summary>
        public void lt(string element)
        {
        }

        public void le(string element)
        {
        }

        public void J(int code, string message)
        {
        }

        public void ll(string element, string[] values)
        {
        }

        public void lp(string element)
        {
        }

        public void lO(string element)
        {
        }

        public void lI(string element)
        {
        }

        public void lx(string element, string value)
        {
        }

        public void lm(string element, string value)
        {
        }

        /// <summary>
        /// Start-of-element handler: writes the previous row if it is finished, extends the paths,
        /// opens rows, matches field elements, records attributes and starts status messages.
        /// </summary>
        public void B(string key, string value, string element, bool isReturnValue)
        {
            BRp node;
            string name;
            bool matched;

            // rowComplete is cleared only here, after the finished row has been written and
            // counted.
            bool skip = !rowComplete;
            if (!skip)
            {
                skip = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
                if (!skip)
                {
                    this.OutputRow(rows.M());
                }
                rowCount++;
                rowComplete = false;
            }

            #region match element / set variables


            // Null marks that the element has not yet been placed in the row tree.
            node = null;

            //if there is a namespace qualifier, chop it off
            name = LocalName(element);

            //append latest element to the current path to the element of interest
            path = path + "/" + name;

            //append latest element to the current lowercase path to the element of interest            
            lowerPath = lowerPath + "/" + name.ToLower();


            //if path to new element is recognized as a row, create a new row object
            skip = !this.rowPaths.Contains(lowerPath);
            // A new row also drops the type found for the previous row.
            if (!skip)
            {
                rows.Add(new BRp());
                currentType = null;
            }

            // While inside a field, nested elements are not matched again, so a nested path that
            // is also a field path adds a child rather than restarting the row.
            skip = inField;
            if (!skip)
            {
                //if path matches element of interest
                skip = !fieldPaths.Contains(lowerPath);
                if (!skip)
                {
                    matched = true;
                    // Each filter's name is looked for among the attributes with UvU.T, and the
                    // first attribute it finds decides; e.g. a filter type="x" against type="y"
                    // fails and the element is ignored. An empty filter map leaves matched true.
                    skip = attributeFilters == null;
                    if (!skip)
                    {
                        //every filter must match an attribute of the element
                        UGi filterNames = attributeFilters.d();
                        while (filterNames.Fq())
                        {
                            string filterName = (string)filterNames.FD();
                            string filterValue = attributeFilters.E(filterName);

                            matched = false;

                            int attributeCount = parser.P();
                            for (int i = 0; i < attributeCount; i++)
                            {
                                string attributeName = parser.b(i);
                                if (UvU.T(filterName, attributeName))
                                {
                                    // Filter values are compared with a case-sensitive string
                                    // Equals.
                                    if (filterValue.Equals(parser.V(i)))
                                    {
                                        matched = true;
                                    }
                                    break;
                                }
                            }

                            if (!matched)
                            {
                                break;
                            }
                        }
                    }

                    // The matched field element takes over the current row node itself, so its
                    // attributes and children land directly on the row.
                    if (matched)
                    {
                        inField = true;

                        //cache the path of the element of interest
                        fieldPath = lowerPath;

                        //the current row takes the element's name
                        node = rows.M();
                        node.K = name;
                        node.L = this.NamespacePrefix(element);
                    }
                }
                else
                {
                    //on the status element, keep the isSuccess attribute on the current row
                    skip = !successPath.Equals(lowerPath);
                    if (!skip)
                    {
                        for (int i = 0; i < parser.P(); i++)
                        {
                            if (parser.b(i).Equals("isSuccess") && rows.M() != null)
                            {
                                rows.M().O.L("issuccess", parser.V(i));
                                break;
                            }
                        }
                    }
                }
            }

            // A nested element inside a field gets a new child under the node found for its parent
            // path.
            skip = !inField;
            if (!skip)
            {
                skip = !(node == null);
                if (!skip)
                {
                    // Each length argument is the path length minus the name and its slash, e.g. 6
                    // - 1 - 1 = 4 for "/a/b/c" with name "c", the length of "/a/b".
                    node = FindNode(UvU.C(lowerPath, 0, lowerPath.Length - name.Length - 1), UvU.C(path, 0, path.Length - name.Length - 1));
                    BRp child = new BRp();
                    child.K = name;
                    child.L = this.NamespacePrefix(element);
                    node.f.Add(child);
                    node = child;
                }

                // Attributes whose parser.Q(i) is "xmlns" are skipped; with keepOriginalNames the
                // Q value is kept in node.u and later written by WriteXml as the attribute's
                // prefix.
                int attributeCount = parser.P();
                skip = attributeCount <= 0;
                if (!skip)
                {
                    //store element attributes as columns
                    for (int i = 0; i < attributeCount; i++)
                    {
                        skip = parser.Q(i).Equals("xmlns");
                        if (!skip)
                        {
                            string attributeName = parser.b(i);
                            string attributeValue = parser.V(i);

                            node.O.L(attributeName, attributeValue);
                            skip = !keepOriginalNames;
                            if (!skip)
                            {
                                node.u.L(attributeName, parser.Q(i));
                            }
                            // Only the first accepted attribute sets the row's type; a value like
                            // "tns:Customer" is passed as "Customer", and one without ':' gives
                            // IndexOf -1 + 1 = 0, i.e. the whole value. Values that throw are
                            // passed over so later attributes still get tried.
                            skip = !typedXml || currentType != null;
                            if (!skip)
                            {
                                try
                                {
                                    currentType = BMq.C(UvU.K(attributeValue, attributeValue.IndexOf(':') + 1), base.Y.Jt("nsversion"), false);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }

            }

            // A status element opening adds a message whose K is its type attribute, "WARN" when
            // the attribute is absent; m fills in its text.
            skip = !(error == null);
            if (!skip)
            {
                skip = !statusPaths.Contains(lowerPath) && !lowerPath.EndsWith("/status/statusdetail") || error != null;
                if (!skip)
                {
                    BRp message = new BRp();
                    string messageType = "WARN";
                    int attributeCount = parser.P();
                    for (int i = 0; i < attributeCount; i++)
                    {
                        if (parser.b(i).Equals("type"))
                        {
                            messageType = parser.V(i);
                            break;
                        }
                    }
                    message.K = messageType;
                    statusMessages.Add(message);
                }
            }
            #endregion
        }

        /// <summary>
        /// End-of-element handler; paging values and field text are read at the closing element's
        /// full path before the paths are shortened, and status handling uses the shortened parent
        /// path.
        /// </summary>
        public void m(string key, string value, string element, bool isReturnValue)
        {
            string name = LocalName(element);
            bool skip;

            if (error == null)
            {
                // Compared with exact lowercase paths; int.Parse throws for empty or non-numeric
                // text and nothing in m catches it.
                if (lowerPath.Equals(searchResultPath + "searchid"))
                {
                    searchId = textBuffer.ToString();
                }
                else if (lowerPath.Equals(searchResultPath + "totalrecords"))
                {
                    totalRecords = int.Parse(textBuffer.ToString());
                }
                else if (lowerPath.Equals(searchResultPath + "pagesize"))
                {
                    pageSize = int.Parse(textBuffer.ToString());
                }
                else if (lowerPath.Equals(searchResultPath + "totalpages"))
                {
                    totalPages = int.Parse(textBuffer.ToString());
                }
                else if (lowerPath.Equals(searchResultPath + "pageindex"))
                {
                    pageIndex = int.Parse(textBuffer.ToString());
                }
                else if (lowerPath.Equals(searchResultPath + "operationid"))
                {
                    operationId = textBuffer.ToString();
                }


                // The text goes to the node at the closing element's own path, guarded by
                // textBuffer.b() > 0.
                if (inField)
                {
                    if (textBuffer != null && textBuffer.b() > 0)
                    {
                        BRp node = FindNode(lowerPath, path);
                        node.t = textBuffer.ToString();
                    }
                }

                // The row is only marked here; writing waits so that elements after the row's
                // closing tag can still run first.
                if (this.rowPaths.Contains(lowerPath))
                {
                    rowComplete = true;
                }

            }

            //chop off a path level from the xml path
            path = UvU.C(path, 0, path.LastIndexOf('/'));
            //do the same for the lowercase path match
            lowerPath = UvU.C(lowerPath, 0, lowerPath.LastIndexOf('/'));



            // Runs at the parent path, so it fires as a child of a status block closes; e.g.
            // closing ".../status/statusdetail/message" leaves lowerPath ending in
            // "/status/statusdetail" with name "message".
            if (error == null)
            {
                skip = !statusPaths.Contains(lowerPath) && !lowerPath.EndsWith("/status/statusdetail") || textBuffer.b() <= 0 || error != null;
                if (!skip)
                {
                    // Without errorsAsColumns the latest message is reused; with it each code or
                    // message becomes a new column node, though a "message" child still takes the
                    // latest message below.
                    BRp message = statusMessages.E() > 0 && !errorsAsColumns ? statusMessages.M() : new BRp();
                    skip = !name.Equals("message");
                    if (!skip)
                    {
                        message = statusMessages.M();
                        message.t = ap.VX(textBuffer.ToString());
                    }

                    skip = !errorsAsColumns;
                    if (!skip)
                    {
                        skip = !name.Equals("message");
                        if (!skip)
                        {
                            message.K = "ErrorMessage";
                            message.t = ap.VX(textBuffer.ToString());
                            BRp row = rows.M();
                            row.f.Add(message);
                        }
                        else
                        {
                            skip = !name.Equals("code");
                            if (!skip)
                            {
                                message.K = "ErrorCode";
                                message.t = ap.VX(textBuffer.ToString());
                                BRp row = rows.M();
                                row.f.Add(message);
                            }
                        }
                    }
                    else
                    {
                        // Raises an error only on a "message" child whose type is "ERROR", or
                        // "WARN" when warningsAsErrors is set; e.g. a WARN with the option off
                        // stays a stored message.
                        skip = !name.Equals("message") || !message.K.Equals("ERROR") && (!this.warningsAsErrors || !message.K.Equals("WARN"));
                        if (!skip)
                        {
                            // From here on the handlers skip their work, and E or j() rethrows
                            // this, wrapped in a To with code "500" unless it is already a To.
                            error = new fG(ap.VX(message.t));
                        }
                    }
                }
            }
            // Reset at every closing tag so text gathered for one element does not carry into the
            // next.
            textBuffer.P(0);



            // The field ends once its own element closes; e.g. fieldPath "/a/b" closing "b" leaves
            // lowerPath "/a", which does not start with "/a/b".
            skip = !inField || lowerPath.StartsWith(fieldPath);
            if (!skip)
            {
                fieldPath = "";
                inField = false;
            }

        }

        /// <summary>
        /// Text is gathered only while no error is stored.
        /// </summary>
        public void ln(string text)
        {
            bool skip = !(error == null);
            if (!skip)
            {
                skip = textBuffer == null;
                if (!skip)
                {
                    textBuffer.cw(text);
                }
            }
        }

        #region helper methods

        /// <summary>
        /// Keeps the part after the first ':', e.g. "ns:Customer" gives "Customer"; names without
        /// ':' are returned as they are.
        /// </summary>
        private string LocalName(string name)
        {
            string result;
            bool unqualified = name.IndexOf(':') == -1;
            if (!unqualified)
            {
                result = UvU.K(name, name.IndexOf(':') + 1);
            }
            else
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Returns the part before the first ':', or "" when there is none.
        /// </summary>
        private string NamespacePrefix(string name)
        {
            string result;
            bool unqualified = name.IndexOf(':') == -1;
            if (!unqualified)
            {
                result =  UvU.C(name, 0, name.IndexOf(':'));
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Finds the node for a path by taking the first field path that is a strict prefix of it,
        /// splitting the rest into steps and walking down from the current row through node.f.M(),
        /// stopping at the first name that differs; e.g. field "/r/rec" and path "/r/rec/addr/city"
        /// give steps "addr" and "city".
        /// </summary>
        private BRp FindNode(string lowerNodePath, string nodePath)
        {
            string[] steps = new string[0];
            int count = fieldPaths.E();
            int i = 0;
            for (; i < count; i++)
            {
                string basePath = fieldPaths.K(i);
                // The prefix test uses the lowercase path while the steps come from the
                // original-case path, which is built in step with it, so the step names keep their
                // case to match child K values.
                bool skip = !lowerNodePath.StartsWith(basePath) || !(basePath.Length < lowerNodePath.Length);
                if (!skip)
                {
                    string relativePath = UvU.K(nodePath, basePath.Length + 1);
                    steps = relativePath.Split(new char[1]
                        {
                            '/'
                        }
                        , StringSplitOptions.RemoveEmptyEntries
                    );
                    break;
                }
            }
            BRp node = null;
            // When no field path matches, steps stays empty and the current row itself is
            // returned.
            bool noRows = rows.E() <= 0;
            if (!noRows)
            {
                node = rows.M();
            }
            i = 0;
            while (i < steps.Length && node.f.E() > 0)
            {
                BRp child = node.f.M();
                bool mismatch = !child.K.Equals(steps[i]);
                if (mismatch)
                {
                    break;
                }
                node = child;
                i++;
            }
            return node;
        }

        /// <summary>
        /// Returns the collected row trees in a UGM created with the row count.
        /// </summary>
        public UGM W()
        {
            UGM result = new UGM(rows.E());
            foreach (BRp row in rows)
            {
                result.Add(row);
            }
            return result;
        }

        #endregion

        #region Preference handlers

        /// <summary>
        /// Replaces the status paths; entries must be lowercase to match lowerPath.
        /// </summary>
        public void W(UGl<string> paths)
        {
            statusPaths = paths;
        }

        /// <summary>
        /// Set this before E or j(paths, …) so the row paths do not fall back to the field paths.
        /// </summary>
        public void A(UGl<string> paths)
        {
            this.rowPaths = paths;
        }

        /// <summary>
        /// When true, status codes and messages become ErrorCode and ErrorMessage columns instead
        /// of raising an error.
        /// </summary>
        public void U(bool value)
        {
            errorsAsColumns = value;
        }

        /// <summary>
        /// When true, each row without a list child is written as one ResponseXML value, and j()
        /// skips the page-provider request.
        /// </summary>
        public void o(bool value)
        {
            responseXmlOnly = value;
        }

        /// <summary>
        /// Zero turns the row limit off.
        /// </summary>
        public void y(int value)
        {
            maxRows = value;
        }

        /// <summary>
        /// Needs lowercase text ending in '/', since element names are appended directly.
        /// </summary>
        public void T(string value)
        {
            searchResultPath = value;
        }

        public void V(string value)
        {
            this.columnPrefix = value;
        }

        /// <summary>
        /// When false, SetPagingInfo neither needs nor writes a search id.
        /// </summary>
        public void G(bool value)
        {
            includeSearchId = value;
        }

        /// <summary>
        /// Besides keeping attribute prefixes, this stops Capitalize from changing names and makes
        /// aggregates use WriteXml.
        /// </summary>
        public void E(bool value)
        {
            keepOriginalNames = value;
        }

        /// <summary>
        /// Turns on type lookup from attribute values and the outer tag and attributes in
        /// ResponseXML output.
        /// </summary>
        public void r(bool value)
        {
            typedXml = value;
        }

        #endregion

        #region XML output

        /// <summary>
        /// Chooses how a finished row is written: one record per item of the list child, one
        /// ResponseXML value, or a single record; exceptions are stored in error for E or j() to
        /// rethrow.
        /// </summary>
        private void OutputRow(BRp row)
        {
            bool skip = (!outputEnabled);
            if (!skip)
            {
                try
                {
                    skip = !(error == null);
                    if (!skip)
                    {
                        int listIndex = -1;

                        // The first child whose K equals listElement exactly is used.
                        skip = ap.uW(listElement);
                        if (!skip)
                        {
                            for (int i = 0; i < row.f.E(); i++)
                            {
                                skip = !row.f.K(i).K.Equals(listElement);
                                if (!skip)
                                {
                                    listIndex = i;
                                    break;
                                }
                            }
                        }

                        skip = listIndex < 0;
                        if (!skip)
                        {
                            BRp list = row.f.K(listIndex);
                            skip = currentType == null;
                            if (!skip)
                            {
                                currentType = BMq.V(currentType, list.K);
                            }
                            // A list child with no items writes nothing, although the caller still
                            // counts the row.
                            for (int i = 0; i < list.f.E(); i++)
                            {
                                this.OutputRecord(row, listIndex, i);
                            }
                        }
                        else
                        {
                            skip = !responseXmlOnly;
                            if (!skip)
                            {
                                Uvf xml = new Uvf();
                                // Tags are written only when typedXml is set, prefixes are left
                                // out and no indentation is added.
                                this.WriteXml(row, xml, "", typedXml, true, false, currentType);
                                this.SetValue("ResponseXML", xml.ToString(), 0);
                                base.Y.ne("totalrecords", string.Concat(totalRecords));
                                this.SetPagingInfo();
                                base.Y.Fx();
                            }
                            else
                            {
                                // A row lacking the list child is dropped, and the decrement
                                // cancels the caller's rowCount++ so it does not count toward
                                // maxRows.
                                skip = ap.uW(listElement);
                                if (!skip)
                                {
                                    rowCount--;
                                }
                                else
                                {
                                    this.OutputRecord(row, -1, -1);
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    error = e;
                }
            }
        }

        /// <summary>
        /// Writes one record: the row's attributes as direct values, each child as an aggregate XML
        /// column or flattened columns, then totals and paging, ending with base.Y.Fx().
        /// </summary>
        private void OutputRecord(BRp row, int listIndex, int itemIndex)
        {
            UGi attributeNames = row.O.d();
            while (attributeNames.Fq())
            {
                string attributeName = (string)attributeNames.FD();
                attributeName = LocalName(attributeName);
                string attributeValue = row.O.E(attributeName);
                // Attribute columns are named "searchRow_" plus the name when ap.IO(row.K,
                // "record") holds, otherwise the row's local name, '_' and the attribute name.
                base.Y.ne((ap.IO(row.K, "record") ? "searchRow_" + attributeName : (LocalName(row.K) + "_" + attributeName)), attributeValue);
            }

            // One index map serves every child of the record, so repeated column names under it
            // receive rising indexes.
            UEM<string, int> indexes = new UEM<string, int>();
            int childCount = row.f.E();
            for (int i = 0; i < childCount; i++)
            {
                BRp child = row.f.K(i);
                // For the list child only the item at itemIndex is written; -1 matches no child.
                if (i == listIndex)
                {
                    child = child.f.K(itemIndex);
                }
                // An aggregate child becomes one XML text column: WriteXml with keepOriginalNames,
                // WriteAggregateXml for "customFieldList", otherwise WriteNestedXml, which may
                // also store nested aggregates.
                if (aggregateColumns.Contains(child.K.ToLower()))
                {
                    Uvf xml = new Uvf();
                    if (keepOriginalNames)
                    {
                        this.WriteXml(child, xml, "            ", typedXml, omitPrefixes, true, currentType != null ? BMq.V(currentType, child.K) : null);
                    }
                    else
                    {
                        if (child.K.Equals("customFieldList"))
                        {
                            this.WriteAggregateXml(child, xml, "", "", new UEM<string, int>(), false);
                        }
                        else
                        {
                            WriteNestedXml(child, xml, "", "", "", new UEM<string, int>(), true, LocalName(child.K));
                        }
                    }
                    this.SetValue(child.K, xml.ToString(), 0);
                }
                else
                {
                    // Items of the list get column names starting with listElement and '_'.
                    this.OutputColumns(child, new UEM<string, string>(), (i == listIndex ? listElement + "_" : ""), indexes);
                    
                }
            }
            base.Y.ne("totalrecords", string.Concat(totalRecords));
            this.SetPagingInfo();
            base.Y.Fx();
        }

        /// <summary>
        /// Serializes a node tree back to XML, narrowing type through BMq.V for each child; with
        /// writeTag false the node's own tag and attributes are left out but its children are still
        /// written.
        /// </summary>
        private void WriteXml(BRp node, Uvf output, string indent, bool writeTag, bool omitPrefix, bool indented, BND type)
        {
            string attributes = "";
            if (node.O.X() > 0 && writeTag)
            {
                UGi attributeNames = node.O.d();
                while (attributeNames.Fq())
                {
                    string attributeName = (string)attributeNames.FD();
                    string attributeValue = node.O.E(attributeName);
                    string attributePrefix = node.u.E(attributeName);
                    // An attribute prefix comes from node.u and is left out when omitPrefix is set
                    // or ap.uW holds for it.
                    attributes = attributes + " " + (omitPrefix || ap.uW(attributePrefix) ? "" : (attributePrefix + ":"))+ attributeName + "=\"" + ap.Vg(attributeValue) + "\"";
                }
            }
            // Only types whose G is "xsd" add a type attribute, written as G:type="O", e.g.
            // xsd:type="string".
            if (type != null && type.G.Equals("xsd"))
            {
                attributes = attributes + " " + (omitPrefix ? "" : (type.G + ":")) + "type=\"" + type.O + "\"";
            }

            string prefix = omitPrefix || ap.uW(node.L) ? "" : node.L + ":";
            if (writeTag)
            {
                string[] openTag = new string[6];
                openTag[0] = (indented ? indent : "");
                openTag[1] = "<";
                openTag[2] = prefix;
                openTag[3] = node.K;
                openTag[4] = attributes;
                openTag[5] = ">";
                output.cw(string.Concat(openTag));
            }

            int childCount = node.f.E();
            if (node.f.E() > 0)
            {
                // Each child starts on a new line and is indented two more spaces, with its tag
                // written whatever writeTag says.
                for (int i = 0; i < childCount; i++)
                {
                    output.cw("\r\n");
                    BRp child = node.f.s(i);
                    this.WriteXml(child, output, "  " + indent, true, omitPrefix, indented, type != null ? BMq.V(type, child.K) : null);
                }
                // The line break before the closing tag depends on indented, while the breaks
                // before children do not.
                if (indented)
                {
                    output.cw("\r\n");
                }
                if (writeTag)
                {
                    string[] closeTag = new string[5];
                    closeTag[0] = (indented ? indent : "");
                    closeTag[1] = "</";
                    closeTag[2] = prefix;
                    closeTag[3] = node.K;
                    closeTag[4] = ">";
                    output.cw(string.Concat(closeTag));
                }
            }
            else if (writeTag)
            {
                // A leaf writes its text just before the closing tag, so it has no separate text
                // step.
                string[] closeTag = new string[5];
                closeTag[0] = (ap.uW(node.t) ? "" : ap.Vg(node.t));
                closeTag[1] = "</";
                closeTag[2] = prefix;
                closeTag[3] = node.K;
                closeTag[4] = ">";
                output.cw(string.Concat(closeTag));
            }
        }

        /// <summary>
        /// Flattens a node into columns named by its capitalized path, e.g. "Addressbook_City",
        /// giving leaves their text plus the attributes inherited from parents and their own
        /// attributes at the index from NextIndex.
        /// </summary>
        private void OutputColumns(BRp node, UEM<string, string> inheritedValues, string prefix, UEM<string, int> indexes)
        {
            string name = Capitalize(LocalName(node.K));
            int index = this.NextIndex(indexes, prefix, name, true);
            prefix += name;
            // The inherited values are cloned so sibling branches do not share changes.
            UEM<string, string> parentValues = (UEM<string, string>)inheritedValues.Clone();
            UEM<string, string> attributeValues = new UEM<string, string>();
            UGi keys = node.O.d();
            while (keys.Fq())
            {
                string key = (string)keys.FD();
                string value = node.O.E(key);
                attributeValues.L(prefix + "_" + LocalName(key), value);
            }
            // Only leaves write values; a parent's own attributes reach output through its leaf
            // children or the rewrite after each nested child.
            if (node.f.E() == 0)
            {
                this.SetValue(prefix, node.t, index);

                keys = parentValues.d();
                while (keys.Fq())
                {
                    string key = (string)keys.FD();
                    string value = parentValues.E(key);
                    this.SetValue(key, value, index);
                }

                keys = attributeValues.d();
                while (keys.Fq())
                {
                    string key = (string)keys.FD();
                    string value = attributeValues.E(key);
                    this.SetValue(key, value, index);
                }
            }
            else
            {
                string lowerPrefix = prefix.ToLower();
                int childCount = node.f.E();
                for (int i = 0; i < childCount; i++)
                {
                    BRp child = node.f.K(i);
                    // Aggregate children are matched by the lowercase full column path, e.g.
                    // "addressbook_city".
                    if (aggregateColumns.Contains(lowerPrefix + "_" + child.K.ToLower()))
                    {
                        Uvf xml = new Uvf();
                        if (keepOriginalNames)
                        {
                            this.WriteXml(child, xml, "            ", typedXml, omitPrefixes, true, currentType != null ? BMq.V(currentType, child.K) : null);
                            this.NextIndex(indexes, prefix, Capitalize(child.K), true);
                        }
                        else
                        {
                            this.WriteAggregateXml(child, xml, "", prefix + "_", indexes, true);
                        }
                        // WriteAggregateXml adds no index entry, so one is created before it is
                        // read for this column.
                        if (!indexes.ContainsKey(prefix + "_" + Capitalize(child.K)))
                        {
                            this.NextIndex(indexes, prefix, Capitalize(child.K), true);
                        }
                        int childIndex = indexes.E(prefix + "_" + Capitalize(child.K));
                        this.SetValue(prefix + "_" + child.K, xml.ToString(), childIndex);
                    }
                    else
                    {
                        this.OutputColumns(child, attributeValues, prefix + "_", indexes);
                        // After a child with its own children, this node's attributes are written
                        // again at this node's index, which NextIndex may have raised meanwhile.
                        if (child.f.E() > 0)
                        {
                            keys = attributeValues.d();
                            while (keys.Fq())
                            {
                                string key = (string)keys.FD();
                                string value = attributeValues.E(key);
                                this.SetValue(key, value, index);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a node as XML with capitalized tag and attribute names, adding aggregatePostfix
        /// to a tag whose column path is an aggregate; e.g. columnPath "" and node
        /// "customFieldList" give "CustomFieldListAggregate" when "customfieldlist" is listed.
        /// </summary>
        private void WriteAggregateXml(BRp node, Uvf output, string indent, string columnPath, UEM<string, int> indexes, bool topLevel)
        {
            string tag = Capitalize(LocalName(node.K));
            columnPath += tag;

            if (aggregateColumns.Contains(columnPath.ToLower()))
            {
                tag += aggregatePostfix;
            }

            UGi attributeNames = node.O.d();
            output.cw(indent + "<" + tag);
            while (attributeNames.Fq())
            {
                string attributeName = (string)attributeNames.FD();
                string attributeValue = node.O.E(attributeName);
                output.cw(" " + Capitalize(attributeName) + "=\"" + ap.Vg(attributeValue) + "\"");
            }
            output.cw(">");

            int childCount = node.f.E();
            if (childCount == 0)
            {
                // A leaf's text is written through ap.Vg only when the ap.uW check on it fails.
                if (!ap.uW(node.t))
                {
                    output.cw(ap.Vg(node.t));
                }
                output.cw("</" + tag + ">");
            }
            else
            {
                for (int i = 0; i < childCount; i++)
                {
                    output.cw("\r\n");
                    BRp child = node.f.K(i);
                    this.WriteAggregateXml(child, output, "  " + indent, columnPath + "_", indexes, false);
                }
                output.cw("\r\n" + indent + "</" + tag + ">");
            }
        }

        /// <summary>
        /// Writes a node as nested XML in column-name form: attributes become elements such as
        /// "Addressbook_City", and tags appear only for "Row", aggregate paths or nodes with text,
        /// with nested aggregates optionally stored as their own columns.
        /// </summary>
        private void WriteNestedXml(BRp node, Uvf output, string indent, string columnPath, string namePrefix, UEM<string, int> indexes, bool extractAggregates, string tagName)
        {
            columnPath += Capitalize(LocalName(node.K));
            // "Row" elements do not lengthen the name prefix, so their children keep the enclosing
            // aggregate's prefix.
            if (!tagName.Equals("Row"))
            {
                namePrefix += Capitalize(LocalName(node.K));
            }

            UGi attributeNames = node.O.d();
            while (attributeNames.Fq())
            {
                string attributeName = (string)attributeNames.FD();
                string attributeValue = node.O.E(attributeName);
                // Attributes for which ap.uW holds are left out.
                if (!ap.uW(attributeValue))
                {
                    output.cw(indent + "<" + namePrefix + "_" + Capitalize(attributeName) + ">" + ap.Vg(attributeValue) + "</" + namePrefix + "_" + Capitalize(attributeName) + ">\r\n");
                }
            }

            bool tagWritten = false;
            if (tagName.Equals("Row") || aggregateColumns.Contains(columnPath.ToLower()) || !ap.uW(node.t))
            {
                // columnPrefix is used only at the top level, where columnPath has no '_', and
                // only when one is set.
                if (columnPath.IndexOf('_') != -1 || ap.uW(this.columnPrefix))
                {
                    output.cw(indent + "<" + Capitalize(tagName) + ">");
                }
                else
                {
                    output.cw(indent + "<" + this.columnPrefix + "_" + Capitalize(tagName) + ">");
                }
                tagWritten = true;
            }
           
            int childCount = node.f.E();
            if (childCount == 0)
            {
                if (tagWritten)
                {
                    if (!ap.uW(node.t))
                    {
                        output.cw(ap.Vg(node.t));
                    }
                    if (columnPath.IndexOf('_') != -1 || ap.uW(this.columnPrefix))
                    {
                        output.cw("</" + Capitalize(tagName) + ">");
                    }
                    else
                    {
                        output.cw("</" + this.columnPrefix + "_" + Capitalize(tagName) + ">");
                    }
                }
            }
            else
            {
                for (int i = 0; i < childCount; i++)
                {
                    // Inside a Row or aggregate without text, each child starts on a new line two
                    // spaces deeper, and the indent is cut back again after the child.
                    if ((tagName.Equals("Row") || aggregateColumns.Contains(columnPath.ToLower())) && ap.uW(node.t)) {
                        output.cw("\r\n");
                        indent += "  ";
                    }
                    BRp child = node.f.K(i);
                    // Only the first call has extractAggregates set; there a nested aggregate is
                    // stored as its own column and also written inline.
                    if (extractAggregates && aggregateColumns.Contains(columnPath.ToLower() + "_" + child.K.ToLower()))
                    {
                        Uvf xml = new Uvf();
                        this.WriteAggregateXml(child, xml, "", columnPath + "_", indexes, true);
                        int childIndex = indexes.E(columnPath + "_" + Capitalize(child.K));
                        this.SetValue(columnPath + "_" + child.K, xml.ToString(), childIndex);
                        this.WriteAggregateXml(child, output, indent, columnPath + "_", indexes, false);
                    }
                    else
                    {
                        // Children of an aggregate are written as "Row" elements with fresh index
                        // maps.
                        if (aggregateColumns.Contains(columnPath.ToLower()))
                        {
                            this.WriteNestedXml(child, output, indent, columnPath + "_", namePrefix, new UEM<string, int>(), false, "Row");
                        }
                        else
                        {
                            if (aggregateColumns.Contains(columnPath.ToLower() + "_" + child.K.ToLower()))
                            {
                                this.WriteAggregateXml(child, output, indent, columnPath + "_", indexes, false);
                            }
                            else
                            {
                                // The child's tag name chains the prefix, e.g. namePrefix
                                // "Addressbook" and child "city" give "Addressbook_City".
                                this.WriteNestedXml(child, output, indent, columnPath + "_", namePrefix + "_", new UEM<string, int>(), false, namePrefix + "_" + Capitalize(LocalName(child.K)));
                            }
                        }
                    }
                    if ((tagName.Equals("Row") || aggregateColumns.Contains(columnPath.ToLower())) && ap.uW(node.t)) { 
                        indent = UvU.C(indent, 0, indent.Length - 2);
                    }
                }

                if ((tagName.Equals("Row") || aggregateColumns.Contains(columnPath.ToLower())) && ap.uW(node.t))
                {
                    if (columnPath.IndexOf('_') != -1 || ap.uW(this.columnPrefix))
                    {
                        output.cw("\r\n" + indent + "</" + Capitalize(tagName) + ">");
                    }
                    else
                    {
                        output.cw("\r\n" + indent + "</" + this.columnPrefix + "_" + Capitalize(tagName) + ">");
                    }
                }
            }
        }

        #endregion

        #region Tag output helper functions

        /// <summary>
        /// Picks the output index for a column: at least the parent's index, and one past the last
        /// index of the same name under that parent; e.g. Addr=0, Addr_City=0 gives 1, stored as
        /// Addr_City and raised on Addr.
        /// </summary>
        private int NextIndex(UEM<string, int> indexes, string parent, string name, bool propagate)
        {
            int index = 0;
            bool skip = parent.Length <= 0;
            if (!skip)
            {
                // A trailing '_' on the parent is dropped, so "Addr_" and "Addr" share keys.
                skip = !(parent[parent.Length - 1] == '_');
                if (!skip)
                {
                    parent = UvU.C(parent, 0, parent.Length - 1);
                }
            }
            skip = !indexes.ContainsKey(parent);
            if (!skip)
            {
                index = indexes.E(parent);
            }
            skip = !indexes.ContainsKey(parent + "_" + name);
            if (!skip)
            {
                int next = indexes.E(parent + "_" + name) + 1;
                skip = next <= index;
                if (!skip)
                {
                    index = next;
                }
            }
            // At the top level only ErrorMessage and ErrorCode count up when they repeat; other
            // names are stored with the index found so far.
            skip = parent.Equals("");
            if (!skip)
            {
                indexes.L(parent + "_" + name, index);
                skip = !propagate;
                if (!skip)
                {
                    this.PropagateIndex(indexes, parent, index);
                }
            }
            else
            {
                skip = !name.Equals("ErrorMessage") && !name.Equals("ErrorCode") || !indexes.ContainsKey(name);
                if (!skip)
                {
                    index = indexes.E(name) + 1;
                    indexes.L(name, index);
                }
                else
                {
                    indexes.L(name, index);
                }
            }
            return index;
        }

        /// <summary>
        /// Raises the stored index of a name, and of the key before its first '_', to at least the
        /// given index; keys not in the map are left out.
        /// </summary>
        private void PropagateIndex(UEM<string, int> indexes, string name, int index)
        {
            bool skip = !indexes.ContainsKey(name);
            if (!skip)
            {
                skip = name.IndexOf('_') <= 0;
                if (!skip)
                {
                    // The length argument is the position of the first '_', so it passes the top
                    // segment at once, e.g. "A" for "A_B_C".
                    this.PropagateIndex(indexes, UvU.C(name, 0, name.IndexOf('_')), index);
                }
                int current = indexes.E(name);
                skip = index <= current;
                if (!skip)
                {
                    indexes.L(name, index);
                }
            }
        }

        #region setting row output

        /// <summary>
        /// Writes a value through base.Y.Bl after ap.VX, using the lowercase local name as the
        /// column; nothing is written while output is off, an error is stored or the value is null,
        /// and exceptions are kept in error.
        /// </summary>
        private void SetValue(string column, string value, int index)
        {
            bool skip = !outputEnabled;
            if (!skip)
            {
                try
                {
                    skip = error != null || value == null;
                    if (!skip)
                    {

                        value = ap.VX(value);

                        column = LocalName(column).ToLower();

                        base.Y.Bl(column, value, index);
                    }
                }
                catch (System.Exception e)
                {
                    error = e;
                }
            }
        }

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Replaces the aggregate list with lowercased copies, since all lookups test lowercase
        /// names.
        /// </summary>
        public void Id(UGl<string> columns)
        {
            aggregateColumns.Clear();
            int count = columns.E();
            int i = 0;
            while (i < count)
            {
                aggregateColumns.Add(columns.K(i).ToLower());   
                i++;
            }
        }

        public void IK(string element)
        {
            listElement = element;
        }

        /// <summary>
        /// Uppercases the first character, e.g. "city" gives "City"; names stay as they are with
        /// keepOriginalNames or when empty.
        /// </summary>
        private string Capitalize(string name)
        {
            bool skip = keepOriginalNames || !(name.Length > 0);
            if (!skip)
            {
                name = UvU.C(name, 0, 1).ToUpper() + UvU.K(name, 1);
            }
            return name;
        }

        /// <summary>
        /// Reads useaggregatepostfix: a true reading sets "Aggregate", a false one "", and when the
        /// ap.uW check holds the current postfix stays.
        /// </summary>
        public void IA(UHE options)
        {
            bool skip = ap.uW(options.JD("useaggregatepostfix"));
            if (!skip)
            {
                skip = !ap.Ic(options.JD("useaggregatepostfix"), true);
                if (!skip)
                {
                    aggregatePostfix = "Aggregate";
                }
                else
                {
                    aggregatePostfix = "";
                }
            }
        }

        /// <summary>
        /// The path must be a full lowercase path, as B compares it with lowerPath.
        /// </summary>
        public void IU(string path) {
            this.successPath = path;
        }
    }

}
