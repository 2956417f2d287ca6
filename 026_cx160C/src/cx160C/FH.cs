/*
 * Opens a path for writing and keeps the result in inherited u; each constructor chains down,
 * defaulting to truncate and FileShare.None.
 */
using System.IO;

namespace cx160C
{
	internal sealed class FH : oS
	{
		internal FH(aP file)
			: this(file.F(), false)
		{
		}

		internal FH(string path)
			: this(path, false)
		{
		}

		internal FH(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		internal FH(string path, bool append, FileShare share)
		{
			try
			{
				u = aP.N(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// Any failure is rethrown as IOException with the original as inner exception, so
				// callers catch one type.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
