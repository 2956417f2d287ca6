/*
 * Opens a file for writing only, appending when asked and otherwise creating or overwriting it,
 * with no sharing by default; any failure while opening surfaces as an IOException.
 */
using System;
using System.IO;

namespace App.Connectors.Amazon {
    internal sealed class WriteOnlyFileStream : FileStream {
        internal WriteOnlyFileStream(string path) : this(path, false) {
        }

        internal WriteOnlyFileStream(string path, bool append) : this(path, append, FileShare.None) {
        }

        internal WriteOnlyFileStream(string path, bool append, FileShare share) {
            try
            {
                O = PathUtil.m(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (System.Exception exception)
            {
                // The original exception stays attached as the inner exception, so callers can
                // catch one type and still see the cause.
                throw new IOException(exception.Message, exception);
            }
        }
    }
}
