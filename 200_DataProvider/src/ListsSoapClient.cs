/*
 * Builds and sends SOAP calls to a Lists web service. Most operations reload credentials through
 * the base class, check that a list name is set, name the SOAP action, write its parameters, and
 * post to the lists service path along with a response path. Settings such as row limit,
 * subfolder, scope and the flags are read or written through ReadConfigValue and reset by
 * Initialize. Batch writes are assembled from BatchMethodEntry objects held in methods, which
 * callers fill first; BuildBatch then turns them into one Batch XML document. Attachment bytes
 * come from a stream set with SetCredentials or from a file.
 */
using System;

namespace DataProvider {
    internal class ListsSoapClient: SharePointClient {
        /// <summary>
        /// Chains to the two-argument constructor with no parent.
        /// </summary>
        public ListsSoapClient(object log) : this(log, null) {}

        /// <summary>
        /// Pending batch method entries. Initialize clears them, and GetListItems clears them when
        /// it starts a query with no paging position.
        /// </summary>
        private TypeMappingList methods = new TypeMappingList();
        /// <summary>
        /// Stays null unless the constructor receives an IDiagnosticLog.
        /// </summary>
        private IDiagnosticLog diagnosticLog = null;
        private TextBuilder3 listName = new TextBuilder3();
        private TextBuilder3 query = new TextBuilder3();
        private TextBuilder3 pagingPosition = new TextBuilder3();
        private TextBuilder3 scope = new TextBuilder3();
        private TextBuilder3 rawEntry = new TextBuilder3();
        private TextBuilder3 rowLimit = new TextBuilder3();
        private TextBuilder3 subfolder = new TextBuilder3();
        private TextBuilder3 queryOptions = new TextBuilder3();
        private TextBuilder3 folderPath = new TextBuilder3();
        private TextBuilder3 viewId = new TextBuilder3();
        private bool returnItems;
        private bool moderate;
        private bool expandRecurrence;
        private bool includeUnspecifiedFields;
        private bool includeFieldsWithViewId;
        private bool continueOnError;
        private bool escapeXml;
        private bool useRawTagNames;
        private bool allowLocalFile;
        private bool dateInUtc;
        /// <summary>
        /// Source bytes for AddAttachmentCore; while null, the attachment is read from a file
        /// instead.
        /// </summary>
        private DataStream attachmentStream = null;

        /// <summary>
        /// Any log object that is not an IDiagnosticLog is ignored. Initialize then sets each
        /// setting to its default; the builder fields already exist because field initializers run
        /// before the constructor body.
        /// </summary>
        public ListsSoapClient(object log, object parent) : base(parent) {
            bool notLog = !(log is IDiagnosticLog);

            if (!notLog) {
                diagnosticLog = (IDiagnosticLog)log;
            }

            this.Initialize();
        }

        public string GetFolderPath() {
            string result = this.folderPath.GetText();

            return result;
        }

        public void SetFolderPath(string path) {
            this.folderPath.SetText(path);
        }

        /// <summary>
        /// Stores the stream that AddAttachmentCore uploads as the attachment content. Initialize
        /// sets it back to null, so it must be set again after any reset.
        /// </summary>
        public void SetCredentials(DataStream stream) {
            attachmentStream = stream;
        }

        /// <summary>
        /// ReturnItems, IncludeUnspecifiedFields, continueonerror and UseRawTagNames become true,
        /// and the other flags become false. All text settings are emptied, pending methods are
        /// cleared and the attachment stream is dropped. The diagnostic log is kept.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            this.folderPath.SetText("");
            listName.SetText("");
            query.SetText("");
            pagingPosition.SetText("");
            scope.SetText("");
            rawEntry.SetText("");
            rowLimit.SetText("");
            this.subfolder.SetText("");
            queryOptions.SetText("");
            methods.Clear();
            viewId.SetText("");
            returnItems = true;
            moderate = false;
            expandRecurrence = false;
            includeUnspecifiedFields = true;
            includeFieldsWithViewId = false;
            continueOnError = true;
            escapeXml = false;
            useRawTagNames = true;
            allowLocalFile = false;
            dateInUtc = false;
            attachmentStream = null;
        }

        public void AddAttachment(string itemId, string fileName) {
            this.AddAttachmentCore(itemId, fileName);
        }

        public void AddAttachmentCore(string itemId, string fileName) {
            TextBuilder3 responsePath = new TextBuilder3();
            TextBuilder3 attachmentName = new TextBuilder3();
            BinaryPayload payload = new BinaryPayload();

            // base.ReloadCredentials is called here, not this class's public ReloadCredentials,
            // which would send an Update batch instead.
            base.ReloadCredentials();
            this.ValidateListName();

            // A stream set with SetCredentials takes priority. Otherwise, if AllowLocalFile is
            // true and a folder path is set, the file at that folder path is read; otherwise the
            // file named by fileName is read. For example, with no stream, AllowLocalFile false
            // and fileName "docs/a.txt", the bytes come from docs/a.txt.
            bool noStream = this.attachmentStream == null;

            if (!noStream) {
                this.CopyStream(attachmentStream, payload);
            } else {
                noStream = !allowLocalFile || !(folderPath.GetLength() > 0);

                if (!noStream) {
                    this.CopyFile(folderPath.GetText(), payload);
                } else {
                    this.CopyFile(fileName, payload);
                }
            }

            // The attachment name starts as the full fileName. When it contains '/', KeepFirst is
            // applied at the position just past the last slash; for "docs/a.txt" the last slash is
            // at 4, giving KeepFirst(5).
            attachmentName.SetText(fileName);

            noStream = attachmentName.LastIndexOfChar('/') < 0;

            if (!noStream) {
                attachmentName.KeepFirst(attachmentName.LastIndexOfChar('/') + 1);
            }

            // The SOAP body carries the list name, item id, attachment name and raw bytes, and it
            // is sent with SendSoapCall instead of the request call used by the query operations.
            this.BuildSoapRequest("AddAttachment", responsePath);
            this.SendNormalized("listName", listName.GetText());
            this.SendNormalized("listItemID", itemId);
            this.SendNormalized("fileName", attachmentName.GetText());
            this.WriteBytesTo("attachment", payload.GetPayload(), payload.GetLength());
            this.SendSoapCall(base.ListsServicePath.GetText(), true);
        }

        /// <summary>
        /// Appends a fresh, empty BatchMethodEntry to the pending methods that the next batch will
        /// send.
        /// </summary>
        public void EnsureFormCookies() {
            methods.Add(new BatchMethodEntry());
        }

        /// <summary>
        /// Fills a method entry in steps: AddMethodRow adds a field row, SetMethodCursor selects
        /// it, and SetMethodId and SetMethodValue write that row's field name and value. BuildBatch
        /// later reads these back row by row.
        /// </summary>
        public void AddMethodRow(int method, int row) {
            ((BatchMethodEntry)methods.U(method)).AddRow(row);
        }

        public void SetMethodCursor(int method, int position) {
            ((BatchMethodEntry)methods.U(method)).SetCursor(position);
        }

        public void SetMethodId(int method, string id) {
            ((BatchMethodEntry)methods.U(method)).SetId(id);
        }

        public void SetMethodValue(int method, string value) {
            ((BatchMethodEntry)methods.U(method)).SetValue(value);
        }

        public int GetMethodFieldCount(int method) {
            int result = ((BatchMethodEntry)methods.U(method)).GetFieldCount();

            return result;
        }

        public string GetMethodIdValue(int method) {
            string result = ((BatchMethodEntry)methods.U(method)).GetIdValue();

            return result;
        }

        public string GetMethodValueText(int method) {
            string result = ((BatchMethodEntry)methods.U(method)).GetValueText();

            return result;
        }

        public int GetMethodTotal() {
            int result = methods.U();

            return result;
        }

        public void BeginNew() {
            this.ResetToNew();
        }

        /// <summary>
        /// Sends the pending methods as one batch with the command New; BeginNew does the same.
        /// </summary>
        public void ResetToNew() {
            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildBatch("New");
        }

        /// <summary>
        /// Forwards unchanged to DeleteAttachment.
        /// </summary>
        public void CompareIgnoreCase(string itemId, string url) {
            this.DeleteAttachment(itemId, url);
        }

        /// <summary>
        /// Removes the attachment at url from the item. It posts through base.SendSoapRequest,
        /// because this class's own SendSoapRequest only stores a list name.
        /// </summary>
        public void DeleteAttachment(string itemId, string url) {
            TextBuilder3 responsePath = new TextBuilder3();

            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildSoapRequest("DeleteAttachment", responsePath);
            this.SendNormalized("listName", listName.GetText());
            this.SendNormalized("listItemID", itemId);
            this.SendNormalized("url", url);
            base.SendSoapRequest(base.ListsServicePath.GetText());
        }

        /// <summary>
        /// Sends the pending methods as a Delete batch.
        /// </summary>
        public void GetLastMessage() {
            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildBatch("Delete");
        }

        public void GetAttachments(string itemId) {
            TextBuilder3 responsePath = new TextBuilder3();

            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildSoapRequest("GetAttachmentCollection", responsePath);
            this.SendNormalized("listName", listName.GetText());
            this.SendNormalized("listItemID", itemId);
            this.SendRequestWithHeaders(base.ListsServicePath.GetText(), responsePath.GetText() + "/Attachments/*/");
        }

        /// <summary>
        /// The list name setting is not checked here, because the list comes from listId. The
        /// request is marked deferred before it is sent.
        /// </summary>
        public void GetVersions(string listId, string itemId, string fieldName) {
            TextBuilder3 responsePath = new TextBuilder3();

            base.ReloadCredentials();
            this.BuildSoapRequest("GetVersionCollection", responsePath);
            this.SendNormalized("strlistID", listId);
            this.SendNormalized("strlistItemID", itemId);
            this.SendNormalized("strFieldName", fieldName);
            this.SetDeferred(true);
            this.SendRequestWithHeaders(base.ListsServicePath.GetText(), responsePath.GetText() + "/Versions/*/");
        }

        public void GetListItems() {
            TextBuilder3 responsePath = new TextBuilder3();
            TextBuilder3 viewFields = new TextBuilder3();

            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildSoapRequest("GetListItems", responsePath);
            this.SendNormalized("listName", listName.GetText());
            this.SendNormalized("viewName", viewId.GetText());
            this.Execute("query", query.GetText());

            // A query with no paging position is a fresh query, so pending batch methods are
            // dropped; a paged continuation keeps them.
            bool skip = !(pagingPosition.GetLength() == 0);

            if (!skip) {
                methods.Clear();
            }

            // View fields are sent only when IncludeFieldsWithViewId is true or no ViewId is set.
            // For example, with ViewId set and the flag false, viewFields is sent empty.
            this.AppendViewFields(viewFields, useRawTagNames);
            this.Execute("viewFields", includeFieldsWithViewId ? viewFields.GetText() : (viewId.GetLength() > 0 ? "" : viewFields.GetText()));
            this.SendNormalized("rowLimit", rowLimit.GetText());

            TextBuilder3 options = new TextBuilder3();

            options.SetText("<QueryOptions>");

            // A raw QueryOptions setting replaces all the built options below: folder, recurrence,
            // paging, scope and DateInUtc are not added, and the paging position is not cleared.
            skip = queryOptions.GetLength() <= 0;

            if (!skip) {
                options.Append(queryOptions.GetText());
            } else {
                skip = this.subfolder.GetLength() <= 0;

                if (!skip) {
                    options.Append("<Folder>");
                    options.Append(this.subfolder.GetText());
                    options.Append("</Folder>");
                }

                skip = !expandRecurrence;

                if (!skip) {
                    options.Append("<ExpandRecurrence>TRUE</ExpandRecurrence>");
                }

                // The paging position is used once and then cleared, so the next call has no
                // paging position unless StringLength sets a new one.
                skip = pagingPosition.GetLength() <= 0;

                if (!skip) {
                    options.Append("<Paging ListItemCollectionPositionNext=\"");
                    options.AppendUnquoted(pagingPosition.GetText());
                    options.Append("\" />");
                    pagingPosition.Clear();
                }

                skip = scope.GetLength() <= 0;

                if (!skip) {
                    options.Append("<ViewAttributes Scope=\"");
                    options.Append(scope.GetText());
                    options.Append("\" />");
                }

                // DateInUtc is always written in the built branch. For example, Subfolder "Docs"
                // with ExpandRecurrence true and nothing else set builds
                // <QueryOptions><Folder>Docs</Folder><ExpandRecurrence>TRUE</ExpandRecurrence><DateInUtc>FALSE</DateInUtc></QueryOptions>.
                options.Append("<DateInUtc>");
                options.Append(dateInUtc ? "TRUE" : "FALSE");
                options.Append("</DateInUtc>");
            }

            options.Append("</QueryOptions>");
            this.Execute("queryOptions", options.GetText());
            this.SendNormalized("webID", "");
            this.SendRequestWithHeaders(base.ListsServicePath.GetText(), responsePath.GetText() + "/listitems/rs:data/*/");
        }

        /// <summary>
        /// This public ReloadCredentials sends an Update batch. The other operations call
        /// base.ReloadCredentials to refresh credentials without sending it.
        /// </summary>
        public void ReloadCredentials() {
            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildBatch("Update");
        }

        /// <summary>
        /// Sends the pending methods as a Move batch.
        /// </summary>
        public void EnsureOnlineCookies() {
            base.ReloadCredentials();
            this.ValidateListName();
            this.BuildBatch("Move");
        }

        /// <summary>
        /// A null remoteName throws NullReferenceException at the Length check, and an empty one
        /// throws coded error 908.
        /// </summary>
        public void UploadFile(string remoteName) {
            bool valid = !(remoteName.Length == 0);

            if (!valid) {
                throw new CodedException(908, "The remote filename you provided is invalid.");
            }

            // Resets the request and applies the stored user name and password before the cookie
            // steps. The base. prefix runs the base versions, not this class's same-named methods,
            // which add a batch entry or send a Move batch.
            this.ResetRequest();
            this.SetBufferSize(1);
            this.LoadSetting(this.GetUserName());
            this.ApplyPassword(this.GetPassword());
            base.EnsureFormCookies();
            base.EnsureOnlineCookies();

            // When a response body stream exists, it becomes the output stream; otherwise the
            // endpoint URL comes from the folder path. In both cases remoteName is applied to the
            // endpoint afterwards.
            valid = this.GetResponseBodyStream() == null;

            if (!valid) {
                this.SetOutputStream(this.GetResponseBodyStream());
            } else {
                this.SetEndpointUrl(this.GetFolderPath());
            }

            this.ApplyEndpoint(remoteName);
            this.SetHttpMethod(1);
        }

        /// <summary>
        /// Throws coded error 903 when no list name has been stored through SendSoapRequest, which
        /// stops the list operations before they build a request.
        /// </summary>
        private void ValidateListName() {
            bool hasName = !(listName.GetLength() == 0);

            if (!hasName) {
                throw new CodedException(903, "No ListName has been specified.");
            }
        }

        /// <summary>
        /// Turns the pending methods into one Batch XML document for UpdateListItems and sends it.
        /// continueonerror picks OnError="Continue" or "Return", a Subfolder adds RootFolder, and
        /// DateInUtc adds DateInUtc="True"; for example, defaults with Subfolder "Docs" open with
        /// &lt;Batch OnError="Continue" RootFolder="Docs"&gt;.
        /// </summary>
        private void BuildBatch(string command) {
            TextBuilder3 batch = new TextBuilder3();
            TextBuilder3 fieldName = new TextBuilder3();
            TextBuilder3 escapedName = new TextBuilder3();
            TextBuilder3 responsePath = new TextBuilder3();

            bool flag = !continueOnError;

            if (!flag) {
                batch.SetText("<Batch OnError=\"Continue\"");
            } else {
                batch.SetText("<Batch OnError=\"Return\"");
            }

            flag = this.subfolder.GetLength() <= 0;

            if (!flag) {
                batch.Append(" RootFolder=\"");
                batch.Append(this.subfolder.GetText());
                batch.Append("\"");
            }

            flag = !dateInUtc;

            if (!flag) {
                batch.Append(" DateInUtc=\"True\"");
            }

            batch.Append(">");

            for (int methodIndex = 0; methodIndex < methods.U(); methodIndex++) {
                batch.Append("<Method ID=\"");
                batch.AppendInt(methodIndex);
                batch.Append("");

                // With Moderate set, the word "Moderate" replaces the command for every method in
                // the batch.
                flag = !moderate;

                if (!flag) {
                    batch.Append("Moderate");
                } else {
                    batch.Append(command);
                }

                batch.Append("\">");

                BatchMethodEntry entry = (BatchMethodEntry)methods.q(methodIndex);

                // A row with empty name text becomes a Field element: the id is escaped into the
                // Name attribute, and the value is written with AppendUnquoted when EscapeXML is
                // true or with Append otherwise. A row with non-empty name text is appended as
                // that text alone.
                for (int fieldIndex = 0; fieldIndex < entry.GetFieldCount(); fieldIndex++) {
                    entry.SetCursor(fieldIndex);
                    flag = !(base.StringLength(entry.GetNameText()) == 0);

                    if (!flag) {
                        fieldName.SetText(entry.GetIdValue());
                        this.EscapeSpecialChars(fieldName, escapedName);
                        batch.Append("<Field Name=\"");
                        batch.Append(escapedName.GetText());
                        batch.Append("\">");

                        flag = !escapeXml;

                        if (!flag) {
                            batch.AppendUnquoted(entry.GetValueText());
                        } else {
                            batch.Append(entry.GetValueText());
                        }

                        batch.Append("</Field>");
                    } else {
                        batch.Append(entry.GetNameText());
                    }
                }

                batch.Append("</Method>");
            }

            batch.Append("</Batch>");
            this.BuildSoapRequest("UpdateListItems", responsePath);
            this.SendNormalized("listName", listName.GetText());
            this.Execute("updates", batch.GetText());
            // The read-path argument joins three alternative result paths with semicolons.
            this.SendRequestWithHeaders(base.ListsServicePath.GetText(), responsePath.GetText() + "/Results/Result/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/;/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/");
        }

        /// <summary>
        /// Sends nothing; it only stores the list name that the list operations send and
        /// ValidateListName checks.
        /// </summary>
        public void SendSoapRequest(string name) {
            listName.SetText(name);
        }

        /// <summary>
        /// Stores the paging position that the next GetListItems sends once and then clears.
        /// </summary>
        public void StringLength(string position) {
            pagingPosition.SetText(position);
        }

        public void SetQuery(string text) {
            query.SetText(text);
        }

        /// <summary>
        /// Wraps the option text in a KeyValueSetting and routes it through ReadConfigValue, so the
        /// same call can query or assign a setting.
        /// </summary>
        public string ReadOption(string option) {
            string result = this.ReadConfigValue(new KeyValueSetting(option));

            return result;
        }

        /// <summary>
        /// For each key handled here, a bare setting returns the current value (booleans as "True"
        /// or "False" via Convert.ToString), and any other setting stores its value and returns "".
        /// Keys not handled here go to the base class.
        /// </summary>
        protected internal override string ReadConfigValue(KeyValueSetting setting) {
            if (setting.KeyEquals("RowLimit")) {
                if (setting.IsBare()) {
                    return this.rowLimit.GetText();
                }

                this.rowLimit.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("RawEntry")) {
                if (setting.IsBare()) {
                    return this.rawEntry.GetText();
                }

                this.rawEntry.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("Subfolder")) {
                if (setting.IsBare()) {
                    return this.subfolder.GetText();
                }

                this.subfolder.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("ExpandRecurrence")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(expandRecurrence);
                }

                this.expandRecurrence = setting.ValueAsBool();
            } else if (setting.KeyEquals("IncludeUnspecifiedFields")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(this.includeUnspecifiedFields);
                }

                this.includeUnspecifiedFields = setting.ValueAsBool();
            } else if (setting.KeyEquals("Scope")) {
                if (setting.IsBare()) {
                    return this.scope.GetText();
                }

                this.scope.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("QueryOptions")) {
                if (setting.IsBare()) {
                    return this.queryOptions.GetText();
                }

                this.queryOptions.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("ViewId")) {
                if (setting.IsBare()) {
                    return this.viewId.GetText();
                }

                this.viewId.SetText(setting.GetRawValue());
            } else if (setting.KeyEquals("ReturnItems")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(this.returnItems);
                }

                this.returnItems = setting.ValueAsBool();
            } else if (setting.KeyEquals("Moderate")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(this.moderate);
                }

                this.moderate = setting.ValueAsBool();
            } else if (setting.KeyEquals("IncludeFieldsWithViewId")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(this.includeFieldsWithViewId);
                }

                this.includeFieldsWithViewId = setting.ValueAsBool();
            } else if (setting.KeyEquals("continueonerror")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(continueOnError);
                }

                continueOnError = setting.ValueAsBool();
            } else if (setting.KeyEquals("EscapeXML")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(escapeXml);
                }

                escapeXml = setting.ValueAsBool();
            } else if (setting.KeyEquals("UseRawTagNames")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(useRawTagNames);
                }

                useRawTagNames = setting.ValueAsBool();
            } else if (setting.KeyEquals("AllowLocalFile")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(this.allowLocalFile);
                }

                this.allowLocalFile = setting.ValueAsBool();
            } else if (setting.KeyEquals("DateInUtc")) {
                if (setting.IsBare()) {
                    return System.Convert.ToString(dateInUtc);
                }

                this.dateInUtc = setting.ValueAsBool();
            } else {
                return base.ReadConfigValue(setting);
            }

            return "";
        }
    }
}
