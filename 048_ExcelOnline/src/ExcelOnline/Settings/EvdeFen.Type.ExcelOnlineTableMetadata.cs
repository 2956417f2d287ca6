/*
 * Lists every worksheet the connection can see as a table metadata row. Workbooks come from the
 * WorkBookID setting or a drive search, plus the shared-with-me list for a user's OneDrive. For
 * each workbook, PagedItemSource fetches every page of worksheets to build SheetInfo entries.
 * DefineTables entries are parsed into TableDefinition items and matched against these sheets by
 * name, then the defined tables and all sheets are written out. For external shared files, each
 * file's tenant is looked up through OpenID configuration and cached in the user store; the user's
 * own tenant is cached in the state store.
 */
using System;
using System.Data;
using System.Dynamic;


namespace ExcelOnline.Settings
{
  internal class WorkbookTableMetadata : WorkbookReader, IExecutor, IResponseHandler {

    private string _nextLink;
    private string _catalogName;
    private string _schemaName;
    private ItemInfo _tenantProperties;
    private IssueList<RowData> _collectedItems = new IssueList<RowData>();
    private ColumnNameGenerator _usedNames = new ColumnNameGenerator();
    private bool _next = true;
    /// <summary>
    /// Error messages that mark a worksheet listing failure as skippable, so the workbook is passed
    /// over instead of failing the query.
    /// </summary>
    private static string[] RetryablePatterns = new string[] { "Invalid Id or Not Found" };

    public string GetDefaultValue() {
      return null;
    }

    /// <summary>
    /// Returns without output when there is no target or the schema is "ExcelOnline".
    /// </summary>
    public void ExecuteQuery(ConnectorContext context) {
      if (!QueryRewriter.HasTarget(context))
        return;

      Initialize(context);

      _catalogName = Connection.GetCatalogName();
      _schemaName = RequestNode.GetValue("schemaname");

      if (ValueHelper.IsNullOrEmpty(_schemaName))
        _schemaName = Connection.GetDefaultSchema();

      if (ValueHelper.AreEqual(_schemaName, "ExcelOnline")) {
        return;
      }
      string parentId = null;

      try {
        _tenantProperties = QueryRewriter.GetSchemaProperties(context, _catalogName, _schemaName);
        // A schema's DriveId is used only when it is not the user's OneDrive and Drive or
        // SharepointURL is set; otherwise parentId stays null.
        if (_tenantProperties != null && !ValueHelper.ParseBool(_tenantProperties.GetProperty("IsUsersOneDrive"), false)
          && !(ValueHelper.IsNullOrEmpty(RequestNode.GetValue("Drive")) && ValueHelper.IsNullOrEmpty(RequestNode.GetValue("SharepointURL")))) {
          parentId = _tenantProperties.GetProperty("DriveId");
        }
      } catch (Exception ex) {
        throw new ConnectorException("ExcelOnlineTableMetadata", ValueHelper.GetMessage(ex), ex.InnerException);
      }

      RequestNode.SetValue("requesttype", "GET");
      string idElementName = "id";
      string pageUrl =  GetDrivePath(parentId) + "/root/search(q='.xls')";
      RequestNode.SetValue("url", pageUrl);
      RequestNode.SetValue("repeatElementXPath", "/json/value");
      bool useSimpleNames = ValueHelper.ParseBool(Connection.GetSetting("UseSimpleNames"), false);

      // Loaded after _catalogName and _schemaName are set, because definitions are filtered
      // against them.
      ColumnIndexMap<string, TableDefinition> addressedTables = LoadDefinedTables();

      IssueList<RowData> drives = new IssueList<RowData>();
      // The drive's own workbooks are skipped when the schema lists only shared documents.
      if (_tenantProperties == null || !ValueHelper.ParseBool(_tenantProperties.GetProperty("OnlyListSharedDocs"), false)) {
        ListValues(drives, false);
      }

      if (ShowSharedDocuments && _tenantProperties != null && ValueHelper.ParseBool(_tenantProperties.GetProperty("IsUsersOneDrive"), false)) {
        string filter = ShowExternalSharedDocuments ? "?allowexternal=true" : "";
        // The URL must be set before ListValues, because GetAllWorkbooks pages through whatever
        // URL RequestNode holds.
        RequestNode.SetValue("url", SheetsRequestBuilder.BaseUrl + "me/drive/sharedWithMe" + filter );
        ListValues(drives, true);
      }

      RowList<SheetInfo> definedSheets;

      definedSheets = new RowList<SheetInfo>();
      ODataRequestHandler handler = new ODataRequestHandler();

      using (RuleEnumerator<RowData> driveEnumerator = drives.Enumerate()) {
        while (driveEnumerator.MoveNext()) {
          RowData row = driveEnumerator.Current;

          // Reset per workbook because the worksheet listing pages through RequestNode and
          // overwrites its URL.
          RequestNode.SetValue("repeatElementXPath", "/json/value");
          string driveId = parentId;
          string tenantId = null;
          if (ShowSharedDocuments) {
            // A shared item lives in another drive, so both its drive id and its item id come from
            // the remoteItem fields.
            if (row.GetValue("remoteItem_parentReference_driveId") != null) {
              driveId = row.GetValue("remoteItem_parentReference_driveId");
              idElementName = "remoteItem_id";
              if (ShowExternalSharedDocuments) {
                // For external shares this returns a tenant only when it differs from the user's,
                // and also sets the external token on RequestNode.
                tenantId = GetTenantId(row);
              }
            } else {
              idElementName = "id";
            }
          }
          RequestNode.SetValue("url", GetDrivePath(driveId) + "/items/" + row.GetValue(idElementName) + "/workbook/worksheets");
          IssueList<RowData> pageResponse = new IssueList<RowData>();
          try {

            PagedItemSource source = new PagedItemSource(handler, Context, RequestNode);
            PagedSourceRunner worksheetsRequest = new PagedSourceRunner(Connection, source);
            worksheetsRequest.FetchAllPages();
            IssueList<AuthException> responseList = worksheetsRequest.GetErrors();
            IssueList<RowData> remainingResponses = worksheetsRequest.GetCollectedItems();
            // Fetch errors are collected instead of thrown; the last one is rethrown so the catch
            // below handles it.
            if (responseList.GetCount() == 0) {
              pageResponse = remainingResponses;
            } else {
              throw responseList.Get(responseList.GetCount() - 1);
            }
          } catch (Exception ex) {
            string exceptionMessage = ValueHelper.GetMessage(ex);

            // A workbook is skipped when the last response is a retryable error matching
            // RetryablePatterns, or when it belongs to an external tenant. Any other failure
            // aborts the whole listing.
            bool isBadRequest = handler.LastResponse != null && WorkbookReader.IsRetryableErrorWithPatterns(exceptionMessage, handler.LastResponse.GetStatusCode(), RequestNode, RetryablePatterns);
            bool skipErroredDrives = !ValueHelper.IsNullOrEmpty(tenantId);

            if (isBadRequest || skipErroredDrives) {
              continue;
            }

            throw new ConnectorException("500", exceptionMessage + " WorksheetId:" + row.GetValue("id"));
          }
          using (RuleEnumerator<RowData> enumerator = pageResponse.Enumerate()) {
            while (enumerator.MoveNext()) {
              RowData sheet = enumerator.Current;
              // The workbook name drops .xlsx and .xlsm, so "Budget.xlsx" becomes "Budget".
              string sheetNameNoXlsx = ValueHelper.ReplaceText(row.GetValue("name"), ".xlsx", "");
              sheetNameNoXlsx = ValueHelper.ReplaceText(sheetNameNoXlsx, ".xlsm", "");
              SheetInfo sdef = new SheetInfo();
              sdef.WorkbookId = row.GetValue(idElementName);
              sdef.WorkbookName = sheetNameNoXlsx;
              sdef.SheetName = sheet.GetValue("name");
              // Braces are percent-encoded so the id can go into a URL path; "{A1}" becomes
              // "%7BA1%7D".
              sdef.SheetId = sheet.GetValue("id").Replace("{", "%7B").Replace("}", "%7D");
              sdef.DriveId = driveId;
              sdef.TenantId = tenantId;
              definedSheets.Add(sdef);
            }
          }
        }
      }

      WriteTables(useSimpleNames, definedSheets, addressedTables);
    }

    /// <summary>
    /// Derives the file's tenant from its site URL and compares it with the user's tenant. Only a
    /// different, non-empty tenant is returned, with externalTenantId and an external token set on
    /// RequestNode. Otherwise the external token is cleared and null is returned.
    /// </summary>
    private string GetTenantId(RowData drive) {
      string webUrl = drive.GetValue("remoteItem_sharepointIds_siteUrl");
      string tenantProduct = ExtractTenantProduct(webUrl);
      string activeTenantId = GetTenantName(tenantProduct);

      string currentTenantId = GetActiveTenantID();

      if (!ValueHelper.AreEqual(activeTenantId, currentTenantId)) {
        if (!ValueHelper.IsNullOrEmpty(activeTenantId)) {
          RequestNode.SetValue("externalTenantId", activeTenantId);
          SetExternalToken(RequestNode, null);
        } else {
          activeTenantId = null;
          RequestNode.SetValue("externalToken", null);
        }
      } else {
        activeTenantId = null;
        RequestNode.SetValue("externalToken", null);
      }
      return activeTenantId;
    }

    /// <summary>
    /// Computed once from the user's sites/root host and then cached as userTenantId in the state
    /// store.
    /// </summary>
    private string GetActiveTenantID() {
      string tenantId = (string) QueryRewriter.GetStoreValue((ConnectionSettings) Context.GetSetting("StateStore"), "userTenantId");
      if (ValueHelper.IsNullOrEmpty(tenantId)) {
        string userSite = FindUserOneDriveHost();
        string tenantProduct = ExtractTenantProduct(userSite);
        tenantId = GetOpenIdData(tenantProduct);
        QueryRewriter.SetStoreValue((ConnectionSettings) Context.GetSetting("StateStore"), "userTenantId", tenantId);
      }
      return tenantId;
    }

    /// <summary>
    /// Caches the OpenID lookup per tenant product in the user store map fileTenantData. A lookup
    /// that returned null is also stored and not retried.
    /// </summary>
    private string GetTenantName(string tenantProduct) {
      ConnectionSettings stateStore = QueryRewriter.GetUserStore(Context);
      ColumnNameGenerator tenantMap = (ColumnNameGenerator) QueryRewriter.GetStoreValue(stateStore, "fileTenantData");

      if (tenantMap == null) {
        tenantMap = new ColumnNameGenerator();
      }

      string storedTenant;
      if (!tenantMap.ContainsKey(tenantProduct)) {
        storedTenant = GetOpenIdData(tenantProduct);
        tenantMap.Put(tenantProduct, storedTenant);
        QueryRewriter.SetStoreValue(stateStore, "fileTenantData", tenantMap);
      } else {
        storedTenant = (string) tenantMap.Get(tenantProduct);
      }
      return storedTenant;
    }

    /// <summary>
    /// Reads webUrl from sites/root using the request's bearer token. Send failures become a 500
    /// ConnectorException; parse failures return null.
    /// </summary>
    private string FindUserOneDriveHost() {
      HttpRequest httpConnection = QueryRewriter.CreateHttpRequest((DataProvider2) Context.GetSetting("connection"));
      httpConnection.SetUrl(SheetsRequestBuilder.BaseUrl + "sites/root");
      httpConnection.SetAccept("application/json");
      httpConnection.SetAuthorization("Bearer " + RequestNode.GetValue("token"));
      
      TokenRequest stream = new TokenRequest(httpConnection);
      string response = null;
      try {
        response = new HttpSender().Send(stream, "GET");
      } catch (ConnectorException ex) {
        throw new ConnectorException("500", ValueHelper.GetMessage(ex));
      } finally {
        stream.Close();
      }

      JsonReader parser = new JsonReader();
      parser.SetOptions("StringProcessingOptions=3");

      string webUrl = null;
      try {
        parser.SetText(response);
        parser.ReadTo("/json/webUrl");
        webUrl = parser.GetText();
      } catch (Exception) { }
      return webUrl;
    }

    private string ExtractTenantProduct(string webUrl) {
      string tenantProduct = null;
      if (!ValueHelper.IsNullOrEmpty(webUrl) && webUrl.Length > 8) {
        string withoutProtocol = NameUtil.Substring(webUrl, "https://".Length);
        string[] splitTenant = ValueHelper.Split(withoutProtocol, true, ".sharepoint.com");
        if (splitTenant != null && splitTenant.Length > 0) {
          tenantProduct = splitTenant[0];
          string[] dashSplit = ValueHelper.Split(tenantProduct, true, "-my");
          if (dashSplit != null && dashSplit.Length > 0) {
            tenantProduct = dashSplit[0];
          }
        }
      }
      if (!ValueHelper.IsNullOrEmpty(tenantProduct)) {
        tenantProduct += ".onmicrosoft.com";
      }
      return tenantProduct;
    }

    /// <summary>
    /// Fetches the tenant's OpenID configuration from login.microsoftonline.com and returns the
    /// third "/"-separated segment of its issuer. Request or parse failures return null.
    /// </summary>
    private string GetOpenIdData(string tenantProduct) {
      HttpRequest httpConnection = QueryRewriter.CreateHttpRequest((DataProvider2) Context.GetSetting("connection"));
      httpConnection.SetUrl("https://login.microsoftonline.com/" + tenantProduct + "/.well-known/openid-configuration");
      httpConnection.SetAccept("application/json");
      
      TokenRequest stream = new TokenRequest(httpConnection);
      string response = null;
      try {
        response = new HttpSender().Send(stream, "GET");
      } catch (Exception) {
      } finally {
        stream.Close();
      }
      JsonReader parser = new JsonReader();
      parser.SetOptions("StringProcessingOptions=3");

      string realm = null;
      try {
        parser.SetText(response);
        parser.ReadTo("/json/issuer");
        string issuer = parser.GetText();
        string[] splitIssuer = ValueHelper.Split(issuer, true, "/");
        if (splitIssuer != null && splitIssuer.Length > 2) {
          realm = splitIssuer[2];
        }
      } catch (Exception) {
      }
      return realm;
    }

    /// <summary>
    /// A WorkBookID list produces one row per entry, with id and name both set to that entry and no
    /// request sent. Otherwise the rows come from a search of the current URL.
    /// </summary>
    private void ListValues(IssueList<RowData> target, bool remote) {
      if (!ValueHelper.IsNullOrEmpty(Connection.GetSetting("WorkBookID"))) {
        string[] workbooks = ValueHelper.SplitList(Connection.GetSetting("WorkBookID"), ",");
        foreach (string uri in workbooks) {
          RowData sourceItem = Context.CreateRow();
          sourceItem.SetValue("id", uri);
          sourceItem.SetValue("name", uri);
          target.Add(sourceItem);
        }
      } else {
        using (RuleEnumerator<RowData> enumerator = GetAllWorkbooks(remote).Enumerate()) {
          while (enumerator.MoveNext()) {
            target.Add(enumerator.Current);
          }
        }
      }
    }

    /// <summary>
    /// Fetches every page at the current RequestNode URL into _collectedItems, wrapping any failure
    /// as a 500 error. A Workbook setting keeps items whose name or id matches an entry, keyed by
    /// id so duplicate matches collapse. Remote items match on remoteItem_id. RemoveNonWorkbooks
    /// then runs on the result.
    /// </summary>
    private IssueList<RowData> GetAllWorkbooks(bool remote) {
      string workbookName = Connection.GetSetting("Workbook");
      ODataRequestHandler handler = new ODataRequestHandler();
      try {
        PagedItemSource source = new PagedItemSource(handler, Context, RequestNode);
        PagedSourceRunner drivesRequest = new PagedSourceRunner(Connection, source);
        drivesRequest.FetchAllPages();
        IssueList<AuthException> responseList = drivesRequest.GetErrors();
        IssueList<RowData> remainingResponses = drivesRequest.GetCollectedItems();
        if (responseList.GetCount() == 0) {
          _collectedItems = remainingResponses;
        } else {
          throw responseList.Get(responseList.GetCount() - 1);
        }
      } catch (Exception ex) {
        string v = ValueHelper.GetMessage(ex);
        throw new ConnectorException("500", "Error while listing workbooks for drive: " + v);
      }

      IssueList<RowData> fileList = new IssueList<RowData>();
      if (!ValueHelper.IsNullOrEmpty(workbookName)) {
        ColumnNameGenerator map = new ColumnNameGenerator();
        string[] splitWorkbooks = ValueHelper.SplitList(workbookName, ",");

        using (RuleEnumerator<RowData> enumerator = _collectedItems.Enumerate()) {
          while (enumerator.MoveNext()) {
            RowData node = enumerator.Current;
            string fileName = node.GetValue("name");
            string driveId = node.GetValue(remote ? "remoteItem_id" : "id");

            foreach (string file in splitWorkbooks) {
              if (ValueHelper.AreEqual(file, fileName) || ValueHelper.AreEqual(file, driveId)) {
                map.Put(driveId, node);
              }
            }
          }
        }

        FieldIterator keys = map.Keys();
        while (keys.HasNext()) {
          fileList.Add((RowData) map.Get(keys.Next()));
        }
      } else {
        fileList = _collectedItems;
      }

      RemoveNonWorkbooks(fileList, remote);

      return fileList;
    }

    /// <summary>
    /// Each DefineTables entry is matched against the sheets by "WorkbookName_SheetName" or
    /// "WorkbookId_SheetName". The first match is written with the defined range and marked
    /// user-defined; an entry with no match is written with only its key. Every sheet is then also
    /// written under "WorkbookName_SheetName", such as "Budget_Q1".
    /// </summary>
    protected internal void WriteTables(bool simpleNames, RowList<SheetInfo> definedSheets, ColumnIndexMap<string, TableDefinition> addressedTables) {

      if (addressedTables.Count() > 0) {
        FieldIterator keyEnumerator = addressedTables.Keys();
        while (keyEnumerator.HasNext()) {
          bool found = false;
          string key = (string) keyEnumerator.Next();
          TableDefinition definition = addressedTables.Get(key);
          foreach (SheetInfo element in definedSheets) {
            if (ValueHelper.AreEqual(definition.TableName, element.WorkbookName + "_" + element.SheetName) || ValueHelper.AreEqual(definition.TableName, element.WorkbookId + "_" + element.SheetName)) {
              found = true;
              SheetInfo newElement = new SheetInfo(key, element.WorkbookId, element.WorkbookName, element.SheetName, element.SheetId, definition.Location, true);

              WriteTableOptions(simpleNames, newElement);
              break;
            }
          }
          if (!found) {
            WriteTableOptions(simpleNames, new SheetInfo(key));
          }
        }
      }
      foreach (SheetInfo element in definedSheets) {
        element.TableKey = element.WorkbookName + "_" + element.SheetName;
        WriteTableOptions(simpleNames, element);
      }
    }

    /// <summary>
    /// Writes one metadata row. TableName is made unique through _usedNames, which all rows of this
    /// query share. SharedDocument is "True" exactly when a drive id is set.
    /// </summary>
    protected internal void WriteTableOptions(bool simpleNames, SheetInfo element) {
      Context.SetOutputValue("TableName", MakeUniqueName(element.TableKey, _usedNames, simpleNames));
      Context.SetOutputValue("BaseCatalogName", _catalogName);
      Context.SetOutputValue("BaseSchemaName", _schemaName);
      Context.SetOutputValue("other:SheetName", element.SheetName);
      Context.SetOutputValue("other:SheetId", element.SheetId);
      Context.SetOutputValue("other:WorkbookId", element.WorkbookId);
      Context.SetOutputValue("other:Range", element.RangeAddress);
      Context.SetOutputValue("other:IsUserDefine", ValueHelper.FormatBool(element.IsUserDefined));
      Context.SetOutputValue("other:DriveId", element.DriveId);
      Context.SetOutputValue("other:SharedDocument", "" + !ValueHelper.IsNullOrEmpty(element.DriveId));
      Context.SetOutputValue("other:tenantId", !ValueHelper.IsNullOrEmpty(element.TenantId) ? element.TenantId : "");
      Context.SetOutputValue("TableType", "TABLE");

      Context.EndRow();
    }

    /// <summary>
    /// Parses DefineTables as comma-separated name=spec pairs, respecting quotes. Pairs with a
    /// missing side are ignored, and specs naming another catalog or schema are dropped. A range
    /// follows the last "!", or the last "#" if there is no "!". For example, "T=Budget_Q1!A1:C10"
    /// gives table "Budget_Q1" with range "A1:C10". Parse failures are reported under DefineTables.
    /// </summary>
    private ColumnIndexMap<string, TableDefinition> LoadDefinedTables() {
      ColumnIndexMap<string, TableDefinition> definedTables = new ColumnIndexMap<string, TableDefinition>();

      string definedTablesText = Connection.GetSetting("DefineTables");
      if (!ValueHelper.IsNullOrEmpty(definedTablesText)) {
        string[] rawTables = ValueHelper.SplitQuoted(definedTablesText, true, ",", true);
        if (rawTables.Length > 0) {
          foreach (string tableRaw in rawTables) {
            string[] splitTable = ValueHelper.SplitQuoted(tableRaw, false, "=", true);
            TableDefinition table = null;
            if (splitTable.Length == 2 && !ValueHelper.IsNullOrEmpty(splitTable[0]) && !ValueHelper.IsNullOrEmpty(splitTable[1])) {
              SelectItem spec;
              try {
                spec = TableSpecParser.Parse(new SpecSource(splitTable[1]));
              } catch (Exception ex) {
                throw new ConnectorException("DefineTables", ValueHelper.GetMessage(ex));
              }

              if (spec != null) {
                if ((ValueHelper.IsNullOrEmpty(spec.GetCatalog()) || ValueHelper.AreEqual(spec.GetCatalog(), _catalogName))
                  && (ValueHelper.IsNullOrEmpty(spec.GetSchema()) || ValueHelper.AreEqual(spec.GetSchema(), _schemaName))) {

                  string tableText;
                  if (!ValueHelper.IsNullOrEmpty(spec.GetCatalog()) || !ValueHelper.IsNullOrEmpty(spec.GetSchema())) {
                    tableText = ValueHelper.IsNullOrEmpty(spec.GetName()) ? splitTable[1] : spec.GetName();
                  } else {
                    tableText = splitTable[1];
                  }
                  if (!tableText.Contains("!") && !tableText.Contains("#")) {
                    table = new TableDefinition(tableText, "");
                  } else {
                    try {
                      string rangeStartChar = "!";
                      if (!tableText.Contains("!")) {
                        rangeStartChar = "#";
                      }
                      string range = NameUtil.Substring(tableText, tableText.LastIndexOf(rangeStartChar) + 1);
                      // If the split fails, the whole text is kept as the table name with no
                      // range.
                      table = new TableDefinition(NameUtil.Substring(tableText, 0, tableText.LastIndexOf(rangeStartChar)), range);
                    } catch (Exception) {
                      table = new TableDefinition(tableText, "");
                    }
                  }
                  definedTables.Put(splitTable[0], table);
                }
              } else {
                throw new ConnectorException("DefineTables", "Error while parsing specification for DefineTables");
              }
            }
          }
        }
      }
      return definedTables;
    }

    /// <summary>
    /// Keeps only the first next link seen, and collects every item.
    /// </summary>
    public void AddResultItem(RowData nextPage) {
      if (_next && !ValueHelper.IsNullOrEmpty(nextPage.GetValue("nextLink"))) {
        _nextLink = nextPage.GetValue("nextlink");
        _next = false;
      }
      _collectedItems.Add(nextPage);
    }

    /// <summary>
    /// A DefineTables entry: the table name to match against sheets and the range that follows it,
    /// empty when none is given.
    /// </summary>
    public sealed class TableDefinition {
      public string TableName;
      public string Location;

      public TableDefinition(string tableName, string location) {
        TableName = tableName;
        Location = location;
      }
    }

    /// <summary>
    /// One worksheet to publish; the key-only constructor is used for defined tables that matched
    /// no sheet.
    /// </summary>
    public sealed class SheetInfo {
      public string WorkbookId;
      public string WorkbookName;
      public string SheetName;
      public string SheetId;
      public string TableKey;
      public string RangeAddress;
      public bool IsUserDefined;
      public string DriveId;
      public string TenantId;

      public SheetInfo() {
      }

      public SheetInfo(string tableKey) {
        TableKey = tableKey;
      }

      public SheetInfo(string tableKey, string workbookId, string workbookName, string sheetName, string sheetId, string rangeAddress, bool isUserDefined) {
        TableKey = tableKey;
        WorkbookId = workbookId;
        WorkbookName = workbookName;
        SheetName = sheetName;
        SheetId = sheetId;
        RangeAddress = rangeAddress;
        IsUserDefined = isUserDefined;
      }
    }

    /// <summary>
    /// Fetches every page of a request by following nextLink, writing each link into the shared
    /// request's URL. Callers therefore reset the URL before each use.
    /// </summary>
    public sealed class PagedItemSource : IPagedSource {
      private ODataRequestHandler _handler;
      private bool _first;
      private string _nextLink;
      private RowData _request;
      private ConnectorContext _context;
      private IssueList<RowData> _items = new IssueList<RowData>();
      private string _previousLink = "";

      public PagedItemSource(ODataRequestHandler handler, ConnectorContext context, RowData request) {
        _handler = handler;
        _context = context;
        _request = request;
      }

      /// <summary>
      /// Stops when no link was ever seen or the link repeats. For example, page 1 links to L2 and
      /// page 2 has no link: after page 2 the previous and next links are both L2, so the loop
      /// ends.
      /// </summary>
      public void FetchAllPages() {
        RowData[] pages;

        do {
          pages = _context.ExecuteRequest(_handler, _request);

          _previousLink = _nextLink;
          _first = true;
          foreach (RowData page in pages) {
            _items.Add(page);

            if (_first && !ValueHelper.IsNullOrEmpty(page.GetValue("nextLink"))) {
              _nextLink = page.GetValue("nextlink");
              _request.SetValue("url", _nextLink);
              _first = false;
            }
          }
        } while (_nextLink != null && !ValueHelper.AreEqual(_previousLink, _nextLink));
      }

      public IssueList<RowData> GetCollectedItems() {
        return _items;
      }
    }
  }
}
