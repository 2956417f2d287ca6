/*
 * Nests a HeaderRecord ahead of body and trailer sections, writing all three into a scratch buffer
 * in that order and reading them back in the same order.
 */
namespace ApiScript.Translation{
internal sealed class ProfileRecord:RecordBase{

internal HeaderRecord Primary=new HeaderRecord();
internal BodySection Secondary=new BodySection();
internal TrailerSection Trailer=new TrailerSection();

public ProfileRecord()
{
W=48;
}

public override void Serialize(WriteBuffer c)
{
WriteBuffer d=new WriteBuffer();
Primary.Serialize(d);
Secondary.Serialize(d);
Trailer.Serialize(d);

d.f(W);
c.G(d.cn());
}

protected internal override int Deserialize(byte[] c,int d)
{
// If any part's ggv is false, its offset is returned at once and U is skipped.
d=Primary.WV(c,d);
if(!Primary.ggv)
return d;

d=Secondary.WV(c,d);
if(!Secondary.ggv)
return d;

d=Trailer.WV(c,d);
if(!Trailer.ggv)
return d;

d=U(c,d);
return d;
}

}
}
