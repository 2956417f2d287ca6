namespace App.Identity
{
    using System;
    using System.IO;

	/// <summary>
	///		Writes to a particular log file.
	/// </summary>
	internal sealed class FileWriter2 :
		StreamHandleBase
	{
		/// <summary>
		///     Open a log file for writing, overwriting its contents.
		/// </summary>
		/// <param name="log">Path and File name of log file.</param>
		internal FileWriter2(
			string log)
			:
			this(log, false)
		{ }
    	
    	/// <summary>
		///     Open a log file for writing.
		/// </summary>
		/// <param name="log">Path and File name of log file.</param>
		/// <param name="append">true if the file is to be appended; otherwise, false.</param>
		/// <exception cref="IOException">The file could not be opened.</exception>
		internal FileWriter2(
			string log,
			bool append)
			:
			this(log, append, FileShare.None)
		{
		}
		
		// Methods
		/// <summary>
		///     Open a log file for writing.
		/// </summary>
		/// <param name="log">Path and File name of log file.</param>
		/// <param name="append">true if the file is to be appended; otherwise, false.</param>
		/// <param name="fileShare">Sharing mode of the opened file.</param>
		/// <exception cref="IOException">The file could not be opened.</exception>
		internal FileWriter2(
			string log,
			bool append,
			FileShare fileShare)
		{
			try
			{
				// Append adds to the end of an existing file, while Create replaces its contents
				// or makes a new file.
				fs = FileOpener.Open(log,
					append ? FileMode.Append : FileMode.Create,
					FileAccess.Write,
					fileShare);
			}
			catch (Exception ex)
			{
				// Every failure, including argument and access errors, is rethrown as IOException
				// so callers handle one type; the original exception stays as InnerException.
				throw new IOException(ex.Message, ex);
			}
		}
    }
}
