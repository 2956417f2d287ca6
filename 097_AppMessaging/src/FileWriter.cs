/*
 * Opens a file for writing via SettingsFile.OpenFile into the inherited stream field; the shorter
 * constructors default to overwriting with exclusive access.
 */
using System;
using System.IO;

namespace App.Messaging
{
    internal sealed class FileWriter : FileHandleBase
    {
        internal FileWriter(global::System.String path)
            : this(path, false)
        {
        }

        internal FileWriter(global::System.String path, global::System.Boolean append)
            : this(path, append, global::System.IO.FileShare.None)
        {
        }

        internal FileWriter(global::System.String path, global::System.Boolean append, global::System.IO.FileShare share)
        {
            try
            {
                // Append writes after existing content; Create truncates an existing file or makes
                // a new one.
                stream = SettingsFile.OpenFile(path, (append ? global::System.IO.FileMode.Append : global::System.IO.FileMode.Create), global::System.IO.FileAccess.Write, share);
            }
            catch (global::System.Exception exception)
            {
                // Every opening failure becomes an IOException, keeping the original as inner
                // exception.
                throw new global::System.IO.IOException(exception.Message, exception);
            }
        }
    }
}
