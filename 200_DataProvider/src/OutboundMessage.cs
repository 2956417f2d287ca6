/*
 * Holds outgoing message settings in a PgpMessageBuilder and the transferred headers and data in a
 * ResponseBuffer, and exposes both through named setters and a keyed GetAttribute switch. Each
 * setter forwards one value to the builder. WriteBuffer, AddHeaders and AddHeader fill the
 * response buffer, which the TransferredHeaders and TransferredData keys read back. The status
 * code, CRLF handling, expected version, response file and response-end flag live only in this
 * class. Only errors are relayed to a listener, and only when that listener is a StatusListener.
 */
using System;

namespace DataProvider {
internal sealed class OutboundMessage : ComponentBase {
  private int mode = 0;
  private int revision = 1;
  // '200' corresponds to an HTTP status code of 200 (OK)
  private int httpStatusCode = 200;
  /// <summary>
  /// Created in the constructor and never replaced, so every write and read in this class works on
  /// the same buffer instance.
  /// </summary>
  private ResponseBuffer responseBuffer = null;
  /// <summary>
  /// Starts as ByteConstants.DefaultKey and is only read here, as text, through the bare
  /// MessageDigest key.
  /// </summary>
  private byte [] messageDigest = ByteConstants.DefaultKey;
  /// <summary>
  /// Stays null unless the constructor's listener is a StatusListener; while it is null,
  /// ReportError does nothing.
  /// </summary>
  private StatusListener statusListener = null;
  private PgpMessageBuilder builder = null;
  /// <summary>
  /// normalizeCrlf, expectedVersion and useResponseEnd are only stored and reported through their
  /// GetAttribute keys in this class.
  /// </summary>
  private bool normalizeCrlf = false;
  private int expectedVersion = 0;
  /// <summary>
  /// Starts empty; a bare responseToFile read reports a null stored value as an empty string.
  /// </summary>
  private string responseFile = "";
  private bool useResponseEnd = false;

  /// <summary>
  /// The owner goes to both the base class and the builder, while a listener of any type other than
  /// StatusListener is ignored.
  /// </summary>
  public OutboundMessage(object listener, object owner): base (owner) {
    responseBuffer = new ResponseBuffer();
    builder = new PgpMessageBuilder(owner);
    if (listener is StatusListener)
      statusListener = (StatusListener)listener;
  } // OutboundMessage

  /// <summary>
  /// Looks up the name of the builder's current hash algorithm in AlgorithmTable; a bare
  /// SignatureAlgorithm read returns this.
  /// </summary>
  public string GetContentText() {
    String result = AlgorithmTable.GetName(builder.GetHashAlgorithm());
    return result;
  } // GetContentText

  public void SetSubject(string value) {
    builder.SetSignatureName(value);
  } // SetSubject

  public void SetSender(string value) {
    builder.SetSigningCertificateName(value);
  } // SetSender

  public void SetRecipient(string value) {
    builder.SetPreambleLocation(value);
  } // SetRecipient

  public void SetContentText(string value) {
    builder.SetPreambleAuthorityCode(value);
  } // SetContentText

  public void SetContentType(string value) {
    builder.SetPreambleVersionIdentifier(value);
  } // SetContentType

  public void SetCharset(string value) {
    builder.SetEnvelopeLocation(value);
  } // SetCharset

  public void SetBoundary(string value) {
    builder.SetEnvelopeTimeStamp(value);
  } // SetBoundary

  public void SetReplyTo(string value) {
    builder.SetEnvelopeDescription(value);
  } // SetReplyTo

  public void SetPriority(string value) {
    builder.SetEnvelopeSubject(value);
  } // SetPriority

  public void SetOrganization(string value) {
    builder.SetEnvelopeSender(value);
  } // SetOrganization

  public void SetReferences(string value) {
    builder.SetEnvelopeRecipient(value);
  } // SetReferences

  public void SetInReplyTo(string value) {
    builder.SetEnvelopeCharset(value);
  } // SetInReplyTo

  public void SetDispositionRequested(bool value) {
    builder.SetEnvelopeQuoted(value);
  } // SetDispositionRequested

  public void SetLanguage(string value) {
    builder.SetMimeHeaderValue(value);
  } // SetLanguage

  public void SetKeywords(string value) {
    builder.SetMimeDisposition(value);
  } // SetKeywords

  public void SetReadReceipt(bool value) {
    builder.SetMimeAsciiOnly(value);
  } // SetReadReceipt

  public void SetExpiry(string value) {
    builder.SetMimeMessageId(value);
  } // SetExpiry

  public void SetTimestamp(string value) {
    builder.SetMimeCharset(value);
  } // SetTimestamp

  public void SetCorrelationId(string value) {
    builder.SetMimeEncoding(value);
  } // SetCorrelationId

  public void SetCompressed(bool value) {
    builder.SetMimeSigned(value);
  } // SetCompressed

  public void SetEncoding(string value) {
    builder.SetMimeLanguage(value);
  } // SetEncoding

  public void SetFormat(string value) {
    builder.SetMimeFormat(value);
  } // SetFormat

  public void SetRouting(string value) {
    builder.SetRnifDocumentType(value);
  } // SetRouting

  public void SetChannel(string value) {
    builder.SetRnifSenderRole(value);
  } // SetChannel

  public void SetSigned(bool value) {
    builder.SetRnifAcknowledge(value);
  } // SetSigned

  public void SetProfile(string value) {
    builder.SetRnifReceiverRole(value);
  } // SetProfile

  public void SetVersionTag(string value) {
    builder.SetRnifProcessType(value);
  } // SetVersionTag

  public void SetLocale(string value) {
    builder.SetRnifPartnerId(value);
  } // SetLocale

  public void SetRegion(string value) {
    builder.SetRnifMessageId(value);
  } // SetRegion

  public void SetZone(string value) {
    builder.SetRnifTimeout(value);
  } // SetZone

  public void SetTag(string value) {
    builder.SetRnifRetryCount(value);
  } // SetTag

  public void SetPort(int value) {
    builder.SetRnifUsageCode(value);
  } // SetPort

  public void SetHost(string value) {
    builder.SetBodyPartName(value);
  } // SetHost

  public void SetPath(string value) {
    builder.SetBodyPartType(value);
  } // SetPath

  public void SetQuery(string value) {
    builder.SetBodyPartId(value);
  } // SetQuery

  public void SetFragment(string value) {
    builder.SetBodyPartLocation(value);
  } // SetFragment

  public void SetSecure(bool value) {
    builder.SetBodyPartAttachment(value);
  } // SetSecure

  public void SetUser(string value) {
    builder.SetBodyPartFormat(value);
  } // SetUser

  public void SetRealm(string value) {
    builder.SetBodyPartEncoding(value);
  } // SetRealm

  public void SetScope(string value) {
    builder.SetBodyPartCharset(value);
  } // SetScope

  /// <summary>
  /// Hands the raw bytes to the response buffer; TransferredData later returns them converted by
  /// StringHelper.BytesToString.
  /// </summary>
  public void WriteBuffer(byte [] value) {
    responseBuffer.SetContent(value);
  } // WriteBuffer

  public void AddHeaders(ItemList value) {
    responseBuffer.LoadSegments(value);
  } // AddHeaders

  /// <summary>
  /// Parses a raw header block into a new ItemList with HeaderBlock.ParseHeaders and loads it
  /// through AddHeaders, so both header entry points end in ResponseBuffer.LoadSegments.
  /// </summary>
  public void AddHeader(string value) {
    ItemList headers = new ItemList();
    HeaderBlock.ParseHeaders(headers, value);
    AddHeaders(headers);
  } // AddHeader

  /// <summary>
  /// A bare key returns a setting as text, a key with a value stores it and returns an empty
  /// string, and unmatched keys go to base.GetAttribute. MessageDigest, TransferredHeaders,
  /// TransferredData, ParsedServiceHeader and AttachmentFilename are read-only. A value given to
  /// MessageDigest or AttachmentFilename falls through to the base class.
  /// </summary>
  protected internal override string GetAttribute(ConfigEntry entry) {
    AttachmentPart part;
    string result = "";

    if (entry.KeyIs("AttachmentOutputPath")) {
      if (entry.IsBareKey())
        result = builder.GetOutputDirectory();
      else
        builder.SetOutputDirectory(entry.GetValue());
    } // if

    else if (entry.KeyIs("MessageDigest") && entry.IsBareKey())
      result = StringHelper.BytesToString(messageDigest);

    else if (entry.KeyIs("SignatureAlgorithm")) {
      // A write stores the algorithm name as given, while a read goes through GetContentText and
      // AlgorithmTable.
      if (entry.IsBareKey())
        result = GetContentText();
      else
        builder.SetHashAlgorithmName(entry.GetValue());
    } // if

    else if (entry.KeyIs("NormalizeCRLF")) {
      if (entry.IsBareKey())
        result = string.Concat((object)normalizeCrlf);
      else
        normalizeCrlf = entry.GetBoolean();
    } // if

    else if (entry.KeyIs("ContentIdWithBrackets")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetIncludeTimestamp());
      else
        builder.SetIncludeTimestamp(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("IncludePrologueAndDTD")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetPreambleDeclaration());
      else
        builder.SetDeclarationMode(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("TransferredHeaders")) {
      // The header list is rendered with its own ToString; a value given with this key is ignored
      // and "" is returned.
      if (entry.IsBareKey())
        result = responseBuffer.GetSegments().ToString();
    } // if

    else if (entry.KeyIs("TransferredData")) {
      if (entry.IsBareKey())
        result = StringHelper.BytesToString(responseBuffer.GetContent());
    } // if

    else if (entry.KeyIs("HTTPStatusCode")) {
      // GetInt parses the written value, so writing 404 makes a later bare read return "404";
      // before any write the read returns "200".
      if (entry.IsBareKey())
        result = string.Concat((object)this.httpStatusCode);
      else
        this.httpStatusCode = entry.GetInt();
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

    else if (entry.KeyIs("ExpectedVersion")) {
      if (entry.IsBareKey())
        result = string.Concat((object)this.expectedVersion);
      else
        this.expectedVersion = entry.GetInt();
    } // if

    else if (entry.KeyIs("AllowDifferentContentType")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetIsFormatted());
      else
        builder.SetIsFormatted(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("RequireEncryption")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetUseSignature());
      else
        builder.SetUseSignature(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("RequireSignature")) {
      if (entry.IsBareKey())
        result = string.Concat((object)builder.GetUseEncryption());
      else
        builder.SetUseEncryption(entry.GetBoolean());
    } // if

    else if (entry.KeyIs("responseToFile")) {
      // GetRawValue keeps the entry's raw text; a null stored value is reported as an empty string
      // on read.
      if (entry.IsBareKey())
        result = this.responseFile ?? "";
      else
        this.responseFile = entry.GetRawValue();
    } // if

    else if (entry.KeyIs("ParsedServiceHeader")) {
      // Read-only; a null status message is reported as an empty string.
      if (entry.IsBareKey())
        result = builder.GetStatusMessage() ?? "";
    } // if

    else if (entry.KeyIs("AttachmentFilename") && entry.IsBareKey()) {
      // ParseIndex gives the entry's index into the builder's MIME header collection, and that
      // element is cast to AttachmentPart; a null element yields an empty file name.
      part = (AttachmentPart)builder.GetMimeHeaders()[entry.ParseIndex()];
      result = (part == null)? "": part.GetFileName();
    } // if

    else if (entry.KeyIs("UseResponseEnd")) {
      if (entry.IsBareKey())
        result = string.Concat((object)useResponseEnd);
      else
        useResponseEnd = entry.GetBoolean();
    } // if

    else
      result = base.GetAttribute(entry);

    return result;
  } // GetAttribute

  /// <summary>
  /// The only event this class forwards; without a StatusListener the error is dropped.
  /// </summary>
  public override void ReportError(int code, string message) {
    if (statusListener != null)
      statusListener.OnError(code, message);
  } // ReportError
} // OutboundMessage
} // DataProvider
