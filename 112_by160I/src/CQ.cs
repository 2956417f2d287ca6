/*
 * Opens a file for writing, appending when requested and otherwise creating or truncating it,
 * stores the stream from Ct.E in C, and rethrows any failure as IOException.
 */
namespace by160I {
    using System;
    using System.IO;
    
    internal sealed class CQ : XC {
        internal CQ(string path) : this(path, false) {
        }
        /// <summary>
        /// Defaults to no sharing with other handles.
        /// </summary>
        internal CQ(string path, bool append) : this(path, append, FileShare.None) {
        }
        internal CQ(string path, bool append, FileShare share): base() {
            try {
                this.C = Ct.E(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (System.Exception ex) {
                // The original exception is kept as the inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
