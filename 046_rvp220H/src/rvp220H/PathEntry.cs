using System;

namespace rvp220H
{
    internal sealed class PathEntry
    {
        public string Name;

        public string Id;

        public string Folder;

        public string OriginalPath;

        public PathEntry() { Name = ""; Id = ""; Folder = ""; OriginalPath = ""; }

        /// <summary>
        /// Stores the single path as both Name and OriginalPath, leaving Id and Folder empty.
        /// </summary>
        public PathEntry(string path) { Name = path; Id = ""; Folder = ""; OriginalPath = path; }

        public PathEntry(string id, string name, string folder, string originalPath) { Name = name; Id = id; Folder = folder; OriginalPath = originalPath; }

        public string GetFullPath()
        {
            string path = Name;
            // A slash is added only when Folder is non-empty and lacks a trailing one, so Folder
            // "a" with Name "b" gives "a/b", while an empty Folder gives just "b".
            bool hasSeparator = Folder.Length <= 0 || Folder.EndsWith("/");
            if (!hasSeparator)
            {
                path = "/" + path;
            }

            path = Folder + path;
            string result = path;
            return result;
        }

        public bool Matches(string path)
        {
            // Compares against OriginalPath, then Name, then the joined full path, and stops at
            // the first ICY.b that returns true.
            bool result = ICY.b(OriginalPath, path) || ICY.b(Name, path) || ICY.b(path, GetFullPath());
            return result;
        }
    }
}
