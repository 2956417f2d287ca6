/*
 * Opens a file for writing through FileOpener, either creating or truncating it or appending to
 * it, and keeps the result in the inherited stream field.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace AddIn.IO {
/// <summary>
/// The shorter constructors default to overwrite mode with FileShare.None; any failure while
/// opening is rethrown as IOException, keeping the original message and inner exception.
/// </summary>
internal sealed class FileOutputStream : OutputStreamBase { internal FileOutputStream(string path) : this(path, false) { } internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) { } internal FileOutputStream(string path, bool append, FileShare share) { try { stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); } catch (Exception e) { throw new IOException(e.Message, e); } } }
}
