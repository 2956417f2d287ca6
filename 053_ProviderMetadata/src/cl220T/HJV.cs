/*
 * Opens a file for writing into the inherited T, with overloads chaining to one constructor that
 * defaults to a new file and no sharing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace cl220T
{
    sealed class HJV : ma
    {
        internal HJV(HHW file) : this(file.H())
        {

        }
        internal HJV(string fileName) : this(fileName, false)
        {

        }
        internal HJV(string fileName, bool resume) : this(fileName, resume, FileShare.None)
        {

        }
        internal HJV(string fileName, bool resume, FileShare share) : base()
        {
            try
            {
                // Resume appends to existing content; otherwise FileMode.Create truncates or
                // creates the file.
                T = HHW.J(fileName, resume ? FileMode.Append : FileMode.Create, FileAccess.Write, share);

            }
            catch (Exception exception)
            {
                // Every failure surfaces as IOException, keeping the original message and inner
                // exception.
                throw new IOException(exception.Message, exception);
            }


        }


    }
}
