/*
 * Lists SharePoint sites and webs over two or more calls driven by the page provider. When no
 * SharePoint URL is known from the request or the user store, the first call reads sites/root,
 * caches its webUrl as SharepointDomain and asks for a "dummy" next page. Later calls send a
 * SharePoint search query for STS_Site and STS_Web content, sorted by docid and paged by the last
 * DocId seen. Each result row has its cells copied to columns through a reverse map built from
 * each column's OTHER:REALNAME. Each row then gets a composite Id and is emitted only the first
 * time that Id is recorded in the setting store.
 */
using System;
using System.Data;
using System.Dynamic;


namespace ExcelOnline.Settings {
  internal class SharePointSiteSearch : WorkbookReader, IExecutor, IResponseHandler {

    private PageProvider _provider;
    private bool _hasSiteFilter;
    private string _tenantSitesLocation;

    public string GetDefaultValue() {
      return null;
    }

    public void ExecuteSiteSearch(ConnectorContext context) {
      Initialize(context);

      bool isClientScheme = ValueHelper.AreEqual(Connection.GetSetting("oauthgranttype"), "CLIENT") || ValueHelper.AreEqual(Connection.GetSetting(""), "azureServicePrincipal");
      string sharePointToken = Connection.GetSetting(SheetsRequestBuilder.SharepointAccessToken);
      // When no SharePoint token is configured under a client-credential scheme, and the other
      // setting checked here is also empty, there is nothing to obtain a SharePoint token with, so
      // the call fails before any request.
      if (ValueHelper.IsNullOrEmpty(sharePointToken) && isClientScheme && ValueHelper.IsNullOrEmpty(Connection.GetSetting(""))) {
        throw ErrorMessages.CreateError("500", "The SharePointAccessToken or OAuthJWTCert connection property must be specified to query the SharePointSites view and other views if IncludeSharePointSites is set to 'true' when using the CLIENT OAuthGrantType or the AzureServicePrincipal AuthScheme.", new object[0]);
      }

      // A cursor provider is marked complete up front; only ProcessSiteRow and TrackRowCount ask
      // for another page, through SetNextPage.
      _provider = (PageProvider) Context.GetSetting("pageprovider");
      if (_provider is PageCursor) {
        ((PageCursor)_provider).SetComplete(true);
      }

      // PageSize becomes the search rowlimit and the row count that TrackRowCount compares
      // against; zero or negative values fall back to 500.
      PageSize = Connection.GetIntSetting("Pagesize", 500);
      if (PageSize <= 0) {
        PageSize = 500;
      }

      // The request's SharepointUrl wins; otherwise the value cached by the sites/root pass is
      // used, so the second call switches to the search branch.
      string sharepointDomain = ValueHelper.Coalesce(RequestNode.GetValue(SheetsRequestBuilder.SharepointUrl), (string) QueryRewriter.GetStoreValue(QueryRewriter.GetUserStore(context), "SharepointDomain"));
      IssueList<string> sharepointTenantElements = new IssueList<string>();
      if (!ValueHelper.IsNullOrEmpty(sharepointDomain)) {
        sharepointTenantElements = WorkbookReader.ParseSharePointUrl(sharepointDomain);
      }

      // _startPage is true only while no domain is known, and it selects the sites/root branch
      // here and in ProcessSiteRow.
      _startPage = ValueHelper.IsNullOrEmpty(sharepointDomain);
      string apiPath = null;
      string readPath = null;
      string nextLink = null;
      string rawNextLink = RequestNode.GetValue("rows@next");
      // "dummy" is the marker set by the sites/root pass, not a docid, so it must not become an
      // indexdocid filter.
      if (!ValueHelper.IsNullOrEmpty(rawNextLink) && !ValueHelper.AreEqual(rawNextLink, "dummy")) {
        nextLink = RequestNode.GetValue("rows@next");
      }

      if (_startPage) {
        apiPath = SheetsRequestBuilder.BaseUrl + "sites/root";
        readPath = "/json";
      } else {
        _tenantSitesLocation = ValueHelper.Normalize(sharepointDomain);
        apiPath = sharepointDomain + "_api/search/query" + QueryRewriter.EncodeQueryString(BuildSearchParameters(nextLink));

        // Without a configured token, one is fetched for the parsed tenant: the scope is the first
        // two parsed URL parts, a slash, and ".default" for client schemes or "AllSites.Read"
        // otherwise.
        if (ValueHelper.IsNullOrEmpty(sharePointToken)) {
           sharePointToken = GetOrCreateToken(Connection.GetSetting("AzureTenant"), sharepointTenantElements.Get(0) + sharepointTenantElements.Get(1) + "/" + (isClientScheme ? ".default" : "AllSites.Read"), true);
        }
        RequestNode.SetValue("token", sharePointToken);

        readPath =  "/json/PrimaryQueryResult/RelevantResults/Table/Rows";

        // Maps each column's encoded search property name to its encoded column name;
        // MapCellValues uses it to place search cells into columns.
        FieldDescriptor[] elementArray = TableSchema.GetColumns();
        foreach (FieldDescriptor element in elementArray) {
          string realName = element.GetProperty("OTHER:REALNAME");
          if (!ValueHelper.IsNullOrEmpty(realName)) {
            _reverseTableMap.Put(ValueHelper.Encode(realName), ValueHelper.Encode(element.GetName()));
          }
        }

        // Also reads the total RowCount of the result, which TrackRowCount uses to decide when a
        // page is exhausted.
        RequestNode.SetValue("elementname#", "RowCount");
        RequestNode.SetValue("elementpath#", "/json/PrimaryQueryResult/RelevantResults/RowCount");
      }
      RequestNode.SetValue("url", apiPath);
      RequestNode.SetValue("repeatElementXPath", readPath);
      RequestNode.SetValue("usevectoritem", "true");
      RequestNode.SetValue("requesttype", "GET");

      try {
        // This instance is passed as the response handler for the returned rows.
        Context.ExecuteWithHandler(new ODataRequestHandler(), RequestNode, this);
      } catch (ConnectorException e) {
        string exceptionMessage = ValueHelper.GetMessage(e);
        // Only an access-denied error is replaced by a permission message; every other
        // ConnectorException is rethrown unchanged.
        if (ValueHelper.Contains(exceptionMessage, "[accessDenied] Access denied", true)) {
          throw ErrorMessages.CreateError("500", "Access denied. When the \"IncludeSharepointSites\" property is set to TRUE, your OAuth APP requires the \"Site.Read.All\" permission to be activated!", new object[0]);
        }
        throw;
      }
    }

    /// <summary>
    /// Builds the search query parameters. SiteId and WebId are always added to the selected
    /// columns because produceSiteId needs them. Sorting by docid ascending lets the
    /// "indexdocid&gt;" filter continue after the last row of the previous page; for example,
    /// nextlink "120" adds indexdocid&gt;120 to querytext.
    /// </summary>
    private IssueList<QueryParameter> BuildSearchParameters(string nextlink) {
      SqlBuilder.EnableFilters(true);
      IssueList<QueryParameter> propertyList = new IssueList<QueryParameter>();
      string filter = ValueHelper.IsNullOrEmpty(nextlink) ? "" : " indexdocid>" + nextlink;
      string webTenantURL = BuildWebURLStringQuery(SqlBuilder.GetFilterValues(), filter);
      IssueList<string> columns = SqlBuilder.GetSelectedColumns();
      if (!columns.Contains("SiteId")) {
        columns.Add("SiteId");
      }
      if (!columns.Contains("WebId")) {
        columns.Add("WebId");
      }
      string selectedColumns = ValueHelper.Join(",", ValueHelper.ToArray(columns));
      propertyList.Add(new QueryParameter("querytext", "'" + webTenantURL + "'"));
      propertyList.Add(new QueryParameter("sortlist", "'[docid]:ascending'"));
      propertyList.Add(new QueryParameter("rowlimit", "" + PageSize));
      propertyList.Add(new QueryParameter("selectproperties", "'" + selectedColumns + "'"));
      propertyList.Add(new QueryParameter("trimduplicates", "false"));
      return propertyList;
    }

    /// <summary>
    /// Starts from the STS_Site and STS_Web content classes, adds the skip filter, then appends
    /// each pushed-down filter as realName:value. When both webid and siteid are filtered,
    /// _hasSiteFilter stops further paging.
    /// </summary>
    private string BuildWebURLStringQuery(ColumnNameGenerator filters, string skipToken) {
      TextWriter builder = new TextWriter();
      _hasSiteFilter = filters.ContainsKey("webid") && filters.ContainsKey("siteid");
      builder.Append("contentclass:STS_Site contentclass:STS_Web");
      if (!ValueHelper.IsNullOrEmpty(skipToken)) {
        builder.Append(" ").Append(skipToken);
      }
      string[] keys = ValueHelper.GetKeys(filters, true);

      foreach (string key in keys) {
        string value = (string) filters.Get(key);

        builder.Append(" ").Append(TableSchema.GetColumnProperty(key, "OTHER:REALNAME")).Append(":").Append(value);
      }
      return builder.ToString();
    }

    /// <summary>
    /// Process one row from the response.
    /// </summary>
    /// <param name="row">The row to process.</param>
    public void ProcessSiteRow(RowData row) {
      // In the sites/root pass the row only supplies the base URL; nothing is emitted.
      if (_startPage) {

        string webUrl = row.GetValue("webUrl");
        if (ValueHelper.IsNullOrEmpty(webUrl)) {
          throw ErrorMessages.CreateError("500", "Could not find the base URL of your SharePoint server. Please specify it via the SharepointURL connection property.", new object[0]);
        }
        // A trailing slash is required because "_api/search/query" is appended directly to this
        // value.
        if (!ValueHelper.EndsWith(webUrl, "/", true)) {
          webUrl = webUrl + "/";
        }
        QueryRewriter.SetStoreValue(QueryRewriter.GetUserStore(Context), "SharepointDomain", webUrl);
        // Forces one more call, which now finds SharepointDomain in the user store.
        _provider.SetNextPage("dummy");
      } else {
        MapCellValues(row);
        TrackRowCount(row);

        // Rows whose composite Id is already marked "pushed" in the setting store are not emitted
        // again, even across pages.
        string elementId = produceSiteId(row);
        string syncCheck = (string) QueryRewriter.GetStoreValue(QueryRewriter.GetSettingStore(Context), elementId);
        if (!ValueHelper.AreEqual(syncCheck, "pushed")) {
          Context.EndRow();
          QueryRewriter.SetStoreValue(QueryRewriter.GetSettingStore(Context), elementId, "pushed");
        }
      }
    }

    /// <summary>
    /// Builds the Id from the tenant location followed by the site and web ids, adding each id only
    /// when it is present; for example location L, site s and web w give "L,s,w". The Id is also
    /// written back into the row.
    /// </summary>
    private string produceSiteId(RowData row) {
      string elementId = _tenantSitesLocation;
      if (!ValueHelper.IsNullOrEmpty(row.GetValue("siteid"))) {
        elementId = elementId + "," + row.GetValue("siteid");
      }
      if (!ValueHelper.IsNullOrEmpty(row.GetValue("WebId"))) {
        elementId = elementId + "," + row.GetValue("WebId");
      }
      row.SetValue("Id", elementId);
      return elementId;
    }

    /// <summary>
    /// The first row with a positive RowCount fixes _rowTarget. When the running count reaches it
    /// and no site filter is active, the current row's DocId becomes the next page; for example,
    /// RowCount 3 makes the third row set the next page.
    /// </summary>
    private void TrackRowCount(RowData row) {
      _rowsSeen++;
      if (_rowTarget <= 0) {
        _rowTarget = ValueHelper.ParseInt(row.GetValue("RowCount"), 0);
      }
      if (!_hasSiteFilter && _rowsSeen >= _rowTarget) {
        _provider.SetNextPage(row.GetValue("DocId"));
      }
    }

    /// <summary>
    /// Walks cells_0_key, cells_1_key and so on until a key is empty, copying each value to the
    /// column mapped for that key. Keys with no mapping are ignored.
    /// </summary>
    private void MapCellValues(RowData row) {
      int index = 0;
      string key = "cells_{0}_key";
      string value = "cells_{0}_value";
      while (!ValueHelper.IsNullOrEmpty(row.GetValue(ValueHelper.Format(key, "" + index)))) {
        string encodedKey = ValueHelper.Encode(row.GetValue(ValueHelper.Format(key, "" + index)));
        string cellValue = row.GetValue(ValueHelper.Format(value, "" + index));
        if (_reverseTableMap.ContainsKey(encodedKey)) {
          row.SetValue(_reverseTableMap.Get(encodedKey), cellValue);
        }
        index = index + 1;
      }
    }

    private ColumnIndexMap<string, string> _reverseTableMap = new ColumnIndexMap<string, string>();
    private bool _startPage = false;
    private int _rowsSeen = 0;
    private int _rowTarget = 0;
  }
}
