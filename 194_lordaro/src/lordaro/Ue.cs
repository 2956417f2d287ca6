using System;
using System.Collections;
using System.Data.Common;

namespace lordaro {
  /// <summary>
  /// Base for the connector's commands. Subclasses provide parameter derivation, SQL parsing,
  /// statement creation and context variables, and release their resources in Close.
  /// </summary>
  public abstract class Ue : System.Data.Common.DbCommand {
    /// <summary>
    /// The reader attached to this command, if any.
    /// </summary>
    internal System.Data.Common.DbDataReader N;
    internal abstract lordaro.AVW DeriveParameters();
    internal abstract Uzg GetSqlParser(string sql);
    internal abstract UCH GetEvdeFenStatement();
    internal abstract System.Collections.Hashtable GetContextVariables();
    /// <summary>
    /// The finalizer runs Dispose(false), which skips Close. Its exceptions are
    /// swallowed so they cannot escape the finalizer thread.
    /// </summary>
    ~Ue() {
      try {
        this.Dispose(false);
      } catch {
      }
    }
    /// <summary>
    /// Sealed so that every cleanup goes through Close. Subclasses override Close instead of
    /// Dispose.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
      // A failing Close must not stop base disposal, so its exceptions are ignored.
      try {
        if (disposing) this.Close();
      } catch {
      }
      // Passes the disposing flag on, so the finalizer path skips managed cleanup.
      base.Dispose(disposing);
      // Once cleanup has run, the finalizer is not needed, so this avoids running it a second
      // time.
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Empty by default. It is the only hook for subclass cleanup, and anything it throws is
    /// ignored by Dispose.
    /// </summary>
    protected virtual void Close() {
    }
  }
}
