/*
 * Handles inserts and updates against QuickBooks. Execute prepares the request in a fixed order.
 * SendRequest then picks a service name from the object type and fills the request store, either
 * from the insert's own values or, for a bulk line-item insert, from the rows of its SELECT. It
 * runs the service and writes the results. AddRow appends rows to Records, which the inherited row
 * writers then emit; bulk inserts instead report per-row status through the session's
 * LastResultInfo.
 */
namespace QuickBooksAdapter {
    using System;

    internal class QbWriteRequest : QbRequestBase2, IRequestHandler, IReportSchemaHost {
        /// <summary>
        /// Initialize must come first, because ApplyQbXmlVersion reads Connection and writes to
        /// Request. ValidateRequest sets EntityName, ObjectType and LineKey, which SendRequest
        /// depends on.
        /// </summary>
        public void Execute(RequestContext context) {
            this.Initialize(context);
            this.ApplyQbXmlVersion(context);
            this.ValidateRequest(context);
            SendRequest(context);
        }
        public void SendRequest(RequestContext context) {
            string serviceName = "";
            bool isBulk = false;
            int rowNumber = 1;
            SessionManager session = null;
            QueryRequestBuilder builder = this.BuildQuery(context);
            builder.SetColumnSelection("selectindividualcolumns");
            // KnownTransaction and KnownList each use a per-entity add service named "qbAdd"
            // followed by the entity name.
            if ((this.ObjectType.Equals("KnownTransaction"))
                    || (this.ObjectType.Equals("KnownList"))) {
                serviceName = ("qbAdd") + (this.EntityName);
            }
            else {
                // Generic lists, transactions and other collections share "qbAdd" with aggregates
                // enabled. objecttype becomes listtype when one is given; otherwise it is "List"
                // for lists and "Txn" for the other two.
                if ((this.ObjectType.Equals("List"))
                        || ((this.ObjectType.Equals("Transaction"))
                            || (this.ObjectType.Equals("OtherCollection")))) {
                    serviceName = "qbAdd";
                    builder.SetAggregatesEnabled(true);
                    if (!StringHelper2.IsEmpty(this.Request.GetText("listtype"))) {
                        this.Request.SetText(
                            "objecttype",
                            this.Request.GetText("listtype")
                        );
                    }
                    else {
                        if (this.ObjectType.Equals("List")) {
                            this.Request.SetText("objecttype", "List");
                        }
                        else {
                            this.Request.SetText("objecttype", "Txn");
                        }
                    }
                    this.Request.SetText("objectname", this.EntityName);
                }
                else {
                    // A line-item insert becomes an update of the parent when the statement's
                    // columns supply its id under the mapped prefix; for CreditCardCharge that
                    // column is CCChargeid.
                    if (this.ObjectType.Equals("LineItem")) {
                        serviceName = "qbAdd" + (this.EntityName);
                        string prefix = QbRequestBase2.MapTransactionType(
                                   this.EntityName
                               );
                        string lineId = ColumnFormatter.FindColumnValue(
                            this.Query.GetTable().GetColumns(),
                            prefix + "id"
                        );
                        if (!StringHelper2.IsEmpty(lineId)) {
                            serviceName = "qbUpdate" + (this.EntityName);
                            this.Request.SetText("id", lineId);
                        }
                    }
                }
            }
            // Any other object type leaves serviceName empty and is rejected.
            if (StringHelper2.IsEmpty(serviceName)) {
                throw
                QueryErrorFactory.CreateBadRequest(
                   "500",
                    "Unknown {0}. Please set one of the following: {1}.",
                    new object[] {
                        "ObjectType",
                        "KnownList, KnownTransaction, LineItem, List, or Transaction."
                    }
                );
            }
            // A SELECT source marks a bulk insert, which only line-item tables accept.
            if (((this.Query.GetSource()) != null)
                    && ((this.Query.GetSource().GetSelect()) != null)) {
                if (!this.ObjectType.Equals("LineItem")) {
                    throw
                    QueryErrorFactory.CreateBadRequest(
                        "500",
                        "Bulk inserts to the {0} are not allowed at this time. Only bulk inserts to line-item tables are currently available.",
                        new object[] { this.Query.GetTable().GetName() }
                    );
                }
                isBulk = true;
                // The SELECT runs through the connection's session manager. Any failure is
                // rethrown as a ProcessingException carrying the original message.
                session = this.Connection.GetSessionManager();
                string statement = this.Query.GetSource().GetSelect().GetStatement().ToSql();
                QueryResponse response = null;
                try {
                    response = (session.Execute(new TableMeta(statement)));
                }
                catch (System.Exception ex) {
                    throw new ProcessingException(ExceptionInfo.GetMessage(ex));
                }
                if (((response) != null)
                        && ((response.ColumnCount()) > 0)) {
                    NameValueMap singleValues = new NameValueMap();
                    string behaviorName = QbRequestBase2.GetBehaviorName(this.LineKey);
                    ResponseColumns columns = new ResponseColumns(
                        response,
                        this.Query.GetSource().GetSelect().GetColumns(),
                        this.Query.GetSource().GetColumns(),
                        this.Query.GetSource().GetStatement(),
                        (ColumnFormatContext)this.Connection);
                    // Each SELECT row is spread into the request. Columns flagged other:isArray go
                    // to name#row, and behavior#row is set to ADD. Every other column must hold
                    // one value across all rows and is written once, so two rows that differ in
                    // such a column raise a bad-request error.
                    while (response.Next()) {
                        for (int columnIndex = 0;
                                 columnIndex < columns.Values.Length;
                                 columnIndex++) {
                            ColumnInfo column = columns.Columns[columnIndex];
                            string columnName = column.GetName();
                            string value = response.GetString(columnIndex);
                            bool isArray = StringHelper2.ToBoolean(column.GetProperty("other:isArray"), false);
                            if (!(isArray)) {
                                if (singleValues.ContainsKey(columnName)) {
                                    if (!singleValues.Get(columnName).Equals(value)) {
                                        throw
                                        QueryErrorFactory.CreateBadRequest("500",
                                               "Multiple values found for the {0} column. Please specify only a single value.",
                                               new object[] { columnName });
                                    }
                                }
                                else {
                                    this.Request.SetText(columnName, value);
                                    singleValues.Put(columnName, value);
                                }
                            }
                            else {
                                this.Request.SetText(columnName + "#" + rowNumber, value);
                            }
                        }
                        // rowNumber ends one past the last SELECT row; the status loop below
                        // relies on this count.
                        this.Request.SetText(behaviorName + "#" + (rowNumber++),
                                          "ADD"
                                         );
                    }
                    // A single-valued column named after the lower-cased entity plus "id", such as
                    // invoiceid for Invoice, turns the add into an update of that record.
                    if (singleValues.Contains(this.EntityName.ToLower()
                                           + "id")) {
                        serviceName = "qbUpdate" + (this.EntityName);
                        this.Request.SetText("id",
                                          ((string)(singleValues.Get(this.
                                                                     EntityName.ToLower()
                                                                     + "id"))
                                          ));
                    }
                }
            }
            else {
                // Outside bulk mode the builder reads values from the insert itself. For updates,
                // every indexed position gets behavior ADD, and the builder's field list is
                // requested back.
                builder.Session = this.Connection;
                builder.BuildCustomFieldRequest(this.Query.GetSource(), this.Request);
                if (StringHelper2.StartsWith(serviceName,
                                             "qbUpdate", false)) {
                    this.WriteIndexedValues(this.Request, "ADD");
                    this.Request.SetText("includeretelements", builder.GetRequestFields());
                }
                // The builder's tables later decide whether BuildRowsXml runs.
                this.Tables = builder.GetLineItems();
            }
            // Records is cleared so that only rows added through AddRow after this point are
            // written.
            this.Records.Clear();
            if (isBulk) {
                // Bulk mode captures a service failure instead of throwing, so it can be reported
                // for each row.
                bool success = true;
                string message = "";
                string code = "";
                try {
                    context.RunService(QbRequestBase2.Services.Get(serviceName),
                                         this.
                                         Request,
                                         (IReportSchemaHost)(
                                             this));
                }
                catch (System.Exception ex) {
                    message = ExceptionInfo.GetMessage(ex);
                    code = "" + ExceptionInfo.GetCode(ex);
                    success = false;
                }
                // Status columns are indexed 0 to 4 in the order they are added.
                NameValueMap resultColumns = new NameValueMap();
                int columnNumber = 0;
                resultColumns.Put("Success", columnNumber++);
                resultColumns.Put("ErrorStatusCode", columnNumber++);
                resultColumns.Put("ErrorMessage", columnNumber++);
                resultColumns.Put("ErrorDescription", columnNumber++);
                resultColumns.Put("AffectedRows", columnNumber++);
                // One single-row status table is built for each SELECT row, all with the same
                // outcome. Three rows after a failure give three tables with "false", the code,
                // the message, an empty description and "0".
                for (int resultIndex = 1;
                         resultIndex < rowNumber;
                         resultIndex++) {
                    IStringStore result = this.Context.CreateStore();
                    result.SetTableMode(true);
                    LineItemList values = new LineItemList();
                    values.Add(success ? "true" : "false");
                    values.Add(code);
                    values.Add(message);
                    values.Add("");
                    values.Add(success ? "1" : "0");
                    result.SetColumns(resultColumns);
                    result.AddValues(values);
                    try {
                        session.SetResult("LastResultInfo", result);
                    }
                    catch (System.Exception ex) {
                        throw new QbException("", ExceptionInfo.GetMessage(ex));
                    }
                }
            }
            else {
                // Outside bulk mode, service errors propagate to the caller.
                context.RunService(QbRequestBase2.Services.Get(serviceName), this.Request, (IReportSchemaHost)(this));
                if (!StringHelper2.IsEmpty(this.LineKey)) {
                    // LineKey is lower-cased before the row writers read values by it.
                    this.LineKey = this.LineKey.ToLower();
                }
                // The affected-row count is emitted before any result rows.
                this.SetAffectedRows(1);
                if ((this.ObjectType.Equals("List"))
                         || ((this.ObjectType.Equals("Transaction"))
                             || ((this.ObjectType.Equals("KnownList"))
                                 || (this.ObjectType.Equals("KnownTransaction"))))) {
                    if ((this.Tables.Count()) >= 1) {
                        this.BuildRowsXml();
                    }
                    else {
                        this.CopyResultRows();
                    }
                }
                else {
                    if (this.ObjectType.Equals("LineItem")) {
                        // For line items only the last returned record is written, and the
                        // returned page token is not used.
                        this.FindNextPageToken(this.LineKey, true);
                    }
                    else {
                        if (this.ObjectType.Equals("OtherCollection")) {
                            this.WriteRowsFlat(this.LineKey);
                        }
                    }
                }
            }
        }
        public string GetTagName() {
            string tagName = "";
            return tagName;
        }
        /// <summary>
        /// Appends the row behind store, which must be a RecordSource, to Records.
        /// </summary>
        public void AddRow(IStringStore store) {
            DataRow row = ((RecordSource)store).GetRow();
            this.Records.Add(row);
        }
        public QbWriteRequest() {
        }
    }
}
