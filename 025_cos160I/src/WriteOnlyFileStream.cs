/*
 * Opens a file for writing only and keeps the opened stream in the inherited field s, turning any
 * failure during opening into an IOException.
 */
using System;
using System.IO;

internal sealed class WriteOnlyFileStream : WrappedStream {

#region Instance Constructors
    internal WriteOnlyFileStream(string path) : this(path, false) {
    }

    /// <summary>
    /// With FileShare.None, no other opener can access the file while this stream holds it.
    /// </summary>
    internal WriteOnlyFileStream(string path, bool append) : this(path, append, System.IO.FileShare.None) {
    }

    internal WriteOnlyFileStream(string path, bool append, System.IO.FileShare share) {
        try {
            // Without append, FileMode.Create truncates an existing file.
            s = FileOpener.M(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
        } catch (System.Exception ex) {
            // Every exception type is rethrown as IOException, keeping the message and the
            // original as the inner exception.
            throw new System.IO.IOException(ex.Message, ex);
        }
    }
#endregion
}
