/*
 * Holds a statement over one table, whose leading text from t() is CHECKCACHE followed by a space.
 * The parsing constructor reads the table name and then a loop of clauses. The other constructor
 * and the setters build the same state directly. The clauses set an against table or query, a
 * repair flag, two skip flags, and start and end bounds, each bound checked by ValidateBound. y
 * chooses the table the statement acts on.
 */
using System;

namespace dds220b {
    public class CsL : CGd {
        private Csk startValue; private bool repair = false; private bool hasAgainst = false;
        private bool skipDeleted = false; private bool skipModified = false; private Csk endValue;
        private CMd againstTable;
        /// <summary>
        /// table must not be null, because its y() is read for cag.
        /// </summary>
        public CsL(sv settings, CMd table) : base(settings) {
            this.cah = table;
            this.cag = table.y();
        }
        public void S(Csk value) {
            startValue = value;
        }
        public void g(Csk value) {
            endValue = value;
        }
        public void e(CMd value) {
            againstTable = value;
        }
        public void D(bool value) {
            repair = value;
        }
        public void l(bool value) {
            skipDeleted = value;
        }
        public void o(bool value) {
            skipModified = value;
        }
        public CsL(CfO parser, sv settings) : base(settings) {
            Parse(parser);
        }
        public bool D() {
            bool result = repair;
            return result;
        }
        public bool B() {
            bool result = skipDeleted;
            return result;
        }
        public bool U() {
            bool result = skipModified;
            return result;
        }
        public Csk x() {
            Csk result = startValue;
            return result;
        }
        public Csk N() {
            Csk result = endValue;
            return result;
        }
        public CMd e() {
            CMd result = againstTable;
            return result;
        }
        public CMd y() {
            // The order of choice is this: with no against table, cah is returned. With an against
            // table whose Id() is false, that table is returned. Otherwise the CMd from
            // againstTable.B().kX() is returned.
            CMd result = (againstTable != null)? ((!againstTable.Id())? againstTable:againstTable.B().kX()):(CMd) cah;
            return result;
        }
        public virtual string t() {
            string result = "CHECKCACHE ";
            return result;
        }
        private void Parse(CfO parser) {
            // Two parser.h calls bracket the table name read by CnR.N, and the second one supplies
            // the first clause token for the loop.
            parser.h(); CMd table = CnR.N(parser); CfC token = parser.h();
            // The body runs once before parser.S() is first tested, so the token after the table
            // name always goes through the keyword checks. It throws Invalid token if it matches
            // none of them.
            cah = new CMd(table.j(), table.W(), table.y(), table.y()); do {
                bool skip = !token.P("AGAINST");
                if (!skip) {
                    // A token equal to CfC.n after AGAINST means a query, wrapped in a CMd with a
                    // null second argument. Any other token means a table name, rebuilt the same
                    // way as cah.
                    hasAgainst = true; token = parser.i(); skip = !token.Equals((object) CfC.n);
                    if (!skip) {
                        CMf query = CnR.db(parser, this.cae);
                        againstTable = new CMd(query, (string) null);
                    } else {
                        table = CnR.N(parser); againstTable = new CMd(table.j(), table.W(), table.y(), table.y());
                    }
                    // In a do-while, continue jumps to the parser.S() test, so each clause reads
                    // its next token first and the loop can end only at that test.
                    token = parser.h(); continue;
                }
                skip = !token.P("WITH");
                if (!skip) {
                    // WITH is followed by a parser.R call with REPAIR before the flag is set.
                    parser.R("REPAIR"); repair = true; token = parser.h(); continue;
                }
                skip = !token.P("SKIP");
                if (!skip) {
                    // SKIP must be followed by DELETED or MODIFIED. SKIP DELETED SKIP MODIFIED
                    // sets both flags, one on each pass.
                    token = parser.h(); skip = !token.P("DELETED");
                    if (!skip) {
                        skipDeleted = true;
                    } else {
                        skip = !token.P("MODIFIED");
                        if (!skip) {
                            skipModified = true;
                        } else {
                            throw parser.D("Invalid token: " + token.N);
                        }
                    }
                    token = parser.h(); continue;
                }
                skip = !token.P("START");
                if (!skip) {
                    // A repeated START or END clause overwrites the earlier bound.
                    Csk start = CnR.o(parser, (CGd) this);
                    ValidateBound(parser, start);
                    startValue = start;
                    token = parser.h(); continue;
                }
                skip = !token.P("END");
                if (!skip) {
                    Csk end = CnR.o(parser, (CGd) this);
                    ValidateBound(parser, end);
                    endValue = end;
                    token = parser.h(); continue;
                } else {
                    throw parser.D("Invalid token: " + token.N);
                }
            } while (!parser.S());
        }
        private void ValidateBound(CfO parser, Csk bound) {
            // A CfG bound has its nq().e() text passed to UY.c. A CwL bound is accepted only if
            // each of its direct items is a CsT, CfG or CwL; items inside nested CwL bounds are
            // not inspected. Any other bound type throws.
            bool skip = !(bound is CfG);
            if (!skip) {
                UY.c(bound.nq().e().ToString());
            } else {
                skip = !(bound is CwL);
                if (!skip) {
                    foreach (Csk item in ((CwL) bound).y()) {
                        if (!(item is CsT) && !(item is CfG) && !(item is CwL)) {
                            // The error text is empty when nG() is false, so nq() is read only
                            // when nG() is true.
                            string text = bound.nG()? bound.nq().e().ToString() : "";
                            throw parser.D("Invalid token: " + text);
                        }
                    }
                } else {
                    string text = bound.nG()? bound.nq().e().ToString() : "";
                    throw parser.D("Invalid token: " + text);
                }
            }
        }
        public override object kd() {
            // The copy reuses cah and receives the same startValue, endValue and againstTable
            // references through the setters. ru then adds the base state.
            CsL copy = new CsL((sv) null, cah);
            copy.l(skipDeleted); copy.D(repair); copy.S(startValue); copy.g(endValue);
            copy.e(againstTable); copy.o(skipModified);
            copy.ru(this); object result = (object) copy;
            return result;
        }
        protected override void ru(CGd source) {
            CsL other = (CsL) source; base.ru(source);
        }
        public override void rL(CGv visitor) {
            
        }
    }
}
