/*
 * Opens a file for write-only access, appending or overwriting, and rethrows any open failure as
 * an IOException; every overload chains to the three-argument path constructor.
 */
namespace dvo220Y {
    using System;
    using System.IO;
    using System.Security;
    internal sealed class FileOutputStream : so {
        internal FileOutputStream(Jeg file) : this(file.NJ(), false) {
        }
        internal FileOutputStream(Jeg file, bool append) : this(file.Nw(), append) {
        }
        internal FileOutputStream(string path) : this(path, false) {
        }
        /// <summary>
        /// Defaults to FileShare.None, so other handles cannot open the file while this stream
        /// holds it.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) {
        }
        internal FileOutputStream(string path, bool append, FileShare share) {
            try {
                // append true maps to FileMode.Append, which writes after existing content; false
                // maps to FileMode.Create, which replaces it.
                u = Jeg.uq(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            } catch (Exception ex) {
                // Keeps the original message and inner exception while narrowing the thrown type
                // to IOException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
