/*
 * Opens a file for writing; the shorter constructors default to overwriting without sharing, and
 * any failure while opening is rethrown as an IOException.
 */
using System;
using System.IO;
namespace App.FileIO
{
	internal sealed class FileWriter : StreamWriterBase
	{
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
				this.h = FileOpener.d(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception innerException)
			{
				// Keeps the original message and the original exception as InnerException.
				throw new IOException(innerException.Message, innerException);
			}
		}
	}
}
