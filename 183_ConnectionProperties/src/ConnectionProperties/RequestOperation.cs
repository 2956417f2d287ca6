/*
 * Executes one HTTP request and routes the response into a record writer. Configure reuses or
 * creates OperationSettings, loads them from the input, builds the writer for the data format,
 * prepares URL, content types, authentication and client, then sends the request. During the send,
 * body bytes arrive through OnBytesReceived, are decoded by a CharDecoder and handed as characters
 * to the writer, which emits records back through OnRecordContext into the base WriteRecord chain.
 * Failures during the send are stored in lastException, and HandleError afterwards turns stored
 * errors, reader errors or a rejected short response into exceptions.
 */
namespace ConnectionProperties {
    internal partial class RequestOperation : OperationBase, IHttpEventHandler, IHttpContentHandler, ICharacterHandler, IRecordHandler, IContextHandler, IRowSource {
        public RequestClient Client;
        public ClientSettings Settings;
        public RowParserBase Writer;
        private CharDecoder decoder;
        private readonly string sourceName;
        /// <summary>
        /// Once set, it also stops further body handling in OnBytesReceived.
        /// </summary>
        protected internal System.Exception lastException = null;
        protected internal StringBuffer responseBuffer = new StringBuffer();
        /// <summary>
        /// Caps how much raw body is kept for the response check in HandleError; the decoder still
        /// receives every chunk.
        /// </summary>
        private int maxBufferedBytes = 1024;

        public RequestOperation() {
            sourceName = null;
            // Context is still null here, so this first decoder uses "utf-8".
            InitDecoder();
        }

        public override void Configure() {
            // Settings left in the context are reused, so values loaded earlier take precedence in
            // LoadFrom.
            if (this.Context.GetObject("OpSettings") != null) {
                Settings = (OperationSettings)this.Context.GetObject("OpSettings");
            }
            else {
                Settings = new OperationSettings();
            }

            // A failure to load settings is stored and raised only later by HandleError, after the
            // request has run.
            try {
                ((OperationSettings)Settings).LoadFrom(this.Context.GetInput());
                this.Context.SetObject("OpSettings", Settings);
            }
            catch (System.Exception e) {
                lastException = e;
            }

            // The writer is built from the format currently held in the settings, and that
            // writer's kind is then stored back as the data format.
            this.Writer = CreateWriter();
            ((OperationSettings)Settings).SetDataFormat(this.Writer.GetKind());
            // Post data and URL come from the settings loaded above; this must run before
            // RunRequest because it creates Client.
            ApplySettings(((OperationSettings)Settings).GetPostData(), Settings.GetUrl());
            if (((OperationSettings)Settings).UsesTransformSink() && this.Writer != null) {
                this.Writer.WriteObject(this);
            }

            // Rebuilt now that Context is set, so the charset property is honoured.
            InitDecoder();
            RunRequest(((OperationSettings)Settings).GetRequestType());
        }

        public virtual void ApplySettings(string b, string e) {
            // Calls this class's ParseCommandKind, which sets up URL and headers; the base
            // PrepareParameters still binds to the base method, because this one hides it with new
            // rather than overriding.
            this.ParseCommandKind(e);
            StartRequest(b);
        }

        public virtual void RunRequest(string b) {
            try {
                Client.Send(b);
            }
            catch (QueueException ex) {
                lastException = ex;
                // An aborted request counts as no error, so processing continues as if the send
                // finished.
                if (lastException is RequestOperation.RequestAborted) {
                    lastException = null;
                }
            }
            finally {
                // Runs whether or not the send failed: the shared settings are removed from the
                // context and the client closed.
                this.Context.SetObject("OpSettings", null);
                Client.Close();
            }

            // Called even with no error so that reader errors and the response check still run.
            this.HandleError(lastException);
        }

        public new virtual void ParseCommandKind(string b) {
            if (Settings == null) {
                Settings = new OperationSettings();
            }

            // Settings are loaded before the URL is set, so the URL argument is applied after
            // loading.
            Settings.Load(this.Context.GetInput(), TypeMapper.GetTableName(this.Context));
            Settings.SetUrl(b);
            Settings.SetStreaming(true);
            // Content types depend on the data format already stored in the settings.
            this.SetContentTypes();
            ApplyAuthentication();
        }

        public virtual void StartRequest(string b) {
            // Each call builds a new client and attaches this object as its handler.
            Client = new RequestClient(Settings);
            Client.SetHandler(this);
            Client.SetPostData(b);
        }

        public virtual void StartRequest(byte[] b) {
            Client = new RequestClient(Settings);
            Client.SetHandler(this);
            Client.SetPostData(b);
        }

        public virtual void FinishWriter() {
            try {
                Writer.Finish();
            }
            catch (QueueException ex) {
                lastException = ex;
            }
        }

        public virtual void SetContentTypes() {
            ParserKind mode = ((OperationSettings)Settings).GetDataFormat();
            if (mode == ParserKind.Default || mode == ParserKind.Json || mode == ParserKind.JsonPath ||
                mode == ParserKind.JsonFlatten || mode == ParserKind.JsonIndexed || mode == ParserKind.JsonDocument ||
                mode == ParserKind.UnSupported) {
                Settings.SetContentType("application/json");
                Settings.SetAccept("application/json");
            }
            else if (mode == ParserKind.Xml || mode == ParserKind.XmlPath || mode == ParserKind.XmlFlatten ||
                mode == ParserKind.XmlIndexed || mode == ParserKind.XmlDocument) {
                Settings.SetContentType("application/xml");
                Settings.SetAccept("application/xml");
            }
            else if (mode == ParserKind.Csv) {
                Settings.SetAccept("text/csv");
            }
        }

        public virtual RowParserBase CreateWriter() {
            RowParserBase ret = RowParserBase.Create(((OperationSettings)Settings).GetDataFormat(), this.Context);
            if (((OperationSettings)Settings).UsesTransformSink()) {
                ret.WriteObject(this);
            }

            return ret;
        }

        public virtual void HandleError(System.Exception b) {
            if (b != null) {
                // Checked in this order so a RetryableException is rethrown with its own type; any
                // other exception that is not a QueueException is wrapped with code
                // "ExecuteRequest".
                if (b is RetryableException) {
                    throw (RetryableException)b;
                }

                if (b is QueueException) {
                    throw (QueueException)b;
                }

                throw new QueueException("ExecuteRequest", PropertyNameValidator.GetMessage(b));
            }

            // With no stored error, a reader error is reported when the writer has a reader;
            // otherwise results of zero or one row trigger a check of the buffered response.
            if (this.Writer.Reader != null) {
                System.Exception e = this.Writer.Reader.GetError();
                if (e != null) {
                    throw new QueueException("ExecuteRequest", PropertyNameValidator.GetMessage(e));
                }
            }
            else if (this.Writer.RowCount == 0 || this.Writer.RowCount == 1) {
                ResponseValidator validator = new ResponseValidator(Client, Settings);
                validator.SetCheckStatus(true);
                // The validator sees only the bytes kept under the maxBufferedBytes cap.
                validator.SetResponse(responseBuffer.GetContent());
                // When the __httptestfile property is set the buffer is cleared after being handed
                // over.
                if (!PropertyNameValidator.IsNullOrEmpty(this.Context.GetProperty("__httptestfile"))) {
                    responseBuffer.Clear();
                }

                if (!PropertyNameValidator.IsNullOrEmpty(validator.GetError())) {
                    throw new QueueException("500", validator.GetError());
                }
            }
        }

        public virtual void ApplyAuthentication() {
            // token is preferred; authtoken is used only when token is empty.
            string t = this.Context.GetProperty("token");
            if (PropertyNameValidator.IsNullOrEmpty(t)) {
                t = this.Context.GetProperty("authtoken");
            }

            string u = this.Context.GetProperty("user");
            string p = this.Context.GetProperty("password");
            bool basicAuth = PropertyNameValidator.EqualsIgnoreCase(this.Context.GetProperty("authscheme"), "basic");
            // Precedence: a bearer token beats basic credentials; with neither, only authscheme
            // "none" avoids an error.
            if (!PropertyNameValidator.IsNullOrEmpty(t)) {
                Settings.SetAuthorization("Bearer " + t);
            }
            else if(basicAuth && (u != null || p != null)) {
                // Example: user "u" and no password encode "u:", since a null interpolates as an
                // empty string.
                Settings.SetAuthorization("Basic " + PropertyNameValidator.ToBase64($"{u}:{p}"));
            }
            else if (!PropertyNameValidator.EqualsIgnoreCase(this.Context.GetProperty("authscheme"), "none")) {
                if (basicAuth) {
                    // Basic scheme chosen but both user and password are null.
                    throw ErrorFactory.CreateError("500", "Username and Password must be specified.");
                }
                else {
                    throw ErrorFactory.CreateError("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
                }
            }
        }

        private void InitDecoder() {
            // Falls back to "utf-8" when there is no context, no charset property, or reading it
            // throws QueueException.
            var charSetOption = "utf-8";
            if (this.Context != null) {
                try {
                    var charSet = this.Context.GetProperty("charset");
                    if (!PropertyNameValidator.IsNullOrEmpty(charSet)) {
                        charSetOption = charSet;
                    }
                }
                catch (QueueException) {
                }
            }

            // This object is the decoder's character handler, so decoded text reaches
            // OnCharacters.
            this.decoder = new CharDecoder(4096, charSetOption, this.sourceName, this);
            // The file writer's encoding field is kept in step with the decoder's charset.
            if (this.Writer is FileResultWriter) {
                ((FileResultWriter)this.Writer).SetEncoding(charSetOption);
            }
        }

        public virtual void OnProgress(int a, string b) {
        }

        public virtual void OnWarning(string a, int b, string c) {
        }

        public virtual void OnNotice(int a, string b) {
        }

        public virtual void OnComplete(int a) {
            // Only completion of kind 1 finishes the writer; other kinds are ignored.
            if (a == 1) {
                FinishWriter();
            }
        }

        public virtual void OnMessageText(int a, string b) {
        }

        public virtual void OnResponseHeader(string a, string b) {
            if (PropertyNameValidator.EqualsIgnoreCase(a, "Content-Type")) {
                // The full Content-Type value goes to the writer before any charset is parsed.
                this.Writer.AppendText(b);
                if (b.ToLower().Contains("charset")) {
                    // Figure out content-type charset if it exists.
                    var charSet = StringHelper.Substring(b, b.IndexOf("charset") + 8);
                    // Parameters after the charset are dropped, e.g. "utf-8; x=y" becomes "utf-8".
                    if (charSet.Contains(";")) {
                        charSet = StringHelper.Substring(charSet, 0, charSet.IndexOf(";"));
                    }

                    // windows-31j is mapped to shift_jis before normalising.
                    if (PropertyNameValidator.EqualsIgnoreCase(charSet, "windows-31j")) {
                        charSet = "shift_jis";
                    }

                    charSet = PropertyNameValidator.NormalizeCharset(charSet);
                    try {
                        // The new decoder replaces the one from InitDecoder for the rest of the
                        // body.
                        this.decoder = new CharDecoder(4096, charSet, this.sourceName, this);
                        if (this.Writer is FileResultWriter) {
                            ((FileResultWriter)this.Writer).SetEncoding(charSet);
                        }
                    }
                    catch (System.Exception e) {
                        // A charset the decoder rejects is logged as a warning and InitDecoder
                        // restores the default charset; a logging failure is ignored.
                        try {
                            var conn = (ConnectionInfo)this.Context.GetObject("connection");
                            var lgr = conn.GetLogger();
                            lgr.Log(3, LogLevel.Warning, e);
                        }
                        catch (QueueException) {
                        }

                        InitDecoder();
                    }
                }
            }
        }

        public virtual void OnAlert(int a, string b, string c) {
        }

        public virtual void OnColumnInfo(string a, bool[] b) {
        }

        public virtual void OnRowInfo(string a, string b, string c, string d, string md, bool v) {
        }

        // Content
        public virtual void OnBinaryData(byte[] a, string b, string c, string d, bool[] e) {
        }

        public virtual void OnText(string a) {
        }

        public virtual void OnFlush(int a) {
            // A flush discards the bytes kept for the response check.
            responseBuffer.Clear();
        }

        public virtual void OnDataBlock(string a, int b, string c) {
        }

        public virtual void OnBytesReceived(int a, long b, int c, byte[] d) {
            // Only event kind 1 is handled, and nothing more once an error is stored.
            if (a == 1 && lastException == null) {
                try {
                    // The whole chunk is appended while the buffer is below the cap, so it can
                    // overshoot: at length 1000 a 500-byte chunk is still kept, and later chunks
                    // are not.
                    if (responseBuffer.Length() < maxBufferedBytes) {
                        responseBuffer.Append(d);
                    }

                    decoder.Write(d, 0, d.Length);
                }
                catch (System.Exception e) {
                    // Decoding errors are stored for HandleError instead of thrown out of the
                    // callback.
                    lastException = e;
                }
            }
        }

        public virtual void OnCharacters(char[] a, int b, int c) {
            // Decoded characters go straight to the writer.
            this.Writer.WriteChars(a, b, c);
        }

        public virtual void OnRecordContext(ContextHandle a) {
            // Records the writer emits pass through the transformer chain in WriteRecord.
            WriteRecord(a.GetOutput());
        }

        public virtual void OnRecords(ItemList2<IItem> a) {
        }
    }
}
