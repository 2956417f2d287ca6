/*
 * Turns a parsed query into the parts of an OData request: $select, $filter, $orderby, $expand and
 * $apply text, a count mode, and an optional URL that looks up one entity by its key. g is the
 * entry point. It fills selectClause, filterClause, orderByClause, expandClause and applyParts,
 * which C, N, W, E and P then read, so the setters and h must run before g and the getters after
 * it. Column metadata always comes from the table in w. Navigation expansions collect in fha,
 * which le, D and P fill and BuildExpand reads. While P walks the filter it records
 * column-to-literal equalities in keyLookup, and R turns these into a key URL only when HR's
 * counters agree.
 */
using System;

namespace cao220y {
    internal partial class Cxp {
        /// <summary>
        /// OData version used by formatting and function choice. From 4.00 the code uses contains,
        /// nested $expand select and filter lists, and per-expansion filters. Above 3.00 a like on
        /// both ends becomes contains rather than substringof. v(string) replaces it.
        /// </summary>
        private double version = 3.0;
        /// <summary>
        /// Lambda operator written into collection filters as column/operator(x: ...). The value
        /// none makes every collection comparison tooComplex. i keeps the old value when tEv.Un
        /// holds for the new one.
        /// </summary>
        private string collectionOperator = "any";
        /// <summary>
        /// These three date formats go to CRx.U through F and to HR.B for key URLs. D, C and N
        /// replace them.
        /// </summary>
        private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
        private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        private string dateFormat = "yyyy-MM-dd";
        private string timeFormat = "HH:mm:ss";
        /// <summary>
        /// Select strategy read by le. ExpandAll adds every column when the select list holds a
        /// DBn. UseStar writes * when no column was left unselected. Any other value clears the
        /// nested select lists in that same case.
        /// </summary>
        protected internal string fgx = "";
        /// <summary>
        /// These four clause texts are filled by g and returned unchanged by C, N, W and E. They
        /// start empty, so before g runs each getter returns an empty string.
        /// </summary>
        private string selectClause = "";
        private string filterClause = "";
        private string orderByClause = "";
        private string expandClause = "";
        /// <summary>
        /// Expansion state shared by le, D, G, SelectAllColumns, lY and BuildExpand. Each add in le
        /// pushes to all four lists together, so one index refers to the same navigation in L, B, H
        /// and D.
        /// </summary>
        protected internal HX fha = new HX();
        /// <summary>
        /// Names treated as aggregates by D, A, AggregateName checks and the alias maps. Names such
        /// as average, $count and countdistinct must appear here for AppendAggregate to write them
        /// as aggregates.
        /// </summary>
        private string[] aggregateFunctions = Cut.O;
        /// <summary>
        /// Starts at None. DetectCountMode sets it only when the select list holds a count DkR, and
        /// F reports it as text.
        /// </summary>
        private bc countMode = bc.None;
        /// <summary>
        /// Table metadata behind every column lookup in this class. h must set it before g, lY or
        /// lw run, since these read it directly.
        /// </summary>
        protected internal tQC w = null;
        /// <summary>
        /// When set, holds lower-cased column names whose comparisons P hands to C. C's answer then
        /// decides between skipped and tooComplex.
        /// </summary>
        private Dji<string> restrictedColumns = null;
        /// <summary>
        /// The pieces of $apply. l is the compute list, g the aggregate list, v the where filter, h
        /// the groupby list and e the having filter. P writes them as compute, filter, groupby with
        /// aggregate, then filter.
        /// </summary>
        private HD applyParts = new HD();
        /// <summary>
        /// Records key equalities found by P so that R can build an entity key URL.
        /// </summary>
        private HR keyLookup = new HR();
        /// <summary>
        /// P clears this whenever part of the criteria cannot be sent. A and lw report it so the
        /// caller can evaluate the criteria itself.
        /// </summary>
        private bool filterSupported = true;
        /// <summary>
        /// Cap used by P on the k() size of filter parts; -1 turns the cap off. With 1000, a side
        /// is kept only while the combined k() stays under 1000, and a side that would reach it is
        /// dropped and marked tooComplex.
        /// </summary>
        protected internal int fhh = 1000;
        /// <summary>
        /// Navigation name that ColumnPath puts before column paths, and the navigation P receives
        /// through h. T sets it.
        /// </summary>
        protected internal string fhi = "";
        /// <summary>
        /// Navigation kind, set through B. With navigation_set, a top-level comparison is wrapped
        /// in any(). F also drops orderby on columns when $apply is empty.
        /// </summary>
        protected internal string fhj = "";
        /// <summary>
        /// When this equals navigation_single, navigation comparisons are allowed at version 2.00
        /// and below. lg sets it.
        /// </summary>
        protected internal string c = "";
        /// <summary>
        /// Format option passed to CRx.U in F and to HR.B. x sets it.
        /// </summary>
        protected internal string fhk = null;
        /// <summary>
        /// Turns on aggregation handling, set through S. With it, g builds $apply aggregates when
        /// the select has one, lS sorts by aggregate aliases, and BuildHaving translates the having
        /// criteria.
        /// </summary>
        protected internal bool fhl = false;
        /// <summary>
        /// When set, select functions that A accepts are written into the compute transformation as
        /// "function as alias". Y sets it.
        /// </summary>
        protected internal bool p = false;
        protected internal bool fhm = false;
        /// <summary>
        /// Set through q. When true, le registers fhi as expansion zero, lY and lw turn key lookup
        /// off, and P routes comparisons on columns where CuD.Z fails under the navigation.
        /// BuildExpand also writes every registered expansion.
        /// </summary>
        protected internal bool fhn = false;
        protected internal bool fho = false;
        /// <summary>
        /// When set, filtering on a collection whose element type is neither Edm nor an enumeration
        /// throws a tmi with code 500, instead of only marking tooComplex.
        /// </summary>
        protected internal bool H = false;
        /// <summary>
        /// A like comparison is translated through T only while this is true. Otherwise the
        /// comparison is tooComplex and filterSupported is cleared. u sets it.
        /// </summary>
        protected internal bool fhp = true;
        /// <summary>
        /// Allows DkR nodes inside filters, set through Z. While false, a DkR criterion or a DkR
        /// right operand is tooComplex, and a DkR left operand is allowed only when having aliases
        /// exist.
        /// </summary>
        protected internal bool a = false;
        /// <summary>
        /// Gate for comparisons that get a navigation/ prefix. When false, those comparisons are
        /// tooComplex.
        /// </summary>
        protected internal bool l = true;
        /// <summary>
        /// Set through k and passed to HR.B as sortKeys. There it orders the name=value parts of a
        /// multi-column key ordinally.
        /// </summary>
        protected internal bool fhq = false;
        /// <summary>
        /// R builds a key URL only while this is true, and returns an empty string otherwise. ll
        /// sets it.
        /// </summary>
        protected internal bool d = true;
        /// <summary>
        /// With m set, a comparison of the form x Is TRUE compiles to the bare left text, without
        /// eq TRUE.
        /// </summary>
        protected internal bool m = false;

        public Cxp() { }


        /// <summary>
        /// Sets the count mode from the select list. If only count DkRs are present, the mode is
        /// Count. If a count is mixed with anything else, it is InlineCount. If there is no count,
        /// countMode is left as it was, so F reports None on a fresh instance.
        /// </summary>
        private void DetectCountMode(DiQ query) {
            bool hasCount = false;
            bool hasOther = false;
            foreach (Dav column in query.Kz().S()) {
                if (column is DkR && tEv.Ay(column.k(), "count")) {
                    hasCount = true;
                } else {
                    hasOther = true;
                }
            }
            if (hasCount && !hasOther) {
                countMode = bc.Count;
            } else if (hasCount) {
                countMode = bc.InlineCount;
            }
        }

        /// <summary>
        /// Returns true as soon as one DkR in the list passes D against aggregateFunctions. Plain
        /// columns can never make this true.
        /// </summary>
        private bool HasAggregates(DaO<Dav> columns) {
            bool found = false;
            foreach (Dav column in columns.S()) {
                if (column is DkR) {
                    if (D((DkR)column, aggregateFunctions)) {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Builds the aggregate and compute parts of $apply from the select list. Dka columns are
        /// skipped. Aggregates are written through AppendAggregate, and with p set other computable
        /// DkRs become "function as alias" entries. Non-empty aggregate texts are joined by commas
        /// into applyParts.g and computed ones by ", " into applyParts.l. A part stays null when
        /// nothing qualifies.
        /// </summary>
        private void BuildAggregates(DaO<Dav> columns) {
            Clx aggregate = new Clx();
            Clx aggregates = new Clx();
            Clx computed = new Clx();
            foreach (Dav column in columns.S()) {
                aggregate.Y(0);
                if (column is Dka) continue;
                if (column is DkR && D((DkR)column, aggregateFunctions)) {
                    AppendAggregate((DkR)column, (DkR)null, aggregate);

                } else if ((column is DkR) && this.p && A((DkR)column, aggregateFunctions)) {
                    // This entry has the form FormatFunction text, then " as ", then the column's
                    // R(). Entries are separated by ", ".
                    computed.mp(computed.k() > 0 ? ", " : "").mp(FormatFunction((DkR)column)).mp(" as ").mp(column.R());
                }
                if (aggregate.k() > 0) aggregates.mp(aggregates.k() > 0 ? "," : "").mp(aggregate);

            }
            if (aggregates.k() > 0) applyParts.g = aggregates.ToString();
            if (computed.k() > 0) applyParts.l = computed.ToString();
        }

        /// <summary>
        /// Writes one aggregate in $apply syntax. An aggregate gets " with name as alias", and its
        /// arguments are then handled in turn: a column path or literal goes in at position 0
        /// through ed. A sum over Price aliased Total thus reads Price with sum as Total. A bare
        /// count, named $count by AggregateName, writes "$count as alias". A name not in
        /// aggregateFunctions is formatted through FormatFunction and placed at position 0.
        /// </summary>
        private void AppendAggregate(DkR function, DkR parent, Clx builder) {
            string name = AggregateName(function, parent);
            if (ContainsName(name, aggregateFunctions)) {


                // For a count whose first argument is a DkR, recursion goes into that inner node
                // with the count as parent. The inner node then resolves as countdistinct in
                // AggregateName, and its column lands before " with countdistinct as ...".
                if (name.Equals("countdistinct") && tEv.Ay(((Dav)function).k(), "count") && function.o().q(0) is DkR) {
                    this.AppendAggregate((DkR)function.o().q(0), function, builder);

                 } else if (!name.Equals("$count")) {
                    builder.mp(" with " + name + " as " + function.R());
                    if (!name.Equals("$count")) {
                        foreach (DaB argument in function.o().S()) {
                            if (argument is DkR) {
                                // Nested DkR arguments recurse with this function as parent. DBn
                                // arguments add nothing.
                                this.AppendAggregate((DkR)argument, function, builder);
                            } else if (argument is DBn) {
                                continue;
                            } else if (argument is Dka) {
                                InsertColumnArgument((Dka)argument, builder);
                            } else if (argument is DBv) {
                                InsertValueArgument((DBv)argument, builder);
                            }
                        }
                    }
                } else {
                    builder.mp("$count as " + function.R());
                }
            } else {
                builder.ed(0, FormatFunction(function));

            }
        }

        /// <summary>
        /// Puts the column path, prefixed by the fhi navigation, at position 0 of the builder. This
        /// happens only when builder.k() is above zero, so a column is written only ahead of an
        /// existing " with ... as ..." text.
        /// </summary>
        private void InsertColumnArgument(Dka column, Clx builder) {
            string path = ColumnPath(column, w, fhi);
            if (builder.k() > 0) builder.ed(0, path);
        }

        /// <summary>
        /// Literal aggregate arguments go in as written when tEv.nh accepts the text, and wrapped
        /// in single quotes otherwise.
        /// </summary>
        private void InsertValueArgument(DBv value, Clx builder) {
            string text = value.S();
            if (tEv.nh(text)) {
                builder.ed(0, text);
            } else {
                builder.ed(0, "'" + text + "'");
            }
        }


        /// <summary>
        /// Walks a select DkR's arguments so every column it uses is recorded through D, as if
        /// selected directly. This takes those columns off the unselected set. Nested DkRs recurse,
        /// and DBn arguments are skipped.
        /// </summary>
        protected internal virtual void C(DiQ query, DkR function, Dji<string> selected, Dji<string> unselected, Clx select) {
            foreach (DaB argument in function.o().S()) {
                if (argument is DkR) {
                    C(query, (DkR)argument, selected, unselected, select);
                } else if (argument is DBn) {
                    continue;
                } else if (argument is Dka) {
                    this.D(query, (Dka)argument, selected, unselected, select);
                }
            }
        }

        /// <summary>
        /// Writes a column under the fhi navigation. fhn decides whether G runs in navigation mode.
        /// </summary>
        protected internal virtual void v(DQi column, string name, Clx select, Dji<string> selected) {
            G(column, name, select, selected, fhi, fhn, version, fha);
        }

        /// <summary>
        /// Builds the $orderby text from the query's sorts. With fhl set, aggregate sorts are
        /// resolved through the alias map from o. Each path F returns goes to CuD.R, with " desc"
        /// added for descending sorts. Sorts for which F returns null are dropped and do not fail
        /// the query.
        /// </summary>
        protected internal virtual string lS(DiQ query) {
            Clx orderBy = new Clx();
            sxa<string, string> aliases = null;
            if (fhl) aliases = o(query.Kz(), aggregateFunctions);
            foreach (Dia sort in query.yc().S()) {
                // lS runs inside g before applyParts.v and applyParts.h are set for this call. At
                // this point applyParts.W() reflects the compute part and the having part built so
                // far.
                string path = F(sort, w, fhi, fhj, applyParts.W(), aggregateFunctions, aliases);
                if (!tEv.Un(path)) {
                    CuD.R(path + (sort.P() == Das.desc ? " desc" : ""), orderBy, null);
                }
            }
            string result = orderBy.ToString();
            return result;
        }

        /// <summary>
        /// Returns null for anything that cannot be sorted on the service. That covers collection
        /// or navigation columns, columns without orderby support, and EvdeFen paths. It also
        /// covers navigation-set columns when $apply is empty, and aggregates with no alias,
        /// including every aggregate when aliases is null.
        /// </summary>
        public static string F(Dia sort, tQC table, string navigation, string navigationType, bool applyEmpty, string[] functions, sxa<string, string> aliases) {
            string path = null;
            if (sort.B() is Dka) {
                Dka column = (Dka)sort.B();
                string columnName = column.k();
                DQi info = tvk.JF(columnName, table);
                // A column qualifies only when metadata marks it as neither a collection nor a
                // navigation, and its other:supportsorderby flag allows sorting.
                if (!tEv.Au(info.cl("other:iscollection"), false) && !tEv.Au(info.cl("other:isnavigation"), false) && tEv.Au(info.cl("other:supportsorderby"), true)) {
                    string columnPath = ColumnPath(column, table, navigation);
                    if (!(applyEmpty && tEv.Ay("navigation_set", navigationType)) && !columnPath.StartsWith("EvdeFen/")) {
                        path = columnPath;
                    }
                }
            } else if (sort.B() is DkR) {
                // An aggregate sort uses the alias the select gave it. The lookup key is the k
                // text: the node's k(), then "_" and each argument's key.
                if (D((DkR)sort.B(), functions)) {
                    Clx key = new Clx();
                    k((Dav)(DkR)sort.B(), key);
                    if (aliases != null && aliases.ContainsKey(key.ToString())) {
                        path = aliases.v(key.ToString());
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Records one column from the select list. Names that w.k rejects are ignored. A
        /// selectable, non-pseudo, non-navigation column whose table is null or matches query.N()
        /// is taken off the unselected set and written through v. A selectable navigation column is
        /// written under its navproperty, and that expansion is marked in fha.D. Any other column
        /// from that table is only taken off the unselected set.
        /// </summary>
        protected internal virtual void D(DiQ query, Dka column, Dji<string> selected, Dji<string> unselected, Clx select) {
            DBp table = query.cQ(column.x());
            if (!w.k(column.k())) {
                return;
            }
            DQi info = w.u(column.k());
            bool isPseudo = tEv.Au(info.cl("IsPseudoColumn"), false);
            bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
            bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
            if (!isPseudo && !isNavigation && isSelectable && (table == null || table.J().Equals(query.N()))) {
                string name = HB(column.k(), w);
                // Names that lq reports as internal are neither written nor taken off the
                // unselected set.
                if (!lq(column.k())) {
                    string dataType = info.cl("other:internaldatatype");
                    if (unselected.Contains(name)) { unselected.Remove(name); }
                    // A pipe in the internal data type marks a structured column, and only the
                    // part before the first dot is selected. For example, Address.City selects
                    // Address.
                    if (!tEv.Un(dataType) && dataType.Contains("|")) {
                        name = name.IndexOf('.') > 0 ? Clm.R(name, 0, name.IndexOf('.')) : name;
                    }
                    v(info, name, select, selected);
                }
            } else {
                if (isNavigation && isSelectable) {
                    string name = HB(column.k(), w);
                    string navProperty = info.cl("other:navproperty");
                    G(info, name, select, selected, navProperty, true, version, fha);
                    // Marks this navproperty's expansion in fha.D, so BuildExpand writes it even
                    // when it has no nested options.
                    for (int index = 0; index < fha.L.u(); index++) {
                        if (navProperty.Equals(fha.L.S(index))) {
                            fha.D.D(true, index);
                            break;
                        }
                    }
                } else {
                    if (table == null || table.J().Equals(query.N())) {
                        string name = HB(column.k(), w);
                        if (unselected.Contains(name)) {
                            unselected.Remove(name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the expansions in fha into $expand text, separated by commas. A name is written
        /// when it has nested $select or $filter text, is marked in D, or fhn is set. Its options
        /// follow in parentheses and are separated by a semicolon, as in
        /// Orders($select=Id;$filter=Total gt 5).
        /// </summary>
        private string BuildExpand() {
            Clx expand = new Clx();
            for (int index = 0; index < fha.L.u(); index++) {
                Clx options = new Clx();
                if (fha.B.u() > index) {
                    Clx select = fha.B.S(index);
                    if (select.k() > 0) options.mp("$select=" + select);
                }
                if (fha.H.u() > 0) {
                    Clx filter = fha.H.S(index);
                    if (filter.k() > 0) options.mp((options.k() > 0 ? ";" : "") + "$filter=" + filter);
                }
                if (options.k() > 0 || fha.D.S(index) || fhn) {
                    expand.mp(expand.k() > 0 ? "," : "").mp(fha.L.S(index));
                }
                if (options.k() > 0) expand.mp("(").mp(options.ToString()).mp(")");
            }

            string result = expand.ToString();

            return result;
        }

        /// <summary>
        /// Returns the $select text from g. It stays as built on the first g call, because g only
        /// rebuilds it while it is empty.
        /// </summary>
        public string C() {
            string e = selectClause;
            return e;
        }

        public string W() {
            string e = orderByClause;
            return e;
        }

        public string N() {
            string e = filterClause;
            return e;
        }

        public string E() {
            string e = expandClause;
            return e;
        }

        /// <summary>
        /// Asks keyLookup for an entity key URL when d is set. HR.B returns an empty string unless
        /// its recorded equalities match its key count, so an empty result means no key lookup
        /// applies.
        /// </summary>
        public virtual string R(string serviceUrl, string entitySet, string path) {
            string url;
            if (d) {
                url = keyLookup.B(serviceUrl, entitySet, path, fhk, version, fhm, dateFormat, dateTimeFormat, dateTimeOffsetFormat, fhq);
            } else {
                url = "";
            }
            return url;
        }

        /// <summary>
        /// Maps countMode to the text InlineCount, CountOnly or None for callers.
        /// </summary>
        public virtual string F() {
            string mode;
            if (countMode == bc.InlineCount) {
                mode = "InlineCount";
            } else if (countMode == bc.Count) {
                mode = "CountOnly";
            } else {
                mode = "None";
            }
            return mode;
        }

        /// <summary>
        /// Parses the version through tEv.W, with the current version as second argument.
        /// </summary>
        public void v(string value) {
            version = tEv.W(value, version);
        }

        /// <summary>
        /// Must run before g, lY or lw, since these read w for every column.
        /// </summary>
        public void h(tQC value) {
            w = value;
        }

        public void S(bool value) {
            fhl = value;
        }

        public void Y(bool value) {
            this.p = value;
        }

        public void D(string value) {
            dateTimeFormat = value;
        }

        public void C(string value) {
            dateTimeOffsetFormat = value;
        }

        public void N(string value) {
            dateFormat = value;
        }

        public void i(string value) {
            if (!tEv.Un(value)) {
                this.collectionOperator = value;
            }
        }

        public void o(bool value) {
            fhm = value;
        }

        public void x(string value) {
            fhk = value;
        }

        public void q(bool value) {
            fhn = value;
        }

        public void M(bool value) {
            fho = value;
        }

        public void B(string value) {
            fhj = value;
        }

        public void T(string value) {
            fhi = value;
        }

        public void k(bool value) {
            fhq = value;
        }

        public void u(bool value) {
            fhp = value;
        }

        public void Z(bool value) {
            this.a = value;
        }

        /// <summary>
        /// Reports false once any translation in P has marked a part tooComplex, or has met a
        /// criteria kind it does not handle.
        /// </summary>
        public bool A() {
            bool e = filterSupported;
            return e;
        }

        public void lg(string value) {
            c = value;
        }

        public void ll(bool value) {
            d = value;
        }

        /// <summary>
        /// Assembles $apply as slash-separated transformations in a fixed order. Compute comes
        /// first, then the where filter, then groupby with the aggregate nested as
        /// groupby(h,aggregate(g)) when both exist, then the having filter. Returns null when
        /// compute, aggregate, groupby and having are all empty. A plain where filter therefore
        /// never produces $apply on its own.
        /// </summary>
        public string P() {
            string apply;
            if (tEv.Un(applyParts.l) && tEv.Un(applyParts.g) && tEv.Un(applyParts.h) && tEv.Un(applyParts.e)) {
                apply = null;
            } else {
                Clx builder = new Clx();
                AppendTransformation(builder, "compute", applyParts.l);
                if (!tEv.Un(applyParts.v)) {
                    AppendTransformation(builder, "filter", tEv.UU(applyParts.v));
                }
                if (applyParts.h != null && applyParts.g != null) {
                    AppendTransformation(builder, "groupby", applyParts.h + ",aggregate(" + tEv.UU(applyParts.g) + ")");
                } else {
                    // Without both parts, groupby and aggregate are written as separate
                    // transformations. AppendTransformation drops whichever is empty.
                    AppendTransformation(builder, "groupby", applyParts.h);
                    if (applyParts.g != null) {
                        AppendTransformation(builder, "aggregate", tEv.UU(applyParts.g));
                    }
                }
                if (!tEv.Un(applyParts.e)) {
                    AppendTransformation(builder, "filter", tEv.UU(applyParts.e));
                }
                apply = builder.ToString();
            }
            return apply;
        }

        /// <summary>
        /// Fills every clause from the query. With fhl set and an aggregate in the select, only the
        /// aggregate and compute parts are built and selectClause is not touched. Otherwise the
        /// select and count mode are built once, while selectClause is still empty. Filter, having,
        /// orderby, groupby and expand are rebuilt on every call. BuildExpand runs last so it sees
        /// the expansions le registered and the nested filters lY wrote.
        /// </summary>
        public virtual void g(DiQ query) {
            string select;
            if (fhl && HasAggregates(query.Kz())) {
                BuildAggregates(query.Kz());
            } else {
                if (tEv.Un(selectClause)) {
                    DetectCountMode(query);
                    select = le(query);
                    selectClause = select;
                }
            }
            filterClause = lY(query);
            applyParts.e = BuildHaving(query);
            orderByClause = lS(query);
            applyParts.v = filterClause;
            applyParts.h = BuildGroupBy(query.yn(), w, false, fhi);
            expandClause = BuildExpand();
        }

        /// <summary>
        /// Builds the $filter text. From version 4.00, the where criteria are first translated once
        /// per expansion, in inner mode, into that expansion's fha.H filter. The main translation
        /// follows. When an EvdeFen.Filter equality filled passthrough, that raw text is returned
        /// in place of the built filter.
        /// </summary>
        public virtual string lY(DiQ query) {
            Clx filter = new Clx();
            Clx passthrough = new Clx();
            if (fhn) {
                // Setting fhr to null turns the key URL off for this query. Otherwise keyLookup.R
                // receives w.v() and counts key columns on its first call only.
                keyLookup.fhr = null;
            } else {
                keyLookup.R(w.v());
            }
            if (query.yG() != null) {
                if (version >= 4.00) {
                    for (int index = 0; index < fha.L.u(); index++) {
                        P(fha.H.S(index), null, (DaB)query.yG(), true, null, fha.L.S(index));
                    }
                }
                h(filter, passthrough, (DaB)query.yG(), false, null);
            }
            string result;
            if (passthrough.k() > 0) {
                result = passthrough.ToString();
            } else {
                result = filter.ToString();
            }
            return result;
        }

        /// <summary>
        /// Runs the same translation as lY but returns only whether the service can take the
        /// filter. It returns false when the top-level result is tooComplex or any part cleared
        /// filterSupported. It updates fha.H, keyLookup and filterSupported the same way lY does.
        /// </summary>
        public bool lw(DiQ query) {
            Clx filter = new Clx();
            Clx passthrough = new Clx();

            if (fhn) {
                keyLookup.fhr = null;
            } else {
                keyLookup.R(w.v());
            }

            bf outcome = bf.none;

            if (query.yG() != null) {
                if (version >= 4.00) {
                    for (int index = 0; index < fha.L.u(); index++) {
                        P(fha.H.S(index), null, (DaB)query.yG(), true, null, fha.L.S(index));
                    }
                }
                outcome = this.h(filter, passthrough, (DaB)query.yG(), false, null);
            }
            bool supported;
            if (outcome == bf.tooComplex || !filterSupported) {
                supported = false;
            } else {
                supported = true;
            }
            return supported;
        }

        /// <summary>
        /// Translates criteria under the fhi navigation. BuildHaving and AppendArgument use it with
        /// their own builders and alias maps.
        /// </summary>
        protected internal virtual bf h(Clx filter, Clx passthrough, DaB criteria, bool inner, sxa<string, string> aliases) {
            bf outcome = P(filter, passthrough, criteria, inner, aliases, fhi);
            return outcome;
        }

        /// <summary>
        /// Recursively translates a criteria tree into OData filter text and appends it to filter.
        /// The result is none when the condition is translated, skipped when it is left out on
        /// purpose, and tooComplex when the service cannot evaluate it. Any tooComplex outcome also
        /// clears filterSupported, so the caller knows it must evaluate the whole criteria locally.
        /// A EvdeFen.Filter equality writes its raw value into passthrough instead, and the caller
        /// then sends that text in place of the built filter.
        /// </summary>
        protected internal virtual bf P(Clx filter, Clx passthrough, DaB criteria, bool inner, sxa<string, string> aliases, string navigation) {
            bf result = bf.none;
            // A binary group. Each side is translated into its own buffer first, so a side can be
            // judged and dropped before anything reaches filter.
            if (criteria is Daz) {
                Daz group = (Daz)criteria;
                Clx leftFilter = new Clx();
                bf leftResult = P(leftFilter, passthrough, group.D(), inner, aliases, navigation);
                Dit logical = group.W();
                string separator = "";
                // The separator is set only when the left text's k() is above 1. An or also turns
                // the key URL off, since a key lookup needs one value per key column.
                if (logical == Dit.and && leftFilter.k() > 1) {
                    separator = " and ";
                } else if (logical == Dit.or && leftFilter.k() > 1) {
                    separator = " or ";
                    keyLookup.fhr = null;
                }
                Clx rightFilter = new Clx();
                bf rightResult = P(rightFilter, passthrough, group.E(), inner, aliases, navigation);
                Clx combined = new Clx();
                // A side that is tooComplex or empty is left out. A side that would push the
                // combined k() to fhh or beyond is dropped, marked tooComplex, and clears
                // filterSupported.
                if (leftResult != bf.tooComplex && leftFilter.k() > 0) {
                    if (fhh == -1 || combined.k() + leftFilter.k() < fhh) {
                        combined.mp(leftFilter);
                    } else {
                        leftResult = bf.tooComplex;
                        filterSupported = false;
                    }
                }
                if (rightResult != bf.tooComplex && rightFilter.k() > 0) {
                    if (fhh == -1 || combined.k() + rightFilter.k() < fhh) {
                        if (combined.k() > 0) combined.mp(separator);
                        combined.mp(rightFilter);
                    }
                    else {
                        rightResult = bf.tooComplex;
                        filterSupported = false;
                    }
                }
                // Under or, dropping one side would lose rows the other side allows, so any
                // tooComplex side empties the whole group. Under and, a kept side still returns
                // every wanted row, and filterSupported being false tells the caller to apply the
                // full criteria.
                if ((leftResult == bf.tooComplex || rightResult == bf.tooComplex) && logical == Dit.or) {
                    combined.Y(0);
                }
                if ((leftResult == bf.tooComplex || rightResult == bf.tooComplex) && logical == Dit.and) {
                    if (filter.W("not ") == filter.k() - 4) {
                        combined.Y(filter.k() - 4);
                    }
                }
                // The group is written only when it is non-empty and keeps filter under fhh, with
                // parentheses around an or. With fhh other than -1, an empty combined text takes
                // the else branch and marks the group tooComplex.
                if (fhh == -1 || (combined.k() > 0 && combined.k() + filter.k() < fhh)) {
                    filter.mp((logical == Dit.or ? "(" : "") + combined.ToString() + (logical == Dit.or ? ")" : ""));
                } else {
                    result = bf.tooComplex;
                    filterSupported = false;
                }
            } else if (criteria is Dks) {
                // Negation turns the key URL off and writes "not " before the inner criterion. If
                // the inner part is tooComplex, that prefix is removed again through J.
                keyLookup.fhr = null;
                filter.mp("not ");
                result = P(filter, passthrough, ((Dks)criteria).J(), inner, aliases, navigation);
                if (result == bf.tooComplex) {
                    filter.J(filter.k() - 4, filter.k());
                }
            } else if (criteria is DkR) {
                // A bare DkR used as a criterion is written through DescribeFunction only when a
                // is set. Otherwise it is tooComplex.
                if (this.a) {
                    keyLookup.fhr = null;
                    bZ function = DescribeFunction((DkR)criteria, aliases);
                    if (!tEv.Un(function.x)) {
                        filter.mp(function.x);
                    }
                } else {
                    result = bf.tooComplex;
                }
            } else if (criteria is Dkt) {
                // A comparison. Both operands are first described as bZ values: columns through
                // DescribeColumn, literals through tvk.Jn, DkRs through DescribeFunction, and a
                // Dkj on the right through tvk.Jt. A DBC on the right is tooComplex.
                Dkt comparison = (Dkt)criteria;
                bZ leftOperand = new bZ();
                bZ rightOperand = new bZ();

                try {
                    if (comparison.S() is Dka) {
                        leftOperand = DescribeColumn((Dka)comparison.S());
                    } else if (comparison.S() is DBv) {
                        leftOperand = (bZ)tvk.Jn((DBv)comparison.S(), new bZ());
                    } else if (comparison.S() is DkR) {
                        // Without a, a DkR on the left is still allowed when aliases is non-null
                        // and aliases.v() is above zero. This lets having criteria compare
                        // aggregates by their select aliases.
                        if (this.a || (aliases != null && aliases.v() > 0)) {
                            leftOperand = DescribeFunction((DkR)comparison.S(), aliases);
                        } else {
                            result = bf.tooComplex;
                        }
                    }

                    if (comparison.W() is Dka) {
                        rightOperand = DescribeColumn((Dka)comparison.W());
                    } else if (comparison.W() is DBv) {
                        rightOperand = (bZ)tvk.Jn((DBv)comparison.W(), new bZ());
                    } else if (comparison.W() is DkR) {
                        if (this.a) {
                            rightOperand = DescribeFunction((DkR)comparison.W(), aliases);
                        } else {
                            result = bf.tooComplex;
                        }
                    } else if (comparison.W() is Dkj) {
                        rightOperand = (bZ)tvk.Jt((Dkj)comparison.W(), new bZ());
                    } else if (comparison.W() is DBC) {
                        result = bf.tooComplex;
                    }
                } catch (tmi error) {
                    keyLookup.fhr = null;
                    if (error.A().Equals("SQL Exception")) {
                        result = bf.tooComplex;
                    } else {
                        throw error;
                    }
                }
                // Key lookup bookkeeping. An Equal between a column whose metadata passes nc() and
                // a DBv literal, in either order, records column to literal once and adds one to
                // t. Any other comparison, a repeated column, or an attachment operand sets fhr to
                // null, so R later gives no key URL.
                if (keyLookup.fhr != null && comparison.B() == DOm.Equal && comparison.S() is Dka && leftOperand.v != null && leftOperand.v.nc() && leftOperand.G != tvk.Nb.attachment && comparison.W() is DBv && !keyLookup.fhr.ContainsKey(leftOperand.v)) {
                    keyLookup.fhr.W(leftOperand.v, rightOperand.x);
                    keyLookup.t += 1;
                } else if (keyLookup.fhr != null && comparison.B() == DOm.Equal && comparison.W() is Dka && rightOperand.v != null && rightOperand.v.nc() && rightOperand.G != tvk.Nb.attachment && comparison.S() is DBv && !keyLookup.fhr.ContainsKey(rightOperand.v)) {
                    keyLookup.fhr.W(rightOperand.v, leftOperand.x);
                    keyLookup.t += 1;
                } else {
                    keyLookup.fhr = null;
                }
                // Operands whose metadata other:supportsfilter rules out filtering cannot go to
                // the service. The same holds for collection operands when collectionOperator is
                // none.
                if ((leftOperand.v != null && !tEv.Au(leftOperand.v.cl("other:supportsfilter"), true)) || (rightOperand.v != null && !tEv.Au(rightOperand.v.cl("other:supportsfilter"), true)) || ((rightOperand.s || leftOperand.s) && this.collectionOperator.Equals("none"))) {
                    result = bf.tooComplex;
                } else {
                    // In and NotIn need a right-hand value list whose KO() is not zero. A value
                    // list with any other operator is tooComplex.
                    if (comparison.B() == DOm.In || comparison.B() == DOm.NotIn) {
                        if (!(rightOperand.k != null && rightOperand.k.KO() != 0)) {
                            result = bf.tooComplex;
                        }
                    } else if (rightOperand.k != null && rightOperand.k.KO() > 0) {
                        result = bf.tooComplex;
                    } else if (!inner && comparison.B() == DOm.Equal && (
                        leftOperand.G == tvk.Nb.attachment && tEv.Ay("EvdeFen.Filter", leftOperand.x) && rightOperand.G == tvk.Nb.literal ||
                        rightOperand.G == tvk.Nb.attachment && tEv.Ay("EvdeFen.Filter", rightOperand.x) && leftOperand.G == tvk.Nb.literal)) {

                        // Only a top-level Equal between the EvdeFen.Filter attachment and a
                        // literal reaches here. Nothing is written to filter for it, and the
                        // result stays none.
                        string filterName = "";
                        string filterValue = "";
                        if (leftOperand.G == tvk.Nb.attachment) {
                            filterName = leftOperand.x;
                            filterValue = rightOperand.x;
                        } else {
                            filterName = rightOperand.x;
                            filterValue = leftOperand.x;
                        }
                        if (Clm.T(filterName, "EvdeFen.Filter")) {
                            passthrough.Y(0);
                            passthrough.mp(filterValue);
                        }
                    } else if (leftOperand.G == tvk.Nb.attachment || rightOperand.G == tvk.Nb.attachment) {
                        // Any other comparison with an attachment is skipped and adds nothing to
                        // the filter text.
                        result = bf.skipped;
                    }
                }

                // E maps the operator, and skipcriteria marks the comparison tooComplex. For
                // example, Is with TRUE becomes booleanformula, while Is with any other non-null
                // value becomes skipcriteria.
                string operatorName = "eq";
                operatorName = E(comparison, rightOperand.x);
                if (operatorName.Equals("skipcriteria")) {
                    result = bf.tooComplex;
                } else if (restrictedColumns != null && (comparison.S() is Dka && restrictedColumns.Contains(((Dka)comparison.S()).k().ToLower()) || comparison.W() is Dka && restrictedColumns.Contains(((Dka)comparison.W()).k().ToLower()))) {
                    result = C(comparison.S(), comparison.B(), comparison.W()) ? bf.skipped : bf.tooComplex;
                }

                // Navigation handling, used when fhn is set or a navigation name is passed. A
                // qualifying column gets the navigation/ prefix outside inner mode. It is
                // tooComplex when l is false, or when the version is 2.00 or below and c is not
                // navigation_single.
                bool hasNavigation = !tEv.Un(navigation);
                bool navigated = false;
                bool isKey = false;
                if (fhn || hasNavigation) {
                    if (leftOperand.G == tvk.Nb.column) {
                        DQi info = w.u(((Dka)comparison.S()).k());
                        bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
                        bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
                        string navProperty = info.cl("other:navproperty");
                        isKey = CuD.Z(info);
                        // A column qualifies in two cases: fhn is set and isKey (CuD.Z) fails, or
                        // it is a selectable navigation column whose navproperty equals the
                        // navigation name.
                        if ((fhn && !isKey && hasNavigation) || (hasNavigation && isNavigation && isSelectable && navigation.Equals(navProperty))) {
                            if (l && (version > 2.00 || c.Equals("navigation_single"))) {
                                navigated = true;
                                if (!inner) leftOperand.x = (navigation + "/" + leftOperand.x);
                            } else {
                                result = bf.tooComplex;
                            }
                        } else if (isKey && !hasNavigation) {
                            result = bf.skipped;
                        }
                    }
                    if (rightOperand.G == tvk.Nb.column) {
                        DQi info = w.u(((Dka)comparison.W()).k());
                        bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
                        bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
                        string navProperty = info.cl("other:navproperty");
                        isKey = CuD.Z(info);
                        if ((fhn && !isKey && hasNavigation) || (hasNavigation && isNavigation && isSelectable && navigation.Equals(navProperty))) {
                            if (l && (version > 2.00 || c.Equals("navigation_single"))) {
                                navigated = true;
                                if (!inner) rightOperand.x = (navigation + "/" + rightOperand.x);
                            } else {
                                result = bf.tooComplex;
                            }
                        } else if (isKey && !hasNavigation) {
                            inner = true;
                        }
                    }
                }
                // In inner mode only comparisons that touched the navigation are kept and the rest
                // are skipped. This is how each expansion's nested filter keeps just its own
                // columns.
                if (inner && !navigated) result = bf.skipped;
                if (result == bf.none) {
                    // The value type is taken from the left operand's y, then the right's. If both
                    // are empty, it falls back to CuD.A(8) when either side is text and CuD.A(16)
                    // otherwise.
                    string dataType = GetOperandType(leftOperand, rightOperand);
                    string enumType = "";
                    // For an enumeration column, the type in y is cut to the part after the last
                    // pipe and before .Edm. That name is passed to F for literal operands only.
                    if (leftOperand.G == tvk.Nb.column && leftOperand.v != null && tEv.Au(leftOperand.v.cl("other:isenumeration"), false) && leftOperand.y.IndexOf(".Edm.") > -1) {
                        enumType = leftOperand.y;
                        if (enumType.IndexOf('|') > -1) enumType = Clm.F(enumType, enumType.LastIndexOf('|') + 1);
                        enumType = Clm.R(enumType, 0, enumType.IndexOf(".Edm."));
                    } else if (rightOperand.G == tvk.Nb.column && rightOperand.v != null && tEv.Au(rightOperand.v.cl("other:isenumeration"), false) && rightOperand.y.IndexOf(".Edm.") > -1) {
                        enumType = rightOperand.y;
                        if (enumType.IndexOf('|') > -1) enumType = Clm.F(enumType, enumType.LastIndexOf('|') + 1);
                        enumType = Clm.R(enumType, 0, enumType.IndexOf(".Edm."));
                    }
                    string expression = "";
                    // No text is produced when a column operand has an empty name x.
                    if ((leftOperand.G != tvk.Nb.column || !leftOperand.x.Equals("")) && (rightOperand.G != tvk.Nb.column || !rightOperand.x.Equals(""))) {
                        // A value list expands to one eq per value, joined by or. Values v1 and v2
                        // give (Col eq v1 or Col eq v2), and NotIn wraps this as not(...). Each
                        // value is formatted through F.
                        if (rightOperand.k != null && rightOperand.k.KO() > 0) {
                            Clx values = new Clx();
                            if (leftOperand.G == tvk.Nb.literal || leftOperand.G == tvk.Nb.text || leftOperand.G == tvk.Nb.variable || leftOperand.G == tvk.Nb.calculated || leftOperand.G == tvk.Nb.expression) {
                                leftOperand.x = this.F(leftOperand.x, dataType, leftOperand.G == tvk.Nb.literal ? enumType : "");
                            }
                            foreach (string value in rightOperand.k.v()) {
                                string formatted = this.F(value, dataType, rightOperand.G == tvk.Nb.literal ? enumType : "");
                                values.mp((values.k() > 0 ? " or " : "") + leftOperand.x + " eq " + formatted);
                            }
                            if (values.k() > 0) {
                                if (comparison.B() == DOm.NotIn) {
                                    expression = "not(" + values.ToString() + ")";
                                } else {
                                    expression = "(" + values.ToString() + ")";
                                }
                            } else {
                                expression = values.ToString();
                            }
                        }
                        else if (leftOperand.s || rightOperand.s) {
                            if (dataType.IndexOf("Edm.") == -1 && tEv.Un(enumType)) {
                                result = bf.tooComplex;
                                if (H) throw new tmi("500", "Unable to support filtering on collections of complex types.");
                            } else {
                                if (leftOperand.G != tvk.Nb.column) {
                                    bZ swap = rightOperand;
                                    rightOperand = leftOperand;
                                    leftOperand = swap;
                                    // Gotta switch operator direction if switching before and after
                                    if (operatorName.Equals("gt")) operatorName = "lt";
                                    else if (operatorName.Equals("ge")) operatorName = "le";
                                    else if (operatorName.Equals("lt")) operatorName = "gt";
                                    else if (operatorName.Equals("le")) operatorName = "ge";
                                }
                                // A like on a collection becomes eq, with one leading and one
                                // trailing % removed from a literal pattern.
                                if (operatorName.Equals("like")) {
                                    // GOTTA GO TO EQ AND STRIP % FROM STRING
                                    operatorName = "eq";
                                    if (rightOperand.G == tvk.Nb.literal) {
                                        string pattern = rightOperand.x;
                                        if (pattern.IndexOf('%') == 0) pattern = Clm.F(pattern, 1);
                                        if (pattern.IndexOf('%') == pattern.Length - 1) pattern = Clm.R(pattern, 0, pattern.Length - 1);
                                        rightOperand.x = pattern;
                                    }
                                }
                                // The result is the column's x, "/", the collectionOperator, then
                                // "(x: x", the operator and the value formatted through F with the
                                // shared type.
                                expression = leftOperand.x + "/" + this.collectionOperator + "(x: x " + operatorName + " " + this.F(rightOperand.x, dataType, rightOperand.G == tvk.Nb.literal ? enumType : "") + ")";
                            }
                        }
                        else if (operatorName.Equals("like")) {
                            if (fhp) {
                                if (leftOperand.G == tvk.Nb.literal || leftOperand.G == tvk.Nb.text || leftOperand.G == tvk.Nb.variable || leftOperand.G == tvk.Nb.calculated || leftOperand.G == tvk.Nb.expression) {
                                    leftOperand.x = this.F(leftOperand.x, dataType, leftOperand.G == tvk.Nb.literal ? enumType : "");
                                }
                                expression = T(leftOperand.x, rightOperand.x);
                            } else {
                                result = bf.tooComplex;
                                filterSupported = false;
                            }
                        } else if (operatorName.Equals("booleanformula")) {
                            if (rightOperand.x.Equals("")) {
                                expression = leftOperand.x;
                            } else if (rightOperand.x.Equals("TRUE") && m) {
                                expression = leftOperand.x;
                            } else {
                                if (rightOperand.G == tvk.Nb.literal || rightOperand.G == tvk.Nb.text || rightOperand.G == tvk.Nb.variable || rightOperand.G == tvk.Nb.calculated || rightOperand.G == tvk.Nb.expression) {
                                    rightOperand.x = this.F(rightOperand.x, dataType, rightOperand.G == tvk.Nb.literal ? enumType : "");
                                }
                                expression = leftOperand.x + " eq " + rightOperand.x;
                            }
                        } else {
                            // Literal-like operands are formatted through F with the shared type,
                            // while columns and functions keep their text. This gives results such
                            // as Price gt 10.
                            if (leftOperand.G == tvk.Nb.literal || leftOperand.G == tvk.Nb.text || leftOperand.G == tvk.Nb.variable || leftOperand.G == tvk.Nb.calculated || leftOperand.G == tvk.Nb.expression) {
                                leftOperand.x = this.F(leftOperand.x, dataType, leftOperand.G == tvk.Nb.literal ? enumType : "");
                            }
                            if (rightOperand.G == tvk.Nb.literal || rightOperand.G == tvk.Nb.text || rightOperand.G == tvk.Nb.variable || rightOperand.G == tvk.Nb.calculated || rightOperand.G == tvk.Nb.expression) {
                                rightOperand.x = this.F(rightOperand.x, dataType, rightOperand.G == tvk.Nb.literal ? enumType : "");
                            }
                            expression = leftOperand.x + " " + operatorName + " " + rightOperand.x;
                        }
                    }
                    // With navigation_set, a top-level comparison on a column where isKey fails is
                    // wrapped as nav/any(nav: expression), so it matches when any related row
                    // does.
                    if (hasNavigation && !inner && fhj.Equals("navigation_set") && !isKey) {
                        expression = navigation + "/any(" + navigation + ": " + expression + ")";
                    }
                    // lf lets an override reject the finished expression, which then becomes
                    // tooComplex. The base lf accepts everything.
                    if (lf(expression)) {
                        filter.mp(expression);
                    } else {
                        result = bf.tooComplex;
                    }
                }
            } else {
                // Any other criteria kind is not translated. It clears filterSupported while the
                // returned result stays none.
                filterSupported = false;
            }
            if (result == bf.tooComplex) {
                filterSupported = false;
            }
            return result;
        }

        /// <summary>
        /// Hook for restricted columns. Returning true makes P skip the comparison rather than mark
        /// it tooComplex. The base returns false.
        /// </summary>
        protected internal virtual bool C(DaB left, DOm comparison, DaB right) {
            bool supported = false;
            return supported;
        }

        /// <summary>
        /// Hook that lets an override reject a built comparison expression. The base accepts every
        /// expression.
        /// </summary>
        protected internal virtual bool lf(string expression) {
            bool valid = true;
            return valid;
        }


        /// <summary>
        /// Turns a like pattern into an OData string function. %abc% gives contains(col,'abc')
        /// above version 3.00 and substringof('abc',col) otherwise. abc% gives startswith(col,
        /// 'abc'), %abc gives endswith(col, 'abc'), and a pattern with no % gives col eq 'abc'.
        /// </summary>
        protected internal virtual string T(string column, string pattern) {
            string expression = "";
            string value = pattern;
            if (value.StartsWith("%") && Clm.F(value, 1).EndsWith("%")) {
                value = Clm.R(value, 1, value.Length - 1);
                if (version > 3.00) {
                    expression = "contains(" + column + ",'" + value + "')";
                } else {
                    expression = "substringof('" + value + "'," + column + ")";
                }
            } else if (value.EndsWith("%")) {
                value = Clm.R(value, 0, value.Length - 1);
                expression = "startswith(" + column + ", '" + value + "')";
            } else if (value.StartsWith("%")) {
                value = Clm.F(value, 1);
                expression = "endswith(" + column + ", '" + value + "')";
            } else {
                expression = column + " eq '" + value + "'";
            }
            string result = expression;
            return result;
        }

        /// <summary>
        /// Picks the shared Edm type for a comparison. The left operand's y comes first, then the
        /// right's, then a CuD.A fallback.
        /// </summary>
        private string GetOperandType(bZ left, bZ right) {
            string dataType = left.y;
            if (tEv.Un(dataType)) {
                dataType = right.y;
            }
            if (tEv.Un(dataType)) {
                dataType = right.y;
            }
            if (tEv.Un(dataType)) {
                if (right.G == tvk.Nb.text || left.G == tvk.Nb.text) {
                    dataType = CuD.A(8);
                } else {
                    dataType = CuD.A(16);
                }
            }
            string result = dataType;
            return result;
        }


        /// <summary>
        /// Maps the comparison operator to the keyword P writes. like, booleanformula, in and
        /// skipcriteria are markers P handles itself. Is and IsNot with a null right value compile
        /// to eq and ne. IsNot with any value, and operators not listed, give skipcriteria.
        /// </summary>
        protected internal virtual string E(Dkt comparison, string value) {
            string operatorName = "";
            if (comparison.B() == DOm.Equal) {
                operatorName = "eq";
            } else if (comparison.B() == DOm.NotEqual) {
                operatorName = "ne";
            } else if (comparison.B() == DOm.Greater) {
                operatorName = "gt";
            } else if (comparison.B() == DOm.GreaterOrEqual) {
                operatorName = "ge";
            } else if (comparison.B() == DOm.Less) {
                operatorName = "lt";
            } else if (comparison.B() == DOm.LessOrEqual) {
                operatorName = "le";
            } else if (comparison.B() == DOm.Is) {
                if (value == null) {
                    operatorName = "eq";
                } else if (value.Equals("TRUE")) {
                    operatorName = "booleanformula";
                } else {
                    operatorName = "skipcriteria";
                }
            } else if (comparison.B() == DOm.IsNot) {
                if (value == null) {
                    operatorName = "ne";
                } else {
                    operatorName = "skipcriteria";
                }
            } else if (comparison.B() == DOm.Like) {
                operatorName = "like";
            } else if (comparison.B() == DOm.Formula) {
                operatorName = "booleanformula";
            } else if (comparison.B() == DOm.In || comparison.B() == DOm.NotIn) {
                operatorName = "in";
            } else {
                operatorName = "skipcriteria";
            }
            string result = operatorName;
            return result;
        }

        /// <summary>
        /// Describes a column operand from w's metadata: its collection flag, internal data type
        /// and internal name, falling back to P() when that name is empty. Names starting with
        /// EvdeFen. and pseudo columns become attachments. Dotted names of pipe-typed columns
        /// become slash paths, so Address.City becomes Address/City.
        /// </summary>
        private bZ DescribeColumn(Dka column) {
            bZ operand = new bZ();
            operand.G = tvk.Nb.column;
            DQi info = tvk.JF(column.k(), w);
            operand.v = info;
            operand.s = tEv.Au(info.cl("other:iscollection"), operand.s);
            operand.y = info.cl("other:internaldatatype");
            string name = info.cl("other:internalcolumnname");
            if (tEv.Un(name)) name = info.P();
            if (name.StartsWith("EvdeFen.")) {
                operand.G = tvk.Nb.attachment;
            } else if (name.IndexOf('.') > -1 && !tEv.Un(operand.y) && operand.y.Contains("|")) {
                name = name.Replace('.', '/');
            }
            operand.x = name;
            if (IsPseudoColumn(column.k())) { // SCENARIOS WHERE COLUMNS SHOULD BE EVALUATED AS ATTACHMENTS
                operand.G = tvk.Nb.attachment;
            }
            bZ result = operand;
            return result;
        }

        /// <summary>
        /// Describes a DkR operand. A non-aggregate is formatted inline. An aggregate must be found
        /// in aliases under its k key, or a tmi with code 500 asks for it to be in SELECT. The type
        /// comes from GetReturnType.
        /// </summary>
        private bZ DescribeFunction(DkR function, sxa<string, string> aliases) {
            bZ operand = new bZ();
            operand.G = tvk.Nb.function;
            if (!D(function, aggregateFunctions)) {
                operand.x = FormatFunction(function);
            } else {
                Clx key = new Clx();
                k((Dav)function, key);
                if (aliases.ContainsKey(key.ToString())) {
                    operand.x = aliases.v(key.ToString());
                } else {
                    throw new tmi("500", "Unable to resolve a match for the Having element " + function.R() + ". Value must also be specified in SELECT.");
                }
            }
            operand.y = GetReturnType(function);
            bZ result = operand;
            return result;
        }

        /// <summary>
        /// Joins the group-by columns the table knows as (a,b), after tEv.UU. Columns for which S
        /// returns null are dropped. An empty list gives null, so P writes no groupby.
        /// </summary>
        private static string BuildGroupBy(DaO<DaB> columns, tQC table, bool quoted, string navigation) {
            Clx groupBy = new Clx();
            foreach (DaB column in columns.S()) {
                string name = S(column, table, quoted, navigation);
                if (!tEv.Un(name)) {
                    groupBy.mp(groupBy.k() > 0 ? "," : "").mp(tEv.UU(name));
                }
            }
            string result;
            if (groupBy.k() > 0) {
                result = "(" + groupBy.ToString() + ")";
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// With fhl set and a having criteria on the query, translates that criteria through h,
        /// using an alias map from k keys to select aliases. Aggregates in the having clause are
        /// then written by alias. The query must be a DBl for the cast to succeed. The passthrough
        /// buffer passed here is discarded.
        /// </summary>
        private string BuildHaving(DiQ query) {
            sxa<string, string> aliases;
            Clx key;
            Clx having;
            string result;
            if (fhl && ((DBl)query).i() != null) {
                aliases = o(query.Kz(), aggregateFunctions);
                key = new Clx();
                foreach (Dav column in query.Kz().S()) {
                    if (column is DkR && D((DkR)column, aggregateFunctions)) {
                        k(column, key);
                        aliases.W(key.ToString(), column.R());
                        key.Y(0);
                    }
                }
                having = new Clx();
                this.h(having, new Clx(), (DaB)((DBl)query).i(), false, aliases);
                result = having.ToString();
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Maps each aggregate's k key to its alias R(). For example, a sum over Price aliased
        /// Total, where k() gives sum and Price, maps sum_Price to Total.
        /// </summary>
        public static sxa<string, string> o(DaO<Dav> columns, string[] functions) {
            sxa<string, string> aliases = new sxa<string, string>();
            Clx key = new Clx();
            foreach (Dav column in columns.S()) {
                if (column is DkR && D((DkR)column, functions)) {
                    k(column, key);
                    aliases.W(key.ToString(), column.R());
                    key.Y(0);
                }
            }
            sxa<string, string> result = aliases;
            return result;
        }



        /// <summary>
        /// Writes name(arguments), with a slash before it when the builder already has content.
        /// When tEv.Un holds for the arguments, nothing is written, which is how absent parts drop
        /// out of $apply.
        /// </summary>
        private static void AppendTransformation(Clx builder, string name, string arguments) {
            if (!tEv.Un(arguments)) builder.mp(builder.k() > 0 ? "/" : "").mp(name).mp("(").mp(arguments).mp(")");
        }

        /// <summary>
        /// Writes "left op right" for an expr DkR. Both sides are typed by DescribeOperand and
        /// aligned, so a side without a fixed type is formatted with a type derived from both.
        /// </summary>
        private void AppendArithmetic(Clx builder, DkR function, DaB left, DaB operatorValue, DaB right) {
            string operatorName = GetArithmeticOperator(operatorValue);
            HS leftType = DescribeOperand(left, "edm.double");
            HS rightType = DescribeOperand(right, "edm.double");
            AlignTypes(leftType, rightType);
            AppendArgument(left, leftType.H, builder);
            builder.mp(" ").mp(operatorName).mp(" ");
            AppendArgument(right, rightType.H, builder);
        }

        /// <summary>
        /// When exactly one side has a fixed type, the other side's type becomes CxD.D of the two.
        /// When both or neither are fixed, the types stay as they are.
        /// </summary>
        private void AlignTypes(HS left, HS right) {
            if (!left.B && right.B) {
                left.H = CxD.D(left.H, right.H);
            } else if (left.B && !right.B) {
                right.H = CxD.D(left.H, right.H);
            }
        }

        /// <summary>
        /// round, floor, ceiling and expr results count as not fixed, so the other operand's type
        /// can steer them. Every other DkR counts as fixed.
        /// </summary>
        private static bool IsTypeFixed(DkR function) {
            bool isFixed = true;
            if (tEv.Ay(((Dav)function).k(), "round") || tEv.Ay(((Dav)function).k(), "floor") || tEv.Ay(((Dav)function).k(), "ceiling") || tEv.Ay(((Dav)function).k(), "expr")) {
                isFixed = false;
            }
            bool result = isFixed;
            return result;
        }

        /// <summary>
        /// expr arguments are operator, left and right in that order. A missing one stays null, and
        /// CombineTypes then returns Edm.Double.
        /// </summary>
        private string GetArithmeticType(DkR function) {
            HS leftType = null;
            string operatorName = null;
            HS rightType = null;
            if (function.o().R() >= 1) operatorName = GetArithmeticOperator(function.o().q(0));
            if (function.o().R() >= 2) leftType = DescribeOperand(function.o().q(1), "edm.double");
            if (function.o().R() >= 3) rightType = DescribeOperand(function.o().q(2), "edm.double");
            string result = this.CombineTypes(leftType, operatorName, rightType);
            return result;
        }

        /// <summary>
        /// Result type of an expr. add and sub keep the shared type, else the fixed left side's,
        /// else the right's. mul and div prefer Double or Decimal operands. mod of a Double or
        /// Decimal gives Edm.Int32, and otherwise gives the left type. For example, an Edm.Int32
        /// div an Edm.Int32 gives Edm.Double. Unknown operators give Edm.Double.
        /// </summary>
        private string CombineTypes(HS left, string operatorName, HS right) {
            string dataType = "Edm.Double";
            if (left != null && right != null && operatorName != null) {
                if (operatorName.Equals("add") || operatorName.Equals("sub")) {
                    if (tEv.Ay(left.H, right.H)) {
                        dataType = left.H;
                    } else if (left.B) {
                        dataType = left.H;
                    } else {
                        dataType = right.H;
                    }
                } else if (operatorName.Equals("mul")) {
                    if (tEv.Ay(left.H, "Edm.Double") || tEv.Ay(left.H, "Edm.Decimal")) {
                        if (tEv.Ay(left.H, right.H)) {
                            dataType = left.H;
                        } else if (tEv.Ay(right.H, "Edm.Double") || tEv.Ay(right.H, "Edm.Decimal")) {
                            if (left.B ) {
                                dataType = left.H;
                            } else if (right.B) {
                                dataType = right.H;
                            } else {
                                dataType = "Edm.Double";
                            }
                        }

                    } else {
                        if (tEv.Ay(right.H, "Edm.Double") || tEv.Ay(right.H, "Edm.Decimal")) {
                            dataType = right.H;
                        } else {
                            dataType = CxD.D(left.H, right.H);
                        }
                    }
                } else if (operatorName.Equals("div")) {
                    if (tEv.Ay(left.H, "Edm.Double") || tEv.Ay(left.H, "Edm.Decimal")) {
                        if (tEv.Ay(left.H, right.H)) {
                            dataType = left.H;
                        } else if (tEv.Ay(right.H, "Edm.Double") || tEv.Ay(right.H, "Edm.Decimal")) {
                            if (left.B) {
                                dataType = left.H;
                            } else if (right.B) {
                                dataType = right.H;
                            } else {
                                dataType = "Edm.Double";
                            }
                        }
                    } else {
                        if (tEv.Ay(right.H, "Edm.Double") || tEv.Ay(right.H, "Edm.Decimal")) {
                            dataType = right.H;
                        } else {
                            dataType = "Edm.Double";
                        }
                    }
                } else if (operatorName.Equals("mod")) {
                    if (tEv.Ay(left.H, "Edm.Double") || tEv.Ay(left.H, "Edm.Decimal")) {
                        dataType = "Edm.Int32";
                    } else {
                        dataType = left.H;
                    }
                }
            }
            string result = dataType;
            return result;
        }

        /// <summary>
        /// Maps a literal symbol *, /, %, + or - to mul, div, mod, add or sub. Anything else,
        /// including non-literal operands, gives null.
        /// </summary>
        private string GetArithmeticOperator(DaB operatorValue) {
            string operatorName = null;
            if (operatorValue is DBv) {
                string symbol = ((DBv)operatorValue).S();
                if (symbol.Equals("*")) {
                    operatorName = "mul";
                } else if (symbol.Equals("/")) {
                    operatorName = "div";
                } else if (symbol.Equals("%")) {
                    operatorName = "mod";
                } else if (symbol.Equals("+")) {
                    operatorName = "add";
                } else if (symbol.Equals("-")) {
                    operatorName = "sub";
                }
            }
            string result = operatorName;
            return result;
        }

        /// <summary>
        /// Types an expr operand. DkRs use their return type and IsTypeFixed. Dka columns other
        /// than DBn use their metadata type and are fixed. Literals use CxD.T of N() and are not
        /// fixed. Any other kind gives null.
        /// </summary>
        private HS DescribeOperand(DaB operand, string defaultType) {
            HS description = null;
            if (operand is DkR) {
                description = new HS();
                description.H = GetReturnType((DkR)operand);
                description.B = IsTypeFixed((DkR)operand);
            } else if (operand is Dka && !(operand is DBn)) {
                description = new HS();
                description.H = GetColumnDataType(((Dka)operand).k());
                description.B = true;
            } else if (operand is DBv) {
                description = new HS();
                description.H = CxD.T(((DBv)operand).N());
                description.B = false;
            }
            HS result = description;
            return result;
        }

        /// <summary>
        /// Builds the $select text. Expansions are registered first: fhi alone when fhn is set,
        /// otherwise every selectable navproperty. Every non-internal column name goes into
        /// unselected, and selecting a column takes it out. What remains afterwards tells whether
        /// the query named every column. fgx and fhn then decide between star, all columns, or
        /// adding one column so a navigation still returns properties.
        /// </summary>
        protected internal virtual string le(DiQ query) {
            Dji<string> selected = new Dji<string>();
            Dji<string> unselected = new Dji<string>();
            Clx select = new Clx();
            Clx computed = new Clx();
            bool hasNavigations = false;
            if (fhn) {
                fha.L.Add(fhi);
                fha.B.Add(new Clx());
                fha.H.Add(new Clx());
                fha.D.Add(true);
            }
            for (int index = 0; index < w.W(); index++) {
                DQi info = w.P(index);
                string name = CuD.nk(info);
                // Names are taken from CuD.nk, matching the HB names that D and SelectAllColumns
                // test against.
                if (!lq(info.P()) && !unselected.Contains(name)) unselected.Add(name);
                bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
                bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
                string navProperty = info.cl("other:navproperty");
                // Each selectable navproperty is registered once, with empty nested select and
                // filter lists and D false until a column marks it.
                if (!fhn && isNavigation && isSelectable && !fha.L.Contains(navProperty)) {
                    hasNavigations = true;
                    fha.L.Add(navProperty);
                    fha.B.Add(new Clx());
                    fha.H.Add(new Clx());
                    fha.D.Add(false);
                }
            }
            bool selectAll = false;
            foreach (Dav column in query.Kz().S()) {
                // A DBn in the select list ends the walk and clears whatever was written so far.
                if (column is DBn) {
                    select.Y(0);
                    selectAll = true;
                    break;
                } else if (column is Dka) {
                    this.D(query, (Dka)column, selected, unselected, select);
                } else if (column is DkR) {
                    C(query, (DkR)column, selected, unselected, select);

                    // With p set, computable DkRs also become compute entries. applyParts.l is
                    // only overwritten when at least one exists.
                    if (this.p && A((DkR)column, aggregateFunctions)) {
                        computed.mp(computed.k() > 0 ? ", " : "").mp(FormatFunction((DkR)column)).mp(" as ").mp(column.R());
                    }
                }
            }
            if (computed.k() > 0) {
                applyParts.l = computed.ToString();
            }
            bool expand = false;
            // When nothing is left unselected and fgx is not ExpandAll, the select is cleared.
            // UseStar then writes * and allows expansion, and any other value drops the nested
            // select lists.
            if (!fgx.Equals("ExpandAll") && unselected.KO() == 0) {
                select.Y(0);
                if (fgx.Equals("UseStar")) {
                    select.mp("*");
                    expand = true;
                } else {
                    fha.B.Clear();
                }
            } else {
                if (selectAll && fgx.Equals("ExpandAll")) {
                    unselected.Clear();
                    this.SelectAllColumns(unselected, select, selected);
                } else if (!selectAll && fhn && unselected.KO() > 0 && (version < 4.00 && select.x("/") == -1 || version >= 4.00 && fha.B.u() > 0)) {
                    // From 4.00 the column goes into expansion zero's nested select while that
                    // list is empty, and into the main select otherwise.
                    Clx target = select;
                    if (version >= 4.00 && fha.B.S(0).k() == 0) {
                        target = fha.B.S(0);
                    }
                    for (int index = 0; index < w.W(); index++) {
                        DQi info = w.P(index);
                        if (!CuD.Z(info) && tEv.Au(info.cl("other:supportsselect"), true)) {
                            v(info, HB(info.P(), w), target, selected);
                            break;
                        }
                    }
                } else if (selectAll || unselected.KO() == 0) {
                    expand = true;
                }
            }

            // Every navigation is expanded only when one was registered and the query asked for
            // all columns or star.
            if (expand && hasNavigations) {
                if (fgx.Equals("ExpandAll")) {
                    this.SelectAllColumns(unselected, select, selected);
                }
                ExpandNavigations(select, version, w, fha);
            }

            string result = select.ToString();
            return result;
        }

        /// <summary>
        /// Adds every non-internal column not yet in added. A navigation column whose navproperty
        /// is not yet registered, with fhn off, is written under that navproperty and its expansion
        /// is marked. Every other column is written through v by its name up to the first dot.
        /// </summary>
        private void SelectAllColumns(Dji<string> added, Clx select, Dji<string> selected) {
            for (int index = 0; index < w.W(); index++) {
                DQi info = w.P(index);
                string name = HB(info.P(), w);
                if (!lq(info.P()) && !added.Contains(name)) {
                    added.Add(name);
                    bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
                    bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
                    string navProperty = info.cl("other:navproperty");
                    if (!fhn && isNavigation && isSelectable && !fha.L.Contains(navProperty)) {
                        G(info, info.P(), select, selected, navProperty, true, version, fha);
                        for (int position = 0; position < fha.L.u(); position++) {
                            if (navProperty.Equals(fha.L.S(position))) {
                                fha.D.D(true, position);
                                break;
                            }
                        }
                    } else {
                        name = name.IndexOf('.') > 0 ? Clm.R(name, 0, name.IndexOf('.')) : name;
                        v(info, name, select, selected);
                    }
                }
            }
        }

        /// <summary>
        /// For each selectable navigation column, writes * first when select is empty, then writes
        /// the column under its navproperty through G. The matching expansion is marked in D so
        /// BuildExpand includes it. A new Dji is passed as the selected set.
        /// </summary>
        private static void ExpandNavigations(Clx select, double version, tQC table, HX expand) {
            for (int index = 0; index < table.W(); index++) {
                DQi info = table.P(index);
                bool isNavigation = tEv.Au(info.cl("other:isnavigation"), false);
                bool isSelectable = tEv.Au(info.cl("other:supportsselect"), true);
                string navProperty = info.cl("other:navproperty");
                if (isNavigation && isSelectable) {
                    if (select.k() == 0) {
                        select.mp("*");
                    }
                    G(info, HB(info.P(), table), select, new Dji<string>(), navProperty, true, version, expand);
                    for (int position = 0; position < expand.L.u(); position++) {
                        if (!tEv.Un(navProperty) && navProperty.Equals(expand.L.S(position))) {
                            expand.D.D(true, position);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when AggregateName of the DkR appears in functions. A count whose only argument is
        /// a distinct DkR also counts when functions lists countdistinct.
        /// </summary>
        public static bool D(DkR function, string[] functions) {
            bool isAggregate = ContainsName(AggregateName(function, null), functions);
            if (!isAggregate && tEv.Ay("count", ((Dav)function).k()) && function.o().R() == 1 && function.o().q(0) is DkR && tEv.Ay("distinct", ((Dav)(DkR)function.o().q(0)).k())) {
                foreach (string name in functions) {
                    if (tEv.Ay(name, "countdistinct")) {
                        isAggregate = true;
                        break;
                    }
                }
            }
            bool result = isAggregate;
            return result;
        }

        /// <summary>
        /// Linear search with tEv.Ay. An empty names array gives false.
        /// </summary>
        private static bool ContainsName(string name, string[] names) {
            bool found = false;
            foreach (string candidate in names) {
                if (tEv.Ay(name, candidate)) {
                    found = true;
                    break;
                }
            }
            bool result = found;
            return result;
        }

        /// <summary>
        /// Decides whether a DkR can be written in a compute transformation. Any name
        /// ResolveFunctionName knows qualifies. An aggregate qualifies only when its first argument
        /// is itself a computable DkR. An exception during lookup leaves name null and is treated
        /// as an unknown name.
        /// </summary>
        public static bool A(DkR function, string[] functions) {
            bool computable = false;
            string name = null;
            try {
                name = ResolveFunctionName(((Dav)function).k(), false);
            } catch (System.Exception) {
            }
            if (!tEv.Un(name)) {
                computable = true;
            } else if (ContainsName(AggregateName(function, null), functions)) {
                if (function.o().R() > 0 && function.o().q(0) is DkR) {
                    computable = A((DkR)function.o().q(0), functions);
                } else {
                    computable = false;
                }
            }
            bool result = computable;
            return result;
        }

        /// <summary>
        /// Returns the group-by path of a Dka the table knows, with the navigation prefix from
        /// ColumnPath, or the raw name if that path is null. Any other node, or a column w.k
        /// rejects, gives null.
        /// </summary>
        public static string S(DaB column, tQC table, bool quoted, string navigation) {
            string empty = null;
            if (column is Dka) {
                if (table.k(((Dka)column).k())) {
                    string path = ColumnPath((Dka)column, table, navigation);
                    if (path == null) {
                        path = ((Dka)column).k();
                    }
                    string result = path;
                    return result;
                }
            }
            return empty;
        }

        /// <summary>
        /// Central select writer. In navigation mode with a navigation name, a CuD.Z column is
        /// written by plain name. Below 4.00 other columns become navigation/name in the main
        /// select, and from 4.00 they go into that navigation's nested list in expand.B. With no
        /// navigation name, CuD.Z columns are left out. Outside navigation mode, only
        /// non-navigation columns are written.
        /// </summary>
        protected internal static void G(DQi column, string name, Clx select, Dji<string> selected, string navigation, bool navigationMode, double version, HX expand) {
            if (navigationMode) {
                if (!tEv.Un(navigation)) {
                    if (CuD.Z(column)) {
                        CuD.R(name, select, selected);
                    } else if (version < 4.00) {
                        CuD.R(navigation + "/" + name, select, selected);
                    } else {
                        for (int index = 0; index < expand.L.u(); index++) {
                            if (navigation.Equals(expand.L.S(index))) {
                                CuD.R(name, expand.B.S(index), selected);
                                break;
                            }
                        }
                    }
                } else {
                    if (!CuD.Z(column)) CuD.R(name, select, selected);
                }
            } else {
                if (!tEv.Au(column.cl("other:isnavigation"), false)) {
                    CuD.R(name, select, selected);
                }
            }
        }

        /// <summary>
        /// Builds an alias lookup key: the node's k(), then for each argument "_" followed by the
        /// argument's own key or the literal's S(). o, BuildHaving, F and DescribeFunction all use
        /// this key, so they must build it the same way.
        /// </summary>
        public static void k(Dav column, Clx key) {
            key.mp(column.k());
            if (column is DkR) {
                foreach (DaB argument in ((DkR)column).o().S()) {
                    key.mp("_");
                    if (argument is Dav) {
                        k((Dav)argument, key);
                    } else if (argument is DBv) {
                        key.mp(((DBv)argument).S());
                    }
                }
            }
        }


        private string FormatFunction(DkR function) {
            string result = AppendFunction(new Clx(), function);
            return result;
        }

        /// <summary>
        /// Writes an OData call name(arg, ...). The number of entries from GetArgumentTypes is the
        /// maximum argument count. A count with one argument still writes count(), and any other
        /// excess throws a SQL Exception error. contains and substringof take string and substring
        /// in opposite order, so their two arguments swap when the name was remapped. An expr
        /// writes its arithmetic inside bare parentheses, such as (Price mul 2).
        /// </summary>
        private string AppendFunction(Clx builder, DkR function) {
            string name = MapFunctionName(((Dav)function).k());
            string[] argumentTypes = GetArgumentTypes(name);
            if (function.o().R() > argumentTypes.Length) {
                if (tEv.Ay(name, "count") && function.o().R() == 1) {
                    builder.mp(name.Equals("expr") ? "" : name).mp("(");
                    builder.mp(")");
                    string countResult = builder.ToString();
                    return countResult;
                }
                throw CRt.J("SQL Exception", "The function {0} has too many inputs. Input a maximum of {1} inputs.", ((Dav)function).k(), argumentTypes.Length);
            }
            builder.mp(name.Equals("expr") ? "" : name).mp("(");
            if (function.o().R() == 2 && (name.Equals("contains") && tEv.Ay("substringof", ((Dav)function).k()) || name.Equals("substringof") && tEv.Ay("contains", ((Dav)function).k()))) {
                AppendArgument(function.o().q(1), argumentTypes[1], builder);
                builder.mp(", ");
                AppendArgument(function.o().q(0), argumentTypes[0], builder);
            } else if (function.o().R() == 3 && name.Equals("expr")) {
                AppendArithmetic(builder, function, function.o().q(1), function.o().q(0), function.o().q(2));
            } else {
                for (int index = 0; index < function.o().R(); index++) {
                    if (index > 0) builder.mp(", ");
                    AppendArgument(function.o().q(index), argumentTypes[index], builder);
                }
            }
            builder.mp(")");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Writes one function argument. Nested DkRs are formatted recursively, and columns become
        /// paths under fhi. Literals go through F with the slot's type, except datatype slots,
        /// which CxD.o converts. A Dkt comparison is translated by h with a null passthrough.
        /// </summary>
        private void AppendArgument(DaB argument, string dataType, Clx builder) {
            if (argument is DkR) {
                builder.mp(FormatFunction((DkR)argument));
            } else if (argument is Dka) {
                builder.mp(ColumnPath((Dka)argument, w, fhi));
            } else if (argument is DBv) {
                string value = ((DBv)argument).S();
                if (dataType.Equals("datatype")) {
                    value = CxD.o(value);
                    builder.mp(value);
                } else {
                    builder.mp(this.F(value, dataType, ""));
                }
            } else if (argument is Dkt) {
                this.h(builder, null, argument, false, null);
            }
        }

        /// <summary>
        /// Normalizes an aggregate name to lower case. avg becomes average. A top-level count with
        /// no argument, or with a single column or literal, becomes $count. A count over a distinct
        /// DkR, or a distinct under a count parent, becomes countdistinct.
        /// </summary>
        private static string AggregateName(DkR function, DkR parent) {
            string name = ((Dav)function).k();
            bool hasArguments;
            if (parent == null && tEv.Ay(((Dav)function).k(), "count")) {
                hasArguments = function.o().R() != 0 && (function.o().R() != 1 || !(function.o().q(0) is Dka)) && (function.o().R() != 1 || !(function.o().q(0) is DBv));
            } else {
                hasArguments = true;
            }
            if (tEv.Ay(((Dav)function).k(), "avg")) {
                name = "average";
            } else if (!hasArguments) {
                name = "$count";
            } else if (tEv.Ay(((Dav)function).k(), "distinct") && parent != null && tEv.Ay("count", ((Dav)parent).k())) {
                name = "countdistinct";
            } else if (tEv.Ay("count", ((Dav)function).k()) && function.o().R() == 1 && function.o().q(0) is DkR && tEv.Ay("distinct", ((Dav)(DkR)function.o().q(0)).k())) {
                name = "countdistinct";
            }
            string result = name.ToLower();
            return result;
        }

        /// <summary>
        /// Checks the name against V and throws for unknown names. It then applies the version's
        /// spelling: contains becomes substringof below 4.00, and substringof becomes contains from
        /// 4.00. charindex, len, lower and upper map to indexof, length, tolower and toupper.
        /// </summary>
        private string MapFunctionName(string name) {
            name = ResolveFunctionName(name, true);
            if (version < 4.00) {
                if (name.Equals("contains")) {
                    name = "substringof";
                }
            } else if (name.Equals("substringof")) {
                name = "contains";
            }
            if (name.Equals("charindex")) {
                name = "indexof";
            } else if (name.Equals("len")) {
                name = "length";
            } else if (name.Equals("lower")) {
                name = "tolower";
            } else if (name.Equals("upper")) {
                name = "toupper";
            }
            string result = name;
            return result;
        }

        /// <summary>
        /// Function names that ResolveFunctionName accepts. The input is lower-cased before it is
        /// matched against these entries.
        /// </summary>
        public static string[] V = {
          "CAST", "CEILING", "CHARINDEX", "CONCAT", "CONTAINS", "COUNT", "DATE", "DAY", "ENDSWITH", "EXPR", "FLOOR",
          "FRACTIONALSECONDS", "GEO.DISTANCE", "GEO.INTERSECTS", "GEO.LENGTH", "HOUR", "INDEXOF", "ISOF", "LEN", "LENGTH", "LOWER",
          "MAXDATETIME", "MINDATETIME", "MINUTE", "MONTH", "NOW", "REPLACE", "ROUND",
          "SECOND", "STARTSWITH", "SUBSTRING", "SUBSTRINGOF", "TIME", "TRIM", "TOLOWER", "TOTALOFFSETMINUTES", "TOTALSECONDS", "TOUPPER", "UPPER", "YEAR" };

        /// <summary>
        /// Lower-cases the name and returns it when V lists it. An unknown name throws a SQL
        /// Exception error when required is true, and gives an empty string otherwise.
        /// </summary>
        private static string ResolveFunctionName(string name, bool required) {
            name = name.ToLower();
            bool known = false;
            string[] names = V;
            foreach (string candidate in names) {
                if (tEv.Ay(candidate, name)) {
                    known = true;
                    break;
                }
            }
            if (!known && required) {
                throw CRt.J("SQL Exception", "The function {0} is not a recognized OData function.", name);
            }
            string result;
            if (!known) {
                result = "";
            } else {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// Expected type for each argument position. AppendFunction uses the array length as the
        /// maximum argument count and each entry to format literals. Unknown names give an empty
        /// array. Date part functions expect edm.datetimeoffset from 4.00 and edm.datetime below.
        /// </summary>
        private string[] GetArgumentTypes(string name) {
            string[] types = new string[0];
            name = name.ToLower();
            if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
                return types;
            } else if (name.Equals("length") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("len")) {
                types = new string[] { "edm.string" };
            } else if (name.Equals("substringof") || name.Equals("startswith") || name.Equals("indexof") || name.Equals("endswith") || name.Equals("contains") || name.Equals("concat") || name.Equals("charindex")) {
                types = new string[] { "edm.string", "edm.string" };
            } else if (name.Equals("replace")) {
                types = new string[] { "edm.string", "edm.string", "edm.string" };
            } else if (name.Equals("substring")) {
                types = new string[] { "edm.string", "edm.int", "edm.int" };
            } else if (name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("time")) {
                if (version >= 4.00) {
                    types = new string[] { "edm.datetimeoffset" };
                } else {
                    types = new string[] { "edm.datetime" };
                }
            } else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                types = new string[] { "edm.double" };
            } else if (name.Equals("isof") || name.Equals("cast")) {
                types = new string[] { "expression", "datatype" };
            } else if (name.Equals("totalseconds")) {
                types = new string[] { "edm.duration" };
            } else if (name.Equals("geo.distance") || name.Equals("geo.intersects")) {
                types = new string[] { "edm.geometrypoint", "edm.geometrypoint" };
            } else if (name.Equals("geo.length")) {
                types = new string[] { "edm.geometrylinestring" };
            } else if (name.Equals("expr")) {
                types = new string[] { "edm.double", "edm.string", "edm.double" };
            }
            string[] result = types;
            return result;
        }

        /// <summary>
        /// Lower-case Edm type a function returns, defaulting to edm.string. round, floor and
        /// ceiling follow their argument but only as edm.double or edm.decimal. expr goes through
        /// GetArithmeticType, aggregates through GetAggregateType, and a two-argument cast reads
        /// its type literal through CxD.o.
        /// </summary>
        private string GetReturnType(DkR function) {
            string name = ((Dav)function).k();
            name = name.ToLower();
            string dataType = "edm.string";
            if (name.Equals("substringof") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof")|| name.Equals("contains") || name.Equals("geo.intersects")) {
                dataType = "edm.boolean";
            } else if (name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("totaloffsetminutes") || name.Equals("charindex") || name.Equals("len")) {
                dataType = "edm.int";
            } else if (name.Equals("replace") || name.Equals("substring") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat")) {
                dataType = "edm.string";
            } else if (name.Equals("totalseconds") || name.Equals("fractionalseconds")) {
                dataType = "edm.decimal";
            } else if (name.Equals("geo.distance") || name.Equals("geo.length")) {
                dataType = "edm.double";
            } else if (name.Equals("date")) {
                dataType = "edm.date";
            } else if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
                dataType = "edm.datetimeoffset";
            } else if (name.Equals("time")) {
                dataType = "edm.timeofday";
            } else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
                if (function.o().R() > 0 && function.o().q(0) is Dka) {
                    dataType = GetColumnDataType(((Dka)function.o().q(0)).k());
                } else if (function.o().R() > 0 && function.o().q(0) is DkR) {
                    dataType = GetReturnType((DkR)function.o().q(0));
                }
                dataType = dataType.ToLower();
                if (!(dataType.Equals("edm.double") || dataType.Equals("edm.decimal"))) dataType = "edm.double";
            } else if (name.Equals("expr")) {
                dataType = GetArithmeticType(function);
            } else if (name.Equals("avg") || name.Equals("min") || name.Equals("max") || name.Equals("sum") || name.Equals("count")) {
                dataType = GetAggregateType(function);
            } else if (name.Equals("cast") && function.o().R() == 2 && function.o().q(1) is DBv) {
                dataType = CxD.o(((DBv)function.o().q(1)).S());
                dataType = dataType.ToLower();
            }
            string result = dataType;
            return result;
        }

        /// <summary>
        /// count is edm.int. min, max, sum and avg start from the first argument's type. sum widens
        /// anything but double or decimal to edm.int64, and avg turns it into edm.double. For
        /// example, a sum over an Edm.Int32 column gives edm.int64.
        /// </summary>
        private string GetAggregateType(DkR function) {
            string dataType = "edm.int";
            if (!tEv.Ay(((Dav)function).k(), "count")) {
                if (tEv.Ay("min", ((Dav)function).k()) ||
                    tEv.Ay("max", ((Dav)function).k()) ||
                    tEv.Ay("sum", ((Dav)function).k()) ||
                    tEv.Ay("avg", ((Dav)function).k())) {
                    if (function.o().R() > 0) {
                        DaB argument = function.o().q(0);
                        if (argument is DkR) {
                            dataType = GetReturnType((DkR)argument);
                        } else if (argument is Dka) {
                            dataType = GetColumnDataType(((Dka)argument).k());
                        } else if (argument is DBv) {
                            dataType = CxD.T(((DBv)argument).N());
                        }
                    }
                    if (tEv.Ay("sum", ((Dav)function).k())) {
                        if (!(tEv.Ay(dataType, "edm.double") || tEv.Ay(dataType, "edm.decimal"))) dataType = "edm.int64";
                    } else if (tEv.Ay("avg", ((Dav)function).k())) {
                        if (!(tEv.Ay(dataType, "edm.double") || tEv.Ay(dataType, "edm.decimal"))) dataType = "edm.double";
                    }
                }
            }

            string result = dataType;
            return result;
        }

        /// <summary>
        /// Formats a value for the service through CRx.U, using this instance's version, date
        /// formats, fhm, fhk and fho.
        /// </summary>
        protected internal virtual string F(string value, string dataType, string enumType) {
            string result = CRx.U(dataType, value, version, enumType, fhm, dateFormat, dateTimeFormat, dateTimeOffsetFormat, fhk, false, fho);
            return result;
        }

        /// <summary>
        /// Reads the IsPseudoColumn flag for a column w.k knows. Unknown names give false.
        /// </summary>
        private bool IsPseudoColumn(string name) {
            bool isPseudo = false;
            if (w.k(name)) {
                isPseudo = tEv.Au(w.u(name).cl("IsPseudoColumn"), isPseudo);
            }
            bool result = isPseudo;
            return result;
        }

        /// <summary>
        /// EvdeFen. columns and pseudo-columns are internal and are never selected.
        /// </summary>
        protected internal virtual bool lq(string name) {
            bool isInternal = false;
            string columnName = HB(name, w);
            if (columnName.StartsWith("EvdeFen.")) {
                isInternal = true;
            } else if (w.k(name) && tEv.Au(w.u(name).cl("ispseudocolumn"), false)) {
                isInternal = true;
            }
            bool result = isInternal;
            return result;
        }

        /// <summary>
        /// Internal data type of a column from its metadata, or an empty string when tvk.JF returns
        /// null.
        /// </summary>
        private string GetColumnDataType(string name) {
            string dataType = "";
            DQi info = tvk.JF(name, w);
            if (info != null) {
                dataType = GetDataType(info);
            }
            string result = dataType;
            return result;
        }

        private string GetDataType(DQi info) {
            string dataType = "";
            if (info != null) {
                dataType = info.cl("other:internaldatatype");
            }
            string result = dataType;
            return result;
        }

        /// <summary>
        /// Service-side name of a column: CuD.nk of its metadata when tvk.JF finds it, and the
        /// given name otherwise.
        /// </summary>
        protected internal static string HB(string name, tQC table) {
            string columnName = name;
            DQi info = tvk.JF(name, table);
            if (info != null) {
                columnName = CuD.nk(info);
            }
            string result = columnName;
            return result;
        }

        /// <summary>
        /// Path of a column as the service sees it. It gets a navigation/ prefix unless no
        /// navigation is given or CuD.Z holds. Dots become slashes for pipe-typed columns, so under
        /// Orders the column Address.City becomes Orders/Address/City.
        /// </summary>
        private static string ColumnPath(Dka column, tQC table, string navigation) {
            string path = null;
            DQi info = tvk.JF(column.k(), table);
            if (tEv.Un(navigation)) {
                path = HB(column.k(), table);
            } else if (CuD.Z(info)) {
                path = HB(column.k(), table);
            } else {
                path = navigation + "/" + HB(column.k(), table);
            }
            string result;
            if (info != null && !tEv.Un(info.cl("other:internaldatatype")) && info.cl("other:internaldatatype").Contains("|")) {
                result = path.Replace('.', '/');
            } else {
                result = path;
            }
            return result;
        }

        /// <summary>
        /// Collects key equalities during filter translation and turns them into an entity key URL.
        /// fhr maps metadata to the literal text, t counts recorded entries, and l counts the
        /// columns R found. P and lY set fhr to null as soon as a key lookup no longer fits.
        /// </summary>
        public sealed class HR {
            public void R(DQi[] columns) {
                // Counts the key columns only on the first call, so l stays fixed even when both
                // filter passes run on the same instance. Key columns whose internal name starts
                // with EvdeFen. are not counted.
                if (l == 0) {
                    foreach (DQi column in columns) {
                        if (column.nc() && ( tEv.Un(column.cl("other:internalcolumnname")) || !column.cl("other:internalcolumnname").StartsWith("EvdeFen."))) {
                            l++;
                        }
                    }
                }
            }

            /// <summary>
            /// Builds path(key) from fhr, with path defaulting to serviceUrl and entitySet joined
            /// by one slash. A single key value is written bare. Several keys are written as
            /// name=value, in fhr order, or ordinally sorted when sortKeys is set, such as
            /// (Id=5,Region='x').
            /// </summary>
            public string B(string serviceUrl, string entitySet, string path, string formatOption, double version, bool formatFlag, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, bool sortKeys) {
                if (tEv.Un(path)) {
                    path = serviceUrl + (serviceUrl.EndsWith("/") ? "" : "/") + entitySet;
                }
                Clx url = new Clx();
                // A URL is written only when fhr is non-null, fhr.v() is above zero, and fhr.v(),
                // l and t all agree. Otherwise the result is empty.
                if (!(fhr == null || fhr.v() <= 0 || fhr.v() != l || l != t)) {
                    string[] parts = null;
                    if (sortKeys) parts = new string[fhr.v()];
                    int count = 0;
                    url.mp(path).mp("(");
                    szy keys = fhr.Y();
                    bool first = true;
                    while (keys.aU()) {
                        DQi key = (DQi)keys.at();
                        string dataType = key.cl("other:internaldatatype");
                        string columnName = key.cl("other:internalcolumnname");
                        if (tEv.Un(columnName)) {
                            columnName = key.P();
                        }
                        if (tEv.Un(dataType)) {
                            dataType = CxD.T(key.q());
                        }
                        if (fhr.v() > 1) {
                            if (!sortKeys) {
                                url.mp(first ? "" : ",").mp(columnName).mp("=").mp(CRx.b(dataType, fhr.v(key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, formatOption, true));
                            } else {
                                parts[count++] = tEv.UU(columnName) + "=" + CRx.b(dataType, fhr.v(key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, formatOption, true);
                            }
                        } else {
                            url.mp(CRx.b(dataType, fhr.v(key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, formatOption, true));
                        }
                        first = false;
                    }
                    if (sortKeys) {
                        System.Array.Sort(parts, System.StringComparer.Ordinal);
                        for (int index = 0; index < parts.Length; index++) {
                            if (parts[index] != null) {
                                url.mp(index > 0 ? "," : "").mp(parts[index]);
                            }
                        }
                    }
                    url.mp(")");
                }
                string result = url.ToString();
                return result;
            }

            /// <summary>
            /// l is the column count set on the first R call. t is the number of equalities P
            /// recorded.
            /// </summary>
            public int l = 0;
            public int t = 0;

            /// <summary>
            /// Maps column metadata to literal text. It is null once any comparison rules out a key
            /// lookup.
            /// </summary>
            public sxa<DQi, string> fhr = new sxa<DQi, string>();
        }

        /// <summary>
        /// Operand description that P builds. y is the internal data type and s marks a collection
        /// column. The inherited G holds the operand kind, x its text, v the column's DQi and k an
        /// optional value list.
        /// </summary>
        internal sealed class bZ : tWk {
            public string y = "";
            public bool s = false;
        }

        /// <summary>
        /// Four lists kept in step. Index i in D, L, B and H always refers to the same navigation.
        /// </summary>
        protected internal sealed class HX {
            public szi<bool> D = new szi<bool>();
            public szi<string> L = new szi<string>();
            public szi<Clx> B = new szi<Clx>();
            public szi<Clx> H = new szi<Clx>();
        }

        /// <summary>
        /// Type of an arithmetic operand. H is the Edm type, and B is true when that type is fixed.
        /// </summary>
        internal sealed class HS {
            public string H = null;
            public bool B = false;
        }

        /// <summary>
        /// W is true when the compute, filter, groupby and having parts are all null. The aggregate
        /// part g is not checked.
        /// </summary>
        protected internal sealed class HD {
            public bool W() {
                bool empty = (l == null && v == null && h == null && e == null);
                return empty;
            }
            public string g = null;
            public string l = null;
            public string v = null;
            public string h = null;
            public string e = null;
        }
    }
}
