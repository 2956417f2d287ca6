/*
 * An abstract DbCommand base whose subclasses supply parameter derivation, SQL parsing, a
 * statement object and context variables, and share one sealed dispose path that calls Close only
 * on explicit disposal.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace App.Events
{
	public abstract class SparkSqlCommandBase:DbCommand
	{
    internal DbDataReader Reader;

    internal abstract CommandParameterSet DeriveParameters();
    internal abstract SqlParser GetSqlParser(string CommandText);
    internal abstract EvdeFenStatement GetEvdeFenStatement();
    internal abstract System.Collections.Hashtable GetContextVariables();

    /// <summary>
    /// Errors thrown during disposal are swallowed, so the finalizer does not throw.
    /// </summary>
    ~SparkSqlCommandBase(){ try {Dispose(false);} catch{} }
    /// <summary>
    /// Passes the disposing flag to the base; the finalizer path skips Close.
    /// </summary>
    protected sealed override void Dispose(bool disposing) {
			try{if (disposing) Close();}catch{}
			base.Dispose(disposing);
      System.GC.SuppressFinalize(this);
    }
		protected virtual void Close(){ }
	}
}
