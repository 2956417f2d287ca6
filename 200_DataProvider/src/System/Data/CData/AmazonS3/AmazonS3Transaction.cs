using System;
using System.Data.Common;
using System.Data;
using DataProvider;

using System.Data.CData.AmazonS3;

namespace System.Data.CData.AmazonS3 {
	/// <summary>
	/// A AmazonS3Transaction object represents a single Amazon S3 Transaction.
	/// </summary>
	public class AmazonS3Transaction : DbTransaction {

		#region Constructors/Destructors

        /// <summary>
        ///  Initializes a new instance of the AmazonS3Transaction class.
        /// </summary>
        ///<param name="connection">The Amazon S3 connection to use for the transaction.</param>
        public AmazonS3Transaction(AmazonS3Connection connection) : this (connection, IsolationLevel.ReadCommitted) { 
		}

        /// <summary>
        ///  Initializes a new instance of the AmazonS3Transaction class.
        /// </summary>
        ///<param name="connection">The Amazon S3 connection to use for the transaction.</param>
        ///<param name="isolationLevel">The IsolationLevel for the new transaction.</param>
		public AmazonS3Transaction(AmazonS3Connection connection, IsolationLevel isolationLevel) {
			// A new transaction starts open. Commit, Rollback or Dispose each close it once.
			this.connection = connection;
			this.open = true;
			this.isolationLevel = isolationLevel;
		}
		#endregion

		#region Properties
        /// <summary>
        /// The IsolationLevel for the current transaction.
        /// </summary>
		public override IsolationLevel IsolationLevel { 
			get { return isolationLevel; }
		}

        /// <summary>
        /// Commits the pending transaction in the local context to the Amazon S3 server.
        /// </summary>
		public override void Commit() {
			// A second Commit or Rollback throws. The open flag is cleared only after the
			// connection call succeeds, so a failing call leaves the transaction pending.
			if (!open) 
				throw new InvalidOperationException(ErrorFactory5.GetMessage("Transaction has already been committed or is not pending"));
			if (connection != null)
				connection.ExecuteVoid();
			open = false;
		}

        /// <summary>
        /// Rolls back the pending transaction.
        /// </summary>
		public override void Rollback() {
			if (!open) 
				throw new InvalidOperationException(ErrorFactory5.GetMessage("Transaction has already been committed or is not pending"));
			if (connection != null)
				connection.ExecuteStoredCall();
			open = false;
		}

        /// <summary>
        /// The Connection for the current transaction.
        /// </summary>
		protected override DbConnection DbConnection {
			get { return connection; }
		}

		/// <summary>
		/// The Connection for the current transaction.
		/// </summary>
		public AmazonS3Connection Connection {
			get { return connection; }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Release all resources associated with the transaction.
		/// </summary>
		///<param name="disposing">true if managed resources should be released; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Dispose rolls back only a transaction that is still open. Disposing one that was
				// committed or rolled back does nothing.
				if (open && null != Connection) {
			    	Rollback();
			 	}
			}
		}
		#endregion
        private AmazonS3Connection connection;
        private bool open;
        private IsolationLevel isolationLevel;
	}
	
}
