/*
 * Growable stack of ints backed by an array whose capacity doubles when it is full. The default
 * starting capacity is 64.
 */
using System;
using System.Data.Common;

namespace QueryRewriting {
    internal class IntStack {
        private int[] items;
        private int capacity;
        private int count;

        public IntStack() : this(64) {
        }

        public IntStack(int initialCapacity) {
            items = new int[initialCapacity];
            capacity = initialCapacity;
            count = 0;
        }

        /// <summary>
        /// Copies only the count live items, so a capacity of 64 becomes 128. The doubling adds
        /// room only when the starting capacity is positive.
        /// </summary>
        private void Grow() {
            int[] newArray = new int[capacity * 2];
            Array.Copy(items, 0, newArray, 0, count);
            items = newArray;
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
        /// Callers test IsEmpty before Pop. On an empty stack, index -1 throws
        /// IndexOutOfRangeException and count is left at -1.
        /// </summary>
        public int Pop() {
            count--;
            return items[count];
        }

        public int Size() {
            return count;
        }

        public bool IsEmpty() {
            return (count == 0);
        }

        public void Clear() {
            count = 0;
        }
    }
}
