using System;
using System.IO;

internal sealed class AppendableFileWriter : ResourceStream
{
	internal AppendableFileWriter(string path)
		: this(path, false)
	{
	}

	internal AppendableFileWriter(string path, bool append)
		: this(path, append, FileShare.None)
	{
	}

	internal AppendableFileWriter(string path, bool append, FileShare share)
	{
		try
		{
			// A true append selects FileMode.Append; otherwise FileMode.Create empties any
			// existing file.
			S = SchemaFileReader.N(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
		}
		catch (Exception ex)
		{
			// Any failure while opening reaches callers as an IOException, with the original kept
			// as the inner exception.
			throw new IOException(ex.Message, ex);
		}
	}
}
