/*
 * Copies data through a ChunkWriter when encoding or a ChunkReader2 when decoding, in 4096-byte
 * chunks. The direction is fixed at construction. An IOException from either path is rethrown as
 * InteropException.
 */
using System.IO;
namespace QueryRewriting
{
internal sealed class StreamFilterCoder : CoderBase
{
#region Fields
// true when encoding, false when decoding
private bool encoding = true;
#endregion
#region Methods

public StreamFilterCoder(bool encoding)
	: base(262408L)
{
	this.encoding = encoding;
}

public override void Run()
{
IByteSource @in = w(0);
IByteSink @out = e(0);
try
{
if (encoding)
Encode(@in, @out);
else
Decode(@in, @out);
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

/// <exception cref="System.IO.IOException"/>
private void Encode(IByteSource @in, IByteSink @out)
{
ChunkWriter writer = new ChunkWriter(@out.AsStream());
try
{
byte[] buffer = new byte[4096];
int count;
while ((count = @in.Read(buffer, 0, 4096)) > 0)
{
writer.oq(buffer, 0, count);
}
}
finally
{
// Sits in finally so writer.Eux runs even when copying throws.
writer.Eux();
}
}

/// <exception cref="System.IO.IOException"/>
private void Decode(IByteSource @in, IByteSink @out)
{
ChunkReader2 reader = new ChunkReader2(@in.AsStream());
try
{
byte[] buffer = new byte[4096];
int count;
while ((count = reader.oE(buffer, 0, buffer.Length)) > 0)
{
@out.Write(buffer, 0, count);
}
}
finally
{
// Sits in finally so reader.Eux runs even when copying throws.
reader.Eux();
}
}

#endregion
}
}
