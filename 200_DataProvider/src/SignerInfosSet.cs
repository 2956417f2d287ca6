/*
 * A SEQUENCE of a SignerInfoRecord, a DigestAlgorithmIdentifier and a BitStringField, kept in that
 * order by both Encode and Decode. Decode returns the offset reached whenever an element is
 * incomplete, so it can be called again from there.
 */
namespace DataProvider {
internal sealed class SignerInfosSet :BerNode
{

	internal SignerInfoRecord SignerInfoRecordField=new SignerInfoRecord()
;

	internal DigestAlgorithmIdentifier DigestAlgorithmSetField=new DigestAlgorithmIdentifier()
;

	internal BitStringField CertificateSetField=new BitStringField()
;


public SignerInfosSet()
{
	p=48;

}
public override void Encode(BerWriter a)
{
BerWriter g=new BerWriter();
SignerInfoRecordField.Encode(g);
DigestAlgorithmSetField.Encode(g);
CertificateSetField.Encode(g);
g.m(p);
a.A(g.UC());
}


protected internal  override int Decode(byte[] a,int g)
{
g=SignerInfoRecordField.DecodeTagged(a,g);
if(SignerInfoRecordField.fsk){
g=DigestAlgorithmSetField.DecodeTagged(a,g);
if(DigestAlgorithmSetField.fsk){
g=CertificateSetField.DecodeTagged(a,g);
if(CertificateSetField.fsk){
g=d(a,g);
return(g);
}
}
}
return(g);
}
}
}
