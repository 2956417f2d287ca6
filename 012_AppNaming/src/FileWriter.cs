/*
 * Constructors chain to one that passes Append or Create mode, write access and a share mode to a
 * factory call, turning any failure into an IOException.
 */
using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using Stream = System.IO.Stream;
using System.Runtime.Remoting;
using System.Windows.Forms;

namespace App.Naming
{
	internal sealed class FileWriter : FileSinkBase
	{
		/// <summary>
		/// Defaults to Create mode and FileShare.None through the chain below.
		/// </summary>
		internal FileWriter(string path) : this(path, false) { }
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None) { }
		internal FileWriter(string path, bool append, FileShare share)
		{
			try {
				p = FileStreamFactory.j(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Keeps the original message and the original exception as the inner one, so
				// callers only need to catch IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
