/*
 * Holds a named entry with an id, folder and alias, and builds its path by joining folder and
 * name; Matches tests alias, name and that path against a pattern through OTz.h.
 */
using System;
using System.Data.Odbc;

namespace dds220b
{
  internal sealed class PathEntry
  {
    public string Name;

    public string Id;

    public string Folder;

    public string Alias;

    public PathEntry()
    {
        this.Name = "";
        this.Id = "";
        this.Folder = "";
        this.Alias = "";
    }

    public PathEntry(string name)
    {
        this.Name = name;
        this.Id = "";
        this.Folder = "";
        this.Alias = name;
    }

    public PathEntry(string id, string name, string folder, string alias)
    {
        this.Name = name;
        this.Id = id;
        this.Folder = folder;
        this.Alias = alias;
    }

    public string GetFullPath()
    {
        string text = this.Name;
        // A slash goes in only for a non-empty folder without one; folder "a" or "a/" with name
        // "b" gives "a/b", and an empty folder gives "b".
        bool flag = this.Folder.Length > 0 && !this.Folder.EndsWith("/");
        if (flag)
        {
            text = "/" + text;
        }
        text = this.Folder + text;
        return text;
    }

    public bool Matches(string pattern)
    {
        // The third check passes the pattern first and the path second, the reverse of the other
        // two.
        bool result = OTz.h(this.Alias, pattern) || OTz.h(this.Name, pattern) || OTz.h(pattern, this.GetFullPath());
        return result;
    }
  }
}
