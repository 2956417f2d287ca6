/*
 * A SEQUENCE of a VersionInteger, a SignerInfo2 and an ImplicitBoolean, written and read in that
 * order. Decode returns the offset reached as soon as one element is incomplete, and closes the
 * sequence only after all three are done.
 */
namespace DataProvider {
internal sealed class SignerInfoRecord :BerNode
{

	internal VersionInteger VersionField=new VersionInteger()
;

	internal SignerInfo2 SignerInfoField=new SignerInfo2()
;

	internal ImplicitBoolean UnsignedAttributesField=new ImplicitBoolean()
;


public SignerInfoRecord()
{
	p=48;

}
public override void Encode(BerWriter a)
{
BerWriter g=new BerWriter();
VersionField.Encode(g);
SignerInfoField.Encode(g);
UnsignedAttributesField.Encode(g);
g.m(p);
a.A(g.UC());
}


protected internal  override int Decode(byte[] a,int g)
{
g=VersionField.DecodeTagged(a,g);
if(VersionField.fsk){
g=SignerInfoField.DecodeTagged(a,g);
if(SignerInfoField.fsk){
g=UnsignedAttributesField.DecodeTagged(a,g);
if(UnsignedAttributesField.fsk){
g=d(a,g);
return(g);
}
}
}
return(g);
}
}
}
