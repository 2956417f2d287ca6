/*
 * Chains every constructor to one that picks FileMode.Append or FileMode.Create from the flag and
 * stores Bvc.D's result in T.
 */
using System;
using System.IO;
namespace eo160p
	{
	internal sealed class FileWriteStream : fya
	{
		internal FileWriteStream(string path) : this(path, false)
		{
		}
		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None)
		{
		}
		internal FileWriteStream(string path, bool append, FileShare share)
		{
			try
			{
				T = Bvc.D(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch(Exception ex)
			{
				// Every failure surfaces as IOException, keeping the original as inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
	}
