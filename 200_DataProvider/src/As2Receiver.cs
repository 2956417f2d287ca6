/*
 * Receives one inbound AS2 HTTP post, decodes it and builds the MDN receipt that answers it.
 * Settings come in through ApplyConfigSetting and the getter and setter pairs. The caller then
 * supplies headers and body (SetRequestHeaders, SetRequestBody or a RequestFile) and calls
 * ProcessMdnRequest, which runs ReceiveMessage and then SendMdn. ReceiveMessage reads the headers
 * in EnsureRequestPresent, optionally spools a resumable upload or checks for duplicates, then
 * sends secured content to DecodeSecureMessage or plain content to ReadPlainPayload, splits
 * multipart/related payloads and stores attachments. Failures are recorded as bits in
 * processingErrors: errorProcessingFlags decide which bits may be recorded without throwing, and
 * BuildDisposition and BuildMdnText turn the bits not masked by errorReportingFlags into the MDN
 * wording.
 */
namespace DataProvider {
  using System;
  using System.IO;
  using System.Text;
  using System.Security.Cryptography.X509Certificates;

  /// <summary>
  /// All per-message state lives in instance fields, so one instance handles one message at a time,
  /// and ResetState or the resets at the top of ReceiveMessage must run before it is reused. The
  /// instance passes itself to the decoder and part streams it creates, so their callbacks come
  /// back into the notification methods below.
  /// </summary>
  internal class As2Receiver : ComponentBase, IWriteLog, IChunkSink, IEdiSettings, IHttpSource, LogSinkBase {
    /// <summary>
    /// Writes per-message files told apart by extension (.log, .err, .req, .headers, .dat). Its
    /// active directory is also what GetReceivedFileName returns, and CheckDuplicateMessage keeps
    /// its marker files there unless DetectDuplicatesFolder is set.
    /// </summary>
    protected internal FileLogger logger = null;
    private bool requireSign = false;
    private bool requireEncrypt = false;
    private bool requireOaep = false;
    private bool requirePss = false;
    private bool useStatusCodeOnly = false;
    private bool decodeQuotedPrintable = true;
    private string decodeTempDirectory = "";
    private string encryptionAlgorithm = "";
    private string encryptionPaddingScheme = "";
    private string workDirectory = "";
    private string logNotes = "";
    /// <summary>
    /// Held without angle brackets; FormatMdnMessageId adds them. Null tells BuildAs2Headers to
    /// generate an id from the incoming AS2-From.
    /// </summary>
    private string mdnMessageId = null;
    private string requiredAs2To = "";
    private string restartLogDirectory = "";
    /// <summary>
    /// Replaced step by step as the request is wrapped: a file reader when RequestFile is used,
    /// then a TeeStream for request logging and a ForwardingStream for InSitu logging. Code that
    /// reads the body must always read through the current value.
    /// </summary>
    protected internal StreamWrapper requestStream = null;
    protected internal StreamWrapper responseStream = null;
    protected internal bool logEnabled = false;
    private bool asyncMdnClientAuth = false;
    private string user = "";
    private string password = "";
    private int authScheme = 0;
    protected internal bool useHttpHeaders = true;
    protected internal bool assumeEncrypted = false;
    protected internal bool assumeSigned = false;
    protected internal string requestFile = "";
    /// <summary>
    /// Matched by substring in HasLogCategory. ApplyConfigSetting lowercases it, so category names
    /// must be compared in lower case.
    /// </summary>
    private string logOptions = LogAllOption;
    /// <summary>
    /// Read by GetMicAlgorithm: 2, 3, 5, 6, 7 and 8 force one algorithm, 4 forces none, while 1 and
    /// 9 are fallbacks used only when the sender asked for nothing parseable.
    /// </summary>
    public int mdnMicAlgorithm = 0;
    public int signatureProtocolType = 0;
    public int mdnSendingMode = 0;
    public int compressionType = 0;
    /// <summary>
    /// Expected to hold the MIC as base64 text in ASCII bytes, since BuildReceivedMicHeader
    /// base64-decodes it. It is filled by the decoder, by ReadPlainPayload, from a duplicate marker
    /// file or from the ReceivedFileHash setting.
    /// </summary>
    private byte[] receivedMic = null;
    private bool isMultipartRelated = false;
    private bool isCertExchange = false;
    public string as2Version = "1.2";
    public string as2From = "";
    public string as2To = "";
    public string incomingVersion = "";
    public string encodedMessageId = "";
    public string messageId = "";
    public string dispositionNotificationTo = "";
    public string receiptDeliveryOption = "";
    public string subject = "";
    public string signedReceiptProtocol = "";
    public string signedReceiptMicAlg = "";
    public string ediintFeatures = "";
    public string senderSignatureAlgorithm = "";
    public string senderSignatureScheme = "";
    protected internal MimeMessage mdnReceipt = null;
    /// <summary>
    /// Parallel lists of custom disposition-report fields: the name at index i goes with the value
    /// at index i. BuildDispositionReport puts them in place of its defaults and appends the ones
    /// it did not use.
    /// </summary>
    ItemList mdnHeaderNames = new ItemList();
    ItemList mdnHeaderValues = new ItemList();
    private string mdnWarning = "";
    private string reportingUa = "";
    private string mdnDisposition = "";
    /// <summary>
    /// A bit set here lets the matching processingErrors bit be recorded without throwing, so
    /// processing carries on; for example, with bit 32 set an unsupported MIC request is only
    /// noted.
    /// </summary>
    private int errorProcessingFlags = 0;
    /// <summary>
    /// Bits set here are removed from processingErrors before BuildMdnText and BuildDisposition
    /// read it, so the MDN does not report those conditions.
    /// </summary>
    private int errorReportingFlags = 0;
    /// <summary>
    /// Bit set of the failures found for the current message. The start value 32*8*8*8 = 16384 is a
    /// marker that BuildMdnText reports as no EDI data processed. ReceiveMessage clears it to 0
    /// once a request is present, and SetRequestBody and SetRequestHeaders restore the marker.
    /// </summary>
    private int processingErrors = 32 * 8 * 8 * 8;
    private bool processChunkedEncoding = false;
    private bool acceptAnySignerCert = false;
    private CertStoreSettings rolloverCertificate = null;
    private CertStoreSettings certificate = null;
    private CertStoreSettings secondaryCertificate = null;
    private CertStoreSettings signerCert = null;
    private CertStoreSettings secondarySignerCert = null;
    private CertStoreSettings receiptSigningCertificate = null;
    private CertStoreSettings receiptAlternateCertificate = null;
    private CertStoreSettings sslCert = null;
    private CertStoreSettings primaryCert = null;
    private CertStoreSettings alternatePrimaryCert = null;
    private int retryCount = 0;
    private int signerCertType = 0;
    private int certificateType = 0;
    private int sslAcceptServerCertType = 0;
    private bool acceptAnyServerCert = false;
    private bool signWithSecondary = false;
    private bool processMimeHeaders = true;
    private bool hashLogNames = false;
    private bool quoteEncodedMessageId = true;
    private bool detectDuplicates = false;
    private bool warnOnMdnFailure = false;
    private string duplicatesFolder = "";
    private string encryptionType = "";
    private string signatureType = "";
    private string fileName = "";
    private string payloadPath = "";
    /// <summary>
    /// Describes the main payload after decoding. When its trailer stream is set, the payload is
    /// written there instead of to a file, and several branches test GetTrailer() == null to choose
    /// file handling.
    /// </summary>
    private EdiMimePart payloadPart = new EdiMimePart();
    private CertificateExchangeDocument certExchangeDocument = new CertificateExchangeDocument();
    private string dataDirectory = null;
    private string contentType = "";
    private string smtpSubject = "Message Disposition Notification";
    private string smtpServer = "";
    private string smtpFrom = "";
    private string debugInfo = "";
    private string inSituMyId = "";
    private string inSituRequestDir = "";
    private string inSituLogDir = "";
    private string inSituStatusDir = "";
    private string inSituArchiveDir = "";
    private string inSituPayloadDir = "";
    protected internal ItemList requestHeaders = new ItemList();
    protected internal byte[] messageBody = ByteConstants.DefaultKey;
    private bool mdnSent = false;
    private bool useCryptoApi = false;
    /// <summary>
    /// An empty as2FromHeaderName turns off both reading the AS2 identity headers in ParseHeaders
    /// and writing them in BuildAs2Headers.
    /// </summary>
    protected internal string as2FromHeaderName = "AS2-From";
    protected internal string as2ToHeaderName = "AS2-To";
    protected internal string as2VersionHeaderName = "AS2-Version";
    protected internal string ediintFeaturesHeaderName = "EDIINT-Features";
    /// <summary>
    /// CA certificate paths used by IsTrustedSigner. The SignerCACert setting replaces the list, or
    /// adds to it when the value starts with '+'.
    /// </summary>
    private ItemList signerCaCerts = new ItemList();
    protected internal bool closeStreamAfterProcessing = true;
    protected internal bool bufferRequest = true;
    private ClearRequest mimeConfig = new ClearRequest();
    private DnsHttpTransportBase transport = null;
    private NodeWrapper mimeParser = null;
    private SecureMimeDecoder decoder = null;
    private bool normalizeMic = false;
    private bool logHeadersSeparately = false;
    private bool decodePayloadLog = false;
    /// <summary>
    /// Optional; every forward to the listener checks for null first, so a receiver without one
    /// runs silently.
    /// </summary>
    private IAs2ReceiverEvents eventListener = null;
    private string cemCertDir = "";
    /// <summary>
    /// Read only in CheckDuplicateFilename: 1 turns a filename problem into an MDN warning, 2
    /// rejects the message, and other values do nothing.
    /// </summary>
    private int invalidFilenameMdnAction = 0;
    private int requestType = 0;
    private string customData = "";
    private bool overwriteCemCerts = false;
    private int filenameSource = 0;
    private bool wrapDigestInfo = true;
    private bool usePss = false;
    private string alternateCharsetNames = "";
    private bool acceptAnyHashAlgorithm = false;
    private string requiredSignatureAlgorithms = "";
    private bool useResponseEnd = false;
    private bool usePrintWriter = true;
    private string lastInSituError = "";
    /// <summary>
    /// inSituDirectory is created only when InSitu-Request-Dir is configured, and whether it is
    /// non-null is what turns on InSitu handling in ReceiveMessage.
    /// </summary>
    protected InSituFile inSituFile = null;
    protected InSituDirectory inSituDirectory = null;

    /// <summary>
    /// Creates the logger, MIME parser and transport that ResetState later rebuilds. A listener
    /// that does not implement IAs2ReceiverEvents is ignored without error.
    /// </summary>
    public As2Receiver(Object listener, Object owner) : base(owner) {
      logger = new FileLogger(this);
      mimeParser = new NodeWrapper(owner);
      transport = CreateTransport(this, owner);
      if (listener is IAs2ReceiverEvents) eventListener = (IAs2ReceiverEvents)listener;
    }
    public virtual void SetEventListener(Object listener) {
      if (listener is IAs2ReceiverEvents) eventListener = (IAs2ReceiverEvents)listener;
    }
    /// <summary>
    /// Goes straight to the current transport. ResetState creates a new transport, so the key must
    /// be set again after a reset.
    /// </summary>
    public virtual void SetEngineKey(String key) {
      transport.SetEngineKey(key);
    }
    public virtual String GetReturnAddress() {
      String address = transport.GetReturnAddress();
      return address;
    }
    /// <summary>
    /// A null id gives "&lt;&gt;", because C# string concatenation treats null as empty.
    /// </summary>
    public String FormatMdnMessageId() {
      String id = "<" + mdnMessageId + ">";
      return id;
    }
    public void SetMdnMessageId(String value) {
      // Null or empty input leaves the current id as it is.
      if ((StringHelper.IsNullOrEmpty(value))) {
        return;
      }
      if (value.StartsWith("<", StringComparison.Ordinal)) {
        value = StringHelper.SubstringFrom(value, 1);
      }
      if (value.EndsWith(">", StringComparison.Ordinal)) {
        value = StringHelper.SubstringRange(value, 0, value.Length-1);
      }
      if (value.StartsWith("@", StringComparison.Ordinal)) {
        // '@' is in this list, so the leading marker turns into '_' and is then removed by
        // SubstringFrom(value, 1).
        char[] bad = new char[] {'"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'};
        for (int index = 0; index < bad.Length; index++) {
          value = value.Replace(bad[index], '_');
        }
        try {
          {
            String uniqueId = StringHelper.NewUniqueId();
            mdnMessageId = uniqueId + "@" + StringHelper.SubstringFrom(value, 1);
          }
        }
        catch (Exception) {
          // The id is left null, which FormatMdnMessageId renders as empty brackets.
          mdnMessageId = null;
        }
      }
      else
      {
        mdnMessageId = value;
      }
    }
    public String GetIncomingVersion() {
      String version = incomingVersion;
      return version;
    }
    public String GetAs2Version() {
      String version = as2Version;
      return version;
    }
    public void SetAs2Version(String version) {
      as2Version = version;
      return;
    }
    public int GetErrorProcessingFlags() {
      int flags = errorProcessingFlags;
      return flags;
    }
    public void SetErrorProcessingFlags(int flags) {
      errorProcessingFlags = flags;
      return;
    }
    public int GetErrorReportingFlags() {
      int flags = errorReportingFlags;
      return flags;
    }
    public void SetErrorReportingFlags(int flags) {
      errorReportingFlags = flags;
      return;
    }
    /// <summary>
    /// A certificate without a private key is refused with 10223; null clears the setting.
    /// </summary>
    public virtual void SetSslCert(CertStoreSettings cert) {
      if (cert != null && !cert.HasPrivateKey()) throw new ArchiveException(10223, "SSLCert must have a private key.");
      sslCert = cert;
      return;
    }
    public void SetRetryCount(int count) {
      retryCount = count;
    }
    public String GetEncryptionType() {
      String type = encryptionType;
      return type;
    }
    public String GetEncryptionAlgorithm() {
      String algorithm = encryptionAlgorithm;
      return algorithm;
    }
    public String GetEncryptionPaddingScheme() {
      String scheme = this.encryptionPaddingScheme;
      return scheme;
    }
    /// <summary>
    /// Returns the logger's active directory, not a payload file name; CheckDuplicateMessage uses
    /// it as the default marker folder.
    /// </summary>
    public String GetReceivedFileName() {
      String name = logger.GetActiveDirectory();
      return name;
    }
    public void SetReceivedFileName(String name) {
      logger.SetDirectoryTemplate(name);
    }
    public String GetLogOptions() {
      String options = logOptions;
      return options;
    }
    public void SetLogOptions(String options) {
      logOptions = options;
      return;
    }
    /// <summary>
    /// Substring test: "all" anywhere in the options turns on every category. For example,
    /// "status,errors" allows .log and .err writes but no request or payload capture.
    /// </summary>
    protected internal bool HasLogCategory(String category) {
      bool enabled = logOptions.IndexOf(LogAllOption, StringComparison.Ordinal) != -1 || logOptions.IndexOf(category, StringComparison.Ordinal) != -1;
      return enabled;
    }
    public void SetWorkDirectory(String directory) {
      workDirectory = directory;
      return;
    }
    public String GetCemCertDir() {
      String directory = cemCertDir;
      return directory;
    }
    public void SetCemCertDir(String directory) {
      cemCertDir = directory;
      return;
    }
    public int GetMdnMicAlgorithm() {
      int algorithm = mdnMicAlgorithm;
      return algorithm;
    }
    public void SetMdnMicAlgorithm(int algorithm) {
      mdnMicAlgorithm = algorithm;
      return;
    }
    /// <summary>
    /// The stored MIC carries no algorithm name, so the name is inferred from the length of the
    /// decoded digest. Lengths outside the table use GetMicAlgorithm when it names a known
    /// algorithm, otherwise sha1. The result is the base64 text, a comma, the name and CRLF, or an
    /// empty string when there is no MIC.
    /// </summary>
    public String BuildReceivedMicHeader() {
      if (receivedMic != null && receivedMic.Length > 0) {
        String header = StringHelper.BytesToAscii(receivedMic) + ", ";
        // For example, 44 base64 characters decode to 32 bytes, which gives ", sha-256".
        int digestLength = StringHelper.Base64Decode(receivedMic).Length;
        switch (digestLength) {
          case 16:
            header += "md5";
            break;
          case 20:
            header += "sha1";
            break;
          case 28:
            header += "sha-224";
            break;
          case 32:
            header += "sha-256";
            break;
          case 48:
            header += "sha-384";
            break;
          case 64:
            header += "sha-512";
            break;
          // Reached for digest lengths that match no known algorithm, for example a truncated
          // value set through ReceivedFileHash.
          default:
            String algorithm = GetMicAlgorithm();
            if (StringHelper.EqualsIgnoreCase(algorithm, "sha1") || StringHelper.EqualsIgnoreCase(algorithm, "md5") || StringHelper.EqualsIgnoreCase(algorithm, "sha-256") || StringHelper.EqualsIgnoreCase(algorithm, "sha-384") || StringHelper.EqualsIgnoreCase(algorithm, "sha-512") || StringHelper.EqualsIgnoreCase(algorithm, "sha-224")) {
              header += algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }
            else {
              header += "sha1";
            }
            break;
        }
        return header + "\r\n";
      }
      return "";
    }
    public String GetReportingUa() {
      String value = reportingUa;
      return value;
    }
    public void SetReportingUa(String value) {
      reportingUa = value;
      return;
    }
    public int GetMdnSendingMode() {
      int mode = mdnSendingMode;
      return mode;
    }
    public void SetMdnSendingMode(int mode) {
      mdnSendingMode = mode;
      return;
    }
    public String GetMdnWarning() {
      String warning = mdnWarning;
      return warning;
    }
    public void SetMdnWarning(String warning) {
      mdnWarning = warning;
      return;
    }
    public void SetSenderSignatureAlgorithm(String algorithm) {
      senderSignatureAlgorithm = algorithm;
      return;
    }
    public String GetSenderSignatureAlgorithm() {
      String algorithm = senderSignatureAlgorithm;
      return algorithm;
    }
    public String GetSenderSignatureScheme() {
      String scheme = senderSignatureScheme;
      return scheme;
    }
    public bool GetAcceptAnySignerCert() {
      bool accept = acceptAnySignerCert;
      return accept;
    }
    public void SetAcceptAnySignerCert(bool accept) {
      acceptAnySignerCert = accept;
      return;
    }
    public int GetSignatureProtocolType() {
      int type = signatureProtocolType;
      return type;
    }
    public void SetSignatureProtocolType(int type) {
      signatureProtocolType = type;
      return;
    }
    /// <summary>
    /// Restores the no-data marker and wraps a non-empty body in a BufferStream. Null or an empty
    /// body leaves requestStream null, so EnsureRequestPresent then fails with 704.
    /// </summary>
    public void SetRequestBody(byte[] body) {
      processingErrors = 32 * 8 * 8 * 8;
      requestStream = null;
      messageBody = body != null ? body : ByteConstants.DefaultKey;
      if (messageBody.Length > 0) {
        requestStream = new BufferStream(body);
      }
    }
    public String GetRequestHeaders() {
      String headers = HeaderBlock.FormatHeaders(requestHeaders);
      return headers;
    }
    /// <summary>
    /// Parses the header block into requestHeaders, restores the no-data marker and refreshes every
    /// field taken from the headers.
    /// </summary>
    public void SetRequestHeaders(String headers) {
      HeaderBlock.ParseHeaders(requestHeaders, headers);
      processingErrors = 32 * 8 * 8 * 8;
      this.ParseHeaders();
    }
    public String GetRequestedMicAlgorithms() {
      String algorithms = signedReceiptMicAlg;
      return algorithms;
    }
    public String GetRequestedSignatureProtocol() {
      String protocol = signedReceiptProtocol;
      return protocol;
    }
    public String GetSignatureType() {
      String type = signatureType;
      return type;
    }
    public virtual void SetMimeConfig(ClearRequest config) {
      mimeConfig = config;
    }
    public virtual ClearRequest GetMimeConfig() {
      ClearRequest config = mimeConfig;
      return config;
    }
    public String GetLogFilename() {
      String name = logger.GetFileNameTemplate();
      return name;
    }
    public void SetLogFilename(String name) {
      logger.SetFileNameTemplate(name);
      return;
    }
    public void SetUseResponseEnd(bool value) {
      useResponseEnd = value;
      return;
    }
    /// <summary>
    /// Always false here. When an override returns true, InitializeLog resets the logger path
    /// instead of creating the log file.
    /// </summary>
    protected internal virtual bool ShouldDeferMdn() {
      bool defer = false;
      return defer;
    }
    /// <summary>
    /// Appends the value for a known name and returns true; an unknown name appends nothing and
    /// returns false. For MessageId it strips surrounding angle brackets, then hashes the id or
    /// encodes it as a path segment into encodedMessageId, wrapping it in braces when
    /// quoteEncodedMessageId is set. An empty id gives "NULL". CheckDuplicateMessage depends on
    /// this output as the marker file name.
    /// </summary>
    public virtual bool AddMdnHeader(TextBuilder2 builder, String name) {
      if (StringHelper.EqualsIgnoreCase(name, "AS2From")) {
        builder.Append(as2From);
      }
      else if (StringHelper.EqualsIgnoreCase(name, "MessageId")) {
        String id = messageId;
        if (id == null || id.Length == 0) {
          encodedMessageId = "NULL";
        }
        else {
          int start = 0;
          if (id.Length > 0 && id[0] == '<') {
            start++;
          }
          int end = id.Length;
          // The id is non-empty in this branch, so end - 1 is a valid index.
          if (id[end - 1] == '>') {
            end--;
          }
          id = StringHelper.SubstringRange(id, start, end);
          // The HashLogNames setting chooses a hashed name over an encoded one, so changing it
          // between runs changes every marker name and hides earlier duplicates.
          if (hashLogNames) {
            encodedMessageId = CipherSettings.HashLogName(id);
          }
          else {
            encodedMessageId = TradingProfile.EncodePathSegment(id);
          }
        }
        if (quoteEncodedMessageId) {
          builder.Append("{" + encodedMessageId + "}");
        }
        else {
          builder.Append(encodedMessageId);
        }
      }
      else if (StringHelper.EqualsIgnoreCase(name, "CustomData")) {
        builder.Append(customData);
      }
      else {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Does nothing when no log directory template is set, so a receiver without logging writes no
    /// files.
    /// </summary>
    private void InitializeLog() {
      if (!logger.IsDirectoryUnset()) {
        if (!this.ShouldDeferMdn()) {
          logger.CreateLogFile();
        }
        else {
          logger.ResetCurrentPath();
        }
        if (HasLogCategory(StatusLogCategory)) {
          logger.WriteString(".log", CipherSettings.GetLogHeader());
        }
      }
    }
    /// <summary>
    /// Called from ReceiveMessage's finally block, so the summary is written even for a failed
    /// message and includes any AsyncMDN warning added to logNotes.
    /// </summary>
    private void WriteSummaryLog() {
      if (HasLogCategory(StatusLogCategory)) {
        if (signatureType != null && signatureType.Length > 0) {
          logger.WriteString(".log", "\r\nSignature: " + signatureType + "\r\n");
        }
        if (encryptionType != null && encryptionType.Length > 0) {
          logger.WriteString(".log", "\r\nEncryption: " + encryptionType + "\r\n");
        }
        if (compressionType == 1) {
          logger.WriteString(".log", "\r\nCompression: Zlib\r\n");
        }
        if (fileName != null && fileName.Length > 0) {
          logger.WriteString(".log", "\r\nFilename: " + fileName + "\r\n");
        }
        if (mimeParser.GetPartList().Count > 0) {
          logger.WriteString(".log", "\r\n\tWith " + mimeParser.GetPartList().Count + " attachments.\r\n");
        }
        logger.WriteString(".log", logNotes);
      }
    }
    /// <summary>
    /// The same text goes to .err and to .log, each only when its category is enabled.
    /// </summary>
    private void LogError(String message) {
      if (HasLogCategory(ErrorsLogCategory)) {
        logger.WriteString(".err", "\r\nERROR: " + message + "\r\n");
      }
      if (HasLogCategory(StatusLogCategory)) {
        logger.WriteString(".log", "\r\nERROR: " + message + "\r\n");
      }
    }
    /// <summary>
    /// EnsureRequestPresent calls this when there is no request stream; an override may supply a
    /// stream instead of throwing.
    /// </summary>
    public virtual void ThrowNoHttpContext() {
      throw new ArchiveException(704, "There is not a current HTTP Context.");
    }
    private String GetHeader(String name) {
      String value = SmimeProcessor2.GetHeaderValue(requestHeaders, name);
      return value;
    }
    private bool HasHeader(String name) {
      bool present = HeaderBlock.ContainsField(requestHeaders, name);
      return present;
    }
    /// <summary>
    /// Reads the identity and receipt request fields from requestHeaders. The
    /// Disposition-Notification-Options value is searched for signed-receipt-protocol= and
    /// signed-receipt-micalg=, each ending at ';' or CR. For example,
    /// "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256"
    /// gives "optional, pkcs7-signature" and "optional, sha-256".
    /// </summary>
    protected internal void ParseHeaders() {
      if (!(this.as2FromHeaderName.Equals(""))) {
        as2From = CipherSettings.Unquote(GetHeader(this.as2FromHeaderName));
        as2To = CipherSettings.Unquote(GetHeader(as2ToHeaderName));
        incomingVersion = GetHeader(this.as2VersionHeaderName);
      }
      messageId = GetHeader("Message-Id");
      dispositionNotificationTo = GetHeader("Disposition-Notification-To");
      receiptDeliveryOption = GetHeader("Receipt-delivery-option");
      subject = GetHeader("Subject");
      contentType = GetHeader("Content-Type");
      // Both parameters are read from this single value, so their order inside the header does not
      // matter.
      String options = GetHeader("Disposition-Notification-Options");
      signedReceiptProtocol = ExtractParameter(options, 0, "signed-receipt-protocol=", ";\r");
      signedReceiptMicAlg = ExtractParameter(options, 0, "signed-receipt-micalg=", ";\r");
      ediintFeatures = GetHeader("EDIINT-Features");
    }
    /// <summary>
    /// Handles one setting. A bare key returns the current value as text; otherwise the value is
    /// applied and an empty string is returned. Read-only keys match only when bare, so a value
    /// given for one falls through to the base class. Keys for proxy, TLS and HTTP behaviour are
    /// passed on to the transport unchanged.
    /// </summary>
    protected internal override String ApplyConfigSetting(ConfigEntry entry) {
      if (entry.KeyIs("AcceptAnySignerCert")) {
        if (entry.IsBareKey()) {
          return "" + GetAcceptAnySignerCert();
        }
        SetAcceptAnySignerCert(entry.GetBoolean());
      }
      else if (entry.KeyIs("AcceptAnySSLServerCert") || entry.KeyIs("AcceptAnyServerCert")) {
        if (entry.IsBareKey()) {
          return "" + acceptAnyServerCert;
        }
        acceptAnyServerCert = entry.GetBoolean();
      }
      else if (entry.KeyIs("AssumeEncrypted")) {
        if (entry.IsBareKey()) {
          return "" + assumeEncrypted;
        }
        assumeEncrypted = entry.GetBoolean();
      }
      else if (entry.KeyIs("AssumeSigned")) {
        if (entry.IsBareKey()) {
          return "" + assumeSigned;
        }
        assumeSigned = entry.GetBoolean();
      }
      else if (entry.KeyIs("AsyncMDNClientAuth")) {
        if (entry.IsBareKey()) {
          return "" + asyncMdnClientAuth;
        }
        asyncMdnClientAuth = entry.GetBoolean();
      }
      else if (entry.KeyIs("User")) {
        if (entry.IsBareKey()) {
          return this.user;
        }
        this.user = entry.GetRawValue();
      }
      else if (entry.KeyIs("Password")) {
        if (entry.IsBareKey()) {
          return password;
        }
        password = entry.GetRawValue();
      }
      else if (entry.KeyIs("AuthScheme")) {
        if (entry.IsBareKey()) {
          return "" + this.authScheme;
        }
        this.authScheme = entry.GetInt();
      }
      else if (entry.KeyIs("MaxParts")) {
        if (entry.IsBareKey()) {
          return "" + mimeParser.GetMaxParts();
        }
        mimeParser.SetMaxParts(entry.GetInt());
      }
      else if (entry.KeyIs("AS2Version") || entry.KeyIs("AS2VersionOutgoing")) {
        if (entry.IsBareKey()) {
          return this.GetAs2Version();
        }
        this.SetAs2Version(entry.GetRawValue());
      }
      else if (entry.KeyIs("AS2VersionIncoming") && (entry.IsBareKey())) {
        return GetIncomingVersion();
      }
      else if (entry.KeyIs("data-dir")) {
        // Set-only; there is no bare-key read for it.
        dataDirectory = entry.GetRawValue();
      }
      else if (entry.KeyIs("debuginfo")) {
        // Returns the accumulated InSitu and parse trace whether or not a value is given.
        return debugInfo;
      }
      else if (entry.KeyIs("DecodeQuotedPrintable")) {
        if (entry.IsBareKey()) {
          return "" + decodeQuotedPrintable;
        }
        decodeQuotedPrintable = entry.GetBoolean();
      }
      else if (entry.KeyIs("EncryptionAlgorithm") && (entry.IsBareKey())) {
        return AlgorithmTable.GetName(GetEncryptionAlgorithm());
      }
      else if (entry.KeyIs("EncryptionPaddingScheme") && (entry.IsBareKey())) {
        return this.GetEncryptionPaddingScheme();
      }
      else if (entry.KeyIs("EncryptionType") && (entry.IsBareKey())) {
        return this.GetEncryptionType();
      }
      else if (entry.KeyIs("ErrorProcessingFlags")) {
        if (entry.IsBareKey()) {
          return "" + this.GetErrorProcessingFlags();
        }
        this.SetErrorProcessingFlags(entry.GetInt());
      }
      else if (entry.KeyIs("ErrorReportingFlags")) {
        if (entry.IsBareKey()) {
          return "" + this.GetErrorReportingFlags();
        }
        this.SetErrorReportingFlags(entry.GetInt());
      }
      else if (entry.KeyIs("FileName") && (entry.IsBareKey())) {
        return fileName;
      }
      else if (entry.KeyIs("InSitu-Archive-Dir")) {
        inSituArchiveDir = entry.GetRawValue();
      }
      else if (entry.KeyIs("InSitu-Log-Dir")) {
        inSituLogDir = entry.GetRawValue();
      }
      else if (entry.KeyIs("InSitu-MyId")) {
        inSituMyId = entry.GetRawValue();
      }
      else if (entry.KeyIs("InSitu-Payload-Dir")) {
        inSituPayloadDir = entry.GetRawValue();
      }
      else if (entry.KeyIs("InSitu-Request-Dir")) {
        inSituRequestDir = entry.GetRawValue();
        // Creating the directory object here is what makes ReceiveMessage look for an InSitu file.
        inSituDirectory = new InSituDirectory();
      }
      else if (entry.KeyIs("InSitu-Status-Dir")) {
        inSituStatusDir = entry.GetRawValue();
      }
      else if (entry.KeyIs("LogOptions")) {
        if (entry.IsBareKey()) {
          return this.GetLogOptions();
        }
        // Lowercased so the ordinal substring checks in HasLogCategory match the lowercase
        // category constants.
        this.SetLogOptions(entry.GetRawValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
      }
      else if (entry.KeyIs("MDNMessageId")) {
        if (entry.IsBareKey()) {
          return "" + FormatMdnMessageId();
        }
        SetMdnMessageId(entry.GetValue());
      }
      else if (entry.KeyIs("MDNMICAlgorithm")) {
        if (entry.IsBareKey()) {
          return "" + GetMdnMicAlgorithm();
        }
        SetMdnMicAlgorithm(entry.GetInt());
      }
      else if (entry.KeyIs("MDNReportingUA")) {
        if (entry.IsBareKey()) {
          return this.GetReportingUa();
        }
        SetReportingUa(entry.GetValue());
      }
      else if (entry.KeyIs("MDNSendingMode")) {
        if (entry.IsBareKey()) {
          return "" + this.GetMdnSendingMode();
        }
        this.SetMdnSendingMode(entry.GetInt());
      }
      else if (entry.KeyIs("MDNWarning")) {
        if (entry.IsBareKey()) {
          return GetMdnWarning();
        }
        this.SetMdnWarning(entry.GetValue());
      }
      else if (entry.KeyIs("ProcessingError")) {
        if (entry.IsBareKey()) {
          // Reports true for any set bit, including the no-data marker.
          return "" + (processingErrors != 0);
        }
        // True adds bit 128, reported as an unexpected processing error; false clears every bit,
        // including the marker, so the MDN reports success.
        if (entry.GetBoolean()) {
          processingErrors |= 128;
        }
        else {
          processingErrors = 0;
        }
      }
      else if (entry.KeyIs("ProcessMIMEHeaders")) {
        if (entry.IsBareKey()) {
          return "" + processMimeHeaders;
        }
        processMimeHeaders = entry.GetBoolean();
      }
      else if (entry.KeyIs("RequireAS2To")) {
        if (entry.IsBareKey()) {
          return "" + requiredAs2To;
        }
        requiredAs2To = entry.GetRawValue();
      }
      else if (entry.KeyIs("ReceiptSigningProtocol")) {
        if (entry.IsBareKey()) {
          return "" + this.GetSignatureProtocolType();
        }
        SetSignatureProtocolType(entry.GetInt());
      }
      else if (entry.KeyIs("RequestFile")) {
        if (entry.IsBareKey()) {
          return requestFile ?? "";
        }
        requestFile = entry.GetRawValue();
      }
      else if (entry.KeyIs("RequestedMICAlgorithms") && (entry.IsBareKey())) {
        return this.GetRequestedMicAlgorithms();
      }
      else if (entry.KeyIs("RequestedSignatureProtocol") && (entry.IsBareKey())) {
        return this.GetRequestedSignatureProtocol();
      }
      else if (entry.KeyIs("RequireEncrypt")) {
        if (entry.IsBareKey()) {
          return "" + requireEncrypt;
        }
        requireEncrypt = entry.GetBoolean();
      }
      else if (entry.KeyIs("RequireSign")) {
        if (entry.IsBareKey()) {
          return "" + requireSign;
        }
        requireSign = entry.GetBoolean();
      }
      else if (entry.KeyIs("RequireOAEP")) {
        if (entry.IsBareKey()) {
          return "" + requireOaep;
        }
        requireOaep = entry.GetBoolean();
      }
      else if (entry.KeyIs("RequirePSS")) {
        if (entry.IsBareKey()) {
          return "" + requirePss;
        }
        requirePss = entry.GetBoolean();
      }
      else if (entry.KeyIs("SenderSignatureAlgorithm")) {
        if (entry.IsBareKey()) {
          return GetSenderSignatureAlgorithm();
        }
        this.SetSenderSignatureAlgorithm(entry.GetRawValue());
      }
      else if (entry.KeyIs("SenderSignatureScheme") && (entry.IsBareKey())) {
        return GetSenderSignatureScheme();
      }
      else if (entry.KeyIs("SignatureType") && (entry.IsBareKey())) {
        return GetSignatureType();
      }
      else if (entry.KeyIs("SignWithSecondary")) {
        if (entry.IsBareKey()) {
          return "" + signWithSecondary;
        }
        signWithSecondary = entry.GetBoolean();
      }
      else if (entry.KeyIs("SMTPFrom")) {
        if (entry.IsBareKey()) {
          return smtpFrom;
        }
        smtpFrom = entry.GetRawValue();
      }
      else if (entry.KeyIs("SMTPServer")) {
        if (entry.IsBareKey()) {
          return smtpServer;
        }
        smtpServer = entry.GetRawValue();
      }
      else if (entry.KeyIs("SMTPSubject") || entry.KeyIs("ResponseSubject")) {
        if (entry.IsBareKey()) {
          return smtpSubject;
        }
        smtpSubject = entry.GetRawValue();
      }
      else if (entry.KeyIs("UseCryptoAPI")) {
        if (entry.IsBareKey()) {
          return "" + useCryptoApi;
        }
        useCryptoApi = entry.GetBoolean();
      }
      else if (entry.KeyIs("UseStatusCodeOnly")) {
        if (entry.IsBareKey()) {
          return "" + this.useStatusCodeOnly;
        }
        this.useStatusCodeOnly = entry.GetBoolean();
      }
      else if (entry.KeyIs("DecodeTempDirectory")) {
        if (entry.IsBareKey()) {
          return decodeTempDirectory;
        }
        decodeTempDirectory = entry.GetRawValue();
      }
      else if (entry.KeyIs("CloseStreamAfterProcessing")) {
        if (entry.IsBareKey()) {
          return "" + closeStreamAfterProcessing;
        }
        closeStreamAfterProcessing = entry.GetBoolean();
      }
      else if (entry.KeyIs("BufferRequest")) {
        if (entry.IsBareKey()) {
          return "" + bufferRequest;
        }
        bufferRequest = entry.GetBoolean();
      }
      else if (entry.KeyIs("EncodedMessageId")) {
        if (entry.IsBareKey()) {
          return encodedMessageId ?? "";
        }
        encodedMessageId = entry.GetRawValue();
      }
      else if (entry.KeyIs("HashLogNames")) {
        if (entry.IsBareKey()) {
          return "" + hashLogNames;
        }
        hashLogNames = entry.GetBoolean();
      }
      else if (entry.KeyIs("QuoteEncodedMessageId")) {
        if (entry.IsBareKey()) {
          return "" + quoteEncodedMessageId;
        }
        quoteEncodedMessageId = entry.GetBoolean();
      }
      else if (entry.KeyIs("DetectDuplicates")) {
        if (entry.IsBareKey()) {
          return "" + detectDuplicates;
        }
        detectDuplicates = entry.GetBoolean();
      }
      else if (entry.KeyIs("DetectDuplicatesFolder")) {
        if (entry.IsBareKey()) {
          return duplicatesFolder;
        }
        duplicatesFolder = entry.GetValue();
      }
      else if (entry.KeyIs("WarnOnMDNFailure")) {
        if (entry.IsBareKey()) {
          return "" + warnOnMdnFailure;
        }
        warnOnMdnFailure = entry.GetBoolean();
      }
      else if (entry.KeyIs("NormalizeMIC")) {
        if (entry.IsBareKey()) {
          return "" + this.normalizeMic;
        }
        this.normalizeMic = entry.GetBoolean();
      }
      else if (entry.KeyIs("LogDebug")) {
        if (entry.IsBareKey()) {
          return "" + logger.IsRecording();
        }
        logger.SetRecording(entry.GetBoolean());
      }
      else if (entry.KeyIs("LogHeadersToSeparateFile")) {
        if (entry.IsBareKey()) {
          return "" + this.logHeadersSeparately;
        }
        this.logHeadersSeparately = entry.GetBoolean();
      }
      else if (entry.KeyIs("LogFilename")) {
        if (entry.IsBareKey()) {
          return this.GetLogFilename();
        }
        SetLogFilename(entry.GetValue());
      }
      else if (entry.KeyIs("DecodePayloadLog")) {
        if (entry.IsBareKey()) {
          return "" + decodePayloadLog;
        }
        decodePayloadLog = entry.GetBoolean();
      }
      else if (entry.KeyIs("ETag") && (entry.IsBareKey())) {
        String etag = GetETag();
        return etag == null ? "" : etag;
      }
      else if (entry.KeyIs("CEMCertDir")) {
        if (entry.IsBareKey()) {
          return GetCemCertDir();
        }
        SetCemCertDir(entry.GetRawValue());
      }
      else if (entry.KeyIs("InvalidFilenameMDNAction")) {
        if (entry.IsBareKey()) {
          return "" + invalidFilenameMdnAction;
        }
        invalidFilenameMdnAction = entry.GetInt();
      }
      else if (entry.KeyIs("SignerCertType")) {
        if (entry.IsBareKey()) {
          return "" + signerCertType;
        }
        signerCertType = entry.GetInt();
      }
      else if (entry.KeyIs("CertificateType")) {
        if (entry.IsBareKey()) {
          return "" + certificateType;
        }
        certificateType = entry.GetInt();
      }
      else if (entry.KeyIs("SSLAcceptServerCertType")) {
        if (entry.IsBareKey()) {
          return "" + sslAcceptServerCertType;
        }
        sslAcceptServerCertType = entry.GetInt();
      }
      else if (entry.KeyIs("RequestType") && (entry.IsBareKey())) {
        return "" + requestType;
      }
      else if (entry.KeyIs("CEMRequestId") && (entry.IsBareKey())) {
        return certExchangeDocument.GetRequestId();
      }
      else if (entry.KeyIs("CustomData")) {
        if (entry.IsBareKey()) {
          return customData;
        }
        customData = entry.GetValue();
      }
      else if (entry.KeyIs("OverwriteCEMCerts")) {
        if (entry.IsBareKey()) {
          return "" + overwriteCemCerts;
        }
        overwriteCemCerts = entry.GetBoolean();
      }
      else if (entry.KeyIs("MDNDisposition")) {
        if (entry.IsBareKey()) {
          return mdnDisposition;
        }
        mdnDisposition = entry.GetRawValue();
      }
      else if (entry.KeyIs("FilenameSource")) {
        if (entry.IsBareKey()) {
          return "" + filenameSource;
        }
        filenameSource = entry.GetInt();
      }
      else if (entry.KeyIs("ProxyAuthorization") ||
        entry.KeyIs("ProxyAuthScheme") ||
        entry.KeyIs("ProxyPassword") ||
        entry.KeyIs("ProxyPort") ||
        entry.KeyIs("ProxyServer") ||
        entry.KeyIs("ProxySSL") ||
        entry.KeyIs("ProxyUser") ||
        entry.KeyIs("FirewallData") ||
        entry.KeyIs("InBufferSize") ||
        entry.KeyIs("OutBufferSize") ||
        entry.KeyIs("SSLEnabledProtocols") ||
        entry.KeyIs("UseIPv6") ||
        entry.KeyIs("FollowRedirects") ||
        entry.KeyIs("UserAgent") ||
        entry.KeyIs("UsePlatformHTTPClient") ||
        entry.KeyIs("HttpVersion") ||
        entry.KeyIs("ReuseSSLSession") ||
        entry.KeyIs("SSLCipherStrength") ||
        entry.KeyIs("SSLIncludeCertChain") ||
        entry.KeyIs("SSLSecurityFlags") ||
        entry.KeyIs("SSLEnabledCipherSuites") ||
        entry.KeyIs("TLS12SignatureAlgorithms") ||
        entry.KeyIs("TLS12SupportedGroups") ||
        entry.KeyIs("TLS13SupportedGroups") ||
        entry.KeyIs("TLS13KeyShareGroups") ||
        entry.KeyIs("TLS13SignatureAlgorithms")) {
        // The transport's return value is not passed back, so a bare query for these keys returns
        // an empty string.
        transport.ApplyConfigSetting(entry);
      }
      else if (entry.KeyIs("AsyncMDNTimeout")) {
        if (entry.IsBareKey()) {
          return "" + transport.GetAsyncMdnTimeout();
        }
        transport.SetAsyncMdnTimeout(entry.GetInt());
      }
      else if (entry.KeyIs("From")) {
        if (entry.IsBareKey()) {
          return transport.GetFrom();
        }
        transport.SetFrom(entry.GetValue());
      }
      else if (entry.KeyIs("WrapDigestInfo")) {
        if (entry.IsBareKey()) {
          return "" + this.wrapDigestInfo;
        }
        this.wrapDigestInfo = entry.GetBoolean();
      }
      else if (entry.KeyIs("UsePSS")) {
        if (entry.IsBareKey()) {
          return "" + usePss;
        }
        usePss = entry.GetBoolean();
      }
      else if (entry.KeyIs("AlternateCharsetNames")) {
        if (entry.IsBareKey()) {
          return alternateCharsetNames ?? "";
        }
        alternateCharsetNames = entry.GetRawValue();
      }
      else if (entry.KeyIs("UsePrintWriter")) {
        if (entry.IsBareKey()) {
          return "" + usePrintWriter;
        }
        usePrintWriter = entry.GetBoolean();
      }
      else if (entry.KeyIs("AcceptAnyHashAlgorithm")) {
        if (entry.IsBareKey()) {
          return "" + this.acceptAnyHashAlgorithm;
        }
        this.acceptAnyHashAlgorithm = entry.GetBoolean();
      }
      else if (entry.KeyIs("RequiredSignatureAlgorithms")) {
        if (entry.IsBareKey()) {
          return requiredSignatureAlgorithms ?? "";
        }
        this.requiredSignatureAlgorithms = entry.GetRawValue();
      }
      else if (entry.KeyIs("ProcessChunkedEncoding")) {
        if (entry.IsBareKey()) {
          return "" + processChunkedEncoding;
        }
        processChunkedEncoding = entry.GetBoolean();
      }
      else if (entry.KeyIs("ReceivedFileHash")) {
        if (entry.IsBareKey()) {
          return StringHelper.BytesToString(receivedMic);
        }
        // Lets a caller supply the MIC directly, for example when the body was hashed elsewhere.
        receivedMic = StringHelper.StringToBytes(entry.GetValue());
      }
      else if (entry.KeyIs("SignerCACert")) {
        if (entry.IsBareKey()) {
          return "";
        }
        String caCert = entry.GetValue();
        // A leading '+' appends a CA path, for example "+ca2.cer". Without it the list is replaced
        // by a single entry.
        if (caCert.StartsWith("+", StringComparison.Ordinal)) {
          signerCaCerts.Add(StringHelper.SubstringFrom(caCert, 1));
        }
        else {
          signerCaCerts.Clear();
          signerCaCerts.Add(caCert);
        }
      }
      else if (entry.KeyIs("LazyCreateLogFile")) {
        if (entry.IsBareKey()) {
          return "" + logger.GetKeepExistingLogs();
        }
        logger.SetKeepExistingLogs(entry.GetBoolean());
        // Returns early, so the general return below is not reached.
        return "";
      }
      else if (entry.KeyIs("IgnoreLoggingErrors")) {
        if (entry.IsBareKey()) {
          return "" + logger.GetThrowOnError();
        }
        logger.SetThrowOnError(entry.GetBoolean());
        return "";
      }
      else if (entry.KeyIs("UseResponseEnd")) {
        if (entry.IsBareKey()) {
          return "" + this.useResponseEnd;
        }
        this.useResponseEnd = entry.GetBoolean();
      }
      else {
        return base.ApplyConfigSetting(entry);
      }
      return "";
    }
    /// <summary>
    /// sslAcceptServerCertType selects the slot, 1 meaning the alternate one. OnEnvelope accepts a
    /// server certificate that matches either slot.
    /// </summary>
    public virtual void SetPrimaryCert(CertStoreSettings cert) {
      if (sslAcceptServerCertType == 1) {
        alternatePrimaryCert = cert;
      }
      else {
        primaryCert = cert;
      }
    }
    public virtual CertStoreSettings GetPrimaryCert() {
      CertStoreSettings cert;
      if ((sslAcceptServerCertType == 1)) {
        cert = alternatePrimaryCert;
      }
      else {
        cert = primaryCert;
      }
      return cert;
    }
    public void SetRestartLogDirectory(String directory) {
      restartLogDirectory = directory;
    }
    /// <summary>
    /// Does nothing; errors, status and codes are not forwarded to the event listener.
    /// </summary>
    public void ReportError(int code, String message) {
      return;
    }
    public virtual void NotifyLog(String category, int level, String message) {
      return;
    }
    public void ReportStatus(int code, String message) {
      return;
    }
    public virtual void NotifyStatus(int code) {
      return;
    }
    /// <summary>
    /// Forwards to the listener's OnError. ProcessCertExchange uses it with code 306 to report
    /// certificate-file problems without stopping the import.
    /// </summary>
    public override void NotifyReply(int code, String message) {
      if (eventListener != null) {
        eventListener.OnError(code, message);
      }
    }
    /// <summary>
    /// Raised for CEM document type 1 and forwarded as a CEM request event.
    /// </summary>
    public void OnMdnMessage(String requestId, String sender) {
      if (eventListener != null) {
        eventListener.OnCemRequest(requestId, sender);
      }
    }
    /// <summary>
    /// Raised for CEM document type 2 and forwarded as a CEM response event.
    /// </summary>
    public void OnMdnWarning(String requestId, String sender) {
      if (eventListener != null) {
        eventListener.OnCemResponse(requestId, sender);
      }
    }
    /// <summary>
    /// The listener may change the duplicate verdict through a one-element array; the method then
    /// applies invalidFilenameMdnAction, testing duplicate, then illegal, then empty, so only the
    /// first true condition counts. Action 1 sets an MDN warning and a log line. Action 2 sets bit
    /// 256, 512 or 1024 and throws 776, 777 or 778 unless that bit is in errorProcessingFlags. CEM
    /// messages are exempt.
    /// </summary>
    public void CheckDuplicateFilename(String name, String uniqueName, bool isEmpty, bool isIllegal, bool isDuplicate) {
      bool[] flags;
      // The array is the only thing the listener can change, so isDuplicate is read back from it
      // afterwards.
      NotifyFilenameCheck(name, uniqueName, flags = new bool[] {isDuplicate});
      isDuplicate = flags[0];
      if (!isCertExchange && invalidFilenameMdnAction == 1) {
        if (isDuplicate) {
          this.SetMdnWarning("Duplicate-filename-encountered, unique filename generated");
          if (HasLogCategory(StatusLogCategory)) {
            logger.WriteString(".log", "Duplicate document detected, unique filename generated.\r\n");
          }
        }
        else if (isIllegal) {
          this.SetMdnWarning("Illegal filename, unique filename generated");
          if (HasLogCategory(StatusLogCategory)) {
            logger.WriteString(".log", "Illegal filename, unique filename generated.\r\n");
          }
        }
        else if (isEmpty) {
          this.SetMdnWarning("Filename for payload not provided, unique filename generated");
          if (HasLogCategory(StatusLogCategory)) {
            logger.WriteString(".log", "Filename for payload not provided, unique filename generated.\r\n");
          }
        }
      }
      else if (!isCertExchange && invalidFilenameMdnAction == 2) {
        if (isDuplicate) {
          processingErrors = processingErrors|256;
          if ((errorProcessingFlags&256) == 0) {
            String message = "Duplicate filename.";
            throw new MimeSigningException(776, message);
          }
        }
        else if (isIllegal) {
          processingErrors = processingErrors|512;
          if ((errorProcessingFlags&512) == 0) {
            String message = "Do not accept illegal filename.";
            throw new MimeSigningException(777, message);
          }
        }
        else if (isEmpty) {
          processingErrors = processingErrors|1024;
          if ((errorProcessingFlags&1024) == 0) {
            String message = "Do not accept empty filename.";
            throw new MimeSigningException(778, message);
          }
        }
      }
    }
    /// <summary>
    /// Passes the array through; whatever the listener writes into overwrite[0] is visible to the
    /// caller afterwards.
    /// </summary>
    public void NotifyFilenameCheck(String name, String uniqueName, bool[] overwrite) {
      if (eventListener != null) {
        eventListener.OnCheckFilename(name, uniqueName, overwrite);
      }
    }
    public void NotifyDataReceived(String name, String contentType, String path, String details) {
      if (eventListener != null) {
        eventListener.OnDataReceived(name, contentType, path, details);
      }
    }
    /// <summary>
    /// After the listener runs, the decoder's signer list is rebuilt from signerCert and
    /// secondarySignerCert, which requires DecodeSecureMessage to have created the decoder.
    /// </summary>
    public void NotifyDataBytesReceived(String name, String contentType, String path, byte[] data) {
      if (eventListener != null) {
        eventListener.OnDataBytesReceived(name, contentType, path, data);
        UpdateSignerCertificates();
      }
    }
    public virtual void OnHeaderReceived(String field, String value) {
      return;
    }
    public void OnStatusDetail(int code, String description, String details) {
      return;
    }
    public void OnFlagsChanged(String name, bool[] flags) {
      return;
    }
    public void OnTransferDetail(String first, String second, String third, String fourth, String fifth, bool flag) {
      return;
    }
    public virtual void NotifyCode(int code) {
      return;
    }
    public void OnCountChanged(String name, int count, String description) {
      return;
    }
    public virtual void NotifyChunk(int direction, long total, int length, byte[] data) {
      return;
    }
    public virtual void OnMessage(String message) {
      if (eventListener != null) {
        eventListener.OnLog(message);
      }
    }
    /// <summary>
    /// A server certificate whose encoded bytes equal primaryCert or alternatePrimaryCert is
    /// accepted in advance. The listener then sees that verdict and may still change accept[0]
    /// either way.
    /// </summary>
    public virtual void OnEnvelope(byte[] certificateData, String subjectName, String issuer, String status, bool[] accept) {
      if (primaryCert != null && StringHelper.BytesEqual(certificateData, primaryCert.GetEncoded())) {
        accept[0] = true;
      }
      if (!accept[0] && alternatePrimaryCert != null && StringHelper.BytesEqual(certificateData, alternatePrimaryCert.GetEncoded())) {
        accept[0] = true;
      }
      if (eventListener != null) {
        eventListener.OnEnvelope(certificateData, subjectName, issuer, status, accept);
      }
    }
    public virtual void OnRawData(String name, byte[] data) {
      if (eventListener != null) {
        eventListener.OnRawData(name, data);
      }
    }
    public virtual void ThrowNoResponseEnvironment() {
      throw new ArchiveException(721, "There is no HTTP environment in which to send a response.");
    }
    /// <summary>
    /// Finds name from startIndex without regard to case and returns the text after it, up to the
    /// earliest terminator character or the end. Returns an empty string when the name is missing.
    /// For example, text "multipart/signed; protocol=\"application/pkcs7-signature\"" with name
    /// "protocol=\"" and terminator "\"" gives application/pkcs7-signature.
    /// </summary>
    private static String ExtractParameter(String text, int startIndex, String name, String terminators) {
      int found = text.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(name.ToLower(System.Globalization.CultureInfo.InvariantCulture), startIndex, StringComparison.Ordinal);
      if (found == -1) {
        return "";
      }
      int valueStart = found + name.Length;
      int valueEnd = text.Length;
      for (int index = 0; index < terminators.Length; index++) {
        // Each terminator is searched in the original text from the start of the value, and the
        // nearest one wins.
        int terminator = text.IndexOf(terminators[index], valueStart);
        if (terminator != -1 && valueEnd > terminator) {
          valueEnd = terminator;
        }
      }
      return StringHelper.SubstringRange(text, valueStart, valueEnd);
    }
    /// <summary>
    /// Returns most settings and per-message results to their constructor defaults, including the
    /// log templates, and builds a new transport and MIME parser for the same owner. Settings held
    /// by the old transport, such as the engine key, proxy and TLS options, are lost. Some fields
    /// are left as they are, among them the certificate type settings, duplicates folder, CEM
    /// options, custom data, charset aliases and the InSitu directory object.
    /// </summary>
    public virtual void ResetState() {
      requireSign = false;
      requireEncrypt = false;
      requirePss = false;
      requireOaep = false;
      this.useStatusCodeOnly = false;
      decodeQuotedPrintable = true;
      decodeTempDirectory = "";
      encryptionAlgorithm = "";
      this.encryptionPaddingScheme = "";
      workDirectory = "";
      logNotes = "";
      mdnMessageId = null;
      requiredAs2To = "";
      restartLogDirectory = "";
      requestStream = null;
      responseStream = null;
      this.logEnabled = false;
      asyncMdnClientAuth = false;
      this.user = "";
      password = "";
      this.authScheme = 0;
      useHttpHeaders = true;
      assumeEncrypted = false;
      assumeSigned = false;
      requestFile = "";
      logOptions = LogAllOption;
      mdnMicAlgorithm = 0;
      signatureProtocolType = 0;
      mdnSendingMode = 0;
      compressionType = 0;
      receivedMic = null;
      isMultipartRelated = false;
      as2Version = "1.2";
      as2From = "";
      as2To = "";
      incomingVersion = "";
      encodedMessageId = "";
      messageId = "";
      dispositionNotificationTo = "";
      receiptDeliveryOption = "";
      subject = "";
      signedReceiptProtocol = "";
      signedReceiptMicAlg = "";
      senderSignatureAlgorithm = "";
      senderSignatureScheme = "";
      logger.ResetCurrentPath();
      logger.SetDirectoryTemplate("");
      logger.SetResolvedDirectory("");
      mdnReceipt = null;
      mdnHeaderNames = new ItemList();
      mdnHeaderValues = new ItemList();
      mdnWarning = "";
      reportingUa = "";
      errorProcessingFlags = 0;
      errorReportingFlags = 0;
      processingErrors = 32 * 8 * 8 * 8;
      acceptAnySignerCert = false;
      certificate = null;
      receiptSigningCertificate = null;
      receiptAlternateCertificate = null;
      secondaryCertificate = null;
      signerCert = null;
      secondarySignerCert = null;
      sslCert = null;
      primaryCert = null;
      alternatePrimaryCert = null;
      acceptAnyServerCert = false;
      signWithSecondary = false;
      processMimeHeaders = true;
      hashLogNames = false;
      detectDuplicates = false;
      warnOnMdnFailure = false;
      encryptionType = "";
      signatureType = "";
      fileName = "";
      payloadPath = "";
      payloadPart = new EdiMimePart();
      dataDirectory = null;
      contentType = "";
      smtpSubject = "Message Disposition Notification";
      smtpServer = "";
      smtpFrom = "";
      debugInfo = "";
      inSituMyId = "";
      inSituRequestDir = "";
      inSituLogDir = "";
      inSituStatusDir = "";
      inSituArchiveDir = "";
      inSituPayloadDir = "";
      requestHeaders = new ItemList();
      messageBody = ByteConstants.DefaultKey;
      mdnSent = false;
      useCryptoApi = false;
      this.as2FromHeaderName = "AS2-From";
      as2ToHeaderName = "AS2-To";
      this.as2VersionHeaderName = "AS2-Version";
      this.ediintFeaturesHeaderName = "EDIINT-Features";
      closeStreamAfterProcessing = true;
      bufferRequest = true;
      mimeConfig = new ClearRequest();
      transport = null;
      mimeParser = null;
      decoder = null;
      this.normalizeMic = false;
      this.useResponseEnd = false;
      // The new parser and transport replace the ones cleared just above; nothing from the old
      // instances is carried over.
      mimeParser = new NodeWrapper(base.Owner);
      transport = CreateTransport(this, base.Owner);
      signerCaCerts.Clear();
    }
    /// <summary>
    /// Gives an empty list when neither signer certificate is set, which leaves DecodeSecureMessage
    /// to decide afterwards whether to adopt the verifier's certificate.
    /// </summary>
    private void UpdateSignerCertificates() {
      ItemList certs = new ItemList();
      if (signerCert != null) {
        certs.Add(signerCert);
      }
      if (secondarySignerCert != null) {
        certs.Add(secondarySignerCert);
      }
      decoder.SetSignerCertificates(certs);
    }
    /// <summary>
    /// Runs the S/MIME decoder over the request and writes the payload to output, or to a file in
    /// the decode or work directory. It then reads back encryption, compression and signature
    /// details and the MIC. A decoder exception is not thrown at once: each type sets a
    /// processingErrors bit and becomes a pending failure, unless errorProcessingFlags allows it.
    /// This lets the reporting after the catch still fill encryptionType and signatureType for the
    /// MDN before the pending failure is thrown.
    /// </summary>
    private void DecodeSecureMessage(StreamWrapper output) {
      // RequireEncrypt and RequireSign are passed in so the decoder itself can enforce them while
      // parsing.
      decoder = new SecureMimeDecoder(this, base.Owner, output, true, requireEncrypt, requireSign);
      decoder.SetComponentConfig(this.GetComponentConfig());
      String micAlgorithm = GetMicAlgorithm();
      bool hasMicAlgorithm = !micAlgorithm.Equals("");
      decoder.SetPendingOutputStart(true);
      // Converted through GetHashAlgorithmId, so "sha-256" gives 4. No negotiated algorithm gives
      // 0.
      decoder.SetHashAlgorithm(hasMicAlgorithm ? GetHashAlgorithmId(micAlgorithm) : 0);
      decoder.SetRecipientCert(certificate);
      decoder.SetRolloverCert(rolloverCertificate);
      UpdateSignerCertificates();
      decoder.SetOverwriteOutput(decodeQuotedPrintable);
      // The decode temp directory is used before the work directory. When a temp directory is
      // used, ReceiveMessage later moves the file into the work directory.
      decoder.SetOutputFileName(decodeTempDirectory.Length > 0 ? decodeTempDirectory : workDirectory);
      decoder.SetAllowLegacySignatures(this.normalizeMic);
      decoder.SetOutputBufferSize(filenameSource);
      // The payload is logged only when the payload category is on; null turns decoder logging
      // off.
      decoder.SetLogger(HasLogCategory(PayloadLogCategory) ? logger : null);
      decoder.SetIgnoreInvalidCerts(this.acceptAnyHashAlgorithm);
      decoder.SetRequiredAlgorithms(this.requiredSignatureAlgorithms);
      decoder.SetDetectChunkedTransfer(processChunkedEncoding);
      decoder.SetPreserveTimestamps(decodePayloadLog);
      ArchiveException failure = null;
      try {
        decoder.ProcessMimeStream(this.GetRequestHeaders(), requestStream);
        if (closeStreamAfterProcessing) {
          decoder.FlushOutput();
        }
        // A CEM is recognised by its content type in the decoded inner headers. For a CEM, the
        // payload fields below are left alone and ProcessCertExchange runs at the end.
        isCertExchange = decoder.GetOriginalHeaders().IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
        if (!isCertExchange) {
          // payloadPath and fileName both start as the decoder's sink name. ReceiveMessage may
          // later move or rename that file.
          payloadPath = fileName = decoder.GetSinkName();
          payloadPart.SetContent(decoder.GetSinkBytes());
          payloadPart.SetContentType(decoder.GetSinkText());
          payloadPart.SetFileName(decoder.GetSinkType());
          payloadPart.SetDescription(payloadPath);
          payloadPart.SetRawContentName(fileName);
          // alternateCharsetNames is a ';'-separated list of from:to pairs, for example
          // "iso-8859-1:windows-1252". A payload charset of iso-8859-1 is then replaced with
          // windows-1252. The Contains test only filters quickly; a mapping must start with the
          // charset followed by ':'.
          if (!StringHelper.IsNullOrEmpty(alternateCharsetNames) && !StringHelper.IsNullOrEmpty(payloadPart.GetCharset())) {
            String aliases = alternateCharsetNames.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            String charset = payloadPart.GetCharset().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (aliases.Contains(charset)) {
              String[] mappings = StringHelper.Split(aliases, ";", true);
              for (int index = 0; index < mappings.Length; index++) {
                if (mappings[index].StartsWith(charset + ":", StringComparison.Ordinal)) {
                  payloadPart.SetCharset(StringHelper.SubstringFrom(mappings[index], charset.Length + 1));
                  break;
                }
              }
            }
          }
        }
      } catch (ArchiveException ex) {
        // When request logging has wrapped the stream, the rest of the body is read and discarded
        // so the tee still receives the whole request after a decode failure.
        if (requestStream is TeeStream) {
          try {
            byte[] buffer = new byte[262144];
            while (requestStream.ReadBuffer(buffer) > 0) {
            }
          } catch (Exception) {}
        }
        try {
          decoder.FlushOutput();
        } catch (Exception) {}
        // A partly written output file is deleted only when output went to a directory, not to a
        // caller stream.
        if ((decodeTempDirectory.Length > 0 || workDirectory.Length > 0)
          && decoder.GetSinkName().Length > 0) {
          new FileHandle(decoder.GetSinkName()).Delete();
        }
        String message = ex.GetMessage();
        int code = ex.GetCode();
        if (ex is SmimeException) {
          // Code 447 is a short body. Only this case can be suppressed by bit 1 of
          // errorProcessingFlags; any other SmimeException always fails with 712.
          if (code == 447) {
            processingErrors |= 1;
            if ((errorProcessingFlags & 1) == 0) {
              failure = new ArchiveException(ex, 712, "Unable to decrypt data: Missing data (check content-length).");
            }
          }
          else {
            processingErrors |= 1;
            failure = new ArchiveException(ex, 712, message);
          }
        }
        else if (ex is SmimeVerifyException) {
          // Sets bit 2 and always fails; no errorProcessingFlags bit suppresses it.
          processingErrors |= 2;
          failure = new ArchiveException(ex, 712, message);
        }
        else if (ex is SmimeAuxException) {
          // Codes map to bits: 10201 gives 8 (authentication, 731), 447 gives 4 (short body, 732),
          // 304 gives 2048 (write failure) and any other gives 4 (integrity, 732). Each can be
          // suppressed by the same bit in errorProcessingFlags.
          if (code == 10201) {
            processingErrors |= 8;
            if ((errorProcessingFlags & 8) == 0) {
              failure = new ArchiveException(ex, 731, "Unable to authenticate signature: " + message);
            }
          }
          else if (code == 447) {
            processingErrors |= 4;
            if ((errorProcessingFlags & 4) == 0) {
              failure = new ArchiveException(ex, 732, "Unable to verify content integrity: Missing data (check content-length).");
            }
          }
          else if (code == 304) {
            processingErrors |= 2048;
            if ((errorProcessingFlags & 2048) == 0) {
              failure = new ArchiveException(ex, 304, "Unable to write incoming file: " + message);
            }
          }
          else {
            processingErrors |= 4;
            if ((errorProcessingFlags & 4) == 0) {
              failure = new ArchiveException(ex, 732, "Unable to verify content integrity: " + message);
            }
          }
        }
        else if (ex is MimeSigningException) {
          failure = ex;
        }
        else {
          // Any other archive error is recorded as an unexpected processing error.
          processingErrors |= 128;
          failure = new ArchiveException(ex);
        }
      }
      // Runs whether or not decoding failed, so an encrypted message that failed later still
      // reports its encryption type and algorithm.
      String decryptionHeaders = decoder.GetDecryptionInputHeaders();
      if (decryptionHeaders.Length > 0) {
        encryptionAlgorithm = decoder.GetDecryptionReport();
        this.encryptionPaddingScheme = decoder.GetDecryptorMetadata();
        encryptionType = "application/pkcs7-mime";
      }
      String compressedBody = decoder.GetCompressedBody();
      if (compressedBody.Length > 0) {
        compressionType = 1;
      }
      // Signature details are read only when the decoder saw signed content, and signatureType
      // comes from the protocol parameter after multipart/signed.
      String verifyHeaders = decoder.GetVerifyHeaders();
      if (verifyHeaders.Length > 0) {
        senderSignatureAlgorithm = decoder.GetSignatureAlgorithm();
        senderSignatureScheme = decoder.GetSignerInfo();
        int signedIndex = verifyHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal);
        if (signedIndex > 0) {
          signatureType = ExtractParameter(verifyHeaders, signedIndex, "protocol=\"", "\"");
          // When no signer certificate is configured, AcceptAnySignerCert adopts the verifier's
          // certificate. Otherwise the certificate must chain to a configured CA. If it does not,
          // bit 128 is set and failure 731 is raised, unless an earlier failure is already
          // pending.
          if (signerCert == null && secondarySignerCert == null && acceptAnySignerCert) {
            signerCert = decoder.GetVerifierCertificate();
          }
          else if (signerCert == null && secondarySignerCert == null && !acceptAnySignerCert) {
            if (IsTrustedSigner(decoder.GetVerifierCertificate())) {
              signerCert = decoder.GetVerifierCertificate();
            }
            else {
              processingErrors |= 128;
              if (failure == null) {
                String message = "Unable to authenticate signature: a signature was found in the request and SignerCert was not specified.";
                failure = new ArchiveException(731, message);
              }
            }
          }
        }
      }
      // Thrown only now, after every result field above has been filled.
      if (failure != null) {
        throw failure;
      }
      // Taken only after a successful decode; on failure the MIC from any earlier message remains
      // until ReceiveMessage resets other fields.
      receivedMic = decoder.GetComputedDigest();
      ItemList originalHeaders = new ItemList();
      HeaderBlock.ParseHeaders(originalHeaders, decoder.GetOriginalHeaders());
      String originalContentType = SmimeProcessor2.GetHeaderValue(originalHeaders, "Content-Type");
      // A multipart/related inner type makes ReceiveMessage split the payload into a main part and
      // attachments.
      if (originalContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/related", StringComparison.Ordinal) != -1) {
        isMultipartRelated = true;
      }
      if (originalContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("disposition-notification", StringComparison.Ordinal) != -1) {
        logNotes += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
      }
      // CEM documents are processed from the decoded bytes and inner headers, not from the raw
      // request.
      if (isCertExchange) {
        this.ProcessCertExchange(decoder.GetSinkBytes(), decoder.GetOriginalHeaders());
      }
    }
    /// <summary>
    /// True when the certificate verifies against any configured CA. A CA that cannot be loaded or
    /// a verification error skips to the next one. An empty list or a null certificate gives false.
    /// </summary>
    private bool IsTrustedSigner(CertStoreSettings cert) {
      if (signerCaCerts != null && cert != null) {
        for (int index = 0; index < signerCaCerts.Count; index++) {
          String caPath = (string)signerCaCerts[index];
          CertStoreSettings caCert = new CertStoreSettings(7, caPath, "", "*");
          try {
            if (CertificateChainValidator2.VerifyCertificate(cert.GetRawData(), caCert.GetRawData())) {
              return true;
            }
          }
          catch (Exception) {}
        }
      }
      return false;
    }
    /// <summary>
    /// Maps a MIC name, in any case, to the decoder's numeric id: sha1 1, md5 2, sha-224 3, sha-256
    /// 4, sha-384 5, sha-512 6. Anything else, including the empty string, gives 0.
    /// </summary>
    private int GetHashAlgorithmId(String algorithm) {
      int id;
      if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1")) {
        id = 1;
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5")) {
        id = 2;
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256")) {
        id = 4;
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384")) {
        id = 5;
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512")) {
        id = 6;
      }
      else if (algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224")) {
        id = 3;
      }
      else {
        id = 0;
      }
      return id;
    }
    /// <summary>
    /// Makes sure a request stream and parsed headers exist before processing.
    /// </summary>
    protected internal void EnsureRequestPresent() {
      if (requestStream == null) {
        ThrowNoHttpContext();
      }
      // Covers an override of ThrowNoHttpContext that returns without throwing and leaves no
      // stream.
      if (requestStream == null) {
        throw new ArchiveException(704, "No request present.");
      }
      // With no headers supplied, they are read one byte at a time from the start of the stream
      // until a blank line, which leaves the stream at the first body byte. End of stream, or more
      // than 5000 bytes before the blank line, fails with 702.
      if (requestHeaders.Count == 0) {
        ByteBuffer buffer = new ByteBuffer();
        try {
          bool previousLineEnded = false;
          while (true) {
            int value = requestStream.ReadNextByte();
            if (value == -1 || buffer.Length() > 5000) {
              throw new ArchiveException(702, "Invalid headers: no message headers.");
            }
            buffer.AppendInt(value);
            // CR then LF ends a line, and two line ends in a row end the block. For example,
            // "A\r\n\r\n" stops after its fifth byte. A CR followed by any other byte clears the
            // flag.
            if (value == 13) {
              value = requestStream.ReadNextByte();
              buffer.AppendInt(value);
              if (value == 10) {
                if (previousLineEnded) {
                  break;
                }
                previousLineEnded = true;
                continue;
              }
            }
            previousLineEnded = false;
          }
        }
        catch (IOException ex) {
          String message = "Cannot read request stream: " + ArchiveException.DescribeException(ex);
          throw new ArchiveException(703, message);
        }
        // The parsed block includes the trailing blank line; SetRequestHeaders also restores the
        // no-data marker and parses the fields.
        SetRequestHeaders(buffer.GetString());
      }
      // Refreshes the parsed fields when no Message-Id has been extracted yet, for example when a
      // subclass filled requestHeaders directly.
      if (StringHelper.IsNullOrEmpty(messageId)) {
        this.ParseHeaders();
      }
    }
    /// <summary>
    /// Removes the first "-duplicate-" marker and the digits after it, as added by FindUniquePath.
    /// For example, "order-duplicate-3.edi" becomes "order.edi", so the name can be made unique
    /// again in the target directory.
    /// </summary>
    private String StripDuplicateSuffix(String name) {
      int marker = name.IndexOf("-duplicate-", StringComparison.Ordinal);
      if (marker >= 0) {
        int digitsStart = marker + this.StringLength("-duplicate-");
        int digitCount = 0;
        while (digitsStart + digitCount < this.StringLength(name) && char.IsDigit(name[digitsStart + digitCount])) {
          digitCount++;
        }
        return StringHelper.SubstringRange(name, 0, marker) + StringHelper.SubstringFrom(name, digitsStart + digitCount);
      }
      return name;
    }
    /// <summary>
    /// Joins the leaf of name, or defaultName when it has no usable leaf, onto directory, then adds
    /// -duplicate-N before the extension until no such file exists. The extension starts at the
    /// first dot after position 0, so "a.tar.gz" splits into "a" and ".tar.gz", while ".cfg" keeps
    /// its dot in the base. If probing throws, the path without a suffix is returned.
    /// </summary>
    public static String BuildUniqueFilePath(String directory, String name, String defaultName) {
      String basePath = "";
      String extension = "";
      if (!StringHelper.IsNullOrEmpty(name)) {
        name = GetLeafName(name);
      }
      if (StringHelper.IsNullOrEmpty(name)) {
        name = defaultName;
      }
      // Searching from index 1 keeps a leading dot in the base name rather than treating the whole
      // name as an extension.
      int dot = name.IndexOf(".", 1, StringComparison.Ordinal);
      if (dot > -1) {
        basePath = Path.Combine(directory, StringHelper.SubstringRange(name, 0, dot));
        extension = StringHelper.SubstringFrom(name, dot);
      }
      else {
        basePath = Path.Combine(directory, name);
        extension = "";
      }
      String path = basePath + extension;
      try {
        path = FindUniquePath(basePath, extension);
      }
      catch (Exception) {}
      return path;
    }
    /// <summary>
    /// Keeps the text after the last '/', '\\' or ':', dropping any directory or drive part of a
    /// name supplied by the sender. A leaf made only of dots and spaces, such as "..", becomes
    /// empty.
    /// </summary>
    private static String GetLeafName(String name) {
      if (name == null) {
        return null;
      }
      int separator = name.LastIndexOfAny(new char[] {'/', '\\', ':'});
      String leaf = name.Substring(separator + 1);
      return leaf.Trim('.', ' ').Length == 0 ? "" : leaf;
    }
    /// <summary>
    /// Tries basePath plus extension, then -duplicate-1, -2 and so on. For example, with out.edi
    /// and out-duplicate-1.edi present, it returns out-duplicate-2.edi. Checking and creating are
    /// separate steps, which is why callers hold fileLock around both.
    /// </summary>
    private static String FindUniquePath(String basePath, String extension) {
      String path = basePath + extension;
      FileHandle file = new FileHandle(path);
      for (int index = 1; file.Exists(); index++) {
        path = basePath + "-duplicate-" + index + extension;
        file = new FileHandle(path);
      }
      return path;
    }
    /// <summary>
    /// Checks the receiver's requirements after decoding, each failure raising 773: AS2-To must
    /// equal RequireAS2To when that is set, and signing, encryption, RSASSA-PSS and RSAES-OAEP must
    /// be present when required. The last four also set bit 64, reported as
    /// insufficient-message-security. With a work directory, every remaining MIME part is then
    /// moved there under a unique name.
    /// </summary>
    private void ValidateAndStoreAttachments() {
      // An exact, case-sensitive comparison with the incoming AS2-To.
      if (!requiredAs2To.Equals("") && !as2To.Equals(requiredAs2To)) {
        String message = "Post to unkown trading partner " + as2To + ". Post was from " + as2From + ".";
        throw new ArchiveException(773, message);
      }
      if (requireSign && GetSignatureType().Equals("")) {
        processingErrors |= 64;
        String message = "A signature was expected and not provided.";
        throw new ArchiveException(773, message);
      }
      if (requireEncrypt && GetEncryptionType().Equals("")) {
        processingErrors |= 64;
        String message = "Encryption was expected, and an unencrypted message was received.";
        throw new ArchiveException(773, message);
      }
      if (requirePss && !"RSASSA-PSS".Equals(senderSignatureScheme)) {
        processingErrors |= 64;
        String message = "RSASSA-PSS signature scheme was expected, and an " + (StringHelper.IsNullOrEmpty(senderSignatureScheme) ? "unsigned" : senderSignatureScheme + " scheme") + " message was received.";
        throw new ArchiveException(773, message);
      }
      if (requireOaep && !"RSAES-OAEP".Equals(this.encryptionPaddingScheme)) {
        processingErrors |= 64;
        String message = "RSAES-OAEP encryption padding scheme was expected, and an " + (StringHelper.IsNullOrEmpty(this.encryptionPaddingScheme) ? "unencrypted" : this.encryptionPaddingScheme + " scheme") + " message was received.";
        throw new ArchiveException(773, message);
      }
      // Without a work directory, attachments stay wherever the parser put them.
      if (!workDirectory.Equals("")) {
        int storedCount = 0;
        try {
          ItemList parts = mimeParser.GetPartList();
          // A failure on one part is ignored here but not counted; the count check after the loop
          // turns any gap into error 774.
          for (int index = 0; index < parts.Count; index++) {
            MimePart part = (MimePart)parts[index];
            String sourcePath = part.GetFilePath();
            String partName = part.GetFileName();
            try {
              String targetPath;
              FileHandle source;
              FileHandle target;
              lock (fileLock) {
                targetPath = BuildUniqueFilePath(workDirectory, partName, "_attachment.dat");
                source = new FileHandle(sourcePath);
                target = new FileHandle(targetPath);
                part.SetFilePath(target.GetName());
                // The part's path is updated first and the file is placed while fileLock is held,
                // so no other receiver can choose the same unique name in between.
                // WriteInSituStatus later reads the updated path.
                SystemUtils.SamePath(source, target);
              }
              storedCount++;
            }
            catch (Exception) {
            }
          }
        }
        catch (Exception ex) {
          String message = "Unable to write the incoming data to the directory specified in partner profile:" + ArchiveException.DescribeException(ex);
          throw new ArchiveException(ex, 774, message);
        }
        // Fails with 774 when even one attachment could not be stored.
        if (storedCount != mimeParser.GetPartList().Count) {
          String message = "Unable to write incoming data.";
          throw new ArchiveException(774, message);
        }
        // After splitting, the combined .mime file named by fileName is deleted once its parts are
        // stored.
        if (processMimeHeaders && isMultipartRelated && payloadPart.GetTrailer() == null) {
          new FileHandle(fileName).Delete();
        }
      }
    }
    /// <summary>
    /// Returns the Etag header without quotes or angle brackets; ReceiveMessage sanitises it into
    /// the restart file name.
    /// </summary>
    private String GetETag() {
      String etag = CipherSettings.Unquote(GetHeader("Etag"));
      if (etag.StartsWith("<", StringComparison.Ordinal)) {
        etag = StringHelper.SubstringFrom(etag, 1);
      }
      if (etag.EndsWith(">", StringComparison.Ordinal)) {
        etag = StringHelper.SubstringRange(etag, 0, etag.Length-1);
      }
      return etag;
    }
    /// <summary>
    /// Main receive path. It resets per-message results, opens RequestFile when one is set, reads
    /// headers, then either spools a resumable upload or checks for a duplicate. Inside the try it
    /// checks the receipt request, starts request logging and routes by Content-Type. Archive
    /// failures are logged, the InSitu status is written and the request stream closed in finally,
    /// then the failure is rethrown. Attachments are stored and the duplicate marker recorded only
    /// on success.
    /// </summary>
    public void ReceiveMessage() {
      signWithSecondary = false;
      encryptionType = "";
      signatureType = "";
      compressionType = 0;
      mdnMessageId = null;
      requestType = 0;
      // With UseCryptoAPI the configured sender signature algorithm is kept rather than cleared.
      if (!useCryptoApi) {
        senderSignatureAlgorithm = "";
      }
      senderSignatureScheme = "";
      bool fromFile = false;
      // A RequestFile takes priority over any stream set by SetRequestBody.
      if (!StringHelper.IsNullOrEmpty(requestFile)) {
        try {
          requestStream = new FileReadStream(requestFile);
          fromFile = true;
        }
        catch (IOException ex) {
          throw new ArchiveException(751, ArchiveException.DescribeException(ex));
        }
      }
      EnsureRequestPresent();
      // Cleared only after the request is known to exist; an earlier failure leaves the no-data
      // marker in place.
      processingErrors = 0;
      this.InitializeLog();
      // Request logging starts later in the try block unless the restart branch has already
      // started it.
      bool logRequestLater = true;
      String headers = this.GetRequestHeaders();
      // Resumable upload: only for a live request (no RequestFile) with a restart directory and an
      // Etag header. The body chunk is written into a file named after the Etag, at the
      // Content-Range start, and processing then reads the whole accumulated file.
      if (StringHelper.IsNullOrEmpty(requestFile) && restartLogDirectory.Length > 0 && HasHeader("etag")) {
        String etag = GetETag();
        String contentRange = GetHeader("Content-Range");
        long rangeStart = 0;
        long rangeEnd = 0;
        long totalLength = 0;
        if (contentRange.Length > 0) {
          // For "bytes 1000-1999/5000", the start is the text between "bytes" and the last '-'
          // (1000), the end lies between that '-' and '/', and the total follows '/'.
          int startIndex = contentRange.IndexOf("bytes", StringComparison.Ordinal) + "bytes".Length;
          int dashIndex = contentRange.LastIndexOf("-", StringComparison.Ordinal);
          int slashIndex = contentRange.IndexOf("/", StringComparison.Ordinal);
          rangeStart = StringHelper.ParseLong(StringHelper.SubstringRange(contentRange, startIndex, dashIndex).Trim());
          rangeEnd = StringHelper.ParseLong(StringHelper.SubstringRange(contentRange, dashIndex+1, slashIndex).Trim());
          totalLength = StringHelper.ParseLong(StringHelper.SubstringFrom(contentRange, slashIndex+1).Trim());
        }
        // The Etag keeps only letters, digits, '_' and '-'; dots are dropped rather than ending
        // the name.
        FileHandle restartFile = new FileHandle(Path.Combine(restartLogDirectory, SanitizeFileName(etag, false)));
        FileSink sink = null;
        try {
          FileHandle directory = new FileHandle(restartLogDirectory);
          if (!directory.Exists()) {
            directory.CreateDirectories();
          }
          if (HasLogCategory(RequestLogCategory)) {
            StartRequestLogging(fromFile);
          }
          logRequestLater = false;
          try {
            sink = new FileSink(restartFile, "rw");
            // Seeking to rangeStart makes a resumed chunk overwrite from its own offset; without a
            // range, writing starts at 0.
            if (contentRange.Length > 0 && rangeStart > 0) {
              sink.Seek(rangeStart);
            }
          }
          catch (IOException ex) {
            String message = "Unable to open restart log file " + restartFile.GetName() + ": " + ArchiveException.DescribeException(ex);
            throw new ArchiveException(775, message);
          }
          int count;
          byte[] buffer = new byte[65536];
          while ((count = requestStream.ReadInto(buffer, 0, buffer.Length)) > 0) {
            sink.WriteRange(buffer, 0, count);
          }
        }
        catch (IOException ex) {
          String message = "Unable to write log file " + restartFile.GetName() + ": " + ArchiveException.DescribeException(ex);
          throw new ArchiveException(701, message);
        }
        finally {
          // Closing the file or tee here also ends request logging for this chunk; a close error
          // becomes 304.
          if (fromFile || requestStream is TeeStream) {
            try {
              requestStream.CloseStream();
            }
            catch (Exception) {
              throw new ArchiveException(304, "Logging file failed to close.");
            }
          }
          if (sink != null) {
            try {
              sink.Close();
            }
            catch (Exception) {}
          }
        }
        // From here on, the accumulated restart file is the request, so the rest of processing
        // reads every chunk received so far.
        requestFile = restartFile.GetAbsolutePath();
        try {
          requestStream = new FileReadStream(requestFile);
          fromFile = true;
        }
        catch (IOException ex) {
          throw new ArchiveException(751, ArchiveException.DescribeException(ex));
        }
      }
      else {
        // A result of 1 means a marker for this Message-Id exists. The method sets a warning and
        // returns before decoding. processingErrors is 0 at this point, so BuildDisposition gives
        // "processed/Warning: duplicate-document" and the MIC is the one loaded from the marker.
        if (detectDuplicates) {
          if (CheckDuplicateMessage(false) == 1) {
            this.SetMdnWarning("duplicate-document");
            if (HasLogCategory(StatusLogCategory)) {
              logger.WriteString(".log", "Duplicate document detected.\r\n");
            }
            return;
          }
        }
      }
      ArchiveException failure = null;
      try {
        // Copies the configured InSitu directories onto the directory object before searching, so
        // configuration changes made since the last message take effect.
        if (inSituDirectory != null) {
          inSituDirectory.SetRequestDir(inSituRequestDir);
          inSituDirectory.SetPayloadDir(inSituPayloadDir);
          inSituDirectory.SetStatusDir(inSituStatusDir);
          inSituDirectory.SetArchiveDir(inSituArchiveDir);
          inSituDirectory.SetLogDir(inSituLogDir);
          inSituDirectory.SetMyId(inSituMyId);
          inSituFile = GetInSituFile();
          if (inSituFile != null) {
            StartInSituLogging(fromFile);
            // The signer certificate named in the InSitu file is resolved against the request
            // directory and replaces any configured signerCert.
            if (inSituFile.SignerCertFile != null && inSituFile.SignerCertFile != "") {
              signerCert = new CertStoreSettings(Path.Combine(inSituRequestDir, inSituFile.SignerCertFile));
            }
          }
        }
        // A requested receipt protocol must mention pkcs7-signature; otherwise bit 16 is set and
        // 733 is thrown unless errorProcessingFlags has bit 16.
        if (!StringHelper.IsNullOrEmpty(signedReceiptProtocol) && signedReceiptProtocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) == -1) {
          processingErrors |= 16;
          if ((errorProcessingFlags & 16) == 0) {
            String message = "Unsupported signature protocol " + signedReceiptProtocol + " requested.";
            throw new ArchiveException(733, message);
          }
        }
        // The MIC request is accepted when it is empty or mentions a known name in either
        // spelling. For example, "optional, sha-256" passes, while "optional, sha3-256" matches
        // none, sets bit 32 and throws 734 unless bit 32 is in errorProcessingFlags.
        if (StringHelper.IsNullOrEmpty(signedReceiptMicAlg) || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha1", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-1", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("md5", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-256", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha256", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-384", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha384", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-512", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha512", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha-224", StringComparison.Ordinal) != -1 || signedReceiptMicAlg.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("sha224", StringComparison.Ordinal) != -1) {
        }
        else {
          processingErrors |= 32;
          if ((errorProcessingFlags & 32) == 0) {
            String message = "Unsupported MIC algorithm(s) requested.";
            throw new ArchiveException(734, message);
          }
        }
        String contentTypeLower = contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        // Started after the receipt checks, so a request rejected by them is not copied to the
        // .req log.
        if (logRequestLater && HasLogCategory(RequestLogCategory)) {
          StartRequestLogging(fromFile);
        }
        // multipart/encrypted is refused outright with 711.
        if (contentTypeLower.StartsWith("multipart/encrypted", StringComparison.Ordinal)) {
          String message = "The AS2 message was encrypted with an unknown protocol.";
          throw new ArchiveException(711, message);
        }
        // Signed or pkcs7-mime content, or any message when signing or encryption is required,
        // goes through the decoder. An unsecured message then fails inside the decoder rather than
        // in the plain path.
        if (contentTypeLower.StartsWith("multipart/signed", StringComparison.Ordinal) || contentTypeLower.StartsWith("application/pkcs7-mime", StringComparison.Ordinal) || requireEncrypt || requireSign) {
          DecodeSecureMessage(payloadPart.GetTrailer());
          // From here, headers are the decoded inner headers, so the Content-Disposition file name
          // below comes from the inner part.
          headers = decoder.GetOriginalHeaders();
        }
        else {
          // Plain path: the multipart/related flag and CEM detection come from the outer
          // Content-Type.
          if (contentTypeLower.IndexOf("multipart/related", StringComparison.Ordinal) != -1) {
            isMultipartRelated = true;
          }
          isCertExchange = contentTypeLower.IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0;
          // A plain CEM is processed in memory only when it is also multipart/related; any other
          // plain body is read through ReadPlainPayload.
          if (isMultipartRelated && isCertExchange) {
            byte[] certExchangeData = ReadCertExchangePayload(requestStream);
            this.ProcessCertExchange(certExchangeData, this.GetRequestHeaders());
          }
          else {
            if (contentTypeLower.IndexOf("disposition-notification", StringComparison.Ordinal) != -1) {
              logNotes += "WARNING!!! This looks like an AsyncMDN, please ensure your partner is posting to the correct URL.";
            }
            this.ReadPlainPayload();
          }
        }
        // The in-memory body is released once its content has been consumed.
        messageBody = ByteConstants.DefaultKey;
        if (!isCertExchange) {
          mimeParser.ClearDocument();
          // Splits a multipart/related payload only when MIME headers are processed and the
          // payload went to a file or memory rather than to a caller stream.
          if (processMimeHeaders && isMultipartRelated && payloadPart.GetTrailer() == null) {
            mimeParser.SetRootName(headers);
            // A file payload is first given a .mime name, which frees the original name for the
            // extracted main part, and is then parsed from disk; otherwise the bytes held in
            // memory are parsed.
            if (payloadPath.Length > 0) {
              FileHandle source = new FileHandle(fileName);
              FileHandle target = new FileHandle(fileName + ".mime");
              SystemUtils.SamePath(source, target);
              fileName = target.GetAbsolutePath();
              mimeParser.SetContentBytes(StringHelper.StringToBytes(fileName));
              mimeParser.ProcessFile();
            }
            else {
              mimeParser.SetContentBytes(payloadPart.IsEnabled());
              mimeParser.ProcessMemory();
            }
            // The first part becomes the main payload and is removed from the list, so
            // ValidateAndStoreAttachments handles only the remaining parts.
            ItemList parts = mimeParser.GetPartList();
            if (parts.Count > 0) {
              TransportEndpoint firstPart = (TransportEndpoint)parts[0];
              parts.RemoveAt(0);
              payloadPart.SetContentType(firstPart.GetContentType());
              // The payload path uses only the leaf of the first part's name, placed under the
              // work directory.
              payloadPath = Path.Combine(workDirectory, GetLeafName(firstPart.GetFileName()));
              payloadPart.SetContentName(payloadPath);
              payloadPart.SetDescription(payloadPath);
              // The first part goes to the caller's trailer stream when there is one, otherwise to
              // the work directory under a unique name (default "edi.data"), otherwise it stays in
              // memory with its charset.
              if (payloadPart.GetTrailer() != null) {
                firstPart.SetOutputStream(payloadPart.GetTrailer());
              }
              else if (workDirectory.Length > 0) {
                try {
                  String sourcePath = firstPart.GetFilePath();
                  String partName = firstPart.GetFileName();
                  try {
                    lock (fileLock) {
                      String targetPath = BuildUniqueFilePath(workDirectory, partName, "edi.data");
                      FileHandle sourceFile = new FileHandle(sourcePath);
                      FileHandle targetFile = new FileHandle(targetPath);
                      payloadPart.SetContentName(targetPath);
                      SystemUtils.SamePath(sourceFile, targetFile);
                    }
                  }
                  catch (Exception) {
                    throw;
                  }
                }
                catch (Exception ex) {
                  String message = "Unable to write the incoming data to the directory specified in partner profile:" + ArchiveException.DescribeException(ex);
                  throw new ArchiveException(ex, 774, message);
                }
              }
              else {
                payloadPart.SetContent(firstPart.GetContentBytes());
                payloadPart.SetCharset(firstPart.GetCharset());
              }
            }
          }
          else {
            // A non-related payload decoded into a separate temp directory is moved to the work
            // directory. Any -duplicate- suffix from the temp name is stripped first, then the
            // name is made unique in the target.
            if (decodeTempDirectory.Length > 0 && !decodeTempDirectory.Equals(workDirectory)) {
              lock (fileLock) {
                FileHandle decodedFile = new FileHandle(fileName);
                if (!StringHelper.IsNullOrEmpty(fileName)) {
                  String cleanName = StripDuplicateSuffix(decodedFile.GetName());
                  FileHandle targetFile = new FileHandle(BuildUniqueFilePath(workDirectory, cleanName, "edi.data"));
                  payloadPart.SetContentName(targetFile.GetAbsolutePath());
                  SystemUtils.SamePath(decodedFile, targetFile);
                }
              }
            }
            // fileName becomes the filename parameter of Content-Disposition, with encoded words
            // decoded, so from here it names what the sender called the file rather than where it
            // was stored.
            fileName = GetFilenameFromDisposition(MimeHeaderEncoder.DecodeWords(StringHelper.FindHeaderValue(headers, "content-disposition")));
            payloadPath = fileName;
          }
        }
      }
      catch (ArchiveException ex) {
        // Only ArchiveException is caught and logged; other exceptions propagate after the finally
        // block has still run.
        LogError(ArchiveException.DescribeException(ex));
        failure = ex;
      }
      finally {
        // With an InSitu file, status files are written on both success and failure.
        if (inSituFile != null) {
          WriteInSituStatus(failure);
        }
        else {
          debugInfo += "[AS2Receiver] Finished with ParseRequest. ";
        }
        // Closing a file or tee stream finishes the request capture. A close error after a
        // successful parse is ignored.
        if (fromFile || requestStream is TeeStream) {
          try {
            requestStream.CloseStream();
          }
          catch (Exception) {
            if (failure != null) {
              throw new ArchiveException(304, "Logging file failed to close.");
            }
          }
        }
        // Written in finally, so the summary covers failed messages too.
        this.WriteSummaryLog();
      }
      if (failure != null) {
        throw failure;
      }
      // CEM messages skip attachment storage and duplicate recording.
      if (!isCertExchange) {
        if (inSituMyId.Equals("")) {
          this.ValidateAndStoreAttachments();
        }
        // The marker is recorded only now, when the MIC is known, so a later duplicate can send
        // the same MIC.
        if (detectDuplicates) {
          CheckDuplicateMessage(true);
        }
      }
    }
    /// <summary>
    /// Uses a marker file named after the encoded Message-Id in the duplicates folder, or in the
    /// log directory. Returns 1 when the marker exists, after loading its stored MIC into
    /// receivedMic. Returns 0 when record is true and a new marker was written. Returns 2
    /// otherwise: errors, an unreadable marker (which is deleted), a failed create, or a lookup
    /// with record false and no marker.
    /// </summary>
    private int CheckDuplicateMessage(bool record) {
      try {
        String folder = GetReceivedFileName().Trim();
        if (!StringHelper.IsNullOrEmpty(duplicatesFolder)) {
          folder = duplicatesFolder;
        }
        // One trailing separator is removed so the separator added below is not doubled.
        if (folder.EndsWith("\\", StringComparison.Ordinal) || folder.EndsWith("/", StringComparison.Ordinal)) {
          folder = StringHelper.SubstringRange(folder, 0, folder.Length-1);
        }
        TextBuilder2 pathBuilder = new TextBuilder2();
        pathBuilder.Append(folder + FileHandle.GetSeparator());
        // AddMdnHeader appends the encoded id, giving for example folder, separator, then
        // {encoded-id} when quoting is on. The brace wrapping is part of the name, so
        // QuoteEncodedMessageId must stay unchanged between runs.
        if (AddMdnHeader(pathBuilder, "MessageId")) {
          FileHandle marker = new FileHandle(pathBuilder.ToText());
          if (marker.Exists()) {
            StreamWrapper stream = null;
            try {
              stream = new FileReadStream(marker);
              byte[] buffer = new byte[256];
              ByteBuffer data = new ByteBuffer();
              int count = stream.ReadInto(buffer, 0, buffer.Length);
              while (count > 0) {
                data.AppendRange(buffer, 0, count);
                count = stream.ReadInto(buffer, 0, buffer.Length);
              }
              // The marker's whole content becomes the MIC, so an empty marker gives an empty MIC
              // and no Received-Content-MIC line.
              receivedMic = data.ToArray();
              stream.CloseStream();
              stream = null;
            }
            catch (Exception) {
              if (stream != null) {
                stream.CloseStream();
              }
              marker.Delete();
              return 2;
            }
            return 1;
          }
          // CreateNewFile succeeds only for a new file. When there is no MIC, the marker is left
          // empty but still counts as recorded.
          if (record && marker.CreateNewFile()) {
            StreamWrapper stream = null;
            try {
              if (receivedMic != null && receivedMic.Length > 0) {
                stream = new FileWriteStream(marker);
                stream.Write(receivedMic);
                stream.FlushStream();
                stream.CloseStream();
                stream = null;
              }
            }
            catch (Exception) {
              if (stream != null) {
                stream.CloseStream();
              }
              marker.Delete();
              return 2;
            }
            return 0;
          }
        }
      }
      catch (Exception) {}
      return 2;
    }
    /// <summary>
    /// Pads the header block to end in a blank line. The TeeStream copies everything read from the
    /// body into .req, preceded by the headers unless they go to the separate .headers file.
    /// </summary>
    private void StartRequestLogging(bool fromFile) {
      String headers = this.GetRequestHeaders();
      // For example, a block ending in one CRLF gets one more, while a block with no line ending
      // gets two.
      while (!headers.EndsWith("\r\n\r\n", StringComparison.Ordinal)) {
        headers += "\r\n";
      }
      if (this.logHeadersSeparately) {
        logger.WriteString(".headers", headers);
      }
      // The old stream is wrapped, not replaced, so reads still come from the same source.
      requestStream = new TeeStream(requestStream, logger, ".req", this.logHeadersSeparately ? null : headers, fromFile);
    }
    /// <summary>
    /// Drops the disposition type before the first ';' and returns the filename parameter from the
    /// rest. For example, "attachment; filename=po.edi" gives the value for filename.
    /// </summary>
    private String GetFilenameFromDisposition(String disposition) {
      int separator = disposition.IndexOf(";", StringComparison.Ordinal);
      if (separator > 0) {
        disposition = StringHelper.SubstringFrom(disposition, separator + 1);
      }
      ItemList facts = MlstFact.ParseFacts(disposition);
      String name = MlstFact.FindFactValue(facts, "filename");
      return name;
    }
    /// <summary>
    /// Streams the unsecured body through a HashingWriter into a MimePartStream, so the MIC covers
    /// exactly the bytes the part parser receives. The part is saved in the decode temp or work
    /// directory, or to the trailer stream, and copied to .dat when payload logging is on. Errors
    /// become an ArchiveException: bit 2048 for a 304 write failure, bit 128 when no other bit is
    /// set.
    /// </summary>
    private void ReadPlainPayload() {
      StreamWrapper payloadLog;
      try {
        payloadLog = null;
        if (HasLogCategory(PayloadLogCategory)) {
          payloadLog = new DigestTeeStream(null, logger, ".dat");
        }
        MimePartStream partStream = new MimePartStream(decodeTempDirectory.Length > 0 ? decodeTempDirectory : workDirectory, this.GetRequestHeaders(), false, payloadLog, payloadPart.GetTrailer(), (LogSinkBase)(this));
        HashingWriter hasher = null;
        // Uses the negotiated algorithm, or sha1 when none was negotiated, so a plain message
        // always gets a MIC.
        String micAlgorithm = GetMicAlgorithm();
        if (StringHelper.IsNullOrEmpty(micAlgorithm)) {
          micAlgorithm = "sha1";
        }
        try {
          hasher = new HashingWriter(micAlgorithm, (StreamWrapper)partStream);
          int count;
          byte[] buffer = new byte[4096];
          while ((count = requestStream.ReadBuffer(buffer)) > 0) {
            hasher.WriteRange(buffer, 0, count);
          }
          hasher.CloseStream();
        }
        catch (Exception ex) {
          String message = "Cannot calculate MIC: " + ArchiveException.DescribeException(ex);
          throw new ArchiveException(ex, 751, message);
        }
        receivedMic = StringHelper.Base64Encode(hasher.GetHash(), false);
        fileName = partStream.GetSavedPath();
        payloadPath = fileName;
        payloadPart.SetContent(partStream.GetExtractedBytes());
        payloadPart.SetContentType(partStream.GetContentType());
        payloadPart.SetFileName(partStream.GetContentName());
        payloadPart.SetDescription(payloadPath);
        payloadPart.SetRawContentName(fileName);
      }
      catch (Exception ex) {
        // A 304 from the part stream is a write failure, reported as "Unable to write incoming
        // file".
        if (ex is ArchiveException && ((ArchiveException)ex).GetCode() == 304) {
          processingErrors |= 2048;
        }
        else if (processingErrors == 0) {
          processingErrors |= 128;
        }
        throw new ArchiveException(ex, ArchiveException.DescribeException(ex));
      }
    }
    /// <summary>
    /// Like ReadPlainPayload, but always uses SHA1, keeps the part in memory (no directory, no
    /// trailer stream) and returns the extracted bytes for ProcessCertExchange.
    /// </summary>
    private byte[] ReadCertExchangePayload(StreamWrapper input) {
      StreamWrapper payloadLog = null;
      if (HasLogCategory(PayloadLogCategory)) {
        payloadLog = new DigestTeeStream(null, logger, ".dat");
      }
      MimePartStream partStream = new MimePartStream("", this.GetRequestHeaders(), false, payloadLog, (StreamWrapper)null, (LogSinkBase)(this));
      HashingWriter hasher = null;
      try {
        // Fixed to SHA1 for CEM messages, whatever algorithm was negotiated.
        hasher = new HashingWriter("SHA1", (StreamWrapper)partStream);
        int count;
        byte[] buffer = new byte[4096];
        while ((count = input.ReadBuffer(buffer)) > 0) {
          hasher.WriteRange(buffer, 0, count);
        }
        hasher.CloseStream();
      }
      catch (Exception ex) {
        String message = "Cannot calculate MIC: " + ArchiveException.DescribeException(ex);
        throw new ArchiveException(ex, 751, message);
      }
      receivedMic = StringHelper.Base64Encode(hasher.GetHash(), false);
      byte[] data = partStream.GetExtractedBytes();
      return data;
    }
    /// <summary>
    /// Parses the CEM MIME bytes, reads the first cert-exchange XML part to learn the document
    /// type, then imports every certs-only pkcs7-mime part. With CEMCertDir set, each certificate
    /// also gets a .cer file; file problems are reported through NotifyReply 306, and the import
    /// continues without a file. Type 1 raises the request event and type 2 the response event, and
    /// each also sets requestType.
    /// </summary>
    private void ProcessCertExchange(byte[] data, String headers) {
      mimeParser.ClearDocument();
      mimeParser.SetRootName(headers);
      mimeParser.SetContentBytes(data);
      mimeParser.ProcessMemory();
      ItemList parts = mimeParser.GetPartList();
      int documentType = 0;
      // Only the first XML part is parsed; any later ones are ignored.
      for (int index = 0; index < parts.Count; index++) {
        TransportEndpoint part = (TransportEndpoint)parts[index];
        String partType = part.GetContentType();
        if (partType.IndexOf("application/ediint-cert-exchange+xml", StringComparison.Ordinal) >= 0) {
          documentType = certExchangeDocument.ParseDocument(StringHelper.BytesToString(part.GetContentBytes()));
          break;
        }
      }
      for (int index = 0; index < parts.Count; index++) {
        TransportEndpoint part = (TransportEndpoint)parts[index];
        String partType = part.GetContentType();
        if (partType.IndexOf("application/pkcs7-mime", StringComparison.Ordinal) >= 0 && part.GetSmimeType().IndexOf("certs-only", StringComparison.Ordinal) >= 0) {
          String certPath = "";
          if (cemCertDir.Length > 0) {
            // For example, request id "R-1" and part "cert.pem" give "R-1_cert.pem", which is cut
            // at the first dot to "R-1_cert", giving "R-1_cert.cer".
            String certFileName = SanitizeFileName(certExchangeDocument.GetRequestId() + "_" + part.GetName(), true) + ".cer";
            certPath = Path.Combine(cemCertDir, certFileName);
            try {
              FileHandle certFile = new FileHandle(certPath);
              try {
                certPath = certFile.GetAbsolutePath();
              }
              catch (Exception) {}
              if (certFile.Exists()) {
                // An existing file is kept when OverwriteCEMCerts is off, and the import goes
                // ahead with an empty path. When the setting is on, the existing path is reused.
                if (!this.overwriteCemCerts) {
                  this.NotifyReply(306, "Failed to create local certificate file \"" + certPath + "\": It already exists.");
                  certPath = "";
                }
              }
              else {
                // CreateNewFile fails when the file appeared in the meantime; this is reported the
                // same way, without a file path.
                if (!certFile.CreateNewFile()) {
                  this.NotifyReply(306, "Failed to create local certificate file \"" + certPath + "\".");
                  certPath = "";
                }
              }
            }
            catch (IOException ex) {
              this.NotifyReply(306, "Failed to create local certificate file \"" + certPath + "\": " + ArchiveException.DescribeException(ex));
              certPath = "";
            }
          }
          try {
            certExchangeDocument.ImportCertificate(part.GetName(), part.GetContentBytes(), certPath);
          }
          catch (ArchiveException ex) {
            // A certificate file already created is removed when its import fails, and the failure
            // is then rethrown.
            if (certPath.Length > 0) {
              try {
                new FileHandle(certPath).Delete();
              }
              catch (Exception) {}
            }
            throw ex;
          }
        }
      }
      // Other document types, including 0 when no XML part was found, raise no event.
      if (documentType == 1) {
        requestType = 1;
        OnMdnMessage(certExchangeDocument.GetRequestId(), as2From);
      }
      else if (documentType == 2) {
        requestType = 2;
        OnMdnWarning(certExchangeDocument.GetRequestId(), as2From);
      }
    }
    /// <summary>
    /// Writes the custom value for name in place of a default and marks its index, so the final
    /// loop in BuildDispositionReport does not repeat it. Only the first entry with that name is
    /// used.
    /// </summary>
    private bool AppendCustomMdnField(String name, TextBuilder2 builder, bool[] used) {
      int index = mdnHeaderNames.IndexOf(name);
      if (index != -1) {
        builder.Append(name + ": " + (string)mdnHeaderValues[index] + "\r\n");
        used[index] = true;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Keeps letters, digits, '_' and '-'. With stopAtDot it stops at the first dot, otherwise dots
    /// are skipped. For example, "a.b/c" gives "a" or "abc". The result can be empty.
    /// </summary>
    private static String SanitizeFileName(String name, bool stopAtDot) {
      String result = "";
      for (int index = 0; index < name.Length; index++) {
        char current = name[index];
        if ((current == '.' && stopAtDot)) {
          break;
        }
        if (current == '_' || current == '-' || char.IsLetterOrDigit(current)) {
          result += current;
        }
      }
      return result;
    }
    /// <summary>
    /// A forcing mdnMicAlgorithm value (2, 3, 5 to 8) wins and 4 means no MIC. Otherwise the parsed
    /// sender request is used. Failing that, 1 gives sha1, 9 gives sha-256, and anything else gives
    /// none. An empty result means the decoder gets hash id 0 and the MDN has no
    /// Received-Content-MIC line.
    /// </summary>
    private String GetMicAlgorithm() {
      String requested = null;
      if (!signedReceiptMicAlg.Equals("")) {
        requested = CipherSettings.ParseMicAlgorithm(signedReceiptMicAlg, null);
      }
      if (mdnMicAlgorithm == 3) {
        return "md5";
      }
      if (mdnMicAlgorithm == 2) {
        return "sha1";
      }
      if (mdnMicAlgorithm == 5) {
        return "sha-256";
      }
      if (mdnMicAlgorithm == 6) {
        return "sha-384";
      }
      if (mdnMicAlgorithm == 7) {
        return "sha-512";
      }
      if (mdnMicAlgorithm == 8) {
        return "sha-224";
      }
      if (mdnMicAlgorithm == 4) {
        return "";
      }
      if (requested != null) {
        return requested;
      }
      if (mdnMicAlgorithm == 1) {
        return "sha1";
      }
      if (mdnMicAlgorithm == 9) {
        return "sha-256";
      }
      return "";
    }
    /// <summary>
    /// signatureProtocolType 1 always signs and 2 never signs; otherwise signing follows whether
    /// the sender asked for pkcs7-signature.
    /// </summary>
    private String GetReceiptSignatureProtocol() {
      int requested = 0;
      if (signedReceiptProtocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("pkcs7-signature", StringComparison.Ordinal) != -1) {
        requested = 1;
      }
      if (signatureProtocolType == 1) {
        return "pkcs7-signature";
      }
      if (signatureProtocolType == 2) {
        return "";
      }
      if (requested == 1) {
        return "pkcs7-signature";
      }
      return "";
    }
    /// <summary>
    /// Builds the human-readable part from processingErrors minus the bits masked by
    /// errorReportingFlags: success text plus any warning, a fixed sentence for the untouched
    /// no-data marker, or one line per failed check. Bits 64, 256, 512 and 1024 add no line, so an
    /// error value of 64 alone gives only the heading. Success text uses the overridable addresses;
    /// failure text uses the raw AS2 fields.
    /// </summary>
    private String BuildMdnText() {
      // For example, processingErrors 9 with reporting flags 8 leaves 1, so only the decryption
      // line is written.
      long errors = processingErrors & ~errorReportingFlags;
      if (errors == 0) {
        String text = "The incoming message from " + GetFromAddress() + " to " + GetToAddress() + " with Id " + messageId + " was received successfully. This is not a guarantee that the message has been processed by the receiving translator.\r\n";
        if (!mdnWarning.Equals("")) {
          text = text + "\r\nA warning has occurred: " + mdnWarning;
        }
        return text;
      }
      else if ((errors == 32 * 8 * 8 * 8)) {
        // Reached only when the marker bit is the only one left, meaning ReceiveMessage never got
        // past EnsureRequestPresent.
        return "No EDI data has been processed.";
      }
      {
        String text = "The incoming message from " + as2From + " to " + as2To + " with Id " + messageId + " was NOT processed successfully. The following error(s) have occurred:\r\n";
        if ((errors & 16) != 0) {
          text += "\r\nAn unsupported signature protocol was requested.";
        }
        if ((errors & 32) != 0) {
          text += "\r\nUnsupported MIC algorithms were requested.";
        }
        if ((errors & 1) != 0) {
          text += "\r\nThe message could not be decrypted.";
        }
        if ((errors & 8) != 0) {
          text += "\r\nThe sender could not be authenticated.";
        }
        if ((errors & 4) != 0) {
          text += "\r\nThe message integrity check failed.";
        }
        if ((errors & 2) != 0) {
          text += "\r\nThe message could not be decompressed.";
        }
        if ((errors & 2048) != 0) {
          text += "\r\nUnable to write incoming file.";
        }
        if ((errors & 128) != 0) {
          text += "\r\nUnexpected processing error.";
        }
        text += "\r\n";
        return text;
      }
    }
    /// <summary>
    /// Starts with an action-mode prefix chosen by mdnSendingMode (other values give none), then
    /// reports only the highest-priority condition: format, MIC, decryption, authentication,
    /// integrity, decompression, security, unexpected, the filename cases, write. For example,
    /// errors 1|8 give "processed/Error: decryption-failed". The no-data marker alone matches
    /// nothing and falls through to unexpected-processing-error.
    /// </summary>
    private String BuildDisposition() {
      String disposition = "";
      if (mdnSendingMode == 0) {
        disposition += "automatic-action/MDN-sent-automatically; ";
      }
      else if (mdnSendingMode == 1) {
        disposition += "manual-action/MDN-sent-automatically; ";
      }
      else if (mdnSendingMode == 2) {
        disposition += "manual-action/MDN-sent-manually; ";
      }
      // Uses the same masking as BuildMdnText, so the text part and the disposition always agree
      // about which bits count.
      long errors = processingErrors & ~errorReportingFlags;
      if (errors == 0 && StringHelper.IsNullOrEmpty(mdnWarning)) {
        return disposition + "processed";
      }
      if (errors == 0) {
        return disposition + "processed/Warning: " + mdnWarning;
      }
      if ((errors & 16) != 0) {
        return disposition + "failed/Failure: unsupported format";
      }
      if ((errors & 32) != 0) {
        return disposition + "failed/Failure: unsupported MIC-algorithms";
      }
      if ((errors & 1) != 0) {
        return disposition + "processed/Error: decryption-failed";
      }
      if ((errors & 8) != 0) {
        return disposition + "processed/Error: authentication-failed";
      }
      if ((errors & 4) != 0) {
        return disposition + "processed/Error: integrity-check-failed";
      }
      if ((errors & 2) != 0) {
        return disposition + "processed/Error: decompression-failed";
      }
      if ((errors & 64) != 0) {
        return disposition + "processed/Error: insufficient-message-security";
      }
      if ((errors & 128) != 0) {
        return disposition + "processed/Error: unexpected-processing-error";
      }
      if ((errors & 256) != 0) {
        return disposition + "failed/Failure: Duplicate-filename-encountered, payload rejected";
      }
      if ((errors & 512) != 0) {
        return disposition + "failed/Failure: Illegal filename, payload rejected";
      }
      if ((errors & 1024) != 0) {
        return disposition + "failed/Failure: Filename for payload not provided, payload rejected";
      }
      if ((errors & 2048) != 0) {
        return disposition + "failed/Failure: Unable to write incoming file";
      }
      return disposition + "processed/Error: unexpected-processing-error";
    }
    /// <summary>
    /// Empty when no MIC algorithm applies or no MIC was computed, so the report simply omits the
    /// field.
    /// </summary>
    private String BuildReceivedMicLine() {
      String algorithm = GetMicAlgorithm();
      if (!algorithm.Equals("")) {
        String mic = BuildReceivedMicHeader();
        if (!StringHelper.IsNullOrEmpty(mic)) {
          return "Received-Content-MIC: " + mic;
        }
      }
      return "";
    }
    /// <summary>
    /// Overridable so a subclass can change the addresses shown in the success text and in the
    /// recipient fields.
    /// </summary>
    protected internal virtual String GetFromAddress() {
      String address = as2From;
      return address;
    }
    protected internal virtual String GetToAddress() {
      String address = as2To;
      return address;
    }
    /// <summary>
    /// Writes the disposition-notification fields in a fixed order. A custom entry with the same
    /// name replaces each default, and custom entries not used are appended at the end. Both
    /// recipient fields carry the quoted AS2-To of the incoming message.
    /// </summary>
    private String BuildDispositionReport() {
      TextBuilder2 report = new TextBuilder2();
      bool[] used = new bool[mdnHeaderNames.Count];
      for (int index = 0; index < used.Length; index++) {
        used[index] = false;
      }
      if (!this.AppendCustomMdnField("Reporting-UA", report, used)) {
        if (reportingUa != null) {
          if (!reportingUa.Equals("")) {
            report.Append("Reporting-UA: " + reportingUa + "\r\n");
          }
        }
      }
      this.AppendCustomMdnField("Reporting-UA", report, used);
      this.AppendCustomMdnField("MDN-Gateway", report, used);
      // Both recipient defaults use the address this receiver was posted to, in rfc822 form.
      if (!this.AppendCustomMdnField("Original-Recipient", report, used)) {
        report.Append("Original-Recipient: rfc822;" + CipherSettings.Quote(GetToAddress()) + "\r\n");
      }
      if (!this.AppendCustomMdnField("Final-Recipient", report, used)) {
        report.Append("Final-Recipient: rfc822;" + CipherSettings.Quote(GetToAddress()) + "\r\n");
      }
      if (!this.AppendCustomMdnField("Original-Message-ID", report, used)) {
        report.Append("Original-Message-ID: " + messageId + "\r\n");
      }
      if (!this.AppendCustomMdnField("Disposition", report, used)) {
        // A fixed MDNDisposition setting overrides the computed disposition entirely, errors
        // included.
        report.Append("Disposition: " + (StringHelper.IsNullOrEmpty(mdnDisposition) ? BuildDisposition() : mdnDisposition) + "\r\n");
      }
      if (!this.AppendCustomMdnField("Received-Content-MIC", report, used)) {
        report.Append(BuildReceivedMicLine());
      }
      // Custom fields whose names matched no standard field go after all of them, in the order
      // they were added.
      for (int index = 0; index < used.Length; index++)
      {
        if(!used[index])
        {
          report.Append(mdnHeaderNames[index] + ": " + mdnHeaderValues[index] + "\r\n");
        }
      }
      return report.ToText();
    }
    /// <summary>
    /// Swaps direction for the reply: the outgoing AS2-From header carries the incoming AS2-To and
    /// the other way round. It also ensures there is a Message-ID. With none set, one is generated
    /// from "@" plus the incoming AS2-From; an existing one goes through SetMdnMessageId again,
    /// which leaves it without brackets.
    /// </summary>
    private String BuildAs2Headers() {
      String headers = "";
      if (this.as2FromHeaderName != null && this.as2FromHeaderName.Length > 0) {
        headers = headers + this.as2FromHeaderName + ": " + CipherSettings.Quote(as2To) + "\r\n";
        headers = headers + as2ToHeaderName + ": " + CipherSettings.Quote(as2From) + "\r\n";
        headers = headers + this.as2VersionHeaderName + ": " + as2Version + "\r\n";
        headers = headers + this.ediintFeaturesHeaderName + ": " + SupportedFeatures + "\r\n";
        headers = headers + "Subject: " + smtpSubject + "\r\n";
        headers += "Content-Description: MIME Message\r\n";
        // For example, AS2-From "PARTNER.A" gives an id of the form unique@PARTNER_A.
        if (mdnMessageId == null) {
          SetMdnMessageId("@" + as2From);
        }
        else {
          SetMdnMessageId(mdnMessageId);
        }
        headers = headers + "Message-ID: " + FormatMdnMessageId() + "\r\n";
      }
      return headers;
    }
    /// <summary>
    /// Builds and stores the MDN; nothing is transmitted here. It assembles a multipart/report with
    /// a text part and a disposition-notification part, signs it when a signed receipt is wanted
    /// and a certificate exists, and saves headers, body, report, text and MIC in mdnReceipt. A
    /// report starting with '@' is used as is, without the '@'; any other report is appended to the
    /// generated one. Empty text means BuildMdnText is used.
    /// </summary>
    public virtual void SendMdn(String headers, String report, String text) {
      if ((report == null || !report.StartsWith("@", StringComparison.Ordinal))) {
        // Read as (report is null or non-empty) ? report : "". A null report is concatenated as
        // nothing, so an empty or null value adds nothing to the generated report.
        report = BuildDispositionReport() + (report == null || report.Length > 0 ? report : "");
      }
      else {
        report = StringHelper.SubstringFrom(report, 1);
      }
      if (text == null || text.Length == 0) {
        text = BuildMdnText();
      }
      if (headers == null) {
        headers = "";
      }
      MimeDocument mdnDocument = new MimeDocument(null, base.Owner);
      mdnDocument.SetDontFoldHeaders(true);
      mdnDocument.GetPartList().Add(new MimePart("Content-Type: text/plain", StringHelper.Utf8Bytes(text)));
      mdnDocument.GetPartList().Add(new MimePart("Content-Type: message/disposition-notification", StringHelper.Utf8Bytes(report)));
      // A fixed boundary keeps the signed bytes the same for the same content.
      mdnDocument.SetBoundary("MDNBoundary");
      mdnDocument.SaveToMemory();
      String contentTypeHeader = "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"" + mdnDocument.GetBoundary() + "\"\r\n";
      String protocol = GetReceiptSignatureProtocol();
      byte[] body = ByteConstants.DefaultKey;
      // Signs only when pkcs7-signature is chosen and a certificate is available; otherwise the
      // unsigned report becomes the body.
      if (StringHelper.EqualsIgnoreCase(protocol, "pkcs7-signature") && (certificate != null || receiptSigningCertificate != null)) {
        SmimeProcessor2 signer = new SmimeProcessor2(null, base.Owner);
        if (useCryptoApi)
        {
          signer.Config("UseCryptoAPI=true");
        }
        signer.SetUsePss(usePss);
        // receiptSigningCertificate is preferred over certificate for signing, and
        // receiptAlternateCertificate over rolloverCertificate as the recipient. SignWithSecondary
        // uses secondaryCertificate alone.
        if (!signWithSecondary) {
          if (receiptSigningCertificate == null) {
            signer.SetSigningCertificate(certificate);
          }
          else {
            signer.SetSigningCertificate(receiptSigningCertificate);
          }
          if (receiptAlternateCertificate == null) {
            signer.SetRecipientCertificate(rolloverCertificate);
          }
          else {
            signer.SetRecipientCertificate(receiptAlternateCertificate);
          }
        }
        else {
          signer.SetSigningCertificate(secondaryCertificate);
        }
        signer.SetInputBytes(mdnDocument.GetContentBytes());
        signer.SetHeaders(contentTypeHeader);
        // Uppercased for the signer, for example "SHA-256"; it is empty when GetMicAlgorithm
        // returns none.
        signer.SetHashAlgorithm(GetMicAlgorithm().ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        signer.SetIncludeSignatureHeaders(this.wrapDigestInfo);
        signer.Sign();
        // The signer's headers replace the report Content-Type, so the outer type becomes the
        // signed wrapper around the report.
        contentTypeHeader = signer.GetInternalHeaders();
        body = signer.GetOutputBytes();
      }
      else {
        body = mdnDocument.GetContentBytes();
      }
      // Header order: AS2 identity headers, then content type, then any headers supplied by the
      // caller.
      headers = BuildAs2Headers() + contentTypeHeader + headers;
      String mic = "";
      if (receivedMic != null && receivedMic.Length > 0) {
        mic = StringHelper.BytesToAscii(receivedMic);
      }
      mdnReceipt = new MimeMessage(CipherSettings.FormatHeaders(headers), body, report, text, mic);
      protocol = GetReceiptSignatureProtocol();
      // Checked only after mdnReceipt is stored, so an unsigned receipt still exists when error
      // 741 is thrown.
      if (StringHelper.EqualsIgnoreCase(protocol, "pkcs7-signature") && certificate == null && receiptSigningCertificate == null) {
        String message = "The control has been configured to create a signed receipt, but a cert was not specified, or was not found.";
        throw new ArchiveException(741, message);
      }
    }
    /// <summary>
    /// Receive failures are reported, not thrown, so an MDN describing them is still built. SendMdn
    /// errors are reported as well, with exceptions other than ArchiveException wrapped as 801, and
    /// the request is completed in every case.
    /// </summary>
    public virtual void ProcessMdnRequest() {
      try {
        this.ReceiveMessage();
      }
      catch (ArchiveException ex) {
        ReportException(ex);
      }
      // Runs after a failed receive too; processingErrors then carries the bits that produce the
      // failure disposition.
      try {
        SendMdn("", "", "");
      }
      catch (Exception ex) {
        if (ex is ArchiveException) ReportException(ex);
        else ReportException(new ArchiveException(801, ArchiveException.DescribeException(ex)));
      }
      base.CompleteRequest();
    }
    /// <summary>
    /// Each transport uses HTTP 1.1 and a fixed user-agent string; ResetState calls this again so a
    /// new transport gets the same defaults.
    /// </summary>
    private static DnsHttpTransportBase CreateTransport(As2Receiver receiver, Object owner) {
      DnsHttpTransportBase transport = new DnsHttpTransportBase(receiver, owner);
      transport.SetHttpVersion("1.1");
      transport.SetUserAgent("IPWorks EDI AS2Receiver Component - www.component-vendor.example");
      return transport;
    }
    /// <summary>
    /// Matches on the incoming AS2-From and AS2-To; a subclass may choose the file differently.
    /// </summary>
    protected internal virtual InSituFile GetInSituFile() {
      InSituFile file = FindInSituFile(as2From, as2To);
      return file;
    }
    /// <summary>
    /// Static, so it is shared by every receiver in the process, and it serialises choosing a
    /// unique name and placing the file.
    /// </summary>
    static object fileLock = new object();
    internal InSituFile FindInSituFile(String from, String to)
    {
      return FindInSituFileInDir(from, to, true, inSituDirectory, ref debugInfo);
    }
    /// <summary>
    /// Scans the request directory's *.xml files, loading each one. A file matches when from
    /// contains its sender id and to contains its receiver id (swapped when not receiving); because
    /// this is a substring test, an empty id matches anything. The newest LastWriteTime wins. The
    /// winner is copied to the archive directory and deleted, so each file is used once. Load
    /// errors are added to log and skipped.
    /// </summary>
    internal static InSituFile FindInSituFileInDir(String from, String to, bool receiving, InSituDirectory directory, ref String log) {
      log = log + "[AS2Receiver, InSitu] Looking for InSitu File from " + from + ".\r\n";
      DirectoryInfo requestDirectory = new DirectoryInfo(directory.GetRequestDir());
      FileInfo[] files = requestDirectory.GetFiles("*.xml");
      InSituFile found = null;
      long latest = 0;
      int foundIndex = -1;
      for (int index = 0; index < files.Length; index++) {
        FileInfo file = files[index];
        try {
          log = log + "[AS2Receiver, InSitu] Examining file in directory : " + file.FullName + "\r\n";
          InSituFile candidate = directory.LoadFile(file.FullName);
          String fileFrom = receiving ? candidate.SenderId : candidate.ReceiverId;
          String fileTo = receiving ? candidate.ReceiverId : candidate.SenderId;
          log = log + "[AS2Receiver, InSitu] Looking for " + from + "; this file from " + fileFrom + " to " + fileTo + ".\r\n";
          // For example, from "ACME-AS2" matches a file whose sender id is "ACME".
          if (from.IndexOf(fileFrom, StringComparison.Ordinal) > -1 && to.IndexOf(fileTo, StringComparison.Ordinal) > -1) {
            log = log + "[AS2Receiver, InSitu] Timestamp is " + file.LastWriteTime.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ".\r\n";
            long timestamp = file.LastWriteTime.Ticks;
            // Strictly greater, so among files with equal timestamps the first one listed wins.
            if (timestamp > latest) {
              latest = timestamp;
              foundIndex = index;
              found = candidate;
            }
          }
        }
        catch (Exception ex) {
          String previous = log;
          log = previous + "[AS2Receiver, InSitu] An InSitu error has occured. " + ex.Message + "\r\n\r\nDebug info: \r\n" + directory.DebugInfo;
        }
      }
      if (foundIndex == -1) {
        return null;
      }
      FileInfo foundFile = files[foundIndex];
      log = log + "[AS2Receiver, InSitu] Returning the file " + foundFile.FullName + ".\r\n";
      // The archive directory is concatenated with the file name directly, so it must end with a
      // separator.
      File.Copy(foundFile.FullName, directory.GetArchiveDir() + foundFile.Name, true);
      File.Delete(foundFile.FullName);
      return found;
    }
    /// <summary>
    /// Encodes the text as UTF-8 and replaces any existing file.
    /// </summary>
    private void WriteTextFile(String path, String text) {
      WriteBytesFile(path, StringHelper.Utf8Bytes(text));
    }
    private void WriteBytesFile(String path, byte[] data) {
      FileStream stream = new FileStream(path, FileMode.Create);
      stream.Write(data, 0, data.Length);
      stream.Close();
    }
    /// <summary>
    /// A null entry never writes. A FailureOnly entry writes only when the message failed.
    /// </summary>
    private bool ShouldWriteStatus(InSituEntry entry, bool succeeded) {
      if (entry == null) {
        return false;
      }
      if (succeeded && entry.State == InSituEntryState.FailureOnly) {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Creates a .uld file named after the plan's request entry id, writes the headers and a
    /// delimiter into it, then wraps requestStream so the body is copied into it as it is read. The
    /// log directory is concatenated directly, so it must end with a separator.
    /// </summary>
    private void StartInSituLogging(bool fromFile) {
      String logDir = inSituDirectory.GetLogDir();
      InSituPlan plan = inSituFile.Plan;
      String path = logDir + plan.RequestEntry.Id + ".uld";
      FileStream file = new FileStream(path, FileMode.Create);
      byte[] headerBytes = StringHelper.Utf8Bytes(this.GetRequestHeaders());
      file.Write(headerBytes, 0, headerBytes.Length);
      // Writes the two-byte delimiter between the headers and the body in the .uld file.
      file.Write(ByteConstants.HeaderDelimiter, 0, 2);
      requestStream = new ForwardingStream(requestStream, (StreamWrapper)(Stream)file, fromFile);
    }
    /// <summary>
    /// Writes InSitu result files into the log directory: an empty receipt .sts, the payload and
    /// attachments as .uld files, and _P or _N .sts files for decryption, signature, decompression
    /// and each expected file name, with the failure message in _N files. Decryption passes when
    /// bit 1 is clear, signature when bits 4 and 8 are clear (mask 12), decompression when bit 2 is
    /// clear.
    /// </summary>
    private void WriteInSituStatus(ArchiveException failure) {
      String message = "";
      if (failure != null) {
        message = failure.GetMessage();
        lastInSituError = message;
      }
      debugInfo = debugInfo + "[AS2Receiver, InSitu] After-parse report. Message: " + message + "\r\n";
      InSituPlan plan = inSituFile.Plan;
      if (plan == null) {
        return;
      }
      String logDir = inSituDirectory.GetLogDir();
      // Evaluated as a success, so a FailureOnly receipt entry is never written.
      if (ShouldWriteStatus(plan.ReceiptEntry, true)) {
        String path = logDir + plan.ReceiptEntry.Id + ".sts";
        this.WriteTextFile(path, "");
      }
      bool succeeded = failure == null;
      // Expects at least one upload entry. The payload is written to .wip and then renamed, so the
      // .uld name appears only when the file is complete.
      if (ShouldWriteStatus((InSituUpload)plan.UploadEntries[0], succeeded)) {
        String path = logDir + ((InSituUpload)plan.UploadEntries[0]).Id + ".uld";
        String workPath = logDir + ((InSituUpload)plan.UploadEntries[0]).Id + ".wip";
        if (payloadPart != null) {
          byte[] content = payloadPart.IsEnabled();
          if (content != null && content.Length > 0) {
            WriteBytesFile(workPath, payloadPart.IsEnabled());
            File.Move(workPath, path);
          }
          else if (payloadPart.GetContentName().Length > 0) {
            // With nothing in memory, the stored payload file is moved instead; Path.Combine keeps
            // ContentName as it is when it is already absolute.
            File.Move(Path.Combine(workDirectory, payloadPart.GetContentName()), path);
          }
        }
      }
      // Attachments are moved only when their count is exactly one less than the upload entries,
      // so entry i pairs with attachment i-1.
      if (plan.UploadEntries.Count > 1 && mimeParser.GetPartList().GetCount() == plan.UploadEntries.Count - 1) {
        for (int index = 1; index < plan.UploadEntries.Count; index++) {
          InSituUpload upload = (InSituUpload)plan.UploadEntries[index];
          if (ShouldWriteStatus(upload, succeeded)) {
            String path = logDir + upload.Id + ".uld";
            File.Move(((TransportEndpoint)mimeParser.GetPartList().GetAt(index-1)).GetFilePath(), path);
          }
        }
      }
      if (ShouldWriteStatus(plan.DecryptionEntry, succeeded)) {
        if (!encryptionType.Equals("")) {
          bool passed = (processingErrors & 1) == 0;
          String path = logDir + plan.DecryptionEntry.Id + (passed ? "_P" : "_N") + ".sts";
          this.WriteTextFile(path, passed ? "" : message);
        }
      }
      if (ShouldWriteStatus(plan.SignatureEntry, succeeded)) {
        if (!signatureType.Equals("")) {
          bool passed = (processingErrors & 12) == 0;
          String path = logDir + plan.SignatureEntry.Id + (passed ? "_P" : "_N") + ".sts";
          this.WriteTextFile(path, passed ? "" : message);
        }
      }
      if (ShouldWriteStatus(plan.DecompressionEntry, succeeded)) {
        if (compressionType != 0) {
          bool passed = (processingErrors & 2) == 0;
          String path = logDir + plan.DecompressionEntry.Id + (passed ? "_P" : "_N") + ".sts";
          this.WriteTextFile(path, passed ? "" : message);
        }
      }
      // Entry 0 is compared with the payload path and entry i with attachment i-1, after trimming
      // quotes and spaces; the comparison is exact and case-sensitive. For example, expected
      // "po.edi" and received "\"po.edi\"" pass.
      for (int index = 0; index < plan.FileNameEntries.Count; index++) {
        InSituEntry entry = (InSituEntry)plan.FileNameEntries[index];
        if (ShouldWriteStatus(entry, succeeded)) {
          String expected = (string)inSituFile.ExpectedFileNames[index];
          String received;
          if (index == 0) {
            received = payloadPath.ToString().Trim('"', ' ');
          }
          else {
            received = ((TransportEndpoint)mimeParser.GetPartList().GetAt(index-1)).GetFileName().Trim('"', ' ');
          }
          bool passed = expected.Equals(received);
          String path = logDir + entry.Id + (passed ? "_P" : "_N") + ".sts";
          this.WriteTextFile(path, passed ? "" : "Expected " + expected + "; received " + received);
        }
      }
    }
    /// <summary>
    /// Category names matched by HasLogCategory; LogOptions is lowercased so it can match them.
    /// </summary>
    protected internal static String LogAllOption = "all";
    protected internal static String StatusLogCategory = "status";
    protected internal static String ErrorsLogCategory = "errors";
    protected internal static String RequestLogCategory = "request";
    protected internal static String PayloadLogCategory = "payload";
    protected internal static String MdnLogCategory = "mdn";
    /// <summary>
    /// Sent in the EDIINT-Features header of every MDN built by BuildAs2Headers.
    /// </summary>
    static String SupportedFeatures = "CEM, multiple-attachments";
  }
}
