using System;
using System.IO;

namespace Records
{
	sealed internal class FileWriter : FileStreamBase
	{
		internal FileWriter(FileTarget target) : this(target.B(), false)
		{
		}

		internal FileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// Without a share argument, the file is opened with FileShare.None.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share) : base()
		{
			try
			{
				// With append true, writes go to the end of the file; otherwise FileMode.Create
				// replaces any existing content.
				this.P = FileTarget.s(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception exception)
			{
				// Any failure reaches callers as an IOException, with the original exception kept
				// as its inner exception.
				throw new System.IO.IOException(exception.Message, exception);
			}
		}
	}
}
