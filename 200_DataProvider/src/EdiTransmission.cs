/*
 * Holds the settings of one transmission as public fields and private state, and routes named
 * configuration options to them. ApplyConfigOption answers a bare key with the current value and
 * otherwise stores the new value and returns an empty string, passing unknown keys to the base
 * class; several options live in the PgpMimeProcessor created in the constructor. Event callbacks
 * go to an optional IPgpEventHandler, error and byte output to an optional Ubr host, and status
 * lines are written through a FileLogger only when logOptions allows them.
 */
using System;

namespace DataProvider
{
    internal sealed class EdiTransmission : ComponentBase, IEdiSettings, IPgpEventHandler
    {
        public string SenderId = "";
        public string ReceiverId = "";
        public string ContactEmail = "";
        public string Subject = "";
        public string ProfileName = "";
        public string Protocol = "";
        public string Destination = "";
        public string Recipient = "";
        public string MessageId = "";
        private string inboundFileName = "";
        public string TransactionId = "";
        private ItemList parameters = new ItemList();
        private byte[] receiverKey = ByteConstants.DefaultKey;
        public byte[] PayloadBytes = ByteConstants.DefaultKey;
        public string Filename = "";
        private bool verifyHeaders = true;
        private bool logSteps = true;
        public string Hostname = "";
        protected internal FileLogger logWriter = null;
        private byte[] extraData = ByteConstants.DefaultKey;
        private string pathSuffix = "";
        private string requestParams = "";
        private string eventType = "";
        private X12FileSettings fileSettings = new X12FileSettings();
        private string orgLogPath = "";
        protected internal string alias = "";
        protected internal byte[] rawContent = ByteConstants.DefaultKey;
        private Ubr host = null;
        private IPgpEventHandler eventHandler = null;
        private PgpMimeProcessor pgpProcessor = null;
        /// <summary>
        /// Format pattern read and replaced through the TimeCFormat option.
        /// </summary>
        private string timeFormat = "yyyyMMddHHmmss";
        private string timeQualifier = "";
        private bool contentTypeInPayload = false;
        private bool encryptionRequired = false;
        private bool signatureRequired = false;
        private bool stringValueSet = false;
        private bool typedValueSet = false;
        /// <summary>
        /// Option names that LogOptionsContain looks for as substrings of logOptions.
        /// </summary>
        private static string AllOption = "all";
        private static string StatusOption = "status";
        private static string ErrorsOption = "errors";
        private static string RequestOption = "request";
        private static string PayloadOption = "payload";
        private static string ReceiptOption = "receipt";
        /// <summary>
        /// Status and error logging are on by default; the LogOptions key replaces the whole list.
        /// </summary>
        private string logOptions = "status,errors";

        public EdiTransmission(object testTime, object mngr) : base(mngr)
        {
            // The first argument is checked by runtime type: a Ubr becomes the host for WriteError
            // and WriteBytes, an IPgpEventHandler becomes the callback target, and one object can
            // fill both roles; anything else leaves both null, so those calls do nothing.
            if (testTime is Ubr)
            {
                host = (Ubr)testTime;
            }
            if (testTime is IPgpEventHandler)
            {
                eventHandler = (IPgpEventHandler)testTime;
            }
            // Both helpers receive this object before the constructor finishes; PGP options and
            // the log level are kept in pgpProcessor from here on.
            logWriter = new FileLogger(this);
            pgpProcessor = new PgpMimeProcessor(this, mngr);
        }

        /** Returns the log options as a comma-delimited string. */
        public string GetLogOptions()
        {
            string retVal = logOptions;
            return retVal;
        }

        public void SetLogOptions(string testWork)
        {
            // Stored as given; only the LogOptions config path lowercases the text, and
            // LogOptionsContain compares case-sensitively.
            logOptions = testWork;
        }

        /** Returns true if the log options contain "all" or the test string. */
        protected internal bool LogOptionsContain(string test)
        {
            // Plain ordinal substring search, so "all" anywhere enables every option and a name
            // inside a longer word also matches; with "status,errors", "status" gives true and
            // "payload" false.
            bool retVal = (logOptions.IndexOf(AllOption, StringComparison.Ordinal) != -1 || logOptions.IndexOf(test, StringComparison.Ordinal) != -1);
            return retVal;
        }

        public void LogMessage(string newPath)
        {
            // Only passes the text to the logger's directory template; nothing is written here.
            logWriter.SetDirectoryTemplate(newPath);
        }

        public void SetDestination(string newT)
        {
            Destination = newT;
        }

        public void SetSubject(string newF)
        {
            Subject = newF;
        }

        public string GetPgpProvider()
        {
            // Read from pgpProcessor, so it reflects what LoadProvider kept rather than a field of
            // this class.
            string retVal = pgpProcessor.GetProviderPath();
            return retVal;
        }

        public void SetPgpProvider(string testFtp)
        {
            pgpProcessor.LoadProvider(testFtp);
        }

        public bool IsEncryptionRequired()
        {
            bool retVal = encryptionRequired;
            return retVal;
        }

        public void SetEncryptionRequired(bool testVal)
        {
            encryptionRequired = testVal;
        }

        public bool IsSignatureRequired()
        {
            bool retVal = signatureRequired;
            return retVal;
        }

        public void SetSignatureRequired(bool testVal)
        {
            signatureRequired = testVal;
        }

        public void SetPgpKey(byte[] testName)
        {
            pgpProcessor.SetSignerCertificate(testName);
        }

        public void SetPgpData(byte[] testName)
        {
            pgpProcessor.SetCertificateBytes(testName);
        }

        public void SetAlias(string testName)
        {
            // Setting an alias also sets verifyHeaders back to true.
            this.verifyHeaders = true;
            alias = testName;
        }

        public void SetMessageId(string testName)
        {
            MessageId = testName;
        }

        public void SetErrorFile(string testName)
        {
            // Stores into TransactionId, the value TryAddTransactionId supplies.
            this.TransactionId = testName;
        }

        public string GetLogPath()
        {
            string retVal = logWriter.GetFileNameTemplate();
            return retVal;
        }

        public void SetLogPath(string currName)
        {
            logWriter.SetFileNameTemplate(currName);
        }

        public override int GetLogLevel()
        {
            // The log level is pgpProcessor's protocol version; the LogLevel option and these two
            // methods read and write the same value.
            int retVal = pgpProcessor.GetProtocolVersion();
            return retVal;
        }

        public override void SetLogLevel(int testVal)
        {
            pgpProcessor.SetProtocolVersion(testVal);
        }

        public bool TryAddTransactionId(TextBuilder2 s, string testName)
        {
            // Returns false and writes nothing unless StringHelper.sj(testName, "TransactionId")
            // holds.
            if (StringHelper.sj(testName, "TransactionId"))
            {
                s.byu(this.TransactionId);
                return true;
            }
            return false;
        }

        protected internal override string ApplyConfigOption(ConfigEntry s)
        {
            // Each branch answers a bare key with the current value as text and otherwise stores
            // the new value; booleans and integers become text through "" + value, so true reads
            // back as "True".
            if (s.KeyIs("TimeCFormat"))
            {
                if (s.IsBareKey())
                {
                    return timeFormat;
                }
                timeFormat = s.GetValue();
            }
            else if (s.KeyIs("TimeCQualifier"))
            {
                if (s.IsBareKey())
                {
                    return timeQualifier;
                }
                timeQualifier = s.GetValue();
            }
            else if (s.KeyIs("LogFilename"))
            {
                if (s.IsBareKey())
                {
                    return GetLogPath();
                }
                SetLogPath(s.GetValue());
            }
            else if (s.KeyIs("ContentTypeInPayload"))
            {
                if (s.IsBareKey())
                {
                    return "" + contentTypeInPayload;
                }
                contentTypeInPayload = s.GetBoolean();
            }
            else if (s.KeyIs("VerifyHeaders"))
            {
                if (s.IsBareKey())
                {
                    return "" + pgpProcessor.GetVerifyHeaders();
                }
                pgpProcessor.SetVerifyHeaders(s.GetBoolean());
            }
            else if (s.KeyIs("PGPProvider"))
            {
                if (s.IsBareKey())
                {
                    return GetPgpProvider();
                }
                // PGPProvider and LogOptions take GetRawValue, while the other keys use GetValue,
                // GetBoolean or GetInt.
                SetPgpProvider(s.GetRawValue());
            }
            else if (s.KeyIs("PGPProviderType"))
            {
                if (s.IsBareKey())
                {
                    return "" + pgpProcessor.GetEncryptionMode();
                }
                pgpProcessor.SetEncryptionMode(s.GetInt());
            }
            else if (s.KeyIs("ValidatePGPParams"))
            {
                if (s.IsBareKey())
                {
                    return "" + pgpProcessor.GetStrictMode();
                }
                pgpProcessor.SetStrictMode(s.GetBoolean());
            }
            else if (s.KeyIs("LogLevel"))
            {
                if (s.IsBareKey())
                {
                    return "" + GetLogLevel();
                }
                SetLogLevel(s.GetInt());
            }
            else if (s.KeyIs("RequireEncryption"))
            {
                if (s.IsBareKey())
                {
                    return "" + this.IsEncryptionRequired();
                }
                SetEncryptionRequired(s.GetBoolean());
            }
            else if (s.KeyIs("LogOptions"))
            {
                if (s.IsBareKey())
                {
                    return GetLogOptions();
                }
                // Lowercased with the invariant culture so it matches the lowercase option names.
                SetLogOptions(s.GetRawValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (s.KeyIs("RequireSignature"))
            {
                if (s.IsBareKey())
                {
                    return "" + this.IsSignatureRequired();
                }
                SetSignatureRequired(s.GetBoolean());
            }
            else
            {
                // Unknown keys go to the base class and its result is returned as is; handled keys
                // return an empty string after a set.
                return base.ApplyConfigOption(s);
            }
            return "";
        }

        public void WriteMessage(string testPath)
        {
            // The handler is called first, then a line goes to the ".log" output when status or
            // all is enabled; neither step depends on the other.
            if (eventHandler != null)
            {
                eventHandler.WriteMessage(testPath);
            }
            if (LogOptionsContain(StatusOption))
            {
                logWriter.WriteString(".log", testPath + ByteConstants.Q);
            }
        }

        public void ForwardMessage(string testPath, string testMsg, string[] extra)
        {
            if (eventHandler != null)
            {
                eventHandler.ForwardMessage(testPath, testMsg, extra);
            }
        }

        public void SetStringValue(string testPath, string testVal)
        {
            if (eventHandler != null)
            {
                eventHandler.SetStringValue(testPath, testVal);
            }
            // The flag is set even when no handler is attached.
            stringValueSet = true;
        }

        public void SetTypedValue(string testPath, string testMsg, string extra)
        {
            if (eventHandler != null)
            {
                eventHandler.SetTypedValue(testPath, testMsg, extra);
            }
            typedValueSet = true;
        }

        public void SetIntValue(string testPath, int testVal)
        {
            if (eventHandler != null)
            {
                eventHandler.SetIntValue(testPath, testVal);
            }
        }

        public void SetBinaryValue(long time, int maxChars, int dataLen, bool[] dataStatus)
        {
            if (eventHandler != null)
            {
                eventHandler.SetBinaryValue(time, maxChars, dataLen, dataStatus);
            }
        }

        public override void WriteError(int phase, string msg)
        {
            // Without a Ubr passed to the constructor, errors are dropped.
            if (host != null)
            {
                host.kX(phase, msg);
            }
        }

        public void WriteBytes(string apiMethod, byte[] outMsg)
        {
            // Routed like WriteError: dropped when no Ubr host was given.
            if (host != null)
            {
                host.ka(apiMethod, outMsg);
            }
        }
    }
}
