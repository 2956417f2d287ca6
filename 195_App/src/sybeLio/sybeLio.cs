/*
 * Turns a parsed query into query text that uses USE KEYS, ON KEYS, UNNEST and META(...).id
 * clauses. sqY is the statement writer. When the source is a single qualifying hUO, gz or AD emits
 * a USE KEYS list, and W records that gz already did so. Columns collected in r by AA and pu are
 * later folded by w into the btw condition, and nx rewrites equality joins on a key property into
 * ON KEYS. sqV is the writer object that sqY.Ab returns, sqN orders lXq items by one text value,
 * and sqF holds two strings with an initially empty list.
 */
namespace sybeLio {
    using System;
    using System.Collections;

    /// <summary>
    /// The constructor stores p and d unchanged and always starts J as a new empty list.
    /// </summary>
    internal sealed class sqF {
        public readonly hWa<lXq> J;
        public readonly string P;
        public readonly string D;

        public sqF(string p, string d) {
            this.P = p;
            this.D = d;
            this.J = new hWa<lXq>();
        }
    }

    /// <summary>
    /// Both arguments are cast to lXq before the try block, so a non-lXq argument throws
    /// InvalidCastException instead of being caught.
    /// </summary>
    internal sealed class sqN : IComparer {
        public int Compare(object x, object y) {
            lXq first = (lXq) x;
            lXq second = (lXq) y;
            try {
                string h = first.cs(sGF.H);
                string d = second.cs(sGF.H);
                return YK.Ik(h, d);
            }
            catch (Na) {
                return 0;
            }
        }
    }

    internal class sqV : haN {
        private hMG generator;

        /// <summary>
        /// The base is built with a new sGN, and then tA receives the value of L().Ex().
        /// </summary>
        public sqV() : base(new sGN()) => this.tA(this.L().Ex());

        /// <summary>
        /// RH returns a fresh sqV and passes generator to it only when generator is non-null.
        /// </summary>
        public override haN RH() {
            haN J = new sqV();
            if (this.generator != null) {
                J.i(this.generator);
            }
            return J;
        }

        public override string Rl() => 
            "N1QL";
    }

    /// <summary>
    /// r collects columns that w turns into extra AND terms, W marks that gz emitted USE KEYS so AD
    /// skips it, and P is set by K(bool) and carried over by q.
    /// </summary>
    internal class sqY : sGh {
        protected internal hWa<hCl> r;
        protected internal bool W;
        protected internal bool P;

        public sqY(haN writer, lqD<string, Xs> metadata, sGq aliases) : base(writer, metadata, aliases) {
            this.r = new hWa<hCl>();
            this.P = false;
        }

        protected internal override bool gk() => 
            false;

        public void K(bool b) {
            this.P = b;
        }

        /// <summary>
        /// w does nothing while r is empty. With btw "a = 1" and two columns it produces "(a = 1)
        /// AND (X.p AND Y.q)", where each term is sGF.B(column.Y()) + "." + tE(column). A null or
        /// empty btw gives the terms without the outer parentheses.
        /// </summary>
        protected internal void w() {
            if (this.r.xs() > 0) {
                bool hasFilter = this.btw != null && (this.btw.i() > 0);
                lIV builder = new lIV();
                if (hasFilter) {
                    builder.Ty("(");
                    builder.Ty(this.btw.ToString());
                    builder.Ty(") AND (");
                }
                bool first = true;
                lOX<hCl> columns = this.r.K();
                try {
                    while (columns.MoveNext()) {
                        hCl column = columns.Current;
                        if (!first) {
                            builder.Ty(" AND ");
                        }
                        first = false;
                        builder.Ty(sGF.B(column.Y()));
                        builder.Ty(".");
                        builder.Ty(this.tE(column));
                    }
                }
                finally {
                    // The enumerator is disposed in finally, as foreach would do, even if a term
                    // throws.
                    IDisposable disposable = columns as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
                if (hasFilter) {
                    builder.Ty(")");
                }
                // btw is replaced by the new builder, so the old condition survives only as its
                // wrapped text.
                this.btw = builder;
            }
        }

        /// <summary>
        /// Returns true only when RF is non-null, RQ is false, N().w() is at most 1, xz gives a
        /// column, and that column's S, e, r and a are all null.
        /// </summary>
        protected internal bool N(hUO join) {
            if (join.RF() == null) {
                return false;
            }
            if (join.RQ()) {
                return false;
            }
            if (join.N().w() > 1) {
                return false;
            }
            hCl column = join.xz();
            if (column == null) {
                return false;
            }
            if (column.S() != null) {
                return false;
            }
            if (column.e() != null) {
                return false;
            }
            if (column.r() != null) {
                return false;
            }
            if (column.a() != null) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A key match means U() holds and O() is null or a haX. When it is a key match and k is
        /// set, each value is replaced in the array from d() by the first element of sGF.a(value,
        /// P()). A single null result makes the method return null.
        /// </summary>
        protected internal string[] V(sqC key) {
            haU bindables = key.O();
            bool isKey = key.U() && ((bindables == null) || (bindables is haX));
            string[] values = key.d();
            if (isKey && this.k) {
                int count = key.P();
                for (int i = 0; i < values.Length; i++) {
                    string[] strArray = sGF.a(values[i], count);
                    if (strArray == null) {
                        return null;
                    }
                    values[i] = strArray[0];
                }
            }
            return values;
        }

        /// <summary>
        /// A null u does nothing. For a key match with values, y first passes the key's haX to nt,
        /// then btv gets " USE KEYS [v1,v2]", with each value written by YK.FV. Otherwise u goes to
        /// nt only when w is set and u is a haX.
        /// </summary>
        protected internal void K(haU u, bool w, bool y) {
            if (u != null) {
                sqC key = new sqC(this.m, this.ctc);
                key.e(((hMG) this).R, u);
                haU keyValue = key.O();
                bool isKey = key.U() && ((keyValue == null) || (keyValue is haX));
                string[] strArray = this.V(key);
                if (isKey && (strArray != null)) {
                    if (y) {
                        this.nt((haX) keyValue);
                    }
                    this.btv.Ty(" USE KEYS [");
                    int num = 0;
                    foreach (string str in strArray) {
                        if (num > 0) {
                            this.btv.Ty(",");
                        }
                        YK.FV(str, true, this.btv);
                        num++;
                    }
                    this.btv.Ty("]");
                }
                else if (w && (u is haX)) {
                    this.nt((haX) u);
                }
            }
        }

        /// <summary>
        /// y is passed as !k. An Na propagates unchanged, and any other exception is wrapped in an
        /// Na carrying its YK.vB text. W is set only after K returns normally.
        /// </summary>
        protected internal override void gz() {
            if ((((hMG) this).R is hUO) && this.N((hUO) ((hMG) this).R)) {
                try {
                    this.K((haU) ((hMG) this).R.RF(), false, !this.k);
                }
                catch (Na) {
                    throw;
                }
                catch (Exception exception) {
                    throw new Na("Couchbase", "Error during USE KEYS processing: " + YK.vB(exception));
                }
                this.W = true;
            }
        }

        /// <summary>
        /// Reports through r when N().w() exceeds 1, and still continues with base.AD. USE KEYS is
        /// added here only if gz did not add it. w runs last so that columns recorded during
        /// base.AD reach the condition.
        /// </summary>
        public override void AD(hUJ source) {
            if (source is hUO) {
                hUO join = (hUO) source;
                if (join.N().w() > 1) {
                    r("Implicit joins are not supported when querying without Support Enhanced SQL", join);
                }
            }
            base.AD(source);
            if (!this.W && (source is hUO) && this.N((hUO) source)) {
                this.K((haU) source.RF(), false, true);
            }
            this.w();
        }

        /// <summary>
        /// For parent "arr", field "items" and alias "x" this gives " UNNEST " + B("arr") + ".items
        /// AS " + B("x"); both bool options are ignored.
        /// </summary>
        protected internal override string p(string alias, string field, string parent, bool firstOption, bool secondOption) => 
            (" UNNEST "
                + sGF.B(parent) + "." + field + " AS " + sGF.B(alias));

        /// <summary>
        /// When the mapped alias satisfies YK.ng, the result is META(root).id, where root is
        /// I.h("").U. Otherwise the walk follows .i parents, collecting each U. For chain c→b the
        /// result is CONCAT(META(root).id, '$', TOSTRING(UNNEST_POSITION(Ub)), '$',
        /// TOSTRING(UNNEST_POSITION(Uc))), because the list is read in reverse so the outermost
        /// alias comes first.
        /// </summary>
        protected internal override string nD(string alias) {
            string aliasName = this.m.Xg(alias);
            if (YK.ng(aliasName)) {
                return ("META(" + sGF.B(this.I.h("").U) + ").id");
            }
            hWa<string> list = new hWa<string>();
            while (!YK.ng(aliasName)) {
                list.Add(this.I.h(aliasName).U);
                aliasName = this.I.h(aliasName).i;
            }
            lIV builder = new lIV();
            builder.Ty("CONCAT(META(").Ty(sGF.B(this.I.h("").U)).Ty(").id");
            for (int i = list.xs() - 1; i >= 0; i--) {
                builder.Ty(", '").Ty('$').Ty("', TOSTRING(UNNEST_POSITION(").Ty(sGF.B(list.DR(i))).Ty("))");
            }
            builder.Ty(")");
            return builder.ToString();
        }

        protected internal override string nA(string e) {
            if (this.I == null) {
                return "";
            }
            string aliasName = this.m.Xg(e);
            return sGF.B(this.I.h(aliasName).U);
        }

        /// <summary>
        /// Picks the first column of cta.q() for which cta.t holds. When none does, it falls back
        /// to a new hCl built from cta.J() and cta.Y(). The column is kept in r only when tE gives
        /// a non-empty qualifier.
        /// </summary>
        protected internal override void pu() {
            base.pu();
            hCl memberInfo = null;
            lOX<hCl> columns = this.cta.q().K();
            try {
                while (columns.MoveNext()) {
                    hCl column = columns.Current;
                    if (this.cta.t(column)) {
                        memberInfo = column;
                        break;
                    }
                }
            }
            finally {
                IDisposable disposable = columns as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            if (memberInfo == null) {
                memberInfo = new hCl(this.cta.J(), this.cta.Y());
            }
            string qualifier = this.tE(memberInfo);
            if (!qualifier.Equals("")) {
                this.r.Add(memberInfo);
            }
        }

        /// <summary>
        /// Accepts one, two or three name parts. Two parts must start with default, giving
        /// default:f; one part f also gives default:f, and three parts give default:b.s.f.
        /// </summary>
        protected internal override string nI(string[] h) {
            // The check on h[0] uses YK.PY, and both error messages join the name parts with the
            // separator R.
            if ((h.Length == 2) && !YK.PY(h[0], "default")) {
                throw new Na("Couchbase", "Global user-defined function names must be of the form `function` or `default" + this.R + "function`");
            }
            if (h.Length > 3) {
                throw new Na("Couchbase", "Scoped user-defined function names must be of the form `bucket" + this.R + "scope" + this.R + "function`");
            }
            if (h.Length == 1) {
                return ("default:" + sGF.B(h[0]));
            }
            if (h.Length == 2) {
                return ("default:" + sGF.B(h[1]));
            }
            return ("default:" + sGF.B(h[0]) + "." + sGF.B(h[1]) + "." + sGF.B(h[2]));
        }

        /// <summary>
        /// Requires an hKE operand whose tJ(RD()) column has the same V as table. It also requires
        /// metadata from ts for that table, and sGF.K must accept the property that the metadata
        /// gives for value.Y(). Missing metadata yields false.
        /// </summary>
        private bool M(hCl table, haU operand) {
            if (!(operand is hKE)) {
                return false;
            }
            hKE value = (hKE) operand;
            hCl column = this.tJ(value.RD());
            if (!column.V().Equals(table.V())) {
                return false;
            }
            Xs typeMetadata = this.ts(table);
            if (typeMetadata == null) {
                return false;
            }
            hXa propertyMetadata = typeMetadata.P(value.Y());
            return sGF.K(propertyMetadata);
        }

        protected internal override string AA(hCl l) {
            // Only columns with e, r and S all null and a non-empty tE qualifier are recorded
            // before base.AA formats the column.
            if (l.e() == null && l.r() == null && l.S() == null) {
                string qualifier = this.tE(l);
                if (!qualifier.Equals("")) {
                    this.r.Add(l);
                }
            }
            return base.AA(l);
        }

        /// <summary>
        /// Each unsupported case reports through r and returns an empty string. For a condition
        /// t.id = o.ref where M matches the left side, the output is " &lt;V&gt; &lt;table&gt; ON
        /// KEYS " + KA(o.ref). Because the left side is tried first, when both sides match, the
        /// right side becomes the key.
        /// </summary>
        public override string nx(hKr join) {
            haX condition = join.J();
            if (!(condition is haI)) {
                r("Non-trivial join conditions are not supported when querying without Support Enhanced SQL", join);
                return "";
            }
            haI comparison = (haI) condition;
            hCl other = join.a();
            if (other.NI() || other.Ng() || other.NN()) {
                r("Joins on complex tables are not supported when querying without Support Enhanced SQL", join);
                return "";
            }
            if (comparison.h() != hEF.Equal) {
                r("Joins can only have equality conditions when querying without Support Enhanced SQL", join);
                return "";
            }
            haU left = comparison.J();
            haU right = comparison.r();
            haU keyOperand;
            if (this.M(other, left)) {
                keyOperand = right;
            }
            else if (this.M(other, right)) {
                keyOperand = left;
            }
            else {
                r("Joins not involving a primary key are not supported when querying without Support Enhanced SQL", join);
                return "";
            }
            lIV builder = new lIV();
            builder.Ty(" ").Ty(join.V());
            builder.Ty(" ").Ty(this.AA(other));
            builder.Ty(" ON KEYS ").Ty(this.KA(keyOperand));
            return builder.ToString();
        }

        /// <summary>
        /// The select argument is ignored, and the call delegates to Ab("").
        /// </summary>
        public override haN Ab(@as select) {
            haN j = this.Ab("");
            return j;
        }

        /// <summary>
        /// The text is ignored; the returned sqV receives a fresh copy of this writer from M().
        /// </summary>
        public override haN Ab(string text) {
            haN i = new sqV();
            i.i(this.M());
            return i;
        }

        /// <summary>
        /// After tm copies the base state, P is copied separately because it is declared in this
        /// class.
        /// </summary>
        protected internal void q(sqY target) {
            this.tm(target);
            target.P = this.P;
        }

        protected internal sqY M() {
            // The copy shares n, ctc and m but starts with a new empty r and with W false.
            sqY copy = new sqY(this.n, this.ctc, this.m);
            this.q(copy);
            return copy;
        }
    }
}
