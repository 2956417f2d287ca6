/*
 * Streams the content of a BER value into OutputStreamTarget one chunk at a time through
 * Asn1Reader, and adds each chunk's size to TotalLength. Encoding is refused with ArchiveException
 * 702. contentLength is -2 until the header has been read, and then holds the length, or -1 for
 * the indefinite form.
 */
namespace DataProvider {
using System;
internal sealed class CompressedDataContent :BerPrimitive
{
internal OutputSink OutputStreamTarget=null;
internal int TotalLength=0;
private long contentLength=-2L;
private long bytesRead=0L;

// Ctors 

public CompressedDataContent(OutputSink a)
{
	p=4;
	OutputStreamTarget=a;
	this.TotalLength=0;
}

// Methods 


public override int DecodeTagged(byte[] a,int c)
{
if(fsk){
return(c);}
Asn1Reader i=new Asn1Reader(a,c);
// If reading the header fails, c is returned unchanged so the header can be read again on a later
// call.
if(contentLength==-2){
try{
i.ReadTag();
contentLength=i.ReadLength();
}
catch(System.Exception){
return(c);
}
}
if(contentLength==-1){ //indefinite length
while(!i.AtEndOfContents()){
try{
c=i.Position();
byte[] n=i.ReadContent();
TotalLength+=n.Length;
OutputStreamTarget.Qh(n,0,n.Length);
}
catch(System.Exception){
return(c);
}
}
fsk=true;
// The indefinite form ends with a two-byte end-of-contents marker, hence +2.
return(i.Position()+2);}
else{
while(bytesRead<contentLength){
try{
c=i.Position();
byte[] n=i.ReadContent();
// bytesRead counts encoded bytes, chunk headers included, so that it matches contentLength.
bytesRead+=i.Position()-c;
TotalLength+=n.Length;
OutputStreamTarget.Qh(n,0,n.Length);
}
catch(System.Exception){
return(c);
}
}
fsk=true;
return(i.Position());
}
}

public override void Encode(BerWriter a)
{
throw new ArchiveException(702,
"CompressedDataContent.append() is not supported.");
}
}
}
