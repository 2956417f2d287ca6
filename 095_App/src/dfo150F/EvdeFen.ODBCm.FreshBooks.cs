/*
 * Constructor chain defaults to overwrite mode with no file sharing, and always hands write access
 * to aKF.Y.
 */
namespace dfo150F
{
    internal sealed class FileOutputStream : aEl
    {
        internal FileOutputStream(string path) : this(path, false) { }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
        /// <summary>
        /// Append selects FileMode.Append, otherwise FileMode.Create; any exception becomes an
        /// IOException keeping its message and inner exception.
        /// </summary>
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) { try { X = aKF.Y(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share); } catch (System.Exception exception) { throw new System.IO.IOException(exception.Message, exception); } }
    }
}
