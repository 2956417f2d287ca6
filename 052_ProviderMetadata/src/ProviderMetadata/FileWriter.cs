/*
 * Opens a write-only file stream for a StreamWriterBase, with every constructor chaining down to
 * the path, append and share overload.
 */
using System;
using System.IO;

namespace ProviderMetadata
{

	internal sealed class FileWriter : StreamWriterBase
	{

		internal FileWriter(FileOpener opener)
			: this(opener.xR(), false)
		{
		}

		internal FileWriter(FileOpener opener, bool append)
			: this(opener.xj(), append)
		{
		}

		internal FileWriter(string path)
			: this(path, false)
		{
		}

		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				// Append keeps existing content, while Create truncates an existing file or makes
				// a new one.
				I = FileOpener.h(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure, including argument errors, surfaces as IOException with the
				// original kept as the inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
