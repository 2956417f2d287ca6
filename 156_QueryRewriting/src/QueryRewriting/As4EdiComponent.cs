/*
 * Builds and parses ebMS 3.0 (AS4) Messaging headers for one message exchange. Outgoing headers
 * come from BuildMessaging and BuildUserMessage, which write UserMessage, Receipt, PullRequest and
 * Error elements into a new SoapSecurityMessage. Incoming messages go through three stages tracked
 * in parseStage. SendSoapMessage reads the message into the shared ebmsSession and parses the
 * Messaging header (stage 1). ParseMessage runs security processing and ProcessPayloadParts (stage
 * 2), which saves payloads and then calls CreateReceipt (stage 3). Settings live in fields, are
 * often mirrored into ebmsSession, and can be read or written by name through GetPropertyByName;
 * problems are queued in errors as ebMS error entries by AddProcessingError.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace QueryRewriting {
	/// <summary>
	/// Abstract base holding both sending and receiving state for a single exchange. Derived
	/// classes get log lines through the WriteGroupPair hook and may override ProcessPayloadParts,
	/// ResetPendingState and BuildReceipt.
	/// </summary>
	internal abstract class As4EdiComponent : IProviderConnection, IKeyedReader, IGroupWriter {
		/// <summary>
		/// Built by the RolloverCertSubject setting from the rolloverCertStore, password and type
		/// in force at that moment. It is passed to SetSigningCertificate on both the outgoing
		/// message and ebmsSession.
		/// </summary>
		private Certificate rolloverCert;
		/// <summary>
		/// Built by the RolloverSigningCertSubject setting from the rolloverSigningCert store
		/// fields. BuildMessaging passes it to SetSecondSigningCertificate.
		/// </summary>
		private Certificate rolloverSigningCert;
		private string componentName = "";
		/// <summary>
		/// Directory that ParseSignalOrUserMessage uses to save each UserMessage as
		/// "&lt;MessageId&gt;.msg". ValidateReceipt reloads that file when it has no original
		/// message of its own. When this is empty, nothing is saved or loaded.
		/// </summary>
		private string asyncReceiptInfoDir = "";
		/// <summary>
		/// Exposed through GetTempDirectory and SetTempDirectory. When it is set,
		/// ProcessPayloadParts writes each received payload without its own output stream to a file
		/// here instead of to memory.
		/// </summary>
		private string attachedFilesDir = "";
		/// <summary>
		/// Only 0 or 1 is accepted, as checked by SetCompressionType. With 1, BuildUserMessage adds
		/// a CompressionType property of application/gzip and gzips the part content.
		/// </summary>
		private int compressionType = 0;
		/// <summary>
		/// When false and compression is on, parts whose MIME type passes MimePart3.IU are sent
		/// uncompressed. It is read and written through Get/SetCloseStreamAfterProcessing and the
		/// CompressXmlPayloads setting.
		/// </summary>
		private bool compressXmlPayloads = true;
		private string encryptionAlgorithm = "AES128GCM";
		private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
		private string keyAgreementMethod = "";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string keyDerivationDigest = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string rsaHashAlgorithm = "SHA256";
		private string referenceHashAlgorithm = "SHA256";
		private string mgf1HashAlgorithm = "SHA256";
		private string oaepParams = "";
		/// <summary>
		/// When true, ParseMessage requires a log directory and checks message id marker files
		/// there, and ProcessPayloadParts creates those files afterwards.
		/// </summary>
		private bool detectDuplicates = false;
		/// <summary>
		/// Set by ParseMessage when CheckMessageIdFile finds an existing marker file for any
		/// received id. Parsing goes on; the flag is the only record of the duplicate.
		/// </summary>
		private bool duplicateDetected = false;
		/// <summary>
		/// Appended after "@" by NewMessageId and NewContentId, so every generated id ends in "@"
		/// plus this domain.
		/// </summary>
		private string idDomain = "nsoftware";
		private string soapPrefix = "soapenv";
		/// <summary>
		/// Prefix for every ebMS element this class writes. ParseMessagingHeader replaces it with
		/// the prefix found on the incoming Messaging element, or "eb3" when there is none.
		/// </summary>
		private string ebmsPrefix = "eb3";
		/// <summary>
		/// When true, BuildMessaging passes ebmsPrefix to SetSignatureNamespace on the outgoing
		/// message.
		/// </summary>
		private bool includeEbPrefixList = true;
		/// <summary>
		/// Compared against 1 and 2 in SendSoapMessage to decide whether a read failure is fatal. A
		/// value of 2 also makes ProcessPayloadParts skip receipt creation.
		/// </summary>
		protected internal int messageType = 0;
		protected internal int profile = 0;
		/// <summary>
		/// The current UserMessage id, whether generated for sending or taken from a received
		/// MessageInfo. TryReadKeyed and the log file renaming depend on it.
		/// </summary>
		protected internal string messageId = "";
		protected internal string parsedMessageId = "";
		protected internal string timestamp = "";
		protected internal string refToMessageId = "";
		/// <summary>
		/// True after SetMessageId, false after an id is parsed. When it is false, BuildUserMessage
		/// generates a fresh id and UpdateMessageId may rename log files.
		/// </summary>
		protected internal bool messageIdGenerated = false;
		protected internal string sentTimestamp = "";
		/// <summary>
		/// Id of the PullRequest signal, either generated by BuildMessaging or taken from a
		/// received SignalMessage.
		/// </summary>
		protected internal string pullMessageId = "";
		protected internal string pullTimestamp = "";
		protected internal string pullRefToMessageId = "";
		/// <summary>
		/// This field and the four after it hold PullRequest values (read through the GetPull*
		/// accessors). They are written into the PullRequest element and filled by
		/// ParsePullRequest.
		/// </summary>
		protected internal string conversationId = "";
		protected internal string agreementRef = "";
		protected internal string serviceName = "";
		protected internal string serviceType = "";
		protected internal string action = "";
		protected internal string receiptMessageId = "";
		protected internal string receiptTimestamp = "";
		protected internal string errorMessageId = "";
		protected internal string errorTimestamp = "";
		protected internal string originalSoapMessage = "";
		protected internal string originalMessageId = "";
		protected internal PartyDetails fromParty = new PartyDetails(true);
		protected internal PartyDetails toParty = new PartyDetails(false);
		/// <summary>
		/// The *Value fields hold the UserMessage CollaborationInfo values, which are separate from
		/// the pull fields above.
		/// </summary>
		protected internal string agreementRefValue = "";
		protected internal string agreementRefType = "";
		protected internal string agreementRefPmode = "";
		protected internal string serviceValue = "";
		protected internal string serviceTypeValue = "";
		protected internal string actionValue = "";
		protected internal string conversationIdValue = "";
		/// <summary>
		/// Message partition channel. BuildUserMessage and the PullRequest write it as the mpc
		/// attribute. A received UserMessage with a different mpc overwrites it after logging the
		/// mismatch.
		/// </summary>
		protected internal string mpc = "";
		/// <summary>
		/// Forwarded to SetSignatureAlgorithmFlag on the outgoing message by BuildMessaging.
		/// </summary>
		protected internal bool encryptMessaging = false;
		protected internal ObjectList2 messageProperties = new ObjectList2();
		protected internal ObjectList2 payloads = new ObjectList2();
		/// <summary>
		/// Queue of ErrorInfo entries. AddProcessingError adds entries for local failures and
		/// ParseSignalMessage adds entries for received Error elements. BuildMessaging writes them
		/// as an Error signal, and ThrowReceiveErrors turns them into an exception.
		/// </summary>
		protected internal ObjectList2 errors = new ObjectList2();
		/// <summary>
		/// The receipt this side produces, replaced by BuildReceiptMessage. Its F() result decides
		/// whether ProcessPayloadParts skips creating another one.
		/// </summary>
		protected internal ReceiptInfo receipt = new ReceiptInfo();
		/// <summary>
		/// The last receipt read from an incoming SignalMessage. BuildReceipt replaces it for every
		/// Receipt element it meets.
		/// </summary>
		protected internal ReceiptInfo receiptInfo = new ReceiptInfo();
		/// <summary>
		/// Set elsewhere when inputStream was opened for this exchange. While it is true,
		/// SendSoapMessage (on failure) and ParseMessage (always) close the stream and clear both
		/// fields.
		/// </summary>
		protected internal bool inputStreamOpen = false;
		private Certificate signingCert = null;
		private string signatureAlgorithm = "SHA256";
		private string signatureHash = "";
		private Certificate encryptionCert = null;
		private string keyValue = "";
		private Certificate encryptionCertAlt = null;
		private ObjectList2 encryptionCerts = new ObjectList2();
		private string recipientKey = "";
		private bool hasUserMessage = false;
		private bool closeStreamAfterProcessing = true;
		private string logOptions = "all";
		protected internal MessageLogger logWriter = null;
		private int logLevel = 1;
		protected internal CmsContent inputStream = null;
		private byte[] inputBytes = CryptoSettings.a;
		protected internal ObjectList2 attributesStore = new ObjectList2();
		protected internal bool bufferRequest = true;
		protected internal bool useStatusCodeOnly = false;
		protected internal bool warnOnReceiptFailure = false;
		protected internal string tempPath = "";
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private string password = "";
		private int passwordType = 0;
		private string userName = "";
		private bool useNonce = true;
		private string filenameProperty = "";
		/// <summary>
		/// Bit set of the received signal kinds, ORed in while parsing: 1 PullRequest, 2
		/// UserMessage, 4 Receipt, 8 Error. Only ResetAllState clears it.
		/// </summary>
		private int receivedMessageTypes = 0;
		private bool attachXmlFiles = true;
		private bool allowWarnings = false;
		/// <summary>
		/// 0 after reset, 1 after the header is parsed, 2 once ParseMessage passes the policy
		/// checks, 3 once a receipt exists. ParseMessage and CreateReceipt each refuse to repeat
		/// their stage.
		/// </summary>
		protected internal int parseStage = 0;
		/// <summary>
		/// Shared session used to read incoming messages and to hold mirrored settings.
		/// BuildMessaging builds a separate SoapSecurityMessage for each outgoing message.
		/// </summary>
		protected internal SoapSecurityMessage ebmsSession = null;
		/// <summary>
		/// Holds a 1201 header failure raised before security processing. ParseMessage re-parses
		/// the header after ProcessSecurityBody and clears this only when that second parse
		/// succeeds.
		/// </summary>
		protected internal PgpException pendingException = null;
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool transformReceipt = true;
		private bool normalizeIssuerSubject = true;
		private bool forceSigningCert = true;
		private bool quoteFilename = true;
		/// <summary>
		/// Node names handed to the outgoing message in BuildMessaging. ParseMessage refills them
		/// from the session after security processing.
		/// </summary>
		private ObjectList2 wsseHeaderPayloadNodes = new ObjectList2();
		private int contentTransferEncoding = 4;
		/// <summary>
		/// Filled by the SignerCACert setting: a value starting with "+" is added, and any other
		/// value replaces the list. It is given to ebmsSession.m before security processing.
		/// </summary>
		private ObjectList2 signerCaCerts = new ObjectList2();
		private bool verifySignerCertChain = false;
		private int ttl = 0;
		private bool signTtl = false;
		private bool enableSendingSoap = false;
		private bool writeLogFilesToEvent = false;
		private bool enableTokenReferenceTokenType = false;
		private bool useTransformedXmlAttachment = true;
		/// <summary>
		/// Collects "DebugSymmetricKey=..." entries, which SendSoapMessage forwards one by one to
		/// ebmsSession.dji. Entries pile up until ResetAllState clears them.
		/// </summary>
		private ObjectList2 debugSettings = new ObjectList2();
		private bool includeX509Certificate = false;
		private string rolloverCertStore = "";
		private string rolloverCertStorePassword = "";
		private int rolloverCertStoreType = 0;
		private string rolloverSigningCertStore = "";
		private string rolloverSigningCertStorePassword = "";
		private int rolloverSigningCertStoreType = 0;
		/// <summary>
		/// When true and the received message has signature references, BuildReceiptMessage writes
		/// NonRepudiationInformation instead of copying the UserMessage.
		/// </summary>
		private bool useNonRepudiation = true;

		/// <summary>
		/// The logger is created before the session so that the session can share it. Prefixes and
		/// enableSendingSoap are set again here, after the field initialisers.
		/// </summary>
		public As4EdiComponent(string name, object owner, object syncRoot) : base(owner, syncRoot) {
			this.componentName = name;
			this.logWriter = new MessageLogger(this);
			this.ebmsSession = new SoapSecurityMessage(this, syncRoot);
			this.ebmsSession.SetMessageLogger(this.logWriter);
			this.Rf("1.1");
			this.Rt("IPWorks EDI " + name + " Component - www.nsoftware.com");
			this.profile = 0;
			this.ebmsPrefix = "eb3";
			this.soapPrefix = "soapenv";
			enableSendingSoap = false;
		}

		/// <summary>
		/// Runs ReleaseResources(true) and then suppresses finalization, in the usual dispose
		/// pattern.
		/// </summary>
		public void Send() {
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only acts when disposing and a session exists. Overrides that release more should still
		/// reach this base call so the session is handled.
		/// </summary>
		protected virtual void ReleaseResources(bool disposing) {
			if (disposing && this.ebmsSession != null) {
				this.ebmsSession.W();
			}
		}

		public bool IncludeX509Certificate() {
			return this.includeX509Certificate;
		}

		public void SetIncludeX509Certificate(bool value) {
			this.includeX509Certificate = value;
		}

		/// <summary>
		/// Stored here and also pushed into ebmsSession. BuildMessaging later passes
		/// GetRecipientKey to each outgoing message.
		/// </summary>
		public void SetRecipientKey(string value) {
			this.recipientKey = value;
			this.ebmsSession.p(value);
		}

		public string GetRecipientKey() {
			return this.recipientKey;
		}

		/// <summary>
		/// Stored in keyValue and pushed into ebmsSession. The Key setting reads it back through
		/// SendReceipt, and BuildMessaging passes it to message.W.
		/// </summary>
		public void SetKey(string value) {
			this.keyValue = value;
			this.ebmsSession.W(value);
		}

		public string SendReceipt() {
			return this.keyValue;
		}

		public int SendResponse() {
			return this.contentTransferEncoding;
		}

		public void SetContentTransferEncoding(int value) {
			this.contentTransferEncoding = value;
		}

		public string GetPullRefToMessageId() {
			return this.pullRefToMessageId;
		}

		public void SetPullRefToMessageId(string value) {
			this.pullRefToMessageId = value;
		}

		public string GetPullConversationId() {
			return this.conversationId;
		}

		public void SetPullConversationId(string value) {
			this.conversationId = value;
		}

		public string GetPullAgreementRef() {
			return this.agreementRef;
		}

		public void SetPullAgreementRef(string value) {
			this.agreementRef = value;
		}

		public string GetPullService() {
			return this.serviceName;
		}

		public void SetPullService(string value) {
			this.serviceName = value;
		}

		public string SendAcknowledgement() {
			return this.serviceType;
		}

		public void SetPullServiceType(string value) {
			this.serviceType = value;
		}

		public string GetResponseStream() {
			return this.action;
		}

		public void ParseHeaders(string value) {
			this.action = value;
		}

		public int GetWsseHeaderPayloadNodeCount() {
			return this.wsseHeaderPayloadNodes.Count;
		}

		public void SetWsseHeaderPayloadNodeCount(int count) {
			this.wsseHeaderPayloadNodes.N(count);
		}

		/// <summary>
		/// Indexes outside 0..Count-1 return "" instead of throwing. For example, with two nodes,
		/// index 2 gives "".
		/// </summary>
		public string GetWsseHeaderPayloadNode(int index) {
			if (index < 0 || index >= this.wsseHeaderPayloadNodes.Count) {
				return "";
			}
			return (string)this.wsseHeaderPayloadNodes[index];
		}

		/// <summary>
		/// Writes outside the current range are silently dropped. Set WsseHeaderPayloadNodesCount
		/// first, then the nodes.
		/// </summary>
		public void SetWsseHeaderPayloadNode(int index, string value) {
			if (index >= 0 && index < this.wsseHeaderPayloadNodes.Count) {
				this.wsseHeaderPayloadNodes.I(value, index);
			}
		}

		public void SetQuoteFilename(bool value) {
			this.quoteFilename = value;
		}

		public bool GetQuoteFilename() {
			return this.quoteFilename;
		}

		public bool GetNormalizeIssuerSubject() {
			return this.normalizeIssuerSubject;
		}

		public void SetNormalizeIssuerSubject(bool value) {
			this.normalizeIssuerSubject = value;
		}

		public bool GetTransformReceipt() {
			return this.transformReceipt;
		}

		public void SetTransformReceipt(bool value) {
			this.transformReceipt = value;
		}

		public bool GetBuildInclusiveNamespaces() {
			return this.buildInclusiveNamespaces;
		}

		public void SetBuildInclusiveNamespaces(bool value) {
			this.buildInclusiveNamespaces = value;
		}

		public int GetSigningTokenFormat() {
			return this.signingTokenFormat;
		}

		public void SetSigningTokenFormat(int value) {
			this.signingTokenFormat = value;
		}

		public int GetEncryptionTokenFormat() {
			return this.encryptionTokenFormat;
		}

		public void SetEncryptionTokenFormat(int value) {
			this.encryptionTokenFormat = value;
		}

		public string GetLogOptions() {
			return this.logOptions;
		}

		/// <summary>
		/// The session copy is refreshed immediately. The LogOptions setting lowercases the value
		/// with the invariant culture before calling this.
		/// </summary>
		public void SetLogOptions(string value) {
			this.logOptions = value;
			if (this.GetEbmsSession() != null) {
				this.ebmsSession.SetLogFilter(value);
			}
		}

		public string GetLogFileNameFormat() {
			return this.logWriter.N();
		}

		public void SetAsyncReceiptInfoDir(string value) {
			this.asyncReceiptInfoDir = value;
		}

		public string GetAsyncReceiptDirectoryValue() {
			return this.asyncReceiptInfoDir;
		}

		public void SetMessagePartitionChannel(string value) {
			this.mpc = value;
		}

		public string GetMessagePartitionChannel() {
			return this.mpc;
		}

		public int GetCompressionType() {
			return this.compressionType;
		}

		/// <summary>
		/// Values other than 0 and 1 are rejected with 1220 before anything is stored, so a failed
		/// call keeps the previous type.
		/// </summary>
		public void SetCompressionType(int value) {
			if (value != 0 && value != 1) {
				throw new PgpException(1220, "Invalid compression type: " + value);
			}
			this.compressionType = value;
		}

		public string GetEncryptionAlgorithm() {
			return this.encryptionAlgorithm;
		}

		public void SetEncryptionAlgorithm(string value) {
			this.encryptionAlgorithm = value;
		}

		public void SetRsaHashAlgorithmValue(string value) {
			this.rsaHashAlgorithm = value;
		}

		public string GetRsaHashAlgorithm() {
			return this.rsaHashAlgorithm;
		}

		public string GetMgf1HashAlgorithm() {
			return this.mgf1HashAlgorithm;
		}

		public void SetMgf1HashAlgorithm(string value) {
			this.mgf1HashAlgorithm = value;
		}

		public void SetOaepParams(string value) {
			this.oaepParams = value;
		}

		public string GetOaepParams() {
			return this.oaepParams;
		}

		public ObjectList2 GetEncryptionCerts() {
			return this.encryptionCerts;
		}

		public Certificate GetSigningCert() {
			return this.signingCert;
		}

		public void SetSigningCert(Certificate value) {
			this.signingCert = value;
		}

		public string GetOriginalSoapMessage() {
			return this.originalSoapMessage;
		}

		/// <summary>
		/// Parses the stored message. When the UserMessage MessageId path is present,
		/// originalMessageId is set from it; otherwise the previous originalMessageId is left as it
		/// was. ValidateReceipt needs both values.
		/// </summary>
		public void SetOriginalSoapMessage(string value) {
			this.originalSoapMessage = value;
			DavXmlReader reader = new DavXmlReader(null, ((CryptoSettings)this).W());
			reader.qm(true);
			reader.due(this.originalSoapMessage);
			if (reader.qh("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId")) {
				reader.qR("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
				this.SetOriginalMessageId(reader.nW());
			}
		}

		public string GetOriginalMessageId() {
			return this.originalMessageId;
		}

		public void SetOriginalMessageId(string value) {
			this.originalMessageId = value;
		}

		public int GetMessageType() {
			return this.messageType;
		}

		public void SetMessageType(int value) {
			this.messageType = value;
		}

		public PartyDetails GetFromParty() {
			return this.fromParty;
		}

		public void SetFromParty(PartyDetails value) {
			this.fromParty = value;
		}

		public PartyDetails GetToParty() {
			return this.toParty;
		}

		public void SetToParty(PartyDetails value) {
			this.toParty = value;
		}

		public Certificate GetEncryptionCert() {
			return this.encryptionCert;
		}

		public void SetEncryptionCert(Certificate value) {
			this.encryptionCert = value;
		}

		public string GetConversationId() {
			return this.conversationIdValue;
		}

		public void SetConversationId(string value) {
			this.conversationIdValue = value;
		}

		/// <summary>
		/// Each non-zero profile applies a fixed group of settings through the normal setters, so
		/// later setter calls can override them. Nothing is undone when switching: choosing 0 after
		/// 2 only changes the profile number and leaves the encryption and signature requirements
		/// on.
		/// </summary>
		public void SetProfile(int value) {
			if (value == 0) {
				this.profile = value;
			} else if (value == 1) {
				this.profile = value;
				ApplyCommonProfileDefaults();
			} else if (value == 4 || value == 5) {
				this.profile = value;
				ApplyEdDsaProfileDefaults();
			} else if (value == 2) {
				this.profile = value;
				// Profile 2 requires both signing and encryption. SetRsaHashAlgorithm sets the
				// signature algorithm through the session, while SetRsaHashAlgorithmValue sets the
				// separate rsaHashAlgorithm field used for OAEP.
				SetCompressionType(1);
				this.SetAttachXmlFiles(true);
				SetEncryptionAlgorithm("AES128GCM");
				this.SetRequireEncryption(true);
				this.SetRequireSignature(true);
				SetRsaHashAlgorithm("SHA256");
				this.SetRsaHashAlgorithmValue("SHA256");
				SetReferenceHashAlgorithm("SHA256");
				this.SetMgf1HashAlgorithm("SHA256");
				this.SetEncryptionTokenFormat(1);
				this.SetSigningTokenFormat(1);
			} else if (value == 3) {
				// Profile 3 uses elliptic-curve signing (token format 3) and ECDH-ES key agreement
				// with AES-128 key wrap and ConcatKDF over SHA-256. BuildMessaging checks its
				// certificates through CheckProfileRequirements.
				this.profile = value;
				this.SetCompressionType(1);
				this.SetAttachXmlFiles(true);
				this.SetRequireEncryption(true);
				this.SetEncryptionAlgorithm("AES128GCM");
				this.SetRequireSignature(true);
				SetRsaHashAlgorithm("ECDSA-SHA256");
				this.SetEncryptionTokenFormat(0);
				this.SetSigningTokenFormat(3);
				this.SetForceSigningCert(true);
				SetKeyEncryptionAlgorithm("http://www.w3.org/2001/04/xmlenc#kw-aes128");
				this.SetKeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
				SetKeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
				SetKeyDerivationDigest("http://www.w3.org/2001/04/xmlenc#sha256");
			} else {
				throw new PgpException(1219, "Invalid profile value: " + value);
			}
		}

		/// <summary>
		/// Shared by profile 1 and turns on duplicate detection. Because detectDuplicates is then
		/// true, ParseMessage will demand a log directory.
		/// </summary>
		private void ApplyCommonProfileDefaults() {
			this.SetCompressionType(1);
			this.SetAttachXmlFiles(true);
			this.SetEncryptionAlgorithm("AES128GCM");
			this.detectDuplicates = true;
			this.SetRsaHashAlgorithm("SHA256");
			this.SetRsaHashAlgorithmValue("SHA256");
			this.SetReferenceHashAlgorithm("SHA256");
			this.SetMgf1HashAlgorithm("SHA256");
		}

		/// <summary>
		/// Used by profiles 4 and 5: Ed25519 signing, X25519 key agreement with HKDF and AES-128
		/// key wrap, and duplicate detection. The signature hash is set before the signature
		/// algorithm.
		/// </summary>
		private void ApplyEdDsaProfileDefaults() {
			this.SetCompressionType(1);
			this.SetAttachXmlFiles(true);
			this.detectDuplicates = true;
			this.SetReferenceHashAlgorithm("SHA256");
			this.IJ(15360);
			this.SetSignatureHash("SHA256");
			SetRsaHashAlgorithm("EDDSA-ED25519");
			this.SetEncryptionAlgorithm("AES128GCM");
			this.SetKeyAgreementMethod("X25519");
			this.SetKeyDerivationMethod("HKDF");
			this.SetKeyEncryptionAlgorithm("KW-AES128");
		}

		public int GetProfile() {
			return this.profile;
		}

		public ObjectList2 GetPayloads() {
			return this.payloads;
		}

		public ObjectList2 GetErrors() {
			return this.errors;
		}

		public string GetInputMessageId() {
			return this.messageId;
		}

		/// <summary>
		/// Marks the id as caller-supplied so that BuildUserMessage sends it as is instead of
		/// generating a new one.
		/// </summary>
		public void SetMessageId(string value) {
			this.messageId = value;
			this.messageIdGenerated = true;
		}

		public string GetPullReference() {
			return this.refToMessageId;
		}

		public void SetPullReference(string value) {
			this.refToMessageId = value;
		}

		public ObjectList2 GetMessageProperties() {
			return this.messageProperties;
		}

		public ReceiptInfo GetReceiptInfo() {
			return this.receiptInfo;
		}

		public ReceiptInfo GetReceipt() {
			return this.receipt;
		}

		public void SetReceipt(ReceiptInfo value) {
			this.receipt = value;
		}

		public string GetService() {
			return this.serviceValue;
		}

		public void SetService(string value) {
			this.serviceValue = value;
		}

		public string GetServiceType() {
			return this.serviceTypeValue;
		}

		public void SetServiceType(string value) {
			this.serviceTypeValue = value;
		}

		public string GetAction() {
			return this.actionValue;
		}

		public void SetAction(string value) {
			this.actionValue = value;
		}

		public string GetAgreementRef() {
			return this.agreementRefValue;
		}

		public void SetAgreementRef(string value) {
			this.agreementRefValue = value;
		}

		public string GetAgreementRefPmode() {
			return this.agreementRefPmode;
		}

		public void SetAgreementRefPmode(string value) {
			this.agreementRefPmode = value;
		}

		public string GetAgreementRefType() {
			return this.agreementRefType;
		}

		public void SetAgreementRefType(string value) {
			this.agreementRefType = value;
		}

		public string GetSignatureAlgorithm() {
			return this.signatureAlgorithm;
		}

		/// <summary>
		/// The session normalises the input and Xv() reads the result back. URI inputs are stored
		/// as the session reports them. Other inputs go through processor.t, and a result starting
		/// with "RSA-" is passed through StringHelper2.Gb(value, 4). BuildMessaging later hands the
		/// stored value to SetSignatureAlgorithm.
		/// </summary>
		public void SetRsaHashAlgorithm(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetSignatureAlgorithm(algorithm);
			string value = this.ebmsSession.Xv();
			if (!isUri) {
				TextBuilder2 buffer = new TextBuilder2();
				CipherProcessorBase processor = new CipherProcessorBase(null, new object());
				processor.t(value, buffer);
				value = buffer.b();
				if (value.StartsWith("RSA-", StringComparison.Ordinal)) {
					value = StringHelper2.Gb(value, 4);
				}
			}
			this.signatureAlgorithm = value;
		}

		public string GetSignatureHash() {
			return this.signatureHash;
		}

		/// <summary>
		/// Works like SetRsaHashAlgorithm: the session gets the raw value, and the stored
		/// signatureHash is either the session's URI or, for non-URI input, the form processor.R
		/// builds from it. BuildMessaging passes it to SetDigestSignatureMethod.
		/// </summary>
		public void SetSignatureHash(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetDigestSignatureMethod(algorithm);
			if (!isUri) {
				CipherProcessorBase processor = new CipherProcessorBase();
				TextBuilder2 buffer = new TextBuilder2();
				processor.R(this.ebmsSession.Xu(), buffer);
				this.signatureHash = buffer.b();
			} else {
				this.signatureHash = this.ebmsSession.Xu();
			}
		}

		public void SetEncryptionCertAlt(Certificate value) {
			this.encryptionCertAlt = value;
		}

		public Certificate GetEncryptionCertAlt() {
			return this.encryptionCertAlt;
		}

		public byte[] GetPayloadBytes() {
			return this.inputBytes;
		}

		/// <summary>
		/// Clears any previous stream first. A null array is replaced by CryptoSettings.a, and only
		/// non-empty data is wrapped in a new CmsContentInfo; a zero-length array leaves
		/// inputStream null. SendSoapMessage hands this stream to the session.
		/// </summary>
		public void SetInputStream(byte[] data) {
			this.inputStream = null;
			if (data == null) {
				data = CryptoSettings.a;
			}
			if (data.Length > 0) {
				this.inputStream = new CmsContentInfo(data);
			}
		}

		public string GetPropertyValue() {
			return HeaderParser.k(this.attributesStore);
		}

		public void SetPropertyValue(string value) {
			HeaderParser.p(this.attributesStore, value);
		}

		public int GetReceivedMessageTypes() {
			return this.receivedMessageTypes;
		}

		public bool GetAttachXmlFiles() {
			return this.attachXmlFiles;
		}

		public void SetAttachXmlFiles(bool value) {
			this.attachXmlFiles = value;
		}

		public bool GetAllowWarnings() {
			return this.allowWarnings;
		}

		public void SetAllowWarnings(bool value) {
			this.allowWarnings = value;
		}

		public bool GetForceSigningCert() {
			return this.forceSigningCert;
		}

		public void SetForceSigningCert(bool value) {
			this.forceSigningCert = value;
		}

		public string GetReferenceHashAlgorithm() {
			return this.referenceHashAlgorithm;
		}

		public void SetReferenceHashAlgorithm(string value) {
			this.referenceHashAlgorithm = value;
		}

		public string GetKeyEncryptionAlgorithm() {
			return this.keyEncryptionAlgorithm;
		}

		/// <summary>
		/// The getter returns the same style the caller used. A URI input is stored as the
		/// session's URI form, and a short input such as "KW-AES128" is stored as
		/// KeyEncryptionShortName of that URI. The session always receives the raw input.
		/// </summary>
		public void SetKeyEncryptionAlgorithm(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetKeyEncryptionAlgorithm(algorithm);
			if (!isUri) {
				this.keyEncryptionAlgorithm = SoapSecurityMessage.KeyEncryptionShortName(this.ebmsSession.sR());
			} else {
				this.keyEncryptionAlgorithm = this.ebmsSession.sR();
			}
		}

		public string GetKeyAgreementMethod() {
			return this.keyAgreementMethod;
		}

		/// <summary>
		/// Same URI-or-short-name rule as SetKeyEncryptionAlgorithm. The short form comes from
		/// KeyAgreementShortName of what the session resolved.
		/// </summary>
		public void SetKeyAgreementMethod(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetKeyAgreementAlgorithm(algorithm);
			if (!isUri) {
				this.keyAgreementMethod = SoapSecurityMessage.KeyAgreementShortName(this.ebmsSession.sp());
			} else {
				this.keyAgreementMethod = this.ebmsSession.sp();
			}
		}

		public string GetKeyDerivationMethod() {
			return this.keyDerivationMethod;
		}

		/// <summary>
		/// Same rule as the other key settings; non-URI input is stored as KeyDerivationShortName
		/// of the session's value.
		/// </summary>
		public void SetKeyDerivationMethod(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetKeyDerivationMethod(algorithm);
			if (!isUri) {
				this.keyDerivationMethod = SoapSecurityMessage.KeyDerivationShortName(this.ebmsSession.sq());
			} else {
				this.keyDerivationMethod = this.ebmsSession.sq();
			}
		}

		public string GetKeyDerivationDigest() {
			return this.keyDerivationDigest;
		}

		/// <summary>
		/// Unlike the other key setters, non-URI input is stored exactly as given, and only URI
		/// input is replaced by the session's value.
		/// </summary>
		public void SetKeyDerivationDigest(string algorithm) {
			bool isUri = algorithm.StartsWith("http://", StringComparison.Ordinal);
			this.ebmsSession.SetKeyDerivationAlgorithm(algorithm);
			if (!isUri) {
				this.keyDerivationDigest = algorithm;
			} else {
				this.keyDerivationDigest = this.ebmsSession.sD();
			}
		}

		public MessageLogger GetLogWriter() {
			return this.logWriter;
		}

		public SoapSecurityMessage GetEbmsSession() {
			return this.ebmsSession;
		}

		public override void ResetState() {
			this.ResetAllState();
		}

		/// <summary>
		/// Guarded by parseStage, so a receipt is built at most once per parsed message. The stage
		/// moves to 3 only after BuildReceiptMessage returns, so a failed build can be retried.
		/// </summary>
		public void CreateReceipt(string refMessageId, string soapMessage, string securityPath) {
			if (this.parseStage >= 3) {
				this.Log(2, "The receipt is already created and will not be re-created.");
			} else {
				this.Log(1, "Creating receipt.");
				this.BuildReceiptMessage(refMessageId, soapMessage, securityPath);
				this.parseStage = 3;
				this.Log(1, "Finished creating receipt.");
			}
		}

		/// <summary>
		/// Checks an incoming receipt against the original outgoing message. The original is either
		/// set earlier or loaded from asyncReceiptInfoDir. Mismatches queue an EBMS:0302
		/// InvalidReceipt entry (code 1214) and throw. On success the saved original file is
		/// deleted.
		/// </summary>
		protected internal void ValidateReceipt(ReceiptInfo receivedReceipt) {
			// A receipt whose content (U()) passes Ha is not checked at all, and the saved
			// original is kept.
			if (StringHelper2.Ha(receivedReceipt.U())) {
				return;
			}
			// The receipt's reference id (c()) is required because every later step matches on it.
			if (StringHelper2.Ha(receivedReceipt.c())) {
				this.AddProcessingError(1214);
				throw new PgpException(1214, "RefToMessageId of the receipt is empty.");
			}
			// When the original id or text is missing, the text is reloaded from "<refId>.msg" in
			// asyncReceiptInfoDir, and the id is read from that text's UserMessage MessageId.
			if (StringHelper2.Ha(this.originalMessageId) || StringHelper2.Ha(this.originalSoapMessage)) {
				if (!StringHelper2.Ha(this.asyncReceiptInfoDir)) {
					string refId = receivedReceipt.c();
					if (!StringHelper2.Ha(refId)) {
						this.originalSoapMessage = this.LoadOriginalMessage(refId);
						if (StringHelper2.Ha(this.originalSoapMessage)) {
							this.Log(0, "Original message was not found in the AsyncReceiptInfoDir: " + this.GetAsyncReceiptDirectoryValue());
							this.AddProcessingError(1214);
							throw new PgpException(1214, "Original message was not found in the AsyncReceiptInfoDir.");
						}
						DavXmlReader reader = new DavXmlReader(null, new object());
						reader.qm(true);
						reader.due(this.originalSoapMessage);
						string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
						if (reader.qh(userMessagePath)) {
							XmlElement userMessage = reader.qy(userMessagePath);
							this.originalMessageId = XmlHelper.D(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
						}
					}
				}
				// Both values must exist after the reload attempt; without asyncReceiptInfoDir
				// this always fails when either was unset.
				if (StringHelper2.Ha(this.originalMessageId) || StringHelper2.Ha(this.originalSoapMessage)) {
					this.AddProcessingError(1214);
					throw new PgpException(1214, "OriginalSOAPMessage is empty.");
				}
			}
			// String.Equals is an ordinal, case-sensitive comparison, so for example "A1@x" and
			// "a1@x" do not match.
			if (!this.originalMessageId.Equals(receivedReceipt.c())) {
				this.AddProcessingError(1214);
				throw new PgpException(1214, "The message Id in the receipt does not match the original message Id.");
			}
			DavXmlReader receiptReader = new DavXmlReader(this, ((CryptoSettings)this).x);
			receiptReader.qm(true);
			receiptReader.due(receivedReceipt.U());
			DavXmlReader originalReader = new DavXmlReader(this, ((CryptoSettings)this).x);
			originalReader.qm(true);
			originalReader.due(this.originalSoapMessage);
			// Non-repudiation check: every Reference in the original SignedInfo needs a receipt
			// part with the same URI and identical DigestValue text. Receipt parts whose URI is
			// not in the original are ignored, and several parts sharing a URI must all carry the
			// same digest.
			if (receiptReader.qh("/Receipt/NonRepudiationInformation")) {
				XmlElement nonRepudiation = receiptReader.qy("/Receipt/NonRepudiationInformation");
				XmlElement signedInfo = originalReader.qy("/Envelope/Header/Security/Signature/SignedInfo");
				// A signed receipt cannot be checked against an unsigned original, so this is
				// treated as a mismatch.
				if (signedInfo == null) {
					this.AddProcessingError(1214);
					throw new PgpException(1214, "The original message was not signed, but the receipt is signed.");
				}
				for (int referenceIndex = 0; referenceIndex < signedInfo.CN(); referenceIndex++) {
					XmlElement reference = signedInfo.LO(referenceIndex);
					if (reference.q("Reference")) {
						string uri = this.GetAttributeValue(reference, "URI", true);
						bool found = false;
						for (int partIndex = 0; partIndex < nonRepudiation.CN(); partIndex++) {
							XmlElement partInfo = nonRepudiation.LO(partIndex);
							if (partInfo.q("MessagePartNRInformation")) {
								XmlElement partReference = this.GetChild(partInfo, "Reference", true);
								string partUri = this.GetAttributeValue(partReference, "URI", true);
								if (uri.Equals(partUri)) {
									found = true;
									if (!this.GetChildText(reference, "DigestValue", true).Equals(this.GetChildText(partReference, "DigestValue", true))) {
										this.AddProcessingError(1214);
										throw new PgpException(1214, "Receipt digest does not match (part " + uri + ").");
									}
								}
							}
						}
						if (!found) {
							this.AddProcessingError(1214);
							throw new PgpException(1214, "Receipt digest does not match (part " + uri + ").");
						}
					}
				}
			} else if (receiptReader.qh("/Receipt/UserMessage")) {
				XmlElement userMessage = this.GetChild(originalReader.qy("/Envelope/Header/Messaging"), "UserMessage", true);
				string receiptXml = XmlHelper.F(receivedReceipt.U(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				string originalXml = originalReader.F(userMessage.U(), userMessage.N());
				if (!(receiptXml.Equals(originalXml) || receiptXml.Equals(originalXml.Replace("\r\n", "\n")))) {
					string canonicalOriginal = XmlHelper.F(this.originalSoapMessage, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
					if (!receiptXml.Equals(canonicalOriginal)) {
						receiptXml = XmlHelper.A(receivedReceipt.U(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						canonicalOriginal = XmlHelper.A(this.originalSoapMessage, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						if (!receiptXml.Equals(canonicalOriginal)) {
							if (!XmlHelper.l(canonicalOriginal, receiptXml)) {
								this.AddProcessingError(1214);
								throw new PgpException(1214, "The UserMessage in the receipt does not match the original message.");
							}
						}
					}
				}
			} else {
				throw new PgpException(1201, "The NonRepudiationInformation or UserMessage element is REQUIRED.");
			}
			// Runs only after a successful match. A later receipt for the same id will find no
			// file unless originalSoapMessage is set again.
			this.DeleteOriginalMessage(this.originalMessageId);
		}

		/// <summary>
		/// Named settings dispatcher. Each branch returns the current value when setting.k() holds;
		/// otherwise it stores the new value and the method returns "". Names not matched here fall
		/// through to the base class.
		/// </summary>
		protected internal override string GetPropertyByName(ConfigReader setting) {
			int index;
			MessagePartition part;
			string value;
			// The names are tested one after another with setting.U, so the first matching branch
			// wins.
			if (setting.U("BufferRequest")) {
				if (setting.k()) {
					return "" + this.bufferRequest;
				}
				this.bufferRequest = setting.X();
			} else if (setting.U("UseStatusCodeOnly")) {
				if (setting.k()) {
					return "" + this.useStatusCodeOnly;
				}
				this.useStatusCodeOnly = setting.X();
			} else if (setting.U("WarnOnReceiptFailure")) {
				if (setting.k()) {
					return "" + this.warnOnReceiptFailure;
				}
				this.warnOnReceiptFailure = setting.X();
			} else if (setting.U("TempPath")) {
				if (setting.k()) {
					return this.tempPath ?? "";
				}
				this.tempPath = setting.m();
			} else if (setting.U("LogOptions")) {
				if (setting.k()) {
					return this.GetLogOptions();
				}
				// Lowercased with the invariant culture so later checks see one casing whatever
				// the caller typed.
				this.SetLogOptions(setting.m().ToLower(CultureInfo.InvariantCulture));
			} else if (setting.U("PullMessageId")) {
				if (setting.k()) {
					return this.GetPullMessageIdValue();
				}
			} else if (setting.U("CompressXmlPayloads")) {
				if (setting.k()) {
					return "" + this.GetCloseStreamAfterProcessing();
				}
				this.SetCloseStreamAfterProcessing(setting.X());
			} else if (setting.U("DetectDuplicates")) {
				if (setting.k()) {
					return "" + this.detectDuplicates;
				}
				this.detectDuplicates = setting.X();
			} else if (setting.U("CloseStreamAfterProcessing")) {
				if (setting.k()) {
					return "" + this.closeStreamAfterProcessing;
				}
				this.closeStreamAfterProcessing = setting.X();
			} else if (setting.U("IdRight")) {
				if (setting.k()) {
					return this.idDomain ?? "";
				}
				this.idDomain = setting.m();
			} else if (setting.U("LogLevel")) {
				if (setting.k()) {
					return "" + this.logLevel;
				}
				// Goes through SetLogLevel, so values outside 0..2 throw 1223 and the session
				// level is updated too.
				this.SetLogLevel(setting.l());
			} else if (setting.U("RequireEncryption")) {
				if (setting.k()) {
					return "" + this.requireEncryption;
				}
				this.SetRequireEncryption(setting.X());
			} else if (setting.U("RequireSignature")) {
				if (setting.k()) {
					return "" + this.requireSignature;
				}
				this.SetRequireSignature(setting.X());
			} else if (setting.U("UseNonce")) {
				if (setting.k()) {
					return "" + this.useNonce;
				}
				this.SetUseNonce(setting.X());
			} else if (setting.U("FilenameProperty")) {
				if (setting.k()) {
					return this.filenameProperty ?? "";
				}
				this.filenameProperty = setting.J();
			} else if (setting.U("MessageType")) {
				// Returns the received bit set (1 pull, 2 user, 4 receipt, 8 error). For example,
				// a UserMessage together with a Receipt gives "6".
				if (setting.k()) {
					return "" + this.receivedMessageTypes;
				}
			} else if (setting.U("AttachXMLFiles")) {
				if (setting.k()) {
					return "" + this.GetAttachXmlFiles();
				}
				this.SetAttachXmlFiles(setting.X());
			} else if (setting.U("AllowWarnings")) {
				if (setting.k()) {
					return "" + this.GetAllowWarnings();
				}
				this.SetAllowWarnings(setting.X());
			} else if (setting.U("FromIdCount")) {
				if (setting.k()) {
					return "" + this.GetFromParty().O();
				}
				this.GetFromParty().Y(setting.l());
			} else if (setting.U("FromId")) {
				// Indexed settings read their index from setting.S() before the get/set decision.
				index = setting.S();
				if (setting.k()) {
					return this.GetFromParty().J(index) ?? "";
				}
				this.GetFromParty().N(index, setting.m());
			} else if (setting.U("FromIdType")) {
				index = setting.S();
				if (setting.k()) {
					return this.GetFromParty().m(index) ?? "";
				}
				this.GetFromParty().O(index, setting.m());
			} else if (setting.U("ToIdCount")) {
				if (setting.k()) {
					return "" + this.GetToParty().O();
				}
				this.GetToParty().Y(setting.l());
			} else if (setting.U("ToId")) {
				index = setting.S();
				if (setting.k()) {
					return this.GetToParty().J(index) ?? "";
				}
				this.GetToParty().N(index, setting.m());
			} else if (setting.U("ToIdType")) {
				index = setting.S();
				if (setting.k()) {
					return this.GetToParty().m(index) ?? "";
				}
				this.GetToParty().O(index, setting.m());
			} else if (setting.U("agreementRefPMode")) {
				if (setting.k()) {
					return this.GetAgreementRefPmode() ?? "";
				}
				this.SetAgreementRefPmode(setting.m());
			} else if (setting.U("agreementRefType")) {
				if (setting.k()) {
					return this.GetAgreementRefType() ?? "";
				}
				this.SetAgreementRefType(setting.m());
			} else if (setting.U("RSAHashAlgorithm") || setting.U("OAEPRSAHashAlgorithm")) {
				if (setting.k()) {
					return this.GetRsaHashAlgorithm() ?? "";
				}
				this.SetRsaHashAlgorithmValue(setting.m());
			} else if (setting.U("MGF1HashAlgorithm") || setting.U("OAEPMGF1HashAlgorithm")) {
				if (setting.k()) {
					return this.GetMgf1HashAlgorithm() ?? "";
				}
				this.SetMgf1HashAlgorithm(setting.m());
			} else if (setting.U("OAEPParams")) {
				if (setting.k()) {
					return this.GetOaepParams() ?? "";
				}
				this.SetOaepParams(setting.m());
			} else if (setting.U("SigningSecurityTokenFormat")) {
				if (setting.k()) {
					return "" + this.GetSigningTokenFormat();
				}
				this.SetSigningTokenFormat(setting.l());
			} else if (setting.U("EncryptionSecurityTokenFormat")) {
				if (setting.k()) {
					return "" + this.GetEncryptionTokenFormat();
				}
				this.SetEncryptionTokenFormat(setting.l());
			} else if (setting.U("BuildInclusiveNamespaces")) {
				if (setting.k()) {
					return "" + this.GetBuildInclusiveNamespaces();
				}
				this.SetBuildInclusiveNamespaces(setting.X());
			} else if (setting.U("TransformReceipt")) {
				if (setting.k()) {
					return "" + this.GetTransformReceipt();
				}
				this.SetTransformReceipt(setting.X());
			} else if (setting.U("EBPrefix")) {
				if (setting.k()) {
					return this.GetEbmsPrefix() ?? "";
				}
				this.SetEbmsPrefix(setting.m());
			} else if (setting.U("SOAPPrefix")) {
				if (setting.k()) {
					return this.GetSoapPrefix() ?? "";
				}
				this.SetSoapPrefix(setting.m());
			} else if (setting.U("normalizeIssuerSubject")) {
				if (setting.k()) {
					return "" + this.GetNormalizeIssuerSubject();
				}
				this.SetNormalizeIssuerSubject(setting.X());
			} else if (setting.U("EDIDataPartId")) {
				// Reads or sets the href of the payload at the given index; nothing happens when
				// that entry is null.
				index = setting.S();
				part = (MessagePartition)this.payloads[index];
				if (part != null) {
					if (setting.k()) {
						return part.doj();
					}
					part.X(setting.J());
				}
			} else if (setting.U("ForceSigningCert")) {
				if (setting.k()) {
					return "" + this.GetForceSigningCert();
				}
				this.SetForceSigningCert(setting.X());
			} else if (setting.U("ReferenceHashAlgorithm")) {
				if (setting.k()) {
					return this.GetReferenceHashAlgorithm() ?? "";
				}
				this.SetReferenceHashAlgorithm(setting.m());
			} else if (setting.U("KeyEncryptionAlgorithm")) {
				if (setting.k()) {
					return this.GetKeyEncryptionAlgorithm() ?? "";
				}
				this.SetKeyEncryptionAlgorithm(setting.m());
			} else if (setting.U("KeyAgreementMethod")) {
				if (setting.k()) {
					return this.GetKeyAgreementMethod() ?? "";
				}
				this.SetKeyAgreementMethod(setting.m());
			} else if (setting.U("KeyDerivationMethod")) {
				if (setting.k()) {
					return this.GetKeyDerivationMethod() ?? "";
				}
				this.SetKeyDerivationMethod(setting.m());
			} else if (setting.U("KeyDerivationConcatKDFDigestMethod")) {
				if (setting.k()) {
					return this.GetKeyDerivationDigest() ?? "";
				}
				this.SetKeyDerivationDigest(setting.m());
			} else if (setting.U("QuoteFilename")) {
				if (setting.k()) {
					return "" + this.GetQuoteFilename();
				}
				this.SetQuoteFilename(setting.X());
			} else if (setting.U("WsseHeaderPayloadNodesCount")) {
				if (setting.k()) {
					return "" + this.GetWsseHeaderPayloadNodeCount();
				}
				this.SetWsseHeaderPayloadNodeCount(setting.l());
			} else if (setting.U("WsseHeaderPayloadNode")) {
				index = setting.S();
				if (setting.k()) {
					return this.GetWsseHeaderPayloadNode(index) ?? "";
				}
				this.SetWsseHeaderPayloadNode(index, setting.m());
			} else if (setting.U("PullRefToMessageId")) {
				if (setting.k()) {
					return this.GetPullRefToMessageId() ?? "";
				}
				this.SetPullRefToMessageId(setting.m());
			} else if (setting.U("PullConversationId")) {
				if (setting.k()) {
					return this.GetPullConversationId() ?? "";
				}
				this.SetPullConversationId(setting.m());
			} else if (setting.U("PullAgreementRef")) {
				if (setting.k()) {
					return this.GetPullAgreementRef() ?? "";
				}
				this.SetPullAgreementRef(setting.m());
			} else if (setting.U("PullService")) {
				if (setting.k()) {
					return this.GetPullService() ?? "";
				}
				this.SetPullService(setting.m());
			} else if (setting.U("PullServiceType")) {
				if (setting.k()) {
					return this.SendAcknowledgement() ?? "";
				}
				this.SetPullServiceType(setting.m());
			} else if (setting.U("PullAction")) {
				if (setting.k()) {
					return this.GetResponseStream() ?? "";
				}
				this.ParseHeaders(setting.m());
			} else if (setting.U("ContentTransferEncoding")) {
				if (setting.k()) {
					return "" + this.SendResponse();
				}
				this.SetContentTransferEncoding(setting.l());
			} else if (setting.U("SignerCACert")) {
				if (setting.k()) {
					return "";
				}
				value = setting.J();
				if (value.StartsWith("+", StringComparison.Ordinal)) {
					this.signerCaCerts.Add(StringHelper2.Gb(value, 1));
				} else {
					this.signerCaCerts.Clear();
					this.signerCaCerts.Add(value);
				}
			} else if (setting.U("VerifySignerCertChain")) {
				if (setting.k()) {
					return "" + this.verifySignerCertChain;
				}
				this.verifySignerCertChain = setting.X();
			} else if (setting.U("TTL")) {
				if (setting.k()) {
					return "" + this.ttl;
				}
				this.ttl = setting.l();
			} else if (setting.U("signTTL")) {
				if (setting.k()) {
					return "" + this.signTtl;
				}
				this.signTtl = setting.X();
			} else if (setting.U("DebugSymmetricKey")) {
				this.debugSettings.Add("DebugSymmetricKey=" + setting.m());
			} else if (setting.U("EnableSendingSoap")) {
				if (setting.k()) {
					return "" + this.enableSendingSoap;
				}
				this.enableSendingSoap = setting.X();
			} else if (setting.U("EnableTokenReferenceTokenType")) {
				if (setting.k()) {
					return "" + this.enableTokenReferenceTokenType;
				}
				this.enableTokenReferenceTokenType = setting.X();
			} else if (setting.U("UseTransformedXMLAttachment")) {
				if (setting.k()) {
					return "" + this.useTransformedXmlAttachment;
				}
				this.useTransformedXmlAttachment = setting.X();
			} else if (setting.U("FireEDILogInEvent") || setting.U("WriteLogFilesToEvent")) {
				if (setting.k()) {
					return "" + this.writeLogFilesToEvent;
				}
				this.writeLogFilesToEvent = setting.X();
			} else if (setting.U("MessageTimestamp")) {
				if (setting.k()) {
					return this.timestamp;
				}
			} else if (setting.U("MessageTimestampSent")) {
				if (setting.k()) {
					return this.sentTimestamp;
				}
			} else if (setting.U("EncryptMessaging")) {
				if (setting.k()) {
					return "" + this.encryptMessaging;
				}
				this.encryptMessaging = setting.X();
			} else if (setting.U("SignatureHash")) {
				if (setting.k()) {
					return this.GetSignatureHash() ?? "";
				}
				this.SetSignatureHash(setting.m());
			} else if (setting.U("RecipientKey")) {
				if (setting.k()) {
					return this.GetRecipientKey();
				}
				this.SetRecipientKey(setting.m());
			} else if (setting.U("Key")) {
				if (setting.k()) {
					return this.SendReceipt();
				}
				this.SetKey(setting.m());
			} else if (setting.U("IncludeX509Certificate")) {
				if (setting.k()) {
					return "" + this.IncludeX509Certificate();
				}
				this.SetIncludeX509Certificate(setting.X());
			} else if (setting.U("RolloverCertStore")) {
				if (setting.k()) {
					return this.rolloverCertStore ?? "";
				}
				this.rolloverCertStore = setting.J();
			} else if (setting.U("RolloverCertStorePassword")) {
				if (setting.k()) {
					return this.rolloverCertStorePassword ?? "";
				}
				this.rolloverCertStorePassword = setting.J();
			} else if (setting.U("RolloverCertStoreType")) {
				if (setting.k()) {
					return "" + this.rolloverCertStoreType;
				}
				this.rolloverCertStoreType = setting.l();
			} else if (setting.U("RolloverCertSubject")) {
				if (setting.k()) {
					return this.rolloverCert != null ? this.rolloverCert.jC() : "";
				}
				this.rolloverCert = new Certificate(this.rolloverCertStoreType, this.rolloverCertStore, this.rolloverCertStorePassword, setting.J());
			} else if (setting.U("RolloverSigningCertStore")) {
				if (setting.k()) {
					return this.rolloverSigningCertStore ?? "";
				}
				this.rolloverSigningCertStore = setting.J();
			} else if (setting.U("RolloverSigningCertStorePassword")) {
				if (setting.k()) {
					return this.rolloverSigningCertStorePassword ?? "";
				}
				this.rolloverSigningCertStorePassword = setting.J();
			} else if (setting.U("RolloverSigningCertStoreType")) {
				if (setting.k()) {
					return "" + this.rolloverSigningCertStoreType;
				}
				this.rolloverSigningCertStoreType = setting.l();
			} else if (setting.U("RolloverSigningCertSubject")) {
				if (setting.k()) {
					return this.rolloverSigningCert != null ? this.rolloverSigningCert.jC() : "";
				}
				this.rolloverSigningCert = new Certificate(this.rolloverSigningCertStoreType, this.rolloverSigningCertStore, this.rolloverSigningCertStorePassword, setting.J());
			} else if (setting.U("UseNonRepudiation")) {
				if (setting.k()) {
					return "" + this.useNonRepudiation;
				}
				this.useNonRepudiation = setting.X();
			} else if (setting.U("CompressionFormat")) {
				if (setting.k()) {
					return "" + this.GetCompressionType();
				}
				this.SetCompressionType(setting.l());
			} else if (setting.U("IncludeEBPrefixList")) {
				if (setting.k()) {
					return "" + this.includeEbPrefixList;
				}
				this.includeEbPrefixList = setting.X();
			} else {
				return base.GetPropertyByName(setting);
			}
			return "";
		}

		/// <summary>
		/// Logs at ERROR level and throws 1220, which AddProcessingError maps to EBMS:0303
		/// DecompressionFailure when a caller queues it.
		/// </summary>
		private void ThrowBadGzipFormat() {
			string message = "Bad GZIP format.";
			this.Log(0, message);
			throw new PgpException(1220, message);
		}

		/// <summary>
		/// Writes every received payload to an output, records duplicate-detection marker files,
		/// creates the receipt when one is due, and logs the queued errors. The loop runs only
		/// while hasUserMessage is set, so a signal-only message writes no payloads.
		/// </summary>
		protected internal virtual void ProcessPayloadParts() {
			for (int index = 0; this.hasUserMessage && index < this.payloads.Count; index++) {
				MessagePartition part = (MessagePartition)this.payloads[index];
				// The part's dor() value is captured here and given back through part.LJ once the
				// payload is written.
				bool partFlag = part.dor();
				bool ownsOutput = false;
				CmsContent output = part.dPM();
				try {
					try {
						// The output is chosen in order: the part's own stream, then a file in
						// attachedFilesDir named through MessageClientBase.A, then memory.
						// ownsOutput marks streams created here so that only those are closed in
						// the finally block.
						if (output == null && !StringHelper2.Ha(this.GetTempDirectory())) {
							FileHandle directory = new FileHandle(this.attachedFilesDir);
							directory.GQ();
							string fileName = MessageClientBase.A(this.attachedFilesDir, part.dPz(), "edi.data");
							part.O(fileName);
							output = new CertificateFileWriter(fileName);
							ownsOutput = true;
						}
						bool inMemory = false;
						if (output == null) {
							output = new CmsAttributeSet();
							ownsOutput = true;
							inMemory = true;
						}
						string href = part.doj();
						// An empty href or one starting with "#" means the payload is the SOAP
						// body, taken from ebmsSession.XM.
						if (StringHelper2.Ha(href) || href.StartsWith("#", StringComparison.Ordinal)) {
							byte[] body = this.ebmsSession.XM();
							output.dPz(body);
						} else {
							string partId = href;
							// A "cid:" prefix is stripped before the MIME part lookup; any other
							// href is looked up unchanged. For example, "cid:p1@x" is looked up as
							// "p1@x".
							if (href.StartsWith("cid:", StringComparison.Ordinal)) {
								partId = StringHelper2.Gb(href, 4);
							}
							MimePart3 mimePart = this.ebmsSession.FindPartById(partId);
							if (mimePart == null) {
								throw new PgpException(1204, "Cannot find part href: " + href);
							}
							TransformStream content = mimePart.ul();
							content.G();
							CmsContent input = content.X();
							// Only the application/gzip compression type is accepted, and it also
							// needs a MIME type property; any other type is rejected with 1220.
							if (!StringHelper2.Ha(part.dPw())) {
								if (StringHelper2.GM(part.dPw(), "application/gzip")) {
									if (StringHelper2.Ha(part.dPx())) {
										throw new PgpException(1245, "MIME type of the payload is required.");
									}
									try {
										DeflateCompressStream gzip = new DeflateCompressStream(input);
										gzip.b("");
										input = gzip;
									} catch (Exception) {
										this.ThrowBadGzipFormat();
									}
								} else {
									throw new PgpException(1220, "Unsupported compression type: " + part.dPw());
								}
							}
							// Copies the payload in 4096-byte chunks. Read exceptions carrying 101
							// or 102 are reported as bad gzip data and others are rethrown.
							byte[] chunk = new byte[4096];
							while (true) {
								int read = 0;
								try {
									read = input.dPM(chunk);
								} catch (PgpException ex) {
									if (ex.D() == 102 || ex.D() == 101) {
										this.ThrowBadGzipFormat();
									} else {
										throw;
									}
								}
								if (read <= 0) {
									break;
								}
								output.uu(chunk, 0, read);
							}
						}
						// An in-memory output has its collected bytes stored on the part, because
						// no file or caller stream keeps them.
						if (inMemory) {
							part.Y(((CmsAttributeSet)output).N());
						}
						part.LJ(partFlag);
					} catch (IOException ex) {
						this.Log(0, "Error writing to stream: " + PgpException.D(ex));
						throw new PgpException(ex, 774, "Error writing to stream: " + PgpException.D(ex));
					}
				} finally {
					if (ownsOutput && output != null) {
						try {
							output.djr();
						} catch (IOException ex) {
							this.Log(0, "Error closing stream: " + PgpException.D(ex));
						}
					}
				}
			}
			// Marker files are created only now, after payloads were written. A non-zero result
			// from CheckMessageIdFile is logged and does not stop processing.
			if (this.detectDuplicates) {
				if (!StringHelper2.Ha(this.messageId)) {
					if (this.CheckMessageIdFile(true, "messageId", this.ebmsSession.Xa()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.messageId);
					}
				}
				if (!StringHelper2.Ha(this.pullMessageId)) {
					if (this.CheckMessageIdFile(true, "pullMessageId", this.ebmsSession.Xa()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.pullMessageId);
					}
				}
				if (!StringHelper2.Ha(this.receiptMessageId)) {
					if (this.CheckMessageIdFile(true, "receiptMessageId", this.ebmsSession.Xa()) != 0) {
						this.Log(0, "Creation of message id file failed for: " + this.receiptMessageId);
					}
				}
			}
			// A receipt is made only when a UserMessage was received, messageType is not 2, and
			// receipt.F() is true. The signed message text and the security path copied from the
			// session feed BuildReceiptMessage.
			bool skipReceipt = !this.hasUserMessage || this.messageType == 2 || (this.receipt != null && !this.receipt.F());
			if (!skipReceipt) {
				string soapMessage = this.ebmsSession.Xa();
				TextBuilder2 securityPath = new TextBuilder2();
				this.ebmsSession.CopyMessageStream(securityPath);
				this.CreateReceipt(this.messageId, soapMessage, securityPath.b());
			}
			for (int index = 0; index < this.errors.Count; index++) {
				this.Log(0, this.errors[index].ToString());
			}
		}

		/// <summary>
		/// Clears signal results and queued errors before a header is parsed again, so repeated
		/// parses start clean. receivedMessageTypes is not cleared here.
		/// </summary>
		protected internal virtual void ResetPendingState() {
			this.receiptMessageId = "";
			this.receiptTimestamp = "";
			this.errorMessageId = "";
			this.errorTimestamp = "";
			this.errors.Clear();
			this.receipt.N();
			this.receiptInfo.N();
			this.hasUserMessage = false;
		}

		/// <summary>
		/// Every queued error is reported through WriteGroupCode and logged. Only errors that refer
		/// to refId join the thrown message; all of them count when refId passes Ha, and a single
		/// error counts regardless.
		/// </summary>
		protected internal void ThrowReceiveErrors(string refId) {
			if (this.GetErrors() == null || this.errors.Count <= 0) {
				return;
			}
			string message = "";
			for (int index = 0; index < this.errors.Count; index++) {
				ErrorInfo error = (ErrorInfo)this.errors[index];
				string text = error.ToString();
				this.WriteGroupCode(1213, text);
				this.Log(0, "Receive error: " + text);
				// For example, with refId "m1" and errors referring to "m1" and "m2", only the
				// first is thrown. If that one has F() 0 (rendered WARNING) and allowWarnings is
				// on, nothing is thrown.
				if (StringHelper2.Ha(refId) || refId.Equals(error.l()) || this.errors.Count == 1) {
					if (this.allowWarnings && error.F() == 0) {
						continue;
					}
					if (!StringHelper2.Ha(message)) {
						message = message + "\r\n";
					}
					message = message + text;
				}
			}
			if (!StringHelper2.Ha(message)) {
				throw new PgpException(1213, message);
			}
		}

		/// <summary>
		/// Returns the per-message fields and most options to their defaults, and resets the
		/// session. Certificates, keys, key agreement and derivation settings, the TTL options and
		/// the signer CA list are not touched here.
		/// </summary>
		protected internal override void ResetAllState() {
			base.ResetAllState();
			this.djf(60);
			this.parseStage = 0;
			this.inputStream = null;
			this.inputBytes = CryptoSettings.a;
			this.messageId = "";
			this.parsedMessageId = "";
			this.messageIdGenerated = false;
			this.timestamp = "";
			this.refToMessageId = "";
			this.sentTimestamp = "";
			this.fromParty.V();
			this.toParty.V();
			this.agreementRefValue = "";
			this.agreementRefType = "";
			this.agreementRefPmode = "";
			this.serviceValue = "";
			this.serviceTypeValue = "";
			this.actionValue = "";
			this.conversationIdValue = "";
			this.messageProperties.Clear();
			this.payloads.Clear();
			this.pullMessageId = "";
			this.pullTimestamp = "";
			this.pullRefToMessageId = "";
			this.conversationId = "";
			this.agreementRef = "";
			this.serviceName = "";
			this.serviceType = "";
			this.action = "";
			this.receiptMessageId = "";
			this.receiptTimestamp = "";
			this.errorMessageId = "";
			this.errorTimestamp = "";
			this.tempPath = "";
			this.profile = 0;
			this.errors.Clear();
			this.receipt.N();
			this.receiptInfo.N();
			this.ebmsSession.ResetState();
			this.messageType = 0;
			this.compressionType = 0;
			this.encryptionAlgorithm = "AES128GCM";
			this.keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			this.rsaHashAlgorithm = "SHA256";
			this.referenceHashAlgorithm = "SHA256";
			this.mgf1HashAlgorithm = "SHA256";
			this.originalSoapMessage = "";
			this.originalMessageId = "";
			this.mpc = "";
			this.asyncReceiptInfoDir = "";
			this.attachedFilesDir = "";
			this.compressXmlPayloads = true;
			this.detectDuplicates = false;
			this.duplicateDetected = false;
			this.closeStreamAfterProcessing = true;
			this.logLevel = 1;
			this.requireEncryption = false;
			this.requireSignature = false;
			this.password = "";
			this.passwordType = 0;
			this.userName = "";
			this.useNonce = true;
			this.filenameProperty = "";
			this.receivedMessageTypes = 0;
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
			this.debugSettings.Clear();
			this.encryptMessaging = false;
			this.useNonRepudiation = true;
		}

		/// <summary>
		/// Only profile 3 has extra checks. BuildMessaging runs this after configuring the outgoing
		/// message and before building the UserMessage.
		/// </summary>
		private void CheckProfileRequirements() {
			if (this.profile == 3) {
				this.CheckBdewRequirements();
			}
		}

		/// <summary>
		/// The signing certificate falls back to the encryption certificate. Both it and the first
		/// entry of encryptionCerts must have jE() equal to 3 and the curve OID named in the error
		/// text. Only the first encryption certificate is inspected.
		/// </summary>
		private void CheckBdewRequirements() {
			Certificate signing = this.GetSigningCert();
			if (signing == null) {
				signing = this.GetEncryptionCert();
			}
			if (signing == null) {
				throw new PgpException(1239, "The BDEW profile requires a signing cert.");
			}
			if (signing.jE() != 3) {
				throw new PgpException(1238, "The BDEW profile requires an ECDSA signing cert.");
			}
			EcKey signingKey = (EcKey)KeyFormatter.ExportEcParameters(signing);
			if (!StringHelper2.GM("1.3.36.3.3.2.8.1.1.7", signingKey.V())) {
				throw new PgpException(1238, "The BDEW profile requires an ECDSA signing cert of curve BrainpoolP256r1.");
			}
			if (this.GetEncryptionCerts() == null || this.encryptionCerts.Count == 0) {
				throw new PgpException(1240, "The BDEW profile requires an encryption cert.");
			}
			Certificate encryption = (Certificate)this.encryptionCerts[0];
			if (encryption.jE() != 3) {
				throw new PgpException(1238, "The BDEW profile requires an ECDSA encryption cert.");
			}
			EcKey encryptionKey = (EcKey)KeyFormatter.ExportEcParameters(encryption);
			if (!StringHelper2.GM("1.3.36.3.3.2.8.1.1.7", encryptionKey.V())) {
				throw new PgpException(1238, "The BDEW profile requires an ECDSA encryption cert of curve BrainpoolP256r1.");
			}
		}

		/// <summary>
		/// Writes one Messaging header in a fixed order: UserMessage, receipt signal, PullRequest
		/// signal, then error signal. It returns a newly configured SoapSecurityMessage that holds
		/// that header. The receipt and pull signals get fresh ids and timestamps, which are stored
		/// in the fields so callers can read them afterwards.
		/// </summary>
		protected internal SoapSecurityMessage BuildMessaging(string userRefToMessageId, string receiptRefToMessageId, string receiptXml, bool includePullRequest, bool includeUserMessage) {
			TextXmlWriter writer = new TextXmlWriter(this, ((CryptoSettings)this).x);
			writer.SetNewLine("");
			writer.SetIndentString("");
			writer.WriteStartElement(this.ebmsPrefix + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			// The random id becomes the Messaging element's wsu:Id and, through SetRootSoapId, the
			// root id of the message, so the two stay in step.
			string messagingId = XmlHelper.U();
			writer.WriteAttributeString("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
			if (StringHelper2.Ha(this.soapPrefix)) {
				this.SetSoapPrefix("soapenv");
			}
			// The SOAP 1.2 envelope namespace is fixed, so mustUnderstand is written in that
			// namespace under soapPrefix.
			int soapVersion = 2;
			string soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
			writer.WriteAttributeString(this.soapPrefix + ":mustUnderstand", soapNamespace, "true");
			SoapSecurityMessage message = new SoapSecurityMessage(this, ((CryptoSettings)this).x);
			if (this.includeEbPrefixList) {
				message.SetSignatureNamespace(this.ebmsPrefix);
			}
			message.SetRolePolicy("ebms");
			message.SetMessageLogger(this.logWriter);
			message.SetLogFilter(this.GetLogOptions());
			message.SetLogLevel(this.GetLogLevel());
			message.SetCanonicalRoot(this.tempPath);
			message.SetSoapPrefix(this.soapPrefix);
			message.SetSoapVersion(soapVersion);
			// The signing certificate goes to SetRecipientCert, the rollover certificate to
			// SetSigningCertificate, and the rollover signing certificate to
			// SetSecondSigningCertificate. Keep this mapping when adding new certificates.
			message.SetRecipientCert(this.GetSigningCert());
			message.SetSecondSigningCertificate(this.rolloverSigningCert);
			message.SetSignatureAlgorithm(this.GetSignatureAlgorithm());
			message.SetDigestSignatureMethod(this.GetSignatureHash());
			message.BU(this.GetEncryptionCert());
			message.SetSigningCertificate(this.rolloverCert);
			message.W(this.SendReceipt());
			message.BJ(this.GetEncryptionCertAlt());
			message.SetEncryptionAlgorithm(this.GetEncryptionAlgorithm());
			message.SetKeyEncryptionAlgorithm(this.GetKeyEncryptionAlgorithm());
			message.SetKeyAgreementAlgorithm(this.GetKeyAgreementMethod());
			message.SetKeyDerivationMethod(this.GetKeyDerivationMethod());
			message.SetKeyDerivationAlgorithm(this.GetKeyDerivationDigest());
			message.Bm(this.GetRsaHashAlgorithm());
			message.SetDigestAlgorithm(this.GetReferenceHashAlgorithm());
			message.BE(this.GetMgf1HashAlgorithm());
			message.BY(this.GetOaepParams());
			message.BF(this.GetEncryptionTokenFormat());
			message.BW(this.GetSigningTokenFormat());
			message.Bp(this.GetBuildInclusiveNamespaces());
			message.BR(this.GetNormalizeIssuerSubject());
			message.SetIncludeCert(this.GetForceSigningCert());
			if (this.GetEncryptionCerts() != null && this.encryptionCerts.Count > 0) {
				message.Bk(this.encryptionCerts);
			}
			message.p(this.GetRecipientKey());
			// The username token comes from userName, password and passwordType through the
			// accessors named GetRolloverCert*. A password digest is enabled only when a user name
			// is set.
			message.SetPasswordDigestEnabled(!StringHelper2.Ha(this.GetRolloverCertSubject()));
			message.SetUsername(this.GetRolloverCertSubject());
			message.SetPassword(this.GetRolloverCertStore());
			message.SetPasswordType(this.GetRolloverCertStoreType());
			message.SetNonceEnabled(this.GetUseNonce());
			message.E(this.GetWsseHeaderPayloadNodeCount());
			for (int index = 0; index < this.GetWsseHeaderPayloadNodeCount(); index++) {
				message.c(index, this.GetWsseHeaderPayloadNode(index));
			}
			message.Y(this.SendResponse());
			message.SetSecurityTtl(this.ttl);
			message.SetSignTtlEnabled(this.signTtl);
			message.J(this.enableSendingSoap);
			message.F(this.enableTokenReferenceTokenType);
			message.U(this.useTransformedXmlAttachment);
			message.R(this.IncludeX509Certificate());
			this.CheckProfileRequirements();
			message.SetSignatureAlgorithmFlag(this.encryptMessaging);
			if (includeUserMessage) {
				// Any failure while building the UserMessage, including the 1210 checks for
				// missing parties or service, is rethrown as 1206 with the original as its cause.
				try {
					this.BuildUserMessage(writer, message, userRefToMessageId);
				} catch (Exception ex) {
					string error = "Could not build user message: " + PgpException.D(ex);
					this.Log(0, error);
					throw new PgpException(ex, 1206, error);
				}
			}
			// The receipt XML is inserted unchanged inside a SignalMessage whose RefToMessageId is
			// receiptRefToMessageId.
			if (!StringHelper2.Ha(receiptXml)) {
				this.receiptMessageId = this.NewMessageId();
				this.receiptTimestamp = this.NewTimestamp();
				this.WriteSignalMessage(writer, receiptXml, this.receiptMessageId, this.receiptTimestamp, receiptRefToMessageId, false);
			}
			// The PullRequest is written with its own writer into a buffer and then added as raw
			// XML. Each optional child appears only when its field is set, and the Service type
			// attribute appears only together with a service name.
			if (includePullRequest) {
				TextXmlWriter pullWriter = new TextXmlWriter(null, new object());
				pullWriter.SetIndentString("");
				pullWriter.SetNewLine("");
				CmsAttributeSet pullBuffer = new CmsAttributeSet();
				pullWriter.SetOutputStream(pullBuffer);
				pullWriter.WriteStartElement(this.ebmsPrefix + ":PullRequest", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!StringHelper2.Ha(this.mpc)) {
					pullWriter.WriteAttributeString("mpc", "", this.mpc);
				}
				if (!StringHelper2.Ha(this.pullRefToMessageId)) {
					pullWriter.WriteStartElement(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.WriteString(this.pullRefToMessageId);
					pullWriter.WriteEndElement();
				}
				if (!StringHelper2.Ha(this.conversationId)) {
					pullWriter.WriteStartElement(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.WriteString(this.conversationId);
					pullWriter.WriteEndElement();
				}
				if (!StringHelper2.Ha(this.agreementRef)) {
					pullWriter.WriteStartElement(this.ebmsPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.WriteString(this.agreementRef);
					pullWriter.WriteEndElement();
				}
				if (!StringHelper2.Ha(this.serviceName)) {
					pullWriter.WriteStartElement(this.ebmsPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					if (!StringHelper2.Ha(this.serviceType)) {
						pullWriter.WriteAttributeString("type", "", this.serviceType);
					}
					pullWriter.WriteString(this.serviceName);
					pullWriter.WriteEndElement();
				}
				if (!StringHelper2.Ha(this.action)) {
					pullWriter.WriteStartElement(this.ebmsPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					pullWriter.WriteString(this.action);
					pullWriter.WriteEndElement();
				}
				pullWriter.WriteEndElement();
				pullWriter.FlushStream();
				pullWriter.WriteEndDocument();
				this.pullMessageId = this.NewMessageId();
				this.pullTimestamp = this.NewTimestamp();
				string pullXml = StringHelper2.Uz(pullBuffer.N());
				this.WriteSignalMessage(writer, pullXml, this.pullMessageId, this.pullTimestamp, "", false);
			}
			// Runs before the error signal, so only the errors ClearReceiptState keeps are
			// written.
			this.ClearReceiptState();
			if (this.errors.Count > 0) {
				this.errorMessageId = this.NewMessageId();
				this.errorTimestamp = this.NewTimestamp();
				// RefToMessageId on the error signal is the reference shared by all errors, or
				// empty otherwise. For example, refs "a","a" give "a", while "a","b" or "a",""
				// give "".
				string refInError = ((ErrorInfo)this.errors[0]).l();
				for (int index = 1; index < this.errors.Count; index++) {
					string otherRef = ((ErrorInfo)this.errors[index]).l();
					if (StringHelper2.Ha(otherRef) || !otherRef.Equals(refInError)) {
						refInError = "";
						break;
					}
				}
				this.WriteSignalMessage(writer, "", this.errorMessageId, this.errorTimestamp, refInError, true);
			}
			writer.WriteEndDocument();
			string messagingXml = StringHelper2.aH(writer.GetBuffer());
			message.QJ(messagingXml);
			message.SetRootSoapId(messagingId);
			return message;
		}

		/// <summary>
		/// Resets and reconfigures the shared session, loads the MIME parts and input stream, reads
		/// the message, then parses the Messaging header. Failures are either tolerated, deferred
		/// or rethrown, as described in the comments below.
		/// </summary>
		protected internal void SendSoapMessage() {
			this.ebmsSession.ResetState();
			this.ebmsSession.SetCanonicalRoot(this.tempPath);
			this.ebmsSession.SetRolePolicy("ebms");
			this.ebmsSession.SetLogFilter(this.GetLogOptions());
			this.ebmsSession.SetLogLevel(this.GetLogLevel());
			// Debug entries are applied after ResetState so that the reset does not discard them.
			for (int index = 0; index < this.debugSettings.Count; index++) {
				string debugSetting = this.debugSettings[index].ToString();
				this.ebmsSession.dji(debugSetting);
			}
			this.ebmsSession.LoadMimeParts(this.GetPropertyValue());
			this.ebmsSession.SetEncryptionStream(this.inputStream);
			this.Log(2, "Csoapsa: Starting to read message.");
			try {
				this.ebmsSession.ReadIncomingMessage();
			} catch (Exception ex) {
				if (this.inputStreamOpen && this.inputStream != null) {
					try {
						this.inputStream.djr();
					} catch (Exception) {
					}
					this.inputStream = null;
					this.inputStreamOpen = false;
				}
				// A read failure is fatal unless messageType is 2, or messageType is 1 and the
				// session text (Xa) is empty or matches "200 OK". In the fatal case the stream is
				// closed and 1201 is queued and thrown.
				bool invalid = true;
				if (this.messageType == 2) {
					invalid = false;
				} else if (this.messageType == 1) {
					invalid = this.ebmsSession.Xa().Length > 0 && !StringHelper2.GM(this.ebmsSession.Xa(), "200 OK");
				}
				if (invalid) {
					this.Log(0, "Invalid eb message (Unexpected data). " + PgpException.D(ex));
					this.AddProcessingError(1201);
					throw new PgpException(ex, 1201, "Invalid eb message (Unexpected data). " + PgpException.D(ex));
				}
			}
			try {
				this.ParseMessagingHeader();
				this.parseStage = 1;
			} catch (PgpException ex) {
				// Header failures with 1201 are deferred to ParseMessage through pendingException
				// with the stage still moved to 1. 1246 and 1247 (repeated From or To) are
				// rethrown straight away as 1201, and anything else is rethrown unchanged.
				if (ex.D() == 1201) {
					this.parseStage = 1;
					this.pendingException = ex;
				} else {
					if (ex.D() == 1246 || ex.D() == 1247) {
						throw new PgpException(ex, 1201, ex.I());
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Parses the Messaging header taken from the session. Each UserMessage and SignalMessage
		/// child is dispatched to its own parser, and an empty header string leaves all state
		/// unchanged.
		/// </summary>
		private void ParseMessagingHeader() {
			this.SetSoapPrefix(this.ebmsSession.XT());
			string header = this.ebmsSession.XR();
			if (header.Length <= 0) {
				return;
			}
			this.ResetPendingState();
			DavXmlReader reader = new DavXmlReader(this, ((CryptoSettings)this).x);
			reader.qm(true);
			// The header fragment is wrapped in a Header element so it can be parsed alone. If no
			// Messaging element is found there, the whole message from Xa() is searched instead.
			reader.due("<Header>" + header + "</Header>");
			if (!reader.qh("/Header/Messaging")) {
				reader.dnv();
				reader.due(this.ebmsSession.Xa());
				if (reader.qh("/Envelope/Header/Messaging")) {
					reader.qR("/Envelope/Header/Messaging");
				} else {
					throw new PgpException(1201, "There is no ebXML Messaging element.");
				}
			} else {
				reader.qR("/Header/Messaging");
			}
			this.ebmsPrefix = reader.nI();
			if (StringHelper2.Ha(this.ebmsPrefix)) {
				this.ebmsPrefix = "eb3";
			}
			// SignalMessage elements are numbered from 1 in document order; BuildReceipt uses this
			// number as the positional index in its path.
			ObjectList2 children = reader.YI();
			int signalIndex = 0;
			for (int index = 0; index < children.Count; index++) {
				XmlElement child = (XmlElement)children[index];
				if (child.q("UserMessage")) {
					this.ParseUserMessage(reader, child);
				} else if (child.q("SignalMessage")) {
					signalIndex++;
					this.ParseSignalMessage(reader, child, signalIndex);
				}
			}
			// A Messaging element without any recognised child leaves the bit set at 0 and is
			// rejected with 1201.
			if (this.receivedMessageTypes == 0) {
				string error = "Invalid empty Messaging.";
				this.Log(0, error);
				throw new PgpException(1201, error);
			}
		}

		/// <summary>
		/// Second receive stage: duplicate check, security processing through the session, the
		/// deferred header re-parse, policy checks, then ProcessPayloadParts. It runs at most once
		/// per message because of the parseStage guard.
		/// </summary>
		protected internal void ParseMessage() {
			string error;
			if (this.parseStage >= 2) {
				this.Log(2, "The request is already parsed and will not be re-parsed.");
				return;
			}
			this.duplicateDetected = false;
			// Duplicate detection only flags and logs. The ids checked are the ones parsed in
			// stage 1, and the marker files are created later by ProcessPayloadParts.
			if (this.detectDuplicates) {
				if (StringHelper2.Ha(this.GetLogDirectory())) {
					error = "LogDirectory must be set if DetectDuplicates is enabled.";
					this.Log(0, error);
					this.AddProcessingError(1218);
					throw new PgpException(1218, error);
				}
				if (!StringHelper2.Ha(this.messageId)) {
					if (this.CheckMessageIdFile(false, "messageId", this.ebmsSession.Xa()) == 1) {
						this.duplicateDetected = true;
						error = "Duplicate message detected with Id: " + this.messageId;
						this.Log(0, error);
					}
				}
				if (!StringHelper2.Ha(this.pullMessageId)) {
					if (this.CheckMessageIdFile(false, "pullMessageId", this.ebmsSession.Xa()) == 1) {
						this.duplicateDetected = true;
						error = "Duplicate message detected with Id: " + this.pullMessageId;
						this.Log(0, error);
					}
				}
				if (!StringHelper2.Ha(this.receiptMessageId)) {
					if (this.CheckMessageIdFile(false, "receiptMessageId", this.ebmsSession.Xa()) == 1) {
						this.duplicateDetected = true;
						error = "Duplicate message detected with Id: " + this.receiptMessageId;
						this.Log(0, error);
					}
				}
			}
			this.Log(1, "Parsing eb message.");
			// Decryption and verification settings are pushed into the session just before
			// ProcessSecurityBody, because SendSoapMessage reset it.
			this.ebmsSession.SetCanonicalRoot(this.tempPath);
			this.ebmsSession.BU(this.GetEncryptionCert());
			this.ebmsSession.SetSigningCertificate(this.rolloverCert);
			this.ebmsSession.BJ(this.GetEncryptionCertAlt());
			this.ebmsSession.m(this.signerCaCerts);
			this.ebmsSession.c(this.verifySignerCertChain);
			this.ebmsSession.k("/Envelope/Header/Messaging");
			this.ebmsSession.U(this.useTransformedXmlAttachment);
			try {
				try {
					this.ebmsSession.ProcessSecurityBody();
					this.SetWsseHeaderPayloadNodeCount(this.ebmsSession.c());
					for (int index = 0; index < this.GetWsseHeaderPayloadNodeCount(); index++) {
						this.SetWsseHeaderPayloadNode(index, this.ebmsSession.Z(index));
					}
					// The header is parsed again now that security processing has run. If it fails
					// again the exception propagates, pendingException stays set, and the error is
					// queued by the catch below.
					if (this.pendingException != null) {
						this.ParseMessagingHeader();
						this.pendingException = null;
					}
				} catch (PgpException ex) {
					this.AddProcessingError(ex.D());
					throw;
				}
			} finally {
				// The input stream is closed whether or not processing succeeded. An encryption
				// certificate the session found (l()) is kept only when none was set.
				if (this.inputStreamOpen && this.inputStream != null) {
					try {
						this.inputStream.djr();
					} catch (Exception) {
					}
					this.inputStream = null;
					this.inputStreamOpen = false;
				}
				if (this.GetEncryptionCertAlt() == null) {
					this.SetEncryptionCertAlt(this.ebmsSession.l());
				}
			}
			// Signature and encryption policy applies only when a UserMessage was received.
			// Failures queue EBMS:0103 PolicyNoncompliance through codes 1239 and 1240.
			if ((this.GetReceivedMessageTypes() & 2) == 2) {
				if (this.requireSignature && !this.ebmsSession.Fa()) {
					error = "RequireSignature is set to 'True', but the message is not signed.";
					this.Log(0, error);
					this.AddProcessingError(1239);
					throw new PgpException(1239, error);
				}
				if (this.requireEncryption && !this.ebmsSession.FX()) {
					error = "RequireEncryption is set to 'True', but the message is not encrypted.";
					this.Log(0, error);
					this.AddProcessingError(1240);
					throw new PgpException(1240, error);
				}
			}
			// The stage is advanced before payload processing, so a payload failure cannot trigger
			// a second parse of the same message.
			this.parseStage = 2;
			try {
				this.ProcessPayloadParts();
			} catch (PgpException ex) {
				this.AddProcessingError(ex.D());
				throw;
			}
			this.Log(1, "Finished parsing eb message.");
		}

		/// <summary>
		/// Refreshes the logger for a new receive. The session's log filter and level are re-copied
		/// whenever logWriter.X(true) is called here.
		/// </summary>
		protected internal void ResetStateOnReceive() {
			this.logWriter.t();
			if (!this.logWriter.c()) {
				this.logWriter.l();
				this.logWriter.X(true);
				this.ebmsSession.SetLogFilter(this.GetLogOptions());
				this.ebmsSession.SetLogLevel(this.GetLogLevel());
			} else {
				this.logWriter.t();
				if (this.writeLogFilesToEvent) {
					this.logWriter.X(true);
					this.ebmsSession.SetLogFilter(this.GetLogOptions());
					this.ebmsSession.SetLogLevel(this.GetLogLevel());
				}
			}
		}

		/// <summary>
		/// Fills the user-message fields from a UserMessage element after clearing the previous
		/// ones. MessageInfo, PartyInfo and CollaborationInfo must each appear exactly once, and a
		/// missing or repeated one queues 1201.
		/// </summary>
		private void ParseUserMessage(DavXmlReader reader, XmlElement userMessage) {
			if (userMessage == null) {
				return;
			}
			string error;
			this.ClearUserMessageState();
			this.hasUserMessage = true;
			this.Log(2, "Found UserMessage element.");
			this.receivedMessageTypes |= 2;
			// An MPC mismatch is only logged, and the received value replaces the configured one.
			if (!StringHelper2.Ha(this.mpc)) {
				string receivedMpc = this.GetAttributeValue(userMessage, "mpc", true);
				if (!StringHelper2.GM(this.mpc, receivedMpc)) {
					error = "The MPC in the response does not match the MPC in the request: expected: " + this.mpc + ", but was: " + receivedMpc;
					this.Log(0, error);
					this.SetMessagePartitionChannel(receivedMpc);
				}
			}
			XmlElement partyInfo = null;
			XmlElement messageInfo = null;
			XmlElement collaborationInfo = null;
			for (int index = 0; index < userMessage.CN(); index++) {
				XmlElement child = userMessage.LO(index);
				if (child.q("MessageInfo")) {
					this.Log(2, "Found MessageInfo element.");
					if (messageInfo != null) {
						error = "Invalid eb message (MessageInfo element can only occur once).";
						this.Log(0, error);
						this.AddProcessingError(1201);
						throw new PgpException(1201, error);
					}
					messageInfo = child;
					// messageIdGenerated is cleared before UpdateMessageId, so a received id can
					// trigger log renaming when the log format uses %messageid%.
					string receivedId = this.GetChildText(child, "MessageId", true);
					this.messageIdGenerated = false;
					this.UpdateMessageId(receivedId);
					this.parsedMessageId = receivedId;
					this.timestamp = this.GetChildText(child, "Timestamp", true);
					this.refToMessageId = this.GetChildText(child, "RefToMessageId", false);
					this.Log(2, "\tMessageId: " + this.messageId + ", Timestamp: " + this.timestamp);
					if (!StringHelper2.Ha(this.refToMessageId)) {
						this.Log(2, "\tRefToMessageId: " + this.refToMessageId);
					}
				} else if (child.q("PartyInfo")) {
					this.Log(2, "Found PartyInfo element.");
					if (partyInfo != null) {
						error = "Invalid eb message (PartyInfo element can only occur once).";
						this.Log(0, error);
						this.AddProcessingError(1201);
						throw new PgpException(1201, error);
					}
					partyInfo = child;
					XmlElement from = null;
					XmlElement to = null;
					// Only From and To are allowed under PartyInfo, each once and each with a
					// Role. Every PartyId child is appended to the party together with its
					// optional type.
					for (int partyIndex = 0; partyIndex < partyInfo.CN(); partyIndex++) {
						XmlElement party = partyInfo.LO(partyIndex);
						if (party.q("From")) {
							if (from != null) {
								error = "Invalid eb message (From element can only occur once).";
								this.Log(0, error);
								this.AddProcessingError(1201);
								// A repeated From queues 1201 but throws 1246, which
								// SendSoapMessage converts to 1201 without deferring it; To uses
								// 1247 the same way.
								throw new PgpException(1246, error);
							}
							from = party;
							this.Log(2, "Found From element in PartyInfo.");
							this.fromParty.k(this.GetChildText(from, "Role", true));
							for (int idIndex = 0; idIndex < from.CN(); idIndex++) {
								XmlElement partyId = from.LO(idIndex);
								if (partyId.q("PartyId")) {
									this.fromParty.I(partyId.Cb(), this.GetAttributeValue(partyId, "type", false));
								}
							}
							this.Log(2, "\tPartyId: " + this.fromParty.I() + ", Role: " + this.fromParty.c() + ", @type: " + this.fromParty.X());
						} else if (party.q("To")) {
							if (to != null) {
								error = "Invalid eb message (To element can only occur once).";
								this.Log(0, error);
								this.AddProcessingError(1201);
								throw new PgpException(1247, error);
							}
							to = party;
							this.Log(2, "Found To element in PartyInfo.");
							this.toParty.k(this.GetChildText(to, "Role", true));
							for (int idIndex = 0; idIndex < to.CN(); idIndex++) {
								XmlElement partyId = to.LO(idIndex);
								if (partyId.q("PartyId")) {
									this.toParty.I(partyId.Cb(), this.GetAttributeValue(partyId, "type", false));
								}
							}
							this.Log(2, "\tPartyId: " + this.toParty.I() + ", Role: " + this.toParty.c() + ", @type: " + this.toParty.X());
						} else {
							error = "Invalid eb message (unexpected element: " + party.G() + ").";
							this.Log(0, error);
							this.AddProcessingError(1201);
							throw new PgpException(1201, error);
						}
					}
					if (from == null) {
						error = "Invalid eb message (Cannot find From element).";
						this.Log(0, error);
						this.AddProcessingError(1201);
						throw new PgpException(1201, error);
					}
					if (to == null) {
						error = "Invalid eb message (Cannot find To element).";
						this.Log(0, error);
						this.AddProcessingError(1201);
						throw new PgpException(1201, error);
					}
					this.UpdateLogForFromParty();
				} else if (child.q("CollaborationInfo")) {
					this.Log(2, "Found CollaborationInfo element.");
					if (collaborationInfo != null) {
						error = "Invalid eb message (CollaborationInfo element can only occur once).";
						this.Log(0, error);
						this.AddProcessingError(1201);
						throw new PgpException(1201, error);
					}
					collaborationInfo = child;
					// AgreementRef is optional, but Service, Action and ConversationId are
					// required. A missing one throws 1201 through GetChild without queuing an
					// error here.
					XmlElement agreement = this.GetChild(collaborationInfo, "AgreementRef", false);
					if (agreement != null) {
						this.Log(2, "Found AgreementRef element.");
						this.agreementRefValue = agreement.Cb();
						this.agreementRefType = this.GetAttributeValue(agreement, "type", false);
						this.agreementRefPmode = this.GetAttributeValue(agreement, "pmode", false);
						this.Log(2, "\tAgreementRef: " + this.agreementRefValue + ", @type: " + this.agreementRefType + ", @pmode: " + this.agreementRefPmode);
					}
					XmlElement service = this.GetChild(child, "Service", true);
					this.Log(2, "Found Service element.");
					this.serviceValue = service.Cb();
					this.serviceTypeValue = this.GetAttributeValue(service, "type", false);
					this.Log(2, "\tService: " + this.serviceValue + ", @type: " + this.serviceTypeValue);
					this.actionValue = this.GetChildText(child, "Action", true);
					this.Log(2, "Found Action element.");
					this.Log(2, "\tAction: " + this.actionValue);
					this.conversationIdValue = this.GetChildText(child, "ConversationId", true);
					this.Log(2, "Found ConversationId element.");
					this.Log(2, "\tConversationId: " + this.conversationIdValue);
				} else if (child.q("MessageProperties")) {
					this.Log(2, "Found MessageProperties element.");
					for (int propertyIndex = 0; propertyIndex < child.CN(); propertyIndex++) {
						XmlElement propertyElement = child.LO(propertyIndex);
						if (propertyElement.q("Property")) {
							this.Log(2, "Found Property element.");
							PropertyItem property = new PropertyItem(this.GetAttributeValue(propertyElement, "name", true), propertyElement.Cb(), this.GetAttributeValue(propertyElement, "type", false));
							this.messageProperties.Add(property);
							this.Log(2, "\tName: " + property.p() + ", Value: " + property.b() + ", @type: " + property.U());
						}
					}
				} else if (child.q("PayloadInfo")) {
					this.Log(2, "Found PayloadInfo element.");
					for (int partIndex = 0; partIndex < child.CN(); partIndex++) {
						XmlElement partInfo = child.LO(partIndex);
						if (!partInfo.q("PartInfo")) {
							continue;
						}
						this.Log(2, "Found PartInfo element.");
						// The partition is added to payloads before its properties are read, so a
						// failure on a later property leaves a partly filled entry in the list.
						MessagePartition part = new MessagePartition();
						string href = this.GetAttributeValue(partInfo, "href", false);
						part.X(href);
						this.payloads.Add(part);
						bool hasMimeType = false;
						bool hasFileName = false;
						XmlElement partProperties = this.GetChild(partInfo, "PartProperties", false);
						if (partProperties != null) {
							this.Log(2, "Found PartProperties element.");
							for (int propertyIndex = 0; propertyIndex < partProperties.CN(); propertyIndex++) {
								XmlElement propertyElement = partProperties.LO(propertyIndex);
								if (!propertyElement.q("Property")) {
									continue;
								}
								this.Log(2, "Found Property element.");
								string propertyName = this.GetAttributeValue(propertyElement, "name", true);
								string propertyValue = propertyElement.Cb();
								this.Log(2, "\tName: " + propertyName + ", Value: " + propertyValue);
								// MimeType, CompressionType and the configured filename property
								// are stored on the part. CharacterSet is validated first, and all
								// other properties are attached unchanged as PropertyItem entries.
								if (HttpTransport.U(propertyName, "MimeType")) {
									part.I(propertyValue);
									part.A(propertyValue);
									hasMimeType = true;
								} else if (HttpTransport.U(propertyName, "CompressionType")) {
									part.t(propertyValue);
								} else if (HttpTransport.U(propertyName, this.filenameProperty)) {
									part.S(propertyValue);
									part.q(propertyValue);
									hasFileName = true;
								} else {
									if (HttpTransport.U(propertyName, "CharacterSet")) {
										if (!this.IsValidCharacterSet(propertyValue)) {
											error = "Invalid character set";
											this.Log(0, error);
											this.AddProcessingError(1251);
											throw new PgpException(1251, error);
										}
									}
									PropertyItem property = new PropertyItem(propertyName, propertyValue);
									part.Lk(property);
								}
							}
						}
						// When the properties give no MIME type or file name, they are taken from
						// the matching MIME part: the SOAP body part for an empty or "#" href, or
						// the "cid:" lookup otherwise. The file name falls back to the part's name
						// value.
						MimePart3 mimePart = null;
						if (StringHelper2.Ha(href) || href.StartsWith("#", StringComparison.Ordinal)) {
							mimePart = this.ebmsSession.FF();
						} else if (part.doj().StartsWith("cid:", StringComparison.Ordinal)) {
							mimePart = this.ebmsSession.FindPartById(StringHelper2.Gb(part.doj(), 4));
						}
						if (mimePart != null) {
							if (!hasMimeType) {
								TextBuilder2 contentType = new TextBuilder2();
								mimePart.O(contentType);
								if (contentType.S() > 0) {
									part.I(contentType.b());
								}
							}
							if (!hasFileName) {
								TextBuilder2 fileName = new TextBuilder2();
								mimePart.II(fileName);
								TextBuilder2 name = new TextBuilder2();
								mimePart.IA(name);
								if (fileName.S() <= 0) {
									fileName = name;
								}
								if (fileName.S() > 0) {
									part.m(fileName.b());
									part.q(name.b());
									part.O(name.b());
								}
							}
						}
						part.LJ(false);
					}
				} else {
					this.Log(2, "Unknown element " + child.G());
				}
			}
			if (partyInfo == null) {
				error = "Invalid eb message (Cannot find PartyInfo element).";
				this.Log(0, error);
				this.AddProcessingError(1201);
				throw new PgpException(1201, error);
			}
			if (messageInfo == null) {
				error = "Invalid eb message (Cannot find MessageInfo element).";
				this.Log(0, error);
				this.AddProcessingError(1201);
				throw new PgpException(1201, error);
			}
			if (collaborationInfo == null) {
				error = "Invalid eb message (Cannot find CollaborationInfo element).";
				this.Log(0, error);
				this.AddProcessingError(1201);
				throw new PgpException(1201, error);
			}
		}

		/// <summary>
		/// Rejects only values that contain "!" or "*"; every other value passes, including an
		/// empty one. For example, "utf-8" passes and "utf-8*" fails.
		/// </summary>
		private bool IsValidCharacterSet(string value) {
			return !value.Contains("!") && !value.Contains("*");
		}

		/// <summary>
		/// Overwrites the pull fields from the element. Children are matched by name in any order,
		/// unknown ones are ignored, and the mpc attribute replaces the configured mpc.
		/// </summary>
		private void ParsePullRequest(DavXmlReader reader, XmlElement pullRequest) {
			this.mpc = XmlHelper.c(pullRequest, "mpc");
			for (int index = 0; index < pullRequest.CN(); index++) {
				XmlElement child = pullRequest.LO(index);
				if (child.q("RefToMessageId")) {
					this.pullRefToMessageId = child.Cb();
				} else if (child.q("ConversationId")) {
					this.conversationId = child.Cb();
				} else if (child.q("AgreementRef")) {
					this.agreementRef = child.Cb();
				} else if (child.q("Service")) {
					this.serviceName = child.Cb();
					this.serviceType = XmlHelper.c(child, "type");
				} else if (child.q("Action")) {
					this.action = child.Cb();
				}
			}
		}

		/// <summary>
		/// Replaces receiptInfo on every call, so after several Receipt elements only the last
		/// remains. With TransformReceipt, the receipt is cut from the full message by position;
		/// for example, the first receipt in the second signal uses
		/// ".../SignalMessage[2]/Receipt[1]".
		/// </summary>
		protected internal virtual ReceiptInfo BuildReceipt(DavXmlReader reader, XmlElement receiptElement, int signalIndex, int receiptIndex) {
			this.receiptInfo = new ReceiptInfo();
			if (this.GetTransformReceipt()) {
				this.receiptInfo.J(XmlHelper.F(this.ebmsSession.Xa(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
			} else {
				this.receiptInfo.J(reader.F(receiptElement.U(), receiptElement.N()));
			}
			return this.receiptInfo;
		}

		/// <summary>
		/// errorCode and severity are required and throw 1201 when missing. Severity goes through
		/// ParseSeverity, so an unrecognised value becomes 0, the same as warning.
		/// </summary>
		private ErrorInfo ParseError(XmlElement errorElement) {
			ErrorInfo error = new ErrorInfo();
			error.U(this.GetAttributeValue(errorElement, "origin", false));
			error.D(this.GetAttributeValue(errorElement, "category", false));
			error.I(this.GetAttributeValue(errorElement, "errorCode", true));
			error.N(As4EdiComponent.ParseSeverity(this.GetAttributeValue(errorElement, "severity", true)));
			error.Y(this.GetAttributeValue(errorElement, "refToMessageInError", false));
			error.A(this.GetChildText(errorElement, "Description", false));
			error.b(this.GetChildText(errorElement, "ErrorDetail", false));
			error.J(this.GetAttributeValue(errorElement, "shortDescription", false));
			return error;
		}

		/// <summary>
		/// Turns a local failure code into an ebMS error entry with severity 1 (FAILURE) and an
		/// empty description, and adds it to errors. For example, 1239 becomes EBMS:0103
		/// PolicyNoncompliance in category Processing. Codes not listed become EBMS:0004 Other.
		/// </summary>
		private void AddProcessingError(int code) {
			string errorCode = "";
			string description = "";
			string shortDescription = "";
			string refId = "";
			string category = "Communication";
			int severity = 1;
			// Most branches refer the error to the received user message id. 1242 uses the pull
			// message id instead, and 1251 leaves the reference empty.
			if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
				errorCode = "EBMS:0009";
				shortDescription = "InvalidHeader";
				category = "Unpackaging";
				refId = this.GetInputMessageId();
			} else if (code == 1242) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refId = this.GetPullMessageIdValue();
			} else if (code == 1230 || code == 1227 || code == 1229) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refId = this.GetInputMessageId();
			} else if (code == 1238 || code == 1236) {
				errorCode = "EBMS:0102";
				shortDescription = "FailedDecryption";
				category = "Processing";
				refId = this.GetInputMessageId();
			} else if (code == 1220) {
				errorCode = "EBMS:0303";
				shortDescription = "DecompressionFailure";
				category = "Communication";
				refId = this.GetInputMessageId();
			} else if (code == 1239 || code == 1240) {
				errorCode = "EBMS:0103";
				shortDescription = "PolicyNoncompliance";
				category = "Processing";
				refId = this.GetInputMessageId();
			} else if (code == 1214 || code == 1240) {
				errorCode = "EBMS:0302";
				shortDescription = "InvalidReceipt";
				category = "Communication";
				refId = this.GetInputMessageId();
			} else if (code == 1204) {
				errorCode = "EBMS:0011";
				shortDescription = "ExternalPayloadError";
				category = "Content";
				refId = this.GetInputMessageId();
			} else if (code == 1251) {
				errorCode = "EBMS:0001";
				shortDescription = "ValueNotRecognized";
				category = "Content";
			} else {
				errorCode = "EBMS:0004";
				shortDescription = "Other";
				category = "Content";
				refId = this.GetInputMessageId();
			}
			ErrorInfo error = new ErrorInfo(errorCode, severity, description, shortDescription);
			error.Y(refId);
			error.D(category);
			this.errors.Add(error);
		}

		/// <summary>
		/// errorCode and severity are always written, and the other attributes and child elements
		/// only when present. The entry is marked with l(false) once written.
		/// </summary>
		private void WriteError(TextXmlWriter writer, ErrorInfo error) {
			writer.WriteStartElement(this.ebmsPrefix + ":Error", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.WriteAttributeString("errorCode", "", error.k());
			writer.WriteAttributeString("severity", "", As4EdiComponent.FormatSeverity(error.F()));
			if (!StringHelper2.Ha(error.I())) {
				writer.WriteAttributeString("origin", "", error.I());
			}
			if (!StringHelper2.Ha(error.c())) {
				writer.WriteAttributeString("category", "", error.c());
			}
			if (!StringHelper2.Ha(error.l())) {
				writer.WriteAttributeString("refToMessageInError", "", error.l());
			}
			if (!StringHelper2.Ha(error.N())) {
				writer.WriteAttributeString("shortDescription", "", error.N());
			}
			if (!StringHelper2.Ha(error.W())) {
				writer.WriteElementString(this.ebmsPrefix + ":Description", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.W());
			}
			if (!StringHelper2.Ha(error.m())) {
				writer.WriteElementString(this.ebmsPrefix + ":ErrorDetail", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.m());
			}
			error.l(false);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Nothing is written when the content passes Ha and no errors are queued. With
		/// writeErrors, every queued error replaces the content. Otherwise the content is inserted
		/// as raw XML, so it must already be well-formed.
		/// </summary>
		private void WriteSignalMessage(TextXmlWriter writer, string content, string signalId, string signalTimestamp, string refId, bool writeErrors) {
			if (StringHelper2.Ha(content) && this.errors.Count == 0) {
				return;
			}
			writer.WriteStartElement(this.ebmsPrefix + ":SignalMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.WriteStartElement(this.ebmsPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.WriteElementString(this.ebmsPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", signalTimestamp);
			writer.WriteElementString(this.ebmsPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", signalId);
			if (!StringHelper2.Ha(refId)) {
				writer.WriteElementString(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refId);
			}
			writer.WriteEndElement();
			if (writeErrors) {
				for (int index = 0; index < this.errors.Count; index++) {
					this.WriteError(writer, (ErrorInfo)this.errors[index]);
				}
			} else {
				writer.WriteRaw(content);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the UserMessage element, then turns each payload into a MIME part on the message.
		/// The root part becomes the SOAP body and compressed parts are gzipped. Missing parties,
		/// roles, service or action stop the build with 1210 before anything is written.
		/// </summary>
		private void BuildUserMessage(TextXmlWriter writer, SoapSecurityMessage message, string refId) {
			this.Log(1, "Started building user message.");
			if (!(this.GetFromParty() != null && this.fromParty.O() != 0 && !StringHelper2.Ha(this.fromParty.c()))) {
				throw new PgpException(1210, "Id and Role of AS4From are required.");
			}
			if (!(this.GetToParty() != null && this.toParty.O() != 0 && !StringHelper2.Ha(this.toParty.c()))) {
				throw new PgpException(1210, "Id and Role of AS4To are required.");
			}
			if (StringHelper2.Ha(this.serviceValue)) {
				throw new PgpException(1210, "Service is required.");
			}
			if (StringHelper2.Ha(this.actionValue)) {
				throw new PgpException(1210, "ServiceAction is required.");
			}
			writer.WriteStartElement(this.ebmsPrefix + ":UserMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!StringHelper2.Ha(this.mpc)) {
				writer.WriteAttributeString("mpc", "", this.mpc);
			}
			// A new id is generated unless the caller supplied one through SetMessageId. An id
			// left over from a received message (messageIdGenerated false) is therefore replaced.
			if (StringHelper2.Ha(this.messageId) || !this.messageIdGenerated) {
				string newId = this.NewMessageId();
				this.UpdateMessageId(newId);
			}
			this.Log(2, "Building UserMessage at id: " + this.messageId);
			this.Log(2, "Building MessageInfo element.");
			writer.WriteStartElement(this.ebmsPrefix + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			this.sentTimestamp = this.NewTimestamp();
			writer.WriteElementString(this.ebmsPrefix + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.sentTimestamp);
			writer.WriteElementString(this.ebmsPrefix + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.messageId);
			// Profile 1 never writes RefToMessageId and writes an empty ConversationId. Other
			// profiles use the message id as ConversationId when none is set.
			if (this.profile != 1) {
				if (!StringHelper2.Ha(refId)) {
					writer.WriteElementString(this.ebmsPrefix + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refId);
				}
			}
			this.Log(2, "Building UserMessage with RefToMessageId: " + refId);
			writer.WriteEndElement();
			this.Log(2, "Building PartyInfo element.");
			writer.WriteStartElement(this.ebmsPrefix + ":PartyInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.WriteStartElement(this.ebmsPrefix + ":From", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			for (int index = 0; index < this.fromParty.O(); index++) {
				writer.WriteStartElement(this.ebmsPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!StringHelper2.Ha(this.fromParty.m(index))) {
					writer.WriteAttributeString("type", "", this.fromParty.m(index));
				}
				writer.WriteString(this.fromParty.J(index));
				writer.WriteEndElement();
			}
			writer.WriteElementString(this.ebmsPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.fromParty.c());
			writer.WriteEndElement();
			writer.WriteStartElement(this.ebmsPrefix + ":To", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			for (int index = 0; index < this.toParty.O(); index++) {
				writer.WriteStartElement(this.ebmsPrefix + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!StringHelper2.Ha(this.toParty.m(index))) {
					writer.WriteAttributeString("type", "", this.toParty.m(index));
				}
				writer.WriteString(this.toParty.J(index));
				writer.WriteEndElement();
			}
			writer.WriteElementString(this.ebmsPrefix + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.toParty.c());
			writer.WriteEndElement();
			writer.WriteEndElement();
			this.UpdateLogForFromParty();
			this.Log(2, "Building CollaborationInfo element.");
			writer.WriteStartElement(this.ebmsPrefix + ":CollaborationInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!StringHelper2.Ha(this.agreementRefValue)) {
				writer.WriteStartElement(this.ebmsPrefix + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!StringHelper2.Ha(this.agreementRefType)) {
					writer.WriteAttributeString("type", "", this.agreementRefType);
				}
				if (!StringHelper2.Ha(this.agreementRefPmode)) {
					writer.WriteAttributeString("pmode", "", this.agreementRefPmode);
				}
				writer.WriteString(this.agreementRefValue);
				writer.WriteEndElement();
			}
			writer.WriteStartElement(this.ebmsPrefix + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!StringHelper2.Ha(this.serviceTypeValue)) {
				writer.WriteAttributeString("type", "", this.serviceTypeValue);
			}
			writer.WriteString(this.serviceValue);
			writer.WriteEndElement();
			writer.WriteElementString(this.ebmsPrefix + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.actionValue);
			if (this.profile == 1) {
				writer.WriteElementString(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", "");
			} else {
				writer.WriteElementString(this.ebmsPrefix + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", StringHelper2.Ha(this.conversationIdValue) ? this.messageId : this.conversationIdValue);
			}
			writer.WriteEndElement();
			if (this.GetMessageProperties() != null && this.messageProperties.Count > 0) {
				this.Log(2, "Building MessageProperties element.");
				writer.WriteStartElement(this.ebmsPrefix + ":MessageProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				for (int index = 0; index < this.messageProperties.Count; index++) {
					PropertyItem property = (PropertyItem)this.messageProperties[index];
					writer.WriteStartElement(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.WriteAttributeString("name", "", property.p());
					if (!StringHelper2.Ha(property.U())) {
						writer.WriteAttributeString("type", "", property.U());
					}
					writer.WriteString(property.b());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			this.Log(2, "Building PayloadInfo element.");
			writer.WriteStartElement(this.ebmsPrefix + ":PayloadInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			MessagePartition rootPart = null;
			// Root selection: with attachXmlFiles off and a profile other than 1, the first
			// payload without an href whose MIME type passes MimePart3.IU gets an empty href and
			// becomes the SOAP body. Every other payload without an href gets a new content id.
			bool attachAll = this.attachXmlFiles || this.profile == 1;
			for (int index = 0; this.GetPayloads() != null && index < this.payloads.Count; index++) {
				MessagePartition part = (MessagePartition)this.payloads[index];
				if (!part.dor()) {
					continue;
				}
				if (StringHelper2.Ha(part.doj())) {
					if (!(attachAll || rootPart != null || !MimePart3.IU(part.dPe()))) {
						part.X("");
						rootPart = part;
					} else {
						part.X(this.NewContentId());
					}
				}
				writer.WriteStartElement(this.ebmsPrefix + ":PartInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!StringHelper2.Ha(part.doj())) {
					writer.WriteAttributeString("href", "", "cid:" + part.doj());
				}
				writer.WriteStartElement(this.ebmsPrefix + ":PartProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				ObjectList2 properties = new ObjectList2();
				// With compression on, each part gets a CompressionType property and its
				// compressed flag and type set, unless its MIME type passes IU while
				// compressXmlPayloads is false.
				if (this.GetCompressionType() == 1) {
					if (!(MimePart3.IU(part.dPe()) && !this.compressXmlPayloads)) {
						PropertyItem compression = new PropertyItem("CompressionType", "application/gzip");
						properties.Add(compression);
						part.Lm(true);
						part.t("application/gzip");
					}
				}
				if (!StringHelper2.Ha(part.dPe())) {
					PropertyItem mimeType = new PropertyItem("MimeType", part.dPe());
					properties.Add(mimeType);
				}
				if (part.dod() > 0) {
					properties.AddRange((ICollection)part.doQ());
				}
				// Properties are written in this order: CompressionType, MimeType, the part's own
				// properties, then the filename property when one is configured.
				for (int propertyIndex = 0; propertyIndex < properties.Count; propertyIndex++) {
					PropertyItem property = (PropertyItem)properties[propertyIndex];
					writer.WriteStartElement(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.WriteAttributeString("name", "", property.p());
					writer.WriteString(property.b());
					writer.WriteEndElement();
				}
				if (!StringHelper2.Ha(this.filenameProperty)) {
					writer.WriteStartElement(this.ebmsPrefix + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.WriteAttributeString("name", "", this.filenameProperty);
					writer.WriteString(part.dPz());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
			this.Log(2, "UserMessage XML is ready. Starting to build SOAP message");
			for (int index = 0; this.GetPayloads() != null && index < this.payloads.Count; index++) {
				MessagePartition part = (MessagePartition)this.payloads[index];
				if (!part.dor()) {
					continue;
				}
				MimePart3 mimePart = null;
				CmsContent source = null;
				bool ownsSource = false;
				// The content source is chosen in order: a file path, opened as a stream when the
				// part is compressed; then the part's stream; then its byte data. ownsSource marks
				// streams opened here so that only they are closed.
				if (!StringHelper2.Ha(part.dPa())) {
					if (part.dos()) {
						mimePart = new MimePart3();
						mimePart.D(this.tempPath);
						mimePart.MX(this.SendResponse());
						ownsSource = true;
						try {
							source = new FileReader(part.dPa());
						} catch (FileNotFoundException) {
							mimePart.kr();
							this.Log(0, "Error opening file to compress.");
							throw new PgpException(1221, "Input file not found: " + part.dPa());
						}
					} else {
						mimePart = new MimePart3(part.dPa());
						mimePart.D(this.tempPath);
						mimePart.MX(this.SendResponse());
						string contentId = part.doj();
						if (StringHelper2.Ha(contentId)) {
							contentId = XmlHelper.U();
						}
						mimePart.X(contentId);
					}
				} else {
					mimePart = new MimePart3();
					mimePart.D(this.tempPath);
					mimePart.MX(this.SendResponse());
					source = part.dPB();
					if (source != null) {
						mimePart.MZ(source);
					} else {
						try {
							mimePart.ID(part.dPf());
						} catch (PgpException) {
							mimePart.kr();
							throw new PgpException(1224, "Error setting content for data at index " + index + " .");
						}
					}
				}
				mimePart.Is(this.closeStreamAfterProcessing);
				mimePart.X(part.doj());
				mimePart.H(part.dPe());
				// The root part is serialised into the message as the root SOAP bytes and is not
				// added as an attachment.
				if (object.ReferenceEquals(part, rootPart)) {
					ByteBuffer2 buffer = new ByteBuffer2();
					mimePart.W(buffer);
					message.SetRootSoapBytes(buffer.b());
					mimePart.kr();
					if ((ownsSource || this.closeStreamAfterProcessing) && source != null) {
						try {
							source.djr();
						} catch (IOException) {
							this.Log(0, "Error closing file stream.");
						}
					}
				} else {
					mimePart.A(this.GetQuoteFilename());
					mimePart.Ig(part.dPz());
					mimePart.Ib(part.dPz());
					// Compressed parts are gzipped in 4096-byte chunks into a TransformStream,
					// which then replaces the part content. The content type becomes the part's
					// compression type, the application/gzip value set earlier.
					if (part.dos()) {
						TransformStream compressed = new TransformStream(this.tempPath, "");
						if (source == null) {
							source = new CmsContentInfo(part.dPf());
						}
						DeflateWriter gzip = new DeflateWriter(compressed.F());
						try {
							try {
								byte[] chunk = new byte[4096];
								while (true) {
									int read = source.dPM(chunk);
									if (read <= 0) {
										gzip.djr();
										break;
									}
									gzip.uu(chunk, 0, read);
								}
							} catch (IOException ex) {
								mimePart.kr();
								this.Log(0, "Error compressing file.");
								throw new PgpException(ex, 1222, "Error compressing file.");
							}
						} finally {
							if (ownsSource && source != null) {
								try {
									source.djr();
								} catch (IOException) {
									this.Log(0, "Error closing file stream.");
								}
							}
						}
						compressed.G();
						if (this.closeStreamAfterProcessing) {
							mimePart.ka();
						} else {
							mimePart.MZ(null);
						}
						mimePart.MO(compressed);
						mimePart.H(part.dPw());
					}
					message.XX().Add(mimePart);
				}
			}
			this.Log(1, "Finished building user message.");
		}

		/// <summary>
		/// Builds the receipt XML for the message refMessageId. With non-repudiation and signature
		/// references present, it lists each signed Reference; otherwise it copies the UserMessage.
		/// The result is stored in receipt.
		/// </summary>
		private void BuildReceiptMessage(string refMessageId, string soapMessage, string securityPath) {
			this.receipt = new ReceiptInfo();
			this.receipt.A(refMessageId);
			TextXmlWriter writer = new TextXmlWriter(this, ((CryptoSettings)this).x);
			writer.SetNewLine("");
			writer.SetIndentString("");
			writer.WriteStartElement(this.ebmsPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			DavXmlReader reader = new DavXmlReader(this, ((CryptoSettings)this).x);
			reader.qm(true);
			reader.due(soapMessage);
			// When no security path was given, the default header Security element is used if it
			// exists.
			if (StringHelper2.Ha(securityPath)) {
				if (reader.qh("/Envelope/Header/Security")) {
					securityPath = "/Envelope/Header/Security";
				}
			}
			string referencePath = securityPath + "/Signature/SignedInfo/Reference";
			if (this.useNonRepudiation && !StringHelper2.Ha(securityPath) && reader.qh(referencePath)) {
				XmlElement reference = reader.qy(referencePath);
				writer.WriteStartElement("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				XmlElement signedInfo = reference.Z();
				int referenceCount = 0;
				// Each Reference becomes one MessagePartNRInformation. With TransformReceipt, it
				// is canonicalised by its 1-based position; for example, the third Reference uses
				// "Reference[3]".
				for (int index = 0; index < signedInfo.CN(); index++) {
					reference = signedInfo.LO(index);
					if (reference.q("Reference")) {
						referenceCount++;
						writer.WriteStartElement("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						if (this.GetTransformReceipt()) {
							writer.WriteRaw(XmlHelper.A(soapMessage, referencePath + "[" + referenceCount + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						} else {
							writer.WriteRaw(reader.F(reference.U(), reference.N()));
						}
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			} else {
				XmlElement userMessage = reader.qy("/Envelope/Header/Messaging/UserMessage");
				// Without signature references the original UserMessage is mandatory, and its
				// absence throws 1205.
				if (userMessage == null) {
					this.Log(0, "Unknown original message.");
					throw new PgpException(1205, "Unknown original message.");
				}
				if (this.GetTransformReceipt()) {
					writer.WriteRaw(XmlHelper.F(soapMessage, userMessage.D(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				} else {
					writer.WriteRaw(reader.F(userMessage.U(), userMessage.N()));
				}
			}
			writer.WriteEndDocument();
			this.receipt.J(StringHelper2.aH(writer.GetBuffer()));
		}

		/// <summary>
		/// Returns 1 when the marker file already exists, 0 when it was created, and 2 in every
		/// other case, including failures, create being false, or TryReadKeyed declining the key.
		/// Exceptions are logged at DEBUG and end up as 2.
		/// </summary>
		private int CheckMessageIdFile(bool create, string key, string data) {
			try {
				string directory = this.GetLogDirectory();
				directory = directory.Trim();
				// One trailing slash or backslash is removed before the separator from
				// FileHandle.S() is appended, so "logs/" and "logs" give the same path.
				if (directory.EndsWith("\\", StringComparison.Ordinal) || directory.EndsWith("/", StringComparison.Ordinal)) {
					directory = StringHelper2.Cg(directory, 0, directory.Length - 1);
				}
				HeaderWriter path = new HeaderWriter();
				path.dCL(directory + FileHandle.S());
				if (this.TryReadKeyed(path, key)) {
					FileHandle file = new FileHandle(path.W());
					if (file.c()) {
						return 1;
					}
					if (create && file.GH()) {
						CmsContent stream = null;
						try {
							// data only decides whether content is written. The bytes written come
							// from the file's own name (file.D()), and an empty data argument
							// still returns 0.
							if (!StringHelper2.Ha(data)) {
								stream = new CertificateFileWriter(file);
								stream.dPz(StringHelper2.aY(file.D()));
								stream.djs();
								stream.djr();
								stream = null;
							}
						} catch (Exception) {
							if (stream != null) {
								stream.djr();
							}
							file.W();
							return 2;
						}
						return 0;
					}
				}
			} catch (Exception ex) {
				this.Log(2, PgpException.D(ex));
			}
			return 2;
		}

		/// <summary>
		/// Same format as NewMessageId: an XmlHelper.U() value, then "@", then idDomain.
		/// </summary>
		private string NewContentId() {
			return XmlHelper.U() + "@" + this.GetIdDomain();
		}

		private string NewMessageId() {
			return XmlHelper.U() + "@" + this.GetIdDomain();
		}

		private string NewTimestamp() {
			return XmlHelper.c();
		}

		/// <summary>
		/// Does nothing when the id is unchanged or there is no logger. Log files are renamed only
		/// for received ids and only when a log format contains %messageid%.
		/// </summary>
		private void UpdateMessageId(string newId) {
			if (newId.Equals(this.messageId) || this.GetLogWriter() == null) {
				return;
			}
			this.messageId = newId;
			string logFormat = this.logWriter.O();
			logFormat = logFormat.ToLower(CultureInfo.InvariantCulture);
			string fileFormat = this.GetLogFileNameFormat();
			fileFormat = fileFormat.ToLower(CultureInfo.InvariantCulture);
			if ((logFormat.Contains("%messageid%") || fileFormat.Contains("%messageid%")) && !this.messageIdGenerated) {
				this.RenameLogFiles();
			}
		}

		/// <summary>
		/// The logger re-resolves its file name. If the name changed, every file in the old
		/// directory is renamed to the new base name, keeping the part from its first '.'; for
		/// example, "old.log" becomes newName + ".log". An existing target is deleted first, and a
		/// directory left behind is removed.
		/// </summary>
		private void RenameLogFiles() {
			string oldDirectory = this.GetLogDirectory();
			string oldFile = this.GetLogFile();
			this.logWriter.t();
			this.logWriter.l();
			if (oldFile.Equals(this.GetLogFile())) {
				return;
			}
			FileHandle newFile = new FileHandle(this.GetLogFile());
			string newName = newFile.D();
			FileHandle directory = new FileHandle(oldDirectory);
			FileHandle[] files = directory.GP();
			for (int index = 0; index < files.Length; index++) {
				string name = files[index].D();
				string extension = StringHelper2.Gb(name, name.IndexOf('.'));
				FileHandle target = new FileHandle(this.GetLogDirectory(), newName + extension);
				if (!target.D().Equals(name)) {
					if (target.c()) {
						target.W();
					}
					DictionaryHelper.N(files[index], target);
				}
			}
			if (!this.GetLogDirectory().Equals(oldDirectory)) {
				directory.W();
			}
		}

		/// <summary>
		/// Same renaming as UpdateMessageId, triggered when a log format contains %as4from%.
		/// </summary>
		private void UpdateLogForFromParty() {
			string logFormat = this.logWriter.O();
			logFormat = logFormat.ToLower(CultureInfo.InvariantCulture);
			string fileFormat = this.GetLogFileNameFormat();
			fileFormat = fileFormat.ToLower(CultureInfo.InvariantCulture);
			if (logFormat.Contains("%as4from%") || fileFormat.Contains("%as4from%")) {
				this.RenameLogFiles();
			}
		}

		/// <summary>
		/// Reads one SignalMessage. Errors are queued, a PullRequest fills the pull fields, and
		/// receipts are built. The signal's id and timestamp go to the error fields first, the pull
		/// fields second, and the receipt fields otherwise.
		/// </summary>
		private void ParseSignalMessage(DavXmlReader reader, XmlElement signalMessage, int signalIndex) {
			if (signalMessage == null) {
				return;
			}
			this.Log(2, "Found SignalMessage element.");
			string signalId = "";
			string signalTimestamp = "";
			string signalRefId = "";
			bool hasError = false;
			bool hasPullRequest = false;
			int receiptCount = 0;
			ReceiptInfo receiptMessage = null;
			for (int index = 0; index < signalMessage.CN(); index++) {
				XmlElement child = signalMessage.LO(index);
				if (child.q("MessageInfo")) {
					this.Log(2, "Found MessageInfo element.");
					signalId = this.GetChildText(child, "MessageId", true);
					signalTimestamp = this.GetChildText(child, "Timestamp", true);
					signalRefId = this.GetChildText(child, "RefToMessageId", false);
					this.Log(2, "\tMessageId: " + signalId + ", Timestamp: " + signalTimestamp);
					if (!StringHelper2.Ha(signalRefId)) {
						this.Log(2, "\tRefToMessageId: " + signalRefId);
					}
				} else if (child.q("Error")) {
					this.receivedMessageTypes |= 8;
					hasError = true;
					this.Log(2, "Found Error element.");
					ErrorInfo error = this.ParseError(child);
					// The error takes the MessageInfo RefToMessageId read so far, which is only
					// set if MessageInfo came first. A refToMessageInError attribute overrides it.
					error.Y(signalRefId);
					string refInError = this.GetAttributeValue(child, "refToMessageInError", false);
					if (!StringHelper2.Ha(refInError)) {
						error.Y(refInError);
					}
					this.errors.Add(error);
					error.l(false);
					this.Log(2, "\t@errorCode: " + error.k() + ", @severity: " + As4EdiComponent.FormatSeverity(error.F()) + ", Description: " + error.W());
				} else if (child.q("PullRequest")) {
					this.receivedMessageTypes |= 1;
					hasPullRequest = true;
					this.ParsePullRequest(reader, child);
				} else if (child.q("Receipt")) {
					receiptCount++;
					this.receivedMessageTypes |= 4;
					receiptMessage = this.BuildReceipt(reader, child, signalIndex, receiptCount);
				} else {
					this.Log(2, "Unknown element " + child.G());
				}
			}
			if (hasError) {
				this.errorMessageId = signalId;
				this.errorTimestamp = signalTimestamp;
			} else if (hasPullRequest) {
				this.pullMessageId = signalId;
				this.pullTimestamp = signalTimestamp;
			} else {
				this.receiptMessageId = signalId;
				this.receiptTimestamp = signalTimestamp;
				// Only the last receipt in this signal receives the signal's RefToMessageId, and
				// only when the signal holds no Error or PullRequest.
				if (receiptMessage != null) {
					receiptMessage.A(signalRefId);
				}
			}
		}

		/// <summary>
		/// Clears only the user-message fields; signal results and queued errors are left to
		/// ResetPendingState.
		/// </summary>
		private void ClearUserMessageState() {
			this.messageId = "";
			this.parsedMessageId = "";
			this.timestamp = "";
			this.refToMessageId = "";
			this.fromParty.V();
			this.toParty.V();
			this.agreementRefValue = "";
			this.agreementRefType = "";
			this.agreementRefPmode = "";
			this.serviceValue = "";
			this.serviceTypeValue = "";
			this.actionValue = "";
			this.conversationIdValue = "";
			this.messageProperties.Clear();
			this.payloads.Clear();
		}

		/// <summary>
		/// Does nothing when asyncReceiptInfoDir is unset and creates the directory when needed.
		/// Write failures become 1215. The finally close runs even after the explicit close and
		/// ignores IO errors.
		/// </summary>
		private void SaveAsyncReceiptInfo(string fileName, string data) {
			if (StringHelper2.Ha(this.asyncReceiptInfoDir)) {
				return;
			}
			FileHandle directory = new FileHandle(this.asyncReceiptInfoDir);
			if (!directory.Gt()) {
				directory.GQ();
			}
			FileHandle file = new FileHandle(directory.GG(), fileName);
			CertificateFileWriter writer = null;
			try {
				try {
					writer = new CertificateFileWriter(file, false);
					writer.dPz(StringHelper2.aY(data));
					writer.djs();
					writer.djr();
				} catch (FileNotFoundException ex) {
					this.Log(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
					throw new PgpException(ex, 1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
				} catch (IOException ex) {
					this.Log(0, "Error saving data to AsyncReceiptInfoDir.");
					throw new PgpException(ex, 1215, "Error saving data to AsyncReceiptInfoDir.");
				}
			} finally {
				if (writer != null) {
					try {
						writer.djr();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Returns "" when the directory is unset or missing, the name fails
		/// IsAsyncReceiptFileName, or the file is missing. Read failures become 1216.
		/// </summary>
		private string ReadAsyncReceiptInfo(string fileName) {
			if (StringHelper2.Ha(this.asyncReceiptInfoDir)) {
				return "";
			}
			if (!this.IsAsyncReceiptFileName(fileName)) {
				return "";
			}
			FileHandle directory = new FileHandle(this.asyncReceiptInfoDir);
			if (!directory.Gt()) {
				return "";
			}
			FileHandle file = new FileHandle(directory.GG(), fileName);
			if (!file.GD()) {
				return "";
			}
			FileReader reader = null;
			try {
				reader = new FileReader(file);
				byte[] chunk = new byte[4096];
				TextBuilder2 buffer = new TextBuilder2();
				// Reads in 4096-byte chunks while djg() reports more data, appending each chunk
				// through buffer.R.
				while (reader.djg() > 0) {
					int read = reader.dPM(chunk);
					if (read <= 0) {
						break;
					}
					buffer.R(chunk, read);
				}
				return buffer.b();
			} catch (FileNotFoundException ex) {
				this.Log(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
				throw new PgpException(ex, 1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
			} catch (IOException ex) {
				this.Log(0, "Error reading data from AsyncReceiptInfoDir.");
				throw new PgpException(ex, 1216, "Error reading data from AsyncReceiptInfoDir.");
			} finally {
				if (reader != null) {
					try {
						reader.djr();
					} catch (IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Looks up the file that ParseSignalOrUserMessage saved under "&lt;id&gt;.msg".
		/// </summary>
		private string LoadOriginalMessage(string id) {
			return this.ReadAsyncReceiptInfo(id + ".msg");
		}

		/// <summary>
		/// Applies the same directory and name checks as ReadAsyncReceiptInfo before deleting. A
		/// missing file is not an error.
		/// </summary>
		private void DeleteOriginalMessage(string id) {
			string fileName = id + ".msg";
			if (StringHelper2.Ha(this.asyncReceiptInfoDir)) {
				return;
			}
			if (!this.IsAsyncReceiptFileName(fileName)) {
				return;
			}
			FileHandle directory = new FileHandle(this.asyncReceiptInfoDir);
			if (!directory.Gt()) {
				return;
			}
			FileHandle file = new FileHandle(directory.GG(), fileName);
			if (file.GD()) {
				file.W();
			}
		}

		private bool IsAsyncReceiptFileName(string fileName) {
			if (fileName.IndexOf('/') >= 0 || fileName.IndexOf('\\') >= 0) {
				return false;
			}
			try {
				char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
				string basePath = Path.GetFullPath(this.asyncReceiptInfoDir);
				string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
				string parent = Path.GetDirectoryName(fullPath);
				return parent != null && string.Equals(parent.TrimEnd(separators), basePath.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Walks the list backwards so that RemoveAt never shifts an entry that has not been
		/// visited yet. Errors whose t() is false are dropped.
		/// </summary>
		protected internal void ClearReceiptState() {
			for (int index = this.errors.Count - 1; index >= 0; index--) {
				if (!((ErrorInfo)this.errors[index]).t()) {
					this.errors.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Saves the message as "&lt;MessageId&gt;.msg" when it holds a UserMessage and
		/// asyncReceiptInfoDir is set, so that ValidateReceipt can later match an asynchronous
		/// receipt.
		/// </summary>
		protected internal void ParseSignalOrUserMessage(string soapMessage) {
			if (StringHelper2.Ha(this.GetAsyncReceiptDirectoryValue())) {
				return;
			}
			DavXmlReader reader = new DavXmlReader(null, new object());
			reader.qm(true);
			reader.due(soapMessage);
			string userMessagePath = "/Envelope/Header/Messaging/UserMessage";
			if (reader.qh(userMessagePath)) {
				XmlElement userMessage = reader.qy(userMessagePath);
				string id = XmlHelper.D(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				this.SaveAsyncReceiptInfo(id + ".msg", soapMessage);
			}
		}

		/// <summary>
		/// Messages above logLevel are dropped; for example, at level 1 a DEBUG (2) message is
		/// skipped. The rest go to the ".log" file when the session enables "log", and to
		/// WriteGroupPair in every case, prefixed with the component name.
		/// </summary>
		protected internal void Log(int level, string message) {
			if (level > this.GetLogLevel()) {
				return;
			}
			if (this.GetLogWriter() != null && this.ebmsSession.IsLogEnabled("log")) {
				this.logWriter.c(".log", "[" + As4EdiComponent.FormatLogLevel(level) + "]" + message + "\r\n");
			}
			this.WriteGroupPair(As4EdiComponent.FormatLogLevel(level), "[" + this.componentName + "]" + message);
		}

		/// <summary>
		/// Returns "" for a missing optional child; a missing required child throws 1201 through
		/// GetChild.
		/// </summary>
		protected internal string GetChildText(XmlElement parent, string name, bool required) {
			XmlElement child = this.GetChild(parent, name, required);
			return child != null ? child.Cb() : "";
		}

		/// <summary>
		/// The thrown 1201 is not queued as a processing error here, so callers that need an ebMS
		/// error must call AddProcessingError themselves.
		/// </summary>
		protected internal XmlElement GetChild(XmlElement parent, string name, bool required) {
			XmlElement child = parent.LS(name);
			if (child == null && required) {
				throw new PgpException(1201, "The " + name + " element is REQUIRED.");
			}
			return child;
		}

		/// <summary>
		/// The first attribute accepted by I(name) wins. A missing required attribute throws 1201,
		/// and a missing optional one returns "".
		/// </summary>
		protected internal string GetAttributeValue(XmlElement element, string name, bool required) {
			XmlAttribute found = null;
			for (int index = 0; index < element.T.Count; index++) {
				if (((XmlAttribute)element.T[index]).I(name)) {
					found = (XmlAttribute)element.T[index];
					break;
				}
			}
			if (found == null && required) {
				throw new PgpException(1201, "The " + name + " attribute is REQUIRED.");
			}
			return found == null ? "" : found.Y();
		}

		public static string FormatLogLevel(int level) {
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
		/// Any value other than "failure" maps to 0, so a misspelt severity is treated as a
		/// warning.
		/// </summary>
		public static int ParseSeverity(string value) {
			if (HttpTransport.U(value, "warning")) {
				return 0;
			}
			if (HttpTransport.U(value, "failure")) {
				return 1;
			}
			return 0;
		}

		public static string FormatSeverity(int severity) {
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
		/// Reads one line only, up to CR or LF, and stops at end of stream. After a CR, one more
		/// character is consumed to skip the LF; for example, "ab\r\ncd" returns "ab" and leaves
		/// the stream at "cd".
		/// </summary>
		protected internal static string ReadAllText(CmsContent stream) {
			StringBuilder line = new StringBuilder();
			int ch = stream.djQ();
			while (ch >= 0) {
				if (ch == 13) {
					stream.djQ();
					break;
				}
				if (ch == 10) {
					break;
				}
				line.Append((char)ch);
				ch = stream.djQ();
			}
			return line.ToString();
		}

		/// <summary>
		/// Empty hook that Log calls for every message passing the level filter; derived classes
		/// override it to surface log lines.
		/// </summary>
		public virtual void WriteGroupPair(string level, string message) {
		}

		/// <summary>
		/// Forwards data to WriteGroupPair only when writeLogFilesToEvent is on.
		/// </summary>
		public void ReadKeyedBytes(string level, byte[] data) {
			if (this.writeLogFilesToEvent) {
				this.WriteGroupPair(level, StringHelper2.Ux(data));
			}
		}

		/// <summary>
		/// Ignores its arguments and copies the encryption and rollover certificates into the
		/// session.
		/// </summary>
		public virtual void WriteGroupQuad(string z, string ap, string aq, string be) {
			this.ebmsSession.BU(this.encryptionCert);
			this.ebmsSession.SetSigningCertificate(this.rolloverCert);
		}

		public virtual void WriteGroupBlob(string z, string ap, string aq, byte[] be) {
			this.ebmsSession.BJ(this.GetEncryptionCertAlt());
		}

		public virtual void WriteGroupMixed(string z, string[] ap, string aq, bool[] be) {
		}

		public void SetEbmsPrefix(string value) {
			this.ebmsPrefix = value;
		}

		public string GetEbmsPrefix() {
			return this.ebmsPrefix;
		}

		public void SetSoapPrefix(string value) {
			this.soapPrefix = value;
		}

		public string GetSoapPrefix() {
			return this.soapPrefix;
		}

		public void SetMpc(string value) {
			this.logWriter.V(value);
		}

		public string GetLogDirectory() {
			return this.logWriter.b();
		}

		public string GetLogFile() {
			return this.logWriter.I();
		}

		/// <summary>
		/// Appends one path segment for key. "AS4From" uses the first From PartyId with ':'
		/// replaced by '_', or an XmlHelper.U() value when there is none. "MessageId" generates and
		/// stores an id if none exists, and "receiptMessageId" uses the receipt id. Any other key
		/// returns false.
		/// </summary>
		public virtual bool TryReadKeyed(HeaderWriter path, string key) {
			if (StringHelper2.GM(key, "AS4From")) {
				if (this.fromParty.O() > 0) {
					string partyId = this.fromParty.J(0);
					partyId = partyId.Replace(":", "_");
					path.dCL(partyId);
				} else {
					path.dCL(XmlHelper.U());
				}
				return true;
			}
			string value = null;
			if (StringHelper2.GM(key, "MessageId")) {
				if (StringHelper2.Ha(this.messageId)) {
					this.messageId = this.NewMessageId();
				}
				value = this.messageId;
			}
			if (StringHelper2.GM(key, "receiptMessageId")) {
				value = this.receiptMessageId;
			}
			if (StringHelper2.Ha(value)) {
				return false;
			}
			// One leading '<' and one trailing '>' are excluded before StringHelper2.Cg; for
			// "<ab@x>" that means start 1 and end 5. The result is encoded by
			// PartnerProfile.EncodeDirectoryName and wrapped in braces.
			int start = 0;
			if (value.Length > 0 && value[0] == '<') {
				start++;
			}
			int end = value.Length;
			if (value[end - 1] == '>') {
				end--;
			}
			value = StringHelper2.Cg(value, start, end);
			path.dCL("{" + PartnerProfile.EncodeDirectoryName(value) + "}");
			return true;
		}

		public string GetTempDirectory() {
			return this.attachedFilesDir;
		}

		public void SetTempDirectory(string value) {
			this.attachedFilesDir = value;
		}

		public string GetPullMessageIdValue() {
			return this.pullMessageId;
		}

		public bool GetCloseStreamAfterProcessing() {
			return this.compressXmlPayloads;
		}

		public void SetCloseStreamAfterProcessing(bool value) {
			this.compressXmlPayloads = value;
		}

		public string GetIdDomain() {
			return this.idDomain;
		}

		public override int GetLogLevel() {
			return this.logLevel;
		}

		/// <summary>
		/// Only 0 (ERROR), 1 (INFO) and 2 (DEBUG) are accepted; other values throw 1223 and leave
		/// the level unchanged. The session copy is kept in step.
		/// </summary>
		public override void SetLogLevel(int level) {
			if (level < 0 || level > 2) {
				throw new PgpException(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			this.logLevel = level;
			if (this.GetEbmsSession() != null) {
				this.ebmsSession.SetLogLevel(level);
			}
		}

		public void SetRequireEncryption(bool value) {
			this.requireEncryption = value;
		}

		public void SetRequireSignature(bool value) {
			this.requireSignature = value;
		}

		/// <summary>
		/// Despite their names, this accessor and the ones down to GetRolloverCertSubject read and
		/// write password, passwordType and userName. BuildMessaging sends those as the username
		/// token; the rolloverCertStore fields are separate.
		/// </summary>
		public void SetRolloverCertStore(string value) {
			this.password = value;
		}

		public string GetRolloverCertStore() {
			return this.password;
		}

		public void SetRolloverCertStoreType(int value) {
			this.passwordType = value;
		}

		public int GetRolloverCertStoreType() {
			return this.passwordType;
		}

		public void SetRolloverCertSubject(string value) {
			this.userName = value;
		}

		public string GetRolloverCertSubject() {
			return this.userName;
		}

		public bool GetUseNonce() {
			return this.useNonce;
		}

		public void SetUseNonce(bool value) {
			this.useNonce = value;
		}

		public Certificate GetRolloverCert() {
			return this.rolloverCert;
		}

		public void SetRolloverCert(Certificate value) {
			this.rolloverCert = value;
		}

		public Certificate GetRolloverSigningCert() {
			return this.rolloverSigningCert;
		}

		public void SetRolloverSigningCert(Certificate value) {
			this.rolloverSigningCert = value;
		}
	}
}
