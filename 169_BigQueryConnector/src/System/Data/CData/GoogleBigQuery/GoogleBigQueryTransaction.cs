using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace System.Data.CData.GoogleBigQuery
{
    /// <summary>
    /// Represents a transaction on a GoogleBigQueryConnection.
    /// </summary>
    public class GoogleBigQueryTransaction : DbTransaction {

  #region Attributes

    /// <summary>
    /// open is true from construction until the first Commit or Rollback. A second call throws
    /// InvalidOperationException.
    /// </summary>
    private bool open;
    private IsolationLevel isolationLevel;
    private GoogleBigQueryConnection connection;
    #endregion

    #region Interface

        /// <summary>
        /// No parameter constructor for making a new transaction.
        /// </summary>
        /// <param name="connection">The connection that is beginning a transaction.</param>
        /// <seealso cref="GoogleBigQueryTransaction(GoogleBigQueryConnection,IsolationLevel)"/>
       public GoogleBigQueryTransaction(GoogleBigQueryConnection connection) :this(connection, IsolationLevel.ReadCommitted)
    {
        }

        /// <summary>
        /// Constructor for making a new transaction for the specified connection with the isolation level.
        /// </summary>
        /// <param name="connection">The connection that is beginning a transaction.</param>
        /// <param name="isolationLevel">The isolation level of the transaction.</param>
        public GoogleBigQueryTransaction(GoogleBigQueryConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.open = true;
            this.isolationLevel = isolationLevel;
        }
    #endregion

    #region Overridden DbTransaction Abstract Attributes

    /// <summary>
    /// Gets the <see cref="IsolationLevel"/> for this transaction.
    /// </summary>
    public override IsolationLevel IsolationLevel {
      get {
        return isolationLevel;
      }
    }

    #endregion

    #region Overridden DbTransaction Abstract Methods
    /// <summary>
    /// Commits the transaction.
    /// </summary>
    /// <exception cref="InvalidOperationException">This transaction has already been committed or is not pending.</exception>
    /// <seealso cref="Rollback()"/>
    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException(global::BigQueryConnector.MessageFormatter.Format("Transaction has already been committed or is not pending"));
      }
      // With a null connection, the transaction is still marked finished without contacting the
      // server.
      if (connection != null) {
        connection.CommitTransaction();
      }
      open = false;
    }

    /// <summary>
    /// Rolls back a transaction from a pending state.
    /// </summary>
    /// <exception cref="InvalidOperationException">This transaction has already been committed or is not pending.</exception>
    /// <seealso cref="Commit()"/>
    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(global::BigQueryConnector.MessageFormatter.Format("Transaction has already been committed or is not pending"));
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }

    /// <summary>
    /// Gets the <see cref="GoogleBigQueryConnection"/> corresponding to this transaction.
    /// </summary>
    protected override DbConnection DbConnection {
            get{
            return connection;  // a DbTransaction object can only be connected to one DbConnection object
        }
    }

        /// <summary>
        /// Gets the GoogleBigQueryConnection corresponding to this transaction.
        /// </summary>
        public GoogleBigQueryConnection Connection {
      get {
        return connection;  // a GoogleBigQueryTransaction object can only be connected to one GoogleBigQueryConnection object
      }
    }
        #endregion

        #region cleanup

        /// <summary>
        /// Cleans up resources (native and managed) associated with the current instance.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to specify that this method is being called from the <see cref="Dispose()"/> method; otherwise, <see langword="false"/>.
        /// </param>
        protected override void Dispose(bool disposing) {
          // Dispose only rolls back while the transaction is still pending. It does nothing after
          // Commit or Rollback, and nothing when called from a finalizer.
          if (disposing) {
            if (open && null != Connection) {
              Rollback();
            }
          }
        }

        #endregion
    }
}
