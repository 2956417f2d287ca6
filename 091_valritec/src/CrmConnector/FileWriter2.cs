/*
 * Opens a file for writing through FileOpener and stores the stream on the base class, rethrowing
 * any open failure as an IOException that keeps the original exception.
 */
using System;
using System.IO;

namespace CrmConnector {
	internal sealed class FileWriter2 : FileWriterBase {
		internal FileWriter2(string path) : this(path,false) {
		}

		/// <summary>
		/// By default the file is replaced rather than appended to, and other handles are denied
		/// access.
		/// </summary>
		internal FileWriter2(string path, bool append) : this(path,append, FileShare.None) {
		}

		internal FileWriter2(string path, bool append, FileShare share) {
			// append selects FileMode.Append; otherwise FileMode.Create is requested.
			try { this.Stream = FileOpener.Open(path,append ? FileMode.Append : FileMode.Create,FileAccess.Write,share); }
			catch ( System.Exception ex ) { throw new IOException(ex.Message,ex); }
		}
	}
} // End of CrmConnector.
