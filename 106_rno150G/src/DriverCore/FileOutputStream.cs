using System;
using System.IO;
using System.Security;

namespace DriverCore
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		/// <summary>
		/// Chains through the other constructors, so an existing file is truncated and no other
		/// handle may share it while it is open.
		/// </summary>
		internal FileOutputStream(string path) : this(path, false)
		{
		}

		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				// When append is false, FileMode.Create truncates an existing file.
				this.Stream = FileHelper.Open(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every open failure surfaces as IOException, keeping the original message and
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
