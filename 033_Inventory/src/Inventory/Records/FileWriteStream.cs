/*
 * Opens a file for writing, by default replacing it and sharing it with no one, and turns any
 * failure while opening into an IOException that wraps the original.
 */
namespace Inventory.Records
{
	internal sealed class FileWriteStream : FileStreamBase
	{
		internal FileWriteStream(string path)
			: this(path, false)
		{
		}

		internal FileWriteStream(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriteStream(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Append keeps the existing content, while Create makes the file or truncates it.
				D = FileStreamFactory2.h(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
