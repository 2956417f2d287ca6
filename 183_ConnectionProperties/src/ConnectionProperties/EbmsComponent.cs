/*
 * Implements an ebMS 3 / AS4-style messaging component. It holds the sending and receiving
 * settings, parses the Messaging header of a received SOAP envelope, writes each payload part to a
 * stream, a file or memory, and builds a Receipt signal for a received user message. Receiving
 * runs in a fixed order. ReadMessage gives the input stream to the WsSecurityProcessor and parses
 * the header. ParseReceivedMessage then processes the security header, checks duplicates and
 * policy, and calls ReadPayloadParts, which ends by calling CreateReceipt. The receiveState field
 * records how far this has gone, so repeated calls are skipped. Settings are read and written
 * either through accessor pairs or through the key/value entries of processConfigOption.
 */
using System;

namespace ConnectionProperties {
	/// <summary>
	/// Subclasses extend it through the virtual WriteLog, Prepare* and ReadPayloadParts members.
	/// WriteLog does nothing here, so log text reaches an event only when a subclass overrides it.
	/// </summary>
	internal abstract class EbmsComponent : HttpRequestClient, IEdiSink, SecurityEventHandler {
		/// <summary>
		/// Loaded only when the RolloverCertSubject setting is written. It uses the
		/// RolloverCertStore, password and type values set before that. ParseReceivedMessage and
		/// PrepareSigning give it to the builder as its encryption certificate.
		/// </summary>
		private Certificate rolloverCertificate;
		private Certificate rolloverSigningCertificate;
		private String componentName = "";
		private String agreementName = "";
		private String storeDirectory = "";
		/// <summary>
		/// Set to 1 by each of profiles 1, 2 and 3, and set back to 0 by reinitialize.
		/// </summary>
		private int messageMode = 0;
		private bool compressXmlPayloads = true;
		private String encryptionAlgorithm = "AES128GCM";
		/// <summary>
		/// Always stored as a full XML Encryption identifier after SetKeyEncryptionAlgorithm has
		/// expanded any short name it recognises.
		/// </summary>
		private String keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
		private String keyAgreementMethod = "";
		private String keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private String keyDerivationDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
		private String rsaHashAlgorithm = "SHA256";
		private String referenceHashAlgorithm = "SHA256";
		private String mgf1HashAlgorithm = "SHA256";
		private String oaepParams = "";
		/// <summary>
		/// When true, ParseReceivedMessage requires a log directory and checks for message-id
		/// marker files there, and ReadPayloadParts creates those files afterwards.
		/// </summary>
		private bool detectDuplicates = false;
		/// <summary>
		/// Set to true by ParseReceivedMessage when a marker file for one of the received ids
		/// already exists. The message is still processed after that.
		/// </summary>
		private bool duplicateDetected = false;
		/// <summary>
		/// Text placed after the '@' in ids from GenerateMessageId. It is changed through the
		/// IdRight setting.
		/// </summary>
		private String messageIdDomain = "edi-vendor";
		private String soapPrefix = "soapenv";
		private String ebPrefix = "eb3";
		/// <summary>
		/// ReadMessage tolerates input errors in mode 2, and in mode 1 when the text is empty or
		/// "200 OK". ReadPayloadParts never builds a receipt in mode 2.
		/// </summary>
		internal protected int operationMode = 0;
		internal protected int profile = 0;
		internal protected String MessageId = "";
		internal protected String LastMessageId = "";
		internal protected String MessageTimestamp = "";
		internal protected String RefToMessageId = "";
		/// <summary>
		/// When true, UpdateMessageId does not rename log files to follow the id.
		/// </summary>
		internal protected bool MessageIdGenerated = false;
		internal protected String MessageTimestampSent = "";
		internal protected String PullMessageId = "";
		internal protected String PullTimestamp = "";
		internal protected String PullRefToMessageId = "";
		internal protected String PullConversationId = "";
		internal protected String PullAgreementRef = "";
		internal protected String PullService = "";
		internal protected String PullServiceType = "";
		internal protected String PullAction = "";
		internal protected String ReceiptMessageId = "";
		internal protected String ReceiptTimestamp = "";
		internal protected String ErrorMessageId = "";
		internal protected String ErrorTimestamp = "";
		internal protected String PartnerName = "";
		internal protected String PartnerRole = "";
		/// <summary>
		/// reinitialize and ClearUserMessageInfo call O() on these same two objects instead of
		/// creating new ones. References returned by GetFromParty and GetToParty therefore remain
		/// the live instances.
		/// </summary>
		internal protected PartyEndpoint fromParty = new PartyEndpoint(true);
		internal protected PartyEndpoint toParty = new PartyEndpoint(false);
		internal protected String AgreementRef = "";
		internal protected String AgreementRefType = "";
		internal protected String AgreementRefPMode = "";
		internal protected String ServiceName = "";
		internal protected String ServiceType = "";
		internal protected String Action = "";
		internal protected String ConversationId = "";
		internal protected String Mpc = "";
		internal protected bool encryptMessaging = false;
		internal protected ObjectList MessageProperties = new ObjectList();
		internal protected ObjectList PartInfos = new ObjectList();
		/// <summary>
		/// Holds ErrorSignal objects. These come from Error elements in received signals and from
		/// AddError for local failures. CheckReceiveErrors turns them into an exception.
		/// </summary>
		internal protected ObjectList Errors = new ObjectList();
		/// <summary>
		/// Replaced by BuildReceipt. ReadPayloadParts builds a receipt only when this is null or
		/// its R() test passes.
		/// </summary>
		internal protected As4MessageResult ReceiptSignal = new As4MessageResult();
		internal protected As4MessageResult signalMessage = new As4MessageResult();
		/// <summary>
		/// When true, this class closes inputStream and drops it, either after a failed read in
		/// ReadMessage or in the finally block of ParseReceivedMessage.
		/// </summary>
		internal protected bool streamOwned = false;
		private Certificate auxiliaryCertificate = null;
		private String signatureHashAlgorithm = "SHA256";
		private Certificate signingCertificate = null;
		private Certificate parsedCertificate = null;
		private ObjectList auxiliaryList = new ObjectList();
		private bool hasUserMessage = false;
		private bool closeStreamAfterProcessing = true;
		private String logOptions = "all";
		internal protected LogWriter logger = null;
		private int logLevel = 1;
		internal protected BodyStream inputStream = null;
		private byte[] pendingData = ConfigurableBase.EmptyBytes;
		internal protected ObjectList stringSettings = new ObjectList();
		internal protected bool BufferRequest = true;
		internal protected bool UseStatusCodeOnly = false;
		internal protected bool WarnOnReceiptFailure = false;
		internal protected String TempPath = "";
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private String extraHeaderValue = "";
		private int extraIntValue = 0;
		private String extraStringValue = "";
		private bool useNonce = true;
		private String filenameProperty = "";
		/// <summary>
		/// Bit flags ORed in as elements are found: 1 PullRequest, 2 UserMessage, 4 Receipt, 8
		/// Error. Only reinitialize clears them; ResetReceiveState does not.
		/// </summary>
		private int messageType = 0;
		private bool attachXmlFiles = true;
		private bool allowWarnings = false;
		/// <summary>
		/// Progress of receiving: 0 nothing read, 1 Messaging header read or deferred, 2 parsed
		/// with payload reading started, 3 receipt built. ParseReceivedMessage returns early at 2
		/// or more, and CreateReceipt returns early at 3.
		/// </summary>
		internal protected int receiveState = 0;
		internal protected WsSecurityProcessor messageBuilder = null;
		/// <summary>
		/// Holds a 1201 error from the first header parse so ParseReceivedMessage can parse the
		/// header again after the security header has been processed.
		/// </summary>
		internal protected PgpException pendingException = null;
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool forceSigningCert = true;
		private bool transformReceipt = true;
		private bool normalizeIssuerSubject = true;
		private bool buildInclusiveNamespaces = true;
		private bool quoteFilename = true;
		/// <summary>
		/// Filled from the builder's signing URIs after security processing. It can be read back
		/// through the WsseHeaderPayloadNode setting.
		/// </summary>
		private ObjectList wsseHeaderPayloadNodes = new ObjectList();
		private int contentTransferEncoding = 4;
		/// <summary>
		/// Entries are added through the SignerCACert setting and given to the builder as its
		/// signing URIs before the security header is processed.
		/// </summary>
		private ObjectList signerCaCerts = new ObjectList();
		private bool verifySignerCertChain = false;
		private int ttl = 0;
		private bool signTtl = false;
		private bool enableSendingSoap = false;
		private bool writeLogFilesToEvent = false;
		private bool enableTokenReferenceTokenType = false;
		private bool useTransformedXmlAttachment = true;
		/// <summary>
		/// Text lines such as "DebugSymmetricKey=..." that ReadMessage passes to the builder one by
		/// one through ApplyConfigText.
		/// </summary>
		private ObjectList debugSettings = new ObjectList();
		/// <summary>
		/// The three store values below must be set before the matching Rollover*Subject setting,
		/// because that setting loads the certificate at once from whatever they hold then.
		/// </summary>
		private String rolloverCertStore = "";
		private String rolloverCertStorePassword = "";
		private int rolloverCertStoreType = 0;
		private String rolloverSigningCertStore = "";
		private String rolloverSigningCertStorePassword = "";
		private int rolloverSigningCertStoreType = 0;

		/// <summary>
		/// Creates the logger and the builder and makes the builder share the logger. The setters
		/// that forward to messageBuilder, such as SetSignatureMethod and SetKeyAgreementMethod,
		/// rely on this having run. It also fixes HTTP 1.1 and a user agent string that includes
		/// the component name.
		/// </summary>
		public EbmsComponent(String name, Object owner, Object options)
			: base(owner, options) {
			this.componentName = name;
			this.logger = new LogWriter(this);
			this.messageBuilder = new WsSecurityProcessor(this, options);
			this.messageBuilder.SetLogWriter(logger);
			setHttpVersion("1.1");
			setUserAgent("IPWorks EDI " + name + " Component - www.edi-vendor.example");
			this.profile = 0;
			this.ebPrefix = "eb3";
			this.soapPrefix = "soapenv";
			this.enableSendingSoap = false;
		}

		public int GetContentTransferEncoding() {
			int result = contentTransferEncoding;
			return result;
		}

		public void SetContentTransferEncoding(int value) {
			contentTransferEncoding = value;
		}
		public String GetPullRefToMessageId() {
			String result = PullRefToMessageId;
			return result;
		}

		public void SetPullRefToMessageId(String value) {
			PullRefToMessageId = value;
		}
		public String GetPullConversationId() {
			String result = this.PullConversationId;
			return result;
		}

		public void SetPullConversationId(String value) {
			this.PullConversationId = value;
		}
		public String GetPullAgreementRef() {
			String result = PullAgreementRef;
			return result;
		}

		public void SetPullAgreementRef(String value) {
			PullAgreementRef = value;
		}
		public String GetPullService() {
			String result = PullService;
			return result;
		}

		public void SetPullService(String value) {
			PullService = value;
		}
		public String GetPullServiceType() {
			String result = this.PullServiceType;
			return result;
		}

		public void SetPullServiceType(String value) {
			this.PullServiceType = value;
		}
		/// <summary>
		/// Returns PullAction. The PullAction setting uses it as its read path.
		/// </summary>
		public String isIdle() {
			String result = this.PullAction;
			return result;
		}

		public void SetPullAction(String value) {
			this.PullAction = value;
		}
		/// <summary>
		/// Number of entries currently in wsseHeaderPayloadNodes. SetWsseHeaderPayloadNode will not
		/// write past this count.
		/// </summary>
		public int GetWsseHeaderPayloadNodesCount() {
			int result = wsseHeaderPayloadNodes.Count;
			return result;
		}

		public void AddWsseHeaderNode(int count) {
			wsseHeaderPayloadNodes.w(count);
		}
		/// <summary>
		/// Returns an empty string for an index below 0 or at or beyond the count, instead of
		/// throwing.
		/// </summary>
		public String GetWsseHeaderPayloadNode(int index) {
			String result;
			bool outOfRange = index < 0 || index >= wsseHeaderPayloadNodes.Count;
			if (!outOfRange) {
				result = (String)wsseHeaderPayloadNodes[index];
			}
			else {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Writes are ignored without error when the index is out of range. Only entries that
		/// already exist can be changed.
		/// </summary>
		public void SetWsseHeaderPayloadNode(int index, String value) {
			bool outOfRange = index < 0 || index >= wsseHeaderPayloadNodes.Count;
			if (!outOfRange) {
				wsseHeaderPayloadNodes.R(value, index);
			}
		}
		public void SetQuoteFilename(bool value) {
			quoteFilename = value;
		}
		/// <summary>
		/// Returns quoteFilename. The QuoteFilename setting uses it as its read path.
		/// </summary>
		public bool getTransferState() {
			bool result = quoteFilename;
			return result;
		}
		/// <summary>
		/// Returns normalizeIssuerSubject. The normalizeIssuerSubject setting uses it as its read
		/// path.
		/// </summary>
		public bool getHost() {
			bool result = normalizeIssuerSubject;
			return result;
		}

		public void SetNormalizeIssuerSubject(bool value) {
			normalizeIssuerSubject = value;
		}
		public bool GetTransformReceipt() {
			bool result = transformReceipt;
			return result;
		}

		public void SetTransformReceipt(bool value) {
			transformReceipt = value;
		}
		public bool GetForceSigningCert() {
			bool result = forceSigningCert;
			return result;
		}

		public void SetForceSigningCert(bool value) {
			forceSigningCert = value;
		}
		public int GetSigningTokenFormat() {
			int result = signingTokenFormat;
			return result;
		}

		public void SetSigningTokenFormat(int value) {
			signingTokenFormat = value;
		}
		public int GetEncryptionTokenFormat() {
			int result = encryptionTokenFormat;
			return result;
		}

		public void SetEncryptionTokenFormat(int value) {
			encryptionTokenFormat = value;
		}
		public String GetLogOptions() {
			String result = this.logOptions;
			return result;
		}

		/// <summary>
		/// Keeps the value and also passes it to the builder as its log filter when a builder
		/// exists. ReadMessage applies the stored value to the builder again before each read.
		/// </summary>
		public void SetLogOptions(String value) {
			this.logOptions = value;
			bool noBuilder = this.GetMessageBuilder() == null;
			if (!noBuilder) {
				messageBuilder.SetLogFilter(value);
			}
		}
		/// <summary>
		/// Taken from the logger. UpdateMessageId and UpdateLogForParty search this path for
		/// placeholders.
		/// </summary>
		public String GetLogFilePath() {
			String result = logger.F();
			return result;
		}

		public void SetAgreementName(String value) {
			this.agreementName = value;
		}

		public void SetMpc(String value) {
			this.Mpc = value;
		}

		public void SetMessageMode(int value) {
			messageMode = value;
		}

		public void SetEncryptionAlgorithm(String value) {
			encryptionAlgorithm = value;
		}

		public void SetRsaHashAlgorithm(String value) {
			this.rsaHashAlgorithm = value;
		}
		public String GetRsaHashAlgorithm() {
			String result = this.rsaHashAlgorithm;
			return result;
		}
		public String GetMgf1HashAlgorithm() {
			String result = this.mgf1HashAlgorithm;
			return result;
		}

		public void SetMgf1HashAlgorithm(String value) {
			this.mgf1HashAlgorithm = value;
		}

		public void SetOaepParams(String value) {
			oaepParams = value;
		}
		public String GetOaepParams() {
			String result = oaepParams;
			return result;
		}

		public void SetOperationMode(int value) {
			operationMode = value;
		}
		public PartyEndpoint GetFromParty() {
			PartyEndpoint result = fromParty;
			return result;
		}

		public PartyEndpoint GetToParty() {
			PartyEndpoint result = toParty;
			return result;
		}
		public Certificate GetSigningCertificate() {
			Certificate result = signingCertificate;
			return result;
		}

		public void SetConversationId(String value) {
			this.ConversationId = value;
		}

		/// <summary>
		/// Only values 0 to 3 are accepted; any other value throws 1219. Profile 0 only records the
		/// value and changes no other setting. Profile 1 turns on duplicate detection with SHA256
		/// hashing. Profile 2 also requires signing and encryption with token format 1. Profile 3
		/// switches to ECDSA-SHA256 signing with ECDH-ES key agreement and ConcatKDF over SHA-256,
		/// and clears the key-encryption algorithm.
		/// </summary>
		public void SetProfile(int value) {
			bool isValid = value == 0 || value == 1 || value == 2 || value == 3;
			if (!isValid) {
				throw new PgpException(1219, "Invalid profile value: " + value);
			}
			profile = value;
			// The checks are separate ifs, not else-ifs, but only one of them can match because
			// each compares the same value.
			isValid = (value == 1);
			if (isValid) {
				SetMessageMode(1);
				SetAttachXmlFiles(true);
				SetEncryptionAlgorithm("AES128GCM");
				this.detectDuplicates = true;
				SetSignatureMethod("SHA256");
				SetRsaHashAlgorithm("SHA256");
				SetReferenceHashAlgorithm("SHA256");
				SetMgf1HashAlgorithm("SHA256");
			}
			isValid = (value == 2);
			if (isValid) {
				SetMessageMode(1);
				SetAttachXmlFiles(true);
				SetEncryptionAlgorithm("AES128GCM");
				SetRequireEncryption(true);
				this.SetRequireSignature(true);
				SetSignatureMethod("SHA256");
				SetRsaHashAlgorithm("SHA256");
				SetReferenceHashAlgorithm("SHA256");
				SetMgf1HashAlgorithm("SHA256");
				this.SetEncryptionTokenFormat(1);
				this.SetSigningTokenFormat(1);
			}
			isValid = (value == 3);
			if (isValid) {
				SetMessageMode(1);
				SetAttachXmlFiles(true);
				SetRequireEncryption(true);
				SetEncryptionAlgorithm("AES128GCM");
				this.SetRequireSignature(true);
				SetSignatureMethod("ECDSA-SHA256");
				this.SetEncryptionTokenFormat(0);
				this.SetSigningTokenFormat(3);
				SetBuildInclusiveNamespaces(true);
				SetKeyEncryptionAlgorithm("");
				SetKeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
				SetKeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
				SetKeyDerivationDigestMethod("http://www.w3.org/2001/04/xmlenc#sha256");
			}
		}
		public ObjectList GetErrors() {
			ObjectList result = Errors;
			return result;
		}
		public String GetMessageId() {
			String result = MessageId;
			return result;
		}

		public void SetRefToMessageId(String value) {
			RefToMessageId = value;
		}

		public void SetServiceName(String value) {
			this.ServiceName = value;
		}

		public void SetServiceType(String value) {
			this.ServiceType = value;
		}

		public void SetAction2(String value) {
			this.Action = value;
		}

		public void SetAgreementRef(String value) {
			this.AgreementRef = value;
		}
		public String GetAgreementRefPMode() {
			String result = this.AgreementRefPMode;
			return result;
		}

		public void SetAgreementRefPMode(String value) {
			this.AgreementRefPMode = value;
		}
		public String GetAgreementRefType() {
			String result = this.AgreementRefType;
			return result;
		}

		public void SetAgreementRefType(String value) {
			this.AgreementRefType = value;
		}
		public void SetSignatureMethod(String value) {
			bool isShortName = !value.StartsWith("http://", System.StringComparison.Ordinal);
			messageBuilder.SetSignatureAlgorithm(value);
			String algorithm = messageBuilder.GetSignatureAlgorithm();
			if (isShortName) {
				algorithm = StringUtil.DB(algorithm, algorithm.IndexOf("#", System.StringComparison.Ordinal) + 1);
				algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				bool hasRsaPrefix = algorithm.StartsWith("RSA-", System.StringComparison.Ordinal);
				if (hasRsaPrefix) {
					algorithm = StringUtil.DB(algorithm, 4);
				}
			}
			signatureHashAlgorithm = algorithm;
		}

		public void SetParsedCertificate(Certificate value) {
			parsedCertificate = value;
		}
		public Certificate GetParsedCertificate() {
			Certificate result = parsedCertificate;
			return result;
		}

		public String GetStringSettings() {
			String result = HeaderReader.Format(stringSettings);
			return result;
		}

		/// <summary>
		/// Parses header-style text into stringSettings. GetStringSettings formats it back, and
		/// ReadMessage gives that text to the builder's ParseMimeHeaders.
		/// </summary>
		public void SetStringSettings(String value) {
			HeaderReader.ParseHeaders(stringSettings, value);
		}
		public int GetMessageType() {
			int result = messageType;
			return result;
		}

		public bool GetAttachXmlFiles() {
			bool result = attachXmlFiles;
			return result;
		}

		public void SetAttachXmlFiles(bool value) {
			attachXmlFiles = value;
		}
		public bool GetAllowWarnings() {
			bool result = allowWarnings;
			return result;
		}

		public void SetAllowWarnings(bool value) {
			allowWarnings = value;
		}
		public bool GetBuildInclusiveNamespaces() {
			bool result = buildInclusiveNamespaces;
			return result;
		}

		public void SetBuildInclusiveNamespaces(bool value) {
			buildInclusiveNamespaces = value;
		}
		public String GetReferenceHashAlgorithm() {
			String result = referenceHashAlgorithm;
			return result;
		}

		public void SetReferenceHashAlgorithm(String value) {
			referenceHashAlgorithm = value;
		}
		public String GetKeyEncryptionAlgorithm() {
			String result = keyEncryptionAlgorithm;
			return result;
		}

		/// <summary>
		/// Expands the short names RSA-v1.5, RSA-OAEP, RSA-OAEP-XMLENC11, kw-aes128, kw-aes256 and
		/// kw-aes192 to their XML Encryption identifiers, matched with StringUtil.DP. Any other
		/// value, including an empty string, is stored as given.
		/// </summary>
		public void SetKeyEncryptionAlgorithm(String value) {
			bool differs = !StringUtil.DP(value, "RSA-v1.5");
			if (!differs) {
				value = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
			}
			else {
				differs = !StringUtil.DP(value, "RSA-OAEP");
				if (!differs) {
					value = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
				}
				else {
					differs = !StringUtil.DP(value, "RSA-OAEP-XMLENC11");
					if (!differs) {
						value = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
					}
					else {
						differs = !StringUtil.DP(value, "kw-aes128");
						if (!differs) {
							value = "http://www.w3.org/2001/04/xmlenc#kw-aes128";
						}
						else {
							differs = !StringUtil.DP(value, "kw-aes256");
							if (!differs) {
								value = "http://www.w3.org/2001/04/xmlenc#kw-aes256";
							}
							else {
								differs = !StringUtil.DP(value, "kw-aes192");
								if (!differs) {
									value = "http://www.w3.org/2001/04/xmlenc#kw-aes192";
								}
							}
						}
					}
				}
			}
			keyEncryptionAlgorithm = value;
		}
		public String GetKeyAgreementMethod() {
			String result = this.keyAgreementMethod;
			return result;
		}

		/// <summary>
		/// Expands ECDH-ES, DH and DH-ES to their XML Encryption identifiers and passes the result
		/// to the builder. The stored value is then read back from the builder's GetSyncRoot rather
		/// than taken from the argument.
		/// </summary>
		public void SetKeyAgreementMethod(String value) {
			bool differs = !StringUtil.DP(value, "ECDH-ES");
			if (!differs) {
				value = "http://www.w3.org/2009/xmlenc11#ECDH-ES";
			}
			else {
				differs = !StringUtil.DP(value, "DH");
				if (!differs) {
					value = "http://www.w3.org/2001/04/xmlenc#dh";
				}
				else {
					differs = !StringUtil.DP(value, "DH-ES");
					if (!differs) {
						value = "http://www.w3.org/2009/xmlenc11#dh-es";
					}
				}
			}
			messageBuilder.SetKeyAgreementAlgorithm(value);
			this.keyAgreementMethod = messageBuilder.GetSyncRoot();
		}
		public String GetKeyDerivationMethod() {
			String result = keyDerivationMethod;
			return result;
		}

		/// <summary>
		/// Expands ConcatKDF and pbkdf2 and keeps any other value as given. The same value goes to
		/// the builder and to the field.
		/// </summary>
		public void SetKeyDerivationMethod(String value) {
			bool differs = !StringUtil.DP(value, "ConcatKDF");
			if (!differs) {
				value = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
			}
			else {
				differs = !StringUtil.DP(value, "pbkdf2");
				if (!differs) {
					value = "http://www.w3.org/2009/xmlenc11#pbkdf2";
				}
			}
			messageBuilder.SetKeyDerivationMethod(value);
			keyDerivationMethod = value;
		}
		public String GetKeyDerivationDigestMethod() {
			String result = keyDerivationDigestMethod;
			return result;
		}

		public void SetKeyDerivationDigestMethod(String value) {
			bool isShortName = !value.StartsWith("http://", System.StringComparison.Ordinal);
			if (isShortName) {
				ByteBuffer2 buffer = new ByteBuffer2();
				AlgorithmNameResolver resolver = new AlgorithmNameResolver(null, new Object());
				resolver.y(value, buffer);
				value = buffer.a();
			}
			messageBuilder.SetKeyDigestAlgorithm(value);
			keyDerivationDigestMethod = value;
		}
		public LogWriter GetLogger() {
			LogWriter result = logger;
			return result;
		}

		public WsSecurityProcessor GetMessageBuilder() {
			WsSecurityProcessor result = messageBuilder;
			return result;
		}

		/// <summary>
		/// Returns the component to its default per-message and setting state through reinitialize.
		/// </summary>
		public override void reset() {
			reinitialize();
		}

		/// <summary>
		/// Idempotent per message: once receiveState has reached 3, another call only logs at debug
		/// level. The receipt is kept in ReceiptSignal.
		/// </summary>
		public void CreateReceipt(String messageId, String messageText, String securityPath) {
			bool alreadyCreated = receiveState >= 3;
			if (alreadyCreated) {
				LogMessage(2, "The receipt is already created and will not be re-created.");
				return;
			}
			LogMessage(1, "Creating receipt.");
			BuildReceipt(messageId, messageText, securityPath);
			receiveState = 3;
			LogMessage(1, "Finished creating receipt.");
		}

		/// <summary>
		/// Every branch follows one pattern. An entry with only a name is a query and returns the
		/// current value as text, where a bool shows as "True" or "False". An entry with a value
		/// sets the option and returns "". Keys this class does not know go to the base class.
		/// </summary>
		protected internal override String processConfigOption(SettingEntry entry) {
			int index;
			if (entry.MatchesKey("BufferRequest")) {
				if (entry.IsNameOnly()) {
					return BufferRequest + "";
				}
				BufferRequest = entry.GetBool();
			}
			else if (entry.MatchesKey("UseStatusCodeOnly")) {
				if (entry.IsNameOnly()) {
					return UseStatusCodeOnly + "";
				}
				UseStatusCodeOnly = entry.GetBool();
			}
			else if (entry.MatchesKey("WarnOnReceiptFailure")) {
				if (entry.IsNameOnly()) {
					return WarnOnReceiptFailure + "";
				}
				WarnOnReceiptFailure = entry.GetBool();
			}
			else if (entry.MatchesKey("TempPath")) {
				if (entry.IsNameOnly()) {
					return TempPath + "";
				}
				TempPath = entry.GetValueAsString();
			}
			else if (entry.MatchesKey("LogOptions")) {
				if (entry.IsNameOnly()) {
					return GetLogOptions();
				}
				// The value is lowercased before it is stored, so queries return it in lower case.
				SetLogOptions(entry.GetValueAsString().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (entry.MatchesKey("PullMessageId")) {
				// Read-only key: an entry with a value is accepted and ignored, and "" is
				// returned. MessageType, MessageTimestamp and MessageTimestampSent behave the same
				// way.
				if (entry.IsNameOnly()) {
					return GetPullMessageId();
				}
			}
			else if (entry.MatchesKey("CompressXmlPayloads")) {
				if (entry.IsNameOnly()) {
					return GetCompressXmlPayloads() + "";
				}
				SetCompressXmlPayloads(entry.GetBool());
			}
			else if (entry.MatchesKey("DetectDuplicates")) {
				if (entry.IsNameOnly()) {
					return detectDuplicates + "";
				}
				detectDuplicates = entry.GetBool();
			}
			else if (entry.MatchesKey("CloseStreamAfterProcessing")) {
				if (entry.IsNameOnly()) {
					return closeStreamAfterProcessing + "";
				}
				closeStreamAfterProcessing = entry.GetBool();
			}
			else if (entry.MatchesKey("IdRight")) {
				if (entry.IsNameOnly()) {
					return messageIdDomain + "";
				}
				messageIdDomain = entry.GetValueAsString();
			}
			else if (entry.MatchesKey("LogLevel")) {
				if (entry.IsNameOnly()) {
					return logLevel + "";
				}
				setLogLevel(entry.GetInteger());
			}
			else if (entry.MatchesKey("RequireEncryption")) {
				if (entry.IsNameOnly()) {
					return requireEncryption + "";
				}
				SetRequireEncryption(entry.GetBool());
			}
			else if (entry.MatchesKey("RequireSignature")) {
				if (entry.IsNameOnly()) {
					return requireSignature + "";
				}
				SetRequireSignature(entry.GetBool());
			}
			else if (entry.MatchesKey("UseNonce")) {
				if (entry.IsNameOnly()) {
					return useNonce + "";
				}
				SetUseNonce(entry.GetBool());
			}
			else if (entry.MatchesKey("FilenameProperty")) {
				if (entry.IsNameOnly()) {
					return filenameProperty + "";
				}
				// Names the PartProperties Property that ParseUserMessage takes as a payload
				// part's file name. When it is empty, only a property whose name compares equal to
				// "" can match.
				filenameProperty = entry.GetValue();
			}
			else if (entry.MatchesKey("MessageType")) {
				if (entry.IsNameOnly()) {
					return messageType + "";
				}
			}
			else if (entry.MatchesKey("AttachXMLFiles")) {
				if (entry.IsNameOnly()) {
					return GetAttachXmlFiles() + "";
				}
				SetAttachXmlFiles(entry.GetBool());
			}
			else if (entry.MatchesKey("AllowWarnings")) {
				if (entry.IsNameOnly()) {
					return GetAllowWarnings() + "";
				}
				SetAllowWarnings(entry.GetBool());
			}
			else if (entry.MatchesKey("FromIdCount")) {
				// FromIdCount and the indexed FromId and FromIdType keys work on the same
				// fromParty object that received PartyInfo fills. ToIdCount, ToId and ToIdType do
				// the same for toParty.
				if (entry.IsNameOnly()) {
					return GetFromParty().y() + "";
				}
				GetFromParty().F(entry.GetInteger());
			}
			else if (entry.MatchesKey("FromId")) {
				index = entry.GetIndex();
				if (entry.IsNameOnly()) {
					return GetFromParty().w(index) + "";
				}
				GetFromParty().s(index, entry.GetValueAsString());
			}
			else if (entry.MatchesKey("FromIdType")) {
				index = entry.GetIndex();
				if (entry.IsNameOnly()) {
					return GetFromParty().s(index) + "";
				}
				GetFromParty().M(index, entry.GetValueAsString());
			}
			else if (entry.MatchesKey("ToIdCount")) {
				if (entry.IsNameOnly()) {
					return GetToParty().y() + "";
				}
				GetToParty().F(entry.GetInteger());
			}
			else if (entry.MatchesKey("ToId")) {
				index = entry.GetIndex();
				if (entry.IsNameOnly()) {
					return GetToParty().w(index) + "";
				}
				GetToParty().s(index, entry.GetValueAsString());
			}
			else if (entry.MatchesKey("ToIdType")) {
				index = entry.GetIndex();
				if (entry.IsNameOnly()) {
					return GetToParty().s(index) + "";
				}
				GetToParty().M(index, entry.GetValueAsString());
			}
			else if (entry.MatchesKey("agreementRefPMode")) {
				if (entry.IsNameOnly()) {
					return GetAgreementRefPMode() + "";
				}
				SetAgreementRefPMode(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("agreementRefType")) {
				if (entry.IsNameOnly()) {
					return GetAgreementRefType() + "";
				}
				SetAgreementRefType(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("RSAHashAlgorithm") || entry.MatchesKey("OAEPRSAHashAlgorithm")) {
				if (entry.IsNameOnly()) {
					return GetRsaHashAlgorithm() + "";
				}
				SetRsaHashAlgorithm(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("MGF1HashAlgorithm") || entry.MatchesKey("OAEPMGF1HashAlgorithm")) {
				if (entry.IsNameOnly()) {
					return GetMgf1HashAlgorithm() + "";
				}
				SetMgf1HashAlgorithm(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("OAEPParams")) {
				if (entry.IsNameOnly()) {
					return GetOaepParams() + "";
				}
				SetOaepParams(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("SigningSecurityTokenFormat")) {
				if (entry.IsNameOnly()) {
					return GetSigningTokenFormat() + "";
				}
				SetSigningTokenFormat(entry.GetInteger());
			}
			else if (entry.MatchesKey("EncryptionSecurityTokenFormat")) {
				if (entry.IsNameOnly()) {
					return GetEncryptionTokenFormat() + "";
				}
				SetEncryptionTokenFormat(entry.GetInteger());
			}
			else if (entry.MatchesKey("BuildInclusiveNamespaces")) {
				if (entry.IsNameOnly()) {
					return GetForceSigningCert() + "";
				}
				SetForceSigningCert(entry.GetBool());
			}
			else if (entry.MatchesKey("TransformReceipt")) {
				if (entry.IsNameOnly()) {
					return GetTransformReceipt() + "";
				}
				SetTransformReceipt(entry.GetBool());
			}
			else if (entry.MatchesKey("EBPrefix")) {
				if (entry.IsNameOnly()) {
					return GetEbPrefix() + "";
				}
				SetEbPrefix(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("SOAPPrefix")) {
				if (entry.IsNameOnly()) {
					return GetSoapPrefix() + "";
				}
				SetSoapPrefix(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("normalizeIssuerSubject")) {
				if (entry.IsNameOnly()) {
					return getHost() + "";
				}
				SetNormalizeIssuerSubject(entry.GetBool());
			}
			else if (entry.MatchesKey("EDIDataPartId")) {
				// Indexes PartInfos directly and reads or replaces the href of a part that has
				// already been parsed. ReadPayloadParts resolves that href to the payload bytes.
				int partIndex = entry.GetIndex();
				PayloadPart part = (PayloadPart)PartInfos[partIndex];
				if (part != null) {
					if (entry.IsNameOnly()) {
						return part.H();
					}
					part.E(entry.GetValue());
				}
			}
			else if (entry.MatchesKey("ForceSigningCert")) {
				if (entry.IsNameOnly()) {
					return GetBuildInclusiveNamespaces() + "";
				}
				SetBuildInclusiveNamespaces(entry.GetBool());
			}
			else if (entry.MatchesKey("ReferenceHashAlgorithm")) {
				if (entry.IsNameOnly()) {
					return GetReferenceHashAlgorithm() + "";
				}
				SetReferenceHashAlgorithm(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("KeyEncryptionAlgorithm")) {
				if (entry.IsNameOnly()) {
					return GetKeyEncryptionAlgorithm() + "";
				}
				SetKeyEncryptionAlgorithm(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("KeyAgreementMethod")) {
				if (entry.IsNameOnly()) {
					return GetKeyAgreementMethod() + "";
				}
				SetKeyAgreementMethod(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("KeyDerivationMethod")) {
				if (entry.IsNameOnly()) {
					return GetKeyDerivationMethod() + "";
				}
				SetKeyDerivationMethod(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("KeyDerivationConcatKDFDigestMethod")) {
				if (entry.IsNameOnly()) {
					return GetKeyDerivationDigestMethod() + "";
				}
				SetKeyDerivationDigestMethod(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("QuoteFilename")) {
				if (entry.IsNameOnly()) {
					return getTransferState() + "";
				}
				SetQuoteFilename(entry.GetBool());
			}
			else if (entry.MatchesKey("WsseHeaderPayloadNodesCount")) {
				if (entry.IsNameOnly()) {
					return GetWsseHeaderPayloadNodesCount() + "";
				}
				AddWsseHeaderNode(entry.GetInteger());
			}
			else if (entry.MatchesKey("WsseHeaderPayloadNode")) {
				index = entry.GetIndex();
				if (entry.IsNameOnly()) {
					return GetWsseHeaderPayloadNode(index) + "";
				}
				SetWsseHeaderPayloadNode(index, entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullRefToMessageId")) {
				if (entry.IsNameOnly()) {
					return GetPullRefToMessageId() + "";
				}
				SetPullRefToMessageId(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullConversationId")) {
				if (entry.IsNameOnly()) {
					return GetPullConversationId() + "";
				}
				SetPullConversationId(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullAgreementRef")) {
				if (entry.IsNameOnly()) {
					return GetPullAgreementRef() + "";
				}
				SetPullAgreementRef(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullService")) {
				if (entry.IsNameOnly()) {
					return GetPullService() + "";
				}
				SetPullService(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullServiceType")) {
				if (entry.IsNameOnly()) {
					return GetPullServiceType() + "";
				}
				SetPullServiceType(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("PullAction")) {
				if (entry.IsNameOnly()) {
					return isIdle() + "";
				}
				SetPullAction(entry.GetValueAsString());
			}
			else if (entry.MatchesKey("ContentTransferEncoding")) {
				if (entry.IsNameOnly()) {
					return GetContentTransferEncoding() + "";
				}
				SetContentTransferEncoding(entry.GetInteger());
			}
			else if (entry.MatchesKey("SignerCACert")) {
				if (entry.IsNameOnly()) {
					return "";
				}
				String certificate = entry.GetValue();
				// A value starting with "+" appends, without the '+', to the CA list. Any other
				// value clears the list and leaves only this one. A query always returns "".
				if (certificate.StartsWith("+", System.StringComparison.Ordinal)) {
					signerCaCerts.Add(StringUtil.DB(certificate, 1));
				}
				else {
					signerCaCerts.Clear();
					signerCaCerts.Add(certificate);
				}
			}
			else if (entry.MatchesKey("VerifySignerCertChain")) {
				if (entry.IsNameOnly()) {
					return verifySignerCertChain + "";
				}
				verifySignerCertChain = entry.GetBool();
			}
			else if (entry.MatchesKey("TTL")) {
				if (entry.IsNameOnly()) {
					return ttl + "";
				}
				ttl = entry.GetInteger();
			}
			else if (entry.MatchesKey("signTTL")) {
				if (entry.IsNameOnly()) {
					return signTtl + "";
				}
				signTtl = entry.GetBool();
			}
			else if (entry.MatchesKey("DebugSymmetricKey")) {
				// There is no query form. Each entry appends another "DebugSymmetricKey=" line,
				// which ReadMessage later replays to the builder.
				debugSettings.Add("DebugSymmetricKey=" + entry.GetValueAsString());
			}
			else if (entry.MatchesKey("EnableSendingSoap")) {
				if (entry.IsNameOnly()) {
					return enableSendingSoap + "";
				}
				enableSendingSoap = entry.GetBool();
			}
			else if (entry.MatchesKey("EnableTokenReferenceTokenType")) {
				if (entry.IsNameOnly()) {
					return enableTokenReferenceTokenType + "";
				}
				enableTokenReferenceTokenType = entry.GetBool();
			}
			else if (entry.MatchesKey("UseTransformedXMLAttachment")) {
				if (entry.IsNameOnly()) {
					return useTransformedXmlAttachment + "";
				}
				useTransformedXmlAttachment = entry.GetBool();
			}
			else if (entry.MatchesKey("FireEDILogInEvent") || entry.MatchesKey("WriteLogFilesToEvent")) {
				if (entry.IsNameOnly()) {
					return writeLogFilesToEvent + "";
				}
				writeLogFilesToEvent = entry.GetBool();
			}
			else if (entry.MatchesKey("MessageTimestamp")) {
				if (entry.IsNameOnly()) {
					return MessageTimestamp;
				}
			}
			else if (entry.MatchesKey("MessageTimestampSent")) {
				if (entry.IsNameOnly()) {
					return MessageTimestampSent;
				}
			}
			else if (entry.MatchesKey("EncryptMessaging")) {
				if (entry.IsNameOnly()) {
					return encryptMessaging + "";
				}
				encryptMessaging = entry.GetBool();
			}
			else if (entry.MatchesKey("RolloverCertStore")) {
				if (entry.IsNameOnly()) {
					return rolloverCertStore + "";
				}
				rolloverCertStore = entry.GetValue();
			}
			else if (entry.MatchesKey("RolloverCertStorePassword")) {
				if (entry.IsNameOnly()) {
					return rolloverCertStorePassword + "";
				}
				rolloverCertStorePassword = entry.GetValue();
			}
			else if (entry.MatchesKey("RolloverCertStoreType")) {
				if (entry.IsNameOnly()) {
					return rolloverCertStoreType + "";
				}
				rolloverCertStoreType = entry.GetInteger();
			}
			else if (entry.MatchesKey("RolloverCertSubject")) {
				if (entry.IsNameOnly()) {
					if (rolloverCertificate != null) {
						return rolloverCertificate.KR();
					}
					return "";
				}
				// The certificate is built at once from the current store, password and type
				// fields. Changing those fields afterwards has no effect until the subject is
				// written again. A query returns the certificate's KR() text, or "" when none is
				// loaded.
				rolloverCertificate = new Certificate(rolloverCertStoreType, rolloverCertStore, rolloverCertStorePassword, entry.GetValue());
			}
			else if (entry.MatchesKey("RolloverSigningCertStore")) {
				if (entry.IsNameOnly()) {
					return rolloverSigningCertStore + "";
				}
				rolloverSigningCertStore = entry.GetValue();
			}
			else if (entry.MatchesKey("RolloverSigningCertStorePassword")) {
				if (entry.IsNameOnly()) {
					return rolloverSigningCertStorePassword + "";
				}
				rolloverSigningCertStorePassword = entry.GetValue();
			}
			else if (entry.MatchesKey("RolloverSigningCertStoreType")) {
				if (entry.IsNameOnly()) {
					return rolloverSigningCertStoreType + "";
				}
				rolloverSigningCertStoreType = entry.GetInteger();
			}
			else if (entry.MatchesKey("RolloverSigningCertSubject")) {
				if (entry.IsNameOnly()) {
					if (rolloverSigningCertificate != null) {
						return rolloverSigningCertificate.KR();
					}
					return "";
				}
				rolloverSigningCertificate = new Certificate(rolloverSigningCertStoreType, rolloverSigningCertStore, rolloverSigningCertStorePassword, entry.GetValue());
			}
			else {
				// Unknown keys fall through to the base class, which produces the return value.
				return base.processConfigOption(entry);
			}
			return "";
		}

		/// <summary>
		/// The message is logged at error level before the throw. AddError maps code 1220 to
		/// EBMS:0303 DecompressionFailure.
		/// </summary>
		private void ThrowBadGzip() {
			String message = "Bad GZIP format.";
			LogMessage(0, message);
			throw new PgpException(1220, message);
		}

		/// <summary>
		/// Copies each PartInfo payload of a received user message to an output, then records
		/// duplicate-detection files, builds the receipt when it is due, and logs every collected
		/// error. The loop does nothing when no UserMessage was parsed. Each part writes to the
		/// stream already attached to it if there is one. Otherwise it writes to a new file in the
		/// store directory if one is set. Otherwise it writes to memory, and the bytes are kept on
		/// the part.
		/// </summary>
		internal protected virtual void ReadPayloadParts() {
			for (int index = 0; hasUserMessage && index < PartInfos.Count; index++) {
				PayloadPart part = (PayloadPart)PartInfos[index];
				// The part flag read through Q is saved here and written back through T after
				// copying. Copying therefore does not change it, even though ParseUserMessage set
				// it through T(false).
				bool partState = part.Q();
				bool ownsStream = false;
				BodyStream output = part.O();
				try {
					// The store directory is created if needed, and the file name comes from
					// InSituTestFactory.R with "edi.data" passed as the fallback name. The path is
					// recorded on the part.
					if (output == null && !StringUtil.qR(GetStoreDirectory())) {
						FilePath directory = new FilePath(storeDirectory);
						directory.Gj();
						String fileName = InSituTestFactory.R(storeDirectory, part.w(), "edi.data");
						part.y(fileName);
						output = new FileOutputSink(fileName);
						ownsStream = true;
					}
					bool inMemory = false;
					// Used only when there is neither an attached stream nor a store directory.
					// inMemory makes the bytes be copied back to the part afterwards.
					if (output == null) {
						output = new ByteAccumulator();
						ownsStream = true;
						inMemory = true;
					}
					String href = part.H();
					// An empty href or one starting with '#' refers to content in the SOAP message
					// itself, so the builder's content bytes are written in one call.
					if (StringUtil.qR(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
						byte[] content = messageBuilder.GetContentBytes();
						output.Vm(content);
					}
					else {
						String contentId = href;
						// A "cid:" prefix is removed before the lookup, so "cid:part1@host" is
						// looked up as "part1@host". A part that cannot be found fails with 1204,
						// which AddError maps to EBMS:0011.
						bool hasCidPrefix = href.StartsWith("cid:", System.StringComparison.Ordinal);
						if (hasCidPrefix) {
							contentId = StringUtil.DB(href, 4);
						}
						MimePart mimePart = messageBuilder.FindMimePart(contentId);
						if (mimePart == null) {
							throw new PgpException(1204, "Cannot find part href: " + href);
						}
						TransformContext context = mimePart.F();
						context.j();
						BodyStream source = context.y();
						if (!StringUtil.qR(part.M())) {
							// "application/gzip" is the only compression accepted. Before the
							// stream is wrapped, the check on part.g() requires a MIME type, and a
							// failure to open the gzip data ends in ThrowBadGzip. Any other
							// non-empty compression type is rejected with 1220.
							if (StringUtil.DP(part.M(), "application/gzip")) {
								if (StringUtil.qR(part.g())) {
									throw new PgpException(1245, "MIME type of the payload is required.");
								}
								try {
									UncompressStream decompressor = new UncompressStream(source);
									decompressor.D("");
									source = decompressor;
								}
								catch (Exception) {
									ThrowBadGzip();
								}
							}
							else {
								throw new PgpException(1220, "Unsupported compression type: " + part.M());
							}
						}
						// Copies in 4096-byte chunks until a read returns 0 or less, so payloads
						// of any size are never held whole except in the in-memory case.
						byte[] buffer = new byte[4096];
						while (true) {
							int read = 0;
							try {
								read = source.Bz(buffer);
							}
							catch (PgpException error) {
								// Read errors 101 and 102 raised while decompressing are reported
								// as bad GZIP with code 1220. All other errors are thrown again
								// unchanged.
								if (error.w() == 102 || error.w() == 101) {
									ThrowBadGzip();
								}
								else {
									throw error;
								}
							}
							if (read <= 0) {
								break;
							}
							output.pY(buffer, 0, read);
						}
					}
					if (inMemory) {
						part.j(((ByteAccumulator)output).F());
					}
					part.T(partState);
				}
				catch (System.IO.IOException error) {
					LogMessage(0, "Error writing to stream: " + PgpException.c(error));
					throw new PgpException(error, 774, "Error writing to stream: " + PgpException.c(error));
				}
				finally {
					// Only outputs this method opened are closed. A stream the caller attached to
					// the part stays open. A close failure is logged but not thrown, so it does
					// not hide an earlier exception.
					if (ownsStream && output != null) {
						try {
							output.Yml();
						}
						catch (System.IO.IOException error) {
							LogMessage(0, "Error closing stream: " + PgpException.c(error));
						}
					}
				}
			}
			// With create set to true, a marker file is written for each received id that is
			// present. A failure is only logged, and the message is still accepted.
			if (detectDuplicates) {
				if (!StringUtil.qR(MessageId)) {
					if (CheckMessageIdFile(true, "messageId", messageBuilder.GetMessageText()) != 0) {
						LogMessage(0, "Creation of message id file failed for: " + MessageId);
					}
				}
				if (!StringUtil.qR(PullMessageId)) {
					if (CheckMessageIdFile(true, "pullMessageId", messageBuilder.GetMessageText()) != 0) {
						LogMessage(0, "Creation of message id file failed for: " + PullMessageId);
					}
				}
				if (!StringUtil.qR(ReceiptMessageId)) {
					if (CheckMessageIdFile(true, "receiptMessageId", messageBuilder.GetMessageText()) != 0) {
						LogMessage(0, "Creation of message id file failed for: " + ReceiptMessageId);
					}
				}
			}
			// A receipt is built only for a user message, never in operationMode 2, and only when
			// ReceiptSignal is null or passes its R() test. The signature references the builder
			// found decide whether the receipt carries non-repudiation data.
			if (hasUserMessage && operationMode != 2 && (ReceiptSignal == null || ReceiptSignal.R())) {
				String messageText = messageBuilder.GetMessageText();
				ByteBuffer2 securityRefs = new ByteBuffer2();
				messageBuilder.CopySecurityRefs(securityRefs);
				CreateReceipt(MessageId, messageText, securityRefs.a());
			}
			for (int index = 0; index < Errors.Count; index++) {
				LogMessage(0, Errors[index].ToString());
			}
		}

		/// <summary>
		/// Clears the signal-side results and the user-message flag before a header is parsed
		/// again. The messageType bits and the user-message fields are left for reinitialize and
		/// ClearUserMessageInfo.
		/// </summary>
		internal protected virtual void ResetReceiveState() {
			this.ReceiptMessageId = "";
			this.ReceiptTimestamp = "";
			this.ErrorMessageId = "";
			this.ErrorTimestamp = "";
			Errors.Clear();
			ReceiptSignal.U();
			signalMessage.U();
			hasUserMessage = false;
		}

		/// <summary>
		/// Raises a failure event and logs every collected error, then throws 1213 with the texts
		/// joined by CRLF when any error counts. Example: with allowWarnings on, one warning
		/// (severity 0) and one failure, only the failure's text is in the exception.
		/// </summary>
		internal protected void CheckReceiveErrors(String refToMessageId) {
			bool hasErrors = this.GetErrors() != null && Errors.Count > 0;
			if (hasErrors) {
				String messages = "";
				for (int index = 0; index < Errors.Count; index++) {
					ErrorSignal error = (ErrorSignal)Errors[index];
					String text = error.ToString();
					raiseFailure(1213, text);
					LogMessage(0, "Receive error: " + text);
					// An error is left out of the exception when refToMessageId is set, does not
					// match the error's reference, and more than one error exists. With a single
					// error, the error always counts whatever it references.
					bool skip = !StringUtil.qR(refToMessageId) && !refToMessageId.Equals(error.F()) && Errors.Count != 1;
					if (!skip) {
						skip = allowWarnings;
						if (skip) {
							skip = (error.j() == 0);
							if (skip) {
								continue;
							}
						}
						skip = StringUtil.qR(messages);
						if (!skip) {
							messages += "\r\n";
						}
						messages += text;
					}
				}
				hasErrors = !StringUtil.qR(messages);
				if (hasErrors) {
					throw new PgpException(1213, messages);
				}
			}
		}

		/// <summary>
		/// Restores the defaults of all per-message data and of most settings. Private settings
		/// that are not listed here stay as set across resets, such as the key agreement and
		/// derivation methods, the rollover certificate stores, signerCaCerts, ttl and the wsse
		/// node list. The builder's state is also reset.
		/// </summary>
		internal protected override void reinitialize() {
			base.reinitialize();
			this.receiveState = 0;
			this.inputStream = null;
			this.pendingData = ConfigurableBase.EmptyBytes;
			MessageId = "";
			this.LastMessageId = "";
			MessageIdGenerated = false;
			MessageTimestamp = "";
			RefToMessageId = "";
			MessageTimestampSent = "";
			fromParty.O();
			toParty.O();
			AgreementRef = "";
			AgreementRefType = "";
			AgreementRefPMode = "";
			ServiceName = "";
			ServiceType = "";
			Action = "";
			ConversationId = "";
			MessageProperties.Clear();
			PartInfos.Clear();
			PullMessageId = "";
			PullTimestamp = "";
			PullRefToMessageId = "";
			PullConversationId = "";
			PullAgreementRef = "";
			PullService = "";
			PullServiceType = "";
			PullAction = "";
			ReceiptMessageId = "";
			ReceiptTimestamp = "";
			ErrorMessageId = "";
			ErrorTimestamp = "";
			TempPath = "";
			profile = 0;
			Errors.Clear();
			ReceiptSignal.U();
			signalMessage.U();
			messageBuilder.ResetState();
			operationMode = 0;
			messageMode = 0;
			encryptionAlgorithm = "AES128GCM";
			keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			rsaHashAlgorithm = "SHA256";
			referenceHashAlgorithm = "SHA256";
			mgf1HashAlgorithm = "SHA256";
			PartnerName = "";
			PartnerRole = "";
			Mpc = "";
			agreementName = "";
			storeDirectory = "";
			compressXmlPayloads = true;
			detectDuplicates = false;
			duplicateDetected = false;
			closeStreamAfterProcessing = true;
			logLevel = 1;
			this.requireEncryption = false;
			this.requireSignature = false;
			extraHeaderValue = "";
			extraIntValue = 0;
			extraStringValue = "";
			useNonce = true;
			filenameProperty = "";
			messageType = 0;
			attachXmlFiles = true;
			allowWarnings = false;
			ebPrefix = "eb3";
			soapPrefix = "soapenv";
			signingTokenFormat = 0;
			encryptionTokenFormat = 0;
			forceSigningCert = true;
			transformReceipt = true;
			normalizeIssuerSubject = true;
			buildInclusiveNamespaces = true;
			debugSettings.Clear();
			encryptMessaging = false;
		}

		/// <summary>
		/// The first receive step. It prepares the builder with the temp path, the "ebms" actor,
		/// the log settings and debug lines, gives it the MIME header text and the input stream,
		/// then parses the Messaging header. It must run before ParseReceivedMessage, which depends
		/// on the ids and receiveState set here.
		/// </summary>
		internal protected void ReadMessage() {
			messageBuilder.ResetState();
			messageBuilder.SetHeaderText(TempPath);
			messageBuilder.SetSecurityActor("ebms");
			messageBuilder.SetLogFilter(GetLogOptions());
			messageBuilder.SetLogLevel(getLogLevel());
			if (debugSettings.Count > 0) {
				for (int index = 0; index < debugSettings.Count; index++) {
					String setting = debugSettings[index].ToString();
					messageBuilder.ApplyConfigText(setting);
				}
			}
			messageBuilder.ParseMimeHeaders(GetStringSettings());
			messageBuilder.SetInputStream(inputStream);
			LogMessage(2, "Csoapsa: Starting to read message.");
			try {
				// A pending builder error closes an owned input stream first. It is then tolerated
				// in operationMode 2, and in mode 1 when the received text is empty or "200 OK".
				// In every other case it is recorded as EBMS:0009 and thrown as 1201.
				messageBuilder.ThrowPendingErrors();
			}
			catch (Exception error) {
				if (streamOwned && inputStream != null) {
					try {
						inputStream.Yml();
					}
					catch (Exception) {
					}
					inputStream = null;
					streamOwned = false;
				}
				bool isInvalid = true;
				if (operationMode == 2) {
					isInvalid = false;
				}
				else if (operationMode == 1) {
					isInvalid = (messageBuilder.GetMessageText().Length > 0 && !StringUtil.DP(messageBuilder.GetMessageText(), "200 OK"));
				}
				if (isInvalid) {
					LogMessage(0, "Invalid eb message (Unexpected data). " + PgpException.c(error));
					AddError(1201);
					throw new PgpException(error, 1201, "Invalid eb message (Unexpected data). " + PgpException.c(error));
				}
			}
			try {
				ParseMessagingHeader();
				receiveState = 1;
			}
			catch (PgpException error) {
				if (error.w() == 1201) {
					receiveState = 1;
					pendingException = error;
				}
				else if (error.w() == 1246 || error.w() == 1247) {
					throw new PgpException(error, 1201, error.N());
				}
				else {
					throw error;
				}
			}
		}

		/// <summary>
		/// Reads the ebMS header from the builder's signed content. It tries that text wrapped in a
		/// Header element first, and falls back to the full envelope text. If the signed content is
		/// empty, nothing is parsed and no state changes.
		/// </summary>
		private void ParseMessagingHeader() {
			this.SetSoapPrefix(messageBuilder.GetSoapPrefix());
			String headerText = messageBuilder.GetSignedContent();
			if (headerText.Length > 0) {
				ResetReceiveState();
				SoapDocument document = new SoapDocument(this, SyncRoot);
				document.sV(true);
				// Wrapping gives the header fragment a single root, so the path
				// "/Header/Messaging" can address it.
				document.YmC("<Header>" + headerText + "</Header>");
				if (!document.sm("/Header/Messaging")) {
					document.YfI();
					document.YmC(messageBuilder.GetMessageText());
					if (document.sm("/Envelope/Header/Messaging")) {
						document.su("/Envelope/Header/Messaging");
					}
					else {
						// Neither the signed content nor the full envelope has a Messaging
						// element, so parsing fails with 1201.
						throw new PgpException(1201, "There is no ebXML Messaging element.");
					}
				}
				else {
					document.su("/Header/Messaging");
				}
				// The prefix found on the Messaging element is kept for naming the Receipt element
				// that BuildReceipt writes. An empty prefix falls back to "eb3".
				this.ebPrefix = document.Rh();
				if (StringUtil.qR(this.ebPrefix)) {
					this.ebPrefix = "eb3";
				}
				ObjectList children = document.RR();
				int signalIndex = 0;
				for (int index = 0; index < children.Count; index++) {
					XmlElement child = (XmlElement)children[index];
					if (child.L("UserMessage")) {
						ParseUserMessage(document, child);
					}
					else if (child.L("SignalMessage")) {
						// The counter is incremented before the call, so the first SignalMessage
						// is number 1. This matches the 1-based XPath position that
						// BuildReceiptSignal uses.
						signalIndex++;
						ParseSignalMessage(document, child, signalIndex);
					}
				}
			}
		}

		/// <summary>
		/// The second receive step. It checks for duplicates, configures certificates and trust on
		/// the builder, processes the WS-Security header, enforces the RequireSignature and
		/// RequireEncryption policy for user messages, and then reads the payloads. It returns at
		/// once when receiveState is already 2 or more.
		/// </summary>
		protected internal void ParseReceivedMessage() {
			bool flag = receiveState >= 2;
			if (flag) {
				LogMessage(2, "The request is already parsed and will not be re-parsed.");
				return;
			}
			duplicateDetected = false;
			flag = detectDuplicates;
			if (flag) {
				// Marker files live in the log directory, so duplicate detection without one fails
				// with 1218 before any parsing.
				flag = StringUtil.qR(GetLogDirectory());
				if (flag) {
					String message = "LogDirectory must be set if DetectDuplicates is enabled.";
					LogMessage(0, message);
					AddError(1218);
					throw new PgpException(1218, message);
				}
				// These checks pass create as false. A result of 1 means the marker file already
				// exists, which marks the message as a duplicate. Any other result is treated as
				// not a duplicate.
				flag = !StringUtil.qR(MessageId);
				if (flag) {
					flag = (CheckMessageIdFile(false, "messageId", messageBuilder.GetMessageText()) == 1);
					if (flag) {
						duplicateDetected = true;
						String message = "Duplicate message detected with Id: " + MessageId;
						LogMessage(0, message);
					}
				}
				flag = !StringUtil.qR(PullMessageId);
				if (flag) {
					flag = (CheckMessageIdFile(false, "pullMessageId", messageBuilder.GetMessageText()) == 1);
					if (flag) {
						duplicateDetected = true;
						String message = "Duplicate message detected with Id: " + PullMessageId;
						LogMessage(0, message);
					}
				}
				flag = !StringUtil.qR(ReceiptMessageId);
				if (flag) {
					flag = (CheckMessageIdFile(false, "receiptMessageId", messageBuilder.GetMessageText()) == 1);
					if (flag) {
						duplicateDetected = true;
						String message = "Duplicate message detected with Id: " + ReceiptMessageId;
						LogMessage(0, message);
					}
				}
			}
			LogMessage(1, "Parsing eb message.");
			messageBuilder.SetHeaderText(TempPath);
			// The builder receives the signing certificate as the decryption certificate, the
			// rollover certificate as the encryption certificate, and the parsed certificate as
			// the signing certificate.
			messageBuilder.SetDecryptionCertificate(GetSigningCertificate());
			messageBuilder.SetEncryptionCertificate(rolloverCertificate);
			messageBuilder.SetSigningCertificate(GetParsedCertificate());
			messageBuilder.SetSigningUris(signerCaCerts);
			messageBuilder.SetSkipTrustCheck(verifySignerCertChain);
			messageBuilder.ParseInt("/Envelope/Header/Messaging");
			messageBuilder.SetCanonicalizeAttachments(useTransformedXmlAttachment);
			try {
				try {
					messageBuilder.ProcessSecurityHeader();
					// The count is passed on first. The loop then writes each signing URI through
					// the setter, which ignores indices the list does not yet hold.
					AddWsseHeaderNode(messageBuilder.GetSigningUriCount());
					for (int index = 0; index < GetWsseHeaderPayloadNodesCount(); index++) {
						SetWsseHeaderPayloadNode(index, messageBuilder.GetSigningUri(index));
					}
					// A header parse deferred by ReadMessage is retried here, after security
					// processing. If it fails again, the exception goes to the catch below.
					if (pendingException != null) {
						ParseMessagingHeader();
						pendingException = null;
					}
				}
				catch (PgpException error) {
					// Any PgpException from security processing is also recorded as an ebMS error,
					// through AddError, before it is thrown again.
					AddError(error.w());
					throw error;
				}
			}
			finally {
				if (streamOwned && inputStream != null) {
					try {
						inputStream.Yml();
					}
					catch (Exception) {
					}
					inputStream = null;
					streamOwned = false;
				}
				// When no parsed certificate was set beforehand, the builder's IsMacOsPlatform
				// result is stored in its place.
				if (GetParsedCertificate() == null) {
					SetParsedCertificate(messageBuilder.IsMacOsPlatform());
				}
			}
			// The policy checks apply only when a UserMessage was found (bit 2). Signal-only
			// messages are not checked. Failures map to EBMS:0103 through codes 1239 and 1240.
			flag = ((GetMessageType() & 2) == 2);
			if (flag) {
				flag = requireSignature && !messageBuilder.IsSignatureVerified();
				if (flag) {
					String message = "RequireSignature is set to 'True', but the message is not signed.";
					LogMessage(0, message);
					AddError(1239);
					throw new PgpException(1239, message);
				}
				flag = requireEncryption && !messageBuilder.HasDecrypted();
				if (flag) {
					String message = "RequireEncryption is set to 'True', but the message is not encrypted.";
					LogMessage(0, message);
					AddError(1240);
					throw new PgpException(1240, message);
				}
			}
			// The state is set before reading payloads. A failure in ReadPayloadParts therefore
			// does not allow the message to be parsed again.
			receiveState = 2;
			try {
				ReadPayloadParts();
			}
			catch (PgpException error) {
				AddError(error.w());
				throw error;
			}
			LogMessage(1, "Finished parsing eb message.");
		}

		/// <summary>
		/// Fills the user-message fields from one UserMessage element. MessageInfo, PartyInfo and
		/// CollaborationInfo must each occur exactly once. Any of them missing or repeated fails
		/// with an EBMS:0009 error.
		/// </summary>
		private void ParseUserMessage(SoapDocument document, XmlElement userMessage) {
			bool flag = userMessage == null;
			if (flag) {
				return;
			}
			ClearUserMessageInfo();
			String value, error, href;
			hasUserMessage = true;
			LogMessage(2, "Found UserMessage element.");
			messageType |= 2;
			// When an MPC was configured and the received one differs, the mismatch is only logged
			// and the received value replaces the configured one. The message is not rejected.
			flag = StringUtil.qR(Mpc);
			if (!flag) {
				value = this.GetAttributeValue(userMessage, "mpc", true);
				flag = StringUtil.DP(Mpc, value);
				if (!flag) {
					error = "The MPC in the response does not match the MPC in the request: expected: " + Mpc + ", but was: " + value;
					LogMessage(0, error);
					SetMpc(value);
				}
			}
			XmlElement partyInfo = null;
			XmlElement messageInfo = null;
			XmlElement collaborationInfo = null;
			for (int index = 0; index < userMessage.P(); index++) {
				XmlElement child = userMessage.T(index);
				flag = child.L("MessageInfo");
				if (flag) {
					LogMessage(2, "Found MessageInfo element.");
					if (messageInfo != null) {
						error = "Invalid eb message (MessageInfo element can only occur once).";
						LogMessage(0, error);
						AddError(1201);
						throw new PgpException(1201, error);
					}
					messageInfo = child;
					value = this.GetElementText(child, "MessageId", true);
					// A received id is not a generated one. UpdateMessageId may therefore rename
					// log files whose pattern contains %messageid%.
					MessageIdGenerated = false;
					UpdateMessageId(value);
					LastMessageId = value;
					MessageTimestamp = this.GetElementText(child, "Timestamp", true);
					RefToMessageId = this.GetElementText(child, "RefToMessageId", false);
					LogMessage(2, "\tMessageId: " + MessageId + ", Timestamp: " + MessageTimestamp);
					flag = StringUtil.qR(RefToMessageId);
					if (!flag) {
						LogMessage(2, "\tRefToMessageId: " + RefToMessageId);
					}
				}
				else {
					flag = child.L("PartyInfo");
					if (flag) {
						LogMessage(2, "Found PartyInfo element.");
						if (partyInfo != null) {
							error = "Invalid eb message (PartyInfo element can only occur once).";
							LogMessage(0, error);
							AddError(1201);
							throw new PgpException(1201, error);
						}
						partyInfo = child;
						XmlElement fromElement = null;
						XmlElement toElement = null;
						for (int partyIndex = 0; partyIndex < partyInfo.P(); partyIndex++) {
							XmlElement partyChild = partyInfo.T(partyIndex);
							flag = partyChild.L("From");
							if (flag) {
								if (fromElement != null) {
									error = "Invalid eb message (From element can only occur once).";
									LogMessage(0, error);
									AddError(1201);
									// Uses 1246 rather than 1201 (1247 for To). ReadMessage
									// converts both back to 1201.
									throw new PgpException(1246, error);
								}
								fromElement = partyChild;
								LogMessage(2, "Found From element in PartyInfo.");
								fromParty.c(this.GetElementText(fromElement, "Role", true));
								for (int idIndex = 0; idIndex < fromElement.P(); idIndex++) {
									XmlElement partyId = fromElement.T(idIndex);
									flag = partyId.L("PartyId");
									if (flag) {
										fromParty.P(partyId.Og(), this.GetAttributeValue(partyId, "type", false));
									}
								}
								LogMessage(2, "\tPartyId: " + fromParty.w() + ", Role: " + fromParty.Q() + ", @type: " + fromParty.N());
							}
							else {
								flag = partyChild.L("To");
								if (flag) {
									if (toElement != null) {
										error = "Invalid eb message (To element can only occur once).";
										LogMessage(0, error);
										AddError(1201);
										throw new PgpException(1247, error);
									}
									toElement = partyChild;
									LogMessage(2, "Found To element in PartyInfo.");
									toParty.c(this.GetElementText(toElement, "Role", true));
									for (int idIndex = 0; idIndex < toElement.P(); idIndex++) {
										XmlElement partyId = toElement.T(idIndex);
										flag = partyId.L("PartyId");
										if (flag) {
											toParty.P(partyId.Og(), this.GetAttributeValue(partyId, "type", false));
										}
									}
									LogMessage(2, "\tPartyId: " + toParty.w() + ", Role: " + toParty.Q() + ", @type: " + toParty.N());
								}
								else {
									error = "Invalid eb message (unexpected element: " + partyChild.E() + ").";
									LogMessage(0, error);
									AddError(1201);
									throw new PgpException(1201, error);
								}
							}
						}
						// Both From and To must be present. Each reads a required Role and may
						// hold several PartyId children, each with an optional type.
						if (fromElement == null) {
							error = "Invalid eb message (Cannot find From element).";
							LogMessage(0, error);
							AddError(1201);
							throw new PgpException(1201, error);
						}
						if (toElement == null) {
							error = "Invalid eb message (Cannot find To element).";
							LogMessage(0, error);
							AddError(1201);
							throw new PgpException(1201, error);
						}
						// Runs after both parties are known, so log files named with %as4from% can
						// be renamed to the sender's id.
						UpdateLogForParty();
					}
					else {
						flag = child.L("CollaborationInfo");
						if (flag) {
							LogMessage(2, "Found CollaborationInfo element.");
							if (collaborationInfo != null) {
								error = "Invalid eb message (CollaborationInfo element can only occur once).";
								LogMessage(0, error);
								AddError(1201);
								throw new PgpException(1201, error);
							}
							collaborationInfo = child;
							// AgreementRef is optional. Service, Action and ConversationId are
							// required, and a missing one throws 1201 from GetRequiredElement.
							XmlElement agreementRef = GetRequiredElement(collaborationInfo, "AgreementRef", false);
							if (agreementRef != null) {
								LogMessage(2, "Found AgreementRef element.");
								AgreementRef = agreementRef.Og();
								AgreementRefType = this.GetAttributeValue(agreementRef, "type", false);
								AgreementRefPMode = this.GetAttributeValue(agreementRef, "pmode", false);
								LogMessage(2, "\tAgreementRef: " + AgreementRef + ", @type: " + AgreementRefType + ", @pmode: " + AgreementRefPMode);
							}
							XmlElement service = GetRequiredElement(child, "Service", true);
							LogMessage(2, "Found Service element.");
							ServiceName = service.Og();
							ServiceType = this.GetAttributeValue(service, "type", false);
							LogMessage(2, "\tService: " + ServiceName + ", @type: " + ServiceType);
							Action = this.GetElementText(child, "Action", true);
							LogMessage(2, "Found Action element.");
							LogMessage(2, "\tAction: " + Action);
							ConversationId = this.GetElementText(child, "ConversationId", true);
							LogMessage(2, "Found ConversationId element.");
							LogMessage(2, "\tConversationId: " + ConversationId);
						}
						else {
							flag = child.L("MessageProperties");
							if (flag) {
								LogMessage(2, "Found MessageProperties element.");
								for (int propertyIndex = 0; propertyIndex < child.P(); propertyIndex++) {
									XmlElement propertyElement = child.T(propertyIndex);
									flag = propertyElement.L("Property");
									if (flag) {
										LogMessage(2, "Found Property element.");
										// A Property needs a name attribute. Its type is optional.
										MessageProperty property = new MessageProperty(this.GetAttributeValue(propertyElement, "name", true), propertyElement.Og(), this.GetAttributeValue(propertyElement, "type", false));
										MessageProperties.Add(property);
										LogMessage(2, "\tName: " + property.H() + ", Value: " + property.w() + ", @type: " + property.c());
									}
								}
							}
							else {
								flag = child.L("PayloadInfo");
								if (flag) {
									LogMessage(2, "Found PayloadInfo element.");
									for (int partIndex = 0; partIndex < child.P(); partIndex++) {
										XmlElement partInfo = child.T(partIndex);
										flag = partInfo.L("PartInfo");
										if (flag) {
											LogMessage(2, "Found PartInfo element.");
											PayloadPart part = new PayloadPart();
											// The href is optional. An empty href later means the
											// payload is the SOAP body.
											href = this.GetAttributeValue(partInfo, "href", false);
											part.E(href);
											PartInfos.Add(part);
											bool hasMimeType = false;
											bool hasFileName = false;

											XmlElement partProperties = GetRequiredElement(partInfo, "PartProperties", false);
											if (partProperties != null) {
												LogMessage(2, "Found PartProperties element.");
												for (int propertyIndex = 0; propertyIndex < partProperties.P(); propertyIndex++) {
													XmlElement propertyElement = partProperties.T(propertyIndex);
													flag = propertyElement.L("Property");
													if (flag) {
														LogMessage(2, "Found Property element.");
														String name = this.GetAttributeValue(propertyElement, "name", true);
														String propertyValue = propertyElement.Og();
														LogMessage(2, "\tName: " + name + ", Value: " + propertyValue);
														// Properties are sorted by name: MimeType sets the
														// content type, CompressionType sets the
														// compression, and the name held in filenameProperty
														// sets the file name. Any other property is kept on
														// the part as a MessageProperty.
														flag = EdiHelper.qu(name, "MimeType");
														if (flag) {
															part.D(propertyValue);
															part.a(propertyValue);
															hasMimeType = true;
														}
														else {
															flag = EdiHelper.qu(name, "CompressionType");
															if (flag) {
																part.s(propertyValue);
															}
															else {
																flag = EdiHelper.qu(name, filenameProperty);
																if (flag) {
																	part.c(propertyValue);
																	part.P(propertyValue);
																	hasFileName = true;
																}
																else {
																	MessageProperty property = new MessageProperty(name, propertyValue);
																	part.U(property);
																}
															}
														}
													}
												}
											}
											// For a part that gave no MimeType or file-name
											// property, the MIME part is looked up: the body part
											// for an empty or '#' href, the named part for a
											// "cid:" href. Its headers then supply the missing
											// values.
											MimePart mimePart = null;
											flag = StringUtil.qR(href) || href.StartsWith("#", System.StringComparison.Ordinal);
											if (flag) {
												mimePart = messageBuilder.GetBodyPart();
											}
											else {
												flag = part.H().StartsWith("cid:", System.StringComparison.Ordinal);
												if (flag) {
													mimePart = messageBuilder.FindMimePart(StringUtil.DB(part.H(), 4));
												}
											}
											if (mimePart != null) {
												flag = hasMimeType;
												if (!flag) {
													ByteBuffer2 contentType = new ByteBuffer2();
													mimePart.H(contentType);
													flag = contentType.E() > 0;
													if (flag) {
														part.D(contentType.a());
													}
												}
												flag = hasFileName;
												if (!flag) {
													// The first name source is used when it has content
													// and the second otherwise. Both setters that follow
													// are always given the second source's value.
													ByteBuffer2 primaryName = new ByteBuffer2();
													mimePart.Ep(primaryName);
													ByteBuffer2 secondaryName = new ByteBuffer2();
													mimePart.Ed(secondaryName);
													flag = primaryName.E() > 0;
													if (!flag) {
														primaryName = secondaryName;
													}
													flag = primaryName.E() > 0;
													if (flag) {
														part.O(primaryName.a());
														part.P(secondaryName.a());
														part.y(secondaryName.a());
													}
												}
											}
											part.T(false);
										}
									}
								}
								else {
									LogMessage(2, "Unknown element " + child.E());
								}
							}
						}
					}
				}
			}
			// The required children are checked only after every child has been seen, so their
			// order inside UserMessage does not matter.
			if (partyInfo == null) {
				error = "Invalid eb message (Cannot find PartyInfo element).";
				LogMessage(0, error);
				AddError(1201);
				throw new PgpException(1201, error);
			}
			if (messageInfo == null) {
				error = "Invalid eb message (Cannot find MessageInfo element).";
				LogMessage(0, error);
				AddError(1201);
				throw new PgpException(1201, error);
			}
			if (collaborationInfo == null) {
				error = "Invalid eb message (Cannot find CollaborationInfo element).";
				LogMessage(0, error);
				AddError(1201);
				throw new PgpException(1201, error);
			}
		}

		/// <summary>
		/// Copies the PullRequest mpc attribute and its known children into the Pull* fields. When
		/// a child name repeats, the later one wins. Unknown children are ignored.
		/// </summary>
		private void ParsePullRequest(SoapDocument document, XmlElement pullRequest) {
			Mpc = WsSecurityUtil.D(pullRequest, "mpc");
			for (int index = 0; index < pullRequest.P(); index++) {
				XmlElement child = pullRequest.T(index);
				bool matches = child.L("RefToMessageId");
				if (matches) {
					PullRefToMessageId = child.Og();
				}
				else {
					matches = child.L("ConversationId");
					if (matches) {
						PullConversationId = child.Og();
					}
					else {
						matches = child.L("AgreementRef");
						if (matches) {
							PullAgreementRef = child.Og();
						}
						else {
							matches = child.L("Service");
							if (matches) {
								PullService = child.Og();
								PullServiceType = WsSecurityUtil.D(child, "type");
							}
							else {
								matches = child.L("Action");
								if (matches) {
									PullAction = child.Og();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps the text of the given Receipt in signalMessage. When TransformReceipt is on, the
		/// text is taken again from the full message by its 1-based SignalMessage and Receipt
		/// positions and canonicalised with exclusive C14N. Otherwise the raw span of the element
		/// from the parsed document is used.
		/// </summary>
		internal protected virtual As4MessageResult BuildReceiptSignal(SoapDocument document, XmlElement receipt, int signalIndex, int receiptIndex) {
			signalMessage = new As4MessageResult();
			bool transform = GetTransformReceipt();
			if (transform) {
				signalMessage.U(WsSecurityUtil.K(messageBuilder.GetMessageText(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
			}
			else {
				signalMessage.U(document.y(receipt.O(), receipt.g()));
			}
			return signalMessage;
		}

		/// <summary>
		/// errorCode and severity are required, and a missing one throws 1201. An unrecognised
		/// severity becomes warning (0) through ParseSeverity.
		/// </summary>
		private ErrorSignal ParseError(XmlElement element) {
			ErrorSignal error = new ErrorSignal();
			error.M(this.GetAttributeValue(element, "origin", false));
			error.c(this.GetAttributeValue(element, "category", false));
			error.i(this.GetAttributeValue(element, "errorCode", true));
			error.H(ParseSeverity(this.GetAttributeValue(element, "severity", true)));
			error.D(this.GetAttributeValue(element, "refToMessageInError", false));
			error.s(this.GetElementText(element, "Description", false));
			error.N(this.GetElementText(element, "ErrorDetail", false));
			error.T(this.GetAttributeValue(element, "shortDescription", false));
			return error;
		}

		/// <summary>
		/// Maps an internal error code to an ebMS error and adds it to Errors, always with severity
		/// 1 (FAILURE) and an empty origin. Example: 1220 becomes EBMS:0303 DecompressionFailure in
		/// category Communication. Code 1242 refers to the pull message id. All others refer to
		/// MessageId, and unknown codes become EBMS:0004 Other.
		/// </summary>
		private void AddError(int code) {
			String errorCode = "";
			String origin = "";
			String shortDescription = "";
			String refToMessageInError = "";
			String category = "Communication";
			int severity = 1;
			if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
				errorCode = "EBMS:0009";
				shortDescription = "InvalidHeader";
				category = "Unpackaging";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1242) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessageInError = GetPullMessageId();
			}
			else if (code == 1230 || code == 1227 || code == 1229) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1238 || code == 1236) {
				errorCode = "EBMS:0102";
				shortDescription = "FailedDecryption";
				category = "Processing";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1220) {
				errorCode = "EBMS:0303";
				shortDescription = "DecompressionFailure";
				category = "Communication";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1239 || code == 1240) {
				errorCode = "EBMS:0103";
				shortDescription = "PolicyNoncompliance";
				category = "Processing";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1214 || code == 1240) {
				errorCode = "EBMS:0302";
				shortDescription = "InvalidReceipt";
				category = "Communication";
				refToMessageInError = this.GetMessageId();
			}
			else if (code == 1204) {
				errorCode = "EBMS:0011";
				shortDescription = "ExternalPayloadError";
				category = "Content";
				refToMessageInError = this.GetMessageId();
			}
			else {
				errorCode = "EBMS:0004";
				shortDescription = "Other";
				category = "Content";
				refToMessageInError = this.GetMessageId();
			}
			ErrorSignal error = new ErrorSignal(errorCode, severity, origin, shortDescription);
			error.D(refToMessageInError);
			error.c(category);
			Errors.Add(error);
		}

		/// <summary>
		/// Builds the Receipt XML for a received message. When the message's security header holds
		/// signature references, the receipt holds a NonRepudiationInformation block with one
		/// MessagePartNRInformation per Reference. Otherwise it holds a copy of the original
		/// UserMessage. The result goes into a new ReceiptSignal tied to messageId.
		/// </summary>
		private void BuildReceipt(String messageId, String messageText, String securityPath) {
			ReceiptSignal = new As4MessageResult();
			ReceiptSignal.R(messageId);
			TextXmlWriter writer = new TextXmlWriter(this, SyncRoot);
			writer.MeasureLength("");
			writer.SetIndentString("");
			writer.WriteStartElement(ebPrefix + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			SoapDocument document = new SoapDocument(this, SyncRoot);
			document.sV(true);
			document.YmC(messageText);
			// When no security path was passed, the envelope's own Security header is used if the
			// message has one.
			bool flag = StringUtil.qR(securityPath);
			if (flag) {
				flag = document.sm("/Envelope/Header/Security");
				if (flag) {
					securityPath = "/Envelope/Header/Security";
				}
			}
			String referencePath = securityPath + "/Signature/SignedInfo/Reference";
			flag = !StringUtil.qR(securityPath) && document.sm(referencePath);
			if (flag) {
				XmlElement firstReference = document.sx(referencePath);
				writer.WriteStartElement("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				XmlElement signedInfo = firstReference.U();
				// Counts only the Reference children, so the nth Reference maps to the XPath
				// position [n] used when exclusive C14N is applied to it again.
				int referenceCount = 0;
				for (int index = 0; index < signedInfo.P(); index++) {
					XmlElement reference = signedInfo.T(index);
					flag = reference.L("Reference");
					if (flag) {
						referenceCount++;
						writer.WriteStartElement("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						flag = GetTransformReceipt();
						if (flag) {
							writer.WriteRaw(WsSecurityUtil.a(messageText, referencePath + "[" + referenceCount + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						}
						else {
							writer.WriteRaw(document.y(reference.O(), reference.g()));
						}
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			else {
				// Without signature references, the receipt needs the original UserMessage. If
				// that is absent too, BuildReceipt fails with 1205.
				XmlElement userMessage = document.sx("/Envelope/Header/Messaging/UserMessage");
				flag = userMessage == null;
				if (flag) {
					LogMessage(0, "Unknown orginal message.");
					throw new PgpException(1205, "Unknown original message.");
				}
				flag = GetTransformReceipt();
				if (flag) {
					writer.WriteRaw(WsSecurityUtil.K(messageText, userMessage.c(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				}
				else {
					writer.WriteRaw(document.y(userMessage.O(), userMessage.g()));
				}
			}
			writer.WriteEndDocument();
			// The text the writer returns from ThrowPendingErrors is stored as the receipt
			// content.
			ReceiptSignal.U(StringUtil.ny(writer.ThrowPendingErrors()));
		}

		/// <summary>
		/// Returns 1 when the marker file for this id already exists. It returns 0 when create is
		/// set and the file was handled, which includes skipping the write when messageText is
		/// empty. It returns 2 otherwise, which covers not found when only checking, an id kind
		/// with no usable id, and any failure. The path is the log directory, then one separator,
		/// then the id segment from AddMessageIdToPath.
		/// </summary>
		private int CheckMessageIdFile(bool create, String idKind, String messageText) {
			try {
				String directory = GetLogDirectory();
				directory = directory.Trim();
				// A trailing slash or backslash is removed first, so "logs/" and "logs" both give
				// "logs" followed by a single separator.
				bool hasSeparator = directory.EndsWith("\\", System.StringComparison.Ordinal) || directory.EndsWith("/", System.StringComparison.Ordinal);
				if (hasSeparator) {
					directory = StringUtil.wt(directory, 0, directory.Length - 1);
				}
				TextBuilder path = new TextBuilder();
				path.YIA(directory + FilePath.U());
				if (AddMessageIdToPath(path, idKind)) {
					FilePath file = new FilePath(path.g());
					if (file.L()) {
						return 1;
					}
					if (create && file.w()) {
						BodyStream stream = null;
						try {
							if (!StringUtil.qR(messageText)) {
								stream = new FileOutputSink(file);
								stream.Vm(StringUtil.nU(file.y()));
								stream.Ymp();
								stream.Yml();
								stream = null;
							}
						}
						catch (System.Exception) {
							if (stream != null) {
								stream.Yml();
							}
							file.a();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (System.Exception error) {
				LogMessage(2, PgpException.c(error));
			}
			return 2;
		}

		/// <summary>
		/// Joins a WsSecurityUtil.O() value, '@' and the IdRight domain. AddMessageIdToPath uses
		/// this when MessageId is still empty.
		/// </summary>
		private String GenerateMessageId() {
			String result = WsSecurityUtil.O() + "@" + GetMessageIdDomain();
			return result;
		}

		/// <summary>
		/// Does nothing when the id is unchanged or there is no logger. Otherwise it stores the id
		/// and, for ids that were not generated, renames log files when the file-name pattern or
		/// the log path contains "%messageid%". The search ignores case.
		/// </summary>
		private void UpdateMessageId(String messageId) {
			bool unchanged = messageId.Equals(MessageId) || GetLogger() == null;
			if (unchanged) {
				return;
			}
			MessageId = messageId;
			String fileNamePattern = logger.x();
			fileNamePattern = fileNamePattern.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			String logFilePath = GetLogFilePath();
			logFilePath = logFilePath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool usesMessageId = fileNamePattern.Contains("%messageid%") || logFilePath.Contains("%messageid%");
			if (usesMessageId && !MessageIdGenerated) {
				RenameLogFiles();
			}
		}

		/// <summary>
		/// After the logger has worked out its names again, through s() and O(), files in the old
		/// log directory are renamed to the new base name when the file name changed. Each file
		/// keeps its extension. An existing target file is deleted first. The old directory is
		/// removed when the directory itself changed.
		/// </summary>
		private void RenameLogFiles() {
			String oldDirectory = GetLogDirectory();
			String oldFileName = GetLogFileName();
			logger.s();
			logger.O();
			bool unchanged = oldFileName.Equals(GetLogFileName());
			if (!unchanged) {
				FilePath newFile = new FilePath(GetLogFileName());
				String newBaseName = newFile.y();
				FilePath directory = new FilePath(oldDirectory);
				FilePath[] files = directory.Gv();
				for (int index = 0; index < files.Length; index++) {
					String fileName = files[index].y();
					// The extension starts at the first '.', so "old.log.txt" keeps ".log.txt" and
					// becomes the new base name followed by ".log.txt".
					String extension = StringUtil.DB(fileName, fileName.IndexOf('.'));
					FilePath target = new FilePath(GetLogDirectory(), newBaseName + extension);
					bool sameName = target.y().Equals(fileName);
					if (sameName) {
						continue;
					}
					if (target.L()) {
						target.a();
					}
					SystemUtil.IsSamePath(files[index], target);
				}
				if (!GetLogDirectory().Equals(oldDirectory)) {
					directory.a();
				}
			}
		}

		/// <summary>
		/// Renames log files only when the name pattern or path contains "%as4from%", matched
		/// without regard to case.
		/// </summary>
		private void UpdateLogForParty() {
			String fileNamePattern = logger.x();
			fileNamePattern = fileNamePattern.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			String logFilePath = GetLogFilePath();
			logFilePath = logFilePath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			bool usesParty = fileNamePattern.Contains("%as4from%") || logFilePath.Contains("%as4from%");
			if (!usesParty) {
				return;
			}
			RenameLogFiles();
		}

		/// <summary>
		/// Collects the MessageInfo, Error, PullRequest and Receipt children of one SignalMessage.
		/// It then files the signal's id and timestamp under error, pull or receipt fields, checked
		/// in that order. For example, a signal holding both an Error and a Receipt is filed as an
		/// error.
		/// </summary>
		private void ParseSignalMessage(SoapDocument document, XmlElement signal, int signalIndex) {
			bool flag = signal == null;
			if (flag) {
				return;
			}
			LogMessage(2, "Found SignalMessage element.");
			String messageId = "", timestamp = "", refToMessageId = "";
			bool hasError = false;
			bool hasPullRequest = false;
			int receiptIndex = 0;
			As4MessageResult receipt = null;
			for (int index = 0; index < signal.P(); index++) {
				XmlElement child = signal.T(index);
				flag = child.L("MessageInfo");
				if (flag) {
					LogMessage(2, "Found MessageInfo element.");
					messageId = this.GetElementText(child, "MessageId", true);
					timestamp = this.GetElementText(child, "Timestamp", true);
					refToMessageId = this.GetElementText(child, "RefToMessageId", false);
					LogMessage(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
					flag = StringUtil.qR(refToMessageId);
					if (!flag) {
						LogMessage(2, "\tRefToMessageId: " + refToMessageId);
					}
				}
				else {
					flag = child.L("Error");
					if (flag) {
						messageType |= 8;
						hasError = true;
						LogMessage(2, "Found Error element.");
						ErrorSignal error = ParseError(child);
						// Each error first refers to the signal's RefToMessageId. Its own
						// refToMessageInError attribute replaces that reference when the attribute
						// is present. A MessageInfo that comes after the Error is not applied to
						// it.
						error.D(refToMessageId);
						String refToMessageInError = this.GetAttributeValue(child, "refToMessageInError", false);
						flag = StringUtil.qR(refToMessageInError);
						if (!flag) {
							error.D(refToMessageInError);
						}
						Errors.Add(error);
						error.g(false);
						LogMessage(2, "\t@errorCode: " + error.x() + ", @severity: " + GetSeverityName(error.j()) + ", Description: " + error.c());
					}
					else {
						flag = child.L("PullRequest");
						if (flag) {
							messageType |= 1;
							hasPullRequest = true;
							ParsePullRequest(document, child);
						}
						else {
							flag = child.L("Receipt");
							if (flag) {
								receiptIndex++;
								messageType |= 4;
								receipt = BuildReceiptSignal(document, child, signalIndex, receiptIndex);
							}
							else {
								LogMessage(2, "Unknown element " + child.E());
							}
						}
					}
				}
			}
			if (hasError) {
				this.ErrorMessageId = messageId;
				this.ErrorTimestamp = timestamp;
			}
			else if (hasPullRequest) {
				PullMessageId = messageId;
				PullTimestamp = timestamp;
			}
			else {
				// The fall-through case. The signal's RefToMessageId is applied to the last
				// Receipt built in this signal.
				this.ReceiptMessageId = messageId;
				this.ReceiptTimestamp = timestamp;
				receipt.R(refToMessageId);
			}
		}

		/// <summary>
		/// Clears every user-message field so a new UserMessage element starts empty. Unlike
		/// reinitialize, it leaves signal results and settings alone.
		/// </summary>
		private void ClearUserMessageInfo() {
			this.MessageId = "";
			this.LastMessageId = "";
			this.MessageTimestamp = "";
			this.RefToMessageId = "";
			this.fromParty.O();
			this.toParty.O();
			this.AgreementRef = "";
			this.AgreementRefType = "";
			this.AgreementRefPMode = "";
			this.ServiceName = "";
			this.ServiceType = "";
			this.Action = "";
			this.ConversationId = "";
			this.MessageProperties.Clear();
			this.PartInfos.Clear();
		}

		/// <summary>
		/// Levels are 0 error, 1 info and 2 debug. A message above the current log level is
		/// dropped. Otherwise it is appended to the ".log" file when a logger exists and the
		/// builder reports "log" enabled, and it is always passed to WriteLog tagged with the
		/// component name.
		/// </summary>
		protected internal void LogMessage(int level, String message) {
			bool enabled = level <= getLogLevel();
			if (enabled) {
				enabled = (GetLogger() != null && messageBuilder.IsLogEnabled("log"));
				if (enabled) {
					logger.U(".log", "[" + GetLogLevelName(level) + "]" + message + "\r\n");
				}
				WriteLog(GetLogLevelName(level), "[" + componentName + "]" + message);
			}
		}

		/// <summary>
		/// Returns "" for a missing optional child element. A missing required one throws 1201
		/// through GetRequiredElement.
		/// </summary>
		protected internal String GetElementText(XmlElement parent, String name, bool required) {
			XmlElement element = GetRequiredElement(parent, name, required);
			String result = element != null ? element.Og() : "";
			return result;
		}

		protected internal XmlElement GetRequiredElement(XmlElement parent, String name, bool required) {
			XmlElement element = parent.O(name);
			bool isValid = element != null || !required;
			if (!isValid) {
				throw new PgpException(1201, "The " + name + " element is REQUIRED.");
			}
			return element;
		}

		/// <summary>
		/// Returns the value of the first attribute whose qualified name matches. A missing
		/// required attribute throws 1201, and a missing optional one gives "".
		/// </summary>
		protected internal String GetAttributeValue(XmlElement element, String name, bool required) {
			XmlAttribute2 attribute = null;
			for (int index = 0; index < element.f.Count; index++) {
				bool matches = ((XmlAttribute2)element.f[index]).MatchesQualifiedName(name);
				if (matches) {
					attribute = (XmlAttribute2)element.f[index];
					break;
				}
			}
			bool isValid = attribute != null || !required;
			if (!isValid) {
				throw new PgpException(1201, "The " + name + " attribute is REQUIRED.");
			}
			String result = "";
			if (attribute == null) {
				result = "";
			}
			else {
				result = attribute.GetValue();
			}
			return result;
		}

		/// <summary>
		/// Any level other than 0, 1 or 2 gives "".
		/// </summary>
		public static String GetLogLevelName(int level) {
			String result = "";
			switch (level) {
				case 2:
					result = "DEBUG";
					break;
				case 1:
					result = "INFO";
					break;
				case 0:
					result = "ERROR";
					break;
			}
			return result;
		}

		/// <summary>
		/// Only a "failure" match gives 1. "warning" and any other text give 0, so an unknown
		/// severity is treated as a warning.
		/// </summary>
		public static int ParseSeverity(String severity) {
			int result = 0;
			if (EdiHelper.qu(severity, "warning")) {
				result = 0;
			}
			else if (EdiHelper.qu(severity, "failure")) {
				result = 1;
			}
			else {
				result = 0;
			}
			return result;
		}

		public static String GetSeverityName(int severity) {
			String result = "";
			switch (severity) {
				case 0:
					result = "WARNING";
					break;
				case 1:
					result = "FAILURE";
					break;
			}
			return result;
		}

		/// <summary>
		/// Reads one line and leaves out its terminator. A CR always uses up the byte after it,
		/// which is expected to be LF. For example, "ab\r\ncd" returns "ab" and leaves the stream
		/// at 'c'. A lone LF also ends the line, and end of stream returns what was read so far.
		/// </summary>
		internal protected static String ReadLine(BodyStream stream) {
			System.Text.StringBuilder line = new System.Text.StringBuilder();
			int ch = stream.YmW();
			for (; ch >= 0; ch = stream.YmW()) {
				if (ch == 13) {
					stream.YmW();
					break;
				}
				if (ch == 10) {
					break;
				}
				line.Append((char)ch);
			}
			String result = line.ToString();
			return result;
		}

		public virtual void WriteLog(String level, String message) {
		}

		/// <summary>
		/// Passes raw log bytes on as text only when the WriteLogFilesToEvent setting (also named
		/// FireEDILogInEvent) is on.
		/// </summary>
		public void WriteLogBytes(String level, byte[] data) {
			bool enabled = writeLogFilesToEvent;
			if (enabled) {
				WriteLog(level, StringUtil.ni(data));
			}
		}

		/// <summary>
		/// This implementation ignores its arguments and only gives the builder the signing
		/// certificate as its decryption certificate and the rollover certificate as its encryption
		/// certificate.
		/// </summary>
		public virtual void PrepareSigning(String signatureAlgorithm, String hashAlgorithm, String reference, String certificate) {
			messageBuilder.SetDecryptionCertificate(signingCertificate);
			messageBuilder.SetEncryptionCertificate(rolloverCertificate);
		}

		public virtual void PrepareEncryption(String encryptionAlgorithm, String keyAlgorithm, String reference, byte[] key) {
			messageBuilder.SetSigningCertificate(GetParsedCertificate());
		}

		public virtual void PrepareSignatureParts(String algorithm, String[] parts, String reference, bool[] signed) {
		}

		public void SetEbPrefix(String value) {
			ebPrefix = value;
		}
		public String GetEbPrefix() {
			String result = ebPrefix;
			return result;
		}

		public void SetSoapPrefix(String value) {
			this.soapPrefix = value;
		}
		public String GetSoapPrefix() {
			String result = soapPrefix;
			return result;
		}

		/// <summary>
		/// The log directory is held by the logger, not by this class. Duplicate detection and log
		/// renaming both read it from there.
		/// </summary>
		public void SetLogDirectory(String value) {
			logger.g(value);
		}
		public String GetLogDirectory() {
			String result = logger.y();
			return result;
		}
		public String GetLogFileName() {
			String result = logger.M();
			return result;
		}

		/// <summary>
		/// Adds the file-name segment for an id kind to the path. "AS4From" adds the first From
		/// party id with ':' replaced by '_', or a WsSecurityUtil.O() value when there is none.
		/// "MessageId" generates an id first if MessageId is empty, and "receiptMessageId" uses
		/// ReceiptMessageId. Any other kind, or an empty id, returns false and adds nothing.
		/// </summary>
		public virtual bool AddMessageIdToPath(TextBuilder path, String idKind) {
			bool matches = StringUtil.DP(idKind, "AS4From");
			if (matches) {
				matches = fromParty.y() > 0;
				if (matches) {
					String partyId = fromParty.w(0);
					partyId = partyId.Replace(":", "_");
					path.YIA(partyId);
				}
				else {
					path.YIA(WsSecurityUtil.O());
				}
				return true;
			}
			else {
				String id = null;
				matches = StringUtil.DP(idKind, "MessageId");
				if (matches) {
					matches = StringUtil.qR(MessageId);
					if (matches) {
						this.MessageId = this.GenerateMessageId();
					}
					id = MessageId;
				}
				matches = StringUtil.DP(idKind, "receiptMessageId");
				if (matches) {
					id = ReceiptMessageId;
				}
				matches = StringUtil.qR(id);
				if (!matches) {
					int start = 0;
					// One leading '<' and one trailing '>' are removed before encoding, so
					// "<abc@host>" becomes the segment "{" + the encoded "abc@host" + "}".
					matches = id.Length > 0 && id[0] == '<';
					if (matches) {
						start++;
					}
					int end = id.Length;
					matches = id[end - 1] == '>';
					if (matches) {
						end--;
					}
					id = StringUtil.wt(id, start, end);
					path.YIA("{" + ProfileLoader.EncodeFileName(id) + "}");
					return true;
				}
				else {
					return false;
				}
			}
		}

		public String GetStoreDirectory() {
			String result = storeDirectory;
			return result;
		}

		public void SetStoreDirectory(String value) {
			storeDirectory = value;
		}
		public String GetPullMessageId() {
			String result = this.PullMessageId;
			return result;
		}

		public bool GetCompressXmlPayloads() {
			bool result = compressXmlPayloads;
			return result;
		}

		public void SetCompressXmlPayloads(bool value) {
			compressXmlPayloads = value;
		}
		public String GetMessageIdDomain() {
			String result = messageIdDomain;
			return result;
		}

		public override int getLogLevel() {
			int result = logLevel;
			return result;
		}

		/// <summary>
		/// Only 0, 1 and 2 are accepted; any other value throws 1223. The level is also passed to
		/// the builder, so both log at the same detail.
		/// </summary>
		public override void setLogLevel(int level) {
			bool isInvalid = level < 0 || level > 2;
			if (isInvalid) {
				throw new PgpException(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			logLevel = level;
			isInvalid = GetMessageBuilder() != null;
			if (isInvalid) {
				messageBuilder.SetLogLevel(level);
			}
		}

		public void SetRequireEncryption(bool value) {
			this.requireEncryption = value;
		}

		public void SetRequireSignature(bool value) {
			this.requireSignature = value;
		}

		public void SetExtraHeaderValue(String value) {
			this.extraHeaderValue = value;
		}

		public void SetExtraIntValue(int value) {
			this.extraIntValue = value;
		}

		public void SetExtraStringValue(String value) {
			this.extraStringValue = value;
		}

		public void SetUseNonce(bool value) {
			useNonce = value;
		}
	}
}
