/*
 * Opens a write-only file stream, either appending or overwriting, and reports every open failure
 * as an IOException wrapping the original exception.
 */
using System;
using System.IO;
namespace FileStorage {
internal sealed class WriteFileStream : FileStreamBase {
internal WriteFileStream (string path): this(path, false) {
}
internal WriteFileStream (string path, bool append): this(path, append, System.IO.FileShare.None) {
}
internal WriteFileStream (string path, bool append, System.IO.FileShare share):base() {
try {
// Append continues after existing content; otherwise Create mode is requested, which empties an
// existing file.
this.Stream = FileOpener.Open(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
} catch (System.Exception e) {
throw new System.IO.IOException(e.Message, e);
}
}
}
}
