namespace App.Networking {
  using System;
  using System.Data.Common;

  /// <summary>
  /// Represents a command.
  /// </summary>
  public abstract class BtrieveCommandBase : DbCommand {
    internal DbDataReader CurrentReader;

    /// <summary>
    /// Derives parameter information for command.
    /// </summary>
    internal abstract ExecutionOptions DeriveParameters();
    internal abstract QueryModel GetSqlParser(String p0);

    /// <summary>
    /// Releases resources and performs other cleanup operations before the <see cref="BtrieveCommandBase">BtrieveCommandBase</see> is 
    /// reclaimed by garbage collection.
    /// </summary>
    ~BtrieveCommandBase() {
      // Exceptions are swallowed because an exception escaping a finalizer can end the process.
      try {
        Dispose(false);
      }
      catch {}
    }

    /// <summary>
    /// Frees, or releases, unmanaged resources such as files and network connections.
    /// </summary>
    sealed protected override void Dispose(Boolean disposing) {
      try {
        // Close failures are ignored so the base disposal and finalizer suppression below still
        // run.
        if (disposing) Close();
      }
      catch {}

      // Passes the disposing flag on, so the finalizer path skips managed cleanup.
      base.Dispose(disposing);
      // Stops the finalizer from running Dispose a second time once disposal has happened.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Closes the object.
    /// </summary>
    virtual protected void Close() {}

    /// <summary>
    /// Initializes a new, empty instance of the <see cref="BtrieveCommandBase">BtrieveCommandBase</see> class.
    /// </summary>
    protected BtrieveCommandBase() {}

  }
}
