/*
 * Turns a parsed query into a request against a remote feed and handles the rows and page links
 * that come back. GW calls a and then j. j reads the table metadata and columns. It then either
 * runs the table as a stored procedure, or fills the shared parameter set dew with url, select,
 * filter, orderby, top, skip, expand and paging entries and hands dew and this object to
 * request.ro. Rows reach iH, which holds each one back a step so ProcessRow can tell which row is
 * the last, copy counts and work out the next page string. Page strings can be http links,
 * relative paths resolved against base.m, "cdataoffset=" offsets, or "rabbithole=" chains split by
 * '|'. Pages still to fetch collect in dgr and go to the page provider after dispatch, so fields
 * such as previousRow, isFirstRow, nextPage and pendingRabbitHole carry state from j into the row
 * callbacks and back.
 */
using System;

namespace ue230D
{
    internal class ytN : ytJ, xb, MOu
    {
        /// <summary>
        /// Row counter: j resets it to 0, the count prefix of a "rows@next" token may overwrite it,
        /// and ProcessRow adds one for each ordinary row; y compares it with the page size.
        /// </summary>
        protected internal int dgm;
        /// <summary>
        /// Set in j to statement.t() only when K and dfx.O() are true, the table is not a
        /// navigation table and t() is above -1, otherwise 0; it bounds the pages passed to l and
        /// can become the "top" value.
        /// </summary>
        protected internal int P;
        /// <summary>
        /// Next number handed out in a "cdataoffset=" page token; j starts it at dgj + 1 and each
        /// use post-increments it.
        /// </summary>
        private int nextOffset;

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string io()
        {
            string query = "";
            return query;
        }

        /// <summary>
        /// j runs only after a has run on the same request.
        /// </summary>
        public void GW(rvI request)
        {
            a(request);
            j(request);
        }

        public void j(rvI request)
        {
            // The "query" object is stored in dgq because ProcessRow later reads dgq.K() on the
            // first row and TryUseParentUrl and the id lookup read its criteria.
            dgq = (MLy)request.NX("query");
            MLs statement = dgq.E();
            string tableName = statement.P();
            rOb tableInfo = ytJ.N(dfc, request, dew, statement.eH().I(), tableName, true);
            // The column list comes from the statement's own columns, unless pd.bF holds for them,
            // in which case tableInfo.O() is used.
            Mze[] columns = cb.U(request, statement.eH().O(), pd.bF(statement.eH().I()) ? tableInfo.O() : statement.eH().I(), tableName);
            bool check;
            check = !n();
            if (!check)
            {
                dfo = yHO.x(dfc, tableInfo, statement.eH(), new vW(columns));
            }
            // When the table's "other:executeAsSP" attribute is true, the whole else branch is
            // skipped. That means no feed parameters, no paging setup and no page queueing, only
            // ExecuteAsStoredProcedure.
            check = !pd.Ak(tableInfo.ck("other:executeAsSP"), false);
            if (!check)
            {
                ExecuteAsStoredProcedure(statement, tableName, columns);
            }
            else
            {
                // dfx is created only once and is reused on later calls, so the settings below
                // overwrite whatever a previous call left in it.
                check = !(dfx == null);
                if (!check)
                {
                    dfx = new ydH();
                }
                // "FeedURL" takes precedence for base.m, and its table's feedpotentialxpath is
                // copied too; the "url" parameter is used only when base.m is still pd.bF after
                // that.
                check = pd.bF(dew.sL("FeedURL"));
                if (!check)
                {
                    base.m = dew.sL("FeedURL");
                    check = pd.bF(tableInfo.ck("other:feedpotentialxpath"));
                    if (!check)
                    {
                        dew.Aq("FeedPotentialXpath", tableInfo.ck("other:feedpotentialxpath"));
                    }
                }
                check = !pd.bF(base.m);
                if (!check)
                {
                    base.m = dew.sL("url");
                }
                // Each Supports* setting keeps the field's current value as its default, so a
                // value set beforehand survives when the connection has no such property; turning
                // filters off also clears K.
                dgb = dfc.BJ("SupportsFilter", dgb);
                check = dgb;
                if (!check)
                {
                    this.K = false;
                }
                bool supportsExpand = pd.Ak(dfc.rG("SupportsExpand"), true);
                B = dfc.BJ("SupportsFormulas", B);
                dgi = dfc.BJ("SupportsLike", dgi);
                dfx.wF(dfc.BJ("UseGMT", false));
                // The first flag wins when true; otherwise "ConvertToGMT" decides. Example:
                // convertdatetimetogmt false and ConvertToGMT true gives true.
                dfx.g(dfc.BJ("convertdatetimetogmt", false) ? dfc.BJ("convertdatetimetogmt", false) : dfc.BJ("ConvertToGMT", false));
                dfx.Q(((ytJ)this).K());
                dfx.P(E());
                dfx.m(this.f());
                dfx.wb(this.q);
                dfx.wN(B);
                dfx.wT(dgi);
                dfx.wO(i);
                dfx.wX(dfc.BJ("SupportsGetOnPKFilter", true));
                dfx.w(dfc.Bu("MaxFilterLength", dfx.f()));
                dfx.wU(dfc.BJ("SupportsCount", dfx.din));
                // s is taken from I() (UseClientSidePaging) only while it is still false, so a
                // true value set beforehand is kept.
                check = s;
                if (!check)
                {
                    s = this.I();
                }
                bool isNavigation = false;
                string entitySet = null;
                // The entity set name is t unless pd.bF holds for t, in which case it is
                // tableInfo.w(); it is written to dew and later passed to dfx.R.
                check = !pd.bF(t);
                if (!check)
                {
                    dew.Aq("entityset", entitySet = tableInfo.w());
                }
                else
                {
                    dew.Aq("entityset", entitySet = this.t);
                }
                // The kinds "navigation_set" and "navigation_single" mark a navigation table, and
                // such a table also clears dey.
                string tableKind = pd.AM(dfz, tableInfo.ck("other:TableKind"));
                check = !pd.At(tableKind, "navigation_set") && !pd.At(tableKind, "navigation_single");
                if (!check)
                {
                    isNavigation = true;
                    dey = false;
                }
                dfx.wD(tableKind);
                dfx.l(dfc.rG("CollectionFilterMode"));
                dfx.O(cb.I(request, statement.eH().O(), ytJ.t(dfc, dew, statement.eH()), tableName));
                dfx.I(string.Concat((object)Q()));
                dfx.U(yte.I((KW)dfc, base.m));
                dfx.D(yte.U((KW)dfc, base.m));
                dfx.wc(GetExpandMode(dfc));
                dfx.wH(dfo);
                dew.Aq("useidurl", string.Concat((object)dey));
                // For non-navigation tables resultKind takes the table kind, falls back to
                // "EntitySet", and maps "Entity" to "Singleton". Example: TableKind "Entity" gives
                // parentType "Singleton". Navigation tables keep "Collection" until the branch
                // below.
                string resultKind = "Collection";
                bool parentIsSingle = false;
                check = isNavigation;
                if (!check)
                {
                    resultKind = tableKind;
                    check = !pd.bF(resultKind);
                    if (!check)
                    {
                        resultKind = "EntitySet";
                    }
                    check = !"Singleton".Equals(resultKind) && !"Entity".Equals(resultKind);
                    if (!check)
                    {
                        resultKind = "Singleton";
                    }
                    dew.Aq("parentType", resultKind);
                }
                bool hasUrl = false;
                bool usedParentUrl = false;
                dew.Aq("urltype", "search");
                string idUrl = "";
                // When dey is set, cb.Ub looks up "id" in the query criteria. A value that is not
                // pd.bF becomes the url with urltype "id", and s, J, K and r are cleared.
                check = !dey;
                if (!check)
                {
                    idUrl = cb.Ub(dgq.K().ek(), "id");
                }
                check = pd.bF(idUrl);
                if (!check)
                {
                    dew.Aq("url", idUrl);
                    dew.Aq("urltype", "id");
                    hasUrl = true;
                    s = false;
                    this.J = false;
                    this.K = false;
                    this.r = false;
                }
                else
                {
                    // Navigation tables with no id URL set navigationType to "Collection" for
                    // navigation_set and "Entity" otherwise, and set parentType from
                    // ParentIsSingle. They then try the parent URL. When that fails and the parent
                    // is not single, the last TableHref segment goes to dfx (only if dfx.dig is
                    // pd.bF) and parent ids are added.
                    check = !isNavigation;
                    if (!check)
                    {
                        dfx.ww(true);
                        dfx.wI(tableKind);
                        resultKind = "navigation_set".Equals(tableKind) ? "Collection" : "Entity";
                        dew.Aq("navigationType", resultKind);
                        parentIsSingle = pd.Ak(tableInfo.ck("other:ParentIsSingle"), false);
                        check = parentIsSingle;
                        if (!check)
                        {
                            dew.Aq("parentType", "EntitySet");
                        }
                        else
                        {
                            dew.Aq("parentType", resultKind.Equals("Collection") ? "EntitySet" : "Singleton");
                        }
                        hasUrl = usedParentUrl = TryUseParentUrl(request, dew, tableInfo, columns, statement);
                        check = usedParentUrl ? true : parentIsSingle;
                        if (!check)
                        {
                            string href = tableInfo.ck("other:TableHref");
                            check = !pd.bF(dfx.dig);
                            if (!check)
                            {
                                dfx.wA(yys.Q(href, href.LastIndexOf('/') + 1));
                            }
                            AddParentIds(columns, dew);
                        }
                    }
                }
                // Single-entity results clear J, K, r and s. These are Entity or Singleton kinds
                // with or without a parent URL, and navigation tables under a single parent when
                // no parent URL was used. Example: a non-navigation table of kind "Singleton" with
                // no parent URL clears all four.
                if ((!usedParentUrl && !isNavigation && (resultKind.Equals("Entity") || resultKind.Equals("Singleton"))) || (!usedParentUrl && isNavigation && pd.Ak(tableInfo.ck("other:ParentIsSingle"), false)) || (usedParentUrl && (resultKind.Equals("Entity") || resultKind.Equals("Singleton"))))
                {
                    this.J = false;
                    this.K = false;
                    this.r = false;
                    s = false;
                }
                dfx.b(statement);
                SetCollectionInfo(dew, columns, isNavigation);
                string searchUrl = dfx.R(base.m, entitySet, tableInfo.ck("other:TableHref"));
                // A "CountOnly" count mode clears dfe, J, r, K and s; if pd.bF is false for the
                // search URL it is also replaced.
                string countMode = dfx.b();
                check = !pd.At(countMode, "CountOnly");
                if (!check)
                {
                    dfe = false;
                    this.J = false;
                    this.r = false;
                    this.K = false;
                    s = false;
                    check = pd.bF(searchUrl);
                    if (!check)
                    {
                        searchUrl = "";
                    }
                }
                MIH pageProvider = (MIH)request.NX("pageprovider");
                dgm = 0;
                // Example: K and dfx.O() true, not navigation and statement.t() of 50 gives P =
                // 50; any failed condition gives 0.
                P = this.K && dfx.O() && !isNavigation && statement.t() > -1 ? statement.t() : 0;
                int pageLimit = -1;
                // The "pagesize" parameter wins over the "PageSize" property, whose default is
                // 1000; anything below 1 throws error "500" naming the value.
                int pageSize = pd.AC(dew.sL("pagesize"), dfc.Bu("PageSize", 1000));
                check = pageSize >= 1;
                if (!check)
                {
                    string code = "500";
                    string message = "The given value {0} for the connection property PageSize is invalid. It must be > 0";
                    object[] arguments = new object[1];
                    arguments[0] = pageSize;
                    throw ybb.E(code, message, arguments);
                }
                string apply = dfx.E();
                // dez is true only when there is no apply, filtering is on, a search URL exists, A
                // is pd.bF and urltype is still "search". It makes the search URL act as an id URL
                // and drops top and skip later.
                dez = pd.bF(apply) && dgb && !pd.bF(searchUrl) && pd.bF(A) && "search".Equals(dew.sL("urltype"));
                // Paging setup runs only with s true and dez false; pageLimit starts at pageSize
                // and dgj at 0.
                check = !s || dez;
                if (!check)
                {
                    pageLimit = pageSize;
                    dgj = 0;
                    check = !((object)pageProvider is MgN);
                    if (!check)
                    {
                        dgl = true;
                        // With an MgN provider, no "rows@next" token and dgs false, maxRows may
                        // lower pageLimit, and the provider is set up with K(false), Q(pageLimit)
                        // and BT, and j returns before any dispatch. Example: pageSize 1000 and
                        // maxRows 200 give pageLimit 200; maxRows 0 leaves 1000.
                        check = !pd.bF(request.NN("rows@next"));
                        if (!check)
                        {
                            check = !dgs;
                            if (!check)
                            {
                                ((MgN)(object)pageProvider).K(true);
                            }
                            else
                            {
                                int maxRows = this.K && dfx.O() && !isNavigation && dgc && statement.t() > -1 ? statement.t() : 0;
                                check = maxRows <= 0 || !(maxRows < pageLimit);
                                if (!check)
                                {
                                    pageLimit = maxRows;
                                }
                                ((MgN)(object)pageProvider).K(false);
                                ((MgN)(object)pageProvider).Q(pageLimit);
                                ((MgN)(object)pageProvider).BT("foo");
                                return;
                            }
                        }
                        else
                        {
                            // With a "rows@next" token and dgs false, MgN.E gives dgj and writes
                            // pageLimit into pageInfo[0]. j returns early when dgj is above 0 and
                            // a positive maxRows equals pageLimit.
                            check = dgs;
                            if (!check)
                            {
                                int[] pageInfo = new int[1];
                                dgj = MgN.E(request.NN("rows@next"), pageInfo);
                                pageLimit = pageInfo[0];
                                int maxRows = this.K && dfx.O() && !isNavigation && statement.t() > -1 ? statement.t() : 0;
                                check = dgj <= 0 || maxRows <= 0 || !(maxRows == pageLimit);
                                if (!check)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    check = !((object)pageProvider is MgN) || !dgs;
                    if (!check)
                    {
                        ((MgN)(object)pageProvider).K(true);
                    }
                }
                // A "rows@next" token is handled here unless the provider is MgN and dgs is false.
                // Unless the token starts with "rabbithole=" or "cdataoffset=", the text before
                // its first '|' goes to dgm through pd.WJ and the rest is kept. Example:
                // "3|nextpath" gives dgm from "3" and nextRows "nextpath".
                check = pd.bF(request.NN("rows@next")) || ((object)pageProvider is MgN && !dgs);
                if (!check)
                {
                    string nextRows = request.NN("rows@next");
                    dgm = 0;
                    check = P <= 0;
                    if (!check)
                    {
                        dex = true;
                    }
                    check = nextRows.StartsWith("rabbithole=") || nextRows.StartsWith("cdataoffset=") || !(nextRows.IndexOf("|") > -1);
                    if (!check)
                    {
                        dgm = pd.WJ(yys.P(nextRows, 0, nextRows.IndexOf("|")));
                        nextRows = yys.Q(nextRows, nextRows.IndexOf("|") + 1);
                    }
                    // A token containing "cdataoffset=" sets dgj from the text after its 12
                    // characters, with default 0 (for example "cdataoffset=40" gives 40); any
                    // other token becomes a direct URL.
                    check = nextRows.IndexOf("cdataoffset=") <= -1;
                    if (!check)
                    {
                        dgj = pd.AC(yys.Q(nextRows, 12), 0);
                    }
                    else
                    {
                        ApplyDirectUrl(nextRows);
                        hasUrl = true;
                    }
                }
                // With the default dgj of -1 the first offset token is number 0.
                this.nextOffset = dgj + 1;
                Mtq<Mze> keyColumns = new Mtq<Mze>();
                // When id URLs are off, key columns (hh() true, except "EvdeFen.Id") feed
                // "keynames" and "keytypes" and are kept in keyColumns so D can add them to
                // select.
                if (!dey)
                {
                    yyA keyNames = new yyA();
                    yyA keyTypes = new yyA();
                    int columnIndex = 0;
                    while (columnIndex < columns.Length)
                    {
                        Mze column = columns[columnIndex];
                        string columnName = ytJ.I(column);
                        check = !column.hh() || columnName.Equals("EvdeFen.Id");
                        if (!check)
                        {
                            check = keyNames.Q() <= 0;
                            if (!check)
                            {
                                keyNames.sY(",");
                                keyTypes.sY(",");
                            }
                            keyNames.sY(columnName);
                            keyTypes.sY(ytJ.x(column.O()));
                            keyColumns.Add(column);
                        }
                        columnIndex++;
                    }
                    dew.Aq("useidurl", "false");
                    dew.Aq("keynames", keyNames.ToString());
                    dew.Aq("keytypes", keyTypes.ToString());
                }
                bool hasExpand = false;
                // Query options are built only when no direct URL has been set, because
                // ApplyDirectUrl writes "directurl" and that URL is used as it is.
                check = !pd.bF(dew.sL("directurl"));
                if (!check)
                {
                    string select = dfx.h();
                    check = P <= 0;
                    if (!check)
                    {
                        check = !this.K;
                        if (!check)
                        {
                            // Example: P = 500 and dgd = 100 give top 100; dgd of 0 gives 500. A
                            // pageLimit above -1 with K set then replaces that top value.
                            dew.Aq("top", string.Concat((object)(P > dgd && dgd > 0 ? dgd : P)));
                            dex = true;
                        }
                    }
                    check = pageLimit <= -1 || !this.K;
                    if (!check)
                    {
                        dew.Aq("top", string.Concat((object)pageLimit));
                    }
                    // skip comes from dgj when it is 0 or more, otherwise from statement.D(),
                    // written empty when D() is -1 or below; with r false no skip is written.
                    check = dgj <= -1 || !this.r;
                    if (!check)
                    {
                        dew.Aq("skip", string.Concat((object)dgj));
                    }
                    else
                    {
                        check = !this.r;
                        if (!check)
                        {
                            dew.Aq("skip", statement.D() <= -1 ? "" : statement.D().ToString());
                        }
                    }
                    select = D(select, keyColumns, isNavigation, usedParentUrl);
                    // An apply option turns off select and filter output and counts as an expand
                    // for extraValues.
                    check = pd.bF(apply);
                    if (!check)
                    {
                        dfe = false;
                        dgb = false;
                        hasExpand = true;
                    }
                    check = !dez;
                    if (!check)
                    {
                        dew.Aq("urltype", "id");
                        dew.Aq("url", searchUrl);
                        dgb = false;
                        check = !s;
                        if (!check)
                        {
                            dew.sG("top");
                            dew.sG("skip");
                            s = false;
                        }
                    }
                    // select and filter are written empty when their flags are off; orderby is
                    // kept when J is set or an apply exists.
                    dew.Aq("select", dfe ? select : "");
                    dew.Aq("filter", dgb ? dfx.P() : "");
                    dew.Aq("apply", apply);
                    dew.Aq("orderby", this.J || !pd.bF(apply) ? dfx.S() : "");
                    check = !countMode.Equals("CountOnly");
                    if (!check)
                    {
                        s = false;
                    }
                    dew.Aq("count", countMode);
                }
                // g, A and dfy supply tablehref, url and urltype only when no url was set earlier
                // and g is not pd.bF; otherwise tableHref is derived from b() or the table's
                // TableHref.
                check = hasUrl || pd.bF(g);
                if (!check)
                {
                    dew.Aq("tablehref", g);
                    dew.Aq("url", this.A);
                    dew.Aq("urltype", dfy);
                }
                else
                {
                    // For navigation tables without apply whose parent is not single, the href is
                    // cut back to its parent path. Example: "Customers(1)/Orders" leaves tableHref
                    // "Customers(1)" and, for the non-parent-URL case, dgh "Orders".
                    string tableHref = pd.AM(b(), tableInfo.ck("other:TableHref"));
                    check = !isNavigation;
                    if (!check)
                    {
                        check = !pd.bF(dew.sL("apply"));
                        if (!check)
                        {
                            check = !pd.At(tableInfo.ck("other:TableKind"), "navigation_set");
                            if (!check)
                            {
                                dew.Aq("kind", "EntitySet");
                            }
                            else
                            {
                                dew.Aq("kind", "Singleton");
                            }
                            check = parentIsSingle;
                            if (!check)
                            {
                                check = usedParentUrl;
                                if (!check)
                                {
                                    hasExpand = !pd.bF(dfx.j());
                                    dew.Aq("expand", dfx.j());
                                    // pushonnavigation is written unless a url was already set and
                                    // it lacks "$expand=".
                                    check = hasUrl && !dew.sL("url").Contains("$expand=");
                                    if (!check)
                                    {
                                        dgh = yys.Q(tableHref, tableHref.LastIndexOf('/') + 1);
                                        dew.Aq("pushonnavigation", dgh);
                                    }
                                }
                                else
                                {
                                    dew.Aq("parentType", "navigation_set".Equals(tableKind) ? "EntitySet" : "Singleton");
                                }
                                tableHref = yys.P(tableHref, 0, tableHref.LastIndexOf('/'));
                            }
                        }
                        else
                        {
                            check = pd.bF(tableHref);
                            if (!check)
                            {
                                dgh = yys.Q(tableHref, tableHref.LastIndexOf('/') + 1);
                                tableHref = yys.P(tableHref, 0, tableHref.LastIndexOf("/"));
                            }
                        }
                    }
                    else
                    {
                        dew.Aq("kind", tableKind);
                        check = !supportsExpand;
                        if (!check)
                        {
                            hasExpand = !pd.bF(dfx.j());
                            dew.Aq("expand", dfx.j());
                        }
                        else
                        {
                            hasExpand = false;
                        }
                    }
                    // When no href was found, base.m plus pd.bW(tableName) is used instead.
                    check = !pd.bF(tableHref);
                    if (!check)
                    {
                        tableHref = base.m + pd.bW(tableName);
                    }
                    check = usedParentUrl;
                    if (!check)
                    {
                        // A url still of type "search" is replaced by tableHref with urltype
                        // "entityhref"; with a parent URL, the url and tablehref set by
                        // TryUseParentUrl are kept.
                        check = !dew.sL("urltype").Equals("search");
                        if (!check)
                        {
                            dew.Aq("url", tableHref);
                            dew.Aq("urltype", "entityhref");
                            dew.Aq("tablename", tableName);
                        }
                        dew.Aq("tablehref", tableHref);
                    }
                }
                // Collects DateTime column names into dgg before rows arrive, because ProcessRow
                // passes dgg to g.
                n(tableInfo);
                check = !dfx.v();
                if (!check)
                {
                    dew.Aq("nestedExpandNavigationName", dfx.B);
                }
                check = pd.bF(dga);
                if (!check)
                {
                    dew.Aq("parenttype", dga);
                }
                b(dew);
                h(dew, tableInfo);
                // Reflect-column values from the criteria go into dgf, which is also passed with
                // every row to g.
                CollectReflectValues(columns, "other:reflectvalue", statement.ek(), dgf);
                extraValues = ((ytJ)this).K(columns, isNavigation, hasExpand);
                dew.Aq("useidurl", string.Concat((object)dey));
                // w is an empty virtual hook run just before dispatch.
                this.w();
                request.ro((xb)new yKe(), dew, (MOu)this);
                // iH holds each row back one step, so the last held row is flushed here as final.
                // previousRow is then cleared so it is not handled twice.
                ProcessRow(previousRow, true);
                previousRow = null;
                // When a first row asked to keep paging, nextPage is normalised. Relative links go
                // through ResolveUrl, "rabbithole=" chains through ResolveRabbitHole, and the
                // literal "cdataoffset" becomes pageLimit plus "|cdataoffset=" plus dgj +
                // pageLimit. Example: pageLimit 1000 and dgj 0 give "1000|cdataoffset=1000".
                check = !keepPaging;
                if (!check)
                {
                    check = pd.bF(nextPage) || nextPage.StartsWith("http");
                    if (!check)
                    {
                        check = !nextPage.StartsWith("rabbithole=");
                        if (!check)
                        {
                            nextPage = ResolveRabbitHole(base.m, nextPage);
                        }
                        else
                        {
                            check = !nextPage.Equals("cdataoffset");
                            if (!check)
                            {
                                nextPage = string.Concat((object)pageLimit, (object)"|cdataoffset=", (object)(dgj + pageLimit));
                            }
                            else
                            {
                                nextPage = ResolveUrl(base.m, nextPage);
                            }
                        }
                    }
                    // Once y reports true, an MgN provider gets "cdataoffset=" plus the next
                    // offset, after following any nested "rabbithole=" pages when dgs is false;
                    // other providers get nextPage.
                    check = !this.y(pageSize);
                    if (!check)
                    {
                        check = !((object)pageProvider is MgN);
                        if (!check)
                        {
                            check = dgs || pd.bF(nextPage) || !nextPage.StartsWith("rabbithole=");
                            if (!check)
                            {
                                FollowNestedPages();
                            }
                            MgN offsetProvider = (MgN)(object)pageProvider;
                            offsetProvider.BT("cdataoffset=" + this.nextOffset++);
                        }
                        else
                        {
                            ((Msv)(object)pageProvider).BT(nextPage);
                        }
                    }
                }
                else
                {
                    // Without keepPaging, currentPage goes to the provider only when it is not
                    // pd.bF and dgl is set.
                    check = !this.y(pageSize);
                    if (!check)
                    {
                        check = pd.bF(currentPage) || !dgl;
                        if (!check)
                        {
                            check = !((object)pageProvider is MgN);
                            if (!check)
                            {
                                check = dgs || pd.bF(nextPage) || !nextPage.StartsWith("rabbithole=");
                                if (!check)
                                {
                                    FollowNestedPages();
                                }
                                ((MgN)(object)pageProvider).BT(currentPage);
                            }
                            else
                            {
                                ((Msv)(object)pageProvider).BT(currentPage);
                            }
                        }
                    }
                }
                // Each page queued in dgr during row handling is passed to l, which applies the P
                // bound and enqueues only when dgl is false.
                MIq pageQueue = (MIq)request.NX("pageprovider");
                int pageIndex = 0;
                while (pageIndex < dgr.eT())
                {
                    l(dgm, P, base.l, dgr.As(pageIndex), !dgl, pageQueue);
                    pageIndex++;
                }
            }
        }

        /// <summary>
        /// True when dgm has reached pageSize, dgh is not pd.bF, or keepPaging is set. Example:
        /// pageSize 1000 and dgm 1000 give true.
        /// </summary>
        public virtual bool y(int pageSize)
        {
            bool done = dgm >= pageSize || !pd.bF(dgh) || keepPaging;
            return done;
        }

        /// <summary>
        /// Returns null; j passes the result to pd.AM together with the table's TableHref.
        /// </summary>
        public virtual string b()
        {
            string tableHref = null;
            return tableHref;
        }

        /// <summary>
        /// Empty virtual hook that iH calls with dfx.dic before each row is handled.
        /// </summary>
        protected internal virtual void E(vW columns, yOK row)
        {
        }

        public virtual void w()
        {
        }

        /// <summary>
        /// Reads the "UseClientSidePaging" connection setting, default false.
        /// </summary>
        protected internal virtual bool I()
        {
            bool clientSidePaging = dfc.BJ("UseClientSidePaging", false);
            return clientSidePaging;
        }

        /// <summary>
        /// Only a select list that is not pd.bF and has no '*' is extended. Each key column not
        /// found in it as a substring is appended after ",". In navigation without a parent URL,
        /// columns failing ytJ.C are skipped; with a parent URL, columns passing it are skipped.
        /// Example: "Name" with key "Id" gives "Name,Id".
        /// </summary>
        protected internal virtual string D(string select, Mtq<Mze> keyColumns, bool isNavigation, bool usedParentUrl)
        {
            bool check = pd.bF(select) || !(select.IndexOf('*') == -1);
            if (!check)
            {
                yyM<Mze> enumerator = keyColumns.l();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Mze column = enumerator.Current;
                        string columnName = ytJ.I(column);
                        check = !(select.IndexOf(columnName) == -1) || (isNavigation && !usedParentUrl && !ytJ.C(column)) || (isNavigation && usedParentUrl && ytJ.C(column));
                        if (!check)
                        {
                            select = string.Concat(select, ",", columnName);
                        }
                    }
                }
                finally
                {
                    check = enumerator == null;
                    if (!check)
                    {
                        ((System.IDisposable)enumerator).Dispose();
                    }
                }
            }
            string result = select;
            return result;
        }

        /// <summary>
        /// Loops while nextPage is not pd.bF: each page becomes the direct URL and nextPage is
        /// cleared. The loop stops unless a pending chain exists and the URL contains "$expand";
        /// otherwise it dispatches again through base.l.ro and continues with pendingRabbitHole
        /// when that pass set no new nextPage.
        /// </summary>
        private void FollowNestedPages()
        {
            while (!pd.bF(this.nextPage))
            {
                string url = ApplyDirectUrl(this.nextPage);
                this.nextPage = "";
                bool check = pd.bF(this.pendingRabbitHole) || !url.Contains("$expand");
                if (check)
                {
                    break;
                }
                base.l.ro((xb)new yKe(), this.dew, (MOu)this);
                check = !pd.bF(this.nextPage);
                if (!check)
                {
                    this.nextPage = this.pendingRabbitHole;
                }
            }
        }

        /// <summary>
        /// A "rabbithole=" URL (11-character prefix) is split at its first '|': the head is used
        /// now and the rest is kept with the prefix added back. Example: "rabbithole=a|b|c" gives
        /// url "a" and pending "rabbithole=b|c"; with no '|' the pending chain is cleared.
        /// </summary>
        private string ApplyDirectUrl(string url)
        {
            url = this.m(url);
            string result;
            bool check = !url.StartsWith("rabbithole=");
            if (!check)
            {
                check = url.IndexOf("|") <= -1;
                if (!check)
                {
                    url = yys.Q(url, 11);
                    this.pendingRabbitHole = "rabbithole=" + yys.Q(url, url.IndexOf('|') + 1);
                    url = yys.P(url, 0, url.IndexOf('|'));
                }
                else
                {
                    url = yys.Q(url, 11);
                    this.pendingRabbitHole = "";
                }
            }
            // When the URL has no "$expand=" and Y is set, the navigation entries are removed and
            // dgh cleared before the URL is stored as a direct URL.
            check = url.Contains("$expand=") || !this.Y;
            if (!check)
            {
                this.dew.sG("pushonnavigation");
                this.dew.sG("parentType");
                this.dew.sG("navigationType");
                this.dgh = "";
            }
            this.dew.Aq("url", url);
            this.dew.Aq("directurl", url);
            this.dew.Aq("urltype", "direct");
            result = url;
            return result;
        }

        /// <summary>
        /// Virtual hook that returns the URL unchanged; ApplyDirectUrl passes every URL through it
        /// first.
        /// </summary>
        public virtual string m(string url)
        {
            string result = url;
            return result;
        }

        /// <summary>
        /// Input columns are those with other:reflectvalue true that have a value in the criteria.
        /// They form "EXECUTE name a='x',b='y'", with single quotes doubled, so O'Brien becomes
        /// 'O''Brien'. Each result row passes the input pairs to base.l.qe, then each result column
        /// with its string value (null stays null), then calls base.l.Hc. Any exception is rethrown
        /// wrapped in sq.
        /// </summary>
        private void ExecuteAsStoredProcedure(MLs statement, string procedureName, Mze[] columns)
        {
            Mtq<string> inputNames = new Mtq<string>();
            Mtq<string> inputValues = new Mtq<string>();
            int columnIndex = 0;
            while (columnIndex < columns.Length)
            {
                Mze column = columns[columnIndex];
                bool check = !pd.Ak(column.ck("other:reflectvalue"), false);
                if (!check)
                {
                    string value = FindInputValue((MHO)statement.ek(), column.U());
                    check = value == null;
                    if (!check)
                    {
                        inputNames.Add(column.U());
                        inputValues.Add(value);
                    }
                }
                columnIndex++;
            }
            yyA arguments = new yyA();
            int inputIndex = 0;
            while (inputIndex < inputNames.eT())
            {
                bool check = inputIndex <= 0;
                if (!check)
                {
                    arguments.sY(",");
                }
                arguments.sY(inputNames.As(inputIndex)).sY("='").sY(inputValues.As(inputIndex).Replace("'", "''")).sY("'");
                inputIndex++;
            }
            MLy procedureQuery = MLy.m("EXECUTE " + procedureName + " " + arguments.ToString());
            try
            {
                AO reader = dfc.rW().pF(new Ku(dfc, new rOd(procedureQuery, 1)), new rOs(), 0);
                while (reader.rA())
                {
                    inputIndex = 0;
                    while (inputIndex < inputNames.eT())
                    {
                        base.l.qe(inputNames.As(inputIndex), inputValues.As(inputIndex));
                        inputIndex++;
                    }
                    Mze[] resultColumns = reader.re();
                    columnIndex = 0;
                    while (columnIndex < resultColumns.Length)
                    {
                        Mze resultColumn = resultColumns[columnIndex];
                        object value = reader.rL(resultColumn.h());
                        base.l.qe(resultColumn.U(), value == null ? null : value.ToString());
                        columnIndex++;
                    }
                    base.l.Hc();
                }
            }
            catch (System.Exception ex)
            {
                throw new sq(ex);
            }
        }

        /// <summary>
        /// Collection columns flagged other:iscollection are listed in "collections", using the
        /// internal column name through pd.jk with "." and "_" when present; key columns of
        /// navigation tables are left out. Any column name containing '[' or ']' adds "renamepath"
        /// and a lowercased "rename" entry.
        /// </summary>
        private static void SetCollectionInfo(yOK parameters, Mze[] columns, bool isNavigation)
        {
            yyA collections = new yyA();
            parameters.sr("elementmap:path");
            int columnIndex = 0;
            while (columnIndex < columns.Length)
            {
                Mze column = columns[columnIndex];
                bool check = !isNavigation || !column.hh();
                if (check)
                {
                    check = !pd.Ak(column.ck("other:iscollection"), false);
                    if (!check)
                    {
                        string collectionName = column.U();
                        check = pd.bF(column.ck("other:internalcolumnname"));
                        if (!check)
                        {
                            collectionName = pd.jk(column.ck("other:internalcolumnname"), ".", "_");
                        }
                        collections.sY((collections.Q() > 0 ? "," : "") + collectionName);
                    }
                }
                check = column.U().IndexOf('[') <= -1 && !(column.U().IndexOf(']') > -1);
                if (!check)
                {
                    parameters.AA("renamepath", column.U());
                    parameters.AA("rename", column.U().ToLower());
                }
                columnIndex++;
            }
            parameters.Aq("collections", collections.ToString());
        }

        /// <summary>
        /// Tried only when ytJ.b is false and dfx.v() is false. dey is cleared while E builds the
        /// parent URL and is restored only when a URL comes back. On success, key values go into
        /// dgf, dew gets url, tablehref, entityset and urltype "search", and dge is set. Example:
        /// href "Customers(1)/Orders" gives entityset "Orders".
        /// </summary>
        private bool TryUseParentUrl(rvI request, yOK parameters, rOb tableInfo, Mze[] columns, MLs statement)
        {
            string tableHref = tableInfo.ck("other:TableHref");
            string entitySet = yys.Q(tableHref, tableHref.LastIndexOf('/') + 1);
            bool hasParentKeys = ytJ.b(columns, (KW)dfc, statement, pd.Ak(tableInfo.ck("other:ParentIsSingle"), false));
            bool result = false;
            bool check = hasParentKeys || dfx.v();
            if (!check)
            {
                bool useIdUrl = this.dey;
                this.dey = false;
                string parentUrl = this.E(statement.ek(), tableInfo, this.Q());
                check = pd.bF(parentUrl);
                if (!check)
                {
                    CollectKeyValues(columns, this.dgf, statement.ek());
                    this.dey = useIdUrl;
                    dew.Aq("url", parentUrl);
                    dew.Aq("tablehref", parentUrl);
                    dew.Aq("entityset", entitySet);
                    dew.Aq("urltype", "search");
                    this.dge = true;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Each column passing ytJ.C adds "parentid:" plus its internal column name, mapped to the
        /// column name.
        /// </summary>
        private static void AddParentIds(Mze[] columns, yOK parameters)
        {
            int columnIndex = 0;
            while (columnIndex < columns.Length)
            {
                Mze column = columns[columnIndex];
                bool check = !ytJ.C(column);
                if (!check)
                {
                    parameters.Aq("parentid:" + column.ck("other:internalcolumnname"), column.U());
                }
                columnIndex++;
            }
        }

        /// <summary>
        /// Only key columns that also pass ytJ.C are read from the criteria, and pd.bF values are
        /// skipped.
        /// </summary>
        private static void CollectKeyValues(Mze[] columns, rtH<string, string> values, MHf criteria)
        {
            int columnIndex = 0;
            while (columnIndex < columns.Length)
            {
                Mze column = columns[columnIndex];
                bool check = !column.hh() || !ytJ.C(column);
                if (!check)
                {
                    string value = cb.Ub(criteria, column.U());
                    check = pd.bF(value);
                    if (!check)
                    {
                        values.y(column.U(), value);
                    }
                }
                columnIndex++;
            }
        }

        /// <summary>
        /// Columns whose attribute is true have their criteria value stored under the column name;
        /// a null criteria stores nothing.
        /// </summary>
        private static void CollectReflectValues(Mze[] columns, string attribute, MHf criteria, rtH<string, string> values)
        {
            int columnIndex = 0;
            while (columnIndex < columns.Length)
            {
                Mze column = columns[columnIndex];
                bool check = pd.bF(column.ck(attribute)) || !pd.Ak(column.ck(attribute), false);
                if (!check)
                {
                    check = criteria == null;
                    if (!check)
                    {
                        string value = cb.Ub(criteria, column.U());
                        check = pd.bF(value);
                        if (!check)
                        {
                            values.y(column.U(), value);
                        }
                    }
                }
                columnIndex++;
            }
        }

        /// <summary>
        /// Only when q is not pd.bF, lowercased names of columns with type code 6 and internal type
        /// "Edm.DateTime" are added to dgg.
        /// </summary>
        protected internal virtual void n(rOb tableInfo)
        {
            bool check;
            check = pd.bF(this.q);
            if (!check)
            {
                vW tableColumns = cb.I(base.l, tableInfo.l(), tableInfo.O(), tableInfo.w());
                int columnIndex = 0;
                while (columnIndex < tableColumns.E())
                {
                    Mze column = tableColumns.R(columnIndex);
                    check = column.O() != 6 || !"Edm.DateTime".Equals(column.ck("other:internaldatatype"));
                    if (!check)
                    {
                        this.dgg.Add(column.U().ToLower());
                    }
                    columnIndex++;
                }
            }
        }

        /// <summary>
        /// Rows are handled one step late: the incoming row is stored and the one before it is
        /// processed as not final, so j must flush the last one.
        /// </summary>
        public virtual void iH(yOK row)
        {
            this.E(this.dfx.dic, row);
            ProcessRow(this.previousRow, false);
            this.previousRow = row;
        }

        /// <summary>
        /// A null row does nothing unless final, in which case a pending chain is queued. On the
        /// first row, "odata:count" is copied to "count" when "count" is missing. A first row
        /// carrying "meta:keeppaging" sets keepPaging and nextPage instead of being passed to g:
        /// with s set, nextPage becomes "cdataoffset", otherwise the page is queued.
        /// </summary>
        private void ProcessRow(yOK row, bool isFinal)
        {
            bool check = !(row == null);
            if (!check)
            {
                check = !isFinal;
                if (!check)
                {
                    QueueRabbitHolePage();
                }
            }
            else
            {
                check = !this.isFirstRow || this.dgq == null || !row.HN();
                if (!check)
                {
                    yrz values = (yrz)(object)row.Hs();
                    check = !values.ContainsKey((object)"odata:count") || values.ContainsKey((object)"count");
                    if (!check)
                    {
                        values.b("count", values.E("odata:count"));
                    }
                    cb.Uh(row, this.dgq.K().eW());
                }
                check = !this.isFirstRow || pd.bF(row.sL("meta:keeppaging"));
                if (!check)
                {
                    this.keepPaging = true;
                    this.nextPage = row.sL("meta:keeppaging");
                    check = !this.s;
                    if (!check)
                    {
                        this.nextPage = "cdataoffset";
                    }
                    else
                    {
                        this.dgr.Add(this.nextPage);
                    }
                }
                else
                {
                    this.dgm++;
                    this.currentPage = this.nextPage;
                    // The next link is worked out only when row.HN() is true and either nextPage
                    // is pd.bF or a pending chain exists.
                    check = !pd.bF(this.nextPage) && pd.bF(this.pendingRabbitHole) || !row.HN();
                    if (!check)
                    {
                        yrH rowData = (yrH)(object)row.HH();
                        // With p set, ytJ.I reads the link. Otherwise "meta:nextpage" and the
                        // pending chain combine: both present gives "rabbithole=" plus the link
                        // (prefix stripped), "|" and the pending chain without its prefix.
                        // Example: "p2" and "rabbithole=x" give "rabbithole=p2|x". Only one of
                        // them gives that one.
                        check = !this.p;
                        if (!check)
                        {
                            this.nextPage = ytJ.I(row, this.dew);
                        }
                        else
                        {
                            check = !row.Hs().ContainsKey((object)"meta:nextpage");
                            if (!check)
                            {
                                string nextPageLink = row.sL("meta:nextpage");
                                check = pd.bF(this.pendingRabbitHole) || pd.bF(nextPageLink);
                                if (!check)
                                {
                                    this.nextPage = "rabbithole=" + (nextPageLink.StartsWith("rabbithole=") ? yys.Q(nextPageLink, 11) : nextPageLink) + "|" + yys.Q(this.pendingRabbitHole, 11);
                                }
                                else
                                {
                                    check = pd.bF(nextPageLink);
                                    if (!check)
                                    {
                                        this.nextPage = nextPageLink;
                                    }
                                    else
                                    {
                                        check = pd.bF(this.pendingRabbitHole);
                                        if (!check)
                                        {
                                            this.nextPage = this.pendingRabbitHole;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                check = pd.bF(this.pendingRabbitHole);
                                if (!check)
                                {
                                    this.nextPage = this.pendingRabbitHole;
                                }
                            }
                        }
                        check = pd.bF(this.nextPage) || this.nextPage.StartsWith("http");
                        if (!check)
                        {
                            check = !this.nextPage.StartsWith("rabbithole=");
                            if (!check)
                            {
                                this.nextPage = ResolveRabbitHole(base.m, this.nextPage);
                            }
                            else
                            {
                                this.nextPage = ytN.ResolveUrl(base.m, this.nextPage);
                            }
                        }
                        this.currentPage = this.nextPage;
                    }
                    // With s set, the page reported to g is an offset token, which uses up one
                    // nextOffset.
                    check = !this.s;
                    if (!check)
                    {
                        this.currentPage = "cdataoffset=" + this.nextOffset++;
                    }
                    // Only a page equal to the last queued one is skipped, so repeats that are not
                    // back to back are queued again.
                    check = pd.bF(this.nextPage) || this.nextPage.Equals(this.lastQueuedPage);
                    if (!check)
                    {
                        this.dgr.Add(this.nextPage);
                    }
                    // The row is passed to g as final when it is the first or isFinal is set, with
                    // the paging state, dgf and dgg; isFirstRow is cleared afterwards.
                    this.lastQueuedPage = this.nextPage;
                    ((ytJ)this).g(row, this.isFirstRow ? true : isFinal, this.extraValues, this.dgh, this.currentPage, this.dgm, !this.dgl, this.P, this.dgf, this.dgg);
                    this.isFirstRow = false;
                }
            }
        }

        /// <summary>
        /// Runs after the last row: a pending "rabbithole=" chain is resolved and queued unless it
        /// matches the last queued page.
        /// </summary>
        private void QueueRabbitHolePage()
        {
            bool check = pd.bF(this.pendingRabbitHole) || !this.pendingRabbitHole.StartsWith("rabbithole=");
            if (!check)
            {
                this.nextPage = ResolveRabbitHole(base.m, this.pendingRabbitHole);
                check = (pd.bF(this.nextPage) || this.nextPage.Equals(this.lastQueuedPage));
                if (!check)
                {
                    this.dgr.Add(this.nextPage);
                }
                this.lastQueuedPage = this.nextPage;
            }
        }

        /// <summary>
        /// The chain is split on '|' and the 11-character prefix is taken off the first part. Each
        /// part goes through ResolveUrl and is written after "rabbithole=" for the first and "|"
        /// for the others. A single-part result then has its first 11 characters removed again,
        /// leaving the plain resolved link.
        /// </summary>
        private string ResolveRabbitHole(string baseUrl, string page)
        {
            string[] parts = pd.jf(page, true, '|');
            parts[0] = parts[0].Substring(11);
            yyA builder = new yyA();
            int partIndex = 0;
            while (partIndex < parts.Length)
            {
                string part = parts[partIndex];
                builder.sY(builder.Q() > 0 ? "|" : "rabbithole=").sY(ytN.ResolveUrl(baseUrl, part));
                partIndex++;
            }
            bool check = !(builder.m("|") == -1);
            if (!check)
            {
                builder.b(0, 11, "");
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Links starting with "http" (any case) or a null base are returned as they are. Otherwise
        /// a leading '/' is dropped, and a link starting with the base's last segment S joins the
        /// base without S. Example: a base ending in "/S" and "S/Items" give the base minus "S"
        /// plus "S/Items". A link repeating the base's path after the host has that path removed
        /// before joining.
        /// </summary>
        private static string ResolveUrl(string baseUrl, string url)
        {
            bool check = !url.ToLower().StartsWith("http") && baseUrl != null;
            string lastSegment, resolved, path, result;
            if (!check)
            {
                result = url;
            }
            else
            {
                check = !(url.IndexOf('/') == 0);
                if (!check)
                {
                    url = yys.Q(url, 1);
                }
                lastSegment = yys.Q(baseUrl, baseUrl.LastIndexOf("/") + 1);
                check = !url.StartsWith(lastSegment);
                if (!check)
                {
                    baseUrl = yys.P(baseUrl, 0, baseUrl.LastIndexOf('/') + 1);
                }
                resolved = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + url;
                path = null;
                check = !baseUrl.StartsWith("https");
                if (!check)
                {
                    path = yys.Q(baseUrl, 8);
                }
                else
                {
                    path = yys.Q(baseUrl, 7);
                }
                check = path.IndexOf('/') <= -1 || !(path.IndexOf('/') < path.Length - 1);
                if (!check)
                {
                    path = yys.Q(path, path.IndexOf('/') + 1);
                    check = !url.StartsWith(path);
                    if (!check)
                    {
                        resolved = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + yys.Q(url, path.Length);
                    }
                }
                result = resolved;
            }
            return result;
        }

        /// <summary>
        /// Searches the criteria tree for an equality on the column, trying the left side of an And
        /// before the right. An Or throws, as does a matching comparison with any operator other
        /// than '='. The value comes from whichever side is a McI. Null criteria and other node
        /// types give null.
        /// </summary>
        private static string FindInputValue(MHO criteria, string columnName)
        {
            bool check;
            string result;
            if (criteria == null)
            {
                result = null;
            }
            else
            {
                string value = null;
                check = !((object)criteria is MHs);
                if (!check)
                {
                    MHs logical = (MHs)(object)criteria;
                    check = !(logical.n() == MNA.And);
                    if (!check)
                    {
                        value = ytN.FindInputValue(logical.D(), columnName);
                        check = !(value == null);
                        if (!check)
                        {
                            value = ytN.FindInputValue(logical.j(), columnName);
                        }
                    }
                    else
                    {
                        check = !(logical.n() == MNA.Or);
                        if (!check)
                        {
                            throw ybb.E("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
                        }
                    }
                }
                else
                {
                    check = !((object)criteria is MHe);
                    if (!check)
                    {
                        MHe comparison = (MHe)(object)criteria;
                        bool matchesColumn = ((object)comparison.h() is MNO && pd.At(((MNO)(object)comparison.h()).I(), columnName)) || ((object)comparison.I() is MNO && pd.At(((MNO)(object)comparison.I()).I(), columnName));
                        check = !matchesColumn;
                        if (!check)
                        {
                            MKK comparisonOperator = comparison.g();
                            check = comparisonOperator == MKK.Equal;
                            if (!check)
                            {
                                string code = "";
                                string message = "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.";
                                object[] arguments = new object[1];
                                arguments[0] = MHe.j(comparisonOperator);
                                throw ybb.E(code, message, arguments);
                            }
                            check = !((object)comparison.I() is McI);
                            if (!check)
                            {
                                value = comparison.I().FM().g((string)null);
                            }
                            else
                            {
                                check = !((object)comparison.h() is McI);
                                if (!check)
                                {
                                    value = comparison.h().FM().g((string)null);
                                }
                            }
                        }
                    }
                }
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Nothing is enqueued once a positive maxPages has been reached, for a pd.bF page, or when
        /// enqueue is false; otherwise pageQueue.BT gets "pagesRead|page". Example: 3, maxPages 0
        /// and page "p" give "3|p".
        /// </summary>
        protected internal static void l(int pagesRead, int maxPages, rvI request, string page, bool enqueue, MIq pageQueue)
        {
            bool check = pagesRead > maxPages && maxPages > 0;
            if (!check)
            {
                check = (pagesRead >= maxPages && maxPages > 0) || pd.bF(page) || !enqueue;
                if (!check)
                {
                    pageQueue.BT(string.Concat((object)pagesRead, (object)"|", (object)page));
                }
            }
        }

        /// <summary>
        /// "ExpandAll" is used when ExpandAsterisk is true through either the rG property or the Lp
        /// setting; otherwise dfx.K() decides.
        /// </summary>
        private string GetExpandMode(Le connection)
        {
            string mode = dfx.K();
            bool check = !pd.Ak(connection.rG("ExpandAsterisk"), false) && !connection.Lp(MzH.ExpandAsterisk, false);
            string result;
            if (!check)
            {
                result = "ExpandAll";
            }
            else
            {
                result = mode;
            }
            return result;
        }

        protected internal ydH dfx = null;
        protected internal string A = "";
        protected internal string dfy = "";
        protected internal string g = "";
        protected internal string t = "";
        protected internal string dfz = "";
        protected internal string dga = "";
        /// <summary>
        /// J, K and r start true; j clears them for id URLs, single entities and count-only
        /// queries, and they control orderby, top and skip output.
        /// </summary>
        protected internal bool J = true;
        protected internal bool K = true;
        protected internal bool r = true;
        protected internal bool dgb = true;
        protected internal bool Y = true;
        protected internal bool dgc = true;
        protected internal int dgd = 0;
        protected internal bool p = false;
        /// <summary>
        /// When set, paging uses offset tokens, and the single-entity and count-only paths clear
        /// it.
        /// </summary>
        protected internal bool s = false;
        protected internal bool dge = false;
        /// <summary>
        /// Key and reflect values keyed by column name, passed with every row to g.
        /// </summary>
        protected internal rtH<string, string> dgf = new rtH<string, string>();
        protected internal Mtq<string> dgg = new Mtq<string>();
        /// <summary>
        /// Set from the last href segment on navigation tables; a value that is not pd.bF makes y
        /// report true and is passed to g.
        /// </summary>
        protected internal string dgh = "";
        /// <summary>
        /// The row held back by iH until the next row or the final flush in j.
        /// </summary>
        private yOK previousRow = null;
        protected internal bool dgi = true;
        protected internal bool B = false;
        /// <summary>
        /// -1 means no offset; j sets 0 or a decoded offset before building skip.
        /// </summary>
        protected internal int dgj = -1;
        private bool isFirstRow = true;
        protected internal bool dgl = false;
        /// <summary>
        /// Set when the first row carries "meta:keeppaging"; it makes y report true.
        /// </summary>
        private bool keepPaging = false;
        private string nextPage = "";
        private string lastQueuedPage = "";
        private string currentPage = "";
        /// <summary>
        /// Remaining "rabbithole=" chain from ApplyDirectUrl, used when building next links and by
        /// QueueRabbitHolePage after the last row.
        /// </summary>
        private string pendingRabbitHole = "";
        private rtH<string, string> extraValues = new rtH<string, string>();
        protected internal MLy dgq = null;
        /// <summary>
        /// Pages found during row handling, sent to the page provider through l after dispatch.
        /// </summary>
        protected internal Mtq<string> dgr = new Mtq<string>();
        protected internal bool dgs = false;
    }
}
