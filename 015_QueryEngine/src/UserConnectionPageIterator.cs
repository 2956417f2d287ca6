/*
 * Reads pages through a user connection while bounding how many reads run at once. Each read takes
 * a permit from a semaphore shared per connection and request key, then claims a numbered slot
 * from the connection's IteratorSlots and passes that number to the reader as iterator@key. Fetch
 * acquires both and GetFetched drains the reader and gives both back, so the two calls must be
 * paired in that order. The static maps are shared by all instances, and ResetConnection and
 * DisposeIterator drop semaphores so later reads get fresh ones.
 */
namespace QueryEngine
{
    using System;
    using System.Threading;

    internal sealed class UserConnectionPageIterator : StoreOperation
    {
        /// <summary>
        /// One slot list per resolved connection name, shared by all request keys of that
        /// connection.
        /// </summary>
        private static AliasMap<string, IteratorSlots> connectionIterators = new
               AliasMap<string, IteratorSlots>();
        /// <summary>
        /// Keyed as connection name, colon, request key; each semaphore caps concurrent reads for
        /// that pair.
        /// </summary>
        private static AliasMap<string, Semaphore> semaphores = new
               AliasMap<string, Semaphore>();

        private IStatementVisitor visitor;
        private PageReader reader;
        private String key;
        private int itNb;
        private Semaphore itSema;

        public UserConnectionPageIterator(ExtensionColumnReader columnReader, IDocumentNode node,
               Object argument, ConnectionParams parameters, DbCommandRequest request,
               IStatementVisitor visitor)
            : base(columnReader, node, argument, parameters)
        {
            this.visitor = visitor;
            if (request != null)
            {
                this.key = request.GetKey();
            }
            else
            {
                // Without a request the key is empty, so all such reads on a connection share the
                // "name:" semaphore.
                this.key = "";
            }
        }

        public override void Fetch()
        {
            this.itNb = AcquireIterator((IConnectionContext)this.context, this.key,
                   out this.itSema);
            // If building the reader fails, the catch returns the slot and permit taken above
            // before rethrowing, since they would otherwise stay held.
            try
            {
            ExtensionColumnRow request = null;
            ConnectionParams param = null;
            if (this.argument is string)
            {
                request = PageFactory.ParseRequest((string)this.argument);
            }
            // Parameters are prepared only when there is a parsed request or a statement builder;
            // otherwise param stays null and no reader is made.
            if (request != null || this.argument is IStatementBuilder)
            {
                param = this.parameters;
                if (param == null)
                {
                    param = new ConnectionParams();
                }
                // The claimed slot number reaches the reader under iterator@key, for example "0"
                // for the first slot.
                param.Add("iterator@key", this.itNb.ToString());
            }
            if (this.argument is IStatementBuilder)
            {
                this.reader = PageFactory.CreateBatchReader(this.dispatcher,
                        (IStatementBuilder)this.argument, param, this.visitor);
            }
            else if (request != null)
            {
                this.reader = PageFactory.CreateReader(this.dispatcher, request, param,
                        this.visitor);
            }

            if (this.reader != null)
            {
                // Fetch size comes from the RetrieveCount setting, with 5000 as the default passed
                // to GetInt.
                this.reader.SetFetchSize(GetContext().GetInt(SettingKey.RetrieveCount, 5000));
                this.reader.SetStartRow(1);
                this.reader.SetEndRow(-1);
                if (this.visitor is IIndexSetter)
                {
                    this.reader.Attach((IIndexSetter)this.visitor);
                }
            }
            }
            catch
            {
                ReleaseIterator((IConnectionContext)this.context, this.key, this.itNb, this.itSema);
                throw;
            }
        }

        public override ValueList<IEntry> GetFetched()
        {
            ValueList<IEntry> response;
            try
            {
                ValueList<IEntry> lst = new ValueList<IEntry>();
                if (this.reader == null)
                {
                    response = lst;
                }
                else
                {
                    while (!this.reader.IsStop() && this.reader.MoveNext(-1))
                    {
                        lst.Add(this.reader.Clone());
                    }
                    response = lst;
                }
            }
            finally
            {
                // Release runs in finally, so the slot and permit are returned even when reading
                // throws.
                ReleaseIterator((IConnectionContext)this.context, this.key, this.itNb, this.itSema);
            }
            return response;
        }

        public static ValueList<string> GetIteratorKeys(IConnectionContext connection)
        {
            // Throws when _userconnection does not resolve. A connection with no slot list yet
            // yields an empty list.
            String connectionName = connection.ResolveConnection("_userconnection");
            if (StringHelper.IsNullOrEmpty(connectionName))
            {
                throw ErrorFactory.Create("CoreException",
                       "Unknown connection: _userconnection is not defined");
            }

            lock (connectionIterators)
            {
                if (connectionIterators.ContainsKey(connectionName))
                {
                    // The returned numbers are free slots, now reserved until DisposeIterator
                    // makes them free again.
                    return connectionIterators.Get(connectionName).GetCompletedKeys();
                }
            }
            return new ValueList<string>();
        }

        private static int GetMaximumIterators(IConnectionContext connection)
        {
            // MaxThreads sets the permit count. 5 is the default passed to ToInt and is also used
            // if ToInt throws a ConnectionException.
            int max = 5;
            String value = connection.ResolveConnection("MaxThreads");
            try
            {
                max = StringHelper.ToInt(value, 5);
            }
            catch (ConnectionException)
            {
                max = 5;
            }
            return max;
        }

        private static int AcquireIterator(IConnectionContext connection, String key,
               out Semaphore sema)
        {
            int itNb = 0;
            sema = null;
            String connectionName = connection.ResolveConnection("_userconnection");
            if (StringHelper.IsNullOrEmpty(connectionName))
            {
                throw ErrorFactory.Create("rsb:pageresult:acquire page",
                       "Unknown connection: _userconnection is not defined");
            }

            String semaName = connectionName + ":" + key;
            lock (semaphores)
            {
                // The permit count is read only when the semaphore is created, so a changed
                // MaxThreads applies only once a reset or dispose removes the old one. With
                // MaxThreads 3, the fourth concurrent read on the same pair waits.
                if (!semaphores.ContainsKey(semaName))
                {
                    int max = GetMaximumIterators(connection);
                    sema = new Semaphore(max, max);
                    semaphores.Add(semaName, sema);
                }
                else
                {
                    sema = semaphores.Get(semaName);
                }
            }

            IteratorSlots iterators = null;
            lock (connectionIterators)
            {
                if (!connectionIterators.ContainsKey(connectionName))
                {
                    iterators = new IteratorSlots();
                    connectionIterators.Add(connectionName, iterators);
                }
                else
                {
                    iterators = connectionIterators.Get(connectionName);
                }
            }

            try
            {
                // Waits up to 120000 ms, which is two minutes. The timeout error is thrown inside
                // the try, so callers see it wrapped as a failure to acquire.
                if (!sema.WaitOne(120000))
                {
                    throw ErrorFactory.Create("rsb:iterator",
                           "Timeout when acquiring iterator semaphore.");
                }
            }
            catch (Exception ex)
            {
                throw ErrorFactory.CreateWithCause("rsb:iterator", "Failed to acquire iterator " +
                        "semaphore.", ex);
            }

            // A slot is claimed only after a permit is held.
            itNb = iterators.Claim();

            return itNb;
        }

        private static void ReleaseIterator(IConnectionContext connection, String key,
               int itNb, Semaphore acquired)
        {
            Semaphore sema = null;
            String connectionName = connection.ResolveConnection("_userconnection");
            String semaName = connectionName + ":" + key;
            lock (semaphores)
            {
                // Only the semaphore this iterator took is released, never a newer one made
                // after a reset.
                if (semaphores.ContainsKey(semaName) && semaphores.Get(semaName) == acquired)
                {
                    sema = acquired;
                }
            }

            // The slot is freed before the permit is returned, so a thread woken by the permit can
            // find that slot free.
            lock (connectionIterators)
            {
                if (connectionIterators.ContainsKey(connectionName))
                {
                    IteratorSlots iterators = connectionIterators.Get(connectionName);
                    iterators.Release(itNb);
                }
            }

            if (sema != null)
            {
                // The permit is returned only if the semaphore still exists; after a reset or
                // dispose the old object is no longer in the map, or replaced, and is not released.
                sema.Release(1);
            }
        }

        public static void ResetConnection(IConnectionContext connection)
        {
            String connectionName = connection.ResolveConnection("_userconnection");

            // Every semaphore whose name starts with this connection's name and a colon is
            // removed, so the next read on each key creates a new one with the current MaxThreads.
            lock (semaphores)
            {
                IValueHolder node = semaphores.GetKeyEnumerator();
                while (node.MoveNext())
                {
                    String key = (String)node.GetValue();
                    if (key.StartsWith(connectionName + ":"))
                    {
                        semaphores.Remove(key);
                    }
                }
            }

            // Only the matching connection's slots are reset; the entry itself stays in the map.
            lock (connectionIterators)
            {
                IValueHolder node = connectionIterators.GetKeyEnumerator();
                while (node.MoveNext())
                {
                    String key = (String)node.GetValue();
                    if (key == connectionName)
                    {
                        IteratorSlots iterators = connectionIterators.Get(key);
                        iterators.Reset();
                    }
                }
            }
        }

        public static void DisposeIterator(IConnectionContext connection, String key)
        {
            String connectionName = connection.ResolveConnection("_userconnection");
            String semaName = connectionName + ":" + key;

            // Only this key's semaphore is dropped, but MakeAvailable frees the reserved slots of
            // the whole connection, including those reported for other keys.
            lock (semaphores)
            {
                if (semaphores.ContainsKey(semaName))
                {
                    semaphores.Remove(semaName);
                }
            }

            lock (connectionIterators)
            {
                if (connectionIterators.ContainsKey(connectionName))
                {
                    connectionIterators.Get(connectionName).MakeAvailable();
                }
            }
        }
    }
}
