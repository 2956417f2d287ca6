/*
 * Write-only file access, set up by chained constructors that default to overwriting and to no
 * sharing, with every opening failure rethrown as an IOException.
 */
namespace Records
{
    internal sealed class FileWriter : FileStreamBase
    {
        internal FileWriter(string path) : this(path, false)
        {
        }
        internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }
        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // False append means FileMode.Create, which truncates any existing file; true
                // means FileMode.Append, which writes after its current end.
                q = FileOpener.O(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // The original exception is kept as InnerException, so callers need only catch
                // IOException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
