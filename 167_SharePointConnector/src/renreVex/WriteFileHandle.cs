using System;
using System.IO;

namespace renreVex {
    /// <summary>
    /// A writeable file handle backed by a file opened for writing.
    /// </summary>
    internal sealed class WriteFileHandle : AQU {
        /// <summary>
        /// Open a file for writing.
        /// </summary>
        /// <header>
        /// <summary>
        /// Create a new <see cref="WriteFileHandle"/>.
        /// </summary>
        /// </header>
        /// <param name="file">The file to open.</param>
        /// <exception cref="IOException">
        /// Thrown if the file cannot be opened.
        /// </exception>
        internal WriteFileHandle(AFZ file) : this(file.C()) { }

        /// <summary>
        /// Open a file for writing.
        /// </summary>
        /// <header>
        /// <summary>
        /// Create a new <see cref="WriteFileHandle"/>.
        /// </summary>
        /// </header>
        /// <param name="file">The path of the file to open.</param>
        /// <exception cref="IOException">
        /// Thrown if the file cannot be opened.
        /// </exception>
        internal WriteFileHandle(string file) : this(file, false) { }

        /// <summary>
        /// Open a file for writing.
        /// </summary>
        /// <header>
        /// <summary>
        /// Create a new <see cref="WriteFileHandle"/>.
        /// </summary>
        /// </header>
        /// <param name="file">The path of the file to open.</param>
        /// <param name="append">Whether to open the file for appending. If not, it will be truncated upon opening.</param>
        /// <exception cref="IOException">
        /// Thrown if the file cannot be opened.
        /// </exception>
        internal WriteFileHandle(string file, bool append) : this(file, append, FileShare.None) { }

        /// <summary>
        /// Open a file for writing.
        /// </summary>
        /// <header>
        /// <summary>
        /// Create a new <see cref="WriteFileHandle"/>.
        /// </summary>
        /// </header>
        /// <param name="file">The path of the file to open.</param>
        /// <param name="append">Whether to open the file for appending. If not, it will be truncated upon opening.</param>
        /// <param name="share">The kind of sharing to allow file access from other <see cref="AQU"/>s.</param>
        /// <exception cref="IOException">
        /// Thrown if the file cannot be opened.
        /// </exception>
        internal WriteFileHandle(string file, bool append, FileShare share) {
            // The shorter constructors reach here with append false and FileShare.None, so by
            // default the file is truncated and no other handle may share it.
            try {
                // FileMode.Append is only accepted together with FileAccess.Write, so the access
                // must stay write-only while appending is possible. Create truncates an existing
                // file to zero length or makes a new one; Append starts writing at the end and
                // also creates a missing file.
                G = AFZ.D(file, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            } catch (Exception exc) {
                // Every failure, including argument or permission errors, reaches the caller as an
                // IOException that keeps the original message and carries the original exception
                // as its inner exception.
                throw new IOException(exc.Message, exc);
            }
        }
    }
}
