/// <summary>
/// Asks FileOpener for a write-only handle, in Append or Create mode with no sharing unless given,
/// keeps it in C, and turns any failure into an IOException.
/// </summary>
internal sealed class FileWriter : StreamBase2
{
    internal FileWriter(string path) : this(path, false)
    {
    }

    internal FileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
    {
    }

    internal FileWriter(string path, bool append, System.IO.FileShare share)
    {
        try
        {
            this.C = FileOpener.u(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
        }
        catch (System.Exception ex)
        {
            // Callers only need to catch IOException, and the original exception stays reachable
            // as InnerException.
            throw new System.IO.IOException(ex.Message, ex);
        }
    }
}
