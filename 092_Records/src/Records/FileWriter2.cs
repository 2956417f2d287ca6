/*
 * Opens a write handle on a path and turns any failure while opening into an IOException that
 * keeps the original exception as its inner exception.
 */
namespace Records
{
	internal sealed class FileWriter2 : FileHandle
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
				// Create truncates an existing file, while Append keeps its contents.
				W = PathChecker.V(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
