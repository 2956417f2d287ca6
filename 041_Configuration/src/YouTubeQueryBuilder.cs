/*
 * Turns a parsed query into a YouTube Data API request URL, exposed as the virtual connection
 * property YOUTUBE_SELECT. ResolveValue asks __getVirtualPropertyValue first and falls back to the
 * base class when that yields nothing. __getSelectString__ resets QueryParameters, adds part,
 * order and limit entries, then either parameters taken from the condition tree or table defaults.
 * It then validates the id and time filters and joins everything through __getFilterString__.
 * QueryParameters is instance state rebuilt on every call, so the helpers must run in this order
 * on the same instance.
 */
namespace Configuration
{
internal class YouTubeQueryBuilder : gV
{
    internal string DefaultValue = "";
    /// <summary>
    /// A parameter with exactly this name counts as an id filter in the validation step.
    /// </summary>
    internal string IdParameterName = "id";
    /// <summary>
    /// Filled in insertion order by __getSelectString__ and its helpers; __getFilterString__ relies
    /// on that order to group consecutive part values.
    /// </summary>
    public hOJ<QueryParameter> QueryParameters;
    public override hOJ<string> GetSelectionKeys()
    {
        hOJ<string> connectionPropNames = base.GetSelectionKeys();
        connectionPropNames.Add("YOUTUBE_SELECT");
        return connectionPropNames;
    }
    public override string ResolveValue(string key, YC connectionProps)
    {
        string value = __getVirtualPropertyValue(key, connectionProps);
        // A null or empty virtual value counts as unset, so base.ResolveValue handles every key
        // other than YOUTUBE_SELECT.
        bool isPropSet = value != null && value.Length > 0;
        if (!isPropSet)
        {
            value = base.ResolveValue(key, connectionProps);
        }
        return value;
    }
    public YouTubeQueryBuilder()
    {
    }
    // Returns the value of the field after evaluating the table mapping.
    private static string EvaluateFieldValue(ms expr, hOJ<Yb> mapping)
    {
        string value = "";
        // The mapping is consulted only when expr.x.T() holds and mapping is non-null; a missing
        // entry or null e then yields "". With a null mapping the raw expr.x.azy is used, even
        // when T() holds.
        if (expr.x.T() && mapping != null)
        {
            Yb entry = Yg.R(mapping, expr.x.azy);
            if (entry != null && entry.e != null)
            {
                value = string.Concat(entry.e);
            }
        }
        else
        {
            value = expr.x.azy;
        }
        return value;
    }
    // Returns a query string for this object by mapping property values to their view-specific counterparts.
    private string __getVirtualPropertyValue(string key, YC connectionProps)
    {
        // Uses the first non-null result of f.D(), f.A(), f.v() and f.Q(), tried in that order.
        mQ query = connectionProps.f.D();
        if (query == null)
        {
            query = connectionProps.f.A();
            if (query == null)
            {
                query = connectionProps.f.v();
                if (query == null)
                    query = connectionProps.f.Q();
            }
        }
        // Only YOUTUBE_SELECT builds a URL; other keys get "", which ResolveValue treats as unset.
        if (hdW.R(key, "YOUTUBE_SELECT"))
            return __getSelectString__(query, connectionProps);
        return "";
    }
    private string __getSelectString__(mQ q, YC connectionProps)
    {
        // A fresh list per call keeps parameters from a previous query out of this URL.
        QueryParameters = new hOJ<QueryParameter>();
        hOJ<string> columns = q.w();
        string[] columnNames = new string[columns.w()];
        // Parts are filled in for SELECT * and for named columns, since every request needs a
        // part; an empty first column adds no part parameters, and a table missing from this list
        // also gets none.
        if ((hUd.Ed(columns.S(0), "*") || !hUd.xU(columns.S(0))))
        {
            // Each table gets a fixed list of part names regardless of which columns were
            // selected; for example Captions yields part=id, then part=snippet.
            if (hUd.Ed(q.azh, "Activities"))
                columnNames = new string[] { "contentDetails", "id", "snippet" };
            else if ((hUd.Ed(q.azh, "Captions") || hUd.Ed(q.azh, "Comments") || hUd.Ed(q.azh, "VideoAbuseReportReasons")))
                columnNames = new string[] { "id", "snippet" };
            else if (hUd.Ed(q.azh, "Channels"))
                columnNames = new string[] { "auditDetails", "brandingSettings", "contentDetails", "fennoNixwnerDetails", "id", "invideoPromotion", "localizations", "snippet", "statistics", "status", "topicDetails" };
            else if (hUd.Ed(q.azh, "ChannelSections"))
                columnNames = new string[] { "contentDetails", "id", "localizations", "snippet" };
            else if (hUd.Ed(q.azh, "CommentThreads"))
                columnNames = new string[] { "id", "replies", "snippet" };
            else if ((hUd.Ed(q.azh, "GuideCategories") || hUd.Ed(q.azh, "i18nLanguages") || hUd.Ed(q.azh, "i18nRegions") || hUd.Ed(q.azh, "Search") || hUd.Ed(q.azh, "VideoCategories")))
                columnNames = new string[] { "snippet" };
            else if (hUd.Ed(q.azh, "PlaylistItems"))
                columnNames = new string[] { "contentDetails", "id", "snippet", "status" };
            else if (hUd.Ed(q.azh, "Playlists"))
                columnNames = new string[] { "contentDetails", "id", "localizations", "player", "snippet", "status" };
            else if (hUd.Ed(q.azh, "Subscriptions"))
                columnNames = new string[] { "contentDetails", "id", "snippet", "subscriberSnippet" };
            else if (hUd.Ed(q.azh, "Videos"))
                columnNames = new string[] { "contentDetails", "fileDetails", "id", "liveStreamingDetails", "localizations", "player", "processingDetails", "recordingDetails", "snippet", "statistics", "status", "suggestions", "topicDetails" };
            // Each name becomes its own part entry; __getFilterString__ later merges consecutive
            // part entries into one comma-separated value.
            for (int i = 0; i < columnNames.Length; i++)
            {
                QueryParameters.Add(new QueryParameter("part", columnNames[i]));
            }
        }
        string sortOrder = __getOrderValue__(q, connectionProps);
        if (!hUd.xU(sortOrder))
        {
            QueryParameters.Add(new QueryParameter("order", sortOrder));
        }
        int limit = q.d;
        // -1 means no limit; any other value, including 0, is sent as a limit parameter.
        if (limit != -1)
        {
            QueryParameters.Add(new QueryParameter("limit", limit.ToString()));
        }
        // With a condition tree in q.azi its predicates become parameters; without one,
        // __addSearchForChart__ adds table defaults or rejects the query.
        if (q.azi != null)
        {
            __addSearchCriteria__(q.azi, connectionProps.k);
        }
        else
        {
            __addSearchForChart__(q);
        }
        
        // Validations
        int noOfIdFilters = 0;
        int noOfTimeFilters = 0;
        int noOfEndTimeFilters = 0;
        // Counts are by exact parameter name: the id name, end_time and begin_time.
        foreach (QueryParameter param in QueryParameters)
        {
            if (param.Name.Equals(IdParameterName))
                noOfIdFilters++;
            if (param.Name.Equals("end_time"))
                noOfEndTimeFilters++;
            if (param.Name.Equals("begin_time"))
                noOfTimeFilters++;
        }
        // With an id filter no time filter may appear and only one id is allowed; without one,
        // begin_time and end_time may each appear once. For example, id plus begin_time throws,
        // while begin_time plus end_time passes.
        if (noOfIdFilters > 0)
        {
            if ((noOfTimeFilters > 0 || noOfEndTimeFilters > 0))
                throw YouTubeErrorCatalog.CreateException("500", "Cannot filter by time and id");
            if (noOfIdFilters > 1)
                throw YouTubeErrorCatalog.CreateException("500", "Cannot filter by multiple ids");
        }
        else
        {
            if (noOfTimeFilters > 1 || noOfEndTimeFilters > 1)
                throw YouTubeErrorCatalog.CreateException("500", "Begin time and end time cannot be set more than once");
        }
        string url;
        // The table name's first letter is lowered for the path, so PlaylistItems becomes
        // playlistItems; hCb.f is prefixed and the query string appended.
        url = char.ToLower(q.azh[0]) + q.azh.Substring(1);
        url = hCb.f + url + __getFilterString__();

        return url;
    }
    // Returns order if ORDER BY filter is present in query
    private string __getOrderValue__(mQ q, YC connectionProps)
    {
        // An empty order list means no order parameter is sent.
        hOJ<mE> orderFilters = connectionProps.f.q.azk;
        if (orderFilters.w() == 0)
            return "";
        // Only CommentThreads, Search and Subscriptions accept ordering, and only by one column
        // from the fixed list below; any other table throws as soon as an order column is present.
        if ((hUd.Ed(q.azh, "CommentThreads") || hUd.Ed(q.azh, "Search") || hUd.Ed(q.azh, "Subscriptions")))
        {
            if (orderFilters.w() > 1)
                throw YouTubeErrorCatalog.CreateException("500", "You can order only using one column");
            if ((hUd.Ed(orderFilters.S(0).s, "alphabetical") || hUd.Ed(orderFilters.S(0).s, "date") || hUd.Ed(orderFilters.S(0).s, "rating") || hUd.Ed(orderFilters.S(0).s, "relevance") || hUd.Ed(orderFilters.S(0).s, "time") || hUd.Ed(orderFilters.S(0).s, "title") || hUd.Ed(orderFilters.S(0).s, "unread") || hUd.Ed(orderFilters.S(0).s, "videoCount") || hUd.Ed(orderFilters.S(0).s, "viewCount")))
            {
                // The sort column name itself becomes the order value; an empty q.azk yields ASC
                // instead.
                if (q.azk.w() == 0)
                    return "ASC";
                hOY<mE> enum_orders = q.azk.n();
                try
                {
                    while (enum_orders.MoveNext())
                    {
                        mE order = enum_orders.Current;
                        if (order.h == bz.t)
                            return orderFilters.S(0).s;
                        else
                            return orderFilters.S(0).s;
                    }
                }
                finally
                {
                    // The enumerator is disposed even though the loop returns on its first
                    // element.
                    if (enum_orders != null)
                        enum_orders.Dispose();
                }
            }
            else
            {
                throw YouTubeErrorCatalog.CreateException("500", "Column {0} is required", "ORDER BY Filter");
            }
        }
        else
        {
            throw YouTubeErrorCatalog.CreateException("500", "This table does not support ordering");
        }
        return "";
    }
    // Adds additional query string if BinaryExpression predicate like Select_Id = 'someId' is present
    private void __addSearchCriteria__(mO exprObj, hOJ<Yb> mapping)
    {
        // Binary nodes recurse into both sides, so nested conditions flatten into one parameter
        // list. Only the mb.u operator may join them, and it is checked after the left side has
        // already added its parameters.
        if (exprObj is md)
        {
            // Handle BinaryExpression
            md expr = (md)exprObj;
            __addSearchCriteria__(expr.V, mapping);
            if (expr.d != mb.u)
                throw YouTubeErrorCatalog.CreateException("500", "Operator {0} not supported", expr.d);
            __addSearchCriteria__(expr.r, mapping);
        }
        else
        {
            ms predicate = (ms)exprObj;
            string columnName = predicate.s.azy;
            string op = predicate.h;
            string value = EvaluateFieldValue(predicate, mapping);
            // Comparisons on Snippet_PublishedAt become publishedAfter and publishedBefore bounds.
            // "=" emits both after shifting the time with dateTime.w; "<" and ">" shift it once;
            // "<=" and ">=" use it as parsed.
            if (hUd.Ed(columnName, "Snippet_PublishedAt"))
            {
                string format = "yyyy-MM-dd'T'HH:mm:ssZ";
                hUr dateTime = hUr.p(value);
                if (op.Equals("="))
                {
                    dateTime.w(-1);
                    QueryParameters.Add(new QueryParameter("publishedAfter", hUd.xg(dateTime.C().C(format))));
                    dateTime.w(2);
                    QueryParameters.Add(new QueryParameter("publishedBefore", hUd.xg(dateTime.C().C(format))));
                }
                else if (op.Equals("<"))
                {
                    dateTime.w(-1);
                    QueryParameters.Add(new QueryParameter("publishedBefore", hUd.xg(dateTime.C().C(format))));
                }
                else if (op.Equals("<="))
                {
                    QueryParameters.Add(new QueryParameter("publishedBefore", hUd.xg(dateTime.C().C(format))));
                }
                else if (op.Equals(">"))
                {
                    dateTime.w(1);
                    QueryParameters.Add(new QueryParameter("publishedAfter", hUd.xg(dateTime.C().C(format))));
                }
                else if (op.Equals(">="))
                {
                    QueryParameters.Add(new QueryParameter("publishedAfter", hUd.xg(dateTime.C().C(format))));
                }
                else
                    throw YouTubeErrorCatalog.CreateException("500", "Operator {0} not supported", op);
            }
            else
            {
                // Any other column is sent under its own name with the value URI-escaped, and only
                // equality is accepted; a null value is sent as empty.
                if (op.Equals("="))
                    QueryParameters.Add(new QueryParameter(columnName, System.Uri.EscapeDataString(value ?? "")));
                else
                    throw YouTubeErrorCatalog.CreateException("500", "Operator {0} not supported", op);
            }
        }
    }
    private void __addSearchForChart__(mQ q)
    {
        // Without conditions, table defaults apply. For videos, entries are removed at positions
        // 1, 5 and 9, each index counted after the previous removal, and chart=mostPopular is
        // added. Tables tied to the user get mine=true and category tables get regionCode=US.
        // Tables that need an id or search term throw, and any other table gets nothing extra.
        string tblName = q.azh;
        if (hUd.Ed(tblName, "videos"))
        {
            this.QueryParameters.Remove(this.QueryParameters.S(1));
            this.QueryParameters.Remove(this.QueryParameters.S(5));
            this.QueryParameters.Remove(this.QueryParameters.S(9));
            QueryParameters.Add(new QueryParameter("chart", "mostPopular"));
        }
        else if ((hUd.Ed(tblName, "activities") || hUd.Ed(tblName, "channels") || hUd.Ed(tblName, "subscriptions") || (hUd.Ed(tblName, "playlists") || hUd.Ed(tblName, "channelSections"))))
        {
            this.QueryParameters.Add(new QueryParameter("mine", "true"));
        }
        else if (hUd.Ed(tblName, "guideCategories") || hUd.Ed(tblName, "videoCategories"))
        {
            this.QueryParameters.Add(new QueryParameter("regionCode", "US"));
        }
        else if (hUd.Ed(tblName, "comments") || hUd.Ed(tblName, "captions") || hUd.Ed(tblName, "playlistItems") || hUd.Ed(tblName, "commentThreads") || hUd.Ed(tblName, "search"))
        {
            throw YouTubeErrorCatalog.CreateException("500", "Not enough parameters in the condition. ID or search parameters are required!");
        }
    }
    // Converts the parameter criteria as a query string
    private string __getFilterString__()
    {
        string filterString = "";
        string suffix = "";
        // Pairs are joined as name=value with the name's first letter lowered, and a run of part
        // entries collapses into one value joined by %2C+. For example part id, part snippet,
        // order date gives ?part=id%2C+snippet&order=date.
        int noOfFilters = QueryParameters.w();
        if (noOfFilters > 0)
            filterString = filterString + "?";
        for (int i = 0; i < noOfFilters; i++)
        {
            var param = QueryParameters.S(i).Name;
            if (i == 0 || !hUd.Ed(param, "part"))
                suffix = char.ToLower(param[0]) + hdW.A(param, 1) + "=" + QueryParameters.S(i).Value;
            else
                suffix = QueryParameters.S(i).Value;
            if (i == noOfFilters - 1)
                filterString += suffix;
            else
            {
                if (hUd.Ed(QueryParameters.S(i + 1).Name, "part"))
                {
                    // This means that there are multiple values for part. Add comma at the end to seperate them
                    filterString = filterString + suffix + "%2C+";
                }
                else
                    filterString = filterString + suffix + "&";
            }
        }
        return filterString;
    }
    /// <summary>
    /// One name/value pair; names may repeat, as part does.
    /// </summary>
    public sealed class QueryParameter
    {
        public string Name;
        public string Value;
        public QueryParameter(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
}
