/*
 * Holds a name with an optional qualifier, an ordinal and a flag, and builds the name's qualified
 * form.
 */
using System;
using EvdeFen.Ck361B0C;

namespace sybeLio {
    internal class sWP {
        public readonly string L;
        public readonly string N;
        public readonly int T;
        public readonly bool F;

        public sWP(bool qualify, string qualifier, string name, int ordinal) {
            F = qualify;
            L = qualifier;
            this.N = name;
            T = ordinal;
        }

        /// <summary>
        /// Qualifies only when F is set and L is non-empty: L "t" and N "id" give "t.id", and
        /// otherwise N alone is returned.
        /// </summary>
        public string X() {
            if (L == null) {
                return this.N;
            }

            if (L.Equals("") || !F) {
                return this.N;
            }

            return L + "." + this.N;
        }
    }
}
