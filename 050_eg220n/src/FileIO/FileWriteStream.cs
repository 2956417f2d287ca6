/*
 * Opens a file for writing through FileEntry.Open, with constructors that default to overwriting
 * and no sharing, and stores the result as the inner stream.
 */
using System;
using System.IO;

namespace FileIO
{
	internal sealed class FileWriteStream:StreamBase
	{
		internal FileWriteStream(FileEntry file):this(file.GetPath())
		{
		}
		
		internal FileWriteStream(string path):this(path,append:false)
		{
		}
		
		internal FileWriteStream(string path,bool append):this(path,append,System.IO.FileShare.None)
		{
		}
		
		internal FileWriteStream(string path,bool append,System.IO.FileShare share)
		{
			try
			{
				// FileMode.Create replaces any existing contents, while Append writes after them.
				this.InnerStream=FileEntry.Open(path,(append)?FileMode.Append:FileMode.Create,FileAccess.Write,share);
				return;
			}
			catch(System.Exception e)
			{
				// Every failure, including an IOException, is rewrapped as a new IOException that
				// keeps the original message and inner exception.
				throw new System.IO.IOException(e.Message,e);
			}
		}
	}
}
