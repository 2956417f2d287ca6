/*
 * Holds one archive entry's metadata, position and progress fields. It also converts between
 * milliseconds since 1970 and 100-nanosecond ticks since 1601.
 */
using System;
namespace QueryRewriting
{
internal sealed class FileEntry2
{
#region Fields
public long CreationTime;
public long AccessTime;
public long WriteTime;
public long PackOffset;
public string Name = "";
public bool IsAnti = false;
public int Attributes = 0;
public bool IsDirectory = false;
public long Size = 0L;
public int Index = 0;
public bool IsWritten = false;
public bool IsSelected = false;
public OutputStream CachedStream = null;
public long PackedSize = 0L;
public int FolderIndex = 0;
private static long epochOffset = 0L;
#endregion
#region Methods
public bool HasData()
{
// Only non-directory entries with a positive Size carry data.
bool result = !IsDirectory && Size > 0;
return result;
}

public static long ToFileTime(long milliseconds)
{
long offset = GetEpochOffset();
// Shifts the epoch, then scales milliseconds to 100 ns ticks, so 0 ms becomes 11,644,473,600,000 ×
// 10,000.
long result = (milliseconds + offset) * 10000;
return result;
}

public static long FromFileTime(long fileTime)
{
long offset = GetEpochOffset();
// Integer division drops sub-millisecond ticks.
long result = fileTime / 10000 - offset;
return result;
}

private static long GetEpochOffset()
{
// Zero marks the offset as not yet computed; it is computed once and then cached.
if (epochOffset == 0)
{
int month = 1;
System.DateTime unixEpoch = new System.DateTime(1970, month, 1);
System.DateTime fileTimeEpoch = new System.DateTime(1601, month, 1);
long difference = (long)(unixEpoch - fileTimeEpoch).TotalMilliseconds;
epochOffset = difference;
}

long result = epochOffset;
return result;
}
#endregion
}
}
