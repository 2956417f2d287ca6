/*
 * Runs OData search and update operations for a script. ODataSearchOperation sets request
 * attributes on cnn from the script inputs and from the language service's _connection and _query
 * objects, then runs QW, Qr and XpB in turn. For each of those calls, script.co receives this
 * object, whose sp appends the resulting rows to cnl, so cnl is cleared first and read afterwards.
 * WriteRows and WriteEntity turn each fetched entry, plus any inline navigation data, into
 * prefixed output fields and a rows@next paging value. ODataUpdateOperation either sends one
 * entity update, built from column metadata and script values, through Xpc. In batch mode it
 * instead builds a multipart batch of PATCH requests from a temp table, sends it through XpS and
 * records per-row outcomes in LastResultInfo.
 */
namespace meltevik
{
    /// <summary>
    /// Search operation. The fields at the end of the class (tableName, joinedTables,
    /// navigationTargets, navigationIsCollection) are filled by U and LoadNavigationInfo and read
    /// by WriteRows and WriteEntity, so they carry state from one U call into the writing of its
    /// rows.
    /// </summary>
    internal class ODataSearchOperation : XBz, Qn, pL
    {
        /// <summary>
        /// Set in U from the _connection object. WriteEntity reads its useidurl attribute again, so
        /// U must run before any entity is written.
        /// </summary>
        XUz connection;
        public void sq(XHB script)
        {
            // v runs with the script before U performs the search.
            v(script);
            U(script);
        }
        public void U(XHB script)
        {
            XfS languageService = (XfS)script.ac("language.service");
            connection = languageService.qJ("_connection");
            XUz query = languageService.qJ("_query");
            // The query's table is both the entityset sent on cnn and tableName, which WriteRows
            // later uses as the parent row's field prefix.
            tableName = query.GetAttr("table");
            cnn.SetAttr("entityset", tableName);
            // useIdUrl decides whether a script id may set an id-type URL below and whether key
            // columns are gathered for the request.
            bool useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);
            // rowOffset seeds the row counter in WriteRows and rowLimit caps it. A rowLimit of 0
            // means no cap, since every limit check there also requires limit > 0.
            int rowOffset = 0;
            int rowLimit = 0;
            // urltype starts as search. The id, direct and rows@next branches below may replace
            // it, and the navigation and entity-href steps later only run while it is still
            // search.
            cnn.SetAttr("urltype", "search");
            string nextUrl;
            XjU firstColumn;
            string navigateUrl, navigationTable;
            int nameStart, position;
            bool found;
            int index;
            XjU column;
            string internalName, columnName;
            XIM keyColumns;
            string keyNames, keyTypes;
            bool isKey;
            string dataType, select, expand, targetTable, tableHref;
            XIM rows;
            // A script id becomes the URL only when useIdUrl is on; otherwise the id is ignored
            // here.
            bool skip = XDz.WB(script.qL("id")) || !useIdUrl;
            if (!skip)
            {
                cnn.SetAttr("url", script.qL("id"));
                cnn.SetAttr("urltype", "id");
            }
            skip = XDz.WB(script.qL("inlinedata"));
            if (!skip)
            {
                cnn.SetAttr("data", script.qL("inlinedata"));
            }
            // A directurl replaces the URL and sets urltype to direct, but a urltype supplied by
            // the script overrides that.
            skip = XDz.WB(script.qL("directurl"));
            if (!skip)
            {
                cnn.SetAttr("directurl", script.qL("directurl"));
                cnn.SetAttr("url", script.qL("directurl"));
                cnn.SetAttr("urltype", "direct");
                skip = XDz.WB(script.qL("urltype"));
                if (!skip)
                {
                    cnn.SetAttr("urltype", script.qL("urltype"));
                }
            }
            // rows@next holds the paging value written by WriteEntity on an earlier call. It is
            // either a bare link or a row count and a link joined by '|'.
            skip = XDz.WB(script.qL("rows@next"));
            if (!skip)
            {
                nextUrl = script.qL("rows@next");
                rowOffset = 0;
                skip = XDz.WB(query.GetAttr("limit"));
                if (!skip)
                {
                    rowLimit = XDz.Wg(query.GetAttr("limit"));
                    // Setting a makes WriteEntity prefix the next-page link with the running row
                    // number, which the split below reads back.
                    a = true;
                }
                skip = nextUrl.IndexOf("|") <= (-1);
                if (!skip)
                {
                    rowOffset = XDz.Wg(XOv.v(nextUrl, 0, nextUrl.IndexOf("|")));
                    nextUrl = XOv.l(nextUrl, nextUrl.IndexOf("|") + 1);
                }
                cnn.SetAttr("url", nextUrl);
                cnn.SetAttr("directurl", nextUrl);
                // Marking the link as a direct URL also keeps the top, skip, select, expand,
                // orderby and count options below from being set, so the link is sent as given.
                cnn.SetAttr("urltype", "direct");
            }
            cnn.SetAttr("query:table", query.GetAttr("table"));
            cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            // cnl is cleared before each script.co call because sp only appends. Rows left from an
            // earlier call would otherwise be read as this call's results.
            cnl.Clear();
            script.co(new QW(), cnn, this);
            // Only the first row from QW is read, for its navtables, navtargets and
            // naviscollection attributes.
            firstColumn = (XjU)cnl.R(0);
            LoadNavigationInfo(firstColumn);
            navigateUrl = "";
            navigationTable = "";
            // Navigation from a data URL applies only to a plain search whose connection has
            // navigatefromurl set.
            skip = !cnn.GetAttr("urltype").Equals("search") || XDz.WB(connection.GetAttr("navigatefromurl"));
            if (!skip)
            {
                navigateUrl = connection.GetAttr("navigatefromurl");
                // A trailing slash is dropped first, so the last '/' and '(' describe the final
                // entity segment.
                skip = !(navigateUrl.LastIndexOf("/") + 1 == navigateUrl.Length);
                if (!skip)
                {
                    navigateUrl = XOv.v(navigateUrl, 0, navigateUrl.Length - 1);
                }
                // For svc/Customers(5) the last '/' is at 3, so nameStart is 4, and the last '('
                // is at 13. A URL with no '(' after its last '/' gives position -1 or a position
                // before nameStart, and throws.
                nameStart = navigateUrl.LastIndexOf("/") + 1;
                position = navigateUrl.LastIndexOf("(");
                skip = nameStart != (-1) && position != (-1) && nameStart < position;
                if (!skip)
                {
                    throw Xpv.D("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.");
                }
                navigationTable = XOv.v(navigateUrl, nameStart, position);
                // The navigation table found from the URL replaces the query table for the next
                // metadata lookup.
                cnn.SetAttr("query:table", navigationTable);
                cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                cnl.Clear();
                script.co(new QW(), cnn, this);
                found = false;
                index = 0;
                // Looks for a column of the navigation table that leads back to the queried table.
                // Its internal name (or column name when there is none) must equal the query table
                // ignoring case, and its column name must start with Inline.
                while (index < cnl.w())
                {
                    column = (XjU)cnl.R(index);
                    internalName = column.n("other:int_columnname");
                    skip = !XDz.WB(internalName);
                    if (!skip)
                    {
                        internalName = column.n("columnname");
                    }
                    columnName = column.n("columnname");
                    skip = !(internalName.ToLower().Equals(query.GetAttr("table").ToLower())) || !(columnName.StartsWith("Inline"));
                    if (!skip)
                    {
                        // 6 is the length of 'Inline'. For a column InlineOrders, the segment
                        // built from it with XOv.l is appended to navigateUrl after a '/'.
                        navigateUrl = navigateUrl + "/" + XOv.l(columnName, 6);
                        found = true;
                        break;
                    }
                    index = index + 1;
                }
                // No matching column means the data URL cannot be tied to the queried table, so
                // the search stops with an error.
                skip = found;
                if (!skip)
                {
                    throw Xpv.D("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", query.GetAttr("table"));
                }
            }
            keyColumns = new XIM();
            // Key columns are gathered only when useIdUrl is off. Their names and types go on cnn
            // as keynames and keytypes and are added to select below.
            skip = useIdUrl;
            if (!skip)
            {
                cnn.SetAttr("query:table", query.GetAttr("table"));
                cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                cnl.Clear();
                script.co(new QW(), cnn, this);
                keyNames = "";
                keyTypes = "";
                index = 0;
                while (index < cnl.w())
                {
                    column = (XjU)cnl.R(index);
                    // Internal name and data source type each fall back, when missing, to the
                    // column name and to XBz.e of systemdatatype.
                    isKey = XDz.C(column.n("iskey"), false);
                    columnName = column.n("other:int_columnname");
                    skip = !XDz.WB(columnName);
                    if (!skip)
                    {
                        columnName = column.n("columnname");
                    }
                    dataType = column.n("other:DataSourceDataType");
                    skip = !XDz.WB(dataType);
                    if (!skip)
                    {
                        dataType = XBz.e(column.n("systemdatatype"));
                    }
                    // The key column named MelmeTro.Id is excluded from the key list.
                    skip = !isKey || columnName.Equals("MelmeTro.Id");
                    if (!skip)
                    {
                        // Names and types are comma-joined in the same order, so the Nth type
                        // belongs to the Nth name. Keys OrderID and LineNo give keynames
                        // OrderID,LineNo.
                        skip = !(keyNames.Length == 0);
                        if (!skip)
                        {
                            keyNames = keyNames + columnName;
                            keyTypes = keyTypes + dataType;
                        }
                        else
                        {
                            keyNames = keyNames + "," + columnName;
                            keyTypes = keyTypes + "," + dataType;
                        }
                        keyColumns.Add(columnName);
                    }
                    index = index + 1;
                }
                cnn.SetAttr("keynames", keyNames);
                cnn.SetAttr("keytypes", keyTypes);
            }
            select = query.GetAttr("ODataSelect");
            expand = query.GetAttr("ODataExpand");
            skip = expand.Length <= 0;
            if (!skip)
            {
                // ODataJoinedTables is read only when an expand is present; otherwise joinedTables
                // keeps its initial empty list.
                joinedTables = SplitList(query.GetAttr("ODataJoinedTables"));
            }
            // These query options are set only when no direct URL exists; a direct or next-page
            // link goes out without them.
            skip = !XDz.WB(cnn.GetAttr("directurl"));
            if (!skip)
            {
                skip = XDz.WB(query.GetAttr("limit"));
                if (!skip)
                {
                    cnn.SetAttr("top", query.GetAttr("limit"));
                    rowLimit = XDz.Wg(query.GetAttr("limit"));
                    // a is set here too, so next-page links written later carry the running row
                    // number.
                    a = true;
                }
                cnn.SetAttr("skip", query.GetAttr("offset"));
                skip = XDz.WB(select);
                if (!skip)
                {
                    index = 0;
                    // Each gathered key column is appended to a non-empty select unless select
                    // already contains its name as text, e.g. select Name with key Id becomes
                    // Name,Id.
                    while (index < keyColumns.w())
                    {
                        columnName = (string)keyColumns.R(index);
                        skip = !(select.IndexOf(columnName) == (-1));
                        if (!skip)
                        {
                            select = select + "," + columnName;
                        }
                        index = index + 1;
                    }
                }
                cnn.SetAttr("select", select);
                skip = expand.Length <= 0;
                if (!skip)
                {
                    cnn.SetAttr("expand", expand);
                }
                cnn.SetAttr("orderby", query.GetAttr("ODataOrderBy"));
                cnn.SetAttr("count", query.GetAttr("ODataCount"));
            }
            // filter is set whether or not a direct URL exists, unlike the options above.
            cnn.SetAttr("filter", query.GetAttr("ODataFilter"));
            skip = XDz.WB(connection.GetAttr("pseudocolumns"));
            if (!skip)
            {
                // When the connection's pseudocolumns is exactly *=*, a Filter attribute already
                // on cnn replaces the query's ODataFilter.
                skip = !connection.GetAttr("pseudocolumns").Equals("*=*");
                if (!skip)
                {
                    skip = XDz.WB(cnn.GetAttr("Filter"));
                    if (!skip)
                    {
                        cnn.SetAttr("filter", cnn.GetAttr("Filter"));
                    }
                }
            }
            skip = XDz.WB(script.qL("QueryOptions"));
            if (!skip)
            {
                cnn.SetAttr("customqueryoptions", cnn.GetAttr("QueryOptions"));
            }
            // tablename for the Qr lookup is the query table unless a navigation table was
            // resolved from navigatefromurl.
            skip = !XDz.WB(navigationTable);
            if (!skip)
            {
                targetTable = query.GetAttr("table");
                skip = !(targetTable == null);
                if (!skip)
                {
                    targetTable = query.GetAttr("table");
                }
                cnn.SetAttr("tablename", targetTable);
            }
            else
            {
                cnn.SetAttr("tablename", navigationTable);
            }
            cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
            cnl.Clear();
            // Qr fills cnl with table details; only the first row supplies tablehref, tablekind
            // and TableName.
            script.co(new Qr(), cnn, this);
            skip = cnl.w() <= 0;
            if (!skip)
            {
                column = (XjU)cnl.K(0);
                tableHref = column.n("tablehref");
                cnn.SetAttr("kind", column.n("tablekind"));
                // Without a tablehref, one is built from L followed by the row's TableName.
                skip = !XDz.WB(tableHref);
                if (!skip)
                {
                    tableHref = L + column.n("TableName");
                }
                // A search not yet tied to an id or direct URL switches to the entity-set href and
                // takes Qr's TableName.
                skip = !cnn.GetAttr("urltype").Equals("search");
                if (!skip)
                {
                    cnn.SetAttr("url", tableHref);
                    cnn.SetAttr("urltype", "entityhref");
                    cnn.SetAttr("tablename", column.n("TableName"));
                    skip = XDz.WB(navigateUrl);
                    if (!skip)
                    {
                        // A relative navigateUrl is resolved against the parent of tableHref,
                        // while an absolute http or https URL is used unchanged.
                        skip = navigateUrl.ToLower().StartsWith("http://") || navigateUrl.ToLower().StartsWith("https://");
                        if (!skip)
                        {
                            position = tableHref.LastIndexOf("/");
                            skip = !(position == (tableHref.Length - 1));
                            if (!skip)
                            {
                                tableHref = XOv.v(tableHref, 0, tableHref.Length - 1);
                                position = tableHref.LastIndexOf("/");
                            }
                            navigateUrl = XOv.v(tableHref, 0, position) + "/" + navigateUrl;
                        }
                        cnn.SetAttr("url", navigateUrl);
                    }
                }
                // tablehref is stored even when the URL came from an id or direct link.
                cnn.SetAttr("tablehref", tableHref);
            }
            x(cnn);
            cnl.Clear();
            script.co(new XpB(), cnn, this);
            // After XpB runs, rows comes from j(cnl) and is written with the offset and limit
            // worked out above.
            rows = j(cnl);
            WriteRows(rows, rowOffset, rowLimit);
        }
        /// <summary>
        /// Returns a fixed info block describing inputs and outputs; it plays no part in the search
        /// itself.
        /// </summary>
        public string ET()
        {
            XOa info = new XOa();
            info.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.ah("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.ah("<output name='id'             desc='Id of the returned entity.' />");
            info.ah("<output name='*'              desc='Entities may be returned with many values.' />");
            info.ah("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// rowNumber starts at the offset from a next-page link and rises once per parent row.
        /// limit 0 disables the cap, and with limit 3 and offset 0 parents 1 to 3 are emitted and 4
        /// onward are not.
        /// </summary>
        void WriteRows(XIM rows, int rowNumber, int limit)
        {
            // The primary navigation is the first key from navigationIsCollection whose flag reads
            // as true and which is listed in joinedTables. Its inline rows fan one parent out to
            // many output rows.
            string primaryNavigation = "";
            XOL iterator = navigationIsCollection.y();
            string key;
            string target;
            bool skip;
            while (iterator.qh())
            {
                key = (string)iterator.qb();
                target = navigationTargets.O(key);
                skip = !XDz.C(navigationIsCollection.O(key), true) || !joinedTables.Contains(key);
                if (!skip)
                {
                    primaryNavigation = key;
                    break;
                }
            }
            XfS languageService = (XfS)Y.ac("language.service");
            XUz connectionInfo = languageService.qJ("_connection");
            // The next-page link is read from the last row's meta:nextpage and is attached to
            // every row emitted from this page.
            string nextPage = "";
            skip = rows.w() <= 0;
            if (!skip)
            {
                nextPage = ((XjU)rows.K(rows.w() - 1)).n("meta:nextpage");
            }
            int rowIndex = 0;
            while (rowIndex < rows.w())
            {
                XjU row = (XjU)rows.K(rowIndex);
                XOj inlineResults = new XOj();
                // Attributes matching odata:inline* hold expanded navigation data for this row;
                // each is parsed by a further XpB run into inlineResults.
                XIM inlineNames = row.x("odata:inline*");
                skip = inlineNames.w() <= 0;
                if (!skip)
                {
                    int index = 0;
                    while (index < inlineNames.w())
                    {
                        string inlineName = (string)inlineNames.R(index);
                        string navigationName = inlineName;
                        // 12 is the length of 'odata:inline'. The remaining name is matched
                        // against lower-cased navigation targets, and on a match the lower-cased
                        // navigation table key becomes resultKey.
                        navigationName = XOv.l(navigationName, 12);
                        string resultKey = navigationName;
                        iterator = navigationTargets.y();
                        while (iterator.qh())
                        {
                            key = (string)iterator.qb();
                            target = navigationTargets.O(key);
                            skip = !target.ToLower().Equals(navigationName);
                            if (!skip)
                            {
                                resultKey = key.ToLower();
                                break;
                            }
                        }
                        // Inline data for the primary navigation is parsed with urltype entityhref
                        // and other inline data with id. These writes to cnn's urltype and data
                        // remain after the loop.
                        skip = XDz.WB(primaryNavigation) || !primaryNavigation.ToLower().Equals(resultKey);
                        if (!skip)
                        {
                            cnn.SetAttr("urltype", "entityhref");
                        }
                        else
                        {
                            cnn.SetAttr("urltype", "id");
                        }
                        cnn.SetAttr("data", row.n(inlineName));
                        cnl.Clear();
                        Y.co(new XpB(), cnn, this);
                        inlineResults.O(resultKey, j(cnl));
                        index = index + 1;
                    }
                }
                // Three cases follow: fan-out over the primary navigation's rows, one parent row
                // with single inline rows beside it, or a plain row with an empty prefix.
                skip = joinedTables.w() <= 0 || !(inlineResults.v() > 0);
                if (!skip)
                {
                    // Fan-out needs this row to carry the inline attribute named after the primary
                    // navigation's target.
                    skip = XDz.WB(primaryNavigation) || !inlineNames.Contains("odata:inline" + navigationTargets.O(primaryNavigation).ToLower());
                    if (!skip)
                    {
                        XIM navigationRows = (XIM)inlineResults.S(primaryNavigation.ToLower());
                        // rowNumber rises once before the loop, so every row fanned out from one
                        // parent shares a number. With limit 2, a parent numbered 1 with three
                        // inline rows yields all three.
                        rowNumber = rowNumber + 1;
                        int index = 0;
                        while (index < navigationRows.w())
                        {
                            WriteEntity(tableName, row, rowNumber);
                            XjU navigationRow = (XjU)navigationRows.R(index);
                            WriteEntity(primaryNavigation, navigationRow, rowNumber);
                            // Each fanned-out row also gets the first row of every other inline
                            // result; keys for which XOv.Q with primaryNavigation is true are left
                            // out.
                            iterator = inlineResults.C();
                            while (iterator.qh())
                            {
                                string resultKey = (string)iterator.qb();
                                skip = XOv.Q(resultKey, primaryNavigation);
                                if (!skip)
                                {
                                    XIM results = (XIM)inlineResults.S(resultKey);
                                    skip = results.w() <= 0;
                                    if (!skip)
                                    {
                                        WriteEntity(resultKey, (XjU)results.R(0), rowNumber);
                                    }
                                }
                            }
                            skip = rowNumber > limit && limit > 0;
                            if (!skip)
                            {
                                Y.rJ("rows@next", nextPage);
                                Y.qp();
                                cnm.Clear();
                            }
                            index = index + 1;
                        }
                    }
                    else
                    {
                        // Without a usable primary navigation, the parent is written once under
                        // tableName with the first row of each inline result beside it.
                        rowNumber = rowNumber + 1;
                        WriteEntity(tableName, row, rowNumber);
                        iterator = inlineResults.C();
                        bool wroteAny = false;
                        while (iterator.qh())
                        {
                            string resultKey = (string)iterator.qb();
                            XIM results = (XIM)inlineResults.S(resultKey);
                            skip = results.w() <= 0;
                            if (!skip)
                            {
                                wroteAny = true;
                                WriteEntity(resultKey, (XjU)results.R(0), rowNumber);
                            }
                        }
                        // Y.rJ and Y.qp are called only within the limit and when at least one
                        // inline result had a row; otherwise cnm is just cleared.
                        skip = rowNumber > limit && limit > 0 || !wroteAny;
                        if (!skip)
                        {
                            Y.rJ("rows@next", nextPage);
                            Y.qp();
                            cnm.Clear();
                        }
                        else
                        {
                            cnm.Clear();
                        }
                    }
                }
                else
                {
                    // Here the limit is checked before WriteEntity runs, so a row past the limit
                    // is not written at all.
                    rowNumber = rowNumber + 1;
                    skip = rowNumber > limit && limit > 0;
                    if (!skip)
                    {
                        WriteEntity("", row, rowNumber);
                        Y.rJ("rows@next", nextPage);
                        Y.qp();
                        cnm.Clear();
                    }
                }
                rowIndex = rowIndex + 1;
            }
        }
        /// <summary>
        /// Copies an entry's attributes into output fields under prefix, by family: entry:,
        /// properties:, odata:, x: and oauth:, each handed to XDz.t with its family prefix.
        /// </summary>
        void WriteEntity(string prefix, XjU entry, int rowNumber)
        {
            XIM names = entry.x("entry:*");
            int index = 0;
            string name;
            string field;
            XIM oauthNames;
            string count;
            bool skip;
            while (index < names.w())
            {
                name = (string)names.R(index);
                skip = !name.StartsWith("entry:");
                if (!skip)
                {
                    // Of the entry: names, entry:inline* is always kept and entry:id only while
                    // useidurl is on. Other entry: names are dropped except entry:entry_etag,
                    // which goes through XDz.t with the entry:entry_ prefix.
                    skip = (!XDz.C(connection.GetAttr("useidurl"), true) || !name.Equals("entry:id")) && !name.StartsWith("entry:inline");
                    if (!skip)
                    {
                        field = XDz.t(name, "entry:", "");
                        v(prefix, field, entry.D(name, 1));
                    }
                    else
                    {
                        skip = !name.Equals("entry:entry_etag");
                        if (!skip)
                        {
                            field = XDz.t(name, "entry:entry_", "");
                            v(prefix, field, entry.D(name, 1));
                        }
                    }
                }
                index = index + 1;
            }
            names = entry.x("properties:*");
            index = 0;
            while (index < names.w())
            {
                name = (string)names.R(index);
                skip = !name.StartsWith("properties:");
                if (!skip)
                {
                    field = XDz.t(name, "properties:", "");
                    v(prefix, field, entry.D(name, 1));
                }
                index = index + 1;
            }
            names = entry.x("odata:*");
            index = 0;
            while (index < names.w())
            {
                name = (string)names.R(index);
                field = XDz.t(name, "odata:", "");
                v(prefix, field, entry.D(name, 1));
                index = index + 1;
            }
            names = entry.x("x:*");
            index = 0;
            while (index < names.w())
            {
                name = (string)names.R(index);
                field = XDz.t(name, "x:", "");
                v(prefix, field, entry.D(name, 1));
                index = index + 1;
            }
            oauthNames = entry.x("oauth:*");
            index = 0;
            while (index < oauthNames.w())
            {
                name = (string)oauthNames.R(index);
                field = XDz.t(name, "oauth:", "");
                v(prefix, field, entry.D(name, 1));
                index = index + 1;
            }
            // An odata:count value is also written under the field name count.
            count = entry.n("odata:count");
            skip = XDz.WB(count);
            if (!skip)
            {
                v(prefix, "count", count);
            }
            skip = XDz.WB(entry.D("meta:nextpage", 1));
            if (!skip)
            {
                D("rows@next", a ? rowNumber + "|" + entry.D("meta:nextpage", 1) : entry.D("meta:nextpage", 1));
            }
        }
        /// <summary>
        /// Turns a comma list into an XIM in order; U uses it for ODataJoinedTables.
        /// </summary>
        XIM SplitList(string value)
        {
            string[] parts = XDz.Wh(value, ",");
            XIM list = new XIM();
            int index = 0;
            while (index < parts.Length)
            {
                list.Add(parts[index]);
                index = index + 1;
            }
            XIM result = list;
            return result;
        }
        /// <summary>
        /// Reads three parallel comma lists from the metadata row and pairs entries by position.
        /// Nothing loads when tables and targets differ in count, and a missing naviscollection
        /// entry becomes true, so tables A,B with naviscollection false give A false and B true.
        /// </summary>
        void LoadNavigationInfo(XjU info)
        {
            string[] tables = new string[0];
            string[] targets = new string[0];
            string[] collections = new string[0];
            bool skip = XDz.WB(info.n("navtables"));
            if (!skip)
            {
                tables = XDz.Wh(info.n("navtables"), ",");
            }
            skip = XDz.WB(info.n("navtargets"));
            if (!skip)
            {
                targets = XDz.Wh(info.n("navtargets"), ",");
            }
            skip = XDz.WB(info.n("naviscollection"));
            if (!skip)
            {
                collections = XDz.Wh(info.n("naviscollection"), ",");
            }
            skip = !(tables.Length == targets.Length);
            if (!skip)
            {
                int index = 0;
                while (index < tables.Length)
                {
                    navigationTargets.H(tables[index], targets[index]);
                    skip = collections.Length <= index;
                    if (!skip)
                    {
                        navigationIsCollection.H(tables[index], collections[index]);
                    }
                    else
                    {
                        navigationIsCollection.H(tables[index], "true");
                    }
                    index = index + 1;
                }
            }
        }
        /// <summary>
        /// Callback for script.co: each item is converted through XkG and appended to cnl, which
        /// callers clear before each call.
        /// </summary>
        public void sp(XUz item)
        {
            XjU row = ((XkG)(object)item).w();
            cnl.Add(row);
        }
        XOj entities = new XOj();
        /// <summary>
        /// Set by U from the query table; WriteRows uses it as the prefix for parent-row fields.
        /// </summary>
        string tableName = "";
        /// <summary>
        /// Navigation tables named in ODataJoinedTables; only these can become the primary
        /// navigation.
        /// </summary>
        XIM joinedTables = new XIM();
        /// <summary>
        /// Maps each navigation table to its target name, from navtables and navtargets.
        /// </summary>
        XOU<string, string> navigationTargets = new XOU<string, string>();
        /// <summary>
        /// Maps each navigation table to its naviscollection text, "true" when none was listed.
        /// </summary>
        XOU<string, string> navigationIsCollection = new XOU<string, string>();
    }

    /// <summary>
    /// Update operation. Outside batch mode it builds one entity request from the table's columns
    /// and the script's values; in batch mode it PATCHes each temp-table row in one multipart
    /// request and logs outcomes to LastResultInfo.
    /// </summary>
    internal class ODataUpdateOperation : XBz, Qn, pL
    {
        public void sq(XHB script)
        {
            v(script);
            // v runs with the script before H performs the update.
            H(script);
        }
        public void H(XHB script)
        {
            XfS languageService = (XfS)script.ac("language.service");
            XUz connection = languageService.qJ("_connection");
            XUz query = languageService.qJ("_query");
            bool useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);
            bool useETags = XDz.C(connection.GetAttr("useetags"), true);
            cr.HP operation = cr.O(query);
            // The kind returned by cr.O chooses the path: Batch takes the multipart branch and
            // every other kind the single-entity branch.
            bool skip = operation == cr.HP.Batch;
            if (!skip)
            {
                cnn.SetAttr("query:table", query.GetAttr("table"));
                cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                cnl.Clear();
                script.co(new QW(), cnn, this);
                for (int index = 0; index < cnl.w(); index = index + 1)
                {
                    XjU column = (XjU)cnl.R(index);
                    // Only the first column supplies entityname and schemanamespace, and only when
                    // it has both.
                    skip = !(index == 0) || XDz.WB(column.n("entityname")) || XDz.WB(column.n("schemanamespace"));
                    if (!skip)
                    {
                        cnn.SetAttr("entityname", column.n("entityname"));
                        cnn.SetAttr("schemanamespace", column.n("schemanamespace"));
                    }
                    string dataType = column.n("other:datasourcedatatype");
                    skip = !XDz.WB(dataType);
                    if (!skip)
                    {
                        dataType = XBz.e(column.n("systemdatatype"));
                    }
                    string propertyName = column.n("other:int_columnname");
                    bool isCollection = false;
                    skip = XDz.WB(column.n("other:iscollection"));
                    if (!skip)
                    {
                        isCollection = XDz.C(column.n("other:iscollection"), false);
                    }
                    // Collection properties have their type wrapped, so Edm.String becomes
                    // #Collection(Edm.String).
                    skip = !isCollection;
                    if (!skip)
                    {
                        dataType = "#Collection(" + dataType + ")";
                    }
                    string columnName = column.n("columnname");
                    // Properties whose internal name starts with "MelmeTro." are never sent. If
                    // there is no internal name, the column name is used instead.
                    skip = XDz.WB(propertyName) || !propertyName.StartsWith("MelmeTro.");
                    if (skip)
                    {
                        skip = !XDz.WB(propertyName);
                        if (!skip)
                        {
                            propertyName = columnName;
                            // When the column name stands in, an id column is left out while
                            // useIdUrl is on and an etag column while useETags is on, compared
                            // ignoring case.
                            skip = !propertyName.ToLower().Equals("id") || !useIdUrl;
                            if (!skip)
                            {
                                continue;
                            }
                            skip = !propertyName.ToLower().Equals("etag") || !useETags;
                            if (!skip)
                            {
                                continue;
                            }
                        }
                        // Columns for which Y.qL returns null are not sent at all.
                        skip = !(Y.qL(columnName) == null);
                        if (!skip)
                        {
                            continue;
                        }
                        // Navigation columns become link XML on cnn instead of a property value.
                        bool isNavigation = XDz.C(column.n("other:isnavigation"), false);
                        skip = !isNavigation;
                        if (!skip)
                        {
                            cr tempTables = new cr(Y);
                            string value = Y.qL(columnName);
                            XUz[] linkedRows = new XUz[1];
                            // A value with #temp after its first character, or starting with '<',
                            // '[' or '{', is handled as linked rows through tempTables.i and
                            // tempTables.U. Any other value is a single link id.
                            skip = value.ToLower().IndexOf("#temp") <= 0 && value.IndexOf('<') != 0 && value.IndexOf('[') != 0 && value.IndexOf('{') != 0;
                            if (!skip)
                            {
                                linkedRows = tempTables.i(value, columnName, propertyName, true, true);
                                tempTables.U(value);
                            }
                            else
                            {
                                // Linking to one existing record needs useIdUrl; without it the
                                // update throws.
                                skip = !useIdUrl;
                                if (!skip)
                                {
                                    XUz link = Y.qa();
                                    linkedRows[0] = link;
                                    // A value that is not an absolute http or https URL is
                                    // converted with the navigation column's data source type, the
                                    // version from U(connection) and the navigation entity set.
                                    skip = value.ToLower().IndexOf("http://") == 0 || value.ToLower().IndexOf("https://") == 0;
                                    if (!skip)
                                    {
                                        o(navigationColumns, columnName, column.n("other:navigationentityset"), connection);
                                        XUz navigationColumn = navigationColumns.O(columnName);
                                        value = B(navigationColumn.GetAttr("other:datasourcedatatype"), value, U(connection), column.n("other:navigationentityset"));
                                    }
                                    link.SetAttr("id", value);
                                }
                                else
                                {
                                    throw new XDB("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
                                }
                            }
                            bool navigationIsCollection = XDz.C(column.n("naviscollection"), false);
                            string contentType = O(connection, U(connection));
                            string linkXml = I(column.n("other:navigationentityset"), script, linkedRows, propertyName, navigationIsCollection, contentType, "  ");
                            // The link is added only when the XML built for it is not blank.
                            skip = XDz.WB(linkXml);
                            if (!skip)
                            {
                                cnn.SetAttr("link#", linkXml);
                            }
                        }
                        else
                        {
                            // Plain columns add propertyname#, propertyvalue# and propertytype# to
                            // cnn in that order for each property.
                            cnn.SetAttr("propertyname#", propertyName);
                            cnn.SetAttr("propertyvalue#", Y.qL(column.n("columnname")));
                            cnn.SetAttr("propertytype#", dataType);
                        }
                    }
                }
                cnn.SetAttr("entityset", query.GetAttr("table"));
                cnn.SetAttr("id", S(false, cnn));
                x(cnn);
                cnl.Clear();
                script.co(new Xpc(), cnn, this);
                // With useIdUrl on and a first Xpc result that has no id, Y.rJ is given the
                // script's own id instead.
                skip = !useIdUrl || !(cnl.w() > 0);
                if (!skip)
                {
                    XjU result = (XjU)cnl.R(0);
                    skip = !XDz.WB(result.n("id"));
                    if (!skip)
                    {
                        Y.rJ("id", Y.qL("id"));
                    }
                }
                w();
            }
            else
            {
                // Two fresh GUIDs give the batch and changeset boundaries, so parts of the
                // multipart body cannot clash with them.
                System.Guid guid = System.Guid.NewGuid();
                string batchId = guid.ToString();
                XOa body = new XOa();
                body.ah("--batch_" + batchId + "\r\n");
                guid = System.Guid.NewGuid();
                string changesetId = guid.ToString();
                body.ah("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
                string tempTable = query.GetAttr("TempSelectTable");
                string tableName = query.GetAttr("Table");
                // An empty TempSelectTable stops the batch, since the rows to send come from that
                // table.
                skip = !tempTable.Equals("");
                if (!skip)
                {
                    throw Xpv.D("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.");
                }
                cnn.SetAttr("tablename", tableName);
                cnn.SetAttr("connectionobject", XBM.H(script));
                cnl.Clear();
                script.co(new Qr(), cnn, this);
                // Qr must return at least one table; its first row supplies tablename, tablehref,
                // schemanamespace and entityname.
                skip = !(cnl.w() == 0);
                if (!skip)
                {
                    throw Xpv.D("Update", "Unable to find a table that matches {0}.", script.qL("tablename"));
                }
                tableName = ((XjU)cnl.R(0)).n("tablename");
                string tableHref = ((XjU)cnl.R(0)).n("tablehref");
                string host = XOv.l(tableHref, tableHref.IndexOf("://") + 3);
                skip = host.IndexOf("/") <= (-1);
                if (!skip)
                {
                    host = XOv.v(host, 0, host.IndexOf("/"));
                }
                string schemaNamespace = "";
                string entityName = "";
                XOj columnTypes = new XOj();
                XOj keyColumns = new XOj();
                schemaNamespace = ((XjU)cnl.R(0)).n("schemanamespace");
                entityName = ((XjU)cnl.R(0)).n("entityname");
                double version = U(connection);
                string contentType = O(connection, version);
                XcG typeInfo = new XcG();
                // columnTypes, keyColumns and typeInfo start empty and are passed to U here, then
                // reused by l and f for every row.
                U(tableName, script, columnTypes, keyColumns, typeInfo);
                cr tables = new cr(Y);
                XUz[] sourceRows = tables.t(tempTable);
                XIM keys = new XIM();
                skip = sourceRows.Length <= 0;
                if (!skip)
                {
                    string[] attributeNames = sourceRows[0].ListAttrs("*");
                    int rowIndex = 0;
                    // Each temp row adds one changeset part: a PATCH to its entity URL with Host,
                    // content type and Content-ID of row index plus one, so the first row is 1.
                    while (rowIndex < sourceRows.Length)
                    {
                        XUz sourceRow = sourceRows[rowIndex];
                        string etag = sourceRow.GetAttr("etag");
                        string entityUrl = l(columnTypes, sourceRow, tableHref, version);
                        body.ah("--changeset_" + changesetId + "\r\n");
                        body.ah("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        body.ah("PATCH " + entityUrl + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (rowIndex + 1) + "\r\n");
                        // Accept follows the content type: Atom and XML types for
                        // application/atom+xml, JSON for anything else.
                        skip = !(contentType.Equals("application/atom+xml"));
                        if (!skip)
                        {
                            body.ah("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
                        }
                        else
                        {
                            body.ah("accept: application/json\r\n");
                        }
                        // With useETags on, If-Match carries the row's etag, or * when the row has
                        // none.
                        skip = !useETags;
                        if (!skip)
                        {
                            body.ah(!XDz.WB(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
                        }
                        body.ah("\r\n");
                        // keys records in row order what identifies each row in the results: the
                        // entity URL under Id with useIdUrl, otherwise each key column's value.
                        skip = !useIdUrl;
                        if (!skip)
                        {
                            XOj keyValues = new XOj();
                            keyValues.O("Id", entityUrl);
                            keys.Add(keyValues);
                        }
                        else
                        {
                            XOj keyValues = new XOj();
                            XOL keyIterator = keyColumns.C();
                            while (keyIterator.qh())
                            {
                                string keyName = (string)keyIterator.qb();
                                string keyColumn = (string)keyColumns.S(keyName);
                                keyValues.O(keyColumn, sourceRow.GetAttr(keyColumn));
                            }
                            keys.Add(keyValues);
                        }
                        string payload = f(sourceRows[rowIndex], contentType, version, typeInfo, columnTypes, keyColumns, attributeNames, "");
                        // XML payloads get an XML declaration prepended; blank payloads and JSON
                        // payloads are left as they are.
                        skip = XDz.WB(payload) || !(contentType.Contains("xml"));
                        if (!skip)
                        {
                            payload = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + payload;
                        }
                        body.ah(payload + "\r\n\r\n");
                        rowIndex = rowIndex + 1;
                    }
                }
                // The changeset boundary must close before the batch boundary, because the
                // changeset is nested inside the batch part.
                body.ah("--changeset_" + changesetId + "--\r\n\r\n");
                body.ah("--batch_" + batchId + "--\r\n");
                cnn.SetAttr("batchid", batchId);
                cnn.SetAttr("postdata", body.ToString());
                cnn.SetAttr("continueonerror", connection.GetAttr("continueonerror"));
                x(cnn);
                cnl.Clear();
                script.co(new XpS(), cnn, this);
                tables.H("LastResultInfo");
                pY[] resultColumns = null;
                skip = !useIdUrl;
                if (!skip)
                {
                    // Result columns identify rows by Id (VARCHAR 2000) with id URLs, or by each
                    // key column (VARCHAR 255) otherwise.
                    resultColumns = new pY[1];
                    resultColumns[0] = new pY("Id", "VARCHAR", 2000);
                }
                else
                {
                    resultColumns = new pY[keyColumns.v()];
                    XOL keyIterator = keyColumns.C();
                    int keyIndex = 0;
                    while (keyIterator.qh())
                    {
                        string keyName = (string)keyIterator.qb();
                        resultColumns[keyIndex++] = new pY((string)keyColumns.S(keyName), "VARCHAR", 255);
                    }
                }
                pY[] columns = tables.B(resultColumns);
                string[] columnSources = new string[columns.Length];
                // successIndex and errorIndex stay -1 when tables.B returns no Success or
                // ErrorMessage column, and the writes to them below are then skipped.
                int successIndex = -1;
                int errorIndex = -1;
                int columnIndex = 0;
                while (columnIndex < columns.Length)
                {
                    // Status columns get an empty source and are filled below (Success,
                    // ErrorMessage) or left unset (ErrorStatusCode, ErrorDescription). Id and key
                    // columns take their values from keyValues under the same name.
                    skip = !columns[columnIndex].B().Equals("Success");
                    if (!skip)
                    {
                        columnSources[columnIndex] = "";
                        successIndex = columnIndex;
                    }
                    else
                    {
                        skip = !columns[columnIndex].B().Equals("ErrorStatusCode");
                        if (!skip)
                        {
                            columnSources[columnIndex] = "";
                        }
                        else
                        {
                            skip = !columns[columnIndex].B().Equals("ErrorMessage");
                            if (!skip)
                            {
                                columnSources[columnIndex] = "";
                                errorIndex = columnIndex;
                            }
                            else
                            {
                                skip = !columns[columnIndex].B().Equals("ErrorDescription");
                                if (!skip)
                                {
                                    columnSources[columnIndex] = "";
                                }
                                else
                                {
                                    skip = !useIdUrl || !columns[columnIndex].B().Equals("Id");
                                    if (!skip)
                                    {
                                        columnSources[columnIndex] = "Id";
                                    }
                                    else
                                    {
                                        skip = !keyColumns.ContainsValue(columns[columnIndex].B());
                                        if (!skip)
                                        {
                                            XOL iterator = keyColumns.C();
                                            while (iterator.qh())
                                            {
                                                string key = (string)iterator.qb();
                                                string keyColumn = (string)keyColumns.S(key);
                                                skip = !(keyColumn.Equals(columns[columnIndex].B()));
                                                if (!skip)
                                                {
                                                    columnSources[columnIndex] = keyColumn;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    columnIndex = columnIndex + 1;
                }
                // The Nth result is paired with the Nth row's keys, up to the shorter list, so 5
                // rows with 4 results write 4 lines.
                int count = cnl.w() > keys.w() ? keys.w() : cnl.w();
                int resultIndex = 0;
                while (resultIndex < count)
                {
                    XOj keyValues = (XOj)keys.R(resultIndex);
                    XjU result = (XjU)cnl.K(resultIndex);
                    string[] values = new string[columns.Length];
                    int valueIndex = 0;
                    while (valueIndex < columnSources.Length)
                    {
                        skip = XDz.WB(columnSources[valueIndex]);
                        if (!skip)
                        {
                            values[valueIndex] = (string)keyValues.S(columnSources[valueIndex]);
                        }
                        valueIndex = valueIndex + 1;
                    }
                    string errorMessage = result.n("error_message");
                    skip = !(successIndex > (-1));
                    if (!skip)
                    {
                        // Success is True when the result carries no error_message, and False
                        // otherwise.
                        values[successIndex] = XDz.WB(errorMessage) ? "True" : "False";
                    }
                    skip = !(errorIndex > (-1));
                    if (!skip)
                    {
                        values[errorIndex] = errorMessage;
                    }
                    tables.v("LastResultInfo", columns, values);
                    resultIndex = resultIndex + 1;
                }
                tables.H(tempTable);
            }
        }
        /// <summary>
        /// Returns the same fixed info block as the search operation.
        /// </summary>
        public string ET()
        {
            XOa info = new XOa();
            info.ah("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.ah("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.ah("<output name='id'             desc='Id of the returned entity.' />");
            info.ah("<output name='*'              desc='Entities may be returned with many values.' />");
            info.ah("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        /// <summary>
        /// Same callback as the search class: converts each item through XkG and appends it to cnl.
        /// </summary>
        public void sp(XUz item)
        {
            XjU row = ((XkG)(object)item).w();
            cnl.Add(row);
        }
        /// <summary>
        /// Navigation column metadata by column name, filled through o when a link value must be
        /// turned into an id URL.
        /// </summary>
        internal XOU<string, XUz> navigationColumns = new XOU<string, XUz>();
    }
}
