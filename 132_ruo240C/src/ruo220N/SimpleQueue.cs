/*
 * A plain FIFO over Queue<T>: m() counts, m(item) enqueues and C() dequeues; it does no locking of
 * its own.
 */
using System.Collections.Generic;

namespace ruo220N {
    internal sealed class SimpleQueue<T> {
        private Queue<T> items = new Queue<T>();

        public int m() {
            return this.items.Count;
        }
        public void m(T item) {
            this.items.Enqueue(item);
        }
        public T C() {
            return this.items.Dequeue();
        }
    }
}
