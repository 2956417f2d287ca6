namespace YouTubeAnalytics
{
    internal sealed class FileWriter : StreamWriterBase
    {

        //
        // Summary:
        //     The constructor.
        internal FileWriter(string path)
            : this(path, false)
        {
        }

        //
        // Summary:
        //     Allows opening a file for appending.
        internal FileWriter(string path, bool append)
            : this(path, append, System.IO.FileShare.None)
        {
        }

        //
        // Summary:
        //     Allows opening a file for appending, and sharing with another process.
        internal FileWriter(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // Append writes after existing content; Create truncates an existing file.
                I = FileOpener.d(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e)
            {
                // Every failure, not only I/O ones, becomes an IOException with the same message
                // and the original as inner exception, so callers need to catch only one type.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
