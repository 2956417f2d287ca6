/*
 * Adapts two PgpMessageBuilder instances to a transport component. The one-line setters each
 * forward a single value to the primary builder. GetAttribute is a keyed switch that reads or
 * writes settings, and the Report methods relay events to an optional listener. The primary
 * builder carries nearly every setting. The reply builder receives only the
 * AllowDifferentContentType, RequireEncryption and RequireSignature options, plus writes of
 * ContentIdWithBrackets. Both builders are created in the constructor before Reset runs, and Reset
 * puts the primary builder and the file and header options back to their starting values.
 */
using System.Security.Cryptography.X509Certificates;

namespace DataProvider {
internal sealed class InboundMessage : DnsHttpTransportBase {
  private int mode = 0;
  private int revision = 1;
  /// <summary>
  /// Set only when the constructor's listener is an EventListener; while it is null, every Report
  /// method below does nothing.
  /// </summary>
  private EventListener eventListener = null;
  private ItemList requestItems = new ItemList();
  private ItemList responseItems = new ItemList();
  /// <summary>
  /// Primary builder: every named setter in this class and most GetAttribute keys read or write it.
  /// </summary>
  private PgpMessageBuilder builder = null;
  /// <summary>
  /// Reply-side builder. Only a ContentIdWithBrackets write and the AllowDifferentContentType,
  /// RequireEncryption and RequireSignature keys touch it, and Reset leaves it as it is.
  /// </summary>
  private PgpMessageBuilder replyBuilder = null;
  private CertStoreSettings signerCertStore = null;
  private CertStoreSettings recipientCertStore = null;
  private CertStoreSettings sslCertStore = null;
  /// <summary>
  /// Defaults to true and is only stored and reported through the UseSignerCert key, so a bare read
  /// returns "True" until a value is written.
  /// </summary>
  private bool useSignerCert = true;
  /// <summary>
  /// Null until set through PostToFile, and null again after Reset; a bare PostToFile read returns
  /// the field as is, so the result can be null rather than an empty string.
  /// </summary>
  private string postToFile = null;
  private bool includeHeaders = true;

  public InboundMessage(object listener, object owner): base(listener, owner) {
    // The builders must exist before Reset runs because Reset calls builder.Reset. An
    // ArchiveException thrown by that first Reset is swallowed so construction still completes.
    builder = new PgpMessageBuilder(owner);
    this.replyBuilder = new PgpMessageBuilder(owner);
    try {
      this.Reset();
    }
    catch (ArchiveException) {
    } // catch
    // A listener of any other type leaves eventListener null, which silences all the Report
    // overrides.
    if (listener is EventListener)
      eventListener = (EventListener)listener;
  } // InboundMessage

  public void SetSourceName(string value) {
    builder.SetSignatureName(value);
  } // SetSourceName

  public void SetSenderId(string value) {
    builder.SetSigningCertificateName(value);
  } // SetSenderId

  /// <summary>
  /// The hash name goes through EdiHelpers.NormalizeHashName before it reaches the builder; the
  /// other setters here forward their value unchanged.
  /// </summary>
  public void SetEncodedContent(string value) {
    builder.SetHashAlgorithmName(EdiHelpers.NormalizeHashName(value));
  } // SetEncodedContent

  public void SetRecipientId(string value) {
    builder.SetPreambleLocation(value);
  } // SetRecipientId

  public void SetStatus(string value) {
    builder.SetPreambleAuthorityCode(value);
  } // SetStatus

  public void SetPartnerId(string value) {
    builder.SetPreambleVersionIdentifier(value);
  } // SetPartnerId

  public void SetPartnerName(string value) {
    builder.SetEnvelopeLocation(value);
  } // SetPartnerName

  public void SetRoutingKey(string value) {
    builder.SetEnvelopeTimeStamp(value);
  } // SetRoutingKey

  public void SetSignature(string value) {
    builder.SetEnvelopeDescription(value);
  } // SetSignature

  public void SetCertificate(string value) {
    builder.SetEnvelopeSubject(value);
  } // SetCertificate

  public void SetDigest(string value) {
    builder.SetEnvelopeSender(value);
  } // SetDigest

  public void SetAlgorithm(string value) {
    builder.SetEnvelopeRecipient(value);
  } // SetAlgorithm

  public void SetTimeout(string value) {
    builder.SetEnvelopeCharset(value);
  } // SetTimeout

  public void SetAckRequested(bool value) {
    builder.SetEnvelopeQuoted(value);
  } // SetAckRequested

  public void SetHeaderName(string value) {
    builder.SetMimeHeaderValue(value);
  } // SetHeaderName

  public void SetHeaderValue(string value) {
    builder.SetMimeDisposition(value);
  } // SetHeaderValue

  public void SetCompressedFlag(bool value) {
    builder.SetMimeAsciiOnly(value);
  } // SetCompressedFlag

  public void SetMimeType(string value) {
    builder.SetMimeMessageId(value);
  } // SetMimeType

  public void SetCharsetName(string value) {
    builder.SetMimeCharset(value);
  } // SetCharsetName

  public void SetDescription(string value) {
    builder.SetMimeEncoding(value);
  } // SetDescription

  public void SetPersistent(bool value) {
    builder.SetMimeSigned(value);
  } // SetPersistent

  public void SetRetentionPolicy(string value) {
    builder.SetMimeLanguage(value);
  } // SetRetentionPolicy

  public void SetPriorityLevel(string value) {
    builder.SetMimeFormat(value);
  } // SetPriorityLevel

  public void SetDeliveryMode(string value) {
    builder.SetRnifDocumentType(value);
  } // SetDeliveryMode

  public void SetEndpointUrl(string value) {
    builder.SetRnifSenderRole(value);
  } // SetEndpointUrl

  public void SetVerified(bool value) {
    builder.SetRnifAcknowledge(value);
  } // SetVerified

  public void SetIssuer(string value) {
    builder.SetRnifReceiverRole(value);
  } // SetIssuer

  public void SetSerialNumber(string value) {
    builder.SetRnifProcessType(value);
  } // SetSerialNumber

  public void SetValidityPeriod(string value) {
    builder.SetRnifPartnerId(value);
  } // SetValidityPeriod

  public void SetFingerprint(string value) {
    builder.SetRnifMessageId(value);
  } // SetFingerprint

  public void SetKeyName(string value) {
    builder.SetRnifTimeout(value);
  } // SetKeyName

  public void SetKeyAlias(string value) {
    builder.SetRnifRetryCount(value);
  } // SetKeyAlias

  public void SetKeySize(int value) {
    builder.SetRnifUsageCode(value);
  } // SetKeySize

  public void SetNonce(string value) {
    builder.SetBodyPartName(value);
  } // SetNonce

  public void SetSalt(string value) {
    builder.SetBodyPartType(value);
  } // SetSalt

  public void SetIterations(string value) {
    builder.SetBodyPartId(value);
  } // SetIterations

  public void SetVector(string value) {
    builder.SetBodyPartLocation(value);
  } // SetVector

  public void SetLocked(bool value) {
    builder.SetBodyPartAttachment(value);
  } // SetLocked

  public void SetLabel(string value) {
    builder.SetBodyPartFormat(value);
  } // SetLabel

  public void SetGroup(string value) {
    builder.SetBodyPartEncoding(value);
  } // SetGroup

  public void SetOwner(string value) {
    builder.SetBodyPartCharset(value);
  } // SetOwner

  /// <summary>
  /// A bare key reads a setting and returns it as text; a key carrying a value writes it and
  /// returns the empty string that result starts as. Keys are tested in order and the first match
  /// wins. MessageDigest and HTTPStatusLine test KeyIs together with IsBareKey, so with a value
  /// they fall through to base.GetAttribute. RequestHeaders and RequestBody match either way and
  /// simply return "" when given a value.
  /// </summary>
  protected internal override string GetAttribute(ConfigEntry entry) {
    string result = "";
    if (entry.KeyIs("MessageDigest") && entry.IsBareKey())
      result = StringHelper.BytesToString(builder.GetBinaryOutput());
    else if (entry.KeyIs("PrependMessageWithCRLF"))
      result = builder.BuildHeaderPrefix(entry);
    else if (entry.KeyIs("HTTPStatusLine") && entry.IsBareKey())
      result = GetStatusLine();
    else if (entry.KeyIs("ContentIdWithBrackets")) {
      // string.Concat on a boxed bool yields "True" or "False"; the same conversion turns every
      // bool and int read below into text.
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetIncludeTimestamp());
      else {
        // The write goes to both builders so the reply builder carries the same setting, while a
        // read reports only the primary builder's value.
        builder.SetIncludeTimestamp(entry.GetBoolean());
        this.replyBuilder.SetIncludeTimestamp(entry.GetBoolean());
      } // else
    } // if

    else if (entry.KeyIs("IncludePrologueAndDTD")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetPreambleDeclaration());
      else
        builder.SetDeclarationMode(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("FreeFormTextAttribute")) {
      // A null boundary from the builder is reported as an empty string.
      if (entry.IsBareKey())
        result = builder.GetBoundary() ?? "";
      else
        builder.SetEnvelopeName(entry.GetValue());
    } // if

    else if (entry.KeyIs("RequestHeaders")) {
      // Read-only: a value given with this key is ignored and the empty string is returned.
      if (entry.IsBareKey())
        result = builder.GetEncryptedText();
    } // else if

    else if (entry.KeyIs("RequestBody")) {
      // Also read-only; the builder's encrypted bytes are turned into text with
      // StringHelper.BytesToString.
      if (entry.IsBareKey())
        result = StringHelper.BytesToString(builder.GetEncryptedBytes());
    } // if

    else if (entry.KeyIs("AuthScheme")) {
      // Read and write go through GetAuthScheme and SetAuthScheme rather than the builder, and a
      // written value is taken as an int through GetInt.
      if (entry.IsBareKey())
        result = string.Concat((object)GetAuthScheme());
      else
        this.SetAuthScheme(entry.GetInt());
    } // if

    else if (entry.KeyIs("Password")) {
      // User and Password are kept through this class's own GetPassword/SetPassword and
      // GetUser/SetUser, not through either builder.
      if (entry.IsBareKey())
        result = GetPassword();
      else
        this.SetPassword(entry.GetValue());
    } // if

    else if (entry.KeyIs("User")) {
      if (entry.IsBareKey())
        result = GetUser();
      else
        SetUser(entry.GetValue());
    } // if

    else if (entry.KeyIs("ApplyBase64Encoding")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetSignatureHeaderEnabled());
      else
        builder.SetAsciiArmor(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("GlobalProcessCode")) {
      if (entry.IsBareKey())
        result = builder.GetBodyCharset();
      else
        builder.SetBodyPartDescription(entry.GetValue());
    } // if

    else if (entry.KeyIs("FromPartnerClassificationCode")) {
      if (entry.IsBareKey())
        result = builder.GetBodyEncoding();
      else
        builder.SetMimeBoundary(entry.GetValue());
    } // if

    else if (entry.KeyIs("ToPartnerClassificationCode")) {
      if (entry.IsBareKey())
        result = builder.GetContentTransferEncoding();
      else
        builder.SetMimeVersion(entry.GetValue());
    } // if

    else if (entry.KeyIs("TimeToAcknowledgeAcceptance")) {
      if (entry.IsBareKey())
        result = builder.GetSignedHeader();
      else
        builder.SetBodyPartSubject(entry.GetValue());
    } // if

    else if (entry.KeyIs("TimeToAcknowledgeReceipt")) {
      if (entry.IsBareKey())
        result = builder.GetEncryptedHeader();
      else
        builder.SetBodyPartSender(entry.GetValue());
    } // if

    else if (entry.KeyIs("TimeToPerform")) {
      if (entry.IsBareKey())
        result = builder.GetDispositionHeader();
      else
        builder.SetBodyPartRecipient(entry.GetValue());
    } // if

    else if (entry.KeyIs("TransactionCode")) {
      if (entry.IsBareKey())
        result = builder.GetContentDescription();
      else
        builder.SetContentTypeHeader(entry.GetValue());
    } // if

    else if (entry.KeyIs("TransactionId")) {
      if (entry.IsBareKey())
        result = builder.GetFileDescription();
      else
        builder.SetContentSubtype(entry.GetValue());
    } // if

    else if (entry.KeyIs("AllowDifferentContentType")) {
      // This key and the two after it act on the reply builder only, so the primary builder's
      // matching flags are unaffected by them.
      if (entry.IsBareKey())
        result = string.Concat((object)this.replyBuilder.GetIsFormatted());
      else
        this.replyBuilder.SetIsFormatted(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("UseSignerCert")) {
      if (entry.IsBareKey())
        result = string.Concat((object)this.useSignerCert);
      else
        this.useSignerCert = entry.GetBoolean();
    } // if

    else if (entry.KeyIs("RequireEncryption")) {
      if (entry.IsBareKey())
        result = string.Concat((object)this.replyBuilder.GetUseSignature());
      else
        this.replyBuilder.SetUseSignature(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("RequireSignature")) {
      if (entry.IsBareKey())
        result = string.Concat((object)this.replyBuilder.GetUseEncryption());
      else
        this.replyBuilder.SetUseEncryption(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("PostToFile")) {
      // GetRawValue is used rather than GetValue, so the stored path is the entry's raw text.
      if (entry.IsBareKey())
        result = this.postToFile;
      else
        this.postToFile = entry.GetRawValue();
    } // if

    else if (entry.KeyIs("IncludeHeaders")) {
      // Writes an explicit "True" or "False", the same text string.Concat gives for the other bool
      // keys.
      if (entry.IsBareKey())
        result = includeHeaders? "True": "False";
      else
        this.includeHeaders = entry.GetBoolean();
    } // if

    else
      result = base.GetAttribute(entry);
    return result;
  } // GetAttribute

  /// <summary>
  /// Restores the primary builder and the post-to-file and include-headers options. replyBuilder
  /// and useSignerCert keep their values, and base.Reset is not called here.
  /// </summary>
  public override void Reset() {
    builder.Reset();
    this.postToFile = null;
    this.includeHeaders = true;
  } // Reset

  /// <summary>
  /// Each Report override forwards its arguments unchanged to the matching EventListener callback,
  /// or drops them when no listener was supplied.
  /// </summary>
  public override void ReportWarning(int code, string message) {
    if (eventListener != null)
      eventListener.OnWarning(code, message);
  } // ReportWarning

  public override void ReportNotice(int code, string message) {
    if (eventListener != null)
      eventListener.OnNotice(code, message);
  } // ReportNotice

  public override void ReportFlags(string text, bool [] flags) {
    if (eventListener != null)
      eventListener.OnFlags(text, flags);
  } // ReportFlags

  /// <summary>
  /// Besides needing a listener, dispatch events are passed on only while the inherited
  /// activeSession is null; while a session is set they are dropped.
  /// </summary>
  public override void ReportDispatch(string category, string name, string value, string source, string detail, bool flag) {
    if (eventListener != null && activeSession == null)
      eventListener.OnDispatch(category, name, value, source, detail, flag);
  } // ReportDispatch

  public override void ReportPayload(int kind, long position, int percent, byte [] data) {
    if (eventListener != null)
      eventListener.OnPayload(kind, position, percent, data);
  } // ReportPayload

  public override void ReportText(string text) {
    if (eventListener != null)
      eventListener.OnText(text);
  } // ReportText

  public override void ReportBytes(byte [] data, string name, string type, string source, bool [] flags) {
    if (eventListener != null)
      eventListener.OnBytes(data, name, type, source, flags);
  } // ReportBytes

  public override void ReportError(int code, string message) {
    if (eventListener != null)
      eventListener.OnError(code, message);
  } // ReportError
} // InboundMessage
} // DataProvider
