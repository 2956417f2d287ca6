using System;
using System.IO;

namespace Components
{
    internal sealed class FileSink : FileStreamBase
    {
		internal FileSink(FileOpener opener) : 
			this(opener.eN(), false) {}

        internal FileSink(String path) : 
			this(path, false) {}
		internal FileSink(String path, bool append) : 
			this(path, append, FileShare.None) {}

		/// <summary>
		/// The append flag picks FileMode.Append or FileMode.Create, and access is write-only.
		/// </summary>
		internal FileSink(String path, bool append, FileShare share) {
			try
			{
				W = FileOpener.N(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// Any failure is rethrown as an IOException with the same message and the original
				// as its inner exception, so callers catch one type.
				throw new IOException(ex.Message, ex);
            }
        }
    }
}
