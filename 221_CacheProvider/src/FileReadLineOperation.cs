/*
 * Reads a file one byte at a time and splits the bytes wherever they end with the encoded
 * separator. Each chunk is decoded with FileUtil.Q and emitted as data with a 1-based line number.
 * Bytes after the last separator become a final line. The reader is closed in finally, and close
 * errors are ignored.
 */
using System;
namespace CacheProvider {
internal class FileReadLineOperation : ICommand {

public string Describe() {
string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
IFileSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path;
try {
path = FileUtil.k((eventInfo.qG(eventInfo.qD("file"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:readLine", FileUtil.P(ex));
}
string separator = "\n";
IByteSource reader = null;
string encoding = "";
try {
string fileName = fileSystem.lG(path);
reader = (IByteSource)fileSystem.vJ(path, "r", false);
separator = eventInfo.qD("separator");
// The encoding name is upper-cased and defaults to UTF-8 when the input is null.
encoding = (eventInfo.qD("encoding") ?? "UTF-8").ToUpper();
byte[] singleByte = new byte[(1)];
byte[] lineBytes = new byte[0];
int lineNumber = 1;
// A -1 from qv ends the loop; each pass appends exactly one byte.
while (reader.qv(singleByte) != -1) {
lineBytes = this.AppendBytes(lineBytes, singleByte);
// The separator is tested at the tail after every byte, so a multi-byte separator is found as soon
// as its last byte arrives. Example: "\r\n" in UTF-8 is 2 bytes, so the buffer "ab\r\n" (4 bytes)
// returns index 2 and "ab" is emitted.
int separatorIndex = this.IndexOfTrailingSeparator(lineBytes, separator, encoding);
if (separatorIndex != -1) {
eventInfo.JX("data", FileUtil.Q(this.CopyPrefix(lineBytes, separatorIndex), encoding));
eventInfo.JX("line", lineNumber.ToString());
eventInfo.Jo("File read.", "File data for " + fileName);
lineBytes = new byte[(0)];
lineNumber++;
}
}
// A file that ends with a separator still gets this final emit, with empty data.
eventInfo.JX("data", FileUtil.Q(lineBytes, encoding));
eventInfo.JX("line", lineNumber.ToString());
eventInfo.Jo("File read.", "File data for " + fileName);
} catch (System.IO.IOException ioException) {
throw new ConnectorException("file:read", FileUtil.P(ioException));
} finally {
try {
if (reader != null) {
reader.Cw();
}
} catch (System.Exception) {}
}
}
/// <summary>
/// Walks the separator bytes and the content tail backward together and returns the separator's
/// start index when all of its bytes match, else -1. An empty separator leaves i at -1 at once and
/// returns content.Length, so each byte becomes its own line.
/// </summary>
private int IndexOfTrailingSeparator(  byte[] content, string separator, string encodingName) {
System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
byte[] separatorBytes = encoding.GetBytes(separator);
int i = -1;
int j = 0;
for (i = (separatorBytes.Length - 1), j = (content.Length - 1); (i >= 0) && (j >= 0) && (separatorBytes[i] == content[j]); i--, j--) {}
if (i == -1) {
return j + 1;
}
if (j == -1) {
return -1;
}
return -1;
}
/// <summary>
/// Allocates a new array on each call and copies both inputs into it.
/// </summary>
private byte[] AppendBytes(  byte[] existing, byte[] addition) {
byte[] result = new byte[existing.Length + addition.Length];
int i;
int j;
for (i = 0; i < existing.Length; i++) {
result[i] = existing[i];
}
for (j = 0; i < result.Length; i++, j++) {
result[i] = addition[j];
}
return result;
}
/// <summary>
/// Returns the first length bytes, which drops the separator at the tail.
/// </summary>
private byte[] CopyPrefix(  byte[] content, int length) {
byte[] result = new byte[length];
for (int i = 0; i < result.Length; i++) {
result[i] = content[i];
}
return result;
}
public FileReadLineOperation() {}
}
}
