/*
 * Opens a file for write-only access, either replacing it or appending to it, and turns any
 * failure to open into an IOException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
#nullable enable

namespace SharePointProvider {
    internal sealed class SafeFileWriter : FileStreamBase {
        internal SafeFileWriter(String path) : this(path, false) {
        }
        /// <summary>
        /// Unless a share mode is given, FileShare.None is requested, so no other handle may share
        /// the file while it is open.
        /// </summary>
        internal SafeFileWriter(String path, Boolean append) : this(path, append, System.IO.FileShare.None) {
        }
        internal SafeFileWriter(String path, Boolean append, System.IO.FileShare share) {
            try {
                Stream = FileOpener.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // Every exception from opening is rethrown as an IOException that keeps the
                // original message and inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
