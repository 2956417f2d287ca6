/*
 * Extends sI with extra bookkeeping during parsing. path holds one bracket character per level
 * opened below the prefix alp.q(), and is trimmed on each close. The first time an array, or an
 * object directly inside one, opens at location u, an sWl with a separator-joined name is stored
 * in arrays, which w() returns. Values go to the base class unless they sit at an array location
 * and skipArrayValues is set. paths records the bracket path where each key was seen, and P
 * returns "" for unknown keys. After errors and then msg, the next value is thrown as Na.
 */
using System;

namespace sybeLio {
internal class sWq : sI {
  private int    errorState = 0;
  private string path;

  private lqD<string,string>  paths;
  private lqD<string,sWl> arrays;
  private string         separator;

  private bool           skipArrayValues;

  internal sWq(lbI context, string pathSeparator, bool skipArrays) : base(context) {
    separator = pathSeparator;
    path = "";

    paths = new lqD<string,string>();
    arrays = new lqD<string,sWl>();

    skipArrayValues = skipArrays;
  }

  public string P(string key) {
    return paths.ContainsKey(key) ? paths.t(key) : "";
  }

  public lqD<string,sWl> w() {
    lqD<string,sWl> result = arrays;
    return result;
  }
  
  public override void p(string token) {
    // While base.P is non-null, start and end tokens are ignored entirely.
    if (base.P != null) {
      return;
    }

    base.p(token);

    int level = u.i();
    // An errors token counts only when u.i() is 12. The msg that follows moves to state 2, which
    // makes the next value throw in Fl or v.
    if (level == 12 && token.Equals("errors")) {
      errorState = 1;
    }
    else if (errorState == 1 && token.Equals("msg")) {
      errorState = 2;
    }

    if (!alp.i()) {
      return;
    }

    bool nested = u.i() > alp.q().Length;
    if (nested && (token.Equals("{") || token.Equals("["))) {
      path += token;

      string current = u.ToString();
      bool known = arrays.ContainsKey(current);
      bool isArray = known && ((sWl) arrays.t(current)).R;

      // Example: after { and then [, path is {[ and the array location gets an entry marked true.
      // An object opened inside it makes {[{, which ends in [{, so its entry keeps the path
      // without its last two characters, marked false.
      if (!known && token.Equals("[")) {
        int start = alp.q().Length + 1;
        string name = lIl.J(current, start).Replace("/", separator);

        arrays.i(current, new sWl(name, path, true));
      }
      else if ((!known || isArray) && path.EndsWith("[{")) {
        int start = alp.q().Length + 1;
        string name = lIl.J(current, start).Replace("/", separator);

        string fullPath = path;
        arrays.i(current, new sWl(name, lIl.a(fullPath, 0, path.Length - 2), false));
      }
    }
  }

  public override void T(string token) {
    if (base.P != null) {
      return;
    }

    bool nested = u.i() > alp.q().Length;
    if (alp.i() && nested) {
      // A closing bracket removes its character from path before the base class sees the token.
      if (token.Equals("]") || token.Equals("}")) {
        string fullPath = path;
        path = lIl.a(fullPath, 0, path.Length - 1);
      }
    }

    base.T(token);
  }

  protected internal override void Fl(string token) {
    if (errorState == 2) {
      throw new Na("Couchbase", "Received error from server: " + alq.ToString());
    }

    // With skipArrayValues set, a value at a location recorded in arrays is neither passed on nor
    // recorded in paths.
    if (skipArrayValues && arrays.ContainsKey(u.ToString())) {
      return;
    }

    base.Fl(token);

    // Fl records a path only when both alp.i() and L.h() hold.
    if (alp.i() && L.h()) {
      paths.i(alp.J(u.ToString()), path);
    }
  }

  protected internal override void v(string name, string value) {
    if (errorState == 2) {
      throw new Na("Couchbase", "Received error from server: " + value);
    }

    if (skipArrayValues && arrays.ContainsKey(name)) {
      return;
    }

    base.v(name, value);
    // Unlike Fl, v records the path for every value that reaches the base class.
    paths.i(alp.J(name), path);
  }
}
}
