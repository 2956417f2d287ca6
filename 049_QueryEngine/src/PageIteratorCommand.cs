/*
 * Runs a script or command as an OperationIterator, capping how many run at once per connection
 * and session and giving each run a slot number. Start calls AcquirePage, which waits on a
 * semaphore keyed by the _userconnection option and session name, then takes a slot from the
 * connection's IteratorSlotTable; the slot goes to the iterator through the headers under
 * "iterator@key". GetResults drains the iterator and releases both in a finally, so it must follow
 * a Start that returned normally; Start releases them itself if it throws. Both tables are static
 * and shared by all instances.
 */
namespace QueryEngine
{
    internal sealed class PageIteratorCommand : StatementExecutorBase // Iterator
    {
        private INotifier notifier;

        private OperationIterator iterator;

        private string sessionName;

        /// <summary>
        /// Slot number from the connection's IteratorSlotTable, held from Start until the release
        /// in GetResults.
        /// </summary>
        private int slot;

        /// <summary>
        /// The exact semaphore instance waited on in Start, kept so the release only goes to it
        /// even if the table entry was replaced meanwhile.
        /// </summary>
        private System.Threading.Semaphore slotSemaphore;

        public PageIteratorCommand(DataSourceSession paramSession, RequestContext2 paramContext, object paramObject, HeaderCollection paramHeaders, SessionContext paramSessionContext, INotifier paramNotifier)
            : base(paramSession, paramContext, paramObject, paramHeaders)
        {
            notifier = paramNotifier;
            // Without a session context the name is empty, so the semaphore key becomes the
            // connection name followed by ":".
            var flag = paramSessionContext == null;
            if (!flag)
            {
                sessionName = paramSessionContext.GetName();
            }
            else
            {
                sessionName = "";
            }
        }

        public override void Start()
        {
            // This runs before the try, so a failed or timed-out acquire releases nothing. From
            // here on, any exception is caught below, which gives back the permit and slot before
            // rethrowing.
            slot = AcquirePage((AdapterOptions)connection, sessionName, out slotSemaphore);
            try
            {
            SourceLocation location = null;
            HeaderCollection headers = null;
            // A string source is treated as a file path. If it does not resolve and the source is
            // not an ICommand, no iterator is built and Start returns with the slot still held
            // until GetResults.
            var flag = !(commandSource is string);
            if (!flag)
            {
                location = executionContext.ResolveFile((string)commandSource);
            }

            flag = location == null && !(commandSource is ICommand);
            if (!flag)
            {
                // Uses the caller's header collection when present, else a new one, and passes the
                // slot number as text to its C under "iterator@key".
                headers = ordinalMap;
                flag = headers == null;
                if (flag)
                {
                    headers = new HeaderCollection();
                }

                headers.C("iterator@key", "" + slot);
            }

            flag = !(commandSource is ICommand);
            if (!flag)
            {
                // An ICommand source takes precedence; a resolved file location is used only
                // otherwise.
                iterator = executionContext.CreateContentExecution(commandTarget, (ICommand)commandSource, headers, notifier);
            }
            else
            {
                flag = location != null;
                if (flag)
                {
                    iterator = executionContext.CreateSourceExecution(commandTarget, location, headers, notifier);
                }
            }

            flag = iterator != null;
            if (!flag)
            {
                return;
            }

            iterator.SetQueueSize(GetConnection().GV(SettingKey.IteratorQueueSize, 5000));
            iterator.SetOverflowPolicy(1);
            iterator.SetTimeoutSeconds(-1);
            // A notifier that also implements IDelayable is registered as the iterator's state
            // listener.
            flag = !(notifier is IDelayable);
            if (!flag)
            {
                iterator.SetStateListener((IDelayable)notifier);
            }
            }
            catch
            {
                ReleasePage((AdapterOptions)connection, sessionName, slot, slotSemaphore);
                throw;
            }
        }

        public override TypedList<ColumnSpec2> GetResults()
        {
            try
            {
                var results = new TypedList<ColumnSpec2>();
                if (iterator == null)
                {
                    return results;
                }

                // Blocks reading items until the iterator reports finished or a wait returns
                // false. The finally releases the permit and slot on every path, including the
                // early return when Start built no iterator.
                while (!iterator.IsFinished() && iterator.TryWaitForItems(-1))
                {
                    results.Add(iterator.ReadItem());
                }

                return results;
            }
            finally
            {
                ReleasePage((AdapterOptions)connection, sessionName, slot, slotSemaphore);
            }
        }

        /// <summary>
        /// Lists the free slot indexes of the connection named by the _userconnection option and
        /// reserves them through GetActiveKeys. An unknown connection gives an empty list; when
        /// StringUtil.yv accepts the option value, the method throws with an "Unknown connection"
        /// message.
        /// </summary>
        public static TypedList<string> ListIteratorKeys(AdapterOptions paramOptions)
        {
            SynchronizedTable<string, IteratorSlotTable> obj = default;
            obj = null;
            var str = paramOptions.Hb("_userconnection");
            var flag = StringUtil.yv(str);
            if (flag)
            {
                throw ErrorFactory.q("CoreException", "Unknown connection: _userconnection is not defined");
            }

            var flag2 = false;
            try
            {
                // The slotTables monitor is held while the table's own lock is taken; the code
                // never takes these two locks in the opposite order.
                System.Threading.Monitor.Enter(obj = slotTables, ref flag2);
                flag = slotTables.ContainsKey(str);
                if (!flag)
                {
                    return new TypedList<string>();
                }

                var slotTable = slotTables.GetItem(str);
                return slotTable.GetActiveKeys();
            }
            finally
            {
                flag = !flag2;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Reads the MaxThreads option through StringUtil.Qj with 5 as its second argument, and
        /// returns 5 when Qj throws SinkException.
        /// </summary>
        private static int GetMaxThreads(AdapterOptions paramOptions)
        {
            var text = paramOptions.Hb("MaxThreads");
            try
            {
                var num = StringUtil.Qj(text, 5);
                return num;
            }
            catch (SinkException)
            {
                return 5;
            }
        }

        /// <summary>
        /// Gets a permit first, then a slot, and returns the slot. The semaphore key pairs
        /// connection and session, such as "db1:reports", while the slot table key is the
        /// connection alone. So sessions of one connection draw distinct slot numbers, but each
        /// session has its own MaxThreads permits.
        /// </summary>
        private static int AcquirePage(AdapterOptions paramOptions, string paramString, out System.Threading.Semaphore samphore)
        {
            var num = 0;
            samphore = null;
            var str = paramOptions.Hb("_userconnection");
            var flag = StringUtil.yv(str);
            if (flag)
            {
                throw ErrorFactory.q("rsb:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
            }

            var str2 = str + ":" + paramString;
            var flag2 = false;
            SynchronizedTable<string, System.Threading.Semaphore> obj = default;
            try
            {
                System.Threading.Monitor.Enter(obj = semaphores, ref flag2);
                flag = !semaphores.ContainsKey(str2);
                if (flag)
                {
                    var num2 = GetMaxThreads(paramOptions);
                    // A new semaphore starts with all MaxThreads permits free and can never hold
                    // more than that count.
                    samphore = new System.Threading.Semaphore(num2, num2, null);
                    semaphores.Swap(str2, samphore);
                }
                else
                {
                    samphore = semaphores.GetItem(str2);
                }
            }
            finally
            {
                flag = !flag2;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            // Each table lock is released before the next is taken, so the two static monitors are
            // never held together.
            IteratorSlotTable slotTable = null;
            var flag3 = false;
            SynchronizedTable<string, IteratorSlotTable> obj2 = default;
            try
            {
                System.Threading.Monitor.Enter(obj2 = slotTables, ref flag3);
                flag = !slotTables.ContainsKey(str);
                if (flag)
                {
                    slotTable = new IteratorSlotTable();
                    slotTables.Swap(str, slotTable);
                }
                else
                {
                    slotTable = slotTables.GetItem(str);
                }
            }
            finally
            {
                flag = !flag3;
                if (!flag)
                {
                    System.Threading.Monitor.Exit(obj2);
                }
            }

            try
            {
                // The wait runs with no monitor held and lasts at most 120000 ms, two minutes. The
                // timeout exception is raised inside the try, so the catch also wraps it through
                // ErrorFactory.u with the acquire-failure message.
                flag = !samphore.WaitOne(120000);
                if (flag)
                {
                    throw ErrorFactory.q("rsb:iterator", "Timeout when acquiring iterator semaphore.");
                }
            }
            catch (System.Exception ex)
            {
                throw ErrorFactory.u("rsb:iterator", "Failed to acquire iterator semaphore.", ex);
            }

            // TakeSlot runs only once the wait has succeeded, so a failed wait leaves the slot
            // table untouched.
            num = slotTable.TakeSlot();
            var result = num;
            return result;
        }

        /// <summary>
        /// Each lookup is skipped if its entry is missing (or, for the semaphore, replaced), for
        /// example after a reset, so releasing after a reset does not throw.
        /// </summary>
        private static void ReleasePage(AdapterOptions paramOptions, string paramString, int paramInt, System.Threading.Semaphore acquired)
        {
            System.Threading.Semaphore samphore = null;
            var str = paramOptions.Hb("_userconnection");
            var str2 = str + ":" + paramString;
            var flag = false;
            SynchronizedTable<string, System.Threading.Semaphore> obj = default;
            try
            {
                System.Threading.Monitor.Enter(obj = semaphores, ref flag);
                // Only the semaphore this command took is released, never a newer one made after a reset.
                var flag2 = semaphores.ContainsKey(str2) && semaphores.GetItem(str2) == acquired;
                if (flag2)
                {
                    samphore = acquired;
                }
            }
            finally
            {
                var flag3 = !flag;
                if (!flag3)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            var flag4 = false;
            SynchronizedTable<string, IteratorSlotTable> obj2 = default;
            try
            {
                System.Threading.Monitor.Enter(obj2 = slotTables, ref flag4);
                // The slot is released by number even when the semaphore was replaced, because the
                // connection's table is never removed and ClearSlots keeps in-use indexes in
                // range.
                var flag5 = slotTables.ContainsKey(str);
                if (flag5)
                {
                    var slotTable = slotTables.GetItem(str);
                    slotTable.ReleaseSlot(paramInt);
                }
            }
            finally
            {
                var flag6 = !flag4;
                if (!flag6)
                {
                    System.Threading.Monitor.Exit(obj2);
                }
            }

            var flag7 = samphore != null;
            if (flag7)
            {
                // The permit is returned only after both monitors are exited.
                samphore.Release(1);
            }
        }

        /// <summary>
        /// Drops every semaphore whose key starts with the connection name plus ":", so "db1"
        /// matches "db1:x" but not "db10:x". It then runs ClearSlots on that connection's slot
        /// table, which stays registered. Running commands keep their slots, and their releases
        /// skip the removed semaphores.
        /// </summary>
        public static void RemoveConnectionEntries(AdapterOptions paramOptions)
        {
            SynchronizedTable<string, System.Threading.Semaphore> obj = default;
            SynchronizedTable<string, IteratorSlotTable> obj2 = default;
            var str = paramOptions.Hb("_userconnection");
            var flag = false;
            var flag2 = false;
            IteratorSlotTable slotTable;
            try
            {
                System.Threading.Monitor.Enter(obj = semaphores, ref flag);
                var keys = semaphores.GetKeyList();
                while (keys.UK())
                {
                    var text = (string)keys.UH();
                    var flag3 = !text.StartsWith(str + ":");
                    if (!flag3)
                    {
                        semaphores.RemoveItem(text);
                    }
                }
            }
            finally
            {
                var flag5 = !flag;
                if (!flag5)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            try
            {
                System.Threading.Monitor.Enter(obj2 = slotTables, ref flag2);
                var keys2 = slotTables.GetKeyList();
                while (keys2.UK())
                {
                    var text2 = (string)keys2.UH();
                    var flag6 = text2 != str;
                    if (!flag6)
                    {
                        slotTable = slotTables.GetItem(text2);
                        slotTable.ClearSlots();
                    }
                }
            }
            finally
            {
                var flag8 = !flag2;
                if (!flag8)
                {
                    System.Threading.Monitor.Exit(obj2);
                }
            }
        }

        /// <summary>
        /// Removes the semaphore for one connection and session, so the next AcquirePage builds a
        /// new one with all permits free. It also turns the connection's reserved slots back to
        /// free; in-use slots are left to their holders.
        /// </summary>
        public static void ResetPage(AdapterOptions paramOptions, string paramString)
        {
            var str = paramOptions.Hb("_userconnection");
            var str2 = str + ":" + paramString;
            var flag = false;
            SynchronizedTable<string, System.Threading.Semaphore> obj = default;
            try
            {
                System.Threading.Monitor.Enter(obj = semaphores, ref flag);
                var flag2 = semaphores.ContainsKey(str2);
                if (flag2)
                {
                    semaphores.RemoveItem(str2);
                }
            }
            finally
            {
                var flag3 = !flag;
                if (!flag3)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            var flag4 = false;
            SynchronizedTable<string, IteratorSlotTable> obj2 = default;
            try
            {
                System.Threading.Monitor.Enter(obj2 = slotTables, ref flag4);
                var flag5 = slotTables.ContainsKey(str);
                if (flag5)
                {
                    slotTables.GetItem(str).FreeAllSlots();
                }
            }
            finally
            {
                var flag6 = !flag4;
                if (!flag6)
                {
                    System.Threading.Monitor.Exit(obj2);
                }
            }
        }

        /// <summary>
        /// Slot tables keyed by the _userconnection value alone; AcquirePage creates entries and
        /// nothing here removes them.
        /// </summary>
        private static SynchronizedTable<string, IteratorSlotTable> slotTables = new SynchronizedTable<string, IteratorSlotTable>();

        /// <summary>
        /// Semaphores keyed as connection, ":" and session; AcquirePage creates them, and ResetPage
        /// and RemoveConnectionEntries remove them.
        /// </summary>
        private static SynchronizedTable<string, System.Threading.Semaphore> semaphores = new SynchronizedTable<string, System.Threading.Semaphore>();
    }
}
