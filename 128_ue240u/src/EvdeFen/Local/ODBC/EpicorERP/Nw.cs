using System;
using System.Collections;
using System.Data.Common;
using System.Transactions;
using EvdeFen.Local.ODBC.EpicorERP;

namespace EvdeFen.Local.ODBC.EpicorERP {
/// <summary>
/// Base for the driver's commands. Subclasses supply parsing, parameters and the native statement.
/// </summary>
public abstract class Nw: System.Data.Common.DbCommand {
	/// <summary>
	/// The finalizer swallows every exception, because throwing on the finalizer thread would end
	/// the process.
	/// </summary>
	~Nw() {
	  try {
		  this.Dispose(false);
	  } catch {
	  }
	}

  /// <summary>
  /// Sealed so that cleanup always goes through Close. Close runs only when it is called
  /// from Dispose, not from the finalizer, and it suppresses finalization afterwards so this
  /// runs at most once from the finalizer.
  /// </summary>
  protected sealed override void Dispose(bool disposing) {
    // Do resource clean-up here, like closing database connections.
    try {
      // Exceptions from an override are ignored so that base disposal still happens.
      if (disposing) this.Close();
    }
    catch {}
    base.Dispose(disposing);
    // In this situation, there is no need to call the finalizer since all resource 
    // clean up is in this function.
    GC.SuppressFinalize(this);
  }

  /// <summary>
  ///  Optional clean-up method that developers can override to perform additional functionality.
  /// </summary>
  protected virtual void Close()
  {

  }
    internal DbDataReader e;

    internal abstract NoA DeriveParameters();
    internal abstract NtD GetSqlParser(string nativeQuery);
    internal abstract CuC GetEvdeFenStatement();
    internal abstract Hashtable GetContextVariables();
}
}
