/*
 * Keeps only the capacity smallest keys, with their values, in a binary max-heap held as two
 * parallel lists. The largest kept key therefore sits at index 0 and is the one evicted. Reading
 * the values heap-sorts the lists in place into ascending key order and blocks further puts until
 * Clear.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class BoundedTopNBuffer<TKey, TValue> : IKeyedCollection<TKey, TValue> where TKey : IValueList
	{
		private readonly ValueList<TKey> keys;
		private readonly ValueList<TValue> values;
		private readonly IExecutionContext context;
		private readonly int capacity;
		private bool sorted;
		private bool empty;

		public BoundedTopNBuffer(IExecutionContext comparer, int maxRows)
		{
			this.keys = new ValueList<TKey>();
			this.values = new ValueList<TValue>();
			this.context = comparer;
			capacity = maxRows;
			sorted = false;
			this.empty = true;
		}

		private int CompareKeys(TKey a, TKey b)
		{
			// A null key ranks below every key and equal to another null. Non-null keys compare
			// through CompareWith using the execution context.
			int result = a == null ? b == null ? 0 : -int.MaxValue : a.CompareWith(b, this.context);
			return result;
		}

		public void Put222(TKey key, TValue value)
		{
			if (sorted)
			{
				throw ExceptionFactory.NotSupported(new ErrorRecord("Bounded ordering: put after values is not supported."));
			}

			int d = this.keys.Count;
			// Below capacity the entry is appended and sifted up. Once the heap is full, a key
			// smaller than the root replaces it and sinks, and any other key is dropped. A
			// capacity of zero or less keeps nothing.
			if (d < capacity)
			{
				this.keys.Add(key);
				this.values.Add(value);
				this.SiftUp(d);
			}
			else if (d > 0 && this.CompareKeys(key, this.keys.GetAt(0)) < 0)
			{
				this.keys.SetAt(0, key);
				this.values.SetAt(0, value);
				this.SiftDown(0, this.keys.Count);
			}

			// IsEmpty stays false after the first put until Clear resets this flag.
			this.empty = false;
		}

		public TValue GetByKey222(TKey key)
		{
			throw ExceptionFactory.NotSupported(new ErrorRecord("Bounded ordering: random access by key is not supported."));
		}

		public System.Collections.Generic.ICollection<TValue> GetValues()
		{
			if (sorted)
			{
				return this.values;
			}

			// Heap sort: each pass moves the current largest key to the end of the shrinking heap.
			// For example, capacity 3 with puts 5, 1, 4, 2 keeps the heap [4, 1, 2] and yields
			// keys 1, 2, 4.
			int d = this.keys.Count - 1;
			while (d > 0)
			{
				this.SwapEntries(0, d);
				this.SiftDown(0, d);
				d--;
			}

			sorted = true;
			return this.values;
		}

		public System.Collections.Generic.ICollection<TKey> GetKeys()
		{
			throw ExceptionFactory.NotSupported(new ErrorRecord("Bounded ordering: key enumeration is not supported."));
		}

		public bool IsEmpty()
		{
			bool result = this.empty;
			return result;
		}

		public void Clear()
		{
			this.keys.Clear();
			this.values.Clear();
			sorted = false;
			this.empty = true;
		}

		private void SiftUp(int a)
		{
			while (a > 0)
			{
				int b = (a - 1) / 2;
				if (this.CompareKeys(this.keys.GetAt(a), this.keys.GetAt(b)) <= 0)
				{
					break;
				}

				this.SwapEntries(a, b);
				a = b;
			}
		}

		private void SiftDown(int a, int b)
		{
			while (true)
			{
				int c = 2 * a + 1;
				if (c >= b)
				{
					break;
				}

				int d = c + 1;
				int e = a;
				if (this.CompareKeys(this.keys.GetAt(c), this.keys.GetAt(e)) > 0)
				{
					e = c;
				}

				if (d < b && this.CompareKeys(this.keys.GetAt(d), this.keys.GetAt(e)) > 0)
				{
					e = d;
				}

				if (e == a)
				{
					break;
				}

				this.SwapEntries(a, e);
				a = e;
			}
		}

		private void SwapEntries(int a, int b)
		{
			TKey t1 = this.keys.GetAt(a);
			this.keys.SetAt(a, this.keys.GetAt(b));
			this.keys.SetAt(b, t1);
			TValue t2 = this.values.GetAt(a);
			this.values.SetAt(a, this.values.GetAt(b));
			this.values.SetAt(b, t2);
		}
	}
}
