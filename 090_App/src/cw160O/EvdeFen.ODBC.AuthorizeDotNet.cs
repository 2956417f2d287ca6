/*
 * Opens a file for writing, overwriting or appending, and reports any failure to open as an
 * IOException.
 */
namespace cw160O {
	using System;
	using System.Web;
	using System.IO;
	using System.Data.Common;
	using System.Management;

	internal sealed class FileWriteStream : ynG {

		/// <summary>
		/// Defaults to overwriting with no sharing.
		/// </summary>
		internal FileWriteStream(string path)
			: this(path, false) {
		}
		internal FileWriteStream(string path, bool append)
			: this(path, append, FileShare.None) {
		}
		internal FileWriteStream(string path, bool append, FileShare share) {
			try {
				V = yQO.A(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			} catch (Exception e) {
				// The original exception stays as InnerException, so callers need only catch
				// IOException.
				throw new IOException(e.Message, e);
			}
		}
	}/*/FileWriteStream*/
}/*/cw160O*/
