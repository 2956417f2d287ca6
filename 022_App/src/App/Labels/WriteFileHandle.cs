/*
 * Opens a file for writing, overwriting it unless append is set, and keeps what FileOpener.U
 * returns in the inherited I.
 */
using System;

namespace App.Labels
{
	internal sealed class WriteFileHandle : FileHandleBase
	{
		internal WriteFileHandle(string path) : this(path, false)
		{
		}

		/// <summary>
		/// By default no other handle may share the file.
		/// </summary>
		internal WriteFileHandle(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal WriteFileHandle(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				base.I = FileOpener.U(path, (!append) ? System.IO.FileMode.Create : System.IO.FileMode.Append, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Every failure surfaces as IOException, with the original exception kept as
				// inner.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
