/*
 * Encodes and decodes a SEQUENCE of a VersionInteger, an EntrySequence and a
 * ContextTaggedSequence, in that order. The constructor that takes a sink passes it down to the
 * ContextTaggedSequence so its content streams out. The class is not sealed, and
 * ExtendedSignedDataBody reuses these fields.
 */
namespace DataProvider {
internal class SignedDataBody :BerNode
{

	internal ContextTaggedSequence SignedContentField;

	internal VersionInteger DigestAlgorithmsField=new VersionInteger()
;

	internal EntrySequence EncapsulatedContentField=new EntrySequence()
;


public SignedDataBody()
{
	p=48;
	SignedContentField=new ContextTaggedSequence();

}

public SignedDataBody(OutputSink a)
{
	p=48;
	SignedContentField=new ContextTaggedSequence(a);

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
DigestAlgorithmsField.Encode(c);
EncapsulatedContentField.Encode(c);
SignedContentField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=DigestAlgorithmsField.DecodeTagged(a,c);
if(DigestAlgorithmsField.fsk){
c=EncapsulatedContentField.DecodeTagged(a,c);
if(EncapsulatedContentField.fsk){
c=SignedContentField.DecodeTagged(a,c);
if(SignedContentField.fsk){
c=d(a,c);
return(c);
}
}
}
return(c);
}
}
}
