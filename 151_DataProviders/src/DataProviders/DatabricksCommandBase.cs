namespace DataProviders {
  using System;
  using System.Data.Common;
  using System.Runtime.ConstrainedExecution;
  using System.ComponentModel;
  using System.Collections;
    
  #pragma warning disable 1591 
      
  public abstract class DatabricksCommandBase : DbCommand {
    internal System.Data.Common.DbDataReader Reader;
            
    internal abstract CommandSink DeriveParameters();
    internal abstract ExecuteCommand GetSqlParser(String q);
    internal abstract EvdeFenStatement GetEvdeFenStatement();
    internal abstract Hashtable GetContextVariables();
    
      /// <summary>
      /// A finalizer must not throw, so any error from disposing is swallowed.
      /// </summary>
      ~DatabricksCommandBase() {
          try {
              Dispose(false);
          } catch {
          }
      }
      
      /// <summary>
      /// Sealed so every explicit disposal runs Close first. Errors from Close are ignored so the base
      /// disposal, including Site cleanup, always runs.
      /// </summary>
      protected sealed override void Dispose(bool disposing) {
      try {
        if (disposing) this.Close();
      } catch {
        // ignored
      }
      base.Dispose(disposing); // This handles IComponent.Site
      // Prevents the finalizer from disposing this command a second time.
      System.GC.SuppressFinalize(this);
    }

    protected virtual void Close() {
    }
  }
}
