/*
 * Encodes and decodes a SEQUENCE that may open with a [0] (160) version, followed by six required
 * elements and then up to three optional sets [1], [2] and [3] (161 to 163). Decode can stop at
 * any point and be called again. versionStarted and the three checked flags keep decisions already
 * taken from tag bytes, so a resumed call does not test them again. The optional sets start
 * absent.
 */
namespace DataProvider {
internal sealed class SignerInfoSequence :BerNode
{

	internal ExplicitTaggedValue VersionSequence=new ExplicitTaggedValue(160)
;

	internal SignerIdentifier SignerIdentifierField=new SignerIdentifier()
;

	internal AlgorithmIdentifier DigestAlgorithmField=new AlgorithmIdentifier()
;

	internal AttributeSet SignedAttributesField=new AttributeSet()
;

	internal SerialAndIssuerPair SignatureAlgorithmField=new SerialAndIssuerPair()
;

	internal AttributeSet SignatureField=new AttributeSet()
;

	internal SubjectPublicKeyInfo2 UnsignedAttributesField=new SubjectPublicKeyInfo2()
;

	internal ImplicitBoolean SignedAttributeSet=new ImplicitBoolean()
;

	internal ImplicitBoolean UnsignedAttributeSet=new ImplicitBoolean()
;

	internal ImplicitBoolean SignatureSet=new ImplicitBoolean()
;
private bool signedAttributeSetChecked=false;
private bool versionStarted=false;
private bool unsignedAttributeSetChecked=false;
private bool signatureSetChecked=false;


public SignerInfoSequence():base()
{
p=48;
this.SignedAttributeSet.Y(161);
UnsignedAttributeSet.Y(162);
SignatureSet.Y(163);
this.SignedAttributeSet.U(false);
UnsignedAttributeSet.U(false);
SignatureSet.U(false);
VersionSequence.InnerValue=new VersionInteger();

}

public override void Encode(BerWriter a)
{
BerWriter g=new BerWriter();
if(VersionSequence.O){
VersionSequence.Encode(g);
}
SignerIdentifierField.Encode(g);
DigestAlgorithmField.Encode(g);
SignedAttributesField.Encode(g);
SignatureAlgorithmField.Encode(g);
SignatureField.Encode(g);
UnsignedAttributesField.Encode(g);
g.m(p);
if(this.SignedAttributeSet.K()){
this.SignedAttributeSet.Y(161);
this.SignedAttributeSet.Encode(g);
}
if(UnsignedAttributeSet.K()){
UnsignedAttributeSet.Y(162);
UnsignedAttributeSet.Encode(g);
}
if(SignatureSet.K()){
SignatureSet.Y(163);
SignatureSet.Encode(g);
}
a.A(g.UC());
}


protected internal  override int Decode(byte[] a,int g)
{
if(g>=a.Length){
return(g);}
// Once the version has started, it has to go on decoding in later calls even though g is then past
// its 160 tag, hence versionStarted.
if(versionStarted||(this.x(a,g)==160)){
versionStarted=true;
g=VersionSequence.DecodeTagged(a,g);
if(!VersionSequence.fsk){
return(g);}
}
else{
// Without a leading 160 the version is marked absent, but only if it has not already completed.
if(!VersionSequence.fsk){
VersionSequence.U(false);
}
}
g=SignerIdentifierField.DecodeTagged(a,g);
if(SignerIdentifierField.fsk){
g=DigestAlgorithmField.DecodeTagged(a,g);
if(DigestAlgorithmField.fsk){
g=SignedAttributesField.DecodeTagged(a,g);
if(SignedAttributesField.fsk){
g=SignatureAlgorithmField.DecodeTagged(a,g);
if(SignatureAlgorithmField.fsk){
g=SignatureField.DecodeTagged(a,g);
if(SignatureField.fsk){
g=UnsignedAttributesField.DecodeTagged(a,g);
if(UnsignedAttributesField.fsk){
if(!(signedAttributeSetChecked)){
// Each optional set needs a byte at g to test. With none, g is returned and the test runs on a
// later call, for example when the buffer ends right after the required elements.
if(g>=a.Length){
return(g);}
this.CheckSignedAttributeSet(a,g);}
if(this.SignedAttributeSet.K()){
g=this.SignedAttributeSet.DecodeTagged(a,g);}
if(!unsignedAttributeSetChecked){
if(g>=a.Length){
return(g);}
CheckUnsignedAttributeSet(a,g);}
if(UnsignedAttributeSet.K()){
g=UnsignedAttributeSet.DecodeTagged(a,g);}
if(!signatureSetChecked){
if(g>=a.Length){
return(g);}
CheckSignatureSet(a,g);}
if(SignatureSet.K()){
g=SignatureSet.DecodeTagged(a,g);}
g=d(a,g);
return(g);
}
}
}
}
}
}
return(g);
}

/// <summary>
/// Only switches the set on; when the tag differs, the off state set in the constructor stays.
/// </summary>
private void CheckSignedAttributeSet(byte[] a,int g)
{
if((this.x(a,g)==161)){
this.SignedAttributeSet.U(true);}
signedAttributeSetChecked=true;}

private void CheckUnsignedAttributeSet(byte[] a,int g)
{
if((this.x(a,g)==162)){
UnsignedAttributeSet.U(true);}
unsignedAttributeSetChecked=true;}

private void CheckSignatureSet(byte[] a,int g)
{
if((this.x(a,g)==163)){
SignatureSet.U(true);}
signatureSetChecked=true;}
}
}
