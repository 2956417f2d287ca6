/*
 * Abstract ADO.NET connection that borrows its session from ConnectionPoolManager. Open puts the
 * session properties, the log handler and a custom log object into Context. It then acquires a
 * PooledConnection for ConnectionKey and passes this object to the session when a status callback
 * is set. Close hands the session back to the pool. Execute and Flush call BeginTransaction and
 * EndTransaction on that session and require an open state. Log messages arriving through ILogSink
 * go to LogHandler, and status messages arriving through IStatusListener go to StatusCallback.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace QueryEngine
{
    abstract class ConnectionBase : DbConnection, ILogSink, IStatusListener
    {

        public delegate void LogEventHandler(object sender, LogEventArgs e);
        /// <summary>
        /// When set before Open, it is passed into Context under "_logsinkevent", and it also
        /// receives every message that arrives through ILogSink.a.
        /// </summary>
        internal LogEventHandler LogHandler;

        internal object CustomLog;
        /// <summary>
        /// Invoked late-bound through DynamicInvoke with (this, StatusMessage), so its signature
        /// must accept those two arguments or each status message throws.
        /// </summary>
        internal Delegate StatusCallback;
        /// <summary>
        /// The four standard metadata collection names defined by MetaDataCollectionNames.
        /// </summary>
        private static string[] BuiltInCollections = new string[]
        {
            MetaDataCollectionNames.DataSourceInformation,
            MetaDataCollectionNames.ConnectionProperties,
            MetaDataCollectionNames.Restrictions,
            MetaDataCollectionNames.MetaDataCollections
        };

        private PooledConnection reservedSession;

        internal PooledConnection Session;
        internal string ConnectionKey;
        internal ConnectionContext3 Context = null;
        internal abstract DbConnectionStringBuilder GetConnectionStringBuilder();
        internal abstract DataConnection GetSessionInfo();

        private Hashtable items = new Hashtable();

        /// <summary>
        /// Create a new, blank <see cref="ConnectionBase"/>.
        /// </summary>
        public ConnectionBase()
        {
            this.Context = new ConnectionContext3();
        }

        /// <summary>
        /// Finalizes this connection by calling Dispose.
        /// </summary>
        ~ConnectionBase()
        {
            try
            {
                // Any exception from disposal is swallowed so it cannot escape the finalizer.
                this.Dispose(true);
            }
            catch
            {
            }
        }

        protected sealed override void Dispose(bool disposing)
        {
            try
            {
                // Close errors are swallowed so that base disposal and SuppressFinalize still run.
                this.Close();
            }
            catch
            {
            }
            base.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Opens a database connection with the current property settings.
        /// </summary>
        public override void Open()
        {

            if (this.Session != null)
            {
                // While a session is still held, each key and its value from properties.g are
                // passed to Context.R before AcquireConnection below receives Context.
                for (var iter = this.Session.properties.F(); iter.NN(); )
                {
                    var key = (string)iter.NP();
                    this.Context.R(key, this.Session.properties.g(key));
                }
            }

            if (this.LogHandler != null)
            {
                this.Context.R("_logsinkevent", this.LogHandler);
            }
            if (this.CustomLog != null)
            {
                this.Context.R("CustomizedLog", this.CustomLog);
            }
            // The pool result is cast to PooledConnection, and any other type raises
            // InvalidCastException.
            this.Session = (PooledConnection)ConnectionPoolManager.GetInstance().AcquireConnection(ProviderInfo.EditionName, this.ConnectionKey, this.Context);
            if (this.StatusCallback != null)
            {
                // Passes this object, which implements IStatusListener, to the session, and only
                // when a callback exists.
                this.Session.SetEventHandler(this);
            }
            if (this.Session.GetPoolEntry() != null)
            {
                // Hands the derived class's connection-string builder to the pool entry, when
                // there is one.
                this.Session.GetPoolEntry().g(this.GetConnectionStringBuilder());
            }
        }

        public override void Close()
        {
            if (reservedSession != null)
            {
                reservedSession = null;
            }
            // A second Close finds both fields null and does nothing.
            if (this.Session != null)
            {
                ConnectionPoolManager.GetInstance().ReleaseConnection(this.Session);
                this.Session = null;
            }
        }

        public virtual void Execute()
        {
            try
            {
                if (this.State != System.Data.ConnectionState.Open)
                {
                    // Any exception, this one included, goes through ErrorHelper.U before being
                    // rethrown.
                    throw ErrorHelper.n(201, ErrorHelper.R("Cannot execute a command on a closed connection.", new object[0]), new object[0]);
                }
                // Pairs with Flush, which calls EndTransaction on the same session.
                this.Session.BeginTransaction();
            }
            catch (Exception ex)
            {
                throw ErrorHelper.U(ex);
            }
        }

        public virtual void Flush()
        {
            try
            {
                if (this.State != System.Data.ConnectionState.Open)
                {
                    throw ErrorHelper.n(201, ErrorHelper.R("Cannot execute a command on a closed connection.", new object[0]), new object[0]);
                }
                this.Session.EndTransaction();
            }
            catch (Exception ex)
            {
                throw ErrorHelper.U(ex);
            }
        }

        internal virtual void OnOpened()
        {
        }

        void ILogSink.a(string message, int level)
        {
            if (LogHandler != null)
            {
                // Note the argument order: LogEventArgs takes the level first, then the message,
                // with this connection as sender.
                LogHandler(this, new LogEventArgs(level, message));
            }
        }




        void IStatusListener.qm(StatusMessage a)
        {
            if (StatusCallback != null)
            {
                // DynamicInvoke wraps any exception thrown by the callback in a
                // TargetInvocationException.
                this.StatusCallback.DynamicInvoke(this, a);


            }
        }
    }






}
