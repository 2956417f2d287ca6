/*
 * Builds a data request for one query and runs it, or, for tables flagged other:executeAsSP, runs
 * a stored procedure and copies its rows out directly. C is the main path. It loads the UYv helper
 * r with server settings and the statement, and chooses between an id URL, a navigation parent
 * URL, a search URL and a direct URL. It then decides which clauses (select, filter, orderby, top,
 * skip) go to cnt.Ov, gated by the H, T, x, con and n flags, and sets up paging from the request's
 * 'rows@next' token. Each result given to cJ is held one step behind in pendingResult, so the last
 * one is processed as final after request.UI returns. ProcessResult, ApplyDirectUrl,
 * ResolveRabbitHoleUrls and ResolveUrl share nextPage, currentPage, remainingPages and the offset
 * fields, so one instance carries one query's paging state.
 */
using System;
using EvdeFen.ODBCm.ExcelServices.dto463;
namespace dto200R
{
    /// <summary>
    /// Most fields are protected internal, so code in the same assembly or in derived classes can
    /// set them before C runs and change how it pushes clauses and pages.
    /// </summary>
    internal class UUp : UUk, SD, DO
    {
        /// <summary>
        /// Created on the first call to C if it is still null, then reused. C loads it with
        /// settings, table kind, columns and the statement, and later reads select, filter,
        /// orderby, apply, expand and count values back from it.
        /// </summary>
        protected internal UYv r = null;
        /// <summary>
        /// D, h and col are only read near the end of C. When no URL was chosen and col is not
        /// empty, col, D and h become the 'tablehref', 'url' and 'urltype' values. A non-empty D
        /// also rules out useSearchUrl.
        /// </summary>
        protected internal string D = "";
        protected internal string h = "";
        protected internal string col = "";
        protected internal string e = "";
        /// <summary>
        /// When not empty, this is given to cnt as 'parenttype' just before base.C is called.
        /// </summary>
        protected internal string com = "";
        /// <summary>
        /// Gates pushing 'orderby', which is also pushed whenever an apply value exists. It is
        /// cleared for id URLs, single-entity targets and CountOnly.
        /// </summary>
        protected internal bool H = true;
        /// <summary>
        /// Gates pushing 'top' and is one of the conditions for taking topCount from the statement.
        /// </summary>
        protected internal bool T = true;
        /// <summary>
        /// Gates pushing 'skip', either the paging offset cop or the statement's own skip.
        /// </summary>
        protected internal bool x = true;
        /// <summary>
        /// Gates pushing 'filter' and is required for useSearchUrl. It is cleared once an apply
        /// value or the search URL is used.
        /// </summary>
        protected internal bool con = true;
        /// <summary>
        /// Caps the pushed TOP when positive. For example, a TOP of 500 with R at 100 pushes 100.
        /// With R at 0 the statement's 500 is pushed.
        /// </summary>
        protected internal int R = 0;
        /// <summary>
        /// When true, ProcessResult takes the next-page link from UUk.o instead of the
        /// 'meta:nextpage' value.
        /// </summary>
        protected internal bool S = false;
        /// <summary>
        /// Paging switch. C sets it from N() if it is false, and clears it for id URLs, single
        /// entities, CountOnly and search URLs. While it is true, every page token handed on is a
        /// 'cdataoffset=' token.
        /// </summary>
        protected internal bool Q = false;
        /// <summary>
        /// Column name to filter value pairs for parent keys (via TryBuildParentUrl) and
        /// reflect-value columns. They are passed to j with each result.
        /// </summary>
        protected internal mmc<string, string> w = new mmc<string, string>();
        /// <summary>
        /// Lower-cased names of the table's Edm.DateTime columns, filled by K and passed to j.
        /// </summary>
        protected internal Acm<string> A = new Acm<string>();
        /// <summary>
        /// Last segment of a navigation TableHref, sent as 'pushonnavigation' and passed to j.
        /// ApplyDirectUrl clears it when the URL has no '$expand='.
        /// </summary>
        protected internal string V = "";
        /// <summary>
        /// The latest result given to cJ that has not been processed yet. Keeping it lets C mark
        /// the last one as final.
        /// </summary>
        private mQe pendingResult = null;
        /// <summary>
        /// Read from the 'SupportsFormulas' setting, using its current value as the fallback, and
        /// handed to r.PL.
        /// </summary>
        protected internal bool G = false;
        /// <summary>
        /// Skip offset for the request. -1 means no offset; paging starts it at 0, and a
        /// 'rows@next' token can replace it.
        /// </summary>
        protected internal int cop = -1;
        /// <summary>
        /// Stays true until a result reaches j. Count copying and the 'meta:keeppaging' check only
        /// run while it is true.
        /// </summary>
        private bool firstResult = true;
        /// <summary>
        /// Set when paging uses a Jk pager. j receives its negation, and C only hands currentPage
        /// back to the pager when it is set.
        /// </summary>
        private bool clientPaging = false;
        /// <summary>
        /// Set when the first result carries 'meta:keeppaging'. C then hands a next-page token to
        /// the pager after the request.
        /// </summary>
        private bool keepPaging = false;
        private string nextPage = "";
        /// <summary>
        /// Link of the page just read, handed to the pager when not in keepPaging mode. When Q is
        /// set it is replaced by an offset token.
        /// </summary>
        private string currentPage = "";
        /// <summary>
        /// Either empty or 'rabbithole=' followed by '|'-separated URLs still queued after the one
        /// being fetched.
        /// </summary>
        private string remainingPages = "";
        /// <summary>
        /// Built by the C overload after reflected values are collected, then passed to j for every
        /// result.
        /// </summary>
        private mmc<string, string> resultColumns = new mmc<string, string>();
        private AfA query = null;
        /// <summary>
        /// Counts processed results. A count prefix in a 'rows@next' token can seed it.
        /// </summary>
        private int resultCount;
        /// <summary>
        /// The statement's TOP when it can be pushed, otherwise 0. It is passed to j with every
        /// result.
        /// </summary>
        private int topCount;
        /// <summary>
        /// Next number used for 'cdataoffset=' tokens. It starts at cop + 1 and is incremented each
        /// time a token is made.
        /// </summary>
        private int nextOffset;

        /// <summary>
        /// Hides the inherited cw with new and always returns an empty string.
        /// </summary>
        public new string cw()
        {
            string result = "";
            return result;
        }

        ///
        /// <summary>
        /// Prepares the request and executes the query.
        /// Has to be public as its called from other classes, which are extending from query
        /// </summary>
        /// <param name="request"> </param>
        ///
        public void Yn(mfk request)
        {
            M(request);
            C(request);
        }

        ///
        /// <summary>
        /// This method does the actual execution
        /// </summary>
        /// <param name="request">
        /// - the request holding the query </param>
        ///
        public void C(mfk request)
        {
            // Stored in a field because ProcessResult uses it to apply count settings to the first
            // result.
            query = (AfA)request.km("query");
            Afc statement = query.s();
            string tableName = statement.F();
            AvI table = IT.C(request, tableName, true);
            AST[] columns = IT.M(request, statement.Tk().M(), statement.Tk().q(), tableName);
            bool isNavigation;
            string entitySet;
            string kind;
            bool parentIsSingle;
            bool hasUrl;
            bool parentUrlBuilt;
            string idUrl;
            string tableHref;
            string searchUrl;
            string countMode;
            RO pageProvider;
            int pageSize;
            string apply;
            bool pagingActive;
            bool useSearchUrl;
            int[] pageInfo;
            string nextRows;
            string entityUrl;
            Acm<AST> keyColumns;
            mSv keyNames;
            mSv keyTypes;
            AST column;
            string columnName;
            bool hasExpand;
            string selectList;
            AST keyColumn;
            int slashIndex;
            // When the table's 'other:executeAsSP' flag is true, all URL building is skipped and
            // the table name is run as a stored procedure.
            if (Bn.xP(table.TO("other:executeAsSP"), false))
            {
                ExecuteAsStoredProcedure(statement, tableName, columns);
            }
            else
            {
                // Reused across calls, so settings applied on an earlier run stay until
                // overwritten below.
                if (r == null)
                {
                    r = new UYv();
                }

                // Note: we use the connection url as a fallback. This will generally
                // be properly set by RSD but this is from the old RSD-only path,
                // so we have to set it here or else some URLs won't be resolved properly
                if (Bn.yM(base.h))
                {
                    base.h = cnt.kT("url");
                }

                // server settings
                G = cnw.AR("SupportsFormulas", G);
                r.H(cnw.AR("UseGMT", false));
                r.F(cnw.AR("convertdatetimetogmt", false) ? cnw.AR("convertdatetimetogmt", false) : cnw.AR("ConvertToGMT", false));
                r.V(base.V());
                r.q(a());
                r.b(u());
                r.y(cny);
                r.PL(G);
                r.Pe(cob);
                r.PI(cnw.AR("SupportsGetOnPKFilter", true));
                // N() is only asked while Q is false, so a Q that is already true stays true.
                if (!Q)
                {
                    Q = N();
                }

                // set up URL pushing
                isNavigation = false;
                entitySet = null;
                // The entity set comes from e when that has a value, otherwise from table.E().
                if (Bn.yM(e))
                {
                    cnt.Ov("entityset", entitySet = table.E());
                }
                else
                {
                    cnt.Ov("entityset", entitySet = e);
                }

                // Both navigation kinds also turn y off, so the id URL lookup below is skipped for
                // them.
                if ((Bn.xo(table.TO("other:TableKind"), "navigation_set")) || 
                        (Bn.xo(table.TO("other:TableKind"), "navigation_single")))
                {
                    isNavigation = true;
                    y = false;
                }

                r.Po(table.TO("other:TableKind"));
                r.j(cnw.UU("CollectionFilterMode"));
                r.C(IT.u(request, statement.Tk().M(), statement.Tk().q(), tableName));
                r.P(Convert.ToString(W()));
                r.L(UUI.P((TI)cnw, base.h));
                r.o(UUI.j(cnw, base.h));
                cnt.Ov("useidurl", y.ToString());

                // Non-navigation kinds are normalised: empty becomes 'EntitySet'; 'EntitySet',
                // 'Collection', 'Singleton' and 'Entity' are kept; anything else becomes
                // 'Singleton'. Navigation tables keep 'Collection' here and get 'Collection' or
                // 'Entity' further down.
                kind = "Collection";
                parentIsSingle = false;
                if (!isNavigation)
                {
                    kind = table.TO("other:TableKind");
                    if (Bn.yM(kind))
                    {
                        kind = "EntitySet";
                    }

                    if (!("EntitySet".Equals(kind)) && !("Collection".Equals(kind)))
                    {
                        if (!"Singleton".Equals(kind) && !"Entity".Equals(kind))
                        {
                            kind = "Singleton";
                        }
                    }
                    cnt.Ov("parentType", kind);
                }

                hasUrl = false;
                parentUrlBuilt = false;
                // Starts as 'search'. The id, parent, direct and entityhref branches below may
                // replace it. The later 'search' checks test whether none of them has done so yet.
                cnt.Ov("urltype", "search");

                idUrl = "";
                if (y)
                {
                    idUrl = IT.oi(query.i().Tv(), "id");
                }

                // An 'id' value found in the filter becomes the URL with urltype 'id', and paging,
                // orderby, top and skip pushdown are all turned off.
                if (!Bn.yM(idUrl))
                {
                    cnt.Ov("url", idUrl);
                    cnt.Ov("urltype", "id");
                    hasUrl = true;
                    Q = false;
                    H = false;
                    T = false;
                    x = false;
                }
                else
                {
                    if (isNavigation)
                    {
                        r.K(true);
                        r.Pu(table.TO("other:TableKind"));
                        // For a navigation_set the parent type is 'EntitySet' whether or not the
                        // parent is single. For a single navigation under a single parent it is
                        // 'Singleton'.
                        kind = "navigation_set".Equals(table.TO("other:TableKind")) ? "Collection" : "Entity";
                        cnt.Ov("navigationType", kind);
                        parentIsSingle = Bn.xP(table.TO("other:ParentIsSingle"), false);
                        if (parentIsSingle)
                        {
                            cnt.Ov("parentType", kind.Equals("Collection") ? "EntitySet" : "Singleton");
                        }
                        else
                        {
                            cnt.Ov("parentType", "EntitySet");
                        }

                        // When parent key values in the filter give a parent URL, that URL
                        // replaces the search URL and counts as having a URL.
                        hasUrl = parentUrlBuilt = TryBuildParentUrl(request, cnt, table, columns, statement);

                        // Without a built parent URL and with a non-single parent, the last
                        // TableHref segment goes to r.PP and parent id columns become 'parentid:'
                        // keys. For a TableHref ending in 'Orders/Items', that segment is 'Items'.
                        if (!parentUrlBuilt && !parentIsSingle)
                        {
                            tableHref = table.TO("other:TableHref");
                            r.PP(tableHref.Substring(tableHref.LastIndexOf('/') + 1));

                            PromoteParentIds(columns, cnt);
                        }
                    }
                }

                // Single-entity targets turn off orderby, top, skip and paging. These are Entity
                // or Singleton kinds, and navigations under a single parent where no parent URL
                // was built.
                if ((!parentUrlBuilt && !isNavigation && (kind.Equals("Entity") || kind.Equals("Singleton")))
                        || (!parentUrlBuilt && isNavigation && Bn.xP(table.TO("other:ParentIsSingle"), false))
                        || (parentUrlBuilt && (kind.Equals("Entity") || kind.Equals("Singleton"))))
                {
                    H = false;
                    T = false;
                    x = false;
                    Q = false;
                }

                r.u(statement);

                SetCollectionMappings(cnt, columns, isNavigation);

                searchUrl = r.r(base.h, entitySet, table.TO("other:TableHref"));

                countMode = r.W();
                // CountOnly turns off select, orderby, skip and top pushdown, and empties
                // searchUrl so useSearchUrl below is false.
                if (Bn.xo(countMode, "CountOnly"))
                {
                    n = false;
                    H = false;
                    x = false;
                    T = false;

                    if (!Bn.yM(searchUrl))
                    {
                        searchUrl = "";
                    }
                }

                pageProvider = (RO)request.km("pageprovider");

                resultCount = 0;

                // With T set, r.o() true, a non-navigation table and a statement TOP of 50,
                // topCount is 50. If any condition fails, or statement.u() is -1, it is 0.
                topCount = (T && r.o() && (!isNavigation) && (statement.u() > -1)) ? statement.u() : 0;

                pageSize = -1;
                apply = r.t();
                pagingActive = false;
                // The search URL is used only when there is no apply value, filtering is still
                // allowed, D is empty and urltype is still 'search'.
                useSearchUrl = (Bn.yM(apply)) && (con) && (!Bn.yM(searchUrl)) && (Bn.yM(D)) && ("search".Equals(cnt.kT("urltype")));
                // Paging is set up only when Q is on and the search URL is not used. Page size
                // comes from the 'PageSize' setting with 1000 as fallback, and the offset starts
                // at 0.
                if (Q && !useSearchUrl)
                {
                    pageSize = cnw.AJ("PageSize", 1000);

                    cop = 0;
                    if ((object)pageProvider is Jk)
                    {
                        Jk pager = (Jk)pageProvider;
                        clientPaging = true;
                        // With no 'rows@next' token, the Jk pager gets the page size and C returns
                        // before any request is sent. A later call brings the token.
                        if (Bn.yM(request.IR("rows@next")))
                        {
                            if (!pagingActive)
                            {
                                (pager).o(false);
                                pager.u(pageSize);
                                pager.Bz("foo");
                                return;
                            }
                            else
                            {
                                (pager).o(true);
                            }
                        }

                        if (!pagingActive)
                        {
                            pageInfo = new int[1];
                            // Jk.C turns the token into the skip offset and writes the page size
                            // into pageInfo[0].
                            cop = Jk.C(request.IR("rows@next"), pageInfo);
                            pageSize = pageInfo[0];
                        }
                    }
                }
                else
                {
                    if ((object)pageProvider is Jk)
                    {
                        if (pagingActive)
                        {
                            ((Jk)pageProvider).o(true);
                        }
                    }
                }

                // A 'rows@next' token is handled here only when the page provider is not a Jk,
                // since the Jk case was decoded above.
                if (!Bn.yM(request.IR("rows@next")) && !(((object)pageProvider is Jk) && !(pagingActive)))
                {
                    nextRows = request.IR("rows@next");

                    resultCount = 0;
                    if (topCount > 0)
                    {
                        // When TOP exists, pass this count to DataProvider
                        cnu = true;
                    }

                    // Tokens not starting with 'rabbithole=' or 'cdataoffset=' may carry a count
                    // before the first '|'. For '1000|cdataoffset=1000', Bn.yl gets '1000' for
                    // resultCount and the rest stays in nextRows.
                    if (!(nextRows.StartsWith("rabbithole=") || nextRows.StartsWith("cdataoffset=")) && nextRows.IndexOf("|") > -1)
                    {
                        resultCount = Bn.yl(nextRows.Substring(0, nextRows.IndexOf("|")));
                        nextRows = nextRows.Substring(nextRows.IndexOf("|") + 1);
                    }

                    if ((nextRows.IndexOf("cdataoffset=") > -1))
                    {
                        // Substring(12) drops the 12-character 'cdataoffset=' prefix and leaves
                        // the offset text.
                        cop = Bn.xk(nextRows.Substring(12), 0);
                    }
                    else
                    {
                        // Any other token is a page URL, or a 'rabbithole=' chain of them, used
                        // directly as the request URL.
                        ApplyDirectUrl(nextRows);

                        hasUrl = true;
                    }
                }

                // With cop at -1 the first offset token is 0. After a 'cdataoffset=1000' token it
                // is 1001.
                nextOffset = cop + 1;

                entityUrl = "";
                keyColumns = new Acm<AST>();
                // Key columns are collected only when id URLs are off. keyColumns is used again
                // below to add missing keys to a projection.
                if (!y)
                {
                    keyNames = new mSv();
                    keyTypes = new mSv();

                    foreach (AST columnItem in columns)
                    {
                        column = columnItem;
                        columnName = UUk.d(column);
                        if ((column.Pw()) && (!columnName.Equals("EvdeFen.Id")))
                        {
                            if (keyNames.a() > 0)
                            {
                                keyNames.SA(",");
                                keyTypes.SA(",");
                            }
                            keyNames.SA(columnName);
                            keyTypes.SA(UUk.X(column.H()));
                            keyColumns.Add(column);
                        }
                    }
                    // Without id URLs, the key names and key types are sent as parallel
                    // comma-separated lists, excluding EvdeFen.Id.
                    cnt.Ov("useidurl", "false");
                    cnt.Ov("keynames", keyNames.ToString());
                    cnt.Ov("keytypes", keyTypes.ToString());
                }

                hasExpand = false;

                // Clause pushdown runs only while cnt has no 'directurl' value, which
                // ApplyDirectUrl sets from a continuation token.
                if (Bn.yM(cnt.kT("directurl")))
                {
                    selectList = r.a();

                    if (topCount > 0)
                    {
                        if ((T))
                        {
                            // For example, topCount 500 with R 100 pushes 100. With R 0 or R 800
                            // it pushes 500.
                            cnt.Ov("top", Convert.ToString(((topCount > R) && R > 0) ? R : topCount));
                            // The server will still check if we need to enforce. We pass the TOP
                            // value in case we directly hit datasources and need to push it.
                            cnu = true;
                        }
                    }

                    // Written after the TOP value, so when paging has set a page size that is the
                    // last value given for 'top'.
                    if ((pageSize > -1) && (T))
                    {
                        cnt.Ov("top", Convert.ToString(pageSize));
                    }

                    // When x is on but no offset exists, the statement's own skip is passed, or an
                    // empty value if it has none (-1).
                    if ((cop > -1) && (x))
                    {
                        cnt.Ov("skip", Convert.ToString(cop));
                    }
                    else if ((x))
                    {
                        // Clear out skip from incoming url if we already did the skip
                        // This will break if the query only pushes the skip, though!
                        cnt.Ov("skip", statement.L() > -1 ? Convert.ToString(statement.L()) : "");
                    }

                    // For a projection without '*', key columns missing from the select list are
                    // added. For example, 'Name' with key 'ID' becomes 'Name,ID'. Navigation
                    // tables add only parent-linked keys (UUk.L) without a built parent URL, and
                    // only the others with one.
                    if (!Bn.yM(selectList) && (selectList.IndexOf('*') == -1))
                    {
                        // projection
                        for (int i = 0; i < keyColumns.TT(); i++)
                        {
                            keyColumn = keyColumns.gc(i);
                            columnName = UUk.d(keyColumn);
                            if (selectList.IndexOf(columnName) == -1
                                    && (!isNavigation || (!parentUrlBuilt && UUk.L(keyColumn)) || (parentUrlBuilt && !UUk.L(keyColumn))))
                            {
                                selectList = selectList + "," + columnName;
                            }
                        }
                    }

                    // An apply value turns off select and filter pushdown and counts as an expand
                    // for the result columns.
                    if (!Bn.yM(apply))
                    {
                        n = false;
                        con = false;
                        hasExpand = true;
                    }

                    // The search URL is sent as an 'id' URL with filtering off. If paging was on,
                    // 'top' and 'skip' are removed and paging ends.
                    if (useSearchUrl)
                    {
                        cnt.Ov("urltype", "id");
                        cnt.Ov("url", searchUrl);
                        con = false;
                        if (Q)
                        {
                            cnt.kQ("top");
                            cnt.kQ("skip");
                            Q = false;
                        }
                    }

                    // Select and filter are sent as empty values when their flags are off, not
                    // left out.
                    cnt.Ov("select", n ? selectList : "");
                    cnt.Ov("filter", con ? r.u() : "");
                    cnt.Ov("apply", apply);
                    // Ordering is pushed when H is on or an apply value exists.
                    cnt.Ov("orderby", (H) || (!Bn.yM(apply)) ? r.V() : "");

                    if (countMode.Equals("CountOnly"))
                    {
                        Q = false;
                    }

                    cnt.Ov("count", countMode);
                }

                // The col, D and h values apply only when no URL was chosen earlier. Otherwise the
                // TableHref logic below builds the URL.
                if (!hasUrl && !Bn.yM(col))
                {
                    cnt.Ov("tablehref", col);
                    cnt.Ov("url", D);
                    cnt.Ov("urltype", h);
                }
                else
                {
                    // For navigation tables without an apply value, the kind becomes EntitySet or
                    // Singleton. Under a non-single parent, tableHref is cut back to the parent
                    // path.
                    tableHref = table.TO("other:TableHref");
                    if ((isNavigation))
                    {
                        if (Bn.yM(cnt.kT("apply")))
                        {
                            if (Bn.xo(table.TO("other:TableKind"), "navigation_set"))
                            {
                                cnt.Ov("kind", "EntitySet");
                            }
                            else
                            {
                                cnt.Ov("kind", "Singleton");
                            }

                            if (!parentIsSingle)
                            {
                                if (!parentUrlBuilt)
                                {
                                    // the GET is to the collection the entity is nested in. Note the parent type for clarity
                                    hasExpand = !Bn.yM(r.M());
                                    cnt.Ov("expand", r.M());

                                    // 'pushonnavigation' is only set when there is no URL yet, or
                                    // when the URL already has '$expand='.
                                    if (!hasUrl || cnt.kT("url").Contains("$expand="))
                                    {
                                        V = tableHref.Substring(tableHref.LastIndexOf('/') + 1);
                                        cnt.Ov("pushonnavigation", V);
                                    }
                                }
                                else
                                {
                                    cnt.Ov("parentType", "navigation_set".Equals(table.TO("other:TableKind")) ? "EntitySet" : "Singleton");
                                }

                                // parent URL
                                tableHref = tableHref.Substring(0, tableHref.LastIndexOf('/'));
                            }
                        }
                        else
                        {
                            if (!Bn.yM(tableHref))
                            {
                                // With an apply value, the last TableHref segment still becomes V
                                // and tableHref becomes the parent path. For 'Orders/Items' that
                                // is V 'Items' and tableHref 'Orders'.
                                V = tableHref.Substring(tableHref.LastIndexOf('/') + 1);
                                tableHref = tableHref.Substring(0, tableHref.LastIndexOf("/"));
                            }
                        }
                    }
                    else
                    {
                        cnt.Ov("kind", table.TO("other:TableKind"));
                        hasExpand = !Bn.yM(r.M());
                        cnt.Ov("expand", r.M());
                    }

                    // this only occurs while using a navigation parent
                    if (Bn.yM(tableHref))
                    {
                        // With an empty TableHref, the href is the base URL joined with what Bn.yF
                        // gives for the table name.
                        tableHref = base.h + Bn.yF(tableName);
                    }

                    // Without a built parent URL, a still-'search' request is sent to the table
                    // href with urltype 'entityhref'.
                    if (!parentUrlBuilt)
                    {
                        if (cnt.kT("urltype").Equals("search"))
                        {
                            cnt.Ov("url", tableHref);
                            cnt.Ov("urltype", "entityhref");
                            cnt.Ov("tablename", tableName);
                            // just make sure it's a url.
                            if (!Bn.yM(entityUrl))
                            {
                                if (!(entityUrl.ToLower().StartsWith("http://") || entityUrl.ToLower().StartsWith("https://")))
                                {
                                    slashIndex = tableHref.LastIndexOf("/");
                                    if (slashIndex == tableHref.Length + 1)
                                    {
                                        tableHref = tableHref.Substring(0, tableHref.Length - 1);
                                        slashIndex = tableHref.LastIndexOf("/");
                                    }
                                    entityUrl = tableHref.Substring(0, slashIndex) + "/" + entityUrl;
                                }
                                cnt.Ov("url", entityUrl);
                            }
                        }

                        cnt.Ov("tablehref", tableHref);
                    }
                }

                // K must run before results arrive, because j receives the DateTime column list A
                // it fills.
                K(table);

                if (!Bn.yM(com))
                {
                    cnt.Ov("parenttype", com);
                }

                base.C(cnt);

                C(cnt, table);

                // Reflected filter values go into w before the result columns are built and before
                // any result reaches j.
                CollectReflectedValues(columns, "other:reflectvalue", statement.Tv(), w);
                resultColumns = C(columns, isNavigation, hasExpand);

                // Written again because y may have changed since the first write, through the
                // navigation check or TryBuildParentUrl.
                cnt.Ov("useidurl", y.ToString());

                // Hook called just before the request runs, so overrides see the finished cnt
                // values.
                s();

                // Results are processed one step behind through cJ, so one may still be held in
                // pendingResult when this returns.
                request.UI(new UcT(), cnt, this);

                // The held result is processed with isFinal true and then cleared, so a later C
                // does not see it again.
                ProcessResult(pendingResult, true);
                pendingResult = null;
                // In keepPaging mode a relative link is made absolute against the base URL. A
                // 'rabbithole=' chain is resolved part by part.
                if (keepPaging)
                {
                    if (!(Bn.yM(nextPage) || nextPage.StartsWith("http")))
                    {
                        if (nextPage.StartsWith("rabbithole="))
                        {
                            nextPage = ResolveRabbitHoleUrls(base.h, nextPage);
                        }
                        else
                        {
                            if (nextPage.Equals("cdataoffset"))
                            {
                                // The literal 'cdataoffset' becomes a count-prefixed offset token.
                                // With pageSize 1000 and cop 0 it becomes '1000|cdataoffset=1000',
                                // which the 'rows@next' parsing above reads back as resultCount
                                // 1000 and offset 1000.
                                nextPage = pageSize + "|cdataoffset=" + (cop + pageSize);
                            }
                            else
                            {
                                nextPage = ResolveUrl(base.h, nextPage);
                            }
                        }
                    }

                    // A Jk pager gets a 'cdataoffset=' token from nextOffset. Other providers are
                    // cast to Alx and get nextPage.
                    if ((object)pageProvider is Jk)
                    {
                        Jk pager = (Jk)pageProvider;
                        if (!pagingActive && !Bn.yM(nextPage) && (nextPage.StartsWith("rabbithole=")))
                        {
                            ResolveNextPageUrl();
                        }
                        (pager).Bz("cdataoffset=" + (nextOffset++));
                    }
                    else
                    {
                        ((Alx)pageProvider).Bz(nextPage);
                    }
                }
                else
                {
                    // Without keepPaging, the link of the page just read is handed back only under
                    // client paging.
                    if ((!Bn.yM(currentPage)) && (clientPaging))
                    {
                        if ((object)pageProvider is Jk)
                        {
                            Jk pager = (Jk)pageProvider;
                            if (!pagingActive && !Bn.yM(nextPage) && (nextPage.StartsWith("rabbithole=")))
                            {
                                ResolveNextPageUrl();
                            }
                            pager.Bz(currentPage);
                        }
                        else
                        {
                            ((Alx)pageProvider).Bz(currentPage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook called just before request.UI. Derived classes can override it to adjust the
        /// request.
        /// </summary>
        public virtual void s()
        {
        }

        /// <summary>
        /// Default paging switch, read from the 'UseClientSidePaging' setting with false as the
        /// fallback argument. Overrides can change what C stores in Q.
        /// </summary>
        protected internal virtual bool N()
        {
            bool useClientPaging = cnw.AR("UseClientSidePaging", false);
            return useClientPaging;
        }

        // If we're on an id request using an EntityHref, the nextLink needs to be a valid URL
        // If for some reason that EntityHref isn't there, do a search in place to get it
        private void ResolveNextPageUrl()
        {
            // We don't want to alter the session with whatever this returns (there should be no session changes as weare using entityhref urltype)
            while (!Bn.yM(nextPage))
            {
                // Each pass sends one page URL from a 'rabbithole=' chain. It stops when nothing
                // remains queued or the URL has '$expand='. If the run leaves nextPage empty, the
                // remaining chain is taken as the next link.
                string url = ApplyDirectUrl(nextPage);
                nextPage = "";
                if (Bn.yM(remainingPages))
                {
                    break;
                }
                if (url.Contains("$expand"))
                {
                    break;
                }
                I.UI(new UcT(), cnt, this);

                if (Bn.yM(nextPage))
                {
                    nextPage = remainingPages;
                }
            }
        }

        /// <summary>
        /// For 'rabbithole=a|b|c' the URL becomes 'a' and remainingPages 'rabbithole=b|c'. Without
        /// '|' the remaining chain is emptied. The 11 stripped characters are the 'rabbithole='
        /// prefix.
        /// </summary>
        private string ApplyDirectUrl(string url)
        {
            string result;
            if (url.StartsWith("rabbithole="))
            {
                if (url.IndexOf("|") > -1)
                {
                    url = url.Substring(11);

                    remainingPages = "rabbithole=" + url.Substring(url.IndexOf('|') + 1);
                    url = url.Substring(0, url.IndexOf('|'));
                }
                else
                {
                    url = url.Substring(11);
                    remainingPages = "";
                }
            }

            // A URL without '$expand=' drops the navigation keys and V, so they are not applied a
            // second time on top of the direct URL.
            if (!url.Contains("$expand="))
            {
                cnt.kQ("pushonnavigation");
                cnt.kQ("parentType");
                cnt.kQ("navigationType");
                V = "";
            }

            cnt.Ov("url", url);
            cnt.Ov("directurl", url);
            cnt.Ov("urltype", "direct");
            result = url;

            return result;
        }

        private void ExecuteAsStoredProcedure(Afc statement, string procedureName, AST[] columns)
        {
            Acm<string> names = new Acm<string>();
            Acm<string> values = new Acm<string>();

            foreach (AST columnItem in columns)
            {
                AST column = columnItem;
                if (Bn.xP(column.TO("other:reflectvalue"), false))
                {
                    // A value only comes from an '=' predicate, possibly nested under the OX
                    // logical operator. See FindFilterValue for the cases that throw.
                    string value = FindFilterValue((Agm)statement.Tv(), column.a());
                    if (value != null)
                    {
                        names.Add(column.a());
                        values.Add(value);
                    }
                }
            }

            // form a single EXECUTE statement from the collected promoted filters
            mSv arguments = new mSv();
            for (int i = 0; i < names.TT(); i++)
            {
                if (i > 0)
                {
                    arguments.SA(",");
                }
                // Single quotes in values are doubled. For example, Region with value O'Neil
                // becomes Region='O''Neil'.
                arguments.SA(names.gc(i)).SA("='").SA(values.gc(i).Replace("'", "''")).SA("'");
            }

            // Create an inner query
            AfA innerQuery = AfA.o("EXECUTE " + procedureName + " " + arguments.ToString());
            Tp results = null;
            try
            {
                // execute the query with this
                results = cnw.Uf().AU(new vS(cnw, new Avh(innerQuery, 1)), new Avc(), 0);
                // For each row, the argument values are written again before the result columns,
                // so every output row carries the inputs.
                while (results.YU())
                {
                    // first advance the result set, then set any param values
                    for (int i = 0; i < names.TT(); i++)
                    {
                        I.Be(names.gc(i), values.gc(i));
                    }

                    // Copy the results
                    foreach (AST resultColumn in results.Yc())
                    {
                        object cellValue = results.US(resultColumn.V());
                        I.Be(resultColumn.a(), cellValue == null ? null : Convert.ToString(cellValue));
                    }

                    I.Sm();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while running or reading is rethrown wrapped in Bh. The finally
                // block still calls YY on a results object that was obtained.
                throw new Bh(ex);
            }
            finally
            {
                if (results != null)
                {
                    results.YY();
                }
            }
        }

        ///
        /// <summary>
        /// Maps the navigation key columns and lists the collection columns of the result.
        /// </summary>
        /// <param name="result">
        /// - the result to set the mappings on. </param>
        /// <param name="columns">
        /// - the AST columns to iterate through </param>
        /// <param name="isNavigation">
        /// - whether the table is a navigation table. </param>
        ///
        private static void SetCollectionMappings(mQe result, AST[] columns, bool isNavigation)
        {
            mSv collections = new mSv();

            // Index counting starts from what kf returns for 'elementmap:path', so new pairs are
            // added after that position.
            int index = result.kf("elementmap:path");
            foreach (AST columnItem in columns)
            {
                AST column = columnItem;
                // For navigation tables, key columns with both an internal column name and a
                // parent entity set get a path/name pair at the same index.
                if (isNavigation && (column.Pw()))
                {
                    if (!Bn.yM(column.TO("other:internalcolumnname")) && 
                            !Bn.yM(column.TO("other:parententityset")))
                    {
                        result.UD("elementmap:path", column.TO("other:internalcolumnname"), index);
                        result.UD("elementmap:name", column.a(), index);
                        index++;
                    }
                }
                else if (Bn.xP(column.TO("other:iscollection"), false))
                {
                    // Collection columns are listed by internal name when one is set. For example,
                    // columns 'Tags' and 'Notes' give 'Tags,Notes'.
                    string name = column.a();

                    if (!Bn.yM(column.TO("other:internalcolumnname")))
                    {
                        name = column.TO("other:internalcolumnname");
                    }

                    collections.SA((collections.a() > 0 ? "," : "") + name);
                }

                // Column names containing '[' or ']' are passed with their original and
                // lower-cased forms under 'renamepath' and 'rename'.
                if (column.a().IndexOf('[') > -1 || (column.a().IndexOf(']') > -1))
                {
                    result.Ox("renamepath", column.a());
                    result.Ox("rename", column.a().ToLower());
                }
            }
            result.Ov("collections", collections.ToString());
        }

        /// <summary>
        /// Tries to build the parent URL from the filter. This happens only when UUk.u returns
        /// false for the columns. On success it restores y, stores the parent key values in w,
        /// sends the parent URL as both 'url' and 'tablehref' with urltype 'search', and returns
        /// true.
        /// </summary>
        private bool TryBuildParentUrl(mfk request, mQe result, AvI table, AST[] columns, Afc statement)
        {
            string tableHref = table.TO("other:TableHref");
            // The entity set is the last TableHref segment, for example 'Items' for
            // 'Orders/Items'.
            string entitySet = tableHref.Substring(tableHref.LastIndexOf('/') + 1);

            bool hasParentKeys = UUk.u(columns, (TI)cnw, statement, Bn.xP(table.TO("other:ParentIsSingle"), false));
            if (!hasParentKeys)
            {
                // y is held false while o builds the parent URL.
                bool useIdUrl = y;
                y = false;
                string parentUrl = o(statement.Tv(), table, W());
                if (!Bn.yM(parentUrl))
                {
                    CollectParentKeyValues(columns, w, statement.Tv());
                    y = useIdUrl;

                    cnt.Ov("url", parentUrl);
                    cnt.Ov("tablehref", parentUrl);
                    cnt.Ov("entityset", entitySet);
                    cnt.Ov("urltype", "search");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each parent-linked column (UUk.L) is given as 'parentid:' plus its internal column name,
        /// with the column name as value.
        /// </summary>
        private static void PromoteParentIds(AST[] columns, mQe result)
        {
            AST column;

            // we have a 'parentkind'
            foreach (AST columnItem in columns)
            {
                column = columnItem;
                if (UUk.L(column))
                {
                    // promote it
                    result.Ov("parentid:" + column.TO("other:internalcolumnname"), column.a());
                }
            }
        }

        /// <summary>
        /// Only key columns that are also parent-linked, and whose filter value is not reported
        /// empty by Bn.yM, are stored in values by column name.
        /// </summary>
        private static void CollectParentKeyValues(AST[] columns, mmc<string, string> values, Agg filter)
        {
            AST column;
            string value;

            foreach (AST columnItem in columns)
            {
                column = columnItem;
                if ((column.Pw()) && (UUk.L(column)))
                {
                    value = IT.oi(filter, column.a());
                    if (!Bn.yM(value))
                    {
                        values.W(column.a(), value);
                    }
                }
            }
        }

        /// <summary>
        /// Columns are skipped unless their attribute flag is true. With a null filter nothing is
        /// collected.
        /// </summary>
        private static void CollectReflectedValues(AST[] columns, string attribute, Agg filter, mmc<string, string> values)
        {
            AST column;
            string value;

            foreach (AST columnItem in columns)
            {
                column = columnItem;
                if (Bn.yM(column.TO(attribute)) || (!Bn.xP(column.TO(attribute), false)))
                {
                    continue;
                }

                if (filter != null)
                {
                    value = IT.oi(filter, column.a());
                    if (!Bn.yM(value))
                    {
                        values.W(column.a(), value);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when cny is not reported empty by Bn.yM. Only table columns whose type code
        /// H() is 6 and whose internal data type is 'Edm.DateTime' are added to A.
        /// </summary>
        protected internal virtual void K(AvI table)
        {
            if (!Bn.yM(cny))
            {
                Sn tableColumns = IT.u(I, table.s(), table.K(), table.E());
                for (int i = 0; i < tableColumns.P(); i++)
                {
                    AST column = tableColumns.u(i);
                    if ((column.H() == 6) && "Edm.DateTime".Equals(column.TO("other:internaldatatype")))
                    {
                        A.Add(column.a().ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// Processes the previously held result as not final and holds g in its place. The last
        /// result is therefore only processed when C finishes.
        /// </summary>
        public virtual void cJ(mQe g)
        {
            ProcessResult(pendingResult, false);
            pendingResult = g;
        }

        /// <summary>
        /// Handles one result. The first result may copy 'odata:count' to 'count' and may switch to
        /// keepPaging. Each later one gets its next-page link worked out and is passed to j with
        /// the shared paging state.
        /// </summary>
        private void ProcessResult(mQe result, bool isFinal)
        {
            mSU properties;
            mkw row;
            string nextPageLink;

            if (result == null)
            {
                return;
            }

            // Only the first result with Sg() true gets the count copy and the query's IT.oy
            // settings. An existing 'count' is never overwritten.
            if (firstResult && query != null && result.Sg())
            {
                properties = (mSU)result.ST();
                if (properties.ContainsKey((Object)"odata:count") && (!properties.ContainsKey("count")))
                {
                    properties.C("count", properties.K("odata:count"));
                }
                IT.oy(result, query.i().TS());
            }

            resultCount++;

            currentPage = nextPage;
            // A first result carrying 'meta:keeppaging' only sets keepPaging and nextPage. It is
            // not passed to j, and firstResult stays true.
            if (firstResult && (!Bn.yM(result.kT("meta:keeppaging"))))
            {
                keepPaging = true;
                nextPage = result.kT("meta:keeppaging");
            }
            else
            {
                // A new link is looked for only when none is known yet or a 'rabbithole=' chain is
                // still queued.
                if ((Bn.yM(nextPage) || !Bn.yM(remainingPages)) && result.Sg())
                {
                    row = (mkw)result.Sf();
                    if (S)
                    {
                        nextPage = UUk.o(result, cnt);
                    }
                    else if (result.ST().ContainsKey((Object)"meta:nextpage"))
                    {
                        nextPageLink = result.kT("meta:nextpage");

                        if (!(Bn.yM(remainingPages) || Bn.yM(nextPageLink)))
                        {
                            // A new link is put in front of the queued chain. Link 'p2' with
                            // remainingPages 'rabbithole=b|c' gives 'rabbithole=p2|b|c'.
                            nextPage = "rabbithole=" + (nextPageLink.StartsWith("rabbithole=") ? nextPageLink.Substring(11) : nextPageLink) + "|" + remainingPages.Substring(11);
                        }
                        else if (!Bn.yM(nextPageLink))
                        {
                            nextPage = nextPageLink;
                        }
                        else if (!Bn.yM(remainingPages))
                        {
                            nextPage = remainingPages;
                        }
                    }
                    else
                    {
                        if (!Bn.yM(remainingPages))
                        {
                            nextPage = remainingPages;
                        }
                    }

                    // Links that do not start with 'http' are resolved against the base URL,
                    // chains part by part.
                    if (!(Bn.yM(nextPage) || nextPage.StartsWith("http")))
                    {
                        if (nextPage.StartsWith("rabbithole="))
                        {
                            nextPage = ResolveRabbitHoleUrls(base.h, nextPage);
                        }
                        else
                        {
                            nextPage = ResolveUrl(base.h, nextPage);
                        }
                    }
                    currentPage = nextPage;
                }

                // With paging on, the page token handed on is an offset token, and nextOffset
                // moves forward by one per result.
                if (Q)
                {
                    currentPage = "cdataoffset=" + (nextOffset++);
                }

                this.j(result, isFinal, resultColumns, V, currentPage, resultCount, !clientPaging, topCount, w, A);
                firstResult = false;
            }
        }

        private string ResolveRabbitHoleUrls(string baseUrl, string pages)
        {
            // The first part still has the 'rabbithole=' prefix, which Substring(11) removes
            // before resolving.
            string[] parts = Bn.Om(pages, true, '|');
            parts[0] = parts[0].Substring(11);
            mSv builder = new mSv();
            foreach (string part in parts)
            {
                // Parts are joined again as 'rabbithole=' followed by '|'-separated resolved URLs.
                builder.SA(builder.a() > 0 ? "|" : "rabbithole=").SA(ResolveUrl(baseUrl, part));
            }

            // When builder.r finds no '|', the 11 passed to builder.L is the length of the
            // 'rabbithole=' prefix written in front of the single part.
            if (builder.r("|") == -1)
            {
                builder.L(0, 11, "");
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Joins a relative link to the base URL with one '/'. Links starting with 'http' (any
        /// case), or a null base, are returned unchanged.
        /// </summary>
        private static string ResolveUrl(string baseUrl, string url)
        {
            string result;
            if (url.ToLower().StartsWith("http") || baseUrl == null)
            {
                return url;
            }

            if (url.IndexOf('/') == 0)
            {
                url = url.Substring(1);
            }

            result = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + url;

            string servicePath = null;
            if (baseUrl.StartsWith("https"))
            {
                servicePath = baseUrl.Substring(8);
            }
            else
            {
                servicePath = baseUrl.Substring(7);
            }

            // The part after the host is the service path. For a base ending in host/svc/ and link
            // 'svc/People', the link starts with 'svc/', so the result is the base plus 'People'
            // rather than 'svc/svc/People'.
            if (servicePath.IndexOf('/') > -1 && servicePath.IndexOf('/') < servicePath.Length - 1)
            {
                servicePath = servicePath.Substring(servicePath.IndexOf('/') + 1);

                if (url.StartsWith(servicePath))
                {
                    // The service endpoint portion was already included, don't double encode
                    result = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + url.Substring(servicePath.Length);
                }
            }
            return result;
        }

        ///
        /// <summary>
        /// Returns the filter predicate value from the given IFilter if an EQ predicate matching the given name is found.
        /// </summary>
        /// <param name="filter">
        /// </param>
        /// <param name="name">
        /// </param>
        ///
        private static string FindFilterValue(Agm filter, string name)
        {
            string value;

            // A null filter gives null, which ExecuteAsStoredProcedure treats as no argument.
            if (filter == null)
            {
                return null;
            }

            value = null;
            if ((object)filter is AgT)
            {
                AgT logical = (AgT)filter;
                // Under OX, the left operand is searched first and the right only if the left
                // gives null. The CD operator throws, as its message states.
                if (logical.i() == ATf.OX)
                {
                    value = FindFilterValue(logical.L(), name);
                    if (value == null)
                    {
                        value = FindFilterValue(logical.K(), name);
                    }
                }
                else if (logical.i() == ATf.CD)
                {
                    throw UBQ.t("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.");
                }
            }
            else if ((object)filter is Agh)
            {
                Agh comparison = (Agh)filter;
                // A comparison matches when either side is a column reference (Agn) whose name
                // Bn.xo matches.
                bool matchesColumn = ((((object)comparison.W() is Agn) && Bn.xo(((Agn)comparison.W()).F(), name))) || 
                        ((((object)comparison.b() is Agn) && Bn.xo(((Agn)comparison.b()).F(), name)));
                if (matchesColumn)
                {
                    ABe op = comparison.H();
                    // A matched column with any operator other than ABe.JJ throws. The message
                    // names the operator through Agh.F.
                    if (op != ABe.JJ)
                    {
                        throw UBQ.t("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", Agh.F(op));
                    }
                    else
                    {
                        // The value is read from whichever side is an Afz literal, checking the
                        // right side first. If neither side is one, the result stays null.
                        if ((object)comparison.b() is Afz)
                        {
                            value = comparison.b().TR().F(null);
                        }
                        else if ((object)comparison.W() is Afz)
                        {
                            value = comparison.W().TR().F(null);
                        }
                    }
                }
            }

            return value;
        }
    }
}
