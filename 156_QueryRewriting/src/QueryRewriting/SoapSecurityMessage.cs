/*
 * Builds and reads WS-Security SOAP envelopes, optionally packed as multipart/related MIME with
 * attachment parts. Settings arrive through the setters and ResolveSetting, and a SetState method
 * then calls RunState, which either encodes (GetMimeHeader, WriteOutgoingMessage, BuildMessage) or
 * decodes (ReadIncomingMessage, ParseRootSoap, ProcessSecurityBody). When decoding, the whole
 * envelope lives as text in soapBuffer and reader is reloaded after every decryption, so element
 * positions and XPaths must be taken again after each rewrite. When encoding, BuildMessage runs
 * twice: the first pass writes an unsigned envelope whose digests feed a Security header, and the
 * second pass writes the final envelope with the same ids and then fills in each SignatureValue.
 * ResetState clears per-message buffers and several flags but keeps certificates, keys, password
 * and algorithm choices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace QueryRewriting
{
   internal sealed class SoapSecurityMessage : CryptoSettings
   {
      /// <summary>
      /// Namespace URIs serve two purposes: XmlHelper lookups match incoming elements by them, and
      /// BuildMessage, BuildSignature and the key writers emit them as xmlns and Algorithm values,
      /// so the reading and writing sides use the same vocabulary.
      /// </summary>
      private const string DsigNs = "http://www.w3.org/2000/09/xmldsig#";
      private const string XencNs = "http://www.w3.org/2001/04/xmlenc#";
      private const string Xenc11Ns = "http://www.w3.org/2009/xmlenc11#";
      private const string ExcC14nNs = "http://www.w3.org/2001/10/xml-exc-c14n#";
      private const string Dsig11Ns = "http://www.w3.org/2009/xmldsig11#";
      private const string DsigMoreNs = "http://www.w3.org/2021/04/xmldsig-more#";
      private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
      private const string Wsse11Ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
      private const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
      /// <summary>
      /// Token value types. Signing and encryption token format 1 refers to X509v3, format 3 to
      /// X509PKIPathv1 and format 2 to the SubjectKeyIdentifier; format 0 writes issuer and serial
      /// inside X509Data instead of referring to a token.
      /// </summary>
      private const string X509v3Type = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
      private const string X509PkiPathType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
      private const string X509SkiType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";
      /// <summary>
      /// Written as EncodingType on outgoing nonces, binary tokens and KeyIdentifier elements, and
      /// the only EncodingType that GetKeyIdentifier accepts on input.
      /// </summary>
      private const string Base64BinaryType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

      /// <summary>
      /// Certificate that incoming signatures are checked against. ReportSigner fills it from the
      /// message's KeyInfo when it is still null and a groupWriter is attached, and
      /// CheckSignerTrust validates whichever certificate is set here.
      /// </summary>
      private Certificate signerCertificate;
      /// <summary>
      /// First key holder for decryption: DecryptKey and DecryptAgreedKey try it before
      /// signingCertificate. ResolveSigningCertificate also falls back to it for signing when no
      /// recipientCertificate is set and includeCert is false.
      /// </summary>
      private Certificate certificate;
      /// <summary>
      /// Tried first by ResolveSigningCertificate when it picks the outgoing signing certificate;
      /// encryption targets come from recipientCertificates, not from this field.
      /// </summary>
      private Certificate recipientCertificate;
      /// <summary>
      /// Zero while idle. RunState throws 1243 when it is nonzero on entry and resets it to zero in
      /// its finally block, so a failed run does not leave the object marked busy.
      /// </summary>
      private int state;
      /// <summary>
      /// Second key holder for decryption: DecryptKey and DecryptAgreedKey retry with it when the
      /// attempt with certificate throws.
      /// </summary>
      private Certificate signingCertificate;
      /// <summary>
      /// When set, BuildMessage adds a second Signature over the same references, and the second
      /// pass signs Signature[2] with this certificate.
      /// </summary>
      private Certificate secondSigningCertificate;
      /// <summary>
      /// Logging threshold: LogError writes at 0 and above, LogInfo at 1 and above, and LogDebug
      /// and the debug-key path in DecryptData at 2 and above. ResetState puts it back to 1.
      /// </summary>
      private int logLevel = 1;
      /// <summary>
      /// MIME header bytes of the part being read. In ReadIncomingMessage an empty array means the
      /// first line must still be read from the stream, and a first byte of 60 (the character &lt;)
      /// selects the bare-XML branch.
      /// </summary>
      private byte[] headerBytes = CryptoSettings.a;
      /// <summary>
      /// Text of the whole current envelope. Decryption rewrites it by string replacement and
      /// reparses it, BuildMessage refills it from the writer output, and InsertSignatureValue
      /// replaces it with a new buffer object.
      /// </summary>
      private ByteBuffer2 soapBuffer = new ByteBuffer2();
      private string encoding = "UTF-8";
      /// <summary>
      /// Root SOAP part of a multipart message. ReadIncomingMessage sets it from FindPartById and
      /// WriteOutgoingMessage creates it; ResetState releases it through kr.
      /// </summary>
      private MimePart3 rootPart = null;
      /// <summary>
      /// Attachment parts other than the root. FindPartById appends parts here as it reads them
      /// from the stream, BuildMessage signs and encrypts them, and WriteOutgoingMessage writes
      /// them after the root.
      /// </summary>
      private ObjectList2 parts = new ObjectList2();
      /// <summary>
      /// Incoming stream, set by SetEncryptionStream and read only by ReadIncomingMessage.
      /// </summary>
      private CmsContent inputStream = null;
      private MimeReader mimeReader = null;
      /// <summary>
      /// Outgoing stream, set by SetSigningStream and written only by WriteOutgoingMessage.
      /// </summary>
      private CmsContent outputStream = null;
      /// <summary>
      /// Content-Type header of the message. LoadMimeParts turns its bytes into headerBytes,
      /// WriteMimeHeader appends the generated header to it, and the logging stream wrappers
      /// receive its text.
      /// </summary>
      private TextBuilder2 contentType = new TextBuilder2();
      /// <summary>
      /// Content-ID of the root part. On input it comes from the start parameter in LoadMimeParts
      /// and FindPartById matches parts against it; on output WriteMimeHeader generates it and
      /// WriteOutgoingMessage puts it between angle brackets on rootPart.
      /// </summary>
      private TextBuilder2 rootContentId = new TextBuilder2();
      /// <summary>
      /// MIME boundary without the leading dashes; both readers and writers prepend -- to form the
      /// delimiter line. When its length is zero, ReadIncomingMessage reads the stream as a single
      /// part.
      /// </summary>
      private TextBuilder2 boundary = new TextBuilder2();
      /// <summary>
      /// Text of the non-Security header element. ParseRootSoap sets it through SetHeaderText, or
      /// the caller sets it before encoding; BuildMessage signs it when signHeader is on and writes
      /// it into the Header unless an encrypted form replaces it.
      /// </summary>
      private ByteBuffer2 headerBuffer = new ByteBuffer2();
      /// <summary>
      /// Id attribute of that header element, used as the URI of its signature reference.
      /// </summary>
      private TextBuilder2 headerId = new TextBuilder2();
      /// <summary>
      /// Exposed as GetSignatureAlgorithmFlag and SetSignatureAlgorithmFlag. When true and header
      /// text exists, BuildMessage encrypts the header payload with the symmetric key.
      /// </summary>
      private bool encryptHeader = false;
      /// <summary>
      /// When true (the default) and header text exists, the header element gets its own signature
      /// reference.
      /// </summary>
      private bool signHeader = true;
      /// <summary>
      /// When true, ParseRootSoap takes the header payload from an exclusive-c14n transform of the
      /// element rather than from the raw slice of the source text.
      /// </summary>
      private bool transformHeader = false;
      /// <summary>
      /// Inner content of the Body. ParseRootSoap fills it when reading, and SetRootSoapText or
      /// SetRootSoapBytes supplies it when writing.
      /// </summary>
      private ByteBuffer2 bodyBuffer = new ByteBuffer2();
      /// <summary>
      /// When set, the body signature reference targets this id instead of the generated Body id;
      /// with excludeBodyIdForUnsigned on, the Body is then written without its own wsu:Id.
      /// </summary>
      private string bodyChildId = "";
      /// <summary>
      /// When true (the default) and body text exists, BuildMessage encrypts the Body payload for
      /// the recipient.
      /// </summary>
      private bool encryptBody = true;
      /// <summary>
      /// Same as transformHeader, for the Body payload.
      /// </summary>
      private bool transformBody = false;
      /// <summary>
      /// XPath of the Security element chosen by ParseRootSoap. While it has zero length,
      /// ProcessSecurityBody stops after the username check and skips tokens, keys, decryption and
      /// signatures.
      /// </summary>
      private TextBuilder2 securityPath = new TextBuilder2();
      /// <summary>
      /// XPath used to find the UsernameToken; VerifyUsernameToken runs only when its length is
      /// positive.
      /// </summary>
      private TextBuilder2 usernameTokenPath = new TextBuilder2();
      /// <summary>
      /// encryptedKeyIds, encryptedKeyPaths and decryptedKeys are parallel lists built by
      /// ProcessSecurityBody, one entry per EncryptedKey under the Security element. decryptedKeys
      /// holds null until DecryptData decrypts that key, and the cached value is reused afterwards.
      /// </summary>
      private ObjectList2 encryptedKeyIds = new ObjectList2();
      private ObjectList2 encryptedKeyPaths = new ObjectList2();
      private ObjectList2 decryptedKeys = new ObjectList2();
      /// <summary>
      /// debugKeyIds and debugKeys are parallel lists filled from the DebugSymmetricKey setting;
      /// DecryptData consults them only at logLevel 2 or above.
      /// </summary>
      private ObjectList2 debugKeyIds = new ObjectList2();
      private ObjectList2 debugKeys = new ObjectList2();
      /// <summary>
      /// tokenIds, tokenValueTypes and tokenValues are parallel lists of BinarySecurityToken data.
      /// ProcessSecurityBody reads them from the incoming Security element, and AddBinaryToken adds
      /// to them while outgoing headers are built; ResolveTokenCertificate looks tokens up here by
      /// id.
      /// </summary>
      private ObjectList2 tokenIds = new ObjectList2();
      private ObjectList2 tokenValueTypes = new ObjectList2();
      private ObjectList2 tokenValues = new ObjectList2();
      /// <summary>
      /// reader holds the parsed envelope for XPath queries and offsets, and writer produces the
      /// outgoing envelope; both receive owner and context from the constructor.
      /// </summary>
      private DavXmlReader reader = null;
      private TextXmlWriter writer = null;
      /// <summary>
      /// Actor or role value that selects the Security element. ParseRootSoap reads it, and may
      /// also write into it when it meets an actor attribute on a Security child.
      /// </summary>
      private TextBuilder2 securityActor = new TextBuilder2();
      /// <summary>
      /// 1 for SOAP 1.1 and 2 for SOAP 1.2. ParseRootSoap sets it from the namespace bound to the
      /// envelope prefix, and BuildMessage uses it for the envelope namespace and the default
      /// mustUnderstand value.
      /// </summary>
      private int soapVersion = 2;
      /// <summary>
      /// Namespace prefixes written into outgoing XML. ParseRootSoap replaces soapPrefix with the
      /// incoming envelope's prefix, and BuildMessage restores soapenv when StringHelper2.Ha holds
      /// for it.
      /// </summary>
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
      /// Data encryption URI for the outgoing header, body and attachments; SetEncryptionAlgorithm
      /// maps short names and OIDs to these URIs.
      /// </summary>
      private string encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
      /// <summary>
      /// Key transport or key wrap URI written into EncryptedKey. IsKeyWrapAlgorithm applied to it
      /// decides between the key-agreement path and RSA encryption of the symmetric key.
      /// </summary>
      private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
      /// <summary>
      /// GenerateSymmetricKey switches to key agreement unless StringHelper2.Ha holds for this
      /// value; it is also written as the AgreementMethod Algorithm.
      /// </summary>
      private string keyAgreementAlgorithm = "";
      /// <summary>
      /// Key derivation URI for key agreement. DeriveKey and WriteAgreementMethod pick their
      /// ConcatKDF or HKDF handling by comparing against it.
      /// </summary>
      private string keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
      /// <summary>
      /// HKDF parameters for encryption with key agreement. hkdfPrf selects the hash handed to
      /// KeyDeriver, hkdfSalt and hkdfInfo are replaced by 32 random bytes each in
      /// GenerateAgreedKey when the derivation-method test passes, and hkdfKeyLength is the output
      /// length given to DeriveKey; all four are also written into HKDFParams.
      /// </summary>
      private string hkdfPrf = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
      private byte[] hkdfSalt = CryptoSettings.a;
      private byte[] hkdfInfo = CryptoSettings.a;
      private int hkdfKeyLength = 16;
      /// <summary>
      /// Written verbatim as the AlgorithmID, PartyUInfo and PartyVInfo attributes of
      /// ConcatKDFParams.
      /// </summary>
      private string concatAlgorithmId = "";
      private string partyUInfo = "";
      private string partyVInfo = "";
      /// <summary>
      /// Digest URI for key derivation. DeriveKey translates it to a name through
      /// CipherProcessorBase.R, and it is written as the ConcatKDF DigestMethod.
      /// </summary>
      private string keyDerivationDigest = "http://www.w3.org/2001/04/xmlenc#sha256";
      /// <summary>
      /// RSA-OAEP settings for the outgoing EncryptedKey: StreamEncryptor.b turns oaepDigest into a
      /// URI, and all three values go to XmlHelper.N and XmlHelper.S.
      /// </summary>
      private string oaepDigest = "SHA256";
      private string mgfHash = "SHA1";
      private string oaepParams = "";
      private string digestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";
      /// <summary>
      /// SignatureMethod Algorithm for outgoing signatures, and the method InsertSignatureValue
      /// uses when it signs SignedInfo.
      /// </summary>
      private string signatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
      /// <summary>
      /// Digest method passed to XmlHelper.t on both the signing and verifying paths;
      /// SetDigestSignatureMethod replaces it with the name CipherProcessorBase.b derives, when
      /// there is one.
      /// </summary>
      private string signatureDigestMethod = "";
      /// <summary>
      /// Value passed to MimePart3.D and to TransformStream on every part and stream this class
      /// creates.
      /// </summary>
      private TextBuilder2 canonicalRoot = new TextBuilder2();
      /// <summary>
      /// Reported by IsDecrypted and IsVerified. decrypted turns true after any EncryptedData
      /// replacement, and verified turns true after any Signature passes.
      /// </summary>
      private bool decrypted = false;
      private bool verified = false;
      /// <summary>
      /// username and password feed WriteUsernameToken. A username for which StringHelper2.Ha does
      /// not hold is enough to make BuildMessage emit a token, and a password for which Ha holds
      /// then fails with 1241.
      /// </summary>
      private string username = "";
      private string password = "";
      /// <summary>
      /// Selects the Security element holding a UsernameToken when reading, and adds a role
      /// attribute to the token's Security element when writing.
      /// </summary>
      private string role = "";
      /// <summary>
      /// passwordDigestEnabled only forces a UsernameToken to be written. The password form comes
      /// from passwordType: 0 (the default) produces PasswordDigest and any other value produces
      /// PasswordText.
      /// </summary>
      private bool passwordDigestEnabled = false;
      private int passwordType = 0;
      /// <summary>
      /// When true, WriteUsernameToken adds a 16-byte random Nonce and feeds it into the digest.
      /// </summary>
      private bool nonceEnabled = true;
      /// <summary>
      /// Cached outgoing MIME header, built on the first GetMimeHeader call; SetRootContentId
      /// stores a caller-supplied header here instead.
      /// </summary>
      private TextBuilder2 mimeHeader = new TextBuilder2();
      /// <summary>
      /// Extra namespace prefixes placed in front of the default InclusiveNamespaces lists for the
      /// Body reference and SignedInfo, joined to them with a space.
      /// </summary>
      private string signatureNamespaces = "";
      /// <summary>
      /// Token formats 0 to 3 for signing and encryption key references; BuildKeyInfo and
      /// WriteRecipientKeyInfo interpret them.
      /// </summary>
      private int signingTokenFormat = 0;
      private int encryptionTokenFormat = 0;
      /// <summary>
      /// When false, every InclusiveNamespaces PrefixList is left empty, so no
      /// ec:InclusiveNamespaces element is written.
      /// </summary>
      private bool buildInclusiveNamespaces = true;
      /// <summary>
      /// When true, WriteX509Data writes the issuer through cert.jt() instead of cert.js().
      /// </summary>
      private bool normalizeIssuerSubject = false;
      /// <summary>
      /// Security header children other than tokens, keys, encrypted data and signatures.
      /// ProcessSecurityBody collects them from incoming messages; BuildMessage copies them into
      /// the outgoing Security element and signs each one, adding a wsu:Id where one is missing.
      /// </summary>
      private ObjectList2 extraHeaderElements = new ObjectList2();
      /// <summary>
      /// Passed to rootPart.MX when outgoing messages are built.
      /// </summary>
      private int partEncoding = 4;
      /// <summary>
      /// Paths of CA certificates; CheckSignerTrust loads each one and builds the intermediates
      /// list from them.
      /// </summary>
      private ObjectList2 signerCaCerts = new ObjectList2();
      /// <summary>
      /// Forces chain validation in CheckSignerTrust even when no CA paths are configured.
      /// </summary>
      private bool checkTrust = false;
      /// <summary>
      /// A positive value adds a Timestamp to the outgoing Security header, built by XmlHelper.E
      /// from this value.
      /// </summary>
      private int securityTtl = 0;
      /// <summary>
      /// When true and a timestamp exists, the timestamp gets its own signature reference.
      /// </summary>
      private bool signTtl = false;
      /// <summary>
      /// XPath that must exist after decryption. ProcessSecurityBody decrypts around it and throws
      /// 1201 when it still cannot be found.
      /// </summary>
      private string requiredElement = "";
      /// <summary>
      /// When true, the Body is written without a wsu:Id if bodyChildId is set or no signing
      /// certificate resolves.
      /// </summary>
      private bool excludeBodyIdForUnsigned = false;
      /// <summary>
      /// Together with an empty parts list, makes IsMultipart false, so the envelope is sent as
      /// bare SOAP without MIME framing.
      /// </summary>
      private bool enableSendingSoap = false;
      /// <summary>
      /// When true, ReadIncomingMessage removes two leading bytes at a time from the first line
      /// while it passes the Z test with CryptoSettings.evr.
      /// </summary>
      private bool skipHeadingEmptyLines = false;
      /// <summary>
      /// When true, SecurityTokenReference elements carry a wsse11:TokenType attribute.
      /// </summary>
      private bool includeTokenType = false;
      /// <summary>
      /// Passed inverted to MimePart3.I when attachment digests are computed, on both the signing
      /// and verifying paths.
      /// </summary>
      private bool canonicalizeAttachments = true;
      /// <summary>
      /// Whether signing KeyInfo in format 0 embeds X509SKI and X509Certificate after the issuer
      /// and serial.
      /// </summary>
      private bool includeCertificate = false;
      /// <summary>
      /// Parallel lists of reference ids and digest values already accepted across the Signature
      /// elements of one message; ProcessSecurityBody clears them before it checks signatures.
      /// </summary>
      private List<string> verifiedRefIds = new List<string>();
      private List<string> verifiedDigests = new List<string>();
      /// <summary>
      /// Checked only by ResolveSigningCertificate: when false and no recipientCertificate is set,
      /// certificate becomes the signing certificate.
      /// </summary>
      private bool includeCert = true;
      /// <summary>
      /// Encryption targets; BuildMessage uses only the first entry.
      /// </summary>
      private ObjectList2 recipientCertificates = new ObjectList2();
      /// <summary>
      /// Base64 key store used as the encryption target instead of a certificate. When set it takes
      /// priority over recipientCertificates.
      /// </summary>
      private string recipientKey = "";
      /// <summary>
      /// Base64 key store that DecryptAgreedKey uses, when set, as the private key for the x25519
      /// and x448 agreements in place of the certificate.
      /// </summary>
      private string privateKey = "";
      /// <summary>
      /// Destination for message dumps and log lines; IsLogEnabled returns false for every category
      /// while it is null.
      /// </summary>
      private MessageLogger logger = null;
      /// <summary>
      /// Case-insensitive filter of log categories, matched by IsLogEnabled.
      /// </summary>
      private string logFilter = "all";
      /// <summary>
      /// Receives signer, recipient, username-token and log events; set only when the constructor's
      /// owner implements IGroupWriter.
      /// </summary>
      private IGroupWriter groupWriter = null;
      /// <summary>
      /// Overrides the mustUnderstand value written on outgoing Security elements; null keeps the
      /// default for the SOAP version.
      /// </summary>
      private string mustUnderstand = null;

      #region Constructor

      /// <summary>
      /// Keeps owner as groupWriter when it implements IGroupWriter, so the Report methods forward
      /// events to it. The writer is set to an empty newline and indent string, so outgoing
      /// elements are written back to back with no added whitespace.
      /// </summary>
      public SoapSecurityMessage(object owner, object context) : base(context)
      {
         if (owner is IGroupWriter)
         {
            groupWriter = (IGroupWriter)owner;
         }
         reader = new DavXmlReader(owner, context);
         writer = new TextXmlWriter(owner, context);
         writer.SetNewLine("");
         writer.SetIndentString("");
      }

      #endregion

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      ~SoapSecurityMessage()
      {
         Dispose(false);
      }

      /// <summary>
      /// Returns at once when the inherited ewb flag is true. Otherwise, on an explicit Dispose
      /// only, it clears message state through ResetState and wraps any failure in PgpException;
      /// the finalizer path does no more than the flag check.
      /// </summary>
      protected void Dispose(bool disposing)
      {
         if (ewb)
         {
            return;
         }
         if (disposing)
         {
            try
            {
               ResetState();
            }
            catch (Exception ex)
            {
               throw new PgpException(ex);
            }
         }
      }

      #region 类的方法

      public bool IsIncludeCertificate()
      {
         return includeCertificate;
      }

      public void SetIncludeCertificate(bool value)
      {
         includeCertificate = value;
      }

      public void SetRecipientKey(string value)
      {
         recipientKey = value;
      }

      public string GetRecipientKey()
      {
         return recipientKey;
      }

      public void SetKey(string value)
      {
         privateKey = value;
      }

      public string GetKey()
      {
         return privateKey;
      }

      public void SetIncludeTokenType(bool value)
      {
         includeTokenType = value;
      }

      public void SetCanonicalizeAttachments(bool value)
      {
         canonicalizeAttachments = value;
      }

      public void SetEnableSendingSoap(bool value)
      {
         enableSendingSoap = value;
      }

      public void SetRequiredElement(string value)
      {
         requiredElement = value;
      }

      public void SetCheckTrust(bool value)
      {
         checkTrust = value;
      }

      /// <summary>
      /// Replaces the contents of the existing list rather than keeping the caller's list object,
      /// unlike SetRecipientCertificates, which stores the reference it is given.
      /// </summary>
      public void SetSignerCaCerts(ObjectList2 value)
      {
         signerCaCerts.Clear();
         signerCaCerts.AddRange(value);
      }

      public int GetPartEncoding()
      {
         return partEncoding;
      }

      public void SetPartEncoding(int value)
      {
         partEncoding = value;
      }

      public int GetHeaderElementCount()
      {
         return extraHeaderElements.Count;
      }

      public void RemoveHeaderElement(int index)
      {
         extraHeaderElements.N(index);
      }

      /// <summary>
      /// Returns an empty string for an index outside the list instead of throwing.
      /// </summary>
      public string GetHeaderElement(int index)
      {
         if (index < 0 || index >= extraHeaderElements.Count)
         {
            return "";
         }
         return (string)extraHeaderElements[index];
      }

      /// <summary>
      /// Ignores an index outside the list.
      /// </summary>
      public void SetHeaderElement(int index, string value)
      {
         if (index >= 0 && index < extraHeaderElements.Count)
         {
            extraHeaderElements.I(value, index);
         }
      }

      public bool IsNormalizeIssuerSubject()
      {
         return normalizeIssuerSubject;
      }

      public void SetNormalizeIssuerSubject(bool value)
      {
         normalizeIssuerSubject = value;
      }

      public void SetBuildInclusiveNamespaces(bool value)
      {
         buildInclusiveNamespaces = value;
      }

      public int GetSigningTokenFormat()
      {
         return signingTokenFormat;
      }

      public void SetSigningTokenFormat(int value)
      {
         signingTokenFormat = value;
      }

      public int GetEncryptionTokenFormat()
      {
         return encryptionTokenFormat;
      }

      public void SetEncryptionTokenFormat(int value)
      {
         encryptionTokenFormat = value;
      }

      public Certificate GetCertificate()
      {
         return certificate;
      }

      public void SetCertificate(Certificate value)
      {
         certificate = value;
      }

      public Certificate GetSignerCertificate()
      {
         return signerCertificate;
      }

      public void SetSignerCertificate(Certificate value)
      {
         signerCertificate = value;
      }

      public ObjectList2 GetRecipientCertificates()
      {
         return recipientCertificates;
      }

      public void SetRecipientCertificates(ObjectList2 value)
      {
         recipientCertificates = value;
      }

      public string GetEncryptionAlgorithm()
      {
         return encryptionAlgorithm;
      }

      public void SetEncryptionAlgorithm(string value)
      {
         if (value.StartsWith("http://", StringComparison.Ordinal))
         {
            encryptionAlgorithm = value;
            return;
         }
         string name = value.ToUpper(CultureInfo.InvariantCulture);
         name = StringHelper2.H(name);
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
            // Any name that matches none of the tests falls back to triple DES rather than
            // failing.
            name = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
         }
         encryptionAlgorithm = name;
      }

      public void SetOaepDigest(string value)
      {
         oaepDigest = value;
      }

      public void SetOaepParams(string value)
      {
         oaepParams = value;
      }

      public void SetMgfHash(string value)
      {
         mgfHash = value;
      }

      public ObjectList2 GetAttachments()
      {
         return parts;
      }

      public int GetReservedInt()
      {
         throw new PgpException(702, "Not implemented.");
      }

      public void SetReservedInt(int value)
      {
         throw new PgpException(702, "Not implemented.");
      }

      public string GetReservedText1()
      {
         return "";
      }

      public void SetReservedText1(string value)
      {
      }

      public string GetReservedText2()
      {
         return "";
      }

      public void SetReservedText2(string value)
      {
      }

      /// <summary>
      /// Builds the header on the first call only. Encode calls this before WriteOutgoingMessage,
      /// so rootContentId and boundary already exist when the root part and the delimiter are
      /// written.
      /// </summary>
      public string GetMimeHeader()
      {
         if (mimeHeader.S() == 0)
         {
            WriteMimeHeader(mimeHeader);
         }
         return mimeHeader.ToString();
      }

      /// <summary>
      /// Treats value as a full Content-Type header. It is stored as the MIME header and parsed by
      /// LoadMimeParts to obtain the boundary and the root content id.
      /// </summary>
      public void SetRootContentId(string value)
      {
         mimeHeader.V(value);
         LoadMimeParts(value);
      }

      public bool IsIncludeCert()
      {
         return includeCert;
      }

      public void SetIncludeCert(bool value)
      {
         includeCert = value;
      }

      public string GetKeyEncryptionAlgorithm()
      {
         return keyEncryptionAlgorithm;
      }

      /// <summary>
      /// Fail always throws, so the field is assigned only when the normalized value passes the
      /// validity test.
      /// </summary>
      public void SetKeyEncryptionAlgorithm(string value)
      {
         value = NormalizeKeyEncryptionUri(value);
         bool valid = StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "");
         if (!valid)
         {
            Fail(1235, "Invalid KeyEncryptionAlgorithm: " + value);
         }
         keyEncryptionAlgorithm = value;
      }

      /// <summary>
      /// Turns a short name into its URI and returns value unchanged when no test matches.
      /// </summary>
      public static string NormalizeKeyEncryptionUri(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2009/xmlenc11#rsa-oaep";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#kw-aes128";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#kw-aes256";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#kw-aes192";
         }
         return value;
      }

      /// <summary>
      /// Works in the opposite direction to NormalizeKeyEncryptionUri, giving a short name for a
      /// URI, and returns value unchanged when nothing matches.
      /// </summary>
      public static string KeyEncryptionShortName(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "RSA-v1.5";
         }
         if (StringHelper2.GM("", value))
         {
            return "RSA-OAEP";
         }
         if (StringHelper2.GM("", value))
         {
            return "RSA-OAEP-XMLENC11";
         }
         if (StringHelper2.GM("", value))
         {
            return "KW-AES128";
         }
         if (StringHelper2.GM("", value))
         {
            return "KW-AES256";
         }
         if (StringHelper2.GM("", value))
         {
            return "KW-AES192";
         }
         return value;
      }

      public string GetKeyAgreementAlgorithm()
      {
         return keyAgreementAlgorithm;
      }

      /// <summary>
      /// Normalizes first and throws 1248 through Fail unless the value passes the test, so the
      /// field is assigned only on success.
      /// </summary>
      public void SetKeyAgreementAlgorithm(string value)
      {
         value = NormalizeKeyAgreementUri(value);
         bool valid = StringHelper2.Ha(value) || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "");
         if (!valid)
         {
            Fail(1248, "Invalid KeyAgreementAlgorithm: " + value);
         }
         keyAgreementAlgorithm = value;
      }

      /// <summary>
      /// Maps a short name to its agreement URI and returns value unchanged when no test matches.
      /// </summary>
      public static string NormalizeKeyAgreementUri(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2009/xmlenc11#ECDH-ES";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2021/04/xmldsig-more#x25519";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2021/04/xmldsig-more#x448";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2001/04/xmlenc#dh";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2009/xmlenc11#dh-es";
         }
         return value;
      }

      /// <summary>
      /// GenerateAgreedKey passes this result to EcKey.H when the recipient is given as a raw key
      /// rather than a certificate.
      /// </summary>
      public static string KeyAgreementShortName(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "ECDH-ES";
         }
         if (StringHelper2.GM("", value))
         {
            return "X25519";
         }
         if (StringHelper2.GM("", value))
         {
            return "X448";
         }
         if (StringHelper2.GM("", value))
         {
            return "DH-ES";
         }
         if (StringHelper2.GM("", value))
         {
            return "DH";
         }
         return value;
      }

      public string GetKeyDerivationMethod()
      {
         return keyDerivationMethod;
      }

      /// <summary>
      /// Same normalize-then-validate order as the other key settings; the error code here is 1235.
      /// </summary>
      public void SetKeyDerivationMethod(string value)
      {
         value = NormalizeKeyDerivationUri(value);
         bool valid = StringHelper2.Ha(value) || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "");
         if (!valid)
         {
            Fail(1235, "Invalid KeyDerivationMethod: " + value);
         }
         keyDerivationMethod = value;
      }

      /// <summary>
      /// Maps a short name to its derivation URI and returns value unchanged when no test matches.
      /// </summary>
      public static string NormalizeKeyDerivationUri(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2009/xmlenc11#ConcatKDF";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2021/04/xmldsig-more#hkdf";
         }
         if (StringHelper2.GM("", value))
         {
            return "http://www.w3.org/2009/xmlenc11#pbkdf2";
         }
         return value;
      }

      public static string KeyDerivationShortName(string value)
      {
         if (StringHelper2.GM("", value))
         {
            return "ConcatKDF";
         }
         if (StringHelper2.GM("", value))
         {
            return "HKDF";
         }
         if (StringHelper2.GM("", value))
         {
            return "pbkdf2";
         }
         return value;
      }

      public string GetKeyDerivationAlgorithm()
      {
         return keyDerivationDigest;
      }

      public void SetKeyDerivationAlgorithm(string value)
      {
         TextBuilder2 uri = new TextBuilder2();
         if (!value.StartsWith("http://", StringComparison.Ordinal))
         {
            CipherProcessorBase processor = new CipherProcessorBase(null, new object());
            processor.b(value, uri);
            value = uri.b();
         }
         bool valid = StringHelper2.Ha(value) || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "") || StringHelper2.GM(value, "");
         if (!valid)
         {
            Fail(1235, "Invalid KeyDerivationMethod: " + value);
         }
         keyDerivationDigest = value;
      }

      public int GetSecurityTtl()
      {
         return securityTtl;
      }

      public void SetSecurityTtl(int value)
      {
         securityTtl = value;
      }

      public void SetSignTtlEnabled(bool value)
      {
         signTtl = value;
      }

      public Certificate GetSigningCertificate()
      {
         return signingCertificate;
      }

      public void SetSigningCertificate(Certificate value)
      {
         signingCertificate = value;
      }

      public void SetSecondSigningCertificate(Certificate value)
      {
         secondSigningCertificate = value;
      }

      /// <summary>
      /// Runs state 5, which RunState sends down the decoding path: ReadIncomingMessage, then
      /// ProcessSecurityBody.
      /// </summary>
      public void SetStateEncrypt()
      {
         RunState(5);
      }

      /// <summary>
      /// Runs state 7, which also takes the decoding path.
      /// </summary>
      public void SetStateRoot()
      {
         RunState(7);
      }

      /// <summary>
      /// Runs state 2, which RunState sends down the encoding path through GetMimeHeader and
      /// WriteOutgoingMessage.
      /// </summary>
      public void SetStateDecrypt()
      {
         RunState(2);
      }

      /// <summary>
      /// Runs state 1, which RunState handles by calling ResetState.
      /// </summary>
      public void SetStateSign()
      {
         RunState(1);
      }

      /// <summary>
      /// The stream stored here is what ReadIncomingMessage reads, possibly wrapped for logging.
      /// </summary>
      public void SetEncryptionStream(CmsContent value)
      {
         inputStream = value;
      }

      /// <summary>
      /// The stream stored here is what WriteOutgoingMessage writes to, possibly wrapped for
      /// logging.
      /// </summary>
      public void SetSigningStream(CmsContent value)
      {
         outputStream = value;
      }

      /// <summary>
      /// Runs state 3, an encoding state.
      /// </summary>
      public void SetStateVerify()
      {
         RunState(3);
      }

      /// <summary>
      /// Runs state 4, an encoding state.
      /// </summary>
      public void SetStateSignEncrypt()
      {
         RunState(4);
      }

      /// <summary>
      /// Runs state 6, a decoding state.
      /// </summary>
      public void SetStateDecryptVerify()
      {
         RunState(6);
      }

      #endregion

      /// <summary>
      /// For each recognised name, setting.k() chooses between the two directions: when it is false
      /// the current value is returned as text, otherwise the new value is stored and the method
      /// returns an empty string at the end. Unrecognised names go to the base class.
      /// </summary>
      protected internal override string ResolveSetting(ConfigReader setting)
      {
         if (setting.U("SOAPPrefix"))
         {
            if (!setting.k())
            {
               return GetSoapPrefix() ?? "";
            }
            SetSoapPrefix(setting.m());
         }
         else if (setting.U("SignerCACert"))
         {
            if (!setting.k())
            {
               return "";
            }
            // A value starting with + adds StringHelper2.Gb(value, 1) to the list, so repeated
            // settings accumulate; any other value replaces the whole list with that single entry.
            string value = setting.J();
            if (value.StartsWith("+", StringComparison.Ordinal))
            {
               signerCaCerts.Add(StringHelper2.Gb(value, 1));
            }
            else
            {
               signerCaCerts.Clear();
               signerCaCerts.Add(value);
            }
         }
         else if (setting.U("DebugSymmetricKey"))
         {
            if (!setting.k())
            {
               return "";
            }
            string value = setting.J();
            // separator is the index of the first | character; the text before it becomes the key
            // id and the text after it the key, appended together so the two debug lists stay
            // parallel.
            int separator = value.IndexOf("|", StringComparison.Ordinal);
            string keyId = StringHelper2.Cg(value, 0, separator);
            string key = StringHelper2.Gb(value, separator + 1);
            debugKeyIds.Add(keyId);
            debugKeys.Add(key);
         }
         else if (setting.U("TransformSoapHeaderPayload"))
         {
            if (!setting.k())
            {
               return transformHeader.ToString();
            }
            transformHeader = setting.X();
         }
         else if (setting.U("TransformSoapBodyPayload"))
         {
            if (!setting.k())
            {
               return transformBody.ToString();
            }
            transformBody = setting.X();
         }
         else if (setting.U("SignSoapHeaderPayload"))
         {
            if (!setting.k())
            {
               return signHeader.ToString();
            }
            signHeader = setting.X();
         }
         else if (setting.U("EncryptSoapBodyPayload"))
         {
            if (!setting.k())
            {
               return encryptBody.ToString();
            }
            encryptBody = setting.X();
         }
         else if (setting.U("NormalizeIssuerSubject"))
         {
            if (!setting.k())
            {
               return IsNormalizeIssuerSubject().ToString();
            }
            SetNormalizeIssuerSubject(setting.X());
         }
         else if (setting.U("RootSoapContent"))
         {
            // RootSoapContent and rootSoapEncoding can only be read; a request to store a value is
            // accepted silently and returns an empty string.
            if (!setting.k())
            {
               return GetRootSoapText() ?? "";
            }
         }
         else if (setting.U("rootSoapEncoding"))
         {
            if (!setting.k())
            {
               return encoding ?? "";
            }
         }
         else if (setting.U("requiredElement"))
         {
            if (!setting.k())
            {
               return requiredElement ?? "";
            }
            requiredElement = setting.m();
         }
         else if (setting.U("SigningSecurityTokenFormat"))
         {
            if (!setting.k())
            {
               return GetSigningTokenFormat().ToString();
            }
            SetSigningTokenFormat(setting.l());
         }
         else if (setting.U("EncryptionSecurityTokenFormat"))
         {
            if (!setting.k())
            {
               return GetEncryptionTokenFormat().ToString();
            }
            SetEncryptionTokenFormat(setting.l());
         }
         else if (setting.U("SoapVer"))
         {
            if (!setting.k())
            {
               return GetSoapVersion().ToString();
            }
            SetSoapVersion(setting.l());
         }
         else if (setting.U("UsePasswordNonce"))
         {
            if (!setting.k())
            {
               return IsNonceEnabled().ToString();
            }
            SetNonceEnabled(setting.X());
         }
         else if (setting.U("SigningSoapBodyPayloadChildId"))
         {
            if (!setting.k())
            {
               return bodyChildId ?? "";
            }
            bodyChildId = setting.m();
         }
         else if (setting.U("signTTL"))
         {
            if (!setting.k())
            {
               return signTtl.ToString();
            }
            signTtl = setting.X();
         }
         else if (setting.U("buildInclusiveNamespaces"))
         {
            if (!setting.k())
            {
               return buildInclusiveNamespaces.ToString();
            }
            buildInclusiveNamespaces = setting.X();
         }
         else if (setting.U("ExcludeBodyIdForUnsignedMsg"))
         {
            if (!setting.k())
            {
               return excludeBodyIdForUnsigned.ToString();
            }
            excludeBodyIdForUnsigned = setting.X();
         }
         else if (setting.U("EnableSendingSoap"))
         {
            if (!setting.k())
            {
               return enableSendingSoap.ToString();
            }
            enableSendingSoap = setting.X();
         }
         else if (setting.U("SkipHeadingEmptyLines"))
         {
            if (!setting.k())
            {
               return skipHeadingEmptyLines.ToString();
            }
            skipHeadingEmptyLines = setting.X();
         }
         else if (setting.U("RecipientKey"))
         {
            if (!setting.k())
            {
               return GetRecipientKey();
            }
            SetRecipientKey(setting.m());
         }
         else if (setting.U("IncludeX509Certificate"))
         {
            if (!setting.k())
            {
               return IsIncludeCertificate().ToString();
            }
            SetIncludeCertificate(setting.X());
         }
         else if (setting.U("Key"))
         {
            if (!setting.k())
            {
               return GetKey();
            }
            SetKey(setting.m());
         }
         else if (setting.U("SoapMustUnderstand"))
         {
            // Unlike the other branches, reading this one can return null when no value has been
            // stored.
            if (!setting.k())
            {
               return mustUnderstand;
            }
            mustUnderstand = setting.m();
         }
         else
         {
            // Names not matched above are left to the base class, which also supplies the return
            // value.
            return base.ResolveSetting(setting);
         }
         return "";
      }

      /// <summary>
      /// IOException from writing is turned into error 1224 so that RunState sees a PgpException.
      /// </summary>
      private void Encode()
      {
         GetMimeHeader();
         try
         {
            WriteOutgoingMessage();
         }
         catch (IOException ex)
         {
            Fail(1224, ex);
         }
      }

      /// <summary>
      /// The order matters: ProcessSecurityBody relies on the paths ParseRootSoap computes at the
      /// end of ReadIncomingMessage.
      /// </summary>
      private void Decode()
      {
         ReadIncomingMessage();
         ProcessSecurityBody();
      }

      private void OnBegin()
      {
      }

      private void OnEnd()
      {
      }

      private void OnBeforeDecode()
      {
      }

      private void OnBeforeEncode()
      {
      }

      /// <summary>
      /// Runs one operation at a time. Only PgpException is caught and reported through OnError
      /// before being rethrown; other exceptions propagate as they are, but the finally block still
      /// resets state.
      /// </summary>
      private void RunState(int newState)
      {
         if (state != 0)
         {
            throw new PgpException(1243, "Component is busy.");
         }
         PgpException error = null;
         try
         {
            state = newState;
            // States 0 and 1 are plain resets, so the begin and end hooks run only for real encode
            // or decode work.
            if (state != 0 && state != 1)
            {
               OnBegin();
            }
            switch (state)
            {
               // State 1 and state 0 both just reset; ResetState itself also sets state to 0, and
               // the finally block repeats that.
               case 0:
               case 1:
                  ResetState();
                  break;
               // States 2, 3 and 4 all take the same encoding path; the state number does not
               // change what Encode does.
               case 2:
               case 3:
               case 4:
                  LogInfo("Starting SOAP encoding");
                  OnBeforeEncode();
                  Encode();
                  LogInfo("Finished SOAP encoding");
                  break;
               // States 5, 6 and 7 all take the same decoding path.
               case 5:
               case 6:
               case 7:
                  LogInfo("Starting SOAP decoding");
                  OnBeforeDecode();
                  Decode();
                  LogInfo("Finished SOAP decoding");
                  break;
            }
         }
         catch (PgpException ex)
         {
            // The error is held until after the finally block so OnError and OnEnd run before it
            // is rethrown.
            error = ex;
         }
         finally
         {
            if (error != null)
            {
               // OnError logs the code and text at info level and forwards them to the inherited s
               // method.
               OnError(error.D(), error.I());
            }
            if (state != 0 && state != 1)
            {
               OnEnd();
            }
            // Cleared in every case, so the busy check does not block the next call after a
            // failure.
            state = 0;
         }
         if (error != null)
         {
            throw error;
         }
      }

      public ObjectList2 GetParts()
      {
         return parts;
      }

      public string GetBoundary()
      {
         return boundary.b();
      }

      public void SetLogFilter(string value)
      {
         logFilter = value;
      }

      /// <summary>
      /// Releases each attachment and the root part through kr before dropping them, then restores
      /// per-message buffers, lists and flags to their defaults. Certificates, keys, the password,
      /// algorithm URIs, soapVersion, extraHeaderElements and the verified-reference lists are left
      /// as they were.
      /// </summary>
      public void ResetState()
      {
         state = 0;
         for (int index = 0; index < parts.Count; index++)
         {
            ((MimePart3)parts[index]).kr();
         }
         parts.Clear();
         if (rootPart != null)
         {
            rootPart.kr();
            rootPart = null;
         }
         // An empty headerBytes makes the next ReadIncomingMessage read its first line from the
         // stream again.
         headerBytes = CryptoSettings.a;
         soapBuffer.l();
         encoding = "UTF-8";
         inputStream = null;
         mimeReader = null;
         outputStream = null;
         contentType.c();
         rootContentId.c();
         boundary.c();
         headerBuffer.l();
         headerId.c();
         encryptHeader = false;
         signHeader = true;
         bodyBuffer.l();
         encryptBody = true;
         securityPath.c();
         usernameTokenPath.c();
         encryptedKeyIds.Clear();
         encryptedKeyPaths.Clear();
         decryptedKeys.Clear();
         tokenIds.Clear();
         tokenValueTypes.Clear();
         tokenValues.Clear();
         logLevel = 1;
         logFilter = "all";
         decrypted = false;
         verified = false;
         username = "";
         role = "";
         signatureNamespaces = "";
         passwordDigestEnabled = false;
         nonceEnabled = true;
         wssePrefix = "wsse";
         wsuPrefix = "wsu";
         mimeHeader.c();
         signingTokenFormat = 0;
         encryptionTokenFormat = 0;
         // Only soapPrefix, wssePrefix and wsuPrefix return to their defaults; the other prefixes
         // keep any changed value.
         SetSoapPrefix("soapenv");
         buildInclusiveNamespaces = true;
         debugKeyIds.Clear();
         debugKeys.Clear();
         transformHeader = false;
         transformBody = false;
         excludeBodyIdForUnsigned = false;
         securityTtl = 0;
         signTtl = false;
         // The reader is reset as well so a later decode does not query the previous document.
         if (reader != null)
         {
            reader.dnv();
         }
      }

      public string GetRootSoapText()
      {
         return soapBuffer.X();
      }

      public ObjectList2 GetMessageParts()
      {
         return parts;
      }

      public void SetMessageLogger(MessageLogger value)
      {
         logger = value;
      }

      private bool ParsePartHeaders(MimePart3 part)
      {
         return XmlHelper.ut(part, headerBytes, evz);
      }

      /// <summary>
      /// Parses a Content-Type header by loading it as the header block of a temporary MimePart3.
      /// The start parameter, passed through HeaderParser.p, becomes rootContentId, and the
      /// boundary parameter becomes boundary; other parameters are ignored.
      /// </summary>
      public void LoadMimeParts(string header)
      {
         contentType.V(header);
         // headerBytes also feeds ParsePartHeaders on the next line, which reads the header
         // through it.
         headerBytes = contentType.Y();
         MimePart3 part = null;
         try
         {
            try
            {
               part = new MimePart3();
               // An IOException while preparing the part becomes error 1224, and the finally block
               // still releases the part.
               part.D(canonicalRoot.b());
            }
            catch (IOException ex)
            {
               Fail(1224, ex);
            }
            ParsePartHeaders(part);
            TextBuilder2 fields = new TextBuilder2();
            part.Ml(fields);
            // Each parameter of the header becomes a SoapNode checked by name below.
            ObjectList2 nodes = SoapNode.t(fields.b());
            for (int index = 0; index < nodes.Count; index++)
            {
               SoapNode node = (SoapNode)nodes[index];
               if (node.D("start"))
               {
                  rootContentId.V(HeaderParser.p(node.I()));
                  // When the value passes the yJ and yc tests on < and >, one character is removed
                  // from each end, so FindPartById compares against the id without the surrounding
                  // markers.
                  if (rootContentId.yJ("<") && rootContentId.yc(">"))
                  {
                     rootContentId.Z(1);
                     rootContentId.RJ(rootContentId.S() - 1);
                  }
               }
               else if (node.D("boundary"))
               {
                  boundary.V(node.I());
               }
            }
         }
         finally
         {
            // The temporary part is released on every path, including a Fail inside the try.
            if (part != null)
            {
               part.kr();
            }
         }
      }

      /// <summary>
      /// Reads the incoming message into soapBuffer and parses it. Three shapes are handled: a
      /// first line starting with &lt;, a single part when no boundary is known, and multipart,
      /// where the root part is located by its content id.
      /// </summary>
      public void ReadIncomingMessage()
      {
         CmsContent input = inputStream;
         // When the Incoming category is logged, the input is wrapped so the raw bytes are also
         // written to the logger with the .in suffix.
         if (IsLogEnabled("Incoming"))
         {
            input = new EncryptingStream(input, logger, ".in", contentType.b());
         }
         mimeReader = new MimeReader(input, CryptoSettings.d);
         MimeReader partReader = mimeReader;
         // With no header known from SetRootContentId or LoadMimeParts, the first line of the
         // stream is read as the header block.
         if (headerBytes.Length == 0)
         {
            ByteBuffer2 line = new ByteBuffer2();
            line.Y(partReader.m());
            if (skipHeadingEmptyLines)
            {
               while (line.Z(CryptoSettings.evr))
               {
                  line.N(0, 2);
               }
            }
            line.q(CryptoSettings.evr);
            headerBytes = line.b();
         }
         // soapBuffer is told the text encoding before bytes are added, so later text conversions
         // of it use the same encoding.
         soapBuffer.W(encoding);
         // A header block starting with byte 60 (the character <) means the stream carries XML
         // with no MIME headers, so those bytes are taken as the SOAP text.
         if (headerBytes[0] == 60)
         {
            soapBuffer.Y(headerBytes);
         }
         else if (boundary.S() == 0)
         {
            partReader.l(false);
            partReader.N(CryptoSettings.a);
            // No boundary: the rest of the stream is copied into soapBuffer in 1024-byte reads
            // until a read returns zero or less.
            byte[] buffer = new byte[1024];
            while (true)
            {
               try
               {
                  int count = partReader.dPM(buffer);
                  if (count <= 0)
                  {
                     break;
                  }
                  soapBuffer.Y(buffer, 0, count);
               }
               catch (IOException ex)
               {
                  // Fail throws, so an IOException ends the loop with error 1224 instead of
                  // retrying.
                  Fail(1224, ex);
               }
            }
            LogInfo("Read Only one part:");
            LogInfo(soapBuffer.X());
         }
         else
         {
            // Multipart: the reader stops at the -- plus boundary delimiter, and FindPartById
            // reads parts in order until the root content id is found, storing any parts that come
            // before it.
            partReader.l(true);
            partReader.N(StringHelper2.aG("--" + boundary.b()));
            partReader.O(evz);
            rootPart = FindPartById(rootContentId.b());
            if (rootPart == null)
            {
               Fail(1225, "Cannot find body part.");
            }
            // The root's content may already have been read inside FindPartById; it is read here
            // only when rootPart.E() is false.
            if (!rootPart.E())
            {
               try
               {
                  ReadPartContent(rootPart, mimeReader, boundary);
               }
               catch (IOException ex)
               {
                  Fail(1224, ex);
               }
            }
            try
            {
               // Copies the root part's content into soapBuffer, which becomes the text that is
               // parsed.
               rootPart.IM(soapBuffer);
            }
            catch (IOException ex)
            {
               Fail(1224, ex);
            }
         }
         // Parsing happens before the IncomingMessage dump, so the dump shows the text exactly as
         // received, before any decryption.
         ParseRootSoap();
         if (IsLogEnabled("IncomingMessage"))
         {
            logger.R(".ieb", soapBuffer.b());
         }
      }

      /// <summary>
      /// Loads soapBuffer into reader, detects the SOAP version from the envelope prefix's
      /// namespace, picks the Security element and UsernameToken paths, and copies the header and
      /// body payloads into headerBuffer and bodyBuffer. Decryption calls it again after every
      /// replacement, so these outputs always match the current text.
      /// </summary>
      private void ParseRootSoap()
      {
         reader.dnv();
         reader.qm(true);
         try
         {
            if (logLevel >= 2)
            {
               LogDebug("Loading root soap:" + soapBuffer.X());
            }
            // Any parse failure, whatever its exception type, becomes error 1226.
            reader.due(soapBuffer.X());
         }
         catch (Exception ex)
         {
            Fail(1226, ex);
         }
         reader.qR("/Envelope");
         // The incoming envelope's prefix replaces the configured soapPrefix and is used by later
         // outgoing writes too, until ResetState or BuildMessage sets it again.
         SetSoapPrefix(reader.nI());
         // The namespace bound to the envelope prefix decides the version: the SOAP 1.1 envelope
         // URI gives 1 and any other URI gives 2. Without a matching declaration soapVersion keeps
         // its previous value.
         if (!StringHelper2.Ha(soapPrefix))
         {
            for (int index = 0; index < reader.YP().Count; index++)
            {
               XmlElementNode ns = (XmlElementNode)reader.YP()[index];
               if (ns.U().Equals(soapPrefix))
               {
                  if (ns.p().Equals("http://schemas.xmlsoap.org/soap/envelope/"))
                  {
                     soapVersion = 1;
                  }
                  else
                  {
                     soapVersion = 2;
                  }
                  break;
               }
            }
         }
         if (reader.qh("/Envelope/Header"))
         {
            reader.qR("/Envelope/Header");
            // SOAP 1.1 marks the target of a header block with actor and SOAP 1.2 with role, so
            // every XPath filter below uses the attribute that matches the version just detected.
            string actorAttribute = soapVersion == 1 ? "actor" : "role";
            securityPath.c();
            usernameTokenPath.c();
            // With a role configured, the Security element carrying that role is used for the
            // UsernameToken only if it contains one; the stored path is the Security element's own
            // path.
            if (role.Length > 0)
            {
               string rolePath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + role + "\"]";
               if (reader.qh(rolePath + "/UsernameToken"))
               {
                  usernameTokenPath.V(rolePath);
               }
            }
            // Otherwise the first UsernameToken under any Security element is used, stored through
            // the token's own path from token.D().
            if (usernameTokenPath.S() <= 0)
            {
               string tokenPath = "/Envelope/Header/Security/UsernameToken";
               if (reader.qh(tokenPath))
               {
                  XmlElement token = reader.qy(tokenPath).Z();
                  usernameTokenPath.V(token.D());
               }
            }
            bool securityFound = false;
            string securityXPath;
            // A known actor selects the Security element directly by attribute; if none matches,
            // securityPath stays empty and the header children are not scanned.
            if (securityActor.S() > 0)
            {
               securityXPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + securityActor.b() + "\"]";
               if (reader.qh(securityXPath))
               {
                  securityPath.V(securityXPath);
               }
            }
            else
            {
               // With no actor known, each Header child is examined in document order; Security
               // children are counted so one can be addressed by its position.
               securityXPath = "/Envelope/Header";
               reader.qR(securityXPath);
               ObjectList2 children = reader.YI();
               int securityIndex = 0;
               bool actorFound = false;
               for (int index = 0; index < children.Count; index++)
               {
                  XmlElement child = (XmlElement)children[index];
                  if (child.q("Security"))
                  {
                     securityFound = true;
                     securityIndex++;
                     // Only the first Security element without a UsernameToken is considered for
                     // the signature and encryption path; Security elements that hold a
                     // UsernameToken were handled above.
                     if (!actorFound && child.LS("UsernameToken") == null)
                     {
                        string actor = null;
                        // The first actor or role attribute found is copied into securityActor, so
                        // it is remembered for this and later parses.
                        for (int attributeIndex = 0; attributeIndex < child.T.Count; attributeIndex++)
                        {
                           XmlAttribute attribute = (XmlAttribute)child.T[attributeIndex];
                           if (attribute.I(actorAttribute))
                           {
                              actor = attribute.Y();
                              securityActor.V(actor);
                              break;
                           }
                        }
                        // A Security element whose actor passes the Ha test is chosen by position;
                        // for example, the second Security child gives
                        // /Envelope/Header/Security[2].
                        if (StringHelper2.Ha(actor))
                        {
                           actorFound = true;
                           securityXPath = securityXPath + "/Security[" + securityIndex + "]";
                           securityPath.V(securityXPath);
                        }
                        else if (usernameTokenPath.S() <= 0)
                        {
                           // Otherwise, and only while no UsernameToken path is known, the element
                           // is selected again by its actor value.
                           securityXPath = "/Envelope/Header/Security[@" + actorAttribute + "=\"" + securityActor.b() + "\"]";
                           if (reader.qh(securityXPath))
                           {
                              securityPath.V(securityXPath);
                           }
                        }
                     }
                  }
                  else
                  {
                     // Any non-Security child is taken as the header payload. With transformHeader
                     // on, the element is run through exclusive c14n and the inner content of the
                     // result is used; otherwise the raw text between the element's two offsets is
                     // used.
                     if (transformHeader)
                     {
                        string canonical = XmlHelper.X(soapBuffer.X(), reader.nH(), ExcC14nNs, "", true);
                        DavXmlReader headerReader = new DavXmlReader(null, new object());
                        headerReader.qm(true);
                        headerReader.due(canonical);
                        headerReader.qR("/Header/");
                        SetHeaderText(headerReader.YO());
                     }
                     else
                     {
                        SetHeaderText(reader.F(child.U(), child.N()));
                     }
                     // The wsu:Id of the payload element replaces the id that SetHeaderText
                     // extracted, so headerId follows the WS-Security utility namespace form.
                     headerId.V(XmlHelper.X(child, "Id", WsuNs));
                  }
                  // The scan stops once a Security element has been chosen by position and
                  // headerBuffer.O() is positive, so only the first payload element after that
                  // point is kept.
                  if (actorFound && headerBuffer.O() > 0)
                  {
                     break;
                  }
               }
            }
            // Security elements were present, but none gave a usable Security path or
            // UsernameToken path, so the message is rejected with 1201.
            if (securityFound && usernameTokenPath.S() <= 0 && securityPath.S() <= 0)
            {
               Fail(1201, "Cannot find valid Security node or UsernameToken.");
            }
         }
         // The Body content becomes bodyBuffer, either as the raw inner text or, with
         // transformBody on, the inner content of its exclusive-c14n form.
         if (reader.qh("/Envelope/Body"))
         {
            reader.qR("/Envelope/Body");
            if (transformBody)
            {
               string canonical = XmlHelper.X(soapBuffer.X(), reader.nH(), ExcC14nNs, "", true);
               DavXmlReader bodyReader = new DavXmlReader(null, new object());
               bodyReader.qm(true);
               bodyReader.due(canonical);
               bodyReader.qR("/Body/");
               SetRootSoapText(bodyReader.YO());
            }
            else
            {
               SetRootSoapText(reader.YO());
            }
         }
      }

      /// <summary>
      /// Copies one part's content from partReader until the boundary delimiter. The line break
      /// that ends each chunk is held back and written only when more data follows, so the break
      /// belonging to the delimiter line never reaches the part. Always returns true; read errors
      /// surface as IOException.
      /// </summary>
      public static bool ReadPartContent(MimePart3 part, MimeReader partReader, TextBuilder2 boundary)
      {
         partReader.l(false);
         partReader.N(CryptoSettings.d);
         partReader.l(true);
         partReader.N(StringHelper2.aG("--" + boundary.b()));
         byte[] buffer = new byte[4096];
         // Holds the break removed from the end of the previous chunk until it is known that data
         // follows.
         byte[] pendingLineBreak = null;
         while (true)
         {
            int count = partReader.dPM(buffer);
            if (count <= 0)
            {
               break;
            }
            // More data has arrived, so the break held back from the previous chunk belonged to
            // the content and is written first.
            if (pendingLineBreak != null)
            {
               part.I(pendingLineBreak, 0, pendingLineBreak.Length);
               pendingLineBreak = null;
            }
            // A chunk ending in bytes 13 and 10 has them removed and held back. For example, if
            // the last read before the delimiter returns a, b, c, 13, 10, the part receives only
            // abc.
            if (count > 1 && buffer[count - 2] == 13 && buffer[count - 1] == 10)
            {
               pendingLineBreak = CryptoSettings.evr;
               count -= 2;
            }
            else if (count == buffer.Length && buffer[count - 1] == 13)
            {
               // A full 4096-byte chunk ending in 13 may have been cut in the middle of a line
               // break, so one more byte is read: a 10 means the pair is held back as above, while
               // any other byte is appended and all 4097 bytes are written at once.
               byte[] next = new byte[1];
               int read = partReader.uy(next, 0, next.Length);
               // If that extra read returns nothing, the chunk is written as it is, including its
               // final 13.
               if (read > 0)
               {
                  int nextByte = next[0] & 255;
                  if (nextByte == 10)
                  {
                     pendingLineBreak = CryptoSettings.evr;
                     count--;
                  }
                  else
                  {
                     byte[] extended = new byte[count + 1];
                     ArrayUtil.U(buffer, 0, extended, 0, count);
                     extended[count] = (byte)(nextByte & 255);
                     part.I(extended, 0, count + 1);
                     continue;
                  }
               }
            }
            // Also reached for a chunk with no trailing break, and for a full chunk ending in 13
            // followed by 10, in which case count already excludes the 13.
            part.I(buffer, 0, count);
         }
         // After the loop the part is flagged through MA(true) and uW() is called on it, once all
         // content has been passed to the part.
         part.MA(true);
         part.uW();
         return true;
      }

      private bool AllowLeadingEmptyLine()
      {
         return false;
      }

      /// <summary>
      /// The recipient certificate takes priority; certificate is used only when includeCert is
      /// false, and the result is null when neither applies, which BuildMessage treats as an
      /// unsigned message.
      /// </summary>
      private Certificate ResolveSigningCertificate()
      {
         Certificate cert = GetRecipientCert();
         if (cert == null && !IsIncludeCert())
         {
            cert = GetCertificate();
         }
         return cert;
      }

      /// <summary>
      /// Reads the next part's header line from the shared mimeReader into headerBytes. It returns
      /// false at the closing delimiter (a line passing ByteBuffer2.H with --) or when no header
      /// bytes result, which FindPartById treats as the end of the parts.
      /// </summary>
      private bool ReadNextPartHeaders()
      {
         MimeReader partReader = mimeReader;
         partReader.l(false);
         partReader.N(CryptoSettings.d);
         byte[] line = partReader.m();
         if (line.Length == 0 && AllowLeadingEmptyLine())
         {
            line = partReader.m();
            if (line.Length > 0 && !ByteBuffer2.H(line, StringHelper2.aG("--")) && !ByteBuffer2.H(line, CryptoSettings.evr))
            {
               ByteBuffer2 prefixed = new ByteBuffer2(CryptoSettings.evr);
               prefixed.q(line);
               line = prefixed.b();
            }
         }
         // A line passing the -- test is taken as the closing delimiter.
         if (ByteBuffer2.H(line, StringHelper2.aG("--")))
         {
            return false;
         }
         if (ByteBuffer2.H(line, CryptoSettings.evr))
         {
            ByteBuffer2 headers = new ByteBuffer2();
            headers.b(line, 2, line.Length - 2);
            headers.q(CryptoSettings.evr);
            headerBytes = headers.b();
         }
         else
         {
            headerBytes = CryptoSettings.a;
         }
         // An empty result, like a closing delimiter, ends the part search in FindPartById.
         return headerBytes.Length > 0;
      }

      /// <summary>
      /// Checks one Signature element. Every Reference's digest is recomputed over soapBuffer or an
      /// attachment and compared with DigestValue; then the canonical SignedInfo is checked against
      /// SignatureValue with the signer certificate. Each failure throws through Fail with its own
      /// code, and the accepted ids are recorded only after SignedInfo passes.
      /// </summary>
      private void VerifySignature(XmlElement signature, string signaturePath)
      {
         XmlElement canonicalization = XmlHelper.N(signature, "CanonicalizationMethod", DsigNs);
         string canonicalizationAlgorithm = XmlHelper.c(canonicalization, "Algorithm");
         string signatureMethod = XmlHelper.l(signature, "SignatureMethod", DsigNs, "Algorithm");
         string signatureValue = XmlHelper.D(signature, "SignatureValue", DsigNs);
         string prefixList = XmlHelper.l(canonicalization, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
         XmlElement keyInfo = XmlHelper.N(signature, "KeyInfo", DsigNs);
         // Captured before ReportSigner may fill the signer certificate from the message, so the
         // trust check below runs only for a certificate learned from this message, not one the
         // caller supplied.
         bool signerUnknown = GetSignerCertificate() == null;
         ReportSigner(keyInfo);
         // The verification needs at least one reference; an empty list is rejected after the
         // loop.
         ObjectList2 references = XmlHelper.l(signature, "Reference", DsigNs);
         List<string> newRefIds = new List<string>();
         List<string> newDigests = new List<string>();
         for (int index = 0; index < references.Count; index++)
         {
            XmlElement reference = (XmlElement)references[index];
            string uri = XmlHelper.c(reference, "URI");
            LogDebug("Verify ref uri=" + uri);
            string digestMethod = XmlHelper.l(reference, "DigestMethod", DsigNs, "Algorithm");
            string expectedDigest = XmlHelper.D(reference, "DigestValue", DsigNs);
            MimePart3 attachment = null;
            string actualDigest = "";
            TextBuilder2 rawDigest = new TextBuilder2();
            string refId = "";
            // A # reference names an element in the envelope by Id. The transforms listed under
            // the Reference are applied in order, and the canonical text they produce is digested.
            if (uri.StartsWith("#", StringComparison.Ordinal))
            {
               string id = StringHelper2.Gb(uri, 1);
               refId = id;
               // The first attempt selects the element by an Id attribute written with a capital
               // I.
               string selector = "@Id=" + id;
               CanonicalWriter canonicalizer = new CanonicalWriter();
               TextBuilder2 transformName = new TextBuilder2();
               ObjectList2 transforms = XmlHelper.l(reference, "Transform", DsigNs);
               for (int transformIndex = 0; transformIndex < transforms.Count; transformIndex++)
               {
                  XmlElement transform = (XmlElement)transforms[transformIndex];
                  string inclusive = XmlHelper.l(transform, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
                  string algorithm = XmlHelper.c(transform, "Algorithm");
                  // The enveloped-signature transform is handled by canonicalizer.U with the
                  // element name Signature, instead of being looked up as a named transform.
                  if (CipherProcessorBase.l("http://www.w3.org/2000/09/xmldsig#enveloped-signature", algorithm))
                  {
                     canonicalizer.U("Signature", 1);
                  }
                  else
                  {
                     canonicalizer.N(algorithm, transformName);
                     canonicalizer.b(transformName.b(), selector, true, true, inclusive, false);
                  }
               }
               // The transforms run over the current soapBuffer, so the digest covers the
               // decrypted form of the message.
               canonicalizer.N(soapBuffer.X(), true);
               string transformed = canonicalizer.m();
               // When the Ha test on the result holds, the whole transform chain is built again
               // with a lowercase @id selector for messages that use that spelling.
               if (StringHelper2.Ha(transformed))
               {
                  selector = "@id=" + id;
                  canonicalizer = new CanonicalWriter();
                  transformName = new TextBuilder2();
                  transforms = XmlHelper.l(reference, "Transform", DsigNs);
                  for (int transformIndex = 0; transformIndex < transforms.Count; transformIndex++)
                  {
                     XmlElement transform = (XmlElement)transforms[transformIndex];
                     string inclusive = XmlHelper.l(transform, "InclusiveNamespaces", ExcC14nNs, "PrefixList");
                     string algorithm = XmlHelper.c(transform, "Algorithm");
                     canonicalizer.N(algorithm, transformName);
                     canonicalizer.b(transformName.b(), selector, true, true, inclusive, false);
                  }
                  canonicalizer.N(soapBuffer.X(), true);
                  transformed = canonicalizer.m();
               }
               // ComputeReferenceDigest also rejects the document with 1226 when the id occurs
               // more than once, before digesting the canonical text.
               actualDigest = ComputeReferenceDigest(soapBuffer.X(), id, transformed, digestMethod);
            }
            else if (uri.StartsWith("cid:", StringComparison.Ordinal))
            {
               // cid: references point at an attachment; the four-character prefix is skipped to
               // get the content id.
               string contentId = StringHelper2.Gb(uri, 4);
               refId = contentId;
               attachment = FindPartById(contentId);
               if (attachment == null)
               {
                  Fail(1225, "Cannot find part with id: " + contentId + " to verify.");
               }
               else
               {
                  string transformAlgorithm = XmlHelper.l(reference, "Transform", DsigNs, "Algorithm");
                  // The hash name is taken from digestMethod at offset IndexOf('#') + 1; for a URI
                  // ending in #sha256 that gives the sha256 part.
                  string hashName = StringHelper2.Gb(digestMethod, digestMethod.IndexOf('#') + 1);
                  attachment.Mb(hashName);
                  attachment.MU(transformAlgorithm);
                  TextBuilder2 digest = new TextBuilder2();
                  try
                  {
                     // Computes the attachment digest through the listed transform. rawDigest
                     // receives a second digest that the comparison below falls back to.
                     attachment.I(digest, false, rawDigest, !canonicalizeAttachments);
                  }
                  catch (IOException ex)
                  {
                     Fail(1224, ex);
                  }
                  // StringHelper2.UQ turns the digest bytes into the text form compared against
                  // DigestValue.
                  actualDigest = StringHelper2.UQ(digest.Y());
               }
            }
            else
            {
               // References that are neither # nor cid: are not supported.
               Fail(1228, "Unknown reference: " + uri);
            }
            // Line breaks are removed from both values, because a DigestValue may be wrapped
            // across lines in the XML.
            expectedDigest = expectedDigest.Replace("\n", "");
            expectedDigest = expectedDigest.Replace("\r", "");
            actualDigest = actualDigest.Replace("\n", "");
            actualDigest = actualDigest.Replace("\r", "");
            LogDebug("Verify ref DigestValue=" + expectedDigest);
            LogDebug("Verify ref ActualDigest=" + actualDigest);
            bool matched = expectedDigest.Equals(actualDigest);
            // When the canonical digest differs and a raw digest was produced, the raw one is
            // compared as a second chance, and that failure is logged.
            if (!matched && rawDigest.S() > 0)
            {
               LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
               matched = expectedDigest.Equals(StringHelper2.UQ(rawDigest.Y()));
            }
            if (!matched)
            {
               // For a failed attachment digest the transform, headers and transformed content are
               // logged before failing, to help see why the bytes differ.
               if (attachment != null)
               {
                  LogError("Attachment Uri:" + uri);
                  LogError("Attachment transform:" + attachment.m());
                  TextBuilder2 headers = new TextBuilder2();
                  attachment.MI(headers);
                  LogError("Attachment transformed headers:" + headers.b());
                  LogError("Attachment transformed content:");
                  TransformStream temp = null;
                  try
                  {
                     ByteBuffer2 buffer = new ByteBuffer2();
                     temp = new TransformStream(canonicalRoot.b(), "");
                     LogStream(attachment.D(false, temp, buffer, false));
                  }
                  catch (IOException ex)
                  {
                     LogError("Not able to read transformed content." + PgpException.D(ex));
                  }
                  finally
                  {
                     if (temp != null)
                     {
                        temp.m();
                     }
                  }
               }
               // Any mismatch, for the envelope or an attachment, ends verification with 1229.
               Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + expectedDigest + ", but was: " + actualDigest);
            }
            // An id already verified by an earlier Signature must carry the same DigestValue; two
            // different digests for one id reject the document with 1226.
            string previousDigest = FindVerifiedDigest(refId);
            if (!StringHelper2.Ha(previousDigest) && !StringHelper2.GM(previousDigest, expectedDigest))
            {
               Fail(1226, "Invalid document, there are multiple digests values for the same id: " + refId + ", first digest: " + previousDigest + ", second digest : " + actualDigest);
            }
            // Ids already verified are not added a second time, so the parallel lists hold each id
            // once.
            if (!HasVerifiedRef(refId))
            {
               newRefIds.Add(refId);
               newDigests.Add(expectedDigest);
            }
         }
         // A Signature with no Reference elements is rejected with 1227.
         if (references.Count == 0)
         {
            Fail(1227, "Failed to verify signature: the signature has no references.");
         }
         // The SignedInfo check runs only when at least one reference is new.
         if (newRefIds.Count > 0)
         {
            // The empty signMethod makes SignSignedInfo return the canonical SignedInfo text
            // instead of signing it.
            string signedInfo = SignSignedInfo(canonicalizationAlgorithm, prefixList, signaturePath, "", signatureDigestMethod, null);
            try
            {
               // XmlHelper.t receives the canonical text, the signer certificate, the declared
               // method and the value; any exception it raises is reported as 1227.
               XmlHelper.t(signedInfo, GetSignerCertificate(), signatureMethod, signatureValue, signatureDigestMethod);
               // Chain trust is checked only when the certificate came from this message.
               if (signerUnknown && GetSignerCertificate() != null)
               {
                  CheckSignerTrust();
               }
               // Recorded only after the SignedInfo check succeeds, so a failed Signature leaves
               // no ids behind.
               verifiedRefIds.AddRange(newRefIds);
               verifiedDigests.AddRange(newDigests);
            }
            catch (Exception ex)
            {
               Fail(1227, ex);
            }
         }
      }

      /// <summary>
      /// Linear search of the parallel lists; returns the digest stored for refId, or an empty
      /// string when the id has not been verified.
      /// </summary>
      private string FindVerifiedDigest(string refId)
      {
         for (int index = 0; index < verifiedRefIds.Count; index++)
         {
            if (StringHelper2.GM(refId, verifiedRefIds[index]))
            {
               return verifiedDigests[index];
            }
         }
         return "";
      }

      /// <summary>
      /// Same search as FindVerifiedDigest, returning only whether a match exists.
      /// </summary>
      public bool HasVerifiedRef(string refId)
      {
         for (int index = 0; index < verifiedRefIds.Count; index++)
         {
            if (StringHelper2.GM(refId, verifiedRefIds[index]))
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Loads every configured CA path and joins their PEM text into one intermediates string. The
      /// chain is validated when checkTrust is on or that string is non-empty, and a nonzero result
      /// code is thrown as a PgpException carrying that code.
      /// </summary>
      private void CheckSignerTrust()
      {
         string caCerts = "";
         for (int index = 0; index < signerCaCerts.Count; index++)
         {
            string path = (string)signerCaCerts[index];
            // Each path is loaded with type 7 and the * selector, and its Lk() bytes are turned
            // into PEM text.
            Certificate ca = new Certificate(7, path, "", "*", "");
            string pem = StringHelper2.aH(ca.Lk());
            caCerts += pem;
         }
         // With checkTrust off and no CA paths, no chain validation happens at all.
         if (checkTrust || caCerts.Length > 0)
         {
            CertificateChainValidator validator = new CertificateChainValidator();
            validator.SetIntermediatesPath(caCerts);
            string[] errors = new string[1];
            string[] details = new string[1];
            int code = (int)validator.ValidateCertificate(GetSignerCertificate(), errors, details);
            // The message states that the signature value itself already matched, so callers can
            // tell a trust failure from a digest or SignedInfo failure.
            if (code != 0)
            {
               throw new PgpException(code, "The signature value is ok, but the signer cert chain is not trusted. Code: " + code);
            }
         }
      }

      /// <summary>
      /// Decrypts one EncryptedData element. It locates the EncryptedKey named in KeyInfo, decrypts
      /// and caches that symmetric key, and then either returns the decrypted inline CipherValue as
      /// text or decrypts a cid: attachment in place and returns an empty string.
      /// </summary>
      private string DecryptData(XmlElement encryptedData)
      {
         string id = XmlHelper.c(encryptedData, "Id");
         string mimeType = XmlHelper.c(encryptedData, "MimeType");
         string type = XmlHelper.c(encryptedData, "Type");
         string algorithm = XmlHelper.l(encryptedData, "EncryptionMethod", XencNs, "Algorithm");
         string keyId = "";
         // When KeyInfo is present it must hold a wsse Reference whose URI starts with #, looked
         // up first in the 1.0 namespace and then in the 1.1 namespace; the part after # is the
         // EncryptedKey Id.
         XmlElement keyInfo = XmlHelper.N(encryptedData, "KeyInfo", DsigNs);
         if (keyInfo != null)
         {
            keyId = XmlHelper.l(keyInfo, "Reference", WsseNs, "URI");
            if (StringHelper2.Ha(keyId))
            {
               keyId = XmlHelper.l(keyInfo, "Reference", Wsse11Ns, "URI");
            }
            if (StringHelper2.Ha(keyId))
            {
               Fail(1230, "Could not find key id for: " + id);
            }
            // Only local # references to an EncryptedKey are accepted; anything else fails with
            // 1230.
            if (!keyId.StartsWith("#", StringComparison.Ordinal))
            {
               Fail(1230, "Invalid key reference id: " + keyId);
            }
            keyId = StringHelper2.Gb(keyId, 1);
         }
         ByteBuffer3 key = new ByteBuffer3();
         int keyIndex = -1;
         // Walks the EncryptedKey list in document order. When keyId passes the Ha test no entry
         // is skipped and keyIndex changes only on an exact match, so each key is decrypted in
         // turn and the first one is used after the loop.
         for (int index = 0; index < encryptedKeyIds.Count; index++)
         {
            // With a specific key id, entries with other ids are skipped.
            if (!StringHelper2.Ha(keyId) && !encryptedKeyIds[index].Equals(keyId))
            {
               continue;
            }
            if (encryptedKeyIds[index].Equals(keyId))
            {
               keyIndex = index;
            }
            // A cached key is reused, so each EncryptedKey is decrypted at most once per message
            // even when several EncryptedData elements refer to it.
            key = (ByteBuffer3)decryptedKeys[index];
            if (key == null)
            {
               LogDebug("Decrypting Key: " + keyId);
               KeyInfoData keyData = ReadKeyInfo(reader, encryptedKeyPaths[index].ToString());
               ReportRecipient(index, algorithm);
               // Decryption needs certificate, signingCertificate or a private key store; without
               // any of them it fails with 1238, unless debug keys are available at logLevel 2 or
               // above.
               if (GetCertificate() == null && GetSigningCertificate() == null && StringHelper2.Ha(GetKey()))
               {
                  if (logLevel >= 2 && debugKeys.Count > 0)
                  {
                     LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
                  }
                  else
                  {
                     Fail(1238, "Cannot decrypt key. No certificate is specified.");
                  }
               }
               key = new ByteBuffer3();
               try
               {
                  LogDebug("doDecryptKey now");
                  // At logLevel 2 or above with debug keys configured, a debug key replaces real
                  // key decryption: a single debug key is used for any id, otherwise the one whose
                  // id matches keyId.
                  if (logLevel >= 2 && debugKeys.Count > 0)
                  {
                     LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                     if (debugKeys.Count == 1)
                     {
                        LogDebug("There is only one debug symmetric key, just use it.");
                        if (debugKeyIds.Count == 1)
                        {
                           LogDebug("There is only one debug symmetric key, its key id is: " + debugKeyIds[0]);
                        }
                        key.b(StringHelper2.Us(debugKeys[0].ToString()));
                     }
                     else
                     {
                        LogDebug("Try to find debug symmetric key, by key id: " + keyId);
                        for (int debugIndex = 0; debugIndex < debugKeyIds.Count; debugIndex++)
                        {
                           string debugKeyId = debugKeyIds[debugIndex].ToString();
                           if (StringHelper2.GM(debugKeyId, keyId))
                           {
                              string debugKey = debugKeys[debugIndex].ToString();
                              LogDebug("OK, found debug symmetric key.");
                              key.b(StringHelper2.Us(debugKey));
                              break;
                           }
                        }
                     }
                  }
                  // Real decryption runs only when no debug key was loaded, that is, when key.J()
                  // is zero.
                  if (key.J() == 0)
                  {
                     DecryptKey(keyData, algorithm, key);
                  }
                  if (logLevel >= 2)
                  {
                     LogDebug("Decrypted symmetric key for id: " + keyId);
                  }
                  // Stores the key back at its index, so later EncryptedData elements reuse it.
                  decryptedKeys.I(key, index);
               }
               catch (PgpException ex)
               {
                  // On failure the EncryptedKey's issuer and serial are compared with certificate
                  // to build a more specific 1238 message.
                  XmlElement encryptedKey = reader.qy(encryptedKeyPaths[index].ToString());
                  string issuer = XmlHelper.D(encryptedKey, "X509IssuerName", DsigNs);
                  string serial = XmlHelper.D(encryptedKey, "X509SerialNumber", DsigNs);
                  string message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                  if (!StringHelper2.Ha(issuer))
                  {
                     Certificate cert = GetCertificate();
                     if (!issuer.Equals(cert.js()))
                     {
                        message = message + " The required certificate's issuer is: '" + issuer + "' but the specified certificate's issuer is '" + cert.js() + "'.";
                     }
                     if (!serial.Equals(cert.jR()))
                     {
                        string hexSerial = cert.jR();
                        // The certificate serial is shown both as given by jR() and after
                        // HexFormatter2.CG conversion, so either form can be compared with the
                        // value in the message.
                        string decimalSerial = HexFormatter2.CG(hexSerial);
                        message = message + " The required certificate's serial number is: '" + serial + "' but the specified certificate's serial number is '" + decimalSerial + "' (Hex:'" + hexSerial + "').";
                     }
                  }
                  message = message + " Inner Exception: " + ex.I();
                  Fail(1238, message);
               }
            }
            // A matching id ends the search; without one the loop goes on to the next
            // EncryptedKey.
            if (keyIndex >= 0)
            {
               break;
            }
         }
         // No matching key: when no key id was given and at least one key exists, the first cached
         // key is used; otherwise decryption fails with 1230.
         if (keyIndex < 0)
         {
            if (StringHelper2.Ha(keyId) && decryptedKeys.Count > 0)
            {
               keyIndex = 0;
               key = (ByteBuffer3)decryptedKeys[0];
            }
            else
            {
               Fail(1230, "Cannot find key for id: " + keyId);
            }
         }
         // The ciphertext is either inline in CipherValue or referenced through CipherReference;
         // having neither fails with 1231.
         XmlElement cipherData = XmlHelper.N(encryptedData, "CipherData", XencNs);
         XmlElement cipherReference = XmlHelper.N(cipherData, "CipherReference", XencNs);
         string cipherValue = XmlHelper.D(cipherData, "CipherValue", XencNs);
         if (cipherReference == null && StringHelper2.Ha(cipherValue))
         {
            Fail(1231, "No CipherReference or CipherValue node found in: " + id);
         }
         // Inline ciphertext is decrypted with the chosen key and algorithm and converted to text
         // with the message encoding; the caller splices this text into soapBuffer in place of the
         // EncryptedData element.
         if (cipherReference == null)
         {
            return StringHelper2.GA(XmlHelper.k(cipherValue, algorithm, key), encoding);
         }
         // Referenced ciphertext must live in a MIME attachment addressed by cid:; other URI
         // schemes fail with 1232 and an empty id with 1226.
         string uri = XmlHelper.c(cipherReference, "URI");
         if (!uri.StartsWith("cid:", StringComparison.Ordinal))
         {
            Fail(1232, "Only cid references are supported.");
         }
         string contentId = StringHelper2.Gb(uri, 4);
         if (StringHelper2.Ha(contentId))
         {
            Fail(1226, "Bad format, the cid is empty.");
         }
         MimePart3 part = FindPartById(contentId);
         if (part == null)
         {
            Fail(1225, "Cannot find part with id: " + contentId);
         }
         try
         {
            // The attachment is marked, given the EncryptedData Type, and decrypted in place with
            // the key, algorithm and boundary; I/O errors become 1236.
            part.MW(true);
            part.MN(type);
            part.A(key, algorithm, boundary);
         }
         catch (IOException ex)
         {
            Fail(1236, ex);
         }
         // A MimeType on EncryptedData becomes the attachment's content type after decryption.
         if (!StringHelper2.Ha(mimeType))
         {
            part.H(mimeType);
         }
         // For attachments the EncryptedData element is replaced by nothing in the envelope, since
         // the data now lives in the part.
         return "";
      }

      /// <summary>
      /// Decrypts the symmetric key into key. When the key data's S value is a key wrap URI, the
      /// key must be agreed through ECDH-ES, x25519 or x448 and then unwrapped; otherwise keyData.i
      /// is decrypted with the certificate's private key. Both paths retry once with
      /// signingCertificate when the first attempt throws.
      /// </summary>
      private void DecryptKey(KeyInfoData keyData, string algorithm, ByteBuffer3 key)
      {
         if (!StringHelper2.Ha(keyData.S) && IsKeyWrapAlgorithm(keyData.S))
         {
            // Only these three agreement methods are handled on the key wrap path; any other fails
            // with 1248.
            if (StringHelper2.GM(keyData.a, "http://www.w3.org/2009/xmlenc11#ECDH-ES") || StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x25519") || StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x448"))
            {
               try
               {
                  DecryptAgreedKey(keyData, algorithm, key, false);
               }
               catch (Exception ex)
               {
                  // The second attempt uses signingCertificate; with no signing certificate the
                  // first error is rethrown as a PgpException.
                  if (signingCertificate != null)
                  {
                     DecryptAgreedKey(keyData, algorithm, key, true);
                  }
                  else
                  {
                     throw new PgpException(ex);
                  }
               }
            }
            else
            {
               Fail(1248, "Not supported for KeyAgreementMethod: " + keyData.a);
            }
         }
         else
         {
            // Key transport: keyData.i is the encrypted key, keyData.c the digest, keyData.k the
            // MGF and keyData.Y the OAEP parameters, as filled by ReadKeyInfo.
            try
            {
               XmlHelper.k(keyData.i, keyData.c, certificate, keyData.k, keyData.Y, key);
            }
            catch (Exception ex)
            {
               if (signingCertificate != null)
               {
                  XmlHelper.k(keyData.i, keyData.c, signingCertificate, keyData.k, keyData.Y, key);
               }
               else
               {
                  throw new PgpException(ex);
               }
            }
         }
      }

      /// <summary>
      /// Rebuilds the sender's ephemeral public key from keyData.X, loads the matching private key,
      /// derives a shared key with the parameters from the message, and unwraps the symmetric key
      /// when the key wrap test passes; the result is written into key.
      /// </summary>
      private void DecryptAgreedKey(KeyInfoData keyData, string algorithm, ByteBuffer3 key, bool useSigningCertificate)
      {
         // For x25519 and x448 the decoded bytes are treated as a PUBLIC KEY block; for ECDH-ES
         // they are a raw point on the curve named in keyData.T.
         byte[] publicKeyBytes = StringHelper2.p(keyData.X);
         AsymmetricKey originatorKey = new AsymmetricKey();
         KeyMaterial originator = new KeyMaterial();
         bool edwards = StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x25519") || StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x448");
         if (edwards)
         {
            KeyFormatter.cY(originatorKey, StringHelper2.Uz(StringHelper2.l(publicKeyBytes, "PUBLIC KEY")));
            originator.U(originatorKey.gnw, false);
         }
         else
         {
            // The curve name is lowercased and a leading urn:oid: (eight characters) is skipped,
            // so a URI such as urn:oid:1.2.840.10045.3.1.7 is passed to EcKey as the bare OID.
            string curve = keyData.T.ToLower(CultureInfo.InvariantCulture);
            if (curve.StartsWith("urn:oid:", StringComparison.Ordinal))
            {
               curve = StringHelper2.Gb(curve, 8);
            }
            EcKey ecKey = new EcKey();
            ecKey.A(curve);
            ecKey.I(publicKeyBytes);
            originator.U(ecKey, false);
         }
         KeyMaterial recipient = new KeyMaterial();
         edwards = StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x25519") || StringHelper2.GM(keyData.a, "http://www.w3.org/2021/04/xmldsig-more#x448");
         if (edwards)
         {
            // When a key store is configured it supplies the x25519 or x448 private key; otherwise
            // the chosen certificate does.
            if (!StringHelper2.Ha(GetKey()))
            {
               CertificateKeyStore store = new CertificateKeyStore();
               store.LoadFromBase64(GetKey());
               recipient.U(store.ExportEdDsaKeyPrivate(), true);
            }
            else
            {
               // useSigningCertificate picks which certificate holds the private key, which is how
               // the retry in DecryptKey switches keys.
               EcKey privateEcKey = (useSigningCertificate ? GetSigningCertificate() : GetCertificate()).Y().ExportEdDsaKeyPrivate();
               try
               {
                  // The key is converted through yX() or yA() when fzs is 3 or 4; a failure during
                  // that conversion becomes error 712.
                  if (privateEcKey.fzs == 3)
                  {
                     privateEcKey = privateEcKey.yX();
                  }
                  else if (privateEcKey.fzs == 4)
                  {
                     privateEcKey = privateEcKey.yA();
                  }
               }
               catch (Exception)
               {
                  Fail(712, "Cannot convert from ED cert.");
               }
               recipient.U(privateEcKey, true);
            }
         }
         else
         {
            EcKey privateEcKey = (EcKey)KeyFormatter.ExportEcParameters(useSigningCertificate ? GetSigningCertificate() : GetCertificate());
            recipient.U(privateEcKey, true);
         }
         // Derivation parameters come from the message: keyData.J is the method, keyData.f the
         // digest, keyData.w the PRF, keyData.n and keyData.m the salt and info (null treated as
         // empty) and keyData.t the length.
         byte[] derived = DeriveKey(recipient, originator, keyData.S, algorithm, keyData.J, keyData.f, keyData.w, StringHelper2.p(keyData.n == null ? "" : keyData.n), StringHelper2.p(keyData.m == null ? "" : keyData.m), keyData.t);
         TextBuilder2 result = new TextBuilder2();
         // With key wrap the derived value is the key-encryption key that unwraps keyData.i;
         // without it the derived bytes are the symmetric key itself.
         if (IsKeyWrapAlgorithm(keyData.S))
         {
            AesKeyWrapper unwrapper = new AesKeyWrapper();
            byte[] wrapped = StringHelper2.p(keyData.i);
            try
            {
               result.S(unwrapper.I(derived, wrapped, 0, wrapped.Length));
            }
            catch (Exception)
            {
               Fail(712, "Error decrypting: Failed to unwrap AES key.");
            }
         }
         else
         {
            result.S(derived);
         }
         // key receives the final symmetric key, which DecryptData caches.
         key.c(result);
      }

      /// <summary>
      /// Reads one EncryptedKey at path. Key wrap keys are parsed in full by XmlTransform, which
      /// fills the agreement and derivation fields; RSA keys get their OAEP parameters, MGF and
      /// digest from EncryptionMethod. Both paths then read the CipherValue.
      /// </summary>
      private KeyInfoData ReadKeyInfo(DavXmlReader xml, string path)
      {
         xml.qR(path);
         XmlElement encryptedKey = xml.nD();
         XmlElement method = XmlHelper.N(encryptedKey, "EncryptionMethod", XencNs);
         string algorithm = XmlHelper.c(method, "Algorithm");
         LogDebug("Algorithm: " + algorithm);
         KeyInfoData keyData = new KeyInfoData();
         // The whole EncryptedKey XML is handed to XmlTransform because the agreement, derivation
         // and originator key data sit inside nested KeyInfo elements.
         if (IsKeyWrapAlgorithm(algorithm))
         {
            string keyXml = xml.YJ();
            XmlTransform transform = new XmlTransform(null, new object());
            transform.qm(true);
            transform.due(keyXml);
            keyData = transform.t;
         }
         else
         {
            // OAEPparams, when present, is passed through paramBuilder's J and xI steps before
            // being stored.
            string oaepParamsText = XmlHelper.D(method, "OAEPparams", XencNs);
            TextBuilder2 paramBuilder = new TextBuilder2();
            if (!StringHelper2.Ha(oaepParamsText))
            {
               LogDebug("OAEPparaams: " + oaepParamsText);
               paramBuilder.V(oaepParamsText);
               paramBuilder.J();
               paramBuilder.xI();
            }
            keyData.Y = paramBuilder.b();
            string mgf = XmlHelper.l(method, "MGF", Xenc11Ns, "Algorithm");
            // For both OAEP URIs a missing MGF defaults to mgf1sha1; other algorithms keep
            // whatever MGF was found.
            if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
            {
               if (StringHelper2.Ha(mgf))
               {
                  mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
               }
               LogDebug("MGF:" + mgf);
            }
            keyData.k = mgf;
            string digest = XmlHelper.l(method, "DigestMethod", DsigNs, "Algorithm");
            LogDebug("DigestMethod: " + digest);
            keyData.c = digest;
         }
         // cipherValue is read both for the key wrap and the RSA path, so ReadKeyInfo always fills
         // keyData.i.
         XmlElement cipherValueNode = XmlHelper.N(encryptedKey, "CipherValue", XencNs);
         string cipherValue = XmlHelper.D(cipherValueNode, "CipherValue", XencNs);
         LogDebug("CipherValue: " + cipherValue);
         keyData.i = cipherValue;
         return keyData;
      }

      /// <summary>
      /// Checks the incoming UsernameToken. The received password, type and nonce are reported to
      /// groupWriter, which may accept the token or replace the password with the expected one; a
      /// PasswordDigest is then recomputed and compared. Every rejection fails with 1201 or 1242.
      /// </summary>
      private void VerifyUsernameToken()
      {
         if (usernameTokenPath.S() <= 0)
         {
            return;
         }
         // The token is looked for in the WS-Security 1.0 namespace first and then in 1.1, and
         // every child lookup below uses the namespace that matched.
         string ns = WsseNs;
         XmlElement token = XmlHelper.N(reader.qy(usernameTokenPath.b()), "UsernameToken", ns);
         if (token == null)
         {
            ns = Wsse11Ns;
            token = XmlHelper.N(reader.qy(usernameTokenPath.b()), "UsernameToken", ns);
         }
         if (token == null)
         {
            Fail(1201, "UsernameToken not found.");
         }
         string user = XmlHelper.D(token, "Username", ns);
         XmlElement passwordNode = XmlHelper.N(token, "Password", ns);
         if (passwordNode == null)
         {
            Fail(1201, "Password node not found.");
         }
         XmlElement nonceNode = XmlHelper.N(token, "Nonce", ns);
         byte[] nonce = CryptoSettings.a;
         // A Nonce is accepted only with the xmldsig base64 EncodingType; any other type fails
         // with 1201.
         if (nonceNode != null)
         {
            string nonceText = XmlHelper.D(token, "Nonce", ns);
            if (!StringHelper2.Ha(nonceText))
            {
               string encodingType = XmlHelper.c(nonceNode, "EncodingType");
               if (StringHelper2.GM(encodingType, "http://www.w3.org/2000/09/xmldsig#base64"))
               {
                  nonce = StringHelper2.p(nonceText);
               }
               else
               {
                  Fail(1201, "Not supported nonce encoding type:" + encodingType);
               }
            }
         }
         string typeUri = XmlHelper.c(passwordNode, "Type");
         string receivedPassword = XmlHelper.D(token, "Password", ns);
         // passwords and accepted are one-element arrays so the groupWriter handler can write back
         // through them; whatever it leaves in passwords[0] is used as the secret below.
         string[] passwords = new string[1];
         passwords[0] = receivedPassword;
         bool[] accepted = new bool[1];
         ReportUsernameToken(user, passwords, typeUri, accepted);
         string failure = "UsernameToken not accepted.";
         // For a PasswordDigest token, acceptance depends only on the recomputed digest matching
         // the received value, overriding what the handler set.
         if (StringHelper2.GM(typeUri, "http://docs.oasis-open.org/wss/2004/09/oasis-wss-soap-message-security-1.1#PasswordDigest"))
         {
            string created = XmlHelper.D(token, "Created", WsuNs);
            TextBuilder2 digest = new TextBuilder2();
            try
            {
               // The digest covers the nonce, the Created time text and the secret, in that order.
               ComputePasswordDigest(nonce, created, passwords[0], digest);
            }
            catch (CryptographicException)
            {
               Fail(1237, "Cannot calculate password digest.");
            }
            accepted[0] = digest.ToString().Equals(receivedPassword);
            failure = "Password digest does not match, probably the password is incorrect.";
         }
         // For any other password type, the token is accepted only if the handler set accepted[0]
         // to true; with no groupWriter it stays false and the token is rejected.
         if (!accepted[0])
         {
            Fail(1242, failure);
         }
      }

      /// <summary>
      /// Decrypts every EncryptedData found under path at any depth and returns the re-read content
      /// of path when anything was decrypted, or an empty string otherwise (also when path does not
      /// exist). Each decryption rewrites soapBuffer and reparses it, so the scan restarts from the
      /// top instead of continuing with stale offsets.
      /// </summary>
      private string DecryptElementTree(string path)
      {
         if (!reader.qh(path))
         {
            return "";
         }
         bool decryptedAny = false;
         bool repeat;
         // The loop runs again after every change, until a full pass over the children decrypts
         // nothing.
         do
         {
            repeat = false;
            reader.qR(path);
            for (int index = 0; index < reader.nA(); index++)
            {
               XmlElement child = (XmlElement)reader.YI()[index];
               // An EncryptedData child is replaced by its plaintext in the source text, matching
               // the exact text between start and end.
               if (child.q("EncryptedData"))
               {
                  if (logLevel >= 2)
                  {
                     LogDebug("Found:" + child.D());
                  }
                  // The offsets are read before DecryptData runs, since they refer to the document
                  // as it was parsed.
                  int start = child.U();
                  int end = child.N();
                  if (logLevel >= 2)
                  {
                     LogDebug("Before decrypt:" + child.D() + ":" + reader.F(start, end));
                  }
                  string plain = DecryptData(child);
                  if (logLevel >= 2)
                  {
                     LogDebug("After decrypt:" + child.D() + ":" + plain);
                  }
                  // string.Replace changes every occurrence of that text, not only this one,
                  // before the whole document is parsed again.
                  string text = soapBuffer.X();
                  text = text.Replace(reader.F(start, end), plain);
                  soapBuffer.c(text);
                  decrypted = true;
                  // Reparsing also recomputes securityPath and the header and body buffers for the
                  // new text.
                  ParseRootSoap();
                  repeat = true;
                  decryptedAny = true;
                  // Leaving the for loop here avoids using child offsets from the document that
                  // was just replaced.
                  break;
               }
               // Descends into non-encrypted children, so EncryptedData at any depth is found.
               string inner = DecryptElementTree(child.D());
               if (!StringHelper2.Ha(inner))
               {
                  decrypted = true;
                  repeat = true;
                  decryptedAny = true;
                  break;
               }
               // The recursive call may have moved the reader, so path is selected again before
               // the next child index is used.
               reader.qR(path);
            }
         } while (repeat);
         // The returned content comes from a fresh selection of path, which reflects all
         // replacements made.
         if (decryptedAny)
         {
            reader.qR(path);
            return reader.YJ();
         }
         return "";
      }

      /// <summary>
      /// Replaces every element matching path with its decrypted content, one at a time, reparsing
      /// after each so the next query sees the new document; it stops when the path no longer
      /// matches.
      /// </summary>
      private void DecryptAll(string path)
      {
         while (reader.qh(path))
         {
            XmlElement element = reader.qy(path);
            LogDebug("Decrypt " + element.D());
            string plain = DecryptData(element);
            string text = soapBuffer.X();
            // For a cid: reference DecryptData returns an empty string, so the EncryptedData
            // element is removed from the envelope.
            text = text.Replace(reader.F(element.U(), element.N()), plain);
            soapBuffer.c(text);
            decrypted = true;
            ParseRootSoap();
         }
      }

      /// <summary>
      /// Processes the parsed Security header in a fixed order: UsernameToken, binary tokens, the
      /// EncryptedKey list, decryption around requiredElement, then the envelope, body and Security
      /// EncryptedData, and finally every Signature. Signatures are checked after decryption, so
      /// their digests cover the decrypted text.
      /// </summary>
      public void ProcessSecurityBody()
      {
         // The UsernameToken is checked even when no Security path was found.
         if (usernameTokenPath.S() > 0)
         {
            VerifyUsernameToken();
         }
         // Without a Security path there are no tokens, keys or signatures to process.
         if (securityPath.S() <= 0)
         {
            return;
         }
         // Token lists are rebuilt from this message, replacing anything left from earlier work.
         tokenIds.Clear();
         tokenValueTypes.Clear();
         tokenValues.Clear();
         ObjectList2 tokens = XmlHelper.l(reader.qy(securityPath.b()), "BinarySecurityToken", WsseNs);
         for (int index = 0; index < tokens.Count; index++)
         {
            XmlElement token = (XmlElement)tokens[index];
            tokenIds.Add(XmlHelper.X(token, "Id", WsuNs));
            tokenValueTypes.Add(XmlHelper.c(token, "ValueType"));
            tokenValues.Add(token.Cb());
         }
         // One slot per EncryptedKey, with a null key and a positional XPath; for example, the
         // third key gets the Security path followed by /EncryptedKey[3].
         encryptedKeyIds.Clear();
         decryptedKeys.Clear();
         encryptedKeyPaths.Clear();
         ObjectList2 keys = XmlHelper.l(reader.qy(securityPath.b()), "EncryptedKey", XencNs);
         for (int index = 0; index < keys.Count; index++)
         {
            XmlElement encryptedKey = (XmlElement)keys[index];
            string keyPath = securityPath.b() + "/EncryptedKey[" + (index + 1) + "]";
            encryptedKeyPaths.Add(keyPath);
            encryptedKeyIds.Add(XmlHelper.c(encryptedKey, "Id"));
            decryptedKeys.Add(null);
         }
         // When requiredElement is absent, the EncryptedData elements under its parent are
         // decrypted; if it is still absent, decoding stops with 1201. After that, anything still
         // encrypted inside it is decrypted.
         if (!StringHelper2.Ha(requiredElement))
         {
            if (!reader.qh(requiredElement))
            {
               LogDebug("The " + requiredElement + "is not found, let's try decrypt it");
               // The loop strips trailing / characters first: for /a/b/ LastIndexOf gives 4, which
               // equals Length - 1, so the final / is removed before the parent is taken.
               string parentPath = requiredElement;
               int slash = parentPath.LastIndexOf("/", StringComparison.Ordinal);
               while (slash == parentPath.Length - 1)
               {
                  parentPath = StringHelper2.Cg(parentPath, 0, slash);
                  slash = parentPath.LastIndexOf("/", StringComparison.Ordinal);
               }
               string parent = "";
               if (slash >= 0)
               {
                  parent = StringHelper2.Cg(parentPath, 0, slash);
               }
               // When no parent remains, the decryption attempt and the 1201 check are skipped and
               // the code goes straight to DecryptElementTree.
               if (!StringHelper2.Ha(parent))
               {
                  DecryptAll(parent + "/EncryptedData");
                  if (!reader.qh(requiredElement))
                  {
                     LogDebug("Cannot decrypt for " + requiredElement + " node");
                     throw new PgpException(1201, "There is no " + requiredElement + " element.");
                  }
               }
            }
            // The returned text is used only for the debug log.
            string decryptedHeader = DecryptElementTree(requiredElement);
            if (logLevel >= 2)
            {
               LogDebug("decryptedHeader:" + decryptedHeader);
            }
         }
         // Encrypted elements directly under the envelope, under Body and inside the Security
         // header are decrypted in that order, each as a separate DecryptAll pass.
         DecryptAll("/Envelope/EncryptedData");
         DecryptAll("/Envelope/Body/EncryptedData");
         DecryptAll(securityPath.b() + "/EncryptedData");
         if (logLevel >= 2 && logger != null)
         {
            logger.R(".decrypted", soapBuffer.b());
         }
         // Security children are scanned again after decryption, since decryption may have added
         // elements such as a Signature.
         reader.qR(securityPath.b());
         extraHeaderElements.Clear();
         verifiedRefIds.Clear();
         verifiedDigests.Clear();
         int signatureCount = 0;
         PgpException error = null;
         // Every Signature is checked even after one fails; Security children that are not tokens,
         // keys or encrypted data are stored in extraHeaderElements.
         for (int index = 0; index < reader.nA(); index++)
         {
            XmlElement child = (XmlElement)reader.YI()[index];
            if (child.q("Signature"))
            {
               signatureCount++;
               // Signatures are addressed by their count among Security children; the first is
               // /Signature[1].
               string signaturePath = securityPath.b() + "/Signature[" + signatureCount + "]";
               try
               {
                  VerifySignature(child, signaturePath);
                  verified = true;
               }
               catch (Exception ex)
               {
                  // Only the first failure is kept and rethrown after the loop, while verified
                  // stays true if any other Signature passed.
                  if (error == null)
                  {
                     error = new PgpException(ex);
                  }
               }
            }
            else if (!child.q("BinarySecurityToken") && !child.q("EncryptedKey") && !child.q("EncryptedData"))
            {
               // The raw text of the element is kept so it can be inspected or sent again in an
               // outgoing message.
               extraHeaderElements.Add(reader.F(child.U(), child.N()));
            }
         }
         if (error != null)
         {
            throw error;
         }
      }

      /// <summary>
      /// Finds a MIME part by content id in three stages: the root part, the parts already stored,
      /// then new parts read one by one from the shared mimeReader. Returns null when the stream
      /// runs out of parts. Parts read along the way are stored in parts, so their contents stay
      /// available later.
      /// </summary>
      public MimePart3 FindPartById(string contentId)
      {
         // The root part is checked first, since it is not kept in parts when it is read.
         if (rootPart != null && rootPart.MD(contentId))
         {
            return rootPart;
         }
         for (int index = 0; index < parts.Count; index++)
         {
            MimePart3 existing = (MimePart3)parts[index];
            if (existing.MD(contentId))
            {
               return existing;
            }
            // Any stored part whose content was not yet read is read now, to move the shared
            // stream past it before new headers are read.
            if (!existing.E())
            {
               try
               {
                  ReadPartContent(existing, mimeReader, boundary);
               }
               catch (IOException ex)
               {
                  Fail(1224, ex);
               }
            }
         }
         // New parts are read until the id matches or ReadNextPartHeaders reports the end.
         while (true)
         {
            MimePart3 part = null;
            bool release = true;
            try
            {
               part = new MimePart3();
               part.D(canonicalRoot.b());
               // No more headers, or headers that fail to parse: the search ends with null and the
               // new part is released in finally.
               if (!(ReadNextPartHeaders() && ParsePartHeaders(part)))
               {
                  return null;
               }
               ReadPartContent(part, mimeReader, boundary);
               // While the root is still being searched for, the root part is not added to parts;
               // every other part is stored.
               if (!(rootPart == null && part.MD(rootContentId.b())))
               {
                  parts.Add(part);
                  release = false;
               }
               // A matching part is returned and not released, whether or not it was also stored
               // in parts.
               if (part.MD(contentId))
               {
                  release = false;
                  return part;
               }
            }
            catch (IOException ex)
            {
               Fail(1224, ex);
            }
            finally
            {
               // Parts neither stored nor returned are released, including when an IOException is
               // turned into error 1224.
               if (release && part != null)
               {
                  part.kr();
               }
            }
         }
      }

      public string GetHeaderText()
      {
         return headerBuffer.X();
      }

      /// <summary>
      /// Stores the header text in the message encoding and takes its id from the root element's
      /// Id, ID or id attribute, tried in that order; when the Ha test on header holds, headerId is
      /// left unchanged.
      /// </summary>
      public void SetHeaderText(string header)
      {
         headerBuffer.W(encoding);
         headerBuffer.c(header);
         if (StringHelper2.Ha(header))
         {
            return;
         }
         DavXmlReader headerReader = new DavXmlReader(null, new object());
         headerReader.qm(true);
         headerReader.due(header);
         string id = XmlHelper.c(headerReader.qy("/"), "Id");
         if (StringHelper2.Ha(id))
         {
            id = XmlHelper.c(headerReader.qy("/"), "ID");
         }
         if (StringHelper2.Ha(id))
         {
            id = XmlHelper.c(headerReader.qy("/"), "id");
         }
         SetRootSoapId(id);
      }

      public string GetBodyText()
      {
         return bodyBuffer.X();
      }

      public byte[] GetBodyBytes()
      {
         return bodyBuffer.b();
      }

      /// <summary>
      /// The encoding is set before the text is stored so GetBodyBytes returns it in the message
      /// encoding.
      /// </summary>
      public void SetRootSoapText(string value)
      {
         bodyBuffer.W(encoding);
         bodyBuffer.c(value);
      }

      public void SetRootSoapBytes(byte[] value)
      {
         bodyBuffer.W(encoding);
         bodyBuffer.Y(value);
      }

      public void CopyMessageStream(TextBuilder2 target)
      {
         target.ym(securityPath);
      }

      public void SetCanonicalRoot(string value)
      {
         canonicalRoot.V(value);
      }

      public string GetHeaderId()
      {
         return headerId.b();
      }

      public void SetRootSoapId(string value)
      {
         headerId.V(value);
      }

      public string GetSoapPrefix()
      {
         return soapPrefix;
      }

      public void SetSoapPrefix(string value)
      {
         soapPrefix = value;
      }

      public int GetSoapVersion()
      {
         return soapVersion;
      }

      public void SetSoapVersion(int value)
      {
         soapVersion = value;
      }

      public void SetDigestAlgorithm(string value)
      {
         if (value.StartsWith("http://", StringComparison.Ordinal))
         {
            digestAlgorithm = value;
         }
         else
         {
            TextBuilder2 uri = new TextBuilder2();
            CipherProcessorBase processor = new CipherProcessorBase(null, new object());
            processor.b(value, uri);
            digestAlgorithm = uri.b();
         }
      }

      public string GetDigestAlgorithm()
      {
         return digestAlgorithm;
      }

      public string GetSignatureAlgorithm()
      {
         return signatureAlgorithm;
      }

      public void SetSignatureAlgorithm(string value)
      {
         string name = value;
         if (name.StartsWith("http://", StringComparison.Ordinal))
         {
            signatureAlgorithm = name;
            return;
         }
         // Lowercasing lets SHA256 and sha256 match the same test; values matching none of the
         // tests reach the translation step unchanged apart from case.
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
         TextBuilder2 uri = new TextBuilder2();
         CipherProcessorBase processor = new CipherProcessorBase(null, new object());
         processor.X(name, uri);
         // No URI means the algorithm is unsupported; the stored value is left unchanged when this
         // throws.
         if (uri.S() == 0)
         {
            throw new PgpException(601, "Unsupported signature algorithm.");
         }
         signatureAlgorithm = uri.b();
      }

      public string GetDigestSignatureMethod()
      {
         return signatureDigestMethod;
      }

      /// <summary>
      /// The raw value is kept when CipherProcessorBase.b yields nothing, so both names and URIs
      /// are accepted.
      /// </summary>
      public void SetDigestSignatureMethod(string value)
      {
         signatureDigestMethod = value;
         CipherProcessorBase processor = new CipherProcessorBase();
         TextBuilder2 name = new TextBuilder2();
         processor.b(value, name);
         if (name.S() > 0)
         {
            signatureDigestMethod = name.b();
         }
      }

      public Certificate GetRecipientCert()
      {
         return recipientCertificate;
      }

      public void SetRecipientCert(Certificate value)
      {
         recipientCertificate = value;
      }

      /// <summary>
      /// Despite its name, this returns encryptHeader, which BuildMessage uses to decide whether to
      /// encrypt the header payload.
      /// </summary>
      public bool GetSignatureAlgorithmFlag()
      {
         return encryptHeader;
      }

      public void SetSignatureAlgorithmFlag(bool value)
      {
         encryptHeader = value;
      }

      public bool IsEncryptBody()
      {
         return encryptBody;
      }

      /// <summary>
      /// Digests canonical text that has already been transformed; document is used only to check
      /// that id occurs once, and a duplicate fails with 1226.
      /// </summary>
      private string ComputeReferenceDigest(string document, string id, string transformed, string digestMethod)
      {
         LogDebug("RefDigest, rid=" + id);
         // The uniqueness check is skipped when the Ha test on id holds.
         if (!StringHelper2.Ha(id))
         {
            DigestCalculator checker = new DigestCalculator(null, base.W());
            checker.qm(true);
            checker.S(id);
            checker.duf(document);
            if (checker.S())
            {
               Fail(1226, "Duplicated id found: " + id);
            }
         }
         LogDebug("RefDigest, transformedref=" + transformed);
         string hash = null;
         try
         {
            // The transformed text is converted to bytes in the message encoding, and the hash
            // name is taken from digestMethod after its #.
            hash = XmlHelper.b(StringHelper2.Gf(transformed, encoding), StringHelper2.Gb(digestMethod, digestMethod.IndexOf('#') + 1));
         }
         catch (CryptographicException ex)
         {
            Fail(1237, ex);
         }
         LogDebug("RefDigest, hash=" + hash);
         return hash;
      }

      /// <summary>
      /// Like ComputeReferenceDigest, but it applies the canonicalization itself through
      /// XmlHelper.F, using the Id selector first and the lowercase id selector when the first
      /// yields nothing. BuildMessage uses it for outgoing references.
      /// </summary>
      private string ComputeDigest(string document, string id, string transform, string prefixList, string digestMethod)
      {
         LogDebug("RefDigest, rid=" + id);
         LogDebug("RefDigest, transform=" + transform);
         LogDebug("RefDigest, pref=" + prefixList);
         if (!StringHelper2.Ha(id))
         {
            DigestCalculator checker = new DigestCalculator(null, base.W());
            checker.qm(true);
            checker.S(id);
            checker.duf(document);
            if (checker.S())
            {
               Fail(1226, "Duplicated id found: " + id);
            }
         }
         // Both selector spellings are tried, so elements carrying either Id or id can be
         // referenced.
         string transformed = XmlHelper.F(document, "@Id=" + id, transform, prefixList);
         if (StringHelper2.Ha(transformed))
         {
            transformed = XmlHelper.F(document, "@id=" + id, transform, prefixList);
         }
         LogDebug("RefDigest, transformedref=" + transformed);
         string hash = null;
         try
         {
            hash = XmlHelper.b(StringHelper2.Gf(transformed, encoding), StringHelper2.Gb(digestMethod, digestMethod.IndexOf('#') + 1));
         }
         catch (CryptographicException ex)
         {
            Fail(1237, ex);
         }
         LogDebug("RefDigest, hash=" + hash);
         return hash;
      }

      /// <summary>
      /// Canonicalizes the SignedInfo under signaturePath in the current soapBuffer. With
      /// signMethod passing the Ha test it returns that canonical text for verification; otherwise
      /// it returns the signature computed with cert, and a signing error becomes 1233.
      /// </summary>
      private string SignSignedInfo(string transform, string prefixList, string signaturePath, string signMethod, string digestMethod, Certificate cert)
      {
         LogDebug("TransformSignature, transform=" + transform);
         LogDebug("TransformSignature, pref=" + prefixList);
         LogDebug("TransformSignature, path2Signature=" + signaturePath);
         LogDebug("TransformSignature, signMethod=" + signMethod);
         string transformed = XmlHelper.F(soapBuffer.X(), signaturePath + "/SignedInfo", transform, prefixList);
         LogDebug("TransformSignature, transformedSig=" + transformed);
         // VerifySignature passes an empty method and gets the canonical text;
         // InsertSignatureValue passes signatureAlgorithm and gets the signature.
         if (StringHelper2.Ha(signMethod))
         {
            return transformed;
         }
         try
         {
            return XmlHelper.t(transformed, cert, signMethod, digestMethod);
         }
         catch (Exception ex)
         {
            // Fail always throws; the return below only satisfies the compiler.
            Fail(1233, ex);
            return "";
         }
      }

      /// <summary>
      /// Concatenates the nonce bytes, the Created text and the secret, in that order, and stores
      /// their SHA1 hash computed by XmlHelper.b in result; the order has to match on both sides.
      /// </summary>
      private static void ComputePasswordDigest(byte[] nonce, string created, string secret, TextBuilder2 result)
      {
         TextBuilder2 input = new TextBuilder2();
         input.U(nonce);
         input.U(StringHelper2.aY(created));
         input.U(StringHelper2.aY(secret));
         result.V(XmlHelper.b(input.Y(), "SHA1"));
      }

      /// <summary>
      /// Writes a UsernameToken with a generated wsu:Id. With passwordType 0 it writes a Nonce
      /// (when enabled), a Created time and a PasswordDigest computed from them; with any other
      /// type the password is written as PasswordText.
      /// </summary>
      private void WriteUsernameToken(TextBuilder2 output)
      {
         output.R(XmlHelper.A("<{0}:UsernameToken {1}:Id=\"{2}\">", wssePrefix, wsuPrefix, XmlHelper.U()));
         if (!StringHelper2.Ha(GetUsername()))
         {
            output.R(XmlHelper.m("<{0}:Username>{1}</{0}:Username>", wssePrefix, GetUsername()));
         }
         string passwordValue = GetPassword();
         string typeUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordText";
         // Zero, the default, selects the digest form; the Type URI is switched to PasswordDigest
         // before the digest is computed.
         if (passwordType == 0)
         {
            typeUri = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
            byte[] nonce = CryptoSettings.a;
            if (nonceEnabled)
            {
               // The 16 random nonce bytes are written in their text form and the same bytes go
               // into the digest.
               nonce = RandomSource.CW(16);
               string nonceText = StringHelper2.UQ(nonce);
               output.R(XmlHelper.A("<{0}:Nonce EncodingType=\"{1}\">{2}</{0}:Nonce>", wssePrefix, Base64BinaryType, nonceText));
            }
            // The same Created value is written and hashed, so the receiver can recompute the
            // digest.
            string created = XmlHelper.c();
            output.R(XmlHelper.m("<{0}:Created>{1}</{0}:Created>", wsuPrefix, created));
            try
            {
               TextBuilder2 digest = new TextBuilder2();
               ComputePasswordDigest(nonce, created, passwordValue, digest);
               passwordValue = digest.b();
            }
            catch (CryptographicException ex)
            {
               Fail(1237, ex);
            }
         }
         // For the digest form this writes the computed digest, not the plain password.
         output.R(XmlHelper.A("<{0}:Password Type=\"{1}\">{2}</{0}:Password>", wssePrefix, typeUri, passwordValue));
         output.R(XmlHelper.J("</{0}:UsernameToken>", wssePrefix));
      }

      private bool HasRecipientCertificates()
      {
         return recipientCertificates != null && recipientCertificates.Count > 0;
      }

      /// <summary>
      /// Writes the envelope into soapBuffer. With bodyId null it is the first pass: it writes an
      /// unsigned envelope, computes reference digests over it, builds signatures, encryption and
      /// tokens into a Security header, and calls itself with that header and the same ids. With
      /// bodyId set it is the second pass: it writes the final envelope and inserts the signature
      /// values.
      /// </summary>
      private void BuildMessage(string securityHeader, string encryptedHeader, string encryptedBody, string envelopeHeaderId, string bodyId)
      {
         // The writer writes into a TransformStream; its output is copied into soapBuffer once the
         // document is complete.
         TransformStream output = new TransformStream(canonicalRoot.b(), "");
         writer.SetOutputStream(output.F());
         writer.WriteStartDocument("1.0", true, false);
         // soapPrefix is restored to soapenv when Ha holds for it, so the envelope always gets a
         // usable prefix.
         if (StringHelper2.Ha(soapPrefix))
         {
            SetSoapPrefix("soapenv");
         }
         // mustUnderstand defaults to true for SOAP 1.2 and 1 for SOAP 1.1; a configured
         // mustUnderstand value replaces either.
         string mustUnderstandValue = "true";
         if (soapVersion == 1)
         {
            mustUnderstandValue = "1";
         }
         if (!StringHelper2.Ha(mustUnderstand))
         {
            mustUnderstandValue = mustUnderstand;
         }
         // securityStartWithRole also carries the role attribute when a role is set and is used
         // for the Security element holding the UsernameToken; securityStart has no role and opens
         // the main Security element.
         string securityStartWithRole = XmlHelper.t("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\" >", WsseNs, WsuNs, soapPrefix, wssePrefix, wsuPrefix, mustUnderstandValue);
         if (!StringHelper2.Ha(role))
         {
            securityStartWithRole = XmlHelper.t("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\" {2}:role=\"" + role + "\">", WsseNs, WsuNs, soapPrefix, wssePrefix, wsuPrefix, mustUnderstandValue);
         }
         string securityStart = XmlHelper.t("<{3}:Security xmlns:{3}=\"{0}\" xmlns:{4}=\"{1}\" {2}:mustUnderstand=\"{5}\">", WsseNs, WsuNs, soapPrefix, wssePrefix, wsuPrefix, mustUnderstandValue);
         string securityEnd = "</" + wssePrefix + ":Security>";
         // soapVersion 2 writes the SOAP 1.2 namespace and any other value the SOAP 1.1 namespace.
         string envelopeNs = soapVersion == 2 ? "http://www.w3.org/2003/05/soap-envelope" : "http://schemas.xmlsoap.org/soap/envelope/";
         writer.WriteStartElement(soapPrefix + ":Envelope", envelopeNs);
         // The xsd and xsi declarations written here are why the default InclusiveNamespaces lists
         // name those two prefixes.
         writer.WriteAttributeString("xmlns:xsd", "", "http://www.w3.org/1999/XMLSchema");
         writer.WriteAttributeString("xmlns:xsi", "", "http://www.w3.org/1999/XMLSchema-instance");
         writer.WriteAttributeString("xmlns:" + dsPrefix, "", DsigNs);
         writer.WriteAttributeString("xmlns:" + xencPrefix, "", XencNs);
         writer.WriteStartElement(soapPrefix + ":Header", envelopeNs);
         // The first pass generates the Header id, and the second pass receives the same id, so
         // the envelope keeps the same Header id in both passes.
         if (StringHelper2.Ha(envelopeHeaderId))
         {
            envelopeHeaderId = XmlHelper.U();
         }
         writer.WriteAttributeString(wsuPrefix + ":Id", WsuNs, envelopeHeaderId);
         if (!StringHelper2.Ha(securityHeader))
         {
            writer.WriteRaw(securityHeader);
         }
         // An encrypted header, when present, replaces the plain header payload.
         if (!StringHelper2.Ha(encryptedHeader))
         {
            writer.WriteRaw(encryptedHeader);
         }
         else if (headerBuffer.O() > 0)
         {
            writer.WriteRaw(XmlHelper.W(headerBuffer.X(), "/", true));
         }
         writer.WriteEndElement();
         writer.WriteStartElement(soapPrefix + ":Body", envelopeNs);
         // A null bodyId marks the first pass; the generated id is passed into the second pass so
         // the Body reference digest stays valid.
         bool firstPass = false;
         if (StringHelper2.Ha(bodyId))
         {
            bodyId = XmlHelper.U();
            firstPass = true;
         }
         // A null signing certificate means the message is not signed, which BuildMessage uses to
         // skip references and, with excludeBodyIdForUnsigned, to omit the Body id.
         Certificate signingCert = ResolveSigningCertificate();
         bool hasBodyChildId = !StringHelper2.Ha(bodyChildId);
         bool writeBodyId = true;
         // The Body's own wsu:Id is left out only when excludeBodyIdForUnsigned is on and either a
         // child id is the signature target or nothing is signed.
         if (excludeBodyIdForUnsigned && (hasBodyChildId || signingCert == null))
         {
            writeBodyId = false;
         }
         if (writeBodyId)
         {
            writer.WriteAttributeString(wsuPrefix + ":Id", WsuNs, bodyId);
         }
         // Encrypted body data replaces the plain body payload.
         if (!StringHelper2.Ha(encryptedBody))
         {
            writer.WriteRaw(encryptedBody);
         }
         else if (bodyBuffer.O() > 0)
         {
            writer.WriteRaw(XmlHelper.W(bodyBuffer.X(), "/", true));
         }
         writer.WriteEndElement();
         writer.WriteEndElement();
         writer.WriteEndDocument();
         // soapBuffer is cleared and given the message encoding before the written document is
         // copied into it.
         soapBuffer.l();
         soapBuffer.W(encoding);
         output.X(soapBuffer);
         output.m();
         // Second pass: the final text is reparsed and each Signature's SignatureValue is computed
         // over its SignedInfo and spliced in; then the method returns.
         if (!firstPass)
         {
            reader.dnv();
            reader.qm(true);
            reader.duf(soapBuffer.X());
            LogDebug("WSSE Header:");
            LogDebug(securityHeader);
            // Signature[1] is signed with the resolved signing certificate, and Signature[2] only
            // when a second signing certificate exists.
            string firstSignaturePath = "/Envelope/Header/Security/Signature[1]";
            if (reader.qh(firstSignaturePath))
            {
               InsertSignatureValue(firstSignaturePath, signingCert);
            }
            if (secondSigningCertificate != null)
            {
               string secondSignaturePath = "/Envelope/Header/Security/Signature[2]";
               if (reader.qh(secondSignaturePath))
               {
                  InsertSignatureValue(secondSignaturePath, secondSigningCertificate);
               }
            }
            LogInfo("Root Soap:");
            LogInfo(soapBuffer.X());
            if (IsLogEnabled("OutgoingMessage"))
            {
               logger.R(".oeb", soapBuffer.b());
            }
            return;
         }

         LogDebug("Raw soap content:");
         LogDebug(soapBuffer.X());
         // The first pass rebuilds the token lists, so ids from an earlier message do not leak
         // into this header.
         tokenIds.Clear();
         tokenValueTypes.Clear();
         tokenValues.Clear();
         string timestamp = "";
         string timestampId = "";
         // A positive TTL creates the Timestamp text and its id, both used below for the reference
         // and the header.
         if (securityTtl > 0)
         {
            timestampId = XmlHelper.U();
            timestamp = XmlHelper.E(securityTtl, wsuPrefix, timestampId);
         }
         string signature = null;
         string secondSignature = "";
         ObjectList2 references = new ObjectList2();
         int signingTokenIndex = -1;
         int secondTokenIndex = -1;
         // References are computed only when a signing certificate resolved; otherwise attachments
         // are flagged as unsigned.
         if (signingCert != null)
         {
            string c14n = ExcC14nNs;
            // The Timestamp is not yet in the first-pass document, so its digest is taken over a
            // copy with a Security element holding it inserted into the Header.
            if (!StringHelper2.Ha(timestamp) && signTtl)
            {
               string prefixes = buildInclusiveNamespaces ? "xsd xsi" : "";
               string securityXml = securityStart + timestamp + securityEnd;
               string document = XmlHelper.t(soapBuffer.J(), "/Envelope/Header", securityXml);
               string digest = ComputeDigest(document, timestampId, c14n, prefixes, digestAlgorithm);
               references.Add(BuildReference("#" + timestampId, c14n, prefixes, digest));
            }
            // The header payload is signed through its own id, taken from the first-pass document.
            if (signHeader && headerBuffer.O() > 0)
            {
               string prefixes = buildInclusiveNamespaces ? "xsd xsi" : "";
               string id = GetHeaderId();
               string digest = ComputeDigest(soapBuffer.X(), id, c14n, prefixes, digestAlgorithm);
               references.Add(BuildReference("#" + id, c14n, prefixes, digest));
            }
            // The Body prefix list is signatureNamespaces plus xsd xsi; for signatureNamespaces
            // ns1 it is ns1 xsd xsi, and it is empty when buildInclusiveNamespaces is off.
            string bodyPrefixes = signatureNamespaces;
            if (!StringHelper2.Ha(signatureNamespaces))
            {
               bodyPrefixes += " ";
            }
            bodyPrefixes += "xsd xsi";
            if (!buildInclusiveNamespaces)
            {
               bodyPrefixes = "";
            }
            // With bodyChildId set, the reference points at that child instead of at the Body
            // element.
            string bodyRef = bodyChildId;
            if (!hasBodyChildId)
            {
               bodyRef = bodyId;
            }
            string bodyDigest = ComputeDigest(soapBuffer.X(), bodyRef, c14n, bodyPrefixes, digestAlgorithm);
            references.Add(BuildReference("#" + bodyRef, c14n, bodyPrefixes, bodyDigest));
            // Attachments for which part.kk() holds get a cid: reference whose transform comes
            // from part.m(), and the hash name after the # in digestAlgorithm.
            for (int index = 0; index < parts.Count; index++)
            {
               MimePart3 part = (MimePart3)parts[index];
               if (part.kk())
               {
                  TextBuilder2 partId = new TextBuilder2();
                  part.l(partId);
                  part.Mb(StringHelper2.Gb(digestAlgorithm, digestAlgorithm.IndexOf("#", StringComparison.Ordinal) + 1));
                  TextBuilder2 partDigest = new TextBuilder2();
                  try
                  {
                     part.D(canonicalRoot.b());
                     part.I(partDigest, true, (TextBuilder2)null, !canonicalizeAttachments);
                  }
                  catch (IOException ex)
                  {
                     Fail(1224, ex);
                  }
                  // The attachment's digest is turned into text by StringHelper2.UQ, and MR(true)
                  // is set on the part.
                  references.Add(BuildReference("cid:" + partId.b(), part.m(), "", StringHelper2.UQ(partDigest.Y())));
                  part.MR(true);
               }
            }
            // Each extra Security element is signed on its own text. One without an Id gets a
            // generated wsu:Id, and the changed text is stored back so the element written later
            // carries the same id that the reference uses.
            for (int index = 0; index < extraHeaderElements.Count; index++)
            {
               string element = (string)extraHeaderElements[index];
               if (StringHelper2.Ha(element))
               {
                  continue;
               }
               DavXmlReader elementReader = new DavXmlReader(null, base.x);
               elementReader.qm(true);
               elementReader.due(element);
               // The element's own Id attribute is read first; a new one is added only when none
               // is found.
               string elementId = XmlHelper.c(elementReader.qy("/"), "Id");
               if (StringHelper2.Ha(elementId))
               {
                  elementId = XmlHelper.U();
                  element = XmlHelper.t(element, "/", "Id", WsuNs, wsuPrefix, elementId);
                  extraHeaderElements.I(element, index);
               }
               string prefixes = buildInclusiveNamespaces ? "xsd xsi" : "";
               string digest = ComputeDigest(element, elementId, c14n, prefixes, digestAlgorithm);
               references.Add(BuildReference("#" + elementId, c14n, prefixes, digest));
            }
         }
         else
         {
            // In an unsigned message every attachment gets MR(false).
            for (int index = 0; index < parts.Count; index++)
            {
               MimePart3 part = (MimePart3)parts[index];
               part.MR(false);
            }
         }
         // A Signature is built only when at least one reference exists; its value is left empty
         // here and filled in the second pass.
         if (references.Count > 0)
         {
            string keyInfoId = XmlHelper.U();
            string tokenReferenceId = "STR-" + XmlHelper.U();
            string tokenId = "";
            string secondTokenId = "";
            // Formats 1 and 3 put the signing certificate in a BinarySecurityToken and remember
            // its index so it is written right before the Signature; format 3 stores a PKCS#7
            // chain instead of one certificate.
            if (GetSigningTokenFormat() == 1)
            {
               tokenId = XmlHelper.U();
               AddBinaryToken(tokenId, X509v3Type, signingCert);
               signingTokenIndex = tokenIds.Count - 1;
               if (secondSigningCertificate != null)
               {
                  secondTokenId = XmlHelper.U();
                  AddBinaryToken(secondTokenId, X509v3Type, secondSigningCertificate);
                  secondTokenIndex = tokenIds.Count - 1;
               }
            }
            else if (GetSigningTokenFormat() == 3)
            {
               tokenId = XmlHelper.U();
               AddBinaryToken(tokenId, X509PkiPathType, signingCert);
               signingTokenIndex = tokenIds.Count - 1;
               if (secondSigningCertificate != null)
               {
                  secondTokenId = XmlHelper.U();
                  AddBinaryToken(secondTokenId, X509PkiPathType, secondSigningCertificate);
                  secondTokenIndex = tokenIds.Count - 1;
               }
            }
            // keyInfo refers to the token by #tokenId for formats 1 and 3, or describes the
            // certificate directly for formats 0 and 2.
            string keyInfo = BuildKeyInfo(GetSigningTokenFormat(), keyInfoId, tokenReferenceId, signingCert, "#" + tokenId);
            string prefixes = signatureNamespaces;
            if (!StringHelper2.Ha(signatureNamespaces))
            {
               prefixes += " ";
            }
            // SignedInfo's prefix list also includes the SOAP prefix; with defaults it reads
            // soapenv xsd xsi. InsertSignatureValue builds the same list, so the canonical form
            // matches.
            prefixes = prefixes + soapPrefix + " xsd xsi";
            if (!buildInclusiveNamespaces)
            {
               prefixes = "";
            }
            string signatureId = XmlHelper.U();
            signature = BuildSignature(signatureId, prefixes, references, "", keyInfo);
            // The second Signature repeats the same references under its own id, with a KeyInfo
            // for the second certificate.
            if (secondSigningCertificate != null)
            {
               string secondKeyInfo = BuildKeyInfo(GetSigningTokenFormat(), keyInfoId, tokenReferenceId, secondSigningCertificate, "#" + secondTokenId);
               string secondSignatureId = XmlHelper.U();
               secondSignature = BuildSignature(secondSignatureId, prefixes, references, "", secondKeyInfo);
            }
         }

         ObjectList2 attachmentReferences = new ObjectList2();
         ObjectList2 encryptedKeys = new ObjectList2();
         ObjectList2 encryptionTokenIndexes = new ObjectList2();
         string encryptedHeaderXml = null;
         string encryptedBodyXml = null;
         // Encryption runs when there is a recipient key store or at least one recipient
         // certificate; the key store takes priority and only the first certificate is used.
         if (HasRecipientCertificates() || !StringHelper2.Ha(GetRecipientKey()))
         {
            bool encrypted = false;
            Certificate recipientCert = null;
            KeyMaterial recipientKeyMaterial = new KeyMaterial();
            // A recipient key store supplies the public key for agreement, and no certificate is
            // used.
            if (!StringHelper2.Ha(GetRecipientKey()))
            {
               CertificateKeyStore store = new CertificateKeyStore();
               store.LoadFromBase64(GetRecipientKey());
               EcKey publicKey = store.ExportEdDsaKey();
               recipientKeyMaterial.U(publicKey, false);
            }
            else if (HasRecipientCertificates())
            {
               recipientCert = (Certificate)recipientCertificates[0];
            }
            ByteBuffer3 symmetricKey = new ByteBuffer3();
            ByteBuffer3 wrappedKey = new ByteBuffer3();
            KeyMaterial ephemeralKey = new KeyMaterial();
            try
            {
               // One symmetric key encrypts the header, the body and every attachment; any error
               // while generating it becomes 1235.
               GenerateSymmetricKey(symmetricKey, recipientCert, recipientKeyMaterial, wrappedKey, ephemeralKey);
               if (logLevel >= 2)
               {
                  LogDebug("Generated symmetric key.");
               }
            }
            catch (Exception ex)
            {
               Fail(1235, ex);
            }
            // The header and body payloads are passed through XmlHelper.W and converted to bytes
            // in the message encoding before encryption.
            if (GetSignatureAlgorithmFlag() && headerBuffer.O() > 0)
            {
               encryptedHeaderXml = XmlHelper.c(StringHelper2.Gf(XmlHelper.W(headerBuffer.X(), "/", true), encoding), encryptionAlgorithm, symmetricKey);
               encrypted = true;
            }
            if (IsEncryptBody() && bodyBuffer.O() > 0)
            {
               encryptedBodyXml = XmlHelper.c(StringHelper2.Gf(XmlHelper.W(bodyBuffer.X(), "/", true), encoding), encryptionAlgorithm, symmetricKey);
               encrypted = true;
            }
            for (int index = 0; index < parts.Count; index++)
            {
               MimePart3 part = (MimePart3)parts[index];
               // This repeats the outer condition, so every attachment is encrypted whenever
               // encryption runs.
               if (HasRecipientCertificates() || !StringHelper2.Ha(GetRecipientKey()))
               {
                  part.MW(true);
                  try
                  {
                     part.D(symmetricKey, encryptionAlgorithm);
                  }
                  catch (IOException ex)
                  {
                     Fail(1224, ex);
                  }
                  encrypted = true;
               }
            }
            // When something was encrypted, each ciphertext is wrapped as EncryptedData with a
            // fresh id that refers to the single EncryptedKey, and each data id is collected for
            // its ReferenceList.
            if (encrypted)
            {
               string encryptedKeyId = XmlHelper.U();
               List<string> dataReferences = new List<string>();
               if (!StringHelper2.Ha(encryptedHeaderXml))
               {
                  string dataId = XmlHelper.U();
                  encryptedHeaderXml = XmlHelper.E(dataId, encryptionAlgorithm, "#" + encryptedKeyId, encryptedHeaderXml, wssePrefix);
                  dataReferences.Add("#" + dataId);
               }
               if (!StringHelper2.Ha(encryptedBodyXml))
               {
                  string dataId = XmlHelper.U();
                  encryptedBodyXml = XmlHelper.E(dataId, encryptionAlgorithm, "#" + encryptedKeyId, encryptedBodyXml, wssePrefix);
                  dataReferences.Add("#" + dataId);
               }
               for (int index = 0; index < parts.Count; index++)
               {
                  MimePart3 part = (MimePart3)parts[index];
                  // Attachments for which ku() holds get an EncryptedData that refers to the part
                  // by cid:, and the part's content type becomes application/octet-stream.
                  if (part.ku())
                  {
                     TextBuilder2 partId = new TextBuilder2();
                     part.l(partId);
                     string dataId = XmlHelper.U();
                     TextBuilder2 cipher = new TextBuilder2();
                     part.O(cipher);
                     string reference = XmlHelper.X(dataId, encryptionAlgorithm, "#" + encryptedKeyId, cipher.b(), "cid:" + partId.b(), "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Ciphertext-Transform", wssePrefix);
                     part.H("application/octet-stream");
                     attachmentReferences.Add(reference);
                     dataReferences.Add("#" + dataId);
                  }
               }
               TextBuilder2 oaepDigestUri = new TextBuilder2();
               string keyCipher = "";
               // With key wrap, the wrapped key from GenerateSymmetricKey is the cipher value;
               // otherwise the symmetric key is encrypted with the recipient certificate using the
               // OAEP settings.
               if (IsKeyWrapAlgorithm(keyEncryptionAlgorithm))
               {
                  keyCipher = StringHelper2.aU(StringHelper2.G(wrappedKey.c(), false));
               }
               else
               {
                  StreamEncryptor digestResolver = new StreamEncryptor();
                  digestResolver.b(oaepDigest, oaepDigestUri);
                  if (oaepDigestUri.S() == 0)
                  {
                     oaepDigestUri.V("");
                  }
                  // oaepDigest that StreamEncryptor.b cannot translate leaves an empty digest URI.
                  keyCipher = XmlHelper.N(symmetricKey, keyEncryptionAlgorithm, oaepDigestUri.b(), mgfHash, recipientCert, oaepParams);
               }
               string encTokenReferenceId = "STR-" + XmlHelper.U();
               string encTokenId = "";
               // Formats 1 and 3 put the recipient certificate in a BinarySecurityToken; its index
               // is kept so the token is written right before its EncryptedKey.
               if (GetEncryptionTokenFormat() == 1)
               {
                  encTokenId = XmlHelper.U();
                  AddBinaryToken(encTokenId, X509v3Type, recipientCert);
                  encryptionTokenIndexes.Add(tokenIds.Count - 1);
               }
               else if (GetEncryptionTokenFormat() == 3)
               {
                  encTokenId = XmlHelper.U();
                  AddBinaryToken(encTokenId, X509PkiPathType, recipientCert);
                  encryptionTokenIndexes.Add(tokenIds.Count - 1);
               }
               string encKeyInfoId = XmlHelper.U();
               // Key-agreement EncryptedKeys carry AgreementMethod KeyInfo; RSA EncryptedKeys
               // carry a token reference KeyInfo.
               if (IsKeyWrapAlgorithm(keyEncryptionAlgorithm))
               {
                  string encryptedKey = BuildAgreementEncryptedKey(encKeyInfoId, encryptedKeyId, encTokenReferenceId, encTokenId, keyCipher, dataReferences, ephemeralKey, recipientCert, recipientKeyMaterial);
                  encryptedKeys.Add(encryptedKey);
               }
               else
               {
                  string keyInfo = BuildKeyInfo(GetEncryptionTokenFormat(), encKeyInfoId, encTokenReferenceId, recipientCert, "#" + encTokenId);
                  string encryptedKey = XmlHelper.S(encryptedKeyId, keyEncryptionAlgorithm, oaepDigestUri.b(), mgfHash, keyCipher, dataReferences, oaepParams, keyInfo);
                  encryptedKeys.Add(encryptedKey);
               }
            }
         }

         TextBuilder2 usernameSecurity = new TextBuilder2();
         TextBuilder2 usernameToken = new TextBuilder2();
         // A UsernameToken is written when digest mode is enabled or a username is set; it goes in
         // its own Security element, opened with the role-bearing start tag.
         if (IsPasswordDigestEnabled() || !StringHelper2.Ha(GetUsername()))
         {
            if (StringHelper2.Ha(GetPassword()))
            {
               Fail(1241, "Password is empty.");
            }
            // usernameToken may still end up empty, in which case no second Security element is
            // added.
            WriteUsernameToken(usernameToken);
            if (usernameToken.S() > 0)
            {
               usernameSecurity.R(securityStartWithRole);
               usernameSecurity.R(usernameToken.b());
               usernameSecurity.R(securityEnd);
            }
         }
         // The main Security element is filled in a fixed order: Timestamp, extra elements, each
         // token with its EncryptedKey, attachment EncryptedData, then each token with its
         // Signature.
         TextBuilder2 security = new TextBuilder2();
         bool hasContent = false;
         security.R(securityStart);
         if (!StringHelper2.Ha(timestamp))
         {
            security.R(timestamp);
         }
         for (int index = 0; index < extraHeaderElements.Count; index++)
         {
            string element = (string)extraHeaderElements[index];
            if (!StringHelper2.Ha(element))
            {
               security.R(element);
            }
         }
         if (encryptedKeys.Count > 0)
         {
            for (int index = 0; index < encryptedKeys.Count; index++)
            {
               // Encryption tokens come in the order they were added; an index outside the token
               // lists writes no token.
               if (encryptionTokenIndexes.Count > 0)
               {
                  int tokenIndex = 0;
                  if (index < encryptionTokenIndexes.Count)
                  {
                     tokenIndex = (int)encryptionTokenIndexes[index];
                  }
                  if (tokenIndex >= 0 && tokenIndex < tokenIds.Count)
                  {
                     security.R(XmlHelper.H((string)tokenIds[tokenIndex], wssePrefix, wsuPrefix, Base64BinaryType, (string)tokenValueTypes[tokenIndex], (string)tokenValues[tokenIndex]));
                  }
               }
               security.R(encryptedKeys[index].ToString());
               hasContent = true;
            }
         }
         // Attachment EncryptedData elements live inside the Security header, since the
         // attachments themselves hold only ciphertext.
         if (attachmentReferences.Count > 0)
         {
            for (int index = 0; index < attachmentReferences.Count; index++)
            {
               security.R(attachmentReferences[index].ToString());
               hasContent = true;
            }
         }
         // The signing token is written immediately before its Signature, and the second token
         // before the second Signature.
         if (!StringHelper2.Ha(signature))
         {
            if (signingTokenIndex >= 0 && signingTokenIndex < tokenIds.Count)
            {
               security.R(XmlHelper.H((string)tokenIds[signingTokenIndex], wssePrefix, wsuPrefix, Base64BinaryType, (string)tokenValueTypes[signingTokenIndex], (string)tokenValues[signingTokenIndex]));
            }
            security.R(signature);
            if (secondTokenIndex >= 0 && secondTokenIndex < tokenIds.Count)
            {
               security.R(XmlHelper.H((string)tokenIds[secondTokenIndex], wssePrefix, wsuPrefix, Base64BinaryType, (string)tokenValueTypes[secondTokenIndex], (string)tokenValues[secondTokenIndex]));
            }
            security.R(secondSignature);
            hasContent = true;
         }
         security.R(securityEnd);
         // With nothing to sign or encrypt, the main Security element is dropped; a Timestamp then
         // moves into the UsernameToken's Security element, or forms one of its own when there is
         // no token.
         if (!hasContent)
         {
            security.c();
            if (!StringHelper2.Ha(timestamp))
            {
               usernameSecurity.c();
               usernameSecurity.R(securityStartWithRole);
               usernameSecurity.R(timestamp);
               usernameSecurity.R(usernameToken.b());
               usernameSecurity.R(securityEnd);
            }
         }
         // The UsernameToken's Security element follows the main one inside the Header.
         security.R(usernameSecurity.b());
         // Second pass with the ids from this pass, so the written envelope matches the digests
         // computed above.
         BuildMessage(security.ToString(), encryptedHeaderXml, encryptedBodyXml, envelopeHeaderId, bodyId);
      }

      /// <summary>
      /// Computes the signature over the SignedInfo at signaturePath and rebuilds soapBuffer with
      /// the value placed between ds SignatureValue tags. The document is then reparsed so the next
      /// Signature's offsets refer to the new text.
      /// </summary>
      private void InsertSignatureValue(string signaturePath, Certificate cert)
      {
         string prefixes = signatureNamespaces;
         if (!StringHelper2.Ha(signatureNamespaces))
         {
            prefixes += " ";
         }
         prefixes = prefixes + soapPrefix + " xsd xsi";
         if (!buildInclusiveNamespaces)
         {
            prefixes = "";
         }
         // The prefix list is built the same way as in BuildMessage, so the canonical SignedInfo
         // matches what the receiver computes.
         string value = SignSignedInfo(ExcC14nNs, prefixes, signaturePath, signatureAlgorithm, signatureDigestMethod, cert);
         XmlElement valueNode = reader.qy(signaturePath + "/SignatureValue");
         // before is the text up to the start of the SignatureValue element and after is the text
         // from its end; the element itself is rebuilt between them.
         string before = reader.F(0, valueNode.U());
         string text = soapBuffer.X();
         string after = reader.F(valueNode.N(), text.Length);
         ByteBuffer2 result = new ByteBuffer2();
         result.W(encoding);
         result.c(before);
         result.l("<" + dsPrefix + ":SignatureValue>");
         result.l(value);
         result.l("</" + dsPrefix + ":SignatureValue>");
         result.l(after);
         // soapBuffer now refers to a new buffer object.
         soapBuffer = result;
         reader.dnv();
         reader.qm(true);
         reader.duf(soapBuffer.X());
      }

      /// <summary>
      /// Builds a Signature element with exclusive c14n, the configured SignatureMethod, the given
      /// reference elements written raw, a SignatureValue and the KeyInfo, with no whitespace, and
      /// returns it as text.
      /// </summary>
      public string BuildSignature(string id, string prefixList, ObjectList2 references, string signatureValue, string keyInfo)
      {
         TextXmlWriter xml = new TextXmlWriter(null, base.W());
         xml.SetIndentString("");
         xml.SetNewLine("");
         xml.WriteStartElement(dsPrefix + ":Signature", DsigNs);
         xml.WriteAttributeString("Id", "", id);
         xml.WriteStartElement(dsPrefix + ":SignedInfo", DsigNs);
         xml.WriteStartElement(dsPrefix + ":CanonicalizationMethod", DsigNs);
         xml.WriteAttributeString("Algorithm", "", ExcC14nNs);
         if (!StringHelper2.Ha(prefixList))
         {
            xml.WriteStartElement(ecPrefix + ":InclusiveNamespaces", ExcC14nNs);
            xml.WriteAttributeString("PrefixList", "", prefixList);
            xml.WriteEndElement();
         }
         xml.WriteEndElement();
         xml.WriteStartElement(dsPrefix + ":SignatureMethod", DsigNs);
         xml.WriteAttributeString("Algorithm", "", signatureAlgorithm);
         xml.WriteEndElement();
         for (int index = 0; index < references.Count; index++)
         {
            xml.WriteRaw((string)references[index]);
         }
         xml.WriteEndElement();
         xml.WriteStartElement(dsPrefix + ":SignatureValue", DsigNs);
         // BuildMessage passes an empty value here; InsertSignatureValue fills it in later.
         xml.WriteString(signatureValue);
         xml.WriteEndElement();
         xml.WriteRaw(keyInfo);
         xml.WriteEndElement();
         xml.FlushStream();
         return StringHelper2.aH(xml.GetBuffer());
      }

      /// <summary>
      /// Builds one Reference with a single Transform, an optional InclusiveNamespaces list, and
      /// digestAlgorithm as DigestMethod, for the given digest value.
      /// </summary>
      public string BuildReference(string uri, string transform, string prefixList, string digestValue)
      {
         TextXmlWriter xml = new TextXmlWriter(null, base.W());
         xml.SetIndentString("");
         xml.SetNewLine("");
         xml.WriteStartElement(dsPrefix + ":Reference", DsigNs);
         xml.WriteAttributeString("URI", "", uri);
         xml.WriteStartElement(dsPrefix + ":Transforms", DsigNs);
         xml.WriteStartElement(dsPrefix + ":Transform", DsigNs);
         xml.WriteAttributeString("Algorithm", "", transform);
         if (!StringHelper2.Ha(prefixList))
         {
            xml.WriteStartElement(ecPrefix + ":InclusiveNamespaces", ExcC14nNs);
            xml.WriteAttributeString("PrefixList", "", prefixList);
            xml.WriteEndElement();
         }
         xml.WriteEndElement();
         xml.WriteEndElement();
         xml.WriteStartElement(dsPrefix + ":DigestMethod", DsigNs);
         // DigestMethod always names digestAlgorithm, so the digest passed in must have been
         // computed with it.
         xml.WriteAttributeString("Algorithm", "", digestAlgorithm);
         xml.WriteEndElement();
         xml.WriteStartElement(dsPrefix + ":DigestValue", DsigNs);
         xml.WriteString(digestValue);
         xml.WriteEndElement();
         xml.WriteEndElement();
         xml.FlushStream();
         return StringHelper2.aH(xml.GetBuffer());
      }

      /// <summary>
      /// Builds signing KeyInfo for the format. 0 writes issuer, serial and optionally the
      /// certificate; 1 and 3 refer to a BinarySecurityToken by id; 2 uses the certificate's
      /// SubjectKeyIdentifier. Any other format throws.
      /// </summary>
      private string BuildKeyInfo(int format, string keyInfoId, string tokenReferenceId, Certificate cert, string tokenReference)
      {
         if (format == 0)
         {
            TextXmlWriter xml = new TextXmlWriter(null, new object());
            xml.SetIndentString("");
            xml.SetNewLine("");
            xml.WriteStartElement(dsPrefix + ":KeyInfo", DsigNs);
            xml.WriteAttributeString("Id", "", keyInfoId);
            xml.WriteStartElement(wssePrefix + ":SecurityTokenReference", WsseNs);
            xml.WriteAttributeString(wsuPrefix + ":Id", WsuNs, tokenReferenceId);
            WriteX509Data(xml, cert, includeCertificate);
            xml.WriteEndElement();
            xml.WriteEndElement();
            return StringHelper2.aH(xml.GetBuffer());
         }
         if (format == 1)
         {
            return XmlHelper.A(keyInfoId, tokenReferenceId, wssePrefix, wsuPrefix, tokenReference, X509v3Type, includeTokenType);
         }
         if (format == 3)
         {
            return XmlHelper.A(keyInfoId, tokenReferenceId, wssePrefix, wsuPrefix, tokenReference, X509PkiPathType, includeTokenType);
         }
         if (format == 2)
         {
            // Format 2 needs the SubjectKeyIdentifier extension and throws when the certificate
            // has none.
            byte[] ski = cert.LO();
            if (ski == null || ski.Length == 0)
            {
               throw new PgpException("The certificate doesn't contain SUBJECT_KEY_IDENTIFIER extension.");
            }
            string skiText = StringHelper2.UQ(ski);
            return XmlHelper.W(keyInfoId, tokenReferenceId, wssePrefix, wsuPrefix, skiText, includeTokenType);
         }
         throw new PgpException("Not support key format:" + format);
      }

      /// <summary>
      /// Uses key agreement when the Ha test on keyAgreementAlgorithm fails; otherwise XmlHelper.O
      /// generates a random key for encryptionAlgorithm and wrappedKey and ephemeralKey stay
      /// unused.
      /// </summary>
      private void GenerateSymmetricKey(ByteBuffer3 symmetricKey, Certificate recipientCert, KeyMaterial recipientKeyMaterial, ByteBuffer3 wrappedKey, KeyMaterial ephemeralKey)
      {
         if (!StringHelper2.Ha(keyAgreementAlgorithm))
         {
            GenerateAgreedKey(symmetricKey, recipientCert, recipientKeyMaterial, wrappedKey, ephemeralKey);
         }
         else
         {
            XmlHelper.O(encryptionAlgorithm, symmetricKey);
         }
      }

      private static int WrapKeyLength(string algorithm)
      {
         if (StringHelper2.GM(algorithm, ""))
         {
            return 16;
         }
         if (StringHelper2.GM(algorithm, ""))
         {
            return 32;
         }
         if (StringHelper2.GM(algorithm, ""))
         {
            return 24;
         }
         return 0;
      }

      /// <summary>
      /// With key wrap, the length comes from the wrap algorithm; otherwise from the data
      /// encryption algorithm through XmlHelper.N.
      /// </summary>
      private static int GetKeyLength(string keyEncryption, string dataEncryption)
      {
         if (IsKeyWrapAlgorithm(keyEncryption))
         {
            return WrapKeyLength(keyEncryption);
         }
         return XmlHelper.N(dataEncryption);
      }

      /// <summary>
      /// Creates an ephemeral key pair for the recipient's curve, derives a shared key with the
      /// recipient's public key, and either wraps a key of the required length with it or uses the
      /// derived bytes directly. The ephemeral key is returned so it can be written into
      /// OriginatorKeyInfo.
      /// </summary>
      private void GenerateAgreedKey(ByteBuffer3 symmetricKey, Certificate recipientCert, KeyMaterial recipientKeyMaterial, ByteBuffer3 wrappedKey, KeyMaterial ephemeralKey)
      {
         KeyMaterial peerKey = new KeyMaterial();
         CryptoContext context = new CryptoContext(null, new object());
         // A certificate gives both the peer key and the curve, after the same fzs 3 or 4
         // conversions as on decryption; a conversion failure is 1235.
         if (recipientCert != null)
         {
            EcKey certKey = CryptoContext.Tq(recipientCert);
            try
            {
               if (certKey.fzs == 3)
               {
                  certKey = certKey.yX();
               }
               else if (certKey.fzs == 4)
               {
                  certKey = certKey.yA();
               }
            }
            catch (Exception)
            {
               Fail(1235, "Cannot convert from ED cert.");
            }
            peerKey.U(certKey, false);
            context.TE(certKey.fzs);
         }
         else
         {
            // Without a certificate, the curve is chosen from the agreement algorithm's short
            // name.
            peerKey = recipientKeyMaterial;
            context.TE(EcKey.H(KeyAgreementShortName(keyAgreementAlgorithm)));
         }
         // Salt and info are regenerated for each message when this test passes, and are written
         // into HKDFParams later.
         if (StringHelper2.GM(keyDerivationMethod, ""))
         {
            hkdfSalt = RandomSource.CW(32);
            hkdfInfo = RandomSource.CW(32);
         }
         // The ephemeral pair comes from the curve set on context above.
         KeyMaterial ephemeral = context.CF();
         ephemeralKey.S(ephemeral);
         byte[] derived = DeriveKey(ephemeral, peerKey, keyEncryptionAlgorithm, encryptionAlgorithm, keyDerivationMethod, keyDerivationDigest, hkdfPrf, hkdfSalt, hkdfInfo, hkdfKeyLength);
         TextBuilder2 keyBytes = new TextBuilder2();
         // With key wrap, the wrapped key lands in wrappedKey for the EncryptedKey cipher value,
         // while symmetricKey receives keyBytes.
         if (IsKeyWrapAlgorithm(keyEncryptionAlgorithm))
         {
            TextBuilder2 kek = new TextBuilder2();
            BigEndianWriter.R(keyBytes, GetKeyLength(keyEncryptionAlgorithm, encryptionAlgorithm));
            kek.S(derived);
            AesKeyWrapper wrapper = new AesKeyWrapper();
            try
            {
               byte[] wrapped = wrapper.S(kek.Y(), keyBytes.Y(), 0, keyBytes.S());
               wrappedKey.b(wrapped);
            }
            catch (Exception)
            {
               Fail(1235, "Error encrypting: Failed to wrap AES key");
            }
         }
         else
         {
            // Without key wrap, the derived bytes become the symmetric key.
            keyBytes.S(derived);
         }
         symmetricKey.c(keyBytes);
      }

      /// <summary>
      /// Computes the shared secret between the two key materials on CryptoContext, with either
      /// derivation mode 13 or 99 chosen by comparing derivationMethod, the digest name, single
      /// zero-byte party values and the output length in bits. When the second comparison on
      /// derivationMethod passes, the secret is further processed by KeyDeriver; an unmatched
      /// method fails with 1249.
      /// </summary>
      private byte[] DeriveKey(KeyMaterial privateKeyMaterial, KeyMaterial publicKeyMaterial, string keyEncryption, string dataEncryption, string derivationMethod, string derivationDigest, string prf, byte[] salt, byte[] info, int keyLength)
      {
         CryptoContext context = new CryptoContext(null, new object());
         if (StringHelper2.GM(derivationMethod, ""))
         {
            context.bW(13);
         }
         else if (StringHelper2.GM(derivationMethod, ""))
         {
            context.bW(99);
         }
         else
         {
            Fail(1249, "Not supported KeyDerivationMethod: " + derivationMethod);
         }
         // The derivation digest URI is translated to a name only when the Ha test on it fails.
         if (!StringHelper2.Ha(derivationDigest))
         {
            CipherProcessorBase processor = new CipherProcessorBase();
            TextBuilder2 digestName = new TextBuilder2();
            processor.R(derivationDigest, digestName);
            context.bb(digestName.ToString());
         }
         // zero holds one byte of value 0, passed as the three party-related values.
         TextBuilder2 zero = new TextBuilder2();
         zero.RJ(1);
         zero.b(0, '\0');
         context.bY(zero.Y());
         context.bD(zero.Y());
         context.bc(zero.Y());
         int length = GetKeyLength(keyEncryption, dataEncryption);
         byte[] bits = new byte[4];
         // The key length in bits is stored big-endian in four bytes: a 16-byte key gives 128,
         // written as 0, 0, 0, 128, and a 32-byte key gives 256, written as 0, 0, 1, 0.
         int bitLength = length * 8;
         bits[0] = (byte)(bitLength >> 24 & 255);
         bits[1] = (byte)(bitLength >> 16 & 255);
         bits[2] = (byte)(bitLength >> 8 & 255);
         bits[3] = (byte)(bitLength & 255);
         context.br(bits);
         context.bo(null);
         context.bn(privateKeyMaterial);
         context.bi(publicKeyMaterial);
         context.tm();
         byte[] secret = context.E();
         // In the HKDF branch KeyDeriver.S combines salt and secret and KeyDeriver.A expands the
         // result with info to keyLength bytes; hash is 3 unless the prf comparison passes, when
         // it is 2. Any error is wrapped in PgpException.
         if (StringHelper2.GM(derivationMethod, ""))
         {
            try
            {
               int hash = 3;
               if (StringHelper2.GM(prf, ""))
               {
                  hash = 2;
               }
               byte[] prk = KeyDeriver.S(hash, salt, secret);
               secret = KeyDeriver.A(hash, prk, info, keyLength);
            }
            catch (Exception ex)
            {
               throw new PgpException(ex);
            }
         }
         return secret;
      }

      private static bool IsKeyWrapAlgorithm(string algorithm)
      {
         return StringHelper2.GM(algorithm, "") || StringHelper2.GM(algorithm, "") || StringHelper2.GM(algorithm, "");
      }

      /// <summary>
      /// Writes an EncryptedKey for key agreement: EncryptionMethod, KeyInfo with the
      /// AgreementMethod, the wrapped key as CipherValue, and a ReferenceList naming every
      /// EncryptedData it protects.
      /// </summary>
      private string BuildAgreementEncryptedKey(string keyInfoId, string encryptedKeyId, string tokenReferenceId, string tokenId, string cipherValue, List<string> dataReferences, KeyMaterial ephemeralKey, Certificate recipientCert, KeyMaterial recipientKeyMaterial)
      {
         TextXmlWriter xml = new TextXmlWriter(null, new object());
         xml.SetIndentString("");
         xml.SetNewLine("");
         xml.WriteStartElement(xencPrefix + ":EncryptedKey", XencNs);
         xml.WriteAttributeString("Id", "", encryptedKeyId);
         WriteEncryptionMethod(xml);
         WriteKeyInfo(xml, keyInfoId, tokenReferenceId, tokenId, ephemeralKey, recipientCert, recipientKeyMaterial);
         xml.WriteStartElement(xencPrefix + ":CipherData", XencNs);
         xml.WriteStartElement(xencPrefix + ":CipherValue", XencNs);
         xml.WriteString(cipherValue);
         xml.WriteEndElement();
         xml.WriteEndElement();
         // The ReferenceList is left out when nothing refers to this key.
         if (dataReferences.Count > 0)
         {
            xml.WriteStartElement(xencPrefix + ":ReferenceList", XencNs);
            for (int index = 0; index < dataReferences.Count; index++)
            {
               xml.WriteStartElement(xencPrefix + ":DataReference", XencNs);
               xml.WriteAttributeString("URI", "", dataReferences[index]);
               xml.WriteEndElement();
            }
            xml.WriteEndElement();
         }
         xml.WriteEndElement();
         xml.FlushStream();
         return StringHelper2.aH(xml.GetBuffer());
      }

      /// <summary>
      /// Writes keyEncryptionAlgorithm as the EncryptionMethod Algorithm.
      /// </summary>
      private void WriteEncryptionMethod(TextXmlWriter xml)
      {
         xml.WriteStartElement(xencPrefix + ":EncryptionMethod", XencNs);
         xml.WriteAttributeString("Algorithm", "", keyEncryptionAlgorithm);
         xml.WriteEndElement();
      }

      /// <summary>
      /// The Id attribute is written only when the Ha test on keyInfoId fails.
      /// </summary>
      private void WriteKeyInfo(TextXmlWriter xml, string keyInfoId, string tokenReferenceId, string tokenId, KeyMaterial ephemeralKey, Certificate recipientCert, KeyMaterial recipientKeyMaterial)
      {
         xml.WriteStartElement(dsPrefix + ":KeyInfo", DsigNs);
         if (!StringHelper2.Ha(keyInfoId))
         {
            xml.WriteAttributeString("Id", "", keyInfoId);
         }
         WriteAgreementMethod(xml, tokenReferenceId, tokenId, ephemeralKey, recipientCert, recipientKeyMaterial);
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes AgreementMethod with the derivation method and its parameters, then the
      /// originator's ephemeral key and the recipient's key reference.
      /// </summary>
      private void WriteAgreementMethod(TextXmlWriter xml, string tokenReferenceId, string tokenId, KeyMaterial ephemeralKey, Certificate recipientCert, KeyMaterial recipientKeyMaterial)
      {
         xml.WriteStartElement(xencPrefix + ":AgreementMethod", XencNs);
         xml.WriteAttributeString("Algorithm", "", keyAgreementAlgorithm);
         xml.WriteStartElement(xenc11Prefix + ":KeyDerivationMethod", Xenc11Ns);
         xml.WriteAttributeString("Algorithm", "", keyDerivationMethod);
         // The ConcatKDF branch writes its parameters as attributes plus a DigestMethod child.
         if (StringHelper2.GM(keyDerivationMethod, ""))
         {
            xml.WriteStartElement(xenc11Prefix + ":ConcatKDFParams", Xenc11Ns);
            xml.WriteAttributeString("AlgorithmID", "", concatAlgorithmId);
            xml.WriteAttributeString("PartyUInfo", "", partyUInfo);
            xml.WriteAttributeString("PartyVInfo", "", partyVInfo);
            xml.WriteStartElement(dsPrefix + ":DigestMethod", DsigNs);
            xml.WriteAttributeString("Algorithm", "", keyDerivationDigest);
            xml.WriteEndElement();
            xml.WriteEndElement();
         }
         else if (StringHelper2.GM(keyDerivationMethod, ""))
         {
            // The HKDF branch writes PRF, Salt, Info and KeyLength from the fields used in
            // derivation, so the receiver can repeat it.
            string prefix = "dsig-more";
            xml.WriteStartElement(prefix + ":HKDFParams", DsigMoreNs);
            xml.WriteStartElement(prefix + ":PRF", DsigMoreNs);
            xml.WriteAttributeString("Algorithm", "", hkdfPrf);
            xml.WriteEndElement();
            xml.WriteStartElement(prefix + ":Salt", DsigMoreNs);
            xml.WriteString(StringHelper2.aH(StringHelper2.G(hkdfSalt, false)));
            xml.WriteEndElement();
            xml.WriteStartElement(prefix + ":Info", DsigMoreNs);
            xml.WriteString(StringHelper2.aH(StringHelper2.G(hkdfInfo, false)));
            xml.WriteEndElement();
            xml.WriteStartElement(prefix + ":KeyLength", DsigMoreNs);
            xml.WriteString(hkdfKeyLength.ToString());
            xml.WriteEndElement();
            xml.WriteEndElement();
         }
         // Closes KeyDerivationMethod, so the originator and recipient elements that follow are
         // siblings of it inside AgreementMethod.
         xml.WriteEndElement();
         WriteOriginatorKeyInfo(xml, ephemeralKey);
         WriteRecipientKeyInfo(xml, tokenReferenceId, tokenId, recipientCert, recipientKeyMaterial);
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes the ephemeral public key: as DER for agreement URIs matching the first test,
      /// otherwise inside ds:KeyValue, as an EC key or through WriteDhKeyValue, which throws;
      /// anything else throws 1248.
      /// </summary>
      private void WriteOriginatorKeyInfo(TextXmlWriter xml, KeyMaterial ephemeralKey)
      {
         xml.WriteStartElement(xencPrefix + ":OriginatorKeyInfo", XencNs);
         if (StringHelper2.GM(keyAgreementAlgorithm, "") || StringHelper2.GM(keyAgreementAlgorithm, ""))
         {
            WriteDerKeyValue(xml, ephemeralKey);
         }
         else
         {
            xml.WriteStartElement(dsPrefix + ":KeyValue", DsigNs);
            if (StringHelper2.GM(keyAgreementAlgorithm, ""))
            {
               WriteEcKeyValue(xml, ephemeralKey);
            }
            else if (StringHelper2.GM(keyAgreementAlgorithm, ""))
            {
               WriteDhKeyValue(xml);
            }
            else
            {
               throw new PgpException(1248, "Not supported keyAgreementMethod: " + keyAgreementAlgorithm);
            }
            xml.WriteEndElement();
         }
         xml.WriteEndElement();
      }

      private void WriteDhKeyValue(TextXmlWriter xml)
      {
         throw new PgpException(1248, "Not implemented for DH key agreement method.");
      }

      /// <summary>
      /// Writes the key's DER form, obtained by unwrapping its PEM text, as DEREncodedKeyValue.
      /// </summary>
      private void WriteDerKeyValue(TextXmlWriter xml, KeyMaterial key)
      {
         xml.WriteStartElement(dsig11Prefix + ":DEREncodedKeyValue", Dsig11Ns);
         xml.WriteString(StringHelper2.UQ(KeyFormatter.UnwrapPemData(StringHelper2.al(key.k()))));
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes the curve as urn:oid: followed by the OID from EcKey.X, and the public key point;
      /// when the key material gives no point bytes, the point is exported through EcKey instead.
      /// </summary>
      private void WriteEcKeyValue(TextXmlWriter xml, KeyMaterial key)
      {
         xml.WriteStartElement(dsig11Prefix + ":ECKeyValue", Dsig11Ns);
         xml.WriteStartElement(dsig11Prefix + ":NamedCurve", Dsig11Ns);
         string curve = "urn:oid:" + EcKey.X(key.W());
         xml.WriteAttributeString("URI", "", curve);
         xml.WriteEndElement();
         xml.WriteStartElement(dsig11Prefix + ":PublicKey", Dsig11Ns);
         byte[] publicKey = key.N();
         if (publicKey != null && publicKey.Length > 0)
         {
            xml.WriteString(StringHelper2.UQ(publicKey));
         }
         else
         {
            EcKey ecKey = new EcKey();
            key.F(ref ecKey, false);
            byte[] encoded = ecKey.D(false);
            xml.WriteString(StringHelper2.UQ(encoded));
         }
         xml.WriteEndElement();
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes how the recipient's key is identified: a token reference in the encryption token
      /// format when a certificate is used, or the raw EC public key when a key store is used.
      /// </summary>
      private void WriteRecipientKeyInfo(TextXmlWriter xml, string tokenReferenceId, string tokenId, Certificate recipientCert, KeyMaterial recipientKeyMaterial)
      {
         xml.WriteStartElement(xencPrefix + ":RecipientKeyInfo", XencNs);
         if (recipientCert != null)
         {
            xml.WriteStartElement(wssePrefix + ":SecurityTokenReference", WsseNs);
            int format = GetEncryptionTokenFormat();
            // Format 0 always embeds the certificate, unlike signing KeyInfo, where
            // includeCertificate decides.
            if (format == 0)
            {
               WriteX509Data(xml, recipientCert, true);
            }
            else if (format == 1)
            {
               if (includeTokenType)
               {
                  xml.WriteAttributeString(wsse11Prefix + ":TokenType", Wsse11Ns, X509v3Type);
               }
               xml.WriteStartElement(wssePrefix + ":Reference", WsseNs);
               xml.WriteAttributeString("URI", "", "#" + tokenId);
               xml.WriteAttributeString("ValueType", "", X509v3Type);
               xml.WriteEndElement();
            }
            else if (format == 2)
            {
               if (includeTokenType)
               {
                  xml.WriteAttributeString(wsse11Prefix + ":TokenType", Wsse11Ns, X509SkiType);
               }
               // Format 2 needs the SubjectKeyIdentifier extension; without it Fail throws 1244.
               byte[] ski = recipientCert.LO();
               if (ski == null || ski.Length == 0)
               {
                  Fail(1244, "The certificate doesn't contain SUBJECT_KEY_IDENTIFIER extension.");
               }
               string skiText = StringHelper2.UQ(ski);
               xml.WriteStartElement(wssePrefix + ":KeyIdentifier", WsseNs);
               xml.WriteAttributeString("EncodingType", "", Base64BinaryType);
               xml.WriteAttributeString("ValueType", "", X509SkiType);
               xml.WriteString(skiText);
               xml.WriteEndElement();
            }
            else if (format == 3)
            {
               if (includeTokenType)
               {
                  xml.WriteAttributeString(wsse11Prefix + ":TokenType", Wsse11Ns, X509PkiPathType);
               }
               xml.WriteStartElement(wssePrefix + ":Reference", WsseNs);
               xml.WriteAttributeString("URI", "", "#" + tokenId);
               xml.WriteAttributeString("ValueType", "", X509PkiPathType);
               xml.WriteEndElement();
            }
            else
            {
               Fail(1250, "Not supported key format: " + GetEncryptionTokenFormat());
            }
            xml.WriteEndElement();
         }
         else
         {
            // The raw key form applies when the recipient came from a key store and no certificate
            // exists.
            WriteEcKeyValue(xml, recipientKeyMaterial);
         }
         xml.WriteEndElement();
      }

      /// <summary>
      /// Writes issuer name and serial, and with withCertificate also the SKI (when present) and
      /// the encoded certificate.
      /// </summary>
      private void WriteX509Data(TextXmlWriter xml, Certificate cert, bool withCertificate)
      {
         xml.WriteStartElement(dsPrefix + ":X509Data", DsigNs);
         xml.WriteStartElement(dsPrefix + ":X509IssuerSerial", DsigNs);
         xml.WriteStartElement(dsPrefix + ":X509IssuerName", DsigNs);
         // normalizeIssuerSubject picks cert.jt() over cert.js() for the issuer text.
         xml.WriteString(normalizeIssuerSubject ? cert.jt() : cert.js());
         xml.WriteEndElement();
         xml.WriteStartElement(dsPrefix + ":X509SerialNumber", DsigNs);
         // The serial from jR() goes through the same HexFormatter2.CG conversion that the
         // decryption error message shows.
         xml.WriteString(HexFormatter2.CG(cert.jR()));
         xml.WriteEndElement();
         xml.WriteEndElement();
         if (withCertificate)
         {
            if (cert.LO() != null && cert.LO().Length > 0)
            {
               xml.WriteStartElement(dsPrefix + ":X509SKI", DsigNs);
               xml.WriteString(StringHelper2.UQ(cert.LO()));
               xml.WriteEndElement();
            }
            xml.WriteStartElement(dsPrefix + ":X509Certificate", DsigNs);
            byte[] encoded = cert.LW();
            xml.WriteString(StringHelper2.Uz(StringHelper2.G(encoded, false)));
            xml.WriteEndElement();
         }
         xml.WriteEndElement();
      }

      /// <summary>
      /// Appends one entry to the three parallel token lists; for the PKI path type the value is a
      /// PKCS#7 certificate chain instead of the single certificate.
      /// </summary>
      private void AddBinaryToken(string id, string valueType, Certificate cert)
      {
         tokenIds.Add(id);
         tokenValueTypes.Add(valueType);
         byte[] data = cert.LW();
         if (valueType.Equals(X509PkiPathType))
         {
            data = KeyFormatter.BuildCertificateChainPkcs7(cert);
         }
         tokenValues.Add(StringHelper2.aU(StringHelper2.G(data, false)));
      }

      /// <summary>
      /// For multipart output it generates a new root content id, keeps an existing boundary or
      /// creates NSMIMEBoundary_ plus a generated id, and writes a header such as
      /// multipart/related; boundary="NSMIMEBoundary_x"; type="application/soap+xml";
      /// start="&lt;id&gt;". Otherwise it writes a plain application/soap+xml header.
      /// </summary>
      public void WriteMimeHeader(TextBuilder2 header)
      {
         if (IsMultipart())
         {
            rootContentId.V(XmlHelper.U());
            // A boundary already known is kept, so a caller's boundary survives.
            if (boundary.S() == 0)
            {
               boundary.V("NSMIMEBoundary_" + XmlHelper.U());
            }
            header.R("Content-Type: multipart/related; boundary=\"");
            header.R(boundary.b());
            header.R("\"; type=\"application/soap+xml\"; start=\"<");
            header.R(rootContentId.b());
            header.R(">\"");
            contentType.ym(header);
         }
         else
         {
            // The single-part header replaces any text already in header rather than appending to
            // it.
            header.V("Content-Type: application/soap+xml; charset=UTF-8");
         }
      }

      /// <summary>
      /// Multipart when there are attachments or when sending bare SOAP is not enabled; with
      /// defaults, even a message without attachments is sent as multipart.
      /// </summary>
      private bool IsMultipart()
      {
         return parts.Count > 0 || !enableSendingSoap;
      }

      /// <summary>
      /// Builds the envelope, stores it in a root part with the root content id and SOAP content
      /// type, and writes it to outputStream: bare when not multipart, otherwise as delimited MIME
      /// parts with the root first.
      /// </summary>
      public void WriteOutgoingMessage()
      {
         rootPart = new MimePart3();
         rootPart.D(canonicalRoot.b());
         rootPart.X("<" + rootContentId.b() + ">");
         rootPart.H("application/soap+xml; charset=UTF-8");
         rootPart.MX(GetPartEncoding());
         // The null arguments start the first of BuildMessage's two passes.
         BuildMessage(null, null, null, null, null);
         rootPart.ID(soapBuffer.b());
         string delimiter = "--" + boundary.b();
         CmsContent output = outputStream;
         if (IsLogEnabled("Outgoing"))
         {
            output = new OutputWrapper(output, logger, ".out", contentType.b());
         }
         // The bare form writes only the envelope bytes, with no MIME headers or delimiter.
         if (!IsMultipart())
         {
            output.dPz(soapBuffer.b());
            return;
         }
         // Each part is preceded by the -- plus boundary line and followed by CryptoSettings.evr;
         // after the last part the delimiter is written once more followed by --, closing the
         // multipart body.
         output.dPz(StringHelper2.aG(delimiter));
         output.dPz(CryptoSettings.evr);
         rootPart.D(canonicalRoot.b());
         rootPart.MF(output);
         output.dPz(CryptoSettings.evr);
         for (int index = 0; index < parts.Count; index++)
         {
            MimePart3 part = (MimePart3)parts[index];
            output.dPz(StringHelper2.aG(delimiter));
            output.dPz(CryptoSettings.evr);
            part.D(canonicalRoot.b());
            part.MF(output);
            output.dPz(CryptoSettings.evr);
         }
         output.dPz(StringHelper2.aG(delimiter));
         output.dPz(StringHelper2.aG("--"));
         output.dPz(CryptoSettings.evr);
      }

      /// <summary>
      /// Prepares the root part and envelope like WriteOutgoingMessage but returns a ResponseStream
      /// over this object instead of writing, wrapped for logging when the Outgoing category is
      /// enabled.
      /// </summary>
      public CmsContent OpenOutgoingStream()
      {
         rootPart = new MimePart3();
         rootPart.D(canonicalRoot.b());
         rootPart.X("<" + rootContentId.b() + ">");
         rootPart.H("application/soap+xml; charset=UTF-8");
         rootPart.MX(GetPartEncoding());
         BuildMessage(null, null, null, null, null);
         rootPart.ID(soapBuffer.b());
         if (IsLogEnabled("Outgoing"))
         {
            return new EncryptingStream(new ResponseStream(this), logger, ".out", contentType.b());
         }
         return new ResponseStream(this);
      }

      /// <summary>
      /// Case-insensitive check: a filter containing all enables every category, and otherwise the
      /// category must appear inside the filter. For example, filter IncomingMessage also enables
      /// Incoming, because incomingmessage contains incoming.
      /// </summary>
      public bool IsLogEnabled(string category)
      {
         string name = category;
         if (logger == null)
         {
            return false;
         }
         name = name.ToLower(CultureInfo.InvariantCulture);
         string filter = logFilter.ToLower(CultureInfo.InvariantCulture);
         string all = "all".ToLower(CultureInfo.InvariantCulture);
         return filter.IndexOf(all, StringComparison.Ordinal) != -1 || filter.IndexOf(name, StringComparison.Ordinal) != -1;
      }

      public void SetSignatureNamespace(string value)
      {
         signatureNamespaces = value;
      }

      public void SetLogLevel(int value)
      {
         logLevel = value;
      }

      public bool IsVerified()
      {
         return verified;
      }

      public bool IsDecrypted()
      {
         return decrypted;
      }

      public MimePart3 GetRootPart()
      {
         return rootPart;
      }

      public string GetUsername()
      {
         return username;
      }

      public void SetUsername(string value)
      {
         username = value;
      }

      public string GetPassword()
      {
         return password;
      }

      public void SetPassword(string value)
      {
         password = value;
      }

      public void SetRolePolicy(string value)
      {
         role = value;
      }

      public bool IsPasswordDigestEnabled()
      {
         return passwordDigestEnabled;
      }

      public void SetPasswordDigestEnabled(bool value)
      {
         passwordDigestEnabled = value;
      }

      public int GetPasswordType()
      {
         return passwordType;
      }

      public void SetPasswordType(int value)
      {
         passwordType = value;
      }

      public bool IsNonceEnabled()
      {
         return nonceEnabled;
      }

      public void SetNonceEnabled(bool value)
      {
         nonceEnabled = value;
      }

      /// <summary>
      /// Debug lines need logLevel 2 or above; they go to the .log file when the log category is
      /// enabled and are always forwarded to groupWriter.
      /// </summary>
      private void LogDebug(string message)
      {
         if (logLevel >= 2)
         {
            if (IsLogEnabled("log"))
            {
               logger.c(".log", "[DEBUG]" + message + "\r\n");
            }
            ReportLog("DEBUG", message);
         }
      }

      /// <summary>
      /// Info lines need logLevel 1 or above.
      /// </summary>
      private void LogInfo(string message)
      {
         if (logLevel >= 1)
         {
            if (IsLogEnabled("log"))
            {
               logger.c(".log", "[INFO]" + message + "\r\n");
            }
            ReportLog("INFO", message);
         }
      }

      /// <summary>
      /// Error lines need logLevel 0 or above, so only a negative level silences them.
      /// </summary>
      private void LogError(string message)
      {
         if (logLevel >= 0)
         {
            if (IsLogEnabled("log"))
            {
               logger.c(".log", "[ERROR]" + message + "\r\n");
            }
            ReportLog("ERROR", message);
         }
      }

      /// <summary>
      /// Reads the stream in 3072-byte chunks while djg() reports more and logs the collected text
      /// as an error.
      /// </summary>
      private void LogStream(CmsContent stream)
      {
         if (logLevel < 0)
         {
            return;
         }
         string text = "";
         if (stream != null)
         {
            byte[] buffer = new byte[3072];
            do
            {
               int count = stream.dPM(buffer);
               if (count <= 0)
               {
                  break;
               }
               text += StringHelper2.UQ(buffer);
            } while (stream.djg() > 0);
         }
         if (IsLogEnabled("log"))
         {
            logger.c(".log", "[ERROR]\r\n" + text + "\r\n");
         }
         ReportLog("ERROR", text);
      }

      /// <summary>
      /// Logs the message and always throws, so code after a Fail call only runs when the condition
      /// before it was false.
      /// </summary>
      private void Fail(int code, string message)
      {
         LogError(message);
         throw new PgpException(code, message);
      }

      /// <summary>
      /// Uses only the exception's Message; the original exception is not attached.
      /// </summary>
      private void Fail(int code, Exception ex)
      {
         Fail(code, ex.Message);
      }

      /// <summary>
      /// Formats the text as Error[code]: text and logs it at info level before passing code and
      /// text to the inherited s method.
      /// </summary>
      public void OnError(int code, string text)
      {
         TextBuilder2 message = new TextBuilder2();
         message.V("Error[");
         message.J(code);
         message.R("]: ");
         message.R(text);
         LogInfo(message.b());
         s(code, text);
      }

      /// <summary>
      /// Reads a KeyIdentifier from KeyInfo, trying the 1.1 namespace first and then 1.0, and
      /// returns its decoded bytes in the form BigEndianWriter.I writes; it returns an empty string
      /// when KeyInfo or KeyIdentifier is missing and fails with 1244 for an EncodingType other
      /// than Base64Binary.
      /// </summary>
      private string GetKeyIdentifier(XmlElement keyInfo)
      {
         string empty = "";
         if (keyInfo == null)
         {
            return empty;
         }
         XmlElement identifier = XmlHelper.N(keyInfo, "KeyIdentifier", Wsse11Ns);
         if (identifier == null)
         {
            identifier = XmlHelper.N(keyInfo, "KeyIdentifier", WsseNs);
         }
         if (identifier == null)
         {
            return empty;
         }
         string value = identifier.Cb();
         string encodingType = XmlHelper.c(identifier, "EncodingType");
         if (!encodingType.Equals(Base64BinaryType))
         {
            Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
         }
         TextBuilder2 hex = new TextBuilder2();
         byte[] data = StringHelper2.p(value);
         BigEndianWriter.I(data, data.Length, hex);
         return hex.b();
      }

      /// <summary>
      /// Resolves a wsse Reference in KeyInfo to a certificate from the message's
      /// BinarySecurityTokens. Without a Reference it returns null; unsupported URIs or types,
      /// unknown ids, mismatched types and a reference with no type at all fail with 1238.
      /// </summary>
      private Certificate ResolveTokenCertificate(XmlElement keyInfo)
      {
         XmlElement reference = XmlHelper.N(keyInfo, "Reference", WsseNs);
         if (reference == null)
         {
            return null;
         }
         string uri = XmlHelper.c(reference, "URI");
         string valueType = XmlHelper.c(reference, "ValueType");
         if (!uri.StartsWith("#", StringComparison.Ordinal))
         {
            Fail(1238, "The key reference URI is not supported: " + uri);
         }
         // The reference's ValueType may be absent or one of the two X509 types; any other value
         // is rejected.
         if (!(StringHelper2.Ha(valueType) || X509v3Type.Equals(valueType) || X509PkiPathType.Equals(valueType)))
         {
            Fail(1238, "The key reference type is not supported: " + valueType);
         }
         string tokenValue = null;
         string tokenType = "";
         string id = StringHelper2.Gb(uri, 1);
         for (int index = 0; index < tokenIds.Count; index++)
         {
            if (tokenIds[index].Equals(id))
            {
               tokenValue = (string)tokenValues[index];
               tokenType = (string)tokenValueTypes[index];
               break;
            }
         }
         if (StringHelper2.Ha(tokenValue))
         {
            Fail(1238, "Cannot find the binary token for id: " + id);
         }
         if (!(StringHelper2.Ha(tokenType) || X509v3Type.Equals(tokenType) || X509PkiPathType.Equals(tokenType)))
         {
            Fail(1238, "The key reference type is not supported: " + tokenType);
         }
         // When both the reference and the token give a type, they must be the same.
         if (!(StringHelper2.Ha(valueType) || valueType.Equals(tokenType)))
         {
            Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
         }
         // At least one of the reference and the token must state a type.
         if (StringHelper2.Ha(valueType) && StringHelper2.Ha(tokenType))
         {
            Fail(1238, "The key reference type is not specified.");
         }
         byte[] data = StringHelper2.p(tokenValue);
         // A PKI path token is turned into PEM and loaded as a chain; every other accepted token
         // is loaded as a single encoded certificate. The choice follows the reference's
         // ValueType.
         if (X509PkiPathType.Equals(valueType))
         {
            return new Certificate(7, KeyFormatter.EncodeCertificateChainPem(data), "", "*");
         }
         return new Certificate(data);
      }

      /// <summary>
      /// Reports the recipient of the EncryptedKey at index to groupWriter as issuer, serial, key
      /// identifier and algorithm, preferring values from a referenced token certificate over the
      /// issuer and serial written in KeyInfo.
      /// </summary>
      private void ReportRecipient(int index, string algorithm)
      {
         XmlElement encryptedKey = reader.qy(encryptedKeyPaths[index].ToString());
         XmlElement keyInfo = XmlHelper.N(encryptedKey, "KeyInfo", DsigNs);
         LogDebug("Recipient Key info:");
         LogDebug(reader.F(keyInfo.U(), keyInfo.N()));
         Certificate cert = ResolveTokenCertificate(keyInfo);
         if (groupWriter != null)
         {
            string issuer = XmlHelper.D(keyInfo, "X509IssuerName", DsigNs);
            string serial = XmlHelper.D(keyInfo, "X509SerialNumber", DsigNs);
            // A certificate from a token overrides the issuer and serial text found in KeyInfo.
            if (cert != null)
            {
               issuer = cert.js();
               serial = cert.jR();
            }
            groupWriter.WriteGroupQuad(issuer, serial, GetKeyIdentifier(keyInfo), algorithm);
         }
      }

      /// <summary>
      /// Reports the signer from a Signature's KeyInfo to groupWriter, including the certificate
      /// bytes when a token resolves. A token certificate also becomes signerCertificate when none
      /// is set, which makes VerifySignature run the trust check.
      /// </summary>
      private void ReportSigner(XmlElement keyInfo)
      {
         LogDebug("Signer Key info:");
         LogDebug(reader.F(keyInfo.U(), keyInfo.N()));
         Certificate cert = ResolveTokenCertificate(keyInfo);
         if (groupWriter != null)
         {
            string issuer = XmlHelper.D(keyInfo, "X509IssuerName", DsigNs);
            string serial = XmlHelper.D(keyInfo, "X509SerialNumber", DsigNs);
            byte[] certData = CryptoSettings.a;
            if (cert != null)
            {
               issuer = cert.js();
               serial = cert.jR();
               certData = cert.LA();
            }
            groupWriter.WriteGroupBlob(issuer, serial, GetKeyIdentifier(keyInfo), certData);
            // Filled only when a groupWriter is present, so without one VerifySignature relies on
            // the caller having set the signer certificate.
            if (GetSignerCertificate() == null)
            {
               SetSignerCertificate(cert);
            }
         }
      }

      /// <summary>
      /// Without a groupWriter, accepted[0] stays false and only a PasswordDigest match can accept
      /// the token.
      /// </summary>
      private void ReportUsernameToken(string user, string[] passwords, string typeUri, bool[] accepted)
      {
         if (groupWriter != null)
         {
            groupWriter.WriteGroupMixed(user, passwords, typeUri, accepted);
         }
      }

      /// <summary>
      /// Every log line at or above logLevel reaches groupWriter, whether or not the logger's log
      /// category is enabled.
      /// </summary>
      private void ReportLog(string level, string message)
      {
         if (groupWriter != null)
         {
            groupWriter.WriteGroupPair(level, message);
         }
      }
   }
}
