/*
 * Holds an entry's name, kind, folder and id, joins folder and name into one path, and tests a
 * value against id, name and that path.
 */
using System;
using System.Web;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace lanmeTia {
  internal sealed class PathEntry {
    public string Name, Kind, Folder, Id;
    public PathEntry() { Name = ""; Kind = ""; Folder = ""; Id = ""; }
    public PathEntry(string name) { Name = name; Kind = ""; Folder = ""; Id = name; }
    public PathEntry(string kind, string name, string folder, string id) { Name = name; Kind = kind; Folder = folder; Id = id; }
    public string GetFullPath() {
      string path = Name;
      // A slash is added only for a non-empty Folder without a trailing one: "a" and "b" give
      // "a/b", "a/" gives "a/b", "" gives "b".
      if (!(Folder.Length <= 0 || Folder.EndsWith("/")))
        path = "/" + path;
      path = Folder + path;
      return path;
    }
    public bool Matches(string value) { return oqn.N(Id, value) || oqn.N(Name, value) || oqn.N(value, GetFullPath()); }
  }
}
