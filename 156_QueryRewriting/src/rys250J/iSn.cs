/*
 * Handles transaction verbs for a connection by keeping an iSL in the connection's cache under the
 * key from q; no cached entry means auto-commit. BEGIN and SETAUTOCOMMIT false cache a new
 * transaction, COMMIT and ROLLBACK call the matching SAP function and then start a fresh one, and
 * other verbs are only logged.
 */
namespace rys250J
{
    /// <summary>
    /// Defines a transaction for SAP
    /// </summary>
    internal class iSn : iAZ, AY {
        
        public static readonly System.String H = "SAPTransaction";
        
        public System.String xn() {
            string result ;
            result = "";
            return result;
        }
        
        public void aY(iej context) {
            string verb;
            nm connection;
            string connectionKey;
            iSL transaction;
            ZU cache;
            bool autoCommit;
            bool requested;
            dQ logger;
            verb = context.RC("Verb");
            connection = ((nm)(context.Ro("connection")));
            connectionKey = this.q(connection);
            transaction = null;
            // With no cache, transaction stays null and GETAUTOCOMMIT reports true.
            cache = connection.ea();
            if ((cache != null)) {
                transaction = ((iSL)(cache.Cv(connectionKey)));
            }
            try {
                autoCommit = (transaction == null);
                if (tQ.Eo(verb, "GETAUTOCOMMIT")) {
                    context.tH("autocommit", System.Convert.ToString(autoCommit));
                    context.oC();
                }
                else {
                    if (tQ.Eo(verb, "SETAUTOCOMMIT")) {
                        // tQ.ES gets true as its fallback for the AutoCommit value.
                        requested = tQ.ES(context.RC("AutoCommit"), true);
                        // Requesting the current state does nothing.
                        if ((autoCommit == requested)) {
                            return;
                        }
                        if (requested) {
                            // Switching auto-commit on commits the cached transaction and removes
                            // it, so later reads report true.
                            this.CommitTransaction(context, transaction, cache, connectionKey);
                            this.EndTransaction(transaction, cache, connectionKey);
                        }
                        else {
                            this.BeginTransaction(context, new iSL(), cache, connectionKey);
                        }
                    }
                    else {
                        if (tQ.Eo(verb, "BEGIN")) {
                            if (autoCommit) {
                                this.BeginTransaction(context, new iSL(), cache, connectionKey);
                            }
                            else {
                                // BEGIN while a transaction is already cached leaves it untouched.
                                return;
                            }
                        }
                        else {
                            if (tQ.Eo(verb, "COMMIT")) {
                                if ((transaction == null)) {
                                    throw eo.A(new riW("Transaction Commit failed. The transaction does not begin."));
                                }
                                this.CommitTransaction(context, transaction, cache, connectionKey);
                                // A new transaction replaces the committed one, so the connection
                                // stays in manual mode: after SETAUTOCOMMIT false, then COMMIT,
                                // GETAUTOCOMMIT returns False.
                                this.BeginTransaction(context, new iSL(), cache, connectionKey);
                            }
                            else {
                                if (tQ.Eo(verb, "ROLLBACK")) {
                                    if ((transaction == null)) {
                                        throw eo.A(new riW("Transaction RollBack failed. The transaction does not begin."));
                                    }
                                    this.RollbackTransaction(context, transaction, cache, connectionKey);
                                    // As after COMMIT, a fresh transaction with a new id is cached
                                    // once the rollback has ended the old one.
                                    this.BeginTransaction(context, new iSL(), cache, connectionKey);
                                }
                                else {
                                    logger = connection.wp();
                                    if ((logger != null)) {
                                        logger.nn(3, VF.TI, tQ.QJ("The operation \'{0}\' is not implemented", verb));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                // Every exception, including the ones thrown above, leaves this method wrapped by
                // eo.l.
                throw eo.l(ex);
            }
        }
        
        /// <summary>
        /// The id goes into the context settings before y runs, so y sees the transaction_id of the
        /// transaction being started.
        /// </summary>
        private void BeginTransaction(iej context, iSL transaction, ZU cache, System.String connectionKey) {
            inA client;
            this.SetTransactionId(context, transaction.r());
            client = this.y(context);
            transaction.e(client);
            // Caching under connectionKey is what makes later calls on this connection see
            // autoCommit as false.
            cache.wp(connectionKey, transaction);
        }
        
        private void CommitTransaction(iej context, iSL transaction, ZU cache, System.String connectionKey) {
            inA client;
            this.SetTransactionId(context, transaction.r());
            client = this.y(context);
            // The call sequence is N with the function name, G, WAIT set to X through iAc.i, then
            // N with no arguments.
            client.N("BAPI_TRANSACTION_COMMIT");
            client.G();
            iAc.i(client, "WAIT", "X");
            client.N();
            this.EndTransaction(transaction, cache, connectionKey);
        }
        
        private void RollbackTransaction(iej context, iSL transaction, ZU cache, System.String connectionKey) {
            inA client;
            this.SetTransactionId(context, transaction.r());
            client = this.y(context);
            // Same sequence as the commit but without setting WAIT.
            client.N("BAPI_TRANSACTION_ROLLBACK");
            client.G();
            client.N();
            this.EndTransaction(transaction, cache, connectionKey);
        }
        
        /// <summary>
        /// Both arguments may be null; Kp calls Sw on the client when its Tj is true and clears the
        /// id, and Ca drops the cache entry.
        /// </summary>
        private void EndTransaction(iSL transaction, ZU cache, System.String connectionKey) {
            if ((transaction != null)) {
                transaction.Kp();
            }
            if ((cache != null)) {
                cache.Ca(connectionKey);
            }
        }
        
        private void SetTransactionId(iej context, System.String transactionId) {
            ihV settings;
            // context.ot() must be an iXc, or the cast throws InvalidCastException.
            settings = ((iXc)(context.ot())).T();
            settings.vE("transaction_id", transactionId);
        }
    }
}
