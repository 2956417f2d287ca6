/*
 * Reads an incoming WS-Security SOAP message and checks it. The message can be a bare XML document
 * or a MIME multipart package split on a boundary. EH takes the Content-Type, Ei takes the stream,
 * and C reads the root SOAP part and runs ParseEnvelope, which finds the Security header, the
 * UsernameToken and the header and body payloads. hb then checks the UsernameToken, decrypts
 * EncryptedData elements with keys unwrapped from EncryptedKey entries, and checks each
 * Signature's SignedInfo and references against the decrypted text. An optional ThD owner receives
 * signer and recipient details, username checks and log lines, and p clears per-message state so
 * the instance can be reused.
 */
namespace dds230x;
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
/// <summary>
/// Setting names that Tq does not know go to base.Tq, and E passes errors on to the inherited B
/// after logging them. All other state lives in the fields below and builds up over one message, so
/// one instance works on one message at a time.
/// </summary>
internal sealed class Taj:hok{
    /// <summary>
    /// These namespace URIs are used for element lookups: DsigNs for Signature, KeyInfo and X509
    /// data, XmlEncNs for EncryptedData, EncryptedKey and CipherData, and XmlEnc11Ns for the MGF
    /// element. ExcC14nNs serves both as the InclusiveNamespaces namespace and as the transform
    /// that canonicalizes header and body payloads.
    /// </summary>
    private const string DsigNs="http://www.w3.org/2000/09/xmldsig#";
    private const string XmlEncNs="http://www.w3.org/2001/04/xmlenc#";
    private const string XmlEnc11Ns="http://www.w3.org/2009/xmlenc11#";
    private const string ExcC14nNs="http://www.w3.org/2001/10/xml-exc-c14n#";
    /// <summary>
    /// WsseNs and Wsse11Ns are both tried, in an order that differs per method: DecryptElement and
    /// VerifyUsernameToken try 1.0 first, GetKeyIdentifier tries 1.1 first, and
    /// GetReferencedCertificate reads only 1.0. WsuNs qualifies token and header Id attributes and
    /// the UsernameToken Created element.
    /// </summary>
    private const string WsseNs="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
    private const string Wsse11Ns="http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
    private const string WsuNs="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
    /// <summary>
    /// These are the only non-empty token value types a key reference may name. PKI path data
    /// becomes a certificate chain, and every other accepted case becomes a single certificate.
    /// </summary>
    private const string X509v3Type="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
    private const string X509PkiPathType="http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
    /// <summary>
    /// Checks SignatureValue in VerifySignature. ReportSigner fills it from the message's
    /// referenced BinarySecurityToken only while it is still null and an owner exists, and p does
    /// not clear it.
    /// </summary>
    private DjL signerCertificate;
    /// <summary>
    /// Supplies the private key for EncryptedKey decryption. While it is null, DecryptElement fails
    /// with 1238 unless logLevel is at least 2 and debug symmetric keys are set.
    /// </summary>
    private DjL recipientCertificate;
    private int state;
    /// <summary>
    /// The logging thresholds are: LogDebug needs at least 2, LogInfo at least 1 and LogError at
    /// least 0. The default 1 logs info and errors, and p puts it back to 1, so EF must be called
    /// again after a reset.
    /// </summary>
    private int logLevel=1;
    /// <summary>
    /// Holds bytes already consumed ahead of the next part's data. EH stores the Content-Type bytes
    /// here, C stores the first line, and ReadNextBoundary stores the rest of a delimiter line.
    /// InitPart hands these bytes to each new part, and in C a non-empty value skips the first-line
    /// read.
    /// </summary>
    private byte[] pendingBytes=hok.esu;
    /// <summary>
    /// The current root SOAP text. DecryptAll and DecryptRequired rewrite it with each decrypted
    /// element's plaintext and then re-run ParseEnvelope, so every path and header field is rebuilt
    /// from this text.
    /// </summary>
    private aLZ rootSoap=new aLZ();
    private string encoding="UTF-8";
    /// <summary>
    /// The multipart part whose Content-ID matches startId. Ex checks it before the parts list, and
    /// p releases it through Z.
    /// </summary>
    private TaD bodyPart=null;
    /// <summary>
    /// Holds non-root parts in the order they were read from the stream; Ex appends to it while
    /// looking for a Content-ID.
    /// </summary>
    private DQs parts=new DQs();
    private DQc input=null;
    private DrD reader=null;
    private DQc rawInput=null;
    private Dck contentType=new Dck();
    private Dck startId=new Dck();
    private Dck boundary=new Dck();
    private aLZ soapHeader=new aLZ();
    private Dck headerIds=new Dck();
    private bool headerChecked=false;
    private bool signHeader=true;
    private bool transformHeader=false;
    private aLZ soapBody=new aLZ();
    private string bodyChildId="";
    private bool encryptBody=true;
    private bool transformBody=false;
    /// <summary>
    /// The path to the chosen Security header. While it is empty, hb checks only the UsernameToken
    /// and skips all decryption and signature work.
    /// </summary>
    private Dck securityPath=new Dck();
    private Dck usernameTokenPath=new Dck();
    /// <summary>
    /// keyIds, keyPaths and keys are parallel lists filled by hb, one entry per EncryptedKey under
    /// the Security header in document order. A keys entry stays null until DecryptElement first
    /// needs that key.
    /// </summary>
    private DQs keyIds=new DQs();
    private DQs keyPaths=new DQs();
    private DQs keys=new DQs();
    /// <summary>
    /// This list and debugKeys are parallel lists filled from the DebugSymmetricKey setting, one id
    /// and one key text per "id|key" value.
    /// </summary>
    private DQs debugKeyIds=new DQs();
    private DQs debugKeys=new DQs();
    /// <summary>
    /// tokenIds, tokenValueTypes and tokenValues are parallel lists of the Security header's
    /// BinarySecurityTokens. hb fills them before any decryption, so GetReferencedCertificate can
    /// resolve "#id" references while keys and signatures are handled.
    /// </summary>
    private DQs tokenIds=new DQs();
    private DQs tokenValueTypes=new DQs();
    private DQs tokenValues=new DQs();
    private DbU xml=null;
    private DbE writer=null;
    /// <summary>
    /// When set before parsing, this selects the Security header by its actor or role attribute.
    /// Otherwise ParseEnvelope may store the first such attribute it meets. p leaves it unchanged,
    /// so a stored value also steers later ParseEnvelope passes.
    /// </summary>
    private Dck actor=new Dck();
    /// <summary>
    /// ParseEnvelope sets this to 1 when the envelope prefix maps to the SOAP 1.1 namespace and to
    /// 2 for any other namespace. The value picks "actor" or "role" as the attribute used in
    /// Security paths.
    /// </summary>
    private int soapVersion=2;
    private string soapPrefix="soapenv";
    private string securityPrefix="wsse";
    private string utilityPrefix="wsu";
    private string encryptionAlgorithm="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
    private string keyEncryptionAlgorithm="http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
    private string keyAgreementAlgorithm="";
    private string keyDerivationMethod="http://www.w3.org/2009/xmlenc11#ConcatKDF";
    private string partyUInfo="";
    private string partyVInfo="";
    private string keyAlgorithmId="";
    private string keyDerivationDigest="http://www.w3.org/2001/04/xmlenc#sha256";
    private string oaepDigest="SHA256";
    private string mgfDigest="SHA1";
    private string keyName="";
    private string digestAlgorithm="http://www.w3.org/2001/04/xmlenc#sha256";
    private string signatureAlgorithm="http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
    private Dck mimeHeaders=new Dck();
    private bool messageDecrypted=false;
    private bool signatureFound=false;
    private string customValue="";
    private string customValue2="";
    private string securityActor="";
    private bool processed=false;
    private int customNumber=0;
    private bool usePasswordNonce=true;
    private Dck scratch=new Dck();
    private string note="";
    private int signingTokenFormat=0;
    private int encryptionTokenFormat=0;
    private bool buildInclusiveNamespaces=true;
    private bool normalizeIssuerSubject=false;
    /// <summary>
    /// Holds the raw XML of Security header children other than Signature, BinarySecurityToken,
    /// EncryptedKey and EncryptedData. hb refills it on each run, and x() and C(int) read it.
    /// </summary>
    private DQs otherElements=new DQs();
    private int maxDepth=4;
    /// <summary>
    /// CA certificate texts from x(DQs) or the SignerCACert setting. VerifySignerChain turns each
    /// entry into a DjL trust anchor.
    /// </summary>
    private DQs signerCaCerts=new DQs();
    private bool requireTrustedSigner=false;
    private int counter=0;
    private bool signTtl=false;
    private string requiredElement="";
    private bool excludeBodyId=false;
    private bool enableSendingSoap=false;
    private bool skipHeadingEmptyLines=false;
    private bool reserved=false;
    /// <summary>
    /// VerifySignature passes this flag negated when it digests a cid: attachment.
    /// </summary>
    private bool attachmentCanonicalization=true;
    private bool reserved2=true;
    private DQs pendingItems=new DQs();
    /// <summary>
    /// Receives dump files. While it is null, EJ returns false and no dump or ".log" output is
    /// written.
    /// </summary>
    private TDQ dumper=null;
    /// <summary>
    /// Case-insensitive list of dump names matched as substrings by EJ. Any text containing "all"
    /// selects everything.
    /// </summary>
    private string dumpParts="all";
    /// <summary>
    /// Set only when the constructor's parent is a ThD. While it is null, signer, recipient and
    /// username callbacks and WriteLog do nothing.
    /// </summary>
    private ThD owner=null;
    /// <summary>
    /// The parent becomes the callback owner only when it is a ThD. The parent and settings also go
    /// to the DbU parser and the DbE writer used here.
    /// </summary>
    public Taj(object parent,object settings):base(settings){
        if(parent is ThD){
            owner=(ThD)parent;
        }
        xml=new DbU(parent,settings);
        writer=new DbE(parent,settings);
        writer.E("");
        writer.t("");
    }
    public void i(bool value){
        attachmentCanonicalization=value;
    }
    public void E(string value){
        requiredElement=value;
    }
    public void H(bool value){
        requireTrustedSigner=value;
    }
    /// <summary>
    /// Replaces the whole CA list; the SignerCACert setting with a leading "+" appends one entry
    /// instead.
    /// </summary>
    public void x(DQs certificates){
        signerCaCerts.Clear();
        signerCaCerts.AddRange(certificates);
    }
    public int x(){
        return otherElements.Count;
    }
    /// <summary>
    /// Returns "" for an index outside otherElements, including on a negative index or an empty
    /// list.
    /// </summary>
    public string C(int index){
        if(index<0||index>=otherElements.Count){
            return "";
        }
        return (string)otherElements[index];
    }
    public bool g(){
        return normalizeIssuerSubject;
    }
    public void n(bool value){
        normalizeIssuerSubject=value;
    }
    public int b(){
        return signingTokenFormat;
    }
    public void s(int value){
        signingTokenFormat=value;
    }
    public int W(){
        return encryptionTokenFormat;
    }
    public void l(int value){
        encryptionTokenFormat=value;
    }
    public DjL n(){
        return recipientCertificate;
    }
    public void Q(DjL certificate){
        recipientCertificate=certificate;
    }
    public DjL i(){
        return signerCertificate;
    }
    public void t(DjL certificate){
        signerCertificate=certificate;
    }
    public void u(string algorithm){
        if(algorithm.StartsWith("http://",StringComparison.Ordinal)){
            encryptionAlgorithm=algorithm;
            return;
        }
        string name=algorithm.ToUpper(CultureInfo.InvariantCulture);
        name=aLo.r(name);
        if(name.Equals("AESCBC128")||name.Equals("AES")||name.Equals("2.16.840.1.101.3.4.1.2")){
            name="http://www.w3.org/2001/04/xmlenc#aes128-cbc";
        }else if(name.Equals("AESCBC192")||name.Equals("2.16.840.1.101.3.4.1.22")){
            name="http://www.w3.org/2001/04/xmlenc#aes192-cbc";
        }else if(name.Equals("AESCBC256")||name.Equals("2.16.840.1.101.3.4.1.42")){
            name="http://www.w3.org/2001/04/xmlenc#aes256-cbc";
        }else if(name.Equals("3DES")){
            name="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        }else if(name.Equals("DES")){
            name="http://www.w3.org/2001/04/xmlenc#des-cbc";
        }else if(name.Equals("AESGCM128")||name.Equals("AES128GCM")||name.Equals("2.16.840.1.101.3.4.1.6")){
            name="http://www.w3.org/2009/xmlenc11#aes128-gcm";
        }else if(name.Equals("AESGCM192")||name.Equals("AES192GCM")||name.Equals("2.16.840.1.101.3.4.1.26")){
            name="http://www.w3.org/2009/xmlenc11#aes192-gcm";
        }else if(name.Equals("AESGCM256")||name.Equals("AES256GCM")||name.Equals("2.16.840.1.101.3.4.1.46")){
            name="http://www.w3.org/2009/xmlenc11#aes256-gcm";
        }else{
            name="http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        }
        encryptionAlgorithm=name;
    }
    public string A(){
        return keyAgreementAlgorithm;
    }
    /// <summary>
    /// Fail always throws, so the assignment below runs only for a value that passes aLo.xp or
    /// matches one of hok.esx, hok.esy or hok.esz under aLo.CQ.
    /// </summary>
    public void F(string algorithm){
        bool valid=aLo.xp(algorithm)||aLo.CQ(algorithm,hok.esx)||aLo.CQ(algorithm,hok.esy)||aLo.CQ(algorithm,hok.esz);
        if(!valid){
            Fail(1248,"Invalid KeyAgreementAlgorithm: "+algorithm);
        }
        keyAgreementAlgorithm=algorithm;
    }
    /// <summary>
    /// The same pattern stores keyDerivationMethod only after it passes the check against hok.e or
    /// hok.et.
    /// </summary>
    public void W(string method){
        bool valid=aLo.xp(method)||aLo.CQ(method,hok.e)||aLo.CQ(method,hok.et);
        if(!valid){
            Fail(1235,"Invalid KeyDerivationMethod: "+method);
        }
        keyDerivationMethod=method;
    }
    /// <summary>
    /// Checks the value against four hok constants and stores keyDerivationDigest, which
    /// DeriveAgreementKey does not read; that method takes its digest from the EncryptedKey data.
    /// </summary>
    public void g(string method){
        bool valid=aLo.xp(method)||aLo.CQ(method,hok.ees)||aLo.CQ(method,hok.eev)||aLo.CQ(method,hok.eew)||aLo.CQ(method,hok.eey);
        if(!valid){
            Fail(1235,"Invalid KeyDerivationMethod: "+method);
        }
        keyDerivationDigest=method;
    }
    public void Ei(DQc stream){
        input=stream;
    }
    /// <summary>
    /// Dispatches a setting by name. In each branch, when setting.r() holds the current value is
    /// returned as text, and otherwise the field is assigned and "" is returned. RootSoapContent
    /// and rootSoapEncoding have no assignment, so writing them changes nothing, and any unknown
    /// name goes to base.Tq.
    /// </summary>
    protected internal override string Tq(aLE setting){
        if(setting.j("SOAPPrefix")){
            if(setting.r()){
                return hi()??"";
            }
            ED(setting.Q());
        }else if(setting.j("SignerCACert")){
            if(setting.r()){
                return "";
            }
            string value=setting.s();
            // A leading "+" appends the rest of the value, and any other value replaces the list.
            // For example, "+A" then "+B" gives [A, B], and a later "C" leaves just [C]. Reading
            // this setting always returns "".
            if(value.StartsWith("+",StringComparison.Ordinal)){
                signerCaCerts.Add(aLo.CI(value,1));
            }else{
                signerCaCerts.Clear();
                signerCaCerts.Add(value);
            }
        }else if(setting.j("DebugSymmetricKey")){
            if(setting.r()){
                return "";
            }
            string value=setting.s();
            // The value is split at the first '|'. For "k1|AB" the separator index is 2, so "k1"
            // is stored as the id and "AB" as the key, in the same order DecryptElement logs them
            // when it writes a DebugSymmetricKey line.
            int separator=value.IndexOf("|",StringComparison.Ordinal);
            string debugKeyId=aLo.UC(value,0,separator);
            string debugKey=aLo.CI(value,separator+1);
            debugKeyIds.Add(debugKeyId);
            debugKeys.Add(debugKey);
        }else if(setting.j("TransformSoapHeaderPayload")){
            if(setting.r()){
                return transformHeader.ToString();
            }
            transformHeader=setting.p();
        }else if(setting.j("TransformSoapBodyPayload")){
            if(setting.r()){
                return transformBody.ToString();
            }
            transformBody=setting.p();
        }else if(setting.j("SignSoapHeaderPayload")){
            if(setting.r()){
                return signHeader.ToString();
            }
            signHeader=setting.p();
        }else if(setting.j("EncryptSoapBodyPayload")){
            if(setting.r()){
                return encryptBody.ToString();
            }
            encryptBody=setting.p();
        }else if(setting.j("NormalizeIssuerSubject")){
            if(setting.r()){
                return g().ToString();
            }
            n(setting.p());
        }else if(setting.j("RootSoapContent")){
            if(setting.r()){
                return j()??"";
            }
        }else if(setting.j("rootSoapEncoding")){
            if(setting.r()){
                return encoding??"";
            }
        }else if(setting.j("requiredElement")){
            if(setting.r()){
                return requiredElement??"";
            }
            requiredElement=setting.Q();
        }else if(setting.j("SigningSecurityTokenFormat")){
            if(setting.r()){
                return b().ToString();
            }
            s(setting.g());
        }else if(setting.j("EncryptionSecurityTokenFormat")){
            if(setting.r()){
                return W().ToString();
            }
            l(setting.g());
        }else if(setting.j("SoapVer")){
            if(setting.r()){
                return hA().ToString();
            }
            El(setting.g());
        }else if(setting.j("UsePasswordNonce")){
            if(setting.r()){
                return hd().ToString();
            }
            Yi(setting.p());
        }else if(setting.j("SigningSoapBodyPayloadChildId")){
            if(setting.r()){
                return bodyChildId??"";
            }
            bodyChildId=setting.Q();
        }else if(setting.j("signTTL")){
            if(setting.r()){
                return signTtl.ToString();
            }
            signTtl=setting.p();
        }else if(setting.j("buildInclusiveNamespaces")){
            if(setting.r()){
                return buildInclusiveNamespaces.ToString();
            }
            buildInclusiveNamespaces=setting.p();
        }else if(setting.j("ExcludeBodyIdForUnsignedMsg")){
            if(setting.r()){
                return excludeBodyId.ToString();
            }
            excludeBodyId=setting.p();
        }else if(setting.j("EnableSendingSoap")){
            if(setting.r()){
                return enableSendingSoap.ToString();
            }
            enableSendingSoap=setting.p();
        }else if(setting.j("SkipHeadingEmptyLines")){
            if(setting.r()){
                return skipHeadingEmptyLines.ToString();
            }
            skipHeadingEmptyLines=setting.p();
        }else{
            return base.Tq(setting);
        }
        return "";
    }
    public void EE(string value){
        dumpParts=value;
    }
    /// <summary>
    /// Releases every part and clears per-message parse, key, token and flag state, and restores
    /// defaults such as logLevel 1, dumpParts "all" and prefix "soapenv". Certificates, actor,
    /// soapVersion, the CA list, requireTrustedSigner, requiredElement, mimeHeaders, the dumper and
    /// the algorithm settings are kept.
    /// </summary>
    public void p(){
        state=0;
        for(int index=0;index<parts.Count;index++){
            ((TaD)parts[index]).Z();
        }
        parts.Clear();
        if(bodyPart!=null){
            bodyPart.Z();
            bodyPart=null;
        }
        pendingBytes=hok.esu;
        rootSoap.m();
        encoding="UTF-8";
        input=null;
        reader=null;
        rawInput=null;
        contentType.r();
        startId.r();
        boundary.r();
        soapHeader.m();
        headerIds.r();
        headerChecked=false;
        signHeader=true;
        soapBody.m();
        encryptBody=true;
        securityPath.r();
        usernameTokenPath.r();
        keyIds.Clear();
        keyPaths.Clear();
        keys.Clear();
        tokenIds.Clear();
        tokenValueTypes.Clear();
        tokenValues.Clear();
        xml.KKh();
        logLevel=1;
        dumpParts="all";
        messageDecrypted=false;
        signatureFound=false;
        customValue="";
        securityActor="";
        note="";
        processed=false;
        usePasswordNonce=true;
        securityPrefix="wsse";
        utilityPrefix="wsu";
        scratch.r();
        signingTokenFormat=0;
        encryptionTokenFormat=0;
        ED("soapenv");
        buildInclusiveNamespaces=true;
        debugKeyIds.Clear();
        debugKeys.Clear();
        transformHeader=false;
        transformBody=false;
        excludeBodyId=false;
        counter=0;
        signTtl=false;
    }
    public string j(){
        return rootSoap.v();
    }
    public void EY(TDQ target){
        dumper=target;
    }
    /// <summary>
    /// Hands pendingBytes to the part through Tan.u. EH and Ex need this call before a part's
    /// headers can be read.
    /// </summary>
    private bool InitPart(TaD part){
        return Tan.u(part,pendingBytes,esz);
    }
    /// <summary>
    /// Parses the Content-Type: its bytes become pendingBytes, and a temporary part built with the
    /// MIME headers reads them back as header text. From that text, the start parameter sets
    /// startId, with a surrounding "&lt;" and "&gt;" pair trimmed, and the boundary parameter sets
    /// boundary. The temporary part is released in finally even when Fail throws.
    /// </summary>
    public void EH(string value){
        contentType.y(value);
        pendingBytes=contentType.A();
        TaD part=null;
        try{
            try{
                part=new TaD();
                part.l(mimeHeaders.b());
            }catch(IOException ex){
                Fail(1224,ex);
            }
            // InitPart must run before Dn so that the part has the Content-Type bytes to parse.
            InitPart(part);
            Dck headerText=new Dck();
            part.Dn(headerText);
            DQs parameters=DmW.u(headerText.b());
            for(int index=0;index<parameters.Count;index++){
                DmW parameter=(DmW)parameters[index];
                if(parameter.o("start")){
                    startId.y(DET.m(parameter.k()));
                    if(startId.l("<")&&startId.s(">")){
                        startId.g(1);
                        startId.Bj(startId.k()-1);
                    }
                }else if(parameter.o("boundary")){
                    boundary.y(parameter.k());
                }
            }
        }finally{
            if(part!=null){
                part.Z();
            }
        }
    }
    /// <summary>
    /// Reads the whole incoming message into rootSoap and parses it; Ei must have supplied the
    /// stream first. When "Incoming" dumping is selected, the stream is wrapped so raw bytes also
    /// go to a ".in" dump.
    /// </summary>
    public void C(){
        DQc stream=input;
        if(EJ("Incoming")){
            stream=new Tvi(stream,dumper,".in",contentType.b());
        }
        reader=new DrD(stream,hok.K);
        DrD current=reader;
        // Runs only when EH has not filled pendingBytes. The first line is read, leading lines
        // equal to hok.esw are dropped if skipHeadingEmptyLines is set, and hok.esw is appended
        // back.
        if(pendingBytes.Length==0){
            aLZ firstLine=new aLZ();
            firstLine.KBI(current.A());
            if(skipHeadingEmptyLines){
                while(firstLine.KBe(hok.esw)){
                    firstLine.x(0,2);
                }
            }
            firstLine.KBV(hok.esw);
            pendingBytes=firstLine.p();
        }
        rootSoap.KBX(encoding);
        // A first byte of 60, the ASCII code of '<', means the data already starts as markup. In
        // that case the pending bytes alone become the root SOAP and the stream is not read
        // further.
        if(pendingBytes[0]==60){
            rootSoap.KBI(pendingBytes);
        }else if(boundary.k()==0){
            current.i(false);
            current.E(hok.esu);
            byte[] buffer=new byte[1024];
            while(true){
                try{
                    int count=current.GT(buffer);
                    if(count<=0){
                        break;
                    }
                    rootSoap.VY(buffer,0,count);
                }catch(IOException ex){
                    Fail(1224,ex);
                }
            }
            LogInfo("Read Only one part:");
            LogInfo(rootSoap.v());
        }else{
            // In multipart mode, reads are delimited by "--" plus the boundary. The root part is
            // found by the start Content-ID, read to its end if Ex has not already done so, and
            // then copied into rootSoap.
            current.i(true);
            current.E(aLo.rF("--"+boundary.b()));
            current.x(esz);
            bodyPart=Ex(startId.b());
            if(bodyPart==null){
                Fail(1225,"Cannot find body part.");
            }
            if(!bodyPart.g()){
                try{
                    v(bodyPart,reader,boundary);
                }catch(IOException ex){
                    Fail(1224,ex);
                }
            }
            try{
                bodyPart.Dr(rootSoap);
            }catch(IOException ex){
                Fail(1224,ex);
            }
        }
        ParseEnvelope();
        if(EJ("IncomingMessage")){
            dumper.g(".ieb",rootSoap.p());
        }
    }
    /// <summary>
    /// Reloads the parser from rootSoap and rebuilds the prefix, SOAP version, UsernameToken path,
    /// Security path, header payload and body payload. Because decryption calls it again after each
    /// rewrite, every result must come from rootSoap and the fields, which is why actor and
    /// securityActor steer later passes.
    /// </summary>
    private void ParseEnvelope(){
        xml.KKh();
        xml.Fe(true);
        try{
            if(logLevel>=2){
                LogDebug("Loading root soap:"+rootSoap.v());
            }
            xml.zf(rootSoap.v());
        }catch(Exception ex){
            Fail(1226,ex);
        }
        xml.FX("/Envelope");
        ED(xml.FJ());
        // Only a prefix that fails aLo.xp triggers the namespace lookup, and the first declaration
        // using that prefix decides the version.
        if(!aLo.xp(soapPrefix)){
            for(int index=0;index<xml.Fc().Count;index++){
                Dbs ns=(Dbs)xml.Fc()[index];
                if(ns.KKX().Equals(soapPrefix)){
                    if(ns.KKS().Equals("http://schemas.xmlsoap.org/soap/envelope/")){
                        soapVersion=1;
                    }else{
                        soapVersion=2;
                    }
                    break;
                }
            }
        }
        if(xml.Fk("/Envelope/Header")){
            xml.FX("/Envelope/Header");
            string actorAttribute=soapVersion==1?"actor":"role";
            securityPath.r();
            usernameTokenPath.r();
            string tokenPath;
            // A configured securityActor takes precedence: the UsernameToken is looked for under
            // the Security header whose actor or role attribute equals it. Otherwise the first
            // Security/UsernameToken anywhere in the header is used.
            if(securityActor.Length>0){
                tokenPath="/Envelope/Header/Security[@"+actorAttribute+"=\""+securityActor+"\"]";
                if(xml.Fk(tokenPath+"/UsernameToken")){
                    usernameTokenPath.y(tokenPath);
                }
            }
            if(usernameTokenPath.k()<=0){
                tokenPath="/Envelope/Header/Security/UsernameToken";
                if(xml.Fk(tokenPath)){
                    DbY token=xml.Fs(tokenPath).r();
                    usernameTokenPath.y(token.C());
                }
            }
            bool foundSecurity=false;
            string path;
            // With an actor already known, only the Security header carrying that attribute is
            // taken. This branch skips header scanning, so soapHeader and headerIds keep what an
            // earlier pass stored.
            if(actor.k()>0){
                path="/Envelope/Header/Security[@"+actorAttribute+"=\""+actor.b()+"\"]";
                if(xml.Fk(path)){
                    securityPath.y(path);
                }
            }else{
                path="/Envelope/Header";
                xml.FX(path);
                DQs children=xml.FA();
                int securityCount=0;
                bool found=false;
                for(int index=0;index<children.Count;index++){
                    DbY child=(DbY)children[index];
                    if(child.o("Security")){
                        foundSecurity=true;
                        securityCount++;
                        // Only the first Security element without a UsernameToken child is
                        // considered. An attribute named by actorAttribute is copied into actor.
                        // If no such attribute exists, the header is addressed by position, and
                        // securityCount counts every Security child, so a second Security after
                        // one holding a UsernameToken becomes "/Envelope/Header/Security[2]".
                        if(!found&&child.g("UsernameToken")==null){
                            string actorValue=null;
                            for(int attributeIndex=0;attributeIndex<child.a.Count;attributeIndex++){
                                Dbj attribute=(Dbj)child.a[attributeIndex];
                                if(attribute.Q(actorAttribute)){
                                    actorValue=attribute.i();
                                    actor.y(actorValue);
                                    break;
                                }
                            }
                            if(aLo.xp(actorValue)){
                                found=true;
                                path=path+"/Security["+securityCount+"]";
                                securityPath.y(path);
                            }else if(usernameTokenPath.k()<=0){
                                path="/Envelope/Header/Security[@"+actorAttribute+"=\""+actor.b()+"\"]";
                                if(xml.Fk(path)){
                                    securityPath.y(path);
                                }
                            }
                        }
                    }else{
                        // Each non-Security header child replaces soapHeader, either as its
                        // exclusive-canonical form or as its raw text from the parser's positions,
                        // and its wsu Id is recorded.
                        if(transformHeader){
                            string canonical=Tan.l(rootSoap.v(),xml.Fn(),ExcC14nNs,"",true);
                            DbU parsed=new DbU(null,new object());
                            parsed.Fe(true);
                            parsed.zf(canonical);
                            parsed.FX("/Header/");
                            EV(parsed.FV());
                        }else{
                            EV(xml.t(child.u(),child.W()));
                        }
                        headerIds.y(Tan.p(child,"Id",WsuNs));
                    }
                    // Scanning stops as soon as a Security header is chosen and a header payload
                    // exists, so later header children are never examined.
                    if(found&&soapHeader.x()>0){
                        break;
                    }
                }
            }
            // A Security element was seen but no usable header or UsernameToken was resolved,
            // which makes the message unusable.
            if(foundSecurity&&usernameTokenPath.k()<=0&&securityPath.k()<=0){
                Fail(1201,"Cannot find valid Securty node or UsernameToken.");
            }
        }
        if(xml.Fk("/Envelope/Body")){
            xml.FX("/Envelope/Body");
            // With transformBody set, the body content is taken from an exclusive-canonical copy
            // of the document rather than from the raw parser text.
            if(transformBody){
                string canonical=Tan.l(rootSoap.v(),xml.Fn(),ExcC14nNs,"",true);
                DbU parsed=new DbU(null,new object());
                parsed.Fe(true);
                parsed.zf(canonical);
                parsed.FX("/Body/");
                EC(parsed.FV());
            }else{
                EC(xml.FV());
            }
        }
    }
    /// <summary>
    /// Copies one MIME part's content up to the next boundary delimiter and then marks the part as
    /// finished. The CR LF (13, 10) ending each chunk is held back and written as hok.esw only if
    /// another chunk follows, so the line break just before the delimiter never reaches the
    /// content. It returns true in every case where no exception is thrown.
    /// </summary>
    public static bool v(TaD part,DrD source,Dck partBoundary){
        source.i(false);
        source.E(hok.K);
        source.i(true);
        source.E(aLo.rF("--"+partBoundary.b()));
        byte[] buffer=new byte[4096];
        byte[] pending=null;
        while(true){
            int count=source.GT(buffer);
            if(count<=0){
                break;
            }
            if(pending!=null){
                part.s(pending,0,pending.Length);
                pending=null;
            }
            if(count>1&&buffer[count-2]==13&&buffer[count-1]==10){
                pending=hok.esw;
                count-=2;
            }else if(count==buffer.Length&&buffer[count-1]==13){
                byte[] next=new byte[1];
                int read=source.RY(next,0,next.Length);
                if(read>0){
                    int value=next[0]&255;
                    if(value==10){
                        pending=hok.esw;
                        count--;
                    }else{
                        byte[] extended=new byte[count+1];
                        akn.l(buffer,0,extended,0,count);
                        extended[count]=(byte)(value&255);
                        part.s(extended,0,count+1);
                        continue;
                    }
                }
            }
            part.s(buffer,0,count);
        }
        part.j(true);
        part.W();
        return true;
    }
    private bool AllowsEmptyBoundaryLine(){
        return false;
    }
    /// <summary>
    /// Reads the rest of the delimiter line after a part. A line beginning with "--" is the closing
    /// delimiter, so false is returned. A line beginning with hok.esw has those 2 bytes dropped and
    /// a trailing hok.esw added, and the result becomes pendingBytes for the next part's headers.
    /// Any other line clears pendingBytes, which also ends the search.
    /// </summary>
    private bool ReadNextBoundary(){
        DrD current=reader;
        current.i(false);
        current.E(hok.K);
        byte[] line=current.A();
        if(line.Length==0&&AllowsEmptyBoundaryLine()){
            line=current.A();
            if(line.Length>0&&!aLZ.t(line,aLo.rF("--"))&&!aLZ.t(line,hok.esw)){
                aLZ joined=new aLZ(hok.esw);
                joined.KBV(line);
                line=joined.p();
            }
        }
        if(aLZ.t(line,aLo.rF("--"))){
            return false;
        }
        if(aLZ.t(line,hok.esw)){
            aLZ rest=new aLZ();
            rest.Ve(line,2,line.Length-2);
            rest.KBV(hok.esw);
            pendingBytes=rest.p();
        }else{
            pendingBytes=hok.esu;
        }
        return pendingBytes.Length>0;
    }
    /// <summary>
    /// Checks one Signature element: its canonical SignedInfo against SignatureValue, then every
    /// Reference digest. hb calls it only after decryption, so the digests are computed over the
    /// decrypted rootSoap.
    /// </summary>
    private void VerifySignature(DbY signature,string signaturePath){
        DbY canonicalization=Tan.d(signature,"CanonicalizationMethod",DsigNs);
        string canonicalizationAlgorithm=Tan.l(canonicalization,"Algorithm");
        string signatureMethod=Tan.d(signature,"SignatureMethod",DsigNs,"Algorithm");
        string signatureValue=Tan.F(signature,"SignatureValue",DsigNs);
        string prefixList=Tan.d(canonicalization,"InclusiveNamespaces",ExcC14nNs,"PrefixList");
        DbY keyInfo=Tan.d(signature,"KeyInfo",DsigNs);
        // Signer chain validation runs only when no signer certificate was set before ReportSigner
        // and one exists afterwards, that is, when the certificate came from the message. Any
        // failure in the value check or the chain check is reported as 1227.
        bool noSignerBefore=this.i()==null;
        ReportSigner(keyInfo);
        // The empty sign method makes TransformSignedInfo return only the canonical SignedInfo
        // text.
        string signedInfo=TransformSignedInfo(canonicalizationAlgorithm,prefixList,signaturePath,"",null);
        try{
            Tan.m(signedInfo,this.i(),signatureMethod,signatureValue);
            if(noSignerBefore&&this.i()!=null){
                VerifySignerChain();
            }
        }catch(Exception ex){
            Fail(1227,ex);
        }
        DbY envelope=xml.Fs("/Envelope");
        DQs references=Tan.H(signature,"Reference",DsigNs);
        for(int index=0;index<references.Count;index++){
            DbY reference=(DbY)references[index];
            string uri=Tan.l(reference,"URI");
            LogDebug("Verify ref uri="+uri);
            string digestMethod=Tan.d(reference,"DigestMethod",DsigNs,"Algorithm");
            string expectedDigest=Tan.F(reference,"DigestValue",DsigNs);
            string transform=Tan.d(reference,"Transform",DsigNs,"Algorithm");
            string referencePrefixList=Tan.d(reference,"InclusiveNamespaces",ExcC14nNs,"PrefixList");
            TaD attachment=null;
            string actualDigest="";
            Dck rawDigest=new Dck();
            // "#id" references are digested from rootSoap by Id. "cid:" references use the
            // attachment with that Content-ID, and the digest name is taken from after the '#' in
            // DigestMethod, so ".../xmlenc#sha256" gives "sha256". A URI with no '#' gives an
            // index of -1+1=0, so the whole URI is used.
            if(uri.StartsWith("#",StringComparison.Ordinal)){
                string id=aLo.CI(uri,1);
                actualDigest=ComputeReferenceDigest(rootSoap.v(),id,transform,referencePrefixList,digestMethod,envelope.F(),envelope.m());
            }else if(uri.StartsWith("cid:",StringComparison.Ordinal)){
                string contentId=aLo.CI(uri,4);
                attachment=Ex(contentId);
                if(attachment==null){
                    Fail(1225,"Cannot find part with id: "+contentId+" to verify.");
                }else{
                    string digestName=aLo.CI(digestMethod,digestMethod.IndexOf('#')+1);
                    attachment.v(digestName);
                    attachment.C(transform);
                    Dck digest=new Dck();
                    try{
                        attachment.t(digest,false,rawDigest,!attachmentCanonicalization);
                    }catch(IOException ex){
                        Fail(1224,ex);
                    }
                    actualDigest=aLo.F(digest.A());
                }
            }else{
                Fail(1228,"Unknown reference: "+uri);
            }
            // Line breaks are removed from both digests before the compare, because either base64
            // value may be wrapped.
            expectedDigest=expectedDigest.Replace("\n","");
            expectedDigest=expectedDigest.Replace("\r","");
            actualDigest=actualDigest.Replace("\n","");
            actualDigest=actualDigest.Replace("\r","");
            LogDebug("Verify ref DigestValue="+expectedDigest);
            LogDebug("Verify ref ActualDigest="+actualDigest);
            bool matched=expectedDigest.Equals(actualDigest);
            // When the attachment also produced a digest of its uncanonicalized bytes, that digest
            // gets a second chance before the reference counts as failed.
            if(!matched&&rawDigest.k()>0){
                LogError("ExcC14n digest match failed. Checking digest with no canonicalization.");
                matched=expectedDigest.Equals(aLo.F(rawDigest.A()));
            }
            if(!matched){
                // For a failed attachment reference, its transform, headers and transformed
                // content are logged before Fail 1229.
                if(attachment!=null){
                    LogError("Attachment Uri:"+uri);
                    LogError("Attachment transform:"+attachment.l());
                    Dck headers=new Dck();
                    attachment.s(headers);
                    LogError("Attachment transformed headers:"+headers.b());
                    LogError("Attachment transformed content:");
                    try{
                        aLZ content=new aLZ();
                        TaW source=new TaW(mimeHeaders.b(),"");
                        LogErrorStream(attachment.m(false,source,content,false));
                    }catch(IOException ex){
                        LogError("Not able to read transformed content."+TkU.C(ex));
                    }
                }
                Fail(1229,"Digest verification failed for: "+uri+", Expected: "+expectedDigest+", but was: "+actualDigest);
            }
        }
    }
    /// <summary>
    /// Builds trust anchors from signerCaCerts and validates the current signer certificate.
    /// Validation is skipped only when no trust is required and the list is empty. A non-zero
    /// result code is thrown as a TkU carrying that code.
    /// </summary>
    private void VerifySignerChain(){
        DQs trusted=new DQs();
        for(int index=0;index<signerCaCerts.Count;index++){
            string caCert=(string)signerCaCerts[index];
            DjL certificate=new DjL(7,caCert,"","*");
            trusted.Add(certificate);
        }
        if(requireTrustedSigner||trusted.Count>0){
            Dfr validator=new Dfr();
            validator.l(trusted);
            int code=validator.o(this.i());
            if(code!=0){
                throw new TkU(code,"The signature value is ok, but the signer cert chain is not trusted. Code: "+code);
            }
        }
    }
    /// <summary>
    /// Decrypts one EncryptedData element. An inline CipherValue returns the plaintext decoded with
    /// the message encoding. A cid: CipherReference decrypts that MIME part in place and returns
    /// "", so the caller's replacement simply removes the element from rootSoap.
    /// </summary>
    private string DecryptElement(DbY encrypted){
        string id=Tan.l(encrypted,"Id");
        string mimeType=Tan.l(encrypted,"MimeType");
        string type=Tan.l(encrypted,"Type");
        string method=Tan.d(encrypted,"EncryptionMethod",XmlEncNs,"Algorithm");
        string keyId="";
        DbY keyInfo=Tan.d(encrypted,"KeyInfo",DsigNs);
        // The key reference must be a local "#id" from a wsse Reference, tried under 1.0 then 1.1.
        // Without KeyInfo, keyId stays "".
        if(keyInfo!=null){
            keyId=Tan.d(keyInfo,"Reference",WsseNs,"URI");
            if(aLo.xp(keyId)){
                keyId=Tan.d(keyInfo,"Reference",Wsse11Ns,"URI");
            }
            if(aLo.xp(keyId)){
                Fail(1230,"Could not find key id for: "+id);
            }
            if(!keyId.StartsWith("#",StringComparison.Ordinal)){
                Fail(1230,"Invalid key reference id: "+keyId);
            }
            keyId=aLo.CI(keyId,1);
        }
        akL key=new akL();
        int found=-1;
        // With a keyId, only the matching EncryptedKey is decrypted, and the loop stops at the
        // match. With keyId "", every entry is visited and decrypted unless cached, and afterwards
        // keys[0] is used. For example, entries "k1" and "k2" are both decrypted, and the first is
        // applied.
        for(int index=0;index<keyIds.Count;index++){
            if(!aLo.xp(keyId)&&!keyIds[index].Equals(keyId)){
                continue;
            }
            if(keyIds[index].Equals(keyId)){
                found=index;
            }
            key=(akL)keys[index];
            if(key==null){
                LogDebug("Decrypting Key: "+keyId);
                Tai encryptedKey=ReadEncryptedKey(xml,keyPaths[index].ToString());
                ReportRecipient(index,method);
                if(n()==null){
                    if(logLevel>=2&&debugKeys.Count>0){
                        LogDebug("It seems that we are debugging, Certificate is null, but we have debug symmetric key, let's continue.");
                    }else{
                        Fail(1238,"Cannot decrypt key. No certificate is specified.");
                    }
                }
                key=new akL();
                try{
                    LogDebug("doDecryptKey now");
                    // When debugging with no recipient certificate, a single debug key is used
                    // regardless of id. Otherwise the id passed to aLo.CQ picks the key, and
                    // DecryptKey is still tried if key.v() reports zero.
                    if(n()==null&&logLevel>=2&&debugKeys.Count>0){
                        LogDebug("It seems that we are debugging, Certificate is null, try use debug symmetric key");
                        if(debugKeys.Count==1){
                            LogDebug("There is only one debug symmetric key, just use it: "+debugKeys[0]);
                            if(debugKeyIds.Count==1){
                                LogDebug("There is only one debug symmetric key, its key id is: "+debugKeyIds[0]);
                            }
                            key.d(aLo.rV(debugKeys[0].ToString()));
                        }else{
                            LogDebug("Try to find debug symmetric key, by key id: "+keyId);
                            for(int debugIndex=0;debugIndex<debugKeyIds.Count;debugIndex++){
                                string debugKeyId=debugKeyIds[debugIndex].ToString();
                                if(aLo.CQ(debugKeyId,keyId)){
                                    string debugKey=debugKeys[debugIndex].ToString();
                                    LogDebug("OK, found debug symmetric key: "+debugKey);
                                    key.d(aLo.rV(debugKey));
                                    break;
                                }
                            }
                        }
                    }
                    if(key.v()==0){
                        DecryptKey(encryptedKey,n(),method,key);
                    }
                    if(logLevel>=2){
                        LogDebug("decrypted symmetric key:"+aLo.rJ(key.A()));
                        LogDebug("DebugSymmetricKey="+keyId+"|"+aLo.rJ(key.A()));
                    }
                    keys.n(key,index);
                }catch(TkU ex){
                    DbY keyNode=xml.Fs(keyPaths[index].ToString());
                    string issuer=Tan.F(keyNode,"X509IssuerName",DsigNs);
                    string serial=Tan.F(keyNode,"X509SerialNumber",DsigNs);
                    string message="Cannot decrypt key. This may indicate the incorrect certificate is specified.";
                    if(!aLo.xp(issuer)){
                        DjL certificate=n();
                        if(!issuer.Equals(certificate.ci())){
                            message=message+" The required certificate's issuer is: '"+issuer+"' but the specified certificate's issuer is '"+certificate.ci()+"'.";
                        }
                        if(!serial.Equals(certificate.mO())){
                            string hexSerial=certificate.mO();
                            string decimalSerial=ThW.n(hexSerial);
                            message=message+" The required certificate's serial number is: '"+serial+"' but the specified certificate's serial number is '"+decimalSerial+"' (Hex:'"+hexSerial+"').";
                        }
                    }
                    message=message+" Inner Exception: "+ex.m();
                    Fail(1238,message);
                }
            }
            if(found>=0){
                break;
            }
        }
        if(found<0){
            if(aLo.xp(keyId)&&keys.Count>0){
                key=(akL)keys[0];
            }else{
                Fail(1230,"Cannot find key for id: "+keyId);
            }
        }
        DbY cipherData=Tan.d(encrypted,"CipherData",XmlEncNs);
        DbY cipherReference=Tan.d(cipherData,"CipherReference",XmlEncNs);
        string cipherValue=Tan.F(cipherData,"CipherValue",XmlEncNs);
        if(cipherReference==null&&aLo.xp(cipherValue)){
            Fail(1231,"No CipherReference or CipherValue node found in: "+id);
        }
        // Without a CipherReference the inline CipherValue is decrypted with the resolved key;
        // otherwise the cid: reference is checked and its part is decrypted in place.
        if(cipherReference==null){
            return aLo.CP(Tan.m(cipherValue,method,key),encoding);
        }
        string uri=Tan.l(cipherReference,"URI");
        if(!uri.StartsWith("cid:",StringComparison.Ordinal)){
            Fail(1232,"Only cid references are supported.");
        }
        string contentId=aLo.CI(uri,4);
        if(aLo.xp(contentId)){
            Fail(1226,"Bad format, the cid is empty.");
        }
        TaD part=Ex(contentId);
        if(part==null){
            Fail(1225,"Cannot find part with id: "+contentId);
        }
        try{
            part.Db(true);
            part.g(type);
            part.k(key,method,boundary);
        }catch(IOException ex){
            Fail(1236,ex);
        }
        if(!aLo.xp(mimeType)){
            part.o(mimeType);
        }
        return "";
    }
    /// <summary>
    /// Key-wrap algorithms are accepted only with ECDH-ES key agreement; any other agreement fails
    /// with 1248. Every non-key-wrap algorithm goes to Tan.m with the cipher value, digest, MGF and
    /// OAEP parameters that ReadEncryptedKey stored in P, Y, A and k.
    /// </summary>
    private void DecryptKey(Tai encryptedKey,DjL certificate,string method,akL key){
        if(!aLo.xp(encryptedKey.l)&&IsKeyWrap(encryptedKey.l)){
            if(aLo.CQ(encryptedKey.J,"http://www.w3.org/2009/xmlenc11#ECDH-ES")){
                DecryptAgreedKey(encryptedKey,certificate,method,key);
            }else{
                Fail(1248,"Not supported for KeyAgreementMethod: "+encryptedKey.J);
            }
        }else{
            Tan.m(encryptedKey.P,encryptedKey.Y,certificate,encryptedKey.A,encryptedKey.k,key);
        }
    }
    /// <summary>
    /// The originator's public key is decoded from the EncryptedKey data, and its curve must equal
    /// the curve id given with the key. An "urn:oid:" prefix of 8 characters is stripped first, so
    /// "urn:oid:1.2.3" compares as "1.2.3".
    /// </summary>
    private void DecryptAgreedKey(Tai encryptedKey,DjL certificate,string method,akL key){
        byte[] publicKeyData=aLo.A(encryptedKey.n);
        Djb publicKey=new Djb();
        Djk.Fe(publicKey,aLo.re(aLo.Dn(publicKeyData,"EC PUBLIC KEY")));
        hZZ originatorKey=publicKey.gix;
        string curveId=encryptedKey.X.ToLower(CultureInfo.InvariantCulture);
        if(curveId.StartsWith("urn:oid:",StringComparison.Ordinal)){
            curveId=aLo.CI(curveId,8);
        }
        if(!aLo.CQ(curveId,originatorKey.ev())){
            Fail(1238,"curve oid not matching");
        }
        TQE originator=new TQE();
        originator.x(originatorKey,false);
        TQE recipient=new TQE();
        hZZ privateKey=(hZZ)Djk.y(certificate);
        recipient.x(privateKey,true);
        // The recipient's private key comes from the certificate. The agreed secret is unwrapped
        // when a key-wrap algorithm is named and used directly as the content key otherwise.
        byte[] agreed=DeriveAgreementKey(recipient,originator,encryptedKey.l,method,encryptedKey.T,encryptedKey.I);
        Dck keyData=new Dck();
        if(IsKeyWrap(encryptedKey.l)){
            hGv unwrapper=new hGv();
            byte[] wrapped=aLo.A(encryptedKey.P);
            try{
                keyData.n(unwrapper.E(agreed,wrapped,0,wrapped.Length));
            }catch(Exception){
                Fail(712,"Error decrypting: Failed to unwrap AES key.");
            }
        }else{
            keyData.n(agreed);
        }
        key.Iu(keyData);
    }
    /// <summary>
    /// Reads one EncryptedKey element at the given path. Key-wrap entries are re-parsed in full by
    /// TaQ, so its agreement fields come from there. Other entries take OAEP parameters, MGF and
    /// digest from EncryptionMethod, and both kinds then take the CipherValue.
    /// </summary>
    private Tai ReadEncryptedKey(DbU document,string path){
        document.FX(path);
        DbY keyNode=document.Fw();
        DbY methodNode=Tan.d(keyNode,"EncryptionMethod",XmlEncNs);
        string algorithm=Tan.l(methodNode,"Algorithm");
        LogDebug("Algorithm: "+algorithm);
        Tai result=new Tai();
        if(IsKeyWrap(algorithm)){
            string keyXml=document.FQ();
            TaQ parser=new TaQ(null,new object());
            parser.Fe(true);
            parser.zf(keyXml);
            result=parser.x;
        }else{
            string oaepParams=Tan.F(methodNode,"OAEPparams",XmlEncNs);
            Dck parameters=new Dck();
            if(!aLo.xp(oaepParams)){
                LogDebug("OAEPparaams: "+oaepParams);
                parameters.y(oaepParams);
                parameters.o();
                parameters.y();
            }
            result.k=parameters.b();
            string mgf=Tan.d(methodNode,"MGF",XmlEnc11Ns,"Algorithm");
            // For the two OAEP URIs, a missing MGF element defaults to mgf1sha1; for other
            // algorithms the MGF is stored as read.
            if(algorithm.Equals("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")||algorithm.Equals("http://www.w3.org/2009/xmlenc11#rsa-oaep")){
                if(aLo.xp(mgf)){
                    mgf="http://www.w3.org/2009/xmlenc11#mgf1sha1";
                }
                LogDebug("MGF:"+mgf);
            }
            result.A=mgf;
            string digest=Tan.d(methodNode,"DigestMethod",DsigNs,"Algorithm");
            LogDebug("DigestMethod: "+digest);
            result.Y=digest;
        }
        DbY cipherNode=Tan.d(keyNode,"CipherValue",XmlEncNs);
        string cipherValue=Tan.F(cipherNode,"CipherValue",XmlEncNs);
        LogDebug("CipherValue: "+cipherValue);
        result.P=cipherValue;
        return result;
    }
    /// <summary>
    /// Checks the UsernameToken found by ParseEnvelope, looking under the 1.0 namespace first and
    /// then 1.1. A Password element is required, and a nonce is decoded only for the encoding type
    /// matching hok.eps; any other type fails with 1201.
    /// </summary>
    private void VerifyUsernameToken(){
        if(usernameTokenPath.k()<=0){
            return;
        }
        string ns=WsseNs;
        DbY token=Tan.d(xml.Fs(usernameTokenPath.b()),"UsernameToken",ns);
        if(token==null){
            ns=Wsse11Ns;
            token=Tan.d(xml.Fs(usernameTokenPath.b()),"UsernameToken",ns);
        }
        if(token==null){
            Fail(1201,"UsernameToken not found.");
        }
        string userName=Tan.F(token,"Username",ns);
        DbY passwordNode=Tan.d(token,"Password",ns);
        if(passwordNode==null){
            Fail(1201,"Password node not found.");
        }
        DbY nonceNode=Tan.d(token,"Nonce",ns);
        byte[] nonce=hok.esu;
        if(nonceNode!=null){
            string nonceText=Tan.F(token,"Nonce",ns);
            if(!aLo.xp(nonceText)){
                string encodingType=Tan.l(nonceNode,"EncodingType");
                if(aLo.CQ(encodingType,hok.eps)){
                    nonce=aLo.A(nonceText);
                }else{
                    Fail(1201,"Not supported nonce encoding type:"+encodingType);
                }
            }
        }
        string passwordType=Tan.l(passwordNode,"Type");
        string password=Tan.F(token,"Password",ns);
        string[] passwords=new string[1];
        passwords[0]=password;
        bool[] accepted=new bool[1];
        // The owner gets the user name, a one-element password array it may change, and an
        // accepted flag. Without an owner the flag stays false.
        CheckUser(userName,passwords,passwordType,accepted);
        string message="UsernameToken not accepted.";
        // In the digest branch the owner's accepted flag is overwritten. The digest is recomputed
        // from nonce, Created and passwords[0], so it matches the message's Password only if the
        // owner has put the matching password into that slot.
        if(aLo.CQ(passwordType,hok.epu)){
            string created=Tan.F(token,"Created",WsuNs);
            Dck digest=new Dck();
            try{
                ComputePasswordDigest(nonce,created,passwords[0],digest);
            }catch(CryptographicException){
                Fail(1237,"Cannot calculate password digest.");
            }
            accepted[0]=digest.ToString().Equals(password);
            message="Password digest does not match, probably the password is incorrect.";
        }
        if(!accepted[0]){
            Fail(1242,message);
        }
    }
    /// <summary>
    /// Decrypts, depth-first, every EncryptedData under the element at path. After each replacement
    /// the document is re-parsed and the scan starts over, because positions and children change.
    /// It returns the element's text from FQ if anything was decrypted and "" otherwise, including
    /// when the path is missing.
    /// </summary>
    private string DecryptRequired(string path){
        if(!xml.Fk(path)){
            return "";
        }
        bool decryptedAny=false;
        bool again;
        do{
            again=false;
            xml.FX(path);
            for(int index=0;index<xml.FD();index++){
                DbY child=(DbY)xml.FA()[index];
                if(child.o("EncryptedData")){
                    if(logLevel>=2){
                        LogDebug("Found:"+child.C());
                    }
                    int start=child.u();
                    int end=child.W();
                    if(logLevel>=2){
                        LogDebug("Before decrypt:"+child.C()+":"+xml.t(start,end));
                    }
                    string plain=DecryptElement(child);
                    if(logLevel>=2){
                        LogDebug("After decrypt:"+child.C()+":"+plain);
                    }
                    string soap=rootSoap.v();
                    // String.Replace swaps every occurrence of the encrypted element's exact text,
                    // not just the one at these positions.
                    soap=soap.Replace(xml.t(start,end),plain);
                    rootSoap.KBw(soap);
                    messageDecrypted=true;
                    ParseEnvelope();
                    again=true;
                    decryptedAny=true;
                    break;
                }
                string inner=DecryptRequired(child.C());
                if(!aLo.xp(inner)){
                    messageDecrypted=true;
                    again=true;
                    decryptedAny=true;
                    break;
                }
                // The recursive call moved the parser's cursor, so the parent is selected again
                // before the next child is read.
                xml.FX(path);
            }
        }while(again);
        if(decryptedAny){
            xml.FX(path);
            return xml.FQ();
        }
        return "";
    }
    /// <summary>
    /// Repeatedly decrypts the first element matching path, rewriting rootSoap and re-parsing,
    /// until no match remains.
    /// </summary>
    private void DecryptAll(string path){
        while(xml.Fk(path)){
            DbY encrypted=xml.Fs(path);
            LogDebug("Decrypt "+encrypted.C());
            string plain=DecryptElement(encrypted);
            string soap=rootSoap.v();
            soap=soap.Replace(xml.t(encrypted.u(),encrypted.W()),plain);
            rootSoap.KBw(soap);
            messageDecrypted=true;
            ParseEnvelope();
        }
    }
    /// <summary>
    /// Runs the security checks in a fixed order. The UsernameToken comes first. Then the token and
    /// key lists are filled, which later steps read. Next come requiredElement, envelope, body and
    /// Security-header decryption. Signatures are checked last, against the decrypted text.
    /// </summary>
    public void hb(){
        if(usernameTokenPath.k()>0){
            VerifyUsernameToken();
        }
        if(securityPath.k()<=0){
            return;
        }
        tokenIds.Clear();
        tokenValueTypes.Clear();
        tokenValues.Clear();
        DQs tokens=Tan.H(xml.Fs(securityPath.b()),"BinarySecurityToken",WsseNs);
        for(int index=0;index<tokens.Count;index++){
            DbY token=(DbY)tokens[index];
            tokenIds.Add(Tan.p(token,"Id",WsuNs));
            tokenValueTypes.Add(Tan.l(token,"ValueType"));
            tokenValues.Add(token.WW());
        }
        keyIds.Clear();
        keys.Clear();
        keyPaths.Clear();
        DQs encryptedKeys=Tan.H(xml.Fs(securityPath.b()),"EncryptedKey",XmlEncNs);
        for(int index=0;index<encryptedKeys.Count;index++){
            DbY encryptedKey=(DbY)encryptedKeys[index];
            // Paths are 1-based and count only EncryptedKey elements, so the third EncryptedKey
            // gets ".../EncryptedKey[3]".
            string keyPath=securityPath.b()+"/EncryptedKey["+(index+1)+"]";
            keyPaths.Add(keyPath);
            keyIds.Add(Tan.l(encryptedKey,"Id"));
            keys.Add(null);
        }
        // If requiredElement is missing, trailing slashes are dropped and EncryptedData under its
        // parent is decrypted. For example, "/Envelope/Body/Order/" leads to
        // "/Envelope/Body/EncryptedData". A path with no slash has no parent, so nothing is
        // decrypted at this step.
        if(!aLo.xp(requiredElement)){
            if(!xml.Fk(requiredElement)){
                LogDebug("The "+requiredElement+"is not found, let's try decrypt it");
                string parent=requiredElement;
                int slash=parent.LastIndexOf("/",StringComparison.Ordinal);
                while(slash==parent.Length-1){
                    parent=aLo.UC(parent,0,slash);
                    slash=parent.LastIndexOf("/",StringComparison.Ordinal);
                }
                string parentPath="";
                if(slash>=0){
                    parentPath=aLo.UC(parent,0,slash);
                }
                if(!aLo.xp(parentPath)){
                    DecryptAll(parentPath+"/EncryptedData");
                    if(!xml.Fk(requiredElement)){
                        LogDebug("Cannot decrypt for "+requiredElement+" node");
                        throw new TkU(1201,"There is no "+requiredElement+" element.");
                    }
                }
            }
            string decryptedHeader=DecryptRequired(requiredElement);
            if(logLevel>=2){
                LogDebug("decryptedHeader:"+decryptedHeader);
            }
        }
        DecryptAll("/Envelope/EncryptedData");
        DecryptAll("/Envelope/Body/EncryptedData");
        DecryptAll(securityPath.b()+"/EncryptedData");
        if(logLevel>=2){
            dumper.g(".decrypted",rootSoap.p());
        }
        xml.FX(securityPath.b());
        otherElements.Clear();
        int signatureCount=0;
        // Signatures are numbered among Signature siblings only, matching the path
        // TransformSignedInfo canonicalizes; each is checked in document order.
        for(int index=0;index<xml.FD();index++){
            DbY child=(DbY)xml.FA()[index];
            if(child.o("Signature")){
                signatureCount++;
                string signaturePath=securityPath.b()+"/Signature["+signatureCount+"]";
                VerifySignature(child,signaturePath);
                signatureFound=true;
            }else if(!(child.o("BinarySecurityToken")||child.o("EncryptedKey")||child.o("EncryptedData"))){
                otherElements.Add(xml.t(child.u(),child.W()));
            }
        }
    }
    /// <summary>
    /// Finds a MIME part by Content-ID: first the root part, then cached parts, then new parts read
    /// from the stream. Cached parts that are not finished are read to their end first, because the
    /// stream is sequential. It returns null once ReadNextBoundary or InitPart reports no further
    /// part.
    /// </summary>
    public TaD Ex(string contentId){
        if(bodyPart!=null&&bodyPart.x(contentId)){
            return bodyPart;
        }
        for(int index=0;index<parts.Count;index++){
            TaD part=(TaD)parts[index];
            if(part.x(contentId)){
                return part;
            }
            if(!part.g()){
                try{
                    v(part,reader,boundary);
                }catch(IOException ex){
                    Fail(1224,ex);
                }
            }
        }
        while(true){
            TaD part=null;
            try{
                part=new TaD();
                part.l(mimeHeaders.b());
            }catch(IOException ex){
                Fail(1224,ex);
            }
            if(!(ReadNextBoundary()&&InitPart(part))){
                return null;
            }
            try{
                v(part,reader,boundary);
            }catch(IOException ex){
                Fail(1224,ex);
            }
            // The root part is not cached while bodyPart is still unset, because C stores it as
            // bodyPart itself.
            if(!(bodyPart==null&&part.x(startId.b()))){
                parts.Add(part);
            }
            if(part.x(contentId)){
                return part;
            }
        }
    }
    public string hW(){
        return soapHeader.v();
    }
    /// <summary>
    /// Stores the header payload and records its root element's id, trying the attributes "Id",
    /// "ID" and "id" in that order. An empty header leaves headerIds unchanged.
    /// </summary>
    public void EV(string header){
        soapHeader.KBX(encoding);
        soapHeader.KBw(header);
        if(!aLo.xp(header)){
            DbU parsed=new DbU(null,new object());
            parsed.Fe(true);
            parsed.zf(header);
            string id=Tan.l(parsed.Fs("/"),"Id");
            if(aLo.xp(id)){
                id=Tan.l(parsed.Fs("/"),"ID");
            }
            if(aLo.xp(id)){
                id=Tan.l(parsed.Fs("/"),"id");
            }
            EO(id);
        }
    }
    public byte[] hn(){
        return soapBody.p();
    }
    public void EC(string body){
        soapBody.KBX(encoding);
        soapBody.KBw(body);
    }
    public void En(Dck target){
        target.Bt(securityPath);
    }
    public void Es(string headers){
        mimeHeaders.y(headers);
    }
    public void EO(string id){
        headerIds.y(id);
    }
    public string hi(){
        return soapPrefix;
    }
    public void ED(string prefix){
        soapPrefix=prefix;
    }
    public int hA(){
        return soapVersion;
    }
    public void El(int version){
        soapVersion=version;
    }
    public void EQ(string algorithm){
        if(algorithm.StartsWith("http://",StringComparison.Ordinal)){
            digestAlgorithm=algorithm;
        }else{
            Dck uri=new Dck();
            Tkb names=new Tkb(null,new object());
            names.r(algorithm,uri);
            digestAlgorithm=uri.b();
        }
    }
    public string hp(){
        return signatureAlgorithm;
    }
    /// <summary>
    /// Short names and dotted OIDs are lower-cased and mapped to "RSA-&lt;hash&gt;" names, for
    /// example "SHA-256" to "RSA-SHA256". Any other name goes to Tkb.C unchanged, and a name with
    /// no resulting URI throws TkU 601.
    /// </summary>
    public void Et(string algorithm){
        string name=algorithm;
        if(name.StartsWith("http://",StringComparison.Ordinal)){
            signatureAlgorithm=name;
            return;
        }
        name=name.ToLower(CultureInfo.InvariantCulture);
        if(name.Equals("")){
            name="";
        }else if(name.Equals("sha1")||name.Equals("sha-1")||name.Equals("1.3.14.3.2.26")){
            name="RSA-SHA1";
        }else if(name.Equals("md5")||name.Equals("1.2.840.113549.2.5")){
            name="RSA-MD5";
        }else if(name.Equals("sha-256")||name.Equals("sha256")||name.Equals("2.16.840.1.101.3.4.2.1")){
            name="RSA-SHA256";
        }else if(name.Equals("sha-384")||name.Equals("sha384")||name.Equals("2.16.840.1.101.3.4.2.2")){
            name="RSA-SHA384";
        }else if(name.Equals("sha-512")||name.Equals("sha512")||name.Equals("2.16.840.1.101.3.4.2.3")){
            name="RSA-SHA512";
        }else if(name.Equals("sha-224")||name.Equals("sha224")||name.Equals("2.16.840.1.101.3.4.2.4")){
            name="RSA-SHA224";
        }
        Dck uri=new Dck();
        Tkb names=new Tkb(null,new object());
        names.C(name,uri);
        if(uri.k()==0){
            throw new TkU(601,"Unsupported signature algorithm.");
        }
        signatureAlgorithm=uri.b();
    }
    /// <summary>
    /// Transforms the element whose Id equals id, falling back to a lowercase id attribute. It then
    /// digests the result, encoded with the message encoding, using the name after the '#' in
    /// digestMethod. A hashing error fails with 1237.
    /// </summary>
    private string ComputeReferenceDigest(string soap,string id,string transform,string prefixList,string digestMethod,string envelopeInfo,string envelopeNamespaces){
        LogDebug("RefDigest, rid="+id);
        LogDebug("RefDigest, transform="+transform);
        LogDebug("RefDigest, pref="+prefixList);
        string transformed=Tan.l(soap,"@Id="+id,transform,prefixList);
        if(aLo.xp(transformed)){
            transformed=Tan.l(soap,"@id="+id,transform,prefixList);
        }
        LogDebug("RefDigest, transformedref="+transformed);
        string digest=null;
        try{
            digest=Tan.g(aLo.Cg(transformed,encoding),aLo.CI(digestMethod,digestMethod.IndexOf('#')+1));
        }catch(CryptographicException ex){
            Fail(1237,ex);
        }
        LogDebug("RefDigest, hash="+digest);
        return digest;
    }
    /// <summary>
    /// Canonicalizes SignedInfo under the given Signature path. Only with a non-empty signMethod is
    /// the result passed on with the certificate, and a failure there becomes 1233.
    /// </summary>
    private string TransformSignedInfo(string transform,string prefixList,string signaturePath,string signMethod,DjL certificate){
        LogDebug("TransformSignature, transform="+transform);
        LogDebug("TransformSignature, pref="+prefixList);
        LogDebug("TransformSignature, path2Signature="+signaturePath);
        LogDebug("TransformSignature, signMethod="+signMethod);
        string transformed=Tan.l(rootSoap.v(),signaturePath+"/SignedInfo",transform,prefixList);
        LogDebug("TransformSignature, tranformedSig="+transformed);
        if(aLo.xp(signMethod)){
            return transformed;
        }
        try{
            return Tan.l(transformed,certificate,signMethod);
        }catch(Exception ex){
            Fail(1233,ex);
            return "";
        }
    }
    /// <summary>
    /// Concatenates the nonce bytes, then Created, then the password, and hashes them with "SHA1".
    /// This is the order the UsernameToken password digest uses, and the order must not change.
    /// </summary>
    private static void ComputePasswordDigest(byte[] nonce,string created,string password,Dck result){
        Dck data=new Dck();
        data.m(nonce);
        data.m(aLo.rz(created));
        data.m(aLo.rz(password));
        result.y(Tan.g(data.A(),"SHA1"));
    }
    /// <summary>
    /// Gives content-key lengths in bytes: 16 for hok.esx, 32 for hok.esy, 24 for hok.esz and 0 for
    /// anything else. KeyLength uses the wrap algorithm's length when one is named and otherwise
    /// asks Tan.A for the content method's length.
    /// </summary>
    private static int KeyWrapLength(string algorithm){
        if(aLo.CQ(algorithm,hok.esx)){
            return 16;
        }
        if(aLo.CQ(algorithm,hok.esy)){
            return 32;
        }
        if(aLo.CQ(algorithm,hok.esz)){
            return 24;
        }
        return 0;
    }
    private static int KeyLength(string keyWrap,string method){
        if(IsKeyWrap(keyWrap)){
            return KeyWrapLength(keyWrap);
        }
        return Tan.A(method);
    }
    /// <summary>
    /// Supports only the derivation method matching hok.esm, and sets the digest when one is given.
    /// The same one-character value is passed to Kt, KE and Kr. The key length goes in as a 4-byte
    /// big-endian bit count: 32 bytes gives 256, that is 0, 0, 1, 0.
    /// </summary>
    private byte[] DeriveAgreementKey(TQE recipient,TQE originator,string keyWrap,string method,string derivation,string digest){
        TQP agreement=new TQP(null,new object());
        if(aLo.CQ(derivation,hok.esm)){
            agreement.Kn(13);
            if(!aLo.xp(digest)){
                Tkb names=new Tkb();
                Dck digestName=new Dck();
                names.v(digest,digestName);
                agreement.KF(digestName.ToString());
            }
        }else{
            Fail(1249,"Not supported KeyDerivationMethod: "+derivation);
        }
        Dck zero=new Dck();
        zero.Bj(1);
        zero.W(0,'\0');
        agreement.Kt(zero.A());
        agreement.KE(zero.A());
        agreement.Kr(zero.A());
        int length=KeyLength(keyWrap,method);
        byte[] keyBits=new byte[4];
        int bits=length*8;
        keyBits[0]=(byte)((bits>>24)&255);
        keyBits[1]=(byte)((bits>>16)&255);
        keyBits[2]=(byte)((bits>>8)&255);
        keyBits[3]=(byte)(bits&255);
        agreement.KH(keyBits);
        agreement.Yn(null);
        agreement.YQ(recipient);
        agreement.YE(originator);
        agreement.r();
        return agreement.W();
    }
    private static bool IsKeyWrap(string algorithm){
        return aLo.CQ(algorithm,hok.esy)||aLo.CQ(algorithm,hok.esx)||aLo.CQ(algorithm,hok.esz);
    }
    /// <summary>
    /// Returns false without a dumper. Otherwise matching is by substring after lower-casing, so
    /// dumpParts "incomingmessage" selects both "Incoming" and "IncomingMessage".
    /// </summary>
    public bool EJ(string part){
        if(dumper==null){
            return false;
        }
        string name=part.ToLower(CultureInfo.InvariantCulture);
        string selected=dumpParts.ToLower(CultureInfo.InvariantCulture);
        string all="all".ToLower(CultureInfo.InvariantCulture);
        return selected.IndexOf(all,StringComparison.Ordinal)!=-1||selected.IndexOf(name,StringComparison.Ordinal)!=-1;
    }
    public void EF(int level){
        logLevel=level;
    }
    public bool hj(){
        return signatureFound;
    }
    public bool hC(){
        return messageDecrypted;
    }
    public TaD hy(){
        return bodyPart;
    }
    public void EP(string value){
        customValue=value;
    }
    public void EW(string value){
        customValue2=value;
    }
    public void Eg(string value){
        securityActor=value;
    }
    public void Ez(int value){
        customNumber=value;
    }
    public bool hd(){
        return usePasswordNonce;
    }
    public void Yi(bool value){
        usePasswordNonce=value;
    }
    private void LogDebug(string message){
        if(logLevel<2){
            return;
        }
        if(EJ("log")){
            dumper.E(".log","[DEBUG]"+message+"\r\n");
        }
        WriteLog("DEBUG",message);
    }
    private void LogInfo(string message){
        if(logLevel<1){
            return;
        }
        if(EJ("log")){
            dumper.E(".log","[INFO]"+message+"\r\n");
        }
        WriteLog("INFO",message);
    }
    private void LogError(string message){
        if(logLevel<0){
            return;
        }
        if(EJ("log")){
            dumper.E(".log","[ERROR]"+message+"\r\n");
        }
        WriteLog("ERROR",message);
    }
    /// <summary>
    /// Reads the stream in 3 KB blocks while aG() stays positive and logs the collected text at
    /// error level.
    /// </summary>
    private void LogErrorStream(DQc stream){
        if(logLevel<0){
            return;
        }
        string text="";
        if(stream!=null){
            byte[] buffer=new byte[3072];
            do{
                int count=stream.GT(buffer);
                if(count<=0){
                    break;
                }
                text+=aLo.F(buffer);
            }while(stream.aG()>0);
        }
        if(EJ("log")){
            dumper.E(".log","[ERROR]\r\n"+text+"\r\n");
        }
        WriteLog("ERROR",text);
    }
    /// <summary>
    /// Logs the message and then always throws TkU with the code. Code after a Fail call is
    /// therefore reached only when the check passed.
    /// </summary>
    private void Fail(int code,string message){
        LogError(message);
        throw new TkU(code,message);
    }
    /// <summary>
    /// Only the exception's Message is carried into the TkU; its type and stack are not.
    /// </summary>
    private void Fail(int code,Exception error){
        Fail(code,error.Message);
    }
    /// <summary>
    /// Logs "Error[code]: message" at info level before handing the code and message to B.
    /// </summary>
    public void E(int code,string message){
        Dck text=new Dck();
        text.y("Error[");
        text.x(code);
        text.v("]: ");
        text.v(message);
        LogInfo(text.b());
        B(code,message);
    }
    /// <summary>
    /// Reads a wsse KeyIdentifier, trying 1.1 before 1.0. Only the Base64Binary encoding is
    /// accepted, and the decoded bytes go through TjP.u. It returns "" when there is no KeyInfo or
    /// identifier.
    /// </summary>
    private string GetKeyIdentifier(DbY keyInfo){
        string result="";
        if(keyInfo==null){
            return result;
        }
        DbY identifier=Tan.d(keyInfo,"KeyIdentifier",Wsse11Ns);
        if(identifier==null){
            identifier=Tan.d(keyInfo,"KeyIdentifier",WsseNs);
        }
        if(identifier==null){
            return result;
        }
        string value=identifier.WW();
        string encodingType=Tan.l(identifier,"EncodingType");
        if(!encodingType.Equals("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary")){
            Fail(1244,"KeyIdentifier encoding type not supported:"+encodingType);
        }
        Dck hex=new Dck();
        byte[] data=aLo.A(value);
        TjP.u(data,data.Length,hex);
        return hex.b();
    }
    /// <summary>
    /// Resolves a local wsse Reference to a certificate using the token lists filled by hb, so it
    /// gives results only after hb has read the BinarySecurityTokens. Without a Reference it
    /// returns null.
    /// </summary>
    private DjL GetReferencedCertificate(DbY keyInfo){
        DbY reference=Tan.d(keyInfo,"Reference",WsseNs);
        if(reference==null){
            return null;
        }
        string uri=Tan.l(reference,"URI");
        string valueType=Tan.l(reference,"ValueType");
        if(!uri.StartsWith("#",StringComparison.Ordinal)){
            Fail(1238,"The key reference URI is not supported: "+uri);
        }
        if(!(aLo.xp(valueType)||X509v3Type.Equals(valueType)||X509PkiPathType.Equals(valueType))){
            Fail(1238,"The key reference type is not supported: "+valueType);
        }
        string tokenValue=null;
        string tokenType="";
        string tokenId=aLo.CI(uri,1);
        for(int index=0;index<tokenIds.Count;index++){
            if(tokenIds[index].Equals(tokenId)){
                tokenValue=(string)tokenValues[index];
                tokenType=(string)tokenValueTypes[index];
                break;
            }
        }
        if(aLo.xp(tokenValue)){
            Fail(1238,"Cannot find the binary token for id: "+tokenId);
        }
        // The reference type and the token type must agree whenever the reference names one, and
        // at least one must be set. For example, "" with X509v3 passes, but "" with "" fails with
        // 1238.
        if(!(aLo.xp(tokenType)||X509v3Type.Equals(tokenType)||X509PkiPathType.Equals(tokenType))){
            Fail(1238,"The key reference type is not supported: "+tokenType);
        }
        if(!(aLo.xp(valueType)||valueType.Equals(tokenType))){
            Fail(1238,"The binary token value type is not correct, expected:"+valueType+", but was: "+tokenType);
        }
        if(aLo.xp(valueType)&&aLo.xp(tokenType)){
            Fail(1238,"The key reference type is not specified.");
        }
        byte[] data=aLo.A(tokenValue);
        // Chain parsing depends on the reference's ValueType only. A PKI path token referenced
        // without a ValueType is read as a single certificate.
        if(X509PkiPathType.Equals(valueType)){
            return new DjL(7,Djk.AB(data),"","*");
        }
        return new DjL(data);
    }
    /// <summary>
    /// Logs the EncryptedKey's KeyInfo and passes the owner the issuer, serial, key identifier and
    /// method. Values from a referenced token take precedence over the X509IssuerName and
    /// X509SerialNumber text.
    /// </summary>
    private void ReportRecipient(int index,string method){
        DbY keyNode=xml.Fs(keyPaths[index].ToString());
        DbY keyInfo=Tan.d(keyNode,"KeyInfo",DsigNs);
        LogDebug("Recipient Key info:");
        LogDebug(xml.t(keyInfo.u(),keyInfo.W()));
        DjL certificate=GetReferencedCertificate(keyInfo);
        if(owner!=null){
            string issuer=Tan.F(keyInfo,"X509IssuerName",DsigNs);
            string serial=Tan.F(keyInfo,"X509SerialNumber",DsigNs);
            if(certificate!=null){
                issuer=certificate.ci();
                serial=certificate.mO();
            }
            owner.XU(issuer,serial,GetKeyIdentifier(keyInfo),method);
        }
    }
    /// <summary>
    /// Like ReportRecipient, but also passes the encoded certificate. Only when an owner exists is
    /// the referenced certificate adopted as signer, and only if none was set before.
    /// </summary>
    private void ReportSigner(DbY keyInfo){
        LogDebug("Signer Key info:");
        LogDebug(xml.t(keyInfo.u(),keyInfo.W()));
        DjL certificate=GetReferencedCertificate(keyInfo);
        if(owner!=null){
            string issuer=Tan.F(keyInfo,"X509IssuerName",DsigNs);
            string serial=Tan.F(keyInfo,"X509SerialNumber",DsigNs);
            byte[] encoded=hok.esu;
            if(certificate!=null){
                issuer=certificate.ci();
                serial=certificate.mO();
                encoded=certificate.A();
            }
            owner.XB(issuer,serial,GetKeyIdentifier(keyInfo),encoded);
            if(this.i()==null){
                t(certificate);
            }
        }
    }
    private void CheckUser(string userName,string[] passwords,string passwordType,bool[] accepted){
        if(owner!=null){
            owner.XV(userName,passwords,passwordType,accepted);
        }
    }
    private void WriteLog(string level,string message){
        if(owner!=null){
            owner.Lc(level,message);
        }
    }
}
