/*
 * Handles the directory-create command. Describe returns its metadata with the path and force
 * inputs. Execute reads path through qD and qG, passes it to FileUtil.k with "utf-8", and hands it
 * with an option string to Jv on the context's "file.service". It then calls JX for path and cdate
 * and makes a closing Jo call.
 */
using System;
namespace CacheProvider {
internal class DirectoryCreateOperation : ICommand {

public string Describe() {
string info = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
IFileSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path = "";
try {
// Any exception from reading or converting the path is rethrown as a ConnectorException tagged
// file:MakeDir.
path = FileUtil.k((eventInfo.qG(eventInfo.qD("path"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:MakeDir", FileUtil.P(ex));
}
string options = "";
// The options gain "f" only when force parses true; otherwise Jv receives an empty string.
if (ValueParser.ParseBool((eventInfo.qD("force")))) {
options = options + "f";
}
if (path == null || path.Equals("")) {
FileUtil.V("Directory could not be created because invalid path was specified.");
}
try {
fileSystem.Jv(path, options);
} catch (System.IO.IOException ioException) {
string errorMessage = FileUtil.P(ioException);
FileUtil.V("Unable to create directory to \"" + path + "\". Error: " + errorMessage + ".");
}
eventInfo.JX("path", path);
eventInfo.JX("cdate", FileUtil.F());
eventInfo.Jo("Directory creation.", "Directory \"" + path + "\" was created on " + FileUtil.F() + ".");
}
public DirectoryCreateOperation() {}
}
}
