/*
 * Opens a file for write access; the shorter constructors default to overwriting with no sharing.
 */
namespace CertificateSelector
{
using System;
using System.IO;
internal sealed class FileWriter : FileStreamBase
{
	internal FileWriter(string path) : this(path, false) {}
	internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) { }

    internal FileWriter(string path, bool append, System.IO.FileShare share)
    {
        try {
            // Append keeps existing content; Create makes the file or truncates it.
            this.k = FileOpener.v(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
        } catch (Exception x) {
            // Any failure surfaces as an IOException with the original as its inner exception.
            throw new System.IO.IOException(x.Message, x);
        }
    }
}
}
