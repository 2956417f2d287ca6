using System;
using System.IO;

namespace galveRel
{
	/// <summary>
	/// Writer over a file stream that reports open failures as IOException.
	/// </summary>
	internal sealed class Mss : Rkk
	{
		internal Mss(string path)
			: this(path, append: false)
		{
		}
		
		internal Mss(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}
		
		internal Mss(string path, bool append, FileShare fileShare)
		{
			try
			{
				// Create empties an existing file; Append keeps its contents.
				ell = RZs.U(path, (append ? FileMode.Append : FileMode.Create), System.IO.FileAccess.Write, fileShare);
			}
			catch (Exception ex)
			{
				// Every open failure becomes IOException, with the original kept as the inner
				// exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
