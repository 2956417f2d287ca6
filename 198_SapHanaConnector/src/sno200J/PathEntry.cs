/*
 * Holds a named entry with its kind, folder and alias, builds the folder-joined path, and tests a
 * value against the alias, the name and that path.
 */
namespace sno200J {
  
  internal sealed class PathEntry {
  
  public string Name = "";
  public string Kind = "";
  public string Folder = "";
  public string Alias = "";
  
  public PathEntry() {
    Name = "";
    Kind = "";
    this.Folder = "";
    this.Alias = "";
  }
  
  public PathEntry(string name) {
    Name = name;
    Kind = "";
    this.Folder = "";
    // The alias defaults to the name.
    this.Alias = name;
  }
  
  public PathEntry(string kind, string name, string folder, string alias) {
    Name = name;
    Kind = kind;
    this.Folder = folder;
    this.Alias = alias;
  }
  /// <summary>
  /// Adds a slash only when needed: folder "a" with name "b" gives "a/b", folder "a/" also gives
  /// "a/b", and an empty folder gives just "b".
  /// </summary>
  public string GetFullPath() {
    string path = Name;
    if (Folder.Length > 0 && !Folder.EndsWith("/"))
     path = "/" + path;
     return Folder + path; 
    }

    public bool Matches(string value) {
      // The checks short-circuit in order; the full path is passed as the second argument.
      return RJp.Q(this.Alias, value) || RJp.Q(Name, value) || RJp.Q(value, GetFullPath());
    }
  }
}
