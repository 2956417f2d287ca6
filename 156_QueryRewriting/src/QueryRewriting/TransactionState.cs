using System;
using EvdeFen.Sql;

namespace QueryRewriting {
    /// <summary>
    /// Represent for Saptransaction object
    /// </summary>
    internal class TransactionState : IRefresher {
        /// <summary>
        /// the function package
        /// </summary>
        private RfcSoapConnection package = null;
        // Transaction id
        private String transactionId = null;

        /// <summary>
        /// Each new state gets its own generated transaction id.
        /// </summary>
        public TransactionState() {
            transactionId = StringUtil2.V();
        }

        /// <summary>
        /// clean
        /// </summary>
        public void Refresh() {
            // Disconnects only when the package exists and the check passes; the id is cleared in
            // every case, so GetTransactionId returns null afterwards.
            if (package != null && package.MD()) {
                package.Disconnect();
            }
            transactionId = null;
        }

        /// <summary>
        /// Setter for package
        /// </summary>
        public void SetFunction(RfcSoapConnection package) {
            this.package = package;
        }

        /// <summary>
        /// Getter for package
        /// </summary>
        public RfcSoapConnection GetFunction() {
            return package;
        }

        /// <summary>
        ///  Gets the value of transactionId
        /// </summary>
        /// <returns>value of transactionId</returns>
        public string GetTransactionId() {
            return this.transactionId;
        }

    }

}
