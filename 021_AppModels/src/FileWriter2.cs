/*
 * Opens a file for writing, either truncating or appending, and rethrows any failure as an
 * IOException that wraps the original error.
 */
using System;
using System.IO;
namespace App.Models
{
	internal sealed class FileWriter2 : FileStreamBase
	{
		internal FileWriter2(string path) : this(path, false)
		{
		}
		/// <summary>
		/// FileShare.None stops any other open of the file while this writer holds it.
		/// </summary>
		internal FileWriter2(string path, bool append) : this(path, append, FileShare.None)
		{
		}
		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				// When append is false, FileMode.Create replaces any existing contents.
				base.f = FileStreamFactory.k(path, (!append) ? FileMode.Create : FileMode.Append, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
