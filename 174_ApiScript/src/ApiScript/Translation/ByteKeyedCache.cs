/*
 * Maps byte ranges to strings so that repeated byte sequences yield the same string instance.
 * Lookup hashes the range, then walks one bucket chain comparing the stored hash and the key
 * bytes. On a miss it builds the string with BinaryHelper.b and stores it through Add. Buckets
 * form a power-of-two table indexed by hash & mask, and Add calls Grow to double the table as
 * entries accumulate.
 */
namespace ApiScript.Translation
{
    internal class ByteKeyedCache
    {
        internal sealed class CacheEntry
        {
            public string Value;
            public byte[] Key;
            public int Hash;
            public ByteKeyedCache.CacheEntry Next;
            public CacheEntry(string c, byte[] e, int i, ByteKeyedCache.CacheEntry j)
            {
                this.Value = c;
                this.Key = e;
                this.Hash = i;
                this.Next = j;
            }
        }

        private ByteKeyedCache.CacheEntry[] buckets;

        private int count;

        /// <summary>
        /// Always the bucket count minus one (31, 63, 127, ...), so hash &amp; mask is always a
        /// valid bucket index.
        /// </summary>
        private int mask;

        /// <summary>
        /// Per-instance value from BufferUtility.X that starts every hash, so bucket placement
        /// differs between cache instances.
        /// </summary>
        private int seed;

        public ByteKeyedCache()
        {
            this.mask = 31;
            this.buckets = new ByteKeyedCache.CacheEntry[this.mask + 1];
            this.seed = (int)BufferUtility.X();
        }

        /// <summary>
        /// c is the buffer, e the start offset and i the byte count; a zero count returns "" and
        /// stores nothing. A hit needs both an equal stored hash and a KeyEquals match, so two keys
        /// with colliding hashes still return their own strings.
        /// </summary>
        public string Lookup(byte[] c, int e, int i)
        {
            int j = 0;
            int l = 0;
            int m = 0;
            int n = 0;
            ByteKeyedCache.CacheEntry p = null;
            string r = null;
            string s;
            bool t;
            if ((t = (i == 0)))
            {
                s = "";
            }
            else
            {
                j = e;
                l = i;
                m = this.seed + i;
                int v = j;
                // Each step adds the byte XOR (m << 7), because << binds tighter than ^. The three
                // subtract-shift steps below then fold high bits into the low bits used for the
                // bucket index.
                m += (int)c[v] ^ m << 7;
                n = j + 1;
                for (; t = (n < l);)
                {
                    int w = n;
                    m += (int)c[w] ^ m << 7;
                    n++;
                }
                m -= m >> 17;
                m -= m >> 11;
                m -= m >> 5;
                p = this.buckets[m & this.mask];
                for (; t = (p != null);)
                {
                    if (!(t = ((p.Hash != m || !this.KeyEquals(p.Key, c, e, i)))))
                    {
                        return p.Value;
                    }
                    p = p.Next;
                }
                r = BinaryHelper.b(c, e, i, BsonDateTimeUtility.Utf8);
                s = this.Add(r, c, e, i, m);
            }
            return s;
        }

        /// <summary>
        /// Allocates a fresh j-byte key filled by BufferUtility.v from e starting at i, puts the
        /// new entry at the head of its chain, and returns c unchanged. Growth happens when the
        /// count before the increment equals mask: with mask 31 the 32nd entry triggers Grow,
        /// giving 64 buckets.
        /// </summary>
        private string Add(string c, byte[] e, int i, int j, int l)
        {
            byte[] m = new byte[j];
            BufferUtility.v(e, i, m, 0, j);
            int n = l & this.mask;
            ByteKeyedCache.CacheEntry p = new ByteKeyedCache.CacheEntry(c, m, l, this.buckets[n]);
            this.buckets[n] = p;
            int s;
            string r;
            bool t;
            this.count = (s = this.count) + 1;
            if ((t = ((s == this.mask))))
            {
                this.Grow();
            }
            r = c;
            return r;
        }

        /// <summary>
        /// Relinks every entry into a table twice the size, using its stored Hash, so no key is
        /// rehashed. Chain order reverses, which Lookup does not depend on.
        /// </summary>
        private void Grow()
        {
            int c = (this.mask << 1) + 1;
            ByteKeyedCache.CacheEntry[] e = new ByteKeyedCache.CacheEntry[c + 1];
            ByteKeyedCache.CacheEntry[] i = this.buckets;
            bool t;
            for (int j = 0; t = (j < i.Length); j++)
            {
                ByteKeyedCache.CacheEntry l = i[j];
                for (; t = (l != null);)
                {
                    int m = l.Hash & c;
                    ByteKeyedCache.CacheEntry n = l.Next;
                    l.Next = e[m];
                    e[m] = l;
                    l = n;
                }
            }
            this.buckets = e;
            this.mask = c;
        }

        /// <summary>
        /// True only when j equals the stored key's length and each byte of e[i..i+j) matches the
        /// stored key.
        /// </summary>
        private bool KeyEquals(byte[] c, byte[] e, int i, int j)
        {
            int l = 0;
            bool m;
            bool t;
            if (!(t = ((j == c.Length))))
            {
                m = false;
            }
            else
            {
                for (l = 0; t = (l < j); l++)
                {
                    if (!(t = ((e[i + l] == c[l]))))
                    {
                        return false;
                    }
                }
                m = true;
            }
            return m;
        }
    }
}
