/*
 * Presents the files of one folder as a single read-only stream, file after file. Read opens each
 * file's stream, using the entry's cached stream or one from opener.Etu, and reads at most the
 * entry's Size. It keeps a running CRC over the bytes read. When a file ends, EndFile writes the
 * CRC, IsWritten and the bytes read back into its database entry. Position counts delivered bytes,
 * and Length counts bytes of finished files.
 */
using System;
namespace QueryRewriting
{
internal sealed class FolderStream : System.IO.Stream, IByteSource, IFileSizeProvider
{
#region Fields
private IFolder folder = null;
private IArchiveDatabase database = null;
private IFileOpener opener = null;
private long position = 0L;
private long totalSize = 0L;
private OutputStream fileStream = null;
private bool inFile = false;
private int fileIndex = 0;
private Crc32Calculator crc = new Crc32Calculator();
private long fileRead = 0L;
private long fileSize = 0L;
#endregion
public FolderStream(IFolder folder, IArchiveDatabase database, IFileOpener opener)
{
this.opener = opener;
this.folder = folder;
this.database = database;
}

/// <exception cref="System.IO.IOException"/>
public override int Read(byte[] buffer, int offset, int count)
{
int result = 0;
// Returns after one successful read from the current file, so callers can get fewer bytes than
// count. The result is 0 once no file is left.
while (count > 0)
{
if (fileIndex < folder.E.m())
{
if (inFile)
{
if (this.fileStream != null)
{
int read = 0;
// Clamps the read to what remains of this file so it never crosses into the next one. With Size
// 10, 7 already read and count 100, it reads 3.
long toRead = fileSize - fileRead;
if (toRead > count)
toRead = count;
try
{
read = this.fileStream.oE(buffer, offset, (int)toRead);
if (read > 0)
{
crc.Update(buffer, (uint)offset, (uint)read);
fileRead += read;
position += read;
}
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}

// A non-positive read or a reached Size closes the file. After a zero read the loop opens the next
// file instead of reporting end of stream.
if (read <= 0 || fileRead >= fileSize)
EndFile();
if (read <= 0)
continue;
result = read;
opener.sH(buffer, offset, result);
}

break;
}
else
{
OpenNextFile();
}
}
else
{
break;
}
}

int total = result;
return total;
}

/// <exception cref="System.IO.IOException"/>
private void EndFile()
{
// Adds this file's bytes to totalSize, which Length reports.
totalSize += fileRead;
FileEntry2 entry;
if (this.fileStream != null)
{
try
{
inFile = false;
this.fileStream.Eux();
this.fileStream = null;
if (fileIndex >= 0 && fileIndex < folder.E.m())
{
entry = this.database.P(folder.E.L(fileIndex));
// The finished CRC goes into the entry's Index field, together with IsWritten and the actual byte
// count as Size.
entry.Index = (int)crc.Finish();
entry.IsWritten = true;
entry.Size = fileRead;
}
}
catch (System.IO.IOException ex)
{
throw new InteropException(ex);
}
}

fileIndex++;
fileSize = 0L;
fileRead = 0L;
}

public long GetPosition()
{
long result = position;
return result;
}

public long GetTotalSize()
{
long result = totalSize;
return result;
}

public OutputStream AsStream()
{
OutputStream result = (OutputStream)(System.IO.Stream)this;
return result;
}

/// <exception cref="System.IO.IOException"/>
public override void Close()
{
EndFile();
}

/// <exception cref="System.IO.IOException"/>
private void OpenNextFile()
{
crc.Reset();
fileRead = 0L;
fileSize = 0L;
// Entries that yield no stream are skipped. The first one that yields a stream sets inFile and
// takes fileSize from its entry.
while (fileIndex < folder.E.m())
{
FileEntry2 entry = this.database.P(folder.E.L(fileIndex));
if (entry.CachedStream != null)
{
this.fileStream = entry.CachedStream;
}
else
{
this.fileStream = opener.Etu(entry.FolderIndex);
}

if (this.fileStream != null)
{
inFile = true;
fileSize = entry.Size;
break;
}
else
{
fileIndex++;
}
}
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
bool result = false;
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
long result = GetTotalSize();
return result;
}
}

public override long Position
{
get
{
// The setter ignores its value, so Position always reflects bytes delivered.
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

public override void Write(byte[] buffer, int offset, int count)
{
throw new System.NotSupportedException("no need to implement");
}

public long GetFileSize(int index)
{
long result;
// Bounds-checks against the whole database, so any entry can be looked up, not only this folder's.
if (index < 0 || index >= this.database.m())
{
throw new InteropException("Index out of range");
}

result = this.database.P(index).Size;
return result;
}
}
}
