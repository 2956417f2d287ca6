/*
 * Opens a file for writing through chained constructors that default to overwrite with no sharing,
 * storing the stream in U.
 */
namespace DbBatchProcessing
{
	internal sealed class FileWriter : FileWriterBase2
	{
		internal FileWriter(string path)
		  : this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
		  : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// False append means Create, which truncates an existing file.
				this.U = FileStreamFactory.J(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception e)
			{
				// Any failure becomes an IOException that keeps the original message and inner
				// exception.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
