/*
 * Holds a named path item with owner, directory and alias strings, builds its full path by joining
 * directory and name, and tests a string against alias, name or that full path.
 */
using System;

namespace dwo200f
{
    internal sealed class PathEntry
    {
        public string Name;
        public string Owner;
        public string Directory;
        public string Alias;

        public PathEntry()
        {
            Name = "";
            Owner = "";
            Directory = "";
            Alias = "";
        }

        /// <summary>
        /// Alias starts equal to the name.
        /// </summary>
        public PathEntry(string name)
        {
            Name = name;
            Owner = "";
            Directory = "";
            Alias = name;
        }

        public PathEntry(string owner, string name, string directory, string alias)
        {
            Name = name;
            Owner = owner;
            Directory = directory;
            Alias = alias;
        }

        public string GetFullPath()
        {
            string path = Name;
            // A slash is added only for a non-empty directory without a trailing one: "a" and "b"
            // give "a/b", "a/" gives "a/b", "" gives "b".
            bool noSeparatorNeeded = Directory.Length <= 0 || Directory.EndsWith("/");
            if (!noSeparatorNeeded)
            {
                path = "/" + path;
            }
            path = Directory + path;
            string result = path;
            return result;
        }

        public bool Matches(string value)
        {
            // The full-path check passes value first, unlike the other two.
            bool result = qyo.U(Alias, value) || qyo.U(Name, value) || qyo.U(value, GetFullPath());
            return result;
        }
    }
}
