/*
 * Opens a file for writing via FileOpener into stream, rethrowing any failure while opening as an
 * IOException.
 */
#region Using directives

using System;

#endregion

namespace ProviderMetadata {
    internal sealed class SafeFileWriter : FileWriterBase2 {
        #region Constructors
        internal SafeFileWriter(string path) : this(path, false) {}

        /// <summary>
        /// Default sharing is FileShare.None, blocking other handles.
        /// </summary>
        internal SafeFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {}

        internal SafeFileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                // append selects FileMode.Append; otherwise FileMode.Create is passed.
                stream = FileOpener.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception ex) {
                // The caught exception is kept as InnerException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
        #endregion

    }
}
