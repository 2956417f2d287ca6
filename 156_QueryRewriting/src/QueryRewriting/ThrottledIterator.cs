using System;

namespace QueryRewriting
{
    /// <summary>
    /// Caps concurrent reads per connection and read type with a shared semaphore, and hands each
    /// read a slot number from a per-connection table.
    /// </summary>
    internal sealed class ThrottledIterator : ScriptOperationBase
    {
        private int Z_queueIndex;
        private string Z_queueType;
        private bool Z_released;
        private System.Threading.Semaphore Z_semaphore;

        /// <summary>
        /// Shared across all instances and guarded by locking the dictionary itself; semaphores are
        /// keyed "connection:type", slot tables by connection name only.
        /// </summary>
        private static PropertyDictionary<string, SlotTable> Z_allQueues = new PropertyDictionary<string, SlotTable>();
        private static PropertyDictionary<string, System.Threading.Semaphore> Z_semaphores =
            new PropertyDictionary<string, System.Threading.Semaphore>();
        private DataCommand Z_enumerator;

        private IEventSink2 Z_concurrency;
        public ThrottledIterator(ScriptRepository p_record,
                   RequestContext p_context,
                   Object p_entity,
                   FPS p_conditions,
                   ConnectionSource p_queueType,
                   IEventSink2 p_concurrency)
            : base(p_record,
                    p_context,
                    p_entity,
                    p_conditions)
        {
            Z_concurrency = p_concurrency;
            if (p_queueType != null)
            {
                Z_queueType = p_queueType.V();
            }
            else
            {
                // A null type still yields a usable key such as "conn:", shared by every read
                // without a type.
                Z_queueType = "";
            }
        }

        public override void Prepare()
        {
            // The slot is taken before the reader is built, so this call may block for up to two
            // minutes when the connection is at its limit.
            Z_queueIndex = AcquireSlot(Database, Z_queueType, out Z_semaphore);
            Z_released = false;
            ObjectInfo l_accessor = null;
            FPS l_conditions = null;
            if (Argument is string)
                l_accessor = Owner.ResolveFile((string)Argument);
            if (l_accessor != null || Argument is IKeyProvider2)
            {
                l_conditions = Options;
                if (l_conditions == null)
                    l_conditions = new FPS();
                // The slot number travels to the reader in its options; a null options object is
                // replaced so the key is never dropped.
                l_conditions.b("iterator@key", Z_queueIndex.ToString());
            }
            if (Argument is IKeyProvider2)
                Z_enumerator = Owner.CreateReaderFromSource(Connection, (IKeyProvider2)Argument, l_conditions, Z_concurrency);
            else if (l_accessor != null)
                Z_enumerator = Owner.CreateReader(Connection,
                                 l_accessor, l_conditions, Z_concurrency);
            if (Z_enumerator != null)
            {
                Z_enumerator.A(GetDatabase().Pr(OptionKey.IteratorTimeout, 5000));
                Z_enumerator.b(1);
                Z_enumerator.U(-1);
                if (Z_concurrency is IDepthSetter)
                {
                    Z_enumerator.Y((IDepthSetter)Z_concurrency);
                }
            }
        }

        /// <summary>
        /// Whatever happens while reading, the finally block gives the slot back, including when no
        /// reader was created.
        /// </summary>
        public override ResultList<ResultRow> ReadAll()
        {
            try
            {
                ResultList<ResultRow> l_result = new ResultList<ResultRow>();
                if (Z_enumerator == null)
                    return l_result;
                // Stops as soon as the reader reports it is finished or has no next row, so an
                // empty source returns an empty list.
                while (!Z_enumerator.U() && Z_enumerator.N(-1))
                {
                    l_result.Add(Z_enumerator.N());
                }
                return l_result;
            }
            finally
            {
                if (!Z_released)
                {
                    Z_released = true;
                    ReleaseSlot(Database, Z_queueType, Z_queueIndex, Z_semaphore);
                }
            }
        }

        /// <summary>
        /// Cancels a reader still in progress, then frees the slot; a LogException from either step
        /// is swallowed so flushing never throws it.
        /// </summary>
        public override void Flush()
        {
            DataCommand l_enumerator = Z_enumerator;
            try
            {
                try
                {
                    if (l_enumerator != null && !l_enumerator.U())
                    {
                        l_enumerator.l(new CancelledException(null));
                    }
                }
                finally
                {
                    // The flag keeps a slot already given back by ReadAll from being released again.
                    if (!Z_released)
                    {
                        Z_released = true;
                        ReleaseSlot(Database, Z_queueType, Z_queueIndex, Z_semaphore);
                    }
                }
            }
            catch (LogException)
            {
            }
        }

        /// <summary>
        /// Returns the active slots for the caller's connection, or an empty list when that
        /// connection has never acquired one.
        /// </summary>
        public static ResultList<String> ListIteratorKeys(IConnectionHost p_context)
        {
            PropertyDictionary<string, SlotTable> l_semaphores = Z_allQueues;
            string l_connectionName = p_context.rx("_userconnection");
            if (StringUtil2.CZ(l_connectionName))
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InternalError, "Unknown connection: _userconnection is not defined", new object[0]);
            lock (l_semaphores)
            {
                if (l_semaphores.ContainsKey(l_connectionName))
                {
                    return l_semaphores.Y(l_connectionName).ListActive();
                }
            }
            return new ResultList<string>();
        }

        /// <summary>
        /// Reads the MaxThreads setting, falling back to 5 and never going below 1; for example "0"
        /// gives 1.
        /// </summary>
        private static int GetMaxThreads(IConnectionHost p_vM)
        {
            int l_result = 5;
            string l_value = p_vM.rx("MaxThreads");
            try
            {
                l_result = Math.Max(StringUtil2.uB(l_value, 5), 1);
            }
            catch (LogException)
            {
                l_result = 5;
            }
            return l_result;
        }
        
        private static int AcquireSlot(IConnectionHost p_vM, string p_type, out System.Threading.Semaphore l_semaphore)
        {
            int l_result = 0;
            l_semaphore = null;
            string l_connectionName = p_vM.rx("_userconnection");
            if (StringUtil2.CZ(l_connectionName))
                throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InternalError, "Unknown connection: _userconnection is not defined", new object[0]);
            // The limit applies per connection and read type together, e.g. "db1:report" and
            // "db1:load" each get their own semaphore.
            string l_key = l_connectionName + ":" + p_type;
            lock (Z_semaphores)
            {
                if (!Z_semaphores.ContainsKey(l_key))
                {
                    // The limit is read only when the semaphore is first created, so later changes
                    // to MaxThreads do not affect an existing key.
                    int l_maxThreads = GetMaxThreads(p_vM);
                    l_semaphore = new System.Threading.Semaphore(l_maxThreads, l_maxThreads);
                    Z_semaphores.W(l_key, l_semaphore);
                }
                else
                {
                    l_semaphore = Z_semaphores.Y(l_key);
                }
            }
            // The two dictionaries are locked one after the other, never nested, so no lock order
            // between them is needed.
            SlotTable l_semaphores = null;
            lock (Z_allQueues)
            {
                if (!Z_allQueues.ContainsKey(l_connectionName))
                {
                    l_semaphores = new SlotTable();
                    Z_allQueues.W(l_connectionName, l_semaphores);
                }
                else
                {
                    l_semaphores = Z_allQueues.Y(l_connectionName);
                }
            }
            try
            {
                // Waiting happens outside both locks so a blocked read does not stop others from
                // acquiring or releasing.
                if (!l_semaphore.WaitOne(1000 * 120)) // 2 minutes
                {
                    throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InternalError, "Timeout when acquiring iterator semaphore.", new object[0]);
                }
            }
            catch (Exception e)
            {
                throw SqlExceptionFactory.WrapException(ErrorCode.InternalError, e, "Failed to acquire iterator semaphore.", new object[0]);
            }
            l_result = l_semaphores.Acquire();
            return l_result;
        }

        /// <summary>
        /// Releasing a key that was removed or replaced meanwhile only retires the slot number and
        /// skips the semaphore release.
        /// </summary>
        private static void ReleaseSlot(IConnectionHost p_vM, string p_type, int p_thread, System.Threading.Semaphore p_acquired)
        {
            System.Threading.Semaphore l_semaphore = null;
            string l_connectionName = p_vM.rx("_userconnection");
            string l_key = l_connectionName + ":" + p_type;
            SlotTable l_semaphores;
            lock (Z_semaphores)
            {
                // Only the semaphore this read took is released, never a newer one made after a remove.
                if (Z_semaphores.ContainsKey(l_key) && Z_semaphores.Y(l_key) == p_acquired)
                {
                    l_semaphore = p_acquired;
                }
            }
            lock (Z_allQueues)
            {
                if (Z_allQueues.ContainsKey(l_connectionName))
                {
                    l_semaphores = Z_allQueues.Y(l_connectionName);
                    l_semaphores.Retire(p_thread);
                }
            }
            if (l_semaphore != null)
                l_semaphore.Release(1);
        }

        /// <summary>
        /// Drops every semaphore whose key starts with this connection's name plus the colon and
        /// resets its slot table; the table entry itself stays.
        /// </summary>
        public static void RemoveConnectionEntries(IConnectionHost p_vM)
        {
            PropertyDictionary<string, System.Threading.Semaphore> l_semaphores = Z_semaphores;
            PropertyDictionary<string, SlotTable> l_threads = Z_allQueues;
            string l_connectionName = p_vM.rx("_userconnection");
            lock (l_semaphores)
            {
                Cursor l_enumeration = l_semaphores.G();
                while (l_enumeration.xi())
                {
                    String l_key = (string)l_enumeration.xC();
                    if (l_key.StartsWith(l_connectionName + ":"))
                    {
                        l_semaphores.W(l_key);
                    }
                }
            }
            lock (l_threads)
            {
                Cursor l_enumeration = l_threads.G();
                while (l_enumeration.xi())
                {
                    String l_key = (string)l_enumeration.xC();
                    if (l_key == l_connectionName)
                    {
                        SlotTable l_vector = l_threads.Y(l_key);
                        l_vector.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Forgets the semaphore for one read type, so the next acquire creates a new one with the
        /// current limit, and retires idle slots for the connection.
        /// </summary>
        public static void ForgetScope(IConnectionHost p_vM, String p_type)
        {
            String l_connectionName = p_vM.rx("_userconnection");
            String l_key = l_connectionName + ":" + p_type;
            PropertyDictionary<string, System.Threading.Semaphore> l_semaphores = Z_semaphores;
            lock (l_semaphores)
            {
                if (l_semaphores.ContainsKey(l_key))
                {
                    l_semaphores.W(l_key);
                }
            }
            PropertyDictionary<string, SlotTable> l_entries = Z_allQueues;
            lock (l_entries)
            {
                if (l_entries.ContainsKey(l_connectionName))
                {
                    SlotTable l_queues = l_entries.Y(l_connectionName);
                    l_queues.RetireIdle();
                }
            }
        }
    }
}
