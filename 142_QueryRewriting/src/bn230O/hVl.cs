namespace bn230O {
    internal class hVl : hVn, tE, SGV {

        /// <summary>
        /// Invoked when a SELECT statement is issued; queries the deleted-record audit table.
        /// </summary>
        /// <param name="ro">The CtZ.</param>
        public void aV (CtZ ro) {
            O(ro, Soh.SELECT);
            j = new BZ(ro);

            tableName = this.p(X.E(), false).ToLower();
            string aggregateURL = u.KB("BaseUrl") + "sys_audit_delete" + c.y(K.vU(), tableName);
            u.fh("url", aggregateURL);
            u.fh("jsonPath", "/json/result");
            u.fh("requesttype", "GET");
            han handler = new han(a);
            ro.gt(handler, u, this);

            this.y(X, handler.C());
        }

        public void dj (hGk result) {
            hCo attributes = (hCo)result.nj();
            hCX values = (hCX)result.nV();

            // get the payload from the resultset
            object payload = attributes.E("payload");
            string xml = (string)values.p((int)payload);

            a.nf().Kh(false);
            a.nf().KM("*");

            j = new BZ(a);
            j.O(xml, "/" + tableName);
        }

        /// <summary>
        /// Required member.
        /// </summary>
        public string dt () {
            string result = null;
            return result;
        }

        private string tableName = "";
        private BZ j;
    }
}
