/*
 * Opens a file for writing through FileOpener into the inherited stream; shorter overloads default
 * to overwriting with no sharing.
 */
using System;
using System.IO;

namespace App.Buffers {
	/// <summary>
	/// A file stream for writing.
	/// </summary>
	internal sealed class FileWriter2 : WriterBase {
        internal FileWriter2(string path)
            : this(path, false) {
        }

        internal FileWriter2(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, System.IO.FileShare share)
        {
            try {
                // Append keeps existing content; FileMode.Create truncates an existing file or
                // creates a new one.
                stream = FileOpener.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create,
                    System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e) {
                // Any opening failure surfaces as IOException, keeping the original message and
                // inner exception.
                throw new System.IO.IOException(e.Message, e);
            }
		}
	}
}
