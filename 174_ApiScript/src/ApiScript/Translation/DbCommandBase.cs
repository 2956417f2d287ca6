#undef AREMOT
#undef UNICODE
namespace ApiScript.Translation {
	using System;
	using System.Collections;
	using System.Data.Common;

	/// <summary>
	/// Base for commands whose disposal, whether explicit or from the finalizer, always runs Close
	/// first.
	/// </summary>
	public abstract class DbCommandBase: DbCommand {
		internal DbDataReader Reader;
		internal abstract ParameterList DeriveParameters();
		internal abstract CacheEntry GetSqlParser( string sql );
		internal abstract EvdeFenStatement GetEvdeFenStatement();
		internal abstract Hashtable GetContextVariables();
		/// <summary>
		/// Errors are swallowed so a failing Close cannot throw on the finalizer thread.
		/// </summary>
		~DbCommandBase() { try { Dispose(true); } catch {} }
		/// <summary>
		/// Sealed so every path runs Close; subclasses add cleanup by overriding Close instead.
		/// </summary>
		protected sealed override void Dispose( bool disposing ) {
			try { Close(); } catch {}
			base.Dispose( true );
			// Stops a later finalizer run from closing the command a second time.
			GC.SuppressFinalize( this );
		}
		protected virtual void Close() {}
	}
}
