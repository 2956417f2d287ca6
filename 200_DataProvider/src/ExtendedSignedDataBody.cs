/*
 * Extends SignedDataBody with two optional elements, [1] (161) and [2] (162), placed around
 * SignerAttributesField after the three base fields. Decode reads the fields in order and can be
 * re-entered. The two checked flags record that the presence of an optional element was already
 * decided from its tag, so a resumed call does not test it again.
 */
namespace DataProvider {
internal sealed class ExtendedSignedDataBody :SignedDataBody
{

	internal ExplicitBoolean SignedAttributesField=new ExplicitBoolean()
;

	internal BerPrimitive  SignerAttributesField=new BerPrimitive ()
;

	internal ImplicitBoolean UnsignedAttributesField=new ImplicitBoolean()
;
private bool signedAttributesChecked=false;
private bool unsignedAttributesChecked=false;


public ExtendedSignedDataBody():base()
{
// Both optional elements start switched off and are turned on in Decode only when their tag is
// seen.
SignedAttributesField.U(false);
((BerNode)SignedAttributesField).p=161;
UnsignedAttributesField.U(false);
UnsignedAttributesField.p=162;

}

public ExtendedSignedDataBody(OutputSink a):base(a)
{
SignedAttributesField.U(false);
((BerNode)SignedAttributesField).p=161;
UnsignedAttributesField.U(false);
UnsignedAttributesField.p=162;

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
DigestAlgorithmsField.Encode(c);
EncapsulatedContentField.Encode(c);
base.SignedContentField.Encode(c);
if(SignedAttributesField.K()){
SignedAttributesField.Y(161);
SignedAttributesField.Encode(c);
}
SignerAttributesField.Encode(c);
if(UnsignedAttributesField.K()){
UnsignedAttributesField.Y(162);
UnsignedAttributesField.Encode(c);
}
c.m(base.p);a.A(
c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=DigestAlgorithmsField.DecodeTagged(a,c);
if(DigestAlgorithmsField.fsk){
c=EncapsulatedContentField.DecodeTagged(a,c);
if(EncapsulatedContentField.fsk){
c=base.SignedContentField.DecodeTagged(a,c);
if(base.SignedContentField.fsk){
// Presence can only be judged once a byte exists at c, so with none left c is returned and the
// test waits for a later call.
if(!signedAttributesChecked){
if(c>=a.Length){
return(c);}
CheckSignedAttributes(a,c);}
if(SignedAttributesField.K()){
c=SignedAttributesField.DecodeTagged(a,c);}
c=SignerAttributesField.DecodeTagged(a,c);
if(SignerAttributesField.fsk){
// At the end of the buffer, the [2] element is not looked for and the sequence is closed right
// away.
if(c<a.Length){
if(!unsignedAttributesChecked){
this.CheckUnsignedAttributes(a,c);}
if(UnsignedAttributesField.K()){
c=UnsignedAttributesField.DecodeTagged(a,c);}
}
c=d(a,c);
return(c);}
}
}
}
return(c);
}

/// <summary>
/// Turns the [1] element on or off depending on whether the value at c equals 161, and records that
/// the test was made.
/// </summary>
protected internal void CheckSignedAttributes(byte[] a,int c)
{
if(this.x(a,c)==161){
SignedAttributesField.U(true);}
else{
SignedAttributesField.U(false);}
signedAttributesChecked=true;}

protected internal void CheckUnsignedAttributes(byte[] a,int c)
{
if(this.x(a,c)==162){
UnsignedAttributesField.U(true);}
else{
UnsignedAttributesField.U(false);}
unsignedAttributesChecked=true;}
}
}
