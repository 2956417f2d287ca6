using System;
using System.Data.Common;
using System.Collections;

namespace dds240O
{
	public abstract class Lk : DbCommand
	{
		internal DbDataReader n;

		protected Lk()
		{
		}

		/// <summary>
		/// The finalizer swallows every exception, because an exception thrown on the finalizer
		/// thread would end the process.
		/// </summary>
		~Lk()
		{
			try
			{
				this.Dispose(false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// When disposing, Close runs first and its failures are ignored, so the base class is still
		/// disposed. Calling this again calls Close again.
		/// </summary>
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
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

		internal abstract gOC DeriveParameters();

		internal abstract LzX GetSqlParser(string value);

		internal abstract Lqq GetEvdeFenStatement();

		internal abstract Hashtable GetContextVariables();
	}
}
