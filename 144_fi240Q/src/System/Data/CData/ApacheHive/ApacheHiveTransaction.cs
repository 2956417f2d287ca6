using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.ApacheHive {
  /// <summary>
  /// The ApacheHiveTransaction class represents a Transaction to be made at an Apache Hive 
  /// database. 
  /// </summary>	
  /// 
  /// <remarks>
  /// <para>
  /// If a <see cref="ApacheHiveTransaction"/> object is disposed before a 
  /// <see cref="Commit"/> or <see cref="Rollback"/> has been issued, the transaction will 
  /// be rolled back.
  /// </para>
  /// </remarks>
  public class ApacheHiveTransaction : System.Data.Common.DbTransaction {
    private ApacheHiveConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApacheHiveTransaction"/> class for the
    /// given connection.
    /// </summary>
    /// <param name="connection">The connection for this transaction.</param>
    public ApacheHiveTransaction(ApacheHiveConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) {}

    /// <summary>
    ///  Initializes a new instance of the <see cref="ApacheHiveTransaction"/> 
    ///  class for the given connection at a given isolation level.
    /// </summary>
    /// <param name="connection">The connection for this transaction.</param>
    /// <param name="isolationLevel">The connection's isolation level.</param>
    public ApacheHiveTransaction(ApacheHiveConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      // A new transaction starts pending. Commit or Rollback may be called only once in total.
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    /// <summary>
    /// Gets the isolation level of this transaction.
    /// </summary>
    public override IsolationLevel IsolationLevel {
      get {
        return isolationLevel;
      }
    }

    /// <summary>
    /// Commits the current transaction.
    /// </summary>
    public override void Commit() {
      // A second Commit or Rollback throws InvalidOperationException.
      if (!open) {
        throw new InvalidOperationException(xG.I("Transaction has already been committed or is not pending"));
      }
      if(null != connection) {
        // A null connection only marks the transaction finished, without contacting a server.
        connection.n();
      }
      // Stays pending if n() throws, so a later Dispose still attempts a rollback.
      open = false;
    }

    /// <summary>
    /// Rolls back this transaction.
    /// </summary>
    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(xG.I("Transaction has already been committed or is not pending"));
      }
      if(null != connection) {
        connection.p();
      }
      // Stays pending if p() throws.
      open = false;
    }

    /// <summary>
    /// Gets the <see cref="ApacheHiveConnection"/> for this transaction.
    /// </summary>
    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }
    
    /// <summary>
    /// Gets the <see cref="ApacheHiveConnection"/> for this transaction.
    /// </summary>
    public ApacheHiveConnection Connection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Rolls back a pending transaction when disposing.
    /// </summary>
    /// <param name="disposing">True to release managed resources.</param>
    protected override void Dispose(bool disposing) {
      // Disposing during finalization does nothing. Only explicit disposal rolls back.
      if(disposing) {
        // do managed objects
        if(open && null!=this.Connection) {
          // Rolls back only when still pending and attached to a connection. A second Dispose
          // therefore does nothing.
          Rollback();
        }
      }
    }
  }
}
