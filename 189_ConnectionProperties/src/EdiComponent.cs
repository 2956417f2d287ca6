/*
 * Processes an incoming ebMS 3 / AS4 message for derived components: it holds the configuration,
 * the fields read from the Messaging header, and a SoapSecurityProcessor that does the MIME and
 * WS-Security work. SendMessage resets the processor, feeds it InputStream and parses the header
 * into fields (ParseState 1). ParseRequest then runs security processing, enforces
 * RequireSignature and RequireEncryption, and calls ProcessParts, which copies each payload out
 * and builds a receipt through CreateReceipt (ParseState 2, then 3). ParseSetting exposes most
 * options as named string settings. Local failures become ebMS error entries in ErrorList, and
 * ResetState restores defaults between messages.
 */
namespace ConnectionProperties {
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    
    /// <summary>
    /// Base class for the remaining IPWorks EDI components.
    /// </summary>
    internal abstract class EdiComponent : FeedWriterBase, NIL, ISecurityEventSink {
        
        // Local Instance Variables
        private string componentName = "";
        private string defaultFileName = "";
        /// <summary>
        /// Fallback certificate handed to SetFallbackCertificate in ParseRequest and OnSigningCert.
        /// The RolloverCertSubject setting builds it from the rollover store fields, and ResetState
        /// does not clear it.
        /// </summary>
        private CertificateEntry rolloverCert = null;
        /// <summary>
        /// Built by the RolloverSigningCertSubject setting from the rollover signing store fields;
        /// in this code it is only read back through that setting.
        /// </summary>
        private CertificateEntry rolloverSigningCert = null;
        /// <summary>
        /// When non-empty, ProcessParts writes each payload that has no preset encoded body to a
        /// file in this folder instead of to memory. ResetState empties it.
        /// </summary>
        private string tempDirectory = "";
        /// <summary>
        /// Set to 1 by every non-zero Profile and back to 0 by ResetState; no range check is made
        /// on it.
        /// </summary>
        private int compressionLevel = 0;
        /// <summary>
        /// Exposed as the CompressXmlPayloads setting; ResetState sets it back to true.
        /// </summary>
        private bool compressPayloads = true;
        /// <summary>
        /// Default algorithm choices. The URI-valued fields hold XML Encryption identifiers, which
        /// the matching setters produce from short aliases such as RSA-OAEP or ConcatKDF.
        /// </summary>
        private string encryptionAlgorithm = "AES128GCM";
        private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
        /// <summary>
        /// Empty until Profile 3 or the KeyAgreementMethod setting sets it. The value stored is the
        /// one read back from the processor after it has accepted the input.
        /// </summary>
        private string keyAgreementMethod = "";
        private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        private string concatKdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string rsaHashAlgorithm = "SHA256";
        private string referenceHashAlgorithm = "SHA256";
        private string mgfHashAlgorithm = "SHA256";
        private string oaepParams = "";
        /// <summary>
        /// Turns on the message-id files kept by CheckMessageIdFile: ParseRequest looks them up and
        /// ProcessParts creates them. Profile 1 enables it, and it requires a non-empty
        /// TempPathValue or ParseRequest throws 1218.
        /// </summary>
        private bool detectDuplicates = false;
        /// <summary>
        /// Set by ParseRequest when a file already exists for the message, pull or receipt id.
        /// Processing still continues, so this flag and the ERROR log line are the only record of
        /// the duplicate.
        /// </summary>
        private bool isDuplicate = false;
        /// <summary>
        /// Text placed after '@' in ids made by GenerateMessageId. It is changed through the
        /// IdRight setting and kept across ResetState.
        /// </summary>
        private string idRight = "nsoftware";
        private string soapPrefix = "soapenv";
        /// <summary>
        /// Prefix used for the Receipt element that BuildReceipt writes. ParseMessagingHeader
        /// replaces it with the prefix of the received Messaging element and falls back to eb3 when
        /// that prefix is empty.
        /// </summary>
        private string ebPrefix = "eb3";
        
        // Internal Variables
        protected internal int ExchangeMode2 = 0;
        /// <summary>
        /// Last value accepted by Profile, from 0 to 3. ResetState returns it to 0 but does not
        /// undo the options a profile set.
        /// </summary>
        protected internal int Profile2 = 0;
        /// <summary>
        /// Id of the parsed UserMessage, set through SetMessageId. BuildFileName fills it with a
        /// generated id when it is asked for the MessageId key while this is empty.
        /// </summary>
        protected internal string MessageId2 = "";
        /// <summary>
        /// Copy of the id from the latest UserMessage MessageInfo, assigned together with
        /// MessageId2 and cleared by both reset methods.
        /// </summary>
        protected internal string LastMessageId = "";
        protected internal string Timestamp = "";
        protected internal string RefToMessageId = "";
        /// <summary>
        /// While true, SetMessageId does not move log files. ParseUserMessage clears it before
        /// setting each new id, so a %messageid% log name is re-evaluated for every message.
        /// </summary>
        protected internal bool MessageIdSet = false;
        /// <summary>
        /// Returned by the read-only MessageTimestampSent setting; in this code only ResetState
        /// writes it.
        /// </summary>
        protected internal string MessageTimestampSent = "";
        /// <summary>
        /// MessageInfo id and timestamp of a SignalMessage that carried a PullRequest. The Pull
        /// fields that follow are filled by ParsePullRequest from that request's children.
        /// </summary>
        protected internal string PullMessageId = "";
        protected internal string PullMessageTimestamp = "";
        protected internal string PullRefToMessageId = "";
        protected internal string PullConversationId2 = "";
        protected internal string PullAgreementRef2 = "";
        protected internal string PullService2 = "";
        protected internal string PullServiceType = "";
        protected internal string PullAction = "";
        /// <summary>
        /// Ids and timestamps of the last receipt and error signals. They are written at the end of
        /// ParseSignalMessage and cleared by ResetReceiptState and ResetState.
        /// </summary>
        protected internal string ReceiptMessageId = "";
        protected internal string ReceiptTimestamp = "";
        protected internal string ErrorMessageId = "";
        protected internal string ErrorTimestamp = "";
        protected internal string ReceiptRefId = "";
        protected internal string ReceiptPayloadId = "";
        /// <summary>
        /// Sender and receiver parties. Each PartyId becomes a (text, type) pair, and the Role text
        /// is stored through SetNamespaceUri. The FromId, FromIdType, ToId and ToIdType settings
        /// read and write these pairs by index.
        /// </summary>
        protected internal NameValueList FromParty2 = new NameValueList(true);
        protected internal NameValueList ToParty2 = new NameValueList(false);
        /// <summary>
        /// Collaboration fields read from CollaborationInfo. AgreementRef with its type and pmode
        /// is optional there, while Service, Action and ConversationId are required.
        /// </summary>
        protected internal string AgreementRef = "";
        protected internal string AgreementRefType = "";
        protected internal string AgreementRefPMode = "";
        protected internal string ServiceName = "";
        protected internal string ServiceType = "";
        protected internal string Action = "";
        protected internal string ConversationId = "";
        /// <summary>
        /// Message partition channel. When set before parsing, ParseUserMessage compares it with
        /// the received mpc attribute and adopts the received value on a mismatch. ParsePullRequest
        /// overwrites it from the PullRequest.
        /// </summary>
        protected internal string Mpc = "";
        /// <summary>
        /// Exposed through the EncryptMessaging setting and cleared by ResetState.
        /// </summary>
        protected internal bool EncryptMessaging = false;
        /// <summary>
        /// Gets one PropertyEntry per Property element of MessageProperties.
        /// </summary>
        protected internal NodeList MessageProperties = new NodeList();
        /// <summary>
        /// Gets one EdiPayload per PartInfo, in document order. ProcessParts and the EDIDataPartId
        /// setting index this list directly.
        /// </summary>
        protected internal NodeList PayloadParts = new NodeList();
        /// <summary>
        /// Holds ErrorDetail entries from two sources: Error signals in received messages, and
        /// local failures mapped by AddProcessingError. ProcessParts logs every entry, and
        /// ThrowReceiveErrors turns the matching ones into an exception.
        /// </summary>
        protected internal NodeList ErrorList = new NodeList();
        /// <summary>
        /// Receipt built by BuildReceipt: its identifier value is the referenced message id and its
        /// identifier type is the receipt XML. ProcessParts builds a new receipt only when this is
        /// null or IsComplete reports true.
        /// </summary>
        protected internal PartyIdentifier ReceiptList = new PartyIdentifier();
        /// <summary>
        /// Receipt content read from a Receipt signal by ParseReceiptSignal. A new object replaces
        /// it on each receipt, so only the last receipt read is kept.
        /// </summary>
        protected internal PartyIdentifier ReceiptNode = new PartyIdentifier();
        /// <summary>
        /// When true, InputStream is handed to ZL, then dropped, and this flag is cleared.
        /// SendMessage does this on a processing failure and ParseRequest does it in its finally
        /// block, so the step runs at most once per stream.
        /// </summary>
        protected internal bool CloseInputStream = false;
        private CertificateEntry certificate = null;
        /// <summary>
        /// Name or URI stored by SigningAlgorithm after the processor has accepted the value.
        /// </summary>
        private string signingAlgorithm = "SHA256";
        /// <summary>
        /// Given to the processor as its encryption certificate in ParseRequest and OnSigningCert.
        /// </summary>
        private CertificateEntry decryptionCertificate = null;
        /// <summary>
        /// Configured signing certificate. If it is still null after ParseRequest's security step,
        /// the certificate the processor reports is stored here, and ResetState does not clear it.
        /// </summary>
        private CertificateEntry signingCertificate = null;
        private NodeList certificates = new NodeList();
        /// <summary>
        /// Set by ParseUserMessage and cleared by ResetReceiptState. ProcessParts copies payloads
        /// and creates a receipt only while it is true.
        /// </summary>
        private bool hasUserMessage = false;
        /// <summary>
        /// Exposed as CloseStreamAfterProcessing; ResetState sets it back to true.
        /// </summary>
        private bool closeStreamAfterProcessing = true;
        /// <summary>
        /// Log filter passed to the processor. ResetState does not change it.
        /// </summary>
        private string logOptions = "all";
        /// <summary>
        /// Debug writer shared by WriteLog and the processor. Its file name and folder drive log
        /// renaming and the duplicate-detection folder.
        /// </summary>
        protected internal IDebugWriter EdiLog2 = null;
        /// <summary>
        /// Allowed range is 0 (ERROR), 1 (INFO) and 2 (DEBUG). WriteLog drops messages above this
        /// level.
        /// </summary>
        private int logLevel = 1;
        protected internal ByteStream InputStream = null;
        private byte[] requestBytes = EmptyBytes.f;
        /// <summary>
        /// Entries kept through the DebugSymmetricKeys accessors; SendMessage passes their
        /// serialized form to ParseMultipart.
        /// </summary>
        protected internal NodeList DebugKeyHolder2 = new NodeList();
        /// <summary>
        /// BufferRequest, UseStatusCodeOnly and WarnOnReceiptFailure are exposed through
        /// ParseSetting here and are not read elsewhere in this code.
        /// </summary>
        protected internal bool BufferRequest = true;
        protected internal bool UseStatusCodeOnly = false;
        protected internal bool WarnOnReceiptFailure = false;
        /// <summary>
        /// Set by the TempPath setting and passed to SetMimeHeaders in SendMessage and
        /// ParseRequest. It is separate from tempDirectory, and ResetState clears it.
        /// </summary>
        protected internal string TempFolder = "";
        /// <summary>
        /// Checked by ParseRequest only for messages whose type has the UserMessage bit. Profiles 2
        /// and 3 set both to true.
        /// </summary>
        private bool requireEncryption = false;
        private bool requireSignature = false;
        /// <summary>
        /// ContentProfile2, ResponseStatus2, ProxyHost2 and UseNonce2 only store these values, and
        /// ResetState restores their defaults.
        /// </summary>
        private string contentProfile = "";
        private int responseStatus = 0;
        private string proxyHost = "";
        private bool useNonce = true;
        /// <summary>
        /// Name of the PartProperties property that ParseUserMessage treats as the payload file
        /// name.
        /// </summary>
        private string filenameProperty = "";
        /// <summary>
        /// Bit set filled while parsing: 1 for a PullRequest, 2 for a UserMessage, 4 for a Receipt
        /// and 8 for an Error. For example, a message with a UserMessage and a Receipt signal gives
        /// 2 | 4 = 6. It is cleared only by ResetState.
        /// </summary>
        private int messageType = 0;
        private bool attachXmlFiles = true;
        /// <summary>
        /// When true, ThrowReceiveErrors leaves severity 0 (warning) entries out of the exception
        /// it builds.
        /// </summary>
        private bool allowWarnings = false;
        /// <summary>
        /// Progress of the current message: 0 after reset, 1 once the header is read (or its 1201
        /// error deferred), 2 once ParseRequest has passed its checks, 3 once a receipt exists.
        /// ParseRequest and CreateReceipt use it to avoid repeating work.
        /// </summary>
        protected internal int ParseState = 0;
        /// <summary>
        /// Processor doing MIME, security and message text work; created in the constructor and
        /// reset by SendMessage and ResetState.
        /// </summary>
        protected internal SoapSecurityProcessor EdiMessage = null;
        /// <summary>
        /// A 1201 header error from SendMessage kept for later. ParseRequest re-runs
        /// ParseMessagingHeader after security processing while this is set, then clears it.
        /// </summary>
        protected internal EdiException ParseError = null;
        /// <summary>
        /// Token reference formats; stored without validation, and ResetState sets both back to 0.
        /// </summary>
        private int signingTokenFormat = 0;
        private int encryptionTokenFormat = 0;
        private bool buildInclusiveNamespaces = true;
        /// <summary>
        /// Chooses canonicalized or plain node text for receipt content; see TransformReceipt.
        /// </summary>
        private bool transformReceipt = true;
        private bool normalizeIssuerSubject = true;
        /// <summary>
        /// Only stored and read back here; Profile 3 sets it to true.
        /// </summary>
        private bool forceSigningCert = true;
        private bool quoteFilename = true;
        /// <summary>
        /// Signed element references copied from the processor by ParseRequest; readable by index
        /// through WsseHeaderPayloadNode.
        /// </summary>
        private NodeList wsseHeaderPayloadNodes = new NodeList();
        /// <summary>
        /// Stored without validation and not touched by ResetState.
        /// </summary>
        private int contentTransferEncoding = 4;
        /// <summary>
        /// Trusted issuer list given to SetTrustedIssuers. The SignerCACert setting either appends
        /// to it or replaces it, and ResetState keeps it.
        /// </summary>
        private NodeList signerCaCerts = new NodeList();
        /// <summary>
        /// Passed to SetAllowUntrustedChain in ParseRequest.
        /// </summary>
        private bool verifySignerCertChain = false;
        /// <summary>
        /// TTL and signTTL are only stored and read back by their settings in this code.
        /// </summary>
        private int ttl = 0;
        private bool signTtl = false;
        private bool enableSendingSoap = false;
        /// <summary>
        /// Gates OnLog(string, byte[]): bytes are forwarded to the string OnLog only while this is
        /// true.
        /// </summary>
        private bool fireLogInEvent = false;
        private bool enableTokenReferenceTokenType = false;
        /// <summary>
        /// Passed to SetVerifyReferences in ParseRequest.
        /// </summary>
        private bool useTransformedXmlAttachment = true;
        /// <summary>
        /// Entries of the form DebugSymmetricKey=value added by that setting. SendMessage gives
        /// each to the processor, and only ResetState clears them.
        /// </summary>
        private NodeList debugSettings = new NodeList();
        /// <summary>
        /// Rollover store fields are read only when the matching ...CertSubject setting runs, so
        /// the store, type and password must be set before the subject.
        /// </summary>
        private string rolloverCertStore = "";
        private string rolloverCertStorePassword = "";
        private int rolloverCertStoreType = 0;
        private string rolloverSigningCertStore = "";
        private string rolloverSigningCertStorePassword = "";
        private int rolloverSigningCertStoreType = 0;
        
        /// <summary>
        /// Creates an instance of IPWorksEDI.
        /// </summary>
        public EdiComponent(string name, object owner, object context) : 
                base(owner, context) {
            // The debug writer is created before the processor so that the processor can be given
            // the same writer WriteLog uses, right after it is built.
            this.componentName = name;
            this.EdiLog2 = new IDebugWriter(this);
            this.EdiMessage = new SoapSecurityProcessor(this, context);
            this.EdiMessage.SetDebugWriter(this.EdiLog2);
            this.QA("1.1");
            this.QG("IPWorks EDI " + name + " Component - www.nsoftware.com");
            this.Profile2 = 0;
            this.ebPrefix = "eb3";
            this.soapPrefix = "soapenv";
            this.enableSendingSoap = false;
        }
        
        /// <summary>
        /// Stored without validation and exposed as the ContentTransferEncoding setting; ResetState
        /// leaves it unchanged.
        /// </summary>
        public int ContentTransferEncoding2() {
            return this.contentTransferEncoding;
        }
        
        public void ContentTransferEncoding2(int value) {
            this.contentTransferEncoding = value;
        }
        
        /// <summary>
        /// The Pull accessors back the Pull* settings. ParsePullRequest fills these fields from a
        /// received PullRequest, and ResetState clears them.
        /// </summary>
        public string PullRefToMessageId2() {
            return this.PullRefToMessageId;
        }
        
        /// <summary>
        /// The RefToMessageId of the PullRequest.
        /// </summary>
        public void PullRefToMessageId2(string value) {
            this.PullRefToMessageId = value;
        }
        
        public string PullConversationId() {
            return this.PullConversationId2;
        }
        
        /// <summary>
        /// The ConversationId of the PullRequest.
        /// </summary>
        public void PullConversationId(string value) {
            this.PullConversationId2 = value;
        }
        
        public string PullAgreementRef() {
            return this.PullAgreementRef2;
        }
        
        /// <summary>
        /// The AgreementRef of the PullRequest.
        /// </summary>
        public void PullAgreementRef(string value) {
            this.PullAgreementRef2 = value;
        }
        
        public string PullService() {
            return this.PullService2;
        }
        
        /// <summary>
        /// The Service of the PullRequest.
        /// </summary>
        public void PullService(string value) {
            this.PullService2 = value;
        }
        
        public string PullServiceType2() {
            return this.PullServiceType;
        }
        
        /// <summary>
        /// When acting as a pull client, this is the optional PullRequest Service type.
        /// </summary>
        public void PullServiceType2(string value) {
            this.PullServiceType = value;
        }
        
        public string PullAction2() {
            return this.PullAction;
        }
        
        /// <summary>
        /// When acting as a pull client, this is the optional PullRequest Action.
        /// </summary>
        public void PullAction2(string value) {
            this.PullAction = value;
        }
        
        /// <summary>
        /// Number of signed-element entries; ParseRequest sets it from the processor's signed
        /// element count.
        /// </summary>
        public int WsseHeaderPayloadNodesCount() {
            return this.wsseHeaderPayloadNodes.Count;
        }
        
        /// <summary>
        /// The length for the WsseHeaderPayloadNodes array.
        /// </summary>
        public void WsseHeaderPayloadNodesCount(int count) {
            // ParseRequest calls this before writing entries by index. The indexed setter skips
            // any index at or past Count, so entries can only be written within the length
            // Truncate leaves.
            this.wsseHeaderPayloadNodes.Truncate(count);
        }
        
        public string WsseHeaderPayloadNode(int index) {
            // Out-of-range indexes, including negative ones, yield an empty string rather than an
            // exception.
            if (index < 0 || index >= this.wsseHeaderPayloadNodes.Count) {
                return "";
            }
            return (string)this.wsseHeaderPayloadNodes[index];
        }
        
        /// <summary>
        /// Used to specify which parts of the HTTP/SOAP message to include in the WS-Security signature.
        /// </summary>
        public void WsseHeaderPayloadNode(int index, string value) {
            // Writes outside the current Count are silently ignored, so the count must be set
            // first to add entries.
            if (index >= 0 && index < this.wsseHeaderPayloadNodes.Count) {
                this.wsseHeaderPayloadNodes.SetItem(value, index);
            }
        }
        
        public void QuoteFilename(bool value) {
            this.quoteFilename = value;
        }
        
        public bool QuoteFilename() {
            return this.quoteFilename;
        }
        
        /// <summary>
        /// Only stored and read back through the normalizeIssuerSubject setting in this code;
        /// ResetState sets it to true.
        /// </summary>
        public bool NormalizeIssuerSubject() {
            return this.normalizeIssuerSubject;
        }
        
        public void NormalizeIssuerSubject(bool value) {
            this.normalizeIssuerSubject = value;
        }
        
        /// <summary>
        /// Chooses how receipt content is made in BuildReceipt and ParseReceiptSignal: true uses
        /// XmlSecurityHelper with exclusive C14N on a path into the message text, false uses the
        /// reader's text for the node.
        /// </summary>
        public bool TransformReceipt() {
            return this.transformReceipt;
        }
        
        public void TransformReceipt(bool value) {
            this.transformReceipt = value;
        }
        
        /// <summary>
        /// Only stored and read back through BuildInclusiveNamespaces here; ResetState restores
        /// true.
        /// </summary>
        public bool BuildInclusiveNamespaces() {
            return this.buildInclusiveNamespaces;
        }
        
        public void BuildInclusiveNamespaces(bool value) {
            this.buildInclusiveNamespaces = value;
        }
        
        /// <summary>
        /// No range check is made. Profile 2 sets 1, Profile 3 sets 3, and ResetState restores 0.
        /// </summary>
        public int SigningTokenFormat() {
            return this.signingTokenFormat;
        }
        
        /// <summary>
        /// The format that should be used in the wsse:SecurityTokenReference element for the signing certificate.
        /// </summary>
        public void SigningTokenFormat(int value) {
            this.signingTokenFormat = value;
        }
        
        /// <summary>
        /// Profile 2 sets 1 and Profile 3 sets 0; there is no validation.
        /// </summary>
        public int EncryptionTokenFormat() {
            return this.encryptionTokenFormat;
        }
        
        /// <summary>
        /// The format that should be used in the wsse:SecurityTokenReference element for the encryption certificate.
        /// </summary>
        public void EncryptionTokenFormat(int value) {
            this.encryptionTokenFormat = value;
        }
        
        public string LogOptions2() {
            return this.logOptions;
        }
        
        /// <summary>
        /// The value is forwarded to SetLogFilter at once, and SendMessage applies it again after
        /// each processor reset. WriteLog asks the processor ShouldLog("log") before writing the
        /// log file.
        /// </summary>
        public void LogOptions2(string value) {
            this.logOptions = value;
            if (this.EdiMessage2() != null) {
                this.EdiMessage.SetLogFilter(value);
            }
        }
        
        public string FileNameTemplate() {
            // SetMessageId and UpdateLogFilesForParty search this value, lowercased, for the
            // %messageid% and %as4from% tokens.
            return this.EdiLog2.Q();
        }
        
        public void DefaultFileName2(string value) {
            this.defaultFileName = value;
        }
        
        /// <summary>
        /// Also called by ParseUserMessage to adopt the mpc of a received UserMessage when it
        /// differs from the configured one.
        /// </summary>
        public void Mpc2(string value) {
            this.Mpc = value;
        }
        
        public void CompressionLevel2(int value) {
            this.compressionLevel = value;
        }
        
        /// <summary>
        /// Stored only. Every non-zero profile sets AES128GCM, and ResetState restores it.
        /// </summary>
        public void EncryptionAlgorithm(string value) {
            this.encryptionAlgorithm = value;
        }
        
        /// <summary>
        /// Reached through both the RSAHashAlgorithm and OAEPRSAHashAlgorithm settings; profiles 1
        /// and 2 set SHA256.
        /// </summary>
        public void RsaHashAlgorithm2(string value) {
            this.rsaHashAlgorithm = value;
        }
        
        public string RsaHashAlgorithm2() {
            return this.rsaHashAlgorithm;
        }
        
        public string MgfHashAlgorithm() {
            return this.mgfHashAlgorithm;
        }
        
        /// <summary>
        /// Reached through the MGF1HashAlgorithm and OAEPMGF1HashAlgorithm settings. Profiles 1 and
        /// 2 set SHA256, but Profile 3 leaves it unchanged.
        /// </summary>
        public void MgfHashAlgorithm(string value) {
            this.mgfHashAlgorithm = value;
        }
        
        /// <summary>
        /// Stored as given and kept across ResetState.
        /// </summary>
        public void OaepParams(string value) {
            this.oaepParams = value;
        }
        
        public string OaepParams() {
            return this.oaepParams;
        }
        
        /// <summary>
        /// Stored without a range check; SendMessage and ProcessParts compare the value with 1 and
        /// 2.
        /// </summary>
        public void ExchangeMode(int value) {
            this.ExchangeMode2 = value;
        }
        
        /// <summary>
        /// Returns the field itself, so changes made through it are seen by BuildFileName, logging
        /// and the FromId settings.
        /// </summary>
        public NameValueList FromParty() {
            return this.FromParty2;
        }
        
        public NameValueList ToParty() {
            return this.ToParty2;
        }
        
        /// <summary>
        /// Used as the processor's encryption certificate in ParseRequest and OnSigningCert.
        /// </summary>
        public CertificateEntry DecryptionCertificate() {
            return this.decryptionCertificate;
        }
        
        public void AgreementRefType3(string value) {
            this.ConversationId = value;
        }
        
        /// <summary>
        /// The ebXML profile you want to be using in your application.
        /// </summary>
        public void Profile(int value) {
            // Only 0 to 3 are accepted; any other value throws error 1219 before anything changes.
            if (!(value == 0 || value == 1 || value == 2 || value == 3)) {
                throw new EdiException(1219, "Invalid profile value: " + value);
            }
            // For 0, only the number is stored. Profile(2) followed by Profile(0) therefore leaves
            // RequireEncryption, RequireSignature and token format 1 in place until ResetState or
            // explicit settings change them.
            this.Profile2 = value;
            // Profile 1 turns on duplicate detection in addition to the SHA-256 choices, so a
            // later ParseRequest throws 1218 unless TempPathValue is set.
            if (value == 1) {
                this.CompressionLevel2(1);
                this.AttachXmlFiles2(true);
                this.EncryptionAlgorithm("AES128GCM");
                this.detectDuplicates = true;
                this.SigningAlgorithm("SHA256");
                this.RsaHashAlgorithm2("SHA256");
                this.ReferenceHashAlgorithm("SHA256");
                this.MgfHashAlgorithm("SHA256");
            }
            // Profile 2 makes ParseRequest demand both a checked signature and decrypted content
            // for UserMessage requests, and uses token format 1 for both certificate references.
            if (value == 2) {
                this.CompressionLevel2(1);
                this.AttachXmlFiles2(true);
                this.EncryptionAlgorithm("AES128GCM");
                this.RequireEncryption2(true);
                this.RequireSignature2(true);
                this.SigningAlgorithm("SHA256");
                this.RsaHashAlgorithm2("SHA256");
                this.ReferenceHashAlgorithm("SHA256");
                this.MgfHashAlgorithm("SHA256");
                this.EncryptionTokenFormat(1);
                this.SigningTokenFormat(1);
            }
            // Profile 3 switches signing to ECDSA-SHA256 and key exchange to ECDH-ES. Signing uses
            // token format 3, encryption uses format 0, and the signing certificate is forced.
            if (value == 3) {
                this.CompressionLevel2(1);
                this.AttachXmlFiles2(true);
                this.RequireEncryption2(true);
                this.EncryptionAlgorithm("AES128GCM");
                this.RequireSignature2(true);
                this.SigningAlgorithm("ECDSA-SHA256");
                this.EncryptionTokenFormat(0);
                this.SigningTokenFormat(3);
                this.ForceSigningCert(true);
                // Clears the key transport URI. The next three setters configure ECDH-ES key
                // agreement with ConcatKDF over SHA-256, and each forwards its value to the
                // processor.
                this.KeyEncryptionAlgorithmUri("");
                this.KeyAgreementMethodUri("http://www.w3.org/2009/xmlenc11#ECDH-ES");
                this.KeyDerivationMethodUri2("http://www.w3.org/2009/xmlenc11#ConcatKDF");
                this.ConcatKdfDigestUri("http://www.w3.org/2001/04/xmlenc#sha256");
            }
        }
        
        public NodeList DebugKeyHolder() {
            return this.ErrorList;
        }
        
        public string MessageId() {
            return this.MessageId2;
        }
        
        public void RefToMessageId2(string value) {
            this.RefToMessageId = value;
        }
        
        public void ServiceName2(string value) {
            this.ServiceName = value;
        }
        
        /// <summary>
        /// The attribute of the eb:Service.
        /// </summary>
        public void ServiceType2(string value) {
            this.ServiceType = value;
        }
        
        public void Action2(string value) {
            this.Action = value;
        }
        
        /// <summary>
        /// The URI of the agreement that covers this collaboration.
        /// </summary>
        public void AgreementRef2(string value) {
            this.AgreementRef = value;
        }
        
        public string AgreementRefPMode2() {
            return this.AgreementRefPMode;
        }
        
        /// <summary>
        /// The pmode attribute of eb:AgreementRef.
        /// </summary>
        public void AgreementRefPMode2(string value) {
            this.AgreementRefPMode = value;
        }
        
        public string AgreementRefType2() {
            return this.AgreementRefType;
        }
        
        /// <summary>
        /// The type of eb:AgreementRef.
        /// </summary>
        public void AgreementRefType2(string value) {
            this.AgreementRefType = value;
        }
        
        /// <summary>
        /// The algorithm to use when signing ebXML messages.
        /// </summary>
        public void SigningAlgorithm(string value) {
            bool isName = !value.StartsWith("http://", System.StringComparison.Ordinal);
            // The processor accepts the value first and the field is read back from it, so the
            // getter shows the processor's form rather than the raw input.
            this.EdiMessage.SetSignatureAlgorithm(value);
            string algorithm = this.EdiMessage.GetSignatureAlgorithm();
            if (isName) {
                // IndexOf returns -1 when the text has no '#', which makes the start index 0. The
                // result is uppercased with the invariant culture, and text that begins "RSA-" is
                // passed to AF with 4, the length of that prefix.
                algorithm = StringUtil.AF(algorithm, algorithm.IndexOf("#", System.StringComparison.Ordinal) + 1);
                algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                if (algorithm.StartsWith("RSA-", System.StringComparison.Ordinal)) {
                    algorithm = StringUtil.AF(algorithm, 4);
                }
            }
            this.signingAlgorithm = algorithm;
        }
        
        public void SigningCertificate(CertificateEntry value) {
            this.signingCertificate = value;
        }
        
        public CertificateEntry SigningCertificate() {
            return this.signingCertificate;
        }
        
        /// <summary>
        /// SendMessage hands this string to ParseMultipart. The DebugSymmetricKey setting does not
        /// touch DebugKeyHolder2 and adds to debugSettings instead.
        /// </summary>
        public string DebugSymmetricKeys() {
            return AttributeListHelper.F(this.DebugKeyHolder2);
        }
        
        public void DebugSymmetricKeys(string value) {
            AttributeListHelper.G(this.DebugKeyHolder2, value);
        }
        
        /// <summary>
        /// Bit set read by ParseRequest; bit 2 marks a UserMessage.
        /// </summary>
        public int MessageType() {
            return this.messageType;
        }
        
        public bool AttachXmlFiles2() {
            return this.attachXmlFiles;
        }
        
        public void AttachXmlFiles2(bool value) {
            this.attachXmlFiles = value;
        }
        
        public bool AllowWarnings() {
            return this.allowWarnings;
        }
        
        public void AllowWarnings(bool value) {
            this.allowWarnings = value;
        }
        
        public bool ForceSigningCert() {
            return this.forceSigningCert;
        }
        
        /// <summary>
        /// Whether the signing certificate should be forced.
        /// </summary>
        public void ForceSigningCert(bool value) {
            this.forceSigningCert = value;
        }
        
        public string ReferenceHashAlgorithm() {
            return this.referenceHashAlgorithm;
        }
        
        /// <summary>
        /// The hash algorithm to use when signing references in the XML signature.
        /// </summary>
        public void ReferenceHashAlgorithm(string value) {
            this.referenceHashAlgorithm = value;
        }
        
        public string KeyEncryptionAlgorithmUri() {
            return this.keyEncryptionAlgorithm;
        }
        
        /// <summary>
        /// The key transport algorithm to use when encrypting the content encryption key.
        /// </summary>
        public void KeyEncryptionAlgorithmUri(string value) {
            // When Ai pairs the value with one of the short aliases, it is replaced by the full
            // XML Encryption key transport URI. Any other value, including an empty one, is stored
            // unchanged.
            if (StringUtil.Ai(value, "RSA-v1.5")) {
                value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
            }
            else if (StringUtil.Ai(value, "RSA-OAEP")) {
                value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
            }
            else if (StringUtil.Ai(value, "RSA-OAEP-XMLENC11")) {
                value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
            }
            else if (StringUtil.Ai(value, "kw-aes128")) {
                value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
            }
            else if (StringUtil.Ai(value, "kw-aes256")) {
                value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
            }
            else if (StringUtil.Ai(value, "kw-aes192")) {
                value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
            }
            this.keyEncryptionAlgorithm = value;
        }
        
        public string KeyAgreementMethodUri() {
            return this.keyAgreementMethod;
        }
        
        /// <summary>
        /// The XML encryption 1.1 key agreement method to use when encrypting the response message and
        ///when deciphering the AS4 request message.
        /// </summary>
        public void KeyAgreementMethodUri(string value) {
            // The aliases ECDH-ES, DH and DH-ES map to their XML Encryption URIs; other values
            // pass through unchanged.
            if (StringUtil.Ai(value, "ECDH-ES")) {
                value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
            }
            else if (StringUtil.Ai(value, "DH")) {
                value = "http://www.w3.org/2001/04/xmlenc#dh";
            }
            else if (StringUtil.Ai(value, "DH-ES")) {
                value = "http://www.w3.org/2009/xmlenc11#dh-es";
            }
            this.EdiMessage.SetKeyAgreementAlgorithm(value);
            // The stored value comes back from the processor rather than from value, so the getter
            // shows whatever form the processor kept.
            this.keyAgreementMethod = this.EdiMessage.GetKeyAgreementAlgorithm();
        }
        
        public string KeyDerivationMethodUri2() {
            return this.keyDerivationMethod;
        }
        
        /// <summary>
        /// The XML encryption 1.1 key derivation method to use when encrypting the response message and
        ///when deciphering the AS4 request message.
        /// </summary>
        public void KeyDerivationMethodUri2(string value) {
            // The aliases ConcatKDF and pbkdf2 map to their XML Encryption 1.1 URIs; any other
            // text is passed on unchanged.
            if (StringUtil.Ai(value, "ConcatKDF")) {
                value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
            }
            else if (StringUtil.Ai(value, "pbkdf2")) {
                value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
            }
            this.EdiMessage.SetKeyDerivationMethod(value);
            // Unlike KeyAgreementMethodUri, this stores the mapped input itself rather than a
            // value read back from the processor.
            this.keyDerivationMethod = value;
        }
        
        public string ConcatKdfDigestUri() {
            return this.concatKdfDigestMethod;
        }
        
        /// <summary>
        /// The digest algorithm to use on the ConcatKDF key derivation. 
        ///Must be an http URI according to XML encryption.
        /// </summary>
        public void ConcatKdfDigestUri(string value) {
            TextBuilder uri;
            AlgorithmUriMapper mapper;
            if (!value.StartsWith("http://", System.StringComparison.Ordinal)) {
                uri = new TextBuilder();
                mapper = new AlgorithmUriMapper((object)null, new object());
                mapper.G(value, uri);
                value = uri.w();
            }
            // The processor receives the same value that is stored, so the getter and the
            // processor stay in step.
            this.EdiMessage.SetKeyDerivationDigest(value);
            this.concatKdfDigestMethod = value;
        }
        
        public IDebugWriter EdiLog() {
            return this.EdiLog2;
        }
        
        public SoapSecurityProcessor EdiMessage2() {
            return this.EdiMessage;
        }
        
        /// <summary>
        /// Delegates to ResetState.
        /// </summary>
        public override void Ed() {
            this.ResetState();
        }
        
        /// <summary>
        /// Creates and signs an AS4 receipt.
        /// </summary>
        public void CreateReceipt(string messageId, string message, string signaturePath) {
            // Runs BuildReceipt only once per message. ProcessParts calls this after ParseRequest
            // has set state 2; afterwards the state is 3, and a second call only logs at DEBUG
            // level and keeps the existing ReceiptList.
            if (this.ParseState < 3) {
                this.WriteLog(1, "Creating receipt.");
                this.BuildReceipt(messageId, message, signaturePath);
                this.ParseState = 3;
                this.WriteLog(1, "Finished creating receipt.");
            }
            else {
                this.WriteLog(2, "The receipt is already created and will not be re-created.");
            }
        }
        
        /// <summary>
        /// Handles this component's named settings. Each branch is chosen by setting.u with a
        /// setting name. When setting.l() is false the branch returns the current value as text;
        /// otherwise it stores the value from G, t, i or a and falls through to return an empty
        /// string. Names not matched here go to the base class.
        /// </summary>
        protected internal override string ParseSetting(ChannelRequest setting) {
            int index;
            EdiPayload part;
            string value;
            // The branches are tested in order and the first match wins, so a new setting must use
            // a name that no earlier branch already accepts.
            if (setting.u("BufferRequest")) {
                if (!setting.l()) {
                    return Convert.ToString(this.BufferRequest);
                }
                this.BufferRequest = setting.G();
            }
            else if (setting.u("UseStatusCodeOnly")) {
                if (!setting.l()) {
                    return Convert.ToString(this.UseStatusCodeOnly);
                }
                this.UseStatusCodeOnly = setting.G();
            }
            else if (setting.u("WarnOnReceiptFailure")) {
                if (!setting.l()) {
                    return Convert.ToString(this.WarnOnReceiptFailure);
                }
                this.WarnOnReceiptFailure = setting.G();
            }
            else if (setting.u("TempPath")) {
                if (!setting.l()) {
                    return this.TempFolder ?? "";
                }
                this.TempFolder = setting.t();
            }
            else if (setting.u("LogOptions")) {
                if (!setting.l()) {
                    return this.LogOptions2();
                }
                // Log options are lowercased with the invariant culture before being stored and
                // forwarded.
                this.LogOptions2(setting.t().ToLower(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if (setting.u("PullMessageId")) {
                if (!setting.l()) {
                    return this.PullMessageId2();
                }
            }
            else if (setting.u("CompressXmlPayloads")) {
                if (!setting.l()) {
                    return Convert.ToString(this.CompressPayloads2());
                }
                this.CompressPayloads2(setting.G());
            }
            else if (setting.u("DetectDuplicates")) {
                if (!setting.l()) {
                    return Convert.ToString(this.detectDuplicates);
                }
                this.detectDuplicates = setting.G();
            }
            else if (setting.u("CloseStreamAfterProcessing")) {
                if (!setting.l()) {
                    return Convert.ToString(this.closeStreamAfterProcessing);
                }
                this.closeStreamAfterProcessing = setting.G();
            }
            else if (setting.u("IdRight")) {
                if (!setting.l()) {
                    return this.idRight ?? "";
                }
                this.idRight = setting.t();
            }
            else if (setting.u("LogLevel")) {
                if (!setting.l()) {
                    return Convert.ToString(this.logLevel);
                }
                // LogLevel rejects anything outside 0 to 2 with error 1223, and forwards an
                // accepted level to the processor.
                this.LogLevel(setting.a());
            }
            else if (setting.u("RequireEncryption")) {
                if (!setting.l()) {
                    return Convert.ToString(this.requireEncryption);
                }
                this.RequireEncryption2(setting.G());
            }
            else if (setting.u("RequireSignature")) {
                if (!setting.l()) {
                    return Convert.ToString(this.requireSignature);
                }
                this.RequireSignature2(setting.G());
            }
            else if (setting.u("UseNonce")) {
                if (!setting.l()) {
                    return Convert.ToString(this.useNonce);
                }
                this.UseNonce2(setting.G());
            }
            else if (setting.u("FilenameProperty")) {
                if (!setting.l()) {
                    return this.filenameProperty ?? "";
                }
                // ParseUserMessage compares PartProperties names against this value to find the
                // payload file name.
                this.filenameProperty = setting.i();
            }
            else if (setting.u("MessageType")) {
                if (!setting.l()) {
                    return Convert.ToString(this.messageType);
                }
            }
            else if (setting.u("AttachXMLFiles")) {
                if (!setting.l()) {
                    return Convert.ToString(this.AttachXmlFiles2());
                }
                this.AttachXmlFiles2(setting.G());
            }
            else if (setting.u("AllowWarnings")) {
                if (!setting.l()) {
                    return Convert.ToString(this.AllowWarnings());
                }
                this.AllowWarnings(setting.G());
            }
            else if (setting.u("FromIdCount")) {
                if (!setting.l()) {
                    return Convert.ToString(this.FromParty().GetCount());
                }
                this.FromParty().RemoveAt(setting.a());
            }
            else if (setting.u("FromId")) {
                // The index comes from setting.H(); a party's name and type share one index in the
                // pair list.
                index = setting.H();
                if (!setting.l()) {
                    return this.FromParty().GetName(index) ?? "";
                }
                this.FromParty().SetName(index, setting.t());
            }
            else if (setting.u("FromIdType")) {
                index = setting.H();
                if (!setting.l()) {
                    return this.FromParty().GetValue(index) ?? "";
                }
                this.FromParty().SetValue(index, setting.t());
            }
            else if (setting.u("ToIdCount")) {
                if (!setting.l()) {
                    return Convert.ToString(this.ToParty().GetCount());
                }
                this.ToParty().RemoveAt(setting.a());
            }
            else if (setting.u("ToId")) {
                index = setting.H();
                if (!setting.l()) {
                    return this.ToParty().GetName(index) ?? "";
                }
                this.ToParty().SetName(index, setting.t());
            }
            else if (setting.u("ToIdType")) {
                index = setting.H();
                if (!setting.l()) {
                    return this.ToParty().GetValue(index) ?? "";
                }
                this.ToParty().SetValue(index, setting.t());
            }
            else if (setting.u("agreementRefPMode")) {
                if (!setting.l()) {
                    return this.AgreementRefPMode2() ?? "";
                }
                this.AgreementRefPMode2(setting.t());
            }
            else if (setting.u("agreementRefType")) {
                if (!setting.l()) {
                    return this.AgreementRefType2() ?? "";
                }
                this.AgreementRefType2(setting.t());
            }
            else if (setting.u("RSAHashAlgorithm") || setting.u("OAEPRSAHashAlgorithm")) {
                if (!setting.l()) {
                    return this.RsaHashAlgorithm2() ?? "";
                }
                this.RsaHashAlgorithm2(setting.t());
            }
            else if (setting.u("MGF1HashAlgorithm") || setting.u("OAEPMGF1HashAlgorithm")) {
                if (!setting.l()) {
                    return this.MgfHashAlgorithm() ?? "";
                }
                this.MgfHashAlgorithm(setting.t());
            }
            else if (setting.u("OAEPParams")) {
                if (!setting.l()) {
                    return this.OaepParams() ?? "";
                }
                this.OaepParams(setting.t());
            }
            else if (setting.u("SigningSecurityTokenFormat")) {
                if (!setting.l()) {
                    return Convert.ToString(this.SigningTokenFormat());
                }
                this.SigningTokenFormat(setting.a());
            }
            else if (setting.u("EncryptionSecurityTokenFormat")) {
                if (!setting.l()) {
                    return Convert.ToString(this.EncryptionTokenFormat());
                }
                this.EncryptionTokenFormat(setting.a());
            }
            else if (setting.u("BuildInclusiveNamespaces")) {
                if (!setting.l()) {
                    return Convert.ToString(this.BuildInclusiveNamespaces());
                }
                this.BuildInclusiveNamespaces(setting.G());
            }
            else if (setting.u("TransformReceipt")) {
                if (!setting.l()) {
                    return Convert.ToString(this.TransformReceipt());
                }
                this.TransformReceipt(setting.G());
            }
            else if (setting.u("EBPrefix")) {
                if (!setting.l()) {
                    return this.EbPrefix2() ?? "";
                }
                this.EbPrefix2(setting.t());
            }
            else if (setting.u("SOAPPrefix")) {
                if (!setting.l()) {
                    return this.SoapPrefix2() ?? "";
                }
                this.SoapPrefix2(setting.t());
            }
            else if (setting.u("normalizeIssuerSubject")) {
                if (!setting.l()) {
                    return Convert.ToString(this.NormalizeIssuerSubject());
                }
                this.NormalizeIssuerSubject(setting.G());
            }
            else if (setting.u("EDIDataPartId")) {
                index = setting.H();
                // PayloadParts is indexed directly with the parsed index. When the entry is null,
                // nothing is read or written and an empty string is returned. The stored value is
                // the PartInfo href that ProcessParts resolves.
                part = (EdiPayload)this.PayloadParts[index];
                if (part != null) {
                    if (!setting.l()) {
                        return part.GetMessageId();
                    }
                    part.SetMessageId(setting.i());
                }
            }
            else if (setting.u("ForceSigningCert")) {
                if (!setting.l()) {
                    return Convert.ToString(this.ForceSigningCert());
                }
                this.ForceSigningCert(setting.G());
            }
            else if (setting.u("ReferenceHashAlgorithm")) {
                if (!setting.l()) {
                    return this.ReferenceHashAlgorithm() ?? "";
                }
                this.ReferenceHashAlgorithm(setting.t());
            }
            else if (setting.u("KeyEncryptionAlgorithm")) {
                if (!setting.l()) {
                    return this.KeyEncryptionAlgorithmUri() ?? "";
                }
                this.KeyEncryptionAlgorithmUri(setting.t());
            }
            else if (setting.u("KeyAgreementMethod")) {
                if (!setting.l()) {
                    return this.KeyAgreementMethodUri() ?? "";
                }
                this.KeyAgreementMethodUri(setting.t());
            }
            else if (setting.u("KeyDerivationMethod")) {
                if (!setting.l()) {
                    return this.KeyDerivationMethodUri2() ?? "";
                }
                this.KeyDerivationMethodUri2(setting.t());
            }
            else if (setting.u("KeyDerivationConcatKDFDigestMethod")) {
                if (!setting.l()) {
                    return this.ConcatKdfDigestUri() ?? "";
                }
                this.ConcatKdfDigestUri(setting.t());
            }
            else if (setting.u("QuoteFilename")) {
                if (!setting.l()) {
                    return Convert.ToString(this.QuoteFilename());
                }
                this.QuoteFilename(setting.G());
            }
            else if (setting.u("WsseHeaderPayloadNodesCount")) {
                if (!setting.l()) {
                    return Convert.ToString(this.WsseHeaderPayloadNodesCount());
                }
                this.WsseHeaderPayloadNodesCount(setting.a());
            }
            else if (setting.u("WsseHeaderPayloadNode")) {
                index = setting.H();
                if (!setting.l()) {
                    return this.WsseHeaderPayloadNode(index) ?? "";
                }
                this.WsseHeaderPayloadNode(index, setting.t());
            }
            else if (setting.u("PullRefToMessageId")) {
                if (!setting.l()) {
                    return this.PullRefToMessageId2() ?? "";
                }
                this.PullRefToMessageId2(setting.t());
            }
            else if (setting.u("PullConversationId")) {
                if (!setting.l()) {
                    return this.PullConversationId() ?? "";
                }
                this.PullConversationId(setting.t());
            }
            else if (setting.u("PullAgreementRef")) {
                if (!setting.l()) {
                    return this.PullAgreementRef() ?? "";
                }
                this.PullAgreementRef(setting.t());
            }
            else if (setting.u("PullService")) {
                if (!setting.l()) {
                    return this.PullService() ?? "";
                }
                this.PullService(setting.t());
            }
            else if (setting.u("PullServiceType")) {
                if (!setting.l()) {
                    return this.PullServiceType2() ?? "";
                }
                this.PullServiceType2(setting.t());
            }
            else if (setting.u("PullAction")) {
                if (!setting.l()) {
                    return this.PullAction2() ?? "";
                }
                this.PullAction2(setting.t());
            }
            else if (setting.u("ContentTransferEncoding")) {
                if (!setting.l()) {
                    return Convert.ToString(this.ContentTransferEncoding2());
                }
                this.ContentTransferEncoding2(setting.a());
            }
            else if (setting.u("SignerCACert")) {
                // Reading always returns an empty string.
                if (!setting.l()) {
                    return "";
                }
                value = setting.i();
                // A leading '+' appends the rest of the value; any other value replaces the whole
                // list. For example, "A" then "+B" gives [A, B], and then "C" gives [C].
                if (value.StartsWith("+", System.StringComparison.Ordinal)) {
                    this.signerCaCerts.Add((object)StringUtil.AF(value, 1));
                }
                else {
                    this.signerCaCerts.Clear();
                    this.signerCaCerts.Add((object)value);
                }
            }
            else if (setting.u("VerifySignerCertChain")) {
                if (!setting.l()) {
                    return Convert.ToString(this.verifySignerCertChain);
                }
                this.verifySignerCertChain = setting.G();
            }
            else if (setting.u("TTL")) {
                if (!setting.l()) {
                    return Convert.ToString(this.ttl);
                }
                this.ttl = setting.a();
            }
            else if (setting.u("signTTL")) {
                if (!setting.l()) {
                    return Convert.ToString(this.signTtl);
                }
                this.signTtl = setting.G();
            }
            else if (setting.u("DebugSymmetricKey")) {
                // Has no read branch. Each call appends a new DebugSymmetricKey= entry, even for a
                // repeated value, and only ResetState removes them.
                this.debugSettings.Add((object)("DebugSymmetricKey=" + setting.t()));
            }
            else if (setting.u("EnableSendingSoap")) {
                if (!setting.l()) {
                    return Convert.ToString(this.enableSendingSoap);
                }
                this.enableSendingSoap = setting.G();
            }
            else if (setting.u("EnableTokenReferenceTokenType")) {
                if (!setting.l()) {
                    return Convert.ToString(this.enableTokenReferenceTokenType);
                }
                this.enableTokenReferenceTokenType = setting.G();
            }
            else if (setting.u("UseTransformedXMLAttachment")) {
                if (!setting.l()) {
                    return Convert.ToString(this.useTransformedXmlAttachment);
                }
                this.useTransformedXmlAttachment = setting.G();
            }
            else if (setting.u("FireEDILogInEvent") || setting.u("WriteLogFilesToEvent")) {
                if (!setting.l()) {
                    return Convert.ToString(this.fireLogInEvent);
                }
                this.fireLogInEvent = setting.G();
            }
            else if (setting.u("MessageTimestamp")) {
                // Read-only: returns the Timestamp of the parsed UserMessage.
                if (!setting.l()) {
                    return this.Timestamp;
                }
            }
            else if (setting.u("MessageTimestampSent")) {
                if (!setting.l()) {
                    return this.MessageTimestampSent;
                }
            }
            else if (setting.u("EncryptMessaging")) {
                if (!setting.l()) {
                    return Convert.ToString(this.EncryptMessaging);
                }
                this.EncryptMessaging = setting.G();
            }
            else if (setting.u("RolloverCertStore")) {
                if (!setting.l()) {
                    return this.rolloverCertStore ?? "";
                }
                // The store path, password and type are only recorded here; they take effect when
                // RolloverCertSubject is set afterwards.
                this.rolloverCertStore = setting.i();
            }
            else if (setting.u("RolloverCertStorePassword")) {
                if (!setting.l()) {
                    return this.rolloverCertStorePassword ?? "";
                }
                this.rolloverCertStorePassword = setting.i();
            }
            else if (setting.u("RolloverCertStoreType")) {
                if (!setting.l()) {
                    return Convert.ToString(this.rolloverCertStoreType);
                }
                this.rolloverCertStoreType = setting.a();
            }
            else if (setting.u("RolloverCertSubject")) {
                if (!setting.l()) {
                    // Reading returns an empty string until a subject has been set.
                    if (this.rolloverCert != null) {
                        return this.rolloverCert.QI();
                    }
                    return "";
                }
                // The certificate entry is built immediately from the current store type, store
                // and password, so changing the store later does not affect it.
                this.rolloverCert = new CertificateEntry(this.rolloverCertStoreType, this.rolloverCertStore, this.rolloverCertStorePassword, setting.i());
            }
            else if (setting.u("RolloverSigningCertStore")) {
                if (!setting.l()) {
                    return this.rolloverSigningCertStore ?? "";
                }
                this.rolloverSigningCertStore = setting.i();
            }
            else if (setting.u("RolloverSigningCertStorePassword")) {
                if (!setting.l()) {
                    return this.rolloverSigningCertStorePassword ?? "";
                }
                this.rolloverSigningCertStorePassword = setting.i();
            }
            else if (setting.u("RolloverSigningCertStoreType")) {
                if (!setting.l()) {
                    return Convert.ToString(this.rolloverSigningCertStoreType);
                }
                this.rolloverSigningCertStoreType = setting.a();
            }
            else if (setting.u("RolloverSigningCertSubject")) {
                if (!setting.l()) {
                    if (this.rolloverSigningCert != null) {
                        return this.rolloverSigningCert.QI();
                    }
                    return "";
                }
                // Built from the rollover signing store fields as they are at this moment; set
                // them first.
                this.rolloverSigningCert = new CertificateEntry(this.rolloverSigningCertStoreType, this.rolloverSigningCertStore, this.rolloverSigningCertStorePassword, setting.i());
            }
            else {
                // Names not handled here go to the base class, whose result is returned as is.
                return base.ParseSetting(setting);
            }
            return "";
        }
        
        private static bool IsInsideFolder(string folder, string path) {
            // Both paths are made absolute, and the folder gets exactly one trailing separator, so
            // a sibling such as "/tmp2/x" does not pass as inside "/tmp".
            string root = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case. For example, folder "/data/in" and name "../out/a"
            // resolve to "/data/out/a", which does not start with "/data/in/", so the result is
            // false.
            return System.IO.Path.GetFullPath(path).StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// Logs at ERROR level and throws 1220; when ParseRequest catches it, AddProcessingError
        /// records it as EBMS:0303 DecompressionFailure.
        /// </summary>
        private void ThrowBadGzip() {
            string message = "Bad GZIP format.";
            this.WriteLog(0, message);
            throw new EdiException(1220, message);
        }
        
        /// <summary>
        /// For a message with a UserMessage, copies each payload into a stream the part supplies, a
        /// file in tempDirectory, or memory. It then records message ids for duplicate detection,
        /// builds the receipt when allowed, and logs every ErrorList entry. ParseRequest calls it
        /// after ParseState is set to 2.
        /// </summary>
        protected internal virtual void ProcessParts() {
            bool inMemory;
            // hasUserMessage is part of the loop condition, so signal-only messages skip all
            // payload work.
            for (int index = 0; this.hasUserMessage && index < this.PayloadParts.Count; index++) {
                EdiPayload part = (EdiPayload)this.PayloadParts[index];
                // The dirty flag is saved before any content is written and restored at the end,
                // so this copy leaves the part's flag as it was.
                bool dirty = part.IsDirty();
                bool ownsStream = false;
                // A stream supplied by the part is not owned here, so the finally block never
                // hands it to ZL.
                ByteStream output = part.GetEncodedBody();
                try {
                    try {
                        // Files are used only when the part supplies no stream and tempDirectory
                        // is set. The file name comes from the part, with edi.data passed to NIP.Q
                        // as well.
                        if (output == null && !StringUtil.Gp(this.TempDirectory2())) {
                            FileLocator folder = new FileLocator(this.tempDirectory);
                            folder.fa();
                            string path = NIP.Q(this.tempDirectory, part.GetFileName(), "edi.data");
                            // Rejects any name that resolves outside tempDirectory, such as
                            // "../x", with 1204, which AddProcessingError maps to EBMS:0011
                            // ExternalPayloadError.
                            if (!EdiComponent.IsInsideFolder(this.tempDirectory, path)) {
                                throw new EdiException(1204, "Invalid payload file name: " + part.GetFileName());
                            }
                            // The part's content identifier becomes the full file path so callers
                            // can find the written file.
                            part.SetContentIdentifier(path);
                            output = new FileOutputStream(path);
                            ownsStream = true;
                        }
                        inMemory = false;
                        // Memory is the last resort; inMemory marks that the collected bytes must
                        // be copied into the part after writing.
                        if (output == null) {
                            output = new MemoryOutputSink();
                            ownsStream = true;
                            inMemory = true;
                        }
                        string href = part.GetMessageId();
                        // An empty href or one starting with '#' refers to the SOAP body, so the
                        // body bytes are written as the payload.
                        if (StringUtil.Gp(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
                            byte[] body = this.EdiMessage.GetBodyBytes();
                            output.hY(body);
                        }
                        else {
                            string partId = href;
                            // A "cid:" prefix is four characters; "cid:part1@host" is looked up as
                            // "part1@host". Other hrefs are looked up as given.
                            if (href.StartsWith("cid:", System.StringComparison.Ordinal)) {
                                partId = StringUtil.AF(href, 4);
                            }
                            SwaAttachment attachment = this.EdiMessage.FindPartById(partId);
                            if (attachment == null) {
                                throw new EdiException(1204, "Cannot find part href: " + href);
                            }
                            MimeContentSink content = attachment.GetContentStream();
                            content.e();
                            ByteStream input = content.D();
                            // Only application/gzip compression is accepted, and any other
                            // CompressionType throws 1220. Gzip also requires a MimeType property,
                            // because ParseUserMessage stores MimeType as the transfer encoding;
                            // without one the method throws 1245.
                            if (!StringUtil.Gp(part.GetContentEncoding())) {
                                if (StringUtil.Ai(part.GetContentEncoding(), "application/gzip")) {
                                    if (StringUtil.Gp(part.GetTransferEncoding())) {
                                        throw new EdiException(1245, "MIME type of the payload is required.");
                                    }
                                    try {
                                        // Any exception while wrapping the input in NKx becomes
                                        // the Bad GZIP error.
                                        NKx gzip = new NKx(input);
                                        gzip.r("");
                                        input = gzip;
                                    }
                                    catch (System.Exception) {
                                        this.ThrowBadGzip();
                                    }
                                }
                                else {
                                    throw new EdiException(1220, "Unsupported compression type: " + part.GetContentEncoding());
                                }
                            }
                            // Copies in 4096-byte blocks until a read returns zero or less.
                            byte[] buffer = new byte[4096];
                            while (true) {
                                int read = 0;
                                try {
                                    read = input.hO(buffer);
                                }
                                catch (EdiException ex) {
                                    // Read errors 101 and 102 become the Bad GZIP error; other
                                    // EdiExceptions are rethrown.
                                    if (ex.G() == 102 || ex.G() == 101) {
                                        this.ThrowBadGzip();
                                    }
                                    else {
                                        throw ex;
                                    }
                                }
                                if (read <= 0) {
                                    break;
                                }
                                output.MA(buffer, 0, read);
                            }
                        }
                        // Memory output is copied into the part only after the whole payload has
                        // been written.
                        if (inMemory) {
                            part.SetContent(((MemoryOutputSink)output).Q());
                        }
                        part.SetDirty(dirty);
                    }
                    catch (System.IO.IOException ex) {
                        this.WriteLog(0, "Error writing to stream: " + EdiException.G(ex));
                        throw new EdiException(ex, 774, "Error writing to stream: " + EdiException.G(ex));
                    }
                }
                finally {
                    // Owned streams are handed to ZL even when writing failed. An IOException at
                    // this point is only logged, so it never hides an earlier exception.
                    if (ownsStream && output != null) {
                        try {
                            output.ZL();
                        }
                        catch (System.IO.IOException ex) {
                            this.WriteLog(0, "Error closing stream: " + EdiException.G(ex));
                        }
                    }
                }
            }
            // Ids are recorded after the payloads have been read. ParseRequest only looked them
            // up, so the lookup for this message saw no file of its own. A failed record is
            // logged, not thrown.
            if (this.detectDuplicates) {
                if (!StringUtil.Gp(this.MessageId2)) {
                    if (this.CheckMessageIdFile(true, "messageId", this.EdiMessage.GetMessageText()) != 0) {
                        this.WriteLog(0, "Creation of message id file failed for: " + this.MessageId2);
                    }
                }
                if (!StringUtil.Gp(this.PullMessageId)) {
                    if (this.CheckMessageIdFile(true, "pullMessageId", this.EdiMessage.GetMessageText()) != 0) {
                        this.WriteLog(0, "Creation of message id file failed for: " + this.PullMessageId);
                    }
                }
                if (!StringUtil.Gp(this.ReceiptMessageId)) {
                    if (this.CheckMessageIdFile(true, "receiptMessageId", this.EdiMessage.GetMessageText()) != 0) {
                        this.WriteLog(0, "Creation of message id file failed for: " + this.ReceiptMessageId);
                    }
                }
            }
            // A receipt is built only for a UserMessage, outside exchange mode 2, and when no
            // receipt is pending or the current one reports IsComplete. The processor's signed ids
            // are passed as the signature path.
            if (this.hasUserMessage && this.ExchangeMode2 != 2 && (this.ReceiptList == null || this.ReceiptList.IsComplete())) {
                string message = this.EdiMessage.GetMessageText();
                TextBuilder signedIds = new TextBuilder();
                this.EdiMessage.CopySignedIds(signedIds);
                this.CreateReceipt(this.MessageId2, message, signedIds.w());
            }
            // Every error entry is logged at ERROR level here; turning them into an exception is
            // left to ThrowReceiveErrors.
            for (int index = 0; index < this.ErrorList.Count; index++) {
                this.WriteLog(0, this.ErrorList[index].ToString());
            }
        }
        
        /// <summary>
        /// Called by ParseMessagingHeader before a non-empty header is read, so each parse starts
        /// without old receipts, errors or the UserMessage flag. Message ids and party data are
        /// left for ResetUserMessageState.
        /// </summary>
        protected internal virtual void ResetReceiptState() {
            this.ReceiptMessageId = "";
            this.ReceiptTimestamp = "";
            this.ErrorMessageId = "";
            this.ErrorTimestamp = "";
            this.ErrorList.Clear();
            this.ReceiptList.Clear();
            this.ReceiptNode.Clear();
            this.hasUserMessage = false;
        }
        
        protected internal void ThrowReceiveErrors(string refToMessageId) {
            // Nothing happens when there are no error entries.
            if (this.DebugKeyHolder() == null || this.ErrorList.Count <= 0) {
                return;
            }
            string message = "";
            for (int index = 0; index < this.ErrorList.Count; index++) {
                ErrorDetail error = (ErrorDetail)this.ErrorList[index];
                string text = error.ToString();
                // Every entry is logged, whether or not it ends up in the exception text.
                this.L(1213, text);
                this.WriteLog(0, "Receive error: " + text);
                // An entry counts when no reference id is given, when its detail equals the id, or
                // when it is the only entry. For example, with id m1 and entries detailed m1 and
                // m2, only the first is included.
                if (StringUtil.Gp(refToMessageId) || refToMessageId.Equals(error.GetDetail()) || this.ErrorList.Count == 1) {
                    // With AllowWarnings set, severity 0 entries are skipped, so a message with
                    // only warnings does not throw.
                    if (this.allowWarnings && error.GetSeverity() == 0) {
                        continue;
                    }
                    if (!StringUtil.Gp(message)) {
                        message += "\r\n";
                    }
                    message += text;
                }
            }
            // The included entries are joined with CRLF into one exception with code 1213.
            if (!StringUtil.Gp(message)) {
                throw new EdiException(1213, message);
            }
        }
        
        /// <summary>
        /// This method is called internally to reset the component status.
        /// </summary>
        protected internal override void ResetState() {
            // The base reset runs first, then this class clears its parsed data and restores
            // option defaults. Certificates, rollover settings, the signer CA list, TTL, key
            // agreement and derivation choices, log options and several flags survive a reset.
            base.ResetState();
            this.ParseState = 0;
            this.InputStream = null;
            this.requestBytes = EmptyBytes.f;
            this.MessageId2 = "";
            this.LastMessageId = "";
            this.MessageIdSet = false;
            this.Timestamp = "";
            this.RefToMessageId = "";
            this.MessageTimestampSent = "";
            this.FromParty2.Clear();
            this.ToParty2.Clear();
            this.AgreementRef = "";
            this.AgreementRefType = "";
            this.AgreementRefPMode = "";
            this.ServiceName = "";
            this.ServiceType = "";
            this.Action = "";
            this.ConversationId = "";
            this.MessageProperties.Clear();
            this.PayloadParts.Clear();
            this.PullMessageId = "";
            this.PullMessageTimestamp = "";
            this.PullRefToMessageId = "";
            this.PullConversationId2 = "";
            this.PullAgreementRef2 = "";
            this.PullService2 = "";
            this.PullServiceType = "";
            this.PullAction = "";
            this.ReceiptMessageId = "";
            this.ReceiptTimestamp = "";
            this.ErrorMessageId = "";
            this.ErrorTimestamp = "";
            this.TempFolder = "";
            this.Profile2 = 0;
            this.ErrorList.Clear();
            this.ReceiptList.Clear();
            this.ReceiptNode.Clear();
            // The processor's own log level and filter are not set here; SendMessage applies them
            // again after its reset.
            this.EdiMessage.Reset();
            this.ExchangeMode2 = 0;
            this.compressionLevel = 0;
            this.encryptionAlgorithm = "AES128GCM";
            this.keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
            this.rsaHashAlgorithm = "SHA256";
            this.referenceHashAlgorithm = "SHA256";
            this.mgfHashAlgorithm = "SHA256";
            this.ReceiptRefId = "";
            this.ReceiptPayloadId = "";
            this.Mpc = "";
            this.defaultFileName = "";
            this.tempDirectory = "";
            this.compressPayloads = true;
            this.detectDuplicates = false;
            this.isDuplicate = false;
            this.closeStreamAfterProcessing = true;
            this.logLevel = 1;
            this.requireEncryption = false;
            this.requireSignature = false;
            this.contentProfile = "";
            this.responseStatus = 0;
            this.proxyHost = "";
            this.useNonce = true;
            this.filenameProperty = "";
            this.messageType = 0;
            this.attachXmlFiles = true;
            this.allowWarnings = false;
            this.ebPrefix = "eb3";
            this.soapPrefix = "soapenv";
            this.signingTokenFormat = 0;
            this.encryptionTokenFormat = 0;
            this.buildInclusiveNamespaces = true;
            this.transformReceipt = true;
            this.normalizeIssuerSubject = true;
            this.forceSigningCert = true;
            this.debugSettings.Clear();
            this.EncryptMessaging = false;
        }
        
        /// <summary>
        /// Reads and parses the incoming message. The processor is reset and configured, debug
        /// entries and keys are applied, then InputStream is processed. Afterwards the Messaging
        /// header is parsed into fields, and ParseState becomes 1.
        /// </summary>
        protected internal void SendMessage() {
            this.EdiMessage.Reset();
            this.EdiMessage.SetMimeHeaders(this.TempFolder);
            this.EdiMessage.SetSecurityActor("ebms");
            this.EdiMessage.SetLogFilter(this.LogOptions2());
            this.EdiMessage.SetLogLevel(this.LogLevel());
            // Each DebugSymmetricKey entry is passed to the processor before ParseMultipart, in
            // the order the settings were made.
            if (this.debugSettings.Count > 0) {
                for (int index = 0; index < this.debugSettings.Count; index++) {
                    string entry = this.debugSettings[index].ToString();
                    this.EdiMessage.TE(entry);
                }
            }
            this.EdiMessage.ParseMultipart(this.DebugSymmetricKeys());
            this.EdiMessage.SetInputStream(this.InputStream);
            this.WriteLog(2, "Csoapsa: Starting to read message.");
            try {
                this.EdiMessage.ProcessMessage();
            }
            catch (System.Exception ex) {
                // On failure the owned input stream is handed to ZL and dropped, and
                // CloseInputStream is cleared so ParseRequest does not repeat this.
                if (this.CloseInputStream && this.InputStream != null) {
                    try {
                        this.InputStream.ZL();
                    }
                    catch (System.Exception) {
                    }
                    this.InputStream = null;
                    this.CloseInputStream = false;
                }
                // Unless the exchange mode tolerates the failure, it is recorded as EBMS:0009 and
                // rethrown as 1201. In mode 1, an empty message text or one that Ai matches with
                // "200 OK" is tolerated, and parsing continues with whatever the processor holds.
                bool invalid = true;
                if (this.ExchangeMode2 == 2) {
                    invalid = false;
                }
                else if (this.ExchangeMode2 == 1) {
                    invalid = this.EdiMessage.GetMessageText().Length > 0 
                                && !StringUtil.Ai(this.EdiMessage.GetMessageText(), "200 OK");
                }
                if (invalid) {
                    this.WriteLog(0, "Invalid eb message (Unexpected data). " + EdiException.G(ex));
                    this.AddProcessingError(1201);
                    throw new EdiException(ex, 1201, "Invalid eb message (Unexpected data). " + EdiException.G(ex));
                }
            }
            try {
                this.ParseMessagingHeader();
                this.ParseState = 1;
            }
            catch (EdiException ex) {
                // A 1201 header error is deferred: the state still becomes 1, and ParseRequest
                // re-parses the header after security processing.
                if (ex.G() == 1201) {
                    this.ParseState = 1;
                    this.ParseError = ex;
                }
                else {
                    // Duplicate From (1246) or To (1247) errors are rethrown under code 1201.
                    if (ex.G() == 1246 || ex.G() == 1247) {
                        throw new EdiException(ex, 1201, ex.D());
                    }
                    throw ex;
                }
            }
        }
        
        /// <summary>
        /// Reads the Messaging header into this object's fields. The SOAP prefix is always taken
        /// from the processor. An empty header returns early and leaves all message state as it
        /// was.
        /// </summary>
        private void ParseMessagingHeader() {
            this.SoapPrefix2(this.EdiMessage.GetSoapPrefix());
            string header = this.EdiMessage.GetHeaderText();
            if (header.Length <= 0) {
                return;
            }
            // Receipt, error and UserMessage state is cleared only once a header is present.
            this.ResetReceiptState();
            AtomXmlWriter reader = new AtomXmlWriter(this, dxr);
            reader.Hf(true);
            // The header text is wrapped in a Header root so it can be parsed alone. When Hv is
            // false for /Header/Messaging, the reader is given the full message text and
            // /Envelope/Header/Messaging is tried; if that also fails, the method throws 1201.
            reader.ZA("<Header>" + header + "</Header>");
            if (!reader.Hv("/Header/Messaging")) {
                reader.YYW();
                reader.ZA(this.EdiMessage.GetMessageText());
                if (reader.Hv("/Envelope/Header/Messaging")) {
                    reader.HU("/Envelope/Header/Messaging");
                }
                else {
                    throw new EdiException(1201, "There is no ebXML Messaging element.");
                }
            }
            else {
                reader.HU("/Header/Messaging");
            }
            // The prefix of the received Messaging element becomes ebPrefix, with eb3 used when it
            // is empty.
            this.ebPrefix = reader.Li();
            if (StringUtil.Gp(this.ebPrefix)) {
                this.ebPrefix = "eb3";
            }
            NodeList children = reader.z();
            // Counts SignalMessage children from 1, for the path index in ParseReceiptSignal. With
            // UserMessage, SignalMessage, SignalMessage as children, the signals get 1 and 2,
            // because UserMessage does not count.
            int signalIndex = 0;
            for (int index = 0; index < children.Count; index++) {
                ElementNode element = (ElementNode)children[index];
                if (element.S("UserMessage")) {
                    this.ParseUserMessage(reader, element);
                }
                else if (element.S("SignalMessage")) {
                    signalIndex++;
                    this.ParseSignalMessage(reader, element, signalIndex);
                }
            }
        }
        
        /// <summary>
        /// Parse and validate the ebXML request message.
        /// </summary>
        protected internal void ParseRequest() {
            string message;
            // Parses and checks the request once: ParseState 2 or above means it has already been
            // done, and the call only logs at DEBUG level.
            if (this.ParseState >= 2) {
                this.WriteLog(2, "The request is already parsed and will not be re-parsed.");
                return;
            }
            this.isDuplicate = false;
            // Duplicate detection needs TempPathValue; without it the error is recorded and 1218
            // is thrown. A found duplicate only sets isDuplicate and logs, and processing
            // continues.
            if (this.detectDuplicates) {
                if (StringUtil.Gp(this.TempPathValue())) {
                    message = "LogDirectory must be set if DetectDuplicates is enabled.";
                    this.WriteLog(0, message);
                    this.AddProcessingError(1218);
                    throw new EdiException(1218, message);
                }
                if (!StringUtil.Gp(this.MessageId2)) {
                    // Lookup only (create false). A return of 1 means a file for this id already
                    // exists; ProcessParts writes the file later.
                    if (this.CheckMessageIdFile(false, "messageId", this.EdiMessage.GetMessageText()) == 1) {
                        this.isDuplicate = true;
                        message = "Duplicate message detected with Id: " + this.MessageId2;
                        this.WriteLog(0, message);
                    }
                }
                if (!StringUtil.Gp(this.PullMessageId)) {
                    if (this.CheckMessageIdFile(false, "pullMessageId", this.EdiMessage.GetMessageText()) == 1) {
                        this.isDuplicate = true;
                        message = "Duplicate message detected with Id: " + this.PullMessageId;
                        this.WriteLog(0, message);
                    }
                }
                if (!StringUtil.Gp(this.ReceiptMessageId)) {
                    if (this.CheckMessageIdFile(false, "receiptMessageId", this.EdiMessage.GetMessageText()) == 1) {
                        this.isDuplicate = true;
                        message = "Duplicate message detected with Id: " + this.ReceiptMessageId;
                        this.WriteLog(0, message);
                    }
                }
            }
            this.WriteLog(1, "Parsing eb message.");
            // The processor is configured from component state before security processing: the
            // decryption certificate, the rollover fallback, the signing certificate, trusted
            // issuers, the chain flag and the required Messaging element.
            this.EdiMessage.SetMimeHeaders(this.TempFolder);
            this.EdiMessage.SetEncryptionCertificate(this.DecryptionCertificate());
            this.EdiMessage.SetFallbackCertificate(this.rolloverCert);
            this.EdiMessage.SetSigningCertificate(this.SigningCertificate());
            this.EdiMessage.SetTrustedIssuers(this.signerCaCerts);
            this.EdiMessage.SetAllowUntrustedChain(this.verifySignerCertChain);
            this.EdiMessage.SetRequiredElement("/Envelope/Header/Messaging");
            this.EdiMessage.SetVerifyReferences(this.useTransformedXmlAttachment);
            try {
                try {
                    this.EdiMessage.ProcessSecurity();
                    // Signed element references are copied out after ProcessSecurity, count first,
                    // because the indexed setter ignores indexes beyond the current count.
                    this.WsseHeaderPayloadNodesCount(this.EdiMessage.GetSignedElementCount());
                    for (int index = 0; index < this.WsseHeaderPayloadNodesCount(); index++) {
                        this.WsseHeaderPayloadNode(index, this.EdiMessage.GetSignedElement(index));
                    }
                    // Retries the header parse that SendMessage deferred with a 1201 error, now
                    // that security processing has run.
                    if (this.ParseError != null) {
                        this.ParseMessagingHeader();
                        this.ParseError = null;
                    }
                }
                catch (EdiException ex) {
                    // Security errors are added to ErrorList as ebMS errors before being rethrown.
                    this.AddProcessingError(ex.G());
                    throw ex;
                }
            }
            finally {
                // The owned input stream is handed to ZL even on failure, once, because the flag
                // is cleared.
                if (this.CloseInputStream && this.InputStream != null) {
                    try {
                        this.InputStream.ZL();
                    }
                    catch (System.Exception) {
                    }
                    this.InputStream = null;
                    this.CloseInputStream = false;
                }
                // If no signing certificate was configured, the one the processor reports is
                // adopted. ResetState does not clear it, so later messages use it until it is
                // replaced.
                if (this.SigningCertificate() == null) {
                    this.SigningCertificate(this.EdiMessage.GetSigningCertificate());
                }
            }
            // The requirement checks apply only when the UserMessage bit is set, so signal-only
            // messages pass. Failures are recorded as EBMS:0103 and thrown as 1239 or 1240.
            if ((this.MessageType() & 2) == 2) {
                if (this.requireSignature && !this.EdiMessage.IsSignatureChecked()) {
                    message = "RequireSignature is set to 'True', but the message is not signed.";
                    this.WriteLog(0, message);
                    this.AddProcessingError(1239);
                    throw new EdiException(1239, message);
                }
                if (this.requireEncryption && !this.EdiMessage.IsContentDecrypted()) {
                    message = "RequireEncryption is set to 'True', but the message is not encrypted.";
                    this.WriteLog(0, message);
                    this.AddProcessingError(1240);
                    throw new EdiException(1240, message);
                }
            }
            // The state is set before ProcessParts, so a payload failure is not retried by another
            // ParseRequest call; the guard above returns early.
            this.ParseState = 2;
            try {
                this.ProcessParts();
            }
            catch (EdiException ex) {
                this.AddProcessingError(ex.G());
                throw ex;
            }
            this.WriteLog(1, "Finished parsing eb message.");
        }
        
        /// <summary>
        /// Reads one UserMessage into this object's fields. MessageInfo, PartyInfo and
        /// CollaborationInfo must each occur exactly once; MessageProperties and PayloadInfo fill
        /// their lists. Unknown children are only logged.
        /// </summary>
        private void ParseUserMessage(AtomXmlWriter reader, ElementNode userMessage) {
            string message;
            if (userMessage == null) {
                return;
            }
            // Per-message fields and lists are cleared first, so values from an earlier
            // UserMessage never mix with this one.
            this.ResetUserMessageState();
            this.hasUserMessage = true;
            this.WriteLog(2, "Found UserMessage element.");
            this.messageType |= 2;
            // The mpc attribute is required only when an MPC was configured. A mismatch is logged
            // and the received value adopted without throwing; for example, a configured mpcA and
            // a received mpcB leaves Mpc as mpcB.
            if (!StringUtil.Gp(this.Mpc)) {
                string mpc = this.GetAttributeValue(userMessage, "mpc", true);
                if (!StringUtil.Ai(this.Mpc, mpc)) {
                    message = "The MPC in the response does not match the MPC in the request: expected: " 
                                + this.Mpc + ", but was: " + mpc;
                    this.WriteLog(0, message);
                    this.Mpc2(mpc);
                }
            }
            ElementNode partyInfo = null;
            ElementNode messageInfo = null;
            ElementNode collaborationInfo = null;
            for (int index = 0; index < userMessage.N(); index++) {
                ElementNode child = userMessage.Mu(index);
                if (child.S("MessageInfo")) {
                    this.WriteLog(2, "Found MessageInfo element.");
                    if (messageInfo != null) {
                        message = "Invalid eb message (MessageInfo element can only occur once).";
                        this.WriteLog(0, message);
                        this.AddProcessingError(1201);
                        throw new EdiException(1201, message);
                    }
                    messageInfo = child;
                    // MessageId and Timestamp are required; a missing one throws 1201 from
                    // GetElement.
                    string messageId = this.GetElementText(child, "MessageId", true);
                    // MessageIdSet is cleared so that SetMessageId can move the log files when the
                    // log name uses %messageid%.
                    this.MessageIdSet = false;
                    this.SetMessageId(messageId);
                    this.LastMessageId = messageId;
                    this.Timestamp = this.GetElementText(child, "Timestamp", true);
                    this.RefToMessageId = this.GetElementText(child, "RefToMessageId", false);
                    this.WriteLog(2, "\tMessageId: " + this.MessageId2 + ", Timestamp: " + this.Timestamp);
                    if (!StringUtil.Gp(this.RefToMessageId)) {
                        this.WriteLog(2, "\tRefToMessageId: " + this.RefToMessageId);
                    }
                }
                else if (child.S("PartyInfo")) {
                    this.WriteLog(2, "Found PartyInfo element.");
                    if (partyInfo != null) {
                        message = "Invalid eb message (PartyInfo element can only occur once).";
                        this.WriteLog(0, message);
                        this.AddProcessingError(1201);
                        throw new EdiException(1201, message);
                    }
                    partyInfo = child;
                    ElementNode from = null;
                    ElementNode to = null;
                    // PartyInfo may contain only From and To, once each. Any other child throws
                    // 1201. A repeated From throws 1246 and a repeated To throws 1247, which
                    // SendMessage rethrows as 1201.
                    for (int partyIndex = 0; partyIndex < partyInfo.N(); partyIndex++) {
                        ElementNode party = partyInfo.Mu(partyIndex);
                        if (party.S("From")) {
                            if (from != null) {
                                message = "Invalid eb message (From element can only occur once).";
                                this.WriteLog(0, message);
                                this.AddProcessingError(1201);
                                throw new EdiException(1246, message);
                            }
                            from = party;
                            this.WriteLog(2, "Found From element in PartyInfo.");
                            // Role is required. Each PartyId is appended with its optional type
                            // attribute, or an empty type when it is absent.
                            this.FromParty2.SetNamespaceUri(this.GetElementText(from, "Role", true));
                            for (int idIndex = 0; idIndex < from.N(); idIndex++) {
                                ElementNode partyId = from.Mu(idIndex);
                                if (partyId.S("PartyId")) {
                                    this.FromParty2.AddPair(partyId.DD(), this.GetAttributeValue(partyId, "type", false));
                                }
                            }
                            this.WriteLog(2, String.Concat(new string[] {
                                    "\tPartyId: ",
                                    this.FromParty2.GetFirstName(),
                                    ", Role: ",
                                    this.FromParty2.GetNamespaceUri(),
                                    ", @type: ",
                                    this.FromParty2.GetFirstValue()}));
                        }
                        else if (party.S("To")) {
                            if (to != null) {
                                message = "Invalid eb message (To element can only occur once).";
                                this.WriteLog(0, message);
                                this.AddProcessingError(1201);
                                throw new EdiException(1247, message);
                            }
                            to = party;
                            this.WriteLog(2, "Found To element in PartyInfo.");
                            this.ToParty2.SetNamespaceUri(this.GetElementText(to, "Role", true));
                            for (int idIndex = 0; idIndex < to.N(); idIndex++) {
                                ElementNode partyId = to.Mu(idIndex);
                                if (partyId.S("PartyId")) {
                                    this.ToParty2.AddPair(partyId.DD(), this.GetAttributeValue(partyId, "type", false));
                                }
                            }
                            this.WriteLog(2, String.Concat(new string[] {
                                    "\tPartyId: ",
                                    this.ToParty2.GetFirstName(),
                                    ", Role: ",
                                    this.ToParty2.GetNamespaceUri(),
                                    ", @type: ",
                                    this.ToParty2.GetFirstValue()}));
                        }
                        else {
                            message = "Invalid eb message (unexpected element: " + party.i() + ").";
                            this.WriteLog(0, message);
                            this.AddProcessingError(1201);
                            throw new EdiException(1201, message);
                        }
                    }
                    // Both parties are mandatory. Once they are known, log files may be renamed
                    // for the %as4from% token.
                    if (from == null) {
                        message = "Invalid eb message (Cannot find From element).";
                        this.WriteLog(0, message);
                        this.AddProcessingError(1201);
                        throw new EdiException(1201, message);
                    }
                    if (to == null) {
                        message = "Invalid eb message (Cannot find To element).";
                        this.WriteLog(0, message);
                        this.AddProcessingError(1201);
                        throw new EdiException(1201, message);
                    }
                    this.UpdateLogFilesForParty();
                }
                else if (child.S("CollaborationInfo")) {
                    this.WriteLog(2, "Found CollaborationInfo element.");
                    if (collaborationInfo != null) {
                        message = "Invalid eb message (CollaborationInfo element can only occur once).";
                        this.WriteLog(0, message);
                        this.AddProcessingError(1201);
                        throw new EdiException(1201, message);
                    }
                    collaborationInfo = child;
                    // AgreementRef is optional, while Service, Action and ConversationId are
                    // required and throw 1201 when missing.
                    ElementNode agreementRef = this.GetElement(collaborationInfo, "AgreementRef", false);
                    if (agreementRef != null) {
                        this.WriteLog(2, "Found AgreementRef element.");
                        this.AgreementRef = agreementRef.DD();
                        this.AgreementRefType = this.GetAttributeValue(agreementRef, "type", false);
                        this.AgreementRefPMode = this.GetAttributeValue(agreementRef, "pmode", false);
                        this.WriteLog(2, String.Concat(new string[] {
                                "\tAgreementRef: ",
                                this.AgreementRef,
                                ", @type: ",
                                this.AgreementRefType,
                                ", @pmode: ",
                                this.AgreementRefPMode}));
                    }
                    ElementNode service = this.GetElement(child, "Service", true);
                    this.WriteLog(2, "Found Service element.");
                    this.ServiceName = service.DD();
                    this.ServiceType = this.GetAttributeValue(service, "type", false);
                    this.WriteLog(2, "\tService: " + this.ServiceName + ", @type: " + this.ServiceType);
                    this.Action = this.GetElementText(child, "Action", true);
                    this.WriteLog(2, "Found Action element.");
                    this.WriteLog(2, "\tAction: " + this.Action);
                    this.ConversationId = this.GetElementText(child, "ConversationId", true);
                    this.WriteLog(2, "Found ConversationId element.");
                    this.WriteLog(2, "\tConversationId: " + this.ConversationId);
                }
                else if (child.S("MessageProperties")) {
                    this.WriteLog(2, "Found MessageProperties element.");
                    for (int propertyIndex = 0; propertyIndex < child.N(); propertyIndex++) {
                        ElementNode property = child.Mu(propertyIndex);
                        if (property.S("Property")) {
                            this.WriteLog(2, "Found Property element.");
                            // Each property needs a name attribute; its type is optional.
                            PropertyEntry entry = new PropertyEntry(this.GetAttributeValue(property, "name", true), property.DD(), this.GetAttributeValue(property, "type", false));
                            this.MessageProperties.Add((object)entry);
                            this.WriteLog(2, String.Concat(new string[] {
                                    "\tName: ",
                                    entry.GetName(),
                                    ", Value: ",
                                    entry.GetValue(),
                                    ", @type: ",
                                    entry.GetType()}));
                        }
                    }
                }
                else if (child.S("PayloadInfo")) {
                    this.WriteLog(2, "Found PayloadInfo element.");
                    // Each PartInfo becomes an EdiPayload whose href is stored through
                    // SetMessageId. ProcessParts and the EDIDataPartId setting read it back with
                    // GetMessageId.
                    for (int partIndex = 0; partIndex < child.N(); partIndex++) {
                        ElementNode partInfo = child.Mu(partIndex);
                        if (!partInfo.S("PartInfo")) {
                            continue;
                        }
                        this.WriteLog(2, "Found PartInfo element.");
                        EdiPayload payload = new EdiPayload();
                        string href = this.GetAttributeValue(partInfo, "href", false);
                        payload.SetMessageId(href);
                        this.PayloadParts.Add((object)payload);
                        bool hasMimeType = false;
                        bool hasFileName = false;
                        ElementNode partProperties = this.GetElement(partInfo, "PartProperties", false);
                        if (partProperties != null) {
                            this.WriteLog(2, "Found PartProperties element.");
                            for (int propertyIndex = 0; propertyIndex < partProperties.N(); propertyIndex++) {
                                ElementNode property = partProperties.Mu(propertyIndex);
                                if (!property.S("Property")) {
                                    continue;
                                }
                                this.WriteLog(2, "Found Property element.");
                                string name = this.GetAttributeValue(property, "name", true);
                                string value = property.DD();
                                this.WriteLog(2, "\tName: " + name + ", Value: " + value);
                                // EdiStrings.N compares the property name. MimeType sets both the
                                // content type and the transfer encoding, which ProcessParts
                                // checks for gzip payloads. CompressionType sets the content
                                // encoding, and the configured file name property sets location
                                // and description. Other properties are kept as attachments.
                                if (EdiStrings.N(name, "MimeType")) {
                                    payload.SetContentType(value);
                                    payload.SetTransferEncoding(value);
                                    hasMimeType = true;
                                }
                                else if (EdiStrings.N(name, "CompressionType")) {
                                    payload.SetContentEncoding(value);
                                }
                                else if (EdiStrings.N(name, this.filenameProperty)) {
                                    payload.SetContentLocation(value);
                                    payload.SetDescription(value);
                                    hasFileName = true;
                                }
                                else {
                                    payload.AddAttachment(new PropertyEntry(name, value));
                                }
                            }
                        }
                        SwaAttachment attachment = null;
                        // An empty or '#' href points to the SOAP body, and a "cid:" href is
                        // looked up without its four-character prefix. Other hrefs find no MIME
                        // part, so the defaults below are not filled.
                        if (StringUtil.Gp(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
                            attachment = this.EdiMessage.GetBodyPart();
                        }
                        else if (payload.GetMessageId().StartsWith("cid:", System.StringComparison.Ordinal)) {
                            attachment = this.EdiMessage.FindPartById(StringUtil.AF(payload.GetMessageId(), 4));
                        }
                        if (attachment != null) {
                            // The content type falls back to the MIME part's own type when no
                            // MimeType property was given.
                            if (!hasMimeType) {
                                TextBuilder contentType = new TextBuilder();
                                attachment.CopyContentTypeTo(contentType);
                                if (contentType.H() > 0) {
                                    payload.SetContentType(contentType.w());
                                }
                            }
                            // Without a file name property, the MIME name is used, or the MIME
                            // file name when the name is empty. For example, with no name and file
                            // name "a.xml", FileName, Description and ContentIdentifier all become
                            // "a.xml".
                            if (!hasFileName) {
                                TextBuilder name = new TextBuilder();
                                attachment.CopyNameTo(name);
                                TextBuilder fileName = new TextBuilder();
                                attachment.CopyFileNameTo(fileName);
                                if (name.H() <= 0) {
                                    name = fileName;
                                }
                                if (name.H() > 0) {
                                    payload.SetFileName(name.w());
                                    payload.SetDescription(fileName.w());
                                    payload.SetContentIdentifier(fileName.w());
                                }
                            }
                        }
                        // The freshly parsed part starts clean; ProcessParts later restores this
                        // flag after copying content.
                        payload.SetDirty(false);
                    }
                }
                else {
                    this.WriteLog(2, "Unknown element " + child.i());
                }
            }
            // The three mandatory sections are checked after the loop, so their order within the
            // UserMessage does not matter.
            if (partyInfo == null) {
                message = "Invalid eb message (Cannot find PartyInfo element).";
                this.WriteLog(0, message);
                this.AddProcessingError(1201);
                throw new EdiException(1201, message);
            }
            if (messageInfo == null) {
                message = "Invalid eb message (Cannot find MessageInfo element).";
                this.WriteLog(0, message);
                this.AddProcessingError(1201);
                throw new EdiException(1201, message);
            }
            if (collaborationInfo == null) {
                message = "Invalid eb message (Cannot find CollaborationInfo element).";
                this.WriteLog(0, message);
                this.AddProcessingError(1201);
                throw new EdiException(1201, message);
            }
        }
        
        /// <summary>
        /// Overwrites Mpc with the value XmlSecurityHelper.m returns for the "mpc" attribute, then
        /// copies the known children. A later duplicate child overwrites an earlier one, and
        /// unknown children are ignored.
        /// </summary>
        private void ParsePullRequest(AtomXmlWriter reader, ElementNode pullRequest) {
            this.Mpc = XmlSecurityHelper.m(pullRequest, "mpc");
            for (int index = 0; index < pullRequest.N(); index++) {
                ElementNode child = pullRequest.Mu(index);
                if (child.S("RefToMessageId")) {
                    this.PullRefToMessageId = child.DD();
                }
                else if (child.S("ConversationId")) {
                    this.PullConversationId2 = child.DD();
                }
                else if (child.S("AgreementRef")) {
                    this.PullAgreementRef2 = child.DD();
                }
                else if (child.S("Service")) {
                    this.PullService2 = child.DD();
                    this.PullServiceType = XmlSecurityHelper.m(child, "type");
                }
                else if (child.S("Action")) {
                    this.PullAction = child.DD();
                }
            }
        }
        
        /// <summary>
        /// Records the content of one Receipt signal and returns it. A new object replaces
        /// ReceiptNode on each call. signalIndex and receiptIndex are 1-based; for example, the
        /// first receipt of the second signal gives the path
        /// /Envelope/Header/Messaging/SignalMessage[2]/Receipt[1].
        /// </summary>
        protected internal virtual PartyIdentifier ParseReceiptSignal(AtomXmlWriter reader, ElementNode receipt, int signalIndex, int receiptIndex) {
            this.ReceiptNode = new PartyIdentifier();
            if (this.TransformReceipt()) {
                PartyIdentifier node = this.ReceiptNode;
                string message = this.EdiMessage.GetMessageText();
                string path = "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]";
                node.SetIdentifierType(XmlSecurityHelper.y(message, path, "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
            }
            else {
                this.ReceiptNode.SetIdentifierType(reader.u(receipt.G(), receipt.D()));
            }
            return this.ReceiptNode;
        }
        
        /// <summary>
        /// Builds an ErrorDetail from an Error element. errorCode and severity are required and
        /// throw 1201 when missing. Severity goes through SeverityCode, so anything other than
        /// "failure" counts as a warning.
        /// </summary>
        private ErrorDetail ReadErrorDetail(ElementNode element) {
            ErrorDetail error = new ErrorDetail();
            error.SetNamespace(this.GetAttributeValue(element, "origin", false));
            error.SetCategory(this.GetAttributeValue(element, "category", false));
            error.SetErrorCode(this.GetAttributeValue(element, "errorCode", true));
            error.SetSeverity(EdiComponent.SeverityCode(this.GetAttributeValue(element, "severity", true)));
            error.SetDetail(this.GetAttributeValue(element, "refToMessageInError", false));
            error.SetDescription(this.GetElementText(element, "Description", false));
            error.SetLocation(this.GetElementText(element, "ErrorDetail", false));
            error.SetShortDescription(this.GetAttributeValue(element, "shortDescription", false));
            return error;
        }
        
        /// <summary>
        /// Maps an internal error code to an ebMS error entry and appends it to ErrorList. Every
        /// entry has severity 1 and an empty origin. The reference is the UserMessage id, except
        /// for 1242, which uses the pull message id.
        /// </summary>
        private void AddProcessingError(int code) {
            string errorCode = "";
            string origin = "";
            string shortDescription = "";
            string refToMessageId = "";
            string category = "Communication";
            int severity = 1;
            ErrorDetail error;
            // Header problems (1201, 1225, 1226, 1231, 1232) become EBMS:0009 InvalidHeader in the
            // Unpackaging category.
            if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
                errorCode = "EBMS:0009";
                shortDescription = "InvalidHeader";
                category = "Unpackaging";
                refToMessageId = this.MessageId();
            }
            else if (code == 1242) {
                errorCode = "EBMS:0101";
                shortDescription = "FailedAuthentication";
                category = "Processing";
                refToMessageId = this.PullMessageId2();
            }
            else if (code == 1230 || code == 1227 || code == 1229) {
                errorCode = "EBMS:0101";
                shortDescription = "FailedAuthentication";
                category = "Processing";
                refToMessageId = this.MessageId();
            }
            else if (code == 1238 || code == 1236) {
                errorCode = "EBMS:0102";
                shortDescription = "FailedDecryption";
                category = "Processing";
                refToMessageId = this.MessageId();
            }
            else if (code == 1220) {
                errorCode = "EBMS:0303";
                shortDescription = "DecompressionFailure";
                category = "Communication";
                refToMessageId = this.MessageId();
            }
            else if (code == 1239 || code == 1240) {
                errorCode = "EBMS:0103";
                shortDescription = "PolicyNoncompliance";
                category = "Processing";
                refToMessageId = this.MessageId();
            }
            else if (code == 1214 || code == 1240) {
                errorCode = "EBMS:0302";
                shortDescription = "InvalidReceipt";
                category = "Communication";
                refToMessageId = this.MessageId();
            }
            else if (code == 1204) {
                errorCode = "EBMS:0011";
                shortDescription = "ExternalPayloadError";
                category = "Content";
                refToMessageId = this.MessageId();
            }
            else {
                errorCode = "EBMS:0004";
                shortDescription = "Other";
                category = "Content";
                refToMessageId = this.MessageId();
            }
            error = new ErrorDetail(errorCode, severity, origin, shortDescription);
            error.SetDetail(refToMessageId);
            error.SetCategory(category);
            this.ErrorList.Add((object)error);
        }
        
        /// <summary>
        /// Builds the AS4 receipt for messageId into a new ReceiptList. The receipt XML, produced
        /// through SoapLogger and passed through StringUtil.kX, becomes the identifier type. Its
        /// content depends on whether signature references are found in message.
        /// </summary>
        private void BuildReceipt(string messageId, string message, string signaturePath) {
            this.ReceiptList = new PartyIdentifier();
            this.ReceiptList.SetIdentifierValue(messageId);
            SoapLogger writer = new SoapLogger(this, dxr);
            writer.a("");
            writer.Q("");
            writer.k(this.ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            AtomXmlWriter reader = new AtomXmlWriter(this, dxr);
            reader.Hf(true);
            reader.ZA(message);
            // Without a signature path, the WS-Security header is used when Hv finds it in the
            // message.
            if (StringUtil.Gp(signaturePath)) {
                if (reader.Hv("/Envelope/Header/Security")) {
                    signaturePath = "/Envelope/Header/Security";
                }
            }
            string referencePath = signaturePath + "/Signature/SignedInfo/Reference";
            // With signature references, one MessagePartNRInformation entry is written for each
            // Reference under SignedInfo. Each entry's path index counts only Reference elements,
            // starting at 1, and TransformReceipt chooses canonical or plain text.
            if (!StringUtil.Gp(signaturePath) && reader.Hv(referencePath)) {
                ElementNode reference = reader.Hb(referencePath);
                writer.k("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
                ElementNode signedInfo = reference.p();
                int referenceIndex = 0;
                for (int index = 0; index < signedInfo.N(); index++) {
                    ElementNode node = signedInfo.Mu(index);
                    if (!node.S("Reference")) {
                        continue;
                    }
                    referenceIndex++;
                    writer.k("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
                    if (this.TransformReceipt()) {
                        writer.e(XmlSecurityHelper.a(message, referencePath + "[" + referenceIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
                    }
                    else {
                        writer.e(reader.u(node.G(), node.D()));
                    }
                    writer.y();
                }
                writer.y();
            }
            else {
                // Without references, the receipt carries the UserMessage itself. A message
                // without a UserMessage throws 1205.
                ElementNode userMessage = reader.Hb("/Envelope/Header/Messaging/UserMessage");
                if (userMessage == null) {
                    this.WriteLog(0, "Unknown orginal message.");
                    throw new EdiException(1205, "Unknown original message.");
                }
                if (this.TransformReceipt()) {
                    writer.e(XmlSecurityHelper.y(message, userMessage.C(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
                }
                else {
                    writer.e(reader.u(userMessage.G(), userMessage.D()));
                }
            }
            writer.V();
            this.ReceiptList.SetIdentifierType(StringUtil.kX(writer.Q()));
        }
        
        /// <summary>
        /// Returns 1 when the file for key already exists, 0 when it was created or already absent
        /// with nothing to write, and 2 on any failure or when no file name can be built. For
        /// example, TempPathValue " /logs/ " becomes "/logs" before FileLocator.e() and the "{...}"
        /// name are appended.
        /// </summary>
        private int CheckMessageIdFile(bool create, string key, string content) {
            try {
                string folder = this.TempPathValue();
                folder = folder.Trim();
                if (folder.EndsWith("\\", System.StringComparison.Ordinal) || folder.EndsWith("/", System.StringComparison.Ordinal)) {
                    folder = StringUtil.k(folder, 0, folder.Length - 1);
                }
                TextBuilder2 path = new TextBuilder2();
                path.YLb(folder + FileLocator.e());
                if (this.BuildFileName(path, key)) {
                    FileLocator file = new FileLocator(path.i());
                    // An existing file means a duplicate. It is reported before any creation
                    // attempt, so the create path never overwrites a file.
                    if (file.o()) {
                        return 1;
                    }
                    // With empty content, no file is written, yet 0 is still returned when X
                    // reports true.
                    if (create && file.X()) {
                        ByteStream stream = null;
                        try {
                            if (!StringUtil.Gp(content)) {
                                stream = new FileOutputStream(file);
                                stream.hY(StringUtil.kR(file.a()));
                                stream.ZK();
                                stream.ZL();
                                stream = null;
                            }
                        }
                        catch (System.Exception) {
                            if (stream != null) {
                                stream.ZL();
                            }
                            file.u();
                            return 2;
                        }
                        return 0;
                    }
                }
            }
            catch (System.Exception ex) {
                // Any other exception is logged at DEBUG level only, and the method returns 2.
                this.WriteLog(2, EdiException.G(ex));
            }
            return 2;
        }
        
        private string GenerateMessageId() {
            // The id takes the form value@IdRight, where the value comes from
            // XmlSecurityHelper.y().
            return XmlSecurityHelper.y() + "@" + this.SenderDomain2();
        }
        
        /// <summary>
        /// Does nothing when the id is unchanged or no log writer exists. Otherwise it stores the
        /// id and moves the log files when the log name or template holds %messageid% and
        /// MessageIdSet is false.
        /// </summary>
        private void SetMessageId(string messageId) {
            if (messageId.Equals(this.MessageId2) || this.EdiLog() == null) {
                return;
            }
            this.MessageId2 = messageId;
            string logName = this.EdiLog2.B();
            logName = logName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string template = this.FileNameTemplate();
            template = template.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if ((logName.Contains("%messageid%") || template.Contains("%messageid%")) && !this.MessageIdSet) {
                this.MoveLogFiles();
            }
        }
        
        /// <summary>
        /// After EdiLog2 has applied its new naming, moves the files from the old temp path to
        /// names built from the new log name. Each file keeps the part of its name from its first
        /// '.', through AF. An existing target with that name is deleted first. The old folder is
        /// removed if the temp path changed.
        /// </summary>
        private void MoveLogFiles() {
            string oldFolder = this.TempPathValue();
            string oldLog = this.LogDirectory();
            this.EdiLog2.G();
            this.EdiLog2.N();
            // When the log directory is unchanged, nothing was renamed and no files are moved.
            if (oldLog.Equals(this.LogDirectory())) {
                return;
            }
            FileLocator newLog = new FileLocator(this.LogDirectory());
            string newPrefix = newLog.a();
            FileLocator folder = new FileLocator(oldFolder);
            FileLocator[] files = folder.fu();
            for (int index = 0; index < files.Length; index++) {
                string name = files[index].a();
                string extension = StringUtil.AF(name, name.IndexOf('.'));
                FileLocator target = new FileLocator(this.TempPathValue(), newPrefix + extension);
                if (!target.a().Equals(name)) {
                    if (target.o()) {
                        target.u();
                    }
                    CollectionUtil.X(files[index], target);
                }
            }
            if (!this.TempPathValue().Equals(oldFolder)) {
                folder.u();
            }
        }
        
        /// <summary>
        /// Moves the log files when the log name or template contains %as4from%, so they follow the
        /// sender party parsed from PartyInfo.
        /// </summary>
        private void UpdateLogFilesForParty() {
            string logName = this.EdiLog2.B();
            logName = logName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string template = this.FileNameTemplate();
            template = template.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (logName.Contains("%as4from%") || template.Contains("%as4from%")) {
                this.MoveLogFiles();
            }
        }
        
        /// <summary>
        /// Reads one SignalMessage. The MessageInfo values are kept locally, and at the end they
        /// are stored as error, pull or receipt ids in that order of priority. Each Error,
        /// PullRequest and Receipt child also sets its messageType bit.
        /// </summary>
        private void ParseSignalMessage(AtomXmlWriter reader, ElementNode signalMessage, int signalIndex) {
            if (signalMessage == null) {
                return;
            }
            this.WriteLog(2, "Found SignalMessage element.");
            string messageId = "";
            string timestamp = "";
            string refToMessageId = "";
            bool isError = false;
            bool isPullRequest = false;
            int receiptIndex = 0;
            PartyIdentifier receipt = null;
            for (int index = 0; index < signalMessage.N(); index++) {
                ElementNode child = signalMessage.Mu(index);
                if (child.S("MessageInfo")) {
                    this.WriteLog(2, "Found MessageInfo element.");
                    messageId = this.GetElementText(child, "MessageId", true);
                    timestamp = this.GetElementText(child, "Timestamp", true);
                    refToMessageId = this.GetElementText(child, "RefToMessageId", false);
                    this.WriteLog(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
                    if (!StringUtil.Gp(refToMessageId)) {
                        this.WriteLog(2, "\tRefToMessageId: " + refToMessageId);
                    }
                }
                else if (child.S("Error")) {
                    this.messageType |= 8;
                    isError = true;
                    this.WriteLog(2, "Found Error element.");
                    ErrorDetail error = this.ReadErrorDetail(child);
                    // The detail starts as this signal's RefToMessageId, which is only filled if
                    // MessageInfo came before the Error element. A non-empty refToMessageInError
                    // attribute overrides it.
                    error.SetDetail(refToMessageId);
                    string refInError = this.GetAttributeValue(child, "refToMessageInError", false);
                    if (!StringUtil.Gp(refInError)) {
                        error.SetDetail(refInError);
                    }
                    this.ErrorList.Add((object)error);
                    // Errors read from a received signal are marked not recoverable.
                    error.SetRecoverable(false);
                    this.WriteLog(2, String.Concat(new string[] {
                            "\t@errorCode: ",
                            error.GetErrorCode(),
                            ", @severity: ",
                            EdiComponent.SeverityName(error.GetSeverity()),
                            ", Description: ",
                            error.GetDescription()}));
                }
                else if (child.S("PullRequest")) {
                    this.messageType |= 1;
                    isPullRequest = true;
                    this.ParsePullRequest(reader, child);
                }
                else if (child.S("Receipt")) {
                    // receiptIndex counts Receipt elements within this signal from 1, for the path
                    // used by ParseReceiptSignal.
                    receiptIndex++;
                    this.messageType |= 4;
                    receipt = this.ParseReceiptSignal(reader, child, signalIndex, receiptIndex);
                }
                else {
                    this.WriteLog(2, "Unknown element " + child.i());
                }
            }
            // When a signal holds both an Error and a Receipt, its ids are stored only as error
            // ids.
            if (isError) {
                this.ErrorMessageId = messageId;
                this.ErrorTimestamp = timestamp;
            }
            else if (isPullRequest) {
                this.PullMessageId = messageId;
                this.PullMessageTimestamp = timestamp;
            }
            else {
                this.ReceiptMessageId = messageId;
                this.ReceiptTimestamp = timestamp;
                receipt.SetIdentifierValue(refToMessageId);
            }
        }
        
        /// <summary>
        /// Clears the fields and lists that a UserMessage fills. It is called before each
        /// UserMessage is read; pull, receipt and error state is left alone.
        /// </summary>
        private void ResetUserMessageState() {
            this.MessageId2 = "";
            this.LastMessageId = "";
            this.Timestamp = "";
            this.RefToMessageId = "";
            this.FromParty2.Clear();
            this.ToParty2.Clear();
            this.AgreementRef = "";
            this.AgreementRefType = "";
            this.AgreementRefPMode = "";
            this.ServiceName = "";
            this.ServiceType = "";
            this.Action = "";
            this.ConversationId = "";
            this.MessageProperties.Clear();
            this.PayloadParts.Clear();
        }
        
        /// <summary>
        /// Writes a log entry at the given level.
        /// </summary>
        protected internal void WriteLog(int level, string message) {
            // Messages above the configured level are dropped. For example, at LogLevel 1, DEBUG
            // (2) messages are dropped and INFO and ERROR messages pass.
            if (level > this.LogLevel()) {
                return;
            }
            // The file line has the form "[INFO]text" followed by CRLF. It is written only when a
            // log writer exists and the processor's log filter allows "log". The OnLog event is
            // raised either way, with the component name in brackets.
            if (this.EdiLog() != null && this.EdiMessage.ShouldLog("log")) {
                IDebugWriter log = this.EdiLog2;
                string extension = ".log";
                string[] parts = new string[] {
                        "[",
                        EdiComponent.LogLevelName(level),
                        "]",
                        message,
                        "\r\n"};
                log.V(extension, String.Concat(parts));
            }
            this.OnLog(EdiComponent.LogLevelName(level), "[" + this.componentName + "]" + message);
        }
        
        /// <summary>
        /// A missing optional element yields an empty string; a missing required one throws 1201
        /// from GetElement.
        /// </summary>
        protected internal string GetElementText(ElementNode parent, string name, bool required) {
            ElementNode element = this.GetElement(parent, name, required);
            return element != null ? element.DD() : "";
        }
        
        /// <summary>
        /// Mr looks up the child; when it is null and required is true, the method throws 1201
        /// naming the element.
        /// </summary>
        protected internal ElementNode GetElement(ElementNode parent, string name, bool required) {
            ElementNode element = parent.Mr(name);
            if (element == null && required) {
                throw new EdiException(1201, "The " + name + " element is REQUIRED.");
            }
            return element;
        }
        
        /// <summary>
        /// Takes the first attribute for which m(name) is true. A missing required attribute throws
        /// 1201, and a missing optional one yields an empty string.
        /// </summary>
        protected internal string GetAttributeValue(ElementNode element, string name, bool required) {
            AttributeNode attribute = null;
            for (int index = 0; index < element.gwc.Count; index++) {
                if (((AttributeNode)element.gwc[index]).m(name)) {
                    attribute = (AttributeNode)element.gwc[index];
                    break;
                }
            }
            if (attribute == null && required) {
                throw new EdiException(1201, "The " + name + " attribute is REQUIRED.");
            }
            if (attribute == null) {
                return "";
            }
            return attribute.V();
        }
        
        /// <summary>
        /// Level names used in log lines and OnLog; levels outside 0 to 2 give an empty string.
        /// </summary>
        public static string LogLevelName(int level) {
            switch (level) {
                case 2:
                    return "DEBUG";
                case 1:
                    return "INFO";
                case 0:
                    return "ERROR";
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Maps "failure" to 1; "warning" and any other or empty text map to 0, so unknown
        /// severities are treated as warnings.
        /// </summary>
        public static int SeverityCode(string severity) {
            if (EdiStrings.N(severity, "warning")) {
                return 0;
            }
            if (EdiStrings.N(severity, "failure")) {
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// Reverse of SeverityCode for log output; values other than 0 and 1 give an empty string.
        /// </summary>
        public static string SeverityName(int severity) {
            switch (severity) {
                case 0:
                    return "WARNING";
                case 1:
                    return "FAILURE";
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Builds a line from the values ZI returns until a negative value, 10, or 13 ends it.
        /// After 13, one more value is taken and discarded. For example, 97, 98, 13, 10 give "ab"
        /// with all four values consumed.
        /// </summary>
        protected internal static string ReadLine(ByteStream stream) {
            System.Text.StringBuilder line = new System.Text.StringBuilder();
            int ch = stream.ZI();
            while (ch >= 0) {
                if (ch == 13) {
                    stream.ZI();
                    break;
                }
                if (ch == 10) {
                    break;
                }
                line.Append((char)ch);
                ch = stream.ZI();
            }
            return line.ToString();
        }
        
        /// <summary>
        /// This event is fired when output from the object is generated.
        /// </summary>
        public virtual void OnLog(string level, string message) {
        }
        
        /// <summary>
        /// Forwards the bytes to the string overload only when FireEDILogInEvent or
        /// WriteLogFilesToEvent is on.
        /// </summary>
        public void OnLog(string level, byte[] data) {
            if (this.fireLogInEvent) {
                this.OnLog(level, StringUtil.kQ(data));
            }
        }
        
        /// <summary>
        /// Gives the processor the decryption and rollover certificates again, so changes made by a
        /// handler of this event take effect.
        /// </summary>
        public virtual void OnSigningCert(string subject, string issuer, string serialNumber, string thumbprint) {
            this.EdiMessage.SetEncryptionCertificate(this.decryptionCertificate);
            this.EdiMessage.SetFallbackCertificate(this.rolloverCert);
        }
        
        /// <summary>
        /// Gives the processor the current signing certificate again, so a handler may replace it
        /// before signing.
        /// </summary>
        public virtual void OnSigningData(string messageId, string contentType, string headers, byte[] data) {
            this.EdiMessage.SetSigningCertificate(this.SigningCertificate());
        }
        
        public virtual void OnAttachmentInfo(string messageId, string[] names, string contentType, bool[] flags) {
        }
        
        public void EbPrefix2(string value) {
            this.ebPrefix = value;
        }
        
        public string EbPrefix2() {
            return this.ebPrefix;
        }
        
        public void SoapPrefix2(string value) {
            this.soapPrefix = value;
        }
        
        public string SoapPrefix2() {
            return this.soapPrefix;
        }
        
        public void SetLogFileName(string value) {
            this.EdiLog2.j(value);
        }
        
        /// <summary>
        /// Used as the duplicate-detection folder by CheckMessageIdFile and as the old folder in
        /// MoveLogFiles; ParseRequest requires it when DetectDuplicates is on.
        /// </summary>
        public string TempPathValue() {
            return this.EdiLog2.D();
        }
        
        public string LogDirectory() {
            return this.EdiLog2.V();
        }
        
        /// <summary>
        /// Appends a file name part for key to path. AS4From uses the first From party with ':'
        /// replaced by '_', so "urn:a:b" gives "urn_a_b"; with no party a generated value is used.
        /// MessageId and receiptMessageId use the matching id, and any other key returns false.
        /// </summary>
        public virtual bool BuildFileName(TextBuilder2 path, string key) {
            if (StringUtil.Ai(key, "AS4From")) {
                if (this.FromParty2.GetCount() > 0) {
                    string party = this.FromParty2.GetName(0);
                    party = party.Replace(":", "_");
                    path.YLb(party);
                }
                else {
                    path.YLb(XmlSecurityHelper.y());
                }
                return true;
            }
            string id = null;
            if (StringUtil.Ai(key, "MessageId")) {
                // Asking for the MessageId key while no id is set generates one and stores it in
                // MessageId2.
                if (StringUtil.Gp(this.MessageId2)) {
                    this.MessageId2 = this.GenerateMessageId();
                }
                id = this.MessageId2;
            }
            if (StringUtil.Ai(key, "receiptMessageId")) {
                id = this.ReceiptMessageId;
            }
            if (StringUtil.Gp(id)) {
                return false;
            }
            // One leading '<' and one trailing '>' are stripped. For example, "<abc@host>" becomes
            // "abc@host", which is then encoded and wrapped as "{...}".
            int start = 0;
            if (id.Length > 0 && id[0] == '<') {
                start++;
            }
            int end = id.Length;
            if (id[end - 1] == '>') {
                end--;
            }
            id = StringUtil.k(id, start, end);
            path.YLb("{" + ProfileManager.EncodePartnerDirectory(id) + "}");
            return true;
        }
        
        public string TempDirectory2() {
            return this.tempDirectory;
        }
        
        /// <summary>
        /// Setting this makes ProcessParts write payloads to files in that folder.
        /// </summary>
        public void TempDirectory2(string value) {
            this.tempDirectory = value;
        }
        
        public string PullMessageId2() {
            return this.PullMessageId;
        }
        
        public bool CompressPayloads2() {
            return this.compressPayloads;
        }
        
        public void CompressPayloads2(bool value) {
            this.compressPayloads = value;
        }
        
        public string SenderDomain2() {
            return this.idRight;
        }
        
        public override int LogLevel() {
            return this.logLevel;
        }
        
        /// <summary>
        /// Accepts only 0, 1 or 2, throwing 1223 otherwise, and forwards the level to the
        /// processor.
        /// </summary>
        public override void LogLevel(int level) {
            if (level < 0 || level > 2) {
                throw new EdiException(1223, "Only 0, 1 or 2 is valid for log level.");
            }
            this.logLevel = level;
            if (this.EdiMessage2() != null) {
                this.EdiMessage.SetLogLevel(level);
            }
        }
        
        /// <summary>
        /// Profiles 2 and 3 turn both requirements on; ParseRequest enforces them for UserMessage
        /// requests.
        /// </summary>
        public void RequireEncryption2(bool value) {
            this.requireEncryption = value;
        }
        
        public void RequireSignature2(bool value) {
            this.requireSignature = value;
        }
        
        public void ContentProfile2(string value) {
            this.contentProfile = value;
        }
        
        public void ResponseStatus2(int value) {
            this.responseStatus = value;
        }
        
        public void ProxyHost2(string value) {
            this.proxyHost = value;
        }
        
        public void UseNonce2(bool value) {
            this.useNonce = value;
        }
    }
}
