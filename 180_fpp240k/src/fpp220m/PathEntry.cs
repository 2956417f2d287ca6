using System;

namespace fpp220m
{
    // Entry of a folder listing, addressed by a relative path below a parent path
    sealed class PathEntry
    {
        public string RelativePath;
        public string Name;
        public string ParentPath;
        public string AlternatePath;

        // Default constructor
        public PathEntry()
        {
            // Fields start empty rather than null so GetPath can read ParentPath.Length.
            RelativePath = "";
            ParentPath = "";
            Name = "";
            AlternatePath = "";
        }

        /// Simple constructor
        /// <param name="path"><c>path</c> path to object in the disk.</param>
        public PathEntry(string path)
        {
            RelativePath = path;
            ParentPath = "";
            Name = "";
            // With no parent, the alternate path starts equal to the relative path.
            AlternatePath = path;
        }

        /// Constructor
        /// <param name="name">Entry name.</param>
        /// <param name="relativePath">Path relative to the parent path.</param>
        /// <param name="parentPath">Parent path.</param>
        /// <param name="alternatePath">Alternate path of the entry.</param>
        public PathEntry(string name, string relativePath, string parentPath, string alternatePath)
        {
            RelativePath = relativePath;
            Name = name;
            ParentPath = parentPath;
            AlternatePath = alternatePath;
        }

        /// Object path function. Joins the parent path and the relative path.
        public string GetPath()
        {
            var cp = RelativePath;
            // A slash is inserted only when the parent is non-empty and lacks a trailing one, e.g.
            // "a" + "b" gives "a/b", "a/" + "b" gives "a/b", and "" + "b" gives "b".
            if (ParentPath.Length > 0 && !ParentPath.EndsWith("/")) cp = "/" + cp;
            cp = ParentPath + cp;
            return cp;
        }

        /// Returns true when <paramref name="path"/> refers to this entry.
        public bool Matches(string path)
        {
            // Any one of three comparisons suffices: against the alternate path, the bare relative
            // path, or the joined path. The argument order of the last call is reversed.
            return Xrg.v(AlternatePath, path) || Xrg.v(RelativePath, path) || Xrg.v(path, GetPath());
        }
    }
}
