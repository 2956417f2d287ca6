/*
 * Opens a path for writing through foV.W in Append or Create mode, keeps the result in ewk, and
 * rethrows any failure as an IOException.
 */
using System;
using System.IO;

namespace dlo220N
{
	internal sealed class FileOutputStream : QcL
	{
		/// <summary>
		/// Shorter overloads default to Create mode and FileShare.None.
		/// </summary>
		internal FileOutputStream(string path)
			: this(path, false)
		{
		}

		internal FileOutputStream(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileOutputStream(string path, bool append, FileShare share)
		{
			try
			{
				ewk = foV.W(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Callers only need to catch IOException, and the original exception stays
				// available as InnerException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
