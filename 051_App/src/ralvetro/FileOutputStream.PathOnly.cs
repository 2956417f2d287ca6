/*
 * Passes the path to wzY.W with write access and an append-or-create mode, stores the result in M,
 * and rewraps any failure as an IOException.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
namespace ralvetro
{
    internal sealed class FileOutputStream : wRl
    {
        internal FileOutputStream(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Chained defaults: the one-argument form means create mode, and both short forms use
        /// FileShare.None.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                M = wzY.W(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // The caught exception stays as the inner exception, so its type and stack trace
                // are not lost.
                throw new IOException(e.Message, e);
            }
        }
    }
}
