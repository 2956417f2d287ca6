/*
 * Base command class: explicit disposal runs an overridable Close hook, finalization skips it, and
 * subclasses must supply four internal abstract members.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace fpp240k
{
	public abstract class ProviderCommand : DbCommand
	{
		internal DbDataReader reader;
		protected ProviderCommand()
		{
		}
		~ProviderCommand()
		{
			try
			{
				this.Dispose(false);
			}
			catch (Exception)
			{
			}
		}
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				// Close runs only on explicit disposal; its exceptions are swallowed so base
				// disposal still happens.
				if (disposing) this.Close();
			}
			catch (Exception)
			{
			}
			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}
		protected virtual void Close()
		{
		}
		internal abstract eHH DeriveParameters();
		internal abstract eKJ GetSqlParser(string sql);
		internal abstract LTX GetEvdeFenStatement();
		internal abstract Hashtable GetContextVariables();
	}
}
