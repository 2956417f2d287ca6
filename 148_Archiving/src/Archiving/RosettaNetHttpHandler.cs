/*
 * Holds one inbound HTTP request and one RNIF message object, and moves data from the first into
 * the second. Raw bytes arrive through SetRawRequest or ReadStreamToRequest.
 * ApplyNormalizationAndValidate, or ValidateRequestVersion alone, then works out the protocol
 * version and response mode from headers or configuration and hands the headers and body to the
 * message to parse. LoadEnvironment copies this object's settings into the message and parses it,
 * keeping the resulting bytes for the MessageDigest setting. SendResponse builds a reply and
 * writes it to the configured file. Most public getters and setters delegate straight to the
 * message, and GetConfigValue maps named settings onto the message or onto local fields.
 */
using System;

using System.Globalization;


namespace Archiving {

    internal sealed class RosettaNetHttpHandler : NativeBaseClient
    {


        /// <summary>
        /// Response mode taken from x-RN-Response-Type: 0 for "sync", 1 for "async". It is only
        /// updated when rnVersion is 1, so for version 0 requests it keeps its previous value.
        /// </summary>
        private int responseMode = 0;
        /// <summary>
        /// Internal version index: 0 for RosettaNet/V01.01 and 1 for RosettaNet/V02.00. It starts
        /// at 1 and is reassigned on every successful ValidateRequestVersion call.
        /// </summary>
        private int rnVersion = 1;
        /// <summary>
        /// Status code that is only stored and returned through the HTTPStatusCode setting.
        /// </summary>
        private int httpStatusCode = 200;
        /// <summary>
        /// Buffer for the inbound request. Most request-reading methods first check IsLoaded and
        /// throw error 3001 when nothing has been read.
        /// </summary>
        private HttpRequestData request = null;
        /// <summary>
        /// Starts as the shared empty array and is replaced by the parsed message bytes in
        /// LoadEnvironment. The MessageDigest setting exposes it as text.
        /// </summary>
        private byte[] messageDigest = AuthenticatorBase.EmptyBytes;
        /// <summary>
        /// Receives errors forwarded by OnError. It stays null unless the constructor's owner
        /// argument is a ClientBase.
        /// </summary>
        private ClientBase owner = null;
        private RnifMessage message = null;
        private bool normalizeCrlf = false;
        /// <summary>
        /// 0 means detect the version from request headers. 1 forces rnVersion 0 and 2 forces
        /// rnVersion 1. Any other value makes ValidateRequestVersion throw 3004.
        /// </summary>
        private int expectedVersion = 0;
        /// <summary>
        /// Target file for SendResponse. It must be non-empty there or error 721 is raised, and
        /// Reset sets it back to empty.
        /// </summary>
        private string responseToFile = "";
        /// <summary>
        /// Only stored, read back through the UseResponseEnd setting, and cleared by Reset.
        /// </summary>
        private bool useResponseEnd = false;

        /// <summary>
        /// Creates a fresh request buffer and message bound to the same context that the base class
        /// receives. The owner is kept only when it is a ClientBase, so any other object, including
        /// null, leaves error forwarding off.
        /// </summary>
        public RosettaNetHttpHandler(object owner, object context) : base(context)
        {
            this.request = new HttpRequestData();
            this.message = new RnifMessage(context);
            if (owner is ClientBase)
            {
                this.owner = (ClientBase)owner;
            }
        }

        /// <summary>
        /// Returns the message's service part list. SetHeaderAt and the AttachmentFilename setting
        /// index into this same list and cast its elements to AttachmentPart.
        /// </summary>
        public ObjectList GetHeaderCollection()
        {
            ObjectList result = this.message.GetServiceParts();
            return result;
        }

        public string GetPartnerId()
        {
            string result = this.message.GetServiceName();
            return result;
        }

        public int GetRetryCount()
        {
            int result = this.message.GetEncryptionType();
            return result;
        }

        public int GetResponseMode()
        {
            int result = this.responseMode;
            return result;
        }

        public int GetRnVersion()
        {
            int result = this.rnVersion;
            return result;
        }

        public string GetProcessCode()
        {
            string result = this.message.GetDigestAlgorithm();
            return result;
        }

        public KeyMaterial GetFromRole()
        {
            KeyMaterial result = this.message.GetEncryptingCertificate();
            return result;
        }

        /// <summary>
        /// Runs the message's signer name through AlgorithmNames.ToDisplayName. A read of the
        /// SignatureAlgorithm setting returns this same value.
        /// </summary>
        public string GetMessageBody()
        {
            string result = AlgorithmNames.ToDisplayName(this.message.GetSignerName());
            return result;
        }

        public KeyMaterial GetToRole()
        {
            KeyMaterial result = this.message.GetSigningCertificate();
            return result;
        }

        public KeyMaterial GetDocumentRole()
        {
            KeyMaterial result = this.message.GetFirstCertificate();
            return result;
        }

        public string GetServiceHeaderText()
        {
            string result = this.message.GetPreambleId();
            return result;
        }

        public string GetPipCode()
        {
            string result = this.message.GetPreambleLocation();
            return result;
        }

        public string GetActionCode()
        {
            string result = this.message.GetPreambleType();
            return result;
        }

        public string GetTransactionId()
        {
            string result = this.message.GetDeliveryId();
            return result;
        }

        public string GetSenderDuns()
        {
            string result = this.message.GetDeliveryValue();
            return result;
        }

        public string GetReceiverDuns()
        {
            string result = this.message.GetDeliveryTarget();
            return result;
        }

        public string GetPipVersion()
        {
            string result = this.message.GetDeliveryContentId();
            return result;
        }

        public string GetSignatureAlgorithm()
        {
            string result = this.message.GetDeliveryReference();
            return result;
        }

        public string GetMessageId()
        {
            string result = this.message.GetDeliveryTimestamp();
            return result;
        }

        public string GetTimestamp()
        {
            string result = this.message.GetDeliveryDescription();
            return result;
        }

        public bool IsEncrypted()
        {
            bool result = this.message.IsDeliveryFlagSet();
            return result;
        }

        public string GetDocumentType()
        {
            string result = this.message.GetServiceStatus();
            return result;
        }

        public string GetContentId()
        {
            string result = this.message.GetServiceHeaderText();
            return result;
        }

        public bool IsSigned()
        {
            bool result = this.message.IsServiceFlagSet();
            return result;
        }

        public string GetProcessInstanceId()
        {
            string result = this.message.GetServiceCorrelation();
            return result;
        }

        public string GetServiceContentText()
        {
            string result = this.message.GetServiceNotice();
            return result;
        }

        public string GetSenderAddress()
        {
            string result = this.message.GetServiceReason();
            return result;
        }

        public bool HasAttachments()
        {
            bool result = this.message.IsServiceAcknowledged();
            return result;
        }

        public string GetAttachmentName()
        {
            string result = this.message.GetServiceSignature();
            return result;
        }

        public string GetReceiverAddress()
        {
            string result = this.message.GetServiceEncoding();
            return result;
        }

        public string GetSenderContact()
        {
            string result = this.message.GetServiceLanguage();
            return result;
        }

        public string GetReceiverContact()
        {
            string result = this.message.GetServiceTransport();
            return result;
        }

        public bool IsAcknowledged()
        {
            bool result = this.message.IsServiceDuplicate();
            return result;
        }

        public string GetErrorText()
        {
            string result = this.message.GetServiceFormat();
            return result;
        }

        public string GetStatusText()
        {
            string result = this.message.GetServiceRoute();
            return result;
        }

        public string GetReasonText()
        {
            string result = this.message.GetServiceTrace();
            return result;
        }

        public string GetProprietaryId()
        {
            string result = this.message.GetServiceContentType();
            return result;
        }

        public string GetProprietaryName()
        {
            string result = this.message.GetServiceContentId();
            return result;
        }

        public string GetPayloadText()
        {
            string result = this.message.GetServiceTimestamp();
            return result;
        }

        public int GetPayloadLength()
        {
            int result = this.message.GetServiceSequence();
            return result;
        }

        public string GetSecurityToken()
        {
            string result = this.message.GetServiceAttachment();
            return result;
        }

        public string GetCertificateName()
        {
            string result = this.message.GetServiceAttachmentId();
            return result;
        }

        public string GetKeyName()
        {
            string result = this.message.GetServiceLabel();
            return result;
        }

        public string GetContentFormat()
        {
            string result = this.message.GetServiceLocale();
            return result;
        }

        public ObjectList GetAttachmentHeaders()
        {
            ObjectList result = this.message.GetServicePartCollection();
            return result;
        }

        public bool IsCompressed()
        {
            bool result = this.message.IsServiceSecure();
            return result;
        }

        public string GetLocale()
        {
            string result = this.message.GetServiceCharset();
            return result;
        }

        public string GetCharset()
        {
            string result = this.message.GetServiceVersionTag();
            return result;
        }

        public string GetTimeZone()
        {
            string result = this.message.GetServiceDigest();
            return result;
        }

        /// <summary>
        /// The setters below write straight into the message. A getter and setter that share a
        /// suffix do not always reach the same message member, so check the target before relying
        /// on a value reading back.
        /// </summary>
        public void SetFromRoleName(string value)
        {
            this.message.SetServiceName(value);
        }

        public void SetHttpStatus(int value)
        {
            this.message.SetEncryptionType(value);
        }

        public void SetPartnerId(string value)
        {
            this.message.SetDigestAlgorithm(value);
        }

        public void SetFromRole(KeyMaterial value)
        {
            this.message.SetEncryptingCertificate(value);
        }

        public void SetToRole(KeyMaterial value)
        {
            this.message.SetPrivateKeyCertificate(value);
        }

        public void SetDocumentRole(KeyMaterial value)
        {
            this.message.SetCertificate(value);
        }

        public void SetServiceHeaderText(string value)
        {
            this.message.SetPreambleContentId(value);
        }

        public void SetPipCode(string value)
        {
            this.message.SetPreambleRef(value);
        }

        public void SetActionCode(string value)
        {
            this.message.SetPreambleLocation(value);
        }

        public void SetTransactionId(string value)
        {
            this.message.SetDeliveryContentId(value);
        }

        public void SetSenderDuns(string value)
        {
            this.message.SetDeliveryAndPreambleId(value);
        }

        public void SetReceiverDuns(string value)
        {
            this.message.SetServiceIdentifier(value);
        }

        public void SetPipVersion(string value)
        {
            this.message.SetDeliveryId(value);
        }

        public void SetSignatureAlgorithm(string value)
        {
            this.message.SetDeliveryValue(value);
        }

        public void SetMessageId(string value)
        {
            this.message.SetDeliveryTarget(value);
        }

        public void SetTimestamp(string value)
        {
            this.message.SetDeliveryReference(value);
        }

        public void SetEncrypted(bool value)
        {
            this.message.SetDeliveryFlag(value);
        }

        public void SetDocumentType(string value)
        {
            this.message.SetServiceContentId(value);
        }

        public void SetContentId(string value)
        {
            this.message.SetServiceStatus(value);
        }

        public void SetSigned(bool value)
        {
            this.message.SetServiceFlag(value);
        }

        public void SetProcessInstanceId(string value)
        {
            this.message.SetServiceCorrelation(value);
        }

        public void SetServiceContentText(string value)
        {
            this.message.SetServiceNotice(value);
        }

        public void SetSenderAddress(string value)
        {
            this.message.SetServiceReason(value);
        }

        public void SetAttachments(bool value)
        {
            this.message.SetServiceAcknowledged(value);
        }

        public void SetAttachmentName(string value)
        {
            this.message.SetServiceSignature(value);
        }

        public void SetReceiverAddress(string value)
        {
            this.message.SetServiceEncoding(value);
        }

        public void SetSenderContact(string value)
        {
            this.message.SetServiceLanguage(value);
        }

        public void SetReceiverContact(string value)
        {
            this.message.SetServiceTransport(value);
        }

        public void SetAcknowledged(bool value)
        {
            this.message.SetServiceDuplicate(value);
        }

        public void SetErrorText(string value)
        {
            this.message.SetServiceFormat(value);
        }

        public void SetStatusText(string value)
        {
            this.message.SetServiceRoute(value);
        }

        public void SetReasonText(string value)
        {
            this.message.SetServiceTrace(value);
        }

        public void SetProprietaryId(string value)
        {
            this.message.SetServiceContentType(value);
        }

        public void SetProprietaryName(string value)
        {
            this.message.SetServiceTimestamp(value);
        }

        public void SetPayloadText(string value)
        {
            this.message.SetServiceLabel(value);
        }

        public void SetPayloadLength(int value)
        {
            this.message.SetServiceSequence(value);
        }

        public void SetSecurityToken(string value)
        {
            this.message.SetServiceAttachment(value);
        }

        public void SetCertificateName(string value)
        {
            this.message.SetServiceAttachmentId(value);
        }

        public void SetKeyName(string value)
        {
            this.message.SetServiceLocale(value);
        }

        public void SetContentFormat(string value)
        {
            this.message.SetServiceCategory(value);
        }

        public void SetCompressed(bool value)
        {
            this.message.SetServiceSecure(value);
        }

        public void SetLocale(string value)
        {
            this.message.SetServiceVersionTag(value);
        }

        public void SetCharset(string value)
        {
            this.message.SetServiceDigest(value);
        }

        public void SetTimeZone(string value)
        {
            this.message.SetServiceMessageId(value);
        }

        /// <summary>
        /// Loads raw request bytes into the request buffer, and after this IsLoaded gates the
        /// reading methods. Parsing of the RNIF content waits until ValidateRequestVersion.
        /// </summary>
        public void SetRawRequest(byte[] value)
        {
            this.request.Load(value);
        }

        /// <summary>
        /// Gives back the loaded request bytes, or throws 3001 if no request has been read yet.
        /// </summary>
        public byte[] GetRawRequest()
        {
            bool loaded = this.request.IsLoaded();
            if (!loaded)
            {
                throw new EdiException(3001, "Must read HTTP request first.");
            }
            byte[] result = this.request.GetBytes();
            return result;
        }

        /// <summary>
        /// Replaces the request's header list. SetHeaderText arrives here after parsing its text.
        /// </summary>
        public void SetHeaderCollection(ObjectList value)
        {
            this.request.SetHeaders(value);
        }

        public ObjectList GetRequestHeaders()
        {
            ObjectList result = this.request.GetHeaderList();
            return result;
        }

        /// <summary>
        /// Parses MIME header text into a new list and installs it as the request headers, so
        /// headers set earlier are replaced rather than merged.
        /// </summary>
        public void SetHeaderText(string value)
        {
            ObjectList headers = new ObjectList();
            MimeHeaderUtil.Parse(headers, value);
            this.SetHeaderCollection(headers);
        }

        /// <summary>
        /// Formats the current request header list back into MIME header text. It is the
        /// counterpart of SetHeaderText and uses the same MimeHeaderUtil helper.
        /// </summary>
        public string GetHeaderText()
        {
            string result = MimeHeaderUtil.Format(this.GetRequestHeaders());
            return result;
        }

        /// <summary>
        /// Handles named settings in one chain of name checks. On a get, each matched name returns
        /// its value. On a set, the matching assignment runs and control falls through to the
        /// empty-string return at the end. Booleans come back as "True" or "False" through
        /// string.Concat. Names not matched here, and sets of names handled only as gets, go to
        /// base.GetConfigValue. Example: setting MessageDigest fails the IsGet test, passes every
        /// later check, and reaches the base call.
        /// </summary>
        protected internal override string GetConfigValue(ConfigItem item)
        {

            // The message's temporary folder is used for both reading and writing this setting.
            if (item.Is("AttachmentOutputPath"))
            {
                if (item.IsGet())
                {
                    return this.message.GetTempFolder();
                }
                this.message.SetTempFolder(item.GetString());
            }
            else {
                // MessageDigest can only be read. It gives the bytes stored by LoadEnvironment, or
                // the empty array before that call, converted with ByteConverter.ToText.
                if (item.Is("MessageDigest") && item.IsGet())
                {
                    return ByteConverter.ToText(this.messageDigest);
                }
                if (item.Is("SignatureAlgorithm"))
                {
                    if (item.IsGet())
                    {
                        return this.GetMessageBody();
                    }
                    this.message.SetSignerName(item.GetString());
                }
                else {
                    if (item.Is("NormalizeCRLF"))
                    {
                        if (item.IsGet())
                        {
                            return string.Concat(this.normalizeCrlf);
                        }
                        this.normalizeCrlf = item.GetBool();
                    }
                    else {
                        if (item.Is("ContentIdWithBrackets"))
                        {
                            if (item.IsGet())
                            {
                                return string.Concat(this.message.GetWrapContentIds());
                            }
                            this.message.SetWrapContentIds(item.GetBool());
                        }
                        else {
                            if (item.Is("IncludePrologueAndDTD"))
                            {
                                if (item.IsGet())
                                {
                                    return string.Concat(this.message.IsPreambleSet());
                                }
                                this.message.SetUseHttpHeaders(item.GetBool());
                            }
                            else {
                                // TransferredHeaders and TransferredData can only be read: a set
                                // matches the name, does nothing and returns "". Both read from
                                // the request buffer, so they show the request as loaded, not as
                                // the message parsed it.
                                if (item.Is("TransferredHeaders"))
                                {
                                    if (item.IsGet())
                                    {
                                        return this.request.GetHeaders().ToString();
                                    }
                                }
                                else {
                                    if (item.Is("TransferredData"))
                                    {
                                        if (item.IsGet())
                                        {
                                            return ByteConverter.ToText(this.request.GetBody());
                                        }
                                    }
                                    else {
                                        if (item.Is("HTTPStatusCode"))
                                        {
                                            if (item.IsGet())
                                            {
                                                return string.Concat(this.httpStatusCode);
                                            }
                                            this.httpStatusCode = item.GetInt();
                                        }
                                        else {
                                            if (item.Is("GlobalProcessCode"))
                                            {
                                                if (item.IsGet())
                                                {
                                                    return this.message.GetServiceCategory();
                                                }
                                                this.message.SetServiceCharset(item.GetString());
                                            }
                                            else {
                                                if (item.Is("FromPartnerClassificationCode"))
                                                {
                                                    if (item.IsGet())
                                                    {
                                                        return this.message.GetServiceMessageId();
                                                    }
                                                    this.message.SetServiceSender(item.GetString());
                                                }
                                                else {
                                                    if (item.Is("ToPartnerClassificationCode"))
                                                    {
                                                        if (item.IsGet())
                                                        {
                                                            return this.message.GetServiceIdentifier();
                                                        }
                                                        this.message.SetServiceType(item.GetString());
                                                    }
                                                    else {
                                                        if (item.Is("TransactionCode"))
                                                        {
                                                            if (item.IsGet())
                                                            {
                                                                return this.message.GetServiceType();
                                                            }
                                                            this.message.SetServiceAction(item.GetString());
                                                        }
                                                        else {
                                                            if (item.Is("TransactionId"))
                                                            {
                                                                if (item.IsGet())
                                                                {
                                                                    return this.message.GetServiceAction();
                                                                }
                                                                this.message.SetServiceVersion(item.GetString());
                                                            }
                                                            else {
                                                                // Stored only in a local field. It is consulted at
                                                                // the next ValidateRequestVersion call, not when it
                                                                // is set.
                                                                if (item.Is("ExpectedVersion"))
                                                                {
                                                                    if (item.IsGet())
                                                                    {
                                                                        return string.Concat(this.expectedVersion);
                                                                    }
                                                                    this.expectedVersion = item.GetInt();
                                                                }
                                                                else {
                                                                    if (item.Is("AllowDifferentContentType"))
                                                                    {
                                                                        if (item.IsGet())
                                                                        {
                                                                            return string.Concat(this.message.IsAcceptingUnsigned());
                                                                        }
                                                                        this.message.SetAcceptingUnsigned(item.GetBool());
                                                                    }
                                                                    else {
                                                                        if (item.Is("RequireEncryption"))
                                                                        {
                                                                            if (item.IsGet())
                                                                            {
                                                                                return string.Concat(this.message.IsEncryptionRequired());
                                                                            }
                                                                            this.message.SetEncryptionRequired(item.GetBool());
                                                                        }
                                                                        else {
                                                                            if (item.Is("RequireSignature"))
                                                                            {
                                                                                if (item.IsGet())
                                                                                {
                                                                                    return string.Concat(this.message.IsSignatureRequired());
                                                                                }
                                                                                this.message.SetSignatureRequired(item.GetBool());
                                                                            }
                                                                            else {
                                                                                // Holds the file path SendResponse writes to. The
                                                                                // value comes from GetValue rather than GetString.
                                                                                if (item.Is("responseToFile"))
                                                                                {
                                                                                    if (item.IsGet())
                                                                                    {
                                                                                        return string.Concat(this.responseToFile);
                                                                                    }
                                                                                    this.responseToFile = item.GetValue();
                                                                                }
                                                                                else {
                                                                                    // ParsedServiceHeader returns the message's payload
                                                                                    // id on a get. A set is ignored and returns ""
                                                                                    // without reaching the base class.
                                                                                    if (item.Is("ParsedServiceHeader"))
                                                                                    {
                                                                                        if (item.IsGet())
                                                                                        {
                                                                                            return string.Concat(this.message.GetPayloadId());
                                                                                        }
                                                                                        return "";
                                                                                    }
                                                                                    // Uses the setting's index to pick an element of the
                                                                                    // service part list. A null element gives "",
                                                                                    // otherwise the part's file path. A set of this name
                                                                                    // falls through to the base class.
                                                                                    if (item.Is("AttachmentFilename") && item.IsGet())
                                                                                    {
                                                                                        AttachmentPart attachment = (AttachmentPart)this.message.GetServiceParts()[item.GetIndex()];
                                                                                        return (attachment == null) ? "" : attachment.GetFilePath();
                                                                                    }
                                                                                    if (item.Is("UseResponseEnd"))
                                                                                    {
                                                                                        if (item.IsGet())
                                                                                        {
                                                                                            return string.Concat(this.useResponseEnd);
                                                                                        }
                                                                                        this.useResponseEnd = item.GetBool();
                                                                                    }
                                                                                    else {
                                                                                        // Every name not matched above is handled by the
                                                                                        // base class, for both gets and sets.
                                                                                        return base.GetConfigValue(item);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached after any handled set. Sets report no value.
            return "";
        }

        /// <summary>
        /// Gives the attachment at the index in GetHeaderCollection the stream as its encoded body.
        /// The element must be an AttachmentPart or the cast throws InvalidCastException.
        /// </summary>
        public void SetHeaderAt(int index, NativeStream stream)
        {
            AttachmentPart attachment = (AttachmentPart)this.GetHeaderCollection()[index];
            attachment.SetEncodedBody(stream);
        }

        /// <summary>
        /// Reads the whole stream into memory, then loads it as the raw request. Any IOException
        /// while reading is rethrown as EdiException 751 with the original message text.
        /// </summary>
        public void ReadStreamToRequest(NativeStream stream)
        {
            try
            {
                ArrayComparer buffer = new ArrayComparer();
                // Reads in fixed 4096-byte chunks. For example, a 10000-byte stream is read as
                // 4096, 4096 and 1808 bytes, and then the loop stops when Read returns 0.
                byte[] chunk = new byte[4096];
                int count = 0;
                while ((count = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    // Only the count bytes actually returned are copied, so a short final chunk
                    // adds no stale data from the reused buffer.
                    buffer.Write(chunk, 0, count);
                }
                // The request is replaced only after the stream has been read to the end. A failed
                // read leaves any previously loaded request in place.
                this.SetRawRequest(buffer.ToArray());
            }
            catch (System.IO.IOException ex)
            {
                throw new EdiException(751, EdiException.GetMessage(ex));
            }

        }

        /// <summary>
        /// Requires a loaded request. It fixes rnVersion, and for version 2.0 also responseMode,
        /// then passes the request headers and body to the message and parses them. The version
        /// rules, in order: a non-zero expectedVersion wins; otherwise x-RN-Version must be exactly
        /// "RosettaNet/V01.01" or "RosettaNet/V02.00"; if that header is missing or empty, a
        /// Content-type containing application/x-rosettanet-agent means version 1.1.
        /// </summary>
        public void ValidateRequestVersion()
        {
            bool loaded = this.request.IsLoaded();
            if (!loaded)
            {
                throw new EdiException(3001, "Must read HTTP request first.");
            }
            // Clears state left by any earlier parse before the new request is fed in, and points
            // the message's work folder at the request's folder.
            this.message.ResetState();
            this.message.SetWorkFolder(this.request.GetFolder());
            HeaderCollection headers = this.request.GetHeaders();
            if (this.expectedVersion == 0)
            {
                // Header values are compared with Equals, which is exact and case-sensitive. For
                // example, "rosettanet/v02.00" is rejected with 3004.
                string text = headers.GetFirstValue("x-RN-Version");
                if (text == null || text.Equals(""))
                {
                    bool flag = true;
                    // Fallback for requests without x-RN-Version. The Content-type is lower-cased
                    // with the invariant culture and searched ordinally, so
                    // "Application/X-RosettaNet-Agent; charset=utf-8" still selects version 0. A
                    // missing or non-matching Content-type leaves flag true and leads to error
                    // 3003.
                    string text2 = headers.GetFirstValue("Content-type");
                    if (text2 != null && text2.Length > 0)
                    {
                        text2 = text2.ToLower(CultureInfo.InvariantCulture);
                        if (text2.IndexOf("application/x-rosettanet-agent", StringComparison.Ordinal) >= 0)
                        {
                            this.rnVersion = 0;
                            flag = false;
                        }
                    }
                    if (flag)
                    {
                        throw new EdiException(3003, "Missing x-RN-Version header in HTTP request.");
                    }
                }
                else {
                    if (text.Equals("RosettaNet/V01.01"))
                    {
                        this.rnVersion = 0;
                    }
                    else {
                        if (text.Equals("RosettaNet/V02.00"))
                        {
                            this.rnVersion = 1;
                        }
                        else {
                            throw new EdiException(3004, "Unknown x-RN-Version header value.");
                        }
                    }
                }
            }
            else {
                // The configured value overrides the headers completely. For example,
                // expectedVersion 2 sets rnVersion 1 even if the request carries x-RN-Version
                // RosettaNet/V01.01.
                if (this.expectedVersion == 1)
                {
                    this.rnVersion = 0;
                }
                else {
                    if (this.expectedVersion == 2)
                    {
                        this.rnVersion = 1;
                    }
                    else {
                        throw new EdiException(3004, "Unknown ExpectedVersion config value.");
                    }
                }
            }
            // Tells the message which version to parse before its headers and body are supplied
            // below.
            this.message.SetRnifVersion(this.rnVersion);
            // Only version 2.0 requests must carry x-RN-Response-Type. The value must be exactly
            // "sync" or "async"; a missing or empty value raises 3003 and any other value raises
            // 3004.
            if (this.rnVersion == 1)
            {
                string text = headers.GetFirstValue("x-RN-Response-Type");
                if (text == null || text.Equals(""))
                {
                    throw new EdiException(3003, "Missing x-RN-Response-Type header in HTTP request.");
                }
                if (text.Equals("sync"))
                {
                    this.responseMode = 0;
                }
                else {
                    if (text.Equals("async"))
                    {
                        this.responseMode = 1;
                    }
                    else {
                        throw new EdiException(3004, "Unknown x-RN-Response-Type header value.");
                    }
                }
            }
            // The message gets the request headers as formatted text and the body bytes, and
            // ParseResponse(true) then parses them together. Any exception from the earlier checks
            // stops the method before this point.
            this.message.SetOutgoingMimeHeader(this.request.GetHeaders().ToString());
            this.message.SetRawPayload(this.request.GetBody());
            this.message.ParseResponse(true);
        }

        /// <summary>
        /// Requires a loaded request. It copies a snapshot of this object's settings into the
        /// message's settings so the parse below sees the current configuration, then parses and
        /// stores the message bytes as messageDigest. The message receives the request headers and
        /// body in ValidateRequestVersion, which this method does not call.
        /// </summary>
        public void LoadEnvironment()
        {
            bool loaded = this.request.IsLoaded();
            if (!loaded)
            {
                throw new EdiException(3001, "Must read HTTP request first.");
            }
            ((AuthenticatorBase)this.message).GetSettings().CopyFrom(((AuthenticatorBase)this).Settings.Snapshot());
            this.message.ParseMessage();
            this.messageDigest = this.message.GetMessageBytes();
        }

        /// <summary>
        /// Pushes the NormalizeCRLF setting into the request before ValidateRequestVersion reads
        /// the request's headers and body. Calling ValidateRequestVersion directly skips this step.
        /// </summary>
        public void ApplyNormalizationAndValidate()
        {
            this.request.SetNormalizeCrlf(this.normalizeCrlf);
            this.ValidateRequestVersion();
        }

        /// <summary>
        /// Returns the first value of the named request header. It can be null, as
        /// ValidateRequestVersion's checks allow for.
        /// </summary>
        public string GetRequestHeader(string name)
        {
            string text = this.request.GetHeaders().GetFirstValue(name);
            return text;
        }

        /// <summary>
        /// Clears only the message state and the two response options. The loaded request,
        /// rnVersion, responseMode, expectedVersion, normalizeCrlf, httpStatusCode and
        /// messageDigest keep their values.
        /// </summary>
        public void Reset()
        {
            this.message.ResetState();
            this.responseToFile = "";
            this.useResponseEnd = false;
        }

        /// <summary>
        /// Version 1.1 (rnVersion 0) has no reply, so error 702 is raised first. Otherwise the
        /// message is built, and its outgoing MIME header and raw payload are written to
        /// responseToFile. An empty or null path raises 721 after the build has already run.
        /// </summary>
        public void SendResponse()
        {
            bool flag = this.rnVersion == 0;
            if (flag)
            {
                throw new EdiException(702, "This method is unavailable for version 1.1.");
            }
            this.message.BuildMessage();
            flag = ByteConverter.IsNullOrEmpty(this.responseToFile);
            if (!flag)
            {
                EdiUtility.WriteResponse(this.message.GetOutgoingMimeHeader(), this.message.GetRawPayload(), this.responseToFile);
                return;
            }
            throw new EdiException(721, "There is no HTTP environment in which to send a response.");
        }

        /// <summary>
        /// Forwards the error code and text to the owning ClientBase when there is one. Without an
        /// owner the error is dropped with no exception.
        /// </summary>
        public override void OnError(int code, string text)
        {
            bool flag = this.owner == null;
            if (!flag)
            {
                this.owner.FireError(code, text);
            }
        }

    }

}
