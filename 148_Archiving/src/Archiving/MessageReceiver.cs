/*
 * Receives a GISB-style HTTP post, unpacks its MIME form fields, removes any OpenPGP signing or
 * encryption layers, and builds the receipt returned to the sender. Run is the entry point.
 * ProcessRequest splits raw bytes into header text and body, ProcessMimeRequest fills the from,
 * to, version and receipt fields and the payload, and ProcessPgp verifies or decrypts that payload
 * before the EDI data is logged and written out. FinalizeResponse always follows and chooses a
 * plain text response or a multipart acknowledgement receipt. RequestStatus is shared state: each
 * failing check stores a status code there before throwing, and the receipt reports it.
 */
using System;
using System.Globalization;
using System.IO;

namespace Archiving
{
    // Connection specific receiver. This centralizes all communications with the receiving computer.
    internal sealed class MessageReceiver : NativeBaseClient, IReceiverContext, ArchiveBase
    {
        /// <summary>
        /// Sender code, taken from the "from" form field; ValidateFields rejects an empty value
        /// with EEDM100.
        /// </summary>
        public string FromCode = "";

        /// <summary>
        /// Receiver code from the "to" form field; ValidateFields rejects an empty value with
        /// EEDM101.
        /// </summary>
        public string ToCode = "";

        /// <summary>
        /// ResetState sets this to "1.4" and a "version" part replaces it. Receipt-disposition-to
        /// or receipt-report-type parts raise an empty or "1.4" value to "1.6". FinalizeResponse
        /// sends only a text response while it stays "1.4".
        /// </summary>
        public string Version = "";

        /// <summary>
        /// Reported as server-id in the receipt; BuildReceiptFields fills in "Default Server" when
        /// it is empty.
        /// </summary>
        public string ServerId = "";

        /// <summary>
        /// When the input format is "error", ProcessPgp stores the decoded payload text here
        /// instead of handing it to the EDI message.
        /// </summary>
        public string Result = "";

        /// <summary>
        /// A non-empty value is one of the conditions FinalizeResponse needs before it builds an
        /// acknowledgement receipt.
        /// </summary>
        public string ReceiptDispositionTo = "";

        /// <summary>
        /// Set to "pgp-signature" by CheckReceiptSecurity; BuildAcknowledgementReceipt signs the
        /// receipt only for that exact value.
        /// </summary>
        public string SignatureMethod = "";

        public string ReceiptReportType = "";

        /// <summary>
        /// Sent as request-status. It holds the EEDM code set by a failed check, or "ok" once
        /// ProcessPgp succeeds, and its first letter picks the acknowledgement title.
        /// </summary>
        public string RequestStatus = "";

        /// <summary>
        /// Progress notes appended by ParseHeaders and cleared by Reset.
        /// </summary>
        private String parseLog = "";

        /// <summary>
        /// Fifteen-digit identifier drawn fresh by ResetState for each processed request and
        /// reported as trans-id.
        /// </summary>
        public string TransactionId = "";

        /// <summary>
        /// Holds every named form part except input-data, as name and decoded text pairs, and is
        /// exposed through GetHeaders.
        /// </summary>
        private ObjectList formFields = new ObjectList();

        /// <summary>
        /// The input-data body; ProcessPgp replaces it with the unwrapped data.
        /// </summary>
        private byte[] payload = AuthenticatorBase.EmptyBytes;

        public byte[] response = AuthenticatorBase.EmptyBytes;

        public string responseHeaders = "";

        /// <summary>
        /// Stays true until ParseHeaders splits and checks the request. Supplying new request bytes
        /// or header text sets it back to true.
        /// </summary>
        private Boolean headersPending = true;

        /// <summary>
        /// Checked by ProcessRequest before it calls ProcessMimeRequest; Reset sets it back to
        /// true.
        /// </summary>
        private Boolean bodyPending = true;

        public string contentNote = "";

        protected internal ReceiptLog log = null;

        private byte[] rawContent = AuthenticatorBase.EmptyBytes;

        private string payloadContentType = "";

        /// <summary>
        /// Part headers of input-data. They are given to the PGP processor as content headers and,
        /// when nothing was unwrapped, are prefixed to an error-format Result.
        /// </summary>
        private string payloadHeaders = "";

        /// <summary>
        /// Raw receipt-security-selection value, which CheckReceiptSecurity validates.
        /// </summary>
        private string receiptSecuritySelection = "";

        private Attachment ediMessage = new Attachment();

        private string contentType = "";

        /// <summary>
        /// Header text of the request. When it is empty, SplitRequest separates it from
        /// requestBytes.
        /// </summary>
        protected internal string requestMessage = "";

        /// <summary>
        /// Request body, or the whole raw request while requestMessage is still empty.
        /// </summary>
        protected internal byte[] requestBytes = AuthenticatorBase.EmptyBytes;

        /// <summary>
        /// This sink and eventSink are taken from the owner in the constructor. Each stays null
        /// when the owner does not implement its interface, and the matching events are then
        /// dropped.
        /// </summary>
        private IReceiverEvents receiverEvents = null;

        private ArchiveBase eventSink = null;

        private PgpMimeProcessor pgp = null;

        /// <summary>
        /// Format passed to ReceiptLog.GetTimeStamp for time-c; the default gives 14 digits, from
        /// year through second. It is set through the TimeCFormat setting.
        /// </summary>
        private string timeFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Written as time-c-qualifier only when it is non-empty.
        /// </summary>
        private string timeQualifier = "";

        /// <summary>
        /// These option names are matched against logOptions by IsLogEnabled, where "all" enables
        /// every option.
        /// </summary>
        private static string OptionAll = "all";

        private static string OptionStatus = "status";

        private static string OptionErrors = "errors";

        private static string OptionRequest = "request";

        private static string OptionPayload = "payload";

        private static string OptionReceipt = "receipt";

        /// <summary>
        /// When set, FinalizeResponse moves the Content-Type header to the start of the response
        /// body.
        /// </summary>
        private Boolean contentTypeInPayload = false;

        /// <summary>
        /// Checked after ProcessPgp has unwrapped the payload, and only when the PGP processor mode
        /// is 1.
        /// </summary>
        private Boolean requireEncryption = false;

        private Boolean requireSignature = false;

        /// <summary>
        /// Set only by the SetUserId and SetRecipientUserId callbacks and cleared by ResetState and
        /// Reset. ProcessPgp's requirement checks and its error-format Result depend on these
        /// flags.
        /// </summary>
        private Boolean wasEncrypted = false;

        private Boolean wasSigned = false;

        /// <summary>
        /// Comma-separated, lower-case option names. Config lowercases new values so they match the
        /// constants.
        /// </summary>
        private string logOptions = "status,errors";

        /// <summary>
        /// The owner may implement IReceiverEvents, ArchiveBase, both or neither, and each
        /// interface is picked up on its own. The log and the PGP processor are both given this
        /// instance.
        /// </summary>
        public MessageReceiver(Object owner, Object context)
            : base(context)
        {
            if (owner is IReceiverEvents)
            {
                receiverEvents = (IReceiverEvents) owner;
            }

            if (owner is ArchiveBase)
            {
                eventSink = (ArchiveBase) owner;
            }

            log = new ReceiptLog(this);
            pgp = new PgpMimeProcessor(this, context);
        }

        // Set and get accessor methods for the non-public data members of this class.
        public string GetLogOptions()
        {
            string options = logOptions;
            return options;
        }

        public void SetLogOptions(string options)
        {
            logOptions = options;
        }

        /// <summary>
        /// This is a substring test. With "status,errors", IsLogEnabled("errors") is true and
        /// IsLogEnabled("request") is false, and any list containing "all" enables every option.
        /// </summary>
        protected internal bool IsLogEnabled(string option)
        {
            bool enabled = (((logOptions.IndexOf(OptionAll, StringComparison.Ordinal)) >= 0) || ((logOptions.IndexOf(option, StringComparison.Ordinal)) >= 0));
            return enabled;
        }

        public string GetFromCode()
        {
            string value = FromCode;
            return value;
        }

        public string GetToCode()
        {
            string value = ToCode;
            return value;
        }

        public string GetVersion()
        {
            string value = this.Version;
            return value;
        }

        public string GetResult()
        {
            string value = Result;
            return value;
        }

        public Attachment GetEdiMessage()
        {
            Attachment value = ediMessage;
            return value;
        }

        public string GetLogText()
        {
            string value = log.GetText();
            return value;
        }

        public string GetLogPath()
        {
            string value = log.GetPath();
            return value;
        }

        public void SetResult(string value)
        {
            log.SetResult(value);
        }

        public byte[] GetResponse()
        {
            byte[] value = this.response;
            return value;
        }

        public string GetResponseHeaders()
        {
            string value = responseHeaders;
            return value;
        }

        public string GetSignatureMethod()
        {
            string value = this.SignatureMethod;
            return value;
        }

        public void SetSignatureMethod(string value)
        {
            this.SignatureMethod = value;
        }

        public string GetServerId()
        {
            string value = this.ServerId;
            return value;
        }

        public void SetServerId(string value)
        {
            this.ServerId = value;
        }

        public string GetPgpProvider()
        {
            string value = pgp.GetStatusMessage();
            return value;
        }

        public void SetPgpProvider(string value)
        {
            pgp.SetUnsupportedParam(value);
        }

        public bool IsEncryptionRequired()
        {
            bool value = requireEncryption;
            return value;
        }

        public void SetEncryptionRequired(bool value)
        {
            requireEncryption = value;
        }

        public bool IsSignatureRequired()
        {
            bool value = requireSignature;
            return value;
        }

        public void SetSignatureRequired(bool value)
        {
            requireSignature = value;
        }

        /// <summary>
        /// A null body reads as an empty array.
        /// </summary>
        public byte[] GetRequestBytes()
        {
            byte[] value = requestBytes == null ? AuthenticatorBase.EmptyBytes : requestBytes;
            return value;
        }

        public byte[] GetPgpSignedData()
        {
            byte[] value = pgp.GetKeyRingData();
            return value;
        }

        public void SetPgpInput(byte[] value)
        {
            pgp.SetKeyRingData(value);
        }

        public byte[] GetPgpResult()
        {
            byte[] value = pgp.GetSecretKeyData();
            return value;
        }

        public void SetPgpOutput(byte[] value)
        {
            pgp.SetSecretKeyData(value);
        }

        /// <summary>
        /// Stores the bytes as the raw request, not as a response, and marks headers pending. If
        /// requestMessage is already set, the bytes are treated as the body only, because
        /// SplitRequest splits only when there is no header text.
        /// </summary>
        public void SetResponse(byte[] value)
        {
            headersPending = true;
            requestBytes = value;
        }

        public string GetRequestMessage()
        {
            string value = requestMessage;
            return value;
        }

        /// <summary>
        /// Marks headers pending so the next ParseHeaders checks the content type again against the
        /// new header text.
        /// </summary>
        public void SetRequestMessage(string value)
        {
            headersPending = true;
            requestMessage = value;
        }

        public string GetReceiptReportType()
        {
            string value = ReceiptReportType;
            return value;
        }

        public string GetRequestStatus()
        {
            string value = this.RequestStatus;
            return value;
        }

        public void SetRequestStatus(string value)
        {
            this.RequestStatus = value;
        }

        public string GetTransactionId()
        {
            string value = TransactionId;
            return value;
        }

        public void SetTransactionId(string value)
        {
            TransactionId = value;
        }

        public ObjectList GetHeaders()
        {
            ObjectList value = formFields;
            return value;
        }

        public string GetLogFilename()
        {
            string value = log.GetFilename();
            return value;
        }

        public void SetLogFilename(string value)
        {
            log.SetFilename(value);
        }

        /// <summary>
        /// The log level is kept in the PGP processor's timeout setting, so Reset, which replaces
        /// that processor, drops it.
        /// </summary>
        public override int GetLogLevel()
        {
            int value = pgp.GetTimeout();
            return value;
        }

        public override void SetLogLevel(int value)
        {
            pgp.SetTimeout(value);
        }

        public void SetPgpCredentials(string name, string value)
        {
            pgp.SetPgpParam(name, value);
        }

        /// <summary>
        /// A case-insensitive match on "TransactionId" appends the current id and returns true. Any
        /// other name leaves the builder unchanged and returns false.
        /// </summary>
        public bool WriteTransactionAttribute(EscapingBuilder builder, string name)
        {
            var notMatched = !ByteConverter.EqualsIgnoreCase(name, "TransactionId");
            if (!notMatched)
            {
                builder.Append(TransactionId);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Status logging writes the header text and body between markers to the .log output. The
        /// request option writes the same data without markers to .req.
        /// </summary>
        private void LogRequest()
        {
            Boolean disabled = (!IsLogEnabled(OptionStatus));
            if (!disabled)
            {
                log.WriteText(".log", "\r\n---BEGIN REQUEST---\r\n");
                log.WriteText(".log", requestMessage + "\r\n");
                log.WriteBytes(".log", requestBytes);
                log.WriteText(".log", "\r\n---END REQUEST---\r\n");
            }

            disabled = (!IsLogEnabled(OptionRequest));
            if (!disabled)
            {
                log.WriteText(".req", requestMessage + "\r\n");
                log.WriteBytes(".req", requestBytes);
            }
        }

        /// <summary>
        /// Payloads over 1,000,000 bytes put only their first 10,000 bytes in .log, with a note of
        /// the full length, and write the whole data to .dat under the status option. Smaller
        /// payloads go in full to .log under status and to .dat under payload.
        /// </summary>
        private void LogEdiData()
        {
            Boolean disabled = (!IsLogEnabled(OptionStatus));
            if (!disabled)
            {
                log.WriteText(".log", "\r\n---BEGIN EDI DATA---\r\n");
            }

            var data = ediMessage.GetData();
            var small = (data.Length <= 1000000);
            if (!small)
            {
                // This branch runs only for data over 1,000,000 bytes, so the source always holds
                // enough bytes for the 10,000-byte copy.
                var head = new byte[10000];
                ArrayUtil.Copy(data, 0, head, 0, head.Length);
                disabled = (!IsLogEnabled(OptionStatus));
                if (!disabled)
                {
                    log.WriteBytes(".log", head);
                    log.WriteText(".log", "\r\n\r\nEDI data truncated at " + head.Length + " bytes. Full length was " + data.Length + " bytes. Please see the .dat file for the full data.");
                    log.WriteBytes(".dat", data);
                    log.WriteText(".log", "\r\n---END EDI DATA---\r\n");
                }
            }
            else
            {
                disabled = (!IsLogEnabled(OptionStatus));
                if (!disabled)
                {
                    log.WriteBytes(".log", data);
                }

                disabled = (!IsLogEnabled(OptionPayload));
                if (!disabled)
                {
                    log.WriteBytes(".dat", data);
                }
            }
        }

        /// <summary>
        /// Each error goes to .err under the errors option and to .log under status; the default
        /// options turn both on.
        /// </summary>
        private void LogError(string message)
        {
            var disabled = (!IsLogEnabled(OptionErrors));
            if (!disabled)
            {
                log.WriteText(".err", "\r\nERROR: " + message + "\r\n");
            }

            disabled = (!IsLogEnabled(OptionStatus));
            if (!disabled)
            {
                log.WriteText(".log", "\r\nERROR: " + message + "\r\n");
            }
        }

        /// <summary>
        /// Hook called by EnsureRequest when no request body is present. It does nothing, so
        /// EnsureRequest's second check then throws 704.
        /// </summary>
        public void HandleMissingRequest()
        {
        }

        /// <summary>
        /// Parses the whole header text into a fresh list on every call and returns the value of
        /// the named header.
        /// </summary>
        private string GetRequestHeader(string name, Boolean required)
        {
            var headers = new ObjectList();
            MimeHeaderUtil.ParseHeaders(headers, requestMessage);
            string value = CmsEncoder.GetHeaderValue(headers, name);
            return value;
        }

        /// <summary>
        /// Only a Content-Type exactly equal to "multipart/form-data", ignoring case and with no
        /// parameters, is rejected with 703. A value with a boundary parameter passes.
        /// </summary>
        private void CheckContentType(Boolean required)
        {
            contentType = GetRequestHeader("Content-Type", required);
            Boolean invalid = ((contentType.ToLower(CultureInfo.InvariantCulture)).Equals("multipart/form-data"));
            if (invalid)
            {
                throw new EdiException(703, "Post does not appear to be a valid GISB post.");
            }
        }

        public void ThrowNoHttpEnvironment()
        {
            throw new EdiException(721, "There is no HTTP environment in which to send a response.");
        }

        /// <summary>
        /// Nothing is split when header text was supplied separately. Otherwise MessageSplitter
        /// separates the raw bytes into headers and body, and any exception from it becomes 702.
        /// </summary>
        private void SplitRequest()
        {
            Boolean noHeaders = (requestMessage.Equals(""));
            if (!noHeaders)
            {
                return;
            }

            noHeaders = (requestBytes == null);
            if (noHeaders)
            {
                throw new EdiException(704, "No message to process.");
            }

            try
            {
                var splitter = new MessageSplitter(requestBytes);
                requestMessage = splitter.HeaderText;
                requestBytes = splitter.Body;
            }
            catch (System.Exception)
            {
                throw new EdiException(702, "Request does not contain headers, or the headers could not be parsed.");
            }
        }

        /// <summary>
        /// Requires a non-empty body first. Splitting and the content type check run only while
        /// headersPending is set, but the note is appended on every call.
        /// </summary>
        public void ParseHeaders()
        {
            EnsureRequest();
            if (headersPending)
            {
                SplitRequest();
                CheckContentType(false);
                headersPending = false;
            }

            parseLog += "[GISBReceiver] Finished parsing headers.\r\n";
        }

        /// <summary>
        /// Checks both before and after HandleMissingRequest so that a body supplied by that hook
        /// is accepted. A null or empty body after the hook throws 704.
        /// </summary>
        private void EnsureRequest()
        {
            Boolean empty = ((requestBytes == null) || (requestBytes.Length == 0));
            if (empty)
            {
                HandleMissingRequest();
            }

            empty = ((requestBytes == null) || (requestBytes.Length == 0));
            if (empty)
            {
                throw new EdiException(704, "No request specified.");
            }
        }

        /// <summary>
        /// Finds name=" and returns the text up to the next double quote, or "" when the parameter
        /// or its closing quote is missing. For name "name" and form-data; name="from", the value
        /// starts 6 characters after the match (4 for the name, 2 for the equals sign and quote),
        /// and the call returns from.
        /// </summary>
        private string GetQuotedParameter(string name, string text)
        {
            Int32 start = text.IndexOf(name + "=\"", StringComparison.Ordinal);
            if (start == -1)
            {
                return "";
            }
            var valueStart = start + name.Length + 2;
            Boolean found = false;
            Int32 valueEnd = 0;
            var searchFrom = valueStart;
            while (!found)
            {
                valueEnd = text.IndexOf("\"", searchFrom, StringComparison.Ordinal);
                if (valueEnd == -1)
                {
                    return "";
                }

                var escapeIndex = -1;
                if ((escapeIndex == -1) || (escapeIndex >= valueEnd))
                {
                    found = true;
                }
                else
                {
                    searchFrom = valueEnd + 1;
                }
            }

            return ByteConverter.Substring(text, valueStart, valueEnd);
        }

        /// <summary>
        /// Keeps only the text after the last '/', '\' or ':' and trims it, so C:\in\order.edi
        /// gives order.edi. A result of "." or ".." becomes "", and null or "" is returned
        /// unchanged.
        /// </summary>
        private static string GetBaseFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var index = name.LastIndexOfAny(new[] { '/', '\\', ':' });
            var baseName = name.Substring(index + 1).Trim();
            return (baseName.Equals(".") || baseName.Equals("..")) ? "" : baseName;
        }

        /// <summary>
        /// Restores every per-request field and logOptions to their defaults and builds a new PGP
        /// processor from Owner. This drops anything set on the old processor, such as its timeout,
        /// mode and key data. The require flags and contentTypeInPayload keep their values.
        /// </summary>
        public void Reset()
        {
            FromCode = "";

            ToCode = "";

            this.Version = "";

            this.ServerId = "";

            Result = "";

            ReceiptDispositionTo = "";

            this.SignatureMethod = "";

            ReceiptReportType = "";

            this.RequestStatus = "";
            parseLog = "";

            TransactionId = "";
            formFields = new ObjectList();

            payload = AuthenticatorBase.EmptyBytes;

            this.response = AuthenticatorBase.EmptyBytes;

            responseHeaders = "";
            headersPending = true;

            bodyPending = true;

            this.contentNote = "";

            log.Reset();

            log.SetResult("");
            log.SetDescription("");

            rawContent = AuthenticatorBase.EmptyBytes;

            payloadContentType = "";

            payloadHeaders = "";

            receiptSecuritySelection = "";
            ediMessage = new Attachment();

            contentType = "";
            requestMessage = "";

            requestBytes = AuthenticatorBase.EmptyBytes;
            pgp = null;
            timeFormat = "yyyyMMddHHmmss";

            timeQualifier = "";

            wasSigned = false;

            wasEncrypted = false;

            logOptions = "status,errors";

            pgp = new PgpMimeProcessor(this, Owner);
        }

        /// <summary>
        /// Clears the per-message results before the form parts are read, sets the default version
        /// "1.4" and draws a new transaction id. ReceiptDispositionTo, ReceiptReportType and the
        /// receipt security selection keep their values.
        /// </summary>
        private void ResetState()
        {
            this.response = null;
            responseHeaders = "";
            Result = "";
            FromCode = "";
            ToCode = "";
            Result = "";
            payload = null;
            this.SignatureMethod = "";

            formFields.Clear();

            this.Version = "1.4";
            TransactionId = GenerateTransactionId();
            wasSigned = false;

            wasEncrypted = false;
        }

        /// <summary>
        /// An empty selection means the receipt is not signed. Any other value must contain
        /// "pgp-signature", ignoring case, or the status becomes EEDM113 and 663 is thrown. A match
        /// asks for a PGP-signed receipt.
        /// </summary>
        private void CheckReceiptSecurity()
        {
            var empty = (receiptSecuritySelection.Equals(""));
            if (empty)
            {
                return;
            }

            var selection = receiptSecuritySelection.ToLower(CultureInfo.InvariantCulture);
            if (selection.IndexOf("pgp-signature", StringComparison.Ordinal) == -1)
            {
                RequestStatus = "EEDM113: Invalid \"receipt-security-selection\"";
                throw new EdiException(663, "Did not understand receipt-security-selection in request: " + receiptSecuritySelection);
            }

            this.SignatureMethod = "pgp-signature";
        }

        /// <summary>
        /// Checks run in the order from, to, input format, data. The first missing value sets its
        /// EEDM code and throws 651, so a post missing both from and to reports only EEDM100.
        /// </summary>
        private void ValidateFields()
        {
            var missing = (FromCode.Equals(""));
            if (missing)
            {
                RequestStatus = "EEDM100: Missing \"from\" Common Code Identifier code";
                throw new EdiException(651, "From field not specified in message.");
            }

            missing = ToCode.Equals("");
            if (missing)
            {
                RequestStatus = "EEDM101: Missing \"to\" Common Code Identifier";
                throw new EdiException(651, "To field not specified in message.");
            }

            missing = ediMessage.GetFormat().Equals("");
            if (missing)
            {
                RequestStatus = "EEDM102: Missing input format";
                throw new EdiException(651, "Input format field not specified in message.");
            }

            missing = ((payload == null) || (payload.Length == 0));
            if (missing)
            {
                RequestStatus = "EEDM103: Missing data file";
                throw new EdiException(651, "Input data field not specified in message.");
            }
        }

        /// <summary>
        /// ParseHeaders runs before ResetState, so an empty request throws before any per-message
        /// field is cleared. Each part's name comes from its Content-Disposition and is compared in
        /// lower case. A repeated name overwrites the earlier value, while both entries stay in
        /// formFields.
        /// </summary>
        public void ProcessMimeRequest()
        {
            ParseHeaders();
            ResetState();
            var message = new MimeMessage2(null, new object());
            message.SetHeaders(requestMessage);
            message.SetBody(requestBytes);
            message.Parse();
            for (int index = 0; index < message.GetParts().Count; index++)
            {
                string disposition = message.GetPart(index).GetContentDisposition();
                string name = GetQuotedParameter("name", disposition);
                name = name.ToLower(CultureInfo.InvariantCulture);
                byte[] value = message.GetPart(index).GetBody();

                if (!name.Equals("input-data"))
                {
                    formFields.Add(new EntryItem(name, ByteConverter.BytesToString(value)));
                }

                if (name.Equals("from"))
                {
                    FromCode = ByteConverter.BytesToString(value);
                }

                if (name.Equals("to"))
                {
                    ToCode = ByteConverter.BytesToString(value);
                }

                if (name.Equals("input-format"))
                {
                    ediMessage.SetFormat(ByteConverter.BytesToString(value));
                }

                // Only this part keeps its raw bytes. Its content type, headers and file name are
                // kept for PGP processing and for writing, and GetBaseFileName strips any
                // directory from the file name.
                if (name.Equals("input-data"))
                {
                    payload = value;
                    payloadContentType = message.GetPart(index).GetContentType();
                    payloadHeaders = message.GetPart(index).GetHeaders();
                    ediMessage.SetFilename(GetBaseFileName(message.GetPart(index).GetFilename()));
                }

                if (name.Equals("version"))
                {
                    this.Version = ByteConverter.BytesToString(value);
                }

                // Both receipt fields raise an empty or "1.4" version to "1.6". A later version
                // part still overrides this, because parts are read in order.
                if (name.Equals("receipt-disposition-to"))
                {
                    if (this.Version.Length == 0 || this.Version.Equals("1.4"))
                    {
                        this.Version = "1.6";
                    }

                    ReceiptDispositionTo = ByteConverter.BytesToString(value);
                }

                if (name.Equals("receipt-report-type"))
                {
                    if (this.Version.Length == 0 || this.Version.Equals("1.4"))
                    {
                        this.Version = "1.6";
                    }

                    ReceiptReportType = ByteConverter.BytesToString(value);
                }

                if (name.Equals("receipt-security-selection"))
                {
                    receiptSecuritySelection = ByteConverter.BytesToString(value);
                }

                // Runs after every part and returns at once until a selection has been seen. An
                // invalid selection therefore throws while its own part is handled, before any
                // later part is read.
                CheckReceiptSecurity();

                // Any receipt-delivery-option part, whatever its value, ends processing with 771.
                if (name.Equals("receipt-delivery-option"))
                {
                    throw new EdiException(771, "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts");
                }
            }

            ValidateFields();
        }

        /// <summary>
        /// Removes OpenPGP layers from the payload in a loop that rereads the processor's content
        /// headers on each pass. A multipart/signed layer is verified and a multipart/encrypted
        /// layer is decrypted. A failed verification, including one that throws an EdiException,
        /// records EEDM604 and 732. A decryption failure records EEDM699 with its own exception.
        /// Errors are held until the end so that payload and Result are still filled first.
        /// </summary>
        private void ProcessPgp()
        {
            EdiException error = null;
            pgp.ClearData();
            pgp.SetContentHeaders(payloadHeaders);
            pgp.SetData(payload);
            var processed = false;
            const String signedType = "multipart/signed";
            const String encryptedType = "multipart/encrypted";
            while (true)
            {
                String headers = ((pgp.GetContentHeaders()).ToLower(CultureInfo.InvariantCulture));
                if (headers.IndexOf(signedType, StringComparison.Ordinal) != -1)
                {
                    processed = true;
                    var verified = true;
                    try
                    {
                        verified = pgp.VerifyMessage();
                    }
                    catch (EdiException)
                    {
                        verified = false;
                    }

                    if (!verified)
                    {
                        RequestStatus = "EEDM604: The signature could not be verified.";
                        error = new EdiException(732, "The signature could not be validated.");
                        break;
                    }
                }
                else if (headers.IndexOf(encryptedType, StringComparison.Ordinal) != -1)
                {
                    processed = true;
                    try
                    {
                        pgp.DecryptMessage();
                    }
                    catch (EdiException decryptError)
                    {
                        RequestStatus = "EEDM699: Decryption Error";
                        error = decryptError;
                        break;
                    }
                }
                else
                {
                    // This fallback runs only when no MIME layer was handled on an earlier pass.
                    // ASCII-armored text, matched exactly with CRLF line ends at both ends, is
                    // decrypted directly. Otherwise, text with a blank line that mentions a signed
                    // or encrypted type is split at its first CRLF CRLF into headers and body, and
                    // the loop runs again.
                    if (!processed)
                    {
                        try
                        {
                            var text = ByteConverter.BytesToText(pgp.GetData());
                            var armored = text.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", StringComparison.Ordinal) && text.EndsWith("\r\n-----END PGP MESSAGE-----\r\n", StringComparison.Ordinal);
                            if (armored)
                            {
                                pgp.DecryptMessage();
                            }
                            else
                            {
                                var lower = text.ToLower(CultureInfo.InvariantCulture);
                                var embedded = text.Contains("\r\n\r\n") && (lower.Contains("multipart/signed") || lower.Contains("multipart/encrypted"));
                                if (embedded)
                                {
                                    var split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                                    pgp.SetContentHeaders(ByteConverter.Substring(text, 0, split));
                                    // split + 4 skips the four characters of the blank-line
                                    // separator; headers ending at index 40 give a body starting
                                    // at 44.
                                    pgp.SetData(ByteConverter.TextToBytes(ByteConverter.SubstringFrom(text, split + 4)));
                                    continue;
                                }
                            }
                        }
                        catch (EdiException decryptError)
                        {
                            RequestStatus = "EEDM699: Decryption Error";
                            error = decryptError;
                        }
                    }

                    // Reached after a layer was already processed, for plain data, or after a
                    // fallback that decrypted or failed; the loop ends here.
                    break;
                }
            }

            // The requirement checks run only when there is no earlier error and the processor
            // mode is 1. The signature check runs second, so when both fail its EEDM604 and 667
            // replace the encryption error.
            if ((error == null) && (pgp.GetMode() == 1))
            {
                if (IsEncryptionRequired() && !wasEncrypted)
                {
                    RequestStatus = "EEDM602: File Not Encrypted.";
                    error = new EdiException(666, "The transmission was not encrypted.");
                }

                if (this.IsSignatureRequired() && !wasSigned)
                {
                    RequestStatus = "EEDM604: The transmission was not signed.";
                    error = new EdiException(667, "The transmission was not signed.");
                }
            }

            // The unwrapped data is taken even on error, so a failed request still leaves its data
            // in payload and in either Result or the EDI message.
            payload = pgp.GetData();
            if (ediMessage.GetFormat().ToLower(CultureInfo.InvariantCulture).Equals("error"))
            {
                Result = ByteConverter.BytesToString(payload);
                if (!(wasEncrypted || wasSigned))
                {
                    // Headers ending in CRLF get one more CRLF and headers without it get two, so
                    // exactly one blank line separates them from the text.
                    Result = payloadHeaders + (payloadHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n") + Result;
                }
            }
            else
            {
                ediMessage.SetData(payload);
            }

            if (error == null)
            {
                RequestStatus = "ok";
            }
            else
            {
                throw error;
            }
        }

        /// <summary>
        /// Opens the log on first use and resets it on later runs, then runs the steps in order.
        /// Any EdiException is written to the error logs before it is rethrown, while other
        /// exceptions pass through without being logged.
        /// </summary>
        public void ProcessRequest()
        {
            if (!(log.IsOpen()))
            {
                log.Open();
            }
            else
            {
                log.Reset();
            }

            EdiException error = null;
            try
            {
                EnsureRequest();
                if (headersPending)
                {
                    ParseHeaders();
                }

                if (bodyPending)
                {
                    ProcessMimeRequest();
                }

                LogRequest();
                var enabled = (IsLogEnabled(OptionStatus));
                if (enabled)
                {
                    log.WriteText(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
                }

                ProcessPgp();
                enabled = (IsLogEnabled(OptionStatus));
                if (enabled)
                {
                    log.WriteText(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
                }

                LogEdiData();
                // Output goes to a stream set on the EDI message, or else to a new EdiWriter on
                // its file name. The message data is cleared afterwards whether or not the write
                // succeeds. An I/O failure while writing becomes 751, and failures on close are
                // ignored.
                if ((ediMessage.GetStream() != null) || (ediMessage.GetFilename().Length > 0))
                {
                    var stream = ediMessage.GetStream();
                    try
                    {
                        try
                        {
                            if (stream == null)
                            {
                                stream = new EdiWriter(ediMessage.GetFilename());
                            }

                            stream.Write(ediMessage.GetData());
                        }
                        catch (IOException writeError)
                        {
                            throw new EdiException(751, EdiException.GetMessage(writeError));
                        }
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            try
                            {
                                stream.Close();
                            }
                            catch (IOException)
                            {
                            }
                        }

                        ediMessage.SetData(null);
                    }
                }
            }
            catch (EdiException processError)
            {
                LogError(EdiException.GetMessage(processError));
                error = processError;
            }

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// The first digit is 1 to 8 (Next(0, 8) returns 0 to 7, plus 1), followed by 14 digits
        /// from 0 to 8. The result is 15 characters with no leading zero, for example
        /// 384015270612348.
        /// </summary>
        private string GenerateTransactionId()
        {
            const int idLength = 15;
            string id = "";
            var random = new Random();
            id += (random.Next(0, 8) + 1);
            var position = 1;
            while (position < idLength)
            {
                id += random.Next(0, 9);
                position = position + 1;
            }

            return id;
        }

        private void LoadServerDefaults()
        {
            this.ServerId = "Default Server";
        }

        /// <summary>
        /// Each field is one name=value line ending in "*\r\n", such as "request-status=ok*\r\n".
        /// Each call takes its own timestamp, and an empty ServerId is filled with the default
        /// before it is used.
        /// </summary>
        private string BuildReceiptFields()
        {
            var noServer = this.ServerId.Equals("");
            if (noServer)
            {
                LoadServerDefaults();
            }

            var fields = "";
            fields += "time-c=" + ReceiptLog.GetTimeStamp(timeFormat) + "*\r\n";
            if ((timeQualifier != null) && (timeQualifier.Length > 0))
            {
                fields += "time-c-qualifier=" + timeQualifier + "*\r\n";
            }

            fields += "request-status=" + RequestStatus + "*\r\n";
            fields += "server-id=" + GetServerId() + "*\r\n";
            fields += "trans-id=" + GetTransactionId() + "*\r\n";
            var result = fields;
            return result;
        }

        /// <summary>
        /// Wraps the fields in html lines and sets only the response body; responseHeaders is left
        /// unchanged.
        /// </summary>
        public void BuildTextResponse()
        {
            var text = "<html>\r\n";
            text += BuildReceiptFields();
            text += "</html>\r\n";
            response = ByteConverter.StringToBytes(text);
        }

        /// <summary>
        /// Builds a multipart/report holding an HTML part titled by the status and a plain text
        /// copy of the same fields. When SignatureMethod is "pgp-signature", the assembled body and
        /// headers are signed and the signed output replaces them. The end marker is logged even if
        /// signing throws.
        /// </summary>
        public void BuildAcknowledgementReceipt()
        {
            var message = new MimeMessage2(null, this);
            var htmlPart = new MimePart();
            htmlPart.SetContentType("text/html");
            var html = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
            MimePart textPart;
            // Reads the first character of RequestStatus; an empty status, left when processing
            // failed before one was set, is read as 'E'. EEDM codes ("E...") give an Error title,
            // "W..." gives Warning, and anything else, such as "ok", gives Success.
            switch (RequestStatus.Length > 0 ? RequestStatus[0] : 'E')
            {
                case 'E':
                    html += "Error";
                    break;

                case 'W':
                    html += "Warning";
                    break;

                default:
                    html += "Success";
                    break;
            }

            html += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
            html += BuildReceiptFields();
            html += "\r\n</P> </BODY></HTML>\r\n";
            htmlPart.SetBody(ByteConverter.StringToBytes(html));
            message.GetParts().Clear();
            message.GetParts().Add(htmlPart);
            textPart = new MimePart();
            textPart.SetContentType("text/plain");
            textPart.SetBody(ByteConverter.StringToBytes(BuildReceiptFields()));
            message.GetParts().Add(textPart);
            message.SetContentType("multipart/report");
            message.SetContentTypeParameters("report-type=gisb-acknowledgement-receipt");
            message.Assemble();
            var unsigned = (!SignatureMethod.Equals("pgp-signature"));
            if (!unsigned)
            {
                pgp.ClearData();
                pgp.SetData(message.GetBody());
                pgp.SetContentHeaders(message.GetHeaders());
                try
                {
                    var enabled = (IsLogEnabled(OptionStatus));
                    if (enabled)
                    {
                        log.WriteText(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
                    }

                    pgp.SignMessage(true);
                }
                finally
                {
                    var enabled = (IsLogEnabled(OptionStatus));
                    if (enabled)
                    {
                        log.WriteText(".log", "\r\n---END PROCESS OPENPGP---\r\n");
                    }
                }

                response = pgp.GetData();
                responseHeaders = pgp.GetContentHeaders();
            }
            else
            {
                response = message.GetBody();
                responseHeaders = message.GetHeaders();
            }
        }

        /// <summary>
        /// Sends a text response for version "1.4", for an empty receipt-disposition-to, or for any
        /// report type other than "gisb-acknowledgement-receipt". The acknowledgement receipt is
        /// built only when none of these apply.
        /// </summary>
        public void FinalizeResponse()
        {
            if (Version.Equals("1.4"))
            {
                BuildTextResponse();
            }
            else if (ReceiptDispositionTo.Equals(""))
            {
                BuildTextResponse();
            }
            else
            {
                var notAcknowledgement = (!ReceiptReportType.Equals("gisb-acknowledgement-receipt"));
                if (notAcknowledgement)
                {
                    BuildTextResponse();
                }
                else
                {
                    BuildAcknowledgementReceipt();
                }
            }

            // With headers holding "Content-Type: multipart/report; ...", the body becomes that
            // header line, two CRLFs and then the old body, and the header itself becomes
            // text/plain. When responseHeaders holds no content-type header, for instance when it
            // is empty, nothing changes.
            if (contentTypeInPayload)
            {
                var headers = new ObjectList();
                MimeHeaderUtil.ParseHeaders(headers, responseHeaders);
                var header = MimeHeaderUtil.FindHeader(headers, "content-type");
                if (header != null)
                {
                    var buffer = new ArrayComparer(header.GetName() + ": " + header.GetValue());
                    buffer.Append(AuthenticatorBase.CrLfBytes).Append(AuthenticatorBase.CrLfBytes);
                    buffer.Append(response);
                    response = buffer.ToArray();
                    header.SetValue("text/plain");
                    responseHeaders = MimeHeaderUtil.FormatHeaders(headers);
                }
            }
        }

        /// <summary>
        /// FinalizeResponse runs in the finally block, so a receipt carrying the failure status is
        /// built even when processing fails. A processing error takes priority. A response error is
        /// reported only when processing succeeded, and an exception that is not an EdiException is
        /// wrapped as 801.
        /// </summary>
        public void Run()
        {
            EdiException error = null;
            try
            {
                ProcessRequest();
            }
            catch (EdiException processError)
            {
                error = processError;
            }
            finally
            {
                try
                {
                    FinalizeResponse();
                }
                catch (System.Exception responseError)
                {
                    if (error == null)
                    {
                        if (responseError is EdiException)
                        {
                            error = (EdiException) responseError;
                        }
                        else
                        {
                            error = new EdiException(801, EdiException.GetMessage(responseError));
                        }
                    }
                }
            }

            if (error != null)
            {
                throw error;
            }
        }

        /// <summary>
        /// Handles one named setting. A query returns the current value as text, with booleans as
        /// "True" or "False", while a set stores the value and returns "". Unknown names go to the
        /// base class.
        /// </summary>
        protected internal override string Config(ConfigItem item)
        {
            if (item.HasName("TimeCFormat"))
            {
                if (item.IsQuery())
                {
                    return timeFormat;
                }

                timeFormat = item.GetValue();
            }
            else if (item.HasName("TimeCQualifier"))
            {
                if (item.IsQuery())
                {
                    return timeQualifier;
                }

                timeQualifier = item.GetValue();
            }
            else if (item.HasName("LogFilename"))
            {
                if (item.IsQuery())
                {
                    return GetLogFilename();
                }

                SetLogFilename(item.GetValue());
            }
            else if (item.HasName("ContentTypeInPayload"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(contentTypeInPayload);
                }

                contentTypeInPayload = item.GetBoolValue();
            }
            else if (item.HasName("VerifyHeaders"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(pgp.GetHashHeaders());
                }

                pgp.SetHashHeaders(item.GetBoolValue());
            }
            else if (item.HasName("PGPProvider"))
            {
                if (item.IsQuery())
                {
                    return GetPgpProvider();
                }

                SetPgpProvider(item.GetStringValue());
            }
            else if (item.HasName("PGPProviderType"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(pgp.GetMode());
                }

                pgp.SetMode(item.GetIntValue());
            }
            else if (item.HasName("ValidatePGPParams"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(pgp.GetValidateParams());
                }

                pgp.SetValidateParams(item.GetBoolValue());
            }
            else if (item.HasName("LogLevel"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(GetLogLevel());
                }

                SetLogLevel(item.GetIntValue());
            }
            else if (item.HasName("RequireEncryption"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(IsEncryptionRequired());
                }

                SetEncryptionRequired(item.GetBoolValue());
            }
            else if (item.HasName("LogOptions"))
            {
                if (item.IsQuery())
                {
                    return GetLogOptions();
                }

                // Stored in lower case so that IsLogEnabled's ordinal search matches the
                // lower-case option names.
                SetLogOptions(item.GetStringValue().ToLower(CultureInfo.InvariantCulture));
            }
            else if (item.HasName("RequireSignature"))
            {
                if (item.IsQuery())
                {
                    return string.Concat(IsSignatureRequired());
                }

                SetSignatureRequired(item.GetBoolValue());
            }
            else
            {
                return base.Config(item);
            }

            return "";
        }

        /// <summary>
        /// Forwards the text to the owner's sink when there is one, and also writes it to .log
        /// under the status option.
        /// </summary>
        public void SetTextParam(string text)
        {
            var noSink = (eventSink == null);
            if (!noSink)
            {
                eventSink.SetTextParam(text);
            }

            var enabled = (IsLogEnabled(OptionStatus));
            if (enabled)
            {
                log.WriteText(".log", text + AuthenticatorBase.NewLine);
            }
        }

        public void AddRecipients(string name, string value, string[] recipients)
        {
            var noSink = (eventSink == null);
            if (!noSink)
            {
                eventSink.AddRecipients(name, value, recipients);
            }
        }

        /// <summary>
        /// Besides forwarding, marks the payload as encrypted; this is the only place wasEncrypted
        /// becomes true.
        /// </summary>
        public void SetUserId(string name, string value)
        {
            var noSink = (eventSink == null);
            if (!noSink)
            {
                eventSink.SetUserId(name, value);
            }

            wasEncrypted = true;
        }

        /// <summary>
        /// Besides forwarding, marks the payload as signed; this is the only place wasSigned
        /// becomes true.
        /// </summary>
        public void SetRecipientUserId(string name, string value, string detail)
        {
            var noSink = eventSink == null;
            if (!noSink)
            {
                eventSink.SetRecipientUserId(name, value, detail);
            }

            wasSigned = true;
        }

        public void SetNumericParam(string name, Int32 value)
        {
            var noSink = (eventSink == null);
            if (!noSink)
            {
                eventSink.SetNumericParam(name, value);
            }
        }

        public void ReportProgress(long total, int current, int percent, bool[] cancel)
        {
            var noSink = (eventSink == null);
            if (!noSink)
            {
                eventSink.ReportProgress(total, current, percent, cancel);
            }
        }

        /// <summary>
        /// Errors reach the owner only when it implements IReceiverEvents; otherwise they are
        /// dropped.
        /// </summary>
        public override void FireError(Int32 code, string message)
        {
            var noEvents = (receiverEvents == null);
            if (!noEvents)
            {
                receiverEvents.OnError(code, message);
            }
        }

        public void ForwardPayload(string name, Byte[] data)
        {
            var noEvents = (receiverEvents == null);
            if (!noEvents)
            {
                receiverEvents.OnPayload(name, data);
            }
        }
    }
}
