/*
 * Holds the settings and per-message state for an ebMS 3.0 messaging component, and parses
 * incoming SOAP/MIME messages into that state. Settings come in through typed getters and setters,
 * or as string keys through HandleSetting. Many of them are passed on to the shared
 * SoapSecurityProcessor held in Messaging. On receive, ReadMessage loads the raw input and parses
 * the Messaging header into UserMessage, PullRequest, Receipt and Error fields (ParseState 1).
 * ParseMessage then runs duplicate checks and WS-Security processing, enforces the
 * require-signature and require-encryption policy, and calls EncodePayloadParts, which copies each
 * payload out and builds a receipt (ParseState 2, then 3). Failures are recorded as ebMS errors in
 * ErrorItems, and CloseResources returns most state to its defaults.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Xml;

namespace DataProvider
{
	internal abstract class EdiComponent : DnsHttpTransportBase, IEdiSettings, IEdiComponent {
		/// <summary>
		/// Built from the RolloverCertStore, RolloverCertStorePassword and RolloverCertStoreType
		/// settings when RolloverCertSubject is assigned. ParseMessage and
		/// ApplyEncryptionCertStores hand it to Messaging.SetDebugCertificate.
		/// </summary>
		private CertStoreSettings rolloverCert;
		/// <summary>
		/// Built from the three RolloverSigningCertStore* settings when RolloverSigningCertSubject
		/// is assigned. In this class it is read back only through that setting's bare key.
		/// </summary>
		private CertStoreSettings rolloverSigningCert;
		private string componentName = "";
		private string localEndpoint = "";
		/// <summary>
		/// When set, EncodePayloadParts writes every payload that has no stream of its own to a
		/// uniquely named file in this directory.
		/// </summary>
		private string payloadPath = "";
		/// <summary>
		/// SetProfile sets this to 1 for profiles 1 to 3, and CloseResources puts it back to 0.
		/// </summary>
		private int profileFlags = 0;
		private bool compressXmlPayloads = true;
		private string encryptionAlgorithm = "AES128GCM";
		/// <summary>
		/// Default key transport algorithm. Profile 3 replaces it with an empty value because that
		/// profile uses key agreement instead.
		/// </summary>
		private string keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
		private string keyAgreementMethod = "";
		private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
		private string concatKdfDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
		private string rsaHashAlgorithm = "SHA256";
		private string referenceHashAlgorithm = "SHA256";
		private string mgfHashAlgorithm = "SHA256";
		private string oaepParams = "";
		/// <summary>
		/// When true, ParseMessage looks for an existing message-id marker file under the log
		/// directory, and EncodePayloadParts creates the marker. Because of this, a log directory
		/// is required.
		/// </summary>
		private bool detectDuplicates = false;
		/// <summary>
		/// Set by ParseMessage when any of the three tracked message ids already has a marker file.
		/// Parsing still continues after it is set.
		/// </summary>
		private bool isDuplicate = false;
		/// <summary>
		/// Domain text placed after "@" in ids made by GenerateMessageId. It is exposed through the
		/// IdRight setting and GetPartyIdDomain.
		/// </summary>
		private string idRight = "nsoftware";
		private string soapPrefix = "soapenv";
		/// <summary>
		/// Namespace prefix used for the Receipt element in BuildReceipt. ParseMessagingHeader
		/// overwrites it with the namespace value reported for the received Messaging element and
		/// falls back to "eb3".
		/// </summary>
		private string ebVersion = "eb3";
		/// <summary>
		/// Controls automatic receipts and read failures. Value 2 turns off automatic receipt
		/// creation and lets ReadMessage continue past processing errors. Value 1 tolerates errors
		/// only in limited cases (see ReadMessage).
		/// </summary>
		protected internal int ReceiptLevel = 0;
		protected internal int ProfileNumber = 0;
		protected internal string MessageId = "";
		protected internal string ReceivedMessageId = "";
		protected internal string Timestamp = "";
		protected internal string RefToMessageId = "";
		/// <summary>
		/// When true, SetMessageId does not move log files, even if the log templates contain
		/// %messageid%.
		/// </summary>
		protected internal bool MessageIdAssigned = false;
		protected internal string TimestampSent = "";
		protected internal string PullMessageId = "";
		protected internal string PullTimestamp = "";
		protected internal string PullRefToMessageId = "";
		/// <summary>
		/// Holds the ConversationId of a PullRequest signal. The UserMessage ConversationId is kept
		/// separately in ConversationIdValue.
		/// </summary>
		protected internal string ConversationId = "";
		protected internal string AgreementRef = "";
		protected internal string PullService = "";
		protected internal string PullServiceType = "";
		protected internal string PullAction = "";
		protected internal string ReceiptMessageId = "";
		protected internal string ReceiptTimestamp = "";
		protected internal string ErrorMessageId = "";
		protected internal string ErrorTimestamp = "";
		protected internal string PartyIdType = "";
		protected internal string MessageRole = "";
		/// <summary>
		/// Parties from the UserMessage PartyInfo/From element. Role goes in through
		/// SetNamespaceUri, and each PartyId is added as a name/type pair.
		/// </summary>
		protected internal PartyRoleList FromParty = new PartyRoleList(true);
		protected internal PartyRoleList ToParty = new PartyRoleList(false);
		protected internal string ServiceAgreementRef = "";
		protected internal string AgreementRefType = "";
		protected internal string AgreementRefPMode = "";
		protected internal string ServiceName = "";
		protected internal string ServiceType = "";
		protected internal string ActionName = "";
		protected internal string ConversationIdValue = "";
		/// <summary>
		/// When this is set before a UserMessage is parsed, it is compared with the message's mpc
		/// attribute and replaced on mismatch. ParsePullRequest overwrites it unconditionally.
		/// </summary>
		protected internal string Mpc = "";
		protected internal bool EncryptMessaging = false;
		protected internal ItemList MessageProperties = new ItemList();
		/// <summary>
		/// One MimePart3 per received PartInfo. The href is kept as the part's disposition;
		/// MimeType and CompressionType go to content type/address and MIME version.
		/// </summary>
		protected internal ItemList PayloadParts = new ItemList();
		/// <summary>
		/// Holds ErrorDetail entries from received Error signals and from AddProcessingError.
		/// ResetReceiveState and CloseResources clear it.
		/// </summary>
		protected internal ItemList ErrorItems = new ItemList();
		/// <summary>
		/// Receipt created for a received UserMessage. The primary value is the Receipt XML; the
		/// secondary value is the id of the message being acknowledged.
		/// </summary>
		protected internal StringPair ReceiptXml = new StringPair();
		/// <summary>
		/// Receipt taken from an incoming SignalMessage. CreateReceiptSignal replaces it on every
		/// call, so only the last receipt seen is kept.
		/// </summary>
		protected internal StringPair ReceiptResult = new StringPair();
		/// <summary>
		/// Marks ResponseStream as owned here. ReadMessage and ParseMessage close it, set it to
		/// null and clear this flag once processing ends or fails.
		/// </summary>
		protected internal bool HasTempStream = false;
		private string signerHashAlgorithm = "SHA256";
		private CertStoreSettings encryptCertStore = null;
		private CertStoreSettings decryptCertStore = null;
		private bool hasUserMessage = false;
		private bool closeStreamAfterProcessing = true;
		private string logOptions = "all";
		protected internal FileLogger Logger = null;
		private int logLevel = 1;
		protected internal StreamWrapper ResponseStream = null;
		private byte[] defaultKey = ByteConstants.DefaultKey;
		/// <summary>
		/// Header-style option list. GetExtraOptions formats it and ReadMessage passes the result
		/// to Messaging.LoadMimeMessage.
		/// </summary>
		protected internal ItemList ExtraOptions = new ItemList();
		protected internal bool BufferRequest = true;
		protected internal bool UseStatusCodeOnly = false;
		protected internal bool WarnOnReceiptFailure = false;
		protected internal string TempPath = "";
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private string authHeader = "";
		private int maxRetries = 0;
		private string proxyUser = "";
		private bool useNonce = true;
		private string filenameProperty = "";
		private int messageTypeFlags = 0;
		private bool attachXmlFiles = true;
		private bool allowWarnings = false;
		/// <summary>
		/// Progress marker: 0 after reset, 1 once the Messaging header is read, 2 once the security
		/// header and policy checks have passed, 3 once a receipt exists. ParseMessage and
		/// CreateReceipt use it to avoid repeating their work.
		/// </summary>
		protected internal int ParseState = 0;
		/// <summary>
		/// Shared security processor. It owns the loaded message, attachments and decrypted content
		/// that all parse steps read from.
		/// </summary>
		protected internal SoapSecurityProcessor Messaging = null;
		/// <summary>
		/// A 1201 error from the first header parse, held back so that ParseMessage can retry the
		/// header parse after the security header has been processed.
		/// </summary>
		protected internal ArchiveException PendingError = null;
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool transformReceipt = true;
		private bool normalizeIssuerSubject = true;
		private bool forceSigningCert = true;
		private bool quoteFilename = true;
		/// <summary>
		/// Copy of the decrypted WS-Security header payloads that ParseMessage collects from
		/// Messaging.
		/// </summary>
		private ItemList wsseHeaderPayloadNodes = new ItemList();
		private int contentTransferEncoding = 4;
		/// <summary>
		/// Filled by the SignerCACert setting, where a leading "+" appends and any other value
		/// replaces the list. Passed to Messaging.SetSignerCertIds.
		/// </summary>
		private ItemList signerCaCerts = new ItemList();
		private bool verifySignerCertChain = false;
		private int ttl = 0;
		private bool signTtl = false;
		private bool enableSendingSoap = false;
		private bool writeLogFilesToEvent = false;
		private bool enableTokenReferenceTokenType = false;
		private bool useTransformedXmlAttachment = true;
		/// <summary>
		/// Accumulates "DebugSymmetricKey=..." entries, one for each time that key is handled.
		/// ReadMessage hands each entry to Messaging before loading the message.
		/// </summary>
		private ItemList debugSettings = new ItemList();
		private string rolloverCertStore = "";
		private string rolloverCertStorePassword = "";
		private int rolloverCertStoreType = 0;
		private string rolloverSigningCertStore = "";
		private string rolloverSigningCertStorePassword = "";
		private int rolloverSigningCertStoreType = 0;

		/// <summary>
		/// The Logger is created first because the SoapSecurityProcessor is then given it as its
		/// log store. Profile, eb prefix and SOAP prefix start at their defaults.
		/// </summary>
		public EdiComponent(string name, object owner, object context) : base(owner, context) {
			componentName = name;
			Logger = new FileLogger(this);
			Messaging = new SoapSecurityProcessor(this, context);
			Messaging.SetLogStore(Logger);
			this.pb("1.1");
			pK("IPWorks EDI " + name + " Component - www.nsoftware.com");
			ProfileNumber = 0;
			this.ebVersion = "eb3";
			soapPrefix = "soapenv";
			enableSendingSoap = false;
		}

		public int GetContentTransferEncoding() {int aa = contentTransferEncoding;
		                return aa;}

		public void SetContentTransferEncoding(int aa) {contentTransferEncoding = aa;}

		public string GetPullRefToMessageId() {string aa = this.PullRefToMessageId;
		                   return aa;}

		public void SetPullRefToMessageId(string aa) {this.PullRefToMessageId = aa;}

		public string GetPullConversationId() {string aa = ConversationId;
		                   return aa;}

		public void SetPullConversationId(string aa) {ConversationId = aa;}

		public string GetPullAgreementRef() {string aa = AgreementRef;
		                   return aa;}

		public void SetPullAgreementRef(string aa) {AgreementRef = aa;}

		public string GetPullService() {string aa = PullService;
		                   return aa;}

		public void SetPullService(string aa) {PullService = aa;}

		public string GetPullServiceType() {string aa = PullServiceType;
		                   return aa;}

		public void SetPullServiceType(string aa) {PullServiceType = aa;}

		public string GetPullAction() {string aa = PullAction;
		                   return aa;}

		public void SetPullAction(string aa) {PullAction = aa;}

		public int GetWsseHeaderPayloadNodesCount() {int aa = wsseHeaderPayloadNodes.Count;
		                return aa;}

		public void ResizeWsseHeaderPayloadNodes(int aa) {wsseHeaderPayloadNodes.Resize(aa);}

		/// <summary>
		/// An index outside 0..Count-1 returns "" instead of throwing. For example, index 3 with
		/// three entries gives "".
		/// </summary>
		public string GetWsseHeaderPayloadNode(int aa) {string ab;
		                         bool ac = aa < 0 || !(aa < wsseHeaderPayloadNodes.Count);
		                         if (!ac)
						{ab = (string)wsseHeaderPayloadNodes[aa];}
		                         else
						{ab = "";}
		                         return ab;
 		}

		/// <summary>
		/// An out-of-range index is ignored without an error. Use ResizeWsseHeaderPayloadNodes to
		/// grow the list before assigning entries past its end.
		/// </summary>
		public void SetWsseHeaderPayloadNode(int aa, string ab) {
		                                  bool ac = aa < 0 || !(aa < wsseHeaderPayloadNodes.Count);
		                                  if (!ac) {wsseHeaderPayloadNodes.SetAt(ab, aa);}}

		public void SetQuoteFilename(bool aa) {quoteFilename = aa;}

		public bool GetQuoteFilename() {bool aa = quoteFilename;
		                 return aa;}

		public bool GetNormalizeIssuerSubject() {bool aa = this.normalizeIssuerSubject;
		                 return aa;}

		public void SetNormalizeIssuerSubject(bool aa) {this.normalizeIssuerSubject = aa;}

		public bool GetTransformReceipt() {bool aa = transformReceipt;
		                 return aa;}

		public void SetTransformReceipt(bool aa) {transformReceipt = aa;}

		public bool GetBuildInclusiveNamespaces() {bool aa = buildInclusiveNamespaces;
		                 return aa;}

		public void SetBuildInclusiveNamespaces(bool aa) {buildInclusiveNamespaces = aa;}

		public int GetSigningSecurityTokenFormat() {int aa = signingTokenFormat;
		                return aa;}

		public void SetSigningSecurityTokenFormat(int aa) {signingTokenFormat = aa;}

		public int GetEncryptionSecurityTokenFormat() {int aa = encryptionTokenFormat;
		                return aa;}

		public void SetEncryptionSecurityTokenFormat(int aa) {encryptionTokenFormat = aa;}

		public string GetLogOptions() {string aa = logOptions;
		                   return aa;}

		/// <summary>
		/// The value is stored and, when Messaging exists, also pushed to it as its log filter, so
		/// both use the same options. HandleSetting lower-cases the value first.
		/// </summary>
		public void SetLogOptions(string aa) {
		                           logOptions = aa;
		                           bool ab = this.GetMessaging() == null;
		                           if (!ab) {Messaging.SetLogFilter(aa);}}

		/// <summary>
		/// Returns the logger's file name template. SetMessageId and UpdateLogPathForSender search
		/// it for the %messageid% and %as4from% tokens.
		/// </summary>
		public string GetFileNameFormat() {string aa = Logger.GetFileNameTemplate();
		                    return aa;}

		public void SetLocalEndpoint(string aa) {localEndpoint = aa;}

		public void SetMpc(string aa) {Mpc = aa;}

		public void SetProfileFlags(int aa) {profileFlags = aa;}

		public void SetEncryptionAlgorithm(string aa) {encryptionAlgorithm = aa;}

		public void SetRsaHashAlgorithm(string aa) {rsaHashAlgorithm = aa;}

		public string GetRsaHashAlgorithm() {string aa = rsaHashAlgorithm;
		                    return aa;}

		public string GetMgfHashAlgorithm() {string aa = mgfHashAlgorithm;
		                    return aa;}

		public void SetMgfHashAlgorithm(string aa) {mgfHashAlgorithm = aa;}

		public void SetOaepParams(string aa) {oaepParams = aa;}

		public string GetOaepParams() {string aa = oaepParams;
		                    return aa;}

		public void SetReceiptLevel(int aa) {ReceiptLevel = aa;}

		public PartyRoleList GetFromParty() {PartyRoleList aa = FromParty;
		                 return aa;}

		public PartyRoleList GetToParty() {PartyRoleList aa = ToParty;
		                 return aa;}

		public CertStoreSettings GetEncryptCertStore() {CertStoreSettings aa = encryptCertStore;
		                 return aa;}

		public void SetConversationIdValue(string aa) {ConversationIdValue = aa;}

		/// <summary>
		/// Accepts only 0 to 3; other values throw 1219. Profile 0 changes only ProfileNumber and
		/// leaves every other setting as it was. Profiles 1 to 3 apply fixed algorithm and policy
		/// presets through the normal setters, so side effects such as pushing values into
		/// Messaging still happen.
		/// </summary>
		public void SetProfile(int aa) {
			bool ab = aa == 0 || aa == 1 || aa == 2 || aa == 3;
			if (!ab) {throw new ArchiveException(1219, "Invalid profile value: " + aa);}
			ProfileNumber = aa;
			if (aa == 1) {
				SetProfileFlags(1);
				SetAttachXmlFiles(true);
				SetEncryptionAlgorithm("AES128GCM");
				// Profile 1 turns on duplicate detection, so a log directory must be configured
				// before ParseMessage runs.
				detectDuplicates = true;
				SetSignerHashAlgorithm("SHA256");
				SetRsaHashAlgorithm("SHA256");
				SetReferenceHashAlgorithm("SHA256");
				SetMgfHashAlgorithm("SHA256");
			}
			if (aa == 2) {
				SetProfileFlags(1);
				SetAttachXmlFiles(true);
				SetEncryptionAlgorithm("AES128GCM");
				// Profile 2 requires received user messages to be both signed and encrypted, and
				// sets both security token formats to 1.
				SetRequireEncryption(true);
				SetRequireSignature(true);
				SetSignerHashAlgorithm("SHA256");
				SetRsaHashAlgorithm("SHA256");
				SetReferenceHashAlgorithm("SHA256");
				SetMgfHashAlgorithm("SHA256");
				SetEncryptionSecurityTokenFormat(1);
				SetSigningSecurityTokenFormat(1);
			}
			if (aa == 3) {
				SetProfileFlags(1);
				SetAttachXmlFiles(true);
				SetRequireEncryption(true);
				SetEncryptionAlgorithm("AES128GCM");
				SetRequireSignature(true);
				// Profile 3 signs with ECDSA-SHA256 and uses token formats 0 and 3. It also forces
				// the signing certificate and switches encryption to ECDH-ES key agreement with
				// ConcatKDF over SHA-256.
				SetSignerHashAlgorithm("ECDSA-SHA256");
				SetEncryptionSecurityTokenFormat(0);
				SetSigningSecurityTokenFormat(3);
				SetForceSigningCert(true);
				// The key transport algorithm is cleared here because key agreement replaces it.
				SetKeyEncryptionAlgorithm("");
				SetKeyAgreementMethod("http://www.w3.org/2009/xmlenc11#ECDH-ES");
				SetKeyDerivationMethod("http://www.w3.org/2009/xmlenc11#ConcatKDF");
				SetConcatKdfDigestMethod("http://www.w3.org/2001/04/xmlenc#sha256");
			}
		}

		public ItemList GetErrorItems() {ItemList aa = ErrorItems;
		                 return aa;}

		public string GetMessageId() {string aa = MessageId;
		                    return aa;}

		public void SetRefToMessageId(string aa) {RefToMessageId = aa;}

		public void SetServiceName(string aa) {ServiceName = aa;}

		public void SetServiceType(string aa) {ServiceType = aa;}

		public void SetActionName(string aa) {ActionName = aa;}

		public void SetServiceAgreementRef(string aa) {ServiceAgreementRef = aa;}

		public string GetAgreementRefPMode() {string aa = AgreementRefPMode;
		                    return aa;}

		public void SetAgreementRefPMode(string aa) {AgreementRefPMode = aa;}

		public string GetAgreementRefType() {string aa = AgreementRefType;
		                    return aa;}

		public void SetAgreementRefType(string aa) {AgreementRefType = aa;}

		public void SetSignerHashAlgorithm(string aa) {
			bool isName = !aa.StartsWith("http://", System.StringComparison.Ordinal);
			Messaging.SetSignatureAlgorithm(aa);
			string ac = Messaging.GetSignatureAlgorithm();
			if (isName) {
				ac = StringHelper.ss(ac, ac.IndexOf("#", System.StringComparison.Ordinal) + 1);
				ac = ac.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				if (ac.StartsWith("RSA-", System.StringComparison.Ordinal)) {ac = StringHelper.ss(ac, 4);}
			}
			signerHashAlgorithm = ac;
		}

		public void SetDecryptCertStore(CertStoreSettings aa) {decryptCertStore = aa;}

		public CertStoreSettings GetDecryptCertStore() {CertStoreSettings aa = decryptCertStore;
		                 return aa;}

		/// <summary>
		/// Formats ExtraOptions as header text; ReadMessage passes this string to LoadMimeMessage.
		/// </summary>
		public string GetExtraOptions() {string aa = HeaderBlock.FormatHeaders(ExtraOptions);
		                    return aa;}

		/// <summary>
		/// Parses header-formatted text into ExtraOptions.
		/// </summary>
		public void SetExtraOptions(string aa) {HeaderBlock.ParseHeaders(ExtraOptions, aa);}

		public int GetMessageTypeFlags() {int aa = messageTypeFlags;
		                return aa;}

		public bool GetAttachXmlFiles() {bool aa = attachXmlFiles;
		                  return aa;}

		public void SetAttachXmlFiles(bool aa) {attachXmlFiles = aa;}

		public bool GetAllowWarnings() {bool aa = allowWarnings;
		                  return aa;}

		public void SetAllowWarnings(bool aa) {allowWarnings = aa;}

		public bool GetForceSigningCert() {bool aa = forceSigningCert;
		                  return aa;}

		public void SetForceSigningCert(bool aa) {forceSigningCert = aa;}

		public string GetReferenceHashAlgorithm() {string aa = referenceHashAlgorithm;
		                    return aa;}

		public void SetReferenceHashAlgorithm(string aa) {referenceHashAlgorithm = aa;}

		public string GetKeyEncryptionAlgorithm() {string aa = keyEncryptionAlgorithm;
		                    return aa;}

		/// <summary>
		/// A value that matches one of the short aliases is replaced by its full XML Encryption
		/// algorithm identifier; any other value is stored as given. Unlike the key agreement and
		/// key derivation setters, this one does not pass the value to Messaging.
		/// </summary>
		public void SetKeyEncryptionAlgorithm(string aa) {
			if (StringHelper.sj(aa, "RSA-v1.5")) {aa = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";}
			else if (StringHelper.sj(aa, "RSA-OAEP")) {aa = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";}
			else if (StringHelper.sj(aa, "RSA-OAEP-XMLENC11")) {aa = "http://www.w3.org/2009/xmlenc11#rsa-oaep";}
			else if (StringHelper.sj(aa, "kw-aes128")) {aa = "http://www.w3.org/2001/04/xmlenc#kw-aes128";}
			else if (StringHelper.sj(aa, "kw-aes256")) {aa = "http://www.w3.org/2001/04/xmlenc#kw-aes256";}
			else if (StringHelper.sj(aa, "kw-aes192")) {aa = "http://www.w3.org/2001/04/xmlenc#kw-aes192";}
			keyEncryptionAlgorithm = aa;
		}

		public string GetKeyAgreementMethod() {string aa = keyAgreementMethod;
		                    return aa;}

		/// <summary>
		/// After mapping an alias, the value is handed to Messaging, and the field stores whatever
		/// Messaging reports. GetKeyAgreementMethod therefore returns Messaging's form of the
		/// value.
		/// </summary>
		public void SetKeyAgreementMethod(string aa) {
			if (StringHelper.sj(aa, "ECDH-ES")) {aa = "http://www.w3.org/2009/xmlenc11#ECDH-ES";}
			else if (StringHelper.sj(aa, "DH")) {aa = "http://www.w3.org/2001/04/xmlenc#dh";}
			else if (StringHelper.sj(aa, "DH-ES")) {aa = "http://www.w3.org/2009/xmlenc11#dh-es";}
			Messaging.SetKeyAgreementAlgorithm(aa);
			keyAgreementMethod = Messaging.GetKeyAgreementAlgorithm();
		}

		public string GetKeyDerivationMethod() {string aa = keyDerivationMethod;
		                    return aa;}

		/// <summary>
		/// Maps the ConcatKDF and pbkdf2 aliases to their identifiers, passes the result to
		/// Messaging, and stores it unchanged.
		/// </summary>
		public void SetKeyDerivationMethod(string aa) {
			if (StringHelper.sj(aa, "ConcatKDF")) {aa = "http://www.w3.org/2009/xmlenc11#ConcatKDF";}
			else if (StringHelper.sj(aa, "pbkdf2")) {aa = "http://www.w3.org/2009/xmlenc11#pbkdf2";}
			Messaging.SetKeyDerivationMethod(aa);
			keyDerivationMethod = aa;
		}

		public string GetConcatKdfDigestMethod() {string aa = this.concatKdfDigestMethod;
		                    return aa;}

		public void SetConcatKdfDigestMethod(string aa) {
			TextBuilder ab;
			DigestResolver ac;
			if (!aa.StartsWith("http://", System.StringComparison.Ordinal)) {
				ab = new TextBuilder();
				ac = new DigestResolver(null, new object());
				ac.U(aa, ab);
				aa = ab.E();
			}
			Messaging.SetDigestAlgorithm(aa);
			this.concatKdfDigestMethod = aa;
		}

		public FileLogger GetLogger() {FileLogger aa = Logger;
		                 return aa;}

		public SoapSecurityProcessor GetMessaging() {SoapSecurityProcessor aa = Messaging;
		                 return aa;}

		/// <summary>
		/// Sends the base class hook to CloseResources, so the full per-message and configuration
		/// reset runs.
		/// </summary>
		public override void fG() {CloseResources();}

		/// <summary>
		/// Builds the receipt only once. When ParseState is already 3, a second call only logs at
		/// debug level and keeps the existing ReceiptXml.
		/// </summary>
		public void CreateReceipt(string aa, string ab, string ac) {
			if (ParseState >= 3) {
				Log(2, "The receipt is already created and will not be re-created.");
			} else {
				Log(1, "Creating receipt.");
				BuildReceipt(aa, ab, ac);
				ParseState = 3;
				Log(1, "Finished creating receipt.");
			}
		}

		/// <summary>
		/// The same pattern applies to every key. A bare key returns the current value as text; a
		/// key with a value applies it and returns "". Unknown keys fall through to the base class.
		/// PullMessageId, MessageType, MessageTimestamp and MessageTimestampSent can only be read,
		/// so assigning them does nothing.
		/// </summary>
		protected internal override string HandleSetting(ConfigEntry aa) {
			int ab;
			MimePart3 ae;
			string ag;
			if (aa.KeyIs("BufferRequest")) {
				if (aa.IsBareKey()) {return BufferRequest.ToString();}
				BufferRequest = aa.GetBoolean();
			} else if (aa.KeyIs("UseStatusCodeOnly")) {
				if (aa.IsBareKey()) {return UseStatusCodeOnly.ToString();}
				UseStatusCodeOnly = aa.GetBoolean();
			} else if (aa.KeyIs("WarnOnReceiptFailure")) {
				if (aa.IsBareKey()) {return WarnOnReceiptFailure.ToString();}
				WarnOnReceiptFailure = aa.GetBoolean();
			} else if (aa.KeyIs("TempPath")) {
				if (aa.IsBareKey()) {return TempPath ?? "";}
				TempPath = aa.GetRawValue();
			} else if (aa.KeyIs("LogOptions")) {
				if (aa.IsBareKey()) {return GetLogOptions();}
				// Log options are lower-cased before they are stored and pushed to Messaging.
				SetLogOptions(aa.GetRawValue().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			} else if (aa.KeyIs("PullMessageId")) {
				if (aa.IsBareKey()) {return this.GetPullMessageId();}
			} else if (aa.KeyIs("CompressXmlPayloads")) {
				if (aa.IsBareKey()) {return GetCompressXmlPayloads().ToString();}
				SetCompressXmlPayloads(aa.GetBoolean());
			} else if (aa.KeyIs("DetectDuplicates")) {
				if (aa.IsBareKey()) {return detectDuplicates.ToString();}
				detectDuplicates = aa.GetBoolean();
			} else if (aa.KeyIs("CloseStreamAfterProcessing")) {
				if (aa.IsBareKey()) {return closeStreamAfterProcessing.ToString();}
				closeStreamAfterProcessing = aa.GetBoolean();
			} else if (aa.KeyIs("IdRight")) {
				if (aa.IsBareKey()) {return idRight ?? "";}
				idRight = aa.GetRawValue();
			} else if (aa.KeyIs("LogLevel")) {
				if (aa.IsBareKey()) {return logLevel.ToString();}
				// ck checks that the level is 0, 1 or 2 and forwards it to Messaging.
				ck(aa.GetInt());
			} else if (aa.KeyIs("RequireEncryption")) {
				if (aa.IsBareKey()) {return requireEncryption.ToString();}
				SetRequireEncryption(aa.GetBoolean());
			} else if (aa.KeyIs("RequireSignature")) {
				if (aa.IsBareKey()) {return requireSignature.ToString();}
				SetRequireSignature(aa.GetBoolean());
			} else if (aa.KeyIs("UseNonce")) {
				if (aa.IsBareKey()) {return useNonce.ToString();}
				SetUseNonce(aa.GetBoolean());
			} else if (aa.KeyIs("FilenameProperty")) {
				if (aa.IsBareKey()) {return filenameProperty ?? "";}
				filenameProperty = aa.GetValue();
			} else if (aa.KeyIs("MessageType")) {
				if (aa.IsBareKey()) {return messageTypeFlags.ToString();}
			} else if (aa.KeyIs("AttachXMLFiles")) {
				if (aa.IsBareKey()) {return this.GetAttachXmlFiles().ToString();}
				SetAttachXmlFiles(aa.GetBoolean());
			} else if (aa.KeyIs("AllowWarnings")) {
				if (aa.IsBareKey()) {return GetAllowWarnings().ToString();}
				SetAllowWarnings(aa.GetBoolean());
			} else if (aa.KeyIs("FromIdCount")) {
				if (aa.IsBareKey()) {return GetFromParty().GetCount().ToString();}
				GetFromParty().RemoveAt(aa.GetInt());
			} else if (aa.KeyIs("FromId")) {
				// ParseIndex takes the index from the key, for example FromId[1]. The same index
				// is used for both reading and writing.
				ab = aa.ParseIndex();
				if (aa.IsBareKey()) {return GetFromParty().GetName(ab) ?? "";}
				GetFromParty().SetName(ab, aa.GetRawValue());
			} else if (aa.KeyIs("FromIdType")) {
				ab = aa.ParseIndex();
				if (aa.IsBareKey()) {return GetFromParty().GetValue(ab) ?? "";}
				GetFromParty().SetValue(ab, aa.GetRawValue());
			} else if (aa.KeyIs("ToIdCount")) {
				if (aa.IsBareKey()) {return this.GetToParty().GetCount().ToString();}
				this.GetToParty().RemoveAt(aa.GetInt());
			} else if (aa.KeyIs("ToId")) {
				ab = aa.ParseIndex();
				if (aa.IsBareKey()) {return this.GetToParty().GetName(ab) ?? "";}
				this.GetToParty().SetName(ab, aa.GetRawValue());
			} else if (aa.KeyIs("ToIdType")) {
				ab = aa.ParseIndex();
				if (aa.IsBareKey()) {return this.GetToParty().GetValue(ab) ?? "";}
				this.GetToParty().SetValue(ab, aa.GetRawValue());
			} else if (aa.KeyIs("agreementRefPMode")) {
				if (aa.IsBareKey()) {return this.GetAgreementRefPMode() ?? "";}
				SetAgreementRefPMode(aa.GetRawValue());
			} else if (aa.KeyIs("agreementRefType")) {
				if (aa.IsBareKey()) {return GetAgreementRefType() ?? "";}
				SetAgreementRefType(aa.GetRawValue());
			} else if (aa.KeyIs("RSAHashAlgorithm") || aa.KeyIs("OAEPRSAHashAlgorithm")) {
				if (aa.IsBareKey()) {return this.GetRsaHashAlgorithm() ?? "";}
				SetRsaHashAlgorithm(aa.GetRawValue());
			} else if (aa.KeyIs("MGF1HashAlgorithm") || aa.KeyIs("OAEPMGF1HashAlgorithm")) {
				if (aa.IsBareKey()) {return this.GetMgfHashAlgorithm() ?? "";}
				SetMgfHashAlgorithm(aa.GetRawValue());
			} else if (aa.KeyIs("OAEPParams")) {
				if (aa.IsBareKey()) {return this.GetOaepParams() ?? "";}
				SetOaepParams(aa.GetRawValue());
			} else if (aa.KeyIs("SigningSecurityTokenFormat")) {
				if (aa.IsBareKey()) {return GetSigningSecurityTokenFormat().ToString();}
				SetSigningSecurityTokenFormat(aa.GetInt());
			} else if (aa.KeyIs("EncryptionSecurityTokenFormat")) {
				if (aa.IsBareKey()) {return this.GetEncryptionSecurityTokenFormat().ToString();}
				SetEncryptionSecurityTokenFormat(aa.GetInt());
			} else if (aa.KeyIs("BuildInclusiveNamespaces")) {
				if (aa.IsBareKey()) {return this.GetBuildInclusiveNamespaces().ToString();}
				this.SetBuildInclusiveNamespaces(aa.GetBoolean());
			} else if (aa.KeyIs("TransformReceipt")) {
				if (aa.IsBareKey()) {return GetTransformReceipt().ToString();}
				SetTransformReceipt(aa.GetBoolean());
			} else if (aa.KeyIs("EBPrefix")) {
				if (aa.IsBareKey()) {return GetEbVersion() ?? "";}
				this.SetEbVersion(aa.GetRawValue());
			} else if (aa.KeyIs("SOAPPrefix")) {
				if (aa.IsBareKey()) {return GetSoapPrefix() ?? "";}
				SetSoapPrefix(aa.GetRawValue());
			} else if (aa.KeyIs("normalizeIssuerSubject")) {
				if (aa.IsBareKey()) {return GetNormalizeIssuerSubject().ToString();}
				SetNormalizeIssuerSubject(aa.GetBoolean());
			} else if (aa.KeyIs("EDIDataPartId")) {
				ab = aa.ParseIndex();
				// Reads or replaces the href (stored as disposition) of an already parsed payload
				// part.
				ae = (MimePart3)PayloadParts[ab];
				if (ae != null) {
					if (aa.IsBareKey()) {return ae.GetDisposition();}
					ae.SetDisposition(aa.GetValue());
				}
			} else if (aa.KeyIs("ForceSigningCert")) {
				if (aa.IsBareKey()) {return this.GetForceSigningCert().ToString();}
				SetForceSigningCert(aa.GetBoolean());
			} else if (aa.KeyIs("ReferenceHashAlgorithm")) {
				if (aa.IsBareKey()) {return GetReferenceHashAlgorithm() ?? "";}
				SetReferenceHashAlgorithm(aa.GetRawValue());
			} else if (aa.KeyIs("KeyEncryptionAlgorithm")) {
				if (aa.IsBareKey()) {return this.GetKeyEncryptionAlgorithm() ?? "";}
				SetKeyEncryptionAlgorithm(aa.GetRawValue());
			} else if (aa.KeyIs("KeyAgreementMethod")) {
				if (aa.IsBareKey()) {return GetKeyAgreementMethod() ?? "";}
				SetKeyAgreementMethod(aa.GetRawValue());
			} else if (aa.KeyIs("KeyDerivationMethod")) {
				if (aa.IsBareKey()) {return GetKeyDerivationMethod() ?? "";}
				SetKeyDerivationMethod(aa.GetRawValue());
			} else if (aa.KeyIs("KeyDerivationConcatKDFDigestMethod")) {
				if (aa.IsBareKey()) {return GetConcatKdfDigestMethod() ?? "";}
				SetConcatKdfDigestMethod(aa.GetRawValue());
			} else if (aa.KeyIs("QuoteFilename")) {
				if (aa.IsBareKey()) {return GetQuoteFilename().ToString();}
				SetQuoteFilename(aa.GetBoolean());
			} else if (aa.KeyIs("WsseHeaderPayloadNodesCount")) {
				if (aa.IsBareKey()) {return GetWsseHeaderPayloadNodesCount().ToString();}
				ResizeWsseHeaderPayloadNodes(aa.GetInt());
			} else if (aa.KeyIs("WsseHeaderPayloadNode")) {
				ab = aa.ParseIndex();
				if (aa.IsBareKey()) {return GetWsseHeaderPayloadNode(ab) ?? "";}
				SetWsseHeaderPayloadNode(ab, aa.GetRawValue());
			} else if (aa.KeyIs("PullRefToMessageId")) {
				if (aa.IsBareKey()) {return GetPullRefToMessageId() ?? "";}
				SetPullRefToMessageId(aa.GetRawValue());
			} else if (aa.KeyIs("PullConversationId")) {
				if (aa.IsBareKey()) {return this.GetPullConversationId() ?? "";}
				SetPullConversationId(aa.GetRawValue());
			} else if (aa.KeyIs("PullAgreementRef")) {
				if (aa.IsBareKey()) {return GetPullAgreementRef() ?? "";}
				SetPullAgreementRef(aa.GetRawValue());
			} else if (aa.KeyIs("PullService")) {
				if (aa.IsBareKey()) {return GetPullService() ?? "";}
				SetPullService(aa.GetRawValue());
			} else if (aa.KeyIs("PullServiceType")) {
				if (aa.IsBareKey()) {return GetPullServiceType() ?? "";}
				SetPullServiceType(aa.GetRawValue());
			} else if (aa.KeyIs("PullAction")) {
				if (aa.IsBareKey()) {return this.GetPullAction() ?? "";}
				SetPullAction(aa.GetRawValue());
			} else if (aa.KeyIs("ContentTransferEncoding")) {
				if (aa.IsBareKey()) {return this.GetContentTransferEncoding().ToString();}
				SetContentTransferEncoding(aa.GetInt());
			} else if (aa.KeyIs("SignerCACert")) {
				// Reading SignerCACert always gives "". Writing a value that starts with "+" adds
				// it without that character; any other value replaces the whole list with that
				// single entry.
				if (aa.IsBareKey()) {return "";}
				ag = aa.GetValue();
				if (ag.StartsWith("+", System.StringComparison.Ordinal)) {
					signerCaCerts.Add(StringHelper.ss(ag, 1));
				} else {
					signerCaCerts.Clear();
					signerCaCerts.Add(ag);
				}
			} else if (aa.KeyIs("VerifySignerCertChain")) {
				if (aa.IsBareKey()) {return verifySignerCertChain.ToString();}
				verifySignerCertChain = aa.GetBoolean();
			} else if (aa.KeyIs("TTL")) {
				if (aa.IsBareKey()) {return this.ttl.ToString();}
				this.ttl = aa.GetInt();
			} else if (aa.KeyIs("signTTL")) {
				if (aa.IsBareKey()) {return signTtl.ToString();}
				signTtl = aa.GetBoolean();
			} else if (aa.KeyIs("DebugSymmetricKey")) {
				// Every occurrence of this key adds another entry, whether or not it carries a
				// value, and there is no way to read the entries back.
				debugSettings.Add("DebugSymmetricKey=" + aa.GetRawValue());
			} else if (aa.KeyIs("EnableSendingSoap")) {
				if (aa.IsBareKey()) {return enableSendingSoap.ToString();}
				enableSendingSoap = aa.GetBoolean();
			} else if (aa.KeyIs("EnableTokenReferenceTokenType")) {
				if (aa.IsBareKey()) {return enableTokenReferenceTokenType.ToString();}
				enableTokenReferenceTokenType = aa.GetBoolean();
			} else if (aa.KeyIs("UseTransformedXMLAttachment")) {
				if (aa.IsBareKey()) {return useTransformedXmlAttachment.ToString();}
				useTransformedXmlAttachment = aa.GetBoolean();
			} else if (aa.KeyIs("FireEDILogInEvent") || aa.KeyIs("WriteLogFilesToEvent")) {
				if (aa.IsBareKey()) {return writeLogFilesToEvent.ToString();}
				writeLogFilesToEvent = aa.GetBoolean();
			} else if (aa.KeyIs("MessageTimestamp")) {
				if (aa.IsBareKey()) {return Timestamp;}
			} else if (aa.KeyIs("MessageTimestampSent")) {
				if (aa.IsBareKey()) {return TimestampSent;}
			} else if (aa.KeyIs("EncryptMessaging")) {
				if (aa.IsBareKey()) {return EncryptMessaging.ToString();}
				EncryptMessaging = aa.GetBoolean();
			} else if (aa.KeyIs("RolloverCertStore")) {
				if (aa.IsBareKey()) {return rolloverCertStore ?? "";}
				rolloverCertStore = aa.GetValue();
			} else if (aa.KeyIs("RolloverCertStorePassword")) {
				if (aa.IsBareKey()) {return rolloverCertStorePassword ?? "";}
				rolloverCertStorePassword = aa.GetValue();
			} else if (aa.KeyIs("RolloverCertStoreType")) {
				if (aa.IsBareKey()) {return this.rolloverCertStoreType.ToString();}
				this.rolloverCertStoreType = aa.GetInt();
			} else if (aa.KeyIs("RolloverCertSubject")) {
				// The subject is combined with the store, password and type values held at that
				// moment. Those settings must be assigned before RolloverCertSubject for the
				// certificate to use them.
				if (aa.IsBareKey()) {return rolloverCert != null ? rolloverCert.Rz() : "";}
				rolloverCert = new CertStoreSettings(this.rolloverCertStoreType, rolloverCertStore, rolloverCertStorePassword, aa.GetValue());
			} else if (aa.KeyIs("RolloverSigningCertStore")) {
				if (aa.IsBareKey()) {return rolloverSigningCertStore ?? "";}
				rolloverSigningCertStore = aa.GetValue();
			} else if (aa.KeyIs("RolloverSigningCertStorePassword")) {
				if (aa.IsBareKey()) {return rolloverSigningCertStorePassword ?? "";}
				rolloverSigningCertStorePassword = aa.GetValue();
			} else if (aa.KeyIs("RolloverSigningCertStoreType")) {
				if (aa.IsBareKey()) {return rolloverSigningCertStoreType.ToString();}
				rolloverSigningCertStoreType = aa.GetInt();
			} else if (aa.KeyIs("RolloverSigningCertSubject")) {
				if (aa.IsBareKey()) {return rolloverSigningCert != null ? rolloverSigningCert.Rz() : "";}
				// Same ordering rule as RolloverCertSubject: set the signing store, password and
				// type first, then the subject.
				rolloverSigningCert = new CertStoreSettings(rolloverSigningCertStoreType, rolloverSigningCertStore, rolloverSigningCertStorePassword, aa.GetValue());
			} else {
				return base.HandleSetting(aa);
			}
			return "";
		}

		/// <summary>
		/// Logs at error level before throwing 1220. AddProcessingError maps 1220 to EBMS:0303
		/// DecompressionFailure.
		/// </summary>
		private void ThrowBadGzip() {
			string aa = "Bad GZIP format.";
			Log(0, aa);
			throw new ArchiveException(1220, aa);
		}

		/// <summary>
		/// Runs after the security header is processed. For a UserMessage it copies every payload
		/// part into an output and restores each part's initial enabled flag. It then writes
		/// duplicate-detection marker files, builds the automatic receipt, and logs every collected
		/// error. A stream supplied by the caller is written to but never closed.
		/// </summary>
		protected internal virtual void EncodePayloadParts() {
			// The hasUserMessage test is part of the loop condition, so signal-only messages skip
			// payload extraction completely.
			for (int i = 0; hasUserMessage && i < PayloadParts.Count; i++) {
				MimePart3 part = (MimePart3)PayloadParts[i];
				bool enabled = part.IsEnabled2();
				bool ownsStream = false;
				StreamWrapper output = part.GetPath();
				try {
					// When the part has no stream and a payload path is set, the directory is
					// prepared and a unique file name is built from the part's flag and the
					// "edi.data" default. That name is also recorded on the part.
					if (output == null && !StringHelper.yC(GetPayloadPath())) {
						FileHandle directory = new FileHandle(payloadPath);
						directory.rj();
						string fileName = As2Receiver.BuildUniqueFilePath(payloadPath, part.IsEnabled(), "edi.data");
						part.SetRawContentType(fileName);
						output = new FileWriteStream(fileName);
						ownsStream = true;
					}
					bool inMemory = false;
					// With no stream and no payload path, the bytes are collected in memory and
					// attached to the part after copying.
					if (output == null) {
						output = new MemoryOutputStream();
						ownsStream = true;
						inMemory = true;
					}
					string href = part.GetDisposition();
					// An href starting with '#' (or one rejected by the first test) means the
					// payload is the SOAP body, so Messaging's output bytes are written directly.
					if (StringHelper.yC(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
						output.Write(Messaging.GetOutputBytes());
					} else {
						string contentId = href;
						// A "cid:" prefix is removed before the attachment lookup, so "cid:p1" is
						// looked up as "p1". An href without the prefix is looked up exactly as
						// written.
						if (href.StartsWith("cid:", System.StringComparison.Ordinal)) {contentId = StringHelper.ss(href, 4);}
						SwaAttachment attachment = Messaging.FindPart(contentId);
						if (attachment == null) {throw new ArchiveException(1204, "Cannot find part href: " + href);}
						MimePart2 content = attachment.GetIsDirectory();
						content.Y();
						StreamWrapper input = content.d();
						// The CompressionType property, kept as the part's MIME version, must be
						// application/gzip; anything else throws 1220. Compressed parts also need
						// a MimeType property (stored as the address), otherwise 1245 is thrown.
						if (!StringHelper.yC(part.GetMimeVersion())) {
							if (!StringHelper.sj(part.GetMimeVersion(), "application/gzip")) {
								throw new ArchiveException(1220, "Unsupported compression type: " + part.GetMimeVersion());
							}
							if (StringHelper.yC(part.GetAddress())) {
								throw new ArchiveException(1245, "MIME type of the payload is required.");
							}
							try {
								GzipDecompressor gzip = new GzipDecompressor(input);
								gzip.W("");
								input = gzip;
							} catch (System.Exception) {
								ThrowBadGzip();
							}
						}
						// Copies in blocks of up to 4096 bytes until a read returns zero or less.
						// Read errors 101 and 102 are reported as bad GZIP data; other
						// ArchiveExceptions are rethrown unchanged.
						byte[] buffer = new byte[4096];
						while (true) {
							int read = 0;
							try {
								read = input.ReadBuffer(buffer);
							} catch (ArchiveException ex) {
								if (ex.U() == 102 || ex.U() == 101) {ThrowBadGzip();}
								else {throw;}
							}
							if (read <= 0) {break;}
							output.WriteRange(buffer, 0, read);
						}
					}
					if (inMemory) {part.SetContent(((MemoryOutputStream)output).x());}
					part.SetEnabled(enabled);
				} catch (System.IO.IOException ex) {
					Log(0, "Error writing to stream: " + ArchiveException.A(ex));
					throw new ArchiveException(ex, 774, "Error writing to stream: " + ArchiveException.A(ex));
				} finally {
					// Only streams created here (file or memory) are closed. A failure while
					// closing is logged but does not replace an exception already in flight.
					if (ownsStream && output != null) {
						try {
							output.CloseStream();
						} catch (System.IO.IOException ex) {
							Log(0, "Error closing stream: " + ArchiveException.A(ex));
						}
					}
				}
			}
			// Markers are created only after every payload has been copied, so a message whose
			// extraction throws is not recorded as seen. A result other than 0, which includes
			// finding an existing marker, is logged as a creation failure.
			if (detectDuplicates) {
				if (!StringHelper.yC(MessageId) && CheckMessageIdFile(true, "messageId", Messaging.GetRootSoapContent()) != 0) {
					Log(0, "Creation of message id file failed for: " + MessageId);
				}
				if (!StringHelper.yC(PullMessageId) && CheckMessageIdFile(true, "pullMessageId", Messaging.GetRootSoapContent()) != 0) {
					Log(0, "Creation of message id file failed for: " + PullMessageId);
				}
				if (!StringHelper.yC(ReceiptMessageId) && CheckMessageIdFile(true, "receiptMessageId", Messaging.GetRootSoapContent()) != 0) {
					Log(0, "Creation of message id file failed for: " + ReceiptMessageId);
				}
			}
			// A receipt is built automatically only for a UserMessage, when ReceiptLevel is not 2
			// and no receipt exists yet. It is built from the root SOAP content and the security
			// node path copied from Messaging.
			if (hasUserMessage && ReceiptLevel != 2 && (ReceiptXml == null || ReceiptXml.IsEmpty())) {
				string soapContent = Messaging.GetRootSoapContent();
				TextBuilder securityPath = new TextBuilder();
				Messaging.CopySecurityNodes(securityPath);
				this.CreateReceipt(MessageId, soapContent, securityPath.E());
			}
			for (int i = 0; i < ErrorItems.Count; i++) {
				Log(0, ErrorItems[i].ToString());
			}
		}

		/// <summary>
		/// Clears state that comes from signals before a new header is parsed, so receipt and error
		/// data from an earlier message does not remain.
		/// </summary>
		protected internal virtual void ResetReceiveState() {
			ReceiptMessageId = "";
			ReceiptTimestamp = "";
			ErrorMessageId = "";
			ErrorTimestamp = "";
			ErrorItems.Clear();
			ReceiptXml.Clear();
			ReceiptResult.Clear();
			hasUserMessage = false;
		}

		/// <summary>
		/// Throws 1213 with the text of the selected errors. Each error is reported through h and
		/// logged first. A non-empty filter id keeps only errors whose hint equals it, unless there
		/// is exactly one error. With AllowWarnings on, severity 0 entries are skipped. For
		/// example, filter "m1" with hints m1 and m2 throws only m1's text.
		/// </summary>
		protected internal void ThrowReceiveErrors(string aa) {bool ab = this.GetErrorItems() == null || !(ErrorItems.Count > 0);
		                                       if (!ab) {
		                                                 string ac = "";
		                                                 for (int ae = 0; ae < ErrorItems.Count; ae++) {
		                                                 ErrorDetail ag = (ErrorDetail)ErrorItems[ae];
		                                                 string ah = ag.ToString();
		                                                 this.h(1213, ah);
		                                                 Log(0, "Receive error: " + ah);
		                                                 ab = !StringHelper.yC(aa) && !aa.Equals(ag.GetHint()) && !(ErrorItems.Count == 1);
		                                                 if (!ab) {
		                                                           if (allowWarnings && ag.GetSeverity() == 0) {continue;}
		                                                           ab = StringHelper.yC(ac);
		                                                           if (!ab) 
		                                                           	{ac += "\r\n";}
		                                                           ac += ah;}
		                                                 }
		                                                 ab = StringHelper.yC(ac);
		                                                 // Selected messages are joined with CRLF. When
		                                                 // nothing is selected, for example when only
		                                                 // warnings are present and they are allowed, no
		                                                 // exception is thrown.
		                                                 if (!ab) {throw new ArchiveException(1213, ac);}}}

		/// <summary>
		/// Runs the base cleanup first, then returns message state and most settings to their
		/// defaults. Fields not assigned here keep their values, including the certificate stores,
		/// rollover settings, signer CA list, key agreement, derivation and digest methods, signer
		/// hash, OAEP params, log options, ExtraOptions and IdRight.
		/// </summary>
		protected internal override void CloseResources() {
			base.CloseResources();
			ParseState = 0;
			ResponseStream = null;
			defaultKey = ByteConstants.DefaultKey;
			MessageId = "";
			ReceivedMessageId = "";
			MessageIdAssigned = false;
			Timestamp = "";
			RefToMessageId = "";
			TimestampSent = "";
			FromParty.Clear();
			ToParty.Clear();
			ServiceAgreementRef = "";
			AgreementRefType = "";
			AgreementRefPMode = "";
			ServiceName = "";
			ServiceType = "";
			ActionName = "";
			ConversationIdValue = "";
			MessageProperties.Clear();
			PayloadParts.Clear();
			PullMessageId = "";
			PullTimestamp = "";
			this.PullRefToMessageId = "";
			ConversationId = "";
			AgreementRef = "";
			PullService = "";
			PullServiceType = "";
			PullAction = "";
			ReceiptMessageId = "";
			ReceiptTimestamp = "";
			ErrorMessageId = "";
			ErrorTimestamp = "";
			TempPath = "";
			ProfileNumber = 0;
			ErrorItems.Clear();
			ReceiptXml.Clear();
			ReceiptResult.Clear();
			// Messaging's state is reset here as well, so a later ReadMessage starts from an empty
			// processor.
			Messaging.ResetState();
			ReceiptLevel = 0;
			profileFlags = 0;
			encryptionAlgorithm = "AES128GCM";
			keyEncryptionAlgorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			rsaHashAlgorithm = "SHA256";
			referenceHashAlgorithm = "SHA256";
			mgfHashAlgorithm = "SHA256";
			PartyIdType = "";
			MessageRole = "";
			Mpc = "";
			localEndpoint = "";
			payloadPath = "";
			this.compressXmlPayloads = true;
			detectDuplicates = false;
			isDuplicate = false;
			closeStreamAfterProcessing = true;
			// The log level is reset without calling Messaging. Messaging gets the level again
			// when ReadMessage pushes fR().
			logLevel = 1;
			requireEncryption = false;
			requireSignature = false;
			authHeader = "";
			maxRetries = 0;
			proxyUser = "";
			useNonce = true;
			filenameProperty = "";
			messageTypeFlags = 0;
			attachXmlFiles = true;
			allowWarnings = false;
			this.ebVersion = "eb3";
			soapPrefix = "soapenv";
			signingTokenFormat = 0;
			encryptionTokenFormat = 0;
			buildInclusiveNamespaces = true;
			transformReceipt = true;
			this.normalizeIssuerSubject = true;
			forceSigningCert = true;
			debugSettings.Clear();
			EncryptMessaging = false;
		}

		/// <summary>
		/// Must run before ParseMessage. The steps are: reset Messaging, point it at the temp path,
		/// restrict security processing to the "ebms" actor, copy the log and debug settings, load
		/// the MIME envelope using ExtraOptions, attach ResponseStream as input, and process it.
		/// The Messaging header is parsed only after that.
		/// </summary>
		protected internal void ReadMessage() {
			Messaging.ResetState();
			Messaging.SetInputText(TempPath);
			Messaging.SetSecurityActorFilter("ebms");
			Messaging.SetLogFilter(GetLogOptions());
			Messaging.SetLogLevel(fR());
			for (int i = 0; i < debugSettings.Count; i++) {
				Messaging.cJ(debugSettings[i].ToString());
			}
			Messaging.LoadMimeMessage(this.GetExtraOptions());
			Messaging.SetInputSource(ResponseStream);
			Log(2, "Csoapsa: Starting to read message.");
			try {
				Messaging.ProcessIncoming();
			} catch (System.Exception ex) {
				// After a processing failure, a temp stream owned here is closed and dropped
				// before deciding whether to rethrow, so it is not left open either way.
				if (HasTempStream && ResponseStream != null) {
					try {
						ResponseStream.CloseStream();
					} catch (System.Exception) {
					}
					ResponseStream = null;
					HasTempStream = false;
				}
				// ReceiptLevel 2 never fails here. Level 1 fails only when the root SOAP content
				// is non-empty and is not "200 OK". Any other level always fails with 1201, and
				// that error is recorded for an ebMS error reply.
				bool fail = true;
				if (ReceiptLevel == 2) {
					fail = false;
				} else if (ReceiptLevel == 1) {
					fail = Messaging.GetRootSoapContent().Length > 0 && !StringHelper.sj(Messaging.GetRootSoapContent(), "200 OK");
				}
				if (fail) {
					Log(0, "Invalid eb message (Unexpected data). " + ArchiveException.A(ex));
					this.AddProcessingError(1201);
					throw new ArchiveException(ex, 1201, "Invalid eb message (Unexpected data). " + ArchiveException.A(ex));
				}
			}
			try {
				this.ParseMessagingHeader();
				ParseState = 1;
			} catch (ArchiveException ex) {
				// A 1201 error from the header parse is held in PendingError with ParseState 1, so
				// ParseMessage can try again after security processing. Errors 1246 and 1247
				// (repeated From or To) are rethrown as 1201.
				if (ex.U() == 1201) {
					ParseState = 1;
					PendingError = ex;
				} else if (ex.U() == 1246 || ex.U() == 1247) {
					throw new ArchiveException(ex, 1201, ex.A());
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Does nothing when Messaging produced no header output; the previous state is kept.
		/// Otherwise it wraps the output in a &lt;Header&gt; element so several header blocks parse
		/// as one document. If no Messaging element is found there, it re-parses the whole SOAP
		/// envelope, and it throws 1201 when neither place has one.
		/// </summary>
		private void ParseMessagingHeader() {
			SetSoapPrefix(Messaging.GetSoapPrefix());
			string header = Messaging.GetOutputMessage();
			if (header.Length > 0) {
				ResetReceiveState();
				MarkupParser parser = new MarkupParser(this, P);
				parser.SetBuildDom(true);
				parser.AppendText("<Header>" + header + "</Header>");
				if (parser.IsNodeAvailable("/Header/Messaging")) {
					parser.ValidateXPath("/Header/Messaging");
				} else {
					parser.ResetState();
					parser.AppendText(Messaging.GetRootSoapContent());
					if (!parser.IsNodeAvailable("/Envelope/Header/Messaging")) {
						throw new ArchiveException(1201, "There is no ebXML Messaging element.");
					}
					parser.ValidateXPath("/Envelope/Header/Messaging");
				}
				// The namespace value reported for the Messaging element becomes ebVersion and is
				// later used as the Receipt prefix.
				this.ebVersion = parser.GetNodeNamespace();
				if (StringHelper.yC(this.ebVersion)) {this.ebVersion = "eb3";}
				ItemList children = parser.GetChildNodes();
				// signalIndex is the 1-based position among SignalMessage siblings only. For
				// UserMessage, SignalMessage, SignalMessage the values are 1 and 2, which
				// CreateReceiptSignal uses in its XPath predicate.
				int signalIndex = 0;
				for (int i = 0; i < children.Count; i++) {
					ElementDefinition child = (ElementDefinition)children[i];
					if (child.g("UserMessage")) {
						ParseUserMessage(parser, child);
					} else if (child.g("SignalMessage")) {
						signalIndex++;
						ParseSignalMessage(parser, child, signalIndex);
					}
				}
			}
		}

		/// <summary>
		/// Calling this a second time does nothing once ParseState reaches 2. With duplicate
		/// detection on, a log directory is required (otherwise 1218). Each of the message id, pull
		/// message id and receipt message id that is present is checked for an existing marker
		/// file, and a match only sets isDuplicate and logs.
		/// </summary>
		protected internal void ParseMessage() {
			string message;
			if (ParseState >= 2) {
				Log(2, "The request is already parsed and will not be re-parsed.");
				return;
			}
			isDuplicate = false;
			if (detectDuplicates) {
				if (StringHelper.yC(GetLogDirectory())) {
					message = "LogDirectory must be set if DetectDuplicates is enabled.";
					Log(0, message);
					this.AddProcessingError(1218);
					throw new ArchiveException(1218, message);
				}
				if (!StringHelper.yC(MessageId) && this.CheckMessageIdFile(false, "messageId", Messaging.GetRootSoapContent()) == 1) {
					isDuplicate = true;
					Log(0, "Duplicate message detected with Id: " + MessageId);
				}
				if (!StringHelper.yC(PullMessageId) && this.CheckMessageIdFile(false, "pullMessageId", Messaging.GetRootSoapContent()) == 1) {
					isDuplicate = true;
					Log(0, "Duplicate message detected with Id: " + PullMessageId);
				}
				if (!StringHelper.yC(ReceiptMessageId) && this.CheckMessageIdFile(false, "receiptMessageId", Messaging.GetRootSoapContent()) == 1) {
					isDuplicate = true;
					Log(0, "Duplicate message detected with Id: " + ReceiptMessageId);
				}
			}
			Log(1, "Parsing eb message.");
			Messaging.SetInputText(TempPath);
			// Before security processing, the configured certificates, rollover certificate,
			// signer CA ids, required Messaging element and comment handling are applied to
			// Messaging.
			Messaging.SetEncryptionCertificate(this.GetEncryptCertStore());
			Messaging.SetDebugCertificate(rolloverCert);
			Messaging.SetSigningCertificate(GetDecryptCertStore());
			Messaging.SetSignerCertIds(signerCaCerts);
			Messaging.SetSkipTrustCheck(verifySignerCertChain);
			Messaging.SetRequiredElement("/Envelope/Header/Messaging");
			Messaging.SetIncludeComments(useTransformedXmlAttachment);
			try {
				Messaging.ProcessSecurityHeader();
				// Decrypted WS-Security header payloads are copied into wsseHeaderPayloadNodes,
				// replacing the earlier contents.
				ResizeWsseHeaderPayloadNodes(Messaging.GetDecryptedHeaderCount());
				for (int i = 0; i < GetWsseHeaderPayloadNodesCount(); i++) {
					SetWsseHeaderPayloadNode(i, Messaging.GetDecryptedHeader(i));
				}
				// The header parse that was held back is retried now that the security header has
				// been processed. It may throw again, and that error is recorded through the catch
				// below.
				if (PendingError != null) {
					this.ParseMessagingHeader();
					PendingError = null;
				}
			} catch (ArchiveException ex) {
				this.AddProcessingError(ex.U());
				throw;
			} finally {
				if (HasTempStream && ResponseStream != null) {
					try {
						ResponseStream.CloseStream();
					} catch (System.Exception) {
					}
					ResponseStream = null;
					HasTempStream = false;
				}
				// When no decrypt certificate store was configured, the signing certificate that
				// Messaging ends up with is stored and reused by later calls.
				if (GetDecryptCertStore() == null) {
					SetDecryptCertStore(Messaging.GetSigningCertificate());
				}
			}
			// The RequireSignature and RequireEncryption checks apply only when a UserMessage was
			// seen (type flag 2). Errors 1239 and 1240 both map to EBMS:0103 PolicyNoncompliance.
			if ((this.GetMessageTypeFlags() & 2) == 2) {
				if (requireSignature && !Messaging.HasSignatureValue()) {
					message = "RequireSignature is set to 'True', but the message is not signed.";
					Log(0, message);
					this.AddProcessingError(1239);
					throw new ArchiveException(1239, message);
				}
				if (requireEncryption && !Messaging.HasDecryptedContent()) {
					message = "RequireEncryption is set to 'True', but the message is not encrypted.";
					Log(0, message);
					this.AddProcessingError(1240);
					throw new ArchiveException(1240, message);
				}
			}
			// ParseState becomes 2 before payload extraction. If EncodePayloadParts throws, a
			// later ParseMessage call still returns early and does not re-parse.
			ParseState = 2;
			try {
				EncodePayloadParts();
			} catch (ArchiveException ex) {
				this.AddProcessingError(ex.U());
				throw;
			}
			Log(1, "Finished parsing eb message.");
		}

		/// <summary>
		/// Replaces all UserMessage fields with the values from this element and sets type flag 2.
		/// MessageInfo, PartyInfo and CollaborationInfo must each appear exactly once. A repeat of
		/// one of them, or a missing element after the loop, throws 1201 after recording an
		/// EBMS:0009 error. A child element that is not recognised is only logged.
		/// </summary>
		private void ParseUserMessage(MarkupParser parser, ElementDefinition userMessage) {
			string message;
			if (userMessage == null) {
				return;
			}
			this.ClearUserMessage();
			hasUserMessage = true;
			Log(2, "Found UserMessage element.");
			messageTypeFlags |= 2;
			// A mismatched MPC is logged at error level and the received value is adopted, but
			// parsing continues.
			if (!StringHelper.yC(Mpc)) {
				string mpc = this.GetAttributeValue(userMessage, "mpc", true);
				if (!StringHelper.sj(Mpc, mpc)) {
					message = "The MPC in the response does not match the MPC in the request: expected: " + Mpc + ", but was: " + mpc;
					Log(0, message);
					SetMpc(mpc);
				}
			}
			ElementDefinition partyInfo = null;
			ElementDefinition messageInfo = null;
			ElementDefinition collaborationInfo = null;
			for (int i = 0; i < userMessage.bDc(); i++) {
				ElementDefinition child = userMessage.xj(i);
				if (child.g("MessageInfo")) {
					Log(2, "Found MessageInfo element.");
					if (messageInfo != null) {
						message = "Invalid eb message (MessageInfo element can only occur once).";
						Log(0, message);
						this.AddProcessingError(1201);
						throw new ArchiveException(1201, message);
					}
					messageInfo = child;
					string messageId = GetChildText(child, "MessageId", true);
					// The received id is not treated as locally assigned, so SetMessageId may move
					// log files when the templates use %messageid%.
					MessageIdAssigned = false;
					this.SetMessageId(messageId);
					ReceivedMessageId = messageId;
					Timestamp = GetChildText(child, "Timestamp", true);
					RefToMessageId = GetChildText(child, "RefToMessageId", false);
					Log(2, "\tMessageId: " + MessageId + ", Timestamp: " + Timestamp);
					if (!StringHelper.yC(RefToMessageId)) {
						Log(2, "\tRefToMessageId: " + RefToMessageId);
					}
				} else if (child.g("PartyInfo")) {
					Log(2, "Found PartyInfo element.");
					if (partyInfo != null) {
						message = "Invalid eb message (PartyInfo element can only occur once).";
						Log(0, message);
						this.AddProcessingError(1201);
						throw new ArchiveException(1201, message);
					}
					partyInfo = child;
					ElementDefinition from = null;
					ElementDefinition to = null;
					for (int j = 0; j < partyInfo.bDc(); j++) {
						ElementDefinition party = partyInfo.xj(j);
						if (party.g("From")) {
							if (from != null) {
								message = "Invalid eb message (From element can only occur once).";
								Log(0, message);
								this.AddProcessingError(1201);
								// A repeated From records a 1201 error but throws 1246, and a
								// repeated To throws 1247. ReadMessage turns both back into 1201.
								throw new ArchiveException(1246, message);
							}
							from = party;
							Log(2, "Found From element in PartyInfo.");
							// The Role child is required. Every PartyId child is added with its
							// optional type attribute, and the order of the ids is kept.
							FromParty.SetNamespaceUri(GetChildText(from, "Role", true));
							for (int k = 0; k < from.bDc(); k++) {
								ElementDefinition partyId = from.xj(k);
								if (partyId.g("PartyId")) {
									FromParty.AddPair(partyId.bDZ(), this.GetAttributeValue(partyId, "type", false));
								}
							}
							Log(2, "\tPartyId: " + FromParty.GetText() + ", Role: " + FromParty.GetNamespaceUri() + ", @type: " + FromParty.GetPath());
						} else if (party.g("To")) {
							if (to != null) {
								message = "Invalid eb message (To element can only occur once).";
								Log(0, message);
								this.AddProcessingError(1201);
								throw new ArchiveException(1247, message);
							}
							to = party;
							Log(2, "Found To element in PartyInfo.");
							ToParty.SetNamespaceUri(GetChildText(to, "Role", true));
							for (int k = 0; k < to.bDc(); k++) {
								ElementDefinition partyId = to.xj(k);
								if (partyId.g("PartyId")) {
									ToParty.AddPair(partyId.bDZ(), this.GetAttributeValue(partyId, "type", false));
								}
							}
							Log(2, "\tPartyId: " + ToParty.GetText() + ", Role: " + ToParty.GetNamespaceUri() + ", @type: " + ToParty.GetPath());
						} else {
							message = "Invalid eb message (unexpected element: " + party.bDG() + ").";
							Log(0, message);
							this.AddProcessingError(1201);
							throw new ArchiveException(1201, message);
						}
					}
					if (from == null) {
						message = "Invalid eb message (Cannot find From element).";
						Log(0, message);
						this.AddProcessingError(1201);
						throw new ArchiveException(1201, message);
					}
					if (to == null) {
						message = "Invalid eb message (Cannot find To element).";
						Log(0, message);
						this.AddProcessingError(1201);
						throw new ArchiveException(1201, message);
					}
					// Once the sender is known, the log files are moved when the log templates use
					// %as4from%.
					this.UpdateLogPathForSender();
				} else if (child.g("CollaborationInfo")) {
					Log(2, "Found CollaborationInfo element.");
					if (collaborationInfo != null) {
						message = "Invalid eb message (CollaborationInfo element can only occur once).";
						Log(0, message);
						this.AddProcessingError(1201);
						throw new ArchiveException(1201, message);
					}
					collaborationInfo = child;
					// AgreementRef is optional. Service, Action and ConversationId are required,
					// and a missing one throws 1201 from GetChildElement.
					ElementDefinition agreementRef = GetChildElement(collaborationInfo, "AgreementRef", false);
					if (agreementRef != null) {
						Log(2, "Found AgreementRef element.");
						ServiceAgreementRef = agreementRef.bDZ();
						AgreementRefType = this.GetAttributeValue(agreementRef, "type", false);
						AgreementRefPMode = this.GetAttributeValue(agreementRef, "pmode", false);
						Log(2, "\tAgreementRef: " + ServiceAgreementRef + ", @type: " + AgreementRefType + ", @pmode: " + AgreementRefPMode);
					}
					ElementDefinition service = GetChildElement(child, "Service", true);
					Log(2, "Found Service element.");
					ServiceName = service.bDZ();
					ServiceType = this.GetAttributeValue(service, "type", false);
					Log(2, "\tService: " + ServiceName + ", @type: " + ServiceType);
					ActionName = GetChildText(child, "Action", true);
					Log(2, "Found Action element.");
					Log(2, "\tAction: " + ActionName);
					ConversationIdValue = GetChildText(child, "ConversationId", true);
					Log(2, "Found ConversationId element.");
					Log(2, "\tConversationId: " + ConversationIdValue);
				} else if (child.g("MessageProperties")) {
					Log(2, "Found MessageProperties element.");
					for (int j = 0; j < child.bDc(); j++) {
						ElementDefinition property = child.xj(j);
						if (property.g("Property")) {
							Log(2, "Found Property element.");
							// The Property name attribute is required. The optional type attribute
							// is stored with the name and value.
							NameValuePair3 pair = new NameValuePair3(this.GetAttributeValue(property, "name", true), property.bDZ(), this.GetAttributeValue(property, "type", false));
							MessageProperties.Add(pair);
							Log(2, "\tName: " + pair.GetText() + ", Value: " + pair.GetIsDirectory() + ", @type: " + pair.GetScope());
						}
					}
				} else if (child.g("PayloadInfo")) {
					Log(2, "Found PayloadInfo element.");
					for (int j = 0; j < child.bDc(); j++) {
						ElementDefinition partInfo = child.xj(j);
						if (partInfo.g("PartInfo")) {
							Log(2, "Found PartInfo element.");
							MimePart3 part = new MimePart3();
							string href = this.GetAttributeValue(partInfo, "href", false);
							part.SetDisposition(href);
							PayloadParts.Add(part);
							bool hasMimeType = false;
							bool hasFileName = false;
							ElementDefinition partProperties = GetChildElement(partInfo, "PartProperties", false);
							if (partProperties != null) {
								Log(2, "Found PartProperties element.");
								for (int k = 0; k < partProperties.bDc(); k++) {
									ElementDefinition property = partProperties.xj(k);
									if (property.g("Property")) {
										Log(2, "Found Property element.");
										string name = this.GetAttributeValue(property, "name", true);
										string value = property.bDZ();
										Log(2, "\tName: " + name + ", Value: " + value);
										// MimeType, CompressionType and the configured
										// FilenameProperty are matched ignoring case and stored on
										// the part. Every other property becomes an extension.
										if (EdiHelpers.EqualsIgnoreCase(name, "MimeType")) {
											part.SetContentType(value);
											part.SetAddress(value);
											hasMimeType = true;
										} else if (EdiHelpers.EqualsIgnoreCase(name, "CompressionType")) {
											part.SetMimeVersion(value);
										} else if (EdiHelpers.EqualsIgnoreCase(name, filenameProperty)) {
											part.SetContentTypeHeader(value);
											part.SetContentDescription(value);
											hasFileName = true;
										} else {
											part.AddExtension(new NameValuePair3(name, value));
										}
									}
								}
							}
							SwaAttachment attachment = null;
							// The attachment is found the same way EncodePayloadParts finds it:
							// the SOAP body for '#' hrefs and the attachment for "cid:" hrefs.
							// Other hrefs get no attachment here, so they get no content type or
							// file name defaults.
							if (StringHelper.yC(href) || href.StartsWith("#", System.StringComparison.Ordinal)) {
								attachment = Messaging.GetBodyPart();
							} else if (part.GetDisposition().StartsWith("cid:", System.StringComparison.Ordinal)) {
								attachment = Messaging.FindPart(StringHelper.ss(part.GetDisposition(), 4));
							}
							if (attachment != null) {
								if (!hasMimeType) {
									TextBuilder contentType = new TextBuilder();
									attachment.ReadContentType(contentType);
									if (contentType.x() > 0) {part.SetContentType(contentType.E());}
								}
								if (!hasFileName) {
									TextBuilder attachmentName = new TextBuilder();
									attachment.ReadAttachmentName(attachmentName);
									TextBuilder fileName = new TextBuilder();
									attachment.ReadFileName(fileName);
									// When the attachment has no name, its file name is used
									// instead. When either one is present, it is parsed onto the
									// part, and the raw file name is stored as both description
									// and raw content type.
									if (attachmentName.x() <= 0) {attachmentName = fileName;}
									if (attachmentName.x() > 0) {
										part.ParseFileName(attachmentName.E());
										part.SetContentDescription(fileName.E());
										part.SetRawContentType(fileName.E());
									}
								}
							}
							// Every parsed part starts out disabled. EncodePayloadParts reads this
							// flag before copying and writes it back afterwards.
							part.SetEnabled(false);
						}
					}
				} else {
					Log(2, "Unknown element " + child.bDG());
				}
			}
			// The required elements are checked in the order PartyInfo, MessageInfo,
			// CollaborationInfo. When several are missing, the error names the first one in that
			// order.
			if (partyInfo == null) {
				message = "Invalid eb message (Cannot find PartyInfo element).";
				Log(0, message);
				this.AddProcessingError(1201);
				throw new ArchiveException(1201, message);
			}
			if (messageInfo == null) {
				message = "Invalid eb message (Cannot find MessageInfo element).";
				Log(0, message);
				this.AddProcessingError(1201);
				throw new ArchiveException(1201, message);
			}
			if (collaborationInfo == null) {
				message = "Invalid eb message (Cannot find CollaborationInfo element).";
				Log(0, message);
				this.AddProcessingError(1201);
				throw new ArchiveException(1201, message);
			}
		}

		/// <summary>
		/// Mpc is always reassigned from the PullRequest's "mpc" value. A child element that
		/// appears more than once leaves its last value, and unrecognised children are ignored.
		/// </summary>
		private void ParsePullRequest(MarkupParser parser, ElementDefinition pullRequest) {
			Mpc = MessageUtils.K(pullRequest, "mpc");
			for (int i = 0; i < pullRequest.bDc(); i++) {
				ElementDefinition child = pullRequest.xj(i);
				if (child.g("RefToMessageId")) {
					this.PullRefToMessageId = child.bDZ();
				} else if (child.g("ConversationId")) {
					ConversationId = child.bDZ();
				} else if (child.g("AgreementRef")) {
					AgreementRef = child.bDZ();
				} else if (child.g("Service")) {
					PullService = child.bDZ();
					PullServiceType = MessageUtils.K(child, "type");
				} else if (child.g("Action")) {
					PullAction = child.bDZ();
				}
			}
		}

		/// <summary>
		/// When TransformReceipt is on, MessageUtils.I is given the root SOAP content, the 1-based
		/// path to this receipt and the exclusive c14n identifier. For example, signal 2, receipt 1
		/// gives "/Envelope/Header/Messaging/SignalMessage[2]/Receipt[1]". When it is off, the
		/// receipt's raw source text range is kept.
		/// </summary>
		protected internal virtual StringPair CreateReceiptSignal(MarkupParser aa, ElementDefinition ab, int ac, int ae) {ReceiptResult = new StringPair();
		                                                                      StringPair ag;
		                                                                      bool ah = !GetTransformReceipt();
		                                                                      if (!ah) 
		                                                                      	{StringPair aj = ReceiptResult;
		                                                                           string ak = Messaging.GetRootSoapContent();
		                                                                           aj.SetPrimaryValue(MessageUtils.I(ak, "/Envelope/Header/Messaging/SignalMessage[" + ac + "]/Receipt[" + ae + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));}
		                                                                      else 
		                                                                      	{ReceiptResult.SetPrimaryValue(aa.GetRange(ab.bDa(), ab.bDy()));}
		                                                                      ag = ReceiptResult;
		                                                                      return ag;}

		/// <summary>
		/// The errorCode and severity attributes are required (1201 if missing). Severity "failure"
		/// becomes 1 and any other value becomes 0. The origin, category and ErrorDetail values go
		/// to the protocol, component and origin fields respectively.
		/// </summary>
		private ErrorDetail ParseError(ElementDefinition element) {
			ErrorDetail error = new ErrorDetail();
			error.SetProtocol(this.GetAttributeValue(element, "origin", false));
			error.SetComponent(this.GetAttributeValue(element, "category", false));
			error.SetErrorCode(this.GetAttributeValue(element, "errorCode", true));
			error.SetSeverity(ParseSeverity(this.GetAttributeValue(element, "severity", true)));
			error.SetHint(this.GetAttributeValue(element, "refToMessageInError", false));
			error.SetDescription(GetChildText(element, "Description", false));
			error.SetOrigin(GetChildText(element, "ErrorDetail", false));
			error.SetShortDescription(this.GetAttributeValue(element, "shortDescription", false));
			return error;
		}

		/// <summary>
		/// Turns an internal error code into an ebMS error with severity 1, categorised and
		/// pointing at the message it refers to. For example, 1220 becomes EBMS:0303
		/// DecompressionFailure in category Communication. Code 1242 refers to the pull message id;
		/// every other code refers to the user message id. Unlisted codes become EBMS:0004 Other.
		/// </summary>
		private void AddProcessingError(int code) {
			string errorCode;
			string shortDescription;
			string refToMessage;
			string category;
			if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
				errorCode = "EBMS:0009";
				shortDescription = "InvalidHeader";
				category = "Unpackaging";
				refToMessage = this.GetMessageId();
			} else if (code == 1242) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessage = this.GetPullMessageId();
			} else if (code == 1230 || code == 1227 || code == 1229) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessage = this.GetMessageId();
			} else if (code == 1238 || code == 1236) {
				errorCode = "EBMS:0102";
				shortDescription = "FailedDecryption";
				category = "Processing";
				refToMessage = this.GetMessageId();
			} else if (code == 1220) {
				errorCode = "EBMS:0303";
				shortDescription = "DecompressionFailure";
				category = "Communication";
				refToMessage = this.GetMessageId();
			} else if (code == 1239 || code == 1240) {
				errorCode = "EBMS:0103";
				shortDescription = "PolicyNoncompliance";
				category = "Processing";
				refToMessage = this.GetMessageId();
			} else if (code == 1214 || code == 1240) {
				errorCode = "EBMS:0302";
				shortDescription = "InvalidReceipt";
				category = "Communication";
				refToMessage = this.GetMessageId();
			} else if (code == 1204) {
				errorCode = "EBMS:0011";
				shortDescription = "ExternalPayloadError";
				category = "Content";
				refToMessage = this.GetMessageId();
			} else {
				errorCode = "EBMS:0004";
				shortDescription = "Other";
				category = "Content";
				refToMessage = this.GetMessageId();
			}
			ErrorDetail error = new ErrorDetail(errorCode, 1, "", shortDescription);
			error.SetHint(refToMessage);
			error.SetComponent(category);
			ErrorItems.Add(error);
		}

		/// <summary>
		/// Writes a Receipt element in the ebMS 3.0 core namespace without line breaks or
		/// indentation. When signature References are found, each one goes into
		/// NonRepudiationInformation; otherwise the original UserMessage is embedded. A missing
		/// UserMessage throws 1205.
		/// </summary>
		private void BuildReceipt(string messageId, string soapContent, string securityPath) {
			ReceiptXml = new StringPair();
			ReceiptXml.SetSecondaryValue(messageId);
			TextXmlWriter writer = new TextXmlWriter(this, P);
			writer.SetNewLine("");
			writer.SetIndentString("");
			writer.StartElement(this.ebVersion + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			MarkupParser parser = new MarkupParser(this, P);
			parser.SetBuildDom(true);
			parser.AppendText(soapContent);
			// When no security path was supplied, the envelope's own Security header is used if it
			// exists.
			if (StringHelper.yC(securityPath) && parser.IsNodeAvailable("/Envelope/Header/Security")) {
				securityPath = "/Envelope/Header/Security";
			}
			string referencePath = securityPath + "/Signature/SignedInfo/Reference";
			if (!StringHelper.yC(securityPath) && parser.IsNodeAvailable(referencePath)) {
				ElementDefinition reference = parser.FindNode(referencePath);
				writer.StartElement("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				ElementDefinition signedInfo = reference.bDi();
				// referenceIndex counts only the Reference entries among the SignedInfo children,
				// and each gets its own 1-based XPath. With two References, the paths end in
				// Reference[1] and Reference[2].
				int referenceIndex = 0;
				for (int i = 0; i < signedInfo.bDc(); i++) {
					reference = signedInfo.xj(i);
					if (reference.g("Reference")) {
						referenceIndex++;
						writer.StartElement("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						if (GetTransformReceipt()) {
							writer.WriteRaw(MessageUtils.v(soapContent, referencePath + "[" + referenceIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						} else {
							writer.WriteRaw(parser.GetRange(reference.bDa(), reference.bDy()));
						}
						writer.EndElement();
					}
				}
				writer.EndElement();
			} else {
				ElementDefinition userMessage = parser.FindNode("/Envelope/Header/Messaging/UserMessage");
				if (userMessage == null) {
					Log(0, "Unknown orginal message.");
					throw new ArchiveException(1205, "Unknown original message.");
				}
				if (GetTransformReceipt()) {
					writer.WriteRaw(MessageUtils.I(soapContent, userMessage.bDk(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				} else {
					writer.WriteRaw(parser.GetRange(userMessage.bDa(), userMessage.bDy()));
				}
			}
			writer.EndDocument();
			// The written bytes become the primary value; the secondary value was set to the
			// acknowledged message id at the start.
			ReceiptXml.SetPrimaryValue(StringHelper.rO(writer.GetBytes()));
		}

		/// <summary>
		/// Returns 1 when the marker file for this kind already exists. It returns 0 when create is
		/// true and the file was newly created. It returns 2 in all other cases: no path could be
		/// built, a write failed (the file is then removed), any exception occurred (logged at
		/// debug level), or create is false and no file exists.
		/// </summary>
		private int CheckMessageIdFile(bool create, string kind, string content) {
			try {
				string directory = GetLogDirectory();
				// The log directory is trimmed and loses one trailing slash or backslash before a
				// separator and the id path are appended.
				directory = directory.Trim();
				if (directory.EndsWith("\\", System.StringComparison.Ordinal) || directory.EndsWith("/", System.StringComparison.Ordinal)) {
					directory = StringHelper.yN(directory, 0, directory.Length - 1);
				}
				TextBuilder2 path = new TextBuilder2();
				path.byu(directory + FileHandle.rr());
				if (BuildMessageIdPath(path, kind)) {
					FileHandle file = new FileHandle(path.d());
					if (file.H()) {
						return 1;
					}
					if (create && file.ra()) {
						StreamWrapper output = null;
						try {
							if (!StringHelper.yC(content)) {
								output = new FileWriteStream(file);
								output.Write(StringHelper.wC(file.U()));
								output.FlushStream();
								output.CloseStream();
								output = null;
							}
						} catch (System.Exception) {
							if (output != null) {
								output.CloseStream();
							}
							file.j();
							return 2;
						}
						return 0;
					}
				}
			} catch (System.Exception ex) {
				Log(2, ArchiveException.A(ex));
			}
			return 2;
		}

		private string GenerateMessageId() {
			// The id is the MessageUtils.d() value followed by "@" and the IdRight domain.
			string aa = MessageUtils.d() + "@" + GetPartyIdDomain();
			return aa;
		}

		/// <summary>
		/// Does nothing when the id is unchanged or there is no logger. Otherwise the id is stored,
		/// and the log files are moved when the directory or file template contains %messageid%
		/// (checked ignoring case) and the id was not assigned locally.
		/// </summary>
		private void SetMessageId(string messageId) {
			if (messageId.Equals(MessageId) || GetLogger() == null) {
				return;
			}
			MessageId = messageId;
			string directoryTemplate = Logger.GetDirectoryTemplate().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string fileTemplate = this.GetFileNameFormat().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if ((directoryTemplate.Contains("%messageid%") || fileTemplate.Contains("%messageid%")) && !MessageIdAssigned) {
				this.RelocateLogFiles();
			}
		}

		/// <summary>
		/// The old log and payload directories are captured, then the logger path is reset and a
		/// new log file is created. If the payload directory changed, each file in the old log
		/// folder gets the new base name plus its suffix from the first dot; an existing target is
		/// deleted first. The old folder is removed if the log directory itself changed.
		/// </summary>
		private void RelocateLogFiles() {
			string oldDirectory = GetLogDirectory();
			string oldPath = GetPayloadDirectory();
			Logger.ResetCurrentPath();
			Logger.CreateLogFile();
			if (!oldPath.Equals(GetPayloadDirectory())) {
				FileHandle current = new FileHandle(GetPayloadDirectory());
				string baseName = current.U();
				FileHandle oldFolder = new FileHandle(oldDirectory);
				FileHandle[] files = oldFolder.rs();
				for (int i = 0; i < files.Length; i++) {
					string name = files[i].U();
					string extension = StringHelper.ss(name, name.IndexOf('.'));
					FileHandle target = new FileHandle(GetLogDirectory(), baseName + extension);
					if (!target.U().Equals(name)) {
						if (target.H()) {
							target.j();
						}
						SystemUtils.SamePath(files[i], target);
					}
				}
				if (!GetLogDirectory().Equals(oldDirectory)) {
					oldFolder.j();
				}
			}
		}

		private void UpdateLogPathForSender() {
			string directoryTemplate = Logger.GetDirectoryTemplate().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string fileTemplate = this.GetFileNameFormat().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// The %as4from% token is matched ignoring case. Without it, the sender does not affect
			// where log files go.
			if (directoryTemplate.Contains("%as4from%") || fileTemplate.Contains("%as4from%")) {
				this.RelocateLogFiles();
			}
		}

		/// <summary>
		/// Sets a type flag for each signal child: 8 for Error, 1 for PullRequest, 4 for Receipt.
		/// At the end, the signal's MessageInfo id and timestamp go to only one set of fields, by
		/// priority: error first, then pull, then receipt. A signal with only MessageInfo is stored
		/// as a receipt.
		/// </summary>
		private void ParseSignalMessage(MarkupParser parser, ElementDefinition signal, int signalIndex) {
			if (signal == null) {
				return;
			}
			Log(2, "Found SignalMessage element.");
			string messageId = "";
			string timestamp = "";
			string refToMessageId = "";
			bool isError = false;
			bool isPullRequest = false;
			int receiptIndex = 0;
			StringPair receipt = null;
			for (int i = 0; i < signal.bDc(); i++) {
				ElementDefinition child = signal.xj(i);
				if (child.g("MessageInfo")) {
					Log(2, "Found MessageInfo element.");
					messageId = GetChildText(child, "MessageId", true);
					timestamp = GetChildText(child, "Timestamp", true);
					refToMessageId = GetChildText(child, "RefToMessageId", false);
					Log(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
					if (!StringHelper.yC(refToMessageId)) {
						Log(2, "\tRefToMessageId: " + refToMessageId);
					}
				} else if (child.g("Error")) {
					messageTypeFlags |= 8;
					isError = true;
					Log(2, "Found Error element.");
					ErrorDetail error = this.ParseError(child);
					// An error's hint becomes the MessageInfo RefToMessageId, but only if
					// MessageInfo came earlier in the element order. A refToMessageInError
					// attribute on the Error replaces it.
					error.SetHint(refToMessageId);
					string refToMessageInError = this.GetAttributeValue(child, "refToMessageInError", false);
					if (!StringHelper.yC(refToMessageInError)) {
						error.SetHint(refToMessageInError);
					}
					ErrorItems.Add(error);
					error.SetRecoverable(false);
					Log(2, "\t@errorCode: " + error.IsEnabled() + ", @severity: " + GetSeverityName(error.GetSeverity()) + ", Description: " + error.GetDescription());
				} else if (child.g("PullRequest")) {
					messageTypeFlags |= 1;
					isPullRequest = true;
					ParsePullRequest(parser, child);
				} else if (child.g("Receipt")) {
					receiptIndex++;
					messageTypeFlags |= 4;
					receipt = this.CreateReceiptSignal(parser, child, signalIndex, receiptIndex);
				} else {
					Log(2, "Unknown element " + child.bDG());
				}
			}
			if (isError) {
				ErrorMessageId = messageId;
				ErrorTimestamp = timestamp;
			} else if (isPullRequest) {
				PullMessageId = messageId;
				PullTimestamp = timestamp;
			} else {
				ReceiptMessageId = messageId;
				ReceiptTimestamp = timestamp;
				if (receipt != null) {
					// The receipt's secondary value records which message it acknowledges. Only
					// the last receipt of this signal is linked, because CreateReceiptSignal
					// replaces ReceiptResult each time.
					receipt.SetSecondaryValue(refToMessageId);
				}
			}
		}

		/// <summary>
		/// Clears only the UserMessage fields. Signal, pull and configuration fields are left as
		/// they are.
		/// </summary>
		private void ClearUserMessage() {
			MessageId = "";
			ReceivedMessageId = "";
			Timestamp = "";
			RefToMessageId = "";
			FromParty.Clear();
			ToParty.Clear();
			ServiceAgreementRef = "";
			AgreementRefType = "";
			AgreementRefPMode = "";
			ServiceName = "";
			ServiceType = "";
			ActionName = "";
			ConversationIdValue = "";
			MessageProperties.Clear();
			PayloadParts.Clear();
		}

		/// <summary>
		/// A message is written when its level is at or below the configured level (0 error, 1
		/// info, 2 debug). At the default level 1, Log(2, ...) is dropped. It goes to the ".log"
		/// file only when the "log" option is enabled in Messaging, and it always reaches
		/// WriteLogLine with the component name as a prefix.
		/// </summary>
		protected internal void Log(int level, string message) {
			if (level <= fR()) {
				if (GetLogger() != null && Messaging.IsLogEnabled("log")) {
					Logger.WriteString(".log", "[" + GetLogLevelName(level) + "]" + message + "\r\n");
				}
				WriteLogLine(GetLogLevelName(level), "[" + componentName + "]" + message);
			}
		}

		/// <summary>
		/// An optional missing child gives ""; a required missing child throws 1201 from
		/// GetChildElement.
		/// </summary>
		protected internal string GetChildText(ElementDefinition aa, string ab, bool ac) {
			ElementDefinition ae = GetChildElement(aa, ab, ac);
			string ag = ae != null ? ae.bDZ() : "";
			return ag;
		}

		protected internal ElementDefinition GetChildElement(ElementDefinition aa, string ab, bool ac) {
			ElementDefinition ae = aa.o(ab);
			if (ae == null && ac) {
				throw new ArchiveException(1201, "The " + ab + " element is REQUIRED.");
			}
			return ae;
		}

		/// <summary>
		/// Uses the first attribute that matches the name. A missing required attribute throws
		/// 1201; a missing optional one gives "".
		/// </summary>
		protected internal string GetAttributeValue(ElementDefinition aa, string ab, bool ac) {
			XmlAttribute ae = null;
			for (int ag = 0; ag < aa.t.Count; ag++) {
				if (((XmlAttribute)aa.t[ag]).MatchesName(ab)) {
					ae = (XmlAttribute)aa.t[ag];
					break;
				}
			}
			if (ae == null && ac) {
				throw new ArchiveException(1201, "The " + ab + " attribute is REQUIRED.");
			}
			return ae == null ? "" : ae.GetValue();
		}

		public static string GetLogLevelName(int aa) {
			switch (aa) {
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
		/// Matching ignores case, so "FAILURE" gives 1. Unknown or empty text gives 0, the same
		/// value as a warning.
		/// </summary>
		public static int ParseSeverity(string aa) {
			if (EdiHelpers.EqualsIgnoreCase(aa, "warning")) {
				return 0;
			}
			if (EdiHelpers.EqualsIgnoreCase(aa, "failure")) {
				return 1;
			}
			return 0;
		}

		public static string GetSeverityName(int aa) {
			switch (aa) {
			case 0:
				return "WARNING";
			case 1:
				return "FAILURE";
			default:
				return "";
			}
		}

		/// <summary>
		/// Reads single bytes until CR, LF or a negative end-of-stream value. After a CR, one more
		/// byte is consumed as the LF without being checked. For "AB\r\nC" the result is "AB" and
		/// the next read returns 'C'. Each byte becomes one char, so multi-byte text is not
		/// decoded.
		/// </summary>
		protected internal static string ReadLine(StreamWrapper aa) {
			System.Text.StringBuilder ab = new System.Text.StringBuilder();
			int ac = aa.ReadNextByte();
			while (ac >= 0) {
				if (ac == 13) {
					aa.ReadNextByte();
					break;
				}
				if (ac == 10) {
					break;
				}
				ab.Append((char)ac);
				ac = aa.ReadNextByte();
			}
			return ab.ToString();
		}

		/// <summary>
		/// Hook with no default behaviour. Subclasses receive every line that passes the Log level
		/// filter, as well as LogBytes output.
		/// </summary>
		public virtual void WriteLogLine(string aa, string ab) {
		}

		public void LogBytes(string aa, byte[] ab) {
			// Byte logging is forwarded only when WriteLogFilesToEvent (also settable as
			// FireEDILogInEvent) is on.
			if (writeLogFilesToEvent) {
				WriteLogLine(aa, StringHelper.rP(ab));
			}
		}

		/// <summary>
		/// Pushes the stored encryption store and rollover certificate into Messaging, the same
		/// pairing ParseMessage applies.
		/// </summary>
		public virtual void ApplyEncryptionCertStores(string aa, string ab, string ac, string ae) {
			Messaging.SetEncryptionCertificate(encryptCertStore);
			Messaging.SetDebugCertificate(rolloverCert);
		}

		public virtual void ApplySigningCertStore(string aa, string ab, string ac, byte[] ae) {
			Messaging.SetSigningCertificate(GetDecryptCertStore());
		}

		public virtual void OnPartsParsed(string aa, string[] ab, string ac, bool[] ae) {
		}

		public void SetEbVersion(string aa) {this.ebVersion = aa;}

		public string GetEbVersion() {string aa = this.ebVersion;
		                    return aa;}

		public void SetSoapPrefix(string aa) {soapPrefix = aa;}

		public string GetSoapPrefix() {string aa = soapPrefix;
		                    return aa;}

		public void SetLogDirectory(string aa) {Logger.SetDirectoryTemplate(aa);}

		/// <summary>
		/// Returns the logger's resolved active directory, not the template set by SetLogDirectory.
		/// Duplicate detection builds its marker paths under it.
		/// </summary>
		public string GetLogDirectory() {string aa = Logger.GetActiveDirectory();
		                    return aa;}

		public string GetPayloadDirectory() {string aa = Logger.GetCurrentPath();
		                    return aa;}

		/// <summary>
		/// Appends the path segment for one kind of id and returns whether one was written. For
		/// "AS4From", the first From party id with ':' replaced by '_' is written ("urn:a" becomes
		/// "urn_a"), or a MessageUtils.d() value if there are no parties. Other kinds pick
		/// MessageId or ReceiptMessageId and write it inside braces; kinds that match neither give
		/// false.
		/// </summary>
		public virtual bool BuildMessageIdPath(TextBuilder2 aa, string ab) {string ac, ae;
		                                            int ag, ah;
		                                            bool ai;
		                                            bool aj = !StringHelper.sj(ab, "AS4From");
		                                            if (!aj) {aj = FromParty.GetCount() <= 0;
		                                                      if (!aj) 
		                                                      	{ac = FromParty.GetName(0);
		                                                           ac = ac.Replace(":", "_");
		                                                           aa.byu(ac);}
		                                                      else 
		                                                      	{aa.byu(MessageUtils.d());}
		                                                      ai = true;}
		                                            else 
		                                            {
		                                             ae = null;
		                                             aj = !StringHelper.sj(ab, "MessageId");
		                                             if (!aj)
		                                             {
		                                              aj = !StringHelper.yC(MessageId);
		                                              if (!aj) 
		                                              	{MessageId = this.GenerateMessageId();}
		                                              ae = MessageId;}
		                                             aj = !StringHelper.sj(ab, "receiptMessageId");
		                                             if (!aj) 
		                                             	{ae = ReceiptMessageId;}
		                                             aj = StringHelper.yC(ae);
		                                             if (!aj) 
		                                             {
		                                                 ag = 0;
		                                                 // The start index moves past a leading '<' and the
		                                                 // end index moves back before a trailing '>'. For
		                                                 // "<a@b>" (length 5) those indices are 1 and 4. The
		                                                 // result is passed through EncodePathSegment and
		                                                 // wrapped in braces.
		                                                 aj = ae.Length <= 0 || !(ae[0] == '<');
		                                                if (!aj) 
		                                                	{ag++;}
		                                                ah = ae.Length;
		                                                aj = !(ae[ah - 1] == '>');
		                                                if (!aj) 
		                                                	{ah--;}
		                                                ae = StringHelper.yN(ae, ag, ah);
		                                                aa.byu("{" + TradingProfile.EncodePathSegment(ae) + "}");
		                                                ai = true;}
		                                             else 
		                                             	{ai = false;}}
		                                             return ai; }

		public string GetPayloadPath() {string aa = payloadPath;
		                    return aa;}

		public void SetPayloadPath(string aa) {payloadPath = aa;}

		public string GetPullMessageId() {string aa = PullMessageId;
		                    return aa;}

		public bool GetCompressXmlPayloads() {bool aa = this.compressXmlPayloads;
		                  return aa;}

		public void SetCompressXmlPayloads(bool aa) {this.compressXmlPayloads = aa;}

		public string GetPartyIdDomain() {string aa = idRight;
		                    return aa;}

		public override int fR() {int aa = logLevel;
		                return aa;}

		/// <summary>
		/// Only 0, 1 or 2 is accepted; any other value throws 1223 and leaves the level unchanged.
		/// The new level is also pushed to Messaging once it exists.
		/// </summary>
		public override void ck(int aa) {
			bool ab = aa >= 0 && !(aa > 2);
			if (!ab) {throw new ArchiveException(1223, "Only 0, 1 or 2 is valid for log level.");}
			logLevel = aa;
			ab = this.GetMessaging() == null;
			if (!ab) {Messaging.SetLogLevel(aa);}
		}

		public void SetRequireEncryption(bool aa) {requireEncryption = aa;}

		public void SetRequireSignature(bool aa) {requireSignature = aa;}

		public void SetAuthHeader(string aa) {authHeader = aa;}

		public void SetMaxRetries(int aa) {maxRetries = aa;}

		public void SetProxyUser(string aa) {proxyUser = aa;}

		public void SetUseNonce(bool aa) {useNonce = aa;}
	}
}
