/*
 * A SEQUENCE of a SignerInfoSequence, an AlgorithmIdentifier and a BitStringField. When
 * RawEncoding is not null, Encode writes those bytes instead of rebuilding the value from the
 * fields.
 */
namespace DataProvider {
internal sealed class SignerInfo2 :BerNode
{

	internal SignerInfoSequence SignerInfoSequence=new SignerInfoSequence()
;

	internal AlgorithmIdentifier DigestAlgorithmField=new AlgorithmIdentifier()
;

	internal BitStringField SignatureAlgorithmField=new BitStringField()
;
internal byte[] RawEncoding=null;


public SignerInfo2()
{
	p=48;

}

public override void Encode(BerWriter a)
{
BerWriter c;
if(RawEncoding!=null){
a.z(RawEncoding);
return;
}
c=new BerWriter();
SignerInfoSequence.Encode(c);
DigestAlgorithmField.Encode(c);
SignatureAlgorithmField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
// The fields are decoded in order, and an incomplete one returns the offset reached so decoding
// can resume there.
c=SignerInfoSequence.DecodeTagged(a,c);
if(SignerInfoSequence.fsk){
c=DigestAlgorithmField.DecodeTagged(a,c);
if(DigestAlgorithmField.fsk){
c=SignatureAlgorithmField.DecodeTagged(a,c);
if(SignatureAlgorithmField.fsk){
c=d(a,c);
return(c);
}
}
}
return(c);
}
}
}
