/*
 * A JSON parser that also follows next-page links. dn keeps a top-level link in v and adds any
 * nested link to a "rabbithole=" query, joining parts with "|". g adds that query to the current
 * row under a "meta:nextpage" column and then calls S.
 */
using System;

namespace cao220y {
    internal class CRs : tpk, tDW {
        private Clx nextPageQuery = new Clx();
        public string v = null;
        public int a = 0;
        private bool reachedEnd = false;

        public CRs(sns connection) : base(connection) { }

        public void g() {
            if ((nextPageQuery.k() > 0 || v != null) && csq.k() > 0) {
                // Query "rabbithole=x" with v "L" gives "rabbithole=x|L"; with an empty query it
                // gives just "L".
                nextPageQuery.mp(nextPageQuery.k() > 0 && v != null ? "|" + v : v != null ? v : "");
                // Pads the row with nulls up to the column count, so the link lands at the index
                // stored under "meta:nextpage".
                for (int i = ((szk)csq.u()).k(); i < csp.C(); i++) {
                    ((szk)csq.u()).Add((object)null);
                }
                csp.S("meta:nextpage", (object)csp.C());
                ((szk)csq.u()).Add(nextPageQuery.ToString());
            }
            this.a = csq.k();
            S();
        }

        public void dn(string name) {
            if (name.Equals("__next") || name.Equals("odata.nextLink") || name.Equals("@odata.nextLink")) {
                string path = csu.ToString();
                if (path.Equals("/json/d/__next") || path.Equals("/json/odata.nextLink") || path.Equals("/json/@odata.nextLink")) {
                    v = cst.ToString();
                } else {
                    nextPageQuery.mp(nextPageQuery.k() > 0 ? "|" : "rabbithole=").mp(cst.ToString());
                }
            }
            // u reports this flag once a closing brace arrives while Q is true.
            if (this.Q && "}".Equals(name)) {
                reachedEnd = true;
            }
            base.dn(name);
        }

        public bool u() {
            return reachedEnd;
        }
    }
}
