/*
 * Holds one path record (id, kind, parent path, label), joins parent and id into a full path, and
 * tests a name against label, id and that path.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime;
using System.Runtime.Versioning;
using System.Security;
using System.Transactions;
using System.Runtime.CompilerServices;
using System.Web;
using ehp200V.C997l;
using ehp200V.JyZJv;
using ehp200V.K6Yln;
using Microsoft.Win32;

namespace ehp200V {
  internal sealed class PathEntry {
    public string Id;
    public string Kind;
    public string ParentPath;
    public string Label;
  
    public PathEntry() {
      Id = "";
      Kind = "";
      ParentPath = "";
      Label = "";
    }
  
    /// <summary>
    /// Label copies the id, so a label match also works here.
    /// </summary>
    public PathEntry(string id) {
      Id = id;
      Kind = "";
      ParentPath = "";
      Label = id;
    }
  
    public PathEntry(string kind, string id, string parentPath, string label) {
      Id = id;
      Kind = kind;
      ParentPath = parentPath;
      Label = label;
    }
  
    /// <summary>
    /// A slash is added only when ParentPath is non-empty and lacks one: "a" and "b" give "a/b",
    /// "a/" gives "a/b", and an empty parent gives "b".
    /// </summary>
    public string GetFullPath() {
      string r = Id;
      if (ParentPath.Length > 0 && !ParentPath.EndsWith("/")) {
        r = "/" + r;
      }
      r = ParentPath + r;
      return r;
    }
  
    public bool Matches(string name) {
      // The full-path check passes name first, unlike the other two.
      bool r = gYZ.m(Label, name) || gYZ.m(Id, name) || gYZ.m(name, GetFullPath());
      return r;
    }
  }
}
