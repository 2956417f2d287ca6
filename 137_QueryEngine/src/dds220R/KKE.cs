/*
 * Opens a file for writing by chaining constructors that default to FileMode.Create and
 * FileShare.None, and rethrows any failure while opening as an IOException.
 */
using System;
using System.IO;

namespace dds220R
{
    sealed class KKE : TV
	{
		internal KKE(KKx kkx) : this(kkx.B(), false)
		{
		}

		internal KKE(string filePath) : this(filePath, false)
		{
		}

		internal KKE(string filePath, bool append) : this(filePath, append, FileShare.None)
		{
		}

		internal KKE(string filePath, bool append, FileShare share)
		{
			try
			{
				w = KKx.I(filePath, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// The original exception stays as the inner exception, so callers that catch
				// IOException can still see the cause.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
