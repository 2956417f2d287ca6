/*
 * Write-only stream whose constructors default to overwrite with no sharing, pass the settings to
 * OAuthSettingsFile.L, and rethrow failures as IOException.
 */
using System;
using System.IO;

namespace CalendarEvents
{
    internal sealed class SharedFileWriter : FileStream
    {
        internal SharedFileWriter(string path) : this(path, false)
        {
        }

        internal SharedFileWriter(string path, bool append) : this(path, append, FileShare.None)
        {
        }

        internal SharedFileWriter(string path, bool append, FileShare share)
        {
            try
            {
                // A true append selects FileMode.Append, and false selects FileMode.Create.
                X = OAuthSettingsFile.L(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception.
                throw new IOException(e.Message, e);
            }
        }
    }
}
