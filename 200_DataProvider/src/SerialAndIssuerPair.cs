/*
 * A SEQUENCE of two IntegerField values, encoded and decoded in order. Decode returns early with
 * the offset reached while either value is incomplete.
 */
namespace DataProvider {
internal sealed class SerialAndIssuerPair :BerNode
{

	internal IntegerField FirstField=new IntegerField()
;

	internal IntegerField SecondField=new IntegerField()
;


public SerialAndIssuerPair()
{
	p=48;

}

public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
FirstField.Encode(c);
SecondField.Encode(c);
c.m(p);
a.A(c.UC());
}


protected internal  override int Decode(byte[] a,int c)
{
c=FirstField.DecodeTagged(a,c);
if(FirstField.fsk){
c=SecondField.DecodeTagged(a,c);
if(SecondField.fsk){
c=d(a,c);
return(c);
}
}
return(c);
}
}
}
