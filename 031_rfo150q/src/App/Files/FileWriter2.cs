/*
 * Opens a file for writing through constructors that default to overwriting with no sharing, and
 * stores the resulting stream in the inherited stream field.
 */
using System;
using System.IO;

namespace App.Files
{
	internal sealed class FileWriter2 : WriterBase
	{
		internal FileWriter2(FileLocation location) : this(location.GetFullPath(), false)
		{
		}

		internal FileWriter2(string path) : this(path, false)
		{
		}

		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// Append keeps existing content, while Create truncates or creates the file.
				this.stream = FileLocation.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every open failure surfaces as IOException, with the original exception kept as
				// inner.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
