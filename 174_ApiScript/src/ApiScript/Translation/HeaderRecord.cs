/*
 * Writes the id, length, payload and checksum sections in that order into a scratch buffer, then
 * passes d.cn() to the caller's buffer; reading takes the sections back in the same order.
 */
namespace ApiScript.Translation{
internal sealed class HeaderRecord:RecordBase{

internal IdSection Id=new IdSection();
internal LengthSection Length=new LengthSection();
internal PayloadSection Payload=new PayloadSection();
internal ChecksumSection Checksum=new ChecksumSection();

public HeaderRecord()
{
W=48;
Checksum.W=160;
}

public override void Serialize(WriteBuffer c)
{
WriteBuffer d=new WriteBuffer();
Id.Serialize(d);
Length.Serialize(d);
Payload.Serialize(d);
Checksum.Serialize(d);

d.f(W);
c.G(d.cn());
}

protected internal override int Deserialize(byte[] c,int d)
{
// Reading stops at the first section whose ggv is false and returns the offset reached so far, so
// U runs only after all four sections are read.
d=Id.WV(c,d);
if(!Id.ggv)
return d;

d=Length.WV(c,d);
if(!Length.ggv)
return d;

d=Payload.WV(c,d);
if(!Payload.ggv)
return d;

d=Checksum.WV(c,d);
if(!Checksum.ggv)
return d;

d=U(c,d);
return d;
}

}
}
