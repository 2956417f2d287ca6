/*
 * Holds a named entry with category, folder and alias, joins the folder and name into a
 * slash-separated path, and tests a given string against the alias, the name and that joined path.
 */
using System;
using System.Runtime;
using System.Management;
namespace esp200F
{
    sealed class PathEntry
    {
        public string Name;
        public string Category;
        public string Folder;
        public string Alias;
        public PathEntry()
        {
            Name = "";
            Category = "";
            Folder = "";
            Alias = "";
        }
        /// <summary>
        /// Alias takes the name here, so the alias test in Matches checks the same text as the name
        /// test.
        /// </summary>
        public PathEntry(string name)
        {
            Name = name;
            Category = "";
            Folder = "";
            Alias = name;
        }
        public PathEntry(string category, string name, string folder, string alias)
        {
            Name = name;
            Category = category;
            Folder = folder;
            Alias = alias;
        }
        public string GetFullPath()
        {
            string path = this.Name;
            string result;
            // A slash is added only when the folder is non-empty and lacks one: "data" with
            // "x.bin" gives "data/x.bin", "data/" also gives "data/x.bin", and "" gives "x.bin".
            if (this.Folder.Length > 0 && !this.Folder.EndsWith("/"))
            {
                path = "/" + path;
            }
            path = this.Folder + path;
            result = path;
            return result;
        }

        public bool Matches(string value)
        {
            // The checks short-circuit in order (alias, then name, then full path), and the last
            // one passes the value first rather than second.
            bool flag = esp100F.JQD.b(Alias, value) || esp100F.JQD.b(Name, value) || esp100F.JQD.b(value, GetFullPath());
            return flag;
        }
    }
}
