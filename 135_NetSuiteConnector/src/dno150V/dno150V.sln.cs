/*
 * Reads a SOAP search response through element callbacks and turns the elements under configured
 * row paths into trees of pTC nodes, one tree per row. The setters j, r, G, a, S, P, i, O and e
 * fill the path lists and switches that C and the callbacks K, BB and h read, so they belong
 * before C. K tracks the current path, opens rows and copies attributes; BB gathers text; h stores
 * text, paging totals and status messages. A finished row is pushed only when the next element
 * starts or the parse ends, and PushRow and PushRecord then flatten it into "name#index" values
 * through cjt.oo, with aggregated children rendered as XML text. Failures are kept in parseError,
 * which mutes further work, and C throws them once parsing returns.
 */
namespace dno150V {
    using System;
    using System.Windows.Forms;
    using System.Web;
    using System.IO.Compression;

    /// <summary>
    /// C replaces the parser, rows, rowPaths and attributeFilter on each call, but path tracking,
    /// paging totals, rowCount and statusNodes keep whatever values an earlier parse on the same
    /// instance left.
    /// </summary>
    internal class piU : pTv, iO {
        private phz parser;
        /// <summary>
        /// Row trees of the current parse; a new pTC is added whenever an element whose lowercased
        /// path is in pagePaths begins.
        /// </summary>
        private prz<pTC> rows = null;
        /// <summary>
        /// Lowercased absolute paths that start a captured row; K matches them exactly and FindNode
        /// matches them as prefixes, so entries must be lowercase and begin with '/'.
        /// </summary>
        private prz<string> rowPaths = new prz<string>();
        /// <summary>
        /// Lowercased paths of status parent elements; K adds a status node on entering one, and h
        /// handles its message and code children, which it checks against the parent path after
        /// popping.
        /// </summary>
        private prz<string> statusPaths = new prz<string>();
        /// <summary>
        /// Lowercased names joined by '_' whose subtree is emitted as one XML string instead of
        /// separate columns; G fills it.
        /// </summary>
        private prz<string> aggregatePaths = new prz<string>();
        private prz<string> pagePaths = new prz<string>();
        /// <summary>
        /// Status nodes in document order; h attaches message text to the node statusNodes.b()
        /// returns.
        /// </summary>
        private prz<pTC> statusNodes = new prz<pTC>();
        /// <summary>
        /// Attribute name/value pairs that a row element must all carry to start a capture; when it
        /// is null, or has no keys, every row-path element matches.
        /// </summary>
        private plj<string, string> attributeFilter = null;
        private plw elementText = new plw();
        private string elementPath = "";
        private string lowerElementPath = "";
        private string capturePath = "";
        private string searchId = "";
        /// <summary>
        /// Compared with lowerElementPath plus a lowercase child name, so a value set through P
        /// must be lowercase and begin and end with '/'.
        /// </summary>
        private string resultPath = "/envelope/body/searchresponse/searchresult/";
        private string tablePrefix = "";
        private string subTableName = "";
        /// <summary>
        /// WriteAggregate appends this to an element name whose joined path is itself an aggregate
        /// path; k can set it to an empty string.
        /// </summary>
        private string aggregateSuffix = "Aggregate";
        /// <summary>
        /// First failure from a status message or a push; once set, h, BB, PushRow and PushValue
        /// skip their work, and C throws it after parsing.
        /// </summary>
        private Exception parseError = null;
        private bool separateErrors = false;
        /// <summary>
        /// Set by h when a page-path element closes; the row is pushed later, at the start of the
        /// next element or at the end of C, after h has popped the path and ended the capture.
        /// </summary>
        private bool rowEnded = false;
        private bool pushRows = false;
        private bool capturing = false;
        private bool warningsAsErrors = false;
        private bool writeRawXml = false;
        private bool useSearchId = true;
        private int totalRecords = 0;
        private int pageSize = 0;
        private int totalPages = 0;
        private int pageIndex = 0;
        /// <summary>
        /// Counts rows even when maxRows suppresses their push; added to (pageIndex - 1) * pageSize
        /// it gives the row's position across all pages.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// Limit on rows pushed across all pages; 0 means no limit, both for pushing and in
        /// SetNextPage.
        /// </summary>
        private int maxRows = 0;

        public piU(psi provider) {
            cjt = provider;
            // The setting is read with pfz.Y and a default of false only when pfz.Lp returns false
            // for it; otherwise warnings stay non-fatal. k then applies the settings from
            // provider.Bz().
            bool a = pfz.Lp(provider.gh("countwarningsaserrors"));
            if (!a) {
                warningsAsErrors = pfz.Y(provider.gh("countwarningsaserrors"), false);
            }
            k(provider.Bz());
        }

        //  Parse the SOAP envelope
        public void a(string xml, prz<string> paths) {
            // Entry point without an attribute filter and with pushing enabled.
            C(xml, paths, (plj<string, string>)null, true);
        }

        public void C(string xml, prz<string> paths, plj<string, string> filter, bool push) {
            parser = new phz(this, this);
            rows = new prz<pTC>();
            // With push false, PushRow and PushValue do nothing, so rows are only kept for f.
            pushRows = push;

            //  Elements in the pathslist that maps to a row
            this.rowPaths = paths;

            //  Elements in the pagelist that maps to a row
            bool a = pagePaths.N() != 0;
            // When no page paths were set through r (pagePaths.N() is 0), the row paths also mark
            // where rows begin and end.
            if (!a) {
                pagePaths = this.rowPaths;
            }
            attributeFilter = filter;

            parser.V(this);
            parser.ET(false);
            parser.ED(false);
            parser.EV(false);
            parser.EA(xml);
            // A row whose page element closed last has no following start tag to trigger its push
            // in K, so it is pushed here.
            a = !this.rowEnded;
            if (!a) {
                // Same limit as in K: with maxRows 25, pageSize 10 and pageIndex 3, rows 0 to 4 of
                // this page are pushed (25 > 20 through 24) and row 5 is skipped because 25 > 25
                // fails.
                a = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
                if (!a) {
                    this.PushRow(rows.b());
                }
                rowCount++;
            }
            // A stored psz is rethrown unchanged; any other exception is wrapped in a new psz with
            // code "500" and the text pfz.ga gives for it.
            a = parseError == null;
            if (!a) {
                psz serviceError = parseError as psz;
                if (serviceError != null) {
                    throw serviceError;
                }
                throw new psz("500", pfz.ga(parseError));
            }
        }

        /// <summary>
        /// Writes searchId and the next page number through cjt.oo; PushRecord calls this for every
        /// record it pushes, so the values accompany each record.
        /// </summary>
        private void SetNextPage() {
            // Nothing is requested while any paging total is 0 or unread, or when useSearchId is
            // on and pfz.Lp(searchId) is true.
            bool done = this.totalRecords == 0 || pageSize == 0 || totalPages == 0 || pageIndex == 0 || (!useSearchId || pfz.Lp(searchId)) && useSearchId;
            if (!done) {
                // Without a reachable limit (maxRows 0 or above totalRecords), the next page is
                // requested while totalPages > pageIndex.
                done = maxRows != 0 && maxRows <= this.totalRecords || !(totalPages > pageIndex);
                if (!done) {
                    if (useSearchId) {
                        cjt.oo("searchId", searchId);
                    }
                    cjt.oo("pageIndex", string.Concat(pageIndex + 1));
                } else {
                    // Reached when a limit at or below totalRecords exists or no pages remain; the
                    // next page is then requested only if maxRows is at most totalRecords and
                    // beyond pageIndex * pageSize. With maxRows 25 and pageSize 10, page 3 is
                    // requested after page 2 (25 > 20), but nothing after page 3 (25 > 30 fails).
                    done = maxRows > this.totalRecords || !(maxRows > pageIndex * pageSize);
                    if (!done) {
                        if (useSearchId) {
                            cjt.oo("searchId", searchId);
                        }
                        cjt.oo("pageIndex", string.Concat(pageIndex + 1));
                    }
                }
            }
        }

        //  Implemented interfaces
        public void Bg(string value) {
        }

        public void BE(string value) {
        }

        public void tu(int line, string value) {
        }

        public void tt(string name, string[] values) {
        }

        public void Bv(string value) {
        }

        public void BF(string value) {
        }

        public void Bs(string value) {
        }

        public void to(string name, string value) {
        }

        public void tx(string name, string value) {
        }

        //  Called when an element is being begun
        public void K(string uri, string localName, string qualifiedName, bool isEmpty) {
            //  Push the row that ended before this element
            bool a = !this.rowEnded;
            if (!a) {
                // The push is skipped once maxRows rows, counted across earlier pages, have been
                // reached; rowCount still advances.
                a = maxRows > 0 && (maxRows <= 0 || !(maxRows > (pageIndex - 1) * pageSize + rowCount));
                if (!a) {
                    this.PushRow(rows.b());
                }
                rowCount++;
                // Cleared so that the next start tag does not push the same row again.
                this.rowEnded = false;
            }
            pTC node = null;
            string name = LocalName(qualifiedName);
            // Only the local name is appended; lowerElementPath is matched against all the path
            // lists, while elementPath keeps the original case that FindNode follows.
            elementPath = elementPath + "/" + name;
            lowerElementPath = lowerElementPath + "/" + name.ToLower();
            // When page and row paths coincide, the new pTC is added just before the capture below
            // takes rows.b().
            if (pagePaths.Contains(lowerElementPath)) {
                rows.Add(new pTC());
            }
            // A capture starts only when none is active, so a row-path element nested inside a
            // captured row is stored as an ordinary child.
            if (!capturing) {
                if (this.rowPaths.Contains(lowerElementPath)) {
                    bool matched = true;
                    // Every filter key must match: for each key, the first attribute whose name
                    // ple.j pairs with it decides by an exact value comparison, and the first
                    // unmatched key ends the scan.
                    if (attributeFilter != null) {
                        plG keys = attributeFilter.Y();
                        while (keys.gn()) {
                            string key = (string)keys.gp();
                            string expected = attributeFilter.d(key);
                            matched = false;
                            int attributeCount = parser.r().C();
                            for (int i = 0; i < attributeCount; i++) {
                                phC attribute = (phC)parser.r().G(i);
                                //  compare the attribute names and values
                                if (ple.j(key, attribute.b())) {
                                    if (expected.Equals(attribute.O())) {
                                        matched = true;
                                    }
                                    break;
                                }
                            }
                            if (!matched) {
                                break;
                            }
                        }
                    }
                    // The matched element's own name and prefix go onto the node rows.b() returns,
                    // and capturePath marks the subtree that h keeps capturing.
                    if (matched) {
                        //  We have found a usable tag for other rows
                        //  Record the tag source
                        capturing = true;
                        capturePath = lowerElementPath;
                        node = rows.b();
                        node.R = name;
                        node.f = Prefix(qualifiedName);
                    }
                }
            }
            //  Continue constructing rows from the current row
            if (capturing) {
                // Inside a capture, each descendant becomes a new child appended under the node
                // that FindNode reaches from the parent's paths, which are the current paths
                // shortened by the length of '/' plus name.
                if (node == null) {
                    node = this.FindNode(ple.r(lowerElementPath, 0, lowerElementPath.Length - name.Length - 1), ple.r(elementPath, 0, elementPath.Length - name.Length - 1));
                    pTC child = new pTC();
                    child.R = name;
                    child.f = Prefix(qualifiedName);
                    node.s.Add(child);
                    node = child;
                }

                //  For every attribute, add a name,value pair
                int attributeCount = parser.r().C();
                for (int i = 0; i < attributeCount; i++) {
                    phC attribute = (phC)parser.r().G(i);
                    node.b.l(attribute.b(), attribute.O());
                    if (writeRawXml) {
                        node.Q.l(attribute.b(), attribute.X());
                    }
                }
            }
            if (parseError == null) {
                // Status handling runs only while no error is stored; the "type" attribute is
                // matched case-sensitively, and a status without one counts as "WARN".
                if (statusPaths.Contains(lowerElementPath) && parseError == null) {
                    pTC status = new pTC();
                    string type = "WARN";
                    int attributeCount = parser.r().C();
                    for (int i = 0; i < attributeCount; i++) {
                        phC attribute = (phC)parser.r().G(i);
                        if (attribute.b().Equals("type")) {
                            type = attribute.O();
                            break;
                        }
                    }
                    status.R = type;
                    statusNodes.Add(status);
                }
            }
        }

        /// <summary>
        /// Handles an element end: it stores paging values and captured text against the element's
        /// own path, pops the path, handles the message and code children of a status path, and
        /// ends the capture once the path leaves capturePath.
        /// </summary>
        public void h(string uri, string localName, string qualifiedName, bool isEmpty) {
            string name = LocalName(qualifiedName);
            pTC node;
            pTC status;

            if (parseError == null) { //  We are not recovering from an exception
                // Paging values are read from direct children of resultPath; int.Parse throws on
                // text that is not a whole number.
                if (lowerElementPath.Equals(resultPath + "searchid")) {
                    searchId = elementText.ToString();
                }
                else if (lowerElementPath.Equals(resultPath + "totalrecords")) {
                    this.totalRecords = int.Parse(elementText.ToString());
                }
                else if (lowerElementPath.Equals(resultPath + "pagesize")) {
                    pageSize = int.Parse(elementText.ToString());
                }
                else if (lowerElementPath.Equals(resultPath + "totalpages")) {
                    totalPages = int.Parse(elementText.ToString());
                }
                else if (lowerElementPath.Equals(resultPath + "pageindex")) {
                    pageIndex = int.Parse(elementText.ToString());
                }
                // Text is stored before the pop, so FindNode still sees this element's path;
                // elements without text leave U as it was.
                if (capturing) {
                    if (elementText != null && elementText.w() > 0) {
                        node = this.FindNode(lowerElementPath, elementPath);
                        node.U = elementText.ToString();
                    }
                }

                // This only flags the row; the push waits for K or for the end of C.
                if (pagePaths.Contains(lowerElementPath)) {
                    this.rowEnded = true;
                }
            }
            // Both paths are cut at their last '/', mirroring the "/" + name that K appended.
            elementPath = ple.r(elementPath, 0, elementPath.LastIndexOf('/'));
            lowerElementPath = ple.r(lowerElementPath, 0, lowerElementPath.LastIndexOf('/'));

            if (parseError == null) {
                // After the pop, lowerElementPath is the parent, so statusPaths names the status
                // element while name is its message or code child; empty text is ignored.
                if (statusPaths.Contains(lowerElementPath) && elementText.w() > 0 && parseError == null) {
                    status = statusNodes.b();
                    if (name.Equals("message")) {
                        status = statusNodes.b();
                        status.U = pfz.LZ(elementText.ToString());
                    }
                    // With separateErrors, the message (renamed "ErrorMessage") and a new
                    // "ErrorCode" node are appended to the current row instead of failing the
                    // parse, so they come out as columns.
                    if (separateErrors) { //  We are separating these results
                        if (name.Equals("message")) {
                            status.R = "ErrorMessage";
                            node = rows.b();
                            node.s.Add(status);
                        } else if (name.Equals("code")) {
                            pTC code = new pTC();
                            code.R = "ErrorCode";
                            code.U = pfz.LZ(elementText.ToString());
                            node = rows.b();
                            node.s.Add(code);
                        }
                    } else {
                        // Otherwise an ERROR status, or a WARN status when countwarningsaserrors
                        // is on, turns its message into a pfi stored in parseError, which C throws
                        // after parsing.
                        if (name.Equals("message") &&
                            (status.R.Equals("ERROR")
                             || (warningsAsErrors && status.R.Equals("WARN")))) {
                            parseError = new pfi(pfz.LZ(status.U));
                        }
                    }
                }
            }
            elementText.Q(0);

            // Checked after the pop, so closing the captured element itself ends the capture;
            // capturePath is compared as a plain string prefix.
            if (capturing && !lowerElementPath.StartsWith(capturePath)) {
                capturePath = "";
                capturing = false;
            }
        }

        /// <summary>
        /// Text is appended only while no error is stored; h calls elementText.Q(0) after each
        /// element end.
        /// </summary>
        public void BB(string value) {
            bool skip = !(parseError == null);
            if (!skip) {
                skip = elementText == null;
                if (!skip) {
                    elementText.Es(value);
                }
            }
        }

        /// <summary>
        /// For a name containing a colon, ple.S gets the position just past the first colon; a name
        /// without one is returned unchanged. Element and attribute names pass through here before
        /// they become column keys.
        /// </summary>
        private string LocalName(string name) {
            string result;
            bool plain = name.IndexOf(':') == -1;
            if (!plain) {
                result = ple.S(name, name.IndexOf(':') + 1);
            }
            else {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// ple.r is given the position of the first colon; K stores the result in pTC.f so that
        /// WriteXml can write the prefix again.
        /// </summary>
        private string Prefix(string name) {
            string result;
            bool plain = name.IndexOf(':') == -1;
            if (!plain) {
                result = ple.r(name, 0, name.IndexOf(':'));
            }
            else {
                // A name without a colon has no prefix.
                result = "";
            }
            return result;
        }

        //  Find the pTC object tree node to which the given path positions
        private pTC FindNode(string lowerPath, string path) {
            // The first row path that is a proper prefix of lowerPath is cut off the case-kept
            // path, and the remaining segments are followed from rows.b() through the node each
            // s.b() returns, stopping at a childless node or a name mismatch. Row path
            // ".../record" with ".../record/addr/city" gives the parts "addr" and "city". A path
            // under no row path leaves parts empty, so rows.b() itself is returned.
            string[] parts = new string[0];
            int pathCount = this.rowPaths.N();
            for (int i = 0; i < pathCount; i++) {
                string rowPath = this.rowPaths.ER(i);
                if (lowerPath.StartsWith(rowPath) && rowPath.Length < lowerPath.Length) {
                    string rest = ple.S(path, rowPath.Length + 1);
                    parts = rest.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    break;
                }
            }
            pTC node = null;
            if (rows.N() > 0) {
                node = rows.b();
            }
            for (int i = 0; i < parts.Length; i++) {
                if (node.s.N() <= 0) {
                    break;
                }
                pTC last = node.s.b();
                if (!last.R.Equals(parts[i])) {
                    break;
                }
                node = last;
            }
            return node;
        }

        /// <summary>
        /// Copies the row trees into a prq sized by rows.N(); this works after C whether or not
        /// rows were pushed.
        /// </summary>
        public prq f() {
            prq result = new prq(rows.N());
            foreach (pTC row in rows) {
                result.Add(row);
            }
            return result;
        }

        public void j(prz<string> paths) {
            statusPaths = paths;
        }

        /// <summary>
        /// A list set here stops C from using rowPaths, because C does so only when pagePaths.N()
        /// is 0.
        /// </summary>
        public void r(prz<string> paths) {
            pagePaths = paths;
        }

        public void f(bool value) {
            separateErrors = value;
        }

        /// <summary>
        /// 0 turns the limit off in K, C and SetNextPage.
        /// </summary>
        public void S(int value) {
            maxRows = value;
        }

        public void P(string value) {
            resultPath = value;
        }

        /// <summary>
        /// Read only by WriteNested, which puts it and '_' before top-level row tags.
        /// </summary>
        public void i(string value) {
            tablePrefix = value;
        }

        /// <summary>
        /// When false, SetNextPage neither requires nor writes searchId.
        /// </summary>
        public void O(bool value) {
            useSearchId = value;
        }

        /// <summary>
        /// Makes K keep attribute.X() values and makes aggregates render through WriteXml.
        /// </summary>
        public void e(bool value) {
            writeRawXml = value;
        }

        /// <summary>
        /// A sub-table with no entries produces no record at all for that row; exceptions are
        /// caught into parseError.
        /// </summary>
        private void PushRow(pTC row) {
            if (pushRows) {
                try {
                    if (parseError == null) { //  Check for embeded records
                        int subTable = -1;
                        if (!pfz.Lp(subTableName)) { //  We are evaulating the name of a sub-table
                            for (int i = 0; i < row.s.N(); i++) {
                                if (row.s.ER(i).R.Equals(subTableName)) {
                                    subTable = i;
                                    break;
                                }
                            }
                        }
                        // A matching sub-table, at any child position, produces one record per
                        // sub-table entry.
                        if (subTable >= 0) {
                            pTC table = row.s.ER(subTable);
                            for (int i = 0; i < table.s.N(); i++) {
                                PushRecord(row, subTable, i);
                            }
                        }
                        else {
                            PushRecord(row, -1, -1);
                        }
                    }
                }
                catch (Exception ex) {
                    // The exception is stored rather than thrown; later pushes are skipped, and C
                    // throws it after parsing.
                    parseError = ex;
                }
            }
        }

        /// <summary>
        /// Writes one record: row attributes as "&lt;row local name&gt;_&lt;attribute local
        /// name&gt;", then each child as columns or an aggregate string, then totalrecords and the
        /// next-page values, and then calls cjt.go().
        /// </summary>
        private void PushRecord(pTC row, int subTable, int subRow) {
            plG keys = row.b.Y();
            while (keys.gn()) {
                string key = LocalName((string)keys.gp());
                string value = row.b.d(key);
                cjt.oo(LocalName(row.R) + "_" + key, value);
            }
            // One map for all children of the record, so repeated child names get rising #index
            // values across siblings.
            plM indexes = new plM();
            int childCount = row.s.N();
            for (int i = 0; i < childCount; i++) {
                pTC child = row.s.ER(i);
                // For the sub-table child only entry subRow is used, and its columns get
                // subTableName and '_' in front.
                if (i == subTable) {
                    child = child.s.ER(subRow);
                }
                // Top-level children are matched by their lowercased name alone; customFieldList
                // goes to WriteAggregate and other aggregates go to WriteNested, or to WriteXml
                // when writeRawXml is on. The string is pushed with index 1.
                if (aggregatePaths.Contains(child.R.ToLower())) {
                    plw xml = new plw();
                    if (writeRawXml) {
                        this.WriteXml(child, xml, "            ", false);
                    } else if (child.R.Equals("customFieldList")) {
                        WriteAggregate(child, xml, "", "", new plM(), false);
                    } else {
                        WriteNested(child, xml, "", "", "", new plM(), true, LocalName(child.R));
                    }
                    PushValue(child.R, xml.ToString(), 1);
                } else {
                    PushColumns(child, new plM(), i == subTable ? subTableName + "_" : "", indexes);
                }
            }
            // Written after each record's columns, so every record carries the current
            // totalRecords.
            cjt.oo("totalrecords", string.Concat(this.totalRecords));
            SetNextPage();
            cjt.go();
        }

        /// <summary>
        /// Writes a captured subtree again with its recorded prefixes. With writeTag false, as
        /// PushRecord and PushColumns call it, the node's own tag and attributes are left out and
        /// only its children are written, each on a new line two spaces deeper.
        /// </summary>
        private void WriteXml(pTC node, plw output, string indent, bool writeTag) {
            string attributes = "";
            if (!(node.b.Q() <= 0 || !writeTag)) {
                plG keys = node.b.Y();
                while (keys.gn()) {
                    string key = (string)keys.gp();
                    string value = node.b.d(key);
                    string ns = node.Q.d(key);
                    attributes = attributes + " " + (pfz.Lp(ns) ? "" : ns + ":") + key + "=\"" + pfz.LX(value) + "\"";
                }
            }
            // node.f holds the prefix that K recorded; an empty one gives a bare tag.
            string prefix = pfz.Lp(node.f) ? "" : node.f + ":";
            if (writeTag) {
                output.Es(indent + "<" + prefix + node.R + attributes + ">");
            }
            int childCount = node.s.N();
            if (node.s.N() > 0) {
                for (int i = 0; i < childCount; i++) {
                    output.Es("\r\n");
                    this.WriteXml(node.s.Ep(i), output, "  " + indent, true);
                }
                output.Es("\r\n");
                if (writeTag) {
                    output.Es(indent + "</" + prefix + node.R + ">");
                }
            }
            else if (writeTag) {
                // A childless node's text, passed through pfz.LX, sits between its tags on one
                // line.
                output.Es((pfz.Lp(node.U) ? "" : pfz.LX(node.U)) + "</" + prefix + node.R + ">");
            }
        }

        /// <summary>
        /// Turns a subtree into indexed columns named by capitalized local names joined with '_'. A
        /// node's attribute values are passed down and pushed again with each leaf beneath it, at
        /// that leaf's index.
        /// </summary>
        private void PushColumns(pTC node, plM inherited, string prefix, plM indexes) {
            string name = C(LocalName(node.R));
            // propagate true lets a repeated descendant raise the index stored for this node's
            // prefix, so later siblings start at the highest index used.
            int index = NextIndex(indexes, prefix, name, true);
            prefix += name;
            plM inheritedValues = (plM)inherited.Clone();
            plM values = new plM();
            plG keys = node.b.Y();
            while (keys.gn()) {
                string key = (string)keys.gp();
                string value = node.b.d(key);
                values.d(prefix + "_" + LocalName(key), value);
            }
            // A leaf pushes its text under the full prefix, then inherited values, then its own
            // attribute values, all at the same index. A second City under Addressbook pushes
            // "addressbook_city#2".
            if (node.s.N() == 0) {
                PushValue(prefix, node.U, index);
                keys = inheritedValues.i();
                while (keys.gn()) {
                    string key = (string)keys.gp();
                    PushValue(key, (string)inheritedValues.i(key), index);
                }
                keys = values.i();
                while (keys.gn()) {
                    string key = (string)keys.gp();
                    PushValue(key, (string)values.i(key), index);
                }
            }
            else {
                string lowerPrefix = prefix.ToLower();
                int childCount = node.s.N();
                for (int i = 0; i < childCount; i++) {
                    pTC child = node.s.ER(i);
                    // Aggregate children are matched by their joined path; their XML goes out
                    // under prefix_child at the index stored for that child, which WriteAggregate
                    // records itself and the raw branch records through NextIndex.
                    if (aggregatePaths.Contains(lowerPrefix + "_" + child.R.ToLower())) {
                        plw xml = new plw();
                        if (writeRawXml) {
                            this.WriteXml(child, xml, "            ", false);
                            this.NextIndex(indexes, prefix, this.C(child.R), true);
                        } else {
                            WriteAggregate(child, xml, "", prefix + "_", indexes, true);
                        }
                        int childIndex = (int)indexes.i(prefix + "_" + C(child.R));
                        PushValue(prefix + "_" + child.R, xml.ToString(), childIndex);
                    } else {
                        PushColumns(child, values, prefix + "_", indexes);
                        // After a child that has children of its own, this node's attribute values
                        // are pushed again at this node's index.
                        if (child.s.N() > 0) {
                            keys = values.i();
                            while (keys.gn()) {
                                string key = (string)keys.gp();
                                PushValue(key, (string)values.i(key), index);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders a subtree as XML for one aggregate column: tags are capitalized local names,
        /// attribute names pass through C, a node whose joined path is an aggregate path gets
        /// aggregateSuffix, and children go on new lines two spaces deeper. customFieldList from
        /// PushRecord opens as &lt;CustomFieldListAggregate&gt;. NextIndex runs so that PushColumns
        /// can read the index afterwards.
        /// </summary>
        private void WriteAggregate(pTC node, plw output, string indent, string prefix, plM indexes, bool top) {
            string name = C(LocalName(node.R));
            NextIndex(indexes, prefix, name, false);
            prefix += name;
            if (aggregatePaths.Contains(prefix.ToLower())) {
                name += aggregateSuffix;
            }
            plG keys = node.b.Y();
            output.Es(indent + "<" + name);
            while (keys.gn()) {
                string key = (string)keys.gp();
                string value = node.b.d(key);
                output.Es(" " + C(key) + "=\"" + pfz.LX(value) + "\"");
            }
            output.Es(">");
            int childCount = node.s.N();
            if (childCount == 0) {
                if (!pfz.Lp(node.U)) {
                    output.Es(pfz.LX(node.U));
                }
                output.Es("</" + name + ">");
            }
            else {
                for (int i = 0; i < childCount; i++) {
                    output.Es("\r\n");
                    WriteAggregate(node.s.ER(i), output, "  " + indent, prefix + "_", indexes, false);
                }
                output.Es("\r\n" + indent + "</" + name + ">");
            }
        }

        /// <summary>
        /// Renders an aggregate in row form: attributes with values become their own
        /// &lt;tag_Key&gt; elements, and a rowName element is opened when rowName is "Row", the
        /// joined path is an aggregate or the node has text. When rowName is "Row" the tag is left
        /// unchanged, and at the top level, where prefix has no '_', a set tablePrefix goes before
        /// the row tag.
        /// </summary>
        private void WriteNested(pTC node, plw output, string indent, string prefix,
            string tag, plM indexes, bool top, string rowName) {
            NextIndex(indexes, prefix, LocalName(node.R).ToLower(), false);
            prefix += C(LocalName(node.R));
            if (!rowName.Equals("Row")) {
                tag += C(LocalName(node.R));
            }
            plG keys = node.b.Y();
            while (keys.gn()) {
                string key = (string)keys.gp();
                string value = node.b.d(key);
                if (!pfz.Lp(value)) {
                    output.Es(indent + "<" + tag + "_" + C(key) + ">" + pfz.LX(value) + "</" + tag + "_" + C(key) + ">\r\n");
                }
            }
            bool openTag = rowName.Equals("Row") || aggregatePaths.Contains(prefix.ToLower()) || !pfz.Lp(node.U);
            if (openTag) {
                if (prefix.IndexOf('_') != -1 || pfz.Lp(tablePrefix)) {
                    output.Es(indent + "<" + C(rowName) + ">");
                }
                else {
                    output.Es(indent + "<" + tablePrefix + "_" + C(rowName) + ">");
                }
            }
            int childCount = node.s.N();
            if (childCount == 0) {
                if (!pfz.Lp(node.U)) {
                    output.Es(pfz.LX(node.U));
                }
                if (openTag) {
                    if (prefix.IndexOf('_') != -1 || pfz.Lp(tablePrefix)) {
                        output.Es("</" + C(rowName) + ">");
                    }
                    else {
                        output.Es("</" + tablePrefix + "_" + C(rowName) + ">");
                    }
                }
            }
            else {
                // Children are wrapped, each with the indent raised two spaces, only for a "Row"
                // or aggregate node without text; the closing tag below is written only in that
                // case.
                bool wrapRows = (rowName.Equals("Row") || aggregatePaths.Contains(prefix.ToLower())) && pfz.Lp(node.U);
                for (int i = 0; i < childCount; i++) {
                    if (wrapRows) {
                        output.Es("\r\n");
                        indent += "  ";
                    }
                    pTC child = node.s.ER(i);
                    // In the top call, a child whose joined path is an aggregate is both pushed as
                    // its own value, at the index NextIndex gave it, and written inline.
                    if (top && aggregatePaths.Contains(prefix.ToLower() + "_" + child.R.ToLower())) {
                        plw xml = new plw();
                        WriteAggregate(child, xml, "", prefix + "_", indexes, true);
                        int childIndex = (int)indexes.i(prefix + "_" + C(child.R));
                        PushValue(prefix + "_" + child.R, xml.ToString(), childIndex);
                        WriteAggregate(child, output, indent, prefix + "_", indexes, false);
                    }
                    else if (aggregatePaths.Contains(prefix.ToLower())) {
                        // Inside an aggregate, each child becomes a <Row> with a fresh index map
                        // and keeps the parent's tag for its attribute elements.
                        WriteNested(child, output, indent, prefix + "_", tag, new plM(), false, "Row");
                    }
                    else if (aggregatePaths.Contains(prefix.ToLower() + "_" + child.R.ToLower())) {
                        WriteAggregate(child, output, indent, prefix + "_", indexes, false);
                    }
                    else {
                        // Other children extend the tag with '_' and their capitalized local name,
                        // which is also the element name they open.
                        WriteNested(child, output, indent, prefix + "_",
                            tag + "_", new plM(), false, tag + "_" + C(LocalName(child.R)));
                    }
                    if (wrapRows) {
                        indent = ple.r(indent, 0, indent.Length - 2);
                    }
                }
                if (wrapRows) {
                    if (prefix.IndexOf('_') != -1 || pfz.Lp(tablePrefix)) {
                        output.Es("\r\n" + indent + "</" + C(rowName) + ">");
                    }
                    else {
                        output.Es("\r\n" + indent + "</" + tablePrefix + "_" + C(rowName) + ">");
                    }
                }
            }
        }

        /// <summary>
        /// Returns a 1-based index for name under prefix, ignoring a trailing '_': it starts from
        /// the parent's stored index, or 1, and moves past the highest index already stored for
        /// that name. With A at 1, the first B under A gets 1; a second B gets 2 and, with
        /// propagate, raises A to 2, so a later child C of A starts at 2.
        /// </summary>
        private int NextIndex(plM indexes, string prefix, string name, bool propagate) {
            int index = 1;
            if (prefix.Length > 0 && prefix[prefix.Length - 1] == '_') {
                prefix = ple.r(prefix, 0, prefix.Length - 1);
            }
            if (indexes.ContainsKey(prefix)) {
                index = (int)indexes.i(prefix);
            }
            string key = prefix.Equals("") ? name : prefix + "_" + name;
            if (indexes.ContainsKey(key)) {
                int next = (int)indexes.i(key) + 1;
                if (next > index) {
                    index = next;
                }
            }
            if (!prefix.Equals("")) {
                indexes.d(prefix + "_" + name, index);
                if (propagate) {
                    RaiseIndex(indexes, prefix, index);
                }
            }
            else {
                indexes.d(name, index);
            }
            return index;
        }

        /// <summary>
        /// Raises the value for key, and for the segment before its first '_', only where a value
        /// already exists and is lower; for "A_B_C" only "A_B_C" and "A" are checked.
        /// </summary>
        private void RaiseIndex(plM indexes, string key, int index) {
            if (indexes.ContainsKey(key)) {
                if (key.IndexOf('_') > 0) {
                    RaiseIndex(indexes, ple.r(key, 0, key.IndexOf('_')), index);
                }
                int current = (int)indexes.i(key);
                if (index > current) {
                    indexes.d(key, index);
                }
            }
        }

        //  Push the given path/value to the pipeline
        private void PushValue(string name, string value, int index) {
            // Column form: prefix dropped, name lowercased, "#index" appended and the value passed
            // through pfz.LZ; null values are not pushed, and exceptions go to parseError.
            if (pushRows) {
                try {
                    if (parseError == null && value != null) {
                        value = pfz.LZ(value);
                        name = LocalName(name).ToLower();
                        cjt.oo(name + "#" + index, value);
                    }
                }
                catch (Exception ex) {
                    parseError = ex;
                }
            }
        }

        /// <summary>
        /// Stored lowercased because every lookup compares lowercased paths or names.
        /// </summary>
        public void G(prz<string> columns) {
            aggregatePaths.Clear();
            int count = columns.N();
            for (int i = 0; i < count; i++) {
                aggregatePaths.Add(columns.ER(i).ToLower());
            }
        }

        public void a(string name) {
            subTableName = name;
        }

        /// <summary>
        /// Builds tag and column names by upper-casing the first character, so "city" becomes
        /// "City"; an empty string is returned as is.
        /// </summary>
        public string C(string value) {
            string result;
            bool empty = value.Length <= 0;
            if (!empty) {
                value = ple.r(value, 0, 1).ToUpper() + ple.S(value, 1);
            }
            result = value;
            return result;
        }

        /// <summary>
        /// The suffix changes only when pfz.Lp returns false for "useaggregatepostfix": pfz.Y with
        /// a default of true keeps "Aggregate", and otherwise the suffix becomes empty.
        /// </summary>
        public void k(pMz settings) {
            bool a = pfz.Lp(settings.GetAttr("useaggregatepostfix"));
            if (!a) {
                a = !pfz.Y(settings.GetAttr("useaggregatepostfix"), true);
                if (!a) {
                    aggregateSuffix = "Aggregate";
                }
                else {
                    aggregateSuffix = "";
                }
            }
        }
    }
}
