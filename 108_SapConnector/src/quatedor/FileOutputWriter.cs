/*
 * Sets up a write-only file target at path, in append or create mode with a chosen sharing mode,
 * and reports any failure as an IOException.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;

using quatedor;

namespace quatedor {
	internal sealed class FileOutputWriter : Tdr {
		internal FileOutputWriter(string path) : this(path, false) {
		}

		/// <summary>
		/// Defaults to FileMode.Create and FileShare.None.
		/// </summary>
		internal FileOutputWriter(string path, System.Boolean append) : this(path, append, System.IO.FileShare.None) {
		}

		internal FileOutputWriter(string path, System.Boolean append, System.IO.FileShare share) {
			try {
				// FileMode.Create truncates an existing file, while Append keeps its contents and
				// writes at the end.
				this.R = TiE.H(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			} catch(System.Exception ex) {
				// Every exception type is rethrown as IOException, keeping the message and the
				// original as the inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}

	}
}
