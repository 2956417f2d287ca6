using System;
using System.IO;
using System.Security.Permissions;

namespace App.Items
{
	/// <summary>
	/// Opens a FileStream on a path with write access and no sharing permitted by default.
	/// </summary>
	internal sealed class FileStreamWriter : FileWriterBase
	{
        /// <summary>
        /// Opens a FileStream on the specified path for writing, replacing any existing content, with no sharing permitted.
        /// </summary>
        internal FileStreamWriter(string file)
            : this(file, false)
        {

        }

        /// <summary>
        /// Opens a FileStream on the specified path for writing with no sharing permitted.
        /// When create is true the stream appends to the file, otherwise the file is created or overwritten.
        /// </summary>
        internal FileStreamWriter(string file, bool create)
            : this(file, create, System.IO.FileShare.None)
        {
        }

        /// <summary>
        /// Opens a FileStream on the specified path for writing with the specified sharing option.
        /// When create is true the stream appends to the file, otherwise the file is created or overwritten.
        /// </summary>
        internal FileStreamWriter(string file, bool create, FileShare share)
        {

            try
            {
                // A true create means Append, which extends an existing file or makes a new one.
                // False means Create, which truncates. Append requires write-only access.
                base.U = FileOpener.D(file, create ? System.IO.FileMode.Append : System.IO.FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex)
            {
                // Every failure, including argument and access errors, surfaces as an IOException
                // with the same message and the original kept as InnerException.
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
