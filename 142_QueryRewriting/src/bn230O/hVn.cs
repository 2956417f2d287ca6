namespace bn230O {
    internal partial class hVn {
        /// <summary>
        /// Initializes the common objects.
        /// </summary>
        /// <param name="ro">The request object.</param>
        protected internal void s(CtZ ro) {
            a = ro;
            ehd = (cw)ro.SW("connection");
            K = (SVQ)a.SW("query");

            u = ro.no(); // get args as hashtable
            lk.nk(ro.nM(), u, false); // populates the args hashtable from the request body
            lk.kG(u, new string[] { "/json/error/message", "/json/error/detail" }, new string[] { "" });

            hVB.A(ro, u);   // parse connection string

            ehe = p(lk.NR(u.KB("DisplayValue"), "false"));
            e = lk.NR(ehd.gd("DisplayValueColumnName"), "{0}_display_value");
            A = lk.NP(ehd.gd("ExcludeReferenceLink"), false);
            g = lk.NP(ehd.gd("ValidateUpdates"), true);
            I = lk.NP(ehd.gd("UseDisplayTableNames"), false);
            enforceColumnValues = lk.NP(ehd.gd("EnforceColumnValues"), false);
            pageSize = lk.Nb(u.KB("PageSize"), 10000);

        }

        /// <summary>
        /// Initializes the common objects and validate them.
        /// </summary>
        protected internal void O (CtZ ro, Soh operationType) {
            s(ro);
            if (K == null) {
                throw haY.E("500", "The SQL statement must not be empty.");
            } else if (K.O() != operationType) {
                throw haY.E("500", "The SQL statement '{0}' is not supported.", K.R());
            }
            this.X = K.J();
            U = oj.O(ehd, this.X.E());

            c = new hVa(this.X);
            c.O(this.X.E().ToLower(), U);
            c.R(pageSize);
            c.y(b(this.X));
            c.O(lk.Nb(ro.Sn("rows@next"), 0));
        }


        /// <summary>
        /// Sets the found continuation tokens in the SBG Data object.
        /// </summary>
        protected internal void y (SiP ss, int maxRows) {
            SBG ah = oj.Ro(a);
            SlC qac = (SlC)ah.MV("tokenlist");

            if (qac != null) {
                return;
            }
            int count = b(ss);
            if (count > 0) {
                maxRows = System.Math.Min(count, maxRows);
            }

            // Pregenerate continuation tokens
            qac = new SlC();
            for (int i = pageSize; i < maxRows; i += pageSize) {
                qac.F(lk.fR(i));
            }
            ah.gj("tokenlist", qac);
        }

        private static int b (SiP ss) {
            int num = 0;

            SiU ss2 = null;
            if (ss is Sah) {
                ss2 = ((Sah)ss).Q();
            } else if (ss is Srw) {
                ss2 = ((Srw)ss).G();
            }
            if (ss2 != null) {
                try {
                    num = ss2.lc().Q(0);
                } catch (System.Exception) {
                }
            }

            return num;
        }

        /// <summary>
        /// Gets the display value mode based on the string provided.
        /// </summary>
        /// <param name="s">The display value string.</param>
        /// <returns>The DisplayValue enum.</returns>
        protected internal static Bh p (string s) {
            string tmp = s.ToLower();
            Bh bh;
            if (lk.Ns(tmp, "true")) {
                bh = Bh.True;
            } else if (lk.Ns(tmp, "false")) {
                bh = Bh.False;
            } else if (lk.Ns(tmp, "all")) {
                bh = Bh.Both;
            } else {
                bh = default(Bh);
            }
            return bh;
        }

        protected internal string R(string value, SZB column) {
            string s = value;
            if (column.i() == 3) {
                s = lk.NP(s, false) ? "true" : "false";
            } else if (lk.Ns(column.hx("other:internaldatatype"), "glide_time")) {
                s = Yk.L(s, true, false).rq().cl("");
            } else if (lk.Ns(column.hx("other:internaldatatype"), "glide_duration")) {
                Yk da = Yk.R("1970-01-01 00:00:00", true);
                da.J(lk.fq(s));
                s = da.rq().cl("yyyy-MM-dd HH:mm:ss");
            } else if (column.i() == 6) {
                s = Yk.L(s, true, false).rq().cl("yyyy-MM-dd HH:mm:ss");
            } else if (column.i() == 5) {
                s = Yk.L(s, true, false).cl("yyyy-MM-dd");
            }
            return s;
        }

        public static string T (string literal, bool F) {
            if (literal == null) { return null; }
            if (F && literal.StartsWith("sys_")) {
                return "system_" + literal.Substring(4);
            }
            if (!F && literal.StartsWith("system_")) {
                return "sys_" + literal.Substring(7);
            }
            return literal;
        }

        /// <summary>
        /// Returns whether the provided table name is a valid view.
        /// </summary>
        /// <param name="table">The name of the table.</param>
        public bool G (string table) {
            string[] dbViews = new string[] { "v_cluster_nodes", "v_expression_cache", "v_file_load_order", "v_iostats", "v_metadata_delete_order", "v_metadata_descendant", "v_metadata_parent", "v_mysql_proclist", "v_mysql_status", "v_mysql_variables", "v_private_cache", "v_shared_cache", "v_sql_debug" };
            return (lk.kn(dbViews, table, true) || table.IndexOf('$') > 1);
        }

        /// <summary>
        /// Converts the select into the ServiceNow fields param.
        /// </summary>
        protected internal string H (string ss) {
            Ba h = new Ba();
            updateColumns = new SEr<BG>();

            Sir<Siw> ck = K.J().oI();
            Qh cols = oj.v(a, ss);
            hVi hvi = null;

            // Mirror display value columns if needed
            if (enforceColumnValues) {
                hvi = new hVi(a, p(ss, false));
                hvi.E();
            }
            foreach (Siw siw in ck) {
                SZB dbColumn = cols.F(siw.X());
                SaQ lg = siw.lg().lc();
                string text = lk.fC(dbColumn.hx("other:internalname")) ? dbColumn.U() : dbColumn.hx("other:internalname");
                SoG w = lg.w();
                if (dbColumn.fE() || w == SoG.STAR || lk.Ns(text, "sys_id")) {
                    continue;
                }
                string text2 = lk.fC(dbColumn.hx("other:aggregate")) ? SYQ.C(dbColumn.i()) : "aggregate";
                int num = oj.Sp(text2, Bn<BP>.p);

                string dataType = dbColumn.hx("other:internaldatatype");
                if (lk.Ns(dataType, "glide_time") || lk.Ns(dataType, "glide_duration")) {
                    num = Bn<BP>.p;
                }

                if (!lk.fC(dbColumn.hx("other:xpath"))) {
                    text = dbColumn.hx("other:xpath");
                }
                text = text.ToLower();
                string text3 = R(lg.p(""), dbColumn);

                if (hvi != null) {
                    hvi.O(dbColumn.U(), text, text3);
                }
                updateColumns.Add(new BG(text3, dbColumn));
                h.w("/json/" + text, text3, num);
            }

            return h.ToString();
        }

        /// <summary>
        /// Handles checking the output of an update or delete request and updates the return parameters.
        /// </summary>
        public void R () {
            // ignore the results returned in params, just get the reported size of the result
            a.nf().Kh(true);
            int num = K.O() == Soh.DELETE ? 1 : ehg.ot();
            a.Mq("@affectedrows", "" + num);
            a.nl();

            foreach (hGk hgk in ehg) {
                if (K.O() == Soh.UPDATE && g) {
                    foreach (BG bg in updateColumns) {
                        SZB dbColumn = bg.y();
                        string text = bg.O();

                        string internalName = dbColumn.U();

                        string actualResult = null;
                        if (hgk.Ka(internalName) == 1) {
                            actualResult = hgk.KB(internalName);
                        } else if (hgk.Ka(internalName + "_value") == 1) {
                            actualResult = hgk.KB(internalName + "_value");
                        }

                        // check timestamps
                        if (dbColumn.i() == 17) {
                            actualResult = Yk.O(text).cl("");
                        }

                        if (!lk.Ns(actualResult, text)) {
                            throw haY.E("500", "Some of your columns were not updated! The specified columns may be read-only or restricted due to access policies!");
                        }
                    }
                }
                a.nf().Ko(hgk.nj());
                a.nf().Kl(hgk.nV());
                a.nl();
            }
        }

        /// <summary>
        /// Maps a table name between its internal name and its display name.
        /// </summary>
        /// <param name="table">The table that needs processing.</param>
        /// <param name="convert">True to get the display name of an internal table name, false to get the internal name.</param>
        public string p (string table, bool convert) {
            if (table == null) { return null; }

            if (convert && I) {
                try {
                    CGj[] metadata = ehd.cf(null, null, null);
                    foreach (CGj bVar in metadata) {
                        string text = bVar.hx("other:internalname");
                        if (!lk.Ns(table, text)) {
                            continue;
                        }
                        return bVar.b();
                    }
                } catch (System.Exception) {
                }
            } else if (!convert) {
                string internalName = oj.C(ehd, table, true).hx("other:internalname");
                if (!lk.fC(internalName)) {
                    table = internalName;
                }
                return T(table, false);
            }
            return table;
        }

        /// <summary>
        /// Converts the provided DisplayValue object to its string equivalent.
        /// </summary>
        /// <param name="dmode">The DisplayValue object.</param>
        /// <returns>A string representation of the DisplayValue's boolean value.</returns>
        protected internal static string E (Bh dmode) {
            if (dmode == Bh.True) {
                return "true";
            } else if (dmode == Bh.Both) {
                return "all";
            }
            return "false";
        }
        internal sealed class BG {
            /// <summary>
            /// Internal class matching a column with the value written to it.
            /// </summary>
            public BG (string value, SZB column) {
                this.value = value;
                this.column = column;
            }
            private string value;
            /// <summary>
            /// Gets the value written to the column.
            /// </summary>
            public string O () {
                return this.value;
            }
            public SZB y () {
                return this.column;
            }
            private SZB column;
        }

        protected internal hGk u = null;

        protected internal cw ehd = null;
        protected internal CtZ a = null;

        protected internal SiP X;
        protected internal SVQ K;

        protected internal Qh U;

        protected internal hVa c = null;

        protected internal SEr<hGk> ehg = new SEr<hGk>();

        protected internal string e;

        protected internal bool I;

        protected internal bool A;

        protected internal Bh ehe;

        protected internal bool g;

        private bool enforceColumnValues;

        private int pageSize;

        private SEr<BG> updateColumns;


    }
}
