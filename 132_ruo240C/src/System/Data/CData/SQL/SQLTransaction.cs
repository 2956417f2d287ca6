/*
 * A transaction handle that finishes once, by either Commit or Rollback. Each of them throws
 * InvalidOperationException if the transaction is already finished; otherwise it calls F or N on
 * the owning connection and marks itself finished. Disposing an unfinished transaction rolls it
 * back, and SQLConnection.Close relies on this.
 */
using System; using System.IO;
using System.ComponentModel; using System.ComponentModel.Design;
using System.Windows.Forms; using System.Windows.Forms.Design;
using System.Drawing.Design; using System.Runtime.InteropServices;
using System.Data; using System.Data.CData.SQL; using System.Data.Common;
using System.Collections; using System.Collections.Generic; using System.Reflection;
using System.Security; using System.Net; using System.Net.Security;
using System.Transactions;
using ruo240C;
using ZenraRa;

namespace System.Data.CData.SQL {

  public class SQLTransaction : DbTransaction {
    /// <summary>
    /// Without an explicit level, ReadCommitted is recorded.
    /// </summary>
    public SQLTransaction(SQLConnection connection) : this(connection, IsolationLevel.ReadCommitted) {}
    public SQLTransaction(SQLConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }
    public override IsolationLevel IsolationLevel { get { IsolationLevel val = isolationLevel; return val; } }
    public override void Commit() {
      if (!open) throw new InvalidOperationException(qa.t("Transaction has already been committed or is not pending"));
      // A null connection skips the call but still marks the transaction finished.
      if (connection != null)
        connection.F(); 
      // open is cleared only after F returns, so an exception leaves the transaction pending and
      // still able to roll back.
      open = false;
    }
    public override void Rollback() {
      if (!open) throw new InvalidOperationException(qa.t("Transaction has already been committed or is not pending"));
      if (connection != null)
        connection.N(); 
      open = false;
    }
    protected override DbConnection DbConnection { get { DbConnection val = connection; return val; } }
    public new SQLConnection Connection { get { SQLConnection val = connection; return val; } }
    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Disposing after Commit or Rollback does nothing, and a call with disposing false never
        // rolls back.
        if (open && null != Connection) {
          Rollback();
        }
      }
    }
    private SQLConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;
  }
}
