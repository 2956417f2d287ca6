/*
 * Sets up a write-only target for a path in create or append mode; the shorter constructors fall
 * back to no append and FileShare.None.
 */
using System;
using System.IO;

namespace rso200I
{
	internal sealed class FileOutputWriter : pYX
	{
		internal FileOutputWriter(plZ file) : this(file.Ey(), false)
		{
		}

		internal FileOutputWriter(string path) : this(path, false)
		{
		}

		internal FileOutputWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileOutputWriter(string path, bool append, FileShare share)
		{
			try
			{
				this.J = plZ.d(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure becomes an IOException, keeping the original message and inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
