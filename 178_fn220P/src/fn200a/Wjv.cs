/*
 * Collects the column nodes of one statement, resolves them against table definitions and writes
 * per-source SELECT statements. HH supplies the queries and must come first, because bg walks them
 * to find root nodes. bg sorts the regular roots by ir(), sets aside a condition root and an
 * optional count root, caches the list and builds the select list. t then expands "*" and named
 * columns in place on that cached list and rebuilds the select list. HW supplies the tree, Hd
 * creates the rowsets from it, and aq combines GroupBySource, Fu and the rowsets' clauses into one
 * statement per clause.
 */
using fn200a;
using System;
using System.Collections.Generic;

namespace fn200a
{
    internal class Wjv : WjS
    {
        /// <summary>The queries of the statement.</summary>
        private Wjy<String,WBn> queries;
        /// <summary>The cached and sorted columns referenced in the statement.</summary>
        private jBS<Wnd>        columns;
        /// <summary>
        /// Set by HW. bi returns it, Hd reads Px() from it, and BuildClauses passes it to the
        /// rowsets.
        /// </summary>
        private WpR             tree;
        /// <summary>The container for the rowsets.</summary>
        private WBa             rowsets;
        /// <summary>The sqltree information bean.</summary>
        private WjQ             infoBean;
        /// <summary>The cached select list.</summary>
        private jBS<WpB>        selectList;
        /// <summary>Columns that are left out when a wildcard is expanded.</summary>
        private jSk<jSa>        excludedColumns;
        /// <summary>
        /// Set by FF and read by bn; nothing else in the class reads it.
        /// </summary>
        private Boolean         flag             = false;
        /// <summary>
        /// bg sets this to the number of sorted roots that are none of it(), iF() or iH(). t then
        /// adds, for each expansion, its size minus one.
        /// </summary>
        private Int32           columnCount      = 0;
        private jBS<Wnd>        conditionColumns = new jBS<Wnd>();
        /// <summary>
        /// Same layout as conditionColumns, for the root picked only while countEnabled is true.
        /// </summary>
        private jBS<Wnd>        countColumns     = new jBS<Wnd>();
        /// <summary>
        /// Set by HH; gates the choice of a count root in bg.
        /// </summary>
        private Boolean         countEnabled     = false;
        /// <summary>The expanded table definition hashed by the rowset index.</summary>
        private WjL<Int32,jBS<jhy>> expandedSources = new WjL<Int32,jBS<jhy>>();
        /// <summary>
        /// Stored and returned through Fb and bs; no logic here reads it.
        /// </summary>
        private Int32           contiguousState  = 0;
        /// <summary>
        /// Stored and returned through Fi and bb; no logic here reads it.
        /// </summary>
        private Int32           scanStep         = 0;
        /// <summary>The qualified name mapping of each source.</summary>
        private WjL<jhy,String> qualifiedNames   = new WjL<jhy,String>();

        public Wjv()
            : base()
        {
        }


        private void BuildSelectList()
        {
            // Gathers every WpB under the sorted roots, then those under the condition root and
            // the count root, so condition and count columns come last. Duplicates are kept here
            // and are filtered later by Fu.
            jBS<WpB> list = new jBS<WpB>();
            foreach (Wnd column in columns)
            {
                list.gz(CollectColumns(column));
            }

            jBS<WpB> extra = new jBS<WpB>();
            if (conditionColumns.ts() > 0)
            {
                // Only gj(0), the root, is walked. CollectColumns recurses, so the flattened
                // leaves stored after it are covered too.
                extra.gz(CollectColumns(conditionColumns.gj(0)));
            }

            if (countColumns.ts() > 0)
            {
                extra.gz(CollectColumns(countColumns.gj(0)));
            }

            foreach (WpB column in extra)
            {
                list.Add(column);
            }

            // Columns with iW() true, other than Wpv ones, get tP with this statement as their WjS
            // argument.
            foreach (WpB column in list)
            {
                if (column.iW() && !(column is Wpv))
                {
                    column.tP(this);
                }
            }

            // Assigned only after the tP pass. During those tP calls, selectList still holds the
            // previous list, which is null on the first build.
            selectList = list;
        }


        private jBS<Wnd> Flatten(jBS<WnQ> nodes)
        {
            // Recursively swaps each node for its leaves. A WnC node, or a node without children,
            // is kept as it is. Any other node is replaced by its flattened children. For example,
            // children [A leaf, B a WnC with children] yield [A, B].
            jBS<Wnd> result = new jBS<Wnd>();

            foreach (Wnd node in nodes)
            {
                if (node is WnC)
                {
                    result.Add(node);
                }
                else
                {
                    jBS<WnQ> children = node.im();
                    if (children == null || children.ts() == 0)
                    {
                        result.Add(node);
                    }
                    else
                    {
                        result.gz(Flatten(children));
                    }
                }
            }

            return result;
        }


        private Boolean IsDerived(Wnd node)
        {
            // Climbs ia() to the topmost node. Expand uses the answer to compare FY() names
            // instead of Fc() names.
            while (node.ia() != null)
            {
                node = node.ia();
            }

            return node is Wpa;
        }


        private Boolean IsExcluded(String name)
        {
            // A null list, before Fr is called, excludes nothing. Otherwise each excluded Ft() is
            // compared with WFI.C.
            if (excludedColumns != null)
            {
                foreach (jSa column in excludedColumns)
                    if (WFI.C(name, column.Ft()))
                       return true;
            }

            return false;
        }


        private jBS<WpB> Expand(Boolean rebase, Boolean qualified, WjL<String,jBS<jXC>> namedColumns, jXC[] definitions, Wnd node, jhy source, Int32 offset)
        {
            // Children are handled first. Each child's replacements are passed to node.Wk together
            // with that child. result is then reset, so a child's list is never returned as this
            // node's result.
            jBS<WnQ> children = node.im();

            jBS<WpB> result = null;
            if (children != null)
            {
                foreach (WnQ child in children)
                {
                    result = Expand(rebase, qualified, namedColumns, definitions, child, source, offset);
                    if (result != null)
                    {
                        foreach (WpB expanded in result)
                            node.Wk(child, expanded);

                        result = null;
                    }
                }
            }

            if (node is WpB)
            {
                WpB column = (WpB) node;
                Boolean derived = IsDerived(node);

                // Derived columns compare FY() on both sides, others compare Fc(). A mismatch
                // returns null, which makes t try the next source.
                String columnTable = derived ? column.sH().FY() : column.sH().Fc();
                String sourceTable = derived ? source.FY() : source.Fc();

                if (!WFI.C(columnTable, sourceTable))
                {
                    return null;
                }

                Boolean found = false;
                // A "*" column yields one copy per definition. When qualified, definitions whose
                // FO() differs from the source's Fc() are skipped, and so are excluded names. The
                // position is offset plus o(): offset 3 and o() 2 give 5.
                if (WFI.C(column.sn(), "*"))
                {
                    result = new jBS<WpB>();
                    found = true;
                    foreach (jXC definition in definitions)
                    {
                        if (qualified && !WFI.C(definition.FO(), source.Fc()))
                            continue;

                        if (IsExcluded(definition.FY()))
                            continue;

                        WpB copy = column.si();
                        result.Add(copy);
                        Int32 position = offset + definition.o();
                        copy.Hr(position, Rebase(rebase, definition, source.Fc()));
                    }
                }
                else
                {
                    jXC match = null;
                    // Columns with iE() true first look for a definition whose FY() equals the
                    // node's ib(). The name key below is tried only if that finds nothing.
                    if (column.iE())
                    {
                        foreach (jXC definition in definitions)
                        {
                            if (WFI.C(definition.FY(), ((Wnd) column).ib()))
                            {
                                match = definition;
                                break;
                            }
                        }
                    }
                    if (match == null)
                    {
                        // The key is sn(), or sn()::owner Fc() when qualified, and it is
                        // lowercased, so namedColumns keys must be lowercase. For example,
                        // qualified "Id" owned by "T1" looks up "id::t1".
                        String key = qualified ? column.sn() + "::" + column.sH().Fc() : column.sn();
                        key = key.ToLower();
                        if (namedColumns.ContainsKey(key))
                        {
                            jBS<jXC> candidates = namedColumns.FO(key);
                            // With several candidates, WFp.p is called with the first one's FY()
                            // and a null source, and that first candidate is still used.
                            if (candidates.ts() > 1)
                                WFp.p(candidates.gj(0).FY(), (jhy) null);

                            match = candidates.gj(0);
                        }
                    }

                    if (match != null)
                    {
                        found = true;
                        Int32 position = offset + match.o();
                        column.Hr(position, Rebase(rebase, match, source.Fc()));
                    }
                }

                // Anything unmatched throws unless ic() is true. A "*" counts as found even when
                // every definition was skipped.
                if (!found && !column.ic())
                {
                    throw new Exception("Column or function '" + node.id() + "' is not recognized");
                }
            }

            // Named columns are updated in place through Hr and leave result null, so only a "*"
            // expansion returns a list.
            return result;
        }


        private jXC Rebase(Boolean rebase, jXC column, String tableName)
        {
            // The definition is returned as it is when rebase is off or the table name starts with
            // the prefix tested here. Otherwise a jQF copy is built with tableName in its fifth
            // slot.
            if (!rebase || (tableName != null && tableName.StartsWith("mq1234567890")))
            {
                return column;
            }

            String internalTableName = column.tx("InternalTableName");
            jBS<String> properties = null;
            // When InternalTableName is non-empty, all properties are copied as key/value pairs
            // and InternalTableName is appended once more with an empty value. Otherwise
            // properties stays null.
            if (internalTableName != null && internalTableName.Length > 0)
            {
                properties = new jBS<String>();
                foreach (String key in column.Fr())
                {
                    properties.Add(key);
                    properties.Add(column.tx(key));
                }

                properties.Add("InternalTableName");
                properties.Add("");
            }

            return
                new jQF(column.o(), column.U(), column.f(), column.Q(), tableName, column.C(), column.FY(), column.e(), column.T(),
                        column.R(), column.h(), column.A(), column.J(), column.B(), column.v(), column.Z(), column.oi(),
                        column.oo(), column.oU(), column.oY(), column.of(), properties);
        }


        private WjL<jhy,jBS<WpB>> GroupBySource(jhy source, jBS<jhy> sources)
        {
            // Maps each source to the columns it owns and appends those sources, in order, to the
            // caller's list.
            WjL<jhy,jBS<WpB>> result = new WjL<jhy,jBS<WpB>>();

            // A source with ia() false simply gets Fu of its own Fc().
            if (!source.ia())
            {
                jBS<WpB> sourceColumns = Fu(source.Fc());
                result.Hg(source, sourceColumns);
                sources.Add(source);
            }
            else
            {
                // For an ia() source, each member from WFp.Q in turn claims the Fu(null) columns
                // whose @is() matches its name via WXu.ud. A claimed column is removed, so it goes
                // to the first matching member, and columns no member claims appear in no list.
                jBS<WpB> remaining = Fu(null);

                jBS<jhy> members = WFp.Q(source);
                foreach (jhy member in members)
                {
                    String memberName = member.Fc();

                    jBS<WpB> memberColumns = new jBS<WpB>();
                    result.Hg(member, memberColumns);
                    sources.Add(member);

                    /* Move the columns of this member from the global list */
                    for (Int32 index = 0; index < remaining.ts();)
                    {
                        WpB column = remaining.gj(index);
                        if (WXu.ud(memberName, ((Wnd) column).@is()))
                        {
                            remaining.RemoveAt(index);
                            memberColumns.Add(column);
                        }
                        else
                        {
                            index++;
                        }
                    }
                }
            }

            return result;
        }


        public void FF(Boolean c)
        {
            flag = c;
        }

        /// <inheritdoc/>
        public Boolean bn()
        {
            return flag;
        }


        public void HH(Wjy<String,WBn> c, Boolean e)
        {
            // Must run before bg, which iterates these queries. e enables picking a count root in
            // bg.
            queries = c;
            countEnabled = e;
        }

        /// <inheritdoc/>
        public void t(Boolean rebase, Boolean qualified, jBS<jhy> sources, WjL<String,jBS<jXC>> namedColumns, jXC[] definitions, Int32 offset)
        {
            // list is the cached columns field, so the edits below change what bg returns. Sources
            // are tried in order, and the first non-empty expansion replaces the column. For
            // example, a "*" at index 2 expanding to 4 columns is removed, 4 are inserted at 2..5,
            // and index and columnCount each grow by 3, so the loop resumes at 6.
            jBS<Wnd> list = bg();
            for (Int32 index = 0; index < list.ts(); index++)
            {
                Wnd node = list.gj(index);
                foreach (jhy source in sources)
                {
                    jBS<WpB> expanded = Expand(rebase, qualified, namedColumns, definitions, node, source, offset);
                    if (expanded != null && expanded.ts() > 0)
                    {
                        list.RemoveAt(index);

                        Int32 position = index;
                        foreach (WpB column in expanded)
                            list.U(position++, column);

                        Int32 added = -1 + expanded.ts();
                        index += added;
                        columnCount += added;
                        break;
                    }
                }
            }

            // The condition and count roots are expanded against every source, and their returned
            // lists are not used. Named columns in them are still set in place through Hr.
            foreach (jhy source in sources)
            {
                if (conditionColumns.ts() > 0)
                {
                    Expand(rebase, qualified, namedColumns, definitions, conditionColumns.gj(0), source, offset);
                }

                if (countColumns.ts() > 0)
                {
                    Expand(rebase, qualified, namedColumns, definitions, countColumns.gj(0), source, offset);
                }
            }
            // Rebuilds selectList from the expanded columns, so Fu sees the rebased definitions.
            BuildSelectList();
        }


        /** Sets the sqltree information bean */
        public void HW(WpR c, WjQ e)
        {
            tree = c;
            infoBean = e;
        }

        /// <inheritdoc/>
        public WpR bi()
        {
            // Called for its side effect of building and caching columns and the select list.
            bg();
            return tree;
        }


        private jBS<WpB> CollectColumns(Wnd node)
        {
            // Post-order walk: a WpB with two WpB children yields [child1, child2, node].
            jBS<WpB> result = new jBS<WpB>();
            jBS<WnQ> children = node.im();
            if (children != null)
            {
                foreach (WnQ child in children)
                {
                    result.gz(CollectColumns(child));
                }
            }

            if (node is WpB)
            {
                result.Add((WpB) node);
            }

            return result;
        }

        /**
         * Appends the qualified reference of the source with its alias.
         */
        private WXt AppendSource(WXt stack, jhy source)
        {
            // Writes the Fr(), FO() and FY() parts through WpF.M, with a dot only between parts
            // that are present. For example, Fr() null, FO() "s" and FY() "t" give s.t.
            Boolean wrap = false;
            if (source.Fr() != null)
            {
                stack = WpF.M(stack, source.Fr());
                wrap = true;
            }

            if (source.FO() != null)
            {
                if (wrap)
                    stack.Pk(".");

                stack = WpF.M(stack, source.FO());
                wrap = true;
            }

            if (source.FY() != null)
            {
                if (wrap)
                    stack.Pk(".");

                stack = WpF.M(stack, source.FY());
            }

            String alias = source.Fc();

            // The alias is written with AS only when WFI.y(alias) is false.
            if (!WFI.y(alias))
            {
                stack.Pk(" AS ");
                stack = WpF.M(stack, alias);
            }

            jSR clause = source.ix();
            // A non-null ix() clause is formatted with jFz.p().tw and appended right after the
            // name and alias.
            if (clause != null)
            {
                jFz formatter = jFz.p();
                stack.Pk(formatter.tw(clause));
            }

            return stack;
        }

        private String[] BuildClauses(jBS<jhy> sources, String mapping)
        {
            // Needs rowsets from Hd. aq turns each returned string into the tail of one statement.
            String[] clauses = rowsets.ds(bg(), sources, tree, mapping);
            return clauses;
        }

        /// <inheritdoc/>
        public jBS<Wnd> bg()
        {
            // Built once. Later calls return the same list, so edits made by t persist.
            if (columns != null)
            {
                return columns;
            }

            Wnd conditionRoot = null;
            Wnd countRoot = null;

            // Each query item is climbed to its topmost ia() node. The HashSet keeps a root once
            // even when several items share it.
            System.Collections.Generic.HashSet<Wnd> roots = new System.Collections.Generic.HashSet<Wnd>();
            foreach (WBn query in queries.Values)
            {
                foreach (WnQ item in query.Pn())
                {
                    Wnd root = item;

                    while (root.ia() != null)
                    {
                        root = root.ia();
                    }

                    // A root with @in() true becomes the condition root. While countEnabled, an
                    // iF() root that is not it() becomes the count root. Neither joins roots, and
                    // if several qualify the last one visited wins.
                    if (root.@in())
                        conditionRoot = root;
                    else if (countEnabled && root.iF() && !root.it())
                        countRoot = root;
                    else if (!roots.Contains(root))
                        roots.Add(root);
                }
            }

            if (conditionRoot != null)
            {
                // Stored as the root followed by its flattened leaves, the layout BuildSelectList
                // and t rely on.
                conditionColumns = Flatten(conditionRoot.im());
                conditionColumns.Insert(0, conditionRoot);
            }
            if (countRoot != null)
            {
                countColumns = Flatten(countRoot.im());
                countColumns.Insert(0, countRoot);
            }

            jBS<Wnd> list = new jBS<Wnd>();
            foreach (Wnd root in roots)
            {
                list.Add(root);
            }

            Wnd[] sorted = list.ud(typeof(Wnd));
            // Sorted by ascending ir(), because HashSet order is not defined.
            Array.Sort(sorted, new Wjv.Fn());

            // Only roots that are none of it(), iF() or iH() count. For example, 5 roots with one
            // iH() give 4.
            columnCount = 0;
            foreach (Wnd node in sorted)
            {
                if (!node.it() && !node.iF() && !node.iH())
                {
                    columnCount = columnCount + 1;
                }
            }

            list.Clear();
            list.gz(sorted);
            columns = list;

            // BuildSelectList reads columns, conditionColumns and countColumns, so it runs only
            // after all three are set.
            BuildSelectList();
            return list;
        }

        /// <inheritdoc/>
        public Int32 bF()
        {
            // Includes the growth added by t when a column expands to several.
            Int32 c = columnCount;
            return c;

        }

        /// <inheritdoc/>
        public Int32 bs()
        {
            Int32 b = contiguousState;
            return b;

        }

        /// <inheritdoc/>
        public void Fb(Int32 a)
        {
            contiguousState = a;
        }

        /// <inheritdoc/>
        public Int32 bb()
        {
            Int32 b = scanStep;
            return b;

        }

        /// <inheritdoc/>
        public void Fi(Int32 a)
        {
            scanStep = a;
        }

        /// <inheritdoc/>
        public jBS<Wnd> bu()
        {
            jBS<Wnd> b = conditionColumns;
            return b;

        }

        /// <inheritdoc/>
        public jBS<Wnd> bt()
        {
            jBS<Wnd> b = countColumns;
            return b;

        }

        /// <inheritdoc/>
        public jBS<jhy> Fg(Int32 a)
        {
            // Returns what Hm stored under that rowset index.
            jBS<jhy> b = expandedSources.FO(a);
            return b;

        }

        /// <inheritdoc/>
        public void Hm(Int32 c, jBS<jhy> d)
        {
            if (expandedSources == null)
                expandedSources = new WjL<Int32,jBS<jhy>>();
            expandedSources.Hg(c, d);
        }

        /// <inheritdoc/>
        public void Hd(Int32 a, Int32 c)
        {
            // rowsets is created only on the first call, and later arguments are ignored. It needs
            // tree from HW and the list stored by Hm under index 0.
            if (rowsets == null)
            {
                rowsets = new WBa(a, c, tree.Px());
                rowsets.mm(bg(), expandedSources.FO(0), null);
            }
        }


        /// <inheritdoc/>
        public Boolean Fs(jhy a)
        {
            // Requires Hd to have run; rowsets is read directly.
            Boolean b = rowsets.bW(a);
            return b;
        }

        /** Sets the qualified name mapping of a source. */
        public void Hn(jhy m, String p)
        {
            // A null mapping is not stored, so FP then reports false for that source.
            if (p != null)
                qualifiedNames.Hg(m, p);
        }

        /**
         * Returns whether the source has a qualified name mapping and drops it.
         */
        public Boolean FP(jhy m)
        {
            if (qualifiedNames.ContainsKey(m))
            {
                qualifiedNames.FY(m);
                return true;
            }

            return false;
        }

        /** Returns the infobean instance. */
        public WjQ bP()
        {
            WjQ a = infoBean;
            return a;
        }

        /// <inheritdoc/>
        public jQL Ft(jhy a)
        {
            jQL b = rowsets.bm(a);
            return b;

        }

        /// <inheritdoc/>
        public WBL Ha(jhy a, Int32 c)
        {
            WBL b = rowsets.mW(a, c, null);
            return b;

        }

        /// <inheritdoc/>
        public jhv[] aq(Boolean distinct, jhy source, hL metadata)
        {
            // Builds SELECT [DISTINCT] columns FROM source once, then emits one statement per
            // clause, each made of that text, a space and the clause.
            jBS<jhy> sources = new jBS<jhy>();
            WjL<jhy,jBS<WpB>> columnsBySource = GroupBySource(source, sources);
            WXt sql = new WXt();
            sql.Pk("SELECT ");

            if (distinct)
            {
                sql.Pk("DISTINCT ");
            }

            // Stays true only when no grouped source owns any column.
            Boolean noColumns = true;
            foreach (jhy item in sources)
            {
                if (columnsBySource.FO(item).ts() > 0)
                {
                    noColumns = false;
                    break;
                }
            }

            Boolean separate = false;
            foreach (jhy item in sources)
            {
                jBS<WpB> sourceColumns = columnsBySource.FO(item);
                // A source with no columns, or with a "*" column, is selected whole. special notes
                // ic() or iE() columns that must still be written out one by one.
                Boolean all = sourceColumns.ts() == 0;
                Boolean special = false;
                foreach (WpB column in sourceColumns)
                {
                    all = all || WFI.C(((Wnd) column).ib(), "*");
                    special = special || column.ic() || column.iE();
                }

                if (all)
                {
                    jFz formatter = jFz.p();

                    jSk<jSa> selected = new jSk<jSa>();

                    // A whole-source selection is added only when the source owns columns or
                    // nothing was referenced at all. columnsBySource.K() decides whether it is
                    // tied to item or to null.
                    if (sourceColumns.ts() > 0 || noColumns)
                    {
                        selected.Add(new jav(columnsBySource.K() > 0 ? item : null));
                    }

                    // When nothing was referenced and Fs(source) is false, the wildcard is
                    // replaced from metadata. It uses every definition with oo() true, else the
                    // first one not marked IsPseudoColumn, else the first definition.
                    if (noColumns && sourceColumns.ts() == 0 && !Fs(source))
                    {
                        jXC[] definitions = metadata.dc(item.Fr(), item.FO(), item.FY());

                        if (definitions.Length > 0)
                        {
                            jSk<jSa> names = new jSk<jSa>();
                            foreach (jXC definition in definitions)
                            {
                                if (definition.oo())
                                {
                                    names.Add(new jvk(item, definition.C()));
                                }
                            }

                            if (names.y() == 0)
                            {
                                foreach (jXC definition in definitions)
                                {
                                    if (!WFI.C(definition.tx("IsPseudoColumn"), "true"))
                                    {
                                        names.Add(new jvk(item, definition.C()));
                                        break;
                                    }
                                }
                            }

                            if (names.y() == 0)
                            {
                                names.Add(new jvk(item, definitions[0].C()));
                            }

                            selected.Clear();
                            selected.D(names);
                        }

                    }

                    if (selected.y() > 0)
                    {
                        if (separate)
                        {
                            sql.Pk(", ");
                        }

                        sql.Pk(formatter.tt(selected));
                        separate = true;
                    }

                    // After the first whole-source pass, later empty sources no longer count as
                    // the nothing-referenced case.
                    noColumns = false;
                }

                if (!all || special)
                {
                    // With a whole-source selection, only ic() or iE() columns are also written.
                    // Columns whose owner has iH() true are skipped when the source has no ix()
                    // clause.
                    foreach (WpB column in sourceColumns)
                    {
                        if (all && !(column.ic() || column.iE()))
                        {
                            continue;
                        }

                        if (column.sH().iH() && source.ix() == null)
                        {
                            continue;
                        }

                        // separate puts ", " before every item after the first.
                        sql = column.@is(separate ? sql.Pk(", ") : sql);
                        separate = true;

                    }
                }
            }

            sql.Pk(" FROM ");
            // An ia() source is written through jFz.p().tk of its FV(). Others go through
            // AppendSource.
            if (source.ia())
            {
                sql.Pk(jFz.p().tk(source.FV()));
            }
            else
            {
                sql = AppendSource(sql, source);
            }

            // The mapping stored by Hn for this source is handed to the rowsets.
            String[] clauses = BuildClauses(sources, qualifiedNames.FO(source));
            jhv[] statements = new jhv[clauses.Length];

            Int32 index = 0;
            foreach (String clause in clauses)
            {
                WXt statementText = new WXt(sql.ToString());
                statementText.Pk(" ").Pk(clause);
                jhv statement = jhv.p(statementText.ToString());
                // With metadata present, its reserved words are passed to jhv.ac for each
                // statement.
                if (metadata != null)
                {
                    String[] words = (String[])metadata.mn(jXt.ReservedWords);
                    jFa wordSet = jFa.e(words);
                    jhv.ac(statement, metadata, wordSet);
                }

                statements[index] = statement;
                index++;
            }

            return statements;
        }

        /** Returns a list of columns that will represent the table's select list. */
        public jBS<WpB> Fu(String tableName)
        {
            // Makes sure selectList exists.
            bg();

            // Only the keys of seen matter; marker is the shared placeholder value.
            object marker = new object();
            WjL<String,object> seen = new WjL<String,object>();
            jBS<WpB> result = new jBS<WpB>();
            foreach (WpB column in selectList)
            {
                Wjz.A(!(column.sH() == null));

                // With a tableName, only columns whose owner Fc() matches it pass, unless the
                // owner has iH() true. With a null tableName, non-WpS columns pass, while WpS
                // columns are still compared against null.
                if (!column.sH().iH() && (tableName != null || column is WpS) && !WFI.C(column.sH().Fc(), tableName))
                {
                    continue;
                }

                // ic() columns that are iH() but not @in() are dropped. Those that are ig(), iu(),
                // iF(), it() or @in() throw.
                if (column.ic())
                {
                    if (column.iH() && !column.@in())
                    {
                        continue;
                    }

                    if (column.ig() || column.iu() || ((Wnd)column).iF() || ((Wnd)column).it() || column.@in())
                    {
                        throw new Exception("Query cannot be executed since there are no results for server function or pseudo-column value: " + column.id());
                    }
                }

                // Dedup key: the upper-cased sn(), plus "->owner" when tableName is null, plus
                // "->ib()" for iE() columns. For example, sn "id" owned by "t" with no table gives
                // "ID->T". The first column seen with a key wins.
                String key = column.sn();
                if (key != null)
                {
                    String owner = column.sH().Fc();
                    if (tableName == null && owner != null)
                    {
                        key = key + "->" + owner;
                    }
                    key = key.ToUpper();
                }

                if (column.iE())
                {
                    String value = ((Wnd)column).ib();
                    if (value != null)
                    {
                        value = value.ToUpper();
                        if (key != null)
                        {
                            key = key + "->" + value;
                        }
                        else
                        {
                            key = value;
                        }
                    }
                }

                if (!seen.ContainsKey(key))
                {
                    seen.Hg(key, marker);
                    result.Add(column);
                }
            }
            return result;
        }

        /// <inheritdoc/>
        public void Fr(jSk<jSa> d)
        {
            // IsExcluded reads this during Expand, so it takes effect only if set before t.
            excludedColumns = d;
        }

        public sealed class Fn : System.Collections.Generic.IComparer<Wnd>
        {
            public int Compare(Wnd x, Wnd y)
            {
                // Orders by ascending ir(). For example, ir() values 7 and 3 give 4, so the node
                // with 3 sorts first.
                Int32 difference = x.ir() - y.ir();
                return difference;
            }
        }
    }
}
