/*
 * Tracks one pending transaction on a connection: Commit calls g and Rollback calls O on that
 * connection, each allowed only once. Disposing a transaction that is still open rolls it back.
 */
using System;
using System.Data;
using System.Data.Common;

using App.Networking;

namespace System.Data.CData.Btrieve {
  public class BtrieveTransaction : DbTransaction {
    private BtrieveConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// With no level given, the transaction reports ReadCommitted.
    /// </summary>
    public BtrieveTransaction(BtrieveConnection connection)
      : this(connection, IsolationLevel.ReadCommitted) {
    }

    public BtrieveTransaction(BtrieveConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    /// <summary>
    /// Open is cleared only after g returns, so if g throws the transaction stays open and Dispose
    /// will roll it back.
    /// </summary>
    public override void Commit() {
      if (!open)
        throw new InvalidOperationException(ErrorMessages.b("Transaction has already been committed or is not pending"));
      if (connection != null)
        connection.g();
      open = false;
    }

    public override void Rollback() {
      if (!open)
        throw new InvalidOperationException(ErrorMessages.b("Transaction has already been committed or is not pending"));
      if (connection != null)
        connection.O();
      open = false;
    }

    protected override DbConnection DbConnection {
      get { return connection; }
    }

    public BtrieveConnection Connection {
      get { return connection; }
    }

    /// <summary>
    /// Rolls back only when disposing and still open, so disposing after Commit or Rollback does
    /// nothing.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (open && null != Connection)
          Rollback();
      }
    }
  }
}
