/*
 * Passes a path to HostIdentity.N with Create or Append mode, write access and a share setting,
 * storing the result in v and turning any failure into an IOException.
 */
namespace App.Session
{
    internal sealed class FileWriter2 : RequestStream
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
                this.v = HostIdentity.N(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create,
                    System.IO.FileAccess.Write, share);
            }
            catch (System.Exception e)
            {
                // Every exception type is wrapped here with its message and inner exception kept,
                // so callers need to catch only IOException.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }
}
