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
    /// The finalizer funnels into Dispose, which swallows Close failures so an exception never
    /// escapes the finalizer thread.
    /// </summary>
    ~CommandBase() {
      try {
        Dispose(true);
      } catch { }
    }

    /// <summary>
    /// Sealed so every disposal path runs Close first, then suppresses finalization because the
    /// object is already cleaned up.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      try {
        Close();
      } catch { }
      base.Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Close() {
    }

    protected CommandBase() {
    }
  }
}
