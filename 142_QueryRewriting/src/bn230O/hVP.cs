/*
 * Dispatches a stored-procedure call by its operationName. After the shared hVn.s setup and
 * passing constraintType and the name to the connection, the name selects one of eight handler
 * types, which ro.Mt runs with the args u. A name matching no branch runs no handler, and dt
 * returns null.
 */
namespace bn230O {
    internal class hVP : hVn, tE {

        /// <summary>
        /// Invoked when a stored procedure call is made.
        /// </summary>
        /// <param name="ro">The connection object as CtZ.</param>
        public void aV (CtZ ro) {
            // s must run first because it fills u, which every branch passes to ro.Mt.
            s(ro);
            string operationName = ro.Sn("operationName");
            cw connection = (cw)ro.SW("connection");
            connection.R(ro.Sn("constraintType"), operationName);

            if (lk.Ns("GetOAuthAccessToken", operationName)) {
                ro.Mt(new hfV(), u);
            } else if (lk.Ns("RefreshOAuthAccessToken", operationName)) {
                // Only the refresh branch sets authScheme to none in u.
                u.fh("authScheme", "none");
                ro.Mt(new hDh(), u);
            } else if (lk.Ns("GetOAuthAuthorizationUrl", operationName)) {
                ro.Mt(new hfa(), u);
            } else if (lk.Ns("AddToCart", operationName)) {
                ro.Mt(new haC(), u);
            } else if (lk.Ns("SubmitOrder", operationName)) {
                ro.Mt(new haP(), u);
            } else if (lk.Ns("CreateSchema", operationName)) {
                ro.Mt(new hah(), u);
            } else if (lk.Ns("DownloadAttachment", operationName)) {
                ro.Mt(new haB(), u);
            } else if (lk.Ns("UploadAttachment", operationName)) {
                ro.Mt(new hal(), u);
            }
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
