/*
 * Opens a file for writing, either appending or overwriting, and keeps it as the inherited Stream;
 * the shorter constructors default to overwriting with no sharing.
 */
using System;
using System.IO;

namespace EvdeFen.ODBCm.LDAP { internal sealed class FileOutputStream : OutputStreamBase {
internal FileOutputStream(string path) : this(path, false) { }

internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) { }

/// <summary>
/// Any failure while opening is rethrown as IOException, with the original exception kept as its
/// inner exception.
/// </summary>
internal FileOutputStream(string path, bool append, FileShare share) { try { Stream = FileHelper.Open(path,
append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); }
catch (Exception ex) { throw new IOException(ex.Message, ex); } } } }
