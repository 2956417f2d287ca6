/*
 * Opens a file for write-only access, stores the result of gYQ.W in u, and rethrows any failure as
 * an IOException. The shorter constructors default to overwriting and to FileShare.None.
 */
namespace eo160G
{
    internal sealed class FileOutputStream : BLC
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // With append set to true, FileMode.Append writes after existing content.
                // Otherwise FileMode.Create truncates an existing file.
                u = gYQ.W(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every exception type is wrapped, keeping its message and the original as the
                // inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
