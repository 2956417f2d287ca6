/*
 * Opens a file for writing via FileHelper.OpenFile and keeps the stream as this OutputStream's
 * InnerStream; the shorter constructors default to overwriting and no sharing.
 */
namespace StreamSupport
{
    internal sealed class FileOutputStream : OutputStream
    {
        internal FileOutputStream(string path)
            : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append keeps existing content; Create truncates an existing file or makes a new
                // one.
                this.InnerStream = FileHelper.OpenFile(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every failure becomes an IOException that wraps the original, so callers catch
                // one type.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
