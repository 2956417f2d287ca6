/*
 * Builds and reads RNIF business messages in two layouts chosen by rnifVersion. Version 0 (RNIF
 * 1.1) is a length-prefixed binary object that wraps a three-part MIME message and an optional
 * signature. Version 1 (RNIF 2.0) is nested multipart/related MIME with an optional protected
 * payload part and an optional signature, both produced through the CmsSigner. The preamble,
 * delivery and service header objects and the signer are shared state: the accessors fill them
 * before BuildMessage, and ReadMessage fills them afterward. Receiving 2.0 takes SetRawMessage and
 * SetHttpHeaders, then ParseMessage, then ReadMessage, because the read step indexes parts that
 * parsing loaded. For 1.1, ParseMessage does nothing and ReadMessage does all the work.
 */
#pragma warning disable CS1591

namespace QueryRewriting {
  using System;
  using System.IO;
  using System.ComponentModel;
  using System.Text;
  using System.Net.Sockets;
  using System.Diagnostics.CodeAnalysis;
  using System.Security.Cryptography;
  using System.Security;
  using System.IO.Compression;

  internal sealed class RnifMessageProcessor : ClientBase {
    /// <summary>
    /// Version codes stored in rnifVersion: 0 selects the binary 1.1 object layout and 1 selects
    /// the 2.0 MIME layout. ValidateRnifVersion rejects every other value.
    /// </summary>
    private const int RnifVersion11 = 0;
    private const int RnifVersion20 = 1;
    /// <summary>
    /// Encryption codes accepted by SetEncryptionType range from 0 to 2. Value 1 has no constant
    /// but is legal: in BuildRnif20Message any non-zero value builds an inner payload part, and
    /// only value 2 also moves the service header inside it.
    /// </summary>
    private const int EncryptionNone = 0;
    private const int EncryptionPayloadContainer = 2;

    private PreambleHeader preamble = null;
    private DeliveryHeader deliveryHeader = null;
    private ServiceHeader serviceHeader = null;

    private CmsSigner signer = null;
    private MultipartBody httpMessage = null;
    private MimeMessage2 businessMessage = null;
    private MimeMessage2 payloadMessage = null;

    private byte[] signature = CryptoSettings.a;

    /// <summary>
    /// ResetState, which runs in the constructor, replaces this initial 2 with EncryptionNone
    /// unless that call throws.
    /// </summary>
    private int encryptionType = 2;

    private string serviceContent = "";
    private string outputDirectory = "";
    private string inputDirectory = "";

    private bool wrapContentIds = false;
    private bool prependCrlf = false;
    /// <summary>
    /// Defaults to 1, the 2.0 layout, and is not touched by ResetState.
    /// </summary>
    private int rnifVersion = 1;

    /// <summary>
    /// Holds the whole 1.1 binary object, both the one built by BuildRnif11Message and the one
    /// supplied for ReadRnif11Message. The 2.0 layout keeps its bytes in httpMessage instead.
    /// </summary>
    private byte[] rawMessage = CryptoSettings.a;
    private bool allowUnsignedResponse = true;
    private bool encryptionRequired = false;
    private bool signatureRequired = false;

    /// <summary>
    /// Set by ReadRnif20Message to the text of the XML part it reads as the service header, and
    /// later loaded into serviceHeader.
    /// </summary>
    private string payloadContentId = "";

    /// <summary>
    /// The signer receives "sha-256" through the same eO call that SetDigestAlgorithm uses, so that
    /// is the starting digest value. Any exception from the final ResetState is swallowed, which
    /// leaves the object usable even if resetting fails.
    /// </summary>
    public RnifMessageProcessor(object settings) : base(settings) {
      serviceHeader = new ServiceHeader(settings);
      deliveryHeader = new DeliveryHeader(settings);
      this.preamble = new PreambleHeader(settings);
      signer = new CmsSigner(null, settings);
      signer.eJ(true);
      signer.eO("sha-256");
      httpMessage = new MultipartBody(null, settings);
      httpMessage.H(true);
      businessMessage = new MimeMessage2(settings);
      businessMessage.H(true);
      try { ResetState(); } catch (Exception) {}
    }

    public ObjectList2 GetServiceAttachments() {
      ObjectList2 result = serviceHeader.wt();
      return result;
    }

    public string GetServiceContent() {
      string result = serviceContent;
      return result;
    }

    public int GetEncryptionType() {
      int result = this.encryptionType;
      return result;
    }

    public bool GetWrapContentIds() {
      bool result = wrapContentIds;
      return result;
    }

    public void SetWrapContentIds(bool value) {
      wrapContentIds = value;
    }

    public bool IsPreambleEnabled() {
      bool result = this.preamble.I();
      return result;
    }

    /// <summary>
    /// Sends the same flag to all three headers so they stay consistent whichever version is built.
    /// </summary>
    public void SetSignatureEnabled(bool value) {
      this.preamble.S(value);
      serviceHeader.R(value);
      deliveryHeader.W(value);
    }

    /// <summary>
    /// Validates on every read, so each versioned accessor throws PgpException 3004 when the stored
    /// version is out of range.
    /// </summary>
    private int GetRnifVersion() {
      ValidateRnifVersion();
      int result = rnifVersion;
      return result;
    }

    /// <summary>
    /// Validation runs before the value reaches the preamble, service and delivery headers, so an
    /// out-of-range value throws before any header receives it.
    /// </summary>
    public void SetRnifVersion(int value) {
      rnifVersion = value;
      ValidateRnifVersion();
      ((HeaderBase)this.preamble).S(value);
      serviceHeader.S(value);
      deliveryHeader.S(value);
    }

    public bool IsEncryptionRequired() {
      bool result = encryptionRequired;
      return result;
    }

    public void SetEncryptionRequired(bool value) {
      encryptionRequired = value;
    }

    public bool IsSignatureRequired() {
      bool result = signatureRequired;
      return result;
    }

    public void SetSignatureRequired(bool value) {
      signatureRequired = value;
    }

    public string GetDigestAlgorithm() {
      string result = signer.R();
      return result;
    }

    /// <summary>
    /// The signer's certificate list holds at most the single entry SetCertificate adds, so this
    /// returns that entry, or null when the list is empty.
    /// </summary>
    public Certificate GetChainCertificate() {
      Certificate result;
      if (signer.MF().Count == 0) {
        result = null;
      }
      else {
        result = (Certificate)signer.MF()[0];
      }
      return result;
    }

    public Certificate GetSignerCertificate() {
      Certificate result = signer.X();
      return result;
    }

    public Certificate GetDecryptionCertificate() {
      Certificate result = signer.O();
      return result;
    }

    public string GetHashAlgorithm() {
      string result = signer.MR();
      return result;
    }

    public bool IsContentSigned() {
      bool result = signer.ID();
      return result;
    }

    public void SetDetachedSignature(bool value) {
      signer.ec(value);
    }

    /// <summary>
    /// A null signature field is reported as CryptoSettings.a rather than null.
    /// </summary>
    public byte[] GetSignature() {
      byte[] result = signature != null ? signature : CryptoSettings.a;
      return result;
    }

    public string GetPreambleFormatVersion() {
      string result = this.preamble.p();
      return result;
    }

    public string GetPreambleName() {
      string result = this.preamble.k();
      return result;
    }

    public string GetPreambleValue() {
      string result = this.preamble.b();
      return result;
    }

    public string GetDeliveryName() {
      string result = deliveryHeader.p();
      return result;
    }

    /// <summary>
    /// For 2.0 the sender id comes from the delivery header and for 1.1 from the preamble.
    /// SetSenderIds writes both places.
    /// </summary>
    public string GetVersionedSenderId() {
      string result;
      if (GetRnifVersion() == RnifVersion20) {
        result = deliveryHeader.k();
      }
      else if (GetRnifVersion() == RnifVersion11) {
        result = this.preamble.X();
      }
      else {
        result = "";
      }
      return result;
    }

    /// <summary>
    /// For 2.0 the receiver id comes from the delivery header and for 1.1 from the service header.
    /// SetServiceReceiver writes both headers.
    /// </summary>
    public string GetVersionedReceiverId() {
      string result;
      if (GetRnifVersion() == RnifVersion20) {
        result = deliveryHeader.c();
      }
      else if (GetRnifVersion() == RnifVersion11) {
        result = serviceHeader.FU();
      }
      else {
        result = "";
      }
      return result;
    }

    public string GetServiceTimestamp() {
      string result = serviceHeader.FQ();
      return result;
    }

    public string GetServiceAction() {
      string result = serviceHeader.Fw();
      return result;
    }

    public string GetServiceProcessCode() {
      string result = serviceHeader.FF();
      return result;
    }

    public string GetServiceInstanceId() {
      string result = serviceHeader.FK();
      return result;
    }

    public string GetServiceVersion() {
      string result = serviceHeader.Fd();
      return result;
    }

    public string GetServiceSenderDuns() {
      string result = serviceHeader.FG();
      return result;
    }

    public string GetDeliveryValue() {
      string result = deliveryHeader.l();
      return result;
    }

    /// <summary>
    /// The timeout lives in the delivery header for 2.0 and in the service header for 1.1.
    /// </summary>
    public string GetVersionedTimeout() {
      string result;
      if (GetRnifVersion() == RnifVersion20) {
        result = deliveryHeader.N();
      }
      else if (GetRnifVersion() == RnifVersion11) {
        result = serviceHeader.wc();
      }
      else {
        result = "";
      }
      return result;
    }

    public string GetServiceReceiverDuns() {
      string result = serviceHeader.wH();
      return result;
    }

    public string GetDeliveryIdentifier() {
      string result = deliveryHeader.D();
      return result;
    }

    /// <summary>
    /// For 2.0 this is read from the delivery header and for 1.1 from the service header.
    /// </summary>
    public string GetVersionedDeliveryId() {
      string result;
      if (GetRnifVersion() == RnifVersion20) {
        result = deliveryHeader.X();
      }
      else if (GetRnifVersion() == RnifVersion11) {
        result = serviceHeader.O();
      }
      else {
        result = "";
      }
      return result;
    }

    public bool IsDeliveryEnabled() {
      bool result = deliveryHeader.W();
      return result;
    }

    public string GetServicePayloadId() {
      string result = serviceHeader.p();
      return result;
    }

    public bool IsServiceSigned() {
      bool result = serviceHeader.QO();
      return result;
    }

    public string GetServiceMessageType() {
      string result = serviceHeader.Qb();
      return result;
    }

    public string GetServiceStatus() {
      string result = serviceHeader.QY();
      return result;
    }

    public string GetServiceReason() {
      string result = serviceHeader.QE();
      return result;
    }

    public string GetServiceBody() {
      string result = serviceHeader.b();
      return result;
    }

    public bool IsServiceEncrypted() {
      bool result = serviceHeader.QX();
      return result;
    }

    public string GetServiceSignature() {
      string result = serviceHeader.QS();
      return result;
    }

    public string GetServiceTimeLimit() {
      string result = serviceHeader.Qt();
      return result;
    }

    public string GetServiceSourceUri() {
      string result = serviceHeader.E();
      return result;
    }

    public string GetServiceTargetUri() {
      string result = serviceHeader.X();
      return result;
    }

    public bool IsServiceAcknowledged() {
      bool result = serviceHeader.S();
      return result;
    }

    public string GetServiceMetadata() {
      string result = serviceHeader.t();
      return result;
    }

    public string GetServiceContentType() {
      string result = serviceHeader.c();
      return result;
    }

    public string GetServiceHash() {
      string result = serviceHeader.H();
      return result;
    }

    public string GetServiceCreatedOn() {
      string result = serviceHeader.QU();
      return result;
    }

    public string GetServiceExpiry() {
      string result = serviceHeader.QF();
      return result;
    }

    public string GetServiceLocale() {
      string result = serviceHeader.QG();
      return result;
    }

    /// <summary>
    /// The retry count is read from the service header for 2.0 and from the preamble for 1.1.
    /// SetVersionedRetryCount writes both.
    /// </summary>
    public int GetVersionedRetryCount() {
      int result;
      if (GetRnifVersion() == RnifVersion20) {
        result = serviceHeader.Qc();
      }
      else if (GetRnifVersion() == RnifVersion11) {
        result = this.preamble.V();
      }
      else {
        result = -1;
      }
      return result;
    }

    public string GetServiceCorrelationId() {
      string result = serviceHeader.QH();
      return result;
    }

    public string GetServiceOriginalId() {
      string result = serviceHeader.wU();
      return result;
    }

    public string GetServiceReplyTo() {
      string result = serviceHeader.wF();
      return result;
    }

    public string GetServiceRouting() {
      string result = serviceHeader.wG();
      return result;
    }

    public string GetServiceQualifier() {
      string result = serviceHeader.wO();
      return result;
    }

    public ObjectList2 GetServiceHeaders() {
      ObjectList2 result = serviceHeader.wb();
      return result;
    }

    public bool IsServiceTrusted() {
      bool result = serviceHeader.wY();
      return result;
    }

    public string GetServiceEndpoint() {
      string result = serviceHeader.wE();
      return result;
    }

    public string GetServiceCertificateId() {
      string result = serviceHeader.wX();
      return result;
    }

    public string GetServiceCompression() {
      string result = serviceHeader.wS();
      return result;
    }

    public void SetServiceContent(string value) {
      serviceContent = value;
    }

    /// <summary>
    /// Accepts 0, 1 or 2 and throws PgpException 3004 for anything else. For example, 3 is rejected
    /// and the current type is kept.
    /// </summary>
    public void SetEncryptionType(int value) {
      if ((value < 0) || (value > 2)) {
        throw new PgpException(3004, "Invalid encryption type value.");
      }
      this.encryptionType = value;
    }

    public void SetDigestName(string value) {
      signer.J(value);
    }

    /// <summary>
    /// Clears the list first, so the signer holds at most one certificate, and passing null leaves
    /// the list empty.
    /// </summary>
    public void SetCertificate(Certificate value) {
      signer.MF().Clear();
      if (value != null) {
        signer.MF().Add(value);
      }
    }

    /// <summary>
    /// A non-null certificate that fails the jB() check throws error 10223 before the signer sees
    /// it. Null skips the check and is passed straight to the signer, which is how ResetState
    /// clears it.
    /// </summary>
    public void SetSigningCertificate(Certificate value) {
      if (value != null && !value.jB()) {
        throw new PgpException(10223, "Certificate must have a private key.");
      }
      signer.X(value);
    }

    public void SetEncryptionCertificate(Certificate value) {
      signer.t(value);
    }

    public void SetDigestAlgorithm(string value) {
      signer.eO(value);
    }

    /// <summary>
    /// When StringHelper2.Ha returns true for the value, the call is ignored and the preamble keeps
    /// its previous state. The same guard is used by SetDeliveryValue and SetServiceTimestamp.
    /// </summary>
    public void SetPreambleValue(string value) {
      if (!StringHelper2.Ha(value)) {
        this.preamble.U(value, true);
      }
    }

    public void SetPreambleName(string value) {
      this.preamble.c(value);
    }

    public void SetPreambleFormat(string value) {
      this.preamble.k(value);
    }

    public void SetDeliveryValue(string value) {
      if (!StringHelper2.Ha(value)) {
        deliveryHeader.U(value, true);
      }
    }

    /// <summary>
    /// Returns the whole serialized message, not only a signature. For 1.1 it is the binary object
    /// in rawMessage; for 2.0 it is the body bytes httpMessage.BJ() yields after
    /// BuildRnif20Message.
    /// </summary>
    public byte[] GetRawSignature() {
      byte[] result;
      if (GetRnifVersion() == RnifVersion11) {
        result = rawMessage;
      }
      else {
        result = httpMessage.BJ();
      }
      return result;
    }

    /// <summary>
    /// Counterpart of GetRawSignature and the input for reading. It stores 1.1 bytes in rawMessage
    /// and hands 2.0 bytes to httpMessage for ParseMessage.
    /// </summary>
    public void SetRawMessage(byte[] value) {
      if (GetRnifVersion() == RnifVersion11) {
        rawMessage = value;
      }
      else {
        httpMessage.GH(value);
      }
    }

    /// <summary>
    /// Only the 2.0 layout has separate HTTP headers; 1.1 returns an empty string and
    /// SetHttpHeaders ignores its value.
    /// </summary>
    public string GetHttpHeaders() {
      string result;
      if (GetRnifVersion() == RnifVersion20) {
        result = httpMessage.Bc();
      }
      else {
        result = "";
      }
      return result;
    }

    public void SetHttpHeaders(string value) {
      if (GetRnifVersion() == RnifVersion20) {
        httpMessage.Ge(value);
      }
    }

    /// <summary>
    /// Writes the delivery header and the preamble so the sender id is present for either version;
    /// GetVersionedSenderId reads whichever matches.
    /// </summary>
    public void SetSenderIds(string value) {
      deliveryHeader.E(value);
      this.preamble.J(value);
    }

    public void SetServiceIdentity(string value) {
      deliveryHeader.V(value);
      serviceHeader.Ig(value);
    }

    public void SetServiceAction(string value) {
      serviceHeader.IA(value);
    }

    public void SetServiceInstanceId(string value) {
      serviceHeader.Ib(value);
    }

    public void SetServiceVersion(string value) {
      serviceHeader.IU(value);
    }

    public void SetDeliveryId(string value) {
      deliveryHeader.I(value);
    }

    /// <summary>
    /// Fills both the delivery and the service header with the same sender value.
    /// </summary>
    public void SetServiceSender(string value) {
      deliveryHeader.O(value);
      serviceHeader.IM(value);
    }

    public void SetServiceProcessCode(string value) {
      serviceHeader.II(value);
    }

    public void SetDeliveryReference(string value) {
      deliveryHeader.X(value);
    }

    public void SetServiceReceiver(string value) {
      deliveryHeader.N(value);
      serviceHeader.A(value);
    }

    public void SetDeliveryEnabled(bool value) {
      deliveryHeader.D(value);
    }

    public void SetServiceTimestamp(string value) {
      if (!StringHelper2.Ha(value)) {
        serviceHeader.U(value, true);
      }
    }

    public void SetServiceSigned(bool value) {
      serviceHeader.Z(value);
    }

    public void SetServiceMessageType(string value) {
      serviceHeader.MD(value);
    }

    public void SetServiceStatus(string value) {
      serviceHeader.MI(value);
    }

    public void SetServiceReason(string value) {
      serviceHeader.MA(value);
    }

    public void SetServiceBody(string value) {
      serviceHeader.b(value);
    }

    public void SetServiceEncrypted(bool value) {
      serviceHeader.Mb(value);
    }

    public void SetServiceSignature(string value) {
      serviceHeader.MU(value);
    }

    public void SetServiceTimeLimit(string value) {
      serviceHeader.MY(value);
    }

    public void SetServiceSourceUri(string value) {
      serviceHeader.Y(value);
    }

    public void SetServiceTargetUri(string value) {
      serviceHeader.N(value);
    }

    public void SetServiceAcknowledged(bool value) {
      serviceHeader.J(value);
    }

    public void SetServiceMetadata(string value) {
      serviceHeader.l(value);
    }

    public void SetServiceContentType(string value) {
      serviceHeader.X(value);
    }

    public void SetServiceHash(string value) {
      serviceHeader.O(value);
    }

    public void SetServiceCreatedOn(string value) {
      serviceHeader.H(value);
    }

    public void SetServiceExpiry(string value) {
      serviceHeader.F(value);
    }

    public void SetServiceLocale(string value) {
      serviceHeader.W(value);
    }

    /// <summary>
    /// Stores the count in both the service header and the preamble, since the getter reads one or
    /// the other depending on version.
    /// </summary>
    public void SetVersionedRetryCount(int value) {
      serviceHeader.MN(value);
      this.preamble.Y(value);
    }

    public void SetServiceCorrelationId(string value) {
      serviceHeader.MJ(value);
    }

    public void SetServiceOriginalId(string value) {
      serviceHeader.Ml(value);
    }

    public void SetServiceReplyTo(string value) {
      serviceHeader.MX(value);
    }

    public void SetServiceRouting(string value) {
      serviceHeader.MO(value);
    }

    public void SetServiceQualifier(string value) {
      serviceHeader.MH(value);
    }

    public void SetServiceTrusted(bool value) {
      serviceHeader.MF(value);
    }

    public void SetServiceEndpoint(string value) {
      serviceHeader.MR(value);
    }

    public void SetServiceCertificateId(string value) {
      serviceHeader.MZ(value);
    }

    public void SetServiceCompression(string value) {
      serviceHeader.ID(value);
    }

    public void SetServiceHeaderValue(string value) {
      serviceHeader.Is(value);
    }

    public void SetServiceRoutingValue(string value) {
      serviceHeader.IQ(value);
    }

    public void SetServiceKeyValue(string value) {
      serviceHeader.IK(value);
    }

    public string GetServiceName() {
      string result = serviceHeader.Y();
      return result;
    }

    /// <summary>
    /// The name goes to both the delivery header and the service header. GetServiceName reads it
    /// back only from the service header.
    /// </summary>
    public void SetServiceName(string value) {
      deliveryHeader.q(value);
      serviceHeader.U(value);
    }

    public bool IsUnsignedResponseAllowed() {
      bool result = allowUnsignedResponse;
      return result;
    }

    public void SetUnsignedResponseAllowed(bool value) {
      allowUnsignedResponse = value;
    }

    public string GetPayloadContentId() {
      string result = payloadContentId;
      return result;
    }

    private string CreateContentId(string cid) {
      string uniquePart = StringHelper2.aJ((int)((ArrayUtil.t() % 100000)));

      string result;
      if (wrapContentIds) {
        result = "<" + cid + ".IPWorksRNIF." + uniquePart + ".cid>";
      }
      else {
        result = cid + ".IPWorksRNIF." + uniquePart + ".cid";
      }
      return result;
    }

    /// <summary>
    /// Accepts only 0 and 1, matching the two version constants, and throws PgpException 3004
    /// otherwise.
    /// </summary>
    private void ValidateRnifVersion() {
      if (rnifVersion < 0 || rnifVersion >= 2) {
        throw new PgpException(3004, "Invalid RNIF version value.");
      }
    }

    /// <summary>
    /// Assembles the 2.0 layout in up to three layers. The outer payload container (boundary
    /// "boundary-IPWRNIF-Msg") always holds the preamble and delivery header parts. When encryption
    /// is non-zero, an inner container collects the remaining parts and becomes one extra part
    /// produced by the signer. The outer container is then either signed or wrapped as-is into
    /// httpMessage (boundary "boundary-IPWRNIF-HTTP-Body").
    /// </summary>
    private void BuildRnif20Message() {
      MultipartBody payloadContainer = new MultipartBody(null, base.x);

      string serviceHeaderContentId = CreateContentId("service-headers");
      string serviceContentContentId = CreateContentId("service-content");

      // This first pass runs before any part is built. It gives each attachment for which
      // StringHelper2.Ha rejects the id a generated one, for example "service-attachment0…" for
      // the first attachment.
      ObjectList2 additionalDocuments = serviceHeader.wt();
      for(int i=0;i<additionalDocuments.Count;i++) {
        MimePart2 attachment = (MimePart2)additionalDocuments[i];
        string contentId = attachment.b();
        if (StringHelper2.Ha(contentId)) {
          contentId = CreateContentId("service-attachment" + i);
          attachment.A(contentId);
        }
      }

      // The preamble and delivery header ids are generated inline. Only the service header and
      // service content ids are kept, because one of them becomes the inner payload's start id.
      MultipartPart preambleHeaderPart = new MultipartPart("Content-Type: application/XML\r\nContent-Location: RN-Preamble\r\nContent-Description: RosettaNet-Preamble-Header\r\nContent-ID: " + CreateContentId("preamble"), 3, this.preamble.U());
      MultipartPart deliveryHeaderPart = new MultipartPart("Content-Type: application/XML\r\nContent-Location: RN-Delivery-Header\r\nContent-Description: RosettaNet-Delivery-Header\r\nContent-ID: " + CreateContentId("delivery-header"), 3, deliveryHeader.U());
      MultipartPart serviceHeaderPart = new MultipartPart("Content-Type: application/XML\r\nContent-Location: RN-Service-Header\r\nContent-Description: RosettaNet-Service-Header\r\nContent-ID: " + serviceHeaderContentId, 3, ((HeaderBase)serviceHeader).U());
      MultipartPart serviceContentPart = new MultipartPart("Content-Type: application/XML; charset=utf-8\r\nContent-Location: RN-Service-Content\r\nContent-Description: RosettaNet-Service-Content\r\nContent-ID: " + serviceContentContentId, 3, StringHelper2.aY(serviceContent));

      payloadContainer.BE().Add(preambleHeaderPart);
      payloadContainer.BE().Add(deliveryHeaderPart);
      string payloadContentID = "";
      string payloadContentDescription = "";
      // With EncryptionNone the inner and outer containers are the same object, so every part
      // lands in the outer container in the order preamble, delivery, service header, content,
      // attachments.
      MultipartBody mainPart = payloadContainer;
      if (this.encryptionType != EncryptionNone) {
        mainPart = new MultipartBody(null, base.x);
      }

      // Type 2 puts the service header inside the protected payload, and the payload starts with
      // it. Type 1 leaves the service header in the outer container, and the payload starts with
      // the service content. ReadRnif20Message relies on these two orders when it decides which
      // decrypted part holds the header.
      if (this.encryptionType == EncryptionPayloadContainer) {
        payloadContentID = serviceHeaderContentId;
        payloadContentDescription = "Content-Description: This is the payload container.\r\n";

        mainPart.BE().Add(serviceHeaderPart);
      }
      else {
        payloadContentID = serviceContentContentId;
        payloadContentDescription = "Content-Description: This is the payload.\r\n";

        payloadContainer.BE().Add(serviceHeaderPart);
      }
      mainPart.BE().Add(serviceContentPart);

      for(int i=0;i<additionalDocuments.Count;i++) {
        MimePart2 attachment = (MimePart2)additionalDocuments[i];
        // Ids generated by CreateContentId are already bracketed when wrapping is on, so the
        // leading "<" check stops them being wrapped twice. For example, "a.cid" becomes "<a.cid>"
        // while "<a.cid>" is left unchanged.
        if (wrapContentIds && !attachment.b().StartsWith("<", System.StringComparison.Ordinal)) {
          attachment.N("<" + attachment.b() + ">");
        }
        else {
          attachment.N(attachment.b());
        }

        if (attachment.D().Length == 0 && attachment.ddd().Length > 0) {
          attachment.I(attachment.ddd(), true);
        }
        mainPart.BE().Add(attachment);
      }

      // The inner container is serialized first so its bytes can go to the signer together with
      // MIME headers whose start parameter names its first part. The signer's header text plus the
      // description, and the bytes read back from sizeInfo, form the part appended after the other
      // outer parts.
      if (this.encryptionType != EncryptionNone) {
        mainPart.A("boundary-IPWRNIF-Payload");
        mainPart.Z();

        string payloadMIMEHeaders = "MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/XML\";\r\n\tboundary=\"boundary-IPWRNIF-Payload\";\r\n\tstart=\"" + payloadContentID + "\"";

        CmsContentInfo contentInfo = new CmsContentInfo(mainPart.BJ());
        CmsAttributeSet sizeInfo = new CmsAttributeSet();

        signer.eU(payloadMIMEHeaders);
        signer.U(contentInfo);
        signer.m(sizeInfo);
        signer.D(false, false, true, 0);

        MultipartPart payloadPart = new MultipartPart(signer.MJ() + payloadContentDescription, 3, sizeInfo.N());
        payloadContainer.BE().Add(payloadPart);
      }

      payloadContainer.A("boundary-IPWRNIF-Msg");
      payloadContainer.Z();

      // httpMessage is rebuilt from scratch on every build; the BR() call comes before any part is
      // added to it.
      httpMessage.BR();

      httpMessage.A("boundary-IPWRNIF-HTTP-Body");
      httpMessage.l("multipart/related");

      // A signer certificate switches the outer body to the signed form. The serialized payload
      // container goes to the signer, the signer's MZ() result is kept as the signature, and the
      // HTTP Content-Type declares type "multipart/signed". Without a certificate, the container
      // bytes become the only body part and the type is "multipart/related".
      if (GetSignerCertificate() != null) {
        signer.O(true);

        CmsContentInfo contentInfo = new CmsContentInfo(payloadContainer.BJ());
        CmsAttributeSet sizeInfo = new CmsAttributeSet();

        signer.eU("MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\n");
        signer.U(contentInfo);
        signer.m(sizeInfo);
        signer.D(false, true, false, 0);

        signature = signer.MZ();

        httpMessage.BE().Add(new MultipartPart(signer.MJ() + "Content-Description: This is a Signed RosettaNet Business Message.\r\n", 3, sizeInfo.N()));
        httpMessage.Ge("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/signed\"");
      }
      else {
        httpMessage.BE().Add(new MultipartPart("MIME-Version: 1.0\r\nContent-Type: multipart/related;\r\n\ttype=\"application/xml\";\r\n\tboundary=\"boundary-IPWRNIF-Msg\"\r\nContent-Description: This is the RosettaNet Business Message.\r\n", 3, payloadContainer.BJ()));
        httpMessage.Ge("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"boundary-IPWRNIF-HTTP-Body\"; type=\"multipart/related\"");
      }
      // The flag comes from the PrependMessageWithCRLF setting handled in GetMessagePrefix, and it
      // is applied just before the final Z() call.
      httpMessage.Gb(prependCrlf);
      httpMessage.Z();
    }

    /// <summary>
    /// Loads the received 2.0 body into businessMessage. The HTTP entity must hold exactly one
    /// part, and a count above one throws error 3005. checkMIMEContentType controls both the two
    /// multipart/related checks and whether the preamble and delivery header are loaded from
    /// business parts 0 and 1.
    /// </summary>
    private void ParseRnif20Message(bool checkMIMEContentType) {
      httpMessage.Y();
      String contentType = httpMessage.BF();
      if (checkMIMEContentType && !StringHelper2.GM(contentType, "multipart/related")) {
        throw new PgpException(3005, "Unable to parse response: Invalid MIME content type header.");
      }

      String fullContentType = httpMessage.BU();

      if (httpMessage.BE().Count > 1) {
        throw new PgpException(3005, "Too many parts in MIME entity.");
      }

      String preliminaryPartContentType = httpMessage.GD(0).N();
      // When the single part is multipart/signed, its headers and body go to the signer, and
      // httpMessage is reloaded from that part and parsed again. After this, GD(0) refers to the
      // first part inside the signed structure. If unsigned responses are not allowed, the full
      // HTTP content type must also mention multipart/signed.
      if (StringHelper2.GM(preliminaryPartContentType, "multipart/signed")) {
        if (!allowUnsignedResponse && fullContentType.IndexOf("multipart/signed", System.StringComparison.Ordinal) < 0) {
          throw new PgpException(3005, "Unable to parse response: Invalid MIME content type header.");
        }

        signer.eW(httpMessage.GD(0).W());
        CmsContentInfo contentInfo = new CmsContentInfo(httpMessage.GD(0).Z());
        CmsAttributeSet sizeInfo = new CmsAttributeSet();

        signer.U(contentInfo);
        signer.m(sizeInfo);

        httpMessage.Ge(httpMessage.GD(0).W());
        httpMessage.GH(httpMessage.GD(0).Z());
        httpMessage.Y();
      }

      businessMessage.Ge(httpMessage.GD(0).W());
      businessMessage.GH(httpMessage.GD(0).Z());
      businessMessage.Y();

      contentType = businessMessage.BF();
      if (checkMIMEContentType) {
        if (!StringHelper2.GM(contentType, "multipart/related")) {
          throw new PgpException(3005, "Unable to parse response: Invalid MIME content type header.");
        }

        this.preamble.U(StringHelper2.aH(businessMessage.GD(0).Z()), false);
        deliveryHeader.U(StringHelper2.aH(businessMessage.GD(1).Z()), false);
      }
    }

    /// <summary>
    /// Reads the service header, content and attachments starting at business part 2, after the
    /// preamble and delivery header that ParseRnif20Message consumed. It must run after
    /// ParseRnif20Message, because it relies on the signer input and parts that parsing loaded.
    /// </summary>
    private void ReadRnif20Message() {
      int i = 2;
      payloadMessage = businessMessage;
      payloadContentId = "";

      String contentType = payloadMessage.GD(i).N();
      // httpMessage was reloaded from the signed part during parsing, so its content type here
      // tells whether the message arrived signed. An unsigned message throws error 1240 only when
      // signatureRequired is set.
      if (StringHelper2.GM(httpMessage.BF(), "multipart/signed")) {
        signer.I(false, true, false, signatureRequired);
      }
      else if (signatureRequired) {
        throw new PgpException(1240, "A signature was expected and not provided.");
      }

      signature = signer.MZ();

      bool unencryptedContentProcessed = false;
      // An application/XML part at index 2 is a service header left outside the protected payload,
      // as in the type 1 or unencrypted layout. Receiving it throws error 1240 when
      // encryptionRequired is set. Otherwise its text is kept, and the index moves to the next
      // part.
      if (StringHelper2.GM(contentType, "application/XML")) {
        if (encryptionRequired) {
          throw new PgpException(1240, "Encryption was expected, and an unencrypted message was received.");
        }
        payloadContentId = StringHelper2.aH(payloadMessage.GD(i++).Z());

        contentType = payloadMessage.GD(i).N();
        unencryptedContentProcessed = true;
      }

      // The protected part is passed to the signer, and its output is parsed as a new MimeMessage2
      // that replaces payloadMessage. Indexing restarts at 0. If the service header was already
      // read outside, part 0 is the content; otherwise part 0 is the service header and part 1 the
      // content, matching the two orders BuildRnif20Message writes.
      if (StringHelper2.GM(contentType, "application/pkcs7-mime")) {
        signer.eW(businessMessage.GD(i).W());
        CmsContentInfo contentInfo = new CmsContentInfo(businessMessage.GD(i).Z());
        CmsAttributeSet sizeInfo = new CmsAttributeSet();

        signer.U(contentInfo);
        signer.m(sizeInfo);
        signer.I(true, false, encryptionRequired, false);

        payloadMessage = new MimeMessage2(base.x);
        payloadMessage.GG(signer.MN());
        payloadMessage.GH(sizeInfo.N());
        payloadMessage.Y();

        i = 0;
        if (unencryptedContentProcessed) {
          contentType = payloadMessage.GD(i).N();
        }
        else {
          payloadContentId = StringHelper2.aH(payloadMessage.GD(i++).Z());
          contentType = payloadMessage.GD(i).N();
        }

        if (!StringHelper2.GM(contentType, "application/XML")) {
          throw new PgpException(3003, "Cannot find service header. The expected content type is: application/XML  but was: " + contentType);
        }
      }

      // At this point contentType must describe the service content part, otherwise error 3005 is
      // thrown. Every part after it goes to the service header's D call together with the combined
      // directory.
      if (!StringHelper2.GM(contentType, "application/XML")) {
        throw new PgpException(3005, "Unable to parse response: Invalid MIME content type header.");
      }
      SetServiceContent(StringHelper2.aH(payloadMessage.GD(i++).Z()));

      try {
        // Path.Combine returns outputDirectory alone when it is rooted; otherwise it is joined
        // under inputDirectory. The finally block replaces the message, index and path handed to
        // the service header even if loading throws.
        serviceHeader.D(payloadMessage, i, System.IO.Path.Combine(inputDirectory, outputDirectory));
        serviceHeader.U(payloadContentId, false);
      } finally {
        serviceHeader.D(null, 0, "");
      }
    }

    /// <summary>
    /// Parses the 1.1 binary object. Its layout is a 4-byte version, a 4-byte content length, the
    /// content, a 4-byte signature length and the signature. For a content length of 100, the
    /// object needs at least 108 bytes for the content and 112 to hold the signature length, and
    /// the signature starts at offset 112.
    /// </summary>
    private void ReadRnif11Message() {
      if (rawMessage == null || rawMessage.Length < 4 || StringHelper2.GK(rawMessage, 0) != 65792) {
        throw new PgpException(3009, "Invalid version number.");
      }

      if (rawMessage.Length < 8) {
        throw new PgpException(3010, "Unable get content length: Bad RosettaNet Object format.");
      }
      int contentLength = StringHelper2.GK(rawMessage, 4);

      if (rawMessage.Length < contentLength + 8) {
        throw new PgpException(3010, "Invalid content length: Bad RosettaNet Object format.");
      }

      string fullContent = Ascii.c(rawMessage, 8, contentLength);

      // The content is one MIME entity in text form. Everything before the first blank line
      // becomes its headers and the rest its body, and parts 0, 1 and 2 are read as preamble,
      // service header and service content.
      int separatorIndex = fullContent.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
      if (separatorIndex < 0) {
        throw new PgpException(3005, "Cannot find mime header: Invalid MIME.");
      }

      MultipartBody fullContentAsMIME = new MultipartBody(null, base.x);
      fullContentAsMIME.Ge(StringHelper2.Cg(fullContent, 0, separatorIndex));
      fullContentAsMIME.GH(StringHelper2.Gf(StringHelper2.Gb(fullContent, separatorIndex + 4), Ascii.q()));
      fullContentAsMIME.Y();

      this.preamble.U(Ascii.V(fullContentAsMIME.GD(0).Z()), false);
      serviceHeader.U(Ascii.V(fullContentAsMIME.GD(1).Z()), false);
      SetServiceContent(Ascii.V(fullContentAsMIME.GD(2).Z()));

      if (rawMessage.Length < contentLength + 12) {
        throw new PgpException(3010, "Unable get signature length: Bad RosettaNet Object format.");
      }
      int signatureLength = StringHelper2.GK(rawMessage, contentLength + 8);

      if (rawMessage.Length < signatureLength + contentLength + 12) {
        throw new PgpException(3010, "Invalid signature length: Bad RosettaNet Object format.");
      }

      // A zero signature length means the sender did not sign; the stored signature is then
      // cleared.
      if (signatureLength > 0) {
        // The signer receives the exact content bytes at offsets 8 to 8+contentLength and the
        // signature bytes that follow the signature length field, and its MZ() result becomes the
        // stored signature.
        signer.X(StringHelper2.W(rawMessage, 8, contentLength), StringHelper2.W(rawMessage, contentLength + 12, signatureLength));
        signature = signer.MZ();
      }
      else {
        signature = CryptoSettings.a;
        if (signatureRequired) {
          throw new PgpException(1240, "A signature was expected and not provided.");
        }
      }
    }

    /// <summary>
    /// Writes the same layout ReadRnif11Message reads. The content length counts the characters of
    /// the MIME header text plus the body bytes, and a zero signature length is written when no
    /// signer certificate is set, which the reader treats as unsigned.
    /// </summary>
    private void BuildRnif11Message() {
      ByteBuffer2 bb = new ByteBuffer2();
      MultipartBody fullContentAsMIME = new MultipartBody(null, base.x);

      MultipartPart preambleHeaderPart = new MultipartPart("Content-Type: Application/XML; RNSubType=\"preamble-header\"\r\nContent-Description: Preamble of business message", 3, this.preamble.U());
      MultipartPart serviceHeaderPart = new MultipartPart("Content-Type: Application/XML; RNSubType=\"service-header\"\r\nContent-Description: Service header of business message", 3, ((HeaderBase)serviceHeader).U());
      MultipartPart serviceContentPart = new MultipartPart("Content-Type: Application/XML; RNSubType=\"service-content\"\r\nContent-Description: Service content of business message", 3, StringHelper2.aY(serviceContent));

      fullContentAsMIME.BE().Add(preambleHeaderPart);
      fullContentAsMIME.BE().Add(serviceHeaderPart);
      fullContentAsMIME.BE().Add(serviceContentPart);

      fullContentAsMIME.Ge("MIME-Version: 1.0\r\nContent-Type: Multipart/Related;\r\n\tboundary=\"boundary-IPWRNIF-Msg\";\r\n\ttype=\"Application/x-RosettaNet\"\r\nContent-Description: RosettaNet business message");
      fullContentAsMIME.A("boundary-IPWRNIF-Msg");
      fullContentAsMIME.Z();

      bb.k(65792, 4);

      bb.k((fullContentAsMIME.Bc().Length + fullContentAsMIME.BJ().Length), 4);
      bb.l(fullContentAsMIME.Bc());
      bb.q(fullContentAsMIME.BJ());

      // The signature is computed over a buffer filled with the same header text and body bytes
      // that were just written after the length field, so it covers exactly the content span the
      // reader hands to the signer.
      if (GetSignerCertificate() != null) {
        ByteBuffer2 tempBuffer = new ByteBuffer2();
        tempBuffer.l(fullContentAsMIME.Bc());
        tempBuffer.q(fullContentAsMIME.BJ());

        byte[] messageSignature = signer.Fp(tempBuffer.b());

        bb.k(messageSignature.Length, 4);
        bb.q(messageSignature);
      }
      else {
        bb.k(0, 4);
      }
      rawMessage = bb.b();
    }

    /// <summary>
    /// Handles only the "PrependMessageWithCRLF" key and passes every other key to the base class.
    /// When ch.k() is true, the current flag is returned as text, such as "True"; otherwise the
    /// flag is set from ch.X() and an empty string is returned.
    /// </summary>
    protected internal override String GetMessagePrefix(ConfigReader ch) {
      string result;
      if (ch.U("PrependMessageWithCRLF")) {
        if (ch.k()) {
          result = string.Concat((object)prependCrlf);
        }
        else {
          prependCrlf = ch.X();
          result = "";
        }
      }
      else {
        result = base.GetMessagePrefix(ch);
      }
      return result;
    }

    public void BuildMessage() {
      if (GetRnifVersion() == RnifVersion11) {
        BuildRnif11Message();
      }
      else if (GetRnifVersion() == RnifVersion20) {
        BuildRnif20Message();
      }
    }

    /// <summary>
    /// For 1.1 there is nothing to parse separately, because ReadRnif11Message decodes the whole
    /// object itself.
    /// </summary>
    public void ParseMessage(bool checkMIMEContentType) {
      if (GetRnifVersion() == RnifVersion11) {
        return;
      }

      if (GetRnifVersion() == RnifVersion20) {
        ParseRnif20Message(checkMIMEContentType);
      }
    }

    public void ReadMessage() {
      if (GetRnifVersion() == RnifVersion11) {
        ReadRnif11Message();
      }
      else if (GetRnifVersion() == RnifVersion20) {
        ReadRnif20Message();
      }
    }

    /// <summary>
    /// Ensures a trailing separator, appending a backslash unless the value already ends in "/" or
    /// "\". For example, "out" becomes "out\", and null becomes "\" because string concatenation
    /// treats null as empty.
    /// </summary>
    public void SetOutputDirectory(string value) {
      if (value != null && (value.EndsWith("/", System.StringComparison.Ordinal) || value.EndsWith("\\", System.StringComparison.Ordinal))) {
        outputDirectory = value;
      }
      else {
        outputDirectory = value + "\\";
      }
    }

    public string GetOutputDirectory() {
      string result = outputDirectory;
      return result;
    }

    /// <summary>
    /// Applies the same trailing-separator rule as SetOutputDirectory; the two paths are combined
    /// when ReadRnif20Message loads attachments.
    /// </summary>
    public void SetInputDirectory(string value) {
      if (value != null && (value.EndsWith("/", System.StringComparison.Ordinal) || value.EndsWith("\\", System.StringComparison.Ordinal))) {
        this.inputDirectory = value;
      }
      else {
        this.inputDirectory = value + "\\";
      }
    }

    /// <summary>
    /// Clears the encryption type, both message buffers, the signer and its three certificates, all
    /// three headers, the attachment list and payloadContentId. The version, service content,
    /// signature, raw 1.1 bytes, directories and the required/allowed flags are left as they are.
    /// </summary>
    public void ResetState() {
      SetEncryptionType(EncryptionNone);
      httpMessage.c();
      businessMessage.c();
      signer.l();
      SetSigningCertificate(null);
      SetEncryptionCertificate(null);
      SetCertificate(null);
      this.preamble.dnv();
      deliveryHeader.dnv();
      serviceHeader.dnv();
      serviceHeader.wt().Clear();
      payloadContentId = "";
    }

  }
}
namespace QueryRewriting {
  using System;
  using System.IO;
  using System.Text;
  using System.Diagnostics.CodeAnalysis;

  /// <summary>
  /// A MultipartBody whose CreatePart override yields MimePart2 parts bound to this message, so the
  /// business and decrypted payload messages parsed in RnifMessageProcessor hold MimePart2 parts.
  /// </summary>
  internal sealed class MimeMessage2 : MultipartBody {
    public MimeMessage2(object settings) : base(null, settings) {}

    protected internal override MultipartPart CreatePart() {
      MultipartPart result = new MimePart2(false, this);
      return result;
    }
  }
}
