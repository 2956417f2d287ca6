using System;
using System.Data.Common;
using System.Data.CData.PostgreSQL;
using System.Data;
using System.Data.SqlTypes;

namespace System.Data.CData.PostgreSQL {
  /// <summary>
  /// Represents a transaction to be made in a PostgreSQL database. 
  /// </summary>
  public class PostgreSQLTransaction : System.Data.Common.DbTransaction {

    /// <summary>
    /// Represents the PostgreSQLTransaction's associated connection object.
    /// </summary>
    private PostgreSQLConnection connection;

    /// <summary>
    /// Represents whether the transaction is in an open state.
    /// </summary>
    private bool open;

    //The current transaction's isolationLevel.
    private IsolationLevel isolationLevel;

   /// <summary>
    /// Creates a new open transaction on the given connection with the ReadCommitted isolation level.
    /// </summary>
    public PostgreSQLTransaction(PostgreSQLConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) { }

   /// <summary>
    /// Creates a new open transaction on the given connection with the given isolation level.
    /// </summary>
    public PostgreSQLTransaction(PostgreSQLConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      // A transaction is open from construction; nothing is sent to the server here.
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    /// <summary>
    /// Gets the isolation level of the transaction.
    /// </summary>
    ///<value>The isolation level.</value>
    public override IsolationLevel IsolationLevel {
      get {
        return this.isolationLevel;
      }
    }

    /// <summary>
    /// Commit database changes.
    /// </summary>
    public override void Commit() {
      // Commit and Rollback each succeed once; any later call throws InvalidOperationException.
      if (!open) throw new InvalidOperationException(EvdeFen.Support.Messages.OrMsg("Transaction has already been committed or is not pending"));
      // A null connection still marks the transaction finished without contacting a server.
      if ((connection != null)) connection.CommitAny();
      open = false;
    }

    /// <summary>
    /// Roll back a transaction from a pending state.
    /// </summary>
    public override void Rollback() {
      if (!open) throw new InvalidOperationException(EvdeFen.Support.Messages.OrMsg("Transaction has already been committed or is not pending"));
      // Rollback also runs implicitly from Dispose when the transaction is still open.
      if ((connection != null)) connection.RollbackAny();
      open = false;
    }

    /// <summary>
    /// Represents the PostgreSQLTransaction object's associated connection.
    /// </summary>
    ///<value>The PostgreSQLTransaction object's connection.</value>
    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Represents the PostgreSQLTransaction object's associated PostgreSQLConnection object.
    /// </summary>
    ///<value>The PostgreSQLTransaction object's PostgreSQLConnection.</value>
    public PostgreSQLConnection Connection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Releases the resources associated with the PostgreSQLTransaction object.
    /// </summary>
    protected override void Dispose(bool disposing) {
      // Only managed disposal rolls back; finalizer-driven disposal leaves the server transaction
      // untouched.
      if (disposing) {
        // The open check keeps a committed or rolled-back transaction from throwing on dispose.
        if (open && null != Connection) {
          Rollback();
        }
      }
    }

  }
}
