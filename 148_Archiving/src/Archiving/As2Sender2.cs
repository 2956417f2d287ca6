/*
 * Builds AS2 messages, sends them over HTTP and checks the MDN receipts that come back, with
 * optional signing, encryption, compression, multipart attachments, certificate-exchange (CEM)
 * messages and resumable restart sends. A send runs PrepareMessage, which resolves the payload,
 * picks the signing and MIC algorithms, builds the AS2 headers and passes the data through
 * CryptoEngine. SendStream then posts the result and hands the reply to VerifyMdnCore and
 * CheckDisposition. ContentMic and micAlgorithm carry the MIC computed at send time into receipt
 * checking; for receipts that arrive later, VerifyReceipt or SaveAsyncState read them back from
 * info files. Settings arrive through typed setters, trading-partner profiles or the name-based
 * ApplySetting dispatcher, and log output goes through MessageLog, filtered by the logOptions
 * string.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Archiving 
{
    /// <summary>
    /// Holds one sender's configuration together with the state of the message in flight. An
    /// instance is reused across sends, so MessageId, ContentMic, ReceivedMdn and OutgoingHeaders
    /// describe the most recent message only. Callbacks from the base client arrive through the On*
    /// overrides and are forwarded to eventSink.
    /// </summary>
    internal class As2Sender2 : EngineInfoProvider, IReceiverContext, ISenderEvents, ICmsCallbacks 
    {
        /// <summary>
        /// Target for every forwarded event. It is set only when the owner is a ComponentBase2;
        /// otherwise it stays null and each On* handler drops its event.
        /// </summary>
        private ComponentBase2 eventSink;
        /// <summary>
        /// MIC of the outgoing content, held as Latin-1 text bytes without the algorithm name.
        /// PrepareMessage clears it, and it is filled from CryptoEngine after encoding or from a
        /// stored info file through ParseReceivedMic. CheckDisposition compares it with the MDN's
        /// Received-Content-MIC.
        /// </summary>
        protected internal byte[] ContentMic = null;
        /// <summary>
        /// Describes the payload to send. PrepareMessage reads it in this order: an input stream,
        /// then a file path, then in-memory bytes.
        /// </summary>
        public SendRequest Payload = new SendRequest();
        /// <summary>
        /// Holds the CEM request id and detail entries used by SendCemRequest, SendCemResponse and
        /// BuildCemPayload.
        /// </summary>
        private CemRequestManager cemManager = new CemRequestManager();
        /// <summary>
        /// Loaded profile text for our own side, kept until a partner profile is also set so that
        /// ApplyProfiles can apply both together.
        /// </summary>
        private string localProfile = "";
        private string partnerProfile = "";
        protected internal bool UseDefaults = true;
        public string As2From = "";
        public string As2To = "";
        public string As2Version = "1.2";
        public string MdnTo = "";
        /// <summary>
        /// Default MDN request: a signed receipt, with sha-256 listed before sha1.
        /// ParseMicAlgorithm picks whichever name appears first, so with no SigningAlgorithm set
        /// this string yields sha-256.
        /// </summary>
        public string MdnOptions = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
        public string AsyncMdnUrl = "";
        /// <summary>
        /// When non-empty, overrides the payload's own content type in the outgoing headers.
        /// BuildMultipartPayload sets it to the multipart/related type. Reset does not clear it, so
        /// a value set by one send stays in force for later sends.
        /// </summary>
        public string ContentType = "";
        /// <summary>
        /// The MDN being verified: built from the HTTP reply in SendStream, or set by ParseMdn for
        /// a receipt delivered later. It is null until one exists.
        /// </summary>
        protected internal MimeMessage ReceivedMdn = null;
        /// <summary>
        /// Empty placeholder returned by GetMdn while no MDN has been received, so callers get a
        /// message object rather than null.
        /// </summary>
        protected internal MimeMessage DefaultMdn = new MimeMessage();
        /// <summary>
        /// Comma-free substring filter checked by IsLogEnabled. The default "all" turns on every
        /// log category.
        /// </summary>
        private string logOptions = LogOptionAll;
        private bool logHeadersSeparately = false;
        public string SigningAlgorithm = "";
        /// <summary>
        /// Per-message log writer. It takes file suffixes such as .log, .err, .mdn and .req, and
        /// its open state decides whether a new entry is started.
        /// </summary>
        protected internal ReceiptLog MessageLog = null;
        public string AsyncMdnInfoDir = "";
        public string RestartInfoDir = "";
        /// <summary>
        /// 0 means no compression and 1 means compress. SetCompressionFormat rejects any other
        /// value.
        /// </summary>
        public int CompressionFormat = 0;
        private ObjectList attachments = new ObjectList();
        /// <summary>
        /// Primary certificate used to check receipt signatures. VerifyMdnCore replaces it with the
        /// signer certificate the decoder reports.
        /// </summary>
        public KeyMaterial ReceiptSignerCert = null;
        /// <summary>
        /// Second slot for a receipt signer, used while receiptSignerCertType is 1. Both slots are
        /// offered to the decoder together.
        /// </summary>
        private KeyMaterial alternateReceiptSignerCert = null;
        /// <summary>
        /// Chooses which receipt signer slot GetReceiptSignerCert and SetReceiptSignerCert act on:
        /// 1 selects the alternate slot and any other value the primary one. Set it before the
        /// certificate.
        /// </summary>
        private int receiptSignerCertType = 0;
        /// <summary>
        /// Id of the message built last. PrepareMessage regenerates MessageId when it matches, so
        /// consecutive sends from one instance do not reuse a Message-Id.
        /// </summary>
        private string lastMessageId = "";
        /// <summary>
        /// File-system form of the message id: hashed when hashLogNames is set, otherwise made
        /// directory-safe. It names async MDN info files and is inserted for the MessageId
        /// placeholder.
        /// </summary>
        public string EncodedMessageId = "";
        public string MessageId = "";
        /// <summary>
        /// When set, message ids are turned into SHA-1 based names by HashMessageId before they are
        /// used as file or log names.
        /// </summary>
        private bool hashLogNames = false;
        /// <summary>
        /// When set, FillOutgoingValue wraps the encoded id in braces.
        /// </summary>
        private bool quoteEncodedMessageId = true;
        protected internal bool MessageIdFromUser = false;
        private bool binarySignature = false;
        /// <summary>
        /// headerNames and headerValues are parallel lists: index i of one belongs to index i of
        /// the other. AddHeader keeps them in step, and every lookup reads a value by the index
        /// found in headerNames.
        /// </summary>
        private ObjectList headerNames = new ObjectList();
        private ObjectList headerValues = new ObjectList();
        public string Subject = "";
        protected internal string DebugLog = "";
        /// <summary>
        /// The names used for the AS2 identity headers. An empty As2ToHeader drops the whole AS2
        /// block from BuildHeaders, and an empty header name also disables the matching non-empty
        /// check in PrepareMessage.
        /// </summary>
        protected internal string As2FromHeader = "AS2-From";
        protected internal string As2ToHeader = "AS2-To";
        protected internal string As2VersionHeader = "AS2-Version";
        protected internal string EdiintFeaturesHeader = "EDIINT-Features";
        /// <summary>
        /// Advertised in the EDIINT-Features header of every message that carries the AS2 header
        /// block.
        /// </summary>
        protected internal string EdiintFeatures = "CEM, multiple-attachments, AS2-Reliability";
        /// <summary>
        /// Requests transfer encoding type 2 on MIME parts and a separate wrapping path in
        /// PrepareMessage when nothing is signed, encrypted or compressed.
        /// </summary>
        protected internal bool ApplyB64Encoding = false;
        /// <summary>
        /// Header names that BuildHeaders never copies from the custom list, because they are
        /// written from dedicated fields or set through HTTP setters. The 16 slots are filled
        /// exactly by InitStandardHeaders.
        /// </summary>
        private string[] standardHeaders = new string[16];
        /// <summary>
        /// Complete header text for the current send: AS2 headers, custom headers and the envelope
        /// headers from CryptoEngine. It is passed to SetOtherHeaders before posting.
        /// </summary>
        protected internal string OutgoingHeaders = "";
        /// <summary>
        /// Name of a stored restart send. SaveAsyncState sets it from the recipient and the MIC,
        /// and it is sent as the Etag header so the server can report how much of the body it
        /// already holds.
        /// </summary>
        private string etag = "";
        private bool acceptAnySignerCert = false;
        /// <summary>
        /// Chooses what SetSslCert and GetSslCert act on: 1 targets SslAcceptServerCert, and any
        /// other value targets the client certificate of the base class.
        /// </summary>
        private int sslAcceptServerCertType = 0;
        /// <summary>
        /// Reused builder for attachment messages. Its parts are cleared before each build and
        /// released afterwards.
        /// </summary>
        private MimeMessage2 multipartBuilder = null;
        protected internal SmimeEncoder CryptoEngine = null;
        /// <summary>
        /// When non-empty, BufferStream spools the message to a temp file in this directory instead
        /// of memory.
        /// </summary>
        private string encodeToTempDir = "";
        /// <summary>
        /// Temp file created by BufferStream. It is kept open for reading until SendStream or
        /// PostToFile deletes it after the send.
        /// </summary>
        private FileHelper tempFile = null;
        private bool sendContentTransferEncoding = true;
        /// <summary>
        /// Byte count of the last BufferStream run. PostToFile uses it as the Content-Length.
        /// </summary>
        private long bufferedLength = 0L;
        /// <summary>
        /// Decides whether PostToFile writes a full HTTP request (headers and body) or the body
        /// alone.
        /// </summary>
        private bool includeHeaders = true;
        /// <summary>
        /// Request headers recorded by PostToFile when it writes the body without headers. They are
        /// exposed through the MessageHeaders query.
        /// </summary>
        private string messageHeaders = "";
        /// <summary>
        /// 0 for ordinary payloads, 1 for a CEM request and 2 for a CEM response. The CEM senders
        /// and PostToFile set it only for one build and then restore 0.
        /// </summary>
        private int cemMode = 0;
        private string customData = "";
        /// <summary>
        /// When set, CheckDisposition skips its processed/warning checks altogether.
        /// </summary>
        private bool allowMdnWarnings = false;
        /// <summary>
        /// Decides whether header parameters such as filename and boundary are wrapped in double
        /// quotes. When it is off, quotes are also stripped from the envelope headers.
        /// </summary>
        private bool useQuotesInHeaders = true;
        private bool normalizeMic = false;
        private bool acceptAnyHashAlgorithm = false;
        private string requiredSignatureAlgorithms = "";
        private string rsaHashAlgorithm = "sha256";
        private string mgf1HashAlgorithm = "";
        private string oaepParams = "";
        /// <summary>
        /// Decoder from the last signed-receipt check. SetReceiptSignerCert pushes updated signer
        /// lists into it when it exists.
        /// </summary>
        private CmsDecoder receiptDecoder = null;
        /// <summary>
        /// Code for the MIC hash: 0 none, 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6
        /// sha-512. UpdateMicAlgorithm and ParseReceivedMic set it; GetOriginalMic and
        /// CheckDisposition read it.
        /// </summary>
        private int micAlgorithm = 0;
        /// <summary>
        /// Copy of the outgoing body, collected through OnPartReceived. It exists only while an
        /// InSitu test is active, for raw .uld files.
        /// </summary>
        protected internal ArrayComparer OutgoingBodyBuffer = null;
        /// <summary>
        /// Copy of the raw HTTP reply body, collected through OnBodyReceived. SendStream recreates
        /// it before each post.
        /// </summary>
        protected internal ArrayComparer IncomingBodyBuffer = null;
        protected internal string InSituMyId = "";
        protected internal string InSituDataDir = "";
        protected internal string InSituRequestDir = "";
        protected internal string InSituLogDir = "";
        protected internal string InSituStatusDir = "";
        protected internal string InSituArchiveDir = "";
        protected internal string InSituPayloadDir = "";
        protected InSituTest CurrentInSituTest = null;
        protected InSituInfo CurrentInSituInfo = null;
        /// <summary>
        /// True while VerifyMdnCore checks a receipt that arrived later. WriteInSituFile then
        /// writes the MDN's own header and body instead of the HTTP reply buffers.
        /// </summary>
        private bool verifyingReceipt = false;

        /// <summary>
        /// Sets protocol defaults: HTTP 1.1, a fixed User-Agent, a 256 KiB buffer and a timestamped
        /// log file name. A message id is generated here, so a fresh instance can send without
        /// SetMessageId.
        /// </summary>
        public As2Sender2(object owner, object context) : base(owner, context) 
        {
            if (owner is ComponentBase2) 
            {
                eventSink = (ComponentBase2)owner;
            }

            MessageLog = new ReceiptLog(this);
            multipartBuilder = new MimeMessage2(null, context);
            this.CryptoEngine = new SmimeEncoder(context);
            GenerateMessageId();
            InitStandardHeaders();
            SetHttpVersion("1.1");
            SetUserAgent("IPWorks EDI AS2Sender Component - www.component-vendor.example");
            SetBufferSize(262144);
            MessageLog.SetFilename("%Timestamp%-sent");
        }

        /// <summary>
        /// Copies the current header-name fields into standardHeaders. Changing As2ToHeader or its
        /// siblings afterwards does not update the list unless this virtual method runs again.
        /// </summary>
        protected internal virtual void InitStandardHeaders() 
        {
            int index = 0;
            standardHeaders[ index++] = "Accept";
            standardHeaders[ index++] = "From";
            standardHeaders[ index++] = "Referer";
            standardHeaders[ index++] = "Pragma";
            standardHeaders[ index++] = "Date";
            standardHeaders[ index++] = As2ToHeader;
            standardHeaders[ index++] = As2FromHeader;
            standardHeaders[ index++] = As2VersionHeader;
            standardHeaders[ index++] = EdiintFeaturesHeader;
            standardHeaders[ index++] = "Subject";
            standardHeaders[ index++] = "Message-Id";
            standardHeaders[ index++] = "Disposition-Notification-To";
            standardHeaders[ index++] = "Disposition-Notification-Options";
            standardHeaders[ index++] = "Receipt-Delivery-Option";
            standardHeaders[ index++] = "Host";
            standardHeaders[ index++] = "Content-Length";
        }

        /// <summary>
        /// Restores per-message and addressing state and makes a new message id. Fields not touched
        /// here, such as logOptions, attachments, ContentType, the receipt signer certificates, the
        /// log directory and the InSitu directories, keep their values.
        /// </summary>
        public override void Reset() 
        {
            base.ResetClient();
            CurrentInSituTest = null;
            ContentMic = null;
            Payload = new SendRequest();
            As2From = "";
            As2To = "";
            As2Version = "1.2";
            MdnTo = "";
            MdnOptions = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
            AsyncMdnUrl = "";
            CompressionFormat = 0;
            ReceivedMdn = null;
            lastMessageId = "";
            SigningAlgorithm = "";
            MessageId = "";
            MessageIdFromUser = false;
            Subject = "";
            etag = "";
            encodeToTempDir = "";
            // Drops any output stream left over from an earlier send.
            SetOutputStream(null);
            localProfile = "";
            partnerProfile = "";
            headerNames = new ObjectList();
            headerValues = new ObjectList();
            // Clears the reused multipart builder so old attachment parts cannot leak into the
            // next message.
            multipartBuilder.Reset();
            sendContentTransferEncoding = true;
            includeHeaders = true;
            messageHeaders = "";
            GenerateMessageId();
            MessageLog.SetFilename("%Timestamp%-sent");
            this.CryptoEngine.Reset();
            receiptDecoder = null;
        }

        public string GetAs2From() 
        {
            string result = As2From;
            return result;
        }

        public void SetAs2From(string value) 
        {
            As2From = value;
        }

        public string GetAs2To() 
        {
            string result = this.As2To;
            return result;
        }

        public void SetAs2To(string value) 
        {
            this.As2To = value;
        }

        public string GetAs2Version() 
        {
            string result = As2Version;
            return result;
        }

        public void SetAs2Version(string value) 
        {
            As2Version = value;
        }

        public int GetCompressionFormat() 
        {
            int result = CompressionFormat;
            return result;
        }

        public void SetCompressionFormat(int value) 
        {
            // Only 0 (off) and 1 (compress) are accepted. PrepareMessage compresses only when the
            // value is 1.
            bool supported = value == 0 || value == 1;

            if (!supported) 
            {
                throw new EdiException(511, "Unsupported compression format.");
            }

            CompressionFormat = value;
        }

        public SendRequest GetPayload() 
        {
            SendRequest result = Payload;
            return result;
        }

        public void SetPayload(SendRequest value) 
        {
            Payload = value;
        }

        public string GetEncryptionAlgorithm() 
        {
            string result = this.CryptoEngine.GetAlgorithmName();
            return result;
        }

        public void SetEncryptionAlgorithm(string value) 
        {
            this.CryptoEngine.SetContentEncryptionAlgorithm(value);
        }

        public string GetLogDirectory() 
        {
            string result = MessageLog.GetDirectory();
            return result;
        }

        public string GetLogOutputFile() 
        {
            string result = MessageLog.GetOutputFile();
            return result;
        }

        public void SetLogDirectory(string value) 
        {
            MessageLog.SetDirectory(value);
        }

        public string GetLogOptions() 
        {
            string result = logOptions;
            return result;
        }

        public void SetLogOptions(string value) 
        {
            logOptions = value;
        }

        protected internal bool IsLogEnabled(string option) 
        {
            // Substring test on the option string. For example, "status,errors" enables "errors"
            // and "status" but not "mdn". Any string containing "all" enables every option.
            bool enabled = logOptions.IndexOf(LogOptionAll, StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, StringComparison.Ordinal) == -1);
            return enabled;
        }

        public string GetAsyncMdnInfoDir() 
        {
            string result = AsyncMdnInfoDir;
            return result;
        }

        /// <summary>
        /// Normalizes the directory to a full path ending in the separator and creates it when
        /// missing. The field is cleared first, so a failed call leaves it empty, and every error
        /// is rethrown as 614. An empty argument turns the feature off.
        /// </summary>
        public void SetAsyncMdnInfoDir(string directory) 
        {
            AsyncMdnInfoDir = "";

            if (directory.Equals("")) 
            {
                return;
            }

            try 
            {
                AsyncMdnInfoDir = new FileHelper(directory).GetFullPath();

                // The trailing separator matters: VerifyReceipt combines this directory with a
                // file name and checks containment against it.
                if (!AsyncMdnInfoDir.EndsWith(FileHelper.GetSeparator().ToString(), StringComparison.Ordinal)) 
                {
                    AsyncMdnInfoDir += FileHelper.GetSeparator();
                }

                if (!new FileHelper(AsyncMdnInfoDir).Exists()) 
                {
                    new FileHelper(AsyncMdnInfoDir).CreateDirectories();
                }
            }
            catch (Exception e) 
            {
                throw new EdiException(614, EdiException.Describe(e));
            }
        }

        public string GetAsyncMdnUrl() 
        {
            string result = AsyncMdnUrl;
            return result;
        }

        public void SetAsyncMdnUrl(string value) 
        {
            AsyncMdnUrl = value;
        }

        public string GetMdnOptions() 
        {
            string result = MdnOptions;
            return result;
        }

        /// <summary>
        /// Expands a bare hash name into the full options string that asks for a signed receipt
        /// using that algorithm. For example, "SHA-256" becomes the pkcs7-signature string ending
        /// in "sha-256". Any other input, including "sha256" without the dash, is stored unchanged.
        /// </summary>
        public void SetMdnOptions(string options) 
        {
            if (options.ToLower(CultureInfo.InvariantCulture).Equals("sha1") || options.ToLower(CultureInfo.InvariantCulture).Equals("sha-1")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
            } 
            else if (options.ToLower(CultureInfo.InvariantCulture).Equals("md5")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
            } 
            else if (options.ToLower(CultureInfo.InvariantCulture).Equals("sha-256")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
            } 
            else if (options.ToLower(CultureInfo.InvariantCulture).Equals("sha-384")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
            } 
            else if (options.ToLower(CultureInfo.InvariantCulture).Equals("sha-512")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
            } 
            else if (options.ToLower(CultureInfo.InvariantCulture).Equals("sha-224")) 
            {
                options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
            }

            MdnOptions = options;
        }

        public string GetMdnTo() 
        {
            string result = MdnTo;
            return result;
        }

        public void SetMdnTo(string value) 
        {
            MdnTo = value;
        }

        public virtual string GetMessageId() 
        {
            string result = this.MessageId;
            return result;
        }

        public void SetMessageId(string messageId) 
        {
            MessageIdFromUser = false;

            if (messageId.Equals("")) 
            {
                RegenerateMessageId();
            }
            else if (messageId.StartsWith("@", StringComparison.Ordinal)) 
            {
                messageId = ByteConverter.SubstringFrom(messageId, 1);
                char[] invalidChars;
                int i;
                // These characters could break the id's local@domain form or header syntax, so
                // each one is replaced with '_' before use.
                invalidChars = new char[] { '"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n' };

                for (i = 0; i < invalidChars.Length; i++) 
                {
                    messageId = messageId.Replace(invalidChars[ i], '_');
                }

                this.MessageId = "x@" + messageId;
                RegenerateMessageId();
            } 
            else 
            {
                this.MessageId = messageId;
                MessageIdFromUser = true;
            }
        }

        /// <summary>
        /// Restores ContentMic and micAlgorithm from stored "value, algorithm" text, as written by
        /// GetOriginalMic. Lines are split on CRLF and the last recognised line wins. The suffix
        /// match is case-sensitive, so ", SHA-256" is rejected with 524. For example, "XYZ=,
        /// sha-256" sets micAlgorithm 4 and ContentMic to the bytes of "XYZ=".
        /// </summary>
        public void ParseReceivedMic(string mic) 
        {
            if (mic.Equals("")) 
            {
                ContentMic = null;
            }
            else 
            {
                PathSegment lines = new PathSegment(mic, "\r\n");

                while (lines.HasMoreTokens()) 
                {
                    string line = lines.NextToken();

                    if (line.EndsWith(", sha1", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 1;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha1", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", sha-1", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 1;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-1", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", md5", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 2;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", md5", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", sha-256", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 4;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-256", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", sha-384", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 5;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-384", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", sha-512", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 6;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-512", StringComparison.Ordinal)));
                    } 
                    else if (line.EndsWith(", sha-224", StringComparison.Ordinal)) 
                    {
                        micAlgorithm = 3;
                        ContentMic = ByteConverter.ToLatin1Bytes(ByteConverter.SubstringRange(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-224", StringComparison.Ordinal)));
                    } 
                    else 
                    {
                        string message = "Unrecognized or absent hashing algorithm name in MIC value " + line;
                        throw new EdiException(524, message);
                    }
                }
            }
        }

        /// <summary>
        /// Formats the MIC as "value, algorithm" followed by CRLF, the form ParseReceivedMic reads
        /// back. If no MIC was captured yet, it asks CryptoEngine for one. It returns "" when none
        /// exists, and the value without a suffix when micAlgorithm is 0.
        /// </summary>
        public string GetOriginalMic() 
        {
            string mic = "";

            if (ContentMic == null && CryptoEngine != null) 
            {
                ContentMic = this.CryptoEngine.GetEncodedMessage();
            }

            if (ContentMic != null) 
            {
                mic += ByteConverter.ToLatin1String(ContentMic);

                if (micAlgorithm == 2) 
                {
                    mic += ", md5\r\n";
                } 
                else if (micAlgorithm == 1) 
                {
                    mic += ", sha1\r\n";
                } 
                else if (micAlgorithm == 4) 
                {
                    mic += ", sha-256\r\n";
                } 
                else if (micAlgorithm == 5) 
                {
                    mic += ", sha-384\r\n";
                } 
                else if (micAlgorithm == 6) 
                {
                    mic += ", sha-512\r\n";
                } 
                else if (micAlgorithm == 3) 
                {
                    mic += ", sha-224\r\n";
                }
            }

            string result = mic;
            return result;
        }

        /// <summary>
        /// Returns the slot chosen by receiptSignerCertType, so a caller must set the type before
        /// reading the alternate certificate.
        /// </summary>
        public KeyMaterial GetReceiptSignerCert() 
        {
            KeyMaterial result;

            if (receiptSignerCertType == 1) 
            {
                result = alternateReceiptSignerCert;
            } 
            else 
            {
                result = ReceiptSignerCert;
            }

            return result;
        }

        /// <summary>
        /// Stores the certificate in the selected slot. If a receipt decoder already exists, its
        /// signer list is rebuilt right away, with the same rules as VerifyMdnCore: both configured
        /// slots, or else the first encryption recipient.
        /// </summary>
        public void SetReceiptSignerCert(KeyMaterial cert) 
        {
            if (receiptSignerCertType == 1) 
            {
                alternateReceiptSignerCert = cert;
            } 
            else 
            {
                ReceiptSignerCert = cert;
            }

            if (receiptDecoder != null) 
            {
                ObjectList signerCerts = new ObjectList();

                if (ReceiptSignerCert != null || alternateReceiptSignerCert != null) 
                {
                    if (ReceiptSignerCert != null) 
                    {
                        signerCerts.Add(ReceiptSignerCert);
                    }

                    if (alternateReceiptSignerCert != null) 
                    {
                        signerCerts.Add(alternateReceiptSignerCert);
                    }
                } 
                else if (this.CryptoEngine.GetRecipients().Count > 0) 
                {
                    signerCerts.Add(this.CryptoEngine.GetRecipients()[ 0]);
                }

                receiptDecoder.SetSignerCerts(signerCerts);
            }
        }

        /// <summary>
        /// With sslAcceptServerCertType 1, the certificate becomes the accepted server certificate
        /// instead of the client certificate. ApplyProfiles relies on this when it passes the
        /// partner's SSL certificate.
        /// </summary>
        public override void SetSslCert(KeyMaterial cert) 
        {
            if (sslAcceptServerCertType == 1) 
            {
                SslAcceptServerCert = cert;
            } 
            else 
            {
                base.SetSslCert(cert);
            }
        }

        public override KeyMaterial GetSslCert() 
        {
            KeyMaterial result;

            if (sslAcceptServerCertType == 1) 
            {
                result = SslAcceptServerCert;
            } 
            else 
            {
                result = base.GetSslCert();
            }

            return result;
        }

        /// <summary>
        /// Never returns null: it gives DefaultMdn until a receipt has been parsed or received.
        /// </summary>
        public MimeMessage GetMdn() 
        {
            MimeMessage result = ReceivedMdn == null ? this.DefaultMdn : ReceivedMdn;
            return result;
        }

        /// <summary>
        /// Accepts a receipt delivered outside the HTTP reply and prepares the state VerifyReceipt
        /// needs. The AS2 names are taken from it, and MessageId becomes the MDN's original message
        /// id. Parse failures and a missing id are logged to the enabled categories and then thrown
        /// as 611.
        /// </summary>
        public void ParseMdn(MimeMessage mdn) 
        {
            this.ReceivedMdn = mdn;

            try 
            {
                ObjectList headers = new ObjectList();
                MimeHeaderUtil.ParseHeaders(headers, ReceivedMdn.GetContentTypeHeader());
                // The MDN travels from partner to us, so its AS2-From is our As2To and its AS2-To
                // is our As2From. The assignments are crossed on purpose.
                this.As2To = UnquoteValue(CmsEncoder.GetHeaderValue(headers, As2FromHeader));
                As2From = UnquoteValue(CmsEncoder.GetHeaderValue(headers, As2ToHeader));

                // An InSitu id set through configuration means the test setup must be loaded now
                // that the partner names are known.
                bool hasInSituId = !((this.InSituMyId == null) || !(this.InSituMyId.Length > 0));
                if (hasInSituId) 
                {
                    this.InitInSitu();
                }

                this.MessageId = ReceivedMdn.GetOriginalMessageId();

                if (hashLogNames) 
                {
                    EncodedMessageId = HashMessageId(this.MessageId);
                }
            }
            catch (Exception e) 
            {
                // The log is opened here only if needed and not suppressed, so failure text still
                // reaches the .log and .err files.
                if (!MessageLog.IsOpen() && !MessageLog.IsSuppressed()) 
                {
                    MessageLog.Open();
                }

                string message = "Could not parse incoming message as an MDN: " + EdiException.Describe(e);

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    MessageLog.WriteText(".log", message);
                }

                if (this.IsLogEnabled(LogOptionErrors)) 
                {
                    MessageLog.WriteText(".err", message);
                }

                if (this.IsLogEnabled(LogOptionMdn)) 
                {
                    MessageLog.WriteBytes(".mdn", ByteConverter.ToUtf8Bytes(ReceivedMdn.GetContentTypeHeader() + "\r\n"));
                    MessageLog.WriteBytes(".mdn", ReceivedMdn.GetBody());
                }

                string errorText = "Message was not a valid Message Disposition Notification.";
                throw new EdiException(611, errorText);
            }

            if (this.MessageId == null || this.MessageId.Equals("")) 
            {
                string message = "Could not parse Message Id in MDN.";

                if (!MessageLog.IsOpen() && !MessageLog.IsSuppressed()) 
                {
                    MessageLog.Open();
                }

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    MessageLog.WriteText(".log", message);
                }

                if (this.IsLogEnabled(LogOptionErrors)) 
                {
                    MessageLog.WriteText(".err", message);
                }

                if (this.IsLogEnabled(LogOptionMdn)) 
                {
                    MessageLog.WriteBytes(".mdn", ByteConverter.ToUtf8Bytes(ReceivedMdn.GetContentTypeHeader() + "\r\n"));
                    MessageLog.WriteBytes(".mdn", ReceivedMdn.GetBody());
                }

                string errorText = "Was not able to find a MessageId.";
                throw new EdiException(611, errorText);
            }
        }

        public ObjectList GetEncryptionCerts() 
        {
            ObjectList result = this.CryptoEngine.GetRecipients();
            return result;
        }

        public string GetSigningAlgorithm() 
        {
            string result = this.SigningAlgorithm;
            return result;
        }

        /// <summary>
        /// Normalizes and stores the algorithm, mapping any normalization error to 601. A non-empty
        /// result is also passed to SetMdnOptions, so it replaces earlier MDN options. If the name
        /// is not one of that method's shorthands, MdnOptions becomes the bare name.
        /// </summary>
        public void SetSigningAlgorithm(string value) 
        {
            try 
            {
                this.SigningAlgorithm = EdiUtility.NormalizeSignatureAlgorithm(value);
            }
            catch (EdiException) 
            {
                throw new EdiException(601, "Unsupported signature algorithm.");
            }

            if (this.SigningAlgorithm.Length > 0) 
            {
                SetMdnOptions(this.SigningAlgorithm);
            }
        }

        public KeyMaterial GetSigningCert() 
        {
            KeyMaterial result = this.CryptoEngine.GetSigner();
            return result;
        }

        public KeyMaterial GetRolloverSigningCert() 
        {
            KeyMaterial result = this.CryptoEngine.GetCounterSigner();
            return result;
        }

        /// <summary>
        /// A null certificate passes the check and goes straight to AddSigner; a non-null one must
        /// carry a private key, otherwise 10223 is thrown.
        /// </summary>
        public void SetSigningCert(KeyMaterial cert) 
        {

            if (!(cert == null || cert.HasPrivateKey()) )
            {
                throw new EdiException(10223, "SigningCert must have a private key.");
            }
            
            this.CryptoEngine.AddSigner(cert);
        }

        /// <summary>
        /// Follows the same private-key rule as SetSigningCert, but stores the certificate as the
        /// counter signer.
        /// </summary>
        public void SetRolloverSigningCert(KeyMaterial cert) 
        {

            if (!(cert == null || cert.HasPrivateKey()) ) 
            {
                throw new EdiException(10223, "RolloverSigningCert must have a private key.");
            }

            this.CryptoEngine.SetCounterSigner(cert);
        }

        public bool GetAcceptAnySignerCert() 
        {
            bool result = acceptAnySignerCert;
            return result;
        }

        public void SetAcceptAnySignerCert(bool value) 
        {
            acceptAnySignerCert = value;
        }

        public bool GetUsePss() 
        {
            bool result = this.CryptoEngine.IsCounterSign();
            return result;
        }

        public void SetUsePss(bool value) 
        {
            this.CryptoEngine.SetCounterSign(value);
        }

        public bool GetUseOaep() 
        {
            bool result = this.CryptoEngine.GetOaepPadding();
            return result;
        }

        public void SetUseOaep(bool value) 
        {
            this.CryptoEngine.SetOaepPadding(value);
        }

        public string GetSubject() 
        {
            string result = this.Subject;
            return result;
        }

        public void SetSubject(string value) 
        {
            this.Subject = value;
        }

        public ObjectList GetAttachments() 
        {
            ObjectList result = attachments;
            return result;
        }

        public ObjectList GetCemDetails() 
        {
            ObjectList result = cemManager.GetDetails();
            return result;
        }

        public string GetEtag() 
        {
            string result = this.etag;
            return result;
        }

        public void SetEtag(string value) 
        {
            this.etag = value;
        }

        public string GetRestartInfoDir() 
        {
            string result = RestartInfoDir;
            return result;
        }

        public void SetRestartInfoDir(string value) 
        {
            RestartInfoDir = value;
        }

        public string GetLogFilename() 
        {
            string result = MessageLog.GetFilename();
            return result;
        }

        public void SetLogFilename(string value) 
        {
            MessageLog.SetFilename(value);
        }

        public void SetRsaHashAlgorithm(string value) 
        {
            rsaHashAlgorithm = value;
        }

        public string GetRsaHashAlgorithm() 
        {
            string result = rsaHashAlgorithm;
            return result;
        }

        public string GetMgf1HashAlgorithm() 
        {
            string result = mgf1HashAlgorithm;
            return result;
        }

        public void SetMgf1HashAlgorithm(string value) 
        {
            mgf1HashAlgorithm = value;
        }

        public void SetOaepParams(string value) 
        {
            oaepParams = value;
        }

        public string GetOaepParams() 
        {
            string result = oaepParams;
            return result;
        }

        /// <summary>
        /// Loads the profile to learn whose it is. A partner name of "self" marks our own side, and
        /// anything else marks the partner. ApplyProfiles does nothing until both sides have been
        /// supplied, so the two calls may come in either order.
        /// </summary>
        public void SetProfile(string profile) 
        {
            TradingPartnerProfile partner = new TradingPartnerProfile(null, this);
            partner.LoadAggregate(profile);

            if (partner.GetPartnerName().Equals("self")) 
            {
                localProfile = profile;
            } 
            else 
            {
                partnerProfile = profile;
            }

            ApplyProfiles();
        }

        /// <summary>
        /// Both halves are random ids, giving "random@random". Callers that want a fixed domain use
        /// the '@' form of SetMessageId.
        /// </summary>
        private void GenerateMessageId() 
        {
            string localPart = ByteConverter.NewRandomId();
            string domainPart = ByteConverter.NewRandomId();
            this.MessageId = localPart + "@" + domainPart;
            MessageIdFromUser = false;
        }

        /// <summary>
        /// Keeps everything from the '@' on and replaces only the local part, so the domain
        /// survives resends. If slicing fails, the catch falls back to a new id.
        /// </summary>
        private void RegenerateMessageId()
        {
            try 
            {
                string localPart = ByteConverter.NewRandomId();
                this.MessageId = localPart + ByteConverter.SubstringFrom(this.MessageId, this.MessageId.IndexOf('@'));
                MessageIdFromUser = false;
            }
            catch (Exception) 
            {
                GenerateMessageId();
            }
        }

        public override void OnInfo(int code, string message) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseInfo(code, message);
            }
        }

        public override void OnWarning(int code, string message) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseWarning(code, message);
            }
        }

        public override void OnError(int code, string message) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseError(code, message);
            }
        }

        public override void OnHeaderReceived(string name, string value) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseHeader(name, value);
            }
        }

        public override void OnProgress(int percent) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseProgress(percent);
            }
        }

        public override void OnStatusChanged(int status) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseStatus(status);
            }
        }

        public override void OnDataChunk(int direction, long offset, int length, byte[] data) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseDataChunk(direction, offset, length, data);
            }
        }

        public virtual void OnFileSent(string name, byte[] data) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseFileSent(name, data);
            }
        }

        /// <summary>
        /// Besides the base handling, copies the negotiated TLS parameters into the .log file. Only
        /// calls on OwnerThread are logged, and the text is cut to start at the "Negotiated SSL
        /// parameters" marker.
        /// </summary>
        public override void OnSslLog(string message) 
        {
            base.OnSslLog(message);

            if (OwnerThread != null && CollectionUtil.CurrentThread() == OwnerThread) 
            {
                if (this.IsLogEnabled(LogOptionStatus) && message.Contains("Negotiated SSL parameters")) 
                {
                    int start = message.IndexOf("Negotiated SSL parameters", StringComparison.Ordinal);
                    message = ByteConverter.SubstringFrom(message, start);
                    MessageLog.WriteText(".log", "\r\n" + message + "\r\n");
                }
            }
        } 

        public void OnSslStatus(string name, string value, bool isSecure, bool isVerified, bool isAccepted) 
        {
        }

        public void OnHeaderInfo(string partId, string name, string value, string extra) 
        {
        }

        public void OnAttachmentSent(string name, string fileName, string contentType, byte[] data) 
        {
            if (eventSink != null) 
            {
                eventSink.RaiseAttachmentSent(name, fileName, contentType, data);
            }
        }

        /// <summary>
        /// Records the reply body for InSitu raw files. Data is delivered line by line, so the line
        /// break is put back when lineEnd is set.
        /// </summary>
        public override void OnBodyReceived(byte[] data, bool lineEnd) 
        {
            if (IncomingBodyBuffer != null) 
            {
                IncomingBodyBuffer.Append(data);

                if (lineEnd) 
                {
                    IncomingBodyBuffer.Append(GetLineBreak());
                }
            }

            base.OnBodyReceived(data, lineEnd);
        }

        /// <summary>
        /// Mirrors each delivered part into OutgoingBodyBuffer, which exists only during InSitu
        /// tests.
        /// </summary>
        public override void OnPartReceived(int index, byte[] data) 
        {
            if (OutgoingBodyBuffer != null) 
            {
                OutgoingBodyBuffer.Append(data);
            }

            base.OnPartReceived(index, data);
        }

        /// <summary>
        /// Case-insensitive search of the custom header names. It returns the index into
        /// headerValues, or -1 when the name is absent.
        /// </summary>
        public int FindHeaderIndex(string name) 
        {
            int index = 0;

            while (index < this.headerNames.Count) 
            {
                if (ByteConverter.EqualsIgnoreCase(name, (string)this.headerNames[ index])) 
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Case-insensitive test against the 16 names in standardHeaders. BuildHeaders uses it to
        /// keep custom copies of those headers out of the output.
        /// </summary>
        private bool IsStandardHeader(string name) 
        {
            int index = 0;

            while (index < standardHeaders.Length) 
            {
                if (ByteConverter.EqualsIgnoreCase(name, standardHeaders[ index])) 
                {
                    return true;
                }

                index++;
            }

            return false;
        }

        /// <summary>
        /// Maps a self and a partner profile onto sender settings, one after another. Later steps
        /// see the effects of earlier ones: MdnTo set here controls the MDN option handling below.
        /// Missing pieces that a chosen feature needs throw 618. It returns early until both
        /// profiles are present.
        /// </summary>
        private void ApplyProfiles() 
        {
            TradingPartnerProfile self = new TradingPartnerProfile(null, this);
            TradingPartnerProfile partner = new TradingPartnerProfile(null, this);

            if (localProfile.Equals("") || partnerProfile.Equals("")) 
            {
                return;
            }

            self.LoadAggregate(localProfile);
            partner.LoadAggregate(partnerProfile);

            if (!(self.GetOrganization() == null)) 
            {
                SetAs2From(self.GetOrganization());
            }

            if (!(partner.GetOrganization() == null)) 
            {
                this.SetAs2To(partner.GetOrganization());
            }

            // A client SSL certificate is used only when the profile also provides a password
            // entry; a missing password fails the whole profile application.
            if (!(self.GetSslCertificate() == null)) 
            {
                if (self.GetSslCertPassword() == null) 
                {
                    string message = "SSL cert specified, but SSL cert password omitted.";
                    throw new EdiException(618, message);
                }

                SetSslClientCert(self.GetSslCertificate());
            }

            // Logs go to a "Sent" subfolder of the partner's log directory, created when missing.
            // Any file-system error is ignored and leaves the log directory unchanged.
            if (!(partner.GetLogDirectory() == null)) 
            {
                try 
                {
                    FileHelper sentDir = new FileHelper(partner.GetLogDirectory(), "Sent");

                    if (!sentDir.Exists()) 
                    {
                        sentDir.CreateDirectories();
                    }

                    if (sentDir.Exists() && sentDir.IsDirectory()) 
                    {
                        SetLogDirectory(sentDir.GetFullPath());
                    }
                }
                catch (Exception) 
                {
                }
            }

            // The receipt request needs some address. Our profile's email is used when present,
            // and otherwise a fixed placeholder address.
            if (partner.RequestsMdn()) 
            {
                if (!(self.GetEmail() == null) && !self.GetEmail().Equals("")) 
                {
                    SetMdnTo(self.GetEmail());
                }
                else
                {
                    SetMdnTo("request-mdn@none.org");
                }
            }

            // An existing MdnTo, whether set above or earlier, enables MDN handling. Clearing
            // MdnOptions means an unsigned receipt is requested. An async MDN needs our own return
            // URL.
            if (!MdnTo.Equals("")) 
            {
                if (!partner.IsMdnSigned()) 
                {
                    MdnOptions = "";
                }

                if (!partner.IsMdnSynchronous()) 
                {
                    if (self.GetAsyncMdnUrl() == null) 
                    {
                        string message = "Async MDN requested, but url for Async MDN not specified.";
                        throw new EdiException(618, message);
                    }

                    SetAsyncMdnUrl(self.GetAsyncMdnUrl());
                }
            }

            KeyMaterial encryptionCert = partner.GetEncryptionCertificate();

            // The partner's encryption certificate replaces every existing recipient, so earlier
            // recipients do not persist.
            if (!(encryptionCert == null)) 
            {
                CryptoEngine.GetRecipients().Clear();
                this.CryptoEngine.GetRecipients().Add(encryptionCert);
            }

            // Encryption uses 3DES when the partner asks for it and is turned off otherwise.
            // PrepareMessage encrypts only when the algorithm is non-empty and a recipient exists.
            if (partner.ShouldEncrypt()) 
            {
                if (encryptionCert == null) 
                {
                    string message = "Encryption preferred, but partner's encryption cert not specified.";
                    throw new EdiException(618, message);
                }

                SetEncryptionAlgorithm("3DES");
            } 
            else 
            {
                SetEncryptionAlgorithm("");
            }

            // Receipts are verified with the partner's signing certificate, falling back to its
            // encryption certificate. The same fallback appears in VerifyMdnCore.
            if (partner.IsMdnSigned()) 
            {
                KeyMaterial partnerSigningCert = partner.GetSigningCertificate();

                if (!(partnerSigningCert == null)) 
                {
                    SetReceiptSignerCert(partnerSigningCert);
                } 
                else if (!(encryptionCert == null)) 
                {
                    SetReceiptSignerCert(encryptionCert);
                } 
                else 
                {
                    string message = "Requesting signed MDN, but partner's signing cert unknown.";
                    throw new EdiException(618, message);
                }
            }

            // Outgoing data is signed with our signing certificate, falling back to our encryption
            // certificate. The same precedence applies to receipts above.
            if (partner.ShouldSign()) 
            {
                KeyMaterial signingCert = self.GetSigningCertificate();
                KeyMaterial selfEncryptionCert = self.GetEncryptionCertificate();

                if (signingCert != null) 
                {
                    SetSigningCert(signingCert);
                } 
                else if (selfEncryptionCert != null) 
                {
                    SetSigningCert(selfEncryptionCert);
                } 
                else 
                {
                    string message = "Preference to sign outgoing data, but neither signing nor encryption cert(is also used for signing if a separate signing cert is not configured) is specified.";
                    throw new EdiException(618, message);
                }
            }

            if (partner.GetSslCertificate() != null) 
            {
                SetSslCert(partner.GetSslCertificate());
            }

            if (partner.ShouldCompress()) 
            {
                SetCompressionFormat(1);
            }

            if (partner.GetUrl() != null) 
            {
                SetUrl(partner.GetUrl());
            }

            if (partner.GetPendingInfoDirectory() != null) 
            {
                SetAsyncMdnInfoDir(partner.GetPendingInfoDirectory());
            }
        }

        /// <summary>
        /// Moves four configured custom headers into the HTTP client's dedicated setters.
        /// BuildHeaders skips them because they are standard names.
        /// </summary>
        private void ApplyConfiguredHeaders()
        {
            int index = FindHeaderIndex("Accept");
            if (index != -1)
            {
                this.SetAccept((string)(headerValues[index]));
            }
            index = FindHeaderIndex("From");
            if (index != -1)
            {
                SetFrom((string)(headerValues[index]));
            }
            index = FindHeaderIndex("Referer");
            if (index != -1)
            {
                this.SetReferer((string)(headerValues[index]));
            }
            index = FindHeaderIndex("Pragma");
            if (index != -1)
            {
                this.SetPragma((string)(headerValues[index]));
            }
        }

        /// <summary>
        /// Assembles the AS2 request headers. The AS2 identity block, Date, Subject and Message-Id
        /// come first, then MDN request headers, then every custom header whose name is not
        /// standard. A custom Date overrides the generated one, and the message id is sent inside
        /// angle brackets.
        /// </summary>
        public string BuildHeaders() 
        {
            string headers = "";

            if (!As2ToHeader.Equals("")) 
            {
                headers += CmsEncoder.FormatHeader(As2ToHeader, QuoteIfNeeded(this.As2To));
                // AS2 names containing spaces, quotes or backslashes are quoted, which keeps
                // multi-word identifiers intact in a header.
                headers += CmsEncoder.FormatHeader(As2FromHeader, QuoteIfNeeded(As2From));
                headers += CmsEncoder.FormatHeader(As2VersionHeader, As2Version);
                headers += CmsEncoder.FormatHeader(EdiintFeaturesHeader, EdiintFeatures);

                int dateIndex = FindHeaderIndex("Date");

                if (dateIndex == -1) 
                {
                    headers += CmsEncoder.FormatHeader("Date", FormatHttpDate());
                } 
                else 
                {
                    headers += CmsEncoder.FormatHeader("Date", (string)headerValues[ dateIndex]);
                }

                headers += CmsEncoder.FormatHeader("Subject", this.Subject);
                headers += CmsEncoder.FormatHeader("Message-Id", "<" + this.MessageId + ">");
            }

            headers += CmsEncoder.FormatHeader("Disposition-Notification-To", MdnTo);

            // The MDN options and return URL are meaningful only when a receipt is requested. An
            // empty AsyncMdnUrl still produces a Receipt-delivery-option line here if FormatHeader
            // writes empty values.
            if (!MdnTo.Equals("")) 
            {
                headers += CmsEncoder.FormatHeader("Disposition-Notification-Options", MdnOptions);
                headers += CmsEncoder.FormatHeader("Receipt-delivery-option", AsyncMdnUrl);
            }

            // Custom headers keep the order of their insertion. Names matching a standard header
            // are left out, even if set through AddHeader.
            int index = 0;
            while (index < this.headerNames.Count) 
            {
                if (!IsStandardHeader((string)this.headerNames[ index])) 
                {
                    headers += CmsEncoder.FormatHeader((string)this.headerNames[ index], (string)headerValues[ index]);
                }

                index++;
            }

            string result = headers;
            return result;
        }

        /// <summary>
        /// An empty SigningAlgorithm takes the first hash named in MdnOptions, or sha-256 when none
        /// is named. The result is lowercased, because UpdateMicAlgorithm and the crypto engine
        /// compare exact lowercase names.
        /// </summary>
        private void EnsureSigningAlgorithm() 
        {
            if(this.SigningAlgorithm.Length <= 0) 
            {
                this.SigningAlgorithm = ParseMicAlgorithm(MdnOptions, "sha-256");
            }

            this.SigningAlgorithm = this.SigningAlgorithm.ToLower(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the hash that appears earliest in the options text, accepting dashed and
        /// undashed spellings. For the default options, "sha-256" sits before "sha1", so "sha-256"
        /// is returned. Null or empty options, or options naming none of the six, give
        /// defaultAlgorithm.
        /// </summary>
        public static string ParseMicAlgorithm(string options, string defaultAlgorithm) 
        {
            if (options == null || options.Length <= 0) 
            {
                string result = defaultAlgorithm;
                return result;
            }

            options = options.ToLower(CultureInfo.InvariantCulture);
            int sha1Index = options.IndexOf("sha1", StringComparison.Ordinal);

            if (sha1Index < 0) 
            {
                sha1Index = options.IndexOf("sha-1", StringComparison.Ordinal);
            }

            int md5Index = options.IndexOf("md5", StringComparison.Ordinal);
            int sha256Index = options.IndexOf("sha-256", StringComparison.Ordinal);

            if (sha256Index == -1) 
            {
                sha256Index = options.IndexOf("sha256", StringComparison.Ordinal);
            }

            int sha384Index = options.IndexOf("sha-384", StringComparison.Ordinal);

            if (sha384Index == -1) 
            {
                sha384Index = options.IndexOf("sha384", StringComparison.Ordinal);
            }

            int sha512Index = options.IndexOf("sha-512", StringComparison.Ordinal);

            if (sha512Index == -1) 
            {
                sha512Index = options.IndexOf("sha512", StringComparison.Ordinal);
            }

            int sha224Index = options.IndexOf("sha-224", StringComparison.Ordinal);

            if (sha224Index == -1) 
            {
                sha224Index = options.IndexOf("sha224", StringComparison.Ordinal);
            }

            // first starts at int.MaxValue when sha1 is absent, and each found index can only
            // lower it. If no name is found, none of the equality branches matches and the final
            // block returns the default.
            int first = sha1Index;

            if (first == -1) 
            {
                first = int.MaxValue;
            }

            if (md5Index != -1) 
            {
                first = Math.Min(first, md5Index);
            }

            if (sha256Index != -1) 
            {
                first = Math.Min(first, sha256Index);
            }

            if (sha384Index != -1) 
            {
                first = Math.Min(first, sha384Index);
            }

            if (sha512Index != -1) 
            {
                first = Math.Min(first, sha512Index);
            }

            if (sha224Index != -1) 
            {
                first = Math.Min(first, sha224Index);
            }

            if (first == -1) 
            {
                string result = defaultAlgorithm;
                return result;
            } 
            else if (first == sha1Index) 
            {
                string result = "sha1";
                return result;
            } 
            else if (first == md5Index) 
            {
                string result = "md5";
                return result;
            } 
            else if (first == sha256Index) 
            {
                string result = "sha-256";
                return result;
            } 
            else if (first == sha384Index) 
            {
                string result = "sha-384";
                return result;
            } 
            else if (first == sha512Index) 
            {
                string result = "sha-512";
                return result;
            } 
            else if (first == sha224Index) 
            {
                string result = "sha-224";
                return result;
            }

            {
                string result = defaultAlgorithm;
                return result;
            }
        }

        /// <summary>
        /// Translates SigningAlgorithm into the code that decides which MIC CryptoEngine computes.
        /// It stays 0 when nothing is signed and no usable MDN request exists, because no MIC is
        /// then needed. Names outside the six recognised ones also leave 0.
        /// </summary>
        private void UpdateMicAlgorithm() 
        {
            micAlgorithm = 0;
            if (GetSigningCert() == null && (MdnTo.Equals("") || MdnOptions.Equals("")))
            {
                return;
            }

            string algorithm = this.SigningAlgorithm.ToLower(CultureInfo.InvariantCulture);

            if (algorithm.Equals("sha1")) 
            {
                micAlgorithm = 1;
            } 
            else if (algorithm.Equals("md5")) 
            {
                micAlgorithm = 2;
            } 
            else if (algorithm.Equals("sha-256")) 
            {
                micAlgorithm = 4;
            } 
            else if (algorithm.Equals("sha-384")) 
            {
                micAlgorithm = 5;
            } 
            else if (algorithm.Equals("sha-512")) 
            {
                micAlgorithm = 6;
            } 
            else if (algorithm.Equals("sha-224")) 
            {
                micAlgorithm = 3;
            }

        }

        /// <summary>
        /// Separator line for the .log file, tagging each entry with the time and the thread id so
        /// concurrent sends can be told apart.
        /// </summary>
        internal static string BuildTimestampMarker() 
        {
            string marker = "";
            marker = marker + "---TIMESTAMP " + DateFormatter.Format("") + " [" + ThreadUtil.CurrentThreadId() + "]" + "---" + "\r\n";
            string result = marker;
            return result;
        }

        /// <summary>
        /// Current UTC time in the invariant "r" pattern, the RFC 1123 form that HTTP Date headers
        /// use.
        /// </summary>
        internal static string FormatHttpDate() 
        {
            string result = DateTime.UtcNow.ToString("r", DateTimeFormatInfo.InvariantInfo);
            return result;
        }

        /// <summary>
        /// Reads the machine-readable part of the MDN and throws on any outcome other than success.
        /// The order is: failed, processed/error, processed/failure, a missing "processed", MIC
        /// mismatch, message-id mismatch, then warnings. The raw Disposition is stored as the MDN's
        /// content name, where the MDNDisposition query reads it.
        /// </summary>
        private void CheckDisposition(bool checkMic, bool checkMessageId) 
        {
            ObjectList headers = new ObjectList();
            MimeHeaderUtil.ParseHeaders(headers, ReceivedMdn.GetPlainText());
            string disposition = CmsEncoder.GetHeaderValue(headers, "Disposition");
            ReceivedMdn.SetContentName(disposition);
            string lowered = disposition.ToLower(CultureInfo.InvariantCulture);
            int failedIndex = lowered.IndexOf("failed/", StringComparison.Ordinal);

            if (failedIndex != -1) 
            {
                // Skipping the 7 characters of "failed/" leaves the detail. For example, "...;
                // failed/Failure: unsupported format" yields "Failure: unsupported format", which
                // maps to 600.
                string detail = ByteConverter.SubstringFrom(disposition, failedIndex + 7);

                if (ByteConverter.EqualsIgnoreCase(detail, "Failure: unsupported format")) 
                {
                    throw new EdiException(600, "MDN Error: Unsupported signing protocol");
                }

                if (ByteConverter.EqualsIgnoreCase(detail, "Failure: unsupported MIC-algorithms")) 
                {
                    throw new EdiException(601, "MDN Error: Unsupported MIC algorithms");
                }

                throw new EdiException(602, "MDN Error: " + detail);
            }

            int errorIndex = lowered.IndexOf("processed/error", StringComparison.Ordinal);

            if (errorIndex != -1) 
            {
                // The offset 10 is the length of "processed/", so the detail keeps its "error"
                // prefix. For example, "processed/error: decryption-failed" gives "error:
                // decryption-failed", which matches ignoring case and maps to 611.
                string detail = ByteConverter.SubstringFrom(disposition, errorIndex + 10);

                if (ByteConverter.EqualsIgnoreCase(detail, "Error: decryption-failed")) 
                {
                    throw new EdiException(611, "MDN Error: Decryption failed.");
                }

                if (ByteConverter.EqualsIgnoreCase(detail, "Error: authentication-failed")) 
                {
                    throw new EdiException(612, "MDN Error: Authentication failed.");
                }

                if (ByteConverter.EqualsIgnoreCase(detail, "Error: integrity-check-failed")) 
                {
                    throw new EdiException(613, "MDN Error: Could not verify content integrity.");
                }

                if (ByteConverter.EqualsIgnoreCase(detail, "Error: unexpected-processing-error")) 
                {
                    throw new EdiException(614, "MDN Error: Unexpected processing error.");
                }

                throw new EdiException(615, "MDN Error: " + detail);
            }

            int failureIndex = lowered.IndexOf("processed/failure", StringComparison.Ordinal);

            if (failureIndex != -1) 
            {
                string detail = ByteConverter.SubstringFrom(disposition, failureIndex + 10);
                throw new EdiException(602, "MDN Error: " + detail);
            }

            // Any disposition lacking "processed" at this point is not a recognised success and is
            // rejected as unparsable.
            int processedIndex = lowered.IndexOf("processed", StringComparison.Ordinal);

            if (processedIndex == -1) 
            {
                throw new EdiException(611, "Unable to parse MDN. Disposition: " + disposition);
            }

            // The MDN must return the MIC, and both its algorithm and its value must match what
            // this sender computed. A missing header throws 521, a missing comma 523, an
            // unexpected algorithm 524 and a different value 522.
            if (checkMic) 
            {
                string receivedMic = CmsEncoder.GetHeaderValue(headers, "Received-Content-MIC");

                if (receivedMic.Equals("")) 
                {
                    string message = "A Message Integrity Check was requested, but not provided in the MDN.";
                    throw new EdiException(521, message);
                }

                int commaIndex = receivedMic.IndexOf(',');

                if (commaIndex == -1) 
                {
                    throw new EdiException(523, "Unable to parse Message Integrity Check.");
                }

                // The header is split at the first comma. For example, "XYZ=, sha-256" gives the
                // algorithm "sha-256" and the value "XYZ=", both trimmed. The value is compared
                // exactly, including case.
                string algorithm = ByteConverter.SubstringFrom(receivedMic, commaIndex + 1).Trim();
                algorithm = algorithm.ToLower(CultureInfo.InvariantCulture);
                string receivedValue = ByteConverter.SubstringRange(receivedMic, 0, commaIndex).Trim();
                string expected = "<not calculated for this algorithm>";

                // Accepts the underscore spelling: "sha2_256" is exactly 8 characters and becomes
                // "sha-256". The length test limits this to the three-digit variants.
                if (algorithm.Length == 8 && algorithm.StartsWith("sha2_", StringComparison.Ordinal)) 
                {
                    algorithm = algorithm.Replace("sha2_", "sha-");
                }

                if (ByteConverter.EqualsIgnoreCase(algorithm, "sha1") || ByteConverter.EqualsIgnoreCase(algorithm, "sha-1")) 
                {
                    if (ContentMic == null || micAlgorithm != 1) 
                    {
                        string message = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else if (ByteConverter.EqualsIgnoreCase(algorithm, "md5")) 
                {
                    if (ContentMic == null || micAlgorithm != 2) 
                    {
                        string message = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else if (ByteConverter.EqualsIgnoreCase(algorithm, "sha-256") || ByteConverter.EqualsIgnoreCase(algorithm, "sha256")) 
                {
                    if (ContentMic == null || micAlgorithm != 4) 
                    {
                        string message = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else if (ByteConverter.EqualsIgnoreCase(algorithm, "sha-384") || ByteConverter.EqualsIgnoreCase(algorithm, "sha384")) 
                {
                    if (ContentMic == null || micAlgorithm != 5) 
                    {
                        string message = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else if (ByteConverter.EqualsIgnoreCase(algorithm, "sha-512") || ByteConverter.EqualsIgnoreCase(algorithm, "sha512")) 
                {
                    if (ContentMic == null || micAlgorithm != 6) 
                    {
                        string message = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else if (ByteConverter.EqualsIgnoreCase(algorithm, "sha-224") || ByteConverter.EqualsIgnoreCase(algorithm, "sha224")) 
                {
                    if (ContentMic == null || micAlgorithm != 3) 
                    {
                        string message = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
                        throw new EdiException(524, message);
                    }

                    expected = ByteConverter.ToLatin1String(ContentMic);
                } 
                else 
                {
                    string message = "Unsupported " + algorithm + " hashing algorithm used.";
                    throw new EdiException(524, message);
                }

                if (!expected.Equals(receivedValue)) 
                {
                    string message = "The Message Integrity Check returned by the server is incorrect. Expected: " + expected + "; Received : " + receivedValue;
                    throw new EdiException(522, message);
                }
            }

            // Angle brackets are stripped before the exact comparison. For example, "<abc@host>"
            // matches a MessageId of "abc@host".
            if (checkMessageId) 
            {
                string originalId = CmsEncoder.GetHeaderValue(headers, "Original-Message-ID");

                if (originalId.StartsWith("<", StringComparison.Ordinal)) 
                {
                    originalId = ByteConverter.SubstringFrom(originalId, 1);
                }

                if (originalId.EndsWith(">", StringComparison.Ordinal)) 
                {
                    originalId = ByteConverter.SubstringRange(originalId, 0, originalId.Length - 1);
                }

                if (!originalId.Equals(this.MessageId)) 
                {
                    string message = "The Message ID returned by the server does not match. Expected: " + this.MessageId + "; Received: " + originalId;
                    throw new EdiException(522, message);
                }
            }

            if (!allowMdnWarnings) 
            {
                int warningIndex = lowered.IndexOf("processed/warning", StringComparison.Ordinal);

                if (warningIndex != -1) 
                {
                    // As above, the offset 10 keeps the "warning" word. A duplicate-document
                    // warning is accepted quietly, authentication-failed maps to 621, and any
                    // other warning maps to 622.
                    string detail = ByteConverter.SubstringFrom(disposition, warningIndex + 10);

                    if (ByteConverter.EqualsIgnoreCase(detail, "Warning: duplicate-document")) 
                    {
                        return;
                    }

                    if (ByteConverter.EqualsIgnoreCase(detail, "Warning: authentication-failed, processing continued")) 
                    {
                        string message = "MDN Warning: Authentication failed, processing continued by receiver.";
                        throw new EdiException(621, message);
                    }

                    throw new EdiException(622, "MDN Warning: " + detail);
                }
            }

        }

        /// <summary>
        /// Loads a stored MDN (raw headers, a blank line, then the body) and hands it to ParseMdn,
        /// after which VerifyReceipt can check it. Read errors become 305; EdiExceptions pass
        /// through unchanged.
        /// </summary>
        private void LoadMdnFile(string path) 
        {
            NativeStream input = null;
            ArrayComparer contents = new ArrayComparer();

            try 
            {
                input = new ContentReader(path);
                byte[] chunk = new byte[4096];
                int count = input.ReadBlock(chunk);

                while (count > 0) 
                {
                    contents.Write(chunk, 0, count);
                    count = input.ReadBlock(chunk);
                }
            }
            catch (EdiException e) 
            {
                throw e;
            }
            catch (Exception e) 
            {
                throw new EdiException(305, "Failed to process MDN file (" + EdiException.Describe(e) + ").");
            }
            finally 
            {
                if (input != null) 
                {
                    try 
                    {
                        input.Close();
                        input = null;
                    }
                    catch (Exception) 
                    {
                    }
                }
            }

            int separatorIndex = contents.IndexOf(AuthenticatorBase.HeaderSeparator);

            // A separator at index 0 would mean no headers at all, so only a positive index is
            // accepted. The headers are decoded as ASCII, and the body keeps its raw bytes for
            // signature checking.
            if (separatorIndex > 0) 
            {
                string headers = ByteConverter.ToAsciiString(contents.Slice(0, separatorIndex));
                byte[] body = contents.SliceFrom(separatorIndex + AuthenticatorBase.HeaderSeparator.Length);
                ParseMdn(new MimeMessage(headers, body, false));
                return;
            }

            throw new EdiException(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
        }

        private void VerifyMdn(bool asyncReceipt) 
        {
            this.VerifyMdnCore(asyncReceipt, false);
        }

        /// <summary>
        /// Verifies the signature of the current ReceivedMdn and then its disposition. The first
        /// failure is stored in error instead of thrown, so the InSitu status files are still
        /// written; it is thrown at the end. Only the unsupported-protocol case (502) throws at
        /// once. asyncReceipt is true when VerifyReceipt checks an MDN that arrived later.
        /// </summary>
        private void VerifyMdnCore(bool asyncReceipt, bool skipMicCheck) 
        {
            EdiException error = null;
            verifyingReceipt = asyncReceipt;

            if (this.IsLogEnabled(LogOptionMdn)) 
            {
                MessageLog.WriteText(".log", As2Sender2.BuildTimestampMarker());
                MessageLog.WriteBytes(".mdn", ByteConverter.ToUtf8Bytes(ReceivedMdn.GetContentTypeHeader() + "\r\n"));
                MessageLog.WriteBytes(".mdn", ReceivedMdn.GetBody());
            }

            // A receipt is expected when checking a later-arriving one, or when this send
            // requested a synchronous MDN: MdnTo is set and there is no async URL. The && binds
            // before the ||.
            bool mdnExpected = asyncReceipt || !MdnTo.Equals("") && AsyncMdnUrl.Equals("");
            bool signatureExpected = mdnExpected && !(MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) == -1);
            // The MIC is checked only when all of these hold: the MDN is multipart/signed, a
            // signed receipt was requested, and MdnOptions asks for signed-receipt-micalg. The
            // default options meet the last two, so a signed synchronous reply has its MIC
            // checked, while options cleared by ApplyProfiles skip it.
            bool checkMic = !(skipMicCheck || !(ReceivedMdn.IsMultipartSigned()) || signatureExpected == false || MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg", StringComparison.Ordinal) == -1);

            if (ReceivedMdn.IsMultipartSigned()) 
            {
                string protocol = ReceivedMdn.GetProtocolType();

                if (!(ByteConverter.EqualsIgnoreCase(protocol, "application/pkcs7-signature") || ByteConverter.EqualsIgnoreCase(protocol, "application/x-pkcs7-signature"))) 
                {
                    string message = "The receipt is signed with an unsupported signature format: " + ReceivedMdn.GetProtocolType();
                    throw new EdiException(502, message);
                }

                try 
                {
                    receiptDecoder = new CmsDecoder((ICmsCallbacks)this, Context, new MemoryOutputStream(), true);
                    receiptDecoder.SetRuntimeOptions(GetRuntimeOptions());
                    receiptDecoder.SetNormalizeMic(normalizeMic);
                    receiptDecoder.SetAcceptAnyHashAlgorithm(acceptAnyHashAlgorithm);
                    receiptDecoder.SetRequiredSignatureAlgorithms(this.requiredSignatureAlgorithms);
                    ObjectList signerCerts = new ObjectList();

                    // Both configured receipt signer slots are offered. With neither set, the
                    // first encryption recipient stands in, the same fallback as in ApplyProfiles.
                    if (ReceiptSignerCert != null || alternateReceiptSignerCert != null) 
                    {
                        if (ReceiptSignerCert != null) 
                        {
                            signerCerts.Add(ReceiptSignerCert);
                        }

                        if (alternateReceiptSignerCert != null) 
                        {
                            signerCerts.Add(alternateReceiptSignerCert);
                        }
                    } 
                    else if (this.CryptoEngine.GetRecipients().Count > 0) 
                    {
                        signerCerts.Add(this.CryptoEngine.GetRecipients()[ 0]);
                    }

                    receiptDecoder.SetSignerCerts(signerCerts);
                    receiptDecoder.Verify(ReceivedMdn.GetContentTypeHeader(), new ByteStream(ReceivedMdn.GetBody()));

                    // Without any configured signer certificate, and with no signer certificate
                    // reported by the decoder, the receipt fails with 532 unless
                    // acceptAnySignerCert is set.
                    if (ReceiptSignerCert == null && alternateReceiptSignerCert == null && receiptDecoder.GetSignerCert() == null && !acceptAnySignerCert) 
                    {
                        string message = "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
                        error = new EdiException(532, message);
                    }

                    // Replaces the primary receipt signer with the certificate the decoder
                    // reports, possibly null. Later verifications on this instance start from that
                    // value.
                    ReceiptSignerCert = receiptDecoder.GetSignerCert();
                }
                catch (EdiException verifyError) 
                {
                    string message = "The receipt signature could not be verified: " + verifyError.GetText();
                    error = new EdiException(verifyError, 532, message);
                }
            } 
            else if (signatureExpected) 
            {
                string message = "The receipt was unsigned, and a signed receipt was expected.";
                error = new EdiException(531, message);
            }

            if (error == null) 
            {
                if (ReceivedMdn.GetPlainText().Length > 0) 
                {
                    // The disposition is checked unless this was a synchronous send that requested
                    // no MDN.
                    if (!(MdnTo.Equals("") && !asyncReceipt)) 
                    {
                        try 
                        {
                            CheckDisposition(checkMic, true);
                        }
                        catch (EdiException dispositionError) 
                        {
                            error = dispositionError;
                        }
                    }
                } 
                else if (mdnExpected) 
                {
                    string message = "An MDN was expected in the HTTP reply, but was not returned.";
                    error = new EdiException(533, message);
                }
            }

            this.DebugLog = this.DebugLog + "[AS2Sender] Doing InSitu? " + (CurrentInSituTest == null) + "\r\n";

            string statusText = error == null ? "" : error.GetText();

            // InSitu response files are written only when an MDN was expected; the status text is
            // empty on success.
            if (CurrentInSituTest != null && mdnExpected) 
            {
                this.WriteInSituFile(statusText, CurrentInSituTest.Response.Status, true);
                this.WriteInSituFile(statusText, (InSituItem)CurrentInSituTest.Response.MdnFile, true);

                if (CurrentInSituTest.Response.Extra != null) 
                {
                    this.WriteInSituFile(statusText, CurrentInSituTest.Response.Extra, false);
                }
            }

            // The final InSitu result is skipped for a synchronous send that requested an async
            // MDN with options, because the verdict comes later, when VerifyReceipt runs with
            // asyncReceipt true.
            if (CurrentInSituTest != null && !(!asyncReceipt && !AsyncMdnUrl.Equals("") && !MdnOptions.Equals(""))) 
            {
                this.WriteInSituFile(statusText, CurrentInSituTest.ResultItem, false);
                DebugLog += "[AS2Sender, InSitu] Results of moving file: " + CurrentInSituInfo.MoveTestFiles(CurrentInSituTest);
            }

            verifyingReceipt = false;

            if (error != null) 
            {
                throw error;
            }
        }

        /// <summary>
        /// Adds a custom header, or replaces the value of an existing entry found by the list's own
        /// IndexOf. Standard names are accepted here but only take effect through
        /// ApplyConfiguredHeaders or the Date lookup.
        /// </summary>
        public void AddHeader(string name, string value) 
        {
            int index = this.headerNames.IndexOf(name);

            if (index == -1) 
            {
                this.headerNames.Add(name);
                headerValues.Add(value);
            } 
            else 
            {
                headerValues.SetItem(value, index);
            }
        }

        /// <summary>
        /// Verifies a receipt delivered after the send. ParseMdn or the MDNFile setting must have
        /// set ReceivedMdn first. When AsyncMdnInfoDir is set, the MIC, MDN options and custom data
        /// saved for the original message are loaded before verification, so the check uses the
        /// send-time values.
        /// </summary>
        public void VerifyReceipt() 
        {
            if (ReceivedMdn == null) 
            {
                throw new EdiException(533, "No MDN was specified.");
            }

            if (!AsyncMdnInfoDir.Equals("")) 
            {
                try 
                {
                    this.EncodedMessageId = ReceivedMdn.GetOriginalMessageId();

                    if (hashLogNames) 
                    {
                        EncodedMessageId = HashMessageId(this.EncodedMessageId);
                    }

                    // The info file is named by the original message id, hashed when hashLogNames
                    // is set. The same id therefore maps to the same file name used at send time.
                    FileHelper infoFile = new FileHelper(AsyncMdnInfoDir, this.EncodedMessageId);

                    // The id comes from the received MDN, so the resulting path must stay inside
                    // AsyncMdnInfoDir. Ids with ".." or rooted forms are refused.
                    if (!IsWithinDirectory(AsyncMdnInfoDir, infoFile.GetFullPath())) 
                    {
                        throw new EdiException(615, "The original message id in the MDN does not name a file in the AsyncMDNInfoDir.");
                    }

                    if (infoFile.Exists()) 
                    {
                        FeedParser parser = new FeedParser(null, this);
                        parser.SetBuildDom(true);
                        parser.ParseFile(infoFile.GetFullPath());

                        if (parser.TryMoveTo("/AsyncMDNVerificationData/CustomData")) 
                        {
                            this.customData = parser.GetText();
                        }

                        // OriginalContentMIC and OriginalMDNOptions are read through MoveTo,
                        // unlike the optional CustomData, so they are treated as required elements
                        // of the info file.
                        parser.MoveTo("/AsyncMDNVerificationData/OriginalContentMIC");
                        string mic = parser.GetText();

                        if (!(mic == null)) 
                        {
                            ParseReceivedMic(mic);
                        }

                        parser.MoveTo("/AsyncMDNVerificationData/OriginalMDNOptions");
                        string options = parser.GetText();

                        if (!(options == null)) 
                        {
                            SetMdnOptions(options);
                        }
                    } 
                    else 
                    {
                        string message = "The AysncMDNInfoDir was set, but the file corresponding to the incoming message could not be found. Please set the OriginalContentMIC and OriginalMDNOptions and try again.";
                        throw new EdiException(615, message);
                    }
                }
                catch (Exception e) 
                {
                    // The catch rewraps any exception in this block, the 615s above included, as
                    // 614 carrying the described message.
                    throw new EdiException(614, EdiException.Describe(e));
                }
            }

            DebugLog = DebugLog + "[AS2Sender] VerifyReceipt called.\r\n";
            DebugLog = DebugLog + "[AS2Sender] AS2From: " + As2From + "\r\n";
            DebugLog = DebugLog + "[AS2Sender] AS2To: " + this.As2To + "\r\n";

            if (CurrentInSituTest != null) 
            {
                DebugLog += "[AS2Sender, InSitu] There is a current InSitu test. \r\n";
            } 
            else 
            {
                this.DebugLog = this.DebugLog + "[AS2Sender] There is not a current InSitu test.\r\n";
            }

            if (!MessageLog.IsOpen() && !MessageLog.IsSuppressed()) 
            {
                MessageLog.Open();
            }

            if (this.IsLogEnabled(LogOptionStatus)) 
            {
                MessageLog.WriteText(".log", "MDN verification requested.\r\n");
                MessageLog.WriteText(".log", "Original message Id: " + ReceivedMdn.GetOriginalMessageId() + "\r\n");

                // GetOriginalMic may pull the MIC from CryptoEngine if none was loaded, so calling
                // it here can fill ContentMic as a side effect.
                if (GetOriginalMic() != null && !GetOriginalMic().Equals("")) 
                {
                    MessageLog.WriteText(".log", "Original message MIC: " + GetOriginalMic() + "\r\n");
                }

                MessageLog.WriteText(".log", "MDN Options: " + MdnOptions + "\r\n");
            }

            try 
            {
                VerifyMdn(true);

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    MessageLog.WriteText(".log", "The receipt was successfully verified.");
                }
            }
            catch (Exception e) 
            {
                if (this.IsLogEnabled(LogOptionErrors)) 
                {
                    MessageLog.WriteText(".err", "FAILURE: " + EdiException.Describe(e));
                }

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    MessageLog.WriteText(".log", "FAILURE: " + EdiException.Describe(e));
                }

                // Both failure kinds are logged, but only an EdiException is rethrown; other
                // exception types end here after logging.
                if (e is EdiException) 
                {
                    throw (EdiException)e;
                }
            }
        }

        /// <summary>
        /// Prefix containment test on normalized full paths. The trailing separator on the base
        /// stops "/data/mdn2/x" from passing as inside "/data/mdn". For example, "/data/mdn" with
        /// the id "../x" resolves to "/data/x" and fails. The comparison ignores case.
        /// </summary>
        private static bool IsWithinDirectory(string directory, string path) 
        {
            string basePath = Path.GetFullPath(directory);

            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)) 
            {
                basePath += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends a certificate-exchange request. Every detail must carry request information before
        /// anything is built, and the first incomplete entry is reported by index. cemMode is 1
        /// only for the build and send, and the finally restores 0 even on failure.
        /// </summary>
        public void SendCemRequest(string requestId) 
        {
            cemMode = 1;

            try 
            {
                cemManager.SetRequestId(requestId);
                ObjectList details = cemManager.GetDetails();

                int index = 0;
                while (index < details.Count) 
                {
                    MessageHeader detail = (MessageHeader)details[ index];

                    if (!detail.HasRequestInfo()) 
                    {
                        throw new EdiException(0, "Missing certificate information for the CEMDetail object at index " + index + ".");
                    }

                    index++;
                }

                NativeStream message = BuildMessage();
                SendStream(message);
            }
            finally 
            {
                cemMode = 0;
            }
        }

        /// <summary>
        /// Same flow as SendCemRequest with cemMode 2, except that each detail must carry response
        /// information and a non-empty request id is required.
        /// </summary>
        public void SendCemResponse(string requestId) 
        {
            if (ByteConverter.IsNullOrEmpty(requestId)) 
            {
                throw new EdiException(619, "Invalid request id.");
            }

            cemMode = 2;

            try 
            {
                cemManager.SetRequestId(requestId);
                ObjectList details = cemManager.GetDetails();

                int index = 0;
                while (index < details.Count) 
                {
                    MessageHeader detail = (MessageHeader)details[ index];

                    if (!detail.HasResponseInfo()) 
                    {
                        throw new EdiException(0, "Missing certificate information for the CEMDetail object at index " + index + ".");
                    }

                    index++;
                }

                NativeStream message = BuildMessage();
                SendStream(message);
            }
            finally 
            {
                cemMode = 0;
            }
        }

        protected internal virtual InSituTest GetInSituTest() 
        {
            InSituTest result = this.LoadInSituTest(this.As2To, As2From);
            return result;
        }

        /// <summary>
        /// Looks up the InSitu test for this recipient and sender pair; the finder appends its
        /// trace to DebugLog.
        /// </summary>
        internal InSituTest LoadInSituTest(string as2To, string as2From) 
        {
            InSituTest result = NativeSession.FindInSituTest(as2To, as2From, false, CurrentInSituInfo, ref DebugLog);
            return result;
        }

        /// <summary>
        /// Copies the configured InSitu directories and id into a new InSituInfo before looking up
        /// the test. When the test names a receipt signer certificate file, it is loaded from the
        /// request directory and replaces ReceiptSignerCert.
        /// </summary>
        private void InitInSitu() 
        {
            CurrentInSituInfo = new InSituInfo();
            CurrentInSituInfo.SetDataDir(this.InSituDataDir);
            CurrentInSituInfo.SetRequestDir(InSituRequestDir);
            CurrentInSituInfo.SetPayloadDir(InSituPayloadDir);
            CurrentInSituInfo.SetStatusDir(this.InSituStatusDir);
            CurrentInSituInfo.SetArchiveDir(this.InSituArchiveDir);
            CurrentInSituInfo.SetLogDir(InSituLogDir);
            CurrentInSituInfo.SetMyId(this.InSituMyId);
            CurrentInSituTest = GetInSituTest();

            if (CurrentInSituTest != null) 
            {
                DebugLog += "[AS2Sender, InSitu] Found an InSitu test request.\r\n";

                if (CurrentInSituTest.ReceiptSignerCertFile != null && CurrentInSituTest.ReceiptSignerCertFile != "") 
                {
                    ReceiptSignerCert = new KeyMaterial(Path.Combine(InSituRequestDir, CurrentInSituTest.ReceiptSignerCertFile));
                }
            }
        }

        public virtual void OnBeforeSend() 
        {
        }

        public static string ReplaceText(string text, string oldValue, string newValue) 
        {
            string result = text.Replace(oldValue, newValue);
            return result;
        }

        /// <summary>
        /// Undoes header folding by removing the CRLF before a continuation space or tab. For
        /// example, "a\r\n b" becomes "a b". Envelope headers from CryptoEngine go through this
        /// before being appended.
        /// </summary>
        public static string UnfoldHeaderValue(string value) 
        {
            string unfolded = ReplaceText(value, "\r\n ", " ");
            string result = ReplaceText(unfolded, "\r\n\t", "\t");
            return result;
        }

        /// <summary>
        /// Values without a space, backslash or double quote are returned untouched. Otherwise
        /// backslashes are escaped first and quotes second, so escapes added for quotes are not
        /// doubled. For example, My "Co" becomes "My \"Co\"" in quotes.
        /// </summary>
        public static string QuoteIfNeeded(string value) 
        {
            if (value == null || value.Length == 0) 
            {
                string result = value;
                return result;
            }

            int spaceIndex = value.IndexOf(" ", StringComparison.Ordinal);
            int backslashIndex = value.IndexOf("\\", StringComparison.Ordinal);
            int quoteIndex = value.IndexOf("\"", StringComparison.Ordinal);

            if (spaceIndex == -1 && backslashIndex == -1 && quoteIndex == -1) 
            {
                string result = value;
                return result;
            }

            string escaped = ReplaceText(value, "\\", "\\\\");
            escaped = ReplaceText(escaped, "\"", "\\\"");
            string quoted = "\"" + escaped + "\"";
            return quoted;
        }

        /// <summary>
        /// Reverses QuoteIfNeeded for a value that begins with a double quote: the outer quotes are
        /// dropped, then \" and \\ are unescaped. For example, "A \"B\"" in quotes gives A "B".
        /// Unquoted input is returned as is.
        /// </summary>
        public static string UnquoteValue(string value) 
        {
            if (value == null || value.Length == 0) 
            {
                string result = value;
                return result;
            }

            if (value[0] != '"') 
            {
                string result = value;
                return result;
            }

            string unquoted = value.Trim();

            bool hasClosingQuote = value[value.Length - 1] == '"';

            if (hasClosingQuote) 
            {
                unquoted = ByteConverter.SubstringRange(unquoted, 1, unquoted.Length - 1);
            } 
            else 
            {
                unquoted = ByteConverter.SubstringRange(unquoted, 1, unquoted.Length);
            }

            // \" is replaced before \\, the reverse of QuoteIfNeeded's escaping order.
            unquoted = ReplaceText(unquoted, "\\\"", "\"");
            unquoted = ReplaceText(unquoted, "\\\\", "\\");
            return unquoted;
        }

        protected internal virtual string GetOriginator() 
        {
            string result = As2From;
            return result;
        }

        protected internal virtual string GetRecipient() 
        {
            string result = this.As2To;
            return result;
        }

        /// <summary>
        /// Name-based configuration. A query returns the current value as text (booleans as True or
        /// False) and a set returns "". Several entries are set-only or query-only and act at once,
        /// such as GetSSLUrl, PostToFile and MDNFile. Unmatched names fall through to the base
        /// class.
        /// </summary>
        protected internal override string ApplySetting(ConfigItem setting) 
        {
            if (setting.NameIs("AS2Version"))
            {
                if (setting.IsQuery()) 
                {
                    return GetAs2Version();
                }

                this.SetAs2Version(setting.GetValue());
                return "";
            }
            else if (setting.NameIs("AuthScheme")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + GetAuthScheme();
                }

                SetAuthScheme(setting.GetInt());
                return "";
            } 
            else if (setting.NameIs("BinarySignature")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + binarySignature;
                }

                binarySignature = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("Data-Dir")) 
            {
                this.InSituDataDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("DebugInfo")) 
            {
                return DebugLog;
            } 
            else if (setting.NameIs("AcceptAnySignerCert")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + GetAcceptAnySignerCert();
                }

                SetAcceptAnySignerCert(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("FollowRedirects")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + GetFollowRedirects();
                }

                SetFollowRedirects(setting.GetInt());
                return "";
            } 
            else if (setting.NameIs("From")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetFrom();
                }

                SetFrom(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("GetSSLUrl")) 
            {
                if (setting.IsQuery()) 
                {
                    return "";
                }

                FetchServerCert(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("InSitu-Archive-Dir")) 
            {
                this.InSituArchiveDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("InSitu-File")) 
            {
                // Builds a fresh InSituInfo from the directories configured so far and parses the
                // test file. The directory settings must therefore come before InSitu-File.
                CurrentInSituInfo = new InSituInfo();
                CurrentInSituInfo.SetMyId(this.InSituMyId);
                CurrentInSituInfo.SetDataDir(this.InSituDataDir);
                CurrentInSituInfo.SetRequestDir(InSituRequestDir);
                CurrentInSituInfo.SetPayloadDir(InSituPayloadDir);
                CurrentInSituInfo.SetStatusDir(this.InSituStatusDir);
                CurrentInSituInfo.SetArchiveDir(this.InSituArchiveDir);
                CurrentInSituInfo.SetLogDir(InSituLogDir);
                CurrentInSituInfo.ParseTestFile(setting.GetValue());
                DebugLog = DebugLog + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + CurrentInSituInfo.ParseLog;
                return "";
            } 
            else if (setting.NameIs("InSitu-Log-Dir")) 
            {
                InSituLogDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("InSitu-MyId")) 
            {
                this.InSituMyId = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("InSitu-Originator")) 
            {
                return CurrentInSituInfo.GetOriginator();
            } 
            else if (setting.NameIs("InSitu-Payload-Dir")) 
            {
                InSituPayloadDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("InSitu-Recipient")) 
            {
                return CurrentInSituInfo.GetRecipient();
            } 
            else if (setting.NameIs("InSitu-Request-Dir")) 
            {
                InSituRequestDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("InSitu-Start")) 
            {
                // InSitu-File must have run first; otherwise CurrentInSituInfo is null and 0 is
                // thrown.
                DebugLog += "[AS2Sender, InSitu] Starting InSitu test.";

                if (CurrentInSituInfo == null) 
                {
                    throw new EdiException(0, "InSituInfo is null.");
                }

                return CurrentInSituInfo.StartTest(this);
            } 
            else if (setting.NameIs("InSitu-Status-Dir")) 
            {
                this.InSituStatusDir = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("LogOptions")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetLogOptions();
                }

                // Stored lowercased so IsLogEnabled's ordinal substring test matches the lowercase
                // option constants.
                SetLogOptions(setting.GetValue().ToLower(CultureInfo.InvariantCulture));
                return "";
            } 
            else if (setting.NameIs("Password")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetPassword();
                }

                SetPassword(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("PostToFile")) 
            {
                if (setting.IsQuery()) 
                {
                    return "";
                }

                // Accepts "path;mode", where a mode of cemreq or cemres writes a CEM request or
                // response. For example, "out.bin;cemreq" writes a CEM request to out.bin. cemMode
                // is restored to 0 afterwards.
                string path = setting.GetValue();
                string mode = "";
                int separatorIndex = path.IndexOf(";", StringComparison.Ordinal);

                if (separatorIndex > 0) 
                {
                    mode = ByteConverter.SubstringFrom(path, separatorIndex + 1);
                    path = ByteConverter.SubstringRange(path, 0, separatorIndex);
                }

                if (ByteConverter.EqualsIgnoreCase(mode, "cemreq")) 
                {
                    cemMode = 1;
                } 
                else if (ByteConverter.EqualsIgnoreCase(mode, "cemres")) 
                {
                    cemMode = 2;
                }

                try 
                {
                    PostToFile(path);
                }
                finally 
                {
                    cemMode = 0;
                }

                return "";
            }
            else if (setting.NameIs("IncludeHeaders")) 
            {
                if (setting.IsQuery()) 
                {
                    return includeHeaders ? "True" : "False";
                }

                includeHeaders = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("MDNFile")) 
            {
                if (setting.IsQuery()) 
                {
                    return "";
                }

                // Loads a saved MDN into ReceivedMdn through ParseMdn, ready for VerifyReceipt.
                LoadMdnFile(setting.GetValue());
                return "";
            } 
            else if (setting.NameIs("MessageHeaders") && setting.IsQuery()) 
            {
                return this.messageHeaders;
            } 
            else if (setting.NameIs("Subject")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetSubject();
                }

                SetSubject(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("User")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetUser();
                }

                SetUser(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("UserAgent")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetUserAgent();
                }

                SetUserAgent(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("EncodedMessageId")) 
            {
                if (setting.IsQuery()) 
                {
                    return EncodedMessageId;
                }

                this.EncodedMessageId = setting.GetRawValue();
                return "";
            } 
            else if (setting.NameIs("HashLogNames")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + hashLogNames;
                }

                hashLogNames = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("QuoteEncodedMessageId")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + quoteEncodedMessageId;
                }

                quoteEncodedMessageId = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("EncodeToTempDir")) 
            {
                if (setting.IsQuery()) 
                {
                    return this.encodeToTempDir;
                }

                this.encodeToTempDir = setting.GetRawValue();
                return "";
            } 
            else if (setting.NameIs("LogFilename")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetLogFilename();
                }

                SetLogFilename(setting.GetRawValue());
                return "";
            } 
            else if (setting.NameIs("SendContentTransferEncoding")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + sendContentTransferEncoding;
                }

                sendContentTransferEncoding = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("CompressFirst")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + this.CryptoEngine.GetCompressAfterSign();
                }

                this.CryptoEngine.SetCompressAfterSign(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("UsePSS")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + this.CryptoEngine.IsCounterSign();
                }

                this.CryptoEngine.SetCounterSign(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("LogDebug")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + MessageLog.GetDebug();
                }

                MessageLog.SetDebug(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("LogHeadersToSeparateFile")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + logHeadersSeparately;
                }

                logHeadersSeparately = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("CEMRequestId") && setting.IsQuery()) 
            {
                return cemManager.GetRequestId();
            } 
            else if (setting.NameIs("CEMNormalizeIssuer")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + cemManager.GetNormalizeIssuer();
                }

                cemManager.SetNormalizeIssuer(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("SSLAcceptServerCertType")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + sslAcceptServerCertType;
                }

                // Set this before setting the SSL certificate, because SetSslCert reads it to
                // choose the target.
                sslAcceptServerCertType = setting.GetInt();
                return "";
            } 
            else if (setting.NameIs("ReceiptSignerCertType")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + receiptSignerCertType;
                }

                // Set this before setting a receipt signer certificate, because it chooses which
                // slot the setter fills.
                receiptSignerCertType = setting.GetInt();
                return "";
            } 
            else if (setting.NameIs("CustomData")) 
            {
                if (setting.IsQuery()) 
                {
                    return this.customData;
                }

                this.customData = setting.GetRawValue();
                return "";
            } 
            else if (setting.NameIs("MDNDisposition") && setting.IsQuery()) 
            {
                // The Disposition text stored by CheckDisposition, or "" when no MDN has been
                // received.
                return ReceivedMdn == null ? "" : ReceivedMdn.GetContentName();
            } 
            else if (setting.NameIs("AllowMDNWarnings")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + allowMdnWarnings;
                }

                allowMdnWarnings = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("WrapDigestInfo")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + this.CryptoEngine.GetReuseSignerCerts();
                }

                this.CryptoEngine.SetReuseSignerCerts(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("UseOAEP")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + this.CryptoEngine.GetOaepPadding();
                }

                this.CryptoEngine.SetOaepPadding(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("NormalizeMIC")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + normalizeMic;
                }

                normalizeMic = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("RSAHashAlgorithm") || setting.NameIs("OAEPRSAHashAlgorithm")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetRsaHashAlgorithm() ?? "";
                }

                SetRsaHashAlgorithm(setting.GetValue());
                return "";
            } 
            else if (setting.NameIs("MGF1HashAlgorithm") || setting.NameIs("OAEPMGF1HashAlgorithm")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetMgf1HashAlgorithm() ?? "";
                }

                SetMgf1HashAlgorithm(setting.GetValue());
                return "";
            } 
            else if (setting.NameIs("OAEPParams")) 
            {
                if (setting.IsQuery()) 
                {
                    return GetOaepParams() ?? "";
                }

                SetOaepParams(setting.GetValue());
                return "";
            } 
            else if (setting.NameIs("ApplyB64Encoding")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + ApplyB64Encoding;
                }

                ApplyB64Encoding = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("AcceptAnyHashAlgorithm")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + acceptAnyHashAlgorithm;
                }

                acceptAnyHashAlgorithm = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("RequiredSignatureAlgorithms")) 
            {
                if (setting.IsQuery()) 
                {
                    return this.requiredSignatureAlgorithms;
                }

                this.requiredSignatureAlgorithms = setting.GetValue();
                return "";
            } 
            else if (setting.NameIs("UseQuotesInHeaders")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + useQuotesInHeaders;
                }

                useQuotesInHeaders = setting.GetBool();
                return "";
            } 
            else if (setting.NameIs("LazyCreateLogFile")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + MessageLog.GetLazyCreate();
                }

                MessageLog.SetLazyCreate(setting.GetBool());
                return "";
            } 
            else if (setting.NameIs("IgnoreLoggingErrors")) 
            {
                if (setting.IsQuery()) 
                {
                    return "" + MessageLog.GetIgnoreErrors();
                }

                MessageLog.SetIgnoreErrors(setting.GetBool());
                return "";
            } 
            else 
            {
                return base.ApplySetting(setting);
            }
        }

        /// <summary>
        /// Reads the whole stream so its length is known, then returns a new stream over the copy.
        /// Without encodeToTempDir the copy sits in memory, read in 64 KiB chunks; with it, the
        /// copy goes to a temp file kept in tempFile for the caller to delete. The input is always
        /// closed, and bufferedLength ends as the total byte count.
        /// </summary>
        private NativeStream BufferStream(NativeStream input) 
        {
            tempFile = null;
            NativeStream output = null;
            int count;
            bufferedLength = ((long)(0L));

            try 
            {
                if (this.encodeToTempDir == null || this.encodeToTempDir.Length == 0) 
                {
                    ArrayComparer memory = new ArrayComparer();
                    byte[] memoryBuffer = new byte[65536];

                    for (; (count = input.Read(memoryBuffer, 0, memoryBuffer.Length)) > 0; bufferedLength += (long)count)
                    {
                        memory.Write(memoryBuffer, 0, count);
                    }

                    NativeStream memoryStream = new ByteStream(memory.GetBuffer(), 0, memory.GetLength());
                    return memoryStream;
                }

                // The file is written completely and closed before it is reopened for reading, so
                // the returned stream sees all bytes.
                this.tempFile = FileHelper.CreateTempFile(this.encodeToTempDir);
                output = new EdiWriter(tempFile, false);
                byte[] fileBuffer = new byte[4096];

                for (; (count = input.Read(fileBuffer, 0, fileBuffer.Length)) > 0; bufferedLength += (long)count)
                {
                    output.Write(fileBuffer, 0, count);
                }

                output.Flush();
                output.Close();
                NativeStream fileStream = new ContentReader(this.tempFile);
                return fileStream;
            }
            catch (IOException e) 
            {
                throw new EdiException(751, EdiException.Describe(e));
            }
            finally 
            {
                if (output != null) 
                {
                    try 
                    {
                        output.Close();
                        output = null;
                    }
                    catch (IOException) 
                    {
                    }
                }

                if (input != null) 
                {
                    try 
                    {
                        input.Close();
                        input = null;
                    }
                    catch (IOException) 
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the payload and each attachment into a multipart/related body. The payload is part
        /// 0 and marked as the start part. The payload stream is closed and the builder's parts
        /// released, whether or not encoding succeeds.
        /// </summary>
        private NativeStream BuildMultipartPayload(NativeStream data) 
        {
            if (data == null) 
            {
                throw new EdiException(613, "EDI Data not specified.");
            }

            byte[] encoded = null;

            try 
            {
                MimePart mainPart = new MimePart(data);

                if (useQuotesInHeaders) 
                {
                    // The payload's file name serves as both the part name and the filename
                    // parameter.
                    mainPart.SetDisposition("attachment; name=\"" + Payload.GetFileName() + "\"; filename=\"" + Payload.GetFileName() + "\"");
                } 
                else 
                {
                    mainPart.SetDisposition("attachment; name=" + Payload.GetFileName() + "; filename=" + Payload.GetFileName());
                }

                if (Payload.GetContentType() != null && !Payload.GetContentType().Equals("")) 
                {
                    mainPart.SetContentType(Payload.GetContentType());
                } 
                else 
                {
                    mainPart.SetContentType("application/octet-stream");
                }

                ObjectList parts = multipartBuilder.GetParts();
                parts.Clear();
                parts.Add(mainPart);

                for (int i = 0; i < attachments.Count; i++) 
                {
                    RoutedPayload attachment = (RoutedPayload)attachments[ i];
                    MimePart part = new MimePart();

                    // An attachment is either streamed from its primary address, named by its file
                    // name, or read from the file it names. Its name doubles as the filename when
                    // none was set.
                    if (attachment.GetPrimaryAddress() != null) 
                    {
                        part.SetBodyStream(attachment.GetPrimaryAddress());
                        part.SetFilename(attachment.GetFileName());
                        part.SetDisposition("attachment");
                    } 
                    else 
                    {
                        part.SetBodyFile(attachment.GetFileName());
                    }

                    if (!ByteConverter.IsNullOrEmpty(attachment.GetName())) 
                    {
                        part.SetName(attachment.GetName());

                        if (ByteConverter.IsNullOrEmpty(part.GetFilename())) 
                        {
                            part.SetFilename(attachment.GetName());
                        }
                    }

                    string partType = attachment.GetContentType();

                    if (partType != null && partType.Length > 0) 
                    {
                        part.SetContentType(attachment.GetContentType());
                    }

                    parts.Add(part);
                }

                // Every part gets a content id from its position, "<mime-part-0>", "<mime-part-1>"
                // and so on, and the same transfer encoding. The start parameter below points at
                // part 0's id.
                for (int i = 0; i < parts.Count; i++) 
                {
                    MimePart part = (MimePart)parts[ i];
                    part.SetDescription("");
                    part.SetContentId("<mime-part-" + i + ">");

                    if (ApplyB64Encoding) 
                    {
                        part.SetTransferEncoding(2);
                    } 
                    else 
                    {
                        part.SetTransferEncoding(4);
                    }
                }

                multipartBuilder.Encode();

                if (useQuotesInHeaders) 
                {
                    // The multipart header becomes this.ContentType, which PrepareMessage then
                    // uses as the outer Content-Type, with the main part's type as the type
                    // parameter.
                    this.ContentType = "multipart/related;  boundary=\"" + multipartBuilder.GetBoundary() + "\";  start=\"" + mainPart.GetContentId() + "\";  type=\"" + mainPart.GetContentType() + "\"";
                } 
                else 
                {
                    this.ContentType = "multipart/related;  boundary=" + multipartBuilder.GetBoundary() + ";  start=" + mainPart.GetContentId() + ";  type=" + mainPart.GetContentType();
                }

                encoded = multipartBuilder.GetEncoded();
            }
            finally 
            {
                try 
                {
                    data.Close();
                }
                catch (IOException) 
                {
                }

                multipartBuilder.ReleaseParts();
            }

            int offset = 0;

            // A leading CRLF from the encoder is skipped so the body starts at the first boundary
            // line.
            if (encoded[ 0] == '\r' && encoded[ 1] == '\n') 
            {
                offset = 2;
            }

            NativeStream result = new ByteStream(encoded, offset, encoded.Length - offset);
            return result;
        }

        /// <summary>
        /// Builds a CEM body: an XML part, plus one certs-only part per detail when sending a
        /// request. The boundary comes back through the one-element array so PrepareMessage can
        /// write the Content-Type header. As2From is set as the trading partner before the XML is
        /// built.
        /// </summary>
        private NativeStream BuildCemPayload(string[] boundary) 
        {
            bool isRequest = cemMode == 1;
            ObjectList details = cemManager.GetDetails();
            cemManager.SetTradingPartner(As2From);
            string xml = isRequest ? cemManager.BuildRequestXml() : cemManager.BuildResponseXml();
            MimeMessage2 message = new MimeMessage2(null, new object());
            ObjectList parts = message.GetParts();
            message.SetIncludeHeaders(false);
            MimePart xmlPart = new MimePart();
            xmlPart.SetBody(ByteConverter.EncodeText(xml));
            xmlPart.SetContentType("application/ediint-cert-exchange+xml");
            xmlPart.SetContentId("<" + CemRequestManager.NewContentId() + ".xml>");
            xmlPart.SetCharset("");
            parts.Add(xmlPart);

            for (int i = 0; isRequest && i < details.Count; i++) 
            {
                MessageHeader detail = (MessageHeader)details[ i];
                MimePart certPart = new MimePart();
                certPart.SetBody(detail.GetCertificateData());
                certPart.SetContentType("application/pkcs7-mime; smime-type=certs-only");
                certPart.SetContentId("<" + detail.GetContentId() + ">");
                certPart.SetCharset("");
                parts.Add(certPart);
            }

            message.Encode();
            boundary[ 0] = message.GetBoundary();
            NativeStream result = new ByteStream(message.GetEncoded());
            return result;
        }

        /// <summary>
        /// Supplies values for the named placeholders AS2To, MessageId and CustomData, matched
        /// ignoring case. It returns false for other names so the caller can try elsewhere. For
        /// MessageId it also refreshes EncodedMessageId, or sets it to "NULL" when there is no id.
        /// </summary>
        public virtual bool FillOutgoingValue(EscapingBuilder builder, string name) 
        {
            if (ByteConverter.EqualsIgnoreCase(name, "AS2To")) 
            {
                builder.Append(this.As2To);
            } 
            else if (ByteConverter.EqualsIgnoreCase(name, "MessageId")) 
            {
                string messageId = this.MessageId;

                if (messageId == null || messageId.Length == 0) 
                {
                    EncodedMessageId = "NULL";
                } 
                else 
                {
                    int start = 0;

                    // Angle brackets are stripped before encoding. For example, "<abc@host>" is
                    // encoded as "abc@host", so bracketed and bare ids give the same name.
                    if (messageId.Length > 0 && messageId[ 0] == '<') 
                    {
                        start++;
                    }

                    int end = messageId.Length;

                    if (messageId[ end - 1] == '>') 
                    {
                        end--;
                    }

                    messageId = ByteConverter.SubstringRange(messageId, start, end);

                    if (hashLogNames) 
                    {
                        EncodedMessageId = HashMessageId(messageId);
                    } 
                    else 
                    {
                        EncodedMessageId = TradingPartnerProfile.ToSafeDirectoryName(messageId);
                    }
                }

                // The braces come from quoteEncodedMessageId.
                if (quoteEncodedMessageId) 
                {
                    builder.Append("{" + EncodedMessageId + "}");
                } 
                else 
                {
                    builder.Append(EncodedMessageId);
                }
            } 
            else if (ByteConverter.EqualsIgnoreCase(name, "CustomData")) 
            {
                builder.Append(this.customData);
            } 
            else 
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// SHA-1 over the id's Latin-1 bytes, turned into ASCII text by ByteConverter.EncodeDigest.
        /// The same id always gives the same name, which lets VerifyReceipt find files named at
        /// send time. Any failure is wrapped in an EdiException.
        /// </summary>
        public static string HashMessageId(string messageId) 
        {
            try 
            {
                HashAlgorithm hash = CipherSizes.CreateHashAlgorithm("sha1");
                byte[] digest = hash.ComputeHash(ByteConverter.ToLatin1Bytes(messageId));
                messageId = ByteConverter.ToAsciiString(ByteConverter.EncodeDigest(8, digest));
            }
            catch (Exception e) 
            {
                throw new EdiException(e);
            }

            string result = messageId;
            return result;
        }

        public NativeStream BuildMessage() 
        {
            NativeStream result = PrepareMessage(true);
            return result;
        }

        /// <summary>
        /// Builds the outgoing stream and header text for one message. Its steps: reset per-message
        /// state, resolve the payload, settle the algorithms and message id, build the AS2 headers,
        /// then either pass the data through CryptoEngine or send it plain. logRequest is false
        /// when SaveAsyncState stores the body, because the request is logged when the stored body
        /// is later sent.
        /// </summary>
        private NativeStream PrepareMessage(bool logRequest) 
        {
            // ContentMic from any earlier message must not survive, because CheckDisposition and
            // the restart etag read it.
            ContentMic = null;
            SetOutputStream(null);
            DebugLog += "[ --- CAS2Sender --- ]\r\n";
            DebugLog = DebugLog + " AS2From = " + As2From + "\r\n";
            DebugLog = DebugLog + " AS2To = " + this.As2To + "\r\n";
            DebugLog = DebugLog + " URL: " + this.GetUrl() + "\r\n";

            if (!MessageLog.IsOpen()) 
            {
                MessageLog.Open();
            } 
            else 
            {
                MessageLog.StartNewEntry();
            }

            // Both AS2 names are required whenever their header names are in use; 651 is thrown
            // before any work is done.
            if (!As2FromHeader.Equals("")) 
            {
                if (As2From.Equals("")) 
                {
                    throw new EdiException(651, "You must set AS2From before posting.");
                }
            }

            if (!As2ToHeader.Equals("")) 
            {
                if (this.As2To.Equals("")) 
                {
                    throw new EdiException(651, "You must set AS2To before posting.");
                }
            }

            // InSitu upload records are written before the payload is built, with an empty status.
            if (CurrentInSituTest != null) 
            {
                if (CurrentInSituTest.Request.Uploads != null) 
                {
                    for (int i = 0; i < CurrentInSituTest.Request.Uploads.Count; i++) 
                    {
                        InSituFile upload = (InSituFile)CurrentInSituTest.Request.Uploads[ i];
                        this.WriteInSituFile("", (InSituItem)upload, false);
                    }
                }
            }

            NativeStream data = null;
            string[] boundary = new string[] { "" };

            // The payload source is chosen in priority order: stream, file path, then bytes. With
            // attachments, it becomes the first part of a multipart body. CEM modes ignore the
            // payload entirely.
            if (cemMode == 0) 
            {
                data = Payload.GetInputStream();

                if (data == null) 
                {
                    if (Payload.GetFilePath() != null && Payload.GetFilePath().Length > 0) 
                    {
                        try 
                        {
                            data = new ContentReader(Payload.GetFilePath());
                        }
                        catch (IOException e) 
                        {
                            string message = "Could not open EDI data file: " + EdiException.Describe(e);
                            throw new EdiException(e, 303, message);
                        }
                    } 
                    else if (Payload.GetData() != null) 
                    {
                        data = new ByteStream(Payload.GetData());
                    }
                }

                if (attachments.Count > 0) 
                {
                    data = BuildMultipartPayload(data);
                }
            } 
            else 
            {
                data = BuildCemPayload(boundary);
            }

            // The signing algorithm must be settled first, because UpdateMicAlgorithm derives
            // micAlgorithm from it.
            EnsureSigningAlgorithm();
            UpdateMicAlgorithm();
            SetAttachedFile(null);
            SetBytesTransferred(0);

            // A repeat send of the same id gets a new local part, keeping the domain.
            if (lastMessageId.Equals(this.MessageId)) 
            {
                RegenerateMessageId();
            }

            lastMessageId = this.MessageId;
            // The configured standard headers must reach the HTTP setters before BuildHeaders
            // runs, since BuildHeaders skips them.
            ApplyConfiguredHeaders();
            this.OutgoingHeaders = BuildHeaders();
            // Encryption needs both a recipient and an algorithm name. ApplyProfiles clears the
            // name to turn it off while keeping the recipient.
            bool encrypt = GetEncryptionCerts().Count > 0 && !GetEncryptionAlgorithm().Equals("");
            bool sign = !(GetSigningCert() == null);
            bool compress = GetCompressionFormat() == 1;
            this.DebugLog = this.DebugLog + "[AS2Sender] Sign: " + sign + " Encrypt: " + encrypt + " Compress: " + compress + "\r\n";

            if (this.IsLogEnabled(LogOptionStatus)) 
            {
                if (!this.GetUrl().Equals("")) 
                {
                    MessageLog.WriteText(".log", "OUTGOING TRANSMISSION TO " + this.GetUrl() + "\r\n");
                }

                MessageLog.WriteText(".log", "Originator: " + GetOriginator() + "\r\n");
                MessageLog.WriteText(".log", "Recipient: " + this.GetRecipient() + "\r\n");
                MessageLog.WriteText(".log", "Signature: " + (sign ? "on (" + GetSigningAlgorithm() + ")" : "off") + "\r\n");
                MessageLog.WriteText(".log", "Encryption: " + (encrypt ? "on (" + GetEncryptionAlgorithm() + ")" : "off") + "\r\n");
                MessageLog.WriteText(".log", "Compression: " + (compress ? "on" : "off") + "\r\n");
                MessageLog.WriteText(".log", "Filename: " + Payload.GetFileName() + "\r\n");
                MessageLog.WriteText(".log", "MDN Requested: ");

                if (!MdnTo.Equals("") && AsyncMdnUrl.Equals("")) 
                {
                    MessageLog.WriteText(".log", "Synchronous\r\n");
                } 
                else if (!MdnTo.Equals("")) 
                {
                    MessageLog.WriteText(".log", "Asynchronous: " + AsyncMdnUrl + "\r\n");
                } 
                else 
                {
                    MessageLog.WriteText(".log", "None\r\n");
                }

                if (!MdnTo.Equals("")) 
                {
                    MessageLog.WriteText(".log", "MDN Signature: " + (MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1 ? "on" : "off"));
                }
            }

            // Encoded output is logged only when the payload category is on. The hash, MGF1 and
            // OAEP strings are passed straight to the engine.
            this.CryptoEngine.SetLogger(this.IsLogEnabled(LogOptionPayload) ? MessageLog : null);
            this.CryptoEngine.SetHashAlgorithm(GetRsaHashAlgorithm());
            this.CryptoEngine.SetAlgorithmParameters(GetMgf1HashAlgorithm());
            this.CryptoEngine.SetKeyAgreementInfo(GetOaepParams());

            // The payload log wraps the data before encoding, so the .dat file holds the plain
            // payload.
            if (this.IsLogEnabled(LogOptionPayload)) 
            {
                data = new LoggingStream(data, MessageLog, ".dat");
            }

            if (!(sign || encrypt || compress)) 
            {
                // Plain send with wrapping: the payload is written as a single MIME part, and the
                // wrapper's headers are added to OutgoingHeaders. The MIC is a SHA-1 style code 1
                // value taken from the digest ContentBuffer collected while the body was written.
                if (ApplyB64Encoding) 
                {
                    ContentBuffer contentBuffer = new ContentBuffer(data, "", 1);
                    MemoryOutputStream output = new MemoryOutputStream();
                    MimeMessage2 wrapper = new MimeMessage2(null, Context);
                    MimePart part = new MimePart();
                    part.SetTransferEncoding(2);

                    if (this.ContentType.Equals("")) 
                    {
                        part.SetContentType(Payload.GetContentType());
                    } 
                    else 
                    {
                        part.SetContentType(this.ContentType);
                    }

                    part.SetBodyStream(contentBuffer);
                    wrapper.GetParts().Add(part);
                    wrapper.WriteTo(output);
                    this.OutgoingHeaders += wrapper.GetHeaderText();
                    micAlgorithm = 1;
                    ContentMic = ByteConverter.ToBase64(contentBuffer.GetDigest(), false);
                    data = ToInputStream(output);
                } 
                else 
                {
                    // Even with nothing to sign, encrypt or compress, the data still passes
                    // through CryptoEngine with micAlgorithm. The MIC for a receipt can thus still
                    // be produced.
                    data = this.CryptoEngine.BuildStream(data, false, false, false, "", false, micAlgorithm);

                    // For a normal payload, the disposition and content type are added as outer
                    // HTTP headers; CEM sends instead announce the multipart type with the
                    // boundary from BuildCemPayload.
                    if (cemMode == 0) 
                    {
                        if (!Payload.GetFileName().Equals("")) 
                        {
                            if (useQuotesInHeaders) 
                            {
                                this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Disposition", "Attachment; filename=\"" + Payload.GetFileName() + "\"");
                            } 
                            else 
                            {
                                this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Disposition", "Attachment; filename=" + Payload.GetFileName());
                            }
                        }

                        if (this.ContentType.Equals("")) 
                        {
                            this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Type", Payload.GetContentType());
                        } 
                        else 
                        {
                            this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Type", this.ContentType);
                        }
                    } 
                    else 
                    {
                        if (useQuotesInHeaders) 
                        {
                            this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[ 0] + "\"");
                        } 
                        else 
                        {
                            this.OutgoingHeaders += CmsEncoder.FormatHeader("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[ 0]);
                        }
                    }
                }
            } 
            else 
            {
                // partHeaders become the inner MIME headers of the content that gets signed,
                // encrypted or compressed. They carry the payload's content type, an optional
                // binary transfer encoding and the filename, or just ContentType when one is set.
                string partHeaders = "";

                if (cemMode == 0) 
                {
                    if (this.ContentType.Equals("")) 
                    {
                        if (useQuotesInHeaders) 
                        {
                            partHeaders = CmsEncoder.FormatHeader("Content-Type", Payload.GetContentType()) + (sendContentTransferEncoding ? CmsEncoder.FormatHeader("Content-Transfer-Encoding", "binary") : "") + CmsEncoder.FormatHeader("Content-Disposition", "Attachment; filename=\"" + Payload.GetFileName() + "\"");
                        } 
                        else 
                        {
                            partHeaders = CmsEncoder.FormatHeader("Content-Type", Payload.GetContentType()) + (sendContentTransferEncoding ? CmsEncoder.FormatHeader("Content-Transfer-Encoding", "binary") : "") + CmsEncoder.FormatHeader("Content-Disposition", "Attachment; filename=" + Payload.GetFileName());
                        }
                    } 
                    else 
                    {
                        partHeaders = CmsEncoder.FormatHeader("Content-Type", this.ContentType) + "\r\n";
                    }
                } 
                else 
                {
                    if (useQuotesInHeaders) 
                    {
                        partHeaders = partHeaders + CmsEncoder.FormatHeader("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[ 0] + "\"");
                    } 
                    else 
                    {
                        partHeaders = partHeaders + CmsEncoder.FormatHeader("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[ 0]);
                    }
                }

                // BinarySignature only ever turns signing time on; turning the setting off does
                // not reset the engine.
                if (binarySignature) 
                {
                    this.CryptoEngine.SetIncludeSigningTime(true);
                }

                this.CryptoEngine.SetDigestName(this.SigningAlgorithm);
                // The engine applies the requested operations and computes the MIC with
                // micAlgorithm. Its resulting envelope headers, unfolded onto single lines,
                // complete OutgoingHeaders.
                data = this.CryptoEngine.BuildStream(data, encrypt, compress, sign, partHeaders, this.ApplyB64Encoding, this.micAlgorithm);
                string envelopeHeaders = this.CryptoEngine.GetHeaders();

                if (!useQuotesInHeaders) 
                {
                    envelopeHeaders = envelopeHeaders.Replace("\"", "");
                }

                this.OutgoingHeaders = OutgoingHeaders + UnfoldHeaderValue(envelopeHeaders);
            }

            // With both an info directory and an async return URL, the engine receives the
            // directory, options, encoded id and custom data. VerifyReceipt later looks up the
            // info file under that id.
            if (!GetAsyncMdnInfoDir().Equals("") && !GetAsyncMdnUrl().Equals("")) 
            {
                this.EncodedMessageId = this.MessageId;

                if (hashLogNames) 
                {
                    EncodedMessageId = HashMessageId(EncodedMessageId);
                }

                this.CryptoEngine.SetOutputParameters(GetAsyncMdnInfoDir(), GetMdnOptions(), EncodedMessageId, this.customData);
            }

            if (logRequest && this.IsLogEnabled(LogOptionRequest)) 
            {
                string headerBlock = OutgoingHeaders;

                // The logged header block is padded until it ends in a blank line, so the .req
                // file reads like a real request. With separate header logging, the block goes to
                // .headers and the body log gets no header.
                while (!headerBlock.EndsWith("\r\n\r\n", StringComparison.Ordinal)) 
                {
                    headerBlock += "\r\n";
                }

                if (logHeadersSeparately) 
                {
                    MessageLog.WriteText(".headers", headerBlock);
                }

                data = new LoggingStream(data, MessageLog, ".req", logHeadersSeparately ? null : headerBlock, true);
            }

            return data;
        }

        /// <summary>
        /// Writes the built message to a file instead of posting it. With includeHeaders, the body
        /// is buffered first so the Content-Length is known, and the full POST request is written.
        /// Otherwise only the body is written, and the matching headers are saved in
        /// messageHeaders. Errors become 614. Cleanup always closes the data, deletes any temp file
        /// and fills ContentMic from the engine.
        /// </summary>
        private void PostToFile(string path) 
        {
            NativeStream data = BuildMessage();
            EdiWriter writer = null;

            try 
            {
                FileHelper file = new FileHelper(path);
                writer = new EdiWriter(file);
                byte[] buffer = new byte[4096];
                int count = 0;

                if (includeHeaders) 
                {
                    data = BufferStream(data);
                    this.SetOtherHeaders("Content-Length: " + bufferedLength + "\r\n" + this.OutgoingHeaders);
                    writer.WriteAll(BuildRequest("POST"));
                    for (; (count = data.Read(buffer, 0, buffer.Length)) > 0; writer.Write(buffer, 0, count))
                    {
                    }
                    
                    return;
                }

                // The body is written before the headers are built, because the Content-Length is
                // only known after the copy.
                long total = 0;

                for (; (count = data.Read(buffer, 0, buffer.Length)) > 0; total += (long)count)
                {
                    writer.Write(buffer, 0, count);
                }

                this.SetOtherHeaders("Content-Length: " + total + "\r\n" + this.OutgoingHeaders);
                messageHeaders = BuildRequestHeaders("POST");
            }
            catch (Exception e) 
            {
                throw new EdiException(614, EdiException.Describe(e));
            }
            finally 
            {
                try 
                {
                    if (ContentMic == null) 
                    {
                        ContentMic = this.CryptoEngine.GetEncodedMessage();
                    }

                    data.Close();

                    if (tempFile != null) 
                    {
                        try 
                        {
                            tempFile.Delete();
                            tempFile = null;
                        }
                        catch (Exception) 
                        {
                        }
                    }
                }
                catch (IOException) 
                {
                }

                try 
                {
                    if (writer != null) 
                    {
                        writer.Close();
                    }
                }
                catch (IOException) 
                {
                }
            }
        }

        /// <summary>
        /// With RestartInfoDir set, the send goes through SaveAsyncState. The etag is cleared first
        /// so a new stored copy is made instead of resuming an old one.
        /// </summary>
        public void SendOrRestart() 
        {
            if (RestartInfoDir.Length > 0) 
            {
                this.etag = "";
                SaveAsyncState();
                return;
            }

            NativeStream message = BuildMessage();
            SendStream(message);
        }

        /// <summary>
        /// Lowercase hex, two digits per byte. For example, {0x0A, 0xFF} gives "0aff".
        /// </summary>
        private string ToHex(byte[] data) 
        {
            StringBuilder builder = new StringBuilder(data.Length * 2);
            byte[] bytes = data;
            int index = 0;
            while (index < bytes.Length) 
            {
                byte value = bytes[ index];
                builder.AppendFormat("{0:x2}", value);
                index++;
            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Resumable send. With no etag, the message is built and its body, headers, URL and
        /// verification info are stored under a name derived from the recipient and MIC. With an
        /// etag, the stored state is reloaded. In both cases a HEAD request with an Etag header
        /// learns how many bytes the server holds, and the remainder is posted with a Content-Range
        /// header. Returns the etag.
        /// </summary>
        public string SaveAsyncState() 
        {
            string headers = "";

            // An empty etag means a new message is built and stored; a non-empty one resumes the
            // stored files under that name.
            if (this.etag.Length == 0) 
            {
                FileHelper restartDir = new FileHelper(RestartInfoDir);

                if (!restartDir.Exists()) 
                {
                    restartDir.CreateDirectories();
                }

                // All four files are first written under temporary names; they get their final
                // etag names only after the MIC, and so the etag, is known.
                FileHelper urlTemp = FileHelper.CreateTempFile(RestartInfoDir);
                FileHelper headersTemp = FileHelper.CreateTempFile(RestartInfoDir);
                FileHelper bodyTemp = FileHelper.CreateTempFile(RestartInfoDir);
                FileHelper infoTemp = FileHelper.CreateTempFile(RestartInfoDir);
                NativeStream data = PrepareMessage(false);
                EdiWriter bodyWriter = null;
                EdiWriter headersWriter = null;
                EdiWriter urlWriter = null;
                EdiWriter infoWriter = null;

                try 
                {
                    bodyWriter = new EdiWriter(bodyTemp);
                    byte[] buffer = new byte[4096];
                    int count;

                    for (; (count = data.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        bodyWriter.Write(buffer, 0, count);
                    }

                    headersWriter = new EdiWriter(headersTemp);
                    headers = this.OutgoingHeaders;
                    headersWriter.WriteAll(ByteConverter.ToLatin1Bytes(headers));
                    urlWriter = new EdiWriter(urlTemp);
                    urlWriter.WriteAll(ByteConverter.ToLatin1Bytes(this.GetUrl()));

                    if (ContentMic == null) 
                    {
                        ContentMic = this.CryptoEngine.GetEncodedMessage();
                    }

                    // Verification info for a later receipt: message id, MDN address, MIC in the
                    // GetOriginalMic form, and MDN options. The resume branch below reads these
                    // back.
                    EscapingBuilder info = new EscapingBuilder();
                    info.Append("<RestartMDNVerificationData>\n");
                    info.Append("<MessageId>" + this.MessageId + "</MessageId>\n");
                    info.Append("<MDNTo>" + MdnTo + "</MDNTo>\n");
                    info.Append("<OriginalContentMIC>" + GetOriginalMic() + "</OriginalContentMIC>\n");
                    info.Append("<OriginalMDNOptions>" + GetMdnOptions() + "</OriginalMDNOptions>\n");

                    if (!ByteConverter.IsNullOrEmpty(this.customData)) 
                    {
                        info.Append("<CustomData>" + this.customData + "</CustomData>\n");
                    }

                    info.Append("</RestartMDNVerificationData>\n");
                    infoWriter = new EdiWriter(infoTemp);
                    infoWriter.WriteAll(ByteConverter.ToUtf8Bytes(info.GetText()));
                }
                catch (Exception e) 
                {
                    headersTemp.Delete();
                    bodyTemp.Delete();
                    urlTemp.Delete();
                    infoTemp.Delete();
                    throw new EdiException(614, EdiException.Describe(e));
                }
                finally 
                {
                    // The etag needs a MIC. If the engine has none, a digest of a fresh random id
                    // is used, so distinct stored sends still get distinct names.
                    if (ContentMic == null) 
                    {
                        ContentMic = this.CryptoEngine.GetEncodedMessage();
                    }

                    if (ContentMic == null) 
                    {
                        string randomId = ByteConverter.NewRandomId();
                        ContentMic = DigestComputer.ComputeDigest(ByteConverter.ToUtf8Bytes(randomId));
                    }

                    try 
                    {
                        if (data != null) 
                        {
                            data.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    try 
                    {
                        if (urlWriter != null) 
                        {
                            urlWriter.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    try 
                    {
                        if (bodyWriter != null) 
                        {
                            bodyWriter.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    try 
                    {
                        if (headersWriter != null) 
                        {
                            headersWriter.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    try 
                    {
                        if (infoWriter != null) 
                        {
                            infoWriter.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    // The etag joins the encoded recipient and the hex MIC. For example, a MIC of
                    // "XYZ=" gives "<encoded AS2To>_58595a3d".
                    this.etag = ByteConverter.EncodeName(ByteConverter.ToLatin1Bytes(this.As2To)) + "_" + ToHex(ContentMic);

                    if (this.IsLogEnabled(LogOptionEtag)) 
                    {
                        MessageLog.WriteBytes(".etag", ByteConverter.ToLatin1Bytes(this.etag));
                    }

                    // Existing files with the same name are deleted before each temp file is moved
                    // in, so a repeated save replaces an earlier one.
                    string basePath = Path.Combine(RestartInfoDir, this.etag);
                    FileHelper urlFile = new FileHelper(basePath + ".url");

                    if (urlFile.Exists()) 
                    {
                        urlFile.Delete();
                    }

                    CollectionUtil.MoveFile(urlTemp, urlFile);
                    FileHelper headersFile = new FileHelper(basePath + ".headers");

                    if (headersFile.Exists()) 
                    {
                        headersFile.Delete();
                    }

                    CollectionUtil.MoveFile(headersTemp, headersFile);
                    FileHelper bodyFile = new FileHelper(basePath + ".body");

                    if (bodyFile.Exists()) 
                    {
                        bodyFile.Delete();
                    }

                    CollectionUtil.MoveFile(bodyTemp, bodyFile);
                    FileHelper infoFile = new FileHelper(basePath + ".info");

                    if (infoFile.Exists()) 
                    {
                        infoFile.Delete();
                    }

                    CollectionUtil.MoveFile(infoTemp, infoFile);
                }
            }
            else 
            {
                // Resuming: the saved MIC, options, MDN address, message id and custom data are
                // restored so the eventual receipt can be checked. Errors while reading the info
                // file are ignored, leaving the current values in place.
                FileHelper infoFile = new FileHelper(Path.Combine(RestartInfoDir, this.etag + ".info"));

                try 
                {
                    if (infoFile.Exists()) 
                    {
                        FeedParser parser = new FeedParser(null, this);
                        parser.SetBuildDom(true);
                        parser.ParseFile(infoFile.GetFullPath());

                        if (parser.TryMoveTo("/RestartMDNVerificationData/CustomData")) 
                        {
                            this.customData = parser.GetText();
                        }

                        parser.MoveTo("/RestartMDNVerificationData/OriginalContentMIC");
                        string mic = parser.GetText();

                        if (!(mic == null)) 
                        {
                            ParseReceivedMic(mic);
                        }

                        parser.MoveTo("/RestartMDNVerificationData/OriginalMDNOptions");
                        string options = parser.GetText();

                        if (!(options == null)) 
                        {
                            SetMdnOptions(options);
                        }

                        parser.MoveTo("/RestartMDNVerificationData/MDNTo");
                        string mdnTo = parser.GetText();

                        if (!(mdnTo == null)) 
                        {
                            SetMdnTo(mdnTo);
                        }

                        parser.MoveTo("/RestartMDNVerificationData/MessageId");
                        string messageId = parser.GetText();

                        if (!(messageId == null)) 
                        {
                            SetMessageId(messageId);
                        }
                    }
                }
                catch (Exception) 
                {
                }

                if (!MessageLog.IsOpen()) 
                {
                    MessageLog.Open();
                } 
                else 
                {
                    MessageLog.StartNewEntry();
                }

                ContentReader headersReader = null;
                ContentReader urlReader = null;

                try 
                {
                    headersReader = new ContentReader(Path.Combine(RestartInfoDir, this.etag + ".headers"));
                    ArrayComparer contents = new ArrayComparer();
                    byte[] chunk = new byte[4096];
                    int count;

                    while ((count = headersReader.ReadBlock(chunk)) > 0) 
                    {
                        contents.Write(chunk, 0, count);
                    }

                    headers = contents.ToText();

                    // The stored URL is used only when no URL is configured now.
                    if (this.GetUrl().Length == 0) 
                    {
                        urlReader = new ContentReader(Path.Combine(RestartInfoDir, this.etag + ".url"));
                        contents.Clear();
                        while ((count = urlReader.ReadBlock(chunk)) > 0) 
                        {
                            contents.Write(chunk, 0, count);
                        }

                        SetUrl(contents.ToText());
                    }
                }
                catch (Exception e) 
                {
                    throw new EdiException(303, EdiException.Describe(e));
                }
                finally 
                {
                    try 
                    {
                        if (headersReader != null) 
                        {
                            headersReader.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }

                    try 
                    {
                        if (urlReader != null) 
                        {
                            urlReader.Close();
                        }
                    }
                    catch (IOException) 
                    {
                    }
                }
            }

            // The quoted etag is put first, both for the HEAD request and for the final POST
            // headers.
            headers = CmsEncoder.FormatHeader("Etag", "\"" + this.etag + "\"") + headers;
            SetOtherHeaders(headers);
            bool transferBody = GetTransferBody();
            // The HEAD request must not carry a body. The caller's transfer-body setting is
            // restored afterwards, even if the request fails.
            SetTransferBody(false);

            try 
            {
                SendHead(this.GetUrl());
            }
            finally 
            {
                SetTransferBody(transferBody);
            }

            ObjectList responseHeaders = new ObjectList();
            MimeHeaderUtil.ParseHeaders(responseHeaders, GetResponseHeaders());
            long offset = ((long)(0L));
            // The Content-Length in the HEAD response is taken as the number of body bytes the
            // server already holds. It becomes the resume offset, with negative values treated as
            // 0.
            string contentLength = CmsEncoder.GetHeaderValue(responseHeaders, "Content-Length");

            if (contentLength != null && !contentLength.Equals("")) 
            {
                offset = ByteConverter.ParseLong(contentLength);
            }

            if (offset < ((long)(0L))) 
            {
                offset = ((long)(0L));
            }

            NativeStream body = null;

            try 
            {
                FileHelper bodyFile = new FileHelper(Path.Combine(RestartInfoDir, this.etag + ".body"));
                long totalLength = bodyFile.GetLength();
                long lastByte = totalLength - 1;

                // The offset is clamped into the file. For total 1000 and a reported 400, the
                // range is "bytes 400-999/1000" and 400 bytes are skipped. A reported 1000 or more
                // gives "bytes 999-999/1000". An empty body gives "bytes 0-0/0".
                if (offset >= totalLength) 
                {
                    offset = lastByte;
                }

                if (totalLength == ((long)(0L))) 
                {
                    offset = ((long)(0L));
                    lastByte = ((long)(0L));
                }

                body = new ContentReader(bodyFile);
                headers = CmsEncoder.FormatHeader("Content-Range", "bytes " + offset + "-" + lastByte + "/" + totalLength) + headers;

                if (offset > ((long)(0L))) 
                {

                    body.Skip(offset);
                }

                // OutgoingHeaders is replaced by the range, etag and stored headers, because
                // SendStream passes OutgoingHeaders to the HTTP client.
                OutgoingHeaders = headers;

                if (this.IsLogEnabled(LogOptionRequest)) 
                {
                    if (logHeadersSeparately) 
                    {
                        MessageLog.WriteText(".headers", OutgoingHeaders);
                    }

                    body = new LoggingStream(body, MessageLog, ".req", logHeadersSeparately ? null : OutgoingHeaders, true);
                }

                SendStream(body);
            }
            catch (EdiException e) 
            {
                throw e;
            }
            catch (Exception e) 
            {
                throw new EdiException(303, EdiException.Describe(e));
            }
            finally 
            {
                try 
                {
                    body.Close();
                }
                catch (Exception) 
                {
                }
            }

            string result = this.etag;
            return result;
        }

        /// <summary>
        /// Posts the prepared stream, builds ReceivedMdn from the reply and verifies it
        /// synchronously. Any failure, or a PendingError from the client, is logged, written to
        /// InSitu files if the request was not yet recorded, and thrown once at the end. The data
        /// stream and any temp file are always released.
        /// </summary>
        private void SendStream(NativeStream data) 
        {
            bool sent = false;
            EdiException error;

            // The outgoing copy is kept only for InSitu tests; the incoming buffer is reset on
            // every send.
            if (CurrentInSituTest != null) 
            {
                this.OutgoingBodyBuffer = new ArrayComparer();
            }

            this.IncomingBodyBuffer = new ArrayComparer();
            error = null;

            try 
            {
                // When the client cannot stream the post, the body is buffered first so its length
                // is known; this may create tempFile.
                if (this.IsStreamingPost()) 
                {
                    this.SetPostStream(data);
                } 
                else 
                {
                    data = BufferStream(data);
                    this.SetPostStream(data);
                }

                SetOtherHeaders(OutgoingHeaders);
                this.Post(this.GetUrl());

                // For a restart send, the body comes from a stored file and ContentMic was set by
                // SaveAsyncState. The engine is therefore consulted only for ordinary sends or for
                // CEM messages, which use BuildMessage even when RestartInfoDir is set.
                if (ContentMic == null && (RestartInfoDir.Length == 0 || cemMode == 1 || cemMode == 2)) 
                {
                    ContentMic = this.CryptoEngine.GetEncodedMessage();
                }

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    MessageLog.WriteText(".log", "\r\nTransmission was successful.\r\n");
                }

                if (CurrentInSituTest != null) 
                {
                    sent = true;
                    this.WriteInSituFile("", CurrentInSituTest.Request.Status, false);

                    if (CurrentInSituTest.Request.UploadFile != null) 
                    {
                        this.WriteInSituFile("", (InSituItem)CurrentInSituTest.Request.UploadFile, false);
                    }
                }

                // The whole reply is treated as the MDN. VerifyMdn(false) then decides whether a
                // receipt was due and checks it.
                ReceivedMdn = new MimeMessage(GetResponseHeaders(), GetResponseBody(), false);
                VerifyMdn(false);

                if (this.IsLogEnabled(LogOptionStatus)) 
                {
                    if (!MdnTo.Equals("") && AsyncMdnUrl.Equals("")) 
                    {
                        if (MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1) 
                        {
                            MessageLog.WriteText(".log", "The MDN was signed and was successfully verified.");
                        } 
                        else 
                        {
                            MessageLog.WriteText(".log", "The MDN was successfully verified.");
                        }
                    } 
                    else if (!AsyncMdnUrl.Equals("")) 
                    {
                        MessageLog.WriteText(".log", "Verification of receipt is pending an asynchronous MDN.");
                    }
                }
            }
            catch (Exception e) 
            {
                error = new EdiException(e);
            }
            finally 
            {
                // The post stream is detached before the data is closed so the client does not
                // keep a closed stream.
                this.SetPostStream(null);

                if (data != null) 
                {
                    try 
                    {
                        data.Close();
                        data = null;
                    }
                    catch (IOException) 
                    {
                    }
                }

                if (tempFile != null) 
                {
                    try 
                    {
                        tempFile.Delete();
                        tempFile = null;
                    }
                    catch (Exception) 
                    {
                    }
                }

                // An error the client recorded during the post takes precedence over one caught
                // here.
                if (PendingError != null) 
                {
                    error = PendingError;
                }

                if (error != null) 
                {
                    string errorText = error.GetText();
                    DebugLog = DebugLog + "[AS2Sender] ERROR: " + errorText + "\r\n";

                    if (this.IsLogEnabled(LogOptionStatus)) 
                    {
                        MessageLog.WriteText(".log", "\r\n\r\nFAILURE: " + errorText);
                    }

                    if (this.IsLogEnabled(LogOptionErrors)) 
                    {
                        MessageLog.WriteText(".err", "FAILURE: " + errorText);
                    }

                    // Upload and result files are written with the error only when the request
                    // status was not already recorded. This avoids writing the request files
                    // twice.
                    if (CurrentInSituTest != null && !sent) 
                    {
                        if (CurrentInSituTest.Request.Uploads != null) 
                        {
                            for (int i = 0; i < CurrentInSituTest.Request.Uploads.Count; i++) 
                            {
                                InSituFile upload = (InSituFile)CurrentInSituTest.Request.Uploads[ i];
                                this.WriteInSituFile(errorText, (InSituItem)upload, false);
                            }
                        }

                        if (CurrentInSituTest.Request.UploadFile != null) 
                        {
                            this.WriteInSituFile(errorText, (InSituItem)CurrentInSituTest.Request.UploadFile, false);
                        }

                        this.WriteInSituFile(errorText, CurrentInSituTest.ResultItem, false);
                        DebugLog = DebugLog + "[AS2Sender, InSitu] Results of moving file: " + CurrentInSituInfo.MoveTestFiles(CurrentInSituTest);
                    }
                }

                if (error != null) 
                {
                    throw error;
                }
            }
        }

        /// <summary>
        /// Flushes and copies the buffered bytes into a readable stream; IO failures become 751.
        /// </summary>
        public NativeStream ToInputStream(MemoryOutputStream output) 
        {
            try 
            {
                output.Flush();
                return new ByteStream(output.ToArray());
            }
            catch (IOException e) 
            {
                throw new EdiException(e, 751, "Error reading stream.");
            }
        }

        /// <summary>
        /// Decompresses a response body when the content encoding names gzip or deflate. It returns
        /// false without touching output when there is no data, no encoding or another encoding.
        /// For gzip, the header is stepped over field by field before the raw deflate data is
        /// inflated; for deflate, inflation starts at byte 0.
        /// </summary>
        public static bool DecompressGzip(byte[] data, string encoding, MemoryOutputStream output) 
        {
            if (data == null || data.Length <= 0 || ByteConverter.IsNullOrEmpty(encoding)) 
            {
                return false;
            }

            encoding = encoding.ToLower(CultureInfo.InvariantCulture);

            if (!(encoding.Contains("gzip") || encoding.Contains("deflate"))) 
            {
                return false;
            }

            int position = 0;

            if (encoding.Contains("gzip")) 
            {
                byte[] header = data;

                // The body must start with the gzip id pair and compression method 8 (deflate);
                // anything else is rejected as 102.
                if (!(header[ position++] == 31 && header[ position++] == 139 && header[ position++] == 8)) 
                {
                    throw new EdiException(102, "The GZIP header is invalid.");
                }

                int flags = header[ position++];

                if ((flags & 208) != 0) 
                {
                    throw new EdiException(102, "The GZIP header is invalid.");
                }

                // Skips the fixed header fields after the flags: four bytes of modification time,
                // then the extra-flags byte and the OS byte.
                position += 4;
                position++;
                position++;

                // With the extra-field flag set, the next two bytes give the extra field's length,
                // low byte first, and that many bytes are skipped.
                if ((flags & 4) != 0) 
                {
                    int value = header[ position++];

                    if (value == -1) 
                    {
                        throw new EdiException(102, "The GZIP header is invalid.");
                    }

                    byte low = (byte)(value & 255);
                    value = header[ position++];

                    if (value == -1) 
                    {
                        throw new EdiException(102, "The GZIP header is invalid.");
                    }

                    byte high = (byte)(value & 255);
                    // For example, the bytes 0x05 0x00 give a length of 5, so five bytes are
                    // skipped.
                    int extraLength = low + (high << 8);
                    for (int i = 0; i < extraLength; i++) 
                    {
                        position++;
                    }
                }

                // With the name flag set, bytes are consumed through the terminating zero, or to
                // the end of the data.
                if ((flags & 8) != 0) 
                {
                    do 
                    {
                    } while (position < header.Length && header[ position++] != 0);
                }

                if ((flags & 16) != 0) 
                {
                    do 
                    {
                    } while (position < header.Length && header[ position++] != 0);
                }

                // With the header-CRC flag set, the two CRC bytes are skipped unchecked.
                if ((flags & 2) != 0) 
                {
                    position++;
                    position++;
                }
            }

            Inflater inflater = new Inflater();
            byte[] buffer = new byte[65536];
            // Inflation starts at the first byte after the header. Output is written in 64 KiB
            // chunks until the inflater reports no remaining input.
            inflater.SetInput(data, position, data.Length - position);
            do 
            {
                int count = inflater.Inflate(buffer, 0, buffer.Length);
                output.Write(buffer, 0, count);
            } while (inflater.GetRemaining() > 0);
            return true;
        }

        public void SetCurrentInSituTest(InSituTest test) 
        {
            CurrentInSituTest = test;
        }

        public void SetCurrentInSituInfo(InSituInfo info) 
        {
            CurrentInSituInfo = info;
        }

        /// <summary>
        /// Writes one InSitu result file into the status directory. Its name is the item name, plus
        /// "_send" when the message went to itself, plus ".uld" for files, ".sts" for responses, or
        /// "_P.sts" / "_N.sts" for request status with empty or non-empty status. For example, item
        /// T1 with equal AS2 names and an empty status gives "T1_send_P.sts". Nothing is written
        /// when no content is found.
        /// </summary>
        protected void WriteInSituFile(string status, InSituItem item, bool isResponse) 
        {
            string path = CurrentInSituInfo.GetStatusDirectory();

            // Status-only items are written only to report a non-empty status.
            if (item.Kind == InSituItemKind.StatusOnly && status.Equals("")) 
            {
                return;
            }

            path += item.Name;

            if (As2From.Equals(this.As2To) && !As2From.Equals("")) 
            {
                path += "_send";
            }

            if (item is InSituFile) 
            {
                path += ".uld";
            } 
            else if (isResponse) 
            {
                path += ".sts";
            } 
            else 
            {
                path += status.Equals("") ? "_P.sts" : "_N.sts";
            }

            byte[] content;

            // Outgoing upload content comes from the captured raw body, the payload file at the
            // item's index when several payloads exist, the payload bytes, or the payload file, in
            // that order.
            if (item is InSituFile && !isResponse) 
            {
                if (((InSituFile)item).FileKind == InSituItemKind.Raw) 
                {
                    content = OutgoingBodyBuffer.ToArray();
                }
                else if (CurrentInSituTest.PayloadFiles.Count > 1) 
                {
                    try 
                    {
                        InSituFile upload = (InSituFile)item;
                        // Upload indexes are 1-based, so index 1 reads PayloadFiles[0]. A read
                        // failure leaves content null and skips the file.
                        int index = upload.Index - 1;
                        string fileName = (string)CurrentInSituTest.PayloadFiles[ index];
                        FileStream stream = new FileStream(Path.Combine(InSituPayloadDir, fileName), FileMode.Open, FileAccess.Read);
                        content = new byte[stream.Length];
                        stream.Read(content, 0, (int)stream.Length);
                        stream.Close();
                    }
                    catch 
                    {
                        content = null;
                    }
                }
                else if (Payload.GetData() != null && Payload.GetData().Length > 0) 
                {
                    content = Payload.GetData();
                }
                else if (Payload.GetFilePath() != null) 
                {
                    FileStream stream = new FileStream(Payload.GetFilePath(), FileMode.Open, FileAccess.Read);
                    content = new byte[stream.Length];
                    stream.Read(content, 0, (int)stream.Length);
                    stream.Close();
                }
                else 
                {
                    content = null;
                }
            } 
            else if (item is InSituFile && isResponse && !verifyingReceipt) 
            {
                // For a synchronous reply, raw items take the captured HTTP body; other items take
                // the MDN's machine-readable text.
                if (((InSituFile)item).FileKind == InSituItemKind.Raw) 
                {
                    content = IncomingBodyBuffer.ToArray();
                } 
                else 
                {
                    content = ByteConverter.ToUtf8Bytes(ReceivedMdn.GetPlainText());
                }
            } 
            else if (item is InSituFile && isResponse && verifyingReceipt) 
            {
                // For a receipt that arrived later there is no HTTP reply buffer, so the MDN's own
                // body is written, preceded by its header text for raw items.
                ArrayComparer combined = new ArrayComparer();

                if (((InSituFile)item).FileKind == InSituItemKind.Raw) 
                {
                    combined.Append(ByteConverter.ToUtf8Bytes(ReceivedMdn.GetContentTypeHeader() + "\r\n"));
                }

                combined.Append(ReceivedMdn.GetBody());
                content = combined.ToArray();
            } 
            else 
            {
                // Items that are not InSitu files get the status text itself, UTF-8 encoded; it is
                // empty on success.
                content = ByteConverter.ToUtf8Bytes(status);
            }

            if (content != null) 
            {
                // FileMode.Create replaces any earlier file of the same name.
                FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                stream.Write(content, 0, content.Length);
                stream.Close();
            }
        }

        /// <summary>
        /// Log categories. IsLogEnabled tests them as substrings of the lowercased logOptions, and
        /// "all" enables each of them.
        /// </summary>
        protected internal static string LogOptionAll = "all";
        protected internal static string LogOptionStatus = "status";
        protected internal static string LogOptionErrors = "errors";
        protected internal static string LogOptionRequest = "request";
        protected internal static string LogOptionPayload = "payload";
        protected internal static string LogOptionMdn = "mdn";
        protected internal static string LogOptionEtag = "etag";
    }
}
