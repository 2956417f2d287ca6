/*
 * Opens a file for writing through CHH.g, with the shorter constructors defaulting to overwrite
 * and no sharing, and rethrows any failure as an IOException.
 */
using System;
using System.IO;

namespace rpo150X
{
    sealed class CMX : Cqg
    {
        internal CMX(string path)
            : this(path, false)  
        {}

        internal CMX(string path, bool append)
            : this(path, append, FileShare.None)  
        {}

        internal CMX(string path, bool append, FileShare share)
        {
            try
            {
                // When append is false, FileMode.Create replaces any existing contents of the
                // file.
                q = CHH.g(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
