/*
 * Abstract DbCommand base that declares the internal hooks a provider command must supply and
 * routes finalization and disposal through Close, discarding any exception Close throws.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace App.Interop
{
    public abstract class ProviderCommandBase : DbCommand
    {
        internal DbDataReader reader;

        internal abstract ParameterSet DeriveParameters();

        internal abstract IQueryContext GetSqlParser(string b);

        internal abstract EvdeFenStatement GetEvdeFenStatement();

        internal abstract Hashtable GetContextVariables();

        /// <summary>
        /// The finalizer passes true, not false, so finalization and explicit disposal take the
        /// same path.
        /// </summary>
        ~ProviderCommandBase()
        {
            try
            {
                Dispose(disposing: true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sealed, so subclasses adjust cleanup only by overriding Close.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                Close();
            }
            catch (Exception)
            {
            }

            base.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Close()
        {
        }
    }
}
