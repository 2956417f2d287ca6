/*
 * Tracks numbered iterator slots for one connection, each in one of three states: in use, free, or
 * reserved after being reported. Claim and Release move slots between in use and free,
 * GetCompletedKeys reports free slots and reserves them, MakeAvailable frees reserved ones again,
 * and Reset rebuilds the list. Every method locks one private object, so calls from several
 * threads see a consistent list.
 */
namespace QueryEngine
{
    using System;

    internal sealed class IteratorSlots
    {
        /// <summary>
        /// The three values serve only as state markers; slot numbers are the list positions.
        /// </summary>
        private static int AVAILABLE = 3;
        private static int USED = 1;
        private static int READONLY = 2;

        private ValueList<int> iterators;

        private System.Object myLock = new System.Object();

        public IteratorSlots()
        {
            iterators = new ValueList<int>();
        }

        public ValueList<string> GetCompletedKeys()
        {
            ValueList<string> lst = new ValueList<string>();
            lock (myLock)
            {
                for (int i = 0; i < iterators.Count(); i++)
                {
                    if (iterators.Get(i) == AVAILABLE)
                    {
                        lst.Add(StringHelper.ToStr(i));
                        // Reported slots become reserved, so Claim skips them until MakeAvailable
                        // runs.
                        iterators.Set(i, READONLY);
                    }
                }
            }
            return lst;
        }

        public int Claim()
        {
            int index = -1;
            lock (myLock)
            {
                for (int i = 0; i < iterators.Count(); i++)
                {
                    if (iterators.Get(i) == AVAILABLE)
                    {
                        index = i;
                        break;
                    }
                }
                // With no free slot the list grows; for example, with slots [in use, reserved],
                // Claim returns 2.
                if (index < 0)
                {
                    iterators.Add(USED);
                    index = iterators.Count() - 1;
                }
                else
                {
                    iterators.Set(index, USED);
                }
            }
            return index;
        }

        public void Release(int itNb)
        {
            lock (myLock)
            {
                if (itNb < 0 || itNb >= iterators.Count())
                {
                    // The index must be one that Claim returned; after Reset only slots still in
                    // use keep their numbers, so releasing another old number may throw here.
                    throw new ConnectionException("RSBIterator", "Should not happen.");
                }
                iterators.Set(itNb, AVAILABLE);
            }
        }

        public void MakeAvailable()
        {
            lock (myLock)
            {
                for (int i = 0; i < iterators.Count(); i++)
                {
                    if (iterators.Get(i) == READONLY)
                    {
                        iterators.Set(i, AVAILABLE);
                    }
                }
            }
        }

        public void Reset()
        {
            lock (myLock)
            {
                // Slots still in use keep their numbers until released, so a later Release of an
                // old number cannot free a slot handed out after the reset.
                ValueList<int> old = iterators;
                // last is the highest in-use index. Slots after it are dropped, and reserved or
                // free slots before it become free. Example: [in use, reserved, free, in use,
                // free] becomes [in use, free, free, in use].
                int last = -1;
                for (int i = 0; i < old.Count(); i++)
                {
                    if (old.Get(i) == USED)
                    {
                        last = i;
                    }
                }
                iterators = new ValueList<int>();
                for (int i = 0; i <= last; i++)
                {
                    iterators.Add(old.Get(i) == USED ? USED : AVAILABLE);
                }
            }
        }
    }
}
