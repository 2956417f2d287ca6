using System;
using System.IO;

/// <summary>
/// Write some data to a file.
/// </summary>
internal sealed class FileWriter : WriterBase {
    /// <summary>
    /// Create a new file writer.
    /// </summary>
    /// <param name="f"><see cref="FileObject" /> object that represents the
    /// file to write. If the file already exists, it will be
    /// overwritten.</param>
    /// <exception cref="IOException" />
    internal FileWriter(FileObject f) : this(f.GetPath()) {
    }

    /// <summary>
    /// Create a new file writer.
    /// </summary>
    /// <param name="d">Pathname of the file to write. If the file
    /// already exists, it will be overwritten.</param>
    /// <exception cref="IOException" />
    internal FileWriter(String d) : this(d, false) {
    }
    
    /// <summary>
    /// Create a new file writer.
    /// </summary>
    /// <param name="d">Pathname of the file to write. If the file
    /// already exists, it will be overwritten.</param>
    /// <param name="append">If true, new data will be
    /// appended to the existing content of the file, if any.  If
    /// false, the file will be overwritten if it exists.</param>
    /// <exception cref="IOException" />
    internal FileWriter(String d, bool append) : 
        this(d, append, System.IO.FileShare.None) {
    }

    /// <summary>
    /// Create a new file writer.
    /// </summary>
    /// <param name="d">Pathname of the file to write. If the file
    /// already exists, it will be overwritten.</param>
    /// <param name="append">If true, new data will be
    /// appended to the existing content of the file, if any.  If
    /// false, the file will be overwritten if it exists.</param>
    /// <param name="share">The allowed sharing method for other
    /// programs that want to open the file simultaneously with this
    /// writer, such as to read.</param>
    /// <exception cref="IOException" />
    internal FileWriter(String d, bool append, FileShare share) {
        // OutputStream is assigned only if the open succeeds.
        try {
            // Append adds to the end of any existing content, while Create replaces it. Write
            // access is the only access that FileMode.Append accepts.
            this.OutputStream = FileObject.OpenStream(d,
                append ? FileMode.Append : FileMode.Create,
                FileAccess.Write, share);
        } catch (Exception e) {
            // Every failure, whatever its type, is rethrown as an IOException carrying the
            // original message and cause, so callers only need to handle the one exception these
            // constructors declare.
            throw new IOException(e.Message, e);
        }
    }
}
