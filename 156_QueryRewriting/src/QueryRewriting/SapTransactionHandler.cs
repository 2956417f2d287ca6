using System;
using EvdeFen.Sql;

namespace QueryRewriting {
	/// <summary>
	/// Handles transaction verbs by keeping one open transaction state per client id in the
	/// connection's handler registry; no entry means autocommit.
	/// </summary>
	internal class SapTransactionHandler : SapConnectionBase, IKeyProvider2 {
       public static readonly string TransactionName = "SAPTransaction";

       public string GetKeyText() {
        string retVal = "";
        return retVal;
      }

		/// <summary>
		/// PreProcess the Execution
		/// </summary>
		/// <param name="Exchange">The current execution context</param>
		public void ApplyKey(RequestContext Exchange) {
			String verb = Exchange.aa("Verb");
			Connection conn = (Connection) Exchange.Bn("connection");
			String transactionId = GetClientId(conn);
			TransactionState tranObj = null;
			IHandlerRegistry tranCache = conn.GetNotifier();
			if (tranCache != null) {
				tranObj = (TransactionState) tranCache.GetHandler(transactionId);
			}

			try {
				// Autocommit is inferred only from the absence of a cached transaction, so every
				// path that ends a transaction must remove the registry entry.
				Boolean isAutoCommit = (tranObj == null);

				if (StringUtil2.uQ(verb, "GETAUTOCOMMIT")) {
					Exchange.rw("autocommit", "" + isAutoCommit);
					Exchange.ew();
					return;
				} else if (StringUtil2.uQ(verb, "SETAUTOCOMMIT")) {
					Boolean desiredAutoCommit = StringUtil2.uD(Exchange.aa("AutoCommit"), true);
					// Requesting the mode already in effect does nothing, so repeated calls
					// neither commit nor open a second transaction.
					if (isAutoCommit == desiredAutoCommit) {
						return;
					}

					// Switching to autocommit commits the pending work before the state is
					// dropped.
					if (desiredAutoCommit) {
						CloseTransaction(Exchange, tranObj, tranCache, transactionId);
						CleanTransaction(tranObj, tranCache, transactionId);
					} else {
						BeginTransaction(Exchange, new TransactionState(), tranCache, transactionId);
					}
				} else if (StringUtil2.uQ(verb, "BEGIN")) {
					// BEGIN inside an open transaction is ignored instead of nesting a new one.
					if (!isAutoCommit) {
						return;
					}
					BeginTransaction(Exchange, new TransactionState(), tranCache, transactionId);
				} else if (StringUtil2.uQ(verb, "COMMIT")) {
					if (tranObj == null) {
						throw ExceptionConverter.WrapRecord(new ErrorRecord("Transaction Commit failed. The transaction does not begin."));
					}
					// After a commit a fresh transaction is opened at once, so the client stays in
					// manual-commit mode.
					CloseTransaction(Exchange, tranObj, tranCache, transactionId);
					BeginTransaction(Exchange, new TransactionState(), tranCache, transactionId);
				} else if (StringUtil2.uQ(verb, "ROLLBACK")) {
					if (tranObj == null) {
						throw ExceptionConverter.WrapRecord(new ErrorRecord("Transaction RollBack failed. The transaction does not begin."));
					}
					// Rollback likewise reopens a fresh transaction, keeping manual-commit mode.
					RollbackTransaction(Exchange, tranObj, tranCache, transactionId);
					BeginTransaction(Exchange, new TransactionState(), tranCache, transactionId);
				} else {
					// Unknown verbs are only logged as a warning and do not fail the request.
					IOutputSink executionWarnings = conn.GetClientIdentity();
					if (executionWarnings != null) {
						executionWarnings.Log(3, (IChainBuilder) LogCategory.SourceGeneral, StringUtil2.gs("The operation '{0}' is not implemented", verb), new object[0]);
					}
				}
			} catch (Exception ex) {
				// All failures, including the commit and rollback errors above, leave as the base
				// exception type.
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}

		/// <summary>
		/// The transaction id must be placed on the result source before connecting so the new
		/// connection is bound to that transaction.
		/// </summary>
		private void BeginTransaction(RequestContext Exchange, TransactionState tranObj, IHandlerRegistry tranCache, String transactionId) {
			SetupRFCConnection(Exchange, tranObj.GetTransactionId());
			RfcSoapConnection rfcPkg = Connect(Exchange);
			tranObj.SetFunction(rfcPkg);
			tranCache.SetHandler(transactionId, tranObj);
		}

		/// <summary>
		/// Commits with WAIT set to "X", then disconnects and removes the registry entry.
		/// </summary>
		private void CloseTransaction(RequestContext Exchange, TransactionState tranObj, IHandlerRegistry tranCache, String transactionId) {
			SetupRFCConnection(Exchange, tranObj.GetTransactionId());
			RfcSoapConnection rfcPkg = Connect(Exchange);
			rfcPkg.SetCharset("BAPI_TRANSACTION_COMMIT");
			rfcPkg.GetExportParameters();
			ParameterUtils.SetRequiredParameter(rfcPkg, "WAIT", "X");
			rfcPkg.GetTransactionMode();
			CleanTransaction(tranObj, tranCache, transactionId);
		}

		/// <summary>
		/// Same order as commit but without the WAIT parameter.
		/// </summary>
		private void RollbackTransaction(RequestContext Exchange, TransactionState tranObj, IHandlerRegistry tranCache, String transactionId) {
			SetupRFCConnection(Exchange, tranObj.GetTransactionId());
			RfcSoapConnection rfcPkg = Connect(Exchange);
			rfcPkg.SetCharset("BAPI_TRANSACTION_ROLLBACK");
			rfcPkg.GetExportParameters();
			rfcPkg.GetTransactionMode();
			CleanTransaction(tranObj, tranCache, transactionId);
		}

		/// <summary>
		/// Refresh disconnects the package and clears the id; both null checks allow calls with no
		/// cached state or no registry.
		/// </summary>
		private void CleanTransaction(TransactionState tranObj, IHandlerRegistry tranCache, String transactionId) {
			if (tranObj != null) {
				tranObj.Refresh();
			}
			if (tranCache != null) {
				tranCache.RemoveHandler(transactionId);
			}
		}

		/// <summary>
		/// Sets the transaction id on the current result source
		/// </summary>
		private void SetupRFCConnection(RequestContext Exchange, String transactionId) {
			ResultSource rfcConn = ((RowResult) Exchange.eh()).U();
			rfcConn.sK("transaction_id", transactionId);
		}
	}
}
