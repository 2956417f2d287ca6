/*
 * Interns spans of a StringBuilder: o hashes the span with a per-instance seed, walks a chained
 * bucket for an equal stored string and returns it, or stores and returns a new string. The table
 * starts with 32 buckets and doubles when full, relinking entries by their saved hash.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace rxo200P
{
	internal class WAq
	{
		private Entry[] buckets;

		private int count;

		private int mask;

		private int seed;

		private sealed class Entry
		{
			public Entry(string text, int hash, Entry next)
			{
				Text = text;
				Hash = hash;
				Next = next;
			}

			public string Text;

			public int Hash;

			public Entry Next;
		}

		public WAq()
		{
			mask = 31;
			buckets = new Entry[mask + 1];
			seed = (int)iTT.r();
		}

		public string o(StringBuilder buffer, int start, int end)
		{
			int length = end - start;
			string result;
			if (length <= 0)
			{
				result = "";
			}
			else
			{
				int hash = this.seed + length;

				hash += (int)buffer[start] ^ (hash << 7);
				for (int i = start + 1; i < end; i++)
				{
					hash += (int)buffer[i] ^ (hash << 7);
				}

				// These shifts fold high bits into the low bits that hash & mask uses to pick a
				// bucket.
				hash -= (hash >> 17);
				hash -= (hash >> 11);
				hash -= (hash >> 5);

				Entry entry = buckets[hash & mask];
				while (entry != null)
				{
					if (entry.Hash == hash && WAq.s(entry.Text, buffer, start, end))
					{
						result = entry.Text;
						return result;
					}
					entry = entry.Next;
				}
				result = this.Add(buffer.ToString(start, length), hash);
			}
			return result;
		}

		/// <summary>
		/// count++ == mask tests the count before the increment, so with mask 31 the 32nd entry
		/// calls Grow, giving mask 63 and 64 buckets.
		/// </summary>
		private string Add(string text, int hash) { int index = hash & mask; Entry entry = new Entry(text, hash, buckets[index]); buckets[index] = entry; if (this.count++ == mask) { this.Grow(); } return text; }

		private void Grow()
		{
			int newMask = (mask << 1) + 1;
			Entry[] newBuckets = new Entry[newMask + 1];
			Entry[] oldBuckets = this.buckets;
			for (int i = 0; i < oldBuckets.Length; i++)
			{
				Entry entry = oldBuckets[i];
				while (entry != null)
				{
					int index = entry.Hash & newMask;
					Entry next = entry.Next;
					entry.Next = newBuckets[index];
					newBuckets[index] = entry;
					entry = next;
				}
			}
			this.buckets = newBuckets;
			this.mask = newMask;
		}

		/// <summary>
		/// Compares lengths first, then each char of the span from d up to f against a.
		/// </summary>
		public static bool s(string a, StringBuilder b, int d, int f) { int length = f - d; if (length != a.Length) { return false; } for (int i = 0; i < length; i++) { if (a[i] != b[d + i]) { return false; } } return true; }
	}
}
