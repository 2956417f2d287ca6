/*
 * Abstract command base declaring internal hooks for parameters, SQL parsing, execution and
 * context variables, with disposal funneled through one sealed Dispose.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace QueryRewriting
{
  public abstract class RsdDbCommand : DbCommand
  {
    internal DbDataReader CurrentReader;

    internal abstract BindParameterList DeriveParameters();

    internal abstract ICommandText GetSqlParser(string sql);

    internal abstract QueryExecutor2 GetEvdeFenStatement();

    internal abstract Hashtable GetContextVariables();

    ~RsdDbCommand()
    {
      try
      {
        this.Dispose(false);
      }
      catch
      {
      }
    }

    protected sealed override void Dispose(bool disposing)
    {
      try
      {
        if (disposing) this.Close();
      }
      catch
      {
      }
      // Passes the flag it was called with, so the finalizer path skips managed cleanup.
      base.Dispose(disposing);
      GC.SuppressFinalize((object) this);
    }

    /// <summary>
    /// Subclasses put cleanup here; it runs only on explicit disposal, never from the finalizer,
    /// and any exception it throws is discarded.
    /// </summary>
    protected virtual void Close()
    {
    }
  }
}
