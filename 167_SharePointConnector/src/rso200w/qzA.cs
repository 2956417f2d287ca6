/*
 * Keeps qzd entries in an ArrayList addressed by integer index and padded with null slots.
 * highestIndex records the top index in use and is -1 when the list is empty. Clones are deep for
 * entries but share the owner.
 */
namespace rso200w
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using rsoCabinetSupport;
    using rso9F7qB;
    
    internal sealed class qzA : ICloneable, IEnumerable
    {
        private ArrayList entries;
        private qWU owner;
        private int highestIndex;

        public qzA(qWU owner)
        {
            this.Reset();
            this.owner = owner;
        }

        /// <summary>
        /// Example from empty: N(0,true) appends one slot, which gives Count 1 and highestIndex 0.
        /// N(3,false) then appends three nulls and returns null. A negative index throws from
        /// ArrayList.
        /// </summary>
        public qzd N(int index, bool create)
        {
            qzd result;
            if (index > this.highestIndex)
            {
                // Padding is measured from highestIndex, not from Count.
                this.entries.AddRange(new object[index - this.highestIndex]);
            }
            result = this.entries[index] as qzd;
            if ((result == null) && create)
            {
                this.entries[index] = result = new qzd(this.owner, index) as qzd;
            }
            if (index > this.highestIndex)
            {
                this.highestIndex = index;
            }
            return result;
        }

        /// <summary>
        /// Index 0 is never cleared. Example: with entries [a,b,null,c], H(3) clears slot 3, the
        /// scan stops at b, and highestIndex becomes 1 while Count stays 4.
        /// </summary>
        public void H(int index)
        {
            if ((index > 0) && (index < this.entries.Count))
            {
                int num;
                this.entries[index] = null;
                for (num = this.entries.Count - 1; (num > 0) && (this.entries[num] == null); num--)
                {
                }
                this.highestIndex = num;
                if (this.highestIndex < 1)
                {
                    this.highestIndex = 0;
                }
            }
        }
        
        public object Clone()
        {
            qzA copy = new qzA(this.owner);
            copy.highestIndex = this.highestIndex;
            copy.entries = new ArrayList();
            for (int i = 0; i < this.entries.Count; i++)
            {
                object obj2 = this.entries[i];
                if (obj2 is qzd)
                {
                    // Each qzd is cloned, and null slots are copied as they are.
                    copy.entries.Add((obj2 as qzd).Clone() as qzd);
                }
                else
                {
                    copy.entries.Add(obj2);
                }
            }
            return copy;
        }

        /// <summary>
        /// The enumerator also yields the null padding slots.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }
        
        private void Reset()
        {
            if (this.entries == null)
            {
                this.entries = new ArrayList();
            }
            this.entries.Clear();
            this.highestIndex = -1;
        }

        public int J()
        {
            return this.highestIndex;
        }


        /// <summary>
        /// Slots from value+1 up to the end are set to null. The list length does not change, so
        /// padding in N still works from highestIndex.
        /// </summary>
        public void O(int value)
        {
            this.highestIndex = value;
            for (int i = value + 1; i < this.entries.Count; i++)
            {
                this.entries[i] = null;
            }
        }

        public void O()
        {
            this.Reset();
        }
    }
}
