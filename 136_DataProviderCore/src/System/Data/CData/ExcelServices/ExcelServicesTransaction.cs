/*
 * A transaction bound to one connection that tracks only whether it is still pending. Commit and
 * Rollback each refuse to run once it has finished, call the connection's S or j when a connection
 * is present, and then mark it finished. Dispose rolls back a transaction that is still pending.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.CData.ExcelServices;
#pragma warning disable 0618
using System.Transactions;
using DataProviderCore;

namespace System.Data.CData.ExcelServices {
  public class ExcelServicesTransaction : DbTransaction {
    private ExcelServicesConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    /// <summary>
    /// ReadCommitted is the default the connection relies on when its core lacks transaction
    /// support.
    /// </summary>
    public ExcelServicesTransaction(ExcelServicesConnection connection) : this(connection, IsolationLevel.ReadCommitted) {
    }

    public ExcelServicesTransaction(ExcelServicesConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }
    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }
    public override void Commit() {
      if (!this.open) {
        throw new InvalidOperationException(ErrorFactory.C("Transaction has already been committed or is not pending"));
      }
      if (this.connection != null) {
        this.connection.S();
      }
      // The transaction is marked finished only after S returns, so if S throws it stays pending
      // and Dispose will still roll it back.
      this.open = false;
    }
    public override void Rollback() {
      if (!this.open)
        throw new InvalidOperationException(ErrorFactory.C("Transaction has already been committed or is not pending"));
      if (this.connection != null) {
        this.connection.j();
      }
      this.open = false;
    }

    protected override DbConnection DbConnection {
      get { return this.connection; }
    }
    new public ExcelServicesConnection Connection {
      get { return connection; }
    }

    protected override void Dispose(bool disposing) {
      if (disposing)
      {
        if (this.open && (null != this.Connection))
        {
          this.Rollback();
        }
      }
    }
  }
}
