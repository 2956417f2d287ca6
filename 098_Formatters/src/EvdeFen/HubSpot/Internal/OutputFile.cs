using System;
using System.IO;

namespace EvdeFen.HubSpot.Internal
{
	/// <summary>
	/// A file opened for writing, either appending to it or replacing it.
	/// </summary>
	internal sealed class OutputFile : FileBase
	{
        /// <summary>
        /// Opens a file for writing, replacing it, without shared access
        /// </summary>
        /// <param name="path">the full path</param>
        internal OutputFile(string path)
            : this(path, false)
        {
        }
        /// <summary>
        /// Opens a file for writing, appending to it or replacing it, without shared access
        /// </summary>
        /// <param name="path">the full path</param>
        /// <param name="append">true to append to the file</param>
        internal OutputFile(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }
		/// <summary>
		/// Opens a file for writing, appending to it or replacing it.
		/// </summary>
		/// <param name="path">the full path</param>
		/// <param name="append">true to append to the file</param>
		/// <param name="share">The kind of shared access you are allowing</param>
		internal OutputFile(string path, bool append, FileShare share)
		{
			try
			{
				// FileMode.Create empties an existing file or makes a new one. FileMode.Append
				// makes a missing file and writes at its end, and is only valid with
				// FileAccess.Write.
				this.Handle = FileStreams.Open(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception e0)
			{
				// Any failure, whatever its type, reaches callers as IOException with the same
				// message. The original exception is kept as the inner exception.
				throw new IOException(e0.Message, e0);
			}
		}
	}
}
