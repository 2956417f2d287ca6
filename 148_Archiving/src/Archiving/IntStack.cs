using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// A collection of integers.
    /// </summary>
    internal class IntStack {
        #region Variables

        /// <summary>
        /// The internal storage array.
        /// </summary>
        private int[] items;

        /// <summary>
        /// The current capacity of the array.
        /// </summary>
        private int capacity;

        /// <summary>
        /// The index of the location in the array where
        /// the next value should go.
        /// </summary>
        private int count;

        #endregion

        #region Methods

        /// <summary>
        /// Starts with room for 64 values.
        /// </summary>
        public IntStack()
            : this(64) {
        }

        public IntStack(int capacity) {
            items = new int[capacity];
            this.capacity = capacity;
            count = 0;
        }

        private void Grow() {
            // Doubling needs a positive capacity; with capacity 0, Push keeps a zero-length array
            // and fails.
            int[] temp = new int[capacity * 2];
            Array.Copy(items, 0, temp, 0, count);
            items = temp;
            capacity *= 2;
        }

        public void Push(int value) {
            if (count == capacity) {
                Grow();
            }
            items[count] = value;
            count++;
        }

        /// <summary>
        /// No empty check; popping an empty stack makes count negative and throws on the array
        /// access.
        /// </summary>
        public int Pop() {
            count--;
            return items[count];
        }

        public int GetCount() {
            return count;
        }

        public bool IsEmpty() {
            return count == 0;
        }

        /// <summary>
        /// Stored values are left in the array; only the count is reset.
        /// </summary>
        public void Clear() {
            count = 0;
        }

        #endregion
    }
}
