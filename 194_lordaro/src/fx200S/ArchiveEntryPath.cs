/*
 * Describes one archive entry by name, source, folder and alias, and builds the entry's
 * folder-qualified path. Matches tests a requested path against the alias, the bare name and that
 * built path in turn, using dKQ.T for each comparison.
 */
using System;
using System.Security;

namespace fx200S
{
    internal sealed class ArchiveEntryPath
    {
        public ArchiveEntryPath()
        {
            this.Name = "";
            this.Source = "";
            this.Folder = "";
            this.Alias = "";
        }

        public ArchiveEntryPath(string name)
        {
            this.Name = name;
            this.Source = "";
            this.Folder = "";
            // Alias defaults to the name, so both start out equal.
            this.Alias = name;
        }

        public ArchiveEntryPath(string source, string name, string folder, string alias)
        {
            this.Name = name;
            this.Source = source;
            this.Folder = folder;
            this.Alias = alias;
        }

        public string GetFullPath()
        {
            string text = this.Name;
            // A slash is inserted only when needed: Folder "data" with Name "a.txt" gives
            // "data/a.txt", Folder "data/" gives the same, and an empty Folder gives "a.txt".
            bool flag = this.Folder.Length > 0 && !this.Folder.EndsWith("/");
            if (flag)
            {
                text = "/" + text;
            }
            text = this.Folder + text;
            return text;
        }

        public bool Matches(string path)
        {
            // Stops at the first comparison that returns true.
            return dKQ.T(this.Alias, path) || dKQ.T(this.Name, path) || dKQ.T(path, this.GetFullPath());
        }

        public string Name;

        public string Source;

        public string Folder;

        public string Alias;
    }
}
