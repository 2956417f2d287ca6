namespace App.Records
{
    /// <summary>
    /// One entry of a directory listing.
    /// </summary>
    internal sealed class FileEntry
    {
        /// <summary>Name.</summary>
        internal string W;
        /// <summary>Full path.</summary>
        internal string x;
        /// <summary>"file" or "dir".</summary>
        internal string C;
        /// <summary>Creation time.</summary>
        internal string e;
        /// <summary>Last access time.</summary>
        internal string Q;
        /// <summary>Last write time.</summary>
        internal string s;
        /// <summary>Attributes, as a list.</summary>
        internal string F;
        /// <summary>Size in bytes.</summary>
        internal long g;
        /// <summary>Last write time as a file time, which tells versions of one path apart.</summary>
        internal long N;
    }
}
