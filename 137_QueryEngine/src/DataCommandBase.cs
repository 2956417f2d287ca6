using System;
using System.Data.Common;

namespace QueryEngine
{
    /// <summary>
    /// Represent a SQL statement; to be used with a <see cref="ConnectionBase"/>.
    /// </summary>
    abstract class DataCommandBase : DbCommand
    {
        /// <summary>
        /// Factory members each subclass supplies for parameters, plans and result sets.
        /// </summary>
        internal abstract CommandParameter CreateParameter(string p0);

        internal abstract ExecutionContext CreatePlan();

        internal abstract QueryCommandBase CreateResultSet();

        /// <summary>
        /// Finalizes this command by calling Dispose.
        /// </summary>
        ~DataCommandBase()
        {
            // Exceptions are swallowed because one thrown from a finalizer would end the process.
            try
            {
                this.Dispose(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Managed cleanup runs only when disposing, and base disposal gets the same flag; a
        /// failing ReleaseResources is ignored.
        /// </summary>
        protected sealed override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                catch
                {
                }
            }
            base.Dispose(disposing);
            // Suppressing finalization here stops the finalizer from disposing a second time.
            GC.SuppressFinalize(this);
        }
        protected virtual void ReleaseResources()
        {
        }
    }
}
