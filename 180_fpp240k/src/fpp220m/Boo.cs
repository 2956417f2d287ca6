/*
 * Holds key-value pairs in an XKu map, with a queue that records keys in insertion order, and
 * removes the earliest key once more keys are held than the capacity allows. Subclasses can
 * normalize keys with ll, reject keys with lS, and react to one key's removal (lh) or to a full
 * clear (ld). Each public method normalizes and checks the key before it touches the map.
 */
using System.Collections.Generic;

namespace fpp220m
{
    ///<summary>A cache that evicts the oldest entries beyond its capacity.</summary>
    internal class Boo<TKey, TValue>
    {
        public Boo(int capacity)
        {
            this.capacity = capacity;
        }
        private int capacity;

        private XKu<TKey, TValue> entries = new XKu<TKey, TValue>();

        private Queue<TKey> order = new Queue<TKey>();

        protected internal virtual TKey ll(TKey key)
        {
            TKey normalized = key;
            return normalized;
        }

        protected internal virtual bool lS(TKey key)
        {
            bool valid = !((object)key == null);
            return valid;
        }

        private void Evict(TKey key)
        {
            // lh runs before the removal, so an override can still look up the value being
            // evicted.
            this.lh(key);
            this.entries.W(key);
        }

        protected internal virtual void lh(TKey key)
        {
        }

        protected internal virtual void ld(XKu<TKey, TValue> all)
        {
        }

        public void H(TKey key, TValue value)
        {
            key = this.ll(key);
            if (!this.lS(key))
            {
                return;
            }
            // A key is queued only if storing it made the map's count grow, so overwriting a held
            // key keeps its old place in the queue.
            int countBefore = this.entries.X();
            this.entries.qS(key, value);
            if (countBefore < this.entries.X())
            {
                this.order.Enqueue(key);
            }
            // At most one key is evicted per call: with capacity 2, adding a, b and then c makes
            // the count 3, and a is evicted.
            if (this.order.Count > capacity)
            {
                TKey oldest = this.order.Dequeue();
                this.Evict(oldest);
            }
        }

        public TValue U(TKey key)
        {
            key = this.ll(key);
            TValue result;
            if (!this.lS(key))
            {
                result = default(TValue);
            }
            else
            {
                TValue found = this.entries.ContainsKey(key) ? this.entries.G(key) : default(TValue);
                result = found;
            }
            return result;
        }

        public bool p(TKey key)
        {
            key = this.ll(key);
            bool contains = this.lS(key) && this.entries.ContainsKey(key);
            return contains;
        }

        public void B()
        {
            // ld sees the full map before it is emptied, and the queue is also cleared so later
            // evictions do not target keys that are gone.
            this.ld(this.entries);
            this.entries.Clear();
            this.order.Clear();
        }
    }
}
