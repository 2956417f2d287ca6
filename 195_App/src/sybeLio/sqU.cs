/*
 * Keeps the transaction state for a connection on the client side. q sends a begin statement and
 * keeps the txid it returns. e stamps each outgoing request with that id and an increasing
 * sequence. M and d send commit or rollback and clear the id even when the call fails. With
 * autoCommit off, e opens a transaction on the first request, and switching autoCommit back on
 * commits any open one.
 */
namespace sybeLio {
    using System;
    using System.Data.SqlTypes;

    class sqU : MC {

        private string transactionId;
        private int transactionSeq;
        private bool autoCommit = true;

        public sqU () {
            transactionId = null;
            transactionSeq = 0;
        }

        /// <summary>
        /// Resets the timeout and durability properties to empty strings. Implicit requests skip
        /// this step, so their values are kept.
        /// </summary>
        public static void B(lXq r) {
            r.Dl("TransactionTimeout", "");
            r.Dl("TransactionDurability", "");
        }

        /// <summary>
        /// The request gets the current sequence and the counter then moves on, so the first
        /// request after a begin carries 0 and the next carries 1. Without an open transaction, a
        /// UseTransactions value equal to sGF.rr marks the request as implicit instead.
        /// </summary>
        public void e(lbI conn, lXq props) {

            bool doImplicitCommit = false;

            if (!autoCommit && YK.ng(transactionId)) {
                q(conn, props);
            }

            if (!YK.ng(transactionId)) {
                props.Dl("transactionid", transactionId);
                props.Dl("transactionseq", transactionSeq.ToString());
                transactionSeq ++;
            } else if (props.cs("UseTransactions").Equals(sGF.rr)) {
                doImplicitCommit = true;
                props.Dl("transactionimplicit", "true");
            }

            if (!doImplicitCommit) {
                B(props);    
            }
        }

        /// <summary>
        /// Throws if a transaction is already open. The caller's properties are copied into fresh
        /// client properties with YK.FG before query and mode are overridden. The id is read from
        /// the first returned record, and the sequence restarts at 0.
        /// </summary>
        public void q(lbI conn, lXq props) {

            if (!YK.ng(transactionId)) {
              throw new Na("Couchbase", "Cannot begin transaction, transaction " + transactionId + " is already active");
            }

            lXq clientProps = conn.nj();
            YK.FG(props, clientProps, false);
            clientProps.Dl("query", "BEGIN TRANSACTION");
            clientProps.Dl("mode", "data");
            sWC resultSetListener = new sWC();
            lXq[] records = conn.bx(resultSetListener, clientProps);
            
            transactionId = records[0].cs("txid");
            transactionSeq = 0;
        }
  
        public void M(lbI conn, lXq props) {
            if (YK.ng(transactionId)) {
              throw new Na("Couchbase", "Cannot commit, no transaction is currently open");
            }

            try {
                lXq clientProps = conn.nj();
                YK.FG(props, clientProps, false);
                clientProps.Dl("query", "COMMIT TRANSACTION");
                clientProps.Dl("mode", "data");
                clientProps.Dl("transactionid", transactionId);
                clientProps.Dl("transactionseq", transactionSeq.ToString());
                B(clientProps);
                sWC resultSetListener = new sWC();
                conn.bx(resultSetListener, clientProps);
            }
            finally {
                transactionId = null;
            }
        }
       
        public void d(lbI conn, lXq props) {
            if (YK.ng(transactionId)) {
              throw new Na("Couchbase", "Cannot rollback, no transaction is currently open");
            }

            try {
                lXq clientProps = conn.nj();
                YK.FG(props, clientProps, false);
                clientProps.Dl("query", "ROLLBACK TRANSACTION");
                clientProps.Dl("mode", "data");
                clientProps.Dl("transactionid", transactionId);
                clientProps.Dl("transactionseq", transactionSeq.ToString());
                B(clientProps);
                sWC resultSetListener = new sWC();
                conn.bx(resultSetListener, clientProps);
            }
            finally {
                transactionId = null;
            }
        }
       
        public bool r() {
            bool isAutoCommit = autoCommit;
            return isAutoCommit;
        }

        /// <summary>
        /// Commits only when switching from off to on while a transaction is open. Every other
        /// change just records the flag.
        /// </summary>
        public void q(lbI conn, lXq props, bool autoCommit) {

            if (autoCommit && !this.autoCommit && !YK.ng(transactionId)) {
                this.M(conn, props);
            }

            this.autoCommit = autoCommit;
        }

        public void jH() {
        }
    }
}
