using System;

namespace DataProvider
{
	/// <summary>
	/// This class MIME encodes the RNIF Transaction and optionally digitally signs
	/// and/or encrypts it.
	/// </summary>
	internal sealed class PgpMessageBuilder : ComponentBase {
		/// <summary>The Preamble placed in the payload.</summary>
		private PreambleDocument preamble = null;
		/// <summary>The delivery header placed in the payload.</summary>
		private DeliveryHeaderDocument deliveryHeader = null;
		/// <summary>The service header placed in the payload.</summary>
		private ServiceHeaderBuilder serviceHeader = null;
		/// <summary>The S/MIME processor used for signing and encryption.</summary>
		private SmimeProcessor2 smimeProcessor = null;
		/// <summary>The MIME document holding the outbound payload.</summary>
		private MimeDocument mimeDocument = null;
		/// <summary>The RNIF compliant MIME message.</summary>
		private PartFactory partFactory = null;
		/// <summary>The binary output.</summary>
		private byte[] binaryOutput = ByteConstants.DefaultKey;
		/// <summary>The type of encryption to apply.</summary>
		private int encryptionType = 2;
		/// <summary>The signature name.</summary>
		private string signatureName = "";
		/// <summary>The directory where output files are stored.</summary>
		private string outputDirectory = "";
		/// <summary>Whether to include a timestamp.</summary>
		private bool includeTimestamp = false;
		/// <summary>Whether to prepend the message with CRLF.</summary>
		private bool prependCrlf = false;
		/// <summary>The RNIF version to use.</summary>
		private int rnifVersion = 1;
		/// <summary>The encrypted payload for RNIF version 0.</summary>
		private byte[] encryptedBytes = ByteConstants.DefaultKey;
		/// <summary>Whether the payload is formatted.</summary>
		private bool isFormatted = true;
		/// <summary>Whether the payload should be signed.</summary>
		private bool useSignature = false;
		/// <summary>Whether the payload should be encrypted.</summary>
		private bool useEncryption = false;
		/// <summary>The status message.</summary>
		private string statusMessage = "";

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		public PgpMessageBuilder(object owner) : base(owner) {
			this.serviceHeader = new ServiceHeaderBuilder(owner);
			this.deliveryHeader = new DeliveryHeaderDocument(owner);
			this.preamble = new PreambleDocument(owner);
			this.smimeProcessor = new SmimeProcessor2(null, owner);
			// Outbound messages are buffered and signed with sha-256 unless told otherwise.
			this.smimeProcessor.SetBufferedMode(true);
			this.smimeProcessor.SetHashAlgorithm("sha-256");
			this.mimeDocument = new MimeDocument(null, owner);
			this.mimeDocument.SetDontFoldHeaders(true);
			this.partFactory = new PartFactory(owner);
			this.partFactory.SetDontFoldHeaders(true);

			// Reset errors are swallowed, so construction never fails because of them.
			try {
				this.Reset();
			} catch (Exception) {
			}
		} //PgpMessageBuilder

		/// <summary>
		/// The list of headers to include in the MIME-Message.
		/// </summary>
		public ItemList GetMimeHeaders() {
			ItemList value = this.serviceHeader.GetAttachments();
			return value;
		} //GetMimeHeaders

		/// <summary>Whether to include a timestamp.</summary>
		public bool GetIncludeTimestamp() {
			bool value = includeTimestamp;
			return value;
		} //GetIncludeTimestamp

		/// <summary>Whether to include a timestamp.</summary>
		public void SetIncludeTimestamp(bool value) {
			includeTimestamp = value;
		} //SetIncludeTimestamp

		/// <summary>Whether the Preamble writes its XML declaration.</summary>
		public bool GetPreambleDeclaration() {
			bool value = preamble.GetIgnoreBadAttributePrefixes();
			return value;
		} //GetPreambleDeclaration

		/// <summary>Whether the documents write their XML declarations.</summary>
		public void SetDeclarationMode(bool value) {
			preamble.SetWriteDeclaration(value);
			this.serviceHeader.SetIncludeXmlDeclaration(value);
			deliveryHeader.SetIncludeHeader(value);
		} //SetDeclarationMode

		/// <summary>Returns the RNIF version to use.</summary>
		private int GetRnifVersion() {
			this.ValidateRnifVersion();
			int value = rnifVersion;
			return value;
		} //GetRnifVersion

		/// <summary>Whether the payload should be signed.</summary>
		public bool GetUseSignature() {
			bool value = useSignature;
			return value;
		} //GetUseSignature

		/// <summary>Whether the payload should be signed.</summary>
		public void SetUseSignature(bool value) {
			useSignature = value;
		} //SetUseSignature

		/// <summary>Whether the payload should be encrypted.</summary>
		public bool GetUseEncryption() {
			bool value = this.useEncryption;
			return value;
		} //GetUseEncryption

		/// <summary>Whether the payload should be encrypted.</summary>
		public void SetUseEncryption(bool value) {
			this.useEncryption = value;
		} //SetUseEncryption

		/// <summary>The hash algorithm to use when signing.</summary>
		public string GetHashAlgorithm() {
			string value = smimeProcessor.GetHashAlgorithm();
			return value;
		} //GetHashAlgorithm

		/// <summary>Whether Base64 encoding is applied.</summary>
		public bool GetSignatureHeaderEnabled() {
			bool value = smimeProcessor.GetApplyBase64();
			return value;
		} //GetSignatureHeaderEnabled

		/// <summary>Whether Base64 encoding is applied.</summary>
		public void SetAsciiArmor(bool value) {
			smimeProcessor.SetApplyBase64(value);
		} //SetAsciiArmor

		/// <summary>The binary output.</summary>
		public byte[] GetBinaryOutput() {
			// Never returns null.
			byte[] value = binaryOutput != null ? binaryOutput : ByteConstants.DefaultKey;
			return value;
		} //GetBinaryOutput

		public string GetContentTransferEncoding() {
			string value = this.serviceHeader.GetTokenText();
			return value;
		} //GetContentTransferEncoding

		public string GetContentDescription() {
			string value = this.serviceHeader.GetResolveXPathOnSet();
			return value;
		} //GetContentDescription

		public string GetFileDescription() {
			string value = this.serviceHeader.GetTextMode();
			return value;
		} //GetFileDescription

		public string GetSignedHeader() {
			string value = this.serviceHeader.GetDisableEntityEvent();
			return value;
		} //GetSignedHeader

		public string GetEncryptedHeader() {
			string value = this.serviceHeader.GetIgnoreBadAttributePrefixes();
			return value;
		} //GetEncryptedHeader

		public string GetDispositionHeader() {
			string value = this.serviceHeader.GetPerformTime();
			return value;
		} //GetDispositionHeader

		public string GetBodyEncoding() {
			string value = this.serviceHeader.GetNameText();
			return value;
		} //GetBodyEncoding

		public string GetBodyCharset() {
			string value = this.serviceHeader.GetValueText();
			return value;
		} //GetBodyCharset

		/// <summary>The signature name.</summary>
		public void SetSignatureName(string value) {
			signatureName = value;
		} //SetSignatureName

		/// <summary>The encryption type to apply to the payload.</summary>
		public void SetEncryptionType(int value) {
			// Only 0, 1 and 2 are accepted. Anything else throws 3004 and keeps the previous
			// value.
			bool valid = value >= 0 && value < 3;
			if (!valid) {
				throw new ArchiveException(3004, "Invalid encryption type value.");
			}
			encryptionType = value;
		} //SetEncryptionType

		/// <summary>The cipher algorithm to use.</summary>
		public void SetSigningCertificateName(string value) {
			smimeProcessor.SetCipherAlgorithm(value);
		} //SetSigningCertificateName

		/// <summary>Sets the encryption certificate.</summary>
		public void SetSignerCertificate(CertStoreSettings certificate) {
			// The list is cleared first, so it holds at most one certificate. Passing null empties
			// it.
			smimeProcessor.GetEncryptionCertificates().Clear();
			bool isNull = certificate == null;
			if (!isNull) {
				smimeProcessor.GetEncryptionCertificates().Add(certificate);
			}
		} //SetSignerCertificate

		/// <summary>Sets the certificate to employ in signing.</summary>
		public void SetSigningKey(CertStoreSettings certificate) {
			// Null is allowed and clears the signing certificate. A certificate without a private
			// key throws 10223.
			bool valid = certificate == null || certificate.XE();
			if (!valid) {
				throw new ArchiveException(10223, "Certificate must have a private key.");
			}
			smimeProcessor.SetSigningCertificate(certificate);
		} //SetSigningKey

		/// <summary>Sets the certificate of the other party.</summary>
		public void SetRecipientCertificate(CertStoreSettings certificate) {
			smimeProcessor.SetSignerCertificate(certificate);
		} //SetRecipientCertificate

		/// <summary>The signature hash algorithm.</summary>
		public void SetHashAlgorithmName(string value) {
			smimeProcessor.SetHashAlgorithm(value);
		} //SetHashAlgorithmName

		public void SetPreambleLocation(string value) {
			bool isEmpty = StringHelper.yC(value);
			if (!isEmpty) {
				preamble.StartProcessing(value, true);
			}
		} //SetPreambleLocation

		/// <summary>The Preamble GlobalAdministeringAuthorityCode value.</summary>
		public void SetPreambleAuthorityCode(string value) {
			preamble.SetAuthorityCode(value);
		} //SetPreambleAuthorityCode

		/// <summary>The Preamble VersionIdentifier value.</summary>
		public void SetPreambleVersionIdentifier(string value) {
			preamble.SetVersionIdentifier(value);
		} //SetPreambleVersionIdentifier

		public void SetEnvelopeLocation(string value) {
			bool isEmpty = StringHelper.yC(value);
			if (!isEmpty) {
				deliveryHeader.StartProcessing(value, true);
			}
		} //SetEnvelopeLocation

		/// <summary>The outbound payload.</summary>
		public byte[] GetEncryptedBytes() {
			byte[] value;
			// Version 0 returns the separately held encrypted bytes, and version 1 returns the
			// MIME document content. An invalid version throws 3004.
			bool notFirstVersion = !(GetRnifVersion() == 0);
			if (!notFirstVersion) {
				value = encryptedBytes;
			} else {
				value = mimeDocument.GetContentBytes();
			}
			return value;
		} //GetEncryptedBytes

		/// <summary>The outbound payload as text.</summary>
		public string GetEncryptedText() {
			string value;
			// Text is produced only for version 1; version 0 gives an empty string.
			bool notSecondVersion = !(GetRnifVersion() == 1);
			if (!notSecondVersion) {
				value = mimeDocument.GetRootName();
			} else {
				value = "";
			}
			return value;
		} //GetEncryptedText

		public void SetEnvelopeTimeStamp(string value) {
			deliveryHeader.SetTimestamp(value);
			// One timestamp feeds both the delivery header and the Preamble DateTimeStamp.
			preamble.SetTimeStamp(value);
		} //SetEnvelopeTimeStamp

		public void SetEnvelopeDescription(string value) {
			deliveryHeader.AddNamespace(value);
			this.serviceHeader.SetToPartnerId(value);
		} //SetEnvelopeDescription

		public void SetMimeVersion(string value) {
			this.serviceHeader.SetToPartnerClassification(value);
		} //SetMimeVersion

		public void SetContentTypeHeader(string value) {
			this.serviceHeader.SetTransactionCode(value);
		} //SetContentTypeHeader

		public void SetContentSubtype(string value) {
			this.serviceHeader.SetTransactionInstanceId(value);
		} //SetContentSubtype

		public void SetEnvelopeSubject(string value) {
			deliveryHeader.SetReceiverLocation(value);
		} //SetEnvelopeSubject

		public void SetEnvelopeSender(string value) {
			deliveryHeader.SetSenderGlobal(value);
			this.serviceHeader.SetFromPartnerId(value);
		} //SetEnvelopeSender

		public void SetMimeBoundary(string value) {
			this.serviceHeader.SetFromPartnerClassification(value);
		} //SetMimeBoundary

		public void SetEnvelopeRecipient(string value) {
			deliveryHeader.SetSenderLocation(value);
		} //SetEnvelopeRecipient

		public void SetEnvelopeCharset(string value) {
			deliveryHeader.SetTrackingId(value);
			this.serviceHeader.SetActionInstanceId(value);
		} //SetEnvelopeCharset

		public void SetEnvelopeQuoted(bool value) {
			deliveryHeader.SetTreatEntityAsText(value);
		} //SetEnvelopeQuoted

		public void SetMimeHeaderValue(string value) {
			bool isEmpty = StringHelper.yC(value);
			if (!isEmpty) {
				this.serviceHeader.StartProcessing(value, true);
			}
		} //SetMimeHeaderValue

		public void SetMimeAsciiOnly(bool value) {
			this.serviceHeader.SetHasAction(value);
		} //SetMimeAsciiOnly

		public void SetMimeMessageId(string value) {
			this.serviceHeader.SetRequestActionCode(value);
		} //SetMimeMessageId

		public void SetMimeCharset(string value) {
			this.serviceHeader.SetRequestMessageStandard(value);
		} //SetMimeCharset

		public void SetMimeEncoding(string value) {
			this.serviceHeader.SetRequestVersion(value);
		} //SetMimeEncoding

		public void SetMimeDisposition(string value) {
			this.serviceHeader.SetBusinessActivityId(value);
		} //SetMimeDisposition

		public void SetMimeSigned(bool value) {
			this.serviceHeader.SetHasSignal(value);
		} //SetMimeSigned

		public void SetMimeLanguage(string value) {
			this.serviceHeader.SetSignalCode(value);
		} //SetMimeLanguage

		public void SetMimeFormat(string value) {
			this.serviceHeader.SetSignalVersion(value);
		} //SetMimeFormat

		public void SetRnifDocumentType(string value) {
			this.serviceHeader.SetFromRole(value);
		} //SetRnifDocumentType

		public void SetRnifSenderRole(string value) {
			this.serviceHeader.SetFromService(value);
		} //SetRnifSenderRole

		public void SetRnifAcknowledge(bool value) {
			this.serviceHeader.SetResponse(value);
		} //SetRnifAcknowledge

		public void SetRnifReceiverRole(string value) {
			this.serviceHeader.SetActionCode(value);
		} //SetRnifReceiverRole

		public void SetRnifProcessType(string value) {
			this.serviceHeader.SetMessageStandard(value);
		} //SetRnifProcessType

		public void SetRnifPartnerId(string value) {
			this.serviceHeader.SetActionVersion(value);
		} //SetRnifPartnerId

		public void SetRnifMessageId(string value) {
			this.serviceHeader.SetTrackingId(value);
		} //SetRnifMessageId

		public void SetRnifTimeout(string value) {
			this.serviceHeader.SetToRole(value);
		} //SetRnifTimeout

		public void SetRnifRetryCount(string value) {
			this.serviceHeader.SetToService(value);
		} //SetRnifRetryCount

		/// <summary>The global usage code.</summary>
		public void SetRnifUsageCode(int value) {
			this.serviceHeader.SetUsageCode(value);
			// The usage code is kept in step between the service header and the Preamble.
			preamble.SetUsageCode(value);
		} //SetRnifUsageCode

		public void SetBodyPartName(string value) {
			this.serviceHeader.SetPipPayloadBindingId(value);
		} //SetBodyPartName

		public void SetBodyPartType(string value) {
			this.serviceHeader.SetPipCode(value);
		} //SetBodyPartType

		public void SetBodyPartId(string value) {
			this.serviceHeader.SetPipInstanceId(value);
		} //SetBodyPartId

		public void SetBodyPartLocation(string value) {
			this.serviceHeader.SetPipVersion(value);
		} //SetBodyPartLocation

		public void SetBodyPartDescription(string value) {
			this.serviceHeader.SetGlobalProcessCode(value);
		} //SetBodyPartDescription

		public void SetBodyPartAttachment(bool value) {
			this.serviceHeader.SetKnownPartner(value);
		} //SetBodyPartAttachment

		public void SetBodyPartFormat(string value) {
			this.serviceHeader.SetInitiatingPartnerId(value);
		} //SetBodyPartFormat

		public void SetBodyPartEncoding(string value) {
			this.serviceHeader.SetLocationId(value);
		} //SetBodyPartEncoding

		public void SetBodyPartCharset(string value) {
			this.serviceHeader.SetUniformResourceLocator(value);
		} //SetBodyPartCharset

		public void SetBodyPartSubject(string value) {
			this.serviceHeader.SetAcknowledgeAcceptanceTime(value);
		} //SetBodyPartSubject

		public void SetBodyPartSender(string value) {
			this.serviceHeader.SetAcknowledgeReceiptTime(value);
		} //SetBodyPartSender

		public void SetBodyPartRecipient(string value) {
			this.serviceHeader.SetPerformTime(value);
		} //SetBodyPartRecipient

		public string GetBoundary() {
			string value = this.serviceHeader.GetFreeFormText();
			return value;
		} //GetBoundary

		/// <summary>The free form text value.</summary>
		public void SetEnvelopeName(string value) {
			this.deliveryHeader.SetFreeFormText(value);
			this.serviceHeader.SetFreeFormText(value);
		} //SetEnvelopeName

		/// <summary>Whether the payload is formatted.</summary>
		public bool GetIsFormatted() {
			bool value = isFormatted;
			return value;
		} //GetIsFormatted

		/// <summary>Whether the payload is formatted.</summary>
		public void SetIsFormatted(bool value) {
			isFormatted = value;
		} //SetIsFormatted

		/// <summary>The status message.</summary>
		public string GetStatusMessage() {
			string value = statusMessage;
			return value;
		} //GetStatusMessage

		/// <summary>Validates the RNIF version being used.</summary>
		private void ValidateRnifVersion() {
			bool valid = rnifVersion >= 0 && rnifVersion < 2;
			if (!valid) {
				throw new ArchiveException(3004, "Invalid RNIF version value.");
			}
		} //ValidateRnifVersion

		/// <summary>Reads or sets the PrependMessageWithCRLF setting; other
		/// settings are handled by the base class.</summary>
		protected internal override string BuildHeaderPrefix(ConfigEntry entry) {
			string result;
			if (entry.KeyIs("PrependMessageWithCRLF")) {
				if (entry.IsBareKey()) {
					// A bare key reads the current value as "True" or "False". An assignment
					// stores it and returns an empty string.
					result = String.Concat(prependCrlf);
					return result;
				} else {
					prependCrlf = entry.GetBoolean();
				}
			} else {
				result = base.BuildHeaderPrefix(entry);
				return result;
			}

			result = "";
			return result;
		} //BuildHeaderPrefix

		/// <summary>The directory where output files are stored; a backslash is
		/// appended when the value does not end with a slash.</summary>
		public void SetOutputDirectory(string value) {
			// A value ending in either slash is kept as is. Otherwise a backslash is appended:
			// "out" becomes "out\", and null becomes "\".
			bool noSlash = value == null || !value.EndsWith("/", StringComparison.Ordinal) && !value.EndsWith("\\", StringComparison.Ordinal);
			if (!noSlash) {
				outputDirectory = value;
			} else {
				outputDirectory = value + "\\";
			}
		} //SetOutputDirectory

		/// <summary>The directory where output files are stored.</summary>
		public string GetOutputDirectory() {
			string value = outputDirectory;
			return value;
		} //GetOutputDirectory

		/// <summary>Reinitializes the class fields to their default values.</summary>
		public void Reset() {
			// Reset sets encryption type 0, while a new field starts at 2.
			this.SetEncryptionType(0);
			this.mimeDocument.ClearParts();
			this.partFactory.ClearParts();
			this.smimeProcessor.Reset();
			// Null passes the private key check, so this clears the signing certificate without
			// throwing.
			this.SetSigningKey(null);
			this.SetRecipientCertificate(null);
			this.SetSignerCertificate(null);
			this.preamble.ResetState();
			this.deliveryHeader.ResetState();
			this.serviceHeader.ResetState();
			this.serviceHeader.GetAttachments().Clear();
			this.statusMessage = "";
		} //Reset
	} //PgpMessageBuilder

	/// <summary>
	/// Controls the payload of an RNIF transaction.
	/// </summary>
	internal sealed class PartFactory : MimeDocument {
		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		public PartFactory(object owner) : base(null, owner) {
		}

		/// <summary>
		/// Creates the next part as an attachment part.
		/// </summary>
		protected internal override MimePart CreateNextPart() {
			// Every part parsed into this document becomes an AttachmentPart.
			MimePart part = new AttachmentPart(false, this);
			return part;
		} //CreateNextPart
	} //PartFactory
}
