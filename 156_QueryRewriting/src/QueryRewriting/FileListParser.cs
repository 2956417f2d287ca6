/*
 * Reads listing lines by position. Parse splits a format string on spaces and semicolons into
 * trimmed field names, and ParseEntry splits each entry the same way and stores the values found
 * under the filename, filetime and filesize fields. The getters return what the latest ParseEntry
 * found.
 */
using System;
namespace QueryRewriting {
internal sealed class FileListParser {
private string[] fieldNames = null;
private string source = null;
private bool complete = false;
private long fileSize = 0L;
private string fileTime = "";
private string fileName = "";
internal FileListParser(string format) {
Parse(format);
}
public string GetSource() {
return source;
}
public void Parse(string format) {
ObjectList2 names = new ObjectList2();
Tokenizer2 tokens = new Tokenizer2(format, " ;");
while (tokens.k()) {
string name = tokens.c();
name = name.Trim();
names.Add(name);
}
this.fieldNames = (string[])names.ToArray(typeof(string));
source = format;
}
public bool IsComplete() {
return complete;
}
public long GetFileSize() {
return fileSize;
}
public string GetFileTime() {
return this.fileTime;
}
public string GetFileName() {
return fileName;
}
public void ParseEntry(string entry) {
Tokenizer2 tokens = new Tokenizer2(entry, " ;");
string time = null;
// Stops at whichever runs out first. With format "filename;filesize" and entry "a.txt 120",
// fileName becomes a.txt and fileSize 120, and a field absent from the entry keeps the value from
// an earlier entry.
for (int n = 0; n < this.fieldNames.Length && tokens.k(); n++) {
string value = tokens.c();
string field = this.fieldNames[n];
if (StringHelper2.GM(field, "filename")) {
fileName = value;
}
else if (StringHelper2.GM(field, "filetime")) {
if (time != null) {
time += " ";
}
// File time values are joined with spaces, so a date and time spread over several fields become
// one string. Each entry builds its own time.
time += value;
}
else if (StringHelper2.GM(field, "filesize")) {
// long.Parse throws on a non-numeric size, and the exception leaves ParseEntry.
fileSize = long.Parse(value);
}
}
if (time != null) {
this.fileTime = time;
}
}
}
}
