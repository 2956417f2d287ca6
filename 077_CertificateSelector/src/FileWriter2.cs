using System;
using System.IO;

namespace CertificateSelector
{
    /// <summary>
    /// Opens a file for writing, appending to it or creating it anew. Exceptions raised while
    /// opening the file are rethrown as an <see cref="IOException"/>.
    /// </summary>
    internal sealed class FileWriter2 : FileWriterBase
    {
		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try {
                // Create truncates an existing file; Append requires write-only access, as here.
                stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            } catch (Exception ex) {
                // Callers catch only IOException; the original failure stays available as
                // InnerException.
                throw new IOException(ex.Message, ex);
            }
		}
    }
}
