/*
 * Stores a resource's name, id, parent path and alias, builds a full path from parent and name,
 * and checks a value against alias, name and full path.
 */
namespace dgp200P {
  sealed class ResourceEntry {
    public string Name;
    public string Id;
    public string ParentPath;
    public string Alias;
    public ResourceEntry() {
      this.Name = "";
      this.Id = "";
      this.ParentPath = "";
      this.Alias = "";
    }
    public ResourceEntry(string name) {
      this.Name = name;
      this.Id = "";
      this.ParentPath = "";
      this.Alias = name;
    }
    public ResourceEntry(string id, string name, string parentPath, string alias) {
      this.Name = name;
      this.Id = id;
      this.ParentPath = parentPath;
      this.Alias = alias;
    }
    public string GetFullPath() {
      string path = this.Name;
      string result;
      // A slash is added only between a non-empty parent and name, so "a" + "b" and "a/" + "b"
      // both give "a/b", and an empty parent gives "b".
      if (this.ParentPath.Length > 0 && !this.ParentPath.EndsWith("/")) {
        path = "/" + path;
      }

      path = this.ParentPath + path;
      result = path;
      return result;
    }
    public bool Matches(string value) {
      // The checks stop at the first true result, and the full-path check passes the value first.
      bool matches = Yav.t(this.Alias, value) || Yav.t(this.Name, value) || Yav.t(value, this.GetFullPath());
      return matches;
    }
  }
}
