namespace App.Records
{
    /// <summary>
    /// The file system as the file operations use it. Option strings hold letters: "f" forces
    /// (creates missing parent directories, or replaces an existing target).
    /// </summary>
    internal interface IFileService
    {
        /// <summary>
        /// Whether a file or directory exists at the path.
        /// </summary>
        bool QB(string path, string options);

        /// <summary>
        /// "file" or "dir", as the path is.
        /// </summary>
        string Qe(string path, string options);

        /// <summary>
        /// The entries of a directory that match the mask; kind is "file", "dir" or "all".
        /// </summary>
        FileEntry[] g(string path, string mask, string kind);

        void QY(string path, string options);

        void QN(string path, string options);

        void S(string source, string destination, string options);

        string xg(string path);

        object O(string path, string mode, bool binary);
    }
}
