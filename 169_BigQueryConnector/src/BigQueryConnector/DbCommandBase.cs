using System;
using System.Collections;
using System.Data.Common;

namespace BigQueryConnector {
  /// <summary>
  /// Base for provider commands; Dispose routes cleanup through the overridable Close so subclasses
  /// release their statement state in one place.
  /// </summary>
  public abstract class DbCommandBase : System.Data.Common.DbCommand {
    internal DbDataReader lastReader;

    internal abstract ParameterSet DeriveParameters();

    internal abstract SqlParser GetSqlParser(string commandText);

    internal abstract IDataStatement GetCDataStatement();

    internal abstract Hashtable GetContextVariables();

    /// <summary>
    /// Runs Dispose(false), which skips Close, if the command is never disposed; exceptions are swallowed
    /// because none may escape a finalizer.
    /// </summary>
    ~DbCommandBase() {
      try {
        Dispose(false);
      } catch {
      }
    }

    /// <summary>
    /// Sealed so every explicit disposal runs Close first; errors from Close are swallowed so base
    /// disposal and finalizer suppression still happen.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      try {
        if (disposing) Close();
      } catch {
      }
      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    protected virtual void Close() {
    }

    protected DbCommandBase() {
    }
  }
}
