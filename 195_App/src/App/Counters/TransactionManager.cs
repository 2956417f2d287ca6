/*
 * Tracks one N1QL transaction per instance and adds transaction options to outgoing requests.
 * transactionId is set from the txid of a BEGIN TRANSACTION result and cleared after a commit or
 * rollback. sequence numbers each statement sent inside the transaction. With autoCommit off,
 * EnsureTransaction begins a transaction on demand, and switching autoCommit back on commits any
 * open one.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

namespace App.Counters {
    internal class TransactionManager : CachedObject {
        private string transactionId = null;

        /// <summary>
        /// Reset to 0 by BEGIN and advanced once per EnsureTransaction inside a transaction. Commit
        /// and rollback send the current value without advancing it.
        /// </summary>
        private int sequence = 0;

        private bool autoCommit = true;

        public TransactionManager() { }

        public static void AddTransactionOptions(ArgumentMap options) {
            // Both options are written with empty text.
            options.MU("TransactionTimeout", "");
            options.MU("TransactionDurability", "");
        }

        public void EnsureTransaction(ProcedureSession session, ArgumentMap options) {
            bool implicitTransaction = false;
            if (!autoCommit && KeywordValidator.ji(transactionId)) {
                BeginTransaction(session, options);
            }

            if (!KeywordValidator.ji(transactionId)) {
                options.MU("transactionid", transactionId);
                options.MU("transactionseq", sequence + "");
                sequence++;
            } else if (options.fR("UseTransactions").Equals(CouchbaseContext.AlwaysOption)) {
                implicitTransaction = true;
                options.MU("transactionimplicit", "true");
            }

            if (!implicitTransaction) {
                AddTransactionOptions(options);
            }
        }

        public void BeginTransaction(ProcedureSession session, ArgumentMap options) {
            if (!KeywordValidator.ji(transactionId)) {
                throw new ComparisonException("Couchbase", "Cannot begin transaction, transaction " + transactionId + " is already active");
            }

            ArgumentMap request = session.Ts();
            KeywordValidator.cc(options, request, false);

            request.MU("query", "BEGIN TRANSACTION");
            request.MU("mode", "data");

            ExecuteN1qlCommand command = new ExecuteN1qlCommand();
            ArgumentMap[] results = session.MO(command, request);
            // Reads txid from the first result, so the BEGIN request must return at least one row.
            transactionId = results[0].fR("txid");
            sequence = 0;
        }

        public void CommitTransaction(ProcedureSession session, ArgumentMap options) {
            if (KeywordValidator.ji(transactionId)) {
                throw new ComparisonException("Couchbase", "Cannot commit, no transaction is currently open");
            }

            try {
                ArgumentMap request = session.Ts();
                KeywordValidator.cc(options, request, false);

                request.MU("query", "COMMIT TRANSACTION");
                request.MU("mode", "data");

                request.MU("transactionid", transactionId);
                request.MU("transactionseq", sequence + "");
                AddTransactionOptions(request);

                ExecuteN1qlCommand command = new ExecuteN1qlCommand();
                session.MO(command, request);
            } finally {
                // Cleared even if the commit request fails, so afterwards no transaction is active
                // here.
                transactionId = null;
            }
        }

        public void RollbackTransaction(ProcedureSession session, ArgumentMap options) {
            if (KeywordValidator.ji(transactionId)) {
                throw new ComparisonException("Couchbase", "Cannot rollback, no transaction is currently open");
            }

            try {
                ArgumentMap request = session.Ts();
                KeywordValidator.cc(options, request, false);

                request.MU("query", "ROLLBACK TRANSACTION");
                request.MU("mode", "data");

                request.MU("transactionid", transactionId);
                request.MU("transactionseq", sequence + "");
                AddTransactionOptions(request);

                ExecuteN1qlCommand command = new ExecuteN1qlCommand();
                session.MO(command, request);
            } finally {
                transactionId = null;
            }
        }

        public bool IsAutoCommit() {
            bool result = autoCommit;
            return result;
        }

        public void SetAutoCommit(ProcedureSession session, ArgumentMap options, bool value) {
            // Commits only when switching autoCommit from off to on while a transaction is open.
            if (value && !autoCommit && !KeywordValidator.ji(transactionId)) {
                CommitTransaction(session, options);
            }

            autoCommit = value;
        }

        public void Close() {
        }
    }
}
