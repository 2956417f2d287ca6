/*
 * Handles a DELETE: after the hVn.s setup and a statement-type check, one record URL is built and
 * sent with requesttype DELETE, and R then reports one affected row.
 */
namespace bn230O {
    internal class hVY : hVn, tE {

        /// <summary>
        /// Invoked when a DELETE statement is issued.
        /// </summary>
        /// <param name="ro">The connection object as CtZ.</param>
        public void aV (CtZ ro) {
            s(ro);
            if (K == null) {
                throw haY.E("500", "The SQL statement must not be empty.");
            } else if (K.O() != Soh.DELETE) {
                throw haY.E("500", "The SQL statement '{0}' is not supported.", K.R());
            }

            string deleteTable = this.p(K.vJ().E().ToLower(), false);

            // For table incident this is BaseUrl + 'incident/' + the value oj.Sf gives for sys_id,
            // so the request addresses a single record.
            string url = u.KB("BaseUrl") + deleteTable + '/' + oj.Sf(K.vJ().ox(), "sys_id");
            u.fh("url", url);
            u.fh("jsonPath", "/json/result");
            u.fh("requesttype", "DELETE");

            han h = new han(a);
            ro.Mt(h, u);

            R();
        }

        /// <summary>
        /// Required member.
        /// </summary>
        public string dt () {
            string result = null;
            return result;
        }
    }
}
