/*
 * Builds an outbound AS2 message, sends it over HTTP, writes it to a file or stages it in a cache
 * directory for resumable sending, and checks the MDN receipt that comes back. Callers configure
 * the sender through setters and GetConfigurationValue and then call Post. PrepareOutgoingStream
 * picks the payload source, resolves the signing and MIC algorithms, builds the AS2 headers and
 * lets Crypto sign, encrypt or compress. SendAndReceive transmits the stream and turns the reply
 * into ReceivedMdn. VerifyReceipt and VerifyDisposition compare that receipt against the
 * contentMic, micAlgorithm and MessageId recorded while preparing, so those fields must survive
 * between the two phases. Optional InSitu test hooks copy request, response and result data into
 * status files, and events are relayed to an owner that implements EventListener.
 */
namespace ConnectionProperties
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	internal class As2Sender : FeedWriterBase, IAs2SenderEvents, IAs2Events, IMessageSource
	{
		/// <summary>
		/// Set only when the owner implements EventListener; each relay method below checks it and
		/// drops the event when it is null.
		/// </summary>
		private EventListener eventListener;

		/// <summary>
		/// Digest of the outgoing content that the partner's Received-Content-MIC must match.
		/// PrepareOutgoingStream clears it. It is filled from Crypto.GetDigest after the body is
		/// read, from the base64 digest stream, or by SetOriginalMic when a restart reloads it.
		/// </summary>
		protected internal byte[] contentMic = null;

		public MessageContent OutgoingData = new MessageContent();

		private CemExchangeDocument cemDocument = new CemExchangeDocument();
		protected internal bool SendEnabled = true;
		public string As2From = "";
		public string As2To = "";
		public string As2Version = "1.2";
		public string MdnTo = "";
		/// <summary>
		/// The default asks for an optional PKCS#7-signed receipt with sha-256 or sha1.
		/// GetHashAlgorithmName takes the first name listed, so an unset SigningAlgorithm resolves
		/// to sha-256.
		/// </summary>
		public string MdnOptions = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
		public string AsyncMdnUrl = "";
		public string ContentTypeOverride = "";
		/// <summary>
		/// Receipt under inspection: SendAndReceive builds it from the HTTP reply, and ParseMdn
		/// stores one supplied from outside, such as an MDN loaded from a file.
		/// </summary>
		protected internal MimeMessage ReceivedMdn = null;
		protected internal MimeMessage MdnBuffer = new MimeMessage();
		/// <summary>
		/// Substring list tested by IsLogOptionEnabled; if it contains "all", every category is on.
		/// </summary>
		private string logOptions = DefaultLogOptions;
		private bool logHeadersToSeparateFile = false;
		public string SigningAlgorithm = "";
		protected internal IDebugWriter LogWriter = null;
		public string ResolvedPath = "";
		public string CacheDirectory = "";
		/// <summary>
		/// 0 sends uncompressed and 1 compresses; SetCompressionFormat rejects any other value.
		/// </summary>
		public int CompressionFormat = 0;
		private NodeList attachments = new NodeList();
		/// <summary>
		/// Primary certificate for checking receipt signatures. VerifyReceipt overwrites it with
		/// the certificate the decoder reports through Xf.
		/// </summary>
		public CertificateEntry ReceiptSignerCert = null;
		/// <summary>
		/// Second verification certificate. SetReceiptSignerCert writes it only while
		/// receiptSignerCertType is 1.
		/// </summary>
		private CertificateEntry secondaryReceiptSignerCert = null;
		private int receiptSignerCertType = 0;
		/// <summary>
		/// MessageId of the previously prepared message. A match at the next preparation triggers a
		/// new local part, so consecutive sends do not reuse an id.
		/// </summary>
		private string lastMessageId = "";
		public string EncodedMessageId = "";
		public string MessageId = "";
		private bool hashLogNames = false;
		private bool quoteEncodedMessageId = true;
		/// <summary>
		/// True only after SetMessageId received a complete id to keep verbatim; generating or
		/// regenerating an id resets it.
		/// </summary>
		protected internal bool MessageIdProvided = false;
		private bool binarySignature = false;
		private NodeList customHeaderNames = new NodeList();
		private NodeList customHeaderValues = new NodeList();
		public string Subject = "";
		protected internal string DebugInfo = "";
		protected internal string As2FromHeader = "AS2-From";
		protected internal string As2ToHeader = "AS2-To";
		protected internal string As2VersionHeader = "AS2-Version";
		protected internal string EdiintFeaturesHeader = "EDIINT-Features";
		protected internal string EdiintFeaturesValue = "CEM, multiple-attachments, AS2-Reliability";
		protected internal bool ApplyBase64Encoding = false;
		/// <summary>
		/// Header names that callers may not emit as raw custom headers. InitReservedHeaders fills
		/// all 16 slots, so adding a name needs a larger array.
		/// </summary>
		private string[] reservedHeaders = new string[16];
		protected internal string OutgoingHeaders = "";
		/// <summary>
		/// Name stem of the cached request files in CacheDirectory. Empty means
		/// RestartMdnVerification must build and cache a new request rather than resume one.
		/// </summary>
		private string cacheKey = "";
		private bool acceptAnySignerCert = false;
		/// <summary>
		/// When this is 1, Get/SetSigningCertificate use the inherited field r instead of the base
		/// accessors.
		/// </summary>
		private int sslAcceptServerCertType = 0;
		private MessageHeaderSet mimeBuilder = null;
		protected internal SmimeMessage Crypto = null;
		/// <summary>
		/// Directory used by BufferStream to spool the body to disk; when empty, buffering stays in
		/// memory.
		/// </summary>
		private string encodeToTempDir = "";
		/// <summary>
		/// File created by BufferStream. SendAndReceive and PostToFile call u on it after use and
		/// clear the field.
		/// </summary>
		private FileLocator tempFile = null;
		private bool sendContentTransferEncoding = true;
		/// <summary>
		/// Byte count read by the last BufferStream call; PostToFile writes it as Content-Length.
		/// </summary>
		private long bufferedLength = 0L;
		private bool includeHeaders = true;
		private string messageHeaders = "";
		/// <summary>
		/// 0 for a normal payload, 1 for a CEM request and 2 for a CEM response. Only the
		/// PostToFile setting changes it, and its finally block returns it to 0.
		/// </summary>
		private int cemMode = 0;
		private string customData = "";
		private bool allowMdnWarnings = false;
		private bool useQuotesInHeaders = true;
		private bool normalizeMic = false;
		private bool acceptAnyHashAlgorithm = false;
		private string requiredSignatureAlgorithms = "";
		private string rsaHashAlgorithm = "sha256";
		private string mgf1HashAlgorithm = "";
		private string oaepParams = "";
		/// <summary>
		/// Decoder from the last signed-receipt check. SetReceiptSignerCert refreshes its
		/// certificate list, and ResetState drops it.
		/// </summary>
		private SignedDataDecoder signatureDecoder = null;
		/// <summary>
		/// Numeric MIC code shared by ResolveMicAlgorithm, SetOriginalMic, GetOriginalMicString and
		/// VerifyDisposition: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512, and 0 for
		/// none.
		/// </summary>
		private int micAlgorithm = 0;
		/// <summary>
		/// Created only while an InSitu test is active, so upload status files can store the raw
		/// request bytes.
		/// </summary>
		protected internal ByteBuffer2 RequestBuffer = null;
		/// <summary>
		/// Recreated for every send; InSitu status files read the complete reply from it.
		/// </summary>
		protected internal ByteBuffer2 ResponseBuffer = null;
		protected internal string InSituMyId = "";
		protected internal string InSituDataDir = "";
		protected internal string InSituRequestDir = "";
		protected internal string InSituLogDir = "";
		protected internal string InSituStatusDir = "";
		protected internal string InSituArchiveDir = "";
		protected internal string InSituPayloadDir = "";
		protected InSituRequest ActiveInSituTest = null;
		protected InSituSettings InSituInfo = null;
		/// <summary>
		/// True while VerifyReceipt handles an asynchronous receipt. MoveInSituFile then stores the
		/// whole MDN instead of only the disposition.
		/// </summary>
		private bool processingAsyncReceipt = false;

		/// <summary>
		/// Creates the logger, MIME builder and S/MIME helper, gives the sender a fresh MessageId
		/// and fills the reserved-header table. Field initializers have already run, so
		/// InitReservedHeaders sees the default header names.
		/// </summary>
		public As2Sender(object owner, object context) : base(owner, context)
		{
			if (owner is EventListener)
			{
				eventListener = (EventListener)owner;
			}
			LogWriter = new IDebugWriter(this);
			mimeBuilder = new MessageHeaderSet(null, context);
			Crypto = new SmimeMessage(context);
			GenerateMessageId();
			InitReservedHeaders();
			QA("1.1");
			QG("IPWorks EDI AS2Sender Component - www.edi-vendor.example");
			nA(262144);
			// This is the same call SetLogFilename makes, so the default log name template is
			// %Timestamp%-sent.
			LogWriter.B("%Timestamp%-sent");
		}

		/// <summary>
		/// Reads the current AS2 header-name fields, so a subclass that renames them must call this
		/// again afterward, or the old names stay reserved. BuildHeaders skips reserved names among
		/// the custom headers. The four plain HTTP names among them are routed through
		/// ApplyStandardHeaders instead.
		/// </summary>
		protected internal virtual void InitReservedHeaders()
		{
			int index = 0;
			reservedHeaders[index++] = "Accept";
			reservedHeaders[index++] = "From";
			reservedHeaders[index++] = "Referer";
			reservedHeaders[index++] = "Pragma";
			reservedHeaders[index++] = "Date";
			reservedHeaders[index++] = As2ToHeader;
			reservedHeaders[index++] = As2FromHeader;
			reservedHeaders[index++] = As2VersionHeader;
			reservedHeaders[index++] = EdiintFeaturesHeader;
			reservedHeaders[index++] = "Subject";
			reservedHeaders[index++] = "Message-Id";
			reservedHeaders[index++] = "Disposition-Notification-To";
			reservedHeaders[index++] = "Disposition-Notification-Options";
			reservedHeaders[index++] = "Receipt-Delivery-Option";
			reservedHeaders[index++] = "Host";
			reservedHeaders[index++] = "Content-Length";
		}

		/// <summary>
		/// Returns the per-message state to its defaults and issues a new MessageId. Certificates,
		/// log options, attachments, InSitu directories and options such as binarySignature or
		/// allowMdnWarnings keep their values.
		/// </summary>
		public override void ResetState()
		{
			base.cU();
			ActiveInSituTest = null;
			contentMic = null;
			OutgoingData = new MessageContent();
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
			MessageIdProvided = false;
			Subject = "";
			cacheKey = "";
			encodeToTempDir = "";
			Es(null);
			customHeaderNames = new NodeList();
			customHeaderValues = new NodeList();
			mimeBuilder.p();
			sendContentTransferEncoding = true;
			includeHeaders = true;
			messageHeaders = "";
			// This runs after MessageId was cleared, so the next message gets a completely new id
			// rather than a new prefix on the old domain.
			GenerateMessageId();
			LogWriter.B("%Timestamp%-sent");
			Crypto.Reset();
			signatureDecoder = null;
		}

		public void SetAs2From(string value)
		{
			As2From = value;
		}

		public void SetAs2To(string value)
		{
			As2To = value;
		}

		public string GetAs2Version()
		{
			return As2Version;
		}

		public void SetAs2Version(string value)
		{
			As2Version = value;
		}

		public int GetCompressionFormat()
		{
			return CompressionFormat;
		}

		/// <summary>
		/// Only 0 and 1 are accepted. Anything else throws code 511 and leaves the current value in
		/// place.
		/// </summary>
		public void SetCompressionFormat(int value)
		{
			if (!(value == 0 || value == 1))
			{
				throw new EdiException(511, "Unsupported compression format.");
			}
			CompressionFormat = value;
		}

		public MessageContent GetOutgoingData()
		{
			return OutgoingData;
		}

		public string GetEncryptionAlgorithm()
		{
			return Crypto.GetCipherName();
		}

		public void SetEncryptionAlgorithm(string value)
		{
			Crypto.SetCipherAlgorithm(value);
		}

		public void SetLogFolder(string value)
		{
			LogWriter.j(value);
		}

		public string GetLogOptions()
		{
			return logOptions;
		}

		public void SetLogOptions(string value)
		{
			logOptions = value;
		}

		/// <summary>
		/// Both tests are ordinal substring checks: "all" anywhere in logOptions enables every
		/// category, and otherwise the option name must appear exactly as written. For example,
		/// "status,errors" enables StatusLogOption but not MdnLogOption. The LogOptions setting
		/// lowercases its value, but SetLogOptions stores text unchanged, so "Status" would match
		/// nothing.
		/// </summary>
		protected internal bool IsLogOptionEnabled(string option)
		{
			return logOptions.IndexOf(DefaultLogOptions, StringComparison.Ordinal) != -1 || logOptions.IndexOf(option, StringComparison.Ordinal) != -1;
		}

		public string GetResolvedPath()
		{
			return ResolvedPath;
		}

		/// <summary>
		/// Stores FileLocator(path).S(), appends the FileLocator.fN suffix when the value does not
		/// already end with it, and calls fa when o() is false. An empty path only clears
		/// ResolvedPath. Any failure becomes code 614, and ResolvedPath keeps whatever value was
		/// assigned before the failure.
		/// </summary>
		public void SetFilePath(string path)
		{
			ResolvedPath = "";
			if (path.Equals(""))
			{
				return;
			}
			try
			{
				ResolvedPath = new FileLocator(path).S();
				if (!ResolvedPath.EndsWith(string.Concat(FileLocator.fN()), StringComparison.Ordinal))
				{
					ResolvedPath = string.Concat(ResolvedPath, FileLocator.fN());
				}
				if (!new FileLocator(ResolvedPath).o())
				{
					new FileLocator(ResolvedPath).fa();
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(614, EdiException.G(ex));
			}
		}

		public string GetAsyncMdnUrl()
		{
			return AsyncMdnUrl;
		}

		public void SetAsyncMdnUrl(string value)
		{
			AsyncMdnUrl = value;
		}

		public string GetMdnOptions()
		{
			return MdnOptions;
		}

		/// <summary>
		/// A bare algorithm name is expanded into a full option string that asks for a signed
		/// receipt with that MIC algorithm; any other text is stored as given. For example,
		/// "SHA-256" lowercases to "sha-256" and becomes the sha-256 option string. "sha256"
		/// without the dash matches no case and is stored verbatim.
		/// </summary>
		public void SetMdnOptions(string value)
		{
			string algorithm = value.ToLower(CultureInfo.InvariantCulture);
			if (algorithm.Equals("sha1") || algorithm.Equals("sha-1"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
			}
			else if (algorithm.Equals("md5"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
			}
			else if (algorithm.Equals("sha-256"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
			}
			else if (algorithm.Equals("sha-384"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
			}
			else if (algorithm.Equals("sha-512"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
			}
			else if (algorithm.Equals("sha-224"))
			{
				value = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
			}
			MdnOptions = value;
		}

		public void SetMdnTo(string value)
		{
			MdnTo = value;
		}

		public virtual string GetMessageId()
		{
			return MessageId;
		}

		/// <summary>
		/// Handles three forms. An empty value keeps the current domain and draws a new local part.
		/// A value starting with '@' builds a generated id on the given domain. Anything else is
		/// kept verbatim and flagged as caller-provided.
		/// </summary>
		public void SetMessageId(string value)
		{
			MessageIdProvided = false;
			if (value.Equals(""))
			{
				RegenerateMessageIdPrefix();
			}
			else if (value.StartsWith("@", StringComparison.Ordinal))
			{
				// Each quote, bracket, parenthesis, colon, semicolon, '@', comma, dot or
				// whitespace character becomes '_', so host.example.com turns into
				// host_example_com. MessageId becomes "x@" plus that text, and then its local part
				// is regenerated.
				value = StringUtil.AF(value, 1);
				char[] invalidChars = new char[] { '"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n' };
				for (int i = 0; i < invalidChars.Length; i++)
				{
					value = value.Replace(invalidChars[i], '_');
				}
				MessageId = "x@" + value;
				RegenerateMessageIdPrefix();
			}
			else
			{
				MessageId = value;
				MessageIdProvided = true;
			}
		}

		/// <summary>
		/// Parses CRLF-separated lines of the form "&lt;value&gt;, &lt;algorithm&gt;". Each line
		/// overwrites contentMic and micAlgorithm, so the last line wins. The suffix test is
		/// case-sensitive, so ", SHA1" is rejected with 524. Empty input clears contentMic but
		/// keeps micAlgorithm. GetOriginalMicString writes this same format, which lets
		/// RestartMdnVerification round-trip the value.
		/// </summary>
		public void SetOriginalMic(string value)
		{
			if (value.Equals(""))
			{
				contentMic = null;
				return;
			}
			StatusLineReader lines = new StatusLineReader(value, "\r\n");
			while (lines.u())
			{
				string line = lines.y();
				if (line.EndsWith(", sha1", StringComparison.Ordinal))
				{
					micAlgorithm = 1;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha1", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", sha-1", StringComparison.Ordinal))
				{
					micAlgorithm = 1;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-1", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", md5", StringComparison.Ordinal))
				{
					micAlgorithm = 2;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", md5", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", sha-256", StringComparison.Ordinal))
				{
					micAlgorithm = 4;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-256", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", sha-384", StringComparison.Ordinal))
				{
					micAlgorithm = 5;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-384", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", sha-512", StringComparison.Ordinal))
				{
					micAlgorithm = 6;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-512", StringComparison.Ordinal)));
				}
				else if (line.EndsWith(", sha-224", StringComparison.Ordinal))
				{
					micAlgorithm = 3;
					contentMic = StringUtil.kt(StringUtil.k(line, 0, line.ToLower(CultureInfo.InvariantCulture).IndexOf(", sha-224", StringComparison.Ordinal)));
				}
				else
				{
					throw new EdiException(524, "Unrecognized or absent hashing algorithm name in MIC value " + line);
				}
			}
		}

		/// <summary>
		/// When no MIC is stored yet, this falls back to Crypto.GetDigest and caches the result in
		/// contentMic. The output is StringUtil.kM of the bytes plus the algorithm suffix and CRLF,
		/// for example "&lt;value&gt;, sha-256" then CRLF when micAlgorithm is 4. With micAlgorithm
		/// 0 the suffix and CRLF are left out, and with no digest at all the result is empty.
		/// </summary>
		public string GetOriginalMicString()
		{
			string result = "";
			if (contentMic == null && Crypto != null)
			{
				contentMic = Crypto.GetDigest();
			}
			if (contentMic != null)
			{
				result += StringUtil.kM(contentMic);
				if (micAlgorithm == 2)
				{
					result += ", md5\r\n";
				}
				else if (micAlgorithm == 1)
				{
					result += ", sha1\r\n";
				}
				else if (micAlgorithm == 4)
				{
					result += ", sha-256\r\n";
				}
				else if (micAlgorithm == 5)
				{
					result += ", sha-384\r\n";
				}
				else if (micAlgorithm == 6)
				{
					result += ", sha-512\r\n";
				}
				else if (micAlgorithm == 3)
				{
					result += ", sha-224\r\n";
				}
			}
			return result;
		}

		/// <summary>
		/// receiptSignerCertType chooses the slot: 1 writes the secondary certificate, and anything
		/// else writes the primary one. If a decoder from an earlier check exists, its candidate
		/// list is rebuilt in the order VerifyReceipt uses: configured certificates first,
		/// otherwise the first recipient certificate, otherwise an empty list.
		/// </summary>
		public void SetReceiptSignerCert(CertificateEntry cert)
		{
			if (receiptSignerCertType == 1)
			{
				secondaryReceiptSignerCert = cert;
			}
			else
			{
				ReceiptSignerCert = cert;
			}
			if (signatureDecoder != null)
			{
				NodeList certs = new NodeList();
				if (ReceiptSignerCert != null || secondaryReceiptSignerCert != null)
				{
					if (ReceiptSignerCert != null)
					{
						certs.Add(ReceiptSignerCert);
					}
					if (secondaryReceiptSignerCert != null)
					{
						certs.Add(secondaryReceiptSignerCert);
					}
				}
				else if (Crypto.GetRecipients().Count > 0)
				{
					certs.Add(Crypto.GetRecipients()[0]);
				}
				signatureDecoder.Aj(certs);
			}
		}

		/// <summary>
		/// With sslAcceptServerCertType set to 1, the certificate goes into the inherited field r
		/// instead of through the base setter; GetSigningCertificate reads the same field.
		/// </summary>
		public override void SetSigningCertificate(CertificateEntry cert)
		{
			if (sslAcceptServerCertType == 1)
			{
				((FtpStateBase)this).r = cert;
			}
			else
			{
				base.SetSigningCertificate(cert);
			}
		}

		public override CertificateEntry GetSigningCertificate()
		{
			if (sslAcceptServerCertType == 1)
			{
				return ((FtpStateBase)this).r;
			}
			return base.GetSigningCertificate();
		}

		/// <summary>
		/// Takes an MDN that arrived outside the HTTP reply and recovers the context needed to
		/// verify it. The MDN comes from the partner, so its AS2-From header becomes As2To and its
		/// AS2-To header becomes As2From. The original message id becomes MessageId, and it is also
		/// hashed into EncodedMessageId when hashLogNames is set. A parse failure or an empty id is
		/// logged by category and raised as code 611.
		/// </summary>
		public void ParseMdn(MimeMessage mdn)
		{
			ReceivedMdn = mdn;
			string message;
			try
			{
				NodeList fields = new NodeList();
				AttributeListHelper.G(fields, ReceivedMdn.GetHeaders());
				As2To = UnquoteValue(SmimeProcessor2.buildHeaderBlock(fields, As2FromHeader));
				As2From = UnquoteValue(SmimeProcessor2.buildHeaderBlock(fields, As2ToHeader));
				// InSitu setup runs after the swap because CreateInSituRequest reads the swapped
				// As2To and As2From.
				if (InSituMyId != null && InSituMyId.Length > 0)
				{
					InitInSitu();
				}
				MessageId = ReceivedMdn.GetOriginalMessageId();
				if (hashLogNames)
				{
					EncodedMessageId = ComputeSha1Hash(MessageId);
				}
			}
			catch (Exception ex)
			{
				// LogWriter.N runs only when neither LogWriter.p nor LogWriter.u is true; the
				// empty-id path below uses the same guard.
				if (!(LogWriter.p() || LogWriter.u()))
				{
					LogWriter.N();
				}
				message = "Could not parse incoming message as an MDN: " + EdiException.G(ex);
				if (IsLogOptionEnabled(StatusLogOption))
				{
					LogWriter.V(".log", message);
				}
				if (IsLogOptionEnabled(ErrorLogOption))
				{
					LogWriter.V(".err", message);
				}
				if (IsLogOptionEnabled(MdnLogOption))
				{
					LogWriter.w(".mdn", StringUtil.kI(ReceivedMdn.GetHeaders() + "\r\n"));
					LogWriter.w(".mdn", ReceivedMdn.GetBody());
				}
				throw new EdiException(611, "Message was not a valid Message Disposition Notification.");
			}
			if (!(MessageId != null && !MessageId.Equals("")))
			{
				message = "Could not parse Message Id in MDN.";
				if (!(LogWriter.p() || LogWriter.u()))
				{
					LogWriter.N();
				}
				if (IsLogOptionEnabled(StatusLogOption))
				{
					LogWriter.V(".log", message);
				}
				if (IsLogOptionEnabled(ErrorLogOption))
				{
					LogWriter.V(".err", message);
				}
				if (IsLogOptionEnabled(MdnLogOption))
				{
					LogWriter.w(".mdn", StringUtil.kI(ReceivedMdn.GetHeaders() + "\r\n"));
					LogWriter.w(".mdn", ReceivedMdn.GetBody());
				}
				throw new EdiException(611, "Was not able to find a MessageId.");
			}
		}

		public NodeList GetRecipientCertificates()
		{
			return Crypto.GetRecipients();
		}

		public string GetSigningAlgorithm()
		{
			return SigningAlgorithm;
		}

		/// <summary>
		/// Normalizes the name with EdiStrings.y and turns any EdiException from it into code 601.
		/// A non-empty result goes to SetMdnOptions. That replaces MdnOptions with the full option
		/// string when the result is a known bare algorithm name, and otherwise with the result
		/// itself. A custom MdnOptions must therefore be set after this call.
		/// </summary>
		public void SetSigningAlgorithm(string value)
		{
			try
			{
				SigningAlgorithm = EdiStrings.y(value);
			}
			catch (EdiException)
			{
				throw new EdiException(601, "Unsupported signature algorithm.");
			}
			if (SigningAlgorithm.Length > 0)
			{
				SetMdnOptions(SigningAlgorithm);
			}
		}

		public CertificateEntry GetSigningCert()
		{
			return Crypto.GetCertificate();
		}

		/// <summary>
		/// A null certificate clears signing. A non-null one must pass cert.Qt(); otherwise the
		/// call throws 10223 and the previous signer stays.
		/// </summary>
		public void SetSigningCert(CertificateEntry cert)
		{
			if (!(cert == null || cert.Qt()))
			{
				throw new EdiException(10223, "SigningCert must have a private key.");
			}
			Crypto.SetSignerCertificate(cert);
		}

		public bool GetAcceptAnySignerCert()
		{
			return acceptAnySignerCert;
		}

		public void SetAcceptAnySignerCert(bool value)
		{
			acceptAnySignerCert = value;
		}

		/// <summary>
		/// Sets the same Crypto flag as the UsePSS setting in GetConfigurationValue.
		/// </summary>
		public void SetUsePss(bool value)
		{
			Crypto.SetHeadersOnly(value);
		}

		/// <summary>
		/// Sets the same Crypto flag as the UseOAEP setting in GetConfigurationValue.
		/// </summary>
		public void SetUseOaep(bool value)
		{
			Crypto.SetPadding(value);
		}

		public string GetSubject()
		{
			return Subject;
		}

		public void SetSubject(string value)
		{
			Subject = value;
		}

		public NodeList GetAttachments()
		{
			return attachments;
		}

		public void SetCacheKey(string value)
		{
			cacheKey = value;
		}

		public void SetCacheDirectory(string value)
		{
			CacheDirectory = value;
		}

		public string GetLogFilename()
		{
			return LogWriter.Q();
		}

		public void SetLogFilename(string value)
		{
			LogWriter.B(value);
		}

		public void SetRsaHashAlgorithm(string value)
		{
			rsaHashAlgorithm = value;
		}

		public string GetRsaHashAlgorithm()
		{
			return rsaHashAlgorithm;
		}

		public string GetMgf1HashAlgorithm()
		{
			return mgf1HashAlgorithm;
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
			return oaepParams;
		}

		/// <summary>
		/// Joins two StringUtil.t values as local@domain and marks the id as generated, not
		/// provided.
		/// </summary>
		private void GenerateMessageId()
		{
			string localPart = StringUtil.t();
			string domainPart = StringUtil.t();
			MessageId = localPart + "@" + domainPart;
			MessageIdProvided = false;
		}

		/// <summary>
		/// Puts a new StringUtil.t value in front of StringUtil.AF taken at the id's '@' index. If
		/// that throws, a complete new id is generated instead.
		/// </summary>
		private void RegenerateMessageIdPrefix()
		{
			try
			{
				string localPart = StringUtil.t();
				MessageId = localPart + StringUtil.AF(MessageId, MessageId.IndexOf('@'));
				MessageIdProvided = false;
			}
			catch (Exception)
			{
				GenerateMessageId();
			}
		}

		/// <summary>
		/// Errors, warnings, info and status reach the owner only when it is an EventListener;
		/// otherwise they are silently dropped.
		/// </summary>
		public override void ForwardError(int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.Pv(code, message);
			}
		}

		public override void ForwardWarning(int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.PP(code, message);
			}
		}

		public override void ForwardInfo(int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.Pd(code, message);
			}
		}

		public override void ForwardStatus(string name, string value)
		{
			if (eventListener != null)
			{
				eventListener.Pg(name, value);
			}
		}

		/// <summary>
		/// Start and end notices pass the direction value through unchanged.
		/// </summary>
		public override void NotifyStart(int direction)
		{
			if (eventListener != null)
			{
				eventListener.Yqs(direction);
			}
		}

		public override void NotifyEnd(int direction)
		{
			if (eventListener != null)
			{
				eventListener.YqM(direction);
			}
		}

		public override void NotifyData(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (eventListener != null)
			{
				eventListener.qZ(direction, bytesTransferred, percentDone, text);
			}
		}

		/// <summary>
		/// Hands file data to the listener; without a listener this method does nothing.
		/// </summary>
		public virtual void SaveFile(string fileName, byte[] data)
		{
			if (eventListener != null)
			{
				eventListener.PU(fileName, data);
			}
		}

		/// <summary>
		/// After the base handling, a special case applies when dxu is set and is the same object
		/// as CollectionUtil.u(). Then a line containing "Negotiated SSL parameters" is copied to
		/// the status log, taken by StringUtil.AF at that phrase's index and framed by CRLFs.
		/// </summary>
		public override void OnDebugLine(string line)
		{
			base.OnDebugLine(line);
			if (dxu != null && (object)CollectionUtil.u() == (object)dxu)
			{
				if (IsLogOptionEnabled(StatusLogOption) && line.Contains("Negotiated SSL parameters"))
				{
					int index = line.IndexOf("Negotiated SSL parameters", StringComparison.Ordinal);
					line = StringUtil.AF(line, index);
					LogWriter.V(".log", string.Concat("\r\n", line, "\r\n"));
				}
			}
		}

		/// <summary>
		/// The event interfaces require this handler and OnTransferStatus, but the sender takes no
		/// action on them.
		/// </summary>
		public void OnTransferInfo(string name, string value, bool isStart, bool isEnd, bool isError)
		{
		}

		public void OnTransferStatus(string name, string value, string detail, string extra)
		{
		}

		public void NotifyMessage(string name, string value, string detail, byte[] data)
		{
			if (eventListener != null)
			{
				eventListener.MO(name, value, detail, data);
			}
		}

		/// <summary>
		/// Passes each reply chunk to ResponseBuffer.m before the base class sees it, and also
		/// passes hF() on the last chunk. MoveInSituFile later reads the collected reply through
		/// ResponseBuffer.X.
		/// </summary>
		public override void OnResponseBody(byte[] data, bool isLast)
		{
			if (ResponseBuffer != null)
			{
				ResponseBuffer.m(data);
				if (isLast)
				{
					ResponseBuffer.m(hF());
				}
			}
			base.OnResponseBody(data, isLast);
		}

		/// <summary>
		/// RequestBuffer exists only while an InSitu test is active, so outgoing bytes are
		/// collected only in that case.
		/// </summary>
		public override void OnRequestBody(int direction, byte[] data)
		{
			if (RequestBuffer != null)
			{
				RequestBuffer.m(data);
			}
			base.OnRequestBody(direction, data);
		}

		/// <summary>
		/// Linear search of the custom header names using StringUtil.Ai. When a name was added
		/// twice, the first entry wins; -1 means the name is absent.
		/// </summary>
		public int FindHeaderIndex(string name)
		{
			for (int i = 0; i < customHeaderNames.Count; i++)
			{
				if (StringUtil.Ai(name, (string)customHeaderNames[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Uses the same comparison as FindHeaderIndex, applied to the 16 reserved names.
		/// </summary>
		private bool IsReservedHeader(string name)
		{
			for (int i = 0; i < reservedHeaders.Length; i++)
			{
				if (StringUtil.Ai(name, reservedHeaders[i]))
				{
					return true;
				}
			}
			return false;
		}

		private void ApplyStandardHeaders()
		{
			int index;
			if ((index = FindHeaderIndex("Accept")) != -1)
			{
				Qe((string)customHeaderValues[index]);
			}
			if ((index = FindHeaderIndex("From")) != -1)
			{
				QQ((string)customHeaderValues[index]);
			}
			if ((index = FindHeaderIndex("Referer")) != -1)
			{
				QY((string)customHeaderValues[index]);
			}
			if ((index = FindHeaderIndex("Pragma")) != -1)
			{
				QR((string)customHeaderValues[index]);
			}
		}

		/// <summary>
		/// Produces the AS2 header block as text. The identity and message headers are written only
		/// when As2ToHeader is non-empty, so a subclass can blank the header names to send without
		/// them. Disposition-Notification-To is passed along even when MdnTo is empty. The options
		/// and receipt-delivery headers follow only when an MDN address is set. Non-reserved custom
		/// headers come last, in insertion order.
		/// </summary>
		public string BuildHeaders()
		{
			string headers = "";
			if (!As2ToHeader.Equals(""))
			{
				// Values with spaces, quotes or backslashes are quoted by QuoteIfNeeded; for
				// example, My Co becomes "My Co".
				headers += SmimeProcessor2.buildHeaderLineDefault(As2ToHeader, QuoteIfNeeded(As2To));
				headers += SmimeProcessor2.buildHeaderLineDefault(As2FromHeader, QuoteIfNeeded(As2From));
				headers += SmimeProcessor2.buildHeaderLineDefault(As2VersionHeader, As2Version);
				headers += SmimeProcessor2.buildHeaderLineDefault(EdiintFeaturesHeader, EdiintFeaturesValue);
				// A custom Date value replaces the generated date rather than adding a second Date
				// line.
				int dateIndex = FindHeaderIndex("Date");
				if (dateIndex == -1)
				{
					headers += SmimeProcessor2.buildHeaderLineDefault("Date", GetHttpDate());
				}
				else
				{
					headers += SmimeProcessor2.buildHeaderLineDefault("Date", (string)customHeaderValues[dateIndex]);
				}
				headers += SmimeProcessor2.buildHeaderLineDefault("Subject", Subject);
				// MessageId is stored without angle brackets and gets them only here.
				headers += SmimeProcessor2.buildHeaderLineDefault("Message-Id", "<" + MessageId + ">");
			}
			headers += SmimeProcessor2.buildHeaderLineDefault("Disposition-Notification-To", MdnTo);
			if (!MdnTo.Equals(""))
			{
				headers += SmimeProcessor2.buildHeaderLineDefault("Disposition-Notification-Options", MdnOptions);
				headers += SmimeProcessor2.buildHeaderLineDefault("Receipt-delivery-option", AsyncMdnUrl);
			}
			for (int i = 0; i < customHeaderNames.Count; i++)
			{
				if (!IsReservedHeader((string)customHeaderNames[i]))
				{
					headers += SmimeProcessor2.buildHeaderLineDefault((string)customHeaderNames[i], (string)customHeaderValues[i]);
				}
			}
			return headers;
		}

		/// <summary>
		/// Fills an empty SigningAlgorithm from the first hash named in MdnOptions, defaulting to
		/// sha-256. It then lowercases the result so the exact comparisons in ResolveMicAlgorithm
		/// match.
		/// </summary>
		private void ResolveSigningAlgorithm()
		{
			if (SigningAlgorithm.Equals(""))
			{
				SigningAlgorithm = GetHashAlgorithmName(MdnOptions, "sha-256");
			}
			SigningAlgorithm = SigningAlgorithm.ToLower(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the hash name that appears earliest in options, accepting dashed and undashed
		/// spellings. With the default options, sha-256 comes before sha1 and wins. With
		/// "signed-receipt-micalg=optional, sha1, sha-256" the result is "sha1". Null or empty
		/// options return defaultName.
		/// </summary>
		public static string GetHashAlgorithmName(string options, string defaultName)
		{
			if (!(options != null && options.Length > 0))
			{
				return defaultName;
			}
			options = options.ToLower(CultureInfo.InvariantCulture);
			// For sha1 the undashed spelling is searched first. For the SHA-2 names the dashed
			// form is searched first, with the undashed form as the fallback.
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
			// lower it. If nothing is found, it stays int.MaxValue, matches none of the index
			// comparisons below, and the final return gives defaultName.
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
				return defaultName;
			}
			if (first == sha1Index)
			{
				return "sha1";
			}
			if (first == md5Index)
			{
				return "md5";
			}
			if (first == sha256Index)
			{
				return "sha-256";
			}
			if (first == sha384Index)
			{
				return "sha-384";
			}
			if (first == sha512Index)
			{
				return "sha-512";
			}
			if (first == sha224Index)
			{
				return "sha-224";
			}
			return defaultName;
		}

		/// <summary>
		/// Leaves micAlgorithm at 0 unless a signing certificate is set or both MdnTo and
		/// MdnOptions are non-empty. It then maps SigningAlgorithm to its code, so
		/// ResolveSigningAlgorithm must run first. A name outside the six known ones also leaves 0,
		/// and the receipt MIC check then rejects whatever algorithm the MDN names.
		/// </summary>
		private void ResolveMicAlgorithm()
		{
			micAlgorithm = 0;
			if (!(GetSigningCert() == null && (MdnTo.Equals("") || MdnOptions.Equals(""))))
			{
				string algorithm = SigningAlgorithm.ToLower(CultureInfo.InvariantCulture);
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
		}

		/// <summary>
		/// Builds the separator line written to the status log before a received MDN is logged.
		/// </summary>
		internal static string BuildLogHeader()
		{
			string header = "";
			header = header + "---TIMESTAMP " + MessageOriginator.Q("") + " [" + ArrayUtil.a() + "]---\r\n";
			return header;
		}

		/// <summary>
		/// Returns the current UTC time in the .NET "r" (RFC 1123) pattern with invariant culture,
		/// which is the form HTTP Date headers use.
		/// </summary>
		internal static string GetHttpDate()
		{
			return DateTime.UtcNow.ToString("r", (IFormatProvider)DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Checks a received MDN's disposition fields and throws an EdiException on the first
		/// problem found. failed/, processed/error and processed/failure are rejected first. A
		/// disposition without "processed" is then unparseable. The MIC and Original-Message-ID are
		/// compared when requested, and warnings come last, so an MDN with both a warning and a
		/// wrong MIC reports the MIC.
		/// </summary>
		private void VerifyDisposition(bool checkMic, bool checkMessageId)
		{
			NodeList fields = new NodeList();
			AttributeListHelper.G(fields, ReceivedMdn.GetDispositionData());
			string disposition = SmimeProcessor2.buildHeaderBlock(fields, "Disposition");
			// The note is stored before any check, so the MDNDisposition setting can report it
			// even when this method throws.
			ReceivedMdn.SetNote(disposition);
			string lowerDisposition = disposition.ToLower(CultureInfo.InvariantCulture);
			string detail;
			int failedIndex = lowerDisposition.IndexOf("failed/", StringComparison.Ordinal);
			if (failedIndex != -1)
			{
				// failedIndex + 7 is just past the seven characters of "failed/". A detail of
				// "Failure: unsupported format" gives 600, "Failure: unsupported MIC-algorithms"
				// gives 601, and anything else gives 602 with the detail in the message.
				detail = StringUtil.AF(disposition, failedIndex + 7);
				if (StringUtil.Ai(detail, "Failure: unsupported format"))
				{
					throw new EdiException(600, "MDN Error: Unsupported signing protocol");
				}
				if (StringUtil.Ai(detail, "Failure: unsupported MIC-algorithms"))
				{
					throw new EdiException(601, "MDN Error: Unsupported MIC algorithms");
				}
				throw new EdiException(602, "MDN Error: " + detail);
			}
			int errorIndex = lowerDisposition.IndexOf("processed/error", StringComparison.Ordinal);
			if (errorIndex != -1)
			{
				// The offset 10 is just past "processed/", and the same offset is used for
				// processed/failure and processed/warning. Decryption, authentication, integrity
				// and unexpected-processing errors map to 611 through 614, and any other error
				// maps to 615.
				detail = StringUtil.AF(disposition, errorIndex + 10);
				if (StringUtil.Ai(detail, "Error: decryption-failed"))
				{
					throw new EdiException(611, "MDN Error: Decryption failed.");
				}
				if (StringUtil.Ai(detail, "Error: authentication-failed"))
				{
					throw new EdiException(612, "MDN Error: Authentication failed.");
				}
				if (StringUtil.Ai(detail, "Error: integrity-check-failed"))
				{
					throw new EdiException(613, "MDN Error: Could not verify content integrity.");
				}
				if (StringUtil.Ai(detail, "Error: unexpected-processing-error"))
				{
					throw new EdiException(614, "MDN Error: Unexpected processing error.");
				}
				throw new EdiException(615, "MDN Error: " + detail);
			}
			int failureIndex = lowerDisposition.IndexOf("processed/failure", StringComparison.Ordinal);
			if (failureIndex != -1)
			{
				detail = StringUtil.AF(disposition, failureIndex + 10);
				throw new EdiException(602, "MDN Error: " + detail);
			}
			// Plain processed and processed/warning dispositions reach this point; anything
			// without "processed" is rejected with 611.
			int processedIndex = lowerDisposition.IndexOf("processed", StringComparison.Ordinal);
			if (processedIndex == -1)
			{
				throw new EdiException(611, "Unable to parse MDN. Disposition: " + disposition);
			}
			if (checkMic)
			{
				string receivedMic = SmimeProcessor2.buildHeaderBlock(fields, "Received-Content-MIC");
				if (receivedMic.Equals(""))
				{
					throw new EdiException(521, "A Message Integrity Check was requested, but not provided in the MDN.");
				}
				// The first comma separates the MIC value from its algorithm name; a field without
				// a comma throws 523.
				int commaIndex = receivedMic.IndexOf(',');
				if (commaIndex == -1)
				{
					throw new EdiException(523, "Unable to parse Message Integrity Check.");
				}
				string algorithm = StringUtil.AF(receivedMic, commaIndex + 1).Trim();
				algorithm = algorithm.ToLower(CultureInfo.InvariantCulture);
				string receivedValue = StringUtil.k(receivedMic, 0, commaIndex).Trim();
				string expectedValue = "<not calculated for this algorithm>";
				// Eight-character names such as "sha2_384" are rewritten to "sha-384" before
				// matching.
				if (algorithm.Length == 8 && algorithm.StartsWith("sha2_", StringComparison.Ordinal))
				{
					algorithm = algorithm.Replace("sha2_", "sha-");
				}
				// The algorithm the MDN names must equal the one recorded for the sent message in
				// micAlgorithm, and a MIC must exist; otherwise 524 is thrown.
				if (StringUtil.Ai(algorithm, "sha1") || StringUtil.Ai(algorithm, "sha-1"))
				{
					if (!(contentMic != null && micAlgorithm == 1))
					{
						throw new EdiException(524, "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else if (StringUtil.Ai(algorithm, "md5"))
				{
					if (!(contentMic != null && micAlgorithm == 2))
					{
						throw new EdiException(524, "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else if (StringUtil.Ai(algorithm, "sha-256") || StringUtil.Ai(algorithm, "sha256"))
				{
					if (!(contentMic != null && micAlgorithm == 4))
					{
						throw new EdiException(524, "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else if (StringUtil.Ai(algorithm, "sha-384") || StringUtil.Ai(algorithm, "sha384"))
				{
					if (!(contentMic != null && micAlgorithm == 5))
					{
						throw new EdiException(524, "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else if (StringUtil.Ai(algorithm, "sha-512") || StringUtil.Ai(algorithm, "sha512"))
				{
					if (!(contentMic != null && micAlgorithm == 6))
					{
						throw new EdiException(524, "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else if (StringUtil.Ai(algorithm, "sha-224") || StringUtil.Ai(algorithm, "sha224"))
				{
					if (!(contentMic != null && micAlgorithm == 3))
					{
						throw new EdiException(524, "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)");
					}
					expectedValue = StringUtil.kM(contentMic);
				}
				else
				{
					throw new EdiException(524, "Unsupported " + algorithm + " hashing algorithm used.");
				}
				// The encoded stored MIC is compared exactly with the trimmed received value; a
				// mismatch throws 522 and reports both values.
				if (!expectedValue.Equals(receivedValue))
				{
					throw new EdiException(522, "The Message Integrity Check returned by the server is incorrect. Expected: " + expectedValue + "; Received : " + receivedValue);
				}
			}
			if (checkMessageId)
			{
				// A leading '<' and trailing '>' are handled before the exact comparison with
				// MessageId, which is stored without brackets.
				string originalId = SmimeProcessor2.buildHeaderBlock(fields, "Original-Message-ID");
				if (originalId.StartsWith("<", StringComparison.Ordinal))
				{
					originalId = StringUtil.AF(originalId, 1);
				}
				if (originalId.EndsWith(">", StringComparison.Ordinal))
				{
					originalId = StringUtil.k(originalId, 0, originalId.Length - 1);
				}
				if (!originalId.Equals(MessageId))
				{
					throw new EdiException(522, "The Message ID returned by the server does not match. Expected: " + MessageId + "; Received: " + originalId);
				}
			}
			// Unless warnings are allowed, a duplicate-document warning is accepted, an
			// authentication-failed warning throws 621, and any other warning throws 622.
			if (!allowMdnWarnings)
			{
				int warningIndex = lowerDisposition.IndexOf("processed/warning", StringComparison.Ordinal);
				if (warningIndex != -1)
				{
					detail = StringUtil.AF(disposition, warningIndex + 10);
					if (StringUtil.Ai(detail, "Warning: duplicate-document"))
					{
						return;
					}
					if (StringUtil.Ai(detail, "Warning: authentication-failed, processing continued"))
					{
						throw new EdiException(621, "MDN Warning: Authentication failed, processing continued by receiver.");
					}
					throw new EdiException(622, "MDN Warning: " + detail);
				}
			}
		}

		/// <summary>
		/// Collects a saved MDN file into a buffer and splits it where buffer.D finds EmptyBytes.Y,
		/// then hands the result to ParseMdn without verifying the receipt. Only a separator index
		/// above 0 is accepted; 0 or not found throws 305. Read failures other than EdiException
		/// also become 305.
		/// </summary>
		private void LoadMdnFile(string path)
		{
			ByteStream input = null;
			ByteBuffer2 buffer = new ByteBuffer2();
			try
			{
				try
				{
					input = new FileInputSource(path);
					byte[] chunk = new byte[4096];
					int read = input.hO(chunk);
					while (read > 0)
					{
						buffer.V(chunk, 0, read);
						read = input.hO(chunk);
					}
				}
				catch (EdiException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new EdiException(305, "Failed to process MDN file (" + EdiException.G(ex) + ").");
				}
			}
			finally
			{
				if (input != null)
				{
					try
					{
						// Exceptions from ZL are ignored, so they cannot replace an exception
						// already in flight.
						input.ZL();
						input = null;
					}
					catch (Exception)
					{
					}
				}
			}
			int separatorIndex = buffer.D(EmptyBytes.Y);
			if (separatorIndex > 0)
			{
				string headers = StringUtil.kJ(buffer.e(0, separatorIndex));
				byte[] body = buffer.ca(separatorIndex + EmptyBytes.Y.Length);
				ParseMdn(new MimeMessage(headers, body, false));
			}
			else
			{
				throw new EdiException(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
			}
		}

		/// <summary>
		/// Verifies a synchronous or asynchronous receipt with the MIC check allowed whenever the
		/// MDN options ask for it.
		/// </summary>
		private void ProcessReceipt(bool asyncReceipt)
		{
			VerifyReceipt(asyncReceipt, false);
		}

		/// <summary>
		/// Checks ReceivedMdn against what the request asked for. Failures are collected in error
		/// instead of being thrown at once. That way the InSitu result files are written and
		/// processingAsyncReceipt is reset before the error is raised. Only an unsupported
		/// signature protocol throws immediately.
		/// </summary>
		private void VerifyReceipt(bool asyncReceipt, bool skipMic)
		{
			EdiException error = null;
			processingAsyncReceipt = asyncReceipt;
			string message;
			if (IsLogOptionEnabled(MdnLogOption))
			{
				LogWriter.V(".log", BuildLogHeader());
				LogWriter.w(".mdn", StringUtil.kI(ReceivedMdn.GetHeaders() + "\r\n"));
				LogWriter.w(".mdn", ReceivedMdn.GetBody());
			}
			// An MDN is expected for an asynchronous receipt, or for a synchronous request (MdnTo
			// set and no AsyncMdnUrl). With AsyncMdnUrl set and asyncReceipt false, the plain HTTP
			// reply needs no MDN.
			bool mdnExpected = asyncReceipt || !MdnTo.Equals("") && AsyncMdnUrl.Equals("");
			bool signedReceiptExpected = mdnExpected && MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1;
			// The MIC is checked only when the receipt is signed, a signed receipt was requested,
			// the options include signed-receipt-micalg and skipMic is false. With default options
			// and a synchronous request, a signed MDN therefore gets the MIC check.
			bool verifyMic = !skipMic && ReceivedMdn.IsSigned() && signedReceiptExpected && MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg", StringComparison.Ordinal) != -1;
			if (ReceivedMdn.IsSigned())
			{
				string protocol = ReceivedMdn.GetProtocol();
				if (!(StringUtil.Ai(protocol, "application/pkcs7-signature") || StringUtil.Ai(protocol, "application/x-pkcs7-signature")))
				{
					message = "The receipt is signed with an unsupported signature format: " + ReceivedMdn.GetProtocol();
					throw new EdiException(502, message);
				}
				try
				{
					signatureDecoder = new SignedDataDecoder((IMessageSource)this, dxr, (ByteStream)new MemoryOutputSink(), true);
					signatureDecoder.TA(EM());
					signatureDecoder.xw(normalizeMic);
					signatureDecoder.w(acceptAnyHashAlgorithm);
					signatureDecoder.u(requiredSignatureAlgorithms);
					NodeList certs = new NodeList();
					// The candidate certificates are the configured receipt signer certificates,
					// or the first recipient certificate when none is configured.
					if (ReceiptSignerCert != null || secondaryReceiptSignerCert != null)
					{
						if (ReceiptSignerCert != null)
						{
							certs.Add(ReceiptSignerCert);
						}
						if (secondaryReceiptSignerCert != null)
						{
							certs.Add(secondaryReceiptSignerCert);
						}
					}
					else if (Crypto.GetRecipients().Count > 0)
					{
						certs.Add(Crypto.GetRecipients()[0]);
					}
					signatureDecoder.Aj(certs);
					signatureDecoder.w(ReceivedMdn.GetHeaders(), (ByteStream)new MemoryInputSource(ReceivedMdn.GetBody()));
					// The signature was verified, but no certificate vouches for the signer: none
					// is configured, the decoder's Xf returns none and acceptAnySignerCert is off.
					// In that case code 532 is recorded.
					if (!(ReceiptSignerCert != null || secondaryReceiptSignerCert != null || signatureDecoder.Xf() != null || acceptAnySignerCert))
					{
						message = "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
						error = new EdiException(532, message);
					}
					// Whatever the decoder reports replaces the configured receipt certificate,
					// even when the result is null.
					ReceiptSignerCert = signatureDecoder.Xf();
				}
				catch (EdiException ex)
				{
					message = "The receipt signature could not be verified: " + ex.D();
					error = new EdiException((Exception)ex, 532, message);
				}
			}
			else if (signedReceiptExpected)
			{
				message = "The receipt was unsigned, and a signed receipt was expected.";
				error = new EdiException(531, message);
			}
			if (error == null)
			{
				if (ReceivedMdn.GetDispositionData().Length > 0)
				{
					// The disposition is checked only for asynchronous receipts or when an MDN
					// address was set; an error from VerifyDisposition becomes the pending error.
					if (!(MdnTo.Equals("") && !asyncReceipt))
					{
						try
						{
							VerifyDisposition(verifyMic, true);
						}
						catch (EdiException ex)
						{
							error = ex;
						}
					}
				}
				else if (mdnExpected)
				{
					message = "An MDN was expected in the HTTP reply, but was not returned.";
					error = new EdiException(533, message);
				}
			}
			DebugInfo = string.Concat(DebugInfo, "[AS2Sender] Doing InSitu? ", ActiveInSituTest == null, "\r\n");
			string errorText = error == null ? "" : error.D();
			// InSitu status files are written only when an MDN was expected. The result file below
			// is written for asynchronous receipts, or when AsyncMdnUrl or MdnOptions is empty.
			if (ActiveInSituTest != null && mdnExpected)
			{
				MoveInSituFile(errorText, ActiveInSituTest.iqa.e, true);
				MoveInSituFile(errorText, (InSituFile)ActiveInSituTest.iqa.D, true);
				if (ActiveInSituTest.iqa.X != null)
				{
					MoveInSituFile(errorText, ActiveInSituTest.iqa.X, false);
				}
			}
			if (ActiveInSituTest != null && (asyncReceipt || AsyncMdnUrl.Equals("") || MdnOptions.Equals("")))
			{
				MoveInSituFile(errorText, ActiveInSituTest.iqb, false);
				DebugInfo = DebugInfo + "[AS2Sender, InSitu] Results of moving file: " + InSituInfo.Hk(ActiveInSituTest);
			}
			processingAsyncReceipt = false;
			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Override point for choosing the InSitu test; the base version passes As2To as the
		/// recipient and As2From as the originator.
		/// </summary>
		protected internal virtual InSituRequest CreateInSituRequest()
		{
			return CreateInSituTest(As2To, As2From);
		}

		internal InSituRequest CreateInSituTest(string recipient, string originator)
		{
			return InSituTestFactory.t(recipient, originator, false, InSituInfo, ref DebugInfo);
		}

		/// <summary>
		/// Builds InSitu settings from the directory fields and looks up the test for the current
		/// partners. When the request's V is non-empty, ReceiptSignerCert is built from
		/// InSituRequestDir combined with V, replacing any configured certificate.
		/// </summary>
		private void InitInSitu()
		{
			InSituInfo = new InSituSettings();
			InSituInfo.H(InSituDataDir);
			InSituInfo.k(InSituRequestDir);
			InSituInfo.w(InSituPayloadDir);
			InSituInfo.N(InSituStatusDir);
			InSituInfo.G(InSituArchiveDir);
			InSituInfo.r(InSituLogDir);
			InSituInfo.j(InSituMyId);
			ActiveInSituTest = CreateInSituRequest();
			if (ActiveInSituTest != null)
			{
				DebugInfo += "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
				if (ActiveInSituTest.V != null && ActiveInSituTest.V != "")
				{
					ReceiptSignerCert = new CertificateEntry(Path.Combine(InSituRequestDir, ActiveInSituTest.V));
				}
			}
		}

		public virtual void OnSendStarting()
		{
		}

		public static string ReplaceText(string text, string oldValue, string newValue)
		{
			return text.Replace(oldValue, newValue);
		}

		/// <summary>
		/// Undoes header folding: a CRLF followed by a space or tab collapses to that space or tab.
		/// For example, a value folded after "a;" comes back as "a; b=1" on one line.
		/// </summary>
		public static string UnfoldHeader(string text)
		{
			string unfolded = ReplaceText(text, "\r\n ", " ");
			return ReplaceText(unfolded, "\r\n\t", "\t");
		}

		/// <summary>
		/// Quotes a value that contains a space, backslash or double quote. Backslashes are escaped
		/// before quotes, so the backslashes added for quotes are not doubled. For example, A"B
		/// becomes "A\"B", and a value without those characters comes back unchanged.
		/// </summary>
		public static string QuoteIfNeeded(string value)
		{
			if (!(value != null && value.Length != 0))
			{
				return value;
			}
			int spaceIndex = value.IndexOf(" ", StringComparison.Ordinal);
			int backslashIndex = value.IndexOf("\\", StringComparison.Ordinal);
			int quoteIndex = value.IndexOf("\"", StringComparison.Ordinal);
			if (spaceIndex == -1 && backslashIndex == -1 && quoteIndex == -1)
			{
				return value;
			}
			string escaped = ReplaceText(value, "\\", "\\\\");
			escaped = ReplaceText(escaped, "\"", "\\\"");
			return "\"" + escaped + "\"";
		}

		/// <summary>
		/// Reverses QuoteIfNeeded, but only for values whose first character is a double quote;
		/// other values come back unchanged. Escaped quotes are restored before doubled
		/// backslashes, the reverse of the quoting order.
		/// </summary>
		public static string UnquoteValue(string value)
		{
			if (!(value != null && value.Length != 0))
			{
				return value;
			}
			if (value[0] != '"')
			{
				return value;
			}
			string result = value.Trim();
			// The closing-quote test looks at the untrimmed value. When its last character is not
			// a quote, the substring end is the full trimmed length instead of length - 1.
			bool endsWithQuote = value[value.Length - 1] == '"';
			if (endsWithQuote)
			{
				result = StringUtil.k(result, 1, result.Length - 1);
			}
			else
			{
				result = StringUtil.k(result, 1, result.Length);
			}
			result = ReplaceText(result, "\\\"", "\"");
			result = ReplaceText(result, "\\\\", "\\");
			return result;
		}

		protected internal virtual string GetOriginator()
		{
			return As2From;
		}

		protected internal virtual string GetRecipient()
		{
			return As2To;
		}

		/// <summary>
		/// Handles named settings for this sender and passes unmatched names to the base class.
		/// Most entries branch on setting.l(): the true branch returns the current value as text,
		/// and the other branch stores the supplied value and returns an empty string. Entries
		/// without that branch are write-only or read-only, as noted below.
		/// </summary>
		protected internal override string GetConfigurationValue(ChannelRequest setting)
		{
			if (setting.u("AS2Version"))
			{
				if (setting.l())
				{
					return GetAs2Version();
				}
				SetAs2Version(setting.t());
				return "";
			}
			if (setting.u("AuthScheme"))
			{
				if (setting.l())
				{
					return string.Concat(Qh());
				}
				QV(setting.a());
				return "";
			}
			if (setting.u("BinarySignature"))
			{
				if (setting.l())
				{
					return string.Concat(binarySignature);
				}
				binarySignature = setting.G();
				return "";
			}
			// Write-only: any access stores setting.t() without checking setting.l(). The other
			// InSitu directory keys behave the same way.
			if (setting.u("Data-Dir"))
			{
				InSituDataDir = setting.t();
				return "";
			}
			// Read-only: returns the debug trace that preparation and sending append to.
			if (setting.u("DebugInfo"))
			{
				return DebugInfo;
			}
			if (setting.u("AcceptAnySignerCert"))
			{
				if (setting.l())
				{
					return string.Concat(GetAcceptAnySignerCert());
				}
				SetAcceptAnySignerCert(setting.G());
				return "";
			}
			if (setting.u("FollowRedirects"))
			{
				if (setting.l())
				{
					return string.Concat(QV());
				}
				Qp(setting.a());
				return "";
			}
			if (setting.u("From"))
			{
				if (setting.l())
				{
					return QS();
				}
				QQ(setting.i());
				return "";
			}
			if (setting.u("GetSSLUrl"))
			{
				if (setting.l())
				{
					return "";
				}
				H(setting.i());
				return "";
			}
			if (setting.u("InSitu-Archive-Dir"))
			{
				InSituArchiveDir = setting.t();
				return "";
			}
			// Builds new InSitu settings from the directory keys stored so far, so those keys must
			// be set first, and passes the value to HH. The settings' parse log is appended to
			// DebugInfo.
			if (setting.u("InSitu-File"))
			{
				InSituInfo = new InSituSettings();
				InSituInfo.j(InSituMyId);
				InSituInfo.H(InSituDataDir);
				InSituInfo.k(InSituRequestDir);
				InSituInfo.w(InSituPayloadDir);
				InSituInfo.N(InSituStatusDir);
				InSituInfo.G(InSituArchiveDir);
				InSituInfo.r(InSituLogDir);
				InSituInfo.HH(setting.t());
				DebugInfo = DebugInfo + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + InSituInfo.iqh;
				return "";
			}
			if (setting.u("InSitu-Log-Dir"))
			{
				InSituLogDir = setting.t();
				return "";
			}
			if (setting.u("InSitu-MyId"))
			{
				InSituMyId = setting.t();
				return "";
			}
			// Read-only, and it needs InSituInfo from InSitu-File, SetInSituInfo or an
			// MDN-triggered setup; InSitu-Recipient has the same requirement.
			if (setting.u("InSitu-Originator"))
			{
				return InSituInfo.m();
			}
			if (setting.u("InSitu-Payload-Dir"))
			{
				InSituPayloadDir = setting.t();
				return "";
			}
			if (setting.u("InSitu-Recipient"))
			{
				return InSituInfo.B();
			}
			if (setting.u("InSitu-Request-Dir"))
			{
				InSituRequestDir = setting.t();
				return "";
			}
			// Starts the test through InSituInfo.Hw and throws code 0 when InSituInfo is still
			// null.
			if (setting.u("InSitu-Start"))
			{
				DebugInfo += "[AS2Sender, InSitu] Starting InSitu test.";
				if (InSituInfo == null)
				{
					throw new EdiException(0, "InSituInfo is null.");
				}
				return InSituInfo.Hw(this);
			}
			if (setting.u("InSitu-Status-Dir"))
			{
				InSituStatusDir = setting.t();
				return "";
			}
			if (setting.u("LogOptions"))
			{
				if (setting.l())
				{
					return GetLogOptions();
				}
				// The value is lowercased here so the ordinal tests in IsLogOptionEnabled match.
				SetLogOptions(setting.t().ToLower(CultureInfo.InvariantCulture));
				return "";
			}
			if (setting.u("Password"))
			{
				if (setting.l())
				{
					return ch();
				}
				EL(setting.i());
				return "";
			}
			// The value is a path, optionally followed by ";cemreq" or ";cemres". For
			// "out.bin;cemreq" the path is out.bin, and cemMode is 1 for this post only, because
			// the finally block returns it to 0. A ';' at position 0 is not treated as a
			// separator.
			if (setting.u("PostToFile"))
			{
				if (setting.l())
				{
					return "";
				}
				string path = setting.t();
				string option = "";
				int separatorIndex = path.IndexOf(";", StringComparison.Ordinal);
				if (separatorIndex > 0)
				{
					option = StringUtil.AF(path, separatorIndex + 1);
					path = StringUtil.k(path, 0, separatorIndex);
				}
				if (StringUtil.Ai(option, "cemreq"))
				{
					cemMode = 1;
				}
				else if (StringUtil.Ai(option, "cemres"))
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
			if (setting.u("IncludeHeaders"))
			{
				if (setting.l())
				{
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = setting.G();
				return "";
			}
			// Write-only: loads and parses an MDN from the given file into ReceivedMdn; a read
			// returns an empty string.
			if (setting.u("MDNFile"))
			{
				if (setting.l())
				{
					return "";
				}
				LoadMdnFile(setting.t());
				return "";
			}
			// Read-only: holds the headers PostToFile computed when IncludeHeaders is false. A
			// write falls through to the remaining checks and then to the base class.
			if (setting.u("MessageHeaders") && setting.l())
			{
				return messageHeaders;
			}
			if (setting.u("Subject"))
			{
				if (setting.l())
				{
					return GetSubject();
				}
				SetSubject(setting.i());
				return "";
			}
			if (setting.u("User"))
			{
				if (setting.l())
				{
					return cc();
				}
				EI(setting.i());
				return "";
			}
			if (setting.u("UserAgent"))
			{
				if (setting.l())
				{
					return Qt();
				}
				QG(setting.i());
				return "";
			}
			if (setting.u("EncodedMessageId"))
			{
				if (setting.l())
				{
					return EncodedMessageId;
				}
				EncodedMessageId = setting.i();
				return "";
			}
			if (setting.u("HashLogNames"))
			{
				if (setting.l())
				{
					return string.Concat(hashLogNames);
				}
				hashLogNames = setting.G();
				return "";
			}
			if (setting.u("QuoteEncodedMessageId"))
			{
				if (setting.l())
				{
					return string.Concat(quoteEncodedMessageId);
				}
				quoteEncodedMessageId = setting.G();
				return "";
			}
			if (setting.u("EncodeToTempDir"))
			{
				if (setting.l())
				{
					return encodeToTempDir;
				}
				encodeToTempDir = setting.i();
				return "";
			}
			if (setting.u("LogFilename"))
			{
				if (setting.l())
				{
					return GetLogFilename();
				}
				SetLogFilename(setting.i());
				return "";
			}
			if (setting.u("SendContentTransferEncoding"))
			{
				if (setting.l())
				{
					return string.Concat(sendContentTransferEncoding);
				}
				sendContentTransferEncoding = setting.G();
				return "";
			}
			if (setting.u("CompressFirst"))
			{
				if (setting.l())
				{
					return string.Concat(Crypto.IsCompressedSigned());
				}
				Crypto.SetCompressSigned(setting.G());
				return "";
			}
			if (setting.u("UsePSS"))
			{
				if (setting.l())
				{
					return string.Concat(Crypto.IsHeadersOnly());
				}
				Crypto.SetHeadersOnly(setting.G());
				return "";
			}
			if (setting.u("LogDebug"))
			{
				if (setting.l())
				{
					return string.Concat(LogWriter.YqY());
				}
				LogWriter.m(setting.G());
				return "";
			}
			if (setting.u("LogHeadersToSeparateFile"))
			{
				if (setting.l())
				{
					return string.Concat(logHeadersToSeparateFile);
				}
				logHeadersToSeparateFile = setting.G();
				return "";
			}
			// Read-only; a write falls through to the base class.
			if (setting.u("CEMRequestId") && setting.l())
			{
				return cemDocument.GetOrCreateRequestId();
			}
			if (setting.u("CEMNormalizeIssuer"))
			{
				if (setting.l())
				{
					return string.Concat(cemDocument.GetReverseIssuerDn());
				}
				cemDocument.SetReverseIssuerDn(setting.G());
				return "";
			}
			if (setting.u("SSLAcceptServerCertType"))
			{
				if (setting.l())
				{
					return string.Concat(sslAcceptServerCertType);
				}
				sslAcceptServerCertType = setting.a();
				return "";
			}
			if (setting.u("ReceiptSignerCertType"))
			{
				if (setting.l())
				{
					return string.Concat(receiptSignerCertType);
				}
				receiptSignerCertType = setting.a();
				return "";
			}
			if (setting.u("CustomData"))
			{
				if (setting.l())
				{
					return customData;
				}
				customData = setting.i();
				return "";
			}
			// Read-only: reports the disposition text VerifyDisposition stored on the last
			// receipt, or an empty string when no receipt exists.
			if (setting.u("MDNDisposition") && setting.l())
			{
				return ReceivedMdn == null ? "" : ReceivedMdn.GetNote();
			}
			if (setting.u("AllowMDNWarnings"))
			{
				if (setting.l())
				{
					return string.Concat(allowMdnWarnings);
				}
				allowMdnWarnings = setting.G();
				return "";
			}
			if (setting.u("WrapDigestInfo"))
			{
				if (setting.l())
				{
					return string.Concat(Crypto.IsAttributesIncluded());
				}
				Crypto.SetIncludeAttributes(setting.G());
				return "";
			}
			if (setting.u("UseOAEP"))
			{
				if (setting.l())
				{
					return string.Concat(Crypto.IsPaddingEnabled());
				}
				Crypto.SetPadding(setting.G());
				return "";
			}
			if (setting.u("NormalizeMIC"))
			{
				if (setting.l())
				{
					return string.Concat(normalizeMic);
				}
				normalizeMic = setting.G();
				return "";
			}
			// Two names address the same stored value. The MGF1 and OAEP parameter settings below
			// work the same way, and PrepareOutgoingStream hands all three to Crypto.
			if (setting.u("RSAHashAlgorithm") || setting.u("OAEPRSAHashAlgorithm"))
			{
				if (setting.l())
				{
					return GetRsaHashAlgorithm() ?? "";
				}
				SetRsaHashAlgorithm(setting.t());
				return "";
			}
			if (setting.u("MGF1HashAlgorithm") || setting.u("OAEPMGF1HashAlgorithm"))
			{
				if (setting.l())
				{
					return GetMgf1HashAlgorithm() ?? "";
				}
				SetMgf1HashAlgorithm(setting.t());
				return "";
			}
			if (setting.u("OAEPParams"))
			{
				if (setting.l())
				{
					return GetOaepParams() ?? "";
				}
				SetOaepParams(setting.t());
				return "";
			}
			if (setting.u("ApplyB64Encoding"))
			{
				if (setting.l())
				{
					return string.Concat(ApplyBase64Encoding);
				}
				ApplyBase64Encoding = setting.G();
				return "";
			}
			if (setting.u("AcceptAnyHashAlgorithm"))
			{
				if (setting.l())
				{
					return string.Concat(acceptAnyHashAlgorithm);
				}
				acceptAnyHashAlgorithm = setting.G();
				return "";
			}
			if (setting.u("RequiredSignatureAlgorithms"))
			{
				if (setting.l())
				{
					return requiredSignatureAlgorithms;
				}
				requiredSignatureAlgorithms = setting.t();
				return "";
			}
			if (setting.u("UseQuotesInHeaders"))
			{
				if (setting.l())
				{
					return string.Concat(useQuotesInHeaders);
				}
				useQuotesInHeaders = setting.G();
				return "";
			}
			if (setting.u("LazyCreateLogFile"))
			{
				if (setting.l())
				{
					return string.Concat(LogWriter.C());
				}
				LogWriter.D(setting.G());
				return "";
			}
			if (setting.u("IgnoreLoggingErrors"))
			{
				if (setting.l())
				{
					return string.Concat(LogWriter.l());
				}
				LogWriter.w(setting.G());
				return "";
			}
			return base.GetConfigurationValue(setting);
		}

		/// <summary>
		/// Reads the whole input into one replayable stream and records its length in
		/// bufferedLength. Without encodeToTempDir the bytes go to memory in 64 KB chunks.
		/// Otherwise they go to a new file in that directory, kept in tempFile for the caller. ZL
		/// is called on the input in the finally block, so callers must continue with the returned
		/// stream. IOExceptions become code 751.
		/// </summary>
		private ByteStream BufferStream(ByteStream input)
		{
			tempFile = null;
			ByteStream output = null;
			int read = 0;
			bufferedLength = 0L;
			try
			{
				if (!(encodeToTempDir != null && encodeToTempDir.Length != 0))
				{
					ByteBuffer2 buffer = new ByteBuffer2();
					byte[] chunk = new byte[65536];
					while ((read = input.MU(chunk, 0, chunk.Length)) > 0)
					{
						buffer.V(chunk, 0, read);
						bufferedLength += read;
					}
					return new MemoryInputSource(buffer.t(), 0, buffer.V());
				}
				tempFile = FileLocator.B(encodeToTempDir);
				output = new FileOutputStream(tempFile, false);
				byte[] block = new byte[4096];
				while ((read = input.MU(block, 0, block.Length)) > 0)
				{
					output.MA(block, 0, read);
					bufferedLength += read;
				}
				output.ZK();
				output.ZL();
				return new FileInputSource(tempFile);
			}
			catch (IOException ex)
			{
				throw new EdiException(751, EdiException.G((Exception)ex));
			}
			finally
			{
				if (output != null)
				{
					try
					{
						output.ZL();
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
						input.ZL();
						input = null;
					}
					catch (IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Wraps the EDI data and each attachment in a multipart/related body. The data becomes the
		/// first part, with an attachment disposition named after the outgoing file name, and
		/// attachments follow in list order. Each part gets Content-ID &lt;mime-part-N&gt; by
		/// position. ContentTypeOverride receives the boundary, start part and type so later
		/// Content-Type headers use them. ZL on the input and mimeBuilder.G run even on failure.
		/// </summary>
		private ByteStream BuildMultipartPayload(ByteStream input)
		{
			// A null input, meaning no primary stream, file or content was set, throws 613.
			if (input == null)
			{
				throw new EdiException(613, "EDI Data not specified.");
			}
			byte[] encoded = null;
			try
			{
				MimeEntity mainPart = new MimeEntity(input);
				if (useQuotesInHeaders)
				{
					mainPart.a("attachment; name=\"" + OutgoingData.GetFileName() + "\"; filename=\"" + OutgoingData.GetFileName() + "\"");
				}
				else
				{
					mainPart.a("attachment; name=" + OutgoingData.GetFileName() + "; filename=" + OutgoingData.GetFileName());
				}
				if (!(OutgoingData.GetContentType() == null || OutgoingData.GetContentType().Equals("")))
				{
					mainPart.e(OutgoingData.GetContentType());
				}
				else
				{
					mainPart.e("application/octet-stream");
				}
				NodeList parts = mimeBuilder.Dl();
				parts.Clear();
				parts.Add(mainPart);
				for (int i = 0; i < attachments.Count; i++)
				{
					MessageIdentity attachment = (MessageIdentity)attachments[i];
					MimeEntity part = new MimeEntity();
					if (attachment.ToPayload() != null)
					{
						part.ga(attachment.ToPayload());
						part.hL(attachment.ZZ());
						part.a("attachment");
					}
					else
					{
						part.u(attachment.ZZ());
					}
					if (!StringUtil.Gp(attachment.p()))
					{
						part.hK(attachment.p());
						if (StringUtil.Gp(part.ZZ()))
						{
							part.hL(attachment.p());
						}
					}
					string contentType = attachment.C();
					if (contentType != null && contentType.Length > 0)
					{
						part.e(attachment.C());
					}
					parts.Add(part);
				}
				for (int i = 0; i < parts.Count; i++)
				{
					MimeEntity part = (MimeEntity)parts[i];
					part.V("");
					part.F(string.Concat("<mime-part-", i, ">"));
					if (ApplyBase64Encoding)
					{
						part.H(2);
					}
					else
					{
						part.H(4);
					}
				}
				mimeBuilder.u();
				if (useQuotesInHeaders)
				{
					ContentTypeOverride = "multipart/related;  boundary=\"" + mimeBuilder.y() + "\";  start=\"" + mainPart.j() + "\";  type=\"" + mainPart.C() + "\"";
				}
				else
				{
					ContentTypeOverride = "multipart/related;  boundary=" + mimeBuilder.y() + ";  start=" + mainPart.j() + ";  type=" + mainPart.C();
				}
				encoded = mimeBuilder.k();
			}
			finally
			{
				try
				{
					input.ZL();
				}
				catch (IOException)
				{
				}
				mimeBuilder.G();
			}
			int offset = 0;
			// A leading CR LF from the builder is excluded by starting the returned stream at
			// offset 2.
			if (encoded[0] == 13 && encoded[1] == 10)
			{
				offset = 2;
			}
			return new MemoryInputSource(encoded, offset, encoded.Length - offset);
		}

		/// <summary>
		/// Builds a CEM certificate-exchange body. It starts with an XML part, built as a request
		/// when cemMode is 1 and as a response otherwise. Requests only then add one certs-only
		/// part per trust item. The generated boundary comes back through boundary[0], because
		/// PrepareOutgoingStream needs it for the Content-Type header.
		/// </summary>
		private ByteStream BuildCemPayload(string[] boundary)
		{
			bool isRequest = cemMode == 1;
			NodeList trustItems = cemDocument.GetTrustItems();
			// As2From is written into the XML as the partner name.
			cemDocument.SetPartnerName(As2From);
			string xml = isRequest ? cemDocument.BuildRequestXml() : cemDocument.BuildResponseXml();
			MessageHeaderSet builder = new MessageHeaderSet(null, new object());
			NodeList parts = builder.Dl();
			builder.gi(false);
			MimeEntity xmlPart = new MimeEntity();
			xmlPart.z(StringUtil.kR(xml));
			xmlPart.e("application/ediint-cert-exchange+xml");
			xmlPart.F("<" + CemExchangeDocument.NewContentId() + ".xml>");
			xmlPart.B("");
			parts.Add(xmlPart);
			for (int i = 0; isRequest && i < trustItems.Count; i++)
			{
				CertificateExchangeItem item = (CertificateExchangeItem)trustItems[i];
				MimeEntity certPart = new MimeEntity();
				certPart.z(item.GetCertificateBytes());
				certPart.e("application/pkcs7-mime; smime-type=certs-only");
				certPart.F("<" + item.GetContentId() + ">");
				certPart.B("");
				parts.Add(certPart);
			}
			builder.u();
			boundary[0] = builder.y();
			return new MemoryInputSource(builder.k());
		}

		/// <summary>
		/// Writes the value for a template token and returns true; an unknown name writes nothing
		/// and returns false. For MessageId, the id is hashed with ComputeSha1Hash when
		/// hashLogNames is set, or passed through ProfileManager.EncodePartnerDirectory otherwise.
		/// It is wrapped in braces when quoteEncodedMessageId is on. An empty id writes NULL.
		/// </summary>
		public virtual bool TryWriteMessageValue(TextBuilder2 output, string name)
		{
			if (StringUtil.Ai(name, "AS2To"))
			{
				output.YLb(As2To);
			}
			else if (StringUtil.Ai(name, "MessageId"))
			{
				string id = MessageId;
				if (!(id != null && id.Length != 0))
				{
					EncodedMessageId = "NULL";
				}
				else
				{
					// start and end exclude a leading '<' and trailing '>'; for "<abc@host>" start
					// is 1 and end is 9. The result is also kept in EncodedMessageId.
					int start = 0;
					if (id.Length > 0 && id[0] == '<')
					{
						start++;
					}
					int end = id.Length;
					if (id[end - 1] == '>')
					{
						end--;
					}
					id = StringUtil.k(id, start, end);
					if (hashLogNames)
					{
						EncodedMessageId = ComputeSha1Hash(id);
					}
					else
					{
						EncodedMessageId = ProfileManager.EncodePartnerDirectory(id);
					}
				}
				if (quoteEncodedMessageId)
				{
					output.YLb("{" + EncodedMessageId + "}");
				}
				else
				{
					output.YLb(EncodedMessageId);
				}
			}
			else if (StringUtil.Ai(name, "CustomData"))
			{
				output.YLb(customData);
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Computes a SHA-1 hash from CipherFactory.H("sha1") over StringUtil.kt(value) and
		/// converts it with StringUtil.B(8, hash) and StringUtil.kJ. Any failure is wrapped in an
		/// EdiException.
		/// </summary>
		public static string ComputeSha1Hash(string value)
		{
			try
			{
				HashAlgorithm sha1 = CipherFactory.H("sha1");
				byte[] hash = sha1.ComputeHash(StringUtil.kt(value));
				value = StringUtil.kJ(StringUtil.B(8, hash));
			}
			catch (Exception ex)
			{
				throw new EdiException(ex);
			}
			return value;
		}

		/// <summary>
		/// Builds the full request body with request logging enabled.
		/// </summary>
		public ByteStream CreatePostStream()
		{
			return PrepareOutgoingStream(true);
		}

		/// <summary>
		/// Turns the configured data into the HTTP request body and leaves the matching headers in
		/// OutgoingHeaders. The steps run in order: check the AS2 names, choose the payload,
		/// resolve the signing and MIC algorithms, refresh MessageId, build headers, then wrap the
		/// payload through Crypto. Except in the base64-only branch, contentMic stays null here,
		/// and callers fill it from Crypto.GetDigest after reading the stream.
		/// </summary>
		private ByteStream PrepareOutgoingStream(bool logRequest)
		{
			// Cleared so that a MIC from a previous message cannot be compared against this one.
			contentMic = null;
			Es(null);
			DebugInfo += "[ --- CAS2Sender --- ]\r\n";
			DebugInfo = DebugInfo + " AS2From = " + As2From + "\r\n";
			DebugInfo = DebugInfo + " AS2To = " + As2To + "\r\n";
			DebugInfo = DebugInfo + " URL: " + QQ() + "\r\n";
			if (LogWriter.p())
			{
				LogWriter.G();
			}
			else
			{
				LogWriter.N();
			}
			// Each name is required only while its header name is in use.
			if (!As2FromHeader.Equals("") && As2From.Equals(""))
			{
				throw new EdiException(651, "You must set AS2From before posting.");
			}
			if (!As2ToHeader.Equals("") && As2To.Equals(""))
			{
				throw new EdiException(651, "You must set AS2To before posting.");
			}
			// Upload status files for the InSitu test are written before the payload is built.
			if (ActiveInSituTest != null && ActiveInSituTest.g.N != null)
			{
				for (int i = 0; i < ActiveInSituTest.g.N.Count; i++)
				{
					InSituFileItem item = (InSituFileItem)ActiveInSituTest.g.N[i];
					MoveInSituFile("", (InSituFile)item, false);
				}
			}
			ByteStream payload = null;
			string[] boundary = new string[] { "" };
			// The payload source is taken in priority order: the primary stream, then the file
			// whose path GetMediaType returns, then in-memory content. Attachments turn the chosen
			// payload into a multipart body.
			if (cemMode == 0)
			{
				payload = OutgoingData.GetPrimaryStream();
				if (payload == null)
				{
					if (OutgoingData.GetMediaType() != null && OutgoingData.GetMediaType().Length > 0)
					{
						try
						{
							payload = new FileInputSource(OutgoingData.GetMediaType());
						}
						catch (IOException ex)
						{
							string message = "Could not open EDI data file: " + EdiException.G((Exception)ex);
							throw new EdiException((Exception)ex, 303, message);
						}
					}
					else if (OutgoingData.GetContent() != null)
					{
						payload = new MemoryInputSource(OutgoingData.GetContent());
					}
				}
				if (attachments.Count > 0)
				{
					payload = BuildMultipartPayload(payload);
				}
			}
			else
			{
				payload = BuildCemPayload(boundary);
			}
			// Signing must resolve first, because ResolveMicAlgorithm maps the resolved
			// SigningAlgorithm to its code.
			ResolveSigningAlgorithm();
			ResolveMicAlgorithm();
			eO(null);
			Qb(0L);
			// Posting again without changing MessageId calls RegenerateMessageIdPrefix, which also
			// resets MessageIdProvided, so even a caller-provided id gets a new local part.
			if (lastMessageId.Equals(MessageId))
			{
				RegenerateMessageIdPrefix();
			}
			lastMessageId = MessageId;
			ApplyStandardHeaders();
			OutgoingHeaders = BuildHeaders();
			// Encryption needs both recipient certificates and a cipher name; signing needs only a
			// signing certificate.
			bool encrypt = GetRecipientCertificates().Count > 0 && !GetEncryptionAlgorithm().Equals("");
			bool sign = GetSigningCert() != null;
			bool compress = GetCompressionFormat() == 1;
			DebugInfo = string.Concat(new object[] { DebugInfo, "[AS2Sender] Sign: ", sign, " Encrypt: ", encrypt, " Compress: ", compress, "\r\n" });
			if (IsLogOptionEnabled(StatusLogOption))
			{
				if (!QQ().Equals(""))
				{
					LogWriter.V(".log", "OUTGOING TRANSMISSION TO " + QQ() + "\r\n");
				}
				LogWriter.V(".log", "Originator: " + GetOriginator() + "\r\n");
				LogWriter.V(".log", "Recipient: " + GetRecipient() + "\r\n");
				LogWriter.V(".log", "Signature: " + (sign ? "on (" + GetSigningAlgorithm() + ")" : "off") + "\r\n");
				LogWriter.V(".log", "Encryption: " + (encrypt ? "on (" + GetEncryptionAlgorithm() + ")" : "off") + "\r\n");
				LogWriter.V(".log", "Compression: " + (compress ? "on" : "off") + "\r\n");
				LogWriter.V(".log", "Filename: " + OutgoingData.GetFileName() + "\r\n");
				LogWriter.V(".log", "MDN Requested: ");
				if (!MdnTo.Equals("") && AsyncMdnUrl.Equals(""))
				{
					LogWriter.V(".log", "Synchronous\r\n");
				}
				else if (!MdnTo.Equals(""))
				{
					LogWriter.V(".log", "Asynchronous: " + AsyncMdnUrl + "\r\n");
				}
				else
				{
					LogWriter.V(".log", "None\r\n");
				}
				if (!MdnTo.Equals(""))
				{
					LogWriter.V(".log", "MDN Signature: " + (MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1 ? "on" : "off"));
				}
			}
			// The logger is passed to Crypto only for payload logging. The RSA hash, MGF1 hash and
			// OAEP values go to SetDigestAlgorithm, SetKeyLabel and SetCertPassword.
			Crypto.SetLogger(IsLogOptionEnabled(PayloadLogOption) ? LogWriter : null);
			Crypto.SetDigestAlgorithm(GetRsaHashAlgorithm());
			Crypto.SetKeyLabel(GetMgf1HashAlgorithm());
			Crypto.SetCertPassword(GetOaepParams());
			if (IsLogOptionEnabled(PayloadLogOption))
			{
				payload = new LoggingStream(payload, LogWriter, ".dat");
			}
			// With no signing, encryption or compression, the body is sent as plain MIME.
			if (!(sign || encrypt || compress))
			{
				if (ApplyBase64Encoding)
				{
					// GetDigest is read only after builder.F(sink) returns. micAlgorithm is set to
					// 1, the code GetOriginalMicString writes as sha1.
					MdnDigestStream digestStream = new MdnDigestStream(payload, "", 1);
					MemoryOutputSink sink = new MemoryOutputSink();
					MessageHeaderSet builder = new MessageHeaderSet(null, dxr);
					MimeEntity entity = new MimeEntity();
					entity.H(2);
					if (ContentTypeOverride.Equals(""))
					{
						entity.e(OutgoingData.GetContentType());
					}
					else
					{
						entity.e(ContentTypeOverride);
					}
					entity.ga(digestStream);
					builder.Dl().Add(entity);
					builder.F((ByteStream)sink);
					OutgoingHeaders += builder.DH();
					micAlgorithm = 1;
					contentMic = StringUtil.p(digestStream.GetDigest(), false);
					payload = GetStreamData(sink);
				}
				else
				{
					payload = Crypto.BuildMimeStream(payload, false, false, false, "", false, micAlgorithm);
					// Plain payloads carry their file name and content type as HTTP headers. CEM
					// payloads get a multipart/related type with the boundary from
					// BuildCemPayload.
					if (cemMode == 0)
					{
						if (!OutgoingData.GetFileName().Equals(""))
						{
							if (useQuotesInHeaders)
							{
								OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Disposition", "Attachment; filename=\"" + OutgoingData.GetFileName() + "\"");
							}
							else
							{
								OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Disposition", "Attachment; filename=" + OutgoingData.GetFileName());
							}
						}
						if (ContentTypeOverride.Equals(""))
						{
							OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", OutgoingData.GetContentType());
						}
						else
						{
							OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", ContentTypeOverride);
						}
					}
					else if (useQuotesInHeaders)
					{
						OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
					}
					else
					{
						OutgoingHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
					}
				}
			}
			else
			{
				// partHeaders become the headers of the inner MIME entity that Crypto signs,
				// encrypts or compresses.
				string partHeaders = "";
				if (cemMode == 0)
				{
					if (ContentTypeOverride.Equals(""))
					{
						if (useQuotesInHeaders)
						{
							partHeaders = SmimeProcessor2.buildHeaderLineDefault("Content-Type", OutgoingData.GetContentType()) + (sendContentTransferEncoding ? SmimeProcessor2.buildHeaderLineDefault("Content-Transfer-Encoding", "binary") : "") + SmimeProcessor2.buildHeaderLineDefault("Content-Disposition", "Attachment; filename=\"" + OutgoingData.GetFileName() + "\"");
						}
						else
						{
							partHeaders = SmimeProcessor2.buildHeaderLineDefault("Content-Type", OutgoingData.GetContentType()) + (sendContentTransferEncoding ? SmimeProcessor2.buildHeaderLineDefault("Content-Transfer-Encoding", "binary") : "") + SmimeProcessor2.buildHeaderLineDefault("Content-Disposition", "Attachment; filename=" + OutgoingData.GetFileName());
						}
					}
					else
					{
						partHeaders = SmimeProcessor2.buildHeaderLineDefault("Content-Type", ContentTypeOverride) + "\r\n";
					}
				}
				else if (useQuotesInHeaders)
				{
					partHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
				}
				else
				{
					partHeaders += SmimeProcessor2.buildHeaderLineDefault("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
				}
				if (binarySignature)
				{
					Crypto.SetIncludeSignerCert(true);
				}
				Crypto.SetHashName(SigningAlgorithm);
				payload = Crypto.BuildMimeStream(payload, encrypt, compress, sign, partHeaders, ApplyBase64Encoding, micAlgorithm);
				string mimeHeaders = Crypto.GetMimeHeaders();
				// Without UseQuotesInHeaders, every double quote is removed from Crypto's MIME
				// headers before they are unfolded into OutgoingHeaders.
				if (!useQuotesInHeaders)
				{
					mimeHeaders = mimeHeaders.Replace("\"", "");
				}
				OutgoingHeaders += UnfoldHeader(mimeHeaders);
			}
			// Crypto receives the stream headers only when both a resolved path and an
			// asynchronous MDN URL are set; MessageId is hashed first when hashLogNames is on.
			if (!(GetResolvedPath().Equals("") || GetAsyncMdnUrl().Equals("")))
			{
				EncodedMessageId = MessageId;
				if (hashLogNames)
				{
					EncodedMessageId = ComputeSha1Hash(EncodedMessageId);
				}
				Crypto.SetStreamHeaders(GetResolvedPath(), GetMdnOptions(), EncodedMessageId, customData);
			}
			if (logRequest && IsLogOptionEnabled(RequestLogOption))
			{
				string requestHeaders = OutgoingHeaders;
				// Pads the logged headers until they end with a blank line, so the body follows it
				// in the .req log.
				while (!requestHeaders.EndsWith("\r\n\r\n", StringComparison.Ordinal))
				{
					requestHeaders += "\r\n";
				}
				if (logHeadersToSeparateFile)
				{
					LogWriter.V(".headers", requestHeaders);
				}
				payload = new LoggingStream(payload, LogWriter, ".req", logHeadersToSeparateFile ? null : requestHeaders, true);
			}
			return payload;
		}

		/// <summary>
		/// Writes the prepared request to a file instead of sending it. With includeHeaders, the
		/// body is buffered first so Content-Length is known before ee("POST") output is written.
		/// Without it, only the body is written and the j("POST") headers are kept in
		/// messageHeaders. Failures become 614. The finally block fills contentMic, calls ZL on
		/// both streams and u on any temp file.
		/// </summary>
		private void PostToFile(string path)
		{
			ByteStream payload = CreatePostStream();
			FileOutputStream output = null;
			try
			{
				try
				{
					FileLocator target = new FileLocator(path);
					output = new FileOutputStream(target);
					byte[] chunk;
					int read;
					if (includeHeaders)
					{
						payload = BufferStream(payload);
						Ef(string.Concat("Content-Length: ", bufferedLength, "\r\n", OutgoingHeaders));
						output.hY(ee("POST"));
						chunk = new byte[4096];
						while ((read = payload.MU(chunk, 0, chunk.Length)) > 0)
						{
							output.MA(chunk, 0, read);
						}
					}
					else
					{
						chunk = new byte[4096];
						long total = 0L;
						while ((read = payload.MU(chunk, 0, chunk.Length)) > 0)
						{
							output.MA(chunk, 0, read);
							total += read;
						}
						Ef(string.Concat("Content-Length: ", total, "\r\n", OutgoingHeaders));
						messageHeaders = j("POST");
					}
				}
				catch (Exception ex)
				{
					throw new EdiException(614, EdiException.G(ex));
				}
			}
			finally
			{
				try
				{
					if (contentMic == null)
					{
						contentMic = Crypto.GetDigest();
					}
					payload.ZL();
					if (tempFile != null)
					{
						try
						{
							tempFile.u();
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
					if (output != null)
					{
						output.ZL();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// With a cache directory, the request is staged and sent through RestartMdnVerification,
		/// with cacheKey cleared so a fresh cache entry is built. Otherwise it is prepared and sent
		/// directly.
		/// </summary>
		public void Post()
		{
			if (CacheDirectory.Length > 0)
			{
				cacheKey = "";
				RestartMdnVerification();
			}
			else
			{
				ByteStream payload = CreatePostStream();
				SendAndReceive(payload);
			}
		}

		/// <summary>
		/// Produces lowercase two-digit hex per byte; for example, bytes 10 and 255 give "0aff".
		/// </summary>
		private string ToHex(byte[] data)
		{
			StringBuilder builder = new StringBuilder(data.Length * 2);
			foreach (byte value in data)
			{
				builder.AppendFormat("{0:x2}", value);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Sends a request that can be resumed. With an empty cacheKey, the request is prepared and
		/// its body, headers, URL and restart data are stored as &lt;cacheKey&gt;.body, .headers,
		/// .url and .info. With a cacheKey set, the restart data and headers are read back instead.
		/// In both cases an Etag is added, i is called with the URL, and that reply's
		/// Content-Length sets the offset for sending the cached body.
		/// </summary>
		public string RestartMdnVerification()
		{
			string headers = "";
			byte[] chunk;
			int read;
			if (cacheKey.Length == 0)
			{
				FileLocator cacheDir = new FileLocator(CacheDirectory);
				if (!cacheDir.o())
				{
					cacheDir.fa();
				}
				FileLocator urlFile = FileLocator.B(CacheDirectory);
				FileLocator headersFile = FileLocator.B(CacheDirectory);
				FileLocator bodyFile = FileLocator.B(CacheDirectory);
				FileLocator infoFile = FileLocator.B(CacheDirectory);
				// Request logging is off here, because the cached headers and body are logged
				// later when the body is sent.
				ByteStream payload = PrepareOutgoingStream(false);
				FileOutputStream bodyOut = null;
				FileOutputStream headersOut = null;
				FileOutputStream urlOut = null;
				FileOutputStream infoOut = null;
				try
				{
					try
					{
						bodyOut = new FileOutputStream(bodyFile);
						chunk = new byte[4096];
						while ((read = payload.MU(chunk, 0, chunk.Length)) > 0)
						{
							bodyOut.MA(chunk, 0, read);
						}
						headersOut = new FileOutputStream(headersFile);
						headers = OutgoingHeaders;
						headersOut.hY(StringUtil.kt(headers));
						urlOut = new FileOutputStream(urlFile);
						urlOut.hY(StringUtil.kt(QQ()));
						if (contentMic == null)
						{
							contentMic = Crypto.GetDigest();
						}
						TextBuilder2 info = new TextBuilder2();
						info.YLb("<RestartMDNVerificationData>\n");
						info.YLb("<MessageId>" + MessageId + "</MessageId>\n");
						info.YLb("<MDNTo>" + MdnTo + "</MDNTo>\n");
						info.YLb("<OriginalContentMIC>" + GetOriginalMicString() + "</OriginalContentMIC>\n");
						info.YLb("<OriginalMDNOptions>" + GetMdnOptions() + "</OriginalMDNOptions>\n");
						if (!StringUtil.Gp(customData))
						{
							info.YLb("<CustomData>" + customData + "</CustomData>\n");
						}
						info.YLb("</RestartMDNVerificationData>\n");
						infoOut = new FileOutputStream(infoFile);
						infoOut.hY(StringUtil.kI(info.i()));
					}
					catch (Exception ex)
					{
						// u is called on all four temporary files before the error is rethrown as
						// 614.
						headersFile.u();
						bodyFile.u();
						urlFile.u();
						infoFile.u();
						throw new EdiException(614, EdiException.G(ex));
					}
				}
				finally
				{
					// The cache key needs a MIC. If Crypto has no digest either, the digest of a
					// StringUtil.t value is used.
					if (contentMic == null)
					{
						contentMic = Crypto.GetDigest();
						if (contentMic == null)
						{
							string seed = StringUtil.t();
							contentMic = DigestHelper.H(StringUtil.kI(seed));
						}
					}
					try
					{
						if (payload != null)
						{
							payload.ZL();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (urlOut != null)
						{
							urlOut.ZL();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (bodyOut != null)
						{
							bodyOut.ZL();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (headersOut != null)
						{
							headersOut.ZL();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (infoOut != null)
						{
							infoOut.ZL();
						}
					}
					catch (IOException)
					{
					}
					// The key is StringUtil.C applied to StringUtil.kt(As2To), then an underscore,
					// then the hex of contentMic. The temporary files are then passed to
					// CollectionUtil.X under that stem, after u on any existing file with the same
					// name.
					cacheKey = StringUtil.C(StringUtil.kt(As2To)) + "_" + ToHex(contentMic);
					if (IsLogOptionEnabled(EtagLogOption))
					{
						LogWriter.w(".etag", StringUtil.kt(cacheKey));
					}
					string basePath = Path.Combine(CacheDirectory, cacheKey);
					FileLocator cachedUrl = new FileLocator(basePath + ".url");
					if (cachedUrl.o())
					{
						cachedUrl.u();
					}
					CollectionUtil.X(urlFile, cachedUrl);
					FileLocator cachedHeaders = new FileLocator(basePath + ".headers");
					if (cachedHeaders.o())
					{
						cachedHeaders.u();
					}
					CollectionUtil.X(headersFile, cachedHeaders);
					FileLocator cachedBody = new FileLocator(basePath + ".body");
					if (cachedBody.o())
					{
						cachedBody.u();
					}
					CollectionUtil.X(bodyFile, cachedBody);
					FileLocator cachedInfo = new FileLocator(basePath + ".info");
					if (cachedInfo.o())
					{
						cachedInfo.u();
					}
					CollectionUtil.X(infoFile, cachedInfo);
				}
			}
			else
			{
				// Restores message context from the .info file. Any error while reading it is
				// ignored, and the current values are kept.
				FileLocator savedInfo = new FileLocator(Path.Combine(CacheDirectory, cacheKey + ".info"));
				try
				{
					if (savedInfo.o())
					{
						AtomXmlWriter reader = new AtomXmlWriter(null, this);
						reader.Hf(true);
						reader.HG(savedInfo.S());
						if (reader.Hz("/RestartMDNVerificationData/CustomData"))
						{
							customData = reader.Lw();
						}
						reader.HU("/RestartMDNVerificationData/OriginalContentMIC");
						string mic = reader.Lw();
						if (mic != null)
						{
							// The saved MIC text came from GetOriginalMicString, so it parses back
							// into contentMic and micAlgorithm.
							SetOriginalMic(mic);
						}
						reader.HU("/RestartMDNVerificationData/OriginalMDNOptions");
						string options = reader.Lw();
						if (options != null)
						{
							SetMdnOptions(options);
						}
						reader.HU("/RestartMDNVerificationData/MDNTo");
						string mdnTo = reader.Lw();
						if (mdnTo != null)
						{
							SetMdnTo(mdnTo);
						}
						reader.HU("/RestartMDNVerificationData/MessageId");
						string messageId = reader.Lw();
						if (messageId != null)
						{
							// The id was saved without brackets and is reapplied through
							// SetMessageId, which keeps it verbatim unless it starts with '@'.
							SetMessageId(messageId);
						}
					}
				}
				catch (Exception)
				{
				}
				if (LogWriter.p())
				{
					LogWriter.G();
				}
				else
				{
					LogWriter.N();
				}
				FileInputSource headersIn = null;
				FileInputSource urlIn = null;
				try
				{
					try
					{
						headersIn = new FileInputSource(Path.Combine(CacheDirectory, cacheKey + ".headers"));
						ByteBuffer2 buffer = new ByteBuffer2();
						chunk = new byte[4096];
						while ((read = headersIn.hO(chunk)) > 0)
						{
							buffer.V(chunk, 0, read);
						}
						headers = buffer.C();
						// The cached URL is used only when no URL is currently set.
						if (QQ().Length == 0)
						{
							urlIn = new FileInputSource(Path.Combine(CacheDirectory, cacheKey + ".url"));
							buffer.y();
							while ((read = urlIn.hO(chunk)) > 0)
							{
								buffer.V(chunk, 0, read);
							}
							eW(buffer.C());
						}
					}
					catch (Exception ex)
					{
						throw new EdiException(303, EdiException.G(ex));
					}
				}
				finally
				{
					try
					{
						if (headersIn != null)
						{
							headersIn.ZL();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (urlIn != null)
						{
							urlIn.ZL();
						}
					}
					catch (IOException)
					{
					}
				}
			}
			// The cache key is sent quoted in an Etag header, placed before the cached headers.
			headers = SmimeProcessor2.buildHeaderLineDefault("Etag", "\"" + cacheKey + "\"") + headers;
			Ef(headers);
			// eK is set to false for the call to i, and the earlier Qe value is restored afterward
			// even on failure.
			bool savedSetting = Qe();
			eK(false);
			try
			{
				i(QQ());
			}
			finally
			{
				eK(savedSetting);
			}
			NodeList responseHeaders = new NodeList();
			AttributeListHelper.G(responseHeaders, YQ());
			// The reply's Content-Length gives the resume offset; a missing or negative value
			// means 0.
			long offset = 0L;
			string contentLength = SmimeProcessor2.buildHeaderBlock(responseHeaders, "Content-Length");
			if (!(contentLength == null || contentLength.Equals("")))
			{
				offset = StringUtil.kB(contentLength);
			}
			if (offset < 0L)
			{
				offset = 0L;
			}
			ByteStream body = null;
			try
			{
				try
				{
					FileLocator bodyFile = new FileLocator(Path.Combine(CacheDirectory, cacheKey + ".body"));
					long total = bodyFile.N();
					// For a 1000-byte body and offset 400, the range is bytes 400-999/1000 and cZ
					// skips 400 bytes. An offset of 1000 or more is clamped to 999, and an empty
					// body gives bytes 0-0/0.
					long last = total - 1L;
					if (offset >= total)
					{
						offset = last;
					}
					if (total == 0L)
					{
						offset = 0L;
						last = 0L;
					}
					body = new FileInputSource(bodyFile);
					headers = SmimeProcessor2.buildHeaderLineDefault("Content-Range", string.Concat(new object[] { "bytes ", offset, "-", last, "/", total })) + headers;
					if (offset > 0L)
					{
						body.cZ(offset);
					}
					OutgoingHeaders = headers;
					if (IsLogOptionEnabled(RequestLogOption))
					{
						if (logHeadersToSeparateFile)
						{
							LogWriter.V(".headers", OutgoingHeaders);
						}
						body = new LoggingStream(body, LogWriter, ".req", logHeadersToSeparateFile ? null : OutgoingHeaders, true);
					}
					SendAndReceive(body);
				}
				catch (EdiException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new EdiException(303, EdiException.G(ex));
				}
			}
			finally
			{
				try
				{
					// Exceptions from ZL are ignored, including the one raised when body was never
					// assigned.
					body.ZL();
				}
				catch (Exception)
				{
				}
			}
			return cacheKey;
		}

		/// <summary>
		/// Sends the payload, reads the reply as the MDN and verifies it. Errors are caught and
		/// rethrown only after cleanup. That way ZL runs on the payload, u on any temp file, and
		/// InSitu failure files are written before the caller sees the exception. A non-null dxo
		/// replaces any caught error.
		/// </summary>
		private void SendAndReceive(ByteStream payload)
		{
			bool inSituFilesMoved = false;
			EdiException error;
			if (ActiveInSituTest != null)
			{
				RequestBuffer = new ByteBuffer2();
			}
			ResponseBuffer = new ByteBuffer2();
			error = null;
			try
			{
				try
				{
					// When Qo() is false, the body is buffered first, in memory or in a temp file.
					if (Qo())
					{
						k(payload);
					}
					else
					{
						payload = BufferStream(payload);
						k(payload);
					}
					Ef(OutgoingHeaders);
					X(QQ());
					// contentMic is filled from the digest unless it is already set, or this is a
					// non-CEM send staged in CacheDirectory, where RestartMdnVerification handles
					// it.
					if (!(CacheDirectory.Length != 0 && cemMode != 1 && cemMode != 2 || contentMic != null))
					{
						contentMic = Crypto.GetDigest();
					}
					if (IsLogOptionEnabled(StatusLogOption))
					{
						LogWriter.V(".log", "\r\nTransmission was successful.\r\n");
					}
					if (ActiveInSituTest != null)
					{
						inSituFilesMoved = true;
						MoveInSituFile("", ActiveInSituTest.g.J, false);
						if (ActiveInSituTest.g.m != null)
						{
							MoveInSituFile("", (InSituFile)ActiveInSituTest.g.m, false);
						}
					}
					// The reply headers from YQ and the body from YN form the MDN that
					// ProcessReceipt checks.
					ReceivedMdn = new MimeMessage(YQ(), YN(), false);
					ProcessReceipt(false);
					if (IsLogOptionEnabled(StatusLogOption))
					{
						if (!MdnTo.Equals("") && AsyncMdnUrl.Equals(""))
						{
							if (MdnOptions.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) != -1)
							{
								LogWriter.V(".log", "The MDN was signed and was successfully verified.");
							}
							else
							{
								LogWriter.V(".log", "The MDN was successfully verified.");
							}
						}
						else if (!AsyncMdnUrl.Equals(""))
						{
							LogWriter.V(".log", "Verification of receipt is pending an asynchronous MDN.");
						}
					}
				}
				catch (Exception ex)
				{
					error = new EdiException(ex);
				}
			}
			finally
			{
				k((ByteStream)null);
				if (payload != null)
				{
					try
					{
						payload.ZL();
						payload = null;
					}
					catch (IOException)
					{
					}
				}
				if (tempFile != null)
				{
					try
					{
						tempFile.u();
						tempFile = null;
					}
					catch (Exception)
					{
					}
				}
				if (dxo != null)
				{
					error = dxo;
				}
				if (error != null)
				{
					string message = error.D();
					DebugInfo = DebugInfo + "[AS2Sender] ERROR: " + message + "\r\n";
					if (IsLogOptionEnabled(StatusLogOption))
					{
						LogWriter.V(".log", "\r\n\r\nFAILURE: " + message);
					}
					if (IsLogOptionEnabled(ErrorLogOption))
					{
						LogWriter.V(".err", "FAILURE: " + message);
					}
					// If the send failed before the success path moved the InSitu files, the
					// upload, optional and result files are written with the error text.
					if (ActiveInSituTest != null && !inSituFilesMoved)
					{
						if (ActiveInSituTest.g.N != null)
						{
							for (int i = 0; i < ActiveInSituTest.g.N.Count; i++)
							{
								InSituFileItem item = (InSituFileItem)ActiveInSituTest.g.N[i];
								MoveInSituFile(message, (InSituFile)item, false);
							}
						}
						if (ActiveInSituTest.g.m != null)
						{
							MoveInSituFile(message, (InSituFile)ActiveInSituTest.g.m, false);
						}
						MoveInSituFile(message, ActiveInSituTest.iqb, false);
						DebugInfo = DebugInfo + "[AS2Sender, InSitu] Results of moving file: " + InSituInfo.Hk(ActiveInSituTest);
					}
				}
				if (error != null)
				{
					throw error;
				}
			}
		}

		/// <summary>
		/// Calls ZK on sink and returns its Q() bytes as an input stream; IOExceptions become 751.
		/// </summary>
		public ByteStream GetStreamData(MemoryOutputSink sink)
		{
			try
			{
				sink.ZK();
				return new MemoryInputSource(sink.Q());
			}
			catch (IOException ex)
			{
				throw new EdiException((Exception)ex, 751, "Error reading stream.");
			}
		}

		/// <summary>
		/// Decodes a gzip or deflate body into output and returns true. It returns false when data
		/// or encoding is empty, or when the encoding names neither format. For gzip the header is
		/// walked first, and position, which stays 0 for deflate, marks where data is passed to
		/// inflater.t.
		/// </summary>
		public static bool DecompressContent(byte[] data, string encoding, MemoryOutputSink output)
		{
			if (!(data != null && data.Length > 0 && !StringUtil.Gp(encoding)))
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
				bool validMagic;
				// Bytes 0 to 2 must be 31, 139 and 8, the gzip magic and deflate method; anything
				// else throws 102.
				if (header[position++] == 31 && header[position++] == 139)
				{
					validMagic = header[position++] == 8;
				}
				else
				{
					validMagic = false;
				}
				if (!validMagic)
				{
					throw new EdiException(102, "The GZIP header is invalid.");
				}
				int flags = header[position++];
				// A flags byte with any bit of 208 set also throws 102.
				if ((flags & 208) != 0)
				{
					throw new EdiException(102, "The GZIP header is invalid.");
				}
				// Skips the four modification-time bytes, the extra-flags byte and the OS byte, so
				// a header with no optional fields ends at offset 10.
				position += 4;
				position++;
				position++;
				// The extra field (flag 4) has a little-endian two-byte length followed by that
				// many bytes; for example, low 6 and high 1 skip 6 + 256 = 262 bytes.
				if ((flags & 4) != 0)
				{
					int value = header[position++];
					int low = (byte)(value & 255);
					value = header[position++];
					int high = (byte)(value & 255);
					int extraLength = low + (high << 8);
					for (int i = 0; i < extraLength; i++)
					{
						position++;
					}
				}
				bool more;
				// The file name (flag 8) and comment (flag 16) are zero-terminated. Each loop
				// stops after the zero byte or at the end of the data, so a name "a.txt" after a
				// 10-byte header puts the data at offset 16.
				if ((flags & 8) != 0)
				{
					do
					{
						more = position < header.Length && header[position++] != 0;
					} while (more);
				}
				if ((flags & 16) != 0)
				{
					do
					{
						more = position < header.Length && header[position++] != 0;
					} while (more);
				}
				// The header CRC (flag 2) is two bytes and is skipped without being checked.
				if ((flags & 2) != 0)
				{
					position++;
					position++;
				}
			}
			Inflater inflater = new Inflater();
			byte[] chunk = new byte[65536];
			inflater.t(data, position, data.Length - position);
			int read = 0;
			// Each pass writes the count returned by F into output, and the loop continues while
			// YIL() is above 0.
			do
			{
				read = inflater.F(chunk, 0, chunk.Length);
				output.MA(chunk, 0, read);
			} while (inflater.YIL() > 0);
			return true;
		}

		public void SetInSituRequest(InSituRequest request)
		{
			ActiveInSituTest = request;
		}

		public void SetInSituInfo(InSituSettings settings)
		{
			InSituInfo = settings;
		}

		/// <summary>
		/// Writes one InSitu result file whose name starts with InSituInfo.V() and the file's j,
		/// then adds suffixes. _send is added when sending to oneself. Then .uld marks upload
		/// items, .sts status files, and _P.sts or _N.sts success or failure. For example, j "T1",
		/// a non-item, no error and As2From equal to As2To "me" ends in T1_send_P.sts with the
		/// empty error text. Null content writes nothing.
		/// </summary>
		protected void MoveInSituFile(string errorText, InSituFile file, bool isStatus)
		{
			string target = InSituInfo.V();
			byte[] content;
			FileStream stream;
			// Files in ContentMode.Y mode are written only when there is an error to record.
			if (file.y == ContentMode.Y && errorText.Equals(""))
			{
				return;
			}
			target += file.j;
			if (As2From.Equals(As2To) && !As2From.Equals(""))
			{
				target += "_send";
			}
			if ((object)file is InSituFileItem)
			{
				target += ".uld";
			}
			else if (isStatus)
			{
				target += ".sts";
			}
			else
			{
				target += errorText.Equals("") ? "_P.sts" : "_N.sts";
			}
			if ((object)file is InSituFileItem && !isStatus)
			{
				// Upload content is chosen in order. ContentMode.x uses the captured request. With
				// more than one test payload, entry P - 1 of the payload list is read, because P
				// counts from 1. Otherwise the outgoing content or the file at the GetMediaType
				// path is used. A failed payload read leaves content null and skips the file.
				if (((InSituFileItem)(object)file).e == ContentMode.x)
				{
					content = RequestBuffer.X();
				}
				else if (ActiveInSituTest.M.Count > 1)
				{
					try
					{
						InSituFileItem item = (InSituFileItem)(object)file;
						int index = item.P - 1;
						string payloadName = (string)ActiveInSituTest.M[index];
						stream = new FileStream(Path.Combine(InSituPayloadDir, payloadName), FileMode.Open, FileAccess.Read);
						content = new byte[stream.Length];
						stream.Read(content, 0, (int)stream.Length);
						stream.Close();
					}
					catch (Exception)
					{
						content = null;
					}
				}
				else if (OutgoingData.GetContent() != null && OutgoingData.GetContent().Length > 0)
				{
					content = OutgoingData.GetContent();
				}
				else if (OutgoingData.GetMediaType() != null)
				{
					stream = new FileStream(OutgoingData.GetMediaType(), FileMode.Open, FileAccess.Read);
					content = new byte[stream.Length];
					stream.Read(content, 0, (int)stream.Length);
					stream.Close();
				}
				else
				{
					content = null;
				}
			}
			else if ((object)file is InSituFileItem && isStatus && !processingAsyncReceipt)
			{
				// Synchronous status items hold the captured reply in ContentMode.x mode, or the
				// disposition text otherwise.
				if (((InSituFileItem)(object)file).e == ContentMode.x)
				{
					content = ResponseBuffer.X();
				}
				else
				{
					content = StringUtil.kI(ReceivedMdn.GetDispositionData());
				}
			}
			else if ((object)file is InSituFileItem && isStatus && processingAsyncReceipt)
			{
				// Asynchronous status items hold the MDN body, preceded by its headers in
				// ContentMode.x mode.
				ByteBuffer2 buffer = new ByteBuffer2();
				if (((InSituFileItem)(object)file).e == ContentMode.x)
				{
					buffer.m(StringUtil.kI(ReceivedMdn.GetHeaders() + "\r\n"));
				}
				buffer.m(ReceivedMdn.GetBody());
				content = buffer.X();
			}
			else
			{
				// Non-item files hold the error text, which is empty on success.
				content = StringUtil.kI(errorText);
			}
			if (content != null)
			{
				stream = new FileStream(target, FileMode.Create, FileAccess.Write, FileShare.None);
				stream.Write(content, 0, content.Length);
				stream.Close();
			}
		}

		/// <summary>
		/// These are static fields rather than constants, so an assignment affects every sender
		/// instance in the process.
		/// </summary>
		protected internal static string DefaultLogOptions = "all";

		protected internal static string StatusLogOption = "status";

		protected internal static string ErrorLogOption = "errors";

		protected internal static string RequestLogOption = "request";

		protected internal static string PayloadLogOption = "payload";

		protected internal static string MdnLogOption = "mdn";

		protected internal static string EtagLogOption = "etag";
	}
}
