/*
 * Reads an incoming SOAP message, either bare XML or a MIME multipart stream, into a text buffer
 * and a parsed SoapDocument, then applies WS-Security processing to it: a UsernameToken check,
 * decryption of EncryptedData elements and attachments with keys from EncryptedKey elements, and
 * verification of each XML Signature against element and cid attachment digests. Callers configure
 * it through setters or ApplyConfig, may pass outer MIME headers to ParseMimeHeaders, set the
 * input stream, call ThrowPendingErrors to read and load the message, and then call
 * ProcessSecurityHeader. The message text in messageBuffer is the shared state: each decryption
 * rewrites it and calls LoadDocument again, so the document, security paths and content are
 * rebuilt from the new text. MIME parts are read lazily from one BoundaryStream as FindMimePart
 * searches for content ids. Failures are logged and thrown as PgpException with a numeric code,
 * and key, signer and user details go to an optional SecurityEventHandler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// Holds both configuration and per-message state for one processor; ResetState clears the
    /// message state between uses but leaves certificates, algorithm choices and the actor as they
    /// are.
    /// </summary>
    internal sealed class WsSecurityProcessor : ConfigurableBase
    {
        private const string DsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
        private const string ExcC14nNamespace = "http://www.w3.org/2001/10/xml-exc-c14n#";
        private const string XencNamespace = "http://www.w3.org/2001/04/xmlenc#";
        private const string Xenc11Namespace = "http://www.w3.org/2009/xmlenc11#";
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsse11Namespace = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string X509v3Type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
        private const string X509PkiPathType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";

        /// <summary>
        /// Certificate used to check signature values; when it is still null at verification time,
        /// ReportSignerKeyInfo may fill it from the message's token, and that is what makes
        /// VerifySignature run CheckSignerTrust.
        /// </summary>
        private Certificate signingCertificate;
        /// <summary>
        /// Tried first when an EncryptedKey is decrypted; encryptionCertificate is the fallback if
        /// that attempt throws.
        /// </summary>
        private Certificate decryptionCertificate;
        private int partCount;
        private Certificate encryptionCertificate;
        /// <summary>
        /// Logging threshold: 2 or more enables debug output and the decrypted-message dump, 1 (the
        /// default) enables info, 0 keeps only errors, and a negative value suppresses errors too.
        /// </summary>
        private int logLevel = 1;
        /// <summary>
        /// Header block of the current part; when its first byte is 60 ('&lt;'), ThrowPendingErrors
        /// treats these bytes as the message text itself rather than as MIME headers.
        /// </summary>
        private byte[] headerBytes = ConfigurableBase.EmptyBytes;
        /// <summary>
        /// Current SOAP message text; each decryption replaces text in it and LoadDocument reparses
        /// it, so after ProcessSecurityHeader it holds the decrypted form.
        /// </summary>
        private ByteBuffer messageBuffer = new ByteBuffer();
        private string encoding = "UTF-8";
        private MimePart bodyPart = null;
        /// <summary>
        /// MIME parts read from the stream other than the body part, kept so later cid lookups find
        /// them without reading the stream again.
        /// </summary>
        private ObjectList parts = new ObjectList();
        private BodyStream inputStream = null;
        /// <summary>
        /// Single reader over the input shared by ThrowPendingErrors, FindMimePart and
        /// ReadNextPartHeaders; parts can only be consumed in stream order.
        /// </summary>
        private BoundaryStream partReader = null;
        private BodyStream outputStream = null;
        private ByteBuffer2 mimeHeaders = new ByteBuffer2();
        /// <summary>
        /// Content id taken from the start parameter of the outer Content-Type; FindMimePart uses
        /// it to pick the root SOAP part.
        /// </summary>
        private ByteBuffer2 startPartId = new ByteBuffer2();
        private ByteBuffer2 boundary = new ByteBuffer2();
        /// <summary>
        /// Text of the header element found next to the Security header in LoadDocument, returned
        /// by GetSignedContent.
        /// </summary>
        private ByteBuffer signedContent = new ByteBuffer();
        private ByteBuffer2 signatureId = new ByteBuffer2();
        private bool headerSigned = false;
        private bool signSoapHeaderPayload = true;
        private bool transformSoapHeaderPayload = false;
        private ByteBuffer content = new ByteBuffer();
        private string signingBodyChildId = "";
        private bool encryptSoapBodyPayload = true;
        private bool transformSoapBodyPayload = false;
        /// <summary>
        /// Path of the Security header used for decryption and signatures; ProcessSecurityHeader
        /// stops after the UsernameToken check when securityPath.E() is not positive.
        /// </summary>
        private ByteBuffer2 securityPath = new ByteBuffer2();
        /// <summary>
        /// Path of the Security header holding the UsernameToken, checked by VerifyUsernameToken.
        /// </summary>
        private ByteBuffer2 usernameTokenPath = new ByteBuffer2();
        /// <summary>
        /// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel by index; a null in
        /// decryptedKeys means that key has not been decrypted yet.
        /// </summary>
        private ObjectList encryptedKeyIds = new ObjectList();
        private ObjectList encryptedKeyPaths = new ObjectList();
        private ObjectList decryptedKeys = new ObjectList();
        /// <summary>
        /// debugKeyIds and debugKeys are parallel lists filled from DebugSymmetricKey settings;
        /// DecryptData uses them only without a decryption certificate and at logLevel 2 or more.
        /// </summary>
        private ObjectList debugKeyIds = new ObjectList();
        private ObjectList debugKeys = new ObjectList();
        /// <summary>
        /// tokenIds, tokenValueTypes and tokenValues are parallel lists of the BinarySecurityToken
        /// elements of the Security header, searched by GetReferencedCertificate.
        /// </summary>
        private ObjectList tokenIds = new ObjectList();
        private ObjectList tokenValueTypes = new ObjectList();
        private ObjectList tokenValues = new ObjectList();
        private SoapDocument document = null;
        private TextXmlWriter writer = null;
        /// <summary>
        /// Actor or role value that selects a Security header; the scanning branch of LoadDocument
        /// also writes here the actor or role attribute it finds on a Security header.
        /// </summary>
        private ByteBuffer2 actor = new ByteBuffer2();
        /// <summary>
        /// 1 when the envelope prefix is bound to the SOAP 1.1 namespace, 2 otherwise; picks the
        /// actor or role attribute name used in paths.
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
        /// <summary>
        /// Written by SetKeyTransportAlgorithm; defaults to the Triple DES CBC URI.
        /// </summary>
        private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        private string keyTransportAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        private string keyAgreementAlgorithm = "";
        private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        private string algorithmId = "";
        private string partyUInfo = "";
        private string partyVInfo = "";
        private string keyDigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string digestName = "SHA256";
        private string mgfDigestName = "SHA1";
        private string signatureCanonicalization = "";
        private string signatureHash = "http://www.w3.org/2001/04/xmlenc#sha256";
        private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        private ByteBuffer2 headerText = new ByteBuffer2();
        private bool decrypted = false;
        private bool signatureVerified = false;
        private string keyName = "";
        private string encryptedDataId = "";
        private string securityActor = "";
        private bool timestampAdded = false;
        private int timestampTtl = 0;
        private bool usePasswordNonce = true;

        private ByteBuffer2 nonceBuffer = new ByteBuffer2();
        private string userName = "";

        private int signingTokenFormat = 0;
        private int encryptionTokenFormat = 0;
        private bool buildInclusiveNamespaces = true;
        private bool normalizeIssuerSubject = false;

        /// <summary>
        /// Raw text of Security header children that are not Signature, BinarySecurityToken,
        /// EncryptedKey or EncryptedData, collected by ProcessSecurityHeader.
        /// </summary>
        private ObjectList signingUris = new ObjectList();
        private int referenceFormat = 4;
        /// <summary>
        /// CA certificate strings for CheckSignerTrust, filled by SetSigningUris and the
        /// SignerCACert setting.
        /// </summary>
        private ObjectList signerCaCerts = new ObjectList();

        /// <summary>
        /// When true, CheckSignerTrust runs chain validation even with no CA certificates
        /// configured; set through SetSkipTrustCheck.
        /// </summary>
        private bool enforceTrustCheck = false;

        private int signedPartCount = 0;
        private bool signTtl = false;

        /// <summary>
        /// Path of an element that must exist after decryption; set by ParseInt or the
        /// requiredElement setting.
        /// </summary>
        private string requiredElement = "";
        private bool excludeBodyIdForUnsignedMsg = false;
        private bool enableSendingSoap = false;
        private bool skipHeadingEmptyLines = false;

        private bool strictTimestamp = false;
        private bool canonicalizeAttachments = true;

        /// <summary>
        /// verifiedIds and verifiedDigests are parallel; they hold reference ids and digests
        /// accepted by earlier signatures within the current ProcessSecurityHeader call.
        /// </summary>
        private List<string> verifiedIds = new List<string>();
        private List<string> verifiedDigests = new List<string>();
        private bool checkTimestamp = true;
        private ObjectList pendingParts = new ObjectList();
        private LogWriter logWriter = null;
        /// <summary>
        /// Substring filter for IsLogEnabled; any filter containing "all" enables every category.
        /// </summary>
        private string logFilter = "all";
        /// <summary>
        /// Receives key, signer, user-validation and log callbacks; null when the owner is not a
        /// SecurityEventHandler.
        /// </summary>
        private SecurityEventHandler eventHandler = null;

        /// <summary>
        /// The owner doubles as event handler when it is a SecurityEventHandler, and is passed
        /// together with syncRoot to the document and the writer.
        /// </summary>
        public WsSecurityProcessor(object owner, object syncRoot) : base(syncRoot)
        {
            if (owner is SecurityEventHandler)
            {
                this.eventHandler = (SecurityEventHandler) owner;
            }
            this.document = new SoapDocument(owner, syncRoot);
            this.writer = new TextXmlWriter(owner, syncRoot);
            this.writer.MeasureLength("");
            this.writer.SetIndentString("");
        }

        /// <summary>
        /// Its negation is passed to MimePart.M when a cid reference is digested in
        /// VerifySignature.
        /// </summary>
        public void SetCanonicalizeAttachments(bool value)
        {
            this.canonicalizeAttachments = value;
        }

        /// <summary>
        /// Sets requiredElement, the path ProcessSecurityHeader checks and decrypts toward.
        /// </summary>
        public void ParseInt(string value)
        {
            this.requiredElement = value;
        }

        /// <summary>
        /// Sets enforceTrustCheck; true makes CheckSignerTrust validate the signer chain even when
        /// no CA certificate is configured.
        /// </summary>
        public void SetSkipTrustCheck(bool value)
        {
            this.enforceTrustCheck = value;
        }

        /// <summary>
        /// Replaces the CA certificate list used by CheckSignerTrust with the given entries;
        /// signingUris itself is filled only by ProcessSecurityHeader.
        /// </summary>
        public void SetSigningUris(ObjectList certificates)
        {
            this.signerCaCerts.Clear();
            this.signerCaCerts.AddRange(certificates);
        }

        /// <summary>
        /// Counts the non-signature Security header children recorded by the last
        /// ProcessSecurityHeader call.
        /// </summary>
        public int GetSigningUriCount()
        {
            return this.signingUris.Count;
        }

        /// <summary>
        /// Returns the raw element text at index, or an empty string for an index outside
        /// 0..Count-1, e.g. index 3 when 3 entries exist.
        /// </summary>
        public string GetSigningUri(int index)
        {
            if (index < 0 || index >= this.signingUris.Count)
            {
                return "";
            }
            return (string) this.signingUris[index];
        }

        public bool IsNormalizingIssuerSubject()
        {
            return this.normalizeIssuerSubject;
        }

        public void SetNormalizeIssuerSubject(bool value)
        {
            this.normalizeIssuerSubject = value;
        }

        /// <summary>
        /// Returns the signing token format set by SetSigningTokenFormat or the
        /// SigningSecurityTokenFormat setting.
        /// </summary>
        public int IsMonoRuntime()
        {
            return this.signingTokenFormat;
        }

        public void SetSigningTokenFormat(int value)
        {
            this.signingTokenFormat = value;
        }

        public int GetEncryptionTokenFormat()
        {
            return this.encryptionTokenFormat;
        }

        public void SetEncryptionTokenFormat(int value)
        {
            this.encryptionTokenFormat = value;
        }

        public Certificate GetDecryptionCertificate()
        {
            return this.decryptionCertificate;
        }

        public void SetDecryptionCertificate(Certificate value)
        {
            this.decryptionCertificate = value;
        }

        /// <summary>
        /// Returns the signing certificate; VerifySignature uses it to check signature values and
        /// to decide about the trust check.
        /// </summary>
        public Certificate IsMacOsPlatform()
        {
            return this.signingCertificate;
        }

        public void SetSigningCertificate(Certificate value)
        {
            this.signingCertificate = value;
        }

        public void SetKeyTransportAlgorithm(string value)
        {
            if (value.StartsWith("http://", StringComparison.Ordinal))
            {
                this.encryptionAlgorithm = value;
                return;
            }

            string name = value.ToUpper(CultureInfo.InvariantCulture);
            name = StringUtil.s(name);
            if (name.Equals("AESCBC128") || name.Equals("AES") || name.Equals("2.16.840.1.101.3.4.1.2"))
            {
                name = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
            }
            else if (name.Equals("AESCBC192") || name.Equals("2.16.840.1.101.3.4.1.22"))
            {
                name = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
            }
            else if (name.Equals("AESCBC256") || name.Equals("2.16.840.1.101.3.4.1.42"))
            {
                name = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
            }
            else if (name.Equals("3DES"))
            {
                name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
            }
            else if (name.Equals("DES"))
            {
                name = "http://www.w3.org/2001/04/xmlenc#des-cbc";
            }
            else if (name.Equals("AESGCM128") || name.Equals("AES128GCM") || name.Equals("2.16.840.1.101.3.4.1.6"))
            {
                name = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
            }
            else if (name.Equals("AESGCM192") || name.Equals("AES192GCM") || name.Equals("2.16.840.1.101.3.4.1.26"))
            {
                name = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
            }
            else if (name.Equals("AESGCM256") || name.Equals("AES256GCM") || name.Equals("2.16.840.1.101.3.4.1.46"))
            {
                name = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
            }
            else
            {
                name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
            }

            this.encryptionAlgorithm = name;
        }

        /// <summary>
        /// Returns the key agreement algorithm.
        /// </summary>
        public string GetSyncRoot()
        {
            return this.keyAgreementAlgorithm;
        }

        /// <summary>
        /// Fail always throws, so the assignment below runs only for values that pass the check; a
        /// rejected value raises error 1248 and the old setting stays.
        /// </summary>
        public void SetKeyAgreementAlgorithm(string value)
        {
            bool valid = StringUtil.qR(value) || StringUtil.DP(value, "") || StringUtil.DP(value, "") || StringUtil.DP(value, "");
            if (!valid)
            {
                this.Fail(1248, "Invalid KeyAgreementAlgorithm: " + value);
            }

            this.keyAgreementAlgorithm = value;
        }

        /// <summary>
        /// Same pattern as SetKeyAgreementAlgorithm: a rejected value raises error 1235 and the
        /// previous derivation method stays.
        /// </summary>
        public void SetKeyDerivationMethod(string value)
        {
            bool valid = StringUtil.qR(value) || StringUtil.DP(value, "") || StringUtil.DP(value, "");
            if (!valid)
            {
                this.Fail(1235, "Invalid KeyDerivationMethod: " + value);
            }

            this.keyDerivationMethod = value;
        }

        /// <summary>
        /// A rejected value throws error 1235 before keyDigestAlgorithm changes.
        /// </summary>
        public void SetKeyDigestAlgorithm(string value)
        {
            bool valid = StringUtil.qR(value) || StringUtil.DP(value, "") || StringUtil.DP(value, "") || StringUtil.DP(value, "") || StringUtil.DP(value, "");
            if (!valid)
            {
                this.Fail(1235, "Invalid KeyDerivationMethod: " + value);
            }

            this.keyDigestAlgorithm = value;
        }

        public Certificate GetEncryptionCertificate()
        {
            return this.encryptionCertificate;
        }

        public void SetEncryptionCertificate(Certificate value)
        {
            this.encryptionCertificate = value;
        }

        /// <summary>
        /// Must be called before ThrowPendingErrors, which wraps and reads this stream.
        /// </summary>
        public void SetInputStream(BodyStream stream)
        {
            this.inputStream = stream;
        }

        /// <summary>
        /// Handles one named setting: a name-only entry returns the current value as text, an entry
        /// with a value stores it and returns an empty string, and unknown keys go to the base
        /// class. RootSoapContent and rootSoapEncoding are read-only here, so giving them a value
        /// changes nothing.
        /// </summary>
        protected internal override string ApplyConfig(SettingEntry entry)
        {
            if (entry.MatchesKey("SOAPPrefix"))
            {
                if (entry.IsNameOnly())
                {
                    return this.GetSoapPrefix() ?? "";
                }

                this.SetSoapPrefix(entry.GetValueAsString());
            }
            else if (entry.MatchesKey("SignerCACert"))
            {
                if (entry.IsNameOnly())
                {
                    return "";
                }

                string value = entry.GetValue();
                // A leading '+' appends an entry to the CA list; any other value replaces the
                // whole list with that single entry.
                if (value.StartsWith("+", StringComparison.Ordinal))
                {
                    this.signerCaCerts.Add(StringUtil.DB(value, 1));
                }
                else
                {
                    this.signerCaCerts.Clear();
                    this.signerCaCerts.Add(value);
                }
            }
            else if (entry.MatchesKey("DebugSymmetricKey"))
            {
                if (entry.IsNameOnly())
                {
                    return "";
                }

                string value = entry.GetValue();
                // The value is split at the first '|' into key id and key, and both are added at
                // the same index of the two debug lists so DecryptData can pair them.
                int separator = value.IndexOf("|", StringComparison.Ordinal);
                string keyId = StringUtil.wt(value, 0, separator);
                string key = StringUtil.DB(value, separator + 1);
                this.debugKeyIds.Add(keyId);
                this.debugKeys.Add(key);
            }
            else if (entry.MatchesKey("TransformSoapHeaderPayload"))
            {
                if (entry.IsNameOnly())
                {
                    return this.transformSoapHeaderPayload.ToString();
                }

                this.transformSoapHeaderPayload = entry.GetBool();
            }
            else if (entry.MatchesKey("TransformSoapBodyPayload"))
            {
                if (entry.IsNameOnly())
                {
                    return this.transformSoapBodyPayload.ToString();
                }

                this.transformSoapBodyPayload = entry.GetBool();
            }
            else if (entry.MatchesKey("SignSoapHeaderPayload"))
            {
                if (entry.IsNameOnly())
                {
                    return this.signSoapHeaderPayload.ToString();
                }

                this.signSoapHeaderPayload = entry.GetBool();
            }
            else if (entry.MatchesKey("EncryptSoapBodyPayload"))
            {
                if (entry.IsNameOnly())
                {
                    return this.encryptSoapBodyPayload.ToString();
                }

                this.encryptSoapBodyPayload = entry.GetBool();
            }
            else if (entry.MatchesKey("NormalizeIssuerSubject"))
            {
                if (entry.IsNameOnly())
                {
                    return this.IsNormalizingIssuerSubject().ToString();
                }

                this.SetNormalizeIssuerSubject(entry.GetBool());
            }
            else if (entry.MatchesKey("RootSoapContent"))
            {
                if (entry.IsNameOnly())
                {
                    return this.GetMessageText() ?? "";
                }
            }
            else if (entry.MatchesKey("rootSoapEncoding"))
            {
                if (entry.IsNameOnly())
                {
                    return this.encoding ?? "";
                }
            }
            else if (entry.MatchesKey("requiredElement"))
            {
                if (entry.IsNameOnly())
                {
                    return this.requiredElement ?? "";
                }

                this.requiredElement = entry.GetValueAsString();
            }
            else if (entry.MatchesKey("SigningSecurityTokenFormat"))
            {
                if (entry.IsNameOnly())
                {
                    return this.IsMonoRuntime().ToString();
                }

                this.SetSigningTokenFormat(entry.GetInteger());
            }
            else if (entry.MatchesKey("EncryptionSecurityTokenFormat"))
            {
                if (entry.IsNameOnly())
                {
                    return this.GetEncryptionTokenFormat().ToString();
                }

                this.SetEncryptionTokenFormat(entry.GetInteger());
            }
            else if (entry.MatchesKey("SoapVer"))
            {
                if (entry.IsNameOnly())
                {
                    return this.GetSoapVersion().ToString();
                }

                this.SetSoapVersion(entry.GetInteger());
            }
            else if (entry.MatchesKey("UsePasswordNonce"))
            {
                if (entry.IsNameOnly())
                {
                    return this.UsePasswordNonceEnabled().ToString();
                }

                this.SetUsePasswordNonce(entry.GetBool());
            }
            else if (entry.MatchesKey("SigningSoapBodyPayloadChildId"))
            {
                if (entry.IsNameOnly())
                {
                    return this.signingBodyChildId ?? "";
                }

                this.signingBodyChildId = entry.GetValueAsString();
            }
            else if (entry.MatchesKey("signTTL"))
            {
                if (entry.IsNameOnly())
                {
                    return this.signTtl.ToString();
                }

                this.signTtl = entry.GetBool();
            }
            else if (entry.MatchesKey("buildInclusiveNamespaces"))
            {
                if (entry.IsNameOnly())
                {
                    return this.buildInclusiveNamespaces.ToString();
                }

                this.buildInclusiveNamespaces = entry.GetBool();
            }
            else if (entry.MatchesKey("ExcludeBodyIdForUnsignedMsg"))
            {
                if (entry.IsNameOnly())
                {
                    return this.excludeBodyIdForUnsignedMsg.ToString();
                }

                this.excludeBodyIdForUnsignedMsg = entry.GetBool();
            }
            else if (entry.MatchesKey("EnableSendingSoap"))
            {
                if (entry.IsNameOnly())
                {
                    return this.enableSendingSoap.ToString();
                }

                this.enableSendingSoap = entry.GetBool();
            }
            else if (entry.MatchesKey("SkipHeadingEmptyLines"))
            {
                if (entry.IsNameOnly())
                {
                    return this.skipHeadingEmptyLines.ToString();
                }

                this.skipHeadingEmptyLines = entry.GetBool();
            }
            else
            {
                return base.ApplyConfig(entry);
            }

            return "";
        }

        public void SetLogFilter(string value)
        {
            this.logFilter = value;
        }

        /// <summary>
        /// Clears the per-message state so the instance can read another message; certificates,
        /// algorithm settings, the actor, requiredElement, the CA list, the trust and attachment
        /// options, soapVersion and the verified-id lists are not touched here.
        /// </summary>
        public void ResetState()
        {
            this.partCount = 0;
            // Each cached part, and then the body part, is passed to a() before its reference is
            // dropped.
            for (int i = 0; i < this.parts.Count; i++)
            {
                ((MimePart) this.parts[i]).a();
            }

            this.parts.Clear();
            if (this.bodyPart != null)
            {
                this.bodyPart.a();
                this.bodyPart = null;
            }

            this.headerBytes = ConfigurableBase.EmptyBytes;
            this.messageBuffer.Reset();
            this.encoding = "UTF-8";
            this.inputStream = null;
            this.partReader = null;
            this.outputStream = null;
            this.mimeHeaders.g();
            this.startPartId.g();
            this.boundary.g();
            this.signedContent.Reset();
            this.signatureId.g();
            this.headerSigned = false;
            // signSoapHeaderPayload, encryptSoapBodyPayload, the prefixes, the token formats and
            // the payload transform flags return to their defaults, so values set through
            // ApplyConfig last only until the next reset.
            this.signSoapHeaderPayload = true;
            this.content.Reset();
            this.encryptSoapBodyPayload = true;
            this.securityPath.g();
            this.usernameTokenPath.g();
            this.encryptedKeyIds.Clear();
            this.encryptedKeyPaths.Clear();
            this.decryptedKeys.Clear();
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            this.document.YfI();
            // The logging level and filter are reset as well, so SetLogLevel and SetLogFilter have
            // to be applied again after each reset.
            this.logLevel = 1;
            this.logFilter = "all";
            this.decrypted = false;
            this.signatureVerified = false;
            this.keyName = "";
            this.securityActor = "";
            this.userName = "";
            this.timestampAdded = false;
            this.usePasswordNonce = true;
            this.wssePrefix = "wsse";
            this.wsuPrefix = "wsu";
            this.nonceBuffer.g();
            this.signingTokenFormat = 0;
            this.encryptionTokenFormat = 0;
            this.SetSoapPrefix("soapenv");
            this.buildInclusiveNamespaces = true;
            this.debugKeyIds.Clear();
            this.debugKeys.Clear();
            this.transformSoapHeaderPayload = false;
            this.transformSoapBodyPayload = false;
            this.excludeBodyIdForUnsignedMsg = false;
            this.signedPartCount = 0;
            this.signTtl = false;
        }

        /// <summary>
        /// Returns the current message text, which after ProcessSecurityHeader includes any
        /// decrypted content.
        /// </summary>
        public string GetMessageText()
        {
            return this.messageBuffer.ToText();
        }

        public void SetLogWriter(LogWriter value)
        {
            this.logWriter = value;
        }

        /// <summary>
        /// Parses the current headerBytes into part through WsSecurityUtil.c with the base
        /// configuration; FindMimePart treats a false result as the end of the parts.
        /// </summary>
        private bool ParsePartHeaders(MimePart part)
        {
            return WsSecurityUtil.c(part, this.headerBytes, base.Config);
        }

        /// <summary>
        /// Takes outer MIME headers supplied by the caller, keeps their bytes as headerBytes so
        /// ThrowPendingErrors does not read a header block from the stream, and picks the start and
        /// boundary parameters out of the Content-Type.
        /// </summary>
        public void ParseMimeHeaders(string headers)
        {
            this.mimeHeaders.O(headers);
            this.headerBytes = this.mimeHeaders.O();
            MimePart part = null;
            try
            {
                try
                {
                    part = new MimePart();
                    // FailWith throws, so on an IOException parsing stops here; the finally block
                    // still handles any part already created.
                    part.K(this.headerText.a());
                }
                catch (IOException ex)
                {
                    this.FailWith(1224, ex);
                }

                this.ParsePartHeaders(part);
                ByteBuffer2 contentType = new ByteBuffer2();
                part.EX(contentType);
                ObjectList parameters = ContentParameter.a(contentType.a());
                for (int i = 0; i < parameters.Count; i++)
                {
                    ContentParameter parameter = (ContentParameter) parameters[i];
                    if (parameter.K("start"))
                    {
                        // The start parameter is unfolded before storing, and the branch keyed on
                        // '<' and '>' then reshapes it in place; the result is the id FindMimePart
                        // looks for as the body part.
                        this.startPartId.O(HeaderReader.Unfold(parameter.s()));
                        if (this.startPartId.Dj("<") && this.startPartId.Z(">"))
                        {
                            this.startPartId.g(1);
                            this.startPartId.DQ(this.startPartId.E() - 1);
                        }
                    }
                    else if (parameter.K("boundary"))
                    {
                        // The boundary is stored without a leading "--"; ThrowPendingErrors and
                        // ReadPartContent prepend "--" when building the delimiter.
                        this.boundary.O(parameter.s());
                    }
                }
            }
            finally
            {
                // Runs in finally so the temporary part reaches a() even when FailWith or header
                // parsing throws.
                if (part != null)
                {
                    part.a();
                }
            }
        }

        /// <summary>
        /// Reads the incoming message from inputStream, choosing between bare XML, a single-part
        /// body and a multipart stream, fills messageBuffer with the SOAP envelope text and
        /// finishes with LoadDocument. With multipart input only parts up to the body part are read
        /// here; later ones are read on demand by FindMimePart.
        /// </summary>
        public void ThrowPendingErrors()
        {
            BodyStream stream = this.inputStream;
            // With Incoming logging enabled the stream is wrapped so the raw input is also written
            // to the log writer with the .in suffix and the MIME header text.
            if (this.IsLogEnabled("Incoming"))
            {
                stream = new InputPartStream(stream, this.logWriter, ".in", this.mimeHeaders.a());
            }

            // The reader starts out with the double CRLF that ends a header block as its
            // delimiter.
            this.partReader = new BoundaryStream(stream, ConfigurableBase.DoubleCrLfBytes);
            BoundaryStream reader = this.partReader;
            // No outer headers were supplied, so the first header block is taken from the stream
            // itself.
            if (this.headerBytes.Length == 0)
            {
                ByteBuffer headers = new ByteBuffer();
                headers.AssignAll(reader.y());
                // Blank lines before the headers are removed two bytes at a time, e.g. four
                // leading bytes CR LF CR LF are removed in two passes.
                if (this.skipHeadingEmptyLines)
                {
                    while (headers.StartsWith(ConfigurableBase.CrLfBytes))
                    {
                        headers.RemoveRange(0, 2);
                    }
                }

                // The appended CRLF gives headerBytes at least two bytes in this branch, so the
                // first-byte test below has a byte to read.
                headers.Append(ConfigurableBase.CrLfBytes);
                this.headerBytes = headers.ToArray();
            }

            this.messageBuffer.SetEncoding(this.encoding);
            // A first byte of 60 ('<') means there are no MIME headers, and the header bytes
            // themselves are taken as the message text.
            if (this.headerBytes[0] == 60)
            {
                this.messageBuffer.AssignAll(this.headerBytes);
            }
            else if (this.boundary.E() == 0)
            {
                reader.N(false);
                reader.R(ConfigurableBase.EmptyBytes);
                byte[] buffer = new byte[1024];
                while (true)
                {
                    try
                    {
                        int read = reader.Bz(buffer);
                        if (read <= 0)
                        {
                            break;
                        }

                        this.messageBuffer.AppendRange(buffer, 0, read);
                    }
                    catch (IOException ex)
                    {
                        this.FailWith(1224, ex);
                    }
                }

                this.LogInfo("Read Only one part:");
                this.LogInfo(this.messageBuffer.ToText());
            }
            else
            {
                // Multipart input: the reader is given the delimiter built from "--" and the
                // boundary, and the part carrying the start id is searched for; error 1225 if the
                // stream ends first.
                reader.N(true);
                reader.R(StringUtil.nx("--" + this.boundary.a()));
                reader.g(base.Config);
                this.bodyPart = this.FindMimePart(this.startPartId.a());
                if (this.bodyPart == null)
                {
                    this.Fail(1225, "Cannot find body part.");
                }

                // The body content is read from partReader only when bodyPart.y() is false, before
                // bodyPart.EU is given messageBuffer.
                if (!this.bodyPart.y())
                {
                    try
                    {
                        ReadPartContent(this.bodyPart, this.partReader, this.boundary);
                    }
                    catch (IOException ex)
                    {
                        this.FailWith(1224, ex);
                    }
                }

                try
                {
                    this.bodyPart.EU(this.messageBuffer);
                }
                catch (IOException ex)
                {
                    this.FailWith(1224, ex);
                }
            }

            // LoadDocument runs after every input shape, so the document, security paths and body
            // content are built from the final messageBuffer.
            this.LoadDocument();
            // IncomingMessage logging writes the envelope text, not the raw MIME stream, under the
            // .ieb suffix.
            if (this.IsLogEnabled("IncomingMessage"))
            {
                this.logWriter.i(".ieb", this.messageBuffer.ToArray());
            }
        }

        /// <summary>
        /// Reparses messageBuffer into document and rebuilds everything derived from it: the SOAP
        /// prefix and version, the UsernameToken and Security header paths, the signed header
        /// content and id, and the body content. It runs once after reading and again after each
        /// decryption, because decryption changes both the text and the element positions.
        /// </summary>
        private void LoadDocument()
        {
            this.document.YfI();
            this.document.sV(true);
            try
            {
                if (this.logLevel >= 2)
                {
                    this.LogDebug("Loading root soap:" + this.messageBuffer.ToText());
                }

                // Any parse exception becomes error 1226 carrying the exception's message.
                this.document.YmC(this.messageBuffer.ToText());
            }
            catch (Exception ex)
            {
                this.FailWith(1226, ex);
            }

            // The envelope prefix is matched against the attributes from Ry(): a binding to the
            // SOAP 1.1 envelope namespace sets version 1, any other namespace bound to that prefix
            // sets version 2, and without a match the previous version is kept.
            this.document.su("/Envelope");
            this.SetSoapPrefix(this.document.Rh());
            if (!StringUtil.qR(this.soapPrefix))
            {
                for (int i = 0; i < this.document.Ry().Count; i++)
                {
                    XmlAttribute declaration = (XmlAttribute) this.document.Ry()[i];
                    if (declaration.R().Equals(this.soapPrefix))
                    {
                        if (declaration.U().Equals("http://schemas.xmlsoap.org/soap/envelope/"))
                        {
                            this.soapVersion = 1;
                        }
                        else
                        {
                            this.soapVersion = 2;
                        }

                        break;
                    }
                }
            }

            if (this.document.sm("/Envelope/Header"))
            {
                this.document.su("/Envelope/Header");
                // SOAP 1.1 calls the targeting attribute actor and SOAP 1.2 calls it role, so
                // paths below use the matching name, e.g. Security[@role="x"] for version 2.
                string actorAttribute = this.soapVersion == 1 ? "actor" : "role";
                this.securityPath.g();
                this.usernameTokenPath.g();
                // A non-empty securityActor first selects the Security header with that actor or
                // role, and it is used only if it contains a UsernameToken; otherwise the first
                // Security/UsernameToken match supplies the path.
                if (this.securityActor.Length > 0)
                {
                    string path = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + this.securityActor + "\"]";
                    if (this.document.sm(path + "/UsernameToken"))
                    {
                        this.usernameTokenPath.O(path);
                    }
                }

                if (this.usernameTokenPath.E() <= 0)
                {
                    string path = "/Envelope/Header/Security/UsernameToken";
                    if (this.document.sm(path))
                    {
                        XmlElement security = this.document.sx(path).U();
                        this.usernameTokenPath.O(security.c());
                    }
                }

                // hasSecurity is set only in the scanning branch, so with the actor branch
                // (actor.E() > 0) the 1201 check at the end of this block cannot fire.
                bool hasSecurity = false;
                if (this.actor.E() > 0)
                {
                    string path = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + this.actor.a() + "\"]";
                    if (this.document.sm(path))
                    {
                        this.securityPath.O(path);
                    }
                }
                else
                {
                    string headerPath = "/Envelope/Header";
                    this.document.su(headerPath);
                    ObjectList children = this.document.RR();
                    // securityIndex counts Security siblings from 1, so a stored path such as
                    // /Envelope/Header/Security[2] addresses the same element in later lookups.
                    int securityIndex = 0;
                    bool securityFound = false;
                    for (int i = 0; i < children.Count; i++)
                    {
                        XmlElement child = (XmlElement) children[i];
                        if (child.L("Security"))
                        {
                            hasSecurity = true;
                            securityIndex++;
                            // Only the first Security header for which O("UsernameToken") is null
                            // is considered for the signature path; its actor or role attribute,
                            // if present, is copied into actor.
                            if (!securityFound && child.O("UsernameToken") == null)
                            {
                                string actorValue = null;
                                for (int j = 0; j < child.f.Count; j++)
                                {
                                    XmlAttribute2 attribute = (XmlAttribute2) child.f[j];
                                    if (attribute.MatchesQualifiedName(actorAttribute))
                                    {
                                        actorValue = attribute.GetValue();
                                        this.actor.O(actorValue);
                                        break;
                                    }
                                }

                                // Without an actor value the header's indexed path is used
                                // directly; with one, an actor-qualified path is tried only while
                                // the UsernameToken path check still fails.
                                if (StringUtil.qR(actorValue))
                                {
                                    securityFound = true;
                                    headerPath = headerPath + "/Security[" + securityIndex + "]";
                                    this.securityPath.O(headerPath);
                                }
                                else if (this.usernameTokenPath.E() <= 0)
                                {
                                    headerPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + this.actor.a() + "\"]";
                                    if (this.document.sm(headerPath))
                                    {
                                        this.securityPath.O(headerPath);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A non-Security header child becomes the signed header content,
                            // either as the canonicalized Header subtree when
                            // transformSoapHeaderPayload is set or as that child's own text span,
                            // and the value WsSecurityUtil.j reads for Id in the wsu namespace
                            // becomes the signature id.
                            if (this.transformSoapHeaderPayload)
                            {
                                string canonical = WsSecurityUtil.R(this.messageBuffer.ToText(), this.document.Rj(), ExcC14nNamespace, "", true);
                                SoapDocument header = new SoapDocument(null, new object());
                                header.sV(true);
                                header.YmC(canonical);
                                header.su("/Header/");
                                this.SetSignedContent(header.Rv());
                            }
                            else
                            {
                                this.SetSignedContent(this.document.y(child.O(), child.g()));
                            }

                            this.signatureId.O(WsSecurityUtil.j(child, "Id", WsuNamespace));
                        }

                        // The scan stops once a Security path is chosen and some header content is
                        // captured; continuing would let later non-Security children replace the
                        // signed content.
                        if (securityFound && this.signedContent.GetLength() > 0)
                        {
                            break;
                        }
                    }
                }

                // Error 1201 when Security headers exist but neither a usable Security path nor a
                // UsernameToken path was found.
                if (hasSecurity && this.usernameTokenPath.E() <= 0 && this.securityPath.E() <= 0)
                {
                    this.Fail(1201, "Cannot find valid Securty node or UsernameToken.");
                }
            }

            if (this.document.sm("/Envelope/Body"))
            {
                this.document.su("/Envelope/Body");
                // With transformSoapBodyPayload the canonicalized Body subtree is stored instead
                // of the document's own body text, and that is what GetContentBytes returns.
                if (this.transformSoapBodyPayload)
                {
                    string canonical = WsSecurityUtil.R(this.messageBuffer.ToText(), this.document.Rj(), ExcC14nNamespace, "", true);
                    SoapDocument body = new SoapDocument(null, new object());
                    body.sV(true);
                    body.YmC(canonical);
                    body.su("/Body/");
                    this.SetContent(body.Rv());
                }
                else
                {
                    this.SetContent(this.document.Rv());
                }
            }
        }

        /// <summary>
        /// Copies one MIME part body from reader into part, ending at the next delimiter built from
        /// "--" and the boundary, and holds back a CRLF at the end of each chunk until more data
        /// follows, so the line break belonging to the delimiter is not stored in the part. Every
        /// path that reaches the end returns true; IOExceptions from reading go to the caller.
        /// </summary>
        public static bool ReadPartContent(MimePart part, BoundaryStream reader, ByteBuffer2 boundary)
        {
            reader.N(false);
            reader.R(ConfigurableBase.DoubleCrLfBytes);
            reader.N(true);
            reader.R(StringUtil.nx("--" + boundary.a()));
            // pending carries a held-back CRLF from one 4096-byte chunk into the next iteration.
            byte[] buffer = new byte[4096];
            byte[] pending = null;
            while (true)
            {
                int read = reader.Bz(buffer);
                if (read <= 0)
                {
                    break;
                }

                // More data arrived, so the CRLF held back from the previous chunk belonged to the
                // content and is written now.
                if (pending != null)
                {
                    part.L(pending, 0, pending.Length);
                    pending = null;
                }

                // A chunk ending in CR LF (13 10) keeps those two bytes back, e.g. 100 bytes
                // ending in CRLF write 98 now and the pair only if another chunk follows.
                if (read > 1 && buffer[read - 2] == 13 && buffer[read - 1] == 10)
                {
                    pending = ConfigurableBase.CrLfBytes;
                    read -= 2;
                }
                else if (read == buffer.Length && buffer[read - 1] == 13)
                {
                    byte[] next = new byte[1];
                    int count = reader.pm(next, 0, next.Length);
                    if (count > 0)
                    {
                        int value = next[0] & 255;
                        if (value == 10)
                        {
                            pending = ConfigurableBase.CrLfBytes;
                            read--;
                        }
                        else
                        {
                            byte[] extended = new byte[read + 1];
                            IoUtil.CopyArray(buffer, 0, extended, 0, read);
                            extended[read] = (byte) (value & 255);
                            part.L(extended, 0, read + 1);
                            continue;
                        }
                    }
                }

                part.L(buffer, 0, read);
            }

            part.Q(true);
            part.i();
            return true;
        }

        /// <summary>
        /// Reads the next header block up to a blank line into headerBytes and returns whether a
        /// part follows. A block starting with "--" is the tail of the closing delimiter, so it
        /// yields false.
        /// </summary>
        private bool ReadNextPartHeaders()
        {
            BoundaryStream reader = this.partReader;
            reader.N(false);
            reader.R(ConfigurableBase.DoubleCrLfBytes);
            byte[] headers = reader.y();
            if (ByteBuffer.StartsWith(headers, StringUtil.nx("--")))
            {
                return false;
            }

            // The block normally starts with the CRLF that ends the delimiter line; those two
            // bytes are dropped and a CRLF is appended, e.g. CRLF + "Content-ID: <a>" becomes
            // "Content-ID: <a>" + CRLF.
            if (ByteBuffer.StartsWith(headers, ConfigurableBase.CrLfBytes))
            {
                ByteBuffer buffer = new ByteBuffer();
                buffer.Assign(headers, 2, headers.Length - 2);
                buffer.Append(ConfigurableBase.CrLfBytes);
                this.headerBytes = buffer.ToArray();
            }
            else
            {
                this.headerBytes = ConfigurableBase.EmptyBytes;
            }

            return this.headerBytes.Length > 0;
        }

        /// <summary>
        /// Verifies one ds:Signature: each Reference digest is recomputed from the message text or
        /// a cid attachment and compared, then the canonicalized SignedInfo is checked against
        /// SignatureValue with the signing certificate and, when that certificate came from the
        /// message, its chain is checked. Failures raise PgpException codes 1225 to 1229, and
        /// accepted ids and digests are added to the lists shared with later signatures.
        /// </summary>
        private void VerifySignature(XmlElement signature, string signaturePath)
        {
            XmlElement canonicalization = WsSecurityUtil.y(signature, "CanonicalizationMethod", DsigNamespace);
            string canonicalizationAlgorithm = WsSecurityUtil.D(canonicalization, "Algorithm");
            string signatureMethod = WsSecurityUtil.b(signature, "SignatureMethod", DsigNamespace, "Algorithm");
            string signatureValue = WsSecurityUtil.Q(signature, "SignatureValue", DsigNamespace);
            string prefixList = WsSecurityUtil.b(canonicalization, "InclusiveNamespaces", ExcC14nNamespace, "PrefixList");
            XmlElement keyInfo = WsSecurityUtil.y(signature, "KeyInfo", DsigNamespace);
            // Recorded before ReportSignerKeyInfo, which may install a certificate taken from the
            // message; a configured signing certificate therefore skips CheckSignerTrust.
            bool noSigner = this.IsMacOsPlatform() == null;
            this.ReportSignerKeyInfo(keyInfo);
            XmlElement envelope = this.document.sx("/Envelope");
            ObjectList references = WsSecurityUtil.E(signature, "Reference", DsigNamespace);
            List<string> ids = new List<string>();
            List<string> digests = new List<string>();
            for (int i = 0; i < references.Count; i++)
            {
                XmlElement reference = (XmlElement) references[i];
                string uri = WsSecurityUtil.D(reference, "URI");
                this.LogDebug("Verify ref uri=" + uri);
                string digestMethod = WsSecurityUtil.b(reference, "DigestMethod", DsigNamespace, "Algorithm");
                string digestValue = WsSecurityUtil.Q(reference, "DigestValue", DsigNamespace);
                string transform = WsSecurityUtil.b(reference, "Transform", DsigNamespace, "Algorithm");
                string referencePrefixList = WsSecurityUtil.b(reference, "InclusiveNamespaces", ExcC14nNamespace, "PrefixList");
                MimePart part = null;
                string actualDigest = "";
                ByteBuffer2 rawDigest = new ByteBuffer2();
                string id = "";
                // '#' references are digested from the envelope text by ComputeReferenceDigest,
                // 'cid:' references from the attachment with that content id, and any other URI
                // form fails with 1228.
                if (uri.StartsWith("#", StringComparison.Ordinal))
                {
                    id = StringUtil.DB(uri, 1);
                    actualDigest = this.ComputeReferenceDigest(this.messageBuffer.ToText(), id, transform, referencePrefixList, digestMethod, envelope.Q(), envelope.y());
                }
                else if (uri.StartsWith("cid:", StringComparison.Ordinal))
                {
                    id = StringUtil.DB(uri, 4);
                    part = this.FindMimePart(id);
                    if (part == null)
                    {
                        this.Fail(1225, "Cannot find part with id: " + id + " to verify.");
                    }
                    else
                    {
                        // StringUtil.DB is given the index one past '#': for ...xmlenc#sha256 that
                        // is where "sha256" starts, and without '#' IndexOf returns -1 so the
                        // index is 0.
                        string hashName = StringUtil.DB(digestMethod, digestMethod.IndexOf('#') + 1);
                        part.R(hashName);
                        part.T(transform);
                        ByteBuffer2 digest = new ByteBuffer2();
                        try
                        {
                            part.M(digest, false, rawDigest, !this.canonicalizeAttachments);
                        }
                        catch (IOException ex)
                        {
                            this.FailWith(1224, ex);
                        }

                        actualDigest = StringUtil.U(digest.O());
                    }
                }
                else
                {
                    this.Fail(1228, "Unknown reference: " + uri);
                }

                // Line breaks are removed from both digest strings before comparing, since Base64
                // text in XML may be wrapped over several lines.
                digestValue = digestValue.Replace("\n", "");
                digestValue = digestValue.Replace("\r", "");
                actualDigest = actualDigest.Replace("\n", "");
                actualDigest = actualDigest.Replace("\r", "");
                this.LogDebug("Verify ref DigestValue=" + digestValue);
                this.LogDebug("Verify ref ActualDigest=" + actualDigest);
                bool matched = digestValue.Equals(actualDigest);
                // For attachments a second digest, written into rawDigest, is tried when the first
                // does not match; the first mismatch is logged as an error even when the second
                // matches.
                if (!matched && rawDigest.E() > 0)
                {
                    this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
                    matched = digestValue.Equals(StringUtil.U(rawDigest.O()));
                }

                if (!matched)
                {
                    // For a failing attachment its transform, transformed headers and transformed
                    // content are logged before error 1229 is thrown.
                    if (part != null)
                    {
                        this.LogError("Attachment Uri:" + uri);
                        this.LogError("Attachment transform:" + part.b());
                        ByteBuffer2 headers = new ByteBuffer2();
                        part.s(headers);
                        this.LogError("Attachment transformed headers:" + headers.a());
                        this.LogError("Attachment transformed content:");
                        try
                        {
                            ByteBuffer output = new ByteBuffer();
                            TransformContext context = new TransformContext(this.headerText.a(), "");
                            this.LogErrorStream(part.c(false, context, output, false));
                        }
                        catch (IOException ex)
                        {
                            this.LogError("Not able to read transformed content." + PgpException.c(ex));
                        }
                    }

                    this.Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + digestValue + ", but was: " + actualDigest);
                }

                // An id recorded by an earlier signature is compared with this digest value
                // through StringUtil.DP; a failed comparison raises error 1226.
                string previousDigest = this.FindVerifiedDigest(id);
                if (!StringUtil.qR(previousDigest) && !StringUtil.DP(previousDigest, digestValue))
                {
                    this.Fail(1226, "Invalid document, there are multiple digests values for the same id: " + id + ", first digest: " + previousDigest + ", second digest : " + actualDigest);
                }

                // Ids already in verifiedIds are not added again, so ids holds only the references
                // new to this signature.
                if (!this.ContainsDigestId(id))
                {
                    ids.Add(id);
                    digests.Add(digestValue);
                }
            }

            // Checked after the loop, so a Signature without Reference elements fails with 1227.
            if (references.Count == 0)
            {
                this.Fail(1227, "Failed to verify signature: the signature has no references.");
            }

            // The SignatureValue check runs only when this signature contributed at least one new
            // id.
            if (ids.Count > 0)
            {
                string signedInfo = this.TransformSignature(canonicalizationAlgorithm, prefixList, signaturePath, "", null);
                try
                {
                    WsSecurityUtil.T(signedInfo, this.IsMacOsPlatform(), signatureMethod, signatureValue);
                    if (noSigner && this.IsMacOsPlatform() != null)
                    {
                        this.CheckSignerTrust();
                    }

                    // Ids and digests are recorded only after both the signature value check and
                    // the trust check passed.
                    this.verifiedIds.AddRange(ids);
                    this.verifiedDigests.AddRange(digests);
                }
                catch (Exception ex)
                {
                    this.FailWith(1227, ex);
                }
            }
        }

        /// <summary>
        /// Linear search over the parallel lists; returns the digest paired with the first id
        /// matched by StringUtil.DP, or an empty string.
        /// </summary>
        private string FindVerifiedDigest(string id)
        {
            for (int i = 0; i < this.verifiedIds.Count; i++)
            {
                if (StringUtil.DP(id, this.verifiedIds[i]))
                {
                    return this.verifiedDigests[i];
                }
            }

            return "";
        }

        /// <summary>
        /// True when verifiedIds already has an entry matched by StringUtil.DP.
        /// </summary>
        public bool ContainsDigestId(string id)
        {
            for (int i = 0; i < this.verifiedIds.Count; i++)
            {
                if (StringUtil.DP(id, this.verifiedIds[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds Certificate objects from the configured CA strings and, when trust checking is
        /// enforced or any CA string exists, validates the signing certificate against them. A
        /// nonzero validator code throws PgpException with that code.
        /// </summary>
        private void CheckSignerTrust()
        {
            ObjectList trusted = new ObjectList();
            for (int i = 0; i < this.signerCaCerts.Count; i++)
            {
                string encoded = (string) this.signerCaCerts[i];
                Certificate certificate = new Certificate(7, encoded, "", "*");
                trusted.Add(certificate);
            }

            // With no CA strings and enforceTrustCheck false, no chain validation happens at all.
            if (this.enforceTrustCheck || trusted.Count > 0)
            {
                CertificateChainValidator validator = new CertificateChainValidator();
                validator.g(trusted);
                int code = validator.b(this.IsMacOsPlatform());
                if (code != 0)
                {
                    throw new PgpException(code, "The signature value is ok, but the signer cert chain is not trusted. Code: " + code);
                }
            }
        }

        /// <summary>
        /// Decrypts one xenc:EncryptedData: finds the EncryptedKey it points to, decrypts and
        /// caches that key on first use, then decrypts either the inline CipherValue, returning the
        /// plaintext, or the cid attachment named by CipherReference, which is decrypted in place
        /// while an empty string is returned.
        /// </summary>
        private string DecryptData(XmlElement encryptedData)
        {
            string id = WsSecurityUtil.D(encryptedData, "Id");
            string mimeType = WsSecurityUtil.D(encryptedData, "MimeType");
            string type = WsSecurityUtil.D(encryptedData, "Type");
            string algorithm = WsSecurityUtil.b(encryptedData, "EncryptionMethod", XencNamespace, "Algorithm");
            string keyId = "";
            XmlElement keyInfo = WsSecurityUtil.y(encryptedData, "KeyInfo", DsigNamespace);
            // A present KeyInfo must hold a wsse Reference URI, looked up in the 1.0 and then the
            // 1.1 namespace, that starts with '#'; otherwise error 1230.
            if (keyInfo != null)
            {
                keyId = WsSecurityUtil.b(keyInfo, "Reference", WsseNamespace, "URI");
                if (StringUtil.qR(keyId))
                {
                    keyId = WsSecurityUtil.b(keyInfo, "Reference", Wsse11Namespace, "URI");
                }

                if (StringUtil.qR(keyId))
                {
                    this.Fail(1230, "Could not find key id for: " + id);
                }

                if (!keyId.StartsWith("#", StringComparison.Ordinal))
                {
                    this.Fail(1230, "Invalid key reference id: " + keyId);
                }

                keyId = StringUtil.DB(keyId, 1);
            }

            BufferWriter key = new BufferWriter();
            int keyIndex = -1;
            // Entries whose id differs from keyId are skipped unless the StringUtil.qR test on
            // keyId holds, and the loop stops at the entry whose id equals keyId.
            for (int i = 0; i < this.encryptedKeyIds.Count; i++)
            {
                if (!StringUtil.qR(keyId) && !this.encryptedKeyIds[i].Equals(keyId))
                {
                    continue;
                }

                if (this.encryptedKeyIds[i].Equals(keyId))
                {
                    keyIndex = i;
                }

                // decryptedKeys caches the recovered key per EncryptedKey, so several
                // EncryptedData elements sharing one key decrypt it once.
                key = (BufferWriter) this.decryptedKeys[i];
                if (key == null)
                {
                    this.LogDebug("Decrypting Key: " + keyId);
                    EncryptedKeyInfo encryptedKey = this.ReadEncryptedKey(this.document, this.encryptedKeyPaths[i].ToString());
                    this.ReportRecipientKeyInfo(i, algorithm);
                    // Without any certificate, processing continues only at logLevel 2 or more
                    // with debug keys present; otherwise error 1238.
                    if (this.GetDecryptionCertificate() == null && this.GetEncryptionCertificate() == null)
                    {
                        if (this.logLevel >= 2 && this.debugKeys.Count > 0)
                        {
                            this.LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
                        }
                        else
                        {
                            this.Fail(1238, "Cannot decrypt key. No certificate is specified.");
                        }
                    }

                    key = new BufferWriter();
                    try
                    {
                        this.LogDebug("doDecryptKey now");
                        // Debug keys apply only when no decryption certificate is set: a single
                        // debug key is used whatever its id, otherwise the key whose id matches
                        // keyId through StringUtil.DP.
                        if (this.GetDecryptionCertificate() == null && this.logLevel >= 2 && this.debugKeys.Count > 0)
                        {
                            this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                            if (this.debugKeys.Count == 1)
                            {
                                this.LogDebug("There is only one debug symmetric key, just use it: " + this.debugKeys[0]);
                                if (this.debugKeyIds.Count == 1)
                                {
                                    this.LogDebug("There is only one debug symmetric key, its key id is: " + this.debugKeyIds[0]);
                                }

                                key.SetBytes(StringUtil.nw(this.debugKeys[0].ToString()));
                            }
                            else
                            {
                                this.LogDebug("Try to find debug symmetric key, by key id: " + keyId);
                                for (int j = 0; j < this.debugKeyIds.Count; j++)
                                {
                                    string debugKeyId = this.debugKeyIds[j].ToString();
                                    if (StringUtil.DP(debugKeyId, keyId))
                                    {
                                        string debugKey = this.debugKeys[j].ToString();
                                        this.LogDebug("OK, found debug symmetric key: " + debugKey);
                                        key.SetBytes(StringUtil.nw(debugKey));
                                        break;
                                    }
                                }
                            }
                        }

                        // No debug key was taken, so the key is decrypted with the decryption
                        // certificate and, if that throws, once more with encryptionCertificate
                        // when one is set.
                        if (key.Length() == 0)
                        {
                            try
                            {
                                this.DecryptKey(encryptedKey, this.GetDecryptionCertificate(), algorithm, key);
                            }
                            catch (Exception ex)
                            {
                                if (this.encryptionCertificate != null)
                                {
                                    this.DecryptKey(encryptedKey, this.encryptionCertificate, algorithm, key);
                                }
                                else
                                {
                                    throw new PgpException(ex);
                                }
                            }
                        }

                        // At logLevel 2 or more the recovered key is logged in the id|key form
                        // that the DebugSymmetricKey setting accepts back.
                        if (this.logLevel >= 2)
                        {
                            this.LogDebug("decrypted symmetric key:" + StringUtil.ni(key.GetBytes()));
                            this.LogDebug("DebugSymmetricKey=" + keyId + "|" + StringUtil.ni(key.GetBytes()));
                        }

                        this.decryptedKeys.R(key, i);
                    }
                    catch (PgpException ex)
                    {
                        XmlElement encryptedKeyElement = this.document.sx(this.encryptedKeyPaths[i].ToString());
                        string requiredIssuer = WsSecurityUtil.Q(encryptedKeyElement, "X509IssuerName", DsigNamespace);
                        string requiredSerial = WsSecurityUtil.Q(encryptedKeyElement, "X509SerialNumber", DsigNamespace);
                        string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                        if (!StringUtil.qR(requiredIssuer))
                        {
                            Certificate certificate = this.GetDecryptionCertificate();
                            if (!requiredIssuer.Equals(certificate.KS()))
                            {
                                message = message + " The required certificate's issuer is: '" + requiredIssuer + "' but the specified certificate's issuer is '" + certificate.KS() + "'.";
                            }

                            if (!requiredSerial.Equals(certificate.hK()))
                            {
                                string hexSerial = certificate.hK();
                                string decimalSerial = CemCertificate.HexToDecimal(hexSerial);
                                message = message + " The required certificate's serial number is: '" + requiredSerial + "' but the specified certificate's serial number is '" + decimalSerial + "' (Hex:'" + hexSerial + "').";
                            }
                        }

                        message = message + " Inner Exception: " + ex.N();
                        this.Fail(1238, message);
                    }
                }

                if (keyIndex >= 0)
                {
                    break;
                }
            }

            // Without an entry equal to keyId, the first cached key is used when the qR test on
            // keyId holds and at least one key slot exists; otherwise error 1230.
            if (keyIndex < 0)
            {
                if (StringUtil.qR(keyId) && this.decryptedKeys.Count > 0)
                {
                    keyIndex = 0;
                    key = (BufferWriter) this.decryptedKeys[0];
                }
                else
                {
                    this.Fail(1230, "Cannot find key for id: " + keyId);
                }
            }

            XmlElement cipherData = WsSecurityUtil.y(encryptedData, "CipherData", XencNamespace);
            XmlElement cipherReference = WsSecurityUtil.y(cipherData, "CipherReference", XencNamespace);
            string cipherValue = WsSecurityUtil.Q(cipherData, "CipherValue", XencNamespace);
            // Error 1231 when CipherData has no CipherReference and the qR test holds for
            // CipherValue.
            if (cipherReference == null && StringUtil.qR(cipherValue))
            {
                this.Fail(1231, "No CipherReference or CipherValue node found in: " + id);
            }

            // Inline data: the CipherValue is decrypted with the key and algorithm and turned into
            // text with this.encoding, ready to replace the EncryptedData element in the message
            // text.
            if (cipherReference == null)
            {
                return StringUtil.Dn(WsSecurityUtil.g(cipherValue, algorithm, key), this.encoding);
            }

            // Only cid: references are accepted (1232); a content id for which the qR test holds
            // is error 1226, and an id no part carries is error 1225.
            string uri = WsSecurityUtil.D(cipherReference, "URI");
            if (!uri.StartsWith("cid:", StringComparison.Ordinal))
            {
                this.Fail(1232, "Only cid references are supported.");
            }

            string contentId = StringUtil.DB(uri, 4);
            if (StringUtil.qR(contentId))
            {
                this.Fail(1226, "Bad format, the cid is empty.");
            }

            MimePart part = this.FindMimePart(contentId);
            if (part == null)
            {
                this.Fail(1225, "Cannot find part with id: " + contentId);
            }

            try
            {
                // The attachment is decrypted in place with the key, algorithm and boundary after
                // Type is passed to part.EK; an IOException becomes 1236, and a MimeType, when
                // present, is applied afterwards.
                part.EA(true);
                part.EK(type);
                part.E(key, algorithm, this.boundary);
            }
            catch (IOException ex)
            {
                this.FailWith(1236, ex);
            }

            if (!StringUtil.qR(mimeType))
            {
                part.w(mimeType);
            }

            return "";
        }

        /// <summary>
        /// Chooses how the content key is recovered: when IsKeyWrapAlgorithm accepts keyInfo.S,
        /// only ECDH-ES key agreement is handled and other agreement methods raise 1248; otherwise
        /// WsSecurityUtil.M receives P, X, h and e, which ReadEncryptedKey fills from CipherValue,
        /// DigestMethod, MGF and OAEPparams.
        /// </summary>
        private void DecryptKey(EncryptedKeyInfo keyInfo, Certificate certificate, string algorithm, BufferWriter key)
        {
            if (!StringUtil.qR(keyInfo.S) && IsKeyWrapAlgorithm(keyInfo.S))
            {
                if (StringUtil.DP(keyInfo.D, "http://www.w3.org/2009/xmlenc11#ECDH-ES"))
                {
                    this.DecryptAgreedKey(keyInfo, certificate, algorithm, key);
                }
                else
                {
                    this.Fail(1248, "Not supported for KeyAgreementMethod: " + keyInfo.D);
                }
            }
            else
            {
                WsSecurityUtil.M(keyInfo.P, keyInfo.X, certificate, keyInfo.h, keyInfo.e, key);
            }
        }

        /// <summary>
        /// Recovers the content key by ECDH: the originator key comes from the message and the
        /// recipient key from the certificate, the pair goes through DeriveKey, and the derived
        /// bytes either become the key or AES-unwrap the wrapped key, depending on keyInfo.S.
        /// </summary>
        private void DecryptAgreedKey(EncryptedKeyInfo keyInfo, Certificate certificate, string algorithm, BufferWriter key)
        {
            byte[] publicKey = StringUtil.x(keyInfo.q);
            // The curve is compared in lower case, and an urn:oid: prefix is handled by passing 8,
            // its length, to StringUtil.DB.
            string curve = keyInfo.c.ToLower(CultureInfo.InvariantCulture);
            if (curve.StartsWith("urn:oid:", StringComparison.Ordinal))
            {
                curve = StringUtil.DB(curve, 8);
            }

            EcKey originatorKey = new EcKey();
            originatorKey.SetCurveOid(curve);
            // The originator bytes are loaded through LoadPrivateKey; the originator and recipient
            // stores differ only in the flag given to ApplyKeyParams.
            originatorKey.LoadPrivateKey(publicKey);
            PemKeyStore originator = new PemKeyStore();
            originator.ApplyKeyParams(originatorKey, false);
            PemKeyStore recipient = new PemKeyStore();
            EcKey recipientKey = (EcKey) CertificateChainValidator2.ExtractEcKey(certificate);
            recipient.ApplyKeyParams(recipientKey, true);
            byte[] derived = this.DeriveKey(recipient, originator, keyInfo.S, algorithm, keyInfo.U, keyInfo.o);
            ByteBuffer2 result = new ByteBuffer2();
            if (IsKeyWrapAlgorithm(keyInfo.S))
            {
                AesKeyWrap keyWrap = new AesKeyWrap();
                byte[] wrapped = StringUtil.x(keyInfo.P);
                try
                {
                    // Any unwrap exception is reported as error 712.
                    result.E(keyWrap.R(derived, wrapped, 0, wrapped.Length));
                }
                catch (Exception)
                {
                    this.Fail(712, "Error decrypting: Failed to unwrap AES key.");
                }
            }
            else
            {
                result.E(derived);
            }

            // The key bytes are appended to the caller's BufferWriter, which DecryptData then
            // caches.
            key.AppendSegment(result);
        }

        /// <summary>
        /// Reads the EncryptedKey at path into an EncryptedKeyInfo: for key-wrap algorithms the
        /// info comes from a CanonicalXmlDocument parse of the element, for others OAEP parameters,
        /// MGF and digest method come from EncryptionMethod. The cipher value is set last in both
        /// cases.
        /// </summary>
        private EncryptedKeyInfo ReadEncryptedKey(SoapDocument source, string path)
        {
            source.su(path);
            XmlElement encryptedKey = source.RM();
            XmlElement method = WsSecurityUtil.y(encryptedKey, "EncryptionMethod", XencNamespace);
            string algorithm = WsSecurityUtil.D(method, "Algorithm");
            this.LogDebug("Algorithm: " + algorithm);
            EncryptedKeyInfo info = new EncryptedKeyInfo();
            if (IsKeyWrapAlgorithm(algorithm))
            {
                string xml = source.RL();
                CanonicalXmlDocument keyDocument = new CanonicalXmlDocument(null, new object());
                keyDocument.sV(true);
                keyDocument.YmC(xml);
                info = keyDocument.c;
            }
            else
            {
                string oaepParams = WsSecurityUtil.Q(method, "OAEPparams", XencNamespace);
                ByteBuffer2 parameters = new ByteBuffer2();
                if (!StringUtil.qR(oaepParams))
                {
                    this.LogDebug("OAEPparaams: " + oaepParams);
                    parameters.O(oaepParams);
                    parameters.s();
                    parameters.j();
                }

                info.e = parameters.a();
                string mgf = WsSecurityUtil.b(method, "MGF", Xenc11Namespace, "Algorithm");
                // For both RSA-OAEP URIs, MGF1 with SHA-1 is assumed when the qR test holds for
                // the MGF value.
                if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") ||
                    algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
                {
                    if (StringUtil.qR(mgf))
                    {
                        mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
                    }

                    this.LogDebug("MGF:" + mgf);
                }

                info.h = mgf;
                string digestMethod = WsSecurityUtil.b(method, "DigestMethod", DsigNamespace, "Algorithm");
                this.LogDebug("DigestMethod: " + digestMethod);
                info.X = digestMethod;
            }

            XmlElement cipherElement = WsSecurityUtil.y(encryptedKey, "CipherValue", XencNamespace);
            string cipherValue = WsSecurityUtil.Q(cipherElement, "CipherValue", XencNamespace);
            this.LogDebug("CipherValue: " + cipherValue);
            info.P = cipherValue;
            return info;
        }

        /// <summary>
        /// Checks the UsernameToken under usernameTokenPath: the event handler receives user and
        /// password and may accept them, and for the password type matched below the token passes
        /// only when a recomputed password digest equals the sent value. Rejection is error 1242;
        /// missing elements or an unsupported nonce encoding are 1201.
        /// </summary>
        private void VerifyUsernameToken()
        {
            if (this.usernameTokenPath.E() <= 0)
            {
                return;
            }

            string ns = WsseNamespace;
            // The token is looked up in the WS-Security 1.0 namespace first and then in 1.1, and
            // the namespace that found it is used for its child elements.
            XmlElement token = WsSecurityUtil.y(this.document.sx(this.usernameTokenPath.a()), "UsernameToken", ns);
            if (token == null)
            {
                ns = Wsse11Namespace;
                token = WsSecurityUtil.y(this.document.sx(this.usernameTokenPath.a()), "UsernameToken", ns);
            }

            if (token == null)
            {
                this.Fail(1201, "UsernameToken not found.");
            }

            string user = WsSecurityUtil.Q(token, "Username", ns);
            XmlElement password = WsSecurityUtil.y(token, "Password", ns);
            if (password == null)
            {
                this.Fail(1201, "Password node not found.");
            }

            // A nonce is decoded only for the matching encoding type; any other type is rejected
            // with 1201.
            XmlElement nonceElement = WsSecurityUtil.y(token, "Nonce", ns);
            byte[] nonce = ConfigurableBase.EmptyBytes;
            if (nonceElement != null)
            {
                string nonceText = WsSecurityUtil.Q(token, "Nonce", ns);
                if (!StringUtil.qR(nonceText))
                {
                    string encodingType = WsSecurityUtil.D(nonceElement, "EncodingType");
                    if (StringUtil.DP(encodingType, ""))
                    {
                        nonce = StringUtil.x(nonceText);
                    }
                    else
                    {
                        this.Fail(1201, "Not supported nonce encoding type:" + encodingType);
                    }
                }
            }

            string passwordType = WsSecurityUtil.D(password, "Type");
            string passwordText = WsSecurityUtil.Q(token, "Password", ns);
            // passwords and accepted are one-element arrays so the handler can write into them;
            // passwords[0] after the call is what the digest is computed from.
            string[] passwords = new string[1] {passwordText};
            bool[] accepted = new bool[1];
            this.RequestUserValidation(user, passwords, passwordType, accepted);
            string message = "UsernameToken not accepted.";
            if (StringUtil.DP(passwordType, ""))
            {
                string created = WsSecurityUtil.Q(token, "Created", WsuNamespace);
                ByteBuffer2 digest = new ByteBuffer2();
                try
                {
                    ComputePasswordDigest(nonce, created, passwords[0], digest);
                }
                catch (CryptographicException)
                {
                    this.Fail(1237, "Cannot calculate password digest.");
                }

                // In the digest branch the handler's accepted flag is replaced by the digest
                // comparison; without an event handler the other branch leaves accepted false and
                // fails.
                accepted[0] = digest.ToString().Equals(passwordText);
                message = "Password digest does not match, probably the password is incorrect.";
            }

            if (!accepted[0])
            {
                this.Fail(1242, message);
            }
        }

        /// <summary>
        /// Recursively decrypts EncryptedData among the children of path and their descendants,
        /// rewriting messageBuffer and reloading the document after each one. Returns the element's
        /// text when anything was decrypted, otherwise an empty string.
        /// </summary>
        private string DecryptElements(string path)
        {
            if (!this.document.sm(path))
            {
                return "";
            }

            bool anyDecrypted = false;
            bool repeat;
            do
            {
                repeat = false;
                this.document.su(path);
                for (int i = 0; i < this.document.Rx(); i++)
                {
                    XmlElement child = (XmlElement) this.document.RR()[i];
                    if (child.L("EncryptedData"))
                    {
                        if (this.logLevel >= 2)
                        {
                            this.LogDebug("Found:" + child.c());
                        }

                        int start = child.O();
                        int end = child.g();
                        if (this.logLevel >= 2)
                        {
                            this.LogDebug("Before decrypt:" + child.c() + ":" + this.document.y(start, end));
                        }

                        string plainText = this.DecryptData(child);
                        if (this.logLevel >= 2)
                        {
                            this.LogDebug("After decrypt:" + child.c() + ":" + plainText);
                        }

                        string text = this.messageBuffer.ToText();
                        text = text.Replace(this.document.y(start, end), plainText);
                        this.messageBuffer.AssignText(text);
                        this.decrypted = true;
                        this.LoadDocument();
                        // The reload changes the child list and the offsets, so the scan restarts
                        // from the first child instead of continuing with stale indices.
                        repeat = true;
                        anyDecrypted = true;
                        break;
                    }

                    // Each non-encrypted child is searched recursively; a decryption deeper down
                    // also restarts the scan at this level.
                    string inner = this.DecryptElements(child.c());
                    if (!StringUtil.qR(inner))
                    {
                        this.decrypted = true;
                        repeat = true;
                        anyDecrypted = true;
                        break;
                    }

                    // The recursive call moved the document's current position, so it is set back
                    // to path before the next child.
                    this.document.su(path);
                }
            } while (repeat);

            if (anyDecrypted)
            {
                this.document.su(path);
                return this.document.RL();
            }

            return "";
        }

        /// <summary>
        /// Decrypts every element matching path until none remains; each pass takes the first
        /// match, replaces its text in messageBuffer with the plaintext and reloads, so a
        /// cid-referenced element, whose DecryptData result is empty, disappears from the text.
        /// </summary>
        private void DecryptAll(string path)
        {
            while (this.document.sm(path))
            {
                XmlElement encrypted = this.document.sx(path);
                this.LogDebug("Decrypt " + encrypted.c());
                string plainText = this.DecryptData(encrypted);
                string text = this.messageBuffer.ToText();
                text = text.Replace(this.document.y(encrypted.O(), encrypted.g()), plainText);
                this.messageBuffer.AssignText(text);
                this.decrypted = true;
                this.LoadDocument();
            }
        }

        /// <summary>
        /// Processes the Security header of the loaded message in a fixed order: UsernameToken
        /// check, collection of BinarySecurityToken and EncryptedKey entries, decryption toward the
        /// required element and of EncryptedData under the envelope, body and Security header, and
        /// finally verification of every Signature. Call it after ThrowPendingErrors.
        /// </summary>
        public void ProcessSecurityHeader()
        {
            if (this.usernameTokenPath.E() > 0)
            {
                this.VerifyUsernameToken();
            }

            if (this.securityPath.E() <= 0)
            {
                return;
            }

            // Tokens are collected before any decryption or verification because
            // GetReferencedCertificate resolves key references against these lists.
            this.tokenIds.Clear();
            this.tokenValueTypes.Clear();
            this.tokenValues.Clear();
            ObjectList tokens = WsSecurityUtil.E(this.document.sx(this.securityPath.a()), "BinarySecurityToken", WsseNamespace);
            for (int i = 0; i < tokens.Count; i++)
            {
                XmlElement token = (XmlElement) tokens[i];
                this.tokenIds.Add(WsSecurityUtil.j(token, "Id", WsuNamespace));
                this.tokenValueTypes.Add(WsSecurityUtil.D(token, "ValueType"));
                this.tokenValues.Add(token.Og());
            }

            this.encryptedKeyIds.Clear();
            this.decryptedKeys.Clear();
            this.encryptedKeyPaths.Clear();
            ObjectList keys = WsSecurityUtil.E(this.document.sx(this.securityPath.a()), "EncryptedKey", XencNamespace);
            for (int i = 0; i < keys.Count; i++)
            {
                XmlElement encryptedKey = (XmlElement) keys[i];
                // Each EncryptedKey gets a 1-based indexed path, e.g. the second becomes
                // securityPath + "/EncryptedKey[2]", and a null key slot meaning not yet
                // decrypted.
                string keyPath = this.securityPath.a() + "/EncryptedKey[" + (i + 1) + "]";
                this.encryptedKeyPaths.Add(keyPath);
                this.encryptedKeyIds.Add(WsSecurityUtil.D(encryptedKey, "Id"));
                this.decryptedKeys.Add(null);
            }

            if (!StringUtil.qR(this.requiredElement))
            {
                // A missing required element is taken as encrypted: the loop runs while the path
                // ends in '/', EncryptedData under the parent path is decrypted, and error 1201 is
                // thrown if the element still does not exist.
                if (!this.document.sm(this.requiredElement))
                {
                    this.LogDebug("The " + this.requiredElement + "is not found, let's try decrypt it");
                    string parent = this.requiredElement;
                    int slash = parent.LastIndexOf("/", StringComparison.Ordinal);
                    while (slash == parent.Length - 1)
                    {
                        parent = StringUtil.wt(parent, 0, slash);
                        slash = parent.LastIndexOf("/", StringComparison.Ordinal);
                    }

                    string parentPath = "";
                    if (slash >= 0)
                    {
                        parentPath = StringUtil.wt(parent, 0, slash);
                    }

                    // DecryptAll is used here, so every EncryptedData directly under the parent is
                    // decrypted, not only the one holding the required element.
                    if (!StringUtil.qR(parentPath))
                    {
                        this.DecryptAll(parentPath + "/EncryptedData");
                        if (!this.document.sm(this.requiredElement))
                        {
                            this.LogDebug("Cannot decrypt for " + this.requiredElement + " node");
                            throw new PgpException(1201, "There is no " + this.requiredElement + " element.");
                        }
                    }
                }

                // Encrypted descendants of the required element are decrypted as well.
                string decryptedHeader = this.DecryptElements(this.requiredElement);
                if (this.logLevel >= 2)
                {
                    this.LogDebug("decryptedHeader:" + decryptedHeader);
                }
            }

            // Envelope and body EncryptedData are decrypted before the Security header's own, and
            // all decryption comes before signature checks, so reference digests are computed over
            // the decrypted text.
            this.DecryptAll("/Envelope/EncryptedData");
            this.DecryptAll("/Envelope/Body/EncryptedData");
            this.DecryptAll(this.securityPath.a() + "/EncryptedData");
            if (this.logLevel >= 2)
            {
                this.logWriter.i(".decrypted", this.messageBuffer.ToArray());
            }

            this.document.su(this.securityPath.a());
            this.signingUris.Clear();
            this.verifiedIds.Clear();
            this.verifiedDigests.Clear();
            int signatureIndex = 0;
            PgpException failure = null;
            // Each Signature is verified with its 1-based path; a failure is kept and the loop
            // continues, so later signatures are still checked and the first failure is thrown at
            // the end.
            for (int i = 0; i < this.document.Rx(); i++)
            {
                XmlElement child = (XmlElement) this.document.RR()[i];
                if (child.L("Signature"))
                {
                    signatureIndex++;
                    string signaturePath = this.securityPath.a() + "/Signature[" + signatureIndex + "]";
                    try
                    {
                        this.VerifySignature(child, signaturePath);
                        // signatureVerified becomes true once any signature passes, even if
                        // another one fails.
                        this.signatureVerified = true;
                    }
                    catch (Exception ex)
                    {
                        if (failure == null)
                        {
                            failure = new PgpException(ex);
                        }
                    }
                }
                else if (!child.L("BinarySecurityToken") && !child.L("EncryptedKey") && !child.L("EncryptedData"))
                {
                    this.signingUris.Add(this.document.y(child.O(), child.g()));
                }
            }

            if (failure != null)
            {
                throw failure;
            }
        }

        /// <summary>
        /// Returns the MIME part whose content id matches, searching the body part, then cached
        /// parts, then parts read further from the stream; null when ReadNextPartHeaders or
        /// ParsePartHeaders reports no more parts. Parts read while searching are cached, so a
        /// later lookup for them does not touch the stream.
        /// </summary>
        public MimePart FindMimePart(string contentId)
        {
            if (this.bodyPart != null && this.bodyPart.N(contentId))
            {
                return this.bodyPart;
            }

            for (int i = 0; i < this.parts.Count; i++)
            {
                MimePart part = (MimePart) this.parts[i];
                if (part.N(contentId))
                {
                    return part;
                }

                // A cached part with y() false has its content read now so the shared reader is
                // positioned after it before new parts are fetched.
                if (!part.y())
                {
                    try
                    {
                        ReadPartContent(part, this.partReader, this.boundary);
                    }
                    catch (IOException ex)
                    {
                        this.FailWith(1224, ex);
                    }
                }
            }

            while (true)
            {
                MimePart part = null;
                try
                {
                    part = new MimePart();
                    part.K(this.headerText.a());
                }
                catch (IOException ex)
                {
                    this.FailWith(1224, ex);
                }

                if (!this.ReadNextPartHeaders() || !this.ParsePartHeaders(part))
                {
                    return null;
                }

                try
                {
                    ReadPartContent(part, this.partReader, this.boundary);
                }
                catch (IOException ex)
                {
                    this.FailWith(1224, ex);
                }

                // While bodyPart is unset, the part for the start id is not cached, because
                // ThrowPendingErrors keeps it as bodyPart.
                if (this.bodyPart != null || !part.N(this.startPartId.a()))
                {
                    this.parts.Add(part);
                }

                if (part.N(contentId))
                {
                    return part;
                }
            }
        }

        public string GetSignedContent()
        {
            return this.signedContent.ToText();
        }

        /// <summary>
        /// Stores the header text in the message encoding and records as signature id the root
        /// element's Id attribute, falling back to ID and then id.
        /// </summary>
        public void SetSignedContent(string value)
        {
            this.signedContent.SetEncoding(this.encoding);
            this.signedContent.AssignText(value);
            if (!StringUtil.qR(value))
            {
                SoapDocument signedDocument = new SoapDocument(null, new object());
                signedDocument.sV(true);
                signedDocument.YmC(value);
                string id = WsSecurityUtil.D(signedDocument.sx("/"), "Id");
                if (StringUtil.qR(id))
                {
                    id = WsSecurityUtil.D(signedDocument.sx("/"), "ID");
                }

                if (StringUtil.qR(id))
                {
                    id = WsSecurityUtil.D(signedDocument.sx("/"), "id");
                }

                this.AddSignatureId(id);
            }
        }

        public byte[] GetContentBytes()
        {
            return this.content.ToArray();
        }

        /// <summary>
        /// Stores the body text in the message encoding; GetContentBytes returns its bytes.
        /// </summary>
        public void SetContent(string value)
        {
            this.content.SetEncoding(this.encoding);
            this.content.AssignText(value);
        }

        public void CopySecurityRefs(ByteBuffer2 target)
        {
            target.DW(this.securityPath);
        }

        /// <summary>
        /// headerText is passed to each MimePart this class creates and to the TransformContext
        /// used when logging a failed attachment.
        /// </summary>
        public void SetHeaderText(string value)
        {
            this.headerText.O(value);
        }

        public void AddSignatureId(string value)
        {
            this.signatureId.O(value);
        }

        public string GetSoapPrefix()
        {
            return this.soapPrefix;
        }

        public void SetSoapPrefix(string value)
        {
            this.soapPrefix = value;
        }

        public int GetSoapVersion()
        {
            return this.soapVersion;
        }

        public void SetSoapVersion(int value)
        {
            this.soapVersion = value;
        }

        public void SetSignatureHash(string value)
        {
            if (value.StartsWith("http://", StringComparison.Ordinal))
            {
                this.signatureHash = value;
            }
            else
            {
                ByteBuffer2 uri = new ByteBuffer2();
                AlgorithmNameResolver resolver = new AlgorithmNameResolver(null, new object());
                resolver.y(value, uri);
                this.signatureHash = uri.a();
            }
        }

        public string GetSignatureAlgorithm()
        {
            return this.signatureAlgorithm;
        }

        public void SetSignatureAlgorithm(string value)
        {
            string name = value;
            if (name.StartsWith("http://", StringComparison.Ordinal))
            {
                this.signatureAlgorithm = name;
                return;
            }

            name = name.ToLower(CultureInfo.InvariantCulture);
            if (name.Equals(""))
            {
                name = "";
            }
            else if (name.Equals("sha1") || name.Equals("sha-1") || name.Equals("1.3.14.3.2.26"))
            {
                name = "RSA-SHA1";
            }
            else if (name.Equals("md5") || name.Equals("1.2.840.113549.2.5"))
            {
                name = "RSA-MD5";
            }
            else if (name.Equals("sha-256") || name.Equals("sha256") || name.Equals("2.16.840.1.101.3.4.2.1"))
            {
                name = "RSA-SHA256";
            }
            else if (name.Equals("sha-384") || name.Equals("sha384") || name.Equals("2.16.840.1.101.3.4.2.2"))
            {
                name = "RSA-SHA384";
            }
            else if (name.Equals("sha-512") || name.Equals("sha512") || name.Equals("2.16.840.1.101.3.4.2.3"))
            {
                name = "RSA-SHA512";
            }
            else if (name.Equals("sha-224") || name.Equals("sha224") || name.Equals("2.16.840.1.101.3.4.2.4"))
            {
                name = "RSA-SHA224";
            }

            ByteBuffer2 uri = new ByteBuffer2();
            AlgorithmNameResolver resolver = new AlgorithmNameResolver(null, new object());
            resolver.M(name, uri);
            if (uri.E() == 0)
            {
                throw new PgpException(601, "Unsupported signature algorithm.");
            }

            this.signatureAlgorithm = uri.a();
        }

        private string ComputeReferenceDigest(string xml, string id, string transform, string prefixList, string digestMethod, string envelopePrefix, string envelopeNamespace)
        {
            this.LogDebug("RefDigest, rid=" + id);
            this.LogDebug("RefDigest, transform=" + transform);
            this.LogDebug("RefDigest, pref=" + prefixList);
            if (!StringUtil.qR(id))
            {
                IdDocument idDocument = new IdDocument(null, base.GetSyncRoot());
                idDocument.sV(true);
                idDocument.K(id);
                idDocument.Ymr(xml);
                if (idDocument.Q())
                {
                    this.Fail(1226, "Duplicated id found: " + id);
                }
            }

            // When the qR test holds for the @Id result, the lower-case @id attribute is tried.
            string transformed = WsSecurityUtil.K(xml, "@Id=" + id, transform, prefixList);
            if (StringUtil.qR(transformed))
            {
                transformed = WsSecurityUtil.K(xml, "@id=" + id, transform, prefixList);
            }

            this.LogDebug("RefDigest, transformedref=" + transformed);
            string hash = null;
            try
            {
                // A CryptographicException while hashing becomes error 1237.
                hash = WsSecurityUtil.g(StringUtil.DQ(transformed, this.encoding), StringUtil.DB(digestMethod, digestMethod.IndexOf('#') + 1));
            }
            catch (CryptographicException ex)
            {
                this.FailWith(1237, ex);
            }

            this.LogDebug("RefDigest, hash=" + hash);
            return hash;
        }

        /// <summary>
        /// Canonicalizes the SignedInfo under signaturePath with the given transform and prefix
        /// list; when the qR test holds for signMethod the canonical text is returned as is,
        /// otherwise it is signed with certificate and a failure becomes 1233.
        /// </summary>
        private string TransformSignature(string transform, string prefixList, string signaturePath, string signMethod, Certificate certificate)
        {
            this.LogDebug("TransformSignature, transform=" + transform);
            this.LogDebug("TransformSignature, pref=" + prefixList);
            this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
            this.LogDebug("TransformSignature, signMethod=" + signMethod);
            string signedInfo = WsSecurityUtil.K(this.messageBuffer.ToText(), signaturePath + "/SignedInfo", transform, prefixList);
            this.LogDebug("TransformSignature, tranformedSig=" + signedInfo);
            if (StringUtil.qR(signMethod))
            {
                return signedInfo;
            }

            try
            {
                return WsSecurityUtil.O(signedInfo, certificate, signMethod);
            }
            catch (Exception ex)
            {
                this.FailWith(1233, ex);
                return "";
            }
        }

        /// <summary>
        /// Builds the password digest input as nonce bytes, then the Created text, then the
        /// password, and hashes it with SHA-1, the order used by the UsernameToken profile's
        /// PasswordDigest; any other order gives a different digest.
        /// </summary>
        private static void ComputePasswordDigest(byte[] nonce, string created, string password, ByteBuffer2 digest)
        {
            ByteBuffer2 data = new ByteBuffer2();
            data.D(nonce);
            data.D(StringUtil.nU(created));
            data.D(StringUtil.nU(password));
            digest.O(WsSecurityUtil.g(data.O(), "SHA1"));
        }

        /// <summary>
        /// Returns the key-encryption key length in bytes for the three recognized key-wrap
        /// identifiers (16, 32 or 24) and 0 for anything else.
        /// </summary>
        private static int GetKeyWrapLength(string algorithm)
        {
            if (StringUtil.DP(algorithm, ""))
            {
                return 16;
            }

            if (StringUtil.DP(algorithm, ""))
            {
                return 32;
            }

            if (StringUtil.DP(algorithm, ""))
            {
                return 24;
            }

            return 0;
        }

        /// <summary>
        /// With key wrapping the derived key must match the wrap algorithm's key size; otherwise
        /// its length comes from the content algorithm through WsSecurityUtil.D.
        /// </summary>
        private static int GetDerivedKeyLength(string keyWrapAlgorithm, string algorithm)
        {
            if (IsKeyWrapAlgorithm(keyWrapAlgorithm))
            {
                return GetKeyWrapLength(keyWrapAlgorithm);
            }

            return WsSecurityUtil.D(algorithm);
        }

        /// <summary>
        /// Sets up a ConcatKdfBuilder for the agreed key: checks the derivation method (else 1249),
        /// applies the hash resolved from digestMethod when given, fills the fixed inputs and the
        /// output length, attaches both key stores and returns the derived bytes.
        /// </summary>
        private byte[] DeriveKey(PemKeyStore recipient, PemKeyStore originator, string keyWrapAlgorithm, string algorithm, string derivationMethod, string digestMethod)
        {
            ConcatKdfBuilder kdf = new ConcatKdfBuilder(null, new object());
            if (StringUtil.DP(derivationMethod, ""))
            {
                kdf.O(13);
                if (!StringUtil.qR(digestMethod))
                {
                    AlgorithmNameResolver resolver = new AlgorithmNameResolver();
                    ByteBuffer2 hashName = new ByteBuffer2();
                    resolver.K(digestMethod, hashName);
                    kdf.T(hashName.ToString());
                }
            }
            else
            {
                this.Fail(1249, "Not supported KeyDerivationMethod: " + derivationMethod);
            }

            ByteBuffer2 zero = new ByteBuffer2();
            zero.DQ(1);
            zero.a(0, '\0');
            kdf.Ry(zero.O());
            kdf.RI(zero.O());
            kdf.Rs(zero.O());
            int keyLength = GetDerivedKeyLength(keyWrapAlgorithm, algorithm);
            // The requested length is written as a 32-bit big-endian bit count, e.g. 16 bytes give
            // 128 bits, stored as the bytes 0, 0, 0, 128.
            byte[] keyBits = new byte[4];
            int bits = keyLength * 8;
            keyBits[0] = (byte) (bits >> 24 & 255);
            keyBits[1] = (byte) (bits >> 16 & 255);
            keyBits[2] = (byte) (bits >> 8 & 255);
            keyBits[3] = (byte) (bits & 255);
            kdf.Rq(keyBits);
            kdf.Rv(null);
            kdf.Rw(recipient);
            kdf.Rj(originator);
            kdf.fR();
            return kdf.R();
        }

        /// <summary>
        /// Reports whether the algorithm matches one of the recognized key-wrap identifiers;
        /// DecryptKey, DecryptAgreedKey and ReadEncryptedKey branch on it.
        /// </summary>
        private static bool IsKeyWrapAlgorithm(string algorithm)
        {
            return StringUtil.DP(algorithm, "") || StringUtil.DP(algorithm, "") || StringUtil.DP(algorithm, "");
        }

        /// <summary>
        /// Returns true only with a log writer and when the lower-cased filter contains "all" or
        /// the category name; matching is by substring, e.g. filter IncomingMessage enables both
        /// IncomingMessage and Incoming, while filter Incoming enables only Incoming.
        /// </summary>
        public bool IsLogEnabled(string category)
        {
            if (this.logWriter == null)
            {
                return false;
            }

            string name = category.ToLower(CultureInfo.InvariantCulture);
            string filter = this.logFilter.ToLower(CultureInfo.InvariantCulture);
            return filter.IndexOf("all", StringComparison.Ordinal) != -1 ||
                   filter.IndexOf(name, StringComparison.Ordinal) != -1;
        }

        public void SetLogLevel(int value)
        {
            this.logLevel = value;
        }

        public bool IsSignatureVerified()
        {
            return this.signatureVerified;
        }

        public bool HasDecrypted()
        {
            return this.decrypted;
        }

        public MimePart GetBodyPart()
        {
            return this.bodyPart;
        }

        public void SetKeyName(string value)
        {
            this.keyName = value;
        }

        public void SetEncryptedDataId(string value)
        {
            this.encryptedDataId = value;
        }

        public void SetSecurityActor(string value)
        {
            this.securityActor = value;
        }

        public void SetTimestampTtl(int value)
        {
            this.timestampTtl = value;
        }

        public bool UsePasswordNonceEnabled()
        {
            return this.usePasswordNonce;
        }

        public void SetUsePasswordNonce(bool value)
        {
            this.usePasswordNonce = value;
        }

        /// <summary>
        /// Debug messages need logLevel 2 or more; they go to the .log stream when the log category
        /// is enabled and to the event handler whenever one is set.
        /// </summary>
        private void LogDebug(string message)
        {
            if (this.logLevel < 2)
            {
                return;
            }

            if (this.IsLogEnabled("log"))
            {
                this.logWriter.U(".log", "[DEBUG]" + message + "\r\n");
            }

            this.NotifyLog("DEBUG", message);
        }

        /// <summary>
        /// Info messages need logLevel 1 or more, which is the default.
        /// </summary>
        private void LogInfo(string message)
        {
            if (this.logLevel < 1)
            {
                return;
            }

            if (this.IsLogEnabled("log"))
            {
                this.logWriter.U(".log", "[INFO]" + message + "\r\n");
            }

            this.NotifyLog("INFO", message);
        }

        /// <summary>
        /// Error messages are dropped only when logLevel is negative.
        /// </summary>
        private void LogError(string message)
        {
            if (this.logLevel < 0)
            {
                return;
            }

            if (this.IsLogEnabled("log"))
            {
                this.logWriter.U(".log", "[ERROR]" + message + "\r\n");
            }

            this.NotifyLog("ERROR", message);
        }

        /// <summary>
        /// Reads the stream in 3072-byte chunks, converting each with StringUtil.U, and continues
        /// while Ymn() is positive; a null stream logs an empty error entry.
        /// </summary>
        private void LogErrorStream(BodyStream stream)
        {
            if (this.logLevel < 0)
            {
                return;
            }

            string text = "";
            if (stream != null)
            {
                byte[] buffer = new byte[3072];
                do
                {
                    int read = stream.Bz(buffer);
                    if (read <= 0)
                    {
                        break;
                    }

                    byte[] chunk = new byte[read];
                    Array.Copy(buffer, chunk, read);
                    text += StringUtil.U(chunk);
                } while (stream.Ymn() > 0);
            }

            if (this.IsLogEnabled("log"))
            {
                this.logWriter.U(".log", "[ERROR]\r\n" + text + "\r\n");
            }

            this.NotifyLog("ERROR", text);
        }

        /// <summary>
        /// Logs the message as an error and then always throws PgpException with the code, so
        /// callers never continue past it.
        /// </summary>
        private void Fail(int code, string message)
        {
            this.LogError(message);
            throw new PgpException(code, message);
        }

        /// <summary>
        /// Only the exception's message text is kept; its type and stack are not part of the thrown
        /// PgpException.
        /// </summary>
        private void FailWith(int code, Exception ex)
        {
            this.Fail(code, ex.Message);
        }

        /// <summary>
        /// Unlike Fail this does not throw: the error is logged at info level as Error[code]:
        /// message and passed on to NotifyStatus.
        /// </summary>
        public void RaiseError(int code, string message)
        {
            ByteBuffer2 text = new ByteBuffer2();
            text.O("Error[");
            text.a(code);
            text.j("]: ");
            text.j(message);
            this.LogInfo(text.a());
            this.NotifyStatus(code, message);
        }

        /// <summary>
        /// Returns the KeyIdentifier from KeyInfo, looked up in the 1.1 namespace first, re-encoded
        /// with Base64Encoder; empty when KeyInfo or the identifier is missing, and error 1244 for
        /// an encoding type other than Base64Binary.
        /// </summary>
        private string GetKeyIdentifier(XmlElement keyInfo)
        {
            string result = "";
            if (keyInfo == null)
            {
                return result;
            }

            XmlElement identifier = WsSecurityUtil.y(keyInfo, "KeyIdentifier", Wsse11Namespace);
            if (identifier == null)
            {
                identifier = WsSecurityUtil.y(keyInfo, "KeyIdentifier", WsseNamespace);
            }

            if (identifier == null)
            {
                return result;
            }

            string value = identifier.Og();
            string encodingType = WsSecurityUtil.D(identifier, "EncodingType");
            if (!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
            {
                this.Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
            }

            ByteBuffer2 encoded = new ByteBuffer2();
            byte[] raw = StringUtil.x(value);
            Base64Encoder.U(raw, raw.Length, encoded);
            return encoded.a();
        }

        /// <summary>
        /// Resolves a wsse Reference in KeyInfo to a certificate built from the matching
        /// BinarySecurityToken, or returns null when there is no Reference. The URI must start with
        /// '#', reference and token types must be X509v3 or X509PKIPathv1, must agree, and at least
        /// one must be given; each violation raises 1238.
        /// </summary>
        private Certificate GetReferencedCertificate(XmlElement keyInfo)
        {
            XmlElement reference = WsSecurityUtil.y(keyInfo, "Reference", WsseNamespace);
            if (reference == null)
            {
                return null;
            }

            string uri = WsSecurityUtil.D(reference, "URI");
            string valueType = WsSecurityUtil.D(reference, "ValueType");
            if (!uri.StartsWith("#", StringComparison.Ordinal))
            {
                this.Fail(1238, "The key reference URI is not supported: " + uri);
            }

            if (!StringUtil.qR(valueType) && !X509v3Type.Equals(valueType) && !X509PkiPathType.Equals(valueType))
            {
                this.Fail(1238, "The key reference type is not supported: " + valueType);
            }

            string tokenValue = null;
            string tokenType = "";
            string tokenId = StringUtil.DB(uri, 1);
            for (int i = 0; i < this.tokenIds.Count; i++)
            {
                if (this.tokenIds[i].Equals(tokenId))
                {
                    tokenValue = (string) this.tokenValues[i];
                    tokenType = (string) this.tokenValueTypes[i];
                    break;
                }
            }

            if (StringUtil.qR(tokenValue))
            {
                this.Fail(1238, "Cannot find the binary token for id: " + tokenId);
            }

            if (!StringUtil.qR(tokenType) && !X509v3Type.Equals(tokenType) && !X509PkiPathType.Equals(tokenType))
            {
                this.Fail(1238, "The key reference type is not supported: " + tokenType);
            }

            if (!StringUtil.qR(valueType) && !valueType.Equals(tokenType))
            {
                this.Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
            }

            if (StringUtil.qR(valueType) && StringUtil.qR(tokenType))
            {
                this.Fail(1238, "The key reference type is not specified.");
            }

            byte[] raw = StringUtil.x(tokenValue);
            // The reference's ValueType decides the form: a PKI path is turned into a certificate
            // chain text, otherwise the raw token bytes form a single certificate.
            if (X509PkiPathType.Equals(valueType))
            {
                return new Certificate(7, CertificateChainValidator2.FormatCertificateChain(raw), "", "*");
            }

            return new Certificate(raw);
        }

        /// <summary>
        /// Logs the recipient KeyInfo of the EncryptedKey at index and, with an event handler,
        /// reports issuer, serial, key identifier and algorithm; issuer and serial come from the
        /// referenced token certificate when one exists, otherwise from the X509 data text.
        /// </summary>
        private void ReportRecipientKeyInfo(int index, string algorithm)
        {
            XmlElement encryptedKey = this.document.sx(this.encryptedKeyPaths[index].ToString());
            XmlElement keyInfo = WsSecurityUtil.y(encryptedKey, "KeyInfo", DsigNamespace);
            this.LogDebug("Recipient Key info:");
            this.LogDebug(this.document.y(keyInfo.O(), keyInfo.g()));
            Certificate certificate = this.GetReferencedCertificate(keyInfo);
            if (this.eventHandler != null)
            {
                string issuer = WsSecurityUtil.Q(keyInfo, "X509IssuerName", DsigNamespace);
                string serial = WsSecurityUtil.Q(keyInfo, "X509SerialNumber", DsigNamespace);
                if (certificate != null)
                {
                    issuer = certificate.KS();
                    serial = certificate.hK();
                }

                this.eventHandler.Wr(issuer, serial, this.GetKeyIdentifier(keyInfo), algorithm);
            }
        }

        /// <summary>
        /// Reports the signer the same way, adding the certificate bytes; the reference checks run
        /// with or without a handler, and with a handler and no signing certificate set, the
        /// referenced certificate, possibly null, becomes the signing certificate.
        /// </summary>
        private void ReportSignerKeyInfo(XmlElement keyInfo)
        {
            this.LogDebug("Signer Key info:");
            this.LogDebug(this.document.y(keyInfo.O(), keyInfo.g()));
            Certificate certificate = this.GetReferencedCertificate(keyInfo);
            if (this.eventHandler != null)
            {
                string issuer = WsSecurityUtil.Q(keyInfo, "X509IssuerName", DsigNamespace);
                string serial = WsSecurityUtil.Q(keyInfo, "X509SerialNumber", DsigNamespace);
                byte[] encoded = ConfigurableBase.EmptyBytes;
                if (certificate != null)
                {
                    issuer = certificate.KS();
                    serial = certificate.hK();
                    encoded = certificate.w();
                }

                this.eventHandler.Wk(issuer, serial, this.GetKeyIdentifier(keyInfo), encoded);
                if (this.IsMacOsPlatform() == null)
                {
                    this.SetSigningCertificate(certificate);
                }
            }
        }

        /// <summary>
        /// Without an event handler nothing is written, so accepted[0] stays false.
        /// </summary>
        private void RequestUserValidation(string user, string[] passwords, string passwordType, bool[] accepted)
        {
            if (this.eventHandler != null)
            {
                this.eventHandler.WC(user, passwords, passwordType, accepted);
            }
        }

        /// <summary>
        /// Forwards a log line to the event handler when one is set.
        /// </summary>
        private void NotifyLog(string level, string message)
        {
            if (this.eventHandler != null)
            {
                this.eventHandler.ql(level, message);
            }
        }
    }
}
