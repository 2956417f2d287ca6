/*
 * Opens a file for writing through FileOpener.P, in append or create mode with a chosen share
 * setting, and rethrows any failure as an IOException.
 */
using System;
using System.IO;

namespace App.Records { 
	internal sealed class FileWriter2 : StreamBase
	{
			/// <summary>
			/// Defaults to create mode and FileShare.None.
			/// </summary>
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
					e = FileOpener.P(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
				}
				catch (Exception ex)
				{
					// The original exception is kept as InnerException, and its message is reused.
					throw new IOException(ex.Message, ex);
				}
			}
		}
}
