/*
 * Opens a file for writing, replacing it unless append is set; other processes get no access to it
 * unless a share mode is passed.
 */
namespace mivavik170g
{
    sealed class FileOutputStream : auk
    {
        internal FileOutputStream(string path) : this(path, false) { }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                this.f = HXD.b(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every exception thrown while opening becomes an IOException with the same
                // message and the original as its cause.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
