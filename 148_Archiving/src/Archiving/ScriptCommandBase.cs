using System;
using System.Collections;
using System.Data.Common;

namespace Archiving {
    /// <summary>
    /// The base for the connector's commands. Disposal routes through Close, which subclasses
    /// override to release their own resources.
    /// </summary>
    public abstract class ScriptCommandBase : System.Data.Common.DbCommand {
        internal System.Data.Common.DbDataReader DataReader;
        internal abstract CommandParameterList DeriveParameters();
        internal abstract SqlStatement GetSqlParser(string p0);
        internal abstract CacheStatementBase GetEvdeFenStatement();
        internal abstract System.Collections.Hashtable GetContextVariables();
        
        /// <summary>
        /// The finalizer swallows every exception, because an exception thrown on the finalizer
        /// thread would end the process.
        /// </summary>
        ~ScriptCommandBase() {
            try {
                Dispose(false);
            } catch {}
        }
        
        /// <summary>
        /// Sealed so that cleanup always runs through Close. Close runs only when disposing, the
        /// argument is passed on to the base, and finalization is suppressed, so a command that
        /// has been disposed is not finalized again.
        /// </summary>
        protected override sealed void Dispose(bool disposing) {
            try {
                if (disposing) Close();
            } catch {}
            base.Dispose(disposing);
            System.GC.SuppressFinalize((object)this);
        }
        
        protected virtual void Close() {
        }
        
        protected ScriptCommandBase() : base()
        {
        }
    }
}
