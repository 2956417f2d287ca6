/*
 * Serializes query results as OData JSON in one of three layouts, chosen by comparing fng with
 * Col.fmz, Col.j, Col.fmy and Col.X: an '@odata.context' envelope, an 'odata.metadata' envelope,
 * or the older layout with per-entity '__metadata' blocks. Nh writes the opening envelope and an
 * optional JSONP callback. Nw runs once per row and appends one entity object with its expanded
 * relationships and then its columns. RQ closes the array, adds next-link and count members, and
 * flushes. RB must run first because it builds the type name E and the URI prefix m that the
 * '__metadata' blocks use.
 */
namespace rvp220H {
    using System;

    internal class CoC : Coe {
        public static String Q = "__metadata";
        public static String v = "uri";
        public static String d = "type";

        public override void RB(IlQ f) {
            base.RB(f);
            // E becomes the '__metadata' type, written as namespace-qualified name l.c. m is the
            // URI prefix: base L plus set name fnn.
            this.E = ((Col)this).l + "." + ((Col)this).c;
            this.m = this.L + this.fnn;
        }

        protected internal override bool jj() {
            bool f = true;

            return f;
        }

        protected internal override void NN(IlQ f, SFC g) {
            base.NN(f, g);
            // Once this flag is set, RQ returns at once, writing no closing text and not flushing.
            this.i = true;
        }

        protected internal override void Nh(IlQ f, CZM g) {
            // A callback name that passes CallbackName wraps the whole payload as JSONP, and RQ
            // writes the matching ');'.
            String p = this.CallbackName();

            if (!Ctt.D(p)) {
                this.fni.sw(p).sw("(");
            }

            // From Col.j up, the envelope is an object with a context annotation, an optional
            // count and a 'value' array. Below Col.j it opens the older object form.
            if (this.fng >= Col.j) {
                if (this.fng >= Col.fmz) {
                    this.fni.sw("{\"@odata.context\":\"");
                } else {
                    this.fni.sw("{\"odata.metadata\":\"");
                }

                this.fni.sw(this.L).sw("$metadata#").sw(ShP.wf(this.fnn)).sw("\",");

                // w holds the optional count member. z is the count value, and a null z is written
                // as 0.
                string w = "";
                string z = this.l.cL("odata:return_count", true);

                // Below Col.fmz, the count appears only when odata:inlinecount matches 'allpages'.
                // From Col.fmz on, it appears when ShP.yO reads odata:count as true or a raw
                // odata:return_count is present.
                if (this.fng < Col.fmz) {
                    string ac = this.l.cL("odata:inlinecount", true);

                    if (ShP.yK(ac, "allpages")) {
                        w = "\"odata.count\":" + (z == null ? "0": z) + ",";
                    }
                } else if (ShP.yO(this.l.cL("odata:count", true), false) || !ShP.wL(this.l.cL("odata:return_count", false))) {
                    w = "\"@odata.count\":" + (z == null ? "0" : z) + ",";
                }

                if (!ShP.wL(w)) {
                    this.fni.sw(w);
                }

                this.fni.sw("\"value\":[");
            } else {
                // When fng equals Col.X, the array follows the brace without the 'results' key.
                if (this.fng == Col.X) {
                    this.fni.sw("{\r\n");
                    this.fni.sw("");
                } else {
                    this.fni.sw("{\r\n");
                    this.fni.sw("");
                    this.fni.sw("\"results\": ");
                }

                this.fni.sw("[");
            }
        }

        protected internal override void Nw(IlQ f, CZM g) {
            // fnr counts rows ever passed to Nw, and CoI.RG reads it to decide whether a body
            // exists.
            this.fnr++;
            this.RR(g);

            // With fno set (single-entity output), each entity opens its own callback wrapper
            // here.
            if (this.fno) {
                String p = this.CallbackName();

                if (!Ctt.D(p)) {
                    this.fni.sw(p).sw("(");
                }
            }

            // t counts entities already written, so a separator goes before every entity except
            // the first.
            if (this.t > 0) {
                this.fni.sw(", ");
            }

            this.fni.sw("{");

            if (this.fno) {
                if (this.fng >= Col.j) {
                    if (this.fng >= Col.fmz) {
                        this.fni.sw("\"@odata.context\":\"").sw(this.L).sw("$metadata#").sw(ShP.wf(
                            this.fnn)).sw("/$entity\"");
                    } else {
                        this.fni.sw("\"odata.metadata\":\"").sw(this.L).sw("$metadata#").sw(ShP.wf(
                            this.fnn)).sw("/@Element\"");
                    }

                    this.I();
                } else {
                    this.fni.sw("");
                }
            }

            // Layouts below Col.j start each entity with a '__metadata' block holding uri m and
            // type E.
            if (this.fng < Col.j) {
                this.S(this.m, this.E, "");
            }

            // Relationship field names are looked up request-wide in w as '<name>:*', while the
            // item values come from the row g.
            CZM w = f.b();

            for (int z = 1; z <= g.H("relationship:name"); z++) {
                string ac = g.F("relationship:name", z);
                string af = ShP.hQ(ac);
                string ai = g.F("relationship:table", z);
                string ak = g.F("relationship:type", z);
                ICl am = w.K(af + ":*");

                // A relationship with no matching fields writes nothing at all.
                if (am.l() <= 0) {
                    continue;
                }

                // When r has a list for this relationship, only the fields in that list are
                // written.
                ICS<string> ap = (ICS<string>)this.r.A(af);
                // aq is the item count from '<name>_count' and defaults to 0. A relationship whose
                // type ShP.hO maps to 1 always writes exactly one item.
                int aq = ShP.yR(g.I(af + "_count"), 0);

                if (ShP.hO(ak) == 1) {
                    aq = 1;
                }

                if (this.fng < Col.j) {
                    this.I();
                }

                this.fni.sw("\"").sw(ac).sw("\": ");

                // @as stays true while every item value seen is empty. In that case the built
                // objects are discarded for '[]' or 'null'.
                bool @as = true;

                // ax, ay and az run parallel to am and hold the field key, its output name and its
                // type. Slots for filtered-out fields stay null, and the item loop skips them.
                ICu aw = new ICu();
                string[] ax = new string[am.l()];
                string[] ay = new string[am.l()];
                string[] az = new string[am.l()];

                for (int bc = 0; bc < am.l(); bc++) {
                    String bf = am.I(bc).ToString();

                    if (ap != null && (!ap.Contains(bf))) {
                        continue;
                    }

                    if (!bf.StartsWith(af + ":")) {
                        continue;
                    }

                    ax[bc] = bf;
                    ay[bc] = w.cL(bf, true);
                    az[bc] = w.I(af + "_" + ICY.J(bf, af.Length + 1) + "_type");
                }

                for (int bi = 0; bi < aq; bi++) {
                    aw.sw("{");

                    if (this.fng < Col.j) {
                        // Keys are read 1-based while values are read 0-based. For item bi=1 the
                        // key is the second '<name>_key' entry, and a string-typed key 5 is
                        // appended to the URI as ('5').
                        String bk = g.F(af + "_key", bi + 1);

                        if (!ShP.wL(bk)) {
                            if (ShP.yW(g.F(af + "_key_type", bi + 1), "string")) {
                                bk = "'" + bk + "'";
                            }

                            bk = "(" + bk + ")";
                        }

                        this.S(this.L + ai, ((Col)this).l + "." + ai, bk, aw);
                        this.A(aw);
                    }

                    bool bm = false;

                    for (int bc = 0; bc < am.l(); bc++) {
                        if (null == ax[bc]) {
                            continue;
                        }

                        // Values sit in the row as '<field>_<index>'; for example, 'Orders:Id_1'
                        // holds the second Orders item's Id.
                        String bq = g.I(ax[bc] + "_" + bi);

                        if (@as && (!ShP.wL(bq))) {
                            @as = false;
                        }

                        if (bm) {
                            this.A(aw);
                        }

                        this.A(ay[bc], az[bc], bq, aw);
                        bm = true;
                    }

                    aw.sw("}");

                    if (bi < (aq - 1)) {
                        this.A(aw);
                    }
                }

                // Type 0 is written as an array. Any other type is written as a single object, or
                // as null when all its values are empty.
                if (@as) {
                    if (ShP.hO(ak) == 0) {
                        this.fni.sw("[]");
                    } else {
                        this.fni.sw("null");
                    }
                } else {
                    if (ShP.hO(ak) == 0) {
                        this.fni.sw("[").sw(aw).sw("]");
                    } else {
                        this.fni.sw(aw);
                    }
                }

                if (this.fng > Col.fmy) {
                    this.I();
                }
            }

            bool bs = false;

            ICI bw;

            // fns chooses the column source: every field of the row itself, or the configured
            // column map c.
            if (this.fns) {
                bw = g.cf(null, false).C();
            } else {
                bw = this.c.P();
            }

            while (bw.Zv()) {
                string bx = (string)bw.sZ();
                Coe.rE by = this.jv(bx);
                String bf = ShP.hQ(by.E);

                // When the selection k is non-empty and has neither '*' nor this column's name,
                // the column is skipped.
                if (this.k.e() > 0 && (!this.k.ContainsKey("*")) && (!this.k.ContainsKey(bf))) {
                    continue;
                }

                // A row value is looked up by the raw key first and then by the converted name bf.
                // When neither is found, the column is written with a null value.
                ICl bz = g.cU(bx, true);

                if (null == bz) {
                    bz = g.cU(bf, true);
                }

                if ((this.fng < Col.j) || bs) {
                    this.I();
                }

                string ca = by.n;

                // With the configured map, the mapped name by.E is written instead of the map key.
                if (!this.fns) {
                    bx = by.E;
                }

                this.A(bx, ca, bz == null ? null : (string)bz.q(0));
                bs = true;
            }

            // When no column was written, o drops a trailing ', ' if the buffer ends with one.
            if (!bs) {
                this.o(this.fni);
            }

            if (this.fno && (this.fng <= Col.fmy)) {
                this.fni.sw("}");
            }

            this.fni.sw("}");
            this.fnq++;

            // Every 150 entities the buffer is passed to RE and the counter restarts, so output
            // leaves in chunks rather than all at the end.
            if (this.fnq > 150) {
                this.RE(f);
                this.fnq = 0;
            }

            this.t++;
        }

        protected internal override void RQ(IlQ f) {
            if (this.i) {
                return;
            }

            // With fno set, the entity was already closed in Nw, so only the callback close and
            // the flush remain.
            if (!this.fno) {
                if (this.fng >= Col.j) {
                    // RZ supplies the next-page link. When it is empty, the array and object close
                    // directly.
                    String g = this.RZ(f);

                    if (Ctt.D(g)) {
                        this.fni.sw("]}");
                    } else {
                        this.fni.sw("],\r\n");

                        if (this.fng >= Col.fmz) {
                            this.fni.sw("\"@odata.nextLink\":\"");
                        } else {
                            this.fni.sw("\"odata.nextLink\":\"");
                        }

                        this.fni.sw(g).sw("\"\r\n}");
                    }
                } else {
                    this.fni.sw("\r\n]");

                    if (this.fng == Col.X) {
                        this.fni.sw("}");
                    } else {
                        // The older layout prefers an explicit odata:nexturl and falls back to RZ.
                        // The count prefers odata:count over odata:return_count and is written as
                        // a string.
                        String g = f.b().I("odata:nexturl");

                        if (Ctt.D(g)) {
                            g = this.RZ(f);
                        }

                        if (!Ctt.D(g)) {
                            this.fni.sw(",\r\n\"__next\": \"").sw(g).sw("\"");
                        }

                        String p = this.l.cL("odata:count", true);

                        if (Ctt.D(p)) {
                            p = this.l.cL("odata:return_count", true);
                        }

                        if (!Ctt.D(p)) {
                            this.fni.sw(",\r\n\"__count\": \"").sw(p).sw("\"");
                        }

                        this.fni.sw("\r\n}\r\n");
                        this.fni.sw("}");
                    }
                }
            }

            String w = this.CallbackName();

            if (!Ctt.D(w)) {
                this.fni.sw(");");
            }

            this.RE(f);
        }

        private void S(string f, string g, string p) {
            this.S(f, g, p, this.fni);
        }

        /// <summary>
        /// Returns odata:callback only when every character is a letter, digit, '_', '$' or '.'. So
        /// 'cb.done' passes and 'a(b)' yields null. A value that Ctt.D accepts is returned as is.
        /// </summary>
        private String CallbackName() {
            String p = this.l.cL("odata:callback", true);

            if (Ctt.D(p)) {
                return p;
            }

            foreach (char c in p) {
                if (!(Char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.')) {
                    return null;
                }
            }

            return p;
        }

        /// <summary>
        /// Writes a '__metadata' object into w. 'uri' is f followed by p, and an empty p is
        /// replaced by fnp's text. 'type' is g. A member whose argument is null is left out, and A
        /// separates the two members when both appear.
        /// </summary>
        private void S(string f, string g, string p, ICu w) {
            w.sw("\r\n\"").sw(CoC.Q).sw("\": {\r\n");

            if (f != null) {
                if (ShP.wL(p)) {
                    p = this.fnp.ToString();
                }

                w.sw("\"").sw(CoC.v).sw("\": \"").sw(f).sw(p).sw("\"");
            }

            if (g != null) {
                if (f != null) {
                    this.A(w);
                }

                w.sw("\"").sw(CoC.d).sw("\": \"").sw(g).sw("\"\r\n");
            }

            w.sw("}");
        }

        /// <summary>
        /// Looks at the last two characters of f and removes them when they equal ', '.
        /// </summary>
        private void o(ICu f) {
            if (ShP.yK(", ", ICY.H(f, f.A() - ", ".Length))) {
                f.P(f.A() - ", ".Length, f.A());
            }
        }

        /// <summary>
        /// t holds the number of entities written by Nw, and the comma logic depends on it.
        /// </summary>
        private int t = 0;
        private String E = null;
        private String m = null;
        private bool i = false;
    }
}
