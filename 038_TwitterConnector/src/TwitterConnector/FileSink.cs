/*
 * Opens a file for writing as the stream of a StreamSinkBase sink; the shorter constructors
 * default to overwriting the file and allowing no sharing.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Resources;


namespace TwitterConnector {
	internal sealed class FileSink : StreamSinkBase {

        #region Constructors.

        internal FileSink(String path) : this(path, false) {
        }

        internal FileSink(String path, bool append) : this(path, append, FileShare.None) {
        }

        internal FileSink(String path, bool append, FileShare share) {
            try {
                stream = FileOpener.Open(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            } catch (Exception e) {
                // Any failure, whatever its exception type, surfaces as an IOException that keeps
                // the original as its inner exception.
                throw new IOException(e.Message, e);
            }
        }

		#endregion
	}
}
