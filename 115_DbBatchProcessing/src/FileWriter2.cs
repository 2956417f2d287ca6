/*
 * Opens a file for writing; the shorter constructors default to FileMode.Create, which truncates
 * an existing file, and FileShare.None.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;

namespace DbBatchProcessing
{
	internal sealed class FileWriter2 : FileWriterBase
	{
		internal FileWriter2(String path) : this(path, false) { }
		internal FileWriter2(String path, bool append) : this(path, append, FileShare.None) { }
		internal FileWriter2(String path, bool append, FileShare share)
		{
			try {
				r = FileOpener.Y(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (System.Exception ex) {
				// Any opening failure becomes an IOException that keeps the original message and
				// exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
