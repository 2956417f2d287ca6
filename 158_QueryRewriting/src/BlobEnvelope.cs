/*
 * Maps a sequence of a header element and a byte blob; the blob is read as raw content but written
 * as an octet string.
 */
namespace QueryRewriting { 
using QueryRewriting;

internal sealed class BlobEnvelope {
public void Read(AsnParser a)
{ a.BeginSequence();
Header.k(a);
this.Data=a.ReadRawContent();
a.EndSequence();
}
public void Write(AsnBuilder a)
{ a.BeginSequence();
Header.B(a);a.WriteOctetString(this.Data);
a.EndSequence();
}
public AsnElement Header=new AsnElement();
public byte[] Data=new byte[0];
}
}
