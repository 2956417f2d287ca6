/*
 * Moves a file or directory tree. Execute converts source and destination, refuses identical
 * strings, and stores the service, source, type and force in fields that MoveFile and
 * MoveDirectory read. A file source gets its destination parent checked, created with Jv "f" when
 * force is set, and is then moved with vs. A directory source refuses a destination Jw calls
 * "file", requires or creates the destination, and moves its children recursively.
 */
using System;
namespace CacheProvider {
internal class FileMoveOperation : ICommand {

public string Describe() {
string info = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
return info;
}
/// <summary>
/// These fields are filled by Execute before either helper runs; the helpers read context,
/// fileService and force from them.
/// </summary>
internal string sourcePath = null;

internal bool sourceIsFile = false;

internal bool force = false;

internal ExecutionContext context = null;

internal IFileSystem fileService = null;
public void Execute(ExecutionContext eventinfo) {
context = eventinfo;
// Reset on every call so that a reused instance does not keep the previous source type.
sourceIsFile = false;
this.force = ValueParser.ParseBool((eventinfo.qD("force")));
string source;
string destination;
try {
source = FileUtil.k((eventinfo.qG(eventinfo.qD("source"))), "utf-8");
destination = FileUtil.k((eventinfo.qG(eventinfo.qD("destination"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:move", FileUtil.P(ex));
}
if (source.Equals(destination)) {
FileUtil.V("The source path must be different from the destination.");
}
IFileSystem fileSystem = (FileServiceImpl)eventinfo.qq("file.service");
this.fileService = fileSystem;
this.sourcePath = source;
try {
if (fileSystem.Jr(this.sourcePath, "")) {
// Any Jw result other than "file" sends the source down the directory branch.
if (fileSystem.Jw(this.sourcePath, "").Equals("file")) {
this.sourceIsFile = true;
}
} else {
FileUtil.V("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
}
} catch (System.IO.IOException ioException) {
throw new ConnectorException("file:move", FileUtil.P(ioException));
}
if (this.sourceIsFile) {
String parentDirectory = destination;
int index = parentDirectory.LastIndexOf(PathSeparator.O());
// A destination without a separator gives index -1, which skips the parent existence check.
if (index != -1) {
parentDirectory = TextUtil.g(parentDirectory, 0, index);
}
try {
if (index != -1 && !(fileSystem.Jr(parentDirectory, ""))) {
if (this.force) {
fileSystem.Jv(parentDirectory, "f");
} else {
FileUtil.V("The destination directory \"" + parentDirectory + "\" does not exist.");
}
}
this.MoveFile(this.sourcePath, destination);
} catch (System.IO.IOException ioException) {
FileUtil.V(ioException, "Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileUtil.P(ioException) + ".");
}
} else {
try {
if (fileSystem.Jw(destination, "").Equals("file") && fileSystem.Jr(destination, "")) {
FileUtil.V("The source specfied can be one or more files which cannot be moved to a single file.");
}
if (!(fileSystem.Jr(destination, ""))) {
if (this.force) {
fileSystem.Jv(destination, "f");
} else {
FileUtil.V("The destination directory \"" + destination + "\" does not exist.");
}
}
// This catch takes any exception from the directory branch, not only IOException, and passes it to
// FileUtil.V.
this.MoveDirectory(this.sourcePath, destination);
} catch (Exception ex) {
FileUtil.V(ex, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + FileUtil.P(ex) + ".");
}
}
}
private void MoveFile(string source, string destination) {
// "f" is passed to vs only when force is set.
this.fileService.vs(source, destination, (this.force) ? "f" : "");
this.context.JX("source", source);
this.context.JX("destination", destination);
this.context.Jo(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileUtil.F() + ".");
}
/// <summary>
/// Creates destination with "f" regardless of force, then moves each child in listing order to
/// destination plus separator plus its name. Subdirectories recurse and files go through MoveFile.
/// Jp is called on source last. Example: moving a (holding x.txt and b) to c makes c, moves x.txt
/// to c/x.txt, recurses b into c/b, then calls Jp on a.
/// </summary>
private void MoveDirectory(string source, string destination) {
this.fileService.Jv(destination, "f");
FileEntry[] entries = this.fileService.vD(source, "*", "all");
for (int i = 0; i < entries.Length; i++) {
FileEntry entry = entries[i];
string target = destination + PathSeparator.O() + entry.F;
if (entry.m.Equals("dir")) {
this.MoveDirectory(entry.x, target);
// The outputs for a nested directory are written after its recursion returns, so its contents
// appear first. The top-level source directory gets no source/destination pair of its own.
this.context.JX("source", entry.x);
this.context.JX("destination", target);
this.context.Jo(entry.x, "Directory \"" + entry.x + "\" was moved to \"" + target + "\" on " + FileUtil.F() + ".");
} else if (entry.m.Equals("file")) {
this.MoveFile(entry.x, target);
}
}
this.fileService.Jp(source, "");
}
public FileMoveOperation() {}
}
}
