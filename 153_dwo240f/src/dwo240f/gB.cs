using System;
using System.Collections;
using System.Data.Common;
using System.Web;
using System.Security.AccessControl;

namespace dwo240f
{
  /// <summary>
  /// Represents an ODBC-style command.
  /// </summary>
  public abstract class gB : DbCommand
  {
    // The reader from ExecuteReader
    internal DbDataReader D;

    /// <summary>
    /// Derives the parameters for the current command by querying the schema.
    /// </summary>
    /// <returns></returns>
    internal abstract DJu DeriveParameters();
    /// <summary>
    /// Returns the SQL Parser for the command.
    /// </summary>
    /// <param name="sql">SQL statement</param>
    /// <returns>Abstracted SQL Parser of the command</returns>
    internal abstract gZr GetSqlParser(string sql);

    /// <summary>
    /// Returns an instance of the underlying statement for database calls.
    /// </summary>
    /// <returns>instance of an IStatement</returns>
    internal abstract gCI GetEvdeFenStatement();

    /// <summary>
    /// Returns the context variables for the command.
    /// </summary>
    /// <returns>HashTable</returns>
    internal abstract System.Collections.Hashtable GetContextVariables();

    /// <summary>
    /// Used to free any resources tied to the statement.
    /// </summary>
    ~gB()
    {
      // An exception escaping a finalizer would end the process, so any failure during cleanup is
      // discarded.
      try
      {
        Dispose(false);
      }
      catch
      {
      }
    }

    protected sealed override void Dispose(bool disposing)
    {
      try
      {
        // Errors from Close are swallowed so that the base class is still disposed.
        if (disposing) Close();
      }
      catch
      {
      }

      // Passes the disposing flag on, so the finalizer path skips managed cleanup.
      base.Dispose(disposing);
      // Stops the finalizer from running again after an explicit dispose.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    protected virtual void Close()
    {
    }
  }
}
