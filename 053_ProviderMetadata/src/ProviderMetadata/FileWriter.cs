/*
 * Constructor overloads open a file for writing; each chains to the four-argument one, which by
 * default overwrites and shares nothing.
 */
namespace ProviderMetadata
{
    internal sealed class FileWriter : FileWriterBase
    {
        internal FileWriter(FileAccessor accessor) : this(accessor.z(), false)
        {
        }

        internal FileWriter(string path) :         this(path, false)
        {
        }

        internal FileWriter(string path, bool append) :
            this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is true the mode is FileMode.Append, otherwise FileMode.Create; the
                // result is kept in w.
                w = FileAccessor.g(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Any exception type surfaces as IOException with the same message, keeping the
                // original as inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
