/*
 * Keeps a sparse, index-addressed list of Bqc entries that all share one owner BOW. g grows the
 * list on demand and can create entries. V and P remove entries, and every call updates maxIndex,
 * the highest index reached. Clone produces an independent list that holds copies of each entry.
 * Missing slots are plain nulls, and enumeration walks the raw list, nulls included.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using bx.s;
using melmetro;
namespace eo160p
{
      internal sealed class BqS : System.Collections.IEnumerable, ICloneable
    {
        /// <summary>
        /// Slots with no entry hold null, and the list never shrinks; entries are only nulled out.
        /// </summary>
        private System.Collections.ArrayList items = null;
        /// <summary>
        /// -1 after Reset means no index has been requested yet.
        /// </summary>
        private int maxIndex = 0;
        private BOW owner = null;
        public BqS(bx.s.BOW ownerStatement)
        {
            Reset();
            owner = ownerStatement;
        }
        /// <summary>
        /// When create is false, a missing slot returns null. Asking for index 5 when the list
        /// holds 2 slots appends 4 null slots. maxIndex is raised even when nothing is created.
        /// </summary>
        public Bqc g(int index, bool create)
        {
            Bqc entry = null;
            if (index >= items.Count)
            {
                items.AddRange(new object[index - items.Count + 1]);
            }
            entry = items[index] as Bqc;
            if (entry == null && create)
            {
                items[index] = new Bqc(owner, index);
                entry = items[index] as Bqc;
            }
            if (index > maxIndex)
            {
                maxIndex = index;
            }
            Bqc result = entry;
            return result;
        }
        public void V(int index)
        {
            // Slot 0 is never cleared here, because the test requires index > 0.
            if (index > 0 && index < items.Count)
            {
                items[index] = null;
                int last = items.Count - 1;
                // Walks down to the highest non-null slot, stopping at 0. With entries at 1 and 3,
                // removing 3 sets maxIndex to 1.
                while (last > 0)
                {
                    if (items[last] != null)
                    {
                        break;
                    }
                    last--;
                }
                maxIndex = last;
                if (maxIndex < 1)
                {
                    maxIndex = 0;
                }
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int e()
        {
            int result = maxIndex;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void P(int value)
        {
            // Sets maxIndex directly and nulls every slot above it without removing them. Raising
            // the value clears nothing.
            maxIndex = value;
            int index = value + 1;
            while (index < items.Count)
            {
                items[index] = null;
                index++;
            }
        }
        public void o()
        {
            Reset();
        }
        public object Clone()
        {
            // The owner is shared with the copy. Bqc entries are cloned, and null slots are copied
            // as they are.
            BqS copy = new BqS(owner);
            copy.maxIndex = this.maxIndex;
            copy.items = new ArrayList();
            int index = 0;
            while (index < items.Count)
            {
                object item = items[index];
                if (item is Bqc)
                {
                    copy.items.Add((item as Bqc).Clone() as Bqc);
                }
                else
                {
                    copy.items.Add(item);
                }
                index++;
            }
            object result = copy;
            return result;
        }
        /// <summary>
        /// Get enumerator
        /// </summary>
        /// <returns>IEnumerator object</returns>
        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerator result = ((IEnumerable)items).GetEnumerator();
            return result;
        }
        /// <summary>
        /// The existing list is reused and cleared rather than replaced.
        /// </summary>
        private void Reset()
        {
            if (items == null)
            {
                items = new ArrayList();
            }
            items.Clear();
            maxIndex = -1;
        }
    }
}
