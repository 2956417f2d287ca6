/*
 * Encodes and decodes a SEQUENCE made of a null-type element, a certificate choice and an
 * octet-string content. The constructor that takes a sink streams the content into it under tag
 * 160; the plain constructor keeps the bytes and uses tag 128.
 */
namespace DataProvider {
internal sealed class ContextTaggedSequence :BerNode
{

	internal BerOctetStream ContentField;

	internal EmptyTaggedObject VersionSequence=new EmptyTaggedObject()
;

	internal CertificateChoice CertificateSetField=new CertificateChoice()
;


public ContextTaggedSequence()
{
	p=48;
	ContentField=new BerOctetStream();
	ContentField.Y(128);

}

public ContextTaggedSequence(OutputSink a)
{
	p=48;
	ContentField=new BerOctetStream(a);
	ContentField.Y(160);

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
VersionSequence.Encode(c);
CertificateSetField.Encode(c);
ContentField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
// Each element starts only after the one before it is complete. Otherwise the offset reached is
// returned.
c=VersionSequence.DecodeTagged(a,c);
if(VersionSequence.fsk){
c=CertificateSetField.DecodeTagged(a,c);
if(CertificateSetField.fsk){
c=ContentField.DecodeTagged(a,c);
if(ContentField.fsk){
c=d(a,c);
return(c);
}
}
}
return(c);
}
}
}
