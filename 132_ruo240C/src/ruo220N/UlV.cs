/*
 * Builds the parameter declaration text for a query. For example, parameters a with type code 11
 * and b with code 16 give "@a INT, @b NVARCHAR(4000)". f picks the form from the window's JU
 * setting and writes into one shared builder, and i returns that builder as a string.
 */
using System;

namespace ruo220N {
    internal sealed class UlV {
        private Rbt query;
        private UHn win;
        private RFb conn;

        private FQ context;

        private UOg[] parameterTypes;

        private nDj builder = new nDj();

        public UlV(Rbt q, FQ context, UHn win, RFb conn) {
            this.query = q;
            this.win = win;
            this.conn = conn;
            this.context = context;
        }

        public void f() {
            bool flag = Sc.Cf("EXPLICIT", this.win.JU);
            if (flag) {
                this.C(this.builder);
            } else {
                this.U(this.builder);
            }
        }

        public string i() {
            string result = this.builder.ToString();
            return result;
        }

        /// <summary>
        /// Default form: each type name comes from the fixed Ulz.B table, and the matching
        /// descriptor is kept in parameterTypes by index.
        /// </summary>
        private void U(nDj s) {
            this.parameterTypes = new UOg[this.query.P()];
            int index = 0;
            while (index < this.query.P()) {
                // A separator is written whenever the builder is not empty, so the first parameter
                // gets none.
                bool flag = s.K() > 0;
                if (flag) {
                    s.yl(", ");
                }
                s.yl("@").yl(this.query.h(index).B());
                s.yl(" ").yl(Ulz.B(this.query.h(index).x()));
                this.parameterTypes[index] = Ulz.U(this.query.h(index).x());
                index++;
            }
        }

        /// <summary>
        /// EXPLICIT form: the text is the same as in U, except that parameters with type code 13
        /// take their type from the connection's matching entry. parameterTypes is not filled here.
        /// </summary>
        private void C(nDj s) {
            iD supportedTypes = null;
            int index = 0;
            while (index < this.query.P()) {
                bool flag = s.K() > 0;
                if (flag) {
                    s.yl(", ");
                }
                s.yl("@").yl(this.query.h(index).B());
                RbX rbX = this.query.h(index);
                int num = this.query.h(index).x();
                flag = num != 13;
                if (flag) {
                    s.yl(" ").yl(Ulz.B(num));
                } else {
                    flag = (supportedTypes == null);
                    if (flag) {
                        // The supported-type table is fetched at most once per call, and only if
                        // some parameter has code 13.
                        supportedTypes = gl.Y(this.context, this.conn.SV());
                    }
                    RaS raS = null;
                    RYS<RYM> enumerator = this.conn.Sc().C();
                    try {
                        while (enumerator.MoveNext()) {
                            RYM rYM = enumerator.Current;
                            // An entry matches when its bA() is true and its name equals the
                            // parameter name, with or without a leading @.
                            flag = (rYM.bA() && (Sc.Cf(((RkM)rYM.bu()).B(), rbX.B()) || Sc.Cf(((RkM)rYM.bu()).B(), "@" + rbX.B())));
                            if (flag) {
                                raS = supportedTypes.R(rYM.G());
                                break;
                            }
                        }
                    }
                    finally {
                        if (enumerator != null) {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                    // Without a match num stays 13, which Ulz.B turns into its default
                    // NVARCHAR(4000).
                    flag = (raS != null);
                    if (flag) {
                        num = raS.f();
                    }
                    s.yl(" ").yl(Ulz.B(num));
                }
                index++;
            }
        }
    }
}
