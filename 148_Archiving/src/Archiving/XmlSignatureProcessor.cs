/*
 * Signs XML and verifies XML signatures, keeping algorithms, SignedInfo text, references and key
 * data in an XmlSignatureProcessor2. It delegates digests to ReferenceDigestProcessor, signature
 * lookup to SignatureElementFinder and output to SignatureElementAppender. Settings are read and
 * written by name, and notifications go to the owner when it is a SecurityObjectBase. Signing
 * computes reference digests, builds SignedInfo with key info and appends the signature.
 * Verification, for each signature found, parses it, raises the info event, checks the reference
 * digests and then the signature value.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace Archiving{
	internal class XmlSignatureProcessor:IFlushable{
/// <summary>
/// 2 while signing, 1 during verification and after Initialize, and 0 once either operation ends.
/// </summary>
private int operationState;
/// <summary>
/// Passed to SignatureElementAppender when signing; it can be read and written as the
/// "SignatureRelationship" setting.
/// </summary>
private int signatureRelationship;
/// <summary>
/// The key used to check the signature value. During verification it is replaced only when
/// signatureValidator.Y is true, or by AssertionIdAssigner from its assertion source.
/// </summary>
private KeyMaterial currentSignature;
/// <summary>
/// When set, its text is placed into the SignedInfo key info during signing and is also passed to
/// the appender.
/// </summary>
private KeyMaterial keyInfo;
private bool isFinalized;
private XmlSignatureProcessor2 signature=new XmlSignatureProcessor2();
private StringList signatureElements=new StringList();
private TextBuffer baseUri=new TextBuffer();
/// <summary>
/// The key for HMAC-SHA1 verification; an empty buffer makes that check fail.
/// </summary>
private ByteBuffer keyBytes=new ByteBuffer();
private ObjectList pendingItems=new ObjectList();
/// <summary>
/// Null unless the owner is a SecurityObjectBase; otherwise every Notify and Raise method does
/// nothing.
/// </summary>
private SecurityObjectBase eventSink=null;

public XmlSignatureProcessor(object owner,object context):base(owner,context){
if(owner is SecurityObjectBase){
eventSink=(SecurityObjectBase)owner;
}
// An EdiException thrown by Initialize is swallowed so construction still completes; other
// exceptions propagate.
try{
Initialize();
}catch(EdiException){
}
isFinalized=false;
}

public ObjectList GetSignatureList(){
ObjectList a=signature.referenceList;
return a;
}

public KeyMaterial GetCurrentSignature(){
KeyMaterial a=this.currentSignature;
return a;
}

public void SetCurrentSignature(KeyMaterial a){
this.currentSignature=a;
}

public KeyMaterial GetKeyInfo(){
KeyMaterial a=keyInfo;
return a;
}

public void SetKeyInfo(KeyMaterial a){
keyInfo=a;
}

public byte[] GetKeyBytes(){
byte[] a= keyBytes.dlv();
return a;
}

/// <summary>
/// Each named setting is read when q.dlz() is true and written otherwise. Reads return the value as
/// a string; writes return "". Names not listed here are handled by the base class.
/// </summary>
protected internal override string ReadSettingValue(ConfigItem q){
string result="";
if(q.dCh("SignatureID")){
if(q.dlz()){
result=GetDigestAlgorithm();
}else{
SetDigestAlgorithm(q.dSd());
}
}else if(q.dCh("SignatureXML")){
if(q.dlz()){
result=GetCanonicalXml();
}else{
SetCanonicalXml(q.dSd());
}
}else if(q.dCh("KeyInfoXML")){
if(q.dlz()){
result=signature.signatureValidator.y.y();
}else{
signature.signatureValidator.y.dRo(q.dSd());
}
}else if(q.dCh("KeyName")){
if(q.dlz()){
result=signature.signatureValidator.I.y();
}else{
signature.signatureValidator.I.dRo(q.dSd());
}
}else if(q.dCh("SignatureRelationship")){
if(q.dlz()){
result=signatureRelationship+"";
}else{
signatureRelationship=q.dSg();
}
}else if(q.dCh("SignerCertCount")&&q.dlz()){
result= signature.signatureValidator.P.r()+"";
}else if(q.dCh("SignerCertEncoded")&&q.dlz()){
int index= q.dlp();
// An index below 0, or at or past the certificate count, yields "" instead of an error.
if((index<0)||(index>=signature.signatureValidator.P.r())){
result="";
}else{
result=signature.signatureValidator.P.dCh(index);
}
}else if(q.dCh("WSTrustXMLSig")){
if(q.dlz()){
result=signature.skipEnvelopedTransform+"";
}else{
signature.skipEnvelopedTransform= q.dSi();
}
}else{
result= base.ReadSettingValue(q);
}
return result;
    }

        public override void NotifyStatus(int a, string u)
        {
            if (this.eventSink != null)
                this.eventSink.JY(a, u);
        }
        public virtual void RaiseSignatureInfoEvent(string ImplName, bool IsSelfContained)
        {
            if (this.eventSink != null)
                this.eventSink.Ja(ImplName, IsSelfContained);
        }
        public override void NotifyMessage(string ImplName)
        {
            if (this.eventSink != null)
                this.eventSink.dNa(ImplName);
        }
        public override void NotifyBlockProgress(long nNumBytes, int ref_id, int ref_count, bool[] u)
        {
            if (this.eventSink != null)
                this.eventSink.kp(nNumBytes, ref_id, ref_count, u);
        }
        public int GetSignatureNumber()
        {
            int a = n(signature.canonicalizationAlgorithm.y());
            return a;
        }

        public string GetSignatureMethod()
        {
            string a = signature.signatureAlgorithm.y();
            return a;
        }

        public string GetDigestAlgorithm()
        {
            string a = signature.signatureId.y();
            return a;
        }

        public string GetCanonicalXml()
        {
            string a = signature.signedInfoXml.y();
            return a;
        }

        public string GetBaseUri()
        {
            string a = this.baseUri.y();
            return a;
        }

        public void SetSignatureCount(int n)
        {
            j(n, ((TraceWriterBase)this).p);
            signature.canonicalizationAlgorithm.dRo(((TraceWriterBase)this).p.y());
        }

        public void SetSignatureMethod(string a)
        {
            signature.signatureAlgorithm.dRo(a);
        }

        public void SetDigestAlgorithm(string a)
        {
            signature.signatureId.dRo(a);
        }

        public void SetCanonicalXml(string a)
        {
            signature.signedInfoXml.dRo(a);
        }

        public void SetBaseUri(string a)
        {
            this.baseUri.dRo(a);
        }

        public void SetKeyBytes(byte[] s)
        {
            this.keyBytes.dCl(s);
        }

        #region Initialization

        public override void Initialize()
        {
            base.Initialize();
            this.operationState = 1;
            this.signatureRelationship = 0;
            // Missing buffers are recreated and existing ones emptied, so Initialize resets the
            // instance between operations; the base URI always restarts as "/".
            if (this.signature == null)
                this.signature = new XmlSignatureProcessor2();
            if (this.signatureElements == null)
                this.signatureElements = new StringList();
            if (this.keyBytes == null)
                this.keyBytes = new ByteBuffer();
            if (this.baseUri == null)
                this.baseUri = new TextBuffer();
            this.signatureElements.y();
            this.keyBytes.dSm();
            P(2);
            this.signature.ResetState();
            this.signature.K(((TraceWriterBase)this).V());
            this.baseUri.dRo("/");
        }

        #endregion
        #region Signature Creation

        public void SignXml()
        {
            this.operationState = 2;
            ((TraceWriterBase)this).w("Starting to sign XML.");
            bool u = false;
            try
            {
                // When no references are configured, one default XmlReference is added for this
                // call only and removed again in finally, so the caller's list is left empty.
                u = signature.referenceList.Count == 0;
                if (u)
                {
                    XmlReference t = new XmlReference();
                    signature.referenceList.Add(t);
                }
                if (hjh != null || hjj)
                {
                    TextBuffer h = new TextBuffer();
                    M(h);
                    V(h.y());
                }
                U(0, 100, 0, 0);
                // The order matters: digests must exist before SignedInfo is built, and
                // SignedInfo, including key info, must exist before the signature element is
                // appended.
                CreateReferences();
                FinalizeSignedInfo();
                AppendSignatureElement();
                U(0, 100, 100, 0);
            }
            finally
            {
                ((TraceWriterBase)this).w("Finished signing XML.");
                // The state is reset even when signing throws, so a failed call leaves the
                // instance idle.
                operationState = 0;
                if (u)
                    signature.referenceList.Clear();
                ((TraceWriterBase)this).G(((IDataValueAccessor)this).r());
                V("");
            }
        }

        #endregion
        #region Signature Verification

        public void VerifySignatures()
        {
            this.operationState = 1;
            ((TraceWriterBase)this).w("Starting to verify signature(s).");
            base.r();
            try
            {
                if (hjh != null || hjj)
                {
                    TextBuffer h = new TextBuffer();
                    M(h);
                    V(h.y());
                }
                U(0, 100, 0, 0);
                FindSignatures();
                U(50, 95, 0, 0);
                int i = 0;
                // Each signature gets an equal slice of 50 to 95 for dlo and dlp; with three
                // signatures, integer division gives 50 to 65, 65 to 80 and 80 to 95.
                for (; i < signatureElements.r(); i++)
                {
                    int p = 50 + (((95 - 50) * (i + 0)) / signatureElements.r());
                    int q = 50 + (((95 - 50) * (i + 1)) / signatureElements.r());
                    ((TraceWriterBase)this).w(eq("Verifying signature {0}:", i));
                    dlo(p);
                    dlp(q);
                    // A failing signature throws out of the loop, so later signatures are not
                    // checked.
                    VerifySignature(signatureElements.dCh(i));
                }
                U(50, 95, 100, 0);
                U(0, 100, 100, 0);
            }
            finally
            {
                ((TraceWriterBase)this).w("Finished verify signature(s).");
                operationState = 0;
                ((TraceWriterBase)this).G(((IDataValueAccessor)this).r());
                V("");
            }
        }

        private void FindSignatures()
        {
            SignatureElementFinder h = new SignatureElementFinder();
            t(5);
            U(45);
            h.K(((TraceWriterBase)this).V());
            h.jl(this);
            h.CollectSignatureElements(signatureElements);
            // Finding no signature is an error (606) rather than an empty success.
            if (signatureElements.r() == 0)
                throw new EdiException(606, "Cannot find a valid signature in the XML document.");
        }

        private void VerifySignature(string g)
        {
            int ref_from, ref_to;
            ref_from = ((TraceWriterBase)this).U();
            ref_to = ((TraceWriterBase)this).r();
            // Each signature is parsed into a fresh KeyMaterial. That key replaces
            // currentSignature only when signatureValidator.Y is true; otherwise the earlier key,
            // or an empty one, is kept.
            if (this.currentSignature == null)
                this.currentSignature = new KeyMaterial();
            KeyMaterial n;
            n = new KeyMaterial();
            signature.ResetFields(true);
            q("");
            signature.signedInfoXml.dRo(g);
            eA(10, 0);
            signature.ParseSignatureElement(this, n);
            eA(30, 0);
            if (signature.signatureValidator.Y)
                this.currentSignature = n;
            // The event fires before any digest or value check, so an override such as
            // AssertionIdAssigner can change the reference URIs and the key that will be verified.
            e("Firing SignatureInfo event.");
            this.RaiseSignatureInfoEvent(GetDigestAlgorithm(), signature.signatureValidator.Y);
            e("SignatureInfo event has returned. The current references are:");
            signature.LogReferences();
            // These are the 35% and 65% points between the values U() and r() returned at entry;
            // for 50 and 65 they are 55 and 59 after integer division. The full range is restored
            // before the value check.
            t(ref_from + (((ref_to - ref_from) * 35 / 100)));
            U(ref_from + (((ref_to - ref_from) * 65 / 100)));
            VerifyReferences();
            t(ref_from);
            U(ref_to);
            VerifySignatureValue();
        }

        private void VerifyReferences()
        {
            ((TraceWriterBase)this).w("Verifying digest value for all references.");
            ReferenceDigestProcessor h = new ReferenceDigestProcessor();
            h.K(((TraceWriterBase)this).V());
            h.jl(this);
            h.VerifyDigests(signature, base.V(), U());
            ((TraceWriterBase)this).w("Finished verifying digest value for all references.");
        }

        private void VerifySignatureValue()
        {
            ((TraceWriterBase)this).w("Starting to verify signature value.");
            CryptoCore t = new CryptoCore(null,new Object());
            CryptoEngine s = new CryptoEngine(null,new Object());
            CertificateFactory o = new CertificateFactory(null,new Object());
            DigestEngine h = new DigestEngine(null,new Object());
            TextBuffer u = new TextBuffer();
            C14nBase q = new C14nBase();
            int real_sa = -1;
            eA(70, 0);
            q.K(((TraceWriterBase)this).V());
            // SignedInfo is canonicalized with the signature's canonicalization algorithm and
            // inclusive namespace prefixes, and the resulting text is what the signature value is
            // checked against.
            q.O(signature.canonicalizationAlgorithm.y(), "SignedInfo", base.V(), U(), signature.inclusiveNamespacesPrefixes.y());
            q.f(this.signature.signedInfoXml.y(), true);
            u.dRo(q.b());
            string sa = this.signature.signatureAlgorithm.y();
            byte[] m, n;
            // The algorithm name selects an engine: real_sa 0 for the RSA names on CryptoCore, 1
            // for DSA-SHA1 on CryptoEngine, 2 for HMAC-SHA1 on DigestEngine and 3 for the ECDSA
            // names on CertificateFactory. Any other name fails with 602.
            if (TraceWriterBase.s(sa, "RSA-SHA256"))
            {
                t.M(2);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "RSA-SHA1"))
            {
                t.M(0);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "RSA-SHA224"))
            {
                t.M(1);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "RSA-SHA384"))
            {
                t.M(3);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "RSA-SHA512"))
            {
                t.M(4);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "RSA-MD5"))
            {
                t.M(7);
                real_sa = 0;
            }
            else if (TraceWriterBase.s(sa, "DSA-SHA1"))
            {
                s.q(0);
                real_sa = 1;
            }
            else if (TraceWriterBase.s(sa, "HMAC-SHA1"))
            {
                real_sa = 2;
            }
            else if (TraceWriterBase.s(sa, "ECDSA-SHA1"))
            {
                o.D(0);
                real_sa = 3;
            }
            else if (TraceWriterBase.s(sa, "ECDSA-SHA224"))
            {
                o.D(1);
                real_sa = 3;
            }
            else if (TraceWriterBase.s(sa, "ECDSA-SHA256"))
            {
                o.D(2);
                real_sa = 3;
            }
            else if (TraceWriterBase.s(sa, "ECDSA-SHA384"))
            {
                o.D(3);
                real_sa = 3;
            }
            else if (TraceWriterBase.s(sa, "ECDSA-SHA512"))
            {
                o.D(4);
                real_sa = 3;
            }
            else
                throw new EdiException(602, ee("Signature algorithm '{0}' is not supported.", sa));
            m = ByteConverter.sg(u.y());
            n = ByteConverter.D(signature.signatureValue.y());
            // Only the RSA and DSA paths require D to accept currentSignature first, failing with
            // 611 otherwise; the ECDSA path passes the key on without that test.
            if ((real_sa == 0) || (real_sa == 1))
            {
                if (D(this.currentSignature) == false)
                    throw new EdiException(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
            }
            if (real_sa == 0)
            {
                t.xM(this.currentSignature);
                t.r(n);
                t.O(m);
                if (t.bj() == false)
                    throw new EdiException(604, "Failed to verify signature using SignerCert.");
            }
            else if (real_sa == 1)
            {
                s.t(this.currentSignature);
                s.r(n);
                s.H(m);
                if (s.xM() == false)
                    throw new EdiException(604, "Failed to verify signature using SignerCert.");
            }
            else if (real_sa == 3)
            {
                o.sh(this.currentSignature);
                o.s(n);
                o.f(m);
                if (o.HO() == false)
                    throw new EdiException(604, "Failed to verify signature using SignerCert.");
            }
            else
            {
                TextBuffer u2;
                u2 = new TextBuffer();
                h.K(false);
                h.G(11);
                h.j(m);
                // HMAC uses keyBytes instead of currentSignature. With no key bytes it fails with
                // 604; otherwise the computed result, converted to text, must satisfy dTW against
                // the stored signature value.
                if (this.keyBytes.dSd() <= 0)
                    throw new EdiException(604, "Failed to verify signature.");
                h.b(this.keyBytes.dlv());
                h.dRg();
                u2.dRo(ByteConverter.sk(ByteConverter.Yz(h.dkz(), false)));
                if (u2.dTW(signature.signatureValue.y()) == false)
                    throw new EdiException(604, "Failed to verify signature.");
            }
            ((TraceWriterBase)this).w("Finished verifying signature value.");
            eA(90, 0);
        }
        #endregion
        #region SignedInfo

        private void CreateReferences()
        {
            ReferenceDigestProcessor h = new ReferenceDigestProcessor();
            t(5);
            U(45);
            h.K(((TraceWriterBase)this).V());
            h.jl(this);
            h.CalculateDigests(signature, base.V(), U());
        }

        private void FinalizeSignedInfo()
        {
            U(50, 70, 0, 0);
            AddKeyInfo();
            signature.BuildSignatureXml();
            U(50, 70, 100, 0);
        }

        #endregion
        #region Key Info

        private void AddKeyInfo()
        {
            // With no keyInfo, nothing is added. Otherwise its text goes to validator field D when
            // dTQ finds "<X509Data>", and to K otherwise.
            if (this.keyInfo != null)
            {
                TextBuffer u;
                u = new TextBuffer();
                u.dRp(this.keyInfo.O(false));
                u.JA("\r\n", "");
                if (u.dTQ("<X509Data>"))
                {
                    signature.signatureValidator.D.dRo(u.y());
                }
                else
                {
                    signature.signatureValidator.K.dRo(u.y());
                }
            }
        }
        #endregion
        #region Signature

        private void AppendSignatureElement()
        {
            SignatureElementAppender u;
            u = new SignatureElementAppender();
            t(75);
            U(95);
            this.dlz(true);
            u.K(((TraceWriterBase)this).V());
            u.jl(this);
            u.AppendSignature(this, baseUri.y(), signatureRelationship, base.V(), U(), signature, this.keyInfo, keyBytes);
        }
        #endregion
    }

    internal sealed class AssertionIdAssigner:XmlSignatureProcessor{
internal int processingMode;
internal FederatedTokenClient assertionSource;

/// <summary>
/// processingMode is assigned only after the base constructor has already run Initialize.
/// </summary>
public AssertionIdAssigner(object owner,object context,int mode):base(owner,context){
processingMode=mode;
}

public void SetAssertionSource(FederatedTokenClient a)
        {
            this.assertionSource = a;
        }
        public override void RaiseSignatureInfoEvent(string u, bool ac)
        {
            int h = 0;
            for (; h < GetSignatureList().Count; h++)
            {
                XmlReference n = (XmlReference)GetSignatureList()[h];
                if (processingMode == 0)
                    n.SetUri(("@AssertionID=" + ByteConverter.ap(n.GetTypeUri(), 1)));
                else if (processingMode == 1)
                    n.SetUri(("@ID=" + ByteConverter.ap(n.GetTypeUri(), 1)));
            }
            // The assertion source's output key, when present, replaces whatever key the parsed
            // signature supplied.
            if ((assertionSource != null) && (assertionSource.GetOutputKey() != null))
                SetCurrentSignature(assertionSource.GetOutputKey());
        }
    }
}
