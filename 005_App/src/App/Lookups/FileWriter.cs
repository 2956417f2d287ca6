/*
 * Opens a file for writing, either truncating and recreating it or appending, and stores the
 * opened stream in Stream.
 */
using System;
using System.IO;

namespace App.Lookups
{
	internal sealed class FileWriter : StreamBase
    {
        internal FileWriter(string path) : this(path, append: false)
        {
        }

        /// <summary>
        /// By default, FileShare.None keeps other handles from opening the file while this one
        /// holds it.
        /// </summary>
        internal FileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal FileWriter(string path, bool append, FileShare share)
        {
            try
            {
                Stream = FileStreamFactory.Create(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as an IOException that keeps the original message and
                // holds the cause as its inner exception.
                throw new IOException(ex.Message, ex);
            }
        }
	}
}
