/*
 * Base for named expression nodes: each node keeps a name, an optional parent, a list of
 * registered reference objects, an optional fixed value and a cached column description.
 * Evaluation goes through Pw, which returns the fixed value once PP has set one and otherwise
 * calls the subclass's PE. Rd compares two nodes by name first and then by their children,
 * position by position, through C. The boolean flags are not stored here but read from the parent,
 * so a node without a parent reports false.
 */
using System;
using System.Collections.Generic;
namespace dwo220T {
internal abstract class PWu : PWv, PWn, PWE {
  public PWn BB() { PWn result = this.parent; return result; }
  public string BE() { string result = this.name; return result; }
  public abstract gCx<PWk> Bg();
  public abstract bool Bh();
  public abstract string Bc();
  public abstract void PX(Pat context);
  public abstract PWl Pq(Pag row);
  public abstract void Ru(PWk oldChild, PWk newChild);
  public abstract PWn[] gu();
  public abstract int BA();
  public abstract int BZ();
  public void Pd(Object reference) { references.Add(reference); }
  public void r(Object reference) { references.Remove(reference); }
  /// <summary>
  /// Membership uses == on object-typed operands, which is reference identity, so an equal but
  /// distinct object is not found; null is never found.
  /// </summary>
  public bool Pn(Object reference) {
    bool found = false;
    if (reference != null) {
      Pkx<object> items = references.Q();
      try {
        while (items.MoveNext()) {
          if (reference == items.Current) { found = true; break; }
        }
      } finally {
        if (items != null) ((IDisposable)items).Dispose();
      }
    }
    return found;
  }
  /// <summary>
  /// True as soon as any candidate is registered on this node; a null or empty candidate list gives
  /// false.
  /// </summary>
  public bool Pn(gCx<object> candidates) {
    bool found = false;
    if (candidates != null) {
      Pkx<object> items = candidates.Q();
      try {
        while (items.MoveNext()) {
          if (this.Pn(items.Current)) { found = true; break; }
        }
      } finally {
        if (items != null) ((IDisposable)items).Dispose();
      }
    }
    return found;
  }
  /// <summary>
  /// other must be non-null, since its name is read before anything else.
  /// </summary>
  public bool Rd(PWn other, Pat context) {
    bool result;
    if (!Wv.wq(this.BE(), other.BE())) result = false;
    else result = C(this, other, context);
    return result;
  }
  public PWl Pw(Pag row) {
    PWl result;
    if (fixedValue != null) result = fixedValue;
    else result = this.PE(row);
    return result;
  }
  public PWl gl() { PWl result = fixedValue; return result; }
  public void PP(PWl value) { fixedValue = value; }
  public bool gn() { bool result = false; return result; }
  public bool gS() { bool result = false; return result; }
  /// <summary>
  /// Rn runs only on the first call. Later calls reuse that description even if ordinal or options
  /// differ, though gnu.P still receives the current ordinal.
  /// </summary>
  public gnx Rl(int ordinal, int options) {
    gnx result;
    if (columnInfo == null) columnInfo = Rn(ordinal, options);
    result = gnu.P(ordinal, columnInfo.Bl(), columnInfo.EY(), columnInfo.Bd(), columnInfo.Ec(), columnInfo);
    return result;
  }
  public virtual string BY() { string result = this.BE(); return result; }
  public virtual void PR(int value) { }
  /// <summary>
  /// Bm and the similar flags below return false at the root and otherwise return the parent's
  /// answer.
  /// </summary>
  public virtual bool Bm() { bool result = this.BB() != null && this.BB().Bm(); return result; }
  public virtual bool Bi() { bool result = this.BB() != null && this.BB().Bi(); return result; }
  public virtual void Pv(int value) { }
  public virtual bool Bf() { bool result = this.BB() != null && this.BB().Bf(); return result; }
  public virtual bool Bo() { bool result = this.BB() != null && this.BB().Bo(); return result; }
  public virtual bool BK() { bool result = this.BB() != null && this.BB().BK(); return result; }
  public virtual bool Bj() { bool result = this.BB() != null && this.BB().Bj(); return result; }
  public virtual bool BT() { bool result = this.BB() != null && this.BB().BT(); return result; }
  public virtual void PS(PiH value) { }
  public virtual void gd() { }
  protected abstract gnx Rn(int ordinal, int options);
  protected abstract PWl PE(Pag row);
  /// <summary>
  /// Passing null to the base gives this node a PWv value of null with type code -99.
  /// </summary>
  protected PWu(string name, PWn parent) : base((object)null) { this.parent = parent; this.name = name; }
  public static bool C(PWn first, PWn second, Pat context) {
    gCx<PWk> firstChildren = first.Bg();
    gCx<PWk> secondChildren = second.Bg();
    bool result;
    // Exactly one side without children means unequal. Both without means equal, so two leaves
    // with the same name match in Rd.
    if (firstChildren == null ^ secondChildren == null) result = false;
    else if (firstChildren == null && secondChildren == null) result = true;
    else if (firstChildren.Pj() != secondChildren.Pj()) result = false;
    else {
      result = true;
      // Children are compared by position, so the same children in another order are unequal; the
      // first mismatch ends the loop.
      for (int index = 0; index < firstChildren.Pj(); index++) {
        PWk firstChild = firstChildren.wj(index), secondChild = secondChildren.wj(index);
        if (!firstChild.Rd(secondChild, context)) { result = false; break; }
      }
    }
    return result;
  }
  protected gnx O(int ordinal) {
    string text = this.Bc();
    // A null Bc text becomes empty, so the description always gets a string.
    if (text == null) text = "";
    gnx result = new gnu(ordinal, "", "", text, text, this.BE(), this.BY(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null); return result;
  }
  private string name; private gnx columnInfo;
  private gCx<object> references = new gCx<object>();  private PWl fixedValue = null;  private PWn parent;
} // PWu
}
