/*
 * Opens a file for writing through FileOpener.Open, either recreating or appending; every
 * constructor chains to the last one, which defaults to an unshared file.
 */
namespace FileWriting {
	using System;
	using System.IO;

	internal sealed class FileWriter : StreamBase {

		internal FileWriter(FileOpener stream) : this(stream.GetPath(), false) {
		}
		
		internal FileWriter(String path) : this(path, false) {
		}
		
		internal FileWriter(String path, bool append) : this(path, append, FileShare.None) {
		}
		
		internal FileWriter(String path, bool append, FileShare share) {	
			try {
				stream = FileOpener.Open(path, append ? FileMode.Append : FileMode.Create, 
					FileAccess.Write, share);
			} 
			catch (Exception e) {
				// Any failure is rethrown as IOException, keeping the original as inner exception.
				throw new IOException(e.Message, e);
			}			
		}
	}
}
