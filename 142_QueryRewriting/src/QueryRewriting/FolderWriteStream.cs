/*
 * Splits one incoming byte stream back into the files of a folder. Write fills each file in order
 * up to its entry's Size. Each chunk goes to the file's output, the running CRC and encoder.Cu.
 * When a file is full, its CRC is passed to encoder.Bu and writing moves on. Zero-size entries get
 * a begin and end without data. Close resets per-file progress so writing restarts at the first
 * file.
 */
using System;
namespace QueryRewriting
{
internal sealed class FolderWriteStream : System.IO.Stream, IByteSink
{
#region Fields
private IFolderEncoder encoder = null;
private IFolder folder = null;
private IArchiveDatabase database = null;
private Crc32Calculator crc = new Crc32Calculator();
private long totalSize = 0L;
private int fileIndex = 0;
private long fileWritten = 0L;
private long position = 0L;
private bool inFile = false;
private long fileSize = 0L;
private OutputStream fileOutput = null;
#endregion
public FolderWriteStream(IFolder folder, IArchiveDatabase database, IFolderEncoder encoder)
{
this.encoder = encoder;
this.folder = folder;
this.database = database;
}

/// <exception cref="System.IO.IOException"/>
public override void Write(byte[] buffer, int offset, int count)
{
int current = offset;
// Loops until count is consumed or every file is done; after that, the remaining bytes are
// ignored.
while (count != 0)
{
if (fileIndex < this.folder.E.m())
{
if (inFile)
{
long remaining = fileSize - fileWritten;
// Writes no more than the current file still needs. With Size 10, 6 written and count 20, the
// chunk is 4 and 16 bytes remain for the next file.
long chunk = count < remaining ? count : remaining;
if (this.fileOutput != null)
{
try
{
this.fileOutput.oq(buffer, current, (int)chunk);
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

// The CRC and position advance even when fileOutput is null, so the reported CRC covers every byte
// of the file.
crc.Update(buffer, (uint)current, (uint)(int)chunk);
int entryIndex = this.folder.E.L(fileIndex);
encoder.Cu(entryIndex, buffer, current, (int)chunk);
current += (int)chunk;
fileWritten += chunk;
position += chunk;
remaining -= chunk;
count -= (int)chunk;
// Check whether the current file needs to be finished.
if (remaining == 0)
{
EndFile();
// Zero-size entries right after a full file are completed now, so the next pass begins on a file
// with data.
SkipEmptyFiles();
}
}
else
{
// Completes any leading zero-size entries, then opens the next file. If none is left, inFile stays
// false and the outer check ends the loop.
SkipEmptyFiles();
BeginFile();
}
}
else
{
break;
}
}
}

private void BeginFile()
{
fileWritten = 0;
crc.Reset();
if (fileIndex < this.folder.E.m())
{
int entryIndex = this.folder.E.L(fileIndex);
FileEntry2 entry = database.P(entryIndex);
fileSize = entry.Size;
this.fileOutput = encoder.pz(entryIndex, entry.IsDirectory);
inFile = true;
}
}

/// <summary>
/// Expects BeginFile to have run for the same index. It reports the CRC, advances fileIndex and
/// clears the per-file counters.
/// </summary>
private void EndFile()
{
int entryIndex = this.folder.E.L(fileIndex);
encoder.Bu(entryIndex, (int)crc.Finish());
this.fileOutput = null;
fileIndex++;
fileWritten = 0;
fileSize = 0L;
inFile = false;
}

private void SkipEmptyFiles()
{
while (fileIndex < this.folder.E.m())
{
int entryIndex = this.folder.E.L(fileIndex);
FileEntry2 entry = database.P(entryIndex);
// A Size 0 entry still gets BeginFile and EndFile, so the encoder receives an output request and a
// CRC for it.
if (entry.Size != 0)
{
break;
}
else
{
BeginFile();
EndFile();
}
}
}

public override void Close()
{
try
{
base.Close();
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}

// Resets file progress but keeps position and totalSize.
this.fileOutput = null;
fileIndex = 0;
fileWritten = 0;
fileSize = 0L;
inFile = false;
}

public long GetTotalSize()
{
long result = totalSize;
return result;
}

public void SetTotalSize(long value)
{
totalSize = value;
}

public OutputStream AsStream()
{
OutputStream result = (OutputStream)(System.IO.Stream)this;
return result;
}

public int GetCodecId()
{
int result = 0;
return result;
}

public long GetPosition()
{
long result = position;
return result;
}

public override void Flush()
{
}

public override bool CanRead
{
get
{
bool result = false;
return result;
}
}

public override bool CanSeek
{
get
{
bool result = false;
return result;
}
}

public override bool CanWrite
{
get
{
bool result = true;
return result;
}
}

public override long Length
{
get
{
long result = GetTotalSize();
return result;
}
}

public override long Position
{
get
{
return GetPosition();
}
set
{
}
}

public override long Seek(long offset, System.IO.SeekOrigin origin)
{
throw new System.NotSupportedException("no need to implement");
}

public override void SetLength(long value)
{
throw new System.NotSupportedException("no need to implement");
}

public override int Read(byte[] buffer, int offset, int count)
{
throw new System.NotSupportedException("no need to implement");
}
}
}
