/*
 * Holds the settings and per-exchange state of an ebMS 3.0 messaging component, and implements
 * both sending and receiving on top of a WsseSoapMessage engine. On receive, ReadMessage loads the
 * request into MessageEngine and walks the Messaging header into user-message, pull-request, error
 * and receipt fields. ParseMessage then processes the security header and enforces the
 * RequireSignature and RequireEncryption checks, and ParsePayloads extracts the payload bytes and
 * builds the non-repudiation receipt. On send, BuildUserMessage writes the Messaging header with
 * the UserMessage, receipt, pull-request and error signals, and returns a freshly configured
 * engine that carries the attachments. ProcessingState records how far the receive pipeline has
 * got so repeated calls skip finished stages, and ResetState returns the per-exchange fields to
 * their defaults.
 */
namespace Archiving {
	/// <summary>
	/// Abstract base whose subclasses extend it through the virtual members WriteLog,
	/// ResolveFileName, ParsePayloads, ClearReceiveState, CreateReceiptData and the On* callbacks;
	/// the order of the receive stages is fixed here.
	/// </summary>
	internal abstract class EbmsMessageBase : EngineInfoProvider, IReceiverContext, IEbmsSettings {
		/// <summary>
		/// Created only by the RolloverCertSubject option from the three RolloverCertStore*
		/// settings, so those must be set before the subject; handed to the engine as its fallback
		/// certificate when parsing and in OnSendPrepare.
		/// </summary>
		private KeyMaterial rolloverCert;
		
		/// <summary>
		/// Created only by the RolloverSigningCertSubject option from the RolloverSigningCertStore*
		/// settings; BuildUserMessage passes it to the outgoing engine through SetSecondSignerCert.
		/// </summary>
		private KeyMaterial rolloverSigningCert;
		
		/// <summary>
		/// Set once by the constructor; Log puts it in brackets in front of every message it hands
		/// to WriteLog.
		/// </summary>
		private string componentName = "";
		
		/// <summary>
		/// Directory for "&lt;MessageId&gt;.msg" copies of sent messages so that a later
		/// asynchronous receipt can be checked against them; when it is empty, saving, loading and
		/// deleting all do nothing.
		/// </summary>
		private string asyncReceiptInfoDir = "";
		
		/// <summary>
		/// When set, ParsePayloads writes each received payload that has no caller-supplied output
		/// stream into a file in this directory.
		/// </summary>
		private string attachmentDir = "";
		
		/// <summary>
		/// Only the value 1 is acted on: WriteUserMessage then adds a CompressionType property and
		/// gzips the payload. Profiles 1 to 3 set it to 1, and ResetState puts it back to 0.
		/// </summary>
		private int compressionMode = 0;
		
		/// <summary>
		/// Consulted only when compressionMode is 1; false leaves payloads with an XML content type
		/// uncompressed.
		/// </summary>
		private bool compressXmlPayloads = true;
		
		/// <summary>
		/// Short algorithm name that BuildUserMessage passes to the engine's SetSymmetricAlgorithm;
		/// every profile and ResetState restore this default.
		/// </summary>
		private string dataEncryptionAlgorithm = "AES128GCM";
		
		/// <summary>
		/// Stored as a URI; SetKeyEncryptionMethod turns the short names it knows into URIs before
		/// storing them.
		/// </summary>
		private string keyEncryptionMethod = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
		
		/// <summary>
		/// Empty until a value is set or profile 3 chooses ECDH-ES; ResetState does not touch it,
		/// nor the two key derivation fields below, so a value chosen by a profile stays after a
		/// reset.
		/// </summary>
		private string keyAgreementMethod = "";
		
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		
		private string keyDerivationDigest = "http://www.w3.org/2001/04/xmlenc#sha256";
		
		/// <summary>
		/// Passed to the outgoing engine through SetDigestName; also reachable through the
		/// RSAHashAlgorithm and OAEPRSAHashAlgorithm options.
		/// </summary>
		private string rsaHashAlgorithm = "SHA256";
		
		/// <summary>
		/// Passed to the outgoing engine through SetDigestUri.
		/// </summary>
		private string referenceHashAlgorithm = "SHA256";
		
		/// <summary>
		/// Passed to the outgoing engine through SetDigestMethodName.
		/// </summary>
		private string mgf1HashAlgorithm = "SHA256";
		
		/// <summary>
		/// Passed to the outgoing engine through SetSignatureKeyName.
		/// </summary>
		private string oaepParams = "";
		
		/// <summary>
		/// When true, ParseMessage looks for marker files of incoming ids in LogDirectory and
		/// ParsePayloads creates them; ParseMessage throws 1218 if LogDirectory is not set. Only
		/// profile 1 or the DetectDuplicates option turn it on.
		/// </summary>
		private bool detectDuplicates = false;
		
		/// <summary>
		/// Cleared at the start of every ParseMessage and set when a marker file for one of the
		/// received ids already exists.
		/// </summary>
		private bool duplicateDetected = false;
		
		/// <summary>
		/// Appended after "@" to every generated message id and part id; settable through the
		/// IdRight option and returned by GetOwnerId.
		/// </summary>
		private string idRight = "nsoftware";
		
		/// <summary>
		/// Prefix used for the mustUnderstand attribute and given to the outgoing engine;
		/// ProcessMessagingHeader replaces it with the prefix of the received envelope.
		/// </summary>
		private string soapPrefix = "soapenv";
		
		/// <summary>
		/// Prefix written on every ebMS element; ProcessMessagingHeader replaces it with the prefix
		/// found on the received Messaging element and falls back to "eb3".
		/// </summary>
		private string ebmsPrefix = "eb3";
		
		/// <summary>
		/// Read by ReadMessage to decide whether a failed load is an error: 2 tolerates it and 1
		/// tolerates it for a "200 OK" root text. ParsePayloads also builds no receipt while it is
		/// 2.
		/// </summary>
		protected internal int ExchangeState = 0;
		
		/// <summary>
		/// Profile number 0 to 3, checked by SetProfile; 1 changes how RefToMessageId,
		/// ConversationId and attachments are written, and 3 triggers the certificate checks before
		/// sending.
		/// </summary>
		protected internal int Profile = 0;
		
		/// <summary>
		/// Id of the user message: read from MessageInfo when receiving, and generated by
		/// WriteUserMessage when sending unless the caller set it.
		/// </summary>
		protected internal string MessageId = "";
		
		/// <summary>
		/// The MessageId exactly as received; MessageId itself goes through UpdateMessageId.
		/// </summary>
		protected internal string ReceivedMessageId = "";
		
		protected internal string Timestamp = "";
		
		protected internal string RefToMessageId = "";
		
		/// <summary>
		/// True only after SetMessageId; WriteUserMessage keeps a caller-set id only while this is
		/// true, and UpdateMessageId renames log files only while it is false.
		/// </summary>
		protected internal bool MessageIdSet = false;
		
		/// <summary>
		/// Timestamp stamped on the last UserMessage written; the MessageTimestampSent option
		/// reports it.
		/// </summary>
		protected internal string TimestampSent = "";
		
		/// <summary>
		/// Filled when a PullRequest signal is written or received; the Pull* fields after it
		/// describe the request's optional selectors.
		/// </summary>
		protected internal string PullMessageId = "";
		
		protected internal string PullTimestamp = "";
		
		protected internal string PullRefToMessageId = "";
		
		protected internal string PullConversationId = "";
		
		protected internal string PullAgreementRef = "";
		
		protected internal string PullService = "";
		
		protected internal string PullServiceType = "";
		
		protected internal string PullAction = "";
		
		/// <summary>
		/// Id and timestamp of the signal that carried a receipt, whether received or generated by
		/// BuildUserMessage.
		/// </summary>
		protected internal string ReceiptMessageId = "";
		
		protected internal string ReceiptTimestamp = "";
		
		/// <summary>
		/// Id and timestamp of the signal that carried errors, whether received or generated by
		/// BuildUserMessage.
		/// </summary>
		protected internal string SignalMessageId = "";
		
		protected internal string SignalTimestamp = "";
		
		/// <summary>
		/// The sent message a received receipt is compared with in ValidateReceipt; when empty,
		/// ValidateReceipt reloads it from asyncReceiptInfoDir.
		/// </summary>
		protected internal string OriginalSoapMessage = "";
		
		protected internal string OriginalMessageId = "";
		
		/// <summary>
		/// Party ids are stored as names and their type attributes as values, while the Role text
		/// is kept in the list's namespace URI slot; ToParty below uses the same layout.
		/// </summary>
		protected internal NameValueList FromParty = new NameValueList(true);
		
		protected internal NameValueList ToParty = new NameValueList(false);
		
		protected internal string AgreementRef = "";
		
		protected internal string AgreementRefType = "";
		
		protected internal string AgreementRefPmode = "";
		
		protected internal string ServiceName = "";
		
		protected internal string ServiceType = "";
		
		protected internal string Action = "";
		
		protected internal string CollaborationConversationId = "";
		
		protected internal string Mpc = "";
		
		/// <summary>
		/// Passed to the outgoing engine's SetEncryptSecurityHeader.
		/// </summary>
		protected internal bool EncryptMessaging = false;
		
		/// <summary>
		/// NameValuePair entries whose prefix holds the optional type attribute of each Property.
		/// </summary>
		protected internal ObjectList MessageProperties = new ObjectList();
		
		/// <summary>
		/// MimePayload entries; the content location doubles as the part's content id, so an empty
		/// location or one starting with "#" refers to the SOAP body.
		/// </summary>
		protected internal ObjectList PayloadParts = new ObjectList();
		
		/// <summary>
		/// DeliveryError entries from received Error signals and from AddProcessingError;
		/// BuildUserMessage turns whatever remains into an error signal.
		/// </summary>
		protected internal ObjectList ErrorList = new ObjectList();
		
		/// <summary>
		/// Receipt built for a received message: its label holds the Receipt XML and its text the
		/// MessageId it acknowledges. ParsePayloads builds one only while it is null or empty.
		/// </summary>
		protected internal LabeledValue NonRepudiationReceipt = new LabeledValue();
		
		/// <summary>
		/// Receipt received from the partner: its label holds the Receipt XML and its text the
		/// RefToMessageId from the signal, which ValidateReceipt compares.
		/// </summary>
		protected internal LabeledValue ReceiptDataStore = new LabeledValue();
		
		/// <summary>
		/// When true together with a non-null RequestStream, ReadMessage closes the stream on a
		/// load failure and ParseMessage closes it in its finally block.
		/// </summary>
		protected internal bool InputStreamOpen = false;
		
		/// <summary>
		/// Passed to the outgoing engine through SetRecipientCert; profile 3 checks this one first
		/// and then the default signing certificate.
		/// </summary>
		private KeyMaterial signingCertificate = null;
		
		private string signatureAlgorithm = "SHA256";
		
		/// <summary>
		/// Given to the engine through SetEncryptionCert both when parsing and when sending, and
		/// used by profile 3 when no signing certificate is set.
		/// </summary>
		private KeyMaterial defaultSigningCertificate = null;
		
		/// <summary>
		/// Given to the engine through SetSignerCert; if it is still null after a parse,
		/// ParseMessage fills it with the signer certificate the engine found.
		/// </summary>
		private KeyMaterial encryptionCertificate = null;
		
		/// <summary>
		/// When non-empty, the list is handed to the outgoing engine and attachments are flagged as
		/// encrypted; profile 3 checks only its first entry.
		/// </summary>
		private ObjectList encryptionCerts = new ObjectList();
		
		/// <summary>
		/// Set when a UserMessage is parsed; without it ParsePayloads extracts no payloads and
		/// builds no receipt.
		/// </summary>
		private bool userMessageFound = false;
		
		/// <summary>
		/// Given to every outgoing attachment through SetAutoDispose, and decides whether caller
		/// streams are closed once their content has been copied.
		/// </summary>
		private bool closeStreamAfterProcessing = true;
		
		/// <summary>
		/// Lowercased by the LogOptions option and forwarded to the engine's SetSignScope; Log
		/// writes to the log file only when the engine reports "log" as a target.
		/// </summary>
		private string logOptions = "all";
		
		protected internal ReceiptLog FileLogger = null;
		
		/// <summary>
		/// 0 for errors, 1 for info and 2 for debug; Log drops messages above this level, and
		/// SetLogLevel rejects other values.
		/// </summary>
		private int logLevel = 1;
		
		/// <summary>
		/// Input ReadMessage hands to the engine; SetRequestBytes wraps bytes in it, and it is
		/// closed and cleared once parsing is done.
		/// </summary>
		protected internal NativeStream RequestStream = null;
		
		private byte[] requestBytes = AuthenticatorBase.d;
		
		/// <summary>
		/// Header lines of the request, filled and read through MimeHeaderUtil; ReadMessage parses
		/// them as MIME headers before loading the body.
		/// </summary>
		protected internal ObjectList RequestText = new ObjectList();
		
		/// <summary>
		/// Only stored and reported through SetOption here.
		/// </summary>
		protected internal bool BufferRequest = true;
		
		protected internal bool UseStatusCodeOnly = false;
		
		protected internal bool WarnOnReceiptFailure = false;
		
		/// <summary>
		/// Passed to the engine's AddHeaderFilter and used as the spill directory for attachment
		/// and compression buffers; ResetState clears it.
		/// </summary>
		protected internal string TempPath = "";
		
		/// <summary>
		/// Checked only when the parsed message carried a UserMessage (flag bit 2), failing with
		/// 1240; profiles 2 and 3 turn it on, as they do requireSignature below (failing with
		/// 1239).
		/// </summary>
		private bool requireEncryption = false;
		
		private bool requireSignature = false;
		
		/// <summary>
		/// Together with retryCount and messageDirectory below, passed to the outgoing engine as
		/// password, password type and username respectively.
		/// </summary>
		private string fileStoreName = "";
		
		private int retryCount = 0;
		
		private string messageDirectory = "";
		
		private bool useNonce = true;
		
		/// <summary>
		/// Name of the part property that carries the file name: written with each payload's file
		/// name when sending and matched against part properties when receiving.
		/// </summary>
		private string filenameProperty = "";
		
		/// <summary>
		/// Bits ORed in while parsing: 1 for a PullRequest, 2 for a UserMessage, 4 for a Receipt
		/// and 8 for an Error. Only ResetState clears them, so they accumulate across parses.
		/// </summary>
		private int messageFlags = 0;
		
		private bool attachXmlFiles = true;
		
		private bool allowWarnings = false;
		
		/// <summary>
		/// Progress of the receive pipeline: 0 fresh, 1 after ReadMessage, 2 once ParseMessage has
		/// passed the security checks, 3 after CreateReceipt; stages already passed are skipped.
		/// </summary>
		protected internal int ProcessingState = 0;
		
		/// <summary>
		/// Engine used for receiving; each send gets its own engine from BuildUserMessage.
		/// </summary>
		protected internal WsseSoapMessage MessageEngine = null;
		
		/// <summary>
		/// A 1201 error from ProcessMessagingHeader that ReadMessage put off; ParseMessage runs the
		/// header parse again after the security header has been processed and clears it.
		/// </summary>
		protected internal EdiException PendingException = null;
		
		private int signingTokenFormat = 0;
		
		private int encryptionTokenFormat = 0;
		
		private bool buildInclusiveNamespaces = true;
		
		private bool transformReceipt = true;
		
		private bool normalizeIssuerSubject = true;
		
		private bool forceSigningCert = true;
		
		private bool quoteFilename = true;
		
		/// <summary>
		/// Strings copied from the engine's content slots after parsing and into the outgoing
		/// engine's slots before sending.
		/// </summary>
		private ObjectList wsseHeaderPayloadNodes = new ObjectList();
		
		/// <summary>
		/// Passed unchanged to the outgoing engine's SetChunkSize and to each attachment's
		/// SetEncodingMode.
		/// </summary>
		private int contentTransferEncoding = 4;
		
		/// <summary>
		/// Filled by the SignerCACert option, where a leading "+" appends and anything else
		/// replaces the list; handed to the engine's SetSignerCertChain when parsing.
		/// </summary>
		private ObjectList signerCaCerts = new ObjectList();
		
		/// <summary>
		/// Passed to the engine's SetSkipChainCheck when parsing.
		/// </summary>
		private bool verifySignerCertChain = false;
		
		/// <summary>
		/// Passed to the outgoing engine's SetSignatureMode; signTtl below goes to SetSignTtl.
		/// </summary>
		private int ttl = 0;
		
		private bool signTtl = false;
		
		private bool enableSendingSoap = false;
		
		/// <summary>
		/// Enables WriteLogBytes and the extra branch of PrepareLogState; set by the
		/// WriteLogFilesToEvent or FireEDILogInEvent option.
		/// </summary>
		private bool writeLogFilesToEvent = false;
		
		private bool enableTokenReferenceTokenType = false;
		
		private bool useTransformedXmlAttachment = true;
		
		/// <summary>
		/// "DebugSymmetricKey=..." strings added by the option of that name and replayed into the
		/// engine at the start of every ReadMessage; only ResetState clears them.
		/// </summary>
		private ObjectList debugOptions = new ObjectList();
		
		/// <summary>
		/// Store location, password and type used only when the RolloverCertSubject option builds
		/// rolloverCert; the RolloverSigningCert* fields below play the same part for
		/// rolloverSigningCert.
		/// </summary>
		private string rolloverCertStore = "";
		
		private string rolloverCertStorePassword = "";
		
		private int rolloverCertStoreType = 0;
		
		private string rolloverSigningCertStore = "";
		
		private string rolloverSigningCertStorePassword = "";
		
		private int rolloverSigningCertStoreType = 0;
		
		/// <summary>
		/// The logger is created before the engine because the engine is given it as its log sink
		/// in the next steps.
		/// </summary>
		public EbmsMessageBase(string name, object owner, object context) : base(owner, context) {
			this.componentName = name;
			this.FileLogger = new ReceiptLog(this);
			this.MessageEngine = new WsseSoapMessage(this, context);
			this.MessageEngine.SetLogSink(this.FileLogger);
			this.Ow("1.1");
			this.Oc("IPWorks EDI " + name + " Component - www.nsoftware.com");
			// Profile is assigned directly, not through SetProfile, so none of the profile
			// defaults are applied on construction.
			this.Profile = 0;
			this.ebmsPrefix = "eb3";
			this.soapPrefix = "soapenv";
			this.enableSendingSoap = false;
		}
		
		public int GetContentTransferEncoding() {
			int value = this.contentTransferEncoding;
			return value;
		}
		
		public void SetContentTransferEncoding(int value) {
			this.contentTransferEncoding = value;
		}
		
		public string GetPullRefToMessageId() {
			string value = this.PullRefToMessageId;
			return value;
		}
		
		public void SetPullRefToMessageId(string value) {
			this.PullRefToMessageId = value;
		}
		
		public string GetPullConversationId() {
			string value = this.PullConversationId;
			return value;
		}
		
		public void SetPullConversationId(string value) {
			this.PullConversationId = value;
		}
		
		public string GetPullAgreementRef() {
			string value = this.PullAgreementRef;
			return value;
		}
		
		public void SetPullAgreementRef(string value) {
			this.PullAgreementRef = value;
		}
		
		public string GetPullService() {
			string value = this.PullService;
			return value;
		}
		
		public void SetPullService(string value) {
			this.PullService = value;
		}
		
		public string GetPullServiceType() {
			string value = this.PullServiceType;
			return value;
		}
		
		public void SetPullServiceType(string value) {
			this.PullServiceType = value;
		}
		
		public string GetPullAction() {
			string value = this.PullAction;
			return value;
		}
		
		public void SetPullAction(string value) {
			this.PullAction = value;
		}
		
		/// <summary>
		/// GetWsseHeaderPayloadNodesCount and the methods below it expose wsseHeaderPayloadNodes as
		/// an indexed list.
		/// </summary>
		public int GetWsseHeaderPayloadNodesCount() {
			int value = this.wsseHeaderPayloadNodes.Count;
			return value;
		}
		
		/// <summary>
		/// Passes value to SetSize of the list; the WsseHeaderPayloadNodesCount option and
		/// ParseMessage use it to size the list before SetWsseHeaderPayloadNode fills the slots.
		/// </summary>
		public void RemoveWsseHeaderPayloadNode(int value) {
			this.wsseHeaderPayloadNodes.SetSize(value);
		}
		
		/// <summary>
		/// An index outside the list yields an empty string instead of an exception.
		/// </summary>
		public string GetWsseHeaderPayloadNode(int index) {
			string node;
			if (index >= 0 && index < this.wsseHeaderPayloadNodes.Count) {
				node = (string)(this.wsseHeaderPayloadNodes[index]);
			}
			else {
				node = "";
			}
			return node;
		}
		
		/// <summary>
		/// Writes to an index outside the list are dropped silently, so the list must be sized
		/// first.
		/// </summary>
		public void SetWsseHeaderPayloadNode(int index, string value) {
			if (index >= 0 && index < this.wsseHeaderPayloadNodes.Count) {
				this.wsseHeaderPayloadNodes.SetItem(value, index);
			}
		}
		
		public void SetQuoteFilename(bool value) {
			this.quoteFilename = value;
		}
		
		public bool IsQuoteFilename() {
			bool value = this.quoteFilename;
			return value;
		}
		
		public bool IsNormalizeIssuerSubject() {
			bool value = this.normalizeIssuerSubject;
			return value;
		}
		
		public void SetNormalizeIssuerSubject(bool value) {
			this.normalizeIssuerSubject = value;
		}
		
		public bool IsTransformReceipt() {
			bool value = this.transformReceipt;
			return value;
		}
		
		public void SetTransformReceipt(bool value) {
			this.transformReceipt = value;
		}
		
		public bool IsBuildInclusiveNamespaces() {
			bool value = this.buildInclusiveNamespaces;
			return value;
		}
		
		public void SetBuildInclusiveNamespaces(bool value) {
			this.buildInclusiveNamespaces = value;
		}
		
		public int GetSigningSecurityTokenFormat() {
			int value = this.signingTokenFormat;
			return value;
		}
		
		public void SetSigningSecurityTokenFormat(int value) {
			this.signingTokenFormat = value;
		}
		
		public int GetEncryptionSecurityTokenFormat() {
			int value = this.encryptionTokenFormat;
			return value;
		}
		
		public void SetEncryptionSecurityTokenFormat(int value) {
			this.encryptionTokenFormat = value;
		}
		
		public string GetLogOptions() {
			string value = this.logOptions;
			return value;
		}
		
		/// <summary>
		/// Also forwards the options to the engine as its sign scope; the null test guards against
		/// a call made before the engine exists.
		/// </summary>
		public void SetLogOptions(string value) {
			this.logOptions = value;
			if (this.GetMessageEngine() != null) {
				this.MessageEngine.SetSignScope(value);
			}
		}
		
		public string GetLogFileName() {
			string value = this.FileLogger.U();
			return value;
		}
		
		public void SetAsyncReceiptInfoDir(string value) {
			this.asyncReceiptInfoDir = value;
		}
		
		public string GetAsyncReceiptInfoDir() {
			string value = this.asyncReceiptInfoDir;
			return value;
		}
		
		public void SetMpc(string value) {
			this.Mpc = value;
		}
		
		public string GetMpc() {
			string value = this.Mpc;
			return value;
		}
		
		public int GetCompressionMode() {
			int value = this.compressionMode;
			return value;
		}
		
		public void SetCompressionMode(int value) {
			this.compressionMode = value;
		}
		
		public string GetDataEncryptionAlgorithm() {
			string value = this.dataEncryptionAlgorithm;
			return value;
		}
		
		public void SetDataEncryptionAlgorithm(string value) {
			this.dataEncryptionAlgorithm = value;
		}
		
		public void SetRsaHashAlgorithm(string value) {
			this.rsaHashAlgorithm = value;
		}
		
		public string GetRsaHashAlgorithm() {
			string value = this.rsaHashAlgorithm;
			return value;
		}
		
		public string GetMgf1HashAlgorithm() {
			string value = this.mgf1HashAlgorithm;
			return value;
		}
		
		public void SetMgf1HashAlgorithm(string value) {
			this.mgf1HashAlgorithm = value;
		}
		
		public void SetOaepParams(string value) {
			this.oaepParams = value;
		}
		
		public string GetOaepParams() {
			string value = this.oaepParams;
			return value;
		}
		
		public ObjectList GetEncryptionCerts() {
			ObjectList value = this.encryptionCerts;
			return value;
		}
		
		public KeyMaterial GetSigningCertificate() {
			KeyMaterial value = this.signingCertificate;
			return value;
		}
		
		public void SetSigningCertificate(KeyMaterial value) {
			this.signingCertificate = value;
		}
		
		public string GetOriginalSoapMessage() {
			string value = this.OriginalSoapMessage;
			return value;
		}
		
		/// <summary>
		/// Besides storing the text, it reads the UserMessage MessageId from the envelope into
		/// OriginalMessageId, so setting the message is enough for ValidateReceipt; if the envelope
		/// has no such path, the previous id is kept.
		/// </summary>
		public void SetOriginalSoapMessage(string value) {
			this.OriginalSoapMessage = value;
			FeedParser parser = new FeedParser(null, X());
			parser.Ys(true);
			parser.dRT(this.OriginalSoapMessage);
			if (parser.YO("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId")) {
				parser.YX("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
				SetOriginalMessageId(parser.bU());
			}
		}
		
		public string GetOriginalMessageId() {
			string value = this.OriginalMessageId;
			return value;
		}
		
		public void SetOriginalMessageId(string value) {
			this.OriginalMessageId = value;
		}
		
		public int GetExchangeState() {
			int value = this.ExchangeState;
			return value;
		}
		
		public void SetExchangeState(int value) {
			this.ExchangeState = value;
		}
		
		public NameValueList GetFromParty() {
			NameValueList value = this.FromParty;
			return value;
		}
		
		public void SetFromParty(NameValueList value) {
			this.FromParty = value;
		}
		
		public NameValueList GetToParty() {
			NameValueList value = this.ToParty;
			return value;
		}
		
		public void SetToParty(NameValueList value) {
			this.ToParty = value;
		}
		
		public KeyMaterial GetDefaultSigningCertificate() {
			KeyMaterial value = this.defaultSigningCertificate;
			return value;
		}
		
		public void SetDefaultSigningCertificate(KeyMaterial value) {
			this.defaultSigningCertificate = value;
		}
		
		public string GetCollaborationConversationId() {
			string value = this.CollaborationConversationId;
			return value;
		}
		
		public void SetCollaborationConversationId(string value) {
			this.CollaborationConversationId = value;
		}
		
		/// <summary>
		/// Rejects anything outside 0 to 3 with 1219, then applies that profile's defaults on top
		/// of the current settings; choosing 0 applies nothing, so settings from an earlier profile
		/// stay.
		/// </summary>
		public void SetProfile(int value) {
			if (!(value == 0 || value == 1 || value == 2 || value == 3)) {
				throw new EdiException(1219, "Invalid profile value: " + value);
			}
			this.Profile = value;
			// Profile 1 is the only one that also turns on duplicate detection, which then needs a
			// LogDirectory when parsing.
			if (value == 1) {
				this.SetCompressionMode(1);
				this.SetAttachXmlFiles(true);
				this.SetDataEncryptionAlgorithm("AES128GCM");
				this.detectDuplicates = true;
				this.SetSignatureAlgorithm("SHA256");
				this.SetRsaHashAlgorithm("SHA256");
				this.SetReferenceHashAlgorithm("SHA256");
				this.SetMgf1HashAlgorithm("SHA256");
			}
			// Profile 2 makes signing and encryption mandatory for received user messages and uses
			// token format 1 for both.
			if (value == 2) {
				this.SetCompressionMode(1);
				this.SetAttachXmlFiles(true);
				this.SetDataEncryptionAlgorithm("AES128GCM");
				this.SetRequireEncryption(true);
				this.SetRequireSignature(true);
				this.SetSignatureAlgorithm("SHA256");
				this.SetRsaHashAlgorithm("SHA256");
				this.SetReferenceHashAlgorithm("SHA256");
				this.SetMgf1HashAlgorithm("SHA256");
				this.SetEncryptionSecurityTokenFormat(1);
				this.SetSigningSecurityTokenFormat(1);
			}
			// Profile 3 switches to an ECDSA signature with key agreement and key wrapping; the
			// certificates it needs are checked by CheckProfileRequirements when a message is
			// built.
			if (value == 3) {
				this.SetCompressionMode(1);
				this.SetAttachXmlFiles(true);
				this.SetRequireEncryption(true);
				this.SetDataEncryptionAlgorithm("AES128GCM");
				this.SetRequireSignature(true);
				this.SetSignatureAlgorithm("ECDSA-SHA256");
				this.SetEncryptionSecurityTokenFormat(0);
				this.SetSigningSecurityTokenFormat(3);
				this.SetForceSigningCert(true);
				this.SetKeyEncryptionMethod("http://www.w3.org/2001/04/xmlenc#kw-aes128");
				this.SetKeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
				this.SetKeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
				this.SetKeyDerivationDigest("http://www.w3.org/2001/04/xmlenc#sha256");
			}
		}
		
		public int GetProfile() {
			int value = this.Profile;
			return value;
		}
		
		public ObjectList GetPayloadParts() {
			ObjectList value = this.PayloadParts;
			return value;
		}
		
		public ObjectList GetErrorList() {
			ObjectList value = this.ErrorList;
			return value;
		}
		
		public string GetMessageId() {
			string value = this.MessageId;
			return value;
		}
		
		/// <summary>
		/// Marks the id as caller-chosen so WriteUserMessage does not replace it with a generated
		/// one.
		/// </summary>
		public void SetMessageId(string value) {
			this.MessageId = value;
			this.MessageIdSet = true;
		}
		
		public string GetRefToMessageId() {
			string value = this.RefToMessageId;
			return value;
		}
		
		public void SetRefToMessageId(string value) {
			this.RefToMessageId = value;
		}
		
		public ObjectList GetMessageProperties() {
			ObjectList value = this.MessageProperties;
			return value;
		}
		
		public LabeledValue GetReceiptData() {
			LabeledValue value = this.ReceiptDataStore;
			return value;
		}
		
		public LabeledValue GetNonRepudiationReceipt() {
			LabeledValue value = this.NonRepudiationReceipt;
			return value;
		}
		
		public void SetNonRepudiationReceipt(LabeledValue value) {
			this.NonRepudiationReceipt = value;
		}
		
		public string GetServiceName() {
			string value = this.ServiceName;
			return value;
		}
		
		public void SetServiceName(string value) {
			this.ServiceName = value;
		}
		
		public string GetServiceType() {
			string value = this.ServiceType;
			return value;
		}
		
		public void SetServiceType(string value) {
			this.ServiceType = value;
		}
		
		public string GetAction() {
			string value = this.Action;
			return value;
		}
		
		public void SetAction(string value) {
			this.Action = value;
		}
		
		public string GetAgreementRef() {
			string value = this.AgreementRef;
			return value;
		}
		
		public void SetAgreementRef(string value) {
			this.AgreementRef = value;
		}
		
		public string GetAgreementRefPmode() {
			string value = this.AgreementRefPmode;
			return value;
		}
		
		public void SetAgreementRefPmode(string value) {
			this.AgreementRefPmode = value;
		}
		
		public string GetAgreementRefType() {
			string value = this.AgreementRefType;
			return value;
		}
		
		public void SetAgreementRefType(string value) {
			this.AgreementRefType = value;
		}
		
		public string GetSignatureAlgorithm() {
			string value = this.signatureAlgorithm;
			return value;
		}
		
		/// <summary>
		/// The value goes through the engine and back, so what is stored is the engine's version.
		/// For a short name, the reported URI is cut by ap just past '#', uppercased, and cut at 4
		/// when it begins with "RSA-". If the engine reported "...#rsa-sha256", the stored value
		/// would be "SHA256".
		/// </summary>
		public void SetSignatureAlgorithm(string value) {
			bool shortName = !value.StartsWith("http://", System.StringComparison.Ordinal);
			this.MessageEngine.SetSignatureUri(value);
			string algorithm = this.MessageEngine.GetSignatureUri();
			if (shortName) {
				algorithm = ByteConverter.ap(algorithm, algorithm.IndexOf("#", System.StringComparison.Ordinal) + 1);
				algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				if (algorithm.StartsWith("RSA-", System.StringComparison.Ordinal)) {
					algorithm = ByteConverter.ap(algorithm, 4);
				}
			}
			this.signatureAlgorithm = algorithm;
		}
		
		public void SetEncryptionCertificate(KeyMaterial value) {
			this.encryptionCertificate = value;
		}
		
		public KeyMaterial GetEncryptionCertificate() {
			KeyMaterial value = this.encryptionCertificate;
			return value;
		}
		
		public byte[] GetRequestBytes() {
			byte[] value = this.requestBytes;
			return value;
		}
		
		/// <summary>
		/// Replaces RequestStream; a null array is treated like AuthenticatorBase.d, and a
		/// zero-length array leaves RequestStream null.
		/// </summary>
		public void SetRequestBytes(byte[] value) {
			this.RequestStream = null;
			if (value == null) {
				value = AuthenticatorBase.d;
			}
			if (value.Length > 0) {
				this.RequestStream = new ByteStream(value);
			}
		}
		
		public string GetRequestText() {
			string value = MimeHeaderUtil.s(this.RequestText);
			return value;
		}
		
		public void SetRequestText(string value) {
			MimeHeaderUtil.P(this.RequestText, value);
		}
		
		public int GetMessageFlags() {
			int value = this.messageFlags;
			return value;
		}
		
		public bool IsAttachXmlFiles() {
			bool value = this.attachXmlFiles;
			return value;
		}
		
		public void SetAttachXmlFiles(bool value) {
			this.attachXmlFiles = value;
		}
		
		public bool IsAllowWarnings() {
			bool value = this.allowWarnings;
			return value;
		}
		
		public void SetAllowWarnings(bool value) {
			this.allowWarnings = value;
		}
		
		public bool IsForceSigningCert() {
			bool value = this.forceSigningCert;
			return value;
		}
		
		public void SetForceSigningCert(bool value) {
			this.forceSigningCert = value;
		}
		
		public string GetReferenceHashAlgorithm() {
			string value = this.referenceHashAlgorithm;
			return value;
		}
		
		public void SetReferenceHashAlgorithm(string value) {
			this.referenceHashAlgorithm = value;
		}
		
		public string GetKeyEncryptionMethod() {
			string value = this.keyEncryptionMethod;
			return value;
		}
		
		/// <summary>
		/// Short names are matched in order and replaced by their URIs; any other value, including
		/// a full URI, is stored as given. "RSA-OAEP" becomes the rsa-oaep-mgf1p URI, while
		/// "RSA-OAEP-XMLENC11" becomes the xmlenc11 rsa-oaep URI.
		/// </summary>
		public void SetKeyEncryptionMethod(string value) {
			if (ByteConverter.av(value, "RSA-v1.5")) {
				value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
			}
			else if (ByteConverter.av(value, "RSA-OAEP")) {
				value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
			}
			else if (ByteConverter.av(value, "RSA-OAEP-XMLENC11")) {
				value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			}
			else if (ByteConverter.av(value, "kw-aes128")) {
				value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
			}
			else if (ByteConverter.av(value, "kw-aes256")) {
				value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
			}
			else if (ByteConverter.av(value, "kw-aes192")) {
				value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
			}
			this.keyEncryptionMethod = value;
		}
		
		public string GetKeyAgreementMethod() {
			string value = this.keyAgreementMethod;
			return value;
		}
		
		/// <summary>
		/// Short names are expanded first; the stored value is whatever the engine reports after
		/// accepting the value, so both stay in step.
		/// </summary>
		public void SetKeyAgreementMethod(string value) {
			if (ByteConverter.av(value, "ECDH-ES")) {
				value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
			}
			else if (ByteConverter.av(value, "DH")) {
				value = "http://www.w3.org/2001/04/xmlenc#dh";
			}
			else if (ByteConverter.av(value, "DH-ES")) {
				value = "http://www.w3.org/2009/xmlenc11#dh-es";
			}
			this.MessageEngine.SetKeyAgreementAlgorithm(value);
			this.keyAgreementMethod = this.MessageEngine.GetKeyAgreementAlgorithm();
		}
		
		public string GetKeyDerivationMethod() {
			string value = this.keyDerivationMethod;
			return value;
		}
		
		/// <summary>
		/// Expands the short names ConcatKDF and pbkdf2 to their URIs and passes the result to the
		/// engine before storing it.
		/// </summary>
		public void SetKeyDerivationMethod(string value) {
			if (ByteConverter.av(value, "ConcatKDF")) {
				value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
			}
			else if (ByteConverter.av(value, "pbkdf2")) {
				value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
			}
			this.MessageEngine.SetKeyDerivationMethod(value);
			this.keyDerivationMethod = value;
		}
		
		public string GetKeyDerivationDigest() {
			string value = this.keyDerivationDigest;
			return value;
		}
		
		public void SetKeyDerivationDigest(string value) {
			if (!value.StartsWith("http://", System.StringComparison.Ordinal)) {
				TextBuffer uri = new TextBuffer();
				TraceWriterBase resolver = new TraceWriterBase((object)null, new object());
				resolver.X(value, uri);
				value = uri.y();
			}
			this.MessageEngine.SetDigestAlgorithm(value);
			this.keyDerivationDigest = value;
		}
		
		public ReceiptLog GetLogger() {
			ReceiptLog value = this.FileLogger;
			return value;
		}
		
		public WsseSoapMessage GetMessageEngine() {
			WsseSoapMessage value = this.MessageEngine;
			return value;
		}
		
		public override void Reset() {
			this.ResetState();
		}
		
		/// <summary>
		/// Builds the receipt once per exchange: after it succeeds, ProcessingState is 3 and later
		/// calls only log a debug line.
		/// </summary>
		public void CreateReceipt(string messageId, string soapText, string securityPath) {
			if (this.ProcessingState < 3) {
				this.Log(1, "Creating receipt.");
				this.BuildReceipt(messageId, soapText, securityPath);
				this.ProcessingState = 3;
				this.Log(1, "Finished creating receipt.");
			}
			else {
				this.Log(2, "The receipt is already created and will not be re-created.");
			}
		}
		
		/// <summary>
		/// Checks a received receipt against the message it acknowledges: the ids must match, and
		/// the signed digests or the copied UserMessage must match the original. Every failure
		/// records a processing error and throws 1214; on success, the saved copy of the original
		/// is deleted.
		/// </summary>
		protected internal void ValidateReceipt(LabeledValue receipt) {
			// The whole check is guarded by the receipt's label, which holds the receipt XML built
			// by CreateReceiptData.
			if (!ByteConverter.wM(receipt.GetLabel())) {
				// The text is the signal's RefToMessageId; the error raised here reports it as
				// empty.
				if (ByteConverter.wM(receipt.GetText())) {
					this.AddProcessingError(1214);
					throw new EdiException(1214, "RefToMessageId of the receipt is empty.");
				}
				// When the original id or text is missing, the original is reloaded from
				// asyncReceiptInfoDir by the receipt's RefToMessageId and its MessageId is read
				// again from the reloaded envelope.
				if (ByteConverter.wM(this.OriginalMessageId) || ByteConverter.wM(this.OriginalSoapMessage)) {
					if (!ByteConverter.wM(this.asyncReceiptInfoDir)) {
						string refToMessageId = receipt.GetText();
						if (!ByteConverter.wM(refToMessageId)) {
							// Replaces OriginalSoapMessage with the file content; a missing file
							// gives an empty string and leads to the error below.
							this.OriginalSoapMessage = this.LoadOriginalMessage(refToMessageId);
							if (ByteConverter.wM(this.OriginalSoapMessage)) {
								this.Log(0, "Original message was not found in the AsyncReceiptInfoDir: " + this.GetAsyncReceiptInfoDir());
								this.AddProcessingError(1214);
								throw new EdiException(1214, "Original message was not found in the AsyncReceiptInfoDir.");
							}
							FeedParser originalParser = new FeedParser(null, new object());
							originalParser.Ys(true);
							originalParser.dRT(this.OriginalSoapMessage);
							string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
							if (originalParser.YO(userMessagePath)) {
								FeedNode userMessage = originalParser.YK(userMessagePath);
								this.OriginalMessageId = WsSecurityUtil.GetSingleDescendantValue(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
							}
						}
					}
					// Checked again because a reload may still leave the id or the text missing.
					if (ByteConverter.wM(this.OriginalMessageId) || ByteConverter.wM(this.OriginalSoapMessage)) {
						this.AddProcessingError(1214);
						throw new EdiException(1214, "OriginalSOAPMessage is empty.");
					}
				}
				// Exact, case-sensitive comparison; an id stored with angle brackets on one side
				// and without them on the other fails here.
				if (!this.OriginalMessageId.Equals(receipt.GetText())) {
					this.AddProcessingError(1214);
					throw new EdiException(1214, "The message Id in the receipt does not match the original message Id.");
				}
				FeedParser receiptParser = new FeedParser(this, this.eeo);
				receiptParser.Ys(true);
				receiptParser.dRT(receipt.GetLabel());
				FeedParser soapParser = new FeedParser(this, this.eeo);
				soapParser.Ys(true);
				soapParser.dRT(this.OriginalSoapMessage);
				// A receipt with NonRepudiationInformation is treated as a receipt for a signed
				// message, and each Reference in the original's SignedInfo must appear there with
				// the same digest.
				if (receiptParser.YO("/Receipt/NonRepudiationInformation")) {
					FeedNode nonRepudiation = receiptParser.YK("/Receipt/NonRepudiationInformation");
					// The original's signature is looked up under the first Security header only.
					FeedNode signedInfo = soapParser.YK("/Envelope/Header/Security/Signature/SignedInfo");
					if (signedInfo == null) {
						this.AddProcessingError(1214);
						throw new EdiException(1214, "The original message was not signed, but the receipt is signed.");
					}
					// For every Reference of the original, the receipt's MessagePartNRInformation
					// entries are searched by URI. A matching URI with a different DigestValue
					// fails at once, and a URI with no entry fails after the search.
					for (int i = 0; i < signedInfo.Z(); i++) {
						FeedNode reference = signedInfo.oD(i);
						if (reference.r("Reference")) {
							string uri = this.GetAttributeValue(reference, "URI", true);
							bool found = false;
							for (int j = 0; j < nonRepudiation.Z(); j++) {
								FeedNode partInfo = nonRepudiation.oD(j);
								if (partInfo.r("MessagePartNRInformation")) {
									FeedNode partReference = this.GetChildElement(partInfo, "Reference", true);
									string partUri = this.GetAttributeValue(partReference, "URI", true);
									if (uri.Equals(partUri)) {
										found = true;
										if (!this.GetElementText(reference, "DigestValue", true).Equals(this.GetElementText(partReference, "DigestValue", true))) {
											this.AddProcessingError(1214);
											throw new EdiException(1214, "Receipt digest does not match (part " + uri + ").");
										}
									}
								}
							}
							if (!found) {
								this.AddProcessingError(1214);
								throw new EdiException(1214, "Receipt digest does not match (part " + uri + ").");
							}
						}
					}
				}
				else {
					// A receipt without NonRepudiationInformation carries a copy of the
					// UserMessage, which must match the original's UserMessage in one of several
					// forms.
					FeedNode userMessage = this.GetChildElement(soapParser.YK("/Envelope/Header/Messaging"), "UserMessage", true);
					// First attempt: the receipt's UserMessage in exclusive canonical form against
					// the original's raw text, also with CRLF changed to LF.
					string receiptXml = WsSecurityUtil.BuildSignedXmlDefault(receipt.GetLabel(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
					string originalXml = soapParser.M(userMessage.w(), userMessage.I());
					if (!(receiptXml.Equals(originalXml) || receiptXml.Equals(originalXml.Replace("\r\n", "\n")))) {
						// Second attempt: both sides through the same BuildSignedXmlDefault call.
						string canonicalXml = WsSecurityUtil.BuildSignedXmlDefault(this.OriginalSoapMessage, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
						if (!receiptXml.Equals(canonicalXml)) {
							// Third attempt: both sides through BuildXmlSignature, and finally
							// IsSameXmlPath; only when all of them disagree is the receipt
							// rejected.
							receiptXml = WsSecurityUtil.BuildXmlSignature(receipt.GetLabel(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
							canonicalXml = WsSecurityUtil.BuildXmlSignature(this.OriginalSoapMessage, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
							if (!receiptXml.Equals(canonicalXml)) {
								if (!WsSecurityUtil.IsSameXmlPath(canonicalXml, receiptXml)) {
									this.AddProcessingError(1214);
									throw new EdiException(1214, "The UserMessage in the receipt does not match the original message.");
								}
							}
						}
					}
				}
				// Runs only after every check has passed, so a rejected receipt leaves the saved
				// original in place for another try.
				this.DeleteOriginalMessage(this.OriginalMessageId);
			}
		}
		
		/// <summary>
		/// Named configuration settings. In each branch, when dlz() holds the current value is
		/// returned as a string and nothing changes; otherwise the new value is parsed and stored,
		/// and the method returns "". Unknown names go to the base class.
		/// </summary>
		protected internal override string SetOption(ConfigItem option) {
			int index;
			if (option.dCh("BufferRequest")) {
				if (option.dlz()) {
					return string.Concat(this.BufferRequest);
				}
				this.BufferRequest = option.dSi();
			}
			else if (option.dCh("UseStatusCodeOnly")) {
				if (option.dlz()) {
					return string.Concat(this.UseStatusCodeOnly);
				}
				this.UseStatusCodeOnly = option.dSi();
			}
			else if (option.dCh("WarnOnReceiptFailure")) {
				if (option.dlz()) {
					return string.Concat(this.WarnOnReceiptFailure);
				}
				this.WarnOnReceiptFailure = option.dSi();
			}
			else if (option.dCh("TempPath")) {
				if (option.dlz()) {
					return this.TempPath ?? "";
				}
				this.TempPath = option.dSW();
			}
			else if (option.dCh("LogOptions")) {
				if (option.dlz()) {
					return this.GetLogOptions();
				}
				// Stored in lowercase, so GetLogOptions never returns the caller's original
				// casing.
				this.SetLogOptions(option.dSW().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (option.dCh("PullMessageId")) {
				// Read-only: setting PullMessageId changes nothing; the same holds for
				// MessageType, MessageTimestamp and MessageTimestampSent.
				if (option.dlz()) {
					return this.GetPullMessageId();
				}
			}
			else if (option.dCh("CompressXmlPayloads")) {
				if (option.dlz()) {
					return string.Concat(this.IsCompressXmlPayloads());
				}
				this.SetCompressXmlPayloads(option.dSi());
			}
			else if (option.dCh("DetectDuplicates")) {
				if (option.dlz()) {
					return string.Concat(this.detectDuplicates);
				}
				this.detectDuplicates = option.dSi();
			}
			else if (option.dCh("CloseStreamAfterProcessing")) {
				if (option.dlz()) {
					return string.Concat(this.closeStreamAfterProcessing);
				}
				this.closeStreamAfterProcessing = option.dSi();
			}
			else if (option.dCh("IdRight")) {
				if (option.dlz()) {
					return this.idRight ?? "";
				}
				this.idRight = option.dSW();
			}
			else if (option.dCh("LogLevel")) {
				if (option.dlz()) {
					return string.Concat(this.logLevel);
				}
				// Goes through SetLogLevel, so values other than 0, 1 or 2 throw 1223.
				this.SetLogLevel(option.dSg());
			}
			else if (option.dCh("RequireEncryption")) {
				if (option.dlz()) {
					return string.Concat(this.requireEncryption);
				}
				this.SetRequireEncryption(option.dSi());
			}
			else if (option.dCh("RequireSignature")) {
				if (option.dlz()) {
					return string.Concat(this.requireSignature);
				}
				this.SetRequireSignature(option.dSi());
			}
			else if (option.dCh("UseNonce")) {
				if (option.dlz()) {
					return string.Concat(this.useNonce);
				}
				this.SetUseNonce(option.dSi());
			}
			else if (option.dCh("FilenameProperty")) {
				if (option.dlz()) {
					return this.filenameProperty ?? "";
				}
				this.filenameProperty = option.dSd();
			}
			else if (option.dCh("MessageType")) {
				if (option.dlz()) {
					return string.Concat(this.messageFlags);
				}
			}
			else if (option.dCh("AttachXMLFiles")) {
				if (option.dlz()) {
					return string.Concat(this.IsAttachXmlFiles());
				}
				this.SetAttachXmlFiles(option.dSi());
			}
			else if (option.dCh("AllowWarnings")) {
				if (option.dlz()) {
					return string.Concat(this.IsAllowWarnings());
				}
				this.SetAllowWarnings(option.dSi());
			}
			else if (option.dCh("FromIdCount")) {
				if (option.dlz()) {
					return string.Concat(this.GetFromParty().GetCount());
				}
				this.GetFromParty().RemoveAt(option.dSg());
			}
			else if (option.dCh("FromId")) {
				// The index for FromId and FromIdType comes from dlp() of the option; the id is
				// kept as the entry's name and its type as the entry's value.
				index = option.dlp();
				if (option.dlz()) {
					return this.GetFromParty().GetName(index) ?? "";
				}
				this.GetFromParty().SetName(index, option.dSW());
			}
			else if (option.dCh("FromIdType")) {
				index = option.dlp();
				if (option.dlz()) {
					return this.GetFromParty().GetValue(index) ?? "";
				}
				this.GetFromParty().SetValue(index, option.dSW());
			}
			else if (option.dCh("ToIdCount")) {
				if (option.dlz()) {
					return string.Concat(this.GetToParty().GetCount());
				}
				this.GetToParty().RemoveAt(option.dSg());
			}
			else if (option.dCh("ToId")) {
				index = option.dlp();
				if (option.dlz()) {
					return this.GetToParty().GetName(index) ?? "";
				}
				this.GetToParty().SetName(index, option.dSW());
			}
			else if (option.dCh("ToIdType")) {
				index = option.dlp();
				if (option.dlz()) {
					return this.GetToParty().GetValue(index) ?? "";
				}
				this.GetToParty().SetValue(index, option.dSW());
			}
			else if (option.dCh("agreementRefPMode")) {
				if (option.dlz()) {
					return this.GetAgreementRefPmode() ?? "";
				}
				this.SetAgreementRefPmode(option.dSW());
			}
			else if (option.dCh("agreementRefType")) {
				if (option.dlz()) {
					return this.GetAgreementRefType() ?? "";
				}
				this.SetAgreementRefType(option.dSW());
			}
			else if (option.dCh("RSAHashAlgorithm") || option.dCh("OAEPRSAHashAlgorithm")) {
				if (option.dlz()) {
					return this.GetRsaHashAlgorithm() ?? "";
				}
				this.SetRsaHashAlgorithm(option.dSW());
			}
			else if (option.dCh("MGF1HashAlgorithm") || option.dCh("OAEPMGF1HashAlgorithm")) {
				if (option.dlz()) {
					return this.GetMgf1HashAlgorithm() ?? "";
				}
				this.SetMgf1HashAlgorithm(option.dSW());
			}
			else if (option.dCh("OAEPParams")) {
				if (option.dlz()) {
					return this.GetOaepParams() ?? "";
				}
				this.SetOaepParams(option.dSW());
			}
			else if (option.dCh("SigningSecurityTokenFormat")) {
				if (option.dlz()) {
					return string.Concat(this.GetSigningSecurityTokenFormat());
				}
				this.SetSigningSecurityTokenFormat(option.dSg());
			}
			else if (option.dCh("EncryptionSecurityTokenFormat")) {
				if (option.dlz()) {
					return string.Concat(this.GetEncryptionSecurityTokenFormat());
				}
				this.SetEncryptionSecurityTokenFormat(option.dSg());
			}
			else if (option.dCh("BuildInclusiveNamespaces")) {
				if (option.dlz()) {
					return string.Concat(this.IsBuildInclusiveNamespaces());
				}
				this.SetBuildInclusiveNamespaces(option.dSi());
			}
			else if (option.dCh("TransformReceipt")) {
				if (option.dlz()) {
					return string.Concat(this.IsTransformReceipt());
				}
				this.SetTransformReceipt(option.dSi());
			}
			else if (option.dCh("EBPrefix")) {
				if (option.dlz()) {
					return this.GetEbmsPrefix() ?? "";
				}
				this.SetEbmsPrefix(option.dSW());
			}
			else if (option.dCh("SOAPPrefix")) {
				if (option.dlz()) {
					return this.GetSoapPrefix() ?? "";
				}
				this.SetSoapPrefix(option.dSW());
			}
			else if (option.dCh("normalizeIssuerSubject")) {
				if (option.dlz()) {
					return string.Concat(this.IsNormalizeIssuerSubject());
				}
				this.SetNormalizeIssuerSubject(option.dSi());
			}
			else if (option.dCh("EDIDataPartId")) {
				index = option.dlp();
				MimePayload payload = (MimePayload)this.PayloadParts[index];
				if (payload != null) {
					if (option.dlz()) {
						return payload.GetContentLocation();
					}
					payload.SetContentLocation(option.dSd());
				}
			}
			else if (option.dCh("ForceSigningCert")) {
				if (option.dlz()) {
					return string.Concat(this.IsForceSigningCert());
				}
				this.SetForceSigningCert(option.dSi());
			}
			else if (option.dCh("ReferenceHashAlgorithm")) {
				if (option.dlz()) {
					return this.GetReferenceHashAlgorithm() ?? "";
				}
				this.SetReferenceHashAlgorithm(option.dSW());
			}
			else if (option.dCh("KeyEncryptionAlgorithm")) {
				if (option.dlz()) {
					return this.GetKeyEncryptionMethod() ?? "";
				}
				this.SetKeyEncryptionMethod(option.dSW());
			}
			else if (option.dCh("KeyAgreementMethod")) {
				if (option.dlz()) {
					return this.GetKeyAgreementMethod() ?? "";
				}
				this.SetKeyAgreementMethod(option.dSW());
			}
			else if (option.dCh("KeyDerivationMethod")) {
				if (option.dlz()) {
					return this.GetKeyDerivationMethod() ?? "";
				}
				this.SetKeyDerivationMethod(option.dSW());
			}
			else if (option.dCh("KeyDerivationConcatKDFDigestMethod")) {
				if (option.dlz()) {
					return this.GetKeyDerivationDigest() ?? "";
				}
				this.SetKeyDerivationDigest(option.dSW());
			}
			else if (option.dCh("QuoteFilename")) {
				if (option.dlz()) {
					return string.Concat(this.IsQuoteFilename());
				}
				this.SetQuoteFilename(option.dSi());
			}
			else if (option.dCh("WsseHeaderPayloadNodesCount")) {
				if (option.dlz()) {
					return string.Concat(this.GetWsseHeaderPayloadNodesCount());
				}
				this.RemoveWsseHeaderPayloadNode(option.dSg());
			}
			else if (option.dCh("WsseHeaderPayloadNode")) {
				index = option.dlp();
				if (option.dlz()) {
					return this.GetWsseHeaderPayloadNode(index) ?? "";
				}
				this.SetWsseHeaderPayloadNode(index, option.dSW());
			}
			else if (option.dCh("PullRefToMessageId")) {
				if (option.dlz()) {
					return this.GetPullRefToMessageId() ?? "";
				}
				this.SetPullRefToMessageId(option.dSW());
			}
			else if (option.dCh("PullConversationId")) {
				if (option.dlz()) {
					return this.GetPullConversationId() ?? "";
				}
				this.SetPullConversationId(option.dSW());
			}
			else if (option.dCh("PullAgreementRef")) {
				if (option.dlz()) {
					return this.GetPullAgreementRef() ?? "";
				}
				this.SetPullAgreementRef(option.dSW());
			}
			else if (option.dCh("PullService")) {
				if (option.dlz()) {
					return this.GetPullService() ?? "";
				}
				this.SetPullService(option.dSW());
			}
			else if (option.dCh("PullServiceType")) {
				if (option.dlz()) {
					return this.GetPullServiceType() ?? "";
				}
				this.SetPullServiceType(option.dSW());
			}
			else if (option.dCh("PullAction")) {
				if (option.dlz()) {
					return this.GetPullAction() ?? "";
				}
				this.SetPullAction(option.dSW());
			}
			else if (option.dCh("ContentTransferEncoding")) {
				if (option.dlz()) {
					return string.Concat(this.GetContentTransferEncoding());
				}
				this.SetContentTransferEncoding(option.dSg());
			}
			else if (option.dCh("SignerCACert")) {
				if (option.dlz()) {
					return "";
				}
				string cert = option.dSd();
				if (cert.StartsWith("+", System.StringComparison.Ordinal)) {
					this.signerCaCerts.Add(ByteConverter.ap(cert, 1));
				}
				else {
					this.signerCaCerts.Clear();
					this.signerCaCerts.Add(cert);
				}
			}
			else if (option.dCh("VerifySignerCertChain")) {
				if (option.dlz()) {
					return string.Concat(this.verifySignerCertChain);
				}
				this.verifySignerCertChain = option.dSi();
			}
			else if (option.dCh("TTL")) {
				if (option.dlz()) {
					return string.Concat(this.ttl);
				}
				this.ttl = option.dSg();
			}
			else if (option.dCh("signTTL")) {
				if (option.dlz()) {
					return string.Concat(this.signTtl);
				}
				this.signTtl = option.dSi();
			}
			else if (option.dCh("DebugSymmetricKey")) {
				this.debugOptions.Add("DebugSymmetricKey=" + option.dSW());
			}
			else if (option.dCh("EnableSendingSoap")) {
				if (option.dlz()) {
					return string.Concat(this.enableSendingSoap);
				}
				this.enableSendingSoap = option.dSi();
			}
			else if (option.dCh("EnableTokenReferenceTokenType")) {
				if (option.dlz()) {
					return string.Concat(this.enableTokenReferenceTokenType);
				}
				this.enableTokenReferenceTokenType = option.dSi();
			}
			else if (option.dCh("UseTransformedXMLAttachment")) {
				if (option.dlz()) {
					return string.Concat(this.useTransformedXmlAttachment);
				}
				this.useTransformedXmlAttachment = option.dSi();
			}
			else if (option.dCh("FireEDILogInEvent") || option.dCh("WriteLogFilesToEvent")) {
				if (option.dlz()) {
					return string.Concat(this.writeLogFilesToEvent);
				}
				this.writeLogFilesToEvent = option.dSi();
			}
			else if (option.dCh("MessageTimestamp")) {
				if (option.dlz()) {
					return this.Timestamp;
				}
			}
			else if (option.dCh("MessageTimestampSent")) {
				if (option.dlz()) {
					return this.TimestampSent;
				}
			}
			else if (option.dCh("EncryptMessaging")) {
				if (option.dlz()) {
					return string.Concat(this.EncryptMessaging);
				}
				this.EncryptMessaging = option.dSi();
			}
			else if (option.dCh("RolloverCertStore")) {
				if (option.dlz()) {
					return this.rolloverCertStore ?? "";
				}
				this.rolloverCertStore = option.dSd();
			}
			else if (option.dCh("RolloverCertStorePassword")) {
				if (option.dlz()) {
					return this.rolloverCertStorePassword ?? "";
				}
				this.rolloverCertStorePassword = option.dSd();
			}
			else if (option.dCh("RolloverCertStoreType")) {
				if (option.dlz()) {
					return string.Concat(this.rolloverCertStoreType);
				}
				this.rolloverCertStoreType = option.dSg();
			}
			else if (option.dCh("RolloverCertSubject")) {
				if (option.dlz()) {
					if (this.rolloverCert != null) {
						return this.rolloverCert.dWh();
					}
					return "";
				}
				// The store type, path and password are taken from the fields at this moment, so
				// they must be set before the subject; RolloverSigningCertSubject below follows
				// the same rule.
				this.rolloverCert = new KeyMaterial(this.rolloverCertStoreType, this.rolloverCertStore, this.rolloverCertStorePassword, option.dSd());
			}
			else if (option.dCh("RolloverSigningCertStore")) {
				if (option.dlz()) {
					return this.rolloverSigningCertStore ?? "";
				}
				this.rolloverSigningCertStore = option.dSd();
			}
			else if (option.dCh("RolloverSigningCertStorePassword")) {
				if (option.dlz()) {
					return this.rolloverSigningCertStorePassword ?? "";
				}
				this.rolloverSigningCertStorePassword = option.dSd();
			}
			else if (option.dCh("RolloverSigningCertStoreType")) {
				if (option.dlz()) {
					return string.Concat(this.rolloverSigningCertStoreType);
				}
				this.rolloverSigningCertStoreType = option.dSg();
			}
			else if (option.dCh("RolloverSigningCertSubject")) {
				if (option.dlz()) {
					if (this.rolloverSigningCert != null) {
						return this.rolloverSigningCert.dWh();
					}
					return "";
				}
				this.rolloverSigningCert = new KeyMaterial(this.rolloverSigningCertStoreType, this.rolloverSigningCertStore, this.rolloverSigningCertStorePassword, option.dSd());
			}
			else {
				return base.SetOption(option);
			}
			return "";
		}
		
		/// <summary>
		/// Code 1220 is mapped by AddProcessingError to the DecompressionFailure error that goes
		/// back to the sender.
		/// </summary>
		private void ThrowBadGzipFormat() {
			string message = "Bad GZIP format.";
			this.Log(0, message);
			throw new EdiException(1220, message);
		}
		
		/// <summary>
		/// Copies each payload's bytes out of the parsed message into its output, decompressing
		/// gzip parts on the way. It then records duplicate-detection markers, builds the receipt
		/// for a received UserMessage, and logs any collected errors.
		/// </summary>
		protected internal virtual void ParsePayloads() {
			int index;
			// With no UserMessage parsed, the loop body never runs and only the steps after the
			// loop take place.
			for (index = 0; this.userMessageFound && index < this.PayloadParts.Count; index++) {
				MimePayload payload = (MimePayload)this.PayloadParts[index];
				bool modified = payload.IsModified();
				bool ownsStream = false;
				// A stream the caller attached to the payload is written to but not closed, since
				// ownsStream stays false for it.
				NativeStream output = payload.GetSecondaryAddress();
				try {
					if (output == null && !ByteConverter.wM(this.GetAttachmentDir())) {
						FileHelper directory = new FileHelper(this.attachmentDir);
						directory.WG();
						string path = NativeSession.H(this.attachmentDir, payload.GetFileName(), "edi.data");
						// The payload's MimeType field holds a file path here, the same field
						// WriteUserMessage opens as the source file when sending.
						payload.SetMimeType(path);
						output = new EdiWriter(path);
						ownsStream = true;
					}
					MemoryOutputStream memory = null;
					if (output == null) {
						memory = new MemoryOutputStream();
						output = memory;
						ownsStream = true;
					}
					string location = payload.GetContentLocation();
					// A part with no location, or one starting with "#", refers to the SOAP body,
					// so the engine's body bytes are written unchanged.
					if (ByteConverter.wM(location) || location.StartsWith("#", System.StringComparison.Ordinal)) {
						byte[] body = this.MessageEngine.GetBodyBytes();
						output.dgJ(body);
					}
					else {
						string contentId = location;
						// A "cid:" prefix is removed so "cid:part1@host" is looked up as content
						// id "part1@host".
						if (location.StartsWith("cid:", System.StringComparison.Ordinal)) {
							contentId = ByteConverter.ap(location, 4);
						}
						MimeAttachment attachment = this.MessageEngine.FindMimePart(contentId);
						// Code 1204 becomes an ExternalPayloadError for the sender through
						// AddProcessingError.
						if (attachment == null) {
							throw new EdiException(1204, "Cannot find part href: " + location);
						}
						SpillBuffer buffer = attachment.GetCurrentStream();
						buffer.Rewind();
						NativeStream input = buffer.OpenReader();
						// Only application/gzip is supported; any other CompressionType throws
						// 1220. A gzip part also needs the content digest that ParseUserMessage
						// fills from the MimeType property.
						if (!ByteConverter.wM(payload.GetContentEncoding())) {
							if (ByteConverter.av(payload.GetContentEncoding(), "application/gzip")) {
								if (ByteConverter.wM(payload.GetContentDigest())) {
									throw new EdiException(1245, "MIME type of the payload is required.");
								}
								// Any failure while setting up the gzip reader is reported as a
								// bad gzip format.
								try {
									GzipReader gzip = new GzipReader(input);
									gzip.duT("");
									input = gzip;
								}
								catch (System.Exception) {
									this.ThrowBadGzipFormat();
								}
							}
							else {
								throw new EdiException(1220, "Unsupported compression type: " + payload.GetContentEncoding());
							}
						}
						// Copied in 4096-byte chunks until the read returns zero or less;
						// EdiException codes 101 and 102 from the read are reported as bad gzip
						// data, and any other code is rethrown.
						byte[] chunk = new byte[4096];
						while (true) {
							int count = 0;
							try {
								count = input.dgC(chunk);
							}
							catch (EdiException ex) {
								if (ex.G() == 102 || ex.G() == 101) {
									this.ThrowBadGzipFormat();
								}
								else {
									throw;
								}
							}
							if (count <= 0) {
								break;
							}
							output.kE(chunk, 0, count);
						}
					}
					if (memory != null) {
						payload.SetContent(memory.U());
					}
					payload.SetModified(modified);
				}
				catch (System.IO.IOException ex) {
					this.Log(0, "Error writing to stream: " + EdiException.j(ex));
					throw new EdiException(ex, 774, "Error writing to stream: " + EdiException.j(ex));
				}
				finally {
					if (ownsStream && output != null) {
						try {
							output.ddm();
						}
						catch (System.IO.IOException ex) {
							this.Log(0, "Error closing stream: " + EdiException.j(ex));
						}
					}
				}
			}
			// Marker files are created only after every payload has been extracted, so a failed
			// extraction does not mark the message as seen.
			if (this.detectDuplicates) {
				if (!ByteConverter.wM(this.MessageId)) {
					if (this.CheckMessageIdFile(true, "messageId", this.MessageEngine.GetRootSoapText()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.MessageId);
					}
				}
				if (!ByteConverter.wM(this.PullMessageId)) {
					if (this.CheckMessageIdFile(true, "pullMessageId", this.MessageEngine.GetRootSoapText()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.PullMessageId);
					}
				}
				if (!ByteConverter.wM(this.ReceiptMessageId)) {
					if (this.CheckMessageIdFile(true, "receiptMessageId", this.MessageEngine.GetRootSoapText()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.ReceiptMessageId);
					}
				}
			}
			// A receipt is built only for a received UserMessage, not while ExchangeState is 2,
			// and not when one already exists.
			if (this.userMessageFound && this.ExchangeState != 2 && (this.NonRepudiationReceipt == null || this.NonRepudiationReceipt.IsEmpty())) {
				string soapText = this.MessageEngine.GetRootSoapText();
				TextBuffer securityHeaders = new TextBuffer();
				this.MessageEngine.CopySecurityHeaders(securityHeaders);
				this.CreateReceipt(this.MessageId, soapText, securityHeaders.y());
			}
			for (index = 0; index < this.ErrorList.Count; index++) {
				this.Log(0, this.ErrorList[index].ToString());
			}
		}
		
		/// <summary>
		/// Called when a new security header is processed; the pull fields and messageFlags survive
		/// it, and ResetState clears them.
		/// </summary>
		protected internal virtual void ClearReceiveState() {
			this.ReceiptMessageId = "";
			this.ReceiptTimestamp = "";
			this.SignalMessageId = "";
			this.SignalTimestamp = "";
			this.ErrorList.Clear();
			this.NonRepudiationReceipt.Reset();
			this.ReceiptDataStore.Reset();
			this.userMessageFound = false;
		}
		
		/// <summary>
		/// Every collected error is logged and reported through l(1213, ...), but only some of them
		/// end up in the thrown exception.
		/// </summary>
		protected internal void ThrowReceiveErrors(string refToMessageId) {
			if (this.GetErrorList() != null && this.ErrorList.Count > 0) {
				string errors = "";
				for (int i = 0; i < this.ErrorList.Count; i++) {
					DeliveryError error = (DeliveryError)this.ErrorList[i];
					string text = error.ToString();
					this.l(1213, text);
					this.Log(0, "Receive error: " + text);
					// An error is included when no reference is given, when its reference equals
					// the given one, or when it is the only error. With refs "A" and "B" and
					// refToMessageId "A", only the first error's text is thrown.
					if (ByteConverter.wM(refToMessageId) || refToMessageId.Equals(error.GetReference()) || this.ErrorList.Count == 1) {
						// With AllowWarnings set, warnings (severity 0) are left out, so a list
						// holding only warnings throws nothing.
						if (this.allowWarnings && error.GetSeverity() == 0) {
							continue;
						}
						if (!ByteConverter.wM(errors)) {
							errors += "\r\n";
						}
						errors += text;
					}
				}
				// The included texts are joined with CRLF into one 1213 exception.
				if (!ByteConverter.wM(errors)) {
					throw new EdiException(1213, errors);
				}
			}
		}
		
		/// <summary>
		/// Clears everything tied to one exchange and restores most settings; certificates,
		/// signature algorithm, key agreement and derivation, idRight, rollover settings, signer
		/// CAs, TTL options and the payload node list stay as they are.
		/// </summary>
		protected internal override void ResetState() {
			base.ResetState();
			this.ProcessingState = 0;
			this.RequestStream = null;
			this.requestBytes = AuthenticatorBase.d;
			this.MessageId = "";
			this.ReceivedMessageId = "";
			this.MessageIdSet = false;
			this.Timestamp = "";
			this.RefToMessageId = "";
			this.TimestampSent = "";
			this.FromParty.Clear();
			this.ToParty.Clear();
			this.AgreementRef = "";
			this.AgreementRefType = "";
			this.AgreementRefPmode = "";
			this.ServiceName = "";
			this.ServiceType = "";
			this.Action = "";
			this.CollaborationConversationId = "";
			this.MessageProperties.Clear();
			this.PayloadParts.Clear();
			this.PullMessageId = "";
			this.PullTimestamp = "";
			this.PullRefToMessageId = "";
			this.PullConversationId = "";
			this.PullAgreementRef = "";
			this.PullService = "";
			this.PullServiceType = "";
			this.PullAction = "";
			this.ReceiptMessageId = "";
			this.ReceiptTimestamp = "";
			this.SignalMessageId = "";
			this.SignalTimestamp = "";
			this.TempPath = "";
			this.Profile = 0;
			this.ErrorList.Clear();
			this.NonRepudiationReceipt.Reset();
			this.ReceiptDataStore.Reset();
			// The receive engine is reset here as well, so state from the last message cannot leak
			// into the next one.
			this.MessageEngine.ResetState();
			this.ExchangeState = 0;
			this.compressionMode = 0;
			this.dataEncryptionAlgorithm = "AES128GCM";
			this.keyEncryptionMethod = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			this.rsaHashAlgorithm = "SHA256";
			this.referenceHashAlgorithm = "SHA256";
			this.mgf1HashAlgorithm = "SHA256";
			this.OriginalSoapMessage = "";
			this.OriginalMessageId = "";
			this.Mpc = "";
			this.asyncReceiptInfoDir = "";
			this.attachmentDir = "";
			this.compressXmlPayloads = true;
			this.detectDuplicates = false;
			this.duplicateDetected = false;
			this.closeStreamAfterProcessing = true;
			this.logLevel = 1;
			this.requireEncryption = false;
			this.requireSignature = false;
			this.fileStoreName = "";
			this.retryCount = 0;
			this.messageDirectory = "";
			this.useNonce = true;
			this.filenameProperty = "";
			this.messageFlags = 0;
			this.attachXmlFiles = true;
			this.allowWarnings = false;
			this.ebmsPrefix = "eb3";
			this.soapPrefix = "soapenv";
			this.signingTokenFormat = 0;
			this.encryptionTokenFormat = 0;
			this.buildInclusiveNamespaces = true;
			this.transformReceipt = true;
			this.normalizeIssuerSubject = true;
			this.forceSigningCert = true;
			this.debugOptions.Clear();
			this.EncryptMessaging = false;
		}
		
		/// <summary>
		/// Profile 3 is the only profile with checks at send time.
		/// </summary>
		private void CheckProfileRequirements() {
			if (this.Profile == 3) {
				this.ValidateBdewCertificates();
			}
		}
		
		/// <summary>
		/// Requires a signing certificate (the explicit one, else the default) and a first
		/// encryption certificate, both with dWJ() equal to 3 and both with a curve identifier
		/// equal to the fixed value compared below; each failure has its own code and message.
		/// </summary>
		private void ValidateBdewCertificates() {
			KeyMaterial signingCert = this.GetSigningCertificate();
			if (signingCert == null) {
				signingCert = this.GetDefaultSigningCertificate();
			}
			if (signingCert == null) {
				throw new EdiException(1239, "The BDEW profile requires a signing cert.");
			}
			if (signingCert.dWJ() != 3) {
				throw new EdiException(1238, "The BDEW profile requires an ECDSA signing cert.");
			}
			EccParameters signingKey = (EccParameters)KeyDecoder.A(signingCert);
			if (!ByteConverter.av("1.3.36.3.3.2.8.1.1.7", signingKey.zF())) {
				throw new EdiException(1238, "The BDEW profile requires an ECDSA signing cert of curve BrainpoolP256r1.");
			}
			// Only the first entry of encryptionCerts is checked; further entries are not
			// examined.
			if (!(this.GetEncryptionCerts() != null && this.encryptionCerts.Count != 0)) {
				throw new EdiException(1240, "The BDEW profile requires an encryption cert.");
			}
			KeyMaterial encryptionCert = (KeyMaterial)this.encryptionCerts[0];
			if (encryptionCert.dWJ() != 3) {
				throw new EdiException(1238, "The BDEW profile requires an ECDSA encryption cert.");
			}
			EccParameters encryptionKey = (EccParameters)KeyDecoder.A(encryptionCert);
			if (!ByteConverter.av("1.3.36.3.3.2.8.1.1.7", encryptionKey.zF())) {
				throw new EdiException(1238, "The BDEW profile requires an ECDSA encryption cert of curve BrainpoolP256r1.");
			}
		}
		
		/// <summary>
		/// Writes the Messaging header with its optional UserMessage, receipt, pull-request and
		/// error signals, and returns a new engine configured from the current settings with that
		/// header as its security header and the payloads as attachments.
		/// </summary>
		protected internal WsseSoapMessage BuildUserMessage(string refToMessageId, string receiptRefToMessageId, string receiptContent, bool includePullRequest, bool includeUserMessage) {
			TextWriterEngine writer = new TextWriterEngine(this, this.eeo);
			writer.K("");
			writer.b("");
			writer.Np(this.ebmsPrefix + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			// The same generated id is written as wsu:Id and added to the engine's signed ids at
			// the end, tying the signature to this Messaging element.
			string messagingId = WsSecurityUtil.GenerateIdentifier();
			writer.Rl("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
			// Makes sure the mustUnderstand attribute written next has a prefix to use.
			if (ByteConverter.wM(this.soapPrefix)) {
				this.SetSoapPrefix("soapenv");
			}
			// SOAP 1.2 is fixed here: both the version number and the envelope namespace are
			// hard-coded.
			int soapVersion = 2;
			string soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
			writer.Rl(this.soapPrefix + ":mustUnderstand", soapNamespace, "true");
			WsseSoapMessage message = new WsseSoapMessage(this, this.eeo);
			message.SetSignerPrefixList(this.ebmsPrefix);
			message.SetSecurityActor("ebms");
			message.SetLogSink(this.FileLogger);
			message.SetSignScope(this.GetLogOptions());
			message.SetLogLevel(this.GetLogLevel());
			message.AddHeaderFilter(this.TempPath);
			message.SetSoapPrefix(this.soapPrefix);
			message.SetSoapVersion(soapVersion);
			// The certificate setters follow the same crossed mapping as ParseMessage and
			// OnSendPrepare (signing certificate as recipient, default signing certificate as
			// encryption certificate, encryption certificate as signer), so they must be changed
			// together.
			message.SetRecipientCert(this.GetSigningCertificate());
			message.SetSecondSignerCert(this.rolloverSigningCert);
			message.SetSignatureUri(this.GetSignatureAlgorithm());
			message.SetEncryptionCert(this.GetDefaultSigningCertificate());
			message.SetFallbackCert(this.rolloverCert);
			message.SetSignerCert(this.GetEncryptionCertificate());
			message.SetSymmetricAlgorithm(this.GetDataEncryptionAlgorithm());
			message.SetKeyEncryptionAlgorithm(this.GetKeyEncryptionMethod());
			message.SetKeyAgreementAlgorithm(this.GetKeyAgreementMethod());
			message.SetKeyDerivationMethod(this.GetKeyDerivationMethod());
			message.SetDigestAlgorithm(this.GetKeyDerivationDigest());
			message.SetDigestName(this.GetRsaHashAlgorithm());
			message.SetDigestUri(this.GetReferenceHashAlgorithm());
			message.SetDigestMethodName(this.GetMgf1HashAlgorithm());
			message.SetSignatureKeyName(this.GetOaepParams());
			message.SetEncryptionFormat(this.GetEncryptionSecurityTokenFormat());
			message.SetSigningFormat(this.GetSigningSecurityTokenFormat());
			message.SetBuildInclusiveNamespaces(this.IsBuildInclusiveNamespaces());
			message.SetNormalizeIssuerSubject(this.IsNormalizeIssuerSubject());
			message.SetCertFallbackAllowed(this.IsForceSigningCert());
			if (this.GetEncryptionCerts() != null && this.encryptionCerts.Count > 0) {
				message.SetEncryptionCerts(this.encryptionCerts);
			}
			message.SetPasswordEmpty(!ByteConverter.wM(this.GetMessageDirectory()));
			message.SetUsername(this.GetMessageDirectory());
			message.SetPassword(this.GetFileStoreName());
			message.SetPasswordType(this.GetRetryCount());
			message.SetUsePasswordNonce(this.IsUseNonce());
			// The content slots are sized first because SetContentAt only fills slots that exist.
			message.RemoveContentAt(this.GetWsseHeaderPayloadNodesCount());
			for (int i = 0; i < this.GetWsseHeaderPayloadNodesCount(); i++) {
				message.SetContentAt(i, this.GetWsseHeaderPayloadNode(i));
			}
			message.SetChunkSize(this.GetContentTransferEncoding());
			message.SetSignatureMode(this.ttl);
			message.SetSignTtl(this.signTtl);
			message.SetSendingEnabled(this.enableSendingSoap);
			message.SetSkiKeyIdUse(this.enableTokenReferenceTokenType);
			message.SetStrictReferenceCheck(this.useTransformedXmlAttachment);
			// Runs before any payload is written, so a profile 3 certificate problem stops the
			// send before attachments are built.
			this.CheckProfileRequirements();
			message.SetEncryptSecurityHeader(this.EncryptMessaging);
			// Any failure while writing the UserMessage, including the 1210 checks for required
			// fields, is rethrown as 1206.
			if (includeUserMessage) {
				try {
					this.WriteUserMessage(writer, message, refToMessageId);
				}
				catch (System.Exception ex) {
					string error = "Could not build user message: " + EdiException.j(ex);
					this.Log(0, error);
					throw new EdiException(ex, 1206, error);
				}
			}
			// A receipt signal gets a new message id and timestamp of its own and refers to
			// receiptRefToMessageId.
			if (!ByteConverter.wM(receiptContent)) {
				this.ReceiptMessageId = this.GenerateMessageId();
				this.ReceiptTimestamp = this.GenerateTimestamp();
				this.WriteSignalMessage(writer, receiptContent, this.ReceiptMessageId, this.ReceiptTimestamp, receiptRefToMessageId, false);
			}
			// The PullRequest element is written by a separate writer into memory and inserted as
			// the content of its own signal; each selector is written only when its field is set.
			if (includePullRequest) {
				TextWriterEngine pullWriter = new TextWriterEngine(null, new object());
				pullWriter.b("");
				pullWriter.K("");
				MemoryOutputStream pullOutput = new MemoryOutputStream();
				pullWriter.A(pullOutput);
				pullWriter.Np(this.ebmsPrefix + ":PullRequest", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!ByteConverter.wM(this.Mpc)) {
					pullWriter.Rl("mpc", "", this.Mpc);
				}
				if (!ByteConverter.wM(this.PullRefToMessageId)) {
					pullWriter.Np(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.D(this.PullRefToMessageId);
					pullWriter.P();
				}
				if (!ByteConverter.wM(this.PullConversationId)) {
					pullWriter.Np(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.D(this.PullConversationId);
					pullWriter.P();
				}
				if (!ByteConverter.wM(this.PullAgreementRef)) {
					pullWriter.Np(this.ebmsPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.D(this.PullAgreementRef);
					pullWriter.P();
				}
				if (!ByteConverter.wM(this.PullService)) {
					pullWriter.Np(this.ebmsPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					if (!ByteConverter.wM(this.PullServiceType)) {
						pullWriter.Rl("type", "", this.PullServiceType);
					}
					pullWriter.D(this.PullService);
					pullWriter.P();
				}
				if (!ByteConverter.wM(this.PullAction)) {
					pullWriter.Np(this.ebmsPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.D(this.PullAction);
					pullWriter.P();
				}
				pullWriter.P();
				pullWriter.w();
				pullWriter.O();
				this.PullMessageId = this.GenerateMessageId();
				this.PullTimestamp = this.GenerateTimestamp();
				string pullRequest = ByteConverter.sI(pullOutput.U());
				this.WriteSignalMessage(writer, pullRequest, this.PullMessageId, this.PullTimestamp, "", false);
			}
			// Errors are pruned before counting, so only entries that survive RemoveNonFatalErrors
			// are sent back.
			this.RemoveNonFatalErrors();
			if (this.ErrorList.Count > 0) {
				this.SignalMessageId = this.GenerateMessageId();
				this.SignalTimestamp = this.GenerateTimestamp();
				// The error signal refers to a message only when every error has the same
				// non-empty reference. References "A","A" give "A" and "A","B" give "", while a
				// single error keeps its own reference.
				string errorRefToMessageId = ((DeliveryError)this.ErrorList[0]).GetReference();
				for (int i = 1; i < this.ErrorList.Count; i++) {
					string reference = ((DeliveryError)this.ErrorList[i]).GetReference();
					if (!(!ByteConverter.wM(reference) && reference.Equals(errorRefToMessageId))) {
						errorRefToMessageId = "";
						break;
					}
				}
				this.WriteSignalMessage(writer, "", this.SignalMessageId, this.SignalTimestamp, errorRefToMessageId, true);
			}
			writer.O();
			string header = ByteConverter.su(writer.K());
			message.SetSecurityHeader(header);
			message.AddSignedId(messagingId);
			WsseSoapMessage result = message;
			return result;
		}
		
		/// <summary>
		/// Loads the request into the receive engine and parses its Messaging header. A load
		/// failure is tolerated only when ExchangeState allows it, and a malformed header is put
		/// off until after the security header has been processed.
		/// </summary>
		protected internal void ReadMessage() {
			this.MessageEngine.ResetState();
			this.MessageEngine.AddHeaderFilter(this.TempPath);
			this.MessageEngine.SetSecurityActor("ebms");
			this.MessageEngine.SetSignScope(this.GetLogOptions());
			this.MessageEngine.SetLogLevel(this.GetLogLevel());
			// Debug options are replayed into the engine after its reset so they apply to this
			// read.
			if (this.debugOptions.Count > 0) {
				for (int i = 0; i < this.debugOptions.Count; i++) {
					string debugOption = this.debugOptions[i].ToString();
					this.MessageEngine.ddB(debugOption);
				}
			}
			this.MessageEngine.ParseMimeMessage(this.GetRequestText());
			this.MessageEngine.SetInputStream(this.RequestStream);
			this.Log(2, "Csoapsa: Starting to read message.");
			try {
				this.MessageEngine.LoadIncomingMessage();
			}
			catch (System.Exception ex) {
				// The request stream is closed and released on failure so the following stages do
				// not use it again.
				if (this.InputStreamOpen && this.RequestStream != null) {
					try {
						this.RequestStream.ddm();
					}
					catch (System.Exception) {
					}
					this.RequestStream = null;
					this.InputStreamOpen = false;
				}
				// ExchangeState 0 always treats a failed load as an error, 2 never does, and 1
				// does so only when the root text is non-empty and does not pass the av check
				// against "200 OK". A tolerated failure carries on into header processing.
				bool unexpected = true;
				if (this.ExchangeState == 2) {
					unexpected = false;
				}
				else if (this.ExchangeState == 1) {
					unexpected = this.MessageEngine.GetRootSoapText().Length > 0 && !ByteConverter.av(this.MessageEngine.GetRootSoapText(), "200 OK");
				}
				if (unexpected) {
					this.Log(0, "Invalid eb message (Unexpected data). " + EdiException.j(ex));
					this.AddProcessingError(1201);
					throw new EdiException(ex, 1201, "Invalid eb message (Unexpected data). " + EdiException.j(ex));
				}
			}
			try {
				this.ProcessMessagingHeader();
				this.ProcessingState = 1;
			}
			catch (EdiException ex) {
				// A malformed Messaging header may only be readable after decryption, so 1201 is
				// saved in PendingException and ParseMessage retries the header parse.
				if (ex.G() == 1201) {
					this.ProcessingState = 1;
					this.PendingException = ex;
				}
				else if (ex.G() == 1246 || ex.G() == 1247) {
					throw new EdiException(ex, 1201, ex.r());
				}
				else {
					throw;
				}
			}
		}
		
		/// <summary>
		/// Reads the ebMS Messaging element, first from the engine's security buffer and otherwise
		/// from the full envelope, and passes each UserMessage and SignalMessage child to its
		/// parser.
		/// </summary>
		private void ProcessMessagingHeader() {
			this.SetSoapPrefix(this.MessageEngine.GetSoapPrefix());
			string securityHeader = this.MessageEngine.GetSecurityBuffer();
			// With an empty security buffer nothing is parsed, and the fields from the last parse
			// stay as they are.
			if (securityHeader.Length > 0) {
				this.ClearReceiveState();
				FeedParser parser = new FeedParser(this, this.eeo);
				parser.Ys(true);
				// The buffer holds header elements without a single root, so it is wrapped in a
				// Header element to give them one.
				parser.dRT("<Header>" + securityHeader + "</Header>");
				if (!parser.YO("/Header/Messaging")) {
					parser.dig();
					parser.dRT(this.MessageEngine.GetRootSoapText());
					if (parser.YO("/Envelope/Header/Messaging")) {
						parser.YX("/Envelope/Header/Messaging");
					}
					else {
						throw new EdiException(1201, "There is no ebXML Messaging element.");
					}
				}
				else {
					parser.YX("/Header/Messaging");
				}
				// The prefix of the received element is adopted for anything written in reply,
				// with "eb3" as the fallback.
				this.ebmsPrefix = parser.bL();
				if (ByteConverter.wM(this.ebmsPrefix)) {
					this.ebmsPrefix = "eb3";
				}
				ObjectList children = parser.bp();
				// SignalMessage elements are counted from 1, because CreateReceiptData uses the
				// count in an indexed XPath.
				int signalIndex = 0;
				for (int i = 0; i < children.Count; i++) {
					FeedNode child = (FeedNode)children[i];
					if (child.r("UserMessage")) {
						this.ParseUserMessage(parser, child);
					}
					else if (child.r("SignalMessage")) {
						signalIndex++;
						this.ParseSignalMessage(parser, child, signalIndex);
					}
				}
			}
		}
		
		/// <summary>
		/// Processes the security header, adopts its payload nodes, enforces the signature and
		/// encryption requirements, and extracts the payloads. It runs only once per exchange, and
		/// every failure is also recorded as a processing error for the sender.
		/// </summary>
		protected internal void ParseMessage() {
			if (this.ProcessingState >= 2) {
				this.Log(2, "The request is already parsed and will not be re-parsed.");
			}
			else {
				this.duplicateDetected = false;
				// Duplicate checks look for existing marker files of the ids the header parse
				// produced; a duplicate is logged and flagged but does not stop parsing.
				if (this.detectDuplicates) {
					if (ByteConverter.wM(this.GetLogDirectory())) {
						string message = "LogDirectory must be set if DetectDuplicates is enabled.";
						this.Log(0, message);
						this.AddProcessingError(1218);
						throw new EdiException(1218, message);
					}
					if (!ByteConverter.wM(this.MessageId)) {
						if (this.CheckMessageIdFile(false, "messageId", this.MessageEngine.GetRootSoapText()) == 1) {
							this.duplicateDetected = true;
							this.Log(0, "Duplicate message detected with Id: " + this.MessageId);
						}
					}
					if (!ByteConverter.wM(this.PullMessageId)) {
						if (this.CheckMessageIdFile(false, "pullMessageId", this.MessageEngine.GetRootSoapText()) == 1) {
							this.duplicateDetected = true;
							this.Log(0, "Duplicate message detected with Id: " + this.PullMessageId);
						}
					}
					if (!ByteConverter.wM(this.ReceiptMessageId)) {
						if (this.CheckMessageIdFile(false, "receiptMessageId", this.MessageEngine.GetRootSoapText()) == 1) {
							this.duplicateDetected = true;
							this.Log(0, "Duplicate message detected with Id: " + this.ReceiptMessageId);
						}
					}
				}
				this.Log(1, "Parsing eb message.");
				this.MessageEngine.AddHeaderFilter(this.TempPath);
				// Same certificate mapping as BuildUserMessage, so incoming and outgoing use the
				// same certificates.
				this.MessageEngine.SetEncryptionCert(this.GetDefaultSigningCertificate());
				this.MessageEngine.SetFallbackCert(this.rolloverCert);
				this.MessageEngine.SetSignerCert(this.GetEncryptionCertificate());
				this.MessageEngine.SetSignerCertChain(this.signerCaCerts);
				this.MessageEngine.SetSkipChainCheck(this.verifySignerCertChain);
				this.MessageEngine.SetRequiredElement("/Envelope/Header/Messaging");
				this.MessageEngine.SetStrictReferenceCheck(this.useTransformedXmlAttachment);
				try {
					this.MessageEngine.ProcessSecurityHeader();
					// The payload node list is resized to the engine's content count and filled
					// from it, so it mirrors the message just processed.
					this.RemoveWsseHeaderPayloadNode(this.MessageEngine.GetContentCount());
					for (int i = 0; i < this.GetWsseHeaderPayloadNodesCount(); i++) {
						this.SetWsseHeaderPayloadNode(i, this.MessageEngine.GetContentAt(i));
					}
					// The deferred header parse is retried after the security header has been
					// processed; if it fails again, the error propagates from here.
					if (this.PendingException != null) {
						this.ProcessMessagingHeader();
						this.PendingException = null;
					}
				}
				catch (EdiException ex) {
					this.AddProcessingError(ex.G());
					throw;
				}
				finally {
					if (this.InputStreamOpen && this.RequestStream != null) {
						try {
							this.RequestStream.ddm();
						}
						catch (System.Exception) {
						}
						this.RequestStream = null;
						this.InputStreamOpen = false;
					}
					// Keeps the sender's certificate when none was configured, so a reply can use
					// it without extra setup.
					if (this.GetEncryptionCertificate() == null) {
						this.SetEncryptionCertificate(this.MessageEngine.GetSignerCert());
					}
				}
				// The requirement checks apply only when a UserMessage was received (flag bit 2),
				// so a message carrying only signals passes unsigned and unencrypted.
				if ((this.GetMessageFlags() & 2) == 2) {
					if (this.requireSignature && !this.MessageEngine.IsSignatureVerified()) {
						string message = "RequireSignature is set to 'True', but the message is not signed.";
						this.Log(0, message);
						this.AddProcessingError(1239);
						throw new EdiException(1239, message);
					}
					if (this.requireEncryption && !this.MessageEngine.IsDebugDecrypted()) {
						string message = "RequireEncryption is set to 'True', but the message is not encrypted.";
						this.Log(0, message);
						this.AddProcessingError(1240);
						throw new EdiException(1240, message);
					}
				}
				// Set before payload extraction, so a retry after a payload failure skips parsing
				// and only logs a debug line.
				this.ProcessingState = 2;
				try {
					this.ParsePayloads();
				}
				catch (EdiException ex) {
					this.AddProcessingError(ex.G());
					throw;
				}
				this.Log(1, "Finished parsing eb message.");
			}
		}
		
		/// <summary>
		/// Prepares the log file and, when logging is switched on by either branch, pushes the
		/// current log options and level into the engine.
		/// </summary>
		protected internal void PrepareLogState() {
			this.FileLogger.G();
			if (!this.FileLogger.K()) {
				this.FileLogger.ae();
				this.FileLogger.dBR(true);
				this.MessageEngine.SetSignScope(this.GetLogOptions());
				this.MessageEngine.SetLogLevel(this.GetLogLevel());
			}
			else {
				this.FileLogger.G();
				if (this.writeLogFilesToEvent) {
					this.FileLogger.dBR(true);
					this.MessageEngine.SetSignScope(this.GetLogOptions());
					this.MessageEngine.SetLogLevel(this.GetLogLevel());
				}
			}
		}
		
		/// <summary>
		/// Fills the user-message fields from one UserMessage element. MessageInfo, PartyInfo and
		/// CollaborationInfo must each appear exactly once, and a missing or repeated one records a
		/// processing error and throws.
		/// </summary>
		private void ParseUserMessage(FeedParser parser, FeedNode userMessage) {
			if (userMessage != null) {
				// A second UserMessage in the same header replaces everything the first one set.
				this.ClearUserMessage();
				this.userMessageFound = true;
				this.Log(2, "Found UserMessage element.");
				this.messageFlags |= 2;
				// An MPC that differs from the one requested is logged and then adopted, not
				// rejected.
				if (!ByteConverter.wM(this.Mpc)) {
					string mpc = this.GetAttributeValue(userMessage, "mpc", true);
					if (!ByteConverter.av(this.Mpc, mpc)) {
						string warning = "The MPC in the response does not match the MPC in the request: expected: " + this.Mpc + ", but was: " + mpc;
						this.Log(0, warning);
						this.SetMpc(mpc);
					}
				}
				FeedNode partyInfo = null;
				FeedNode messageInfo = null;
				FeedNode collaborationInfo = null;
				for (int i = 0; i < userMessage.Z(); i++) {
					FeedNode child = userMessage.oD(i);
					if (child.r("MessageInfo")) {
						this.Log(2, "Found MessageInfo element.");
						if (messageInfo != null) {
							string message = "Invalid eb message (MessageInfo element can only occur once).";
							this.Log(0, message);
							this.AddProcessingError(1201);
							throw new EdiException(1201, message);
						}
						messageInfo = child;
						string messageId = this.GetElementText(child, "MessageId", true);
						// Clearing the flag before UpdateMessageId lets log files whose name
						// contains %messageid% be renamed after the received id.
						this.MessageIdSet = false;
						this.UpdateMessageId(messageId);
						this.ReceivedMessageId = messageId;
						this.Timestamp = this.GetElementText(child, "Timestamp", true);
						this.RefToMessageId = this.GetElementText(child, "RefToMessageId", false);
						this.Log(2, "\tMessageId: " + this.MessageId + ", Timestamp: " + this.Timestamp);
						if (!ByteConverter.wM(this.RefToMessageId)) {
							this.Log(2, "\tRefToMessageId: " + this.RefToMessageId);
						}
					}
					else if (child.r("PartyInfo")) {
						this.Log(2, "Found PartyInfo element.");
						if (partyInfo != null) {
							string message = "Invalid eb message (PartyInfo element can only occur once).";
							this.Log(0, message);
							this.AddProcessingError(1201);
							throw new EdiException(1201, message);
						}
						partyInfo = child;
						FeedNode from = null;
						FeedNode to = null;
						for (int j = 0; j < partyInfo.Z(); j++) {
							FeedNode party = partyInfo.oD(j);
							if (party.r("From")) {
								if (from != null) {
									string message = "Invalid eb message (From element can only occur once).";
									this.Log(0, message);
									this.AddProcessingError(1201);
									// The recorded error is 1201, but the thrown code 1246 (1247
									// for To) keeps ReadMessage from deferring it.
									throw new EdiException(1246, message);
								}
								from = party;
								this.Log(2, "Found From element in PartyInfo.");
								// The Role element is required and is kept in the party list's
								// namespace URI slot; each PartyId adds its text and optional type
								// attribute.
								this.FromParty.SetNamespaceUri(this.GetElementText(from, "Role", true));
								for (int k = 0; k < from.Z(); k++) {
									FeedNode partyId = from.oD(k);
									if (partyId.r("PartyId")) {
										this.FromParty.AddPair(partyId.vs(), this.GetAttributeValue(partyId, "type", false));
									}
								}
								this.Log(2, string.Concat(new string[] {
											"\tPartyId: ",
											this.FromParty.GetFirstName(),
											", Role: ",
											this.FromParty.GetNamespaceUri(),
											", @type: ",
											this.FromParty.GetFirstValue()
										}));
							}
							else if (party.r("To")) {
								if (to != null) {
									string message = "Invalid eb message (To element can only occur once).";
									this.Log(0, message);
									this.AddProcessingError(1201);
									throw new EdiException(1247, message);
								}
								to = party;
								this.Log(2, "Found To element in PartyInfo.");
								this.ToParty.SetNamespaceUri(this.GetElementText(to, "Role", true));
								for (int k = 0; k < to.Z(); k++) {
									FeedNode partyId = to.oD(k);
									if (partyId.r("PartyId")) {
										this.ToParty.AddPair(partyId.vs(), this.GetAttributeValue(partyId, "type", false));
									}
								}
								this.Log(2, string.Concat(new string[] {
											"\tPartyId: ",
											this.ToParty.GetFirstName(),
											", Role: ",
											this.ToParty.GetNamespaceUri(),
											", @type: ",
											this.ToParty.GetFirstValue()
										}));
							}
							else {
								// PartyInfo may contain only From and To; anything else is
								// rejected.
								string message = "Invalid eb message (unexpected element: " + party.U() + ").";
								this.Log(0, message);
								this.AddProcessingError(1201);
								throw new EdiException(1201, message);
							}
						}
						if (from == null) {
							string message = "Invalid eb message (Cannot find From element).";
							this.Log(0, message);
							this.AddProcessingError(1201);
							throw new EdiException(1201, message);
						}
						if (to == null) {
							string message = "Invalid eb message (Cannot find To element).";
							this.Log(0, message);
							this.AddProcessingError(1201);
							throw new EdiException(1201, message);
						}
						// Runs after both parties are known, so a log name containing %as4from%
						// can use the sender's party id.
						this.CheckFromPartyLogName();
					}
					else if (child.r("CollaborationInfo")) {
						this.Log(2, "Found CollaborationInfo element.");
						if (collaborationInfo != null) {
							string message = "Invalid eb message (CollaborationInfo element can only occur once).";
							this.Log(0, message);
							this.AddProcessingError(1201);
							throw new EdiException(1201, message);
						}
						collaborationInfo = child;
						// AgreementRef is optional, but Service, Action and ConversationId are
						// required and throw 1201 when missing.
						FeedNode agreementRef = this.GetChildElement(collaborationInfo, "AgreementRef", false);
						if (agreementRef != null) {
							this.Log(2, "Found AgreementRef element.");
							this.AgreementRef = agreementRef.vs();
							this.AgreementRefType = this.GetAttributeValue(agreementRef, "type", false);
							this.AgreementRefPmode = this.GetAttributeValue(agreementRef, "pmode", false);
							this.Log(2, string.Concat(new string[] {
										"\tAgreementRef: ",
										this.AgreementRef,
										", @type: ",
										this.AgreementRefType,
										", @pmode: ",
										this.AgreementRefPmode
									}));
						}
						FeedNode service = this.GetChildElement(child, "Service", true);
						this.Log(2, "Found Service element.");
						this.ServiceName = service.vs();
						this.ServiceType = this.GetAttributeValue(service, "type", false);
						this.Log(2, "\tService: " + this.ServiceName + ", @type: " + this.ServiceType);
						this.Action = this.GetElementText(child, "Action", true);
						this.Log(2, "Found Action element.");
						this.Log(2, "\tAction: " + this.Action);
						this.CollaborationConversationId = this.GetElementText(child, "ConversationId", true);
						this.Log(2, "Found ConversationId element.");
						this.Log(2, "\tConversationId: " + this.CollaborationConversationId);
					}
					else if (child.r("MessageProperties")) {
						this.Log(2, "Found MessageProperties element.");
						for (int j = 0; j < child.Z(); j++) {
							FeedNode property = child.oD(j);
							if (property.r("Property")) {
								this.Log(2, "Found Property element.");
								// The name attribute is required; the optional type attribute is
								// stored as the pair's prefix.
								NameValuePair pair = new NameValuePair(this.GetAttributeValue(property, "name", true), property.vs(), this.GetAttributeValue(property, "type", false));
								this.MessageProperties.Add(pair);
								this.Log(2, string.Concat(new string[] {
											"\tName: ",
											pair.GetName(),
											", Value: ",
											pair.GetValue(),
											", @type: ",
											pair.GetPrefix()
										}));
							}
						}
					}
					else if (child.r("PayloadInfo")) {
						this.Log(2, "Found PayloadInfo element.");
						for (int j = 0; j < child.Z(); j++) {
							FeedNode partInfo = child.oD(j);
							if (partInfo.r("PartInfo")) {
								this.Log(2, "Found PartInfo element.");
								// The payload is added before its properties are read, so a
								// failure inside PartProperties leaves a partly filled payload in
								// the list.
								MimePayload payload = new MimePayload();
								string href = this.GetAttributeValue(partInfo, "href", false);
								payload.SetContentLocation(href);
								this.PayloadParts.Add(payload);
								bool mimeTypeFound = false;
								bool fileNameFound = false;
								FeedNode partProperties = this.GetChildElement(partInfo, "PartProperties", false);
								if (partProperties != null) {
									this.Log(2, "Found PartProperties element.");
									for (int k = 0; k < partProperties.Z(); k++) {
										FeedNode property = partProperties.oD(k);
										if (property.r("Property")) {
											this.Log(2, "Found Property element.");
											string name = this.GetAttributeValue(property, "name", true);
											string value = property.vs();
											this.Log(2, "\tName: " + name + ", Value: " + value);
											// The MimeType property sets both the content type and
											// the content digest; ParsePayloads needs the digest
											// before it decompresses a gzip part.
											if (EdiUtility.uT(name, "MimeType")) {
												payload.SetContentType(value);
												payload.SetContentDigest(value);
												mimeTypeFound = true;
											}
											else if (EdiUtility.uT(name, "CompressionType")) {
												payload.SetContentEncoding(value);
											}
											else if (EdiUtility.uT(name, this.filenameProperty)) {
												payload.SetMimeTypeWithParams(value);
												payload.SetContentDisposition(value);
												fileNameFound = true;
											}
											else {
												NameValuePair pair = new NameValuePair(name, value);
												payload.AddPart(pair);
											}
										}
									}
								}
								MimeAttachment attachment = null;
								// The same href rules as in ParsePayloads choose between the SOAP
								// body and a "cid:" MIME part; any other href gets no attachment
								// and keeps only the values from its properties.
								if (ByteConverter.wM(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
									attachment = this.MessageEngine.GetBodyPart();
								}
								else if (payload.GetContentLocation().StartsWith("cid:", System.StringComparison.Ordinal)) {
									attachment = this.MessageEngine.FindMimePart(ByteConverter.ap(payload.GetContentLocation(), 4));
								}
								if (attachment != null) {
									// The MIME part's own Content-Type is used only when no
									// MimeType property was given.
									if (!mimeTypeFound) {
										TextBuffer contentType = new TextBuffer();
										attachment.CopyContentType(contentType);
										if (contentType.j() > 0) {
											payload.SetContentType(contentType.y());
										}
									}
									if (!fileNameFound) {
										TextBuffer name = new TextBuffer();
										attachment.CopyName(name);
										TextBuffer fileName = new TextBuffer();
										attachment.CopyFileName(fileName);
										// The MIME name parameter is preferred; when it is empty,
										// the file name is used instead.
										if (!(name.j() > 0)) {
											name = fileName;
										}
										if (name.j() > 0) {
											payload.SetFileName(name.y());
											payload.SetContentDisposition(fileName.y());
											payload.SetMimeType(fileName.y());
										}
									}
								}
								// Marks received parts as unchanged so WriteUserMessage skips them
								// unless the caller modifies them.
								payload.SetModified(false);
							}
						}
					}
					else {
						this.Log(2, "Unknown element " + child.U());
					}
				}
				if (partyInfo == null) {
					string message = "Invalid eb message (Cannot find PartyInfo element).";
					this.Log(0, message);
					this.AddProcessingError(1201);
					throw new EdiException(1201, message);
				}
				if (messageInfo == null) {
					string message = "Invalid eb message (Cannot find MessageInfo element).";
					this.Log(0, message);
					this.AddProcessingError(1201);
					throw new EdiException(1201, message);
				}
				if (collaborationInfo == null) {
					string message = "Invalid eb message (Cannot find CollaborationInfo element).";
					this.Log(0, message);
					this.AddProcessingError(1201);
					throw new EdiException(1201, message);
				}
			}
		}
		
		/// <summary>
		/// Copies the PullRequest selectors into the Pull* fields; Mpc is overwritten with the
		/// request's mpc value, and children that are not known selectors are ignored.
		/// </summary>
		private void ParsePullRequest(FeedParser parser, FeedNode pullRequest) {
			this.Mpc = WsSecurityUtil.GetChildValueByName(pullRequest, "mpc");
			for (int i = 0; i < pullRequest.Z(); i++) {
				FeedNode child = pullRequest.oD(i);
				if (child.r("RefToMessageId")) {
					this.PullRefToMessageId = child.vs();
				}
				else if (child.r("ConversationId")) {
					this.PullConversationId = child.vs();
				}
				else if (child.r("AgreementRef")) {
					this.PullAgreementRef = child.vs();
				}
				else if (child.r("Service")) {
					this.PullService = child.vs();
					this.PullServiceType = WsSecurityUtil.GetChildValueByName(child, "type");
				}
				else if (child.r("Action")) {
					this.PullAction = child.vs();
				}
			}
		}
		
		/// <summary>
		/// Stores the received receipt as XML, either in exclusive canonical form, addressed by its
		/// 1-based signal and receipt position, or as raw source text. Each call replaces
		/// ReceiptDataStore, so with several receipts the last one wins.
		/// </summary>
		protected internal virtual LabeledValue CreateReceiptData(FeedParser parser, FeedNode receipt, int signalIndex, int receiptIndex) {
			this.ReceiptDataStore = new LabeledValue();
			if (this.IsTransformReceipt()) {
				this.ReceiptDataStore.SetLabel(WsSecurityUtil.BuildSignedXmlDefault(this.MessageEngine.GetRootSoapText(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
			}
			else {
				this.ReceiptDataStore.SetLabel(parser.M(receipt.w(), receipt.I()));
			}
			LabeledValue result = this.ReceiptDataStore;
			return result;
		}
		
		/// <summary>
		/// errorCode and severity are required and throw 1201 when absent; every other field falls
		/// back to an empty string.
		/// </summary>
		private DeliveryError ParseError(FeedNode node) {
			DeliveryError error = new DeliveryError();
			error.SetProtocol(this.GetAttributeValue(node, "origin", false));
			error.SetCategory(this.GetAttributeValue(node, "category", false));
			error.SetErrorCode(this.GetAttributeValue(node, "errorCode", true));
			error.SetSeverity(GetSeverityCode(this.GetAttributeValue(node, "severity", true)));
			error.SetReference(this.GetAttributeValue(node, "refToMessageInError", false));
			error.SetDescription(this.GetElementText(node, "Description", false));
			error.SetComponent(this.GetElementText(node, "ErrorDetail", false));
			error.SetShortDescription(this.GetAttributeValue(node, "shortDescription", false));
			DeliveryError result = error;
			return result;
		}
		
		/// <summary>
		/// Turns an internal error code into the ebMS error sent back to the partner. Every entry
		/// gets severity 1 and refers to MessageId, except code 1242, which refers to
		/// PullMessageId. For example 1220 gives EBMS:0303 DecompressionFailure, and unknown codes
		/// give EBMS:0004 Other.
		/// </summary>
		private void AddProcessingError(int code) {
			string errorCode = "";
			string detail = "";
			string shortDescription = "";
			string refToMessage = "";
			string category = "Communication";
			int severity = 1;
			if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
				errorCode = "EBMS:0009";
				shortDescription = "InvalidHeader";
				category = "Unpackaging";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1242) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessage = this.GetPullMessageId();
			}
			else if (code == 1230 || code == 1227 || code == 1229) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1238 || code == 1236) {
				errorCode = "EBMS:0102";
				shortDescription = "FailedDecryption";
				category = "Processing";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1220) {
				errorCode = "EBMS:0303";
				shortDescription = "DecompressionFailure";
				category = "Communication";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1239 || code == 1240) {
				errorCode = "EBMS:0103";
				shortDescription = "PolicyNoncompliance";
				category = "Processing";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1214 || code == 1240) {
				errorCode = "EBMS:0302";
				shortDescription = "InvalidReceipt";
				category = "Communication";
				refToMessage = this.GetMessageId();
			}
			else if (code == 1204) {
				errorCode = "EBMS:0011";
				shortDescription = "ExternalPayloadError";
				category = "Content";
				refToMessage = this.GetMessageId();
			}
			else {
				errorCode = "EBMS:0004";
				shortDescription = "Other";
				category = "Content";
				refToMessage = this.GetMessageId();
			}
			DeliveryError error = new DeliveryError(errorCode, severity, detail, shortDescription);
			error.SetReference(refToMessage);
			error.SetCategory(category);
			this.ErrorList.Add(error);
		}
		
		/// <summary>
		/// Optional attributes and child elements are written only when set; writing the error also
		/// marks it as not retryable.
		/// </summary>
		private void WriteError(TextWriterEngine writer, DeliveryError error) {
			writer.Np(this.ebmsPrefix + ":Error", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.Rl("errorCode", "", error.GetErrorCode());
			writer.Rl("severity", "", GetSeverityName(error.GetSeverity()));
			if (!ByteConverter.wM(error.GetProtocol())) {
				writer.Rl("origin", "", error.GetProtocol());
			}
			if (!ByteConverter.wM(error.GetCategory())) {
				writer.Rl("category", "", error.GetCategory());
			}
			if (!ByteConverter.wM(error.GetReference())) {
				writer.Rl("refToMessageInError", "", error.GetReference());
			}
			if (!ByteConverter.wM(error.GetShortDescription())) {
				writer.Rl("shortDescription", "", error.GetShortDescription());
			}
			if (!ByteConverter.wM(error.GetDescription())) {
				writer.RT(this.ebmsPrefix + ":Description", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.GetDescription());
			}
			if (!ByteConverter.wM(error.GetComponent())) {
				writer.RT(this.ebmsPrefix + ":ErrorDetail", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.GetComponent());
			}
			error.SetRetryable(false);
			writer.P();
		}
		
		/// <summary>
		/// Nothing is written when there is neither content nor any collected error. The content is
		/// inserted as raw XML after MessageInfo, or replaced by one Error element per collected
		/// error.
		/// </summary>
		private void WriteSignalMessage(TextWriterEngine writer, string content, string messageId, string timestamp, string refToMessageId, bool writeErrors) {
			if (!ByteConverter.wM(content) || this.ErrorList.Count != 0) {
				writer.Np(this.ebmsPrefix + ":SignalMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				writer.Np(this.ebmsPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				writer.RT(this.ebmsPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", timestamp);
				writer.RT(this.ebmsPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", messageId);
				if (!ByteConverter.wM(refToMessageId)) {
					writer.RT(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
				}
				writer.P();
				if (writeErrors) {
					for (int i = 0; i < this.ErrorList.Count; i++) {
						this.WriteError(writer, (DeliveryError)this.ErrorList[i]);
					}
				}
				else {
					writer.s(content);
				}
				writer.P();
			}
		}
		
		/// <summary>
		/// Checks the required fields, writes the UserMessage element, then turns each changed
		/// payload into either the SOAP body or a MIME attachment of the outgoing engine. Parts not
		/// marked as modified are skipped in both passes.
		/// </summary>
		private void WriteUserMessage(TextWriterEngine writer, WsseSoapMessage message, string refToMessageId) {
			this.Log(1, "Started building user message.");
			// Both parties need at least one id and a Role; together with Service and Action these
			// failures use 1210, which BuildUserMessage rethrows as 1206.
			if (!(this.GetFromParty() != null && this.FromParty.GetCount() != 0 && !ByteConverter.wM(this.FromParty.GetNamespaceUri()))) {
				throw new EdiException(1210, "Id and Role of AS4From are required.");
			}
			if (!(this.GetToParty() != null && this.ToParty.GetCount() != 0 && !ByteConverter.wM(this.ToParty.GetNamespaceUri()))) {
				throw new EdiException(1210, "Id and Role of AS4To are required.");
			}
			if (ByteConverter.wM(this.ServiceName)) {
				throw new EdiException(1210, "Service is required.");
			}
			if (ByteConverter.wM(this.Action)) {
				throw new EdiException(1210, "ServiceAction is required.");
			}
			writer.Np(this.ebmsPrefix + ":UserMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!ByteConverter.wM(this.Mpc)) {
				writer.Rl("mpc", "", this.Mpc);
			}
			// A caller-set id is kept; otherwise a new "<identifier>@<idRight>" id is generated,
			// which may also rename log files.
			if (!(!ByteConverter.wM(this.MessageId) && this.MessageIdSet)) {
				string generatedId = this.GenerateMessageId();
				this.UpdateMessageId(generatedId);
			}
			this.Log(2, "Building UserMessage at id: " + this.MessageId);
			this.Log(2, "Building MessageInfo element.");
			writer.Np(this.ebmsPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			this.TimestampSent = this.GenerateTimestamp();
			writer.RT(this.ebmsPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.TimestampSent);
			writer.RT(this.ebmsPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.MessageId);
			// Profile 1 never writes RefToMessageId in MessageInfo.
			if (this.Profile != 1) {
				if (!ByteConverter.wM(refToMessageId)) {
					writer.RT(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
				}
			}
			this.Log(2, "Building UserMessage with RefToMessageId: " + refToMessageId);
			writer.P();
			this.Log(2, "Building PartyInfo element.");
			writer.Np(this.ebmsPrefix + ":PartyInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.Np(this.ebmsPrefix + ":From", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			int index;
			for (index = 0; index < this.FromParty.GetCount(); index++) {
				writer.Np(this.ebmsPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!ByteConverter.wM(this.FromParty.GetValue(index))) {
					writer.Rl("type", "", this.FromParty.GetValue(index));
				}
				writer.D(this.FromParty.GetName(index));
				writer.P();
			}
			writer.RT(this.ebmsPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.FromParty.GetNamespaceUri());
			writer.P();
			writer.Np(this.ebmsPrefix + ":To", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			for (index = 0; index < this.ToParty.GetCount(); index++) {
				writer.Np(this.ebmsPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!ByteConverter.wM(this.ToParty.GetValue(index))) {
					writer.Rl("type", "", this.ToParty.GetValue(index));
				}
				writer.D(this.ToParty.GetName(index));
				writer.P();
			}
			writer.RT(this.ebmsPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.ToParty.GetNamespaceUri());
			writer.P();
			writer.P();
			this.CheckFromPartyLogName();
			this.Log(2, "Building CollaborationInfo element.");
			writer.Np(this.ebmsPrefix + ":CollaborationInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!ByteConverter.wM(this.AgreementRef)) {
				writer.Np(this.ebmsPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!ByteConverter.wM(this.AgreementRefType)) {
					writer.Rl("type", "", this.AgreementRefType);
				}
				if (!ByteConverter.wM(this.AgreementRefPmode)) {
					writer.Rl("pmode", "", this.AgreementRefPmode);
				}
				writer.D(this.AgreementRef);
				writer.P();
			}
			writer.Np(this.ebmsPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!ByteConverter.wM(this.ServiceType)) {
				writer.Rl("type", "", this.ServiceType);
			}
			writer.D(this.ServiceName);
			writer.P();
			writer.RT(this.ebmsPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.Action);
			// Profile 1 writes an empty ConversationId; other profiles fall back to the MessageId
			// when no conversation id is set, so a message with id "m1@x" and no conversation id
			// gets ConversationId "m1@x".
			if (this.Profile == 1) {
				writer.RT(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", "");
			}
			else {
				writer.RT(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", ByteConverter.wM(this.CollaborationConversationId) ? this.MessageId : this.CollaborationConversationId);
			}
			writer.P();
			if (this.GetMessageProperties() != null && this.MessageProperties.Count > 0) {
				this.Log(2, "Building MessageProperties element.");
				writer.Np(this.ebmsPrefix + ":MessageProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				for (index = 0; index < this.MessageProperties.Count; index++) {
					NameValuePair property = (NameValuePair)this.MessageProperties[index];
					writer.Np(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.Rl("name", "", property.GetName());
					if (!ByteConverter.wM(property.GetPrefix())) {
						writer.Rl("type", "", property.GetPrefix());
					}
					writer.D(property.GetValue());
					writer.P();
				}
				writer.P();
			}
			this.Log(2, "Building PayloadInfo element.");
			writer.Np(this.ebmsPrefix + ":PayloadInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			MimePayload bodyPayload = null;
			// When XML files are attached (always under profile 1), no payload goes into the SOAP
			// body.
			bool attachAll = this.attachXmlFiles || this.Profile == 1;
			for (index = 0; this.GetPayloadParts() != null && index < this.PayloadParts.Count; index++) {
				MimePayload payload = (MimePayload)this.PayloadParts[index];
				if (!payload.IsModified()) {
					continue;
				}
				// A payload without a location receives one here: the first non-XML payload
				// becomes the SOAP body when attachAll is false, and every other payload gets a
				// fresh part id. With two binary parts and attachAll off, the first goes to the
				// body and the second gets "<id>@<idRight>".
				if (ByteConverter.wM(payload.GetContentLocation())) {
					if (!(attachAll || bodyPayload != null || !MimeAttachment.IsXmlContentType(payload.GetContentType()))) {
						payload.SetContentLocation("");
						bodyPayload = payload;
					}
					else {
						payload.SetContentLocation(this.GeneratePartId());
					}
				}
				writer.Np(this.ebmsPrefix + ":PartInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!ByteConverter.wM(payload.GetContentLocation())) {
					writer.Rl("href", "", "cid:" + payload.GetContentLocation());
				}
				writer.Np(this.ebmsPrefix + ":PartProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				ObjectList properties = new ObjectList();
				// A payload is compressed unless it is XML while CompressXmlPayloads is off; the
				// multipart flag set here is what the attachment pass below uses to decide on
				// gzip.
				if (this.GetCompressionMode() == 1) {
					if (!(MimeAttachment.IsXmlContentType(payload.GetContentType()) && !this.compressXmlPayloads)) {
						NameValuePair compression = new NameValuePair("CompressionType", "application/gzip");
						properties.Add(compression);
						payload.SetMultipart(true);
						payload.SetContentEncoding("application/gzip");
					}
				}
				if (!ByteConverter.wM(payload.GetContentType())) {
					NameValuePair mimeType = new NameValuePair("MimeType", payload.GetContentType());
					properties.Add(mimeType);
				}
				if (payload.GetPartCount() > 0) {
					properties.AddRange(payload.GetParts());
				}
				for (int i = 0; i < properties.Count; i++) {
					NameValuePair property = (NameValuePair)properties[i];
					writer.Np(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.Rl("name", "", property.GetName());
					writer.D(property.GetValue());
					writer.P();
				}
				// When FilenameProperty is set, every part also carries the payload's file name
				// under that property name.
				if (!ByteConverter.wM(this.filenameProperty)) {
					writer.Np(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.Rl("name", "", this.filenameProperty);
					writer.D(payload.GetFileName());
					writer.P();
				}
				writer.P();
				writer.P();
			}
			writer.P();
			writer.P();
			this.Log(2, "UserMessage XML is ready. Starting to build SOAP message");
			for (index = 0; this.GetPayloadParts() != null && index < this.PayloadParts.Count; index++) {
				MimePayload payload = (MimePayload)this.PayloadParts[index];
				if (!payload.IsModified()) {
					continue;
				}
				MimeAttachment attachment = null;
				NativeStream input = null;
				bool ownsInput = false;
				// A non-empty MimeType field is a file path: it is opened as a stream for
				// compression or given directly to the attachment. Otherwise the payload's own
				// stream or byte content is used.
				if (!ByteConverter.wM(payload.GetMimeType())) {
					if (payload.IsMultipart()) {
						attachment = new MimeAttachment();
						attachment.BeginWrite(this.TempPath);
						attachment.SetEncodingMode(this.GetContentTransferEncoding());
						ownsInput = true;
						try {
							input = new ContentReader(payload.GetMimeType());
						}
						catch (System.IO.FileNotFoundException) {
							this.Log(0, "Error opening file to compress.");
							throw new EdiException(1221, "Input file not found: " + payload.GetMimeType());
						}
					}
					else {
						attachment = new MimeAttachment(payload.GetMimeType());
						attachment.BeginWrite(this.TempPath);
						attachment.SetEncodingMode(this.GetContentTransferEncoding());
						string contentId = payload.GetContentLocation();
						if (ByteConverter.wM(contentId)) {
							contentId = WsSecurityUtil.GenerateIdentifier();
						}
						attachment.SetContentId(contentId);
					}
				}
				else {
					attachment = new MimeAttachment();
					attachment.BeginWrite(this.TempPath);
					attachment.SetEncodingMode(this.GetContentTransferEncoding());
					input = payload.GetPrimaryAddress();
					if (input != null) {
						attachment.SetOuterStream(input);
					}
					else {
						try {
							attachment.WriteBytes(payload.GetContent());
						}
						catch (EdiException) {
							throw new EdiException(1224, "Error setting content for data at index " + index + " .");
						}
					}
				}
				attachment.SetAutoDispose(this.closeStreamAfterProcessing);
				attachment.SetContentId(payload.GetContentLocation());
				attachment.SetContentType(payload.GetContentType());
				attachment.SetEncrypted(this.encryptionCerts.Count > 0);
				// The body payload is written into the engine's body bytes instead of being
				// attached.
				if (object.ReferenceEquals(payload, bodyPayload)) {
					ArrayComparer body = new ArrayComparer();
					attachment.WriteTo(body);
					message.SetBodyBytes(body.V());
					if ((ownsInput || this.closeStreamAfterProcessing) && input != null) {
						try {
							input.ddm();
						}
						catch (System.IO.IOException) {
							this.Log(0, "Error closing file stream.");
						}
					}
				}
				else {
					attachment.SetQuoteParameters(this.IsQuoteFilename());
					attachment.SetName(payload.GetFileName());
					attachment.SetFileName(payload.GetFileName());
					// Compressed payloads are gzipped into a temp-backed SpillBuffer in 4096-byte
					// chunks, and the attachment then uses the compressed stream with the content
					// type set to the compression type.
					if (payload.IsMultipart()) {
						SpillBuffer compressed = new SpillBuffer(this.TempPath, "");
						if (input == null) {
							input = new ByteStream(payload.GetContent());
						}
						GzipCompressor compressor = new GzipCompressor(compressed.OpenWriter());
						try {
							byte[] chunk = new byte[4096];
							while (true) {
								int count = input.dgC(chunk);
								if (count <= 0) {
									compressor.ddm();
									break;
								}
								compressor.kE(chunk, 0, count);
							}
						}
						catch (System.IO.IOException ex) {
							this.Log(0, "Error compressing file.");
							throw new EdiException(ex, 1222, "Error compressing file.");
						}
						finally {
							if (ownsInput && input != null) {
								try {
									input.ddm();
								}
								catch (System.IO.IOException) {
									this.Log(0, "Error closing file stream.");
								}
							}
						}
						compressed.Rewind();
						// The original outer stream is released or detached so the attachment
						// sends the compressed copy.
						if (this.closeStreamAfterProcessing) {
							attachment.ReleaseOuter();
						}
						else {
							attachment.SetOuterStream(null);
						}
						attachment.SetCurrentStream(compressed);
						attachment.SetContentType(payload.GetContentEncoding());
					}
					message.GetMimePartsView().Add(attachment);
				}
			}
			this.Log(1, "Finished building user message.");
		}
		
		/// <summary>
		/// Builds the receipt for the received message. A signed message is acknowledged with one
		/// MessagePartNRInformation per signature Reference; an unsigned one gets a copy of its
		/// UserMessage. The result goes into NonRepudiationReceipt.
		/// </summary>
		private void BuildReceipt(string messageId, string soapText, string securityPath) {
			this.NonRepudiationReceipt = new LabeledValue();
			this.NonRepudiationReceipt.SetText(messageId);
			TextWriterEngine writer = new TextWriterEngine(this, this.eeo);
			writer.K("");
			writer.b("");
			writer.Np(this.ebmsPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			FeedParser parser = new FeedParser(this, this.eeo);
			parser.Ys(true);
			parser.dRT(soapText);
			// When no security path is given, the first Security header of the envelope is used if
			// there is one.
			if (ByteConverter.wM(securityPath)) {
				if (parser.YO("/Envelope/Header/Security")) {
					securityPath = "/Envelope/Header/Security";
				}
			}
			string referencePath = securityPath + "/Signature/SignedInfo/Reference";
			if (!ByteConverter.wM(securityPath) && parser.YO(referencePath)) {
				FeedNode firstReference = parser.YK(referencePath);
				writer.Np("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				FeedNode signedInfo = firstReference.K();
				int referenceCount = 0;
				for (int i = 0; i < signedInfo.Z(); i++) {
					FeedNode reference = signedInfo.oD(i);
					if (reference.r("Reference")) {
						referenceCount++;
						writer.Np("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						if (this.IsTransformReceipt()) {
							// References are addressed by their 1-based position so each one is
							// copied in canonical form.
							writer.s(WsSecurityUtil.BuildXmlSignature(soapText, referencePath + "[" + referenceCount + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						}
						else {
							writer.s(parser.M(reference.w(), reference.I()));
						}
						writer.P();
					}
				}
				writer.P();
			}
			else {
				FeedNode userMessage = parser.YK("/Envelope/Header/Messaging/UserMessage");
				// An unsigned message without a UserMessage cannot be acknowledged and throws
				// 1205.
				if (userMessage == null) {
					this.Log(0, "Unknown orginal message.");
					throw new EdiException(1205, "Unknown original message.");
				}
				if (this.IsTransformReceipt()) {
					writer.s(WsSecurityUtil.BuildSignedXmlDefault(soapText, userMessage.O(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				}
				else {
					writer.s(parser.M(userMessage.w(), userMessage.I()));
				}
			}
			writer.O();
			this.NonRepudiationReceipt.SetLabel(ByteConverter.su(writer.K()));
		}
		
		/// <summary>
		/// Returns 1 when the marker file for the given kind of id already exists, 0 when one was
		/// created, and 2 in every other case, including exceptions, which are only logged at debug
		/// level.
		/// </summary>
		private int CheckMessageIdFile(bool create, string kind, string content) {
			try {
				string directory = this.GetLogDirectory();
				directory = directory.Trim();
				// A trailing slash or backslash is removed so only one separator comes before the
				// resolved name.
				if (directory.EndsWith("\\", System.StringComparison.Ordinal) || directory.EndsWith("/", System.StringComparison.Ordinal)) {
					directory = ByteConverter.Nd(directory, 0, directory.Length - 1);
				}
				EscapingBuilder path = new EscapingBuilder();
				path.dCh(directory + FileHelper.ND());
				if (this.ResolveFileName(path, kind)) {
					FileHelper file = new FileHelper(path.K());
					if (file.G()) {
						return 1;
					}
					if (create && file.NG()) {
						NativeStream stream = null;
						try {
							// An empty content skips writing the file but still returns 0.
							if (!ByteConverter.wM(content)) {
								stream = new EdiWriter(file);
								stream.dgJ(ByteConverter.sg(file.D()));
								stream.ddd();
								stream.ddm();
								stream = null;
							}
						}
						catch (System.Exception) {
							if (stream != null) {
								stream.ddm();
							}
							// A partly written marker is deleted so it cannot later be mistaken
							// for a duplicate.
							file.e();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (System.Exception ex) {
				this.Log(2, EdiException.j(ex));
			}
			return 2;
		}
		
		/// <summary>
		/// Part ids and message ids share the form "&lt;identifier&gt;@&lt;idRight&gt;".
		/// </summary>
		private string GeneratePartId() {
			string id = WsSecurityUtil.GenerateIdentifier() + "@" + this.GetOwnerId();
			return id;
		}
		
		private string GenerateMessageId() {
			string id = WsSecurityUtil.GenerateIdentifier() + "@" + this.GetOwnerId();
			return id;
		}
		
		private string GenerateTimestamp() {
			string timestamp = WsSecurityUtil.GetCurrentTimestamp();
			return timestamp;
		}
		
		/// <summary>
		/// Does nothing when the id is unchanged or no logger exists, so MessageId stays as it was
		/// in either case; log files are renamed only when the template mentions %messageid% and
		/// the id was not set by the caller.
		/// </summary>
		private void UpdateMessageId(string messageId) {
			if (!messageId.Equals(this.MessageId) && this.GetLogger() != null) {
				this.MessageId = messageId;
				string logPath = this.FileLogger.H();
				logPath = logPath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string logFileName = this.GetLogFileName();
				logFileName = logFileName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (logPath.Contains("%messageid%") || logFileName.Contains("%messageid%")) {
					if (!this.MessageIdSet) {
						this.RenameLogFiles();
					}
				}
			}
		}
		
		/// <summary>
		/// After the logger recomputes its file path, every file in the old log directory is moved
		/// to the new base name plus the suffix ap takes from its first '.', replacing an existing
		/// target. The old directory is deleted when the directory itself changed.
		/// </summary>
		private void RenameLogFiles() {
			string oldDirectory = this.GetLogDirectory();
			string oldPath = this.GetLogFilePath();
			this.FileLogger.G();
			this.FileLogger.ae();
			if (!oldPath.Equals(this.GetLogFilePath())) {
				FileHelper newFile = new FileHelper(this.GetLogFilePath());
				string newName = newFile.D();
				FileHelper directory = new FileHelper(oldDirectory);
				FileHelper[] files = directory.WI();
				for (int i = 0; i < files.Length; i++) {
					string name = files[i].D();
					string extension = ByteConverter.ap(name, name.IndexOf('.'));
					FileHelper target = new FileHelper(this.GetLogDirectory(), newName + extension);
					if (!target.D().Equals(name)) {
						if (target.G()) {
							target.e();
						}
						CollectionUtil.w(files[i], target);
					}
				}
				if (!this.GetLogDirectory().Equals(oldDirectory)) {
					directory.e();
				}
			}
		}
		
		/// <summary>
		/// Renames the log files whenever the lowercased path or file name template contains
		/// %as4from%.
		/// </summary>
		private void CheckFromPartyLogName() {
			string logPath = this.FileLogger.H();
			logPath = logPath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string logFileName = this.GetLogFileName();
			logFileName = logFileName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (logPath.Contains("%as4from%") || logFileName.Contains("%as4from%")) {
				this.RenameLogFiles();
			}
		}
		
		/// <summary>
		/// Classifies one SignalMessage as an error signal, a pull request or a receipt signal, in
		/// that order of precedence, and records its id and timestamp in the matching fields.
		/// </summary>
		private void ParseSignalMessage(FeedParser parser, FeedNode signal, int signalIndex) {
			if (signal != null) {
				this.Log(2, "Found SignalMessage element.");
				string messageId = "";
				string timestamp = "";
				string refToMessageId = "";
				bool hasError = false;
				bool hasPullRequest = false;
				int receiptIndex = 0;
				LabeledValue receipt = null;
				for (int i = 0; i < signal.Z(); i++) {
					FeedNode child = signal.oD(i);
					if (child.r("MessageInfo")) {
						this.Log(2, "Found MessageInfo element.");
						messageId = this.GetElementText(child, "MessageId", true);
						timestamp = this.GetElementText(child, "Timestamp", true);
						refToMessageId = this.GetElementText(child, "RefToMessageId", false);
						this.Log(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
						if (!ByteConverter.wM(refToMessageId)) {
							this.Log(2, "\tRefToMessageId: " + refToMessageId);
						}
					}
					else if (child.r("Error")) {
						this.messageFlags |= 8;
						hasError = true;
						this.Log(2, "Found Error element.");
						// The reference ends up as the refToMessageInError attribute when present,
						// and otherwise as the signal's RefToMessageId; if Error comes before
						// MessageInfo, that id is still empty at this point.
						DeliveryError error = this.ParseError(child);
						error.SetReference(refToMessageId);
						string refInError = this.GetAttributeValue(child, "refToMessageInError", false);
						if (!ByteConverter.wM(refInError)) {
							error.SetReference(refInError);
						}
						this.ErrorList.Add(error);
						error.SetRetryable(false);
						this.Log(2, string.Concat(new string[] {
									"\t@errorCode: ",
									error.GetErrorCode(),
									", @severity: ",
									GetSeverityName(error.GetSeverity()),
									", Description: ",
									error.GetDescription()
								}));
					}
					else if (child.r("PullRequest")) {
						this.messageFlags |= 1;
						hasPullRequest = true;
						this.ParsePullRequest(parser, child);
					}
					else if (child.r("Receipt")) {
						receiptIndex++;
						this.messageFlags |= 4;
						receipt = this.CreateReceiptData(parser, child, signalIndex, receiptIndex);
					}
					else {
						this.Log(2, "Unknown element " + child.U());
					}
				}
				// A signal carrying both errors and a receipt is recorded as an error signal, and
				// the receipt then gets no RefToMessageId.
				if (hasError) {
					this.SignalMessageId = messageId;
					this.SignalTimestamp = timestamp;
				}
				else if (hasPullRequest) {
					this.PullMessageId = messageId;
					this.PullTimestamp = timestamp;
				}
				else {
					this.ReceiptMessageId = messageId;
					this.ReceiptTimestamp = timestamp;
					if (receipt != null) {
						receipt.SetText(refToMessageId);
					}
				}
			}
		}
		
		/// <summary>
		/// Clears only the user-message fields; signal fields, error list and receipts are left
		/// alone.
		/// </summary>
		private void ClearUserMessage() {
			this.MessageId = "";
			this.ReceivedMessageId = "";
			this.Timestamp = "";
			this.RefToMessageId = "";
			this.FromParty.Clear();
			this.ToParty.Clear();
			this.AgreementRef = "";
			this.AgreementRefType = "";
			this.AgreementRefPmode = "";
			this.ServiceName = "";
			this.ServiceType = "";
			this.Action = "";
			this.CollaborationConversationId = "";
			this.MessageProperties.Clear();
			this.PayloadParts.Clear();
		}
		
		/// <summary>
		/// Creates the directory when needed and writes the content as one file; failures are
		/// logged and rethrown as 1215.
		/// </summary>
		private void SaveAsyncFile(string fileName, string content) {
			if (!ByteConverter.wM(this.asyncReceiptInfoDir)) {
				FileHelper directory = new FileHelper(this.asyncReceiptInfoDir);
				if (!directory.NP()) {
					directory.WG();
				}
				FileHelper file = new FileHelper(directory.Ne(), fileName);
				EdiWriter writer = null;
				try {
					writer = new EdiWriter(file, false);
					writer.dgJ(ByteConverter.sg(content));
					writer.ddd();
					writer.ddm();
				}
				catch (System.IO.FileNotFoundException ex) {
					this.Log(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
					throw new EdiException(ex, 1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
				}
				catch (System.IO.IOException ex) {
					this.Log(0, "Error saving data to AsyncReceiptInfoDir.");
					throw new EdiException(ex, 1215, "Error saving data to AsyncReceiptInfoDir.");
				}
				finally {
					if (writer != null) {
						try {
							writer.ddm();
						}
						catch (System.IO.IOException) {
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Returns an empty string when the directory is not set, does not exist, or lacks the
		/// file; read failures become 1216.
		/// </summary>
		private string ReadAsyncFile(string fileName) {
			string result;
			if (ByteConverter.wM(this.asyncReceiptInfoDir)) {
				result = "";
			}
			else {
				FileHelper directory = new FileHelper(this.asyncReceiptInfoDir);
				if (!directory.NP()) {
					result = "";
				}
				else {
					FileHelper file = new FileHelper(directory.Ne(), fileName);
					if (!file.Wf()) {
						result = "";
					}
					else {
						ContentReader reader = null;
						try {
							reader = new ContentReader(file);
							byte[] buffer = new byte[4096];
							TextBuffer text = new TextBuffer();
							// Reads in 4096-byte chunks while the reader reports remaining data.
							while (reader.dmv() > 0) {
								int count = reader.dgC(buffer);
								if (count <= 0) {
									break;
								}
								text.w(buffer, count);
							}
							result = text.y();
						}
						catch (System.IO.FileNotFoundException ex) {
							this.Log(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
							throw new EdiException(ex, 1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
						}
						catch (System.IO.IOException ex) {
							this.Log(0, "Error reading data from AsyncReceiptInfoDir.");
							throw new EdiException(ex, 1216, "Error reading data from AsyncReceiptInfoDir.");
						}
						finally {
							if (reader != null) {
								try {
									reader.ddm();
								}
								catch (System.IO.IOException) {
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		private string LoadOriginalMessage(string messageId) {
			string message = this.ReadAsyncFile(messageId + ".msg");
			return message;
		}
		
		/// <summary>
		/// Removes the saved copy if it exists; a missing directory or file is ignored.
		/// </summary>
		private void DeleteOriginalMessage(string messageId) {
			string fileName = messageId + ".msg";
			if (!ByteConverter.wM(this.asyncReceiptInfoDir)) {
				FileHelper directory = new FileHelper(this.asyncReceiptInfoDir);
				if (!directory.NP()) {
					return;
				}
				FileHelper file = new FileHelper(directory.Ne(), fileName);
				if (!file.Wf()) {
					return;
				}
				file.e();
			}
		}
		
		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited; every entry whose
		/// IsRetryable is false is removed.
		/// </summary>
		protected internal void RemoveNonFatalErrors() {
			for (int i = this.ErrorList.Count - 1; i >= 0; i--) {
				if (!((DeliveryError)this.ErrorList[i]).IsRetryable()) {
					this.ErrorList.RemoveAt(i);
				}
			}
		}
		
		/// <summary>
		/// Saves a copy of an outgoing message under its UserMessage MessageId for ValidateReceipt;
		/// an envelope without a UserMessage is not saved.
		/// </summary>
		protected internal void SaveOriginalMessage(string soapMessage) {
			if (!ByteConverter.wM(this.GetAsyncReceiptInfoDir())) {
				FeedParser parser = new FeedParser(null, new object());
				parser.Ys(true);
				parser.dRT(soapMessage);
				string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
				if (parser.YO(userMessagePath)) {
					FeedNode userMessage = parser.YK(userMessagePath);
					string messageId = WsSecurityUtil.GetSingleDescendantValue(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					this.SaveAsyncFile(messageId + ".msg", soapMessage);
				}
			}
		}
		
		/// <summary>
		/// The file log receives the message only when the engine lists "log" as a target, while
		/// WriteLog receives every message within the level.
		/// </summary>
		protected internal void Log(int level, string message) {
			if (level <= this.GetLogLevel()) {
				if (this.GetLogger() != null && this.MessageEngine.IsLogTarget("log")) {
					this.FileLogger.ui(".log", "[" + GetLogLevelName(level) + "]" + message + "\r\n");
				}
				this.WriteLog(GetLogLevelName(level), "[" + this.componentName + "]" + message);
			}
		}
		
		protected internal string GetElementText(FeedNode parent, string name, bool required) {
			FeedNode element = this.GetChildElement(parent, name, required);
			string text = element != null ? element.vs() : "";
			return text;
		}
		
		/// <summary>
		/// A missing required element throws 1201 with a message naming it; an optional one yields
		/// null.
		/// </summary>
		protected internal FeedNode GetChildElement(FeedNode parent, string name, bool required) {
			FeedNode element = parent.oI(name);
			if (element == null && required) {
				throw new EdiException(1201, "The " + name + " element is REQUIRED.");
			}
			FeedNode result = element;
			return result;
		}
		
		/// <summary>
		/// Uses the first attribute whose dRC check matches the name; a missing required attribute
		/// throws 1201, and a missing optional one yields "".
		/// </summary>
		protected internal string GetAttributeValue(FeedNode element, string name, bool required) {
			ElementAttribute attribute = null;
			for (int i = 0; i < element.d.Count; i++) {
				if (!((ElementAttribute)element.d[i]).dRC(name)) {
					continue;
				}
				attribute = (ElementAttribute)element.d[i];
				break;
			}
			if (attribute == null && required) {
				throw new EdiException(1201, "The " + name + " attribute is REQUIRED.");
			}
			string value;
			if (attribute != null) {
				value = attribute.M();
			}
			else {
				value = "";
			}
			return value;
		}
		
		public static string GetLogLevelName(int level) {
			string name;
			switch (level) {
				case 2:
				{
					name = "DEBUG";
					break;
				}
				
				case 1:
				{
					name = "INFO";
					break;
				}
				
				case 0:
				{
					name = "ERROR";
					break;
				}
				
				default:
				{
					name = "";
					break;
				}
				
			}
			return name;
		}
		
		/// <summary>
		/// Any value other than "failure", including an empty one, is treated as a warning (0).
		/// </summary>
		public static int GetSeverityCode(string severity) {
			int code;
			if (EdiUtility.uT(severity, "warning")) {
				code = 0;
			}
			else if (EdiUtility.uT(severity, "failure")) {
				code = 1;
			}
			else {
				code = 0;
			}
			return code;
		}
		
		public static string GetSeverityName(int severity) {
			string name;
			switch (severity) {
				case 0:
				{
					name = "WARNING";
					break;
				}
				
				case 1:
				{
					name = "FAILURE";
					break;
				}
				
				default:
				{
					name = "";
					break;
				}
				
			}
			return name;
		}
		
		/// <summary>
		/// Reads up to CR or LF and drops the terminator; after a CR, one more character is read
		/// and discarded. End of input returns what was read so far.
		/// </summary>
		protected internal static string ReadLine(NativeStream input) {
			System.Text.StringBuilder line = new System.Text.StringBuilder();
			int current = input.dmz();
			while (current >= 0) {
				if (current == 13) {
					input.dmz();
					break;
				}
				if (current == 10) {
					break;
				}
				line.Append((char)current);
				current = input.dmz();
			}
			string result = line.ToString();
			return result;
		}
		
		/// <summary>
		/// No-op hook; subclasses override it to receive log output.
		/// </summary>
		public virtual void WriteLog(string level, string message) {
		}
		
		public void WriteLogBytes(string level, byte[] data) {
			if (this.writeLogFilesToEvent) {
				this.WriteLog(level, ByteConverter.sD(data));
			}
		}
		
		/// <summary>
		/// Hook before sending that refreshes the engine's encryption and fallback certificates
		/// from the current fields.
		/// </summary>
		public virtual void OnSendPrepare(string url, string headers, string contentType, string body) {
			this.MessageEngine.SetEncryptionCert(this.defaultSigningCertificate);
			this.MessageEngine.SetFallbackCert(this.rolloverCert);
		}
		
		public virtual void OnEncryptionPrepare(string url, string headers, string contentType, byte[] body) {
			this.MessageEngine.SetSignerCert(this.GetEncryptionCertificate());
		}
		
		public virtual void OnReceiveHeaders(string statusLine, string[] headers, string contentType, bool[] handled) {
		}
		
		public void SetEbmsPrefix(string value) {
			this.ebmsPrefix = value;
		}
		
		public string GetEbmsPrefix() {
			string value = this.ebmsPrefix;
			return value;
		}
		
		public void SetSoapPrefix(string value) {
			this.soapPrefix = value;
		}
		
		public string GetSoapPrefix() {
			string value = this.soapPrefix;
			return value;
		}
		
		public void SetLogFileTemplate(string value) {
			this.FileLogger.dBW(value);
		}
		
		public string GetLogDirectory() {
			string value = this.FileLogger.X();
			return value;
		}
		
		public string GetLogFilePath() {
			string value = this.FileLogger.D();
			return value;
		}
		
		/// <summary>
		/// Supplies the name part for marker and log file paths. "AS4From" uses the first From
		/// party id with ':' replaced by '_', or a random identifier when there is none.
		/// "MessageId" and "receiptMessageId" use that id without angle brackets, made safe and
		/// wrapped in braces. Returns false when no id is available.
		/// </summary>
		public virtual bool ResolveFileName(EscapingBuilder builder, string kind) {
			bool resolved;
			if (ByteConverter.av(kind, "AS4From")) {
				if (this.FromParty.GetCount() > 0) {
					string partyId = this.FromParty.GetName(0);
					partyId = partyId.Replace(":", "_");
					builder.dCh(partyId);
				}
				else {
					builder.dCh(WsSecurityUtil.GenerateIdentifier());
				}
				resolved = true;
			}
			else {
				string id = null;
				if (ByteConverter.av(kind, "MessageId")) {
					// Asking for the MessageId name assigns a generated MessageId when none is
					// set, so this lookup has a side effect on the message.
					if (ByteConverter.wM(this.MessageId)) {
						this.MessageId = this.GenerateMessageId();
					}
					id = this.MessageId;
				}
				if (ByteConverter.av(kind, "receiptMessageId")) {
					id = this.ReceiptMessageId;
				}
				if (!ByteConverter.wM(id)) {
					int start = 0;
					// Surrounding angle brackets are removed, so "<abc@x>" becomes "abc@x" before
					// ToSafeDirectoryName and the braces are applied.
					if (id.Length > 0 && id[0] == '<') {
						start++;
					}
					int end = id.Length;
					if (id[end - 1] == '>') {
						end--;
					}
					id = ByteConverter.Nd(id, start, end);
					builder.dCh("{" + TradingPartnerProfile.ToSafeDirectoryName(id) + "}");
					resolved = true;
				}
				else {
					resolved = false;
				}
			}
			return resolved;
		}
		
		public string GetAttachmentDir() {
			string value = this.attachmentDir;
			return value;
		}
		
		public void SetAttachmentDir(string value) {
			this.attachmentDir = value;
		}
		
		public string GetPullMessageId() {
			string value = this.PullMessageId;
			return value;
		}
		
		public bool IsCompressXmlPayloads() {
			bool value = this.compressXmlPayloads;
			return value;
		}
		
		public void SetCompressXmlPayloads(bool value) {
			this.compressXmlPayloads = value;
		}
		
		public string GetOwnerId() {
			string value = this.idRight;
			return value;
		}
		
		public override int GetLogLevel() {
			int value = this.logLevel;
			return value;
		}
		
		/// <summary>
		/// Rejects values outside 0 to 2 with 1223 and mirrors the level into the engine when it
		/// exists.
		/// </summary>
		public override void SetLogLevel(int value) {
			if (!(value >= 0 && value <= 2)) {
				throw new EdiException(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			this.logLevel = value;
			if (this.GetMessageEngine() != null) {
				this.MessageEngine.SetLogLevel(value);
			}
		}
		
		public void SetRequireEncryption(bool value) {
			this.requireEncryption = value;
		}
		
		public void SetRequireSignature(bool value) {
			this.requireSignature = value;
		}
		
		public void SetFileStoreName(string value) {
			this.fileStoreName = value;
		}
		
		public string GetFileStoreName() {
			string value = this.fileStoreName;
			return value;
		}
		
		public void SetRetryCount(int value) {
			this.retryCount = value;
		}
		
		public int GetRetryCount() {
			int value = this.retryCount;
			return value;
		}
		
		public void SetMessageDirectory(string value) {
			this.messageDirectory = value;
		}
		
		public string GetMessageDirectory() {
			string value = this.messageDirectory;
			return value;
		}
		
		public bool IsUseNonce() {
			bool value = this.useNonce;
			return value;
		}
		
		public void SetUseNonce(bool value) {
			this.useNonce = value;
		}
	}
}
