namespace DataProvider {

  using System;
  using System.Collections;
  using System.Data.Common;

  public abstract class CommandBase : DbCommand {
    internal DbDataReader currentReader;

    internal abstract TypedValueList DeriveParameters();
    internal abstract ParsedStatement GetSqlParser(string commandText);
    internal abstract DataStatement GetCDataStatement();
    internal abstract Hashtable GetContextVariables();

    /// <summary>
    /// The finalizer funnels into Dispose(false), which skips Close; any exception is swallowed
    /// so it never escapes the finalizer thread.
    /// </summary>
    ~CommandBase() {
      try {
        Dispose(false);
      } catch { }
    }

    /// <summary>
    /// Sealed so every explicit disposal runs Close first, then suppresses finalization because the
    /// object is already cleaned up.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      try {
        if (disposing) Close();
      } catch { }
      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    protected virtual void Close() {
    }

    protected CommandBase() {
    }
  }
}
