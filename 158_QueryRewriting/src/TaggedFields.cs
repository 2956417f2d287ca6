/*
 * Maps a sequence of optional tagged fields (tags 160 to 163), each wrapped in its own element;
 * Read dispatches on the peeked tag, and Write skips null fields.
 */
namespace QueryRewriting { 
using QueryRewriting;

internal sealed class TaggedFields {
public void Read(AsnParser a)
{ a.BeginSequence();
while(a.HasMoreChildren())
{ int __1=a.PeekTag();
a.BeginElement(__1);
int __0=__1;
switch(__0) {
case 160: First=new AsnElement();First.k(a);break;
case 161: this.Second=new AsnElement();this.Second.k(a);break;
case 162: Limit=a.DecodeInteger();break;
// Other tags set no field, but their element is still ended.
case 163: Blob=a.ReadContent();break; };
a.EndElement(); }
a.EndSequence();
}
public void Write(AsnBuilder a)
{ a.BeginSequence();
bool __b=First==null;
if(!__b)
{ a.BeginElement(160);First.B(a);a.EndElement(); }
__b=this.Second==null;
if(!__b)
{ a.BeginElement(161);this.Second.B(a);a.EndElement(); }
// Limit defaults to 20, and a value of 20 is left out on write.
__b=Limit==20;
if(!__b)
{ a.BeginElement(162);a.WriteInteger(Limit);a.EndElement(); }
__b=Blob==null;
if(!__b)
{ a.BeginElement(163);a.WriteElement(2,Blob);a.EndElement(); }
a.EndSequence();
}
public AsnElement First=null;
public AsnElement Second=null;
public int Limit=20;
public byte[] Blob=null;
}
}
