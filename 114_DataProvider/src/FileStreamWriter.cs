/*
 * Constructors default to FileMode.Create and FileShare.None, then pass the path, the mode, write
 * access and the sharing setting to FileOpener.j, keeping the result in Y.
 */
namespace DataProvider {
	using System;
	using System.IO;
	
	internal sealed class FileStreamWriter : StreamWrapperBase {
		internal FileStreamWriter(string path) : this(path, false) {
		}
		
		internal FileStreamWriter(string path, bool append) : this(path, append, FileShare.None) {
		}
		
		internal FileStreamWriter(string path, bool append, FileShare access) {
			try {
				this.Y = FileOpener.j(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, access);
			} catch (Exception ex) {
				// Any failure is rethrown as an IOException that wraps the original exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
