/*
 * Reads records deleted from a NetSuite table and, for tables with a list name, can carry on into
 * a regular Search, paging across repeated calls to Execute. Execute picks its path from the
 * rows@next value. A value for which StringUtil.Ot holds starts a GetDeleted run at page 1, a
 * value starting with "GetDeleted" continues GetDeleted paging, and anything else is used as a
 * Search page index whose search id comes from the pageobj entry in the state store.
 * BuildDeletedFilter writes the filter XML into Record, RunGetDeleted and RunSearch send the
 * request with this instance as the row sink, and ProcessRows turns the collected rows into delete
 * keys and next-page tokens.
 */
using System;

namespace NetSuiteConnector {
internal class GetDeletedCommand : NetSuiteRequest, IRecordHandler, IResultSink {
/// <summary>
/// Set by Execute so that the private helpers and ProcessRows, which all run after it, read the
/// same source; none of them may run before Execute sets it.
/// </summary>
private ConfigSource configSource;
public string GetPrefix() {
    string prefix = "";
    return(prefix);
}
public void Execute(ConfigSource source) {
    configSource = source;
    Initialize(source);
    AddContainsFilter();
    // The record version decides, in BuildDeletedFilter and RunGetDeleted, whether the scriptId
    // filter and pageindex are added (only for 2015 or later).
    double version = NetSuiteRequest.GetVersionFromRecord(Record);
    RecordMetadata metadata = TypeMapper.h((Connection)source.nB("connection"), null, null, Query.Kx().C(), true, true);
    // Tables whose supportgetdeleted metadata fails StringUtil.yV (with true as its second
    // argument) are refused: an error is logged and Execute returns before any request is built.
    if (!StringUtil.yV(metadata.go("supportgetdeleted"), true)) {
        // The logger comes from Connection.DL() once and is cached in errorLogger; if that gives
        // null, nothing is logged, but Execute still returns.
        if (errorLogger == null) {
            errorLogger = Connection.DL();
        }
        if (errorLogger != null) {
            errorLogger.c(1, LogCategory.Cp, "Unable to execute a GetDeleted query on the table " + metadata.J() + ". It is not supported by NetSuite.", new object[0]);
        }
        return;
    }
    // listName comes from other:listname. BuildDeletedFilter uses it to trim the type name. When
    // GetDeleted pages run out, ProcessRows hands out the token "1" only if listName is set.
    string listName = StringUtil.yh(metadata.go("other:listname"), "");

    // The builder gets connection settings, the query's last-modified condition, and the table's
    // search metadata and record type. BuildDeletedFilter later reads its before and after dates,
    // and RunSearch reads its criteria XML.
    SearchQueryBuilder builder = new SearchQueryBuilder();
    builder.LoadSettings(Connection);
    builder.ApplyLastModified(Query.K());
    builder.RegisterSearchMetadata(Query.Kx().tg().b(), TypeMapper.h((Connection)Connection, null, null, Query.Kx().C(), true, true));
    builder.RegisterRecordType(Query.Kx().tg().b(), TypeMapper.Q(source, Query.Kx().C()));

    string next = source.nn("rows@next");
    // New run: pageobj is passed to store.qk before page 1 of GetDeleted is requested. ProcessRows
    // creates a pageobj only when the store returns none.
    if (StringUtil.Ot(next)) {
        StateStore store = (StateStore)source.nB("statestore");
        store.qk("pageobj");
        BuildDeletedFilter(builder, version, metadata, listName);
        RunGetDeleted(version, "1", listName);
        return;
    }
    // Tokens without the GetDeleted prefix are a Search page index, e.g. "2". If a stored pageobj
    // exists but its Name satisfies StringUtil.Ot, Execute returns without a request. With no
    // pageobj, searchId stays "" and RunSearch builds a new query.
    if (!next.StartsWith("GetDeleted")) {
        string searchId = "";
        string pageIndex = next;
        StateStore store = (StateStore)source.nB("statestore");
        MetadataOptions pageInfo = (MetadataOptions)store.qY("pageobj");
        if (pageInfo != null) {
            searchId = pageInfo.Name;
            if (StringUtil.Ot(searchId)) {
                return;
            }
        }
        RunSearch(builder, metadata, searchId, pageIndex, listName);
        return;
    }
    // The token starts with GetDeleted here. The pieces StringUtil.XR returns for '|' are read as
    // name, page and, if present, total. With at most two pieces, e.g. GetDeleted|3, page parts[1]
    // is requested directly.
    string[] parts = StringUtil.XR(next, true, '|');
    BuildDeletedFilter(builder, version, metadata, listName);
    if (parts.Length <= 2) {
        RunGetDeleted(version, parts[1], listName);
        return;
    }
    // When a total is present, a page at or past it ends the run: for GetDeleted|5|5 nothing is
    // sent.
    int current = StringUtil.hF(parts[1]);
    int total = StringUtil.hF(parts[2]);
    if (current >= total) {
        return;
    }
    if (current + 1 >= total) {
        nextPage = TextSlicer.cD(next, parts[0].Length + parts[1].Length + parts[2].Length + 2);
        if (nextPage.StartsWith("|")) {
            nextPage = TextSlicer.cD(nextPage, 1);
        }
    }
    else {
        nextPage = string.Concat(parts[0], "|", current + 1, "|", parts[2], TextSlicer.cD(next, parts[0].Length + parts[1].Length + parts[2].Length + 2));
    }
    RunGetDeleted(version, parts[1], listName);
}
/// <summary>
/// Builds the getDeletedFilter XML from the builder's dates and the table metadata and passes it to
/// Record.qB under "filter". Execute calls it before each RunGetDeleted.
/// </summary>
private void BuildDeletedFilter(SearchQueryBuilder builder, double version, RecordMetadata metadata, string listName) {
    bool isCustomTable = StringUtil.yV(metadata.go("other:iscustomtable"), false);
    // Custom tables whose searchname is GetList are refused with an exception naming
    // configSource's tablename.
    if (isCustomTable && "GetList".Equals(metadata.go("other:searchname"))) {
        throw ErrorMessages2.CreateException("GetDeleted", "Unable to get deleted results for {0}.", new object[] { configSource.nn("tablename") });
    }
    string firstDate = builder.GetLastModifiedBefore();
    string secondDate = builder.GetLastModifiedAfter();
    PathTracker filter = new PathTracker();
    filter.FX("      <getDeletedFilter>\r\n");
    // If StringUtil.Ot holds for firstDate but not for secondDate, the operator is onOrBefore with
    // secondDate. If it does not hold for firstDate, the operator is onOrAfter, or within plus
    // searchValue2 when secondDate also fails Ot. If Ot holds for both, no deletedDate element is
    // written.
    if (StringUtil.Ot(firstDate)) {
        if (!StringUtil.Ot(secondDate)) {
            string op = "onOrBefore";
            filter.FX(String.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, NetSuiteRequest.GetNsVersionFromConnection(Connection)));
            filter.FX(String.Format("          <searchValue>{0}</searchValue>\r\n", secondDate));
            filter.FX("        </deletedDate>\r\n");
        }
    }
    else {
        string op = "onOrAfter";
        if (!StringUtil.Ot(secondDate)) {
            op = "within";
        }
        filter.FX(String.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", op, NetSuiteRequest.GetNsVersionFromConnection(Connection)));
        filter.FX(String.Format("          <searchValue>{0}</searchValue>\r\n", firstDate));
        if (!StringUtil.Ot(secondDate)) {
            filter.FX(String.Format("          <searchValue2>{0}</searchValue2>\r\n", secondDate));
        }
        filter.FX("        </deletedDate>\r\n");
    }
    // Custom tables filter on the customRecord type, narrowed by scriptId for version 2015 or
    // later when other:scriptid is set. Other tables filter on a type name derived from their own
    // table name.
    if (isCustomTable) {
        filter.FX(String.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", NetSuiteRequest.GetNsVersionFromConnection(Connection)));
        if (version >= 2015d && !StringUtil.Ot(metadata.go("other:scriptid"))) {
            filter.FX(String.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", NetSuiteRequest.GetNsVersionFromConnection(Connection), metadata.go("other:scriptid")));
        }
    }
    else {
        string typeName = metadata.J();
        // When "_" + listName occurs in the table name, TextSlicer.l is given 0 and that position.
        // The piece TextSlicer.l returns for 0 to 1 is then lowercased and joined to
        // TextSlicer.cD's piece from 1.
        if (!StringUtil.Ot(listName) && typeName.IndexOf("_" + listName) > -1) {
            typeName = TextSlicer.l(typeName, 0, typeName.IndexOf("_" + listName));
        }
        typeName = TextSlicer.l(typeName, 0, 1).ToLower() + TextSlicer.cD(typeName, 1);
        filter.FX(String.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", NetSuiteRequest.GetNsVersionFromConnection(Connection), typeName));
    }
    filter.FX("      </getDeletedFilter>\r\n");
    Record.qB("filter", filter.ToString());
}
/// <summary>
/// operation must be set before ProcessRows, which reads it to choose GetDeleted paging over Search
/// paging. pageindex is written only for version 2015 or later, as "1" when StringUtil.Ot holds for
/// pageIndex. PendingRecords is cleared so that rows from an earlier request are not processed
/// again.
/// </summary>
private void RunGetDeleted(double version, string pageIndex, string listName) {
    operation = "GetDeleted";
    if (version >= 2015d) {
        if (StringUtil.Ot(pageIndex)) {
            Record.qB("pageindex", "1");
        }
        else {
            Record.qB("pageindex", pageIndex);
        }
    }
    PendingRecords.Clear();
    ExecuteSync(new qYk(), configSource, Record, this);
    ProcessRows(listName, pageIndex);
}
/// <summary>
/// Page size comes from the connection's PageSizeSetting, or 25 when StringUtil.Ot holds for it.
/// The search XML is built only when there is no search id; it names the search type, carries the
/// builder's criteria, and asks for a column list holding just internalId.
/// </summary>
private void RunSearch(SearchQueryBuilder builder, RecordMetadata metadata, string searchId, string pageIndex, string listName) {
    operation = "Search";
    Record.qB("bodyfieldsonly", "true");
    if (!StringUtil.Ot(Connection.DD(ProviderConstants2.PageSizeSetting))) {
        Record.qB("pagesize", Connection.DD(ProviderConstants2.PageSizeSetting));
    }
    else {
        Record.qB("pagesize", "" + 25);
    }
    if (StringUtil.Ot(searchId)) {
        string namespaceUri = StringUtil.yh(metadata.go("other:namespaceuri"), "");
        builder.Prepare(Query.K());
        string query = "";
        string nsVersion = NetSuiteRequest.GetNsVersionFromConnection(Connection);
        string searchName = StringUtil.yh(metadata.go("other:searchname"), "");
        string criteria = builder.GetCriteriaXml();
        string columns = "<platformSearch:columns><platformSearch:basic><platformCommon:internalId/></platformSearch:basic></platformSearch:columns>";
        // For TransactionSearchAdvanced and ItemSearchAdvanced with other:searchtype set, the
        // namespace is replaced by the sales transactions or accounting lists URN for the
        // connection's version.
        if (!StringUtil.Ot(searchName)) {
            if (searchName.Equals("TransactionSearchAdvanced") && !StringUtil.Ot(metadata.go("other:searchtype"))) {
                namespaceUri = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", nsVersion);
            }
            else if (searchName.Equals("ItemSearchAdvanced") && !StringUtil.Ot(metadata.go("other:searchtype"))) {
                namespaceUri = string.Format("urn:accounting_{0}.lists.webservices.netsuite.com", nsVersion);
            }
        }
        query = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\">\r\n{3}{4}  </searchRecord>\r\n</search>";
        query = string.Format(query, nsVersion, namespaceUri, searchName, criteria, columns);
        Record.qB("query", query);
    }
    Record.qB("searchid", searchId);
    Record.qB("pageindex", pageIndex);
    if (!StringUtil.Ot(searchId)) {
        PendingRecords.Clear();
    }
    // Page 1 goes through SearchRequest with configSource; every other page uses SearchPageRequest
    // with Context.
    if (pageIndex.Equals("1")) {
        ExecuteSync(new SearchRequest(), configSource, Record, this);
    }
    else {
        ExecuteSync(new SearchPageRequest(), Context, Record, this);
    }
    ProcessRows(listName, pageIndex);
}
/// <summary>
/// Gives each collected row's internal id as InternalId with deleteby InternalId and calls
/// configSource.Pc() once per row. It also uses the first row to pass a next-page token to
/// pages.WS. Tokens take the shapes Execute reads from rows@next: GetDeleted|n or a bare page
/// number.
/// </summary>
private void ProcessRows(string listName, string pageIndex) {
    bool isGetDeleted = operation.Equals("GetDeleted");
    ConnectionStringDictionary sharedKeys = (ConnectionStringDictionary)configSource.nB("sharedkeyindex");
    PageProvider pages = (PageProvider)configSource.nB("pageprovider");
    // An empty GetDeleted page for a table with a list name hands over "1", a token that Execute
    // routes to its Search branch.
    if (PendingRecords.N() == 0 && !StringUtil.Ot(listName) && isGetDeleted) {
        pages.WS("1");
    }
    // page is what StringUtil.yU gives for pageIndex, with 0 as its fallback argument.
    int page = StringUtil.yU(pageIndex, 0);
    for (int i = 0; i < PendingRecords.N(); i++) {
        SearchRow row = PendingRecords.C(i);
        // Fq(true) and Fc(sharedKeys) are called only when a sharedkeyindex dictionary exists and
        // configSource.Pj().PS() is false.
        if (!(configSource.Pj().PS() || sharedKeys == null)) {
            configSource.Pj().Fq(true);
            configSource.Pj().Fc(sharedKeys);
        }
        // The id comes from the first of searchrow_internalid, record_internalid and
        // internalid_searchvalue_internalid for which StringUtil.Ot is false. If none qualifies,
        // InternalId and deleteby are not written for this row.
        string internalId = row.Fa("searchrow_internalid");
        if (StringUtil.Ot(internalId)) {
            internalId = row.Fa("record_internalid");
        }
        if (StringUtil.Ot(internalId)) {
            internalId = row.Fa("internalid_searchvalue_internalid");
        }
        if (!StringUtil.Ot(internalId)) {
            configSource.qY("InternalId", internalId);
            configSource.qY("deleteby", "InternalId");
        }
        // GetDeleted paging uses totalpages from the first row: with page 2 and totalpages 5 the
        // token is GetDeleted|3. Once totalpages is not above page, a table with a list name gets
        // "1", and any other table gets no token.
        if (i == 0 && isGetDeleted) {
            int totalPages = StringUtil.yU(row.Fa("totalpages"), 0);
            if (totalPages > page) {
                pages.WS("GetDeleted|" + (page + 1));
            }
            else if (!StringUtil.Ot(listName)) {
                pages.WS("1");
            }
        }
        else if (i == 0) {
            StateStore store = (StateStore)configSource.nB("statestore");
            MetadataOptions pageInfo = (MetadataOptions)store.qY("pageobj");
            if (pageInfo == null) {
                int totalPages = StringUtil.yU(row.Fa("totalpages"), 0);
                pageInfo = new MetadataOptions();
                pageInfo.Name = row.Fa("searchid");
                pageInfo.Level = totalPages;
                store.aP("pageobj", pageInfo);
            }
            if (page == 0) {
                page++;
            }
            if (pageInfo.Level > page) {
                pages.WS("" + (page + 1));
            }
        }
        configSource.Pc();
    }
}
/// <summary>
/// Rows gather in PendingRecords for ProcessRows; this instance is the last argument to
/// ExecuteSync, and RunGetDeleted clears the list before each request.
/// </summary>
public void AddRow(SearchRow row) {
    PendingRecords.Add(row);
}
private string nextPage = null;
/// <summary>
/// Read by ProcessRows to choose GetDeleted or Search paging; each run method sets it before
/// sending.
/// </summary>
private string operation = "";
private ErrorLogger errorLogger = null;
}
}
