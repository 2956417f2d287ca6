/*
 * Opens a file for writing, either truncating it or appending to it, and turns any failure while
 * opening into an IOException.
 */
using System;
using System.IO;

namespace App.MarketoLeads
{
	
	internal sealed class FileWriter : WriterBase
	{
		
		internal FileWriter(string path) : this(path, false)
		{
		}

		
		/// <summary>
		/// Passes FileShare.None, so other opens of the file are declined while it is held.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
		{
		}

		
		internal FileWriter(string path, bool append, FileShare fileShare)
		{
			try
			{
				v = FileStreamFactory.v(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, fileShare);
			}
			catch (Exception inner)
			{
				// Keeps the original message and sets the caught exception as the inner one.
				throw new IOException(inner.Message, inner);
			}
		}
	}
}
