/*
 * Opens a file for writing via SIX.F and stores the result in inherited field A; each constructor
 * chains to the path-based one.
 */
namespace rvp220H
{
    internal sealed class FileOutputStream : nl
    {
        internal FileOutputStream(SIX file) : this(file.hh(), false) { }

        internal FileOutputStream(SIX file, bool append) : this(file.hb(), append) { }

        internal FileOutputStream(string path) : this(path, false) { }

        /// <summary>
        /// Without a share argument, the file is opened with FileShare.None.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append writes after existing content; Create truncates an existing file.
                A = SIX.F(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown as IOException, keeping the original as inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
