using System;
using System.IO;

namespace Storage
{
	internal sealed class FileOutputStream : OutputStreamBase
	{
		internal FileOutputStream(string path)
			: this(path, false)
		{
		}
		/// <summary>
		/// Other handles are refused access to the file unless a share mode is passed.
		/// </summary>
		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}
		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				// When append is false, FileMode.Create replaces any existing file's contents.
				this.Stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure while opening surfaces as an IOException that keeps the original
				// message and exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
