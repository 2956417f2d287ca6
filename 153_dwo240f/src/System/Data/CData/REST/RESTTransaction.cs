/*
 * Tracks one transaction on a RESTConnection as a single open flag. Commit and Rollback each work
 * only while that flag is set: they forward to the connection's n or w, then clear the flag.
 * Disposing with disposing true rolls back a still-open transaction, which is how
 * RESTConnection.Close ends one.
 */
using System;
using System.Data.Common;
using System.Data;

namespace System.Data.CData.REST {
  public class RESTTransaction : DbTransaction {
    RESTConnection connection;
    bool open;
    IsolationLevel isolationLevel;

    /// <summary>
    /// Without an explicit level, the transaction reports ReadCommitted.
    /// </summary>
    public RESTTransaction(RESTConnection connection) : this(connection, System.Data.IsolationLevel.ReadCommitted) {
    }

    public RESTTransaction(RESTConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get {
        IsolationLevel retval = isolationLevel;
        return retval;
      }
    }

    public override void Commit() {
  // A second Commit or Rollback throws InvalidOperationException. If connection.n throws, open
  // stays true, so the call can be retried.
  bool notOpen = !open;if (notOpen){throw new InvalidOperationException(dwo240f.hN.j("Transaction has already been committed or is not pending", new object[0]));}
        bool hasConnection = connection != null;
      if (hasConnection) {
        connection.n();
      }
      open = false;
    }

    public override void Rollback() {
  // Shares the open-flag rule with Commit. If connection.w throws, the transaction stays open.
  bool notOpen = !open;if (notOpen){throw new InvalidOperationException(dwo240f.hN.j("Transaction has already been committed or is not pending", new object[0]));}
        bool hasConnection = connection != null;
      if (hasConnection) {
        connection.w();
      }
      open = false;
    }

    protected override DbConnection DbConnection {
      get {
        DbConnection retval = connection;
        return retval;
      }
    }

        public RESTConnection Connection { get { RESTConnection res = connection; return res; } }

        protected override void Dispose(bool disposing) {
  bool notDisposing = !disposing;if (!notDisposing){
        // Rolls back only when still open and attached to a connection. Finalizer-path disposal,
        // where disposing is false, does nothing.
        bool nothingPending = !open || null == this.Connection;if (!nothingPending){
          Rollback();
        }
      }
    }
  }
}
