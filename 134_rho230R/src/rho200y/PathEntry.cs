/*
 * Stores an entry's name, group, folder and alias, joins the folder and name into a path, and
 * checks a reference string against the alias, the name or that path.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace rho200y
{
    sealed class PathEntry
    {
        public string Name;
        public string Group;
        public string Folder;
        public string Alias;
        public PathEntry()
		{
            this.Name = "";
            this.Group = "";
            this.Folder = "";
            this.Alias = "";
		}
        /// <summary>
        /// Uses the name as the alias too, so Matches can succeed through either field.
        /// </summary>
        public PathEntry(string name)
		{
            this.Name = name;
            this.Group = "";
            this.Folder = "";
            this.Alias = name;
		}
        public PathEntry(string group, string name, string folder, string alias)
		{
            this.Name = name;
            this.Group = group;
            this.Folder = folder;
            this.Alias = alias;
		}
        public string GetFullPath()
		{
            string text = this.Name;
            // A slash is added only when the folder is non-empty and has no trailing slash: folder
            // "docs" with name "a.txt" gives "docs/a.txt", folder "docs/" gives the same, and an
            // empty folder gives "a.txt".
            bool flag = this.Folder.Length <= 0 || this.Folder.EndsWith("/");
            if(!flag)
			{
                text = "/" + text;
			}
            text = this.Folder + text;
            string result = text;
            return result;
		}
        public bool Matches(string reference)
		{
            // The checks stop at the first true result, in order alias, name, path; only in the
            // path check does the reference come first.
            bool result = sQe.h(this.Alias, reference) || sQe.h(this.Name, reference) || sQe.h(reference, this.GetFullPath());
            return result;
		}
    }
}
