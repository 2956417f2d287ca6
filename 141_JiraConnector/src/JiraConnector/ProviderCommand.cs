using System;
using System.Collections;
using System.Data.Common;

namespace JiraConnector
{
  /// <summary>
  /// Base for provider commands. Subclasses supply parameter derivation, SQL parsing, statement
  /// creation and context variables. Cleanup goes in Close, because Dispose is sealed.
  /// </summary>
  public abstract class ProviderCommand : DbCommand
  {
    /// <summary>
    /// Runs Close only when disposing, then disposes the base with the same flag. Any
    /// exception thrown by Close is swallowed, so disposal never fails because of it.
    /// </summary>
    protected sealed override void Dispose(bool disposing){
      try{
        if (disposing) Close();
      }catch{}
      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    protected virtual void Close()
    {
    }

    /// <summary>
    /// Set by derived commands. Nothing in this base class reads or clears it.
    /// </summary>
    internal DbDataReader reader;
    internal abstract ParameterSet DeriveParameters();

    internal abstract SqlParser GetSqlParser(string sql);

    internal abstract EvdeFenStatement GetEvdeFenStatement();

    internal abstract Hashtable GetContextVariables();

    /// <summary>
    /// The finalizer calls Dispose(false), so Close is not called from the
    /// finalizer thread. Exceptions are swallowed so they do not escape the finalizer.
    /// </summary>
    ~ProviderCommand()
    {
      try
      {
        Dispose(false);
      }
      catch
      {
      }
    }
  }
}
