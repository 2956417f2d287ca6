/*
 * Base class for provider commands: the finalizer and Dispose both go through Dispose(bool), which
 * calls Close only when disposing; subclasses provide parameter derivation, SQL parsing,
 * statements and context variables.
 */
using System;
using System.Collections;
using System.Data.Common;
namespace App.Hcm {
    public abstract class EvdeFenCommand : DbCommand {
		internal DbDataReader Reader;

		~EvdeFenCommand() {
			try {
				Dispose(false);
			} catch {
			}
		}
		
		protected sealed override void Dispose(bool disposing) {
			// Exceptions from Close are swallowed so that base disposal and finalizer suppression
			// still run.
			try {
				if (disposing) Close();
			} catch {
			}
			// Passes the disposing flag on, so the finalizer path skips managed cleanup.
			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}
		
		
		protected virtual void Close() {
		}
	
		internal abstract ParameterCollection DeriveParameters();
		internal abstract SqlParser GetSqlParser(string sql);
		internal abstract EvdeFenStatement GetEvdeFenStatement();
		internal abstract Hashtable GetContextVariables();
	}
}
