/*
 * Works out, from a filter expression tree, a numeric limit and a set of literal values tied to
 * that limit, and keeps whatever part of the filter cannot be expressed that way. sqC.e stores the
 * client properties and then walks the qualifier. A comparison of a column against literals yields
 * a limited sqM only when the column's table definition is found, the field passes sGF.q or sGF.K,
 * and the operator qualifies. Any other node becomes an unlimited sqM that keeps the expression.
 * For a haP node, both children are computed first and then merged with sqM.K when the operator is
 * hKI.h, or with sqM.J otherwise. The accessors S, U, P, d and O all read the sqM that e built, so
 * e must run before any of them.
 */
namespace sybeLio {
    using System;
    using System.Net.Sockets;

    using System.Data.SqlTypes;

    internal class sqC {

        /// <summary>
        /// Stays null until e runs, so every accessor below throws a NullReferenceException if it
        /// is called before e.
        /// </summary>
        private sqM rangeBounds;
        private sGq query;
        private lqD<string, Xs> tableDefs;
        private hal clientProps;

        public sqC(sGq query, lqD<string, Xs> tableDefs) {
            this.query = query;
            this.tableDefs = tableDefs;
        }

        public sqM S() {
            sqM bounds = this.rangeBounds;
            return bounds;
        }

        public bool U() {
            // This is true only for an sqM made by sqM.J or sqM.f, or for one that kept its limit
            // through merging.
            bool hasLimit = this.rangeBounds.cvi;
            return hasLimit;
        }
        
        /// <summary>
        /// This is int.MaxValue for an unlimited result, because that is the value sqM.i stores.
        /// </summary>
        public int P() {
            int limit = this.rangeBounds.H;
            return limit;
        }
        
        /// <summary>
        /// These are the literals gathered from the comparison values. The array is empty when none
        /// were gathered or when a merge reset the set.
        /// </summary>
        public string[] d() {
            string[] outputCols = this.rangeBounds.N();
            return outputCols;
        }
        
        /// <summary>
        /// This is the expression that could not be turned into a limit. It is null for a pure
        /// limited comparison that never went through Combine.
        /// </summary>
        public haU O() {
            haU rbExpr = this.rangeBounds.B;
            return rbExpr;
        }

        /// <summary>
        /// clientProps has to be assigned before ComputeBounds runs, because ResolveTable reads it
        /// while the tree is walked.
        /// </summary>
        public void e(hal clientProps, haU qualifier) {
            this.clientProps = clientProps;
            this.rangeBounds = this.ComputeBounds(qualifier);
        }
        
        private sqM ComputeBounds(haU qualifier) {
        
            if (qualifier is haI) {
                haI cmp = (haI) qualifier;

                hKE col = null;
                haU val = null;
                bool valIsLhs = true;

                // The column may sit on either side. valIsLhs stays true when the column comes
                // from J() and the value from r(). It becomes false for the reverse. When neither
                // side is a column, or the other side is null, the node falls back to unlimited.
                if (cmp.J() is hKE && cmp.r() != null) {
                    col = (hKE) cmp.J();
                    val = cmp.r();
                } else if (cmp.r() is hKE && cmp.J() != null) {
                    col = (hKE) cmp.r();
                    val = cmp.J();
                    valIsLhs = false;
                } else {
                    return sqM.i(qualifier);
                }

                // hEF.y qualifies with the column on either side. hEF.K qualifies only when the
                // column came from J(). Every other operator keeps the whole comparison as an
                // unlimited expression.
                bool flippedLimit = (cmp.h() == hEF.y || (valIsLhs && cmp.h() == hEF.K));
                if (!flippedLimit) {
                    return sqM.i(qualifier);
                }

                string fieldName = col.Y();
                // The column's table clause is first resolved against the client properties with
                // sGF.d. Only then is its definition looked up by name.
                hCl fieldRef = this.ResolveTable(col.RD());
                Xs fieldDef = this.a(fieldRef);

                // a returns null when the clause reports NN() or when its lower-cased name is not
                // a key in tableDefs.
                if (fieldDef == null) {
                    return sqM.i(qualifier);
                }

                if (!fieldDef.d(fieldName)) {
                    return sqM.i(qualifier);
                }

                // The limit comes from the query for the resolved table's name, not from the
                // comparison itself.
                int limit = query.Xk(fieldRef.V());
                hXa theField = fieldDef.P(fieldName);

                bool lhsCanBeIncluded = false;

                // The field kind decides the stored limit. sGF.q leads to sqM.f, which stores
                // limit - 1, while sGF.K leads to sqM.J, which stores the limit unchanged. For
                // example, a limit of 10 becomes 9 or 10. A field matching neither check is left
                // unlimited.
                if (sGF.q(theField)) {
                  lhsCanBeIncluded = true;
                } else if (sGF.K(theField)) {
                  lhsCanBeIncluded = false;
                } else {
                  return sqM.i(qualifier);
                }

                sqM slice;

                if (lhsCanBeIncluded) {
                  slice = sqM.f(limit);
                } else {
                  slice = sqM.J(limit);
                }

                // For a list value, every element must give a non-null hCU whose kind is not
                // hCM.Q. A single failing element throws away the literals already added and
                // returns an unlimited result for the whole comparison.
                if (val is hKq) {
                    hKq vals = (hKq) val;
                    foreach (haU tmp in vals.N()) {
                        hCU valArg = tmp.Rb();

                        if (valArg == null || valArg.K() == hCM.Q) {
                            return sqM.i(qualifier);
                        }

                        // The literal text is added to a set keyed by itself, so the same literal
                        // repeated in the list is kept once.
                        string literal = valArg.h("");
                        slice.q(literal);
                    }
                } else {
                    hCU valArg = val.Rb();

                    if (valArg == null || valArg.K() == hCM.Q) {
                        return sqM.i(qualifier);
                    }
                    
                    string literal = valArg.h("");
                    slice.q(literal);
                }

                return slice;

            } else if (qualifier is haP) {

                haP op = (haP) qualifier;

                // Both children are evaluated recursively before merging. The left child's sqM is
                // changed in place and returned as the result for this node.
                sqM lhs = this.ComputeBounds(op.d());
                sqM rhs = this.ComputeBounds(op.G());

                if (op.i() == hKI.h) {
                  lhs.K(rhs, op);
                } else {
                  lhs.J(rhs, op);
                }

                return lhs;
            }

            return sqM.i(qualifier);
        }

        private hCl ResolveTable(hCl clause) {
            hCl tableRef = sGF.d(this.clientProps, clause);
            return tableRef;
        }

        /// <summary>
        /// The name is lower-cased before lookup, so tableDefs must be keyed by lower-case names. A
        /// mixed-case key would never match.
        /// </summary>
        protected internal Xs a(hCl clause) {
          
            if (clause.NN()) {
              return null;
            }

            Xs tableDef = this.tableDefs.t(clause.V().ToLower());
            return tableDef;
        }     
    }

    /// <summary>
    /// Holds one merge result. H is the limit, cvi tells whether that limit applies, B is the
    /// expression left over, and outputColumns is a set of literals keyed by themselves.
    /// </summary>
    internal class sqM {
        
        public int H;
        public bool cvi;
        public haU B;
        private lqD<string, string> outputColumns;

        /// <summary>
        /// The unlimited form uses int.MaxValue as H. In K this means any limited side compares as
        /// smaller and is the one adopted.
        /// </summary>
        public static sqM i(haU qualifier) {
            sqM rb = new sqM();
            rb.cvi = false;
            rb.H = int.MaxValue;
            rb.B = qualifier;
            return rb;
        }

        /// <summary>
        /// Limited form whose stored limit equals the given value. B stays null until Combine
        /// assigns one.
        /// </summary>
        public static sqM J(int limit) {
            sqM rb = new sqM();
            rb.cvi = true;
            rb.H = limit;
            return rb;
        }

        /// <summary>
        /// Limited form that stores one less than the given value. For example, f(5) gives H = 4.
        /// </summary>
        public static sqM f(int limit) {
            sqM rb = new sqM();
            rb.cvi = true;
            rb.H = limit - 1;
            return rb;
        }

        private static string[] EmptyColumns = new string[]{};

        /// <summary>
        /// The set is created on first use. Adding a literal that is already present keeps a single
        /// entry, because the key and the value are the same string.
        /// </summary>
        public void q(string outputCol) {

            if (this.outputColumns == null) {
                this.outputColumns = new lqD<string, string>();
            }

            this.outputColumns.i(outputCol, outputCol);
        }

        /// <summary>
        /// Returns the shared EmptyColumns array when nothing was ever added. Otherwise the array
        /// comes from YK.PW over the set.
        /// </summary>
        public string[] N() {

            if (this.outputColumns == null) {
              return EmptyColumns;
            }
                    
            string[] outputCols = YK.PW<string, string>(this.outputColumns, true);
            return outputCols;
        }

        /// <summary>
        /// Drops the limit flag and all literals and keeps expr as the whole remaining expression.
        /// H is left unchanged.
        /// </summary>
        private void Reset(haX expr) {
            this.cvi = false;
            this.B = expr;
            this.outputColumns = null;
        }

        /// <summary>
        /// Merges the leftover expressions. When this side has none, it takes the other side's.
        /// When both have one, they are joined into a new haP with operator aop. When only this
        /// side has one, it is kept as is.
        /// </summary>
        private void Combine(sqM other, hKI aop) {

            if (this.B == null) {
                this.B = other.B;
            } else if (other.B != null) {
              this.B = new haP(this.B, aop, other.B);
            }
        }

        /// <summary>
        /// Used for operators other than hKI.h. The result stays limited only when both sides are
        /// limited with the same H. In that case the literal sets are united and the expressions
        /// joined with hKI.m. For example, limits 10 and 10 stay limited, but 10 and 9 reset to the
        /// unlimited operator node.
        /// </summary>
        public void J(sqM other, haP op) {

            if (!(this.cvi && other.cvi && this.H == other.H)) {
                this.Reset(op);
            } else {
                lOU cols = YK.vg<string, string>(other.outputColumns);

                while(cols.gF()) {
                    this.q((string)cols.gu());
                }

                this.Combine(other, hKI.m);
            }
        }    

        /// <summary>
        /// Used for hKI.h. When neither side is limited, the result resets to the operator node.
        /// When both are limited with equal H, only the literals that also appear in the other set
        /// survive. Otherwise, if the other side's H is smaller, its limit, flag and literal set
        /// are adopted. For example, an unlimited side (H = int.MaxValue) merged with H = 5 becomes
        /// 5.
        /// </summary>
        public void K(sqM other, haP op) {

            if (!this.cvi && !other.cvi) {
                this.Reset(op);
            } else {
                if (this.cvi && other.cvi && this.H == other.H) {
                    string[] cols = this.N();

                    foreach (string col in cols) {
                        if (other.outputColumns == null || !other.outputColumns.ContainsKey(col)) {
                            this.outputColumns.C(col);
                        }
                    }

                    this.Combine(other, hKI.h);
                } else if (other.H < this.H) {
                    this.cvi = other.cvi;
                    this.H = other.H;
                    this.outputColumns = other.outputColumns;
                }

                this.Combine(other, hKI.h);
            }
        }
    }
}
