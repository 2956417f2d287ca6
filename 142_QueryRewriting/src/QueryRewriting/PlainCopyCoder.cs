/*
 * Copies input to output unchanged in 4096-byte chunks until a read returns zero or less.
 */
namespace QueryRewriting
{
internal sealed class PlainCopyCoder : CoderBase
{
#region Methods

public PlainCopyCoder()
	: base(0L)
{
}

public override void Run()
{
IByteSource @in = w(0);
IByteSink @out = e(0);
byte[] buffer = new byte[4096];
int count;
while ((count = @in.Read(buffer, 0, 4096)) > 0)
{
@out.Write(buffer, 0, count);
}
}

#endregion
}
}
