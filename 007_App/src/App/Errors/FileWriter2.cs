/*
 * Opens the file at path for writing through FileOpener2.I and stores the result in K; the shorter
 * constructors default to overwriting with no sharing.
 */
namespace App.Errors {
    using System;
    using System.Runtime.CompilerServices;
    
    
    internal sealed class FileWriter2 : WriterBase {
        
        internal FileWriter2(string path) : 
                this(path, false) {
        }

        internal FileWriter2(string path, bool append) : 
                this(path, append, System.IO.FileShare.None) {
        }
        
        internal FileWriter2(string path, bool append, System.IO.FileShare share) {
            try {
                K = FileOpener2.I(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e) {
                // Any failure is rethrown as IOException, keeping the original message and
                // exception as inner.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
