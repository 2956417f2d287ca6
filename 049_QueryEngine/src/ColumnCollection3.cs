/*
 * Keeps column descriptors in an index-addressed ArrayList that grows with null slots on demand,
 * and tracks the highest index touched as the reported length. GetOrCreate fills slots lazily, and
 * RemoveAt or Length(int) null them out again. Clone copies each descriptor but keeps the same
 * OdbcDescriptor.
 */
using System;
using System.Collections;

namespace QueryEngine
{
	internal sealed class ColumnCollection3 : IEnumerable, ICloneable
	{
		private ArrayList items;

		/// <summary>
		/// This is -1 when the list is empty, and Length() returns it as is, so it is the highest
		/// index rather than a count.
		/// </summary>
		private int highestIndex;

		private OdbcDescriptor descriptor;

		private IEnumerator enumerator;

		public ColumnCollection3(OdbcDescriptor b)
		{
            Initialize();

            descriptor = b;
		}

		public ColumnDescriptor3 GetOrCreate(int b, bool c)
		{
			// Pads the list with nulls up to index b; for example, Count 2 and b = 4 adds three
			// slots, giving Count 5.
			if (b >= items.Count)
			{
				items.AddRange(new object[b + 1 - items.Count]);
				InvalidateEnumerator();
			}
			ColumnDescriptor3 column = items[b] as ColumnDescriptor3;
			if (column == null && c)
			{
				ArrayList arrayList = items;
				var index = b;
				ColumnDescriptor3 instance = new ColumnDescriptor3(descriptor, b);
				object value = instance;
				arrayList[index] = value;
				column = (value as ColumnDescriptor3);
				InvalidateEnumerator();
			}
			// This is raised even when c is false and no column exists at b.
			if (b > highestIndex)
			{
				highestIndex = b;
			}
			return column;
		}

		public void RemoveAt(int b)
		{
			// Index 0 is never cleared here; only indexes 1 through Count - 1 are accepted, and
			// any other value is ignored.
			if (b > 0L && (ulong)b < (ulong)((long)items.Count))
			{
				items[b] = null;
				int num;
				// Scans down to the last non-null slot and stops at 0; for example, [A, B, null,
				// C] after RemoveAt(3) gives highestIndex 1.
				for (num = items.Count - 1; num > 0; num--)
				{
					if (items[num] != null)
					{
						break;
					}
				}
				InvalidateEnumerator();
				highestIndex = num;
				if (highestIndex < 1)
				{
					highestIndex = 0;
				}
			}
		}

		public int Length()
		{
			return highestIndex;
		}

		/// <summary>
		/// Slots above b are nulled, but the list is not shortened.
		/// </summary>
		public void Length(int b)
		{
			highestIndex = b;
			for (int i = b + 1; i < items.Count; i++)
			{
				items[i] = null;
			}
			InvalidateEnumerator();
		}

		public void Reset()
		{
			Initialize();
		}

		public object Clone()
		{
			ColumnCollection3 collection = new ColumnCollection3(descriptor);
			collection.highestIndex = highestIndex;
			collection.items = new ArrayList();
			for (int i = 0; i < items.Count; i++)
			{
				object obj = items[i];
				if (obj is ColumnDescriptor3)
				{
					// Each descriptor is cloned, but its dataBuffer list is shared with the
					// original, as ColumnDescriptor3.Clone shows.
					collection.items.Add((ColumnDescriptor3)((ColumnDescriptor3)obj).Clone());
				}
				else
				{
					collection.items.Add(obj);
				}
			}
			collection.InvalidateEnumerator();
			return collection;
		}

		/// <summary>
		/// Each call returns its own enumerator, so two loops over the list at once keep separate
		/// positions.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		private void InvalidateEnumerator()
		{
			enumerator = null;
		}

		private void Initialize()
		{
			if (items == null)
			{
				items = new ArrayList();
			}
			items.Clear();
			InvalidateEnumerator();
			highestIndex = -1;
		}
	}
}
