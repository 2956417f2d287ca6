/*
 * Opens a file for writing via FileItem.Open as this stream's BaseStream; the shorter constructors
 * default to truncating and to no sharing.
 */
using System;
using System.IO;
namespace ralvetro
{
	internal sealed class FileOutputStream : OutputStream
	{
		internal FileOutputStream(FileItem file) : this(file.GetPath(), false)
			{
			
		}
		internal FileOutputStream(string path) : this(path, false)
			{
			
		}
		internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
			{
			
		}
		internal FileOutputStream(string path, bool append, FileShare share)
		{
		try
		{
		BaseStream = FileItem.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
		}
		catch (Exception ex)
		{
		// Any opening failure becomes an IOException with the same message, keeping the original
		// as inner exception.
		throw new IOException(ex.Message, ex);
		}
		
		}

	}
}
