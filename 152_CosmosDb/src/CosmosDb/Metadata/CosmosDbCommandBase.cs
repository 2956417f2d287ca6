using System;
using System.Data.SqlTypes;
using System.Data.Common;
namespace CosmosDb.Metadata {
  /// <summary>
  /// Base for the driver's commands; disposal and finalisation both go through Close.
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
        Dispose(true);
      } catch (Exception) {
      }
    }
    /// <summary>
    /// Calls Close for both explicit disposal and finalisation, ignoring any failure there so base
    /// disposal and finaliser suppression still happen.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      try {
        Close();
      } catch (Exception) {
      }
      base.Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    protected virtual void Close() {
    }
  }
}
