/*
 * Defines three message types: ESP with a string V and a Kvm list of strings, ESN with an optional
 * Kij header and a Kvm list of ESl items, and ESa with a single string g. Each follows the same
 * scheme. eS passes only non-empty or non-null members to the stream, and Lq adds up the same
 * members. er(other) merges from another instance, and er(Klv) loops until the stream's c()
 * returns zero, sending unmatched tags to unknownFields. The lists are written, sized and read
 * through static Kli codecs built with tag 18, so that work goes through Kvm's own members with
 * that codec.
 */
using dbo230h;

using System;
using System.Diagnostics.CodeAnalysis;
using instance3c9;

namespace dbo230h {
    internal sealed class ESP : Klm<ESP>, Klj, System.IEquatable<ESP>, Klt<ESP> {
        private static readonly Kva<ESP> parser = new Kva<ESP>(() => new ESP());
        private Kvv unknownFields;
    
        /// <summary>
        /// Shared Kva instance created once, with a factory that produces empty ESP values.
        /// </summary>
        public static Kva<ESP> F { get { return parser; } }
    
        public static Kfv H { 
            // Entry 11 of Eqb.Y().G(); ESN and ESa use 12 and 13.
            get { return Eqb.Y().G()[11]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return H;
        }
    
        /// <summary>
        /// Built with 18, the same value er(Klv) switches on for the list; eS, Lq and reading all
        /// pass this codec to valuesField.
        /// </summary>
        private static readonly Kli<string> valuesCodec = Klf.X(18);
        private string valueField = "";
        /// <summary>
        /// It is readonly but reassigned in the copy constructor, where the source list's LS result
        /// replaces the empty list.
        /// </summary>
        private readonly Kvm<string> valuesField = new Kvm<string>();
        public ESP() {
        }
    
        public ESP(ESP c) : this() {
            valueField = c.valueField;
            valuesField = c.valuesField.LS();
            unknownFields = Kvv.X(c.unknownFields);
        }
    
        public ESP LS() {
            return new ESP(this);
        }
    
        public string V {
            get { return valueField; }
            set {
                valueField = Kvu.k(value, "value");
            }
        }

        public Kvm<string> q { 
            get { return valuesField; }
        }
    
        public override bool Equals(object obj) {
            return Equals(obj as ESP);
        }
    
        public bool Equals(ESP obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            if (V != obj.V) return false;
            // List equality goes through Kvm's Equals rather than reference identity.
            if (!valuesField.Equals(obj.valuesField)) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }
    
        public override int GetHashCode() {
            int num = 1;
            if (V.Length != 0) {
                num ^= V.GetHashCode();
            }
            // The list's hash is mixed in even when the list is empty, while V counts only when
            // non-empty.
            num ^= valuesField.GetHashCode();
            if (unknownFields != null) {
                num ^= unknownFields.GetHashCode();
            }
            return num;
        }
    
        public override string ToString() {
            return Kvh.c(this);
        }
    
        public void eS(KlY stream) {
            // V goes under tag 10 only when non-empty; Lq adds 1 plus KlY.O(V) under the same
            // test.
            if (V.Length != 0) {
                stream.aW(10);
                stream.hN(V);
            }
            valuesField.X(stream, valuesCodec);
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }
    
        public int Lq() {
            int num = 0;
            if (V.Length != 0) {
                num += 1 + KlY.O(V);
            }
            num += valuesField.v(valuesCodec);
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }
    
        public void er(ESP obj) {
            if (obj == null) return;
            if (obj.V.Length != 0) {
                V = obj.V;
            }
            // The source list is handed to valuesField.Y whether or not it is empty, while V
            // follows the non-empty rule above.
            valuesField.Y(obj.valuesField);
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }
    
        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num) {
                    case 10: {
                        V = stream.E();
                        continue;
                    }
                    case 18: {
                        valuesField.H(stream, valuesCodec);
                        continue;
                    }
                }

                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
    }

    internal sealed class ESN : Klm<ESN>, Klj, System.IEquatable<ESN>, Klt<ESN> {
        private static readonly Kva<ESN> parser = new Kva<ESN>(() => new ESN());
        private Kvv unknownFields;
        /// <summary>
        /// Holds the optional Kij; null means absent, and eS, Lq and GetHashCode check it before
        /// touching j_.
        /// </summary>
        private Kij headerField;
    
        public static Kva<ESN> S { get { return parser; } }
    
        public static Kfv i { 
            get { return Eqb.Y().G()[12]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return i;
        }
    
        /// <summary>
        /// Codec for the ESl items, built from tag 18 and ESl.l_; eS and Lq both pass it to
        /// itemsField, so the two stay in step.
        /// </summary>
        private static readonly Kli<ESl> itemsCodec = Klf.X<ESl>(18, ESl.l_);
        public ESN() {
        }
    
        public ESN(ESN c) : this() {
            // headerField gets c.j_.LS() only when set, and the items list is replaced with the
            // source's LS result.
            j_ = c.headerField != null ? c.j_.LS() : null;
            itemsField = c.itemsField.LS();
            unknownFields = Kvv.X(c.unknownFields);
        }
    
        public ESN LS() {
            return new ESN(this);
        }

        /// <summary>
        /// Declared after the constructors but initialized with the object, so it exists before
        /// either constructor body runs.
        /// </summary>
        private readonly Kvm<ESl> itemsField = new Kvm<ESl>();
        public Kij j_ {
            get { return headerField; }
            set {
                headerField = value;
            }
        }

        public Kvm<ESl> d { 
            get { return itemsField; }
        }
    
        public override bool Equals(object obj) {
            return Equals(obj as ESN);
        }
    
        public bool Equals(ESN obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            if (!object.Equals(j_, obj.j_)) return false;
            if (!itemsField.Equals(obj.itemsField)) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }
    
        public override int GetHashCode() {
            int num = 1;
            // The header contributes only when set; the items hash is mixed in unconditionally.
            if (headerField != null) {
                num ^= j_.GetHashCode();
            }
            num ^= itemsField.GetHashCode();
            if (unknownFields != null) {
                num ^= unknownFields.GetHashCode();
            }
            return num;
        }
    
        public override string ToString() {
            return Kvh.c(this);
        }
    
        public void eS(KlY stream) {
            if (headerField != null) {
                stream.aW(10);
                stream.hO(j_);
            }
            // Items are handed to itemsField.X with itemsCodec unconditionally, unlike the header.
            itemsField.X(stream, itemsCodec);
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }
    
        public int Lq() {
            int num = 0;
            if (headerField != null) {
                num += 1 + KlY.uW(j_);
            }
            num += itemsField.v(itemsCodec);
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }
    
        public void er(ESN obj) {
            if (obj == null) return;
            if (obj.headerField != null) {
                // j_ reads headerField, so the new Kij is the one whose er receives the source
                // header; a null source header leaves the target unchanged.
                if (headerField == null) headerField = new Kij();
                j_.er(obj.j_);
            }
            itemsField.Y(obj.itemsField);
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }
    
        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num) {
                    case 10: {
                        // An existing header is reused, so stream.k receives it in place rather
                        // than a fresh Kij.
                        if (headerField == null) {
                            headerField = new Kij();
                        }
                        stream.k(headerField);
                        continue;
                    }
                    case 18: {
                        itemsField.H(stream, itemsCodec);
                        continue;
                    }
                }

                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
    }

    internal sealed class ESa : Klm<ESa>, Klj, System.IEquatable<ESa>, Klt<ESa> {
        private static readonly Kva<ESa> parser = new Kva<ESa>(() => new ESa());
        private Kvv unknownFields;
    
        public static Kva<ESa> E { get { return parser; } }
    
        public static Kfv W { 
            get { return Eqb.Y().G()[13]; }
        }
    
        [global::System.Runtime.CompilerServices.SpecialName] Kfv Klj.v() {
            return W;
        }
    
        /// <summary>
        /// Starts empty, which eS, Lq, GetHashCode and er(ESa) all treat as unset.
        /// </summary>
        private string valueField = "";
        public ESa() {
        }
    
        public ESa(ESa c) : this() {
            valueField = c.valueField;
            unknownFields = Kvv.X(c.unknownFields);
        }
    
        public ESa LS() {
            return new ESa(this);
        }
    
        public string g {
            get { return valueField; }
            set {
                valueField = Kvu.k(value, "value");
            }
        }
    
        public override bool Equals(object obj) {
            return Equals(obj as ESa);
        }
    
        public bool Equals(ESa obj) {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(obj, this)) return true;
            // Plain string comparison, so two distinct ESa objects with equal g and unknownFields
            // are equal.
            if (g != obj.g) return false;
            return object.Equals(unknownFields, obj.unknownFields);
        }
    
        public override int GetHashCode() {
            int num = 1;
            if (g.Length != 0) {
                num ^= g.GetHashCode();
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
            if (g.Length != 0) {
                stream.aW(10);
                stream.hN(g);
            }
            if (unknownFields != null) {
                unknownFields.J(stream);
            }
        }
    
        public int Lq() {
            int num = 0;
            if (g.Length != 0) {
                num += 1 + KlY.O(g);
            }
            if (unknownFields != null) {
                num += unknownFields.H();
            }
            return num;
        }
    
        public void er(ESa obj) {
            if (obj == null) return;
            // An empty source g never clears the target: merging "" into "abc" leaves "abc".
            if (obj.g.Length != 0) {
                g = obj.g;
            }
            unknownFields = Kvv.Q(unknownFields, obj.unknownFields);
        }
    
        public void er(Klv stream) {
            uint num;
            while ((num = stream.c()) != 0) {
                switch (num) {
                    case 10: {
                        g = stream.E();
                        continue;
                    }
                }

                // Tags other than 10 go to Kvv.U, and eS later passes the result to the stream
                // through unknownFields.J.
                unknownFields = Kvv.U(unknownFields, stream);
            }
        }
    }
}
