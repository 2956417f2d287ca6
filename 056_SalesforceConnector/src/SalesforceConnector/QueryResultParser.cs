/*
 * Turns a streamed SOAP query response into flat rows. Characters written in go to a BatchPayload
 * parser that calls back this handler's element methods, while text passed to ReadSoapBody
 * collects inside the open element. The callbacks track the element path, start a row at each
 * element matching the base path, give each leaf value a column index, and in record mode flatten
 * nested lookups and child records into dotted columns and child rows. Finished rows wait in
 * outputRows until EmitOutputRows commits them with renamed columns. Locators for further pages go
 * to a page provider through a queue shared in the state store and guarded by the static SyncLock.
 */
using System;
using System.Threading;
namespace SalesforceConnector
{
    internal partial class QueryResultParser : IResultWriter, IResultHandler, IXmlContentHandler
    {
        private IExecutionContext context;
        private BatchPayload parser;
        /// <summary>
        /// Top-level queryLocator seen in record mode without parent rows; it is queued only when
        /// the enclosing result element closes.
        /// </summary>
        private string pendingLocator;
        /// <summary>
        /// Turns on type-stack tracking, so nested lookups become dotted columns and child
        /// relationships become child rows.
        /// </summary>
        private bool recordMode;
        /// <summary>
        /// Lowercased relationship element names mapped to a type name, or to an empty string when
        /// the type should come from the element's type attribute; filled by ParseFieldTypes.
        /// </summary>
        private ConnectorTypeMap<string, string> fieldTypes;
        private string captureColumn;
        private IMetadataCache errorHandler;
        /// <summary>
        /// Path of the element that marks one record, without a trailing slash; it must be set
        /// before parsing because OnStartElement matches against it.
        /// </summary>
        private string basePath = null;
        /// <summary>
        /// Slash-joined local names of the open elements, e.g.
        /// '/Envelope/Body/queryResponse/result/records'; each end tag trims its own name back off.
        /// </summary>
        private QueryTextBuilder currentPath = new QueryTextBuilder();
        private ResultList currentRow = null;
        /// <summary>
        /// When set, the parser is reading a child page, and every finished record gets these cells
        /// copied in at the same indexes.
        /// </summary>
        private ResultList parentRows = null;
        /// <summary>
        /// Locators waiting for the page provider; Reset may swap in the list already kept in the
        /// state store, so parser instances on one store share one queue.
        /// </summary>
        private ItemList<string> queryLocators = new ItemList<string>();
        /// <summary>
        /// Set once a child-page locator has gone straight to the page provider; after that,
        /// closing a result no longer pulls from the queue.
        /// </summary>
        private bool locatorDispatched = false;
        private ResultList childRow = null;
        private string currentColumn = null;
        private string attributeSpec = null;
        private QueryTextBuilder elementText = new QueryTextBuilder();
        /// <summary>
        /// True from a start tag until the next end tag, so only leaf elements keep text and
        /// produce values: a parent's end tag follows its child's end tag and finds this false.
        /// </summary>
        private bool inElement = false;
        /// <summary>
        /// Column name to cell index, grown by SetColumnValue and shared by every row, so one name
        /// always lands in the same cell.
        /// </summary>
        private ColumnDictionary columnIndexes = new ColumnDictionary();
        /// <summary>
        /// Renamed copy of columnIndexes built by MapColumnNames; it is never cleared here, so
        /// names from earlier calls stay in it.
        /// </summary>
        private ColumnDictionary mappedColumns = new ColumnDictionary();
        /// <summary>
        /// Next free cell index for a newly seen column; Reset sets it to 0 and SetBindings moves
        /// it past the bound indexes.
        /// </summary>
        private int nextColumnIndex = -1;
        /// <summary>
        /// One SettingEntry per open typed element, with Value the element name and Key the type
        /// name used as a column prefix.
        /// </summary>
        private ElementStack typeStack = null;
        /// <summary>
        /// Finished child-relationship rows of the current record, merged with its cells and
        /// emitted in its place.
        /// </summary>
        private ResultList childRows = null;
        private ResultList outputRows = null;
        private ConnectorTypeMap<string, string> limitInfo = null;
        public static object SyncLock = new object();
        /// <summary>
        /// Formats for state-store keys built from a locator, under which the owning row and the
        /// column map are kept.
        /// </summary>
        public static readonly string ParentRowKeyFormat = "ParentRow-{0}";
        public static readonly string ParentRowDictFormat = "ParentRowDict-{0}";
        private string resultSize = null;
        private string doneText = null;
        private string nextLocator = null;
        private ConfigurationError conversionError = null;
        private bool inChildRecords = false;
        private bool collecting = false;
        /// <summary>
        /// Set when a typed relationship element, a nested lookup, appears inside the current
        /// record.
        /// </summary>
        private bool nestedRecordFound = false;
        private IPageProvider pageProvider = null;
        private ItemList<string> includedFields = new ItemList<string>();
        private ItemList<string> excludedFields = new ItemList<string>();
        /// <summary>
        /// None unless an included or excluded field is open; Text, Json or Xml picks the buffer
        /// that collects its values.
        /// </summary>
        private CaptureMode captureMode = CaptureMode.None;
        private CaptureMode includedCaptureMode = CaptureMode.Json;
        private QueryTextBuilder capturedText = new QueryTextBuilder();
        private XmlFragmentBuilder capturedXml = null;
        private JsonDocument capturedJson = null;
        /// <summary>
        /// Turned on once either field list is non-empty, after which BeginCapture runs on every
        /// start tag.
        /// </summary>
        private bool captureEnabled = false;
        private bool allowQueryMore = false;
        /// <summary>
        /// The parser calls back into this object and is not namespace-aware, so element names
        /// arrive with prefixes that StripPrefix removes; Reset then sets up the per-document
        /// state.
        /// </summary>
        public QueryResultParser(IExecutionContext executionContext)
        {
            this.context = executionContext;
            this.parser = new BatchPayload();
            this.parser.SetHandler(this);
            this.parser.SetValidating(false);
            this.parser.SetNamespaceAware(false);
            this.parser.AddOption("CacheContent=false");
            this.parser.AddOption("CheckPendingException=false");
            this.Reset();
        }
        public void SetErrorHandler(IMetadataCache handler)
        {
            this.errorHandler = handler;
        }
        public void SetAttributeSpec(string spec)
        {
            this.attributeSpec = spec;
        }
        public void SetRecordMode(bool value)
        {
            this.recordMode = value;
        }
        public void SetAllowQueryMore(bool value)
        {
            this.allowQueryMore = value;
        }
        public void SetCollecting(bool value)
        {
            this.collecting = value;
        }
        public void SetParentRows(ResultList rows)
        {
            this.parentRows = rows;
        }
        /// <summary>
        /// Reuses an existing column map and moves nextColumnIndex past its largest int value, so
        /// bindings {Id:0, Name:3} give 4. Reset sets the counter back to 0, so call this after
        /// Reset.
        /// </summary>
        public void SetBindings(ColumnDictionary bindings)
        {
            this.columnIndexes = bindings;
            if (bindings != null)
            {
                DictionaryCursor cursor = SafeStringUtil.GetCursor(bindings);
                while (cursor.MoveNext())
                {
                    object value = bindings.Get(cursor.CurrentKey());
                    if (value is int && (int)value >= this.nextColumnIndex)
                    {
                        this.nextColumnIndex = (int)value + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Drops one trailing slash, so '/a/records/' becomes '/a/records'; a null path throws on
        /// EndsWith.
        /// </summary>
        public void SetBasePath(string path)
        {
            this.basePath = path;
            bool flag = !this.basePath.EndsWith("/");
            if (!flag)
            {
                int num = this.basePath.Length;
                this.basePath = ColumnPathHelper.Substring(this.basePath, 0, num - 1);
            }
        }
        /// <summary>
        /// Reads comma-separated 'name=type' pairs: 'Owner=User,Contacts' maps owner to User and
        /// contacts to an empty string. Reset replaces the map, so call this after Reset.
        /// </summary>
        public void ParseFieldTypes(string spec)
        {
            string[] array = SafeStringUtil.Split(spec, true, ",");
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string text = array2[i];
                string[] array3 = SafeStringUtil.Split(text, true, "=");
                this.fieldTypes.Put(array3[0].ToLower(), (array3.Length > 1) ? array3[1] : "");
            }
        }
        /// <summary>
        /// Adds ';'-separated names captured with includedCaptureMode; a non-empty list turns
        /// capture on, and nothing here turns it off.
        /// </summary>
        public void AddIncludedFields(string fields)
        {
            QueryResultParser.AddFieldNames(this.includedFields, fields);
            bool flag = this.captureEnabled || !(this.includedFields.Count() > 0);
            if (!flag)
            {
                this.captureEnabled = true;
            }
        }
        /// <summary>
        /// 'none' in any letter case makes included fields collect plain text; any other value
        /// makes them collect JSON.
        /// </summary>
        public void ApplyModeOption(string mode)
        {
            bool flag = !SafeStringUtil.EqualsIgnoreCase(mode, "none");
            if (!flag)
            {
                this.includedCaptureMode = CaptureMode.Text;
            }
            else
            {
                this.includedCaptureMode = CaptureMode.Json;
            }
        }
        /// <summary>
        /// Excluded names are captured as an XML fragment rather than in the included mode.
        /// </summary>
        public void AddExcludedFields(string fields)
        {
            QueryResultParser.AddFieldNames(this.excludedFields, fields);
            bool flag = this.captureEnabled || !(this.excludedFields.Count() > 0);
            if (!flag)
            {
                this.captureEnabled = true;
            }
        }
        private static void AddFieldNames(ItemList<string> target, string fields)
        {
            string[] array = SafeStringUtil.Split(fields, true, ";");
            SafeStringUtil.AddAll<string>(target, array);
        }
        /// <summary>
        /// Runs on every start tag while capture is on. A name in neither list returns without
        /// touching an active capture, so elements nested in a captured field add to it. The
        /// included list is checked before the excluded one. The result goes to the current column,
        /// or to the element name when the element is not a column.
        /// </summary>
        private void BeginCapture(string name)
        {
            bool flag = this.includedFields.Contains(name);
            if (flag)
            {
                this.captureMode = this.includedCaptureMode;
            }
            else
            {
                flag = this.excludedFields.Contains(name);
                if (!flag)
                {
                    return;
                }
                this.captureMode = CaptureMode.Xml;
            }
            this.captureColumn = ((this.currentColumn != null) ? this.currentColumn : name);
            flag = (this.captureMode == CaptureMode.Text);
            if (flag)
            {
                this.capturedText.SetLength(0);
            }
            else
            {
                flag = (this.captureMode == CaptureMode.Json);
                if (flag)
                {
                    flag = (this.capturedJson == null);
                    if (flag)
                    {
                        this.capturedJson = new JsonDocument();
                    }
                    else
                    {
                        this.capturedJson.Clear();
                    }
                }
                else
                {
                    flag = (this.capturedXml == null);
                    if (flag)
                    {
                        this.capturedXml = new XmlFragmentBuilder();
                        this.capturedXml.SetIndent(false);
                    }
                    else
                    {
                        this.capturedXml.Clear();
                    }
                }
            }
        }
        /// <summary>
        /// Called with each leaf value inside a capture. Xml mode adds non-empty text under its
        /// path from the captured column onward; Json sets '/json/&lt;leaf name&gt;', storing empty
        /// text as null; Text concatenates, so 'a' then 'b' gives 'ab'.
        /// </summary>
        private void AppendCapturedValue(string name)
        {
            bool flag = this.captureMode == CaptureMode.Xml && !SafeStringUtil.IsNullOrEmpty(this.elementText.ToString());
            if (flag)
            {
                int num = this.currentPath.IndexOf(this.captureColumn);
                flag = (num >= 0);
                if (flag)
                {
                    string text = ColumnPathHelper.TailOf(this.currentPath, num);
                    this.capturedXml.AddElement(text, this.elementText.ToString());
                }
            }
            else
            {
                flag = (this.captureMode == CaptureMode.Json);
                if (flag)
                {
                    this.capturedJson.SetValue("/json/" + name, SafeStringUtil.IsNullOrEmpty(this.elementText.ToString()) ? null : this.elementText.ToString(), JsonPathKeys<JsonPathOption>.Default);
                }
                else
                {
                    this.capturedText.Append(this.elementText.ToString());
                }
            }
        }
        /// <summary>
        /// Serialises the active buffer into the capture column of the current row, with an empty
        /// result stored as null, and leaves capture mode. It runs after the leaf's own value is
        /// set, so the captured text replaces that value when both use one column.
        /// </summary>
        private void EndCapture()
        {
            string value = (this.captureMode == CaptureMode.Text) ? this.capturedText.ToString() : ((this.captureMode == CaptureMode.Json) ? this.capturedJson.ToString() : this.capturedXml.ToString());
            this.SetColumnValue(this.currentRow, this.captureColumn, (value.Length == 0) ? null : value);
            this.captureMode = CaptureMode.None;
            this.captureColumn = null;
        }
        /// <summary>
        /// Any failure reading the 'query' object, such as it being absent or of another type,
        /// counts as not paged.
        /// </summary>
        private bool IsPagedQuery()
        {
            bool result;
            try
            {
                result = ((ExecutionResult)this.context.GetObject("query")).IsPaged();
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Pads the row with nulls until the index exists: a 2-cell row set at index 4 gains cells
        /// 2, 3 and 4 before the write.
        /// </summary>
        private void SetCell(ResultList row, object value, int index)
        {
            for (int i = row.Count(); i <= index; i++)
            {
                row.Add(null);
            }
            row.SetAt(value, index);
        }
        /// <summary>
        /// A new column name takes the next free index and is recorded for later rows; with
        /// nextColumnIndex 5, 'Account.Name' gets 5 and the counter moves to 6.
        /// </summary>
        private void SetColumnValue(ResultList row, string column, string value)
        {
            object obj = this.columnIndexes.Get(column);
            int index;
            bool flag = obj == null;
            if (flag)
            {
                index = this.nextColumnIndex++;
                this.columnIndexes.Put(column, index);
            }
            else
            {
                index = (int)obj;
            }
            this.SetCell(row, value, index);
        }
        private void AddOutputRow(ResultList row)
        {
            this.outputRows.Add(row);
        }
        /// <summary>
        /// Parses ';'-separated 'old=new' pairs and applies them to columnIndexes. Keys are matched
        /// against lowercased column names, so 'account.name=AccountName' renames column
        /// 'Account.Name' and keeps its index.
        /// </summary>
        public ColumnDictionary ParseAttributes(string spec)
        {
            ColumnDictionary renames = new ColumnDictionary();
            bool flag = !SafeStringUtil.IsNullOrEmpty(spec);
            if (flag)
            {
                string[] array = SafeStringUtil.Split(spec, true, ";");
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string text = array2[i];
                    string[] array3 = SafeStringUtil.Split(text, true, "=");
                    renames.Put(array3[0], array3[1]);
                }
            }
            ColumnDictionary result = this.MapColumnNames(this.columnIndexes, renames);
            return result;
        }
        /// <summary>
        /// Lowercases string keys before the lookup, and unmatched keys keep the lowercased form;
        /// non-string keys pass through unchanged. A null source gives null.
        /// </summary>
        private ColumnDictionary MapColumnNames(ColumnDictionary source, ColumnDictionary renames)
        {
            bool flag = source == null;
            ColumnDictionary result;
            if (flag)
            {
                result = null;
            }
            else
            {
                DictionaryCursor cursor = SafeStringUtil.GetCursor(source);
                while (cursor.MoveNext())
                {
                    object obj = cursor.CurrentKey();
                    object value = source.Get(obj);
                    flag = (obj is string);
                    if (flag)
                    {
                        string text = ((string)obj).ToLower();
                        string value2 = "";
                        flag = renames.ContainsKey(text);
                        if (flag)
                        {
                            value2 = string.Concat(renames.Get(text));
                        }
                        else
                        {
                            value2 = text;
                        }
                        this.mappedColumns.Put(value2, value);
                    }
                    else
                    {
                        this.mappedColumns.Put(obj, value);
                    }
                }
                result = this.mappedColumns;
            }
            return result;
        }
        /// <summary>
        /// Builds the renamed column map once, then commits each queued row as its own record in
        /// row mode, all sharing that map, and finally empties the queue.
        /// </summary>
        public void EmitOutputRows()
        {
            ColumnDictionary columns = this.ParseAttributes(this.attributeSpec);
            for (int i = 0; i < this.outputRows.Count(); i++)
            {
                IOptionBag record = this.context.GetRecord();
                record.SetRowMode(true);
                record.SetRow((ResultList)this.outputRows.GetAt(i));
                record.SetColumns(columns);
                this.context.CommitRecord();
            }
            this.outputRows.Clear();
        }
        public void WriteChars(char[] chars)
        {
            this.parser.Write(chars, 0, chars.Length);
        }
        public void WriteCharRange(char[] chars, int start, int length)
        {
            this.parser.Write(chars, start, length);
        }
        /// <summary>
        /// Clears per-document state: path, rows, type stack, field types, limit info and column
        /// counter. It keeps the base path, column map, capture lists and locator fields. With a
        /// context, it fetches the page provider and joins the 'QueryLocators' list in the state
        /// store, publishing its own list when none exists; any exception here is ignored.
        /// </summary>
        public void Reset()
        {
            this.parser.Reset();
            this.outputRows = new ResultList();
            this.fieldTypes = new ConnectorTypeMap<string, string>();
            this.currentPath = new QueryTextBuilder();
            this.currentRow = null;
            this.childRow = null;
            this.currentColumn = null;
            this.elementText = new QueryTextBuilder();
            this.inElement = false;
            this.typeStack = new ElementStack();
            this.nextColumnIndex = 0;
            this.childRows = new ResultList();
            this.outputRows = new ResultList();
            this.limitInfo = new ConnectorTypeMap<string, string>();
            bool flag = this.context != null;
            if (flag)
            {
                try
                {
                    this.pageProvider = (IPageProvider)this.context.GetObject("pageprovider");
                    IStateStore store = MetadataHelper.GetStateStore(this.context);
                    flag = (MetadataHelper.GetValue(store, "QueryLocators") != null);
                    if (flag)
                    {
                        this.queryLocators = (ItemList<string>)MetadataHelper.GetValue(store, "QueryLocators");
                    }
                    MetadataHelper.SetValue(store, "QueryLocators", this.queryLocators);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Disposes the parser, then publishes any limit-header values on the context under
        /// 'LimitInfo'.
        /// </summary>
        public void FinishSession()
        {
            this.parser.Dispose();
            bool flag = this.limitInfo.Count() > 0;
            if (flag)
            {
                ContextHelper.SetValue(this.context, "LimitInfo", this.limitInfo);
            }
        }
        public void WriteRawText(string text)
        {
            this.parser.WriteText(text);
        }
        /// <summary>
        /// Text arriving inside an element is decoded and appended. If decoding fails, the buffer
        /// is emptied, conversionError is set, and all later text is ignored.
        /// </summary>
        public void ReadSoapBody(string body)
        {
            try
            {
                bool flag = this.inElement && this.conversionError == null;
                if (flag)
                {
                    this.elementText.Append(SafeStringUtil.DecodeText(body));
                }
            }
            catch (Exception)
            {
                this.elementText.SetLength(0);
                this.conversionError = ErrorMessages.CreateException("soap", "Unable to process SOAP response, conversion from byte to string failed.", new object[0]);
            }
        }
        public void OnBodyStart(string name)
        {
        }
        /// <summary>
        /// Steps run in a fixed order while currentPath still ends with the closing element: header
        /// limits, record completion at the base path, type-stack pops, then page metadata,
        /// locators or the leaf value. After that the path is trimmed and any capture for this
        /// element ends.
        /// </summary>
        public void OnEndElement(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            localName = this.StripPrefix(localName);
            // LimitInfoHeader values are kept under their element name and published by
            // FinishSession.
            bool flag = PathMatcher.Matches(this.currentPath, "/Envelope/Header/LimitInfoHeader/limitInfo/current");
            if (flag)
            {
                this.limitInfo.Put("current", this.elementText.ToString());
            }
            else
            {
                flag = PathMatcher.Matches(this.currentPath, "/Envelope/Header/LimitInfoHeader/limitInfo/limit");
                if (flag)
                {
                    this.limitInfo.Put("limit", this.elementText.ToString());
                }
                else
                {
                    flag = PathMatcher.Matches(this.currentPath, "/Envelope/Header/LimitInfoHeader/limitInfo/type");
                    if (flag)
                    {
                        this.limitInfo.Put("type", this.elementText.ToString());
                    }
                }
            }
            // Closing a record element decides which rows are emitted.
            flag = PathMatcher.Matches(this.currentPath, this.basePath);
            if (flag)
            {
                flag = (this.nextLocator != null && this.currentRow != null);
                if (flag)
                {
                    // A locator kept for a further page becomes the 'rows@next' column of each
                    // record.
                    this.SetColumnValue(this.currentRow, "rows@next", this.nextLocator);
                }
                flag = (this.parentRows != null);
                if (flag)
                {
                    // On a child page, each non-null parent cell is copied to the same index of
                    // this record.
                    for (int i = 0; i < this.parentRows.Count(); i++)
                    {
                        object obj = this.parentRows.ItemAt(i);
                        flag = (obj != null);
                        if (flag)
                        {
                            this.SetCell(this.currentRow, obj, i);
                        }
                    }
                    this.AddOutputRow(this.currentRow);
                }
                else
                {
                    // If child records were collected, each child row gets the parent's non-null
                    // cells at matching indexes and is emitted in place of the parent row.
                    flag = (this.childRows.Count() > 0);
                    if (flag)
                    {
                        for (int j = 0; j < this.childRows.Count(); j++)
                        {
                            ResultList row = (ResultList)this.childRows.ItemAt(j);
                            flag = (this.currentRow != null);
                            if (flag)
                            {
                                for (int k = 0; k < this.currentRow.Count(); k++)
                                {
                                    object obj = this.currentRow.ItemAt(k);
                                    flag = (obj != null);
                                    if (flag)
                                    {
                                        this.SetCell(row, obj, k);
                                    }
                                }
                            }
                            this.AddOutputRow(row);
                        }
                        this.childRows = new ResultList();
                    }
                    else
                    {
                        flag = (this.currentRow != null);
                        if (flag)
                        {
                            SettingEntry entry = (this.typeStack.Count() == 0) ? null : ((SettingEntry)this.typeStack.Peek());
                            // In record mode with collecting on, a record without nested lookups
                            // is held back unless its type entry is IsRequired; in every other
                            // case it is emitted.
                            flag = (this.recordMode && !this.nestedRecordFound && this.collecting && (entry == null || !entry.IsRequired));
                            if (!flag)
                            {
                                this.AddOutputRow(this.currentRow);
                            }
                        }
                    }
                }
                this.currentRow = null;
                this.nestedRecordFound = false;
                // Pops the type entry pushed when this record element opened.
                flag = this.recordMode;
                if (flag)
                {
                    this.typeStack.Pop();
                }
            }
            // A closing typed element pops its entry, and a child 'records' element moves its
            // childRow into childRows. A closing relationship field whose entry is not on top,
            // such as an untyped 'Contacts', ends child-record mode.
            flag = this.recordMode;
            if (flag)
            {
                SettingEntry entry = (this.typeStack.Count() == 0) ? null : ((SettingEntry)this.typeStack.Peek());
                flag = (entry != null && entry.Value.Equals(localName));
                if (flag)
                {
                    this.typeStack.Pop();
                    flag = (entry.Value.Equals("records") && this.inChildRecords);
                    if (flag)
                    {
                        this.childRows.Add(this.childRow);
                        this.childRow = null;
                    }
                }
                else
                {
                    flag = this.fieldTypes.ContainsKey(localName.ToLower());
                    if (flag)
                    {
                        this.inChildRecords = false;
                    }
                }
            }
            // done and size outside a row are only stored.
            flag = (localName.Equals("done") && this.currentRow == null && this.currentPath.IndexOf("result/done") != -1);
            if (flag)
            {
                this.doneText = this.elementText.ToString();
            }
            else
            {
                // A paged query, or one allowed to query more, keeps the locator for 'rows@next'.
                // Otherwise it goes to the page provider, directly when not in record mode.
                flag = (localName.Equals("queryLocator") && this.currentPath.IndexOf("/queryLocator") != -1);
                if (flag)
                {
                    flag = (this.IsPagedQuery() || this.allowQueryMore);
                    if (flag)
                    {
                        this.nextLocator = this.elementText.ToString();
                    }
                    else
                    {
                        flag = (this.pageProvider != null);
                        if (flag)
                        {
                            flag = this.recordMode;
                            if (flag)
                            {
                                // In record mode, a top-level result locator with no parent rows
                                // waits in pendingLocator until the result closes; any other
                                // locator belongs to a child relationship.
                                flag = (this.parentRows != null || (this.currentPath.IndexOf("/queryResponse/result/queryLocator") == -1 && this.currentPath.IndexOf("/queryMoreResponse/result/queryLocator") == -1));
                                if (!flag)
                                {
                                    this.pendingLocator = this.elementText.ToString();
                                }
                                else
                                {
                                    string text = this.elementText.ToString();
                                    flag = !SafeStringUtil.IsNullOrEmpty(text);
                                    if (flag)
                                    {
                                        try
                                        {
                                            IStateStore store = MetadataHelper.GetStateStore(this.context);
                                            // Stores the owning row (the parent rows, or the
                                            // record being read) and the column map under keys
                                            // built from the locator, such as 'ParentRow-L1'.
                                            MetadataHelper.SetValue(store, SafeStringUtil.Format(QueryResultParser.ParentRowKeyFormat, text), (this.parentRows != null) ? this.parentRows : this.currentRow);
                                            MetadataHelper.SetValue(store, SafeStringUtil.Format(QueryResultParser.ParentRowDictFormat, text), this.columnIndexes);
                                            // On a child page the locator is dispatched at once;
                                            // otherwise it is queued for when the result closes.
                                            flag = (this.parentRows != null);
                                            if (flag)
                                            {
                                                this.locatorDispatched = true;
                                                this.pageProvider.AddLocator(text);
                                            }
                                            else
                                            {
                                                bool flag2 = false;
                                                try
                                                {
                                                    Monitor.Enter(QueryResultParser.SyncLock, ref flag2);
                                                    this.queryLocators.Add(text);
                                                }
                                                finally
                                                {
                                                    if (flag2)
                                                    {
                                                        Monitor.Exit(QueryResultParser.SyncLock);
                                                    }
                                                }
                                            }
                                        }
                                        catch (ConfigurationError)
                                        {
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this.pageProvider.AddLocator(this.elementText.ToString());
                            }
                        }
                    }
                }
                else
                {
                    flag = (localName.Equals("size") && this.currentRow == null && this.currentPath.IndexOf("result/size") != -1);
                    if (flag)
                    {
                        this.resultSize = this.elementText.ToString();
                    }
                    else
                    {
                        // When a query or queryMore result closes and no locator went out
                        // directly, the pending locator joins the shared queue and the oldest
                        // entry is dispatched. Starting from an empty queue, child locators L1 and
                        // L2 followed by pending T give [L1, L2, T]; L1 is sent and [L2, T]
                        // remain.
                        flag = (localName.Equals("result") && (this.currentPath.IndexOf("/queryResponse/result") != -1 || this.currentPath.IndexOf("/queryMoreResponse/result") != -1));
                        if (flag)
                        {
                            flag = !this.locatorDispatched;
                            if (flag)
                            {
                                bool flag3 = false;
                                try
                                {
                                    Monitor.Enter(QueryResultParser.SyncLock, ref flag3);
                                    flag = !SafeStringUtil.IsNullOrEmpty(this.pendingLocator);
                                    if (flag)
                                    {
                                        this.queryLocators.Add(this.pendingLocator);
                                    }
                                    flag = (this.queryLocators.Count() > 0);
                                    if (flag)
                                    {
                                        string text2 = this.queryLocators.GetAt(0);
                                        this.queryLocators.RemoveAt(0);
                                        this.pageProvider.AddLocator(text2);
                                    }
                                }
                                finally
                                {
                                    if (flag3)
                                    {
                                        Monitor.Exit(QueryResultParser.SyncLock);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A leaf value inside a record goes to the child row while in child
                            // records, otherwise to the record. Capture errors are logged at level
                            // 3 with code '300'.
                            flag = (this.currentRow != null && this.currentColumn != null && this.inElement);
                            if (flag)
                            {
                                ResultList target = this.inChildRecords ? this.childRow : this.currentRow;
                                flag = (target != null);
                                if (flag)
                                {
                                    string text3 = this.elementText.ToString();
                                    this.SetColumnValue(target, this.currentColumn, text3);
                                    flag = (this.captureMode != CaptureMode.None);
                                    if (flag)
                                    {
                                        try
                                        {
                                            this.AppendCapturedValue(localName);
                                        }
                                        catch (ConfigurationError ex)
                                        {
                                            flag = (this.errorHandler != null);
                                            if (flag)
                                            {
                                                this.errorHandler.Log(3, "300", ex);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Removes '/' plus the local name, so '/a/records/Id' loses 3 characters and becomes
            // '/a/records'.
            int num = this.currentPath.GetLength() - (localName.Length + 1);
            this.currentPath.SetLength(num);
            this.elementText.SetLength(0);
            this.inElement = false;
            // Capture ends when the included or excluded element itself closes, after its value
            // was written above.
            flag = (this.captureMode != CaptureMode.None && this.currentRow != null && (this.includedFields.Contains(localName) || this.excludedFields.Contains(localName)));
            if (flag)
            {
                this.EndCapture();
            }
            this.currentColumn = null;
        }
        /// <summary>
        /// 'sf:Id' becomes 'Id'; a name without a colon comes back unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            string text = name;
            int num = name.IndexOf(":");
            bool flag = num != -1;
            if (flag)
            {
                text = ColumnPathHelper.SubstringFrom(name, num + 1);
            }
            string result = text;
            return result;
        }
        public void OnWarning(int code, string message)
        {
        }
        public void OnComment(string text)
        {
        }
        public void OnAttributeList(string name, string[] values)
        {
        }
        public void OnEvdefen(string text)
        {
        }
        public void OnSkippedEntity(string name)
        {
        }
        public void OnDocType(string name)
        {
        }
        public void OnProcessingInstruction(string target, string data)
        {
        }
        /// <summary>
        /// Appends the local name to the path. The element whose path matches basePath starts a
        /// fresh row and, in record mode, pushes its type entry.
        /// </summary>
        public void OnStartElement(string uri, string localName, string qualifiedName, bool isEmpty)
        {
            localName = this.StripPrefix(localName);
            this.currentPath.Append("/").Append(localName);
            bool flag = PathMatcher.Matches(this.currentPath, this.basePath);
            if (flag)
            {
                this.currentRow = new ResultList();
                flag = this.recordMode;
                if (flag)
                {
                    this.PushTypeEntry(localName);
                }
            }
            // Elements below the base path name a column by their path after the base and its
            // slash. The test is a substring match plus a length check, not a strict prefix test.
            flag = (this.currentPath.IndexOf(this.basePath) != -1 && this.currentPath.GetLength() > this.basePath.Length && this.currentRow != null);
            if (flag)
            {
                this.currentColumn = ColumnPathHelper.TailOf(this.currentPath, this.basePath.Length + 1);
                flag = this.recordMode;
                if (flag)
                {
                    string text = localName.ToLower();
                    // In record mode, a name found in fieldTypes that does not end in '__c' is a
                    // relationship element, not a value. A prefixed type such as 'sf:User' marks a
                    // nested lookup whose fields become '<Key>.<field>'. A missing or unprefixed
                    // type starts child records.
                    flag = (text.EndsWith("__c") || !this.fieldTypes.ContainsKey(text));
                    if (!flag)
                    {
                        SettingEntry entry = this.PushTypeEntry(localName);
                        flag = (entry == null);
                        if (flag)
                        {
                            this.inChildRecords = true;
                        }
                        else
                        {
                            this.nestedRecordFound = true;
                        }
                        this.currentColumn = null;
                    }
                    else
                    {
                        flag = this.inChildRecords;
                        if (flag)
                        {
                            // Inside child records, each 'records' element starts a new child row
                            // with its own type entry; other fields are prefixed by the top
                            // entry's Key.
                            flag = localName.Equals("records");
                            if (flag)
                            {
                                this.currentColumn = null;
                                this.PushTypeEntry(localName);
                                this.childRow = new ResultList();
                            }
                            else
                            {
                                SettingEntry entry = (SettingEntry)this.typeStack.Peek();
                                this.currentColumn = entry.Key + "." + localName;
                            }
                        }
                        else
                        {
                            SettingEntry entry = (SettingEntry)this.typeStack.Peek();
                            // IsRequired entries keep bare field names; the others get
                            // '<Key>.<field>', e.g. 'Account.Name'.
                            flag = entry.IsRequired;
                            if (flag)
                            {
                                this.currentColumn = localName;
                            }
                            else
                            {
                                this.currentColumn = entry.Key + "." + localName;
                            }
                        }
                    }
                }
            }
            else
            {
                this.currentColumn = null;
            }
            // Drops text from any earlier element, so this element's text starts empty.
            this.elementText.SetLength(0);
            this.inElement = true;
            flag = this.captureEnabled;
            if (flag)
            {
                try
                {
                    this.BeginCapture(localName);
                }
                catch (ConfigurationError ex)
                {
                    flag = (this.errorHandler != null);
                    if (flag)
                    {
                        this.errorHandler.Log(3, "300", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Finds a 'type' attribute with a prefix, e.g. 'sf:Contact', and pushes an entry whose
        /// Value is the element name. Its Key is the non-empty fieldTypes entry for the element
        /// name, or for the type name on 'records', and otherwise the type after the colon. With no
        /// prefixed type attribute, it pushes nothing and returns null.
        /// </summary>
        private SettingEntry PushTypeEntry(string elementName)
        {
            int num = 0;
            string name = null;
            string text = null;
            while (num < this.parser.GetAttributeCount())
            {
                name = this.parser.GetAttributeName(num);
                bool flag = name.Equals("type");
                if (flag)
                {
                    text = this.parser.GetAttributeValue(num);
                }
                flag = (text != null);
                if (flag)
                {
                    int num2 = text.IndexOf(":");
                    string text2 = ColumnPathHelper.SubstringFrom(text, num2 + 1);
                    string text3 = elementName.Equals("records") ? text2 : elementName;
                    flag = (num2 != -1);
                    if (flag)
                    {
                        SettingEntry entry = new SettingEntry();
                        entry.Value = elementName;
                        string text4 = this.fieldTypes.Get(text3.ToLower());
                        flag = (text4 != null && !text4.Equals(""));
                        if (flag)
                        {
                            entry.Key = text4;
                        }
                        else
                        {
                            entry.Key = text2;
                        }
                        // AggregateResult entries are IsRequired, which keeps their field names
                        // bare and their records emitted.
                        flag = entry.Key.Equals("AggregateResult");
                        if (flag)
                        {
                            entry.IsRequired = true;
                        }
                        this.typeStack.Push(entry);
                        return entry;
                    }
                }
                num++;
            }
            return null;
        }
        public void OnNotation(string name, string systemId)
        {
        }
    }
}
