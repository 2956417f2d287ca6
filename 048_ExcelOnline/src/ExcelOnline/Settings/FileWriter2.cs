/*
 * Every constructor funnels into the last one, which defaults to overwriting with no sharing,
 * picks Append or Create mode and rethrows any failure as IOException.
 */
using System;
using System.IO;

namespace ExcelOnline.Settings
{
	internal sealed class FileWriter2 : WriterBase
	{
		internal FileWriter2(FileLocation location)
			: this(location.R(), false)
		{
		}

		internal FileWriter2(string path)
			: this(path, false)
		{
		}

		internal FileWriter2(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				this.t = FileLocation.A(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Keeps the original message and inner exception, so callers need catch only
				// IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
