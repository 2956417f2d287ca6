using System;
using System.Data.Common;

namespace QueryRewriting {
  public abstract class CommandBase : DbCommand {

    // data reader assigned to this command (only one at a time)
    internal DbDataReader reader;

    // stored procedure parameters discovery
    internal abstract CommandParameters DeriveParameters();

    // SQL parser instance for this command
    internal abstract QueryDefinition GetSqlParser(string query);

    internal abstract QueryCommandBase GetEvdeFenStatement();

    internal abstract System.Collections.Hashtable GetContextVariables();

    ~CommandBase() {
      try {
        // Exceptions are swallowed because one escaping a finalizer ends the process.
        Dispose(false);
      }
      catch {
      }
    }

    /// <summary>
    /// Closes the command and releases the resources used by the DbCommand.
    /// </summary>
    /// <param name="disposing"></param>
    protected sealed override void Dispose(bool disposing) {
      try{
        // Swallowing a failure from Close makes sure base disposal and finalizer suppression still
        // run.
        if (disposing) Close();
      }catch{
        // don't allow this call to fail
      }
      base.Dispose(disposing);
      // Stops the finalizer from disposing a second time after an explicit dispose.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Close any transaction and/or connection
    /// </summary>
    protected virtual void Close() {
    }
  }
}
