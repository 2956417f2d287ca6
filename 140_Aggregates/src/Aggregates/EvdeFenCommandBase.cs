using System;
using System.Collections;
using System.Data.Common;

namespace Aggregates
{
	/// <summary>
	/// Represents a SQL statement or procedure to execute against ODBCm.
	/// <para>
	/// For more information about SQL support, please see the Help file.
	/// </para>
	/// </summary>
	public abstract class EvdeFenCommandBase : DbCommand
	{
		internal DbDataReader reader;

		internal abstract NpK DeriveParameters();
		internal abstract ServiceQuery GetSqlParser(string sql);
		internal abstract Hrb GetEvdeFenStatement();
		internal abstract Hashtable GetContextVariables();

		/// <summary>
		/// The finalizer routes through Dispose and swallows any exception, so a failure during
		/// cleanup cannot escape the finalizer thread.
		/// </summary>
		~EvdeFenCommandBase()
		{
			try
			{
				Dispose(false);
			}
			catch
			{
				// ignore.
			}
		}

		/// <summary>
		/// Sealed so that subclasses release their resources by overriding Close instead. Close
		/// runs on every explicit dispose, and exceptions it throws are ignored.
		/// </summary>
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				if (disposing) Close();
			}
			catch
			{
				// ignore.
			}
			// This passes the disposing flag on, so the finalizer path skips managed cleanup.
			base.Dispose(disposing);
			// After an explicit dispose, this keeps the finalizer from running Close a second
			// time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases any resources associated with this command.
		/// </summary>
		protected virtual void Close()
		{
		}
	}
}
