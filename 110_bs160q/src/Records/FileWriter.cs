/*
 * Opens a file for writing via PathUtil.O, appending or recreating it; the shorter constructors
 * default to recreate with no sharing.
 */
namespace Records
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
				this.S = PathUtil.O(path, (append) ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception exception)
			{
				// Any failure while opening becomes an IOException, keeping the original as inner
				// exception.
				throw new System.IO.IOException(exception.Message, exception);
			}
		}
	}
}
