/*
 * Sends AS4 user messages, responses and receipts over HTTP or to a file, then parses any reply
 * using state shared with As4EndpointBase. Send, SendResponse and SendReceipt follow one sequence:
 * BeginOperation, build a SoapSecurityExtension, PostMessage, reset the extension's session, then,
 * unless PostToFile is set, wrap the response bytes in stream, pass the response headers to
 * SetMessageData and parse. PostMessage either streams the extension output directly or buffers it
 * through a MessageWriter, and it also receives the HTTP reply. GetProperty reads and writes named
 * settings, and its ResponseFile setter replays a saved response through the same parse path.
 */
namespace QueryRewriting {
    using System;
    
    
    /// <summary>
    /// Client endpoint that sends AS4 messages and receipts.
    /// </summary>
    internal sealed class As4ClientEndpoint : As4EndpointBase {
        
        /// <summary>
        /// Set only when the owner passed to the constructor is a MessageListener; while it is null
        /// the event overrides below forward nothing to a listener.
        /// </summary>
        private MessageListener listener = null;
        
        /// <summary>
        /// File path that replaces the HTTP post; when non-empty, every send writes the request
        /// there and skips receiving and parsing a response.
        /// </summary>
        private string postToFile = null;
        
        /// <summary>
        /// Passed to HttpUtil.PostToFile to decide whether request headers are written to the
        /// PostToFile target along with the body.
        /// </summary>
        private bool includeHeaders = true;
        
        /// <summary>
        /// Holds the request headers built by the most recent PostMessage call; it can be read back
        /// through the MessageHeaders setting.
        /// </summary>
        private string messageHeaders = null;
        
        /// <summary>
        /// Path of a saved response; assigning it through GetProperty immediately loads and
        /// processes that response.
        /// </summary>
        private string responseFile = null;
        
        /// <summary>
        /// Headers used when replaying ResponseFile; if empty at that point they are read from the
        /// top of the file.
        /// </summary>
        private string responseHeaders = null;
        /// <summary>
        /// The owner is kept as the listener only when it is a MessageListener, so other owners
        /// still get the base endpoint's behaviour.
        /// </summary>
        public As4ClientEndpoint(object owner, object context) : 
                base("AS4Client", owner, context) {
            bool notListener = (!(owner is MessageListener));
            if ((notListener == false)) {
                listener = ((MessageListener)(owner));
            }
        }
        
        /// <summary>
        /// Stores the built message in currentMessage, so a later SendResponse or SendReceipt takes
        /// its message id and conversation id from the most recently parsed message.
        /// </summary>
        protected internal override As4Message BuildResponse(XPathXmlReader reader, XmlElementNode node, int offset, int length) {
            currentMessage = base.BuildResponse(reader, node, offset, length);
            As4Message message = currentMessage;
            return message;
        }
        
        /// <summary>Sends the current request.</summary>
        public void Send() {
            // Throws 1211 before anything is built when GetUrl returns null or empty, even when
            // PostToFile is set.
            this.BeginOperation();
            SoapSecurityExtension extension;
            bool check = (StringHelper.IsNullOrEmpty(this.GetUrl()) == false);
            if ((check == false)) {
                this.Log(0, "URL is required.");
                throw new As4Exception(1211, "URL is required.");
            }
            // messageId, currentMessage and state are cleared so nothing from an earlier exchange
            // leaks into this one.
            this.messageId = "";
            currentMessage.Clear();
            state = 0;
            // Send is the only caller whose request type comes from requestMessageType;
            // SendResponse and SendReceipt pass an empty type and the ids of currentMessage
            // instead.
            extension = this.CreateSecurityExtension(this.requestMessageType, "", "", false, true);
            try {
                this.PostMessage(extension);
                try {
                    // After posting, the outgoing XML is loaded back; if that leaves messageId
                    // empty, the id generated for the request is used, and any failure here
                    // becomes error 1206.
                    this.LoadOutgoingMessage(extension.GetOutputXml());
                    check = (StringHelper.IsNullOrEmpty(this.messageId) == false);
                    if ((check == false)) {
                        this.messageId = this.generatedMessageId;
                    }
                }
                catch (System.Exception ) {
                    this.Log(0, "Could not build user message.");
                    throw new As4Exception(1206, "Could not build user message.");
                }
            }
            finally {
                // The extension's session is reset whether posting succeeded or threw.
                check = (extension == null);
                if ((check == false)) {
                    extension.ResetSession();
                }
            }
            // With PostToFile set there is no HTTP reply, so the method returns before touching
            // stream or the reply message.
            check = this.IsPostToFile();
            if ((check == true)) {
                return;
            }
            stream = new ByteBufferStream(this.GetResponseBytes());
            SetMessageData(this.GetResponseHeaders());
            ParseMessage();
            // ProcessMessage runs only when ParseMessage left state at 1; otherwise the parsed
            // data is linked and exposed without processing.
            check = (state == 1);
            if ((check == true)) {
                ProcessMessage();
            }
            SetRefToMessageId(this.GetSentMessageId());
            SetReplyMessage(lastMessage);
        }
        
        public void SendResponse() {
            this.BeginOperation();
            SoapSecurityExtension extension;
            // When currentMessage and lastMessage are the same object, it is cleared before its
            // ids are read for the extension below.
            bool check = (currentMessage == lastMessage);
            if ((check == true)) {
                currentMessage.Clear();
            }
            // Compared with SendReceipt, this call differs only in the first flag (true here,
            // false there).
            extension = this.CreateSecurityExtension("", currentMessage.GetMessageId(), currentMessage.GetConversationId(), true, false);
            try {
                this.PostMessage(extension);
            }
            finally {
                check = (extension == null);
                if ((check == false)) {
                    extension.ResetSession();
                }
            }
            // state is reset before the reply is read, so ParseMessage starts from 0.
            state = 0;
            check = this.IsPostToFile();
            if ((check == true)) {
                return;
            }
            stream = new ByteBufferStream(this.GetResponseBytes());
            this.SetMessageData(this.GetResponseHeaders());
            // Unlike Send and SendReceipt, the reply is always processed here, with no check on
            // state after parsing.
            this.ProcessResponse();
        }
        
        /// <summary>
        /// Shared by SendResponse and the ResponseFile setter; the parsed reply is linked through
        /// GetReceivedMessageId, whereas Send uses GetSentMessageId and SendReceipt uses
        /// receiptMessageId.
        /// </summary>
        private void ProcessResponse() {
            this.ParseMessage();
            this.ProcessMessage();
            SetRefToMessageId(this.GetReceivedMessageId());
        }
        
        /// <summary>Send a Receipt for the current request message.</summary>
        public void SendReceipt() {
            BeginOperation();
            SoapSecurityExtension extension;
            // The message to acknowledge must exist; its id and conversation id are what the
            // receipt refers to.
            bool check = (currentMessage == null);
            if ((check == true)) {
                throw new As4Exception(705, "There is no receipt to send.");
            }
            extension = CreateSecurityExtension("", currentMessage.GetMessageId(), currentMessage.GetConversationId(), false, false);
            try {
                PostMessage(extension);
            }
            finally {
                check = (extension == null);
                if ((check == false)) {
                    extension.ResetSession();
                }
            }
            state = 0;
            check = IsPostToFile();
            if ((check == true)) {
                return;
            }
            stream = new ByteBufferStream(this.GetResponseBytes());
            this.SetMessageData(this.GetResponseHeaders());
            this.ParseMessage();
            // As in Send, the reply is processed only when parsing leaves state at 1.
            check = (state == 1);
            if ((check == true)) {
                this.ProcessMessage();
            }
            SetRefToMessageId(this.receiptMessageId);
        }
        
        private bool IsPostToFile() {
            bool result = (StringHelper.IsNullOrEmpty(postToFile) == false);
            return result;
        }
        
        /// <summary>
        /// Writes the content type, builds POST headers, attaches MIME parts, produces the body
        /// stream and sends it to HTTP or to the PostToFile target. When receiptType is 1 the
        /// outgoing XML is stored, and with HTTP the reply is received before returning.
        /// </summary>
        private void PostMessage(SoapSecurityExtension extension) {
            TextBuffer contentType = new TextBuffer();
            MessageWriter writer = null;
            CipherStream body;
            string responseContentType;
            string error;
            byte[] responseBytes;
            bool check;
            try {
                extension.WriteContentTypeHeader(contentType);
                this.SetContentType(contentType.GetValue());
                messageHeaders = BuildRequestHeaders("POST");
                extension.LoadMimeParts(messageHeaders);
                body = null;
                // When UseDirectStream is true the extension supplies the stream itself; otherwise
                // the whole message is first written through a MessageWriter under tempPath and
                // its input stream becomes the body.
                check = (UseDirectStream() == false);
                if ((check == false)) {
                    body = extension.OpenOutgoingStream();
                }
                else {
                    writer = new MessageWriter(this.tempPath, "");
                    extension.SetOutgoingStream(writer.GetOutputStream());
                    extension.WriteOutgoingMessage();
                    writer.Finish();
                    body = writer.GetInputStream();
                }
                check = IsPostToFile();
                if ((check == false)) {
                    this.PostStream(body);
                }
                else {
                    HttpUtil.PostToFile(BuildRequestLine("POST"), includeHeaders, body, this.GetExtraHeaders(), this.postToFile);
                }
                check = (receiptType == 1);
                if ((check == true)) {
                    this.StoreOutgoingMessage(extension.GetOutputXml());
                }
                check = IsPostToFile();
                if ((check == false)) {
                    ReceiveResponse(this.GetUrl());
                }
            }
            catch (System.Exception ex) {
                responseContentType = GetResponseContentType();
                check = (((responseContentType.Contains("text/xml") == false) 
                            && (responseContentType.Contains("application/soap+xml") == false)));
                if ((check == false)) {
                    return;
                }
                error = ("Unable to post request: " + As4Exception.GetMessage(ex));
                this.Log(0, error);
                this.Log(0, this.GetResponseHeaders());
                responseBytes = GetResponseBytes();
                this.Log(0, StringHelper.FormatBytes(responseBytes));
                throw new As4Exception(1212, error);
            }
            finally {
                // The temporary writer is closed on every path, including the early return from
                // the catch block.
                check = (writer == null);
                if ((check == false)) {
                    writer.Close();
                }
            }
        }
        
        /// <summary>
        /// Each known name either returns its value for a get or stores the new value and falls
        /// through to return an empty string; names not handled here go to the base class.
        /// AuthScheme is returned as its integer text and IncludeHeaders as True or False.
        /// </summary>
        protected internal override string GetProperty(ConfigReader2 setting) {
            CipherStream reader;
            string line;
            bool check = (setting.IsNamed("AuthScheme") == false);
            if ((check == false)) {
                check = (setting.IsGet() == false);
                if ((check == false)) {
                    return ("" + GetAuthScheme());
                }
                this.SetAuthScheme(setting.GetInt());
            }
            else {
                check = (setting.IsNamed("User") == false);
                if ((check == false)) {
                    check = (setting.IsGet() == false);
                    if ((check == false)) {
                        return (GetUser() ?? "");
                    }
                    this.SetUser(setting.GetString());
                }
                else {
                    check = (setting.IsNamed("Password") == false);
                    if ((check == false)) {
                        check = (setting.IsGet() == false);
                        if ((check == false)) {
                            return (GetPassword() ?? "");
                        }
                        this.SetPassword(setting.GetString());
                    }
                    else {
                        check = (setting.IsNamed("PostToFile") == false);
                        if ((check == false)) {
                            check = (setting.IsGet() == false);
                            if ((check == false)) {
                                return postToFile;
                            }
                            postToFile = setting.GetString();
                        }
                        else {
                            check = (setting.IsNamed("IncludeHeaders") == false);
                            if ((check == false)) {
                                check = (setting.IsGet() == false);
                                if ((check == false)) {
                                    return (includeHeaders ? "True" : "False");
                                }
                                includeHeaders = setting.GetBool();
                            }
                            else {
                                // MessageHeaders is answered only for a get; a set of that name
                                // passes on to the ResponseHeaders check.
                                check = ((setting.IsNamed("MessageHeaders") == false) 
                                            || (setting.IsGet() == false));
                                if ((check == false)) {
                                    return messageHeaders;
                                }
                                check = (setting.IsNamed("ResponseHeaders") == false);
                                if ((check == false)) {
                                    check = (setting.IsGet() == false);
                                    if ((check == false)) {
                                        return responseHeaders;
                                    }
                                    responseHeaders = setting.GetString();
                                }
                                else {
                                    check = (setting.IsNamed("ResponseFile") == false);
                                    if ((check == false)) {
                                        check = (setting.IsGet() == false);
                                        if ((check == false)) {
                                            return responseFile;
                                        }
                                        // Assigning ResponseFile opens the file and treats it as a
                                        // complete HTTP reply: headers first, body after.
                                        reader = null;
                                        responseFile = setting.GetString();
                                        try {
                                            reader = new FileReaderStream(responseFile);
                                            // Only when no ResponseHeaders were supplied are
                                            // header lines read, until ReadLine returns an empty
                                            // string or nothing is left; each line gets CRLF back,
                                            // so lines A and B then a blank give "A\r\nB\r\n".
                                            check = (StringHelper.IsNullOrEmpty(responseHeaders) == false);
                                            if ((check == false)) {
                                                responseHeaders = "";
                                                do {
                                                    line = As4EndpointBase.ReadLine(reader);
                                                    check = (line.Length > 0);
                                                    if ((check == false)) {
                                                        break;
                                                    }
                                                    responseHeaders = (responseHeaders + line);
                                                    responseHeaders = (responseHeaders + "\r\n");
                                                    check = (reader.Available() > 0);
                                                }
                                                while ((check == true));
                                            }
                                            SetMessageData(responseHeaders);
                                            // The reader, now positioned after the headers,
                                            // becomes the body stream that ProcessResponse parses.
                                            stream = reader;
                                            ProcessResponse();
                                        }
                                        catch (System.Exception ex) {
                                            // Any failure while reading or processing is wrapped
                                            // in As4Exception.
                                            throw new As4Exception(ex);
                                        }
                                        finally {
                                            // The reader stays assigned to stream but is closed
                                            // once replay finishes; an IOException from Close is
                                            // ignored.
                                            check = (reader == null);
                                            if ((check == false)) {
                                                try {
                                                    reader.Close();
                                                }
                                                catch (System.IO.IOException ) {
                                                }
                                            }
                                        }
                                    }
                                    else {
                                        return base.GetProperty(setting);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        
        protected internal override void ResetState() {
            base.ResetState();
        }
        
        protected internal override void Start() {
            base.Start();
        }
        
        /// <summary>
        /// Runs base handling first and then notifies the listener.
        /// </summary>
        public override void OnInfo(string name, string value) {
            base.OnInfo(name, value);
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireInfo(name, value);
            }
        }
        
        /// <summary>
        /// The listener is told before base handling runs, the reverse of OnInfo.
        /// </summary>
        public override void OnRequestSent(string id, string headers, string body, string url) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireRequestSent(id, headers, body, url);
            }
            base.OnRequestSent(id, headers, body, url);
        }
        
        public override void OnAttachmentAdded(string id, string contentType, string fileName, byte[] data) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireAttachmentAdded(id, contentType, fileName, data);
            }
            base.OnAttachmentAdded(id, contentType, fileName, data);
        }
        
        /// <summary>
        /// From here to the end, each event only reaches the listener; base handling is not called,
        /// so with no listener these events have no effect here.
        /// </summary>
        public override void OnWarning(int code, string description) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireWarning(code, description);
            }
        }
        
        public override void OnError(int code, string description) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireError(code, description);
            }
        }
        
        public override void OnStatus(int status) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireStatus(status);
            }
        }
        
        public override void OnEvent(int level, string message) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireEvent(level, message);
            }
        }
        
        public override void OnMessage(string id, string text) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireMessage(id, text);
            }
        }
        
        public override void OnDetail(string id, string name, string value, string uri, string type, bool enabled) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireDetail(id, name, value, uri, type, enabled);
            }
        }
        
        public override void OnCount(int count) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireCount(count);
            }
        }
        
        public override void OnBlock(int index, long offset, int length, byte[] data) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireBlock(index, offset, length, data);
            }
        }
        
        public override void OnArrayData(string name, string[] values, string id, bool[] flags) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireArrayData(name, values, id, flags);
            }
        }
    }
}
