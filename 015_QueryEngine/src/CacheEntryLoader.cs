/*
 * Loads named view definitions from a markup file and serves them as virtual tables. The file is
 * read once, through the nested ViewFileParser, into two parallel arrays of view names and query
 * texts, and every public method calls EnsureLoaded first. A view's columns come from running its
 * query once and caching the result by view index. RewriteTable swaps a table clause that names a
 * view for a nested clause holding the view's parsed select, and each query is checked so that it
 * reads from no name that is itself a view.
 */
namespace QueryEngine {

    using System;

    internal sealed class CacheEntryLoader : ViewProvider {

        /// <summary>
        /// Parallel with viewQueries: the view at index i has its query at the same index. The
        /// array stays null until EnsureLoaded has read the file.
        /// </summary>
        private string[] viewNames;

        private string[] viewQueries;

        /// <summary>
        /// Holds one slot per view index and is allocated on the first GetColumns call; a null slot
        /// means that view's columns are not loaded yet.
        /// </summary>
        private ColumnDefinition[][] columnCache;

        private ConnectionBase connection;

        private string fileName;

        public CacheEntryLoader(ConnectionBase connectionBase, string definitionFile) {
            this.connection = connectionBase;
            this.fileName = definitionFile;
        }

        /// <summary>
        /// The kind argument is not consulted: every kind gets the loader's own view-name array,
        /// not a copy.
        /// </summary>
        public override string[] GetNames(string kind) {
            EnsureLoaded();
            string[] result = viewNames;
            return result;
        }

        public override ColumnDefinition[] GetColumns(string viewName) {
            EnsureLoaded();
            int index;
            ColumnDefinition[] columns, result;
            // A null or empty name, or a name that is not a view, gives null rather than an
            // exception. Names are compared without case, so with views "Sales" and "Stock",
            // "sales" finds index 0 while "Orders" returns null.
            bool ok = !StringHelper.IsNullOrEmpty(viewName);
            if (!ok) {
                result = null;
            } else {
                index = StringHelper.IndexOfIgnoreCase(viewNames, viewName);
                ok = index >= 0;
                if (!ok) {
                    result = null;
                } else {
                    ok = !(this.columnCache == null);
                    if (!ok) {
                        this.columnCache = new ColumnDefinition[viewNames.Length][];
                    }
                    columns = this.columnCache[index];
                    ok = !(columns == null);
                    if (!ok) {
                        // The view query runs against the connection only on the first request for
                        // that view. If it yields null, the slot stays empty and the query runs
                        // again next time.
                        columns = this.LoadColumns(viewQueries[index]);
                        this.columnCache[index] = columns;
                    }
                    result = columns;
                }
            }
            return result;
        }

        public override IQueryClause RewriteTable(IQueryClause table) {
            EnsureLoaded();

            // The lookup ignores case. A table that names no view is returned as the same object,
            // and CachedDatabase's rewriter relies on this to detect a change by reference.
            int index = StringHelper.IndexOfIgnoreCase(viewNames, table.GetName());
            bool found = index >= 0;
            if (!found) {
                return table;
            } else {
                string queryText = viewQueries[index];
                ColumnCheck query = this.ParseViewQuery(queryText);

                // The new clause keeps the original's other parts but gets a prefixed name and the
                // view's select as its body. For example, a table "Sales" becomes
                // "NESTED_QUERYSales".
                var nested = new IQueryClause(table.t(), table.L(), "NESTED_QUERY" + table.GetName(), table.p(), table.F(), table.i(), query.GetSelect(), table.e(), table.M());
                return nested;
            }
        }

        /// <summary>
        /// Runs the view query and takes only the column definitions from its result set; no rows
        /// are read.
        /// </summary>
        private ColumnDefinition[] LoadColumns(string queryText) {
            IResultSet results = null;
            QueryCommand command = null;
            try {
                ColumnCheck query = this.ParseViewQuery(queryText);
                command = new QueryCommand();
                command.SetConnection(this.connection);
                command.SetQuery(query);
                command.G(1);
                command.cg();
                command.j(2);
                results = command.Execute(new ParameterList());
                ColumnDefinition[] columns = results.GetColumns();
                return columns;
            } finally {
                bool missing = results == null;
                if (!missing) {
                    results.Close();
                }
                missing = command == null;
                if (!missing) {
                    command.Close();
                }
            }
        }

        /// <summary>
        /// Loads at most once, with a non-null viewNames marking the file as read, so later changes
        /// to the file are not seen by this instance.
        /// </summary>
        private void EnsureLoaded() {
            bool loaded = !(viewNames == null);
            if (!loaded) {
                var parser = new ViewFileParser();
                parser.Load(this.fileName);
                viewNames = parser.GetViewNames();
                viewQueries = parser.GetViewQueries();
            }
        }

        /// <summary>
        /// Needs viewNames to be loaded, which holds because its callers run EnsureLoaded first. A
        /// null text, a parse error or a query without a select part each throws a
        /// ConnectionException.
        /// </summary>
        private ColumnCheck ParseViewQuery(string queryText) {
            bool valid = !(queryText == null);
            if (!valid) {
                throw new ConnectionException("ViewDefinition", "The defined query is null. ");
            }
            ColumnCheck query = ColumnCheck.Parse(queryText);
            valid = query.ParseError == null;
            if (!valid) {
                throw new ConnectionException("ViewDefinition", "Invalid view query. Query:" + query.GetText() + ", Error:" + StringHelper.Describe(query.ParseError));
            }
            valid = !(query.GetSelect() == null);
            if (!valid) {
                throw new ConnectionException("ViewDefinition", "The view query must be a select query. Query:" + query.GetText() + ". ");
            }
            // Every table in the FROM part is compared, without case, against every view name, so
            // a view query may refer only to names that are not views, itself included.
            IReferenceList<IQueryClause> tables = TableNameHelper.CollectTables(query.GetFrom());
            int count = tables.Count();
            int k = 0;
            while (k < count) {
                IQueryClause table = tables.Get(k);
                int m = 0;
                while (m < viewNames.Length) {
                    string viewName = viewNames[m];
                    valid = !StringHelper.EqualsIgnoreCase(viewName, table.GetName());
                    if (!valid) {
                        throw new ConnectionException("ViewDefinition", "The defined view name is same with table name. View Name:" + viewName + ". ");
                    }
                    m++;
                }
                k++;
            }
            ColumnCheck result = query;
            return result;
        }

        /// <summary>
        /// Turns the element nesting of the decoded file into view entries. depth counts open
        /// elements: elements at depth two are views, and the text of a "query" child at depth
        /// three becomes that view's query.
        /// </summary>
        internal sealed class ViewFileParser : IFileDeleter, ICharWriter {

            private CharDecoder decoder;
            private MarkupParser parser;
            private ObjectList<string> names;
            private ObjectList<string> queries;
            private TextBuilder text;
            private int depth;
            private string currentQuery;

            public ViewFileParser() {
                // Bytes are decoded as UTF-8, and the resulting characters come back to this
                // instance's WriteChars.
                this.decoder = new CharDecoder("utf-8", this);
                this.text = new TextBuilder();
                this.depth = 0;
            }

            public void Load(string path) {
                bool ready = !(parser == null);
                if (!ready) {
                    // The parser gets this instance as its handler and is created only here, so
                    // WriteChars drops any characters that arrive before Load.
                    parser = new MarkupParser(this);
                    parser.SetOptions("StringProcessingOptions=3");
                }
                ready = !(decoder == null);
                if (!ready) {
                    this.decoder = new CharDecoder("utf-8", this);
                }
                // Depth and both lists are reset, so each Load starts a fresh set of views instead
                // of appending to an earlier one.
                this.depth = 0;
                names = new ObjectList<string>();
                queries = new ObjectList<string>();
                FileReaderStream stream = null;
                try {
                    stream = new FileReaderStream(path);
                    byte[] buffer = new byte[1024];
                    int read;
                    // Read and decode failures become a ConnectionException without their cause.
                    // An error while opening the file is not wrapped.
                    try {
                        while ((read = stream.Read(buffer, 0, 1024)) > 0) {
                            this.decoder.Write(buffer, 0, read);
                        }
                    } catch (Exception) {
                        throw new ConnectionException("DefinedViewsDefinition", "Unable to read from the file.");
                    }
                } finally {
                    ready = stream == null;
                    if (!ready) {
                        stream.Close();
                    }
                }
            }

            public string[] GetViewNames() {
                bool present = !(names == null);
                if (!present) {
                    var empty = new string[0];
                    return empty;
                }
                string[] result = names.ToArray(typeof(string));
                return result;
            }

            public string[] GetViewQueries() {
                bool present = !(queries == null);
                if (!present) {
                    var empty = new string[0];
                    return empty;
                }
                string[] result = queries.ToArray(typeof(string));
                return result;
            }

            /// <summary>
            /// Text is kept only while exactly three elements are open, that is, inside a child of
            /// a view element.
            /// </summary>
            public void DeleteFile(string value) {
                bool outside = !(this.depth == 3);
                if (!outside) {
                    this.text.Append(value);
                }
            }

            /// <summary>
            /// A closing "query" element at depth three saves the collected text as the current
            /// query. The depth is lowered on every close.
            /// </summary>
            public void DeleteFolder(string name) {
                int level = this.depth;
                switch (level) {
                case 3:
                    bool other = !StringHelper.EqualsIgnoreCase("query", name);
                    if (!other) {
                        this.currentQuery = this.text.ToString();
                        this.text.SetLength(0);
                    }
                    break;
                case 2:
                    this.names.Add(name);
                    // Closing an element at depth two records the element name as the view name
                    // with the last captured query. With no query child the query is null.
                    this.queries.Add(currentQuery);
                    this.currentQuery = null;
                    break;
                }
                this.depth--;
            }

            public void DeleteIndexed(int index, string value) {
            }

            public void PurgeFile(string value) {
            }

            public void ClearFile(string value) {
            }

            /// <summary>
            /// Opening any element raises the depth and discards the text collected so far.
            /// </summary>
            public void UnlinkFile(string name) {
                this.depth++;
                this.text.SetLength(0);
            }

            public void WriteChars(char[] buffer, int offset, int count) {
                bool ready = !(parser == null);
                if (!ready) {
                    return;
                }
                parser.Write(buffer, offset, count);
            }
        }
    }

}
