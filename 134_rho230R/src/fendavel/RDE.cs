/*
 * Holds five string fields and encodes them in protocol buffer wire format. Qo writes each
 * non-empty field as a tag byte followed by the string, and KV computes the matching byte count.
 * QE(RBc) reads tags back until it meets zero, routing each value through the same setters that
 * callers use. QE(RDE) merges another instance into this one, and the static parser_ creates fresh
 * instances; C() finds the descriptor at index 0 of RBl's descriptor.
 */
namespace fendavel {
  /// <summary>
  /// Protocol buffer message representing the version of the cluster.
  /// </summary>
  internal sealed class RDE : RDk<RDE>, RBZ, System.IEquatable<RDE>, RDt<RDE> {
    /// <summary>
    /// Returns the shared parser that the static constructor builds.
    /// </summary>
    public static RDn<RDE> O() {
        RDn<RDE> parser = parser_;
        return parser;
    }
    public static RxB C() {
        RxB descriptor = RBl.e().rF()[0];
        return descriptor;
    }
    RxB RBZ.y() {
        RxB descriptor = C();
        return descriptor;
    }
    public RDE() {
    }
    /// <summary>
    /// Copies the string references. Strings are immutable, so the copy shares no mutable state
    /// with the original.
    /// </summary>
    public RDE(RDE other):this() {
      restVersion_ = other.restVersion_;
      jvmVersion_ = other.jvmVersion_;
      osVersion_ = other.osVersion_;
      serverVersion_ = other.serverVersion_;
      jerseyVersion_ = other.jerseyVersion_;
    }
    public RDE KZ() {
        RDE clone = new RDE(this);
        return clone;
    }
    public string Y() {
        string value = restVersion_;
        return value;
    }
    /// <summary>
    /// Values are stored through RDl.G, and both merge methods use these same setters.
    /// </summary>
    public void e(string value) {
        restVersion_ = RDl.G(value, "value");
    }
    public string U() {
        string value = jvmVersion_;
        return value;
    }
    public void p(string value) {
        jvmVersion_ = RDl.G(value, "value");
    }
    public string j() {
        string value = osVersion_;
        return value;
    }
    public void k(string value) {
        osVersion_ = RDl.G(value, "value");
    }
    public string a() {
        string value = serverVersion_;
        return value;
    }
    public void B(string value) {
        serverVersion_ = RDl.G(value, "value");
    }
    public string D() {
        string value = jerseyVersion_;
        return value;
    }
    public void v(string value) {
        jerseyVersion_ = RDl.G(value, "value");
    }
    public override bool Equals(object other) {
        bool equal = Equals(other as RDE);
        return equal;
    }
    public bool Equals(RDE other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      // The string != operator compares by value with ordinal semantics, so two instances with
      // identical text in all five fields are equal.
      if (Y() != other.Y()) return false;
      if (U() != other.U()) return false;
      if (j() != other.j()) return false;
      if (a() != other.a()) return false;
      if (D() != other.D()) return false;
      return true;
    }

    /// <summary>
    /// Starts at 1 and XORs in the hash of each non-empty field, so a fresh instance with every
    /// field empty hashes to 1. Equal instances give equal hashes because Equals compares the same
    /// five values.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
    int result;
    bool empty = Y().Length == 0;
    if (!empty) { hash ^= Y().GetHashCode(); }
    empty = U().Length == 0;
    if (!empty) { hash ^= U().GetHashCode(); }
    empty = j().Length == 0;
    if (!empty) { hash ^= j().GetHashCode(); }
    empty = a().Length == 0;
    if (!empty) { hash ^= a().GetHashCode(); }
    empty = D().Length == 0;
    if (!empty) { hash ^= D().GetHashCode(); }
    result = hash;
      return result;
    }

    public override string ToString() {
        string text = RDY.a(this);
        return text;
    }

    /// <summary>
    /// Empty strings are skipped, so a default instance writes no bytes. Each tag is the field
    /// number shifted left three bits plus wire type 2 (length-delimited); field 1 gives 1*8+2 = 10
    /// and field 5 gives 5*8+2 = 42.
    /// </summary>
    public void Qo(RBo output) {
    bool empty = Y().Length == 0;
    if (!empty) {
      output.OJ(10);
      output.EH(Y());
    }
    empty = U().Length == 0;
    if (!empty) {
      output.OJ(18);
      output.EH(U());
    }
    empty = j().Length == 0;
    if (!empty) {
      output.OJ(26);
      output.EH(j());
    }
    empty = a().Length == 0;
    if (!empty) {
      output.OJ(34);
      output.EH(a());
    }
    empty = D().Length == 0;
    if (!empty) {
      output.OJ(42);
      output.EH(D());
    }
}
    /// <summary>
    /// Must mirror Qo. The 1 counts the single tag byte, since all five tags are below 128, and
    /// RBo.l supplies the remaining size for the string.
    /// </summary>
    public int KV() {
      int size = 0;
    int result;
    bool empty = Y().Length == 0;
    if (!empty) {
      size += 1 + RBo.l(Y());
    }
    empty = U().Length == 0;
    if (!empty) {
      size += 1 + RBo.l(U());
    }
    empty = j().Length == 0;
    if (!empty) {
      size += 1 + RBo.l(j());
    }
    empty = a().Length == 0;
    if (!empty) {
      size += 1 + RBo.l(a());
    }
    empty = D().Length == 0;
    if (!empty) {
      size += 1 + RBo.l(D());
    }
    result = size;
      return result;
    }

    /// <summary>
    /// The flag is true when other is non-null, so the early return fires only for a null argument.
    /// Only non-empty fields of other are copied: merging {RestVersion "a"} into {RestVersion "b",
    /// OsVersion "c"} yields RestVersion "a" and keeps OsVersion "c".
    /// </summary>
    public void QE(RDE other) {
    bool empty = !(other == null);
    if (!empty) return;
    empty = other.Y().Length == 0;
    if (!empty) {
      e(other.Y());
    }
    empty = other.U().Length == 0;
    if (!empty) {
      p(other.U());
    }
    empty = other.j().Length == 0;
    if (!empty) {
      k(other.j());
    }
    empty = other.a().Length == 0;
    if (!empty) {
      B(other.a());
    }
    empty = other.D().Length == 0;
    if (!empty) {
      v(other.D());
    }
}
    /// <summary>
    /// A tag of zero ends the loop. If a field appears twice, the last value read is kept. Unknown
    /// tags are handed to input.a() and are otherwise ignored.
    /// </summary>
    public void QE(RBc input) {
    uint tag;
    while ((tag = input.Y()) != 0) {
      switch(tag) {
        default: {
          input.a();
          break;
        }
        case 10: {
          e(input.pJ());
          break;
        }
        case 18: {
          p(input.pJ());
          break;
        }
        case 26: {
          k(input.pJ());
          break;
        }
        case 34: {
          B(input.pJ());
          break;
        }
        case 42: {
          v(input.pJ());
          break;
        }
      }
    }
}
    private static readonly RDn<RDE> parser_;
    /// <summary>
    /// The fields start as empty strings so that the Length checks in GetHashCode, Qo and KV work
    /// on a fresh instance.
    /// </summary>
    private string restVersion_ = "";
    private string jvmVersion_ = "";
    private string osVersion_ = "";
    private string serverVersion_ = "";
    private string jerseyVersion_ = "";
    /// <summary>
    /// The factory delegate given to the parser creates a new, empty RDE on each call.
    /// </summary>
    static RDE() {
      parser_ = new RDn<RDE>(delegate() {return new RDE();});
    }
  }
}
