/*
 * Constructors pass a path, Append or Create mode, write access and a sharing mode to
 * SettingsFile.C, defaulting to Create with FileShare.None.
 */
using System;

namespace Formatters
{
	internal sealed class FileWriter : IFileStream
	{
		internal FileWriter(string path) : this(path, false)
		{
		}

		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				this.C = SettingsFile.C(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every failure here is rethrown as IOException, keeping its message and inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
