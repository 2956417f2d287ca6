/*
 * Runs one Marketo REST action (Get, Post, Merge or Delete) against the entity named in the input.
 * It fills in an OAuth token if none is given, loads the schema columns for the queried table and
 * turns the query, filters and rows into REST request parameters before invoking a query or modify
 * operation. The invoked operations call back into AdvanceNextPage, and the callbackMode field
 * decides what each callback row means: an access token, a batch result, a lead id from SOAP, or
 * an output row. Paging state travels in "rows@next" as rowCount|nextPageToken, or
 * rowCount|nextPageToken|soapPageToken|pendingLeadIds; Execute parses it on entry and
 * AdvanceNextPage writes it on each emitted row.
 */
namespace App.MarketoLeads {
internal class MarketoRestOperation : IOperationInfo, IRowHandler {
 /// <summary>
 /// Values for callbackMode; each selects one branch of AdvanceNextPage, so the mode must be set
 /// before the Invoke whose callbacks it should handle.
 /// </summary>
 private const int ModeRows = 0;
 private const int ModeToken = 1;
 private const int ModeBatch = 2;
 private const int ModeLeadIds = 3;
 /// <summary>
 /// At most this many lead ids go into one filterValues list; the rest stay in pendingLeadIds for
 /// the next page.
 /// </summary>
 private const int LeadIdBatchSize = 300;

 protected internal ActivityContext context;
 protected internal string entity;
 protected internal string action;
 protected internal IAttributeSource[] columns;
 /// <summary>
 /// Lower-cased column name to its position in columns, filled by BuildColumnMaps once the schema
 /// is loaded.
 /// </summary>
 internal KeyValueMap<string, int> columnIndexes = new KeyValueMap<string, int>();
 /// <summary>
 /// Lower-cased column name to the name with its first letter lowered, e.g. "firstname" to
 /// "firstName" for a column named FirstName.
 /// </summary>
 internal KeyValueMap<string, string> columnKeys = new KeyValueMap<string, string>();
 /// <summary>
 /// -1 means no row limit; otherwise taken from MaxOutputItems.
 /// </summary>
 protected internal int maxRows = -1;
 /// <summary>
 /// Rows emitted so far across all pages, restored from the first field of rows@next.
 /// </summary>
 protected internal int rowCount = 0;
 protected internal int callbackMode = 0;
 protected internal ItemList<IAttributeSource> batchResults = new ItemList<IAttributeSource>();
 private string accessToken;
 private string soapPageToken;
 /// <summary>
 /// Comma-separated lead ids fetched over SOAP but not yet sent in a request.
 /// </summary>
 private TextBuilder pendingLeadIds = new TextBuilder();
 public string GetMetadata() {
  TextBuilder a = new TextBuilder();
  a.Append("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
  a.Append("<input name='*'              desc='Inputs may vary for various operations.' />");
  a.Append("<output name='id'            desc='Id of the returned entity.' />");
  a.Append("<output name='*'             desc='Entities may be returned with many values.' />");
  a.Append("</rsb:info>");
  string b = a.ToString();
  return b;
 }

 public void Execute(ActivityContext activityContext) {
  context = activityContext;
  // Query parameters are added to a new item filled from the input, not to the context input
  // itself.
  IAttributeSource input = context.CreateItem();
  input.CopyFrom(context.GetInput());
  // Resuming a page: "25|abc" sets rowCount to 25 and sends nextPageToken=abc; a four-part value
  // such as "25||tok|1,2" also restores the SOAP token and the leftover ids, and its empty second
  // field adds no nextPageToken.
  if (!Strings.IsNullOrEmpty(input.Get("rows@next"))) {
   string[] state = Strings.Split(input.Get("rows@next"), "|");
   rowCount = Strings.ToInt(state[0], 0);
   if (state[1].Length > 0) {
    input.Add("QueryParamName", "nextPageToken");
    input.Add("QueryParamValue", state[1]);
   }
   if (state.Length == 4) {
    soapPageToken = state[2];
    pendingLeadIds.SetLength(0);
    pendingLeadIds.Append(state[3]);
   }
  }
  ConnectionSetup.Apply(context, input);
  LanguageService language = (LanguageService)context.GetService("language.service");
  // callbackMode is set before the OAuth call so AdvanceNextPage stores the returned token in
  // accessToken, which is then put on the input and the _connection item.
  if (Strings.IsNullOrEmpty(input.Get("token"))) {
   callbackMode = ModeToken;
   context.Invoke(new OAuthOperation(), input, this);
   input.Add("token", accessToken);
   language.GetItem("_connection").Set("_oauthaccesstoken", accessToken);
  }
  entity = Strings.ValueOrDefault(input.Get("Entity"), "");
  action = Strings.ValueOrDefault(input.Get("Action"), "");
  // Back to row mode before the schema and query calls so their callbacks emit rows.
  callbackMode = ModeRows;
  IAttributeSource schemaInput = context.CreateItem();
  IAttributeSource query = language.GetItem("_query");
  IAttributeSource update = language.GetItem("_update");
  IAttributeSource where = language.GetItem("_where");
  schemaInput.Set("query:table", Strings.ValueOrDefault(query.Get("Table"), ""));
  schemaInput.Set("connectionobject", Strings.ValueOrDefault(input.Get("connectionobject"), ""));
  // These columns drive the field list, response mapping, filter parameter names and request paths
  // below.
  columns = context.InvokeForRows(new SchemaColumnsOperation(), schemaInput);
  BuildColumnMaps();
  TempTableStore tempTables = new TempTableStore(context);
  if (StringUtil.EqualsIgnoreCase(action, "Get")) {
   QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "Where", "IncludeAttributes", "Limit" });
   if (!Strings.IsNullOrEmpty(input.Get("MaxOutputItems"))) {
    maxRows = Strings.ToInt(input.Get("MaxOutputItems"), -1);
    // The page size is capped to the rows still allowed: MaxOutputItems 100, rowCount 90,
    // BatchSize 50 gives 50 < 10 false, so batchSize 10 is sent.
    if (maxRows - rowCount > 0) {
     int batchSize = Strings.ToInt(input.Get("BatchSize"), -1);
     input.Add("QueryParamName", "batchSize");
     input.Add("QueryParamValue", batchSize < maxRows - rowCount ? Strings.FromInt(batchSize) : Strings.FromInt(maxRows - rowCount));
    }
   } else {
    if (!Strings.IsNullOrEmpty(input.Get("BatchSize"))) {
     input.Add("QueryParamName", "batchSize");
     input.Add("QueryParamValue", input.Get("BatchSize"));
    }
   }
   if (StringUtil.EqualsIgnoreCase(entity, "Leads")) {
    // With "*", the field list is built from every column that is not filter-only: a top-level
    // xpath (no '/') is used as is, a column without xpath uses its columnName, and nested xpaths
    // are left out.
    if (input.Get("IncludeAttributes").Equals("*")) {
     TextBuilder fields = new TextBuilder();
     foreach (IAttributeSource column in columns) {
      if (!Strings.ToBool(column.Get("other:filterOnly"), false)) {
       if (!Strings.IsNullOrEmpty(column.Get("other:xpath"))) {
        if (column.Get("other:xpath").IndexOf('/') < 0) {
         if (fields.Length() > 0) {
          fields.Append(",");
         }
         fields.Append(column.Get("other:xpath"));
        }
       } else {
        if (fields.Length() > 0) {
         fields.Append(",");
        }
        fields.Append(column.Get("columnName"));
       }
      }
     }
     input.Add("QueryParamName", "fields");
     input.Add("QueryParamValue", fields.ToString());
    }
    else {
     input.Add("QueryParamName", "fields");
     input.Add("QueryParamValue", input.Get("IncludeAttributes"));
    }
   }
   else {
    if (StringUtil.EqualsIgnoreCase(entity, "Activities") || StringUtil.EqualsIgnoreCase(entity, "LeadChanges")) {
     // Used as sinceDatetime when no ActivityDate filter is present.
     string since = "1000-01-01T00:00:00-00:00";
     foreach (string filter in Strings.Split(Strings.ValueOrDefault(input.Get("Where"), ""), ";")) {
      // A filter like "ActivityDate[op]X|Y" yields since = X: the text after ']' up to the first
      // '|'.
      if (filter.ToLower().StartsWith("activitydate")) {
       since = StringUtil.Substring(filter, filter.IndexOf(']') + 1);
       if (since.IndexOf('|') > 0) {
        since = StringUtil.Substring(since, 0, since.IndexOf('|'));
       }
      }
     }
     // Does nothing when resuming, because the page token already came from rows@next.
     AddActivityPagingToken(input, since);
     if (!Strings.IsNullOrEmpty(input.Get("ActivityTypeId"))) {
      input.Add("QueryParamName", "activityTypeIds");
      input.Add("QueryParamValue", input.Get("ActivityTypeId"));
     }
    }
   }
   // Filters may replace Resource or add filter parameters, so they are applied before response
   // mapping and the query call.
   this.ApplyFilters(input);
   MapResponseColumns(input);
   context.Invoke(new RestQueryOperation(), input, this);
  }
  else if (StringUtil.EqualsIgnoreCase(action, "Post")) {
   // Batch insert: each temp-table row becomes Row[index] of the request, per-row failures are not
   // raised, and batchResults is emptied so the ModeBatch callbacks collect only this call's
   // results.
   if (TempTableStore.GetBatchKind(query) == TempTableStore.BatchKind.Insert) {
    callbackMode = ModeBatch;
    IAttributeSource[] rows = tempTables.ReadRows(query.Get("TempSelectTable"), "", true);
    for (int index = 0; index < rows.Length; index++) {
     this.AddRequestRow(input, rows[index], index);
    }
    input.Set("ErrorOnReason", "FALSE");
    this.batchResults.Clear();
   }
   else {
    AddRequestItem(input, update);
   }
   input.Set("Operation", "INSERT");
   context.Invoke(new RestModifyOperation(), input, this);
   // A batch that produced no result rows is an error; otherwise the temp table is dropped, the
   // results are written to LastResultInfo, and row mode is restored.
   if (callbackMode == ModeBatch) {
    if (this.batchResults.Count() == 0) {
     throw new ActivityException("Unable to process the batch operation!");
    }
    tempTables.DropTable(query.Get("TempSelectTable"));
    WriteLastResultInfo(this.batchResults);
    callbackMode = ModeRows;
   }
  }
  else if (StringUtil.EqualsIgnoreCase(action, "Merge")) {
   // Same batch flow as Post, but keyed on an update batch and sent as UPDATE; a single-row merge
   // sends both the update values and the where keys.
   if (TempTableStore.GetBatchKind(query) == TempTableStore.BatchKind.Update) {
    callbackMode = ModeBatch;
    IAttributeSource[] rows = tempTables.ReadRows(query.Get("TempSelectTable"), "", true);
    for (int index = 0; index < rows.Length; index++) {
     this.AddRequestRow(input, rows[index], index);
    }
    input.Set("ErrorOnReason", "FALSE");
    this.batchResults.Clear();
   }
   else {
    AddRequestItem(input, update);
    AddRequestItem(input, where);
   }
   input.Set("Operation", "UPDATE");
   context.Invoke(new RestModifyOperation(), input, this);
   if (callbackMode == ModeBatch) {
    if (this.batchResults.Count() == 0) {
     throw new ActivityException("Unable to process the batch operation!");
    }
    tempTables.DropTable(query.Get("TempSelectTable"));
    WriteLastResultInfo(this.batchResults);
    callbackMode = ModeRows;
   }
  }
  else if (StringUtil.EqualsIgnoreCase(action, "Delete")) {
   // Same batch flow for deletes; without a batch, the keys come from the Where filters.
   if (TempTableStore.GetBatchKind(query) == TempTableStore.BatchKind.Delete) {
    callbackMode = ModeBatch;
    IAttributeSource[] rows = tempTables.ReadRows(query.Get("TempSelectTable"), "", true);
    for (int index = 0; index < rows.Length; index++) {
     this.AddRequestRow(input, rows[index], index);
    }
    input.Set("ErrorOnReason", "FALSE");
    this.batchResults.Clear();
   }
   else {
    QueryParameterMapper.CopyQueryParameters(query, input, new string[] { "Where" });
    IAttributeSource keys = context.CreateItem();
    keys.SetCaseInsensitive(true);
    // Each "name[op]value" filter becomes a key named by the lower-cased name with the text after
    // ']' as value, so "Id[=]5" gives id=5 and the operator is ignored.
    string[] filters = Strings.Split(input.Get("Where"), ";");
    if (filters != null) {
     foreach (string filter in filters) {
      string name = StringUtil.Substring(filter, 0, filter.IndexOf('[')).ToLower();
      keys.Add(name, StringUtil.Substring(filter, filter.IndexOf(']') + 1));
     }
    }
    AddRequestItem(input, keys);
   }
   input.Set("Operation", "DELETE");
   context.Invoke(new RestModifyOperation(), input, this);
   if (callbackMode == ModeBatch) {
    if (this.batchResults.Count() == 0) {
     throw new ActivityException("Unable to process the batch operation!");
    }
    tempTables.DropTable(query.Get("TempSelectTable"));
    WriteLastResultInfo(this.batchResults);
    callbackMode = ModeRows;
   }
  }
  else {
   // Reached for any other action, including an empty one.
   throw new ActivityException("Only Get, Post, Merge, and Delete are valid actions.");
  }
 }

 private void BuildColumnMaps() {
  for (int index = 0; index < columns.Length; index++) {
   columnIndexes.Put(columns[index].Get("columnName").ToLower(), index);
   columnKeys.Put(columns[index].Get("columnName").ToLower(), ToCamelCase(columns[index].Get("columnName")));
  }
 }

 private void ApplyFilters(IAttributeSource input) {
  if (!Strings.IsNullOrEmpty(input.Get("Where"))) {
   string[] filters = Strings.Split(input.Get("Where"), ";");
   // For LeadChanges the Where text must contain "fields" anywhere, in any case.
   if (StringUtil.EqualsIgnoreCase(entity, "LeadChanges") && !input.Get("Where").ToLower().Contains("fields")) {
    throw new MarketoException("MarketoADO", "The Fields filter must be specified for the Activities_LeadChanges table.");
   }
   // This comparison is case-sensitive, unlike the entity checks in Execute, so only exactly
   // "Leads" takes this branch.
   if (entity.Equals("Leads")) {
    if (filters.Length > 1) {
     throw new MarketoException("MarketoADO", "Only one filter can be used at a time for the Leads table.");
    }
    string name = filters[0].Substring(0, filters[0].IndexOf('['));
    string value = filters[0].Substring(filters[0].IndexOf(']') + 1);
    // ListId and ProgramId change the Resource path instead of adding parameters; any other name
    // becomes filterType with its value as filterValues.
    if (StringUtil.EqualsIgnoreCase(name, "listid")) {
     if (value.IndexOf(',') > 0) {
      throw new MarketoException("MarketoADO", "Only one ListId value can be specified as a filter.");
     }
     input.Set("Resource", "/list/" + value + "/leads.json");
    }
    else if (StringUtil.EqualsIgnoreCase(name, "programid")) {
     if (value.IndexOf(',') > 0) {
      throw new MarketoException("MarketoADO", "Only one ProgramId value can be specified as a filter.");
     }
     input.Set("Resource", "/leads/programs/" + value + ".json");
    }
    else {
     input.Add("QueryParamName", "filterType");
     input.Add("QueryParamValue", name);
     input.Add("QueryParamName", "filterValues");
     input.Add("QueryParamValue", value);
    }
   }
   else {
    // Each comma-separated value becomes its own parameter named by columnKeys, so
    // "ActivityTypeId[=]1,2" adds activityTypeId=1 and activityTypeId=2 when that column exists.
    foreach (string filter in filters) {
     string name = StringUtil.Substring(filter, 0, filter.IndexOf('[')).ToLower();
     string[] values = Strings.Split(StringUtil.Substring(filter, filter.IndexOf(']') + 1), ",");
     foreach (string value in values) {
      input.Add("QueryParamName", columnKeys.Get(name));
      input.Add("QueryParamValue", value);
     }
    }
   }
  }
  else if (entity.Equals("Leads")) {
   // Without a filter, lead ids come from the SOAP GetMultipleLeads call. More are fetched when
   // fewer than 300 are pending and either SOAP has another page or nothing is pending. The first
   // 300 are sent and the rest kept: 450 ids send 300 and keep 150 for rows@next.
   if (!Strings.IsNullOrEmpty(context.GetSetting("SOAPEndpoint"))) {
    string[] leadIds = Strings.Split(pendingLeadIds.ToString(), ",");
    if (leadIds.Length < LeadIdBatchSize && (!Strings.IsNullOrEmpty(soapPageToken) || pendingLeadIds.Length() == 0)) {
     FetchLeadIds();
     leadIds = Strings.Split(pendingLeadIds.ToString(), ",");
    }
    TextBuilder idList = new TextBuilder();
    pendingLeadIds.SetLength(0);
    for (int index = 0; index < leadIds.Length; index++) {
     if (index < LeadIdBatchSize) {
      if (idList.Length() > 0) {
       idList.Append(",");
      }
      idList.Append(leadIds[index]);
     }
     else {
      if (pendingLeadIds.Length() > 0) {
       pendingLeadIds.Append(",");
      }
      pendingLeadIds.Append(leadIds[index]);
     }
    }
    input.Add("QueryParamName", "filterType");
    input.Add("QueryParamValue", "id");
    input.Add("QueryParamName", "filterValues");
    input.Add("QueryParamValue", idList.ToString());
   }
   else {
    throw new MarketoException("MarketoADO", "A filter or the SOAP connection properties must be specified when querying the " + entity + " table.");
   }
  }
 }

 /// <summary>
 /// Columns with an xpath add a response path and attribute name pair; other columns with an
 /// attribName are set under the "#" keys with Set, not Add.
 /// </summary>
 private void MapResponseColumns(IAttributeSource input) {
  foreach (IAttributeSource column in columns) {
   if (!Strings.IsNullOrEmpty(column.Get("other:xpath"))) {
    input.Add("JSONResponsePath", column.Get("other:xpath"));
    input.Add("JSONResponseAttrName", column.Get("columnName"));
   }
   else if (!Strings.IsNullOrEmpty(column.Get("other:attribName"))) {
    input.Set("colAttributeName#", column.Get("other:attribName"));
    input.Set("colName#", column.Get("columnName"));
   }
  }
 }

 private void AddRequestItem(IAttributeSource request, IAttributeSource item) {
  this.AddRequestRow(request, item, 0);
 }

 /// <summary>
 /// Adds one item's values as JSON request pairs under /json/input/Row[n]. For Leads (except
 /// Delete) it first adds the action, InsertAction or createOrUpdate, plus lookupField=id for
 /// Merge, and a batch repeats these pairs for every row.
 /// </summary>
 private void AddRequestRow(IAttributeSource request, IAttributeSource item, int rowIndex) {
  if (StringUtil.EqualsIgnoreCase(entity, "Leads") && !StringUtil.EqualsIgnoreCase(action, "Delete")) {
   request.Add("JSONRequestPath", "/json/action");
   request.Add("JSONRequestValue", Strings.ValueOrDefault(request.Get("InsertAction"), "createOrUpdate"));
   if (StringUtil.EqualsIgnoreCase(action, "Merge")) {
    request.Add("JSONRequestPath", "/json/lookupField");
    request.Add("JSONRequestValue", "id");
   }
  }
  foreach (string attributeName in item.GetNames()) {
   // An attribute with several values is rejected; the hash form picks the row instead, so
   // "Email#2" targets row 2 under column "email".
   if (item.GetValueCount(attributeName) > 1) {
    throw new MarketoException("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
   }
   string name = attributeName;
   int row = rowIndex;
   int hashIndex = name.IndexOf("#");
   if (hashIndex >= 0) {
    row = Strings.ToInt(StringUtil.Substring(name, hashIndex + 1), 0);
    name = StringUtil.Substring(name, 0, hashIndex);
   }
   name = name.ToLower();
   string key = ToCamelCase(columnKeys.Get(name));
   // Attributes with no matching schema column are skipped.
   if (!columnIndexes.ContainsKey(name)) {
    continue;
   }
   int columnIndex = columnIndexes.Get(name);
   string dataType = columns[columnIndex].Get("datatype");
   bool readOnly = Strings.ToBool(columns[columnIndex].Get("isreadonly"), false);
   bool filterable = Strings.ToBool(columns[columnIndex].Get("other:filterable"), false);
   bool filterOnly = Strings.ToBool(columns[columnIndex].Get("other:filterOnly"), false);
   // Filter-only columns go to the top-level /json/key; writable or filterable columns go under
   // the Row array, and other read-only columns are dropped.
   if (filterOnly) {
    request.Add("JSONRequestPath", "/json/" + key);
    request.Add("JSONRequestValue", item.Get(key));
   }
   else if (!readOnly || filterable) {
    // Comma-separated values fill consecutive rows, so "a,b" at row 0 writes Row[0] and Row[1];
    // date columns are sent as yyyy-MM-dd and datetime columns in the parser's default format.
    foreach (string value in Strings.Split(item.Get(key), ",")) {
     request.Add("JSONRequestPath", "/json/input/Row[" + row + "]/" + key);
     if (StringUtil.EqualsIgnoreCase(dataType, "date")) {
      request.Add("JSONRequestValue", FormatDate(value, true));
     }
     else if (StringUtil.EqualsIgnoreCase(dataType, "datetime")) {
      request.Add("JSONRequestValue", FormatDate(value, false));
     }
     else {
      request.Add("JSONRequestValue", value);
     }
     row++;
    }
   }
  }
 }

 /// <summary>
 /// Recreates the LastResultInfo table with an Id key column plus the columns from
 /// CreateResultTable, finds each column's position by name, then inserts one row per result.
 /// Success is "True" only when reasoncode is missing or "0", ErrorMessage holds status, and the
 /// description defaults to "Success!" on success.
 /// </summary>
 private void WriteLastResultInfo(ItemList<IAttributeSource> results) {
  TempTableStore tempTables = new TempTableStore(context);
  ColumnDefinition[] keyColumns = new ColumnDefinition[1];
  keyColumns[0] = new ColumnDefinition("Id", "VARCHAR", 30);
  tempTables.DropTable("LastResultInfo");
  ColumnDefinition[] resultColumns = tempTables.CreateResultTable(keyColumns);
  int idIndex = -1;
  int successIndex = -1;
  int statusCodeIndex = -1;
  int messageIndex = -1;
  int descriptionIndex = -1;
  for (int index = 0; index < resultColumns.Length; index++) {
   string columnName = resultColumns[index].GetName();
   if (columnName.Equals("Id")) {
    idIndex = index;
   }
   else if (columnName.Equals("Success")) {
    successIndex = index;
   }
   else if (columnName.Equals("ErrorStatusCode")) {
    statusCodeIndex = index;
   }
   else if (columnName.Equals("ErrorMessage")) {
    messageIndex = index;
   }
   else if (columnName.Equals("ErrorDescription")) {
    descriptionIndex = index;
   }
  }
  foreach (IAttributeSource result in results) {
   string[] values = new string[resultColumns.Length];
   string id = result.Get("id");
   string status = result.Get("status");
   string reasonCode = Strings.ValueOrDefault(result.Get("reasoncode"), "0");
   string success = reasonCode.Equals("0") ? "True" : "False";
   string reasonMessage = Strings.ValueOrDefault(result.Get("reasonmessage"), Strings.ToBool(success, false) ? "Success!" : "");
   values[idIndex] = id;
   values[successIndex] = success;
   values[statusCodeIndex] = reasonCode;
   values[messageIndex] = status;
   values[descriptionIndex] = reasonMessage;
   tempTables.InsertRow("LastResultInfo", resultColumns, values);
  }
 }

 /// <summary>
 /// Asks /activities/pagingtoken.json for a start token for sinceDatetime and adds it as
 /// nextPageToken; no returned token is an error, and a resumed call skips the request.
 /// </summary>
 private void AddActivityPagingToken(IAttributeSource input, string since) {
  if (!Strings.IsNullOrEmpty(input.Get("rows@next"))) {
   return;
  }
  IAttributeSource request = context.CreateItem();
  ConnectionSetup.Apply(context, request);
  request.Add("Resource", "/activities/pagingtoken.json");
  request.Add("RepeatElement", "/json");
  request.Add("JSONResponsePath", "/json/nextPageToken");
  request.Add("JSONResponseAttrName", "nextPageToken");
  request.Add("QueryParamName", "sinceDatetime");
  request.Add("QueryParamValue", since.Length > 0 ? since : "1000-01-01T00:00:00-00:00");
  IAttributeSource[] tokens = context.InvokeForRows(new RestQueryOperation(), request);
  if (tokens.Length == 0 || Strings.IsNullOrEmpty(tokens[0].Get("nextpagetoken"))) {
   throw new MarketoException("MarketoADO", "Failed to retrieve the paging token for activities.");
  }
  input.Add("QueryParamName", "nextPageToken");
  input.Add("QueryParamValue", tokens[0].Get("nextpagetoken"));
 }

 /// <summary>
 /// Lowers only the first character, so "LeadId" becomes "leadId"; the value must have at least one
 /// character.
 /// </summary>
 private static string ToCamelCase(string value) {
  string result = string.Concat(char.ToLower(value[0]), StringUtil.Substring(value, 1));
  return result;
 }

 /// <summary>
 /// A parse failure is rethrown with the bad value in the message; dateOnly selects yyyy-MM-dd,
 /// otherwise the default format is used.
 /// </summary>
 private static string FormatDate(string value, bool dateOnly) {
  DateTimeValue parsed = null;
  try {
   parsed = DateTimeValue.Parse(value);
  }
  catch (MarketoException) {
   throw new MarketoException("MarketoQueryItemImpl", "Invalid Datetime format specified (" + value + ")");
  }
  string result;
  if (dateOnly) {
   result = parsed.Format("yyyy-MM-dd");
  }
  else {
   result = parsed.Format("");
  }
  return result;
 }

 /// <summary>
 /// Runs the SOAP GetMultipleLeads call on a copy of the original input, resuming at
 /// rowCount|soapPageToken when a SOAP page token exists. ModeLeadIds makes the callbacks append
 /// ids to pendingLeadIds, and row mode is restored afterwards.
 /// </summary>
 private void FetchLeadIds() {
  IAttributeSource request = context.CreateItem();
  request.CopyFrom(context.GetInput());
  request.Add("GetLeadIdsForRest", "true");
  request.Add("SOAPOperation", "GetMultipleLeads");
  if (!Strings.IsNullOrEmpty(soapPageToken)) {
   request.Set("rows@next", string.Concat(rowCount, "|", soapPageToken));
  }
  callbackMode = ModeLeadIds;
  context.Invoke(new MarketoOperation(), request, this);
  callbackMode = ModeRows;
 }

 /// <summary>
 /// Called once per row by any operation invoked with this handler; what it does depends on
 /// callbackMode.
 /// </summary>
 public void AdvanceNextPage(IAttributeSource row) {
  if (callbackMode == ModeToken) {
   accessToken = row.Get("oauthaccesstoken");
  }
  else if (callbackMode == ModeBatch) {
   // The row is copied into a new item with the same case sensitivity before it is kept in
   // batchResults.
   IAttributeSource result = context.CreateItem();
   result.SetCaseInsensitive(row.IsCaseInsensitive());
   Strings.CopyAttributes(row, result, true);
   this.batchResults.Add(result);
  }
  else if (callbackMode == ModeLeadIds) {
   // Each SOAP row adds its id, and the second field of its rows@next becomes the SOAP page token
   // for the next fetch.
   if (pendingLeadIds.Length() > 0) {
    pendingLeadIds.Append(",");
   }
   pendingLeadIds.Append(row.Get("id"));
   if (!Strings.IsNullOrEmpty(row.Get("rows@next"))) {
    string[] state = Strings.Split(row.Get("rows@next"), "|");
    soapPageToken = state[1];
   }
  }
  else if (this.maxRows < 0 || rowCount < this.maxRows) {
   rowCount++;
   if (rowCount < this.maxRows || this.maxRows < 0) {
    // Pending SOAP state needs the four-part form; otherwise the two-part form is written only
    // when moreresults is not false and a page token exists.
    if (!Strings.IsNullOrEmpty(soapPageToken) || pendingLeadIds.Length() > 0) {
     row.Set("rows@next", string.Concat(rowCount, "|", Strings.ValueOrDefault(row.Get("nextpagetoken"), ""), "|", soapPageToken, "|", pendingLeadIds.ToString()));
    }
    else if (Strings.ToBool(row.Get("moreresults"), true) && !Strings.IsNullOrEmpty(row.Get("nextpagetoken"))) {
     row.Set("rows@next", string.Concat(rowCount, "|", row.Get("nextpagetoken")));
    }
   }
   context.EmitRow();
  }
 }
}
}
