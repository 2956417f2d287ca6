/*
 * Opens a file for writing via FileOpener.B, truncating or appending, and rethrows any failure as
 * an IOException.
 */
namespace FileWriting
{
	internal sealed class FileWriter2 : FileWriterBase
	{
		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				i = FileOpener.B(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception exception)
			{
				// Any exception type becomes IOException, keeping the original message and inner
				// exception.
				throw new System.IO.IOException(exception.Message, exception);
			}
		}
	}
}
