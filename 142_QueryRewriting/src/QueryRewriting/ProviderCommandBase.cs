using System;
using System.Collections;
using System.Data.Common;
using System.Transactions;


namespace QueryRewriting
{
  /// <summary>
  /// Base for the driver's commands. It adds the hooks that parsing and execution need, and it
  /// makes disposal always run Close.
  /// </summary>
  public abstract class ProviderCommandBase : DbCommand
  {
    internal DbDataReader Reader;

    protected ProviderCommandBase()
    {
    }

    internal abstract BatchOptions DeriveParameters();

    internal abstract SqlParser GetSqlParser(String sqlText);

    internal abstract EvdeFenStatement GetEvdeFenStatement();

    internal abstract Hashtable GetContextVariables();

    /// <summary>
    /// Finalizer path: any exception is swallowed because an exception thrown from a finalizer
    /// would end the process.
    /// </summary>
    ~ProviderCommandBase()
    {
      try
      {
        Dispose(false);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Sealed so that subclasses put their cleanup in Close instead. Close runs on the dispose path
    /// only, and its exceptions are ignored so that base disposal still happens.
    /// </summary>
    protected sealed override void Dispose(bool disposing)
    {
      try
      {
        if (disposing) Close();
      }
      catch
      {
      }

      base.Dispose(disposing);
      // Stops the finalizer from running again after an explicit Dispose, so Close is not called a
      // second time by it.
      GC.SuppressFinalize(this);
    }

    protected virtual void Close()
    {
    }
  }
}
