/*
 * Processes an incoming WS-Security SOAP message. It reads a plain or MIME multipart stream,
 * extracts the root SOAP envelope, finds the Security header and any UsernameToken, decrypts
 * EncryptedData elements and referenced attachments, and checks XML signatures and their reference
 * digests. Callers set certificates and options through the setters or ApplyConfigEntry.
 * ParseMimeMessage supplies the boundary and start id, ReadIncoming loads the envelope, and
 * ProcessSecurityHeader then authenticates, decrypts and verifies. All steps share rootContent as
 * the editable envelope text and reader as its parsed form, and every decryption rewrites
 * rootContent and reloads reader through LoadRootSoap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
namespace NetSuiteConnector
{

/// <summary>
/// Relies on Buffers for the context, DefaultCharset, the fallback ApplyConfigEntry and RaiseError.
/// State builds up across calls, and ResetState returns most of it to its defaults before another
/// message is read.
/// </summary>
internal sealed class SecurityMessageProcessor : Buffers
{
  /// <summary>
  /// Certificate used to check signature values. When it is null as VerifySignature starts,
  /// NotifySigner may fill it from a BinarySecurityToken in the message, and ValidateSignerChain
  /// then checks that certificate's chain.
  /// </summary>
  private EncryptionConfig signingCertificate;
  /// <summary>
  /// First certificate tried when an EncryptedKey is decrypted; decryptionCertificate is used only
  /// after an attempt with this one throws.
  /// </summary>
  private EncryptionConfig encryptionCertificate;
  private int partIndex;
  private EncryptionConfig decryptionCertificate;
  /// <summary>
  /// Verbosity threshold. LogError and LogStream write at 0 or above, LogInfo at 1 or above, and
  /// LogDebug, debug-key use and key dumps at 2 or above.
  /// </summary>
  private int logLevel = 1;
  /// <summary>
  /// Header bytes waiting to be parsed. ParseMimeMessage sets it to the Content-Type bytes,
  /// ReadIncoming to the first input line plus CRLF, and ReadNextPartHeader to the next part's
  /// header line; an empty array means nothing is pending.
  /// </summary>
  private byte[] pendingLine = Buffers.Empty;
  /// <summary>
  /// Text of the root SOAP envelope. Digests are computed from it and decryption replaces
  /// EncryptedData source text in it, so reader is always reloaded from this buffer.
  /// </summary>
  private ByteBuffer rootContent = new ByteBuffer();
  /// <summary>
  /// Encoding used to turn rootContent, signedHeaders and bodyPayload into text and decrypted
  /// inline bytes into strings.
  /// </summary>
  private string charset = "UTF-8";
  /// <summary>
  /// MIME part whose content id matches startId; in multipart messages it carries the root SOAP
  /// envelope.
  /// </summary>
  private MimePart bodyPart = null;
  /// <summary>
  /// Parts read from the multipart stream other than the root part, in stream order; FindPartById
  /// appends to it as it reads ahead.
  /// </summary>
  private ObjectList parts = new ObjectList();
  private ByteSink inputStream = null;
  private MultipartReader multipartReader = null;
  private ByteSink outputStream = null;
  /// <summary>
  /// contentType, startId and boundary are filled by ParseMimeMessage. startId is kept without
  /// enclosing angle brackets, and an empty boundary makes ReadIncoming treat the whole input as
  /// one part.
  /// </summary>
  private Slot contentType = new Slot();
  private Slot startId = new Slot();
  private Slot boundary = new Slot();
  private ByteBuffer signedHeaders = new ByteBuffer();
  /// <summary>
  /// Holds a single id; each AddSignedId call or header scan replaces the previous value.
  /// </summary>
  private Slot signedIds = new Slot();
  private bool headerProcessed = false;
  private bool signHeaderPayload = true;
  private bool transformHeaderPayload = false;
  private ByteBuffer bodyPayload = new ByteBuffer();
  private String bodyChildId = "";
  private bool encryptBodyPayload = true;
  private bool transformBodyPayload = false;
  /// <summary>
  /// Path of the selected Security header. When it is empty, ProcessSecurityHeader skips token
  /// indexing, decryption and signature checks.
  /// </summary>
  private Slot securityPath = new Slot();
  /// <summary>
  /// Path of the Security element that contains the UsernameToken, not of the token itself;
  /// VerifyUsernameToken looks for the UsernameToken child under it.
  /// </summary>
  private Slot usernameTokenPath = new Slot();
  /// <summary>
  /// keyIds, keyPaths and decryptedKeys are parallel lists indexed by EncryptedKey position. A null
  /// entry in decryptedKeys means that key has not been decrypted yet.
  /// </summary>
  private ObjectList keyIds = new ObjectList();
  private ObjectList keyPaths = new ObjectList();
  private ObjectList decryptedKeys = new ObjectList();
  /// <summary>
  /// Parallel lists filled from DebugSymmetricKey entries; they are used only when logLevel is 2 or
  /// more.
  /// </summary>
  private ObjectList debugKeyIds = new ObjectList();
  private ObjectList debugKeys = new ObjectList();
  /// <summary>
  /// tokenIds, tokenValueTypes and tokenValues are parallel lists describing each
  /// BinarySecurityToken in the selected Security header; ResolveTokenCertificate searches them by
  /// id.
  /// </summary>
  private ObjectList tokenIds = new ObjectList();
  private ObjectList tokenValueTypes = new ObjectList();
  private ObjectList tokenValues = new ObjectList();
  private XmlDocumentReader reader = null;
  private KeyConfig keyConfig = null;
  /// <summary>
  /// Role or actor value of a Security header. When it is set, LoadRootSoap selects the Security
  /// header with that role; the header scan sets it. ResetState does not clear it, so later reloads
  /// keep choosing the same header.
  /// </summary>
  private Slot foundActor = new Slot();
  /// <summary>
  /// 1 when the envelope prefix is bound to the SOAP 1.1 namespace, 2 otherwise; it selects actor
  /// or role as the Security attribute name.
  /// </summary>
  private int soapVersion = 2;
  private String soapPrefix = "soapenv";
  private String wssePrefix = "wsse";
  private String wsse11Prefix = "wsse11";
  private String wsuPrefix = "wsu";
  private String dsig11Prefix = "dsig11";
  private String dsPrefix = "ds";
  private String xencPrefix = "xenc";
  private String xenc11Prefix = "xenc11";
  private String ecPrefix = "ec";
  /// <summary>
  /// SetEncryptionAlgorithm stores either a given http URI or the URI mapped from a short name.
  /// </summary>
  private String encryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
  private String keyTransportAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
  private String keyAgreementAlgorithm = "";
  private String keyDerivationMethod = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
  private String partyUInfo = "";
  private String partyVInfo = "";
  private String keyAlgorithmId = "";
  private String digestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
  private String hashAlgorithm = "SHA256";
  private String keyHashAlgorithm = "SHA1";
  private String keyName = "";
  private String digestUri = "http://www.w3.org/2001/04/xmlenc#sha256";
  private String signatureMethodUri = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
  /// <summary>
  /// Text passed to MimePart.Open for every new part and to ReferenceTransformer for diagnostics;
  /// it is set through SetPendingInput.
  /// </summary>
  private Slot pendingInput = new Slot();
  /// <summary>
  /// Set when any EncryptedData is replaced; signatureVerified is set when at least one Signature
  /// verifies.
  /// </summary>
  private bool decrypted = false;
  private bool signatureVerified = false;
  private String username = "";
  private String nonceText = "";
  private String securityActor = "";
  private bool usernameSent = false;
  private int messageTtl = 0;
  private bool allowPasswordNonce = true;
  private Slot timestampId = new Slot();
  private String createdText = "";
  private int signingTokenFormat = 0;
  private int encryptionTokenFormat = 0;
  private bool buildInclusiveNamespaces = true;
  private bool normalizeIssuerSubject = false;
  private ObjectList signatureElements = new ObjectList();
  private int keyIdentifierType = 4;
  private ObjectList signerCertNames = new ObjectList();
  private bool allowUntrustedChain = false;
  private int signCount = 0;
  private bool signTtl = false;
  private String requiredElement = "";
  private bool excludeBodyIdForUnsignedMsg = false;
  private bool enableSendingSoap = false;
  private bool skipHeadingEmptyLines = false;
  private bool signAttachments = false;
  /// <summary>
  /// VerifySignature passes the negation of this flag to MimePart.ComputeDigest as its last
  /// argument when it digests attachments.
  /// </summary>
  private bool canonicalizeDigest = true;
  /// <summary>
  /// Parallel lists of reference ids and DigestValues from signatures that have already verified.
  /// ProcessSecurityHeader clears them, and VerifySignature uses them to reject one id signed with
  /// two different digests.
  /// </summary>
  private List<String> verifiedIds = new List<String>();
  private List<String> verifiedDigests = new List<String>();
  private bool checkTimestamp = true;
  private ObjectList extraTokens = new ObjectList();
  private LogSink logWriter;
  /// <summary>
  /// Filter for ShouldLog. A scope containing "all" enables every category; otherwise a category is
  /// logged when its lowercase name occurs inside the lowercase scope. For example, scope
  /// "IncomingMessage" enables both "IncomingMessage" and "Incoming".
  /// </summary>
  private String debugScope = "all";
  private SecurityEventHandler eventHandler = null;
  /// <summary>
  /// The owner becomes the event handler only if it implements SecurityEventHandler; otherwise
  /// every signer, recipient, username and log callback is skipped. The reader and keyConfig get
  /// the same owner and context.
  /// </summary>
  public SecurityMessageProcessor(Object owner, Object context)
    : base(context)
  {
    if (owner is SecurityEventHandler)
    {
      this.eventHandler = (SecurityEventHandler)owner;
    }
    this.reader = new XmlDocumentReader(owner, context);
    this.keyConfig = new KeyConfig(owner, context);
    this.keyConfig.SetKeyName("");
    this.keyConfig.SetKeyValue("");
  }

  public void SetCanonicalizeDigest(bool value)
  {
    this.canonicalizeDigest = value;
  }

  public void SetRequiredElement(String value)
  {
    this.requiredElement = value;
  }

  public void SetAllowUntrustedChain(bool value)
  {
    this.allowUntrustedChain = value;
  }

  public void SetSignerCertNames(ObjectList names)
  {
    this.signerCertNames.Clear();
    this.signerCertNames.AddRange(names);
  }

  public int CountSignatureElements()
  {
    int count = this.signatureElements.Count;
    return count;
  }

  /// <summary>
  /// Returns an empty string for an index outside 0 to Count-1 instead of throwing.
  /// </summary>
  public String GetSignatureElement(int index)
  {
    String element;
    bool outOfRange = index < 0 || !(index < this.signatureElements.Count);
    if (!outOfRange)
    {
      element = (String)this.signatureElements[index];
    }
    else
    {
      element = "";
    }

    return element;
  }

  public bool IsNormalizeIssuerSubject()
  {
    bool value = this.normalizeIssuerSubject;
    return value;
  }

  public void SetNormalizeIssuerSubject(bool value)
  {
    this.normalizeIssuerSubject = value;
  }

  public int GetSigningTokenFormat()
  {
    int value = this.signingTokenFormat;
    return value;
  }

  public void SetSigningTokenFormat(int value)
  {
    this.signingTokenFormat = value;
  }

  public int GetEncryptionTokenFormat()
  {
    int value = this.encryptionTokenFormat;
    return value;
  }

  public void SetEncryptionTokenFormat(int value)
  {
    this.encryptionTokenFormat = value;
  }

  public EncryptionConfig GetEncryptionCertificate()
  {
    EncryptionConfig certificate = this.encryptionCertificate;
    return certificate;
  }

  public void SetEncryptionCertificate(EncryptionConfig certificate)
  {
    this.encryptionCertificate = certificate;
  }

  public EncryptionConfig GetSigningCertificate()
  {
    EncryptionConfig certificate = this.signingCertificate;
    return certificate;
  }

  public void SetSigningCertificate(EncryptionConfig certificate)
  {
    this.signingCertificate = certificate;
  }

  public void SetEncryptionAlgorithm(String value)
  {
    bool isName = !value.StartsWith("http://", StringComparison.Ordinal);
    if (!isName)
    {
      this.encryptionAlgorithm = value;
    }
    else
    {
      String name = value.ToUpper(CultureInfo.InvariantCulture);
      name = EdiText.Normalize(name);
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

  }

  public String GetKeyAgreementAlgorithm()
  {
    String value = this.keyAgreementAlgorithm;
    return value;
  }

  /// <summary>
  /// Fail logs and throws, so a value that fails the check never reaches the field. Values for
  /// which EdiText.IsEmpty is true are always accepted.
  /// </summary>
  public void SetKeyAgreementAlgorithm(String value)
  {
    bool valid = EdiText.IsEmpty(value) || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "");
    if (!valid)
    {
      this.Fail(1248, "Invalid KeyAgreementAlgorithm: " + value);
    }

    this.keyAgreementAlgorithm = value;
  }

  /// <summary>
  /// Uses the same pattern: a rejected value throws code 1235 before the assignment.
  /// </summary>
  public void SetKeyDerivationMethod(String value)
  {
    bool valid = EdiText.IsEmpty(value) || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "");
    if (!valid)
    {
      this.Fail(1235, "Invalid KeyDerivationMethod: " + value);
    }

    this.keyDerivationMethod = value;
  }

  public void SetDigestMethod(String value)
  {
    bool valid = EdiText.IsEmpty(value) || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "") || EdiText.AreEqual(value, "");
    if (!valid)
    {
      this.Fail(1235, "Invalid KeyDerivationMethod: " + value);
    }

    this.digestMethod = value;
  }

  public EncryptionConfig GetDecryptionCertificate()
  {
    EncryptionConfig certificate = this.decryptionCertificate;
    return certificate;
  }

  public void SetDecryptionCertificate(EncryptionConfig certificate)
  {
    this.decryptionCertificate = certificate;
  }

  /// <summary>
  /// Sets the stream that ReadIncoming reads the message from; it is stored in inputStream and
  /// cleared by ResetState.
  /// </summary>
  public void SetOutgoingStream(ByteSink stream)
  {
    this.inputStream = stream;
  }

  /// <summary>
  /// Handles one named setting. For a get request it returns the current value as text; for a set
  /// it updates the field and returns an empty string. Unknown names go to the base class.
  /// RootSoapContent and rootSoapEncoding can only be read, and SignerCACert and DebugSymmetricKey
  /// can only be written.
  /// </summary>
  protected internal override String ApplyConfigEntry(SyncSource c)
  {
    String value = "";
    if (c.IsNamed("SOAPPrefix"))
    {
      if (c.IsGet())
      {
        value = this.GetSoapPrefix() ?? "";
      }
      else
      {
        this.SetSoapPrefix(c.GetValue());
      }
    }
    else if (c.IsNamed("SignerCACert"))
    {
      if (!c.IsGet())
      {
        // A leading "+" appends the rest of the value as one more trusted name; any other value
        // replaces the whole list. For example, "CA1" followed by "+CA2" leaves CA1 and CA2.
        String name = c.GetRawValue();
        if (name.StartsWith("+", StringComparison.Ordinal))
        {
          this.signerCertNames.Add(EdiText.SubstringFrom(name, 1));
        }
        else
        {
          this.signerCertNames.Clear();
          this.signerCertNames.Add(name);
        }
      }
    }
    else if (c.IsNamed("DebugSymmetricKey"))
    {
      if (!c.IsGet())
      {
        // The entry is a key id, a vertical bar, then the key in hex, and both halves are appended
        // to the parallel debug lists. For example, "k1|A1B2" adds id "k1" and key "A1B2".
        String entry = c.GetRawValue();
        int separator = entry.IndexOf("|", StringComparison.Ordinal);
        String keyId = EdiText.Substring(entry, 0, separator);
        String key = EdiText.SubstringFrom(entry, separator + 1);
        this.debugKeyIds.Add(keyId);
        this.debugKeys.Add(key);
      }
    }
    else if (c.IsNamed("TransformSoapHeaderPayload"))
    {
      if (c.IsGet())
      {
        // bool.ToString returns "True" or "False", so boolean settings read back in that form.
        value = this.transformHeaderPayload.ToString();
      }
      else
      {
        this.transformHeaderPayload = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("TransformSoapBodyPayload"))
    {
      if (c.IsGet())
      {
        value = this.transformBodyPayload.ToString();
      }
      else
      {
        this.transformBodyPayload = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("SignSoapHeaderPayload"))
    {
      if (c.IsGet())
      {
        value = this.signHeaderPayload.ToString();
      }
      else
      {
        this.signHeaderPayload = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("EncryptSoapBodyPayload"))
    {
      if (c.IsGet())
      {
        value = this.encryptBodyPayload.ToString();
      }
      else
      {
        this.encryptBodyPayload = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("NormalizeIssuerSubject"))
    {
      if (c.IsGet())
      {
        value = this.IsNormalizeIssuerSubject().ToString();
      }
      else
      {
        this.SetNormalizeIssuerSubject(c.GetBoolValue());
      }
    }
    else if (c.IsNamed("RootSoapContent"))
    {
      if (c.IsGet())
      {
        value = this.GetRootContent() ?? "";
      }
    }
    else if (c.IsNamed("rootSoapEncoding"))
    {
      if (c.IsGet())
      {
        value = this.charset ?? "";
      }
    }
    else if (c.IsNamed("requiredElement"))
    {
      if (c.IsGet())
      {
        value = this.requiredElement ?? "";
      }
      else
      {
        this.requiredElement = c.GetValue();
      }
    }
    else if (c.IsNamed("SigningSecurityTokenFormat"))
    {
      if (c.IsGet())
      {
        value = this.GetSigningTokenFormat().ToString();
      }
      else
      {
        this.SetSigningTokenFormat(c.GetIntValue());
      }
    }
    else if (c.IsNamed("EncryptionSecurityTokenFormat"))
    {
      if (c.IsGet())
      {
        value = this.GetEncryptionTokenFormat().ToString();
      }
      else
      {
        this.SetEncryptionTokenFormat(c.GetIntValue());
      }
    }
    else if (c.IsNamed("SoapVer"))
    {
      if (c.IsGet())
      {
        value = this.GetSoapVersion().ToString();
      }
      else
      {
        this.SetSoapVersion(c.GetIntValue());
      }
    }
    else if (c.IsNamed("UsePasswordNonce"))
    {
      if (c.IsGet())
      {
        value = this.AllowsPasswordNonce().ToString();
      }
      else
      {
        this.SetAllowPasswordNonce(c.GetBoolValue());
      }
    }
    else if (c.IsNamed("SigningSoapBodyPayloadChildId"))
    {
      if (c.IsGet())
      {
        value = this.bodyChildId ?? "";
      }
      else
      {
        this.bodyChildId = c.GetValue();
      }
    }
    else if (c.IsNamed("signTTL"))
    {
      if (c.IsGet())
      {
        value = this.signTtl.ToString();
      }
      else
      {
        this.signTtl = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("buildInclusiveNamespaces"))
    {
      if (c.IsGet())
      {
        value = this.buildInclusiveNamespaces.ToString();
      }
      else
      {
        this.buildInclusiveNamespaces = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("ExcludeBodyIdForUnsignedMsg"))
    {
      if (c.IsGet())
      {
        value = this.excludeBodyIdForUnsignedMsg.ToString();
      }
      else
      {
        this.excludeBodyIdForUnsignedMsg = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("EnableSendingSoap"))
    {
      if (c.IsGet())
      {
        value = this.enableSendingSoap.ToString();
      }
      else
      {
        this.enableSendingSoap = c.GetBoolValue();
      }
    }
    else if (c.IsNamed("SkipHeadingEmptyLines"))
    {
      if (c.IsGet())
      {
        value = this.skipHeadingEmptyLines.ToString();
      }
      else
      {
        this.skipHeadingEmptyLines = c.GetBoolValue();
      }
    }
    else
    {
      value = base.ApplyConfigEntry(c);
    }

    return value;
  }

  public void SetDebugScope(String value)
  {
    this.debugScope = value;
  }

  /// <summary>
  /// Closes and drops every cached MIME part, and resets stream, parsing, path, key, token and most
  /// option fields so another message can be read. Certificates, signerCertNames, requiredElement,
  /// foundActor, soapVersion, pendingInput and the logWriter keep their values.
  /// </summary>
  public void ResetState()
  {
    this.partIndex = 0;
    for (int i = 0; i < this.parts.Count; i++)
    {
      ((MimePart)this.parts[i]).Close();
    }

    this.parts.Clear();
    if (this.bodyPart != null)
    {
      this.bodyPart.Close();
      this.bodyPart = null;
    }

    this.pendingLine = Buffers.Empty;
    this.rootContent.Clear();
    this.charset = "UTF-8";
    this.inputStream = null;
    this.multipartReader = null;
    this.outputStream = null;
    this.contentType.Clear();
    this.startId.Clear();
    this.boundary.Clear();
    this.signedHeaders.Clear();
    this.signedIds.Clear();
    this.headerProcessed = false;
    this.signHeaderPayload = true;
    this.bodyPayload.Clear();
    this.encryptBodyPayload = true;
    this.securityPath.Clear();
    this.usernameTokenPath.Clear();
    this.keyIds.Clear();
    this.keyPaths.Clear();
    this.decryptedKeys.Clear();
    this.tokenIds.Clear();
    this.tokenValueTypes.Clear();
    this.tokenValues.Clear();
    // The reader must be cleared together with rootContent; otherwise paths from the previous
    // message would still resolve.
    this.reader.Reset();
    this.logLevel = 1;
    this.debugScope = "all";
    this.decrypted = false;
    this.signatureVerified = false;
    this.username = "";
    this.securityActor = "";
    this.createdText = "";
    this.usernameSent = false;
    this.allowPasswordNonce = true;
    this.wssePrefix = "wsse";
    this.wsuPrefix = "wsu";
    this.timestampId.Clear();
    this.signingTokenFormat = 0;
    this.encryptionTokenFormat = 0;
    this.SetSoapPrefix("soapenv");
    this.buildInclusiveNamespaces = true;
    this.debugKeyIds.Clear();
    this.debugKeys.Clear();
    this.transformHeaderPayload = false;
    this.transformBodyPayload = false;
    this.excludeBodyIdForUnsignedMsg = false;
    this.signCount = 0;
    this.signTtl = false;
  }

  public String GetRootContent()
  {
    String content = this.rootContent.ToText();
    return content;
  }

  public void SetLogWriter(LogSink writer)
  {
    this.logWriter = writer;
  }

  /// <summary>
  /// Parses part headers starting from the bytes in pendingLine, which ReadNextPartHeader or
  /// ParseMimeMessage has prepared.
  /// </summary>
  private bool ReadPartHeaders(MimePart part)
  {
    bool result = XmlSecUtil.ReadPartHeaders(part, this.pendingLine, base.DefaultCharset);
    return result;
  }

  /// <summary>
  /// Takes a Content-Type value, stores it, and reads its start and boundary parameters through a
  /// temporary MimePart whose header parsing begins with that value. The start value goes through
  /// Base64Decoder.Decode, and one pair of enclosing angle brackets is removed; for example, a
  /// decoded "&lt;root@x&gt;" becomes "root@x".
  /// </summary>
  public void ParseMimeMessage(String value)
  {
    this.contentType.Set(value);
    // Puts the Content-Type into pendingLine so ReadPartHeaders parses it as a header line. The
    // value stays there afterwards, so ReadIncoming does not read a first line of its own.
    this.pendingLine = this.contentType.GetBytes();
    MimePart part = null;
    try
    {
      try
      {
        part = new MimePart();
        part.Open(this.pendingInput.GetText());
      }
      catch (IOException e)
      {
        // FailWith always throws, so header reading below runs only on a part that opened; the
        // finally block closes the part in either case.
        this.FailWith(1224, e);
      }

      this.ReadPartHeaders(part);
      Slot headers = new Slot();
      part.GetHeaders(headers);
      ObjectList headerList = MimeHeaderList.Parse(headers.GetText());
      for (int i = 0; i < headerList.Count; i++)
      {
        MimeHeaderList header = (MimeHeaderList)headerList[i];
        if (header.NameIs("start"))
        {
          this.startId.Set(Base64Decoder.Decode(header.GetValue()));
          if (this.startId.StartsWith("<") && this.startId.EndsWith(">"))
          {
            this.startId.RemoveStart(1);
            this.startId.SetLength(this.startId.Length() - 1);
          }
        }
        else if (header.NameIs("boundary"))
        {
          this.boundary.Set(header.GetValue());
        }
      }
    }
    finally
    {
      if (part != null)
      {
        part.Close();
      }
    }

  }

  /// <summary>
  /// Fills rootContent from inputStream in one of three ways, then parses it with LoadRootSoap.
  /// Pending bytes that start with '&lt;' are used directly as the envelope. Without a boundary,
  /// all remaining input is read as one part. With a boundary, the preamble is skipped and the
  /// start part's content is copied.
  /// </summary>
  public void ReadIncoming()
  {
    ByteSink input = this.inputStream;
    // When the Incoming category is enabled, the input is wrapped so its raw bytes are also saved
    // through logWriter with the ".in" suffix.
    if (this.ShouldLog("Incoming"))
    {
      input = new SavingStream(input, this.logWriter, ".in", this.contentType.GetText());
    }

    this.multipartReader = new MultipartReader(input, Buffers.HeaderTerminator);
    MultipartReader partReader = this.multipartReader;
    // pendingLine is empty only when ParseMimeMessage has not run since the last reset. The first
    // line is then read, leading CRLF pairs are optionally stripped, and one CRLF is appended.
    if (this.pendingLine.Length == 0)
    {
      ByteBuffer line = new ByteBuffer();
      line.Assign(partReader.ReadLine());
      if (this.skipHeadingEmptyLines)
      {
        // For example, a first line of CRLF CRLF "<Envelope" loses both pairs before the CRLF is
        // appended.
        while (line.StartsWith(Buffers.CrLf))
        {
          line.Remove(0, 2);
        }
      }

      line.Append(Buffers.CrLf);
      this.pendingLine = line.ToArray();
    }

    this.rootContent.SetCharset(this.charset);
    // 60 is the ASCII code of '<'. pendingLine is never empty here because CRLF was appended above
    // or ParseMimeMessage filled it.
    if (this.pendingLine[0] == 60)
    {
      this.rootContent.Assign(this.pendingLine);
    }
    else
    {
      if (0 == this.boundary.Length())
      {
        // Boundary mode is turned off and the delimiter emptied, so Read returns plain bytes in
        // 1024-byte chunks until it reports 0 or less at the end of the stream.
        partReader.SetBoundaryMode(false);
        partReader.SetDelimiter(Buffers.Empty);
        byte[] buffer = new byte[1024];
        while (true)
        {
          try
          {
            int read = partReader.Read(buffer);
            if (0 >= read)
            {
              break;
            }

            this.rootContent.Write(buffer, 0, read);
          }
          catch (IOException e)
          {
            this.FailWith(1224, e);
          }
        }

        this.LogInfo("Read Only one part:");
        this.LogInfo(this.rootContent.ToText());
      }
      else
      {
        // MIME boundaries appear in the body prefixed by two hyphens. ReadToDelimiter consumes
        // everything before the first one.
        partReader.SetBoundaryMode(true);
        partReader.SetDelimiter(EdiText.ToBytes("--" + this.boundary.GetText()));
        String preamble = partReader.ReadToDelimiter(base.DefaultCharset);
        // FindPartById reads parts ahead through the stream until it reaches the part whose id
        // equals the start parameter.
        this.bodyPart = this.FindPartById(this.startId.GetText());
        if (this.bodyPart == null)
        {
          this.Fail(1225, "Cannot find body part.");
        }

        // Parts found by reading ahead are already written; this load covers a body part whose
        // content has not been read.
        if (!this.bodyPart.IsLoaded())
        {
          try
          {
            SecurityMessageProcessor.WritePartContent(this.bodyPart, this.multipartReader, this.boundary);
          }
          catch (IOException e)
          {
            this.FailWith(1224, e);
          }
        }

        try
        {
          this.bodyPart.CopyContentTo(this.rootContent);
        }
        catch (IOException e)
        {
          this.FailWith(1224, e);
        }
      }

    }

    this.LoadRootSoap();
    if (this.ShouldLog("IncomingMessage"))
    {
      // The envelope is saved with the ".ieb" suffix only after LoadRootSoap has succeeded.
      this.logWriter.WriteData(".ieb", this.rootContent.ToArray());
    }

  }

  /// <summary>
  /// Parses rootContent into reader and derives the state the rest of the class uses. soapPrefix
  /// and soapVersion come from the Envelope, usernameTokenPath, securityPath and signedHeaders from
  /// the Header, and bodyPayload from the Body. It runs again after every decryption, so each
  /// rewrite of rootContent refreshes these values.
  /// </summary>
  private void LoadRootSoap()
  {
    this.reader.Reset();
    this.reader.SetPreserveWhitespace(true);
    try
    {
      if (2 <= this.logLevel)
      {
        this.LogDebug("Loading root soap:" + this.rootContent.ToText());
      }

      this.reader.Load(this.rootContent.ToText());
    }
    catch (Exception e)
    {
      // Any parse failure is reported as code 1226, and the paths below are not recomputed.
      this.FailWith(1226, e);
    }

    this.reader.Select("/Envelope");
    // The Envelope's own prefix is taken as the SOAP prefix, and the namespace declared for that
    // prefix decides the version. With no prefix, soapVersion keeps its previous value.
    this.SetSoapPrefix(this.reader.GetCurrentPrefix());
    if (!EdiText.IsEmpty(this.soapPrefix))
    {
      for (int i = 0; i < this.reader.GetNamespaces().Count; i++)
      {
        NamespaceDeclaration declaration = (NamespaceDeclaration)this.reader.GetNamespaces()[i];
        if (declaration.GetPrefix().Equals(this.soapPrefix))
        {
          if (declaration.GetNamespaceUri().Equals("http://schemas.xmlsoap.org/soap/envelope/"))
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

    if (this.reader.Exists("/Envelope/Header"))
    {
      this.reader.Select("/Envelope/Header");
      // SOAP 1.1 names the targeting attribute actor and SOAP 1.2 names it role; every Security
      // lookup below uses the matching name.
      String roleAttribute = 1 == this.soapVersion ? "actor" : "role";
      this.securityPath.Clear();
      this.usernameTokenPath.Clear();
      // With a configured securityActor, the UsernameToken is taken only from the Security header
      // whose role equals it; for example, role "urn:a" gives
      // /Envelope/Header/Security[@role="urn:a"].
      if (0 < this.securityActor.Length)
      {
        String actorPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.securityActor + "\"]";
        if (this.reader.Exists(actorPath + "/UsernameToken"))
        {
          this.usernameTokenPath.Set(actorPath);
        }
      }

      // Otherwise the first Security/UsernameToken match decides, and the path of its parent
      // Security element is stored.
      if (0 >= this.usernameTokenPath.Length())
      {
        String tokenPath = "/Envelope/Header/Security/UsernameToken";
        if (this.reader.Exists(tokenPath))
        {
          XmlNode security = this.reader.GetNode(tokenPath).GetParent();
          this.usernameTokenPath.Set(security.GetPath());
        }
      }

      bool foundSecurity = false;
      // A role remembered from an earlier load fixes securityPath to the Security header with that
      // role, and the header scan in the else branch is skipped. If no header has that role,
      // securityPath stays empty.
      if (0 < this.foundActor.Length())
      {
        String actorPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.foundActor.GetText() + "\"]";
        if (this.reader.Exists(actorPath))
        {
          this.securityPath.Set(actorPath);
        }
      }
      else
      {
        // Walks the header children in order. The first Security element that has no UsernameToken
        // and no role attribute is selected by position. One that has a role records the role in
        // foundActor and, when no UsernameToken path is known, is selected by role; selected stays
        // false then, so later Security children are still examined.
        String path = "/Envelope/Header";
        this.reader.Select(path);
        ObjectList children = this.reader.GetChildren();
        int securityCount = 0;
        bool selected = false;
        for (int i = 0; i < children.Count; i++)
        {
          XmlNode child = (XmlNode)children[i];
          if (child.MatchesName("Security"))
          {
            foundSecurity = true;
            securityCount++;
            if (!selected)
            {
              bool hasUsernameToken = null != child.FindChild("UsernameToken");
              if (!hasUsernameToken)
              {
                String actor = null;
                for (int j = 0; j < child.attributes.Count; j++)
                {
                  XmlAttributeNode attribute = (XmlAttributeNode)child.attributes[j];
                  if (attribute.HasName(roleAttribute))
                  {
                    actor = attribute.GetValue();
                    this.foundActor.Set(actor);
                    break;
                  }
                }

                if (EdiText.IsEmpty(actor))
                {
                  selected = true;
                  // securityCount is this element's 1-based position among the Security children;
                  // for example, the second Security child gives /Envelope/Header/Security[2].
                  path += "/Security[" + securityCount + "]";
                  this.securityPath.Set(path);
                }
                else
                {
                  if (0 >= this.usernameTokenPath.Length())
                  {
                    String actorPath = "/Envelope/Header/Security[@" + roleAttribute + "=\"" + this.foundActor.GetText() + "\"]";
                    if (this.reader.Exists(actorPath))
                    {
                      this.securityPath.Set(actorPath);
                    }
                  }
                }

              }
            }
          }
          else
          {
            // Every other header child replaces signedHeaders, so the last one seen before the
            // loop stops wins. With transformHeaderPayload set, the whole Header (the reader's
            // current path) is canonicalized with exclusive C14N instead, and its inner XML is
            // used.
            if (this.transformHeaderPayload)
            {
              String canonical = XmlSecUtil.Canonicalize(this.rootContent.ToText(), this.reader.GetCurrentPath(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
              XmlDocumentReader headerReader = new XmlDocumentReader(null, new Object());
              headerReader.SetPreserveWhitespace(true);
              headerReader.Load(canonical);
              headerReader.Select("/Header/");
              this.SetSignedHeaderXml(headerReader.GetInnerXml());
            }
            else
            {
              this.SetSignedHeaderXml(this.reader.GetSource(child.GetLineNumber(), child.GetDepth()));
            }

            // This runs after SetSignedHeaderXml, so the wsu-namespaced Id replaces the plain Id
            // that AddSignedId stored there.
            this.signedIds.Set(XmlSecUtil.GetAttributeNS(child, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
          }

          // The scan stops once a Security header is selected and some header XML has been
          // captured; header children after that point are not looked at.
          if (selected && 0 < this.signedHeaders.Length())
          {
            break;
          }
        }
      }

      // Security headers exist, but none qualified by role or position and none holds a
      // UsernameToken.
      if (foundSecurity && 0 >= this.usernameTokenPath.Length() && 0 >= this.securityPath.Length())
      {
        this.Fail(1201, "Cannot find valid Securty node or UsernameToken.");
      }

    }

    if (this.reader.Exists("/Envelope/Body"))
    {
      this.reader.Select("/Envelope/Body");
      // As with headers, the optional transform canonicalizes the Body element and takes its inner
      // XML, so bodyPayload holds the canonical form rather than the source text.
      if (this.transformBodyPayload)
      {
        String canonical = XmlSecUtil.Canonicalize(this.rootContent.ToText(), this.reader.GetCurrentPath(), "http://www.w3.org/2001/10/xml-exc-c14n#", "", true);
        XmlDocumentReader bodyReader = new XmlDocumentReader(null, new Object());
        bodyReader.SetPreserveWhitespace(true);
        bodyReader.Load(canonical);
        bodyReader.Select("/Body/");
        this.SetBodyPayload(bodyReader.GetInnerXml());
      }
      else
      {
        this.SetBodyPayload(this.reader.GetInnerXml());
      }
    }

  }

  /// <summary>
  /// Copies a part's body from the multipart reader into the part up to the next boundary, then
  /// marks the part loaded and flushes it. A CRLF at the end of a chunk is held back and written
  /// only if more data follows, so the line break before the boundary is not stored. Returns true
  /// whenever it does not throw.
  /// </summary>
  public static bool WritePartContent(MimePart part, MultipartReader partReader, Slot boundary)
  {
    partReader.SetBoundaryMode(false);
    partReader.SetDelimiter(Buffers.HeaderTerminator);
    partReader.SetBoundaryMode(true);
    partReader.SetDelimiter(EdiText.ToBytes("--" + boundary.GetText()));
    byte[] buffer = new byte[4096];
    byte[] heldBack = null;
    while (true)
    {
      int read = partReader.Read(buffer);
      if (0 >= read)
      {
        break;
      }

      if (null != heldBack)
      {
        part.Write(heldBack, 0, heldBack.Length);
        heldBack = null;
      }

      // For example, a last chunk "data" CR LF writes "data" and keeps the CRLF; the next Read
      // returns 0, so the CRLF is dropped. The check 1 < read keeps the index at read-2 in range.
      if (1 < read && 13 == buffer[read - 2] && 10 == buffer[read - 1])
      {
        heldBack = Buffers.CrLf;
        read -= 2;
      }
      else if (read == buffer.Length && 13 == buffer[read - 1])
      {
        byte[] next = new byte[1];
        int count = partReader.ReadRaw(next, 0, next.Length);
        if (0 < count)
        {
          int nextByte = next[0] & 255;
          // The LF completes a CRLF, so the CR is cut from this chunk and the pair is held back;
          // the LF has already been consumed from the stream.
          if (10 == nextByte)
          {
            heldBack = Buffers.CrLf;
            read--;
          }
          else
          {
            // The byte after the CR belongs to the data, so it is appended and the longer chunk
            // written; continue skips the normal write. If ReadRaw returns nothing, the chunk is
            // written with its CR.
            byte[] extended = new byte[read + 1];
            ArrayCopier.N(buffer, 0, extended, 0, read);
            extended[read] = (byte)(nextByte & 255);
            part.Write(extended, 0, read + 1);
            continue;
          }
        }
      }

      part.Write(buffer, 0, read);
    }

    part.SetLoaded(true);
    part.Flush();
    bool result = true;
    return result;
  }

  private bool ExpectsPreamble()
  {
    bool result = false;
    return result;
  }

  /// <summary>
  /// Reads the line after a part's content in header mode and decides whether another part follows.
  /// A line starting with "--", such as the closing marker after the last boundary, means no more
  /// parts. A line starting with CRLF has that CRLF moved to the end and is stored in pendingLine
  /// for ReadPartHeaders. Any other line clears pendingLine, and the result is true only when
  /// pendingLine is not empty.
  /// </summary>
  private bool ReadNextPartHeader()
  {
    MultipartReader partReader = this.multipartReader;
    partReader.SetBoundaryMode(false);
    partReader.SetDelimiter(Buffers.HeaderTerminator);
    byte[] line = partReader.ReadLine();
    if (0 == line.Length && this.ExpectsPreamble())
    {
      line = partReader.ReadLine();
      if (0 < line.Length && !ByteBuffer.BeginsWith(line, EdiText.ToBytes("--")))
      {
        if (!ByteBuffer.BeginsWith(line, Buffers.CrLf))
        {
          ByteBuffer prefixed = new ByteBuffer(Buffers.CrLf);
          prefixed.Append(line);
          line = prefixed.ToArray();
        }
      }
    }

    bool found;
    if (ByteBuffer.BeginsWith(line, EdiText.ToBytes("--")))
    {
      found = false;
    }
    else
    {
      // For example, CRLF followed by "Content-Id: <p2>" becomes "Content-Id: <p2>" CRLF. A bare
      // CRLF becomes just CRLF, which still counts as found.
      if (ByteBuffer.BeginsWith(line, Buffers.CrLf))
      {
        ByteBuffer header = new ByteBuffer();
        header.SetBytes(line, 2, line.Length - 2);
        header.Append(Buffers.CrLf);
        this.pendingLine = header.ToArray();
      }
      else
      {
        this.pendingLine = Buffers.Empty;
      }

      found = 0 < this.pendingLine.Length;
    }

    return found;
  }

  /// <summary>
  /// Checks one ds:Signature. Each Reference is digested, from rootContent for "#id" or from the
  /// MIME part for "cid:", and compared with its DigestValue; then the canonical SignedInfo is
  /// checked against SignatureValue with the signing certificate. Failures throw through Fail or
  /// FailWith. Ids and digests join verifiedIds only after the signature value verifies.
  /// </summary>
  private void VerifySignature(XmlNode signature, String signaturePath)
  {
    XmlNode canonicalization = XmlSecUtil.FindChild(signature, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
    String canonicalizationAlgorithm = XmlSecUtil.GetAttribute(canonicalization, "Algorithm");
    String signatureMethod = XmlSecUtil.GetChildAttribute(signature, "SignatureMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
    String signatureValue = XmlSecUtil.GetChildText(signature, "SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
    String inclusivePrefixes = XmlSecUtil.GetChildAttribute(canonicalization, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
    XmlNode keyInfo = XmlSecUtil.FindChild(signature, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    // Captured before NotifySigner, which may set the signing certificate from the message's
    // token; the chain check below depends on this earlier state.
    bool noSigningCertificate = null == this.GetSigningCertificate();
    this.NotifySigner(keyInfo);
    XmlNode envelope = this.reader.GetNode("/Envelope");
    ObjectList references = XmlSecUtil.FindChildren(signature, "Reference", "http://www.w3.org/2000/09/xmldsig#");
    List<String> ids = new List<String>();
    List<String> digests = new List<String>();
    for (int i = 0; i < references.Count; i++)
    {
      XmlNode reference = (XmlNode)references[i];
      String uri = XmlSecUtil.GetAttribute(reference, "URI");
      this.LogDebug("Verify ref uri=" + uri);
      String referenceDigestMethod = XmlSecUtil.GetChildAttribute(reference, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      String digestValue = XmlSecUtil.GetChildText(reference, "DigestValue", "http://www.w3.org/2000/09/xmldsig#");
      String transform = XmlSecUtil.GetChildAttribute(reference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      String prefixList = XmlSecUtil.GetChildAttribute(reference, "InclusiveNamespaces", "http://www.w3.org/2001/10/xml-exc-c14n#", "PrefixList");
      MimePart attachment = null;
      String actualDigest = "";
      Slot plainDigest = new Slot();
      String referenceId = "";
      if (uri.StartsWith("#", StringComparison.Ordinal))
      {
        String id = EdiText.SubstringFrom(uri, 1);
        referenceId = id;
        actualDigest = this.ComputeReferenceDigest(this.rootContent.ToText(), id, transform, prefixList, referenceDigestMethod, envelope.GetPrefix(), envelope.GetNamespaceUri());
      }
      else if (uri.StartsWith("cid:", StringComparison.Ordinal))
      {
        String contentId = EdiText.SubstringFrom(uri, 4);
        referenceId = contentId;
        attachment = this.FindPartById(contentId);
        if (attachment == null)
        {
          this.Fail(1225, "Cannot find part with id: " + contentId + " to verify.");
        }
        else
        {
          // The hash name is the fragment after '#' in the digest URI; for example,
          // ".../xmlenc#sha256" gives "sha256".
          String hashName = EdiText.SubstringFrom(referenceDigestMethod, referenceDigestMethod.IndexOf('#') + 1);
          attachment.SetDigestAlgorithm(hashName);
          attachment.SetTransform(transform);
          Slot digest = new Slot();
          try
          {
            // plainDigest receives the uncanonicalized digest as well, and it is used below if the
            // canonical digest does not match.
            attachment.ComputeDigest(digest, false, plainDigest, !this.canonicalizeDigest);
          }
          catch (IOException e)
          {
            this.FailWith(1224, e);
          }

          actualDigest = EdiText.BytesToString(digest.GetBytes());
        }
      }
      else
      {
        this.Fail(1228, "Unknown reference: " + uri);
      }

      // Line breaks are removed from both values, since base64 text in XML may be wrapped, before
      // they are compared as strings.
      digestValue = digestValue.Replace("\n", "");
      digestValue = digestValue.Replace("\r", "");
      actualDigest = actualDigest.Replace("\n", "");
      actualDigest = actualDigest.Replace("\r", "");
      this.LogDebug("Verify ref DigestValue=" + digestValue);
      this.LogDebug("Verify ref ActualDigest=" + actualDigest);
      bool matched = digestValue.Equals(actualDigest);
      if (!matched)
      {
        // plainDigest is filled only for attachments, so a "#id" reference has no second
        // comparison.
        if (0 < plainDigest.Length())
        {
          this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
          matched = digestValue.Equals(EdiText.BytesToString(plainDigest.GetBytes()));
        }
      }

      if (!matched)
      {
        // For attachments, the transform, the transformed headers and the content are logged
        // before the failure, to show what was actually hashed.
        if (attachment != null)
        {
          this.LogError("Attachment Uri:" + uri);
          this.LogError("Attachment transform:" + attachment.GetTransform());
          Slot transformedHeaders = new Slot();
          attachment.GetTransformedHeaders(transformedHeaders);
          this.LogError("Attachment transformed headers:" + transformedHeaders.GetText());
          this.LogError("Attachment transformed content:");
          try
          {
            ByteBuffer content = new ByteBuffer();
            ReferenceTransformer transformer = new ReferenceTransformer(this.pendingInput.GetText(), "");
            this.LogStream(attachment.OpenTransformed(false, transformer, content, false));
          }
          catch (IOException e)
          {
            this.LogError("Not able to read transformed content." + EdiException.Describe(e));
          }
        }

        this.Fail(1229, "Digest verification failed for: " + uri + ", Expected: " + digestValue + ", but was: " + actualDigest);
      }

      // Only ids from earlier, already verified signatures are consulted; a reference to one of
      // them with a different DigestValue fails with code 1226.
      String previousDigest = this.FindDigestForId(referenceId);
      if (!EdiText.IsEmpty(previousDigest))
      {
        if (!EdiText.AreEqual(previousDigest, digestValue))
        {
          this.Fail(1226, "Invalid document, there are multiple digests values for the same id: " + referenceId + ", first digest: " + previousDigest + ", second digest : " + actualDigest);
        }
      }

      // An id already recorded by an earlier signature is not added again, so verifiedIds keeps
      // one entry for each id.
      if (!this.ContainsDigestId(referenceId))
      {
        ids.Add(referenceId);
        digests.Add(digestValue);
      }

    }

    // Checked after the loop. With zero references the loop does nothing, so this is the failure
    // path for an empty SignedInfo.
    if (0 == references.Count)
    {
      this.Fail(1227, "Failed to verify signature: the signature has no references.");
    }

    if (0 < ids.Count)
    {
      // With an empty sign method, TransformSignature returns the canonicalized SignedInfo text,
      // which is the input that SignatureValue covers.
      String signedInfo = this.TransformSignature(canonicalizationAlgorithm, inclusivePrefixes, signaturePath, "", (EncryptionConfig)null);
      try
      {
        XmlSecUtil.VerifySignature(signedInfo, this.GetSigningCertificate(), signatureMethod, signatureValue);
        // The chain is validated only for a certificate taken from the message during this call,
        // not for one the caller supplied.
        if (noSigningCertificate && null != this.GetSigningCertificate())
        {
          this.ValidateSignerChain();
        }

        this.verifiedIds.AddRange(ids);
        this.verifiedDigests.AddRange(digests);
      }
      catch (Exception e)
      {
        // Any verification or chain error, including the EdiException from ValidateSignerChain,
        // becomes code 1227 with the original message.
        this.FailWith(1227, e);
      }
    }

  }

  /// <summary>
  /// Linear search that returns the digest recorded for the first matching id, or an empty string
  /// when the id is not there.
  /// </summary>
  private String FindDigestForId(String id)
  {
    for (int i = 0; i < this.verifiedIds.Count; i++)
    {
      if (EdiText.AreEqual(id, this.verifiedIds[i]))
      {
        String digest = this.verifiedDigests[i];
        return digest;
      }
    }

    String none = "";
    return none;
  }

  public bool ContainsDigestId(String id)
  {
    for (int i = 0; i < this.verifiedIds.Count; i++)
    {
      if (EdiText.AreEqual(id, this.verifiedIds[i]))
      {
        bool found = true;
        return found;
      }
    }

    bool notFound = false;
    return notFound;
  }

  /// <summary>
  /// Builds trusted certificates from signerCertNames and validates the signing certificate's chain
  /// against them; a nonzero result is thrown as that code. Validation is skipped only when
  /// allowUntrustedChain is true and no trusted names are set.
  /// </summary>
  private void ValidateSignerChain()
  {
    ObjectList trusted = new ObjectList();
    for (int i = 0; i < this.signerCertNames.Count; i++)
    {
      String name = (String)this.signerCertNames[i];
      EncryptionConfig certificate = new EncryptionConfig(7, name, "", "*");
      trusted.Add(certificate);
    }

    if (!this.allowUntrustedChain || 0 < trusted.Count)
    {
      CertChainValidator validator = new CertChainValidator();
      validator.SetTrustedCertificates(trusted);
      int result = validator.Validate(this.GetSigningCertificate());
      if (0 != result)
      {
        throw new EdiException(result, "The signature value is ok, but the signer cert chain is not trusted. Code: " + result);
      }
    }

  }

  /// <summary>
  /// Decrypts one xenc:EncryptedData node. It finds the session key named by KeyInfo, decrypting
  /// and caching the matching EncryptedKey on first use. It then either decrypts the referenced
  /// MIME attachment in place and returns an empty string, or decrypts CipherValue and returns the
  /// plaintext in charset.
  /// </summary>
  private String DecryptElement(XmlNode element)
  {
    String id = XmlSecUtil.GetAttribute(element, "Id");
    String mimeType = XmlSecUtil.GetAttribute(element, "MimeType");
    String type = XmlSecUtil.GetAttribute(element, "Type");
    String algorithm = XmlSecUtil.GetChildAttribute(element, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#", "Algorithm");
    String keyId = "";
    XmlNode keyInfo = XmlSecUtil.FindChild(element, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    // Without KeyInfo, keyId stays empty and the fallback after the loop picks the first decrypted
    // key. The wsse 1.0 reference is tried before the 1.1 one.
    if (keyInfo != null)
    {
      keyId = XmlSecUtil.GetChildAttribute(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "URI");
      if (EdiText.IsEmpty(keyId))
      {
        keyId = XmlSecUtil.GetChildAttribute(keyInfo, "Reference", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd", "URI");
      }

      if (EdiText.IsEmpty(keyId))
      {
        this.Fail(1230, "Could not find key id for: " + id);
      }

      // Only same-document references such as "#EK-1" are accepted, and the '#' is removed before
      // the lookup.
      if (!keyId.StartsWith("#", StringComparison.Ordinal))
      {
        this.Fail(1230, "Invalid key reference id: " + keyId);
      }

      keyId = EdiText.SubstringFrom(keyId, 1);
    }

    ByteArrayBuilder key = new ByteArrayBuilder();
    int keyIndex = -1;
    // With a keyId, entries with other ids are skipped. With an empty keyId nothing is skipped:
    // every EncryptedKey is decrypted and cached in order, and the loop stops early only at an
    // entry whose own Id is empty.
    for (int i = 0; i < this.keyIds.Count; i++)
    {
      if (!EdiText.IsEmpty(keyId) && !this.keyIds[i].Equals(keyId))
      {
        continue;
      }

      if (this.keyIds[i].Equals(keyId))
      {
        keyIndex = i;
      }

      // A non-null entry is a key decrypted earlier and is reused without touching the certificate
      // again.
      key = (ByteArrayBuilder)this.decryptedKeys[i];
      if (null == key)
      {
        this.LogDebug("Decrypting Key: " + keyId);
        // ReadEncryptedKey selects the key's node in reader, so reader's current position changes
        // here.
        EncryptedKeyInfo keyData = this.ReadEncryptedKey(this.reader, this.keyPaths[i].ToString());
        this.NotifyRecipient(i, algorithm);
        // With neither certificate set, processing continues only at logLevel 2 or more with debug
        // keys configured; otherwise it fails with code 1238.
        if (this.GetEncryptionCertificate() == null && this.GetDecryptionCertificate() == null)
        {
          if (2 <= this.logLevel && 0 < this.debugKeys.Count)
          {
            this.LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
          }
          else
          {
            this.Fail(1238, "Cannot decrypt key. No certificate is specified.");
          }
        }

        key = new ByteArrayBuilder();
        try
        {
          this.LogDebug("doDecryptKey now");
          // A single debug key is used whatever its id. With several, the one whose id equals
          // keyId is used; if none matches, key stays empty and the certificate path below runs.
          if (this.GetEncryptionCertificate() == null && 2 <= this.logLevel && 0 < this.debugKeys.Count)
          {
            this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
            if (1 == this.debugKeys.Count)
            {
              this.LogDebug("There is only one debug symmetric key, just use it: " + this.debugKeys[0]);
              if (1 == this.debugKeyIds.Count)
              {
                this.LogDebug("There is only one debug symmetric key, its key id is: " + this.debugKeyIds[0]);
              }

              key.SetBytes(EdiText.FromHex(this.debugKeys[0].ToString()));
            }
            else
            {
              this.LogDebug("Try to find debug symmetric key, by key id: " + keyId);
              for (int j = 0; j < this.debugKeyIds.Count; j++)
              {
                String debugKeyId = this.debugKeyIds[j].ToString();
                if (EdiText.AreEqual(debugKeyId, keyId))
                {
                  String debugKey = this.debugKeys[j].ToString();
                  this.LogDebug("OK, found debug symmetric key: " + debugKey);
                  key.SetBytes(EdiText.FromHex(debugKey));
                  break;
                }
              }
            }
          }

          // encryptionCertificate is tried first. If that throws and decryptionCertificate exists,
          // a second attempt is made with it, and a failure there propagates from this block.
          if (0 == key.Length())
          {
            try
            {
              this.DecryptKey(keyData, this.GetEncryptionCertificate(), algorithm, key);
            }
            catch (Exception e)
            {
              if (null != this.decryptionCertificate)
              {
                this.DecryptKey(keyData, this.decryptionCertificate, algorithm, key);
              }
              else
              {
                // Wrapped as EdiException so the catch below adds issuer and serial details to the
                // message.
                throw new EdiException(e);
              }
            }
          }

          if (2 <= this.logLevel)
          {
            this.LogDebug("decrypted symmetric key:" + EdiText.ToHex(key.ToArray()));
            this.LogDebug("DebugSymmetricKey=" + keyId + "|" + EdiText.ToHex(key.ToArray()));
          }

          // The key is cached at the same index as its id and path, so later EncryptedData
          // elements that reference it skip decryption.
          this.decryptedKeys.ReplaceAt(key, i);
        }
        catch (EdiException e)
        {
          XmlNode encryptedKey = this.reader.GetNode(this.keyPaths[i].ToString());
          String requiredIssuer = XmlSecUtil.GetChildText(encryptedKey, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
          String requiredSerial = XmlSecUtil.GetChildText(encryptedKey, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
          String message = "Cannot decrypt key. This may indicate the incorrect certificate is specified.";
          if (!EdiText.IsEmpty(requiredIssuer))
          {
            EncryptionConfig certificate = this.GetEncryptionCertificate();
            if (!requiredIssuer.Equals(certificate.GetIssuer()))
            {
              message = message + " The required certificate's issuer is: '" + requiredIssuer + "' but the specified certificate's issuer is '" + certificate.GetIssuer() + "'.";
            }

            if (!requiredSerial.Equals(certificate.GetSerialNumber()))
            {
              String hexSerial = certificate.GetSerialNumber();
              String decimalSerial = HexEncoder.HexToDecimal(hexSerial);
              message = message + " The required certificate's serial number is: '" + requiredSerial + "' but the specified certificate's serial number is '" + decimalSerial + "' (Hex:'" + hexSerial + "').";
            }
          }

          message = message + " Inner Exception: " + e.GetDetail();
          this.Fail(1238, message);
        }
      }

      if (0 <= keyIndex)
      {
        break;
      }
    }

    // No id matched. Without a keyId the first cached key is used; otherwise decryption fails with
    // code 1230.
    if (0 > keyIndex)
    {
      if (EdiText.IsEmpty(keyId) && 0 < this.decryptedKeys.Count)
      {
        keyIndex = 0;
        key = (ByteArrayBuilder)this.decryptedKeys[0];
      }
      else
      {
        this.Fail(1230, "Cannot find key for id: " + keyId);
      }
    }

    XmlNode cipherData = XmlSecUtil.FindChild(element, "CipherData", "http://www.w3.org/2001/04/xmlenc#");
    XmlNode cipherReference = XmlSecUtil.FindChild(cipherData, "CipherReference", "http://www.w3.org/2001/04/xmlenc#");
    String cipherValue = XmlSecUtil.GetChildText(cipherData, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
    if (cipherReference == null && EdiText.IsEmpty(cipherValue))
    {
      this.Fail(1231, "No CipherReference or CipherValue node found in: " + id);
    }

    // Attachment case: only "cid:" references are allowed. The part is found by content id and
    // decrypted in place with the session key and the multipart boundary.
    if (cipherReference != null)
    {
      String uri = XmlSecUtil.GetAttribute(cipherReference, "URI");
      if (!uri.StartsWith("cid:", StringComparison.Ordinal))
      {
        this.Fail(1232, "Only cid references are supported.");
      }

      String contentId = EdiText.SubstringFrom(uri, 4);
      if (EdiText.IsEmpty(contentId))
      {
        this.Fail(1226, "Bad format, the cid is empty.");
      }

      String transform = XmlSecUtil.GetChildAttribute(cipherReference, "Transform", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      MimePart part = this.FindPartById(contentId);
      if (null == part)
      {
        this.Fail(1225, "Cannot find part with id: " + contentId);
      }

      try
      {
        part.SetEncrypted(true);
        part.SetEncryptedType(type);
        part.Decrypt(key, algorithm, this.boundary);
      }
      catch (IOException e)
      {
        this.FailWith(1236, e);
      }

      if (!EdiText.IsEmpty(mimeType))
      {
        part.SetMimeType(mimeType);
      }

      // The plaintext lives in the part, so callers that replace the EncryptedData source with
      // this result remove the element from the envelope.
      return "";
    }
    else
    {
      String plainText = EdiText.GetString(XmlSecUtil.Decrypt(cipherValue, algorithm, key), this.charset);
      return plainText;
    }

  }

  /// <summary>
  /// Picks how the session key is recovered. If IsKeyWrapAlgorithm accepts the EncryptedKey's
  /// algorithm, key agreement is used, and only ECDH-ES is supported (otherwise code 1248). Any
  /// other algorithm, including an empty one, is decrypted with the certificate's private key using
  /// the digest, MGF and OAEP values from ReadEncryptedKey.
  /// </summary>
  private void DecryptKey(EncryptedKeyInfo keyData, EncryptionConfig certificate, String algorithm, ByteArrayBuilder key)
  {
    if (!EdiText.IsEmpty(keyData.Algorithm) && SecurityMessageProcessor.IsKeyWrapAlgorithm(keyData.Algorithm))
    {
      if (EdiText.AreEqual(keyData.AgreementMethod, "http://www.w3.org/2009/xmlenc11#ECDH-ES"))
      {
        this.DecryptAgreedKey(keyData, certificate, algorithm, key);
      }
      else
      {
        this.Fail(1248, "Not supported for KeyAgreementMethod: " + keyData.AgreementMethod);
      }

    }
    else
    {
      XmlSecUtil.DecryptKeyValue(keyData.CipherValue, keyData.DigestMethod, certificate, keyData.Mgf, keyData.OaepParams, key);
    }

  }

  /// <summary>
  /// Performs ECDH-ES. The originator's base64 public key and curve build one key container, the
  /// recipient's private key from the certificate builds another, and DeriveKey runs the KDF over
  /// their agreement. For a key-wrap algorithm the derived key unwraps CipherValue; otherwise the
  /// derived key itself is the session key.
  /// </summary>
  private void DecryptAgreedKey(EncryptedKeyInfo keyData, EncryptionConfig certificate, String algorithm, ByteArrayBuilder key)
  {
    byte[] originatorKey = EdiText.FromBase64(keyData.OriginatorKey);
    // Lower-casing first means "URN:OID:" is stripped too; for example, "urn:oid:x" leaves "x".
    String curve = keyData.CurveOid.ToLower(CultureInfo.InvariantCulture);
    if (curve.StartsWith("urn:oid:", StringComparison.Ordinal))
    {
      curve = EdiText.SubstringFrom(curve, 8);
    }

    KeyState originatorState = new KeyState();
    originatorState.SetCurve(curve);
    originatorState.SetPublicKey(originatorKey);
    KeyContainer originator = new KeyContainer();
    originator.ImportKeyState(originatorState, false);
    KeyContainer recipient = new KeyContainer();
    KeyState recipientState = (KeyState)KeyDecoder.DecodePrivateKey(certificate);
    recipient.ImportKeyState(recipientState, true);
    byte[] sharedKey = this.DeriveKey(recipient, originator, keyData.Algorithm, algorithm, keyData.KdfMethod, keyData.KdfDigest);
    Slot result = new Slot();
    if (SecurityMessageProcessor.IsKeyWrapAlgorithm(keyData.Algorithm))
    {
      KeyUnwrapper unwrapper = new KeyUnwrapper();
      byte[] wrapped = EdiText.FromBase64(keyData.CipherValue);
      try
      {
        result.SetBytes(unwrapper.Unwrap(sharedKey, wrapped, 0, wrapped.Length));
      }
      catch (Exception)
      {
        // Any unwrap error is reported as code 712, and the original exception is not kept.
        this.Fail(712, "Error decrypting: Failed to unwrap AES key.");
      }

    }
    else
    {
      result.SetBytes(sharedKey);
    }

    key.SetFrom(result);
  }

  /// <summary>
  /// Selects the EncryptedKey at path and collects what DecryptKey needs. For key-wrap algorithms
  /// the whole element is reparsed by TransformWriter, whose KeyInfo supplies the agreement
  /// details. Otherwise the OAEP parameters (trimmed and unescaped), the MGF and the digest method
  /// are read directly.
  /// </summary>
  private EncryptedKeyInfo ReadEncryptedKey(XmlDocumentReader documentReader, String path)
  {
    documentReader.Select(path);
    XmlNode encryptedKey = documentReader.GetCurrentNode();
    XmlNode method = XmlSecUtil.FindChild(encryptedKey, "EncryptionMethod", "http://www.w3.org/2001/04/xmlenc#");
    String algorithm = XmlSecUtil.GetAttribute(method, "Algorithm");
    this.LogDebug("Algorithm: " + algorithm);
    EncryptedKeyInfo keyData = new EncryptedKeyInfo();
    if (SecurityMessageProcessor.IsKeyWrapAlgorithm(algorithm))
    {
      String xml = documentReader.GetOuterXml();
      TransformWriter writer = new TransformWriter(null, new Object());
      writer.SetPreserveWhitespace(true);
      writer.Load(xml);
      keyData = writer.KeyInfo;
    }
    else
    {
      String oaepParams = XmlSecUtil.GetChildText(method, "OAEPparams", "http://www.w3.org/2001/04/xmlenc#");
      Slot oaepValue = new Slot();
      if (!EdiText.IsEmpty(oaepParams))
      {
        this.LogDebug("OAEPparaams: " + oaepParams);
        oaepValue.Set(oaepParams);
        oaepValue.Trim();
        oaepValue.Unescape();
      }

      keyData.OaepParams = oaepValue.GetText();
      String mgf = XmlSecUtil.GetChildAttribute(method, "MGF", "http://www.w3.org/2009/xmlenc11#", "Algorithm");
      // For the RSA-OAEP algorithms, a missing MGF element defaults to MGF1 with SHA-1.
      if (algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep"))
      {
        if (EdiText.IsEmpty(mgf))
        {
          mgf = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
        }

        this.LogDebug("MGF:" + mgf);
      }

      keyData.Mgf = mgf;
      String keyDigestMethod = XmlSecUtil.GetChildAttribute(method, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#", "Algorithm");
      this.LogDebug("DigestMethod: " + keyDigestMethod);
      keyData.DigestMethod = keyDigestMethod;
    }

    XmlNode cipherNode = XmlSecUtil.FindChild(encryptedKey, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
    String cipherValue = XmlSecUtil.GetChildText(cipherNode, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
    this.LogDebug("CipherValue: " + cipherValue);
    // Set on both paths, so it replaces any CipherValue that TransformWriter supplied.
    keyData.CipherValue = cipherValue;
    EncryptedKeyInfo result = keyData;
    return result;
  }

  /// <summary>
  /// Authenticates the UsernameToken under usernameTokenPath, trying the wsse 1.0 namespace and
  /// then 1.1. The handler gets the username, a one-element password array it may rewrite, the
  /// Password Type attribute and a one-element accepted flag. Without a handler the flag stays
  /// false, so the token fails unless the digest branch sets it.
  /// </summary>
  private void VerifyUsernameToken()
  {
    if (this.usernameTokenPath.Length() > 0)
    {
      String wsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
      XmlNode token = XmlSecUtil.FindChild(this.reader.GetNode(this.usernameTokenPath.GetText()), "UsernameToken", wsseNamespace);
      if (token == null)
      {
        wsseNamespace = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        token = XmlSecUtil.FindChild(this.reader.GetNode(this.usernameTokenPath.GetText()), "UsernameToken", wsseNamespace);
      }

      if (token == null)
      {
        this.Fail(1201, "UsernameToken not found.");
      }

      String user = XmlSecUtil.GetChildText(token, "Username", wsseNamespace);
      XmlNode passwordNode = XmlSecUtil.FindChild(token, "Password", wsseNamespace);
      if (passwordNode == null)
      {
        this.Fail(1201, "Password node not found.");
      }

      XmlNode nonceNode = XmlSecUtil.FindChild(token, "Nonce", wsseNamespace);
      byte[] nonce = Buffers.Empty;
      if (null != nonceNode)
      {
        String nonceValue = XmlSecUtil.GetChildText(token, "Nonce", wsseNamespace);
        if (!EdiText.IsEmpty(nonceValue))
        {
          String encodingType = XmlSecUtil.GetAttribute(nonceNode, "EncodingType");
          // Only the encoding type that passes this check is base64-decoded; any other fails with
          // code 1201.
          if (EdiText.AreEqual(encodingType, ""))
          {
            nonce = EdiText.FromBase64(nonceValue);
          }
          else
          {
            this.Fail(1201, "Not supported nonce encoding type:" + encodingType);
          }
        }
      }

      String passwordType = XmlSecUtil.GetAttribute(passwordNode, "Type");
      String password = XmlSecUtil.GetChildText(token, "Password", wsseNamespace);
      // One-element arrays let OnUsernameToken return values. A handler can put the expected plain
      // password in passwords[0], and the digest branch then hashes that value.
      String[] passwordHolder = new String[1];
      passwordHolder[0] = password;
      String[] passwords = passwordHolder;
      bool[] acceptedHolder = new bool[1];
      bool[] accepted = acceptedHolder;
      this.AuthenticateUser(user, passwords, passwordType, accepted);
      String message = "UsernameToken not accepted.";
      // In this branch the handler's decision is replaced by a digest check: SHA-1 over nonce,
      // Created and passwords[0] must equal the text of the Password element.
      if (EdiText.AreEqual(passwordType, ""))
      {
        String created = XmlSecUtil.GetChildText(token, "Created", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd");
        Slot digest = new Slot();
        try
        {
          SecurityMessageProcessor.ComputePasswordDigest(nonce, created, passwords[0], digest);
        }
        catch (CryptographicException)
        {
          this.Fail(1237, "Cannot calculate password digest.");
        }

        accepted[0] = digest.ToString().Equals(password);
        message = "Password digest does not match, probably the password is incorrect.";
      }

      if (!accepted[0])
      {
        this.Fail(1242, message);
      }
    }

  }

  /// <summary>
  /// Recursively decrypts EncryptedData under path, depth first, and returns path's outer XML when
  /// anything was decrypted, otherwise an empty string. Each decryption rewrites rootContent and
  /// reloads reader, which invalidates the child list, so the scan restarts from the first child
  /// until a full pass finds nothing.
  /// </summary>
  private String DecryptChildren(String path)
  {
    if (!this.reader.Exists(path))
    {
      String none = "";
      return none;
    }
    else
    {
      bool found = false;
      bool again;
      do
      {
        again = false;
        this.reader.Select(path);
        for (int i = 0; i < this.reader.GetChildCount(); i++)
        {
          XmlNode child = (XmlNode)this.reader.GetChildren()[i];
          if (child.MatchesName("EncryptedData"))
          {
            if (2 <= this.logLevel)
            {
              this.LogDebug("Found:" + child.GetPath());
            }

            int start = child.GetLineNumber();
            int end = child.GetDepth();
            if (2 <= this.logLevel)
            {
              this.LogDebug("Before decrypt:" + child.GetPath() + ":" + this.reader.GetSource(start, end));
            }

            String plainText = this.DecryptElement(child);
            if (2 <= this.logLevel)
            {
              this.LogDebug("After decrypt:" + child.GetPath() + ":" + plainText);
            }

            String content = this.rootContent.ToText();
            content = content.Replace(this.reader.GetSource(start, end), plainText);
            this.rootContent.SetText(content);
            this.decrypted = true;
            this.LoadRootSoap();
            again = true;
            found = true;
            break;
          }

          // Recursion may reload reader and move its selection, so a non-empty result restarts the
          // pass, and path is reselected before the next child.
          String childResult = this.DecryptChildren(child.GetPath());
          if (!EdiText.IsEmpty(childResult))
          {
            this.decrypted = true;
            again = true;
            found = true;
            break;
          }

          this.reader.Select(path);
        }

      }
      while (again);
      String result;
      if (found)
      {
        this.reader.Select(path);
        result = this.reader.GetOuterXml();
      }
      else
      {
        result = "";
      }

      return result;
    }

  }

  /// <summary>
  /// Decrypts the node at path until none remains. Each replacement removes that EncryptedData and
  /// reloads reader, so path then resolves to the next one.
  /// </summary>
  private void DecryptAll(String path)
  {
    while (this.reader.Exists(path))
    {
      XmlNode encrypted = this.reader.GetNode(path);
      this.LogDebug("Decrypt " + encrypted.GetPath());
      String plainText = this.DecryptElement(encrypted);
      String content = this.rootContent.ToText();
      content = content.Replace(this.reader.GetSource(encrypted.GetLineNumber(), encrypted.GetDepth()), plainText);
      this.rootContent.SetText(content);
      this.decrypted = true;
      this.LoadRootSoap();
    }

  }

  /// <summary>
  /// Runs after ReadIncoming. It verifies the UsernameToken; then, if a Security header was
  /// selected, it indexes tokens and EncryptedKeys, decrypts the required element and the envelope,
  /// body and header EncryptedData, and verifies every Signature child. Errors from signatures are
  /// collected so that all signatures are tried, and the first error is thrown at the end.
  /// </summary>
  public void ProcessSecurityHeader()
  {
    if (this.usernameTokenPath.Length() > 0)
    {
      this.VerifyUsernameToken();
    }

    if (this.securityPath.Length() > 0)
    {
      this.tokenIds.Clear();
      this.tokenValueTypes.Clear();
      this.tokenValues.Clear();
      // Tokens are indexed before any decryption because ResolveTokenCertificate, called from
      // NotifyRecipient and NotifySigner, looks them up by id.
      ObjectList tokens = XmlSecUtil.FindChildren(this.reader.GetNode(this.securityPath.GetText()), "BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
      for (int i = 0; i < tokens.Count; i++)
      {
        XmlNode token = (XmlNode)tokens[i];
        this.tokenIds.Add(XmlSecUtil.GetAttributeNS(token, "Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"));
        this.tokenValueTypes.Add(XmlSecUtil.GetAttribute(token, "ValueType"));
        this.tokenValues.Add(token.GetText());
      }

      this.keyIds.Clear();
      this.decryptedKeys.Clear();
      this.keyPaths.Clear();
      ObjectList encryptedKeys = XmlSecUtil.FindChildren(this.reader.GetNode(this.securityPath.GetText()), "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
      for (int i = 0; i < encryptedKeys.Count; i++)
      {
        XmlNode encryptedKey = (XmlNode)encryptedKeys[i];
        // The index is the key's 1-based position among EncryptedKey children; for example, the
        // second key gives .../EncryptedKey[2].
        String keyPath = this.securityPath.GetText() + "/EncryptedKey[" + (i + 1) + "]";
        this.keyPaths.Add(keyPath);
        this.keyIds.Add(XmlSecUtil.GetAttribute(encryptedKey, "Id"));
        this.decryptedKeys.Add((ByteArrayBuilder)null);
      }

      // If the required element is missing, trailing slashes are removed and the parent's
      // EncryptedData children are decrypted. For example, "/Envelope/Body/Order/" gives parent
      // "/Envelope/Body". If the element is still missing, code 1201 is thrown. A path without a
      // slash has no parent and skips this step.
      if (!EdiText.IsEmpty(this.requiredElement))
      {
        if (!this.reader.Exists(this.requiredElement))
        {
          this.LogDebug("The " + this.requiredElement + "is not found, let's try decrypt it");
          String elementPath = this.requiredElement;
          int slash = elementPath.LastIndexOf("/", StringComparison.Ordinal);
          while (slash == elementPath.Length - 1)
          {
            elementPath = EdiText.Substring(elementPath, 0, slash);
            slash = elementPath.LastIndexOf("/", StringComparison.Ordinal);
          }

          String parentPath = "";
          if (0 <= slash)
          {
            parentPath = EdiText.Substring(elementPath, 0, slash);
          }

          if (!EdiText.IsEmpty(parentPath))
          {
            this.DecryptAll(parentPath + "/EncryptedData");
            if (!this.reader.Exists(this.requiredElement))
            {
              this.LogDebug("Cannot decrypt for " + this.requiredElement + " node");
              throw new EdiException(1201, "There is no " + this.requiredElement + " element.");
            }
          }
        }

        String decryptedHeader = this.DecryptChildren(this.requiredElement);
        if (2 <= this.logLevel)
        {
          this.LogDebug("decryptedHeader:" + decryptedHeader);
        }
      }

      // Encrypted content is decrypted at envelope level, then in the Body, then in the Security
      // header; signatures are checked only after this, against the decrypted rootContent.
      this.DecryptAll("/Envelope/EncryptedData");
      this.DecryptAll("/Envelope/Body/EncryptedData");
      this.DecryptAll(this.securityPath.GetText() + "/EncryptedData");
      if (2 <= this.logLevel && null != this.logWriter)
      {
        this.logWriter.WriteData(".decrypted", this.rootContent.ToArray());
      }

      this.reader.Select(this.securityPath.GetText());
      this.signatureElements.Clear();
      this.verifiedIds.Clear();
      this.verifiedDigests.Clear();
      int signatureIndex = 0;
      EdiException firstError = null;
      for (int i = 0; i < this.reader.GetChildCount(); i++)
      {
        XmlNode child = (XmlNode)this.reader.GetChildren()[i];
        if (child.MatchesName("Signature"))
        {
          signatureIndex++;
          // The path index counts only Signature children, so it matches the n-th Signature
          // element.
          String signaturePath = this.securityPath.GetText() + "/Signature[" + signatureIndex + "]";
          try
          {
            this.VerifySignature(child, signaturePath);
            this.signatureVerified = true;
          }
          catch (Exception e)
          {
            if (null == firstError)
            {
              firstError = new EdiException(e);
            }
          }
        }
        else
        {
          if (!child.MatchesName("BinarySecurityToken") && !child.MatchesName("EncryptedKey") && !child.MatchesName("EncryptedData"))
          {
            // Children other than Signature, BinarySecurityToken, EncryptedKey and EncryptedData,
            // such as a Timestamp, are kept as source text for GetSignatureElement.
            this.signatureElements.Add(this.reader.GetSource(child.GetLineNumber(), child.GetDepth()));
          }
        }
      }

      if (null != firstError)
      {
        throw firstError;
      }
    }

  }

  /// <summary>
  /// Finds a MIME part by content id: first the body part, then the cached parts, then new parts
  /// read from the stream until one matches or no header follows, in which case it returns null.
  /// Each new part's content is written before its id is checked, so the reader always stops at the
  /// next boundary.
  /// </summary>
  public MimePart FindPartById(String id)
  {
    if (null != this.bodyPart && this.bodyPart.HasId(id))
    {
      MimePart body = this.bodyPart;
      return body;
    }

    for (int i = 0; i < this.parts.Count; i++)
    {
      MimePart part = (MimePart)this.parts[i];
      if (part.HasId(id))
      {
        return part;
      }

      // A cached part that has not been loaded is read in before the search continues, which moves
      // the stream past it.
      if (!part.IsLoaded())
      {
        try
        {
          SecurityMessageProcessor.WritePartContent(part, this.multipartReader, this.boundary);
        }
        catch (IOException e)
        {
          this.FailWith(1224, e);
        }
      }
    }

    while (true)
    {
      MimePart part = null;
      try
      {
        part = new MimePart();
        part.Open(this.pendingInput.GetText());
      }
      catch (IOException e)
      {
        this.FailWith(1224, e);
      }

      if (!(this.ReadNextPartHeader() && this.ReadPartHeaders(part)))
      {
        MimePart none = null;
        return none;
      }

      try
      {
        SecurityMessageProcessor.WritePartContent(part, this.multipartReader, this.boundary);
      }
      catch (IOException e)
      {
        this.FailWith(1224, e);
      }

      // The start part found while bodyPart is still null is not cached, because ReadIncoming
      // stores the returned part in bodyPart.
      if (!(null == this.bodyPart && part.HasId(this.startId.GetText())))
      {
        this.parts.Add(part);
      }

      if (part.HasId(id))
      {
        return part;
      }
    }

  }

  public String GetSignedHeaders()
  {
    String headers = this.signedHeaders.ToText();
    return headers;
  }

  /// <summary>
  /// Stores the header XML and records the root element's id, trying the attributes Id, ID and id
  /// in that order; an empty xml leaves signedIds unchanged.
  /// </summary>
  public void SetSignedHeaderXml(String xml)
  {
    this.signedHeaders.SetCharset(this.charset);
    this.signedHeaders.SetText(xml);
    if (!EdiText.IsEmpty(xml))
    {
      XmlDocumentReader headerReader = new XmlDocumentReader(null, new Object());
      headerReader.SetPreserveWhitespace(true);
      headerReader.Load(xml);
      String id = XmlSecUtil.GetAttribute(headerReader.GetNode("/"), "Id");
      if (EdiText.IsEmpty(id))
      {
        id = XmlSecUtil.GetAttribute(headerReader.GetNode("/"), "ID");
      }

      if (EdiText.IsEmpty(id))
      {
        id = XmlSecUtil.GetAttribute(headerReader.GetNode("/"), "id");
      }

      this.AddSignedId(id);
    }

  }

  public byte[] GetBodyPayload()
  {
    byte[] payload = this.bodyPayload.ToArray();
    return payload;
  }

  public void SetBodyPayload(String payload)
  {
    this.bodyPayload.SetCharset(this.charset);
    this.bodyPayload.SetText(payload);
  }

  /// <summary>
  /// Copies the selected Security header path, not token data, into target.
  /// </summary>
  public void CopySecurityTokens(Slot target)
  {
    target.CopyFrom(this.securityPath);
  }

  public void SetPendingInput(String value)
  {
    this.pendingInput.Set(value);
  }

  public void AddSignedId(String id)
  {
    this.signedIds.Set(id);
  }

  public String GetSoapPrefix()
  {
    String prefix = this.soapPrefix;
    return prefix;
  }

  public void SetSoapPrefix(String prefix)
  {
    this.soapPrefix = prefix;
  }

  public int GetSoapVersion()
  {
    int version = this.soapVersion;
    return version;
  }

  public void SetSoapVersion(int version)
  {
    this.soapVersion = version;
  }

  public void SetDigestUri(String value)
  {
    if (value.StartsWith("http://", StringComparison.Ordinal))
    {
      this.digestUri = value;
    }
    else
    {
      Slot uri = new Slot();
      C14nTransform transform = new C14nTransform((Object)null, new Object());
      transform.ToDigestUri(value, uri);
      this.digestUri = uri.GetText();
    }

  }

  public String GetSignatureMethodUri()
  {
    String uri = this.signatureMethodUri;
    return uri;
  }

  /// <summary>
  /// Short names and OIDs are lower-cased and mapped to RSA-… names, then converted by
  /// ToSignatureUri. An unmapped name is passed on lower-cased, and an empty conversion result
  /// throws code 601. For example, "SHA-256" becomes "sha-256" and then "RSA-SHA256".
  /// </summary>
  public void SetSignatureMethodUri(String value)
  {
    String name = value;
    if (name.StartsWith("http://", StringComparison.Ordinal))
    {
      this.signatureMethodUri = name;
    }
    else
    {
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

      Slot uri = new Slot();
      C14nTransform transform = new C14nTransform((Object)null, new Object());
      transform.ToSignatureUri(name, uri);
      if (0 == uri.Length())
      {
        throw new EdiException(601, "Unsupported signature algorithm.");
      }

      this.signatureMethodUri = uri.GetText();
    }

  }

  /// <summary>
  /// Digests a same-document reference. For a non-empty id, the document is first scanned by
  /// IdRegistry and rejected with code 1226 if that id occurs more than once. The element is then
  /// located by Id, falling back to lowercase id, transformed, encoded in charset and hashed with
  /// the algorithm named after '#' in the digest URI.
  /// </summary>
  private String ComputeReferenceDigest(String xml, String id, String transform, String prefixList, String referenceDigestMethod, String envelopePrefix, String envelopeNamespace)
  {
    this.LogDebug("RefDigest, rid=" + id);
    this.LogDebug("RefDigest, transform=" + transform);
    this.LogDebug("RefDigest, pref=" + prefixList);
    if (!EdiText.IsEmpty(id))
    {
      IdRegistry registry = new IdRegistry(null, base.GetContext());
      registry.SetPreserveWhitespace(true);
      registry.SetTargetId(id);
      registry.Parse(xml);
      if (registry.HasDuplicate())
      {
        this.Fail(1226, "Duplicated id found: " + id);
      }
    }

    String transformed = XmlSecUtil.TransformReference(xml, "@Id=" + id, transform, prefixList);
    // An empty result means no element matched @Id, so the lowercase attribute name is tried.
    if (EdiText.IsEmpty(transformed))
    {
      transformed = XmlSecUtil.TransformReference(xml, "@id=" + id, transform, prefixList);
    }

    this.LogDebug("RefDigest, transformedref=" + transformed);
    String hash = null;
    try
    {
      hash = XmlSecUtil.Hash(EdiText.GetBytes(transformed, this.charset), EdiText.SubstringFrom(referenceDigestMethod, referenceDigestMethod.IndexOf('#') + 1));
    }
    catch (CryptographicException e)
    {
      this.FailWith(1237, e);
    }

    this.LogDebug("RefDigest, hash=" + hash);
    String result = hash;
    return result;
  }

  /// <summary>
  /// Canonicalizes signaturePath/SignedInfo from rootContent with the given transform and prefix
  /// list. With an empty signMethod that text is returned; otherwise it is signed with certificate,
  /// and signing errors become code 1233.
  /// </summary>
  private String TransformSignature(String transform, String prefixList, String signaturePath, String signMethod, EncryptionConfig certificate)
  {
    this.LogDebug("TransformSignature, transform=" + transform);
    this.LogDebug("TransformSignature, pref=" + prefixList);
    String transformed = null;
    this.LogDebug("TransformSignature, path2Signature=" + signaturePath);
    this.LogDebug("TransformSignature, signMethod=" + signMethod);
    transformed = XmlSecUtil.TransformReference(this.rootContent.ToText(), signaturePath + "/SignedInfo", transform, prefixList);
    this.LogDebug("TransformSignature, tranformedSig=" + transformed);
    if (EdiText.IsEmpty(signMethod))
    {
      String result = transformed;
      return result;
    }
    else
    {
      try
      {
        String result = XmlSecUtil.Sign(transformed, certificate, signMethod);
        return result;
      }
      catch (Exception e)
      {
        this.FailWith(1233, e);
        String result = "";
        return result;
      }
    }

  }

  /// <summary>
  /// Hashes the nonce bytes, the UTF-8 Created text and the UTF-8 password, concatenated in that
  /// order, with SHA-1; any other order gives a different digest.
  /// </summary>
  private static void ComputePasswordDigest(byte[] nonce, String created, String password, Slot digest)
  {
    Slot input = new Slot();
    input.Append(nonce);
    input.Append(EdiText.ToUtf8(created));
    input.Append(EdiText.ToUtf8(password));
    digest.Set(XmlSecUtil.Hash(input.GetBytes(), "SHA1"));
  }

  /// <summary>
  /// The sizes are in bytes; DeriveKey multiplies the value by 8, and 0 is returned for any
  /// algorithm not matched.
  /// </summary>
  private static int GetKeyWrapSize(String algorithm)
  {
    int size;
    if (EdiText.AreEqual(algorithm, ""))
    {
      size = 16;
    }
    else if (EdiText.AreEqual(algorithm, ""))
    {
      size = 32;
    }
    else if (EdiText.AreEqual(algorithm, ""))
    {
      size = 24;
    }
    else
    {
      size = 0;
    }

    return size;
  }

  /// <summary>
  /// Key-wrap algorithms take the size of the wrapping key; otherwise the length is that of the
  /// data encryption algorithm.
  /// </summary>
  private static int GetKeyLength(String keyAlgorithm, String dataAlgorithm)
  {
    int length;
    if (SecurityMessageProcessor.IsKeyWrapAlgorithm(keyAlgorithm))
    {
      length = SecurityMessageProcessor.GetKeyWrapSize(keyAlgorithm);
    }
    else
    {
      length = XmlSecUtil.GetKeyLength(dataAlgorithm);
    }

    return length;
  }

  /// <summary>
  /// Sets up KeyDerivationWriter for the one accepted KDF method; any other method fails with code
  /// 1249. AlgorithmID, PartyUInfo and PartyVInfo are each a single zero byte, and SuppPubInfo is
  /// the key length in bits as a 4-byte big-endian number. For example, a 32-byte key gives 256
  /// bits, encoded 00 00 01 00.
  /// </summary>
  private byte[] DeriveKey(KeyContainer recipient, KeyContainer originator, String keyAlgorithm, String dataAlgorithm, String kdfMethod, String kdfDigest)
  {
    KeyDerivationWriter writer = new KeyDerivationWriter(null, new Object());
    if (EdiText.AreEqual(kdfMethod, ""))
    {
      writer.SetKdf(13);
      if (!EdiText.IsEmpty(kdfDigest))
      {
        C14nTransform transform = new C14nTransform();
        Slot hashName = new Slot();
        // The KDF digest URI is turned into a hash name before it is passed to the writer.
        transform.ToHashName(kdfDigest, hashName);
        writer.SetHashAlgorithm(hashName.ToString());
      }
    }
    else
    {
      this.Fail(1249, "Not supported KeyDerivationMethod: " + kdfMethod);
    }

    Slot zeroByte = new Slot();
    zeroByte.SetLength(1);
    zeroByte.SetAt(0, '\0');
    writer.SetAlgorithmId(zeroByte.GetBytes());
    writer.SetPartyUInfo(zeroByte.GetBytes());
    writer.SetPartyVInfo(zeroByte.GetBytes());
    int keyLength = SecurityMessageProcessor.GetKeyLength(keyAlgorithm, dataAlgorithm);
    byte[] keyBits = new byte[4];
    int bits = keyLength * 8;
    keyBits[0] = (byte)(bits >> 24 & 255);
    keyBits[1] = (byte)(bits >> 16 & 255);
    keyBits[2] = (byte)(bits >> 8 & 255);
    keyBits[3] = (byte)(bits & 255);
    writer.SetSuppPubInfo(keyBits);
    writer.SetSuppPrivInfo(null);
    writer.SetRecipientKey(recipient);
    writer.SetSenderKey(originator);
    writer.Compute();
    byte[] derived = writer.GetResult();
    byte[] result = derived;
    return result;
  }

  private static bool IsKeyWrapAlgorithm(String algorithm)
  {
    bool result = EdiText.AreEqual(algorithm, "") || EdiText.AreEqual(algorithm, "") || EdiText.AreEqual(algorithm, "");
    return result;
  }

  /// <summary>
  /// Returns false whenever no logWriter is set, whatever the scope.
  /// </summary>
  public bool ShouldLog(String category)
  {
    String name = category;
    if (null == this.logWriter)
    {
      bool result = false;
      return result;
    }
    else
    {
      name = name.ToLower(CultureInfo.InvariantCulture);
      String scope = this.debugScope.ToLower(CultureInfo.InvariantCulture);
      String all = "all".ToLower(CultureInfo.InvariantCulture);
      bool result = scope.IndexOf(all, StringComparison.Ordinal) != -1 || -1 != scope.IndexOf(name, StringComparison.Ordinal);
      return result;
    }

  }

  public void SetLogLevel(int level)
  {
    this.logLevel = level;
  }

  public bool IsSignatureVerified()
  {
    bool value = this.signatureVerified;
    return value;
  }

  public bool IsDecrypted()
  {
    bool value = this.decrypted;
    return value;
  }

  public MimePart GetCurrentPart()
  {
    MimePart part = this.bodyPart;
    return part;
  }

  public void SetUsernameText(String value)
  {
    this.username = value;
  }

  public void SetNonceText(String value)
  {
    this.nonceText = value;
  }

  public void SetSecurityActor(String value)
  {
    this.securityActor = value;
  }

  public void SetMessageTtl(int value)
  {
    this.messageTtl = value;
  }

  public bool AllowsPasswordNonce()
  {
    bool value = this.allowPasswordNonce;
    return value;
  }

  public void SetAllowPasswordNonce(bool value)
  {
    this.allowPasswordNonce = value;
  }

  /// <summary>
  /// The handler receives the message whenever the level allows, even when ShouldLog is false and
  /// nothing is written to the log file.
  /// </summary>
  private void LogDebug(String message)
  {
    if (this.logLevel >= 2)
    {
      if (this.ShouldLog("log"))
      {
        this.logWriter.Append(".log", "[DEBUG]" + message + "\r\n");
      }

      this.Notify("DEBUG", message);
    }

  }

  private void LogInfo(String message)
  {
    if (this.logLevel >= 1)
    {
      if (this.ShouldLog("log"))
      {
        this.logWriter.Append(".log", "[INFO]" + message + "\r\n");
      }

      this.Notify("INFO", message);
    }

  }

  private void LogError(String message)
  {
    if (this.logLevel >= 0)
    {
      if (this.ShouldLog("log"))
      {
        this.logWriter.Append(".log", "[ERROR]" + message + "\r\n");
      }

      this.Notify("ERROR", message);
    }

  }

  /// <summary>
  /// Collects the stream content into one text in 3072-byte reads while Available reports more,
  /// then logs it and sends it to the handler as an error; a null stream gives an empty text.
  /// </summary>
  private void LogStream(ByteSink stream)
  {
    if (this.logLevel >= 0)
    {
      String text = "";
      if (stream != null)
      {
        byte[] buffer = new byte[3072];
        do
        {
          int read = stream.Read(buffer);
          if (0 >= read)
          {
            break;
          }

          text += EdiText.BytesToString(buffer);
        }
        while (0 < stream.Available());
      }

      if (this.ShouldLog("log"))
      {
        this.logWriter.Append(".log", "[ERROR]\r\n" + text + "\r\n");
      }

      this.Notify("ERROR", text);
    }

  }

  /// <summary>
  /// Always throws after logging, and callers rely on execution not continuing past a Fail call.
  /// </summary>
  private void Fail(int code, String message)
  {
    this.LogError(message);
    throw new EdiException(code, message);
  }

  /// <summary>
  /// Only the exception's message is kept, together with the new code.
  /// </summary>
  private void FailWith(int code, Exception error)
  {
    this.Fail(code, error.Message);
  }

  /// <summary>
  /// Logs the error at info level, then raises it through the base class.
  /// </summary>
  public void ReportError(int code, String message)
  {
    Slot text = new Slot();
    text.Set("Error[");
    text.Append(code);
    text.Append("]: ");
    text.Append(message);
    this.LogInfo(text.GetText());
    this.RaiseError(code, message);
  }

  /// <summary>
  /// Returns the KeyIdentifier text, trying the wsse 1.1 namespace and then 1.0, base64-decoded and
  /// encoded again. Only the Base64Binary encoding type is accepted (otherwise code 1244), and an
  /// empty string is returned when KeyInfo or the identifier is missing.
  /// </summary>
  private String GetKeyIdentifier(XmlNode keyInfo)
  {
    String empty = "";
    if (keyInfo == null)
    {
      String result = empty;
      return result;
    }
    else
    {
      XmlNode identifier = XmlSecUtil.FindChild(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd");
      if (identifier == null)
      {
        identifier = XmlSecUtil.FindChild(keyInfo, "KeyIdentifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
      }

      if (identifier != null)
      {
        String value = identifier.GetText();
        String encodingType = XmlSecUtil.GetAttribute(identifier, "EncodingType");
        if (!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary"))
        {
          this.Fail(1244, "KeyIdentifier encoding type not supported:" + encodingType);
        }

        Slot encoded = new Slot();
        byte[] bytes = EdiText.FromBase64(value);
        Base64Encoder.Encode(bytes, bytes.Length, encoded);
        String result = encoded.GetText();
        return result;
      }
      else
      {
        String result = empty;
        return result;
      }
    }

  }

  /// <summary>
  /// Resolves a wsse 1.0 Reference under KeyInfo to a BinarySecurityToken indexed by
  /// ProcessSecurityHeader. The URI must be a local "#id". The reference and token ValueTypes must
  /// each be empty, X509v3 or X509PKIPathv1, must agree when both are given, and may not both be
  /// empty. Returns null when there is no Reference, so callers fall back to X509 data.
  /// </summary>
  private EncryptionConfig ResolveTokenCertificate(XmlNode keyInfo)
  {
    XmlNode reference = XmlSecUtil.FindChild(keyInfo, "Reference", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
    if (reference == null)
    {
      EncryptionConfig none = null;
      return none;
    }
    else
    {
      String uri = XmlSecUtil.GetAttribute(reference, "URI");
      String valueType = XmlSecUtil.GetAttribute(reference, "ValueType");
      if (!uri.StartsWith("#", StringComparison.Ordinal))
      {
        this.Fail(1238, "The key reference URI is not supported: " + uri);
      }

      if (!EdiText.IsEmpty(valueType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(valueType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType))
      {
        this.Fail(1238, "The key reference type is not supported: " + valueType);
      }

      String tokenValue = null;
      String tokenType = "";
      String tokenId = EdiText.SubstringFrom(uri, 1);
      for (int i = 0; i < this.tokenIds.Count; i++)
      {
        if (this.tokenIds[i].Equals(tokenId))
        {
          tokenValue = (String)this.tokenValues[i];
          tokenType = (String)this.tokenValueTypes[i];
          break;
        }
      }

      if (EdiText.IsEmpty(tokenValue))
      {
        this.Fail(1238, "Cannot find the binary token for id: " + tokenId);
      }

      if (!EdiText.IsEmpty(tokenType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3".Equals(tokenType) && !"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(tokenType))
      {
        this.Fail(1238, "The key reference type is not supported: " + tokenType);
      }

      if (!EdiText.IsEmpty(valueType) && !valueType.Equals(tokenType))
      {
        this.Fail(1238, "The binary token value type is not correct, expected:" + valueType + ", but was: " + tokenType);
      }

      if (EdiText.IsEmpty(valueType) && EdiText.IsEmpty(tokenType))
      {
        this.Fail(1238, "The key reference type is not specified.");
      }

      byte[] tokenBytes = EdiText.FromBase64(tokenValue);
      // A PKIPath reference becomes a certificate store built from the decoded bytes; anything
      // else becomes a single certificate.
      if ("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1".Equals(valueType))
      {
        EncryptionConfig certificate = new EncryptionConfig(7, KeyDecoder.ToCertificateStore(tokenBytes), "", "*");
        return certificate;
      }
      else
      {
        EncryptionConfig certificate = new EncryptionConfig(tokenBytes);
        return certificate;
      }
    }

  }

  /// <summary>
  /// Reports the recipient certificate of an EncryptedKey to the handler; issuer and serial from a
  /// referenced token replace those from the KeyInfo X509 data. The token is resolved even without
  /// a handler, so its validation failures still throw.
  /// </summary>
  private void NotifyRecipient(int keyIndex, String algorithm)
  {
    XmlNode encryptedKey = this.reader.GetNode(this.keyPaths[keyIndex].ToString());
    XmlNode keyInfo = XmlSecUtil.FindChild(encryptedKey, "KeyInfo", "http://www.w3.org/2000/09/xmldsig#");
    this.LogDebug("Recipient Key info:");
    this.LogDebug(this.reader.GetSource(keyInfo.GetLineNumber(), keyInfo.GetDepth()));
    EncryptionConfig certificate = this.ResolveTokenCertificate(keyInfo);
    if (null != this.eventHandler)
    {
      String issuer = XmlSecUtil.GetChildText(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
      String serial = XmlSecUtil.GetChildText(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
      if (null != certificate)
      {
        issuer = certificate.GetIssuer();
        serial = certificate.GetSerialNumber();
      }

      this.eventHandler.OnRecipientInfo(issuer, serial, this.GetKeyIdentifier(keyInfo), algorithm);
    }

  }

  /// <summary>
  /// Reports the signer to the handler, using the token certificate's issuer, serial and encoding
  /// when one is resolved. It adopts that certificate for verification only when a handler exists
  /// and no signing certificate was set.
  /// </summary>
  private void NotifySigner(XmlNode keyInfo)
  {
    this.LogDebug("Signer Key info:");
    this.LogDebug(this.reader.GetSource(keyInfo.GetLineNumber(), keyInfo.GetDepth()));
    EncryptionConfig certificate = this.ResolveTokenCertificate(keyInfo);
    if (null != this.eventHandler)
    {
      String issuer = XmlSecUtil.GetChildText(keyInfo, "X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
      String serial = XmlSecUtil.GetChildText(keyInfo, "X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
      byte[] encoded = Buffers.Empty;
      if (certificate != null)
      {
        issuer = certificate.GetIssuer();
        serial = certificate.GetSerialNumber();
        encoded = certificate.GetEncoded();
      }

      this.eventHandler.OnSignerInfo(issuer, serial, this.GetKeyIdentifier(keyInfo), encoded);
      if (this.GetSigningCertificate() == null)
      {
        this.SetSigningCertificate(certificate);
      }
    }

  }

  /// <summary>
  /// Without a handler accepted[0] keeps its default false.
  /// </summary>
  private void AuthenticateUser(String user, String[] passwords, String passwordType, bool[] accepted)
  {
    if (null != this.eventHandler)
    {
      this.eventHandler.OnUsernameToken(user, passwords, passwordType, accepted);
    }

  }

  private void Notify(String level, String message)
  {
    if (null != this.eventHandler)
    {
      this.eventHandler.OnLog(level, message);
    }

  }
}
}
