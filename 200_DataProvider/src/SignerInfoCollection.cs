namespace DataProvider {
/// <summary>
/// Reads signer infos until the buffer ends and then closes the sequence.
/// </summary>
internal sealed class SignerInfoCollection :BerNode
{

	internal ItemList Items=new ItemList()
;


public SignerInfoCollection()
{
	p=48;

}
protected internal  override int Decode(byte[] a,int c){
// Runs until the end of the input, so the buffer must hold only this collection's contents.
while(c<a.Length){
SignerInfo2 g=new SignerInfo2();
c=g.DecodeTagged(a,c);
Items.Add(g);
}
c=d(a,c);
return(c);}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
for(int g=0;g<Items.Count;g++){
SignerInfo2 i=(SignerInfo2)Items[g];
i.Encode(c);}
c.m(p);
a.A(c.UC());}


}
}
