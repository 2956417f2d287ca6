 /*
  * Reads bytes from a single file or, when the path contains a run of '?' characters, from a
  * numbered series of files read one after another as one stream. OpenNextFile closes the current
  * file and opens the next one. ReadByte and Available call it whenever the current file reports
  * nothing available, so callers see one continuous stream that ends when no further file opens.
  * fileIndex and rotating hold the series state across these calls.
  */
 namespace QueryEngine {
using System;
internal sealed class RotatingFileReader: ByteStreamBase
{
private ByteStreamBase reader;
private string filePattern = "";
private bool rotating = false;
private int fileIndex = 0;
public
RotatingFileReader(string path) {
filePattern = path;
OpenNextFile(path);
return;
}

private  void
OpenNextFile( string path) {
int markerPos, markerCount, pos;
string indexText;
bool exists;
try
{
if ( reader != null)
{
reader.Close();
}
}
catch ( System.IO.IOException)
{
throw new CryptoException( 304, "Error closing file \"" + path + "\".");
}
if ( path.IndexOf( "?") > 0)
{
rotating = true;
markerPos = path.IndexOf( "?");
markerCount = 0;
pos = markerPos;
while ( pos < path.Length &&  path[pos] == '?')
{
markerCount++;
pos++;
}
// The index is left-padded with zeros to the marker width: "log???" with fileIndex 7 gives "007",
// and an index wider than the run is used unpadded.
indexText = "" + fileIndex;
while ( markerCount > indexText.Length)
{
indexText = "0" + indexText;
}
path = TextUtil.t( path, 0, markerPos) + indexText + TextUtil.M( path, markerPos + markerCount);
fileIndex++;
}
exists = ( new ConfigFile( path)).p();
// After the increment, fileIndex is 1 for the first numbered file and 0 for a plain path, so a
// failed check here is an error only on the first open.
if ( fileIndex == ( rotating ? 1 : 0) & !( exists))
{
throw new CryptoException( 4, "File \"" + path + "\" does not exist.");
}
try
{
reader = new FileReaderStream( path);
}
catch ( System.IO.IOException)
{
// A later numbered file that fails to open ends the series: reader becomes null, rotating stops
// and fileIndex is undone, so ReadByte then returns -1 and Available 0.
if ( fileIndex > ( rotating ? 1 : 0))
{
reader = null;
rotating = false;
fileIndex--;
}
else
{
throw new CryptoException( 4, "Cannot open file \"" + path + "\" for reading.");
}
}
return;
}
public override int ReadByte() {
int value;
if ( rotating && ( Available() == 0))
{
OpenNextFile( filePattern);
}
value =  reader == null? -1: reader.ReadByte();
return value;
}
public override int ReadBuffer(System.Byte[] buffer) {
int count = Read( buffer, 0, buffer.Length);
return count;
}
public override int Read( System.Byte[] buffer,  int offset,  int count) {
int value, readCount, result;
if ( buffer == null)
{
throw new System.NullReferenceException();
}
if ( !( offset >= 0) || !( offset <= buffer.Length) || !( count >= 0) || !( offset + count <= buffer.Length) || ( offset + count < 0))
{
throw new System.Exception();
}
if ( count == 0)
{
result = 0;
}
else
{
// The first byte decides between -1 (nothing at all) and a count. With count 4 and 2 bytes left
// the result is 2, and an IOException in the loop keeps the bytes already copied.
value = ReadByte();
if ( value == -1)
{
result = -1;
}
else
{
buffer[offset] = (byte)value;
readCount = 1;
try
{
while ( readCount < count)
{
value = ReadByte();
if ( value == -1)
{
break;
}
if ( buffer != null)
{
buffer[offset + readCount] = (byte)value;
}
readCount++;
}
}
catch ( System.IO.IOException)
{
}
result = readCount;
}
}
return result;
}
public override long Seek( long position) {
long result =  reader.Seek( position);
return result;
}
public override int Available() {
int count;
if ( rotating && ( reader.Available() == 0))
{
OpenNextFile( filePattern);
}
count =  reader == null? 0: reader.Available();
return count;
}
public override void Close() {
if ( reader != null)
{
reader.Close();
}
return;
}
public override bool AtEnd() {
bool atEnd =  reader.AtEnd();
return atEnd;
}
/// <summary>
/// When numbering, this is the count of files opened so far, which is also the next index to use.
/// </summary>
public int GetFileIndex() {
int index = fileIndex;
return index;
}
}
}
