/*
 * Opens a path for writing and keeps the stream in the base field M, overwriting by default,
 * appending on request, and allowing no sharing unless a share mode is given.
 */
namespace Buffering
{
	internal sealed class FileWriter : StreamHolder
	{
		internal FileWriter(global::System.String path)
			: this(path, false)
		{
		}

		internal FileWriter(global::System.String path, global::System.Boolean append)
			: this(path, append, global::System.IO.FileShare.None)
		{
		}

		internal FileWriter(global::System.String path, global::System.Boolean append, global::System.IO.FileShare share)
		{
			try
			{
				base.M = RsdFileReader.Y(path, append ? global::System.IO.FileMode.Append : global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write, share);
			}
			catch (global::System.Exception ex)
			{
				// Any failure surfaces as IOException, keeping the original message and exception
				// as inner.
				throw new global::System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
