/*
 * Exposes the byte range from start to start + length of an ArchiveInputStream as its own readable
 * stream. Each Read clips count to End and passes CurrentPosition to Source.T unless SkipSeek is
 * set. It then reads through Source.R and advances CurrentPosition by the bytes returned.
 * CurrentPosition is an absolute source offset, while GetRelativePosition and Length are measured
 * from Start.
 */
using System;
using System.IO;
namespace QueryRewriting
{
internal sealed class SubStream : System.IO.Stream, IByteSource
{
#region Fields
internal ArchiveInputStream Source;
internal long CurrentPosition;
internal long End;
internal long Start;
internal bool SkipSeek = false;
#endregion
public SubStream(ArchiveInputStream source, long start, long length)
{
Source = source;
Start = start;
CurrentPosition = start;
End = start + length;
SkipSeek = false;
try
{
// The start position goes to the source at once, before any Read.
source.T(CurrentPosition);
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

public void SetSkipSeek(bool value)
{
SkipSeek = value;
}

/// <exception cref="System.IO.IOException"/>
public override int Read(byte[] buffer, int offset, int count)
{
// Reads are clipped at End; an exhausted range returns 0 for end of stream.
if (count > End - CurrentPosition)
{
// For range 100 to 200 at position 190, a count of 50 reads 10; at position 200 it returns 0.
count = (int)(End - CurrentPosition);
if (count == 0)
{
return 0;
}
}

try
{
if (!SkipSeek)
Source.T(CurrentPosition);
int read = Source.R(buffer, offset, count);
if (read > 0)
CurrentPosition += read;
return read;
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

public long GetRelativePosition()
{
long result = CurrentPosition - Start;
return result;
}

/// <summary>
/// Closing does nothing, so the shared source stays open.
/// </summary>
public override void Close()
{
}

public long GetRelativeLength()
{
long result = End - Start;
return result;
}

public OutputStream AsStream()
{
OutputStream result = (OutputStream)(System.IO.Stream)this;
return result;
}

public override bool CanRead
{
get
{
bool result = true;
return result;
}
}

public override bool CanSeek
{
get
{
bool result = true;
return result;
}
}

public override bool CanWrite
{
get
{
bool result = false;
return result;
}
}

public override void Flush()
{
}

public override long Length
{
get
{
long result = End - Start;
return result;
}
}

public override long Position
{
get
{
return CurrentPosition;
}
set
{
// Position is absolute in the source, unlike Length; setting it to Start returns to the beginning
// of the range.
CurrentPosition = value;
}
}

public override long Seek(long offset, System.IO.SeekOrigin origin)
{
// Begin takes offset as an absolute source position and End counts from End; neither result is
// clipped to the range.
switch (origin)
{
case System.IO.SeekOrigin.Begin:
{
CurrentPosition = offset;
break;
}

case System.IO.SeekOrigin.Current:
{
CurrentPosition += offset;
break;
}

case System.IO.SeekOrigin.End:
{
CurrentPosition = End + offset;
break;
}

default:
{
break;
}
}

long result = CurrentPosition;
return result;
}

public override void SetLength(long value)
{
throw new System.NotSupportedException("no need to implement");
}

public override void Write(byte[] buffer, int offset, int count)
{
throw new System.NotSupportedException("no need to implement");
}
}
}
