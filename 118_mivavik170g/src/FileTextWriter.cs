/*
 * Opens a file for writing via CSm.ON, where shorter constructors default to FileMode.Create with
 * no sharing.
 */
using System;
using System.IO;

namespace mivavik170g
{
	internal sealed class FileTextWriter : CrD
	{
		internal FileTextWriter(string path)
			: this(path, false)
		{
		}

		internal FileTextWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileTextWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				v = CSm.ON(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Any failure while opening is rethrown as an IOException that keeps the original
				// message and inner exception.
				throw new IOException(e.Message, e);
			}
		}
	}
}
