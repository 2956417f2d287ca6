/*
 * Turns an XML response into rows of indexed column values. J hands this object to a PLg reader,
 * whose start, end and text events arrive in R, E and tt. Those handlers track the element path,
 * build a PvU tree for each record under a configured record path (optionally filtered by
 * attributes), and collect paging values and message elements. A finished row is emitted through
 * EmitRecord and EmitRow when the next element opens or the parse ends. Each child of a row is
 * either flattened into path-named columns by FlattenNode or written as one XML value for an
 * aggregate column. Failures and ERROR messages are held in error and thrown by J after the parse,
 * so the setters belong before J.
 */
namespace dno150U {
    using System;
    
    /// <summary>
    /// Prc serves as its own handler: J passes this to the PLg reader, and R, E and tt take the
    /// start-element, end-element and text events, while the methods with empty bodies ignore the
    /// rest.
    /// </summary>
    internal class Prc : PvF, vZ {
        private PLg reader;

        /// <summary>
        /// Nodes built during one parse; J replaces the list on each call, and R adds a node
        /// whenever a row path opens.
        /// </summary>
        private PeT<PvU> records = null;

        /// <summary>
        /// Lowercase element paths with a leading slash that open a record; they are matched
        /// against currentPathLower, and FindParent strips them from paths.
        /// </summary>
        private PeT<string> recordPaths = new PeT<string>();

        /// <summary>
        /// Paths of elements whose children carry one message; R opens a message node for them and
        /// E fills it from a child named message or code.
        /// </summary>
        private PeT<string> messagePaths = new PeT<string>();

        /// <summary>
        /// Lowercased by Y; entries name either a top-level child (EmitRow) or an underscore-joined
        /// path such as addr_city (FlattenNode, WriteNestedXml).
        /// </summary>
        private PeT<string> aggregateColumns = new PeT<string>();

        /// <summary>
        /// Paths whose closing tag finishes a row; J falls back to recordPaths when this list is
        /// empty.
        /// </summary>
        private PeT<string> rowPaths = new PeT<string>();

        private PeT<PvU> messages = new PeT<PvU>();

        /// <summary>
        /// Attribute name mapped to its required value; when set, a record path opens a record only
        /// if every key matches (see R).
        /// </summary>
        private PeZ<string, string> attributeFilters = null;

        /// <summary>
        /// Holds the character data of the current element; E reads it and then resets it.
        /// </summary>
        private PHU text = new PHU();

        /// <summary>
        /// currentPath keeps the original case for the step names FindParent compares,
        /// currentPathLower is used for all path matching; R and E extend and shorten both
        /// together.
        /// </summary>
        private string currentPath = "";

        private string currentPathLower = "";

        /// <summary>
        /// Lowercase path of the element that opened the current record; empty outside a record.
        /// </summary>
        private string recordPath = "";

        private string searchId = "";

        /// <summary>
        /// Paging values are read from the children of this path; it must be lowercase and end in a
        /// slash, since E appends the child name directly.
        /// </summary>
        private string resultPath = "/envelope/body/searchresponse/searchresult/";

        private string tablePrefix = "";

        private string expandChild = "";

        private string aggregatePostfix = "Aggregate";

        /// <summary>
        /// First failure seen while parsing; once set, most handling is skipped and J throws it
        /// after the parse.
        /// </summary>
        private System.Exception error = null;

        private bool includeMessages = false;

        /// <summary>
        /// Set when a row path closes; the row is emitted only when the next element opens or the
        /// parse ends.
        /// </summary>
        private bool rowComplete = false;

        /// <summary>
        /// When false, J builds the records without writing columns, and A can return them.
        /// </summary>
        private bool emitRows = false;

        private bool inRecord = false;

        private bool warningsAsErrors = false;

        private bool rawXml = false;

        /// <summary>
        /// When true, paging also needs a searchId and passes it along with the next page index.
        /// </summary>
        private bool useSearchId = true;

        private int totalRecords = 0;

        private int pageSize = 0;

        private int totalPages = 0;

        /// <summary>
        /// Treated as 1-based: the rows before this page are (pageIndex - 1) * pageSize.
        /// </summary>
        private int pageIndex = 0;

        /// <summary>
        /// Rows of this response passed so far, counted even when maxRows keeps them from being
        /// emitted.
        /// </summary>
        private int rowsInPage = 0;

        /// <summary>
        /// Overall row limit across pages; zero or negative means no limit when rows are emitted.
        /// </summary>
        private int maxRows = 0;
        
        /// <summary>
        /// The connection is kept in caa, which receives every column through ii; its
        /// countwarningsaserrors setting feeds warningsAsErrors, and n applies the aggregate
        /// postfix setting.
        /// </summary>
        public Prc(PnY connection) {
            this.caa = connection;
            if (!Pcg.IY(connection.GE("countwarningsaserrors"))) {
                this.warningsAsErrors = Pcg.L(connection.GE("countwarningsaserrors"), false);
            }
            this.n(connection.tz());
        }
        
        /// <summary>
        /// Parses with no attribute filter and with rows emitted.
        /// </summary>
        public void X(string xml, PeT<string> paths) {
            this.J(xml, paths, null, true);
        }
        
        /// <summary>
        /// Parses one document; the setters must run before, because the handlers read their fields
        /// as elements arrive.
        /// </summary>
        public void J(string xml, PeT<string> paths, PeZ<string, string> filters, bool emit) {
            this.reader = new PLg(this, this);
            this.records = new PeT<PvU>();
            this.emitRows = emit;
            this.recordPaths = paths;
            // Row paths set earlier through r are kept; without any, each record is also a row.
            if ((this.rowPaths.T() == 0)) {
                this.rowPaths = this.recordPaths;
            }
            this.attributeFilters = filters;
            this.reader.Y(this);
            this.reader.M(false);
            this.reader.o(false);
            this.reader.H(false);
            this.reader.P(xml);
            // The last row's closing tag is followed by no start tag, so its pending emission
            // happens here. Example: pageIndex 2, pageSize 100, rowsInPage 5 means 105 rows
            // precede it, so it is emitted only when maxRows is above 105 or is 0 or less.
            if (this.rowComplete) {
                if (((this.maxRows <= 0) 
                            || (this.maxRows > (this.pageIndex - 1) * this.pageSize + this.rowsInPage))) {
                    this.EmitRecord(this.records.X());
                }
                this.rowsInPage++;
            }
            // A held PnT is rethrown as it is; any other exception is wrapped in a PnT with code
            // "500".
            if ((this.error != null)) {
                if ((this.error is PnT)) {
                    throw ((PnT)(this.error));
                }
                throw new PnT("500", Pcg.lG(this.error));
            }
        }
        
        /// <summary>
        /// Adds the next-page parameters to the current row. It does nothing until totalRecords,
        /// pageSize, totalPages and pageIndex are all nonzero and, with useSearchId on, a searchId
        /// has been read.
        /// </summary>
        private void AppendPaging() {
            if ((!((this.totalRecords == 0) 
                        || ((this.pageSize == 0) 
                        || ((this.totalPages == 0) 
                        || (this.pageIndex == 0)))
                        || (this.useSearchId && Pcg.IY(this.searchId))))) {
                // Without a limit, or with one above the total, the next page is requested while
                // pages remain.
                if ((((this.maxRows == 0) || (this.maxRows > this.totalRecords)) 
                            && (this.totalPages > this.pageIndex))) {
                    if (this.useSearchId) {
                        this.caa.ii("searchId", this.searchId);
                    }
                    this.caa.ii("pageIndex", ((this.pageIndex + 1) + ""));
                }
                else if (((this.maxRows <= this.totalRecords) 
                            && (this.maxRows > (this.pageIndex * this.pageSize)))) {
                    if (this.useSearchId) {
                        this.caa.ii("searchId", this.searchId);
                    }
                    this.caa.ii("pageIndex", ((this.pageIndex + 1) + ""));
                }
            }
        }
        
        public void tG(string value) {
        }
        
        public void ta(string value) {
        }
        
        public void Db(int code, string value) {
        }
        
        public void DD(string name, string[] values) {
        }
        
        public void tq(string value) {
        }
        
        public void tK(string value) {
        }
        
        public void tc(string value) {
        }
        
        public void Di(string name, string value) {
        }
        
        public void Dp(string name, string value) {
        }
        
        /// <summary>
        /// Handles an opening tag: it first emits a row closed by the previous end tag, then
        /// extends both paths, opens records or record children, copies attributes and opens
        /// message nodes.
        /// </summary>
        public void R(string uri, string localName, string qualifiedName, bool empty) {
            // Same limit test as in J; the row count rises even when the limit stops emission.
            if (this.rowComplete) {
                if (((this.maxRows <= 0) 
                            || (this.maxRows > (this.pageIndex - 1) * this.pageSize + this.rowsInPage))) {
                    this.EmitRecord(this.records.X());
                }
                this.rowsInPage++;
                this.rowComplete = false;
            }
            PvU node = null;
            // Paths are built from local names only, so namespace prefixes never affect path
            // matching; the prefix is kept on the node in q.
            string name = this.LocalName(qualifiedName);
            this.currentPath = ((this.currentPath + "/") 
                        + name);
            this.currentPathLower = ((this.currentPathLower + "/") 
                        + name.ToLower());
            // A row path adds a fresh node here, and the record check below takes its record node
            // from records, so a record path normally needs to be a row path too.
            if (this.rowPaths.Contains(this.currentPathLower)) {
                this.records.Add(new PvU());
            }
            // Record paths are tested only outside a record, so a record path nested in an open
            // record becomes a child node instead.
            if (!this.inRecord) {
                if (this.recordPaths.Contains(this.currentPathLower)) {
                    bool matches = true;
                    // Each filter key must match: the first attribute whose name passes PHX.d
                    // against the key decides, and the key fails if its value differs or no
                    // attribute matches. An empty filter map leaves matches true.
                    if ((this.attributeFilters != null)) {
                        Per keys = this.attributeFilters.M();
                        for (
                        ; keys.Gl(); 
                        ) {
                            string key = ((string)(keys.GF()));
                            string expected = this.attributeFilters.Q(key);
                            matches = false;
                            int count = this.reader.W().e();
                            for (int index = 0; (index < count); index++) {
                                PLU attribute = ((PLU)(this.reader.W().v(index)));
                                if (PHX.d(key, attribute.n())) {
                                    if (expected.Equals(attribute.M())) {
                                        matches = true;
                                    }
                                    break;
                                }
                            }
                            if (!matches) {
                                break;
                            }
                        }
                    }
                    if (matches) {
                        this.inRecord = true;
                        // E compares against recordPath to tell when the record has closed.
                        this.recordPath = this.currentPathLower;
                        node = this.records.X();
                        node.p = name;
                        node.q = this.NamespacePrefix(qualifiedName);
                    }
                }
            }
            if (this.inRecord) {
                // A descendant of the record: its parent is found by the path without this
                // element's own segment, e.g. /r/rec/addr gives /r/rec, which FindParent resolves
                // to the record node itself.
                if ((node == null)) {
                    PvU child;
                    node = this.FindParent(PHX.e(this.currentPathLower, 0, (this.currentPathLower.Length - name.Length - 1)), PHX.e(this.currentPath, 0, (this.currentPath.Length - name.Length - 1)));
                    child = new PvU();
                    child.p = name;
                    child.q = this.NamespacePrefix(qualifiedName);
                    node.N.Add(child);
                    node = child;
                }
                int count = this.reader.W().e();
                if ((count > 0)) {
                    for (int index = 0; (index < count); index++) {
                        PLU attribute = ((PLU)(this.reader.W().v(index)));
                        node.L.X(attribute.n(), attribute.M());
                        if (this.rawXml) {
                            node.I.X(attribute.n(), attribute.H());
                        }
                    }
                }
            }
            if ((this.error == null)) {
                // A message element opens a node with its type attribute, or WARN when it has
                // none; E fills in the text and decides whether it stops the parse.
                if ((this.messagePaths.Contains(this.currentPathLower) && (this.error == null))) {
                    PvU message = new PvU();
                    string type = "WARN";
                    int count = this.reader.W().e();
                    for (int index = 0; (index < count); index++) {
                        PLU attribute = ((PLU)(this.reader.W().v(index)));
                        if (attribute.n().Equals("type")) {
                            type = attribute.M();
                            break;
                        }
                    }
                    message.p = type;
                    this.messages.Add(message);
                }
            }
        }
        
        /// <summary>
        /// Handles a closing tag while currentPath still holds the closed element: it reads paging
        /// values, stores record text and marks rows complete, then shortens both paths and handles
        /// message parts against the parent path.
        /// </summary>
        public void E(string uri, string localName, string qualifiedName, bool empty) {
            string name = this.LocalName(qualifiedName);
            if ((this.error == null)) {
                // Example with the default resultPath: closing
                // /envelope/body/searchresponse/searchresult/totalrecords stores its text in
                // totalRecords. Int32.Parse throws on empty or non-numeric text, and that
                // exception is not caught here.
                if (this.currentPathLower.Equals((this.resultPath + "searchid"))) {
                    this.searchId = this.text.ToString();
                }
                else if (this.currentPathLower.Equals((this.resultPath + "totalrecords"))) {
                    this.totalRecords = System.Int32.Parse(this.text.ToString());
                }
                else if (this.currentPathLower.Equals((this.resultPath + "pagesize"))) {
                    this.pageSize = System.Int32.Parse(this.text.ToString());
                }
                else if (this.currentPathLower.Equals((this.resultPath + "totalpages"))) {
                    this.totalPages = System.Int32.Parse(this.text.ToString());
                }
                else if (this.currentPathLower.Equals((this.resultPath + "pageindex"))) {
                    this.pageIndex = System.Int32.Parse(this.text.ToString());
                }
                // Text is stored only when there is some, on the node FindParent finds for the
                // full current path, which is the element being closed.
                if (this.inRecord) {
                    if (((this.text != null) 
                                && (this.text.g() > 0))) {
                        PvU node = this.FindParent(this.currentPathLower, this.currentPath);
                        node.U = this.text.ToString();
                    }
                }
                // Only marks completion; the row is emitted by the next R call or by J after the
                // parse.
                if (this.rowPaths.Contains(this.currentPathLower)) {
                    this.rowComplete = true;
                }
            }
            // Drops the last segment of each path, so closing b in /a/b leaves /a, and closing the
            // root leaves an empty path.
            this.currentPath = PHX.e(this.currentPath, 0, this.currentPath.LastIndexOf('/'));
            this.currentPathLower = PHX.e(this.currentPathLower, 0, this.currentPathLower.LastIndexOf('/'));
            if ((this.error == null)) {
                // After the cut the path belongs to the parent, so this branch runs for children
                // of a message element, such as message or code, that had text.
                if ((((this.messagePaths.Contains(this.currentPathLower) 
                            && (0 < this.text.g())) 
                            && (this.error == null)))) {
                    PvU message = this.messages.X();
                    if (name.Equals("message")) {
                        message = this.messages.X();
                        message.U = Pcg.In(this.text.ToString());
                    }
                    // With includeMessages, message text and code become ErrorMessage and
                    // ErrorCode child nodes of a record instead of raising an error.
                    if (this.includeMessages) {
                        if (name.Equals("message")) {
                            message.p = "ErrorMessage";
                            PvU record = this.records.X();
                            record.N.Add(message);
                        }
                        else if (name.Equals("code")) {
                            PvU code = new PvU();
                            code.p = "ErrorCode";
                            code.U = Pcg.In(this.text.ToString());
                            PvU record = this.records.X();
                            record.N.Add(code);
                        }
                    }
                    else if ((name.Equals("message") 
                                && (((message.p.Equals("ERROR") 
                                || (this.warningsAsErrors && message.p.Equals("WARN"))))))) {
                        this.error = new PcK(Pcg.In(message.U));
                    }
                }
            }
            // Runs whether or not an error is held, so text never carries from one element to the
            // next.
            this.text.T(0);
            // The record closes once the path no longer lies under recordPath; closing the record
            // element itself leaves its parent path, which fails the test.
            if ((this.inRecord && !this.currentPathLower.StartsWith(this.recordPath))) {
                this.recordPath = "";
                this.inRecord = false;
            }
        }
        
        /// <summary>
        /// Text may arrive in several pieces, each appended until E uses it; nothing is collected
        /// once an error is held.
        /// </summary>
        public void tt(string value) {
            if ((this.error == null)) {
                if ((this.text != null)) {
                    this.text.ac(value);
                }
            }
        }
        
        /// <summary>
        /// Returns everything after the first colon, e.g. ns:item gives item; a name without a
        /// colon is returned unchanged.
        /// </summary>
        private string LocalName(string qualifiedName) {
            string result;
            if ((qualifiedName.IndexOf(':') != -1)) {
                result = PHX.W(qualifiedName, (qualifiedName.IndexOf(':') + 1));
            }
            else {
                result = qualifiedName;
            }
            return result;
        }
        
        /// <summary>
        /// Returns the text before the first colon. A name without a colon has no prefix, so an
        /// empty string is returned.
        /// </summary>
        private string NamespacePrefix(string qualifiedName) {
            string result;
            if ((qualifiedName.IndexOf(':') != -1)) {
                result = PHX.e(qualifiedName, 0, qualifiedName.IndexOf(':'));
            }
            else {
                result = "";
            }
            return result;
        }
        
        /// <summary>
        /// Resolves a path to a node of the current record. The first record path that is a proper
        /// prefix of lowerPath is cut from the original-case path, and the rest is split into step
        /// names. Starting at the record node, each step descends into node.N.X() only when its p
        /// equals the step, stopping at the first mismatch. Example: record path /r/rec and path
        /// /r/Rec/Addr/City give the steps Addr and City; a path equal to a record path gives no
        /// steps and returns the record node.
        /// </summary>
        private PvU FindParent(string lowerPath, string path) {
            string[] steps = new string[0];
            int count = this.recordPaths.T();
            for (int index = 0; (index < count); index++) {
                string prefix = this.recordPaths.C(index);
                if ((lowerPath.StartsWith(prefix) 
                            && (prefix.Length < lowerPath.Length))) {
                    prefix = PHX.W(path, (prefix.Length + 1));
                    steps = prefix.Split(new char[] {
                                '/'}, System.StringSplitOptions.RemoveEmptyEntries);
                    break;
                }
            }
            PvU node = null;
            if ((this.records.T() > 0)) {
                node = this.records.X();
            }
            for (int step = 0; (step < steps.Length); step++) {
                if ((node.N.T() > 0)) {
                    PvU last = node.N.X();
                    if (last.p.Equals(steps[step])) {
                        node = last;
                        continue;
                    }
                }
                break;
            }
            return node;
        }
        
        /// <summary>
        /// Copies the record nodes into a new Pes sized to their count, which is how records built
        /// with emit set to false are read.
        /// </summary>
        public Pes A() {
            Pes result = new Pes(this.records.T());
            foreach (PvU record in this.records) {
                result.Add(record);
            }
            return result;
        }
        
        public void M(PeT<string> paths) {
            this.messagePaths = paths;
        }
        
        /// <summary>
        /// If left empty, J uses the record paths as row paths.
        /// </summary>
        public void r(PeT<string> paths) {
            this.rowPaths = paths;
        }
        
        public void d(bool value) {
            this.includeMessages = value;
        }
        
        /// <summary>
        /// Zero or negative disables the limit when rows are emitted.
        /// </summary>
        public void P(int value) {
            this.maxRows = value;
        }
        
        /// <summary>
        /// Must be lowercase and end with a slash to match in E.
        /// </summary>
        public void j(string value) {
            this.resultPath = value;
        }
        
        /// <summary>
        /// WriteNestedXml puts it before top-level tags, as prefix_Tag.
        /// </summary>
        public void L(string value) {
            this.tablePrefix = value;
        }
        
        /// <summary>
        /// False lets paging proceed without a searchId.
        /// </summary>
        public void o(bool value) {
            this.useSearchId = value;
        }
        
        /// <summary>
        /// With rawXml, aggregate columns take the subtree as XML with its original prefixes
        /// instead of generated tag names.
        /// </summary>
        public void T(bool value) {
            this.rawXml = value;
        }
        
        /// <summary>
        /// Turns one finished record into one or more rows; nothing happens when emitRows is false
        /// or an error is held, and any exception is stored in error for J to throw.
        /// </summary>
        private void EmitRecord(PvU record) {
            if (this.emitRows) {
                try {
                    if ((this.error == null)) {
                        int expandIndex = -1;
                        // The expand child is looked up by exact name among the record's direct
                        // children; the first match wins.
                        if (!Pcg.IY(this.expandChild)) {
                            for (int index = 0; (index < record.N.T()); index++) {
                                if (record.N.C(index).p.Equals(this.expandChild)) {
                                    expandIndex = index;
                                    break;
                                }
                            }
                        }
                        // A child that is found is expanded. It produces one row per item, so an
                        // expanded child with no items produces no row at all.
                        if ((expandIndex >= 0)) {
                            PvU expanded = record.N.C(expandIndex);
                            for (int index = 0; (index < expanded.N.T()); index++) {
                                this.EmitRow(record, expandIndex, index);
                            }
                        }
                        else {
                            this.EmitRow(record, -1, -1);
                        }
                    }
                }
                catch (System.Exception ex) {
                    this.error = ex;
                }
            }
        }
        
        /// <summary>
        /// Writes one row: the record's attributes as recordName_attr, then each child either as
        /// one aggregate XML value or as flattened indexed columns, then totalrecords and paging,
        /// and finally caa.Gi. In an expanded row, the child at expandIndex is replaced by its item
        /// at itemIndex, and its columns get the expandChild_ prefix.
        /// </summary>
        private void EmitRow(PvU record, int expandIndex, int itemIndex) {
            Per keys = record.L.M();
            for (
            ; keys.Gl(); 
            ) {
                string key = ((string)(keys.GF()));
                key = this.LocalName(key);
                string value = record.L.Q(key);
                this.caa.ii((this.LocalName(record.p) + ("_" + key)), value);
            }
            // One index map is shared by all children of the row, so repeated child names in a row
            // get rising column indexes.
            Pej indexes = new Pej();
            int count = record.N.T();
            for (int index = 0; (index < count); index++) {
                PvU child = record.N.C(index);
                if ((index == expandIndex)) {
                    child = child.N.C(itemIndex);
                }
                // Here the aggregate match uses only the child's own lowercased name;
                // customFieldList has its own serializer unless rawXml is on, and aggregate values
                // always use index 1.
                if (this.aggregateColumns.Contains(child.p.ToLower())) {
                    PHU xml = new PHU();
                    if (this.rawXml) {
                        this.WriteRawXml(child, xml, "            ", false);
                    }
                    else if (child.p.Equals("customFieldList")) {
                        this.WriteAggregateXml(child, xml, "", "", new Pej(), false);
                    }
                    else {
                        this.WriteNestedXml(child, xml, "", "", "", new Pej(), true, this.LocalName(child.p));
                    }
                    this.SetValue(child.p, xml.ToString(), 1);
                }
                else {
                    this.FlattenNode(child, new Pej(), ((index == expandIndex) ? (this.expandChild + "_") : ""), indexes);
                }
            }
            // totalrecords and the paging parameters are repeated on every row.
            this.caa.ii("totalrecords", (this.totalRecords + ""));
            this.AppendPaging();
            this.caa.Gi();
        }
        
        /// <summary>
        /// Writes node as indented XML, keeping element and attribute prefixes. The top call passes
        /// writeTag false, so only the children are written, each on its own line two spaces
        /// deeper; a leaf writes its text directly before its closing tag.
        /// </summary>
        private void WriteRawXml(PvU node, PHU output, string indent, bool writeTag) {
            string attributes = "";
            if (((node.L.W() > 0) && writeTag)) {
                Per keys = node.L.M();
                for (
                ; keys.Gl(); 
                ) {
                    string key = ((string)(keys.GF()));
                    string value = node.L.Q(key);
                    string prefix = node.I.Q(key);
                    attributes = (attributes + " " 
                                + (Pcg.IY(prefix) ? "" : (prefix + ":")) 
                                + key + "=\"" 
                                + Pcg.IS(value) + "\"");
                }
            }
            string tagPrefix = (Pcg.IY(node.q) ? "" : (node.q + ":"));
            if (writeTag) {
                output.ac((indent + "<" 
                            + tagPrefix 
                            + node.p 
                            + attributes + ">"));
            }
            int count = node.N.T();
            if ((node.N.T() > 0)) {
                for (int index = 0; (index < count); index++) {
                    output.ac("\r\n");
                    PvU child = node.N.g(index);
                    this.WriteRawXml(child, output, ("  " + indent), true);
                }
                output.ac("\r\n");
                if (writeTag) {
                    output.ac((indent + "</" 
                                + tagPrefix 
                                + node.p + ">"));
                }
            }
            else if (writeTag) {
                output.ac(((Pcg.IY(node.U) ? "" : Pcg.IS(node.U)) 
                            + "</" 
                            + tagPrefix 
                            + node.p + ">"));
            }
        }
        
        /// <summary>
        /// Turns a subtree into columns named by the capitalized, underscore-joined path, to which
        /// SetValue adds the index. Attributes become path_attr values and are passed down, so each
        /// leaf writes its text plus its ancestors' and its own attributes under its own index.
        /// Example: the first Line with attribute id and leaf child Qty holding 5 gives line_qty#1
        /// = 5 and line_id#1 = the id.
        /// </summary>
        private void FlattenNode(PvU node, Pej inherited, string path, Pej indexes) {
            string name = this.A(this.LocalName(node.p));
            int index = this.NextIndex(indexes, path, name, true);
            path = (path + name);
            Pej parentValues = ((Pej)(inherited.Clone()));
            Pej values = new Pej();
            Per keys = node.L.M();
            for (
            ; keys.Gl(); 
            ) {
                string key = ((string)(keys.GF()));
                string value = node.L.Q(key);
                values.v(((path + "_") 
                                + this.LocalName(key)), value);
            }
            // A leaf writes its text and every attribute value it has received at its own index.
            if ((node.N.T() == 0)) {
                this.SetValue(path, node.U, index);
                keys = parentValues.e();
                for (
                ; keys.Gl(); 
                ) {
                    string key = ((string)(keys.GF()));
                    string value = ((string)(parentValues.H(key)));
                    this.SetValue(key, value, index);
                }
                keys = values.e();
                for (
                ; keys.Gl(); 
                ) {
                    string key = ((string)(keys.GF()));
                    string value = ((string)(values.H(key)));
                    this.SetValue(key, value, index);
                }
            }
            else {
                string lowerPath = path.ToLower();
                int count = node.N.T();
                for (int position = 0; (position < count); position++) {
                    PvU child = node.N.C(position);
                    // A child whose underscore path is an aggregate column becomes one XML value;
                    // its index is read back from the path_Child entry, which WriteAggregateXml
                    // sets, or NextIndex directly in the rawXml branch.
                    if (this.aggregateColumns.Contains((lowerPath + ("_" + child.p.ToLower())))) {
                        PHU xml = new PHU();
                        if (this.rawXml) {
                            this.WriteRawXml(child, xml, "            ", false);
                            this.NextIndex(indexes, path, this.A(child.p), true);
                        }
                        else {
                            this.WriteAggregateXml(child, xml, "", (path + "_"), indexes, true);
                        }
                        int childIndex = ((int)(indexes.H((path + ("_" + this.A(child.p))))));
                        this.SetValue((path + ("_" + child.p)), xml.ToString(), childIndex);
                    }
                    else {
                        this.FlattenNode(child, values, (path + "_"), indexes);
                        // After a non-leaf child, this node's own attributes are written again at
                        // this node's index.
                        if ((child.N.T() > 0)) {
                            keys = values.e();
                            for (
                            ; keys.Gl(); 
                            ) {
                                string key = ((string)(keys.GF()));
                                string value = ((string)(values.H(key)));
                                this.SetValue(key, value, index);
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Serializes a subtree with capitalized names: attributes stay attributes, leaves hold
        /// their text, and children sit on new lines two spaces deeper. NextIndex runs without
        /// propagation so that callers can read the child's index afterwards. A node whose own path
        /// is an aggregate column gets aggregatePostfix on its tag, e.g. customFieldList becomes
        /// CustomFieldListAggregate by default.
        /// </summary>
        private void WriteAggregateXml(PvU node, PHU output, string indent, string path, Pej indexes, bool topLevel) {
            string name = this.A(this.LocalName(node.p));
            this.NextIndex(indexes, path, name, false);
            path = (path + name);
            if (this.aggregateColumns.Contains(path.ToLower())) {
                name = (name + this.aggregatePostfix);
            }
            Per keys = node.L.M();
            output.ac((indent + ("<" + name)));
            for (
            ; keys.Gl(); 
            ) {
                string key = ((string)(keys.GF()));
                string value = node.L.Q(key);
                output.ac((" " 
                                + this.A(key) + "=\"" 
                                + Pcg.IS(value) + "\""));
            }
            output.ac(">");
            int count = node.N.T();
            if ((count == 0)) {
                if (!Pcg.IY(node.U)) {
                    output.ac(Pcg.IS(node.U));
                }
                output.ac("</" + (name + ">"));
            }
            else {
                for (int index = 0; (index < count); index++) {
                    output.ac("\r\n");
                    PvU child = node.N.C(index);
                    this.WriteAggregateXml(child, output, ("  " + indent), (path + "_"), indexes, false);
                }
                output.ac(("\r\n" 
                            + indent + "</" 
                            + name + ">"));
            }
        }
        
        /// <summary>
        /// Serializes a subtree into column-style XML. Attributes become elements named
        /// columnPrefix_Attr; a node gets its own tag only if it is a Row, an aggregate column or
        /// has text, so other levels just lengthen the prefix. Children of an aggregate path are
        /// written as Row elements with a fresh index map. Example: aggregate column lines whose
        /// Line items hold a leaf Amount of 5 gives &lt;Lines&gt;, then
        /// &lt;Row&gt;&lt;Lines_Amount&gt;5&lt;/Lines_Amount&gt;&lt;/Row&gt; for each item.
        /// </summary>
        private void WriteNestedXml(PvU node, PHU output, string indent, string path, string columnPrefix, Pej indexes, bool allowAggregates, string tagName) {
            this.NextIndex(indexes, path, this.LocalName(node.p).ToLower(), false);
            path = (path + this.A(this.LocalName(node.p)));
            if (!tagName.Equals("Row")) {
                columnPrefix = (columnPrefix + this.A(this.LocalName(node.p)));
            }
            Per keys = node.L.M();
            for (
            ; keys.Gl(); 
            ) {
                string key = ((string)(keys.GF()));
                string value = node.L.Q(key);
                if (!Pcg.IY(value)) {
                    output.ac((indent + "<" 
                                    + columnPrefix + "_" 
                                    + this.A(key) + ">" 
                                    + Pcg.IS(value) + "</" 
                                    + columnPrefix + "_" 
                                    + this.A(key) + ">\r\n"));
                }
            }
            // Levels without a tag still pass their prefix down, so their leaves appear as
            // prefixed elements directly under the nearest tagged ancestor.
            bool openTag = ((tagName.Equals("Row") 
                        || this.aggregateColumns.Contains(path.ToLower())) 
                        || !Pcg.IY(node.U));
            if (openTag) {
                // Only top-level tags, whose path has no underscore, take tablePrefix.
                if (((path.IndexOf('_') == -1) && !Pcg.IY(this.tablePrefix))) {
                    output.ac((indent + "<" + this.tablePrefix + "_" + this.A(tagName) + ">"));
                }
                else {
                    output.ac((indent + "<" + this.A(tagName) + ">"));
                }
            }
            int count = node.N.T();
            if ((count == 0)) {
                if (!Pcg.IY(node.U)) {
                    output.ac(Pcg.IS(node.U));
                }
                if (openTag) {
                    if (((path.IndexOf('_') == -1) && !Pcg.IY(this.tablePrefix))) {
                        output.ac("</" + this.tablePrefix + "_" + this.A(tagName) + ">");
                    }
                    else {
                        output.ac("</" + (this.A(tagName) + ">"));
                    }
                }
            }
            else {
                for (int position = 0; (position < count); position++) {
                    // Rows and aggregate levels without text put each child on a new line two
                    // spaces deeper and restore the indent afterwards.
                    if ((((tagName.Equals("Row") 
                                || this.aggregateColumns.Contains(path.ToLower())) 
                                && Pcg.IY(node.U)))) {
                        output.ac("\r\n");
                        indent = (indent + "  ");
                    }
                    PvU child = node.N.C(position);
                    // With allowAggregates, which only the EmitRow call sets, a nested aggregate
                    // column is stored as its own column value and also written inline.
                    if ((allowAggregates && this.aggregateColumns.Contains((path.ToLower() + ("_" + child.p.ToLower()))))) {
                        PHU xml = new PHU();
                        this.WriteAggregateXml(child, xml, "", (path + "_"), indexes, true);
                        int childIndex = ((int)(indexes.H((path + ("_" + this.A(child.p))))));
                        this.SetValue((path + ("_" + child.p)), xml.ToString(), childIndex);
                        this.WriteAggregateXml(child, output, indent, (path + "_"), indexes, false);
                    }
                    else if (this.aggregateColumns.Contains(path.ToLower())) {
                        this.WriteNestedXml(child, output, indent, (path + "_"), columnPrefix, new Pej(), false, "Row");
                    }
                    else if (this.aggregateColumns.Contains((path.ToLower() 
                                    + ("_" + child.p.ToLower())))) {
                        this.WriteAggregateXml(child, output, indent, (path + "_"), indexes, false);
                    }
                    else {
                        this.WriteNestedXml(child, output, indent, (path + "_"), (columnPrefix + "_"), new Pej(), false, (columnPrefix + ("_" + this.A(this.LocalName(child.p)))));
                    }
                    if ((((tagName.Equals("Row") 
                                || this.aggregateColumns.Contains(path.ToLower())) 
                                && Pcg.IY(node.U)))) {
                        indent = PHX.e(indent, 0, (indent.Length - 2));
                    }
                }
                if ((((tagName.Equals("Row") 
                            || this.aggregateColumns.Contains(path.ToLower())) 
                            && Pcg.IY(node.U)))) {
                    if (((path.IndexOf('_') == -1) && !Pcg.IY(this.tablePrefix))) {
                        output.ac(("\r\n" + indent + "</" + this.tablePrefix + "_" + this.A(tagName) + ">"));
                    }
                    else {
                        output.ac(("\r\n" + indent + "</" + this.A(tagName) + ">"));
                    }
                }
            }
        }
        
        /// <summary>
        /// Gives the index for name under parent and records it: at least the parent's index, and
        /// one above the last index for the same name. Example: with Rec at 1, the first Line gets
        /// 1 and the second gets 2, and a child of the second Line then starts at 2. With
        /// propagate, the parent's entry is raised to match.
        /// </summary>
        private int NextIndex(Pej indexes, string parent, string name, bool propagate) {
            int index = 1;
            if ((parent.Length > 0)) {
                if ((parent[(parent.Length - 1)] == '_')) {
                    parent = PHX.e(parent, 0, (parent.Length - 1));
                }
            }
            if (indexes.ContainsKey(parent)) {
                index = ((int)(indexes.H(parent)));
            }
            string key = (parent.Equals("") ? name : (parent + ("_" + name)));
            if (indexes.ContainsKey(key)) {
                int next = ((int)(indexes.H(key))) + 1;
                if ((next > index)) {
                    index = next;
                }
            }
            if (!parent.Equals("")) {
                indexes.v((parent + ("_" + name)), index);
                if (propagate) {
                    this.RaiseIndex(indexes, parent, index);
                }
            }
            else {
                indexes.v(name, index);
            }
            return index;
        }
        
        /// <summary>
        /// Raises the entry for key and for its first segment, the part before the first
        /// underscore, to index when they are lower; missing entries are not created, and middle
        /// segments are left as they are.
        /// </summary>
        private void RaiseIndex(Pej indexes, string key, int index) {
            if (indexes.ContainsKey(key)) {
                if ((key.IndexOf('_') > 0)) {
                    this.RaiseIndex(indexes, PHX.e(key, 0, key.IndexOf('_')), index);
                }
                int current = ((int)(indexes.H(key)));
                if ((index > current)) {
                    indexes.v(key, index);
                }
            }
        }
        
        /// <summary>
        /// Writes one column as the lowercase local name plus #index, e.g. Addr_City at index 2
        /// becomes addr_city#2; null values are skipped, and exceptions are stored in error.
        /// </summary>
        private void SetValue(string column, string value, int index) {
            if (this.emitRows) {
                try {
                    if (((this.error == null) 
                                && !(value == null))) {
                        value = Pcg.In(value);
                        column = this.LocalName(column).ToLower();
                        this.caa.ii(column + "#" + index, value);
                    }
                }
                catch (System.Exception ex) {
                    this.error = ex;
                }
            }
        }
        
        /// <summary>
        /// Replaces the aggregate list, lowercasing the entries so comparisons with lowercased
        /// paths can match.
        /// </summary>
        public void Y(PeT<string> columns) {
            this.aggregateColumns.Clear();
            int count = columns.T();
            for (int index = 0; (index < count); index++) {
                this.aggregateColumns.Add(columns.C(index).ToLower());
            }
        }
        
        /// <summary>
        /// Compared by exact name with the record's child names in EmitRecord.
        /// </summary>
        public void g(string value) {
            this.expandChild = value;
        }
        
        /// <summary>
        /// Upper-cases only the first character, e.g. city becomes City; an empty string is
        /// returned unchanged, and ToUpper follows the current culture.
        /// </summary>
        public string A(string value) {
            string result;
            if ((value.Length > 0)) {
                value = (PHX.e(value, 0, 1).ToUpper() + PHX.W(value, 1));
            }
            result = value;
            return result;
        }
        
        /// <summary>
        /// The postfix changes only when useaggregatepostfix is present; a value that converts to
        /// false clears it, so aggregate tags keep their plain names.
        /// </summary>
        public void n(PbT settings) {
            if (!Pcg.IY(settings.Gz("useaggregatepostfix"))) {
                if (Pcg.L(settings.Gz("useaggregatepostfix"), true)) {
                    this.aggregatePostfix = "Aggregate";
                }
                else {
                    this.aggregatePostfix = "";
                }
            }
        }
    }
}
