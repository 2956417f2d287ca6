/*
 * Passes a path to piZ.d with write access, choosing Append or Create mode, and rethrows any
 * failure as an IOException that keeps the original message and exception.
 */
using System;
using System.IO;

// ReSharper disable once CheckNamespace
namespace eeo160j
{
    internal sealed class pSe : Sem
    {
        /// <summary>
        /// Append defaults to false, which selects FileMode.Create.
        /// </summary>
        internal pSe(string path) : this(path, false)
        { }

        /// <summary>
        /// Sharing defaults to FileShare.None.
        /// </summary>
        internal pSe(string path, bool append) :
            this(path, append, FileShare.None)
        { }

        internal pSe(string path, bool append, FileShare share)
        {
            // Exceptions of every type become an IOException here, so callers need catch only that
            // type.
            try { p = piZ.d(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); }
#pragma warning disable CC0004
            catch (Exception exception) { throw new IOException(exception.Message, exception); }
#pragma warning restore
        }
    }
}
