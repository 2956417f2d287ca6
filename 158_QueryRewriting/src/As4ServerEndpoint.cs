/*
 * Handles one inbound AS4 request from a file or a supplied stream and writes the reply to a file
 * or to string properties, not to a live HTTP connection. ReadRequest reads headers and parses;
 * ProcessMessage, via ReadAndProcess or Complete, handles the request; then either
 * SendAcknowledgement writes a plain 200 OK, or Respond builds a signed reply through
 * SendResponseMessage and WriteResponse. Progress is tracked in the inherited state field:
 * ReadRequest only runs below 1, Complete reads and processes below 2, and acknowledging sets 4.
 * SendAcknowledgement and Respond both signal completion, even when sending fails.
 */
namespace QueryRewriting {
    using System;
    
    
    /// <summary>Represents a channel for inbound requests.</summary>
    internal sealed class As4ServerEndpoint : As4EndpointBase {
        
        /// <summary>
        /// Stored and reported through the UsePrintWriter setting.
        /// </summary>
        private bool usePrintWriter = true;
        
        /// <summary>
        /// When non-empty, replies go to this file and take precedence over responseToString.
        /// </summary>
        private string responseToFile = "";
        
        /// <summary>
        /// When true, replies are kept in responseHeaders and responseBody; with neither this nor a
        /// response file set, sending fails with error 721.
        /// </summary>
        private bool responseToString = false;
        
        private string responseHeaders = "";
        
        private string responseBody = "";
        
        /// <summary>
        /// When non-empty, ReadRequest reads the whole request, headers included, from this file
        /// instead of a supplied stream.
        /// </summary>
        private string requestFile = "";
        
        /// <summary>
        /// When true, the outgoing reply XML is loaded back after it has been written.
        /// </summary>
        private bool updateOriginalSoapMessage = false;
        
        private bool useResponseEnd = false;
        
        private int responseCode = 0;
        
        /// <summary>
        /// Set only when the owner is a ServerListener; otherwise events are not forwarded.
        /// </summary>
        private ServerListener listener = null;
        public As4ServerEndpoint(object owner, object context) : 
                base("AS4Server", owner, context) {
            bool notListener = (!(owner is ServerListener));
            if ((notListener == false)) {
                this.listener = ((ServerListener)(owner));
            }
        }
        
        /// <summary>
        /// Does nothing once state has reached 1, so repeated calls, including the one inside
        /// ReadAndProcess, read the request at most once.
        /// </summary>
        public void ReadRequest() {
            System.Text.StringBuilder headers;
            string line;
            bool check = (this.state < 1);
            if ((check == false)) {
                return;
            }
            this.BeginOperation();
            this.Log(1, "Reading request.");
            this.requestFromFile = false;
            // A configured request file replaces any stream set through SetStream; an IOException
            // opening it becomes error 751.
            check = StringHelper.IsNullOrEmpty(this.requestFile);
            if ((check == false)) {
                try {
                    this.stream = new FileReaderStream(this.requestFile);
                    this.requestFromFile = true;
                }
                catch (System.IO.IOException ex) {
                    throw new As4Exception(751, As4Exception.GetMessage(ex));
                }
            }
            check = (this.stream != null);
            if ((check == false)) {
                this.Log(2, "Getting request stream from HTTP context.");
                throw new As4Exception(704, "There is not a current HTTP Context.");
            }
            // Headers already in headerList are used as they are; without them, only a file-based
            // request can supply headers, read from the top of the stream, and any other source
            // fails with 704.
            check = (this.headerList.Count > 0);
            if ((check == false)) {
                check = this.requestFromFile;
                if ((check == false)) {
                    throw new As4Exception(704, "There is not a current HTTP Context.");
                }
                headers = new System.Text.StringBuilder();
                try {
                    Log(2, "Reading header string from stream.");
                    // Lines are read until ReadLine returns an empty string or no bytes remain,
                    // with CRLF re-appended after each, leaving the stream at the start of the
                    // body.
                    do {
                        line = As4EndpointBase.ReadLine(this.stream);
                        check = (line.Length > 0);
                        if ((check == false)) {
                            break;
                        }
                        headers.Append(line);
                        headers.Append("\r\n");
                        check = (this.stream.Available() > 0);
                    }
                    while ((check == true));
                }
                catch (System.Exception ex) {
                    throw new As4Exception(ex);
                }
                // The collected header text is stored through SetRequestBody, which forwards it to
                // SetMessageData before ParseMessage runs.
                this.SetRequestBody(headers.ToString());
            }
            this.ParseMessage();
            this.Log(1, "Finished reading request.");
        }
        
        /// <summary>
        /// If acknowledgement messages are requested this sends the response.
        /// </summary>
        public void SendAcknowledgement() {
            // A state of 4 or more means an acknowledgement was already written, so a second call
            // only logs and returns.
            bool check = (this.state < 4);
            if ((check == false)) {
                this.Log(2, "Request was already acknowledged, no Ack will be sent.");
                return;
            }
            // receiptType 0 sends nothing and does not signal completion; 2 and 1 only choose the
            // log line, and any other value still sends the 200 OK.
            check = (this.receiptType == 0);
            if ((check == true)) {
                return;
            }
            check = (this.receiptType == 2);
            if ((check == false)) {
                check = (this.receiptType == 1);
                if ((check == true)) {
                    this.Log(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
                }
            }
            else {
                this.Log(1, "200 OK returned to client (no receipt requested).");
            }
            // Even when writing the OK fails, state becomes 4 and completion is signalled, so
            // anything waiting on it is released.
            try {
                SendOkResponse();
            }
            finally {
                this.state = 4;
                this.completion.Signal();
            }
        }
        
        /// <summary>
        /// Makes the response to the current client request available to send.
        /// </summary>
        public void Complete() {
            // A request not yet processed (state below 2) is read and processed first, then
            // lastMessage is exposed as the reply.
            bool processed = (this.state >= 2);
            if ((processed == false)) {
                this.ReadAndProcess();
            }
            this.SetReplyMessage(lastMessage);
        }
        
        /// <summary>Sets the message stream that contains request data.</summary>
        public void SetStream(CipherStream value) {
            this.stream = value;
        }
        
        public AssertionList GetHeaders() {
            AssertionList headers = this.headerList;
            return headers;
        }
        
        /// <summary>
        /// Same get-or-set pattern as the client: a get returns the value as text (booleans as True
        /// or False), a set stores it and returns an empty string, and unknown names go to the base
        /// class.
        /// </summary>
        protected internal override string GetProperty(ConfigReader2 setting) {
            bool check = (setting.IsNamed("UsePrintWriter") == false);
            if ((check == false)) {
                check = (setting.IsGet() == false);
                if ((check == false)) {
                    return ("" + usePrintWriter);
                }
                this.usePrintWriter = setting.GetBool();
            }
            else {
                check = (setting.IsNamed("responseToFile") == false);
                if ((check == false)) {
                    check = (setting.IsGet() == false);
                    if ((check == false)) {
                        return (responseToFile ?? "");
                    }
                    responseToFile = setting.GetString();
                }
                else {
                    check = (setting.IsNamed("responseToString") == false);
                    if ((check == false)) {
                        check = (setting.IsGet() == false);
                        if ((check == false)) {
                            return ("" + this.responseToString);
                        }
                        this.responseToString = setting.GetBool();
                        // Turning responseToString on also switches the response mode to 2;
                        // turning it off leaves the mode unchanged.
                        check = this.responseToString;
                        if ((check == true)) {
                            this.SetResponseMode(2);
                        }
                    }
                    else {
                        check = (setting.IsNamed("responseHeaders") == false);
                        if ((check == false)) {
                            check = (setting.IsGet() == false);
                            if ((check == false)) {
                                return (responseHeaders ?? "");
                            }
                            responseHeaders = setting.GetString();
                        }
                        else {
                            check = (setting.IsNamed("responseBody") == false);
                            if ((check == false)) {
                                check = (setting.IsGet() == false);
                                if ((check == false)) {
                                    return (this.responseBody ?? "");
                                }
                                this.responseBody = setting.GetString();
                            }
                            else {
                                check = (setting.IsNamed("RequestFile") == false);
                                if ((check == false)) {
                                    check = (setting.IsGet() == false);
                                    if ((check == false)) {
                                        return (requestFile ?? "");
                                    }
                                    requestFile = setting.GetString();
                                }
                                else {
                                    check = (setting.IsNamed("updateOriginalSoapMessage") == false);
                                    if ((check == false)) {
                                        check = (setting.IsGet() == false);
                                        if ((check == false)) {
                                            return ("" + updateOriginalSoapMessage);
                                        }
                                        updateOriginalSoapMessage = setting.GetBool();
                                    }
                                    else {
                                        check = (setting.IsNamed("responseCode") == false);
                                        if ((check == false)) {
                                            check = (setting.IsGet() == false);
                                            if ((check == false)) {
                                                return ("" + this.responseCode);
                                            }
                                            this.responseCode = setting.GetInt();
                                        }
                                        else {
                                            check = (setting.IsNamed("UseResponseEnd") == false);
                                            if ((check == false)) {
                                                check = (setting.IsGet() == false);
                                                if ((check == false)) {
                                                    return ("" + this.useResponseEnd);
                                                }
                                                this.useResponseEnd = setting.GetBool();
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
                }
            }
            return "";
        }
        
        /// <summary>
        /// Builds and writes a signed reply. An empty-partition error is added first when it
        /// applies, and the reply refers to the current message only for a non-signal message with
        /// receiptType 0.
        /// </summary>
        private void SendResponseMessage() {
            messageId = "";
            // Whether the request was processed is captured before state is reset to 0, because
            // the empty-partition check below depends on it.
            bool processed = (this.state == 2);
            this.state = 0;
            bool hasPending = false;
            int index;
            PartitionChannelEntry channel;
            ErrorEntry error;
            string refMessageId;
            string conversationId;
            SoapSecurityExtension extension;
            MessageWriter writer;
            TextBuffer headers;
            string message;
            // The scan stops at the first pending partition channel; hasPending is also passed to
            // the security extension.
            bool check = (this.partitionChannels != null);
            if ((check == true)) {
                for (index = 0; (index < this.partitionChannels.Count); index++) {
                    channel = ((PartitionChannelEntry)(this.partitionChannels[index]));
                    check = channel.IsPending();
                    if ((check == false)) {
                        continue;
                    }
                    hasPending = true;
                    break;
                }
            }
            // The EBMS:0006 error is added only when the request was processed, no channel is
            // pending and bit 1 of GetOptions is set; for example options 3 gives 3 & 1 = 1, so it
            // applies, while options 2 gives 0, so it does not.
            check = ((((processed == false) 
                        || (hasPending == true)) 
                        || ((1 
                                    == (1 & this.GetOptions())) == false)));
            if ((check == false)) {
                error = new ErrorEntry("EBMS:0006", 0, ("The MPC " + this.mpcName + " is empty."), "EmptyMessagePartitionChannel");
                error.SetRefToMessageId(GetReceivedMessageId());
                errors.Add(error);
            }
            refMessageId = "";
            conversationId = "";
            // With receiptType other than 0, no current message, or a signal message, the reply
            // carries empty reference and conversation ids.
            check = (((receiptType != 0) 
                        || (currentMessage == null)) 
                        || currentMessage.IsSignal());
            if ((check == false)) {
                refMessageId = currentMessage.GetMessageId();
                conversationId = currentMessage.GetConversationId();
            }
            extension = this.CreateSecurityExtension(this.responseMessageType, refMessageId, conversationId, false, hasPending);
            writer = null;
            try {
                headers = new TextBuffer();
                extension.WriteContentTypeHeader(headers);
                // The reply is always fully buffered through a MessageWriter under tempPath before
                // WriteResponse copies it out.
                writer = new MessageWriter(this.tempPath, "");
                extension.SetOutgoingStream(writer.GetOutputStream());
                extension.WriteOutgoingMessage();
                writer.Finish();
                check = (receiptType == 1);
                if ((check == true)) {
                    this.StoreOutgoingMessage(extension.GetOutputXml());
                }
                WriteResponse(headers.ToString(), writer);
                check = updateOriginalSoapMessage;
                if ((check == true)) {
                    this.LoadOutgoingMessage(extension.GetOutputXml());
                }
            }
            catch (System.Exception ex) {
                message = ("Could not send response: " + As4Exception.GetMessage(ex));
                this.Log(0, message);
                throw new As4Exception(1206, message);
            }
            finally {
                check = (extension == null);
                if ((check == false)) {
                    extension.ResetSession();
                }
                check = (writer == null);
                if ((check == false)) {
                    writer.Close();
                }
            }
        }
        
        /// <summary>
        /// The reply headers and body are also cleared, besides the base state.
        /// </summary>
        protected internal override void ResetState() {
            base.ResetState();
            this.replyHeaders = "";
            this.replyBody = "";
        }
        
        public override void OnInfo(string name, string value) {
            base.OnInfo(name, value);
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireInfo(name, value);
            }
        }
        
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
        /// OnEvent and OnArrayData reach only the listener; base handling is not called.
        /// </summary>
        public override void OnEvent(int level, string message) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireEvent(level, message);
            }
        }
        
        public override void OnArrayData(string name, string[] values, string id, bool[] flags) {
            bool noListener = (this.listener == null);
            if ((noListener == false)) {
                this.listener.FireArrayData(name, values, id, flags);
            }
        }
        
        /// <summary>Gets the body of the request.</summary>
        public string GetRequestBody() {
            string body = this.GetMessageData();
            return body;
        }
        
        /// <summary>Sets the body for the request.</summary>
        public void SetRequestBody(string value) {
            // Used by ReadRequest to store header text read from a request file.
            this.SetMessageData(value);
        }
        
        /// <summary>
        /// Sends the current response.
        /// </summary>
        public void Respond() {
            // Completion is signalled even if sending throws, so waiters are released either way.
            try {
                this.SendResponseMessage();
            }
            finally {
                this.completion.Signal();
            }
        }
        
        /// <summary>
        /// Sends the given response and headers to the correct output.  If
        /// a response file is set it writes the response to that file.
        /// If ResponseToString is true, it puts it in the ResponseBody and
        /// ResponseHeaders properties.
        /// </summary>
        protected internal void WriteResponse(string headers, MessageWriter writer) {
            // A response file wins: the buffered bytes are copied out and written with the
            // headers, and the method returns without touching the string properties.
            bool toFile;
            bool check = (StringHelper.IsNullOrEmpty(this.responseToFile) == false);
            if ((check == true)) {
                BufferUtils fileBuffer;
                fileBuffer = new BufferUtils();
                try {
                    writer.CopyTo(fileBuffer);
                    HttpUtil.WriteToFile(headers, fileBuffer.ToArray(), responseToFile);
                }
                catch (System.Exception ex) {
                    throw new As4Exception(ex);
                }
                return;
            }
            // Without a response file, string mode is required; otherwise error 721 is thrown
            // before anything is stored.
            toFile = responseToString;
            if ((toFile == false)) {
                throw new As4Exception(721, "There is no HTTP environment in which to send a response.");
            }
            responseHeaders = headers;
            BufferUtils stringBuffer;
            stringBuffer = new BufferUtils();
            try {
                // The body is decoded to text from the copied bytes; copy or decode failures are
                // wrapped in As4Exception.
                writer.CopyTo(stringBuffer);
                responseBody = StringHelper.DecodeBytes(stringBuffer.ToArray());
            }
            catch (System.Exception ex) {
                throw new As4Exception(ex);
            }
        }
        
        /// <summary>
        /// Sends a simple response (200 OK with no body) to the response
        /// file or to the response properties.
        /// </summary>
        protected internal void SendOkResponse() {
            // A response file gets the bytes of "200 OK" with empty headers and takes precedence
            // over string mode.
            bool toFile = (StringHelper.IsNullOrEmpty(responseToFile) == false);
            string body = "200 OK";
            byte[] bytes;
            bool check = (toFile == false);
            if ((check == false)) {
                bytes = StringHelper.EncodeString(body);
                HttpUtil.WriteToFile("", bytes, responseToFile);
                return;
            }
            check = responseToString;
            if ((check == false)) {
                throw new As4Exception(721, "There is no HTTP environment in which to send a response.");
            }
            // In string mode the header holds the character count of the body: "200 OK" gives
            // "Content-Length: 6".
            responseHeaders = ("Content-Length: " + body.Length);
            responseBody = body;
        }
        
        /// <summary>
        /// Reads the request and processes it.
        /// </summary>
        public void ReadAndProcess() {
            // ProcessMessage runs even when ReadRequest returned early because the request had
            // already been read.
            ReadRequest();
            ProcessMessage();
        }
    }
}
