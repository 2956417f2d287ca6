/*
 * Caches values up to a fixed capacity with first-in-first-out eviction. Every operation first
 * normalises the key through UJ and rejects it when UP fails. Uh runs before an evicted key is
 * removed, and Ul runs before Q clears everything, so subclasses can still read those entries.
 */
using System.Collections.Generic;
using System;
namespace frp200W  {
	class JlQ<TKey, TValue> {
		int capacity;
		PUT<TKey, TValue> entries = new PUT<TKey, TValue>();
		Queue<TKey> order = new Queue<TKey>();
		public JlQ(int capacity) {
			this.capacity = capacity;
		}
		protected internal virtual TKey UJ(TKey key) {
			TKey result = key;
			return result;
		}
		protected internal virtual bool UP(TKey key) {
			bool valid = key != null;
			return valid;
		}
		void Evict(TKey key) {
			this.Uh(key);
			this.entries.L(key);
		}
		protected internal virtual void Uh(TKey key) {
		}
		protected internal virtual void Ul(PUT<TKey, TValue> entries) {
		}
		public void H(TKey key, TValue value) {
			key = this.UJ(key);
			bool invalid = !this.UP(key);
			if (invalid) {
				return;
			}
			int before = this.entries.g();
			this.entries.Y(key, value);
			// If entries.g() did not grow across Y, the key was already present and is not queued
			// again. Overwriting a value therefore keeps its original place in line.
			bool existed = before >= this.entries.g();
			if (!existed) {
				this.order.Enqueue(key);
			}
			// Only one key leaves per insert. With capacity 2, storing a, b and c queues three
			// keys, so a is evicted. With capacity 0, each new key is evicted as soon as it is
			// stored.
			bool withinCapacity = this.order.Count <= this.capacity;
			if (!withinCapacity) {
				TKey oldest = this.order.Dequeue();
				this.Evict(oldest);
			}
		}
		public TValue x(TKey key) {
			key = this.UJ(key);
			bool invalid = !this.UP(key);
			if (invalid) {
				return default(TValue);
			}
			bool missing = !this.entries.ContainsKey(key);
			if (missing) {
				return default(TValue);
			}
			TValue value = this.entries.p(key);
			return value;
		}
		public bool p(TKey key) {
			key = this.UJ(key);
			bool valid = this.UP(key);
			bool result;
			if (!valid) {
				result = false;
				return result;
			}
			result = this.entries.ContainsKey(key);
			return result;
		}
		public void Q() {
			this.Ul(this.entries);
			this.entries.Clear();
			this.order.Clear();
		}
	}
}
