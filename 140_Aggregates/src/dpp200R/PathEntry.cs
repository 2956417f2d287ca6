/*
 * Stores a named entry with catalog, parent path and alias, builds its full path from parent and
 * name, and tests a string against alias, name or path.
 */
using System;

namespace dpp200R {
  internal sealed class PathEntry {
    public string Name;
    public string Catalog;
    public string ParentPath;
    public string Alias;
    public PathEntry()
    {
      Name="";
      Catalog="";
      ParentPath="";
      Alias="";
    }
    public PathEntry(string name) {
      Name=name;
      Catalog="";
      ParentPath="";
      Alias=name;
    }
    public PathEntry(string catalog,string name,string parentPath,string alias) {
      Name=name;
      Catalog=catalog;
      ParentPath=parentPath;
      Alias=alias;
    }
    public string GetFullPath() {
      string path=Name;
      string result;
      // No slash is added when the parent is empty or already ends in one: "a" and "b" give "a/b",
      // "" and "b" give "b".
      bool hasSeparator=ParentPath.Length<=0 || ParentPath.EndsWith("/");
      if(!hasSeparator) {
        path="/"+path;
      }
      path=ParentPath+path;
      result=path;
      return result;
    }
    public bool Matches(string value) {
      // The full-path check passes value first, unlike the alias and name checks.
      bool matches=IjV.w(Alias,value)||IjV.w(Name,value)||IjV.w(value,GetFullPath());
      return matches;
    }
  }
}
