/*
 * Deletes a file or a directory tree through the context's "file.service". Execute stores the
 * context in the Context field first, because both helpers read the service from it. When Jw
 * reports "file", the path is passed straight to Jp. When it reports "dir", DeleteContents first
 * empties the directory recursively and then the directory itself goes to Jp. JX is called with
 * "file" for every removed path.
 */
using System;
namespace CacheProvider {
internal class FileDeleteOperation : ICommand {

/// <summary>
/// This is set at the start of Execute. DeleteContents and DeleteEntries dereference it, so calling
/// them before Execute throws NullReferenceException.
/// </summary>
internal ExecutionContext Context = null;

public string Describe() {
string info = "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
this.Context = eventInfo;
IFileSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path;
try {
path = FileUtil.k((eventInfo.qG(eventInfo.qD("file"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:delete", FileUtil.P(ex));
}
string entryType = "";
try {
// Existence is checked before Jw so that a missing path gets its own message.
if (!(fileSystem.Jr(path, ""))) {
FileUtil.V("The specified file or directory \"" + path + "\" could not be found.");
}
entryType = fileSystem.Jw(path, "");
} catch (System.IO.IOException ioException) {
System.IO.IOException error = ioException;
throw new ConnectorException("file:delte", FileUtil.P(error));
}
// A Jw result other than "file" or "dir" matches neither branch, so nothing is deleted and no
// output is written.
if (entryType.Equals("file")) {
try {
fileSystem.Jp(path, "");
eventInfo.JX("file", path);
eventInfo.Jo("File delete.", "Deleted file \"" + path + "\".");
} catch (System.IO.IOException) {
FileUtil.V("The specified file \"" + path + "\" could not be deleted.");
}
} else if (entryType.Equals("dir")) {
DeleteContents(path);
try {
fileSystem.Jp(path, "");
eventInfo.JX("file", path);
eventInfo.Jo("Directory delete", "Deleted directory \"" + path + "\".");
} catch (System.IO.IOException) {
FileUtil.V("The specified directory \"" + path + "\" could not be deleted.");
}
}
}
/// <summary>
/// Works depth-first: it removes this directory's files, empties each subdirectory recursively, and
/// then removes the now-empty subdirectories. Example: on a holding a/b/c.txt, it removes a's
/// files, recurses into a/b (removing c.txt), then removes a/b.
/// </summary>
private void DeleteContents(string directory) {
IFileSystem fileSystem = (FileServiceImpl)this.Context.qq("file.service");
try {
this.DeleteEntries(fileSystem.vD(directory, "*", "file"));
FileEntry[] subDirectories = fileSystem.vD(directory, "*", "dir");
for (int i = 0; i < subDirectories.Length; i++) {
FileEntry entry = subDirectories[i];
DeleteContents(entry.x);
}
// Directories are listed again with vD instead of reusing subDirectories.
this.DeleteEntries(fileSystem.vD(directory, "*", "dir"));
} catch (System.IO.IOException ioException) {
throw new ConnectorException("file:delete", FileUtil.P(ioException));
}
}
private void DeleteEntries(FileEntry[] entries) {
IFileSystem fileSystem = (FileServiceImpl)this.Context.qq("file.service");
for (int i = 0; i < entries.Length; i++) {
FileEntry entry = entries[i];
bool isDirectory = ((entry.m.Equals("dir")) ? true : false);
try {
fileSystem.Jp(entry.x, "");
this.Context.JX("file", entry.x);
// Every entry triggers its own JX "file" call, so one Execute can emit many file values.
this.Context.Jo(entry.x, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.x + "\".");
} catch (System.IO.IOException) {
FileUtil.V("The specified directory \"" + entry.x + "\" could not be deleted.");
}
}
}
public FileDeleteOperation() {}
}
}
