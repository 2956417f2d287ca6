/*
 * Keeps an index space of 62 fixed slots followed by inserted name/value entries. Slot 0 is a
 * blank placeholder and slots 1 to 61 are preset header fields. Insert places each new entry at
 * position 62 and pushes earlier inserts back, so the newest insert has the lowest dynamic index
 * and the oldest sits at the end of the list. size totals name length plus value length plus 32
 * for every inserted entry, and Evict drops entries from the end until size fits. Both lookups
 * scan upward from slot 1 and return the first hit, so a preset slot wins over an inserted
 * duplicate.
 */
namespace QueryEngine
{
    internal sealed class DynamicHeaderTable
    {
        private ExtensionList entries = new ExtensionList();
        /// <summary>
        /// Accounts only for inserted entries; the preset slots add nothing, which is why Reset can
        /// simply zero it.
        /// </summary>
        private int size = 0;

        internal DynamicHeaderTable()
        {
            this.Reset();
        }

        /// <summary>
        /// Discards every inserted entry and rebuilds the preset list. That list must stay exactly
        /// 62 entries long, because Insert writes at position 62.
        /// </summary>
        public void Reset()
        {
            // empty slot is invalid
            this.size = 0;

            this.entries.Clear();
            this.entries.Add(new HeaderField("", ""));
            this.entries.Add(new HeaderField(":authority", ""));
            this.entries.Add(new HeaderField(":method", "GET"));
            this.entries.Add(new HeaderField(":method", "POST"));
            this.entries.Add(new HeaderField(":path", "/"));
            this.entries.Add(new HeaderField(":path", "/index.html"));
            this.entries.Add(new HeaderField(":scheme", "http"));
            this.entries.Add(new HeaderField(":scheme", "https"));
            this.entries.Add(new HeaderField(":status", "200"));
            this.entries.Add(new HeaderField(":status", "204"));
            this.entries.Add(new HeaderField(":status", "206"));
            this.entries.Add(new HeaderField(":status", "304"));
            this.entries.Add(new HeaderField(":status", "400"));
            this.entries.Add(new HeaderField(":status", "404"));
            this.entries.Add(new HeaderField(":status", "500"));
            this.entries.Add(new HeaderField("accept-charset", ""));
            this.entries.Add(new HeaderField("accept-encoding", "gzip, deflate"));
            this.entries.Add(new HeaderField("accept-language", ""));
            this.entries.Add(new HeaderField("accept-ranges", ""));
            this.entries.Add(new HeaderField("accept", ""));
            this.entries.Add(new HeaderField("access-control-allow-origin", ""));
            this.entries.Add(new HeaderField("age", ""));
            this.entries.Add(new HeaderField("allow", ""));
            this.entries.Add(new HeaderField("authorization", ""));
            this.entries.Add(new HeaderField("cache-control", ""));
            this.entries.Add(new HeaderField("content-disposition", ""));
            this.entries.Add(new HeaderField("content-encoding", ""));
            this.entries.Add(new HeaderField("content-language", ""));
            this.entries.Add(new HeaderField("content-length", ""));
            this.entries.Add(new HeaderField("content-location", ""));
            this.entries.Add(new HeaderField("content-range", ""));
            this.entries.Add(new HeaderField("content-type", ""));
            this.entries.Add(new HeaderField("cookie", ""));
            this.entries.Add(new HeaderField("date", ""));
            this.entries.Add(new HeaderField("etag", ""));
            this.entries.Add(new HeaderField("expect", ""));
            this.entries.Add(new HeaderField("expires", ""));
            this.entries.Add(new HeaderField("from", ""));
            this.entries.Add(new HeaderField("host", ""));
            this.entries.Add(new HeaderField("if-match", ""));
            this.entries.Add(new HeaderField("if-modified-since", ""));
            this.entries.Add(new HeaderField("if-none-match", ""));
            this.entries.Add(new HeaderField("if-range", ""));
            this.entries.Add(new HeaderField("if-unmodified-since", ""));
            this.entries.Add(new HeaderField("last-modified", ""));
            this.entries.Add(new HeaderField("link", ""));
            this.entries.Add(new HeaderField("location", ""));
            this.entries.Add(new HeaderField("max-forwards", ""));
            this.entries.Add(new HeaderField("proxy-authenticate", ""));
            this.entries.Add(new HeaderField("proxy-authorization", ""));
            this.entries.Add(new HeaderField("range", ""));
            this.entries.Add(new HeaderField("referer", ""));
            this.entries.Add(new HeaderField("refresh", ""));
            this.entries.Add(new HeaderField("retry-after", ""));
            this.entries.Add(new HeaderField("server", ""));
            this.entries.Add(new HeaderField("set-cookie", ""));
            this.entries.Add(new HeaderField("strict-transport-security", ""));
            this.entries.Add(new HeaderField("transfer-encoding", ""));
            this.entries.Add(new HeaderField("user-agent", ""));
            this.entries.Add(new HeaderField("vary", ""));
            this.entries.Add(new HeaderField("via", ""));
            this.entries.Add(new HeaderField("www-authenticate", ""));
        }

        /// <summary>
        /// The index goes straight to the list, so 0 returns the blank placeholder and 62 the
        /// newest insert.
        /// </summary>
        public HeaderField GetEntry(int elb)
        {
            HeaderField bret = (HeaderField)this.entries[elb];
            return bret;
        }

        /// <summary>
        /// elb is the size limit. Each pass removes the last entry, which is the oldest insert, and
        /// subtracts its cost. Example: inserting a 40-cost entry and then a 36-cost one gives size
        /// 76; Evict(50) removes only the older 40-cost entry and leaves size 36.
        /// </summary>
        public void Evict(int elb)
        {
            while (this.size > elb)
            {
                int i = this.entries.Count - 1;
                HeaderField dg = (HeaderField)this.entries[i];
                this.entries.Remove(dg);
                this.size -= dg.GetName().Length + dg.GetValue().Length + 32;
            }
        }

        /// <summary>
        /// Cost counts characters, not encoded bytes: Insert("x-id", "42") adds 4 + 2 + 32 = 38.
        /// Insert itself never evicts, so size can exceed any limit until Evict is called.
        /// </summary>
        public void Insert(string elb, string elb2)
        {
            this.entries.Insert(62, new HeaderField(elb, elb2));
            this.size += elb.Length + elb2.Length + 32;
        }

        /// <summary>
        /// Name and value are both compared with ordinal, case-sensitive string equality, and -1
        /// means no slot matches. Starting at 1 keeps the blank placeholder out of results, so an
        /// empty name and value cannot match slot 0.
        /// </summary>
        public int FindExactMatch(HeaderField elb)
        {
            int bret = 1;
            while (bret < this.entries.Count)
            {
                if (((HeaderField)(this.entries[bret])).GetName().Equals(elb.GetName()) && ((HeaderField)(this.entries[bret])).GetValue().Equals(elb.GetValue()))
                {
                    return bret;
                }
                bret++;
            }

            return -1;
        }

        /// <summary>
        /// Same scan as FindExactMatch but on names only. For ":status" it returns 8, the first of
        /// the seven status slots.
        /// </summary>
        public int FindNameMatch(string elb)
        {
            int bret = -1;
            int i = 1;
            while (i < this.entries.Count)
            {
                if (((HeaderField)(this.entries[i])).GetName().Equals(elb))
                {
                    bret = i;
                    break;
                }
                i++;
            }
            return bret;
        }
    }
}
