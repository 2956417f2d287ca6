/*
 * Tracks one transaction on a NetSuiteConnection. It stays open until Commit or Rollback forwards
 * to the connection once; after that, either call throws. Disposing a transaction that is still
 * open rolls it back.
 */
using System;
using System.Data;
using System.Data.Common;
using NetSuiteConnector;

namespace System.Data.CData.NetSuite {
  public class NetSuiteTransaction : DbTransaction {

    private NetSuiteConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// The connection uses this when it lacks transaction support, so the reported level is
    /// ReadCommitted even though nothing was started.
    /// </summary>
    public NetSuiteTransaction(NetSuiteConnection connection) : this(connection, IsolationLevel.ReadCommitted) { }

    public NetSuiteTransaction(NetSuiteConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    override public IsolationLevel IsolationLevel {
      get {
        IsolationLevel isolationLevel = this.isolationLevel;
        return isolationLevel;
      }
    }

    override public void Commit() {
      if (!this.open)
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending"));
      // With a null connection the transaction still closes without contacting anything.
      if (connection != null) {
        ((NetSuiteConnection)connection).TransactionCommit();
      }
      this.open = false;
    }

    override public void Rollback() {
      if (!this.open)
        throw new InvalidOperationException(MessageFormatter.Format("Transaction has already been committed or is not pending"));
      if (connection != null) {
        ((NetSuiteConnection)connection).TransactionRollback();
      }
      this.open = false;
    }

    protected override DbConnection DbConnection {
      get {
        DbConnection connection = this.connection;
        return connection;
      }
    }

    public NetSuiteConnection Connection {
      get {
        NetSuiteConnection connection = this.connection;
        return connection;
      }
    }

    /// <summary>
    /// Only a managed dispose of a still-open transaction with a connection rolls back. Rollback
    /// clears open, so disposing twice never throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (open && null != Connection) {
          Rollback();
        }
      }
    }
  }
}
