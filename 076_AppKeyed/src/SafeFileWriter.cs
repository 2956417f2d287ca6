/*
 * Opens a file for writing through PathUtils.m, either truncating it or appending to it, and
 * stores the result in i.
 */
namespace App.Keyed
{
	internal sealed class SafeFileWriter : WritableStreamBase
	{
		internal SafeFileWriter(string path): this(path, false)
		{
		}

		/// <summary>
		/// Without a share argument, other handles get no access while the file is open.
		/// </summary>
		internal SafeFileWriter(string path, bool append): this(path, append, System.IO.FileShare.None)
		{
		}

		internal SafeFileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				i = PathUtils.m(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// Any exception becomes an IOException with the same message and the original kept
				// as InnerException.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
