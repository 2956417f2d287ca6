/*
 * Holds a storage item's name, container, prefix and alias, builds a path from prefix and name,
 * and tests an identifier against the alias, the name and that path.
 */
#pragma warning disable 1591

using System.ComponentModel;
using System.Data.Odbc;

using System.Xml.Serialization;

using EvdeFen.ODBCm;
using System.Security.Cryptography;
using System.Web;


namespace sx230X {
  internal sealed class StorageItemPath {
    public string Name;
    public string Container;
    public string Prefix;
    public string Alias;

    public StorageItemPath() {
      Name = "";
      Container = "";
      Prefix = "";
      Alias = "";
    }

    public StorageItemPath(string name) {
      Name = name;
      Container = "";
      Prefix = "";
      Alias = name;
    }

    public StorageItemPath(string container, string name, string prefix, string alias) {
      Name = name;
      Container = container;
      Prefix = prefix;
      Alias = alias;
    }

    /// <summary>
    /// Joins Prefix and Name with one slash unless Prefix is empty or already ends with one, so "a"
    /// or "a/" with "b" gives "a/b", and an empty Prefix gives "b".
    /// </summary>
    public string GetFullPath() {
      string path = Name;
      string result;
      if (Prefix.Length > 0 && !Prefix.EndsWith("/")) {
        path = "/" + path;
      }
      path = Prefix + path;
      result = path;
      return(result);
    }

    public bool Matches(string identifier) {
      // One passing TTh.f check is enough, and the full path goes in as the second argument,
      // unlike Alias and Name.
      bool result = TTh.f(Alias, identifier) || TTh.f(Name, identifier) || TTh.f(identifier, GetFullPath());
      return(result);
    }
  }

}
