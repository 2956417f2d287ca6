using System;
using System.Data.Common;


namespace DataProviderCore
{
	public abstract class DataCommandBase : System.Data.Common.DbCommand
	{
        internal DbDataReader reader;

		/// <summary>
		/// The finalizer swallows every exception, because an exception escaping a finalizer ends
		/// the process.
		/// </summary>
		~DataCommandBase()
		{
			try
			{
				Dispose(false);
			}
			catch
			{
			}
		}

        /// <summary>
        /// Sealed so every explicit disposal runs Close first; the finalizer skips it. Failures in
        /// Close are ignored so base disposal and finalizer suppression still happen.
        /// </summary>
        protected sealed override void Dispose(bool b)
		{
			if (b)
			{
				try
				{
					Close();
				}
				catch
				{
				}
			}
            base.Dispose(b);
            // Suppressing finalization after explicit disposal stops the finalizer from closing
            // the command a second time.
            System.GC.SuppressFinalize(this);
		}

		protected virtual void Close()
		{
		}

        internal abstract ParameterSet DeriveParameters();

        internal abstract SqlParser GetSqlParser(string schema);

        internal abstract ProviderStatement GetEvdeFenStatement();

        internal abstract System.Collections.Hashtable GetContextVariables();
	}
}
