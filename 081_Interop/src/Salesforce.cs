/*
 * Builds a SOAP envelope for a Salesforce call, sends it, and turns the streamed XML response into
 * rows of column values. Two operation classes check their inputs and pass update or upsert work
 * to their base class. A caller sets up SalesforceSoapClient with Reset, SetEndpoint and the Add
 * and Set methods, then calls Initialize and ExecuteService. BuildEnvelope assembles the request
 * from the queued header, body, nested and raw pieces. During parsing, OnRecordStart,
 * AppendResponseText and OnElementEnd share the xpath path, the element stack and the current-row
 * fields to map each element under the endpoint path to a column index. PublishResults then writes
 * every collected row to the context, with column names remapped through the alias mapping.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace Interop {
    /// <summary>
    /// Holds the configuration for one request and the parse state for one response, all in fields.
    /// Reset has to run before a request because recordTypeNames, elementStack, nestedRows and
    /// nextColumnIndex only get working values there.
    /// </summary>
    class SalesforceSoapClient : SoapWriterBase, ISoapWriter {
        #region Properties
        /// <summary>
        /// When true, OnRecordStart and OnElementEnd track element types on elementStack and name
        /// columns as Type.field instead of by their path below the endpoint.
        /// </summary>
        private bool collectingRows = false;

        /// <summary>
        /// Lower-cased element names that mark related records; it stays null until Reset, so
        /// SetRecordTypeNames cannot be used before Reset.
        /// </summary>
        private NameSet<string> recordTypeNames;

        private IConnectorContext context = null;

        /// <summary>
        /// Path of the record element, compared for equality with the path built in xpath;
        /// Initialize shortens a value ending in '/' so the two can match.
        /// </summary>
        private string endpoint = null;

        /// <summary>
        /// Raw response text, filled only when the response is not parsed.
        /// </summary>
        private string responseBody = "";

        /// <summary>
        /// Last binary payload passed to OnBinaryValue.
        /// </summary>
        private byte[] responseBytes = null;

        /// <summary>
        /// Messages added through AddErrorMessage; Initialize(true) replaces the list, so a list
        /// obtained earlier from GetErrorMessages no longer receives new entries.
        /// </summary>
        private ObjectList errorMessages = new ObjectList();

        /// <summary>
        /// Markup placed inside the SOAP header; when it is empty the header element is left out of
        /// the envelope.
        /// </summary>
        private string headerXml = null;

        private string rawBody = null;

        private string methodNamespace = null;

        private string authToken = null;

        private string responseSchema = null;

        private string methodName = null;

        /// <summary>
        /// Strings written verbatim inside the method element, after the body and header fields.
        /// </summary>
        private ObjectList rawElements = new ObjectList();

        /// <summary>
        /// Single-entry maps of element name to value, written inside the method element after the
        /// nested openings.
        /// </summary>
        private ObjectList headerFields = new ObjectList();

        /// <summary>
        /// Single-entry maps of element name to value, written first inside the method element.
        /// </summary>
        private ObjectList bodyFields = new ObjectList();

        /// <summary>
        /// Single-entry maps of element name to attribute text; each entry opens an element around
        /// the header fields and raw elements and is closed after them.
        /// </summary>
        private ObjectList nestedFields = new ObjectList();

        /// <summary>
        /// Namespace declarations for the envelope element, keyed by prefix; AddNamespace uses the
        /// empty prefix.
        /// </summary>
        private KeyValueMap namespaces = new KeyValueMap();

        /// <summary>
        /// Extra HTTP headers for the next request only; ExecuteService clears them after copying
        /// them onto the request.
        /// </summary>
        private KeyValueMap httpHeaders = new KeyValueMap();

        /// <summary>
        /// Created in Initialize(true) with this object passed twice; PushElementInfo reads the
        /// attributes of the current element from it.
        /// </summary>
        private SoapResponseReader responseReader = null;

        private KeyValueMap options = null;

        /// <summary>
        /// Path of the open response elements: OnRecordStart adds "/" plus the local name and
        /// OnElementEnd removes that part again.
        /// </summary>
        private XPathBuilder xpath = new XPathBuilder();

        /// <summary>
        /// Row for the record element that is open now; it is null outside a record, and that is
        /// what lets done, queryLocator and size be captured as top-level values.
        /// </summary>
        private ObjectList currentRow = null;

        /// <summary>
        /// Row for the related record inside a records element while inNestedRecords is set.
        /// </summary>
        private ObjectList nestedRow = null;

        /// <summary>
        /// Column name for the open element, or null when its text should not become a value.
        /// </summary>
        private string currentColumn = null;

        /// <summary>
        /// Text gathered for the open element; AppendResponseText adds text only while this is
        /// non-null, which OnRecordStart sets to empty and OnElementEnd resets to null.
        /// </summary>
        private string currentText = null;

        /// <summary>
        /// Maps a column name to its index and is shared by all rows, so a column keeps its
        /// position in every row; PublishResults remaps these keys with the aliases.
        /// </summary>
        private KeyValueMap columnIndexes = new KeyValueMap();

        /// <summary>
        /// Next index to hand out; Reset sets it to 0, so without Reset the first column would get
        /// index -1.
        /// </summary>
        private int nextColumnIndex = -1;

        /// <summary>
        /// Name and type name of each open typed element in collecting mode, so the closing element
        /// can be matched and child columns can be prefixed with the type.
        /// </summary>
        private ElementStack elementStack = null;

        /// <summary>
        /// Finished related-record rows of the current record, merged with the record's own values
        /// when it closes.
        /// </summary>
        private ObjectList nestedRows = null;

        /// <summary>
        /// Finished output rows, each an ObjectList indexed through columnIndexes.
        /// </summary>
        private ObjectList rows = null;

        /// <summary>
        /// Text of a top-level size element, captured only outside a record.
        /// </summary>
        private string sizeValue = null;

        /// <summary>
        /// Text of a top-level done element, captured only outside a record.
        /// </summary>
        private string doneValue = null;

        /// <summary>
        /// Text of the top-level queryLocator; once set, it is written into each record that closes
        /// afterwards as column rows@next.
        /// </summary>
        private string queryLocator = null;

        /// <summary>
        /// Error caught inside a parsing callback, kept so ExecuteService can throw it after the
        /// request returns.
        /// </summary>
        private DecodeException pendingError = null;

        private ResponseDecoder decoder = null;

        /// <summary>
        /// Set while inside a related record whose element had no usable type attribute; values
        /// then go to nestedRow instead of currentRow.
        /// </summary>
        private bool inNestedRecords = false;

        /// <summary>
        /// Set by Initialize; decides whether the response is streamed to this object or kept whole
        /// in responseBody.
        /// </summary>
        private bool parseResponse = false;

        /// <summary>
        /// When true, a finished record without related rows is not added to rows.
        /// </summary>
        private bool aggregateMode = false;

        /// <summary>
        /// Together with collectingRows, drops a finished record that had no typed sub-record.
        /// </summary>
        private bool skipMode = false;

        /// <summary>
        /// Set when a record-type element with a prefixed type attribute is seen in the current
        /// record; cleared at each record end.
        /// </summary>
        private bool hasSubRecord = false;
        #endregion
        #region Methods
        public SalesforceSoapClient(IConnectorContext connectorContext) {
            context = connectorContext;
        }

        /// <summary>
        /// Clears the request pieces and the parse state so one client can serve several calls;
        /// endpoint, httpHeaders and the collecting, aggregate and skip flags are not touched and
        /// keep their values.
        /// </summary>
        public void Reset() {
            SetAuthToken("");
            this.SetHeaderXml("");
            SetMethodName("");
            SetMethodNamespace("");
            headerFields = new ObjectList();
            bodyFields = new ObjectList();
            this.rawElements = new ObjectList();
            this.nestedFields = new ObjectList();
            SetResponseSchema("");
            responseBody = "";
            namespaces = new KeyValueMap();
            options = new KeyValueMap();
            parseResponse = false;
            this.recordTypeNames = new NameSet<string>();
            queryLocator = null;
            xpath = new XPathBuilder();
            currentRow = null;
            nestedRow = null;
            currentColumn = null;
            this.currentText = null;
            elementStack = new ElementStack();
            nextColumnIndex = 0;
            nestedRows = new ObjectList();
            rows = new ObjectList();
        }

        /// <summary>
        /// Produces the request XML: the envelope with its namespace declarations, an optional
        /// header, then the body. A non-empty raw body replaces everything generated from
        /// methodName and the field lists.
        /// </summary>
        string BuildEnvelope() {
            XPathBuilder envelope = new XPathBuilder();

            envelope.oC("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            envelope.oC("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");
            ItemCursor prefixes = namespaces.l();
            // One declaration per namespace entry; the empty prefix stored by AddNamespace gets no
            // ':prefix' part.
            while (prefixes.yb()) {
                string prefix = (string)prefixes.yV();
                envelope.oC("");
                if (!ConnectorUtil.HY(prefix)) {
                    envelope.oC(":");
                    envelope.oC(prefix);
                }
                envelope.oC("=\"");
                envelope.oC((string)namespaces.a(prefix));
                envelope.oC("\"");
            }
            envelope.oC(">");
            if (!ConnectorUtil.HY(headerXml)) {
                envelope.oC("<SOAP-ENV:Header>");
                envelope.oC(headerXml);
                envelope.oC("</SOAP-ENV:Header>");
            }
            envelope.oC("<SOAP-ENV:Body>");
            // A non-empty raw body is written as it stands and the method element is skipped
            // entirely.
            if (!ConnectorUtil.HY(GetRawBody())) {
                envelope.oC(GetRawBody());
            } else {
                ItemCursor items;
                KeyValueMap field;
                ItemCursor keys;
                string name;
                string value;
                string attributes;

                // Inside the method element the order is: body fields, nested openings, header
                // fields, raw elements, nested closings in list order, then the method closing
                // tag.
                envelope.oC("<");
                envelope.oC(methodName);
                envelope.oC("");
                envelope.oC(methodNamespace);
                envelope.oC("\">");
                items = bodyFields.w();
                while (items.yb()) {
                    field = (KeyValueMap)items.yV();
                    keys = field.l();
                    // Each field map was filled with one entry by AddHeader, AddBodyField or
                    // AddNestedField, so only its first key is read.
                    name = (string)keys.yV();
                    value = (string)field.a(name);
                    // A null or empty value produces no element at all, so that field is left out
                    // rather than sent empty.
                    if (value != null && !value.Equals("")) {
                        envelope.oC("<");
                        envelope.oC(name);
                        envelope.oC(">");
                        envelope.oC(ConnectorUtil.HT(value));
                        envelope.oC("</");
                        envelope.oC(name);
                        envelope.oC(">");
                    }
                }
                items = this.nestedFields.w();
                while (items.yb()) {
                    field = (KeyValueMap)items.yV();
                    keys = field.l();
                    name = (string)keys.yV();
                    attributes = (string)field.a(name);
                    envelope.oC("<");
                    envelope.oC(name);
                    // Attribute text, when present, follows the element name after a space.
                    if (!ConnectorUtil.HY(attributes)) {
                        envelope.oC(" ");
                        envelope.oC(attributes);
                    }
                    envelope.oC(">");
                }
                items = headerFields.w();
                while (items.yb()) {
                    field = (KeyValueMap)items.yV();
                    keys = field.l();
                    name = (string)keys.yV();
                    value = (string)field.a(name);
                    if (value != null && !value.Equals("")) {
                        envelope.oC("<");
                        envelope.oC(name);
                        envelope.oC(">");
                        envelope.oC(ConnectorUtil.HT(value));
                        envelope.oC("</");
                        envelope.oC(name);
                        envelope.oC(">");
                    }
                }
                items = this.rawElements.w();
                while (items.yb()) {
                    envelope.oC((string)items.yV());
                }
                // This second pass over the same list closes the elements the first pass opened.
                items = this.nestedFields.w();
                while (items.yb()) {
                    field = (KeyValueMap)items.yV();
                    keys = field.l();
                    name = (string)keys.yV();
                    envelope.oC("</");
                    envelope.oC(name);
                    envelope.oC(">");
                }
                envelope.oC("</");
                envelope.oC(methodName);
                envelope.oC(">");
            }
            envelope.oC("</SOAP-ENV:Body>");
            envelope.oC("</SOAP-ENV:Envelope>");
            string result = envelope.ToString();
            return result;
        }

        /// <summary>
        /// When parse is true, call this after SetEndpoint, because endpoint is read here. It
        /// creates the reader, shortens an endpoint that ends in '/' so it can equal the path in
        /// xpath, and starts with fresh error, row and decoder state. When parse is false, none of
        /// this runs and the response is kept as text.
        /// </summary>
        public void Initialize(bool parse) {
            parseResponse = parse;
            if (parse) {
                responseReader = new SoapResponseReader(this, this);
                responseReader.T(false);
                responseReader.Q(false);
                responseReader.D(false);
                ((IParserSink)responseReader).i("CheckPendingException=false");
                if (this.endpoint.EndsWith("/")) {
                    int length = this.endpoint.Length;
                    this.endpoint = StringHelper.w(this.endpoint, 0, length - 1);
                }
                errorMessages = new ObjectList();
                rows = new ObjectList();
                decoder = new ResponseDecoder();
            }
        }

        /// <summary>
        /// Runs the call with a null target.
        /// </summary>
        public void Execute() {
            ExecuteService(null);
        }

        /// <summary>
        /// Sends the envelope and either streams the response into the parsing callbacks or keeps
        /// it as text. Afterwards it turns a half-finished parse, a SOAP fault or a stored callback
        /// error into an exception.
        /// </summary>
        public void ExecuteService(string target) {
            SoapRequest request; ItemCursor names; string name; string value; SoapResponseReader faultReader;
            if (context == null) {
                throw SoapFaultFactory.Y("SoapException", "Internal MelmeTro error: ctx is null in call to ExecSoapService");
            }
            request = new SoapRequest(context.Ur(), target);
            try {
                // Extra headers are copied onto the request first and then cleared, so they apply
                // to this one call only.
                names = httpHeaders.l();
                while (names.yb()) {
                    name = (string)names.yV();
                    value = (string)httpHeaders.a(name);
                    request.Q(name, value);
                }
                httpHeaders.Clear();
                // SOAPAction is methodNamespace + "/" + methodName; for example, namespace urn:x
                // with method query gives urn:x/query.
                request.Q("SOAPAction", methodNamespace + "/" + methodName);
                request.S("text/xml; charset=utf-8");
                request.m(BuildEnvelope());
                request.Q("FireProxyTransfer=False");
                try {
                    // In parsing mode the response reaches this object through OnChunk instead of
                    // being kept as text.
                    if (parseResponse) {
                        request.D((SoapWriterBase)this);
                    }
                    request.Y(GetResponseSchema());
                    // A parse that closed every element it opened leaves nothing in xpath; a
                    // non-zero result here means the response ended inside an element.
                    if (xpath.D() != 0) {
                        throw SoapFaultFactory.Y("SoapException", ConnectorUtil.xB("The response received from Salesforce was invalid. XPath: {0}", new string[] { xpath.ToString() }));
                    }
                } catch (ConnectorException error) {
                    // When the caught exception carries a non-empty value from k(), the response
                    // is parsed again for the SOAP faultstring, and that text becomes the message;
                    // if this second parse throws, the original value is used instead. With an
                    // empty value the catch falls through and the call continues below.
                    if (!ConnectorUtil.HY(error.k())) {
                        faultReader = new SoapResponseReader(null, this);
                        faultReader.T(true);
                        faultReader.Q(true);
                        try {
                            faultReader.P(request.l());
                            faultReader.oo("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
                        } catch (System.Exception) {
                            throw new ConnectorException(error.k());
                        }
                        throw new ConnectorException(faultReader.hh());
                    }
                }
                // Outside parsing mode the raw response is stored for GetResponseBody.
                if (!parseResponse) {
                    responseBody = request.l();
                }
                if (pendingError != null) {
                    // If we had an error thrown while parsing, rethrow.
                    throw pendingError;
                }
            } finally {
                if (!request.O()) request.D();
            }
        }

        /// <summary>
        /// Writes one query result per parsed row, in row order, and every result gets the same
        /// alias map built from the aliasmapping input.
        /// </summary>
        public void PublishResults(IConnectorContext input) {
            KeyValueMap aliases = ParseAliasMapping(input.Uf("aliasmapping"));
            for (int index = 0; index < rows.e(); index++) {
                IQueryResult result = context.UX();
                ((IQueryResultWriter)result).yp(true);
                ((IQueryResultWriter)result).yZ((ObjectList)rows.J(index));
                ((IQueryResultWriter)result).yL(aliases);
                context.UI();
            }
        }

        /// <summary>
        /// The ';' and '=' separators give mapping text such as account.name=AcctName;id=RecordId.
        /// An empty mapping leaves the aliases empty, so every column key ends up simply
        /// lower-cased.
        /// </summary>
        public KeyValueMap ParseAliasMapping(string mapping) {
            KeyValueMap aliases = new KeyValueMap();
            if (!ConnectorUtil.HY(mapping)) {
                var pairs = ConnectorUtil.D(mapping, true, ";");
                foreach (string pair in pairs) {
                    string[] parts = ConnectorUtil.D(pair, true, "=");
                    aliases.u(parts[0], parts[1]);
                }
            }
            KeyValueMap result = RemapAliasKeys(columnIndexes, aliases);
            return result;
        }

        public void AddHeader(string name, string value) {
            KeyValueMap field = new KeyValueMap();
            field.u(name, value);
            headerFields.Add((object)field);
        }

        public void AddBodyField(string name, string value) {
            KeyValueMap field = new KeyValueMap();
            field.u(name, value);
            bodyFields.Add((object)field);
        }

        public void AddRawElement(string element) {
            this.rawElements.Add((object)element);
        }

        public void AddNestedField(string name, string attributes) {
            KeyValueMap field = new KeyValueMap();
            field.u(name, attributes);
            this.nestedFields.Add((object)field);
        }

        public void AddNamespace(string uri) {
            namespaces.u("", uri);
        }

        public void SetEndpoint(string value) {
            this.endpoint = value;
        }

        public string GetResponseBody() {
            string value = responseBody; return value;
        }

        public string GetHeaderXml() {
            string value = headerXml; return value;
        }

        public void SetHeaderXml(string value) {
            headerXml = value;
        }

        public string GetRawBody() {
            string value = rawBody; return value;
        }

        public void SetMethodName(string value) {
            methodName = value;
        }

        public void SetMethodNamespace(string value) {
            methodNamespace = value;
        }

        public void SetAuthToken(string value) {
            authToken = value;
        }

        public string GetResponseSchema() {
            string value = responseSchema; return value;
        }

        public void SetResponseSchema(string value) {
            responseSchema = value;
        }

        public ObjectList GetErrorMessages() {
            ObjectList value = errorMessages; return value;
        }

        public byte[] GetResponseBytes() {
            byte[] value = responseBytes; return value;
        }

        /// <summary>
        /// Builds a new map with the same values (column indexes) under alias keys. A null columns
        /// map gives null, and keys that are not strings are copied unchanged.
        /// </summary>
        KeyValueMap RemapAliasKeys(KeyValueMap columns, KeyValueMap aliases) {
            KeyValueMap result;
            if (columns == null) {
                result = null;
            } else {
                result = new KeyValueMap();
                ItemCursor keys = ConnectorUtil.gH(columns);
                while (keys.yb()) {
                    object key = keys.yV();
                    object value = columns.a(key);
                    if (key is string) {
                        string lowered = ((string)key).ToLower();
                        string alias = "";
                        // The lookup uses the lower-cased column name, so a mapping key matches
                        // only when it is written in lower case. For example, column Account.Name
                        // with account.name=AcctName becomes AcctName, while Account.Name=AcctName
                        // leaves the key as account.name.
                        if (aliases.ContainsKey((object)lowered)) {
                            alias = string.Concat(aliases.a(lowered));
                        } else {
                            alias = lowered;
                        }
                        result.u(alias, value);
                    } else {
                        result.u(key, value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pads the row with nulls until index is valid, then stores the value. For example, a row
        /// of 1 item and index 3 gets 3 nulls, reaching a count of 4, and then slot 3 is set.
        /// </summary>
        void SetValueAt(ObjectList row, object value, int index) {
            int count = row.e();
            while (count <= index) {
                row.Add((object)null);
                count++;
            }
            row.k(value, index);
        }

        /// <summary>
        /// Gives each new column the next index the first time any row sees it. For example, if row
        /// one has Id then Name (Id=0, Name=1) and row two has only Name, row two becomes [null,
        /// value].
        /// </summary>
        void SetColumnValue(ObjectList row, string column, string value) {
            object existing = columnIndexes.a(column);
            int index;
            if (existing == null) {
                index = nextColumnIndex++;
                columnIndexes.u(column, (object)index);
            } else {
                index = (int)existing;
            }
            SetValueAt(row, (object)value, index);
        }

        /// <summary>
        /// Ignored, like the other empty callbacks; rows are built only from element starts,
        /// element ends, text and chunks.
        /// </summary>
        public void OnIndexedAttribute(int index, string value) {
        }

        public void OnNamedIndexed(string name, int index, string value) {
        }

        public void OnIndexedElement(int index, string value) {
        }

        public void OnArrayStart(int count) {
        }

        public void OnIndexedString(int index, string value) {
        }

        public void OnNamedString(string name, string value) {
        }

        public void OnNamedBooleanArray(string name, bool[] values) {
        }

        /// <summary>
        /// Only the last payload is kept; each call replaces the previous one.
        /// </summary>
        public void OnBinaryValue(byte[] data, string name, string type, string encoding, bool[] flags) {
            responseBytes = data;
        }

        public void AddErrorMessage(string message) {
            errorMessages.Add((object)message);
        }

        public void OnNamedValue(string name, string value, string type, string prefix, string uri, bool isNull) {
        }

        public void OnArrayEnd(int count) {
        }

        public void OnNamedIndexedValue(string name, int index, string value) {
        }

        /// <summary>
        /// Only chunks of kind 1 are decoded and fed to the reader, and only once Initialize(true)
        /// has created it. A decode failure is stored rather than thrown, and ExecuteService throws
        /// it after the request returns.
        /// </summary>
        public void OnChunk(int kind, long offset, int length, byte[] data) {
            if (kind == 1 && responseReader != null) {
                try {
                    decoder.R(data);
                    responseReader.P(decoder.m());
                }
                catch (DecodeException error) {
                    pendingError = error;
                }
            }
        }

        /// <summary>
        /// Text is added only between an element start and its end, when currentText is non-null. A
        /// failure empties the text and stores an error for ExecuteService to throw.
        /// </summary>
        public void AppendResponseText(string text) {
            try
            {
                if (this.currentText != null) {
                    this.currentText += ConnectorUtil.Hb(text);
                }
            } catch (System.Exception) {
                this.currentText = "";
                pendingError = SoapFaultFactory.Y("soap", "Unable to process SOAP response, conversion from byte to string failed.");
            }
        }

        public void OnTextEnd(string text) {
        }

        /// <summary>
        /// Closes an element: it finishes the row at the endpoint path, pops typed elements, stores
        /// the gathered text as a top-level value or a column value, and removes the name from the
        /// path.
        /// </summary>
        public void OnElementEnd(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
            name = StripPrefix(name);
            string path = xpath.ToString();
            // The record element itself is closing, so its row is complete.
            if (path.Equals(this.endpoint)) {
                // A queryLocator seen earlier is added to the row as column rows@next.
                if (queryLocator != null && currentRow != null) {
                    SetColumnValue(this.currentRow, "rows@next", queryLocator);
                }
                if (nestedRows.e() > 0) {
                    // If there were any entries within tables, insert the new value into all of the internal records
                    for (int rowIndex = 0; rowIndex < nestedRows.e(); rowIndex++) {
                        // Each related row gets the parent's non-null values at the parent's
                        // indexes, so one output row is produced per related record. For example,
                        // parent [Id, null] and related [null, Name] give [Id, Name].
                        ObjectList nested = (ObjectList)nestedRows.Y(rowIndex);
                        if (currentRow != null) {
                            for (int column = 0; column < currentRow.e(); column++) {
                                object value = currentRow.Y(column);
                                if (value != null) {
                                    SetValueAt(nested, value, column);
                                }
                            }
                        }
                        rows.Add((object)nested);
                    }
                    nestedRows = new ObjectList();
                } else {
                    // Plain case: with no related rows the record becomes one row, unless
                    // aggregateMode is set or skip rules drop a record without a typed sub-record.
                    if (currentRow != null && !aggregateMode) {
                        if (!(collectingRows && !hasSubRecord && skipMode)) {
                            rows.Add((object)currentRow);
                        }
                    }
                }
                currentRow = null;
                hasSubRecord = false;
                // Pops the element that OnRecordStart pushed for the record.
                if (collectingRows) {
                    elementStack.B();
                }
            }
            if (collectingRows) {
                ElementInfo top = (elementStack.h() == 0) ? null : (ElementInfo)elementStack.P();

                // Is the top of the stack equal to this node?
                if (top != null && top.V.Equals(name)) {
                    // Pop the item off of the stack because we're closing it.
                    elementStack.B();

                    // If it's a records object, we know it's the end to the records node.
                    if (top.V.Equals("records") && this.inNestedRecords) {
                        nestedRows.Add((object)this.nestedRow);
                        this.nestedRow = null;
                    }

                } else {
                    // A record-type element that does not match the top of the stack ends the
                    // related-record section.
                    if (this.recordTypeNames.Contains((object)name.ToLower()))
                        this.inNestedRecords = false;
                }


            }
            // done, queryLocator and size are taken as top-level values only outside a record and
            // only when the path check for result/... passes; any other text goes to the current
            // column.
            if (name.Equals("done") && currentRow == null && xpath.c("result/done") != -1) {
                doneValue = this.currentText;
            } else {
                if (name.Equals("queryLocator") && currentRow == null && xpath.c("result/queryLocator") != -1) {
                    this.queryLocator = this.currentText;
                } else {
                    // This is to look for the "size" attribute that is not an
                    // object (and all objects declare themselves inside a result
                    // tag, eg. result/size)
                    if (name.Equals("size") && currentRow == null && xpath.c("result/size") != -1) {
                        sizeValue = this.currentText;
                    } else {
                        // If we're not parsing at the root node and we're parsing a node in the root node, then we should discover columns
                        if (currentRow != null && currentColumn != null && this.currentText != null) {
                            // if it's flagged as true, just get the first item on the stack. Otherwise, the first item is the records at the root node.
                            ObjectList target = (this.inNestedRecords) ? this.nestedRow : currentRow;
                            // target is null when in related-record mode outside a records
                            // element, and the text is then dropped.
                            if (target != null) {
                                SetColumnValue(target, currentColumn, this.currentText);
                            }
                        }
                    }
                }
            }
            // The amount removed is the name plus its slash, matching what OnRecordStart added.
            // For example, closing records in /r/records removes 8 of 10 characters and leaves /r.
            // Both methods strip the prefix first, so the lengths agree.
            int length = xpath.D() - (name.Length + 1);
            xpath.D(length);
            // Clearing both means text arriving after this close is not added to any column.
            this.currentText = null; currentColumn = null;
        }

        /// <summary>
        /// The first colon splits the prefix from the local name; a name without a colon comes back
        /// unchanged.
        /// </summary>
        private string StripPrefix(string name) {
            string localName = name; int colon = name.IndexOf(":");
            if (colon != -1)  {
                localName = StringHelper.B(name, colon + 1);
            }
            return localName;
        }

        public void OnNameTag(string name) {
        }

        public void OnArrayValue(string name, string[] values) {
        }

        public void OnTagOpen(string name) {
        }

        public void OnTagClose(string name) {
        }

        public void OnMarker(string name) {
        }

        public void OnPair(string name, string value) {
        }

        /// <summary>
        /// Opens an element: it extends the path, starts a row at the endpoint path, and works out
        /// which column, if any, the element's text will fill.
        /// </summary>
        public void OnRecordStart(string namespaceUri, string name, string qualifiedName, bool isEmpty) {
            name = StripPrefix(name);
            xpath.oC("/" + name);
            string path = xpath.ToString();
            // The record element itself is opening, so a new row starts.
            if (path.Equals(this.endpoint))  {
                currentRow = new ObjectList();
                if (collectingRows) {
                    // If we're in the response, we have two choices here: it could be a record field or a subrecord field.
                    this.PushElementInfo(name);
                }
            }
            // Columns exist only for elements that sit deeper than the endpoint path while a row
            // is open. For example, endpoint /r/records with path /r/records/Name gives column
            // Name.
            if (!(xpath.c(this.endpoint) == -1 || xpath.D() <= this.endpoint.Length || currentRow == null))  {
                currentColumn = StringHelper.J(xpath, this.endpoint.Length + 1); // The plus one cuts off the trailing slash.
                // In collecting mode every branch below replaces the path-based column name.
                if (collectingRows)  {

                    // The element is a related-record name from SetRecordTypeNames.
                    if (this.recordTypeNames.Contains((object)name.ToLower())) { // Is it in our list?
                        ElementInfo info = this.PushElementInfo(name);
                        // We don't track CRUD objects, only columns, so track which columns we should follow.
                        if (info == null) {
                            // With no prefixed type attribute nothing was pushed, so following
                            // values go to related rows.
                            this.inNestedRecords = true;
                        } else {
                            hasSubRecord = true;
                        }
                        currentColumn = null; // We don't want to include these columns when discovering normal columns.
                    } else {
                        // If the previous node was a nested conjoined entity, we care if we've hit the records node
                        if (this.inNestedRecords) {
                            // A records element inside a related section starts a new related row
                            // and supplies no column itself.
                            if (name.Equals("records")) {
                                currentColumn = null; 
                                this.PushElementInfo(name); // This is a CRUD object, so clear the columns.
                                nestedRow = new ObjectList();
                            } else {
                                // We're in a custom conjoined object that has other conjoined objects.
                                ElementInfo parent = (ElementInfo)elementStack.P();
                                // Prefixes the name with the type of the element on top of the
                                // stack.
                                currentColumn = parent.Y + "." + name; // Record the record that we're related to.
                            }
                        } else {
                            ElementInfo parent = (ElementInfo)elementStack.P();
                            // Aggregate results keep the bare field name; other parents give
                            // Type.field. For example, parent type Account and element Name give
                            // Account.Name.
                            if (parent.Y.ToLower().Equals("aggregateresult")) {
                                currentColumn = name;
                            } else {
                                currentColumn = parent.Y + "." + name;
                            }
                        }
                    }                    
                }
            } else {
                currentColumn = null;
            }
            // An empty string, not null, so AppendResponseText starts gathering text for this
            // element.
            currentText = "";
        }

        /// <summary>
        /// Pushes the element's name and type and returns that entry, or returns null and pushes
        /// nothing when no prefixed type is found.
        /// </summary>
        ElementInfo PushElementInfo(string name) {
            ElementInfo info;
            /* The fields "owner", "who", and "what" are declared with an Any type,
             * so their own name is used as their type. */
            if (name.ToLower().Equals("owner") || name.ToLower().Equals("who") || name.ToLower().Equals("what")) {
                info = new ElementInfo();
                info.V = name; info.Y = name;
                elementStack.c(info);
                return info;
            }
            string attributeName = null;
            string typeName = null;
            ObjectList attributes = (ObjectList)responseReader.R();
            // Stops at the first type attribute whose value has a prefix and uses the part after
            // the colon; for example, sf:Account gives Account.
            for (int index = 0; index < attributes.e(); index++) {
                attributeName = ((AttributeInfo)attributes.J(index)).Y();
                if (attributeName.Equals("type")) {
                    typeName = ((AttributeInfo)attributes.J(index)).O();
                }
                if (typeName != null)  {
                    int colon = typeName.IndexOf(":");
                    if (colon != -1)  {
                        info = new ElementInfo();
                        info.V = name; info.Y = StringHelper.B(typeName, colon + 1);
                        elementStack.c(info);
                        return info;
                    }
                }
            }
            return (ElementInfo)null;
        }

        public void OnAttributeValue(string name, string value) {
        }

        public void SetCollectingRows(bool value) {
            collectingRows = value;
        }

        /// <summary>
        /// Names are lower-cased so they match the name.ToLower() checks in OnRecordStart and
        /// OnElementEnd; this needs Reset first, because recordTypeNames is null until then.
        /// </summary>
        public void SetRecordTypeNames(string list) {
            string[] names = ConnectorUtil.D(list, true, ",");
            foreach (string typeName in names)
            {
                this.recordTypeNames.Add((object)typeName.ToLower());
            }
        }

        public void SetAggregateMode(bool value) {
            aggregateMode = value;
        }

        public void SetSkipMode(bool value) {
            skipMode = value;
        }
        #endregion
    }

    /// <summary>
    /// Describes and validates the generic update call, then passes the work to the base class's n
    /// with "update" and the object name.
    /// </summary>
    class SalesforceUpdateOperation : ConnectorOperationBase, IOperation {
        #region ConnectorOperationBase Members
        /// <summary>
        /// Returns descriptor markup listing each input and the id and success outputs, with
        /// ConnectorOperationBase.cuy inserted just before the closing tag.
        /// </summary>
        public string GetOperationInfo() {
            string info = "<rsb:info desc='Generic update operation applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='id#' desc='The Salesforce entry ID.' required='true'/><input name='new:*' desc='Field values to be updated for the object.'/><input name='null:*' desc='Null values for new entries. Since these can be input as arrays, we need a separate input for values that are null so that we can distinguish between ones that are being set to empty and ones that are not input in the first place.'/><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are added since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='id' desc='ID of the object to be updated.' /><output name='success' desc='True if the object was updated, false otherwise.' />" + ConnectorOperationBase.cuy + "</rsb:info>";
            return info;
        }

        public void ValidateAndUpdate(IConnectorContext input) {
            // skip changes meaning from step to step; here it is the negation of
            // ConnectorUtil.i(), so xl runs only when i() returns true.
            bool skip = !ConnectorUtil.i();
            if (!skip)  {
                ConnectorUtil.xl(input, null);
            }
            // Now skip is true when the objectname check passed, so the throw happens only when
            // that check failed.
            skip = !ConnectorUtil.HY(input.Uf("objectname"));
            if (!skip) {
                throw SoapFaultFactory.Y("QueryException", "The 'objectname' input attribute must be specified.");
            }
            // The id input passes when Ug returns 1 or more.
            skip = input.Ug("id") >= 1;
            if (!skip)  {
                throw SoapFaultFactory.Y("QueryException", "The 'id' input attribute must be specified.");
            }
            // The input is stored in cuw before n runs.
            cuw = input;
            this.n(input, "update", input.Uf("objectname"));
        }
        #endregion
    }

    /// <summary>
    /// Describes and validates the generic upsert call, then passes the work to the base class's n
    /// with "upsert" and the object name.
    /// </summary>
    class SalesforceUpsertOperation : ConnectorOperationBase, IOperation {
        #region ConnectorOperationBase Members
        public string GetOperationInfo() {
            string info = "<rsb:info desc='Generic upsert applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='externalidcolumn' desc='Name of the external id column to be used in the upsert. This column must exist and must be the name of an external id field for the specified object in Salesforce.' required='true'/><input name='new:*' desc='Field values for the new entry.'/><input name='null:*' desc='Null values for new entries. Since these can be input as arrays, we need a separate input for values that are null so that we can distinguish between ones that are being set to empty and ones that are not input in the first place.'/><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are added since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='id' desc='ID of the object created.' /><output name='success' desc='True if the object was created, false otherwise.' />" + ConnectorOperationBase.cuy + "</rsb:info>";
            return info;
        }

        /// <summary>
        /// Same steps as the update path, but with no id check, and a missing objectname raises
        /// ConnectorException directly rather than going through SoapFaultFactory.
        /// </summary>
        public void ValidateAndUpsert(IConnectorContext input) {
            bool skip = !ConnectorUtil.i();
            if (!skip)  {
                ConnectorUtil.xl(input, null);
            }
            skip = !ConnectorUtil.HY(input.Uf("objectname"));
            if (!skip) {
                throw new ConnectorException("The 'objectname' input attribute must be specified.");
            }

            cuw = input;
            this.n(input, "upsert", input.Uf("objectname"));
        }
        #endregion
    }
}
