/*
 * Abstract DbCommand base that declares the provider hooks: parameter cache, SQL parser lookup,
 * statement and context variables. Its sealed Dispose routes disposal through an overridable
 * Close.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace ConnectionProperties {
    public abstract class CommandBase : DbCommand {
        internal DbDataReader ActiveReader;

        internal abstract ParameterCache DeriveParameters();

        internal abstract SqlParser GetSqlParser(string commandText);

        internal abstract AdoStatement GetCDataStatement();

        internal abstract Hashtable GetContextVariables();

        /// <summary>
        /// On the finalizer path Dispose(false) skips Close, and any exception is swallowed so
        /// finalization never throws.
        /// </summary>
        ~CommandBase() {
            try { Dispose(false); }
            catch { }
        }

        protected sealed override void Dispose(bool disposing) {
            try { if (disposing) Close(); }
            catch { }
            // Passes the caller's flag on, so the finalizer path skips managed disposal of the
            // base component.
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }

        protected virtual void Close() { }

        protected CommandBase() { }
    }
}
