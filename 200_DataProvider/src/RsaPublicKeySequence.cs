/*
 * Encodes and decodes a SEQUENCE of two big integers, modulus then exponent. Decode returns the
 * offset reached if either one is incomplete. SubjectPublicKeyInfo2 builds it for
 * 1.2.840.113549.1.1.1 keys.
 */
namespace DataProvider {
internal sealed class RsaPublicKeySequence :BerNode
{

	internal BigIntegerField ModulusField=new BigIntegerField()
;

	internal BigIntegerField ExponentField=new BigIntegerField()
;


public RsaPublicKeySequence()
{
	p=48;

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
ModulusField.Encode(c);
ExponentField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=ModulusField.DecodeTagged(a,c);
if(ModulusField.fsk){
c=ExponentField.DecodeTagged(a,c);
if(ExponentField.fsk){
c=d(a,c);
return(c);
}
}
return(c);
}
}
}
