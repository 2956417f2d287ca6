/*
 * Builds and reads RNIF delivery-header XML text, and holds the values that go with a message:
 * MIME payload settings, delivery errors, name/value lists and labeled strings. RnifDocument keeps
 * a header's text in Content and rebuilds it through BuildContent only after a setter has marked
 * it dirty; SetContent goes the other way, storing incoming text and walking its fields through
 * Validate. DeliveryHeader fills these hooks with a fixed element layout, built from the base
 * class's indentation helpers, and reads the same paths back into its TextBuffer fields. The other
 * classes are simple property holders, and most MimePayload setters also raise its modified flag.
 */
using System;

namespace Archiving {
    #region RnifDocument.cs
    /// <summary>
    /// Shared base for RNIF headers: subclasses supply BuildContent to render text and Validate to
    /// read fields back, and all cache and dirty-flag handling happens here under the lock object
    /// eeo.
    /// </summary>
    internal abstract class RnifDocument : FeedParser {
        protected internal string Content = "";  // string value of object

        protected internal bool IsDirty = false;    // true if object needs serialization

        /// <summary>
        /// Used only to prefix the 3007 error text, e.g. "Delivery" gives "Delivery header is
        /// missing the required field ...".
        /// </summary>
        private string headerName = "";

        /// <summary>
        /// Only 0 and 1 pass CheckVersion.
        /// </summary>
        private int version = 1;

        public RnifDocument(object context, string headerName) : base(null, context) {
            this.headerName = headerName;
        }

        protected internal abstract string BuildContent();

        /// <summary>
        /// Hook run on every GetContent call before the dirty check; the base version does nothing.
        /// </summary>
        protected internal virtual void PrepareContent() {
        }

        protected internal abstract void Validate();

        /// <summary>
        /// Returns the cached text and rebuilds it only when IsDirty is set. The flag is cleared
        /// after BuildContent returns, so WriteValue calls made inside BuildContent, which set
        /// IsDirty again, do not force a rebuild on the next call.
        /// </summary>
        public string GetContent() {
            lock (eeo) {
                PrepareContent();

                if (IsDirty) {
                    Content = BuildContent();
                    IsDirty = false;
                }

                return Content;
            }
        }

        /// <summary>
        /// The value is stored before it is checked, so SetVersion(2) leaves 2 in place and throws
        /// 3004, and every later GetVersion throws again until a value in 0..1 is set.
        /// </summary>
        public void SetVersion(int value) {
            this.version = value;
            CheckVersion();
        }

        /// <summary>
        /// Goes through GetContent, so a dirty header is rebuilt before conversion.
        /// </summary>
        public byte[] GetBytes() {
            byte[] ret = ByteConverter.sg(GetContent());
            return ret;
        }

        protected internal int GetVersion() {
            CheckVersion();
            return this.version;
        }

        private void CheckVersion() {
            if (this.version < 0 || this.version > 1) {
                throw new EdiException(3004, "Invalid RNIF version value.");
            }
        }

        /// <summary>
        /// Replaces Content with the given text, hands it to dRT, then runs Validate to pull field
        /// values out. IsDirty is cleared last, so the next GetContent returns s unchanged. If
        /// Validate throws, Content already holds s and IsDirty is left as it was.
        /// </summary>
        public void SetContent(string s, bool applyChanges) {
            lock (eeo) {
                dii();

                Ys(true);
                Content = s;
                dRT(s);
                Validate();
                // base.dig runs only when the caller asks for the changes to be applied.
                if (applyChanges) {
                    base.dig();
                }
                IsDirty = false;
            }
        }

        /// <summary>
        /// Returns true after calling YX when YO accepts the name. When YO rejects it, a mandatory
        /// field throws EdiException 3007 naming the header and the field, and an optional one just
        /// returns false.
        /// </summary>
        protected internal bool RequireField(string name, bool mandatory) {
            lock (eeo) {
                if (YO(name)) {
                    YX(name);
                    return true;
                } else {
                    if (mandatory) {
                        string msg = headerName + " header is missing the required field \"" + name + "\".";
                        throw new EdiException(3007, msg);
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Passes the result of bU to the buffer's dRo when the field is found, or an empty string
        /// when an optional field is absent. A missing mandatory field throws from RequireField
        /// before anything reaches the buffer.
        /// </summary>
        protected internal void WriteField(TextBuffer m, string name, bool mandatory) {
            m.dRo(RequireField(name, mandatory) ? this.bU() : "");
        }

        /// <summary>
        /// After reading the field, a second mandatory RequireField call is made on cdName, such as
        /// "..", before the next field is read.
        /// </summary>
        protected internal void WriteRequiredField(TextBuffer m, string name, string cdName, bool mandatory) {
            WriteField(m, name, mandatory);
            RequireField(cdName, true);
        }

        /// <summary>
        /// Returns false at once when m.j() is zero; otherwise the answer is m.dTW("Yes").
        /// </summary>
        protected internal bool IsYes(TextBuffer m) {
            return ((m.j() == 0) ? false : m.dTW("Yes"));
        }

        /// <summary>
        /// Every value set through this helper marks the document dirty, so the next GetContent
        /// rebuilds the text.
        /// </summary>
        protected internal void WriteValue(TextBuffer m, string value) {
            m.dRo(value);
            IsDirty = true;
        }

        protected internal void WriteYesNo(TextBuffer m, bool value) {
            WriteValue(m, value ? "Yes" : "No");
        }

        protected internal void WriteOpenTag(TextBuffer s, string name, int indentCount, bool nl) {
            WriteOpenTagWithAttribute(s, name, "", indentCount, nl);
        }

        /// <summary>
        /// Writes two spaces per indent level, then "&lt;name". The attribute text goes in after a
        /// single space only when b(attr) is positive. The closing "&gt;" is followed by CRLF only
        /// when nl is true.
        /// </summary>
        protected internal void WriteOpenTagWithAttribute(TextBuffer s, string name, string attr, int indentCount, bool nl) {
            for (int i = 0; i < indentCount; i++) {
                s.dRu("  ");
            }
            s.dRu("<" + name);

            if (this.b(attr) > 0) {
                s.dRu(" " + attr);
            }

            s.dRu(">" + (nl ? "\r\n" : ""));
        }

        /// <summary>
        /// A line break follows only when indentCount is above zero, so the root close tag at
        /// indent 0, "&lt;/DeliveryHeader&gt;", ends the text without a trailing CRLF.
        /// </summary>
        protected internal void WriteEndTag(TextBuffer s, string name, int indentCount) {
            WriteCloseTag(s, name, indentCount, indentCount > 0);
        }

        protected internal void WriteCloseTag(TextBuffer s, string name, int indentCount, bool nl) {
            for (int i = 0; i < indentCount; i++) {
                s.dRu("  ");
            }
            s.dRu("</" + name + ">");

            if (nl) {
                s.dRu("\r\n");
            }
        }

        protected internal void WriteChildElement(TextBuffer s, string name, TextBuffer value, int indentCount) {
            WriteTextElement(s, name, value.y(), indentCount);
        }

        protected internal void WriteTextElement(TextBuffer s, string name, string value, int indentCount) {
            WriteRawElement(s, name, "", value, indentCount);
        }

        /// <summary>
        /// Writes one line: indented open tag, raw value, then a close tag with no indent and a
        /// CRLF. For example, name "GlobalBusinessIdentifier" at indent 3 gives six spaces,
        /// "&lt;GlobalBusinessIdentifier&gt;", the value, "&lt;/GlobalBusinessIdentifier&gt;" and
        /// CRLF.
        /// </summary>
        protected internal void WriteRawElement(TextBuffer s, string name, string attr, string value, int indentCount) {
            WriteOpenTagWithAttribute(s, name, attr, indentCount, false);
            s.dRu(value);
            WriteCloseTag(s, name, 0, true);
        }

        protected internal void WritePairElement(TextBuffer s, string name, string attr, TextBuffer value, int indentCount) {
            WriteNestedPair(s, name, attr, "", value, indentCount);
        }

        /// <summary>
        /// Writes an outer element containing one inner element. Here attr is the inner element's
        /// name and attrValue is the attribute text of its open tag. For indent 1 with name
        /// "messageDateTime" and attr "DateTimeStamp", the result is "  &lt;messageDateTime&gt;", a
        /// line "    &lt;DateTimeStamp&gt;value&lt;/DateTimeStamp&gt;", then "
        /// &lt;/messageDateTime&gt;", each ending in CRLF.
        /// </summary>
        protected internal void WriteNestedPair(TextBuffer s, string name, string attr, string attrValue, TextBuffer value, int indentCount) {
            WriteOpenTag(s, name, indentCount, true);
            WriteRawElement(s, attr, attrValue, value.y(), indentCount + 1);
            WriteEndTag(s, name, indentCount);
        }
    }
    #endregion

    #region DeliveryHeader.cs
    /// <summary>
    /// Concrete RNIF delivery header: setters fill one TextBuffer per field, BuildContent renders
    /// them in a fixed element order, and Validate plus ReadPartner read the same paths back from
    /// incoming text.
    /// </summary>
    internal sealed class DeliveryHeader : RnifDocument {
        /// <summary>
        /// Text placed inside the opening FreeFormText tag of each partner's domain block; it is
        /// set through SetDomainValue.
        /// </summary>
        private TextBuffer domainValue = new TextBuffer();

        private TextBuffer affirmation = new TextBuffer(); // Y/N value indicating the communication protocol requires confidentiality
                                    // ("Yes" means secure transportation is required)

        private TextBuffer dateTimeStamp = new TextBuffer(); // date and time of the envelopment of the business message

        private TextBuffer receiverDomain = new TextBuffer();
        private TextBuffer receiverBusinessId = new TextBuffer();
        private TextBuffer receiverLocation = new TextBuffer();

        private TextBuffer senderDomain = new TextBuffer();
        private TextBuffer senderBusinessId = new TextBuffer();
        private TextBuffer senderLocation = new TextBuffer();

        private TextBuffer trackingId = new TextBuffer();

        /// <summary>
        /// When true, BuildContent starts with the XML declaration and DOCTYPE lines.
        /// </summary>
        private bool includeXmlHeader = true;

        public DeliveryHeader(object c) : base(c, "Delivery") {
            Initialize();
        }

        /// <summary>
        /// Sets the defaults: secure transport "Yes", both partner domains "DUNS", and empty
        /// timestamp, IDs, locations and tracking ID. Any EdiException from these setters is
        /// swallowed, and base.dig runs in every case.
        /// </summary>
        protected internal void Initialize() {
            try {
                SetAffirmation(true);
                SetDateTimeStamp("");
                SetReceiverDomain("DUNS");
                SetReceiverBusinessId("");
                SetReceiverLocation("");
                SetSenderDomain("DUNS");
                SetSenderBusinessId("");
                SetSenderLocation("");
                SetTrackingId("");
            } catch (EdiException) { } finally {
                base.dig();
            }
        }

        /// <summary>
        /// Both partner domains are reset to "DUNS" before rendering, so values given to
        /// SetReceiverDomain or SetSenderDomain never reach the output. The element order here is
        /// the same order Validate reads back.
        /// </summary>
        protected internal override string BuildContent() {
            TextBuffer header = new TextBuffer();

            WriteValue(this.receiverDomain, "DUNS");
            WriteValue(senderDomain, "DUNS");

            if (includeXmlHeader) {
                header.dRu("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
                header.dRu("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
            }

            WriteOpenTag(header, "DeliveryHeader", 0, true);
            WritePairElement(header, "isSecureTransportRequired", "AffirmationIndicator", affirmation, 2);
            WritePairElement(header, "messageDateTime", "DateTimeStamp", dateTimeStamp, 1);
            WritePartner("messageReceiverIdentification", header, this.receiverDomain, receiverBusinessId, receiverLocation);
            WritePartner("messageSenderIdentification", header, senderDomain, senderBusinessId, senderLocation);
            WritePairElement(header, "messageTrackingID", "InstanceIdentifier", trackingId, 1);
            WriteEndTag(header, "DeliveryHeader", 0);

            string vTsString = header.y();
            return vTsString;
        }

        /// <summary>
        /// GlobalBusinessIdentifier is written in every case. The domain block is added only when
        /// domain.j() is positive, and the locationID block only when locId.j() is positive.
        /// </summary>
        private void WritePartner(string name, TextBuffer m, TextBuffer domain, TextBuffer gbId, TextBuffer locId) {
            WriteOpenTag(m, name, 1, true);
            WriteOpenTag(m, "PartnerIdentification", 2, true);
            if (domain.j() > 0) {
                WriteNestedPair(m, "domain", "FreeFormText", domainValue.y(), domain, 3);
            }
            WriteChildElement(m, "GlobalBusinessIdentifier", gbId, 3);
            if (locId.j() > 0) {
                WritePairElement(m, "locationID", "Value", locId, 3);
            }
            WriteEndTag(m, "PartnerIdentification", 2);
            WriteEndTag(m, name, 1);
        }

        /// <summary>
        /// The field names after the first absolute paths are relative, such as "../.." and
        /// "domain", so each call depends on where the one before it left off; reordering these
        /// calls changes which fields they name. Both partner domains must match "DUNS" through
        /// dTi, or EdiException 3008 is thrown.
        /// </summary>
        protected internal override void Validate() {
            WriteField(affirmation, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
            WriteRequiredField(dateTimeStamp, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
            ReadPartner("messageReceiverIdentification", receiverDomain, receiverBusinessId, receiverLocation);
            if (!receiverDomain.dTi("DUNS")) {
                throw new EdiException(3008, "Unknown value for message receiver domain.");
            }
            ReadPartner("messageSenderIdentification", senderDomain, senderBusinessId, senderLocation);
            if (!senderDomain.dTi("DUNS")) {
                throw new EdiException(3008, "Unknown value for message sender domain.");
            }
            WriteField(trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
        }

        /// <summary>
        /// Reads one partner block. When the optional domain is absent, "DUNS" is put into the
        /// domain buffer so the DUNS check in Validate still passes. The optional location is read
        /// from "locationID/Value" and followed by a mandatory "../..". The final mandatory "../.."
        /// ends the partner block.
        /// </summary>
        private void ReadPartner(string name, TextBuffer domain, TextBuffer id, TextBuffer locId) {
            RequireField(name + "/PartnerIdentification", true);
            if (RequireField("domain", false)) {
                WriteRequiredField(domain, "FreeFormText/", "../..", true);
            } else {
                domain.dRo("DUNS");
            }
            WriteRequiredField(id, "GlobalBusinessIdentifier", "..", true);
            if (RequireField("locationID/Value", false)) {
                locId.dRo(this.bU());
                RequireField("../..", true);
            }
            RequireField("../..", true);
        }

        public new string GetBytes() {
            string ret = dateTimeStamp.y();
            return ret;
        }

        public string GetReceiverBusinessId() {
            string rV = receiverBusinessId.y();
            return rV;
        }

        public string GetReceiverLocation() {
            string ret = receiverLocation.y();
            return ret;
        }

        public string GetSenderBusinessId() {
            string ret = senderBusinessId.y();
            return ret;
        }

        public string GetSenderLocation() {
            string ret = senderLocation.y();
            return ret;
        }

        public string GetTrackingId() {
            string ret = trackingId.y();
            return ret;
        }

        public bool IsAffirmationIndicated() {
            bool ret = IsYes(affirmation);
            return ret;
        }

        /// <summary>
        /// Marks the header dirty, so the next GetContent renders the new domain text.
        /// </summary>
        public void SetDomainValue(string domain) {
            WriteValue(domainValue, domain);
        }

        /// <summary>
        /// Sets no dirty flag, so a change shows only once some other setter has marked the header
        /// dirty or the text is rebuilt for another reason.
        /// </summary>
        public void SetIncludeXmlHeader(bool value) {
            this.includeXmlHeader = value;
        }

        public void SetDateTimeStamp(string value) {
            WriteValue(dateTimeStamp, value);
        }

        public void SetReceiverBusinessId(string value) {
            WriteValue(receiverBusinessId, value);
        }

        public void SetReceiverDomain(string attr) {
            WriteValue(receiverDomain, attr);
        }

        public void SetReceiverLocation(string value) {
            WriteValue(receiverLocation, value);
        }

        public void SetSenderBusinessId(string attr) {
            WriteValue(senderBusinessId, attr);
        }

        public void SetSenderDomain(string attr) {
            WriteValue(senderDomain, attr);
        }

        public void SetSenderLocation(string value) {
            WriteValue(senderLocation, value);
        }

        public void SetTrackingId(string value) {
            WriteValue(trackingId, value);
        }

        /// <summary>
        /// Stored as the text "Yes" or "No", which IsAffirmationIndicated later compares against
        /// "Yes".
        /// </summary>
        public void SetAffirmation(bool value) {
            WriteYesNo(affirmation, value);
        }
    }
    #endregion

    /// <summary>
    /// Three independent string slots that start as null and have no checks or side effects.
    /// </summary>
    internal sealed class ValueHolder2 : ClaimBase {
        private string secondValue = null;
        private string thirdValue = null;
        private string firstValue = null;

        public ValueHolder2() : base() {
        }

        public string GetSecondValue() {
            return secondValue;
        }

        public void SetSecondValue(string s) {
            secondValue = s;
        }

        public string GetThirdValue() {
            return thirdValue;
        }

        public void SetThirdValue(string s) {
            thirdValue = s;
        }

        public string GetFirstValue() {
            return firstValue;
        }

        public void SetFirstValue(string s) {
            firstValue = s;
        }
    }

    #region MimePayload.cs
    /// <summary>
    /// Holds the settings of one MIME body: content bytes, type and charset, file name, encodings,
    /// stream addresses and a list of NameValuePair entries reached through a current index. Most
    /// setters raise the modified flag, which starts as true.
    /// </summary>
    internal sealed class MimePayload : ClaimBase {
        private int currentIndex;

        private byte[] content = NewLine2.C;  // payload
        private string contentType = "application/edi-x12";
        private string mimeType = "";
        /// <summary>
        /// Default file name, replaced by SetFileName or SetMimeTypeWithParams.
        /// </summary>
        private string fileName = "rfc1767.edi";
        private string contentDisposition = "";
        private NativeStream primaryAddress = null;
        private NativeStream secondaryAddress = null;

        private string charset = null;
        private string contentLocation = null;

        private string contentEncoding = "";
        /// <summary>
        /// Starts true; only SetModified(false) clears it.
        /// </summary>
        private bool modified = true;

        private string contentDigest = "";

        private bool multipart = false;
        private string description = null;
        private string contentId = null;

        private string transferEncoding = null;

        /// <summary>
        /// Only NameValuePair entries are added here by this class, and the Current* accessors cast
        /// every entry to that type.
        /// </summary>
        protected internal ObjectList Parts = new ObjectList();

        public MimePayload() : base() {
        }

        public byte[] GetContent() {
            return this.content;
        }

        public void SetContent(byte[] payload) {
            this.SetModified(true);
            this.content = payload;
        }

        public string GetContentType() {
            return contentType;
        }

        /// <summary>
        /// Stores the whole string, then scans the parameters parsed by ContentTypeParser.e. Each
        /// parameter that matches "charset" overwrites the charset, so the last match wins; if none
        /// matches, the earlier charset is kept.
        /// </summary>
        public void SetContentType(string mimeType) {
            this.SetModified(true);
            contentType = mimeType;
            ObjectList parameters = ContentTypeParser.e(mimeType);
            for (int i = 0; i < parameters.Count; i++) {
                ContentTypeParser one = (ContentTypeParser)parameters[i];
                if (one.U("charset")) {
                    this.charset = one.dda();
                }
            }
        }

        public string GetContentDigest() {
            return contentDigest;
        }

        /// <summary>
        /// Unlike most setters here, this does not raise the modified flag.
        /// </summary>
        public void SetContentDigest(string s) {
            contentDigest = s;
        }

        public string GetContentEncoding() {
            return contentEncoding;
        }

        public void SetContentEncoding(string s) {
            this.SetModified(true);
            contentEncoding = s;
        }

        public string GetMimeType() {
            return mimeType;
        }

        /// <summary>
        /// Also replaces the file name with the one FileHelper gives for the same string.
        /// </summary>
        public void SetMimeTypeWithParams(string s) {
            this.SetModified(true);
            mimeType = s;
            SetFileName((new FileHelper(s)).D());
        }

        public void SetMimeType(string s) {
            this.SetModified(true);
            mimeType = s;
        }

        public void SetContentDisposition(string s) {
            this.SetModified(true);
            this.contentDisposition = s;
        }

        public NativeStream GetPrimaryAddress() {
            return this.primaryAddress;
        }

        public void SetPrimaryAddress(NativeStream onDisk) {
            this.SetModified(true);
            this.primaryAddress = onDisk;
        }

        public NativeStream GetSecondaryAddress() {
            return secondaryAddress;
        }

        public void SetSecondaryAddress(NativeStream onDisk) {
            secondaryAddress = onDisk;
        }

        public string GetFileName() {
            return fileName;
        }

        /// <summary>
        /// Sets the modified flag even when s is null or empty, in which case the old name is kept.
        /// Otherwise quotes are trimmed from both ends: for the 7-character "\"x.edi\"", io becomes
        /// 1 and jo becomes 6. For a value made only of quotes, such as "\"\"", io reaches 2 and jo
        /// stops at 2.
        /// </summary>
        public void SetFileName(string s) {
            this.SetModified(true);

            if (s != null && !s.Equals("")) {
                int io = 0;
                int jo = s.Length;
                while (io < s.Length && s[io] == '"') {
                    io++;
                }
                while (jo > io && s[jo - 1] == '"') {
                    jo--;
                }
                fileName = ByteConverter.Nd(s, io, jo);
            }
        }

        /// <summary>
        /// Reports the charset last taken from SetContentType.
        /// </summary>
        public override string zd() {
            return this.charset;
        }

        public string GetContentLocation() {
            return contentLocation;
        }

        public void SetContentLocation(string s) {
            this.SetModified(true);
            contentLocation = s;
        }

        public int GetPartCount() {
            return Parts.Count;
        }

        /// <summary>
        /// Grows the list by appending new empty NameValuePair entries up to count, and shrinks it
        /// with SetSize; an equal count leaves the list unchanged.
        /// </summary>
        public void SetPartCount(int count) {
            this.SetModified(true);
            if (count > this.Parts.Count) {
                for (int i = this.Parts.Count; i < count; i++) {
                    this.Parts.Add(new NameValuePair());
                }
            } else if (count < this.Parts.Count) {
                this.Parts.SetSize(count);
            }
        }

        public int GetCurrentIndex() {
            return currentIndex;
        }

        /// <summary>
        /// The index is stored without a range check, and the Current* accessors use it directly on
        /// Parts.
        /// </summary>
        public void SetCurrentIndex(int index) {
            currentIndex = index;
        }

        public string GetCurrentName() {
            return ((NameValuePair)this.Parts[this.currentIndex]).GetName();
        }

        public void SetCurrentName(string s) {
            this.SetModified(true);
            ((NameValuePair)this.Parts[this.currentIndex]).SetName(s);
        }

        public string GetCurrentValue() {
            return ((NameValuePair)this.Parts[this.currentIndex]).GetValue();
        }

        public void SetCurrentValue(string s) {
            this.SetModified(true);
            ((NameValuePair)this.Parts[this.currentIndex]).SetValue(s);
        }

        public string GetContentId() {
            return contentId;
        }

        public void SetContentId(string s) {
            this.SetModified(true);
            contentId = s;
        }

        public string GetDescription() {
            return description;
        }

        public void SetDescription(string s) {
            this.SetModified(true);
            description = s;
        }

        public string GetTransferEncoding() {
            return this.transferEncoding;
        }

        public void SetTransferEncoding(string s) {
            this.SetModified(true);
            this.transferEncoding = s;
        }

        public void AddPart(NameValuePair mhp) {
            this.SetModified(true);
            Parts.Add(mhp);
        }

        public ObjectList GetParts() {
            return this.Parts;
        }

        /// <summary>
        /// Also called by most setters with true; GetContent and the digest, secondary address,
        /// index and multipart setters do not touch it.
        /// </summary>
        public void SetModified(bool value) {
            modified = value;
        }

        public bool IsModified() {
            return modified;
        }

        public bool IsMultipart() {
            return multipart;
        }

        public void SetMultipart(bool value) {
            multipart = value;
        }
    }
    #endregion

    #region DeliveryError.cs
    /// <summary>
    /// Error record with defaults: category "Communication", protocol "ebms", severity 0 and
    /// retryable true.
    /// </summary>
    internal sealed class DeliveryError : ClaimBase {
        private string errorCode = "";

        private string description = "";

        private string shortDescription = "";
        private string component = "";

        private string category = "Communication";

        private string protocol = "ebms";

        private string reference = "";

        private int severity = 0;

        private bool retryable = true;

        public DeliveryError() {
        }

        /// <summary>
        /// Category, protocol, reference, description and retryable keep their defaults.
        /// </summary>
        public DeliveryError(string errorCode, int severity, string component, string shortDesc) {
            this.errorCode = errorCode;
            this.severity = severity;
            this.component = component;
            shortDescription = shortDesc;
        }

        public string GetCategory() {
            return category;
        }

        public void SetCategory(string category) {
            this.category = category;
        }

        public string GetErrorCode() {
            return errorCode;
        }

        public void SetErrorCode(string errorCode) {
            this.errorCode = errorCode;
        }

        public string GetDescription() {
            return description;
        }

        public void SetDescription(string description) {
            this.description = description;
        }

        public string GetComponent() {
            return component;
        }

        public void SetComponent(string location) {
            component = location;
        }

        public string GetProtocol() {
            return protocol;
        }

        public void SetProtocol(string ns) {
            protocol = ns;
        }

        public string GetReference() {
            return reference;
        }

        public void SetReference(string id) {
            reference = id;
        }

        public int GetSeverity() {
            return severity;
        }

        public void SetSeverity(int sev) {
            severity = sev;
        }

        public string GetShortDescription() {
            return shortDescription;
        }

        public void SetShortDescription(string shortDescription) {
            this.shortDescription = shortDescription;
        }

        public bool IsRetryable() {
            return retryable;
        }

        public void SetRetryable(bool value) {
            retryable = value;
        }

        /// <summary>
        /// Error code and severity name are always included. The short description and description
        /// are added only when ByteConverter.wM returns false for them.
        /// </summary>
        public override string ToString() {
            string ret = "errorCode: ";
            ret += this.GetErrorCode();
            ret += ", severity: ";
            ret += EbmsMessageBase.GetSeverityName(this.GetSeverity());
            if (!ByteConverter.wM(this.GetShortDescription())) {
                ret += ", ShortDescription: ";
                ret += this.GetShortDescription();
            }
            if (!ByteConverter.wM(this.GetDescription())) {
                ret += ", Description: ";
                ret += this.GetDescription();
            }
            return ret;
        }
    }
    #endregion

    #region NameValueList.cs
    /// <summary>
    /// Keeps names and values in two parallel lists that pair up by position, plus a namespace URI.
    /// </summary>
    internal sealed class NameValueList : ClaimBase {
        private ObjectList names = new ObjectList();
        private ObjectList values = new ObjectList();
        private string namespaceUri = "";

        public NameValueList() {
        }

        /// <summary>
        /// Builds the namespace from a fixed ebMS core base that ends in "initiator" or
        /// "responder", depending on the flag.
        /// </summary>
        public NameValueList(bool initiator) {
            namespaceUri = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
            namespaceUri += (initiator ? "initiator" : "responder");
        }

        public NameValueList(string domain, string roleString) : this(domain, roleString, ""){
        }

        /// <summary>
        /// Starts both lists with exactly one entry each, so GetCount is 1.
        /// </summary>
        public NameValueList(string domain, string roleString, string location) {
            names.Clear();
            names.Add(domain);
            namespaceUri = roleString;
            values.Clear();
            values.Add(location);
        }

        public string GetFirstName() {
            string ret;
            if (names.Count > 0) {
                ret = (string)(names[0]);
            } else {
                ret = "";
            }
            return ret;
        }

        /// <summary>
        /// Replaces every name with this single one and leaves values alone. After two AddPair
        /// calls, names holds 1 entry while values still holds 2.
        /// </summary>
        public void SetFirstName(string domain) {
            names.Clear();
            names.Add(domain);
        }

        public void AddPair(string domain, string location) {
            names.Add(domain);
            values.Add(location);
        }

        public string GetFirstValue() {
            string ret;
            if (values.Count > 0) {
                ret = (string)(values[0]);
            } else {
                ret = "";
            }
            return ret;
        }

        public void SetFirstValue(string location) {
            values.Clear();
            values.Add(location);
        }

        public string GetNamespaceUri() {
            return namespaceUri;
        }

        public void SetNamespaceUri(string value) {
            namespaceUri = value;
        }

        /// <summary>
        /// Counts names only, which can differ from the number of values after SetFirstName or
        /// SetFirstValue.
        /// </summary>
        public int GetCount() {
            int ret = names.Count;
            return ret;
        }

        /// <summary>
        /// Truncates both lists to the given size rather than removing a single entry.
        /// </summary>
        public void RemoveAt(int size) {
            names.SetSize(size);
            values.SetSize(size);
        }

        /// <summary>
        /// An out-of-range index gives "" instead of throwing; SetName and SetValue ignore such an
        /// index.
        /// </summary>
        public string GetName(int index) {
            string ret;
            if (index >= 0 && index < names.Count) {
                ret = (string)(names[index]);
            } else {
                ret = "";
            }
            return ret;
        }

        public void SetName(int index, string domain) {
            if (index >= 0 && index < names.Count) {
                names.SetItem(domain, index);
            }
        }

        public string GetValue(int index) {
            string ret;
            if (index >= 0 && index < values.Count) {
                ret = (string)(values[index]);
            } else {
                ret = "";
            }
            return ret;
        }

        public void SetValue(int index, string location) {
            if (index >= 0 && index < values.Count) {
                values.SetItem(location, index);
            }
        }

        /// <summary>
        /// Also resets the namespace to "", unlike the single-list setters.
        /// </summary>
        public void Clear() {
            names.Clear();
            values.Clear();
            namespaceUri = "";
        }
    }
    #endregion

    #region NameValuePair.cs
    /// <summary>
    /// Name, value and prefix strings, all "" by default.
    /// </summary>
    internal sealed class NameValuePair : ClaimBase {
        private string name = "";

        private string value = "";

        private string prefix = "";

        public NameValuePair() {
        }

        public NameValuePair(string name, string value) : this(name, value, "") {
        }

        public NameValuePair(string name, string value, string part) {
            this.name = name;
            this.value = value;
            this.prefix = part;
        }

        public string GetName() {
            return name;
        }

        public void SetName(string name) {
            this.name = name;
        }

        public string GetPrefix() {
            return prefix;
        }

        public void SetPrefix(string part) {
            prefix = part;
        }

        public string GetValue() {
            return this.value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        /// <summary>
        /// For example, prefix "p", name "a" and value "1" give "{[p]a=1}".
        /// </summary>
        public override string ToString() {
            string ret = "{[" + prefix + "]" + name + "=" + value + "}";
            return ret;
        }
    }
    #endregion

    #region LabeledValue.cs
    internal sealed class LabeledValue : ClaimBase {
        private string label = "";

        private string text = "";

        public LabeledValue() {
        }

        /// <summary>
        /// The text argument comes first and the label second, the reverse of the field order.
        /// </summary>
        public LabeledValue(string text, string label) {
            this.text = text;
            this.label = label;
        }

        public string GetLabel() {
            return label;
        }

        public string GetText() {
            return this.text;
        }

        public void SetLabel(string label) {
            this.label = label;
        }

        public void SetText(string text) {
            this.text = text;
        }

        public void Reset() {
            label = "";
            this.text = "";
        }

        /// <summary>
        /// True only when both label and text pass ByteConverter.wM.
        /// </summary>
        public bool IsEmpty() {
            bool ret = ByteConverter.wM(label) && ByteConverter.wM(this.text);
            return ret;
        }
    }
    #endregion

    #region RoutedPayload.cs
    /// <summary>
    /// Thin wrapper that sends payload bytes, stream addresses, MIME type and charset to the
    /// inherited MimePart members.
    /// </summary>
    internal sealed class RoutedPayload : MimePart {
        public RoutedPayload(bool hasTH, MimeMessage2 logger) : base(hasTH, logger) { }

        public RoutedPayload() : this("", "", "") { }

        public RoutedPayload(string payload) : this(payload, "", "") { }

        /// <summary>
        /// The MIME type is applied only when it is non-empty, and a null mimetype throws
        /// NullReferenceException at the Length check. The charset is always passed on, even when
        /// it is "".
        /// </summary>
        public RoutedPayload(string payload, string mimetype, string charset) {
            this.dgv(payload);
            if (mimetype.Length > 0) {
                this.dhR(mimetype);
            }
            this.dhQ(charset);
        }

        public byte[] GetPayloadBytes() {
            byte[] ret = this.X();
            return ret;
        }

        public NativeStream GetPrimaryAddress() {
            NativeStream ret = this.TH();
            return ret;
        }

        public NativeStream GetSecondaryAddress() {
            NativeStream ret = this.TD();
            return ret;
        }

        public void SetPayloadBytes(byte[] payload) {
            this.dhu(payload);
        }

        public void SetPrimaryAddress(NativeStream payload) {
            this.dhx(payload);
        }

        public void SetSecondaryAddress(NativeStream istr) {
            this.dhY(istr);
        }
    }
    #endregion
}
