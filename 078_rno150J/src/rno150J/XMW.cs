using System;

namespace rno150J
{
    /// <summary>
    /// This is a base class for the RunSQL Business Objects. It provides general
    /// recordset shaping functionality.
    /// </summary>
    internal class XMW : XYY, YK
    {
        /// <summary>
        /// r and C are the two values compared with aggregateFormat to pick the XML or the JSON
        /// aggregator; aggregateFormat starts as r.
        /// </summary>
        public static string r = "xml";
        public static string C = "json";

        /// <summary>
        /// Holds the first error caught in a callback. While set, s, q, hR and th do nothing.
        /// throwExceptionIfUnresolvedError then rethrows it, wrapping any error that is not an XeW.
        /// </summary>
        protected internal System.Exception exception;

        /// <summary>
        /// The output data map with sanitized paths.
        /// </summary>
        protected internal XFA outputDataMap;

        /// <summary>
        /// The item receiving the values of the current row.
        /// </summary>
        protected internal XCW item;

        /// <summary>
        /// The item receiving the values of the current detail row.
        /// </summary>
        protected internal XCW detailItem;

        /// <summary>
        /// The path of the element that starts a row.
        /// </summary>
        protected internal string docRootPath;

        /// <summary>
        /// The path of the element that starts a detail row.
        /// </summary>
        protected internal string detailPath;

        /// <summary>
        /// The repeating path (ending with /*) that started the current row.
        /// </summary>
        protected internal string repeatPath;

        /// <summary>
        /// One of the two is created each time s enters a path listed in aggregatePaths, chosen by
        /// aggregateFormat; appendToAggregate feeds it and reads its text.
        /// </summary>
        private XMp xmlAggregator;
        private XYZ jsonAggregator;
        /// <summary>
        /// Supplies the row items through BB in the constructor and the flush roots through Be.
        /// When itemSink is null it also receives BL after each flushed row.
        /// </summary>
        protected internal XqY context;
        internal Xbp parser;
        protected internal Yb itemSink;

        /// <summary>
        /// Element paths mapped to columns, matched when the element ends.
        /// </summary>
        protected internal XFA elementDataMap = new XFA();

        /// <summary>
        /// Values staged for columns outside of a row.
        /// </summary>
        protected internal XFF<string, XFW<string>> stagedColumns = new XFF<string, XFW<string>>();

        /// <summary>
        /// The paths that start a row.
        /// </summary>
        protected internal XFF<string, string> rowPaths = new XFF<string, string>();

        /// <summary>
        /// The repeating paths (ending with /*) that start a row.
        /// </summary>
        protected internal XFF<string, string> repeatingPaths = new XFF<string, string>();

        /// <summary>
        /// items holds the finished rows waiting for T. pendingDetailItems holds the detail rows
        /// closed inside the current row; when that row ends they are queued in its place.
        /// </summary>
        protected internal XFU<XCW> items = new XFU<XCW>();
        protected internal XFU<XCW> pendingDetailItems = new XFU<XCW>();

        /// <summary>
        /// Counters of the sibling elements at each depth of nesting.
        /// </summary>
        protected internal XFU<XFA> siblingCounters = new XFU<XFA>();

        /// <summary>
        /// Incremented in countSibling and decremented in q under the same condition (indexRepeats
        /// or inAggregate). siblingCounters is indexed by depth - 1.
        /// </summary>
        protected internal int depth = 0;

        /// <summary>
        /// Path of current XML node, with the indexes of repeated elements.
        /// </summary>
        protected internal XOW curPath = new XOW(1024);

        /// <summary>
        /// Path of current XML node, without indexes.
        /// </summary>
        protected internal XOW curPlainPath = new XOW(1024);

        /// <summary>
        /// Path of current XML node relative to the repeating element.
        /// </summary>
        protected internal XOW curDocPath = new XOW(1024);

        /// <summary>
        /// Track the element in the path at each depth of nesting 
        /// </summary>
        protected internal XFW<int> curPathLen = new XFW<int>();
        /// <summary>
        /// These parallel curPathLen for curPlainPath and curDocPath. Each start element pushes the
        /// builder's length before appending, and q pops it to cut the builder back.
        /// </summary>
        protected internal XFW<int> curPlainPathLen = new XFW<int>();
        protected internal XFW<int> curDocPathLen = new XFW<int>();

        /// <summary>
        /// The namespace prefix of the current element.
        /// </summary>
        protected internal string curPrefix = "";

        protected internal int attrCount = 0;
        protected internal int siblingIndex = 0;
        protected internal bool inRow = false;
        protected internal bool inDetail = false;
        /// <summary>
        /// When true, an unmapped element or attribute inside a row still gets a column named from
        /// its path by buildColumnName. N sets it from isSingleDocument.
        /// </summary>
        public bool d = true;

        /// <summary>
        /// File encoding related, this is the current encoding.
        /// </summary>
        protected internal string curEncoding = "utf-8";

        /// <summary>
        /// The text of the current element.
        /// </summary>
        protected internal XOW text = new XOW();

        /// <summary>
        /// keepPrefixes puts the namespace prefix into counted names and generated column names.
        /// applyDefaultPrefix uses defaultPrefix. indexRepeats adds "[n]" to curPath for repeated
        /// siblings.
        /// </summary>
        protected internal bool keepPrefixes = false;
        protected internal string defaultPrefix = null;
        protected internal bool indexRepeats = true;
        internal XFA Y = new XFA();
        /// <summary>
        /// These hold joined values for paths found in Y. rowColumns collects values outside any
        /// row and is written into every flushed root. repeatColumns is written when the row ends,
        /// and detailColumns when the detail row ends.
        /// </summary>
        internal XFF<string, XOW> rowColumns = new XFF<string, XOW>();
        internal XFF<string, XOW> repeatColumns = new XFF<string, XOW>();
        internal XFF<string, XOW> detailColumns = new XFF<string, XOW>();
        /// <summary>
        /// separator joins repeated values in appendValue. pathSeparator replaces '/' and '[' in
        /// names made by buildColumnName.
        /// </summary>
        private string separator = ",";
        private char pathSeparator = '_';
        private string aggregateFormat = r;
        private XFA aggregatePaths = new XFA();
        private bool inAggregate = false;
        private XOW aggregatePath = new XOW(1024);
        protected internal XFW<int> aggregatePathLen = new XFW<int>();

        /// <summary>
        /// A null context is rejected because both item and detailItem are obtained from ctx.BB()
        /// here.
        /// </summary>
        public XMW(XqY ctx)
        {
            if (ctx == null)
            {
                throw new XeW("RSBXmlBase", "The context must be specified for RSBXmlBase to create items.");
            }
            context = ctx;
            item = ctx.BB();
            detailItem = ctx.BB();
            if (base.r())
            {
                y(true);
            }
        }

        /// <summary>
        /// Passes the flag to the row item and the detail item, then calls p with it.
        /// </summary>
        public void y(bool flag)
        {
            item.CI(flag);
            detailItem.CI(flag);
            p(flag);
        }

        /// <summary>
        /// Single master path, no output map, treated as a single document.
        /// </summary>
        public void j(String docRoot, String masterPath)
        {
            l(docRoot, null, masterPath, true);
        }

        public void l(String docRoot, XFA outputDataMap, String masterPath, bool isSingleDocument)
        {
            XFU<String> arr = new XFU<String>();
            arr.Add(masterPath);
            K(docRoot, outputDataMap, arr, isSingleDocument);
        }

        /// <summary>
        /// N must run first because it creates the parser that u drives. T runs last, so the final
        /// open item and every queued row are emitted only after the whole document is parsed.
        /// </summary>
        public void K(String docRoot, XFA outputDataMap, XFU<String> masterPaths, bool isSingleDocument)
        {
            N(outputDataMap, masterPaths, isSingleDocument);
            u(docRoot);
            T();
        }

        public void N(XFA outputDataMap, XFU<String> masterPaths, bool isSingleDocument)
        {
            parser = new Xbp(this, this);
            parser.iY(false);
            parser.ik(false);
            parser.il(false);

            this.d = isSingleDocument;
            // Keys are normalized with S so they compare equal to the paths built while parsing.
            this.outputDataMap = Q(outputDataMap);

            // With no master path, or with "/", the whole document is one row: inRow is true from
            // the start, so mapped values go straight into item.
            if (masterPaths.X() == 0 || masterPaths.v(0).Equals("/"))
            {
                // Use the root node for indexing in rows.
                this.rowPaths.c("/", "/");
                this.docRootPath = "/";
                inRow = true;
            }
            else
            {
                XFF<String, String> indexedPaths = new XFF<String, String>();

                using (XFN<String> ae3 = masterPaths.D())
                {
                    while (ae3.MoveNext())
                    {
                        String path = ae3.Current;
                        if (path.EndsWith("/*"))
                            repeatingPaths.c(path, path);
                        else
                        {
                            String pth = S(path);
                            indexedPaths.c(pth, pth);
                        }
                    }
                }

                this.rowPaths = indexedPaths;
            }
        }

        /// <summary>
        /// Any error left from an earlier run is rethrown before parsing starts.
        /// </summary>
        public void u(String root)
        {
            throwExceptionIfUnresolvedError();
            parser.X(root);
        }

        public void T()
        {
            throwExceptionIfUnresolvedError();
            // The open item is queued only when G accepts it, and then every queued row is
            // flushed.
            if (G(item))
                items.Add(item);
            flushItems();
        }

        /// <summary>
        /// An empty path is returned unchanged. Otherwise backslashes become '/', a leading '/' is
        /// ensured, a trailing '/' and every "[0]" are removed, and each non-empty segment keeps
        /// only the text after its first ':'. For example "ns:a\b[0]/c:d/" becomes "/a/b/d".
        /// </summary>
        public String S(String path)
        {
            String nullByteRet = path;
            // Will be a relative path to root that we need to sanitize so that
            // it matches the same path as the one with the name spaces
            if (path.Length > 0)
            {
                path = path.Replace("\\", "/");
                if (!path.StartsWith("/"))
                    path = "/" + path;
                if (path.EndsWith("/"))
                    path = XFY.E(path, 0, path.Length - 1);
                path = path.Replace("[0]", "");

                string[] pathParts = XUG.Cr(path, "/");
                path = "";
                for (int i = 0; i < pathParts.Length; i++)
                {
                    if (!XUG.DB(pathParts[i]))
                    {
                        int idx = pathParts[i].IndexOf(':');
                        String tmp = pathParts[i];
                        path = path + "/" + XFY.E(tmp, idx + 1, tmp.Length);
                    }
                }
                nullByteRet = path;
            }

            return nullByteRet;
        }

        /// <summary>
        /// A null map gives an empty one, so outputDataMap is never null after N. Each key is
        /// normalized by S and keeps its column value.
        /// </summary>
        public XFA Q(XFA pem)
        {
            XFA fw = new XFA();

            if (pem == null)
                return fw;

            XFG oe4 = pem.i();
            while (oe4.Ld())
            {
                String key = (String)oe4.LY();
                String val = (String)pem.j(key);
                fw.v(S(key), val);
            }

            return fw;
        }

        private void throwExceptionIfUnresolvedError()
        {
            if (exception != null)
            {
                if (exception is XeW)
                    throw (XeW)exception;
                else
                    throw new XeW("XML parsing error.", XUG.Wx(exception));
            }
        }

        private void flushItems()
        {
            // When base.r() holds and rows exist, the first row's LJ() map goes to XUG.v. The
            // staged and row column maps are then replaced by what XYY.S and XYY.D return.
            if (base.r() && items.X() > 0)
            {
                XUG.v((XFA)items.v(0).LJ());
                stagedColumns = XYY.S(stagedColumns);
                rowColumns = XYY.D(rowColumns);
            }

            // Each queued row gets its own root, and every root receives the same staged values
            // and rowColumns, so values found outside a row repeat in every output row.
            for (int i = 0; i < items.X(); i++)
            {
                XCW root = context.Be();
                if (base.r())
                    root.CI(true);
                root.LO("*");
                root.LZ(items.v(i));

                XFG keys = stagedColumns.T();
                while (keys.Ld())
                {
                    string elName = (string)keys.LY();
                    // A staged column seen several times adds one ee call per value, in arrival
                    // order.
                    foreach (string elVal in stagedColumns.c(elName))
                    {
                        root.ee(elName, elVal);
                    }
                }

                keys = rowColumns.T();
                while (keys.Ld())
                {
                    string elName = (string)keys.LY();
                    root.ee(elName, rowColumns.c(elName).ToString());
                }

                // Each root is handed on right after it is filled, to itemSink when one is set,
                // otherwise to the context.
                if (itemSink == null)
                    context.BL();
                else
                    itemSink.hV(context);
            }
        }

        /// <summary>
        /// Counts the element among its siblings and appends its index to the paths
        /// if it repeats.
        /// </summary>
        private void countSibling(string name)
        {
            depth++;
            if (keepPrefixes)
                name = curPrefix + ":" + name;

            // There is one counter map per depth. Going deeper adds a map; at a shallower depth,
            // the maps of deeper levels are cleared, so counts restart under each new parent.
            if (siblingCounters.X() < depth)
            {
                siblingCounters.Add(new XFA());
            }
            else if (depth < siblingCounters.X())
            {
                for (int i = depth; i < siblingCounters.X(); i++)
                    siblingCounters.v(i).Clear();
            }

            // The element that starts a row keeps an unindexed path. With row path "/a/b", the
            // second <b> keeps curPath "/a/b" instead of "/a/b[1]", so q still finds instrPath
            // equal to docRootPath and ends that row.
            if (curPath.ToString().Equals(docRootPath) || curPath.ToString().Equals(detailPath))
            {
                siblingIndex = 0;
            }
            else
            {
                // The first sibling of a name stores 0, the next 1, and so on. Three <item>
                // siblings get the paths ".../item", ".../item[1]" and ".../item[2]".
                int count = 0;
                if (siblingCounters.v(depth - 1).ContainsKey(name))
                {
                    count = (int)siblingCounters.v(depth - 1).j(name);
                    count++;
                    siblingCounters.v(depth - 1).v(name, count);
                }
                else
                {
                    siblingCounters.v(depth - 1).v(name, count);
                }
                siblingIndex = count;
                if (siblingIndex >= 1)
                {
                    if (indexRepeats)
                        curPath.CB("[").CB(siblingIndex).CB("]");
                    if (inAggregate)
                        aggregatePath.CB("[").CB(siblingIndex).CB("]");
                }
            }
        }

        /// <summary>
        /// Builds a column name from the current path relative to the row.
        /// </summary>
        private string buildColumnName(string name)
        {
            // In a detail row the name is curPlainPath after docRootPath and its '/'. In a row it
            // is curPath after docRootPath; when docRootPath is "/", only the leading '/' is
            // skipped.
            if (inDetail)
            {
                if (detailPath.Length <= curPlainPath.j())
                    name = XFY.f(curPlainPath, docRootPath.Length + 1);
            }
            else if (inRow)
            {
                int len = docRootPath.Length;
                if (len == 1 && docRootPath.Equals("/"))
                    name = XFY.f(curPath, len);
                else if (len < curPath.j())
                    name = XFY.f(curPath, len + 1);
            }

            // '/' and '[' become pathSeparator, while '.' and ']' are dropped. With docRootPath
            // "/r/row" and curPath "/r/row/addr/line[1]", the name is "addr/line[1]", which
            // becomes "addr_line_1".
            char[] chars = new char[name.Length];
            int n = 0;
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (ch == '/' || ch == '[')
                {
                    chars[n] = pathSeparator;
                    n++;
                }
                else if (ch != '.' && ch != ']')
                {
                    chars[n] = ch;
                    n++;
                }
            }
            return new string(chars, 0, n);
        }

        private string applyDefaultPrefix(string name)
        {
            string ret = name;
            // The prefix is added only when defaultPrefix is set and the name has no ':' of its
            // own.
            if (defaultPrefix != null && !XUG.DB(defaultPrefix) && name.IndexOf(':') == -1)
                ret = defaultPrefix + ":" + name;
            return ret;
        }

        public void hR(string data)
        {
            if (exception == null)
            {
                try
                {
                    // A failure is stored in exception rather than thrown from the callback; u or
                    // T raise it later.
                    this.text.CB(XUG.WD(data));
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
        }

        /// <summary>
        /// Starts an element.
        /// </summary>
        public void s(String uri, String localName, String qualifiedName, bool isStreamed)
        {
            if (exception != null)
                return;

            // The prefix comes from the qualified name and is kept only when keepPrefixes is set.
            // The local name drops anything up to its ':'.
            int idx = qualifiedName.IndexOf(':');
            if (keepPrefixes && idx > 0)
                curPrefix = XFY.E(qualifiedName, 0, idx);

            idx = localName.IndexOf(':');
            if (idx > 0)
                localName = XFY.A(localName, idx + 1);

            try
            {
                attrCount = parser.Q().c();

                // Build the original path and the modified path.
                string instrPath = curPath.ToString() + "/*";
                // Each builder's length is saved before appending, so q can restore the parent
                // path exactly.
                curPathLen.Add(curPath.j());
                curPath.CB("/").CB(localName);
                curPlainPathLen.Add(curPlainPath.j());
                curPlainPath.CB("/").CB(localName);
                curDocPathLen.Add(curDocPath.j());
                curDocPath.CB("/").CB(localName);
                // modrPath is the indexed path and modDocPath the plain one. Row paths may match
                // either form, and docRootPath always takes the plain form.
                String modrPath = curPath.ToString();
                String modDocPath = curPlainPath.ToString();

                if (inAggregate)
                {
                    aggregatePathLen.Add(aggregatePath.j());
                    aggregatePath.CB("/").CB(keepPrefixes && !XUG.DB(curPrefix) ? curPrefix + ":" : "").CB(localName);
                }

                // Runs after curPath is extended, so any "[n]" index lands after the new element
                // name.
                if (indexRepeats || inAggregate)
                    countSibling(localName);

                // Row starts are checked only outside a row, so a matching element nested in a row
                // does not restart it.
                if (!inRow)
                {
                    if (repeatingPaths.ContainsKey(instrPath))
                    {
                        // Need to exactly match one element in an array of elements.
                        repeatPath = instrPath;
                        curDocPath.m(0);
                        curDocPathLen.Clear();
                        curDocPathLen.S(curPathLen);
                        curDocPathLen.Add(curPath.j());
                        curDocPath.CB(instrPath);
                        docRootPath = modDocPath;
                        inRow = true;
                    }
                    else if (rowPaths.ContainsKey(modrPath) || rowPaths.ContainsKey(modDocPath))
                    {
                        inRow = true;
                        docRootPath = modDocPath;
                    }
                }

                if (modDocPath.Equals(detailPath))
                    inDetail = true;

                // An aggregate starts only inside a row and never while one is open. The plain
                // path or the path relative to the repeat element must be listed in
                // aggregatePaths.
                if (!inAggregate && inRow && aggregatePaths.c() > 0)
                {
                    if (aggregatePaths.ContainsKey(modDocPath) || aggregatePaths.ContainsKey(curDocPath.ToString()))
                    {
                        inAggregate = true;
                        aggregatePath.m(0);
                        aggregatePathLen.Clear();
                        aggregatePathLen.Add(aggregatePath.j());
                        aggregatePath.CB("/").CB(keepPrefixes && !XUG.DB(curPrefix) ? curPrefix + ":" : "")
                            .CB(localName);
                        // The start element is counted here only when it was not counted above;
                        // otherwise the index found above is added to the fragment path.
                        if (!indexRepeats)
                            countSibling(localName);
                        else if (siblingIndex >= 1)
                            aggregatePath.CB("[").CB(siblingIndex).CB("]");
                        if (aggregateFormat.Equals(r))
                        {
                            xmlAggregator = new XMp();
                            xmlAggregator.j(false);
                        }
                        else if (aggregateFormat.Equals(C))
                        {
                            jsonAggregator = new XYZ();
                            jsonAggregator.r(true);
                            jsonAggregator.w(true);
                        }
                    }
                }

                // Attribute mapping goes in this order. First outputDataMap by indexed path,
                // staged when outside a row. Then outputDataMap by plain path in a detail row.
                // Then Y, joined into a column map rather than written. Last, an auto-named column
                // when d is set inside a row.
                for (int i = 0; i < attrCount; i++)
                {
                    string column = null;
                    string attrPath = modrPath + "@" + parser.ii(i);
                    if (outputDataMap.ContainsKey(attrPath))
                    {
                        column = (string)outputDataMap.j(attrPath);
                        if (!inRow)
                        {
                            stageColumn(column, parser.ie(i));
                            column = null;
                        }
                    }
                    else if (inDetail && outputDataMap.ContainsKey(modDocPath + "@" + parser.ii(i)))
                    {
                        column = (string)outputDataMap.j(modDocPath + "@" + parser.ii(i));
                    }
                    else if (this.Y.ContainsKey(attrPath))
                    {
                        column = (string)this.Y.j(attrPath);
                        if (inDetail)
                            appendValue(detailColumns, column, XUG.WD(parser.ie(i)));
                        else if (inRow)
                            appendValue(repeatColumns, column, XUG.WD(parser.ie(i)));
                        else
                            appendValue(rowColumns, column, XUG.WD(parser.ie(i)));
                        column = null;
                    }
                    else if (d && inRow)
                    {
                        // The name is the element's column name plus "@" and the attribute name.
                        // At "/r/row/x" with docRootPath "/r/row", attribute id gives "x@id".
                        column = buildColumnName("/") + "@" + parser.ii(i);
                        if (keepPrefixes && !XUG.DB(curPrefix))
                            column = curPrefix + ":" + column;
                    }

                    if (column != null)
                    {
                        // Inside an aggregate, attributes go only into an XML fragment; a JSON
                        // aggregate does not receive them.
                        if (inAggregate)
                        {
                            if (aggregateFormat.Equals(r))
                                appendToAggregate(aggregatePath.ToString() + "@" + parser.ii(i), XUG.WD(parser.ie(i)));
                        }
                        else
                        {
                            addColumnValue(applyDefaultPrefix(column), XUG.WD(parser.ie(i)));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            // text is reset at every start and end, so at an element's end it holds only the text
            // after its last child.
            this.text.m(0);
        }

        /// <summary>
        /// Ends an element.
        /// </summary>
        public void q(String uri, String localName, String qualifiedName, bool isStreamed)
        {
            if (exception != null)
                return;

            // Mirrors the depth increment in countSibling.
            if (indexRepeats || inAggregate)
                depth--;

            if (localName.IndexOf(':') > 0)
                localName = XFY.A(localName, localName.IndexOf(':') + 1);

            // Captured before the paths are cut back at the end of the method, so the lookups
            // below use this element's own path.
            String instrPath = curPath.ToString();
            String modPath = curPlainPath.ToString();
            try
            {
                // Element mapping goes in this order. First outputDataMap by indexed path, then
                // elementDataMap by plain path; both are staged when outside a row. Then Y, joined
                // into a column map. Then outputDataMap by plain path in a detail row. Last, an
                // auto-named column.
                String ci5 = null;
                if (outputDataMap.ContainsKey(instrPath))
                {
                    ci5 = (String)outputDataMap.j(instrPath);
                    if (!inRow)
                    {
                        stageColumn(ci5, this.text.ToString());
                        ci5 = null;
                    }
                }
                else if (elementDataMap.ContainsKey(modPath))
                {
                    ci5 = (String)elementDataMap.j(modPath);
                    if (!inRow)
                    {
                        stageColumn(ci5, this.text.ToString());
                        ci5 = null;
                    }
                }
                else if (this.Y.ContainsKey(modPath))
                {
                    ci5 = (String)this.Y.j(modPath);
                    if (inDetail)
                        appendValue(detailColumns, ci5, this.text.ToString());
                    else if (inRow)
                        appendValue(repeatColumns, ci5, this.text.ToString());
                    else
                        appendValue(rowColumns, ci5, this.text.ToString());
                    ci5 = null;
                }
                else if (inDetail && outputDataMap.ContainsKey(modPath))
                {
                    ci5 = (String)outputDataMap.j(modPath);
                }
                else if (d && inRow)
                {
                    ci5 = buildColumnName("/");
                    // With repeats indexed, a non-empty element drops its own index suffix, so for
                    // example "item_2" is reported as "item", and its position is kept in
                    // xml:repeatElementOrder.
                    if (this.text.j() > 0 && indexRepeats)
                    {
                        string suffix = "_" + XUG.DQ(siblingIndex);
                        if (siblingIndex > 0)
                            ci5 = XFY.E(ci5, 0, ci5.Length - suffix.Length);
                    }
                    if (keepPrefixes && !XUG.DB(curPrefix))
                        ci5 = curPrefix + ":" + ci5;
                }

                // Inside an aggregate the text goes to the fragment even when a column was found
                // above.
                if (inAggregate)
                {
                    appendToAggregate(aggregatePath.ToString(), this.text.ToString());
                }
                else if (ci5 != null)
                {
                    addColumnValue(applyDefaultPrefix(ci5), this.text.ToString());
                    // Every column written here also records its name under
                    // "xml:repeatElementOrder".
                    addColumnValue("xml:repeatElementOrder", ci5);
                }

                // This is the row end. Joined repeatColumns values are written first. Then either
                // the pending detail rows, each merged with item by XUG.VV, or item itself are
                // queued, and item is replaced by f(context, item).
                if (instrPath.Equals(docRootPath))
                {
                    // The row ends here.
                    if (base.r())
                        repeatColumns = XYY.D(repeatColumns);
                    XFG keys = repeatColumns.T();
                    while (keys.Ld())
                    {
                        string name = (string)keys.LY();
                        addColumnValue(name, repeatColumns.c(name).ToString());
                    }
                    repeatColumns.Clear();
                    inRow = false;

                    if (pendingDetailItems.X() > 0)
                    {
                        using (XFN<XCW> it = pendingDetailItems.D())
                        {
                            while (it.MoveNext())
                            {
                                XCW detail = it.Current;
                                XUG.VV(item, detail, false);
                                items.Add(detail);
                            }
                        }
                        pendingDetailItems = new XFU<XCW>();
                    }
                    else if (XUG.DB(repeatPath) || !(docRootPath + "/*").Equals(repeatPath))
                    {
                        items.Add(item);
                    }

                    item = f(context, item);
                    if (!XUG.DB(repeatPath))
                        docRootPath = XFY.E(repeatPath, 0, repeatPath.Length - 2);
                }
                else if (modPath.Equals(detailPath))
                {
                    // The detail row ends here.
                    if (base.r())
                        detailColumns = XYY.D(detailColumns);
                    XFG keys = detailColumns.T();
                    while (keys.Ld())
                    {
                        string name = (string)keys.LY();
                        addColumnValue(name, detailColumns.c(name).ToString());
                    }
                    detailColumns.Clear();
                    inDetail = false;
                    pendingDetailItems.Add(detailItem);
                    detailItem = f(context, detailItem);
                }
            }
            catch (Exception e)
            {
                exception = e;
            }

            // The closing name must match the last segment of the plain path. Otherwise an
            // "Unbalanced element tag" error is stored and the plain path is left as is, while the
            // other two paths are still cut back.
            int last = curPlainPathLen.b() - 1;
            if (XFY.f(curPlainPath, curPlainPathLen.G(last) + 1).Equals(localName))
            {
                curPlainPath.m(curPlainPathLen.G(last));
                curPlainPathLen.D(last);
            }
            else
            {
                exception = new XeW("RSBXmlBaseFireEndElement", "Unbalanced element tag: " + localName);
            }

            last = curPathLen.b() - 1;
            curPath.m(curPathLen.G(last));
            curPathLen.D(last);

            last = curDocPathLen.b() - 1;
            curDocPath.m(curDocPathLen.G(last));
            curDocPathLen.D(last);

            // The pop is skipped when there are no saved lengths, or when appendToAggregate has
            // just closed the aggregate and cleared inAggregate.
            if (inAggregate)
            {
                last = aggregatePathLen.b() - 1;
                if (last >= 0)
                {
                    aggregatePath.m(aggregatePathLen.G(last));
                    aggregatePathLen.D(last);
                }
            }

            curPrefix = "";
            this.text.m(0);
        }

        public void th(string name, string data)
        {
            if (exception == null)
            {
                this.text.CB(data);
            }
        }

        /// <summary>
        /// Comments, declarations and the other parser events below are accepted and ignored.
        /// </summary>
        public void hk(string data)
        {
        }

        public void tn(int type, string data)
        {
        }

        public void te(string name, string[] values)
        {
        }

        public void hx(string data)
        {
        }

        public void hW(string data)
        {
        }

        public void hq(string data)
        {
        }

        public void tB(string target, string data)
        {
        }

        public void hM(string data)
        {
        }

        private void stageColumn(string column, string value)
        {
            // A column keeps every staged value in a list, and flushItems writes each of them.
            if (!stagedColumns.ContainsKey(column))
            {
                stagedColumns.c(column, new XFW<string>());
            }
            stagedColumns.c(column).Add(value);
        }

        private void appendValue(XFF<string, XOW> columns, string column, string value)
        {
            // Repeated values are joined with separator, so "a" then "b" gives "a,b".
            if (columns.ContainsKey(column))
                columns.c(column).CB(separator).CB(value);
            else
                columns.c(column, new XOW(value));
        }

        /// <summary>
        /// Writes a column value to the current row or detail row.
        /// </summary>
        private void addColumnValue(string name, string value)
        {
            XCW target = item;
            if (inDetail)
                target = detailItem;

            // When base.r() is false the name goes through XUG.Dx. A name containing '@' is split
            // on it, each part is passed through separately, and the '@' is put back between the
            // parts.
            if (!base.r())
            {
                if (name.IndexOf('@') > 0)
                {
                    string[] parts = XUG.Cr(name, "@");
                    XOW sb = new XOW();
                    for (int i = 0; i < parts.Length; i++)
                    {
                        sb.CB(XUG.Dx(parts[i]));
                        if (i < parts.Length - 1)
                            sb.CB("@");
                    }
                    name = sb.ToString();
                }
                else
                {
                    name = XUG.Dx(name);
                }
            }
            target.ee(name, value);
        }

        /// <summary>
        /// Adds a value to the aggregated document and writes the document
        /// once its element is closed.
        /// </summary>
        private void appendToAggregate(string path, string value)
        {
            // An index is removed only from the first segment, which is the aggregate's own
            // element. "/item[2]/name" becomes "/item/name", "/item[2]@id" becomes "/item@id", and
            // indexes in deeper segments stay.
            int bracket = path.IndexOf('[', 1);
            int slash = path.IndexOf('/', 1);
            int at = path.IndexOf('@', 1);

            if (bracket > 0 && (slash < 0 || bracket < slash))
            {
                if (at > 0 && slash < 0)
                    path = XFY.E(path, 0, bracket) + XFY.A(path, at);
                else
                    path = XFY.E(path, 0, bracket) + (slash > 0 ? XFY.A(path, slash) : "");
            }

            if (aggregateFormat.Equals(r))
                xmlAggregator.v(path, value);
            else if (aggregateFormat.Equals(C))
                jsonAggregator.c(path, value);

            // When the aggregate's own element closes (its plain or relative path is listed, and
            // the value is not an attribute), the whole fragment is written to the listed column
            // and aggregation stops.
            string plainPath = curPlainPath.ToString();
            string docPath = curDocPath.ToString();
            if (inRow && (aggregatePaths.ContainsKey(plainPath) || aggregatePaths.ContainsKey(docPath)) && at < 0)
            {
                if (aggregateFormat.Equals(r))
                {
                    if (aggregatePaths.ContainsKey(plainPath))
                        addColumnValue((string)aggregatePaths.j(plainPath), xmlAggregator.ToString());
                    else
                        addColumnValue((string)aggregatePaths.j(docPath), xmlAggregator.ToString());
                }
                else if (aggregateFormat.Equals(C))
                {
                    if (aggregatePaths.ContainsKey(plainPath))
                        addColumnValue((string)aggregatePaths.j(plainPath), jsonAggregator.ToString());
                    else
                        addColumnValue((string)aggregatePaths.j(docPath), jsonAggregator.ToString());
                }
                inAggregate = false;
            }
        }
    }
}
