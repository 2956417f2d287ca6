/*
 * Runs one CMS operation at a time over input and output that come from caller streams, a file
 * path or a byte array. The operations are encrypt, sign, sign-and-encrypt, decrypt, verify,
 * decrypt-and-verify, unwrap and inspect. Callers set fields through the setters or through
 * ApplyConfigurationValue, then call a public operation method. RunOperation records the operation
 * code and PrepareStreams opens the streams and a per-run log file. The matching Do method then
 * configures an SmimeEncoder, CmsDecoder or CmsUnwrapper from the stored fields, and CloseStreams
 * captures in-memory output and releases the streams this instance opened. The streams, the log
 * path and activeDecoder are instance fields that each run overwrites, and errors and log events
 * go to the owning CmsBase when there is one.
 */
namespace Archiving
{
    /// <summary>
    /// Every setting is a plain field read at the moment an operation runs, so changing a setter
    /// between runs affects only the next run.
    /// </summary>
    internal sealed class CmsProcessor
        : AuthenticatorBase, ICryptoSettings, IConfigurable
    {
        private string inputFilePath;
        private byte[] inputBytes;
        private string outputFilePath;
        private byte[] outputBytes;
        /// <summary>
        /// The stream the current run reads. PrepareStreams sets it, and DetectMimeHeaders replaces
        /// it with a ProbeStream wrapper.
        /// </summary>
        private NativeStream inputStream;
        private NativeStream outputStream;
        /// <summary>
        /// When true, CloseStreams also closes a caller-supplied input stream, which it otherwise
        /// leaves open.
        /// </summary>
        private bool closeInputStreamAfterProcess;
        private bool closeOutputStreamAfterProcess;
        /// <summary>
        /// ApplyEncoding sets this from messageFormat; PEM sets true, DER sets false, and SMIME
        /// leaves whatever value it already had, which starts as true.
        /// </summary>
        private bool useBase64 = true;
        /// <summary>
        /// True only for streams PrepareStreams created itself. Owned streams are closed after
        /// every run; override streams are not marked as owned.
        /// </summary>
        private bool ownsInputStream = false;
        private bool ownsOutputStream = false;
        /// <summary>
        /// Prefix mode: when on and prefixBytes is non-empty, PrepareStreams reads prefixBytes as
        /// the input and keeps the real input aside in detachedStream.
        /// </summary>
        private bool usesPrefixBytes = false;
        private bool generateSignatureTimestamp = true;
        private bool includeCertificates = false;
        private bool streamingMode = false;
        private bool requireOaep = false;
        private bool requirePss = false;
        private bool detachedContent = false;
        private bool compressBeforeSign = false;
        private bool wrapDigestInfo = true;
        private bool includeHeaders = true;
        /// <summary>
        /// Checked by PrepareStreams before an output file is opened. ResetState sets it to true.
        /// </summary>
        private bool overwrite = true;
        private bool useRandomFilling = true;
        private bool useTransferEncoding = false;
        private bool includeInternalHeaders = true;
        private bool useAlgorithmOids = false;
        private ObjectList recipients = new ObjectList();
        private ObjectList certificates = new ObjectList();
        private ObjectList outputCertificates = new ObjectList();
        private KeyMaterial counterSigner = null;
        private string digestAlgorithm = "sha256";
        private string mgf1HashAlgorithm = "";
        private string oaepParameters = "";
        private string contentTypeOid = "1.2.840.113549.1.7.1";
        private string signatureTimestamp = "";
        private string encryptionAlgorithm = "";
        private string signerKeyHash = "";
        private string cspName = "";
        private string recipientCert = "";
        private string recipientCertFile = "";
        private string inputMessageHeaders = "";
        private string internalHeaders = "";
        private string outputMessageHeaders = "";
        private string inputContentType = "";
        private string inputContentTransferEncoding = "";
        private string logFileName = "";
        private string logDirectory = "";
        private string logFilePath = "";
        /// <summary>
        /// 0 = SMIME, 1 = PEM, 2 = DER, as mapped by SetMessageFormat. The initializer says PEM,
        /// but the constructor calls ResetState, which sets 0.
        /// </summary>
        private int messageFormat = 1;
        /// <summary>
        /// Accepts 0, 1 or 2. DoSign and DoSignAndEncrypt turn it into chain and sender-certificate
        /// flags, and any other value leaves the encoder's own defaults.
        /// </summary>
        private int signerMode = 1;
        /// <summary>
        /// Code of the run in progress, which BuildInternalHeaders switches on. RunOperation sets
        /// it back to 0 only after a run completes without an exception.
        /// </summary>
        private int currentOperation = 0;
        private int signerInfoType = 0;
        private int recipientInfoType = 0;
        private int logLevel = 1;
        private byte[] prefixBytes = AuthenticatorBase.EmptyBytes;
        /// <summary>
        /// Caller-supplied streams. When set, PrepareStreams uses them in place of the file path or
        /// byte array and does not take ownership of them.
        /// </summary>
        private NativeStream inputStreamOverride = null;
        private NativeStream outputStreamOverride = null;
        /// <summary>
        /// Receives errors and log events. It stays null when the constructor's owner argument is
        /// not a CmsBase, and those events are then dropped.
        /// </summary>
        private CmsBase owner = null;
        /// <summary>
        /// The real input set aside in prefix mode. It goes to the verify decoder and is closed by
        /// CloseStreams.
        /// </summary>
        private NativeStream detachedStream = null;
        /// <summary>
        /// Non-null only while DoVerify's decoder is processing, so that AddCertificate can push
        /// new certificates into that live decoder.
        /// </summary>
        private CmsDecoder activeDecoder = null;

        public CmsProcessor(object owner, object context)
            : base(context)
        {
            // Any owner that is not a CmsBase is ignored, leaving owner null.
            if (owner is CmsBase)
            {
                this.owner = (CmsBase)owner;
            }

            // ResetState sets the working defaults, so a new instance starts with the reset values
            // (for example SMIME format and the FIPS-dependent cipher), not the field
            // initializers.
            this.ResetState();
        }

        /// <summary>
        /// Handles one named setting. A get returns the current value as text, and a set stores the
        /// value and returns an empty string. Booleans are rendered through string.Concat, so they
        /// read "True" or "False". Names not matched here are passed to the base class.
        /// </summary>
        protected internal override string ApplyConfigurationValue(ConfigItem item)
        {
            string result;

            if (item.NameEquals("GenerateSignatureTimestamp"))
            {
                // Timestamp generation is reachable only while the internal security API is
                // active; otherwise both get and set throw 10204.
                if (base.UsesInternalSecurityApi() != true)
                {
                    throw new EdiException(10204, "Generating timestamps is not configurable when using the Crypto API.");
                }
                if (item.IsGet())
                {
                    result = string.Concat(generateSignatureTimestamp);
                }
                else
                {
                    generateSignatureTimestamp = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("CloseInputStreamAfterProcess"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(closeInputStreamAfterProcess);
                }
                else
                {
                    closeInputStreamAfterProcess = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("CloseOutputStreamAfterProcess"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(closeOutputStreamAfterProcess);
                }
                else
                {
                    closeOutputStreamAfterProcess = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("CompressBeforeSign"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(this.compressBeforeSign);
                }
                else
                {
                    this.compressBeforeSign = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("ContentTypeOID"))
            {
                if (item.IsGet())
                {
                    result = contentTypeOid;
                }
                else
                {
                    contentTypeOid = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("IncludeHeaders"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(this.includeHeaders);
                }
                else
                {
                    this.includeHeaders = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("IncludeInternalHeaders"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(includeInternalHeaders);
                }
                else
                {
                    includeInternalHeaders = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("InputContentType"))
            {
                if (item.IsGet())
                {
                    // A get maps a null field to an empty string, so callers always receive a
                    // string.
                    if (inputContentType == null)
                    {
                        result = "";
                    }
                    else
                    {
                        result = inputContentType;
                    }
                }
                else
                {
                    inputContentType = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("InputContentTransferEncoding"))
            {
                if (item.IsGet())
                {
                    if (inputContentTransferEncoding == null)
                    {
                        result = "";
                    }
                    else
                    {
                        result = inputContentTransferEncoding;
                    }
                }
                else
                {
                    inputContentTransferEncoding = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("InputMessageHeaders"))
            {
                if (item.IsGet())
                {
                    result = inputMessageHeaders;
                }
                else
                {
                    inputMessageHeaders = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("LogDirectory"))
            {
                if (item.IsGet())
                {
                    result = logDirectory;
                }
                else
                {
                    logDirectory = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("LogFileName"))
            {
                if (item.IsGet())
                {
                    result = logFileName;
                }
                else
                {
                    logFileName = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("LogLevel"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(logLevel);
                }
                else
                {
                    logLevel = item.GetIntValue();
                    result = "";
                }
            }
            else if (item.NameEquals("OutputMessageHeaders"))
            {
                if (item.IsGet())
                {
                    result = outputMessageHeaders;
                }
                else
                {
                    outputMessageHeaders = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("OAEPRSAHashAlgorithm"))
            {
                // Despite the OAEP name, this setting reads and writes digestAlgorithm, the value
                // DoEncrypt and DoSignAndEncrypt pass to SetHashAlgorithm.
                if (item.IsGet())
                {
                    result = this.GetDigestAlgorithm() ?? "";
                }
                else
                {
                    this.SetDigestAlgorithm(item.GetStringValue());
                    result = "";
                }
            }
            else if (item.NameEquals("OAEPMGF1HashAlgorithm"))
            {
                // Stored in mgf1HashAlgorithm, which the encode paths pass to
                // SetAlgorithmParameters.
                if (item.IsGet())
                {
                    result = this.GetMgf1HashAlgorithm() ?? "";
                }
                else
                {
                    this.SetMgf1HashAlgorithm(item.GetStringValue());
                    result = "";
                }
            }
            else if (item.NameEquals("OAEPParams"))
            {
                // Stored in oaepParameters, which the encode paths pass to SetKeyAgreementInfo.
                if (item.IsGet())
                {
                    result = GetOaepParameters() ?? "";
                }
                else
                {
                    this.SetOaepParameters(item.GetStringValue());
                    result = "";
                }
            }
            else if (item.NameEquals("RecipientCert"))
            {
                if (item.IsGet())
                {
                    result = recipientCert;
                }
                else
                {
                    recipientCert = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("RecipientCertFile"))
            {
                if (item.IsGet())
                {
                    result = recipientCertFile;
                }
                else
                {
                    recipientCertFile = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("RecipientInfoType"))
            {
                // The value is stored as given, with no range check, and is passed to
                // SetRecipientVersion when encrypting.
                if (item.IsGet())
                {
                    result = string.Concat(recipientInfoType);
                }
                else
                {
                    recipientInfoType = item.GetIntValue();
                    result = "";
                }
            }
            else if (item.NameEquals("RequireOAEP"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(requireOaep);
                }
                else
                {
                    requireOaep = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("RequirePSS"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(requirePss);
                }
                else
                {
                    requirePss = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("SignatureTimeStamp"))
            {
                if (item.IsGet())
                {
                    result = this.signatureTimestamp;
                }
                else
                {
                    this.signatureTimestamp = item.GetStringValue();
                    result = "";
                }
            }
            else if (item.NameEquals("SignerInfoType"))
            {
                // Passed to SetSignerVersion only in DoSign; DoSignAndEncrypt does not use it.
                if (item.IsGet())
                {
                    result = string.Concat(signerInfoType);
                }
                else
                {
                    signerInfoType = item.GetIntValue();
                    result = "";
                }
            }
            else if (item.NameEquals("UseAlgorithmOIDs"))
            {
                // Read only by DoUnwrap, which hands it to CmsUnwrapper.
                if (item.IsGet())
                {
                    result = string.Concat(useAlgorithmOids);
                }
                else
                {
                    useAlgorithmOids = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("UseRandomFilling"))
            {
                // Passed to the decoder in decrypt and decrypt-and-verify runs.
                if (item.IsGet())
                {
                    result = string.Concat(useRandomFilling);
                }
                else
                {
                    useRandomFilling = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("WrapDigestInfo"))
            {
                // Passed to the encoder's SetReuseSignerCerts in both sign paths.
                if (item.IsGet())
                {
                    result = string.Concat(wrapDigestInfo);
                }
                else
                {
                    wrapDigestInfo = item.GetBoolValue();
                    result = "";
                }
            }
            else if (item.NameEquals("UseFIPSCompliantAPI"))
            {
                if (item.IsGet())
                {
                    result = base.ApplyConfigurationValue(item);
                }
                else
                {
                    // The base class is called only when the requested FIPS mode differs from the
                    // current one, so setting the current value does nothing.
                    if (AuthenticatorBase.FipsMode != item.GetBoolValue())
                    {
                        base.ApplyConfigurationValue(item);
                        // After FIPS mode is switched on, a 3DES setting moves to AESCBC256 unless
                        // IntegerConverter.IsAllowed(2) is true. Switching FIPS off never changes
                        // the algorithm back.
                        if (AuthenticatorBase.FipsMode && encryptionAlgorithm.Equals("3DES") && !IntegerConverter.IsAllowed(2))
                        {
                            encryptionAlgorithm = "AESCBC256";
                        }
                    }
                    result = "";
                }
            }
            else if (item.NameEquals("UseCryptoAPI"))
            {
                if (item.IsGet())
                {
                    // UseCryptoAPI is the inverse view of UseInternalSecurityAPI: "True" here
                    // means the internal API is off.
                    result = string.Concat(!base.UsesInternalSecurityApi());
                }
                else
                {
                    this.SetUseInternalSecurityApi(!item.GetBoolValue());
                    result = "";
                }
            }
            else if (item.NameEquals("CSP"))
            {
                // The CSP name applies only when the internal API is off. With the internal API
                // on, both get and set throw 10204.
                if (base.UsesInternalSecurityApi() == true)
                {
                    throw new EdiException(10204, "Getting the CSP is not available when not using the Crypto API.");
                }
                if (item.IsGet())
                {
                    result = this.GetCspName();
                }
                else
                {
                    this.SetCspName(item.GetValue());
                    result = "";
                }
            }
            else if (item.NameEquals("UseInternalSecurityAPI"))
            {
                if (item.IsGet())
                {
                    result = string.Concat(base.UsesInternalSecurityApi());
                }
                else
                {
                    this.SetUseInternalSecurityApi(item.GetBoolValue());
                    result = "";
                }
            }
            else
            {
                // Unknown names go to the base class, which returns the result for settings it
                // owns.
                result = base.ApplyConfigurationValue(item);
            }

            return result;
        }

        /// <summary>
        /// Takes effect on the next operation, because PrepareStreams reads this field at the start
        /// of each run. The stream is closed afterwards only if CloseInputStreamAfterProcess is
        /// true.
        /// </summary>
        public void SetInputStream(NativeStream stream)
        {
            inputStreamOverride = stream;
        }

        /// <summary>
        /// The stream is closed after a run only if CloseOutputStreamAfterProcess is true, and
        /// outputBytes is not filled from it.
        /// </summary>
        public void SetOutputStream(NativeStream stream)
        {
            outputStreamOverride = stream;
        }

        /// <summary>
        /// Adds a store-loaded key to recipients. Sign paths use that list as their signers, and
        /// decrypt paths give only its first entry to the decoder as the private key.
        /// </summary>
        public void AddRecipient(int storeType, string store, string password, string subject)
        {
            KeyMaterial key;

            key = new KeyMaterial(storeType, store, password, subject);

            recipients.Add(key);
        }

        /// <summary>
        /// Adds an encoded certificate to certificates, the recipient list that encryption uses.
        /// </summary>
        public void AddCertificate(byte[] encoded)
        {
            KeyMaterial key;

            key = new KeyMaterial(encoded);

            certificates.Add(key);

            // While a verify is processing, the updated list is also pushed into the live decoder
            // so that a certificate added mid-verification reaches it.
            if (activeDecoder != null)
            {
                activeDecoder.SetCertificates(certificates);
            }
        }

        /// <summary>
        /// Each public operation passes its code to RunOperation: 1 encrypt, 2 sign, 3
        /// sign-and-encrypt, 4 decrypt, 5 verify, 6 decrypt-and-verify, 7 unwrap, 8 inspect, 0
        /// reset.
        /// </summary>
        public void Encrypt()
        {
            this.RunOperation(1);
        }

        public void Sign()
        {
            this.RunOperation(2);
        }

        public void EncryptAndSign()
        {
            this.RunOperation(3);
        }

        public void Decrypt()
        {
            this.RunOperation(4);
        }

        public void DecryptAndVerify()
        {
            this.RunOperation(6);
        }

        public void Verify()
        {
            this.RunOperation(5);
        }

        /// <summary>
        /// Code 0 opens no streams and only restores the defaults through ResetState.
        /// </summary>
        public void Reset()
        {
            this.RunOperation(0);
        }

        public void Unwrap()
        {
            this.RunOperation(7);
        }

        public void Inspect()
        {
            this.RunOperation(8);
        }

        public void SetUsesPrefixBytes(bool value)
        {
            usesPrefixBytes = value;
        }

        public bool GetUsesPrefixBytes()
        {
            bool value;

            value = usesPrefixBytes;

            return value;
        }

        /// <summary>
        /// Used only when usesPrefixBytes is also true and this array is non-empty. In that case
        /// these bytes become the operation's input and the real input is kept in detachedStream.
        /// </summary>
        public void SetPrefixBytes(byte[] value)
        {
            prefixBytes = value;
        }

        public byte[] GetPrefixBytes()
        {
            byte[] value;

            value = prefixBytes;

            return value;
        }

        public void SetEncryptionAlgorithm(string value)
        {
            encryptionAlgorithm = value;
        }

        public string GetEncryptionAlgorithm()
        {
            string value;

            value = encryptionAlgorithm;

            return value;
        }

        public ObjectList GetRecipients()
        {
            ObjectList value;

            value = recipients;

            return value;
        }

        public ObjectList GetCertificates()
        {
            ObjectList value;

            value = certificates;

            return value;
        }

        /// <summary>
        /// Filled with the signer certificates the decoder found in verify, decrypt-and-verify and
        /// inspect runs. ResetState does not clear this list, and verify runs hand its current
        /// contents to the decoder before replacing it.
        /// </summary>
        public ObjectList GetOutputCertificates()
        {
            ObjectList value;

            value = outputCertificates;

            return value;
        }

        public void SetSignerKeyHash(string value)
        {
            // The value is uppercased with the invariant culture before it is normalized and
            // resolved, so "sha256" and "SHA256" give the same stored name. A null argument throws
            // NullReferenceException from ToUpper.
            signerKeyHash = AlgorithmNames.ResolveDigestName(ByteConverter.NormalizeName(value.ToUpper(System.Globalization.CultureInfo.InvariantCulture)));
        }

        public string GetSignerKeyHash()
        {
            string value;

            value = signerKeyHash;

            return value;
        }

        protected internal string GetCspName()
        {
            string value;

            value = cspName;

            return value;
        }

        protected internal void SetCspName(string value)
        {
            cspName = value;
        }

        public bool GetStreamingMode()
        {
            bool value;

            value = streamingMode;

            return value;
        }

        public void SetStreamingMode(bool value)
        {
            streamingMode = value;
        }

        public bool GetIncludeCertificates()
        {
            bool value;

            value = includeCertificates;

            return value;
        }

        public void SetIncludeCertificates(bool value)
        {
            includeCertificates = value;
        }

        public void SetDigestAlgorithm(string value)
        {
            digestAlgorithm = value;
        }

        public string GetDigestAlgorithm()
        {
            string value;

            value = digestAlgorithm;

            return value;
        }

        public void SetMgf1HashAlgorithm(string value)
        {
            mgf1HashAlgorithm = value;
        }

        public string GetMgf1HashAlgorithm()
        {
            string value;

            value = mgf1HashAlgorithm;

            return value;
        }

        public void SetOaepParameters(string value)
        {
            oaepParameters = value;
        }

        public string GetOaepParameters()
        {
            string value;

            value = oaepParameters;

            return value;
        }

        public void SetDetachedContent(bool value)
        {
            detachedContent = value;
        }

        public bool GetDetachedContent()
        {
            bool value;

            value = detachedContent;

            return value;
        }

        public void SetSignerMode(int value)
        {
            signerMode = value;
        }

        public int GetSignerMode()
        {
            int value;

            value = signerMode;

            return value;
        }

        public void SetMessageFormat(string format)
        {
            // Input is trimmed and compared case-insensitively, so " pem " selects code 1. Any
            // other text throws 10220 and keeps the previous format, and a null argument throws
            // NullReferenceException from Trim.
            format = format.Trim();

            if (ByteConverter.EqualsIgnoreCase(format, "SMIME"))
            {
                messageFormat = 0;
            }
            else if (ByteConverter.EqualsIgnoreCase(format, "PEM"))
            {
                messageFormat = 1;
            }
            else if (ByteConverter.EqualsIgnoreCase(format, "DER"))
            {
                messageFormat = 2;
            }
            else
            {
                throw new EdiException(10220, "invalid format,  it should be in the format of 'SMIME', 'PEM' or 'DER' ");
            }
        }

        public string GetMessageFormat()
        {
            // Maps codes back to names. The empty-string branch covers codes outside 0 to 2, which
            // neither SetMessageFormat nor ResetState produces.
            string format = null;

            if (messageFormat == 0)
            {
                format = "SMIME";
            }
            else if (messageFormat == 1)
            {
                format = "PEM";
            }
            else if (messageFormat == 2)
            {
                format = "DER";
            }
            else
            {
                format = "";
            }

            return format;
        }

        public override void ReportError(int code, string message)
        {
            // Errors raised by this class and by the encoders and decoders it logs for reach
            // callers only through the owner's FireError.
            if (owner != null)
            {
                owner.FireError(code, message);
            }
        }

        public void ForwardTextLog(string first, string second, string third, string fourth)
        {
            if (owner != null)
            {
                owner.FireTextLog(first, second, third, fourth);
            }
        }

        public void ForwardBinaryLog(string first, string second, string third, byte[] data)
        {
            if (owner != null)
            {
                owner.FireBinaryLog(first, second, third, data);
            }
        }

        public int GetLogLevel()
        {
            int value;

            value = logLevel;

            return value;
        }

        /// <summary>
        /// A message passes when its level is at most logLevel; with logLevel 1, a level 1 message
        /// is sent and a level 2 message is dropped. A passing message goes to the owner's FireLog
        /// and, when logDirectory is set, to the .log file.
        /// </summary>
        public void LogMessage(int level, string message, string category)
        {
            if ((logLevel >= level) && (owner != null))
            {
                owner.FireLog(level, message, category);
            }

            if ((logLevel >= level) && !ByteConverter.IsNullOrEmpty(logDirectory))
            {
                byte[] data;

                // Each file entry is one UTF-8 line of the form "[timestamp] [level] [category]
                // message" ending in CRLF.
                data = ByteConverter.ToUtf8Bytes(TextBuffer.Format("[%s] [%d] [%s] %s\r\n", new object[] { DateFormatter.GetTimestamp(), level, category, message }));

                // The file is logFilePath plus ".log", where logFilePath is the base path
                // CreateLogFile chose at the start of the run.
                this.AppendToLogFile(".log", data, 0, data.Length);
            }
        }

        /// <summary>
        /// Writes raw bytes to a side file next to the log: an extension such as ".dat" gives
        /// logFilePath + ".dat". Nothing is written when logDirectory is empty.
        /// </summary>
        public void WriteLogData(string extension, byte[] data, int offset, int count)
        {
            this.AppendToLogFile(extension, data, offset, count);
        }

        public void WriteLogSegment(string extension, byte[] data, int offset, int count)
        {
            this.WriteLogData(extension, data, offset, count);
        }

        public bool CanWriteLogs()
        {
            // Always true; whether anything is written still depends on logDirectory.
            bool value = true;

            return value;
        }

        /// <summary>
        /// The writer is opened for each call and closed in finally, so no file handle stays open
        /// between log writes. A write failure is reported through ReportError with code 304
        /// instead of being thrown, and errors while closing are ignored.
        /// </summary>
        private void AppendToLogFile(string extension, byte[] data, int offset, int count)
        {
            EdiWriter writer;

            // Logging to files is off whenever logDirectory is empty.
            if (ByteConverter.IsNullOrEmpty(logDirectory))
            {
                return;
            }

            writer = null;

            try
            {
                writer = new EdiWriter(logFilePath + extension, true);

                writer.WriteRange(data, offset, count);

                writer.FlushStream();
            }
            catch (System.Exception ex)
            {
                string message;

                message = "Unable to write log file " + logFilePath + ": " + EdiException.GetMessage(ex);

                this.ReportError(304, message);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        writer.CloseStream();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a fresh base path for this run's log and creates the .log file. PrepareStreams
        /// calls it, so each operation gets its own file, and it does nothing when logDirectory is
        /// empty.
        /// </summary>
        private void CreateLogFile()
        {
            if (ByteConverter.IsNullOrEmpty(logDirectory))
            {
                return;
            }

            string directory;

            directory = "";

            try
            {
                // The directory is resolved to an absolute path and given a trailing separator, so
                // that a file name can be appended directly.
                directory = new FileHelper(logDirectory).GetAbsolutePath();

                if (!directory.EndsWith(string.Concat(FileHelper.GetSeparator()), System.StringComparison.Ordinal))
                {
                    directory = string.Concat(directory, FileHelper.GetSeparator());
                }

                FileHelper folder;

                folder = new FileHelper(directory);

                folder.CreateDirectories();
            }
            catch (System.Exception ex)
            {
                string message;

                message = "Cannot create log directory \"" + directory + "\": " + EdiException.GetMessage(ex);

                // A directory failure is thrown as 306, which ends the run before any processing.
                throw new EdiException(306, message);
            }

            FileHelper file;
            string basePath, pattern, error;

            basePath = logFileName;

            pattern = "yyyy-MM-dd-HH-mm-ss-fff";

            if (ByteConverter.IsNullOrEmpty(basePath))
            {
                // Without a configured name, the current time formatted with the pattern becomes
                // the name.
                basePath = DateFormatter.FormatNow(pattern);
            }

            basePath = directory + basePath;

            // The lock on SharedContext makes the exists-then-create check atomic against other
            // code locking that object, so two processors sharing it do not pick the same name.
            lock (SharedContext)
            {
                file = new FileHelper(basePath + ".log");

                try
                {
                    // If base.log already exists or cannot be created, the suffixes -2 through
                    // -2000 are tried in order. With logFileName "run" and run.log present,
                    // run-2.log is created and logFilePath becomes the directory plus "run-2".
                    if (file.Exists() || !file.TryCreate())
                    {
                        int index;
                        bool found;

                        found = false;

                        for (index = 2; index <= 2000; index++)
                        {
                            file = new FileHelper(string.Concat(basePath, "-", index, ".log"));

                            if (!file.Exists() && file.TryCreate())
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            error = "Cannot create log file in directory \"" + directory + "\": access denied or too many duplicate logs detected.";

                            throw new EdiException(306, error);
                        }

                        // index still holds the winning suffix here, because the loop broke before
                        // incrementing it.
                        basePath = string.Concat(basePath, "-", index);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // IO errors from the existence check or the creation become 306 with the
                    // underlying message.
                    error = "Cannot create log file in directory \"" + directory + "\": " + EdiException.GetMessage(ex);

                    throw new EdiException(306, error);
                }
            }

            // The path is stored without an extension; AppendToLogFile adds ".log" or another
            // caller-given extension.
            logFilePath = basePath;
        }

        public void SetInputFilePath(string value)
        {
            inputFilePath = value;
        }

        public string GetInputFilePath()
        {
            string value;

            value = inputFilePath;

            return value;
        }

        public void SetInputBytes(byte[] value)
        {
            inputBytes = value;
        }

        public byte[] GetInputBytes()
        {
            byte[] value;

            value = inputBytes;

            return value;
        }

        public void SetOutputFilePath(string value)
        {
            outputFilePath = value;
        }

        public string GetOutputFilePath()
        {
            string value;

            value = outputFilePath;

            return value;
        }

        public byte[] GetOutputBytes()
        {
            byte[] value;

            value = outputBytes;

            return value;
        }

        /// <summary>
        /// Restores the defaults for the input and output data, both key lists and the common
        /// settings. Log settings, logLevel, outputCertificates, the stream overrides, the digest
        /// and OAEP settings and the other flags not listed here keep their values.
        /// </summary>
        public void ResetState()
        {
            currentOperation = 0;
            usesPrefixBytes = false;
            prefixBytes = AuthenticatorBase.EmptyBytes;
            inputBytes = AuthenticatorBase.EmptyBytes;
            outputBytes = AuthenticatorBase.EmptyBytes;
            certificates.Clear();
            recipients.Clear();
            // Switches back to the internal security API, without which the encode and decrypt
            // paths return early and do no work.
            SetUseInternalSecurityApi(true);
            // The default cipher depends on FIPS mode at the moment of reset.
            this.SetEncryptionAlgorithm(AuthenticatorBase.FipsMode ? "AESCBC256" : "3DES");
            this.SetSignerKeyHash("SHA256");
            inputFilePath = "";
            outputFilePath = "";
            internalHeaders = "";
            closeOutputStreamAfterProcess = false;
            closeInputStreamAfterProcess = false;
            useRandomFilling = true;
            overwrite = true;
            messageFormat = 0;
            detachedStream = null;
        }

        /// <summary>
        /// Stores the code, opens streams for every code except reset, and dispatches to the
        /// matching Do method. On success it then closes the streams and clears the code. Only
        /// EdiException goes through the cleanup handler below.
        /// </summary>
        private void RunOperation(int operation)
        {
            currentOperation = operation;

            if (operation != 0)
            {
                // PrepareStreams runs before the try, so its errors (10289, a missing file,
                // log-file 306) are not handled by the catch below.
                PrepareStreams();
            }

            try
            {
                switch (operation)
                {
                    case 0:
                        this.ResetState();
                        // return skips CloseStreams, which is correct because no streams were
                        // opened for code 0.
                        return;
                    case 1:
                        DoEncrypt();
                        break;
                    case 2:
                        this.DoSign();
                        break;
                    case 3:
                        this.DoSignAndEncrypt();
                        break;
                    case 4:
                        this.DoDecrypt();
                        break;
                    case 5:
                        this.DoVerify();
                        break;
                    case 6:
                        this.DoDecryptAndVerify();
                        break;
                    case 7:
                        DoUnwrap();
                        break;
                    case 8:
                        DoInspect();
                        break;
                }
            }
            catch (EdiException)
            {
                // With the internal API active, only streams this instance opened are closed,
                // outputBytes is not captured, and the original exception is rethrown.
                if (!UsesExternalApi())
                {
                    try
                    {
                        if (ownsInputStream)
                        {
                            inputStream.CloseStream();
                            inputStream = null;
                        }

                        if (ownsOutputStream)
                        {
                            outputStream.CloseStream();
                            outputStream = null;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    throw;
                }

                // With the external API, the normal CloseStreams path runs. Any EdiException it
                // raises is dropped so that the original error is the one rethrown.
                try
                {
                    CloseStreams();
                }
                catch (EdiException)
                {
                }

                throw;
            }

            // On success, CloseStreams copies any in-memory output into outputBytes before
            // closing.
            CloseStreams();

            currentOperation = 0;
        }

        private void ApplyEncoding()
        {
            // Only PEM and DER set the flag; SMIME keeps the previous value.
            if (messageFormat == 1)
            {
                this.useBase64 = true;
            }
            else if (messageFormat == 2)
            {
                this.useBase64 = false;
            }
        }

        /// <summary>
        /// Copies the encoder's output to the target and frames it according to format. The headers
        /// are first stored in outputMessageHeaders.
        /// </summary>
        private void WriteOutput(NativeStream source, NativeStream target, int format, string headers)
        {
            byte[] buffer;
            int count;

            outputMessageHeaders = headers;

            this.LogMessage(1, "Using format: " + this.GetMessageFormat(), "INFO");

            // For SMIME with includeHeaders on, the headers are written ahead of the body and the
            // field is cleared, so the caller finds them in one place only. For SMIME without
            // includeHeaders, they stay in outputMessageHeaders.
            if (this.includeHeaders && format == 0)
            {
                target.WriteBytes(ByteConverter.ToAsciiBytes(headers));

                outputMessageHeaders = "";
            }
            else if (format == 1)
            {
                // PEM output is wrapped in BEGIN CMS and END CMS lines; DER is copied without
                // framing.
                target.WriteBytes(ByteConverter.ToAsciiBytes("-----BEGIN CMS-----\r\n"));
            }

            buffer = new byte[65536];

            // Copies in 64 KiB chunks until ReadBytes returns zero or a negative count.
            while ((count = source.ReadBytes(buffer)) > 0)
            {
                target.WriteRange(buffer, 0, count);
            }

            if (format == 1)
            {
                target.WriteBytes(ByteConverter.ToAsciiBytes("\r\n-----END CMS-----\r\n"));
            }
        }

        /// <summary>
        /// Encrypts inputStream for the certificates list. With the external API it returns after
        /// ApplyEncoding and writes nothing. ValidateRecipients throws 10199 unless at least one
        /// certificate has encoded bytes.
        /// </summary>
        private void DoEncrypt()
        {
            ApplyEncoding();

            if (UsesExternalApi())
            {
                return;
            }

            this.ValidateRecipients(certificates);

            // Must run before BuildStream, because internalHeaders is read in that call's
            // arguments.
            BuildInternalHeaders();

            SmimeEncoder encoder;

            encoder = new SmimeEncoder(SharedContext);

            encoder.SetContentEncryptionAlgorithm(encryptionAlgorithm);
            encoder.SetRecipients(certificates);
            encoder.SetOaepPadding(includeCertificates);
            encoder.SetHashAlgorithm(this.GetDigestAlgorithm());
            encoder.SetAlgorithmParameters(this.GetMgf1HashAlgorithm());
            encoder.SetKeyAgreementInfo(GetOaepParameters());
            encoder.SetLogger(this);
            encoder.SetRecipientVersion(recipientInfoType);
            NativeStream encoded;
            // The second and fourth flags are true and false here, false and true in DoSign, and
            // true and true in DoSignAndEncrypt. internalHeaders is passed only when
            // includeInternalHeaders is on.
            encoded = encoder.BuildStream(inputStream, true, detachedContent, false, includeInternalHeaders ? internalHeaders : "", this.useBase64, 0);
            try
            {
                this.WriteOutput(encoded, outputStream, messageFormat, encoder.GetHeaders());
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(10220, "Unable to encrypt stream(" + EdiException.Describe(ex, true) + ").");
            }
        }

        /// <summary>
        /// Signs inputStream with the keys in recipients, which serves as the signer list, so that
        /// list is the one validated. Like DoEncrypt, it writes nothing when the external API is
        /// selected.
        /// </summary>
        private void DoSign()
        {
            ApplyEncoding();

            if (UsesExternalApi())
            {
                return;
            }

            this.ValidateRecipients(recipients);

            BuildInternalHeaders();

            SmimeEncoder encoder;

            encoder = new SmimeEncoder(SharedContext);

            encoder.SetIncludeSigningTime(!this.useBase64);
            encoder.SetSignerVersion(signerInfoType);
            encoder.SetSigners(recipients);
            encoder.SetCounterSigner(counterSigner);
            encoder.SetDetached(usesPrefixBytes);
            encoder.SetIncludeCertificates(generateSignatureTimestamp);
            encoder.SetDigestName(signerKeyHash);
            encoder.SetContentType(contentTypeOid);
            encoder.SetContentInfoMode(messageFormat);

            // signerMode 0 includes neither chain nor sender certificate, 1 includes the chain
            // only, and 2 includes both. Other values make neither call.
            if (signerMode == 0)
            {
                encoder.SetIncludeChain(false);
                encoder.SetIncludeSenderCert(false);
            }
            else if (signerMode == 1)
            {
                encoder.SetIncludeChain(true);
                encoder.SetIncludeSenderCert(false);
            }
            else if (signerMode == 2)
            {
                encoder.SetIncludeChain(true);
                encoder.SetIncludeSenderCert(true);
            }

            encoder.SetReuseSignerCerts(wrapDigestInfo);
            encoder.SetCounterSign(streamingMode);
            encoder.SetOaepPadding(includeCertificates);
            encoder.SetTransferEncoding(useTransferEncoding);
            encoder.SetCompressAfterSign(this.compressBeforeSign);
            encoder.SetLogger(this);
            NativeStream encoded;
            encoded = encoder.BuildStream(inputStream, false, detachedContent, true, includeInternalHeaders ? internalHeaders : "", this.useBase64, 0);
            try
            {
                this.WriteOutput(encoded, outputStream, messageFormat, encoder.GetHeaders());
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(10220, "Unable to sign stream(" + EdiException.Describe(ex, true) + ").");
            }
        }

        /// <summary>
        /// Combines DoSign's signer settings with DoEncrypt's recipient settings on a single
        /// encoder. Only the certificates list is validated here.
        /// </summary>
        private void DoSignAndEncrypt()
        {
            ApplyEncoding();

            if (UsesExternalApi())
            {
                return;
            }

            this.ValidateRecipients(certificates);

            BuildInternalHeaders();

            SmimeEncoder encoder;

            encoder = new SmimeEncoder(SharedContext);

            encoder.SetIncludeSigningTime(!this.useBase64);
            encoder.SetSigners(recipients);
            encoder.SetCounterSigner(counterSigner);
            encoder.SetDetached(usesPrefixBytes);
            encoder.SetContentEncryptionAlgorithm(encryptionAlgorithm);
            encoder.SetIncludeCertificates(generateSignatureTimestamp);
            encoder.SetDigestName(signerKeyHash);
            encoder.SetContentType(contentTypeOid);
            encoder.SetContentInfoMode(messageFormat);

            if (signerMode == 0)
            {
                encoder.SetIncludeChain(false);
                encoder.SetIncludeSenderCert(false);
            }
            else if (signerMode == 1)
            {
                encoder.SetIncludeChain(true);
                encoder.SetIncludeSenderCert(false);
            }
            else if (signerMode == 2)
            {
                encoder.SetIncludeChain(true);
                encoder.SetIncludeSenderCert(true);
            }

            encoder.SetRecipients(certificates);
            encoder.SetOaepPadding(includeCertificates);
            encoder.SetHashAlgorithm(this.GetDigestAlgorithm());
            encoder.SetAlgorithmParameters(this.GetMgf1HashAlgorithm());
            encoder.SetKeyAgreementInfo(GetOaepParameters());
            encoder.SetReuseSignerCerts(wrapDigestInfo);
            encoder.SetCounterSign(streamingMode);
            encoder.SetTransferEncoding(useTransferEncoding);
            encoder.SetCompressAfterSign(this.compressBeforeSign);
            encoder.SetLogger(this);
            encoder.SetRecipientVersion(recipientInfoType);
            NativeStream encoded;
            encoded = encoder.BuildStream(inputStream, true, detachedContent, true, includeInternalHeaders ? internalHeaders : "", this.useBase64, 0);
            try
            {
                this.WriteOutput(encoded, outputStream, messageFormat, encoder.GetHeaders());
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(10220, "Unable to encrypt stream (" + EdiException.Describe(ex, true) + ").");
            }
        }

        /// <summary>
        /// Decrypts inputStream with the first key in recipients, and the decoder writes the
        /// plaintext to outputStream. Headers start as inputMessageHeaders and are replaced by the
        /// stream's own header block when one is detected; reading that block consumes it, so the
        /// decoder starts at the body.
        /// </summary>
        private void DoDecrypt()
        {
            string headers;

            headers = inputMessageHeaders;

            if (DetectMimeHeaders())
            {
                headers = ReadNormalizedText(inputStream);
            }

            // Unlike the encode paths, the key list is checked before the external-API return, so
            // a missing key throws 10199 even when the external API is selected.
            this.ValidateRecipients(recipients);

            if (UsesExternalApi())
            {
                return;
            }

            CmsDecoder decoder;

            decoder = new CmsDecoder((ICryptoSettings)this, SharedContext, outputStream);

            decoder.SetUseRandomFilling(useRandomFilling);
            decoder.SetDecrypt(true);
            decoder.SetRequireOaep(requireOaep);
            decoder.SetRequirePss(requirePss);
            // Only the first entry is passed; ValidateRecipients above guarantees that at least
            // one entry exists.
            decoder.SetRecipientKey((KeyMaterial)recipients[0]);
            decoder.SetRecipientCert(recipientCert);
            decoder.SetRecipientCertFile(recipientCertFile);
            decoder.SetLogger(this);
            decoder.Process(headers, inputStream);
            // The algorithm found in the message overwrites encryptionAlgorithm, so a later
            // Encrypt on this instance uses it unless it is reset or set again.
            this.SetEncryptionAlgorithm(decoder.GetEncryptionAlgorithm());

            // The decoder reports decryption failure through a flag, which is turned into 10192
            // after Process returns.
            if (decoder.HasDecryptionFailed())
            {
                throw new EdiException(10192, "Unable to decrypt message.");
            }
        }

        /// <summary>
        /// Verifies a signed message and writes its content to outputStream. The decoder sits in
        /// activeDecoder during processing, and the finally block clears it whether or not
        /// verification succeeds.
        /// </summary>
        private void DoVerify()
        {
            string headers;

            headers = "";

            if (DetectMimeHeaders())
            {
                headers = ReadNormalizedText(inputStream);
            }

            if (UsesExternalApi())
            {
                return;
            }

            try
            {
                activeDecoder = new CmsDecoder((ICryptoSettings)this, SharedContext, outputStream);

                activeDecoder.SetVerify(true);
                activeDecoder.SetRequireOaep(requireOaep);
                activeDecoder.SetRequirePss(requirePss);
                // The current outputCertificates are handed in and are then replaced below by the
                // signer certificates the decoder found.
                activeDecoder.SetCertificates(outputCertificates);
                // detachedStream holds the real content in prefix mode and is null otherwise.
                activeDecoder.SetDetachedStream(detachedStream);
                activeDecoder.SetLogger(this);
                activeDecoder.SetDetachedContent(detachedContent);
                activeDecoder.Process(headers, inputStream);
                outputMessageHeaders = activeDecoder.GetOutputHeaders();
                // The timestamp and headers read from the message overwrite the configured values,
                // so later gets of SignatureTimeStamp and OutputMessageHeaders return them.
                this.signatureTimestamp = activeDecoder.GetSignatureTimestamp();
                outputCertificates = activeDecoder.GetSignerCertificates();
            }
            catch (System.Exception ex)
            {
                // Every failure becomes an EdiException with the message prefixed: code 10201 is
                // kept, and any other code or exception type becomes 10196.
                if (ex is EdiException)
                {
                    int code;

                    if ((code = ((EdiException)ex).GetCode()) != 10201)
                    {
                        code = 10196;
                    }

                    throw new EdiException(code, "Unable to verify signature: " + EdiException.GetMessage(ex));
                }

                throw new EdiException(10196, "Unable to verify signature: " + EdiException.GetMessage(ex));
            }
            finally
            {
                activeDecoder = null;
            }
        }

        /// <summary>
        /// Decrypts and verifies in a single decoder pass. Headers start empty here, not from
        /// inputMessageHeaders as in DoDecrypt, and the key list is checked only after the
        /// external-API return.
        /// </summary>
        private void DoDecryptAndVerify()
        {
            string headers;

            headers = "";

            if (DetectMimeHeaders())
            {
                headers = ReadNormalizedText(inputStream);
            }

            if (UsesExternalApi())
            {
                return;
            }

            this.ValidateRecipients(recipients);

            CmsDecoder decoder;

            decoder = new CmsDecoder((ICryptoSettings)this, SharedContext, outputStream);

            decoder.SetUseRandomFilling(useRandomFilling);
            decoder.SetDecrypt(true);
            decoder.SetVerify(true);
            decoder.SetRequireOaep(requireOaep);
            decoder.SetRequirePss(requirePss);
            decoder.SetRecipientKey((KeyMaterial)recipients[0]);
            decoder.SetRecipientCert(recipientCert);
            decoder.SetRecipientCertFile(recipientCertFile);
            decoder.SetCertificates(outputCertificates);
            decoder.SetLogger(this);
            decoder.SetDetachedContent(detachedContent);
            decoder.Process(headers, inputStream);
            this.SetEncryptionAlgorithm(decoder.GetEncryptionAlgorithm());
            // Signer certificates replace outputCertificates before the failure flag is checked,
            // so they are updated even when 10192 follows.
            outputCertificates = decoder.GetSignerCertificates();

            if (decoder.HasDecryptionFailed())
            {
                throw new EdiException(10192, "Unable to decrypt message.");
            }
        }

        /// <summary>
        /// Hands the message to a CmsUnwrapper constructed with this instance. This path has no
        /// external-API check and no key validation.
        /// </summary>
        private void DoUnwrap()
        {
            string headers;

            headers = "";

            if (DetectMimeHeaders())
            {
                headers = ReadNormalizedText(inputStream);
            }

            CmsUnwrapper unwrapper;

            unwrapper = new CmsUnwrapper(this);

            unwrapper.SetUseAlgorithmOids(useAlgorithmOids);
            unwrapper.Unwrap(headers, inputStream);
        }

        /// <summary>
        /// Runs the decoder in inspect-only verify mode to collect the signer certificates into
        /// outputCertificates. It has no external-API check and no key validation.
        /// </summary>
        private void DoInspect()
        {
            string headers;

            headers = inputMessageHeaders;

            if (DetectMimeHeaders())
            {
                headers = ReadNormalizedText(inputStream);
            }

            CmsDecoder decoder;

            decoder = new CmsDecoder((ICryptoSettings)this, SharedContext, outputStream);

            decoder.SetVerify(true);
            decoder.SetLogger(this);
            decoder.SetDetachedContent(detachedContent);
            decoder.SetInspectOnly(true);
            decoder.Process(headers, inputStream);

            outputCertificates = decoder.GetSignerCertificates();
        }

        /// <summary>
        /// True whenever the base class reports that the internal security API is off.
        /// </summary>
        private bool UsesExternalApi()
        {
            bool result;

            if (base.UsesInternalSecurityApi() != true)
            {
                result = true;

                return result;
            }

            result = false;

            return result;
        }

        /// <summary>
        /// Resolves the input and output for a run. Input comes from the override if set, else the
        /// input file, else inputBytes; output comes from the override, else the output file, else
        /// a memory buffer that CloseStreams copies out. Streams created here are marked as owned,
        /// and the run's log file is created last.
        /// </summary>
        protected internal void PrepareStreams()
        {
            // The check applies only when output goes to a file path. If overwrite is false and
            // the file exists, 10289 is thrown before anything is opened.
            if (outputStreamOverride == null && outputFilePath.Length > 0 && !overwrite && new FileHelper(outputFilePath).Exists())
            {
                throw new EdiException(10289, "OutputFile already exists and Overwrite is False.");
            }

            // Both flags are cleared so that they describe only this run's streams.
            ownsInputStream = ownsOutputStream = false;

            inputStream = inputStreamOverride;

            if (inputStream == null)
            {
                if (inputFilePath.Length > 0)
                {
                    try
                    {
                        inputStream = new BufferedReadStream(new ContentReader(inputFilePath));
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        // A missing input file becomes an EdiException that wraps the original
                        // exception.
                        throw new EdiException(ex);
                    }
                }
                else
                {
                    inputStream = new ByteStream(inputBytes);
                }

                // Prefix mode applies only to input this method creates, never to an input
                // override. The real input moves to detachedStream and prefixBytes becomes what
                // the operation reads.
                if (usesPrefixBytes && prefixBytes.Length > 0)
                {
                    detachedStream = inputStream;

                    inputStream = new ByteStream(prefixBytes);
                }

                ownsInputStream = true;
            }

            outputStream = outputStreamOverride;

            if (outputStream == null)
            {
                if (outputFilePath.Length > 0)
                {
                    try
                    {
                        outputStream = new BufferedWriteStream(new EdiWriter(outputFilePath));
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new EdiException(ex);
                    }
                }
                else
                {
                    // CloseStreams copies the buffer into outputBytes after the run.
                    outputStream = new MemoryOutputStream();
                }

                ownsOutputStream = true;
            }

            this.CreateLogFile();
        }

        /// <summary>
        /// Releases the run's streams. Order matters: outputBytes is copied from the memory buffer
        /// before the output stream is closed. Caller streams are closed only when their
        /// AfterProcess flag is set, and IO errors become EdiException code 0.
        /// </summary>
        protected internal void CloseStreams()
        {
            try
            {
                if (ownsInputStream || closeInputStreamAfterProcess)
                {
                    inputStream.CloseStream();
                    inputStream = null;
                }

                if (ownsOutputStream)
                {
                    if (outputStream is MemoryOutputStream)
                    {
                        outputBytes = ((MemoryOutputStream)outputStream).ToArray();
                    }
                }

                // The detached input is closed whenever it is present; PrepareStreams only creates
                // it from an input stream it opened itself.
                if (detachedStream != null)
                {
                    detachedStream.CloseStream();
                    detachedStream = null;
                }

                if (ownsOutputStream || closeOutputStreamAfterProcess)
                {
                    outputStream.CloseStream();
                    outputStream = null;
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(0, "Error writing data (" + EdiException.Describe(ex, true) + ").");
            }
        }

        /// <summary>
        /// Counts the entries whose encoded form is non-empty. An empty list, or a list where no
        /// entry has encoded bytes, throws 10199.
        /// </summary>
        protected internal void ValidateRecipients(ObjectList keys)
        {
            int usable;
            int index;

            usable = 0;

            for (index = 0; index < keys.Count; index++)
            {
                if (((KeyMaterial)keys[index]).GetEncoded().Length > 0)
                {
                    usable++;
                }
            }

            if (usable == 0)
            {
                throw new EdiException(10199, "An encryption certificate was not specified.");
            }
        }

        /// <summary>
        /// Checks whether inputStream begins with a MIME header block. It wraps the stream in a
        /// ProbeStream, reads one buffer of up to 4096 bytes, looks for HeaderTerminator and asks
        /// CmsDecoder.IsMimeHeader about the bytes before it. A header block whose terminator is
        /// not inside that first read is reported as not found.
        /// </summary>
        private bool DetectMimeHeaders()
        {
            bool found;

            try
            {
                ProbeStream probe;
                byte[] buffer;
                int count;

                found = false;

                probe = new ProbeStream(inputStream);

                buffer = new byte[4096];

                if ((count = probe.ReadBytes(buffer)) > 0)
                {
                    ArrayComparer data;
                    int end;

                    data = new ArrayComparer(buffer, 0, count);

                    if ((end = data.IndexOf(AuthenticatorBase.HeaderTerminator)) >= 0)
                    {
                        if (CmsDecoder.IsMimeHeader(data.Slice(0, end), true))
                        {
                            found = true;
                        }
                    }

                    // All bytes read are pushed back, so later readers see the stream from its
                    // start.
                    probe.PushBack(data.ToArray());
                }

                // inputStream is replaced even when nothing was found, because the bytes just read
                // now live only in the probe's pushback.
                inputStream = probe;

                return found;
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(0, "Error reading data:" + EdiException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Reads the header block byte by byte up to the first blank line, parses it with
        /// MimeHeaderUtil and returns the re-formatted header text. The stream is left positioned
        /// at the first body byte.
        /// </summary>
        public static string ReadNormalizedText(NativeStream stream)
        {
            string text;

            try
            {
                ArrayComparer buffer;
                int value;

                buffer = new ArrayComparer();

                for (value = 0; (value = stream.ReadNextByte()) > -1; )
                {
                    buffer.Append((byte)value);

                    // After an LF, a following LF or CR LF ends the block. For "A: 1\r\n\r\nbody",
                    // the first 10 is followed by 13 and then 10, so reading stops just before
                    // "body".
                    if (value == 10)
                    {
                        value = stream.ReadNextByte();

                        buffer.Append((byte)value);

                        if (value == 13)
                        {
                            value = stream.ReadNextByte();

                            buffer.Append((byte)value);

                            if (value == 10)
                            {
                                break;
                            }
                        }
                        else if (value == 10)
                        {
                            break;
                        }
                    }
                }

                ObjectList headers;

                headers = new ObjectList();

                // Parsing and re-formatting normalizes the raw header bytes into the header text
                // the decoders receive.
                MimeHeaderUtil.ParseHeaders(headers, buffer.GetContent());

                text = MimeHeaderUtil.FormatHeaders(headers);
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(0, "Error reading data:" + EdiException.GetMessage(ex));
            }

            return text;
        }

        /// <summary>
        /// Computes internalHeaders, the header text the encode paths pass to BuildStream, for
        /// SMIME runs only. It first clears useTransferEncoding, then returns early for PEM, DER,
        /// or SMIME with includeInternalHeaders off. When no header is added, internalHeaders keeps
        /// its previous value.
        /// </summary>
        private void BuildInternalHeaders()
        {
            useTransferEncoding = false;

            if ((messageFormat == 0) && (!includeInternalHeaders))
            {
                return;
            }

            if ((messageFormat == 1) || (messageFormat == 2))
            {
                return;
            }

            ObjectList headers;

            headers = new ObjectList();

            switch (currentOperation)
            {
                case 1:
                    {
                        // For encryption without caller headers, a text/plain ISO-8859-1 type with
                        // 8bit encoding is used; when caller headers are present, nothing is
                        // added.
                        if (inputMessageHeaders.Length == 0)
                        {
                            headers.Add(new AttachmentItem("Content-Type", "text/plain; charset=\"iso-8859-1\""));
                            headers.Add(new AttachmentItem("Content-Transfer-Encoding", "8bit"));
                        }

                        break;
                    }
                case 2:
                case 3:
                    {
                        string[] contentHeaders;

                        contentHeaders = null;

                        // File content headers are read only in prefix mode with file input and no
                        // stream override. contentHeaders[0] is used as Content-Type and
                        // contentHeaders[1] as Content-Transfer-Encoding.
                        if (usesPrefixBytes && inputStreamOverride == null && !ByteConverter.IsNullOrEmpty(inputFilePath))
                        {
                            contentHeaders = MimePart.GetContentHeaders(inputFilePath);
                        }

                        // In prefix mode, transfer encoding is turned on unless all three are
                        // absent: file headers, InputContentTransferEncoding, and a
                        // Content-Transfer-Encoding in inputMessageHeaders. With
                        // InputContentTransferEncoding "base64" it is on; with all three absent it
                        // stays off.
                        if (usesPrefixBytes && !(contentHeaders == null && ByteConverter.IsNullOrEmpty(inputContentTransferEncoding) && !inputMessageHeaders.Contains("Content-Transfer-Encoding")))
                        {
                            useTransferEncoding = true;
                        }

                        if (ByteConverter.IsNullOrEmpty(inputMessageHeaders))
                        {
                            // With no caller headers, the file's headers are used when present;
                            // otherwise text/plain ISO-8859-1 with 7bit encoding.
                            headers.Add(new AttachmentItem("Content-Type", contentHeaders == null ? "text/plain; charset=\"iso-8859-1\"" : contentHeaders[0]));
                            headers.Add(new AttachmentItem("Content-Transfer-Encoding", contentHeaders == null ? "7bit" : contentHeaders[1]));
                        }
                        else
                        {
                            // string.Contains is ordinal and case-sensitive, so only this exact
                            // spelling counts as already present in the caller's headers.
                            if (!inputMessageHeaders.Contains("Content-Transfer-Encoding"))
                            {
                                headers.Add(new AttachmentItem("Content-Transfer-Encoding", contentHeaders == null ? "8bit" : contentHeaders[1]));
                            }

                            // Content-Type is added to the caller's headers only when the file
                            // supplied one and the caller's headers lack it.
                            if ((contentHeaders != null) && (!inputMessageHeaders.Contains("Content-Type")))
                            {
                                headers.Add(new AttachmentItem("Content-Type", contentHeaders[0]));
                            }
                        }
                        break;
                    }
            }

            if (headers.Count > 0)
            {
                // The collected headers are formatted into the text the next BuildStream call
                // receives.
                internalHeaders = MimeHeaderUtil.FormatHeaders(headers);
            }
        }
    }
}
