namespace rds150W
{
    using System;
    using System.IO;

    /// <summary>
    /// The shorter constructors default to not appending and to FileShare.None.
    /// </summary>
    internal sealed class FileStreamWriter : srT
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal FileStreamWriter(string path) : this(path, false)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal FileStreamWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal FileStreamWriter(string path, bool append, FileShare share)
        {
            try
            {
                //we need this constructor so we can tell it what permission to
                //specify when we open the file (needs to be FileShare.Read if we
                //wish to allow other programs to read this file while we're
                //writing to it).
                N = sXk.O(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Every failure, whatever its type, is rethrown as an IOException with the same
                // message and the original as its inner exception, so callers need only catch
                // IOException.
                throw new IOException(e.Message, e);
            }
        }


    }
}
