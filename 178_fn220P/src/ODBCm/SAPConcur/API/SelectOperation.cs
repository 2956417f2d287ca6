/*
 * Runs SELECT queries against Concur. execute builds the request URL with paging, row XPaths and
 * aggregate column mappings, then sends it with this class or a trip-specific handler as callback.
 * AddRow builds the column map on the first row of each response, appends synthetic columns whose
 * values live in aggregateLocation, and reports the next page for V4 endpoints. It then outputs
 * every row. The "forms" table repeats the request once per indexed value, resetting the
 * per-response state each time.
 */
using System;
using System.Data;
using System.Data.Common;

using ODBCm.Schema;

namespace ODBCm.SAPConcur.API
{
  class SelectOperation : ConcurOperation, ICatalogVisitor, ICallbackHandler {
    /// <summary>
    /// Column name to index map, taken from the first row's column map and then extended by
    /// addColumn.
    /// </summary>
    private CaseInsensitiveHashtable columns;
    internal IPageProvider pageProvider;
    /// <summary>
    /// Reset to true before each request in executeCallOfDynamicTable, so each response rebuilds
    /// the column map.
    /// </summary>
    bool isFirstRow = true;
    /// <summary>
    /// Name of the synthetic column that carries parentKey in each row; set to "code" for the forms
    /// table.
    /// </summary>
    private string querySlicerId = "";
    private string parentKey = "";
    private OrderedMap<string, string> columnAliases = new OrderedMap<string, string>();
    /// <summary>
    /// Maps an output column index to the constant value of a synthetic column such as iscanceled
    /// or the slicer column.
    /// </summary>
    private CaseInsensitiveHashtable aggregateLocation = new CaseInsensitiveHashtable();
    private bool isOData = false;
    private bool isListItemsv4 = false;
    private bool isUserDetailsResource = false;
    /// <summary>
    /// True when rows@next carries a search token, which is then kept in the next-page value.
    /// </summary>
    private bool pageTokenParamPresent = false;

    public void execute(ISource source) {

      initialize(source);

      pageProvider = (IPageProvider)context.get("PageProvider");

      string queryUrl = null;
      // Paging cursor from the previous page; null on the first page.
      string nextODATAURL = source.getConfigValue("rows@next");
      isListItemsv4 = evdeFen.Common.StringUtilities.EqualsIgnoreCase("listitemsv4", this.tableName);
      isUserDetailsResource = evdeFen.Common.StringUtilities.EqualsIgnoreCase("usersDetails", this.tableName);

      if (isListItemsv4) {
        // Example for listitemsv4: null or a short value like "3" is an offset with no token.
        // "abc123:3" gives search "abc123" and offset "3". A longer value with no colon is used
        // alone as the search token.
        if (nextODATAURL == null || nextODATAURL.Length <= 4) {
          query.setOffset(nextODATAURL);
          pageTokenParamPresent = false;
        } else if (nextODATAURL.IndexOf(':') > -1) {
          string[] nextPageToken = evdeFen.Common.StringUtilities.SafeSplit(nextODATAURL, ":");
          query.setSearch(nextPageToken[0]);
          query.setOffset(nextPageToken[1]);
          pageTokenParamPresent = true;
        } else {
          query.setSearch(nextODATAURL);
          pageTokenParamPresent = true;
        }
      } else {
        // For other tables the cursor goes to setLimit; for non-V4 endpoints createUrlFromNextLink
        // below also parses it.
        query.setLimit(nextODATAURL);
      }

      this.querySlicerId = source.getConfigValue("querySlicerId");
      query.setQuerySlicerId(querySlicerId);
      query.setTarget(selectedColumns, table.getTableName());

      this.isOData = evdeFen.Common.StringUtilities.ParseBool(source.getConfigValue("other:isV4Endpoint"), false);
      if (this.isOData) {
        // "api/" is removed from baseUrl for V4 endpoints. Without a cursor, queryUrl stays null
        // and the URL is built from the resource path when the request is sent.
        baseUrl = evdeFen.Common.StringUtilities.ReplaceIgnoreCase(baseUrl, "api/", "");

        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(nextODATAURL)) {
          if (pageTokenParamPresent) {
            queryUrl = getFullUrlAndEvaluateQuotaAndQueryRestriction(query.getSearchResourcePath());
          } else {
            queryUrl = getFullUrlAndEvaluateQuotaAndQueryRestriction(query.getResourcePath());
          }
        }
      } else {
        queryUrl = this.createUrlFromNextLink(nextODATAURL);
      }

      this.parentKey = query.getParentKey();

      bool isReportDetailsRelated = evdeFen.Common.StringUtilities.ParseBool(source.getConfigValue("isReportDetailsRelated"), false);
      string originalRepeatOdataXPath = "";
      if (isReportDetailsRelated) {
        // Report-detail tables may define several row XPaths; each value is set under the "#" key
        // in turn.
        for (int i = 0; i < source.getAttributeCount("other:repeatElementXPath"); i++) {
          this.requestParameters.SetValue("repeatElementXPath#", source.getAttributeValue("other:repeatElementXPath", i));
        }
      } else {
        originalRepeatOdataXPath = source.getConfigValue("other:repeatElementXPath");
        if (evdeFen.Common.StringUtilities.IsNullOrWhitespace(originalRepeatOdataXPath)) {
          originalRepeatOdataXPath = mapEntry.getAttributeValueAsString("other:repeatElementXPath");
        }
        // Raw requests always read the whole JSON document as the row source.
        originalRepeatOdataXPath = query.isRawRequest() ? "/json" : originalRepeatOdataXPath;
        this.requestParameters.SetValue("repeatElementXPath", originalRepeatOdataXPath);
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(source.getConfigValue("other:subRepeatElementXPath"))) {
          requestParameters.SetValue("subRepeatElementXPath", source.getConfigValue("other:subRepeatElementXPath"));
        }
      }

      foreach (Column column in tableDefinition.getColumns()) {
        DriverUtilities.setupColumnAggregate(column, columnAliases, "other:internalName");
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(column.getAttributeValueAsString("other:aggregate"))) {
          // For listitemsv4 the aggregate path is prefixed with the row XPath, and the column name
          // is recorded alongside it.
          if (isListItemsv4) {
            this.requestParameters.SetValue("other:aggregate" + "#", originalRepeatOdataXPath + "/" + column.getAttributeValueAsString("other:aggregate"));
            this.requestParameters.SetValue("aggregatenames" + "#", column.getName());
          } else {
            DriverUtilities.copyColumnAttributesFromSourceToDestination(column, this.requestParameters, "other:aggregate", "other:aggregate" + "#", "aggregatenames" + "#");
          }
        }
      }

      this.requestParameters.SetValue("requestType", "GET");
      this.requestParameters.SetValue("requestOperation", "select");

      // Dispatch is by table name. An exact, case-sensitive "forms" loops over indexed values,
      // listitemsv4 is handled here, and every other table goes through
      // recordMetaInfoAndSendRequest.
      if (this.tableName.Equals("forms")) {
        executeCallOfDynamicTable(queryUrl);
      } else if (isListItemsv4) {
        // A cursor-derived URL takes precedence; otherwise the resource path is used with paging
        // parameters added.
        this.requestParameters.SetValue("url", !evdeFen.Common.StringUtilities.IsNullOrWhitespace(queryUrl) ? queryUrl : getFullUrlAndEvaluateQuotaAndQueryRestriction(query.getResourcePath()));
        this.requestParameters.SetValue("tableName", this.tableName);
        context.executeRequest(new RestRequest(), requestParameters, this);
      } else {
        this.requestParameters.SetValue("url", !evdeFen.Common.StringUtilities.IsNullOrWhitespace(queryUrl) ? queryUrl : getFullUrlAndEvaluateQuotaAndQueryRestriction(query.getResourcePath()));
        recordMetaInfoAndSendRequest(source);
      }
    }

    private string getFullUrlAndEvaluateQuotaAndQueryRestriction(string resourcePath) {
      string queryUrl = appendPagingParameters(resourcePath);
      return queryUrl;
    }

    /// <summary>
    /// Raw requests get no paging. With no filter properties the generic limit rules apply, and
    /// filter properties that are not OData compliant also get no paging parameter. Example for an
    /// OData-compliant table with page size 100: PageSize 25 or 100 adds param=100 when the
    /// parameter is required, PageSize 50 adds param=50, and PageSize 0 or 200 logs a warning and
    /// uses the default page size.
    /// </summary>
    private string appendPagingParameters(string resourcePath) {
      string url;
      if (query.isRawRequest()) {
        url = baseUrl + resourcePath;
      } else {
        FilterProperties fp = FilterPropertyColl.getFilterPropertiesFromTableName(this.tableName);
        int pageSize = evdeFen.Common.StringUtilities.ParseInt(connection.GetValue("PageSize"), 25);
        // "&" when the path already has a query string, else "?".
        string separator = evdeFen.Common.StringUtilities.Contains(resourcePath, "?", true) ? "&" : "?";
        if (fp == null) {
          url = createUrlWithLimit(resourcePath, pageSize);
        } else if (fp.IsODataCompliant()) {
          if (pageSize == 25 || pageSize == fp.GetPageSize()) {
            if (fp.IsParamRequired()) {
              url = baseUrl + resourcePath + separator + fp.GetParam() + "=" + fp.GetPageSize();
            } else {
              url = baseUrl + resourcePath;
            }
          } else if (pageSize > 0 && pageSize < fp.GetPageSize()) {
            url = baseUrl + resourcePath + separator + fp.GetParam() + "=" + pageSize;
          } else {
            ConnectionWarnings.Add(connection, evdeFen.Common.StringUtilities.Format("Invalid PageSize value '{0}' for table '{1}'. Reverting to table default '{2}'", new string[] { "" + pageSize, this.tableName, "" + fp.GetPageSize() }));
            if (fp.IsParamRequired()) {
              url = baseUrl + resourcePath + separator + fp.GetParam() + "=" + fp.GetDefaultPageSize();
            } else {
              url = baseUrl + resourcePath;
            }
          }
        } else {
          url = baseUrl + resourcePath;
        }
      }
      return url;
    }

    private string createUrlWithLimit(string resourcePath, int pageSize) {
      string url;
      // Valid limits are 1 to 100. Example: 50 appends "limit=50", 25 appends nothing, and 0 or
      // 101 log a warning and append nothing.
      if (pageSize > 100 || pageSize < 1) {
        ConnectionWarnings.Add(connection, evdeFen.Common.StringUtilities.Format("Invalid PageSize value '{0}' for table '{1}'. Reverting to table default '{2}'", new string[] { "" + pageSize, this.tableName, "25" }));
        url = baseUrl + resourcePath;
      } else if (pageSize == 25) {
        url = baseUrl + resourcePath;
      } else {
        url = baseUrl + resourcePath + (evdeFen.Common.StringUtilities.Contains(resourcePath, "?", true) ? "&" : "?") + "limit=" + pageSize;
      }
      return url;
    }

    /// <summary>
    /// The substring checks are case-sensitive and ordered, so a name containing "seat" goes to the
    /// seats handler even if it also contains "charge". Every handler receives parentKey as its
    /// trip id.
    /// </summary>
    private void recordMetaInfoAndSendRequest(ISource source) {
      if (this.tableName.Contains("seat")) {
        context.executeRequest(new RestRequest(), requestParameters, new TripSeatsHandler(source, parentKey, tableDefinition));
      } else if (this.tableName.Contains("charge")) {
        context.executeRequest(new RestRequest(), requestParameters, new TripChargesHandler(source, parentKey));
      } else if (this.tableName.Contains("tripbookingsegments")) {
        context.executeRequest(new RestRequest(), requestParameters, new TripSegmentsHandler(source, parentKey, tableDefinition));
      } else {
        context.executeRequest(new RestRequest(), requestParameters, this);
      }
    }

    /// <summary>
    /// Each indexed value triggers a separate request with a fresh column map and fresh aggregate
    /// values. Unless queryUrl is set, the value is appended to the resource path; it is emitted in
    /// the "code" column.
    /// </summary>
    private void executeCallOfDynamicTable(string queryUrl) {
      ItemList<string> valuesToLookUp = this.getIndexedValueKeys();
      foreach (string indexedValueRequired in valuesToLookUp) {
        this.querySlicerId = "code";
        this.parentKey = indexedValueRequired;
        isFirstRow = true;
        aggregateLocation = new CaseInsensitiveHashtable();
        this.requestParameters.SetValue("url", !evdeFen.Common.StringUtilities.IsNullOrWhitespace(queryUrl) ? queryUrl : baseUrl + query.getResourcePath() + parentKey);
        context.executeRequest(new RestRequest(), this.requestParameters, this);
      }
    }

    public void AddRow(IResultMap results) {
      if (isFirstRow) {
        // The column map from the first row is reused for all later rows of the same response.
        columns = (CaseInsensitiveHashtable)results.getColumnMap();
        DriverUtilities.mergeColumnAliases(columns, columnAliases);
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(parentKey)) {
          // Adds the parent key as a constant column named by querySlicerId, for example a "code"
          // column holding the form key.
          addColumn(querySlicerId, parentKey);
        }
        if (this.tableName.StartsWith("trip")) {
          addColumn("iscanceled", "false");
        }
        DriverUtilities.evaluateNecessaryColumns(columns, tableDefinition, table.getColumns(), aggregateLocation, "other:mirrortooutput");
        isFirstRow = false;
        if (isOData) {
          string nextPage = "";
          if (isListItemsv4) {
            // Example: currentPage 2 of totalPages 5 without a token gives next page "3"; on the
            // last page nextPage stays empty.
            int currentPage = evdeFen.Common.StringUtilities.ParseInt(results.GetValue("currentPage"), 1);
            int totalPages = evdeFen.Common.StringUtilities.ParseInt(results.GetValue("totalPages"), 1);
            if (currentPage < totalPages) {
              if (pageTokenParamPresent) {
                nextPage = context.getConfigValue("rows@next") + ":" + evdeFen.Common.StringUtilities.IntToString(currentPage + 1);
              } else {
                nextPage = evdeFen.Common.StringUtilities.IntToString(currentPage + 1);
              }
            }
          } else {
            // Pages step by a fixed 100 results. Example: startIndex 1 and totalResults 250 give
            // next page "101"; totalResults 100 gives an empty next page.
            int startIndex = evdeFen.Common.StringUtilities.ParseInt(results.GetValue("startIndex"), 1);
            int totalResults = evdeFen.Common.StringUtilities.ParseInt(results.GetValue("totalResults"), 1);
            if (totalResults >= startIndex + 100) {
              nextPage = "" + (startIndex + 100);
            }
          }
          // Set once per response, from the first row only.
          pageProvider.setNextPage(nextPage);
        }
      }
      ResultMap outRow = (ResultMap)results.getRowMap();
      if (this.tableName.StartsWith("trip")) {
        evaluateTripIsCancelled(outRow);
      }
      DriverUtilities.convertPopulateMirrorToOutputsColumns(columns, outRow, aggregateLocation);

      if (isListItemsv4) {
        string nextV4 = results.GetValue("id");
        // A missing hasChildren counts as true, so the item's id is passed on as the next-page
        // value.
        bool hasChildren = evdeFen.Common.StringUtilities.ParseBool(results.GetValue("hasChildren"), true);
        if (hasChildren == true) {
          pageProvider.setNextPage(nextV4);
        }
      } else if (isUserDetailsResource && results.GetValue("error_message") != null) { // active and user fields are not present for the inactive user
        // A message containing "InActive User" sets Active to "false" on the results before the
        // row is output.
        if (evdeFen.Common.StringUtilities.Contains(results.GetValue("error_message"), "InActive User", true)) {
          results.SetValue("Active", "false");
        }
      }
      context.output();
    }

    /// <summary>
    /// Sets the row's iscanceled value to "true" when the tripstatus column holds "2", else
    /// "false". It writes into aggregateLocation at the iscanceled index, so the value is replaced
    /// for every row rather than kept from the first.
    /// </summary>
    private void evaluateTripIsCancelled(ResultMap outRow) {
      string tripState = "false";
      // Requires addColumn("iscanceled") to have run on the first row, which happens for every
      // table whose name starts with "trip".
      int index = (int)columns.Get("iscanceled");
      if (columns.ContainsKey("tripstatus")) {
        int canceledIdx = (int)columns.Get("tripstatus");
        if (outRow.getColumnCount() >= canceledIdx) {
          string status = (string)outRow.GetValue(canceledIdx);
          if (status.Equals("2")) {
            tripState = "true";
          }
        }
      }
      aggregateLocation.Put(index, tripState);
    }

    /// <summary>
    /// Appends the column after all existing ones. Example: with 10 columns mapped at indexes 0 to
    /// 9, the new column gets index 10, and its value is stored at 10 in aggregateLocation.
    /// </summary>
    private void addColumn(string columnName, string value) {
      int index = columns.Size();
      columns.Put(columnName, index);
      aggregateLocation.Put(index, value);
    }

    private string createUrlFromNextLink(string nextLink) {
      string url;
      if (nextLink == null) {
        url = null;
      } else {
        string query_offset = extractQueryParameter(nextLink, "offset");
        string query_limit = extractQueryParameter(nextLink, "limit");
        url = baseUrl + query.getResourcePath();
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(query_limit)) {
          url = url + (evdeFen.Common.StringUtilities.Contains(url, "?", true) ? "&" : "?") + query_limit;
        }
        if (!evdeFen.Common.StringUtilities.IsNullOrWhitespace(query_offset)) {
          url = url + (evdeFen.Common.StringUtilities.Contains(url, "?", true) ? "&" : "?") + query_offset;
        }
      }
      return url;
    }

    /// <summary>
    /// Returns the text from the first occurrence of the name up to the next "&amp;" or the end,
    /// including the name and "="; returns null when the name is absent. The match is a plain
    /// substring search, so the name inside another word also matches.
    /// </summary>
    private string extractQueryParameter(string url, string parameterName) {
      string parameter;
      int start = url.IndexOf(parameterName);
      if (start == -1) {
        parameter = null;
      } else {
        url = StringHelper.Substring(url, start);
        int end = url.IndexOf("&");
        parameter = StringHelper.Substring(url, 0, end == -1 ? url.Length : end);
      }
      return parameter;
    }

    public string GetExpand() {
      return "";
    }
  }
}
