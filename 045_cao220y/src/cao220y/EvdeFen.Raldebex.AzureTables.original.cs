/*
 * Turns one table query into a set of request settings on base.q, runs the request, and pages
 * through the results. W reads the query from the context and resolves the table and its columns.
 * It either runs the table as a stored procedure, or it configures fff and writes url, urltype,
 * select, filter, top, skip, orderby, count and expand into base.q before calling context.IX with
 * this object as the callback. Pages come back through bt, which holds each page in pendingPage so
 * that the previous one goes to ProcessPage. After IX returns, W flushes the last held page.
 * ProcessPage works out the next link from page metadata and collects the links. W then hands
 * offset tokens or links to the page provider and queues the collected links. The paging fields
 * (nextLink, pendingNestedLink, currentPageToken, nextOffset, firstPage) are shared between W, bt,
 * ProcessPage and FollowNestedLinks.
 */
using System;
using System.Web;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq.Expressions;
using System.Management;
using System.Web.Security;
using System.Security.Cryptography;
namespace cao220y
{
    /// <summary>
    /// Paging state lives in instance fields. firstPage, keepPaging, lastNextLink and nextPageLinks
    /// are set only in their initializers and in ProcessPage, so W does not reset them between
    /// calls.
    /// </summary>
    internal class CuE : CuD, tGa, tzy
    {
        /// <summary>
        /// Number of pages passed to ProcessPage. W sets it to 0 and may then take it from the "N|"
        /// prefix of a rows@next token. It is handed to w and QueueNextPage.
        /// </summary>
        private int pageCount;
        /// <summary>
        /// Row limit from statement.P(). It holds only when l and fff.A() are true, the table is
        /// not a navigation, and P() is at least 0; otherwise it is 0, which means no limit.
        /// </summary>
        private int rowLimit;
        /// <summary>
        /// Next client-side offset token value: S + 1, incremented each time a "cdataoffset=" token
        /// is issued.
        /// </summary>
        private int nextOffset;
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string bz() 
        {
                string result = "";
                return result;
        }
        /// <summary>
        /// Runs k on the context first and then W, which does all the query work.
        /// </summary>
        public void bG(sns context) 
        {
                this.k(context);
                W(context);
        }
        /// <summary>
        /// Works in phases: it resolves table and columns, configures fff, and picks the entity
        /// kind and URL type. Next it settles paging (client offsets through DCv, or links through
        /// Dmz) and writes the query options. Then it issues the request through context.IX and
        /// finally pushes the next token or links to the page provider.
        /// </summary>
        public void W(sns context) 
        {
                // Kept in a field because ProcessPage reads query.R() when the first page arrives.
                query = (DiB)context.Us("query");
                DiQ statement = query.L();
                string tableName = statement.N();
                DWQ table = CuD.y(base.d, context, base.q, statement.Kl().M(), tableName, true);
                // When statement.Kl().M() is reported empty by tEv.Un, the table's own h() value
                // is passed in its place.
                DQi[] columns = tvk.A(context, statement.Kl().D(), tEv.Un(statement.Kl().M()) ? table.h() : statement.Kl().M(), tableName);
                // The stored-procedure route returns before fff is configured or any paging state
                // is touched.
                if (tEv.Au(table.cl("other:executeAsSP"), false))
                {
                        ExecuteAsStoredProcedure(statement, tableName, columns);
                        return;
                }
                // fff is created once and reused; every call below reconfigures it from base.d.
                if (fff == null)
                {
                        fff = new Cxp();
                }
                // FeedURL wins when set; the "url" setting is read only if fek is still reported
                // empty afterwards.
                if (!tEv.Un(base.q.UK("FeedURL")))
                {
                        fek = base.q.UK("FeedURL");
                }
                if (tEv.Un(fek))
                {
                        fek = base.q.UK("url");
                }
                // SupportsExpand defaults to true; when false, no expand setting is written for
                // non-navigation tables.
                bool supportsExpand = tEv.Au(base.d.sn("SupportsExpand"), true);
                ffn = base.d.jw("SupportsFormulas", ffn);
                A = base.d.jw("SupportsLike", A);
                fff.M(base.d.jw("UseGMT", false));
                // When convertdatetimetogmt is true, true is passed; otherwise ConvertToGMT
                // decides. For example, convertdatetimetogmt=false with ConvertToGMT=true passes
                // true.
                fff.o(base.d.jw("convertdatetimetogmt", false) ? base.d.jw("convertdatetimetogmt", false) : base.d.jw("ConvertToGMT", false));
                fff.N(this.C());
                fff.D(o());
                fff.C(L());
                fff.x(feq);
                fff.Z(ffn);
                fff.u(A);
                fff.k(t);
                fff.ll(base.d.jw("SupportsGetOnPKFilter", true));
                // ffi is switched on from x() only if it is not already true, so a value set
                // earlier on the instance is kept.
                if (!ffi)
                {
                        ffi = x();
                }
                bool isNavigation = false;
                string entitySet = null;
                // The entity set comes from the e field when set, otherwise from table.Y(). The
                // assignment inside the call also stores it in entitySet for fff.R below.
                if (tEv.Un(e))
                {
                        base.q.eG("entityset", entitySet = table.Y());
                }
                else
                {
                        base.q.eG("entityset", entitySet = e);
                }
                // Both navigation kinds turn off id URLs (fem), so the id column lookup below is
                // skipped for them.
                if (tEv.Ay(table.cl("other:TableKind"), "navigation_set") || tEv.Ay(table.cl("other:TableKind"), "navigation_single"))
                {
                        isNavigation = true;
                        fem = false;
                }
                fff.lg(table.cl("other:TableKind"));
                fff.i(base.d.sn("CollectionFilterMode"));
                fff.h(tvk.h(context, statement.Kl().D(), CuD.F(base.d, base.q, statement.Kl()), tableName));
                fff.v(string.Concat(this.D()));
                fff.S(Cut.W((tOu)base.d, fek));
                fff.Y(Cut.R((tOu)base.d, fek));
                base.q.eG("useidurl", string.Concat(fem));
                string entityKind = "Collection";
                bool parentIsSingle = false;
                // For non-navigation tables the kind is normalized. An empty kind becomes
                // EntitySet; EntitySet, Collection, Singleton and Entity pass through; any other
                // value, such as "Foo", becomes Singleton.
                if (!isNavigation)
                {
                        entityKind = table.cl("other:TableKind");
                        if (tEv.Un(entityKind))
                        {
                                entityKind = "EntitySet";
                        }
                        if (!"EntitySet".Equals(entityKind) && !"Collection".Equals(entityKind) && !"Singleton".Equals(entityKind) && !"Entity".Equals(entityKind))
                        {
                                entityKind = "Singleton";
                        }
                        base.q.eG("parentType", entityKind);
                }
                bool hasDirectUrl = false;
                bool parentUrlResolved = false;
                base.q.eG("urltype", "search");
                string idUrl = "";
                // The "id" value is looked up in the query's condition only when id URLs are
                // enabled.
                if (fem)
                {
                        idUrl = tvk.Jp(query.R().yG(), "id");
                }
                // A direct id URL addresses one record. ffi, ffh, l and O are cleared so that no
                // client paging, orderby, top or skip is applied.
                if (!tEv.Un(idUrl))
                {
                        base.q.eG("url", idUrl);
                        base.q.eG("urltype", "id");
                        hasDirectUrl = true;
                        ffi = false;
                        ffh = false;
                        l = false;
                        O = false;
                }
                else if (isNavigation)
                {
                        fff.q(true);
                        fff.B(table.cl("other:TableKind"));
                        entityKind = "navigation_set".Equals(table.cl("other:TableKind")) ? "Collection" : "Entity";
                        base.q.eG("navigationType", entityKind);
                        parentIsSingle = tEv.Au(table.cl("other:ParentIsSingle"), false);
                        // A parent that is not single is always treated as an EntitySet. A single
                        // parent becomes EntitySet for a collection navigation and Singleton for
                        // an entity navigation.
                        if (!parentIsSingle)
                        {
                                base.q.eG("parentType", "EntitySet");
                        }
                        else
                        {
                                base.q.eG("parentType", entityKind.Equals("Collection") ? "EntitySet" : "Singleton");
                        }
                        // When the parent URL can be built from the condition, both hasDirectUrl
                        // and parentUrlResolved become true and base.q already holds that URL.
                        hasDirectUrl = parentUrlResolved = TryUseParentUrl(context, base.q, table, columns, statement);
                        // Without a resolved parent URL on a multi-valued parent, fff gets the
                        // last TableHref segment after the final '/', and the parentid: settings
                        // are written.
                        if (!parentUrlResolved && !parentIsSingle)
                        {
                                string tableHref = table.cl("other:TableHref");
                                fff.T(Clm.F(tableHref, tableHref.LastIndexOf('/') + 1));
                                SetParentIds(columns, base.q);
                        }
                }
                // Paging stays on except in three cases. It is off for a plain table whose kind is
                // Entity or Singleton, for an unresolved navigation whose parent is single, and
                // for a resolved parent URL whose navigation kind is Entity. For example, a
                // non-navigation table of kind Singleton fails the first clause.
                bool keepsPaging = (parentUrlResolved || isNavigation || !entityKind.Equals("Entity") && !entityKind.Equals("Singleton"))
                        && (parentUrlResolved || !isNavigation || !tEv.Au(table.cl("other:ParentIsSingle"), false))
                        && (!parentUrlResolved || !entityKind.Equals("Entity") && !entityKind.Equals("Singleton"));
                // Clearing these four flags suppresses orderby, top and skip, and client-side
                // paging, for the rest of W.
                if (!keepsPaging)
                {
                        ffh = false;
                        l = false;
                        O = false;
                        ffi = false;
                }
                // fff receives the statement here, before keyUrl, countMode, apply, select, filter
                // and orderby are read from it below.
                fff.g(statement);
                SetCollectionColumns(base.q, columns, isNavigation);
                string keyUrl = fff.R(fek, entitySet, table.cl("other:TableHref"));
                string countMode = fff.F();
                // A CountOnly request turns off select (base.K), orderby, skip, top and client
                // paging. It also empties keyUrl so the key-URL route below cannot be taken.
                if (tEv.Ay(countMode, "CountOnly"))
                {
                        base.K = false;
                        ffh = false;
                        O = false;
                        l = false;
                        ffi = false;
                        if (!tEv.Un(keyUrl))
                        {
                                keyUrl = "";
                        }
                }
                // The provider's type picks the paging route: DCv gets "cdataoffset=" tokens, and
                // any other provider is cast to Dmz or DsQ and gets links.
                Dsv pageProvider = (Dsv)context.Us("pageprovider");
                pageCount = 0;
                rowLimit = l && fff.A() && !isNavigation && statement.P() > -1 ? statement.P() : 0;
                int pageSize = -1;
                string apply = fff.P();
                // The key URL is used only with no apply, filter enabled (n), a non-empty keyUrl,
                // no u override, and urltype still "search", which means no id or parent URL was
                // chosen.
                bool useKeyUrl = tEv.Un(apply) && this.n && !tEv.Un(keyUrl) && tEv.Un(this.u) && "search".Equals(base.q.UK("urltype"));
                // Client-side paging with a DCv provider is driven by offsets; usesOffsetPaging
                // makes ProcessPage and QueueNextPage stop relying on links.
                if (ffi && !useKeyUrl)
                {
                        pageSize = base.d.jV("PageSize", 1000);
                        S = 0;
                        if (pageProvider is DCv)
                        {
                                usesOffsetPaging = true;
                                // Without a rows@next token, the provider is only configured and
                                // seeded, and W returns without issuing the request. For example,
                                // PageSize 1000 with a limit of 50 sets the page size to 50. Only
                                // a call that carries rows@next reaches the code below.
                                if (tEv.Un(context.UV("rows@next")))
                                {
                                        int requestedRows = l && fff.A() && !isNavigation && statement.P() > -1 ? statement.P() : 0;
                                        if (requestedRows > 0 && requestedRows < pageSize)
                                        {
                                                pageSize = requestedRows;
                                        }
                                        ((DCv)pageProvider).A(false);
                                        ((DCv)pageProvider).v(pageSize);
                                        ((DCv)pageProvider).Xm("foo");
                                        return;
                                }
                                else
                                {
                                        // DCv.D returns the offset into S and writes the page size
                                        // into the one-element array.
                                        int[] pageSizeOut = new int[1];
                                        S = DCv.D(context.UV("rows@next"), pageSizeOut);
                                        pageSize = pageSizeOut[0];
                                        int requestedRows = l && fff.A() && !isNavigation && statement.P() > -1 ? statement.P() : 0;
                                        // When S is positive and the requested row count equals
                                        // the page size, W returns without requesting more. For
                                        // example, a limit of 50 with page size 50 stops here.
                                        if (S > 0 && requestedRows > 0 && requestedRows == pageSize)
                                        {
                                                return;
                                        }
                                }
                        }
                }
                // A link token for a non-DCv provider may start with a page count before '|'. It
                // is resumed either as a client offset or as a direct URL.
                if (!tEv.Un(context.UV("rows@next")) && !(pageProvider is DCv))
                {
                        string nextToken = context.UV("rows@next");
                        pageCount = 0;
                        // fel is set when a row limit applies to a resumed page.
                        if (rowLimit > 0)
                        {
                                fel = true;
                        }
                        // Tokens starting with "rabbithole=" or "cdataoffset=" carry no count
                        // prefix. In others, the text before the first '|' becomes pageCount
                        // through tEv.nM. For example, in "3|next" the count comes from "3".
                        if (!nextToken.StartsWith("rabbithole=") && !nextToken.StartsWith("cdataoffset=") && nextToken.IndexOf("|") > -1)
                        {
                                pageCount = tEv.nM(Clm.R(nextToken, 0, nextToken.IndexOf("|")));
                                nextToken = Clm.F(nextToken, nextToken.IndexOf("|") + 1);
                        }
                        // The offset follows the 12-character "cdataoffset=" prefix; every other
                        // token is applied as a direct URL.
                        if (nextToken.IndexOf("cdataoffset=") > -1)
                        {
                                S = tEv.AA(Clm.F(nextToken, 12), 0);
                        }
                        else
                        {
                                ApplyDirectUrl(nextToken);
                                hasDirectUrl = true;
                        }
                }
                // The first offset token issued after this request is S + 1; with S still -1 it is
                // 0.
                nextOffset = S + 1;
                Dji<DQi> keyColumns = new Dji<DQi>();
                // When id URLs are off, key columns other than EvdeFen.Id are collected into comma
                // lists with their types. For example, keys A and B give keynames "A,B". These
                // columns are also passed to F so they get added to select.
                if (!fem)
                {
                        Clx keyNames = new Clx();
                        Clx keyTypes = new Clx();
                        foreach (DQi column in columns)
                        {
                                string columnName = CuD.nk(column);
                                if (column.nc() && !columnName.Equals("EvdeFen.Id"))
                                {
                                        if (keyNames.k() > 0)
                                        {
                                                keyNames.mp(",");
                                                keyTypes.mp(",");
                                        }
                                        keyNames.mp(columnName);
                                        keyTypes.mp(CuD.E(column.q()));
                                        keyColumns.Add(column);
                                }
                        }
                        base.q.eG("useidurl", "false");
                        base.q.eG("keynames", keyNames.ToString());
                        base.q.eG("keytypes", keyTypes.ToString());
                }
                bool hasExpandOrApply = false;
                // Query options are written only when no direct URL was applied; resumed links
                // already carry their own options.
                if (tEv.Un(base.q.UK("directurl")))
                {
                        string select = fff.C();
                        if (rowLimit > 0 && l)
                        {
                                // top is the row limit, capped by J when J is positive and
                                // smaller. For example, rowLimit 500 with J 100 gives 100, and J 0
                                // gives 500.
                                base.q.eG("top", string.Concat(rowLimit > J && J > 0 ? J : rowLimit));
                                fel = true;
                        }
                        // A client page size is written after the row limit, so it replaces that
                        // top value when both apply.
                        if (pageSize > -1 && l)
                        {
                                base.q.eG("top", string.Concat(pageSize));
                        }
                        // skip uses S when an offset is known (0 or more). Otherwise it uses
                        // statement.x(), or an empty value when x() is -1 or below.
                        if (S > -1 && O)
                        {
                                base.q.eG("skip", string.Concat(S));
                        }
                        else if (O)
                        {
                                base.q.eG("skip", statement.x() > -1 ? statement.x().ToString() : "");
                        }
                        select = F(select, keyColumns, isNavigation, parentUrlResolved);
                        // With apply present, select and filter are switched off, and the request
                        // counts as having expand or apply when column mappings are built.
                        if (!tEv.Un(apply))
                        {
                                base.K = false;
                                this.n = false;
                                hasExpandOrApply = true;
                        }
                        // The key URL replaces the search: urltype becomes "id", the filter is
                        // dropped, and under client paging top and skip are removed again and ffi
                        // is cleared.
                        if (useKeyUrl)
                        {
                                base.q.eG("urltype", "id");
                                base.q.eG("url", keyUrl);
                                this.n = false;
                                if (ffi)
                                {
                                        base.q.UO("top");
                                        base.q.UO("skip");
                                        ffi = false;
                                }
                        }
                        // select and filter are written empty rather than removed when their flags
                        // are off.
                        base.q.eG("select", base.K ? select : "");
                        base.q.eG("filter", this.n ? fff.N() : "");
                        base.q.eG("apply", apply);
                        // orderby is written when ordering is enabled, or whenever apply is
                        // present.
                        base.q.eG("orderby", ffh || !tEv.Un(apply) ? fff.W() : "");
                        if (countMode.Equals("CountOnly"))
                        {
                                ffi = false;
                        }
                        base.q.eG("count", countMode);
                }
                // A preset ffg redirects the request to the u URL with urltype P, unless a direct,
                // id or parent URL was already chosen.
                if (!hasDirectUrl && !tEv.Un(ffg))
                {
                        base.q.eG("tablehref", ffg);
                        base.q.eG("url", this.u);
                        base.q.eG("urltype", P);
                }
                else 
                {
                        string tableHref = table.cl("other:TableHref");
                        if (isNavigation)
                        {
                                // Without apply, a navigation request records its kind as
                                // EntitySet or Singleton from TableKind.
                                if (tEv.Un(base.q.UK("apply")))
                                {
                                        if (tEv.Ay(table.cl("other:TableKind"), "navigation_set"))
                                        {
                                                base.q.eG("kind", "EntitySet");
                                        }
                                        else 
                                        {
                                                base.q.eG("kind", "Singleton");
                                        }
                                        if (!parentIsSingle)
                                        {
                                                // When the parent URL was not resolved, fff's expand
                                                // is written and the last TableHref segment is
                                                // recorded in ffl as pushonnavigation. The push
                                                // happens when no direct URL is in use or the URL
                                                // already contains "$expand=".
                                                if (!parentUrlResolved)
                                                {
                                                        hasExpandOrApply = !tEv.Un(fff.E());
                                                        base.q.eG("expand", fff.E());
                                                        if (!hasDirectUrl || base.q.UK("url").Contains("$expand="))
                                                        {
                                                                ffl = Clm.F(tableHref, tableHref.LastIndexOf('/') + 1);
                                                                base.q.eG("pushonnavigation", ffl);
                                                        }
                                                }
                                                else 
                                                {
                                                        base.q.eG("parentType", "navigation_set".Equals(table.cl("other:TableKind")) ? "EntitySet" : "Singleton");
                                                }
                                                // tableHref keeps only the part before its last '/',
                                                // the parent's path, for the entityhref URL below.
                                                tableHref = Clm.R(tableHref, 0, tableHref.LastIndexOf('/'));
                                        }
                                }
                                else 
                                {
                                        // With apply present, the navigation segment still goes
                                        // into ffl, and tableHref is cut to its parent path.
                                        if (!tEv.Un(tableHref))
                                        {
                                                ffl = Clm.F(tableHref, tableHref.LastIndexOf('/') + 1);
                                                tableHref = Clm.R(tableHref, 0, tableHref.LastIndexOf("/"));
                                        }
                                }
                        }
                        else 
                        {
                                // Non-navigation tables write their raw TableKind and, if expand
                                // is supported, fff's expand value.
                                base.q.eG("kind", table.cl("other:TableKind"));
                                if (supportsExpand)
                                {
                                        hasExpandOrApply = !tEv.Un(fff.E());
                                        base.q.eG("expand", fff.E());
                                }
                                else 
                                {
                                        hasExpandOrApply = false;
                                }
                        }
                        // Without a TableHref, the URL is built from fek followed by tEv.UU
                        // applied to the table name.
                        if (tEv.Un(tableHref))
                        {
                                tableHref = fek + tEv.UU(tableName);
                        }
                        // A resolved parent URL already set url and tablehref, so they are not
                        // overwritten here. A search URL is switched to the entity href.
                        if (!parentUrlResolved)
                        {
                                if (base.q.UK("urltype").Equals("search"))
                                {
                                        base.q.eG("url", tableHref);
                                        base.q.eG("urltype", "entityhref");
                                        base.q.eG("tablename", tableName);
                                }
                                base.q.eG("tablehref", tableHref);
                        }
                }
                // Collects the DateTime column names into ffk before the request; they are passed
                // to w for every page.
                g(table);
                if (!tEv.Un(M))
                {
                        base.q.eG("parenttype", M);
                }
                o(base.q);
                this.i(base.q, table);
                // Values of columns flagged other:reflectvalue are copied from the query condition
                // into I, which w receives with each page.
                CollectReflectedValues(columns, "other:reflectvalue", statement.yG(), I);
                // Column mappings depend on whether expand or apply is active; ProcessPage passes
                // them to w.
                columnMappings = this.C(columns, isNavigation, hasExpandOrApply);
                base.q.eG("useidurl", string.Concat(fem));
                B();
                // Issues the request with this object as the callback. Pages arrive through bt
                // while this call runs.
                context.IX((tGa)new CxW(), base.q, (tzy)this);
                // bt always holds back the most recent page, so the last one is processed here
                // with isLastPage true and then cleared.
                ProcessPage(pendingPage, true);
                pendingPage = null;
                // Set by a first page carrying meta:keeppaging. A relative nextLink is resolved
                // against fek, nested "rabbithole=" chains link by link.
                if (keepPaging)
                {
                        if (!tEv.Un(nextLink) && !nextLink.StartsWith("http"))
                        {
                                if (nextLink.StartsWith("rabbithole="))
                                {
                                        nextLink = ResolveNestedUrls(fek, nextLink);
                                }
                                else if (nextLink.Equals("cdataoffset"))
                                {
                                        // The bare "cdataoffset" marker becomes a count-prefixed
                                        // offset token. For example, pageSize 1000 with S 0 gives
                                        // "1000|cdataoffset=1000".
                                        nextLink = string.Concat(pageSize, "|cdataoffset=", S + pageSize);
                                }
                                else 
                                {
                                        nextLink = ResolveUrl(fek, nextLink);
                                }
                        }
                        // For a DCv provider, any nested links are fetched now, and then the next
                        // offset token is issued and nextOffset advanced.
                        if (pageProvider is DCv)
                        {
                                if (!tEv.Un(nextLink) && nextLink.StartsWith("rabbithole="))
                                {
                                        FollowNestedLinks();
                                }
                                ((DCv)pageProvider).Xm(string.Concat("cdataoffset=", nextOffset++));
                        }
                        else 
                        {
                                ((Dmz)pageProvider).Xm(nextLink);
                        }
                }
                else if (!tEv.Un(currentPageToken) && usesOffsetPaging)
                {
                        if (pageProvider is DCv)
                        {
                                if (!tEv.Un(nextLink) && nextLink.StartsWith("rabbithole="))
                                {
                                        FollowNestedLinks();
                                }
                                ((DCv)pageProvider).Xm(currentPageToken);
                        }
                        else 
                        {
                                ((Dmz)pageProvider).Xm(currentPageToken);
                        }
                }
                // Each distinct next link collected by ProcessPage is queued with the current page
                // count; QueueNextPage ignores them under offset paging.
                DsQ pages = (DsQ)context.Us("pageprovider");
                for (int index = 0; index < nextPageLinks.KO(); index++)
                {
                        QueueNextPage(pageCount, rowLimit, fej, nextPageLinks.Hl(index), !usesOffsetPaging, pages);
                }
        }
        /// <summary>
        /// Hook run by bt with fff.w before each page is held back; empty here.
        /// </summary>
        protected internal virtual void R(tQC columns, sQO page) 
        {
        }
        /// <summary>
        /// Hook run just before the request is issued; empty here.
        /// </summary>
        public virtual void B() 
        {
        }
        /// <summary>
        /// Client-side paging is on only when the UseClientSidePaging setting is true (default
        /// false).
        /// </summary>
        protected internal virtual bool x() 
        {
                bool useClientSidePaging = base.d.jw("UseClientSidePaging", false);
                return useClientSidePaging;
        }
        /// <summary>
        /// Appends key columns to a non-empty select that has no '*'. A column already found in
        /// select is skipped. For navigations, a resolved parent URL skips columns where CuD.Z is
        /// true, and an unresolved one skips those where it is false. For example, select "Name"
        /// with key Id gives "Name,Id".
        /// </summary>
        protected internal virtual string F(string select, Dji<DQi> keyColumns, bool isNavigation, bool parentUrlResolved) 
        {
                if (!tEv.Un(select) && select.IndexOf('*') == -1)
                {
                        Cll<DQi> enumerator = keyColumns.v();
                        try
                        {
                                while (enumerator.MoveNext())
                                {
                                        DQi column = enumerator.Current;
                                        string columnName = CuD.nk(column);
                                        bool skip;
                                        if (select.IndexOf(columnName) != -1)
                                        {
                                                skip = true;
                                        }
                                        else if (isNavigation)
                                        {
                                                skip = parentUrlResolved ? CuD.Z(column) : !CuD.Z(column);
                                        }
                                        else 
                                        {
                                                skip = false;
                                        }
                                        if (!skip)
                                        {
                                                select = string.Concat(select, ",", columnName);
                                        }
                                }
                        }
                        finally 
                        {
                                if (enumerator != null)
                                {
                                        ((IDisposable)enumerator).Dispose();
                                }
                        }
                }
                return select;
        }
        /// <summary>
        /// Fetches each segment of a nested link chain with a separate fej.IX request. It stops
        /// when the chain runs out, when the next pending link is empty, or when a segment contains
        /// "$expand".
        /// </summary>
        private void FollowNestedLinks() 
        {
                while (!tEv.Un(nextLink))
                {
                        string url = ApplyDirectUrl(nextLink);
                        nextLink = "";
                        if (tEv.Un(pendingNestedLink) || url.Contains("$expand"))
                        {
                                break;
                        }
                        fej.IX((tGa)new CxW(), base.q, (tzy)this);
                        // If the request produced no new next link, the loop continues with the
                        // pending rest of the chain.
                        if (tEv.Un(nextLink))
                        {
                                nextLink = pendingNestedLink;
                        }
                }
        }
        /// <summary>
        /// A "rabbithole=" chain is split at its first '|'. The first segment becomes the URL, and
        /// the remainder, prefixed again, is kept in pendingNestedLink. With no '|',
        /// pendingNestedLink is cleared. 11 is the length of "rabbithole=".
        /// </summary>
        private string ApplyDirectUrl(string url) 
        {
                if (url.StartsWith("rabbithole="))
                {
                        if (url.IndexOf("|") > -1)
                        {
                                url = Clm.F(url, 11);
                                pendingNestedLink = "rabbithole=" + Clm.F(url, url.IndexOf('|') + 1);
                                url = Clm.R(url, 0, url.IndexOf('|'));
                        }
                        else 
                        {
                                url = Clm.F(url, 11);
                                pendingNestedLink = "";
                        }
                }
                // When H is set and the URL has no "$expand=", the navigation push settings are
                // removed and ffl cleared, since the URL is fetched as is.
                if (!url.Contains("$expand=") && H)
                {
                        base.q.UO("pushonnavigation");
                        base.q.UO("parentType");
                        base.q.UO("navigationType");
                        ffl = "";
                }
                // The URL is written as both url and directurl, and urltype "direct" makes W skip
                // writing query options.
                base.q.eG("url", url);
                base.q.eG("directurl", url);
                base.q.eG("urltype", "direct");
                return url;
        }
        /// <summary>
        /// Parameters come from equality conditions on columns flagged other:reflectvalue, and
        /// columns without a matching condition are left out. Each value is quoted with single
        /// quotes doubled, so O'Neil becomes 'O''Neil'.
        /// </summary>
        private void ExecuteAsStoredProcedure(DiQ statement, string procedureName, DQi[] columns) 
        {
                Dji<string> parameterNames = new Dji<string>();
                Dji<string> parameterValues = new Dji<string>();
                foreach (DQi column in columns)
                {
                        if (tEv.Au(column.cl("other:reflectvalue"), false))
                        {
                                string value = FindParameterValue(statement.yG(), column.P());
                                if (value != null)
                                {
                                        parameterNames.Add(column.P());
                                        parameterValues.Add(value);
                                }
                        }
                }
                Clx parameters = new Clx();
                for (int index = 0; index < parameterNames.KO(); index++)
                {
                        if (index > 0)
                        {
                                parameters.mp(",");
                        }
                        parameters.mp(parameterNames.Hl(index)).mp("='").mp(parameterValues.Hl(index).Replace("'", "''")).mp("'");
                }
                DiB procedureQuery = DiB.P("EXECUTE " + procedureName + " " + parameters.ToString());
                try
                {
                        // Every result row is written as the input parameter values followed by
                        // every result column, with null values kept as null, and then committed
                        // through fej.af().
                        txy results = base.d.eX().ws(new tat(base.d, new DWn(procedureQuery, 1)), new DWa(), 0);
                        while (results.st())
                        {
                                for (int index = 0; index < parameterNames.KO(); index++)
                                {
                                        fej.sV(parameterNames.Hl(index), parameterValues.Hl(index));
                                }
                                foreach (DQi resultColumn in results.sm())
                                {
                                        object value = results.se(resultColumn.u());
                                        fej.sV(resultColumn.P(), value == null ? null : value.ToString());
                                }
                                fej.af();
                        }
                }
                catch (Exception ex)
                {
                        throw new tEt(ex);
                }
        }
        /// <summary>
        /// Builds a comma list of collection columns, using other:internalcolumnname when set; key
        /// columns are left out for navigations. Names containing '[' or ']' are also added to
        /// renamepath and, lowercased, to rename through ef.
        /// </summary>
        private static void SetCollectionColumns(sQO settings, DQi[] columns, bool isNavigation) 
        {
                Clx collections = new Clx();
                foreach (DQi column in columns)
                {
                        if (!isNavigation || !column.nc())
                        {
                                if (tEv.Au(column.cl("other:iscollection"), false))
                                {
                                        string name = column.P();
                                        if (!tEv.Un(column.cl("other:internalcolumnname")))
                                        {
                                                name = column.cl("other:internalcolumnname");
                                        }
                                        collections.mp((collections.k() > 0 ? "," : "") + name);
                                }
                        }
                        if (column.P().IndexOf('[') > -1 || column.P().IndexOf(']') > -1)
                        {
                                settings.ef("renamepath", column.P());
                                settings.ef("rename", column.P().ToLower());
                        }
                }
                settings.eG("collections", collections.ToString());
        }
        /// <summary>
        /// Tried only when CuD.N reports no parent keys. fem is cleared while the parent URL is
        /// built from the condition. On success the parent key values go into I, fem is restored,
        /// and the URL becomes both url and tablehref with urltype "search".
        /// </summary>
        private bool TryUseParentUrl(sns context, sQO settings, DWQ table, DQi[] columns, DiQ statement) 
        {
                string tableHref = table.cl("other:TableHref");
                string entitySet = Clm.F(tableHref, tableHref.LastIndexOf('/') + 1);
                bool hasParentKeys = CuD.N(columns, (tOu)base.d, statement, tEv.Au(table.cl("other:ParentIsSingle"), false));
                if (!hasParentKeys)
                {
                        bool useIdUrl = fem;
                        fem = false;
                        string parentUrl = ((CuD)this).A(statement.yG(), table, this.D());
                        if (!tEv.Un(parentUrl))
                        {
                                CollectParentKeyValues(columns, I, statement.yG());
                                fem = useIdUrl;
                                base.q.eG("url", parentUrl);
                                base.q.eG("tablehref", parentUrl);
                                base.q.eG("entityset", entitySet);
                                base.q.eG("urltype", "search");
                                ffj = true;
                                return true;
                        }
                }
                return false;
        }
        /// <summary>
        /// Maps each column for which CuD.Z holds to a "parentid:" setting named after its internal
        /// column name.
        /// </summary>
        private static void SetParentIds(DQi[] columns, sQO settings) 
        {
                foreach (DQi column in columns)
                {
                        if (CuD.Z(column))
                        {
                                settings.eG("parentid:" + column.cl("other:internalcolumnname"), column.P());
                        }
                }
        }
        /// <summary>
        /// Only key columns (nc()) for which CuD.Z holds and that have a non-empty value in the
        /// condition are copied into values.
        /// </summary>
        private static void CollectParentKeyValues(DQi[] columns, sxa<string, string> values, DaW row) 
        {
                foreach (DQi column in columns)
                {
                        if (column.nc() && CuD.Z(column))
                        {
                                string value = tvk.Jp(row, column.P());
                                if (!tEv.Un(value))
                                {
                                        values.W(column.P(), value);
                                }
                        }
                }
        }
        /// <summary>
        /// Columns whose flag setting is present and true are copied from the condition; a null row
        /// adds nothing.
        /// </summary>
        private static void CollectReflectedValues(DQi[] columns, string flagName, DaW row, sxa<string, string> values) 
        {
                foreach (DQi column in columns)
                {
                        if (!tEv.Un(column.cl(flagName)) && tEv.Au(column.cl(flagName), false))
                        {
                                if (row != null)
                                {
                                        string value = tvk.Jp(row, column.P());
                                        if (!tEv.Un(value))
                                        {
                                                values.W(column.P(), value);
                                        }
                                }
                        }
                }
        }
        /// <summary>
        /// Runs only when feq is set. Columns with type code 6 whose internal type is Edm.DateTime
        /// are recorded in ffk by lowercase name.
        /// </summary>
        protected internal virtual void g(DWQ table) 
        {
                if (!tEv.Un(feq))
                {
                        tQC columns = tvk.h(fej, table.P(), table.h(), table.Y());
                        for (int index = 0; index < columns.W(); index++)
                        {
                                DQi column = columns.P(index);
                                if (column.q() == 6 && "Edm.DateTime".Equals(column.cl("other:internaldatatype")))
                                {
                                        ffk.Add(column.P().ToLower());
                                }
                        }
                }
        }
        /// <summary>
        /// Holds back one page: the previous pending page is processed as not-last and the new one
        /// is kept, so W can mark the final page once IX returns.
        /// </summary>
        public virtual void bt(sQO page) 
        {
                this.R(fff.w, page);
                ProcessPage(pendingPage, false);
                pendingPage = page;
        }
        /// <summary>
        /// Null pages, such as the empty pending slot on the first bt call, are ignored.
        /// </summary>
        private void ProcessPage(sQO page, bool isLastPage) 
        {
                if (page == null)
                {
                        return;
                }
                // On the first page with data, odata:count is copied to count unless count already
                // exists, and tvk.JB is applied with query.R().Kz().
                if (firstPage && query != null && page.aX())
                {
                        szW values = (szW)page.ap();
                        if (values.ContainsKey("odata:count") && !values.ContainsKey("count"))
                        {
                                values.S("count", values.W("odata:count"));
                        }
                        tvk.JB(page, query.R().Kz());
                }
                pageCount++;
                // By default the token for this page is the link known before it; the branches
                // below may replace it.
                currentPageToken = nextLink;
                // A first page carrying meta:keeppaging only switches W to keepPaging mode. That
                // page is not passed to w, and firstPage stays true.
                if (firstPage && !tEv.Un(page.UK("meta:keeppaging")))
                {
                        keepPaging = true;
                        nextLink = page.UK("meta:keeppaging");
                }
                else 
                {
                        // A new next link is looked for only when none is known or a nested chain
                        // is still pending, and only if the page has data.
                        if ((tEv.Un(nextLink) || !tEv.Un(pendingNestedLink)) && page.aX())
                        {
                                // With X set, CuD.A derives the link from the page and settings
                                // instead of meta:nextpage.
                                if (X)
                                {
                                        nextLink = CuD.A(page, base.q);
                                }
                                else if (page.ap().ContainsKey("meta:nextpage"))
                                {
                                        string nextPage = page.UK("meta:nextpage");
                                        if (!tEv.Un(pendingNestedLink) && !tEv.Un(nextPage))
                                        {
                                                // A page link and a pending chain are merged into
                                                // one chain. The page link comes first, and the
                                                // "rabbithole=" prefix of both is dropped before the
                                                // single prefix is re-added.
                                                nextLink = "rabbithole=" + (nextPage.StartsWith("rabbithole=") ? Clm.F(nextPage, 11) : nextPage) + "|" + Clm.F(pendingNestedLink, 11);
                                        }
                                        else if (!tEv.Un(nextPage))
                                        {
                                                nextLink = nextPage;
                                        }
                                        else if (!tEv.Un(pendingNestedLink))
                                        {
                                                nextLink = pendingNestedLink;
                                        }
                                }
                                else if (!tEv.Un(pendingNestedLink))
                                {
                                        nextLink = pendingNestedLink;
                                }
                                // Relative links are resolved against fek; chains are resolved
                                // segment by segment.
                                if (!tEv.Un(nextLink) && !nextLink.StartsWith("http"))
                                {
                                        if (nextLink.StartsWith("rabbithole="))
                                        {
                                                nextLink = ResolveNestedUrls(fek, nextLink);
                                        }
                                        else 
                                        {
                                                nextLink = ResolveUrl(fek, nextLink);
                                        }
                                }
                                currentPageToken = nextLink;
                        }
                        // Under client paging the token is always the next offset, whatever link
                        // was found.
                        if (ffi)
                        {
                                currentPageToken = string.Concat("cdataoffset=", nextOffset++);
                        }
                        // A link equal to the previous one is not collected again, which stops
                        // repeated links from queuing duplicate pages.
                        if (!tEv.Un(nextLink) && !nextLink.Equals(lastNextLink))
                        {
                                nextPageLinks.Add(nextLink);
                        }
                        lastNextLink = nextLink;
                        // w gets a flag that is true for the first and the last page, along with
                        // the token, count, limit, reflected values and DateTime columns.
                        w(page, firstPage || isLastPage, columnMappings, ffl, currentPageToken, pageCount, !usesOffsetPaging, rowLimit, I, ffk);
                        firstPage = false;
                }
        }
        /// <summary>
        /// Splits the chain on '|', removes the 11-character prefix from the first part, and
        /// resolves each part. The parts are rejoined with '|' behind one "rabbithole=" prefix.
        /// When the result holds no '|', its first 11 characters are passed to result.i with an
        /// empty string.
        /// </summary>
        private string ResolveNestedUrls(string baseUrl, string links) 
        {
                string[] parts = tEv.tx(links, true, '|');
                parts[0] = parts[0].Substring(11);
                Clx result = new Clx();
                foreach (string part in parts)
                {
                        result.mp(result.k() > 0 ? "|" : "rabbithole=").mp(ResolveUrl(baseUrl, part));
                }
                if (result.x("|") == -1)
                {
                        result.i(0, 11, "");
                }
                return result.ToString();
        }
        /// <summary>
        /// Links that already start with http, in any case, or a null base are returned unchanged.
        /// A leading '/' on the link is dealt with first.
        /// </summary>
        private static string ResolveUrl(string baseUrl, string url) 
        {
                if (url.ToLower().StartsWith("http") || baseUrl == null)
                {
                        return url;
                }
                if (url.IndexOf('/') == 0)
                {
                        url = Clm.F(url, 1);
                }
                // If the link starts with the base's last segment, the base is cut back to its
                // folder so that segment is not repeated.
                string lastSegment = Clm.F(baseUrl, baseUrl.LastIndexOf("/") + 1);
                if (url.StartsWith(lastSegment))
                {
                        baseUrl = Clm.R(baseUrl, 0, baseUrl.LastIndexOf('/') + 1);
                }
                string resolved = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + url;
                string path = baseUrl.StartsWith("https") ? Clm.F(baseUrl, 8) : Clm.F(baseUrl, 7);
                if (path.IndexOf('/') > -1 && path.IndexOf('/') < path.Length - 1)
                {
                        path = Clm.F(path, path.IndexOf('/') + 1);
                        if (url.StartsWith(path))
                        {
                                resolved = (baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/") + Clm.F(url, path.Length);
                        }
                }
                return resolved;
        }
        /// <summary>
        /// Searches AND trees depth-first, left side first, for an equality on the column and
        /// returns its literal side. Null conditions and other node types give null, and OR throws.
        /// </summary>
        private static string FindParameterValue(DaB condition, string columnName) 
        {
                if (condition == null)
                {
                        return null;
                }
                string value = null;
                if (condition is Daz)
                {
                        Daz logical = (Daz)condition;
                        if (logical.W() == Dit.And)
                        {
                                value = FindParameterValue(logical.D(), columnName);
                                if (value == null)
                                {
                                        value = FindParameterValue(logical.E(), columnName);
                                }
                        }
                        else if (logical.W() == Dit.Or)
                        {
                                throw CRt.J("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
                        }
                }
                else if (condition is Dkt)
                {
                        Dkt comparison = (Dkt)condition;
                        bool refersToColumn = comparison.S() is Dka && tEv.Ay(((Dka)comparison.S()).k(), columnName) || comparison.W() is Dka && tEv.Ay(((Dka)comparison.W()).k(), columnName);
                        if (refersToColumn)
                        {
                                DOm comparisonOperator = comparison.B();
                                // A comparison on a procedure input column must use '='; any other
                                // operator throws with the operator's text.
                                if (comparisonOperator != DOm.Equal)
                                {
                                        throw CRt.J("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", new object[] { Dkt.S(comparisonOperator) });
                                }
                                if (comparison.W() is DBv)
                                {
                                        value = comparison.W().yd().E((string)null);
                                }
                                else if (comparison.S() is DBv)
                                {
                                        value = comparison.S().yd().E((string)null);
                                }
                        }
                }
                return value;
        }
        /// <summary>
        /// A positive limit is compared with the page count. Once pagesRead reaches it, nothing is
        /// queued. For example, limit 3 with pagesRead 2 queues "2|link", while pagesRead 3 does
        /// not. Links are queued only when useLinks is true and the link is not empty.
        /// </summary>
        private static void QueueNextPage(int pagesRead, int limit, sns context, string link, bool useLinks, DsQ pages) 
        {
                if (pagesRead > limit && limit > 0)
                {
                        return;
                }
                if (!(pagesRead >= limit && limit > 0) && !tEv.Un(link) && useLinks)
                {
                        pages.Xm(string.Concat(pagesRead, "|", link));
                }
        }
        /// <summary>
        /// Request builder shared by W and ProcessPage; created on first use in W.
        /// </summary>
        protected internal Cxp fff = null;
        /// <summary>
        /// With ffg set, these supply the url (u) and urltype (P) written in W; a non-empty u also
        /// blocks the key-URL route.
        /// </summary>
        protected internal string u = "";
        protected internal string P = "";
        protected internal string ffg = "";
        /// <summary>
        /// Entity set override; when empty, W takes the entity set from the table.
        /// </summary>
        protected internal string e = "";
        /// <summary>
        /// Written to base.q as "parenttype" when not empty.
        /// </summary>
        protected internal string M = "";
        /// <summary>
        /// Gate for orderby in W (ffh) and for writing top (l) and skip (O); W clears all three for
        /// id URLs, single entities and CountOnly.
        /// </summary>
        protected internal bool ffh = true;
        protected internal bool l = true;
        protected internal bool O = true;
        /// <summary>
        /// Gate for writing the filter, cleared when apply or a key URL is used.
        /// </summary>
        protected internal bool n = true;
        /// <summary>
        /// When set, ApplyDirectUrl removes navigation push settings for URLs without "$expand=".
        /// </summary>
        protected internal bool H = true;
        /// <summary>
        /// Upper bound on top when positive; 0 means no cap.
        /// </summary>
        protected internal int J = 0;
        /// <summary>
        /// When true, next links come from CuD.A instead of meta:nextpage.
        /// </summary>
        protected internal bool X = false;
        /// <summary>
        /// Client-side paging switch, from x() or set beforehand; it makes ProcessPage issue
        /// "cdataoffset=" tokens.
        /// </summary>
        protected internal bool ffi = false;
        protected internal bool ffj = false;
        /// <summary>
        /// Reflected and parent key values by column name, passed to w with each page.
        /// </summary>
        protected internal sxa<string, string> I = new sxa<string, string>();
        protected internal Dji<string> ffk = new Dji<string>();
        /// <summary>
        /// Navigation segment written as pushonnavigation; cleared by ApplyDirectUrl.
        /// </summary>
        protected internal string ffl = "";
        private sQO pendingPage = null;
        protected internal bool A = true;
        protected internal bool ffn = false;
        /// <summary>
        /// Current offset; -1 means none, so the skip falls back to statement.x().
        /// </summary>
        protected internal int S = -1;
        /// <summary>
        /// True until a page other than a keeppaging marker has been passed to w.
        /// </summary>
        private bool firstPage = true;
        private bool usesOffsetPaging = false;
        private bool keepPaging = false;
        private string nextLink = "";
        private string lastNextLink = "";
        private string currentPageToken = "";
        /// <summary>
        /// Rest of a "rabbithole=" chain still to be fetched; empty when none.
        /// </summary>
        private string pendingNestedLink = "";
        private sxa<string, string> columnMappings = new sxa<string, string>();
        private DiB query = null;
        /// <summary>
        /// Distinct next links collected by ProcessPage, queued at the end of W.
        /// </summary>
        private Dji<string> nextPageLinks = new Dji<string>();
    }
}
