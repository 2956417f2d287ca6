/*
 * Picks Append or Create mode from a flag, defaulting to Create with FileShare.None, and stores
 * XHM.f's result in p.
 */
using System;
using System.IO;

namespace alteRex
{
	internal sealed class FileOutputStream : Xff
	{
		internal FileOutputStream(string file) : this(file, false) { }

		internal FileOutputStream(string file, bool append) : this(file, append, FileShare.None) { }

		internal FileOutputStream(string file, bool append, FileShare share)
		{
			try
			{
				p = XHM.f(file, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure surfaces as IOException, keeping the original message and inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
