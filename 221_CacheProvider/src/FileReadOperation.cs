/*
 * Reads a whole file into memory in chunks of up to 2046 bytes. The result is decoded with
 * FileUtil.Q using the requested encoding, upper-cased and UTF-8 by default. It is emitted as a
 * single data value followed by a Jo call carrying the name from lG.
 */
using System.IO;
using System;
namespace CacheProvider {
 internal class FileReadOperation : ICommand {
public string Describe() {
 string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
IFileStreamSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path;
try {
path = FileUtil.k((eventInfo.qG(eventInfo.qD("file"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:read", FileUtil.P(ex));
}
string fileName;
string data = "";
string encoding = null;
try {
fileName = fileSystem.lG(path);
encoding = (eventInfo.qD("encoding") ?? "UTF-8").ToUpper();
IByteSource reader = (IByteSource)fileSystem.vJ(path, "r", false);
int count;
byte[] content = new byte[(0)];
byte[] buffer = new byte[2046];
// The loop continues while qv returns more than -1, so a return of 0 adds nothing and reads again.
while ((count = reader.qv(buffer)) > -1) {
content = this.AppendBytes(content, buffer, count);
}
data = FileUtil.Q(content, encoding);
reader.Cw();
} catch (System.IO.IOException ioException) {
throw new ConnectorException("file:read", FileUtil.P(ioException));
}
eventInfo.JX("data", data);
eventInfo.Jo("File read.", "File data for " + fileName);
}
/// <summary>
/// Copies only the first count bytes of buffer, since the last read may fill it only partly.
/// </summary>
private byte[] AppendBytes(  byte[] existing, byte[] buffer, int count) {
byte[] result = new byte[existing.Length + count];
for (int i = 0; i < existing.Length; i++) {
result[i] = existing[i];
}
int j = existing.Length;
for (int i = 0; i < count; j++, i++) {
result[j] = buffer[i];
}
return result;
}
 public FileReadOperation() {}
}
}
