/*
 * Works out the projection for a read: which item expressions to request and how result attribute
 * names map back to output column names. The constructor loads the select list, tables, columns
 * and separator from the connection, and SetPrefix and SetSimpleNames are set before Build. Build
 * takes one of three routes: it uses the prefix as the single item, emits '*' when the select list
 * covers the columns exactly, or groups the selected paths into items through MapAliases. AddPath
 * records each selected path and counts the paths that share a last segment, and MapAliases reads
 * those counts. GetItems and GetAliasMap hand out the results.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine {
    internal class ProjectionBuilder {
        public ProjectionBuilder SetPrefix(String value) { prefix = value; return this; }
        public ProjectionBuilder SetSimpleNames(bool value) { simpleNames = value; return this; }
        public ConnectionContext3 GetAliasMap() { return aliasMap; }
        public NodeList<Expression> GetItems(bool sorted) {
            // With sorted true, the item list is rebuilt in the order of the names after
            // StringUtil.jv. Later calls therefore see the same order.
            if (sorted) {
                string[] names = new string[items.fv()];
                ConnectionContext3 byName = new ConnectionContext3();
                for (int i = 0; i < items.fv(); ++i) {
                    names[i] = items.A(i).e();
                    byName.R(names[i], items.A(i));
                }
                StringUtil.jv(names);
                items.Clear();
                foreach (string name in names) {
                    items.Add((Expression)byName.U(name));
                }
            }
            return items;
        }
        #region Internal util methods
        /// <summary>
        /// Each segment goes to api as it is and to fh inside double quotes, with the separator
        /// between segments. When the next segment passes the ml check, it is written in brackets
        /// right after the current one and then skipped. For segments a, 1, b with '.' and ml
        /// holding on 1, api gets a[1].b and fh gets "a"[1]."b".
        /// </summary>
        public static void AppendPath(String path, SqlBuilder api, SqlBuilder fh, char separatorChar) {
            String[] segments = StringUtil.wx(path, separatorChar);
            for (int i = 0; i < segments.Length; ++i) {
                String comp = segments[i];

                api.Py(comp);
                fh.Py("\"").Py(comp).Py("\"");

                if (i + 1 < segments.Length && StringUtil.ml(segments[i + 1])) {
                    // Append "index" to the path (e.g. path[1])
                    api.Py("[").Py(segments[i + 1]).Py("]");
                    fh.Py("[").Py(segments[i + 1]).Py("]");
                    ++i;
                }

                // After a bracketed segment, i already points at the index segment, so no
                // separator is written after the final segment in either case.
                if (i < segments.Length - 1) {
                    api.Py(separatorChar);
                    fh.Py(separatorChar);
                }
            }
        }
        private void AddItem(String itm) {
            Expression item;
            // The literal * becomes a select-all clause; any other text becomes a column reference
            // with that name.
            if (itm.Equals("*")) {
                item = new ProjectionClause();
            } else {
                item = new ColumnExpression(itm);
            }
            items.Add(item);
        }
        #endregion

        private String prefix = null;
        private bool simpleNames = false;

        /// <summary>
        /// Maps each selected path to its AttributePath; filled by AddPath.
        /// </summary>
        private readonly ConnectionContext3 paths = new ConnectionContext3();
        /// <summary>
        /// Maps a last path segment to the number of selected paths that end in it.
        /// </summary>
        private readonly ConnectionContext3 nameCounts = new ConnectionContext3();
        /// <summary>
        /// Maps a result attribute name to an output column name.
        /// </summary>
        private readonly ConnectionContext3 aliasMap = new ConnectionContext3();
        private readonly NodeList<Expression> items = new NodeList<Expression>();

        private readonly NodeList<Expression> selectList;
        private readonly ColumnMetadataCollection columns;
        private readonly TableList tables;

        private readonly char separator;

        public ProjectionBuilder(DataConnection connection, CommandParameter com) {
            selectList = com.S().fJ();
            tables = connection.QueryTables(connection.GetCatalogName(), connection.GetSchemaName(), com.S().A());
            columns = connection.QueryColumns(connection.GetCatalogName(), connection.GetSchemaName(), com.U().A());
            separator = DynamoDbHelper.GetSeparatorChar(connection);
        }
        public ProjectionBuilder Build() {
            #region !NonEmpty
            // When the prefix check passes, the prefix is the only item requested and the select
            // list is never read. Every column with an other:fullpath value then maps that path to
            // its column name.
            if (!StringUtil.wF(prefix)) {
                AddItem(prefix);
                for (int i = 0; i < columns.g(); ++i) {
                    String pe = columns.GetProperty(i, "other:fullpath");
                    if (!StringUtil.wF(pe)) {
                        aliasMap.R(pe, columns.GetColumnName(i));
                    }
                }

                return this;
            }
            #endregion

            // Select items are recorded up to a document() call; items after that call are not
            // recorded.
            bool docFound = false;
            IExpressionEnumerator<Expression> entries = selectList.fr();
            try {
                while (entries.MoveNext()) {
                    Expression selectItem = entries.Current;
                    if (selectItem is AggregateTerm && StringUtil.Ay(selectItem.e(), "document")) {
                        docFound = true;
                        break;
                    }

                    AddPath(selectItem.e());
                }
            } finally {
                entries?.Dispose();
            }

            // The copied paths are checked off against every column name. '*' is possible only if
            // each column was selected and nothing is left over. Columns id and name with select
            // id, name give '*'; select id alone, or select id plus an unknown path, does not.
            ConnectionContext3 tmp = (ConnectionContext3)paths.Clone();
            // When document() was found, this column check is skipped, and '*' is used only if no
            // path came before document().
            if (docFound == false) {
                docFound = true;
                foreach (IColumnInfo doc in columns.GetAllColumns()) {
                    if (tmp.ContainsKey(doc.mf())) {
                        tmp.Remove(doc.mf());
                    } else {
                        docFound = false;
                        break;
                    }
                }
            }

            // A '*' projection keeps full paths as aliases through MapAliases(false). Every other
            // case groups aliases under array-enclosing items.
            if (docFound && tmp.g() == 0) {
                AddItem("*");
                MapAliases(false);
                return this;
            }

            MapAliases(true);
            return this;
        }
        /// <summary>
        /// Chooses a group key and an alias for each recorded path. With encloseWithArray, keys
        /// that are prefixes of other keys are merged next, and every key left in groups becomes a
        /// requested item. With encloseWithArray false, groups stays empty and no item is added
        /// here.
        /// </summary>
        private void MapAliases(bool encloseWithArray) {
            ConnectionContext3 groups = new ConnectionContext3();

            // Adding mapping to Output Column
            KeyEnumerator names = paths.e();
            while (names.NN()) {
                String fullName = (String)names.NP();
                AttributePath entry = (AttributePath)paths.U(fullName);

                String key = null;
                // A last segment shared by several paths, such as two paths both ending in id,
                // makes the root alias the key and the full path the alias. A unique last segment
                // keys by API name and aliases by the relative path. When simple names are on or
                // no enclosing is asked for, it aliases by the full path instead.
                if ((int)nameCounts.U(entry.GetLastSegment()) > 1) {
                    key = entry.GetRootAlias();
                    aliasMap.R(entry.GetFullPath(), fullName);
                } else {
                    key = entry.GetApiName();

                    String alias = entry.GetRelativePath();
                    
                    if (simpleNames || !encloseWithArray) {
                        alias = entry.GetFullPath();
                    }

                    aliasMap.R(alias, fullName);
                }

                if (encloseWithArray) {
                    ItemList<String> nested = new ItemList<String>();
                    nested.Add(fullName);

                    nested = (ItemList<String>)groups.R(key, nested);
                    if (nested != null) {
                        nested.Add(fullName);
                        groups.R(key, nested);
                    }
                }
            }

            if (encloseWithArray) {
                KeyEnumerator parents = groups.e();
                while (parents.NN()) {
                    string parent = (string)parents.NP();
                    KeyEnumerator children = groups.e();
                    while (children.NN()) {
                        string child = (string)children.NP();
                        if (!StringUtil.Ay(parent, child)) {
                            String smaller = null;
                            String larger = null;
                            // When one key starts with another, the longer key's group is folded
                            // into the shorter one. Each of its paths is aliased under its full
                            // path, where the shorter group's first full path is replaced by what
                            // LikeMatcher.F returns from just after its last separator. The longer
                            // key is then removed, so it is not requested as an item of its own.
                            if (parent.StartsWith(child)) {
                                smaller = child;
                                larger = parent;
                            } else if (child.StartsWith(parent)) {
                                smaller = parent;
                                larger = child;
                            }

                            if (larger != null && groups.ContainsKey(larger)) {
                                using (ColumnEnumerator<string> nestedPaths = ((ItemList<String>)groups.U(larger)).CreateEnumerator()) {
                                    while (nestedPaths.MoveNext()) {
                                        string nestedPath = nestedPaths.Current;
                                        String testForGapPath = ((AttributePath)paths.U(((ItemList<string>)groups.U(smaller)).GetAt(0))).GetFullPath();
                                        String realName = ((AttributePath)paths.U(nestedPath)).GetFullPath();
                                        if (testForGapPath.IndexOf(separator) > -1) {
                                            realName = realName.Replace(testForGapPath, LikeMatcher.F(testForGapPath, testForGapPath.LastIndexOf(separator) + 1));
                                        }

                                        aliasMap.R(realName, nestedPath);
                                    }
                                }

                                groups.Remove(larger);
                            }
                        }
                    }
                }
            }

            // Each group key still present becomes exactly one item, so a folded-in key produces
            // none.
            KeyEnumerator missing = groups.e();
            while (missing.NN()) {
                AddItem((string)missing.NP());
            }
        }
        private void AddPath(String path) {
            String fullColumnName = null;
            String baseColumnName = null;
            String relativeName = null;
            String apiName = null;

            // When the path names a known column, its metadata supplies all the names. Otherwise,
            // under the fullColumnName check, the path is resolved against the first table and the
            // API and quoted names are built by AppendPath.
            int columnIndex = columns.IndexOfColumnByName(path, (global::System.String)null);

            String[] segments;
            if (columnIndex > -1) {
                fullColumnName = columns.GetColumn(columnIndex).cD("other:relativepath");
                segments = StringUtil.wx(fullColumnName, separator);
                // The base name is the final segment of the relative path, and it is the value
                // nameCounts tracks.
                baseColumnName = segments[segments.Length - 1];
                relativeName = columns.GetColumn(columnIndex).cD("other:fullpath");
                apiName = columns.GetColumn(columnIndex).cD("other:apiname");
            }

            if (StringUtil.wF(fullColumnName)) {
                fullColumnName = new NestedTableName(tables, separator).Parse(tables.GetTableName(0) + separator + path).GetPathExpression();
                segments = StringUtil.wx(fullColumnName, separator);
                baseColumnName = segments[segments.Length - 1];

                SqlBuilder api = new SqlBuilder();
                SqlBuilder quoted = new SqlBuilder();
                AppendPath(path, api, quoted, separator);
                relativeName = api.ToString();
                apiName = quoted.ToString();
            }

            AttributePath trp = new AttributePath(path, fullColumnName, baseColumnName, relativeName, apiName, separator);
            paths.R(path, trp);

            Object chg = nameCounts.R(baseColumnName, 1);
            if (chg != null) {
                nameCounts.R(baseColumnName, (int)chg + 1);
            }
        }
        #region Internal util struct
        /// <summary>
        /// Holds the names of one selected path. In the constructor's order, AddPath passes the
        /// other:relativepath value into relativePath and the other:fullpath value into fullPath.
        /// </summary>
        internal sealed class AttributePath {
            #region Item Accessor methods
            public String GetRelativePath() { return this.relativePath; }
            public String GetLastSegment() { return this.lastSegment; }
            public String GetApiName() { return this.apiName; }
            public String GetFullPath() { return this.fullPath; }
            /// <summary>
            /// The length bound passed to LikeMatcher.R is the first path segment's length plus 2.
            /// The two extra characters match the quotes AppendPath puts around each segment.
            /// </summary>
            public String GetRootAlias() {
                String first = StringUtil.wx(this.path, this.separator)[0];
                String alias = LikeMatcher.R(this.apiName, 0, first.Length + 2);
                return alias;
            }
            #endregion
            public AttributePath(String path, String relativePath, String lastSegment, String fullPath, String apiName, char separator) {
                this.path = path;
                this.relativePath = relativePath;
                this.lastSegment = lastSegment;
                this.fullPath = fullPath;
                this.apiName = apiName;
                this.separator = separator;
            }
            #region private members
            private readonly String path;
            private readonly String relativePath;
            private readonly String lastSegment;
            private readonly String fullPath;
            private readonly String apiName;
            private readonly char separator;
            #endregion
        }
        #endregion
    }
}
