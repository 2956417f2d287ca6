/*
 * Provides the shared machinery for SharePoint list insert, update and delete commands, including
 * a bulk path that sends the rows of a temporary table to the server in batches. Initialize must
 * run first. It fills Row from the request input and from the WHERE clause's equality filters,
 * loads the connection, query and parameters, and reads the batchsize and continueonerror
 * settings. ProcessOperation then reads the temporary table's rows, maps each column to its
 * SharePoint internal name through BuildColumnMap, and passes full batches to SendBatch with the
 * subclass as callback. Subclasses feed each result row to RecordError, which keeps the first
 * error, and call ThrowIfFailed at the end.
 */
using System;

namespace SharePointConnector {
      internal class BulkOperationBase {
            protected internal CommandResultOptions Parameters;
            protected internal CamlQueryBuilder ResultState;
            /// <summary>
            /// Rows per request on the bulk path, limited to 1..4999 by Initialize.
            /// </summary>
            protected internal int BatchSize;
            /// <summary>
            /// Kept as text and only parsed in ThrowIfFailed, where true is the fallback that
            /// ToBool is given.
            /// </summary>
            protected internal string ContinueOnError;

            protected internal void Initialize(RequestContext context) {
                  Request = context;
                  Row = context.CreateItem();
                  // Row starts as a copy of the request's input values and is the template copied
                  // into every batch.
                  StringHelper.CopyValues(context.GetInputItem(), Row, false);
                  Connection = (ClientConnection)context.GetObject("connection");
                  Query = (QueryStatement)context.GetObject("query");
                  Parameters = (CommandResultOptions)context.GetObject("parameters");
                  ResultState = new CamlQueryBuilder();
                  SharePointConnectionBuilder.ApplyConnectionSettings(context, Row, Connection);
                  // Copies column = constant pairs from the WHERE clause into Row;
                  // DeleteBulkOperation later reads the key value from there.
                  ApplyFilterValues(Query, Row);
                  Row.SetValue("preauthenticate", "true");
                  ContinueOnError = StringHelper.GetValueOrDefault(Connection.GetProperty("continueonerror"), "true");
                  // 4000 is the fallback passed to ParseInt when the batchsize property gives no
                  // number.
                  BatchSize = StringHelper.ParseInt(Connection.GetProperty("batchsize"), 4000);
                  // Accepted range is 1 to 4999. For example, batchsize 0 or 6000 falls back to
                  // 4000, while 2500 is kept.
                  bool validSize = BatchSize > 0 && !(BatchSize > 4999);
                  if (!validSize) {
                        BatchSize = 4000;
                  }
            }

            /// <summary>
            /// Takes the bulk path only when the query carries a source query for the operation
            /// named by procedureName, and returns whether it did. When it returns false, the
            /// caller sends a single-item request instead. The callback must be the subclass
            /// matching the procedure, because its ContinueOnError field is read through a cast.
            /// </summary>
            protected internal bool ProcessOperation(string procedureName, IFeedCallback callback) {
                  bool handled = false;
                  QueryDescriptor source = null;
                  string operation = "";
                  if (procedureName.Equals("spsUpdate")) {
                        operation = "update";
                        Row.SetValue("continueonerror", ((ListItemUpdater)callback).ContinueOnError);
                        source = Query.GetUpdate().GetSourceQuery();
                  }
                  else if (procedureName.Equals("spsDelete")) {
                        operation = "delete";
                        Row.SetValue("continueonerror", ((DeleteBulkOperation)callback).ContinueOnError);
                        source = Query.GetDelete().GetSourceQuery();
                  }
                  else if (procedureName.Equals("spsInsert")) {
                        operation = "insert";
                        Row.SetValue("continueonerror", ((InsertBulkOperation)callback).ContinueOnError);
                        source = Query.GetInsert().GetSourceQuery();
                  }

                  if (source != null) {
                        handled = true;
                        // Decides whether values are read from source rows by display column name
                        // or by internal name.
                        bool useDisplayNames = StringHelper.ParseBool(Connection.GetProperty("UseDisplayNames"), false);
                        string tempTable = source.GetTableName();
                        // Without a temporary table name there are no rows to read, so the
                        // operation stops here.
                        if (tempTable.Equals("")) {
                              throw new ClientException("Unable to determine the name of the temporary table used to perform the bulk operation!");
                        }

                        string listName = Query.GetStatement().GetTableName();
                        QueryDefinition table = Query.GetStatement().GetTable();
                        // The map is keyed by the lowercased column name, so the lookup in the
                        // column loop ignores case.
                        global::PropertyBag columnMap = BuildColumnMap(table);
                        RequestFactory factory = Connection.GetRequestFactory();
                        BatchPart[] sourceRows;
                        try {
                              sourceRows = factory.GetRows(tempTable);
                        }
                        catch (Exception ex) {
                              // A failure while reading the temporary table is rethrown with an
                              // empty code and the formatted message.
                              throw new ConnectorException("", ExceptionFormatter.GetMessage(ex));
                        }

                        try {
                              // Swaps listName for its internaltablename property when the schema
                              // knows the table; otherwise the statement's name is sent unchanged.
                              ClientSession session = new ClientSession(Connection.GetSchemaInfo(null, null, null));
                              if (session.ContainsTable(listName)) {
                                    listName = session.GetTableProperty(listName, "internaltablename");
                              }
                        }
                        catch (Exception ex) {
                              throw ErrorFactory.Create("SharePoint Exception", ExceptionFormatter.GetMessage(ex));
                        }

                        Row.SetValue("List", listName);
                        // Holds the lowercased internal names already declared in the current
                        // batch. This gives each field exactly one fieldname/format slot per
                        // batch, at indexes 0, 1, 2 and so on in first-seen order.
                        ValueList<string> fieldNames = new ValueList<string>();
                        BatchPart batch = Request.CreateItem();
                        StringHelper.CopyValues(Row, batch, false);
                        int itemCount = 0;
                        for (int rowIndex = 0; rowIndex < sourceRows.Length; rowIndex++) {
                              BatchPart sourceRow = sourceRows[rowIndex];
                              for (int columnIndex = 0; columnIndex < sourceRow.GetKeys("*").Length; columnIndex++) {
                                    string columnName = sourceRow.GetKeys("*")[columnIndex].ToString().ToLower();
                                    ColumnMapping mapping = (ColumnMapping)columnMap.Get(columnName);
                                    // Any source column missing from the list schema aborts the
                                    // operation; batches already sent by then are not undone here.
                                    if (mapping == null) {
                                          throw new ClientException("The '" + columnName + "' column is not found in table.");
                                    }

                                    if (!fieldNames.Contains(mapping.InternalName.ToLower())) {
                                          batch.SetValueAt("fieldname", mapping.InternalName, fieldNames.Size());
                                          batch.SetValueAt("format", string.Concat(mapping.Format), fieldNames.Size());
                                          fieldNames.Add(mapping.InternalName.ToLower());
                                    }

                                    string attributeName = "attr_" + mapping.InternalName.ToLower();
                                    string value = sourceRow.GetValue(useDisplayNames ? columnName : mapping.InternalName);
                                    // The NullValue sentinel is sent as an empty string.
                                    if (object.ReferenceEquals(NullValue.Instance, value)) {
                                          batch.SetValueAt(attributeName, "", itemCount);
                                    }
                                    else {
                                          // Values are indexed by itemCount, so row N of the batch
                                          // fills slot N of every attr_ key.
                                          batch.SetValueAt(attributeName, value, itemCount);
                                    }
                              }

                              itemCount++;
                              // Example: with BatchSize 4000 and 9000 source rows, batches of 4000
                              // and 4000 are sent here and the last 1000 after the loop.
                              if (itemCount == BatchSize) {
                                    batch.SetValue("itemcount", string.Concat(itemCount));
                                    SendBatch(operation, batch, callback);
                                    itemCount = 0;
                                    // The field list is reset so the next batch declares its
                                    // fields again. The batch is emptied and refilled from Row so
                                    // the list and connection values carry over.
                                    fieldNames = new ValueList<string>();
                                    batch.RemoveValues("*");
                                    StringHelper.CopyValues(Row, batch, false);
                              }
                        }

                        // Sends the remaining partial batch; zero source rows send nothing.
                        if (itemCount > 0) {
                              batch.SetValue("itemcount", string.Concat(itemCount));
                              SendBatch(operation, batch, callback);
                        }

                        Rows.Clear();
                  }

                  return handled;
            }

            /// <summary>
            /// Chooses the request type from the operation text. Update and delete also set itemid
            /// to a fixed placeholder text before running, and an unrecognized operation sends
            /// nothing.
            /// </summary>
            private void SendBatch(string operation, BatchPart batch, IFeedCallback callback) {
                  if (operation.Equals("insert")) {
                        Request.RunOperation(new ListItemOperation(), batch, callback);
                  }
                  else if (operation.Equals("update")) {
                        batch.SetValue("itemid", "placeholder");
                        Request.RunOperation(new UpdateItemOperation(), batch, callback);
                  }
                  else if (operation.Equals("delete")) {
                        batch.SetValue("itemid", "placeholder");
                        Request.RunOperation(new DeleteItemOperation(), batch, callback);
                  }
            }

            /// <summary>
            /// Builds a map from lowercased column name to internal name and data type code using
            /// the table's column metadata. Any failure is rethrown as a SharePoint Exception.
            /// </summary>
            protected internal global::PropertyBag BuildColumnMap(QueryDefinition table) {
                  global::PropertyBag map = new global::PropertyBag();
                  string tableName = table.GetName();
                  string catalog = table.GetCatalog();
                  string schema = table.GetSchema();
                  try {
                        ColumnDefinition[] columns = Capabilities.GetColumns((IDataContext)Connection, catalog, schema, tableName);
                        foreach (ColumnDefinition column in columns) {
                              string name = column.GetName();
                              ColumnMapping mapping = new ColumnMapping(column.GetProperty("internalcolumnname"), column.GetDataType());
                              map.Put(name.ToLower(), mapping);
                        }
                  }
                  catch (Exception ex) {
                        throw ErrorFactory.Create("SharePoint Exception", ExceptionFormatter.GetMessage(ex));
                  }

                  return map;
            }

            /// <summary>
            /// Keeps everything up to and including the first ';#'. For example, '12;#Title' gives
            /// '12;#'. Values without that marker, and null or empty ones, come back unchanged.
            /// </summary>
            protected internal string NormalizeLookupValue(string value) {
                  if (StringHelper.IsNullOrEmpty(value)) {
                        return value;
                  }

                  int separator = value.IndexOf(";#");
                  if (separator >= 0) {
                        value = StringUtil.Substring(value, 0, separator + 2);
                  }

                  return value;
            }

            /// <summary>
            /// Returns the text before the last '/', passed through StringHelper.Normalize. For
            /// example, 'Shared/Docs/a.txt' yields 'Shared/Docs' before normalizing. A path with no
            /// slash, or a null or empty one, gives ''.
            /// </summary>
            protected internal static string GetFolderName(string path) {
                  string folder;
                  bool noFolder = StringHelper.IsNullOrEmpty(path) || !path.Contains("/");
                  if (!noFolder) {
                        path = StringUtil.Substring(path, 0, path.LastIndexOf("/"));
                        folder = StringHelper.Normalize(path);
                  }
                  else {
                        folder = "";
                  }

                  return folder;
            }

            /// <summary>
            /// True when the table's basetemplate property equals DocumentLibrary, ignoring case.
            /// </summary>
            protected internal static bool IsDocumentLibrary(BatchRequest table) {
                  bool result = StringHelper.EqualsIgnoreCase("DocumentLibrary", table.GetProperty("basetemplate"));
                  return result;
            }

            /// <summary>
            /// Derives a folder name from the list's defaultviewurl. It takes the text from the
            /// second character up to '/Forms/', then keeps only the segment after its last slash
            /// unless that text ends in a slash. A missing '/Forms/', or one at index 0, gives ''.
            /// </summary>
            internal static string GetViewFolderName(ListItemRow list) {
                  string viewUrl = list.GetValue("defaultviewurl");
                  int formsIndex = viewUrl.IndexOf("/Forms/");
                  string result;
                  if (formsIndex > 0) {
                        string folder = StringUtil.Substring(viewUrl, 1, formsIndex);
                        int slash = folder.LastIndexOf("/");
                        result = slash > -1 && !folder.EndsWith("/") ? StringUtil.Substring(folder, slash + 1) : folder;
                  }
                  else {
                        result = "";
                  }

                  return result;
            }

            /// <summary>
            /// Hands out numbered duplicates of a key and counts uses in counters. Example: three
            /// calls with 'Title' return 'Title', 'Title2' and 'Title3', leaving the count at 3.
            /// </summary>
            protected internal static string MakeUniqueKey(string key, global::PropertyBag counters) {
                  string result = key;
                  if (counters.ContainsKey(key)) {
                        int count = (int)counters.Get(key);
                        count++;
                        result = string.Concat(result, count);
                        counters.Remove(key);
                        counters.Put(key, count);
                  }
                  else {
                        counters.Put(key, 1);
                  }

                  return result;
            }

            /// <summary>
            /// Returns the value of the first entry in the parameters object whose name matches,
            /// ignoring case. Returns null when there is no such entry or when parameters is absent
            /// or of another type.
            /// </summary>
            protected internal static object FindParameter(RequestContext context, string name) {
                  object parameters = context.GetObject("parameters");
                  if (parameters != null && parameters is CommandResultOptions) {
                        CommandResultOptions options = (CommandResultOptions)parameters;
                        using (ColumnEnumerator<ParameterEntry> entries = options.GetEnumerator()) {
                              while (entries.MoveNext()) {
                                    ParameterEntry entry = entries.Current;
                                    if (StringHelper.EqualsIgnoreCase(entry.GetName(), name)) {
                                          return entry.GetValue();
                                    }
                              }
                        }
                  }

                  return null;
            }

            /// <summary>
            /// A null query, or one without a statement, leaves target untouched.
            /// </summary>
            public static void ApplyFilterValues(QueryStatement query, BatchPart target) {
                  if (query == null) {
                        return;
                  }

                  ODataStatement statement = query.GetStatement();
                  if (statement != null) {
                        ErrorHandler condition = statement.GetCondition();
                        CollectFilterValues(condition, target);
                  }
            }

            /// <summary>
            /// Copies only equality tests with a column on the left and a constant on the right,
            /// recursing through AND nodes. OR branches and other operators add nothing. For
            /// example, ID = 5 AND Title = 'x' sets both ID and Title, while ID = 5 OR ID = 6 sets
            /// neither.
            /// </summary>
            private static void CollectFilterValues(ErrorHandler node, BatchPart target) {
                  if (node is ComparisonNode) {
                        ComparisonNode comparison = (ComparisonNode)node;
                        if (comparison.GetOperator() == ComparisonOperator.Equal) {
                              if (comparison.GetLeft() is DocumentNode && comparison.GetRight() is ConstantNode) {
                                    DocumentNode column = (DocumentNode)comparison.GetLeft();
                                    ConstantNode constant = (ConstantNode)comparison.GetRight();
                                    // A constant with no string form is written as ''.
                                    string value = constant.GetValue().AsString("");
                                    target.SetValue(column.GetName(), value);
                              }
                        }
                  }
                  else if (node is BinaryFilterNode) {
                        BinaryFilterNode binary = (BinaryFilterNode)node;
                        if (binary.GetOperator() == LogicalOperator.And) {
                              if (binary.GetLeft() is ErrorHandler) {
                                    CollectFilterValues((ErrorHandler)binary.GetLeft(), target);
                              }

                              if (binary.GetRight() is ErrorHandler) {
                                    CollectFilterValues((ErrorHandler)binary.GetRight(), target);
                              }
                        }
                  }
            }

            /// <summary>
            /// Keeps only the first error, formatted as '[code] text'. Rows with an empty errortext
            /// are ignored.
            /// </summary>
            protected internal void RecordError(BatchPart result) {
                  string errorText = result.GetValue("errortext");
                  string errorCode = result.GetValue("errorcode");
                  if (!StringHelper.IsNullOrEmpty(errorText)) {
                        LastError = LastError == null ? new Exception("[" + errorCode + "] " + errorText) : LastError;
                  }
            }

            /// <summary>
            /// Throws the first recorded error only when continueonerror reads as false. With the
            /// default true, errors are recorded but the call returns normally.
            /// </summary>
            protected internal void ThrowIfFailed() {
                  if (!StringHelper.ToBool(ContinueOnError, true)) {
                        if (LastError != null) {
                              throw LastError;
                        }
                  }
            }

            /// <summary>
            /// Cleared at the end of ProcessOperation.
            /// </summary>
            protected internal DataSink Rows = new DataSink();
            protected internal RequestContext Request = null;
            protected internal BatchPart Row = null;
            protected internal ClientConnection Connection = null;
            protected internal QueryStatement Query = null;
            /// <summary>
            /// Set by RecordError and rethrown by ThrowIfFailed.
            /// </summary>
            internal Exception LastError = null;

            /// <summary>
            /// Pairs a column's internal name with its data type code, which the bulk batch sends
            /// as text in its format slot.
            /// </summary>
            internal sealed class ColumnMapping {
                  public string InternalName;
                  public int Format;

                  public ColumnMapping(string internalName, int format) {
                        InternalName = internalName;
                        Format = format;
                  }
            }
      }
}
