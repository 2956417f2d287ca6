/*
 * Limits how many readers may run at once for each connection and options key, using process-wide
 * semaphores keyed "connection:key" and one counter per connection that supplies an iterator id.
 * ExecuteWithRetry takes a slot, waiting up to two minutes, then builds a DataReader with the id
 * stored under "iterator@key". ExecuteForResultWithRetry collects the rows, and Finish may run as
 * well; whichever runs first hands the slot back, guarded by the released flag. The static remove
 * methods drop registered semaphores, so the next acquire creates a fresh one with a full count.
 */
using System;
using System.Threading;

namespace QueryRewriting
{
    internal sealed class ReaderIterator : SyncOperationBase
    {
        /// <summary>
        /// Passed to reader creation, and also registered on the reader when it implements
        /// IRowsListener.
        /// </summary>
        private IPageSlot pageSlot;

        private DataReader reader;

        /// <summary>
        /// Set to "" when options is null, so all such iterators on one connection share the
        /// semaphore key "connection:".
        /// </summary>
        private string key;

        /// <summary>
        /// Value taken from the connection's counter after the slot is acquired, and passed back to
        /// that counter on release.
        /// </summary>
        private int iteratorKey;

        private System.Threading.Semaphore iteratorSemaphore;

        /// <summary>
        /// Set to true before releasing, so the collect path and Finish together release at most
        /// once per acquire.
        /// </summary>
        private bool released;

        /// <summary>
        /// Static and shared by every instance; keyed by connection alone and locked on itself.
        /// </summary>
        private static LookupTable<string, ConnectionCounter> counters = new LookupTable<string, ConnectionCounter>();

        /// <summary>
        /// Static and shared by every instance; keyed "connection:key" and locked on itself,
        /// separately from counters.
        /// </summary>
        private static LookupTable<string, System.Threading.Semaphore> semaphores = new LookupTable<string, System.Threading.Semaphore>();

        public ReaderIterator(
            QueryFactory factory, 
            IFileSystemView fileSystem, 
            object source, 
            ColumnEncodings encodings, 
            IOptions options, 
            IPageSlot slot)
                : base(factory, fileSystem, source, encodings)
        {
            this.pageSlot = slot;
            if (options != null)
            {
                key = options.E();
            }
            else
            {
                key = "";
            }
        }

        public override void ExecuteWithRetry()
        {
            // Runs before any reader exists, and throws if _userconnection is undefined or no slot
            // frees up in time.
            iteratorKey = ReaderIterator.AcquireIterator(Context, key, this.GetMaxThreads(), out iteratorSemaphore);
            released = false;
            ConfigEntry entry = null;
            ColumnEncodings options = null;
            if(Source is String)
            {
                entry = Host.E((String)Source);
            }
            // Encodings are only prepared when a reader will be built, which means either a string
            // source that resolved to an entry or a path provider.
            if (entry != null || Source is IPathProvider)
            {
                options = base.Options;
                // Base options may be null; a new ColumnEncodings then carries the id.
                if (options == null)
                {
                    options = new ColumnEncodings();
                }
                options.u("iterator@key", iteratorKey+"");
            }
            if (Source is IPathProvider)
            {
                reader = Host.B(base.Target, (IPathProvider)Source, options, pageSlot);
            }
            else
            {
                // When the source is neither a path provider nor a string that resolves, reader
                // stays null and ExecuteForResultWithRetry returns an empty list.
                if(entry != null)
                {
                    reader = Host.N(base.Target, entry, options, pageSlot);
                }
            }
            if (reader != null)
            {
                // Page size comes from the context flag and falls back to 5000 when it is not set.
                reader.C(GetContext().dl(ConnectionFlag.IteratorPageSize, 5000));
                reader.G(1);
                reader.D(-1);
                if(pageSlot is IRowsListener)
                {
                    reader.i((IRowsListener)pageSlot);
                }
            }
        }

        public override ValueList<IStringList> ExecuteForResultWithRetry()
        {
            try
            {
                ValueList<IStringList> rows = new ValueList<IStringList>();
                if (reader == null)
                {
                    return rows;
                }
                // The loop stops as soon as reader.u() returns true or reader.x(-1) returns false;
                // each pass adds reader.s().
                while (!reader.u() && reader.x(-1))
                {
                    rows.Add(reader.s());
                }
                return rows;
            }
            finally
            {
                // Runs even when reading throws, so the semaphore slot is not kept.
                if (!released)
                {
                    released = true;
                    ReaderIterator.ReleaseIterator(Context, key, iteratorKey, iteratorSemaphore);
                }
            }
        }

        public override void Finish()
        {
            // A CodedException from closing the reader or from releasing is swallowed, so Finish
            // does not throw it.
            try{
                try
                {
                    if (reader != null && !reader.u())
                    {
                        reader.Y(new sTl(null));
                    }
                }
                finally
                {
                    // Finish may run after the rows were collected; the flag keeps the same slot
                    // from being released a second time.
                    if (!released)
                    {
                        released = true;
                        ReleaseIterator(Context, key, iteratorKey, iteratorSemaphore);
                    }
                }
            }catch(CodedException) 
            {
                //ignore it
            }
        }

        public static ValueList<string> ListIterators(ConfigReader a)
        {
            String connection = a.ym("_userconnection");
            if (StringUtil.uu(connection))
            {
                // Same check as AcquireIterator: an undefined _userconnection is an error, not an
                // empty result.
                throw CacheErrorFactory.W(ErrorCode.D, "Unknown connection: _userconnection is not defined", new object[0]);
            }
            lock(counters)
            {
                if (counters.ContainsKey(connection))
                {
                    return counters.t(connection).N();
                }
            }
            // A connection with no counter yet gives an empty list.
            return new ValueList<string>();
        }

        private int GetMaxThreads()
        {
            // A statement on the target decides the count as it stands; only the MaxThreads
            // setting is raised to at least 1, so "0" or "-3" gives 1.
            System.Object statementObject = Target.HV("statement");
            if (statementObject != null)
            {
                ISqlContext statement = (ISqlContext)statementObject;
                return statement.pf().M();
            }
            string maxThreads = Context.ym("MaxThreads");
            return Math.Max(StringUtil.nb(maxThreads, 5), 1);
        }

        private static int AcquireIterator(ConfigReader context, string name, int maxCount,
            out System.Threading.Semaphore semaphore)
        {
            int result = 0;
            semaphore = null;
            string connection = context.ym("_userconnection");
            if (StringUtil.uu(connection))
            {
                throw CacheErrorFactory.W(ErrorCode.D, "Unknown connection: _userconnection is not defined", new object[0]);
            }
            // For example, connection "db1" and key "" give "db1:".
            string semaphoreKey = connection + ":" + name;
            lock (semaphores)
            {
                if(!semaphores.ContainsKey(semaphoreKey))
                {
                    // maxCount only applies when the semaphore is first made; later callers with
                    // another count reuse the existing one.
                    semaphore = new System.Threading.Semaphore(maxCount, maxCount);
                    semaphores.j(semaphoreKey, semaphore);
                }
                else
                {
                    semaphore = semaphores.t(semaphoreKey);
                }
            }
            ConnectionCounter counter = null;
            lock (counters) 
            {
                if (!counters.ContainsKey(connection))
                {
                    counter = new ConnectionCounter();
                    counters.j(connection, counter);
                }
                else 
                {
                    counter = counters.t(connection); 
                }
            }
            try
            {
                // 120 * 1000 ms is two minutes. The timeout error thrown here is caught below and
                // wrapped again as a failure to acquire.
                if(!semaphore.WaitOne(120 * 1000))
                {
                    throw CacheErrorFactory.W(ErrorCode.D, "Timeout when acquiring iterator semaphore.", new object[0]);
                }
            }
            catch (System.Exception ex)
            {
                throw CacheErrorFactory.t(ErrorCode.D, ex, "Failed to acquire iterator semaphore.", new object[0]);
            }
            // Reached only after a slot is held.
            result = counter.t();
            return result;
        }

        private static void ReleaseIterator(ConfigReader context, string name, int id,
            System.Threading.Semaphore acquired)
        {
            System.Threading.Semaphore semaphore = null;
            // Unlike acquire, an empty connection is not rejected here; it simply forms the key
            // ":name".
            string connection = context.ym("_userconnection");
            string semaphoreKey = connection + ":" + name;
            lock (semaphores)
            {
                // Only the semaphore this iterator took is released, never a newer one made after a remove.
                if (semaphores.ContainsKey(semaphoreKey) && semaphores.t(semaphoreKey) == acquired)
                {
                    semaphore = acquired;

                }
            }
            // The counter is told about the id even when no semaphore slot is given back.
            lock (counters)
            {
                if (counters.ContainsKey(connection))
                {
                    ConnectionCounter counter = counters.t(connection);
                    counter.t(id);
                }
            }
            if (semaphore != null)
            {
                // Released outside both locks; if the entry was removed or replaced meanwhile, no slot is
                // given back.
                semaphore.Release(1);
            }
        }

        public static void RemoveAllForConnection(ConfigReader context)
        {
            string connection = context.ym("_userconnection");
            lock (semaphores)
            {
                IStreamSource semaphoreKeys = semaphores.Jn();

                while (semaphoreKeys.cb())
                {
                    string entryKey = (String)semaphoreKeys.cI();

                    // The ":" in the prefix keeps connection "db1" from matching keys of "db10".
                    if (entryKey.StartsWith(connection + ":"))
                    {
                        semaphores.v(entryKey);
                    }
                }
            }
            lock (counters)
            {
                IStreamSource counterKeys = counters.Jn();
                while (counterKeys.cb())
                {
                    string entryKey = (String)counterKeys.cI();
                    // Counters are keyed by connection alone, so only that exact key matches.
                    if (entryKey == connection)
                    {
                        ConnectionCounter counter = counters.t(entryKey);
                        counter.r();
                    }
                }
            }
        }

        /// <summary>
        /// Drops the semaphore for one key. Iterators already holding the old one keep their
        /// reference, but ReleaseIterator then finds no match and gives nothing back, while the
        /// next acquire starts a new semaphore with its full count.
        /// </summary>
        public static void RemoveIterator(ConfigReader context, string name)
        {
            string connection = context.ym("_userconnection");
            string semaphoreKey = connection + ":" + name;
            lock (semaphores)
            {
                if (semaphores.ContainsKey(semaphoreKey))
                {
                    semaphores.v(semaphoreKey);
                }
            }
            lock(counters)
            {
                if (counters.ContainsKey(connection))
                {
                    counters.t(connection).u();
                }
            }
        }
    }
}
