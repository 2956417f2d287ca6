/*
 * Encodes a list under 49 (0x31, the SET identifier) and requires every element to be a
 * SignedDataFields, otherwise it throws ArchiveException 222. CreateElement supplies a
 * SignedDataFields for each element during decoding.
 */
namespace DataProvider {
using System;
internal sealed class EntrySequence :BerSequenceOf
{

public EntrySequence()
{
((BerNode)this).p=49;

}
public override void Encode(BerWriter a)
{
BerWriter c=new BerWriter();
for(int g=0;g<p.Count;g++)
{
if(!(p[g] is SignedDataFields     )){
throw new ArchiveException(222,
"Type validation error in RDNSequence.");
}
((SignedDataFields     )p[g]).Encode(c);
}
c.m(((BerNode)this).p);
a.A(c.UC());
}
protected internal  override BerNode CreateElement(){
BerNode     a=new SignedDataFields ();
return(a);}

}
}
