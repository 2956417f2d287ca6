/*
 * Opens a file for writing via FileStreamOpener, either creating or truncating it or appending to
 * it, and reports any failure to open as an IOException.
 */
using System;
using System.IO;

namespace App.Records {
	internal sealed class FileWriter : FileStreamBase
	{
		internal FileWriter (string path) : this (path, false)
		{
		}

		/// <summary>
		/// FileShare.None lets no other open of the file share access while this stream is held.
		/// </summary>
		internal FileWriter (string path, bool append) : this (path, append, FileShare.None)
		{
		}

		internal FileWriter (string path, bool append, FileShare share)
		{
			try {
				stream = FileStreamOpener.Open (path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception ex) {
				// Every exception type is rethrown as IOException, keeping the original as the
				// inner exception.
				throw new IOException (ex.Message, ex);
			}
		}
	}
}
