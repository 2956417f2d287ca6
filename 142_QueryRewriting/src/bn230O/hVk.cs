/*
 * Handles an INSERT: after the hVn.s setup and a statement-type check, the URL is BaseUrl plus the
 * internal table name, and the POST body comes from hVn.H.
 */
namespace bn230O {
    internal class hVk : hVn, tE, SGV {

        /// <summary>
        /// Invoked when an insert is performed.
        /// </summary>
        /// <param name="ro">The CtZ.</param>
        public void aV (CtZ ro) {
            s(ro);
            if (K == null) {
                throw haY.E("500", "The SQL statement must not be empty.");
            } else if (K.O() != Soh.INSERT) {
                throw haY.E("500", "The SQL statement '{0}' is not supported.", K.R());
            }

            string insertTable = K.vf().E().ToLower();

            string url = u.KB("BaseUrl") + this.p(insertTable, false);
            u.fh("url", url);
            u.fh("jsonPath", "/json/result");
            u.fh("postdata", H(insertTable));
            u.fh("requesttype", "POST");

            // This object is passed to ro.gt with the handler; each result given to dj lands in
            // ehg, whose count R then reports as the affected rows.
            ro.gt(new han(a), u, this);

            R();
        }

        /// <summary>
        /// Required member.
        /// </summary>
        public string dt () {
            string result = null;
            return result;
        }

        public void dj (hGk event_fcta) {
            ehg.Add(event_fcta);
        }
    }
}
