/*
 * Writes the data input to a file. Execute converts the path, takes a name from lG and maps mode
 * and force to an option string plus a truncate flag. It refuses a null, empty or "." name, then
 * encodes the data and writes it through vm, qr and Cw. Finally it emits the path and a cdate from
 * FileUtil.F.
 */
using System;
using System.IO;
namespace CacheProvider {
internal class FileWriteOperation : ICommand {

public string Describe() {
 string info = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
IFileStreamSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path;
try {
path = FileUtil.k((eventInfo.qG(eventInfo.qD("file"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:write", FileUtil.P(ex));
}
string fileName;
try {
fileName = fileSystem.lG(path);
} catch (System.IO.IOException ioException) {
throw new ConnectorException("file:write", FileUtil.P(ioException));
}
string mode = eventInfo.qD("mode");
// A missing mode means truncate. A value that is neither "truncate" nor "append" leaves both flags
// false, giving options "w" with truncate false.
if (mode == null) {
mode = "truncate";
}
bool truncate = false;
if (mode.Equals("truncate")) {
truncate = true;
}
bool append = ((mode.Equals("append")) ? true : false);
bool force = ValueParser.ParseBool((eventInfo.qD("force")));
string data = eventInfo.qD("data");
string encoding = (eventInfo.qD("encoding") ?? "UTF-8").ToUpper();
// Example: append with force gives "w+f" and truncate false; the default mode without force gives
// "w" and truncate true.
string options = "w";
if (append) {
options += "+";
}
if (force) {
options += "f";
}
if (fileName == null || fileName.Equals("") || fileName.Equals(".")) {
FileUtil.V("The file name specified \"" + fileName + "\" is not a valid file name.");
}
try {
// GetEncoding throws ArgumentException for an unknown name, and GetBytes throws
// ArgumentNullException for null data. Neither is an IOException, so both pass the catch below.
byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
IByteSource writer = (IByteSource)fileSystem.vm(path, options, truncate);
writer.qr(bytes);
writer.Cw();
} catch (System.IO.IOException ioException) {
FileUtil.V(ioException, "Unable to write data to \"" + path + "\". Error: " + FileUtil.P(ioException) + ".");
}
eventInfo.JX("file", path);
eventInfo.JX("cdate", FileUtil.F());
eventInfo.Jo("File write.", "File \"" + path + "\" was created on " + FileUtil.F() + ".");
}
public FileWriteOperation() {}
}
}
