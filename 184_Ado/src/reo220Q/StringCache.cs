using System;
using System.Text;

namespace reo220Q
{
	/// <summary>
	/// A cache metadata strings. The same strings are used very
	/// often in a table.
	/// Also used for the column type names.
	/// </summary>
	internal sealed class StringCache
	{
		/// <summary>
		/// One chain node per cached string: J is the string, A its full hash, and P the next entry
		/// in the same bucket.
		/// </summary>
		internal sealed class Entry
		{
			public string     J;
			public int        A;
			public Entry      P;

			public Entry(string text, int hash, Entry next)
			{
				this.J = text;
				this.A = hash;
				this.P = next;
			}
		}
		private int seed;
		private Entry[] table;
		private int count;
		private int mask;
	
		/// <summary>
		/// Constructs a new string hash table.
		/// </summary>
		public StringCache() 
		{
			// The mask is always the table length minus one, and the length stays a power of two,
			// so hash & mask picks a bucket. The table starts with 32 buckets.
			mask = 31;
			table = new Entry[mask + 1];
			// The seed comes from the tick count, so the same text gets a different hash in each
			// instance.
			seed = System.Environment.TickCount;
		}

		public string e(StringBuilder buffer, int start, int end)
		{
			int length = end - start;
			// An empty or reversed range returns "" and is never cached.
			if (length > 0)
			{
				int hash = this.seed + length;
				hash += buffer[start] ^ (hash << 7);
				int index = start + 1; 
				while (index < end) 
				{
					hash += buffer[index] ^ (hash << 7);
					index++;
				}
				hash -= hash >> 17;
				hash -= hash >> 11;
				hash -= hash >> 5;
				// The hash can be negative, but & mask still yields an index from 0 to mask.
				Entry entry = table[hash & mask];
				while (entry != null) 
				{
					// The stored hash is compared first, so the character-by-character check runs
					// only on likely matches.
					if (entry.A == hash  &&  y(entry.J, buffer, start, end))
					{
						return entry.J;
					}
					entry = entry.P;
				}
				return Add(buffer.ToString(start, length), hash);
			}
			else
			{
				return "";
			}
		}

		private string Add(string text, int hash)
		{
			int index = hash & mask;
			Entry entry = new Entry(text, hash, table[index]);
			table[index] = entry;
			// The count is compared before it is incremented. With 32 buckets, the 32nd add
			// triggers the rehash, which doubles the table to 64.
			if (count++ == mask)
			{
				Rehash();
			}
			return text;
		}

		/// <summary>
		/// Resize the hash table size by a factor of 2
		/// </summary>
		private void Rehash()
		{
			// For example, a mask of 31 becomes 63 and the new table holds 64 buckets.
			int newCapacity = (mask << 1) + 1;
			Entry[] newTable = new Entry[newCapacity + 1];
			Entry[] src      = table;
			for (int j = 0 ; j < src.Length ; j++) 
			{
				Entry entry = src[j];
				while (entry != null) 
				{
					// The full hash kept in A avoids rehashing the text. Relinking reverses the
					// order of entries within a bucket, which lookups do not depend on.
					int index = entry.A & newCapacity;
					Entry next = entry.P;
					entry.P = newTable[index];
					newTable[index] = entry;
					entry = next;
				}
			}
			table  = newTable;
			mask = newCapacity;
		}

		/// <summary>
		/// compare if the search string and the string buffer content are the equal
		/// </summary>
		public static bool y(string text, StringBuilder buffer, int start, int end)
		{
			int length = end - start;
			// The length check keeps the loop below inside both the text and the range.
			if (length != text.Length)
			{
				return false;
			}
			int index = 0;
			while (index < length) 
			{
				if (text[index] != buffer[start + index])
				{
					return false;
				}
				index++;
			}
			return true;
		}
	
	
	}
}
