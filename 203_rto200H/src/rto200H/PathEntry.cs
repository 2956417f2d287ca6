/*
 * Stores an entry's name, owner, folder and alias, joins the folder and name into a path, and
 * tests a string against the alias, the name and that path.
 */
using System;

namespace rto200H
{
    internal sealed class PathEntry
    {
        public string Name;
        public string Owner;
        public string Folder;
        public string Alias;
        public PathEntry()
        {
            Name = "";
            Owner = "";
            Folder = "";
            Alias = "";
        }

        /// <summary>
        /// Alias defaults to the name.
        /// </summary>
        public PathEntry(string name)
        {
            Name = name;
            Owner = "";
            Folder = "";
            Alias = name;
        }

        public PathEntry(string owner, string name, string folder, string alias)
        {
            Name = name;
            Owner = owner;
            Folder = folder;
            Alias = alias;
        }

        public string GetFullPath()
        {
            string path = Name;
            // Folder "a" or "a/" with name "b" gives "a/b"; an empty folder gives just "b".
            bool noSeparatorNeeded = Folder.Length <= 0 || Folder.EndsWith("/");
            if (!noSeparatorNeeded)
            {
                path = "/" + path;
            }
            path = Folder + path;
            var result = path;
            return result;
        }

        public bool Matches(string value)
        {
            // Stops at the first dGq.v call that holds; the path check passes value as the first
            // argument.
            var result = dGq.v(Alias, value) || dGq.v(Name, value) || dGq.v(value, GetFullPath());
            return result;
        }
    }
}
