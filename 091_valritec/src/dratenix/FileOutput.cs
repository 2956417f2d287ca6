/*
 * Opens a file for writing and stores the result of HfQ.o in O; the shorter constructors chain to
 * the three-argument one, which defaults to Create mode and no sharing.
 */
#pragma warning disable 1591

namespace dratenix
{
    
    
    /// <summary>
    /// Writes to a file.
    /// </summary>
    internal sealed class FileOutput : HYC
    {
        
        #region constructor
        /// <summary>
        /// Initializes a new instance of the FileOutput class.
        /// </summary>
        /// <param name="path">FileName</param>
        internal FileOutput(string path): this(path, false)
        {
        }
		internal FileOutput(string path, bool append): this(path, append, System.IO.FileShare.None)
        {
        }
        internal FileOutput(string path, bool append, System.IO.FileShare share)
        {
            try
            {
                // When append is true the mode is FileMode.Append; when false it is
                // FileMode.Create, which truncates an existing file.
                O = HfQ.o(path, ((append == true) ? System.IO.FileMode.Append : System.IO.FileMode.Create), System.IO.FileAccess.Write, share);
            }
            catch (System.Exception ex)
            {
                // Any failure, whatever its type, is rethrown as IOException, with the original
                // kept as the inner exception.
                throw (new System.IO.IOException(ex.Message, ex));
            }
        }
        #endregion

    }
}
