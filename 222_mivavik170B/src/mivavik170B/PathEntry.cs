/*
 * Holds a named entry with its parent, path and source path, joins path and name into a
 * slash-separated full path, and tests a string against the entry.
 */
using System;

namespace mivavik170B
{
    internal sealed class PathEntry
    {
        public string Name;

        public string Parent;

        public string Path;

        public string SourcePath;

        public PathEntry()
        {
            this.Name = "";
            this.Parent = "";
            this.Path = "";
            this.SourcePath = "";
        }

        public PathEntry(string name)
        {
            this.Name = name;
            this.Parent = "";
            this.Path = "";
            this.SourcePath = name;
        }

        public PathEntry(string parent, string name, string path, string sPath)
        {
            this.Name = name;
            this.Parent = parent;
            this.Path = path;
            this.SourcePath = sPath;
        }

        /// <summary>
        /// A slash is added only when Path is non-empty and lacks a trailing one, so Path "a/b"
        /// with Name "c" gives "a/b/c", and an empty Path gives "c".
        /// </summary>
        public string GetFullPath()
        {
            string text = Name;
            bool flag = Path.Length > 0 && !Path.EndsWith("/");
            if (flag)
            {
                text = "/" + text;
            }
            text = Path + text;
            return text;
        }

        public bool Matches(string d)
        {
            // Stops at the first check that holds; the last passes d first, reversing the argument
            // order.
            bool flag = wuo.m(this.SourcePath, d) || wuo.m(Name, d) || wuo.m(d, GetFullPath());
            return flag;
        }
    }
}
