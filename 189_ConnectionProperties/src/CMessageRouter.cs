/*
 * Gathers the parts of one RNIF message behind a single object: a preamble, a delivery header, a
 * service header builder, an S/MIME processor and two MIME builders, all created in the
 * constructor with the same context. Most public setters pass their value to one or two of those
 * parts, and most getters read it back from the service header, so the state lives in the parts
 * rather than in this class. Reset puts every part back to its starting state, and the constructor
 * runs it once after all parts exist. ComposeHeader handles one configuration key and hands every
 * other request to the base class, and the payload getters first check rnifVersion.
 */
using System;
namespace ConnectionProperties
{
    internal sealed class RnifSecureMessage : FtpSocketBase
    {
        private PreambleDocument preamble = null;
        private DeliveryHeader deliveryHeader = null;
        private ServiceHeaderBuilder serviceHeader = null;
        private SmimeProcessor2 smime = null;
        private MessageHeaderSet messageBuilder = null;
        private AttachmentBodyPart attachments = null;
        private AttachmentBodyPart receivedAttachments = null;
        private byte[] payload = EmptyBytes.f;
        /// <summary>
        /// SetEncryptionType keeps this in the range 0..2. Reset's first step is
        /// SetEncryptionType(0), which passes that check, so a newly built instance holds 0 rather
        /// than this initial value.
        /// </summary>
        private int encryptionType = 2;
        private string senderName = "";
        private string folderPath = "";
        private string extraPath = "";
        private bool verbose = false;
        private bool prependCrlf = false;
        /// <summary>
        /// Read only through GetCheckedVersion, which accepts 0 or 1. SetRnifVersion writes usage
        /// codes to the headers and does not change this field.
        /// </summary>
        private int rnifVersion = 1;
        private byte[] rawMessage = EmptyBytes.f;
        private bool enabled = true;
        private bool signed = false;
        private bool strict = false;
        private string lastError = "";
        public RnifSecureMessage(object context) : base(context)
        {
            this.serviceHeader = new ServiceHeaderBuilder(context);
            this.deliveryHeader = new DeliveryHeader(context);
            this.preamble = new PreambleDocument(context);
            this.smime = new SmimeProcessor2(null, context);
            this.smime.setHeaderFlag(true);
            // This is the default digest name. SetDigestAlgorithm replaces it, and
            // GetSignatureAlgorithm reads it back through getDigestName.
            this.smime.setDigestAlgorithmName("sha-256");
            this.messageBuilder = new MessageHeaderSet(null, context);
            this.messageBuilder.o(true);
            this.attachments = new AttachmentBodyPart(context);
            this.attachments.o(true);
            // Reset works on every component, so it can run only after all of them are created
            // above. Any exception it raises is swallowed here, so construction succeeds either
            // way.
            try
            {
                this.Reset();
            }
            catch (Exception)
            {
            }
        }
        public NodeList GetHeaders()
        {
            // This is the service header's GetAttachments list, the same list that Reset clears.
            NodeList result = this.serviceHeader.GetAttachments();
            return result;
        }
        public bool GetVerbose()
        {
            bool result = this.verbose;
            return result;
        }
        public void SetVerbose(bool value)
        {
            this.verbose = value;
        }
        public bool GetWriteDeclaration()
        {
            bool result = this.preamble.GetWriteDeclaration();
            return result;
        }
        /// <summary>
        /// One flag goes to all three header builders, so their XML declaration output stays in
        /// step. GetWriteDeclaration reads only the preamble's copy.
        /// </summary>
        public void SetDeclarationMode(bool value)
        {
            this.preamble.SetWriteDeclaration(value);
            this.serviceHeader.SetWriteDeclaration(value);
            this.deliveryHeader.SetIncludeXmlDeclaration(value);
        }
        /// <summary>
        /// Throws EdiException 3004 when rnifVersion is outside 0..1, so both payload getters fail
        /// instead of choosing a branch.
        /// </summary>
        private int GetCheckedVersion()
        {
            this.ValidateVersion();
            int result = this.rnifVersion;
            return result;
        }
        public bool IsSigned()
        {
            bool result = this.signed;
            return result;
        }
        public void SetSigned(bool value)
        {
            this.signed = value;
        }
        public bool IsStrict()
        {
            bool result = this.strict;
            return result;
        }
        public void SetStrict(bool value)
        {
            this.strict = value;
        }
        public string GetSignatureAlgorithm()
        {
            string result = this.smime.getDigestName();
            return result;
        }
        public bool IsSigningEnabled()
        {
            bool result = this.smime.getAppendFlag();
            return result;
        }
        public void SetSigningEnabled(bool value)
        {
            this.smime.setAppendFlag(value);
        }
        public byte[] GetPayload()
        {
            // When payload is null, EmptyBytes.f is returned in its place.
            byte[] result = (this.payload != null) ? this.payload : EmptyBytes.f;
            return result;
        }
        public string GetSenderId()
        {
            // The getters below read service header fields whose names differ from their own. For
            // example, GetSenderId returns the ToPartnerClassCode that SetSenderQualifier writes.
            string result = this.serviceHeader.GetToPartnerClassCode();
            return result;
        }
        public string GetReceiverId()
        {
            string result = this.serviceHeader.GetTransactionCode();
            return result;
        }
        public string GetSenderRole()
        {
            string result = this.serviceHeader.GetTransactionInstanceId();
            return result;
        }
        public string GetSenderContact()
        {
            string result = this.serviceHeader.GetAcceptanceTimeout();
            return result;
        }
        public string GetGatewayUri()
        {
            string result = this.serviceHeader.GetReceiptTimeout();
            return result;
        }
        public string GetDocumentIdentifier()
        {
            string result = this.serviceHeader.GetPerformTimeout();
            return result;
        }
        public string GetTargetUrl()
        {
            string result = this.serviceHeader.GetFromPartnerClassCode();
            return result;
        }
        public string GetSenderMessageId()
        {
            string result = this.serviceHeader.GetProcessCode();
            return result;
        }
        public void SetSenderName(string value)
        {
            this.senderName = value;
        }
        public void SetEncryptionType(int value)
        {
            // Accepts 0, 1 or 2. For example, 3 or -1 throws EdiException 3004, and the previous
            // value stays.
            if (value < 0 || value >= 3)
            {
                throw new EdiException(3004, "Invalid encryption type value.");
            }
            this.encryptionType = value;
        }
        public void SetSigningCertificateName(string value)
        {
            this.smime.setEncryptionAlgorithm(value);
        }
        /// <summary>
        /// Clears the smime recipient certificate list and adds the certificate only when it is
        /// non-null, so the list ends with zero or one entry. Reset passes null to empty it.
        /// </summary>
        public void SetSigningCertificate(CertificateEntry certificate)
        {
            this.smime.getRecipientCertificates().Clear();
            if (certificate != null)
            {
                this.smime.getRecipientCertificates().Add(certificate);
            }
        }
        public void SetEncryptionCertificate(CertificateEntry certificate)
        {
            // A null certificate skips the check and goes on to smime.p, which is how Reset clears
            // it. A non-null certificate for which Qt() returns false is rejected with
            // EdiException 10223 before smime is touched.
            if (certificate != null && !certificate.Qt())
            {
                throw new EdiException(10223, "Certificate must have a private key.");
            }
            this.smime.p(certificate);
        }
        public void SetRecipientCertificate(CertificateEntry certificate)
        {
            this.smime.D(certificate);
        }
        public void SetDigestAlgorithm(string value)
        {
            this.smime.setDigestAlgorithmName(value);
        }
        public void SetPreambleValue(string value)
        {
            // The text is parsed into the preamble only when StringUtil.Gp(value) is false;
            // otherwise the preamble keeps its contents. SetHeaderName and SetHeaderNote apply the
            // same rule to the delivery and service headers.
            if (!StringUtil.Gp(value))
            {
                this.preamble.ParseDocument(value, true);
            }
        }
        public void SetAuthorityCode(string value)
        {
            this.preamble.SetAuthorityCode(value);
        }
        public void SetPreambleVersion(string value)
        {
            this.preamble.SetVersionIdentifier(value);
        }
        public void SetHeaderName(string value)
        {
            if (!StringUtil.Gp(value))
            {
                this.deliveryHeader.ParseDocument(value, true);
            }
        }
        public byte[] GetPayloadBytes()
        {
            byte[] result;
            // Version 0 returns the rawMessage field as it is, and version 1 calls
            // messageBuilder.k() each time. Any other version throws inside GetCheckedVersion.
            if (this.GetCheckedVersion() == 0)
            {
                result = this.rawMessage;
            }
            else
            {
                result = this.messageBuilder.k();
            }
            return result;
        }
        public string GetPayloadText()
        {
            string result;
            // Only version 1 yields text, from messageBuilder.DH(); version 0 gives an empty
            // string.
            if (this.GetCheckedVersion() == 1)
            {
                result = this.messageBuilder.DH();
            }
            else
            {
                result = "";
            }
            return result;
        }
        public void SetSenderIdentity(string value)
        {
            // One value is stored in two places: the delivery header's date-time stamp and the
            // preamble's timestamp.
            this.deliveryHeader.SetDateTimeStamp(value);
            this.preamble.SetTimestamp(value);
        }
        public void SetReceiverIdentity(string value)
        {
            this.deliveryHeader.SetReceiverGlobalId(value);
            this.serviceHeader.SetToPartnerId(value);
        }
        public void SetSenderQualifier(string value)
        {
            this.serviceHeader.SetToPartnerClassCode(value);
        }
        public void SetReceiverQualifier(string value)
        {
            this.serviceHeader.SetTransactionCode(value);
        }
        public void SetMessageType(string value)
        {
            this.serviceHeader.SetTransactionInstanceId(value);
        }
        public void SetDocumentName(string value)
        {
            this.deliveryHeader.SetReceiverLocationId(value);
        }
        public void SetDocumentVersion(string value)
        {
            // Like SetReceiverIdentity and SetPartnerName, this writes the same value into the
            // delivery header and the service header, so the two copies always match.
            this.deliveryHeader.SetSenderGlobalId(value);
            this.serviceHeader.SetFromPartnerId(value);
        }
        public void SetDocumentCode(string value)
        {
            this.serviceHeader.SetFromPartnerClassCode(value);
        }
        public void SetFormat(string value)
        {
            this.deliveryHeader.SetSenderLocationId(value);
        }
        public void SetPartnerName(string value)
        {
            this.deliveryHeader.SetTrackingId(value);
            this.serviceHeader.SetActionInstanceId(value);
        }
        public void SetCompression(bool value)
        {
            this.deliveryHeader.SetAffirmationIndicator(value);
        }
        public void SetHeaderNote(string value)
        {
            if (!StringUtil.Gp(value))
            {
                this.serviceHeader.ParseDocument(value, true);
            }
        }
        public void SetSecureFlag(bool value)
        {
            this.serviceHeader.SetHasAction(value);
        }
        public void SetContentDescription(string value)
        {
            this.serviceHeader.SetRequestActionCode(value);
        }
        public void SetProcessingCode(string value)
        {
            this.serviceHeader.SetRequestStandardText(value);
        }
        public void SetServiceCode(string value)
        {
            this.serviceHeader.SetRequestStandardVersion(value);
        }
        public void SetTraceId(string value)
        {
            this.serviceHeader.SetBusinessActivityId(value);
        }
        public void SetAcknowledgeRequired(bool value)
        {
            this.serviceHeader.SetSignalMode(value);
        }
        public void SetAcknowledgeUrl(string value)
        {
            this.serviceHeader.SetSignalCode(value);
        }
        public void SetTimestampValue(string value)
        {
            this.serviceHeader.SetSignalVersion(value);
        }
        public void SetCorrelationId(string value)
        {
            this.serviceHeader.SetFromRoleCode(value);
        }
        public void SetGlobalUsageCode(string value)
        {
            this.serviceHeader.SetFromServiceCode(value);
        }
        public void SetUseSecurity(bool value)
        {
            this.serviceHeader.SetIsResponse(value);
        }
        public void SetSecurityValue(string value)
        {
            this.serviceHeader.SetActionCode(value);
        }
        public void SetTransactionCode(string value)
        {
            this.serviceHeader.SetReplyStandardText(value);
        }
        public void SetInstanceId(string value)
        {
            this.serviceHeader.SetReplyStandardVersion(value);
        }
        public void SetProcessId(string value)
        {
            this.serviceHeader.SetTrackingId(value);
        }
        public void SetProcessVersion(string value)
        {
            this.serviceHeader.SetToRoleCode(value);
        }
        public void SetFromRole(string value)
        {
            this.serviceHeader.SetToServiceCode(value);
        }
        public void SetRnifVersion(int value)
        {
            // The int becomes the usage code of both the service header and the preamble. In
            // version-0 preamble output, 0 renders as Test and 1 as Production. rnifVersion is not
            // changed here.
            this.serviceHeader.SetUsageCode(value);
            this.preamble.SetUsageCode(value);
        }
        public void SetToRole(string value)
        {
            this.serviceHeader.SetPayloadBindingId(value);
        }
        public void SetToAddress(string value)
        {
            this.serviceHeader.SetProcessIndicatorCode(value);
        }
        public void SetFromAddress(string value)
        {
            this.serviceHeader.SetPipInstanceId(value);
        }
        public void SetContactName(string value)
        {
            this.serviceHeader.SetPipVersion(value);
        }
        public void SetContactPhone(string value)
        {
            this.serviceHeader.SetProcessCode(value);
        }
        public void SetContactEnabled(bool value)
        {
            this.serviceHeader.SetKnownPartner(value);
        }
        public void SetContactEmail(string value)
        {
            this.serviceHeader.SetInitiatingPartnerId(value);
        }
        public void SetContactFax(string value)
        {
            this.serviceHeader.SetLocationId(value);
        }
        public void SetGatewayName(string value)
        {
            this.serviceHeader.SetResourceLocator(value);
        }
        public void SetGatewayLocation(string value)
        {
            this.serviceHeader.SetAcceptanceTimeout(value);
        }
        public void SetSubjectLine(string value)
        {
            this.serviceHeader.SetReceiptTimeout(value);
        }
        public void SetReplyTo(string value)
        {
            this.serviceHeader.SetPerformTimeout(value);
        }
        public string GetMessageBody()
        {
            string result = this.serviceHeader.GetMessageStandard();
            return result;
        }
        public void SetMessageBody(string value)
        {
            // The body is stored as the delivery header's free text and as the service header's
            // message standard. GetMessageBody reads back only the service header copy.
            this.deliveryHeader.SetDomainFreeText(value);
            this.serviceHeader.SetMessageStandard(value);
        }
        public bool GetEnabled()
        {
            bool result = this.enabled;
            return result;
        }
        public void SetEnabled(bool value)
        {
            this.enabled = value;
        }
        public string GetLastError()
        {
            string result = this.lastError;
            return result;
        }
        private void ValidateVersion()
        {
            // The valid range is 0..1; for example, 2 throws EdiException 3004.
            if (this.rnifVersion < 0 || this.rnifVersion >= 2)
            {
                throw new EdiException(3004, "Invalid RNIF version value.");
            }
        }
        protected internal override string ComposeHeader(ChannelRequest request)
        {
            string result;
            // Only the PrependMessageWithCRLF key given to request.u is handled here. When
            // request.l() is true, the stored flag is returned as text: string.Concat on the bool
            // gives "True" or "False". Otherwise the flag is replaced with request.G() and an
            // empty string is returned.
            if (request.u("PrependMessageWithCRLF"))
            {
                if (request.l())
                {
                    result = string.Concat(this.prependCrlf);
                    return result;
                }
                this.prependCrlf = request.G();
            }
            else
            {
                result = base.ComposeHeader(request);
                return result;
            }
            result = "";
            return result;
        }
        public void SetFolderPath(string path)
        {
            // Null, or a path that already ends in / or \, is stored unchanged. Any other path
            // gets a trailing backslash: "C:\data" becomes "C:\data\", while "out/" stays "out/".
            if (path == null || path.EndsWith("/", StringComparison.Ordinal) || path.EndsWith("\\", StringComparison.Ordinal))
            {
                this.folderPath = path;
                return;
            }
            this.folderPath = path + "\\";
        }
        public string GetFolderPath()
        {
            string result = this.folderPath;
            return result;
        }
        public void Reset()
        {
            // Each setter here gets a value it accepts (0 for the encryption type, null for the
            // certificates), so none of them throws. Each component is reset through its own
            // method, the service header's GetAttachments list is emptied separately, and
            // lastError returns to empty.
            this.SetEncryptionType(0);
            this.messageBuilder.G();
            this.attachments.G();
            this.smime.H();
            this.SetEncryptionCertificate(null);
            this.SetRecipientCertificate(null);
            this.SetSigningCertificate(null);
            this.preamble.YYW();
            this.deliveryHeader.YYW();
            this.serviceHeader.YYW();
            this.serviceHeader.GetAttachments().Clear();
            this.lastError = "";
        }
    }
    /// <summary>
    /// A MessageHeaderSet whose CreateBodyPart makes MimeAttachment parts tied back to this
    /// builder. RnifSecureMessage uses it for its attachments field.
    /// </summary>
    internal sealed class AttachmentBodyPart : MessageHeaderSet
    {
        public AttachmentBodyPart(object context) : base(null, context)
        {
        }
        protected internal override MimeEntity CreateBodyPart()
        {
            MimeEntity result = new MimeAttachment(false, this);
            return result;
        }
    }
}
