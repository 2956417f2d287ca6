/*
 * Holds six key=value colour strings, each starting from the same empty default and each paired
 * with an int, plus L. N copies every pair and W compares every pair, but both leave L out. So two
 * instances that differ only in L are equal, and a copy always has L at 0.
 */
using System;


using rxo220B;
using rxo220B.Utilities;

namespace rxo220B {
    internal class fDn {
        public fDn N() {
            fDn result = new fDn();
            result.p = p;
            result.m = this.m;
            result.w = w;
            result.O = O;
            result.q = q;
            result.K = K;
            result.c = c;
            result.Y = this.Y;
            result.t = t;
            result.e = e;
            result.F = F;
            result.P = P;
            return result;
        }

        public bool W(fDn other) {
            bool result = m == other.m && p.Equals(other.p) && O == other.O && w.Equals(other.w) && K == other.K &&
            q.Equals(other.q) && Y == other.Y && this.c.Equals(other.c) && this.t.Equals(other.t) &&
            e == other.e && F.Equals(other.F) && P == other.P;
            return result;
        }

        /// <font>s</font>
        public string p = "auto=;indexed=;rgb=;tint=;theme=";

        /// <b/>
        public int m = 0;

        /// <fill>s</fill>
        public string w = "auto=;indexed=;rgb=;tint=;theme=";
        public int O = 0;

        /// <border>s</border>
        public string q = "auto=;indexed=;rgb=;tint=;theme=";
        public int K = 0;

        /// <top>s</top>
        public string c = "auto=;indexed=;rgb=;tint=;theme=";
        public int Y = 0;

		/// <bottom>s</bottom>
        public string t = "auto=;indexed=;rgb=;tint=;theme=";
        public int e = 0;

		/// <diagonal>s</diagonal>
        public string F = "auto=;indexed=;rgb=;tint=;theme=";
        public int P = 0;

        /// the save style
        public int L = 0;

        /// <summary>
        /// A shared default instance. Its fields are public and mutable, so any change to them is
        /// seen by every user of n.
        /// </summary>
        public static fDn n = new fDn();
    }
}
