/*
 * Runs one select statement against a SOAP search service and turns the returned rows into output
 * rows. Yq checks the statement, then builds or reuses a BRK selection kept in the statestore
 * under 'selectitem', and calls i. i loads the table metadata, fills the per-table field maps,
 * sets the request parameters, picks one of Bia, BoD, BoC or Boa, and passes it to X with this
 * object as the Gi callback. gc handles one source row at a time: it dispatches to the count,
 * custom value, join, simple or list handler. These handlers share `group` as the row being built;
 * writeValue places each value into it, and finishRow either calls base.q.Fx or queues the row in
 * deferredRows. Across rows, firstRowHandled, tableFieldCount and fieldl limit later top-level
 * rows to fields not written before.
 */
namespace dno220A
{
    using System;

    /// <summary>
    /// Holds the state of one query pass. firstRowHandled, rowEmitted and fieldl are only ever set
    /// or added to, and are never cleared in this class.
    /// </summary>
    class BRD : BMq, Wl, Gi
    {
        /// <summary>
        /// BRM read from or written to the statestore under 'selectitem' by Yq. Its members P, A,
        /// j, a, dle, dld and C keep the selection, table info, fields, join infos, both maps and
        /// the date fields, so later passes skip rebuilding them. When i runs without Yq having set
        /// it, it stays null and everything is rebuilt.
        /// </summary>
        private BRM tableCacheItem = null;
        // custom field definitions per table
        private UEM<string, UEM<string, BRE>> staticListMapCombined = new UEM<string, UEM<string, BRE>>();
        // search column definitions per table
        private UEM<string, UEM<string, BRE>> perListMap = new UEM<string, UEM<string, BRE>>();
        // output column names for each table.field
        private UEM<string, yXR<string>> columnAliases = new UEM<string, yXR<string>>();
        // date fields whose values are cut down to the date part
        private yXR<BRE> dateFields = new yXR<BRE>();
        /// <summary>
        /// Rows finished while queryDepth is nonzero; they are queued here instead of going to
        /// base.q.Fx, and b hands them out.
        /// </summary>
        private yXR<UHE> deferredRows = new yXR<UHE>();
        /// <summary>
        /// Column names that CR.E gives for "count" in Yq. CountOnly and InlineCount write their
        /// totals into these columns.
        /// </summary>
        private yXR<string> countColumns = new yXR<string>();
        // fields already returned
        private yXR<string> fieldl = new yXR<string>();
        /// <summary>
        /// One BRX per entry of validSearches, in the same order. They are either built by
        /// buildJoinInfo or taken from tableCacheItem.a.
        /// </summary>
        private yXR<BRX> joinSearchInfo = null;
        // used for assembling a row
        private UHE group = null;
        // the row we just handled
        private UHE localRow = null;
        /// <summary>
        /// Table info for the queried table from CR.q. Its 'other:' properties (listname,
        /// searchname, searchtype, namespaceuri, internalid, iscustomtable) decide which request is
        /// built.
        /// </summary>
        private ypq localSearchinfo = null;
        /// <summary>
        /// Join entries in the form 'child=prefix' from selectItem.G(). The array stays empty for
        /// non-join queries, and gc treats a nonempty array as a join query.
        /// </summary>
        private String[] validSearches = null;
        /// <summary>
        /// startRow sets this to the source row's Fe() cast to UGq. When group.Ft() is true, values
        /// for names this map already holds go through its P and b calls instead of group.tg.
        /// </summary>
        private UGq existingFieldNames = null;
        // page provider
        private yyC cnvFldConv = null;
        // the already fetched page
        private BiT page = null;

        // some information about the backend
        private string serviceVersion = "";
        /// <summary>
        /// Value of selectItem.N(). Only 'CountOnly' and 'InlineCount' are tested for. An unset
        /// value is one of the conditions for choosing Boa.
        /// </summary>
        private string countMode = "";
        /// <summary>
        /// Value of dhv.mc(Biy.jn). It is passed to BMq.X for date values and to BMq.Q for time
        /// values.
        /// </summary>
        private string propNumberFormat = "";
        /// <summary>
        /// Alias from the statement. The row handlers use it as the record name and as the key into
        /// staticListMapCombined and perListMap.
        /// </summary>
        private string tableAlias = null;
        /// <summary>
        /// Table name from localSearchinfo.K(). lookupForcedType uses the part up to its first '_'.
        /// </summary>
        private string tablePrefix = null;
        // we are pushing the lists
        private string pushListname = null;

        /// <summary>
        /// Zero for the top-level query. Any other value makes startRow use base.q.Fl(), makes
        /// finishRow queue rows, and makes every row render all of its fields.
        /// </summary>
        private int queryDepth = 0;
        /// <summary>
        /// Starts at 2013. i replaces it from the service version string when that string has at
        /// least four characters. It is passed through to pushCustomFields.
        /// </summary>
        private int serviceVersionInt = 2013;
        /// <summary>
        /// Field count of the previous row, from Fe().Count. A row with more fields than this is
        /// rendered in full again, even after the first row.
        /// </summary>
        private int tableFieldCount = 0;

        private int selectitemLimit = -1;
        private int selectitemCount = -1;

        /// <summary>
        /// Value of selectItem.d(). When true, writeValue writes names that have no alias, and
        /// pushListFields keeps map entries that had no value in a row.
        /// </summary>
        private bool selectitemValid = false;
        /// <summary>
        /// Set at the end of gc, so it is false only until the first row has been handled. The
        /// count fallback in i relies on this.
        /// </summary>
        private bool firstRowHandled = false;
        private bool viewingCustomTable = false;
        /// <summary>
        /// Set by every finishRow. processListRow checks this flag instead of firstRowHandled
        /// before rendering the base fields.
        /// </summary>
        private bool rowEmitted = false;

        /// <summary>
        /// Numbering of list rows. The counter goes back to 1 whenever findInternalId returns an id
        /// different from lastRecordId, so the entries of one record are numbered 1, 2, 3 and so
        /// on.
        /// </summary>
        private int listIdCounter = 1;
        private string lastRecordId = "";

        /// <summary>
        /// Returns a new empty string each time.
        /// </summary>
        public string gS()
        {
            string s = "";
            return s;
        }

        /// <summary>
        /// Entry point for a statement. It rejects anything but a select and reuses or builds the
        /// cached selection. It then settles the row limit and runs i at depth 0 for the
        /// statement's main table and alias.
        /// </summary>
        public void Yq(UJv request)
        {
            BMq.j(request);
            yii stmt = (yii)request.JH("query");

            // Any statement type other than Select raises error 500, with stmt.i() inserted into
            // the message.
            if (stmt.G() != yNW.Select)
            {
                throw BiU.A("500", "Unsupported request: {0}.", new object[] { stmt.i() });
            }

            ND con = (ND)request.JH("connection");

            BRK selectItem = null;
            yyZ stateStore = (yyZ)request.JH("statestore");
            tableCacheItem = (BRM)stateStore.tl("selectitem");

            // A BRM already in the statestore means an earlier pass built the selection; reusing
            // it skips all the CR metadata calls below.
            if (tableCacheItem != null)
            {
                selectItem = tableCacheItem.P;
            }
            else
            {

                tableCacheItem = new BRM();
                selectItem = tableCacheItem.P = new BRK();


                // With joins, the main table and every joined table each get a G entry and a j
                // entry, keyed by their own alias. Without joins, only the main table gets them.
                if (stmt.M().Ox())
                {
                    selectItem.G(stmt.M().pz().M(), CR.q((lM)request.JH("connection"), null, null, stmt.M().V(), true, true));

                    selectItem.j(stmt.M().pz().M(), CR.M(request, stmt.M().V()));

                    yRR<yoq> items = stmt.M().Ov().P();

                    try
                    {
                        while (items.MoveNext())
                        {
                            yoq item = items.Current;

                            selectItem.G(item.K().M(), CR.q((lM)request.JH("connection"), null, null, item.h(), true, true));

                            selectItem.j(item.K().M(), CR.M(request, item.h()));
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed in finally, so it is released even when a CR
                        // call inside the loop throws.
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }
                }
                else
                {

                    selectItem.G(stmt.M().pz().M(), CR.q((lM)request.JH("connection"), null, null, stmt.M().V(), true, true));

                    selectItem.j(stmt.M().pz().M(), CR.M(request, stmt.M().V()));
                }

                selectItem.K(con);
                selectItem.r(stmt.M());

                // The store happens only on the first pass; later passes that share this
                // statestore take the branch above instead.
                stateStore.mu("selectitem", tableCacheItem);
            }

            countColumns = CR.E("count", stmt.o());

            // A positive limit survives only when selectItem.s returns ypl.None. Any other result,
            // or an exception, sets the limit to 0.
            int limit = stmt.M().E();

            if (limit > 0)
            {
                try
                {
                    ypl ret = selectItem.s(stmt.M());

                    if (ret != ypl.None)
                    {
                        limit = 0;
                    }
                }
                catch (System.Exception)
                {
                    limit = 0;
                }
            }

            // Starts at depth 0 with no aggregate push. When 'rows@next' is set on the request, it
            // continues the paged search instead of starting a new one.
            this.i(request, stmt.o().V(), limit, stmt.M().Ox(), selectItem, 0, stmt.o().pz().M(), request.Jt("rows@next"), false);
        }

        /// <summary>
        /// Core of the query: loads metadata, builds the field maps, sets the request parameters
        /// through l.tg, chooses the request type and runs X with this object as Gi. For CountOnly,
        /// it writes a zero count when no row was handled. isJoin, depth, alias and continueCol
        /// pick the branches; pushAggregates only adds the 'pushexactnetsuiteaggregates' setting.
        /// </summary>
        public void i(UJv request, string tableName, int limit, bool isJoin, BRK selectItem, int depth, string alias, string continueCol, bool pushAggregates)
        {

            A(request);

            // Kept for initPaging, which calls its lu once a paged search has begun.
            cnvFldConv = (yyC)request.JH("pageprovider");

            yXN stateStore = (yXN)request.JH("statestore");

            // Null unless an earlier pass stored a BiT under 'pageobj'. The continue branch below
            // reads its R as the search id.
            page = (BiT)stateStore.tl("pageobj");

            if (pushAggregates)
            {
                l.tg("pushexactnetsuiteaggregates", "true");
            }

            G();

            tableAlias = alias;

            // columnAliases is taken from the selection only when a cached BRM exists. Otherwise
            // the empty map from the field initializer stays in place.
            if (tableCacheItem != null)
            {
                columnAliases = selectItem.Q();
            }

            selectitemValid = selectItem.d();
            queryDepth = depth;

            string soap = "";

            serviceVersion = BMq.ji(dhv);

            if (serviceVersion.Length >= 4)
            {
                serviceVersionInt = dno220A.ap.uI(UvU.C(serviceVersion, 0, 4));
            }

            // should we push fields or lists
            bool selectAllExpandedSubrecordFields = dhv.xk(Biy.Q, false);

            propNumberFormat = dhv.mc(Biy.jn);

            pushListname = "";

            // localSearchinfo is always looked up again through CR.q. It is written into
            // tableCacheItem.A only when the cache exists and A is still null.
            if (tableCacheItem != null && tableCacheItem.A != null)
            {
                localSearchinfo = CR.q((lM)request.JH("connection"), null, null, tableName, true, true);
            }
            else
            {
                if (tableCacheItem != null)
                {
                    tableCacheItem.A = localSearchinfo = CR.q((lM)request.JH("connection"), null, null, tableName, true, true);
                }
                else
                {
                    localSearchinfo = CR.q((lM)request.JH("connection"), null, null, tableName, true, true);
                }
            }

            // no limit when a list is pulled without joins
            if (!isJoin && !dno220A.ap.uW(localSearchinfo.pm("other:listname")))
            {
                limit = 0;
            }

            // From here on, tableName holds the name resolved by localSearchinfo rather than the
            // caller's name; tablePrefix keeps the same value.
            tableName = this.tablePrefix = localSearchinfo.K();

            // A table marked hidden raises error 500 with the table name in the message.
            if (localSearchinfo.A())
            {
                throw BiU.A("500", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { tableName });
            }

            viewingCustomTable = dno220A.ap.Ic(localSearchinfo.pm("other:iscustomtable"), false);

            bool bFirstQuery = false;

            // When UvU.T matches the Biy.dll setting with 'ListAndRetrieve', this counts as a
            // first query. That brings in list names, a 25-row default page and 'bodyfieldsonly'
            // false.
            if (!dno220A.ap.uW(dhv.mc(Biy.dll)))
            {
                string shortPath = dhv.mc(Biy.dll);
                if (UvU.T(shortPath, "ListAndRetrieve"))
                    bFirstQuery = true;
            }

            yHR[] fields = null;
            // Field metadata comes from CR.o. With a cache, it is fetched once and then kept in
            // tableCacheItem.j.
            if (tableCacheItem == null)
            {
                fields = CR.o(request, tableName);
            }
            else
            {
                if (tableCacheItem.j == null)
                {
                    fields = tableCacheItem.j = CR.o(request, tableName);
                }
                else
                {
                    fields = tableCacheItem.j;
                }
            }

            // Empty by default, so that gc treats the query as a non-join query.
            validSearches = new string[0];
            if (isJoin)
            {
                // A cache that already has join infos supplies them and both per-table maps. Only
                // the entry strings are read again from the selection.
                if (tableCacheItem != null && tableCacheItem.a != null)
                {
                    this.joinSearchInfo = tableCacheItem.a;
                    this.staticListMapCombined = tableCacheItem.dle;
                    perListMap = tableCacheItem.dld;
                    validSearches = selectItem.G();

                    l.tg("isjoin", "true");
                }
                else
                {
                    // Each entry reads 'child=prefix': the text before the first '=' names the
                    // child table, and the rest becomes the BRX's T, the key prefix of that join
                    // in source rows. For example, 'Customer=customerJoin' gives the child
                    // 'Customer' and the T 'customerJoin'. An entry without '=' makes Substring
                    // throw.
                    validSearches = selectItem.G();
                    this.joinSearchInfo = new yXR<BRX>();

                    for (int ix = 0; ix < validSearches.Length; ix++)
                    {
                        this.joinSearchInfo.Add(this.buildJoinInfo(base.q, validSearches[ix].Substring(0, validSearches[ix].IndexOf('=')), validSearches[ix].Substring(validSearches[ix].IndexOf('=') + 1)));
                    }

                    // table map, and lists we need
                    for (int ic = 0; ic < validSearches.Length; ic++)
                    {
                        UEM<string, BRE> simpleMapRow = new UEM<string, BRE>();
                        UEM<string, BRE> joinListMap = new UEM<string, BRE>();

                        string child = validSearches[ic].Substring(0, validSearches[ic].IndexOf('='));
                        l.tg("query:table", child);

                        // and process the metadata
                        yHR[] childFields = CR.o(request, dhw.o().ec(child).d());
                        buildCustomFieldMap(childFields, simpleMapRow);
                        this.staticListMapCombined.L(child.ToLower(), simpleMapRow);

                        this.buildSearchColumnMap(childFields, joinListMap);
                        perListMap.L(child.ToLower(), joinListMap);

                        if (tableCacheItem != null)
                        {
                            tableCacheItem.a = this.joinSearchInfo;
                            tableCacheItem.dle = staticListMapCombined;
                        }
                    }
                    tableCacheItem.dld = perListMap;

                    l.tg("isjoin", "true");
                }
            }
            else
            {
                // in this case we want to cache the maps of metadata for the field types
                if (tableCacheItem != null && tableCacheItem.dle != null)
                {

                    staticListMapCombined = tableCacheItem.dle;
                    perListMap = tableCacheItem.dld;
                }
                else
                {
                    // Without a cached map, both maps are built from the main table's fields and
                    // stored under the lower-cased alias. That key matches the rec value that gc
                    // passes to the row handlers.
                    UEM<string, BRE> simpleMap = new UEM<string, BRE>();
                    UEM<string, BRE> listMap = new UEM<string, BRE>();
                    buildCustomFieldMap(fields, simpleMap);
                    this.staticListMapCombined.L(alias.ToLower(), simpleMap);

                    this.buildSearchColumnMap(fields, listMap);
                    perListMap.L(alias.ToLower(), listMap);

                    if (tableCacheItem != null)
                    {
                        tableCacheItem.dle = staticListMapCombined;
                        tableCacheItem.dld = perListMap;
                    }
                }
            }

            l.tg("limit", "" + limit);

            // An explicit Biy.s setting wins. Otherwise first queries and list tables get pages of
            // 25 rows, and all other queries get 1000.
            if (!dno220A.ap.uW(dhv.mc(Biy.s)))
            {
                l.tg("pagesize", dhv.mc(Biy.s));
            }
            else
            {
                if (bFirstQuery || !dno220A.ap.uW(localSearchinfo.pm("other:listname")))
                    l.tg("pagesize", "" + 25);
                else
                    l.tg("pagesize", "" + 1000);
            }

            // A list table always forces first-query behaviour, so its list names are built and
            // its list name is passed as 'pushOnList'.
            if (!dno220A.ap.uW(localSearchinfo.pm("other:listname")))
            {
                pushListname = localSearchinfo.pm("other:listname");

                bFirstQuery = true;
                l.tg("pushOnList", pushListname);
            }

            string listnames = "";
            if (bFirstQuery)
            {
                // Built only from the main table's fields. When pushListname and isSearch are set,
                // that list's own three-part custom field list is left out.
                listnames = buildListNames(pushListname, selectAllExpandedSubrecordFields, fields);
            }
            l.tg("listnames", listnames);

            countMode = selectItem.N();

            // CountOnly replaces whatever page size was set above with 10.
            if (countMode.Equals("CountOnly"))
            {
                l.tg("pagesize", "10");
            }

            bool skipSearch = false;

            // continue an existing search with the next page
            if (!dno220A.ap.uW(continueCol))
            {
                // Continuing reuses the search id that initPaging saved in the page object;
                // continueCol is passed as the page index.
                string searchId = page.R;
                string searchIndex = continueCol;

                this.requestPage(searchId, searchIndex);
            }
            else
            {
                if (bFirstQuery && !countMode.Equals("CountOnly"))
                {
                    l.tg("bodyfieldsonly", "false");
                }

                // Bia is the default request. The checks below may replace it with BoD, BoC or
                // Boa, and a Boa without a matching record type reverts to Bia.
                Wl req = new Bia();
                string advsearch = dno220A.ap.Ia(localSearchinfo.pm("other:searchname"), "");

                // When the table name ends with '_' plus the list name, 'bodyfieldsonly' is set
                // false even outside a first query.
                if (!dno220A.ap.uW(pushListname) && tableName.EndsWith("_" + pushListname))
                {
                    l.tg("bodyfieldsonly", "false");
                }

                string recordType = tableName;
                string namespaceuri = dno220A.ap.Ia(localSearchinfo.pm("other:namespaceuri"), "");

                // Transaction and item advanced searches that have a search type get a fixed
                // namespace built from serviceVersion. GetAll switches to BoD, with the search
                // type as the record type. GetList on a custom table switches to BoC.
                if (!dno220A.ap.uW(advsearch))
                {
                    if (advsearch.Equals("TransactionSearchAdvanced") && !dno220A.ap.uW(localSearchinfo.pm("other:searchtype")))
                    {
                        namespaceuri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", serviceVersion);
                    }
                    else if (advsearch.Equals("ItemSearchAdvanced") && !dno220A.ap.uW(localSearchinfo.pm("other:searchtype")))
                    {
                        namespaceuri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", serviceVersion);
                    }
                    else if (advsearch.Equals("GetAll"))
                    {
                        recordType = dno220A.ap.Ia(localSearchinfo.pm("other:searchtype"), "");
                        req = new BoD();
                    }
                    else if (advsearch.Equals("GetList") && viewingCustomTable)
                    {
                        req = new BoC();
                    }
                }

                string joins = "";
                string filters = "";
                joins = selectItem.y();
                // Custom tables are always requested as CustomRecord, which overrides a record
                // type set by GetAll.
                if (viewingCustomTable)
                {
                    recordType = "CustomRecord";
                }

                bool joinSearch = dhv.xk(Biy.jU, false);

                // Join queries, or queries with the Biy.jU setting, take their filters from
                // selectItem.T(). Only the other path loads the date fields and may choose Boa.
                if (isJoin || joinSearch)
                {
                    filters = selectItem.T();
                }
                else
                {
                    if (tableCacheItem != null && tableCacheItem.C != null)
                    {
                        dateFields = tableCacheItem.C;
                    }
                    else
                    {
                        dateFields = collectDateFields(fields);
                        if (tableCacheItem != null)
                        {
                            tableCacheItem.C = dateFields;
                        }
                    }

                    // Boa is chosen only when selectItem.r() is set, the request is not already
                    // BoC, and there is neither a count mode nor a list name.
                    if (!dno220A.ap.uW(selectItem.r()) && !(req is BoC) && dno220A.ap.uW(countMode) && dno220A.ap.uW(pushListname))
                    {
                        req = new Boa();
                    }
                }

                string joinAttrSavedSearchId = "";
                // A 'savedsearchid' from the request becomes a platformSearch:savedSearchId
                // attribute on searchRecord, with its value passed through ap.Vg.
                if (!dno220A.ap.uW(request.Jt("savedsearchid")))
                {
                    joinAttrSavedSearchId = " platformSearch:savedSearchId=\"" + dno220A.ap.Vg(request.Jt("savedsearchid")) + "\"";
                }

                // Boa needs a baseRef. Custom tables use a CustomRecordRef with the table's
                // internal id as typeId. Other tables need an entry in the RecordType list that
                // matches the name; without one, the request falls back to Bia.
                if (req is Boa)
                {
                    string forceType = "";
                    string baseRef;
                    if (viewingCustomTable)
                    {
                        baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:CustomRecordRef\" internalId=\"" + dno220A.ap.Vg(selectItem.r()) + "\" typeId=\"" + dno220A.ap.Ia(localSearchinfo.pm("other:internalid"), "") + "\"/>";
                        l.tg("baseref", baseRef);
                    }
                    else
                    {
                        BND ct = BMq.C("RecordType", serviceVersion, false);

                        string cleanName = localSearchinfo.K();

                        if (!dno220A.ap.uW(pushListname))
                        {
                            cleanName = UvU.C(cleanName, 0, cleanName.IndexOf('_'));
                        }
                        if (ct != null && ct is BNX)
                        {
                            BNX cte = (BNX)ct;

                            // The first suffix for which ap.IO is true against the cleaned name
                            // becomes the forced type; the break stops the search at that point.
                            foreach (string suffix in cte.P)
                            {
                                if (dno220A.ap.IO(cleanName, suffix))
                                {
                                    forceType = suffix;
                                    break;
                                }
                            }
                        }

                        if (!dno220A.ap.uW(forceType))
                        {
                            baseRef = "<platformMsgs:baseRef xsi:type=\"platformCore:RecordRef\" internalId=\"" + dno220A.ap.Vg(selectItem.r()) + "\" type=\"" + (forceType) + "\"/>";
                            l.tg("baseref", baseRef);
                        }
                        else
                        {
                            req = new Bia();
                        }
                    }
                }

                // For Bia the body is a search element. Its six placeholders take, in order, the
                // service version, namespace, search name, saved-search attribute, joins and
                // filters.
                if (req is Bia)
                {
                    soap = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";
                    soap = string.Format(soap, serviceVersion, namespaceuri, advsearch, joinAttrSavedSearchId, joins, filters);

                    l.tg("query", soap);
                }
                else if (req is BoD)
                {
                    l.tg("recordtype", recordType);
                }
                else if (req is BoC && viewingCustomTable)
                {
                    l.tg("basereftype", "CustomizationRef");
                    l.tg("type", "customList");
                    l.tg("internalid", dno220A.ap.Ia(localSearchinfo.pm("other:internalid"), ""));
                    l.tg("scriptid", "");
                    l.tg("pushonlist", "customValueList");
                }

                // Two service errors, a missing record or a wrong transaction type, count as an
                // empty result and only set skipSearch. Every other To is thrown again.
                try
                {
                    this.X(req, request, l, (Gi)this);
                }
                catch (To to)
                {
                    string exceptionMsg = dno220A.ap.bd(to);
                    if (exceptionMsg.Contains("That record does not exist.") ||
                        exceptionMsg.Contains("Transaction type specified is incorrect."))
                    {
                        skipSearch = true;
                    }
                    else
                        throw to;
                }
            }

            // a count query that returned no rows still reports a count of zero
            if (!skipSearch && countMode.Equals("CountOnly"))
            {
                // firstRowHandled is still false only when gc never ran in this pass. In that case
                // one row carrying '0' in every count column is written.
                if (!firstRowHandled)
                {
                    // With no row started yet, a new group is taken from base.q.cz().
                    if (group == null)
                    {
                        group = base.q.cz();
                    }
                    CR.W(countColumns, "0", group);
                    this.finishRow();
                }
            }
        }

        /// <summary>
        /// Gives the type part used in the custom field prefix of list rows. An unset list name
        /// gives an empty string. Otherwise the result is 'item', except for itemList, expenseList
        /// and lineList: for those, an entry of the table's BNE whose L equals the list name and
        /// whose P has entries supplies the L of its first child. The loop does not stop, so a
        /// later match replaces an earlier one.
        /// </summary>
        private string lookupForcedType(string recordName)
        {
            if (dno220A.ap.uW(recordName))
            {
                return "";
            }

            string tableForcedType = "item";
            if (recordName.Equals("itemList") || recordName.Equals("expenseList") || recordName.Equals("lineList"))
            {
                BND bwr = this.i(UvU.C(tablePrefix, 0, tablePrefix.IndexOf('_')));
                BNE bnx = (BNE)bwr;
                for (int ix = 0; ix < bnx.R.E(); ix++)
                {
                    BND pik = bnx.R.K(ix);

                    if (recordName.Equals(pik.L) && (BNE)pik.P != null)
                    {
                        BNE bnw = (BNE)pik.P;
                        if (bnw.R.E() > 0)
                        {
                            tableForcedType = bnw.R.K(0).L;
                        }
                    }
                }
            }

            return tableForcedType;
        }

        /// <summary>
        /// Asks for a further page of an existing search. It passes the id and index as 'searchid'
        /// and 'pageindex', then runs X with a BiE and this object as Gi.
        /// </summary>
        private void requestPage(string xId, string p)
        {
            l.tg("searchid", xId);
            l.tg("pageindex", p);

            this.X(new BiE(), base.q, l, (Gi)this);
        }

        /// <summary>
        /// Wraps renderRow with the join infos between startRow and finishRow. firstRowHandled is
        /// passed as ex, so base fields are skipped on later rows that have not grown.
        /// </summary>
        private void processJoinRow(yXR<BRX> yy, string os, string rec, UHE b)
        {
            this.startRow(b);

            this.renderRow(b, 0, yy, os, rec, firstRowHandled);
            this.finishRow();
        }

        /// <summary>
        /// Same as processJoinRow but without join infos. rec is the table alias, which renderRow
        /// uses for the map lookups.
        /// </summary>
        private void processSimpleRow(string recId, string bn, UHE b)
        {
            this.startRow(b);

            this.renderRow(b, 0, null, recId, bn, firstRowHandled);
            this.finishRow();
        }

        /// <summary>
        /// Handles one row of a pushed list, emitting a row only when b.JS returns names for
        /// listname plus '_*'. Base fields go through renderRow, and each list value is written
        /// under its mapped name. Custom fields are pushed with the listname_forceType_ prefix, and
        /// also without a prefix when the base fields were not rendered. Dates are then rewritten,
        /// and a listid is added.
        /// </summary>
        private void processListRow(string listname, string indexin, string rec, UHE b)
        {
            string forceType = lookupForcedType(listname);

            string[] expandedsub = (b.JS(listname + "_*"));

            if (expandedsub.Length > 0)
            {
                this.startRow(b);

                UEM<string, BRE> simpleListDefn = staticListMapCombined.E(rec.ToLower());

                // Same rule as renderRow: all fields are rendered on nested queries, before any
                // row was emitted, or when this row has more fields than the last one.
                if (queryDepth != 0 || !rowEmitted || tableFieldCount < b.Fe().Count)
                {
                    UEM<string, BRE> simpleMapRow = staticListMapCombined.E(rec.ToLower());

                    this.renderRow(b, 0, null, indexin, rec, rowEmitted);

                    for (int child = 0; child < expandedsub.Length; child++)
                    {
                        // Only names whose Jq count is above zero are written, using their first
                        // value (index 0). A name that is a key in the custom field map is renamed
                        // to that entry's i.
                        if (b.Jq(expandedsub[child]) > 0)
                        {
                            string key = expandedsub[child];
                            string value = b.tY(key, 0);

                            if (simpleMapRow.ContainsKey(key))
                            {
                                key = simpleMapRow.E(key).i;
                            }

                            writeValue("", rec, key, expandedsub[child], value);
                        }
                    }
                }
                else
                {
                    if (!dno220A.ap.uW(listname))
                    {
                        this.pushCustomFields(serviceVersionInt, simpleListDefn, b, "", "", rec);
                    }
                }

                this.pushCustomFields(serviceVersionInt, simpleListDefn, b, listname + "_" + forceType + "_", "", rec);

                // Date values already in group are written again through UvU.C with length 10, as
                // the dateFields comment describes. A null result becomes an empty string.
                UGH<BRE> iter = dateFields.M();
                try
                {
                    while (iter.MoveNext())
                    {
                        BRE dumpMe = iter.Current;

                        string arrVal = group.JD(dumpMe.i);

                        if (!dno220A.ap.uW(arrVal))
                        {
                            this.writeValue("", rec, dumpMe.i, null, UvU.C(arrVal, 0, 10) ?? "");
                        }
                    }
                }
                finally
                {
                    if (iter != null)
                    {
                        ((IDisposable)iter).Dispose();
                    }
                }

                // number the list entries of each record
                string id = findInternalId(group, b);
                // Example: rows whose record ids are 7, 7 and 9 get listid 1, 2 and 1.
                if (!string.Equals(lastRecordId, id))
                {
                    lastRecordId = id;
                    listIdCounter = 1;
                }

                writeValue("", rec, "listid", null, "" + listIdCounter++);
                this.finishRow();
            }
        }

        /// <summary>
        /// Looks for a record id in a fixed order: 'internalid' in the assembled row, then in the
        /// raw row, then 'searchrow_internalid', then 'searchrow_internalid_internalid'. It returns
        /// null when none of them is found. In that case lastRecordId becomes null, and later rows
        /// without an id keep counting up.
        /// </summary>
        private static string findInternalId(UHE simplerow, UHE fullrow)
        {
            string id = null;
            if (simplerow.JD("internalid") != null)
            {
                id = simplerow.JD("internalid");
            }

            if (id == null)
            {
                id = fullrow.JD("internalid");
            }

            if (id == null)
            {
                id = fullrow.JD("searchrow_internalid");
            }

            if (id == null)
            {
                id = fullrow.JD("searchrow_internalid_internalid");
            }

            return id;
        }

        /// <summary>
        /// Writes the four customValueList_customValue fields as value, valueId, isInactive and
        /// abbreviation. This happens only on nested queries or before the first row was handled;
        /// later top-level rows are finished without these values.
        /// </summary>
        private void processCustomValueRow(string listname, UHE b)
        {
            this.startRow(b);

            if (queryDepth != 0 || !firstRowHandled)
            {
                writeValue("", listname, "value", "customValueList_customValue_value", b.JD("customValueList_customValue_value"));
                writeValue("", listname, "valueId", "customValueList_customValue_valueId", b.JD("customValueList_customValue_valueId"));
                writeValue("", listname, "isInactive", "customValueList_customValue_isInactive", b.JD("customValueList_customValue_isInactive"));
                writeValue("", listname, "abbreviation", "customValueList_customValue_abbreviation", b.JD("customValueList_customValue_abbreviation"));
            }

            this.finishRow();

        }

        /// <summary>
        /// Fills group with one row in this order: plain fields, then searchRow_ fields and ids,
        /// then list and custom fields for the main table (s null) or for each join, then the
        /// inline count and the shortened dates. Plain fields are skipped when ex is true at depth
        /// 0, unless the row has more fields than the previous one.
        /// </summary>
        private void renderRow(UHE b, int index, yXR<BRX> s, string os, string rec, bool ex)
        {
            if (queryDepth != 0 || !ex || tableFieldCount < b.Fe().Count)
            {
                string[] simpleArgs = null;

                // On the top-level query, once a row has been seen, fullFieldFixup drops the names
                // that earlier rows already delivered.
                if (tableFieldCount == 0 || queryDepth != 0)
                {
                    simpleArgs = b.JS("*");
                }
                else
                {
                    simpleArgs = fullFieldFixup(b.JS("*"));
                }
                for (int ix = 0; ix < simpleArgs.Length; ix++)
                {
                    // Names containing a '.' are not written in this loop.
                    if (simpleArgs[ix].IndexOf('.') > -1)
                    {
                        continue;
                    }

                    string arvl = dno220A.ap.uz(simpleArgs[ix]);

                    // Only single-valued entries (Jq equal to 1) are copied here; entries with
                    // several values are not written by this loop.
                    if (b.Jq(arvl) == 1)
                    {
                        string val = b.JD(arvl);
                        string key = arvl;

                        // Every '_searchvalue' in the name is removed, so 'email_searchvalue'
                        // becomes 'email'.
                        if (key.Contains("_searchvalue"))
                        {
                            key = key.Replace("_searchvalue", "");
                        }

                        // Without joins, values go through writeValue and its aliases. With joins
                        // they are set on group directly, or routed through existingFieldNames
                        // when group.Ft() is true and that map already holds the original name.
                        if (s == null)
                        {
                            writeValue("", rec, key, simpleArgs[ix], val);
                        }
                        else
                        {
                            if (group.Ft())
                            {
                                if (existingFieldNames.ContainsKey(simpleArgs[ix]))
                                {
                                    existingFieldNames.P((object)key, existingFieldNames.b(simpleArgs[ix]));
                                }
                                else
                                {
                                    group.tg(key, val);
                                }
                            }
                            else
                            {
                                group.tg(key, val);
                            }
                        }
                    }
                }

                // Each searchRow_ entry is written under UvU.K(fn, 10); 'searchRow_' is ten
                // characters long.
                simpleArgs = b.JS("searchRow_*");

                for (int ix = 0; ix < simpleArgs.Length; ix++)
                {
                    string fn = simpleArgs[ix];
                    string fnm = UvU.K(fn, 10);
                    string fv = b.JD(fn);
                    writeValue("", rec, fnm, simpleArgs[ix], fv);
                }

                // The nested internalid and externalid search values are written as plain
                // 'internalid' and 'externalid' when ap.uW is false for them.
                if (!dno220A.ap.uW(b.JD("internalid_searchvalue_internalid")))
                {
                    writeValue("", rec, "internalid", "internalid_searchvalue_internalid", b.JD("internalid_searchvalue_internalid"));
                }
                if (!dno220A.ap.uW(b.JD("externalid_searchvalue_externalid")))
                {
                    writeValue("", rec, "externalid", "externalid_searchvalue_externalid", b.JD("externalid_searchvalue_externalid"));
                }
            }

            // Main-table list fields follow the first-row rule, but custom fields are pushed for
            // every row.
            if (s == null)
            {
                if (!ex || queryDepth != 0 || tableFieldCount < b.Fe().Count)
                {
                    this.pushListFields(b, rec, index, "", "", false);
                }

                this.pushCustomFields(serviceVersionInt, this.staticListMapCombined.E(rec.ToLower()), b, "", "", rec);
            }
            else
            {
                string searchrowid = null;
                UGH<BRX> items = s.M();
                try
                {
                    while (items.MoveNext())
                    {
                        BRX item = items.Current;

                        // joins on transaction or item searches must match the record type
                        if (!item.q.Equals(rec) && (item.F.Equals("TransactionSearchAdvanced") || item.F.Equals("ItemSearchAdvanced")))
                        {
                            // The join's T plus '_type_searchvalue' carries the row's record type.
                            // A join whose search type n differs, or a row without that value, is
                            // skipped. Other joins see whatever searchrowid an earlier join set
                            // during this loop.
                            searchrowid = b.JD(item.T + "_type_searchvalue");

                            if (searchrowid == null || !item.n.Equals(searchrowid))
                            {
                                continue;
                            }
                        }

                        // A matched record type forces output even on later rows. Otherwise the
                        // first-row, depth and growth rule decides.
                        if (searchrowid != null || !firstRowHandled || queryDepth != 0 || tableFieldCount < b.Fe().Count)
                        {
                            this.pushListFields(b, item.q, index, item.T + "_", item.q + ".", searchrowid != null);
                        }

                        // Join custom fields use the map stored under the child name: T plus '_'
                        // prefixes the source names, and q plus '.' prefixes the written names.
                        this.pushCustomFields(serviceVersionInt, this.staticListMapCombined.E(item.q.ToLower()), b, item.T + "_", item.q + ".", item.q);

                        if (searchrowid != null || !firstRowHandled || queryDepth != 0)
                        {
                            // The join's internal id and every group name starting with T plus '_'
                            // are written under P plus '.', with any trailing '_searchvalue'
                            // removed. With T 'customerJoin', 'customerJoin_email_searchvalue' is
                            // written as 'email' for record q.
                            if (group.Jq(item.T + "_internalid_internalid") == 1)
                            {
                                this.writeValue(item.P + ".", item.q, "internalid", item.T + "_internalid_internalid", group.JD(item.T + "_internalid_internalid"), searchrowid != null, false);
                            }

                            string[] matchlist = group.JS(item.T + "_*");

                            for (int ix = 0; ix < matchlist.Length; ix++)
                            {
                                string fnm = matchlist[ix].Substring(item.T.Length + 1);

                                if (fnm.EndsWith("_searchvalue"))
                                {
                                    fnm = UvU.C(fnm, 0, fnm.LastIndexOf("_searchvalue"));
                                }

                                this.writeValue(item.P + ".", item.q, fnm, matchlist[ix], group.JD(matchlist[ix]), searchrowid != null, false);
                            }
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }

            // InlineCount copies the row's 'totalrecords' into every count column.
            if (countMode.Equals("InlineCount"))
            {
                CR.W(countColumns, b.JD("totalrecords"), group);
            }

            UGH<BRE> xit = dateFields.M();
            try
            {
                while (xit.MoveNext())
                {
                    BRE dumpMe = xit.Current;
                    string arrVal = group.JD(dumpMe.i);

                    if (!dno220A.ap.uW(arrVal))
                    {
                        this.writeValue("", rec, dumpMe.i, null, UvU.C(arrVal, 0, 10));
                    }
                }
            }
            finally
            {
                if (xit != null)
                {
                    ((IDisposable)xit).Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the shared page object at most once per search. That happens only when none
        /// exists, the query is not CountOnly, the request has no 'rows@next' and the row carries a
        /// 'searchid'. dls is read from 'totalpages' through ap.Iu with -1 as its second argument.
        /// The object is stored under 'pageobj', and cnvFldConv.lu("2") is called.
        /// </summary>
        private void initPaging(UHE simpleRow)
        {
            yXN stateStore;

            if (page == null && !"CountOnly".Equals(countMode) && base.q.Jt("rows@next") == null && !dno220A.ap.uW(simpleRow.JD("searchid")))
            {
                page = new BiT();

                page.dls = dno220A.ap.Iu(simpleRow.JD("totalpages"), -1);
                page.R = simpleRow.JD("searchid");

                stateStore = (yXN)base.q.JH("statestore");
                stateStore.mu("pageobj", page);

                cnvFldConv.lu("2");
            }
        }

        /// <summary>
        /// Writes the search column values of table os: each perListMap key is looked up in b as
        /// prefix plus key, at position index. Codes 5 and 17, marked as date and time above, are
        /// converted with propNumberFormat. A key with no value in this row is passed to
        /// curAggregateListMap.h at depth 0, unless an alias names the column or selectitemValid is
        /// set.
        /// </summary>
        private void pushListFields(UHE b, string os, int index, string prefix, string ourPrefix, bool ex)
        {
            UEM<string, BRE> curAggregateListMap = perListMap.E(os.ToLower());
            UGi lola = curAggregateListMap.d();

            while (lola.Fq())
            {
                string key = (string)lola.FD();
                BRE tval = curAggregateListMap.E(key);
                if (b.Jq(prefix + key) > index)
                {
                    string val = b.tY(prefix + key, index);

                    int type = tval.E;
                    // date column
                    if (type == 5 && !dno220A.ap.uW(val))
                    {
                        val = BMq.X(propNumberFormat, val);
                    }

                    // time column
                    if (type == 17 && !dno220A.ap.uW(val))
                    {
                        val = BMq.Q(propNumberFormat, val);
                    }
                    this.writeValue(ourPrefix, os, tval.i, prefix + key, val, ex, false);
                }
                else
                {
                    if (queryDepth == 0 && !columnAliases.ContainsKey(os + "." + tval.i.ToLower()) && !selectitemValid)
                    {
                        curAggregateListMap.h(key);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the row's custom field entries by index. It finds each field in the map by script
        /// id first and internal id second, then writes its value, internal id, external id and
        /// type id. Multiple-select values are gathered as quoted CSV across consecutive entries
        /// and written when a new field starts or at the end.
        /// </summary>
        private void pushCustomFields(int version, UEM<string, BRE> validatedAggregateList, UHE b, string os, string ourPrefix, string rec)
        {
            string custName = os + "customfieldlist_customfield_internalid";
            string scriptidName = os + "customfieldlist_customfield_scriptid";

            Uvf valueIds = new Uvf();
            Uvf externalIds = new Uvf();
            Uvf typeIds = new Uvf();
            Uvf valueNames = new Uvf();

            BRE matchInfo = null;

            string scriptId = "";
            string match = "";
            int arsz = b.Jq(custName);

            for (int ix = 0; ix < arsz; ix++)
            {
                string uistr1 = b.tY(custName, ix);
                string uistr2 = b.tY(scriptidName, ix);

                if (!dno220A.ap.uW(uistr1))
                {
                    if (valueNames.b() > 0)
                    {
                        // a new custom field starts, push the collected multiple select values
                        pushMultiSelectValues(ourPrefix, matchInfo, valueIds, externalIds, typeIds, valueNames, rec);

                        valueNames.b(0);
                        valueIds.b(0);
                        externalIds.b(0);
                        typeIds.b(0);
                    }
                }

                // An empty internal id or script id keeps the previous one, so follow-up entries
                // of a multiple-select field stay with the field that began them.
                match = !dno220A.ap.uW(uistr1) ? uistr1.ToLower() : match;
                scriptId = !dno220A.ap.uW(uistr2) ? uistr2.ToLower() : scriptId;

                if (validatedAggregateList.ContainsKey(scriptId) || validatedAggregateList.ContainsKey(match))
                {
                    if (!dno220A.ap.uW(scriptId) && validatedAggregateList.ContainsKey(scriptId))
                    {
                        matchInfo = validatedAggregateList.E(scriptId);
                    }
                    else if (!dno220A.ap.uW(match))
                    {
                        matchInfo = validatedAggregateList.E(match);
                    }

                    BRE origR = null;

                    // This lookup uses the raw id, while buildCustomFieldMap stores lower-cased
                    // keys.
                    if (!dno220A.ap.uW(uistr2) && validatedAggregateList.ContainsKey(uistr2))
                    {
                        origR = validatedAggregateList.E(uistr2);
                    }
                    else if (!dno220A.ap.uW(uistr1))
                    {
                        origR = validatedAggregateList.E(uistr1);
                    }

                    // An entry seen before any field has matched is skipped.
                    if (matchInfo == null)
                    {
                        continue;
                    }

                    string fieldName = matchInfo.i;

                    if (matchInfo.A.Equals("_multipleSelect"))
                    {
                        appendCsv(valueNames, b.tY(os + "customfieldlist_customfield_value_name", ix), true);
                        appendCsv(valueIds, b.tY(os + "customfieldlist_customfield_value_internalid", ix), false);
                        appendCsv(externalIds, b.tY(os + "customfieldlist_customfield_value_externalid", ix), false);
                        appendCsv(typeIds, b.tY(os + "customfieldlist_customfield_value_typeid", ix), false);
                    }
                    else if (origR != null)
                    {
                        // The value prefers searchvalue, then value_name, then value. Dates and
                        // times are converted as in pushListFields. The _internalid, _externalid
                        // and _typeid parts are read from value_ first and from searchvalue_ when
                        // that read gives null.
                        string valstr = b.tY(os + "customfieldlist_customfield_value", ix);
                        if (!dno220A.ap.uW(b.tY(os + "customfieldlist_customfield_searchvalue", ix)))
                        {
                            valstr = b.tY(os + "customfieldlist_customfield_searchvalue", ix);
                        }
                        else if (!dno220A.ap.uW(b.tY(os + "customfieldlist_customfield_value_name", ix)))
                        {
                            valstr = b.tY(os + "customfieldlist_customfield_value_name", ix);
                        }

                        if (origR.A.Equals("_date") && !dno220A.ap.uW(valstr))
                        {
                            valstr = BMq.X(propNumberFormat, valstr);
                        }
                        else if (origR.A.Equals("_timeOfDay") && !dno220A.ap.uW(valstr))
                        {
                            valstr = BMq.Q(propNumberFormat, valstr);
                        }

                        this.writeValue(ourPrefix, rec, fieldName, null, valstr, false, true);


                        // A field name ending in '_' is shortened through UvU.C before the
                        // suffixes are added.
                        if (fieldName.LastIndexOf('_') == fieldName.Length - 1)
                        {
                            fieldName = UvU.C(fieldName, 0, fieldName.Length - 1);
                        }

                        string tarr = b.tY(os + "customfieldlist_customfield_value_internalid", ix);
                        if (tarr == null)
                        {
                            tarr = b.tY(os + "customfieldlist_customfield_searchvalue_internalid", ix);
                        }
                        this.writeValue(ourPrefix, rec, fieldName + "_internalid", null, tarr, false, true);

                        tarr = b.tY(os + "customfieldlist_customfield_value_externalid", ix);
                        if (tarr == null)
                        {
                            tarr = b.tY(os + "customfieldlist_customfield_searchvalue_externalid", ix);
                        }
                        this.writeValue(ourPrefix, rec, fieldName + "_externalid", null, tarr, false, true);

                        tarr = b.tY(os + "customfieldlist_customfield_value_typeid", ix);
                        if (tarr == null)
                        {
                            tarr = b.tY(os + "customfieldlist_customfield_searchvalue_typeid", ix);
                        }
                        this.writeValue(ourPrefix, rec, fieldName + "_typeid", null, tarr, false, true);
                    }
                }
            }

            // Multiple-select values still pending are written after the loop. When
            // value_internalid has more entries than the field list, the extras are appended
            // first: with 2 field entries and 4 value ids, entries 2 and 3 are added.
            if (valueNames.b() > 0)
            {
                if (arsz < b.Jq(os + "customfieldlist_customfield_value_internalid"))
                {
                    int endOfList = b.Jq(os + "customfieldlist_customfield_value_internalid");

                    for (int ix = arsz; ix < endOfList; ix++)
                    {
                        appendCsv(valueNames, b.tY(os + "customfieldlist_customfield_value_name", ix), true);
                        appendCsv(valueIds, b.tY(os + "customfieldlist_customfield_value_internalid", ix), false);
                        appendCsv(externalIds, b.tY(os + "customfieldlist_customfield_value_externalid", ix), false);
                        appendCsv(typeIds, b.tY(os + "customfieldlist_customfield_value_typeid", ix), false);
                    }
                }
                this.pushMultiSelectValues(ourPrefix, matchInfo, valueIds, externalIds, typeIds, valueNames, rec);

                valueNames.b(0);
                valueIds.b(0);
                externalIds.b(0);
                typeIds.b(0);
            }
        }

        /// <summary>
        /// Appends s as a double-quoted item, preceded by a comma when Qa.b() is above zero. A null
        /// s becomes an empty item. With Qh set, inner quotes are doubled, so a"b becomes "a""b".
        /// </summary>
        private static void appendCsv(Uvf Qa, string s, bool Qh)
        {
            if (s == null)
                s = "";

            if (Qa.b() > 0)
                Qa.cw(",");

            // escape double quotes
            if (Qh)
                s = s.Replace("\"", "\"\"");

            s = "\"" + s + "\"";
            Qa.cw(s);
        }

        /// <summary>
        /// Writes one gathered multiple-select field: the names go under the field's own name, and
        /// the ids under _internalids, _externalids and _typeids, after the trailing-'_' check.
        /// </summary>
        private void pushMultiSelectValues(string ourPrefix, BRE matchInfo, Uvf valueIds, Uvf externalIds, Uvf typeIds, Uvf valueNames, string rawRecord)
        {
            string rec = matchInfo.i;

            this.writeValue(ourPrefix, rawRecord, rec, null, valueNames.ToString());
            if (rec.LastIndexOf('_') == rec.Length - 1)
            {
                rec = UvU.C(rec, 0, rec.Length - 1);
            }

            this.writeValue(ourPrefix, rawRecord, rec + "_internalids", null, valueIds.ToString());
            this.writeValue(ourPrefix, rawRecord, rec + "_externalids", null, externalIds.ToString());
            this.writeValue(ourPrefix, rawRecord, rec + "_typeids", null, typeIds.ToString());
        }

        /// <summary>
        /// Shorthand for the full writeValue with searchwascount and custom both false.
        /// </summary>
        private void writeValue(string prior, string query, string key, string origKey, string prepend)
        {
            this.writeValue(prior, query, key, origKey, prepend, false, false);
        }

        /// <summary>
        /// Lower-cases key and origKey, then looks up query.key in columnAliases; 'Customer' with
        /// 'Email' is looked up as 'Customer.email'. Aliased values go to every alias. Unaliased
        /// values are written under prior plus key only when selectitemValid is set, or when they
        /// are custom. When group.Ft() is true and origKey is in existingFieldNames, non-custom
        /// values go through that map unless searchwascount is set.
        /// </summary>
        private void writeValue(string prior, string query, string key, string origKey, string prepend, bool searchwascount, bool custom)
        {
            key = key.ToLower();

            if (!dno220A.ap.uW(origKey))
            {
                origKey = origKey.ToLower();
            }

            if (columnAliases.ContainsKey(query + "." + key))
            {
                yXR<string> multipleAttrs = columnAliases.E(query + "." + key);
                for (int ix = 0; ix < multipleAttrs.pu(); ix++)
                {
                    if (group.Ft())
                    {
                        if (!searchwascount && !dno220A.ap.uW(origKey) && existingFieldNames.ContainsKey(origKey))
                        {
                            if (custom)
                            {
                                group.tg(multipleAttrs.ek(ix), prepend);
                            }
                            else
                            {
                                existingFieldNames.P((object)multipleAttrs.ek(ix).ToLower(), existingFieldNames.b(origKey));
                            }
                        }
                        else
                        {
                            group.tg(multipleAttrs.ek(ix), prepend);
                        }
                    }
                    else
                    {
                        // When group.Ft() is false, the alias is passed through ap.uz before it is
                        // set.
                        group.tg(dno220A.ap.uz(multipleAttrs.ek(ix)), prepend);
                    }
                }
            }
            else
            {
                if (selectitemValid)
                {
                    if (group.Ft())
                    {
                        if (!searchwascount && !dno220A.ap.uW(origKey) && existingFieldNames.ContainsKey(origKey))
                        {
                            if (custom)
                            {
                                group.tg((prior + key).ToLower(), prepend);
                            }
                            else
                            {
                                existingFieldNames.P((object)(prior + key).ToLower(), existingFieldNames.b(origKey));
                            }
                        }
                        else
                        {
                            group.tg(prior + key, prepend);
                        }
                    }
                    else
                    {
                        group.tg(dno220A.ap.uz(prior + key), prepend);
                    }
                }
                else
                {
                    // Without an alias and without a valid selection, only custom values are
                    // written.
                    if (custom)
                    {
                        group.tg(dno220A.ap.uz(prior + key), prepend);
                    }
                }
            }
        }

        // map of custom field definitions, keyed by script id, original script id and internal id
        private void buildCustomFieldMap(yHR[] qb, UEM<string, BRE> cid)
        {

            // Only fields whose 'other:iscustom' reads true are taken, and only when the script id
            // or the original script id is set and not yet a key. The definition is then added
            // under the script id, the original script id and the internal id.
            foreach (yHR qh in qb)
            {
                if (dno220A.ap.Ic(qh.pm("other:iscustom"), false))
                {
                    string ab = dno220A.ap.Ia(qh.pm("other:scriptid"), "").ToLower();
                    string gc = dno220A.ap.Ia(qh.pm("other:origscriptid"), "").ToLower();

                    if (!((dno220A.ap.uW(ab) || cid.ContainsKey(ab)) && (dno220A.ap.uW(gc) || cid.ContainsKey(gc))))
                    {
                        BRE xa = new BRE();
                        xa.i = qh.y();
                        // When the internal column name has a '.' and the field name has an '_',
                        // the name is shortened through UvU.C at its last '_'.
                        if (qh.pm("other:internalcolumnname").IndexOf('.') > -1 && xa.i.IndexOf('_') > -1)
                        {
                            string gj = xa.i;
                            xa.i = UvU.C(gj, 0, gj.LastIndexOf('_'));
                        }

                        xa.A = dno220A.ap.Ia(qh.pm("other:internaltype"), "");
                        // E keeps the type code from N(); the row code treats 5 as date and 17 as
                        // time.
                        xa.E = qh.N();

                        cid.L(dno220A.ap.Ia(qh.pm("other:scriptid"), "").ToLower(), xa);
                        if (!dno220A.ap.uW(qh.pm("other:origscriptid")))
                        {
                            cid.L(dno220A.ap.Ia(qh.pm("other:origscriptid"), "").ToLower(), xa);
                        }

                        if (!dno220A.ap.uW(qh.pm("other:internalid")))
                        {
                            cid.L(dno220A.ap.Ia(qh.pm("other:internalid"), "").ToLower(), xa);
                        }
                    }
                }
            }
        }

        // map of the search columns of a table
        private void buildSearchColumnMap(yHR[] qb, UEM<string, BRE> cid)
        {

            foreach (yHR qh in qb)
            {

                string searchName = qh.pm("other:internalcolumnname");
                if (!dno220A.ap.uW(searchName))
                {
                    // The lower-cased column name has each ',' and '.' turned into '_', so
                    // 'Email,x' becomes 'email_x'.
                    searchName = searchName.ToLower().Replace(',', '_').Replace('.', '_');
                }

                string searchCol = dno220A.ap.Ia(qh.pm("other:searchcolumn"), "");
                bool isCustom = dno220A.ap.Ic(qh.pm("other:iscustom"), false);

                string newN = searchName;
                string isS = "";

                // isS is taken only when the name's first '_' is neither its first nor its last
                // character.
                if (!dno220A.ap.uW(searchName) && searchName.IndexOf('_') > 0 && searchName.IndexOf('_') < searchName.Length - 1)
                {
                    isS = UvU.K(searchName, searchName.IndexOf('_') + 1);
                }

                // A column name that differs from the lower-cased field name becomes the key
                // itself.
                if (!dno220A.ap.uW(searchName) && !searchName.Equals(qh.y().ToLower()))
                {
                    BRE noose = new BRE();

                    noose.i = qh.y();
                    noose.A = dno220A.ap.Ia(qh.pm("other:internaltype"), "");
                    noose.E = qh.N();

                    cid.L(searchName, noose);
                }
                else if (!(isCustom || dno220A.ap.uW(searchCol) || UvU.T(newN, searchCol) || (!UvU.T(isS, "internalid") && !isS.Equals(""))))
                {
                    BRE noose = new BRE();

                    noose.i = qh.y();
                    noose.A = dno220A.ap.Ia(qh.pm("other:internaltype"), "");
                    noose.E = qh.N();

                    cid.L(searchCol + "_searchvalue" + (isS.Equals("") ? "" : ("_" + isS)), noose);
                }
            }
        }

        // list of the standard date fields of a table
        private static yXR<BRE> collectDateFields(yHR[] qb)
        {
            yXR<BRE> results = new yXR<BRE>();

            foreach (yHR qh in qb)
            {
                BRE def = new BRE();
                bool isCustom = dno220A.ap.Ic(qh.pm("other:iscustom"), false);
                int isList = qh.N();

                // Only non-custom fields whose N() is 5 are collected.
                if (isList == 5 && !isCustom)
                {
                    def.i = qh.y();
                    def.A = dno220A.ap.Ia(qh.pm("other:internaltype"), "");
                    def.E = isList;
                    results.Add(def);
                }
            }

            return results;
        }

        /// <summary>
        /// Joins the internal column names of aggregate fields with commas, turning each ',' into
        /// '_'. 'customFieldList' itself is skipped. With isSearch set, a name that starts with
        /// tableName, ends with customFieldList and splits into three parts through ap.TK is
        /// skipped too. For example, 'itemList' and 'addressbookList,addressbook' give
        /// 'itemList,addressbookList_addressbook'.
        /// </summary>
        private static string buildListNames(string tableName, bool isSearch, yHR[] qb)
        {
            string listFields = "";

            foreach (yHR qh in qb)
            {
                if ("aggregate".Equals((qh).pm("other:internaltype")))
                {
                    string arrr = dno220A.ap.Ia((qh).pm("other:internalcolumnname"), "");

                    if (arrr.Equals("customFieldList"))
                    {
                        continue;
                    }

                    if (!dno220A.ap.uW(tableName) && isSearch && arrr.StartsWith(tableName) && arrr.EndsWith("customFieldList") && dno220A.ap.TK(arrr, ',').Length == 3)
                    {
                        continue;
                    }

                    if (listFields.Length > 0)
                    {
                        listFields += ",";
                    }

                    listFields += arrr.Replace(",", "_");
                }
            }

            return listFields;
        }

        private BRX buildJoinInfo(UJv request, string cid, string con)
        {
            string servTab = dhw.o().ec(cid).d();
            ypq simpleK = CR.q((lM)request.JH("connection"), null, null, servTab, true, true);

            BRX joinSearchInfo = new BRX();
            joinSearchInfo.P = simpleK.K();
            joinSearchInfo.I = dno220A.ap.uz(simpleK.K());

            string suffixlessSk = joinSearchInfo.I;

            if (joinSearchInfo.I.LastIndexOf('_') == joinSearchInfo.I.Length - 1)
            {
                joinSearchInfo.I = UvU.C(suffixlessSk, 0, joinSearchInfo.I.Length - 1);
            }

            joinSearchInfo.T = con;
            joinSearchInfo.F = dno220A.ap.Ia(simpleK.pm("other:searchname"), "");
            joinSearchInfo.n = dno220A.ap.Ia(simpleK.pm("other:searchtype"), "");

            joinSearchInfo.q = cid;

            return joinSearchInfo;
        }

        /// <summary>
        /// Begins a new output row: nested queries take it from base.q.Fl(), and top-level queries
        /// from base.q.cz(). It is set up from the source row's Fe() and Fp(). existingFieldNames
        /// is pointed at that same Fe(), which writeValue and renderRow consult.
        /// </summary>
        private void startRow(UHE b)
        {
            if (queryDepth != 0)
            {
                group = base.q.Fl();
            }
            else
            {
                group = base.q.cz();
            }

            group.ck(true);

            group.cl(b.Fe());

            group.cx(b.Fp());
            existingFieldNames = (UGq)b.Fe();
        }

        /// <summary>
        /// Sets rowEmitted. At depth 0 it then calls base.q.Fx(); nested rows are added to
        /// deferredRows for b to return.
        /// </summary>
        private void finishRow()
        {
            rowEmitted = true;

            if (queryDepth == 0)
            {
                base.q.Fx();
            }
            else
            {
                deferredRows.Add(group);
            }
        }

        /// <summary>
        /// Rows kept back by nested queries. It stays empty while queryDepth is 0.
        /// </summary>
        public yXR<UHE> b()
        {
            return deferredRows;
        }

        // returns the fields that were not returned before
        private string[] fullFieldFixup(string[] inarr)
        {
            // fieldl persists across rows, so a name passes only on its first appearance: [a,b]
            // followed by [b,c] yields [a,b] and then [c].
            yXR<string> outvals = new yXR<string>();

            foreach (string arryn in inarr)
            {
                if (!fieldl.Contains(arryn))
                {
                    fieldl.Add(arryn);
                    outvals.Add(arryn);
                }
            }

            string[] outstrings = new string[outvals.pu()];

            for (int ia = 0; ia < outvals.pu(); ia++)
            {
                outstrings[ia] = outvals.ek(ia);
            }

            return (outstrings);
        }

        /// <summary>
        /// Handles one source row. It starts paging on the first fitting row and begins an output
        /// row. Then it writes the total for CountOnly, on the first row only, or dispatches to the
        /// custom value, join, simple or list handler. A CountOnly row after the first is started
        /// but never finished.
        /// </summary>
        public void gc(UHE localFields)
        {

            initPaging(localFields);
            this.localRow = localFields;

            this.startRow(localFields);

            if (countMode.Equals("CountOnly"))
            {
                if (!firstRowHandled)
                {
                    CR.W(countColumns, localFields.JD("totalrecords"), group);
                    this.finishRow();
                }
            }
            else
            {
                if (viewingCustomTable && "GetList".Equals(localSearchinfo.pm("other:searchname")))
                {
                    this.processCustomValueRow(tableAlias, localFields);
                }
                else if (validSearches.Length > 0)
                {
                    this.processJoinRow(this.joinSearchInfo, tablePrefix, tableAlias, localFields);
                }
                else
                {
                    if (dno220A.ap.uW(pushListname))
                    {
                        this.processSimpleRow(tablePrefix, tableAlias, localFields);
                    }
                    else
                    {
                        this.processListRow(pushListname, tablePrefix, tableAlias, localFields);
                    }
                }
            }

            firstRowHandled = true;
            // The next row compares its field count with this value to decide whether to render
            // all of its fields again.
            tableFieldCount = localFields.Fe().Count;
        }
    }
}
