/*
 * Opens a file for write access, with overloads defaulting to overwrite and no sharing, and
 * rethrows any failure as an IOException.
 */
namespace rys150m
{
	internal sealed class WriteFileStream : qXa
	{
		internal WriteFileStream(string path)
			: this(path, false)
		{
		}

		internal WriteFileStream(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}

		internal WriteFileStream(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Append adds to the end; Create truncates an existing file.
				m = qTn.p(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception exception)
			{
				throw new System.IO.IOException(exception.Message, exception);
			}
		}
	}
}
