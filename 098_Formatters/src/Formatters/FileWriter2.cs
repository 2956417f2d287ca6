/*
 * Opens a file for writing through FileStreamOpener, overwriting and unshared by default, and
 * keeps the result in stream.
 */
using System;
using System.IO;
namespace Formatters { 
    internal sealed class FileWriter2 : WriterBase { 
        internal FileWriter2(string path) : this(path, false) { 
        } 
 
        internal FileWriter2(string path, bool append) : this(path, append, FileShare.None) { 
        } 
 
        internal FileWriter2(string path, bool append, FileShare share) { 
            try { 
                stream = FileStreamOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); 
            } catch (Exception ex) { 
                // Any opening failure, whatever its type, is rethrown as an IOException with the
                // same message and the original as inner exception.
                throw new IOException(ex.Message, ex); 
            } 
        } 
    } 
} 
