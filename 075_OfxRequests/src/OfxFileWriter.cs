/*
 * Opens a file for writing through FileOpener, either appending or creating and overwriting, with
 * no sharing unless a FileShare is given.
 */
using System;

namespace OfxRequests {
	internal sealed class OfxFileWriter : IOfxStream {
		internal OfxFileWriter(string path) : this(path, false) {
		}

		internal OfxFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
		}

		internal OfxFileWriter(string path, bool append, System.IO.FileShare share) {
			try {
				this.b = FileOpener.d(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch (Exception ex) {
				// Whatever exception opening throws, callers see an IOException carrying the same
				// message, with the original as inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
