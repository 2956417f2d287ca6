/*
 * Builds and parses business messages in two framings chosen by rnifVersion. Value 0 packs
 * preamble, service header and service content as a MIME body inside a binary frame of length
 * words with an optional signature. Value 1 assembles nested multipart/related MIME with optional
 * PKCS #7 encryption and signing through the cms envelope. Setters feed three header documents and
 * cms, several writing one value into two documents so either framing finds it. To send, set
 * fields, call BuildMessage, then read GetRawPayload and, for value 1, GetOutgoingMimeHeader; to
 * receive, load those two, then call ParseResponse before ParseMessage.
 */
using System;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Holds one message's state for both directions. During parsing, outgoingMime is reused to
	/// hold the received HTTP body, and currentMime points at whichever MIME level holds the
	/// service parts.
	/// </summary>
	internal sealed class RnifMessage : ClientConfig {
		private PreambleDocument preamble = null;
		private DeliveryHeader deliveryHeader = null;
		private ServiceHeader serviceHeader = null;
		private CmsEnvelope cms = null;
		private MimeMessage outgoingMime = null;
		private IncomingMimeMessage incomingMime = null;
		/// <summary>
		/// Set by ParseVersion2Message to incomingMime or, after decryption, to a new message built
		/// from the decrypted bytes; part indexes in that method refer to it.
		/// </summary>
		private IncomingMimeMessage currentMime = null;
		/// <summary>
		/// Filled from cms.dlT() after a signing or signature step, and set to ByteConstants.d when
		/// a version 0 frame has no signature; GetMessageBytes maps null to ByteConstants.d.
		/// </summary>
		private byte[] messageBytes = ByteConstants.d;
		/// <summary>
		/// Only 0 to 2 pass SetEncryptionType. In BuildVersion2Message 0 keeps every part in one
		/// container, 1 encrypts the content and attachments, and 2 also encrypts the service
		/// header. ResetState sets it to 0 during construction.
		/// </summary>
		private int encryptionType = 2;
		private string serviceName = "";
		private string tempFolder = "";
		private string workFolder = "";
		private bool wrapContentIds = false;
		private bool prependCrlf = false;
		/// <summary>
		/// Only 0 and 1 pass ValidateVersion; 0 selects the binary-framed build and parse, 1 the
		/// MIME one.
		/// </summary>
		private int rnifVersion = 1;
		/// <summary>
		/// Holds the framed bytes for version 0 only; for version 1 GetRawPayload and SetRawPayload
		/// use outgoingMime instead.
		/// </summary>
		private byte[] rawPayload = ByteConstants.d;
		/// <summary>
		/// When false, ParseVersion2Response refuses a multipart/signed inner part unless the outer
		/// header also names multipart/signed.
		/// </summary>
		private bool acceptUnsigned = true;
		private bool encryptionRequired = false;
		private bool signatureRequired = false;
		/// <summary>
		/// Text of the first application/XML service part ParseVersion2Message reads; cleared by
		/// ResetState and at the start of each parse, then written into the service header.
		/// </summary>
		private string payloadId = "";

		/// <summary>
		/// All five collaborators get the same owner. ResetState runs last, so the certificate
		/// setters it calls act on a fully built cms.
		/// </summary>
		public RnifMessage(object owner) : base(owner) {
			this.serviceHeader = new ServiceHeader(owner);
			this.deliveryHeader = new DeliveryHeader(owner);
			this.preamble = new PreambleDocument(owner);
			this.cms = new CmsEnvelope((Tax)null, owner);
			this.cms.PB(true);
			this.cms.Ps("sha-256");
			this.outgoingMime = new MimeMessage((Tax)null, owner);
			this.outgoingMime.q(true);
			this.incomingMime = new IncomingMimeMessage(owner);
			this.incomingMime.q(true);
		
			try {
				this.ResetState();
			} catch (Exception) {
			}

		}

		public ObjectList GetServiceParts() {
			ObjectList result = this.serviceHeader.YA();
			return result;
		}

		public string GetServiceName() {
			string result = this.serviceName;
			return result;
		}

		public int GetEncryptionType() {
			int result = this.encryptionType;
			return result;
		}

		public bool GetWrapContentIds() {
			bool result = this.wrapContentIds;
			return result;
		}

		public void SetWrapContentIds(bool value) {
			this.wrapContentIds = value;
		}

		public bool IsPreambleSet() {
			bool result = this.preamble.GetWriteDeclaration();
			return result;
		}

		/// <summary>
		/// The same flag reaches all three header documents, keeping them consistent whichever
		/// framing is built.
		/// </summary>
		public void SetUseHttpHeaders(bool value) {
			this.preamble.SetWriteDeclaration(value);
			this.serviceHeader.Z(value);
			this.deliveryHeader.SetIncludeXmlHeader(value);
		}

		/// <summary>
		/// Validates on every read, so a stored out-of-range value makes each version-dependent
		/// getter, setter and build or parse call throw ProtocolException 3004.
		/// </summary>
		private int GetRnifVersion() {
			this.ValidateVersion();
			int result = this.rnifVersion;
			return result;
		}

		/// <summary>
		/// The version reaches the three documents only after ValidateVersion accepts it; a
		/// rejected value stays in rnifVersion, so later reads through GetRnifVersion keep throwing
		/// until 0 or 1 is set.
		/// </summary>
		public void SetRnifVersion(int value) {
			this.rnifVersion = value;
			this.ValidateVersion();
			this.preamble.SetVersion(value);
			this.serviceHeader.SetVersion(value);
			this.deliveryHeader.SetVersion(value);
		}

		public bool IsEncryptionRequired() {
			bool result = this.encryptionRequired;
			return result;
		}

		public void SetEncryptionRequired(bool value) {
			this.encryptionRequired = value;
		}

		public bool IsSignatureRequired() {
			bool result = this.signatureRequired;
			return result;
		}

		public void SetSignatureRequired(bool value) {
			this.signatureRequired = value;
		}

		public string GetDigestAlgorithm() {
			string result = this.cms.dTJ();
			return result;
		}

		/// <summary>
		/// Returns null when the certificate list is empty, else its first entry; SetCertificate
		/// leaves that list with at most one entry.
		/// </summary>
		public KeyMaterial GetFirstCertificate() {
			KeyMaterial result;
			if (this.cms.dlh().Count == 0) {
				result = null;
			} else {
				result = (KeyMaterial)this.cms.dlh()[0];
			}

			return result;
		}

		public KeyMaterial GetSigningCertificate() {
			KeyMaterial result = this.cms.dTN();
			return result;
		}

		public KeyMaterial GetEncryptingCertificate() {
			KeyMaterial result = this.cms.dTQ();
			return result;
		}

		public string GetSignerName() {
			string result = this.cms.dlR();
			return result;
		}

		public bool IsSigned() {
			bool result = this.cms.dll();
			return result;
		}

		public void SetIncludeCertificates(bool value) {
			this.cms.Pr(value);
		}

		public byte[] GetMessageBytes() {
			byte[] result = this.messageBytes != null ? this.messageBytes : ByteConstants.d;
			return result;
		}

		public string GetPreambleId() {
			string result = this.preamble.GetContent();
			return result;
		}

		public string GetPreambleLocation() {
			string result = this.preamble.GetAuthorityCode();
			return result;
		}

		public string GetPreambleType() {
			string result = this.preamble.GetVersion2();
			return result;
		}

		public string GetDeliveryId() {
			string result = this.deliveryHeader.GetContent();
			return result;
		}

		/// <summary>
		/// Each version reads a different document: the delivery header for 1 and the preamble for
		/// 0. GetDeliveryTarget, GetDeliveryReference and GetDeliveryDescription split the same way
		/// between delivery header and service header.
		/// </summary>
		public string GetDeliveryValue() {
			string result;
			if (this.GetRnifVersion() == 1) {
				result = this.deliveryHeader.GetBytes();
			} else if (this.GetRnifVersion() == 0) {
				result = this.preamble.GetTimeStamp();
			} else {
				result = "";
			}

			return result;
		}

		public string GetDeliveryTarget() {
			string result;
			if (this.GetRnifVersion() == 1) {
				result = this.deliveryHeader.GetReceiverBusinessId();
			} else if (this.GetRnifVersion() == 0) {
				result = this.serviceHeader.YP();
			} else {
				result = "";
			}

			return result;
		}

		public string GetServiceIdentifier() {
			string result = this.serviceHeader.YG();
			return result;
		}

		public string GetServiceType() {
			string result = this.serviceHeader.YO();
			return result;
		}

		public string GetServiceAction() {
			string result = this.serviceHeader.YK();
			return result;
		}

		public string GetServiceVersion() {
			string result = this.serviceHeader.YX();
			return result;
		}

		public string GetServiceSender() {
			string result = this.serviceHeader.YH();
			return result;
		}

		public string GetServiceReceiver() {
			string result = this.serviceHeader.YM();
			return result;
		}

		public string GetDeliveryContentId() {
			string result = this.deliveryHeader.GetReceiverLocation();
			return result;
		}

		public string GetDeliveryReference() {
			string result;
			if (this.GetRnifVersion() == 1) {
				result = this.deliveryHeader.GetSenderBusinessId();
			} else if (this.GetRnifVersion() == 0) {
				result = this.serviceHeader.Yn();
			} else {
				result = "";
			}

			return result;
		}

		public string GetServiceMessageId() {
			string result = this.serviceHeader.Ys();
			return result;
		}

		public string GetDeliveryTimestamp() {
			string result = this.deliveryHeader.GetSenderLocation();
			return result;
		}

		public string GetDeliveryDescription() {
			string result;
			if (this.GetRnifVersion() == 1) {
				result = this.deliveryHeader.GetTrackingId();
			} else if (this.GetRnifVersion() == 0) {
				result = this.serviceHeader.P();
			} else {
				result = "";
			}

			return result;
		}

		public bool IsDeliveryFlagSet() {
			bool result = this.deliveryHeader.IsAffirmationIndicated();
			return result;
		}

		public string GetServiceHeaderText() {
			string result = this.serviceHeader.GetContent();
			return result;
		}

		public bool IsServiceFlagSet() {
			bool result = this.serviceHeader.TG();
			return result;
		}

		public string GetServiceCorrelation() {
			string result = this.serviceHeader.TO();
			return result;
		}

		public string GetServiceNotice() {
			string result = this.serviceHeader.TK();
			return result;
		}

		public string GetServiceReason() {
			string result = this.serviceHeader.TX();
			return result;
		}

		public string GetServiceStatus() {
			string result = this.serviceHeader.G();
			return result;
		}

		public bool IsServiceAcknowledged() {
			bool result = this.serviceHeader.TH();
			return result;
		}

		public string GetServiceSignature() {
			string result = this.serviceHeader.TM();
			return result;
		}

		public string GetServiceEncoding() {
			string result = this.serviceHeader.TZ();
			return result;
		}

		public string GetServiceLanguage() {
			string result = this.serviceHeader.K();
			return result;
		}

		public string GetServiceTransport() {
			string result = this.serviceHeader.X();
			return result;
		}

		public bool IsServiceDuplicate() {
			bool result = this.serviceHeader.H();
			return result;
		}

		public string GetServiceFormat() {
			string result = this.serviceHeader.M();
			return result;
		}

		public string GetServiceRoute() {
			string result = this.serviceHeader.Z();
			return result;
		}

		public string GetServiceTrace() {
			string result = this.serviceHeader.TA();
			return result;
		}

		public string GetServiceContentType() {
			string result = this.serviceHeader.Tn();
			return result;
		}

		public string GetServiceContentId() {
			string result = this.serviceHeader.Ts();
			return result;
		}

		public string GetServiceTimestamp() {
			string result = this.serviceHeader.TP();
			return result;
		}

		/// <summary>
		/// For version 0 the number comes from the preamble, which SetServiceSequence writes along
		/// with the service header.
		/// </summary>
		public int GetServiceSequence() {
			int result;
			if (this.GetRnifVersion() == 1) {
				result = this.serviceHeader.JA();
			} else if (this.GetRnifVersion() == 0) {
				result = this.preamble.GetVersion();
			} else {
				result = -1;
			}

			return result;
		}

		public string GetServiceAttachment() {
			string result = this.serviceHeader.Jn();
			return result;
		}

		public string GetServiceAttachmentId() {
			string result = this.serviceHeader.Js();
			return result;
		}

		public string GetServiceLabel() {
			string result = this.serviceHeader.JP();
			return result;
		}

		public string GetServiceLocale() {
			string result = this.serviceHeader.JG();
			return result;
		}

		public string GetServiceCategory() {
			string result = this.serviceHeader.JO();
			return result;
		}

		public ObjectList GetServicePartCollection() {
			ObjectList result = this.serviceHeader.JK();
			return result;
		}

		public bool IsServiceSecure() {
			bool result = this.serviceHeader.JX();
			return result;
		}

		public string GetServiceCharset() {
			string result = this.serviceHeader.JH();
			return result;
		}

		public string GetServiceVersionTag() {
			string result = this.serviceHeader.JM();
			return result;
		}

		public string GetServiceDigest() {
			string result = this.serviceHeader.JZ();
			return result;
		}

		public void SetServiceName(string value) {
			this.serviceName = value;
		}

		/// <summary>
		/// Accepts 0, 1 or 2; anything else throws ProtocolException 3004 and keeps the current
		/// value.
		/// </summary>
		public void SetEncryptionType(int value) {
			if (value < 0 || value >= 3) {
				throw new ProtocolException(3004, "Invalid encryption type value.");
			} else {
				this.encryptionType = value;
			}
		}

		public void SetDigestAlgorithm(string value) {
			this.cms.K(value);
		}

		/// <summary>
		/// Replaces rather than appends: the list is cleared first, so null leaves it empty and a
		/// non-null value becomes the only entry GetFirstCertificate returns.
		/// </summary>
		public void SetCertificate(KeyMaterial value) {
			this.cms.dlh().Clear();
			if (value != null) {
				this.cms.dlh().Add(value);
			}

		}

		/// <summary>
		/// Null passes through and clears the value in cms; a non-null certificate for which dWS()
		/// is false is refused with 10223 before cms sees it. Both build methods sign only when
		/// GetSigningCertificate returns non-null.
		/// </summary>
		public void SetPrivateKeyCertificate(KeyMaterial value) {
			if (value != null && !value.dWS()) {
				throw new ProtocolException(10223, "Certificate must have a private key.");
			} else {
				this.cms.j(value);
			}
		}

		public void SetEncryptingCertificate(KeyMaterial value) {
			this.cms.M(value);
		}

		public void SetSignerName(string value) {
			this.cms.Ps(value);
		}

		/// <summary>
		/// Values for which ByteConverter.wM is true are ignored and the preamble keeps its earlier
		/// content; SetDeliveryContentId and SetServiceContentId follow the same rule.
		/// </summary>
		public void SetPreambleContentId(string value) {
			if (!ByteConverter.wM(value)) {
				this.preamble.SetContent(value, true);
			}

		}

		public void SetPreambleRef(string value) {
			this.preamble.SetAuthorityCode(value);
		}

		public void SetPreambleLocation(string value) {
			this.preamble.SetVersion(value);
		}

		public void SetDeliveryContentId(string value) {
			if (!ByteConverter.wM(value)) {
				this.deliveryHeader.SetContent(value, true);
			}

		}

		/// <summary>
		/// Version 0 returns the frame from BuildVersion1Message or the caller; version 1 goes to
		/// outgoingMime, the object BuildVersion2Message writes and ParseVersion2Response reads.
		/// </summary>
		public byte[] GetRawPayload() {
			byte[] result;
			if (this.GetRnifVersion() == 0) {
				result = this.rawPayload;
			} else {
				result = this.outgoingMime.gH();
			}

			return result;
		}

		public void SetRawPayload(byte[] value) {
			if (this.GetRnifVersion() == 0) {
				this.rawPayload = value;
			} else {
				this.outgoingMime.gq(value);
			}

		}

		/// <summary>
		/// Only version 1 has a MIME header here; version 0 gets the empty string, and
		/// SetOutgoingMimeHeader ignores its value then.
		/// </summary>
		public string GetOutgoingMimeHeader() {
			string result;
			if (this.GetRnifVersion() == 1) {
				result = this.outgoingMime.gO();
			} else {
				result = "";
			}

			return result;
		}

		public void SetOutgoingMimeHeader(string value) {
			if (this.GetRnifVersion() == 1) {
				this.outgoingMime.gb(value);
			}

		}

		public void SetDeliveryAndPreambleId(string value) {
			this.deliveryHeader.SetDateTimeStamp(value);
			this.preamble.SetTimeStamp(value);
		}

		/// <summary>
		/// Like SetDeliveryAndPreambleId, SetDeliveryValue, SetDeliveryReference and
		/// SetDeliveryTimestamp, this writes into two documents; the service header and preamble
		/// appear in both framings, while the delivery header is built only for version 1.
		/// </summary>
		public void SetServiceIdentifier(string value) {
			this.deliveryHeader.SetReceiverBusinessId(value);
			this.serviceHeader.fA(value);
		}

		public void SetServiceType(string value) {
			this.serviceHeader.fN(value);
		}

		public void SetServiceAction(string value) {
			this.serviceHeader.fd(value);
		}

		public void SetServiceVersion(string value) {
			this.serviceHeader.fU(value);
		}

		public void SetDeliveryId(string value) {
			this.deliveryHeader.SetReceiverLocation(value);
		}

		public void SetDeliveryValue(string value) {
			this.deliveryHeader.SetSenderBusinessId(value);
			this.serviceHeader.fH(value);
		}

		public void SetServiceSender(string value) {
			this.serviceHeader.fx(value);
		}

		public void SetDeliveryTarget(string value) {
			this.deliveryHeader.SetSenderLocation(value);
		}

		public void SetDeliveryReference(string value) {
			this.deliveryHeader.SetTrackingId(value);
			this.serviceHeader.L(value);
		}

		public void SetDeliveryFlag(bool value) {
			this.deliveryHeader.SetAffirmation(value);
		}

		public void SetServiceContentId(string value) {
			if (!ByteConverter.wM(value)) {
				this.serviceHeader.SetContent(value, true);
			}

		}

		public void SetServiceFlag(bool value) {
			this.serviceHeader.fq(value);
		}

		public void SetServiceCorrelation(string value) {
			this.serviceHeader.ff(value);
		}

		public void SetServiceNotice(string value) {
			this.serviceHeader.fo(value);
		}

		public void SetServiceReason(string value) {
			this.serviceHeader.fY(value);
		}

		public void SetServiceStatus(string value) {
			this.serviceHeader.t(value);
		}

		public void SetServiceAcknowledged(bool value) {
			this.serviceHeader.fC(value);
		}

		public void SetServiceSignature(string value) {
			this.serviceHeader.fL(value);
		}

		public void SetServiceEncoding(string value) {
			this.serviceHeader.ft(value);
		}

		public void SetServiceLanguage(string value) {
			this.serviceHeader.b(value);
		}

		public void SetServiceTransport(string value) {
			this.serviceHeader.w(value);
		}

		public void SetServiceDuplicate(bool value) {
			this.serviceHeader.M(value);
		}

		public void SetServiceFormat(string value) {
			this.serviceHeader.j(value);
		}

		public void SetServiceRoute(string value) {
			this.serviceHeader.V(value);
		}

		public void SetServiceTrace(string value) {
			this.serviceHeader.H(value);
		}

		public void SetServiceContentType(string value) {
			this.serviceHeader.A(value);
		}

		public void SetServiceTimestamp(string value) {
			this.serviceHeader.U(value);
		}

		public void SetServiceLabel(string value) {
			this.serviceHeader.e(value);
		}

		/// <summary>
		/// Also writes the preamble, which GetServiceSequence reads for version 0.
		/// </summary>
		public void SetServiceSequence(int value) {
			this.serviceHeader.fK(value);
			this.preamble.SetUsageCode(value);
		}

		public void SetServiceAttachment(string value) {
			this.serviceHeader.fi(value);
		}

		public void SetServiceAttachmentId(string value) {
			this.serviceHeader.fS(value);
		}

		public void SetServiceLocale(string value) {
			this.serviceHeader.fb(value);
		}

		public void SetServiceCategory(string value) {
			this.serviceHeader.fw(value);
		}

		public void SetServiceCharset(string value) {
			this.serviceHeader.fR(value);
		}

		public void SetServiceSecure(bool value) {
			this.serviceHeader.fM(value);
		}

		public void SetServiceVersionTag(string value) {
			this.serviceHeader.fg(value);
		}

		public void SetServiceDigest(string value) {
			this.serviceHeader.fp(value);
		}

		public void SetServiceMessageId(string value) {
			this.serviceHeader.fV(value);
		}

		public void SetServiceHeaderText(string value) {
			this.serviceHeader.fe(value);
		}

		public void SetServiceTag(string value) {
			this.serviceHeader.fZ(value);
		}

		public void SetServiceFormatName(string value) {
			this.serviceHeader.oq(value);
		}

		public string GetServiceHeaderXml() {
			string result = this.serviceHeader.O();
			return result;
		}

		public void SetDeliveryTimestamp(string value) {
			this.deliveryHeader.SetDomainValue(value);
			this.serviceHeader.K(value);
		}

		public bool IsAcceptingUnsigned() {
			bool result = this.acceptUnsigned;
			return result;
		}

		public void SetAcceptingUnsigned(bool value) {
			this.acceptUnsigned = value;
		}

		public string GetPayloadId() {
			string result = this.payloadId;
			return result;
		}

		/// <summary>
		/// Joins prefix, a fixed middle token, the remainder of Tab.H() modulo 100000, and .cid,
		/// wrapped in angle brackets when wrapContentIds is set. For example, prefix preamble with
		/// remainder 4217 ends in .4217.cid. A negative Tab.H() gives a negative remainder, since
		/// C# % keeps the dividend's sign.
		/// </summary>
		private string CreateContentId(string prefix) {
			string suffix = ByteConverter.sN((int)(Tab.H() % 100000L));
			string result;
			if (this.wrapContentIds) {
				result = "<" + prefix + ".IPWorksRNIF." + suffix + ".cid>";
			} else {
				result = prefix + ".IPWorksRNIF." + suffix + ".cid";
			}

			return result;
		}

		/// <summary>
		/// Checks the field, not an argument, so SetRnifVersion must assign before calling it.
		/// </summary>
		private void ValidateVersion() {
			if (this.rnifVersion < 0 || this.rnifVersion >= 2) {
				throw new ProtocolException(3004, "Invalid RNIF version value.");
			}
		}

		/// <summary>
		/// Assembles up to three MIME levels: an inner payload container that may be encrypted, the
		/// business message, and the outer HTTP body in outgoingMime that may carry a signature.
		/// Parts are added as preamble, delivery header, service header, service content, then
		/// attachments; encryptionType decides which move into the encrypted container.
		/// </summary>
		private void BuildVersion2Message() {
			MimeMessage message = new MimeMessage((Tax)null, this.eeo);
			// Both ids are made once and reused: each becomes a part's Content-ID, and one of them
			// also becomes the start parameter of the encrypted container's header, so the two
			// must match.
			string headerId = this.CreateContentId("service-headers");
			string contentId = this.CreateContentId("service-content");
			ObjectList parts = this.serviceHeader.YA();
			int index = 0;

			// Each attachment whose description makes ByteConverter.wM true gets a generated id
			// carrying its index, so the first becomes service-attachment0 plus the usual token
			// and suffix, before any part is built.
			while (index < parts.Count) {
				AttachmentPart attachment = (AttachmentPart)parts[index];
				string attachmentId = attachment.GetDescription();
				if (ByteConverter.wM(attachmentId)) {
					attachmentId = this.CreateContentId("service-attachment" + index);
					attachment.SetDescription(attachmentId);
				}

				++index;
			}

			MimePart preamblePart = new MimePart("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: " + this.CreateContentId("preamble"), 3, this.preamble.GetBytes());
			MimePart deliveryPart = new MimePart("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header\r\nContent-ID: " + this.CreateContentId("delivery-header"), 3, ((RnifDocument)this.deliveryHeader).GetBytes());
			MimePart serviceHeaderPart = new MimePart("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: " + headerId, 3, this.serviceHeader.GetBytes());
			MimePart serviceContentPart = new MimePart("Content-Type: application/XML; charset=utf-8\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content\r\nContent-ID: " + contentId, 3, ByteConverter.sg(this.serviceName));
			message.KK().Add(preamblePart);
			message.KK().Add(deliveryPart);
			string startId = "";
			string payloadDescription = "";
			// With encryptionType 0, payload and message are the same object, so content and
			// attachments go straight into the business message; otherwise they collect in a
			// separate container encrypted below.
			MimeMessage payload = message;
			if (this.encryptionType != 0) {
				payload = new MimeMessage((Tax)null, this.eeo);
			}

			// Type 2 puts the service header inside the encrypted container and points start at
			// it; types 0 and 1 keep the header in the clear message and point start at the
			// content. For type 1 the order is preamble, delivery, service header, then one
			// encrypted part holding content and attachments.
			if (this.encryptionType == 2) {
				startId = headerId;
				payloadDescription = "Content-Description: This is the payload container.\r\n";
				payload.KK().Add(serviceHeaderPart);
			} else {
				startId = contentId;
				payloadDescription = "Content-Description: This is the payload.\r\n";
				message.KK().Add(serviceHeaderPart);
			}

			payload.KK().Add(serviceContentPart);

			for (index = 0; index < parts.Count; ++index) {
				AttachmentPart attachment = (AttachmentPart)parts[index];
				// Brackets are added only when wrapping is on and the description lacks a leading
				// <, so ids already wrapped by CreateContentId are not wrapped twice.
				if (this.wrapContentIds && !attachment.GetDescription().StartsWith("<", System.StringComparison.Ordinal)) {
					attachment.dhk("<" + attachment.GetDescription() + ">");
				} else {
					attachment.dhk(attachment.GetDescription());
				}

				if (attachment.GetContent().Length == 0 && attachment.ResolveFile().Length > 0) {
					attachment.s(attachment.ResolveFile(), true);
				}

				payload.KK().Add(attachment);
			}

			// The encryption input is the container's body with a header whose start names its
			// first part; cms.dlm() plus payloadDescription becomes the header of the single
			// encrypted part appended to message.
			if (this.encryptionType != 0) {
				payload.f("boundary-IPWRNIF-Payload");
				payload.gD();
				string payloadHeader = "Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\"" + startId + "\"";
				MemoryByteStream input = new MemoryByteStream(payload.gH());
				MemoryOutputStream output = new MemoryOutputStream();
				this.cms.w(payloadHeader);
				this.cms.e(input);
				this.cms.s(output);
				this.cms.Rg(false, false, true, 0);
				MimePart encryptedPart = new MimePart(this.cms.dlm() + payloadDescription, 3, output.U());
				message.KK().Add(encryptedPart);
			}

			// Boundary and message.gD() are applied here, before message.gH() is read below for
			// signing or for embedding in the outer body.
			message.f("boundary-IPWRNIF-Msg");
			message.gD();
			this.outgoingMime.gr();
			this.outgoingMime.f("boundary-IPWRNIF-HTTP-Body");
			this.outgoingMime.w("multipart/related");
			// With a signing certificate the signed output becomes the single outer part, the
			// outer type is multipart/signed, and messageBytes takes cms.dlT(). Without one the
			// business message is embedded as is and messageBytes is left unchanged.
			if (this.GetSigningCertificate() != null) {
				this.cms.V(true);
				MemoryByteStream signInput = new MemoryByteStream(message.gH());
				MemoryOutputStream signOutput = new MemoryOutputStream();
				this.cms.w("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
				this.cms.e(signInput);
				this.cms.s(signOutput);
				this.cms.Rg(false, true, false, 0);
				this.messageBytes = this.cms.dlT();
				this.outgoingMime.KK().Add(new MimePart(this.cms.dlm() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, signOutput.U()));
				this.outgoingMime.gb("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
			} else {
				this.outgoingMime.KK().Add(new MimePart("Mime-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, message.gH()));
				this.outgoingMime.gb("Mime-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
			}

			// prependCrlf comes from the PrependMessageWithCRLF setting handled in
			// GetMessagePrefix.
			this.outgoingMime.gZ(this.prependCrlf);
			this.outgoingMime.gD();
		}

		/// <summary>
		/// Works from the header and body loaded into outgoingMime through SetOutgoingMimeHeader
		/// and SetRawPayload, and must hold at most one part. A multipart/signed part is passed to
		/// cms and then replaces outgoingMime's header and body, so later gn(0) calls see the
		/// signed content's first part. That part is copied into incomingMime, whose parts 0 and 1
		/// become preamble and delivery header when checkHeaders is set.
		/// </summary>
		private void ParseVersion2Response(bool checkHeaders) {
			this.outgoingMime.O();
			string contentType = this.outgoingMime.gn();
			// With checkHeaders false neither this outer content type nor the inner
			// multipart/related type is checked, and the preamble and delivery header are not
			// loaded.
			if (checkHeaders && !ByteConverter.av(contentType, "multipart/related")) {
				throw new ProtocolException(3005, "Unable to parse response: Invalid MIME content type header.");
			} else {
				string header = this.outgoingMime.gM();
				if (this.outgoingMime.KK().Count > 1) {
					throw new ProtocolException(3005, "Too many parts in MIME entity.");
				} else {
					string partType = this.outgoingMime.gn(0).n();
					if (ByteConverter.av(partType, "multipart/signed")) {
						// With acceptUnsigned false a signed part is still refused when the outer
						// header does not mention multipart/signed.
						if (!this.acceptUnsigned && header.IndexOf("multipart/signed", StringComparison.Ordinal) < 0) {
							throw new ProtocolException(3005, "Unable to parse response: Invalid MIME content type header.");
						}

						this.cms.PP(this.outgoingMime.gn(0).P());
						MemoryByteStream input = new MemoryByteStream(this.outgoingMime.gn(0).X());
						MemoryOutputStream output = new MemoryOutputStream();
						this.cms.e(input);
						this.cms.s(output);
						this.outgoingMime.gb(this.outgoingMime.gn(0).P());
						this.outgoingMime.gq(this.outgoingMime.gn(0).X());
						this.outgoingMime.O();
					}

					this.incomingMime.gb(this.outgoingMime.gn(0).P());
					this.incomingMime.gq(this.outgoingMime.gn(0).X());
					this.incomingMime.O();
					contentType = this.incomingMime.gn();
					if (checkHeaders) {
						if (ByteConverter.av(contentType, "multipart/related")) {
							this.preamble.SetContent(ByteConverter.su(this.incomingMime.gn(0).X()), false);
							this.deliveryHeader.SetContent(ByteConverter.su(this.incomingMime.gn(1).X()), false);
						} else {
							throw new ProtocolException(3005, "Unable to parse response: Invalid MIME content type header.");
						}
					}

				}
			}
		}

		/// <summary>
		/// Must follow ParseResponse: it starts at part 2 of incomingMime, past preamble and
		/// delivery header, and takes the signature state from the body ParseResponse left in
		/// outgoingMime. For a type 2 message with parts preamble, delivery, encrypted: part 2 is
		/// pkcs7, so it is decrypted into a new currentMime; inner part 0 goes to payloadId, part 1
		/// to the service name, and the service header reads from part 2 on.
		/// </summary>
		private void ParseVersion2Message() {
			int partIndex = 2;
			this.currentMime = this.incomingMime;
			this.payloadId = "";
			string partType = this.currentMime.gn(partIndex).n();
			string bodyType = this.outgoingMime.gn();
			// A multipart/signed body goes through cms.Rh with signatureRequired passed in; any
			// other body type fails only when signatureRequired is set.
			if (ByteConverter.av(bodyType, "multipart/signed")) {
				this.cms.Rh(false, true, false, this.signatureRequired);
			} else if (this.signatureRequired) {
				throw new ProtocolException(1240, "A signature was expected and not provided.");
			}

			this.messageBytes = this.cms.dlT();
			bool headerRead = false;
			// A clear application/XML part at index 2 means the service header travels
			// unencrypted, which encryptionRequired forbids even when later parts are encrypted;
			// its text becomes payloadId and the index moves to 3.
			if (ByteConverter.av(partType, "application/XML")) {
				if (this.encryptionRequired) {
					throw new ProtocolException(1240, "Encryption was expected, and an unencrypted message was received.");
				}

				this.payloadId = ByteConverter.su(this.currentMime.gn(partIndex++).X());
				partType = this.currentMime.gn(partIndex).n();
				headerRead = true;
			}

			// After decryption the index restarts at 0 inside the new currentMime; when no clear
			// header was read, the first decrypted part supplies payloadId. Either way the next
			// part must be application/XML or error 3003 is raised.
			if (ByteConverter.av(partType, "application/pkcs7-mime")) {
				this.cms.PP(this.incomingMime.gn(partIndex).P());
				MemoryByteStream input = new MemoryByteStream(this.incomingMime.gn(partIndex).X());
				MemoryOutputStream output = new MemoryOutputStream();
				this.cms.e(input);
				this.cms.s(output);
				this.cms.Rh(true, false, this.encryptionRequired, false);
				this.currentMime = new IncomingMimeMessage(this.eeo);
				this.currentMime.gV(this.cms.dTz());
				this.currentMime.gq(output.U());
				this.currentMime.O();
				partIndex = 0;
				if (!headerRead) {
					this.payloadId = ByteConverter.su(this.currentMime.gn(partIndex++).X());
					partType = this.currentMime.gn(partIndex).n();
				} else {
					partType = this.currentMime.gn(partIndex).n();
				}

				if (!ByteConverter.av(partType, "application/XML")) {
					throw new ProtocolException(3003, "Cannot find service header. The expected content type is: application/XML  but was: " + partType);
				}
			}

			// Also reached when part 2 is neither XML nor pkcs7, which fails here with 3005.
			if (!ByteConverter.av(partType, "application/XML")) {
				throw new ProtocolException(3005, "Unable to parse response: Invalid MIME content type header.");
			} else {
				this.SetServiceName(ByteConverter.su(this.currentMime.gn(partIndex++).X()));

				try {
					// The folder is Path.Combine(workFolder, tempFolder); a rooted tempFolder is
					// used alone, since Path.Combine drops earlier arguments when a later one is
					// rooted. The finally call with null, 0 and an empty path runs even when the
					// first call throws.
					this.serviceHeader.X(this.currentMime, partIndex, Path.Combine(this.workFolder, this.tempFolder));
					this.serviceHeader.SetContent(this.payloadId, false);
				} finally {
					this.serviceHeader.X((IncomingMimeMessage)null, 0, "");
				}

			}
		}

		/// <summary>
		/// Reads a frame laid out as a word at offset 0 that must equal 65792, a content length at
		/// offset 4, the content from offset 8, then a signature length and the signature. A
		/// 120-byte frame with content length 100 passes 120 - 8 &gt;= 100 and 120 - 12 &gt;= 100,
		/// reads the signature length at offset 108, and accepts at most 120 - 100 - 12 = 8.
		/// </summary>
		private void ParseVersion1Message() {
			if (this.rawPayload == null || this.rawPayload.Length < 4 || ByteConverter.Fh(this.rawPayload, 0) != 65792) {
				throw new ProtocolException(3009, "Invalid version number.");
			} else if (this.rawPayload.Length < 8) {
				throw new ProtocolException(3010, "Unable get content length: Bad RosettaNet Object format.");
			} else {
				int contentLength = ByteConverter.Fh(this.rawPayload, 4);
				if (contentLength < 0 || this.rawPayload.Length - 8 < contentLength) {
					throw new ProtocolException(3010, "Invalid content length: Bad RosettaNet Object format.");
				} else {
					string content = this.Y.BE(this.rawPayload, 8, contentLength);
					// The content is split at the first blank line: text before it is the MIME
					// header and text after the four separator characters is the body, so content
					// without CRLF CRLF is refused with 3005.
					int headerEnd = content.IndexOf("\r\n\r\n", StringComparison.Ordinal);
					if (headerEnd < 0) {
						throw new ProtocolException(3005, "Cannot find mime header: Invalid MIME.");
					} else {
						MimeMessage message = new MimeMessage((Tax)null, this.eeo);
						message.gb(ByteConverter.Nd(content, 0, headerEnd));
						message.gq(ByteConverter.Fg(ByteConverter.ap(content, headerEnd + 4), this.Y.dSm()));
						message.O();
						// Parts 0, 1 and 2 map to preamble, service header and service name, the
						// order BuildVersion1Message writes them.
						this.preamble.SetContent(this.Y.dCN(message.gn(0).X()), false);
						this.serviceHeader.SetContent(this.Y.dCN(message.gn(1).X()), false);
						this.SetServiceName(this.Y.dCN(message.gn(2).X()));
						if (this.rawPayload.Length - 12 < contentLength) {
							throw new ProtocolException(3010, "Unable get signature length: Bad RosettaNet Object format.");
						} else {
							int signatureLength = ByteConverter.Fh(this.rawPayload, contentLength + 8);
							// The signature must fit in what remains after the content and both
							// length words. A length of zero means unsigned, and then messageBytes
							// is cleared.
							if (signatureLength < 0 || this.rawPayload.Length - contentLength - 12 < signatureLength) {
								throw new ProtocolException(3010, "Invalid signature length: Bad RosettaNet Object format.");
							} else {
								if (signatureLength > 0) {
									// The signed span is exactly the content at offset 8, the same
									// header and body bytes BuildVersion1Message signs.
									this.cms.V(ByteConverter.BQ(this.rawPayload, 8, contentLength), ByteConverter.BQ(this.rawPayload, contentLength + 12, signatureLength));
									this.messageBytes = this.cms.dlT();
								} else {
									this.messageBytes = ByteConstants.d;
									if (this.signatureRequired) {
										throw new ProtocolException(1240, "A signature was expected and not provided.");
									}
								}

							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the frame ParseVersion1Message reads: each buffer.y call gets a width of 4,
		/// giving the leading 65792 word, the length of header plus body, the header text and body,
		/// then a signature length and the signature. With no signing certificate the last word is
		/// 0, which the parser treats as unsigned. The result replaces rawPayload; messageBytes is
		/// not touched.
		/// </summary>
		private void BuildVersion1Message() {
			ByteBuffer2 buffer = new ByteBuffer2();
			MimeMessage message = new MimeMessage((Tax)null, this.eeo);
			MimePart preamblePart = new MimePart("Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\nContent-Description: Preamble of business message", 3, this.preamble.GetBytes());
			MimePart serviceHeaderPart = new MimePart("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service headr of business message", 3, this.serviceHeader.GetBytes());
			MimePart serviceContentPart = new MimePart("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, ByteConverter.sg(this.serviceName));
			message.KK().Add(preamblePart);
			message.KK().Add(serviceHeaderPart);
			message.KK().Add(serviceContentPart);
			message.gb("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\ttype=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
			message.f("boundary-IPWRNIF-Msg");
			message.gD();
			buffer.y(65792, 4);
			buffer.y(message.gO().Length + message.gH().Length, 4);
			buffer.A(message.gO());
			buffer.e(message.gH());
			if (this.GetSigningCertificate() != null) {
				ByteBuffer2 signedContent = new ByteBuffer2();
				signedContent.A(message.gO());
				signedContent.e(message.gH());
				// The signature covers the same header and body written after the length word,
				// rebuilt in a separate buffer.
				byte[] signature = this.cms.PY(signedContent.V());
				buffer.y(signature.Length, 4);
				buffer.e(signature);
			} else {
				buffer.y(0, 4);
			}

			this.rawPayload = buffer.V();
		}

		/// <summary>
		/// Handles only PrependMessageWithCRLF and hands any other setting to the base class. When
		/// setting.dlz() is true the current flag comes back as True or False; otherwise the flag
		/// is taken from setting.dSi() and the empty string is returned.
		/// </summary>
		protected internal override string GetMessagePrefix(SettingsReader setting) {
			string result;
			if (setting.dCh("PrependMessageWithCRLF")) {
				if (setting.dlz()) {
					result = string.Concat((object)this.prependCrlf);
					return result;
				}

				this.prependCrlf = setting.dSi();
			} else {
				result = base.GetMessagePrefix(setting);
				return result;
			}

			result = "";
			return result;
		}

		/// <summary>
		/// Version 0 leaves the result in rawPayload; version 1 leaves it in outgoingMime, read
		/// back with GetRawPayload and GetOutgoingMimeHeader.
		/// </summary>
		public void BuildMessage() {
			if (this.GetRnifVersion() == 0) {
				this.BuildVersion1Message();
			} else if (this.GetRnifVersion() == 1) {
				this.BuildVersion2Message();
			}

		}

		/// <summary>
		/// For version 0 nothing happens here and ParseMessage reads rawPayload directly; for
		/// version 1 this sets up incomingMime and must precede ParseMessage.
		/// </summary>
		public void ParseResponse(bool checkHeaders) {
			if (this.GetRnifVersion() == 0) {
			} else if (this.GetRnifVersion() == 1) {
				this.ParseVersion2Response(checkHeaders);
			}

		}

		public void ParseMessage() {
			if (this.GetRnifVersion() == 0) {
				this.ParseVersion1Message();
			} else if (this.GetRnifVersion() == 1) {
				this.ParseVersion2Message();
			}

		}

		/// <summary>
		/// Adds a backslash unless the value already ends in / or \, so tmp becomes tmp\ while tmp/
		/// stays; a null value becomes a lone backslash. SetWorkFolder follows the same rule.
		/// </summary>
		public void SetTempFolder(string value) {
			if (value != null && (value.EndsWith("/", StringComparison.Ordinal) || value.EndsWith("\\", StringComparison.Ordinal))) {
				this.tempFolder = value;
			} else {
				this.tempFolder = value + "\\";
			}

		}

		public string GetTempFolder() {
			string result = this.tempFolder;
			return result;
		}

		public void SetWorkFolder(string value) {
			if (value != null && (value.EndsWith("/", StringComparison.Ordinal) || value.EndsWith("\\", StringComparison.Ordinal))) {
				this.workFolder = value;
			} else {
				this.workFolder = value + "\\";
			}

		}

		/// <summary>
		/// Prepares the object for another message: encryption type 0, dig() on each document, the
		/// three certificates cleared through their setters, the attachment list emptied and
		/// payloadId cleared. rnifVersion, the folders, the required flags, messageBytes and
		/// serviceName are not touched.
		/// </summary>
		public void ResetState() {
			this.SetEncryptionType(0);
			this.outgoingMime.H();
			this.incomingMime.H();
			this.cms.dTB();
			this.SetPrivateKeyCertificate((KeyMaterial)null);
			this.SetEncryptingCertificate((KeyMaterial)null);
			this.SetCertificate((KeyMaterial)null);
			this.preamble.dig();
			this.deliveryHeader.dig();
			this.serviceHeader.dig();
			this.serviceHeader.YA().Clear();
			this.payloadId = "";
		}
	}

	/// <summary>
	/// Parts created while parsing are AttachmentPart instances, so incomingMime and the decrypted
	/// currentMime both hold parts of that type.
	/// </summary>
	internal sealed class IncomingMimeMessage : MimeMessage {
		public IncomingMimeMessage(object owner) : base((Tax)null, owner) {
		}

		protected internal override MimePart CreatePart() {
			MimePart result = new AttachmentPart(false, this);
			return result;
		}
	}

}
