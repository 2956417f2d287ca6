/*
 * Holds shared state and output logic for QuickBooks request handlers. Initialize fills in the
 * context, connection, query and request store, ValidateRequest reads the entity name, object type
 * and line key, and ApplyQbXmlVersion sets the qbXML version. A subclass then runs a service that
 * fills Records and, for aggregate output, Tables. CopyResultRows, BuildRowsXml, FindNextPageToken
 * and WriteRowsFlat turn Records into output rows on the context, each ending a row with EmitRow.
 * ConnectionGuids and Services are static, so every handler instance shares them.
 */
namespace QuickBooksAdapter {
    using System;
    using System.Globalization;

    internal class QbRequestBase2 {
        /// <summary>
        /// Result rows held as DataRow objects; every row writer casts each item to DataRow.
        /// </summary>
        protected internal LineItemList Records;
        /// <summary>
        /// Holds TableBuffer entries that describe child tables; BuildRowsXml casts every item to
        /// TableBuffer.
        /// </summary>
        protected internal LineItemList Tables;
        protected internal RequestContext Context = null;
        protected internal IStringStore Request = null;
        protected internal ConnectionInfo Connection = null;
        protected internal string EntityName = "";
        protected internal string ObjectType = "";
        /// <summary>
        /// Line id taken from the second half of an "id|line" pair. When it is empty,
        /// FindNextPageToken and WriteRowsFlat apply no line filter.
        /// </summary>
        protected internal string RowId = "";
        /// <summary>
        /// Column that names the line id; it also selects the behavior field prefix through
        /// GetBehaviorName.
        /// </summary>
        protected internal string LineKey = "";
        /// <summary>
        /// Static map shared by all instances. Its values are connection guids, and
        /// QbDisconnectRequest removes the entries that match the connection being closed.
        /// </summary>
        protected internal static NameValueMap ConnectionGuids = new NameValueMap();
        /// <summary>
        /// Static registry from which services are fetched by name, such as "qbAdd" or "qbAdd"
        /// followed by an entity name.
        /// </summary>
        protected internal static ServiceRegistry Services = new ServiceRegistry();
        public QbRequestBase2() {
            this.Records = new LineItemList();
            this.Tables = new LineItemList();
        }
        protected internal QuerySource Query;
        /// <summary>
        /// Inputs are copied before ApplyConnectionSettings runs, because that method checks the
        /// store for includelineitems, includelinkedtxns and id values that come from the inputs.
        /// </summary>
        protected internal void Initialize(RequestContext context) {
            this.Context = context;
            this.Connection = ((ConnectionInfo)(context.GetArgValue("connection")));
            this.Query = ((QuerySource)(context.GetArgValue("query")));
            this.Request = context.CreateStore();
            StringHelper2.Copy(context.GetInputs(), this.Request, false);
            ConnectionSettings.ApplyConnectionSettings(context, this.Request);
        }
        /// <summary>
        /// Throws a bad-request error when entityname is empty, or when objecttype is "LineItem"
        /// and linekey is empty. Other object types may leave linekey empty.
        /// </summary>
        public void ValidateRequest(RequestContext context) {
            this.EntityName = context.GetValue("entityname");
            if (StringHelper2.IsEmpty(this.EntityName)) {
                throw QueryErrorFactory.CreateBadRequest("500", "The name of the entity must be specified.", new object[0]);
            }
            this.ObjectType = context.GetValue("objecttype");
            this.LineKey = context.GetValue("linekey");
            if (StringHelper2.IsEmpty(this.LineKey)
                    && this.ObjectType.Equals("LineItem")) {
                throw QueryErrorFactory.CreateBadRequest(
                   "500",
                    "The line key must be specified if the object type is LineItem.",
                    new object[0]
                );
            }
        }
        /// <summary>
        /// Initialize must run first, since this reads Query and Connection. Aggregate column,
        /// child table, child line-key and collection names come from context values, and
        /// whitespace preservation defaults to false.
        /// </summary>
        public QueryRequestBuilder BuildQuery(RequestContext context) {
            QueryRequestBuilder builder = new QueryRequestBuilder();
            builder.SetMetadata(ColumnFormatter.CreateMetadata(context, this.Query.GetTable().GetName()));
            builder.SetRequestVersion(ParseVersionNumber(this.Connection.GetValue("")));
            builder.SetResponseFormat(this.Connection.GetValue(ConnectionSettings.CustomFieldModeKey));
            builder.SetIncludeColumns(context.GetValue("aggregatecolumns"));
            builder.SetTargetFieldNames(context.GetValue("childtables"));
            builder.SetSourceFieldNames(context.GetValue("childlinekeys"));
            builder.SetPreserveWhitespace(this.Connection.GetBoolValue(ConnectionSettings.PreserveAggregateWhitespaceKey, false));
            builder.SetPrefixColumns(context.GetValue("qbcollections"));
            return builder;
        }
        /// <summary>
        /// An empty QBXMLVersion, or "QBDEFAULT" in any case, means the version is detected.
        /// VersionResolver runs only when the connection has no cached _temp_qbxmlversion, so later
        /// requests on the same connection reuse the first result.
        /// </summary>
        public void ApplyQbXmlVersion(RequestContext context) {
            string version = this.Connection.GetValue(ConnectionSettings.QbXmlVersionKey);
            if (StringHelper2.IsEmpty(version)
                    || version.ToUpper().Equals("QBDEFAULT")) {
                if (StringHelper2.IsEmpty(this.Connection.GetValue("_temp_qbxmlversion"))) {
                    this.Connection.SetArg(
                        "_temp_qbxmlversion",
                        new VersionResolver().Resolve(
                            context,
                            this.Request
                        )
                    );
                }
                this.Request.SetText(
                    "qbxmlversion",
                    this.Connection.GetValue("_temp_qbxmlversion")
                );
            }
            else {
                // An explicit version also overwrites the cached value, so _temp_qbxmlversion
                // always matches the version last sent on this connection.
                this.Connection.SetArg(
                    "_temp_qbxmlversion",
                    this.Connection.GetValue(ConnectionSettings.QbXmlVersionKey)
                );
                this.Request.SetText(
                    "qbxmlversion",
                    this.Connection.GetValue(ConnectionSettings.QbXmlVersionKey)
                );
            }
        }
        /// <summary>
        /// Returns 8.0 unless the text yields a number. When the first character is a digit the
        /// loop stops at once, and parsing uses the invariant culture, so "13.0" gives 13.0 on any
        /// locale.
        /// </summary>
        public static double ParseVersionNumber(string version) {
            double result = 8.0;
            version = version.ToLower();
            for (int index = 0;
                     index < version.Length;
                     index++) {
                if (version[0] >= '0'
                        && version[0] <= '9') {
                    break;
                }
                version = StringHelper.Substring(version, 0, version.Length - 1);
                index--;
            }
            if (version.Length > 0) {
                result = StringHelper2.ToDouble(
                           version,
                           8.0,
                           CultureInfo.InvariantCulture
                       );
            }
            return result;
        }
        /// <summary>
        /// Writes value under behavior#1 through behavior#N, where N is the highest value count of
        /// any name in store. For example, if the largest repeated field has 3 values and LineKey
        /// is "ItemLineID", item_behavior#1 to #3 are set. The scan reads store, but the entries
        /// are always written to Request.
        /// </summary>
        protected internal void WriteIndexedValues(IStringStore store, string value) {
            string[] names = store.GetNames();
            int maxCount = 0;
            for (int index = 0; index < names.Length; index++)if (store.GetCount(
                      names[index]
                  ) > maxCount) {
                maxCount = store.GetCount(
                              names[index]
                          );
            }
            string behaviorName = GetBehaviorName(
                              this.LineKey
                          );
            for (int index = 0; index < maxCount; index++){
                this.Request.SetText(behaviorName + "#" + (index + 1), value);
            }
        }
        /// <summary>
        /// Maps a line key, compared in lower case, to its behavior field prefix. "itemlineid" and
        /// "lineitemid" share item_behavior, and any key not listed returns an empty string.
        /// </summary>
        public static string GetBehaviorName(string lineKey) {
            string behavior = "";
            lineKey = lineKey.ToLower();
            if (lineKey.Equals("itemlineid")
                    || lineKey.Equals("lineitemid")) {
                behavior = "item_behavior";
            }
            else {
                if (lineKey.Equals("expenselineid")) {
                    behavior = "expensebehavior";
                }
                else {
                    if (lineKey.Equals("appliedtorefid")) {
                        behavior = "appliedto_behavior";
                    }
                    else {
                        if (lineKey.Equals("earningsid")) {
                            behavior = "earningsbehavior";
                        }
                        else {
                            if (lineKey.Equals("lineid")) {
                                behavior = "linebehavior";
                            }
                            else {
                                if (lineKey.Equals("shiptoname")) {
                                    behavior = "shiptobehavior";
                                }
                                else {
                                    if (lineKey.Equals("noteid")) {
                                        behavior = "notebehavior";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return behavior;
        }
        /// <summary>
        /// Splits a "txn|line" value: the first part becomes the request id, and a second part,
        /// when present, becomes RowId and is also written under the LineKey name. "123|7" sets id
        /// "123" and RowId "7"; "123" alone leaves RowId unchanged.
        /// </summary>
        protected internal void ParseIdPair(string value) {
            string[] parts = StringHelper2.Split(value, "|");
            this.Request.SetText("id", parts[0]);
            if (parts.Length > 1) {
                this.RowId = parts[1];
                this.Request.SetText(this.LineKey, this.RowId);
            }
        }
        public void SetAffectedRows(int count) {
            this.Context.SetValue("@affectedrows", (count).ToString());
            this.Context.EmitRow();
        }
        /// <summary>
        /// renameoutputs is a comma list read in pairs. "txnid,newid" copies the current store's
        /// txnid into newid for every emitted row.
        /// </summary>
        public void CopyResultRows() {
            string[] renames = new string[0];
            if (!StringHelper2.IsEmpty(this.Context.GetValue("renameoutputs"))) {
                renames = StringHelper2.Split(
                           this.Context.GetValue("renameoutputs"),
                           ','
                       );
            }
            // The custom-field mode is read once per call; an empty mode means XML.
            string mode = this.Connection.GetValue(
                              ConnectionSettings.CustomFieldModeKey
                          );
            if (StringHelper2.IsEmpty(mode)) {
                mode = ConnectionSettings.XmlFormat;
            }
            for (int rowIndex = 0;
                     rowIndex < this.Records.Count();
                     rowIndex++) {
                // Each record is merged into the row behind the context's current store, which
                // must be a RecordSource, before any values are read back from it.
                DataRow record = (DataRow)(this.Records.Get(rowIndex));
                IStringStore store = this.Context.GetCurrentStore();
                RecordSource source = (RecordSource)store;
                DataRow row = source.GetRow();
                row.Merge(record.GetValues());
                // Custom fields are rebuilt only when a first customfield_name value exists.
                if (!StringHelper2.IsEmpty(row.GetValue(
                          "customfield_name",
                          1
                      ))) {
                    this.WriteCustomFields(
                        row,
                        "customfield_name",
                        mode
                    );
                }
                // For lists and transactions the record id is also exposed as id, taken from
                // listid or txnid respectively. An empty value leaves id untouched.
                if (this.ObjectType.Equals("List")) {
                    string listId = row.GetValue("listid");
                    if (!StringHelper2.IsEmpty(listId)) {
                        this.Context.SetValue("id", listId);
                    }
                }
                else {
                    if (this.ObjectType.Equals("Transaction")) {
                        string txnId = row.GetValue("txnid");
                        if (!StringHelper2.IsEmpty(txnId)) {
                            this.Context.SetValue("id", txnId);
                        }
                    }
                }
                for (int renameIndex = 0;
                         renameIndex < renames.Length;
                         renameIndex += 2) {
                    this.Context.SetValue(
                        renames[renameIndex + 1],
                        this.Context.GetCurrentStore().GetText(renames[renameIndex])
                    );
                }
                this.Context.EmitRow();
            }
        }
        /// <summary>
        /// Writes each record as one output row. Plain columns are set directly. Columns owned by a
        /// child table are gathered position by position into XML rows and set under that table's
        /// TagName.
        /// </summary>
        public void BuildRowsXml() {
            // childColumns collects every source column mapped by any table, so the plain pass can
            // skip those columns.
            StringSet<string> childColumns = new StringSet<string>();
            int tableCount = (this.Tables.Count());
            for (int tableIndex = 0; tableIndex < tableCount; tableIndex++) {
                TableBuffer table = (
                (TableBuffer)(this.Tables.Get(tableIndex)));
                IBoxedValue keys = table.Columns.Keys();
                while (keys.HasNext()){
                    childColumns.Add((string)(keys.Next()));
                }
            }
            for (int rowIndex = 0;
                     rowIndex < this.Records.Count();
                     rowIndex++) {
                DataRow row = (DataRow)(this.Records.Get(
                                     rowIndex
                                 ));
                string mode = this.Connection.GetValue(
                                  ConnectionSettings.CustomFieldModeKey
                              );
                if (StringHelper2.IsEmpty(mode)) {
                    mode = ConnectionSettings.XmlFormat;
                }
                // maxCount is the largest value count of any column in this record; it bounds how
                // many child rows the record can produce.
                LineItemList names = row.GetColumnNames("*");
                int maxCount = 0;
                int nameIndex;
                for (nameIndex = 0;
                         nameIndex < names.Count();
                         nameIndex++) {
                    if (row.GetCount(
                                (string)(names.ItemAt(
                                             nameIndex
                                         ))
                            ) > maxCount) {
                        maxCount = row.GetCount(
                                    (string)(names.ItemAt(
                                                 nameIndex
                                             ))
                                );
                    }
                }
                int nameCount = names.Count();
                for (nameIndex = 0;
                         nameIndex < nameCount;
                         nameIndex++) {
                    string name = (string)(names.ItemAt(
                                               nameIndex
                                           ));
                    // Plain columns take their first value. customfield_name is turned into the
                    // customfields value instead of being copied.
                    if (childColumns.Contains(name)) {
                        continue;
                    }
                    if (this.ObjectType.Equals(
                                "List"
                            )) {
                        if (name.Equals("listid")) {
                            this.Context.SetValue(
                                "id",
                                row.GetValue(name)
                            );
                        }
                    }
                    else {
                        if (this.ObjectType.Equals(
                                    "Transaction"
                                )) {
                            if (name.Equals("txnid")) {
                                this.Context.SetValue(
                                    "id",
                                    row.GetValue(name)
                                );
                            }
                        }
                    }
                    if (name.Equals(
                                "customfield_name"
                            )) {
                        this.WriteCustomFields(
                            row,
                            name,
                            mode
                        );
                    }
                    else {
                        this.Context.SetValue(
                            name,
                            row.GetValue(name, 1)
                        );
                    }
                }
                int childCount = (childColumns.Count());
                // For each position p, every child column with a non-empty p-th value goes into
                // the first table whose map contains it, under the mapped element name. A name
                // listed by several tables reaches only the first of them.
                for (int position = 1;
                         position <= maxCount;
                         position++) {
                    for (nameIndex = 0;
                             nameIndex < childCount;
                             nameIndex++) {
                        string name = childColumns.Get(nameIndex);
                        if (row.GetCount(name) < position) {
                            continue;
                        }
                        string value = row.GetValue(
                                          name,
                                          position
                                      );
                        if (StringHelper2.IsEmpty(value)) {
                            continue;
                        }
                        string elementName = name;
                        for (int tableIndex = 0;
                                 tableIndex < tableCount;
                                 tableIndex++) {
                            TableBuffer table = (TableBuffer)(
                                this.Tables.Get(
                                    tableIndex
                                )
                            );
                            if (table.Columns.ContainsKey(
                                        elementName
                                    )) {
                                elementName = (string)(table.Columns.Get(
                                                    elementName
                                                ));
                                this.AppendElement(
                                    table.RowText,
                                    elementName,
                                    value
                                );
                                break;
                            }
                        }
                    }
                    // After each position, every table that gathered elements wraps them in one
                    // <Row> block and clears RowText, so a position without values adds no empty
                    // Row. Two item values in one record therefore give two <Row> blocks in that
                    // table.
                    for (int tableIndex = 0;
                             tableIndex < this.Tables.Count();
                             tableIndex++) {
                        TableBuffer table = (
                            (TableBuffer)(this.Tables.Get(tableIndex))
                        );
                        if (table.RowText.Length() > 0) {
                            table.TableText.Append("  <Row>\r\n" + table.RowText.ToString() + "  </Row>\r\n");
                            table.RowText.SetLength(0);
                        }
                    }
                }
                // Once all positions are done, each table with rows is wrapped in its ElementName
                // tags and stored under TagName. TableText is then cleared for the next record.
                for (int tableIndex = 0;
                         tableIndex < this.Tables.Count();
                         tableIndex++) {
                    TableBuffer table = (
                    (TableBuffer)(this.Tables.Get(tableIndex)));
                    if (table.TableText.Length() > 0) {
                        this.Context.SetValue(
                            table.TagName,
                            "<" + table.ElementName +
                            ">\r\n" +
                            table.TableText.ToString() + "</" +
                            table.ElementName + ">"
                        );
                        table.TableText.SetLength(0);
                    }
                }
                // Exactly one EmitRow per record, after the plain columns and all table values are
                // set.
                this.Context.EmitRow();
            }
        }
        /// <summary>
        /// Emits rows for records that match RowId on lineKey, or for all records when RowId is
        /// empty. With lastOnly, only the last record is examined. Returns "" when any row was
        /// emitted; otherwise returns the rows@next value of the last record examined.
        /// </summary>
        public string FindNextPageToken(string lineKey, bool lastOnly) {
            string mode = this.Connection.GetValue(
                              ConnectionSettings.CustomFieldModeKey
                          );
            if (StringHelper2.IsEmpty(mode)) {
                mode = ConnectionSettings.XmlFormat;
            }
            string nextPage = "";
            bool rowWritten = false;
            int rowIndex = 0;
            if ((lastOnly)
                    && (this.Records.Count()) > 0) {
                rowIndex = (this.Records.Count()) - 1;
            }
            while (rowIndex < this.Records.Count()) {
                DataRow record = (DataRow)(this.Records.Get(
                                     rowIndex
                                 ));
                if (!((this.RowId.Equals(""))
                           || (record.GetValue(lineKey).Equals(this.RowId)))) {
                    rowIndex++;
                    continue;
                }
                IStringStore store = this.Context.GetCurrentStore();
                RecordSource source = (RecordSource)store;
                DataRow row = source.GetRow();
                row.Merge(record.GetValues());
                // The id column is the first of id, txnid and listid that holds a value.
                string idColumn = "";
                if (!StringHelper2.IsEmpty(row.GetValue("id"))) {
                    idColumn = "id";
                }
                else {
                    if (!StringHelper2.IsEmpty(row.GetValue("txnid"))) {
                        idColumn = "txnid";
                    }
                    else {
                        if (!StringHelper2.IsEmpty(row.GetValue("listid"))) {
                            idColumn = "listid";
                        }
                    }
                }
                // With both an id and a line value, the context gets "<prefix>id" set to the plain
                // id and "id" set to "id|line", the form that ParseIdPair splits. For example,
                // txnid "55" and line "3" for CreditCardCharge give CCChargeid "55" and id "55|3".
                if (!((StringHelper2.IsEmpty(idColumn))
                        || ((StringHelper2.IsEmpty(lineKey))
                            || (StringHelper2.IsEmpty(row.GetValue(lineKey)))))) {
                    string prefix = MapTransactionType(
                                      this.EntityName
                                  );
                    this.Context.SetValue(
                        prefix + "id",
                        row.GetValue(idColumn)
                    );
                    this.Context.SetValue(
                        "id",
                        row.GetValue(idColumn) + "|" +
                        row.GetValue(lineKey)
                    );
                }
                // Custom fields are read from the original record, whose values have already been
                // merged into row.
                if (!StringHelper2.IsEmpty(row.GetValue("customfield_name", 1))) {
                    this.WriteCustomFields(
                        record,
                        "customfield_name",
                        mode
                    );
                }
                // Records without an id value are not emitted. Until a row has been emitted, their
                // rows@next value is kept as the page token.
                if (!StringHelper2.IsEmpty(row.GetValue(idColumn))) {
                    this.Context.EmitRow();
                    nextPage = "";
                    rowWritten = true;
                }
                else {
                    if (!(rowWritten)) {
                        nextPage = row.GetValue("rows@next");
                    }
                }
                rowIndex++;
            }
            return nextPage;
        }
        /// <summary>
        /// Writes one output row per line-key position of each record, filtered by RowId. A record
        /// with three lineid values yields three rows; single-valued columns repeat on each row,
        /// and repeated columns take the value at the same position.
        /// </summary>
        public void WriteRowsFlat(string lineKey) {
            for (int rowIndex = 0;
                     rowIndex < this.Records.Count();
                     rowIndex++) {
                DataRow row = (DataRow)(this.Records.Get(
                                     rowIndex
                                 ));
                LineItemList names = row.GetColumnNames("*");
                for (int position = 1;
                         position <= row.GetCount(lineKey);
                         position++) {
                    if (!((this.RowId.Equals(""))
                               || (row.GetValue(
                                       lineKey,
                                       position
                                   )
                                   .Equals(this.RowId)))) {
                        continue;
                    }
                    for (int nameIndex = 0;
                             nameIndex < names.Count();
                             nameIndex++) {
                        string name = (string)(names.ItemAt(
                                                   nameIndex
                                               ));
                        // id, txnid and listid produce the prefixed id and the composite "id|line"
                        // value instead of being copied under their own names.
                        if ((name.Equals("id"))
                                   || (name.Equals("txnid"))
                                   || (name.Equals("listid"))) {
                            string prefix = MapTransactionType(
                                              this.EntityName
                                          );
                            this.Context.SetValue(
                                prefix + "id",
                                row.GetValue(name)
                            );
                            this.Context.SetValue(
                                "id",
                                row.GetValue(name) + "|" +
                                row.GetValue(
                                    lineKey,
                                    position
                                )
                            );
                        }
                        else {
                            if ((row.GetCount(
                                        name
                                    )) == 1) {
                                this.Context.SetValue(
                                    name,
                                    row.GetValue(name)
                                );
                            }
                            else {
                                this.Context.SetValue(
                                    name,
                                    row.GetValue(name, position)
                                );
                            }
                        }
                    }
                    this.Context.EmitRow();
                }
            }
        }
        /// <summary>
        /// Writes one indented child element with an XML-encoded value, ending in CRLF to match the
        /// Row framing in BuildRowsXml.
        /// </summary>
        private void AppendElement(QbXmlBuffer buffer, string elementName, string value) {
            buffer.Append(
                "    <" +
                elementName +
                ">" +
                StringHelper2.XmlEncode(value) +
                "</" +
                elementName +
                ">\r\n"
            );
        }
        /// <summary>
        /// Pairs the n-th customfield_name with the n-th customfield_value, for n from 1 to the
        /// name count, and stores the result as customfields. JSON mode, in any case, joins escaped
        /// name:value pairs with ", " inside braces. Any other mode concatenates
        /// &lt;CustomField&gt; elements with an XML-encoded name and value.
        /// </summary>
        private void WriteCustomFields(
            DataRow row,
            string nameColumn,
            string mode) {
            QbXmlBuffer fields = new QbXmlBuffer();
            for (int index = 1; index <= row.GetCount(nameColumn); index++) {
                string name = row.GetValue(nameColumn, index);
                string value = row.GetValue(
                                  "customfield_value",
                                  index
                              );
                if (StringHelper.EqualsIgnoreCase(mode, "JSON")) {
                    if (index > 1) {
                        fields.Append(", ");
                    }
                    fields.Append(
                        StringHelper2.Format(
                             "{0}:{1}",
                             new string[] {
                                 StringHelper2.JsonEscape(name),
                                 StringHelper2.JsonEscape(value)
                             }
                         )
                    );
                }
                else {
                    fields.Append(
                        "<CustomField><Name>" + StringHelper2.XmlEncode(name) +
                        "</Name><Value>" +
                        StringHelper2.XmlEncode(value) +
                        "</Value></CustomField>"
                    );
                }
            }
            if (StringHelper.EqualsIgnoreCase(mode, "JSON")) {
                this.Context.SetValue(
                    "customfields",
                    "{" + fields.ToString() + "}"
                );
            }
            else {
                this.Context.SetValue(
                    "customfields",
                    fields.ToString()
                );
            }
        }
        /// <summary>
        /// Maps entity names to the prefix used for id columns. Both bill payment kinds share
        /// "BillPayment", and names not listed come back unchanged, so "Invoice" gives "Invoice".
        /// </summary>
        public static string MapTransactionType(string entityName) {
            string str = entityName;
            if ((entityName.Equals("BillPaymentCheck"))
                    || (entityName.Equals("BillPaymentCreditCard"))) {
                str = "BillPayment";
            }
            else {
                if (entityName.Equals("CreditCardCredit")) {
                    str = "CCCredit";
                }
                else {
                    if (entityName.Equals("CreditCardCharge")) {
                        str = "CCCharge";
                    }
                }
            }
            return str;
        }
        /// <summary>
        /// An empty oldValue returns text untouched instead of calling Replace.
        /// </summary>
        public static string ReplaceIfPresent(
            string text,
            string oldValue,
            string newValue) {
            string result;
            if (StringHelper2.IsEmpty(oldValue)) {
                result = text;
            }
            else {
                text = StringHelper2.Replace(text, oldValue, newValue);
                result = text;
            }
            return result;
        }
        /// <summary>
        /// Both date helpers parse with the same DateParser flags; they differ only in the pattern
        /// passed to Format.
        /// </summary>
        public static string FormatDateIso(string value) {
            string result = DateParser.Parse(
                                value,
                                false,
                                true
                            )
                            .Format("yyyy-MM-dd");
            return result;
        }
        protected internal static string FormatDateDefault(string value) {
            string result = DateParser.Parse(
                                value,
                                false,
                                true
                            )
                            .Format("");
            return result;
        }
    }
}
