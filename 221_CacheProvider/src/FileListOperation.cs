/*
 * Lists the entries of a directory, optionally recursing. Execute stores the context and the
 * inputs in fields: the include flags from fileordir, plus mask and recurse. A wildcard in the
 * path is split off into the mask. Execute then requires the path to exist with Jw reporting "dir"
 * before calling ListDirectory. WriteEntries emits one set of JX values and a Jo call per entry.
 */
using System;
namespace CacheProvider {
 internal class FileListOperation : ICommand , IOperationHandler {
 /// <summary>
 /// Set by Execute and used by WriteEntries for every output, so ListDirectory must only run after
 /// Execute has assigned it.
 /// </summary>
 private  ExecutionContext eventInfo;
public string Describe() {
 string info = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
return info;
}
public void Execute(ExecutionContext eventInfo) {
this.eventInfo = eventInfo;
IFileSystem fileSystem = (FileServiceImpl)eventInfo.qq("file.service");
string path;
try {
path = FileUtil.k((eventInfo.qG(eventInfo.qD("path"))), "utf-8");
} catch (Exception ex) {
throw new ConnectorException("file:listDir", FileUtil.P(ex));
}
// Null becomes empty, which matches neither "files" nor "dirs", so both kinds stay included. Any
// other value, including "all", behaves the same way.
string fileordir = eventInfo.qD("fileordir");
if (fileordir == null) {
fileordir = "";
}
if (fileordir.Equals("files")) {
this.includeDirectories = false;
} else if (fileordir.Equals("dirs")) {
this.includeFiles = false;
}
this.mask = eventInfo.qD("mask");
this.recurse = ValueParser.ParseBool((eventInfo.qD("recurse")));
if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1) {
if (this.mask != null && !this.mask.Equals("*")) {
FileUtil.V("Mask cannot be repeated both as part of the source path and as an input attribute.");
} else {
string pathWithMask = eventInfo.qD("path");
if (pathWithMask.EndsWith(PathSeparator.O())) {
pathWithMask = TextUtil.g(pathWithMask, 0, pathWithMask.Length - 1);
}
int index = pathWithMask.LastIndexOf(PathSeparator.O());
if (index != -1) {
// Only the parent part goes through qG; it does not get the FileUtil.k conversion that the
// original path received.
path = eventInfo.qG(TextUtil.g(pathWithMask, 0, index));
this.mask = TextUtil.g(pathWithMask, index + 1, pathWithMask.Length);
} else {
FileUtil.V("Can't find parent path and mask");
}
}
}
try {
if (!(fileSystem.Jr(path, ""))) {
FileUtil.V("The source path \"" + path + "\" specified does not exist.");
} else {
// Jw must report "dir"; an existing file is passed to FileUtil.V with a not-a-directory message.
bool isDirectory = (fileSystem.Jw(path, "").Equals("dir") ? true : false);
if (!(isDirectory )) {
FileUtil.V("The source path \"" + path + "\" specified is not a valid directory.");
}
}
this.ListDirectory(path, fileSystem);
} catch (System.IO.IOException ioException) {
FileUtil.V(ioException, "Unable to list directory \"" + path + "\". Error: " + FileUtil.P(ioException) + ".");
}
}
public void Configure(ConnectionSettings settings) {}
/// <summary>
/// For each directory, mask-filtered files are written before mask-filtered directories. Recursion
/// then follows subdirectories listed with "*" rather than the mask, so the walk is not limited by
/// the mask.
/// </summary>
private void ListDirectory(string directory, IFileSystem fileSystem) {
if (this.includeFiles) {
this.WriteEntries(fileSystem.vD(directory, this.mask, "file"));
}
if (this.includeDirectories) {
this.WriteEntries(fileSystem.vD(directory, this.mask, "dir"));
}
if (this.recurse) {
FileEntry[] subDirectories = fileSystem.vD(directory, "*", "dir");
if (subDirectories != null) {
for (int i = 0; i < subDirectories.Length; i++) {
FileEntry entry = subDirectories[i];
this.ListDirectory(entry.x, fileSystem);
}
}
}
}
private void WriteEntries(FileEntry[] entries) {
if (entries == null) {
return;
}
for (int i = 0; i < entries.Length; i++) {
this.eventInfo.JX("name", entries[i].F);
this.eventInfo.JX("fullname", entries[i].x);
string extension = "";
// The extension comes from TextUtil.x at the last dot; a name without a dot gets an empty
// extension.
int dotIndex = entries[i].F.LastIndexOf('.');
if (dotIndex >= 0) {
extension = TextUtil.x(entries[i].F, dotIndex);
}
this.eventInfo.JX("extension", extension);
this.eventInfo.JX("ctime", entries[i].s);
this.eventInfo.JX("atime", entries[i].q);
this.eventInfo.JX("mtime", entries[i].T);
this.eventInfo.JX("attributes", entries[i].cbk);
// A size is reported only for "file" entries; every other entry reports "0".
this.eventInfo.JX("size", (entries[i].m.Equals("file") ? string.Concat(entries[i].g) : "0"));
this.eventInfo.JX("isdir", (entries[i].m.Equals("dir") ? "true" : "false"));
// rss:guid joins the full path and the entry's u value with a hyphen.
this.eventInfo.JX("rss:guid", string.Concat(entries[i].x, "-", entries[i].u));
this.eventInfo.Jo(entries[i].x, entries[i].F + ((entries[i].m.Equals("dir")) ? " (directory)" : " (file)"));
}
}
/// <summary>
/// These defaults apply when inputs are absent: both kinds are listed, there is no recursion, and
/// the mask is "*".
/// </summary>
private bool includeFiles = true;
private bool includeDirectories = true;
private bool recurse = false;
private string mask = "*";
public FileListOperation() {}
}
}
