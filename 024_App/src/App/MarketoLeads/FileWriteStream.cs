/*
 * Builds a write stream for a path through chained constructors that default to not appending and
 * FileShare.None, while the last constructor chooses the mode and wraps any failure in an
 * IOException.
 */
using System;
using System.IO;

namespace App.MarketoLeads
{
    internal sealed class FileWriteStream : StreamBase
    {
        internal FileWriteStream(string sideMetadata)
          : this(sideMetadata, false)
        {
        }

        internal FileWriteStream(string sideMetadata, bool resident)
          : this(sideMetadata, resident, FileShare.None)
        {
        }

        internal FileWriteStream(string sideMetadata, bool resident, FileShare inFileShare)
        {
            try
            {
                // resident set to true selects Append, which keeps existing content, and false
                // selects Create, which replaces it.
                this.p = FileOpener.d(sideMetadata, resident ? FileMode.Append : FileMode.Create, FileAccess.Write, inFileShare);
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
