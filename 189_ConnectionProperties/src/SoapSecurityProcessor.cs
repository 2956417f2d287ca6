/*
 * Reads an incoming SOAP message, either bare XML or MIME multipart with attachments, and then
 * checks and decrypts its WS-Security header. The expected call order is ParseMultipart with the
 * outer headers, then SetInputStream, then ProcessMessage, which reads the root part into rootSoap
 * and parses it through LoadEnvelope, and finally ProcessSecurity. ProcessSecurity checks the
 * UsernameToken, decrypts EncryptedData elements and verifies each Signature. rootSoap is the
 * central shared state: every decryption rewrites it and calls LoadEnvelope again, so parsed
 * positions and chosen paths are only valid until the next rewrite. Attachments come from one
 * forward-only MimePartReader through FindPartById, which caches every part it passes, while keys,
 * tokens and verified ids sit in index-aligned lists. Failures go through Fail, which logs and
 * throws EdiException with a numeric code.
 */
namespace ConnectionProperties {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Every method reads and writes instance fields without any locking. One instance therefore
    /// handles one message at a time, and Reset prepares it for the next message.
    /// </summary>
    sealed internal class SoapSecurityProcessor : EmptyBytes {
        // Fields
        private CertificateEntry signingCertificate = null;
        private CertificateEntry encryptionCertificate = null;
        private int processedCount = 0;
        private CertificateEntry fallbackCertificate = null;
        private int logLevel = 1;
        /// <summary>
        /// Raw header block of the MIME part being handled. ProcessMessage reads it from the stream
        /// when ParseMultipart left it empty, and its first byte decides between bare XML and MIME
        /// handling.
        /// </summary>
        private byte[] partHeader = EmptyBytes.f;
        /// <summary>
        /// Current text of the root SOAP envelope. DecryptChildren and DecryptAll replace encrypted
        /// fragments inside it and then reparse, so after ProcessSecurity it holds the decrypted
        /// form.
        /// </summary>
        private ByteBuffer2 rootSoap = new ByteBuffer2();
        private string rootEncoding = "UTF-8";
        /// <summary>
        /// The part whose Content-ID matches startId. FindPartById checks it before the cached
        /// parts, and it never goes into parts while this field is still null.
        /// </summary>
        private SwaAttachment bodyPart = null;
        /// <summary>
        /// SwaAttachment entries already passed by the shared reader, in stream order. They are
        /// kept so that later lookups by Content-ID need no second pass over the stream, and Reset
        /// disposes their streams.
        /// </summary>
        private NodeList parts = new NodeList();
        private ByteStream inputStream = null;
        /// <summary>
        /// The single reader shared by ProcessMessage, ReadNextPartHeader and FindPartById. Because
        /// it only moves forward, a part must be fully read before the next part's header can be
        /// read.
        /// </summary>
        private MimePartReader partReader = null;
        private ByteStream outputStream = null;
        private TextBuilder messageHeaders = new TextBuilder();
        /// <summary>
        /// Content-ID of the root part, taken from the start parameter of the outer media type.
        /// </summary>
        private TextBuilder startId = new TextBuilder();
        /// <summary>
        /// Multipart boundary without the leading dashes. When it is empty, ProcessMessage treats
        /// the whole stream as one envelope.
        /// </summary>
        private TextBuilder boundary = new TextBuilder();
        /// <summary>
        /// Holds the last non-Security header child captured by LoadEnvelope, stored with
        /// rootEncoding.
        /// </summary>
        private ByteBuffer2 headerText = new ByteBuffer2();
        /// <summary>
        /// Ids collected from header children and from SetHeaderText through AddSignedId.
        /// </summary>
        private TextBuilder signedIds = new TextBuilder();
        private bool headerProcessed = false;
        private bool signHeaderPayload = true;
        private bool transformHeaderPayload = false;
        private ByteBuffer2 bodyText = new ByteBuffer2();
        private string bodyPayloadChildId = "";
        private bool encryptBodyPayload = true;
        private bool transformBodyPayload = false;
        /// <summary>
        /// Path of the chosen Security header, for example /Envelope/Header/Security[2]. Every
        /// decryption and signature step in ProcessSecurity is skipped while it is empty.
        /// </summary>
        private TextBuilder securityPath = new TextBuilder();
        /// <summary>
        /// Path under which VerifyUsernameToken looks for a UsernameToken. It is filled by
        /// LoadEnvelope from securityActor or from the first match.
        /// </summary>
        private TextBuilder usernameTokenPath = new TextBuilder();
        /// <summary>
        /// encryptedKeyIds, encryptedKeyPaths and decryptedKeys share one index. Entry i describes
        /// the i-th EncryptedKey of the Security header, and decryptedKeys[i] stays null until
        /// DecryptElement first needs that key.
        /// </summary>
        private NodeList encryptedKeyIds = new NodeList();
        private NodeList encryptedKeyPaths = new NodeList();
        private NodeList decryptedKeys = new NodeList();
        /// <summary>
        /// debugKeyIds and debugKeys share one index and are filled by the DebugSymmetricKey
        /// setting. DecryptElement only consults them when logLevel is at least 2 and no encryption
        /// certificate is set.
        /// </summary>
        private NodeList debugKeyIds = new NodeList();
        private NodeList debugKeys = new NodeList();
        /// <summary>
        /// tokenIds, tokenValueTypes and tokenValues share one index, one entry per
        /// BinarySecurityToken. ProcessSecurity fills them before any key or signature lookup, and
        /// ResolveTokenCertificate searches them by wsu:Id.
        /// </summary>
        private NodeList tokenIds = new NodeList();
        private NodeList tokenValueTypes = new NodeList();
        private NodeList tokenValues = new NodeList();
        /// <summary>
        /// Parsed form of rootSoap. It is cleared and reloaded by LoadEnvelope after every change
        /// to the text.
        /// </summary>
        private AtomXmlWriter document = null;
        private SoapLogger logger = null;
        /// <summary>
        /// Role or actor value that selects the Security header. LoadEnvelope can also fill it from
        /// a Security element it scans, and Reset does not clear it.
        /// </summary>
        private TextBuilder securityRole = new TextBuilder();
        /// <summary>
        /// Holds 1 when the envelope prefix is bound to the SOAP 1.1 namespace and 2 otherwise. The
        /// value decides whether header targeting is read from actor or from role.
        /// </summary>
        private int soapVersion = 2;
        private string soapPrefix = "soapenv";
        private string wssePrefix = "wsse";
        private string wsse11Prefix = "wsse11";
        private string wsuPrefix = "wsu";
        private string dsig11Prefix = "dsig11";
        private string dsPrefix = "ds";
        private string xencPrefix = "xenc";
        private string xenc11Prefix = "xenc11";
        private string ecPrefix = "ec";
        private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        private string keyAgreementAlgorithm = "";
        private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        private string keyDerivationAlgorithmId = "";
        private string keyDerivationPartyU = "";
        private string keyDerivationPartyV = "";
        private string keyDerivationDigest = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string digestAlgorithm = "SHA256";
        private string legacyDigestAlgorithm = "SHA1";
        private string oaepParams = "";
        private string canonicalizationAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private TextBuilder mimeHeaders = new TextBuilder();
        /// <summary>
        /// Set once any EncryptedData has been replaced in rootSoap. Callers read it through
        /// IsContentDecrypted.
        /// </summary>
        private bool contentDecrypted = false;
        /// <summary>
        /// Set after at least one Signature passes VerifySignature, even if another Signature in
        /// the same header fails.
        /// </summary>
        private bool signatureChecked = false;
        private string signerName = "";
        private string bodyId = "";
        private string securityActor = "";
        private bool timestampChecked = false;
        private int retryCount = 0;
        private bool usePasswordNonce = true;
        private TextBuilder timestamp = new TextBuilder();
        private string timestampText = "";
        private int signingTokenFormat = 0;
        private int encryptionTokenFormat = 0;
        private bool buildInclusiveNamespaces = true;
        private bool normalizeIssuerSubject = false;
        /// <summary>
        /// Text of the Security header children that are neither signatures, tokens, keys nor
        /// encrypted data, gathered during the last ProcessSecurity.
        /// </summary>
        private NodeList signedElements = new NodeList();
        private int maxDepth = 4;
        /// <summary>
        /// Issuer subjects for ValidateSignerChain. They are set by SetTrustedIssuers or the
        /// SignerCACert setting.
        /// </summary>
        private NodeList trustedIssuers = new NodeList();
        /// <summary>
        /// Written by SetAllowUntrustedChain. When true, ValidateSignerChain runs the chain check
        /// even with an empty issuer list.
        /// </summary>
        private bool validateChain = false;
        private int signCount = 0;
        private bool signTtl = false;
        private string requiredElement = "";
        private bool excludeBodyId = false;
        private bool enableSendingSoap = false;
        private bool skipHeadingEmptyLines = false;
        private bool strictMode = false;
        private bool verifyReferences = true;
        /// <summary>
        /// verifiedIds and verifiedDigests share one index. They record every reference that passed
        /// under a Signature whose value also checked out, and ProcessSecurity clears them before
        /// verifying.
        /// </summary>
        private List<string> verifiedIds = new List<string>();
        private List<string> verifiedDigests = new List<string>();
        private bool checkDuplicates = true;
        private NodeList signatureValues = new NodeList();
        private IDebugWriter debugWriter = null;
        /// <summary>
        /// Case-insensitive list of debug output categories for ShouldLog. Any filter containing
        /// all enables every category.
        /// </summary>
        private string logFilter = "all";
        /// <summary>
        /// Receives signer, recipient, username and log callbacks. It stays null when the owner
        /// does not implement ISecurityEventSink, and every callback is then skipped.
        /// </summary>
        private ISecurityEventSink eventSink = null;

        // Methods
        public SoapSecurityProcessor(object owner, object context) : base(context) {
            // Only an owner that implements the sink interface gets callbacks. Any other owner
            // still works, but username checks then always fail unless they go through the
            // password digest path.
            if (owner is ISecurityEventSink) {
                this.eventSink = (ISecurityEventSink) owner;
            }
            this.document = new AtomXmlWriter(owner, context);
            this.logger = new SoapLogger(owner, context);
            this.logger.a("");
            this.logger.Q("");
        }

        public void SetVerifyReferences(bool value) {
            this.verifyReferences = value;
        }

        public void SetRequiredElement(string value) {
            this.requiredElement = value;
        }

        public void SetAllowUntrustedChain(bool value) {
            this.validateChain = value;
        }

        /// <summary>
        /// Replaces the list instead of merging, so passing an empty list removes every trusted
        /// issuer.
        /// </summary>
        public void SetTrustedIssuers(NodeList issuers) {
            this.trustedIssuers.Clear();
            this.trustedIssuers.AddRange(issuers);
        }

        public int GetSignedElementCount() {
            int count = this.signedElements.Count;
            return count;
        }

        /// <summary>
        /// An out-of-range index returns an empty string rather than throwing, so callers can loop
        /// up to GetSignedElementCount without a guard.
        /// </summary>
        public string GetSignedElement(int index) {
            string element;
            if ((index >= 0) && (index < this.signedElements.Count)) {
                element = (string) this.signedElements[index];
            }
            else {
                element = "";
            }
            return element;
        }

        /// <summary>
        /// Returns normalizeIssuerSubject, the same flag that the NormalizeIssuerSubject setting
        /// reads and writes.
        /// </summary>
        public bool IsComplete() {
            bool value = this.normalizeIssuerSubject;
            return value;
        }

        public void SetComplete(bool value) {
            this.normalizeIssuerSubject = value;
        }

        public int GetSigningTokenFormat() {
            int format = this.signingTokenFormat;
            return format;
        }

        public void SetSigningTokenFormat(int value) {
            this.signingTokenFormat = value;
        }

        /// <summary>
        /// Returns encryptionTokenFormat, the value behind the EncryptionSecurityTokenFormat
        /// setting.
        /// </summary>
        public int GetErrorCode() {
            int format = this.encryptionTokenFormat;
            return format;
        }

        public void SetErrorCode(int value) {
            this.encryptionTokenFormat = value;
        }

        public CertificateEntry GetEncryptionCertificate() {
            CertificateEntry certificate = this.encryptionCertificate;
            return certificate;
        }

        public void SetEncryptionCertificate(CertificateEntry certificate) {
            this.encryptionCertificate = certificate;
        }

        public CertificateEntry GetSigningCertificate() {
            CertificateEntry certificate = this.signingCertificate;
            return certificate;
        }

        public void SetSigningCertificate(CertificateEntry certificate) {
            this.signingCertificate = certificate;
        }

        public void SetEncryptionAlgorithm(string algorithm) {
            if (algorithm.StartsWith("http://", StringComparison.Ordinal)) {
                this.encryptionAlgorithm = algorithm;
            }
            else {
                algorithm = algorithm.ToUpper(CultureInfo.InvariantCulture);
                algorithm = StringUtil.G(algorithm);
                if (algorithm.Equals("AESCBC128") || (algorithm.Equals("AES") || algorithm.Equals("2.16.840.1.101.3.4.1.2"))) {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
                }
                else if (algorithm.Equals("AESCBC192") || algorithm.Equals("2.16.840.1.101.3.4.1.22")) {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
                }
                else if (algorithm.Equals("AESCBC256") || algorithm.Equals("2.16.840.1.101.3.4.1.42")) {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
                }
                else if (algorithm.Equals("3DES")) {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }
                else if (algorithm.Equals("DES")) {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#des-cbc";
                }
                else if (algorithm.Equals("AESGCM128") || (algorithm.Equals("AES128GCM") || algorithm.Equals("2.16.840.1.101.3.4.1.6"))) {
                    algorithm = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
                }
                else if (algorithm.Equals("AESGCM192") || (algorithm.Equals("AES192GCM") || algorithm.Equals("2.16.840.1.101.3.4.1.26"))) {
                    algorithm = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
                }
                else if (algorithm.Equals("AESGCM256") || (algorithm.Equals("AES256GCM") || algorithm.Equals("2.16.840.1.101.3.4.1.46"))) {
                    algorithm = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
                }
                else {
                    algorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                }
                this.encryptionAlgorithm = algorithm;
            }
        }

        public string GetKeyAgreementAlgorithm() {
            string algorithm = this.keyAgreementAlgorithm;
            return algorithm;
        }

        /// <summary>
        /// Fail always throws, so a value the check rejects never reaches the field. An accepted
        /// value replaces the previous one with no further normalisation.
        /// </summary>
        public void SetKeyAgreementAlgorithm(string algorithm) {
            if ((!StringUtil.Gp(algorithm) && ((!StringUtil.Ai(algorithm, "") && !StringUtil.Ai(algorithm, "")) && !StringUtil.Ai(algorithm, ""))) && !StringUtil.Ai(algorithm, "")) {
                this.Fail(0x4e0, "Invalid KeyAgreementAlgorithm: " + algorithm);
            }
            this.keyAgreementAlgorithm = algorithm;
        }

        /// <summary>
        /// Same pattern as SetKeyAgreementAlgorithm: a rejected value throws code 0x4d3 before the
        /// assignment runs.
        /// </summary>
        public void SetKeyDerivationMethod(string method) {
            if ((!StringUtil.Gp(method) && (!StringUtil.Ai(method, "") && !StringUtil.Ai(method, ""))) && !StringUtil.Ai(method, "")) {
                this.Fail(0x4d3, "Invalid KeyDerivationMethod: " + method);
            }
            this.keyDerivationMethod = method;
        }

        /// <summary>
        /// Rejected digests are reported with the same code and message prefix as
        /// SetKeyDerivationMethod, so the error text names the method rather than the digest.
        /// </summary>
        public void SetKeyDerivationDigest(string digest) {
            if ((!StringUtil.Gp(digest) && (((!StringUtil.Ai(digest, "") && !StringUtil.Ai(digest, "")) && !StringUtil.Ai(digest, "")) && !StringUtil.Ai(digest, ""))) && !StringUtil.Ai(digest, "")) {
                this.Fail(0x4d3, "Invalid KeyDerivationMethod: " + digest);
            }
            this.keyDerivationDigest = digest;
        }

        public CertificateEntry GetFallbackCertificate() {
            CertificateEntry certificate = this.fallbackCertificate;
            return certificate;
        }

        public void SetFallbackCertificate(CertificateEntry certificate) {
            this.fallbackCertificate = certificate;
        }

        /// <summary>
        /// The stream is only read when ProcessMessage runs, and Reset drops the reference without
        /// closing it.
        /// </summary>
        public void SetInputStream(ByteStream stream) {
            this.inputStream = stream;
        }

        /// <summary>
        /// Handles named settings. For each recognised name, when request.l() is true the branch
        /// returns the current value as text; otherwise it stores the value read from the request
        /// and the method returns an empty string. Unknown names go to the base class.
        /// RootSoapContent and rootSoapEncoding only return values and ignore any value supplied.
        /// </summary>
        protected internal override string GetSetting(ChannelRequest request) {
            if (request.u("SOAPPrefix")) {
                if (request.l()) {
                    return (this.GetSoapPrefix() ?? "");
                }
                this.SetSoapPrefix(request.t());
            }
            else if (request.u("SignerCACert")) {
                if (request.l()) {
                    return "";
                }
                string issuer = request.i();
                // A value beginning with + is passed through StringUtil.AF from offset 1 and
                // appended as one more issuer. Any other value clears the list and leaves that
                // value as the single trusted issuer.
                if (issuer.StartsWith("+", StringComparison.Ordinal)) {
                    trustedIssuers.Add(StringUtil.AF(issuer, 1));
                }
                else {
                    trustedIssuers.Clear();
                    trustedIssuers.Add(issuer);
                }
            }
            else if (request.u("DebugSymmetricKey")) {
                if (request.l()) {
                    return "";
                }
                string setting = request.i();
                // The value is split at the first |. For example, key1|00112233 stores the id key1
                // and the hex text 00112233 at the same index of debugKeyIds and debugKeys, so
                // repeated settings add entries rather than replacing them.
                int index = setting.IndexOf("|", StringComparison.Ordinal);
                string keyId = StringUtil.k(setting, 0, index);
                string keyHex = StringUtil.AF(setting, index + 1);
                this.debugKeyIds.Add(keyId);
                this.debugKeys.Add(keyHex);
            }
            else if (request.u("TransformSoapHeaderPayload")) {
                if (request.l()) {
                    return this.transformHeaderPayload.ToString();
                }
                this.transformHeaderPayload = request.G();
            }
            else if (request.u("TransformSoapBodyPayload")) {
                if (request.l()) {
                    return this.transformBodyPayload.ToString();
                }
                this.transformBodyPayload = request.G();
            }
            else if (request.u("SignSoapHeaderPayload")) {
                if (request.l()) {
                    return this.signHeaderPayload.ToString();
                }
                this.signHeaderPayload = request.G();
            }
            else if (request.u("EncryptSoapBodyPayload")) {
                if (request.l()) {
                    return this.encryptBodyPayload.ToString();
                }
                this.encryptBodyPayload = request.G();
            }
            else if (request.u("NormalizeIssuerSubject")) {
                if (request.l()) {
                    return this.IsComplete().ToString();
                }
                this.SetComplete(request.G());
            }
            else if (request.u("RootSoapContent")) {
                if (request.l()) {
                    return (this.GetMessageText() ?? "");
                }
            }
            else if (request.u("rootSoapEncoding")) {
                if (request.l()) {
                    return (this.rootEncoding ?? "");
                }
            }
            else if (request.u("requiredElement")) {
                if (request.l()) {
                    return (this.requiredElement ?? "");
                }
                this.requiredElement = request.t();
            }
            else if (request.u("SigningSecurityTokenFormat")) {
                if (request.l()) {
                    return this.GetSigningTokenFormat().ToString();
                }
                this.SetSigningTokenFormat(request.a());
            }
            else if (request.u("EncryptionSecurityTokenFormat")) {
                if (request.l()) {
                    return this.GetErrorCode().ToString();
                }
                this.SetErrorCode(request.a());
            }
            else if (request.u("SoapVer")) {
                if (request.l()) {
                    return this.GetSoapVersion().ToString();
                }
                this.SetSoapVersion(request.a());
            }
            else if (request.u("UsePasswordNonce")) {
                if (request.l()) {
                    return this.IsPasswordNonceUsed().ToString();
                }
                this.SetPasswordNonceUsed(request.G());
            }
            else if (request.u("SigningSoapBodyPayloadChildId")) {
                if (request.l()) {
                    return (this.bodyPayloadChildId ?? "");
                }
                this.bodyPayloadChildId = request.t();
            }
            else if (request.u("signTTL")) {
                if (request.l()) {
                    return this.signTtl.ToString();
                }
                this.signTtl = request.G();
            }
            else if (request.u("buildInclusiveNamespaces")) {
                if (request.l()) {
                    return this.buildInclusiveNamespaces.ToString();
                }
                this.buildInclusiveNamespaces = request.G();
            }
            else if (request.u("ExcludeBodyIdForUnsignedMsg")) {
                if (request.l()) {
                    return this.excludeBodyId.ToString();
                }
                this.excludeBodyId = request.G();
            }
            else if (request.u("EnableSendingSoap")) {
                if (request.l()) {
                    return this.enableSendingSoap.ToString();
                }
                this.enableSendingSoap = request.G();
            }
            else {
                if (!request.u("SkipHeadingEmptyLines")) {
                    return base.GetSetting(request);
                }
                if (request.l()) {
                    return this.skipHeadingEmptyLines.ToString();
                }
                this.skipHeadingEmptyLines = request.G();
            }
            return "";
        }

        public void SetLogFilter(string filter) {
            this.logFilter = filter;
        }

        /// <summary>
        /// Returns per-message state to its defaults and disposes the streams held by the body part
        /// and the cached attachments. Certificates, algorithm choices, trusted issuers,
        /// requiredElement, securityRole, soapVersion, skipHeadingEmptyLines and the verified id
        /// lists keep their values, so they carry over to the next message unless set again.
        /// </summary>
        public void Reset() {
            this.processedCount = 0;
            for (int index = 0; index < this.parts.Count; index++) {
                ((SwaAttachment) this.parts[index]).DisposeStreams();
            }
            this.parts.Clear();
            if (this.bodyPart != null) {
                this.bodyPart.DisposeStreams();
                this.bodyPart = null;
            }
            this.partHeader = EmptyBytes.f;
            this.rootSoap.y();
            this.rootEncoding = "UTF-8";
            this.inputStream = null;
            this.partReader = null;
            this.outputStream = null;
            this.messageHeaders.a();
            this.startId.a();
            this.boundary.a();
            this.headerText.y();
            this.signedIds.a();
            this.headerProcessed = false;
            this.signHeaderPayload = true;
            this.bodyText.y();
            this.encryptBodyPayload = true;
            this.securityPath.a();
            this.usernameTokenPath.a();
            this.encryptedKeyIds.Clear();
            this.encryptedKeyPaths.Clear();
            this.decryptedKeys.Clear();
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            // Clears the parsed document the same way LoadEnvelope does before each parse.
            this.document.YYW();
            this.logLevel = 1;
            this.logFilter = "all";
            this.contentDecrypted = false;
            this.signatureChecked = false;
            this.signerName = "";
            this.securityActor = "";
            this.timestampText = "";
            this.timestampChecked = false;
            this.usePasswordNonce = true;
            this.wssePrefix = "wsse";
            this.wsuPrefix = "wsu";
            this.timestamp.a();
            this.signingTokenFormat = 0;
            this.encryptionTokenFormat = 0;
            this.SetSoapPrefix("soapenv");
            this.buildInclusiveNamespaces = true;
            this.debugKeyIds.Clear();
            this.debugKeys.Clear();
            this.transformHeaderPayload = false;
            this.transformBodyPayload = false;
            this.excludeBodyId = false;
            this.signCount = 0;
            this.signTtl = false;
        }

        public string GetMessageText() {
            string text = this.rootSoap.C();
            return text;
        }

        public void SetDebugWriter(IDebugWriter writer) {
            this.debugWriter = writer;
        }

        /// <summary>
        /// Hands the raw bytes in partHeader to the part through XmlSecurityHelper.a. FindPartById
        /// treats a false result as the end of the available parts.
        /// </summary>
        private bool ApplyPartHeader(SwaAttachment part) {
            bool applied = XmlSecurityHelper.a(part, this.partHeader, base.s);
            return applied;
        }

        /// <summary>
        /// Records the outer message headers and pulls the root part's start id and the multipart
        /// boundary out of the media type parameters. A temporary SwaAttachment parses the headers,
        /// and the finally block disposes its streams on both success and failure.
        /// </summary>
        public void ParseMultipart(string headers) {
            this.messageHeaders.B(headers);
            this.partHeader = this.messageHeaders.m();
            SwaAttachment part = null;
            try {
                try {
                    part = new SwaAttachment();
                    part.Start(this.mimeHeaders.w());
                }
                catch (IOException exception) {
                    this.FailWith(0x4c8, exception);
                }
                // If Start threw, FailWith has already thrown as well, so part is set whenever
                // this point is reached.
                this.ApplyPartHeader(part);
                TextBuilder contentType = new TextBuilder();
                part.CopyTransferEncodingTo(contentType);
                // Only start and boundary are used; every other parameter is ignored. A repeated
                // start or boundary parameter is passed to the same builder again.
                NodeList parameters = IMediaTypeParameter.k(contentType.w());
                for (int i = 0; i < parameters.Count; i++) {
                    IMediaTypeParameter parameter = (IMediaTypeParameter) parameters[i];
                    if (parameter.G("start")) {
                        this.startId.B(AttributeListHelper.m(parameter.r()));
                        // The two trimming calls run only for a value wrapped in < and >, as in
                        // <root@host>. They cut the brackets off so the id can be matched against
                        // part Content-IDs.
                        if (this.startId.Gl("<") && this.startId.GC(">")) {
                            this.startId.z(1);
                            this.startId.Gx(this.startId.H() - 1);
                        }
                    }
                    else if (parameter.G("boundary")) {
                        this.boundary.B(parameter.r());
                    }
                }
            }
            finally {
                if (part != null) {
                    part.DisposeStreams();
                }
            }
        }

        /// <summary>
        /// Reads the root SOAP part from inputStream into rootSoap and parses it. Three layouts are
        /// handled: header bytes that already start the XML, a missing boundary where the whole
        /// stream is the envelope, and a multipart body where the start part is found by
        /// Content-ID.
        /// </summary>
        public void ProcessMessage() {
            ByteStream stream = this.inputStream;
            // The logging tap wraps the stream before the reader is built, so every byte the
            // reader takes is also copied to the .in debug output.
            if (this.ShouldLog("Incoming")) {
                stream = new LogTapStream(stream, this.debugWriter, ".in", this.messageHeaders.w());
            }
            this.partReader = new MimePartReader(stream, EmptyBytes.Y);
            MimePartReader reader = this.partReader;
            // When ParseMultipart supplied no header bytes, the first header block is read from
            // the stream itself. While skipHeadingEmptyLines is set, the loop removes two bytes at
            // a time from the front while the block still matches EmptyBytes.dxh.
            if (this.partHeader.Length == 0) {
                ByteBuffer2 header = new ByteBuffer2();
                header.w(reader.m());
                if (this.skipHeadingEmptyLines) {
                    while (header.r(EmptyBytes.dxh)) {
                        header.a(0, 2);
                    }
                }
                header.m(EmptyBytes.dxh);
                this.partHeader = header.X();
            }
            this.rootSoap.F(this.rootEncoding);
            // Byte 60 is the ASCII character <, so the header block already is the start of the
            // envelope and becomes rootSoap without any MIME handling.
            if (this.partHeader[0] == 60) {
                this.rootSoap.w(this.partHeader);
            }
            else if (this.boundary.H() == 0) {
                reader.y(false);
                reader.H(EmptyBytes.f);
                byte[] buffer = new byte[0x400];
                while (true) {
                    try {
                        int count = reader.hO(buffer);
                        if (count <= 0) {
                            break;
                        }
                        this.rootSoap.V(buffer, 0, count);
                    }
                    catch (IOException exception) {
                        this.FailWith(0x4c8, exception);
                    }
                }
                this.LogInfo("Read Only one part:");
                this.LogInfo(this.rootSoap.C());
            }
            else {
                reader.y(true);
                reader.H(StringUtil.kI("--" + this.boundary.w()));
                reader.l(base.s);
                // The start part is looked up by Content-ID, and FindPartById may read and cache
                // earlier attachments on the way. A missing start part fails with code 0x4c9.
                this.bodyPart = this.FindPartById(this.startId.w());
                if (this.bodyPart == null) {
                    this.Fail(0x4c9, "Cannot find body part.");
                }
                // FindPartById drains the parts it reads itself, so this read only happens when
                // the body part is still open.
                if (!this.bodyPart.IsClosed()) {
                    try {
                        ReadMimePart(this.bodyPart, this.partReader, this.boundary);
                    }
                    catch (IOException exception) {
                        this.FailWith(0x4c8, exception);
                    }
                }
                try {
                    this.bodyPart.SetHashTarget(this.rootSoap);
                }
                catch (IOException exception) {
                    this.FailWith(0x4c8, exception);
                }
            }
            // Parsing runs for all three layouts. The optional .ieb dump afterwards writes
            // rootSoap as bytes, before any decryption.
            this.LoadEnvelope();
            if (this.ShouldLog("IncomingMessage")) {
                this.debugWriter.w(".ieb", this.rootSoap.X());
            }
        }

        /// <summary>
        /// Parses rootSoap into document and derives the state the rest of the class depends on:
        /// prefix and SOAP version, usernameTokenPath, securityPath, headerText, signedIds and
        /// bodyText. It runs again after every decryption, so these values are recomputed from the
        /// current text each time.
        /// </summary>
        private void LoadEnvelope() {
            this.document.YYW();
            this.document.Hf(true);
            try {
                if (this.logLevel >= 2) {
                    this.LogDebug("Loading root soap:" + this.rootSoap.C());
                }
                // Any parse failure becomes code 0x4ca through FailWith, which throws, so the path
                // selection below only runs on a parsed envelope.
                this.document.ZA(this.rootSoap.C());
            }
            catch (Exception exception) {
                this.FailWith(0x4ca, exception);
            }
            this.document.HU("/Envelope");
            this.SetSoapPrefix(this.document.Li());
            // The version comes from the declaration whose prefix equals soapPrefix. The SOAP 1.1
            // envelope URI gives 1 and any other URI gives 2, and when no declaration matches,
            // soapVersion keeps its previous value.
            if (!StringUtil.Gp(this.soapPrefix)) {
                for (int i = 0; i < this.document.La().Count; i++) {
                    NamespaceDecl declaration = (NamespaceDecl) this.document.La()[i];
                    if (declaration.Q().Equals(this.soapPrefix)) {
                        if (declaration.N().Equals("http://schemas.xmlsoap.org/soap/envelope/")) {
                            this.soapVersion = 1;
                        }
                        else {
                            this.soapVersion = 2;
                        }
                        break;
                    }
                }
            }
            if (this.document.Hv("/Envelope/Header")) {
                this.document.HU("/Envelope/Header");
                // SOAP 1.1 names the targeting attribute actor and later versions name it role, so
                // every role-based path below uses this name.
                string roleAttribute = (this.soapVersion == 1) ? "actor" : "role";
                this.securityPath.a();
                this.usernameTokenPath.a();
                // A Security header addressed by securityActor takes priority when it contains a
                // UsernameToken. Otherwise the first Security/UsernameToken anywhere in the header
                // is used.
                if (this.securityActor.Length > 0) {
                    string path = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.securityActor + "\"]";
                    if (this.document.Hv(path + "/UsernameToken")) {
                        this.usernameTokenPath.B(path);
                    }
                }
                if (this.usernameTokenPath.H() <= 0) {
                    string tokenPath = "/Envelope/Header/Security/UsernameToken";
                    if (this.document.Hv(tokenPath)) {
                        ElementNode token = this.document.Hb(tokenPath).p();
                        this.usernameTokenPath.B(token.C());
                    }
                }
                bool securityFound = false;
                // A configured securityRole picks the Security header by attribute with no
                // fallback and no failure check. Without one, the header children are scanned
                // below.
                if (this.securityRole.H() > 0) {
                    string rolePath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.securityRole.w() + "\"]";
                    if (this.document.Hv(rolePath)) {
                        this.securityPath.B(rolePath);
                    }
                }
                else {
                    string headerPath = "/Envelope/Header";
                    this.document.HU(headerPath);
                    NodeList children = this.document.z();
                    int securityCount = 0;
                    bool securitySelected = false;
                    // Security children are counted so the chosen one can be addressed by
                    // position, for example /Envelope/Header/Security[2] for the second Security
                    // element. A Security element with a role attribute copies that role into
                    // securityRole and, when no UsernameToken path exists, is addressed by role
                    // instead. Security elements holding a UsernameToken are counted but never
                    // selected here.
                    for (int j = 0; j < children.Count; j++) {
                        ElementNode child = (ElementNode) children[j];
                        if (child.S("Security")) {
                            securityFound = true;
                            securityCount++;
                            if (!securitySelected) {
                                if (child.Mr("UsernameToken") == null) {
                                    string role = null;
                                    for (int k = 0; k < child.gwc.Count; k++) {
                                        AttributeNode attribute = (AttributeNode) child.gwc[k];
                                        if (attribute.m(roleAttribute)) {
                                            role = attribute.V();
                                            this.securityRole.B(role);
                                            break;
                                        }
                                    }
                                    if (StringUtil.Gp(role)) {
                                        securitySelected = true;
                                        headerPath = headerPath + "/Security[" + securityCount + "]";
                                        this.securityPath.B(headerPath);
                                    }
                                    else if (this.usernameTokenPath.H() <= 0) {
                                        string rolePath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.securityRole.w() + "\"]";
                                        if (this.document.Hv(rolePath)) {
                                            this.securityPath.B(rolePath);
                                        }
                                    }
                                }
                            }
                        }
                        else {
                            // Any other header child becomes headerText and has its wsu:Id added
                            // to signedIds. The text is either canonicalised with exclusive C14N
                            // and reparsed, when transformHeaderPayload is set, or taken from the
                            // document as it is. Each later child overwrites the previous
                            // headerText.
                            if (this.transformHeaderPayload) {
                                string xml = XmlSecurityHelper.e(this.rootSoap.C(), this.document.Lm(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
                                AtomXmlWriter header = new AtomXmlWriter(null, new object());
                                header.Hf(true);
                                header.ZA(xml);
                                header.HU("/Header/");
                                this.SetHeaderText(header.LS());
                            }
                            else {
                                this.SetHeaderText(this.document.u(child.G(), child.D()));
                            }
                            this.signedIds.B(XmlSecurityHelper.m(child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
                        }
                        // Scanning stops once a role-less Security element has been selected and
                        // header text exists, so children after that point are not captured.
                        if (securitySelected && (this.headerText.V() > 0)) {
                            break;
                        }
                    }
                    // The failure is raised only when at least one Security element was seen but
                    // neither a Security path nor a UsernameToken path came out of the scan.
                    if (securityFound && (this.usernameTokenPath.H() <= 0) && (this.securityPath.H() <= 0)) {
                        this.Fail(0x4b1, "Cannot find valid Securty node or UsernameToken.");
                    }
                }
            }
            // bodyText is filled the same way as headerText, with transformBodyPayload choosing
            // between canonicalised and unmodified text.
            if (this.document.Hv("/Envelope/Body")) {
                this.document.HU("/Envelope/Body");
                if (this.transformBodyPayload) {
                    string bodyXml = XmlSecurityHelper.e(this.rootSoap.C(), this.document.Lm(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
                    AtomXmlWriter body = new AtomXmlWriter(null, new object());
                    body.Hf(true);
                    body.ZA(bodyXml);
                    body.HU("/Body/");
                    this.SetBodyText(body.LS());
                }
                else {
                    this.SetBodyText(this.document.LS());
                }
            }
        }

        /// <summary>
        /// Copies one part's content from reader into part until the next --boundary delimiter,
        /// then closes the part and runs TransformAndCopy. A CR LF pair (13 10) that ends a chunk
        /// is held back and written as EmptyBytes.dxh only if another chunk follows, so the line
        /// break in front of the delimiter never reaches the content. Always returns true; read
        /// failures surface as IOException.
        /// </summary>
        public static bool ReadMimePart(SwaAttachment part, MimePartReader reader, TextBuilder boundary) {
            reader.y(false);
            reader.H(EmptyBytes.Y);
            reader.y(true);
            reader.H(StringUtil.kI("--" + boundary.w()));
            byte[] buffer = new byte[0x1000];
            byte[] pendingLineEnd = null;
            while (true) {
                int count = reader.hO(buffer);
                if (count <= 0) {
                    break;
                }
                if (pendingLineEnd != null) {
                    part.WriteContent(pendingLineEnd, 0, pendingLineEnd.Length);
                    pendingLineEnd = null;
                }
                // Example: a 4096-byte chunk ending in 13 10 is written as 4094 bytes and the
                // two-byte ending waits. If the next read returns nothing, that ending is dropped.
                if (((count > 1) && (buffer[count - 2] == 13)) && (buffer[count - 1] == 10)) {
                    pendingLineEnd = EmptyBytes.dxh;
                    count -= 2;
                }
                else if ((count == buffer.Length) && (buffer[count - 1] == 13)) {
                    byte[] next = new byte[1];
                    int read = reader.MU(next, 0, next.Length);
                    if (read > 0) {
                        int nextByte = next[0] & 0xff;
                        if (nextByte == 10) {
                            pendingLineEnd = EmptyBytes.dxh;
                            count--;
                        }
                        else {
                            byte[] extended = new byte[count + 1];
                            ArrayUtil.xL(buffer, 0, extended, 0, count);
                            extended[count] = (byte) (nextByte & 0xff);
                            part.WriteContent(extended, 0, count + 1);
                            continue;
                        }
                    }
                }
                part.WriteContent(buffer, 0, count);
            }
            part.SetClosed(true);
            part.TransformAndCopy();
            return true;
        }

        private bool IsLenientMultipart() {
            return false;
        }

        /// <summary>
        /// Reads the next part's header block into partHeader and reports whether one was found.
        /// The test against -- stops the part list with false. The test against EmptyBytes.dxh
        /// keeps the block without its first two bytes and with EmptyBytes.dxh appended. A block
        /// that passes neither test clears partHeader, which also returns false.
        /// </summary>
        private bool ReadNextPartHeader() {
            MimePartReader reader = this.partReader;
            reader.y(false);
            reader.H(EmptyBytes.Y);
            byte[] header = reader.m();
            if ((header.Length == 0) && this.IsLenientMultipart()) {
                header = reader.m();
                if ((header.Length > 0) && !ByteBuffer2.G(header, StringUtil.kI("--"))) {
                    if (!ByteBuffer2.G(header, EmptyBytes.dxh)) {
                        ByteBuffer2 prefixed = new ByteBuffer2(EmptyBytes.dxh);
                        prefixed.m(header);
                        header = prefixed.X();
                    }
                }
            }
            if (ByteBuffer2.G(header, StringUtil.kI("--"))) {
                return false;
            }
            if (ByteBuffer2.G(header, EmptyBytes.dxh)) {
                ByteBuffer2 trimmed = new ByteBuffer2();
                trimmed.p(header, 2, header.Length - 2);
                trimmed.m(EmptyBytes.dxh);
                this.partHeader = trimmed.X();
            }
            else {
                this.partHeader = EmptyBytes.f;
            }
            return (this.partHeader.Length > 0);
        }

        /// <summary>
        /// Checks one ds:Signature: every Reference digest is recomputed and compared, then
        /// SignedInfo is canonicalised and checked against SignatureValue with the signing
        /// certificate. Any mismatch throws through Fail or FailWith, and the ids and digests are
        /// recorded only when the whole signature passes.
        /// </summary>
        private void VerifySignature(ElementNode signature, string signaturePath) {
            ElementNode canonicalizationMethod = XmlSecurityHelper.e(signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
            string canonicalization = XmlSecurityHelper.m(canonicalizationMethod, "Algorithm");
            string signatureMethod = XmlSecurityHelper.V(signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
            string signatureValue = XmlSecurityHelper.B(signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
            string prefixList = XmlSecurityHelper.V(canonicalizationMethod, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
            ElementNode keyInfo = XmlSecurityHelper.e(signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            // Read before NotifySignerKey, which may adopt a certificate from the message's own
            // token. The chain check below then runs only for a certificate that came from the
            // message.
            bool signerUnknown = this.GetSigningCertificate() == null;
            this.NotifySignerKey(keyInfo);
            ElementNode envelope = this.document.Hb("/Envelope");
            NodeList references = XmlSecurityHelper.V(signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");
            List<string> ids = new List<string>();
            List<string> digests = new List<string>();
            for (int i = 0; i < references.Count; i++) {
                ElementNode reference = (ElementNode) references[i];
                string uri = XmlSecurityHelper.m(reference, "URI");
                this.LogDebug("Verify ref uri=" + uri);
                string digestMethod = XmlSecurityHelper.V(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                string expectedDigest = XmlSecurityHelper.B(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
                string transform = XmlSecurityHelper.V(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                string referencePrefixList = XmlSecurityHelper.V(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
                SwaAttachment part = null;
                string actualDigest = "";
                TextBuilder rawDigest = new TextBuilder();
                string referenceId = "";
                // A #id URI points into the envelope and is digested from rootSoap; a cid: URI
                // points to an attachment found by Content-ID. Any other URI form fails with code
                // 0x4cc.
                if (uri.StartsWith("#", StringComparison.Ordinal)) {
                    string id = StringUtil.AF(uri, 1);
                    referenceId = id;
                    actualDigest = this.ComputeReferenceDigest(this.rootSoap.C(), id, transform, referencePrefixList, digestMethod, envelope.Q(), envelope.m());
                }
                else if (uri.StartsWith("cid:", StringComparison.Ordinal)) {
                    string contentId = StringUtil.AF(uri, 4);
                    referenceId = contentId;
                    part = this.FindPartById(contentId);
                    if (part == null) {
                        this.Fail(0x4c9, "Cannot find part with id: " + contentId + " to verify.");
                    }
                    else {
                        // StringUtil.AF receives the index just past the first # of the
                        // DigestMethod URI, so for a method ending in #sha256 the part gets the
                        // text after that #.
                        string digestName = StringUtil.AF(digestMethod, digestMethod.IndexOf('#') + 1);
                        part.SetDigestName(digestName);
                        part.SetTransform(transform);
                        TextBuilder digest = new TextBuilder();
                        try {
                            part.ComputeHashes(digest, false, rawDigest, !this.verifyReferences);
                        }
                        catch (IOException exception) {
                            this.FailWith(0x4c8, exception);
                        }
                        actualDigest = StringUtil.C(digest.m());
                    }
                }
                else {
                    this.Fail(0x4cc, "Unknown reference: " + uri);
                }
                // Line breaks are removed from both values so that a DigestValue wrapped across
                // lines in the XML still compares equal to the computed one.
                expectedDigest = expectedDigest.Replace("\n", "");
                expectedDigest = expectedDigest.Replace("\r", "");
                actualDigest = actualDigest.Replace("\n", "");
                actualDigest = actualDigest.Replace("\r", "");
                this.LogDebug("Verify ref DigestValue=" + expectedDigest);
                this.LogDebug("Verify ref ActualDigest=" + actualDigest);
                bool matches = expectedDigest.Equals(actualDigest);
                // When the canonicalised attachment digest differs and the part also produced a
                // digest of its unmodified bytes, that second digest is compared before failing.
                if (!matches && (rawDigest.H() > 0)) {
                    this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
                    matches = expectedDigest.Equals(StringUtil.C(rawDigest.m()));
                }
                // For an attachment mismatch, the URI, transform, headers and transformed content
                // are written to the error log before the failure with code 0x4cd, to show what
                // was actually hashed.
                if (!matches) {
                    if (part != null) {
                        this.LogError("Attachment Uri:" + uri);
                        this.LogError("Attachment transform:" + part.GetTransform());
                        TextBuilder headers = new TextBuilder();
                        part.WriteHeaders(headers);
                        this.LogError("Attachment transformed headers:" + headers.w());
                        this.LogError("Attachment transformed content:");
                        try {
                            ByteBuffer2 target = new ByteBuffer2();
                            MimeContentSink sink = new MimeContentSink(this.mimeHeaders.w(), "");
                            this.LogStream(part.BuildSignedStream(false, sink, target, false));
                        }
                        catch (IOException exception) {
                            this.LogError("Not able to read transformed content." + EdiException.G(exception));
                        }
                    }
                    string[] failure = new string[] { "Digest verification failed for: ", uri, ", Expected: ", expectedDigest, ", but was: ", actualDigest };
                    this.Fail(0x4cd, string.Concat(failure));
                }
                // A reference id already passed under an earlier Signature must carry the same
                // expected digest. Two signatures that disagree about one id fail with code 0x4ca.
                string previousDigest = this.FindDigestForId(referenceId);
                if (!StringUtil.Gp(previousDigest)) {
                    if (!StringUtil.Ai(previousDigest, expectedDigest)) {
                        string[] duplicate = new string[] { "Invalid document, there are multiple digests values for the same id: ", referenceId, ", first digest: ", previousDigest, ", second digest : ", actualDigest };
                        this.Fail(0x4ca, string.Concat(duplicate));
                    }
                }
                // Only ids not recorded by an earlier signature are queued. When every reference
                // was recorded earlier, ids stays empty and the SignedInfo check below does not
                // run for this signature.
                if (!this.HasVerifiedReference(referenceId)) {
                    ids.Add(referenceId);
                    digests.Add(expectedDigest);
                }
            }
            // The loop above does nothing for a signature with no references, so that case is
            // rejected here with code 0x4cb.
            if (references.Count == 0) {
                this.Fail(0x4cb, "Failed to verify signature: the signature has no references.");
            }
            // SignedInfo is canonicalised with the signature's own method and prefix list and
            // checked against SignatureValue. The queued ids and digests are added only after that
            // succeeds, so a failed signature leaves nothing that later signatures could match.
            if (ids.Count > 0) {
                string signedInfo = this.TransformSignedInfo(canonicalization, prefixList, signaturePath, "", null);
                try {
                    XmlSecurityHelper.e(signedInfo, this.GetSigningCertificate(), signatureMethod, signatureValue);
                    if (signerUnknown && (this.GetSigningCertificate() != null)) {
                        this.ValidateSignerChain();
                    }
                    this.verifiedIds.AddRange(ids);
                    this.verifiedDigests.AddRange(digests);
                }
                catch (Exception exception) {
                    this.FailWith(0x4cb, exception);
                }
            }
        }

        /// <summary>
        /// Returns the digest stored at the same index as the first matching id, or an empty string
        /// when the id was never verified.
        /// </summary>
        private string FindDigestForId(string id) {
            for (int i = 0; i < this.verifiedIds.Count; i++) {
                if (StringUtil.Ai(id, this.verifiedIds[i])) {
                    return this.verifiedDigests[i];
                }
            }
            return "";
        }

        /// <summary>
        /// Public counterpart of FindDigestForId that only reports whether the id passed under some
        /// verified signature in the last ProcessSecurity.
        /// </summary>
        public bool HasVerifiedReference(string id) {
            for (int i = 0; i < this.verifiedIds.Count; i++) {
                if (StringUtil.Ai(id, this.verifiedIds[i])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one CertificateEntry per trusted issuer subject and runs TrustChainValidator on
        /// the signing certificate. The check is skipped when validateChain is false and the issuer
        /// list is empty, and any nonzero result code is thrown as an EdiException carrying that
        /// code.
        /// </summary>
        private void ValidateSignerChain() {
            NodeList issuers = new NodeList();
            for (int i = 0; i < this.trustedIssuers.Count; i++) {
                string subject = (string) this.trustedIssuers[i];
                CertificateEntry issuer = new CertificateEntry(7, subject, "", "*");
                issuers.Add(issuer);
            }
            if (this.validateChain || (issuers.Count > 0)) {
                TrustChainValidator validator = new TrustChainValidator();
                validator.i(issuers);
                int code = validator.D(this.GetSigningCertificate());
                if (code != 0) {
                    throw new EdiException(code, "The signature value is ok, but the signer cert chain is not trusted. Code: " + code);
                }
            }
        }

        /// <summary>
        /// Decrypts one EncryptedData element and returns the plaintext XML that replaces it. An
        /// attachment target is decrypted in place inside its part and an empty string is returned.
        /// The symmetric key is found by the wsse Reference in KeyInfo and decrypted on first use,
        /// then cached in decryptedKeys.
        /// </summary>
        private string DecryptElement(ElementNode encryptedData) {
            string dataId = XmlSecurityHelper.m(encryptedData, "Id");
            string mimeType = XmlSecurityHelper.m(encryptedData, "MimeType");
            string type = XmlSecurityHelper.m(encryptedData, "Type");
            string algorithm = XmlSecurityHelper.V(encryptedData, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");
            string keyId = "";
            ElementNode keyInfo = XmlSecurityHelper.e(encryptedData, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            if (keyInfo != null) {
                // The reference is looked up under the WSS 1.0 namespace first and the 1.1
                // namespace second. A reference that is missing or does not begin with # fails
                // with code 0x4ce.
                keyId = XmlSecurityHelper.V(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
                if (StringUtil.Gp(keyId)) {
                    keyId = XmlSecurityHelper.V(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
                }
                if (StringUtil.Gp(keyId)) {
                    this.Fail(0x4ce, "Could not find key id for: " + dataId);
                }
                if (!keyId.StartsWith("#", StringComparison.Ordinal)) {
                    this.Fail(0x4ce, "Invalid key reference id: " + keyId);
                }
                keyId = StringUtil.AF(keyId, 1);
            }
            FileContent key = new FileContent();
            int index = -1;
            // With a keyId, only the entry carrying that id is decrypted. Without one, every entry
            // passes the filter and is decrypted in turn, because index is only set when an
            // entry's id equals keyId. Each decrypted key is stored back at its own index.
            for (int i = 0; i < this.encryptedKeyIds.Count; i++) {
                if (StringUtil.Gp(keyId) || this.encryptedKeyIds[i].Equals(keyId)) {
                    if (this.encryptedKeyIds[i].Equals(keyId)) {
                        index = i;
                    }
                    key = (FileContent) this.decryptedKeys[i];
                    if (key == null) {
                        this.LogDebug("Decrypting Key: " + keyId);
                        EncryptedKeyInfo keyContext = this.ReadEncryptedKey(this.document, this.encryptedKeyPaths[i].ToString());
                        this.NotifyRecipientKey(i, algorithm);
                        // Decryption needs the encryption certificate or the fallback certificate.
                        // The only exception is debugging, with logLevel at least 2 and at least
                        // one debug symmetric key.
                        if (this.GetEncryptionCertificate() == null && this.GetFallbackCertificate() == null) {
                            if (this.logLevel >= 2 && debugKeys.Count > 0) {
                                this.LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
                            }
                            else {
                                this.Fail(0x4d6, "Cannot decrypt key. No certificate is specified.");
                            }
                        }
                        key = new FileContent();
                        try {
                            this.LogDebug("doDecryptKey now");
                            // In debugging mode a single debug key is used whatever its id. With
                            // several, the one whose id matches keyId is chosen, and if none
                            // matches nothing is loaded.
                            if ((this.GetEncryptionCertificate() == null && this.logLevel >= 2) && (this.debugKeys.Count > 0)) {
                                this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                                if (this.debugKeys.Count == 1) {
                                    this.LogDebug("There is only one debug symmetric key, just use it: " + this.debugKeys[0]);
                                    if (this.debugKeyIds.Count == 1) {
                                        this.LogDebug("There is only one debug symmetric key, its key id is: " + this.debugKeyIds[0]);
                                    }
                                    key.k(StringUtil.kC(this.debugKeys[0].ToString()));
                                }
                                else {
                                    this.LogDebug("Try to find debug symmetric key, by key id: " + keyId);
                                    for (int j = 0; j < this.debugKeyIds.Count; j++) {
                                        string debugKeyId = this.debugKeyIds[j].ToString();
                                        if (StringUtil.Ai(debugKeyId, keyId)) {
                                            string hex = this.debugKeys[j].ToString();
                                            this.LogDebug("OK, found debug symmetric key: " + hex);
                                            key.k(StringUtil.kC(hex));
                                            break;
                                        }
                                    }
                                }
                            }
                            // DecryptKey runs when key.D() returns 0. A failure with the
                            // encryption certificate is retried with fallbackCertificate when one
                            // is set; otherwise it is rethrown as EdiException.
                            if (key.D() == 0) {
                                try {
                                    this.DecryptKey(keyContext, this.GetEncryptionCertificate(), algorithm, key);
                                }
                                catch (Exception exception) {
                                    if (this.fallbackCertificate != null) {
                                        this.DecryptKey(keyContext, this.fallbackCertificate, algorithm, key);
                                    }
                                    else {
                                        throw new EdiException(exception);
                                    }
                                }
                            }
                            // The second log line uses the same id|hex form that the
                            // DebugSymmetricKey setting parses, so a logged key can be supplied
                            // back for a later debugging run.
                            if (this.logLevel >= 2) {
                                this.LogDebug("decrypted symmetric key:" + StringUtil.kQ(key.w()));
                                this.LogDebug("DebugSymmetricKey=" + keyId + "|" + StringUtil.kQ(key.w()));
                            }
                            this.decryptedKeys.SetItem(key, i);
                        }
                        catch (EdiException failure) {
                            // The failure message is extended with the issuer and serial number
                            // that the EncryptedKey asks for, next to those of the configured
                            // certificate. The configured serial is shown in both decimal and hex,
                            // since the XML serial may be written in either.
                            ElementNode encryptedKey = this.document.Hb(this.encryptedKeyPaths[i].ToString());
                            string requiredIssuer = XmlSecurityHelper.B(encryptedKey, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                            string requiredSerial = XmlSecurityHelper.B(encryptedKey, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                            string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                            if (!StringUtil.Gp(requiredIssuer)) {
                                CertificateEntry certificate = this.GetEncryptionCertificate();
                                if (!requiredIssuer.Equals(certificate.QS())) {
                                    string[] issuerText = new string[] { message, " The required certificate's issuer is: '", requiredIssuer, "' but the specified certificate's issuer is '", certificate.QS(), "'." };
                                    message = string.Concat(issuerText);
                                }
                                if (!requiredSerial.Equals(certificate.Qk())) {
                                    string serialHex = certificate.Qk();
                                    string serialDecimal = CertificateExchangeItem.HexToDecimalString(serialHex);
                                    string[] serialText = new string[] { message, " The required certificate's serial number is: '", requiredSerial, "' but the specified certificate's serial number is '", serialDecimal, "' (Hex:'", serialHex, "')." };
                                    message = string.Concat(serialText);
                                }
                            }
                            message = message + " Inner Exception: " + failure.D();
                            this.Fail(0x4d6, message);
                        }
                    }
                    // A key whose id equals keyId ends the search early. Without a keyId the loop
                    // only ends after every key has been tried.
                    if (index >= 0) {
                        break;
                    }
                }
            }
            // With no keyId and no id match, the first cached key is used when at least one
            // EncryptedKey exists. Otherwise the lookup fails with code 0x4ce.
            if (index < 0) {
                if (StringUtil.Gp(keyId) && (this.decryptedKeys.Count > 0)) {
                    index = 0;
                    key = (FileContent) this.decryptedKeys[0];
                }
                else {
                    this.Fail(0x4ce, "Cannot find key for id: " + keyId);
                }
            }
            ElementNode cipherData = XmlSecurityHelper.e(encryptedData, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
            ElementNode cipherReference = XmlSecurityHelper.e(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
            string cipherValue = XmlSecurityHelper.B(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            // EncryptedData must carry either a CipherReference or a CipherValue; with neither it
            // fails with code 0x4cf.
            if ((cipherReference == null) && StringUtil.Gp(cipherValue)) {
                this.Fail(0x4cf, "No CipherReference or CipherValue node found in: " + dataId);
            }
            // An attachment reference must use cid:. The part is decrypted in place, takes the
            // MimeType as its content type when one is given, and the method returns an empty
            // string, so the caller's replace removes the EncryptedData element from the envelope.
            if (cipherReference != null) {
                string referenceUri = XmlSecurityHelper.m(cipherReference, "URI");
                if (!referenceUri.StartsWith("cid:", StringComparison.Ordinal)) {
                    this.Fail(0x4d0, "Only cid references are supported.");
                }
                string contentId = StringUtil.AF(referenceUri, 4);
                if (StringUtil.Gp(contentId)) {
                    this.Fail(0x4ca, "Bad format, the cid is empty.");
                }
                string transform = XmlSecurityHelper.V(cipherReference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                SwaAttachment part = this.FindPartById(contentId);
                if (part == null) {
                    this.Fail(0x4c9, "Cannot find part with id: " + contentId);
                }
                try {
                    part.SetEnabled(true);
                    part.SetAttachmentMode(type);
                    part.ProcessEncrypted(key, algorithm, this.boundary);
                }
                catch (IOException exception) {
                    this.FailWith(0x4d4, exception);
                }
                if (!StringUtil.Gp(mimeType)) {
                    part.SetContentType(mimeType);
                }
                return "";
            }
            // Inline ciphertext is decrypted with the chosen key and turned into text using
            // rootEncoding, giving the XML fragment that replaces the element.
            return StringUtil.Au(XmlSecurityHelper.t(cipherValue, algorithm, key), this.rootEncoding);
        }

        /// <summary>
        /// Key-wrap algorithms only work with ECDH-ES key agreement, and any other agreement method
        /// fails with code 0x4e0. Every other case goes to the RSA path, which uses the ciphertext,
        /// digest, MGF and OAEP values that ReadEncryptedKey stored in the context.
        /// </summary>
        private void DecryptKey(EncryptedKeyInfo context, CertificateEntry certificate, string algorithm, FileContent key) {
            if (!StringUtil.Gp(context.g) && IsKeyWrapAlgorithm(context.g)) {
                if (StringUtil.Ai(context.w, "http://www.w3.org/2009/xmlenc11#ECDH-ES")) {
                    this.DecryptAgreedKey(context, certificate, algorithm, key);
                }
                else {
                    this.Fail(0x4e0, "Not supported for KeyAgreementMethod: " + context.w);
                }
            }
            else {
                XmlSecurityHelper.r(context.K, context.o, certificate, context.Q, context.a, key);
            }
        }

        /// <summary>
        /// Derives a shared key from the sender's ephemeral EC public key and the private key
        /// behind the certificate. The derived key is then either used to unwrap the real key or
        /// used directly. A curve given as urn:oid: followed by an identifier is passed on from
        /// offset 8, the length of that prefix.
        /// </summary>
        private void DecryptAgreedKey(EncryptedKeyInfo context, CertificateEntry certificate, string algorithm, FileContent key) {
            byte[] publicKey = StringUtil.B(context.iio);
            string curve = context.e.ToLower(CultureInfo.InvariantCulture);
            if (curve.StartsWith("urn:oid:", StringComparison.Ordinal)) {
                curve = StringUtil.AF(curve, 8);
            }
            EcKeyPair peerKey = new EcKeyPair();
            peerKey.i(curve);
            peerKey.N(publicKey);
            KeyParams peerParams = new KeyParams();
            peerParams.G(peerKey, false);
            KeyParams privateParams = new KeyParams();
            // The certificate's private key is cast to EcKeyPair, so this path needs a certificate
            // whose key is an EC key.
            EcKeyPair privateKey = (EcKeyPair) CryptoFactory.w(certificate);
            privateParams.G(privateKey, true);
            byte[] derived = this.DeriveKey(privateParams, peerParams, context.g, algorithm, context.R, context.j);
            TextBuilder keyBytes = new TextBuilder();
            // For key wrap, the derived bytes are an AES key-encryption key used to unwrap the
            // CipherValue, and an unwrap failure is reported as code 0x2c8. Otherwise the derived
            // bytes are the content key itself.
            if (IsKeyWrapAlgorithm(context.g)) {
                AesCipher cipher = new AesCipher();
                byte[] wrapped = StringUtil.B(context.K);
                try {
                    keyBytes.i(cipher.j(derived, wrapped, 0, wrapped.Length));
                }
                catch (Exception) {
                    this.Fail(0x2c8, "Error decrypting: Failed to unwrap AES key.");
                }
            }
            else {
                keyBytes.i(derived);
            }
            key.t(keyBytes);
        }

        /// <summary>
        /// Reads one EncryptedKey at path into an EncryptedKeyInfo. Key-wrap algorithms hand the
        /// element's XML to XmlEncryptionReader; the RSA path reads OAEPparams, MGF and
        /// DigestMethod itself. Both paths finish by storing the CipherValue text in the context.
        /// </summary>
        private EncryptedKeyInfo ReadEncryptedKey(AtomXmlWriter source, string path) {
            source.HU(path);
            ElementNode encryptedKey = source.LN();
            ElementNode method = XmlSecurityHelper.e(encryptedKey, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
            string algorithm = XmlSecurityHelper.m(method, "Algorithm");
            this.LogDebug("Algorithm: " + algorithm);
            EncryptedKeyInfo context = new EncryptedKeyInfo();
            if (IsKeyWrapAlgorithm(algorithm)) {
                string xml = source.Lo();
                XmlEncryptionReader reader = new XmlEncryptionReader(null, new object());
                reader.Hf(true);
                reader.ZA(xml);
                context = reader.k;
            }
            else {
                string oaepText = XmlSecurityHelper.B(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
                TextBuilder parameters = new TextBuilder();
                if (!StringUtil.Gp(oaepText)) {
                    this.LogDebug("OAEPparaams: " + oaepText);
                    parameters.B(oaepText);
                    parameters.C();
                    parameters.j();
                }
                context.a = parameters.w();
                string mgf = XmlSecurityHelper.V(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
                // For the two RSA-OAEP algorithm URIs, a missing MGF element defaults to MGF1 with
                // SHA-1. Other algorithms keep whatever MGF value was found.
                if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep")) {
                    if (StringUtil.Gp(mgf)) {
                        mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
                    }
                    this.LogDebug("MGF:" + mgf);
                }
                context.Q = mgf;
                string digestMethod = XmlSecurityHelper.V(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
                this.LogDebug("DigestMethod: " + digestMethod);
                context.o = digestMethod;
            }
            ElementNode cipherValueNode = XmlSecurityHelper.e(encryptedKey, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            string cipherValue = XmlSecurityHelper.B(cipherValueNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
            this.LogDebug("CipherValue: " + cipherValue);
            context.K = cipherValue;
            return context;
        }

        /// <summary>
        /// Checks the UsernameToken at usernameTokenPath. The token is looked up under the WSS 1.0
        /// namespace and then 1.1, and a missing token or Password fails with code 0x4b1.
        /// Acceptance comes either from the event sink or from recomputing the password digest, and
        /// a rejected token fails with code 0x4da.
        /// </summary>
        private void VerifyUsernameToken() {
            if (this.usernameTokenPath.H() > 0) {
                string uri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
                ElementNode token = XmlSecurityHelper.e(this.document.Hb(this.usernameTokenPath.w()), "UsernameToken", uri);
                if (token == null) {
                    uri = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
                    token = XmlSecurityHelper.e(this.document.Hb(this.usernameTokenPath.w()), "UsernameToken", uri);
                }
                if (token == null) {
                    this.Fail(0x4b1, "UsernameToken not found.");
                }
                string username = XmlSecurityHelper.B(token, "Username", uri);
                ElementNode passwordNode = XmlSecurityHelper.e(token, "Password", uri);
                if (passwordNode == null) {
                    this.Fail(0x4b1, "Password node not found.");
                }
                ElementNode nonceNode = XmlSecurityHelper.e(token, "Nonce", uri);
                byte[] nonce = EmptyBytes.f;
                // One-element arrays let the event sink write back both a password and an accepted
                // flag through CheckUsername.
                string[] passwords = new string[1];
                bool[] accepted = new bool[1];
                if (nonceNode != null) {
                    string nonceText = XmlSecurityHelper.B(token, "Nonce", uri);
                    if (!StringUtil.Gp(nonceText)) {
                        string encodingType = XmlSecurityHelper.m(nonceNode, "EncodingType");
                        // A Nonce with an unsupported EncodingType fails with code 0x4b1 instead
                        // of being ignored.
                        if (StringUtil.Ai(encodingType, "")) {
                            nonce = StringUtil.B(nonceText);
                        }
                        else {
                            this.Fail(0x4b1, "Not supported nonce encoding type:" + encodingType);
                        }
                    }
                }
                string passwordType = XmlSecurityHelper.m(passwordNode, "Type");
                string password = XmlSecurityHelper.B(token, "Password", uri);
                passwords[0] = password;
                accepted[0] = false;
                this.CheckUsername(username, passwords, passwordType, accepted);
                string message = "UsernameToken not accepted.";
                // For the password type this test accepts, the sink's verdict is replaced. The
                // digest is recomputed from nonce, Created and passwords[0] as the sink left it,
                // then compared with the Password text sent in the message.
                if (StringUtil.Ai(passwordType, "")) {
                    string created = XmlSecurityHelper.B(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
                    TextBuilder digest = new TextBuilder();
                    try {
                        ComputePasswordDigest(nonce, created, passwords[0], digest);
                    }
                    catch (CryptographicException) {
                        this.Fail(0x4d5, "Cannot calculate password digest.");
                    }
                    accepted[0] = digest.ToString().Equals(password);
                    message = "Password digest does not match, probably the password is incorrect.";
                }
                if (!accepted[0]) {
                    this.Fail(0x4da, message);
                }
            }
        }

        /// <summary>
        /// Recursively decrypts EncryptedData found under path. It returns text from document.Lo()
        /// for path when anything was decrypted, or an empty string when nothing was. After each
        /// decryption the scan starts over, because rootSoap has been rewritten and reparsed and
        /// the old child list and positions no longer hold.
        /// </summary>
        private string DecryptChildren(string path) {
            if (!this.document.Hv(path)) {
                return "";
            }
            bool decrypted = false;
            bool again;
            do {
                again = false;
                this.document.HU(path);
                for (int i = 0; i < this.document.Lt(); i++) {
                    ElementNode child = (ElementNode) this.document.z()[i];
                    if (child.S("EncryptedData")) {
                        if (this.logLevel >= 2) {
                            this.LogDebug("Found:" + child.C());
                        }
                        int start = child.G();
                        int end = child.D();
                        if (this.logLevel >= 2) {
                            this.LogDebug("Before decrypt:" + child.C() + ":" + this.document.u(start, end));
                        }
                        string plain = this.DecryptElement(child);
                        if (this.logLevel >= 2) {
                            this.LogDebug("After decrypt:" + child.C() + ":" + plain);
                        }
                        string soap = this.rootSoap.C();
                        // string.Replace changes every occurrence of the element's text in
                        // rootSoap, not only the one at this position.
                        soap = soap.Replace(this.document.u(start, end), plain);
                        this.rootSoap.H(soap);
                        this.contentDecrypted = true;
                        this.LoadEnvelope();
                        again = true;
                        decrypted = true;
                        break;
                    }
                    // A non-empty result from a child means something deeper was decrypted and the
                    // document reparsed, so this level's scan restarts from the top.
                    string inner = this.DecryptChildren(child.C());
                    if (!StringUtil.Gp(inner)) {
                        this.contentDecrypted = true;
                        again = true;
                        decrypted = true;
                        break;
                    }
                    // The recursive call moved the document cursor, so path is selected again
                    // before the next child is read.
                    this.document.HU(path);
                }
            }
            while (again);
            if (!decrypted) {
                return "";
            }
            this.document.HU(path);
            return this.document.Lo();
        }

        /// <summary>
        /// Decrypts the first element matching path and reparses, repeating until nothing matches.
        /// It stops once decrypted content no longer puts an EncryptedData element at the same
        /// path.
        /// </summary>
        private void DecryptAll(string path) {
            while (this.document.Hv(path)) {
                ElementNode encryptedData = this.document.Hb(path);
                this.LogDebug("Decrypt " + encryptedData.C());
                string plain = this.DecryptElement(encryptedData);
                string soap = this.rootSoap.C();
                soap = soap.Replace(this.document.u(encryptedData.G(), encryptedData.D()), plain);
                this.rootSoap.H(soap);
                this.contentDecrypted = true;
                this.LoadEnvelope();
            }
        }

        /// <summary>
        /// Runs the security processing on a parsed message. It checks the UsernameToken, collects
        /// binary tokens and encrypted keys from the Security header, decrypts the required
        /// element, envelope, body and Security-level EncryptedData, and then verifies every
        /// Signature. The token and key lists must be filled before any decryption or verification,
        /// because DecryptElement and ResolveTokenCertificate look entries up in them.
        /// </summary>
        public void ProcessSecurity() {
            if (this.usernameTokenPath.H() > 0) {
                this.VerifyUsernameToken();
            }
            if (this.securityPath.H() > 0) {
                this.tokenIds.Clear();
                this.tokenValueTypes.Clear();
                this.tokenValues.Clear();
                NodeList tokens = XmlSecurityHelper.V(this.document.Hb(this.securityPath.w()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                for (int i = 0; i < tokens.Count; i++) {
                    ElementNode token = (ElementNode) tokens[i];
                    this.tokenIds.Add(XmlSecurityHelper.m(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
                    this.tokenValueTypes.Add(XmlSecurityHelper.m(token, "ValueType"));
                    this.tokenValues.Add(token.DD());
                }
                this.encryptedKeyIds.Clear();
                this.decryptedKeys.Clear();
                this.encryptedKeyPaths.Clear();
                NodeList encryptedKeys = XmlSecurityHelper.V(this.document.Hb(this.securityPath.w()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
                for (int j = 0; j < encryptedKeys.Count; j++) {
                    ElementNode encryptedKey = (ElementNode) encryptedKeys[j];
                    // XPath positions start at 1, so the first EncryptedKey is addressed as
                    // EncryptedKey[1].
                    string keyPath = this.securityPath.w() + "/EncryptedKey[" + (j + 1) + "]";
                    this.encryptedKeyPaths.Add(keyPath);
                    this.encryptedKeyIds.Add(XmlSecurityHelper.m(encryptedKey, "Id"));
                    this.decryptedKeys.Add(null);
                }
                // When requiredElement is missing, its parent is searched for EncryptedData.
                // Trailing slashes are removed first, so /Envelope/Header/Foo/ becomes
                // /Envelope/Header/Foo with the parent /Envelope/Header. If decryption does not
                // produce the element, code 0x4b1 is thrown.
                if (!StringUtil.Gp(this.requiredElement)) {
                    if (!this.document.Hv(this.requiredElement)) {
                        this.LogDebug("The " + this.requiredElement + "is not found, let's try decrypt it");
                        string elementPath = this.requiredElement;
                        int index = elementPath.LastIndexOf("/", StringComparison.Ordinal);
                        while (index == (elementPath.Length - 1)) {
                            elementPath = StringUtil.k(elementPath, 0, index);
                            index = elementPath.LastIndexOf("/", StringComparison.Ordinal);
                        }
                        string parentPath = "";
                        if (index >= 0) {
                            parentPath = StringUtil.k(elementPath, 0, index);
                        }
                        if (!StringUtil.Gp(parentPath)) {
                            this.DecryptAll(parentPath + "/EncryptedData");
                            if (!this.document.Hv(this.requiredElement)) {
                                this.LogDebug("Cannot decrypt for " + this.requiredElement + " node");
                                throw new EdiException(0x4b1, "There is no " + this.requiredElement + " element.");
                            }
                        }
                    }
                    string decryptedHeader = this.DecryptChildren(this.requiredElement);
                    if (this.logLevel >= 2) {
                        this.LogDebug("decryptedHeader:" + decryptedHeader);
                    }
                }
                // Decryption happens in this order: EncryptedData directly under Envelope, then
                // under Body, then inside the Security header.
                this.DecryptAll("/Envelope/EncryptedData");
                this.DecryptAll("/Envelope/Body/EncryptedData");
                this.DecryptAll(this.securityPath.w() + "/EncryptedData");
                if (this.logLevel >= 2) {
                    this.debugWriter.w(".decrypted", this.rootSoap.X());
                }
                this.document.HU(this.securityPath.w());
                this.signedElements.Clear();
                this.verifiedIds.Clear();
                this.verifiedDigests.Clear();
                int signatureCount = 0;
                EdiException failure = null;
                // Signature children are checked in document order and addressed by their 1-based
                // position among Signature siblings. Only the first failure is kept and thrown
                // after the loop, so every signature is still attempted and signedElements is
                // complete.
                for (int k = 0; k < this.document.Lt(); k++) {
                    ElementNode child = (ElementNode) this.document.z()[k];
                    if (child.S("Signature")) {
                        signatureCount++;
                        string signaturePath = this.securityPath.w() + "/Signature[" + signatureCount + "]";
                        try {
                            this.VerifySignature(child, signaturePath);
                            this.signatureChecked = true;
                        }
                        catch (Exception exception) {
                            if (failure == null) {
                                failure = new EdiException(exception);
                            }
                        }
                        continue;
                    }
                    // Tokens, keys and encrypted data are excluded; every other Security child,
                    // such as a Timestamp, is recorded in signedElements.
                    if ((!child.S("BinarySecurityToken") && !child.S("EncryptedKey")) && !child.S("EncryptedData")) {
                        this.signedElements.Add(this.document.u(child.G(), child.D()));
                    }
                }
                if (failure != null) {
                    throw failure;
                }
            }
        }

        /// <summary>
        /// Finds a part by Content-ID, reading forward through the stream when needed. It checks
        /// the body part first, then the cached parts, draining any that are still open because the
        /// reader can only move past a closed part. Then it reads new parts until one matches or
        /// the stream has no more parts, when it returns null.
        /// </summary>
        public SwaAttachment FindPartById(string contentId) {
            if ((this.bodyPart != null) && this.bodyPart.ContentIdMatches(contentId)) {
                return this.bodyPart;
            }
            for (int i = 0; i < this.parts.Count; i++) {
                SwaAttachment part = (SwaAttachment) this.parts[i];
                if (part.ContentIdMatches(contentId)) {
                    return part;
                }
                if (!part.IsClosed()) {
                    try {
                        ReadMimePart(part, this.partReader, this.boundary);
                    }
                    catch (IOException exception) {
                        this.FailWith(0x4c8, exception);
                    }
                }
            }
            while (true) {
                SwaAttachment next = null;
                try {
                    next = new SwaAttachment();
                    next.Start(this.mimeHeaders.w());
                }
                catch (IOException exception) {
                    this.FailWith(0x4c8, exception);
                }
                if (this.ReadNextPartHeader() && this.ApplyPartHeader(next)) {
                    try {
                        ReadMimePart(next, this.partReader, this.boundary);
                    }
                    catch (IOException exception) {
                        this.FailWith(0x4c8, exception);
                    }
                    // The start part is not cached while bodyPart is still null, because
                    // ProcessMessage is looking for it and assigns it to bodyPart.
                    if (!((this.bodyPart == null) && next.ContentIdMatches(this.startId.w()))) {
                        this.parts.Add(next);
                    }
                    if (next.ContentIdMatches(contentId)) {
                        return next;
                    }
                    // A new part that does not match stays cached in parts, and the loop reads the
                    // next part.
                    continue;
                }
                return null;
            }
        }

        public string GetHeaderText() {
            string text = this.headerText.C();
            return text;
        }

        /// <summary>
        /// Stores the header text and registers the Id of its root element in signedIds. The
        /// attribute is tried as Id, then ID, then id.
        /// </summary>
        public void SetHeaderText(string text) {
            this.headerText.F(this.rootEncoding);
            this.headerText.H(text);
            if (!StringUtil.Gp(text)) {
                AtomXmlWriter header = new AtomXmlWriter(null, new object());
                header.Hf(true);
                header.ZA(text);
                string id = XmlSecurityHelper.m(header.Hb("/"), "Id");
                if (StringUtil.Gp(id)) {
                    id = XmlSecurityHelper.m(header.Hb("/"), "ID");
                }
                if (StringUtil.Gp(id)) {
                    id = XmlSecurityHelper.m(header.Hb("/"), "id");
                }
                this.AddSignedId(id);
            }
        }

        public byte[] GetBodyBytes() {
            byte[] bytes = this.bodyText.X();
            return bytes;
        }

        public void SetBodyText(string text) {
            this.bodyText.F(this.rootEncoding);
            this.bodyText.H(text);
        }

        public void CopySignedIds(TextBuilder target) {
            target.Gr(this.securityPath);
        }

        public void SetMimeHeaders(string headers) {
            this.mimeHeaders.B(headers);
        }

        public void AddSignedId(string id) {
            this.signedIds.B(id);
        }

        public string GetSoapPrefix() {
            string prefix = this.soapPrefix;
            return prefix;
        }

        public void SetSoapPrefix(string prefix) {
            this.soapPrefix = prefix;
        }

        public int GetSoapVersion() {
            int version = this.soapVersion;
            return version;
        }

        public void SetSoapVersion(int version) {
            this.soapVersion = version;
        }

        /// <summary>
        /// A URI is stored as given. Any other name goes through AlgorithmUriMapper.G, and whatever
        /// it writes, even nothing, becomes the stored value.
        /// </summary>
        public void SetCanonicalizationAlgorithm(string algorithm) {
            if (algorithm.StartsWith("http://", StringComparison.Ordinal)) {
                this.canonicalizationAlgorithm = algorithm;
            }
            else {
                TextBuilder dest = new TextBuilder();
                AlgorithmUriMapper mapper = new AlgorithmUriMapper(null, new object());
                mapper.G(algorithm, dest);
                this.canonicalizationAlgorithm = dest.w();
            }
        }

        public string GetSignatureAlgorithm() {
            string algorithm = this.signatureAlgorithm;
            return algorithm;
        }

        /// <summary>
        /// A URI is stored as given. Otherwise the name is lower-cased and digest names or dotted
        /// identifiers are turned into RSA names before AlgorithmUriMapper.H looks up the URI. For
        /// example SHA-256 becomes sha-256, then RSA-SHA256. A name the mapper cannot resolve
        /// throws EdiException with code 0x259 and leaves the previous algorithm in place.
        /// </summary>
        public void SetSignatureAlgorithm(string algorithm) {
            string text = algorithm;
            if (text.StartsWith("http://", StringComparison.Ordinal)) {
                this.signatureAlgorithm = text;
            }
            else {
                text = text.ToLower(CultureInfo.InvariantCulture);
                if (text.Equals("")) {
                    text = "";
                }
                else if (text.Equals("sha1") || (text.Equals("sha-1") || text.Equals("1.3.14.3.2.26"))) {
                    text = "RSA-SHA1";
                }
                else if (text.Equals("md5") || text.Equals("1.2.840.113549.2.5")) {
                    text = "RSA-MD5";
                }
                else if (text.Equals("sha-256") || (text.Equals("sha256") || text.Equals("2.16.840.1.101.3.4.2.1"))) {
                    text = "RSA-SHA256";
                }
                else if (text.Equals("sha-384") || (text.Equals("sha384") || text.Equals("2.16.840.1.101.3.4.2.2"))) {
                    text = "RSA-SHA384";
                }
                else if (text.Equals("sha-512") || (text.Equals("sha512") || text.Equals("2.16.840.1.101.3.4.2.3"))) {
                    text = "RSA-SHA512";
                }
                else if (text.Equals("sha-224") || (text.Equals("sha224") || text.Equals("2.16.840.1.101.3.4.2.4"))) {
                    text = "RSA-SHA224";
                }
                TextBuilder dest = new TextBuilder();
                AlgorithmUriMapper mapper = new AlgorithmUriMapper(null, new object());
                mapper.H(text, dest);
                if (dest.H() == 0) {
                    throw new EdiException(0x259, "Unsupported signature algorithm.");
                }
                this.signatureAlgorithm = dest.w();
            }
        }

        /// <summary>
        /// Digests the element whose Id or id attribute equals id, after the reference's transform
        /// and prefix list have been applied. The result is compared by VerifySignature against the
        /// DigestValue.
        /// </summary>
        private string ComputeReferenceDigest(string xml, string id, string transform, string prefixList, string digestMethod, string envelopeName, string envelopeNamespace) {
            this.LogDebug("RefDigest, rid=" + id);
            this.LogDebug("RefDigest, transform=" + transform);
            this.LogDebug("RefDigest, pref=" + prefixList);
            if (!StringUtil.Gp(id)) {
                // Two elements carrying the same id would make the reference ambiguous, so
                // SegmentIdValidator scans the whole envelope and a second match fails with code
                // 0x4ca.
                SegmentIdValidator validator = new SegmentIdValidator(null, base.u());
                validator.Hf(true);
                validator.SetExpectedId(id);
                validator.ZU(xml);
                if (validator.HasMultipleMatches()) {
                    this.Fail(0x4ca, "Duplicated id found: " + id);
                }
            }
            // The capitalised Id attribute is tried first and the lowercase id only when the first
            // selection gives nothing.
            string transformed = XmlSecurityHelper.y(xml, "@Id=" + id, transform, prefixList);
            if (StringUtil.Gp(transformed)) {
                transformed = XmlSecurityHelper.y(xml, "@id=" + id, transform, prefixList);
            }
            this.LogDebug("RefDigest, transformedref=" + transformed);
            string hash = null;
            try {
                hash = XmlSecurityHelper.w(StringUtil.At(transformed, this.rootEncoding), StringUtil.AF(digestMethod, digestMethod.IndexOf('#') + 1));
            }
            catch (CryptographicException exception) {
                this.FailWith(0x4d5, exception);
            }
            this.LogDebug("RefDigest, hash=" + hash);
            return hash;
        }

        /// <summary>
        /// Canonicalises the SignedInfo under signaturePath with the given transform. An empty
        /// signMethod returns the canonical text, which is how VerifySignature uses it; otherwise
        /// the text is signed with certificate and failures become code 0x4d1.
        /// </summary>
        private string TransformSignedInfo(string transform, string prefixList, string signaturePath, string signMethod, CertificateEntry certificate) {
            string result;
            this.LogDebug("TransformSignature, transform=" + transform);
            this.LogDebug("TransformSignature, pref=" + prefixList);
            string transformed = null;
            this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
            this.LogDebug("TransformSignature, signMethod=" + signMethod);
            transformed = XmlSecurityHelper.y(this.rootSoap.C(), signaturePath + "/SignedInfo", transform, prefixList);
            this.LogDebug("TransformSignature, tranformedSig=" + transformed);
            if (StringUtil.Gp(signMethod)) {
                result = transformed;
            }
            else {
                try {
                    result = XmlSecurityHelper.p(transformed, certificate, signMethod);
                }
                catch (Exception exception) {
                    this.FailWith(0x4d1, exception);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the WS-Security password digest input in a fixed order: nonce bytes, then
        /// Created, then password. The input is hashed with SHA-1, so changing the order breaks the
        /// comparison in VerifyUsernameToken.
        /// </summary>
        private static void ComputePasswordDigest(byte[] nonce, string created, string password, TextBuilder result) {
            TextBuilder input = new TextBuilder();
            input.C(nonce);
            input.C(StringUtil.kR(created));
            input.C(StringUtil.kR(password));
            result.B(XmlSecurityHelper.w(input.m(), "SHA1"));
        }

        /// <summary>
        /// Returns the key size in bytes, 16, 32 or 24, for the three wrap algorithms tested, and 0
        /// for anything else.
        /// </summary>
        private static int GetKeyWrapSize(string algorithm) {
            if (StringUtil.Ai(algorithm, "")) {
                return 0x10;
            }
            else if (StringUtil.Ai(algorithm, "")) {
                return 0x20;
            }
            else if (StringUtil.Ai(algorithm, "")) {
                return 0x18;
            }
            return 0;
        }

        /// <summary>
        /// Key length in bytes for key derivation. Key wrap uses the wrap algorithm's size;
        /// otherwise XmlSecurityHelper.a gives the size for the content algorithm.
        /// </summary>
        private static int GetKeyLength(string wrapAlgorithm, string algorithm) {
            if (IsKeyWrapAlgorithm(wrapAlgorithm)) {
                return GetKeyWrapSize(wrapAlgorithm);
            }
            return XmlSecurityHelper.a(algorithm);
        }

        /// <summary>
        /// Configures KeyDerivationFunction from the method, digest and key length, feeds in both
        /// EC keys and returns the derived bytes. Any method the check does not accept fails with
        /// code 0x4e1, and Fail throws before any input is set.
        /// </summary>
        private byte[] DeriveKey(KeyParams privateKey, KeyParams publicKey, string wrapAlgorithm, string algorithm, string derivationMethod, string digestMethod) {
            KeyDerivationFunction kdf = new KeyDerivationFunction(null, new object());
            if (StringUtil.Ai(derivationMethod, "")) {
                kdf.S(13);
                if (!StringUtil.Gp(digestMethod)) {
                    AlgorithmUriMapper mapper = new AlgorithmUriMapper();
                    TextBuilder digestName = new TextBuilder();
                    mapper.e(digestMethod, digestName);
                    kdf.Q(digestName.ToString());
                }
            }
            else {
                this.Fail(0x4e1, "Not supported KeyDerivationMethod: " + derivationMethod);
            }
            // The same one-byte value goes to gk, gi and gp as three of the derivation inputs.
            TextBuilder zero = new TextBuilder();
            zero.Gx(1);
            zero.r(0, '\0');
            kdf.gk(zero.m());
            kdf.gi(zero.m());
            kdf.gp(zero.m());
            // The length is sent as a 4-byte big-endian bit count. For example, a 32-byte key
            // gives 256 bits, which is 00 00 01 00.
            int keyLength = GetKeyLength(wrapAlgorithm, algorithm);
            byte[] lengthBits = new byte[4];
            int bits = keyLength * 8;
            lengthBits[0] = (byte) ((bits >> 0x18) & 0xff);
            lengthBits[1] = (byte) ((bits >> 0x10) & 0xff);
            lengthBits[2] = (byte) ((bits >> 8) & 0xff);
            lengthBits[3] = (byte) (bits & 0xff);
            kdf.gl(lengthBits);
            kdf.gw(null);
            kdf.gQ(privateKey);
            kdf.gt(publicKey);
            kdf.e();
            return kdf.H();
        }

        private static bool IsKeyWrapAlgorithm(string algorithm) {
            return ((StringUtil.Ai(algorithm, "") || StringUtil.Ai(algorithm, "")) || StringUtil.Ai(algorithm, ""));
        }

        /// <summary>
        /// Returns false whenever no debug writer is set. Otherwise the match is a case-insensitive
        /// substring test of the category within the filter. For example, the filter
        /// IncomingMessage also enables Incoming, but the filter Incoming does not enable
        /// IncomingMessage.
        /// </summary>
        public bool ShouldLog(string category) {
            if (this.debugWriter == null) {
                return false;
            }
            category = category.ToLower(CultureInfo.InvariantCulture);
            string filter = this.logFilter.ToLower(CultureInfo.InvariantCulture);
            string all = "all".ToLower(CultureInfo.InvariantCulture);
            return ((filter.IndexOf(all, StringComparison.Ordinal) != -1) || (filter.IndexOf(category, StringComparison.Ordinal) != -1));
        }

        public void SetLogLevel(int level) {
            this.logLevel = level;
        }

        public bool IsSignatureChecked() {
            bool value = this.signatureChecked;
            return value;
        }

        public bool IsContentDecrypted() {
            return this.contentDecrypted;
        }

        public SwaAttachment GetBodyPart() {
            SwaAttachment part = this.bodyPart;
            return part;
        }

        public void SetSignerName(string name) {
            this.signerName = name;
        }

        public void SetBodyId(string id) {
            this.bodyId = id;
        }

        public void SetSecurityActor(string actor) {
            this.securityActor = actor;
        }

        public void SetRetryCount(int count) {
            this.retryCount = count;
        }

        public bool IsPasswordNonceUsed() {
            bool value = this.usePasswordNonce;
            return value;
        }

        public void SetPasswordNonceUsed(bool value) {
            this.usePasswordNonce = value;
        }

        /// <summary>
        /// DEBUG needs logLevel 2 or more, INFO 1 and ERROR 0. The .log file also depends on the
        /// log filter, but the sink receives every message above the level.
        /// </summary>
        private void LogDebug(string message) {
            if (this.logLevel >= 2) {
                if (this.ShouldLog("log")) {
                    this.debugWriter.V(".log", "[DEBUG]" + message + "\r\n");
                }
                this.RaiseLog("DEBUG", message);
            }
        }

        private void LogInfo(string message) {
            if (this.logLevel >= 1) {
                if (this.ShouldLog("log")) {
                    this.debugWriter.V(".log", "[INFO]" + message + "\r\n");
                }
                this.RaiseLog("INFO", message);
            }
        }

        private void LogError(string message) {
            if (this.logLevel >= 0) {
                if (this.ShouldLog("log")) {
                    this.debugWriter.V(".log", "[ERROR]" + message + "\r\n");
                }
                this.RaiseLog("ERROR", message);
            }
        }

        /// <summary>
        /// Reads the stream in 3072-byte chunks into one string and writes it as a single ERROR
        /// entry. A null stream still logs an empty entry.
        /// </summary>
        private void LogStream(ByteStream stream) {
            if (this.logLevel >= 0) {
                string text = "";
                if (stream != null) {
                    byte[] buffer = new byte[0xc00];
                    while (true) {
                        int count = stream.hO(buffer);
                        if (count <= 0) {
                            break;
                        }
                        text = text + StringUtil.C(buffer);
                        if (stream.Zs() <= 0) {
                            break;
                        }
                    }
                }
                if (this.ShouldLog("log")) {
                    this.debugWriter.V(".log", "[ERROR]\r\n" + text + "\r\n");
                }
                this.RaiseLog("ERROR", text);
            }
        }

        /// <summary>
        /// Always throws after logging. Callers rely on this, because code after a Fail call
        /// assumes the failing case was left.
        /// </summary>
        private void Fail(int code, string message) {
            this.LogError(message);
            throw new EdiException(code, message);
        }

        /// <summary>
        /// Only the exception's message is kept; its type and stack trace are dropped.
        /// </summary>
        private void FailWith(int code, Exception exception) {
            this.Fail(code, exception.Message);
        }

        /// <summary>
        /// Writes the code and message as Error[code]: message at INFO level and then hands both to
        /// the base class method L.
        /// </summary>
        public void ReportError(int code, string message) {
            TextBuilder text = new TextBuilder();
            text.B("Error[");
            text.l(code);
            text.G("]: ");
            text.G(message);
            this.LogInfo(text.w());
            this.L(code, message);
        }

        /// <summary>
        /// Returns the KeyIdentifier text, looked up under the WSS 1.1 namespace first, after
        /// decoding and re-encoding it through Base64Writer. It returns an empty string when
        /// keyInfo is null or has no KeyIdentifier. Any EncodingType other than Base64Binary fails
        /// with code 0x4dc.
        /// </summary>
        private string GetKeyIdentifier(ElementNode keyInfo) {
            string identifier = "";
            if (keyInfo == null) {
                return identifier;
            }
            ElementNode node = XmlSecurityHelper.e(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
            if (node == null) {
                node = XmlSecurityHelper.e(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            }
            if (node != null) {
                string text = node.DD();
                string encodingType = XmlSecurityHelper.m(node, "EncodingType");
                if (!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")) {
                    this.Fail(0x4dc, "KeyIdentifier encoding type not supported:" + encodingType);
                }
                TextBuilder dest = new TextBuilder();
                byte[] source = StringUtil.B(text);
                Base64Writer.t(source, source.Length, dest);
                return dest.w();
            }
            return identifier;
        }

        /// <summary>
        /// Resolves a wsse Reference in keyInfo to the matching BinarySecurityToken collected by
        /// ProcessSecurity and builds a certificate from it. It returns null when there is no
        /// Reference. The URI must begin with #, and the value types must be X509v3 or
        /// X509PKIPathv1, equal where both are given and given on at least one side. Every
        /// violation fails with code 0x4d6.
        /// </summary>
        private CertificateEntry ResolveTokenCertificate(ElementNode keyInfo) {
            ElementNode reference = XmlSecurityHelper.e(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
            if (reference == null) {
                return null;
            }
            string uri = XmlSecurityHelper.m(reference, "URI");
            string valueType = XmlSecurityHelper.m(reference, "ValueType");
            if (!uri.StartsWith("#", StringComparison.Ordinal)) {
                this.Fail(0x4d6, "The key reference URI is not supported: " + uri);
            }
            if (!(StringUtil.Gp(valueType) || ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType)))) {
                this.Fail(0x4d6, "The key reference type is not supported: " + valueType);
            }
            string tokenValue = null;
            string tokenType = "";
            string tokenId = StringUtil.AF(uri, 1);
            for (int i = 0; i < this.tokenIds.Count; i++) {
                if (this.tokenIds[i].Equals(tokenId)) {
                    tokenValue = (string) this.tokenValues[i];
                    tokenType = (string) this.tokenValueTypes[i];
                    break;
                }
            }
            if (StringUtil.Gp(tokenValue)) {
                this.Fail(0x4d6, "Cannot find the binary token for id: " + tokenId);
            }
            if (!(StringUtil.Gp(tokenType) || ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenType) || "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(tokenType)))) {
                this.Fail(0x4d6, "The key reference type is not supported: " + tokenType);
            }
            // The reference's type and the token's type must agree when the reference gives one.
            if (!(StringUtil.Gp(valueType) || valueType.Equals(tokenType))) {
                this.Fail(0x4d6, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
            }
            if (!(!StringUtil.Gp(valueType) || !StringUtil.Gp(tokenType))) {
                this.Fail(0x4d6, "The key reference type is not specified.");
            }
            byte[] tokenBytes = StringUtil.B(tokenValue);
            // A PKIPath token is converted through CryptoFactory.eJ before the certificate is
            // built. Every other accepted type is built directly from the token bytes.
            if ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType)) {
                CertificateEntry pathCertificate = new CertificateEntry(7, CryptoFactory.eJ(tokenBytes), "", "*");
                return pathCertificate;
            }
            CertificateEntry certificate = new CertificateEntry(tokenBytes);
            return certificate;
        }

        /// <summary>
        /// Tells the sink which certificate the sender encrypted the key for, so the host can
        /// choose a certificate. Issuer and serial come from the referenced binary token when one
        /// resolves and from the X509 elements in KeyInfo otherwise.
        /// </summary>
        private void NotifyRecipientKey(int index, string algorithm) {
            ElementNode encryptedKey = this.document.Hb(this.encryptedKeyPaths[index].ToString());
            ElementNode keyInfo = XmlSecurityHelper.e(encryptedKey, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
            this.LogDebug("Recipient Key info:");
            this.LogDebug(this.document.u(keyInfo.G(), keyInfo.D()));
            CertificateEntry certificate = this.ResolveTokenCertificate(keyInfo);
            if (this.eventSink != null) {
                string issuer = XmlSecurityHelper.B(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = XmlSecurityHelper.B(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                if (certificate != null) {
                    issuer = certificate.QS();
                    serial = certificate.Qk();
                }
                this.eventSink.qg(issuer, serial, this.GetKeyIdentifier(keyInfo), algorithm);
            }
        }

        /// <summary>
        /// Reports the signer's issuer, serial, key identifier and encoded certificate to the sink.
        /// The resolved token certificate becomes the signing certificate only when none was set,
        /// and only when a sink exists, because that step is inside the sink check.
        /// </summary>
        private void NotifySignerKey(ElementNode keyInfo) {
            this.LogDebug("Signer Key info:");
            this.LogDebug(this.document.u(keyInfo.G(), keyInfo.D()));
            CertificateEntry certificate = this.ResolveTokenCertificate(keyInfo);
            if (this.eventSink != null) {
                string issuer = XmlSecurityHelper.B(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                string serial = XmlSecurityHelper.B(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                byte[] encoded = EmptyBytes.f;
                if (certificate != null) {
                    issuer = certificate.QS();
                    serial = certificate.Qk();
                    encoded = certificate.X();
                }
                this.eventSink.qd(issuer, serial, this.GetKeyIdentifier(keyInfo), encoded);
                if (this.GetSigningCertificate() == null) {
                    this.SetSigningCertificate(certificate);
                }
            }
        }

        /// <summary>
        /// Without a sink, accepted stays false and the password array is left unchanged.
        /// </summary>
        private void CheckUsername(string username, string[] passwords, string passwordType, bool[] accepted) {
            if (this.eventSink != null) {
                this.eventSink.qU(username, passwords, passwordType, accepted);
            }
        }

        /// <summary>
        /// Every log level is forwarded when a sink exists, independent of the debug writer and log
        /// filter.
        /// </summary>
        private void RaiseLog(string level, string message) {
            if (this.eventSink != null) {
                this.eventSink.PY(level, message);
            }
        }
    }
}
