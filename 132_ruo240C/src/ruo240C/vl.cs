/*
 * Abstract DbCommand base whose finalizer and sealed Dispose route cleanup into an overridable
 * Close and swallow its exceptions.
 */
using System;

namespace ruo240C
{
	using System.Collections;

	using System.Data.Common;

	public abstract class vl : DbCommand
	{
		internal abstract GKt DeriveParameters();

		internal abstract vzU GetSqlParser(string commandText);

		internal abstract vWi GetEvdeFenStatement();

		internal abstract Hashtable GetContextVariables();

		internal DbDataReader I;

		protected vl()
		{
		}

		~vl()
		{
			try
			{
				this.Dispose(false);
			}
			catch
			{
			}
		}

		protected override sealed void Dispose(bool disposing)
		{
			try
			{
				// Close runs only on explicit disposal, never from the finalizer.
				if (disposing) this.Close();
			}
			catch
			{
			}
			base.Dispose(disposing);

			GC.SuppressFinalize(this);
		}

		protected virtual void Close()
		{
		}
	}

}
