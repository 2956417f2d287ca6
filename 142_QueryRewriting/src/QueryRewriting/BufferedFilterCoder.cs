/*
 * Runs a block filter chosen by codec id, either an x86 branch converter or a delta filter, over
 * its input through a 128 KiB buffer. Run builds the filter, applies stored properties when
 * decoding, and then loops. Each pass fills the buffer, filters it, writes the converted prefix,
 * and slides unconverted tail bytes to the front for the next read.
 */
using System;
using System.Diagnostics;
namespace QueryRewriting
{
internal sealed class BufferedFilterCoder : CoderBase
{
#region Fields
private byte[] buffer = null;
private bool hasLimit = false;
private long limit;
private long written;
#endregion
public BufferedFilterCoder(bool encoding, long codecId)
	: this(encoding, CoderProperties.L(codecId))
{
}

private byte[] filterProperties = new byte[0];
private IBlockFilter filter = null;
private bool encoding = false;
public BufferedFilterCoder(bool encoding, CoderProperties coderProperties)
	: base(coderProperties)
{
	buffer = new byte[131072];
	this.encoding = encoding;
}
#region Methods
private void ResetState()
{
written = 0;
hasLimit = false;
filter.Reset();
}

private void CreateFilter()
{
long codecId = S().liw;
if (codecId == 50528515L)
filter = new X86BranchFilter();
else if (codecId == 3L)
filter = new DeltaFilter();
// Encoders keep the filter's defaults; only decoding applies filterProperties set earlier.
if (encoding || filter == null)
return;
filter.SetProperties(filterProperties);
}

public override void Run()
{
CreateFilter();
Process(0L);
}

/// <exception cref="System.IO.IOException"/>
private void WriteOutput(IByteSink sink, int count)
{
// A limit caps total output. With limit 100 and 90 bytes already written, a count of 50 is cut to
// 10.
if (hasLimit)
{
long remaining = limit - written;
if (count > remaining)
count = (int)remaining;
}

WriteBytes(sink, buffer, 0, count);
written += count;
}

/// <exception cref="System.IO.IOException"/>
private void WriteBytes(IByteSink sink, byte[] data, int offset, int count)
{
sink.Write(data, offset, count);
}

/// <exception cref="System.IO.IOException"/>
private void Process(long maxBytes)
{
ResetState();
int count = 0;
// Run passes 0, meaning no limit, so the loop ends only through the returns below.
hasLimit = maxBytes != 0;
if (hasLimit)
{
limit = maxBytes;
}

int space;
while (!hasLimit || written < limit)
{
space = 131072 - count;
IByteSource source = lix.b(0);
int read = source.Read(buffer, count, space);
if (read < 0)
read = 0;
int filled = count + read;
// Filter returns how many leading bytes it has settled. A result beyond filled means it needs more
// bytes, so the gap is zero-filled and the filter runs again.
count = filter.Filter(buffer, filled, encoding);
if (count > filled)
{
while (filled < count)
buffer[filled++] = 0;
count = filter.Filter(buffer, filled, encoding);
}

IByteSink sink = liy.S(0);
// With no settled prefix, any filled bytes are written as they are and processing ends.
if (count == 0)
{
if (filled == 0)
return;
WriteOutput(sink, filled);
return;
}

WriteOutput(sink, count);
// Bytes past count move to the front. With filled 131072 and count 131068, four bytes are kept and
// the next read appends after them.
int kept = 0;
while (count < filled)
buffer[kept++] = buffer[count++];
count = kept;
}
}

/// <exception cref="System.NotSupportedException"/>
public override byte[] GetProperties()
{
byte[] result;
if (filter != null)
result = filter.GetProperties();
else
result = filterProperties;
return result;
}

/// <exception cref="System.NotSupportedException"/>
public override void SetProperties(byte[] value)
{
filterProperties = value;
}

#endregion
}
}
