/*
 * Keeps ints in an array that starts with 10 slots and grows by half when full; Reset drops all
 * values.
 */
namespace QueryRewriting
{
    internal class IntList
    {
        private int count = 0;
        private int[] items = null;
        public IntList()
        {
            Reset();
        }

        public void Reset()
        {
            count = 0;
            items = new int[10];
        }

        public int GetItem(int index)
        {
            return items[index];
        }

        /// <summary>
        /// Growth example: 10 slots become 15, then 22. count marks the next free slot.
        /// </summary>
        public void Add(int value)
        {
            if (count == items.Length)
            {
                int[] grown = new int[items.Length + items.Length / 2];
                ArrayCopier.Y(items, 0, grown, 0, items.Length);
                items = grown;
            }
            items[count] = value;
            count++;
        }
    }
}
