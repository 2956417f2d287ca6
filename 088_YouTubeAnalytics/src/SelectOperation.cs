/*
 * Select command for the reports endpoint set in Initialize. Execute stores the result of running
 * GetTableColumnsOperation as columns. 'groups' and 'groupitems' tables go straight to
 * HttpRequestOperation with the query's 'YOUTUBEANALYTICS_SELECT' value appended to the URL. Other
 * tables need a token, and the selected columns are sorted into dimension and metric lists. A
 * first page resolves profile, filter, dates, table index, paging, sort, metrics and dimensions
 * through columnXPaths and ColumnCatalog. A later page reuses the link and count from 'rows@next'.
 * PagedResultOperation then runs with this object as row callback, and OnRowRetrieved counts rows
 * and passes the next link on.
 */
using System;

namespace YouTubeAnalytics
{
  #region SelectOperation
  internal class SelectOperation : OperationBase, ICommand, IRowCallback
  {
    #region Private Fields
    /// <summary>
    /// '_query' and '_connection' contexts, read throughout the private helpers. They are set in
    /// Initialize, so Initialize must run first.
    /// </summary>
    private IRequestContext query;
    private IRequestContext connection;
    private IRequestContext[] columns;
    /// <summary>
    /// Filled once, from 'selectcolumns', by whichever of ResolveSelectedColumns or
    /// BuildSelectColumns runs first.
    /// </summary>
    private string[] selectColumns;
    /// <summary>
    /// Both start true. ResolveSelectedColumns sets them, and Execute uses them to choose catalog
    /// defaults or requested columns.
    /// </summary>
    private bool useDefaultMetrics = true;
    private bool useDefaultDimensions = true;
    /// <summary>
    /// Static and so shared by every SelectOperation. Initialize gives it eight slots in the
    /// '__httptestfile' branch and sets it to null otherwise.
    /// </summary>
    static public string[] queryParameters = null;
    private int rowCount = 0;
    /// <summary>
    /// Zero or less means no limit in Execute, ApplyPaging and OnRowRetrieved.
    /// </summary>
    private int rowLimit = 0;
    /// <summary>
    /// Lower-cased column name mapped to its xpath ('' when it has none). It turns user column
    /// names into API names for sort, filter, metrics and dimensions.
    /// </summary>
    private TypeMap<string,string> columnXPaths = null;
    #endregion

    #region ICommand Members
    public SelectOperation() {
    }
    
    public string GetDescription() {
        TextBuilder description = new TextBuilder();
        description.ix("<rsb:info                     desc='Perform a Google Analytics operation for the Core Reporting API.'>");
        description.ix("<input name='*'               desc='Inputs may vary for various operations.' />");
        description.ix("<output name='id'             desc='Id of the returned entity.' />");
        description.ix("<output name='*'              desc='Entities may be returned with many values.' />");
        description.ix("</rsb:info>");

        string result = description.ToString();
        return result;
    }
    #endregion

    #region Private Methods
    private void Initialize(CommandRequest request) {
        // ApiSettings.d and ApiSettings.C are static and are reassigned on every call, before V
        // runs with the request.
        ApiSettings.d = "<input name=profileid          desc='The profile to retrieve data for.' /><input name=metrics            desc='A list of comma-separated metrics.' /><input name=startdate          desc='Start date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=enddate            desc='End date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=dimensions         desc='A list of comma-separated dimensions for your Analytics data.' /><input name=filter             desc='Dimension or metric filters that restrict the data returned for your request.' />";
        ApiSettings.C = "https://www.googleapis.com/youtube/analytics/v1/reports";
        this.V(request);
        ILanguageService languageService = (ILanguageService)base.p.xJ("language.service");
        query = languageService.xx("_query");
        connection = languageService.xx("_connection");

        // Only this branch allocates queryParameters, which makes Execute copy the final
        // parameters into it.
        if (!StringHelper.Uf(connection.bS(""))) {
            base.B.Ry("__httptestfile", connection.bS(""));
            queryParameters = new string[8];
        }
        else {
            queryParameters = null;
        }

        // 'query:table' is what Execute later passes to ColumnCatalog.f to get the table index.
        base.B.Ry("query:table", query.bS("table"));
        base.B.Ry("connectionobject", connection.bS("connectionobject"));
    }

    /// <summary>
    /// Keys are lower-cased because every lookup lower-cases its name first, for example in
    /// GetFilter, GetMetrics and GetDimensions.
    /// </summary>
    private void BuildColumnMap() {
        columnXPaths = new TypeMap<string, string>();
        foreach (IRequestContext column in this.columns) {
            string xpath = column.bS("other:xpath");
            xpath = xpath == null ? "" : xpath;
            columnXPaths.p(column.bS("columnname").ToLower(), xpath);
        }
    }
    #endregion
  
    #region ICommand Members
    public void Execute(CommandRequest request) {
        this.Initialize(request);

        base.B.Ry("service", "reporting");

        this.columns = base.p.yi(new GetTableColumnsOperation(), base.B);
        string tableName = base.B.bS("tableName");
        // Example: table 'groups' requests D + 'groups' plus a value such as '?id=x' and returns.
        // No access-token check or reporting parameters are applied.
        if (tableName != null && (StringHelper.Lu(tableName, "groups") || StringHelper.Lu(tableName, "groupitems"))) {
            string url = YouTubeOperationBase.D + tableName;
            url += query.bS("YOUTUBEANALYTICS_SELECT");

            base.B.Ry("jsonPath", "/json/items");
            base.B.Ry("url", url);
            base.B.Ry("requesttype", "GET");

            base.p.yb(new HttpRequestOperation(), base.B);
            return;
        }

        // Reporting tables need a token. The groups branch above returns before reaching this
        // check.
        if (StringHelper.Uf(base.B.bS("oauthaccesstoken"))) {
            throw ExceptionFactory.I("GetAnalyticsDataException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
        }

        // Must run before BuildSelectColumns, which reads the default flags this sets.
        this.ResolveSelectedColumns();
        TextBuilder dimensionColumns = new TextBuilder();
        TextBuilder metricColumns = new TextBuilder();
        this.BuildSelectColumns(dimensionColumns, metricColumns);

        base.B.Ry("selectdimensioncolumns", dimensionColumns.ToString());
        base.B.Ry("selectmetriccolumns", metricColumns.ToString());
        // A non-empty 'rows@next' means a later page. The parts that StringHelper.I returns for
        // '|' give 'nextLink' (element 0) and rowCount (element 1, through StringHelper.Z with
        // default 0). The parameter building below is skipped.
        if (!StringHelper.Uf(base.p.xF("rows@next"))) {
            string[] nextPage = StringHelper.I(base.p.xF("rows@next"), true, "|");
            base.B.Ry("nextLink", nextPage[0]);
            rowCount = StringHelper.Z(nextPage[1], 0);
        }
        else {
            ColumnCatalog.K();
            // The column map must exist before GetFilter and, later, GetSortOrder, GetMetrics and
            // GetDimensions use it.
            this.BuildColumnMap();
            string profileId = GetProfileId();
            string filter = GetFilter();
            string startDate = GetDate(true);
            string endDate = GetDate(false);
            int tableIndex = ColumnCatalog.f(base.B.bS("query:table"));
            // A profile containing 'fennoNixwner' moves to the table index two further on, so 5
            // becomes 7. Without it, index 20 throws code 500 with ColumnCatalog.s(20) as
            // argument.
            if (profileId.IndexOf("fennoNixwner") != -1) {
                tableIndex += 2;
            }
            else if (tableIndex == 20) {
                object[] args = new object[1];
                args[0] = ColumnCatalog.s(tableIndex);
                throw ErrorFactory.CreateException("500", "Table {0} is available only to content owners. Please specifi the FennoNixwnerId property in the connection string.", args);
            }
            // The 'iscurated==true' test ignores letter case. A match passes the filter to
            // StringHelper.d with 'isCurated==1' and moves the index up one more, so with an owner
            // 5 becomes 8.
            if (filter.ToLower().Contains("iscurated==true")) {
                filter = StringHelper.d(filter, "iscurated==true", "isCurated==1");
                tableIndex++;
            }
            // Must run before queryParameters[6] reads 'maxresults' below.
            this.ApplyPaging(tableIndex);
            string sort = this.GetSortOrder(tableIndex);
            string metrics = "";
            string dimensions = "";
            if (tableIndex >= 0) {
                // With catalog table 5: both defaults true take catalog metrics and dimensions.
                // Only metrics true pairs catalog metrics with requested dimensions, and only
                // dimensions true the reverse. Neither takes the requested ones, each falling back
                // to the catalog when empty.
                if (this.useDefaultMetrics && this.useDefaultDimensions) {
                    metrics = ColumnCatalog.A(tableIndex);
                    dimensions = ColumnCatalog.U(tableIndex);
                }
                else if (this.useDefaultMetrics) {
                    metrics = ColumnCatalog.A(tableIndex);
                    dimensions = this.GetDimensions();
                }
                else if (this.useDefaultDimensions) {
                    metrics = this.GetMetrics();
                    dimensions = ColumnCatalog.U(tableIndex);
                }
                else {
                    metrics = this.GetMetrics();
                    if (StringHelper.Uf(metrics)) {
                        metrics = ColumnCatalog.A(tableIndex); //default metrics
                    }

                    dimensions = this.GetDimensions();
                    if (StringHelper.Uf(dimensions)) {
                        dimensions = ColumnCatalog.U(tableIndex); //default dimensions
                    }
                }

                // ColumnCatalog.h receives metrics with 1, dimensions with 0 and filter with 2 for
                // the same index, and K then gets the sort.
                ColumnCatalog.h(metrics, 1, tableIndex);
                ColumnCatalog.h(dimensions, 0, tableIndex);

                // An empty filter is replaced by ColumnCatalog.L for the table before being passed
                // on.
                if (StringHelper.Uf(filter)) {
                    filter = ColumnCatalog.L(tableIndex);
                }
                ColumnCatalog.h(filter, 2, tableIndex);
                ColumnCatalog.K(sort, tableIndex);
            }
            else { //Reset to default values if not provided by the both query and tables
                // Without a catalog table, empty requests fall back to the columns flagged
                // 'other:defaultmetric' or 'other:defaultdimension'.
                metrics = GetMetrics();
                if (StringHelper.Uf(metrics)) {
                    metrics = GetFlaggedColumns("other:defaultmetric");
                }

                dimensions = GetDimensions();
                if (StringHelper.Uf(dimensions)) {
                    dimensions = GetFlaggedColumns("other:defaultdimension");
                }
            }
            // Each entry that StringHelper.Ly returns for ',' goes through StringHelper.c with '-'
            // and ''. It is appended when metrics.Contains does not find it. Contains is a
            // substring test, so a name inside a longer metric counts as present.
            foreach (string sortColumn in StringHelper.Ly(sort, ",")) {
                string sortName = StringHelper.c(sortColumn, "-", "");
                if (!metrics.Contains(sortName)) {
                    metrics = metrics + "," + sortName;
                }
            }

            base.B.Ry("filter", filter);
            base.B.Ry("sort", sort);
            base.B.Ry("metrics", metrics);
            base.B.Ry("dimensions", dimensions);
            base.B.Ry("profileid", profileId);

            base.B.Ry("startdate", startDate);
            base.B.Ry("enddate", endDate);
            // Slot order is fixed: 0 dimensions, 1 metrics, 2 profile, 3 filter, 4 start date, 5
            // end date, 6 maxresults, 7 sort.
            if (queryParameters != null) {
                queryParameters[0] = dimensions;
                queryParameters[1] = metrics;
                queryParameters[3] = filter;
                queryParameters[7] = sort;
                queryParameters[2] = profileId;
                queryParameters[4] = startDate;
                queryParameters[5] = endDate;
                queryParameters[6] = base.B.bS("maxresults");
            }
        }
        // PagedResultOperation runs through CO only when there is no positive limit or fewer rows
        // have been counted than the limit.
        if (rowLimit <= 0 || rowCount < rowLimit) {
            ICommand pagedOperation = new PagedResultOperation();
            base.p.CO(pagedOperation, base.B, this);
        }
    }
    #endregion

    /// <summary>
    /// ColumnCatalog.C holds a maximum for each table, and -1 skips 'maxresults'. Example: a
    /// maximum of 200 with rowLimit 50 gives 50, and rowLimit 0 keeps 200. 'offset' is forwarded
    /// unchanged as 'startindex'.
    /// </summary>
    private void ApplyPaging(int tableIndex) {
        StringHelper.Z(query.bS("limit"), 0);
        if (!(tableIndex < 0 || ColumnCatalog.C[tableIndex] == -1)) {
            int maxResults = ColumnCatalog.C[tableIndex];
            if (rowLimit > 0 && rowLimit < maxResults) {
                maxResults = rowLimit;
            }
            base.B.Ry("maxresults", string.Concat(maxResults));
        }
        if (!StringHelper.Uf(query.bS("offset"))) {
            base.B.Ry("startindex", query.bS("offset"));
        }
    }

    /// <summary>
    /// Example: fennoNixwnerId 'X' gives 'fennoNixwner==X'. Otherwise channelid 'C' gives
    /// 'channel==C', and no channelid gives 'channel==MINE'. Execute tests the result for
    /// 'fennoNixwner' to shift the table index.
    /// </summary>
    private string GetProfileId() {
        string ownerId = connection.bS("fennoNixwnerId");
        string profileId;
        if (!StringHelper.Uf(ownerId)) {
            profileId = "fennoNixwner==" + ownerId;
        }
        else {
            ownerId = this.connection.bS("channelid");
            if (StringHelper.Uf(ownerId)) {
                ownerId = "channel==MINE";
            }
            else {
                ownerId = "channel==" + ownerId;
            }
            profileId = ownerId;
        }
        return profileId;
    }
    
    /// <summary>
    /// Removes 'ga%3a' and 'ga:' from AnalyticsOrderBy, then passes each key and its xpath to
    /// StringHelper.d. An empty result falls back to 'defaultSort', then to ColumnCatalog.c for
    /// catalog tables, and otherwise stays empty.
    /// </summary>
    private string GetSortOrder(int tableIndex) {
        KeyEnumerator keys = this.columnXPaths.m();
        string orderBy = this.query.bS("AnalyticsOrderBy");

        orderBy = orderBy.Replace("ga%3a", "").Replace("ga:", "");

        keys = this.columnXPaths.m();

        while (keys.bJ()) {
            string key = (string)keys.bl();
            orderBy = StringHelper.d(orderBy, key, this.columnXPaths.s(key));
        }

        if (StringHelper.Uf(orderBy)) {
            string defaultSort = base.B.bS("defaultSort");
            if (!StringHelper.Uf(defaultSort)) {
                orderBy = defaultSort;
            }
            else if (tableIndex >= 0) {
                orderBy = ColumnCatalog.c(tableIndex);
            }
        }

        return orderBy;
    }

    /// <summary>
    /// Reads AnalyticsStartDate or AnalyticsEndDate. A comma after the first character throws, so
    /// 'a,b' is rejected but ',a' is not. StringHelper.OL is tried with 'yyyy-MM-dd'. An empty
    /// start date takes the 'yesterday' formatter and an empty end date the 'today' one.
    /// </summary>
    private string GetDate(bool isStartDate) {
        string date = "";
        DateFormatter today, yesterday;

        if (isStartDate) {
            date = this.query.bS("AnalyticsStartDate");
        }
        else {
            date = this.query.bS("AnalyticsEndDate");
        }

        if (date != null && date.IndexOf(',') > 0) {
            if (isStartDate) {
                throw ExceptionFactory.I("GetAnalyticsDataException", "Only one value can be set for StartDate.");
            }
            throw ExceptionFactory.I("GetAnalyticsDataException", "Only one value can be set for EndDate.");
        }

        try {
            date = StringHelper.OL(date, "yyyy-MM-dd");
        }
        catch (System.Exception) {
            //just means the format isn't standard
        }

        today = DateFormatter.N();
        yesterday = DateFormatter.N();
        yesterday.c(-1);

        if (isStartDate) {
            date = StringHelper.Uf(date) ? yesterday.w("yyyy-MM-dd") : date;
        }
        else {
            date = StringHelper.Uf(date) ? today.w("yyyy-MM-dd") : date;
        }

        // Only end dates have 'Today' replaced, case-sensitively. A start value 'Today' is only
        // lower-cased below.
        if (!isStartDate) {
            date = date.Replace("Today", today.w("yyyy-MM-dd"));
        }

        // Lower-cases everything and then restores the 'daysAgo' spelling, so '7DaysAgo' becomes
        // '7daysAgo'.
        return date.ToLower().Replace("daysago", "daysAgo");
    }

    /// <summary>
    /// Removes 'ga%3a' and 'ga:' from AnalyticsFilter. For each part that StringHelper.Ly returns
    /// for ';', and the left item that Ly returns for '==', a known lower-cased name is replaced by
    /// its xpath. A final ';' or ',' is then removed.
    /// </summary>
    private string GetFilter() {
        string filter = query.bS("AnalyticsFilter");

        filter = filter.Replace("ga%3a", "").Replace("ga:", "");

        string[] parts = StringHelper.Ly(filter, ";");

        foreach (string part in parts) {
            string[] pair = StringHelper.Ly(part, "==");
            string key = pair[0].ToLower();
            if (!StringHelper.Uf(key) && this.columnXPaths.ContainsKey(key)) {
                // string.Replace is case-sensitive and replaces every occurrence of pair[0],
                // including any inside values.
                filter = filter.Replace(pair[0], this.columnXPaths.s(key));
            }
        }

        if (filter.Length > 0 && (filter.EndsWith(";") || filter.EndsWith(","))) {
            filter = TextHelper.B(filter, 0, filter.Length - 1);
        }

        return filter;
    }

    /// <summary>
    /// Joins with commas the 'other:xPath' value of each column whose flag StringHelper.LL accepts,
    /// with false as the default.
    /// </summary>
    private string GetFlaggedColumns(string flag) {
        TextBuilder result = new TextBuilder();

        foreach (IRequestContext column in this.columns) {
            if (StringHelper.LL(column.bS(flag), false)) {
                if (result.I() > 0) {
                    result.ix(",");
                }
                result.ix(column.bS("other:xPath"));
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Each name in AnalyticsMetrics is lower-cased, mapped through columnXPaths, and passed with
    /// the builder to ColumnCatalog.j.
    /// </summary>
    private string GetMetrics() {
        TextBuilder result = new TextBuilder();
        StringList<string> metricNames = new StringList<string>();
        string[] requested = StringHelper.I(this.query.bS("AnalyticsMetrics"), true, ",");

        foreach (string metric in requested) {
            metricNames.Add(this.columnXPaths.s(metric.ToLower()));
        }

        foreach (string metricName in metricNames) {
            ColumnCatalog.j(result, metricName);
        }

        return result.ToString();
    }

    /// <summary>
    /// Same mapping as GetMetrics for AnalyticsDimensionsSelectCols, except that a null result from
    /// StringHelper.I leaves the output ''.
    /// </summary>
    private string GetDimensions() {
        TextBuilder result = new TextBuilder();
        string[] requested = StringHelper.I(this.query.bS("AnalyticsDimensionsSelectCols"), true, ",");

        if (requested != null) {
            for (int index = 0; index < requested.Length; index++) {
                requested[index] = this.columnXPaths.s(requested[index].ToLower());
            }
            foreach (string dimension in requested) {
                ColumnCatalog.j(result, dimension);
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Sets the default flags. Both become false if connection or query is null, and both become
    /// true when the first selection is '*'. Both become false when any table column is left out of
    /// the selection. Dimensions default again when no selected column has 'other:dimension'.
    /// Example: with columns views and country (a dimension), selecting only 'views' gives metrics
    /// false and dimensions true.
    /// </summary>
    private void ResolveSelectedColumns() {
        if (connection == null || query == null) {
            this.useDefaultMetrics = false;
            this.useDefaultDimensions = false;
            return;
        }

        if (selectColumns == null) {
            selectColumns = StringHelper.I(query.bS("selectcolumns"), true, ",");
        }

        // '*' returns before the name check, so a selection such as '*,bogus' raises no error.
        if (selectColumns.Length > 0 && selectColumns[0].Equals("*")) {
            this.useDefaultMetrics = true;
            this.useDefaultDimensions = true;
            return;
        }

        foreach (IRequestContext column in this.columns) {
            string columnName = column.bS("columnname");
            if (columnName == null) {
                continue;
            }
            columnName = columnName.ToLower();

            bool found = false;
            foreach (string selected in selectColumns) {
                if (selected.ToLower().Equals(columnName)) {
                    found = true;
                    break;
                }
            }

            // A single unselected column is enough to drop both defaults, so the loop stops there.
            if (!found) {
                this.useDefaultMetrics = false;
                this.useDefaultDimensions = false;
                break;
            }
        }

        bool hasDimension = false;
        foreach (string selected in selectColumns) {
            bool matched = false;
            foreach (IRequestContext column in this.columns) {
                if (selected.ToLower().Equals(column.bS("columnname").ToLower())) {
                    if (!hasDimension) {
                        // Once true, hasDimension stays true while the loop still checks every
                        // remaining name.
                        hasDimension = StringHelper.LL(column.bS("other:dimension"), false);
                    }
                    matched = true;
                    break;
                }
            }

            // Any selected name that matches no table column throws 'Unrecognized column {0}.'
            // with that name.
            if (!matched) {
                object[] args = new object[1];
                args[0] = selected;
                throw ExceptionFactory.I("GetAnalyticsDataException", "Unrecognized column {0}.", args);
            }
        }

        if (!hasDimension) {
            this.useDefaultDimensions = true;
        }
    }

    /// <summary>
    /// Fills the comma-joined dimension and metric lists used for 'selectdimensioncolumns' and
    /// 'selectmetriccolumns'. Both come from the selection, unless both defaults are on, in which
    /// case they come from every table column. Example: 'Country,views,startdate', with country a
    /// dimension, gives 'country' and 'views'.
    /// </summary>
    private void BuildSelectColumns(TextBuilder dimensionColumns, TextBuilder metricColumns) {
        if (!(this.useDefaultMetrics && this.useDefaultDimensions)) {
            if (selectColumns == null) {
                selectColumns = StringHelper.I(query.bS("selectcolumns"), true, ",");
            }
            foreach (string selected in selectColumns) {
                string columnName = selected.ToLower();
                // startdate and enddate are left out of both lists.
                if (columnName.Equals("startdate") || columnName.Equals("enddate")) {
                    continue;
                }
                bool isDimension = false;
                foreach (IRequestContext column in this.columns) {
                    if (columnName.Equals(column.bS("columnname").ToLower())) {
                        isDimension = StringHelper.LL(column.bS("other:dimension"), false);
                        break;
                    }
                }
                // Names that match no column stay false here and so are listed as metrics.
                if (isDimension) {
                    if (dimensionColumns.I() > 0) {
                        dimensionColumns.ix(",");
                    }
                    dimensionColumns.ix(columnName);
                }
                else {
                    if (metricColumns.I() > 0) {
                        metricColumns.ix(",");
                    }
                    metricColumns.ix(columnName);
                }
            }
        }
        else {
            foreach (IRequestContext column in this.columns) {
                string columnName = column.bS("columnname").ToLower();
                if (columnName.Equals("startdate") || columnName.Equals("enddate")) {
                    continue;
                }
                bool isDimension = StringHelper.LL(column.bS("other:dimension"), false);
                if (isDimension) {
                    if (dimensionColumns.I() > 0) {
                        dimensionColumns.ix(",");
                    }
                    dimensionColumns.ix(columnName);
                }
                else {
                    if (metricColumns.I() > 0) {
                        metricColumns.ix(",");
                    }
                    metricColumns.ix(columnName);
                }
            }
        }
    }

    #region IRowCallback Members

    /// <summary>
    /// Counts rows while under the limit. A row with a 'nextLink' gets 'rows@next' as that link,
    /// '|' and the count, for example 'L|25', which is the form Execute reads back. xb is not
    /// called for rows past the limit.
    /// </summary>
    public void OnRowRetrieved(IRequestContext row) {
        if (!(this.rowLimit > 0 && this.rowCount >= this.rowLimit))
        {
            this.rowCount++;

            string nextLink = row.bS("nextLink");

            if (!StringHelper.Uf(nextLink)) {
                row.Ry("rows@next", nextLink + "|" + this.rowCount);
            }

            base.p.xb();
        }
    }
    #endregion
  }
  #endregion
}
