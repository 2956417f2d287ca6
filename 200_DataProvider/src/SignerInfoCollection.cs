namespace DataProvider {
/// <summary>
/// Reads signer infos until the sequence ends and then closes it.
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
// Runs until the end of the sequence. An entry that is not complete is not added, and the offset
// before it is returned so it is read again later.
int l=s?a.Length:c+t;
if(l>a.Length){
return(c);}
while(c<l){
if(s&&c+1<a.Length&&x(a,c)==0&&x(a,c+1)==0){
break;}
SignerInfo2 g=new SignerInfo2();
int n=g.DecodeTagged(a,c);
if(!g.fsk){
return(c);}
c=n;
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
