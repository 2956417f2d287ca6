/*
 * Opens a file for writing through KHe.H, either truncating or appending, and turns any failure
 * during opening into an IOException.
 */
namespace jalvaria
{
    internal sealed class FileStreamWriter : KXz
    {
        internal FileStreamWriter(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Passes FileShare.None, so by default other handles are not allowed to share the file.
        /// </summary>
        internal FileStreamWriter(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileStreamWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                this.b = KHe.H(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Wraps every exception type, keeping its message and the original as
                // InnerException.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
