/*
 * Opens a file for writing with no sharing by default, appending or truncating, and reports any
 * opening failure as an IOException.
 */
namespace sx220t
{
	using System;
	using System.IO;

	sealed class tEh : xy
	{
		internal tEh(tuL file) : this(file.hh(), false) {}
		internal tEh(tuL file, bool append) : this(file.hG(), append) {}
		internal tEh(string s) : this(s, false) {}
		internal tEh(string s, bool append) : this(s, append, FileShare.None) {}
		internal tEh(string s, bool append, FileShare share)
		{
			try
			{
				this.V = tuL.n(s, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// Keeps the original exception as the inner exception, so its cause is not lost.
				throw new IOException(e.Message, e);
			}
		}
	}
}
