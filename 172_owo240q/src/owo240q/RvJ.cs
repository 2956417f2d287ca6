/*
 * Abstract base for a field's vector: it keeps the field w, two counts taken from a node by Hx,
 * and a bit buffer efw. The typed getters throw NotImplementedException unless a subclass
 * overrides them. eZ uses the counts to answer without efw when the first count is zero or equals
 * the second, and reads one bit through v only in the mixed case.
 */
using System;

namespace owo240q {
internal abstract class RvJ {
  // Constructors
  public RvJ(RTm w) {
    this.w = w;
  }

  // Methods
  public RTm T() {
    return w;
  }

  /// <summary>
  /// Needs both w and efw to be non-null, or a NullReferenceException is thrown.
  /// </summary>
  public virtual void yW() {
    w.u();
    efw.q();
  }

  /// <summary>
  /// Each typed getter below fails by default with the runtime class name in its message, so a
  /// subclass overrides only the ones its values support.
  /// </summary>
  public virtual object Hn(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual sbyte ej(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual sbyte Hk(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual short ex(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual short Hg(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual int ee(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual int HC(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual long eO(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual long HV(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual float ey(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual float HB(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual double eU(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual double Hj(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual object es(int index) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual object Y(int index, string format) {
    throw new NotImplementedException(
        "Unsupported operation for vector '"
            + this.GetType().Name + "'");
  }

  public virtual bool yd() {
    return false;
  }

  /// <summary>
  /// By default it returns false and clears every out value, so a caller must check the result
  /// before using buffer.
  /// </summary>
  public virtual bool Z(
      int index,
      out byte[] buffer,
      out int offset,
      out int length,
      out System.Text.Encoding encoding) {
    buffer = null;
    offset = 0;
    length = 0;
    encoding = null;
    return false;
  }

  public virtual int b() {
    return eft;
  }

  protected internal RTm w;
  /// <summary>
  /// Set from node.o() by Hx; eZ compares it with eft.
  /// </summary>
  protected internal int q;
  /// <summary>
  /// Set from node.Y() by Hx; b returns it.
  /// </summary>
  protected internal int eft;
  protected internal RDc efw;

  public abstract object eB(int index);

  public abstract void ep(epX<RTm> children);

  public abstract epX<RvJ> yl();

  /// <summary>
  /// Only the two counts are taken here; buffers is left to overrides.
  /// </summary>
  public virtual void Hx(RTR node, epX<RDc> buffers) {
    eft = (int) node.Y();
    q = (int) node.o();
  }

  /// <summary>
  /// Example: with eft 10 and q 3, eZ(4) reads bit 4 of efw and returns true when that bit is 0;
  /// with q 0 it returns false without touching efw.
  /// </summary>
  public virtual bool eZ(int index) {
    if (q == 0) {
      return false;
    } else if (q == eft) {
      return true;
    } else {
      return v(index) == 0;
    }
  }

  /// <summary>
  /// Bits are read least significant first: index 13 reads byte 1 (13 &gt;&gt; 3) and bit 5 (13
  /// &amp; 7), giving 0 or 1.
  /// </summary>
  protected internal int v(int index) {
    int byteIndex = index >> 3;
    byte bits = efw.P(byteIndex);
    int bitIndex = index & 7;
    int bit = (bits >> bitIndex) & 1;
    return bit;
  }
}
}
