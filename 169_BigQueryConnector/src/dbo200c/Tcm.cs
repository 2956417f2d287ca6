/*
 * Collects values of dotted column names into one nested JSON object per first name segment, then
 * writes those objects after a row's flat fields.
 */
using System;

namespace dbo200c {
  internal sealed class Tcm {

    private string GetRoot(string name) {
      int dot = name.IndexOf('.');
      return dot == -1 ? null : fJr.k(name, 0, dot);
    }

    /// <summary>
    /// For a.b.c the path is /json/b/c inside the object kept for a.
    /// </summary>
    private string GetPath(string name) {
      int dot = name.IndexOf('.');
      return "/json/" + fJr.k(name, dot + 1).Replace(".", "/");
    }
    private fNL<string, kT> nestedObjects = new fNL<string, kT>();

    /// <summary>
    /// Runs L on every kept object after a row is written; the root names stay registered for later
    /// rows.
    /// </summary>
    public void S() {
      foreach (string root in nestedObjects.J()) nestedObjects.E(root).L();
    }

    public bool S(string name) {
      return name.Contains(".");
    }

    public void b(string name, string value) {
      string root = GetRoot(name);
      if (!nestedObjects.ContainsKey(root)) {
        nestedObjects.L(root, new kT()); nestedObjects.E(root).r(false);
      }
      nestedObjects.E(root).r(GetPath(name), value);
    }

    public void E(fJk writer, bool first) {

      foreach (string root in nestedObjects.J()) {
        if (!first) writer.ii(",");
        writer.ii("\"").ii(root).ii("\": ");
        writer.ii(nestedObjects.E(root).ToString());
        first = false;
      }
    }
  }
}
