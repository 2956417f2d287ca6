/*
 * Wraps one inner node in an explicit tag, 160 unless another is given. DecodeTagged reads the
 * inner value as a plain BerNode, while DecodeWithValue uses a node the caller supplies. Both keep
 * InnerValue between calls, so a partial decode resumes in it. Encode requires InnerValue to be
 * set.
 */
namespace DataProvider {
internal sealed class ExplicitTaggedValue :BerNode
{

internal BerNode InnerValue=null;


public ExplicitTaggedValue()
{
p=160;

}

public ExplicitTaggedValue(int a)
{
p=a;
}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
InnerValue.Encode(c);
c.m(p);
a.A(c.UC());
}


public override int DecodeTagged(byte[] a,int c)
{
if(fsk){return(c);}
c=base.DecodeTagged(a,c);
if(this.InnerValue==null){
this.InnerValue=new BerNode();}
c=this.InnerValue.DecodeTagged(a,c);
if(this.InnerValue.fsk){
c=d(a,c);
return(c);}
return(c);
}

public int DecodeWithValue(byte[] a,int c,BerNode g)
{
c=base.DecodeTagged(a,c);
if(this.InnerValue==null){
this.InnerValue=g;}
if(!this.InnerValue.fsk){
c=this.InnerValue.DecodeTagged(a,c);
if(!this.InnerValue.fsk){
return(c);}
}
c=d(a,c);
return(c);
}

protected internal  override int Decode(byte[] a,int c)
{
int g=c;
return(g);
}
}
}
