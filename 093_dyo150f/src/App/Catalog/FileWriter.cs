/*
 * Opens a file for writing, appending to it or overwriting it, and turns any failure while opening
 * into an IOException.
 */
using App.Catalog;
namespace App.Catalog
{
	internal sealed class FileWriter : IFileStream
	{
		internal FileWriter(string path) : this(path, false)
		{
		}
		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}
		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				stream = PathSeparator.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// The original exception is kept as the inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
