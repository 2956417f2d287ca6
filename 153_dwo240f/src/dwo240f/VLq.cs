/*
 * Turns a table's column metadata into path attributes on an RSBItem and runs a VBu or VBI
 * operation with them, either once through context.Call or as a paged iterator. Q must run first:
 * it binds the context, its connection, query and parameters objects, and the working item dta,
 * whose uriseparator sets i. p then fills dtb, which w hands to VBI and VEE.n. Static helpers
 * reject nested Document-model paths, append a vertical table to matching repeat-element paths,
 * and pick a URI and a root table name. Iterators live in the context's statestore, and v and S
 * push their pages.
 */
namespace dwo240f {
    using System;
    using System.Threading;
    using MelmeTro;
    /// <summary>
    /// One instance carries state across calls: A and dta come from Q, dtb from p, Y from t or w,
    /// and B is built lazily, so p, w and later S must use the same object.
    /// </summary>
    internal class VLq {
        /// <summary>
        /// Separator handed to VVI.x and VVI.l in p; Q replaces it with the result of LA.LU on
        /// dta's uriseparator attribute, with the current value as the second argument.
        /// </summary>
        protected internal string i = ",";
        protected internal char O = '*';
        /// <summary>
        /// Order matters: dta is created, filled from the input item by LA.bP and passed to VLA.y
        /// before uriseparator is read from it, so a separator set by either step is seen. The
        /// three GetObject results are cast, so an object of another type under those keys throws
        /// InvalidCastException here.
        /// </summary>
        protected internal void Q(MelmeTro.RSBContext context) {
            this.A = context;
            d = (fk)context.GetObject("connection");
            n = (gZr)context.GetObject("query");
            I = (DJu)context.GetObject("parameters");
            dta = context.CreateItem();
            LA.bP(context.GetInputItem(), dta, false);
            VLA.y(context, dta);
            i = LA.LU(dta.GetAttr("uriseparator"), i);
        }
        /// <summary>
        /// Static, so every instance shares the one ErrorInfo descriptor that K and a write
        /// through.
        /// </summary>
        protected internal static DsJ U = DsJ.i("ErrorInfo").v();
        protected internal JAL M = new JAL();
        protected internal MelmeTro.RSBContext A = null;
        protected internal MelmeTro.RSBItem dta = null;
        protected internal fk d = null;
        /// <summary>
        /// Chooses the run mode in t and w: true runs the operation once through context.Call with
        /// the callback and uses B; false starts an iterator and pages it through v.
        /// </summary>
        protected internal bool D = false;
        /// <summary>
        /// Converts the list to a string array with gEA.t and runs the same nesting check as F on
        /// it.
        /// </summary>
        protected internal static void H(gEA<string> paths, string dataModel) {
            F(paths.t(typeof(string)), dataModel);
        }
        /// <summary>
        /// Checks only the Document model (compared case-insensitively) and only two or more paths;
        /// a prefix match in either direction throws, e.g. "$.a" followed by "$.a.b", or "$.a.b"
        /// followed by "$.a".
        /// </summary>
        protected internal static void F(string[] paths, string dataModel) {
            if (!dataModel.ToUpper().Equals("DOCUMENT") || paths.Length <= 1) {
                return;
            }
            string previous = "";
            for (int index = 0; index < paths.Length; index++) {
                if (index == 0) {
                    previous = paths[index];
                    continue;
                }
                int previousLength = previous.Length;
                int currentLength = paths[index].Length;
                // Paths of equal length can only be prefixes of each other when identical, so they
                // are skipped and identical paths pass.
                if (previousLength == currentLength) {
                    continue;
                }
                if (previousLength < currentLength) {
                    if (paths[index].StartsWith(previous)) {
                        throw new MelmeTro.RSBException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when " + "using the Document Data Model.");
                    }
                } else {
                    if (previous.StartsWith(paths[index])) {
                        throw new MelmeTro.RSBException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when " + "using the Document Data Model.");
                    }
                    // previous moves only to a shorter path, so each later path is compared with
                    // the shortest path seen so far.
                    previous = paths[index];
                }
            }
        }
        /// <summary>
        /// Prefers metadatadiscoveryuri and falls back to the first uri value when LA.Gh returns
        /// true for the discovery value and at least one uri attribute exists; otherwise the
        /// discovery value is returned as read.
        /// </summary>
        protected internal static string S(MelmeTro.RSBItem item) {
            string uri = item.GetAttr("metadatadiscoveryuri");
            if (LA.Gh(uri) && item.GetAttrCount("uri") > 0) {
                uri = item.GetAttr("uri", 0);
            }
            return uri;
        }
        protected internal static string o(MelmeTro.RSBItem item, string uri) {
            // When LA.Gh returns true for the caller's uri, the one S picks from the item is used
            // instead.
            if (LA.Gh(uri)) {
                uri = S(item);
            }
            string tableName = item.GetAttr("roottablename");
            if (!LA.Gh(uri) && !uri.ToLower().StartsWith("http://") && !uri.ToLower().StartsWith("https://") && LA.Gh(tableName)) {
                string[] parts = LA.Nr(uri.Replace("\\", "/"), '/');
                if (parts.Length > 0) {
                    string fileName = parts[parts.Length - 1];
                    int dotIndex = fileName.LastIndexOf('.');
                    if (dotIndex >= 0) {
                        tableName = JqD.Q(fileName, 0, dotIndex);
                    } else {
                        tableName = fileName;
                    }
                }
            }
            string result = LA.LU(tableName, "JSONData");
            return result;
        }
        /// <summary>
        /// Rewrites the item's repeatelement paths for the requested vertical table and returns the
        /// path that matched parentName, or "" if none did. A path matches when it ends in "." or
        /// "/" followed by parentName, or is "$." while JqD.t(parentName, tableName) holds; the
        /// vertical table is then appended after a "." unless the path already ends in "." or "/",
        /// e.g. "$.store.book" with parentName book and verticalTable authors gives
        /// "$.store.book.authors".
        /// </summary>
        protected internal static string c(MelmeTro.RSBItem item, string paths, string tableName, string parentName, string verticalTable, string dataModel) {
            string matchedPath = "";
            bool isRelational = dataModel.ToUpper().Equals("RELATIONAL");
            bool hasVertical = !LA.Gh(verticalTable);
            bool isRoot = false;
            if (hasVertical) {
                isRoot = JqD.t(parentName, tableName);
            }
            // Existing repeatelement attributes take precedence; the paths argument is read only
            // when there are none.
            int count = item.GetAttrCount("repeatelement");
            if (count > 0) {
                gEA<string> list = new gEA<string>();
                for (int index = 0; index < count; index++) {
                    // Only a ";" after the first character triggers the split; a value without
                    // one, or whose first ";" is its first character, is taken as a single path.
                    if (LA.LU(item.GetAttr("repeatelement", index), "").IndexOf(";") > 0) {
                        string[] parts = LA.oj(item.GetAttr("repeatelement", index), true, ";");
                        foreach (string path in parts) {
                            if (hasVertical) {
                                // This branch compares against "$.", as the single-path
                                // branches below do, so a root path written as
                                // "$." inside a ";" list matches here.
                                if (path.EndsWith("." + parentName) || path.EndsWith("/" + parentName) || (isRoot && path.Equals("$."))) {
                                    // When several paths match, the last one becomes the returned
                                    // path.
                                    matchedPath = path;
                                    list.Add(path + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalTable);
                                }
                            } else {
                                // Without a vertical table every path is kept unchanged.
                                list.Add(path);
                            }
                        }
                    } else {
                        string path = item.GetAttr("repeatelement", index);
                        if (hasVertical) {
                            if (path.EndsWith("." + parentName) || path.EndsWith("/" + parentName) || (isRoot && path.Equals("$."))) {
                                matchedPath = path;
                                list.Add(path + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalTable);
                            }
                        } else {
                            list.Add(path);
                        }
                    }
                }
                // The nesting check runs on the rewritten list, then the old attributes are
                // cleared and the list is written back at indexes 0 upward, so with a vertical
                // table unmatched paths are dropped.
                H(list, dataModel);
                item.ClearAttrs("repeatelement");
                for (int index = 0; index < list.Lq(); index++) {
                    item.SetAttr("repeatelement", list.EN(index), index);
                }
                list.Clear();
            } else {
                if (!LA.Gh(paths)) {
                    string[] splitPaths = LA.oj(paths, true, ";");
                    F(splitPaths, dataModel);
                    string verticalPrefix = "";
                    string[] candidates;
                    if (hasVertical) {
                        candidates = splitPaths;
                        // Only the first matching path is used here, unlike the repeatelement
                        // branch above.
                        foreach (string path in candidates) {
                            if (path.EndsWith("." + parentName) || path.EndsWith("/" + parentName) || (isRoot && path.Equals("$."))) {
                                matchedPath = path;
                                verticalPrefix = path + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalTable;
                                break;
                            }
                        }
                    }
                    // position counts kept paths so they land on consecutive indexes with no gaps
                    // where paths were dropped.
                    int position = 0;
                    candidates = splitPaths;
                    foreach (string path in candidates) {
                        string newPath = path;
                        if (hasVertical) {
                            // The matched path gets the vertical table appended; in the Relational
                            // model every other path is dropped, while in other models a path is
                            // kept unchanged when it starts with verticalPrefix, which stays empty
                            // when no path matched.
                            if (path.Equals(matchedPath)) {
                                newPath = newPath + (!path.EndsWith(".") && !path.EndsWith("/") ? "." : "") + verticalTable;
                            } else if (isRelational || !newPath.StartsWith(verticalPrefix)) {
                                newPath = null;
                            }
                        }
                        if (newPath != null) {
                            item.SetAttr("repeatelement", newPath, position);
                            position++;
                        }
                    }
                    // Reached with nothing kept when a vertical table is given and no path
                    // survived, e.g. a Relational query whose paths never end in the parent's
                    // name.
                    if (position == 0 && !LA.Gh(verticalTable)) {
                        throw new MelmeTro.RSBException("JSONGet", "Invalid vertical table specified for the provided JSONPaths." + "  The vertical table must start with the last element in the JSONPath.");
                    }
                }
            }
            string result = matchedPath;
            return result;
        }
        /// <summary>
        /// Each column becomes one path/name attribute pair: relative paths are joined under the
        /// first RepeatElement, a leading "{attr}" is resolved from item attributes, and the
        /// column's valueformat picks the delimited, aggregate or element-map attributes.
        /// </summary>
        public void t(MelmeTro.RSBContext context, VLB table, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
            for (int index = 0; index < item.GetAttrCount("RepeatElement"); index++) {
                string repeatElement = LA.LU(item.GetAttr("RepeatElement", index), "");
                if (!LA.Gh(repeatElement)) {
                    item.SetAttr("repeatelement", repeatElement, index);
                }
            }
            // The first RepeatElement is the root relative paths are joined to; appendSlash avoids
            // a doubled slash, e.g. "/root/item" and column name gives "/root/item/name".
            string rootPath = LA.LU(item.GetAttr("RepeatElement", 0), "");
            bool appendSlash = false;
            if (!rootPath.EndsWith("/")) {
                appendSlash = true;
            }
            for (int index = 0; index < item.GetAttrCount("SubRepeatElement"); index++) {
                string subRepeat = LA.LU(item.GetAttr("SubRepeatElement", index), "");
                // A trailing slash is removed before storing, and the attribute name takes a
                // 1-based suffix, so the first value becomes subrepeatelement#1.
                if (!LA.Gh(subRepeat) && subRepeat.LastIndexOf("/") == subRepeat.Length - 1) {
                    subRepeat = JqD.Q(subRepeat, 0, subRepeat.Length - 1);
                }
                item.SetAttr("subrepeatelement#" + (index + 1), subRepeat);
            }
            int columnCount = table.c();
            for (int col = 0; col < columnCount; col++) {
                string xPath = LA.LU(table.j(col, "other:xPath"), "");
                // Runs when LA.Gh returns true for indexxpathnodes, or when LA.LS, given true as
                // its second argument, returns true for it.
                if (LA.Gh(item.GetAttr("indexxpathnodes")) || LA.LS(item.GetAttr("indexxpathnodes"), true)) {
                    int openBracket = xPath.IndexOf('[');
                    int closeBracket = xPath.IndexOf(']');
                    // A bracket after the first character whose content passes LA.je, or is "i" in
                    // any case, sets indexparentnodes. A path starting with a bracket clears
                    // appendSlash when LA.hM accepts JqD.Q(xPath, 1, 2); the flag is never set
                    // back, so it holds for every later column.
                    if (openBracket > 0 && openBracket < closeBracket) {
                        string indexText = JqD.Q(xPath, openBracket + 1, closeBracket);
                        if (LA.je(indexText) || indexText.ToLower().Equals("i")) {
                            item.SetAttr("indexparentnodes", "TRUE");
                        }
                    } else if (openBracket == 0 && xPath.Length > 2 && LA.hM(JqD.Q(xPath, 1, 2))) {
                        appendSlash = false;
                    }
                }
                string columnName = table.Q(col);
                if (xPath.Length > 0) {
                    int openBrace = xPath.IndexOf('{');
                    int closeBrace = xPath.IndexOf('}');
                    // "{name}" at the start is replaced with the item's name attribute; when
                    // nothing follows the brace the column name is appended after a slash, e.g.
                    // "{base}" with base "/a" and column id gives "/a/id". When LA.Gh returns true
                    // for that value the path stays as written, braces included.
                    if (openBrace == 0 && openBrace < closeBrace) {
                        string attrName = JqD.Q(xPath, openBrace + 1, closeBrace);
                        string attrValue = item.GetAttr(attrName);
                        if (!LA.Gh(attrValue)) {
                            if (closeBrace != xPath.Length - 1) {
                                xPath = attrValue + JqD.H(xPath, closeBrace + 1);
                            } else {
                                xPath = attrValue;
                                if (!xPath.EndsWith("/")) {
                                    xPath += "/";
                                }
                                xPath += columnName;
                            }
                        }
                    } else if (!xPath.StartsWith("/")) {
                        xPath = rootPath + (appendSlash ? "/" : "") + xPath;
                    }
                } else {
                    xPath = rootPath + (appendSlash ? "/" : "") + columnName;
                }
                // valueformat is lower-cased; anything other than delimited or aggregate,
                // including an empty value, goes to the element-map pair.
                string valueFormat = LA.LU(table.j(col, "other:valueformat"), "").ToLower();
                if (valueFormat.Equals("delimited")) {
                    item.SetAttr("delimitedpath#", xPath);
                    item.SetAttr("delimitedname#", columnName);
                } else if (valueFormat.Equals("aggregate")) {
                    item.SetAttr("aggregatepath#", xPath);
                    item.SetAttr("aggregatename#", columnName);
                } else {
                    item.SetAttr("elementmappath#", xPath);
                    item.SetAttr("elementmapname#", columnName);
                }
            }
            // B is built once per instance from the first item that needs it and reused by later
            // calls.
            if (table.U() != null) {
                VEE.d(n, table.U(), item);
                if (D) {
                    if (B == null) {
                        B = new VEk(item, n);
                    }
                    B.p(item, context);
                }
            }
            if (D) {
                context.Call(new VBu(), item, callback);
            } else {
                // The queue holds five pages, e.g. 5000 rows when LA.LQ yields its second argument
                // 1000; the timeout comes from the connection's timeout setting with 60 as the
                // second argument.
                int pageSize = LA.LQ(item.GetAttr("pagesize"), 1000);
                Y = context.Iterate(new VBu(), item);
                Y.SetOverflowPolicy(1);
                Y.SetTimeout(d.JD("timeout", 60));
                Y.SetQueueSize(pageSize * 5);
                gEL stateStore = (gEL)context.GetObject("statestore");
                gqk state = new gqk();
                state.j = Y;
                // The iterator is stored under iteratorid before the first page is pushed, so v
                // can remove it if that push fails; later pages come from Y through S.
                stateStore.VT(item.GetAttr("iteratorid"), state);
                v(item, pageSize, stateStore);
            }
        }
        /// <summary>
        /// Same as w with no requested column names, so no child paths are derived.
        /// </summary>
        public void l(MelmeTro.RSBContext context, VLB table, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
            w(context, null, table, item, callback);
        }
        /// <summary>
        /// Builds JSON column mappings and starts a VBI over dtb, so p must have filled dtb first.
        /// In JSONROWS format a column's path is taken as written or defaults to its name and goes
        /// to dta as a rowcolumnmap pair; otherwise paths are resolved as in t and go to the item
        /// as elementmap pairs keyed by lower-cased column name.
        /// </summary>
        public void w(MelmeTro.RSBContext context, JAM<string> columnNames, VLB table, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
            bool isJsonRows = LA.LU(item.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS");
            for (int index = 0; index < item.GetAttrCount("RepeatElement"); index++) {
                string repeatElement = LA.LU(item.GetAttr("RepeatElement", index), "");
                if (!LA.Gh(repeatElement)) {
                    item.SetAttr("repeatelement", repeatElement, index);
                }
            }
            string rootPath = LA.LU(item.GetAttr("RepeatElement", 0), "");
            bool appendSlash = false;
            if (!rootPath.EndsWith("/")) {
                appendSlash = true;
            }
            int columnCount = table.c();
            DPL<string, string> paths = new DPL<string, string>();
            for (int col = 0; col < columnCount; col++) {
                string xPath = LA.LU(table.j(col, "other:xPath"), "");
                bool pushElementName = LA.LS(table.j(col, "other:pushElementName"), false);
                string columnName = table.Q(col);
                // Columns for which table.S returns 7 are also listed under currencyname#.
                bool isCurrency = table.S(col) == 7;
                if (isCurrency) {
                    item.SetAttr("currencyname#", columnName);
                }
                if (isJsonRows) {
                    if (LA.Gh(xPath)) {
                        xPath = columnName;
                    }
                } else {
                    if (xPath.Length > 0) {
                        int openBrace = xPath.IndexOf('{');
                        int closeBrace = xPath.IndexOf('}');
                        if (openBrace == 0 && openBrace < closeBrace) {
                            string attrName = JqD.Q(xPath, openBrace + 1, closeBrace);
                            string attrValue = item.GetAttr(attrName);
                            if (!LA.Gh(attrValue)) {
                                if (closeBrace != xPath.Length - 1) {
                                    xPath = attrValue + JqD.H(xPath, closeBrace + 1);
                                } else {
                                    xPath = attrValue;
                                    if (!xPath.EndsWith("/")) {
                                        xPath += "/";
                                    }
                                    xPath += columnName;
                                }
                            }
                        } else if (!xPath.StartsWith("/")) {
                            xPath = rootPath + (appendSlash ? "/" : "") + xPath;
                        }
                    } else {
                        xPath = rootPath + (appendSlash ? "/" : "") + columnName;
                    }
                }
                // Columns flagged pushElementName get their own attribute pair and are left out of
                // paths.
                if (pushElementName) {
                    item.SetAttr("repeatnameelementmappath#", xPath);
                    item.SetAttr("repeatnameelementmapname#", columnName.ToLower());
                } else {
                    paths.e(columnName.ToLower(), xPath);
                }
                // Each requested name of the form column.part.part becomes a child of the column's
                // path: parts that pass LA.je are added as "[part]", others as "/part", e.g.
                // address.city under "/root/address" gives "/root/address/city".
                if (columnNames != null) {
                    foreach (string name in columnNames) {
                        if (name.StartsWith(columnName + ".") && !paths.ContainsKey(name)) {
                            string childPath = xPath;
                            string[] parts = LA.oj(name, true, ".");
                            for (int part = 1; part < parts.Length; part++) {
                                if (LA.je(parts[part])) {
                                    childPath = childPath + "[" + parts[part] + "]";
                                } else {
                                    childPath = childPath + "/" + parts[part];
                                }
                            }
                            paths.e(name.ToLower(), childPath);
                        }
                    }
                }
            }
            // JSONROWS mappings go to dta rather than item; dta is the copy made in Q and is
            // handed to B.Q below.
            JAN keys = paths.w();
            while (keys.Tq()) {
                string key = (string)keys.TA();
                if (isJsonRows) {
                    dta.SetAttr("rowcolumnmapname#", paths.S(key));
                    dta.SetAttr("rowcolumnmapalias#", key);
                } else {
                    item.SetAttr("elementmappath#", paths.S(key));
                    item.SetAttr("elementmapname#", key);
                }
            }
            // Unlike t, VEE.n also receives dtb, and B.Q gets dta only in JSONROWS format.
            if (table.U() != null) {
                VEE.n(n, table.U(), item, dtb);
                if (D) {
                    if (B == null) {
                        B = new VEk(item, n);
                    }
                    if (isJsonRows) {
                        B.Q(item, context, isJsonRows, dta);
                    } else {
                        B.Q(item, context, isJsonRows);
                    }
                }
            }
            VBI operation = new VBI();
            operation.G(dtb);
            if (D) {
                context.Call(operation, item, callback);
            } else {
                int pageSize = LA.LQ(item.GetAttr("pagesize"), 1000);
                Y = context.Iterate(operation, item);
                Y.SetOverflowPolicy(1);
                Y.SetQueueSize(pageSize * 5);
                Y.SetTimeout(d.JD("timeout", 60));
                gEL stateStore = (gEL)context.GetObject("statestore");
                gqk state = new gqk();
                state.j = Y;
                // getop is stored next to the iterator so the VBI stays reachable after this call;
                // v removes both entries together on failure.
                VLu getOp = new VLu(operation);
                stateStore.VT(item.GetAttr("iteratorid"), state);
                stateStore.VT("getop", getOp);
                v(item, pageSize, stateStore);
            }
        }
        /// <summary>
        /// Pushes the next page of up to count rows from Y; no state store is passed, so a failure
        /// here leaves the stored entries in place.
        /// </summary>
        public int S(MelmeTro.RSBItem item, int count) {
            int result = v(item, count, null);
            return result;
        }
        /// <summary>
        /// Pushes rows into A until count rows are pushed or the iterator is finished, and returns
        /// how many. HasNext gets -1 before the first row of each pass and 0 while rows keep
        /// coming; when a pass ends short of count, it sleeps 1 ms and tries again. E.g. count 1000
        /// against 2500 available rows returns 1000 and leaves the rest for S.
        /// </summary>
        public int v(MelmeTro.RSBItem item, int count, gEL stateStore) {
            int pushed = 0;
            bool wait = true;
            try {
                while (true) {
                    while (Y.HasNext(wait ? -1 : 0)) {
                        pushed++;
                        Y.Push(this.A);
                        wait = false;
                        // Breaking here ends only the inner pass; the same check after the sleep
                        // ends the outer loop.
                        if (pushed >= count || Y.IsFinished()) {
                            break;
                        }
                    }
                    System.Threading.Thread.Sleep(1);
                    if (pushed >= count || Y.IsFinished()) {
                        break;
                    }
                    wait = true;
                }
            } catch (MelmeTro.RSBException) {
                // Removal happens only when a store and a non-empty iteratorid were given, and the
                // exception is rethrown unchanged.
                string iteratorId = item.GetAttr("iteratorid");
                if (stateStore != null && !LA.Gh(iteratorId)) {
                    stateStore.qX(iteratorId);
                    stateStore.qX("getop");
                }
                throw;
            }
            return pushed;
        }
        protected internal gZr n;
        protected internal DJu I;
        /// <summary>
        /// Iterator set by t or w; v and S read it, so one of those must have run in paging mode
        /// first.
        /// </summary>
        protected internal MelmeTro.RSBIterator Y;
        /// <summary>
        /// Filled by p and read by w and VEE.n.
        /// </summary>
        protected internal gEA<string> dtb;
        protected internal VEk B;
        /// <summary>
        /// Passes U to e on the connection's Og store; any exception is rethrown as RSBException
        /// with an empty first argument and the original message.
        /// </summary>
        public void K() {
            try {
                d.Og().e(U);
            } catch (System.Exception ex) {
                throw new MelmeTro.RSBException("", ex.Message);
            }
        }
        /// <summary>
        /// Calls K every time, even with nothing to write. Then, if operation.Q() has entries,
        /// defines the ErrorInfo table with URI and Description columns and writes one row per
        /// entry, pairing operation.Q() and operation.S() by index.
        /// </summary>
        public void a(VBI operation) {
            try {
                K();
                if (operation == null || operation.Q() == null || operation.Q().Lq() == 0) {
                    return;
                }
                IX store = d.Og();
                DDW[] columns = new DDW[2];
                columns[0] = new DDW("URI", 16, 2000);
                columns[1] = new DDW("Description", 16, 2000);
                store.Q(U, columns);
                for (int index = 0; index < operation.Q().Lq(); index++) {
                    JAL row = new JAL();
                    row.Add(operation.Q().EN(index));
                    row.Add(operation.S().EN(index));
                    store.v(U, row);
                }
            } catch (System.Exception ex) {
                throw new MelmeTro.RSBException("", ex.Message);
            }
        }
        /// <summary>
        /// Builds dtb from the context and item using separator i and character O, and returns
        /// VVI.l's result for it. The first entry of dtb replaces uri index 0; an empty dtb leaves
        /// uri untouched. Run after Q so i reflects uriseparator, and before w, which reads dtb.
        /// </summary>
        public bool p(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
            dtb = VVI.x(context, item, i, this.O);
            bool result = VVI.l(item, dtb, i, this.O);
            if (dtb.Lq() > 0) {
                item.SetAttr("uri", dtb.EN(0), 0);
            }
            return result;
        }
    }
}
