/*
 * Opens a file for writing through a factory call, in append or create mode, and turns any failure
 * into an IOException that keeps the original exception as its inner exception.
 */
namespace App.FileIO
{
    internal sealed class SafeFileWriter : FileStreamWrapper
    {
        internal SafeFileWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Without a share argument, FileShare.None is passed on.
        /// </summary>
        internal SafeFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal SafeFileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append adds to the end of an existing file, while Create overwrites it.
                this.v = FileStreamFactory.a(path,
                              (append) ? System.IO.FileMode.Append
                                       : System.IO.FileMode.Create,
                              System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
