namespace App.Records
{
    /// <summary>
    /// Opens files as streams for the file operations.
    /// </summary>
    internal interface IFileStreamService
    {
        /// <summary>
        /// The full path of the file.
        /// </summary>
        string xg(string path);

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        object O(string path, string mode, bool binary);

        /// <summary>
        /// Opens the file for writing. Mode "w" writes; a "+" appends; an "f" creates missing
        /// parent directories.
        /// </summary>
        object M(string path, string mode, bool truncate);
    }
}
