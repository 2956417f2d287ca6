/*
 * Interns substrings of a StringBuilder so that equal character runs return one shared string
 * instance. Strings are kept in a chained hash table whose size is a power of two. Lookups hash
 * the characters, scan one bucket, and add a new entry on a miss. The table doubles once the entry
 * count reaches the mask value.
 */
using System.Text;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;


namespace rxo220u
{
	internal class StringPool
	{
		private Entry[]						buckets;	
		private int 						count;
		private int 						mask;
		private int 						seed;
		
		
	    /// <summary>
	    /// Starts with 32 buckets. The seed is mixed into every hash.
	    /// </summary>
	    public StringPool()
	    {
			mask	= 0x1F;
			buckets	= new Entry[mask + 1];
			seed	= (int) cuW.i();
	    }

	    public string Intern(StringBuilder buffer, int start, int end)
	    {
			int length	= end - start;
			int hash;
			int index;
			Entry entry;
			// An empty or reversed range returns "" and is never stored.
			if (length <= 0)
			{
		        return "";
		    }
			hash	= seed + length;
			// Shift binds tighter than XOR, so each step adds the character XOR (hash << 7).
			hash += buffer[start] ^ hash << 7;
			index	= start + 1;
			while (index < end)
			{
				hash	+= buffer[index] ^ hash << 7;
				index++;
	        }
			hash	-= hash >> 17;
			hash	-= hash >> 11;
			hash	-= hash >> 5;
			// Masking keeps the slot within range even when the hash is negative.
			entry	= buckets[hash & mask];
			while (entry != null)
			{
				// The cached hash is compared first, and the characters are compared only when the
				// hashes are equal.
				if (entry.Hash == hash && Matches(entry.Value, buffer, start, end))
				{
			        return entry.Value;
			    }
			    entry	= entry.Next;
			}
			return Add(buffer.ToString(start, length), hash);
		}

		private string Add(string value, int hash)
		{
			int slot				= hash & mask;
			Entry entry				= new Entry(value, hash, buckets[slot]);
			buckets[slot]				= entry;
			// The count is tested before it increments. With mask 31, the 32nd add sees count 31
			// and grows the table to mask 63.
			if (count++ == mask)
			{
		        Rehash();
		    }
		    return value;
		}

		/// <summary>
		/// Reuses each entry's stored hash, so no strings are hashed again. Entries are pushed onto
		/// the front of their new chains, which can reverse their order.
		/// </summary>
		private void Rehash()
		{
			int newMask				= (mask << 1) + 1;
			Entry[] newBuckets				= new Entry[newMask + 1];
			Entry[] oldBuckets				= this.buckets;
			Entry entry;
			Entry next;
			foreach (var head in oldBuckets)
			{
				entry = head;
				while (entry != null)
				{
					int slot	= entry.Hash & newMask;
					next		= entry.Next;
					entry.Next	= newBuckets[slot];
					newBuckets[slot]	= entry;
					entry		= next;
				}
			}
			buckets	= newBuckets;
			mask	= newMask;
		}
		
		


		public static bool Matches(string value, StringBuilder buffer, int start, int end)
		{
			int length	= end - start;
			int index;
			if (length != value.Length)
			{
		        return false;
			}
			for (index = 0; index < length; index++)
			{
				if (value[index] != buffer[start + index])
				{
		            return false;
		        }
			}
			return true;
		}

		private sealed class Entry
		{
			public string 			Value;
			public int 		Hash;
			public Entry 		Next;
			public Entry(string value, int hash, Entry next)
			{
				Value		= value;
				Hash		= hash;
				Next	= next;
			}
		}
	}
}
