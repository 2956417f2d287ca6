/*
 * Hands a path, write access, an append-or-create mode and a share setting to klk.W and keeps the
 * result in V; the shorter constructors chain here, defaulting to create mode and FileShare.None.
 */
using System;
using System.IO;

namespace rfo150e
{
    internal sealed class kMW : kfT
    {
        internal kMW(string path)
            : this(path, false)
        {
        }

        internal kMW(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal kMW(string path, bool append, FileShare share)
        {
            try
            {
                this.V = klk.W(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any exception type is rewrapped as an IOException that keeps the message and the
                // inner exception, so callers need to catch only IOException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
