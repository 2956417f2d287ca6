using System;
using System.IO;

namespace rfo220k
{
	/// <summary>
	/// Writer for a text file.
	/// </summary>
	internal sealed class HSU : gR
	{
		/// <summary>
		/// Initializes an instance of the HSU class.
		/// </summary>
		/// <param name="file"><see cref="HHN"/> object representing a file.</param>
		internal HSU(HHN file)
			: this(file.b(), false)
		{
		}

		/// <summary>
		/// Initializes an instance of the HSU class.
		/// </summary>
		/// <param name="path">The path for the file.</param>
		internal HSU(string path)
			: this(path, false)
		{
		}

		/// <summary>
		/// Initializes an instance of the HSU class.
		/// </summary>
		/// <param name="path">The path for the file.</param>
		/// <param name="append">Append to the file instead of creating it anew.</param>
		internal HSU(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}

		/// <summary>
		/// Initializes an instance of the HSU class.
		/// </summary>
		/// <param name="path">The path for the file.</param>
		/// <param name="append">Append to the file instead of creating it anew.</param>
		/// <param name="share">Sharing mode for the file.</param>
		internal HSU(string path, bool append, FileShare share)
		{
			try
			{
				// Append keeps existing content and creates a missing file; Create truncates an
				// existing one. Append also requires write-only access.
				x = HHN.g(path, (append ? FileMode.Append : FileMode.Create), System.IO.FileAccess.Write, share);
			}
			catch (Exception ex2)
			{
				// Every failure, not only I/O ones (for example access denied or a bad path),
				// becomes an IOException with the same message, keeping the original as
				// InnerException.
				throw new IOException(ex2.Message, ex2);
			}
		}
	}
}
