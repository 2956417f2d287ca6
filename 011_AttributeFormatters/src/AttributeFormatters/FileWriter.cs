/*
 * Opens a file for writing and stores what FileOpener.q returns in the base class's P, with every
 * constructor chaining into the four-argument one.
 */
namespace AttributeFormatters {
	internal sealed class FileWriter : WriterBase {
		internal FileWriter(FileOpener opener) : this(opener.e(), false)
		{
		}

		internal FileWriter(string path) : this(path, false)
		{
		}

		/// <summary>
		/// By default the file is not shared with other handles.
		/// </summary>
		internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Append mode adds to an existing file; otherwise Create truncates or creates it.
				base.P = FileOpener.q(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// Any failure while opening becomes an IOException, with the original kept as the
				// inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
