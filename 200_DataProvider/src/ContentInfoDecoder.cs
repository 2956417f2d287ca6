/*
 * Decodes a SEQUENCE of a content type OID followed by an optional [0] content. The decoder for
 * the content is chosen from a fixed table of OIDs, and the OutputSink is passed to those decoders
 * that accept one. Decoding can stop and resume: the type is skipped once its fsk is set, and the
 * chosen decoder is kept. An unlisted OID throws ArchiveException 224.
 */
namespace DataProvider {
using System;
internal sealed class ContentInfoDecoder :BerNode
{

	private OutputSink outputSink;

	internal EmptyTaggedObject ContentTypeField=new EmptyTaggedObject()
;

	internal ExplicitTaggedValue ContentField=new ExplicitTaggedValue(160)
;
internal BerNode ContentDecoder=null;


public ContentInfoDecoder()
{
	p=48;

}

public ContentInfoDecoder(OutputSink a)
{
	outputSink=a;
	p=48;

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
ContentTypeField.Encode(c);
if(ContentField.K()){ContentField.Encode(c);}
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
if(!(ContentTypeField.fsk)){
c=ContentTypeField.DecodeTagged(a,c);
if(!(ContentTypeField.fsk)){
return(c);}
}
int g=(((BerNode)ContentTypeField).m+ContentTypeField.t);
// Here, when no decoder exists yet and the next two bytes are zero, the content is taken as
// absent. With fewer than two bytes left, c is returned to wait for more data.
if(s){ //this bit has been decoded


if(c+1>=a.Length){
return(c);
}
if((ContentDecoder==null)&&(this.x(a,c)==0)&&(this.x(a,c+1)==0)){
//zero length
ContentField.U(false);
}
}
else{
// In the other branch, the content is marked absent when g, the content type's m plus t, reaches
// this sequence's t.
if(g>=t){
ContentField.U(false);}
}
if(ContentField.K()){
// The decoder is created once and stays in ContentDecoder, so a resumed call continues in the same
// object.
if(ContentDecoder==null){
	if(ContentTypeField.fsl.Equals("1.2.840.113549.1.7.3")){ContentDecoder=new SignedDataBody(outputSink);}
		else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.7.2")){ContentDecoder=new SignedData(outputSink);}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.7.1")){ContentDecoder=new BerOctetStream(outputSink);}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.9.16.1.9")){ContentDecoder=new SignedContent(outputSink);}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.9.16.0.11")){ContentDecoder=new CompressedDataContent(outputSink);}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.7.6")){ContentDecoder=new VersionedSet();}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.9.16.1.4")){ContentDecoder=new Certificate();}
	else if(ContentTypeField.fsl.Equals("1.3.6.1.5.5.7.12.3")){ContentDecoder=new PrimitiveOctetString();}
	else if(ContentTypeField.fsl.Equals("1.2.840.113549.1.9.16.1.23")){ContentDecoder=new ExtendedSignedDataBody(outputSink);}
	else{throw new ArchiveException(224,
	"Unrecognized Content-Type object identifier "
	+ContentTypeField.fsl);}
}

if(!(ContentField.fsk)){
c=ContentField.DecodeWithValue(a,c,ContentDecoder);
if(!(ContentField.fsk)){
return(c);}
}
}
else{
if((ContentField.K())&&(!(ContentField.fsk))){
return(c);}
}
c=d(a,c);
return(c);
}
}
}
