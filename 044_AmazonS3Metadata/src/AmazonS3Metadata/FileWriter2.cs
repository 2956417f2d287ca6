/*
 * Opens a file for writing and stores what FileOpener.S returns in J; every constructor chains
 * down to the path, append and share overload.
 */
using System;
using System.IO;

namespace AmazonS3Metadata
{
	internal sealed class FileWriter2 : WriterBase
	{
		internal FileWriter2(FileOpener opener)
			: this(opener.IG(), append: false)
		{
		}

		internal FileWriter2(FileOpener opener, bool append)
			: this(opener.IY(), append)
		{
		}

		internal FileWriter2(string path)
			: this(path, append: false)
		{
		}

		/// <summary>
		/// Defaults to FileShare.None, so no other handle may open the file meanwhile.
		/// </summary>
		internal FileWriter2(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// Create truncates an existing file; Append writes at its end.
				J = FileOpener.S(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure surfaces as IOException, keeping the original message and inner
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
