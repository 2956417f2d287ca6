using System;
using System.Data.Common;
using System.Collections;

namespace App.ConnectionMetadata
{
	/// <summary>
	/// Base for the connector's commands. Dispose is sealed, so subclasses release resources by
	/// overriding Close.
	/// </summary>
	public abstract class SapGatewayCommandBase : System.Data.Common.DbCommand
	{
		internal System.Data.Common.DbDataReader dataReader;

		internal abstract IValueSource DeriveParameters();

		internal abstract IQueryContext GetSqlParser(string sql);

		internal abstract EvdeFenBlock GetEvdeFenStatement();

		internal abstract System.Collections.Hashtable GetContextVariables();

		/// <summary>
		/// Exceptions are swallowed because one escaping a finalizer would end the process.
		/// </summary>
		~SapGatewayCommandBase() {
			try {
				Dispose(false);
			} catch {
			}
		}

		/// <summary>
		/// The finalizer calls this with false, so Close does not run on the finalizer thread. A
		/// failure in Close is ignored so the base still gets disposed.
		/// </summary>
		protected sealed override void Dispose(bool disposing) {
			try {
				if (disposing) Close();
			} catch {
			}
			base.Dispose(disposing);
			// Stops the finalizer from running Dispose a second time after an explicit dispose.
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Close() {
		}

		protected SapGatewayCommandBase() {
		}
	}
}
