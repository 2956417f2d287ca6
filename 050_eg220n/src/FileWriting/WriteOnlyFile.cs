/*
 * Constructors pass a write access request, Append or Create, and a share mode (defaults: no
 * append, no sharing) to FileOpener, rethrowing any failure as IOException.
 */
using System;
using System.IO;

namespace FileWriting
{
	internal sealed class WriteOnlyFile : FileWriterBase
	{
		internal WriteOnlyFile(string path) : this(path, false)
		{
		}

		internal WriteOnlyFile(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal WriteOnlyFile(string path, bool append, FileShare share)
		{
			try
			{
				this.u = FileOpener.D(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays as InnerException, so callers need only catch
				// IOException yet keep the underlying cause.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
