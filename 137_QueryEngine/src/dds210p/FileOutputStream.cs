/*
 * Opens a file for writing through a constructor chain that defaults to overwriting without
 * sharing, and reports every opening failure as an IOException.
 */
using System;

namespace dds210p
{
    internal sealed class FileOutputStream : grA
    {
        internal FileOutputStream(string path)
            :
            this(path, false)
        {
        }

        internal FileOutputStream(string path, bool append)
            :
            this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is true, FileMode.Append is used; otherwise FileMode.Create replaces
                // any existing file.
                this.u = gVX.I(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share) ;
            }
            catch(Exception x)
            {
                // The original exception is kept as the inner exception.
                throw new System.IO.IOException(x.Message, x);
            }
        }
    }
}
