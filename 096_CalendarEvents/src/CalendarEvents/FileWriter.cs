namespace CalendarEvents
{
    using System.IO;

    using SIO = System.IO;

    /// <summary>
    /// Overloads without a share argument pass FileShare.None, so no other process can open the
    /// file meanwhile; those without append replace existing content.
    /// </summary>
    internal sealed class FileWriter : ContentStream
    {
        // ‘file’ – Represents the file to write to.
        internal FileWriter(LocalFile file)
            : this(file.A(), false)
        {
        }

        // ‘fileName’ – Represents the name of a file.
        internal FileWriter(string fileName)
            : this(fileName, false)
        {
        }

        // ‘fileName’ – Represents the name of a file.
        // ‘append’ – Indicates whether data being written to the file will be appended to the end of the file, or overwrite the file.
        internal FileWriter(string fileName, bool append)
            : this(fileName, append, FileShare.None)
        {
        }

        // ‘fileName’ – Represents the name of a file.
        // ‘append’ – Indicates whether data being written to the file will be appended to the end of the file, or overwrite the file.
        // ‘share’ – Indicates if other processes have access to the file.
        internal FileWriter(string fileName, bool append, FileShare share)
        {
            try
            {
                // False requests FileMode.Create, which replaces an existing file's content.
                this.m = LocalFile.n(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);

                return;
            }
            catch (System.Exception e)
            {
                // Every failure, not only I/O ones, surfaces as IOException with the original kept
                // as inner exception.
                throw new SIO.IOException(e.Message, e);
            }
        }
    }
}
