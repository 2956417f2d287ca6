/*
 * Builds a SOAP envelope from parts that callers collect, posts it over HTTP and turns the reply
 * or fault into data or exceptions. Callers fill the envelope through the Add and Set methods and
 * then call Execute, which resolves the session id, sets the headers and the endpoint, and sends
 * the text produced by BuildEnvelope. While the call runs, the same object receives its callbacks.
 * Reply bytes go either to an in-memory buffer or to a stream writer, character data goes to the
 * record source, and callback errors are held in pendingFault. ExecuteRequest throws a held fault
 * only after the call is closed, and it maps fault strings from the buffered reply to specific
 * exception types.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml.Serialization;

namespace SalesforceConnector {
    /// <summary>
    /// The fields hold both the request being built and its reply. ResetState clears the
    /// request-building part but leaves the reply buffers untouched.
    /// </summary>
    internal class SoapServiceClient : IDownloadListener, IBatchFileSource {
        private IStatementContext context;
        private IRecordSource recordSource;

        /// <summary>
        /// Set only through SetResponseBytes and returned by GetResponseBytes.
        /// </summary>
        private byte[] responseBytes = null;
        /// <summary>
        /// Filled by AppendRawResponse. It is replaced with an empty list whenever a non-null
        /// listener is set.
        /// </summary>
        private ResultList rawResponses = new ResultList();
        private string headerText = null;
        /// <summary>
        /// Comes from the constructor, SetSessionId or ApplySessionId. It is passed to
        /// InsertSessionId with the header text and, for the OAuthPassword scheme, placed in the
        /// Authorization header.
        /// </summary>
        private string sessionId = null;
        /// <summary>
        /// When non-empty, BuildEnvelope writes this text as the whole Body content and ignores the
        /// element lists and the operation wrapper.
        /// </summary>
        private string bodyXml = null;
        private string soapNamespace = null;
        private string requestTag = null;
        private string serverUrl = null;
        /// <summary>
        /// Used as the endpoint instead of serverUrl only when it is set and the SOAP namespace
        /// contains the text metadata.
        /// </summary>
        private string metadataServerUrl = null;
        /// <summary>
        /// Names the wrapper element of the body and forms part of the SOAPAction header. The value
        /// merge also adds the xsi namespace to the envelope.
        /// </summary>
        private string operationName = null;
        private ResultList rawBodyParts = new ResultList();
        private ResultList headerElements = new ResultList();
        private ResultList bodyElements = new ResultList();
        /// <summary>
        /// Name and attribute-text pairs. They become opening tags before the header elements and
        /// raw parts and are closed after them.
        /// </summary>
        private ResultList trailerElements = new ResultList();
        /// <summary>
        /// Maps each prefix to a URI written as an attribute of the Envelope element. The empty key
        /// holds the default namespace.
        /// </summary>
        private PropertyCollection envelopeNamespaces = new PropertyCollection();
        /// <summary>
        /// Headers for the next request only: ExecuteRequest copies them onto the request and then
        /// clears them.
        /// </summary>
        private PropertyCollection extraHeaders = new PropertyCollection();
        /// <summary>
        /// The first error seen by the callbacks during a call. ExecuteRequest throws it after
        /// closing the call, unless its catch block cleared it first.
        /// </summary>
        private SoapFaultException pendingFault = null;
        private IStreamWriter streamWriter = null;
        private bool compressRequests = false;
        /// <summary>
        /// Chooses where OnDataReceived puts reply bytes: responseBuffer when true, streamWriter
        /// otherwise. A fault string can be read from the reply body only when this is on, because
        /// only responseBuffer is parsed.
        /// </summary>
        private bool bufferResponses = false;
        private ByteBuffer2 responseBuffer = new ByteBuffer2();

        /// <summary>
        /// ResetState runs first because it sets serverUrl to empty, so reading the properties
        /// afterwards keeps their values. Any exception while reading is swallowed, which leaves
        /// the fields not yet reached at their earlier values; metadataServerUrl then stays null.
        /// </summary>
        public SoapServiceClient(IStatementContext context) {
            this.context = context;
            this.ResetState();
            try {
                this.serverUrl = context.GetProperty("serverurl");
                this.metadataServerUrl = context.GetProperty("metadataServerUrl");
                this.sessionId = context.GetProperty("sessionid");
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Clears the request-building state and creates a new stream writer bound to this object.
        /// serverUrl becomes empty and stays so until SetServerUrl is called. bodyXml, sessionId,
        /// metadataServerUrl, extraHeaders, pendingFault, the flags and the reply buffers keep
        /// their values.
        /// </summary>
        public void ResetState()
        {
            this.SetRequestTag("");
            this.SetHeaderText("");
            this.SetOperationName("");
            this.SetSoapNamespace("");
            this.headerElements = new ResultList();
            this.bodyElements = new ResultList();
            this.rawBodyParts = new ResultList();
            this.trailerElements = new ResultList();
            this.recordSource = null;
            this.SetServerUrl("");
            this.envelopeNamespaces = new PropertyCollection();
            this.streamWriter = SoapRequestBase.CreateStreamWriter((IBatchFileSource)this, this.context);
        }

        /// <summary>
        /// Assembles the request XML as text. With bodyXml set, the Body holds only that text.
        /// Otherwise it holds an element named after the operation containing, in order, body
        /// elements, trailer opening tags, header elements, raw parts and trailer closing tags.
        /// Non-empty header text goes into a SOAP Header after passing through InsertSessionId with
        /// the current session id.
        /// </summary>
        private string BuildEnvelope()
        {
            SqlBuilder builder = new SqlBuilder();
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // flag is false only for the merge operation, whose envelope also declares the xsi
            // namespace.
            bool flag = !this.operationName.Equals("merge");
            if (!flag)
            {
                builder.Append("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
            }
            else
            {
                builder.Append("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");
            }
            // Each namespace key gets a colon and the prefix only when the prefix is non-empty,
            // followed by the quoted URI.
            for (IKeyEnumerator keys = this.envelopeNamespaces.GetKeys(); keys.MoveNext(); ) {
                object obj = keys.GetCurrent();
                string prefix = (string)obj;
                builder.Append("");
                flag = DataUtils.IsNullOrEmpty(prefix);
                if (!flag) {
                    builder.Append(":");
                    builder.Append(prefix);
                }
                builder.Append("=\"");
                builder.Append((string)this.envelopeNamespaces.Get(prefix));
                builder.Append("\"");
            }
            builder.Append(">");
            flag = DataUtils.IsNullOrEmpty(this.headerText);
            if (!flag) {
                builder.Append("<SOAP-ENV:Header>");
                builder.Append(DataUtils.InsertSessionId(this.headerText, this.sessionId));
                builder.Append("</SOAP-ENV:Header>");
            }
            builder.Append("<SOAP-ENV:Body>");
            flag = DataUtils.IsNullOrEmpty(this.GetBodyXml());
            if (!flag)
            {
                builder.Append(this.GetBodyXml());
            }
            else
            {
                builder.Append("<");
                builder.Append(this.operationName);
                builder.Append("");
                builder.Append(this.soapNamespace);
                builder.Append("\">");
                // Body elements with a null or empty value are left out entirely. The others are
                // escaped with EscapeXml before being placed between the tags.
                for (IKeyEnumerator keys = this.bodyElements.Elements(); keys.MoveNext(); ) {
                    object obj = keys.GetCurrent();
                    PropertyCollection element = (PropertyCollection)obj;
                    IKeyEnumerator elementKeys = element.GetKeys();
                    object keyObj = elementKeys.GetCurrent();
                    string name = (string)keyObj;
                    string value = (string)element.Get(name);

                    flag = value == null || value.Equals("");
                    if (!flag)
                    {
                        builder.Append("<");
                        builder.Append(name);
                        builder.Append(">");
                        builder.Append(DataUtils.EscapeXml(value));
                        builder.Append("</");
                        builder.Append(name);
                        builder.Append(">");
                    }
                }
                // Trailer values are written as raw attribute text, without escaping. For example,
                // the name records with the value a="1" yields <records a="1">, and an empty value
                // yields <records>.
                for (IKeyEnumerator keys = this.trailerElements.Elements(); keys.MoveNext(); ) {
                    object obj = keys.GetCurrent();
                    PropertyCollection element = (PropertyCollection)obj;
                    IKeyEnumerator elementKeys = element.GetKeys();
                    object keyObj = elementKeys.GetCurrent();
                    string name = (string)keyObj;
                    string value = (string)element.Get(name);
                    builder.Append("<");
                    builder.Append(name);
                    flag = DataUtils.IsNullOrEmpty(value);
                    if (!flag)
                    {
                        builder.Append(" ");
                        builder.Append(value);
                    }
                    builder.Append(">");
                }
                // Despite the name, these are written inside the operation element in the Body,
                // not in the SOAP Header. As with body elements, empty values are skipped and the
                // rest are escaped.
                for (IKeyEnumerator keys = this.headerElements.Elements(); keys.MoveNext(); ) {
                    object obj = keys.GetCurrent();
                    PropertyCollection element = (PropertyCollection)obj;
                    IKeyEnumerator elementKeys = element.GetKeys();
                    object keyObj = elementKeys.GetCurrent();
                    string name = (string)keyObj;
                    string value = (string)element.Get(name);

                    flag = value == null || value.Equals("");
                    if (!flag)
                    {
                        builder.Append("<");
                        builder.Append(name);
                        builder.Append(">");
                        builder.Append(DataUtils.EscapeXml(value));
                        builder.Append("</");
                        builder.Append(name);
                        builder.Append(">");
                    }
                }
                // Raw parts are appended exactly as given, with no escaping.
                for (IKeyEnumerator keys = this.rawBodyParts.Elements(); keys.MoveNext(); ) {
                    object obj = keys.GetCurrent();
                    string value = (string)obj;
                    builder.Append(value);
                }
                // Closing tags are written by walking the trailer list again in the order the
                // entries were added.
                for (IKeyEnumerator keys = this.trailerElements.Elements(); keys.MoveNext(); ) {
                    object obj = keys.GetCurrent();
                    PropertyCollection element = (PropertyCollection)obj;
                    IKeyEnumerator elementKeys = element.GetKeys();
                    object keyObj = elementKeys.GetCurrent();
                    string name = (string)keyObj;
                    builder.Append("</");
                    builder.Append(name);
                    builder.Append(">");
                }
                builder.Append("</");
                builder.Append(this.operationName);
                builder.Append(">");
            }
            builder.Append("</SOAP-ENV:Body>");
            builder.Append("</SOAP-ENV:Envelope>");
            return builder.ToString();
        }

        /// <summary>
        /// A non-null listener gets fresh raw-response and buffer storage, so replies from earlier
        /// requests are not mixed in. Passing null only detaches the record source and keeps both.
        /// </summary>
        public void SetListener(IRecordSource listener) {
            this.recordSource = listener;
            bool flag = listener != null;
            if (flag) {
                this.rawResponses = new ResultList();
                this.responseBuffer = new ByteBuffer2();
            }
        }

        /// <summary>
        /// Runs the request in streaming mode using the context's configuration.
        /// </summary>
        public void Execute() {
            this.ExecuteInternal(true);
        }

        public void ExecuteInternal(bool streaming) {
            this.ExecuteRequest(streaming, this.context.GetConfig());
        }

        /// <summary>
        /// Sends the envelope and classifies failures. A null context is rejected before anything
        /// else. After ApplySessionId, the Authorization header is set only when the configured
        /// scheme equals OAuthPassword, ignoring case. The extra headers, session settings,
        /// endpoint, content type and SOAPAction follow.
        /// </summary>
        public void ExecuteRequest(bool streaming, IResultRow config) {
            bool flag = this.context == null;
            if (flag) {
                throw ErrorMessages.CreateException("SoapException", "Internal MelmeTro error: ctx is null in call to ExecSoapService", new object[0]);
            }
            this.ApplySessionId(this.context);
            HttpRequestBuilder request = new HttpRequestBuilder(config, QueryMetadata.GetHttpOptions(this.context));
            string authScheme = config.GetValue("");
            flag = (DataUtils.IsNullOrEmpty(authScheme) || !DataUtils.EqualsIgnoreCase(authScheme, "OAuthPassword"));
            if (!flag) {
                request.SetAuthorization("Auth: " + this.sessionId);
            }
            for (IKeyEnumerator keys = this.extraHeaders.GetKeys(); keys.MoveNext(); ) {
                object obj = keys.GetCurrent();
                string headerName = (string)obj;
                string value = (string)this.extraHeaders.Get(headerName);
                request.AddHeader(headerName, value);
            }
            // Cleared right after use so these headers apply to this request only.
            this.extraHeaders.Clear();
            SoapRequestBase.ConfigureSession(request, this.compressRequests);
            request.SetUrl(this.GetEndpointUrl());
            request.SetContentType("text/xml; charset=utf-8");
            // For example, the namespace urn:partner with the operation query gives the SOAPAction
            // urn:partner/query.
            request.AddHeader("SOAPAction", this.soapNamespace + "/" + this.operationName);
            request.SetLogger((ILogger)this.context.GetObject("logger"));
            HttpCall call = new HttpCall(request, streaming);
            // This object receives the call's data and fault callbacks, which fill responseBuffer
            // or the stream writer and may set pendingFault.
            call.SetListener(this);
            try {
                call.SetBody(this.BuildEnvelope());
                call.Send();
            } catch (SoapFaultException ex) {
                // Connection errors are rethrown unchanged after any held fault is dropped, so the
                // finally block does not replace them.
                flag = !(ex is ConnectionException);
                if (!flag) {
                    this.pendingFault = null;
                    throw;
                }
                string faultString = ex.GetFaultString();
                // With an empty fault string the exception is not rethrown. Only a fault held from
                // the callbacks can then come out of the finally block.
                flag = DataUtils.IsNullOrEmpty(ex.GetFaultString());
                if (!flag)
                {
                    this.pendingFault = null;
                    // When the buffered reply text is present, the faultstring element read from
                    // it replaces the exception's own string.
                    string responseText = this.responseBuffer.ToText();
                    flag = DataUtils.IsNullOrEmpty(responseText);
                    if (!flag) {
                        FaultEnvelopeReader reader = new FaultEnvelopeReader();
                        reader.SetLowerCase(true);
                        reader.SetIgnoreNamespaces(true);
                        try {
                            reader.Load(responseText);
                            reader.Parse();
                            reader.Select("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
                        } catch (Exception) {
                            // A reply that cannot be parsed falls back to the exception's own
                            // fault string.
                            throw new ServiceException(ex.GetFaultString());
                        }
                        faultString = reader.GetValue();
                    }
                    // These checks run in order and the first match decides the exception, so a
                    // string containing several markers is classified by the earliest check.
                    flag = !faultString.Contains("INVALID_SESSION_ID");
                    if (!flag) {
                        // With OAuth enabled, InitiateOAuth set to OFF yields a plain
                        // SoapFaultException and any other value an InvalidSessionException, both
                        // with the same message.
                        ConnectionHandle connection = (ConnectionHandle)this.context.GetObject("connection");
                        flag = !SoapRequestBase.IsOAuthEnabled(connection);
                        if (!flag) {
                            string initiateOAuth = connection.GetSetting("InitiateOAuth");
                            flag = DataUtils.EqualsIgnoreCase(initiateOAuth, "OFF");
                            if (!flag) {
                                throw new InvalidSessionException("300", "[INVALID_SESSION_ID] Invalid or expired session, please try reconnecting. If the problem persists, it may be due to the following: A) You have exceeded your session limits for this user. B) It may be related to MFA being required for your account. C) 'Lock sessions to the IP they are generated from' is enabled in Salesforce Security Controls and your IP is changing between requests.");
                            }
                            throw new SoapFaultException("300", "[INVALID_SESSION_ID] Invalid or expired session, please try reconnecting. If the problem persists, it may be due to the following: A) You have exceeded your session limits for this user. B) It may be related to MFA being required for your account. C) 'Lock sessions to the IP they are generated from' is enabled in Salesforce Security Controls and your IP is changing between requests.");
                        }
                        // Without OAuth, a login is dispatched with the current configuration
                        // before the AuthenticationException is thrown. If Dispatch itself throws,
                        // that exception comes out instead.
                        this.context.Dispatch((IOperation)new LoginDispatcher(true), config);
                        throw new AuthenticationException("300", "[INVALID_SESSION_ID] Invalid or expired session, please try reconnecting. If the problem persists, it may be due to the following: A) You have exceeded your session limits for this user. B) It may be related to MFA being required for your account. C) 'Lock sessions to the IP they are generated from' is enabled in Salesforce Security Controls and your IP is changing between requests.");
                    }
                    flag = !faultString.Contains("API_CURRENTLY_DISABLED");
                    if (!flag) {
                        throw new ServiceException(faultString + " | Check with your Salesforce administrator to get access to Salesforce’s API. ");
                    }
                    flag = !faultString.Contains("Login is restricted through MyDomain url only");
                    if (!flag) {
                        throw new ServiceException(faultString + " To connect you need to set the LoginURL connection property to your organization's login URL.");
                    }
                    throw new ServiceException(faultString);
                }
            } finally {
                // Runs on every outcome. The record source is finished with its errors ignored,
                // the call is closed, and then a still-held fault is thrown. By C# rules, that
                // throw replaces any exception already leaving the try block.
                try {
                    flag = this.recordSource != null;
                    if (flag) {
                        this.recordSource.Finish();
                    }
                } catch (Exception) {
                }
                call.Close();
                flag = this.pendingFault != null;
                if (flag) {
                    throw this.pendingFault;
                }
            }
        }

        /// <summary>
        /// Picks metadataServerUrl only when it is set and soapNamespace contains the text
        /// metadata. Otherwise it returns serverUrl, which may be empty after ResetState.
        /// </summary>
        private string GetEndpointUrl() {
            string result;
            bool flag = !DataUtils.IsNullOrEmpty(this.metadataServerUrl) && DataUtils.ContainsText(this.soapNamespace, "metadata", true);
            if (flag)
            {
                result = this.metadataServerUrl;
            }
            else
            {
                result = this.serverUrl;
            }
            return result;
        }

        /// <summary>
        /// Turns on tracking for the configuration, then copies a session token from the connection
        /// into the config's sessionid entry and into sessionId. The OAuth access token is used
        /// when OAuth is enabled and the token is non-empty; otherwise _sessionid is tried. If
        /// neither is set, the config and sessionId keep their earlier values.
        /// </summary>
        private void ApplySessionId(IStatementContext ctx) {
            ConnectionHandle connection = (ConnectionHandle)ctx.GetObject("connection");
            IResultRow config = ctx.GetConfig();
            ((IHeaderOptions)((object)config)).SetTracking(true);
            bool flag = SoapRequestBase.IsOAuthEnabled(connection) && this.CopySetting(config, connection, "oauthaccesstoken", "sessionid");
            if (flag)
            {
                this.sessionId = connection.GetSetting("oauthaccesstoken");
            }
            else
            {
                flag = this.CopySetting(config, connection, "_sessionid", "sessionid");
                if (flag)
                {
                    this.sessionId = connection.GetSetting("_sessionid");
                }
            }
        }

        /// <summary>
        /// Writes the setting into config under targetKey and returns true only when the setting is
        /// non-empty. On a null or empty value it changes nothing and returns false, which lets
        /// ApplySessionId move on to the next source.
        /// </summary>
        private bool CopySetting(IResultRow config, ConnectionSettings settings, string sourceKey, string targetKey) {
            string value = settings.GetSetting(sourceKey);
            bool result;
            bool flag = DataUtils.IsNullOrEmpty(value);
            if (flag)
            {
                result = false;
            }
            else
            {
                config.SetValue(targetKey, value);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Wraps the pair in its own one-entry collection, so adding the same name twice gives two
        /// separate entries.
        /// </summary>
        public void AddHeaderElement(string name, string value) {
            PropertyCollection element = new PropertyCollection();
            element.Set(name, value);
            this.headerElements.Add(element);
        }

        /// <summary>
        /// Empty values are not rejected here; BuildEnvelope drops them when writing.
        /// </summary>
        public void AddBodyElement(string name, string value) {
            PropertyCollection element = new PropertyCollection();
            element.Set(name, value);
            this.bodyElements.Add(element);
        }

        /// <summary>
        /// The text goes into the body unescaped and is ignored whenever bodyXml is set.
        /// </summary>
        public void AddRawBodyPart(string xml) {
            this.rawBodyParts.Add(xml);
        }

        /// <summary>
        /// attributes is raw text placed after the tag name in the opening tag.
        /// </summary>
        public void AddTrailerElement(string name, string attributes) {
            PropertyCollection element = new PropertyCollection();
            element.Set(name, attributes);
            this.trailerElements.Add(element);
        }

        /// <summary>
        /// A null or empty prefix is stored under the empty key, the same slot that
        /// AddDefaultNamespace writes.
        /// </summary>
        public void AddEnvelopeNamespace(string prefix, string uri) {
            bool flag = DataUtils.IsNullOrEmpty(prefix);
            if (!flag)
            {
                this.envelopeNamespaces.Set(prefix, uri);
            }
            else
            {
                this.envelopeNamespaces.Set("", uri);
            }
        }

        public void AddDefaultNamespace(string uri) {
            this.envelopeNamespaces.Set("", uri);
        }

        /// <summary>
        /// Must be set before Execute to send reply bytes into responseBuffer, which fault parsing
        /// and GetBufferedResponse read.
        /// </summary>
        public void SetBufferResponses(bool value) {
            this.bufferResponses = value;
        }

        /// <summary>
        /// Holds data only from requests made with buffering on since the last non-null
        /// SetListener.
        /// </summary>
        public string GetBufferedResponse() {
            string result = this.responseBuffer.ToText();
            return result;
        }

        public string GetHeaderText() {
            string result = this.headerText;
            return result;
        }

        /// <summary>
        /// Empty text leaves out the SOAP Header element entirely.
        /// </summary>
        public void SetHeaderText(string value) {
            this.headerText = value;
        }

        public string GetBodyXml() {
            string result = this.bodyXml;
            return result;
        }

        /// <summary>
        /// Non-empty text replaces the whole generated body content.
        /// </summary>
        public void SetBodyXml(string value) {
            this.bodyXml = value;
        }

        public void SetOperationName(string value) {
            this.operationName = value;
        }

        public void SetSoapNamespace(string value) {
            this.soapNamespace = value;
        }

        public void SetRequestTag(string value) {
            this.requestTag = value;
        }

        public string GetServerUrl() {
            string result = this.serverUrl;
            return result;
        }

        /// <summary>
        /// An empty value leaves the endpoint empty unless the metadata URL applies.
        /// </summary>
        public void SetServerUrl(string value) {
            this.serverUrl = value;
        }

        /// <summary>
        /// ApplySessionId overwrites this at the next Execute if the connection holds a non-empty
        /// token.
        /// </summary>
        public void SetSessionId(string value) {
            this.sessionId = value;
        }

        /// <summary>
        /// Passed to ConfigureSession for every request this object sends.
        /// </summary>
        public void SetCompressRequests(bool value) {
            this.compressRequests = value;
        }

        public ResultList GetRawResponses() {
            ResultList result = this.rawResponses;
            return result;
        }

        public byte[] GetResponseBytes() {
            byte[] result = this.responseBytes;
            return result;
        }

        /// <summary>
        /// Code 0 is ignored, and while a fault is already held a new one is not recorded. The held
        /// fault is thrown later from the finally block of ExecuteRequest.
        /// </summary>
        public void OnFault(int code, string message) {
            bool flag = code == 0 || this.pendingFault != null;
            if (!flag)
            {
                this.pendingFault = new SoapFaultException(string.Concat(0), message);
            }
        }

        /// <summary>
        /// Keeps the data for GetResponseBytes.
        /// </summary>
        public void SetResponseBytes(byte[] data, string contentType, string charset, string fileName, bool[] handled) {
            this.responseBytes = data;
        }

        public void AppendRawResponse(string response) {
            this.rawResponses.Add(response);
        }

        /// <summary>
        /// Does nothing; among the parse callbacks, only OnCharacters acts on its input.
        /// </summary>
        public void OnSoapFaultStart(int depth, string name) {
        }

        public void OnEntityReference(string name, int depth, string value) {
        }

        public void OnEndOfDocument(int depth) {
        }

        public void OnStartElement(int depth, string name) {
        }

        public void OnAttribute(string name, string value) {
        }

        public void OnEndElement(int depth, string name, string prefix) {
        }

        public void OnNamespaceDeclaration(string uri, bool[] handled) {
        }

        public void OnStartDocument(string version, string encoding, string standalone, string publicId, string systemId, bool html) {
        }

        public void OnElementEnd(int depth) {
        }

        public void OnDoctype(string name, int depth, string value) {
        }

        /// <summary>
        /// Forwards character data to the record source when one is attached and drops it
        /// otherwise.
        /// </summary>
        public void OnCharacters(char[] buffer, int offset, int count) {
            bool flag = this.recordSource != null;
            if (flag) {
                this.recordSource.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Only type 1 data is handled, and nothing more is written once a fault is held. Write
        /// errors are not thrown here. A SoapFaultException is kept as it is, and any other error
        /// is wrapped with its message, to be thrown after the call closes.
        /// </summary>
        public void OnDataReceived(int type, byte[] buffer, int offset, int count) {
            bool flag = type != 1 || this.pendingFault != null;
            if (!flag)
            {
                try
                {
                    flag = this.bufferResponses;
                    if (flag) {
                        this.responseBuffer.Write(buffer, offset, count);
                    }
                    else {
                        this.streamWriter.Write(buffer, offset, count);
                    }
                } catch (Exception ex) {
                    flag = ex is SoapFaultException;
                    if (flag) {
                        this.pendingFault = (SoapFaultException)ex;
                    } else {
                        this.pendingFault = new SoapFaultException("TextDecoder", DataUtils.GetMessage(ex));
                    }
                }
            }
        }
    }
}
