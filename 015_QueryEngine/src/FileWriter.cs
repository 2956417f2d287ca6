/*
 * Requests a write-access stream from FileTarget.Open and stores it in Stream; the shorter
 * constructors chain into the four-argument one, defaulting to Create mode and FileShare.None.
 */
using System;
using System.IO;

namespace QueryEngine
{
	internal sealed class FileWriter : FileWriterBase
	{
		internal FileWriter(FileTarget target) : this(target.GetPath(), false)
		{
		}



		internal FileWriter(string path) : this(path, false)
		{
		}



		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}




		internal FileWriter(string path, bool append, FileShare share)
		{
			try
			{
				Stream = FileTarget.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Any failure while opening surfaces as IOException, keeping the original
				// exception as its inner one.
				throw new IOException(e.Message, e);
			}
		}
	}
}
