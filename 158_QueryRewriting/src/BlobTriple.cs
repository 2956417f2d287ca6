/*
 * Reads and writes a sequence of three byte fields, each written with tag value 2.
 */
namespace QueryRewriting { 
using QueryRewriting;

internal sealed class BlobTriple {
public void Read(AsnParser a)
{ a.BeginSequence();
this.Head=a.ReadContent();
Body=a.ReadContent();
Tail=a.ReadContent();
// An optional fourth child is read and dropped, so Write never emits it.
bool __b = !a.HasMoreChildren();
if(!__b)
{ a.ReadContent(); }
a.EndSequence();
}
public void Write(AsnBuilder a)
{ a.BeginSequence();
a.WriteElement(2,this.Head);a.WriteElement(2,Body);a.WriteElement(2,Tail);
a.EndSequence();
}
public byte[] Head=null;
public byte[] Body=null;
public byte[] Tail=null;
}
}
