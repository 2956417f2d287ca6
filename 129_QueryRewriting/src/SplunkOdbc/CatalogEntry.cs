/*
 * Describes one catalog item by id, name, folder and display name, and matches text against those
 * names or a folder-joined path.
 */
using System;
namespace SplunkOdbc {
  internal sealed class CatalogEntry {
    public string Name;
    public string Id;
    public string Folder;
    public string DisplayName;
    public CatalogEntry() {
      Name = "";
      Id = "";
      Folder = "";
      DisplayName = "";
    }
    public CatalogEntry(string name) {
      Name = name;
      Id = "";
      Folder = "";
      DisplayName = name;
    }
    public CatalogEntry(string id, string name, string folder, string displayName) {
      Name = name;
      Id = id;
      Folder = folder;
      DisplayName = displayName;
    }
    /// <summary>
    /// Adds a slash only for a non-empty Folder without one: Folder "a" with Name "b" gives "a/b",
    /// and an empty Folder gives "b".
    /// </summary>
    public string GetFullPath() {
      string path = Name;
      string result;
      bool hasSeparator = Folder.Length <= 0 || Folder.EndsWith("/");
      if (!hasSeparator) {
        path = "/" + path;
      }
      path = Folder + path;
      result = path;
      return result;
    }
    public bool Matches(string text) {
      // The text goes first in the third call, reversing the argument order of the other two
      // calls.
      bool matches = UxM.a(DisplayName, text) || UxM.a(Name, text) || UxM.a(text, GetFullPath());
      return matches;
    }
  }
}
