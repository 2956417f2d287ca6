#undef AREMOT
#undef UNICODE
namespace ApiScript.Translation {
	using System;
	using System.Collections;
	using System.Data.Common;

	/// <summary>
	/// Base for commands whose explicit disposal always runs Close first; the finalizer skips
	/// it.
	/// </summary>
	public abstract class DbCommandBase: DbCommand {
		internal DbDataReader Reader;
		internal abstract ParameterList DeriveParameters();
		internal abstract CacheEntry GetSqlParser( string sql );
		internal abstract EvdeFenStatement GetEvdeFenStatement();
		internal abstract Hashtable GetContextVariables();
		/// <summary>
		/// Dispose(false) skips Close; errors are swallowed so nothing can throw on the finalizer thread.
		/// </summary>
		~DbCommandBase() { try { Dispose(false); } catch {} }
		/// <summary>
		/// Sealed so every explicit Dispose runs Close; subclasses add cleanup by overriding Close instead.
		/// </summary>
		protected sealed override void Dispose( bool disposing ) {
			try { if (disposing) Close(); } catch {}
			base.Dispose( disposing );
			// Stops a later finalizer run from closing the command a second time.
			GC.SuppressFinalize( this );
		}
		protected virtual void Close() {}
	}
}
