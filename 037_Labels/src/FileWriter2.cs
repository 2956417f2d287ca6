/*
 * Opens a file for writing through FileOpener.O and stores the result in the inherited field q,
 * with the shorter constructors defaulting to overwrite mode and no sharing.
 */
namespace Labels
{
    using System;
    using System.IO;

    internal sealed class FileWriter2 : WriterBase2
    {
        internal FileWriter2(string path) : this(path, false)
        {
        }

        internal FileWriter2(string path, bool append) : this(path, append, System.IO.FileShare.None)
        {
        }

        internal FileWriter2(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // With append true the mode is FileMode.Append; otherwise it is FileMode.Create.
                this.q = FileOpener.O(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, 
                    System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Every failure is rethrown as IOException, keeping the message and the original
                // as inner exception.
                throw new System.IO.IOException(ex.Message, ex);
            }
        }
    }
}
