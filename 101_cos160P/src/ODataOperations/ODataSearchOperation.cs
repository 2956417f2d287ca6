/*
 * Builds and runs an OData search from the script's `_query` and `_connection` variables, then
 * turns the response into output rows. Search first picks the URL kind: a plain search, an entity
 * id, a direct URL, or a page resumed from a rows@next token. It then invokes ColumnsOperation for
 * navigation metadata and key columns, TablesOperation for the entity set href, and finally
 * ODataRequestOperation. Every sub-operation reports back through HandleRecord into the shared
 * Results list, so Results is cleared before each invoke and read right after it. EmitRows
 * flattens each record and its inline navigation data into rows, enforcing the limit and writing
 * "rowIndex|nextUrl" paging tokens.
 */
using System;

namespace ODataOperations {
  /// <summary>
  /// Acts both as the script operation and as the record handler passed to its own sub-operations,
  /// so every nested invoke writes into the same Results list.
  /// </summary>
  internal class ODataSearchOperation : ODataOperationBase, IScriptOperation, IRecordHandler {
    private ScriptItem connection;
    private string tableName = "";
    /// <summary>
    /// Navigation names from ODataJoinedTables; it is filled only when ODataExpand is non-empty,
    /// and EmitRows uses it to choose which collection to fan out over.
    /// </summary>
    private ObjectList joinedTables = new ObjectList();
    /// <summary>
    /// Maps each navigation table name to its target name, built from the parallel
    /// navtables/navtargets lists; EmitRows uses it to turn odata:inline names back into navigation
    /// names.
    /// </summary>
    private StringMap<string, string> navigationTargets = new StringMap<string, string>();
    /// <summary>
    /// Maps each navigation table name to its collection flag string; entries default to "true"
    /// when the flag list is shorter.
    /// </summary>
    private StringMap<string, string> navigationIsCollection = new StringMap<string, string>();

    public void Execute(ScriptContext context)
    {
      Initialize(context);
      Search(context);
    }

    /// <summary>
    /// Every step writes its settings into RequestItem, which is shared with all nested operations,
    /// so later steps can overwrite what earlier ones set (urltype, url, query:table).
    /// </summary>
    public void Search(ScriptContext context)
    {
      LanguageService languageService = (LanguageService)context.GetService("language.service");
      connection = languageService.GetVariable("_connection");
      ScriptItem query = languageService.GetVariable("_query");
      tableName = query.GetAttr("table");
      RequestItem.SetAttr("entityset", tableName);
      // rowIndex counts rows already emitted on earlier pages, and limit 0 means no limit.
      int rowIndex = 0;
      int limit = 0;
      RequestItem.SetAttr("urltype", "search");

      // An id input only switches to id mode when the base class reports UseEntityId.
      if (!Util.IsNullOrEmpty(context.GetInput("id")) && UseEntityId) {
        RequestItem.SetAttr("url", context.GetInput("id"));
        RequestItem.SetAttr("urltype", "id");
      }
      if (!Util.IsNullOrEmpty(context.GetInput("inlinedata"))) {
        RequestItem.SetAttr("data", context.GetInput("inlinedata"));
      }
      // A directurl input overrides an id URL set above; an optional urltype input can replace
      // "direct".
      if (!Util.IsNullOrEmpty(context.GetInput("directurl"))) {
        RequestItem.SetAttr("directurl", context.GetInput("directurl"));
        RequestItem.SetAttr("url", context.GetInput("directurl"));
        RequestItem.SetAttr("urltype", "direct");
        if (!Util.IsNullOrEmpty(context.GetInput("urltype"))) {
          RequestItem.SetAttr("urltype", context.GetInput("urltype"));
        }
      }
      // A rows@next token resumes paging and takes precedence over id and directurl. For
      // "25|NextUrl", rowIndex becomes 25 and the URL becomes "NextUrl"; a token without "|" is
      // used whole as the URL with rowIndex 0.
      if (!Util.IsNullOrEmpty(context.GetInput("rows@next"))) {
        string next = context.GetInput("rows@next");
        rowIndex = 0;
        // The limit is read here too because the block that normally sets it is skipped once
        // directurl is set.
        if (!Util.IsNullOrEmpty(query.GetAttr("limit"))) {
          limit = Util.ToInt(query.GetAttr("limit"));
          HasLimit = true;
        }
        if (next.IndexOf("|") > -1) {
          rowIndex = Util.ToInt(StringUtil.Substring(next, 0, next.IndexOf("|")));
          next = StringUtil.Substring(next, next.IndexOf("|") + 1);
        }
        RequestItem.SetAttr("url", next);
        RequestItem.SetAttr("directurl", next);
        RequestItem.SetAttr("urltype", "direct");
      }

      RequestItem.SetAttr("query:table", query.GetAttr("table"));
      RequestItem.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
      Results.Clear();
      // This first column lookup is made only to read navigation metadata from the first result.
      context.Invoke(new ColumnsOperation(), RequestItem, this);
      Record tableInfo = (Record)Results.Get(0);
      LoadNavigationProperties(tableInfo);

      string navigateUrl = "";
      string sourceTable = "";
      // navigatefromurl only applies while the request is still a plain search. Example:
      // "Customers(5)/" loses its trailing slash, start is 0 and end is 9, so sourceTable is
      // "Customers".
      if (RequestItem.GetAttr("urltype").Equals("search") && !Util.IsNullOrEmpty(connection.GetAttr("navigatefromurl"))) {
        navigateUrl = connection.GetAttr("navigatefromurl");
        if (navigateUrl.LastIndexOf("/") + 1 == navigateUrl.Length) {
          navigateUrl = StringUtil.Substring(navigateUrl, 0, navigateUrl.Length - 1);
        }
        int start = navigateUrl.LastIndexOf("/") + 1;
        int end = navigateUrl.LastIndexOf("(");
        if (start == -1 || end == -1 || start >= end) {
          throw ErrorFactory.Create("Search", "The Id specified in the NavigateFromUrl was invalid. This value must match the Id of an entity in the OData source.", new object[0]);
        }
        sourceTable = StringUtil.Substring(navigateUrl, start, end);
        RequestItem.SetAttr("query:table", sourceTable);
        RequestItem.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
        Results.Clear();
        context.Invoke(new ColumnsOperation(), RequestItem, this);
        bool found = false;
        // Looks among the source table's columns for one whose internal name matches the queried
        // table and whose name starts with "Inline". For "InlineOrders", the six-letter prefix is
        // dropped and navigateUrl becomes "Customers(5)/Orders".
        for (int i = 0; i < Results.Count(); i++) {
          Record column = (Record)Results.Get(i);
          string internalName = column.GetValue("other:int_columnname");
          if (Util.IsNullOrEmpty(internalName)) {
            internalName = column.GetValue("columnname");
          }
          string columnName = column.GetValue("columnname");
          if (internalName.ToLower().Equals(query.GetAttr("table").ToLower()) && columnName.StartsWith("Inline")) {
            navigateUrl = navigateUrl + "/" + StringUtil.Substring(columnName, 6);
            found = true;
            break;
          }
        }
        if (!found) {
          throw ErrorFactory.Create("Search", "Unable to find a relationship between the {0} table and the supplied data URL. Select data from a related table or remove the data URL from the connection.", new object[] { query.GetAttr("table") });
        }
      }

      ObjectList keyColumns = new ObjectList();
      // Key names and types are only sent when entities are not addressed by id; keyColumns is
      // also used below to extend the select list.
      if (!UseEntityId) {
        RequestItem.SetAttr("query:table", query.GetAttr("table"));
        RequestItem.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
        Results.Clear();
        context.Invoke(new ColumnsOperation(), RequestItem, this);
        string keyNames = "";
        string keyTypes = "";
        for (int i = 0; i < Results.Count(); i++) {
          Record column = (Record)Results.Get(i);
          bool isKey = Util.ToBool(column.GetValue("iskey"), false);
          string columnName = column.GetValue("other:int_columnname");
          if (Util.IsNullOrEmpty(columnName)) {
            columnName = column.GetValue("columnname");
          }
          string dataType = column.GetValue("other:DataSourceDataType");
          if (Util.IsNullOrEmpty(dataType)) {
            dataType = ODataOperationBase.MapDataType(column.GetValue("systemdatatype"));
          }
          // "MelmeTro.Id" is marked as a key but is not sent as a key name or added to the select
          // list. keynames and keytypes stay parallel, comma-joined lists in column order.
          if (isKey && !columnName.Equals("MelmeTro.Id")) {
            if (keyNames.Length == 0) {
              keyNames += columnName;
              keyTypes += dataType;
            } else {
              keyNames = keyNames + "," + columnName;
              keyTypes = keyTypes + "," + dataType;
            }
            keyColumns.Add(columnName);
          }
        }
        RequestItem.SetAttr("keynames", keyNames);
        RequestItem.SetAttr("keytypes", keyTypes);
      }

      string select = query.GetAttr("ODataSelect");
      string expand = query.GetAttr("ODataExpand");
      if (expand.Length > 0) {
        joinedTables = SplitToList(query.GetAttr("ODataJoinedTables"));
      }
      // $top, $skip, $select, $expand, $orderby and $count settings are only set for generated
      // URLs, because a direct or next-page URL already carries its own query.
      if (Util.IsNullOrEmpty(RequestItem.GetAttr("directurl"))) {
        if (!Util.IsNullOrEmpty(query.GetAttr("limit"))) {
          RequestItem.SetAttr("top", query.GetAttr("limit"));
          limit = Util.ToInt(query.GetAttr("limit"));
          HasLimit = true;
        }
        RequestItem.SetAttr("skip", query.GetAttr("offset"));
        if (!Util.IsNullOrEmpty(select)) {
          // Key columns are appended so rows keep their keys. The presence check is a substring
          // test on the whole select string.
          for (int i = 0; i < keyColumns.Count(); i++) {
            string keyColumn = (string)keyColumns.Get(i);
            if (select.IndexOf(keyColumn) == -1) {
              select = select + "," + keyColumn;
            }
          }
        }
        RequestItem.SetAttr("select", select);
        if (expand.Length > 0) {
          RequestItem.SetAttr("expand", expand);
        }
        RequestItem.SetAttr("orderby", query.GetAttr("ODataOrderBy"));
        RequestItem.SetAttr("count", query.GetAttr("ODataCount"));
      }
      // The filter is set even for direct URLs. With pseudocolumns "*=*", a non-empty Filter input
      // replaces the query's ODataFilter.
      RequestItem.SetAttr("filter", query.GetAttr("ODataFilter"));
      if (!Util.IsNullOrEmpty(connection.GetAttr("pseudocolumns"))) {
        if (connection.GetAttr("pseudocolumns").Equals("*=*")) {
          if (!Util.IsNullOrEmpty(context.GetInput("Filter"))) {
            RequestItem.SetAttr("filter", context.GetInput("Filter"));
          }
        }
      }
      if (!Util.IsNullOrEmpty(context.GetInput("QueryOptions"))) {
        RequestItem.SetAttr("customqueryoptions", RequestItem.GetAttr("QueryOptions"));
      }

      string tableHref = "";
      // When navigating from a URL, the table lookup targets the source entity set rather than the
      // queried one.
      if (Util.IsNullOrEmpty(sourceTable)) {
        RequestItem.SetAttr("tablename", query.GetAttr("table"));
      } else {
        RequestItem.SetAttr("tablename", sourceTable);
      }
      RequestItem.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
      Results.Clear();
      // Only the first table result is used.
      context.Invoke(new TablesOperation(), RequestItem, this);
      if (Results.Count() > 0) {
        Record table = (Record)Results.GetItem(0);
        tableHref = table.GetValue("tablehref");
        RequestItem.SetAttr("kind", table.GetValue("tablekind"));
        // The href falls back in this order: the table metadata, then the tablehref input, then
        // BaseUrl plus the table name.
        if (Util.IsNullOrEmpty(tableHref)) {
          tableHref = context.GetInput("tablehref");
          if (Util.IsNullOrEmpty(tableHref)) {
            tableHref = BaseUrl + table.GetValue("TableName");
          }
        }
        // Only requests still in search mode are pointed at the entity set href; id, direct and
        // next-page URLs keep theirs.
        if (RequestItem.GetAttr("urltype").Equals("search")) {
          RequestItem.SetAttr("url", tableHref);
          RequestItem.SetAttr("urltype", "entityhref");
          RequestItem.SetAttr("tablename", table.GetValue("TableName"));
          if (!Util.IsNullOrEmpty(navigateUrl)) {
            // A relative navigateUrl is resolved against the parent of tableHref. Example:
            // "Base/Customers/" is trimmed to "Base/Customers", and the result is
            // "Base/Customers(5)/Orders".
            if (!(navigateUrl.ToLower().StartsWith("http://") || navigateUrl.ToLower().StartsWith("https://"))) {
              int slash = tableHref.LastIndexOf("/");
              if (slash == tableHref.Length - 1) {
                tableHref = StringUtil.Substring(tableHref, 0, tableHref.Length - 1);
                slash = tableHref.LastIndexOf("/");
              }
              navigateUrl = StringUtil.Substring(tableHref, 0, slash) + "/" + navigateUrl;
            }
            RequestItem.SetAttr("url", navigateUrl);
          }
        }
        RequestItem.SetAttr("tablehref", tableHref);
      }

      base.PrepareRequest(RequestItem);
      Results.Clear();
      context.Invoke(new ODataRequestOperation(), RequestItem, this);
      // rowIndex and limit carry over from paging so row numbering continues across pages.
      ObjectList records = ToRecordList(Results);
      EmitRows(records, rowIndex, limit);
    }

    /// <summary>
    /// Returns fixed descriptor markup; the text does not depend on any request state.
    /// </summary>
    public string GetInfo()
    {
      InfoBuilder info = new InfoBuilder();
      info.AppendLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      info.AppendLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.AppendLine("<output name='id'             desc='Id of the returned entity.' />");
      info.AppendLine("<output name='*'              desc='Entities may be returned with many values.' />");
      info.AppendLine("</rsb:info>");
      return info.ToString();
    }

    /// <summary>
    /// Emits output rows from the response records in one of three modes. With a joined collection,
    /// it emits one row per joined record; with other inline data, one row per record that has
    /// inline results; with no joins, one row per record. It issues extra requests for inline data
    /// through the shared RequestItem.
    /// </summary>
    private void EmitRows(ObjectList records, int rowIndex, int limit)
    {
      string joinedTable = "";
      // Only the first navigation that is flagged as a collection and listed in joinedTables is
      // fanned out; any others contribute just their first record.
      KeyEnumerator keys = navigationIsCollection.GetKeyEnumerator();
      while (keys.MoveNext()) {
        string key = (string)keys.Current;
        if (Util.ToBool(navigationIsCollection.Get(key), true) && joinedTables.Contains(key)) {
          joinedTable = key;
          break;
        }
      }

      // The next-page link is taken from the last record and attached to each pushed row's
      // rows@next output.
      string nextPage = "";
      if (records.Count() > 0) {
        nextPage = ((Record)records.GetItem(records.Count() - 1)).GetValue("meta:nextpage");
      }

      for (int recordIndex = 0; recordIndex < records.Count(); recordIndex++) {
        Record record = (Record)records.GetItem(recordIndex);
        ObjectMap inlineResults = new ObjectMap();
        ObjectList inlineNames = record.GetNames("odata:inline*");
        if (inlineNames.Count() > 0) {
          for (int inlineIndex = 0; inlineIndex < inlineNames.Count(); inlineIndex++) {
            string inlineName = (string)inlineNames.Get(inlineIndex);
            // "odata:inline" is 12 characters, so the remainder is the target name, which is
            // mapped back to a lowercased navigation name. If no target matches, the raw remainder
            // is kept.
            string target = StringUtil.Substring(inlineName, 12);
            string navigationName = target;
            KeyEnumerator navigationKeys = navigationTargets.GetKeyEnumerator();
            while (navigationKeys.MoveNext()) {
              string key = (string)navigationKeys.Current;
              string value = navigationTargets.Get(key);
              if (value.ToLower().Equals(target)) {
                navigationName = key.ToLower();
                break;
              }
            }
            // The joined collection's inline data is requested as an entity href and every other
            // inline value as an id. This changes urltype and data on the shared RequestItem.
            if (!Util.IsNullOrEmpty(joinedTable) && joinedTable.ToLower().Equals(navigationName)) {
              RequestItem.SetAttr("urltype", "entityhref");
            } else {
              RequestItem.SetAttr("urltype", "id");
            }
            RequestItem.SetAttr("data", record.GetValue(inlineName));
            Results.Clear();
            Context.Invoke(new ODataRequestOperation(), RequestItem, this);
            inlineResults.Put(navigationName, ToRecordList(Results));
          }
        }

        if (joinedTables.Count() > 0 && inlineResults.Count() > 0) {
          // Each joined record becomes a row that repeats the parent's values and the first record
          // of every other inline result. rowIndex advances once per parent record, not once per
          // joined row.
          if (!Util.IsNullOrEmpty(joinedTable) && inlineNames.Contains("odata:inline" + navigationTargets.Get(joinedTable).ToLower())) {
            ObjectList joinedRecords = (ObjectList)inlineResults.Get(joinedTable.ToLower());
            rowIndex++;
            for (int joinedIndex = 0; joinedIndex < joinedRecords.Count(); joinedIndex++) {
              AddEntryValues(tableName, record, rowIndex);
              Record joinedRecord = (Record)joinedRecords.Get(joinedIndex);
              AddEntryValues(joinedTable, joinedRecord, rowIndex);
              KeyEnumerator resultKeys = inlineResults.GetKeyEnumerator();
              while (resultKeys.MoveNext()) {
                string name = (string)resultKeys.Current;
                if (!StringUtil.AreEqual(name, joinedTable)) {
                  ObjectList otherRecords = (ObjectList)inlineResults.Get(name);
                  if (otherRecords.Count() > 0) {
                    AddEntryValues(name, (Record)otherRecords.Get(0), rowIndex);
                  }
                }
              }
              // Rows are pushed only while rowIndex is within the limit or no limit is set. With
              // limit 10, rowIndex 11 is not pushed.
              if (!(rowIndex > limit && limit > 0)) {
                if (!Util.IsNullOrEmpty(nextPage)) {
                  // The token is written before the push so a resumed search restarts its count
                  // from this row's index.
                  Context.SetOutput("rows@next", string.Concat(rowIndex, "|", nextPage));
                }
                Context.PushRow();
                CurrentRow.Clear();
              }
            }
          } else {
            // Without a fan-out collection, the record is pushed only if at least one inline
            // result returned a record; otherwise the row is discarded.
            rowIndex++;
            AddEntryValues(tableName, record, rowIndex);
            KeyEnumerator resultKeys = inlineResults.GetKeyEnumerator();
            bool hasInline = false;
            while (resultKeys.MoveNext()) {
              string name = (string)resultKeys.Current;
              ObjectList inlineRecords = (ObjectList)inlineResults.Get(name);
              if (inlineRecords.Count() > 0) {
                hasInline = true;
                AddEntryValues(name, (Record)inlineRecords.Get(0), rowIndex);
              }
            }
            if (!(rowIndex > limit && limit > 0) && hasInline) {
              if (!Util.IsNullOrEmpty(nextPage)) {
                Context.SetOutput("rows@next", string.Concat(rowIndex, "|", nextPage));
              }
              Context.PushRow();
              CurrentRow.Clear();
            } else {
              CurrentRow.Clear();
            }
          }
        } else {
          rowIndex++;
          if (!(rowIndex > limit && limit > 0)) {
            // With no joins, columns are added with an empty table name.
            AddEntryValues("", record, rowIndex);
            if (!Util.IsNullOrEmpty(nextPage)) {
              Context.SetOutput("rows@next", string.Concat(rowIndex, "|", nextPage));
            }
            Context.PushRow();
            CurrentRow.Clear();
          }
        }
      }
    }

    /// <summary>
    /// Copies a record's prefixed values into the current row under the given table. It takes the
    /// entry id (only in entity-id mode), entry inline values, the etag as "etag", properties,
    /// odata, x and oauth values, plus count. A next-page link on the record also updates
    /// rows@next.
    /// </summary>
    private void AddEntryValues(string table, Record record, int rowIndex)
    {
      ObjectList names = record.GetNames("entry:*");
      for (int i = 0; i < names.Count(); i++) {
        string name = (string)names.Get(i);
        if (name.StartsWith("entry:")) {
          if ((UseEntityId && name.Equals("entry:id")) || name.StartsWith("entry:inline")) {
            string column = Util.Replace(name, "entry:", "");
            AddColumnValue(table, column, record.GetValueAt(name, 1));
          } else if (name.Equals("entry:entry_etag")) {
            string column = Util.Replace(name, "entry:entry_", "");
            AddColumnValue(table, column, record.GetValueAt(name, 1));
          }
        }
      }

      names = record.GetNames("properties:*");
      for (int i = 0; i < names.Count(); i++) {
        string name = (string)names.Get(i);
        if (name.StartsWith("properties:")) {
          string column = Util.Replace(name, "properties:", "");
          AddColumnValue(table, column, record.GetValueAt(name, 1));
        }
      }

      names = record.GetNames("odata:*");
      for (int i = 0; i < names.Count(); i++) {
        string name = (string)names.Get(i);
        string column = Util.Replace(name, "odata:", "");
        AddColumnValue(table, column, record.GetValueAt(name, 1));
      }

      names = record.GetNames("x:*");
      for (int i = 0; i < names.Count(); i++) {
        string name = (string)names.Get(i);
        string column = Util.Replace(name, "x:", "");
        AddColumnValue(table, column, record.GetValueAt(name, 1));
      }

      ObjectList oauthNames = record.GetNames("oauth:*");
      for (int i = 0; i < oauthNames.Count(); i++) {
        string name = (string)oauthNames.Get(i);
        string column = Util.Replace(name, "oauth:", "");
        AddColumnValue(table, column, record.GetValueAt(name, 1));
      }

      string count = record.GetValue("odata:count");
      if (!Util.IsNullOrEmpty(count)) {
        AddColumnValue(table, "count", count);
      }
      if (!Util.IsNullOrEmpty(record.GetValueAt("meta:nextpage", 1))) {
        // The row index prefix is added only when a limit is in force; otherwise rows@next is the
        // bare next-page URL.
        SetOutputAttribute("rows@next", HasLimit ? string.Concat(rowIndex, "|", record.GetValueAt("meta:nextpage", 1)) : record.GetValueAt("meta:nextpage", 1));
      }
    }

    /// <summary>
    /// Converts a comma list into an ObjectList; a value without commas gives a one-item list.
    /// </summary>
    private ObjectList SplitToList(string value)
    {
      string[] parts = Util.Split(value, ",");
      ObjectList list = new ObjectList();
      for (int i = 0; i < parts.Length; i++) {
        list.Add(parts[i]);
      }
      return list;
    }

    /// <summary>
    /// Fills the navigation maps from parallel comma lists on the table record. If the navtables
    /// and navtargets counts differ, nothing is added. Example: navtables "Orders,Notes",
    /// navtargets "Order,Note", naviscollection "false" gives Orders "false" and Notes the default
    /// "true".
    /// </summary>
    private void LoadNavigationProperties(Record tableInfo)
    {
      string[] navTables = new string[0];
      string[] navTargets = new string[0];
      string[] navIsCollection = new string[0];
      if (!Util.IsNullOrEmpty(tableInfo.GetValue("navtables"))) {
        navTables = Util.Split(tableInfo.GetValue("navtables"), ",");
      }
      if (!Util.IsNullOrEmpty(tableInfo.GetValue("navtargets"))) {
        navTargets = Util.Split(tableInfo.GetValue("navtargets"), ",");
      }
      if (!Util.IsNullOrEmpty(tableInfo.GetValue("naviscollection"))) {
        navIsCollection = Util.Split(tableInfo.GetValue("naviscollection"), ",");
      }
      if (navTables.Length == navTargets.Length) {
        for (int i = 0; i < navTables.Length; i++) {
          navigationTargets.Put(navTables[i], navTargets[i]);
          if (navIsCollection.Length > i) {
            navigationIsCollection.Put(navTables[i], navIsCollection[i]);
          } else {
            navigationIsCollection.Put(navTables[i], "true");
          }
        }
      }
    }

    /// <summary>
    /// Callback for every nested operation; records pile up in Results until the caller clears it.
    /// </summary>
    public void HandleRecord(ScriptItem item)
    {
      Record record = ((ScriptRecordItem)item).ToRecord();
      Results.Add(record);
    }
  }
}
