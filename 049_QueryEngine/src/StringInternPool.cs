/*
 * Returns one shared string instance for each distinct character run taken from a TextBuilder, so
 * repeated text yields the same object. It is a chained hash table whose bucket count is a power
 * of two; it starts at 32 and doubles as the table fills. The constructor arguments pick the hash
 * function and the direction of comparison, and entries are never removed.
 */
using System;

namespace QueryEngine {
	internal class StringInternPool {
		private StringInternPool.CacheEntry[] buckets;
		private int count;
		private int mask;
		private int seed;
		private int hashKind;
		private int compareMode;

		public StringInternPool() : this(0, 0) {
		}

		public StringInternPool(int hashKind, int compareMode) {
			this.hashKind = hashKind;
			this.compareMode = compareMode;
			mask = 31;
			buckets = new StringInternPool.CacheEntry[mask + 1];
			seed = (int) Clock.O();
		}

		public string Intern(TextBuilder builder) {
			return InternSlice(builder, 0, builder.k());
		}

		public string InternFrom(TextBuilder builder, int start) {
			return InternSlice(builder, start, builder.k() - start);
		}

		public string InternSlice(TextBuilder builder, int start, int length) {
			// Empty slices return the empty literal before any hashing, so an invalid hashKind
			// goes unnoticed for them.
			if (length == 0) {
				return "";
			}

			int num = 0;
			// Kind 0 hashes every character, kind 1 only the back half, and kind 2 the first,
			// middle and last characters plus the length; any other kind throws.
			switch (hashKind) {
				default:
					throw new ArgumentException("hashKind");
				case 0:
					num = HashForward(builder, start, length);
					break;
				case 1:
					num = HashBackward(builder, start, length);
					break;
				case 2:
					num = HashSampled(builder, start, length);
					break;
			}

			// The stored hash must match before characters are compared; on a miss, a new string
			// is added at the head of the chain.
			for (CacheEntry entry = buckets[num & mask]; entry != null; entry = entry.Next) {
				if (entry.Hash == num && Matches(entry.Value, builder, start, length)) {
					return entry.Value;
				}
			}

			string text = StringUtil2.t(builder, start, start + length);
			return Add(text, builder, num);
		}

		private int HashForward(TextBuilder builder, int start, int length) {
			int num = seed + length;
			num += builder.B(start) ^ (num << 7);
			for (int k = start + 1; k < start + length; k++) {
				num += builder.B(k) ^ (num << 7);
			}

			num -= (num >> 17);
			num -= (num >> 11);
			num -= (num >> 5);
			return num;
		}

		private int HashBackward(TextBuilder builder, int start, int length) {
			int num = seed + length;
			// Walks from the last index down to length / 2, so a length of 5 reads offsets 4, 3
			// and 2.
			for (int k = length - 1; k >= length >> 1; k--) {
				num += builder.B(start + k) ^ (num << 7);
			}

			num -= (num >> 17);
			num -= (num >> 11);
			num -= (num >> 5);
			return num;
		}

		private int HashSampled(TextBuilder builder, int start, int length) {
			int num = seed;
			num = (31 * num * builder.B(start).GetHashCode());
			num = (31 * num * builder.B(start + (length >> 1)).GetHashCode());
			num = (31 * num * builder.B((start + length) - 1).GetHashCode());
			num = (31 * num * length);
			return num;
		}

		private string Add(string s, TextBuilder builder, int hash) {
			int index = hash & mask;
			CacheEntry entry = new CacheEntry(s, hash, buckets[index]);
			buckets[index] = entry;
			// Growth triggers when the count before its increment equals the mask: the 32nd entry,
			// with mask 31, doubles the table to 64 buckets, and the 64th doubles it to 128.
			if (count++ == mask) {
				Resize();
			}

			return s;
		}

		private void Resize() {
			int newMask = (mask << 1) + 1;
			CacheEntry[] array = new CacheEntry[newMask + 1];
			CacheEntry[] array2 = buckets;
			for (int i = 0; i < array2.Length; i++) {
				CacheEntry entry = array2[i];
				while (entry != null) {
					// Each stored hash is reused, so nothing is rehashed; each chain is relinked
					// by the newly added mask bit, which reverses its order.
					int index = entry.Hash & newMask;
					CacheEntry next = entry.Next;
					entry.Next = array[index];
					array[index] = entry;
					entry = next;
				}
			}

			buckets = array;
			mask = newMask;
		}

		private bool Matches(string s, TextBuilder builder, int start, int length) {
			if (s.Length != length) {
				return false;
			}

			if (compareMode == 0) {
				for (int k = 0; k < s.Length; k++) {
					if (builder.B(start + k) != s[k]) {
						return false;
					}
				}
			} else {
				int num = length - 1;
				while (num >= 0) {
					if (builder.B(start + num) != s[num]) {
						return false;
					}

					num--;
				}
			}

			return true;
		}

		internal sealed class CacheEntry {
			public string Value;
			public int Hash;
			public CacheEntry Next;

			public CacheEntry(string value, int hash, CacheEntry next) {
				Value = value;
				Hash = hash;
				Next = next;
			}
		}
	}
}
