/*
 * Bounded map that forgets its oldest entries. Every call normalises keys with tN and filters them
 * with tX, and a queue records the order in which keys were first added. Subclasses hook tU for
 * evictions and ta for clears.
 */
using pelnefen;
using System;
using System.Collections.Generic;

namespace pelnefen
{
	internal class Qhd<TKey, TValue>
	{
		private int capacity;

		private FFj<TKey, TValue> entries = new FFj<TKey, TValue>();

		/// <summary>
		/// Each key appears once, in first-insertion order; updating an existing key keeps its
		/// place.
		/// </summary>
		private Queue<TKey> order = new Queue<TKey>();

		public Qhd(int capacity)
		{
			this.capacity = capacity;
		}

		protected internal virtual TKey tN(TKey key)
		{
			TKey result = key;
			return result;
		}

		protected internal virtual bool tX(TKey key)
		{
			bool result = !(key == null);
			return result;
		}

		/// <summary>
		/// tU runs before removal, so the hook can still read the entry.
		/// </summary>
		private void Evict(TKey key)
		{
			tU(key);
			entries.B(key);
		}

		protected internal virtual void tU(TKey key)
		{
		}

		protected internal virtual void ta(FFj<TKey, TValue> items)
		{
		}

		/// <summary>
		/// A new key shows up as growth in the entry count. Once the queue exceeds capacity, the
		/// oldest key is evicted, so capacity 2 with puts of a, b and c evicts a.
		/// </summary>
		public void S(TKey key, TValue value)
		{
			key = tN(key);
			bool flag = !tX(key);
			if (!flag)
			{
				int count = entries.I();
				entries.o(key, value);
				flag = (count >= entries.I());
				if (!flag)
				{
					order.Enqueue(key);
				}
				flag = (order.Count <= capacity);
				if (!flag)
				{
					TKey oldest = order.Dequeue();
					Evict(oldest);
				}
			}
		}

		public TValue P(TKey key)
		{
			key = tN(key);
			bool flag = !tX(key);
			TValue result;
			if (flag)
			{
				result = default(TValue);
			}
			else
			{
				flag = !entries.ContainsKey((object)key);
				if (flag)
				{
					result = default(TValue);
				}
				else
				{
					result = entries.K(key);
				}
			}
			return result;
		}

		public bool K(TKey key)
		{
			key = tN(key);
			bool flag = !tX(key);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				result = entries.ContainsKey((object)key);
			}
			return result;
		}

		/// <summary>
		/// ta sees all entries before both collections are emptied.
		/// </summary>
		public void K()
		{
			ta(entries);
			entries.Clear();
			order.Clear();
		}
	}
}
