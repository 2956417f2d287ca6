using System;

namespace frp220H
{
    internal sealed class PathEntry
    {
        public string Name;
        public string Id;
        public string Folder;
        public string Alias;
        public PathEntry()
        {
            Name = "";
            Id = "";
            Folder = "";
            Alias = "";
        }
        public PathEntry(string name)
        {
            Name = name;
            Id = "";
            Folder = "";
            Alias = name;
        }
        public PathEntry(string id, string name, string folder, string alias)
        {
            Name = name;
            Id = id;
            Folder = folder;
            Alias = alias;
        }
        public string GetFullPath()
        {
            string path = Name;
            string result;
            // A slash is inserted only when Folder is non-empty and lacks a trailing one, so
            // Folder "a" and Name "b" give "a/b", Folder "a/" gives "a/b", and an empty Folder
            // yields Name alone.
            bool hasSeparator = Folder.Length <= 0 || Folder.EndsWith("/");
            if (!hasSeparator)
            {
                path = "/" + path;
            }
            path = Folder + path;
            result = path;
            return result;
        }
        public bool Matches(string value)
        {
            // Checks the alias first, then the name, then the full path.
            bool result = Gif.f(Alias, value) || Gif.f(Name, value) || Gif.f(value, GetFullPath());
            return result;
        }
    }
}
