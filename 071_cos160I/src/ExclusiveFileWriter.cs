/*
 * Opens a file for writing only, truncating or creating it unless appending, and by default shares
 * it with no other opener; any failure is rethrown as IOException.
 */
using System;
using System.IO;

internal sealed class ExclusiveFileWriter: StreamBase
{
	internal ExclusiveFileWriter(FileOpener opener): this(opener.k(), false)
	{
	}

	internal ExclusiveFileWriter(string path): this(path, false)
	{
	}

	internal ExclusiveFileWriter(string path, bool append): this(path, append, FileShare.None)
	{
	}

	internal ExclusiveFileWriter(string path, bool append, FileShare share)
	{
		try
		{
			R = FileOpener.u(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
		}
		catch (Exception ex)
		{
			// Every failure, even a non-IO one, becomes IOException, keeping the original as the
			// inner exception.
			throw new IOException(ex.Message, ex);
		}
	}
}
