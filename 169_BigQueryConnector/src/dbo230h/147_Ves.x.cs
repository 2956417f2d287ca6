/*
 * Defines ESG, a message type holding one long value t plus a Kvv of unrecognized data, with
 * members for copying, equality, hashing, output, size and merging. eS and Lq follow the same
 * rule: t counts only when it is nonzero, under tag 8, and unknownFields counts only when it is
 * non-null, so Lq's total matches what eS passes to the stream. Both er overloads fill the same
 * fields. One takes them from another ESG; the other loops over values from a Klv until c()
 * returns zero.
 */
using dbo230h;

using System;
using System.Diagnostics.CodeAnalysis;
using instance3c9;

namespace dbo230h {
    internal sealed class ESG : Klm<ESG>, Klj, System.IEquatable<ESG>, Klt<ESG> {
        private static readonly Kva<ESG> parser = new Kva<ESG>(() => new ESG());
        private Kvv unknownFields;
    
        public static Kva<ESG> q { get { return parser; } }
    
        public static Kfv C { 
            get { return Eqb.Y().G()[14]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return C;
        }
    
        public ESG() {
        }

        public ESG(ESG c) : this() {
            valueField = c.valueField;
            unknownFields = Kvv.X(c.unknownFields);
        }

        public ESG LS() {
            return new ESG(this);
        }

        private long valueField;
        public long t {
            get { return valueField; }
            set {
                valueField = value;
            }
        }

        public override bool Equals(object obj) {
            return Equals(obj as ESG);
        }
    
        public bool Equals(ESG obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            if (t != obj.t) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }

        public override int GetHashCode() {
            int num = 1;
            if (t != 0L) {
                num ^= t.GetHashCode();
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
            if (t != 0L) {
                stream.aW(8);
                stream.hF(t);
            }
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }

        public int Lq() {
            int num = 0;
            if (t != 0L) {
                // The 1 pairs with the tag value 8 that eS passes to stream.aW, and KlY.E(t)
                // supplies the rest of the count.
                num += 1 + KlY.E(t);
            }
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }

        public void er(ESG obj) {
            if (obj == null) return;
            // A zero source value never overwrites: merging an ESG with t=0 into one with t=7
            // leaves 7.
            if (obj.t != 0L) {
                t = obj.t;
            }
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }

        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num) {
                    case 8: {
                        t = stream.Y();
                        continue;
                    }
                }

                // Any tag other than 8 ends up here, where it goes to Kvv.U together with the
                // stream and the result replaces unknownFields; eS later hands that to
                // unknownFields.J.
                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
    }
}
