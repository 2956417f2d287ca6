using System;
using dgp230B;

namespace dgp230B {
  /// <summary>
  /// A wrapper for miscellaneous entity.
  /// </summary>
  internal sealed class vNy {
    /// <summary>
    /// The parent field.
    /// </summary>
    public vNy F;

    /// <summary>
    /// The children.
    /// </summary>
    public Psk<vNy> a;

    /// <summary>
    /// The id.
    /// </summary>
    public string c;

    /// <summary>
    /// whether or not the field is a numeric array.
    /// </summary>
    public bool dus = false;

    /// <summary>
    /// the name of the field.
    /// </summary>
    public string O;

    /// <summary>
    /// the index of the field.
    /// </summary>
    public int y = -1;

    /// <summary>
    /// whether or not it's the finalized item.
    /// </summary>
    public bool P = false;

    /// <summary>
    /// Returns the pure paths without the '[]' and '.'. It's assumed all fields of the reference
    /// parameter are not specified (in index).
    /// </summary>
    /// <param name="f">the field to match</param>
    /// <param name="sep">the separator</param>
    /// <returns>the names</returns>
    public static string TM(vNy f, string sep) {
      // Follows only the first child at each level. For example, a -> b -> c with separator "."
      // gives "a.b.c".
      vkk buf = new vkk();
      while (true) {
        // append [.] except the first one.
        if (buf.f() > 0) {
          buf.PV(sep);
        }
        // append name.
        if (f.c != null) {
          buf.PV(f.c);
        }
        // append index if any.
        if (f.a != null && f.a.Ar() > 0) {
          f = f.a.xg(0);
        } else {
          break;
        }
      }
      string result = buf.ToString();
      return result;
    }

    /// <summary>
    /// A parser that parses the specified string in the format
    /// [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.
    /// </summary>
    /// <param name="fields">the names of fields.</param>
    /// <param name="types">the type.</param>
    /// <returns>a tree contains all query scopes</returns>
    public static vNy Tj(string[] fields,
        string[] types) {
      // Uses the fixed '.' separator.
      char c6 = separator;
      vNy f = X(fields, types, ",", c6);
      return f;
    }

    /// <summary>
    /// A parser that parses the specified string in the format
    /// [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.
    /// </summary>
    /// <param name="fields">the names of fields, each item in the format [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.</param>
    /// <param name="typs">the type.</param>
    /// <param name="delim">the seperator between items.</param>
    /// <param name="sep">the character for seperation of column and index.</param>
    /// <returns>a tree contains all query scopes</returns>
    public static vNy X(string[] fields,
        string[] typs, string delim, char sep) {
      vNy r = new vNy();
      for (int i = 0; i < fields.Length; i++) {
        // each column name is represented by or with a comma, for example, a,b.c,d.
        String fld = fields[i];
        String type = typs[i];
        // Blank entries are skipped, but their index i still counts, so y always matches the
        // position in fields.
        if (Ga.UG(fld)) {
          continue;
        }
        try {
          // break it into tokens.
          object[] tokens = Ga.Wb(fld, sep, true);
          // a recursive way to ensure each token has a directory.
          AddPath(r, tokens, 0, type, i);
        } catch (Exception) {
        }
      }
      return r;
    }

    /// <summary>
    /// A parser that parses the specified string in the format
    /// [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.
    /// </summary>
    /// <param name="q">the select query</param>
    /// <param name="sep">the character for seperation of column and index.</param>
    /// <returns>a tree contains all query scopes</returns>
    public static vNy Tx(PTk<PTG> q, char sep) {
      Psk<string> fields = new Psk<string>();
      Psk<string> types = new Psk<string>();
      for (int i = 0; i < q.m(); i++) {
        PTG ld = q.f(i);
        string type = ld.X();
        string name = ld.U();
        fields.Add(name);
        types.Add(type);
      }
      vNy f = X(fields.o(), types.o(), ",", sep);
      return f;
    }

    /// <summary>
    /// A parser that parses the specified string in the format
    /// [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.
    /// </summary>
    /// <param name="fields">the names of fields, each item in the format [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.</param>
    /// <param name="types">the types.</param>
    /// <returns>name value pairs</returns>
    public static vNy[] TT(string[] fields,
        string[] types) {
      char sep = '.';
      vNy[] result = k(fields, types, ",", sep);
      return result;
    }

    /// <summary>
    /// A parser that parses the specified string in the format
    /// [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.
    /// </summary>
    /// <param name="fields">the names of fields, each item in the format [a-z_][a-z0-9_]?(\[\]|\.[a-z_][0-9a-z_]?)*.</param>
    /// <param name="types">the types.</param>
    /// <param name="delim">the seperator between items.</param>
    /// <param name="sep">the character for seperation of column and index.</param>
    /// <returns>name value pairs</returns>
    public static vNy[] k(string[] fields,
        string[] types, string delim, char sep) {
      // Unlike X, which merges shared prefixes into one tree, this builds a separate chain for
      // each field.
      vvD<vNy> pairs = new vvD<vNy>();
      // each column name is represented by or with a comma, for example, a,b.c,d.
      for (int i = 0; i < fields.Length; i++) {
        string type = types[i];
        String fld = fields[i];
        if (Ga.UG(fld)) {
          continue;
        }
        try {
          // break it into tokens.
          object[] tokens = Ga.Wb(fld, sep, true);
          pairs.Add(CreatePath(tokens, type, i));
        } catch (Exception) {
        }
      }
      // The result may be shorter than fields when blank or failing entries were skipped.
      vNy[] results = new vNy[pairs.gH()];
      for (int i = 0; i < pairs.gH(); i++) {
        results[i] = pairs.a(i);
      }
      return results;
    }

    /// <summary>
    /// Converts an array of objects to a chain of vNy nodes.
    /// </summary>
    /// <param name="objs">the objects</param>
    /// <param name="sec">the scope</param>
    /// <param name="index">the index of the field</param>
    /// <returns>a vNy</returns>
    private static vNy CreatePath(object[] objs, string sec, int index) {
      vNy fld = new vNy();
      // Both the head and the leaf carry the field index, but only the leaf is marked as
      // finalized.
      fld.y = index;
      vNy tmp = fld;
      for (int i = 0; i < objs.Length; i++) {
        vNy n = new vNy();
        n.c = (string)objs[i];
        tmp.U(n);
        tmp = n;
      }
      tmp.y = index;
      tmp.P = true;
      tmp.O = sec;
      return fld;
    }

    /// <summary>
    /// Constructs a tree one by one.
    /// </summary>
    /// <param name="tree">the tree</param>
    /// <param name="path">the path to build</param>
    /// <param name="idx">the current path index to lookup or create</param>
    /// <param name="sec">the section.</param>
    /// <param name="index">the index in this scope</param>
    private static void AddPath(vNy tree, object[] path, int idx,
        string sec, int index) {
      // no directory to create.
      if (path.Length <= idx) {
        return;
      }
      object o = path[idx];
      // string.Concat turns a null token into an empty id rather than throwing.
      string s = string.Concat(o);
      // lookup the node from children.
      vNy n = tree.L(s);
      // create a child if need.
      if (n == null) {
        // creates a new child locally.
        n = new vNy();
        n.c = s;
        // A numeric token marks the node as an array position. For example, the 0 in "a.0.b".
        if (IsInteger(s)) {
          n.dus = true;
        }
        // attach to the parent.
        tree.U(n);
      }
      // For a shared prefix, the node is reused. A later path ending at the same node overwrites
      // its type and index.
      if (idx == path.Length - 1) {
        // finalized node.
        n.P = true;
        n.O = sec;
        n.y = index;
      } else {
        // recursively go on.
        AddPath(n, path, idx + 1, sec, index);
      }
    }

    /// <summary>
    /// Attaches a child node to the current node.
    /// </summary>
    /// <param name="child">the child node.</param>
    public void U(vNy child) {
      if (this.a == null) {
        this.a = new Psk<vNy>();
      }
      this.a.Add(child);
      // cross reference.
      child.F = this;
    }

    /// <summary>
    /// Searches the child node in the list of children.
    /// </summary>
    /// <param name="id">the id to search</param>
    /// <returns>the child node</returns>
    public vNy L(string id) {
      if (this.a == null) {
        return null;
      }
      int count = this.a.Ar();
      for (int x = 0; x < count; x++) {
        vNy d = this.a.xg(x);
        // A "[]" child matches any integer id, so "3" finds the "[]" node.
        if (id.Equals(d.c)) {
          return d;
        } else if ("[]".Equals(d.c) && IsInteger(id)) {
          return d;
        }
      }
      return null;
    }

    /// <summary>
    /// Searches the child node in the tree.
    /// </summary>
    /// <param name="id">the id to search</param>
    /// <returns>the child node</returns>
    private vNy FindNode(string id) {
      vNy found = FindNode(id, this);
      return found;
    }

    /// <summary>
    /// Gets the index of the requested element.
    /// </summary>
    /// <param name="name">the name</param>
    /// <returns>the index in the list of fields or -1</returns>
    public int E(string name) {
      vNy node = FindNode(name);
      if (node != null) {
        return node.y;
      }
      return -1;
    }

    /// <summary>
    /// Searches the child node in the tree.
    /// </summary>
    /// <param name="id">the id to search</param>
    /// <param name="course">the node to search</param>
    /// <returns>the child node</returns>
    private static vNy FindNode(string id, vNy course) {
      if (null == course) {
        return null;
      }
      // compare id of this node.
      if (id.Equals(course.O)) {
        return course;
      }
      vNy target = null;
      int childrenCount = 0;
      if (course.a != null) {
        childrenCount = course.a.Ar();
      }

      // compare to all children
      for (int i = 0; i < childrenCount; i++) {
        vNy child = course.a.xg(i);
        // recursively compare by id.
        vNy found = FindNode(id, child);
        if (found != null) {
          target = found;
          break;
        }
      }
      return target;
    }

    /// <summary>
    /// Returns a map of the finalized field names to their indexes.
    /// </summary>
    /// <returns>the map</returns>
    public vvT X() {
      vvT map = new vvT();
      Collect(this, map);
      return map;
    }

    /// <summary>
    /// Returns a flag indicating whether or not the specified path contains a numeric element.
    /// </summary>
    /// <param name="p">the path</param>
    /// <param name="sep">the separator</param>
    /// <returns>a flag</returns>
    public static bool Ts(string p, char sep) {
      // The path is passed as its own type, because only the structure of the tree is checked
      // here.
      string[] fields = new string[] { p };
      string[] types = new string[] { p };
      vNy root = X(fields, types, ",", sep);
      return ContainsNumeric(root);
    }

    /// <summary>
    /// Gets a flag indicating whether or not the source contains a numeric element.
    /// </summary>
    /// <param name="src">the source</param>
    /// <returns>a flag</returns>
    private static bool ContainsNumeric(vNy src) {
      // The root node has a null c, and int.Parse fails on it, so the root counts as non-numeric.
      if (IsInteger(src.c)) {
        return true;
      }
      if (src.a != null) {
        vvc<vNy> children = src.a.c();
        try {
          while (children.MoveNext()) {
            vNy child = children.get_Current();
            if (ContainsNumeric(child)) {
              return true;
            }
          }
        } finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Checks whether or not the specified string is an integer.
    /// </summary>
    /// <param name="num">the number to check</param>
    /// <returns>a flag</returns>
    private static bool IsInteger(string num) {
      bool r = false;
      try {
        // Any parse failure, including overflow beyond int, means the token is not an integer.
        int value = int.Parse(num);
        r = true;
      } catch (Exception) {
      }
      return r;
    }

    /// <summary>
    /// Traverses the tree to collect the finalized elements.
    /// </summary>
    /// <param name="node">the root element</param>
    /// <param name="map">the map</param>
    private static void Collect(vNy node, vvT map) {
      // With duplicate O names, the later visit's index is passed to map.c as well.
      if (node.P) {
        // finalized element.
        map.c(node.O, node.y);
      }
      // the children.
      if (node.a != null) {
        vvc<vNy> children = node.a.c();
        try {
          while (children.MoveNext()) {
            vNy child = children.get_Current();
            Collect(child, map);
          }
        } finally {
          if (children != null) {
            ((IDisposable)children).Dispose();
          }
        }
      }
    }

    /// <summary>
    /// The separator in a field name.
    /// </summary>
    private static char separator = '.';
  }
}
