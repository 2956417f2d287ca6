using System;

namespace valritec {
  /// <summary>
  /// A named entry with an optional folder and alias.
  /// </summary>
  internal sealed class PathEntry {

    public string Name;
    public string Label;
    public string Folder;
    public string Alias;

    /// <summary>
    /// Creates an empty entry.
    /// </summary>
    public PathEntry() {
      this.Name = "";
      this.Label = "";
      this.Folder = "";
      this.Alias = "";
    }

    /// <summary>
    /// Creates an entry whose alias is its name.
    /// </summary>
    /// <param name="name"></param>
    public PathEntry(string name) {
      this.Name = name;
      this.Label = "";
      this.Folder = "";
      this.Alias = name;
    }

    /// <summary>
    /// Creates an entry from all of its parts.
    /// </summary>
    /// <param name="label"></param>
    /// <param name="name"></param>
    /// <param name="folder"></param>
    /// <param name="alias"></param>
    public PathEntry(string label, string name, string folder, string alias) {
      this.Name = name;
      this.Label = label;
      this.Folder = folder;
      this.Alias = alias;
    }

    /// <summary>
    /// Returns the folder joined with the name.
    /// </summary>
    /// <returns></returns>
    public string GetFullPath() {
      string path = this.Name, result;
      
      // Adds a slash only when the folder is non-empty and lacks one, so "logs" and "a.txt" give
      // "logs/a.txt", "logs/" gives the same, and an empty folder gives just the name.
      if (! (this.Folder.Length <= 0 || this.Folder.EndsWith("/"))) { path = "/" + path; }

      path = this.Folder + path;

        result = path;

      return result;
    }

    /// <summary>
    /// Tells whether the value matches the alias, the name or the full path.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool Matches(string value) { 
      bool result;
      
      // Note that the value is the second argument for alias and name but the first for the full
      // path, so any order-dependent comparison differs between these tests.
      result = (AUB.m(this.Alias, value) || AUB.m(this.Name, value) || AUB.m(value, this.GetFullPath()));

      return result;
    }

  }
}
