/*
 * Defines three message classes, RDW, RDh and RDf, each with its own nested value class, that
 * encode and decode themselves field by field using protocol buffer wire tags. Each outer class
 * keeps a repeated list of its nested type as field 2, handled through a static codec built from
 * tag 18 and the nested type's parser; RDh also holds a repeated list of RDf as field 3. Each
 * class follows the same cycle: KV sums the encoded size, Qo writes non-default fields in
 * ascending field order, QE(RBc) reads tags until it gets a zero tag, and QE(other) merges the
 * other message's non-default fields. Equality compares every field, and hashing mixes in only
 * non-default scalars and the lists.
 */
using System;

namespace fendavel {
  internal sealed partial class RDW : RDk<RDW>, RBZ, global::System.IEquatable<RDW>, RDt<RDW> {
    /// <summary>
    /// One static instance for the whole class, built from a lambda that creates an empty RDW; f()
    /// returns this same instance each time.
    /// </summary>
    private static readonly RDn<RDW> parser = new RDn<RDW>(() => new RDW());
    /// <summary>
    /// Codec for the repeated field 2, which Qo, KV and QE(RBc) all pass to values_. Tag 18 is (2
    /// &lt;&lt; 3) | 2: field 2 with the length-delimited wire type. It is paired with the parser
    /// of the nested wx type.
    /// </summary>
    private static readonly RBD<wU.wx> valuesCodec = RBB.O<wU.wx>(18, wU.wx.D());
    /// <summary>
    /// The empty string is the default, so Qo and KV skip the name entirely when it is empty.
    /// </summary>
    private string name_ = "";
    private readonly Rnf<wU.wx> values_ = new Rnf<wU.wx>();
    [global::System.Runtime.CompilerServices.SpecialName] public static RDn<RDW> f() => parser;
    /// <summary>
    /// Takes entry 3 of the list returned by RBl.e().rF(); RDh uses entry 4 and RDf entry 5, so all
    /// three classes depend on that ordering.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName] public static RxB p() => RBl.e().rF()[3];
    [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => p();
    [global::System.Runtime.CompilerServices.SpecialName] public string e() => name_;
    [global::System.Runtime.CompilerServices.SpecialName] public void R(string b) {
      // Strings pass through RDl.G with the parameter name "value" before they are stored; the
      // bool and int setters in this document assign directly.
      name_ = RDl.G<string>(b, "value");
    }
  }
}

namespace fendavel {
  internal sealed partial class RDh : RDk<RDh>, RBZ, global::System.IEquatable<RDh>, RDt<RDh> {
    private static readonly RDn<RDh> parser = new RDn<RDh>(() => new RDh());
    /// <summary>
    /// Field 2 codec for the nested wP entries; tag 18 means field 2, length-delimited.
    /// </summary>
    private static readonly RBD<wv.wP> valuesCodec = RBB.O<wv.wP>(18, wv.wP.Y());
    /// <summary>
    /// Field 3 codec, where 26 is (3 &lt;&lt; 3) | 2, so each RDf cell is written as a
    /// length-delimited embedded entry.
    /// </summary>
    private static readonly RBD<RDf> cellsCodec = RBB.O<RDf>(26, RDf.k());
    private string key_ = "";
    private readonly Rnf<wv.wP> values_ = new Rnf<wv.wP>();
    private readonly Rnf<RDf> cells_ = new Rnf<RDf>();
    /// <summary>
    /// Both flags default to false and are written only when true: ifAbsent_ as field 4 (tag 32)
    /// and shouldMutate_ as field 5 (tag 40).
    /// </summary>
    private bool ifAbsent_;
    private bool shouldMutate_;
    [global::System.Runtime.CompilerServices.SpecialName] public static RDn<RDh> e() => parser;
    [global::System.Runtime.CompilerServices.SpecialName] public static RxB f() => RBl.e().rF()[4];
    [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => f();
    [global::System.Runtime.CompilerServices.SpecialName] public string q() => key_;
    [global::System.Runtime.CompilerServices.SpecialName] public void O(string b) {
      key_ = RDl.G<string>(b, "value");
    }
    [global::System.Runtime.CompilerServices.SpecialName] public bool k() => ifAbsent_;
    [global::System.Runtime.CompilerServices.SpecialName] public void C(bool b) {
      ifAbsent_ = b;
    }
    [global::System.Runtime.CompilerServices.SpecialName] public bool G() => shouldMutate_;
    [global::System.Runtime.CompilerServices.SpecialName] public void x(bool b) {
      shouldMutate_ = b;
    }
  }
}

namespace fendavel {
  internal sealed partial class RDf : RDk<RDf>, RBZ, global::System.IEquatable<RDf>, RDt<RDf> {
    private static readonly RDn<RDf> parser = new RDn<RDf>(() => new RDf());
    /// <summary>
    /// Field 2 codec for the nested wY entries, using the same tag 18 as the other two outer
    /// classes.
    /// </summary>
    private static readonly RBD<ww.wY> valuesCodec = RBB.O<ww.wY>(18, ww.wY.q());
    /// <summary>
    /// Written as field 3 (tag 24) when non-zero; secondNumber_ is field 4 (tag 32). Both are
    /// compared with != 0, so negative values are written too.
    /// </summary>
    private int firstNumber_;
    private int secondNumber_;
    private string key_ = "";
    private readonly Rnf<ww.wY> values_ = new Rnf<ww.wY>();
    [global::System.Runtime.CompilerServices.SpecialName] public static RDn<RDf> k() => parser;
    [global::System.Runtime.CompilerServices.SpecialName] public static RxB B() => RBl.e().rF()[5];
    [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => B();
    [global::System.Runtime.CompilerServices.SpecialName] public string C() => key_;
    [global::System.Runtime.CompilerServices.SpecialName] public void O(string b) {
      key_ = RDl.G<string>(b, "value");
    }
    [global::System.Runtime.CompilerServices.SpecialName] public int T() => firstNumber_;
    [global::System.Runtime.CompilerServices.SpecialName] public void T(int b) {
      firstNumber_ = b;
    }
    [global::System.Runtime.CompilerServices.SpecialName] public int q() => secondNumber_;
    [global::System.Runtime.CompilerServices.SpecialName] public void q(int b) {
      secondNumber_ = b;
    }
    /// <summary>
    /// Field 5 of RDf, written under tag 42, which is (5 &lt;&lt; 3) | 2; it is declared apart from
    /// the other fields but is handled like them everywhere.
    /// </summary>
    private string text_ = "";
    [global::System.Runtime.CompilerServices.SpecialName] public string f() => text_;
    [global::System.Runtime.CompilerServices.SpecialName] public void l(string b) {
      text_ = RDl.G<string>(b, "value");
    }
  }
}

namespace fendavel {
  internal sealed partial class RDW {
    #region Messages
    public static class wU {
      public sealed class wx : RDk<wx>, RBZ, global::System.IEquatable<wx>, RDt<wx> {
        private static readonly RDn<wx> parser = new RDn<wx>(() => new wx());
        private long timestamp_;
        private string key_ = "";
        private RBJ family_ = RBJ.H();
        private RBJ qualifier_ = RBJ.H();
        private string value_ = "";
        [global::System.Runtime.CompilerServices.SpecialName] public static RDn<wx> D() => parser;
        /// <summary>
        /// Takes entry 0 of the q() list on RDW's own lookup result, so it depends on the outer
        /// class resolving first.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName] public static RxB T() => RDW.p().q()[0];
        [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => T();

        public wx() {
        }

        /// <summary>
        /// Assigns each of the five fields from the source; the strings are immutable, and the RBJ
        /// values are assigned as references.
        /// </summary>
        public wx(wx other) : this() {
          key_ = other.key_;
          family_ = other.family_;
          qualifier_ = other.qualifier_;
          timestamp_ = other.timestamp_;
          value_ = other.value_;
        }

        public wx KZ() {
          return new wx(this);
        }

        [global::System.Runtime.CompilerServices.SpecialName] public string q() => key_;
        [global::System.Runtime.CompilerServices.SpecialName] public void n(string b) {
          key_ = RDl.G<string>(b, "value");
        }
        [global::System.Runtime.CompilerServices.SpecialName] public RBJ C() => family_;
        [global::System.Runtime.CompilerServices.SpecialName] public void Y(RBJ b) {
          family_ = RDl.G<RBJ>(b, "value");
        }
        [global::System.Runtime.CompilerServices.SpecialName] public RBJ n() => qualifier_;
        [global::System.Runtime.CompilerServices.SpecialName] public void H(RBJ b) {
          qualifier_ = RDl.G<RBJ>(b, "value");
        }
        [global::System.Runtime.CompilerServices.SpecialName] public long B() => timestamp_;
        [global::System.Runtime.CompilerServices.SpecialName] public void j(long b) {
          timestamp_ = b;
        }
        [global::System.Runtime.CompilerServices.SpecialName] public string k() => value_;
        [global::System.Runtime.CompilerServices.SpecialName] public void p(string b) {
          value_ = RDl.G<string>(b, "value");
        }

        public override bool Equals(object o) {
          // The as cast turns any non-wx argument into null, which the typed overload treats as
          // unequal.
          return Equals(o as wx);
        }
        public bool Equals(wx o) {
          if (ReferenceEquals(o, null)) {
            return false;
          }
          if (ReferenceEquals(o, this)) {
            return true;
          }
          // Strings compare by value with !=; family and qualifier are compared with the != that
          // RBJ provides.
          if (q() != o.q()) return false;
          if (C() != o.C()) return false;
          if (n() != o.n()) return false;
          if (B() != o.B()) return false;
          if (k() != o.k()) return false;
          return true;
        }
        public override int GetHashCode() {
          // Starts from 1 and XORs in only the fields that are non-default, so an all-default wx
          // hashes to 1. Equal objects have the same non-default fields, which keeps the hash
          // consistent with Equals.
          int hash = 1;
          if (q().Length != 0) hash ^= q().GetHashCode();
          if (C().G() != 0) hash ^= C().GetHashCode();
          if (n().G() != 0) hash ^= n().GetHashCode();
          if (B() != 0L) hash ^= B().GetHashCode();
          if (k().Length != 0) hash ^= k().GetHashCode();
          return hash;
        }

        public override string ToString() {
          return RDY.a(this);
        }
        /// <summary>
        /// Writes fields in order 1 to 5. Tags 10, 18, 26 and 42 are length-delimited (key, family,
        /// qualifier, value), and 32 is field 4 as a varint for the timestamp. A field left at its
        /// default is not written at all.
        /// </summary>
        public void Qo(RBo o) {
          if (q().Length != 0) {
            o.OJ(10);
            o.EH(q());
          }
          if (C().G() != 0) {
            o.OJ(18);
            o.OE(C());
          }
          if (n().G() != 0) {
            o.OJ(26);
            o.OE(n());
          }
          if (B() != 0L) {
            o.OJ(32);
            o.Ei(B());
          }
          if (k().Length != 0) {
            o.OJ(42);
            o.EH(k());
          }
        }

        /// <summary>
        /// Adds up exactly the fields that Qo writes. Each tag is below 128, so it takes one byte,
        /// hence the 1 in each term. A wx with only the timestamp set gives 1 + RBo.T(timestamp),
        /// and an all-default wx gives 0.
        /// </summary>
        public int KV() {
          int size = 0;
          if (q().Length != 0) {
            size += 1 + RBo.l(q());
          }
          if (C().G() != 0) {
            size += 1 + RBo.R(C());
          }
          if (n().G() != 0) {
            size += 1 + RBo.R(n());
          }
          if (B() != 0L) {
            size += 1 + RBo.T(B());
          }
          if (k().Length != 0) {
            size += 1 + RBo.l(k());
          }
          return size;
        }

        /// <summary>
        /// A null source leaves this object unchanged. A field is copied only when the source holds
        /// a non-default value, so merging never clears a field: a source with timestamp 0 keeps
        /// this object's timestamp.
        /// </summary>
        public void QE(wx other) {
          if (other == null) {
            return;
          }
          if (other.q().Length != 0) {
            n(other.q());
          }
          if (other.C().G() != 0) {
            Y(other.C());
          }
          if (other.n().G() != 0) {
            H(other.n());
          }
          if (other.B() != 0L) {
            j(other.B());
          }
          if (other.k().Length != 0) {
            p(other.k());
          }
        }
        public void QE(RBc input) {
          uint tag;
          // A tag of zero ends the loop, so the read stops when input.Y() returns 0.
          while ((tag = input.Y()) != 0) {
            switch (tag) {
              // Any tag not listed, including a known field sent with an unexpected wire type,
              // goes to input.a(), and reading continues with the next tag.
              default:
                input.a();
                break;
              case 10: {
                n(input.pJ());
                break;
              }
              case 18: {
                Y(input.pp());
                break;
              }
              case 26: {
                H(input.pp());
                break;
              }
              case 32: {
                // Tag 32 is field 4 with the varint wire type and is read through input.C() into
                // the long timestamp.
                j(input.C());
                break;
              }
              case 42: {
                p(input.pJ());
                break;
              }
            }
          }
        }
      }
    }
    #endregion Nested types
  }
}

namespace fendavel {
  internal sealed partial class RDh {
    #region Nested types
    public static class wv {
      public sealed class wP : RDk<wP>, RBZ, global::System.IEquatable<wP>, RDt<wP> {
        private static readonly RDn<wP> parser = new RDn<wP>(() => new wP());
        private string column_ = "";
        private string data_ = "";
        [global::System.Runtime.CompilerServices.SpecialName] public static RDn<wP> Y() => parser;
        /// <summary>
        /// Takes entry 0 of the q() list on RDh's lookup result.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName] public static RxB G() => RDh.f().q()[0];
        [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => G();

        public wP() {
        }

        public wP(wP other) : this() {
          column_ = other.column_;
          data_ = other.data_;
        }

        public wP KZ() {
          return new wP(this);
        }

        [global::System.Runtime.CompilerServices.SpecialName] public string B() => column_;
        [global::System.Runtime.CompilerServices.SpecialName] public void e(string n) {
          column_ = RDl.G<string>(n, "value");
        }
        [global::System.Runtime.CompilerServices.SpecialName] public string k() => data_;
        [global::System.Runtime.CompilerServices.SpecialName] public void f(string n) {
          data_ = RDl.G<string>(n, "value");
        }

        /// <summary>
        /// A non-wP argument becomes null through the as cast and compares unequal.
        /// </summary>
        public override bool Equals(object o) {
          return Equals(o as wP);
        }
        public bool Equals(wP o) {
          if (ReferenceEquals(o, null)) {
            return false;
          }
          if (ReferenceEquals(o, this)) {
            return true;
          }
          if (B() != o.B()) return false;
          if (k() != o.k()) return false;
          return true;
        }
        public override int GetHashCode() {
          // Only non-empty strings change the hash, so an all-default wP hashes to 1.
          int hash = 1;
          if (B().Length != 0) hash ^= B().GetHashCode();
          if (k().Length != 0) hash ^= k().GetHashCode();
          return hash;
        }

        public override string ToString() {
          return RDY.a(this);
        }
        /// <summary>
        /// column is field 1 (tag 10) and data is field 2 (tag 18); both are length-delimited and
        /// omitted when empty.
        /// </summary>
        public void Qo(RBo o) {
          if (B().Length != 0) {
            o.OJ(10);
            o.EH(B());
          }
          if (k().Length != 0) {
            o.OJ(18);
            o.EH(k());
          }
        }

        /// <summary>
        /// One tag byte plus RBo.l of the string for each non-empty field; with both strings empty
        /// the result is 0.
        /// </summary>
        public int KV() {
          int size = 0;
          if (B().Length != 0) {
            size += 1 + RBo.l(B());
          }
          if (k().Length != 0) {
            size += 1 + RBo.l(k());
          }
          return size;
        }

        /// <summary>
        /// An empty string in the source never overwrites a value already set here.
        /// </summary>
        public void QE(wP other) {
          if (other == null) {
            return;
          }
          if (other.B().Length != 0) {
            e(other.B());
          }
          if (other.k().Length != 0) {
            f(other.k());
          }
        }
        public void QE(RBc input) {
          uint tag;
          // Reads until a zero tag; unknown tags fall to the default case and go to input.a().
          while ((tag = input.Y()) != 0) {
            switch (tag) {
              default:
                input.a();
                break;
              case 10: {
                e(input.pJ());
                break;
              }
              case 18: {
                f(input.pJ());
                break;
              }
            }
          }
        }
      }
    }
    #endregion Nested types
  }
}

namespace fendavel {
  internal sealed partial class RDf {
    #region Nested types
    public static class ww {
      public sealed class wY : RDk<wY>, RBZ, global::System.IEquatable<wY>, RDt<wY> {
        private static readonly RDn<wY> parser = new RDn<wY>(() => new wY());
        private string family_ = "";
        private string qualifier_ = "";
        [global::System.Runtime.CompilerServices.SpecialName] public static RDn<wY> q() => parser;
        /// <summary>
        /// Takes entry 0 of the q() list on RDf's lookup result.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName] public static RxB T() => RDf.B().q()[0];
        [global::System.Runtime.CompilerServices.SpecialName] RxB RBZ.y() => T();

        public wY() {
        }

        public wY(wY other) : this() {
          family_ = other.family_;
          qualifier_ = other.qualifier_;
        }

        public wY KZ() {
          return new wY(this);
        }

        [global::System.Runtime.CompilerServices.SpecialName] public string i() => family_;
        [global::System.Runtime.CompilerServices.SpecialName] public void e(string n) {
          family_ = RDl.G<string>(n, "value");
        }
        [global::System.Runtime.CompilerServices.SpecialName] public string Y() => qualifier_;
        [global::System.Runtime.CompilerServices.SpecialName] public void f(string n) {
          qualifier_ = RDl.G<string>(n, "value");
        }

        public override bool Equals(object o) {
          return Equals(o as wY);
        }
        public bool Equals(wY o) {
          if (ReferenceEquals(o, null)) {
            return false;
          }
          if (ReferenceEquals(o, this)) {
            return true;
          }
          if (i() != o.i()) return false;
          if (Y() != o.Y()) return false;
          return true;
        }
        /// <summary>
        /// Same scheme as the other nested types: start from 1 and XOR in only the non-empty
        /// strings.
        /// </summary>
        public override int GetHashCode() {
          int hash = 1;
          if (i().Length != 0) hash ^= i().GetHashCode();
          if (Y().Length != 0) hash ^= Y().GetHashCode();
          return hash;
        }

        public override string ToString() {
          return RDY.a(this);
        }
        /// <summary>
        /// family is field 1 (tag 10) and qualifier is field 2 (tag 18); empty strings are not
        /// written.
        /// </summary>
        public void Qo(RBo o) {
          if (i().Length != 0) {
            o.OJ(10);
            o.EH(i());
          }
          if (Y().Length != 0) {
            o.OJ(18);
            o.EH(Y());
          }
        }

        /// <summary>
        /// Must count the same fields that Qo writes: one tag byte plus RBo.l of each non-empty
        /// string.
        /// </summary>
        public int KV() {
          int size = 0;
          if (i().Length != 0) {
            size += 1 + RBo.l(i());
          }
          if (Y().Length != 0) {
            size += 1 + RBo.l(Y());
          }
          return size;
        }

        /// <summary>
        /// A null source is ignored, and empty strings in the source leave the current values as
        /// they are.
        /// </summary>
        public void QE(wY other) {
          if (other == null) {
            return;
          }
          if (other.i().Length != 0) {
            e(other.i());
          }
          if (other.Y().Length != 0) {
            f(other.Y());
          }
        }
        /// <summary>
        /// Tags 10 and 18 fill family and qualifier; any other non-zero tag goes to input.a(), and
        /// a zero tag ends the loop.
        /// </summary>
        public void QE(RBc input) {
          uint tag;
          while ((tag = input.Y()) != 0) {
            switch (tag) {
              default:
                input.a();
                break;
              case 10: {
                e(input.pJ());
                break;
              }
              case 18: {
                f(input.pJ());
                break;
              }
            }
          }
        }
      }
    }
    #endregion Nested types
  }
}
namespace fendavel {
  internal sealed partial class RDW {

    #region Constructors
    public RDW() {
    }

    public RDW(RDW other): this() {
      name_ = other.name_;
      // The list comes from other.values_.KZ() instead of the source's own list reference, while
      // name_ is assigned directly.
      values_ = other.values_.KZ();
    }

    public RDW KZ() {
      return new RDW(this);
    }
    #endregion Constructors


    public override bool Equals(object o) {
      return Equals(o as RDW);
    }
    public bool Equals(RDW o) {
      if (ReferenceEquals(o, null)) {
        return false;
      }
      if (ReferenceEquals(o, this)) {
        return true;
      }
      if (e() != o.e()) {
        return false;
      }
      // List comparison is delegated to Rnf's Equals; the scalar name is compared first.
      if(!values_.Equals(o.values_)) {
        return false;
      }
      return true;
    }
    public override int GetHashCode() {
      int n = 1;
      if (e().Length != 0) n ^= e().GetHashCode();
      // The list hash is always mixed in, with no default check, because values_ is readonly and
      // set at construction.
      n ^= values_.GetHashCode();
      return n;
    }

    public override string ToString() {
      return RDY.a(this);
    }
    public void Qo(RBo o) {
      if (e().Length != 0) {
        o.OJ(10);
        o.EH(e());
      }
      // The name is written first as field 1, then values_ writes its entries through valuesCodec,
      // keeping fields in ascending order.
      values_.R(o, valuesCodec);
    }

    public int KV() {
      int n = 0;
      if (e().Length != 0) {
        n += 1 + RBo.l(e());
      }
      // Adds the size the list reports for valuesCodec to the name's tag byte and length,
      // mirroring what Qo writes.
      n += values_.j(valuesCodec);
      return n;
    }

    public void QE(RDW n) {
      if (n == null) {
        return;
      }
      if (n.e().Length != 0) {
        R(n.e());
      }
      // The name is replaced only when the source name is non-empty; the source list is then
      // passed to values_.w whatever its length.
      values_.w(n.values_);
    }
    public void QE(RBc n) {
      uint tag;
      while ((tag = n.Y()) != 0) {
        switch (tag) {
          default:
            n.a();
            break;
          case 10: {
            R(n.pJ());
            break;
          }
          case 18: {
            // Each occurrence of tag 18 goes to values_.p with the codec, so repeated entries
            // spread through the input are all handled.
            values_.p(n, valuesCodec);
            break;
          }
        }
      }
    }
  }

}

namespace fendavel {
  internal sealed partial class RDh {

    #region Constructors
    public RDh() {
    }

    public RDh(RDh other): this() {
      key_ = other.key_;
      values_ = other.values_.KZ();
      // Both repeated lists are taken through KZ() while the key and the two flags are assigned
      // directly.
      cells_ = other.cells_.KZ();
      ifAbsent_ = other.ifAbsent_;
      shouldMutate_ = other.shouldMutate_;
    }

    public RDh KZ() {
      return new RDh(this);
    }
    #endregion Constructors


    public override bool Equals(object o) {
      return Equals(o as RDh);
    }
    public bool Equals(RDh o) {
      if (ReferenceEquals(o, null)) {
        return false;
      }
      if (ReferenceEquals(o, this)) {
        return true;
      }
      if (q() != o.q()) {
        return false;
      }
      if(!values_.Equals(o.values_)) {
        return false;
      }
      if(!cells_.Equals(o.cells_)) {
        return false;
      }
      // The flags are compared after the key and both lists, so differing lists return false
      // before the bools are checked.
      if (k() != o.k()) return false;
      if (G() != o.G()) return false;
      return true;
    }
    public override int GetHashCode() {
      int n = 1;
      if (q().Length != 0) n ^= q().GetHashCode();
      n ^= values_.GetHashCode();
      n ^= cells_.GetHashCode();
      // A false flag is skipped, so flags left at false do not change the hash.
      if (k() != false) n ^= k().GetHashCode();
      if (G() != false) n ^= G().GetHashCode();
      return n;
    }

    public override string ToString() {
      return RDY.a(this);
    }
    public void Qo(RBo o) {
      if (q().Length != 0) {
        o.OJ(10);
        o.EH(q());
      }
      values_.R(o, valuesCodec);
      cells_.R(o, cellsCodec);
      // A flag is written only when true: tag 32 for ifAbsent_ and tag 40 for shouldMutate_, both
      // varints.
      if (k()) {
        o.OJ(32);
        o.En(k());
      }
      if (G()) {
        o.OJ(40);
        o.En(G());
      }
    }

    public int KV() {
      int n = 0;
      if (q().Length != 0) {
        n += 1 + RBo.l(q());
      }
      n += values_.j(valuesCodec);
      n += cells_.j(cellsCodec);
      // A true flag costs one tag byte plus one byte for the bool value, hence 1 + 1; two true
      // flags add 4 to the total.
      if (k() != false) {
        n += 1 + 1;
      }
      if (G() != false) {
        n += 1 + 1;
      }
      return n;
    }

    public void QE(RDh n) {
      if (n == null) {
        return;
      }
      if (n.q().Length != 0) {
        O(n.q());
      }
      values_.w(n.values_);
      cells_.w(n.cells_);
      // A false flag in the source cannot reset a true flag here, so a merge can set a flag but
      // never clear it.
      if (n.k() != false) {
        C(n.k());
      }
      if (n.G() != false) {
        x(n.G());
      }
    }
    public void QE(RBc n) {
      uint tag;
      while ((tag = n.Y()) != 0) {
        switch (tag) {
          default:
            n.a();
            break;
          case 10: {
            O(n.pJ());
            break;
          }
          case 18: {
            values_.p(n, valuesCodec);
            break;
          }
          case 26: {
            cells_.p(n, cellsCodec);
            break;
          }
          // Tags 32 and 40 are fields 4 and 5 with the varint wire type, and both are read through
          // n.z() as bools.
          case 32: {
            C(n.z());
            break;
          }
          case 40: {
            x(n.z());
            break;
          }
        }
      }
    }
  }

}

namespace fendavel {
  internal sealed partial class RDf {

    #region Constructors
    public RDf() {
    }

    public RDf(RDf other): this() {
      key_ = other.key_;
      // The values list is taken through KZ(); the key, both ints and the text are assigned
      // directly.
      values_ = other.values_.KZ();
      firstNumber_ = other.firstNumber_;
      secondNumber_ = other.secondNumber_;
      text_ = other.text_;
    }

    public RDf KZ() {
      return new RDf(this);
    }
    #endregion Constructors


    public override bool Equals(object o) {
      return Equals(o as RDf);
    }
    public bool Equals(RDf o) {
      if (ReferenceEquals(o, null)) {
        return false;
      }
      if (ReferenceEquals(o, this)) {
        return true;
      }
      if (C() != o.C()) {
        return false;
      }
      if(!values_.Equals(o.values_)) {
        return false;
      }
      // The ints and the text are compared only after the key and the list have matched.
      if (T() != o.T()) return false;
      if (q() != o.q()) return false;
      if (f() != o.f()) return false;
      return true;
    }
    public override int GetHashCode() {
      int n = 1;
      if (C().Length != 0) n ^= C().GetHashCode();
      n ^= values_.GetHashCode();
      // Zero ints are skipped, so an RDf holding only a key and an empty list hashes from 1 XOR
      // the key's hash and the list's hash.
      if (T() != 0) n ^= T().GetHashCode();
      if (q() != 0) n ^= q().GetHashCode();
      if (f().Length != 0) n ^= f().GetHashCode();
      return n;
    }

    public override string ToString() {
      return RDY.a(this);
    }
    public void Qo(RBo o) {
      if (C().Length != 0) {
        o.OJ(10);
        o.EH(C());
      }
      values_.R(o, valuesCodec);
      // The ints are written with ER under tags 24 and 32 only when non-zero; the text follows as
      // field 5 under tag 42.
      if (T() != 0) {
        o.OJ(24);
        o.ER(T());
      }
      if (q() != 0) {
        o.OJ(32);
        o.ER(q());
      }
      if (f().Length != 0) {
        o.OJ(42);
        o.EH(f());
      }
    }

    public int KV() {
      int n = 0;
      if (C().Length != 0) {
        n += 1 + RBo.l(C());
      }
      n += values_.j(valuesCodec);
      if (T() != 0) {
        // Each non-zero int adds one tag byte plus RBo.q of the value; with both ints zero nothing
        // is added.
        n += 1 + RBo.q(T());
      }
      if (q() != 0) {
        n += 1 + RBo.q(q());
      }
      if (f().Length != 0) {
        n += 1 + RBo.l(f());
      }
      return n;
    }

    public void QE(RDf n) {
      if (n == null) {
        return;
      }
      if (n.C().Length != 0) {
        O(n.C());
      }
      values_.w(n.values_);
      // Only non-zero source ints overwrite: merging firstNumber 0 into an RDf holding 7 leaves 7,
      // while merging 5 sets it to 5.
      if (n.T() != 0) {
        T(n.T());
      }
      if (n.q() != 0) {
        q(n.q());
      }
      if (n.f().Length != 0) {
        l(n.f());
      }
    }
    public void QE(RBc n) {
      uint tag;
      while ((tag = n.Y()) != 0) {
        switch (tag) {
          default:
            n.a();
            break;
          case 10: {
            O(n.pJ());
            break;
          }
          case 18: {
            values_.p(n, valuesCodec);
            break;
          }
          // Tags 24 and 32 are fields 3 and 4 as varints, and both are read with n.q() into the
          // two int fields.
          case 24: {
            T(n.q());
            break;
          }
          case 32: {
            q(n.q());
            break;
          }
          // Tag 42 is field 5, length-delimited, and is read with n.pJ() into text_ through the
          // setter l.
          case 42: {
            l(n.pJ());
            break;
          }
        }
      }
    }
  }

}
