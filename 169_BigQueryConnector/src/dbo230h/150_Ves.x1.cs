/*
 * Defines ESx, a message whose E and q members share one slot, and ESW, a message with a single
 * string X. ESx keeps the shared value in valueField and records in valueCase which member it
 * holds, so at most one of E and q is non-null at a time; next to them sits an independent ESj
 * field d. The nested type ESx.Zp.Zb wraps a nullable long handled through a Kli codec, and ESx
 * reads it under tag 10. For every type here, eS, Lq and the stream-reading er use matching tags,
 * and values under any other tag go to unknownFields.
 */
using dbo230h;

using System;
using System.Diagnostics.CodeAnalysis;
using instance3c9;

namespace dbo230h {
    internal sealed partial class ESx : Klm<ESx>, Klj, System.IEquatable<ESx>, Klt<ESx> {
        private static readonly Kva<ESx> parser = new Kva<ESx>(() => new ESx());
        private Kvv unknownFields;
    
        public static Kva<ESx> i { get { return parser; } }
    
        /// <summary>
        /// Entry 9 of the list from Eqb.Y().G(); Zb.B indexes into A.O(), so Zb's value depends on
        /// this one.
        /// </summary>
        public static Kfv A { 
            get { return Eqb.Y().G()[9]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return A;
        }
    
        /// <summary>
        /// Records which of E and q valueField currently holds; None means neither, and then both
        /// getters return null.
        /// </summary>
        private ESx.Zx valueCase = ESx.Zx.None;
        public ESx() {
        }
    
        public ESx(ESx c) : this() {
            // d is set from c.d.LS() only when statusField is set; the shared slot is copied by
            // the case it holds, so the copy keeps the same H.
            d = c.statusField != null ? c.d.LS() : null;
            switch (c.H) {
                case Zx.E: {
                    E = c.E.LS();
                    break;
                }
                case Zx.q: {
                    q = c.q.LS();
                    break;
                }
            }
    
            unknownFields = Kvv.X(c.unknownFields);
        }
    
        public ESx LS() {
            return new ESx(this);
        }
    
        /// <summary>
        /// Shared storage for E and q. Example: after E = zb, H is Zx.E and q reads null; a later q
        /// = null clears valueField and sets None, so E then reads null too.
        /// </summary>
        private object valueField;

        public ESx.Zp.Zb E {
            get { return valueCase == Zx.E ? (ESx.Zp.Zb) valueField : null; }
            set {
                valueField = value;
                valueCase = value == null ? Zx.None : Zx.E;
            }
        }

        public Kth q {
            get { return valueCase == Zx.q ? (Kth) valueField : null; }
            set {
                valueField = value;
                valueCase = value == null ? Zx.None : Zx.q;
            }
        }

        private ESj statusField;
        public ESj d {
            get { return statusField; }
            set {
                statusField = value;
            }
        }

        public ESx.Zx H {
            get { return valueCase; }
        }

        /// <summary>
        /// Clears the shared slot so H becomes None; d is left as it is.
        /// </summary>
        public void s() {
            valueCase = Zx.None;
            valueField = null;
        }

        public override bool Equals(object obj) {
            return Equals(obj as ESx);
        }
    
        public bool Equals(ESx obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            if (!object.Equals(this.E, obj.E)) return false;
            if (!object.Equals(q, obj.q)) return false;
            if (!object.Equals(d, obj.d)) return false;
            if (H != obj.H) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }
    
        public override int GetHashCode() {
            int num = 1;
            if (valueCase == Zx.E) {
                num ^= this.E.GetHashCode();
            }
            if (valueCase == Zx.q) {
                num ^= q.GetHashCode();
            }
            if (statusField != null) {
                num ^= d.GetHashCode();
            }
            // Mixes in the numeric value of valueCase as well as the member it selects.
            num ^= (int) valueCase;
            if (unknownFields != null) {
                num ^= unknownFields.GetHashCode();
            }
            return num;
        }
    
        public override string ToString() {
            return Kvh.c(this);
        }
    
        /// <summary>
        /// Tags 10, 18 and 26 are the same values er(Klv) switches on, and because valueCase
        /// selects one branch, at most one of E and q reaches the stream.
        /// </summary>
        public void eS(KlY stream) {
            if (valueCase == Zx.E) {
                stream.aW(10);
                stream.hO(this.E);
            }
            if (valueCase == Zx.q) {
                stream.aW(18);
                stream.hO(q);
            }
            if (statusField != null) {
                stream.aW(26);
                stream.hO(d);
            }
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }
        public int Lq() {
            int num = 0;
            if (valueCase == Zx.E) {
                // Each branch adds 1 for its single-byte tag plus KlY.uW of the member, mirroring
                // the three aW/hO pairs in eS.
                num += 1 + KlY.uW(this.E);
            }
            if (valueCase == Zx.q) {
                num += 1 + KlY.uW(q);
            }
            if (statusField != null) {
                num += 1 + KlY.uW(d);
            }
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }
    
        public void er(ESx obj) {
            if (obj == null) return;
            if (obj.statusField != null) {
                // d reads statusField, so the ESj created here is the instance whose er receives
                // the source's d.
                if (statusField == null) statusField = new ESj();
                d.er(obj.d);
            }
            // Only the source's active case is merged. If this instance holds q and the source
            // holds E, the E getter returns null, so a fresh Zb is assigned; that replaces q and
            // switches H to Zx.E.
            switch (obj.H) {
                case ESx.Zx.E: {
                    if (E == null) {
                        E = new ESx.Zp.Zb();
                    }
                    E.er(obj.E);
                    break;
                }
                case ESx.Zx.q: {
                    if (q == null) {
                        q = new Kth();
                    }
                    q.er(obj.q);
                    break;
                }
            }
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }
    
        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num)
                {
                    case 10: {
                        // A fresh Zb is built each time, and when E is already active its value is
                        // merged in before stream.k(zb) runs. Assigning E at the end switches the
                        // case even if q was active.
                        ESx.Zp.Zb zb = new ESx.Zp.Zb();
                        if (valueCase == Zx.E) {
                            zb.er(this.E);
                        }
                        stream.k(zb);
                        this.E = zb;
                        continue;
                    }
                    case 18: {
                        Kth eth = new Kth();
                        if (valueCase == Zx.q) {
                            eth.er(q);
                        }
                        stream.k(eth);
                        q = eth;
                        continue;
                    }
                    case 26: {
                        // Unlike E and q, d is reused in place when present, and stream.k receives
                        // the existing ESj.
                        if (statusField == null) {
                            statusField = new ESj();
                        }
                        stream.k(statusField);
                        continue;
                    }
                }

                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
        /// <summary>
        /// Zp only groups the nested Zb type under ESx.
        /// </summary>
        public static class Zp {
            public sealed class Zb : Klm<ESx.Zp.Zb>, Klj, System.IEquatable<ESx.Zp.Zb>, Klt<ESx.Zp.Zb> {
                private static readonly Kva<ESx.Zp.Zb> parser = new Kva<ESx.Zp.Zb>(() => new ESx.Zp.Zb());
                private Kvv unknownFields;
    
                public static Kva<ESx.Zp.Zb> L { get { return parser; } }
    
                public static Kfv B { 
                    // Entry 0 of ESx.A.O(), tying Zb to ESx's own entry.
                    get { return ESx.A.O()[0]; }
                }
    
                [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
                    return B;
                }
    
                /// <summary>
                /// Codec built by Klf.H&lt;long&gt; with 10, the same value er(Klv) switches on; eS
                /// and Lq go through it instead of writing a tag directly.
                /// </summary>
                private static readonly Kli<long?> valueCodec = Klf.H<long>(10);
                public Zb() {
                }
    
                public Zb(Zb c) : this() {
                    v = c.v;
                    unknownFields = Kvv.X(c.unknownFields);
                }
    
                public Zb LS() {
                    return new Zb(this);
                }
    
                /// <summary>
                /// Null means unset, which differs from 0: eS and Lq skip only null, so a stored 0
                /// still reaches the codec.
                /// </summary>
                private long? valueField;
                public long? v {
                    get { return valueField; }
                    set {
                        valueField = value;
                    }
                }
    
                public override bool Equals(object obj) {
                    return Equals(obj as Zb);
                }
                public bool Equals(Zb obj) {
                    if (ReferenceEquals(obj, null)) return false;
                    if (ReferenceEquals(obj, this)) return true;
                    if (v != obj.v) return false;
                    return object.Equals(unknownFields, obj.unknownFields);
                }

                public override int GetHashCode() {
                    int num = 1;
                    if (valueField != null) {
                        num ^= v.GetHashCode();
                    }
                    if (unknownFields != null) {
                        num ^= unknownFields.GetHashCode();
                    }
                    return num;
                }
    
                public override string ToString() {
                    return Kvh.c(this);
                }
    
                public void eS(KlY stream) {
                    if (valueField != null) {
                        valueCodec.s(stream, v);
                    }
                    if (unknownFields != null) {
                        unknownFields.J(stream);
                    }
                }
                public int Lq() {
                    int num = 0;
                    if (valueField != null) {
                        num += valueCodec.A(v);
                    }
                    if (unknownFields != null) {
                        num += unknownFields.H();
                    }
                    return num;
                }
    
                public void er(ESx.Zp.Zb obj) {
                    if (obj == null) return;
                    // Copies only a set source value, and a source 0 replaces only an unset
                    // target. Example: target 5, source 0 keeps 5; target null, source 0 gives 0;
                    // target 5, source 9 gives 9.
                    if (obj.valueField != null && (valueField == null || obj.v != 0L)) {
                        v = obj.v;
                    }
                    unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
                }

                public void er(Klv stream) {
                    uint num;
                    while ((num = stream.c()) != 0) {
                        switch (num) {
                            case 10: {
                                long? n = valueCodec.d(stream);
                                // Same rule as the merge: an incoming 0 only takes effect while
                                // valueField is still null.
                                if (valueField == null || n != 0L) {
                                    v = n;
                                }
                                continue;
                            }
                        }

                        unknownFields = Kvv.U(unknownFields, stream);
                    }
                }
            }
        }
    }

    internal sealed class ESW : Klm<ESW>, Klj, System.IEquatable<ESW>, Klt<ESW> {
        private static readonly Kva<ESW> parser = new Kva<ESW>(() => new ESW());
        private Kvv unknownFields;
    
        public static Kva<ESW> g { get { return parser; } }
    
        public static Kfv j { 
            get { return Eqb.Y().G()[10]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return j;
        }
    
        /// <summary>
        /// Starts empty, so an ESW whose X was never set passes nothing for it to the stream in eS.
        /// </summary>
        private string valueField = "";
        public ESW() {
        }
    
        public ESW(ESW c) : this() {
            valueField = c.valueField;
            unknownFields = Kvv.X(c.unknownFields);
        }
    
        public ESW LS() {
            return new ESW(this);
        }
    
        public string X {
            get { return valueField; }
            set {
                valueField = Kvu.k(value, "value");
            }
        }
    
        public override bool Equals(object obj) {
            return Equals(obj as ESW);
        }
    
        public bool Equals(ESW obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            if (X != obj.X) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }

        public override int GetHashCode() {
            int num = 1;
            if (X.Length != 0) {
                num ^= X.GetHashCode();
            }
            if (unknownFields != null) {
                num ^= unknownFields.GetHashCode();
            }
            return num;
        }
    
        public override string ToString() {
            return Kvh.c(this);
        }
    
        public void eS(KlY stream) {
            // An empty X is skipped, matching Lq, which adds 1 plus KlY.O(X) only for a non-empty
            // string.
            if (X.Length != 0) {
                stream.aW(10);
                stream.hN(X);
            }
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }
    
        public int Lq() {
            int num = 0;
            if (X.Length != 0) {
                num += 1 + KlY.O(X);
            }
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }
    
        public void er(ESW obj) {
            if (obj == null) return;
            // An empty source string never clears a non-empty target.
            if (obj.X.Length != 0) {
                X = obj.X;
            }
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }
    
        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num) {
                    case 10: {
                        X = stream.E();
                        continue;
                    }
                }

                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
    }
}
