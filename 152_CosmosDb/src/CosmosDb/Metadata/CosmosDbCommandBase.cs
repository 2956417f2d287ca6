using System;
using System.Data.SqlTypes;
using System.Data.Common;
namespace CosmosDb.Metadata {
  /// <summary>
  /// Base for the driver's commands; explicit disposal goes through Close.
  /// </summary>
  public abstract class CosmosDbCommandBase : System.Data.Common.DbCommand {
    internal System.Data.Common.DbDataReader reader;
    internal abstract ParameterSet DeriveParameters();
    internal abstract QueryParser GetSqlParser(String p0);
    /// <summary>
    /// The finaliser swallows every exception, because an exception escaping a finaliser ends the
    /// process.
    /// </summary>
    ~CosmosDbCommandBase() {
      try {
        Dispose(false);
      } catch (Exception) {
      }
    }
    /// <summary>
    /// Calls Close for explicit disposal only, not finalisation, ignoring any failure there so base
    /// disposal and finaliser suppression still happen.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      try {
        if (disposing) Close();
      } catch (Exception) {
      }
      base.Dispose(disposing);
      System.GC.SuppressFinalize(this);
    }
    protected virtual void Close() {
    }
  }
}
