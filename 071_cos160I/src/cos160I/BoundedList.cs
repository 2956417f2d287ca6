/*
 * Wraps an array of Item values and gives bounds-checked reads, throwing a RangeException with
 * code 3 and a formatted message in place of the array's own index error.
 */
namespace cos160I {
    internal sealed class BoundedList {
        
        private Item[] items;
        
        public BoundedList(Item[] items) {
            this.items = items;
        }
        
        public int Count() {
            int count = items.Length;
            return count;
        }
        
        public Item GetItem(int index) {
            Item result;
            // Valid indexes run from 0 to Count() - 1, so for three items an index of -1 or 3 is
            // out of range.
            bool outOfRange = ((index <= -1) 
                        || !(index < Count()));
            if (!outOfRange) {
                result = items[index];
            }
            else {
                int code = 3;
                string format = "The index \'{0}\' is out of range.";
                object[] args = new object[] { index };
                throw new RangeException(code, MessageFormatter.Format(format, args));
            }
            return result;
        }
    }
}
