/*
 * Opens a file for writing, storing the handle in ahz, with constructors that default to
 * overwriting and no sharing.
 */
namespace App.Lookups 
{
    internal sealed class FileWriter2 : EX
    {
        internal FileWriter2(string path) : this(path, false)
        {
        }

        internal FileWriter2(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append true keeps existing content; false uses Create, which truncates an
                // existing file.
                ahz = FileOpener.c(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every failure is rethrown as IOException, keeping the message and original
                // exception, so callers catch one type.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
