/*
 * Hands out small integer slot numbers, reusing the lowest free index before growing the list.
 * Each index holds one of three states: in use by a holder, reserved, or free. TakeSlot and
 * ReleaseSlot move slots between in use and free. GetActiveKeys returns the free indexes and
 * reserves them, so TakeSlot skips them until FreeAllSlots frees them again, and ClearSlots
 * shrinks the list. Every method holds the syncRoot monitor for its whole body.
 */
namespace QueryEngine
{
    internal sealed class IteratorSlotTable
    {
        public IteratorSlotTable()
        {
            slots = new TypedList<int>();
        }

        /// <summary>
        /// Returns the indexes that were free, each turned to text by StringUtil.cd, and marks them
        /// reserved in the same locked pass. For example, states [in use, free, free] give keys for
        /// indexes 1 and 2, after which none of the three slots is available to TakeSlot.
        /// </summary>
        public TypedList<string> GetActiveKeys()
        {
            object obj = default;
            var fuw = new TypedList<string>();
            var flag = false;
            TypedList<string> result;
            try
            {
                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                var num = 0;
                while (num < slots.CountItems())
                {
                    var flag2 = slots.GetAt(num) == Free;
                    if (flag2)
                    {
                        fuw.Add(StringUtil.cd(num));
                        slots.SetAt(num, Reserved);
                    }

                    num++;
                }

                result = fuw;
            }
            finally
            {
                var flag3 = !flag;
                if (!flag3)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first free index or, when none is free, appends a new one. For example, [in
        /// use, reserved, free] gives 2, and [in use, reserved] appends and also gives 2. Reserved
        /// slots are never reused here.
        /// </summary>
        public int TakeSlot()
        {
            object obj = default;
            var flag = false;
            int result;
            try
            {
                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                var num = -1;
                var num2 = 0;
                while (num2 < slots.CountItems())
                {
                    var flag2 = slots.GetAt(num2) == Free;
                    if (flag2)
                    {
                        num = num2;
                        break;
                    }

                    num2++;
                }

                var flag3 = num < 0;
                if (flag3)
                {
                    slots.Add(InUse);
                    num = slots.CountItems() - 1;
                }
                else
                {
                    slots.SetAt(num, InUse);
                }

                result = num;
            }
            finally
            {
                var flag4 = !flag;
                if (!flag4)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the index to free whatever its state was, so releasing a reserved slot also
        /// unreserves it. When the range check throws, the lock is still released through finally.
        /// </summary>
        public void ReleaseSlot(int paramInt)
        {
            var flag = false;
            object obj = default;
            try
            {
                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                // An index outside the list throws instead of growing the list.
                var flag2 = paramInt < 0 || paramInt >= slots.CountItems();
                if (flag2)
                {
                    throw ErrorFactory.q("RSBIterator", "Should not happen.");
                }

                slots.SetAt(paramInt, Free);
            }
            finally
            {
                var flag3 = !flag;
                if (!flag3)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// Turns only reserved slots back to free; slots in use stay with their holders.
        /// </summary>
        public void FreeAllSlots()
        {
            object obj = default;
            var flag = false;
            try
            {
                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                var num = 0;
                while (num < slots.CountItems())
                {
                    var flag2 = slots.GetAt(num) == Reserved;
                    if (flag2)
                    {
                        slots.SetAt(num, Free);
                    }

                    num++;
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
        }

        /// <summary>
        /// Drops free and reserved slots, while slots still in use keep their indexes until their
        /// holders release them; indexing restarts at 0 once no slot is in use.
        /// </summary>
        public void ClearSlots()
        {
            var flag = false;
            object obj = default;
            try
            {
                System.Threading.Monitor.Enter(obj = syncRoot, ref flag);
                // Finds the highest in-use index, then rebuilds the list up to it, keeping in-use
                // slots and marking every other slot free. For example, [in use, reserved, in use,
                // free] becomes [in use, free, in use].
                var old = slots;
                var last = -1;
                var num = 0;
                while (num < old.CountItems())
                {
                    if (old.GetAt(num) == InUse)
                    {
                        last = num;
                    }

                    num++;
                }

                slots = new TypedList<int>();
                num = 0;
                while (num <= last)
                {
                    slots.Add(old.GetAt(num) == InUse ? InUse : Free);
                    num++;
                }
            }
            finally
            {
                var flag2 = !flag;
                if (!flag2)
                {
                    System.Threading.Monitor.Exit(obj);
                }
            }
        }

        /// <summary>
        /// The three state codes stored in slots; they only need to differ from each other.
        /// </summary>
        private static int InUse = 1;

        private static int Reserved = 2;

        private static int Free = 3;

        /// <summary>
        /// One state per slot number, indexed by the number itself; ClearSlots replaces the whole
        /// list.
        /// </summary>
        private TypedList<int> slots;

        private object syncRoot = new object();
    }
}
