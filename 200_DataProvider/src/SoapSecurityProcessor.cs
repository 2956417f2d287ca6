/*
 * Checks an incoming WS-Security SOAP message, which may arrive bare or inside a MIME multipart
 * package with attachments. It checks UsernameTokens, decrypts EncryptedData with keys recovered
 * from EncryptedKey elements, and verifies XML signatures and the signer's certificate chain. The
 * steps rely on state left by earlier ones: LoadMimeMessage fills the start and boundary values,
 * ProcessIncoming reads and parses the envelope from inputSource, and ProcessSecurityHeader then
 * does the security work. The envelope text lives in soapBuffer and is rewritten and reparsed by
 * LoadEnvelope after every decryption, so parser positions taken before a change are stale
 * afterwards. Attachments are read forward from the MIME stream on demand by FindPart, and
 * ResetState returns most per-message state to defaults.
 */
namespace DataProvider {
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Security.Cryptography;
  internal sealed class SoapSecurityProcessor : ByteConstants{
    private const string DsNs="http://www.w3.org/2000/09/xmldsig#";
    private const string XencNs="http://www.w3.org/2001/04/xmlenc#";
    private const string Xenc11Ns="http://www.w3.org/2009/xmlenc11#";
    private const string WsseNs="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    private const string Wsse11Ns="http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
    private const string WsuNs="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
    private const string ExcC14nNs="http://www.w3.org/2001/10/xml-exc-c14n#";
    private const string Base64BinaryType="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";
    private const string X509v3Type="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
    private const string X509PkiPathType="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
    /// <summary>
    /// Certificate used to check SignatureValue; ReportSignerKey fills it from a
    /// BinarySecurityToken when it is still null and a callback owner exists.
    /// </summary>
    private CertStoreSettings privateKeyCert;
    /// <summary>
    /// Certificate whose private key decrypts EncryptedKey values in DecryptKey;
    /// GetEncryptionCertificate returns it.
    /// </summary>
    private CertStoreSettings clientCert;
    private int processState;
    /// <summary>
    /// Second certificate for key decryption, tried only when decryption with the encryption
    /// certificate throws.
    /// </summary>
    private CertStoreSettings decryptKeyCert;
    /// <summary>
    /// Log verbosity: LogError needs 0 or more, LogInfo 1 or more, LogDebug 2 or more; at 2 or more
    /// decrypted keys are also logged and debug symmetric keys may stand in for certificates.
    /// </summary>
    private int detailLogLevel=1;
    /// <summary>
    /// Header bytes of the MIME part being parsed; ProcessIncoming also checks its first byte to
    /// tell a bare XML envelope from MIME content.
    /// </summary>
    private byte[] inputBytes=ByteConstants.DefaultKey;
    /// <summary>
    /// Text of the SOAP envelope; each decryption rewrites it and LoadEnvelope reparses it.
    /// </summary>
    private ByteBuffer soapBuffer=new ByteBuffer();
    private string charEncoding="UTF-8";
    /// <summary>
    /// The part whose Content-ID matches the start parameter; FindPart checks it first and keeps it
    /// out of parts.
    /// </summary>
    private SwaAttachment bodyPart=null;
    /// <summary>
    /// Attachments already read from the stream, in stream order.
    /// </summary>
    private ItemList parts=new ItemList();
    private StreamWrapper inputSource=null;
    private MimeReader mimeReader=null;
    private StreamWrapper outputSource=null;
    private TextBuilder mimeHeaderText=new TextBuilder();
    /// <summary>
    /// Content-ID of the envelope part, taken from the start parameter in LoadMimeMessage.
    /// </summary>
    private TextBuilder bodyPartContentId=new TextBuilder();
    /// <summary>
    /// MIME boundary; when empty, ProcessIncoming reads the whole stream as the envelope.
    /// </summary>
    private TextBuilder boundary=new TextBuilder();
    /// <summary>
    /// Content of a non-Security SOAP header child captured by LoadEnvelope; GetOutputMessage
    /// returns it.
    /// </summary>
    private ByteBuffer signedContent=new ByteBuffer();
    private TextBuilder signedIds=new TextBuilder();
    private bool binarySecurityTokenExist=false;
    private bool signSoapHeaderPayload=true;
    private bool transformSoapHeaderPayload=false;
    private ByteBuffer bodyContent=new ByteBuffer();
    private string soapBodyPayloadChildId="";
    private bool encryptSoapBodyPayload=true;
    private bool transformSoapBodyPayload=false;
    /// <summary>
    /// XPath of the Security header to process; when empty, ProcessSecurityHeader stops after the
    /// UsernameToken check.
    /// </summary>
    private TextBuilder securityNodePaths=new TextBuilder();
    /// <summary>
    /// XPath used to reach the UsernameToken; when empty, VerifyUsernameToken does nothing.
    /// </summary>
    private TextBuilder usernameTokenPaths=new TextBuilder();
    /// <summary>
    /// encKeyValueIds, encKeyTargets and cachedDecryptedKeys are parallel lists with one slot per
    /// EncryptedKey: its Id, its XPath, and its decrypted key, null until first needed.
    /// </summary>
    private ItemList encKeyValueIds=new ItemList();
    private ItemList encKeyTargets=new ItemList();
    private ItemList cachedDecryptedKeys=new ItemList();
    /// <summary>
    /// Parallel lists filled from DebugSymmetricKey entries of the form id|key.
    /// </summary>
    private ItemList debugSymmetricKeyIds=new ItemList();
    private ItemList debugSymmetricKeyValues=new ItemList();
    /// <summary>
    /// Parallel lists, one slot per BinarySecurityToken: its wsu:Id, ValueType and text, searched
    /// by ResolveTokenCertificate.
    /// </summary>
    private ItemList binarySecTokenIds=new ItemList();
    private ItemList binarySecTokenValueTypes=new ItemList();
    private ItemList binarySecTokenValues=new ItemList();
    private MarkupParser parser=null;
    private TextXmlWriter writer=null;
    /// <summary>
    /// Actor or role value selecting the Security header; LoadEnvelope may take it from the message
    /// when none is set.
    /// </summary>
    private TextBuilder securityActor=new TextBuilder();
    /// <summary>
    /// 1 when the envelope prefix is bound to the SOAP 1.1 namespace, 2 for any other binding.
    /// </summary>
    private int soapVersion=2;
    private string soapEnvPrefix="soapenv";
    private string wssePrefix="wsse";
    private string wsse11Prefix="wsse11";
    private string wsuPrefix="wsu";
    private string dsig11Prefix="dsig11";
    private string dsPrefix="ds";
    private string xencPrefix="xenc";
    private string xenc11Prefix="xenc11";
    private string wsecPrefix="ec";
    private string encryptionAlgorithm="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
    private string xmlenc11AlgorithmRsaOaep="http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
    private string keyAgreementAlgorithm="";
    private string keyDerivationMethod="http://www.w3.org/2009/xmlenc11#ConcatKDF";
    private string xmlencAlgorithmtoBeEncrypted="";
    private string xmlenc11AlgorithmKeyDerivationMethod="";
    private string xmlenc11MgfAlgorithm="";
    private string digestMethod="http://www.w3.org/2001/04/xmlenc#sha256";
    private string digestAlgorithmSha256="SHA256";
    private string digestAlgorithmsha1="SHA1";
    private string xmlsigAlgorithmValue="";
    private string canonicalizationMethod="http://www.w3.org/2001/04/xmlenc#sha256";
    private string signatureAlg="http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    private TextBuilder contentType=new TextBuilder();
    private bool hasDecryptedContent=false;
    private bool hasSignedContent=false;
    private string keyIdentifier="";
    private string signerId="";
    /// <summary>
    /// Role that, when set, is tried first when looking for a UsernameToken.
    /// </summary>
    private string securityActorFilter="";
    private bool enableNamespaceIndex=false;
    private int tokenFormatCode=0;
    private bool usePasswordNonce=true;
    private TextBuilder pathBuffer=new TextBuilder();
    private string pathPrefix="";
    private int signingTokenFormat=0;
    private int encryptionTokenFormat=0;
    private bool buildInclusiveNs=true;
    private bool normalizeIssuerSubject=false;
    /// <summary>
    /// Markup of each Security child that is not Signature, BinarySecurityToken, EncryptedKey or
    /// EncryptedData, taken after decryption.
    /// </summary>
    private ItemList decryptedHeaders=new ItemList();
    private int headerMode=4;
    /// <summary>
    /// CA certificate strings used by VerifySignerTrust.
    /// </summary>
    private ItemList trustedCaCerts=new ItemList();
    /// <summary>
    /// When true, the chain check runs even with no configured CA; SetSkipTrustCheck writes it.
    /// </summary>
    private bool useCommonCaTrustStore=false;
    private int outgoingBodyType=0;
    private bool signTtl=false;
    /// <summary>
    /// XPath of an element that must be present, decrypting around it if needed, before security
    /// processing goes on.
    /// </summary>
    private string requiredElement="";
    private bool excludeBodyIdForUnsignedMsg=false;
    private bool enableSendingSoap=false;
    private bool skipHeadingEmptyLines=false;
    private bool incomingBodyFlag=false;
    private bool includeComments=true;
    /// <summary>
    /// verifiedIds and verifiedDigests are parallel: each reference id whose digest passed, and the
    /// digest value it had.
    /// </summary>
    private List<string> verifiedIds=new List<string>();
    private List<string> verifiedDigests=new List<string>();
    private bool verifyIssuerSubject=true;
    private ItemList actionUriBlackList=new ItemList();
    private FileLogger logStore=null;
    private string logFilter="all";
    /// <summary>
    /// The owner when it implements IEdiComponent, else null; password checks, key reports and log
    /// notices all go through it and are skipped when it is null.
    /// </summary>
    private IEdiComponent callbackRunner=null;
    public SoapSecurityProcessor(object owner,object context):base(context){
      // An owner of any other type leaves callbackRunner null, which has effects:
      // VerifyUsernameToken rejects plain tokens and ReportSignerKey never adopts a certificate.
      bool b=!(owner is IEdiComponent);
      if(!b){
        this.callbackRunner=(IEdiComponent)owner;
      }
      parser=new MarkupParser(owner,context);
      writer=new TextXmlWriter(owner,context);
      writer.SetNewLine("");
      writer.SetIndentString("");
    }
    public void SetIncludeComments(bool value){
      this.includeComments=value;
    }
    public void SetRequiredElement(string value){
      this.requiredElement=value;
    }
    public void SetSkipTrustCheck(bool value){
      this.useCommonCaTrustStore=value;
    }
    public void SetSignerCertIds(ItemList certIds){
      this.trustedCaCerts.Clear();
      this.trustedCaCerts.AddRange(certIds);
    }
    public int GetDecryptedHeaderCount(){
      int b=this.decryptedHeaders.Count;
      return b;
    }
    /// <summary>
    /// Out-of-range indexes return "" instead of throwing, e.g. index 2 when two headers were
    /// collected.
    /// </summary>
    public string GetDecryptedHeader(int index){
      string b;
      bool bb=index>=0&&index<this.decryptedHeaders.Count;
      if(!bb){
        b="";
      }else{
        b=(string)this.decryptedHeaders[index];
      }
      return b;
    }
    public bool GetNormalizeIssuerSubject(){
      bool b=this.normalizeIssuerSubject;
      return b;
    }
    public void SetNormalizeIssuerSubject(bool value){
      this.normalizeIssuerSubject=value;
    }
    public int GetSigningTokenFormat(){
      int b=this.signingTokenFormat;
      return b;
    }
    public void SetSigningTokenFormat(int value){
      this.signingTokenFormat=value;
    }
    public int GetEncryptionTokenFormat(){
      int b=this.encryptionTokenFormat;
      return b;
    }
    public void SetEncryptionTokenFormat(int value){
      this.encryptionTokenFormat=value;
    }
    public CertStoreSettings GetEncryptionCertificate(){
      CertStoreSettings b=this.clientCert;
      return b;
    }
    public void SetEncryptionCertificate(CertStoreSettings cert){
      this.clientCert=cert;
    }
    public CertStoreSettings GetSigningCertificate(){
      CertStoreSettings b=this.privateKeyCert;
      return b;
    }
    public void SetSigningCertificate(CertStoreSettings cert){
      this.privateKeyCert=cert;
    }
    public void SetEncryptionAlgorithm(string X){
      bool bb=!X.StartsWith("http://",StringComparison.Ordinal);
      if(!bb){
        this.encryptionAlgorithm=X;
      }else{
        string s=X.ToUpper(CultureInfo.InvariantCulture);
        s=StringHelper.C(s);
        bb=s.Equals("AESCBC128")||s.Equals("AES")||s.Equals("2.16.840.1.101.3.4.1.2");
        if(bb){
          s="http://www.w3.org/2001/04/xmlenc#aes128-cbc";
        }else{
          bb=s.Equals("AESCBC192")||s.Equals("2.16.840.1.101.3.4.1.22");
          if(bb){
            s="http://www.w3.org/2001/04/xmlenc#aes192-cbc";
          }else{
            bb=s.Equals("AESCBC256")||s.Equals("2.16.840.1.101.3.4.1.42");
            if(bb){
              s="http://www.w3.org/2001/04/xmlenc#aes256-cbc";
            }else{
              bb=s.Equals("3DES");
              if(bb){
                s="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
              }else{
                bb=s.Equals("DES");
                if(bb){
                  s="http://www.w3.org/2001/04/xmlenc#des-cbc";
                }else{
                  bb=s.Equals("AESGCM128")||s.Equals("AES128GCM")||s.Equals("2.16.840.1.101.3.4.1.6");
                  if(bb){
                    s="http://www.w3.org/2009/xmlenc11#aes128-gcm";
                  }else{
                    bb=s.Equals("AESGCM192")||s.Equals("AES192GCM")||s.Equals("2.16.840.1.101.3.4.1.26");
                    if(bb){
                      s="http://www.w3.org/2009/xmlenc11#aes192-gcm";
                    }else{
                      bb=s.Equals("AESGCM256")||s.Equals("AES256GCM")||s.Equals("2.16.840.1.101.3.4.1.46");
                      if(bb){
                        s="http://www.w3.org/2009/xmlenc11#aes256-gcm";
                      }else{
                        s="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
                      }
                    }
                  }
                }
              }
            }
          }
        }
        this.encryptionAlgorithm=s;
      }
    }
    public string GetKeyAgreementAlgorithm(){
      string b=this.keyAgreementAlgorithm;
      return b;
    }
    public void SetKeyAgreementAlgorithm(string X){
      // Fail logs and throws, so a rejected value raises error 1248 and the field keeps its old
      // value; only a value passing one of the checks is stored.
      bool b=StringHelper.yC(X)||StringHelper.sj(X,"")||StringHelper.sj(X,"")||StringHelper.sj(X,"");
      if(!b){
        this.Fail(1248,"Invalid KeyAgreementAlgorithm: "+X);
      }
      this.keyAgreementAlgorithm=X;
    }
    public void SetKeyDerivationMethod(string X){
      // A rejected derivation method raises 1235 before assignment, leaving the previous method in
      // place.
      bool b=StringHelper.yC(X)||StringHelper.sj(X,"")||StringHelper.sj(X,"");
      if(!b){
        this.Fail(1235,"Invalid KeyDerivationMethod: "+X);
      }
      this.keyDerivationMethod=X;
    }
    public void SetDigestAlgorithm(string X){
      // Same pattern: a value failing every check throws 1235 and digestMethod is left unchanged.
      bool b=StringHelper.yC(X)||StringHelper.sj(X,"")||StringHelper.sj(X,"")||StringHelper.sj(X,"")||StringHelper.sj(X,"");
      if(!b){
        this.Fail(1235,"Invalid KeyDerivationMethod: "+X);
      }
      this.digestMethod=X;
    }
    public CertStoreSettings GetDebugCertificate(){
      CertStoreSettings b=this.decryptKeyCert;
      return b;
    }
    public void SetDebugCertificate(CertStoreSettings cert){
      this.decryptKeyCert=cert;
    }
    public void SetInputSource(StreamWrapper source){
      this.inputSource=source;
    }
    /// <summary>
    /// Handles one configuration entry. A bare key (IsBareKey) returns the current value as text;
    /// string.Concat on a bool gives "True" or "False". Otherwise the entry's value is stored and
    /// "" is returned. RootSoapContent and rootSoapEncoding only report and ignore values given to
    /// them, and unknown keys go to the base class.
    /// </summary>
    protected internal override string cJ(ConfigEntry c){
      if(c.KeyIs("SOAPPrefix")){
        if(c.IsBareKey()){
          return GetSoapPrefix()??"";
        }
        this.SetSoapPrefix(c.GetRawValue());
      }else if(c.KeyIs("SignerCACert")){
        if(c.IsBareKey()){
          return "";
        }
        string value=c.GetValue();
        // A leading "+" appends the CA entry; without it the list is cleared so the entry becomes
        // the only one, e.g. "ca1" then "+ca2" leaves two entries.
        if(value.StartsWith("+",StringComparison.Ordinal)){
          this.trustedCaCerts.Add(StringHelper.ss(value,1));
        }else{
          this.trustedCaCerts.Clear();
          this.trustedCaCerts.Add(value);
        }
      }else if(c.KeyIs("DebugSymmetricKey")){
        if(c.IsBareKey()){
          return "";
        }
        string value=c.GetValue();
        // The value is split at the first "|" into a key id and key text, stored at the same index
        // in the two debug lists; DecryptData uses them only at log level 2 or more and only when
        // no encryption certificate is set.
        int separator=value.IndexOf("|",StringComparison.Ordinal);
        string keyId=StringHelper.yN(value,0,separator);
        string key=StringHelper.ss(value,separator+1);
        this.debugSymmetricKeyIds.Add(keyId);
        this.debugSymmetricKeyValues.Add(key);
      }else if(c.KeyIs("TransformSoapHeaderPayload")){
        if(c.IsBareKey()){
          return string.Concat(this.transformSoapHeaderPayload);
        }
        transformSoapHeaderPayload=c.GetBoolean();
      }else if(c.KeyIs("TransformSoapBodyPayload")){
        if(c.IsBareKey()){
          return string.Concat(this.transformSoapBodyPayload);
        }
        transformSoapBodyPayload=c.GetBoolean();
      }else if(c.KeyIs("SignSoapHeaderPayload")){
        if(c.IsBareKey()){
          return string.Concat(this.signSoapHeaderPayload);
        }
        signSoapHeaderPayload=c.GetBoolean();
      }else if(c.KeyIs("EncryptSoapBodyPayload")){
        if(c.IsBareKey()){
          return string.Concat(this.encryptSoapBodyPayload);
        }
        encryptSoapBodyPayload=c.GetBoolean();
      }else if(c.KeyIs("NormalizeIssuerSubject")){
        if(c.IsBareKey()){
          return string.Concat(this.GetNormalizeIssuerSubject());
        }
        this.SetNormalizeIssuerSubject(c.GetBoolean());
      }else if(c.KeyIs("RootSoapContent")){
        if(c.IsBareKey()){
          return GetRootSoapContent()??"";
        }
      }else if(c.KeyIs("rootSoapEncoding")){
        if(c.IsBareKey()){
          return charEncoding??"";
        }
      }else if(c.KeyIs("requiredElement")){
        if(c.IsBareKey()){
          return requiredElement??"";
        }
        requiredElement=c.GetRawValue();
      }else if(c.KeyIs("SigningSecurityTokenFormat")){
        if(c.IsBareKey()){
          return string.Concat(this.GetSigningTokenFormat());
        }
        this.SetSigningTokenFormat(c.GetInt());
      }else if(c.KeyIs("EncryptionSecurityTokenFormat")){
        if(c.IsBareKey()){
          return string.Concat(this.GetEncryptionTokenFormat());
        }
        SetEncryptionTokenFormat(c.GetInt());
      }else if(c.KeyIs("SoapVer")){
        if(c.IsBareKey()){
          return string.Concat(this.GetSoapVersion());
        }
        this.SetSoapVersion(c.GetInt());
      }else if(c.KeyIs("UsePasswordNonce")){
        if(c.IsBareKey()){
          return string.Concat(this.GetUsePasswordNonce());
        }
        this.SetUsePasswordNonce(c.GetBoolean());
      }else if(c.KeyIs("SigningSoapBodyPayloadChildId")){
        if(c.IsBareKey()){
          return soapBodyPayloadChildId??"";
        }
        soapBodyPayloadChildId=c.GetRawValue();
      }else if(c.KeyIs("signTTL")){
        if(c.IsBareKey()){
          return string.Concat(this.signTtl);
        }
        signTtl=c.GetBoolean();
      }else if(c.KeyIs("buildInclusiveNamespaces")){
        if(c.IsBareKey()){
          return string.Concat(this.buildInclusiveNs);
        }
        buildInclusiveNs=c.GetBoolean();
      }else if(c.KeyIs("ExcludeBodyIdForUnsignedMsg")){
        if(c.IsBareKey()){
          return string.Concat(this.excludeBodyIdForUnsignedMsg);
        }
        excludeBodyIdForUnsignedMsg=c.GetBoolean();
      }else if(c.KeyIs("EnableSendingSoap")){
        if(c.IsBareKey()){
          return string.Concat(this.enableSendingSoap);
        }
        enableSendingSoap=c.GetBoolean();
      }else if(c.KeyIs("SkipHeadingEmptyLines")){
        if(c.IsBareKey()){
          return string.Concat(this.skipHeadingEmptyLines);
        }
        skipHeadingEmptyLines=c.GetBoolean();
      }else{
        return base.cJ(c);
      }
      return "";
    }
    public void SetLogFilter(string value){
      this.logFilter=value;
    }
    /// <summary>
    /// Releases every attachment and returns per-message state and many options to defaults. The
    /// certificates, trustedCaCerts, requiredElement, securityActor, soapVersion, contentType,
    /// verifiedIds and decryptedHeaders are not touched and carry over to the next message.
    /// </summary>
    public void ResetState(){
      this.processState=0;
      for(int i=0;i<this.parts.Count;i++){
        ((SwaAttachment)this.parts[i]).ReleaseResources();
      }
      this.parts.Clear();
      if(this.bodyPart!=null){
        this.bodyPart.ReleaseResources();
        this.bodyPart=null;
      }
      this.inputBytes=ByteConstants.DefaultKey;
      this.soapBuffer.ResetCapacity();
      this.charEncoding="UTF-8";
      this.inputSource=null;
      this.mimeReader=null;
      this.outputSource=null;
      this.mimeHeaderText.s();
      this.bodyPartContentId.s();
      this.boundary.s();
      this.signedContent.ResetCapacity();
      this.signedIds.s();
      this.binarySecurityTokenExist=false;
      this.signSoapHeaderPayload=true;
      this.bodyContent.ResetCapacity();
      this.encryptSoapBodyPayload=true;
      this.securityNodePaths.s();
      this.usernameTokenPaths.s();
      this.encKeyValueIds.Clear();
      this.encKeyTargets.Clear();
      this.cachedDecryptedKeys.Clear();
      this.binarySecTokenIds.Clear();
      this.binarySecTokenValueTypes.Clear();
      this.binarySecTokenValues.Clear();
      this.parser.ResetState();
      this.detailLogLevel=1;
      this.logFilter="all";
      this.hasDecryptedContent=false;
      this.hasSignedContent=false;
      this.keyIdentifier="";
      this.securityActorFilter="";
      this.pathPrefix="";
      this.enableNamespaceIndex=false;
      this.usePasswordNonce=true;
      this.wssePrefix="wsse";
      this.wsuPrefix="wsu";
      this.pathBuffer.s();
      this.signingTokenFormat=0;
      this.encryptionTokenFormat=0;
      // The prefix goes back to its default through the setter; LoadEnvelope later replaces it
      // with the envelope's own prefix.
      SetSoapPrefix("soapenv");
      this.buildInclusiveNs=true;
      this.debugSymmetricKeyIds.Clear();
      this.debugSymmetricKeyValues.Clear();
      this.transformSoapHeaderPayload=false;
      this.transformSoapBodyPayload=false;
      this.excludeBodyIdForUnsignedMsg=false;
      this.outgoingBodyType=0;
      this.signTtl=false;
    }
    public string GetRootSoapContent(){
      string b=this.soapBuffer.GetText();
      return b;
    }
    public void SetLogStore(FileLogger store){
      this.logStore=store;
    }
    /// <summary>
    /// Parses the header bytes held in inputBytes into part; LoadMimeMessage and ReadNextPartHeader
    /// fill inputBytes just before calling it, and FindPart treats false as the end of the parts.
    /// </summary>
    private bool ParsePartHeaders(SwaAttachment part){
      bool b=MessageUtils.j(part,inputBytes,base.J);
      return b;
    }
    /// <summary>
    /// Takes the message's MIME header text, keeps its bytes in inputBytes, and parses it through a
    /// temporary SwaAttachment only to pull out the start and boundary parameters. The temporary
    /// part is released in finally whether parsing succeeds or Fail throws.
    /// </summary>
    public void LoadMimeMessage(string X){
      mimeHeaderText.C(X);
      inputBytes=mimeHeaderText.l();
      SwaAttachment part=null;
      try{
        try{
          part=new SwaAttachment();
          part.BeginContent(this.contentType.E());
        }catch(IOException e){
          this.FailWith(1224,e);
        }
        this.ParsePartHeaders(part);
        TextBuilder headerPrefix=new TextBuilder();
        part.ReadHeaderPrefix(headerPrefix);
        ItemList facts=MlstFact.ParseFacts(headerPrefix.E());
        for(int i=0;i<facts.Count;i++){
          MlstFact fact=(MlstFact)facts[i];
          // The start parameter names the Content-ID of the envelope part that ProcessIncoming
          // later looks up; the checks for "<" and ">" below handle a value written in angle
          // brackets.
          if(fact.KeyMatches("start")){
            bodyPartContentId.C(HeaderBlock.UnfoldLines(fact.GetValue()));
            if(bodyPartContentId.NC("<")&&bodyPartContentId.Nl(">")){
              bodyPartContentId.NA(1);
              bodyPartContentId.pM(bodyPartContentId.x()-1);
            }
          }else if(fact.KeyMatches("boundary")){
            // Stored boundary text is used by ProcessIncoming, FindPart and CopyPartStream as "--"
            // plus this value.
            boundary.C(fact.GetValue());
          }
        }
      }finally{
        if(part!=null){
          part.ReleaseResources();
        }
      }
    }
    /// <summary>
    /// Reads the envelope into soapBuffer from inputSource and parses it. inputBytes and boundary
    /// choose between three cases. Bytes beginning with '&lt;' are taken as the envelope itself.
    /// With no boundary, the rest of the stream is the envelope. Otherwise the stream is a
    /// multipart package and the envelope is the part named by the start parameter.
    /// </summary>
    public void ProcessIncoming(){
      StreamWrapper initialContext=inputSource;
      // With "Incoming" logging on, the stream is wrapped so the raw bytes are logged along with
      // the MIME header text.
      if(this.IsLogEnabled("Incoming")){
        initialContext=new LoggingInputStream(initialContext,logStore,".in",mimeHeaderText.E());
      }
      mimeReader=new MimeReader(initialContext,ByteConstants.HeaderTerminator);
      MimeReader r=mimeReader;
      // With no MIME headers loaded, the first bytes from the reader take their place, with
      // HeaderDelimiter appended. With SkipHeadingEmptyLines set, leading delimiters are first
      // removed two bytes at a time.
      if(inputBytes.Length==0){
        ByteBuffer outBufTmp=new ByteBuffer();
        outBufTmp.AssignBytes(r.g());
        if(skipHeadingEmptyLines){
          while(outBufTmp.StartsWith(ByteConstants.HeaderDelimiter)){
            outBufTmp.RemoveRange(0,2);
          }
        }
        outBufTmp.Append(ByteConstants.HeaderDelimiter);
        inputBytes=outBufTmp.ToArray();
      }
      soapBuffer.WithEncoding(charEncoding);
      // A first byte of '<' means the bytes are the XML envelope itself, so no MIME parsing takes
      // place.
      if(inputBytes[0]=='<'){
        soapBuffer.AssignBytes(inputBytes);
      }else{
        if(boundary.x()==0){
          r.U(false);
          r.r(ByteConstants.DefaultKey);
          // Reads 1024-byte chunks until the reader returns 0 or less; an IOException becomes
          // error 1224 through FailWith, which throws and so ends the loop.
          byte[] chunk=new byte[1024];
          while(true){
            try{
              int strLen=r.ZN(chunk);
              if(strLen<=0){
                break;
              }
              this.soapBuffer.AppendRange(chunk,0,strLen);
            }catch(IOException e){
              this.FailWith(1224,e);
            }
          }
          this.LogInfo("Read Only one part:");
          this.LogInfo(soapBuffer.GetText());
        }else{
          r.U(true);
          r.r(StringHelper.rZ("--"+boundary.E()));
          r.g(base.J);
          // The envelope part is found by Content-ID; error 1225 if no part matches.
          bodyPart=FindPart(bodyPartContentId.E());
          if(bodyPart==null){
            this.Fail(1225,"Cannot find body part.");
          }
          // FindPart may already have copied this part while scanning, and the stream can be read
          // only once in order, so only an unprocessed part is copied here.
          if(!bodyPart.IsProcessed()){
            try{
              CopyPartStream(bodyPart,mimeReader,this.boundary);
            }catch(IOException e1){
              this.FailWith(1224,e1);
            }
          }
          try{
            bodyPart.AppendToContent(soapBuffer);
          }catch(IOException e2){
            this.FailWith(1224,e2);
          }
        }
      }
      // Parsing happens only once soapBuffer holds the whole envelope; with "IncomingMessage"
      // logging the envelope bytes are also written under ".ieb".
      this.LoadEnvelope();
      if(IsLogEnabled("IncomingMessage")){
        logStore.WriteBytes(".ieb",soapBuffer.ToArray());
      }
    }
    /// <summary>
    /// Parses soapBuffer from scratch. It recomputes the SOAP prefix and version, the UsernameToken
    /// and Security paths, the captured header payload and the body content. It runs again after
    /// each decryption, so everything derived from parser positions is rebuilt here.
    /// </summary>
    private void LoadEnvelope(){
      parser.ResetState();
      parser.SetBuildDom(true);
      try{
        if(detailLogLevel>=2){
          this.LogDebug("Loading root soap:"+soapBuffer.GetText());
        }
        parser.AppendText(soapBuffer.GetText());
      }catch(Exception e){
        this.FailWith(1226,e);
      }
      parser.ValidateXPath("/Envelope");
      this.SetSoapPrefix(parser.GetNodeNamespace());
      // The version comes from the namespace bound to the root prefix: the SOAP 1.1 envelope URI
      // gives 1 and any other gives 2; with no matching declaration the previous value stays.
      if(!StringHelper.yC(this.soapEnvPrefix)){
        for(int i=0;i<parser.GetNamespaces().Count;i++){
          NameValuePair2 ns=(NameValuePair2)parser.GetNamespaces()[i];
          if(ns.B().Equals(this.soapEnvPrefix)){
            if(ns.s().Equals("http://schemas.xmlsoap.org/soap/envelope/")){
              this.soapVersion=1;
            }else{
              this.soapVersion=2;
            }
            break;
          }
        }
      }
      if(parser.IsNodeAvailable("/Envelope/Header")){
        parser.ValidateXPath("/Envelope/Header");
        // SOAP 1.1 names the targeting attribute actor and SOAP 1.2 names it role, so the
        // attribute tested follows soapVersion.
        string soapHeaderActorOrRole=(this.soapVersion==1)?"actor":"role";
        this.securityNodePaths.s();
        this.usernameTokenPaths.s();
        // When a filter role is set, the Security header carrying that role is tried first; the
        // Security path is stored, not the token's own path.
        if(securityActorFilter.Length>0){
          string msgRole="/Envelope/Header/Security[@"+soapHeaderActorOrRole+"=\""+securityActorFilter+"\"]";
          if(parser.IsNodeAvailable(msgRole+"/UsernameToken")){
            this.usernameTokenPaths.C(msgRole);
          }
        }
        // Otherwise a UsernameToken under any Security header is used, with the path taken from
        // the node the search returns.
        if(this.usernameTokenPaths.x()<=0){
          string msgRole="/Envelope/Header/Security/UsernameToken";
          if(parser.IsNodeAvailable(msgRole)){
            ElementDefinition node=parser.FindNode(msgRole).bDi();
            this.usernameTokenPaths.C(node.bDk());
          }
        }
        bool securityExist=false;
        // A known actor or role picks the Security header by attribute; if no such header exists
        // the path stays empty and nothing fails here.
        if(this.securityActor.x()>0){
          string msgRole="/Envelope/Header/Security[@"+soapHeaderActorOrRole+"=\""+securityActor.E()+"\"]";
          if(parser.IsNodeAvailable(msgRole)){
            this.securityNodePaths.C(msgRole);
          }
        }else{
          // With no actor set, header children are walked in order, and j counts Security elements
          // so one can be addressed by position. For example, the second Security child gives
          // /Envelope/Header/Security[2].
          string headPath="/Envelope/Header";
          parser.ValidateXPath(headPath);
          ItemList children=parser.GetChildNodes();
          int j=0;
          bool tokenFound=false;
          for(int i=0;i<children.Count;i++){
            ElementDefinition node=(ElementDefinition)children[i];
            if(node.g("Security")){
              securityExist=true;
              j++;
              // Security headers holding a UsernameToken are skipped here; usernameTokenPaths
              // already covers them.
              if(!tokenFound&&node.o("UsernameToken")==null){
                string roleVal=null;
                for(int k=0;k<node.t.Count;k++){
                  XmlAttribute attr=(XmlAttribute)node.t[k];
                  if(attr.MatchesName(soapHeaderActorOrRole)){
                    roleVal=attr.GetValue();
                    securityActor.C(roleVal);
                    break;
                  }
                }
                // The yC test on roleVal chooses between two paths. One is positional, and
                // choosing it ends the walk once header payload is captured. The other is built
                // from securityActor and is used only when no UsernameToken path exists.
                if(!StringHelper.yC(roleVal)){
                  tokenFound=true;
                  headPath=headPath+"/Security["+j+"]";
                  this.securityNodePaths.C(headPath);
                }else{
                  if(this.usernameTokenPaths.x()<=0){
                    headPath="/Envelope/Header/Security[@"+soapHeaderActorOrRole+"=\""+securityActor.E()+"\"]";
                    if(parser.IsNodeAvailable(headPath)){
                      this.securityNodePaths.C(headPath);
                    }
                  }
                }
              }
            }else{
              // Every non-Security header child is treated as header payload. With
              // TransformSoapHeaderPayload set, the header is passed to MessageUtils.v with the
              // exclusive canonicalization URI and reparsed. Otherwise the child's raw source
              // range is stored. Its wsu Id is then added to signedIds.
              if(transformSoapHeaderPayload){
                string soapHeaderC14nStr=MessageUtils.v(soapBuffer.GetText(),parser.GetCurrentXPath(),ExcC14nNs,"",true);
                MarkupParser envReader=new MarkupParser(null,new object());
                envReader.SetBuildDom(true);
                envReader.AppendText(soapHeaderC14nStr);
                envReader.ValidateXPath("/Header/");
                this.StoreSignedContent(envReader.GetNodeRawValue());
              }else{
                this.StoreSignedContent(parser.GetRange(node.bDa(),node.bDy()));
              }
              this.signedIds.C(MessageUtils.A(node,"Id",WsuNs));
            }
            // The walk stops as soon as a positional Security header is chosen and some header
            // payload has been captured.
            if(tokenFound&&signedContent.Length()>0){
              break;
            }
          }
        }
        // Security headers were present, but none could be addressed and there is no
        // UsernameToken: error 1201.
        if(securityExist&&this.usernameTokenPaths.x()<=0&&this.securityNodePaths.x()<=0){
          this.Fail(1201,"Cannot find valid Securty node or UsernameToken.");
        }
      }
      // The Body's content, canonicalized the same way when TransformSoapBodyPayload is set,
      // becomes what GetOutputBytes returns.
      if(parser.IsNodeAvailable("/Envelope/Body")){
        parser.ValidateXPath("/Envelope/Body");
        if(transformSoapBodyPayload){
          string soapBodyC14nStr=MessageUtils.v(soapBuffer.GetText(),parser.GetCurrentXPath(),ExcC14nNs,"",true);
          MarkupParser envReader=new MarkupParser(null,new object());
          envReader.SetBuildDom(true);
          envReader.AppendText(soapBodyC14nStr);
          envReader.ValidateXPath("/Body/");
          StoreBodyContent(envReader.GetNodeRawValue());
        }else{
          StoreBodyContent(parser.GetNodeRawValue());
        }
      }
    }
    /// <summary>
    /// Copies one part's content from reader into part in 4096-byte chunks, up to the next
    /// "--boundary", then marks the part processed. A CR LF at the end of a chunk is held back as
    /// pending HeaderDelimiter bytes. These are written only when another chunk follows, so the
    /// line break right before the boundary never enters the content.
    /// </summary>
    public static bool CopyPartStream(SwaAttachment part,MimeReader reader,TextBuilder boundary){
      reader.U(false);
      reader.r(ByteConstants.HeaderTerminator);
      reader.U(true);
      reader.r(StringHelper.rZ("--"+boundary.E()));
      byte[] buffer=new byte[4096];
      byte[] pending=null;
      int count;
      while(true){
        count=reader.ZN(buffer);
        if(count<=0){
          break;
        }
        if(pending!=null){
          part.WriteContentBytes(pending,0,pending.Length);
          pending=null;
        }
        // Example: a 500-byte chunk ending in 13,10 writes 498 bytes now and keeps the pending
        // pair for the next round.
        if(count>1&&buffer[count-2]==13&&buffer[count-1]==10){
          pending=ByteConstants.HeaderDelimiter;
          count-=2;
        }else if(count==buffer.Length&&buffer[count-1]==13){
          byte[] next=new byte[1];
          int read=reader.wa(next,0,next.Length);
          if(read>0){
            int value=next[0]&255;
            if(value==10){
              pending=ByteConstants.HeaderDelimiter;
              count--;
            }else{
              byte[] extended=new byte[count+1];
              IoUtil.CopyRange(buffer,0,extended,0,count);
              extended[count]=(byte)(value&255);
              part.WriteContentBytes(extended,0,count+1);
              continue;
            }
          }
        }
        part.WriteContentBytes(buffer,0,count);
      }
      // Marking the part processed stops FindPart and ProcessIncoming from copying it twice; the
      // content then goes through ReverseTransformContent.
      part.SetProcessed(true);
      part.ReverseTransformContent();
      return true;
    }
    private bool AllowEmptyPreamble(){
      bool b=false;
      return b;
    }
    /// <summary>
    /// Reads the next part's header block into inputBytes for ParsePartHeaders. A block starting
    /// with "--" is taken as the end of the package and returns false, as does an empty result.
    /// </summary>
    private bool ReadNextPartHeader(){
      MimeReader r=mimeReader;
      r.U(false);
      r.r(ByteConstants.HeaderTerminator);
      byte[] line=r.g();
      if(line.Length==0&&AllowEmptyPreamble()){
        line=r.g();
        if(line.Length>0&&!ByteBuffer.HasPrefix(line,StringHelper.rZ("--"))){
          if(!ByteBuffer.HasPrefix(line,ByteConstants.HeaderDelimiter)){
            ByteBuffer outBufTmp=new ByteBuffer(ByteConstants.HeaderDelimiter);
            outBufTmp.Append(line);
            line=outBufTmp.ToArray();
          }
        }
      }
      bool b;
      if(ByteBuffer.HasPrefix(line,StringHelper.rZ("--"))){
        b=false;
      }else{
        // A block that starts with HeaderDelimiter has those two bytes moved to the end, e.g.
        // delimiter + "Content-ID: <a>" becomes "Content-ID: <a>" + delimiter.
        if(ByteBuffer.HasPrefix(line,ByteConstants.HeaderDelimiter)){
          ByteBuffer outBufTmp=new ByteBuffer();
          outBufTmp.Assign(line,2,line.Length-2);
          outBufTmp.Append(ByteConstants.HeaderDelimiter);
          inputBytes=outBufTmp.ToArray();
        }else{
          inputBytes=ByteConstants.DefaultKey;
        }
        b=inputBytes.Length>0;
      }
      return b;
    }
    /// <summary>
    /// Verifies one ds:Signature. Each Reference digest is recomputed and compared, then the
    /// SignedInfo value is checked with the signing certificate, which ReportSignerKey may just
    /// have taken from a BinarySecurityToken. Any failure throws through Fail or FailWith. Verified
    /// ids and digests are recorded so a later Signature over the same id must carry the same
    /// digest.
    /// </summary>
    private void VerifySignature(ElementDefinition signature,string signaturePath){
      ElementDefinition c14nMethod=MessageUtils.F(signature,"CanonicalizationMethod",DsNs);
      string c14nAlgorithm=MessageUtils.K(c14nMethod,"Algorithm");
      string signatureMethod=MessageUtils.E(signature,"SignatureMethod",DsNs,"Algorithm");
      string signatureValue=MessageUtils.T(signature,"SignatureValue",DsNs);
      string incStr=MessageUtils.E(c14nMethod,"InclusiveNamespaces",ExcC14nNs,"PrefixList");
      ElementDefinition keyInfo=MessageUtils.F(signature,"KeyInfo",DsNs);
      // Notes whether the certificate was absent before ReportSignerKey, so the chain trust check
      // runs only for a certificate adopted from the message.
      bool certWasMissing=this.GetSigningCertificate()==null;
      ReportSignerKey(keyInfo);
      ElementDefinition envelope=parser.FindNode("/Envelope");
      ItemList references=MessageUtils.E(signature,"Reference",DsNs);
      List<string> newIds=new List<string>();
      List<string> newDigests=new List<string>();
      for(int i=0;i<references.Count;i++){
        ElementDefinition reference=(ElementDefinition)references[i];
        string rid=MessageUtils.K(reference,"URI");
        this.LogDebug("Verify ref uri="+rid);
        string digestAlgorithm=MessageUtils.E(reference,"DigestMethod",DsNs,"Algorithm");
        string digestValue=MessageUtils.T(reference,"DigestValue",DsNs);
        string transform=MessageUtils.E(reference,"Transform",DsNs,"Algorithm");
        string refP=MessageUtils.E(reference,"InclusiveNamespaces",ExcC14nNs,"PrefixList");
        SwaAttachment req=null;
        string actualDigest="";
        TextBuilder refC14n=new TextBuilder();
        string particularRefId="";
        // "#id" references are digested from the envelope text. "cid:" references name an
        // attachment that computes its own digest. Anything else fails with 1228.
        if(rid.StartsWith("#",StringComparison.Ordinal)){
          string id=StringHelper.ss(rid,1);
          particularRefId=id;
          actualDigest=this.ComputeReferenceDigest(soapBuffer.GetText(),id,transform,refP,digestAlgorithm,envelope.bDJ(),envelope.bDt());
        }else if(rid.StartsWith("cid:",StringComparison.Ordinal)){
          string cid=StringHelper.ss(rid,4);
          particularRefId=cid;
          req=this.FindPart(cid);
          if(req==null){
            this.Fail(1225,"Cannot find part with id: "+cid+" to verify.");
          }else{
            string digestAlgUri=StringHelper.ss(digestAlgorithm,digestAlgorithm.IndexOf('#')+1);
            req.SetHashAlgorithm(digestAlgUri);
            req.SetTransformUri(transform);
            TextBuilder transformed=new TextBuilder();
            try{
              req.ComputeDigests(transformed,false,refC14n,!this.includeComments);
            }catch(IOException e1){
              this.FailWith(1224,e1);
            }
            actualDigest=StringHelper.rr(transformed.l());
          }
        }else{
          this.Fail(1228,"Unknown reference: "+rid);
        }
        // CR and LF are removed from both values so base64 text wrapped across lines still
        // compares equal.
        digestValue=digestValue.Replace("\n","");
        digestValue=digestValue.Replace("\r","");
        actualDigest=actualDigest.Replace("\n","");
        actualDigest=actualDigest.Replace("\r","");
        this.LogDebug("Verify ref DigestValue="+digestValue);
        this.LogDebug("Verify ref ActualDigest="+actualDigest);
        bool digestsEqual=digestValue.Equals(actualDigest);
        if(!digestsEqual){
          // When the attachment also produced a form in refC14n, its digest is tried as a second
          // chance before failing.
          if(refC14n.x()>0){
            this.LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
            digestsEqual=digestValue.Equals(StringHelper.rr(refC14n.l()));
          }
        }
        if(!digestsEqual){
          // For an attachment, the transform, headers and transformed content are logged first to
          // aid diagnosis; every reference type then fails with 1229.
          if(req!=null){
            this.LogError("Attachment Uri:"+rid);
            this.LogError("Attachment transform:"+req.GetTransformUri());
            TextBuilder eh=new TextBuilder();
            req.WriteMimeHeaders(eh);
            this.LogError("Attachment transformed headers:"+eh.E());
            this.LogError("Attachment transformed content:");
            try{
              ByteBuffer ua=new ByteBuffer();
              MimePart2 unakContext=new MimePart2(contentType.E(),"");
              this.LogErrorStream(req.BuildSignedStream(false,unakContext,ua,false));
            }catch(IOException e2){
              this.LogError("Not able to read transformed content."+ArchiveException.A(e2));
            }
          }
          this.Fail(1229,"Digest verification failed for: "+rid+
            ", Expected: "+digestValue+", but was: "+actualDigest);
        }
        // Several signatures may reference the same id; a digest differing from the one already
        // verified for that id is rejected with 1226.
        string refDigestStr=FindVerifiedDigest(particularRefId);
        if(!StringHelper.yC(refDigestStr)){
          if(!StringHelper.sj(refDigestStr,digestValue)){
            this.Fail(1226,"Invalid document, there are multiple digests values for the same id: "+
              particularRefId+", first digest: "+refDigestStr+", second digest : "+
              actualDigest);
          }
        }
        if(!HasVerifiedId(particularRefId)){
          newIds.Add(particularRefId);
          newDigests.Add(digestValue);
        }
      }
      // A Signature with no Reference elements fails with 1227.
      if(references.Count==0){
        this.Fail(1227,"Failed to verify signature: the signature has no references.");
      }
      // The SignedInfo check runs only when at least one reference id is new, so a Signature
      // covering only ids already verified has its value left unchecked. Ids are recorded only
      // after both the value check and the trust check pass.
      if(newIds.Count>0){
        string sigM=this.TransformSignedInfo(c14nAlgorithm,incStr,signaturePath,"",null);
        try{
          // An exception from the value check or the trust check becomes error 1227.
          MessageUtils.W(sigM,this.GetSigningCertificate(),signatureMethod,signatureValue);
          if(certWasMissing&&this.GetSigningCertificate()!=null){
            VerifySignerTrust();
          }
          verifiedIds.AddRange(newIds);
          verifiedDigests.AddRange(newDigests);
        }catch(Exception e){
          this.FailWith(1227,e);
        }
      }
    }
    /// <summary>
    /// Linear search of the parallel lists; returns the digest at the matching index, or "" when
    /// the id was never verified.
    /// </summary>
    private string FindVerifiedDigest(string id){
      for(int i=0;i<verifiedIds.Count;i++){
        if(StringHelper.sj(id,verifiedIds[i])){
          return verifiedDigests[i];
        }
      }
      return "";
    }
    public bool HasVerifiedId(string id){
      for(int i=0;i<verifiedIds.Count;i++){
        if(StringHelper.sj(id,verifiedIds[i])){
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Builds a certificate setting for each configured CA string and validates the signing
    /// certificate's chain against them. The check is skipped when no CA is configured unless
    /// useCommonCaTrustStore is true. A non-zero result is thrown as ArchiveException with that
    /// code.
    /// </summary>
    private void VerifySignerTrust(){
      ItemList prevCerts=new ItemList();
      for(int k=0;k<trustedCaCerts.Count;k++){
        string caCertStr=(string)trustedCaCerts[k];
        CertStoreSettings cert=new CertStoreSettings(7,caCertStr,"","*");
        prevCerts.Add(cert);
      }
      if(this.useCommonCaTrustStore||prevCerts.Count>0){
        CertChainValidator re=new CertChainValidator();
        re.m(prevCerts);
        int ret=re.A(this.GetSigningCertificate());
        if(ret!=0){
          throw new ArchiveException(ret,
            "The signature value is ok, but the signer cert chain is not trusted. Code: "+ret);
        }
      }
    }
    /// <summary>
    /// Decrypts one EncryptedData element. The key comes through the KeyInfo wsse Reference and is
    /// decrypted on first use, then cached per EncryptedKey. Inline CipherValue content is returned
    /// as text in charEncoding. A "cid:" CipherReference decrypts the attachment in place and
    /// returns "", so the caller's replacement removes the element from the envelope.
    /// </summary>
    private string DecryptData(ElementDefinition X){
      string id=MessageUtils.K(X,"Id");
      string mimeType=MessageUtils.K(X,"MimeType");
      string type=MessageUtils.K(X,"Type");
      string algorithm=MessageUtils.E(X,"EncryptionMethod",XencNs,"Algorithm");
      string keyId="";
      ElementDefinition keyInfo=MessageUtils.F(X,"KeyInfo",DsNs);
      // The WSS 1.0 namespace is tried before 1.1; a missing reference or a URI not starting with
      // '#' fails with 1230.
      if(keyInfo!=null){
        keyId=MessageUtils.E(keyInfo,"Reference",WsseNs,"URI");
        if(StringHelper.yC(keyId)){
          keyId=MessageUtils.E(keyInfo,"Reference",Wsse11Ns,"URI");
        }
        if(StringHelper.yC(keyId)){
          this.Fail(1230,"Could not find key id for: "+id);
        }
        if(!keyId.StartsWith("#",StringComparison.Ordinal)){
          this.Fail(1230,"Invalid key reference id: "+keyId);
        }
        keyId=StringHelper.ss(keyId,1);
      }
      TextBuffer key=new TextBuffer();
      int foundIdx=-1;
      // Walks the EncryptedKey slots. A matching id sets foundIdx and ends the walk once that key
      // is ready. When keyId passes the yC test, every key is decrypted and cached in turn, and
      // the fallback after the loop takes slot 0.
      for(int i=0;i<this.encKeyValueIds.Count;i++){
        if(StringHelper.yC(keyId)||this.encKeyValueIds[i].Equals(keyId)){
          if(this.encKeyValueIds[i].Equals(keyId)){
            foundIdx=i;
          }
          key=(TextBuffer)cachedDecryptedKeys[i];
          if(key==null){
            LogDebug("Decrypting Key: "+keyId);
            // The key's parameters are read before ReportRecipientKey tells the callback which
            // certificate and algorithm were used.
            KeyInfoData kin=ReadEncryptedKey(parser,this.encKeyTargets[i].ToString());
            this.ReportRecipientKey(i,algorithm);
            // With no certificate of either kind, decryption can go on only at log level 2 or more
            // with debug keys present; otherwise error 1238.
            if(GetEncryptionCertificate()==null&&GetDebugCertificate()==null){
              if(this.detailLogLevel>=2&&this.debugSymmetricKeyValues.Count>0){
                LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
              }else{
                this.Fail(1238,"Cannot decrypt key. No certificate is specified.");
              }
            }
            key=new TextBuffer();
            try{
              this.LogDebug("doDecryptKey now");
              if(GetEncryptionCertificate()==null&&this.detailLogLevel>=2&&this.debugSymmetricKeyValues.Count>0){
                this.LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                // A single debug key is used whatever its id. With several, the one whose id
                // matches keyId is used; if none matches, key stays empty and certificate
                // decryption is tried.
                if(this.debugSymmetricKeyValues.Count==1){
                  this.LogDebug("There is only one debug symmetric key, just use it: "+this.debugSymmetricKeyValues[0]);
                  if(this.debugSymmetricKeyIds.Count==1){
                    this.LogDebug("There is only one debug symmetric key, its key id is: "+this.debugSymmetricKeyIds[0]);
                  }
                  key.SetBytes(StringHelper.rS(this.debugSymmetricKeyValues[0].ToString()));
                }else{
                  this.LogDebug("Try to find debug symmetric key, by key id: "+keyId);
                  for(int sk=0;sk<this.debugSymmetricKeyIds.Count;sk++){
                    string sKeyId=this.debugSymmetricKeyIds[sk].ToString();
                    if(StringHelper.sj(sKeyId,keyId)){
                      string sKey=this.debugSymmetricKeyValues[sk].ToString();
                      this.LogDebug("OK, found debug symmetric key: "+sKey);
                      key.SetBytes(StringHelper.rS(sKey));
                      break;
                    }
                  }
                }
              }
              // The debug certificate is tried only after the encryption certificate throws;
              // without it, the exception is wrapped so the handler below builds the detailed
              // message.
              if(key.Length()==0){
                try{
                  this.DecryptKey(kin,GetEncryptionCertificate(),algorithm,key);
                }catch(Exception e){
                  if(decryptKeyCert!=null){
                    this.DecryptKey(kin,decryptKeyCert,algorithm,key);
                  }else{
                    throw new ArchiveException(e);
                  }
                }
              }
              // At log level 2 the key is also logged in the same id|key layout that the
              // DebugSymmetricKey entry accepts.
              if(this.detailLogLevel>=2){
                this.LogDebug("decrypted symmetric key:"+StringHelper.rP(key.GetBytes()));
                this.LogDebug("DebugSymmetricKey="+keyId+"|"+StringHelper.rP(key.GetBytes()));
              }
              // Caching at slot i lets later EncryptedData elements sharing this key skip
              // decryption.
              cachedDecryptedKeys.SetAt(key,i);
            }catch(ArchiveException e2){
              // The message compares the issuer name and serial number named in the EncryptedKey
              // with the configured certificate. The serial is shown both as given and as
              // CertificateTrustMessage.HexToDecimal output, and the result is raised as error
              // 1238.
              ElementDefinition encryptionNode=parser.FindNode(this.encKeyTargets[i].ToString());
              string issuerName=MessageUtils.T(encryptionNode,"X509IssuerName",DsNs);
              string serialNumber=MessageUtils.T(encryptionNode,"X509SerialNumber",DsNs);
              string at="Cannot decrypt key. This may indicate the incorrect certificate is specified.";
              if(!StringHelper.yC(issuerName)){
                CertStoreSettings cert=GetEncryptionCertificate();
                if(!issuerName.Equals(cert.XW())){
                  at+=" The required certificate's issuer is: '"+issuerName+
                    "' but the specified certificate's issuer is '"+cert.XW()+"'.";
                }
                if(!serialNumber.Equals(cert.Xn())){
                  string act=cert.Xn();
                  string act2d=CertificateTrustMessage.HexToDecimal(act);
                  at+=" The required certificate's serial number is: '"+serialNumber+
                    "' but the specified certificate's serial number is '"+act2d+
                    "' (Hex:'"+act+"').";
                }
              }
              at+=" Inner Exception: "+e2.A();
              this.Fail(1238,at);
            }
          }
          if(foundIdx>=0){
            break;
          }
        }
      }
      // Without an id match, a keyId passing the yC test falls back to slot 0 if any slot exists;
      // otherwise error 1230.
      if(foundIdx<0){
        if(StringHelper.yC(keyId)&&cachedDecryptedKeys.Count>0){
          foundIdx=0;
          key=(TextBuffer)cachedDecryptedKeys[0];
        }else{
          this.Fail(1230,"Cannot find key for id: "+keyId);
        }
      }
      ElementDefinition cipherData=MessageUtils.F(X,"CipherData",XencNs);
      ElementDefinition refNode=MessageUtils.F(cipherData,"CipherReference",XencNs);
      string valContent=MessageUtils.T(cipherData,"CipherValue",XencNs);
      // Error 1231 when neither a CipherReference nor CipherValue content is present.
      if(refNode==null&&StringHelper.yC(valContent)){
        this.Fail(1231,"No CipherReference or CipherValue node found in: "+id);
      }
      // Only "cid:" references are accepted (1232); a cid failing the yC test gives 1226 and an
      // unknown part 1225. The part skips hashing and gets Type as its profile before decryption,
      // and a MimeType attribute then replaces its content type.
      if(refNode!=null){
        string rnURI=MessageUtils.K(refNode,"URI");
        if(!rnURI.StartsWith("cid:",StringComparison.Ordinal)){
          this.Fail(1232,"Only cid references are supported.");
        }
        string cid=StringHelper.ss(rnURI,4);
        if(StringHelper.yC(cid)){
          this.Fail(1226,"Bad format, the cid is empty.");
        }
        string cipAlg=MessageUtils.E(refNode,"Transform",DsNs,"Algorithm");
        SwaAttachment req=FindPart(cid);
        if(req==null){
          this.Fail(1225,"Cannot find part with id: "+cid);
        }
        try{
          req.SetSkipHashing(true);
          req.SetProfileUri(type);
          req.DecryptAttachment(key,algorithm,this.boundary);
        }catch(IOException e1){
          this.FailWith(1236,e1);
        }
        if(!StringHelper.yC(mimeType)){
          req.SetContentType(mimeType);
        }
        return "";
      }else{
        string xe=StringHelper.sT(MessageUtils.r(valContent,algorithm,key),charEncoding);
        return xe;
      }
    }
    /// <summary>
    /// Picks how to recover the symmetric key. When IsKeyWrapAlgorithm accepts the value in q, the
    /// key comes from key agreement, and only the ECDH-ES URI is accepted; others fail with 1248.
    /// Otherwise the values read by ReadEncryptedKey go with certificate r to MessageUtils.C, which
    /// writes into X1.
    /// </summary>
    private void DecryptKey(KeyInfoData X,CertStoreSettings r,string s,TextBuffer X1){
      bool b=StringHelper.yC(X.q)||!IsKeyWrapAlgorithm(X.q);
      if(!b){
        b=!StringHelper.sj(X.w,"http://www.w3.org/2009/xmlenc11#ECDH-ES");
        if(!b){
          this.DecryptAgreedKey(X,r,s,X1);
        }else{
          this.Fail(1248,"Not supported for KeyAgreementMethod: "+X.w);
        }
      }else{
        MessageUtils.C(X.c,X.l,r,X.f,X.t,X1);
      }
    }
    /// <summary>
    /// Recovers a key by elliptic-curve agreement between certificate r and the values carried in
    /// the message. The curve name is lower-cased and loses an "urn:oid:" prefix 8 characters long.
    /// One key object is built from the message's bytes with false, the other from the certificate
    /// with true.
    /// </summary>
    private void DecryptAgreedKey(KeyInfoData X,CertStoreSettings r,string s,TextBuffer X1){
      byte[] publicKeyInByte=StringHelper.A(X.y);
      string descCurveName=X.h.ToLower(CultureInfo.InvariantCulture);
      if(descCurveName.StartsWith("urn:oid:",StringComparison.Ordinal)){
        descCurveName=StringHelper.ss(descCurveName,8);
      }
      EccKeyBlob cE;
      cE=new EccKeyBlob();
      cE.A(descCurveName);
      cE.F(publicKeyInByte);
      KeyMaterialBuilder peerKey=new KeyMaterialBuilder();
      peerKey.d(cE,false);
      KeyMaterialBuilder privateKey;
      EccKeyBlob pE;
      privateKey=new KeyMaterialBuilder();
      pE=(EccKeyBlob)CertificateChainValidator2.x(r);
      privateKey.d(pE,true);
      // The agreed result goes through DeriveAgreementKey. With a key-wrap algorithm it unwraps
      // the wrapped key through AesKeyWrap, and a failure there gives 712. Otherwise the derived
      // bytes are the key itself.
      byte[] r1=this.DeriveAgreementKey(privateKey,peerKey,X.q,s,X.i,X.g);
      TextBuilder symmetricKey=new TextBuilder();
      bool b=IsKeyWrapAlgorithm(X.q);
      if(b){
        AesKeyWrap pwu;
        pwu=new AesKeyWrap();
        byte[] Ss;
        Ss=StringHelper.A(X.c);
        try{
          symmetricKey.Y(pwu.DM(r1,Ss,0,Ss.Length));
        }catch(Exception){
          this.Fail(712,"Error decrypting: Failed to unwrap AES key.");
        }
      }else{
        symmetricKey.Y(r1);
      }
      X1.AppendSource(symmetricKey);
    }
    /// <summary>
    /// Positions parser X at the EncryptedKey at path s and copies its parameters into a
    /// KeyInfoData. For a key-wrap algorithm the element's value is reparsed by CipherXmlReader,
    /// which supplies the whole record. Otherwise the OAEPparams text and the MGF and DigestMethod
    /// algorithms go into t, f and l. The CipherValue lookup ends in c in both cases.
    /// </summary>
    private KeyInfoData ReadEncryptedKey(MarkupParser X,string s){
      X.ValidateXPath(s);
      ElementDefinition ebc=X.GetCurrentNode();
      ElementDefinition oe=MessageUtils.F(ebc,"EncryptionMethod",XencNs);
      string or=MessageUtils.K(oe,"Algorithm");
      this.LogDebug("Algorithm: "+or);
      KeyInfoData ak=new KeyInfoData();
      bool ia=IsKeyWrapAlgorithm(or);
      if(ia){
        string t;
        t=X.GetNodeValue();
        CipherXmlReader ir=new CipherXmlReader(null,new object());
        ir.SetBuildDom(true);
        ir.AppendText(t);
        ak=ir.U;
      }else{
        string r="";
        r=MessageUtils.T(oe,"OAEPparams",XencNs);
        TextBuilder OS=new TextBuilder();
        ia=StringHelper.yC(r);
        if(!ia){
          this.LogDebug("OAEPparaams: "+r);
          OS.C(r);
          OS.lE();
          OS.lP();
        }
        ak.t=OS.E();
        string MgfAlgExtent=MessageUtils.E(oe,"MGF",Xenc11Ns,"Algorithm");
        // For rsa-oaep-mgf1p and xmlenc11 rsa-oaep, an MGF lookup failing the yC test is replaced
        // by mgf1sha1; other algorithms keep the lookup result.
        ia=!or.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")&&!or.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep");
        if(!ia){
          ia=!StringHelper.yC(MgfAlgExtent);
          if(!ia){
            MgfAlgExtent="http://www.w3.org/2009/xmlenc11#mgf1sha1";
          }
          this.LogDebug("MGF:"+MgfAlgExtent);
        }
        ak.f=MgfAlgExtent;
        string digestAlgorithm=MessageUtils.E(oe,"DigestMethod",DsNs,"Algorithm");
        this.LogDebug("DigestMethod: "+digestAlgorithm);
        ak.l=digestAlgorithm;
      }
      ElementDefinition pIn=MessageUtils.F(ebc,"CipherValue",XencNs);
      string cpInStr=MessageUtils.T(pIn,"CipherValue",XencNs);
      this.LogDebug("CipherValue: "+cpInStr);
      ak.c=cpInStr;
      KeyInfoData r1=ak;
      return r1;
    }
    /// <summary>
    /// Checks the UsernameToken chosen by LoadEnvelope, trying the WSS 1.0 namespace then 1.1; a
    /// missing token or Password is error 1201. The VerifyPassword callback decides acceptance and
    /// may replace the password in verifiedPass[0]. For the password type tested below, the digest
    /// must instead equal the Password text. With no callback owner, verified stays false outside
    /// that branch and error 1242 follows.
    /// </summary>
    private void VerifyUsernameToken(){
      if(usernameTokenPaths.x()<=0){
        return;
      }
      string wsSecNs=WsseNs;
      ElementDefinition usernameToken=MessageUtils.F(parser.FindNode(usernameTokenPaths.E()),
        "UsernameToken",wsSecNs);
      if(usernameToken==null){
        wsSecNs=Wsse11Ns;
        usernameToken=MessageUtils.F(parser.FindNode(usernameTokenPaths.E()),
          "UsernameToken",wsSecNs);
      }
      if(usernameToken==null){
        this.Fail(1201,"UsernameToken not found.");
      }
      string username=MessageUtils.T(usernameToken,"Username",wsSecNs);
      ElementDefinition passwordNode=MessageUtils.F(usernameToken,"Password",wsSecNs);
      if(passwordNode==null){
        this.Fail(1201,"Password node not found.");
      }
      ElementDefinition nonceNode=MessageUtils.F(usernameToken,"Nonce",wsSecNs);
      byte[] nonce=ByteConstants.DefaultKey;
      if(nonceNode!=null){
        string nonceText=MessageUtils.T(usernameToken,"Nonce",wsSecNs);
        // Nonce text is decoded only for the EncodingType that passes the sj test; any other
        // encoding type is error 1201.
        if(!StringHelper.yC(nonceText)){
          string encodingType=MessageUtils.K(nonceNode,"EncodingType");
          if(StringHelper.sj(encodingType,"")){
            nonce=StringHelper.A(nonceText);
          }else{
            this.Fail(1201,"Not supported nonce encoding type:"+encodingType);
          }
        }
      }
      string passwordType=MessageUtils.K(passwordNode,"Type");
      string password=MessageUtils.T(usernameToken,"Password",wsSecNs);
      string[] verifiedPass={password};
      bool[] verified={false};
      this.VerifyPassword(username,verifiedPass,passwordType,verified);
      string msg="UsernameToken not accepted.";
      if(StringHelper.sj(passwordType,"")){
        string created=MessageUtils.T(usernameToken,"Created",WsuNs);
        TextBuilder passwordDigest=new TextBuilder();
        try{
          // The digest uses verifiedPass[0], so the callback can supply the stored password while
          // password still holds the value sent in the message.
          ComputePasswordDigest(nonce,created,verifiedPass[0],passwordDigest);
        }catch(CryptographicException){
          this.Fail(1237,"Cannot calculate password digest.");
        }
        verified[0]=passwordDigest.ToString().Equals(password);
        msg="Password digest does not match, probably the password is incorrect.";
      }
      if(!verified[0]){
        this.Fail(1242,msg);
      }
    }
    /// <summary>
    /// Depth-first search under Xf for EncryptedData children. Each decryption changes the envelope
    /// and LoadEnvelope rebuilds the parser, so the loop breaks and restarts from Xf; it ends when
    /// a full pass decrypts nothing. Returns the value of Xf afterwards, or "" when Xf is absent or
    /// nothing was decrypted.
    /// </summary>
    private string DecryptChildren(string Xf){
      bool b,reallocVarCnt;
      if(!parser.IsNodeAvailable(Xf)){
        return "";
      }
      int esIdx;
      b=false;
      do{
        reallocVarCnt=false;
        parser.ValidateXPath(Xf);
        for(esIdx=0;esIdx<parser.GetNodeDepth();esIdx++){
          ElementDefinition ebc=(ElementDefinition)parser.GetChildNodes()[esIdx];
          if(ebc.g("EncryptedData")){
            if(this.detailLogLevel>=2){
              this.LogDebug("Found:"+ebc.bDk());
            }
            int th=ebc.bDa();
            int tj=ebc.bDy();
            if(this.detailLogLevel>=2){
              this.LogDebug("Before decrypt:"+ebc.bDk()+":"+parser.GetRange(th,tj));
            }
            string ek=DecryptData(ebc);
            if(this.detailLogLevel>=2){
              this.LogDebug("After decrypt:"+ebc.bDk()+":"+ek);
            }
            string vr=soapBuffer.GetText();
            // The encrypted element's source text is swapped for the plaintext in soapBuffer, then
            // the whole envelope is reparsed.
            vr=vr.Replace(parser.GetRange(th,tj),ek);
            soapBuffer.AssignText(vr);
            this.hasDecryptedContent=true;
            LoadEnvelope();
            reallocVarCnt=true;
            b=true;
            break;
          }
          // A child result passing the yC test's negation means something deeper was decrypted, so
          // positions are stale and the walk restarts.
          string es=this.DecryptChildren(ebc.bDk());
          if(!StringHelper.yC(es)){
            this.hasDecryptedContent=true;
            reallocVarCnt=true;
            b=true;
            break;
          }
          // The recursive call moved the parser, so it is put back at Xf before the next child is
          // read.
          parser.ValidateXPath(Xf);
        }
      }while(reallocVarCnt);
      string et;
      if(b){
        parser.ValidateXPath(Xf);
        et=parser.GetNodeValue();
      }else{
        et="";
      }
      return et;
    }
    /// <summary>
    /// Decrypts every element at path Xf, one per pass. Each pass replaces the element's text and
    /// reparses, so the loop ends once the path no longer matches.
    /// </summary>
    private void DecryptAll(string Xf){
      while(parser.IsNodeAvailable(Xf)){
        ElementDefinition ebc=parser.FindNode(Xf);
        this.LogDebug("Decrypt "+ebc.bDk());
        string ek=DecryptData(ebc);
        string vr=soapBuffer.GetText();
        vr=vr.Replace(parser.GetRange(ebc.bDa(),ebc.bDy()),ek);
        soapBuffer.AssignText(vr);
        this.hasDecryptedContent=true;
        LoadEnvelope();
      }
    }
    /// <summary>
    /// Runs after ProcessIncoming. Checks the UsernameToken, then, if a Security header was found,
    /// indexes its tokens and EncryptedKeys. It then decrypts the required element and
    /// EncryptedData at envelope, body and Security level, and finally verifies each Signature.
    /// Keys are indexed before any decryption because DecryptData looks them up. Signatures come
    /// last because digests are computed over the decrypted soapBuffer.
    /// </summary>
    public void ProcessSecurityHeader(){
      if(usernameTokenPaths.x()>0){
        VerifyUsernameToken();
      }
      if(securityNodePaths.x()<=0){
        return;
      }
      binarySecTokenIds.Clear();
      binarySecTokenValueTypes.Clear();
      binarySecTokenValues.Clear();
      ItemList tokens=MessageUtils.E(parser.FindNode(securityNodePaths.E()),
        "BinarySecurityToken",WsseNs);
      for(int i=0;i<tokens.Count;i++){
        ElementDefinition node=(ElementDefinition)tokens[i];
        binarySecTokenIds.Add(MessageUtils.A(node,"Id",WsuNs));
        binarySecTokenValueTypes.Add(MessageUtils.K(node,"ValueType"));
        binarySecTokenValues.Add(node.bDZ());
      }
      encKeyValueIds.Clear();
      cachedDecryptedKeys.Clear();
      encKeyTargets.Clear();
      ItemList encKeys=MessageUtils.E(parser.FindNode(securityNodePaths.E()),
        "EncryptedKey",XencNs);
      for(int i=0;i<encKeys.Count;i++){
        ElementDefinition node=(ElementDefinition)encKeys[i];
        // XPath positions are 1-based, so the first key is EncryptedKey[1]; the null slot means
        // not yet decrypted.
        string encKeyT=securityNodePaths.E()+"/EncryptedKey["+(i+1)+"]";
        encKeyTargets.Add(encKeyT);
        encKeyValueIds.Add(MessageUtils.K(node,"Id"));
        cachedDecryptedKeys.Add(null);
      }
      // When the required element is not visible, the EncryptedData children of its parent are
      // decrypted; if it is still missing, error 1201 is thrown.
      if(!StringHelper.yC(this.requiredElement)){
        if(!parser.IsNodeAvailable(requiredElement)){
          this.LogDebug("The "+requiredElement+"is not found, let's try decrypt it");
          string realRN=requiredElement;
          int slashPos=realRN.LastIndexOf("/",StringComparison.Ordinal);
          // A path ending in '/' is trimmed first: for the 21-character "/Envelope/Header/Foo/"
          // slashPos is 20, equal to Length-1. After the trim the last '/' at 16 is the split
          // point for parentPath.
          while(slashPos==realRN.Length-1){
            realRN=StringHelper.yN(realRN,0,slashPos);
            slashPos=realRN.LastIndexOf("/",StringComparison.Ordinal);
          }
          string parentPath="";
          if(slashPos>=0){
            parentPath=StringHelper.yN(realRN,0,slashPos);
          }
          if(!StringHelper.yC(parentPath)){
            this.DecryptAll(parentPath+"/EncryptedData");
            if(!parser.IsNodeAvailable(requiredElement)){
              this.LogDebug("Cannot decrypt for "+requiredElement+" node");
              throw new ArchiveException(1201,"There is no "+requiredElement+" element.");
            }
          }
        }
        // Encrypted content nested inside the required element is decrypted too; the returned text
        // is only logged.
        string decryptedRequireElement=this.DecryptChildren(requiredElement);
        if(this.detailLogLevel>=2){
          this.LogDebug("decryptedHeader:"+decryptedRequireElement);
        }
      }
      this.DecryptAll("/Envelope/EncryptedData");
      this.DecryptAll("/Envelope/Body/EncryptedData");
      this.DecryptAll(securityNodePaths.E()+"/EncryptedData");
      // At log level 2 the decrypted envelope is written under ".decrypted".
      if(this.detailLogLevel>=2&&logStore!=null){
        logStore.WriteBytes(".decrypted",soapBuffer.ToArray());
      }
      parser.ValidateXPath(securityNodePaths.E());
      decryptedHeaders.Clear();
      // Verified ids are cleared once per message here, so the same-id digest check spans only
      // this message's signatures.
      verifiedIds.Clear();
      verifiedDigests.Clear();
      int sigCnt=0;
      ArchiveException except=null;
      // Signature paths use a 1-based counter over Signature children only, e.g. the second
      // Signature is Signature[2]. Every Signature is tried and the first failure is kept and
      // thrown after the walk, so decryptedHeaders is complete even when verification fails.
      // hasSignedContent is set only when a signature passes.
      for(int i=0;i<parser.GetNodeDepth();i++){
        ElementDefinition node=(ElementDefinition)parser.GetChildNodes()[i];
        if(node.g("Signature")){
          sigCnt++;
          string signaturePath=securityNodePaths.E()+"/Signature["+sigCnt+"]";
          try{
            VerifySignature(node,signaturePath);
            hasSignedContent=true;
          }catch(Exception e){
            if(except==null){
              except=new ArchiveException(e);
            }
          }
        }else if(!node.g("BinarySecurityToken")&&!node.g("EncryptedKey")&&
          !node.g("EncryptedData")){
          decryptedHeaders.Add(parser.GetRange(node.bDa(),node.bDy()));
        }
      }
      if(except!=null){
        throw except;
      }
    }
    /// <summary>
    /// Returns the attachment with Content-ID X, reading the stream forward as needed, or null at
    /// the end of the package. Known parts are checked first, and each unprocessed one passed over
    /// is copied so the stream stays aligned. New parts are then read one by one until one matches.
    /// </summary>
    public SwaAttachment FindPart(string X){
      if(bodyPart!=null&&bodyPart.IsSameContentId(X)){
        return bodyPart;
      }
      for(int i=0;i<parts.Count;i++){
        SwaAttachment c=(SwaAttachment)parts[i];
        if(c.IsSameContentId(X)){
          return c;
        }
        if(!c.IsProcessed()){
          try{
            CopyPartStream(c,mimeReader,boundary);
          }catch(IOException e1){
            this.FailWith(1224,e1);
          }
        }
      }
      while(true){
        SwaAttachment c=null;
        try{
          c=new SwaAttachment();
          c.BeginContent(contentType.E());
        }catch(IOException e2){
          this.FailWith(1224,e2);
        }
        if(!this.ReadNextPartHeader()||!this.ParsePartHeaders(c)){
          return null;
        }
        try{
          CopyPartStream(c,mimeReader,boundary);
        }catch(IOException e3){
          this.FailWith(1224,e3);
        }
        // While bodyPart is unset, the part matching the start Content-ID is kept out of parts,
        // since ProcessIncoming holds it in bodyPart.
        if(!(bodyPart==null&&c.IsSameContentId(bodyPartContentId.E()))){
          parts.Add(c);
        }
        if(c.IsSameContentId(X)){
          return c;
        }
      }
    }
    public string GetOutputMessage(){
      string bq=signedContent.GetText();
      return bq;
    }
    /// <summary>
    /// Stores header payload text in charEncoding and adds the root element's identifier to
    /// signedIds, trying the attribute "Id", then "ID", then "id".
    /// </summary>
    public void StoreSignedContent(string X){
      signedContent.WithEncoding(this.charEncoding);
      signedContent.AssignText(X);
      bool b;
      b=StringHelper.yC(X);
      if(!b){
        MarkupParser r=new MarkupParser(null,new object());
        r.SetBuildDom(true);
        r.AppendText(X);
        string bM=MessageUtils.K(r.FindNode("/"),"Id");
        b=!StringHelper.yC(bM);
        if(!b){
          bM=MessageUtils.K(r.FindNode("/"),"ID");
        }
        b=!StringHelper.yC(bM);
        if(!b){
          bM=MessageUtils.K(r.FindNode("/"),"id");
        }
        this.AddSignedId(bM);
      }
    }
    public byte[] GetOutputBytes(){
      byte[] bp=bodyContent.ToArray();
      return bp;
    }
    public void StoreBodyContent(string X){
      bodyContent.WithEncoding(this.charEncoding);
      bodyContent.AssignText(X);
    }
    public void CopySecurityNodes(TextBuilder X){
      X.GK(securityNodePaths);
    }
    /// <summary>
    /// The text given here is what contentType later supplies to BeginContent for each new
    /// attachment.
    /// </summary>
    public void SetInputText(string X){
      contentType.C(X);
    }
    public void AddSignedId(string X){
      signedIds.C(X);
    }
    public string GetSoapPrefix(){
      string vx=this.soapEnvPrefix;
      return vx;
    }
    public void SetSoapPrefix(string X){
      this.soapEnvPrefix=X;
    }
    public int GetSoapVersion(){
      int vw=this.soapVersion;
      return vw;
    }
    public void SetSoapVersion(int X){
      this.soapVersion=X;
    }
    /// <summary>
    /// URIs are stored as given; any other name goes through DigestResolver.U and its output is
    /// stored.
    /// </summary>
    public void SetCanonicalizationMethod(string X){
      bool b;
      b=!X.StartsWith("http://",StringComparison.Ordinal);
      if(!b){
        this.canonicalizationMethod=X;
      }else{
        TextBuilder o12=new TextBuilder();
        DigestResolver Xv1=new DigestResolver(null,new object());
        Xv1.U(X,o12);
        this.canonicalizationMethod=o12.E();
      }
    }
    public string GetSignatureAlgorithm(){
      string b=this.signatureAlg;
      return b;
    }
    /// <summary>
    /// URIs are stored as given. Other names are lower-cased and mapped to RSA names, e.g.
    /// "SHA-256" becomes "sha-256" and then "RSA-SHA256", before DigestResolver.W resolves them. An
    /// empty resolver result throws 601 directly, without logging.
    /// </summary>
    public void SetSignatureAlgorithm(string X){
      bool b;
      b=!X.StartsWith("http://",StringComparison.Ordinal);
      if(!b){
        this.signatureAlg=X;
      }else{
        X=X.ToLower(CultureInfo.InvariantCulture);
        b=!X.Equals("");
        if(!b){
          X="";
        }else{
          b=!X.Equals("sha1")&&!X.Equals("sha-1")&&!X.Equals("1.3.14.3.2.26");
          if(!b){
            X="RSA-SHA1";
          }else{
            b=!X.Equals("md5")&&!X.Equals("1.2.840.113549.2.5");
            if(!b){
              X="RSA-MD5";
            }else{
              b=!X.Equals("sha-256")&&!X.Equals("sha256")&&!X.Equals("2.16.840.1.101.3.4.2.1");
              if(!b){
                X="RSA-SHA256";
              }else{
                b=!X.Equals("sha-384")&&!X.Equals("sha384")&&!X.Equals("2.16.840.1.101.3.4.2.2");
                if(!b){
                  X="RSA-SHA384";
                }else{
                  b=!X.Equals("sha-512")&&!X.Equals("sha512")&&!X.Equals("2.16.840.1.101.3.4.2.3");
                  if(!b){
                    X="RSA-SHA512";
                  }else{
                    b=!X.Equals("sha-224")&&!X.Equals("sha224")&&!X.Equals("2.16.840.1.101.3.4.2.4");
                    if(!b){
                      X="RSA-SHA224";
                    }
                  }
                }
              }
            }
          }
        }
        TextBuilder o12=new TextBuilder();
        DigestResolver Xv1=new DigestResolver(null,new object());
        Xv1.W(X,o12);
        b=o12.x()==0;
        if(b){
          throw new ArchiveException(601,"Unsupported signature algorithm.");
        }
        this.signatureAlg=o12.E();
      }
    }
    /// <summary>
    /// Digests the element whose Id, or lowercase id, equals rid. An ElementMatchCounter pass over
    /// the whole text rejects a duplicated id with 1226, so the digest refers to exactly one
    /// element. The element is transformed with transform and the prefix list, encoded in
    /// charEncoding, and hashed with the name after the '#'. A CryptographicException becomes 1237.
    /// </summary>
    private string ComputeReferenceDigest(string refCtx,string rid,string transform,
      string pref,string digestAlgorithm,string envelopeNamespace,string envelopePrefix)
    {
      LogDebug("RefDigest, rid="+rid);
      LogDebug("RefDigest, transform="+transform);
      LogDebug("RefDigest, pref="+pref);
      bool b;
      if(!StringHelper.yC(rid)){
        ElementMatchCounter counter=new ElementMatchCounter(null,F());
        counter.SetBuildDom(true);
        counter.SetExpectedValue(rid);
        counter.WriteRawText(refCtx);
        b=counter.GetDisableEntityEvent();
        if(b){
          this.Fail(1226,"Duplicated id found: "+rid);
        }
      }
      // The "@Id=" form is tried first; the "@id=" form is used only when the first result fails
      // the yC test.
      string transformedref=MessageUtils.I(refCtx,"@Id="+rid,transform,pref);
      b=!StringHelper.yC(transformedref);
      if(!b){
        transformedref=MessageUtils.I(refCtx,"@id="+rid,transform,pref);
      }
      LogDebug("RefDigest, transformedref="+transformedref);
      string hash=null;
      try{
        hash=MessageUtils.n(StringHelper.sk(transformedref,this.charEncoding),
          StringHelper.ss(digestAlgorithm,digestAlgorithm.IndexOf('#')+1));
      }catch(CryptographicException e){
        this.FailWith(1237,e);
      }
      LogDebug("RefDigest, hash="+hash);
      string ret=hash;
      return ret;
    }
    /// <summary>
    /// Produces the SignedInfo under path2Sig in transformed form. With a signing method and
    /// certificate that text is turned into a signature value, and a failure there becomes error
    /// 1233.
    /// </summary>
    private string TransformSignedInfo(string transform,string pref,string path2Sig,string signMethod,
      CertStoreSettings signCert)
    {
      LogDebug("TransformSignature, transform="+transform);
      LogDebug("TransformSignature, pref="+pref);
      string retSig=null;
      LogDebug("TransformSignature, path2Signature="+path2Sig);
      LogDebug("TransformSignature, signMethod="+signMethod);
      retSig=MessageUtils.I(soapBuffer.GetText(),path2Sig+"/SignedInfo",transform,pref);
      LogDebug("TransformSignature, tranformedSig="+retSig);
      string r1;
      if(StringHelper.yC(signMethod)){
        r1=retSig;
      }else{
        try{
          r1=MessageUtils.K(retSig,signCert,signMethod);
        }catch(Exception e){
          this.FailWith(1233,e);
          r1="";
        }
      }
      return r1;
    }
    /// <summary>
    /// Concatenates the nonce bytes, then Created, then the password, the order the WS-Security
    /// UsernameToken password digest uses, and passes the result with "SHA1".
    /// </summary>
    private static void ComputePasswordDigest(byte[] nonce,string created,string password,TextBuilder digest){
      TextBuilder d=new TextBuilder();
      d.p(nonce);
      d.p(StringHelper.wC(created));
      d.p(StringHelper.wC(password));
      digest.C(MessageUtils.n(d.l(),"SHA1"));
    }
    /// <summary>
    /// Gives 16, 32 or 24 depending on which fixed comparison matches, or 0 for none;
    /// DeriveAgreementKey turns the value into a bit count.
    /// </summary>
    private static int GetKeyWrapLength(string X){
      int X1;
      bool X2=!StringHelper.sj(X,"");
      if(!X2){
        X1=16;
      }else{
        X2=!StringHelper.sj(X,"");
        if(!X2){
          X1=32;
        }else{
          X2=!StringHelper.sj(X,"");
          if(!X2){
            X1=24;
          }else{
            X1=0;
          }
        }
      }
      return X1;
    }
    /// <summary>
    /// A key-wrap algorithm sets the length; otherwise MessageUtils.B is asked about the data
    /// algorithm.
    /// </summary>
    private static int GetKeyLength(string X,string X0){
      int b;
      bool bq=!IsKeyWrapAlgorithm(X);
      if(!bq){
        b=GetKeyWrapLength(X);
      }else{
        b=MessageUtils.B(X0);
      }
      return b;
    }
    /// <summary>
    /// Sets up a ConcatKDF-style derivation from the agreed key pair. Only the derivation method
    /// passing the sj test is supported (else 1249), and a digest method is resolved through
    /// DigestResolver. AlgorithmID, PartyU and PartyV all receive the same bytes from oX.
    /// SuppPrivInfo is null, and Decrypt produces the bytes returned.
    /// </summary>
    private byte[] DeriveAgreementKey(KeyMaterialBuilder privateKey,KeyMaterialBuilder peerKey,string keyWrapAlgorithm,
      string dataAlgorithm,string derivationMethod,string kdfDigestMethod){
      CryptoOperationSettings kdf=new CryptoOperationSettings(null,new object());
      bool px;
      if(StringHelper.sj(derivationMethod,"")){
        kdf.SetOperationMode(13);
        px=!StringHelper.yC(kdfDigestMethod);
        if(px){
          DigestResolver o12;
          o12=new DigestResolver();
          TextBuilder o22;
          o22=new TextBuilder();
          o12.p(kdfDigestMethod,o22);
          kdf.SetConcatHashAlgorithm(o22.ToString());
        }
      }else{
        this.Fail(1249,"Not supported KeyDerivationMethod: "+derivationMethod);
      }
      TextBuilder oX=new TextBuilder();
      oX.pM(1);
      oX.p(0,'\0');
      kdf.SetConcatAlgorithmIdBytes(oX.l());
      kdf.SetConcatPartyUBytes(oX.l());
      kdf.SetConcatPartyVBytes(oX.l());
      int kl=GetKeyLength(keyWrapAlgorithm,dataAlgorithm);
      byte[] pq=new byte[4];
      // Key length in bits as a 4-byte big-endian value: a 32-byte key gives 256, written 00 00 01
      // 00.
      int pr=kl*8;
      pq[0]=(byte)((pr>>24)&255);
      pq[1]=(byte)((pr>>16)&255);
      pq[2]=(byte)((pr>>8)&255);
      pq[3]=(byte)(pr&255);
      kdf.SetConcatSuppPubBytes(pq);
      kdf.SetConcatSuppPrivBytes(null);
      kdf.SetSenderKeySlot(privateKey);
      kdf.SetRecipientKeySlot(peerKey);
      kdf.Decrypt();
      byte[] a=kdf.GetOutputBytes();
      return a;
    }
    /// <summary>
    /// Compares X with three fixed strings; DecryptKey, DecryptAgreedKey, ReadEncryptedKey and
    /// GetKeyLength branch on the result.
    /// </summary>
    private static bool IsKeyWrapAlgorithm(string X){
      bool b=
        StringHelper.sj(X,"")||
        StringHelper.sj(X,"")||
        StringHelper.sj(X,"");
      return b;
    }
    /// <summary>
    /// Needs a log store; then the filter, compared case-insensitively, must contain "all" or the
    /// part name. For example the filter "IncomingMessage" also enables "Incoming", because
    /// "incoming" occurs inside it.
    /// </summary>
    public bool IsLogEnabled(string partName){
      if(this.logStore==null){
        return false;
      }
      string partNameLower=partName.ToLower(CultureInfo.InvariantCulture);
      string lwrStorageType=this.logFilter.ToLower(CultureInfo.InvariantCulture);
      string lwrStorageTypeAll="all".ToLower(CultureInfo.InvariantCulture);
      bool b=lwrStorageType.IndexOf(lwrStorageTypeAll,StringComparison.Ordinal)!=-1||
        lwrStorageType.IndexOf(partNameLower,StringComparison.Ordinal)!=-1;
      return b;
    }
    public void SetLogLevel(int X){
      this.detailLogLevel=X;
    }
    public bool HasSignatureValue(){
      bool b=this.hasSignedContent;
      return b;
    }
    public bool HasDecryptedContent(){
      bool b=this.hasDecryptedContent;
      return b;
    }
    public SwaAttachment GetBodyPart(){
      SwaAttachment b=this.bodyPart;
      return b;
    }
    public void SetKeyIdentifier(string X){
      this.keyIdentifier=X;
    }
    public void SetSignerId(string X){
      this.signerId=X;
    }
    public void SetSecurityActorFilter(string X){
      this.securityActorFilter=X;
    }
    public void SetTokenFormatCode(int X){
      this.tokenFormatCode=X;
    }
    public bool GetUsePasswordNonce(){
      bool b=this.usePasswordNonce;
      return b;
    }
    public void SetUsePasswordNonce(bool X){
      this.usePasswordNonce=X;
    }
    /// <summary>
    /// At level 2 or more, writes to ".log" when "log" is enabled and always notifies the callback.
    /// </summary>
    private void LogDebug(string X){
      bool b=this.detailLogLevel>=2;
      if(!b){
        return;
      }
      b=!this.IsLogEnabled("log");
      if(!b){
        logStore.WriteString(".log","[DEBUG]"+X+"\r\n");
      }
      NotifyLog("DEBUG",X);
    }
    /// <summary>
    /// At level 1 or more; same routing as LogDebug.
    /// </summary>
    private void LogInfo(string X){
      bool b=this.detailLogLevel>=1;
      if(!b){
        return;
      }
      b=!this.IsLogEnabled("log");
      if(!b){
        logStore.WriteString(".log","[INFO]"+X+"\r\n");
      }
      NotifyLog("INFO",X);
    }
    /// <summary>
    /// At level 0 or more; Fail calls it before every throw.
    /// </summary>
    private void LogError(string X){
      bool b=this.detailLogLevel>=0;
      if(!b){
        return;
      }
      b=!this.IsLogEnabled("log");
      if(!b){
        logStore.WriteString(".log","[ERROR]"+X+"\r\n");
      }
      NotifyLog("ERROR",X);
    }
    /// <summary>
    /// Reads the stream in 3072-byte blocks until a read returns nothing or no length remains, then
    /// logs the text as one error.
    /// </summary>
    private void LogErrorStream(StreamWrapper X){
      bool b=this.detailLogLevel>=0;
      if(!b){
        return;
      }
      string S;
      S="";
      if(X!=null){
        byte[] eq;
        eq=new byte[3072];
        int len;
        do{
          len=X.ReadBuffer(eq);
          if(len<=0){
            break;
          }
          S+=StringHelper.rr(eq);
        }while(X.RemainingLength()>0);
      }
      b=!this.IsLogEnabled("log");
      if(!b){
        logStore.WriteString(".log","[ERROR]\r\n"+S+"\r\n");
      }
      NotifyLog("ERROR",S);
    }
    /// <summary>
    /// Every error path logs and then throws ArchiveException with the code; callers rely on it
    /// never returning.
    /// </summary>
    private void Fail(int code,string X){
      LogError(X);
      throw new ArchiveException(code,X);
    }
    /// <summary>
    /// Only the exception's message reaches the new ArchiveException.
    /// </summary>
    private void FailWith(int code,Exception X){
      this.Fail(code,X.Message);
    }
    /// <summary>
    /// Logs a line such as "Error[1225]: text" at info level, then passes the code and text to h.
    /// </summary>
    public void LogErrorCode(int code,string X){
      TextBuilder o1=new TextBuilder();
      o1.C("Error[");
      o1.H(code);
      o1.q("]: ");
      o1.q(X);
      this.LogInfo(o1.E());
      this.h(code,X);
    }
    /// <summary>
    /// Looks for KeyIdentifier in the WSS 1.1 namespace, then 1.0. Its EncodingType must be
    /// Base64Binary, else error 1244. The text goes through StringHelper.A and Base64Encoder.U; ""
    /// results when there is no KeyInfo or no KeyIdentifier.
    /// </summary>
    private string GetKeyIdentifier(ElementDefinition X){
      string b="";
      if(X!=null){
        ElementDefinition er=MessageUtils.F(X,"KeyIdentifier",Wsse11Ns);
        if(er==null){
          er=MessageUtils.F(X,"KeyIdentifier",WsseNs);
        }
        if(er!=null){
          string er2=er.bDZ();
          string er3=MessageUtils.K(er,"EncodingType");
          if(!er3.Equals(Base64BinaryType)){
            this.Fail(1244,"KeyIdentifier encoding type not supported:"+er3);
          }
          TextBuilder v2=new TextBuilder();
          byte[] v1=StringHelper.A(er2);
          Base64Encoder.U(v1,v1.Length,v2);
          b=v2.E();
        }
      }
      return b;
    }
    /// <summary>
    /// Resolves a wsse Reference inside KeyInfo to the certificate held in a BinarySecurityToken,
    /// or returns null when there is no Reference. The URI must start with '#'. The Reference and
    /// token ValueTypes must each be X509v3, PKIPath or pass the yC test, must agree when both are
    /// set, and must not both pass it; every violation is error 1238.
    /// </summary>
    private CertStoreSettings ResolveTokenCertificate(ElementDefinition X){
      ElementDefinition er=MessageUtils.F(X,"Reference",WsseNs);
      if(er==null){
        return null;
      }else{
        string rUri=MessageUtils.K(er,"URI");
        string rValType=MessageUtils.K(er,"ValueType");
        if(!rUri.StartsWith("#",StringComparison.Ordinal)){
          this.Fail(1238,"The key reference URI is not supported: "+rUri);
        }
        if(!StringHelper.yC(rValType)&&
          !X509v3Type.Equals(rValType)&&
          !X509PkiPathType.Equals(rValType))
        {
          this.Fail(1238,"The key reference type is not supported: "+rValType);
        }
        string sk=null;
        string valType="";
        string btid=StringHelper.ss(rUri,1);
        for(int di=0;di<this.binarySecTokenIds.Count;di++){
          if(this.binarySecTokenIds[di].Equals(btid)){
            sk=(string)binarySecTokenValues[di];
            valType=(string)binarySecTokenValueTypes[di];
            break;
          }
        }
        if(StringHelper.yC(sk)){
          this.Fail(1238,"Cannot find the binary token for id: "+btid);
        }
        if(!StringHelper.yC(valType)&&
          !X509v3Type.Equals(valType)&&
          !X509PkiPathType.Equals(valType))
        {
          this.Fail(1238,"The key reference type is not supported: "+valType);
        }
        if(!StringHelper.yC(rValType)&&!rValType.Equals(valType)){
          this.Fail(1238,"The binary token value type is not correct, expected:"+
            rValType+", but was: "+valType);
        }
        if(StringHelper.yC(rValType)&&StringHelper.yC(valType)){
          this.Fail(1238,"The key reference type is not specified.");
        }
        byte[] v1=StringHelper.A(sk);
        // The form is chosen by the Reference's ValueType: PKIPath builds a chain setting,
        // anything else a single certificate from the bytes.
        if(X509PkiPathType.Equals(rValType)){
          CertStoreSettings v00=new CertStoreSettings(7,CertificateChainValidator2.To(v1),"","*");
          return v00;
        }
        CertStoreSettings v01=new CertStoreSettings(v1);
        return v01;
      }
    }
    /// <summary>
    /// Logs the EncryptedKey's KeyInfo and reports issuer, serial number, key identifier and
    /// algorithm to the callback, preferring a resolved token certificate's values over the X509
    /// elements. The token reference is resolved, and can fail, even without a callback.
    /// </summary>
    private void ReportRecipientKey(int keyIndex,string algorithm){
      ElementDefinition encNode=parser.FindNode(encKeyTargets[keyIndex].ToString());
      ElementDefinition keyInfo=MessageUtils.F(encNode,"KeyInfo",DsNs);
      LogDebug("Recipient Key info:");
      LogDebug(parser.GetRange(keyInfo.bDa(),keyInfo.bDy()));
      CertStoreSettings cert=this.ResolveTokenCertificate(keyInfo);
      if(callbackRunner!=null){
        string issRName=MessageUtils.T(keyInfo,"X509IssuerName",DsNs);
        string sNum=MessageUtils.T(keyInfo,"X509SerialNumber",DsNs);
        if(cert!=null){
          issRName=cert.XW();
          sNum=cert.Xn();
        }
        callbackRunner.Vu(issRName,sNum,GetKeyIdentifier(keyInfo),algorithm);
      }
    }
    /// <summary>
    /// Reports the signer the same way, adding the certificate's key bytes. It adopts the resolved
    /// certificate as the signing certificate only when a callback owner exists and none was set;
    /// otherwise signatures are checked with the configured certificate.
    /// </summary>
    private void ReportSignerKey(ElementDefinition keyInfo){
      LogDebug("Signer Key info:");
      LogDebug(parser.GetRange(keyInfo.bDa(),keyInfo.bDy()));
      CertStoreSettings cert=this.ResolveTokenCertificate(keyInfo);
      if(callbackRunner!=null){
        string issRName=MessageUtils.T(keyInfo,"X509IssuerName",DsNs);
        string sNum=MessageUtils.T(keyInfo,"X509SerialNumber",DsNs);
        byte[] pkBytes=ByteConstants.DefaultKey;
        if(cert!=null){
          issRName=cert.XW();
          sNum=cert.Xn();
          pkBytes=cert.v();
        }
        callbackRunner.RZ(issRName,sNum,
          GetKeyIdentifier(keyInfo),pkBytes);
        if(this.GetSigningCertificate()==null){
          SetSigningCertificate(cert);
        }
      }
    }
    /// <summary>
    /// The arrays let the callback return a replacement password and the verdict; without a
    /// callback both stay unchanged.
    /// </summary>
    private void VerifyPassword(string vUsername,string[] vPasswords,string vPasswordType,
      bool[] passwordVerified)
    {
      if(callbackRunner!=null){
        callbackRunner.Vb(vUsername,vPasswords,vPasswordType,passwordVerified);
      }
    }
    /// <summary>
    /// Forwards each log level name and text to the callback when one exists.
    /// </summary>
    private void NotifyLog(string partName,string partVal){
      if(callbackRunner!=null){
        callbackRunner.Mb(partName,partVal);
      }
    }
  }
}
